/*
 * Wraps a framework style for the group panel's clear button, or for its hot or disabled state,
 * and gives it a settings path and a theme default chosen by its name. Every constructor runs
 * Initialize, which turns word wrap off. Initialize also builds SettingsPath from the prefix plus
 * Name, so the name "ClearButton\Hot" gives "C1FlexGrid\C1FlexGridGroupPanel\ClearButton\Hot".
 * DefaultStyle returns the matching state of the cached theme's ClearButton style.
 */
using System;
using System.Drawing.Design;
using C1.Framework;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides support for styles of clear button based on <see cref="BaseContentStyle"/> class.
    /// </summary>
    public class BaseClearButtonStyle : BaseContentStyle
    {
        #region Fields

        /// <summary>
        /// Field initializers run before the base constructor call, so this prefix is already set
        /// when Initialize reads it from any constructor.
        /// </summary>
        private string _assemblyName = "C1FlexGrid\\C1FlexGridGroupPanel\\";

        #endregion

        #region Initialize
        internal BaseClearButtonStyle(string name) : base(name)
        {
            this.Initialize();
        }

        internal BaseClearButtonStyle(C1.Framework.Style prototype) : base(prototype)
        {
            this.Initialize();
        }

        internal BaseClearButtonStyle(C1.Framework.Style prototype, string name) : base(prototype, name)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.FrameworkStyle.WordWrap = false;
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
                    ClearButtonStyle prototype = ((GroupPanelStyles)theme.CachedTheme).ClearButton;

                    // Only the three names listed have a default, and any other name throws.
                    // Without a ThemeProvider the result is null, and the name is never checked.
                    switch (this.Name)
                    {
                        case "ClearButton":
                            return prototype;
                        case @"ClearButton\Hot":
                            return prototype.Hot;
                        case @"ClearButton\Disabled":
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
