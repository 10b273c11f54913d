// The view's painting: split caption, column headers, filter bar, cells, record selectors, footers,
// marquee and drag feedback, each through the layout's rectangle virtuals; and the cell styles
// (split and column styles, alternating rows, selection, cell conditions, fetch events).
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Win.TrueDBGrid.Styles;
using C1.Win.TrueDBGrid.Util;

namespace C1.Win.TrueDBGrid.BaseGrid
{
    public partial class View
    {
        /// <summary>
        /// Rectangles of the horizontal and vertical resize lines; null means that line is hidden.
        /// The toggle methods set them, PaintDragFeedback draws them and HideColSplit clears them.
        /// </summary>
        private Rectangle? dragLineH, dragLineV;
        /// <summary>
        /// X of the column insertion mark. int.MinValue means no mark; ShowInsertionPoint sets it
        /// and ClearInsertionPoint resets it.
        /// </summary>
        private int insertionX = int.MinValue;

        #region Frame painting

        /// <summary>
        /// Paints the view in a fixed order, so later layers cover earlier ones: background, split
        /// caption, rows, headers, filter bar, footers, record selectors, corner, overlay, marquee,
        /// drag lines, then the 3D border on top. The clip is reset to ClientArea between layers
        /// because each painter narrows it to its own area.
        /// </summary>
        internal void OnPaint(PaintEventArgs pe)
        {
            // Nothing is painted when the view has no area or the invalid region misses it.
            if (ClientArea.Width <= 0 || ClientArea.Height <= 0 || !pe.ClipRectangle.IntersectsWith(ClientArea))
                return;
            // A pending layout is recalculated first, so every rectangle read below is current.
            if (LayoutPending)
                RecalcLayout(false);
            Graphics g = pe.Graphics;
            // The graphics state is saved and then restored in finally. Clip changes made here
            // never leak to later painting on the same Graphics, even if a painter throws.
            GraphicsState state = g.Save();
            try
            {
                g.SetClip(ClientArea);
                using (SolidBrush b = new SolidBrush(SystemColors.AppWorkspace))
                    g.FillRectangle(b, ClientArea);
                // Cleared here and set again by PaintCell when it paints the current cell. The
                // marquee is then drawn only if its cell was painted in this pass.
                MarqueeVisible = false;
                if (SplitMarker.Length != 0)
                    Grid.CaptionStyle.DrawCell(g, new Rectangle(ClientArea.X, ClientArea.Y, ClientArea.Width, RowHeight), SplitMarker, false, false);
                PaintRows(pe);
                g.SetClip(ClientArea);
                PaintHeaders(pe);
                g.SetClip(ClientArea);
                PaintFilterBar(pe);
                PaintFooters(pe);
                g.SetClip(ClientArea);
                PaintRecordSelectors(pe);
                PaintEmptyRowHeader(pe);
                PaintOverlay(pe);
                g.SetClip(ClientArea);
                PaintMarquee(pe);
                PaintDragFeedback(g);
                // A flat border with no sides needs no drawing.
                if (borderStyle != Border3DStyle.Flat || borderSide != 0)
                    ControlPaint.DrawBorder3D(g, ClientArea, borderStyle, borderSide);
            }
            finally
            {
                g.Restore(state);
            }
        }

        /// <summary>
        /// Paints one header per visible column. Side by side, the clip covers the split plus any
        /// frozen header area; otherwise SetHeaderClip, which layouts may override, sets it.
        /// </summary>
        private void PaintHeaders(PaintEventArgs pe)
        {
            if (!ColumnHeaders)
                return;
            if (RecordsSideBySide)
                pe.Graphics.SetClip(FrozenHeaderRect.IsEmpty ? SplitBounds : Rectangle.Union(SplitBounds, FrozenHeaderRect));
            else
                SetHeaderClip(pe);
            int top = GetTopRowIndex();
            int bottom = GetBottomRowIndex();
            foreach (int col in VisibleColumns())
            {
                // With no rows, each header is painted once as row -1, but only when row spacing
                // is 0.
                if (RowCount == 0 || top < 0)
                {
                    if (GetRowSpacing() == 0)
                        PaintColumnHeader(pe, -1, col);
                    continue;
                }
                // Every visible row is passed so that layouts with a caption per record can paint
                // one per row. The base PaintColumnHeader paints only for the top row.
                for (int row = top; row <= bottom && row < Rows.Count; row++)
                    if (Rows[row].Visible)
                        PaintColumnHeader(pe, row, col);
            }
            PaintHeaderOverlay(pe);
        }

        /// <summary>The frozen columns, then the visible scrolling ones.</summary>
        internal System.Collections.Generic.IEnumerable<int> VisibleColumns()
        {
            // Frozen columns are indexes 0 through LastFrozenColumn; a value of -1 yields none.
            int fixedLast = LastFrozenColumn;
            for (int i = 0; i <= fixedLast && i < ColumnCount; i++)
                if (DisplayColumns[i].Visible)
                    yield return i;
            int first = GetFirstVisibleColumn(false);
            int last = FindLastVisibleColumn(false);
            if (first < 0)
                yield break;
            // Scrolling columns start after the last frozen one, so no column is yielded twice.
            // With columns 0..1 frozen and first visible 1, this yields 0, 1, then 2..last.
            for (int i = Math.Max(first, fixedLast + 1); i <= last && i < ColumnCount; i++)
                if (DisplayColumns[i].Visible)
                    yield return i;
        }

        internal virtual void SetHeaderClip(PaintEventArgs pe)
        {
            Rectangle r = SplitBounds;
            if (!FrozenHeaderRect.IsEmpty)
                r = Rectangle.Union(r, FrozenHeaderRect);
            pe.Graphics.SetClip(r);
        }

        /// <summary>Paints a column's header (once; layouts with captions per record paint more).</summary>
        internal virtual void PaintColumnHeader(PaintEventArgs pe, int vRow, int col)
        {
            // Only the top row or the no-row call (-1) paints, so each header is drawn once per
            // paint.
            if (vRow != -1 && vRow != GetTopRowIndex())
                return;
            C1DisplayColumn c = DisplayColumns[col];
            if (c == null || !c.Visible || !ColumnHeaders)
                return;
            Rectangle r = GetHeaderBounds(col);
            if (r.Width <= 0 || r.Height <= 0 || !pe.ClipRectangle.IntersectsWith(r))
                return;
            // The painted bounds are stored on the column before drawing.
            c.SetHeaderBounds(r);
            // A selected column uses its selector style with a ControlDark back color; others use
            // GetHeadingStyle. Both are clones disposed by the using, so the column's own styles
            // stay unchanged.
            bool selected = SelectedCols.Contains(c.DataColumn);
            using (Style style = selected ? c.ColumnSelectorStyle.Clone2() : GetHeadingStyle(c))
            {
                if (selected)
                    style.BackColor = SystemColors.ControlDark;
                // A ColumnHeaderLayout draws an empty caption here. The fourth argument is true
                // only for the column whose edit is pending.
                style.DrawCell(pe.Graphics, r, this is ColumnHeaderLayout ? string.Empty : c.DataColumn.Caption, PendingColumn == col && EditState == EditState.Pending, false);
            }
            // The sort glyph is skipped when records are side by side.
            if (!RecordsSideBySide && c.DataColumn.SortDirection != SortDirEnum.None)
                DrawSortGlyph(pe.Graphics, r, c.DataColumn.SortDirection);
            // The drop button goes on the header only when no filter bar is shown; otherwise the
            // filter bar draws it.
            if (c.FilterButton && !FilterBar)
                DrawDropButton(pe.Graphics, FilterButtonRect(r));
        }

        internal virtual Style GetHeadingStyle(C1DisplayColumn col) => col.HeadingStyle.Clone2();

        private static void DrawSortGlyph(Graphics g, Rectangle r, SortDirEnum dir)
        {
            // The glyph sits 12 pixels left of the right edge, vertically centred. A header at
            // Right 100, Top 0, Height 20 gives a triangle spanning x 88..96 around y 10.
            int x = r.Right - 12, y = r.Top + r.Height / 2;
            // Ascending points the apex up (y-3); descending points it down (y+3).
            Point[] pts = dir == SortDirEnum.Ascending
                ? new[] { new Point(x, y + 2), new Point(x + 8, y + 2), new Point(x + 4, y - 3) }
                : new[] { new Point(x, y - 2), new Point(x + 8, y - 2), new Point(x + 4, y + 3) };
            g.FillPolygon(SystemBrushes.ControlDarkDark, pts);
        }

        /// <summary>
        /// Gives a 15-pixel-wide button one pixel inside the right edge. A cell with Right 100, Top
        /// 10, Height 20 gives X 84, Y 11, 15 by 17; the height never goes below 0.
        /// </summary>
        internal static Rectangle FilterButtonRect(Rectangle cell) => new Rectangle(cell.Right - 16, cell.Top + 1, 15, Math.Max(0, cell.Height - 3));

        private static void DrawDropButton(Graphics g, Rectangle r)
        {
            // An empty rectangle draws nothing; for example, a cell 3 pixels high or less gives a
            // zero-height button.
            if (r.Width > 0 && r.Height > 0)
                ControlPaint.DrawComboButton(g, r, ButtonState.Normal);
        }

        /// <summary>
        /// Hooks for layouts to paint over headers, footers or the whole view; here they do
        /// nothing.
        /// </summary>
        internal virtual void PaintHeaderOverlay(PaintEventArgs pe)
        {
        }

        internal virtual void PaintFooterOverlay(PaintEventArgs pe)
        {
        }

        internal virtual void PaintOverlay(PaintEventArgs pe)
        {
        }

        /// <summary>
        /// Paints one filter cell per visible column. The clip adds the frozen columns' strip at
        /// the filter bar's height, so frozen filter cells are not cut off.
        /// </summary>
        private void PaintFilterBar(PaintEventArgs pe)
        {
            if (!FilterBar || filterRect.Height <= 0)
                return;
            pe.Graphics.SetClip(Rectangle.Union(filterRect, FrozenDataRect.IsEmpty ? filterRect : new Rectangle(FrozenDataRect.X, filterRect.Y, FrozenDataRect.Width, filterRect.Height)));
            foreach (int col in VisibleColumns())
            {
                C1DisplayColumn c = DisplayColumns[col];
                Rectangle r = getFilterRect(col);
                if (r.Width <= 0)
                    continue;
                // The filter style is cloned per cell, so the FetchFilterStyle handler can change
                // it for that column only.
                using (Style s = Grid.FilterBarStyle.Clone2())
                {
                    Grid.RaiseFetchFilterStyle(new FetchFilterStyleEventArgs(Grid.Splits.IndexOf(this), c, s));
                    s.DrawCell(pe.Graphics, r, c.DataColumn.FilterText, false, false);
                }
                // Divider and bottom line use a rectangle one pixel narrower and shorter, so they
                // land on the cell's own last pixel column and row.
                c.ColumnDivider.DrawRight(pe.Graphics, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1), DividerContext);
                GridLineStyle.DrawBottom(pe.Graphics, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1));
                if (c.FilterButton)
                    DrawDropButton(pe.Graphics, FilterButtonRect(r));
            }
        }

        private void PaintFooters(PaintEventArgs pe)
        {
            // Footers are skipped when hidden or when the footer area has no height.
            if (!ShowFooters || FooterRect.Height <= 0)
                return;
            pe.Graphics.SetClip(ClientArea);
            foreach (int col in VisibleColumns())
            {
                C1DisplayColumn c = DisplayColumns[col];
                Rectangle r = GetColumnFooterRect(col);
                if (r.Width <= 0 || !pe.ClipRectangle.IntersectsWith(r))
                    continue;
                // When the column's bu value is set, its text is shown instead of FooterText.
                string text = c.DataColumn.bu != null ? c.DataColumn.bu.ToString() : c.DataColumn.FooterText;
                c.FooterStyle.DrawCell(pe.Graphics, r, text, false, false);
            }
            PaintFooterOverlay(pe);
        }

        /// <summary>The corner above the record selectors (and below them, beside the footers).</summary>
        internal virtual void PaintEmptyRowHeader(PaintEventArgs e)
        {
            // The corner exists only with a record selector area and not side by side. Rows -1 and
            // -2 ask GetRowBounds for the selector column's header strip and footer strip.
            if (EffectiveHeaderDividerHeight <= 0 || RecordsSideBySide)
                return;
            Rectangle r = GetRowBounds(-1);
            if (r.Height > 0)
                RecordSelectorStyle.DrawCell(e.Graphics, r, string.Empty, false, false);
            if (ShowFooters)
            {
                r = GetRowBounds(-2);
                if (r.Height > 0)
                    RecordSelectorStyle.DrawCell(e.Graphics, r, string.Empty, false, false);
            }
        }

        /// <summary>
        /// Draws the selector for each visible row. A selected row gets ControlDark. The current
        /// row shows the editing glyph while its editor is modified, or the current-row picture
        /// otherwise. The add-new row shows its own glyph.
        /// </summary>
        private void PaintRecordSelectors(PaintEventArgs pe)
        {
            if (!HeaderDividerVisible)
                return;
            int top = GetTopRowIndex();
            int bottom = GetBottomRowIndex();
            if (top < 0)
                return;
            if (RecordsSideBySide)
                SetHeaderClip(pe);
            else
                pe.Graphics.SetClip(new Rectangle(ClientArea.X, ScrollableBounds.Y, ClientArea.Width, ScrollableBounds.Height));
            for (int row = top; row <= bottom && row < Rows.Count; row++)
            {
                if (!Rows[row].Visible)
                    continue;
                Rectangle r = GetRowBounds(row);
                if (r.Width <= 0 || r.Height <= 0)
                    continue;
                bool selected = IsRowSelected(row);
                using (Style s = RecordSelectorStyle.Clone2())
                {
                    if (selected)
                        s.BackColor = SystemColors.ControlDark;
                    Image glyph = null;
                    if (row == CurrentRow)
                        glyph = IsEditing && EditorModified ? Grid.Glyphs[GlyphType.EditingRow] : Grid.PictureCurrentRow;
                    else if (IsAddNewRow(row))
                        glyph = Grid.Glyphs[GlyphType.AddNewRow];
                    // PictureOnly makes DrawImage draw the glyph with no text.
                    s.ForeGroundPicturePosition = ForeGroundPicturePositionEnum.PictureOnly;
                    if (glyph != null)
                        s.DrawImage(pe.Graphics, r, glyph, false, false);
                    else
                        s.DrawCell(pe.Graphics, r, string.Empty, false, false);
                }
            }
        }

        internal void ClipDataRect(PaintEventArgs pe)
        {
            pe.Graphics.SetClip(FrozenDataRect.IsEmpty ? ScrollableBounds : Rectangle.Union(ScrollableBounds, FrozenDataRect));
        }

        /// <summary>Paints the visible rows: frozen columns under their clip, then the scrolling ones.</summary>
        internal virtual void PaintRows(PaintEventArgs pe)
        {
            int top = GetTopRowIndex();
            // With no top row or no rows there is nothing to paint.
            if (top < 0 || Rows.Count == 0)
                return;
            int bottom = GetBottomRowIndex();
            int first = GetFirstVisibleColumn(false);
            int last = FindLastVisibleColumn(false);
            int fixedLast = LastFrozenColumn;
            for (int row = top; row <= bottom && row < Rows.Count; row++)
            {
                if (!Rows[row].Visible)
                    continue;
                // Frozen columns paint first, under a clip that includes the frozen data area or
                // the single-column area. The clip then narrows to ScrollableBounds, so scrolling
                // cells never paint over frozen ones.
                if (fixedLast > -1)
                {
                    pe.Graphics.SetClip(!FrozenDataRect.IsEmpty ? (RecordsSideBySide ? Rectangle.Union(FrozenDataRect, ScrollableBounds) : FrozenDataRect)
                        : !singleColDataRect.IsEmpty ? Rectangle.Union(singleColDataRect, ScrollableBounds) : ScrollableBounds);
                    for (int col = 0; col <= fixedLast; col++)
                        if (!ShouldSkipCell(row, col))
                            PaintCell(pe, row, col);
                }
                pe.Graphics.SetClip(ScrollableBounds);
                // Without a visible scrolling column, only the row's frozen cells are painted.
                if (first < 0)
                    continue;
                // Starting after fixedLast keeps frozen columns from being painted twice.
                for (int col = Math.Max(first, fixedLast + 1); col <= last && col < ColumnCount; col++)
                    if (!ShouldSkipCell(row, col))
                        PaintCell(pe, row, col);
            }
        }

        /// <summary>Paints one cell: background, owner draw or content, lines, and marks the marquee.</summary>
        internal virtual void PaintCell(PaintEventArgs pe, int row, int col)
        {
            // Order per cell: fill with the style's back color, then owner draw if the column asks
            // for it, otherwise default content, and finally the grid line and divider over the
            // result.
            C1DisplayColumn dc = DisplayColumns[col];
            if (dc == null || !dc.Visible)
                return;
            Rectangle cellRect = GetCellBounds2(row, col);
            if (!pe.ClipRectangle.IntersectsWith(cellRect))
                return;
            bool hasError = HasColError(row, dc.DataColumn);
            // Null data becomes an empty string, used both for drawing and for matching cell
            // conditions.
            string text = GetData(row, dc, -1)?.ToString() ?? string.Empty;
            Rectangle content = GetInnerCellRect(row, col);
            using (Style style = GetCellStyle(row, col, text, false))
            {
                using (SolidBrush b = new SolidBrush(style.BackColor))
                    pe.Graphics.FillRectangle(b, cellRect);
                bool handled = false;
                if (dc.OwnerDraw)
                {
                    OwnerDrawCellEventArgs args = new OwnerDrawCellEventArgs(pe.Graphics, content, Grid.Splits.IndexOf(this), row, col, text, style, dc);
                    Grid.OnOwnerDrawCell(args);
                    // When the OwnerDrawCell handler sets Handled, the default content is skipped;
                    // the lines are still drawn afterwards.
                    handled = args.Handled;
                }
                if (!handled)
                    DrawCellContent(pe.Graphics, style, content, row, col, text, hasError);
            }
            DrawCell(pe, cellRect, dc);
            // Set when the current cell, or any cell of the current row for a dotted row border,
            // is painted while not editing. PaintMarquee reads it later in the same OnPaint.
            if (!IsEditing && row == CurrentRow && (Marquee == MarqueeEnum.DottedRowBorder || col == CurrentColumn))
                MarqueeVisible = true;
        }

        /// <summary>Draws a cell's content as its column presents it: check box, radio buttons, image or text, and its button.</summary>
        internal void DrawCellContent(Graphics g, Style style, Rectangle r, int row, int col, string text, bool hasError)
        {
            C1DisplayColumn dc = DisplayColumns[col];
            ValueItems vi = dc.DataColumn.ValueItems;
            // The cell under edit shows the editor, so its content is not drawn unless a filter is
            // active.
            if (IsEditing && row == CurrentRow && col == CurrentColumn && !FilterActive)
                return;
            switch (vi.Presentation)
            {
                case PresentationEnum.CheckBox:
                    // The check box is at most 13 pixels and centred. A 40 by 20 cell at 0,0 puts
                    // a 13-pixel box at 13,3; a cell with no width or height draws nothing.
                    int size = Math.Min(13, Math.Min(r.Width, r.Height));
                    Rectangle box = new Rectangle(r.X + (r.Width - size) / 2, r.Y + (r.Height - size) / 2, size, size);
                    if (size > 0)
                        ControlPaint.DrawCheckBox(g, box, ValueItems.n(text) ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                    return;
                case PresentationEnum.RadioButton:
                    vi.k(g, text, r, style, false);
                    return;
            }
            object shown = text;
            // With Translate on, text matching a value item is shown as that item's display value,
            // which may be an image.
            if (vi.Translate)
            {
                ValueItem item = vi.TranslateValue(text);
                if (item != null)
                    shown = item.DisplayValue;
            }
            Rectangle textRect = r;
            // A button shows when the column has a button or button text, and either ButtonAlways
            // is set or this is the current cell.
            bool button = (dc.Button || dc.ButtonText) && (dc.ButtonAlways || IsCurrentCell(row, col));
            if (button && !dc.ButtonText)
            {
                // A drop button takes the right 16 pixels and the text gets the rest. It is drawn
                // pushed only when ButtonCell (row in X, column in Y) is this cell and the header
                // button state is Pushed.
                Rectangle br = new Rectangle(r.Right - 16, r.Y, 16, r.Height);
                textRect.Width -= 16;
                ControlPaint.DrawComboButton(g, br, ButtonCell.X == row && ButtonCell.Y == col && HeaderButtonState == ButtonState.Pushed ? ButtonState.Pushed : ButtonState.Normal);
            }
            // A text button covers the whole cell, using the button state when this is the button
            // cell; the text is drawn on top of it.
            if (dc.ButtonText && button)
            {
                ButtonState bs = ButtonCell.X == row && ButtonCell.Y == col ? HeaderButtonState : ButtonState.Normal;
                ControlPaint.DrawButton(g, r, bs);
            }
            if (shown is Image img)
                style.DrawImageOnly(g, textRect, img, DrawCellFlags.Content);
            else
                style.DrawTextWithFlags(g, textRect, shown?.ToString() ?? string.Empty, DrawCellFlags.Content | DrawCellFlags.Border);
            // A column error outlines the content rectangle in red, one pixel inside its right and
            // bottom edges.
            if (hasError)
                using (Pen p = new Pen(Color.Red))
                    g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        /// <summary>Draws a cell's grid line and column divider.</summary>
        internal virtual void DrawCell(PaintEventArgs pe, Rectangle r, C1DisplayColumn col) => PaintCellBackground(pe, r, col);

        internal virtual void PaintCellBackground(PaintEventArgs pe, Rectangle r, C1DisplayColumn dc) => PaintColumnDivider(pe, r, dc);

        internal virtual void PaintColumnDivider(PaintEventArgs pe, Rectangle rect, C1DisplayColumn col)
        {
            // Shrinking by one puts the bottom grid line and right divider on the cell's last
            // pixel row and column, not on the neighbouring cell.
            rect.Height--;
            rect.Width--;
            GridLineStyle.DrawBottom(pe.Graphics, rect);
            col.ColumnDivider.DrawRight(pe.Graphics, rect, DividerContext);
        }

        /// <summary>Draws the icon of a band: the collapse glyph (minus) on an expanded band, the expand glyph (plus) on a closed one.</summary>
        internal void DrawExpandIcon(Graphics g, Style style, Rectangle r, bool expanded)
        {
            Image glyph = Grid.Glyphs[expanded ? GlyphType.Collapsed : GlyphType.Expanded];
            // A null glyph draws nothing; otherwise it is centred in r without scaling.
            if (glyph != null)
                g.DrawImageUnscaled(glyph, r.X + (r.Width - glyph.Width) / 2, r.Y + (r.Height - glyph.Height) / 2);
        }

        internal virtual void PaintMarquee(PaintEventArgs pe)
        {
            // Drawn only when PaintCell marked the current cell in this pass, the grid is active,
            // this view is active and the current column is in range.
            if (!MarqueeVisible || !IsGridActive || Grid.ViewManager.ActiveView != this || ColumnCount == 0 || CurrentColumn >= ColumnCount)
                return;
            // These marquee kinds draw no outline; the two highlight kinds are shown by
            // BuildCellStyle through HighLightRowStyle.
            if (Marquee == MarqueeEnum.NoMarquee || Marquee == MarqueeEnum.HighlightCell || Marquee == MarqueeEnum.HighlightRow || Marquee == MarqueeEnum.FloatingEditor)
                return;
            C1DisplayColumn dc = DisplayColumns[CurrentColumn];
            if (!dc.Visible)
                return;
            Rectangle r = GetInnerCellRect(CurrentRow, CurrentColumn);
            // For a dotted row border, the rectangle spans from the first to the last visible
            // column of the current row.
            if (Marquee == MarqueeEnum.DottedRowBorder)
                r = Rectangle.Union(GetInnerCellRect(CurrentRow, NextVisibleColumn(0)), GetInnerCellRect(CurrentRow, PreviousVisibleColumn(ColumnCount - 1)));
            // Shrunk by one so the outline stays inside the cell.
            r.Width--;
            r.Height--;
            pe.Graphics.SetClip(FrozenDataRect.IsEmpty ? ScrollableBounds : Rectangle.Union(ScrollableBounds, FrozenDataRect));
            // The pens take their colors from the current cell's full style, so conditions and
            // fetch events affect the marquee color.
            using (Style s = GetCellStyle(CurrentRow, dc, false, false))
            using (Pen p1 = new Pen(s.MarqueeBorderColor, 1), p2 = new Pen(s.ForeColor, 1))
                DrawDottedRectangle(Marquee, p1, p2, pe.Graphics, r);
        }

        /// <summary>Draws the marquee rectangle: solid for SolidCellBorder, dotted otherwise.</summary>
        internal void DrawDottedRectangle(MarqueeEnum marquee, Pen border, Pen fore, Graphics g, Rectangle r)
        {
            // A solid border uses a 2-pixel pen offset one pixel inward, so the whole stroke stays
            // inside r.
            if (marquee == MarqueeEnum.SolidCellBorder)
            {
                using (Pen p = new Pen(fore.Color, 2))
                    g.DrawRectangle(p, r.X + 1, r.Y + 1, r.Width - 1, r.Height - 1);
                return;
            }
            using (Pen p = new Pen(fore.Color, 1) { DashStyle = DashStyle.Dot })
                g.DrawRectangle(p, r);
        }

        #endregion

        #region Drag feedback

        /// <summary>Toggles the horizontal drag line at the point (row and field resizing).</summary>
        internal void ToggleRowDragLine(Point pt)
        {
            // A second call with the same point removes the line; a different point moves it. The
            // whole client area is invalidated, so PaintDragFeedback redraws the lines.
            Rectangle line = new Rectangle(ClientArea.Left, pt.Y, ClientArea.Width, 1);
            dragLineH = dragLineH == line ? (Rectangle?)null : line;
            InvalidateRect(ClientArea);
        }

        /// <summary>Toggles the vertical drag line at the point (column and record resizing).</summary>
        internal void HideSplitter(Point pt)
        {
            // Same toggle rule as the horizontal line: the same X removes the vertical line, a new
            // X moves it.
            Rectangle line = new Rectangle(pt.X, ClientArea.Top, 1, ClientArea.Height);
            dragLineV = dragLineV == line ? (Rectangle?)null : line;
            InvalidateRect(ClientArea);
        }

        /// <summary>Ends a resize: releases the cursor and removes the drag lines.</summary>
        internal void HideColSplit()
        {
            // Setting Cursor.Clip to Empty releases any cursor confinement set for the resize.
            Cursor.Clip = Rectangle.Empty;
            // A repaint is requested only if a line was showing.
            if (dragLineH != null || dragLineV != null)
                InvalidateRect(ClientArea);
            dragLineH = dragLineV = null;
        }

        /// <summary>Marks where a dragged column would go.</summary>
        internal virtual void ShowInsertionPoint(int column, Point p)
        {
            if (column < 0 || column >= ColumnCount)
                return;
            Rectangle r = GetHeaderBounds(column);
            // The mark goes on the right edge of a column after the dragged one and on the left
            // edge otherwise. Dragging column 1 over column 3 marks column 3's right edge.
            insertionX = column > DragColumn ? r.Right : r.Left;
            InvalidateRect(ClientArea);
        }

        private void PaintDragFeedback(Graphics g)
        {
            g.SetClip(ClientArea);
            using (Pen p = new Pen(Color.Black, 2) { DashStyle = DashStyle.Dot })
            {
                if (dragLineH is Rectangle h)
                    g.DrawLine(p, h.Left, h.Top, h.Right, h.Top);
                if (dragLineV is Rectangle v)
                    g.DrawLine(p, v.Left, v.Top, v.Left, v.Bottom);
            }
            // The red mark is drawn only while a column is moving and a mark is set; it runs from
            // the split's top to 4 pixels below its bottom.
            if (EditState == EditState.MovingColumn && insertionX != int.MinValue)
                using (Pen p = new Pen(Color.Red, 2))
                    g.DrawLine(p, insertionX, SplitBounds.Top, insertionX, SplitBounds.Bottom + 4);
        }

        internal void ClearInsertionPoint()
        {
            insertionX = int.MinValue;
            InvalidateRect(ClientArea);
        }

        #endregion

        #region Cell styles

        /// <summary>A cell's style: the column style, alternating rows, selection, highlight, conditions and events.</summary>
        internal Style GetCellStyle(int row, int col, string text, bool hot)
        {
            // Both overloads build through BuildCellStyle; this one never ignores selection.
            return BuildCellStyle(row, col, text, false);
        }

        internal Style GetCellStyle(int row, C1DisplayColumn dc, bool ignoreSelection, bool hot)
        {
            // This overload finds the column's index and fetches the text itself. The text is null
            // when the column is not in this view or the row is out of range.
            int col = DisplayColumns.IndexOf(dc);
            string text = col >= 0 && row >= 0 && row < RowCount ? GetData(row, dc, -1)?.ToString() : null;
            return BuildCellStyle(row, col, text, ignoreSelection);
        }

        /// <summary>
        /// Layers a fresh clone, each ApplyFrom over the last: column style (RowStyle without a
        /// column), even or odd row, selection, highlight, read-only gray, matched conditions, then
        /// FetchRowStyle and FetchCellStyle handlers. The caller owns and disposes it.
        /// </summary>
        private Style BuildCellStyle(int row, int col, string text, bool ignoreSelection)
        {
            C1DisplayColumn dc = col >= 0 && col < ColumnCount ? DisplayColumns[col] : null;
            Style s = (dc?.Style ?? RowStyle).Clone2();
            // Row 0 takes EvenRowStyle and row 1 OddRowStyle; negative rows such as headers are
            // left alone.
            if (Grid.AlternatingRows && row >= 0)
                s.ApplyFrom(row % 2 == 0 ? Grid.EvenRowStyle : Grid.OddRowStyle, true);
            // A cell counts as selected when its row is selected or its column is in SelectedCols.
            // ignoreSelection turns off both this and the highlight.
            bool selected = !ignoreSelection && row >= 0 && (IsRowSelected(row) || (dc != null && SelectedCols.Contains(dc.DataColumn)));
            bool current = row == CurrentRow && col == CurrentColumn;
            if (selected)
                s.ApplyFrom(Grid.SelectedStyle, false);
            if (!ignoreSelection && row == CurrentRow && (Marquee == MarqueeEnum.HighlightRow || (Marquee == MarqueeEnum.HighlightCell && current)))
                s.ApplyFrom(Grid.HighLightRowStyle, false);
            // Locked or read-only columns show gray text only with ShowReadOnlyAsDisabled, and
            // never while selected, so selection colors win.
            if (dc != null && (dc.Locked || IsReadOnlyColumn(dc)) && dc.ShowReadOnlyAsDisabled && !selected && row >= 0)
                s.ForeColor = SystemColors.GrayText;
            if (dc != null && dc.Style.HasAnyCondition())
            {
                // The flags describe the cell for matching: current cell, in the current row,
                // selected, and updated while the current cell's editor is modified.
                CellStyleFlag flags = CellStyleFlag.NormalCell;
                if (current)
                    flags |= CellStyleFlag.CurrentCell;
                if (row == CurrentRow)
                    flags |= CellStyleFlag.MarqueeRow;
                if (selected)
                    flags |= CellStyleFlag.SelectedRow;
                if (current && IsEditing && EditorModified)
                    flags |= CellStyleFlag.UpdatedCell;
                // Every matching condition is applied in list order, so a later match overrides an
                // earlier one.
                foreach (CellConditionBase condition in dc.Style.CellConditions)
                    if (condition.TryMatch(out Style match, flags, text))
                        s.ApplyFrom(match, false);
            }
            // FetchRowStyle is raised only when the grid has a handler. FetchCellStyle is raised
            // when the column's FetchStyle is on, flagged as current or normal.
            if (row >= 0 && Grid.HasFetchRowStyle)
                Grid.RaiseFetchRowStyle(new FetchRowStyleEventArgs(Grid.Splits.IndexOf(this), GetDataRow(row), s));
            if (dc != null && dc.FetchStyle && row >= 0)
                Grid.RaiseFetchCellStyle(new FetchCellStyleEventArgs(current ? CellStyleFlag.CurrentCell : CellStyleFlag.NormalCell, Grid.Splits.IndexOf(this), GetDataRow(row), col, s, dc));
            return s;
        }

        /// <summary>
        /// A column is read-only here when its bound property is read-only; a column with no data
        /// column or bound property is not.
        /// </summary>
        private static bool IsReadOnlyColumn(C1DisplayColumn dc) => dc.DataColumn?.BoundProperty != null && dc.DataColumn.BoundProperty.IsReadOnly;

        #endregion

        #region Invalidation

        internal void InvalidateRow(int row)
        {
            // Out-of-range rows, or a view without a grid, are ignored.
            if (row < 0 || row >= Rows.Count || Grid == null)
                return;
            // Side by side, a record is a vertical band starting at its left edge; otherwise it is
            // a full-width strip at the row's top and pixel height. Either is clipped to the
            // client area.
            Rectangle r = RecordsSideBySide
                ? new Rectangle(GetRowLeft(row), ClientArea.Top, GetRowSpacing() + 400, ClientArea.Height)
                : new Rectangle(ClientArea.Left, GetRowTop(row), ClientArea.Width, GetRowPixelHeight(row));
            InvalidateRect(Rectangle.Intersect(r, ClientArea));
        }

        internal void RefreshRow(int row) => InvalidateRow(row);

        internal void RefreshCell(int row, int col)
        {
            // Side-by-side records repaint the whole client area; otherwise only the cell's row is
            // repainted.
            if (RecordsSideBySide)
            {
                InvalidateClientRect();
                return;
            }
            InvalidateRow(row);
        }

        internal void InvalidateColumn(int col) => InvalidateClientRect();
        internal void InvalidateHeader(int col) => InvalidateClientRect();
        internal void InvalidateFooter(int col) => InvalidateClientRect();
        /// <summary>
        /// ButtonCell holds the row in X and the column in Y.
        /// </summary>
        internal void InvalidateButtonCell() => RefreshCell(ButtonCell.X, ButtonCell.Y);
        internal void RefreshHeaderDivider() => InvalidateClientRect();

        internal void RefreshActiveState()
        {
            InvalidateClientRect();
        }

        internal virtual void RefreshView()
        {
            InvalidateClientRect();
        }

        internal void UpdateFlatHighlight() => InvalidateClientRect();
        /// <summary>
        /// A change to frozen columns needs a new layout, not only a repaint.
        /// </summary>
        internal void UpdateFrozenColumns() => RecalcLayout(false);
        internal void SetFlatMode(FlatModeEnum mode) => InvalidateClientRect();

        /// <summary>Repaints the cells of the old and the new current cell and their rows.</summary>
        internal void InvalidateCellMove(int oldRow, int newRow, int oldCol, int newCol)
        {
            // Both rows repaint, so the old marquee and highlight disappear and the new ones show;
            // InvalidateRow ignores a row of -1. A column change repaints everything.
            InvalidateRow(oldRow);
            InvalidateRow(newRow);
            if (oldCol != newCol)
                InvalidateClientRect();
        }

        #endregion
    }
}
