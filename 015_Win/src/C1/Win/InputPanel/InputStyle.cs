/*
 * Supplies the panel's look in three layers that hand data downward. InputStyle keeps a theme as
 * lookup tables keyed by the Style* enums: colours with cached solid brushes, background providers
 * that may be vertical gradients, glyph bitmaps drawn on demand per colour and direction, and
 * integer constants and flags. CreateDefault fills these tables from system and fixed colours, and
 * FromTheme overlays whatever colours a theme object offers. StyleContext reads the panel's
 * InputStyle and builds one cached Style per name on first request, and ReplaceInfo must run after
 * the theme changes so that this cache is dropped. StyleResolver then copies those shared styles
 * for one component and applies that component's own font, padding and colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    // The panel's look: the colours, brushes, glyphs, constants and flags of a theme (InputStyle), the
    // named element styles built from it for one panel (StyleContext), and the per-component
    // adjustments of those styles (StyleResolver).

    internal enum StyleColor
    {
        /// <summary>
        /// These member names are the keys of StyleColorSet. FromTheme also turns them into text to
        /// form the theme path, so renaming a member changes which theme value it reads.
        /// </summary>
        Text, DisabledText, ControlText, ControlDarkDark, FocusedBorderColor,
        Arrow, HotArrow, PressedArrow, DisabledArrow,
        DownArrowSmall, HotDownArrowSmall, PressedDownArrowSmall, DisabledDownArrowSmall,
        SubmenuArrow, HotSubmenuArrow, PressedSubmenuArrow, DisabledSubmenuArrow,
        BoxBackground, BoxDisabledBackground, BoxBorder, BoxHotBorder, BoxDisabledBorder, BoxText, BoxDisabledText,
        BoxButtonArrow, BoxButtonHotArrow, BoxButtonPressedArrow,
        ButtonBorder, ButtonHotBorder, ButtonPressedBorder, ButtonDisabledBorder, ButtonToggledBorder, ButtonToggledDisabledBorder,
        ButtonBoxBorder, ButtonBoxHotBorder,
        ButtonText, ButtonHotText, ButtonPressedText, ButtonDisabledText, ButtonToggledText,
        ButtonGlyphNormal, ButtonGlyphHot, ButtonGlyphPressed, ButtonGlyphDisabled,
        CheckBoxBorder, CheckBoxHotBorder, CheckBoxPressedBorder, CheckBoxDisabledBorder,
        CheckBoxCheckedBorder, CheckBoxCheckedHotBorder, CheckBoxCheckedPressedBorder, CheckBoxCheckedDisabledBorder,
        CheckMark, CheckMarkHot, CheckMarkPressed, CheckMarkDisabled,
        MenuText, MenuHotText, MenuPressedText, MenuDisabledText, MenuCheckMark, MenuCheckBoxBorder, MenuResizeGripper,
        DropDownBackground, DropDownBorder,
        ProgressBarBorder, ProgressBarDisabledBorder,
        ScrollBarArrow, ScrollBarArrowDisabled,
        ScrollBarButtonBorder, ScrollBarButtonHotBorder, ScrollBarButtonPressedBorder, ScrollBarButtonDisabledBorder,
        ScrollBarThumbBorder, ScrollBarThumbHotBorder, ScrollBarThumbPressedBorder,
        HeaderBackground, HeaderText,
    }

    internal enum StyleBrush
    {
        /// <summary>
        /// As with StyleColor, each member's name becomes part of the theme path that FromTheme
        /// reads, so renaming a member changes which theme colour fills it.
        /// </summary>
        Panel,
        Button, ButtonHot, ButtonPressed, ButtonDisabled, ButtonToggled,
        CheckBox, CheckBoxHot, CheckBoxPressed, CheckBoxDisabled,
        CheckBoxChecked, CheckBoxCheckedHot, CheckBoxCheckedPressed, CheckBoxCheckedDisabled,
        MenuHot, MenuPressed, MenuCheckBox,
        ProgressBar, ProgressBarDisabled,
        ScrollBarButton, ScrollBarButtonHot, ScrollBarButtonPressed, ScrollBarButtonDisabled,
        ScrollBarThumb, ScrollBarThumbHot, ScrollBarThumbPressed, ScrollBarTrack,
    }

    internal enum StyleGlyph
    {
        ArrowUp, ArrowDown, ArrowLeft, ArrowRight, SmallArrowUp, SmallArrowDown, SubmenuArrow,
        CheckMark, IndeterminateMark, MenuCheckMark, CalendarDropDown, PopupResizeGripper,
    }

    internal enum StyleConst
    {
        /// <summary>
        /// These values are read through StyleConstSet. Any member that CreateDefault does not set,
        /// such as DropDownCorners, reads as 0.
        /// </summary>
        CheckBoxSize, RadioBoxSize, RadioMarkSize, DropDownCorners, GripPanelHeight, StackScrollButtonHeight,
    }

    internal enum StyleFlag
    {
        /// <summary>
        /// These values are read through StyleFlagSet, where a flag that was never set reads as
        /// false.
        /// </summary>
        FocusedBorder, ElementRoundedCorners,
    }

    internal enum FocusBorderOptions
    {
        Line,
    }

    /// <summary>Style names of the component elements (each names the style it gives).</summary>
    internal enum XElementStyles
    {
        /// <summary>
        /// StyleContext.Get matches these names as strings. If a member is renamed or added without
        /// a matching case there, it silently gets the default empty padding and no alignment.
        /// </summary>
        InputPanel, InnerPanel, InputSeparator, ButtonInner, CheckRadio, CheckRadioLeft, CheckRadioRight, CheckRadioTop,
        CheckImage, RadioButtonImage, RadioInnerImage, TextBoxElement, ComboTextBox, UpDownTextBox, DatePickerDropDown,
        SpinPanel, SpinUpButton, SpinDownButton, SpinUpArrow, SpinDownArrow, SplitOuter, SplitButton, SplitDropDown,
        MenuDockPanel, MenuImageCell, MenuTextCell, MenuDropDownCell, OptionElement, OptionText,
        ProgressBarOuter, ProgressBarInner, ProgressBarProgress, GroupHeader, Label,
    }

    /// <summary>Style names shared by the elements.</summary>
    internal enum XCoreStyles
    {
        SpreadContents, TopAlignedContents, MiddleAlignedContents, ImageCell, TextCell, NormalText, MenuText,
        BoxElement, DropDownArrow, DropDownItem,
    }

    /// <summary>Style names of drop-downs and scroll bars.</summary>
    internal enum XDropDownStyles
    {
        MainPanel, Panel, ComboGripPanel, ComboGripTopPanel, ComboGripHandle,
        VScrollBar, VScrollArrow, VScrollBarButton, VScrollBarPage, VScrollBarThumb,
        HScrollBar, HScrollArrow, HScrollBarButton, HScrollBarPage, HScrollBarThumb,
    }

    /// <summary>Style names of menu items.</summary>
    internal enum XMenuStyles
    {
        /// <summary>
        /// Some names here, such as MenuImageCell, also appear in XElementStyles. StyleContext
        /// caches styles by string, so both enum members return the same Style object.
        /// </summary>
        MenuItem, MenuImageCell, MenuLabelCell, MenuToggleImageCell, SubmenuArrowCell, SubmenuArrowElement,
        ItemSeparator, ScrollableStack, StackScrollButton, StackScrollArrowVPrev, StackScrollArrowVNext,
        MenuSplit, MenuSplitButton, MenuSplitDropDown,
    }

    /// <summary>Colours by name, with cached brushes and brush providers.</summary>
    internal class StyleColorSet
    {
        /// <summary>
        /// The three tables hold one entry per colour name. The brush and provider tables are
        /// caches built from _colors and are emptied for a name whenever that colour changes.
        /// </summary>
        readonly Dictionary<StyleColor, Color> _colors = new Dictionary<StyleColor, Color>();
        readonly Dictionary<StyleColor, SolidBrush> _brushes = new Dictionary<StyleColor, SolidBrush>();
        readonly Dictionary<StyleColor, BackgroundBrushProvider> _providers = new Dictionary<StyleColor, BackgroundBrushProvider>();

        internal Color this[StyleColor color]
        {
            // A colour that was never set reads as Color.Empty rather than throwing, so its brush
            // and provider are built from Color.Empty as well.
            get { return _colors.TryGetValue(color, out Color c) ? c : Color.Empty; }
            // Drops the cached brush and provider so that the next GetBrush or GetBrushProvider
            // call builds them from the new colour instead of returning the old one.
            set { _colors[color] = value; _brushes.Remove(color); _providers.Remove(color); }
        }

        /// <summary>
        /// Creates the SolidBrush once per colour and then returns the same instance on every call.
        /// The set owns it, so a caller that disposed it would break later callers that use the
        /// same name.
        /// </summary>
        internal Brush GetBrush(StyleColor color)
        {
            if (!_brushes.TryGetValue(color, out SolidBrush b))
                _brushes[color] = b = new SolidBrush(this[color]);
            return b;
        }

        /// <summary>
        /// Builds and caches a flat provider in the same way as GetBrush. It is replaced only when
        /// the indexer sets that colour again.
        /// </summary>
        internal IBrushProvider GetBrushProvider(StyleColor color)
        {
            if (!_providers.TryGetValue(color, out BackgroundBrushProvider p))
                _providers[color] = p = new BackgroundBrushProvider { BackColor = this[color] };
            return p;
        }
    }

    /// <summary>Background brushes by name (a colour, or a vertical gradient between two).</summary>
    internal class StyleBrushSet
    {
        readonly Dictionary<StyleBrush, BackgroundBrushProvider> _brushes = new Dictionary<StyleBrush, BackgroundBrushProvider>();

        /// <summary>
        /// The gradient is only used when it differs from the base colour. For example, Set(Button,
        /// X, Color.Empty) or Set(Button, X, X) gives GradientMode.None, while two different
        /// colours give a top-to-bottom vertical gradient.
        /// </summary>
        internal void Set(StyleBrush brush, Color color, Color gradient)
        {
            _brushes[brush] = new BackgroundBrushProvider
            {
                BackColor = color,
                GradientColor = gradient,
                GradientMode = gradient.IsEmpty || gradient == color ? GradientMode.None : GradientMode.Vertical,
            };
        }

        internal IBrushProvider GetBrushProvider(StyleBrush brush)
        {
            // A name that was never set gets a new default provider on each call. That provider is
            // not stored, so it does not cache like a set name does.
            return _brushes.TryGetValue(brush, out BackgroundBrushProvider p) ? p : new BackgroundBrushProvider();
        }
    }

    /// <summary>The glyph images (arrows, marks), drawn in the colour asked for and cached.</summary>
    internal class StyleGlyphSet
    {
        /// <summary>
        /// The cache key joins the glyph, the ARGB value of the colour and the direction flag.
        /// Every distinct colour therefore keeps its own bitmap for as long as this set lives.
        /// </summary>
        readonly Dictionary<string, Image> _cache = new Dictionary<string, Image>();

        /// <summary>
        /// These are sizes in pixels and are not scaled. CheckMark, IndeterminateMark and
        /// MenuCheckMark have no case of their own, so they fall through to the 9 by 9 default.
        /// </summary>
        internal Size GetSize(StyleGlyph glyph)
        {
            switch (glyph)
            {
                case StyleGlyph.ArrowUp: case StyleGlyph.ArrowDown: return new Size(7, 4);
                case StyleGlyph.ArrowLeft: case StyleGlyph.ArrowRight: return new Size(4, 7);
                case StyleGlyph.SmallArrowUp: case StyleGlyph.SmallArrowDown: return new Size(7, 4);
                case StyleGlyph.SubmenuArrow: return new Size(4, 7);
                case StyleGlyph.CalendarDropDown: return new Size(12, 12);
                case StyleGlyph.PopupResizeGripper: return new Size(9, 9);
                default: return new Size(9, 9);
            }
        }

        internal Image GetColored(StyleGlyph glyph, Color color, bool rightToLeft)
        {
            // rightToLeft is part of the key even for glyphs that ignore it. A down arrow asked
            // for in both directions is therefore drawn and cached twice, as two identical
            // bitmaps.
            string key = glyph + "|" + color.ToArgb() + "|" + rightToLeft;
            // A cache hit returns the shared bitmap. The set owns it, and callers get the same
            // Image object each time.
            if (_cache.TryGetValue(key, out Image img)) return img;
            Size s = GetSize(glyph);
            var bmp = new Bitmap(s.Width, s.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (var brush = new SolidBrush(color))
            using (var pen = new Pen(color, 1.6f))
            {
                int w = s.Width, h = s.Height;
                switch (glyph)
                {
                    // Each triangle fills the whole bitmap and uses integer halves for its tip.
                    // For a 7 by 4 up arrow the points are (0,4), (7,4) and (3,0).
                    case StyleGlyph.ArrowUp: case StyleGlyph.SmallArrowUp:
                        g.FillPolygon(brush, new[] { new Point(0, h), new Point(w, h), new Point(w / 2, 0) }); break;
                    case StyleGlyph.ArrowDown: case StyleGlyph.SmallArrowDown:
                        g.FillPolygon(brush, new[] { new Point(0, 0), new Point(w, 0), new Point(w / 2, h) }); break;
                    case StyleGlyph.ArrowLeft:
                        g.FillPolygon(brush, new[] { new Point(w, 0), new Point(w, h), new Point(0, h / 2) }); break;
                    case StyleGlyph.ArrowRight: case StyleGlyph.SubmenuArrow:
                        // Only SubmenuArrow is mirrored for right-to-left, so its tip moves to the
                        // left side at (0, h/2). A plain ArrowRight always points right, whatever
                        // the flag says.
                        if (rightToLeft && glyph == StyleGlyph.SubmenuArrow)
                            g.FillPolygon(brush, new[] { new Point(w, 0), new Point(w, h), new Point(0, h / 2) });
                        else
                            g.FillPolygon(brush, new[] { new Point(0, 0), new Point(0, h), new Point(w, h / 2) });
                        break;
                    case StyleGlyph.CheckMark: case StyleGlyph.MenuCheckMark:
                        // The tick is drawn with a 1.6-pixel pen and anti-aliasing. In the default
                        // 9 by 9 box the line runs through (1,4.5), (3.6,7) and (8,1.5).
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawLines(pen, new[] { new PointF(1, h / 2f), new PointF(w * 0.4f, h - 2), new PointF(w - 1, 1.5f) }); break;
                    case StyleGlyph.IndeterminateMark:
                        // Fills the box inset by 2 pixels on each side, which gives a 5 by 5
                        // square in the default 9 by 9 box.
                        g.FillRectangle(brush, 2, 2, w - 4, h - 4); break;
                    case StyleGlyph.CalendarDropDown:
                        g.DrawRectangle(Pens.Transparent, 0, 0, w - 1, h - 1);
                        // Draws the outline from y = 1 so that the solid band from the next line
                        // covers rows 1 to 3 as a header strip.
                        using (var p1 = new Pen(color)) g.DrawRectangle(p1, 0, 1, w - 1, h - 2);
                        g.FillRectangle(brush, 0, 1, w, 3);
                        // In the 12 by 12 box the dots start at y = 6 and 9, and at x = 2, 5 and
                        // 8. That gives two rows of three 2 by 2 squares below the band.
                        for (int y = 6; y < h - 1; y += 3)
                            for (int x = 2; x < w - 1; x += 3) g.FillRectangle(brush, x, y, 2, 2);
                        break;
                    case StyleGlyph.PopupResizeGripper:
                        // Row i draws i + 1 dots leftward from x = w - 3, stepping 3 pixels. In a
                        // 9 by 9 box this makes six dots: (6,0); (6,3), (3,3); and (6,6), (3,6),
                        // (0,6).
                        for (int i = 0; i < 3; i++)
                            for (int j = 0; j <= i; j++) g.FillRectangle(brush, w - 3 - 3 * j, 3 * i, 2, 2);
                        break;
                }
            }
            // Every glyph is stored once drawn. An unknown glyph is stored as an empty transparent
            // bitmap of the default size.
            _cache[key] = bmp;
            return bmp;
        }
    }

    /// <summary>Integer constants of a theme (sizes of glyph boxes, corners, bars).</summary>
    internal class StyleConstSet
    {
        readonly Dictionary<StyleConst, int> _values = new Dictionary<StyleConst, int>();
        internal int this[StyleConst c]
        {
            // Returns 0 for any constant that was never assigned, so callers cannot tell an unset
            // value from a real zero.
            get { return _values.TryGetValue(c, out int v) ? v : 0; }
            set { _values[c] = value; }
        }
    }

    /// <summary>On/off options of a theme.</summary>
    internal class StyleFlagSet
    {
        readonly Dictionary<StyleFlag, bool> _values = new Dictionary<StyleFlag, bool>();
        internal bool this[StyleFlag f]
        {
            // Missing flags read as false, so a theme only has to store the flags it turns on.
            get { return _values.TryGetValue(f, out bool v) && v; }
            set { _values[f] = value; }
        }
    }

    /// <summary>A theme of the input panel: colours, brushes, glyphs, constants and flags.</summary>
    internal class InputStyle
    {
        /// <summary>The default colour of the panel border.</summary>
        internal static readonly Color DefaultBorderColor = Color.FromArgb(0xAB, 0xAB, 0xAB);

        internal StyleColorSet ColorSet { get; } = new StyleColorSet();
        internal StyleBrushSet BrushSet { get; } = new StyleBrushSet();
        internal StyleGlyphSet GlyphSet { get; } = new StyleGlyphSet();
        internal StyleConstSet ConstSet { get; } = new StyleConstSet();
        internal StyleFlagSet FlagSet { get; } = new StyleFlagSet();

        /// <summary>The built-in look: a light one from the system colours, with blue hot and pressed states.</summary>
        internal static InputStyle CreateDefault()
        {
            // Every colour group below is assigned by name. A StyleColor that appears in no list
            // and gets no single assignment reads as Color.Empty from ColorSet.
            var s = new InputStyle();
            StyleColorSet c = s.ColorSet;
            Color text = SystemColors.ControlText, gray = SystemColors.GrayText, window = SystemColors.Window;
            Color border = DefaultBorderColor, hotBorder = Color.FromArgb(0x00, 0x78, 0xD7), pressBorder = Color.FromArgb(0x00, 0x54, 0x99);
            Color hotBack = Color.FromArgb(0xE5, 0xF1, 0xFB), pressBack = Color.FromArgb(0xCC, 0xE4, 0xF7);
            Color disBack = Color.FromArgb(0xF0, 0xF0, 0xF0), disBorder = Color.FromArgb(0xBF, 0xBF, 0xBF);
            Color button = Color.FromArgb(0xE1, 0xE1, 0xE1), mark = Color.FromArgb(0x20, 0x20, 0x20);

            // All text, arrow and glyph colours in their normal, hot and pressed states share the
            // system control text colour, so they follow the Windows colour scheme.
            foreach (StyleColor k in new[] { StyleColor.Text, StyleColor.ControlText, StyleColor.BoxText, StyleColor.ButtonText,
                StyleColor.ButtonHotText, StyleColor.ButtonPressedText, StyleColor.ButtonToggledText, StyleColor.MenuText,
                StyleColor.MenuHotText, StyleColor.MenuPressedText, StyleColor.Arrow, StyleColor.HotArrow, StyleColor.PressedArrow,
                StyleColor.DownArrowSmall, StyleColor.HotDownArrowSmall, StyleColor.PressedDownArrowSmall, StyleColor.SubmenuArrow,
                StyleColor.HotSubmenuArrow, StyleColor.PressedSubmenuArrow, StyleColor.BoxButtonArrow, StyleColor.BoxButtonHotArrow,
                StyleColor.BoxButtonPressedArrow, StyleColor.ButtonGlyphNormal, StyleColor.ButtonGlyphHot, StyleColor.ButtonGlyphPressed,
                StyleColor.MenuCheckMark, StyleColor.HeaderText })
                c[k] = text;
            // Disabled text, arrows and glyphs, and the menu resize gripper, use the system gray
            // text colour.
            foreach (StyleColor k in new[] { StyleColor.DisabledText, StyleColor.BoxDisabledText, StyleColor.ButtonDisabledText,
                StyleColor.MenuDisabledText, StyleColor.DisabledArrow, StyleColor.DisabledDownArrowSmall, StyleColor.DisabledSubmenuArrow,
                StyleColor.ButtonGlyphDisabled, StyleColor.CheckMarkDisabled, StyleColor.ScrollBarArrowDisabled, StyleColor.MenuResizeGripper })
                c[k] = gray;
            foreach (StyleColor k in new[] { StyleColor.BoxBorder, StyleColor.ButtonBorder, StyleColor.ButtonBoxBorder, StyleColor.CheckBoxBorder,
                StyleColor.CheckBoxCheckedBorder, StyleColor.DropDownBorder, StyleColor.ProgressBarBorder, StyleColor.ScrollBarButtonBorder,
                StyleColor.ScrollBarThumbBorder })
                c[k] = border;
            foreach (StyleColor k in new[] { StyleColor.BoxHotBorder, StyleColor.ButtonHotBorder, StyleColor.ButtonBoxHotBorder,
                StyleColor.CheckBoxHotBorder, StyleColor.CheckBoxCheckedHotBorder, StyleColor.ButtonToggledBorder, StyleColor.MenuCheckBoxBorder,
                StyleColor.ScrollBarButtonHotBorder, StyleColor.ScrollBarThumbHotBorder, StyleColor.FocusedBorderColor })
                c[k] = hotBorder;
            foreach (StyleColor k in new[] { StyleColor.ButtonPressedBorder, StyleColor.CheckBoxPressedBorder, StyleColor.CheckBoxCheckedPressedBorder,
                StyleColor.ScrollBarButtonPressedBorder, StyleColor.ScrollBarThumbPressedBorder })
                c[k] = pressBorder;
            foreach (StyleColor k in new[] { StyleColor.BoxDisabledBorder, StyleColor.ButtonDisabledBorder, StyleColor.ButtonToggledDisabledBorder,
                StyleColor.CheckBoxDisabledBorder, StyleColor.CheckBoxCheckedDisabledBorder, StyleColor.ProgressBarDisabledBorder,
                StyleColor.ScrollBarButtonDisabledBorder })
                c[k] = disBorder;
            c[StyleColor.ControlDarkDark] = SystemColors.ControlDarkDark;
            c[StyleColor.BoxBackground] = window;
            c[StyleColor.DropDownBackground] = window;
            c[StyleColor.BoxDisabledBackground] = disBack;
            c[StyleColor.CheckMark] = mark;
            c[StyleColor.CheckMarkHot] = mark;
            c[StyleColor.CheckMarkPressed] = mark;
            c[StyleColor.ScrollBarArrow] = Color.FromArgb(0x60, 0x60, 0x60);
            c[StyleColor.HeaderBackground] = Color.FromArgb(0xE8, 0xE8, 0xE8);

            StyleBrushSet b = s.BrushSet;
            // Every brush gets Color.Empty as its gradient, so StyleBrushSet.Set gives each
            // default brush a flat fill.
            b.Set(StyleBrush.Panel, SystemColors.Control, Color.Empty);
            b.Set(StyleBrush.Button, button, Color.Empty);
            b.Set(StyleBrush.ButtonHot, hotBack, Color.Empty);
            b.Set(StyleBrush.ButtonPressed, pressBack, Color.Empty);
            b.Set(StyleBrush.ButtonDisabled, disBack, Color.Empty);
            b.Set(StyleBrush.ButtonToggled, pressBack, Color.Empty);
            b.Set(StyleBrush.CheckBox, window, Color.Empty);
            b.Set(StyleBrush.CheckBoxHot, hotBack, Color.Empty);
            b.Set(StyleBrush.CheckBoxPressed, pressBack, Color.Empty);
            b.Set(StyleBrush.CheckBoxDisabled, disBack, Color.Empty);
            b.Set(StyleBrush.CheckBoxChecked, window, Color.Empty);
            b.Set(StyleBrush.CheckBoxCheckedHot, hotBack, Color.Empty);
            b.Set(StyleBrush.CheckBoxCheckedPressed, pressBack, Color.Empty);
            b.Set(StyleBrush.CheckBoxCheckedDisabled, disBack, Color.Empty);
            b.Set(StyleBrush.MenuHot, hotBack, Color.Empty);
            b.Set(StyleBrush.MenuPressed, pressBack, Color.Empty);
            b.Set(StyleBrush.MenuCheckBox, pressBack, Color.Empty);
            b.Set(StyleBrush.ProgressBar, Color.FromArgb(0x06, 0xB0, 0x25), Color.Empty);
            b.Set(StyleBrush.ProgressBarDisabled, disBorder, Color.Empty);
            b.Set(StyleBrush.ScrollBarButton, disBack, Color.Empty);
            b.Set(StyleBrush.ScrollBarButtonHot, hotBack, Color.Empty);
            b.Set(StyleBrush.ScrollBarButtonPressed, pressBack, Color.Empty);
            b.Set(StyleBrush.ScrollBarButtonDisabled, disBack, Color.Empty);
            b.Set(StyleBrush.ScrollBarThumb, Color.FromArgb(0xCD, 0xCD, 0xCD), Color.Empty);
            b.Set(StyleBrush.ScrollBarThumbHot, Color.FromArgb(0xA6, 0xA6, 0xA6), Color.Empty);
            b.Set(StyleBrush.ScrollBarThumbPressed, Color.FromArgb(0x60, 0x60, 0x60), Color.Empty);
            b.Set(StyleBrush.ScrollBarTrack, disBack, Color.Empty);

            StyleConstSet k2 = s.ConstSet;
            // These sizes are given at 96 DPI. StyleContext scales lengths through ToUnit before
            // it uses them.
            k2[StyleConst.CheckBoxSize] = 13;
            k2[StyleConst.RadioBoxSize] = 13;
            k2[StyleConst.RadioMarkSize] = 5;
            k2[StyleConst.GripPanelHeight] = 11;
            k2[StyleConst.StackScrollButtonHeight] = 12;
            return s;
        }

        /// <summary>The look of a theme object: each colour or brush the theme holds under
        /// "C1InputPanel\name" (the StyleColor or StyleBrush name) replaces the built-in one; the theme is
        /// read late, by reflection of its HasValue(string) and GetColor(string) methods.</summary>
        internal static InputStyle FromTheme(object theme)
        {
            // Starts from the default theme, so any name the theme object does not hold keeps its
            // built-in value, and a null theme simply gets the default.
            InputStyle s = CreateDefault();
            if (theme == null) return s;
            Type t = theme.GetType();
            // GetMethod looks for public methods that take exactly one string. If the theme type
            // lacks either method, the default theme is returned unchanged.
            var has = t.GetMethod("HasValue", new[] { typeof(string) });
            var get = t.GetMethod("GetColor", new[] { typeof(string) });
            if (has == null || get == null) return s;
            Func<string, Color?> read = name =>
            {
                string path = "C1InputPanel\\" + name;
                // HasValue must return bool and GetColor must return a Color, or the unboxing
                // casts throw. For example, the brush ButtonHot is looked up under the path
                // C1InputPanel\ButtonHot.
                return (bool)has.Invoke(theme, new object[] { path }) ? (Color)get.Invoke(theme, new object[] { path }) : (Color?)null;
            };
            foreach (StyleColor k in Enum.GetValues(typeof(StyleColor)))
                if (read(k.ToString()) is Color col) s.ColorSet[k] = col;
            foreach (StyleBrush k in Enum.GetValues(typeof(StyleBrush)))
                if (read(k.ToString()) is Color col) s.BrushSet.Set(k, col, Color.Empty);
            return s;
        }
    }

    /// <summary>The styles of one panel, built from its theme at its scale: one named style per
    /// style name, each a dynamic style whose owner is this context, so that the elements can colour
    /// it by state in their UpdateStyle.</summary>
    internal class StyleContext
    {
        readonly C1InputPanel _panel;
        readonly Dictionary<string, Style> _styles = new Dictionary<string, Style>();
        /// <summary>
        /// Holds the InputStyle taken by ReplaceInfo. Styles built later read this theme, not the
        /// panel's current one, until ReplaceInfo runs again.
        /// </summary>
        InputStyle _inputStyle;

        internal StyleContext(C1InputPanel panel)
        {
            _panel = panel;
            // The panel must already have its InputStyle when the context is constructed, because
            // ReplaceInfo reads it straight away.
            ReplaceInfo();
        }

        internal C1InputPanel Panel { get { return _panel; } }

        internal InputStyle InputStyle { get { return _inputStyle; } }

        /// <summary>The scale of the panel's font to the default font.</summary>
        internal float ZoomFactor
        {
            get
            {
                // Gives the panel font relative to the system default font. For example, if the
                // default size is 8.25, a 16.5-point panel font gives 2.
                float f = _panel.Font.Size / Control.DefaultFont.Size;
                // A non-positive ratio falls back to 1, so callers never scale by zero or flip
                // signs.
                return f <= 0 ? 1f : f;
            }
        }

        /// <summary>Takes the panel's current theme and rebuilds the styles.</summary>
        internal void ReplaceInfo()
        {
            _inputStyle = _panel.InputStyle;
            // Clearing the cache makes each style rebuild from the new theme on its next request.
            // Style objects handed out before this call keep their old values.
            _styles.Clear();
        }

        /// <summary>
        /// All four overloads resolve through the enum member's name. Same-named members of
        /// different enums therefore share one cached Style.
        /// </summary>
        internal Style this[XElementStyles name] { get { return Get(name.ToString()); } }
        internal Style this[XCoreStyles name] { get { return Get(name.ToString()); } }
        internal Style this[XDropDownStyles name] { get { return Get(name.ToString()); } }
        internal Style this[XMenuStyles name] { get { return Get(name.ToString()); } }

        Style Get(string name)
        {
            // Each name is built once and then cached. The three switches below run in order, so a
            // later switch overrides an earlier one for the same property.
            if (_styles.TryGetValue(name, out Style s)) return s;
            s = new Style(this) { Name = name };
            Thickness pad;
            switch (name)
            {
                case "InputPanel": pad = 4; break;
                case "BoxElement": case "ButtonInner": case "MenuDockPanel": case "SplitOuter": pad = 1; break;
                case "TextBoxElement": case "ComboTextBox": case "UpDownTextBox": pad = new Thickness(3, 2, 2, 2); break;
                case "ImageCell": case "MenuImageCell": case "MenuToggleImageCell": pad = 2; break;
                case "TextCell": case "MenuTextCell": case "MenuLabelCell": case "OptionText": case "Label": pad = new Thickness(4, 2, 4, 2); break;
                case "MenuItem": case "DropDownItem": case "SplitButton": pad = 1; break;
                case "DropDownArrow": case "SubmenuArrowCell": case "MenuDropDownCell": case "SplitDropDown": case "DatePickerDropDown": pad = new Thickness(4, 0, 4, 0); break;
                case "SpinUpButton": case "SpinDownButton": pad = new Thickness(4, 0, 4, 0); break;
                case "GroupHeader": pad = new Thickness(4, 3, 4, 3); break;
                case "ProgressBarInner": pad = 1; break;
                case "MainPanel": pad = 1; break;
                case "StackScrollButton": pad = 1; break;
                case "ComboGripHandle": pad = 1; break;
                default: pad = Thickness.Empty; break;
            }
            // Only the first switch's paddings are scaled here. For example, TextCell's (4,2,4,2)
            // becomes (8,4,8,4) when ToUnit doubles values.
            s.Padding = ScalePadding(pad);
            switch (name)
            {
                // The second switch sets base alignments. TextCell, for instance, is centred here,
                // and then the third switch moves it horizontally to Near.
                case "SpreadContents": case "InnerPanel": case "MenuItem": case "Panel":
                    s.HorizontalAlignment = Alignment.Stretch; s.VerticalAlignment = Alignment.Stretch; break;
                case "TopAlignedContents":
                    s.VerticalAlignment = Alignment.Near; break;
                case "MiddleAlignedContents": case "InputSeparator":
                    s.VerticalAlignment = Alignment.Center; break;
                case "ImageCell": case "TextCell": case "MenuImageCell": case "MenuTextCell": case "MenuLabelCell": case "SubmenuArrowCell":
                case "MenuDropDownCell": case "DropDownArrow": case "SpinUpArrow": case "SpinDownArrow": case "StackScrollArrowVPrev":
                case "StackScrollArrowVNext": case "SubmenuArrowElement": case "MenuToggleImageCell": case "ComboGripHandle":
                case "CheckRadioLeft": case "CheckRadioRight": case "CheckRadioTop": case "Label":
                    s.HorizontalAlignment = Alignment.Center; s.VerticalAlignment = Alignment.Center;
                    s.BackImageAlignment = ImageAlignment.MiddleCenter; break;
                case "ComboGripPanel": case "ComboGripTopPanel":
                    s.HorizontalAlignment = Alignment.Far; s.VerticalAlignment = Alignment.Center; break;
                case "ButtonInner": case "SplitButton": case "SplitDropDown": case "DatePickerDropDown": case "MenuSplitDropDown":
                case "SpinUpButton": case "SpinDownButton":
                    s.HorizontalAlignment = Alignment.Center; s.VerticalAlignment = Alignment.Center; break;
            }
            switch (name)
            {
                case "TextCell": case "MenuLabelCell": case "MenuTextCell": case "CheckRadioLeft": case "CheckRadioRight":
                    s.HorizontalAlignment = Alignment.Near; break;
                case "NormalText": case "MenuText": case "OptionText": case "Label":
                    s.WordWrap = false; s.VerticalAlignment = Alignment.Center; break;
                case "InputSeparator":
                    // The separator padding is assigned after scaling and is not passed through
                    // ToUnit, so the 1-pixel top stays 1 pixel at any DPI. The margins are scaled.
                    s.Margins = new Thickness(0, ToUnit(4), 0, ToUnit(4)); s.Padding = new Thickness(0, 1, 0, 0); break;
                case "ItemSeparator":
                    s.Margins = new Thickness(ToUnit(2), ToUnit(1), ToUnit(2), ToUnit(1)); s.Padding = new Thickness(0, 1, 0, 0); break;
                case "DropDownItem":
                    s.HorizontalAlignment = Alignment.Stretch; break;
            }
            if (name == "InputSeparator" || name == "ItemSeparator")
                s.BackColor = _inputStyle.ColorSet[StyleColor.BoxBorder];
            if (name == "GroupHeader")
            {
                s.BackColor = _inputStyle.ColorSet[StyleColor.HeaderBackground];
                // The bold font is built from the panel font at the moment the style is built, so
                // it follows later font changes only after ReplaceInfo clears the cache.
                s.Font = new Font(_panel.Font, FontStyle.Bold);
                s.HorizontalAlignment = Alignment.Near; s.VerticalAlignment = Alignment.Center;
            }
            if (name == "RadioButtonImage" || name == "RadioInnerImage")
            {
                // The corner radius is scaled. A 7-pixel radius rounds the outer radio image and 3
                // pixels rounds its inner mark.
                s.Corners = ToUnit(name == "RadioButtonImage" ? 7 : 3);
                s.HorizontalAlignment = Alignment.Center; s.VerticalAlignment = Alignment.Center;
            }
            if (name == "Panel" || name == "MainPanel")
                s.BackColor = _inputStyle.ColorSet[StyleColor.DropDownBackground];
            _styles[name] = s;
            return s;
        }

        /// <summary>Scales a size given at 96 DPI and the default font to this panel.</summary>
        internal Size ConvertToSize(Size size)
        {
            // Each side is scaled separately through ToUnit, so the rounding matches the rounding
            // of paddings.
            return new Size(ToUnit(size.Width), ToUnit(size.Height));
        }

        internal Size ConvertToSize(int width, int height)
        {
            return ConvertToSize(new Size(width, height));
        }

        /// <summary>Scales a length given at 96 DPI to this panel's device.</summary>
        internal int ToUnit(int value)
        {
            // All lengths in this context pass through the panel's ScaleValue, so every style uses
            // one common scaling rule.
            return _panel.ScaleValue(value);
        }

        internal Thickness ScalePadding(Thickness padding)
        {
            return new Thickness(ToUnit(padding.Left), ToUnit(padding.Top), ToUnit(padding.Right), ToUnit(padding.Bottom));
        }

        /// <summary>A border of the width given at 96 DPI.</summary>
        internal Thickness GetThickness(int width)
        {
            // The width is clamped to at least 1, so a border never disappears. GetThickness(0)
            // still gives a 1-pixel border on every side.
            return new Thickness(Math.Max(1, ToUnit(width)));
        }

        /// <summary>The padding that keeps content off a border of that width.</summary>
        internal Thickness GetBorderPadding(int width)
        {
            // Returns the same thickness as the border itself, so content starts just inside the
            // border at any scale.
            return GetThickness(width);
        }
    }

    /// <summary>A component's adjustments of the panel styles: its own font, fore and back colours.</summary>
    internal class StyleResolver
    {
        readonly InputComponent _component;

        internal StyleResolver(InputComponent component)
        {
            _component = component;
        }

        /// <summary>The component's fore colour when it has one, else the theme colour.</summary>
        internal Color ConvertForeColor(Color themeColor)
        {
            Color c = _component.ForeColor;
            // An empty component colour means the component has no colour of its own, so the theme
            // colour is used. Any set colour wins.
            return c.IsEmpty ? themeColor : c;
        }

        /// <summary>The style of a component's root element: a copy of the panel style with the
        /// component's font and padding.</summary>
        internal Style CreateElementStyle(XInputElement element, Style style)
        {
            // Works on a copy so that the component's changes never reach the panel style, which
            // is cached and shared by every element with that name.
            Style s = style.Clone();
            if (_component.FontOrNull != null) s.Font = _component.FontOrNull;
            // The component's padding is used as given and is not passed through
            // StyleContext.ToUnit, unlike the paddings that Get builds.
            if (_component.Padding != Padding.Empty) s.Padding = _component.Padding;
            if (!_component.BackColor.IsEmpty) s.BackColor = _component.BackColor;
            return s;
        }

        /// <summary>A copy of a panel style with the component's font; an editor style also takes the
        /// component's fore and back colours.</summary>
        internal Style CreateStyle(Style style, bool editor)
        {
            Style s = style.Clone();
            if (_component.FontOrNull != null) s.Font = _component.FontOrNull;
            // Non-editor styles keep the theme background even when the component has its own back
            // colour. Only editor styles take the component's back colour.
            if (editor && !_component.BackColor.IsEmpty) s.BackColor = _component.BackColor;
            return s;
        }
    }
}
