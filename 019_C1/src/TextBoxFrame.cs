/*
 * A styled element whose visible part is only a right-hand border line. ApplyStyles derives its
 * line, spacing and width from the rules-manager theme and marks it for redraw. The IStyledControl
 * members forward to the element's own Style, Enabled and Visible.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;

// element with a right-hand line and the text box spacing
internal class TextBoxFrame : Element, IStyledControl
{
    public TextBoxFrame()
    {
        this.Style = new C1.Framework.Style();
    }

    public void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles != null && this.Style != null)
        {
            // The Thickness arguments run left, top, right, bottom, so only the right side gets a
            // border, with its width scaled for DPI.
            this.Style.Border = new Thickness(0, 0,
                DrawingHelpers.DpiScaling.ScaleInt(styles.Common.Line), 0);
            this.Style.BorderColor = styles.Common.LineColor;

            Thickness margin = styles.TextBoxes.Margins;
            Thickness internalPadding = styles.TextBoxes.Padding;
            // Each side adds the text box margin and padding before DPI scaling; for example, a
            // left margin of 2 and left padding of 3 give 5.
            this.Style.Margins = DrawingHelpers.DpiScaling.CreateScaledThickness(
                margin.Left + internalPadding.Left, //Left
                margin.Top + internalPadding.Top,   //Top
                margin.Right + internalPadding.Right, //Right
                margin.Bottom + internalPadding.Bottom); //Bottom

            // The width is fixed to border plus margins, so the frame has no content width of its
            // own.
            this.Width = this.Style.Border.Width + this.Style.Margins.Width;

            this.SetDirty(true);
        }

    }


    #region IStyledControl
    C1.Framework.Style IStyledControl.Style
    {
        get
        {
            return Style;
        }
    }

    bool IStyledControl.Enabled
    {
        get
        {
            return Enabled;
        }
        set
        {
            Enabled = value;
        }
    }

    bool IStyledControl.Visible
    {
        get
        {
            return Visible;
        }
        set
        {
            Visible = value;
        }
    }
    #endregion

}
