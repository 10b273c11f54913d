/*
 * Defines the theme's style tree for the data filter. Each part (caption, filters, editors,
 * buttons, check boxes, scroll bars, range sliders) is a style class whose state and sub-part
 * styles are built once in its internal constructor. These are stored, like its other settings,
 * through GetProperty and SetProperty under the property's own name. Sub-styles have internal
 * setters, so outside code can edit their contents but cannot swap them, and the designer
 * serializes them by content. Several parts carry a static DataFilterStyleConstants holding that
 * part's starting values. DataFilterScrollBarStyle is the one part that copies itself onto live
 * elements, through ApplyToBar.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// The built-in values a theme part starts from (DataFilterThemeProvider reads them).
    /// </summary>
    internal sealed class DataFilterStyleConstants
    {
        /// <summary>
        /// Each field starts at these defaults, and a part's Constants overrides only what its
        /// initializer names; for example, DataFilterFilterStyle keeps this font and white
        /// background and changes only Padding, to 4.
        /// </summary>
        public Font Font = Control.DefaultFont;
        public Color BackColor = Color.White;
        public Color Border = Color.FromArgb(204, 204, 204);
        public Color ForeColor = Color.Black;
        public int Margin;
        public int Padding;
        /// <summary>
        /// Hot, Pressed and HotPressed stay null unless an initializer sets them; of the parts here
        /// only DataFilterButtonStyle does, so they are null on every other part's Constants.
        /// </summary>
        public DataFilterStyleConstants Hot, Pressed, HotPressed;
    }

    /// <summary>
    /// The general look of the data filter.
    /// </summary>
    public class DataFilterCommonStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Static, so one instance is shared by every DataFilterCommonStyle; readonly fixes only
        /// the reference and the public fields stay writable, so changing one changes the starting
        /// value for all.
        /// </summary>
        internal static readonly DataFilterStyleConstants Constants = new DataFilterStyleConstants();

        /// <summary>
        /// The internal constructor means only code in this assembly can create one.
        /// </summary>
        internal DataFilterCommonStyle() { }
    }

    /// <summary>
    /// The look of the data filter's caption.
    /// </summary>
    public class DataFilterHeaderStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Starts from the defaults but with its own background and Padding 2; Margin stays 0.
        /// </summary>
        internal static readonly DataFilterStyleConstants Constants = new DataFilterStyleConstants { BackColor = Color.FromArgb(240, 240, 240), Padding = 2 };

        internal DataFilterHeaderStyle() { }

        /// <summary>
        /// The getter unboxes whatever GetProperty returns, so the stored value must be a bool.
        /// </summary>
        public bool WordWrap { get => (bool)GetProperty("WordWrap"); set => SetProperty(value, "WordWrap"); }
    }

    /// <summary>
    /// The look of each filter's caption, its expand glyph and its clear-filter glyph.
    /// </summary>
    public class DataFilterCaptionStyle : BaseItemStyle
    {
        /// <summary>
        /// Builds the three sub-styles once; each is then reached through its getter, which casts
        /// the stored object back to its type.
        /// </summary>
        internal DataFilterCaptionStyle()
        {
            Expanded = new BaseSubItemStyle();
            Glyph = new DataFilterCaptionGlyphStyle();
            FilterClearGlyph = new DataFilterClearGlyphStyle();
        }

        /// <summary>
        /// Content serialization makes the designer write out the nested style's settings rather
        /// than a new instance, which matches the internal setter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseSubItemStyle Expanded { get => (BaseSubItemStyle)GetProperty("Expanded"); internal set => SetProperty(value, "Expanded"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterCaptionGlyphStyle Glyph { get => (DataFilterCaptionGlyphStyle)GetProperty("Glyph"); internal set => SetProperty(value, "Glyph"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterClearGlyphStyle FilterClearGlyph { get => (DataFilterClearGlyphStyle)GetProperty("FilterClearGlyph"); internal set => SetProperty(value, "FilterClearGlyph"); }

        /// <summary>
        /// Like WordWrap, these getters cast the stored value, so it must be of the declared type.
        /// </summary>
        public Corners Corners { get => (Corners)GetProperty("Corners"); set => SetProperty(value, "Corners"); }
        public Alignment HorizontalAlignment { get => (Alignment)GetProperty("HorizontalAlignment"); set => SetProperty(value, "HorizontalAlignment"); }
        public Alignment VerticalAlignment { get => (Alignment)GetProperty("VerticalAlignment"); set => SetProperty(value, "VerticalAlignment"); }
        public bool WordWrap { get => (bool)GetProperty("WordWrap"); set => SetProperty(value, "WordWrap"); }
    }

    /// <summary>
    /// The expand/collapse glyph of a filter caption.
    /// </summary>
    public class DataFilterCaptionGlyphStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Expanded and Collapsed hold the glyph's look in each state, while GlyphType and
        /// GlyphSize are plain settings read back by cast.
        /// </summary>
        internal DataFilterCaptionGlyphStyle()
        {
            Expanded = new DataFilterExpandedGlyphStyle();
            Collapsed = new DataFilterCollapsedGlyphStyle();
        }

        public DataFilterGlyphType GlyphType { get => (DataFilterGlyphType)GetProperty("GlyphType"); set => SetProperty(value, "GlyphType"); }
        public GlyphSize GlyphSize { get => (GlyphSize)GetProperty("GlyphSize"); set => SetProperty(value, "GlyphSize"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterExpandedGlyphStyle Expanded { get => (DataFilterExpandedGlyphStyle)GetProperty("Expanded"); internal set => SetProperty(value, "Expanded"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterCollapsedGlyphStyle Collapsed { get => (DataFilterCollapsedGlyphStyle)GetProperty("Collapsed"); internal set => SetProperty(value, "Collapsed"); }
    }

    /// <summary>
    /// These classes add no members; each gives one state or sub-part its own type, and its
    /// internal constructor means only this assembly creates it.
    /// </summary>
    public class DataFilterExpandedGlyphStyle : BaseItemStyle { internal DataFilterExpandedGlyphStyle() { } }

    public class DataFilterCollapsedGlyphStyle : BaseItemStyle { internal DataFilterCollapsedGlyphStyle() { } }

    public class DataFilterClearGlyphStyle : BaseItemStyle { internal DataFilterClearGlyphStyle() { } }

    /// <summary>
    /// The look of the area of each filter.
    /// </summary>
    public class DataFilterFilterStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Only Padding differs from the defaults: 4 here against 0.
        /// </summary>
        internal static readonly DataFilterStyleConstants Constants = new DataFilterStyleConstants { Padding = 4 };

        internal DataFilterFilterStyle() { }
    }

    /// <summary>
    /// The look of the editors (search box, spin and date editors) and their arrows.
    /// </summary>
    public class DataFilterEditorStyle : BaseSubItemStyle
    {
        internal static readonly DataFilterStyleConstants Constants = new DataFilterStyleConstants { Padding = 2 };

        /// <summary>
        /// Builds the hover, selected, hover-while-selected and arrow styles; the three state
        /// styles are separate objects, so a setting made on Hot does not carry into HotSelected.
        /// </summary>
        internal DataFilterEditorStyle()
        {
            Hot = new DataFilterEditorHotStyle();
            Selected = new DataFilterEditorSelectedStyle();
            HotSelected = new DataFilterEditorHotSelectedStyle();
            Arrow = new DataFilterArrowStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterEditorHotStyle Hot { get => (DataFilterEditorHotStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterEditorSelectedStyle Selected { get => (DataFilterEditorSelectedStyle)GetProperty("Selected"); internal set => SetProperty(value, "Selected"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterEditorHotSelectedStyle HotSelected { get => (DataFilterEditorHotSelectedStyle)GetProperty("HotSelected"); internal set => SetProperty(value, "HotSelected"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterArrowStyle Arrow { get => (DataFilterArrowStyle)GetProperty("Arrow"); internal set => SetProperty(value, "Arrow"); }
    }

    public class DataFilterEditorHotStyle : BaseSubItemStyle { internal DataFilterEditorHotStyle() { } }

    public class DataFilterEditorSelectedStyle : BaseSubItemStyle { internal DataFilterEditorSelectedStyle() { } }

    public class DataFilterEditorHotSelectedStyle : BaseSubItemStyle { internal DataFilterEditorHotSelectedStyle() { } }

    public class DataFilterArrowStyle : BaseItemStyle { internal DataFilterArrowStyle() { } }

    /// <summary>
    /// The look of the buttons.
    /// </summary>
    public class DataFilterButtonStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Nested constants do not inherit from the outer one: Hot sets only BackColor and Border,
        /// so its Padding is 0, not 2, and its ForeColor is black from the field default. Pressed
        /// and HotPressed carry the same two colours.
        /// </summary>
        internal static readonly DataFilterStyleConstants Constants = new DataFilterStyleConstants
        {
            Border = Color.FromArgb(171, 171, 171),
            Padding = 2,
            Hot = new DataFilterStyleConstants { BackColor = Color.FromArgb(229, 241, 251), Border = Color.FromArgb(0, 120, 215) },
            Pressed = new DataFilterStyleConstants { BackColor = Color.FromArgb(204, 228, 247), Border = Color.FromArgb(0, 84, 153) },
            HotPressed = new DataFilterStyleConstants { BackColor = Color.FromArgb(204, 228, 247), Border = Color.FromArgb(0, 84, 153) },
        };

        /// <summary>
        /// Builds the hover and pressed styles the buttons switch between.
        /// </summary>
        internal DataFilterButtonStyle()
        {
            Hot = new DataFilterButtonHotStyle();
            Pressed = new DataFilterButtonPressedStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterButtonHotStyle Hot { get => (DataFilterButtonHotStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterButtonPressedStyle Pressed { get => (DataFilterButtonPressedStyle)GetProperty("Pressed"); internal set => SetProperty(value, "Pressed"); }
    }

    public class DataFilterButtonHotStyle : BaseSubItemStyle { internal DataFilterButtonHotStyle() { } }

    public class DataFilterButtonPressedStyle : BaseSubItemStyle { internal DataFilterButtonPressedStyle() { } }

    /// <summary>
    /// The look of the check boxes and their glyphs.
    /// </summary>
    public class DataFilterCheckBoxStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Check boxes start with Padding 2 and otherwise the defaults.
        /// </summary>
        internal static readonly DataFilterStyleConstants Constants = new DataFilterStyleConstants { Padding = 2 };

        internal DataFilterCheckBoxStyle()
        {
            Glyph = new DataFilterCheckBoxGlyphStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterCheckBoxGlyphStyle Glyph { get => (DataFilterCheckBoxGlyphStyle)GetProperty("Glyph"); internal set => SetProperty(value, "Glyph"); }
    }

    public class DataFilterCheckBoxGlyphStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Holds one glyph style per check state; GlyphSize is set once on this parent, not per
        /// state.
        /// </summary>
        internal DataFilterCheckBoxGlyphStyle()
        {
            Checked = new DataFilterCheckedGlyphStyle();
            Unchecked = new DataFilterUncheckedGlyphStyle();
            Indeterminate = new DataFilterIndeterminateGlyphStyle();
        }

        public GlyphSize GlyphSize { get => (GlyphSize)GetProperty("GlyphSize"); set => SetProperty(value, "GlyphSize"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterCheckedGlyphStyle Checked { get => (DataFilterCheckedGlyphStyle)GetProperty("Checked"); internal set => SetProperty(value, "Checked"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterUncheckedGlyphStyle Unchecked { get => (DataFilterUncheckedGlyphStyle)GetProperty("Unchecked"); internal set => SetProperty(value, "Unchecked"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterIndeterminateGlyphStyle Indeterminate { get => (DataFilterIndeterminateGlyphStyle)GetProperty("Indeterminate"); internal set => SetProperty(value, "Indeterminate"); }
    }

    public class DataFilterCheckedGlyphStyle : BaseItemStyle { internal DataFilterCheckedGlyphStyle() { } }

    public class DataFilterUncheckedGlyphStyle : BaseItemStyle { internal DataFilterUncheckedGlyphStyle() { } }

    public class DataFilterIndeterminateGlyphStyle : BaseItemStyle { internal DataFilterIndeterminateGlyphStyle() { } }

    /// <summary>
    /// The look of the scroll bars of the check lists.
    /// </summary>
    public class DataFilterScrollBarStyle : BaseSubItemStyle
    {
        internal DataFilterScrollBarStyle()
        {
            Buttons = new DataFilterScrollButtonsStyle();
            Thumb = new DataFilterScrollThumbStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterScrollButtonsStyle Buttons { get => (DataFilterScrollButtonsStyle)GetProperty("Buttons"); internal set => SetProperty(value, "Buttons"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterScrollThumbStyle Thumb { get => (DataFilterScrollThumbStyle)GetProperty("Thumb"); internal set => SetProperty(value, "Thumb"); }

        /// <summary>
        /// Gives a scroll panel's bars this look.
        /// </summary>
        internal void ApplyToBar(ScrollBarPanel panel)
        {
            // Restyles both bars the same way. For each bar the background and border come from
            // this style, the two line buttons from Buttons, and the thumb from Thumb. With three
            // ApplyToStyle calls per part, that is nine per bar and eighteen in all. Both bars
            // must exist, since each is dereferenced.
            foreach (var bar in new[] { panel.ScrollBarVertical, panel.ScrollBarHorizontal })
            {
                bar.Style.BackColor = BackColor;
                bar.Style.BorderColor = BorderColor;
                foreach (var button in new[] { bar.LineUpButton, bar.LineDownButton })
                    Apply(button.Style, Buttons, Buttons.Hot, Buttons.Pressed);
                Apply(bar.Thumb.Style, Thumb, Thumb.Hot, Thumb.Pressed);
                // SetDirty is called only after every part of the bar has its new values.
                bar.SetDirty();
            }
        }

        /// <summary>
        /// Copies the normal look onto target itself and the hover and pressed looks onto
        /// target.Hot and target.Pressed, so the element's state styles follow the theme's.
        /// </summary>
        static void Apply(Style target, BaseSubItemStyle style, BaseSubItemStyle hot, BaseSubItemStyle pressed)
        {
            style.ApplyToStyle(target);
            hot.ApplyToStyle(target.Hot);
            pressed.ApplyToStyle(target.Pressed);
        }
    }

    public class DataFilterScrollButtonsStyle : BaseSubItemStyle
    {
        internal DataFilterScrollButtonsStyle()
        {
            // Hot and Pressed are created here; ApplyToBar reads them for both line buttons of
            // each bar.
            Hot = new DataFilterScrollButtonsHotStyle();
            Pressed = new DataFilterScrollButtonsPressedStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterScrollButtonsHotStyle Hot { get => (DataFilterScrollButtonsHotStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterScrollButtonsPressedStyle Pressed { get => (DataFilterScrollButtonsPressedStyle)GetProperty("Pressed"); internal set => SetProperty(value, "Pressed"); }
    }

    public class DataFilterScrollButtonsHotStyle : BaseSubItemStyle { internal DataFilterScrollButtonsHotStyle() { } }

    public class DataFilterScrollButtonsPressedStyle : BaseSubItemStyle { internal DataFilterScrollButtonsPressedStyle() { } }

    public class DataFilterScrollThumbStyle : BaseSubItemStyle
    {
        internal DataFilterScrollThumbStyle()
        {
            // The thumb gets its own hover and pressed styles, separate from the line buttons'
            // styles.
            Hot = new DataFilterScrollThumbHotStyle();
            Pressed = new DataFilterScrollThumbPressedStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterScrollThumbHotStyle Hot { get => (DataFilterScrollThumbHotStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterScrollThumbPressedStyle Pressed { get => (DataFilterScrollThumbPressedStyle)GetProperty("Pressed"); internal set => SetProperty(value, "Pressed"); }
    }

    public class DataFilterScrollThumbHotStyle : BaseSubItemStyle { internal DataFilterScrollThumbHotStyle() { } }

    public class DataFilterScrollThumbPressedStyle : BaseSubItemStyle { internal DataFilterScrollThumbPressedStyle() { } }

    /// <summary>
    /// The look of range sliders: the bar colour and the thumbs.
    /// </summary>
    public class DataFilterRangeSliderStyle : BaseSubItemStyle
    {
        internal DataFilterRangeSliderStyle()
        {
            // The thumbs reuse the button style class, so they come with their own hot and pressed
            // styles.
            Thumb = new DataFilterButtonStyle();
        }

        public Color BarColor { get => (Color)GetProperty("BarColor"); set => SetProperty(value, "BarColor"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterButtonStyle Thumb { get => (DataFilterButtonStyle)GetProperty("Thumb"); internal set => SetProperty(value, "Thumb"); }
    }
}
