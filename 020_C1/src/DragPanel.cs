/*
 * Turns mouse gestures on an element into a drag. A press records the start point, and a move past
 * a small threshold begins the drag on the hosting schedule view. Later moves are validated and
 * passed on as content points. A release then either completes the drop or cancels it. While a
 * drag runs, the panel listens to the view's key presses so Escape can cancel it. Ending or
 * cancelling detaches that handler, resets the view cursor and disposes any scroll timer, and
 * subclasses supply the behaviour through UpdateDrag and CompleteDrop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

internal class DragPanel : DockPanel
{
    /// <summary>
    /// Loaded once from the embedded drag.cur resource in the static constructor and shared by
    /// every instance.
    /// </summary>
    protected static Cursor DragCursor;
    protected C1.Framework.XView DragView;
    private AppointmentPanelBase _container;
    private bool _dragging;
    protected Point MouseDownLocation;
    protected Timer ScrollTimer;

    static DragPanel()
    {
        using (System.IO.Stream stream = C1.Framework.ResourceLoader.GetStream(
            typeof(DragPanel).Assembly, "drag.cur"))
        {
            DragCursor = new Cursor(stream);
        }
    }

    public DragPanel(AppointmentPanelBase tg)
    {
        _container = tg;
        Focusable = true;
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        MouseDownLocation = new Point(e.X, e.Y);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (_dragging)
        {
            if (!ValidateDrop(e))
            {
                return;
            }
            Point pt = _container.ToContentPoint(e.Location);
            UpdateDrag(pt);
            return;
        }

        // A drag starts only when a button is held and the pointer has moved more than 5 pixels in
        // summed horizontal and vertical distance from the press; moving 3 right and 3 down gives
        // 6 and starts it, while 2 and 3 gives 5 and does not.
        if (HostControl != null && HostControl.Focused && ((Control.MouseButtons != 0) && (5 < Math.Abs(e.X - MouseDownLocation.X) + Math.Abs(e.Y - MouseDownLocation.Y))))
        {
            BeginDrag(e);
            return;
        }
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        if (!_dragging)
        {
            return;
        }

        // A No cursor on the view marks a position where the drop is refused, so the release
        // cancels instead of dropping.
        if ((DragView == null) || (DragView.Cursor == Cursors.No))
        {
            CancelDrag();
            return;
        }

        // Drag state is cleared before CompleteDrop runs, so subclasses see IsDragging as false
        // there.
        EndDrag();
        Point p = _container.ToContentPoint(e.Location);
        CompleteDrop(p);
    }

    public override void OnKeyPress(KeyPressEventArgs e)
    {
        // Character 27 is Escape.
        if (e.KeyChar == 27)
        {
            CancelDrag();
        }
    }

    public override void OnLostFocus(EventArgs e)
    {
        EndDrag();
    }

    internal bool IsDragging
    {
        get { return _dragging; }
        set { _dragging = value; }
    }

    protected void StopTimer()
    {
        if (ScrollTimer != null)
        {
            ScrollTimer.Dispose();
            ScrollTimer = null;
        }
    }

    /// <summary>
    /// Complete the Drag operation.
    /// </summary>
    protected virtual void CompleteDrop(Point p)
    {

    }

    protected virtual void UpdateDrag(Point pt)
    {
    }

    protected virtual bool ValidateDrop(MouseEventArgs e)
    {
        if (DragView == null)
        {
            return false;
        }

        DragView.Cursor = DragCursor;
        // The cursor is reset to the drag cursor on each move, and the container's answer decides
        // whether this move goes on to UpdateDrag.
        return _container.TryStartDrag(e, (AppointmentElement)this);
    }

    protected virtual void BeginDrag(MouseEventArgs e)
    {
        this.DragView = HostControl as C1.Framework.XView;
        // The host must be a ScheduleView that allows dragging; otherwise DragView stays assigned
        // but IsDragging remains false.
        if (null == DragView || !((ScheduleView)DragView).CanDrag) return;

        // Routes keys pressed on the view to OnKeyPress so Escape reaches the panel; EndDrag and
        // CancelDrag unsubscribe it.
        DragView.KeyPress += new KeyPressEventHandler(DragKeypress);

        IsDragging = true;
        DragView.Cursor = DragCursor;
    }

    private void DragKeypress(object sender, KeyPressEventArgs e)
    {
        OnKeyPress(e);
    }

    internal virtual void EndDrag()
    {
        IsDragging = false;
        StopTimer();

        if (DragView == null)
            return;
        DragView.Cursor = null;
        DragView.KeyPress -= new KeyPressEventHandler(DragKeypress);
    }

    internal virtual void CancelDrag()
    {
        IsDragging = false;
        if (DragView != null)
        {
            DragView.Cursor = null;
            DragView.KeyPress -= new KeyPressEventHandler(DragKeypress);
        }
        StopTimer();
    }
}//class
