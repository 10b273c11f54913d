// Stand-in for C1.Framework's content elements: TextElement (measures and draws its text in its
// style's font, colour and alignment), ValueElement, ImageElement, ButtonElement (raises Click),
// RepeatButtonElement (repeats Click while pressed), CheckButtonElement / CheckBoxButtonElement (a
// check glyph and a text that toggle), ProgressBarElement, and the interfaces elements implement.
// Written from the parts' callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>An element that shows a tooltip text.</summary>
    public interface IToolTipElement
    {
        string ToolTipText { get; }
    }

    /// <summary>An element that runs commands (no members are called).</summary>
    public interface ICommandHost { }

    /// <summary>An element reached through a keyboard mnemonic; HandleMnemonic is true when it took the key.</summary>
    public interface IMnemonicElement
    {
        bool HandleMnemonic();
    }

    /// <summary>Something that converts logical (96 DPI) sizes to device units.</summary>
    public interface ISupportDpi
    {
        int LogicalToDeviceUnits(int value);
        Size LogicalToDeviceUnits(Size value);
    }

    /// <summary>Shows a string in its style's font, colour and alignment; auto-sizes to the text.</summary>
    public class TextElement : Element
    {
        string _text;

        public TextElement() { }
        public TextElement(string text) { _text = text; }
        public TextElement(Style style) : base(style) { }
        public TextElement(Style style, string text) : base(style) { _text = text; }

        public virtual string Text
        {
            get => _text;
            set
            {
                if (_text == value) return;
                _text = value;
                SetDirty();
                OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>The value the element shows (its text).</summary>
        public virtual object GetValue() => Text;

        internal virtual string DisplayString => Text;

        internal override Size MeasureContent(Graphics g, int maxWidth)
        {
            var s = RenderStyle;
            int wrapAt = (!AutoWidth || _arranging) && s.WordWrap ? maxWidth : -1;
            return Painter.MeasureText(g, DisplayString, GetFont(this), s, wrapAt);
        }

        public override void RenderContent(Graphics g, Rectangle r)
        {
            var s = RenderStyle;
            Color c = GetForeColor(this, true);
            if (s.ForeBrush is SolidBrush sb && IsEnabled) c = sb.Color;
            Painter.DrawText(g, DisplayString, GetFont(this), c, s, r, RightToLeft);
        }
    }

    /// <summary>Shows a value, formatted with its style's Format.</summary>
    public class ValueElement : TextElement
    {
        object _value;

        public ValueElement() { }
        public ValueElement(Style style) : base(style) { }
        public ValueElement(object value) { _value = value; }
        public ValueElement(Style style, object value) : base(style) { _value = value; }

        public object Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                SetDirty();
            }
        }

        public override string Text
        {
            get => DisplayString;
            set => Value = value;
        }

        public override object GetValue() => _value;

        internal override string DisplayString
        {
            get
            {
                string f = RenderStyle.Format;
                if (_value is IFormattable fv && !string.IsNullOrEmpty(f)) return fv.ToString(f, null);
                return _value?.ToString() ?? "";
            }
        }
    }

    /// <summary>Shows an image per its style's ImageAlignment and ImageScaling; auto-sizes to the image.</summary>
    public class ImageElement : Element
    {
        Image _image;

        public ImageElement() { }
        public ImageElement(Image image) { _image = image; }
        public ImageElement(Style style) : base(style) { }
        public ImageElement(Style style, Image image) : base(style) { _image = image; }

        public override Image Image
        {
            get => _image;
            set
            {
                if (_image == value) return;
                _image = value;
                SetDirty();
            }
        }

        internal override Size MeasureContent(Graphics g, int maxWidth) => _image?.Size ?? Size.Empty;

        public override void RenderContent(Graphics g, Rectangle r)
        {
            var s = RenderStyle;
            if (_image != null) Painter.DrawImage(g, _image, r, s.ImageAlignment, s.ImageScaling);
        }
    }

    /// <summary>A clickable element holding content (text, image, icon or other elements) in a row.
    /// A click (mouse up over it after a press, or Space/Enter while focused) calls OnClick and raises Click.</summary>
    public class ButtonElement : Element
    {
        public ButtonElement()
        {
            HitTestable = true;
        }

        public ButtonElement(Style style) : this() { Style = style; }

        /// <summary>A button showing the given items: strings as text, images, icons and elements.</summary>
        public ButtonElement(params object[] items) : this()
        {
            if (items == null) return;
            foreach (object o in items)
            {
                switch (o)
                {
                    case null: break;
                    case Element e: Children.Add(e); break;
                    case string s: Children.Add(new TextElement(s)); break;
                    case Image img: Children.Add(new ImageElement(img)); break;
                    case C1Icon icon: Children.Add(IconElement.CreateElement(icon)); break;
                    case Style st: Style = st; break;
                    default: Children.Add(new TextElement(o.ToString())); break;
                }
            }
        }

        /// <summary>The text of the button's text element.</summary>
        public string Text
        {
            get => GetTextElement(false)?.Text;
            set
            {
                var t = GetTextElement(value != null);
                if (t != null) t.Text = value;
            }
        }

        public TextElement GetTextElement() => GetTextElement(true);

        /// <summary>The first text element among the children; with create, one is added when there is none.</summary>
        public virtual TextElement GetTextElement(bool create)
        {
            if (HasChildren)
                foreach (Element c in Children)
                    if (c is TextElement t) return t;
            if (!create) return null;
            var te = new TextElement();
            Children.Add(te);
            return te;
        }

        /// <summary>Shows an icon as the button's image.</summary>
        public virtual void SetIcon(C1Icon icon)
        {
            if (HasChildren)
                foreach (Element c in Children.ToArray())
                    if (c is IconElement) Children.Remove(c);
            if (icon != null) Children.Insert(0, IconElement.CreateElement(icon));
        }

        protected override void LayoutChildren(Graphics g)
        {
            if (HasChildren) StackLayout(g, true);
            else base.LayoutChildren(g);
        }

        protected override void AlignChildren(Graphics g) { }

        /// <summary>Called when the button is clicked; raises Click.</summary>
        protected virtual void OnClick() => OnClick(EventArgs.Empty);

        internal override void PerformClickInternal() => OnClick();

        /// <summary>Clicks the button from code.</summary>
        public void PerformClick() => OnClick();

        /// <summary>Enter clicks the focused button.</summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.KeyCode == Keys.Enter && IsEnabled)
            {
                e.Handled = true;
                OnClick();
            }
        }

        /// <summary>Space clicks the focused button when released.</summary>
        public override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (!e.Handled && e.KeyCode == Keys.Space && IsEnabled)
            {
                e.Handled = true;
                OnClick();
            }
        }
    }

    /// <summary>A button that clicks repeatedly while it is held down (after Delay, every Interval ms).</summary>
    public class RepeatButtonElement : ButtonElement
    {
        Timer _timer;

        public RepeatButtonElement() { }
        public RepeatButtonElement(Style style) : base(style) { }

        public int Delay { get; set; } = System.Windows.Forms.SystemInformation.KeyboardDelay * 250 + 250;
        public int Interval { get; set; } = 50;

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || !IsEnabled) return;
            OnClick();
            Stop();
            _timer = new Timer { Interval = Math.Max(1, Delay) };
            _timer.Tick += (s, a) =>
            {
                _timer.Interval = Math.Max(1, Interval);
                if (IsPressed && IsHot && IsEnabled) OnClick();
                else if (!IsPressed) Stop();
            };
            _timer.Start();
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            Stop();
            base.OnMouseUp(e);
        }

        public override void OnMouseLostCapture(MouseEventArgs e)
        {
            Stop();
            base.OnMouseLostCapture(e);
        }

        // the click happened on mouse down (and while held), not again on mouse up
        internal override void PerformClickInternal() { }

        void Stop()
        {
            if (_timer == null) return;
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
        }
    }

    /// <summary>A check glyph (Children[0]) and a text (Children[1]) that toggle Checked when clicked.</summary>
    public class CheckButtonElement : ButtonElement
    {
        readonly ImageElement _glyph;
        readonly TextElement _text;
        CheckState _state;
        int _checkBoxIndex;

        public CheckButtonElement()
        {
            _glyph = new ImageElement { Style = new Style { ImageAlignment = ImageAlignment.MiddleCenter } };
            _text = new TextElement();
            Children.Add(_glyph);
            Children.Add(_text);
            Focusable = true;
        }

        public CheckButtonElement(Style style) : this() { Style = style; }

        public event EventHandler CheckedChanged;

        public bool ThreeState { get; set; }

        public bool Checked
        {
            get => _state != CheckState.Unchecked;
            set => CheckState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        public CheckState CheckState
        {
            get => _state;
            set
            {
                if (_state == value) return;
                _state = value;
                _glyph.SetDirty();
                Invalidate();
                OnCheckedChanged();
            }
        }

        /// <summary>Position of the check glyph among the children (0: before the text).</summary>
        public int CheckBoxIndex
        {
            get => _checkBoxIndex;
            set
            {
                value = Math.Max(0, Math.Min(value, Children.Count - 1));
                if (_checkBoxIndex == value) return;
                _checkBoxIndex = value;
                Children.Remove(_glyph);
                Children.Insert(value, _glyph);
            }
        }

        public override TextElement GetTextElement(bool create) => _text;

        /// <summary>Called after the check state changed; raises CheckedChanged.</summary>
        protected virtual void OnCheckedChanged()
        {
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnClick()
        {
            if (ThreeState)
                CheckState = _state == CheckState.Unchecked ? CheckState.Checked
                    : _state == CheckState.Checked ? CheckState.Indeterminate : CheckState.Unchecked;
            else
                Checked = !Checked;
            base.OnClick();
        }

        /// <summary>The glyph image for the current state.</summary>
        protected virtual Image GetCheckboxImage()
        {
            int size = ScaleToDeviceDPI(13);
            var bmp = new Bitmap(size, size);
            _ownGlyph = bmp;
            using (var g = Graphics.FromImage(bmp))
            {
                ButtonState st = _state == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal;
                if (!IsEnabled) st |= ButtonState.Inactive;
                if (IsPressed) st |= ButtonState.Pushed;
                if (_state == CheckState.Indeterminate) ControlPaint.DrawMixedCheckBox(g, 0, 0, size, size, ButtonState.Checked);
                else ControlPaint.DrawCheckBox(g, 0, 0, size, size, st | ButtonState.Flat);
            }
            return bmp;
        }

        Image _ownGlyph;

        protected override void LayoutChildren(Graphics g)
        {
            var old = _glyph.Image;
            var own = _ownGlyph;
            _ownGlyph = null;
            _glyph.Image = GetCheckboxImage();
            // only the glyphs drawn here are disposed; an override may hand out cached images
            if (old != null && old == own && old != _glyph.Image) old.Dispose();
            base.LayoutChildren(g);
        }

        protected override void OnStateChanged(ElementFlags flags)
        {
            base.OnStateChanged(flags);
            _glyph.SetDirty();
        }
    }

    /// <summary>A check button used in lists and trees.</summary>
    public class CheckBoxButtonElement : CheckButtonElement
    {
        public CheckBoxButtonElement() { }
        public CheckBoxButtonElement(Style style) : base(style) { }
    }

    /// <summary>A bar filled in proportion to Value between Minimum and Maximum, drawn with ProgressStyle.</summary>
    public class ProgressBarElement : Element
    {
        int _min, _max = 100, _value;
        Style _progressStyle;

        public ProgressBarElement() { }
        public ProgressBarElement(Style style) : base(style) { }

        public int Minimum { get => _min; set { _min = value; Invalidate(); } }
        public int Maximum { get => _max; set { _max = value; Invalidate(); } }
        public int Value { get => _value; set { _value = value; Invalidate(); } }

        /// <summary>The style of the filled part.</summary>
        public Style ProgressStyle
        {
            get => _progressStyle ?? (_progressStyle = new Style { BackColor = SystemColors.Highlight });
            set { _progressStyle = value; Invalidate(); }
        }

        public override void RenderContent(Graphics g, Rectangle r)
        {
            if (_max <= _min || r.Width <= 0) return;
            double f = Math.Max(0, Math.Min(1, (double)(_value - _min) / (_max - _min)));
            int w = (int)(r.Width * f);
            if (w <= 0) return;
            var fill = RightToLeft ? new Rectangle(r.Right - w, r.Y, w, r.Height) : new Rectangle(r.X, r.Y, w, r.Height);
            var ps = ResolveStyle(ProgressStyle);
            Painter.FillBackground(g, ps, ps.Margins.Deflate(fill), RightToLeft);
            Painter.DrawBorder(g, ps, ps.Margins.Deflate(fill), RightToLeft);
        }
    }
}
