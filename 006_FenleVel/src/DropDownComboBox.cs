/*
 * Builds a combo box from a theme-painted body, the base class's Editor, an arrow button and a
 * borderless topmost form that hosts an owner-drawn list. The list's Items and SelectedIndex serve
 * as the combo's items and selection. The value is the editor text, or the selected item in
 * DropDownList style. The list opens from the arrow, from Alt+Up or Alt+Down, or from a click in
 * DropDownList style. It closes on commit, on Escape, on those same keys or when the popup loses
 * activation. A nestable suppress counter on the list stops selections made in code from reaching
 * CommitSelection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Util.Win;

[ToolboxItem(false)]
internal class DropDownComboBox : ThemedControlBase
{
    private DropDownButton _button;
    private DropDownForm _dropDown;
    /// <summary>
    /// int.MinValue means no explicit width is set, and the drop-down then matches the control's
    /// width. Any other value is multiplied by ScaleFactor when the list is shown.
    /// </summary>
    private int _dropDownWidth = int.MinValue;
    /// <summary>
    /// The most rows shown before the list scrolls. Fewer items shrink the drop-down, but never
    /// below one row.
    /// </summary>
    private int _maxVisibleItems = 8;
    private ComboBoxStyle _style = ComboBoxStyle.DropDown;

    public DropDownComboBox()
    {
    }

    private DropDownForm.DropDownListBox DropDownList
    {
        get
        {
            return _dropDown.ListBox;
        }
    }

    /// <summary>
    /// Splits the client area, inset by the renderer's border when ShowBorder is set, into an edit
    /// rectangle and a right-aligned button. The button is as wide as a system vertical scroll bar
    /// times ScaleFactor. For example, a 17-pixel scroll bar at zoom 2 gives a 34-pixel button,
    /// which leaves 166 of a 200-pixel area for editing.
    /// </summary>
    protected void GetLayoutRects(out Rectangle editRect, out Rectangle buttonRect)
    {
        Rectangle rc;

        if (ShowBorder)
        {
            rc = Renderer.GetClientArea(ClientRectangle, ScaleFactor);
        }
        else
        {
            rc = ClientRectangle;
        }

        buttonRect = new Rectangle();
        buttonRect.Width = Utils.Round(SystemInformation.VerticalScrollBarWidth * ScaleFactor);
        buttonRect.Height = rc.Height;
        buttonRect.X = rc.Right - buttonRect.Width;
        buttonRect.Y = rc.Top;

        editRect = rc;
        editRect.Width -= buttonRect.Width;
    }

    protected override void CreateChildControls()
    {
        // Scaling stays suspended while the children are created and parented, and the finally
        // block resumes it even if construction throws.
        SuspendScaling();

        try
        {
            _button = new DropDownButton(this);
            _button.Parent = this;
            // Registers the button's mouse and click events with the base class so they reach this
            // control.
            HookChildEvents(_button);
            _dropDown = new DropDownForm(this);
            base.CreateChildControls();
        }
        finally
        {
            ResumeScaling();
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // The button's handlers are detached before it is disposed. Both fields are then set to
        // null, so HideDropDown treats the drop-down as gone.
        if (_button != null)
        {
            UnhookChildEvents(_button);
            _button.Dispose();
            _button = null;
        }

        if (_dropDown != null)
        {
            _dropDown.Dispose();
            _dropDown = null;
        }
    }

    protected override void OnLayoutChanged()
    {
        Rectangle editRect, buttonRect;
        GetLayoutRects(out editRect, out buttonRect);
        // The button, the editor and the row height all depend on the current zoom, so every
        // layout change recomputes them before repainting.
        _button.SetBounds(buttonRect.X, buttonRect.Y, buttonRect.Width, buttonRect.Height);
        Editor.UpdateLayout(editRect, ScaleFactor);
        DropDownList.ItemHeight = DropDownList.GetItemHeight();
        Refresh();
    }

    protected override void ProcessKeyDown(KeyEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }

        // Alt+Up or Alt+Down toggles the drop-down. An event that something else has already
        // handled is left alone.
        if (e.Modifiers == Keys.Alt &&
            (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
        {
            e.Handled = true;

            if (_dropDown == null || !_dropDown.Visible)
            {
                ShowDropDown();
                return;
            }

            HideDropDown();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Rectangle editRect, buttonRect;
        GetLayoutRects(out editRect, out buttonRect);
        // Default colors reach the renderer as Color.Empty so it can tell them apart from colors
        // set explicitly. The body shows the selected item's text, and the last flags choose
        // DropDownList drawing and the border.
        Renderer.DrawComboBox(Handle, e.Graphics, ClientRectangle, CurrentState,
            BackColor == Control.DefaultBackColor ? Color.Empty : BackColor,
            ForeColor == Control.DefaultForeColor ? Color.Empty : ForeColor,
            SelectedText, Font, editRect, _style == ComboBoxStyle.DropDownList,
            ScaleFactor, ShowBorder);
    }

    protected override void OnBackColorChanged(EventArgs e)
    {
        base.OnBackColorChanged(e);

        // The list's constructor copies the combo's colors once, and these overrides keep them in
        // step with later changes.
        if (DropDownList != null)
        {
            DropDownList.BackColor = BackColor;
        }
    }

    protected override void OnForeColorChanged(EventArgs e)
    {
        base.OnForeColorChanged(e);

        if (DropDownList != null)
        {
            DropDownList.ForeColor = ForeColor;
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // DropDownList style has no visible editor, so a click anywhere on the control focuses it
        // and opens the list.
        if (_style == ComboBoxStyle.DropDownList)
        {
            Focus();
            ShowDropDown();
        }

        base.OnMouseDown(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        _button.Enabled = Enabled;
        base.OnEnabledChanged(e);
    }

    protected override string GetValue()
    {
        return ValueText;
    }

    protected override void SetValue(object value)
    {
        ValueText = value as string;
    }

    internal void ShowDropDown()
    {
        if (IsReadOnly)
        {
            return;
        }

        int width = _dropDownWidth == int.MinValue
            ? Size.Width
            : Utils.Round(_dropDownWidth * ScaleFactor);
        // The row count is the item count clamped to the range 1 to MaxVisibleItems. With 3 items
        // and the default of 8, the list shows 3 rows; with no items, it shows one empty row.
        int visibleCount = Math.Max(1, Math.Min(MaxVisibleItems, ItemCollection.Count));
        // The extra 2 pixels cover the list's one-pixel FixedSingle border at the top and bottom.
        int height = visibleCount * DropDownList.GetItemHeight() + 2;

        Rectangle screen;

        // With several monitors, the whole virtual desktop bounds the placement. Otherwise the
        // primary working area does, which excludes the taskbar.
        if (SystemInformation.MonitorCount > 1)
        {
            screen = SystemInformation.VirtualScreen;
        }
        else
        {
            screen = SystemInformation.WorkingArea;
        }

        // Location is in parent coordinates, so the point under the control's bottom-left corner
        // is converted to screen space through the parent.
        Point pt = new Point(Location.X, Bottom);
        pt = Parent.PointToScreen(pt);

        if (pt.X + width > screen.Right)
        {
            // If the list would run past the right edge, it shifts left until its right edge meets
            // the screen edge. For example, X 900 with width 200 and screen right 1024 gives X
            // 824.
            pt.X -= pt.X + width - screen.Right;
        }

        if (pt.Y + height > screen.Bottom)
        {
            // If the list would pass the bottom, it opens above the control instead. Y starts at
            // the control's bottom, so subtracting the control's height and the list's height
            // makes the list end at the control's top. For example, bottom 700, control height 21
            // and list height 150 give Y 529.
            pt.Y = pt.Y - Height - height;
        }

        // Matching the editor text against the items only preselects the first exact match.
        // Suppression keeps that selection from being committed back into the editor.
        DropDownList.BeginSuppress();

        try
        {
            if (_style == ComboBoxStyle.DropDown)
            {
                for (int i = 0; i < ItemCollection.Count; i++)
                {
                    if (ItemCollection[i].ToString() == Editor.Text)
                    {
                        DropDownList.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
        finally
        {
            DropDownList.EndSuppress();
        }

        _dropDown.SetBounds(pt.X, pt.Y, width, height);
        _dropDown.Show();
        _dropDown.SetBounds(pt.X, pt.Y, width, height);

        // A selection beyond the first page scrolls the list so the selected item sits on the last
        // visible row. For example, index 10 with 8 rows sets TopIndex to 3, which shows rows 3 to
        // 10.
        if (DropDownList.SelectedIndex >= 0 && DropDownList.SelectedIndex >= visibleCount)
        {
            DropDownList.TopIndex = DropDownList.SelectedIndex - visibleCount + 1;
        }

        if (_style == ComboBoxStyle.DropDownList)
        {
            Refresh();
        }
    }

    internal void HideDropDown()
    {
        if (_dropDown == null)
        {
            return;
        }

        _dropDown.Hide();
        Editor.Focus();
        Refresh();
    }

    internal void CommitSelection()
    {
        // A selection of -1 or one outside the item range leaves the editor and value unchanged.
        if (DropDownList.SelectedIndex >= 0 && DropDownList.SelectedIndex < ItemCollection.Count)
        {
            Editor.Text = ItemCollection[DropDownList.SelectedIndex].ToString();

            // Only DropDownList style raises the value change here. In DropDown style the value is
            // the editor text that was just assigned.
            if (_style == ComboBoxStyle.DropDownList)
            {
                OnValueChanged();
            }

            Refresh();
        }
    }

    /// <summary>
    /// Measures with a temporary TextBox. Height is its preferred height, but at least one
    /// scroll-bar thumb. Width is its preferred width plus one scroll-bar width for the arrow;
    /// empty or null text gives 24 pixels plus that width.
    /// </summary>
    public static Size MeasureTextSize(string text, Font font, bool box)
    {
        Size ret = new Size();

        using (TextBox tb = new TextBox())
        {
            tb.Text = text;
            tb.Font = font;

            if (box)
            {
                tb.BorderStyle = BorderStyle.Fixed3D;
            }
            else
            {
                tb.BorderStyle = BorderStyle.None;
            }

            ret.Height = Math.Max(tb.PreferredSize.Height, SystemInformation.VerticalScrollBarThumbHeight);

            if (text == null || text.Length <= 0)
            {
                ret.Width = 24 + SystemInformation.VerticalScrollBarWidth;
            }
            else
            {
                ret.Width = tb.PreferredSize.Width + SystemInformation.VerticalScrollBarWidth;
            }
        }

        return ret;
    }

    /// <summary>
    /// The combo counts as focused when the control itself, its editor, its list or its button has
    /// focus.
    /// </summary>
    public override bool Focused
    {
        get
        {
            if (base.Focused)
            {
                return true;
            }

            if (Editor != null && Editor.Focused)
            {
                return true;
            }

            if (DropDownList != null && DropDownList.Focused)
            {
                return true;
            }

            if (_button != null && _button.Focused)
            {
                return true;
            }

            return false;
        }
    }

    public int DropDownWidth
    {
        get
        {
            // Returns the explicit width unscaled, or the current control width when none is set.
            if (_dropDownWidth != int.MinValue)
            {
                return _dropDownWidth;
            }

            return Size.Width;
        }
        set
        {
            _dropDownWidth = value;
        }
    }

    public int MaxVisibleItems
    {
        get
        {
            return _maxVisibleItems;
        }
        set
        {
            _maxVisibleItems = value;
        }
    }

    public ComboBoxStyle DropDownStyle
    {
        get
        {
            return _style;
        }
        set
        {
            // Simple style is not supported and falls back to DropDown.
            if (value == ComboBoxStyle.Simple)
            {
                value = ComboBoxStyle.DropDown;
            }

            if (_style == value)
            {
                return;
            }

            _style = value;
            // Only DropDownList style takes focus itself. In DropDown style, focus goes to the
            // visible editor.
            SetStyle(ControlStyles.Selectable, _style == ComboBoxStyle.DropDownList);
            Editor.Visible = _style == ComboBoxStyle.DropDown;

            // If focus was already inside the combo, it moves into the editor that has just become
            // visible.
            if (Editor.Visible && Focused)
            {
                Editor.Focus();
            }

            Refresh();
        }
    }

    public ListBox.ObjectCollection ItemCollection
    {
        get
        {
            return DropDownList.Items;
        }
    }

    public int SelectedIndex
    {
        get
        {
            return DropDownList.SelectedIndex;
        }
        set
        {
            if (DropDownList.SelectedIndex == value)
            {
                return;
            }

            // Valid values run from -1, meaning no selection, to Count-1. Anything else throws.
            if (value < -1 || value >= ItemCollection.Count)
            {
                throw new ArgumentOutOfRangeException("SelectedIndex");
            }

            // Suppressed so the list does not commit by itself. The editor update and a single
            // value-change notification follow explicitly.
            DropDownList.BeginSuppress();

            try
            {
                DropDownList.SelectedIndex = value;
            }
            finally
            {
                DropDownList.EndSuppress();
            }

            if (_style == ComboBoxStyle.DropDown)
            {
                Editor.Text = SelectedText;
            }

            Refresh();
            OnValueChanged();
        }
    }

    public string SelectedText
    {
        get
        {
            if (SelectedIndex >= 0 && SelectedIndex < ItemCollection.Count)
            {
                return ItemCollection[SelectedIndex].ToString();
            }

            return string.Empty;
        }
    }

    public string ValueText
    {
        get
        {
            // In DropDown style the typed text is the value, even when it matches no item.
            if (_style == ComboBoxStyle.DropDown)
            {
                return Editor.Text;
            }

            return SelectedText;
        }
        set
        {
            int index = -1;

            // Selects the first item whose text equals the value, or -1 if none matches. The
            // editor takes the value either way.
            for (int i = 0; i < ItemCollection.Count; i++)
            {
                if (ItemCollection[i].ToString() == value)
                {
                    index = i;
                    break;
                }
            }

            DropDownList.BeginSuppress();

            try
            {
                DropDownList.SelectedIndex = index;
            }
            finally
            {
                DropDownList.EndSuppress();
            }

            Editor.Text = value;
            // The value change is raised on every set, even when nothing changed.
            OnValueChanged();
        }
    }

    private class DropDownButton : Button
    {
        private DropDownComboBox _owner;
        private bool _isPressed;

        public DropDownButton(DropDownComboBox owner)
        {
            _owner = owner;
            // The button never takes focus and is not a tab stop. Pressing it focuses the owner,
            // and UserPaint hands all drawing to the owner's renderer.
            TabStop = false;
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _owner.Renderer.DrawArrow(Handle, e.Graphics,
                ClientRectangle, ButtonState, _owner.ScaleFactor);
        }

        protected override void OnClick(EventArgs e)
        {
            _owner.ShowDropDown();
            base.OnClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _isPressed = true;
            _owner.Focus();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _isPressed = false;
            base.OnMouseUp(e);
        }

        protected ControlVisualState ButtonState
        {
            get
            {
                if (!IsHandleCreated)
                {
                    return ControlVisualState.Normal;
                }

                ControlVisualState state = ControlVisualState.Normal;

                if (_isPressed)
                {
                    state |= ControlVisualState.Pressed;
                }

                if (ControlHelpers.IsMouseOver(this))
                {
                    state |= ControlVisualState.Hot;
                }

                if (!Enabled)
                {
                    state |= ControlVisualState.Disabled;
                }

                return state;
            }
        }
    }

    private class DropDownForm : Form
    {
        private const int WM_NCACTIVATE = 0x86;

        private DropDownComboBox _owner;
        private DropDownListBox _list;

        public DropDownForm(DropDownComboBox owner)
        {
            _owner = owner;
            // The form is borderless, topmost, kept off the taskbar and placed manually by
            // ShowDropDown. KeyPreview lets it see keys before the list does.
            TopMost = true;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            _list = new DropDownListBox(this);
            _list.Parent = this;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (_list != null)
            {
                _list.Dispose();
                _list = null;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            if (_owner != null)
            {
                // Sending WM_NCACTIVATE with a nonzero wParam keeps the owner form's caption drawn
                // as active while this popup holds activation.
                Win32.SendMessage(
                    _owner.FindForm().Handle, WM_NCACTIVATE,
                    (IntPtr)1, IntPtr.Zero);
            }

            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            if (_owner != null)
            {
                // A click anywhere outside the popup deactivates it, which closes the list.
                _owner.HideDropDown();
            }

            base.OnDeactivate(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Alt+Up, Alt+Down and Escape only close the list. Enter or Space first commits the
            // highlighted item and then closes.
            if (e.Modifiers == Keys.Alt &&
                (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                e.Handled = true;

                if (_owner != null)
                {
                    _owner.HideDropDown();
                }

                return;
            }

            if (e.Modifiers == Keys.None &&
                (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space))
            {
                e.Handled = true;

                if (_owner != null)
                {
                    _owner.CommitSelection();
                    _owner.HideDropDown();
                }

                return;
            }

            if (e.Modifiers == Keys.None && e.KeyCode == Keys.Escape)
            {
                e.Handled = true;

                if (_owner != null)
                {
                    _owner.HideDropDown();
                }
            }
        }

        public DropDownComboBox Owner
        {
            get
            {
                return _owner;
            }
        }

        public DropDownListBox ListBox
        {
            get
            {
                return _list;
            }
        }

        [ToolboxItem(false)]
        public class DropDownListBox : System.Windows.Forms.ListBox
        {
            private DropDownForm _form;
            private int _suppress;

            public DropDownListBox(DropDownForm form)
            {
                _form = form;
                BackColor = OwnerCombo.BackColor;
                ForeColor = OwnerCombo.ForeColor;
                BorderStyle = BorderStyle.FixedSingle;
                Dock = DockStyle.Fill;
                // Turning IntegralHeight off keeps the list at exactly the height ShowDropDown
                // computes. Owner drawing at a fixed row height lets OnDrawItem scale the text.
                IntegralHeight = false;
                DrawMode = DrawMode.OwnerDrawFixed;
                ItemHeight = GetItemHeight();
            }

            protected override void OnSelectedIndexChanged(EventArgs e)
            {
                // A selection set while suppressed neither commits nor raises
                // SelectedIndexChanged. Other changes, such as arrow-key moves, commit at once.
                if (IsSuppressed)
                {
                    return;
                }

                OwnerCombo.CommitSelection();
                base.OnSelectedIndexChanged(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                // Releasing the mouse over the list commits the hovered item and closes the list.
                OwnerCombo.CommitSelection();
                OwnerCombo.HideDropDown();
                base.OnMouseUp(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                // The hovered row is the pointer's Y divided by the row height, plus the first
                // visible row. For example, Y 45 with 19-pixel rows and TopIndex 4 gives row 6.
                int index = e.Y / GetItemHeight() + TopIndex;

                if (index < 0 || index >= Items.Count)
                {
                    return;
                }

                // Hovering only highlights a row. Suppression keeps it from committing until the
                // mouse button is released.
                BeginSuppress();

                try
                {
                    SelectedIndex = index;
                }
                finally
                {
                    EndSuppress();
                }

                base.OnMouseMove(e);
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                e.DrawBackground();

                // Text is drawn with a font scaled by the owner's zoom, inset 3 pixels from the
                // left and centred vertically in the row.
                using (SolidBrush brush = new SolidBrush(e.ForeColor))
                using (Font font = new Font(e.Font.FontFamily,
                    (float)(OwnerCombo.Font.Size * OwnerCombo.ScaleFactor),
                    e.Font.Style, e.Font.Unit, e.Font.GdiCharSet))
                {
                    if (e.Index >= 0 && e.Index < Items.Count)
                    {
                        string text = Items[e.Index].ToString();
                        SizeF size = e.Graphics.MeasureString(text, font,
                            PointF.Empty, StringFormat.GenericTypographic);
                        PointF pt = new PointF(e.Bounds.Left + 3,
                            e.Bounds.Top + (e.Bounds.Height - size.Height) / 2f);
                        e.Graphics.DrawString(text, font, brush, pt);
                    }
                }

                base.OnDrawItem(e);
            }

            protected bool IsSuppressed
            {
                get
                {
                    return _suppress != 0;
                }
            }

            internal int GetItemHeight()
            {
                using (Graphics g = CreateGraphics())
                {
                    // Row height is the measured height of a sample string that has both tall and
                    // descending letters, scaled by zoom, plus 4 pixels of padding.
                    SizeF size = g.MeasureString("Wg", OwnerCombo.Font,
                        PointF.Empty, StringFormat.GenericTypographic);
                    return Utils.Round(size.Height * OwnerCombo.ScaleFactor) + 4;
                }
            }

            internal void BeginSuppress()
            {
                // Works as a counter, so nested suppressions stay in force until every Begin call
                // is matched by an End call.
                _suppress++;
            }

            internal void EndSuppress()
            {
                _suppress--;
            }

            public DropDownForm Host
            {
                get
                {
                    return _form;
                }
            }

            public DropDownComboBox OwnerCombo
            {
                get
                {
                    return _form.Owner;
                }
            }
        }
    }
}
