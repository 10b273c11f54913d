/*
 * Decides whether a licensed control may be used, and keeps the result in static state shared by
 * all callers. ResolveLicense does the core work. It first asks LicenseGuardAttribute whether a
 * calling assembly allows a bypass. Otherwise it validates the active license when the entry
 * assembly is a matched host, or runs InitialValidation through LicenseManager, showing the
 * activation dialog at most once in the non-host path by way of _alreadyWarned. The cached state
 * in _cachedValidLicense feeds the about-box and license-data helpers, which resolve anew only
 * when nothing is cached.
 */
using C1.Util.Licensing;
using GrapeCity.Common;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace C1.Util.Licensing
{
    internal class ProviderInfo
    {
        /// <summary>
        /// Set once a warning was shown or masked, or once the product is fully activated; together
        /// with a non-null cache it short-circuits later ResolveLicense calls.
        /// </summary>
        private static bool _alreadyWarned;

        public LicenseState<ProductInfo> GetLicense(Type type, object instance, bool validate)
        {
            // Goes through RequireLicense, so a failed check may show the dialog.
            return RequireLicense(type, instance);
        }

        internal static LicenseState<ProductInfo> RequireLicense(Type type, object instance)
        {
            return ResolveLicense(type, instance, true);
        }

        internal static LicenseState<ProductInfo> ResolveLicense(Type type, object instance, bool showDialog)
        {
            // When a frame on the call stack belongs to an assembly matched by
            // LicenseGuardAttribute, a bypass state is returned, and no license is looked up or
            // cached.
            if (LicenseGuardAttribute.IsCallerLicensed())
            {
                return new BypassLicense<ProductInfo>(null, true, DateTime.MinValue);
            }

            var ao = System.Reflection.Assembly.GetEntryAssembly()?.FullName;
            // Compares the entry assembly's name prefix and trailing public key token against two
            // fixed pairs; a null entry assembly name never matches.
            var isDesigner = IsHostAssembly(ao, "DesignToolsServer", "31bf3856ad364e35") || IsHostAssembly(ao, "testhost", "b03f5f7f11d50a3a");

            ActivationState state = ActivationState.NoLicense;

            if (isDesigner)
            {
                LicenseManager.VendorName = accessibleProductInfo.Vendor;
                var license = LicenseManager.GetActiveLicense();
                var status = "";
                if (license != null)
                    license.ValidateActivation(out state, out status);

                // In the host path a missing license, or a status text containing "Expired",
                // throws; the dialog appears only when no license exists at all.
                if (license == null || status.Contains("Expired"))
                {
                    if (license == null)
                    {
                        var noLicense = LicenseManager.GetLicenseInfo(new LicensedProduct(), false);
                        ShowActivationDialog(noLicense.Product, noLicense.State, noLicense);
                    }
                    throw new LicenseException(type);
                }

                // A valid host license is cached for the about-box and license-data helpers.
                _cachedValidLicense = license;
                return license;
            }

            // Non-host fast path: once a state is cached and the warning flag is set, the stored
            // state is returned without validating again, whatever it holds.
            if (_cachedValidLicense != null && _alreadyWarned)
            {
                return _cachedValidLicense;
            }

            var info = InitialValidation();
            state = info.State;
            if (state != ActivationState.ProductActivated)
            {
                if (!_alreadyWarned && showDialog == true)
                {
                    if (Environment.UserInteractive == true)
                    {
                        // The flag is set before the modal dialog opens, so the dialog shows only
                        // once; non-interactive sessions get no dialog.
                        _alreadyWarned = true;
                        ShowActivationDialog(info.Product, state, info);
                    }
                }
                // When no dialog was shown, because showDialog was false or the session is not
                // interactive, the state is marked masked instead and counts as the one warning.
                if (!_alreadyWarned)
                {
                    info.IsMasked = true;
                    _alreadyWarned = true;
                }
            }

            _cachedValidLicense = info;

            // Only full or trial activation returns; any other state throws with the validation
            // message after being cached. Full activation also sets the warning flag, so later
            // calls take the fast path.
            switch (state)
            {
                case ActivationState.ProductActivated:
                case ActivationState.TrialActivated:
                    _alreadyWarned |= (state == ActivationState.ProductActivated);

                    return info;
                default:
                    throw new LicenseException(type, instance, info.Message);
            }

        }

        internal static string GetAboutBoxLicenseData(Type type, object instance)
        {
            string result = null;
            // Prefers the cached state; otherwise it resolves without a dialog, which can still
            // throw for an invalid license.
            var ai = _cachedValidLicense ?? ResolveLicense(type, instance, false);
            if (ai != null)
            {
                // Creates a string of ActivationState for passing to ControlExplorer
                result = ai.Product.Name + ';' + ai.State.ToString() + ';' + ai.GetState();
            }
            else
            {
                // Fixed fallback in the same three-part layout, carrying NoLicense and -1.
                result = "VelteNor WinForms;NoLicense;-1";
            }
            return result;
        }
        internal static string[] GetLicenseData(Type type, object instance)
        {
            // Unlike the about-box path, a missing cache is resolved with the dialog allowed.
            var ai = _cachedValidLicense ?? RequireLicense(type, instance);
            if (ai != null)
            {
                // NativeData
                var g = ai.GetType().GetProperty("NativeData", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                // NativeData and BaseDate are read by reflection from the runtime type of the
                // state; a missing property gives a null entry.
                var gv = g?.GetValue(ai)?.ToString();
                // BaseDate
                var gg = ai.GetType().GetProperty("BaseDate", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                var gu = gg?.GetValue(ai)?.ToString();
                // ProductCode
                var p = ai.Product.Code;
                // AssemblyType
                var a = ai.Product.AssemblyType.ToString();
                // LicensingVersion
                var lv = ai.Product.Version;
                // Order is fixed: native data, base date, product code, assembly type, licensing
                // version.
                return new string[] { gv, gu, p, a, lv };
            }
            return null;
        }
        /// <summary>
        /// Shared by every caller; written by ResolveLicense on each non-bypass path that gets past
        /// its fast path.
        /// </summary>
        static LicenseState<ProductInfo> _cachedValidLicense = null;
        /// <summary>
        /// Product description used for the vendor name, for validation and for the about-box
        /// dialog.
        /// </summary>
        static ProductInfo accessibleProductInfo = new LicensedProduct(); // to hold product info
        internal static bool IsHostAssembly(string assemblyName, string start, string end)
        {
            return (assemblyName != null && assemblyName.StartsWith(start) && assemblyName.EndsWith("PublicKeyToken=" + end));
        }

        internal static void ShowAboutBox(object instance)
        {
            // Uses the cached state, so the dialog reflects whatever ResolveLicense last stored.
            var t = FindLicensedType(instance);
            if (t != null)
            {
                ShowLicenseProviderAboutBox(t, _cachedValidLicense);
            }
        }
        static void ShowLicenseProviderAboutBox(Type type, LicenseState<ProductInfo> info)
        {
            ShowActivationDialog(accessibleProductInfo, info.State, info);
        }

        internal static void ShowLicenseDialogFor(Type type, LicenseState<ProductInfo> info, bool designTime)
        {
            ShowActivationDialog(accessibleProductInfo, info.State, info);
        }

        internal static Type FindLicensedType(object instance)
        {
            // Walks from the instance's own type up the base chain and returns the first type
            // whose assembly is marked; object itself is never checked, and instance must not be
            // null.
            for (var type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (IsLoadedFromBranedAssemly(type.Assembly))
                {
                    return type;
                }
            }
            return null;
        }

        private static bool IsLoadedFromBranedAssemly(Assembly a)
        {
            foreach (var attr in a.GetCustomAttributes(false))
            {
                // Matches the attribute by simple type name, so any attribute class with this name
                // counts regardless of namespace.
                if (attr.GetType().Name == "C1ProductInfoAttribute")
                {
                    return true;
                }
            }
            return false;
        }

        static LicenseState<ProductInfo> InitialValidation()
        {
            LicenseManager.VendorName = accessibleProductInfo.Vendor;
            // The vendor name is set on LicenseManager before the lookup, as in the host path.
            return LicenseManager.GetLicenseInfo(accessibleProductInfo);
        }

        #region ResourceUI

        protected static void ShowActivationDialog(ProductInfo product, ActivationState state, LicenseState<ProductInfo> info)
        {
            var isJapaneseUI = CultureInfo.CurrentUICulture.Name == "ja-JP";
            // A non-null state overrides the passed product with its own.
            if (info != null)
                product = info.Product;
            // Modal; returns when the dialog closes.
            new LicenseDialog<ProductInfo>(product, info, null).ShowDialog();
        }
        #endregion
    }


}
