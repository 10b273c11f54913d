/*
 * Acts as a small focusable grip on an appointment element. It passes click, double-click, key and
 * mouse events straight to that appointment element, so using the grip behaves like using the
 * appointment itself. When it loses focus, it deselects the appointment, unless the view has also
 * lost focus or the right button is held.
 */
using System;
using System.Windows.Forms;
using C1.Framework;

internal class AppointmentDragHandle : TextElement
{
    private AppointmentElement _item;

    internal AppointmentDragHandle(AppointmentElement item)
    {
        _item = item;
        Style = new Style();
        // The move cursor is set only when the owning view allows dragging; otherwise the new
        // style keeps its default cursor.
        if (_item.OwnerView.View.CanDrag)
            Style.Cursor = System.Windows.Forms.Cursors.SizeAll;
        Text = " ";
        Width = 8;
        ShowFocusRectangle = false;
        Focusable = true;
        HitTestable = true;
    }

    public override void OnLostFocus(EventArgs e)
    {
        var scheduleView = _item.OwnerView;
        // Deselection is skipped when the view itself is not focused or the right mouse button is
        // down, so a right-button press keeps the appointment selected.
        if (scheduleView != null && scheduleView.Focused && (Control.MouseButtons != MouseButtons.Right))
        {
            scheduleView.SelectItem(_item, false);
        }
    }

    public override void OnClick(EventArgs e)
    {
        _item.OnClick(e);
    }

    public override void OnDoubleClick(EventArgs e)
    {
        _item.OnDoubleClick(e);
    }

    public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
    {
        _item.OnKeyDown(e);
    }

    public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        _item.OnMouseDown(e);
    }

    public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
        _item.OnMouseMove(e);
    }

    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        _item.OnMouseUp(e);
    }

    public override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
    {
        _item.OnKeyPress(e);
    }
}
