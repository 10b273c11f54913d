/*
 * Holds the group panel's three element styles, Common, Group and ClearButton, each stored by name
 * in the underlying theme. Every read of one of them returns a new wrapper object with the theme
 * provider attached. The bulk operations switch notifications off, touch all three styles, switch
 * notifications back on and then raise a single PropertyChanged named "GroupPanelStyles". Those
 * operations are copying from a prototype, Reset and LoadFromSettings, so listeners get one change
 * for the whole batch.
 */
using System.ComponentModel;
using C1.Framework;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Contains styles used by C1FlexGridGroupPanel control.
    /// </summary>
    public class GroupPanelStyles : BaseTheme
    {
        #region Initialize

        internal GroupPanelStyles(GroupPanelTheme stylesContainer) : base(stylesContainer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupPanelStyles"/> class.
        /// </summary>
        /// <param name="prototype">Prototype object to initialize on.</param>
        public GroupPanelStyles(GroupPanelStyles prototype) : base(prototype)
        {
            // Copies the prototype's three styles into this instance after the base constructor
            // has run.
            this.Initialize(prototype);
        }

        internal GroupPanelStyles(GroupPanelStyles prototype, GroupPanelTheme stylesContainer) : base(prototype, stylesContainer)
        {
            this.Initialize(prototype);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets style contains display attributes that determine the appearance of C1FlexGridGroupPanel control on the screen.
        /// </summary>
        [
        C1Description("GroupPanelStyles.Common", "Gets or sets style contains display attributes that determine the appearance of C1FlexGridGroupPanel control on the screen."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)
        ]
        public GroupPanelCommonStyle Common
        {
            get
            {
                // A new GroupPanelCommonStyle is built on every read from the style stored under
                // "Common". The provider is attached so its defaults and serialization checks can
                // resolve against the cached theme.
                var result = new GroupPanelCommonStyle(this.GetStyle("Common"));
                result.ThemeProvider = this.Provider;
                return result;
            }
            set
            {
                // Stores the given style's framework style under "Common". The cast means the
                // value must be a GroupPanelCommonStyle.
                this.SetStyle(((GroupPanelCommonStyle)value).FrameworkStyle, "Common");
            }
        }

        internal bool ShouldSerializeCommon()
        {
            return !this.Common.IsDefaultStyle;
        }

        internal void ResetCommon()
        {
            this.Common.CopyFromBaseStyle();
        }

        /// <summary>
        /// Gets or sets style contains display attributes that determine the appearance of group element on the screen.
        /// </summary>
        [
        C1Description("GroupPanelStyles.Group", "Gets or sets style contains display attributes that determine the appearance of group element on the screen."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)
        ]
        public GroupStyle Group
        {
            get
            {
                // Like Common, each read wraps the style stored under "Group" in a new GroupStyle
                // with the provider attached.
                var result = new GroupStyle(this.GetStyle("Group"));
                result.ThemeProvider = this.Provider;
                return result;
            }
            set
            {
                this.SetStyle(((GroupStyle)value).FrameworkStyle, "Group");
            }
        }

        internal bool ShouldSerializeGroup()
        {
            return !this.Group.IsDefaultStyle;
        }

        internal void ResetGroup()
        {
            this.Group.CopyFromBaseStyle();
        }

        /// <summary>
        /// Gets or sets style contains display attributes that determine the appearance of ClearButton element on the screen.
        /// </summary>
        [
        C1Description("GroupPanelStyles.ClearButton", "Gets or sets style contains display attributes that determine the appearance of ClearButton element on the screen."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)
        ]
        public ClearButtonStyle ClearButton
        {
            get
            {
                // Each read wraps the style stored under "ClearButton" in a new ClearButtonStyle
                // with the provider attached.
                var result = new ClearButtonStyle(this.GetStyle("ClearButton"));
                result.ThemeProvider = this.Provider;
                return result;
            }
            set
            {
                this.SetStyle(((ClearButtonStyle)value).FrameworkStyle, "ClearButton");
            }
        }

        internal bool ShouldSerializeClearButton()
        {
            return !this.ClearButton.IsDefaultStyle;
        }

        internal void ResetClearButton()
        {
            this.ClearButton.CopyFromBaseStyle();
        }
        #endregion

        #region Implementation
        private void Initialize(GroupPanelStyles prototype)
        {
            // Copies each element style from the prototype's framework style with notifications
            // off. One change for the whole set is raised only after notifications are back on.
            this.NotificationsEnabled = false;
            this.Common.CopyFromStyle(prototype.Common.FrameworkStyle);
            this.Group.CopyFromStyle(prototype.Group.FrameworkStyle);
            this.ClearButton.CopyFromStyle(prototype.ClearButton.FrameworkStyle);
            this.NotificationsEnabled = true;
            this.OnPropertyChanged(this, new PropertyChangedEventArgs("GroupPanelStyles"));
        }

        internal override void ApplyFont(System.Drawing.Font font)
        {
            // Only the common element takes the font, and the Group and ClearButton styles are
            // left as they are.
            this.Common.Font = font;
        }

        internal override bool IsInitialized
        {
            get
            {
                // True only when all three styles equal their theme defaults. Any customized style
                // makes it false.
                return
                    this.Common.IsDefaultStyle &&
                    this.Group.IsDefaultStyle &&
                    this.ClearButton.IsDefaultStyle;
            }
        }

        /// <summary>
        /// Reset the styles to default values.
        /// </summary>
        public override void Reset()
        {
            this.NotificationsEnabled = false;
            // Each style restores its values through CopyFromBaseStyle while notifications are
            // off, followed by one change event for the set.
            this.Common.CopyFromBaseStyle();
            this.Group.CopyFromBaseStyle();
            this.ClearButton.CopyFromBaseStyle();
            this.NotificationsEnabled = true;
            this.OnPropertyChanged(this, new PropertyChangedEventArgs("GroupPanelStyles"));
        }

        internal override void LoadFromSettings(ThemeReader style)
        {
            this.NotificationsEnabled = false;
            // Loads the three styles in order under notification suppression, then raises one
            // change for the set.
            this.Common.LoadFromSettings(style);
            this.Group.LoadFromSettings(style);
            this.ClearButton.LoadFromSettings(style);
            this.NotificationsEnabled = true;
            this.OnPropertyChanged(this, new PropertyChangedEventArgs("GroupPanelStyles"));
        }
        #endregion
    }
}
