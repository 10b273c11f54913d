/*
 * Turns map item styles into GDI+ layout rectangles, string formats, pens and brushes for
 * painting. ComputeItemLayout shrinks an item's bounds by margin, half the border and padding
 * using the two inset helpers. The format, pen and brush factories read a Style, scale its colors
 * by an opacity and mirror left and right alignments when rightToLeft is set. Every Pen, Brush and
 * StringFormat returned is newly created, and the caller must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

using C1.Win.Map;
using System.Windows.Forms;
using C1.Win.Interop;
using C1.FlexMap;

internal static class MapDrawingHelpers
{
    /// <summary>
    /// Example: bounds (0,0,100,50), margin 2, every border width 4 and padding 3 give BoxRect
    /// (2,2,96,46). Removing half of each border, 2 per side, gives (4,4,92,42), and padding then
    /// gives ContentRect (7,7,86,36). Removing only half the width matches a line centered on the
    /// BoxRect edge. Each border side must be non-null here.
    /// </summary>
    public static ItemLayout ComputeItemLayout(MapVisualItem item, RectangleF bounds, bool rightToLeft)
    {
        RectangleF marginRect = InsetByPadding(bounds, item.Margin, rightToLeft);
        Border border = item.Style.Border;
        RectangleF contentRect = InsetByBorder(marginRect, border.Left.Width / 2f, border.Top.Width / 2f, border.Right.Width / 2f, border.Bottom.Width / 2f, rightToLeft);
        contentRect = InsetByPadding(contentRect, item.Padding, rightToLeft);
        return new ItemLayout
        {
            Bounds = bounds,
            BoxRect = marginRect,
            ContentRect = contentRect
        };
    }

    /// <summary>
    /// Under rightToLeft the right padding is applied at the X edge, while the width still shrinks
    /// by both sides. Example: X 10, width 100, left 5 and right 20 give X 15 normally and X 30
    /// mirrored, with width 75 in both. Nothing clamps the result, so padding larger than the rect
    /// yields a negative size.
    /// </summary>
    public static RectangleF InsetByPadding(RectangleF rect, Padding padding, bool rightToLeft)
    {
        rect.X = rect.X + (rightToLeft ? padding.Right : padding.Left);
        rect.Y += padding.Top;
        rect.Width -= padding.Horizontal;
        rect.Height -= padding.Vertical;

        return rect;
    }

    /// <summary>
    /// Mirrors like InsetByPadding but takes separate float insets; under rightToLeft the right
    /// value sets the X shift.
    /// </summary>
    public static RectangleF InsetByBorder(RectangleF rect, float left, float top, float right, float bottom, bool rightToLeft)
    {
        rect.X = rect.X + ((rightToLeft ? right : left));
        rect.Y = (rect.Y + top);
        rect.Width -= left + right;
        rect.Height -= top + bottom;

        return rect;
    }

    /// <summary>
    /// Rectangles with zero width or height are skipped, and Rectangle.Empty is returned when none
    /// remain. The first kept rectangle is taken as is because Union with Empty would stretch the
    /// result to the origin: (10,10,5,5) alone would become (0,0,15,15). The enumerator is disposed
    /// in finally, as foreach would do.
    /// </summary>
    public static Rectangle UnionRectangles(IEnumerable<Rectangle> rects)
    {
        Rectangle union = Rectangle.Empty;
        IEnumerator<Rectangle> enumerator = rects.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                Rectangle current = enumerator.Current;
                if (current.Width == 0 || current.Height == 0)
                {
                    continue;
                }
                if (union.IsEmpty)
                {
                    union = current;
                }
                else
                {
                    union = Rectangle.Union(union, current);
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
        return union;
    }

    public static Rectangle ToRectangle(Rect rect)
    {
        // Each edge is rounded separately, so the width comes from the rounded edges rather than
        // from a rounded Width. Example: X 0.6 and width 1.8 give Left 1 and Right round(2.4) = 2,
        // so width 1. Math.Round rounds halves to even, so 2.5 becomes 2.
        return Rectangle.FromLTRB((int)Math.Round(rect.X), (int)Math.Round(rect.Y), (int)Math.Round(rect.Right), (int)Math.Round(rect.Bottom));
    }

    public static StringFormat CreateTextFormat(Style style, bool rightToLeft)
    {
        // The shared GenericTypographic instance is cloned so that it is never changed.
        StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
        // XOR flips LineLimit. GenericTypographic sets that flag, so this clears it, and a last
        // line that only partly fits is still laid out.
        stringFormat.FormatFlags ^= StringFormatFlags.LineLimit;
        StringAlignment horizontal;
        StringAlignment vertical;
        GetContentAlignments(style.Alignment, rightToLeft, out horizontal, out vertical);
        stringFormat.Alignment = horizontal;
        stringFormat.LineAlignment = vertical;
        return stringFormat;
    }

    /// <summary>
    /// Unlike CreateTextFormat, this keeps GenericTypographic's LineLimit and uses the five label
    /// positions instead of the nine content alignments.
    /// </summary>
    public static StringFormat CreateLabelFormat(LabelPosition position, bool rightToLeft)
    {
        StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
        StringAlignment horizontal;
        StringAlignment vertical;
        GetLabelAlignments(position, rightToLeft, out horizontal, out vertical);
        stringFormat.Alignment = horizontal;
        stringFormat.LineAlignment = vertical;
        stringFormat.Trimming = StringTrimming.None;
        return stringFormat;
    }

    /// <summary>
    /// Horizontal Near and Far mean left and right because the formats built here do not set
    /// DirectionRightToLeft. So rightToLeft swaps the Left and Right columns while Center stays
    /// put: TopLeft mirrored gives Far, which draws at the right. For vertical, Near, Center and
    /// Far mean top, middle and bottom.
    /// </summary>
    public static void GetContentAlignments(ContentAlignment alignment, bool rightToLeft, out StringAlignment horizontal, out StringAlignment vertical)
    {
        switch (alignment)
        {
            case ContentAlignment.BottomCenter:
                horizontal = StringAlignment.Center;
                vertical = StringAlignment.Far;
                return;
            case ContentAlignment.BottomLeft:
                horizontal = (rightToLeft ? StringAlignment.Far : StringAlignment.Near);
                vertical = StringAlignment.Far;
                return;
            case ContentAlignment.BottomRight:
                horizontal = (rightToLeft ? StringAlignment.Near : StringAlignment.Far);
                vertical = StringAlignment.Far;
                return;
            case ContentAlignment.MiddleCenter:
                horizontal = StringAlignment.Center;
                vertical = StringAlignment.Center;
                return;
            case ContentAlignment.MiddleLeft:
                horizontal = (rightToLeft ? StringAlignment.Far : StringAlignment.Near);
                vertical = StringAlignment.Center;
                return;
            case ContentAlignment.MiddleRight:
                horizontal = (rightToLeft ? StringAlignment.Near : StringAlignment.Far);
                vertical = StringAlignment.Center;
                return;
            case ContentAlignment.TopCenter:
                horizontal = StringAlignment.Center;
                vertical = StringAlignment.Near;
                return;
            case ContentAlignment.TopLeft:
                horizontal = (rightToLeft ? StringAlignment.Far : StringAlignment.Near);
                vertical = StringAlignment.Near;
                return;
            case ContentAlignment.TopRight:
                horizontal = (rightToLeft ? StringAlignment.Near : StringAlignment.Far);
                vertical = StringAlignment.Near;
                return;
        }
        // Any value outside the nine cases falls back to top-left, whatever rightToLeft says.
        horizontal = StringAlignment.Near;
        vertical = StringAlignment.Near;
    }

    /// <summary>
    /// Places text within its rectangle by label position; Left and Right are mirrored under
    /// rightToLeft as in GetContentAlignments.
    /// </summary>
    public static void GetLabelAlignments(LabelPosition position, bool rightToLeft, out StringAlignment horizontal, out StringAlignment vertical)
    {
        switch (position)
        {
            case LabelPosition.Bottom:
                horizontal = StringAlignment.Center;
                vertical = StringAlignment.Far;
                return;
            case LabelPosition.Center:
                horizontal = StringAlignment.Center;
                vertical = StringAlignment.Center;
                return;
            case LabelPosition.Left:
                horizontal = (rightToLeft ? StringAlignment.Far : StringAlignment.Near);
                vertical = StringAlignment.Center;
                return;
            case LabelPosition.Right:
                horizontal = (rightToLeft ? StringAlignment.Near : StringAlignment.Far);
                vertical = StringAlignment.Center;
                return;
            case LabelPosition.Top:
                horizontal = StringAlignment.Center;
                vertical = StringAlignment.Near;
                return;
        }
        // An unmatched position centers the text, unlike the top-left fallback for content.
        horizontal = StringAlignment.Center;
        vertical = StringAlignment.Center;
    }

    public static Color ScaleAlpha(Color color, double opacity)
    {
        // The byte cast truncates: alpha 255 at opacity 0.5 gives 127.5, stored as 127. An opacity
        // from 0 to 1 keeps alpha within 0 to 255.
        return Color.FromArgb((byte)(color.A * opacity), color.R, color.G, color.B);
    }

    public static bool HasTransparentBackground(Style style)
    {
        // BackColor2 counts only when a gradient is set, so GradientStyle.None with a transparent
        // BackColor is transparent whatever BackColor2 is.
        return C1Colors.IsTransparent(style.BackColor) && (style.GradientStyle == C1.Win.Map.GradientStyle.None || C1Colors.IsTransparent(style.BackColor2));
    }

    public static bool HasVisibleBorder(Style style)
    {
        Border border = style.Border;
        return !IsLineHidden(border.Left) || !IsLineHidden(border.Top) || !IsLineHidden(border.Right) || !IsLineHidden(border.Bottom);
    }

    /// <summary>
    /// Null, a transparent color and a zero or negative width all count as hidden, so callers can
    /// skip drawing that side.
    /// </summary>
    public static bool IsLineHidden(Line line)
    {
        if (line == null)
        {
            return true;
        }
        else
        {
            return C1Colors.IsTransparent(line.Color) || line.Width <= 0f;
        }
    }

    public static Pen CreateStrokePen(Style style, double opacity)
    {
        // The stroke's alpha is scaled by opacity, whereas CreateLinePen below uses the line's
        // color as is.
        return new Pen(ScaleAlpha(style.Stroke.Color, opacity), style.Stroke.Width)
        {
            DashStyle = style.Stroke.Style
        };
    }

    public static Pen CreateLinePen(Line line)
    {
        return new Pen(line.Color, line.Width)
        {
            DashStyle = line.Style
        };
    }

    public static Brush CreateBackgroundBrush(Style style, RectangleF rect, double opacity)
    {
        return CreateGradientBrush(style, rect, opacity, false);
    }

    /// <summary>
    /// Both colors are first scaled by opacity and, when darken is set, darkened by
    /// ControlPaint.Dark with a factor of 0.1. The four linear styles only set start and end points
    /// and break to the LinearGradientBrush at the end. Every other style returns its own brush,
    /// and None or any unlisted style gets a SolidBrush of the first color alone.
    /// </summary>
    public static Brush CreateGradientBrush(Style style, RectangleF rect, double opacity, bool darken)
    {
        Color color = ScaleAlpha(style.BackColor, opacity);
        Color color2 = ScaleAlpha(style.BackColor2, opacity);
        if (darken)
        {
            color = ControlPaint.Dark(color, 0.1f);
            color2 = ControlPaint.Dark(color2, 0.1f);
        }
        C1.Win.Interop.Point start = C1.Win.Interop.Point.Empty;
        C1.Win.Interop.Point end = C1.Win.Interop.Point.Empty;
        switch (style.GradientStyle)
        {
        // Horizontal runs left to right along the top edge, Vertical top to bottom, Diagonal from
        // bottom-left to top-right and DiagonalBack from top-left to bottom-right.
        case C1.Win.Map.GradientStyle.Horizontal:
                start.X = rect.Left;
                start.Y = rect.Top;
                end.X = rect.Right;
                end.Y = rect.Top;
                break;
            case C1.Win.Map.GradientStyle.Vertical:
                start.X = rect.Left;
                start.Y = rect.Top;
                end.X = rect.Left;
                end.Y = rect.Bottom;
                break;
            case C1.Win.Map.GradientStyle.Diagonal:
                start.X = rect.Left;
                start.Y = rect.Bottom;
                end.X = rect.Right;
                end.Y = rect.Top;
                break;
            case C1.Win.Map.GradientStyle.DiagonalBack:
                start.X = rect.Left;
                start.Y = rect.Top;
                end.X = rect.Right;
                end.Y = rect.Bottom;
                break;
            case C1.Win.Map.GradientStyle.Radial:
                {
                    float centerX = (rect.Left + rect.Right) / 2f;
                    float centerY = (rect.Top + rect.Bottom) / 2f;
                    GraphicsPath graphicsPath = new GraphicsPath();
                    // The ellipse keeps the rect's aspect ratio and passes through its corners.
                    // With ratio a, radiusX = sqrt((w/2)² + a²(h/2)²) = √2·w/2, and likewise
                    // radiusY = √2·h/2. Example: 100 by 50 gives radiusX 70.7, truncated to 70,
                    // plus 1 = 71, and radiusY 35.4 to 35, plus 1 = 36. The extra 1 offsets the
                    // truncation so the corners stay inside the gradient.
                    double aspectSquared = (double)rect.Width / (double)rect.Height;
                    aspectSquared *= aspectSquared;
                    double halfWidth = rect.Width / 2.0;
                    double halfWidthSquared = halfWidth * halfWidth;
                    double halfHeightSquared = rect.Height / 2.0;
                    halfHeightSquared *= halfHeightSquared;
                    int radiusX = (int)Math.Sqrt(halfWidthSquared + aspectSquared * halfHeightSquared) + 1;
                    int radiusY = (int)Math.Sqrt(halfWidthSquared / aspectSquared + halfHeightSquared) + 1;
                    graphicsPath.AddEllipse(centerX - radiusX, centerY - radiusY, radiusX * 2, radiusY * 2);
                    PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
                    pathGradientBrush.CenterPoint = new PointF(centerX, centerY);
                    // The first color shows at the center and color2 at the ellipse edge.
                    pathGradientBrush.CenterColor = color;
                    pathGradientBrush.SurroundColors = new Color[]
                    {
                        color2
                    };
                    return pathGradientBrush;
                }
        case C1.Win.Map.GradientStyle.FromCenter:
                {
                    // The path is the rect itself, as TL, BL, BR, TR, so color fades from the
                    // center to color2 at all four corners.
                    PathGradientBrush brush = new PathGradientBrush(new PointF[]
                    {
                        new PointF(rect.Left, rect.Top),
                        new PointF(rect.Left, rect.Bottom),
                        new PointF(rect.Right, rect.Bottom),
                        new PointF(rect.Right, rect.Top)
                    });
                    brush.CenterPoint = new PointF((rect.Left + rect.Right) / 2f, (rect.Top + rect.Bottom) / 2f);
                    brush.CenterColor = color;
                    brush.SurroundColors = new Color[]
                    {
                        color2,
                        color2,
                        color2,
                        color2
                    };
                    return brush;
                }
        case C1.Win.Map.GradientStyle.VerticalCenter:
                {
                    float middleY = (rect.Top + rect.Bottom) / 2f;
                    // Six points add the left and right midpoints, which get color while the
                    // corners get color2. A horizontal band through the middle therefore keeps
                    // color and fades toward the top and bottom edges. CenterPoint stays at its
                    // default, the path's centroid, which is the rect center.
                    PathGradientBrush brush = new PathGradientBrush(new PointF[]
                    {
                        new PointF(rect.Left, rect.Top),
                        new PointF(rect.Left, middleY),
                        new PointF(rect.Left, rect.Bottom),
                        new PointF(rect.Right, rect.Bottom),
                        new PointF(rect.Right, middleY),
                        new PointF(rect.Right, rect.Top)
                    });
                    brush.CenterColor = color;
                    brush.SurroundColors = new Color[]
                    {
                        color2,
                        color,
                        color2,
                        color2,
                        color,
                        color2
                    };
                    return brush;
                }
        case C1.Win.Map.GradientStyle.HorizontalCenter:
                {
                    float middleX = (rect.Left + rect.Right) / 2f;
                    // Here the top and bottom midpoints carry color, which gives a vertical band
                    // through the middle that fades toward the left and right edges.
                    PathGradientBrush brush = new PathGradientBrush(new PointF[]
                    {
                        new PointF(rect.Left, rect.Top),
                        new PointF(rect.Left, rect.Bottom),
                        new PointF(middleX, rect.Bottom),
                        new PointF(rect.Right, rect.Bottom),
                        new PointF(rect.Right, rect.Top),
                        new PointF(middleX, rect.Top)
                    });
                    brush.CenterColor = color;
                    brush.SurroundColors = new Color[]
                    {
                        color2,
                        color2,
                        color,
                        color2,
                        color2,
                        color
                    };
                    return brush;
                }
        case C1.Win.Map.GradientStyle.DiagonalCenter:
                {
                    PathGradientBrush brush = new PathGradientBrush(new PointF[]
                    {
                        new PointF(rect.Left, rect.Top),
                        new PointF(rect.Left, rect.Bottom),
                        new PointF(rect.Right, rect.Bottom),
                        new PointF(rect.Right, rect.Top)
                    });
                    brush.CenterColor = color;
                    // The points run TL, BL, BR, TR, so color sits at top-left and bottom-right
                    // and color2 at the other two corners; color follows the top-left to
                    // bottom-right diagonal.
                    brush.SurroundColors = new Color[]
                    {
                        color,
                        color2,
                        color,
                        color2
                    };
                    return brush;
                }
        case C1.Win.Map.GradientStyle.DiagonalBackCenter:
                {
                    PathGradientBrush brush = new PathGradientBrush(new PointF[]
                    {
                        new PointF(rect.Left, rect.Top),
                        new PointF(rect.Left, rect.Bottom),
                        new PointF(rect.Right, rect.Bottom),
                        new PointF(rect.Right, rect.Top)
                    });
                    brush.CenterColor = color;
                    // The reversed assignment puts color at bottom-left and top-right, along the
                    // other diagonal.
                    brush.SurroundColors = new Color[]
                    {
                        color2,
                        color,
                        color2,
                        color
                    };
                    return brush;
                }
        default:
                return new SolidBrush(color);
        }
        // Only the four linear styles reach this point; color sits at start and color2 at end.
        return new LinearGradientBrush(start.ToPointF(), end.ToPointF(), color, color2);
    }
}
