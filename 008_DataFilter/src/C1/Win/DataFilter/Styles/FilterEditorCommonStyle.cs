using System;
using System.ComponentModel;
using System.Drawing;

using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the filter editor on the screen.
    /// </summary>
    public class FilterEditorCommonStyle : BaseC1FrameworkStyle
    {
        /// <summary>
        /// Empty BackColor means no color has been set here. The drawing code decides what an empty
        /// value shows.
        /// </summary>
        internal FilterEditorCommonStyle()
            : base()
        {
            BackColor = Color.Empty;

            // Lines are off by default. The color, dash and width below only matter once ShowLines
            // is true.
            ShowLines = false;
            // The empty color set here is what a fresh style holds. ResetLinesColor writes Black
            // instead, so a reset does not return to this state.
            LinesColor = Color.Empty;
            // Dot matches the fallback in ShouldSerializeLinesStyle and ResetLinesStyle for when
            // there is no DefaultStyle.
            LinesStyle = DashStyle.Dot;
            // Width starts at 0, while ResetLinesWidth writes 1. A fresh style and a reset one
            // therefore differ.
            LinesWidth = 0;
        }

        /// <summary>
        /// Copies ths given <see cref="BackgroundBrushProvider"/> to <see cref="BaseStyle.BackBrushProvider"/>.
        /// </summary>
        /// <param name="provider"><see cref="BackgroundBrushProvider"/> to copy.</param>
        internal void CopyBackgroundBrushFrom(BackgroundBrushProvider provider)
        {
            // Copies the provider's contents into the existing BackBrushProvider and keeps the
            // same object; with no BackBrushProvider nothing is copied.
            BackgroundBrushProviderExtension.Copy(BackBrushProvider, provider);
        }

        /// <summary>
        /// Gets or sets the color to use when painting the background of the DataFilter editor.
        /// </summary>
        /// <remarks>
        /// <para>This property is used to get or set the display attribute that specifies a style in which the background 
        /// element is to be rendered on the screen.</para>
        /// </remarks>
        [
        C1Description("Style.BackColor", "Gets or sets the Color used to paint the background."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public Color BackColor
        {
            get
            {
                // While a brush provider is attached, its color wins over the stored value.
                if (BackBrushProvider != null)
                    return BackBrushProvider.BackColor;
                // Reached only when no brush provider is attached.
                return (Color)GetProperty("BackColor");
            }
            set
            {
                // The provider is dropped first so the getter falls through to the stored value.
                // Without this, the new color would be hidden by the provider's color.
                BackBrushProvider = null;
                SetProperty(value, "BackColor");
            }
        }

        /// <summary>
        /// Returns whether the BackColor property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether to serialize 
        /// the value of the property into generated code.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeBackColor()
        {
            // Compares only the stored value. A color supplied by a brush provider does not count
            // toward serialization.
            return !IsDefaultProperty("BackColor");
        }

        /// <summary>
        ///  Resets the value of the BackColor property to its default.
        /// This method is called by the design environment when the paired context menu is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetBackColor()
        {
            // Empty matches the value set in the constructor.
            ResetProperty("BackColor", Color.Empty);
        }

        /// <summary>
        /// Gets or sets a value indicating displays lines or not.
        /// </summary>
        [
        C1Description("Style.ShowLines", "Gets or sets a value indicating displays lines or not."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool ShowLines
        {
            get { return (bool)GetProperty("ShowLines"); }
            set
            {
                SetProperty(value, "ShowLines");
            }
        }

        /// <summary>
        /// Returns whether the ShowLines property must be serialized (for design purpose).
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeShowLines()
        {
            // Serialized only when the value differs from the stored default of false.
            return !IsDefaultProperty("ShowLines");
        }

        /// <summary>
        /// Resets the value of the ShowLines property to its default.
        /// This method is called by the design environment when the paired context menu is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetShowLines()
        {
            // False, the same value the constructor sets.
            ResetProperty("ShowLines", false);
        }

        /// <summary>
        /// Gets or sets the color of lines.
        /// </summary>
        [
        C1Description("Style.LinesColor", "Gets or sets a value indicating displays lines or not."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public Color LinesColor
        {
            get { return (Color)GetProperty("LinesColor"); }
            set
            {
                SetProperty(value, "LinesColor");
            }
        }

        /// <summary>
        /// Returns whether the LinesColor property must be serialized (for design purpose).
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeLinesColor()
        {
            // Compared against the stored default, not against the Black that ResetLinesColor
            // writes.
            return !IsDefaultProperty("LinesColor");
        }

        /// <summary>
        /// Resets the value of the LinesColor property to its default.
        /// This method is called by the design environment when the paired context menu is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetLinesColor()
        {
            // Black is written as the reset value, while the constructor sets an empty color.
            ResetProperty("LinesColor", Color.Black);
        }

        /// <summary>
        /// Gets or sets the style of dashed lines.
        /// </summary>
        [
        C1Description("Style.LinesStyle", "Gets or sets the style of dashed lines."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public DashStyle LinesStyle
        {
            get { return (DashStyle)GetProperty("LinesStyle"); }
            set
            {
                SetProperty(value, "LinesStyle");
            }
        }

        /// <summary>
        /// Returns whether the LinesStyle property must be serialized (for design purpose).
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeLinesStyle()
        {
            // Unlike the other properties here, this one compares against the DefaultStyle object.
            // It falls back to Dot when there is none.
            FilterEditorCommonStyle defaultStyle = (FilterEditorCommonStyle)DefaultStyle;
            // Example: with no DefaultStyle, Dash is serialized and Dot is not.
            return (!(this.LinesStyle.Equals((defaultStyle != null) ? defaultStyle.LinesStyle : DashStyle.Dot)));
        }

        /// <summary>
        ///  Resets the value of the LinesStyle property to its default.
        /// </summary>
        protected void ResetLinesStyle()
        {
            // The reset value follows the same rule as ShouldSerializeLinesStyle, so after a reset
            // the property is never serialized.
            FilterEditorCommonStyle defaultStyle = (FilterEditorCommonStyle)DefaultStyle;
            // Goes through the public setter, not ResetProperty.
            LinesStyle = (defaultStyle != null) ? defaultStyle.LinesStyle : DashStyle.Dot;
        }

        /// <summary>
        /// Gets or sets the width of lines.
        /// </summary>
        [
        C1Description("Style.ShowLines", "Gets or sets the width of lines."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public int LinesWidth
        {
            get { return (int)GetProperty("LinesWidth"); }
            set
            {
                SetProperty(value, "LinesWidth");
            }
        }

        /// <summary>
        /// Returns whether the LinesWidth property must be serialized (for design purpose).
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeLinesWidth()
        {
            // Compared against the stored default. A fresh style holds 0.
            return !IsDefaultProperty("LinesWidth");
        }

        /// <summary>
        /// Resets the value of the LinesWidth property to its default.
        /// This method is called by the design environment when the paired context menu is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetLinesWidth()
        {
            // Writes 1, not the 0 the constructor sets.
            ResetProperty("LinesWidth", 1);
        }
    }
}
