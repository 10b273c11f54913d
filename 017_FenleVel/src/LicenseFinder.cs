/*
 * Finds the license that applies by reading the ProductLicenses<T> properties of each product type
 * that ProductCodes selects. GetMembers builds the product type list on its first call and caches
 * it, then returns the static DesignTimeLicense or RunTimeLicense property of each constructed
 * ProductLicenses<T>. GetLicenseData and ResolveRunTimeLicense walk those values in list order and
 * use IsCompatible to choose one. ProductCodes must be set before the first lookup, because the
 * cached list is filtered by it and is never rebuilt. The factory methods create the missing and
 * trial placeholders.
 */
using System;
using System.Linq;
using System.Reflection;
using GrapeCity.Common;

internal static class LicenseFinder
{
    #region Property
    /// <summary>
    /// Holds codes separated by ',' or ';'. GetMembers and IsCompatible split it directly, with no
    /// null check.
    /// </summary>
    private static string productCodes;
    internal static string ProductCodes
    {
        get { return productCodes; }
        set { productCodes = value; }
    }
    #endregion
    #region Validate
    /// <summary>
    /// Accepts only an activated product or trial license that has a non-empty product key, whose
    /// product shares a code with ProductCodes, and that is a trial or passes the version check.
    /// The state is always written out, so callers can act on it even when the result is false.
    /// </summary>
    private static bool IsCompatible(
        ILicense<LicensedProduct> licenseData, out ActivationState state)
    {
        bool result = false;

        state = licenseData.State;

        var platform = licenseData.ProductKey;

        if ((state == ActivationState.ProductActivated ||
             state == ActivationState.TrialActivated)
            && !string.IsNullOrEmpty(platform))
        {
            var productCodes = ProductCodes;
            // ProductCodes is upper-cased and split on ',' and ';'. The product's i value is split
            // on ',' only and compared as it is. If no code is shared, the license is rejected.
            if (!productCodes.ToUpperInvariant().Split(',', ';').Any(p =>
                licenseData.Product.i.Split(',').Contains(p)))
                return false;

            // A trial flag, or the word Trial anywhere in the key in any case, is accepted without
            // a version check.
            if (licenseData.IsTrial ||
                platform.IndexOf("Trial", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = true;
            }
            else if (platform.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                int licenseMinor = 0;
                int licensePatch = 0;
                // Characters 1 to 4 of the key give the minor number and character 6 gives the
                // patch. For "v0123.4" these are 123 and 4, so builds up to (123 + 1) * 10 + 4 =
                // 1244 are accepted. Digits that do not parse, or a key that does not start with
                // v, leave the result false.
                if (int.TryParse(platform.Substring(1, 4), out licenseMinor) &&
                    int.TryParse(platform.Substring(6, 1), out licensePatch))
                {
                    result = licenseData.Product.Version.Build <= (licenseMinor + 1) * 10 + licensePatch;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Does nothing, so the cached product list in licenseProducts survives it.
    /// </summary>
    internal static void Reset(string message = null)
    {
    }
    #endregion
    #region Factory

    /// <summary>
    /// Returns a NoLicense placeholder and passes versionUpgrade on to it.
    /// </summary>
    internal static ILicense<LicensedProduct> CreateLicense(LicensedProduct product, bool versionUpgrade)
    {
        return new MissingLicense<LicensedProduct>(product, versionUpgrade);
    }

    /// <summary>
    /// Returns a placeholder that always reports TrialActivated.
    /// </summary>
    internal static ILicense<LicensedProduct> CreateTrialLicense(LicensedProduct product)
    {
        return new TrialLicense<LicensedProduct>(product);
    }
    #endregion
    #region Products

    /// <summary>
    /// These fixed types are appended after the types found by reflection, so the lookups check
    /// them last.
    /// </summary>
    private static Type[] products = new Type[]{
      typeof(aq),
      typeof(ar),
      typeof(av),
      typeof(at),
      typeof(au),
      typeof(ax),
      typeof(aw),
      typeof(ay),
      typeof(az),
      typeof(ba),
      typeof(bb),
      typeof(bc),
      typeof(bd),
      typeof(be),
      typeof(bf),
      typeof(bj),
      typeof(bh),
      typeof(bi),
      typeof(bl),
      typeof(bk),
      typeof(bm),
      typeof(bp),
      typeof(bn),
      typeof(bo),
      typeof(bg),
      typeof(@as)
    };
    /// <summary>
    /// Null until GetMembers first runs. After that it keeps the filtered product types for every
    /// later call, for both property names.
    /// </summary>
    private static System.Collections.Generic.List<Type> licenseProducts = null;
    #endregion
    #region Standard Procedure
    /// <summary>
    /// DesignTimeLicense/RunTimeLicenseプロパティを持つ型の
    /// MemberInfoインスタンス群を取得します。
    /// </summary>
    private static MemberInfo[] GetMembers(string propertyName)
    {
        // Builds the product list only once; later calls reuse the cached list whatever
        // propertyName is.
        if (licenseProducts == null)
        {
            var caller = Assembly.GetExecutingAssembly();
            Type[] types = null;
            try
            {
                // If some types fail to load, the types that did load are used instead.
                types = caller.GetTypes();
            }
            catch (ReflectionTypeLoadException rle) {
                types = rle.Types.Where(t => t != null).ToArray();
            }

            // Reflected subclasses of LicensedProduct come first, skipping any already in
            // products, and then the fixed list follows.
            licenseProducts = new System.Collections.Generic.List<Type>(types.Where(p =>
                p.IsSubclassOf(typeof(LicensedProduct)) &&
                !products.Contains(p)));

            licenseProducts.AddRange(products);

            var productCodes = ProductCodes.Split(',', ';');
            // Each candidate is created through its public parameterless constructor. It is kept
            // only if one of its comma-separated i values equals a ProductCodes entry exactly,
            // case included.
            licenseProducts = licenseProducts.Where(
                p => productCodes.Any(pc =>
                     (p.GetConstructor(Type.EmptyTypes).Invoke(null) as LicensedProduct)
                     .i.Split(',').Contains(pc))).ToList();

        }

        // ProductLicenses<T>のプロパティを取得する
        var genericType = typeof(ProductLicenses<>);
        var members = new MemberInfo[licenseProducts.Count];

        for (var i = 0; i < licenseProducts.Count; i++)
        {
            var constructed = genericType.MakeGenericType(new Type[] { licenseProducts[i] });
            // Each ProductLicenses<T> must expose a public static member with this name; the first
            // match is taken.
            var member = constructed.GetMember(propertyName, BindingFlags.Static | BindingFlags.Public);
            members[i] = member[0];
        }

        return members;
    }
    /// <summary>
    /// DesignTimeLicense/RunTimeLicenseプロパティを持つ型インスタンスから
    /// ILicense{T} を求める
    /// </summary>
    private static ILicense<LicensedProduct> GetLicenseData(string propertyName)
    {
        // Returns the first compatible license in list order. Failing that, an activated but
        // incompatible license or an expired product license is kept, and the search goes on. A
        // TrialExpired license, or an InvalidLicense for the @as product, ends the search and is
        // returned. The result is null when nothing matches.
        ILicense<LicensedProduct> result = null;
        foreach (var member in GetMembers(propertyName))
        {
            var data = ((PropertyInfo)member).GetValue(null) as ILicense<LicensedProduct>;

            ActivationState state;
            if (IsCompatible(data, out state))
            {
                result = data;
                break;
            }

            if (state == ActivationState.ProductActivated || state == ActivationState.ProductExpired)
            {
                // Among kept licenses, the one with the greater ordinal Message wins. Activated
                // ones are wrapped in ActivatedLicense before they are stored, so later
                // comparisons use the wrapper's Message.
                if (result == null || string.CompareOrdinal(result.Message, data.Message) < 0)
                    result = (state == ActivationState.ProductActivated) ?
                        new ActivatedLicense<LicensedProduct>(data) : (ILicense<LicensedProduct>)data;
                continue;
            }

            if (state == ActivationState.TrialExpired ||
                (state == ActivationState.InvalidLicense && data.Product is @as))
            {
                result = data;
                break;
            }
        }

        return result;
    }

    internal static ILicense<LicensedProduct> FindDesignTimeLicense()
    {
        return GetLicenseData("DesignTimeLicense");
    }

    internal static ILicense<LicensedProduct> FindRunTimeLicense()
    {
        return GetLicenseData("RunTimeLicense");
    }
    #endregion

    /// <summary>
    /// Starts from the first license whose product equals product by ProductId. A later compatible
    /// or TrialExpired license replaces it, and so does an activated license that failed
    /// IsCompatible; the last replacement wins. A compatible ProductActivated license is returned
    /// at once, without the ActivatedLicense wrapper that is applied at the end.
    /// </summary>
    internal static ILicense<LicensedProduct> ResolveRunTimeLicense(LicensedProduct product)
    {
        var members = GetMembers("RunTimeLicense");

        ILicense<LicensedProduct> result = null;
        foreach (var member in members)
        {
            var data = ((PropertyInfo)member).GetValue(null) as ILicense<LicensedProduct>;
            if (result == null && data.Product.Equals(product))
                result = data;

            ActivationState state;
            if (IsCompatible(data, out state) ||
                (state == ActivationState.TrialExpired))
            {
                if (state == ActivationState.ProductActivated)
                    return data;
                result = data;
            }
            else if (state == ActivationState.ProductActivated)
            {
                result = data;
            }
        }

        // If nothing is found, the result is a NoLicense placeholder marked for version upgrade,
        // never null.
        if (result == null)
            result = CreateLicense(product, true);
        else if (result.State == ActivationState.ProductActivated)
            result = new ActivatedLicense<LicensedProduct>(result);

        return result;
    }
}
