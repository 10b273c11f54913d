namespace C1.Win.TrueDBGrid
{
    using System.Drawing;
    using System.Windows.Forms;
    using C1.Win.TrueDBGrid.Styles;

    /// <summary>
    /// The GridRenderer provides common or base functionality that concrete renderers inherit from.
    /// </summary>
    public abstract class GridRenderer
    {
        /// <summary>
        /// Identify the cell type.
        /// </summary>
        public enum CellType
        {
            /// <summary>
            /// Normal data cell (row).
            /// </summary>
            Normal,
            /// <summary>
            /// Caption row.
            /// </summary>
            Caption,
            /// <summary>
            /// Top/Left caption cell.
            /// </summary>
            TopLeft,
            /// <summary>
            /// Bottom/Left caption cell.
            /// </summary>
            BottomLeft,
            /// <summary>
            /// Column header.
            /// </summary>
            ColumnHeader,
            /// <summary>
            /// Column header selected.
            /// </summary>
            ColumnHeaderSelected,
            /// <summary>
            /// Column header hot.
            /// </summary>
            ColumnHeaderHot,
            /// <summary>
            /// Column footer.
            /// </summary>
            ColumnFooter,
            /// <summary>
            /// Column footer selected.
            /// </summary>
            ColumnFooterSelected,
            /// <summary>
            /// Column footer hot.
            /// </summary>
            ColumnFooterHot,
            /// <summary>
            ///  RecordSelector.
            /// </summary>
            RecordSelector,
            /// <summary>
            /// RecordSelector selected.
            /// </summary>
            RecordSelectorSelected,
            /// <summary>
            /// RecordSelector hot.
            /// </summary>
            RecordSelectorHot,
            /// <summary>
            /// Highlight cell style.
            /// </summary>
            Highlight
        }

        /// <summary>
        /// Gets BorderStyle.
        /// </summary>
        public abstract BorderStyle BorderStyle { get; }

        /// <summary>
        /// Draw border using given parameters.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="r">Border rectangle.</param>
        /// <returns>True if border was drawn.</returns>
        public abstract bool DrawBorder(Graphics g, Rectangle r);

        /// <summary>
        /// Draw border using given parameters.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="r">Border rectangle.</param>
        /// <param name="borderStyle">Border style.</param>
        /// <param name="borderColor">Border color.</param>
        /// <returns>True if border was drawn.</returns>
        public static bool DrawBorder(Graphics g, Rectangle r, BorderStyle borderStyle, Color borderColor)
        {
            // Only FixedSingle is drawn; None and every other style return false so the caller can
            // draw the border itself.
            if (borderStyle == BorderStyle.None)
            {
                return false;
            }
            else if (borderStyle == BorderStyle.FixedSingle)
            {
                ControlPaint.DrawBorder(g, r, borderColor, ButtonBorderStyle.Solid);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Draw OwnerDrawCell event.
        /// </summary>
        /// <param name="grid">Grid.</param>
        /// <param name="e">OwnerDrawCellEventArgs.</param>
        /// <param name="cellType">CellType.</param>
        /// <param name="rtl">RightToLeft.</param>
        public virtual void OnDrawCell(BaseGrid.Frame grid, OwnerDrawCellEventArgs e, CellType cellType, bool rtl = false)
        {
            var r = e.CellRect;
            // Empty or collapsed cells draw nothing and set no DrawCellFlags.
            if (r.Width < 1 || r.Height < 1)
            {
                return;
            }
            var g = e.Graphics;

            // A style's own BackColor or BackgroundImage wins; the renderer fills the background
            // only when the style sets neither.
            if (!StyleHasCustomBackground(e.Style))
            {
                var brush = GetBackgroundBrush(grid, cellType, r);
                if (brush != null)
                {
                    g.FillRectangle(brush, r);
                    // Tells the grid the background is already painted so it is not painted again.
                    e.DrawCellFlags |= DrawCellFlags.Background;
                }
            }

            // Headers, the column footer and record selectors always get renderer borders, even
            // when their style defines its own border.
            bool drawBorder = cellType == CellType.ColumnHeader || cellType == CellType.ColumnHeaderHot ||
                cellType == CellType.ColumnHeaderSelected || cellType == CellType.ColumnFooter ||
                cellType == CellType.RecordSelectorHot || cellType == CellType.RecordSelectorSelected || cellType == CellType.RecordSelector;
            if (drawBorder || !StyleHasCustomBorder(e.Style))
            {
                var pen = GetBorderPen(cellType);
                if (pen != null)
                {
                    // Shrinking by one pixel keeps Right and Bottom inside the cell, since GDI+
                    // draws lines on those coordinates and they would otherwise fall on the next
                    // cell; e.g. a 0..10 wide cell draws its right edge at x = 9.
                    r.Width--;
                    r.Height--;
                    g.DrawLine(pen, r.X, r.Bottom, r.Right, r.Bottom);
                    // In right-to-left layout the style's left border stands for the visual right
                    // edge.
                    if (StyleHasRightBorder(e.Style, rtl))
                    {
                        g.DrawLine(pen, r.Right, r.Y, r.Right, r.Bottom);
                    }
                    // Hot and selected headers also get a left edge so the highlighted header is
                    // fully outlined.
                    if (cellType == CellType.ColumnHeaderHot || cellType == CellType.ColumnHeaderSelected)
                    {
                        g.DrawLine(pen, r.X, r.Y, r.X, r.Bottom);
                    }
                    // Hot and selected record selectors also get a top edge.
                    if (cellType == CellType.RecordSelectorHot || cellType == CellType.RecordSelectorSelected)
                    {
                        g.DrawLine(pen, r.X, r.Y, r.Right, r.Y);
                    }
                    e.DrawCellFlags |= DrawCellFlags.Border;
                }
            }
        }

        /// <summary>
        /// Get Background brush.
        /// </summary>
        /// <param name="grid">Grid.</param>
        /// <param name="cellType">CellType.</param>
        /// <param name="r">Rectangle.</param>
        /// <returns>Brush.</returns>
        public virtual Brush GetBackgroundBrush(BaseGrid.Frame grid, CellType cellType, Rectangle r)
        {
            // Returning null means no background is painted by the renderer.
            return null;
        }

        /// <summary>
        /// Get border Pen.
        /// </summary>
        /// <param name="cellType">CellType.</param>
        /// <returns>Pen.</returns>
        public virtual Pen GetBorderPen(CellType cellType)
        {
            // Returning null means no border is painted by the renderer.
            return null;
        }

        /// <summary>
        /// Check if the style has custom background (either BackColor or BackgroundImage).
        /// </summary>
        /// <param name="style">Style object.</param>
        /// <returns>True if custom background.</returns>
        public bool StyleHasCustomBackground(Style style)
        {
            if (style == null)
            {
                return false;
            }
            return style.GetElement().GetFlag(AttributeFlags.BackColor) || style.GetElement().GetFlag(AttributeFlags.BackgroundImage);
        }

        /// <summary>
        /// Check if the style has custom border.
        /// </summary>
        /// <param name="style">Style object.</param>
        /// <returns>True if custom border.</returns>
        public bool StyleHasCustomBorder(Style style)
        {
            if (style == null)
            {
                return false;
            }
            return style.GetElement().GetFlag(AttributeFlags.Border);
        }

        /// <summary>
        /// Check if the style has right border.
        /// </summary>
        /// <param name="style">Style object.</param>
        /// <param name="rtl">RightToLeft.</param>
        /// <returns>True if right border is set.</returns>
        public bool StyleHasRightBorder(Style style, bool rtl)
        {
            if (style == null)
            {
                // A missing style counts as having a right border, so the default look keeps the
                // divider line.
                return true;
            }
            return (!rtl && style.Borders.Right > 0) || (rtl && style.Borders.Left > 0);
        }
    }
}
