/*
 * Makes the handle for an appointment's left or right edge, with a horizontal-resize cursor. It
 * reuses all of the base drag logic and changes only how each tracked point is applied.
 */
using System.Drawing;

internal class AppointmentEdgeHandle : AppointmentHandleBase
{
    internal AppointmentEdgeHandle(AppointmentElement item, bool top)
        : base(item, top, System.Windows.Forms.Cursors.SizeWE)
    {
        Width = 3;
        Height = -1;
    }

    /// <summary>
    /// Unlike the base version, the end is resized at the exact point, with no 3-pixel downward
    /// shift.
    /// </summary>
    protected override void ApplyChange(Point pt)
    {
        if (isMove)
        {
            scheduleView.ResizeStart(owner.BoundAppointment, pt);
        }
        else
        {
            scheduleView.ResizeEnd(owner.BoundAppointment, pt);
        }
        scheduleView.RefreshAppointmentItems(owner.BoundAppointment);
    }
}
