// Stand-in for the licence server pieces that part 017's own licence engine (ProductLicenseProvider.cs,
// LicenseFinder.cs, MissingLicense.cs, SignedLicense.cs, TrialLicense.cs) calls: the licence
// interface, the holder of each product's installed licences, the product definitions and the licence
// texts. It always refuses: no licence is installed for any product. Compiled into 017, not into Stubs
// (these types are built on 017's own ProductBase).
using System;
using System.Globalization;
using System.Reflection;
using GrapeCity.Common;

/// <summary>
/// A licence record of product T.
/// </summary>
internal interface ILicense<out T> where T : ProductBase, new()
{
    T Product { get; }
    ActivationState State { get; }
    string Message { get; }
    bool IsTrial { get; }
    string ProductKey { get; }
    string ProductHost { get; }
    string MachineName { get; }
    bool UsesBaseDate { get; }
    DateTime BaseDate { get; }
    int DaysLeft();
    void GetState(out ActivationState state, out string message);
}

/// <summary>
/// The licences installed for product T (read by name through reflection): none, at design time or
/// at run time.
/// </summary>
internal static class ProductLicenses<T> where T : ProductBase, new()
{
    public static ILicense<T> DesignTimeLicense => new MissingLicense<T>(new T());

    public static ILicense<T> RunTimeLicense => new MissingLicense<T>(new T());
}

/// <summary>
/// A product licence that was activated for an older version than this one: reported as expired.
/// </summary>
internal sealed class ActivatedLicense<T> : ILicense<T> where T : ProductBase, new()
{
    private readonly ILicense<T> license;

    public ActivatedLicense(ILicense<T> license)
    {
        this.license = license;
    }

    public T Product => license.Product;
    public ActivationState State => ActivationState.ProductExpired;
    public string Message => "Product License, Expired";
    public bool IsTrial => license.IsTrial;
    public string ProductKey => license.ProductKey;
    public string ProductHost => license.ProductHost;
    public string MachineName => license.MachineName;
    public bool UsesBaseDate => license.UsesBaseDate;
    public DateTime BaseDate => license.BaseDate;
    public int DaysLeft() => license.DaysLeft();

    public void GetState(out ActivationState state, out string message)
    {
        state = State;
        message = Message;
    }
}

/// <summary>
/// A product that licences are issued for; <see cref="i"/> lists the product codes it answers to.
/// </summary>
internal class LicensedProduct : ProductBase
{
    public override Guid ProductId => GetType().GUID;
    public override string ProductName => GetType().Name;
    public override Version Version => GetType().Assembly.GetName().Version;
    public virtual string i => string.Empty;
}

// The product definitions the licence finder looks for (names as its callers use them).
internal class aq : LicensedProduct { }
internal class ar : LicensedProduct { }
internal class at : LicensedProduct { }
internal class au : LicensedProduct { }
internal class av : LicensedProduct { }
internal class aw : LicensedProduct { }
internal class ax : LicensedProduct { }
internal class ay : LicensedProduct { }
internal class az : LicensedProduct { }
internal class ba : LicensedProduct { }
internal class bb : LicensedProduct { }
internal class bc : LicensedProduct { }
internal class bd : LicensedProduct { }
internal class be : LicensedProduct { }
internal class bf : LicensedProduct { }
internal class bg : LicensedProduct { }
internal class bh : LicensedProduct { }
internal class bi : LicensedProduct { }
internal class bj : LicensedProduct { }
internal class bk : LicensedProduct { }
internal class bl : LicensedProduct { }
internal class bm : LicensedProduct { }
internal class bn : LicensedProduct { }
internal class bo : LicensedProduct { }
internal class bp : LicensedProduct { }
internal class @as : LicensedProduct { }

/// <summary>
/// What kind of licence a state belongs to.
/// </summary>
internal enum LicenseCategory
{
    None,
    Trial,
    Product
}

/// <summary>
/// Details that come with a licence information text.
/// </summary>
internal sealed class LicenseDetails
{
}

namespace GrapeCity.Common.Resources
{
    /// <summary>
    /// The texts of the licence messages (names as their callers use them).
    /// </summary>
    internal static class LicenseResource
    {
        /// <summary>
        /// The message texts, by name.
        /// </summary>
        internal static readonly Texts aw = new Texts();

        /// <summary>
        /// The culture the texts are asked in.
        /// </summary>
        internal static CultureInfo ax => CultureInfo.CurrentUICulture;

        internal sealed class Texts
        {
            public string GetString(string name, CultureInfo culture)
            {
                switch (name)
                {
                    case "RunNotExistBody": return "No run-time license was found for {0}.";
                    case "DesignNotExistBody": return "No design-time license was found for {0}.";
                    default: return name;
                }
            }
        }

        /// <summary>
        /// The category of a state.
        /// </summary>
        internal static LicenseCategory a(ActivationState state)
        {
            switch (state)
            {
                case ActivationState.TrialActivated:
                case ActivationState.TrialExpired:
                    return LicenseCategory.Trial;
                case ActivationState.ProductActivated:
                case ActivationState.ProductExpired:
                    return LicenseCategory.Product;
                default:
                    return LicenseCategory.None;
            }
        }

        /// <summary>
        /// The copyright line of the product assembly.
        /// </summary>
        internal static string b()
        {
            var attribute = typeof(LicenseResource).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
            return attribute != null ? attribute.Copyright : string.Empty;
        }

        /// <summary>
        /// Where to ask for a licence.
        /// </summary>
        internal static string f()
        {
            return "Please contact the vendor to obtain a license.";
        }

        /// <summary>
        /// One line: the product and its licence state.
        /// </summary>
        internal static string g(ProductBase product, bool trial, ActivationState state, int days)
        {
            string text = StateText(state);
            if (trial && state == ActivationState.TrialActivated)
                text += string.Format(CultureInfo.InvariantCulture, " ({0} days left)", days);
            return product.ProductName + ": " + text;
        }

        /// <summary>
        /// What the state means for the user.
        /// </summary>
        internal static string i(ProductBase product, bool trial, ActivationState state, int days, out LicenseDetails details)
        {
            details = new LicenseDetails();
            switch (state)
            {
                case ActivationState.ProductActivated:
                case ActivationState.TrialActivated:
                    return product.ProductName + " is licensed.";
                case ActivationState.ProductExpired:
                case ActivationState.TrialExpired:
                    return "The license of " + product.ProductName + " has expired.";
                default:
                    return "No valid license of " + product.ProductName + " is installed.";
            }
        }

        /// <summary>
        /// The licence details, one per line.
        /// </summary>
        internal static string m(ProductBase product, bool trial, ActivationState state, DateTime baseDate, string machine, string host)
        {
            return string.Join(Environment.NewLine,
                "Product: " + product.ProductName + " " + product.Version,
                "License: " + StateText(state),
                "Base date: " + baseDate.ToString("d", CultureInfo.InvariantCulture),
                "Machine: " + machine,
                "Host: " + host);
        }

        private static string StateText(ActivationState state)
        {
            switch (state)
            {
                case ActivationState.InvalidLicense: return "Invalid License";
                case ActivationState.ProductActivated: return "Product License, Activated";
                case ActivationState.ProductExpired: return "Product License, Expired";
                case ActivationState.TrialActivated: return "Trial License, Activated";
                case ActivationState.TrialExpired: return "Trial License, Expired";
                default: return "No License";
            }
        }
    }
}
