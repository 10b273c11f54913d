/*
 * Check box element that remembers its owning tree row, so that handlers can reach the row.
 */
using C1.Framework;

internal class PickerCheckBox : CheckBoxButtonElement
{
    private readonly TreeRow row;

    internal TreeRow Row => row;

    public PickerCheckBox(TreeRow row)
    {
        this.row = row;
    }
}
