/*
 * Base for product descriptions: a GUID that identifies the product, a display name and a version.
 * Trial support is off unless a subclass overrides it.
 */
using System;

internal abstract class ProductBase
{
    /// <summary>
    /// 製品固有のGUIDを取得します。
    /// </summary>
    public abstract Guid ProductId { get; }

    /// <summary>
    /// ライセンス表示用の製品名を取得します。
    /// </summary>
    public abstract string ProductName { get; }

    /// <summary>
    /// 製品バージョンを取得します。
    /// </summary>
    public abstract Version Version { get; }

    /// <summary>
    /// 試用版をサポートするかどうかを取得します。
    /// </summary>
    public virtual bool SupportsTrial => false;

    /// <summary>
    /// Two products are equal when both are ProductBase with the same ProductId, whatever their
    /// concrete types. GetHashCode uses the same key. LicenseFinder.ResolveRunTimeLicense matches
    /// products this way.
    /// </summary>
    public override bool Equals(object obj)
    {
        var p = obj as ProductBase;

        return (p != null) && (this.ProductId == p.ProductId);
    }

    public override int GetHashCode()
    {
        return this.ProductId.GetHashCode();
    }
}
