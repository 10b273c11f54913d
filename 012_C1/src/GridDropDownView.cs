using System.Windows.Forms;

/// <summary>
///  Represents the grid view control used by <see cref="C1.Win.Input.MultiColumnCombo.C1MultiColumnCombo" />.
/// </summary>
internal class GridDropDownView: DropDownGridBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GridDropDownView"/> class.
    /// </summary>
    /// <param name="view">The owner control.</param>
    public GridDropDownView(IMultiColumnComboControl view)
        : base(view)
    {
    }
}
