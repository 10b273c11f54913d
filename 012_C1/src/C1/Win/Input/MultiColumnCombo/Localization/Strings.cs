/*
 * Holds run-time messages for the multi-column combo, looked up through the shared strings manager
 * with an English default. Like the design-time strings, it keeps a settable static resource
 * manager and a UI culture cached on first read, and it is hidden from editor completion.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace C1.Win.Input.MultiColumnCombo.Localization
{
	/// <summary>
	/// Contains information about string properties localized for current culture.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class Strings
	{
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
		/// Gets UI culture information for current language.
		/// </summary>
		public static CultureInfo UICulture
		{
			get
			{
				if (_ci == null)
					_ci = CultureInfo.CurrentUICulture;
				return _ci;
			}
		}

		/// <summary>
		/// Exception message strings.
		/// </summary>
		public static class ExceptionMessages
		{			
			/// <summary>
			/// Looks up a localized string similar to The rowIndex argument value cannot be less than 0..
			/// </summary>
			public static string RowIndexCantBeLess0
			{
				get
				{
					// The getter's own method info identifies the entry, and the verbatim literal
					// is returned when no localized text exists.
					return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), @"The rowIndex argument value cannot be less than 0.");
				}
			}
		}
	}
}
