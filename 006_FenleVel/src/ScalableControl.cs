/*
 * Base control that holds a zoom factor and a visual style and feeds them into layout and painting
 * for subclasses. Subclasses read ScaleFactor and Renderer when painting and override
 * OnLayoutChanged. That hook runs after bounds or zoom change through the zoom-aware SetBounds,
 * after the style changes, and after a system preference change once a handle exists. Mouse events
 * from child controls are forwarded so the composite behaves as one control. A shared flag stops
 * enter and leave from firing twice while the cursor moves between the control and its children.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using C1.FenleVel;

[ToolboxItem(false)]
internal class ScalableControl : System.Windows.Forms.Control
{
    internal const FormsStyleEnum DefaultStyle = FormsStyleEnum.Acrobat;

    private int _updating;
    private FormsStyleEnum _style;
    private double _zoom = 1.0;
    /// <summary>
    /// True while the cursor counts as outside the control. It gates the next enter notification
    /// and becomes true again only once the cursor has left the whole control.
    /// </summary>
    private bool _wasMouseOver = true;

    public ScalableControl()
    {
        // SystemEvents is static and keeps this handler, so Dispose must detach it or the control
        // stays reachable.
        SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(
            OnUserPreferenceChanged);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(
            OnUserPreferenceChanged);
    }

    protected virtual void OnUserPreferenceChanged(object sender,
        UserPreferenceChangedEventArgs e)
    {
        if (IsHandleCreated)
        {
            OnLayoutChanged();
        }
    }

    protected void SuspendScaling()
    {
        _updating++;
    }

    protected void ResumeScaling()
    {
        _updating--;
    }

    protected void HookChildEvents(Control control)
    {
        control.MouseDown +=
            new MouseEventHandler(HandleChildMouseDown);
        control.MouseUp +=
            new MouseEventHandler(HandleChildMouseUp);
        control.Click +=
            new EventHandler(HandleChildClick);
        control.MouseEnter += new EventHandler(HandleChildMouseEnter);
        control.MouseLeave += new EventHandler(HandleChildMouseLeave);
    }

    protected void UnhookChildEvents(Control control)
    {
        control.MouseDown -=
            new MouseEventHandler(HandleChildMouseDown);
        control.MouseUp -=
            new MouseEventHandler(HandleChildMouseUp);
        control.Click -=
            new EventHandler(HandleChildClick);
        control.MouseEnter -= new EventHandler(HandleChildMouseEnter);
        control.MouseLeave -= new EventHandler(HandleChildMouseLeave);
    }

    protected virtual void HandleChildMouseDown(object sender, MouseEventArgs e)
    {
        Control control = sender as Control;

        if (control != null)
        {
            // Child coordinates are shifted by the child's position into this control's client
            // coordinates. For example, a press at (5,3) in a child at (80,2) arrives as (85,5).
            this.OnMouseDown(new MouseEventArgs(e.Button,
                e.Clicks, e.X + control.Left, e.Y + control.Top, e.Delta));
        }
    }

    protected virtual void HandleChildMouseUp(object sender, MouseEventArgs e)
    {
        Control control = sender as Control;

        if (control != null)
        {
            this.OnMouseUp(new MouseEventArgs(e.Button,
                e.Clicks, e.X + control.Left, e.Y + control.Top, e.Delta));
        }
    }

    protected virtual void HandleChildClick(object sender, EventArgs e)
    {
        OnClick(e);
    }

    protected void HandleChildMouseEnter(object sender, EventArgs e)
    {
        // Entering a child right after entering this control raises no second enter, because the
        // flag is already false.
        if (_wasMouseOver)
        {
            this.OnMouseEnter(e);
            _wasMouseOver = false;
        }
    }

    protected void HandleChildMouseLeave(object sender, EventArgs e)
    {
        // Moving from a child into another part of this control raises nothing. Leave is raised
        // only once the cursor is outside the whole control.
        if (!ControlHelpers.IsMouseOver(this))
        {
            _wasMouseOver = true;
            this.OnMouseLeave(e);
        }
    }

    protected virtual void ProcessKeyDown(KeyEventArgs e)
    {
    }

    protected virtual void OnLayoutChanged()
    {
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        if (_wasMouseOver)
        {
            _wasMouseOver = false;
            base.OnMouseEnter(e);
        }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        if (!ControlHelpers.IsMouseOver(this))
        {
            _wasMouseOver = true;
            base.OnMouseLeave(e);
        }
    }

    protected override void OnEnter(EventArgs e)
    {
        Refresh();
        base.OnEnter(e);
    }

    protected override void OnLeave(EventArgs e)
    {
        Refresh();
        base.OnLeave(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        // Runs after the base handlers, so the subclass's processing sees any Handled flag that
        // KeyDown subscribers have set.
        ProcessKeyDown(e);
    }

    protected bool IsLocked
    {
        get
        {
            return _updating != 0;
        }
    }

    protected ThemeRenderer Renderer
    {
        get
        {
            return ThemeRenderer.Get(_style);
        }
    }

    protected virtual ControlVisualState CurrentState
    {
        get
        {
            ControlVisualState state = ControlVisualState.Normal;

            if (Focused)
            {
                state |= ControlVisualState.Focused;
            }

            if (!Enabled)
            {
                state |= ControlVisualState.Disabled;
            }

            if (ControlHelpers.IsMouseOver(this))
            {
                state |= ControlVisualState.Hot;
            }

            return state;
        }
    }

    public virtual void SetBounds(int x, int y, int width, int height, double zoom)
    {
        Rectangle layout = Bounds;

        // Unchanged bounds with a zoom equal to within 0.000001 skip the relayout, so resending
        // the same geometry costs nothing.
        if (x == layout.X && y == layout.Y &&
            width == layout.Width && height == layout.Height &&
            Math.Abs(zoom - _zoom) < 0.000001)
        {
            return;
        }

        _zoom = zoom;
        SetBounds(x, y, width, height);
        OnLayoutChanged();
    }

    public double ScaleFactor
    {
        get
        {
            return _zoom;
        }
    }

    public FormsStyleEnum FormsStyle
    {
        get
        {
            return _style;
        }
        set
        {
            if (_style == value)
            {
                return;
            }

            _style = value;
            // A new style means a different renderer, so layout is recomputed.
            OnLayoutChanged();
        }
    }
}
