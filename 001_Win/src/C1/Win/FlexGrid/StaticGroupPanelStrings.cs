/*
 * Ties the grouping panel's localized text to StringsManager. The attribute classes pass
 * GroupPanelDesignStrings as the resource source for designer descriptions and categories. The
 * static string properties each call StringsManager.GetString with the getter's own MethodInfo
 * plus an English default text. Each class keeps a static ResourceManager that callers can set and
 * reads the UI culture from the current thread.
 */
using System;
using System.Linq;
using System.Reflection;
using C1.Win.Localization;
using System.Resources;
using System.Globalization;
using System.Threading;

namespace C1.Win.FlexGrid
{
	/// <exclude/>
    [System.AttributeUsage(AttributeTargets.All)]
	internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
	{
        /// <summary>
        /// Passes GroupPanelDesignStrings as the resource type with the key and default
        /// description, so attributes in this namespace resolve their text through that class.
        /// </summary>
        public C1DescriptionAttribute(string key, string description)
			: base(typeof(GroupPanelDesignStrings), key, description)
		{
		}
	}

	/// <exclude/>
    [System.AttributeUsage(AttributeTargets.All)]
	internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
	{
        /// <summary>
        /// Category without a separate key; the two-argument overload below takes one explicitly.
        /// </summary>
        public C1CategoryAttribute(string categoryName)
            : base(typeof(GroupPanelDesignStrings), categoryName)
		{
		}

        public C1CategoryAttribute(string key, string categoryName)
            : base(typeof(GroupPanelDesignStrings), key, categoryName)
		{
		}
	}

	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class GroupPanelDesignStrings
	{
		/// <summary>
		/// Static, shared by every caller in the process; assigned only through the setter.
		/// </summary>
		static ResourceManager _resourceManager;

		/// <exclude/>
		public static ResourceManager ResourceManager
		{
			get
			{
				return _resourceManager;
			}
			set
			{
				_resourceManager = value;
			}
		}

        /// <exclude/>
        public static System.Globalization.CultureInfo UICulture
        {
            get
            {
                // Read from the calling thread on every access, so each thread can see a different
                // culture.
                return System.Threading.Thread.CurrentThread.CurrentUICulture;
            }
        }
		
        public static string AboutGroupPanel
        {
            get 
            { 
                // GetCurrentMethod returns this getter, which lets StringsManager tell the strings
                // apart; the literal is the English default passed with it.
                return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "About C1FlexGridGroupPanel");
            }
        }
	}

	/// <summary>
	/// Provides localizable runtime strings.
	/// </summary>
	public static class GroupPanelRuntimeStrings
	{
		private static ResourceManager _resourceManager;

        /// <summary>
        /// Gets resource manager.
        /// </summary>
		public static ResourceManager ResourceManager
		{
			get
			{
				return _resourceManager;
			}
			set
			{
				_resourceManager = value;
			}
		}

        /// <summary>
        /// Gets interface culture.
        /// </summary>
        public static System.Globalization.CultureInfo UICulture
        {
            get
            {
                return System.Threading.Thread.CurrentThread.CurrentUICulture;
            }
        }
		
		/// <summary>
		/// Localizable string constants.
		/// </summary>
		public static class Labels
		{
            public static string ClearGrouping
            {
                get
                {
                    // Each label getter follows the same pattern: its own MethodInfo plus an
                    // English default.
                    return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Clear Grouping");
                }
            }

            public static string Clear
            {
                get
                {
                    return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Clear");
                }
            }

            public static string Collapse
            {
                get
                {
                    return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Collapse");
                }
            }

            public static string Expand
            {
                get
                {
                    return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Expand");
                }
            }

            public static string FullCollapse
            {
                get
                {
                    return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Full Collapse");
                }
            }

            public static string FullExpand
            {
                get
                {
                    return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Full Expand");
                }
            }
		}

        /// <summary>
        /// Gets the default text of the group panel.
        /// </summary>
        public static string GroupPanelText
        {
            get
            {
                // Same text as the DefaultValue on the panel's Text property.
                return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Drag a column here to group by that column.");
            }
        }
	}
}
