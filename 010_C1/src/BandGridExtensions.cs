/*
 * Extension helpers that apply one band layout node to a C1FlexGrid. They write the band caption
 * into every cell the node spans, set its leaf columns' visibility, repaint its cell range, and
 * hide or restore columns when the band collapses or expands. Leaf columns come from GetLeafSpans,
 * which walks the node tree down to LeafCell nodes with a non-empty band name. Grid columns are
 * then looked up by that name, and names with no matching column are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using C1.Win.FlexGrid;

#nullable enable annotations
#nullable disable warnings
internal static class BandGridExtensions
{
    internal static void FillSpanText(this C1FlexGrid flexGrid, IBandNode bandInfo)
    {
        // Applies only when the node's top-left cell is fixed. Row 0, RowSpan 2, Column 3, ColSpan
        // 2 fills cells (0,3), (0,4), (1,3) and (1,4) with the caption.
        if (bandInfo != null && flexGrid != null &&
            flexGrid.IsCellFixed(bandInfo.Row, bandInfo.Column))
        { // header by band. It's fixed
            String text = bandInfo.Band.Caption;
            for (int rowIndex = bandInfo.Row + bandInfo.RowSpan, row = bandInfo.Row; row < rowIndex; row++)
            {
                for (int colIndex = bandInfo.Column + bandInfo.ColSpan, col = bandInfo.Column; col < colIndex; col++)
                {
                    flexGrid[row, col] = text;
                }
            }
        }
    }

    internal static void SetSpanColumnsVisible(this C1FlexGrid flexGrid, IBandNode bandInfo)
    {
        if (flexGrid != null)
        {
            ColumnCollection cols = flexGrid.Cols;
            // Columns are shown when the band and every band above it are visible, and hidden
            // otherwise.
            bool visible = bandInfo.IsVisible;
            // Every leaf column gets the same value, taken from the node's own IsVisible.
            var collection = bandInfo.GetLeafSpans();
            if (collection == null) return;
            CollectionExtensions.ForEach<IBandNode>(collection, colInfo =>
            {
                Column column = cols[colInfo.Band.Name];
                if (column != null)
                {
                    column.Visible = visible;
                }
            }); 
        }
    }

    internal static void InvalidateSpan(this C1FlexGrid flexGrid, IBandNode bandInfo)
    {
        if (flexGrid != null)
        {
            // Converts span sizes into inclusive last indices. For example, Row 1 with RowSpan 2
            // gives bottom 2.
            int bottom = bandInfo.Row + bandInfo.RowSpan - 1;
            // The column extent comes from ColSpan, as in FillSpanText.
            int right = bandInfo.Column + bandInfo.ColSpan - 1;
            CellRange cellBounds = flexGrid.GetCellRange(bandInfo.Row, bandInfo.Column, bottom, right);
            flexGrid.Invalidate(cellBounds);
        }
    }

    internal static void ToggleSpanCollapse(this C1FlexGrid flexGrid, IBandNode bandInfo)
    {
        // Acts only on a visible node whose band has a CollapseTo value. When collapsed, every
        // leaf column except the CollapseTo one is hidden. When expanded, each leaf column takes
        // its own band's Visible flag.
        if (flexGrid == null || bandInfo == null || !bandInfo.IsVisible) return;

        string colapseTo = bandInfo.Band.CollapseTo;
        if (colapseTo == null) return;

        IBand band = bandInfo.Band;
        var collection = bandInfo.GetLeafSpans();
        if (collection == null) return;
        bool isCollapsed = band.IsCollapsed;
        ColumnCollection cols = flexGrid.Cols;
        if (isCollapsed)
        {
            // An empty or unknown CollapseTo name falls back to the first leaf column that is
            // currently visible. If none is, colapseTo becomes null and every leaf column is
            // hidden.
            if (colapseTo.Length == 0 || !cols.Contains(colapseTo))
            {
                colapseTo = null;
                foreach (IBandNode info in collection)
                {
                    Column col = cols[info.Band.Name];
                    if (col != null && col.IsVisible)
                    {
                        colapseTo = col.Name;
                        break;
                    }
                }
            }

            var candidateCols = collection.Where(c => c.Band.Name != colapseTo);
            if (candidateCols == null) return;
            CollectionExtensions.ForEach<IBandNode>(candidateCols, c =>
            {
                Column col = cols[c.Band.Name];
                if (col != null)
                {
                    col.Visible = false;
                }
            });
        }
        else
        {
            CollectionExtensions.ForEach<IBandNode>(collection, c =>
            {
                Column col = cols[c.Band.Name];
                if (col != null)
                {
                    col.Visible = c.Band.Visible;
                }
            });
        }
    }

    // Returns band Columns
    internal static IEnumerable<IBandNode> GetLeafSpans(this IBandNode band)
    {
        // A LeafCell with a named band yields itself, and a ParentBand yields its children's
        // leaves in child order. Any other node, or a LeafCell whose band has an empty name,
        // yields an empty list.
        if (band == null) return null;
        if (!string.IsNullOrEmpty(band.Band.Name) && band is LeafCell)
        {
            return new IBandNode[] {band};
        }
        var list = new List<IBandNode>();
        if (band is ParentBand)
        {
            ParentBand groupInfo = (ParentBand) band;
            CollectionExtensions.ForEach<IBandNode>(groupInfo.Children, b =>
            {
                list.AddRange(b.GetLeafSpans());
            });
        }
        return list;
    }
}
