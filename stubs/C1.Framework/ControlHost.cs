// Stand-in for C1.Framework's ControlHostElement and TextBoxElement: elements that put a real WinForms
// control (a TextBox for TextBoxElement) on their XView at the element's content bounds, keep it in
// step with the element's visibility and style, and pass its focus and keys on to the element.
// Written from the parts' callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    public class ControlHostElement : Element
    {
        Control _control;
        bool _hiddenByHost;
        XView _attachedTo;

        /// <summary>True while the element sets the control's font (so font handlers can ignore it).</summary>
        protected bool SettingFont;

        public ControlHostElement()
        {
            HitTestable = true;
        }

        public ControlHostElement(Style style, Control control) : this()
        {
            if (style != null) Style = style;
            Control = control;
        }

        /// <summary>The hosted control.</summary>
        public Control Control
        {
            get => _control;
            set
            {
                if (_control == value) return;
                if (_control != null)
                {
                    _control.GotFocus -= OnControlGotFocus;
                    _control.SizeChanged -= OnControlSizeChanged;
                    _control.Parent?.Controls.Remove(_control);
                    _attachedTo?.UnregisterHost(this);
                    _attachedTo = null;
                }
                _control = value;
                if (_control != null)
                {
                    if (_control.Tag == null) _control.Tag = this;     // the control finds its element
                    _control.GotFocus += OnControlGotFocus;
                    _control.SizeChanged += OnControlSizeChanged;
                    ApplyStyle();
                }
                SetDirty();
            }
        }

        void OnControlGotFocus(object sender, EventArgs e)
        {
            var v = HostView;
            if (v != null && Focusable && v.FocusedElement != this) v.SetFocusedElement(this);
        }

        void OnControlSizeChanged(object sender, EventArgs e)
        {
            if (AutoHeight && _control != null && !_placing && _control.Height != ContentBounds.Height) SetDirty();
        }

        bool _placing;

        /// <summary>Gives the control the element's font, colours and enabled state.</summary>
        public virtual void ApplyStyle()
        {
            if (_control == null) return;
            SettingFont = true;
            try { _control.Font = GetFont(this); }
            finally { SettingFont = false; }
            var s = RenderStyle;
            if (!s.ForeColor.IsEmpty) _control.ForeColor = s.ForeColor;
            Color back = s.BackColor;
            if (!back.IsEmpty && back.A == 255) _control.BackColor = back;
        }

        /// <summary>Places the control at the element's content bounds on the host view, shown while the
        /// element is visible.</summary>
        public virtual void UpdateControlBounds()
        {
            var v = HostView;
            if (_control == null) return;
            if (v == null)
            {
                if (_attachedTo != null) { _attachedTo.UnregisterHost(this); _attachedTo = null; }
                if (_control.Parent is XView) { _control.Parent.Controls.Remove(_control); }
                return;
            }
            bool attach = _attachedTo != v;
            if (attach)
            {
                _attachedTo?.UnregisterHost(this);
                _attachedTo = v;
                v.RegisterHost(this);
            }
            bool added = _control.Parent != v;
            if (added) v.Controls.Add(_control);
            if (attach && !_control.Visible) _hiddenByHost = true;     // a control kept hidden until placed shows once placed
            if (attach) ApplyStyle();
            Rectangle r = ContentBounds;
            Rectangle vb = ViewBounds;
            r.Offset(vb.Location);
            _placing = true;
            try
            {
                if (_control.Bounds != r) _control.Bounds = r;
            }
            finally { _placing = false; }
            bool show = IsVisible && r.Width > 0 && r.Height > 0;
            if (!show && _control.Visible) { _control.Visible = false; _hiddenByHost = true; }
            else if (show && _hiddenByHost) { _control.Visible = true; _hiddenByHost = false; }
            if (_control.Enabled != IsEnabled) _control.Enabled = IsEnabled;
            // an element focused before its control was placed (020's in-place subject editor) hands
            // the focus on now
            if (added && show && Focused) _control.Focus();
        }

        internal void Detach()
        {
            if (_control != null && _control.Parent is XView v && v == _attachedTo) v.Controls.Remove(_control);
            _attachedTo = null;
        }

        internal override Size MeasureContent(Graphics g, int maxWidth)
        {
            if (_control == null) return Size.Empty;
            Size pref = _control.GetPreferredSize(Size.Empty);
            return new Size(AutoWidth ? pref.Width : ContentBounds.Width, AutoHeight ? pref.Height : ContentBounds.Height);
        }

        protected override void LayoutChildren(Graphics g)
        {
            base.LayoutChildren(g);
            UpdateControlBounds();
        }

        public override void Render(Graphics g, Rectangle r)
        {
            base.Render(g, r);
            UpdateControlBounds();
        }

        public override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (_control != null && _control.CanFocus && !_control.ContainsFocus) _control.Focus();
        }

        protected override void OnStateChanged(ElementFlags flags)
        {
            base.OnStateChanged(flags);
            if (((flags & ElementFlags.Enabled) != 0) != Enabled)
            {
                ApplyStyle();
                // an element not laid out yet has no bounds to give its control: its layout places it
                if (!IsDirty) UpdateControlBounds();
                else if (_control != null) _control.Enabled = IsEnabled;
            }
        }
    }

    /// <summary>Hosts a TextBox made by CreateTextBoxControl; its text, keys and focus go to the element.</summary>
    public class TextBoxElement : ControlHostElement
    {
        /// <summary>A text box whose Tab and Shift+Tab move the focus between the elements of its XView.</summary>
        public class TextBoxWithTabHandling : TextBox
        {
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if ((keyData & Keys.KeyCode) == Keys.Tab && (keyData & (Keys.Control | Keys.Alt)) == 0 && Parent is XView v
                    && v.MoveElementFocus((keyData & Keys.Shift) == 0))
                    return true;
                return base.ProcessDialogKey(keyData);
            }
        }

        public TextBoxElement()
        {
            Focusable = true;
            Control = CreateTextBoxControl();
        }

        public TextBoxElement(Style style) : this() { Style = style; }

        /// <summary>Raised after the text changed (after OnTextChanged).</summary>
        public event EventHandler AfterTextChanged;

        /// <summary>Creates the hosted text box.</summary>
        protected virtual TextBox CreateTextBoxControl() => new TextBoxWithTabHandling { BorderStyle = BorderStyle.None };

        public TextBox TextBox => Control as TextBox;

        public string Text
        {
            get => TextBox?.Text ?? "";
            set { if (TextBox != null) TextBox.Text = value ?? ""; }
        }

        TextBox _hooked;

        internal void Hook()
        {
            var tb = TextBox;
            if (tb == _hooked) return;
            if (_hooked != null)
            {
                _hooked.TextChanged -= OnBoxTextChanged;
                _hooked.KeyDown -= OnBoxKeyDown;
                _hooked.KeyUp -= OnBoxKeyUp;
                _hooked.KeyPress -= OnBoxKeyPress;
                _hooked.LostFocus -= OnBoxLostFocus;
                _hooked.MouseDown -= OnBoxMouseDown;
                _hooked.MouseUp -= OnBoxMouseUp;
            }
            _hooked = tb;
            if (tb != null)
            {
                tb.TextChanged += OnBoxTextChanged;
                tb.KeyDown += OnBoxKeyDown;
                tb.KeyUp += OnBoxKeyUp;
                tb.KeyPress += OnBoxKeyPress;
                tb.LostFocus += OnBoxLostFocus;
                tb.MouseDown += OnBoxMouseDown;
                tb.MouseUp += OnBoxMouseUp;
            }
        }

        // clicks on the text box reach the element too (after the box has placed its caret)
        void OnBoxMouseDown(object sender, MouseEventArgs e) => OnMouseDown(e);
        void OnBoxMouseUp(object sender, MouseEventArgs e) => OnMouseUp(e);

        void OnBoxTextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
            AfterTextChanged?.Invoke(this, e);
        }

        void OnBoxKeyDown(object sender, KeyEventArgs e) => OnKeyDown(e);
        void OnBoxKeyUp(object sender, KeyEventArgs e) => OnKeyUp(e);
        void OnBoxKeyPress(object sender, KeyPressEventArgs e) => OnKeyPress(e);

        void OnBoxLostFocus(object sender, EventArgs e)
        {
            var v = HostView;
            if (v != null && v.FocusedElement == this && !v.ContainsFocus) v.SetFocusedElement(null);
        }

        public override void UpdateControlBounds()
        {
            Hook();
            base.UpdateControlBounds();
        }

        internal override Size MeasureContent(Graphics g, int maxWidth)
        {
            Hook();
            var tb = TextBox;
            if (tb == null) return Size.Empty;
            Font f = GetFont(this);
            Size text = TextRenderer.MeasureText(g, string.IsNullOrEmpty(tb.Text) ? "W" : tb.Text, f);
            int h = tb.Multiline ? Math.Max(text.Height, ContentBounds.Height) : f.Height + 2;
            return new Size(AutoWidth ? text.Width + 4 : ContentBounds.Width, AutoHeight ? h : ContentBounds.Height);
        }
    }
}
