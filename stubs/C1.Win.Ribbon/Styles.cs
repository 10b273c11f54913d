// Stand-in for the ribbon's look (C1.Win.Ribbon.XStyleSet and RibbonStyle): one plain light look.
// XStyleSet hands out the named element styles; the styles whose look depends on the element's state
// (scroll parts, grips, window buttons) are dynamic: the element's ancestors fill them in UpdateStyle.
// RibbonStyle gives the colours, brushes, glyph images and size constants of that look.
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.Framework;

namespace C1.Win.Ribbon
{
    public enum XRibbonStyles { Ribbon, TabArea, Tab, TabSelected, TabPagesArea, Group, GroupBody, GroupLabel, GroupPopup, Button, ButtonInner, ButtonChecked, MenuItem, MenuItemInner, Label, ChildButtonArea, KeyTip, ListItem, GalleryItem, GalleryItemSelected, Gallery, GalleryRow, ApplicationButton }
    public enum XDropDownStyles { Panel, MenuPane, PanelSeparator, Header, Items, ScrollArrow, ScrollBar, ScrollBarButtonUp, ScrollBarButtonDown, ScrollBarPage, ScrollBarThumb }
    public enum XGalleryStyles { GripHandle, GripPanel, TopGripPanel }
    public enum XFormAreaStyles { WindowButton }

    public enum StyleGlyph { None, ScrollArrowUp, ScrollArrowDown, DropDownArrow, GalleryTopGripHandle, GalleryGripHandle, GalleryTopGripper, GalleryBottomGripper, MinimizeButton, RestoreButton, CloseButton }

    public enum StyleColor
    {
        ScrollBarArrow, ScrollBarArrowHot, ScrollBarArrowPressed,
        ScrollBarButtonBorder, ScrollBarButtonHotBorder, ScrollBarButtonPressedBorder,
        ScrollBarThumbBorder, ScrollBarThumbHotBorder, ScrollBarThumbPressedBorder,
        GalleryResizeGripper, FormGlyph, FormHotGlyph, FormPressedGlyph, FormHotCloseButton, FormPressedCloseButton, FrameGlyph,
    }

    public enum StyleBrush { ScrollBarButton, ScrollBarButtonHot, ScrollBarButtonPressed, ScrollBarThumb, ScrollBarThumbHot, ScrollBarThumbPressed, ScrollBarTrack, FormHotButton, FormPressedButton, FormHotCloseButton, FormPressedCloseButton }

    public enum StyleConst { TabAreaHeight, ContentAreaHeight, SmallItemHeight, MdiChildButtonWidth }

    /// <summary>The element styles of a ribbon, by name.</summary>
    public class XStyleSet
    {
        readonly Dictionary<string, Style> _styles = new Dictionary<string, Style>();

        public XStyleSet() : this(new RibbonStyle()) { }

        public XStyleSet(RibbonStyle style)
        {
            LegacyStyle = style;
            Color hot = Color.FromArgb(205, 230, 247), hotBorder = Color.FromArgb(146, 192, 224), pressed = Color.FromArgb(146, 192, 224);
            Color back = Color.FromArgb(243, 243, 243), line = Color.FromArgb(210, 210, 210);
            Add(XRibbonStyles.Ribbon, new Style { BackColor = back, HorizontalAlignment = Alignment.Stretch });
            Add(XRibbonStyles.TabArea, new Style { BackColor = back, Padding = new Thickness(2, 2, 2, 0) });
            var tab = Add(XRibbonStyles.Tab, new Style { Padding = new Thickness(12, 4, 12, 4), Margins = new Thickness(1, 0, 1, 0), VerticalAlignment = Alignment.Center });
            tab.Hot.ForeColor = Color.FromArgb(30, 90, 160);
            var tabSelected = Add(XRibbonStyles.TabSelected, new Style { Padding = new Thickness(12, 4, 12, 4), Margins = new Thickness(1, 0, 1, 0), VerticalAlignment = Alignment.Center, BackColor = Color.White, Border = new Thickness(1, 1, 1, 0), BorderColor = line, ForeColor = Color.FromArgb(30, 90, 160) });
            Add(XRibbonStyles.TabPagesArea, new Style { BackColor = Color.White, Border = new Thickness(0, 1, 0, 1), BorderColor = line, Padding = new Thickness(2), Margins = new Thickness(0, 0, 0, 0) });
            Add(XRibbonStyles.Group, new Style { Border = new Thickness(0, 0, 1, 0), BorderColor = line, Padding = new Thickness(3, 2, 4, 0) });
            Add(XRibbonStyles.GroupLabel, new Style { ForeColor = Color.FromArgb(96, 96, 96), HorizontalAlignment = Alignment.Center, Padding = new Thickness(2, 1, 2, 2), WordWrap = false });
            Add(XRibbonStyles.GroupPopup, new Style { BackColor = Color.White, Border = new Thickness(1), BorderColor = line, Padding = new Thickness(2) });
            var button = Add(XRibbonStyles.Button, new Style { Padding = new Thickness(3, 2, 3, 2), Border = new Thickness(1), BorderColor = Color.Transparent, ChildSpacing = new Size(3, 2), VerticalAlignment = Alignment.Center, HorizontalAlignment = Alignment.Center, WordWrap = false });
            button.Hot.BackColor = hot;
            button.Hot.BorderColor = hotBorder;
            button.Pressed.BackColor = pressed;
            button.Pressed.BorderColor = hotBorder;
            button.Disabled.ForeColor = SystemColors.GrayText;
            var menuItem = Add(XRibbonStyles.MenuItem, new Style { HorizontalAlignment = Alignment.Stretch, VerticalAlignment = Alignment.Stretch, WordWrap = false });
            menuItem.Hot.BackColor = hot;
            menuItem.Pressed.BackColor = pressed;
            var menuInner = Add(XRibbonStyles.MenuItemInner, new Style { Padding = new Thickness(6, 3, 12, 3), ChildSpacing = new Size(6, 0), HorizontalAlignment = Alignment.Near, VerticalAlignment = Alignment.Center, WordWrap = false });
            menuInner.Hot.BackColor = hot;
            var inner = Add(XRibbonStyles.ButtonInner, new Style { ChildSpacing = new Size(3, 2), HorizontalAlignment = Alignment.Center, VerticalAlignment = Alignment.Center, WordWrap = false });
            inner.Hot.BackColor = hot;
            var check = Add(XRibbonStyles.ButtonChecked, button.Clone());
            check.BackColor = pressed;
            check.BorderColor = hotBorder;
            Add(XRibbonStyles.Label, new Style { Padding = new Thickness(3, 2, 3, 2), ChildSpacing = new Size(3, 0), VerticalAlignment = Alignment.Center, WordWrap = false });
            Add(XRibbonStyles.GroupBody, new Style { HorizontalAlignment = Alignment.Stretch });
            Add(XRibbonStyles.ChildButtonArea, new Style { Padding = new Thickness(0) });
            Add(XRibbonStyles.KeyTip, new Style { BackColor = Color.FromArgb(64, 64, 64), ForeColor = Color.White });
            var listItem = Add(XRibbonStyles.ListItem, new Style { Padding = new Thickness(4, 3, 4, 3), Border = new Thickness(1), BorderColor = Color.Transparent, ChildSpacing = new Size(6, 0), VerticalAlignment = Alignment.Center, WordWrap = false });
            listItem.Hot.BackColor = hot;
            listItem.Hot.BorderColor = hotBorder;
            listItem.Pressed.BackColor = pressed;
            var galleryItem = Add(XRibbonStyles.GalleryItem, new Style { Padding = new Thickness(3), Margins = new Thickness(1), Border = new Thickness(1), BorderColor = Color.Transparent, ChildSpacing = new Size(3, 2), HorizontalAlignment = Alignment.Center, VerticalAlignment = Alignment.Center, WordWrap = false });
            galleryItem.Hot.BackColor = hot;
            galleryItem.Hot.BorderColor = hotBorder;
            var selected = Add(XRibbonStyles.GalleryItemSelected, galleryItem.Clone());
            selected.BackColor = pressed;
            selected.BorderColor = Color.FromArgb(60, 127, 177);
            selected.Hot.BackColor = pressed;
            selected.Hot.BorderColor = Color.FromArgb(60, 127, 177);
            Add(XRibbonStyles.Gallery, new Style { Border = new Thickness(1), BorderColor = line, BackColor = Color.White });
            Add(XRibbonStyles.GalleryRow, new Style { Padding = new Thickness(1), VerticalAlignment = Alignment.Center });
            var app = Add(XRibbonStyles.ApplicationButton, new Style { BackColor = Color.FromArgb(43, 87, 154), ForeColor = Color.White, Padding = new Thickness(12, 4, 12, 4), Margins = new Thickness(0, 0, 4, 0), VerticalAlignment = Alignment.Center, WordWrap = false });
            app.Hot.BackColor = Color.FromArgb(62, 109, 181);
            app.Pressed.BackColor = Color.FromArgb(25, 71, 138);

            Add(XDropDownStyles.Panel, new Style { BackColor = Color.White, HorizontalAlignment = Alignment.Stretch });
            Add(XDropDownStyles.MenuPane, new Style { BackColor = Color.White, HorizontalAlignment = Alignment.Stretch });
            Add(XDropDownStyles.PanelSeparator, new Style { BackColor = line });
            Add(XDropDownStyles.Items, new Style { Padding = new Thickness(2), HorizontalAlignment = Alignment.Stretch });
            Add(XDropDownStyles.Header, new Style { BackColor = back, ForeColor = Color.FromArgb(64, 64, 64), Padding = new Thickness(6, 3, 6, 3), Border = new Thickness(0, 0, 0, 1), BorderColor = line, WordWrap = false });
            Add(XDropDownStyles.ScrollArrow, new Style(this) { Name = "ScrollArrow" });
            Add(XDropDownStyles.ScrollBar, new Style { BackColor = back });
            Add(XDropDownStyles.ScrollBarButtonUp, new Style(this) { Name = "ScrollBarButtonUp" });
            Add(XDropDownStyles.ScrollBarButtonDown, new Style(this) { Name = "ScrollBarButtonDown" });
            Add(XDropDownStyles.ScrollBarPage, new Style(this) { Name = "ScrollBarPage" });
            Add(XDropDownStyles.ScrollBarThumb, new Style(this) { Name = "ScrollBarThumb" });

            Add(XGalleryStyles.GripHandle, new Style(this) { Name = "GripHandle", BackImageAlignment = ImageAlignment.MiddleCenter });
            Add(XGalleryStyles.GripPanel, new Style { BackColor = back, Border = new Thickness(0, 1, 0, 0), BorderColor = line, HorizontalAlignment = Alignment.Far });
            Add(XGalleryStyles.TopGripPanel, new Style { BackColor = back, Border = new Thickness(0, 0, 0, 1), BorderColor = line, HorizontalAlignment = Alignment.Far });

            Add(XFormAreaStyles.WindowButton, new Style(this) { Name = "WindowButton", BackImageAlignment = ImageAlignment.MiddleCenter });
        }

        Style Add(Enum key, Style style)
        {
            _styles[key.GetType().Name + "." + key] = style;
            return style;
        }

        Style Get(Enum key) => _styles[key.GetType().Name + "." + key];

        public Style this[XRibbonStyles key] => Get(key);
        public Style this[XDropDownStyles key] => Get(key);
        public Style this[XGalleryStyles key] => Get(key);
        public Style this[XFormAreaStyles key] => Get(key);

        /// <summary>The colours, brushes, glyphs and constants of the look.</summary>
        public RibbonStyle LegacyStyle { get; }
    }

    /// <summary>Colours, brushes, glyph images and size constants of a look.</summary>
    public class RibbonStyle
    {
        public StyleColorSet ColorSet { get; } = new StyleColorSet();
        public StyleBrushSet BrushSet { get; } = new StyleBrushSet();
        public StyleGlyphSet GlyphSet { get; } = new StyleGlyphSet();
        public StyleConstSet ConstSet { get; } = new StyleConstSet();
    }

    public class StyleColorSet
    {
        public Color this[StyleColor color]
        {
            get
            {
                switch (color)
                {
                    case StyleColor.ScrollBarArrow: return Color.FromArgb(96, 96, 96);
                    case StyleColor.ScrollBarArrowHot: return Color.FromArgb(30, 90, 160);
                    case StyleColor.ScrollBarArrowPressed: return Color.Black;
                    case StyleColor.ScrollBarButtonHotBorder:
                    case StyleColor.ScrollBarThumbHotBorder: return Color.FromArgb(146, 192, 224);
                    case StyleColor.ScrollBarButtonPressedBorder:
                    case StyleColor.ScrollBarThumbPressedBorder: return Color.FromArgb(60, 127, 177);
                    case StyleColor.ScrollBarThumbBorder: return Color.FromArgb(180, 180, 180);
                    case StyleColor.ScrollBarButtonBorder: return Color.FromArgb(225, 225, 225);
                    case StyleColor.GalleryResizeGripper: return Color.FromArgb(128, 128, 128);
                    case StyleColor.FormHotGlyph:
                    case StyleColor.FormPressedGlyph: return Color.Black;
                    case StyleColor.FormHotCloseButton:
                    case StyleColor.FormPressedCloseButton: return Color.White;
                    default: return Color.FromArgb(64, 64, 64);
                }
            }
        }

        /// <summary>A brush of the colour (shared; not to be disposed by the caller).</summary>
        public Brush GetBrush(StyleColor color)
        {
            if (!_brushes.TryGetValue(color, out Brush b))
                _brushes[color] = b = new SolidBrush(this[color]);
            return b;
        }

        readonly Dictionary<StyleColor, Brush> _brushes = new Dictionary<StyleColor, Brush>();
    }

    public class StyleBrushSet
    {
        /// <summary>The background of a part in a state.</summary>
        public IBrushProvider GetBrushProvider(StyleBrush brush)
        {
            Color c;
            switch (brush)
            {
                case StyleBrush.ScrollBarButtonHot:
                case StyleBrush.ScrollBarThumbHot:
                case StyleBrush.FormHotButton: c = Color.FromArgb(205, 230, 247); break;
                case StyleBrush.ScrollBarButtonPressed:
                case StyleBrush.ScrollBarThumbPressed:
                case StyleBrush.FormPressedButton: c = Color.FromArgb(146, 192, 224); break;
                case StyleBrush.ScrollBarThumb: c = Color.FromArgb(218, 218, 218); break;
                case StyleBrush.ScrollBarTrack: c = Color.FromArgb(240, 240, 240); break;
                case StyleBrush.FormHotCloseButton: c = Color.FromArgb(232, 17, 35); break;
                case StyleBrush.FormPressedCloseButton: c = Color.FromArgb(241, 112, 122); break;
                default: c = Color.FromArgb(248, 248, 248); break;
            }
            return new BackgroundBrushProvider { BackColor = c };
        }
    }

    public class StyleGlyphSet
    {
        readonly Dictionary<string, Image> _images = new Dictionary<string, Image>();

        /// <summary>The glyph's shape as path data on a 16 x 16 box (null for None).</summary>
        static string PathOf(StyleGlyph glyph)
        {
            switch (glyph)
            {
                case StyleGlyph.ScrollArrowUp: return "M4 10 L8 5 L12 10 Z";
                case StyleGlyph.ScrollArrowDown:
                case StyleGlyph.DropDownArrow: return "M4 6 L12 6 L8 11 Z";
                case StyleGlyph.GalleryGripHandle:
                case StyleGlyph.GalleryBottomGripper: return "M12 4 H14 V6 H12 Z M8 8 H10 V10 H8 Z M12 8 H14 V10 H12 Z M4 12 H6 V14 H4 Z M8 12 H10 V14 H8 Z M12 12 H14 V14 H12 Z";
                case StyleGlyph.GalleryTopGripHandle:
                case StyleGlyph.GalleryTopGripper: return "M12 2 H14 V4 H12 Z M8 2 H10 V4 H8 Z M12 6 H14 V8 H12 Z M4 2 H6 V4 H4 Z M8 6 H10 V8 H8 Z M12 10 H14 V12 H12 Z";
                case StyleGlyph.MinimizeButton: return "M3 8 H13 V9 H3 Z";
                case StyleGlyph.RestoreButton: return "M5 3 H13 V11 H11 V10 H12 V4 H6 V5 H5 Z M3 5 H11 V13 H3 Z M4 6 V12 H10 V6 Z";
                case StyleGlyph.CloseButton: return "M3 4 L4 3 L8 7 L12 3 L13 4 L9 8 L13 12 L12 13 L8 9 L4 13 L3 12 L7 8 Z";
                default: return null;
            }
        }

        /// <summary>The glyph as a path icon (null for None).</summary>
        public C1PathIcon CreateIcon(StyleGlyph glyph)
        {
            string data = PathOf(glyph);
            return data == null ? null : new C1PathIcon { Data = data, ViewBox = new Rectangle(0, 0, 16, 16), Size = GetSize(glyph) };
        }

        /// <summary>The glyph's size.</summary>
        public Size GetSize(StyleGlyph glyph) =>
            glyph == StyleGlyph.GalleryTopGripper || glyph == StyleGlyph.GalleryBottomGripper ? new Size(12, 12) : new Size(16, 16);

        /// <summary>The glyph drawn in the colour (mirrored right-to-left); null for None.</summary>
        public Image GetColored(StyleGlyph glyph, Color color, bool rightToLeft)
        {
            var icon = CreateIcon(glyph);
            if (icon == null) return null;
            string key = glyph + "|" + color.ToArgb() + "|" + rightToLeft;
            if (!_images.TryGetValue(key, out Image image))
            {
                using (var renderer = new PathIconRenderer(icon, 96) { Color = color, RightToLeft = rightToLeft })
                    image = new Bitmap(renderer.GetImage());
                _images[key] = image;
            }
            return image;
        }
    }

    public class StyleConstSet
    {
        /// <summary>The size constant in logical (96 DPI) pixels.</summary>
        public int this[StyleConst key]
        {
            get
            {
                switch (key)
                {
                    case StyleConst.TabAreaHeight: return 24;
                    case StyleConst.ContentAreaHeight: return 94;
                    case StyleConst.SmallItemHeight: return 22;
                    default: return 28;
                }
            }
        }
    }
}
