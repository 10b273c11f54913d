/*
 * Turns mouse input on a thin handle into a resize of an appointment's start or end. A press is
 * recorded, and a later move of more than 5 pixels with a button held starts a drag through
 * BeginCapture. BeginPress can start one directly while the left button is down. While dragging,
 * each move inside the appointment's group calls ResizeStart or ResizeEnd on the owning view and
 * redraws the items. Mouse up, or a move with the left button released, ends the drag through
 * EndDrag, which raises a cancellable before-resize event and then commits or rolls back the
 * appointment's edit. Escape always rolls it back. ResetDrag clears the drag flags, the view
 * cursor and the auto-scroll timer shared by these paths.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;

internal class AppointmentHandleBase : TextElement, IDisposable
{
    /// <summary>
    /// True from the start of a drag until ResetDrag runs; OnMouseMove uses it to choose between
    /// tracking and checking the start threshold.
    /// </summary>
    protected bool isDragging;

    protected AppointmentElement owner;

    /// <summary>
    /// Point of the last mouse press, in this element's coordinates; the drag threshold is measured
    /// from here.
    /// </summary>
    private Point _lastEventArgsPoint;

    /// <summary>
    /// True for the top (start) handle, which resizes through ResizeStart; false resizes the end
    /// through ResizeEnd.
    /// </summary>
    protected bool isMove;

    /// <summary>
    /// Kept as a separate instance from normalStyle so IsActive can tell which one is current.
    /// </summary>
    private Style _hot;

    protected Style normalStyle = new Style();

    protected AppointmentPanelBase scheduleView;

    protected ScheduleView scrollView;

    /// <summary>
    /// Created only when none exists, and disposed and nulled by DisposeTimer, so at most one is
    /// held at a time.
    /// </summary>
    protected Timer autoScrollTimer;

    /// <summary>
    /// Cursor that BeginPress puts on the scroll view; it stays null when the view cannot drag.
    /// </summary>
    private Cursor _cursor;

    internal AppointmentHandleBase(AppointmentElement item, bool top)
        : this(item, top, System.Windows.Forms.Cursors.SizeNS)
    {
    }

    protected AppointmentHandleBase(AppointmentElement item, bool top, Cursor cursor)
    {
        Text = " ";
        isDragging = false;
        owner = item;
        scheduleView = item.OwnerView;
        scrollView = scheduleView.View;
        isMove = top;
        Style = normalStyle;
        _hot = new Style();
        // Both styles get a transparent background; the cursors are assigned below only when
        // dragging is allowed.
        normalStyle.BackColor = _hot.BackColor = Color.Transparent;
        Height = 2;

        if (scheduleView.View.CanDrag)
        {
            normalStyle.Cursor = _cursor = _hot.Cursor = cursor;
        }

        ShowFocusRectangle = false;
        Focusable = true;
        HitTestable = true;
    }

    internal bool IsActive
    {
        // True only while Style matches the hot style, as decided by Style.Equals.
        get { return Style.Equals(ActiveStyle); }
        set
        {
            if (value)
                Style = ActiveStyle;
            else
                Style = normalStyle;
        }
    }

    internal Style ActiveStyle
    {
        get { return _hot; }
    }

    public override void OnGotFocus(EventArgs e)
    {
        owner.OnGotFocus(e);
    }

    public override void OnClick(EventArgs e)
    {
        owner.OnClick(e);
    }

    public override void OnDoubleClick(EventArgs e)
    {
        owner.OnDoubleClick(e);
    }

    public override void OnLostFocus(EventArgs e)
    {
        // Besides the checks made by the drag grip, the selection is also kept when focus moved to
        // another element inside the same appointment.
        if (scheduleView.Focused && !scheduleView.HasFocusWithin(owner) && (System.Windows.Forms.Control.MouseButtons != System.Windows.Forms.MouseButtons.Right))
        {
            scheduleView.SelectItem(owner, false);
        }
    }

    public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
    {
        owner.OnKeyDown(e);
    }

    public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        // Only the press point is stored; the drag itself can start later, in OnMouseMove.
        _lastEventArgsPoint = new Point(e.X, e.Y);
    }

    public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
        if (isDragging)
        {
            // Moving with the left button no longer held ends the drag as if it were released, so
            // the edit is committed unless the event cancels it.
            if (e.Button != MouseButtons.Left)
            {
                EndDrag();
                return;
            }
            var pt = scheduleView.ToContentPoint(e.Location);
            // Points outside the appointment's group are ignored, so the appointment cannot be
            // resized into another group.
            if (scheduleView.IsInSameGroup(pt, owner))
            {
                AppointmentTracking(e);
                ApplyChange(pt);
                Focus();
            }
            return;
        }
        // Before a drag can start, the host control must be focused and some mouse button must be
        // down.
        if (HostControl == null || !HostControl.Focused || System.Windows.Forms.Control.MouseButtons == MouseButtons.None)
        {
            return;
        }
        // Example: a press at (10,10) and a move to (13,12) gives 3+2=5, so no drag starts; a move
        // to (13,13) gives 6 and starts capture.
        if ((Math.Abs(e.X - _lastEventArgsPoint.X) + Math.Abs(e.Y - _lastEventArgsPoint.Y)) <= 5)
        {
            return;
        }
        BeginCapture();
    }

    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        if (!isDragging)
        {
            return;
        }
        var pt = scheduleView.ToContentPoint(e.Location);
        if (scheduleView.IsInSameGroup(pt, owner))
        {
            ApplyChange(pt);
        }

        EndDrag();

    }

    public override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
    {
        // Character 27 is Escape; it calls CancelDrag, which rolls back the appointment's edit and
        // ends editing in the view.
        if (e.KeyChar == (char)27)
        {
            CancelDrag();
        }
    }

    private void AppointmentTracking(System.Windows.Forms.MouseEventArgs e)
    {
        var contentBounds = scrollView.ScrollableRectangle;
        // Outside the scrollable area the cursor becomes No. The exception is an all-day
        // appointment in a DayView with the all-day area shown, which keeps the resize cursor
        // while over its own group.
        if ((e.X > contentBounds.Right) || (e.X < contentBounds.X) || (e.Y > contentBounds.Bottom)
            || (e.Y < contentBounds.Y))
        {
            if ((scheduleView is DayView) && owner.IsAllDay && scheduleView.Schedule.ShowAllDayArea)
            {
                var pt = scheduleView.ToContentPoint(e.Location);
                if (scheduleView.IsInSameGroup(pt, owner))
                {
                    scrollView.Cursor = _hot.Cursor;
                    return;
                }
            }

            scrollView.Cursor = System.Windows.Forms.Cursors.No;
            return;

        }

        scrollView.Cursor = _hot.Cursor;

        var view = (scheduleView as ScrollableDayView);
        // When the day view reports that it auto-scrolled for this move, a MouseMoveTimer is
        // created if none exists yet.
        if ((view != null) && view.AutoScrollOnDrag(e))
        {
            autoScrollTimer = autoScrollTimer ?? new MouseMoveTimer(this);
        }
    }

    protected virtual void ApplyChange(Point pt)
    {
        if (isMove)
        {
            scheduleView.ResizeStart(owner.BoundAppointment, pt);
        }
        else
        {
            // The end is resized at the point moved 3 pixels down.
            scheduleView.ResizeEnd(owner.BoundAppointment, new Point(pt.X, (pt.Y + 3)));
        }
        // Redrawing after every change keeps the displayed items in step with the appointment
        // being resized.
        scheduleView.RefreshAppointmentItems(owner.BoundAppointment);
    }

    private void BeginCapture()
    {
        // If the view cannot drag, no state changes, so the threshold check repeats on later
        // moves.
        if (!scrollView.CanDrag)
        {
            return;
        }
        isDragging = true;
        owner.IsDragging = true;
        // BeginEdit opens the edit that EndDrag later ends with EndEdit or CancelEdit.
        owner.BoundAppointment.BeginEdit();

        scheduleView.StartEdit(owner.BoundAppointment, isMove);
    }

    protected void EndDrag()
    {
        // Drag state is cleared before the event is raised, so handlers see the owner no longer
        // dragging.
        ResetDrag();
        var args = new CancelAppointmentEventArgs(owner.BoundAppointment);
        owner.OwnerView.Schedule.RaiseBeforeAppointmentResize(this, args);
        isDragging = false;
        // A cancelled resize is rolled back and redrawn; otherwise it is committed. EndEdit2 runs
        // in both cases.
        if (args.Cancel)
        {
            owner.BoundAppointment.CancelEdit();
            scheduleView.RefreshAppointmentItems(owner.BoundAppointment);
        }
        else
        {
            owner.BoundAppointment.EndEdit();
        }
        scheduleView.EndEdit2();
    }

    internal void ResetDrag()
    {
        isDragging = false;
        owner.IsDragging = false;
        // Removes the cursor override set during tracking or by BeginPress.
        scrollView.Cursor = null;
        DisposeTimer();
    }

    protected void DisposeTimer()
    {
        if (autoScrollTimer != null)
        {
            autoScrollTimer.Dispose();
            autoScrollTimer = null;
        }
    }

    protected void CancelDrag()
    {
        ResetDrag();
        owner.BoundAppointment.CancelEdit();
        scheduleView.RefreshAppointmentItems(owner.BoundAppointment);
        scheduleView.EndEdit2();
    }

    internal void BeginPress()
    {
        // Does nothing unless dragging is allowed and the left button is down. Unlike
        // BeginCapture, it does not call BeginEdit or StartEdit.
        if (!scrollView.CanDrag || ((System.Windows.Forms.Control.MouseButtons != System.Windows.Forms.MouseButtons.Left)))
        {
            return;
        }
        isDragging = true;
        scrollView.Cursor = _cursor;
        owner.IsDragging = true;
        Focus();

        autoScrollTimer = autoScrollTimer ?? new MouseMoveTimer(this);

    }

    /// <summary>
    /// Dispose only releases the auto-scroll timer.
    /// </summary>
    public void Dispose()
    {
        DisposeTimer();
        GC.SuppressFinalize(this);
    }
}
