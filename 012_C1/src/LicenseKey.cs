/*
 * Describes the licensable editions. A base product type exposes an id, a name, the assembly
 * version and a product-code list, and one subclass per edition supplies a fixed id, a display
 * name and fallback codes. The license manager constructs these subclasses, compares their
 * comma-separated fallback codes with the configured product codes, and reads ProductVersion when
 * it checks versioned keys. The JP variants reuse the fallback codes of their counterparts and
 * differ only in id and name.
 */
using System;
using C1.Util.Licensing;

/// <summary>
///  Base class that is used to store the License Information
/// </summary>
internal class LicensedProduct : ILicensedComponent
{
	/// <summary>
	/// UUID
	/// </summary>
	public override Guid ProductId
	{
		// The base reports an empty id and name; each edition overrides both.
		get { return Guid.Empty;}
	}

	/// <summary>
	/// Returns short product name
	/// </summary>
	public override string ProductName
	{
		get {return string.Empty;}
	}

	/// <summary>
	/// Get assembly Version
	/// </summary>
	public override Version ProductVersion
	{
		// Taken from the assembly that defines the runtime type, so every edition in this assembly
		// reports the same version; its Build number is what versioned keys are compared against.
		get { return this.GetType().Assembly.GetName().Version; }
	}

	/// <summary>
	/// Returns the supported product codes.
	/// </summary>
	///<example>The product code could be AW or AF etc.</example>
	public virtual string FallbackProductCodes
	{
		// Null in the base; editions return one code or a comma-separated list such as SE,SU,
		// which callers split on commas.
		get { return null; }
	}

	/// <summary>
	/// Holds the computed list; being internal it can also be set directly, which skips the
	/// attribute scan.
	/// </summary>
	internal string cachedProductCodes;
	internal string ProductCodes
	{
		get
		{
			// The attributes are scanned only while the cache is still null.
			if (cachedProductCodes == null)
			{
				C1ProductInfoAttribute[] infoAttributes = C1ProductInfoAttribute.GetProductInfoAttributes();

				foreach(var infoAttribute in infoAttributes )
				{
					// Each code is followed by a comma, so codes S8 and SE give S8,SE, with a
					// trailing comma; the empty entry that splitting yields matches no fallback
					// code.
					cachedProductCodes += infoAttribute.ProductCode + ",";
				}
				// With no attributes the loop adds nothing and the cache stays null, so the
				// edition's fallback codes are used instead.
				if (cachedProductCodes == null)
					cachedProductCodes = FallbackProductCodes;
			}
			return cachedProductCodes;
		}
		set { cachedProductCodes = value; }
	}
}

#region Desktop edition
/// <summary>
/// WPF
/// </summary>
class WpfProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id for this edition; the fallback code below is what the license manager matches
	/// against the configured product codes.
	/// </summary>
	public override Guid ProductId => new Guid("c02c28b7-1c24-4109-8eb3-f99c3905f3f1");
	public override string ProductName
	{
		get { return "VelteNor WPF Edition"; }
	}
	public override string FallbackProductCodes
	{
		get { return "S6"; }
	}
}
/// <summary>
/// WinForms
/// </summary>
class WinFormsProduct : LicensedProduct
{
	/// <summary>
	/// Its code S8 is also the fallback for LicenseManager's initial product codes when the
	/// assembly declares none.
	/// </summary>
	public override Guid ProductId => new Guid("da3d5d14-691f-4908-aa3c-fd3239734232");
	public override string ProductName
	{
		get { return "VelteNor WinForms Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "S8"; }
	}
}
/// <summary>
/// Studio Desktop
/// </summary>
class StudioEnterpriseProduct : LicensedProduct
{
	public override Guid ProductId => new Guid("331cf6cd-b73c-429f-ba79-fa2f85eebd68");
	public override string ProductName
	{
		get { return "VelteNor Studio Enterprise"; }
	}

	/// <summary>
	/// Two codes; a configured code matching either one selects this edition.
	/// </summary>
	public override string FallbackProductCodes
	{
		get { return "SE,SU"; }
	}
}
/// <summary>
/// Xamarin iOS
/// </summary>
class XamariniOSProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id; matched through code XI.
	/// </summary>
	public override Guid ProductId => new Guid("c2e333e5-6dae-4aaf-8903-fa1dc779d32a");
	public override string ProductName
	{
		get { return "VelteNor Xamarin.iOS Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "XI"; }
	}
}
/// <summary>
/// Xamarin Android
/// </summary>
class XamarinAndroidProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id; matched through code XA.
	/// </summary>
	public override Guid ProductId => new Guid("18dbecd7-edc0-49d0-95d9-bdb9e5e4827f");
	public override string ProductName
	{
		get { return "VelteNor Xamarin.Android Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "XA"; }
	}
}
/// <summary>
/// Xamarin Studio
/// </summary>
class XamarinStudioProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id; matched through code XE.
	/// </summary>
	public override Guid ProductId => new Guid("de2b5824-e24d-4e7f-86d1-a87c1729993c");
	public override string ProductName
	{
		get { return "VelteNor Studio for Xamarin"; }
	}

	public override string FallbackProductCodes
	{
		get { return "XE"; }
	}
}
/// <summary>
/// Blazor
/// </summary>
class BlazorProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id; matched through code BZ.
	/// </summary>
	public override Guid ProductId => new Guid("6631ee67-fec7-45b0-a771-4ec75cd748e3");
	public override string ProductName
	{
		get { return "VelteNor Blazor Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "BZ"; }
	}
}
/// <summary>
/// UWP
/// </summary>
class UwpProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id; matched through code AJ.
	/// </summary>
	public override Guid ProductId => new Guid("9afa522c-ea0b-47fe-ae14-7d9225612767");
	
	public override string ProductName
	{
		get { return "VelteNor UWP Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "AJ"; }
	}
}
/// <summary>
/// MVC
/// </summary>
class AspNetMvcProduct : LicensedProduct
{
	/// <summary>
	/// Fixed id; matched through code AH.
	/// </summary>
	public override Guid ProductId => new Guid("839e1737-f256-46ea-b391-50da451c13a4");
	public override string ProductName
	{
		get { return "VelteNor ASP.NET MVC Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "AH"; }
	}
}

/// <summary>
/// Lists two fallback codes, so configured codes containing either S9 or AW keep this edition in
/// the license scan.
/// </summary>
class AspNetWebFormsProduct : LicensedProduct
{
	public override Guid ProductId => new Guid("66129dc3-6206-4481-af49-00d38c22db2d");
	public override string ProductName
	{
		get { return "VelteNor ASP.NET WebForms Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "S9,AW"; }
	}
}

/// <summary>
/// Matched through code WU, which WinUIJpProduct shares.
/// </summary>
class WinUIProduct : LicensedProduct
{
	public override Guid ProductId => new Guid("2a3824b1-d97d-4084-9803-135f20af54e6");
	public override string ProductName
	{
		get { return "VelteNor WinUI Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "WU"; }
	}
}

/// <summary>
/// Matched through code WM, which no other edition here uses.
/// </summary>
class WinUIMauiProduct : LicensedProduct
{
	public override Guid ProductId => new Guid("3d3dac88-91bd-48be-be2d-c1e72c71a8ae");
	public override string ProductName
	{
		get { return "VelteNor WinUI & MAUI Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "WM"; }
	}
}
#endregion

#region Data edition
/// <summary>
/// Data Services
/// </summary>
class DataServicesProduct : LicensedProduct
{
	/// <summary>
	/// Matched through code DS, shared with DataServicesJpProduct.
	/// </summary>
	public override Guid ProductId => new Guid("c5bb0312-acb6-46b4-9748-9c15cad46228");
	public override string ProductName
	{
		get { return "VelteNor Data Services Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "DS"; }
	}
}
/// <summary>
/// Data Services Desktop
/// </summary>
class WinFormsDataServicesProduct : LicensedProduct
{
	/// <summary>
	/// Matched through code WD, which no other edition here uses.
	/// </summary>
	public override Guid ProductId => new Guid("44f06ce6-f604-4c52-9e69-a00cf1af27fb");
	public override string ProductName
	{
		get { return "VelteNor WinForms Data Services Edition"; }
	}

	public override string FallbackProductCodes
	{
		get { return "WD"; }
	}
}

#endregion
#region JPN
#region Desktop edition
/// <summary>
/// WPF
/// </summary>
class WpfJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares code S6 with WpfProduct, so whenever that code is configured both editions are
	/// scanned.
	/// </summary>
	public override Guid ProductId => new Guid("4327EAF8-AA02-40A6-B9F6-3D007C039055");
	public override string ProductName
	{
		get { return "VelteNor WPF Edition JP"; }
	}
	public override string FallbackProductCodes
	{
		get { return "S6"; }
	}
}
/// <summary>
/// WinForms
/// </summary>
class WinFormsJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares code S8 with WinFormsProduct.
	/// </summary>
	public override Guid ProductId => new Guid("1E2DD705-CD7C-42CE-8098-C4717DF794B1");
	public override string ProductName
	{
		get { return "VelteNor WinForms Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "S8"; }
	}
}
/// <summary>
/// Studio Desktop
/// </summary>
class StudioEnterpriseJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares SE and SU with StudioEnterpriseProduct.
	/// </summary>
	public override Guid ProductId => new Guid("154B86E3-6B5B-4B2E-ACDC-91D24D249879");
	public override string ProductName
	{
		get { return "VelteNor Studio Enterprise JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "SE,SU"; }
	}
}
/// <summary>
/// Xamarin iOS
/// </summary>
class XamariniOSJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares XI with XamariniOSProduct.
	/// </summary>
	public override Guid ProductId => new Guid("C617BC79-C041-4111-B472-AD2C5A5AD5F2");
	public override string ProductName
	{
		get { return "VelteNor Xamarin.iOS Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "XI"; }
	}
}
/// <summary>
/// Xamarin Android
/// </summary>
class XamarinAndroidJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares XA with XamarinAndroidProduct.
	/// </summary>
	public override Guid ProductId => new Guid("326784EA-3999-4598-9A3A-BD36CA1142FE");
	public override string ProductName
	{
		get { return "VelteNor Xamarin.Android Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "XA"; }
	}
}
/// <summary>
/// Xamarin Studio
/// </summary>
class XamarinStudioJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares XE with XamarinStudioProduct.
	/// </summary>
	public override Guid ProductId => new Guid("EB58417C-27BB-4F62-ACFA-4D36582D2D0C");
	public override string ProductName
	{
		get { return "VelteNor Studio for Xamarin JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "XE"; }
	}
}
/// <summary>
/// Blazor
/// </summary>
class BlazorJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares BZ with BlazorProduct.
	/// </summary>
	public override Guid ProductId => new Guid("24D9C311-5D6C-4BA1-81E7-7F86B9495596");
	public override string ProductName
	{
		get { return "VelteNor Blazor Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "BZ"; }
	}
}
/// <summary>
/// UWP
/// </summary>
class UwpJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares AJ with UwpProduct.
	/// </summary>
	public override Guid ProductId => new Guid("EAAD5427-BBD9-4D82-801F-6F37FB4AF9FE");

	public override string ProductName
	{
		get { return "VelteNor UWP Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "AJ"; }
	}
}
/// <summary>
/// MVC
/// </summary>
class AspNetMvcJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares AH with AspNetMvcProduct.
	/// </summary>
	public override Guid ProductId => new Guid("B78FAC6C-CC85-4A78-A08F-FF3556EDFA97");
	public override string ProductName
	{
		get { return "VelteNor ASP.NET MVC Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "AH"; }
	}
}

/// <summary>
/// Shares WU with WinUIProduct.
/// </summary>
class WinUIJpProduct : LicensedProduct
{
	public override Guid ProductId => new Guid("7f8926f2-7304-4284-8fe2-b0c0874bdd6b");
	public override string ProductName
	{
		get { return "VelteNor WinUI Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "WU"; }
	}
}
#endregion

#region Data edition
/// <summary>
/// Data Services
/// </summary>
class DataServicesJpProduct : LicensedProduct
{
	/// <summary>
	/// Shares DS with DataServicesProduct.
	/// </summary>
	public override Guid ProductId => new Guid("a6ccfcc4-6dc5-4584-b5ee-51e5b7a76bb3");
	public override string ProductName
	{
		get { return "VelteNor Data Services Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "DS"; }
	}
}

/// <summary>
/// Shares S9 and AW with AspNetWebFormsProduct.
/// </summary>
class AspNetWebFormsJpProduct : LicensedProduct
{
	public override Guid ProductId => new Guid("b874b8f2-1dae-4095-9c10-a4494c370216");
	public override string ProductName
	{
		get { return "VelteNor ASP.NET Web Forms Edition JP"; }
	}

	public override string FallbackProductCodes
	{
		get { return "S9,AW"; }
	}
}

#endregion
#endregion
