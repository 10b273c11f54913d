/*
 * Decides which license applies to the edition types configured for this assembly.
 * GetLicenseMembers builds a cached list of edition types whose fallback codes match the
 * configured product codes, then finds a static license property on a generic holder closed over
 * each type. GetLicense and ResolveRunTimeLicense read those properties in list order and check
 * each result with IsValidLicenseKey. That check matches product codes, accepts trial keys, and
 * compares a version parsed from other keys with the assembly build. Invalid activated licenses
 * are wrapped as expired, and the absent and trial cases have their own fixed-value license
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.Common;

/// <summary>
/// Presents any license as expired: identity and key details come from the wrapped license, while
/// state, message and the trial and expired flags are fixed here.
/// </summary>
internal sealed class ExpiredLicenseData<T> : IProductLicense<T> where T : ILicensedComponent, new()
{

	#region ** Fields
	private IProductLicense<T> _licenseData;
	#endregion
	#region ** constructor
	public ExpiredLicenseData(IProductLicense<T> licenseData)
	{
		this._licenseData = licenseData;
	}
	#endregion

	#region ** Public Properties
	public T Product
	{
		get { return this._licenseData.Product; }
	}

	public ActivationState State
	{
		get { return ActivationState.ProductExpired; }
	}
	public string Message
	{
		get { return "Product License, Expired"; }
	}

	public bool IsTrialLicense
	{
		get { return false; }
	}
	public string LicenseKey
	{
		get { return _licenseData.LicenseKey; }
	}
	public string LicenseOwner
	{
		get { return _licenseData.LicenseOwner; }
	}
	public string LicenseEmail
	{
		get { return _licenseData.LicenseEmail; }
	}
	public string LicenseCompany
	{
		get { return _licenseData.LicenseCompany; }
	}
	public string LicenseType
	{
		get { return _licenseData.LicenseType; }
	}
	public bool IsLicensed
	{
		get { return _licenseData.IsLicensed; }
	}
	public bool IsTrial
	{
		get { return _licenseData.IsTrial; }
		// Writes pass through to the wrapped license.
		set { _licenseData.IsTrial = value; }
	}
	public bool IsExpired
	{
		get { return false; }
	}
	public System.DateTime BaseDate
	{
		get { return _licenseData.BaseDate; }
	}
	public int GetRemainingDays()
	{
		return _licenseData.GetRemainingDays();
	}
	public void GetActivationState(out ActivationState state, out string message)
	{
		// The wrapped license is still queried, but both results are then replaced with the fixed
		// expired state and message.
		_licenseData.GetActivationState(out state, out message);
		state = this.State;
		message = this.Message;
	}
	#endregion

}

/// <summary>
/// Represents a missing license: it has no key or owner details, is not licensed, reports zero
/// remaining days and the minimum date, and its IsTrial reads true and ignores writes.
/// </summary>
internal sealed class NoLicenseData<T> : IProductLicense<T> where T : ILicensedComponent, new()
{
	#region ** Fields
	private T _productLicense;
	private bool isDesignRun = false;
	#endregion

	#region ** constructor
	public NoLicenseData(T productLicense, bool isDesignRun=false)
	{
		 this._productLicense = productLicense;
		 this.isDesignRun = isDesignRun;
	}
	#endregion

	#region ** Public Properties
	public T Product
	{
		get { return this._productLicense; }
	}

	public ActivationState State
	{
		get { return ActivationState.NoLicense; }
	}
	public string Message
	{
		get { return "No License"; }
	}
	public bool IsTrialLicense
	{
		get { return false; }
	}
	public string LicenseKey
	{
		get { return null; }
	}
	public string LicenseOwner
	{
		get { return null; }
	}
	public string LicenseEmail
	{
		get { return null; }
	}
	public string LicenseCompany
	{
		get { return null; }
	}
	public string LicenseType
	{
		get { return null; }
	}
	public bool IsLicensed
	{
		get { return false; }
	}
	public bool IsTrial
	{
		get { return true; }
		set {}
	}
	public bool IsExpired
	{
		get {return false; }
	}
	public System.DateTime BaseDate
	{
		get { return DateTime.MinValue;}
	}
	public int GetRemainingDays()
	{
		return 0;
	}
	public void GetActivationState(out ActivationState state, out string message)
	{
		state = this.State;
		message = this.Message;
	}
	#endregion

}

/// <summary>
/// Reports an activated trial with a fixed 30 remaining days and a matching message, no key details
/// and the minimum date.
/// </summary>
internal sealed class TrialLicenseData<T> : IProductLicense<T> where T : ILicensedComponent, new()
{
	#region ** Fields
	private T _productLicense;
	private bool isDesignRun = false;
	#endregion

	#region ** constructor
	public TrialLicenseData(T productLicense)
	{
		this._productLicense = productLicense;
	}
	#endregion

	#region ** Public Properties
	public T Product
	{
		get { return this._productLicense; }
	}

	public ActivationState State
	{
		get { return ActivationState.TrialActivated; }
	}
	public string Message
	{
		get { return "Trial License, Activated (30 days left)"; }
	}
	public bool IsTrialLicense
	{
		get { return true; }
	}
	public string LicenseKey
	{
		get { return null; }
	}
	public string LicenseOwner
	{
		get { return null; }
	}
	public string LicenseEmail
	{
		get { return null; }
	}
	public string LicenseCompany
	{
		get { return null; }
	}
	public string LicenseType
	{
		get { return null; }
	}
	public bool IsLicensed
	{
		get { return false; }
	}
	public bool IsTrial
	{
		get { return true; }
		set {}
	}
	public bool IsExpired
	{
		get {return false; }
	}
	public System.DateTime BaseDate
	{
		get { return DateTime.MinValue;}
	}
	public int GetRemainingDays()
	{
		return 30;
	}
	public void GetActivationState(out ActivationState state, out string message)
	{
		state = this.State;
		message = this.Message;
	}
	#endregion

}

internal static class LicenseManager 
{
	#region --Fields 
	
	// ** fields
	private static string _productCodes = new WinFormsProduct().ProductCodes;

	//codes for all the products , this will also be updated if multiple products are there in one project
	internal static string ProductCodes
	{
		// Starts as WinFormsProduct's codes: the assembly's product info codes joined with
		// trailing commas, or S8 when there are none.
		get { return _productCodes; }
		set { _productCodes = value; }
	}
	
	// ** Private functionality

	static bool IsValidLicenseKey(IProductLicense<LicensedProduct> licenseData, out ActivationState state)
	{
		//assume that the license is invalid until shown otherwise
		bool result = false;
		state = licenseData.State;
		string licenseKey = licenseData.LicenseKey;

		// only ProductActivated and TrialActivated states can be valid
		if (state == ActivationState.ProductActivated || state == ActivationState.TrialActivated)
		{
			// A null or empty key fails even when the state is activated.
			if (!string.IsNullOrEmpty(licenseKey))
			{
				// checking product codes from license 
				string[] pcodes = ProductCodes.ToUpperInvariant().Split(",;".ToCharArray());
				
				//check if the productCode of license is from the product itself
				var found = pcodes.Any(p => licenseData.Product.FallbackProductCodes.Split(',').Contains(p));
				// Configured codes are uppercased and split on commas or semicolons, and found is
				// true when any of them appears in the product's comma-split fallback codes; for
				// example s8; becomes S8 and an empty entry, and S8 matches WinFormsProduct.
				if(!found) // No valid code found return
					return false; 

				// A trial flag, or the word Trial anywhere in the key in any case, accepts the key
				// with no version check.
				if (licenseData.IsTrialLicense || licenseKey.IndexOf("Trial", StringComparison.OrdinalIgnoreCase) > -1)
				{
					//It is a trial key
					result = true;
				}
				else if (licenseKey.StartsWith("v", StringComparison.OrdinalIgnoreCase))
				{
					int y, m;
					// Versioned keys read digits at positions 1 to 4 and position 6, so the key
					// needs at least 7 characters; a non-numeric part leaves the result false.
					if (Int32.TryParse(licenseKey.Substring(1, 4), out y) && Int32.TryParse(licenseKey.Substring(6, 1), out m))
					{
                        // For a key beginning v1234x5, y is 1234 and m is 5, giving (1234 + 1) *
                        // 10 + 5 = 12355; the key is accepted when the assembly's Build number is
                        // at most 12355.
                        int yyyymm = ( y + 1 ) * 10 + m; 
                        result = licenseData.Product.ProductVersion.Build <= yyyymm; // compare the target version against our release version
                    }
                }
			}
		}
		return result;
	}

	// ** Utility functions

	internal static void ClearCache(string license = null)
	{
	}

	internal static IProductLicense<LicensedProduct> CreateNoLicense(LicensedProduct product, bool isDesignRun)
	{
		return new NoLicenseData<LicensedProduct>(product, isDesignRun);
	}

	internal static IProductLicense<LicensedProduct> CreateTrialLicense(LicensedProduct product)
	{
		return new TrialLicenseData<LicensedProduct>(product);
	}

	//Returns the license with the highest possible effective version among all products in our dll
	private static IProductLicense<LicensedProduct> GetLicense(string propertyName)
	{
		IProductLicense<LicensedProduct> result = null;
		// Candidates are visited in GetLicenseMembers order, and the first valid one ends the
		// search.
		foreach (System.Reflection.MemberInfo p in GetLicenseMembers(propertyName))
		{
			IProductLicense<LicensedProduct> ld = ((System.Reflection.PropertyInfo)p).GetValue(null) as IProductLicense<LicensedProduct>;
			ActivationState state;
			if (IsValidLicenseKey(ld, out state))
			{
				result = ld;
				break;
			}

			// An invalid license that is activated or expired becomes a fallback, with activated
			// ones wrapped as expired. Among several, the one whose Message sorts later by ordinal
			// comparison wins, and a wrapped one is compared by its fixed expired message.
			if (state == ActivationState.ProductActivated || state == ActivationState.ProductExpired)
			{
				//if licensedata is null or previously set licensedata is invalid, then compare license messages and keep the later one 
				if (result == null || string.CompareOrdinal(result.Message, ld.Message) < 0)
					result = state == ActivationState.ProductActivated ? new ExpiredLicenseData<LicensedProduct>(ld) : ld;
			}
			// An expired trial, or an invalid license for StudioEnterpriseProduct, ends the search
			// at once and replaces any fallback chosen so far.
			if (state == ActivationState.TrialExpired || (state == ActivationState.InvalidLicense && ld.Product is StudioEnterpriseProduct))
			{
				result = ld;
				break;
			}
		}
		// Null when no candidate met any case, including when no edition type matched the
		// configured codes.
		return result;
	}

	#region **Product types
	//Do not change the order here as it is used in determining productCode and designLicense
	private static Type[] ProductTypes =
		   new[]
		{
			typeof(WpfProduct),
            typeof(WinFormsProduct),
			typeof(XamarinStudioProduct),
			typeof(XamariniOSProduct),
			typeof(XamarinAndroidProduct),
			typeof(UwpProduct),
			typeof(BlazorProduct),
			typeof(AspNetMvcProduct),
            typeof(AspNetWebFormsProduct),
			typeof(WinUIProduct),
			typeof(WinUIMauiProduct),
			typeof(DataServicesProduct),
			typeof(WinFormsDataServicesProduct),
			typeof(WpfJpProduct),
            typeof(WinFormsJpProduct),
			typeof(XamarinStudioJpProduct),
			typeof(XamariniOSJpProduct),
			typeof(XamarinAndroidJpProduct),
			typeof(UwpJpProduct),
			typeof(BlazorJpProduct),
			typeof(AspNetMvcJpProduct),
			typeof(AspNetWebFormsJpProduct),
			typeof(WinUIJpProduct),
			typeof(DataServicesJpProduct),
			typeof(StudioEnterpriseJpProduct),
            typeof(StudioEnterpriseProduct)
        };

	/// <summary>
	/// Built on the first call to GetLicenseMembers and reused afterwards, so later changes to
	/// ProductCodes do not alter it.
	/// </summary>
	private static List<Type> _licensedTypes = null;

    #endregion


    // ** Public functions

    internal static IProductLicense<LicensedProduct> GetDesignTimeLicense()
    {
        // Reads the DesignTimeLicense property of each matching holder type.
        return GetLicense("DesignTimeLicense");
    }

    internal static IProductLicense<LicensedProduct> GetRunTimeLicense()
    {
        return GetLicense("RunTimeLicense");
    }

    // get the appropriate version of the run time license for the properties that exist on the referencing object
    internal static IProductLicense<LicensedProduct> ResolveRunTimeLicense(LicensedProduct codeFromAssembly)
    {
         // Unlike GetLicense, this starts from the license whose product equals codeFromAssembly
         // and replaces it only as later candidates qualify.
         var licenseDataInfo = GetLicenseMembers("RunTimeLicense");
		IProductLicense<LicensedProduct> result = null;
		
		foreach (System.Reflection.MemberInfo p in licenseDataInfo)
		{
			IProductLicense<LicensedProduct> ld = ((System.Reflection.PropertyInfo)p).GetValue(null) as IProductLicense<LicensedProduct>;

			//if no licensedata was found earlier then update for first available
			if (result == null && ld.Product.Equals(codeFromAssembly))
				result = ld;

			// A valid activated license returns immediately. A valid trial, an expired trial, or
			// an activated license that failed validation replaces the current result, so the last
			// such candidate wins.
			ActivationState state;
			//if any licensedata value is valid or expired then send it back 
			if (IsValidLicenseKey(ld, out state) || state == ActivationState.TrialExpired )
			{
				// if this is an activated license then return it
				if (state == ActivationState.ProductActivated )
					return ld;

				result = ld;
			}
			else if (state == ActivationState.ProductActivated)
				result = ld;
		}


		//if there is no license data for the currently referencing product in the list as yet..then we add it to the list
         if (result == null)
             result = CreateNoLicense(codeFromAssembly, true);
         else if (result.State == ActivationState.ProductActivated)
             result = new ExpiredLicenseData<LicensedProduct>(result);

         // Any activated result reaching this point failed validation, since a valid one would
         // have returned inside the loop, so it has been wrapped as expired; with no candidate at
         // all a design-run no-license object for codeFromAssembly is returned.
         return result;

    }

	private static System.Reflection.MemberInfo[] GetLicenseMembers(string propertyName)
	{
		#region **Getting the MemberInfo for the ProductTypes

		if (_licensedTypes == null)
		{
			//return the Assembly that the product belongs to
			var thisAssembly = Assembly.GetExecutingAssembly();

			Type[] allTypes = null;

			try
			{
				// If some types fail to load, the ones that did load are used instead of failing
				// the whole scan.
				allTypes = thisAssembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				allTypes = ex.Types.Where(t => t != null).ToArray();
			}

			// get all the subtypes of LicensedProduct
			_licensedTypes = new List<Type>(allTypes.Where(p => p.IsSubclassOf(typeof(LicensedProduct)) && !ProductTypes.Contains(p)));
			// add dev productTypes
			_licensedTypes.AddRange(ProductTypes);

			// initialize the productCodes string
			string[] productCodes = ProductCodes.Split(",;".ToCharArray());

			// Subclasses outside ProductTypes come first, then ProductTypes in their order. Each
			// is constructed through its parameterless constructor and kept only if its fallback
			// codes include a configured code, so the codes S8, keep WinFormsProduct and
			// WinFormsJpProduct.
			_licensedTypes = _licensedTypes
						.Where(p => productCodes.Any(pc => (p.GetConstructor(Type.EmptyTypes).Invoke(null) as LicensedProduct).FallbackProductCodes.Split(',').Contains(pc))).ToList();
		}

		Type generic = typeof(ProductLicenseHolder<>);
		System.Reflection.MemberInfo[] specific = new System.Reflection.MemberInfo[_licensedTypes.Count];
		for (int i = 0; i < _licensedTypes.Count; i++)
		{
			// Closes ProductLicenseHolder over each kept type and takes the first public static
			// member with the requested name; callers read it as a static property.
			Type t = generic.MakeGenericType(new Type[] { _licensedTypes[i] });
			System.Reflection.MemberInfo[] members = t.GetMember(propertyName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			specific[i] = members[0];
		}
		#endregion

		return specific;
	}

	#endregion
}
