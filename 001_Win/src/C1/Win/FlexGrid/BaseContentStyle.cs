/*
 * Adds a text color to the background-and-border style. Like the base properties, it is stored on
 * the wrapped framework style and compared against DefaultStyle, cast to this type. The
 * ShouldSerialize/Reset pair lets the designer write out ForeColor only when it differs from that
 * default, and IsDefaultStyle adds this check to the base one. Copying from a prototype and
 * loading theme settings both run the base step first and then handle ForeColor.
 */
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Base class for styles that format elements with content (cell style, columns, rows, fixed cells).
    /// </summary>
    public abstract class BaseContentStyle : BasePropStyle
    {
        internal BaseContentStyle(string name) : base(name)
        {
        }

        internal BaseContentStyle(C1.Framework.Style C1Style) : base(C1Style)
        {
        }

        internal BaseContentStyle(C1.Framework.Style C1Style, string name) : base(C1Style, name)
        {
        }

        #region Public Properties

        [C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Color ForeColor
        {
            get { return FrameworkStyle.ForeColor; }
            set { FrameworkStyle.ForeColor = value; }
        }
        internal bool ShouldSerializeForeColor()
        {
            // True when the text color differs from the parent style's color. IsDefaultStyle also
            // relies on this check.
            return !this.ForeColor.Equals(ParentContentStyle.ForeColor);
        }

        internal void ResetForeColor()
        {
            ForeColor = ParentContentStyle.ForeColor;
        }

        #endregion Public properties

        #region Internal properties

        private BaseContentStyle ParentContentStyle
        {
            get
            {
                // A direct cast, so for content styles DefaultStyle must be a BaseContentStyle or
                // null.
                return (BaseContentStyle)DefaultStyle;
            }
        }

        internal override bool IsDefaultStyle
        {
            get
            {
                return base.IsDefaultStyle &&
                        !ShouldSerializeForeColor();
            }
        }

        #endregion Internal properties

        #region Internal methods

        internal override void CopyFromStyle(C1.Framework.Style prototype)
        {
            // The base copy sets border, back color, back brush and border color before ForeColor
            // is assigned here.
            base.CopyFromStyle(prototype);
            // assign ContentStyle specific properties
            ForeColor = prototype.ForeColor;
        }

        internal override void LoadFromSettings(ThemeReader tp)
        {
            base.LoadFromSettings(tp);
            // get ContentStyle specific properties
            BaseContentStyle parentStyle = ParentContentStyle;
            // With no parent style, ForeColor keeps its current value and nothing is read for it.
            if (parentStyle != null)
            {
                // The key is SettingsPath followed by \ForeColor, and the parent's ForeColor is
                // passed as the reader's fallback.
                ForeColor = tp.GetColor(SettingsPath + @"\ForeColor", parentStyle.ForeColor);
            }
        }

        #endregion Internal methods
    }
}
