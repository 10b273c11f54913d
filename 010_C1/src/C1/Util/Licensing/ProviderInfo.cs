namespace C1.Util.Licensing
{
    using global::System;
    using global::System.Linq;
    using global::System.Reflection;
    using global::System.Text;

    /// <summary>
    /// Resolves the component licence and caches it in static state shared by every caller in the
    /// process.
    /// </summary>
    internal class ProviderInfo
    {
        /// <summary>
        /// Set once the activation dialog has been shown or the licence has been marked activated.
        /// After that, a cached licence is returned without checking again.
        /// </summary>
        private static bool s_userClosed;

        /// <summary>
        /// The userExperience argument is ignored here. RequestLicense always asks for the
        /// interactive path.
        /// </summary>
        public ILicenseInfo<LicensedProduct> GetLicense(Type componentClass, object instance, bool userExperience)
        {
            return ProviderInfo.RequestLicense(componentClass, instance);
        }

        internal static ILicenseInfo<LicensedProduct> RequestLicense(Type componentClass, object instance)
        {
            return ResolveLicense(componentClass, instance, userExperience: true);
        }

        #region General Methods
        /// <summary>
        /// Returns an activated or trial licence, or throws LicenseException. Any other activation
        /// state throws, even after the dialog has been shown.
        /// </summary>
        internal static ILicenseInfo<LicensedProduct> ResolveLicense(Type componentClass, object instance, bool userExperience)
        {
            // When a permitted calling assembly is found on the stack, a demo licence is returned
            // at once and no dialog or cache is involved.
            if (SpreadLicenseAttribute.CheckLocation())
            {
                return new TimedLicense<LicensedProduct>(null, isDemo: true, DateTime.MinValue);
            }
            string entryAssemblyName = Assembly.GetEntryAssembly()?.FullName;
            // Design mode means the entry assembly matches one of these two names and public-key
            // tokens. Both the name prefix and the token must match.
            bool designMode = IsKnownAssembly(entryAssemblyName, "DesignToolsServer", "31bf3856ad364e35")
                || IsKnownAssembly(entryAssemblyName, "testhost", "b03f5f7f11d50a3a"); // The test host.
            GrapeCity.Common.ActivationState activationState = GrapeCity.Common.ActivationState.NoLicense;
            ILicenseInfo<LicensedProduct> license;
            if (designMode)
            {
                LicenseManager.LicenseSource = ClientLicense_Product.GetClientLicense;
                license = LicenseManager.GetDesignTimeLicense();
                string errorMsg = "";
                license?.GetActivationInfo(out activationState, out errorMsg);
                // At design time, a missing licence or an error message containing "Expired" stops
                // the component. Only the missing case shows the dialog first.
                if (license == null || errorMsg.Contains("Expired"))
                {
                    if (license == null)
                    {
                        ILicenseInfo<LicensedProduct> bannerLicense = LicenseManager.CreateLicense(new DefaultProduct(), false);
                        ProviderInfo.ShowActivationDialog(bannerLicense.Product, bannerLicense.State, bannerLicense);
                    }
                    throw new global::System.ComponentModel.LicenseException(componentClass);
                }
                s_license = license;
                return license;
            }

            // Skips any further check or dialog once the user has been through the flow in this
            // process.
            if (s_license != null && s_userClosed)
                return s_license;

            license = ProviderInfo.C1LicenseProvider_GetLicense();
            activationState = license.State;
            // Only a non-product-activated licence reaches this branch, and only on the first
            // pass. The dialog is shown only to interactive users, so services and unattended runs
            // never block on it.
            if (activationState != GrapeCity.Common.ActivationState.ProductActivated && !s_userClosed)
            {
                if (userExperience && Environment.UserInteractive)
                {
                    s_userClosed = true;
                    ProviderInfo.ShowActivationDialog(license.Product, activationState, license);
                }
                // In a non-interactive run, the licence is flagged activated so that later calls
                // take the cached path.
                if (!s_userClosed)
                {
                    license.IsActivated = true;
                    s_userClosed = true;
                }
            }
            s_license = license;
            switch (activationState)
            {
                case GrapeCity.Common.ActivationState.ProductActivated:
                case GrapeCity.Common.ActivationState.TrialActivated:
                    // A product activation also sets the closed flag, so later calls skip the
                    // check. A trial leaves it as it was.
                    s_userClosed |= activationState == GrapeCity.Common.ActivationState.ProductActivated;
                    return license;
                default:
                    throw new global::System.ComponentModel.LicenseException(componentClass, instance, license.LicenseKey);
            }
        }

        /// <summary>
        /// Builds the text "ProductName;State;DaysRemaining". When no licence can be obtained, a
        /// fixed NoLicense entry with -1 days is returned.
        /// </summary>
        internal static string GetAboutBoxLicenseData(Type type, object instance)
        {
            string licenseData = null;
            ILicenseInfo<LicensedProduct> license = s_license ?? RequestLicense(type, instance);
            if (license != null)
            {
                // {ProductName};{ActivationState};{Remaining day in trial}
                licenseData = license.Product.ProductName
                    + ";" + license.State.ToString()
                    + ";" + license.GetDaysRemaining().ToString();
            }
            else
            {
                licenseData = "VelteNor WinForms" + ";" + "NoLicense" + ";" + "-1";
            }
            return licenseData;
        }

        /// <summary>
        /// Returns the five values NativeData, BaseDate, name, id and code. The first two are read
        /// by reflection and are null if the licence type lacks those properties.
        /// </summary>
        internal static string[] GetLicenseData(Type type, object instance)
        {
            ILicenseInfo<LicensedProduct> myLicense = s_license ?? RequestLicense(type, instance);
            if (myLicense != null)
            {
                string licenseData = myLicense.GetType().GetProperty("NativeData", BindingFlags.Public | BindingFlags.Instance)?.GetValue(myLicense)?.ToString();
                string baseTime = myLicense.GetType().GetProperty("BaseDate", BindingFlags.Public | BindingFlags.Instance)?.GetValue(myLicense)?.ToString();
                // {ProductName};{PID};{NAM}
                string productName = myLicense.Product.ProductName;
                string PID = myLicense.Product.ProductId.ToString();
                string NAM = myLicense.Product.ProductCode;
                return new string[] { licenseData, baseTime, productName, PID, NAM };
            }
            else
            {
                return null;
            }
        }

        internal static void ShowAboutBox(object instance)
        {
            // Nothing is shown when no type in the instance's hierarchy comes from a library
            // carrying the product-info attribute.
            Type componentClass = FindLicensedType(instance);
            if (componentClass != null)
            {
                ProviderInfo.ShowAbout(componentClass, s_license);
            }
        }
        #endregion

        #region C1LicenseProvider extensive methods

        private static void ShowAbout(Type componentClass, ILicenseInfo<LicensedProduct> existingLicense)
        {
            ProviderInfo.ShowActivationDialog(ClientLicense_Product, existingLicense.State, existingLicense);
        }

        internal static void ShowLicenseDialog(Type componentClass, ILicenseInfo<LicensedProduct> existingLicense, bool demoModeAllowed)
        {
            ProviderInfo.ShowActivationDialog(ClientLicense_Product, existingLicense.State, existingLicense);
        }

        internal static Type FindLicensedType(object instance)
        {
            // Walks from the most derived type up to, but not including, object. The first type
            // whose assembly carries the attribute wins.
            for (Type componentClass = instance.GetType(); componentClass != null && componentClass != typeof(object); componentClass = componentClass.BaseType)
            {
                if (IsC1ComponentLibrary(componentClass.Assembly))
                {
                    return componentClass;
                }
            }
            return null;
        }

        private static bool IsC1ComponentLibrary(Assembly assembly)
        {
            object[] att = assembly.GetCustomAttributes(false);
            foreach (var o in att)
            {
                // The attribute is matched by type name only, so a same-named attribute from any
                // assembly counts.
                if (o.GetType().Name == "C1ProductInfoAttribute")
                {
                    return true;
                }
            }
            return false;
        }

        protected static void ShowActivationDialog(LicensedProduct product, GrapeCity.Common.ActivationState state, ILicenseInfo<LicensedProduct> license)
        {
            if (license != null)
            {
                // The licence's own product takes precedence over the product argument whenever a
                // licence is given.
                product = license.Product;
            }
            new LicenseDialog<LicensedProduct>(product, license, null).ShowDialog();
        }

        #endregion

        #region C1LicenseProvider modified methods

        private static ILicenseInfo<LicensedProduct> s_license = null;

        private static LicensedProduct ClientLicense_Product = new DefaultProduct();

        /// <summary>
        /// Example: "X, Version=…, PublicKeyToken=abc" matches start "X" and end "abc". A null name
        /// never matches.
        /// </summary>
        internal static bool IsKnownAssembly(string assemblyName, string start, string end)
        {
            return assemblyName != null
                && assemblyName.StartsWith(start)
                && assemblyName.EndsWith("PublicKeyToken=" + end);
        }


        private static ILicenseInfo<LicensedProduct> C1LicenseProvider_GetLicense()
        {
            LicenseManager.LicenseSource = ClientLicense_Product.GetClientLicense;
            return LicenseManager.GetLicense(ClientLicense_Product);
        }

        #endregion
    }
}
