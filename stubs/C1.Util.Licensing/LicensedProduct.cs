// Stand-in for the licence server's product definitions (the maker's licensing engine, which each
// product compiles into its own assembly): the product a licence is asked for. Compiled into the part
// that builds C1.Util.Licensing.ProviderInfo (010), not into Stubs.
namespace C1.Util.Licensing
{
    using global::System;
    using global::System.Linq;

    /// <summary>
    /// A product that licences are issued for.
    /// </summary>
    internal class LicensedProduct
    {
        public virtual Guid ProductId => GetType().GUID;

        public virtual string ProductName => GetType().Name;

        /// <summary>
        /// The product codes given by this assembly's [C1ProductInfo] attributes, comma separated.
        /// </summary>
        public virtual string ProductCode => string.Join(",", (C1ProductInfoAttribute.GetProductInfoAttributes() ?? new C1ProductInfoAttribute[0]).Select(a => a.ProductCode));

        /// <summary>
        /// The licence text the client machine holds for this product: none is installed here.
        /// </summary>
        public virtual string GetClientLicense() => null;
    }

    /// <summary>
    /// The product asked for when a component names no other.
    /// </summary>
    internal class DefaultProduct : LicensedProduct
    {
        public override string ProductName => "VelteNor WinForms";
    }
}
