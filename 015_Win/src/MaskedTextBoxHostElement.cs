/*
 * Hosts a private MaskedTextBox subclass as a control element for MaskedTextBoxElement and keeps
 * the control in step with the element's style. Layout computes the height by measuring a sample
 * string, and ApplyStyle copies colors, font, direction, alignment and read-only state onto the
 * control. Hover and focus set the hot flag, and a change in that flag refreshes the owner. The
 * nested control passes key events to the host element stored in its Tag, and turns context-menu
 * messages into calls to the panel's context menu.
 */
using System;
using System.Drawing;
using C1.Framework;
using C1.Win.InputPanel;
using System.Windows.Forms;
using System.ComponentModel;

internal class MaskedTextBoxHostElement : ControlHostElement
{
  private MaskedTextBoxElement owner;
  /// <summary>
  /// The box is created hidden, without border, margin, tab stop or auto size, so its size and
  /// border come from the element.
  /// </summary>
  public MaskedTextBoxHostElement(MaskedTextBoxElement element) : base(null, new MaskedTextBoxControl()) {
    owner = element;
    HitTestable = true; // cancellation of focus happened.
    Control.Visible = false;
    MaskBox.AcceptsTab = false;
    MaskBox.AutoSize = false;
    this.MaskBox.BorderStyle = BorderStyle.None;
    MaskBox.Margin = Padding.Empty;
    MaskBox.TabStop = false;
  }
  internal MaskedTextBoxElement Owner {
    get { return owner; }
  }
  internal MaskedTextBox MaskBox {
    get { return (MaskedTextBox)base.Control; }
  }
  private bool readOnly;
  /// <summary>
  /// The flag is stored in every case but reaches the box only while the owner is enabled;
  /// ApplyStyle makes the box read-only when the owner is disabled or this flag is set.
  /// </summary>
  internal bool ReadOnly {
    get { return readOnly; }
    set {
      if (readOnly != value) {
        readOnly = value;
        if (owner == null || owner.IsEnabled) {
          // disabled element has been hard-coded ReadOnly already.
          MaskBox.ReadOnly = value;
        }
      }
    }
  }
  internal void SelectAllText() {
    MaskBox.SelectAll();
  }
  internal void FocusAndSelectAll() {
    MaskBox.Focus();
    MaskBox.SelectAll();
  }
  /// <summary>
  /// With AutoHeight, the height is the measured size of this eight-character sample, grown by the
  /// style's insets. The width is taken too only with AutoWidth. The dirty flag is cleared either
  /// way.
  /// </summary>
  private static readonly string MeasureText = "00000000";
  public override void Layout(Graphics g) {
    if (IsDirty) {
      if (AutoHeight) {
        C1.Framework.Style rs = this.RenderStyle;
        Rectangle sr = Rectangle.Empty;
        sr.Size = this.Measure(rs, g, MeasureText, -1);
        sr = rs.Inflate(sr);
        SetSize(AutoWidth ? sr.Width : Width, sr.Height);
      }
      SetDirty(false);
    }
  }
  public override void UpdateControlBounds() {
    bool isNullBefore = Control.Parent == null;
    base.UpdateControlBounds();
    // Focus moves into the control only when it gained a parent during this update and the owner
    // element holds focus.
    if ((owner.Focused) && isNullBefore && Control.Parent != null) {
      Control.Focus();
    }
  }

  public override void ApplyStyle() {
    MaskedTextBox mtb = this.MaskBox;
    if (owner != null && mtb != null) {
      bool isEnabled = owner.IsEnabled;
      // A disabled owner must not keep focus in the box, so focus moves to the panel.
      // HandleElementFocus is switched off for that call and then restored.
      if (!isEnabled && mtb.Focused) {
        C1InputPanel cp = owner.InputComponent.InputPanel;
        if (cp != null) {
          cp.Focus((C1.Framework.Element)null); // when theme switching during testing, xcontrol can become null..
          bool hef = cp.HandleElementFocus;
          cp.HandleElementFocus = false;
          // leaving input predecessing to not-focusable composite-contorl can cause this.. 
          cp.Focus();
          cp.HandleElementFocus = hef;
        }
      }
      mtb.ReadOnly = !isEnabled || readOnly;
      // Colors are made fully opaque, and the SettingFont flag prevents re-entering the font
      // assignment.
      mtb.ForeColor = Color.FromArgb(255, C1.Framework.Element.GetForeColor(this, false));
      mtb.BackColor = Color.FromArgb(255, C1.Framework.Element.GetBackColor(this));
      mtb.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
      if (!SettingFont) {
        SettingFont = true;
        mtb.Font = C1.Framework.Element.GetFont(this);
        SettingFont = false;
      }
      switch (RenderStyle.HorizontalAlignment) {
        case C1.Framework.Alignment.Left:
        // Any alignment other than Right or Center falls back to Left.
        default:
          mtb.TextAlign = HorizontalAlignment.Left;
          break;
        case C1.Framework.Alignment.Right:
          mtb.TextAlign = HorizontalAlignment.Right;
          break;
        case C1.Framework.Alignment.Center:
          mtb.TextAlign = HorizontalAlignment.Center;
          break;
      }
    }
  }

  public override void OnGotFocus(EventArgs e) {
    if (!IsHot) {
      // Sets the hot flag on focus, and repaints only when the flag actually changed and the style
      // defines a hot variant.
      if (SetFlags(ElementFlags.Hot, true) && Style != null && Style.Hot != null) {
        Invalidate();
      }
    }
    base.OnGotFocus(e);
  }
  public override void OnLostFocus(EventArgs e) {
    base.RaiseLostFocus(e);
    IsHot = IsPressed = false;
  }

  public override void OnMouseEnter(EventArgs e) {
    IsHot = true;
  }

  public override void OnMouseLeave(EventArgs e) {
    IsHot = false;
  }

  protected override void OnStateChanged(C1.Framework.Element.ElementFlags flags) {
    base.OnStateChanged(flags);
    // The owner is refreshed only when the current hot state differs from the hot bit in the given
    // flags.
    if (IsHot ^ ((flags & ElementFlags.Hot) == ElementFlags.Hot)) {
      owner.Refresh();
    }
  }

  private class MaskedTextBoxControl : MaskedTextBox
  {
    protected override bool IsInputKey(Keys d) {
      // Enter, Escape, Tab and Shift+Tab are handed to the parent view only when it handles
      // element focus; other keys get the default handling.
      if ((Keys.Enter == d || Keys.Escape == d || Keys.Tab == d || (Keys)(Keys.Shift | Keys.Tab) == d) && base.Parent is XView xv && xv.HandleElementFocus) {
        // note: we should return true conditionally only for
        // - some of WinForms composite control - ex. (N)UpDown, ComboBox
        // - OwnerDrawn things - ex. C1List, CalendarElement
        return xv.IsInputKey(this, d);
      }
      return base.IsInputKey(d);
    }
    protected override void OnKeyDown(KeyEventArgs e) {
      // Key events reach the host element before the base box handles them; Tab and Shift+Tab then
      // have their key press suppressed.
      if(Tag is MaskedTextBoxHostElement e_) {
        e_.OnKeyDown(e);
      }
      if(e.KeyData == Keys.Tab || e.KeyData == (Keys.Shift | Keys.Tab)) {
        e.SuppressKeyPress = true; // bypass opening..
      }
      base.OnKeyDown(e);
    }
    protected override void OnKeyPress(KeyPressEventArgs e) {
      if (Tag is MaskedTextBoxHostElement e_) {
        e_.OnKeyPress(e);
      }
      base.OnKeyPress(e);
    }
    protected override void OnKeyUp(KeyEventArgs e) {
      if (Tag is MaskedTextBoxHostElement e_) {
        e_.OnKeyUp(e);
      }
      base.OnKeyUp(e);
    }
    protected override void WndProc(ref Message m) {
      // The message is swallowed only when the panel reports that it showed its menu; otherwise
      // default processing runs.
      if(m.Msg == 0x7b /*WindowsWMessage.WM_CONTEXTMENU*/ && CheckPanelContextMenu((uint)m.LParam)) {
        // handled
      } else {
        base.WndProc(ref m);
      }
    }

    private bool CheckPanelContextMenu(uint lparam) {
      if (Tag is MaskedTextBoxHostElement e_) {
        InputComponent ic = e_.Owner.InputComponent;
        C1InputPanel ip = ic.InputPanel;
        if (ip != null) {
          // note: smart... IntPtr in x64 could fail in conversion to int
          int x = (short)(lparam & 0xFFFF);
          int y = (short)(lparam >> 16);
          return ip.ShowContextMenu(ic, x, y);
        }
      }
      return false;
    }
  }
}
