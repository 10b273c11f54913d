using C1.Win.RulesManager.Localization;
using System.Drawing;
using Color = System.Drawing.Color;

namespace C1.Win.RulesManager.Styles
{
    /// <summary>
    /// Represents an object that determines the styles of runtime strings.
    /// </summary>
    public class StringsStyle : C1.Win.Themes.BaseC1FrameworkStyle
    {
        /// <summary>
        /// All three text styles are created up front; the ShouldSerialize and Reset methods below
        /// dereference them without null checks.
        /// </summary>
        internal StringsStyle()
        {
            this.Header = new TextStyle();
            this.Titles = new TextStyle();
            this.Labels = new TextStyle();
        }

        /// <summary>
        /// Gets the TextStyle containing display attributes that determine the general appearance of the control header on the screen.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), C1Description("Style.Header", "The TextStyle containing display attributes that determine the general appearance of the control header on the screen.")]
        public TextStyle Header
        {
            get { return (TextStyle)GetProperty("Header"); }
            set { this.SetProperty(value, "Header"); }
        }
        /// <summary>
        /// Header is serialized as content, so designers write it only when at least one of its
        /// values is not at its default.
        /// </summary>
        internal bool ShouldSerializeHeader()
        {
            return !this.Header.IsDefault;
        }
        /// <summary>
        /// Resets values inside the existing Header object instead of assigning a new one, so the
        /// same instance stays in use.
        /// </summary>
        internal void ResetHeader()
        {
            this.Header.Reset();
        }

        /// <summary>
        /// Gets the TextStyle containing display attributes that determine the general appearance of the titles on the screen.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), C1Description("Style.Titles", "The TextStyle containing display attributes that determine the general appearance of the titles on the screen.")]
        public TextStyle Titles
        {
            get { return (TextStyle)GetProperty("Titles"); }
            set { this.SetProperty(value, "Titles"); }
        }
        internal bool ShouldSerializeTitles()
        {
            return !this.Titles.IsDefault;
        }
        internal void ResetTitles()
        {
            this.Titles.Reset();
        }

        /// <summary>
        /// Gets the TextStyle containing display attributes that determine the general appearance of the label elements on the screen.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), C1Description("Style.Titles", "The TextStyle containing display attributes that determine the general appearance of the label elements on the screen.")]
        public TextStyle Labels
        {
            get { return (TextStyle)GetProperty("Labels"); }
            set { this.SetProperty(value, "Labels"); }
        }
        /// <summary>
        /// Labels is written by designers only when some value inside it differs from its default.
        /// </summary>
        internal bool ShouldSerializeLabels()
        {
            return !this.Labels.IsDefault;
        }
        /// <summary>
        /// Labels is reset in place; the object itself is never replaced here.
        /// </summary>
        internal void ResetLabels()
        {
            this.Labels.Reset();
        }

    }
}
