/*
 * Holds one column's saved layout settings. The numeric codes use -1 to mean "not set", so the Has
 * properties can tell a stored value from none. Reset returns every field it touches to those
 * unset defaults. The read-only properties turn the codes into a visibility flag and a grid
 * alignment.
 */
using C1.Win.TrueDBGrid;

internal class ColumnLayoutState
{
    internal bool IsLocked;
    internal bool IsModified = false;
    /// <summary>
    /// Alignment codes 0 to 4 map through Alignment to General, Near, Center, Far and Justify; -1
    /// means no alignment is stored.
    /// </summary>
    internal int AlignmentCode = -1;
    internal int Position = -1;
    /// <summary>
    /// Visibility code: -1 means unset and 1 means visible; any other value reads as hidden.
    /// </summary>
    internal int VisibilityCode = -1;
    internal string Caption = string.Empty;
    internal string Footer = string.Empty;
    internal string HeaderText = string.Empty;
    internal bool IsMerged;
    internal AlignHorzEnum HorizontalAlign;
    internal int SortIndex = -1;
    internal bool AllowSort;
    internal bool AllowResize;

    /// <summary>
    /// Clears all settings to their unset defaults, sets HorizontalAlign back to General and turns
    /// AllowSort on.
    /// </summary>
    public void Reset()
    {
        IsLocked = false;
        IsModified = false;
        AlignmentCode = -1;
        Position = -1;
        VisibilityCode = -1;
        Caption = string.Empty;
        Footer = string.Empty;
        HeaderText = string.Empty;
        IsMerged = false;
        HorizontalAlign = AlignHorzEnum.General;
        SortIndex = -1;
        AllowSort = true;
    }

    public bool HasVisibility
    {
        get
        {
            return !(VisibilityCode == -1);
        }
    }

    public bool Visible
    {
        get
        {
            return VisibilityCode == 1;
        }
    }

    public bool HasAlignment
    {
        get
        {
            return !(AlignmentCode == -1);
        }
    }

    public AlignHorzEnum Alignment
    {
        get
        {
            // Codes outside 0 to 4, including the unset -1, fall back to Near, so callers should
            // check HasAlignment first.
            AlignHorzEnum alignment = AlignHorzEnum.Near;
            switch (AlignmentCode)
            {
                case 0:
                    alignment = AlignHorzEnum.General;
                    break;
                case 1:
                    alignment = AlignHorzEnum.Near;
                    break;
                case 2:
                    alignment = AlignHorzEnum.Center;
                    break;
                case 3:
                    alignment = AlignHorzEnum.Far;
                    break;
                case 4:
                    alignment = AlignHorzEnum.Justify;
                    break;
            }
            return alignment;
        }
    }

    public bool IsLockedValue
    {
        get
        {
            return IsLocked;
        }
    }

    public bool HasPosition
    {
        get
        {
            return !(Position == -1);
        }
    }

    public int PositionValue
    {
        get
        {
            return Position;
        }
    }
}
