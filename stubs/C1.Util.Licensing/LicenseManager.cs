// Stand-in for the licence server (the maker's licensing engine, compiled into each product assembly):
// LicenseManager, the licence record and the activation dialog that C1.Util.Licensing.ProviderInfo
// (010) calls. It always refuses: no licence is installed, no key is accepted, no trial or demo is
// granted, and its dialog shows nothing and blocks nothing. Compiled into the part that builds
// ProviderInfo, not into Stubs (the licence record implements that part's own ILicenseInfo).
namespace C1.Util.Licensing
{
    using global::System;
    using global::System.Windows.Forms;

    internal static class LicenseManager
    {
        /// <summary>
        /// Where the client's licence text comes from. No key is accepted, so it is never read.
        /// </summary>
        public static Func<string> LicenseSource { get; set; }

        /// <summary>
        /// The licence installed for design time: none.
        /// </summary>
        public static ILicenseInfo<LicensedProduct> GetDesignTimeLicense()
        {
            return null;
        }

        /// <summary>
        /// A licence record for the product, in the NoLicense state.
        /// </summary>
        public static ILicenseInfo<LicensedProduct> CreateLicense(LicensedProduct product, bool isDemo)
        {
            return new TimedLicense<LicensedProduct>(product, isDemo, DateTime.MinValue);
        }

        /// <summary>
        /// The run-time licence of the product: no key is accepted, so it is always NoLicense.
        /// </summary>
        public static ILicenseInfo<LicensedProduct> GetLicense(LicensedProduct product)
        {
            return CreateLicense(product, false);
        }
    }

    /// <summary>
    /// A licence record counted from a base date. This server grants nothing, so every record is in
    /// the NoLicense state, demo or not.
    /// </summary>
    internal class TimedLicense<T> : ILicenseInfo<T> where T : LicensedProduct, new()
    {
        public TimedLicense(T product, bool isDemo, DateTime baseDate)
        {
            Product = product;
            BaseDate = baseDate;
        }

        public T Product { get; }
        public GrapeCity.Common.ActivationState State => GrapeCity.Common.ActivationState.NoLicense;
        public string LicenseKey => null;
        public string ProductName => Product?.ProductName;
        public string Edition => null;
        public string Version => Product?.GetType().Assembly.GetName().Version.ToString();
        public string Owner => null;
        public string Company => null;
        public DateTime BaseDate { get; }
        public bool IsLicensed => false;
        public bool IsTrial => false;
        public bool IsActivated { get; set; }
        public bool IsExpired => false;

        public int GetDaysRemaining()
        {
            return 0;
        }

        public void GetActivationInfo(out GrapeCity.Common.ActivationState state, out string message)
        {
            state = State;
            message = "No License";
        }
    }

    /// <summary>
    /// The activation dialog: shows nothing and returns at once.
    /// </summary>
    internal class LicenseDialog<T> where T : LicensedProduct, new()
    {
        public LicenseDialog(T product, ILicenseInfo<T> license, IWin32Window owner)
        {
        }

        public DialogResult ShowDialog()
        {
            return DialogResult.Cancel;
        }
    }
}
