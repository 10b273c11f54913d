/*
 * Hosts a masked text box inside an input panel element and runs an edit cycle around it,
 * forwarding the box's events to the InputMaskedTextBox component. Typing marks the element as
 * editing, but text set through SetText does not. Enter validates and commits, and Escape restores
 * the text captured at the last commit, SetText or focus. OnValidating commits the edit, or leaves
 * validation pending when a handler cancels it. Styling maps theme colors to the "TextBoxElement"
 * style and puts the alignment into the host's style, which the host then copies onto the control.
 * Initialize must run first, because most members read the host it creates.
 */
using C1.Framework;
using C1.Win.InputPanel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal class MaskedTextBoxElement : XInputElement
{
  internal MaskedTextBoxElement(InputMaskedTextBox editor) : base(editor) { }
  private MaskedTextBoxHostElement host;
  /// <summary>
  /// Creates the host and adds it as a child so it takes part in layout and rendering, then wires
  /// the hosted box's events to the handlers below.
  /// </summary>
  protected override void Initialize() {
    base.Initialize();
    host = new MaskedTextBoxHostElement(this);
    Children.Add(host);
    MaskedTextBox eb = host.MaskBox;
    eb.MaskChanged += new EventHandler(OnMaskChanged);
    eb.IsOverwriteModeChanged += new EventHandler(OnIsOverwriteModeChanged);
    eb.MaskInputRejected += new MaskInputRejectedEventHandler(OnMaskInputRejected);
    eb.TypeValidationCompleted += new TypeValidationEventHandler(OnTypeValidationCompleted);
    eb.Click += new EventHandler(OnClick);
    eb.DoubleClick += new EventHandler(OnDoubleClick);
    eb.TextChanged += new EventHandler(OnTextChanged);
    eb.GotFocus += new EventHandler(OnGotFocus);
    eb.LostFocus += new EventHandler(OnLostFocus);
    eb.KeyDown += new KeyEventHandler(OnKeyDown);
    eb.KeyUp += new KeyEventHandler(OnKeyUp);
    eb.KeyPress += new KeyPressEventHandler(OnKeyPress);
    eb.MouseDown += new MouseEventHandler(CheckPanelMouseDown);
    eb.MouseMove += new MouseEventHandler(CheckPanelMouseMove);
    eb.MouseUp += new MouseEventHandler(CheckPanelMouseUp);
  }
  protected override Control HostedControl {
    get { return host.MaskBox; }
  }
  private HorizontalAlignment alignment;
  /// <summary>
  /// Changing the value reapplies the theme, which runs ApplyStyle, where the alignment is copied
  /// into the host's style.
  /// </summary>
  internal HorizontalAlignment Alignment {
    get { return alignment; }
    set {
      if (alignment != value) {
        alignment = value;
        ReapplyTheme();
      }
    }
  }
  internal MaskedTextBox Editor { get { return host.MaskBox; } }
  internal bool ReadOnly {
    get { return host.ReadOnly; }
    set { host.ReadOnly = value; }
  }
  internal override int ElementHeight {
    // Returns -1 while the host sizes itself automatically, otherwise the host's current height;
    // the setter writes the host's height.
    get { return host.AutoHeight ? -1 : host.Height; }
    set { host.Height = value; }
  }

  internal override int ElementWidth {
    get { return host.AutoWidth ? -1 : host.Width; }
    set { host.Width = value; }
  }
  internal override C1.Framework.Element RootElement {
    get { return host; }
  }
  public override void Render(Graphics g, Rectangle r) {
    base.Render(g, r);
    // The underline is drawn after the base rendering, so it lies on top, and its look depends on
    // whether the masked box has focus.
    DrawEditorUnderline(g, r, Editor.Focused);
  }
  /// <summary>
  /// Text that Escape restores; it is captured by SetText, by EndEdit, and when the box gains focus
  /// while no edit is open.
  /// </summary>
  private string originalText;
  /// <summary>
  /// Only the style named "TextBoxElement" is customized, with a one-pixel border; the enabled
  /// border switches to the hot color while the element is hovered or the box is focused.
  /// </summary>
  protected override bool UpdateStyle(DynamicStyle atm, C1.Framework.Element e) {
    StyleColorSet ss = ((StyleContext)atm.Owner).InputStyle.ColorSet;
    if (atm.Name == "TextBoxElement") {
      atm.Border = new Thickness(1, 1, 1, 1);
      if (!IsEnabled) {
        atm.BackBrushProvider = ss.GetBrushProvider(StyleColor.BoxDisabledBackground);
        atm.ForeColor = ss[StyleColor.BoxDisabledText];
        atm.BorderBrush = ss.GetBrush(StyleColor.BoxDisabledBorder);
      } else {
        atm.BackBrushProvider = ss.GetBrushProvider(StyleColor.BoxBackground);
        atm.ForeColor = InputComponent.StyleResolver.ConvertForeColor(ss[StyleColor.BoxText]);
        atm.BorderBrush = ss.GetBrush(
          IsHot || IsEditorFocused ? StyleColor.BoxHotBorder : StyleColor.BoxBorder);
      }
      return true;
    } else {
      return false;
    }
  }
  /// <summary>
  /// Builds two styles: the element's own, from the top-aligned contents style, and the text box
  /// style that goes to the host.
  /// </summary>
  internal override void ApplyStyle(StyleContext proxy) {
    EnsureInnerObjectCreated();
    InputStyle csm = proxy.InputStyle;
    StyleResolver he = InputComponent.StyleResolver;
    base.Style = he.CreateElementStyle(this, proxy[XCoreStyles.TopAlignedContents]);
    C1.Framework.Style tb = he.CreateStyle(proxy[XElementStyles.TextBoxElement], true);
    // try to match the Style.halignment and TextBox halignment.
    switch (alignment) {
      case HorizontalAlignment.Left:
        tb.HorizontalAlignment = C1.Framework.Alignment.Left;
        break;
      case HorizontalAlignment.Right:
        tb.HorizontalAlignment = C1.Framework.Alignment.Right;
        break;
      case HorizontalAlignment.Center:
        tb.HorizontalAlignment = C1.Framework.Alignment.Center;
        break;
    }
    host.Style = tb;
  }

  internal override void Refresh() {
    // note: theoretically, since the box can be displayed in many 
    // situations, including those connected with customizers' features,
    // it will be sufficient to just invalidate the element.
    this.Invalidate();
  }

  protected override void OnStateChanged(C1.Framework.Element.ElementFlags flags) {
    // Invalidates only when the enabled state flipped. The host check skips calls made before
    // Initialize has created it.
    if(host != null && (Enabled ^ ((flags & ElementFlags.Disabled) != ElementFlags.Disabled))) {
      // note: disabled or enabled state changed for the sub-control
      this.Invalidate();
    }
  }

  /// <summary>
  /// Validation runs only while editing or after an earlier cancel. A new cancel keeps it pending
  /// so the next Validating retries it, and success commits any open edit.
  /// </summary>
  public override void OnValidating(CancelEventArgs e) {
    Validated = true;
    if (IsEditingText || ValidationPending) {
      ValidationPending = false;
      base.OnValidating(e);
      if (e.Cancel) {
        ValidationPending = true;
        Validated = false;
      } else if (IsEditingText) {
        EndEdit();
      }
    }
  }

  public override bool IsInputKey(Keys keyData) {
    if (IsEditingText) {
      // While editing, Enter and Escape are claimed as input keys so they reach OnKeyDown, which
      // commits or cancels the edit.
      if (keyData == Keys.Enter || keyData == Keys.Escape) {
        return true;
      }
    }
    return base.IsInputKey(keyData);
  }

  public override void OnGotFocus(EventArgs e) {
    base.OnGotFocus(e);
    C1InputPanel panel = HostControl as C1InputPanel;
    if (panel == null || !panel.SuppressFocusEvents) {
      InputComponent.RaiseGotFocus();
    }
    // After raising the component's GotFocus (unless the panel suppresses focus events), keyboard
    // focus moves into the masked box itself.
    host.MaskBox.Focus();
  }

  public override void OnLostFocus(EventArgs e) {
    base.RaiseLostFocus(e);
    InputComponent.RaiseLostFocus();
  }

  private C1.Win.InputPanel.InputMaskedTextBox MaskedComponent {
    get { return (C1.Win.InputPanel.InputMaskedTextBox)this.InputComponent; }
  }

  /// <summary>
  /// Makes the current text the new restore point, so a later Escape returns to the committed text.
  /// </summary>
  private void EndEdit() {
    IsEditingText = false;
    this.originalText = Editor.Text;
    this.InputComponent.RaiseEditCommitted();
  }
  /// <summary>
  /// The component's Text is only reassigned when the box text differs from the saved text; all
  /// text is then selected.
  /// </summary>
  private void CancelEdit() {
    if (Editor.Text != originalText) {
      InputComponent.Text = originalText;
    }
    IsEditingText = false;
    InputComponent.RaiseEditCanceled();
    host.SelectAllText();
  }
  /// <summary>
  /// Enter passes true, which commits and selects all; the Escape path passes false and only raises
  /// the events, since CancelEdit has already closed the edit.
  /// </summary>
  private void ValidateEdit(bool selectAll) {
    Validated = true;
    CancelEventArgs ecancel = new CancelEventArgs(false);
    InputComponent.RaiseValidating(ecancel);
    if (ecancel.Cancel) {
      Validated = false;
    } else {
      if (selectAll) {
        EndEdit();
        host.SelectAllText();
      }
      InputComponent.RaiseValidated(EventArgs.Empty);
    }
  }
  /// <summary>
  /// The IsSettingText bracket keeps OnTextChanged from treating this assignment as a user edit.
  /// </summary>
  internal void SetText(string s) {
    this.originalText = s;
    IsEditingText = false;
    this.IsSettingText = true;
    Editor.Text = s;
    IsSettingText = false;
  }
  private void OnMaskChanged(object _, EventArgs e) { MaskedComponent.RaiseMaskChanged(e); }
  private void OnIsOverwriteModeChanged(object _, EventArgs e) { MaskedComponent.RaiseIsOverwriteModeChanged(e); }
  private void OnMaskInputRejected(object _, MaskInputRejectedEventArgs e) { MaskedComponent.RaiseMaskInputRejected(e); }
  private void OnTypeValidationCompleted(object _, TypeValidationEventArgs e) { MaskedComponent.RaiseTypeValidationCompleted(e); }

  private void OnClick(object _, EventArgs e) { InputComponent.RaiseClick(true); }
  private void OnDoubleClick(object _, EventArgs e) { InputComponent.RaiseDoubleClick(true); }
  /// <summary>
  /// TextChanged is raised to the component in both cases, but only user-driven changes open an
  /// edit.
  /// </summary>
  private void OnTextChanged(object _, EventArgs e) {
    if (!IsSettingText) {
      IsEditingText = true;
    }
    InputComponent.RaiseTextChanged();
  }

  /// <summary>
  /// Component handlers see the key first; if they mark it handled, Enter and Escape get no further
  /// processing. Otherwise both are marked handled even when no edit is open.
  /// </summary>
  private void OnKeyDown(object _, KeyEventArgs e) {
    InputComponent.RaiseKeyDown(e);
    if (!e.Handled) {
      if (e.KeyData == Keys.Enter) {
        e.Handled = true;
        if (IsEditingText)
        {
          ValidateEdit(true);
        }
      } else if (e.KeyData == Keys.Escape) {
        e.Handled = true;
        if (IsEditingText) {
          // note: when the escaping operation done, the value can be still invalid 
          // while validating is canceled.
          // To keep the value hosted in sync with the displaying text state ifself,
          // the panel will try reopen-validating here immediately -
          // the value should be valid in the case (e.g. original).
          CancelEdit();
          // A pending validation means the last one was canceled, so the restored text is
          // validated again without selecting all.
          if (ValidationPending) {
            ValidateEdit(false);
          }
        }
      }
    }
  }

  private void OnKeyPress(object _, KeyPressEventArgs e) {
    InputComponent.RaiseKeyPress(e);
    if (!e.Handled) {
      int c = e.KeyChar;
      // 13 and 27 are the carriage-return and escape characters; marking them handled stops the
      // box from processing the characters of keys OnKeyDown already acted on.
      if (c == 13 || c == 27) {
        e.Handled = true;
      }
    }
  }
  private void OnKeyUp(object _, KeyEventArgs e) {
    InputComponent.RaiseKeyUp(e);
  }
  private void OnGotFocus(object _, EventArgs e) {
    // Focus events are ignored while focus is suppressed or redirected. When the mouse is pressed
    // inside the box, select-all waits for the mouse-up, so the selection is made after the click
    // instead of during it.
    if (SuppressEditorFocus || IsFocusRedirected()) { return; }
    if (!IsEditorFocused) {
      IsEditorFocused = true;
      if(!IsEditingText) {
        this.originalText = this.Editor.Text;
      }
      Refresh();
    }
    if (InputUtil.IsMouseDownInControl(host.MaskBox)) {
      SelectAllOnMouseUp = true;
    } else {
      host.MaskBox.SelectAll();
    }
  }

  private void OnLostFocus(object _, EventArgs e) {
    // Collapses the selection to the start when the box loses focus.
    host.MaskBox.Select(0, 0);
    if (IsEditorFocused) {
      IsEditorFocused = false;
      Refresh();
    }
  }

  private void CheckPanelMouseDown(object _, MouseEventArgs e) {
    this.RaisePanelMouseDown(e, this.Editor);
  }
  private void CheckPanelMouseMove(object _, MouseEventArgs e) {
    this.RaisePanelMouseMove(e, this.Editor);
  }
  private void CheckPanelMouseUp(object _, MouseEventArgs e) {
    this.RaisePanelMouseUp(e, this.Editor);
    // The deferred select-all applies only on a left-button release, but the flag is cleared on
    // any release.
    if (e.Button == MouseButtons.Left && SelectAllOnMouseUp) {
      host.MaskBox.SelectAll();
    }
    SelectAllOnMouseUp = false;
  }
}
