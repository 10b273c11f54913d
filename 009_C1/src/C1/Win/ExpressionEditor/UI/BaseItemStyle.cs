/*
 * Stores background, text and border colors for item styles in the base class's named property
 * store, reading and writing each one through GetProperty and SetProperty under its own name. Each
 * color has a ShouldSerialize/Reset pair, so the designer writes a value only when it differs from
 * the stored default and can restore it. BackColor also follows an attached BackBrushProvider:
 * while one is set, the getter returns the provider's color, and assigning BackColor detaches it.
 * The two constructors differ only in the starting background: white for the parameterless one,
 * Color.Empty when style infos are passed.
 */
#region Using directives

using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;

using C1.Win.ExpressionEditor.Localization;
using StyleInfo = C1.Win.Themes.StyledPropertyInfo;

#endregion

namespace C1.Win.ExpressionEditor.UI
{
    /// <summary>
    /// Style abstract class, base for item styles
    /// </summary>
    public abstract class BaseItemStyle : BaseStyle
    {
        #region ctors

        /// <summary>
        /// Parameterless constructor: white background with black text and border.
        /// </summary>
        internal BaseItemStyle()
            : base()
        {
            this.BackColor = Color.White;
            this.ForeColor = Color.Black;
            this.BorderColor = Color.Black;
        }

        /// <summary>
        /// Passes the style infos on to the base constructor before the colors are assigned.
        /// </summary>
        internal BaseItemStyle(params StyleInfo[] infos)
            : base(infos)
        {
            // Unlike the parameterless constructor, the background starts as Color.Empty rather
            // than white.
            this.BackColor = Color.Empty;
            this.BorderColor = Color.Black;
            this.ForeColor = Color.Black;
        }

        #endregion

        #region PropertyEditor

        /// <summary>
        /// Describes the color used to paint the background
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
        public virtual Color BackColor
        {
            get
            {
                // While a brush provider is attached, its color takes precedence over the stored
                // value.
                if (this.BackBrushProvider != null)
                    return this.BackBrushProvider.BackColor;
                return (Color)this.GetProperty("BackColor");
            }
            set
            {
                // The provider is detached first; otherwise the getter would go on returning the
                // provider's color and ignore the value stored on the next line.
                this.BackBrushProvider = null;
                this.SetProperty(value, "BackColor");
            }
        }

        /// <summary>
        /// Lets the designer skip writing BackColor while it still equals the stored default.
        /// </summary>
        internal bool ShouldSerializeBackColor()
        {
            return !this.IsDefaultProperty("BackColor");
        }

        internal void ResetBackColor()
        {
            // No explicit fallback is passed here, unlike the resets in BasePropStyle that name
            // their default value.
            this.ResetProperty("BackColor");
        }


        /// <summary>
        /// Describes the color used to paint characters
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
        public virtual Color ForeColor
        {
            get
            {
                return (Color)this.GetProperty("ForeColor");
            }
            set
            {
                this.SetProperty(value, "ForeColor");
            }
        }

        internal bool ShouldSerializeForeColor()
        {
            return !this.IsDefaultProperty("ForeColor");
        }

        internal void ResetForeColor()
        {
            this.ResetProperty("ForeColor");
        }

        /// <summary>
        /// Describes the color used to draw the border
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
            this.ResetProperty("BorderColor");
        }

        #endregion
    }
}
