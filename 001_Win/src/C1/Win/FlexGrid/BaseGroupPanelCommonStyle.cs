/*
 * Wraps a framework style for the group panel's common element, or for its hot or disabled state,
 * with a settings path and a theme default chosen by its name. Initialize builds SettingsPath from
 * the prefix plus Name, so "Common" gives "C1FlexGrid\C1FlexGridGroupPanel\Common". DefaultStyle
 * returns the matching state of the cached theme's Common style.
 */
using System;
using System.Drawing.Design;
using C1.Framework;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides support for styles of C1FlexGridGroupPanel common element based on <see cref="BaseContentStyle"/> class.
    /// </summary>
    public class BaseGroupPanelCommonStyle : BaseContentStyle
    {
        #region Fields

        private string _assemblyName = "C1FlexGrid\\C1FlexGridGroupPanel\\";

        #endregion

        #region Initialize
        internal BaseGroupPanelCommonStyle(string name) : base(name)
        {
            this.Initialize();
            // Only the name-only constructor installs a TintedStyle, which
            // GroupPanelCommonStyle.DragMarkerColor reads its tint from. Initialize ran just
            // before this and only used Name to build SettingsPath.
            this.FrameworkStyle = new TintedStyle(name);
        }

        internal BaseGroupPanelCommonStyle(C1.Framework.Style prototype) : base(prototype)
        {
            this.Initialize();
        }

        internal BaseGroupPanelCommonStyle(C1.Framework.Style prototype, string name) : base(prototype, name)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.SettingsPath = this._assemblyName + this.Name;
        }
        #endregion

        #region Implementation
        internal override BasePropStyle DefaultStyle
        {
            get
            {
                var theme = this.ThemeProvider;

                if (theme != null)
                {
                    GroupPanelCommonStyle prototype = ((GroupPanelStyles)theme.CachedTheme).Common;

                    // Names other than the three listed throw. A missing ThemeProvider gives null
                    // without the name being looked at.
                    switch (this.Name)
                    {
                        case "Common":
                            return prototype;
                        case @"Common\Hot":
                            return prototype.Hot;
                        case @"Common\Disabled":
                            return prototype.Disabled;
                        default:
                            throw new Exception("Unknown style name!");
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
