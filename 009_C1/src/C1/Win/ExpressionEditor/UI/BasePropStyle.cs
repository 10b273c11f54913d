/*
 * Holds layout and appearance settings for elements: padding, margins, background, border
 * thickness, border color and corner radius, each kept in the base property store under its own
 * name. ApplyToStyle copies only padding and margins onto a framework Style, after DPI scaling and
 * after the base class has applied its own part. The remaining properties are read by other code
 * through their getters. Most properties have a ShouldSerialize/Reset pair, and most resets pass
 * the same value the constructor assigns, so Reset returns a property to its constructed state.
 */
#region Using directives

using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using C1.Win.ExpressionEditor.Localization;
using SF = C1.Framework;
using StyleInfo = C1.Win.Themes.StyledPropertyInfo;

#endregion

namespace C1.Win.ExpressionEditor.UI
{
    /// <summary>
    /// Style abstract class, base for element layout styles
    /// </summary>
    public abstract class BasePropStyle : BaseStyle
    {
        #region ctors

        /// <summary>
        /// These defaults match the values passed by ResetPadding, ResetMargins, ResetBackColor,
        /// ResetBorder and ResetBorderColor, so resetting restores the constructed look.
        /// </summary>
        internal BasePropStyle()
            : base()
        {
            this.Padding = SF.Thickness.Empty;
            this.Margins = SF.Thickness.Empty;
            this.BackColor = Color.White;
            this.Border = SF.Thickness.Empty;
            this.BorderColor = Color.Black;
            this.Corners = 0;
        }

        #endregion

        #region Protected & Internal methods

        /// <summary>
        /// Applies this style to the destination style
        /// </summary>
        /// <param name="dst"></param>
        public override bool ApplyToStyle(SF.Style dst)
        {
            // The base class applies its part first, so the scaled padding and margins below
            // overwrite anything it set for those two.
            base.ApplyToStyle(dst);
            // Values are stored unscaled and converted for the current DPI each time they are
            // applied, so the stored designer values stay DPI-independent.
            dst.Padding = DpiScaler.ScaleThickness(this.Padding);
            dst.Margins = DpiScaler.ScaleThickness(this.Margins);
            // Returns true whatever the base call returned.
            return true;
        }
        #endregion

        #region Designer properties

        /// <summary>
        /// Describes the space between the border of a item cell
        /// and its contents.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        public virtual SF.Thickness Padding
        {
            get
            {
                return (SF.Thickness)this.GetProperty("Padding");
            }
            set
            {
                this.SetProperty(value, "Padding");
            }
        }

        internal bool ShouldSerializePadding()
        {
            return !this.IsDefaultProperty("Padding");
        }

        internal void ResetPadding()
        {
            // Resets to Thickness.Empty, the same value the constructor assigns.
            this.ResetProperty("Padding", SF.Thickness.Empty);
        }


        /// <summary>
        /// Describes the space outside of the border of a item cell.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
        public virtual SF.Thickness Margins
        {
            get
            {
                // The stored value is unboxed; it must have been stored as a Thickness, or the
                // cast throws.
                return (SF.Thickness)this.GetProperty("Margins");
            }
            set
            {
                this.SetProperty(value, "Margins");
            }
        }

        internal bool ShouldSerializeMargins()
        {
            return !this.IsDefaultProperty("Margins");
        }

        internal void ResetMargins()
        {
            this.ResetProperty("Margins", SF.Thickness.Empty);
        }

        #endregion Desinger properties
        #region Common properties
        /// <summary>
        /// Describes the color used to paint the item cell background .
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
        public virtual Color BackColor
        {
            get
            {
                // An attached brush provider supplies the color instead of the stored value.
                if (this.BackBrushProvider != null)
                    return this.BackBrushProvider.BackColor;
                return (Color)this.GetProperty("BackColor");
            }
            set
            {
                // Detaching the provider makes the new value the one the getter reports.
                this.BackBrushProvider = null;
                this.SetProperty(value, "BackColor");
            }
        }

        internal bool ShouldSerializeBackColor()
        {
            return !this.IsDefaultProperty("BackColor");
        }

        internal void ResetBackColor()
        {
            // White, matching the constructor, so a reset returns to the constructed background.
            this.ResetProperty("BackColor", Color.White);
        }


        /// <summary>
        /// Describes the border around the item cell.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
        public virtual C1.Framework.Thickness Border
        {
            get
            {
                // Border is a thickness, so each side can have its own width; its color is kept
                // separately in BorderColor.
                return (C1.Framework.Thickness)this.GetProperty("Border");
            }
            set
            {
                this.SetProperty(value, "Border");
            }
        }

        internal bool ShouldSerializeBorder()
        {
            return !this.IsDefaultProperty("Border");
        }

        internal void ResetBorder()
        {
            this.ResetProperty("Border", C1.Framework.Thickness.Empty);
        }

        /// <summary>
        /// Describes the color used to paint the item cell border.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.BorderColor", "Gets or sets the System.Drawing.Color used to draw the border around the element.")]
        public virtual Color BorderColor
        {
            get
            {
                return (Color)this.GetProperty("BorderColor");
            }
            set
            {
                this.SetProperty(value, "BorderColor");
            }
        }

        internal bool ShouldSerializeBorderColor()
        {
            return !this.IsDefaultProperty("BorderColor");
        }

        internal void ResetBorderColor()
        {
            // Black, matching the constructor's border color.
            this.ResetProperty("BorderColor", Color.Black);
        }



        /// <summary>
        /// Describes the intensity of element corner rounding.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.Corners", "The radii of the element corners.")]
        public virtual int Corners
        {
            get
            {
                // Unboxed as int; a value stored under "Corners" of any other type makes this cast
                // throw.
                return (int)this.GetProperty("Corners");
            }
            set
            {
                this.SetProperty(value, "Corners");
            }
        }

        /// <summary>
        /// Protected, unlike the internal serialization helpers of the other properties.
        /// </summary>
        protected bool ShouldSerializeCorners()
        {
            return !this.IsDefaultProperty("Corners");
        }

        protected void ResetCorners()
        {
            // No explicit fallback is given here, although the constructor sets Corners to 0.
            this.ResetProperty("Corners");
        }
        #endregion Common properties
    }
}
