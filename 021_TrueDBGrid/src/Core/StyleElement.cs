// The grid's style engine under Style: named elements with a parent chain, their factory, borders,
// cell conditions and grid lines (missing from the part; written from what Style.cs and the views call).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.Styles;

/// <summary>
/// One style's own attribute values; a value it does not hold is read from its parent, and the
/// root of the chain falls back to the factory defaults.
/// </summary>
internal class StyleElement
{
    /// <summary>
    /// Own attribute values keyed by AttributeFlags; an entry is read only while its bit is also
    /// set in own, so lookups test own rather than the table.
    /// </summary>
    private readonly Hashtable values = new Hashtable();
    /// <summary>
    /// Bit set of the attributes this element holds itself: SetStyleObject and CopyValuesFrom add
    /// bits, while clearStyleObject and resetControlInfo remove them.
    /// </summary>
    private AttributeFlags own;
    /// <summary>
    /// Owning factory; setName asks it whether a name is taken and has it re-key this element.
    /// </summary>
    private StyleFactory factory;
    /// <summary>
    /// Next element up the inheritance chain; null marks the root, after which GetStyleObject falls
    /// back to StyleFactory.Default.
    /// </summary>
    private StyleElement parent;
    private string name;
    /// <summary>
    /// Named switches kept apart from the attribute chain: they are never inherited from the
    /// parent, and a key never set reads as false.
    /// </summary>
    private readonly Hashtable bools = new Hashtable();
    /// <summary>
    /// Every element shares the one StyleRenderer instance, so painting keeps no per-element state
    /// in the renderer.
    /// </summary>
    internal readonly StyleRenderer renderer = StyleRenderer.Instance;

    /// <summary>
    /// Makes an unnamed root element under the shared Standalone factory; it never enters that
    /// factory's name table because Register is not called.
    /// </summary>
    internal StyleElement() : this(StyleFactory.Standalone, null, null)
    {
    }

    /// <summary>
    /// Only stores the arguments; entering the element in the factory's name table is done by
    /// Register, cloneStyle or copyFrom.
    /// </summary>
    internal StyleElement(StyleFactory factory, string name, StyleElement parent)
    {
        this.factory = factory;
        this.name = name;
        this.parent = parent;
    }

    internal StyleFactory getFactory() => factory;
    internal string getName() => name;
    internal StyleElement getParent() => parent;
    internal void setParent(StyleElement value) => parent = value;
    internal void setParent(StyleElement value, bool notify) => parent = value;

    internal bool setName(string value)
    {
        // Refuses a null or empty name, and a name that another element already holds in the
        // factory; passing the current name succeeds. Example: with elements "A" and "B"
        // registered, B.setName("A") returns false and leaves both as they were.
        if (string.IsNullOrEmpty(value) || (value != name && factory.GetStyle(value) != null))
            return false;
        // Rename runs before the field changes because it removes the table entry under the old
        // name, which it reads through getName.
        factory.Rename(this, value);
        name = value;
        return true;
    }

    /// <summary>
    /// Tests only this element's own bits, so true means the attribute is set here, not merely
    /// inherited.
    /// </summary>
    internal bool HasStyleProperty(AttributeFlags flag) => (own & flag) != 0;
    internal bool GetFlag(AttributeFlags flag) => HasStyleProperty(flag);
    /// <summary>
    /// Returns only this element's own bits, not the union along the parent chain.
    /// </summary>
    internal AttributeFlags GetStyleChain() => own;

    internal object GetStyleObject(AttributeFlags flag)
    {
        // Returns the value from the first element, starting with this one, whose own bit is set.
        // Example: the child sets nothing, its parent sets Font and the grandparent sets Font too,
        // so the parent's font wins. A stored null is returned as null, not replaced by the
        // default.
        for (StyleElement e = this; e != null; e = e.parent)
            if (e.HasStyleProperty(flag))
                return e.values[flag];
        // Reached only when no element in the chain holds the attribute.
        return StyleFactory.Default(flag);
    }

    internal void SetStyleObject(AttributeFlags flag, object value)
    {
        // Value and bit are set together so the table and own stay in step; the object is stored
        // by reference.
        values[flag] = value;
        own |= flag;
    }

    internal void clearStyleObject(AttributeFlags flag)
    {
        // After removal, reads of this attribute inherit from the parent again.
        values.Remove(flag);
        own &= ~flag;
    }

    internal Margins getPadding() => (Margins)GetStyleObject(AttributeFlags.Padding);
    internal void setPadding(Margins value) => SetStyleObject(AttributeFlags.Padding, value);

    /// <summary>
    /// A missing key, or an entry that is not a bool, reads as false.
    /// </summary>
    internal bool getBool(string key) => bools[key] is bool b && b;
    internal void setBool(string key, bool value) => bools[key] = value;

    internal void resetControlInfo()
    {
        // Drops every own attribute so all reads inherit from the chain; the named bools are left
        // as they are.
        values.Clear();
        own = 0;
    }

    internal StyleElement Clone()
    {
        // The copy keeps factory, name and parent but is not registered, so GetStyle under that
        // name still returns the original.
        StyleElement copy = new StyleElement(factory, name, parent);
        copy.CopyValuesFrom(this);
        return copy;
    }

    internal void CopyValuesFrom(StyleElement source)
    {
        // Entries from source overwrite equal keys here; attributes only this element holds stay.
        // Only source's own values are copied, not those it inherits, and the attribute objects
        // are shared by reference.
        foreach (DictionaryEntry entry in source.values)
            values[entry.Key] = entry.Value;
        // own becomes the union of both sets, keeping every copied entry readable.
        own |= source.own;
        foreach (DictionaryEntry entry in source.bools)
            bools[entry.Key] = entry.Value;
    }

    internal Font Font => (Font)GetStyleObject(AttributeFlags.Font);
    internal BorderSettings Border => (BorderSettings)GetStyleObject(AttributeFlags.Border);

    /// <summary>The rectangle inside the borders (inner), or the rectangle grown by them.</summary>
    internal Rectangle paintInterior(Rectangle r, bool inner = true)
    {
        // Only border thickness is used, not padding. Example: r = (10,10,100,20) with borders
        // left 2, top 1, right 2, bottom 1 gives inner (12,11,96,18) and outer (8,9,104,22). A
        // border of style None has zero thickness, so r comes back unchanged.
        Margins m = Border.GetThickness();
        if (inner)
            return new Rectangle(r.X + m.Left, r.Y + m.Top, r.Width - m.Left - m.Right, r.Height - m.Top - m.Bottom);
        return new Rectangle(r.X - m.Left, r.Y - m.Top, r.Width + m.Left + m.Right, r.Height + m.Top + m.Bottom);
    }

    internal void paint(Graphics g, Rectangle r, string text, DrawCellFlags flags) => paint(g, r, text, null, flags);
    internal void paint(Graphics g, Rectangle r, Image image, DrawCellFlags flags) => paint(g, r, null, image, flags);

    private void paint(Graphics g, Rectangle r, string text, Image image, DrawCellFlags flags)
    {
        // An empty or inverted rectangle paints nothing at all.
        if (r.Width <= 0 || r.Height <= 0)
            return;
        // The background fills the whole rectangle first, the border is drawn over its edges, and
        // content goes into the rectangle inside the borders so text never covers them; padding is
        // not taken off here.
        if ((flags & DrawCellFlags.Background) != 0)
            renderer.PaintBackground(this, g, r);
        Rectangle inner = paintInterior(r);
        if ((flags & DrawCellFlags.Border) != 0)
            renderer.PaintBorder(this, g, r);
        if ((flags & DrawCellFlags.Content) != 0)
            renderer.PaintContentCore(this, g, inner, text, image);
    }

    internal void paintDisplayString(Graphics g, Rectangle r, string s) => renderer.PaintText(this, g, r, s);

    internal StringFormat CreateFormat()
    {
        StringFormat sf = new StringFormat();
        // Center and Far map directly; every other horizontal value, General included, draws near.
        switch ((AlignHorzEnum)GetStyleObject(AttributeFlags.AlignHorz))
        {
            case AlignHorzEnum.Center: sf.Alignment = StringAlignment.Center; break;
            case AlignHorzEnum.Far: sf.Alignment = StringAlignment.Far; break;
            default: sf.Alignment = StringAlignment.Near; break;
        }
        // Top and Bottom map to Near and Far; Center and any other vertical value center the text.
        switch ((AlignVertEnum)GetStyleObject(AttributeFlags.AlignVert))
        {
            case AlignVertEnum.Top: sf.LineAlignment = StringAlignment.Near; break;
            case AlignVertEnum.Bottom: sf.LineAlignment = StringAlignment.Far; break;
            default: sf.LineAlignment = StringAlignment.Center; break;
        }
        sf.Trimming = (StringTrimming)GetStyleObject(AttributeFlags.Trimming);
        // Only NoWrap adds the flag; any other wrapping value lets DrawString wrap inside the
        // layout rectangle.
        if ((TextWrapping)GetStyleObject(AttributeFlags.WrapText) == TextWrapping.NoWrap)
            sf.FormatFlags |= StringFormatFlags.NoWrap;
        return sf;
    }

    internal SizeF measureDisplayString(Graphics g, string s, SizeF maxSize)
    {
        // Uses the same font and StringFormat as PaintText, so measured and drawn text agree; a
        // null string is measured as empty.
        using (StringFormat sf = CreateFormat())
            return g.MeasureString(s ?? "", Font, maxSize, sf);
    }

    /// <summary>Width of the text plus padding and borders, in whole pixels.</summary>
    internal int measureDisplayStringWidth(Graphics g, string s, Font font)
    {
        // Measured without the StringFormat. Example: text 40.3 px wide, padding 1 left and 1
        // right, no border gives 41 + 1 + 1 = 43.
        SizeF size = g.MeasureString(s ?? "", font ?? Font);
        Margins p = getPadding();
        Margins b = Border.GetThickness();
        return (int)Math.Ceiling(size.Width) + p.Left + p.Right + b.Left + b.Right;
    }

    /// <summary>How many characters of the line fit in the given width.</summary>
    internal int displayStringWidthInCharacter(Graphics g, int maximumWidth, string line, Font font)
    {
        // Grows the prefix one character at a time and stops at the first prefix wider than
        // maximumWidth, so it costs one MeasureString per character. It returns 0 when even the
        // first character does not fit, and line.Length when the whole line fits; line must not be
        // null.
        int count = 0;
        while (count < line.Length && g.MeasureString(line.Substring(0, count + 1), font ?? Font).Width <= maximumWidth)
            count++;
        return count;
    }
}

/// <summary>Paints a style element's background, border and content (text and images).</summary>
internal class StyleRenderer
{
    /// <summary>
    /// The renderer holds no fields, so one instance serves every element.
    /// </summary>
    internal static readonly StyleRenderer Instance = new StyleRenderer();

    internal void PaintBackground(StyleElement e, Graphics g, Rectangle r)
    {
        // Alpha scales the back color's own alpha. Example: alpha 128 on an opaque color gives
        // 128; on a color with A = 100 it gives 128 * 100 / 255 = 50 by integer division.
        int alpha = (int)e.GetStyleObject(AttributeFlags.Alpha);
        Color back = ((SolidBrush)e.GetStyleObject(AttributeFlags.BackColor)).Color;
        if (alpha != 255)
            back = Color.FromArgb(alpha * back.A / 255, back);
        GradientModeEnum mode = (GradientModeEnum)e.GetStyleObject(AttributeFlags.GradientMode);
        // None and Radial both take the solid fill below; for the other modes, anything not
        // Horizontal, Vertical or ForwardDiagonal becomes BackwardDiagonal.
        if (mode != GradientModeEnum.None && mode != GradientModeEnum.Radial)
        {
            // The second gradient color is used with its own alpha, without the Alpha scaling
            // applied to the first.
            Color back2 = ((SolidBrush)e.GetStyleObject(AttributeFlags.BackColor2)).Color;
            LinearGradientMode lm = mode == GradientModeEnum.Horizontal ? LinearGradientMode.Horizontal :
                mode == GradientModeEnum.Vertical ? LinearGradientMode.Vertical :
                mode == GradientModeEnum.ForwardDiagonal ? LinearGradientMode.ForwardDiagonal : LinearGradientMode.BackwardDiagonal;
            using (LinearGradientBrush lb = new LinearGradientBrush(r, back, back2, lm))
            {
                lb.GammaCorrection = (bool)e.GetStyleObject(AttributeFlags.GammaCorrection);
                g.FillRectangle(lb, r);
            }
        }
        else
        {
            using (SolidBrush b = new SolidBrush(back))
                g.FillRectangle(b, r);
        }
        // A background image is drawn over the fill, not instead of it.
        Image img = (Image)e.GetStyleObject(AttributeFlags.BackgroundImage);
        if (img == null)
            return;
        switch ((AlignImageEnum)e.GetStyleObject(AttributeFlags.AlignImage))
        {
            case AlignImageEnum.Stretch:
                // Stretch fits the image to the rectangle without keeping its aspect ratio.
                g.DrawImage(img, r);
                break;
            case AlignImageEnum.Tile:
                using (TextureBrush tb = new TextureBrush(img))
                {
                    // Moving the brush to the rectangle's origin makes tiles start at its top-left
                    // corner instead of the Graphics origin.
                    tb.TranslateTransform(r.X, r.Y);
                    g.FillRectangle(tb, r);
                }
                break;
            case AlignImageEnum.Fill:
                // Fill scales by the larger ratio so the image covers the rectangle, anchored at
                // its top-left corner. Example: r 100x50 and image 50x50 give scale max(2, 1) = 2,
                // so a 100x100 image is drawn and reaches 50 px below r.
                float scale = Math.Max((float)r.Width / img.Width, (float)r.Height / img.Height);
                g.DrawImage(img, r.X, r.Y, img.Width * scale, img.Height * scale);
                break;
            default:
                // Every other alignment centers the image at its own size; an image larger than r
                // gets negative offsets and overhangs equally on both sides.
                g.DrawImageUnscaledAndClipped(img, new Rectangle(r.X + (r.Width - img.Width) / 2, r.Y + (r.Height - img.Height) / 2, img.Width, img.Height));
                break;
        }
    }

    internal void PaintBorder(StyleElement e, Graphics g, Rectangle r)
    {
        BorderSettings b = e.Border;
        Margins m = b.GetThickness();
        // Nothing is drawn when the style is None or every side has zero thickness.
        if (b.Style == BorderTypeEnum.None || (m.Left == 0 && m.Top == 0 && m.Right == 0 && m.Bottom == 0))
            return;
        // Raised borders are light at the top and left and dark at the bottom and right; Inset
        // swaps the two so the edge looks sunken, and other styles keep the raised colors.
        Color light = b.Style == BorderTypeEnum.Inset ? SystemColors.ControlDark : SystemColors.ControlLightLight;
        Color dark = b.Style == BorderTypeEnum.Inset ? SystemColors.ControlLightLight : SystemColors.ControlDark;
        // Flat uses the single border color on all four sides.
        if (b.Style == BorderTypeEnum.Flat)
            light = dark = b.GetColor();
        using (SolidBrush lb = new SolidBrush(light))
        using (SolidBrush db = new SolidBrush(dark))
        {
            // Top and left strips are filled first, then right and bottom, so the corners they
            // share take the dark color.
            g.FillRectangle(lb, r.X, r.Y, m.Left, r.Height);
            g.FillRectangle(lb, r.X, r.Y, r.Width, m.Top);
            g.FillRectangle(db, r.Right - m.Right, r.Y, m.Right, r.Height);
            g.FillRectangle(db, r.X, r.Bottom - m.Bottom, r.Width, m.Bottom);
        }
    }

    internal void PaintContentCore(StyleElement e, Graphics g, Rectangle r, string text, Image image = null)
    {
        // An explicit image replaces the style's foreground image; when it comes without text it
        // is centered alone.
        Image fore = image ?? (Image)e.GetStyleObject(AttributeFlags.ForegroundImage);
        ForeGroundPicturePositionEnum pos = (ForeGroundPicturePositionEnum)e.GetStyleObject(AttributeFlags.ForegroundImagePos);
        if (image != null && string.IsNullOrEmpty(text))
            pos = ForeGroundPicturePositionEnum.PictureOnly;
        Rectangle textRect = r;
        if (fore != null && pos != ForeGroundPicturePositionEnum.TextOnly)
        {
            // The image starts at the left edge, centered vertically, and is cut down to r's size
            // when larger.
            Rectangle ir = new Rectangle(r.X, r.Y + (r.Height - fore.Height) / 2, Math.Min(fore.Width, r.Width), Math.Min(fore.Height, r.Height));
            switch (pos)
            {
                // Both right-hand positions put the image at the right edge and narrow the text
                // area by the image width.
                case ForeGroundPicturePositionEnum.Far:
                case ForeGroundPicturePositionEnum.RightOfText:
                    ir.X = r.Right - ir.Width;
                    textRect.Width -= ir.Width;
                    break;
                // Clearing text keeps the later PaintText call from drawing anything.
                case ForeGroundPicturePositionEnum.PictureOnly:
                    ir.X = r.X + (r.Width - ir.Width) / 2;
                    text = null;
                    break;
                // The image sits at the top, centered; the text area moves down by its height.
                case ForeGroundPicturePositionEnum.TopOfText:
                    ir.Y = r.Y;
                    ir.X = r.X + (r.Width - ir.Width) / 2;
                    textRect.Y += ir.Height;
                    textRect.Height -= ir.Height;
                    break;
                case ForeGroundPicturePositionEnum.BottomOfText:
                    ir.Y = r.Bottom - ir.Height;
                    ir.X = r.X + (r.Width - ir.Width) / 2;
                    textRect.Height -= ir.Height;
                    break;
                // Every other position puts the image at the left, with the text starting after
                // it.
                default:
                    textRect.X += ir.Width;
                    textRect.Width -= ir.Width;
                    break;
            }
            g.DrawImageUnscaledAndClipped(fore, ir);
        }
        if (!string.IsNullOrEmpty(text))
            PaintText(e, g, textRect, text);
    }

    internal void PaintText(StyleElement e, Graphics g, Rectangle r, string text)
    {
        // A null or empty text, or an empty rectangle, draws nothing.
        if (r.Width <= 0 || r.Height <= 0 || string.IsNullOrEmpty(text))
            return;
        // A new brush is built from the stored ForeColor color so disposing it leaves the brush
        // held in the style untouched.
        using (StringFormat sf = e.CreateFormat())
        using (SolidBrush fb = new SolidBrush(((SolidBrush)e.GetStyleObject(AttributeFlags.ForeColor)).Color))
            g.DrawString(text, e.Font, fb, r, sf);
    }
}

namespace C1.Win.TrueDBGrid.Styles
{
    /// <summary>Creates, names and holds the style elements of one grid.</summary>
    internal class StyleFactory
    {
        /// <summary>
        /// Factory of the elements made with StyleElement's parameterless constructor.
        /// </summary>
        internal static readonly StyleFactory Standalone = new StyleFactory();
        /// <summary>
        /// Name to element for the registered elements of this factory.
        /// </summary>
        private readonly Hashtable named = new Hashtable();
        /// <summary>
        /// Only ever increases, so automatic names are not handed out twice even after an element
        /// is deleted.
        /// </summary>
        private int counter;

        internal StyleElement GetStyle(string name)
        {
            // A null name yields null, which a Hashtable lookup on a null key would not allow.
            return name == null ? null : (StyleElement)named[name];
        }

        internal StyleElement Register(StyleElement e)
        {
            // An unnamed element is returned without being entered; a name already in the table is
            // overwritten with this element.
            if (e.getName() != null)
                named[e.getName()] = e;
            return e;
        }

        internal void Rename(StyleElement e, string newName)
        {
            // No clash check is made here; setName does that before calling.
            if (e.getName() != null)
                named.Remove(e.getName());
            named[newName] = e;
        }

        /// <summary>
        /// Example: the first call gives "Style1", the next "Style2".
        /// </summary>
        private string NextName() => "Style" + (++counter).ToString(CultureInfo.InvariantCulture);

        /// <summary>A new element holding a copy of ci's values, under the given parent.</summary>
        internal StyleElement cloneStyle(string name, StyleElement ci, StyleElement parent)
        {
            // Values are copied once at creation, so later changes to ci do not reach the new
            // element; a null name takes the next automatic name.
            StyleElement e = new StyleElement(this, name ?? NextName(), parent);
            e.CopyValuesFrom(ci);
            return Register(e);
        }

        /// <summary>A new, empty element inheriting from ci.</summary>
        internal StyleElement copyFrom(string name, StyleElement ci)
        {
            // The new element holds nothing itself and has ci as parent, so it follows ci's values
            // as they change.
            return Register(new StyleElement(this, name ?? NextName(), ci));
        }

        internal void deleteChild(StyleElement e)
        {
            // Removes the entry only if it points at this very element, so deleting an
            // unregistered Clone that carries the same name leaves the original registered.
            if (e.getName() != null && named[e.getName()] == e)
                named.Remove(e.getName());
        }

        internal static Rectangle removeMargins(Rectangle r, Margins m)
        {
            // The same arithmetic as paintInterior's inner case, with the margins given.
            return new Rectangle(r.X + m.Left, r.Y + m.Top, r.Width - m.Left - m.Right, r.Height - m.Top - m.Bottom);
        }

        /// <summary>The value the root of every chain falls back to.</summary>
        internal static object Default(AttributeFlags flag)
        {
            // Brush attributes get a new SolidBrush on every call. The Margins constructor takes
            // left, right, top, bottom, so Padding defaults to one pixel left and right and none
            // at top and bottom. Any attribute not listed falls back to null.
            switch (flag)
            {
                case AttributeFlags.BackColor: return new SolidBrush(SystemColors.Window);
                case AttributeFlags.BackColor2: return new SolidBrush(SystemColors.Window);
                case AttributeFlags.ForeColor: return new SolidBrush(SystemColors.WindowText);
                case AttributeFlags.MarqueeBorderColor: return new SolidBrush(SystemColors.Highlight);
                case AttributeFlags.Font: return Control.DefaultFont;
                case AttributeFlags.AlignHorz: return AlignHorzEnum.General;
                case AttributeFlags.AlignVert: return AlignVertEnum.Center;
                case AttributeFlags.AlignImage: return AlignImageEnum.Center;
                case AttributeFlags.ForegroundImagePos: return ForeGroundPicturePositionEnum.Near;
                case AttributeFlags.Trimming: return StringTrimming.Character;
                case AttributeFlags.WrapText: return TextWrapping.NoWrap;
                case AttributeFlags.Padding: return new Margins(1, 1, 0, 0);
                case AttributeFlags.Margins: return new Margins(0, 0, 0, 0);
                case AttributeFlags.Border: return new BorderSettings();
                case AttributeFlags.Locked:
                // Locked and GammaCorrection share the default false.
                case AttributeFlags.GammaCorrection: return false;
                case AttributeFlags.Opaque: return true;
                case AttributeFlags.Alpha: return 255;
                case AttributeFlags.Spacing: return 0;
                case AttributeFlags.GradientMode: return GradientModeEnum.None;
                default: return null;
            }
        }
    }

    /// <summary>Whether the themed (XP) look may be used.</summary>
    internal static class RenderEnvironment
    {
        /// <summary>
        /// True only when visual styles are enabled for the application and the system supports
        /// them.
        /// </summary>
        internal static bool isXpOrGreater => Application.RenderWithVisualStyles;
    }
}

namespace C1.Win.TrueDBGrid
{
    /// <summary>A border kind with per-side thickness and a color, as stored in a style.</summary>
    internal class BorderSettings
    {
        /// <summary>
        /// New settings start as None, which GetThickness reports as zero thickness.
        /// </summary>
        internal BorderTypeEnum Style = BorderTypeEnum.None;
        internal Margins Thickness = new Margins(0, 0, 0, 0);
        internal Color BorderColor = SystemColors.ControlDark;

        /// <summary>
        /// The stored thickness is kept while the style is None, so switching the style back on
        /// brings the earlier widths back.
        /// </summary>
        internal Margins GetThickness() => Style == BorderTypeEnum.None ? new Margins(0, 0, 0, 0) : Thickness;
        internal Color GetColor() => BorderColor;

        internal BorderSettings Clone()
        {
            // Margins is a class, so Thickness is rebuilt to keep edits on the copy from reaching
            // the original.
            return new BorderSettings { Style = Style, Thickness = new Margins(Thickness.Left, Thickness.Right, Thickness.Top, Thickness.Bottom), BorderColor = BorderColor };
        }
    }

    internal delegate void BordersChangedHandler(object sender, EventArgs e);

    /// <summary>Border of a style: type, color and the width of each side.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GridBorders
    {
        /// <summary>
        /// The wrapper keeps only the element and reads its Border attribute on every access, so it
        /// always shows the value in effect, inherited ones included.
        /// </summary>
        private readonly StyleElement element;
        internal event BordersChangedHandler borderChanged;

        internal GridBorders(StyleElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// The new wrapper reads target's border; neither settings nor event handlers are carried
        /// over.
        /// </summary>
        internal GridBorders Clone(StyleElement target) => new GridBorders(target);

        private BorderSettings Settings => (BorderSettings)element.GetStyleObject(AttributeFlags.Border);

        private void Change(Action<BorderSettings> change)
        {
            // Copy-on-write: the settings in effect, perhaps inherited from a parent or the
            // default, are cloned, changed once and stored as this element's own, so a parent's or
            // the default's object is never altered and the other fields keep the values they had.
            BorderSettings s = Settings.Clone();
            change(s);
            element.SetStyleObject(AttributeFlags.Border, s);
            // Listeners hear of the change only after the new settings are stored.
            borderChanged?.Invoke(this, EventArgs.Empty);
        }

        public BorderTypeEnum BorderType { get => Settings.Style; set => Change(s => s.Style = value); }
        public Color Color { get => Settings.BorderColor; set => Change(s => s.BorderColor = value); }
        /// <summary>
        /// The side widths read 0 while the type is None even when a width is stored. Example: with
        /// BorderType None, setting Left = 2 still reads 0, and after BorderType = Flat, Left reads
        /// 2.
        /// </summary>
        public int Left { get => Settings.GetThickness().Left; set => Change(s => s.Thickness.Left = value); }
        public int Top { get => Settings.GetThickness().Top; set => Change(s => s.Thickness.Top = value); }
        public int Right { get => Settings.GetThickness().Right; set => Change(s => s.Thickness.Right = value); }
        public int Bottom { get => Settings.GetThickness().Bottom; set => Change(s => s.Thickness.Bottom = value); }

        public override string ToString() => BorderType.ToString();
    }

    /// <summary>A cell condition: cells in the given state (flags) take the given style.</summary>
    internal class CellConditionBase
    {
        /// <summary>
        /// The cell state flags this condition applies to.
        /// </summary>
        internal CellStyleFlag _type;
        internal Style style;

        internal CellConditionBase(CellStyleFlag condition, Style style)
        {
            _type = condition;
            this.style = style;
        }

        /// <summary>
        /// Plain conditions are cleared by flag; the value condition overrides this.
        /// </summary>
        internal virtual ConditionClearMode GetClearMode() => ConditionClearMode.Flag;

        /// <summary>Two conditions share a key when they replace each other in a style's list.</summary>
        internal virtual bool GetTypeKey(CellConditionBase other) => other.GetType() == GetType() && other._type == _type;

        /// <summary>AllCells matches any cell; other flags match a cell whose state holds all of them.</summary>
        protected bool FlagMatches(CellStyleFlag condition)
        {
            // AllCells matches any state.
            if (_type == CellStyleFlag.AllCells)
                return true;
            // NormalCell matches only a state that is exactly NormalCell.
            if (_type == CellStyleFlag.NormalCell)
                return condition == CellStyleFlag.NormalCell;
            // Every flag of the condition must be present. Example: a condition A|B matches a
            // state A|B|C but not A alone.
            return (condition & _type) == _type;
        }

        internal virtual bool TryMatch(out Style result, CellStyleFlag condition, string value)
        {
            // The cell text is ignored here; only the state flags decide.
            result = FlagMatches(condition) ? style : null;
            return result != null;
        }
    }

    /// <summary>A cell condition that also needs the cell text to match a regular expression.</summary>
    internal class ValueCellCondition : CellConditionBase
    {
        /// <summary>
        /// The pattern text, kept so GetTypeKey can tell two value conditions apart.
        /// </summary>
        internal string Value;
        private readonly Regex regex;

        internal ValueCellCondition(CellStyleFlag condition, Style style, string value) : base(condition, style)
        {
            Value = value;
            // The pattern is parsed at construction, so an invalid pattern throws here and not
            // when cells are matched.
            regex = new Regex(value);
        }

        internal override ConditionClearMode GetClearMode() => ConditionClearMode.Value;

        /// <summary>
        /// The base check has already ensured other is of the same type before the cast.
        /// </summary>
        internal override bool GetTypeKey(CellConditionBase other) => base.GetTypeKey(other) && ((ValueCellCondition)other).Value == Value;

        internal override bool TryMatch(out Style result, CellStyleFlag condition, string value)
        {
            // A null cell text never matches; IsMatch finds the pattern anywhere in the text
            // unless it is anchored.
            result = FlagMatches(condition) && value != null && regex.IsMatch(value) ? style : null;
            return result != null;
        }
    }
}

namespace C1.Win.TrueDBGrid.Design
{
    /// <summary>Shows a style's properties as an expandable object in the designer.</summary>
    internal class GenericTypeConverter : ExpandableObjectConverter
    {
    }
}
