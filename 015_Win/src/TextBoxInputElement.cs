/*
 * Hosts a single-line WinForms TextBox inside an input-panel element and turns its edits into
 * commit, cancel and validation events on the owning component. Initialize subscribes to the
 * TextBox events, and their handlers pass clicks, keys and mouse actions on to the component or
 * panel. User typing sets IsEditingText. Enter validates and commits, Escape restores
 * committedText, and validation on leaving also commits once it is not cancelled. SetText replaces
 * the text without starting an edit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using C1.Win.InputPanel;
using System.Drawing.Drawing2D;
using C1.Framework;
using System.ComponentModel;
internal class TextBoxInputElement : XInputElement
{
    /// <summary>
    /// The child element that owns the actual TextBox. It is created in Initialize, and every
    /// member that touches the TextBox goes through it.
    /// </summary>
    private EditorElement editor;
    private HorizontalAlignment textAlignment;
    /// <summary>
    /// Last accepted text, which Escape restores. It is set by CommitText and SetText, and also on
    /// editor focus when no edit is in progress.
    /// </summary>
    private string committedText;
    internal TextBoxInputElement(InputTextBox owner) : base(owner)
    {
    }
    /// <summary>
    /// Sets up a single-line TextBox capped at 250 characters that takes neither Tab nor Return and
    /// is not a tab stop itself, then wires the handlers below.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        this.editor = new EditorElement(this);
        this.Children.Add(this.editor);
        TextBox textBox = this.editor.TextBox;
        textBox.MaxLength = 250;
        textBox.AcceptsTab = false;
        textBox.TabStop = false;
        textBox.AcceptsReturn = false;
        textBox.Multiline = false;
        textBox.Click += this.OnTextBoxClick;
        textBox.DoubleClick += this.OnTextBoxDoubleClick;
        textBox.TextChanged += this.OnTextBoxTextChanged;
        textBox.GotFocus += this.OnTextBoxGotFocus;
        textBox.LostFocus += this.OnTextBoxLostFocus;
        textBox.KeyDown += this.OnTextBoxKeyDown;
        textBox.KeyUp += this.OnTextBoxKeyUp;
        textBox.KeyPress += this.OnTextBoxKeyPress;
        textBox.MouseDown += this.OnTextBoxMouseDown;
        textBox.MouseMove += this.OnTextBoxMouseMove;
        textBox.MouseUp += this.OnTextBoxMouseUp;
    }
    protected override Control HostedControl
    {
        get
        {
            return this.editor.TextBox;
        }
    }
    /// <summary>
    /// Only an actual change triggers ReapplyTheme; ApplyStyle reads this value to align the editor
    /// style.
    /// </summary>
    internal HorizontalAlignment TextAlignment
    {
        get
        {
            return this.textAlignment;
        }
        set
        {
            if (this.textAlignment != value)
            {
                this.textAlignment = value;
                this.ReapplyTheme();
            }
        }
    }
    internal TextBox EditorTextBox
    {
        get
        {
            return this.editor.TextBox;
        }
    }
    internal bool ReadOnly
    {
        get
        {
            return this.editor.ReadOnly;
        }
        set
        {
            this.editor.ReadOnly = value;
        }
    }
    internal string InitialText
    {
        get
        {
            return this.editor.TextValue;
        }
        set
        {
            this.editor.TextValue = value;
        }
    }
    internal InitialSelection InitialSelectionMode
    {
        get
        {
            return this.editor.InitialSelection;
        }
        set
        {
            this.editor.InitialSelection = value;
        }
    }
    /// <summary>
    /// Returns -1 when the editor sizes its height automatically; ElementWidth below follows the
    /// same rule for width.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            if (!this.editor.AutoHeight)
            {
                return this.editor.Height;
            }
            return -1;
        }
        set
        {
            this.editor.Height = value;
        }
    }
    internal override int ElementWidth
    {
        get
        {
            if (!this.editor.AutoWidth)
            {
                return this.editor.Width;
            }
            return -1;
        }
        set
        {
            this.editor.Width = value;
        }
    }
    internal override Element RootElement
    {
        get
        {
            return this.editor;
        }
    }
    /// <summary>
    /// After normal rendering, draws an underline for the editor and tells it whether the TextBox
    /// currently has focus.
    /// </summary>
    public override void Render(Graphics graphics, Rectangle bounds)
    {
        base.Render(graphics, bounds);
        this.DrawEditorUnderline(graphics, bounds, this.EditorTextBox.Focused);
    }
    /// <summary>
    /// Handles only the TextBoxElement style. A disabled box uses the disabled colors. An enabled
    /// box uses the box colors, with the hot border when the editor is focused or the element is
    /// hot.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        StyleColorSet colors = ((StyleContext)style.Owner).InputStyle.ColorSet;
        if (style.Name == "TextBoxElement")
        {
            style.Border = new Thickness(1, 1, 1, 1);
            if (!this.IsEnabled)
            {
                style.BackBrushProvider = colors.GetBrushProvider(StyleColor.BoxDisabledBackground);
                style.ForeColor = colors[StyleColor.BoxDisabledText];
                style.BorderBrush = colors.GetBrush(StyleColor.BoxDisabledBorder);
            }
            else
            {
                style.BackBrushProvider = colors.GetBrushProvider(StyleColor.BoxBackground);
                style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.BoxText]);
                style.BorderBrush = colors.GetBrush(this.IsEditorFocused || this.IsHot ? StyleColor.BoxHotBorder : StyleColor.BoxBorder);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Builds the editor style from TextBoxElement and maps textAlignment to a top-anchored
    /// alignment, so Right becomes TopRight.
    /// </summary>
    internal override void ApplyStyle(StyleContext context)
    {
        this.EnsureInnerObjectCreated();
        StyleResolver resolver = InputComponent.StyleResolver;
        base.Style = resolver.CreateElementStyle(this, context[XCoreStyles.TopAlignedContents]);
        Style editorStyle = resolver.CreateStyle(context[XElementStyles.TextBoxElement], true);
        switch (this.textAlignment)
        {
            case HorizontalAlignment.Left:
                editorStyle.HorizontalAlignment = Alignment.TopLeft;
                break;
            case HorizontalAlignment.Right:
                editorStyle.HorizontalAlignment = Alignment.TopRight;
                break;
            case HorizontalAlignment.Center:
                editorStyle.HorizontalAlignment = Alignment.TopCenter;
                break;
        }
        this.editor.Style = editorStyle;
    }
    /// <summary>
    /// Refresh here only invalidates the element so that it is repainted.
    /// </summary>
    internal override void Refresh()
    {
        this.Invalidate();
    }
    /// <summary>
    /// Repaints when Enabled differs from bit 16 of flags, and only once the editor exists.
    /// </summary>
    protected override void OnStateChanged(Element.ElementFlags flags)
    {
        if (this.editor != null && this.Enabled ^ ((int)flags & 16) == 16)
        {
            base.Invalidate();
        }
    }
    /// <summary>
    /// Validated is set first. Validation then runs only if an edit is open or an earlier
    /// validation was cancelled. A cancel turns ValidationPending back on and Validated off, so the
    /// next attempt runs again. A pass commits any open edit.
    /// </summary>
    public override void OnValidating(CancelEventArgs e)
    {
        this.Validated = true;
        if (this.IsEditingText || this.ValidationPending)
        {
            this.ValidationPending = false;
            base.OnValidating(e);
            if (e.Cancel)
            {
                this.ValidationPending = true;
                this.Validated = false;
                return;
            }
            if (this.IsEditingText)
            {
                this.CommitText();
            }
        }
    }
    /// <summary>
    /// While an edit is open, Enter and Escape count as input keys so they reach the element's key
    /// handling instead of the dialog.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        if (this.IsEditingText)
        {
            if (keyData == Keys.Enter || keyData == Keys.Escape)
            {
                return true;
            }
        }
        return base.IsInputKey(keyData);
    }
    /// <summary>
    /// Raises the component's GotFocus unless the host panel suppresses focus events, then moves
    /// keyboard focus into the TextBox.
    /// </summary>
    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        C1InputPanel panel = base.HostControl as C1InputPanel;
        if (panel == null || !panel.SuppressFocusEvents)
        {
            this.InputComponent.RaiseGotFocus();
        }
        this.editor.TextBox.Focus();
    }
    public override void OnLostFocus(EventArgs e)
    {
        this.RaiseLostFocus(e);
        this.InputComponent.RaiseLostFocus();
    }
    /// <summary>
    /// Ends the edit and records the TextBox text as committed before EditCommitted is raised.
    /// </summary>
    private void CommitText()
    {
        this.IsEditingText = false;
        this.committedText = this.EditorTextBox.Text;
        this.InputComponent.RaiseEditCommitted();
    }
    /// <summary>
    /// Writes committedText back through the component only if the text differs. IsEditingText is
    /// cleared after that write, so it ends false even if the write raises TextChanged. Then
    /// EditCanceled is raised and the initial selection is reapplied.
    /// </summary>
    private void RevertText()
    {
        if (this.EditorTextBox.Text != this.committedText)
        {
            this.InputComponent.Text = this.committedText;
        }
        this.IsEditingText = false;
        this.InputComponent.RaiseEditCanceled();
        this.editor.ApplyInitialSelection();
    }
    /// <summary>
    /// Raises the component's Validating with a fresh CancelEventArgs. A cancel leaves Validated
    /// false and keeps the edit open. Otherwise it commits when asked and then raises Validated.
    /// Escape passes false, so the reverted text is validated but not committed again.
    /// </summary>
    private void ValidateEdit(bool commit)
    {
        this.Validated = true;
        CancelEventArgs cancelArgs = new CancelEventArgs(false);
        this.InputComponent.RaiseValidating(cancelArgs);
        if (cancelArgs.Cancel)
        {
            this.Validated = false;
            return;
        }
        if (commit)
        {
            this.CommitText();
            this.editor.ApplyInitialSelection();
        }
        this.InputComponent.RaiseValidated(EventArgs.Empty);
    }
    /// <summary>
    /// Stores the new text as committed and wraps the assignment in IsSettingText, so
    /// OnTextBoxTextChanged does not treat it as a user edit.
    /// </summary>
    internal void SetText(string text)
    {
        this.committedText = text;
        this.IsEditingText = false;
        this.IsSettingText = true;
        this.EditorTextBox.Text = text;
        this.IsSettingText = false;
    }
    private void OnTextBoxClick(object sender, EventArgs args)
    {
        this.InputComponent.RaiseClick(true);
    }
    private void OnTextBoxDoubleClick(object sender, EventArgs args)
    {
        this.InputComponent.RaiseDoubleClick(true);
    }
    private void OnTextBoxTextChanged(object sender, EventArgs args)
    {
        // Any change not made through SetText starts an edit; TextChanged is raised either way.
        if (!this.IsSettingText)
        {
            this.IsEditingText = true;
        }
        this.InputComponent.RaiseTextChanged();
    }
    /// <summary>
    /// Component handlers run first and can mark the key handled to skip the steps below. Delete
    /// with no selection in a single-line box selects the character after the caret; with the caret
    /// at 2 in five characters it selects index 2, and at 5 nothing happens. Enter and Escape are
    /// marked handled even when no edit is open.
    /// </summary>
    private void OnTextBoxKeyDown(object sender, KeyEventArgs args)
    {
        this.InputComponent.RaiseKeyDown(args);
        if (!args.Handled)
        {
            if (args.KeyData == Keys.Delete)
            {
                TextBox textBox = this.EditorTextBox;
                if (!textBox.Multiline && textBox.SelectionLength == 0 && textBox.SelectionStart < textBox.Text.Length)
                {
                    textBox.Select(textBox.SelectionStart, 1);
                    return;
                }
            }
            else if (args.KeyData == Keys.Enter && !this.EditorTextBox.AcceptsReturn)
            {
                args.Handled = true;
                if (this.IsEditingText)
                {
                    this.ValidateEdit(true);
                    return;
                }
            }
            else if (args.KeyData == Keys.Escape)
            {
                args.Handled = true;
                if (this.IsEditingText)
                {
                    this.RevertText();
                    if (this.ValidationPending)
                    {
                        this.ValidateEdit(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// After the component's handlers, marks the Return character (when returns are not accepted)
    /// and the other character tested here as handled, so the TextBox does not act on them.
    /// </summary>
    private void OnTextBoxKeyPress(object sender, KeyPressEventArgs args)
    {
        this.InputComponent.RaiseKeyPress(args);
        if (!args.Handled)
        {
            if ((short)args.KeyChar == 27 || args.KeyChar == '\r' && !this.EditorTextBox.AcceptsReturn)
            {
                args.Handled = true;
            }
        }
    }
    private void OnTextBoxKeyUp(object sender, KeyEventArgs args)
    {
        this.InputComponent.RaiseKeyUp(args);
    }
    /// <summary>
    /// Ignored while editor focus is suppressed or redirected. On gaining focus it records the text
    /// as committed unless an edit is open, and repaints the border. If no mouse button is down in
    /// the TextBox, the initial selection is applied now. Otherwise it is deferred to the mouse up
    /// through SelectAllOnMouseUp.
    /// </summary>
    private void OnTextBoxGotFocus(object sender, EventArgs args)
    {
        if (this.SuppressEditorFocus || this.IsFocusRedirected())
        {
            return;
        }
        if (!this.IsEditorFocused)
        {
            this.IsEditorFocused = true;
            if (!this.IsEditingText)
            {
                this.committedText = this.EditorTextBox.Text;
            }
            this.Refresh();
        }
        if (!InputUtil.IsMouseDownInControl(this.editor.TextBox))
        {
            this.editor.ApplyInitialSelection();
            return;
        }
        this.SelectAllOnMouseUp = true;
    }
    /// <summary>
    /// Collapses the selection to the start and scrolls there, then repaints if the element was
    /// marked focused.
    /// </summary>
    private void OnTextBoxLostFocus(object sender, EventArgs args)
    {
        TextBox textBox = this.editor.TextBox;
        textBox.Select(0, 0);
        textBox.ScrollToCaret();
        if (this.IsEditorFocused)
        {
            this.IsEditorFocused = false;
            this.Refresh();
        }
    }
    /// <summary>
    /// Mouse events are forwarded to the panel with the TextBox given as the source.
    /// </summary>
    private void OnTextBoxMouseDown(object sender, MouseEventArgs args)
    {
        base.RaisePanelMouseDown(args, this.EditorTextBox);
    }
    private void OnTextBoxMouseMove(object sender, MouseEventArgs args)
    {
        base.RaisePanelMouseMove(args, this.EditorTextBox);
    }
    /// <summary>
    /// Applies the deferred selection only on a left-button release, but clears the flag for any
    /// button so that it cannot fire on a later click.
    /// </summary>
    private void OnTextBoxMouseUp(object sender, MouseEventArgs args)
    {
        base.RaisePanelMouseUp(args, this.EditorTextBox);
        if (args.Button == MouseButtons.Left && this.SelectAllOnMouseUp)
        {
            this.editor.ApplyInitialSelection();
        }
        this.SelectAllOnMouseUp = false;
    }
}
