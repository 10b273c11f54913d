/// <summary>
/// Exposes fixed licensing help web addresses as read-only static properties, each returning the
/// same literal string on every call.
/// </summary>
internal static class LicenseLinks
{
	public static string GetStartedUrl { get { return "https://developer.vendor.example/get-started/"; } }
	/// <summary>
	/// Returns exactly the same string as GetStartedUrl, so callers of either property reach the
	/// same page.
	/// </summary>
	public static string GetStartedLinkUrl { get { return "https://developer.vendor.example/get-started/"; } }
	public static string PricingUrl { get { return "http://developer.vendor.example/pricing"; } }
	public static string OnlineLicenseOverviewUrl { get { return "http://developer.vendor.example/docs/license/online-license/overview.html"; } }
	public static string FaqUrl { get { return "https://developer.vendor.example/sales/faq/"; } }
}
