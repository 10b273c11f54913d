// Stand-in for the input library's classic editors (C1.Win.Input): C1TextBox (a text box whose Value is
// its text converted to DataType, empty as DBNull, invalid text kept at the last valid value),
// C1NumericEdit (numbers only; Up/Down step by one) and C1CheckBox (Value true/false, DBNull when
// indeterminate), with their style settings (font and the colours of each state, shown by the
// control). Written from the parts' callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.Input
{
    public enum ErrorAction { None, Limit, RestoreText, SetValueOnError }

    public enum FormatType { DefaultFormat, Date }

    public class ErrorInfo
    {
        public ErrorAction ErrorAction { get; set; }

        /// <summary>The value a rejected value is replaced by (RestoreText).</summary>
        public object ValueOnError { get; set; }

        /// <summary>Whether a rejected value is reported in a message (this stand-in shows none).</summary>
        public bool ShowErrorMessage { get; set; } = true;
    }

    /// <summary>Colours of one state of an editor part.</summary>
    public class StateColors
    {
        Color _back, _border, _fore;

        /// <summary>Raised when a colour is set (a text box shows its styles again).</summary>
        internal event EventHandler Changed;

        public Color BackColor { get => _back; set { _back = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Color BorderColor { get => _border; set { _border = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Color ForeColor { get => _fore; set { _fore = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class EditorButtonColors
    {
        public StateColors Default { get; } = new StateColors();
        public StateColors Hot { get; } = new StateColors();
        public StateColors Pressed { get; } = new StateColors();
        public StateColors HotPressed { get; } = new StateColors();
        public StateColors Disabled { get; } = new StateColors();
    }

    public class EditorStyles
    {
        public Thickness Border { get; set; } = new Thickness(1);
        public Thickness Padding { get; set; }
        public Thickness Margins { get; set; }
        /// <summary>The text font (the default font when none is given).</summary>
        public Font Font { get => _font ?? Control.DefaultFont; set => _font = value; }
        Font _font;
        public StateColors Default { get; } = new StateColors();
        public StateColors Hot { get; } = new StateColors();
        public StateColors Focused { get; } = new StateColors();
        public StateColors Disabled { get; } = new StateColors();
        public EditorButtonColors Button { get; } = new EditorButtonColors();

        /// <summary>Shows the styles on a control in the state it is in (a font only when one was given,
        /// so a font set on the control stays).</summary>
        internal void Apply(Control c, bool hot)
        {
            if (_font != null && !Equals(c.Font, _font)) c.Font = _font;
            var s = !c.Enabled ? Disabled : c.Focused ? Focused : hot ? Hot : Default;
            var back = s.BackColor.IsEmpty || s.BackColor.A < 255 ? Default.BackColor : s.BackColor;
            var fore = s.ForeColor.IsEmpty ? Default.ForeColor : s.ForeColor;
            if (!back.IsEmpty && back.A == 255 && c.BackColor != back) c.BackColor = back;
            if (!fore.IsEmpty && c.ForeColor != fore) c.ForeColor = fore;
        }
    }

    public enum InitialSelection { None, SelectAll }

    public class DisplayFormatInfo
    {
        readonly C1TextBox _owner;
        internal DisplayFormatInfo(C1TextBox owner) { _owner = owner; }
        public bool EmptyAsNull { get => _owner.EmptyAsNull; set => _owner.EmptyAsNull = value; }
    }

    public class C1TextBox : TextBox
    {
        object _value = DBNull.Value;
        bool _hot;

        public C1TextBox()
        {
            BorderStyle = BorderStyle.FixedSingle;
            // a changed colour shows at once: the invalidated box shows its styles
            foreach (var s in new[] { Styles.Default, Styles.Hot, Styles.Focused, Styles.Disabled }) s.Changed += (o, e) => Invalidate();
        }

        public event EventHandler ValueChanged;

        public Type DataType { get; set; } = typeof(string);
        public bool EmptyAsNull { get; set; }
        public ErrorInfo ErrorInfo { get; } = new ErrorInfo();
        public C1.Win.Input.Styles.TextBoxStyles Styles { get; } = new C1.Win.Input.Styles.TextBoxStyles();

        /// <summary>Display format settings; EmptyAsNull is the box's own.</summary>
        public DisplayFormatInfo DisplayFormat => _displayFormat ?? (_displayFormat = new DisplayFormatInfo(this));
        DisplayFormatInfo _displayFormat;

        /// <summary>What is selected when the box takes the focus (kept; the text box itself decides).</summary>
        public InitialSelection InitialSelection { get; set; }

        /// <summary>Whether Escape is a key for the box (kept; the text box itself decides).</summary>
        public bool AcceptsEscape { get; set; } = true;

        /// <summary>The text as a DataType value (DBNull when empty and EmptyAsNull).</summary>
        public object Value
        {
            get => _value;
            set
            {
                string text = value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
                if (Text != text) Text = text;
                else SetValue(Parse(text, out object v) ? v : _value);
            }
        }

        /// <summary>Takes a theme object of the theme library (this stand-in keeps its own styles).</summary>
        public virtual void ThemeChanged(object newTheme) { }

        bool Parse(string text, out object v)
        {
            v = DBNull.Value;
            if (text.Length == 0) { if (!EmptyAsNull && DataType == typeof(string)) v = ""; return true; }
            try { v = Convert.ChangeType(text, DataType ?? typeof(string), CultureInfo.CurrentCulture); return true; }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return false; }
        }

        void SetValue(object v)
        {
            if (Equals(_value, v)) return;
            _value = v;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Limit keeps the last valid value while the text does not parse
            if (Parse(Text, out object v)) SetValue(v);
            else if (ErrorInfo.ErrorAction != ErrorAction.Limit) SetValue(DBNull.Value);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            ShowStyles();
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); ShowStyles(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); ShowStyles(); }
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); _hot = true; ShowStyles(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); _hot = false; ShowStyles(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); ShowStyles(); }

        void ShowStyles() => Styles.Apply(this, _hot);
    }

    public class C1NumericEdit : C1TextBox
    {
        global::C1.Win.Input.Styles.NumericEditStyles _numericStyles;
        int _updating;
        bool _committing;

        /// <summary>The style settings as the numeric editor's styles (the same settings as C1TextBox.Styles).</summary>
        public new global::C1.Win.Input.Styles.NumericEditStyles Styles => _numericStyles ?? (_numericStyles = new global::C1.Win.Input.Styles.NumericEditStyles(base.Styles));

        /// <summary>Whether OnPostValidated checks the value when the text is left.</summary>
        public PostValidation PostValidation { get; } = new PostValidation();

        public void BeginUpdate() => _updating++;

        public void EndUpdate()
        {
            if (_updating > 0 && --_updating == 0) ApplyStyle();
        }

        /// <summary>Shows the style settings (after the last EndUpdate when an update is open).</summary>
        public void ApplyStyle()
        {
            if (_updating == 0) base.Styles.Apply(this, false);
        }

        /// <summary>The value. With PostValidationType.Rules a value is checked by OnPostValidated
        /// first: one it rejects with SetValueOnError is replaced by ErrorInfo.ValueOnError, one it
        /// rejects with RestoreText by the value before.</summary>
        public new object Value
        {
            get => base.Value;
            set
            {
                if (PostValidation.Validation == PostValidationType.Rules && value != null && !(value is DBNull))
                {
                    var a = new PostValidationEventArgs(Convert.ChangeType(value, DataType ?? typeof(string), CultureInfo.CurrentCulture));
                    OnPostValidated(a);
                    value = a.Succeeded ? a.Value : a.ErrorInfo.ErrorAction == ErrorAction.SetValueOnError ? a.ErrorInfo.ValueOnError
                        : a.ErrorInfo.ErrorAction == ErrorAction.RestoreText ? base.Value : a.Value;
                }
                _committing = true;
                try { base.Value = value; }
                finally { _committing = false; }
            }
        }

        /// <summary>With PostValidationType.Rules the typed text becomes the value when it is left, not
        /// while it is typed.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (PostValidation.Validation != PostValidationType.Rules || _committing) base.OnTextChanged(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (PostValidation.Validation != PostValidationType.Rules) return;
            object typed;
            try { typed = Text.Length == 0 ? DBNull.Value : Convert.ChangeType(Text, DataType ?? typeof(string), CultureInfo.CurrentCulture); }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { typed = base.Value; }
            Value = typed;
        }

        protected virtual void OnPostValidated(PostValidationEventArgs e) { }

        /// <summary>AutoSize sizes the height only: the preferred size keeps the width.</summary>
        public override Size GetPreferredSize(Size proposedSize) => new Size(Width, base.GetPreferredSize(proposedSize).Height);

        public C1NumericEdit()
        {
            DataType = typeof(double);
            TextAlign = HorizontalAlignment.Right;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            var nf = CultureInfo.CurrentCulture.NumberFormat;
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar.ToString() != nf.NumberDecimalSeparator
                && e.KeyChar.ToString() != nf.NegativeSign)
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && !e.Handled)
            {
                decimal v = Value is DBNull ? 0 : Convert.ToDecimal(Value, CultureInfo.CurrentCulture);
                Value = v + (e.KeyCode == Keys.Up ? 1 : -1);
                e.Handled = true;
            }
        }
    }

    public class GlyphStateColors
    {
        public StateColors Default { get; } = new StateColors();
        public StateColors Hot { get; } = new StateColors();
        public StateColors Pressed { get; } = new StateColors();
        public StateColors HotPressed { get; } = new StateColors();
    }

    public class CheckBoxGlyphStyles
    {
        public GlyphStateColors Checked { get; } = new GlyphStateColors();
        public GlyphStateColors Unchecked { get; } = new GlyphStateColors();
    }

    public class CheckBoxTextStyles
    {
        public StateColors Default { get; } = new StateColors();
    }

    public class CheckBoxStateStyles
    {
        public Thickness Border { get; set; }
        public CheckBoxTextStyles Text { get; } = new CheckBoxTextStyles();
        public CheckBoxGlyphStyles Glyph { get; } = new CheckBoxGlyphStyles();
    }

    public class CheckBoxStyles
    {
        public Thickness Margins { get; set; }
        public Thickness Padding { get; set; }
        public Font Font { get; set; }
        public CheckBoxStateStyles Normal { get; } = new CheckBoxStateStyles();
    }

    public class C1CheckBox : CheckBox
    {
        public C1CheckBox()
        {
            CheckStateChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ValueChanged;

        public CheckBoxStyles Styles { get; } = new CheckBoxStyles();

        /// <summary>True or false, DBNull when indeterminate.</summary>
        public object Value
        {
            get => CheckState == CheckState.Indeterminate ? DBNull.Value : (object)Checked;
            set => CheckState = value is bool b ? (b ? CheckState.Checked : CheckState.Unchecked) : ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
        }

        /// <summary>Takes a theme object of the theme library (this stand-in keeps its own styles).</summary>
        public virtual void ThemeChanged(object newTheme) { }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            if (Styles.Font != null && !Equals(Font, Styles.Font)) Font = Styles.Font;
            var c = Styles.Normal.Text.Default;
            if (!c.BackColor.IsEmpty && c.BackColor.A == 255 && BackColor != c.BackColor) BackColor = c.BackColor;
            if (!c.ForeColor.IsEmpty && ForeColor != c.ForeColor) ForeColor = c.ForeColor;
            var p = (Padding)Styles.Padding;
            if (Padding != p) Padding = p;
        }
    }
}

namespace C1.Win.Input.Styles
{
    /// <summary>The text box styles, with the colours of the read-only state as well.</summary>
    public class TextBoxStyles : EditorStyles
    {
        public StateColors Readonly { get; } = new StateColors();
    }
}
