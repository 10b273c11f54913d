/*
 * Resolves a product license and keeps the result in shared static state for later callers.
 * ResolveLicense first lets callers exempted by AssemblyLicenseAttribute through with an activated
 * result, then treats a design-tools or test host entry assembly separately, and otherwise
 * activates the default product, showing the license dialog at most once per process. The stored
 * result in _ar is reused by the about-box, license-data and dialog helpers, which only trigger a
 * new resolution when nothing is stored yet.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using C1.Util.Licensing;
using GrapeCity.Common;
using LicenseManager = GrapeCity.Common.LicenseManager;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Provides support for implementing C1 license check.
	/// </summary>
	internal class ProviderInfo
	{
        /// <summary>
        /// Set once a dialog has been shown, the fallback has been chosen, or a product activation
        /// succeeded; after that, a stored result is handed back without activating again.
        /// </summary>
        private static bool _showDialog2 = false;

        public LicenseResult<LicensedProduct> GetProviderLicense(Type type, object instance, bool isRuntime)
        {
            return ProviderInfo.RequireLicense(type, instance);
        }

		static internal LicenseResult<LicensedProduct> RequireLicense(Type type, object instance)
		{
			return ResolveLicense(type, instance, true);
		}

		static internal LicenseResult<LicensedProduct> ResolveLicense(Type type, object instance, bool showMessage)
		{
			if (AssemblyLicenseAttribute.CallerIsAuthorized())
				return new ActivatedLicense<LicensedProduct>(null, true, DateTime.MinValue);

			string entryAssemblyFullName = Assembly.GetEntryAssembly()?.FullName;
			// E.g. an entry assembly named "testhost, ..., PublicKeyToken=b03f5f7f11d50a3a" takes
			// this branch.
			bool isDesignToolsServer = AssemblyNameMatches(entryAssemblyFullName, "DesignToolsServer", "31bf3856ad364e35") ||
				AssemblyNameMatches(entryAssemblyFullName, "testhost", "b03f5f7f11d50a3a");
			var state1 = ActivationState.NoLicense;

			if (isDesignToolsServer)
			{
				LicenseManager.UpdateGrapeCityDesignerUtilityFactoryFile = Default.UpdateGrapeCityDesignerUtilityFactoryFile;
				var value = LicenseManager.Activate();
				string details = ""; if (value != null) value.GetState(out state1, out details);
				// A null activation shows the dialog for an exchanged license before throwing; an
				// expired one throws without a dialog.
				if (value == null || details.Contains("Expired"))
				{
					if (value == null)
					{
						var product = new ProductDefinition();
						var res = LicenseManager.ExchangeLicense(product, throwIfNoServer: false);
						ShowActivationDialog(res.Product, res.State, res);
					}
					throw new LicenseException(type);
				}
				else 
				{
					_ar = value; 
					return value; 
				}
			}

			// Check for PURL fail and also to  show the dialog only once
			if (_ar != null && _showDialog2)
				return _ar;

			var result = GetActivationResult();
			state1 = result.State;

			if (state1 != ActivationState.ProductActivated && !_showDialog2)
			{
				// In a non-interactive process, or when no message is wanted, no dialog appears
				// and the result is flagged to use the fallback instead.
				if (showMessage && Environment.UserInteractive)
				{
					_showDialog2 = true;
					ShowActivationDialog(result.Product, state1, result);
				}
				if (!_showDialog2)
				{
					result.usePURLFallback = true;
					_showDialog2 = true;
				}
			}

			_ar = result;
			switch (state1)
			{
				// The OR only ever sets the flag here, so a fully activated product is not
				// activated again; a trial result leaves the flag as it was.
				case ActivationState.ProductActivated: _showDialog2 |= state1 == ActivationState.ProductActivated; return result;
				case ActivationState.TrialActivated: return result;
				default: throw new LicenseException(type, instance, result.content);
			}
		}
		/// <summary>
		/// Gets a string that contains license data for the specified type. The internal representation of the text string is defined
		/// by each class that inherits the <see cref="ProviderInfo"/>.
		/// </summary>
		/// <param name="type">The runtime type of the class.</param>
		/// <param name="instance">An instance of the class.</param>
		/// <returns>A string that contains license data in a valid format.</returns>
		internal static string GetAboutBoxLicenseData(Type type, object instance)
		{
			string s = null;

			var value = _ar ?? RequireLicense(type, instance);
			if (value != null)
			{
				// Produces "name;state;days", e.g. "Product;TrialActivated;14".
				s = value.Product.ProductName + ';' + value.State.ToString() + ';' + value.GetDaysLeft();
			}
			else
			{
				s = "VelteNor WinForms;NoLicense;-1";
			}

			return s;
		}

		internal static string[] GetLicenseData(Type type, object instance)
		{
			var ar = _ar ?? RequireLicense(type, instance);
			if (ar != null)
			{
				// Both properties are looked up by name at run time; if the result type lacks one,
				// that element of the array is null.
				var nativeData = ar.GetType().GetProperty("NativeData", BindingFlags.Instance | BindingFlags.Public)?.GetValue(ar)?.ToString();
				var firstDate = ar.GetType().GetProperty("BaseDate", BindingFlags.Instance | BindingFlags.Public)?.GetValue(ar)?.ToString();
				string productName = ar.Product.ProductName;
				string productId = ar.Product.PURLProductId.ToString();
				string subscriptionId = ar.Product.SubscriptionId;
				// The order is fixed: native data, base date, product name, product id,
				// subscription id.
				return new string[] { nativeData, firstDate, productName, productId, subscriptionId };
			}
			return null;
		}

		internal static void ShowAboutBox(object instance)
		{
			// Only types whose assembly carries the product-info attribute qualify; the search
			// climbs base types and stops before object.
			Type type = FindLicensedType(instance);
			if (type != null)
			{
				ShowDialog(type, _ar);
			}
		}

		private static void ShowDialog(Type type, LicenseResult<LicensedProduct> result)
		{
			ShowActivationDialog(Default, result.State, result);
		}

		internal static void ShowLicenseInfo(Type type, LicenseResult<LicensedProduct> result, bool showEULADialog)
		{
			ShowActivationDialog(Default, result.State, result);
		}

		internal static Type FindLicensedType(object instance)
		{
			// Find the product's type.
			for (Type type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (IsC1ProductType(type.Assembly))
					return type;
			}
			return null;
		}

		private static bool IsC1ProductType(Assembly assembly)
		{
			// A product type is marked by presence of C1ProductInfoAttribute.
			foreach (object attr in assembly.GetCustomAttributes(false))
			{
				// The match is by simple type name, so an attribute with that name in any
				// namespace counts.
				if (attr.GetType().Name == "C1ProductInfoAttribute")
					return true;
			}
			return false;
		}

		static LicenseResult<LicensedProduct> _ar = null;
		static LicensedProduct Default = new ProductDefinition();

		private static LicenseResult<LicensedProduct> GetActivationResult()
		{
			LicenseManager.UpdateGrapeCityDesignerUtilityFactoryFile = Default.UpdateGrapeCityDesignerUtilityFactoryFile;
			var result = LicenseManager.Activate(Default);
			return result;
		}

		protected static void ShowActivationDialog(LicensedProduct default_, ActivationState status, LicenseResult<LicensedProduct> result)
		{
			// The product in the result, when there is one, takes precedence over the one passed
			// in.
			if (result != null)
				default_ = result.Product;
			new LicenseDialog<LicensedProduct>(default_, result, null).ShowDialog();
		}

		internal static bool AssemblyNameMatches(string assemblyName, string start, string end)
		{
			// The public key token must end the full name exactly, and the start test is a plain
			// prefix, so "testhostX" would also pass.
			return assemblyName != null && assemblyName.StartsWith(start) && assemblyName.EndsWith("PublicKeyToken=" + end);
		}
	}
}
