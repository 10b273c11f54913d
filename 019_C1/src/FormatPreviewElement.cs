using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class FormatPreviewElement : StyledTextElement
{
    private Font font;
    /// <summary>
    /// Five band colors painted left to right, or null when the back color is solid.
    /// </summary>
    private Color[] gradientColors;
    /// <summary>
    /// Fore color from the theme, used when the rule has none.
    /// </summary>
    private Color defaultForeColor;
    /// <summary>
    /// Fore color from the current rule. ApplyStyles reads it so a theme change does not override
    /// it.
    /// </summary>
    private Color ruleForeColor;
    /// <summary>
    /// Smallest size Layout allows under AutoSize. It is updated by SetPreferredSize.
    /// </summary>
    private Size preferredSize;
    private const int MinimumExtent = 32;
    private const string SampleText = "123";

    public FormatPreviewElement() : base("123")
    {
        // The tile starts at a DPI-scaled 32 by 32 with a one-pixel border and padding of 4 and 2.
        Size = preferredSize = DrawingHelpers.DpiScaling.CreateScaledSize(MinimumExtent, MinimumExtent);
        Style.Border = (Thickness)DrawingHelpers.DpiScaling.ScaleInt(1);
        Style.Padding = new Thickness(DrawingHelpers.DpiScaling.ScaleInt(4), DrawingHelpers.DpiScaling.ScaleInt(2));
    }
    
    public void ApplyRule(IRule rule)
    {
        var styleEx = rule?.Style;
        if (styleEx != null)
        {
            // The previous font is disposed after being replaced because this element created it.
            var oldFont = this.font;
            Style.Font = this.font = new Font(GetFont(this), styleEx.FontStyle);
            oldFont?.Dispose();
            ruleForeColor = styleEx.ForeColor;
            // The rule's fore color is used first, then the theme default, then transparent.
            Style.ForeColor = ruleForeColor.IsEmpty ? (defaultForeColor.IsEmpty ? Color.Transparent : defaultForeColor) : ruleForeColor;
            // Gray is used when the rule gives no border color.
            Style.BorderColor = styleEx.BorderColor.IsEmpty ? Color.Gray : styleEx.BorderColor;
            Style.HorizontalAlignment = DrawingHelpers.ToHorizontalAlignment(styleEx.TextAlignment);
            Style.VerticalAlignment = DrawingHelpers.ToVerticalAlignment(styleEx.TextAlignment);

            if (styleEx.Gradient != null && styleEx.Gradient.BackgroundPoints != null && styleEx.Gradient.BackgroundPoints.Length > 0)
            {
                Style.BackColor = Color.Empty;
                var count = styleEx.Gradient.BackgroundPoints.Length;
                if (count > 0)
                {
                    // Only the first, middle (count / 2) and last gradient points are sampled.
                    // With 4 points these are indexes 0, 2 and 3.
                    var cp1 = styleEx.Gradient.BackgroundPoints[0];
                    var cp2 = styleEx.Gradient.BackgroundPoints[count / 2];
                    var cp3 = styleEx.Gradient.BackgroundPoints[count - 1];

                    this.gradientColors = new Color[5]
                    {
                        (cp1.Color.IsEmpty ? Color.Transparent : cp1.Color),
                        Color.Empty,
                        (cp2.Color),
                        Color.Empty,
                        (cp3.Color.IsEmpty ? Color.Transparent : cp3.Color),
                    };

                    var color0 = gradientColors[0];
                    var color2 = gradientColors[2];
                    var color4 = gradientColors[4];
                    // When the middle point is empty, transparent or not selected, the middle band
                    // becomes a blend of the end colors with factor 0.5.
                    if (color2.IsEmpty || (color2 == Color.Transparent) || cp2.Type == GradientPointType.NotSelected)
                    {
                        this.gradientColors[2] = color2 = DrawingHelpers.BlendColors(color0, color4, 0.5f);
                    }
                    // Bands 1 and 3 each blend their neighbors with factor 0.5, giving five steps
                    // from the first color to the last.
                    this.gradientColors[1] = DrawingHelpers.BlendColors(color0, color2, 0.5f);
                    this.gradientColors[3] = DrawingHelpers.BlendColors(color2, color4, 0.5f);
                }
            }
            else
            {
                this.gradientColors = null;
                Style.BackColor = styleEx.BackColor;
            }
        }
        else
        {
            // With no rule style, the tile shows centered text on a transparent background with a
            // gray border.
            Style.Font = null;
            Style.ForeColor = Color.Transparent;
            Style.BackBrush = null;
            Style.BackColor = Color.Transparent;
            Style.BorderColor = Color.Gray;
            Style.HorizontalAlignment = Alignment.Center;
            Style.VerticalAlignment = Alignment.Center;
            this.gradientColors = null;
        }

        // The size is recomputed on every call, because the font may have changed.
        this.SetPreferredSize();
        SetDirty(true);
    }

    public override void RenderContent(Graphics context, Rectangle rectangle)
    {
        if (this.gradientColors != null)
        {
            // Each band gets a fifth of the width, and the leftover pixels go one each to the
            // first bands. A 103-pixel width gives bands of 21, 21, 21, 20 and 20.
            var width = rectangle.Width / 5;
            var spareWidth = rectangle.Width % 5;

            var sub = rectangle;
            // The bands skip the top and bottom margins so the fill stays inside the margin area.
            sub.Y += Style.Margins.Top;
            sub.Height -= Style.Margins.Height;
            sub.Width = width;
            // paint background with gradient
            foreach (var color in this.gradientColors)
            {
                using (var brush = new SolidBrush(color))
                {
                    // for  spare width
                    if (spareWidth > 0)
                    {
                        sub.Width++;
                        spareWidth--;
                    }
                    context.FillRectangle(brush, sub);
                    // The next band starts where this one ended, so there are no gaps.
                    sub.X = sub.Right;
                    sub.Width = width;
                }
            }
        }

        base.RenderContent(context, rectangle);
    }

    public override void Layout(Graphics context)
    {
        if (AutoSize)
        {
            // Under AutoSize the size never drops below the preferred size in either dimension.
            Size = new Size(Math.Max(preferredSize.Width, base.Size.Width), Math.Max(preferredSize.Height, Size.Height));
        }

        base.Layout(context);
    }

    private void SetPreferredSize()
    {
        // Bold italic is measured so the tile fits the sample in any font style.
        using (var font = new Font(GetFont(this), FontStyle.Bold | FontStyle.Italic))
        {
            var ptr = 2;
            var sz = TextRenderer.MeasureText("123", font);
            // Padding, border and 2 extra pixels are added, with a minimum of 32. For example, 20
            // by 15 text with padding 8 by 4 and border 2 by 2 gives max(32, 32) by max(32, 23),
            // which is 32 by 32 before scaling.
            var width = Math.Max(32, sz.Width + Style.Padding.Width + Style.Border.Width + ptr);
            var height = Math.Max(32, sz.Height + Style.Padding.Height + Style.Border.Height + ptr);
            var mod = DrawingHelpers.DpiScaling.CreateScaledSize(width, height);
            // Size is only reassigned when the scaled result differs from the current preferred
            // size.
            if (mod != preferredSize)
            {
                base.Size = preferredSize = mod;
            }
        }
    }

    public override void ApplyStyles(RulesManagerStyles theme)
    {
        base.ApplyStyles(theme);

        if (Parent is RuleItem)
        {
            // Inside a rule item all four corners use the theme's format corners. In a column
            // panel only the first two do, and the last two are square.
            Style.Corners = (Corners)theme.Rules.FormatCorners;
        }
        else if (Parent is StyledColumnPanel)
        {
            Style.Corners = new Corners(theme.Rules.FormatCorners, theme.Rules.FormatCorners, 0, 0);
        }

        this.defaultForeColor = theme.Rules.Default.ForeColor;
        // The same fallback as in ApplyRule, rerun so a new theme default takes effect when the
        // rule has no fore color.
        Style.ForeColor = ruleForeColor.IsEmpty ? (defaultForeColor.IsEmpty ? Color.Transparent : defaultForeColor) : ruleForeColor;
    }
}
