/*
 * Hooks banded-grid behaviour into a C1FlexGrid's events. It draws collapse icons and header
 * sizing arrows in fixed band cells, toggles band collapse or header-row visibility on click,
 * appends the band context menu items, and forwards column drags to a ColumnDragHandler. Attach
 * subscribes the same ten handlers that Detach removes, and Dispose detaches from the extender's
 * current grid and disposes the icon cache and context menu. A click counts only when MouseDown
 * recorded a hit point that MouseClick sees again. A handled click sets _bandClicked, which
 * cancels BeforeSort until the next MouseDown or MouseUp clears it. GetSizingArrowRect gives the
 * same arrow square for drawing and for clicking.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid;

#nullable enable annotations
#nullable disable warnings
internal class BandGridBehavior : IBandAttachable, IDisposable
{
    public BandGridBehavior(IBandedGrid extender)
    {
        _extender = extender;
        _defaultContextMenu = new BandContextMenu(_extender);
        _resources = new IconCache();
        _dragDropHelper = new ColumnDragHandler(_extender);
    }

    /// <summary>
    /// True only for the grid the extender currently holds, so drag events from any other grid are
    /// ignored.
    /// </summary>
    private bool IsFlexGrid(C1FlexGrid? flexGrid)
    { 
        return flexGrid != null && flexGrid == _extender.FlexGrid;
    }

    /// <summary>
    /// A band cell lies in a fixed row and in a column from Cols.Fixed up to TotalColCount. For
    /// example, with 1 fixed column, 3 fixed rows and TotalColCount 10, cell (2,9) qualifies, but
    /// row 3 or column 0 do not.
    /// </summary>
    private bool IsBandRowCol(C1FlexGrid flexGrid, int row, int col)
    {
        return flexGrid != null && IsCol(flexGrid, col) && row < flexGrid.Rows.Fixed && row >= 0;
    }

    private bool IsCol(C1FlexGrid flexGrid, int col)
    {
        return col >= flexGrid.Cols.Fixed && col < _extender.TotalColCount;
    }

    /// <summary>
    /// Treats the icon as a square whose side is the cell height and places it by the style's
    /// horizontal image alignment, mirrored when the grid is right to left. For a 100x20 cell at X
    /// 0 in left-to-right layout, right alignment gives X 80 to 100 and center alignment gives X 40
    /// to 60. Left alignment, and any unlisted value, keeps the left edge.
    /// </summary>
    private bool IsCollapsedImage(C1FlexGrid flexGrid, int row, int col, Point mousePos)
    {
        Rectangle imageRect = flexGrid.GetCellRect(row, col); // visible rect
        ImageAlignEnum horAlign = flexGrid.GetCellStyleDisplay(row, col).ImageAlign;
        switch (horAlign)
        {
            case ImageAlignEnum.LeftTop:
            case ImageAlignEnum.LeftCenter:
            case ImageAlignEnum.LeftBottom:
                if (flexGrid.RightToLeft == RightToLeft.Yes)
                {
                    imageRect.X += imageRect.Width - imageRect.Height;
                }
                break;
            case ImageAlignEnum.RightTop:
            case ImageAlignEnum.RightCenter:
            case ImageAlignEnum.RightBottom:
                if (flexGrid.RightToLeft == RightToLeft.No)
                {
                    imageRect.X += imageRect.Width - imageRect.Height;
                }
                break;
            case ImageAlignEnum.CenterTop:
            case ImageAlignEnum.CenterCenter:
            case ImageAlignEnum.CenterBottom:
                imageRect.X += (int)((imageRect.Width - imageRect.Height) * 0.5);
                break;
        }
        imageRect.Width = imageRect.Height;
        return imageRect.Contains(mousePos);
    }

    /// <summary>
    /// A header cell carries the sizing arrow only if it is on the first visible row of the
    /// layout's row range and inside the rightmost visible band met when scanning from the right.
    /// </summary>
    private bool IsSizingArrowCell(int row, int col)
    {
        C1FlexGrid flexGrid = _extender.FlexGrid;
        IBandLayout layout = _extender.Layout;
        int topMostRow = Math.Max(0, layout.OffsetRow);
        int bottomMostRow = Math.Min(flexGrid.Rows.Count, layout.OffsetRow + layout.RowCount);
        int rowIndex = topMostRow;
        // Finds the first visible row at or after the layout offset. If the scan passes the
        // requested row first, the answer is false, and afterwards that first visible row must be
        // the requested row.
        for (; rowIndex < bottomMostRow; rowIndex++)
        {
            if (rowIndex > row) return false;
            if (flexGrid.Rows[rowIndex].Visible) break;
        }
        if (rowIndex != row) return false;
        // Scans from the rightmost band column leftwards and jumps to each band's start column, so
        // only the rightmost visible band counts.
        int rightMostCol = Math.Min(flexGrid.Cols.Count - 1, layout.OffsetColumn + layout.ColumnCount - 1);
        for (int colIndex = rightMostCol; colIndex >= layout.OffsetColumn && colIndex >= 0; colIndex--)
        {
            // Columns left of the requested one can no longer match, so the scan stops.
            if (colIndex < col) return false;
            if (flexGrid.Cols[colIndex].Visible)
            {
                IBand band = _extender.FindBand(rowIndex, colIndex);
                if (band != null)
                {
                    IBandNode bandInfo = layout.FindInfo(band);
                    if (bandInfo != null)
                    {
                        if (!bandInfo.IsVisible)
                        {
                            // Jumps to the hidden band's start column, and the loop decrement then
                            // continues just left of it.
                            colIndex = bandInfo.Column;
                        }
                        else
                        {
                            // The first visible band met decides the result. For example, Column 4
                            // with ColSpan 3 covers columns 4 to 6.
                            return bandInfo.Column <= col && bandInfo.Column + bandInfo.ColSpan > col;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Places an icon-sized square near the cell's right edge: two icon widths from the right and
    /// half an icon height down. A cell (0,0,100,30) with a 16x16 icon gives (68,8,16,16). If
    /// clipping to the cell leaves less than a whole icon, Rectangle.Empty is returned and the
    /// arrow is neither drawn nor clickable.
    /// </summary>
    private Rectangle GetSizingArrowRect(Rectangle imageRect)
    {
        Size imageSize = _resources.IconSize;
        Rectangle rect = imageRect;
        rect.X += rect.Width - imageSize.Width * 2;
        rect.Y += (int)(imageSize.Height * 0.5f);
        rect.Width = imageSize.Width;
        rect.Height = imageSize.Height;
        rect.Intersect(imageRect);
        if (rect.Width < imageSize.Width || rect.Height < imageSize.Height) return Rectangle.Empty;
        return rect;
    }

    #region IBandAttachable
    /// <summary>
    /// A band's own Image wins. Otherwise a collapsible band with more than one child gets the
    /// hidden or visible icon according to IsCollapsed.
    /// </summary>
    protected virtual void OnOwnerDrawCell(object sender, OwnerDrawCellEventArgs eargs)
    {
        C1FlexGrid flexGrid = sender as C1FlexGrid;
        if (flexGrid != null && IsBandRowCol(flexGrid, eargs.Row, eargs.Col))
        {
            IBand band = _extender.FindBand(eargs.Row, eargs.Col);
            if (band == null) return;

            if (band.Image != null)
            {
                eargs.Image = band.Image;
            }
            else if (band != null && band.CollapseTo != null && band.Children.Count > 1)
            {
                eargs.Image = band.IsCollapsed ? _resources.GetImage(BandState.Hidden, eargs.Style) :
                    _resources.GetImage(BandState.Visible, eargs.Style);
            }

            // The arrow is drawn only while band headers are hidden. The cell is drawn first and
            // the arrow painted over it, and Handled stops the grid from drawing the cell again.
            if (!_extender.BandHeadersShown && IsSizingArrowCell(eargs.Row, eargs.Col))
            {
                Rectangle r = GetSizingArrowRect(eargs.Bounds);

                if (!r.IsEmpty)
                {
                    eargs.DrawCell();

                    // The arrow on the layout's offset row uses the expanded icon, and any other
                    // row uses the collapsed one.
                    Image img = eargs.Row == _extender.Layout.OffsetRow ?
                        _resources.GetImage(BandState.Expanded, eargs.Style) :
                        _resources.GetImage(BandState.Collapsed, eargs.Style);

                    eargs.Graphics.DrawImage(img, r);
                    eargs.Handled = true;
                }
            }
        }
    }

    private bool _bandClicked;

    /// <summary>
    /// Each left press clears _bandClicked and records the hit point. A press on a resize handle
    /// clears the point instead, so the following click toggles nothing.
    /// </summary>
    protected virtual void OnMouseDownCell(object sender, MouseEventArgs eargs)
    {
        C1FlexGrid flexGrid = sender as C1FlexGrid;
        if (flexGrid != null && eargs.Button == MouseButtons.Left)
        {
            _bandClicked = false;
            HitTestInfo hit = flexGrid.HitTest(eargs.Location);
            if (hit.Type == HitTestTypeEnum.ColumnResize ||
                hit.Type == HitTestTypeEnum.RowResize ||
                hit.Type == HitTestTypeEnum.ParentColumnResize ||
                hit.Type == HitTestTypeEnum.ParentRowResize ||
                hit.Type == HitTestTypeEnum.SizingDblClickColumnResize)
            {
                _lastMouseDownPoint = null;
                return;
            }
            _lastMouseDownPoint = hit.Point;
        }
    }

    private void FlexGridOnMouseUp(object sender, MouseEventArgs eargs)
    {
        _bandClicked = false;
    }

    private void FlexGridOnBeforeSort(object sender, SortColEventArgs eargs)
    {
        if (_bandClicked)
            eargs.Cancel = true;
    }

    protected virtual void OnMouseClickCell(object sender, MouseEventArgs eargs)
    {
        C1FlexGrid flexGrid = sender as C1FlexGrid;
        if (flexGrid != null && eargs.Button == MouseButtons.Left)
        {
            // With no recorded press, because there was none yet or it hit a resize handle, the
            // click is ignored.
            if (!_lastMouseDownPoint.HasValue) return;

            HitTestInfo hit = flexGrid.HitTest(eargs.Location);
            // The click must be on a column header and at the same point recorded by MouseDown.
            if (hit.Type != HitTestTypeEnum.ColumnHeader || hit.Point != _lastMouseDownPoint) return;
            
            if (!IsBandRowCol(flexGrid, hit.Row, hit.Column)) return;
            
            IBand band = _extender.FindBand(hit.Row, hit.Column);
            // The collapse icon is checked before the sizing arrow, so one click toggles at most
            // one of them.
            if (band != null && band.CollapseTo != null && IsCollapsedImage(flexGrid, hit.Row, hit.Column, hit.Point))
            {
                _bandClicked = true;
                band.IsCollapsed = !band.IsCollapsed;
                return;
            }

            if (!_extender.BandHeadersShown && IsSizingArrowCell(hit.Row, hit.Column))
            {
                Rectangle r = GetSizingArrowRect(flexGrid.GetCellRect(hit.Row, hit.Column));
                if (!r.IsEmpty && r.Contains(eargs.Location))
                {
                    _bandClicked = true;
                    // An arrow on the offset row passes false to SetHeaderRowsVisible, and an
                    // arrow on any other row passes true.
                    _extender.SetHeaderRowsVisible(!(hit.Row == _extender.Layout.OffsetRow));
                }
            }
        }
    }

    /// <summary>
    /// Acts only while IsAttached is set, for the extender's grid and a band column. The provider
    /// is refreshed before its items are appended, so captions and the current band match this
    /// opening. A null ContextMenuStrip receives no items.
    /// </summary>
    protected virtual void OnColumnContextMenuOpening(object sender, ColumnContextMenuOpeningEventArgs eargs)
    {
        if (!IsAttached) return;

        C1FlexGrid flexGrid = sender as C1FlexGrid;

        if (flexGrid != null && flexGrid == _extender.FlexGrid && IsCol(flexGrid, eargs.Col))
        {
            _defaultContextMenu.OnColumnContextMenuOpening(eargs);
            eargs.ContextMenuStrip?.Items.AddRange(_defaultContextMenu.MenuItems);
        }
    }

    private void FlexGridOnBeforeDragColumn(object sender, DragRowColEventArgs eargs)
    {
        // BeforeDragColumn is routed to OnDragEnd, while DraggingColumn goes to OnDragStart.
        if (!IsFlexGrid(sender as C1FlexGrid)) return;

        _dragDropHelper.OnDragEnd(eargs);
    }
    private void FlexGridOnDraggingColumn(object sender, DragRowColEventArgs eargs)
    {
        if (!IsFlexGrid(sender as C1FlexGrid)) return;

        _dragDropHelper.OnDragStart(eargs);
    }

    private void FlexGridOnLostFocus(object sender, EventArgs eargs)
    {
        // Losing focus in the middle of a drag clears the handler's drag state so it does not
        // carry into the next drag.
        if (_dragDropHelper.IsDragging)
        {
            _dragDropHelper.ResetDrag();
        }
    }

    private void FlexGridOnKeyDown(object sender, KeyEventArgs eargs)
    {
    }

    private bool _isAttached;

    public bool IsAttached { get { return _isAttached; } set { _isAttached = value; } }

    /// <summary>
    /// Null grids are ignored. Calling Attach twice subscribes every handler twice, since += on an
    /// event does not check for duplicates.
    /// </summary>
    public void Attach(C1FlexGrid flexGrid)
    {
        if (flexGrid != null)
        {
            flexGrid.OwnerDrawCell += OnOwnerDrawCell;
            flexGrid.ColumnContextMenuOpening += OnColumnContextMenuOpening;
            flexGrid.MouseDown += OnMouseDownCell;
            flexGrid.MouseUp += FlexGridOnMouseUp;
            flexGrid.MouseClick += OnMouseClickCell;
            flexGrid.BeforeDragColumn += FlexGridOnBeforeDragColumn;
            flexGrid.DraggingColumn += FlexGridOnDraggingColumn;
            flexGrid.LostFocus += FlexGridOnLostFocus;
            flexGrid.KeyDown += FlexGridOnKeyDown;
            flexGrid.BeforeSort += FlexGridOnBeforeSort;
        }
    }

    public void Detach(C1FlexGrid flexGrid)
    {
        if (flexGrid != null)
        {
            flexGrid.OwnerDrawCell -= OnOwnerDrawCell;
            flexGrid.ColumnContextMenuOpening -= OnColumnContextMenuOpening;
            flexGrid.MouseDown -= OnMouseDownCell;
            flexGrid.MouseUp -= FlexGridOnMouseUp;
            flexGrid.MouseClick -= OnMouseClickCell;
            flexGrid.BeforeDragColumn -= FlexGridOnBeforeDragColumn;
            flexGrid.DraggingColumn -= FlexGridOnDraggingColumn;
            flexGrid.LostFocus -= FlexGridOnLostFocus;
            flexGrid.KeyDown -= FlexGridOnKeyDown;
            flexGrid.BeforeSort -= FlexGridOnBeforeSort;
        }
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detaches from whatever grid the extender holds at this moment, then releases the
            // icon cache and the menu provider.
            Detach(_extender.FlexGrid);

            _resources.Dispose();
            ((IDisposable)_defaultContextMenu).Dispose();
        }
    }
    #endregion

    #region Fields

    private readonly IBandedGrid _extender;
    private readonly IContextMenuProvider _defaultContextMenu;
    private readonly IconCache _resources;
    /// <summary>
    /// Null when no press has been recorded or the last press hit a resize handle.
    /// </summary>
    private Point? _lastMouseDownPoint;
    private readonly IDragBandHandler _dragDropHelper;

    #endregion
}
