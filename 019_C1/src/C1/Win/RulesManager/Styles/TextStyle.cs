/*
 * Holds the text-specific display settings (font, text color, background color, border color) for
 * an element, keeping each value in the base class's property store under its property name. Each
 * property pairs a getter and setter over that store with a ShouldSerialize and Reset method,
 * which the Windows Forms designer finds by name to decide what to write and how to restore
 * defaults. Background color is the one exception: a brush provider, when present, supplies it
 * instead of the stored value.
 */
using C1.Win.RulesManager.Localization;
using System.Drawing;
using Color = System.Drawing.Color;

namespace C1.Win.RulesManager.Styles
{
    /// <summary>
    /// Represents an object that determines the specific style of the text elements.
    /// </summary>
    public class TextStyle : BaseElementStyle
    {
        internal TextStyle()
        {
            // All three colors start as Color.Empty; the BackColor assignment goes through its
            // setter, so it also leaves BackBrushProvider null.
            this.ForeColor = Color.Empty;
            this.BackColor = Color.Empty;
            this.BorderColor = Color.Empty;
        }

        /// <summary>
        /// Gets or sets text font of element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), C1Description("Style.Font", "Gets or sets text font of element.")]
        public System.Drawing.Font Font
        {
            // The string key must match the one used by SetProperty, IsDefaultProperty and
            // ResetProperty, or the value and its default state fall out of step.
            get { return (System.Drawing.Font)GetProperty("Font"); }
            set { this.SetProperty(value, "Font"); }
        }
        /// <summary>
        /// Returns true only when the stored font differs from the default, so the designer writes
        /// Font only after it has been changed.
        /// </summary>
        internal bool ShouldSerializeFont()
        {
            return !IsDefaultProperty("Font");
        }
        internal void ResetFont()
        {
            ResetProperty("Font");
        }

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the text.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
        public System.Drawing.Color ForeColor
        {
            get { return (System.Drawing.Color)GetProperty("ForeColor"); }
            set { this.SetProperty(value, "ForeColor"); }
        }
        internal bool ShouldSerializeForeColor()
        {
            return !IsDefaultProperty("ForeColor");
        }
        internal void ResetForeColor()
        {
            ResetProperty("ForeColor");
        }

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the background.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
        public new System.Drawing.Color BackColor
        {
            get
            {
                // A non-null brush provider takes precedence, so the stored BackColor is ignored
                // while one is attached.
                if (this.BackBrushProvider != null)
                {
                    return this.BackBrushProvider.BackColor;
                }
                return (System.Drawing.Color)GetProperty("BackColor");
            }
            set
            {
                // The provider is cleared before storing so the getter returns this new color;
                // otherwise it would keep returning the provider's color.
                this.BackBrushProvider = null;
                this.SetProperty(value, "BackColor");
            }
        }
        internal bool ShouldSerializeBackColor()
        {
            return !IsDefaultProperty("BackColor");
        }
        internal void ResetBackColor()
        {
            ResetProperty("BackColor");
        }

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to draw the border around the element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), C1Description("Style.BorderColor", "Gets or sets the System.Drawing.Color used to draw the border around the element.")]
        public virtual System.Drawing.Color BorderColor
        {
            get { return (System.Drawing.Color)GetProperty("BorderColor"); }
            set { this.SetProperty(value, "BorderColor"); }
        }
        internal bool ShouldSerializeBorderColor()
        {
            return !IsDefaultProperty("BorderColor");
        }
        internal void ResetBorderColor()
        {
            ResetProperty("BorderColor");
        }

    }
}
