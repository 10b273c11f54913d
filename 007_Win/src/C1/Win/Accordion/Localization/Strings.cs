/*
 * Supplies the runtime text that names accordion parts for UI Automation, fetched by
 * StringsManager with each getter's MethodBase and an English template. The class is hidden from
 * editor IntelliSense.
 */
using C1.Win.Localization;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace C1.Win.Accordion.Localization
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class Strings
	{
		private static ResourceManager _rm;
		/// <summary>
		/// Lazily set to CurrentUICulture on the first UICulture read and never refreshed after
		/// that.
		/// </summary>
		private static CultureInfo _ci;

		public static ResourceManager ResourceManager
		{
			get
			{
				return _rm;
			}
			set
			{
				_rm = value;
			}
		}

		public static CultureInfo UICulture
		{
			get
			{
				if (_ci == null)
				{
					_ci = CultureInfo.CurrentUICulture;
				}
				return _ci;
			}
		}

		/// <summary>
		/// Each template takes one argument in {0}; formatting ExpandedPageName with "General"
		/// gives "Expanded General" when the fallback text is used.
		/// </summary>
		public static class UiaItems
		{
			public static string ExpandedPageName
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expanded {0}");
				}
			}

			public static string CollapsedPageName
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Collapsed {0}");
				}
			}

			public static string PageCloseButtonName
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Close {0}");
				}
			}

			public static string PageContentName
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0} page content");
				}
			}
		}
	}
}
