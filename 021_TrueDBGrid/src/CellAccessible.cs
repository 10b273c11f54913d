/*
 * Exposes one grid cell to accessibility clients; a negative column index stands for the row's
 * header cell rather than a data column. Each property reads live state from the owning row's view
 * and grid, so results follow the current layout, current cell and data. Navigation maps a
 * direction to a neighbouring row or column index and asks the view's accessible object for that
 * cell. Select and DoDefaultAction drive the view by committing the current cell and moving to
 * this one, and the default action then starts an edit.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

internal class CellAccessible : AccessibleObject
{
    internal RowAccessible Owner;
    internal int RowIndex;
    internal int ColumnIndex;

    internal CellAccessible(RowAccessible source, int row, int column)
    {
        Owner = source;
        this.RowIndex = row;
        this.ColumnIndex = column;
    }

    internal C1TrueDBGrid Grid
    {
        get
        {
            return Owner.Grid;
        }
    }

    internal View GridView
    {
        get
        {
            return Owner.View;
        }
    }

    public override AccessibleObject Parent
    {
        get
        {
            return Owner;
        }
    }

    public override AccessibleRole Role
    {
        get
        {
            if (ColumnIndex < 0)
            {
                return AccessibleRole.RowHeader;
            }
            
            return AccessibleRole.Cell;
        }
    }

    public override AccessibleStates State
    {
        get
        {
            if (ColumnIndex < 0)
            {
                return AccessibleStates.Selectable;
            }

            AccessibleStates states = AccessibleStates.Default;
            // A hidden column reports only Invisible, without Selectable or Focusable.
            if (!GridView.DisplayColumns[ColumnIndex].Visible)
            {
                
                return states |= AccessibleStates.Invisible;
            }

            states |= AccessibleStates.Selectable | AccessibleStates.Focusable;
            // Selected is reported only when the grid is active, this view is the active view, and
            // this cell is the view's current row and column.
            if (GridView.IsGridActive && (Grid.ViewManager.ActiveView == GridView && RowIndex == GridView.CurrentRow && ColumnIndex == GridView.CurrentColumn))
            	states |= AccessibleStates.Selected;

            return states;
        }
    }

    public override Rectangle Bounds
    {
        get
        {
            Rectangle focusedRect = Rectangle.Empty;
            if (ColumnIndex < 0)
            {
                focusedRect = GridView.GetFooterRect(RowIndex);
            }
            else
            {
                focusedRect = GridView.GetCellRect(RowIndex, ColumnIndex);
            }

            // Accessible bounds are in screen coordinates, so the client rectangle from the view
            // is converted.
            return Grid.RectangleToScreen(focusedRect);
        }
    }

    public override string Name
    {
        get
        {
            if (ColumnIndex < 0)
            {
                return string.Format("Row{0}", RowIndex);
            }

            // For a column named Price and row 3 this gives "Price Row3".
            return GridView.DisplayColumns[ColumnIndex].Name + string.Format(" Row{0}", RowIndex);
        }
    }

    public override string Value
    {
        get
        {
            if (ColumnIndex < 0)
            {
                return "Row" + RowIndex.ToString();
            }

            C1DisplayColumn c = GridView.DisplayColumns[ColumnIndex];
            return GridView.GetData(RowIndex, c, -1).ToString();
        }
    }

    public override string DefaultAction
    {
        get
        {
            if (ColumnIndex < 0)
            {
                // A row index of -1, or a view that disallows row selection, offers no default
                // action.
                if (this.RowIndex == -1 || !GridView.AllowRowSelection)
                {
                    return null;
                }

                return "Press to select row";
            }
            
            return "Edit";
        }
    }

    public override void DoDefaultAction()
    {
        if (this.ColumnIndex < 0)
        {
            if (!GridView.AllowRowSelection)
            {
                return;
            }

            this.Owner.Select(AccessibleSelection.TakeSelection);
            return;
        }
        
        // The pending edit is committed before moving; editing then starts at the new current cell
        // with no initial character.
        GridView.UpdateCell();
        GridView.NavigateXY(this.RowIndex, this.ColumnIndex);
        GridView.BeginEdit('\0', false, true);
    }

    protected AccessibleNavigation TranslateNavigation(AccessibleNavigation navdir)
    {
        // In Form and Inverted views directions are rotated a quarter turn: Down and Next become
        // Right, Up and Previous become Left, Left becomes Up and Right becomes Down.
        if (Grid.DataView == DataViewEnum.Form || Grid.DataView == DataViewEnum.Inverted)
        {
            switch (navdir)
            {
                case AccessibleNavigation.Down:
                case AccessibleNavigation.Next:
                    navdir = AccessibleNavigation.Right;
                    break;

                case AccessibleNavigation.Up:
                case AccessibleNavigation.Previous:
                    navdir = AccessibleNavigation.Left;
                    break;

                case AccessibleNavigation.Left:
                    navdir = AccessibleNavigation.Up;
                    break;

                case AccessibleNavigation.Right:
                    navdir = AccessibleNavigation.Down;
                    break;
            }
        }

        return navdir;
    }

    public override AccessibleObject Navigate(AccessibleNavigation navdir)
    {
        // This test uses the untranslated direction, so in Form view a raw Right is rejected before
        // translation can map it to Down.
        if (Grid.DataView == DataViewEnum.Form && (navdir == AccessibleNavigation.Left ||
            navdir == AccessibleNavigation.Right))
            return null;

        navdir = TranslateNavigation(navdir);

        int row = this.RowIndex;
        int col = this.ColumnIndex;

        switch (navdir)
        {
            case AccessibleNavigation.Down:
                row++;
                // Moving down is adjusted to a visible row position, while Up below only
                // decrements without that check.
                row = GridView.GetVisibleRowPos(row);
                return Owner.ViewAccessible.GetCellAccessible(row, col);

            case AccessibleNavigation.Up:
                row--;
                return Owner.ViewAccessible.GetCellAccessible(row, col);

            case AccessibleNavigation.Left:
            case AccessibleNavigation.Previous:
                // The header at -1 is the leftmost cell, so there is nothing further left.
                if (col == -1)
                {
                    return null;
                }

                // The column is first mapped through the alternating position; if that gives 0,
                // the decrement yields -1 and the row header cell is requested.
                col = GridView.GetAlternatingPosition(col);
                col--;
                return Owner.ViewAccessible.GetCellAccessible(row, col);

            case AccessibleNavigation.Right:
            case AccessibleNavigation.Next:
                col++;
                col = GridView.GetVisibleColumnPos(col);

                // A result of -1 lands on the row header cell instead of a data column.
                if (col == -1)
                {
                    return Owner.ViewAccessible.GetCellAccessible(row, -1);
                }

                return Owner.ViewAccessible.GetCellAccessible(row, col);

            case AccessibleNavigation.LastChild:
            default:
                return null;
        }
    }

    public override void Select(AccessibleSelection flags)
    {
        // Header cells hand selection to the owning row, so selecting a header selects its row.
        if (this.ColumnIndex < 0)
        {
            Owner.Select(flags);
            return;
        }
        
        // RemoveSelection only commits the current cell; nothing is removed from the grid's
        // selection here.
        if ((flags & AccessibleSelection.RemoveSelection) != 0)
        {
            GridView.UpdateCell();
        }
        
        if ((flags & AccessibleSelection.AddSelection) != 0 || (flags & AccessibleSelection.ExtendSelection) != 0)
        {
            // Splits are fixed before the cell is added to the grid's selection, and the add
            // result is then passed to ResizeSplits.
            GridView.FixSplit(false);
            bool okay = Grid.Selected.Add(GridView, this.RowIndex, this.ColumnIndex);
            GridView.ResizeSplits(okay, false, true);
        }
        
        if ((flags & AccessibleSelection.TakeSelection) != 0 || (flags & AccessibleSelection.TakeFocus) != 0)
        {
            GridView.UpdateCell();
            GridView.NavigateXY(this.RowIndex, this.ColumnIndex);
        }

        // Only TakeFocus also tries to make this view the grid's active view; TakeSelection moves
        // the current cell without it.
        if ((flags & AccessibleSelection.TakeFocus) != 0)
        {
            Grid.ViewManager.TrySetActiveView(GridView);
        }
        else
        {
            return;
        }
    }
}
