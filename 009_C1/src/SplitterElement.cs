/*
 * Draggable bar that reports mouse movement as deltas for resizing a neighbouring panel. A left
 * press arms the drag, the first move after it raises DragStarted, and each later move raises
 * DragMoved with the offset from the previous position. Releasing the button or leaving the bar
 * raises DragEnded. Layout sizes the bar to span the split panel's width or height at SplitterSize
 * thickness, and the host control's cursor changes while the pointer is over the bar.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using System.Drawing;

internal class SplitterElement : C1.Framework.Element
{
    public SplitterElement(Element splittedPanel) : base()
    {
        m_SplittedPanel = splittedPanel;
        HitTestable = true;
    }

    public event EventHandler DragStarted;

    protected void OnDragStarted()
    {
        EventHandler handler = DragStarted;
        if (handler != null)
            handler(this, EventArgs.Empty);
    }
    public event EventHandler DragEnded;

    protected void OnDragEnded()
    {
        EventHandler handler = DragEnded;
        if (handler != null)
            handler(this, EventArgs.Empty);
    }
    public event EventHandler<SplitterDragEventArgs> DragMoved;

    protected void OnDragMoved(Point pointDragging)
    {
        EventHandler<SplitterDragEventArgs> handler = DragMoved;
        if (handler != null)
            handler(this, new SplitterDragEventArgs(pointDragging));
    }

    private Element m_SplittedPanel;

    /// <summary>
    /// Thickness of the bar in pixels, and the margin kept from the parent's far edge while
    /// dragging.
    /// </summary>
    private int m_DragSize = 5;
    public int SplitterSize
    {
        get
        {
            return m_DragSize;
        }
        set
        {
            m_DragSize = value;
        }
    }

    private Orientation m_Orientation;

    public Orientation Orientation
    {
        get { return m_Orientation; }
        set { m_Orientation = value; }
    }

    private Cursor m_OldCusor = null;
    private Point m_OldLocation;
    /// <summary>
    /// m_BeginDrag is set by a left press; m_Draging is set once the first move has started the
    /// drag.
    /// </summary>
    private bool m_BeginDrag = false;
    private bool m_Draging = false;

    private void BeginDrag()
    {
        m_Draging = true;
        OnDragStarted();
    }

    private void EndDragInternal()
    {
        m_BeginDrag = false;
        m_Draging = false;
        OnDragEnded();
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button == MouseButtons.Left)
        {
            m_OldLocation = e.Location;
            m_BeginDrag = true;
        }

    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (e.Button == MouseButtons.Left)
            EndDragInternal();
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        // The first move only starts the drag, so it produces no delta; the next delta is measured
        // from the press location.
        if (m_BeginDrag)
        {
            if (m_Draging)
            {

                Point p = e.Location;

                // A move at or past the parent's edge is dropped: no event is raised and the
                // stored location stays as it was.
                if (m_Orientation == Orientation.Vertical)
                {
                    if (p.X <= 0)
                    {
                        p.X = 0;
                        return;
                    }

                    if (p.X >= (Parent.Width - m_DragSize))
                    {
                        p.X = Parent.Width - m_DragSize;
                        return;
                    }
                }
                else if (m_Orientation == Orientation.Horizontal)
                {
                    if (p.Y <= 0)
                    {
                        p.Y = 0;
                        return;
                    }
                    if ((p.Y + m_DragSize) >= Parent.Height)
                    {
                        p.Y = Parent.Height - m_DragSize;
                        return;
                    }
                }


                // E.g. a last location of (10,40) and a pointer at (10,34) give a delta of (0,-6),
                // which EditorPanel adds to its offset.
                Point pDelta = new Point(p.X - m_OldLocation.X, p.Y - m_OldLocation.Y);
                m_OldLocation = p;

                OnDragMoved(pDelta);
            }
            else
                BeginDrag();
        }
    }

    public override void Layout(Graphics g)
    {
        if (IsDirty)
        {
            if (m_Orientation == Orientation.Horizontal)
            {
                Size = new Size(m_SplittedPanel.Width, m_DragSize);
            }
            else
            {
                Size = new System.Drawing.Size(m_DragSize, m_SplittedPanel.Height);
            }

            SetDirty(false);
        }
    }

    public override void OnMouseEnter(EventArgs e)
    {
        base.OnMouseEnter(e);
        Control ctrl = HostControl;
        m_OldCusor = ctrl.Cursor;
        ctrl.Cursor = (Orientation == Orientation.Vertical ? Cursors.SizeWE : Cursors.SizeNS);

    }

    /// <summary>
    /// Leaving the bar restores the saved cursor and ends any drag, raising DragEnded even when no
    /// drag was started.
    /// </summary>
    public override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        Control ctrl = HostControl;
        if (m_OldCusor != null)
            ctrl.Cursor = m_OldCusor;
        else
            ctrl.Cursor = Cursors.Default;

        EndDragInternal();
    }


}

internal class SplitterDragEventArgs : EventArgs
{
    public SplitterDragEventArgs(Point position)
    {
        Position = position;
    }

    private Point m_Position;
    public Point Position
    {
        get { return m_Position; }
        private set { m_Position = value; }
    }
}
