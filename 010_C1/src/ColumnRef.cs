/*
 * Names one picker entry, which is a grid band, a column, or a column together with its band.
 * Visibility and naming are routed to whichever of the two is set.
 */
using C1.Win.FlexGrid;

/// <summary>
/// Does not override Equals, so dictionaries keyed by it compare instances.
/// </summary>
internal class ColumnRef
{
    private readonly IBand band;
    private readonly Column column;
    /// <summary>
    /// Copied at construction, so a later rename of the band or column does not show here.
    /// </summary>
    private readonly string caption;

    internal IBand Band => band;

    internal Column Column => column;

    private ColumnRef()
    {
    }

    internal ColumnRef(IBand band)
    {
        this.band = band;
        caption = band.Caption;
    }

    internal ColumnRef(Column column, string caption, IBand band)
    {
        this.column = column;
        this.caption = caption;
        this.band = band;
    }

    internal ColumnRef(Column column)
    {
        this.column = column;
        caption = column.Caption;
    }

    internal bool Visible
    {
        get
        {
            // When both are set, visibility follows the band, while Name below follows the column.
            if (Band == null)
            {
                return Column.Visible;
            }
            return Band.Visible;
        }
        set
        {
            if (Band != null)
            {
                Band.Visible = value;
                return;
            }
            Column.Visible = value;
        }
    }

    internal string Caption => caption;

    internal string Name
    {
        get
        {
            if (Column == null)
            {
                return Band.Name;
            }
            return Column.Name;
        }
    }
}
