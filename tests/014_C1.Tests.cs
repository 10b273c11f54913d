/*
 * Tests the colour and font pickers' inner parts directly with xUnit, without building
 * C1ColorPicker or C1FontPicker. Each test builds a drop-down panel, swatch, font list or edit
 * box, drives it with keys, clicks, focus calls or values, and then checks the selection, focus,
 * events or render style it ends with. The pickers' static helpers (formatting, parsing, font
 * lookup, validation message) are checked as plain functions with theory rows. DropDown and Fonts
 * build the shared fixtures. Every test joins the Part014 collection, so no two of them create
 * controls at the same time.
 */
extern alias pickers;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input.Base;
using C1.Win.Themes;
using pickers::C1.Win.Input.Pickers;
using pickers::C1.Win.Input.Pickers.ColorPicker;
using pickers::C1.Win.Input.Pickers.ColorPicker.Styles;
using pickers::C1.Win.Input.Pickers.Localization;
using Xunit;
using ColorButtonItem = pickers::ColorButtonItem;
using ColorCustomizePanel = pickers::ColorCustomizePanel;
using ColorNumericHost = pickers::ColorNumericHost;
using ColorPickerApplyPanel = pickers::ColorPickerApplyPanel;
using ColorPickerDropDownPanel = pickers::ColorPickerDropDownPanel;
using ColorSwatchPanel = pickers::ColorSwatchPanel;
using CustomColorsPanel = pickers::CustomColorsPanel;
using Defaults = pickers::Defaults;
using FontPickerEditBox = pickers::FontPickerEditBox;
using FontPickerItem = pickers::FontPickerItem;
using FontPickerListView = pickers::FontPickerListView;
using FontPickerOptions = pickers::FontPickerOptions;
using PaletteDefaults = pickers::PaletteDefaults;

// Part 014: the pickers' jobs on the classes C1ColorPicker and C1FontPicker build behind their licence
// check: the colour drop-down (ColorPickerDropDownPanel and its palettes, swatch grid and customize
// panel), the font list (FontPickerListView) and edit box, and the rules the pickers read and show
// their values by. The pickers ask for a licence in their constructors, which tests never get.
namespace Part014
{
    // The font list with the keys a user presses.
    class FontList : FontPickerListView
    {
        /// <summary>
        /// Only forwards the options to the base list; the test further down shows that the list's
        /// order and names follow options.Items.
        /// </summary>
        public FontList(FontPickerOptions options) : base(options) { }

        /// <summary>
        /// OnKeyDown is protected, so this wrapper lets a test press a key as if the list had the
        /// focus, without a window or message loop.
        /// </summary>
        public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));
    }

    // An editor hosting the font edit box.
    class Editor : ParentEditor { }

    // WinForms controls are made here: run apart from the other parts' window tests (Mono's X11 driver
    // hangs when two test threads drive windows at once).
    [CollectionDefinition("Part014", DisableParallelization = true)]
    public class Part014Collection { }

    /// <summary>
    /// Joining the collection defined above keeps these tests from running alongside other
    /// window-creating tests.
    /// </summary>
    [Collection("Part014")]
    public class PickerTests
    {
        // The colour drop-down hosted as the colour picker hosts it, styled by the built-in look.
        static ColorPickerDropDownPanel DropDown(out XView view)
        {
            var panel = new ColorPickerDropDownPanel();
            // Hosting the panel in an XView gives its elements a focus owner, which the swatch and
            // Tab tests read back through view.FocusedElement.
            view = new XView { Element = panel };
            // Applies the built-in default style at 96 DPI before any layout, so measured sizes
            // and render styles match the default look.
            panel.ApplyStyle(ColorPickerStyles.CreateDefault(new BaseThemeProvider()), 96);
            // The preferred-size pass lays the panel out, so child panels and their bounds exist
            // before tests navigate or hit-test them; the returned size is not used.
            panel.GetPreferredSize(Size.Empty);
            return panel;
        }

        static FontPickerOptions Fonts(params string[] names)
        {
            // Every item gets the same default font, so only the names tell them apart, and the
            // names go in exactly in the order given.
            var options = new FontPickerOptions { IconSize = 16 };
            foreach (string name in names)
                options.Items.Add(new FontPickerOptions.FontPickerItemData { Name = name, Font = SystemFonts.DefaultFont });
            return options;
        }

        [Fact]
        public void ColorList_keys_move_the_selection_and_Enter_picks_it()
        {
            // SelectedColor is set before any navigation, so the Web tab opens with Red already
            // highlighted.
            ColorPickerDropDownPanel panel = DropDown(out _);
            int raised = 0;
            panel.ColorChanged2 += (s, e) => raised++;
            panel.SelectedColor = Color.Red;

            panel.MoveToNextTab();      // System -> Web, where Red is selected
            panel.NavigateDown();
            // Moving the highlight raises no ColorChanged2; only ActivateCurrent commits, so
            // raised stays 0 until then.
            Assert.Equal(0, raised);
            panel.ActivateCurrent();

            Assert.Equal(1, raised);
            // RosyBrown is the entry right after Red in the Web list, so NavigateDown moved
            // exactly one row before Enter picked it.
            Assert.Equal(Color.RosyBrown, panel.SelectedColor);
        }

        [Fact]
        public void SwatchGrid_arrows_move_the_focus_their_way_and_Enter_picks_the_swatch()
        {
            ColorPickerDropDownPanel panel = DropDown(out XView view);
            panel.SelectedColor = Color.SteelBlue;
            panel.MoveToPreviousTab();  // System -> Custom
            panel.NavigateForward();    // the no-colour button
            panel.NavigateForward();    // the swatch grid's first swatch
            // CanMoveRight and CanMoveLeft are called for their side effect of moving the swatch
            // focus: three steps right and one left leave column 2 of the first row, and
            // NavigateDown then drops into the second row.
            panel.CanMoveRight();
            panel.CanMoveRight();
            panel.CanMoveRight();
            panel.CanMoveLeft();
            panel.NavigateDown();

            var swatch = (pickers::ColorSwatch)view.FocusedElement;
            swatch.OnKeyDown(new KeyEventArgs(Keys.Enter));

            // The grid colours are read row by row, so row 1, column 2 is index GridColumnCount +
            // 2.
            Assert.Equal(PaletteDefaults.Default.GridColors[Defaults.GridColumnCount + 2], swatch.SelectedColor);
            Assert.Equal(swatch.SelectedColor, panel.SelectedColor);
        }

        [Fact]
        public void Tab_goes_on_from_the_part_that_got_the_focus_however_it_got_it()
        {
            ColorPickerDropDownPanel panel = DropDown(out XView view);
            panel.MoveToPreviousTab();  // System -> Custom
            // Children[3] is the custom-colours panel and its Children[2] the customize panel;
            // these indexes depend on the order in which the drop-down adds its parts.
            var customize = (ColorCustomizePanel)((CustomColorsPanel)panel.Children[3]).Children[2];

            // Focusing the element directly goes around the panel's own navigation, which is the
            // case this test covers.
            customize[0, 2].Element.Focus();    // the Red field, as a click gives it the focus
            panel.NavigateForward();
            // The indexer is [row, column]: from row 0, column 2, NavigateForward lands on row 1
            // of the same column, the next channel field.
            Assert.Same(customize[1, 2].Element, view.FocusedElement);

            ((pickers::ColorTabPanel)panel.Children[0]).SelectedTab.Focus();
            panel.NavigateForward();
            // Once the tab header holds the focus, the next stop is a colour button, so navigation
            // starts again from whichever element has the focus.
            Assert.IsType<ColorButtonItem>(view.FocusedElement);
        }

        [Fact]
        public void Customize_panel_Apply_reports_the_fields_colour_with_channels_kept_to_0_to_255()
        {
            var panel = new ColorCustomizePanel();
            // AutoSizeElement.Both lets the view take the panel's size, and GetPreferredSize runs
            // that first layout.
            var view = new XView { Element = panel, AutoSizeElement = AutoSizeElement.Both };
            view.GetPreferredSize(Size.Empty);
            // Widening the panel after the first layout makes it lay out again at the new width
            // before the click position is measured.
            panel.SetPanelWidth(panel.Width + 60);
            panel.SelectedColor = Color.FromArgb(255, 10, 20, 30);
            Color applied = Color.Empty;
            panel.ColorChanged2 += (s, e) => applied = panel.SelectedColor;

            ((ColorNumericHost)panel[0, 2].Element).Edit.Value = 300;
            ((ColorNumericHost)panel[2, 2].Element).Edit.Value = 40;
            // a mouse click on Apply, whose cell spans the four rows: the button stands below the first
            var apply = ((ColorPickerApplyPanel)panel[0, 3].Element).ApplyButton;
            // GetBounds gives the button's rectangle in the view's client coordinates, the same
            // space that the mouse handlers receive.
            Rectangle r = view.GetBounds(apply);
            Assert.True(r.Top >= view.GetBounds(panel.Rows[0]).Bottom);
            var at = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
            // Control.OnMouseDown and OnMouseUp are protected, so reflection calls them on the
            // view to make a full click at the button's centre.
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(view, new object[] { at });

            // Red was typed as 300 and clamped to 255, blue set to 40, and green and alpha kept
            // from the starting 255, 10, 20, 30.
            Assert.Equal(Color.FromArgb(255, 255, 20, 40), applied);
        }

        [Fact]
        public void Empty_channel_field_reads_as_0()
        {
            // A new field holding no number must report 0 rather than fail.
            Assert.Equal(0, new ColorNumericHost().ChannelValue);
        }

        [Fact]
        public void Custom_buttons_pick_transparent_and_empty_and_show_pressed_for_their_colour()
        {
            var panel = new CustomColorsPanel();
            // The first row holds the transparent button and then the empty button, in that order.
            var buttons = ((RowPanel)panel.Children[0]).Children.Cast<ColorButtonItem>().ToArray();
            // picked starts as Black, so both Transparent and Empty show up as real changes.
            Color picked = Color.Black;
            panel.ColorChanged2 += (s, e) => picked = panel.SelectedColor;

            buttons[0].PerformClick();
            Assert.Equal(Color.Transparent, picked);
            Assert.True(buttons[0].IsPressed);
            Assert.False(buttons[1].IsPressed);

            buttons[1].PerformClick();
            // Color.Empty is not Transparent: IsEmpty is true only for default(Color), so this
            // check tells the two buttons apart.
            Assert.True(picked.IsEmpty);
            Assert.False(buttons[0].IsPressed);
            Assert.True(buttons[1].IsPressed);
        }

        [Fact]
        public void Styles_give_the_selected_item_and_the_disabled_swatch_their_look()
        {
            var styles = ColorPickerStyles.CreateDefault(new BaseThemeProvider());
            // Odd colours are set on the style so the test can see which state's style reached the
            // rendering.
            styles.DropDown.Item.Pressed.BackColor = Color.DarkOrange;
            styles.DropDown.Button.Disabled.BorderColor = Color.Olive;
            var panel = new ColorPickerDropDownPanel();
            panel.ApplyStyle(styles, 96);
            panel.SelectedColor = Color.Red;

            // Children[2] is the Web palette panel.
            var web = (ColorSwatchPanel)panel.Children[2];
            Assert.Equal(Color.Red, web.SelectedElement.SelectedColor);
            // The selected swatch renders with the Pressed item style, so its back colour is the
            // DarkOrange set above.
            Assert.Equal(Color.DarkOrange, web.SelectedElement.RenderStyle.BackColor);

            var swatch = new pickers::ColorSwatch(Color.Red, true);
            swatch.ApplyStyle(styles, 96);
            // Disabling the swatch after ApplyStyle switches it to the Disabled button style, so
            // its border turns Olive.
            swatch.Enabled = false;
            Assert.Equal(Color.Olive, swatch.RenderStyle.BorderColor);
        }

        [Fact]
        public void FontList_Down_and_a_click_select_fonts()
        {
            var list = new FontList(Fonts("Arial", "Courier New", "Times New Roman"));
            int raised = 0;
            list.SelectionChanged += (s, e) => raised++;

            // With nothing selected, the first Down lands on Arial and the second on Courier New,
            // and each raises SelectionChanged once.
            list.Key(Keys.Down);
            list.Key(Keys.Down);
            Assert.Equal(2, raised);
            Assert.Equal("Courier New", list.SelectedName);
            // Key presses leave the list in keyboard-navigation mode.
            Assert.True(list.KeyboardNavigating);

            ((FontPickerItem)list.Element.Children[2]).PerformClick();
            // A click raises SelectionChanged just as the keys do, taking the count to 3.
            Assert.Equal(3, raised);
            Assert.Equal("Times New Roman", list.SelectedName);

            list.Key(Keys.Down);        // wraps to the first font
            Assert.Equal("Arial", list.SelectedName);

            var shortList = new FontList(Fonts("Arial", "Courier New", "Times New Roman"));
            // PageDown from no selection goes to the end of the list when a page holds more than
            // the three fonts.
            shortList.Key(Keys.PageDown);   // nothing selected, fewer fonts than a page: the last one
            Assert.Equal("Times New Roman", shortList.SelectedName);
        }

        [Fact]
        public void Font_edit_box_completes_names_and_the_picker_reads_them_in_any_case()
        {
            // FontPickerEditBox needs an owning editor; Editor is an empty subclass that supplies
            // one.
            TextBox box = new FontPickerEditBox(new Editor()).TextBox;
            // The box is given a parent control, which then disposes it; AutoCompleteMode must
            // still read Append afterwards.
            using (var host = new Panel())
                host.Controls.Add(box);
            Assert.Equal(AutoCompleteMode.Append, box.AutoCompleteMode);

            FontPickerOptions options = Fonts("Arial", "Courier New");
            // The lookup ignores case but needs the whole name, so a prefix such as Courier finds
            // nothing and gives null.
            Assert.Equal("Courier New", C1FontPicker.FindFontFamily(options, "courier new"));
            Assert.Null(C1FontPicker.FindFontFamily(options, "Courier"));
        }

        [Fact]
        public void Font_list_holds_each_family_name_once_in_order()
        {
            // The list is built from the fonts installed on the machine, so the names vary; only
            // uniqueness and order are checked.
            var names = C1FontPicker.CreateOptions(FontFamily.Families).Items.Select(i => i.Name).ToList();

            Assert.NotEmpty(names);
            Assert.Equal(names.Distinct().Count(), names.Count);
            // The order must be the current culture's case-insensitive order.
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase), names);
        }

        [Theory]
        [InlineData(ColorFormatType.Default, "SteelBlue", "10, 20, 30", "128, 10, 20, 30")]
        [InlineData(ColorFormatType.Name, "SteelBlue", "#FF0A141E", "#800A141E")]
        [InlineData(ColorFormatType.RGB, "70, 130, 180", "10, 20, 30", "10, 20, 30")]
        [InlineData(ColorFormatType.ARGB, "255, 70, 130, 180", "255, 10, 20, 30", "128, 10, 20, 30")]
        [InlineData(ColorFormatType.Hex, "#FF4682B4", "#FF0A141E", "#800A141E")]
        public void Colours_show_in_the_format(ColorFormatType format, string named, string opaque, string translucent)
        {
            // SteelBlue is a known colour, so Default and Name show its name, while RGB, ARGB and
            // Hex show its numbers.
            Assert.Equal(named, C1ColorPicker.FormatColor(Color.SteelBlue, format));
            // FromArgb(10, 20, 30) is opaque and has no name: Default and RGB print three numbers,
            // and ARGB and Hex include alpha FF.
            Assert.Equal(opaque, C1ColorPicker.FormatColor(Color.FromArgb(10, 20, 30), format));
            // At alpha 128, Default puts the alpha in front, Name falls back to hex, and RGB drops
            // the alpha.
            Assert.Equal(translucent, C1ColorPicker.FormatColor(Color.FromArgb(128, 10, 20, 30), format));
            // Color.Empty shows the localized empty caption in every format.
            Assert.Equal(Strings.ColorPicker.EmptyColor, C1ColorPicker.FormatColor(Color.Empty, format));
        }

        [Theory]
        [InlineData("steelblue", 255, 70, 130, 180)]
        [InlineData("10, 20, 30", 255, 10, 20, 30)]
        [InlineData("128,10,20,30", 128, 10, 20, 30)]
        [InlineData("#0A141E", 255, 10, 20, 30)]
        [InlineData("#800A141E", 128, 10, 20, 30)]
        public void Typed_colours_are_read_in_every_format(string text, int a, int r, int g, int b)
        {
            // The parser takes names in any case, three or four comma-separated numbers with or
            // without spaces, and # with six or eight hex digits; the six-digit form gets alpha
            // 255.
            Assert.True(C1ColorPicker.TryParseColor(text, out Color c));
            // ToArgb is compared because Color equality also compares the known-colour name, and a
            // named colour would differ from FromArgb with the same channels.
            Assert.Equal(Color.FromArgb(a, r, g, b).ToArgb(), c.ToArgb());
        }

        [Theory]
        [InlineData("notacolour")]
        [InlineData("10, 20")]
        [InlineData("10, 20, 300")]
        [InlineData("#12345")]
        public void Texts_that_name_no_colour_are_refused(string text)
        {
            // These are refused: an unknown name, only two numbers, a channel above 255, and five
            // hex digits.
            Assert.False(C1ColorPicker.TryParseColor(text, out _));
        }

        [Fact]
        public void Empty_text_and_the_empty_caption_read_as_no_colour()
        {
            // Both calls return true, so no colour counts as a valid value and not as a failed
            // parse.
            Assert.True(C1ColorPicker.TryParseColor("", out Color c1) && c1.IsEmpty);
            Assert.True(C1ColorPicker.TryParseColor(Strings.ColorPicker.EmptyColor, out Color c2) && c2.IsEmpty);
        }

        [Fact]
        public void Only_ErrorMessage_reports_a_refused_text()
        {
            // Only ErrorMessage with a failed parse gives text; the None behaviour or a successful
            // parse gives null.
            Assert.Equal(Strings.Errors.ParsingError, C1PickerBase.GetValidationMessage(ValidationBehavior.ErrorMessage, false));
            Assert.Null(C1PickerBase.GetValidationMessage(ValidationBehavior.None, false));
            Assert.Null(C1PickerBase.GetValidationMessage(ValidationBehavior.ErrorMessage, true));
        }
    }
}
