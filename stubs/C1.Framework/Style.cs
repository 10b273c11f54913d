// Stand-in for C1.Framework.Style and DynamicStyle: a property bag with a parent to inherit from and
// state sub-styles (Hot, Pressed, HotPressed, Disabled); a change raises StyleChanged, which the
// elements that use the style answer with a new layout and paint. Written from the parts' callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>Visual settings of an element. A value that is not set is taken from the parent style
    /// (state sub-styles have their owning style as parent), else from the defaults.</summary>
    public class Style : IDisposable
    {
        static Style _default;
        Dictionary<string, object> _values = new Dictionary<string, object>();
        Style _parent;
        Style _hot, _pressed, _hotPressed, _disabled;
        object _owner;

        public Style() { }

        /// <summary>A named style (the name also serves as the key of dynamic styles).</summary>
        public Style(string name) { Name = name; }

        /// <summary>A dynamic style: each time an element renders with it, the owner (an element) is asked
        /// through UpdateStyle to adjust a DynamicStyle copy; any other owner is handed on in
        /// DynamicStyle.Owner to the elements that update it.</summary>
        public Style(object owner) { _owner = owner; }

        /// <summary>The style every element falls back to.</summary>
        public static Style DefaultStyle => _default ?? (_default = new Style("Default"));

        public event EventHandler StyleChanged;

        protected virtual void OnStyleChanged(EventArgs e)
        {
            StyleChanged?.Invoke(this, e);
        }

        internal Style Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                if (_parent != null) _parent.StyleChanged -= ParentChanged;
                _parent = value;
                if (_parent != null) _parent.StyleChanged += ParentChanged;
                OnStyleChanged(EventArgs.Empty);
            }
        }

        void ParentChanged(object sender, EventArgs e) => OnStyleChanged(e);

        /// <summary>Takes values from a parent without following its changes (per-render copies).</summary>
        internal void InheritFrom(Style parent) => _parent = parent;
        void SubChanged(object sender, EventArgs e) => OnStyleChanged(e);

        /// <summary>The object given to the dynamic-style constructor.</summary>
        public object Owner => _owner ?? _parent?.Owner;
        internal bool IsDynamic => Owner != null;

        // ---------------------------------------------------------------- property bag
        internal bool HasOwnValue(string key) => _values.ContainsKey(key);

        /// <summary>The DPI the style's sizes were last scaled to (96 when never scaled).</summary>
        internal int ScaledDpi { get => _values.TryGetValue("ScaledDpi", out object d) ? (int)d : 96; set => _values["ScaledDpi"] = value; }

        internal bool HasValue(string key) => _values.ContainsKey(key) || (_parent != null && _parent.HasValue(key));

        internal T Get<T>(string key, T dflt)
        {
            for (Style s = this; s != null; s = s._parent)
                if (s._values.TryGetValue(key, out object v)) return (T)v;
            return dflt;
        }

        internal void Set<T>(string key, T value)
        {
            // A disposable value (font, brush, image) is kept only when it is the same object: an equal
            // one may replace one that its owner disposes.
            if (_values.TryGetValue(key, out object old) && (old is IDisposable ? ReferenceEquals(old, value) : Equals(old, value))) return;
            _values[key] = value;
            OnStyleChanged(EventArgs.Empty);
        }

        // ---------------------------------------------------------------- state sub-styles
        Style Sub(ref Style field)
        {
            // a state style (the Hot, Pressed ... of another) has no states of its own: callers walk
            // Hot until null (020's Palette.AdjustForeColor)
            if (field == null && IsStateStyle) return null;
            if (field == null) AttachSub(ref field, new Style());
            return field;
        }

        bool IsStateStyle => _parent != null && (_parent._hot == this || _parent._pressed == this || _parent._hotPressed == this || _parent._disabled == this);

        void AttachSub(ref Style field, Style value)
        {
            if (field != null) { field.StyleChanged -= SubChanged; if (field._parent == this) field._parent = null; }
            field = value;
            if (field != null)
            {
                if (field._parent == null) field._parent = this;
                field.StyleChanged += SubChanged;
            }
            OnStyleChanged(EventArgs.Empty);
        }

        public Style Hot { get => Sub(ref _hot); set => AttachSub(ref _hot, value); }
        public Style Pressed { get => Sub(ref _pressed); set => AttachSub(ref _pressed, value); }
        public Style HotPressed { get => Sub(ref _hotPressed); set => AttachSub(ref _hotPressed, value); }
        public Style Disabled { get => Sub(ref _disabled); set => AttachSub(ref _disabled, value); }

        internal Style HotOrNull => _hot;
        internal Style PressedOrNull => _pressed;
        internal Style HotPressedOrNull => _hotPressed;
        internal Style DisabledOrNull => _disabled;

        // ---------------------------------------------------------------- properties
        public string Name { get => Get<string>("Name", null); set => Set("Name", value); }

        public Color BackColor
        {
            // A background brush provider, once there, holds the colour (its first colour for a gradient).
            get
            {
                for (Style s = this; s != null; s = s._parent)
                {
                    if (s._values.TryGetValue("BackBrushProvider", out object p) && p is BackgroundBrushProvider b) return b.BackColor;
                    if (s._values.TryGetValue("BackColor", out object c)) return (Color)c;
                }
                return Color.Empty;
            }
            set
            {
                // A plain colour replaces a brush or brush provider set before.
                if (_values.Remove("BackBrushProvider") | _values.Remove("BackBrush")) _values.Remove("BackColor");
                Set("BackColor", value);
            }
        }
        public Color BackColor2 { get => Get("BackColor2", Color.Empty); set => Set("BackColor2", value); }
        public Color ForeColor { get => Get("ForeColor", Color.Empty); set => Set("ForeColor", value); }
        public Color BorderColor { get => Get("BorderColor", Color.Empty); set => Set("BorderColor", value); }
        public Font Font { get => Get<Font>("Font", null); set => Set("Font", value); }
        public Brush BackBrush { get => Get<Brush>("BackBrush", null); set => Set("BackBrush", value); }
        public Brush ForeBrush { get => Get<Brush>("ForeBrush", null); set => Set("ForeBrush", value); }
        /// <summary>The border brush; without one set, a solid brush of BorderColor (null when that is empty).</summary>
        public Brush BorderBrush { get => Get<Brush>("BorderBrush", null) ?? SolidOf(BorderColor); set => Set("BorderBrush", value); }

        static readonly Dictionary<int, Brush> _solids = new Dictionary<int, Brush>();
        static Brush SolidOf(Color c)
        {
            if (c.IsEmpty || c.A == 0) return null;
            lock (_solids)
            {
                if (!_solids.TryGetValue(c.ToArgb(), out Brush b)) _solids[c.ToArgb()] = b = new SolidBrush(c);
                return b;
            }
        }

        /// <summary>The background brush provider; an empty one is created on first read so callers can
        /// fill it in place.</summary>
        public BackgroundBrushProvider BackBrushProvider
        {
            get
            {
                // The style's own provider: a state style filling it in place leaves its parent's alone.
                _values.TryGetValue("BackBrushProvider", out object own);
                var p = own as BackgroundBrushProvider;
                if (own == null)
                {
                    p = new BackgroundBrushProvider { BackColor = BackColor };
                    _values["BackBrushProvider"] = p;
                }
                return p;
            }
            set => Set<IBrushProvider>("BackBrushProvider", value);
        }
        internal IBrushProvider BrushProvider => Get<IBrushProvider>("BackBrushProvider", null);
        internal void SetBrushProvider(IBrushProvider p) => Set("BackBrushProvider", p);

        public Image BackImage { get => Get<Image>("BackImage", null); set => Set("BackImage", value); }
        public ImageAlignment BackImageAlignment { get => Get("BackImageAlignment", ImageAlignment.MiddleCenter); set => Set("BackImageAlignment", value); }
        public ImageScaling BackImageScaling { get => Get("BackImageScaling", ImageScaling.Clip); set => Set("BackImageScaling", value); }
        public ImageAlignment ImageAlignment { get => Get("ImageAlignment", ImageAlignment.MiddleCenter); set => Set("ImageAlignment", value); }
        public ImageScaling ImageScaling { get => Get("ImageScaling", ImageScaling.Clip); set => Set("ImageScaling", value); }

        public Thickness Border { get => Get("Border", Thickness.Empty); set => Set("Border", value); }
        public Thickness Margins { get => Get("Margins", Thickness.Empty); set => Set("Margins", value); }
        public Thickness Padding { get => Get("Padding", Thickness.Empty); set => Set("Padding", value); }
        /// <summary>Margins mirrored for right-to-left when the style renders right-to-left.</summary>
        public Thickness MarginsRtl => RightToLeft ? Margins.Mirror() : Margins;
        public Thickness PaddingRtl => RightToLeft ? Padding.Mirror() : Padding;
        public Corners Corners { get => Get("Corners", Corners.Empty); set => Set("Corners", value); }
        public BorderEdges BorderEdges
        {
            get
            {
                var e = Get<BorderEdges>("BorderEdges", null);
                if (e == null) { e = new BorderEdges(); _values["BorderEdges"] = e; }
                return e;
            }
            set => Set("BorderEdges", value);
        }
        public Size ChildSpacing { get => Get("ChildSpacing", Size.Empty); set => Set("ChildSpacing", value); }

        public Alignment HorizontalAlignment { get => Get("HorizontalAlignment", Alignment.Near); set => Set("HorizontalAlignment", value); }
        public Alignment VerticalAlignment { get => Get("VerticalAlignment", Alignment.Near); set => Set("VerticalAlignment", value); }
        public TextDirection TextDirection { get => Get("TextDirection", TextDirection.Normal); set => Set("TextDirection", value); }
        public bool WordWrap { get => Get("WordWrap", true); set => Set("WordWrap", value); }
        public StringTrimming Trimming { get => Get("Trimming", StringTrimming.None); set => Set("Trimming", value); }
        /// <summary>True: text is measured and drawn with the font's own side padding (else without).</summary>
        public bool FontPadding { get => Get("FontPadding", false); set => Set("FontPadding", value); }
        /// <summary>The text format flags text is drawn with (set, or following the alignment and wrapping).</summary>
        public TextFormatFlags TFormatFlags
        {
            get => HasValue("TFormatFlags") ? Get("TFormatFlags", TextFormatFlags.Default) : Painter.TextFlags(this, RightToLeft);
            set => Set("TFormatFlags", value);
        }
        /// <summary>Format string used by elements that show values (dates ...).</summary>
        public string Format { get => Get<string>("Format", null); set => Set("Format", value); }
        public int Indent { get => Get("Indent", 0); set => Set("Indent", value); }
        public bool Shadow { get => Get("Shadow", false); set => Set("Shadow", value); }
        public Cursor Cursor { get => Get<Cursor>("Cursor", null); set => Set("Cursor", value); }
        public bool RightToLeft { get => Get("RightToLeft", false); set => Set("RightToLeft", value); }

        public GradientMode GradientMode { get => Get("GradientMode", GradientMode.None); set => Set("GradientMode", value); }
        public Blend GradientBlend { get => Get<Blend>("GradientBlend", null); set => Set("GradientBlend", value); }
        public Point GradientCenter { get => Get("GradientCenter", Point.Empty); set => Set("GradientCenter", value); }
        public ColorBlend GradientInterpolationColors { get => Get<ColorBlend>("GradientInterpolationColors", null); set => Set("GradientInterpolationColors", value); }
        public bool GammaCorrection { get => Get("GammaCorrection", false); set => Set("GammaCorrection", value); }

        // ---------------------------------------------------------------- geometry helpers
        Thickness Box => new Thickness(Margins.Left + Border.Left + Padding.Left, Margins.Top + Border.Top + Padding.Top,
            Margins.Right + Border.Right + Padding.Right, Margins.Bottom + Border.Bottom + Padding.Bottom);

        /// <summary>The content rectangle inside margins, border and padding.</summary>
        public Rectangle Deflate(Rectangle r) => (RightToLeft ? Box.Mirror() : Box).Deflate(r);
        public Size Deflate(Size s) => Box.Deflate(s);
        /// <summary>The outer size for a content size.</summary>
        public Size Inflate(Size s) => Box.Inflate(s);
        /// <summary>The outer rectangle for a content rectangle.</summary>
        public Rectangle Inflate(Rectangle r) => (RightToLeft ? Box.Mirror() : Box).Inflate(r);
        public int DeflateWidth(int width) => Math.Max(0, width - Box.Width);
        public int DeflateHeight(int height) => Math.Max(0, height - Box.Height);

        // ---------------------------------------------------------------- copies
        /// <summary>A copy holding the same values (and sub-styles); the copy's class is this style's class.</summary>
        public virtual Style Clone()
        {
            var s = (Style)MemberwiseClone();
            s.StyleChanged = null;
            s._values = new Dictionary<string, object>(_values);
            if (_values.TryGetValue("BackBrushProvider", out object p) && p is BackgroundBrushProvider bp)
                s._values["BackBrushProvider"] = bp.Clone();
            if (_values.TryGetValue("BorderEdges", out object be) && be is BorderEdges edges)
                s._values["BorderEdges"] = edges.Clone();
            s._hot = s._pressed = s._hotPressed = s._disabled = null;
            if (_parent != null) { s._parent = null; s.Parent = _parent; }
            if (_hot != null) s.Hot = CloneSub(_hot);
            if (_pressed != null) s.Pressed = CloneSub(_pressed);
            if (_hotPressed != null) s.HotPressed = CloneSub(_hotPressed);
            if (_disabled != null) s.Disabled = CloneSub(_disabled);
            return s;
        }

        Style CloneSub(Style sub)
        {
            var c = sub.Clone();
            if (c._parent == this) { c._parent.StyleChanged -= c.ParentChanged; c._parent = null; }
            return c;
        }

        /// <summary>Copies the values set on another style into this one.</summary>
        internal void CopyFrom(Style other)
        {
            foreach (var kv in other._values) _values[kv.Key] = kv.Value;
            OnStyleChanged(EventArgs.Empty);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is Style o) || o.GetType() != GetType() || o._values.Count != _values.Count) return false;
            foreach (var kv in _values)
                if (!o._values.TryGetValue(kv.Key, out object v) || !Equals(v, kv.Value)) return false;
            return true;
        }

        public override int GetHashCode() => _values.Count;

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) StyleChanged = null;
        }
    }

    /// <summary>The per-render copy of a dynamic style handed to Element.UpdateStyle: its values start
    /// from the element's style and the handler overrides what it needs.</summary>
    public class DynamicStyle : Style
    {
        internal DynamicStyle(Style source, bool rightToLeft) : base(source?.Owner)
        {
            InheritFrom(source);
            base.RightToLeft = rightToLeft;
        }

        public new object Owner => base.Owner;

        public new bool RightToLeft => base.RightToLeft;

        /// <summary>Any brush provider (a theme brush, or an element that paints its own background).</summary>
        public new IBrushProvider BackBrushProvider
        {
            get => BrushProvider;
            set => SetBrushProvider(value);
        }
    }
}
