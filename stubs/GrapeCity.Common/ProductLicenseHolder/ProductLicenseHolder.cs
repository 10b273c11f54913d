// Stand-in for the licence server pieces that part 012's own licence engine (RuntimeLicense.cs,
// LicenseKey.cs) calls: the product base class and the holder of each product's installed licences.
// It always refuses: no licence is installed for any product. Compiled into 012, not into Stubs
// (the holder hands out 012's own licence records).
using System;

/// <summary>
/// A product that licences are issued for.
/// </summary>
internal abstract class ILicensedComponent
{
    public abstract Guid ProductId { get; }
    public abstract string ProductName { get; }
    public abstract Version ProductVersion { get; }
}

/// <summary>
/// The licences installed for product T (read by name through reflection): none, at design time or
/// at run time.
/// </summary>
internal static class ProductLicenseHolder<T> where T : ILicensedComponent, new()
{
    public static IProductLicense<T> DesignTimeLicense => new NoLicenseData<T>(new T(), true);

    public static IProductLicense<T> RunTimeLicense => new NoLicenseData<T>(new T());
}
