using System.ComponentModel;
using C1.Win.Themes;

namespace C1.Win.Input.Theme.MultiSelect
{
    /// <summary>
    /// Theme styles for <see cref="T:C1.Win.Input.TagEditor" />.
    /// </summary>
    public class TagEditorStyles : BaseC1FrameworkStyle
    {
        /// <summary>
        /// Root names the path under which these styles are kept in the theme. Renaming it would
        /// stop existing themes from matching this control.
        /// </summary>
        internal TagEditorStyles(TagEditorThemeProvider themeProvider) : base(themeProvider, null, new Themes.StyledPropertyInfo[0])
        {
            Root = "C1Input\\C1MultiSelect\\C1TagEditor";
            // All three element styles are created up front, so Common, Tag and RemoveButton are
            // never null when ShouldSerialize or Reset runs.
            this.Common = new TagEditorCommonStyle();
            this.Tag = new TagStyle();
            this.RemoveButton = new RemoveButtonStyle();
        }
        /// <summary>
        /// Gets or sets style contains display attributes that determine the appearance of C1TagEditor control on the screen.
        /// </summary>
        [C1.Win.Input.MultiSelect.Localization.C1Description("TagEditorStyles.Common", "Gets or sets style contains display attributes that determine the appearance of C1TagEditor control on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TagEditorCommonStyle Common
        {
            get
            {
                return (TagEditorCommonStyle)this.GetProperty("Common");
            }

            set
            {
                this.SetProperty(value, "Common");
            }
        }

        /// <summary>
        /// Whether this is serialized depends on the whole nested style, so changing any single
        /// Common value causes Common to be written.
        /// </summary>
        internal bool ShouldSerializeCommon()
        {
            return !this.Common.IsDefault;
        }

        internal void ResetCommon()
        {
            this.Common.Reset();
        }
        /// <summary>
        /// Gets or sets style contains display attributes that determine the appearance of tag element on the screen.
        /// </summary>
        [C1.Win.Input.MultiSelect.Localization.C1Description("TagEditorStyles.Tag", "Gets or sets style contains display attributes that determine the appearance of tag element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TagStyle Tag
        {
            get
            {
                return (TagStyle)this.GetProperty("Tag");
            }

            set
            {
                this.SetProperty(value, "Tag");
            }
        }

        internal bool ShouldSerializeTag()
        {
            return !this.Tag.IsDefault;
        }

        internal void ResetTag()
        {
            this.Tag.Reset();
        }
        /// <summary>
        /// Gets or sets style contains display attributes that determine the appearance of RemoveButton element on the screen.
        /// </summary>
        [C1.Win.Input.MultiSelect.Localization.C1Description("TagEditorStyles.RemoveButton", "Gets or sets style contains display attributes that determine the appearance of RemoveButton element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RemoveButtonStyle RemoveButton
        {
            get
            {
                return (RemoveButtonStyle)this.GetProperty("RemoveButton");
            }

            set
            {
                this.SetProperty(value, "RemoveButton");
            }
        }

        internal bool ShouldSerializeRemoveButton()
        {
            return !this.RemoveButton.IsDefault;
        }

        internal void ResetRemoveButton()
        {
            this.RemoveButton.Reset();
        }
    }
}
