// Stand-in for the C1.Framework element framework's value types and enums (Thickness, Corners,
// BorderEdges, Alignment, ImageAlignment, ImageScaling, TextDirection, GradientMode, AutoSizeElement):
// small working replacements written from their callers in the parts.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>Widths of the four edges of a box (margins, border, padding).</summary>
    [Serializable]
    public struct Thickness
    {
        public static readonly Thickness Empty = new Thickness(0);

        public Thickness(int all) : this(all, all, all, all) { }
        public Thickness(int horizontal, int vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        /// <summary>Left plus right.</summary>
        public int Width => Left + Right;
        /// <summary>Top plus bottom.</summary>
        public int Height => Top + Bottom;
        public bool IsEmpty => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;

        public Rectangle Deflate(Rectangle r) =>
            new Rectangle(r.X + Left, r.Y + Top, Math.Max(0, r.Width - Width), Math.Max(0, r.Height - Height));
        public Size Deflate(Size s) => new Size(Math.Max(0, s.Width - Width), Math.Max(0, s.Height - Height));
        public Rectangle Inflate(Rectangle r) => new Rectangle(r.X - Left, r.Y - Top, r.Width + Width, r.Height + Height);
        public Size Inflate(Size s) => new Size(s.Width + Width, s.Height + Height);
        /// <summary>This thickness grown by another on each side.</summary>
        public Thickness Inflate(Thickness t) => new Thickness(Left + t.Left, Top + t.Top, Right + t.Right, Bottom + t.Bottom);
        /// <summary>The same edges with left and right exchanged (right-to-left layout).</summary>
        internal Thickness Mirror() => new Thickness(Right, Top, Left, Bottom);

        public static implicit operator Thickness(int all) => new Thickness(all);
        public static implicit operator Padding(Thickness t) => new Padding(t.Left, t.Top, t.Right, t.Bottom);
        public static implicit operator Thickness(Padding p) => new Thickness(p.Left, p.Top, p.Right, p.Bottom);
        public static bool operator ==(Thickness a, Thickness b) =>
            a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        public static bool operator !=(Thickness a, Thickness b) => !(a == b);
        public override bool Equals(object obj) => obj is Thickness t && t == this;
        public override int GetHashCode() => Left ^ (Top << 8) ^ (Right << 16) ^ (Bottom << 24);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    /// <summary>Radii of the four corners of a rounded box.</summary>
    [Serializable]
    public struct Corners
    {
        public static readonly Corners Empty = new Corners(0);

        /// <summary>A small radius on all four corners (rounded glyph boxes).</summary>
        public static readonly Corners All = new Corners(3);

        public Corners(int all) : this(all, all, all, all) { }
        public Corners(int leftTop, int rightTop, int leftBottom, int rightBottom)
        {
            LeftTop = leftTop; RightTop = rightTop; LeftBottom = leftBottom; RightBottom = rightBottom;
        }

        public int LeftTop { get; set; }
        public int RightTop { get; set; }
        public int LeftBottom { get; set; }
        public int RightBottom { get; set; }
        public bool IsEmpty => LeftTop == 0 && RightTop == 0 && LeftBottom == 0 && RightBottom == 0;

        /// <summary>The corners with the top and the bottom radii exchanged (a box drawn upside down).</summary>
        public Corners SwapTopBottom() => new Corners(LeftBottom, RightBottom, LeftTop, RightTop);

        internal Corners Mirror() => new Corners(RightTop, LeftTop, RightBottom, LeftBottom);

        public static implicit operator Corners(int all) => new Corners(all);
        public static bool operator ==(Corners a, Corners b) =>
            a.LeftTop == b.LeftTop && a.RightTop == b.RightTop && a.LeftBottom == b.LeftBottom && a.RightBottom == b.RightBottom;
        public static bool operator !=(Corners a, Corners b) => !(a == b);
        public override bool Equals(object obj) => obj is Corners c && c == this;
        public override int GetHashCode() => LeftTop ^ (RightTop << 8) ^ (LeftBottom << 16) ^ (RightBottom << 24);
    }

    /// <summary>Colours of the single edges of a box border; an edge left empty is drawn with the
    /// style's border colour.</summary>
    [Serializable]
    public class BorderEdges
    {
        public Color Left { get; set; }
        public Color Top { get; set; }
        public Color Right { get; set; }
        public Color Bottom { get; set; }
        /// <summary>True when no edge has a colour of its own.</summary>
        public bool IsEmpty => Left.IsEmpty && Top.IsEmpty && Right.IsEmpty && Bottom.IsEmpty;
        internal BorderEdges Clone() => (BorderEdges)MemberwiseClone();
    }

    /// <summary>Placement of content along one axis. The callers use names of both axes; each name is
    /// its own value and the framework places the Near/Left/Top names at the start, the Center/Middle
    /// names in the middle, the Far/Right/Bottom names at the end, Stretch/Fill/BaseLine over the whole
    /// length and Spread evenly (see AlignUtil).</summary>
    public enum Alignment
    {
        Near = 0,
        Left = 1,
        Top = 2,
        LeftTop = 3,
        TopLeft = 4,
        NearLeft = 5,
        Center = 6,
        Middle = 7,
        TopCenter = 8,
        CenterBottom = 9,
        LeftCenter = 10,
        CenterLeft = 11,
        MiddleLeft = 12,
        NearHCenter = 13,
        Far = 14,
        Right = 15,
        Bottom = 16,
        BottomLeft = 17,
        TopRight = 18,
        NearRight = 19,
        Stretch = 20,
        Fill = 21,
        BaseLine = 22,
        Spread = 23,
    }

    /// <summary>Placement of an image in a box.</summary>
    public enum ImageAlignment
    {
        TopLeft = 0,
        LeftTop = 1,
        Near = 2,
        TopCenter = 3,
        TopRight = 4,
        MiddleLeft = 5,
        MiddleCenter = 6,
        Center = 7,
        CenterCenter = 8,
        MiddleRight = 9,
        BottomLeft = 10,
        BottomCenter = 11,
        BottomRight = 12,
        Stretch = 13,
    }

    /// <summary>How an image is sized in its box.</summary>
    public enum ImageScaling
    {
        None = 0,
        No = 1,
        Clip = 2,
        Stretch = 3,
        Full = 4,
        Resize = 5,
        Scale = 6,
        Fit = 7,
        ShrinkIfLarger = 8,
        ShrinkOnly = 9,
        GrowInSize = 10,
        Tile = 11,
        AutoSize = 12,
        GdiPlus = 13,
        PreferMax = 14,
    }

    /// <summary>Direction in which text is drawn.</summary>
    public enum TextDirection
    {
        Normal = 0,
        /// <summary>Turned a quarter clockwise (reads top to bottom).</summary>
        Rotate90 = 1,
        /// <summary>Turned a quarter anticlockwise (reads bottom to top).</summary>
        Rotate270 = 2,
        /// <summary>Reads bottom to top (as Rotate270).</summary>
        Up = 3,
        /// <summary>Reads top to bottom (as Rotate90).</summary>
        Down = 4,
        /// <summary>Horizontal, left to right.</summary>
        LeftToRight = 5,
        /// <summary>Horizontal, right to left.</summary>
        RightToLeft = 6,
    }

    /// <summary>Kind of gradient used to fill a background.</summary>
    public enum GradientMode
    {
        None = 0,
        NoGradient = 1,
        Horizontal = 2,
        Vertical = 3,
        ForwardDiagonal = 4,
        BackwardDiagonal = 5,
        Radial = 6,
    }

    /// <summary>Which dimensions of an XView follow the size of its root element.</summary>
    public enum AutoSizeElement
    {
        None = 0,
        Width = 1,
        Height = 2,
        Vertical = 3,
        Both = 4,
        HorizontalAndVertical = 5,
        Desired = 6,
    }
}
