/*
 * Exposes a column footer cell, or the whole footer row when the column is negative, using the
 * base cell's indices. It reports itself as a column header with default state only, offers no
 * default action and ignores selection requests. Navigation reuses the base rotation for Form and
 * Inverted views. Down leads nowhere, and Up jumps to the last visible data row in the same
 * column.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;

internal class ColumnFooterAccessible : CellAccessible
{
    internal ColumnFooterAccessible(RowAccessible rowAccessibleObject, int row, int column) : base(rowAccessibleObject, row, column)
    {
    }

    public override AccessibleRole Role
    {
        get
        {
            return AccessibleRole.ColumnHeader;
        }
    }

    public override AccessibleStates State
    {
        get
        {
            AccessibleStates states = AccessibleStates.Default;

            return states;
        }
    }

    public override Rectangle Bounds
    {
        get
        {
            Rectangle focusedRect;
            if (ColumnIndex < 0)
            {
                focusedRect = GridView.GetFooterRect(RowIndex);
            }
            else
            {
                // Each column has one footer rectangle, so the row index is not used for data
                // columns.
                focusedRect = GridView.GetColumnFooterRect(ColumnIndex);
            }
            
            return Grid.RectangleToScreen(focusedRect);
        }
    }

    public override string Name
    {
        get
        {
            if (ColumnIndex < 0)
            {
                return "Footer Row";
            }

            // For a column named Price this gives "Price[Column Footer]", which Value also
            // returns.
            return GridView.DisplayColumns[ColumnIndex].Name + "[Column Footer]";
        }
    }

    public override string Value
    {
        get
        {
            return Name;
        }
    }

    public override string DefaultAction
    {
        get
        {
            return null;
        }
    }

    public override void DoDefaultAction()
    {
    }

    /// <summary>
    /// The early check runs before translation, so in Form view a raw Left or Right yields null.
    /// </summary>
    public override AccessibleObject Navigate(AccessibleNavigation navdir)
    {
        if (Grid.DataView == DataViewEnum.Form &&
            (navdir == AccessibleNavigation.Left || navdir == AccessibleNavigation.Right))
        {
            return null;
        }

        navdir = TranslateNavigation(navdir);

        int sRow = this.RowIndex;
        int sCol = this.ColumnIndex;

        switch (navdir)
        {
            case AccessibleNavigation.Down:
                // Nothing lies below the footer, so Down returns null.
                return null;

            case AccessibleNavigation.Up:
                // With RowCount 10 the search starts from index 9 through
                // GetPreviousVisibleRowPos, not from this footer's own row index.
                sRow = GridView.GetPreviousVisibleRowPos(GridView.RowCount - 1);
                return Owner.ViewAccessible.GetCellAccessible(sRow, sCol);

            case AccessibleNavigation.Left:
            case AccessibleNavigation.Previous:
                if (sCol == -1)
                {
                    return null;
                }

                // Left and Right keep the footer's row index and change only the column, as the
                // base cell does.
                sCol = GridView.GetAlternatingPosition(sCol);
                sCol--;
                return Owner.ViewAccessible.GetCellAccessible(sRow, sCol);

            case AccessibleNavigation.Right:
            case AccessibleNavigation.Next:
                sCol++;
                sCol = GridView.GetVisibleColumnPos(sCol);

                if (sCol == -1)
                {
                    return Owner.ViewAccessible.GetCellAccessible(sRow, -1);
                }

                return Owner.ViewAccessible.GetCellAccessible(sRow, sCol);

            case AccessibleNavigation.LastChild:
            default:
                return null;
        }
    }

    public override void Select(AccessibleSelection flags)
    {
    }
}
