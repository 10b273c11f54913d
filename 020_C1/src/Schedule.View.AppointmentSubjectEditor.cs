/*
 * Provides the single-line in-place editor for an appointment's subject, which the subject panel
 * creates over itself. On losing focus, changed text is written to the appointment, the panel's
 * editing mode ends and the panel gets the focus-loss event. Enter moves focus to the panel's
 * parent, which commits the text through that same path; Escape first restores the stored subject.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;

internal class AppointmentSubjectEditor : TextBoxElement
{
    private AppointmentSubjectPanel _appointmentItem;

    private Appointment _appointment;

    internal AppointmentSubjectEditor(AppointmentSubjectPanel item)
    {
        TextBox.Multiline = false;
        // At most 255 characters can be typed into the subject.
        TextBox.MaxLength = 255;
        TextBox.KeyDown += new KeyEventHandler(InnerTextBoxKeyDown);
        Style = item.Style.Hot;

        _appointmentItem = item;
        _appointment = _appointmentItem.Appointment;

        Text = _appointment.Subject;
        Focusable = true;
        ShowFocusRectangle = false;

        // Mark item as capture item
        SetFlags(ElementFlags.Captured, true);
    }

    private void InnerTextBoxKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            _appointmentItem.Parent.Focus();

        }
        else if (e.KeyCode == Keys.Escape)
        {
            // As esc is consumed by .net TextBox. We have to put the restoring code here:
            Text = _appointment.Subject;
            // Moving focus away triggers OnLostFocus, which now finds the text equal to the
            // subject and leaves it unchanged.
            _appointmentItem.Parent.Focus();
        }
    }

    public override void OnLostFocus(EventArgs e)
    {
        // The subject is assigned only when the text differs, so an unchanged edit does not touch
        // the appointment.
        if (!Text.Equals(_appointment.Subject))
            _appointment.Subject = Text;
        _appointmentItem.EndEditing();
        _appointmentItem.OnLostFocus(e);
    }

    public override void OnGotFocus(EventArgs e)
    {
        TextBox.Focus();
        // The caret is placed at the start with no text selected.
        TextBox.Select(0, 0);
    }
}
