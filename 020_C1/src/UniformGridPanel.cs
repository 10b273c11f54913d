/*
 * Lays out a grid whose visible columns share the content width equally and whose rows share the
 * content height equally, with the last column and last row taking the remainder of the integer
 * division. Layout works only while the panel is dirty: it sets widths, then heights, then column
 * and row positions, and finally places each row's children in their column slots. A timer replays
 * the current mouse position to an element every 100 milliseconds, and a value element forces its
 * styles not to wrap and forwards clicks to its parent.
 */
using System.Windows.Forms;
using System.Drawing;
using C1.Framework;

/// <summary>
/// Enabled as soon as it is constructed; each tick builds a mouse-move event from the pointer's
/// current client position and held buttons, so the element keeps receiving moves even while the
/// mouse is still.
/// </summary>
internal class MouseMoveTimer : Timer
{
    private Element element;
    public MouseMoveTimer(Element element)
    {
        this.element = element;
        this.Interval = 100;
        this.Enabled = true;
    }
    protected override void OnTick(System.EventArgs e)
    {
        if (element.HostControl != null)
        {
            Point pt = element.HostControl.PointToClient(Control.MousePosition);
            MouseEventArgs me = new MouseEventArgs(System.Windows.Forms.Control.MouseButtons, 0, pt.X, pt.Y, 0);
            element.OnMouseMove(me);
        }
    }
}//class

internal class UniformGridPanel : GridPanel
{
    public UniformGridPanel(int Cols, int Rows)
        : base(Cols, Rows)
    {
    }

    /// <summary>
    /// Implement custom layout. Items and GridColumns are grid aligned so 
    /// this method positions children properly.
    /// </summary>
    public override void Layout(Graphics graphics)
    {
        if (IsDirty)
        {
            if (AutoSize)
            {
                SizeToParent();
            }

            //  Width
            UpdateWidths();

            //  Height
            UpdateHeights();

            //  Column Locations
            UpdateColumns();

            int rowCount = Rows.Count;
            for (int r = 0; r < rowCount; r++)
            {
                GridRow row = (GridRow)Rows[r];
                row.SpanHeight = -1;
                // row height.
                int h = row.Height;
                int colCount = row.Children.Count;
                for (int c = 0; c < colCount; c++)
                {
                    Element child = row.Children[c];
                    if (child != null)
                    {
                        GridColumn col = Columns[c];
                        // Child rectangles use y = 0, so bounds are relative to the row, while x
                        // and width come from the child's column.
                        child.SetBounds(graphics,
                            new Rectangle(col.Left, 0, col.Width,
                                h));
                    }
                }
                // Clearing the dirty flags makes later Layout calls do nothing until something
                // marks the panel dirty again.
                row.SetDirty(false);
            }
            SetDirty(false);
        }//if

    }//Layout()

    private void UpdateWidths()
    {
        foreach (GridRow row in this.Rows)
            row.Width = -1;

        System.Collections.Generic.List<Element> visibles = new System.Collections.Generic.List<Element>();
        foreach (Element col in Columns)
        {
            if (col.Visible)
            {                    
                visibles.Add(col);
            }
        }
        // With 100 pixels and 3 visible columns, each gets 33 and the last is then set to 100 - 66
        // = 34; hidden columns keep whatever width they had.
        if (visibles.Count > 0)
        {
            //  Columns get equal widths.
            int avgWidth = ContentBounds.Width / visibles.Count;
            foreach (Element col in visibles)
            {
                col.SetWidth(avgWidth);
            }
            //  widen last column to the end
            visibles[visibles.Count - 1].SetWidth(ContentBounds.Width - avgWidth * (visibles.Count - 1));
        }
    }

    private void UpdateHeights()
    {
        // Nothing to size when there are no rows.
        if (Rows.Count == 0)
            return;
        // Every row counts, visible or not; with 100 pixels and 3 rows, rows 0 and 1 get 33 and
        // row 2 gets 100 - 66 = 34.
        int rowHeight = ContentBounds.Height / Rows.Count;
        int last = Rows.Count - 1;

        for (int r = 0; r < last; r++)
        {
            Rows[r].SetHeight(rowHeight);
        }
        Rows[last].SetHeight(ContentBounds.Height - (rowHeight * last));
    }

    private void UpdateColumns()
    {
        //  Position
        Point p = Point.Empty;
        if (RightToLeft)
        {
            Rectangle Content_Rect = ContentBounds;
            p = new Point(Content_Rect.Width, 0);
        }

        // Setting left positions
        if (RightToLeft)
        {
            // In Right to Left mode we need columns from right to left
            foreach (GridColumn col in Columns)
            {
                // For invisible items.
                if (col.Visible)
                {
                    // Right-to-left placement starts at the content's right edge and steps left by
                    // each visible width before assigning, so the first column ends at that edge;
                    // hidden columns take the current point without moving it.
                    p.Offset(-col.Width, 0);
                }
                col.Location = p;
            }
        }
        else
        {
            foreach (GridColumn col in Columns)
            {
                // Left-to-right placement assigns before advancing, so the first column starts at
                // zero and hidden columns share the next column's position.
                col.Location = p;
                // For invisible items.
                if (col.Visible)
                {
                    p.Offset(col.Width, 0);
                }
            }
        }

        // Rows are stacked downward from the content origin, each offset by the height
        // UpdateHeights gave the previous row.
        p = ContentBounds.Location;

        int width;
        if (0 >= Columns.Count)
        {
            width = 0;
        }
        else
        {
            // Rows span to the right edge of the rightmost column, which is the first in
            // right-to-left mode and the last otherwise; with no columns rows get zero width.
            width = RightToLeft ? Columns[0].Bounds.Right : Columns.Last.Bounds.Right;
        }

        foreach (GridRow row in Rows)
        {
            row.Location = p;
            row.SetWidth(width);
            p.Offset(0, row.Height);
        }
    }

}//class

internal class NoWrapValueElement : ValueElement
{
    public NoWrapValueElement(C1.Framework.Style style, object value, C1.Framework.TextDirection textdirection) : base(style, value)
    {
        // when rotation is applied word wrapping is turned off.
        style.WordWrap = false;
        // The passed style and its Hot and Disabled variants are changed in place, so anything
        // else using those style objects also stops wrapping and trims by character.
        style.Trimming = StringTrimming.Character;
        style.TextDirection = textdirection; 

        if (style.Hot != null)
        {
            style.Hot.TextDirection = textdirection;
            style.Hot.WordWrap = false;
            style.Hot.Trimming = StringTrimming.Character;
        }
        if (style.Disabled != null)
        {
            style.Disabled.TextDirection = textdirection;
            style.Disabled.WordWrap = false;
            style.Disabled.Trimming = StringTrimming.Character;
        }
    }

    public override void OnClick(System.EventArgs e)
    {
        // Clicks are handed to the parent, so the containing element reacts as if clicked
        // directly; without a parent the click goes nowhere.
        if (this.Parent != null)
            Parent.OnClick(e);
    }
}//class
