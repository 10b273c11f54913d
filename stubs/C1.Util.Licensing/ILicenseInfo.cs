// Stand-in for the licence server's licence interface, as C1.Util.Licensing.ProviderInfo (010) calls it.
// 010 holds its own copy (global ILicenseInfo in C1.Win.FlexGrid.BandedView.cs) and leaves this file
// out; a part that compiles 010's licensing files itself (before 010 builds) compiles this one.
namespace C1.Util.Licensing
{
    internal interface ILicenseInfo<out TProduct> where TProduct : LicensedProduct, new()
    {
        TProduct Product { get; }
        GrapeCity.Common.ActivationState State { get; }
        string LicenseKey { get; }
        bool IsActivated { get; set; }
        int GetDaysRemaining();
        void GetActivationInfo(out GrapeCity.Common.ActivationState state, out string message);
    }
}
