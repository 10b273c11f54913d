/*
 * Tracks a column drag on the banded grid and, when the grid reports the drop, moves the dragged
 * band within or between band collections, or moves a plain grid column. On the first call of a
 * drag, OnDragStart captures the source band's layout node and the current cursor, and on every
 * call it records the band cell under the mouse. OnDragEnd clears that state, then works out the
 * source collection, destination collection and insert position. It applies the move between
 * BeginUpdate and EndUpdate and cancels the grid's own column move. IsDragging holds only while a
 * source node is kept and the current cursor is the one captured at start.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid;

#nullable enable annotations
#nullable disable warnings
internal class ColumnDragHandler : IDragBandHandler
{
    public ColumnDragHandler(IBandedGrid extender)
    {
        _extender = extender;
    }

    /// <summary>
    /// Hit-tests the extender's grid at the screen mouse position converted to client coordinates.
    /// The method is virtual.
    /// </summary>
    protected virtual HitTestInfo CollectionHelpers()
    {
        var extender = _extender.FlexGrid;
        return extender.HitTest(extender.PointToClient(Cursor.Position));
    }

    private void ClearDragDestinationPoint()
    {
        if (_dragDestinationPoint.HasValue)
        {
            InvalidateCell();
            _dragDestinationPoint = null;
        }
    }

    private void ClearBandRect()
    {
        if (_bandRect != null)
        {
            InvalidateBandRect();
            _bandRect = null;
        }
    }

    private void InvalidateCell()
    {
    }

    private void InvalidateBandRect()
    {
    }

    #region IDragBandHandler

    public bool IsDragging
    {
        // Both conditions must hold: once the cursor changes from the one captured at drag start,
        // this reports false even though a source node is still kept.
        get { return _bandRect != null && _dragCursor == Cursor.Current; }
    }

    public void ResetDrag()
    {
        _dragCursor = null;
        ClearBandRect();
        ClearDragDestinationPoint();
    }

    public bool CanMoveBand(IBand band)
    {
        if (_dragDestinationPoint != null)
        {
            // The destination is stored with X as the column and Y as the row. A band at Column 2,
            // ColSpan 3, Row 0, RowSpan 1 accepts X 2 to 4 with Y 0 only. With no recorded
            // destination, or no layout node for the band, the answer is false.
            Point dragDestinationPoint = _dragDestinationPoint.GetValueOrDefault();
            IBandNode bandInfo = _extender.Layout.FindInfo(band);
            // The band's column extent is read from ColSpan and its row extent from RowSpan, so
            // the destination cell must fall inside that rectangle.
            if (bandInfo != null &&  
                dragDestinationPoint.X >= bandInfo.Column &&
                dragDestinationPoint.X < bandInfo.Column + bandInfo.ColSpan &&
                dragDestinationPoint.Y >= bandInfo.Row &&
                dragDestinationPoint.Y < bandInfo.Row + bandInfo.RowSpan
                )
                return true;
        }
        return false;
    }

    public bool IsCellInDragSpan(int row, int col)
    {
        IBandNode bandRect = _bandRect;
        // Here the row extent comes from TotalRowSpan and the column extent from ColSpan, unlike
        // CanMoveBand.
        return bandRect != null && 
                row >= bandRect.Row && row < bandRect.Row + bandRect.TotalRowSpan &&
                col >= bandRect.Column && col < bandRect.Column + bandRect.ColSpan;
    }

    public void OnDragStart(DragRowColEventArgs argsForColumn)
    {
        // The source band is looked up in row 0, and only on the first call of a drag. Later calls
        // keep that node until ResetDrag.
        if (_bandRect == null)
        {
            IBand band = _extender.FindBand(0, argsForColumn.Col);

            _dragCursor = Cursor.Current;
            _bandRect = band == null ? null : _extender.Layout.FindInfo(band);
        }

        InvalidateBandRect();
        InvalidateCell();

        HitTestInfo hitTest = CollectionHelpers();
        IBand bandDest = _extender.FindBand(hitTest.Row, hitTest.Column);
        // The destination is updated only when a band lies under the mouse, so passing over a
        // non-band cell keeps the previous destination.
        if (bandDest != null)
        {
            _dragDestinationPoint = new Point(hitTest.Column, hitTest.Row);
            InvalidateCell();
        }
    }

    public void OnDragEnd(DragRowColEventArgs argsForColumn)
    {
        // State is cleared before any early return, so every drop leaves the handler idle.
        ResetDrag();

        C1FlexGrid flexGrid = _extender.FlexGrid;
        if (argsForColumn.Row < 0 || argsForColumn.Row >= flexGrid.Rows.Fixed) return; // after drag row
        
        IBand fromBand = _extender.FindBand(argsForColumn.Row, argsForColumn.Col);
        IBandCollection srcBands = null;

        // A column with no band is wrapped in a temporary Band so the same code path can move it.
        // srcBands stays null for it, so nothing is removed later.
        if (fromBand == null) {
            // check if drag column from cells area
            fromBand = new Band(flexGrid.Cols[argsForColumn.Col]); // temp band for binding operations
        } else {
            // move source band
            IBand parentBand = _extender.GetParentBand(fromBand);
            if (parentBand != null)
            {
                if (parentBand.Children.Count < 2)
                {
                    // runt prevention
                    argsForColumn.Cancel = true;
                    return;
                }

                srcBands = parentBand.Children;
            }
            else if (_extender.Bands.Contains(fromBand))
            {
                srcBands = _extender.Bands;
            }
        }

        // destination band
        var hit = CollectionHelpers();
        IBand toBand = _extender.FindBand(hit.Row, hit.Column);
        if (ReferenceEquals(fromBand, toBand))
        {
            argsForColumn.Cancel = true; // draging parent band in singe child band - there is no destination band
            return;
        }

        int toPos = -1;
        IBandCollection dstBands = null;
        if (toBand == null)
        {
            if (srcBands == null) return; // there is not srcBands
            // Whether a drop outside any band targets the top-level list depends on
            // BandsColumnsRelation. With BandsButBandCorrespondsColumn, it does so only when the
            // grid has band headers.
            bool moveToBands = _extender.BandsColumnsRelation == BandsColumnsRelation.Bands ||
                (_extender.BandsColumnsRelation == BandsColumnsRelation.BandsButBandCorrespondsColumn && _extender.HasBandHeaders);
            if (fromBand.Children.Count > 0 || moveToBands)
            {
                dstBands = _extender.Bands;
                // Moving bands to the top level puts the band first when the drop lands left of
                // the bands, otherwise last.
                toPos = hit.Point.X < flexGrid.GetCellRect(0, _extender.Layout.OffsetColumn - 1).Right ? 0 : _extender.Bands.Count;
            }
            else if (fromBand.Children.Count == 0)
            {
                // A leaf band that does not go to the top level keeps dstBands null and takes the
                // grid's drop position, so it ends as a plain column move.
                toPos = argsForColumn.Position;
            }
        }
        else
        {
            // A rightward drag adds one to the drop position before comparing it with the hit
            // column. Col 2 dropped at Position 5 gives 6, while Position 1 stays 1.
            int argsColPos = argsForColumn.Position > argsForColumn.Col ? argsForColumn.Position + 1 : argsForColumn.Position;
            if (toBand.Children.Count == 0)
            {
                IBand parentBand = _extender.GetParentBand(toBand);
                if (parentBand != null)
                {
                    dstBands = parentBand.Children;
                    // When the adjusted position equals the hit column, the band goes before the
                    // target sibling. Otherwise it is appended to the parent's children.
                    toPos = (argsColPos == hit.Column ? dstBands.IndexOf(toBand) : dstBands.Count);
                }
                else
                {
                    toPos = _extender.Bands.IndexOf(toBand);
                    if (toPos >= 0)
                    {
                        // For a top-level target, the insert index moves one past or one before
                        // the target according to the drag direction, clamped to 0 through Count.
                        if (argsColPos > hit.Column)
                        {
                            toPos = Math.Min(_extender.Bands.Count, toPos + 1);
                        }
                        else if (argsColPos < hit.Column)
                        {
                            toPos = Math.Max(0, toPos - 1);
                        }
                        dstBands = _extender.Bands;
                    }
                }
            }
            else
            {
                if (argsColPos == hit.Column)
                {
                    dstBands = toBand.Children;
                    IRowGroup bandInfo = (IRowGroup)_extender.Layout.FindInfo(toBand);
                    // Picks the last child whose start column is at or left of the hit column.
                    for (int i = 0; i < bandInfo.Children.Count; i++)
                    {
                        if (bandInfo.Children[i].Column > hit.Column) break;
                        toPos = i;
                    }
                }
                else if (_extender.GetParentBand(toBand) == null)
                {
                    toPos = _extender.Bands.IndexOf(toBand);
                    if (toPos >= 0)
                    {
                        if (argsColPos > hit.Column)
                        {
                            toPos = Math.Min(_extender.Bands.Count, toPos + 1);
                        }
                        else if (argsColPos < hit.Column)
                        {
                            toPos = Math.Max(0, toPos - 1);
                        }
                        dstBands = _extender.Bands;
                    }
                }
                else
                {
                    // A nested parent band hit away from the drop position receives the dragged
                    // band at the end of its children.
                    dstBands = toBand.Children;
                    toPos = dstBands.Count;
                }
            }
        }

        // change bands
        _extender.BeginUpdate();
        if (ReferenceEquals(srcBands, dstBands))
        { // take away self for correct band index (helpful for band list only)
            // For example, when moving from index 1 to position 3 in the same list, the removal
            // shifts the slot, so the band is inserted at index 2.
            int currPos = srcBands.IndexOf(fromBand);
            if (toPos > currPos) toPos--;
        }
        srcBands?.Remove(fromBand);
        if (dstBands == null)
        {
            if (toPos >= 0)
            {
                // With no destination collection, the grid column itself moves to toPos. A toPos
                // of -1 leaves the grid unchanged.
                flexGrid.Cols.Move(argsForColumn.Col, toPos);
            }
        }
        else
        {
            dstBands.Insert(toPos, fromBand);
        }

        _extender.EndUpdate();
        // Every path reaching this point cancels the grid's own move; any band or column move has
        // already been made above.
        argsForColumn.Cancel = true;
    }

    #endregion

    #region Fields

    private readonly IBandedGrid _extender;
    /// <summary>
    /// Column and row of the last band cell found under the mouse during the drag.
    /// </summary>
    private Point? _dragDestinationPoint;
    private IBandNode _bandRect;
    private Cursor _dragCursor;

    #endregion
}
