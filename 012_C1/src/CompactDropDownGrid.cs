using C1.Win.FlexGrid;
using System.Windows.Forms;

/// <summary>
/// Represents an input control that displays a list of items.
/// </summary>
internal class CompactDropDownGrid : DropDownGridBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CompactDropDownGrid"/> class.
    /// </summary>
    /// <param name="owner">The owner control.</param>
    public CompactDropDownGrid(IMultiColumnComboControl owner)
        : base(owner)
    {
        // Repeats the base constructor's settings; the dragging, pinning, border and hover
        // settings made there stay in effect.
        AllowEditing = false;
        AllowAddNew = false;
        AllowDelete = false;

        ScrollOptions = C1.Win.FlexGrid.ScrollFlags.AlwaysVisible;
        SelectionMode = SelectionModeEnum.Row;

        Styles.Focus.MergeWith(Styles.Highlight);

        Cols.Count = 1;
        Cols[0].Visible = false;
        Rows.Count = 1;
        Rows[0].Visible = false;
    }
}
