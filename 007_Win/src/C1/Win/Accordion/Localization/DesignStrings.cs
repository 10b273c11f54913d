/*
 * Gives design-time text for the accordion, such as editor action labels and default page names,
 * through nested static classes whose getters ask StringsManager for a localized string. Each
 * getter passes its own MethodBase, identifying the property that is asking, together with the
 * English fallback text.
 */
using C1.Win.Localization;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace C1.Win.Accordion.Localization
{
	public static class DesignStrings
	{
		/// <summary>
		/// Settable from outside and null until assigned.
		/// </summary>
		private static ResourceManager _rm;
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

		/// <summary>
		/// Captures CurrentUICulture on the first read and keeps it, so later changes to the
		/// thread's UI culture are not picked up.
		/// </summary>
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

		public static class Action
		{
			public static string EditPages
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Pages");
				}
			}

			public static string HeaderText
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Header Text");
				}
			}

			public static string ContentWidth
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Content Width");
				}
			}

			public static string ContentHeight
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Content Height");
				}
			}

			public static string Icon
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Icon");
				}
			}
		}

		/// <summary>
		/// PageName is a format template; filling {0} with 3 turns the fallback into "Page 3".
		/// </summary>
		public static class Misc
		{
			public static string PageName
			{
				get
				{
					return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Page {0}");
				}
			}
		}
	}
}
