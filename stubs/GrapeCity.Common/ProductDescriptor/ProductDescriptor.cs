// Stand-in for the licence server's product base that part 014's IProductLicense<TProduct> names as
// its constraint: a licensed product (014 reads no member of it). Compiled into 014, not into Stubs.

/// <summary>
/// A product that licences are issued for.
/// </summary>
internal abstract class ProductDescriptor
{
}
