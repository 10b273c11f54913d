/*
 * A rule-condition input that puts a LanmeTia expression editor in a row panel, next to a picker
 * button that opens the rule holder's full editor dialog. The constructor reaches into the editor
 * for its RichTextBox and wires focus and mouse events so the row's pressed and hot states follow
 * it. While the text box has focus, a timer raises EndEdit once a second, with a final raise on
 * Leave. ApplyStyles copies themed font and colors into the editor and sizes the row from measured
 * text height. An invalid expression repaints every state with the text-box Invalid style, and
 * Dispose unhooks the handlers it added.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.ExpressionEditor;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class ExpressionEditorElement : StyledRowPanel, ITextRuleEditor, IStyledControl, IAccessibleItem, IDisposable
{
    private AccessibleObject accessibleObject;
    private string name;
    private IRuleHolder ruleHolder;
    private ControlHostElement hostElement;
    private RichTextBox textBox;
    private LanmeTia expressionEditor;
    private IRuleEditorSurface editorSurface;
    private Timer endEditTimer;
    /// <summary>
    /// True while the picker dialog is open. The Text setter ignores writes during that time.
    /// </summary>
    private bool isPicking;
    /// <summary>
    /// Milliseconds between repeated EndEdit raises while the text box has focus.
    /// </summary>
    private const int EndEditInterval = 1000;
    private const int TextHeightPadding = 2;

    public event EventHandler EndEdit;

    public ExpressionEditorElement(IRuleHolder ruleEngine)
    {
        this.ruleHolder = ruleEngine;
        this.endEditTimer = new Timer();
        this.endEditTimer.Interval = ExpressionEditorElement.EndEditInterval;
        this.endEditTimer.Tick += this.endEditTimer_Tick;
        base.EqualizeWidths = true;
        this.expressionEditor = new LanmeTia();
        // Margins, padding, border, error box, engine and text-box settings are all applied
        // between BeginInit and EndInit.
        this.expressionEditor.BeginInit();
        this.expressionEditor.Theme.Editor.Margins = (Thickness)0;
        this.expressionEditor.Theme.Editor.Padding = (Thickness)0;
        this.expressionEditor.Theme.Editor.Border = (Thickness)0;
        this.expressionEditor.ShowErrorBox = false;
        this.ApplyEngine();
        // The text box is found by walking the editor's first child control: its XView element,
        // then that element's first child host, then the hosted control. The casts assume that
        // structure.
        this.textBox = (RichTextBox)((ControlHostElement)((XView)((System.Windows.Forms.Control)this.expressionEditor).Controls[0]).Element.Children[0]).Control;
        this.textBox.WordWrap = false;
        this.textBox.ScrollBars = RichTextBoxScrollBars.None;
        this.textBox.Enter += this.textBox_Enter;
        this.textBox.Leave += this.textBox_Leave;
        this.textBox.MouseEnter += this.Element_MouseEnter;
        this.textBox.MouseLeave += this.Element_MouseLeave;
        this.expressionEditor.EndInit();
        this.hostElement = new ControlHostElement();
        this.hostElement.Control = this.expressionEditor;
        Children.Add(this.hostElement);
        // The picker button shows an 18-pixel tooltip-caption icon.
        this.EditorSurface = new ExpressionPickerButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.TooltipCaption, 18))
        {
            Name = "Expression Picker",
            ToolTipText = Strings.ToolTip.ExpressionButton
        };
        this.EditorSurface.Clicked += this.Button_Click;
        // Separate state styles are created so SetInvalid and SetValid can recolor each state on
        // its own.
        this.Style = new C1.Framework.Style();
        this.Style.Hot = new C1.Framework.Style();
        this.Style.Pressed = new C1.Framework.Style();
        this.Style.HotPressed = new C1.Framework.Style();
        this.Style.Disabled = new C1.Framework.Style();
    }

    public bool IsValid
    {
        get
        {
            return this.expressionEditor.IsValid;
        }
        set
        {
            if (this.IsValid)
            {
                this.SetValid();
            }
            else
            {
                this.SetInvalid();
            }
        }
    }

    public string Text
    {
        get
        {
            return this.expressionEditor.Expression;
        }
        set
        {
            // A null expression is stored as an empty string.
            if (value == null)
            {
                value = string.Empty;
            }

            if (this.isPicking)
            {
                return;
            }

            this.expressionEditor.Expression = value;
        }
    }

    public IRuleEditorSurface EditorSurface
    {
        get
        {
            return editorSurface;
        }

        set
        {
            // Assigning the current surface does nothing. Otherwise the old surface is removed
            // from Children before the new one is added.
            if (editorSurface != value)
            {
                if (editorSurface != null)
                {
                    Children.Remove(editorSurface);
                }

                editorSurface = value;
                Children.Add(editorSurface);
            }
        }
    }

    public TextBoxBase TextBox
    {
        get
        {
            return this.textBox;
        }
    }

    public void ApplyEngine()
    {
        // The holder's current engine and lexer are passed to the editor. Call this again when
        // they change.
        this.expressionEditor.SetCustomEngine(this.ruleHolder.Engine, this.ruleHolder.Lexer);
    }

    private void Button_Click(object sender, EventArgs e)
    {
        this.isPicking = true;
        string expression = this.Text;
        // The dialog edits a copy of the current expression. Only OK writes it back.
        if (this.ruleHolder.ShowEditor(ref expression) == DialogResult.OK)
        {
            // The flag must be cleared before the assignment, because the Text setter drops writes
            // while it is set.
            this.isPicking = false;
            this.Text = expression;
        }
        this.isPicking = false;
    }

    private void SetInvalid()
    {
        if (base.CurrentStyles != null)
        {
            StateElementStyle invalidStyle = base.CurrentStyles.TextBoxes.Invalid;
            invalidStyle.ApplyToStyle(this.Style);
            invalidStyle.ApplyToStyle(this.Style.Hot);
            invalidStyle.ApplyToStyle(this.Style.Pressed);
            invalidStyle.ApplyToStyle(this.Style.HotPressed);
            // SetDirty is called only when the element is not already dirty.
            if (! base.IsDirty)
            {
                base.SetDirty(true);
            }
        }
    }

    private void SetValid()
    {
        if (base.CurrentStyles != null)
        {
            // The theme styles are applied again, so the normal, hot, pressed and hot-pressed
            // states are all restored from the theme.
            base.ApplyStyles(base.CurrentStyles);
            // The text-box theme style is applied to the normal state last, over what ApplyStyles
            // set.
            var stateElementStyle = CreateThemeStyle(base.CurrentStyles);
            if (stateElementStyle != null)
            {
                stateElementStyle.ApplyToStyle(this.Style);
            }

            if (!base.IsDirty)
            {
                base.SetDirty(true);
            }
        }
    }

    private void textBox_Enter(object sender, EventArgs e)
    {
        // While focused, the timer raises EndEdit every second so listeners follow the
        // text as it is typed.
        this.endEditTimer.Start();
        // The row is shown as pressed for as long as the text box has focus.
        this.IsPressed = true;
    }

    private void textBox_Leave(object sender, EventArgs e)
    {
        // Stopping the timer and raising once on Leave ensures listeners see the final text.
        this.endEditTimer.Stop();
        this.RaiseEndEdit();
        this.IsPressed = false;
    }

    private void endEditTimer_Tick(object sender, EventArgs e)
    {
        this.RaiseEndEdit();
    }

    private void RaiseEndEdit()
    {
        EndEdit?.Invoke(this, EventArgs.Empty);
    }

    private void Element_MouseEnter(object sender, EventArgs e)
    {
        this.IsHot = true;
    }

    private void Element_MouseLeave(object sender, EventArgs e)
    {
        this.IsHot = false;
    }

    public override void ApplyStyles(RulesManagerStyles theme)
    {
        base.ApplyStyles(theme);

        // The invalid style is applied after the base theme so its colors win, and the lines below
        // then copy those colors into the editor.
        if (!IsValid)
        {
            SetInvalid();
        }

        if (theme != null)
        {
            this.expressionEditor.Font = this.Style.Font;
            this.expressionEditor.BackColor = this.Style.BackColor;
            this.expressionEditor.Theme.Editor.BackColor = this.Style.BackColor;
            this.expressionEditor.Theme.Editor.Font = this.Style.Font;
            this.expressionEditor.Theme.Editor.ForeColor = this.Style.ForeColor;
        }
        // The editor height is the measured text height plus 2, then DPI-scaled; a 15-pixel text
        // height becomes 17 before scaling. If no font is set, Control.DefaultFont is measured.
        var height = DrawingHelpers.DpiScaling.ScaleInt(TextRenderer.MeasureText("TestText", this.Style.Font ?? Control.DefaultFont).Height + 2);
        this.expressionEditor.Height = height;
        // The row height adds the style's margin, padding and border heights to the editor height.
        this.Height = height + Style.Margins.Height + Style.Padding.Height + Style.Border.Height;
    }

    protected override void OnRightToLeftChanged()
    {
        base.OnRightToLeftChanged();
        // The rule holder follows this element's right-to-left setting.
        this.ruleHolder.IsRightToLeft = this.RightToLeft;
    }

    /// <summary>
    /// Empty overrides keep the base mouse-up and lost-capture handling from running for this
    /// element.
    /// </summary>
    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs a)
    {
    }

    public override void OnMouseLostCapture(System.Windows.Forms.MouseEventArgs a)
    {
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles != null ? styles.TextBoxes : null;
    }

    protected override bool IsChildIncluded(Element target)
    {
        // Only the picker button is excluded from what the base panel does with included children.
        return target != this.EditorSurface;
    }

    Element IAccessibleItem.OwnerElement
    {
        get { return this; }
    }

    string IAccessibleItem.Description
    {
        get { return string.Empty; }
    }

    void IAccessibleItem.Select()
    {
        // Select focuses the text box only if needed, then selects all of it. A hidden or disabled
        // element is ignored.
        if (this.IsEnabled && this.IsVisible)
        {
            if (!this.TextBox.Focused)
            {
                this.TextBox.Focus();
            }
            this.TextBox.SelectAll();
        }
    }

    AccessibleRole IAccessibleItem.Role
    {
        get { return AccessibleRole.Text; }
    }

    ArrayList IAccessibleItem.Children
    {
        get { return null; }
    }

    AccessibleObject IAccessibleItem.Accessible
    {
        get
        {
            if (this.accessibleObject == null)
            {
                this.accessibleObject = new TextBoxAccessibleObject(this);
            }

            return this.accessibleObject;
        }
    }

    public string Name
    {
        get
        {
            // If no name has been set, the accessible name falls back to "Expression Editor".
            return name ?? "Expression Editor";
        }
        set { this.name = value; }
    }

    string IAccessibleItem.Value
    {
        get { return this.Text; }
        set
        {
            // Accessible writes are ignored while the element is hidden or disabled.
            if (this.IsVisible && this.IsEnabled)
            {
                this.Text = value;
            }
        }
    }

    AccessibleStates IAccessibleItem.States
    {
        get
        {
            // No state flags are set unless the element is disabled or hidden, which reports
            // Unavailable.
            AccessibleStates accessibleStates = 0;
            if (!this.IsEnabled || !this.IsVisible)
            {
                accessibleStates |= AccessibleStates.Unavailable;
            }
            return accessibleStates;
        }
    }

    void IAccessibleItem.Activate()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing)
    {
        // Every handler subscribed in the constructor is removed before the editor and timer it
        // owns are disposed.
        if (isDisposing)
        {
            if (this.EditorSurface != null)
            {
                this.EditorSurface.Clicked -= this.Button_Click;
            }

            if (this.textBox != null)
            {
                this.textBox.Enter -= this.textBox_Enter;
                this.textBox.Leave -= this.textBox_Leave;
                this.textBox.MouseEnter -= this.Element_MouseEnter;
                this.textBox.MouseLeave -= this.Element_MouseLeave;
            }

            if (this.expressionEditor != null)
            {
                this.expressionEditor.Dispose();
            }

            if (endEditTimer != null)
            {
                endEditTimer.Tick -= this.endEditTimer_Tick;
                endEditTimer.Dispose();
            }
        }
    }

    C1.Framework.Style IStyledControl.Style
    {
        get { return this.Style; }
    }

    bool IStyledControl.Enabled
    {
        get { return this.Enabled; }
        set { this.Enabled = value; }
    }

    bool IStyledControl.Visible
    {
        get { return this.Visible; }
        set { this.Visible = value; }
    }
}
