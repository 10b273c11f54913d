// Grid lines and column dividers of the grid (missing from the part; written from what the views call).
using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.TrueDBGrid
{
    public enum LineStyleEnum { None, Single, Double, Raised, Inset }
}

namespace C1.Win.TrueDBGrid.Util
{
    /// <summary>A line kind, color and width, drawn along the bottom or right edge of a cell.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GridLines
    {
        internal delegate void ti(object sender, EventArgs e);
        internal event ti a;

        private LineStyleEnum style = LineStyleEnum.Single;
        private Color color = SystemColors.ControlDark;

        public LineStyleEnum Style
        {
            get => style;
            set { style = value; a?.Invoke(this, EventArgs.Empty); }
        }

        public Color Color
        {
            get => color;
            set { color = value; a?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>Pixels the line takes: 0 for none, 2 for double and 3-D lines, else 1.</summary>
        public int Width => style == LineStyleEnum.None ? 0 : style == LineStyleEnum.Single ? 1 : 2;
        internal int DividerWidth => Width;
        internal int Thickness => Width;
        internal int VerticalLineWidth => Width;

        private void Line(Graphics g, int x1, int y1, int x2, int y2, bool vertical)
        {
            if (style == LineStyleEnum.None)
                return;
            Color first = style == LineStyleEnum.Raised ? SystemColors.ControlLightLight : style == LineStyleEnum.Inset ? SystemColors.ControlDark : color;
            Color second = style == LineStyleEnum.Raised ? SystemColors.ControlDark : style == LineStyleEnum.Inset ? SystemColors.ControlLightLight : color;
            using (Pen p = new Pen(first))
                g.DrawLine(p, x1, y1, x2, y2);
            if (Width > 1)
                using (Pen p = new Pen(second))
                    if (vertical)
                        g.DrawLine(p, x1 - 1, y1, x2 - 1, y2);
                    else
                        g.DrawLine(p, x1, y1 - 1, x2, y2 - 1);
        }

        /// <summary>Draws the line along the bottom edge of r.</summary>
        internal void DrawBottom(Graphics g, Rectangle r) => Line(g, r.Left, r.Bottom, r.Right, r.Bottom, false);

        /// <summary>Draws the line along the right edge of r.</summary>
        internal void DrawRight(Graphics g, Rectangle r, object context) => Line(g, r.Right, r.Top, r.Right, r.Bottom, true);

        internal void Render(Graphics g, Rectangle r) => DrawBottom(g, r);
        internal void RenderChange(Graphics g, Rectangle r, object context) => DrawRight(g, r, context);
    }
}
