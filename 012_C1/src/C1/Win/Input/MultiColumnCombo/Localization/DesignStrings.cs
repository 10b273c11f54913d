/*
 * Supplies design-time display text for the multi-column combo. Each string property asks the
 * shared strings manager for a localized value keyed by the calling property, and passes English
 * text to fall back on. The category attribute ties category names to this same class, so designer
 * categories go through the same lookup. The resource manager and culture are static, shared by
 * every caller.
 */
namespace C1.Win.Input.MultiColumnCombo.Localization
{
	using System;
	using System.Reflection;
	using System.Resources;
	using System.Globalization;

	[AttributeUsage(AttributeTargets.All)]
	internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
	{
		public C1CategoryAttribute(string categoryName)
			: base(typeof(DesignStrings), categoryName)
		{
		}

		public C1CategoryAttribute(string key, string categoryName)
			: base(typeof(DesignStrings), key, categoryName)
		{
		}
	}

	/// <summary>
	/// Contains information about string properties localized for design-time usages.
	/// </summary>
	public static class DesignStrings
	{
		/// <summary>
		/// Stays null until a caller assigns it; nothing in this class creates one.
		/// </summary>
		static ResourceManager _rm;

		/// <summary>
		/// Gets resource manager instance.
		/// </summary>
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

		static CultureInfo _ci;
		/// <summary>
		/// Gets UI culture information.
		/// </summary>
		public static CultureInfo UICulture
		{
			get
			{
				// The culture is captured on first read and kept, so later changes to the thread's
				// UI culture are not seen here.
				if (_ci == null)
					_ci = CultureInfo.CurrentUICulture;
				return _ci;
			}
		}

		/// <summary>
		/// Localized design-time strings for actions.
		/// </summary>
		public static class Action
		{
			/// <summary>
			/// Edit Columns.
			/// </summary>
			public static string EditColumns
			{
				get
				{
					// GetCurrentMethod yields this getter, which the manager uses to identify the
					// entry; the literal is the default text.
					return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Edit Columns");
				}
			}

			/// <summary>
			/// Choose Data Sources.
			/// </summary>
			public static string ChooseDataSource
			{
				get
				{
					return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Choose Data Sources");
				}
			}
		}
	}
}
