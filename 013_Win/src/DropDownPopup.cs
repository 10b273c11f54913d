/*
 * Hosts a C1MultiSelect's check list in a borderless top-level popup that is shown without taking
 * activation from the owner's form. ShowPopup hooks the owner's Leave event and the outermost
 * form's Deactivate, LocationChanged and SizeChanged events, then sizes and places the popup and
 * registers it as an application message filter. Any of those events calls HidePopup, which undoes
 * the same hooks and the filter. While the popup is shown, the filter forwards navigation keys to
 * the list's first child control and hides the popup on clicks outside it and the owner's
 * drop-down button.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Win;
using C1.Win.Input;

/// <summary>
/// Represents drop-down menu of C1MultiSelect.
/// </summary>
internal class DropDownPopup : 
  Control,
  IMessageFilter
{
  public const int MaxHeight = 200;
  /// <summary>
  /// Same value as the starting height in CalculateHeight, used when the list is empty and no
  /// drop-down height has been set.
  /// </summary>
  public const int DefaultHeight = 15;
  /// <summary>
  /// Class and extended window style flags that CreateParams ORs into the popup's window.
  /// </summary>
  private const int CS_SAVEBITS = 0x800;
  private const int CS_DROPSHADOW = 0x20000;
  private const int WS_EX_TOPMOST = 0x8;
  private const int WS_EX_TOOLWINDOW = 0x80;
  private const int WS_EX_COMPOSITED = 0x2000000;
  private const int WS_EX_NOACTIVATE = 0x8000000;
  private C1MultiSelect _owner;
  /// <summary>
  /// Form whose events ShowPopup hooked; HidePopup unhooks them through this field and then clears
  /// it.
  /// </summary>
  private Form _parentForm;
  /// <summary>
  /// Corner shape taken from the owner's drop-down style; when it is not empty, the popup's region
  /// and border follow it.
  /// </summary>
  private Corners _outerCorners;
  private MultiSelectList _innerControl;

  /// <summary>
  /// Initializes a new instance of the <see cref="DropDownPopup"/> class.
  /// </summary>
  /// <param name="owner">The <see cref="C1MultiSelect"/> object that will own the drop-down list.</param>
  public DropDownPopup(C1MultiSelect owner)
  {
    this._owner = owner;
    this.Init();
  }

  private void Init()
  {
    this.Visible = false;
    this.TabStop = false;
    this.List = new MultiSelectList();
    this.Controls.Add((Control) this.List);
  }

  /// <summary>
  /// Gets or sets the <see cref="C1.Win.TreeView.C1CheckList"/> inside the drop-down control.
  /// </summary>
  public MultiSelectList List
  {
    get => this._innerControl;
    private set => this._innerControl = value;
  }

  /// <summary>
  /// Gets or sets the <see cref="C1MultiSelect"/> object that owns the drop-down list.
  /// </summary>
  public C1MultiSelect Owner
  {
    get => this._owner;
    set
    {
      if (this._owner == value)
        return;
      this._owner = value;
    }
  }

  /// <summary>
  /// Gets or sets Corners of Dropdown.
  /// </summary>
  protected Corners PopupCorners
  {
    get => this._outerCorners;
    set
    {
      // Only a real change drops the region; PositionDropDownControl rebuilds it from the new
      // corners, so ShowPopup sets this before positioning.
      if (!(this._outerCorners != value))
        return;
      this._outerCorners = value;
      Region region = this.Region;
      if (region != null)
        region.Dispose();
      this.Region = (Region) null;
    }
  }

  /// <summary>
  /// Gets the required creation parameters when the control handle is created.
  /// </summary>
  protected override CreateParams CreateParams
  {
    get
    {
      CreateParams createParams = base.CreateParams;
      createParams.ClassStyle = createParams.ClassStyle | CS_SAVEBITS;
      if (DropDownPopup.HasDropShadowSupport)
        createParams.ClassStyle = createParams.ClassStyle | CS_DROPSHADOW;
      // The popup never takes activation, stays above other windows and draws composited.
      createParams.ExStyle |= WS_EX_NOACTIVATE | WS_EX_COMPOSITED | WS_EX_TOOLWINDOW | WS_EX_TOPMOST;
      // A zero parent handle gives a top-level window, so the list can extend past the form's
      // edges.
      createParams.Parent = IntPtr.Zero;
      // A popup window of its own (Mono keeps a parentless child window hidden).
      createParams.Style = createParams.Style & ~0x40000000 | unchecked((int) 0x80000000);
      return createParams;
    }
  }

  /// <summary>
  /// Hides the drop-down control.
  /// </summary>
  public void HidePopup()
  {
    // Mirrors ShowPopup step by step, so every handler and the message filter it added are removed
    // again.
    this.Unsubscribe();
    if (this._owner != null)
    {
      ((Control) this._owner).Leave -= new EventHandler(this.Owner_LostFocus);
      Form parentForm = this._parentForm;
      if (parentForm != null)
      {
        parentForm.Deactivate -= new EventHandler(this.Form_LostActivation);
        ((Control) parentForm).LocationChanged -= new EventHandler(this.Form_Moved);
        ((Control) parentForm).SizeChanged -= new EventHandler(this.Form_Resized);
      }
      this._parentForm = (Form) null;
    }
    // A list that took the keyboard (a click on an item) gives it back to the owner's header.
    bool hadFocus = this.ContainsFocus;
    // The focus check is read before Hide, because a hidden control no longer contains the focus.
    this.Hide();
    if (hadFocus && this._owner != null)
      ((Control) this._owner).Focus();
  }

  /// <summary>
  /// Shows the drop-down control.
  /// </summary>
  public void ShowPopup()
  {
    // Handle is read below by SetParent and ShowWindow, so it must exist first.
    if (!this.IsHandleCreated)
      this.CreateControl();
    if (this._owner != null)
    {
      ((Control) this._owner).Leave += new EventHandler(this.Owner_LostFocus);
      this._parentForm = this.GetForm();
      Form parentForm = this._parentForm;
      if (parentForm != null)
      {
        parentForm.Deactivate += new EventHandler(this.Form_LostActivation);
        ((Control) parentForm).LocationChanged += new EventHandler(this.Form_Moved);
        ((Control) parentForm).SizeChanged += new EventHandler(this.Form_Resized);
      }
      // Set before PositionDropDownControl so the region is built from the current corner style.
      this.PopupCorners = this._owner.Styles.DropDown.Corners;
    }
    Win32.SetParent(this.Handle, IntPtr.Zero);
    this.PositionDropDownControl();
    // A value of 4 is SW_SHOWNOACTIVATE: the form keeps its activation and the text box its focus.
    Win32.ShowWindow(this.Handle, 4);
    // The filter is added last and stays until HidePopup removes it.
    this.Subscribe();
  }

  /// <summary>
  /// Renders the drop-down control.
  /// </summary>
  /// <param name="e">The PaintEventArgs that contains the event data.</param>
  protected override void OnPaint(PaintEventArgs e)
  {
    base.OnPaint(e);
    if (this._owner == null)
      return;
    // Square corners: a pen the width of one scaled pixel, inset by half its width so the whole
    // line lies inside the client area. Rounded corners: the border path is filled instead.
    e.Graphics.Clear(this._innerControl.BackColor);
    int val = this.LogicalToDeviceUnits(1);
    if (this.PopupCorners.IsEmpty)
    {
      using (Pen pen = new Pen(this._owner.Styles.DropDown.BorderColor, (float) val))
        e.Graphics.DrawRectangle(pen, val / 2, val / 2, this.Width - val, this.Height - val);
    }
    else
    {
      Rectangle rectangle = ((Control) this._owner).Parent.RectangleToScreen(((Control) this._owner).Bounds);
      Corners corners = this.PopupCorners;
      // A popup above the owner flips its corners, matching the region built in
      // PositionDropDownControl.
      if (this.Location.Y < rectangle.Y)
        corners = this.PopupCorners.SwapTopBottom();
      using (SolidBrush solidBrush = new SolidBrush(this._owner.Styles.DropDown.BorderColor))
      {
        using (GraphicsPath outerGraphicsPath = DrawUtil.CreateBorderPath(corners, ((Control) this._owner).RightToLeft != RightToLeft.Yes, ((Control) this).ClientRectangle, (Thickness) val))
          e.Graphics.FillPath((Brush) solidBrush, outerGraphicsPath);
      }
    }
  }

  /// <summary>
  /// Mono lacks Control.LogicalToDeviceUnits: the popup scales by the screen's DPI itself.
  /// </summary>
  private new int LogicalToDeviceUnits(int value)
  {
    using (Graphics graphics = this.CreateGraphics())
      return (int) Math.Round(value * graphics.DpiX / 96f);
  }

  private static bool HasDropShadowSupport
  {
    get
    {
      Version version = Environment.OSVersion.Version;
      // True when the major version is above 5, or when it is 5 with a minor version of at least 1
      // and a major revision of at least 1.
      return version.Major > 5 || version.Major == 5 && version.Minor >= 1 && version.MajorRevision >= 1;
    }
  }

  private int CalculateHeight()
  {
    // With items or a Select All entry, or with an explicitly set drop-down height, the owner's
    // DropDownHeight is used. The laid-out content height can then shrink it: content of 90 pixels
    // with BorderStyle.None (0) gives 90 + 0, which replaces a DropDownHeight of 200.
    int height = 15;
    bool hasContent = this._innerControl.ShowSelectAll || this._innerControl.Items.Count > 0;
    if (this._owner != null && (hasContent || this._owner.ShouldSerializeDropDownHeight()))
      height = this._owner.DropDownHeight;
    if (((Control) this._innerControl)?.Controls.Count > 0 && ((Control) this._innerControl)?.Controls[0] is IView view && view.Element is Element element)
    {
      element.Layout();
      int contentHeight = element.Height + 2 * (int) this._innerControl.BorderStyle;
      if (hasContent && contentHeight < height)
        height = contentHeight;
    }
    return height;
  }

  private Form GetForm()
  {
    Form form = ((Control) this._owner).FindForm();
    if (form == null)
      return form;
    // Moves outward while the current form has a parent, replacing it with the form that contains
    // that parent, so nested forms resolve to the outermost one.
    Control parent;
    for (parent = ((Control) form).Parent; parent != null; parent = ((Control) form).Parent)
      form = parent.FindForm();
    return form;
  }

  private void Owner_LostFocus(object sender, EventArgs e) => this.HidePopup();

  private void Form_LostActivation(object sender, EventArgs e) => this.HidePopup();

  private void Form_Moved(object sender, EventArgs e) => this.HidePopup();

  private void Form_Resized(object sender, EventArgs e) => this.HidePopup();

  private void PositionDropDownControl()
  {
    if (this._owner == null)
      return;
    // The popup is never narrower than the owner: an owner 120 wide with DropDownWidth 80 gives
    // 120.
    int width = Math.Max(((Control) this._owner).Width, this._owner.DropDownWidth);
    int height = this.CalculateHeight();
    Rectangle ownerBounds = ((Control) this._owner).Parent.RectangleToScreen(((Control) this._owner).Bounds);
    int x = ownerBounds.X;
    int y = ownerBounds.Y + ownerBounds.Height;
    Screen screen;
    // Opens below the owner when it fits above the working area's bottom, otherwise above it when
    // that fits under the top. If neither fits, it stays below.
    if (this._parentForm != null && (screen = Screen.FromPoint(this._parentForm.Location)) != null)
    {
      int top = screen.WorkingArea.Top;
      int bottom = screen.WorkingArea.Bottom;
      if (ownerBounds.Y + ownerBounds.Height + height < bottom)
        y = ownerBounds.Y + ownerBounds.Height;
      else if (top < ownerBounds.Y - height)
        y = ownerBounds.Y - height;
    }
    this.Location = new Point(x, y);
    this.Size = new Size(width, height);
    // The inner list is inset by two scaled pixels on every side, leaving room for the border
    // painted in OnPaint.
    int margin = this.LogicalToDeviceUnits(2);
    int doubleMargin = this.LogicalToDeviceUnits(4);
    ((Control) this._innerControl).SetBounds(margin, margin, width - doubleMargin, height - doubleMargin);
    // The old region is released before any new one, and remains cleared when the corners are
    // empty.
    Region region = this.Region;
    if (region != null)
      region.Dispose();
    this.Region = (Region) null;
    if (!this.PopupCorners.IsEmpty)
    {
      Corners corners = this.PopupCorners;
      if (y < ((Control) this._owner).Location.Y)
        corners = this.PopupCorners.SwapTopBottom();
      using (GraphicsPath graphicsPath = DrawUtil.CreatePath(corners, ((Control) this._owner).RightToLeft == RightToLeft.Yes, ((Control) this).ClientRectangle))
        this.Region = new Region(graphicsPath);
    }
    this.UpdateBounds();
  }

  private void Subscribe() => Application.AddMessageFilter((IMessageFilter) this);

  private void Unsubscribe() => Application.RemoveMessageFilter((IMessageFilter) this);

  bool IMessageFilter.PreFilterMessage(ref Message m)
  {
    // The first case handles keystrokes, reading the key from WParam. The second handles the
    // listed mouse button messages. Returning true consumes a keystroke; clicks always pass
    // through.
    switch (m.Msg)
    {
      case 256:
        if (this._innerControl != null && this.Visible)
        {
          // Modifiers are combined with the key, so Shift+Down becomes a value that matches no
          // case below and passes through unchanged.
          Keys keys = (int) m.WParam == (int) Control.ModifierKeys ? (Keys) (int) m.WParam : (Keys) (int) m.WParam | Control.ModifierKeys;
          Control control = ((Control) this._innerControl).Controls[0];
          switch (keys)
          {
            // Left and Right stay with the control that has the focus, such as the owner's text
            // box.
            case Keys.Left:
            case Keys.Right:
              return false;
            case Keys.Prior:
            case Keys.Next:
            case Keys.End:
            case Keys.Home:
            case Keys.Up:
            case Keys.Down:
              // Navigation keys are resent to the list's first child control and consumed, so the
              // focused control never receives them.
              Win32.SendMessage(control.Handle, 256, (int) keys, 0);
              return true;
            case Keys.Return:
              // Enter is left alone unless the list has a focused node or inner focus. When the
              // owner is dropped down, a true result from RaiseBeforeDropDownValueChange cancels,
              // and Enter passes on without closing.
              if (this._innerControl.GetFocusedTreeNode() == null && !this._innerControl.HasFocusInside)
                return false;
              if (this._owner.DroppedDown)
              {
                if (this._owner.RaiseBeforeDropDownValueChange())
                  return false;
                this._owner.EndDropDown();
              }
              Win32.SendMessage(control.Handle, 256, (int) keys, 0);
              return true;
            case Keys.F4:
              Win32.SendMessage(control.Handle, 256, (int) keys, 0);
              return true;
            default:
              return false;
          }
        }
        break;
      case 161:
      case 163:
      case 513:
      case 515:
      case 516:
        Point mousePosition = Control.MousePosition;
        bool flag = false;
        PopupElement dropDownButton = this._owner?.HeaderElement?.DropDownButtonHostElement;
        Form form = this._parentForm;
        // Without a parent form the button test is skipped, so any click outside the popup hides
        // it.
        if (dropDownButton != null && form != null)
        {
          Rectangle bounds = ((Element) dropDownButton).Bounds;
          // Button bounds are relative to the owner, so they are shifted into its parent's client
          // coordinates before the hit test.
          bounds.Offset(((Control) this._owner).Location);
          flag = bounds.Contains(((Control) this._owner).Parent.PointToClient(mousePosition));
        }
        // Both Bounds and MousePosition are in screen coordinates, since the popup is a top-level
        // window.
        if (!this.Bounds.Contains(mousePosition) && !flag)
          this.HidePopup();
        break;
    }
    return false;
  }
}
