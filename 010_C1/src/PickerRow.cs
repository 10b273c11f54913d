/*
 * Tree row for the picker. It hands out PickerCheckBox elements, passes Enter and Space key-ups to
 * the expand button and the check box, and raises one FocusChange event on both gaining and losing
 * focus.
 */
using System;
using System.Windows.Forms;

using C1.Framework;

internal class PickerRow : TreeRow
{
    private event EventHandler FocusChanged;

    internal event EventHandler FocusChange
    {
        add
        {
            FocusChanged += value;
        }
        remove
        {
            FocusChanged -= value;
        }
    }
    protected override CheckBoxButtonElement GetCheckBoxElement()
    {
        return new PickerCheckBox(this);
    }

    public override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);
        // Runs after the base handling. Enter reaches the expand button as a Space key-up, and
        // Space is passed to the check box unchanged.
        switch (e.KeyCode)
        {
            case Keys.Enter:
                ExpandButton.OnKeyUp(new KeyEventArgs(Keys.Space));
                break;
            case Keys.Space:
                CheckBox.OnKeyUp(e);
                break;
        }
    }

    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        // The same event is raised for gain and for loss, so listeners read Focused to tell which
        // one happened.
        FocusChanged?.Invoke(this, EventArgs.Empty);
    }

    public override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        FocusChanged?.Invoke(this, EventArgs.Empty);
    }
}
