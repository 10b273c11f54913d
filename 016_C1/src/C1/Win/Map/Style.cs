using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Win.Map.Localization;

namespace C1.Win.Map
{
    /// <summary>
    /// The look of a map element: background (one colour or a gradient of two), border, stroke,
    /// text font, colour and alignment. Nothing is drawn by default: colours are transparent.
    /// </summary>
    public class Style : NotifyObject
    {
        private ContentAlignment alignment;
        private Color backColor, backColor2, foreColor;
        private Font font;
        private GradientStyle gradientStyle;

        public Style()
        {
            Border.SetOwner(this);
            Stroke.SetOwner(this);
            Reset();
        }

        public ContentAlignment Alignment { get => alignment; set => Set(ref alignment, value); }
        public Color BackColor { get => backColor; set => Set(ref backColor, value); }
        public Color BackColor2 { get => backColor2; set => Set(ref backColor2, value); }
        public Color ForeColor { get => foreColor; set => Set(ref foreColor, value); }
        public Font Font { get => font; set => Set(ref font, value ?? Control.DefaultFont); }
        public GradientStyle GradientStyle { get => gradientStyle; set => Set(ref gradientStyle, value); }
        public Border Border { get; } = new Border();

        /// <summary>Gets the line drawn round shapes and along lines.</summary>
        public Line Stroke { get; } = new Line();

        /// <summary>Whether any value differs from the defaults.</summary>
        internal bool ShouldSerialize() => !SameSettings(this, new Style());

        /// <summary>Restores the defaults.</summary>
        internal void Reset()
        {
            alignment = ContentAlignment.TopLeft;
            backColor = backColor2 = Color.Transparent;
            foreColor = Color.Black;
            font = Control.DefaultFont;
            gradientStyle = GradientStyle.None;
            Border.Reset();
            Stroke.Reset(Color.Transparent, 1f);
            Changed();
        }
    }

    /// <summary>A line: colour, width and dash style.</summary>
    public class Line : NotifyObject
    {
        private Color color;
        private float width;
        private DashStyle style;

        internal Line()
        {
        }

        public Color Color { get => color; set => Set(ref color, value); }
        public float Width { get => width; set => Set(ref width, value); }
        public DashStyle Style { get => style; set => Set(ref style, value); }

        internal void Reset(Color color, float width)
        {
            this.color = color;
            this.width = width;
            style = DashStyle.Solid;
            Changed();
        }
    }

    /// <summary>
    /// The border round an element. Color, Width and Style set all four sides; Width and Style are
    /// null until set. No border is drawn by default.
    /// </summary>
    public class Border : NotifyObject
    {
        private Color color;
        private float? width;
        private DashStyle? style;

        internal Border()
        {
            foreach (var side in new NotifyObject[] { Left, Top, Right, Bottom, RoundRadius })
                side.SetOwner(this);
        }

        public Color Color
        {
            get => color;
            set { color = value; ForSides(s => s.Color = value); Changed(); }
        }

        public float? Width
        {
            get => width;
            set { width = value; ForSides(s => s.Width = value ?? 0f); Changed(); }
        }

        public DashStyle? Style
        {
            get => style;
            set { style = value; ForSides(s => s.Style = value ?? DashStyle.Solid); Changed(); }
        }

        public RoundRadius RoundRadius { get; } = new RoundRadius();
        public Line Left { get; } = new Line();
        public Line Top { get; } = new Line();
        public Line Right { get; } = new Line();
        public Line Bottom { get; } = new Line();

        private void ForSides(Action<Line> set)
        {
            set(Left);
            set(Top);
            set(Right);
            set(Bottom);
        }

        internal void Reset()
        {
            color = Color.Transparent;
            width = null;
            style = null;
            ForSides(s => s.Reset(Color.Transparent, 0f));
            RoundRadius.All = 0;
        }
    }

    /// <summary>The corner radius of a border, in pixels.</summary>
    public class RoundRadius : NotifyObject
    {
        private int all;

        internal RoundRadius()
        {
        }

        public int All
        {
            get => all;
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), Strings.ValidCornerRadius);
                Set(ref all, value);
            }
        }
    }
}
