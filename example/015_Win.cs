/*
 * Builds two input panels side by side. The first is filled item by item with each kind of input
 * component; the second lays out its items from a table through a BindingSource. Items flow left
 * to right, and a Break of Row ends the line after that item, so each label and its field share a
 * line. The button and the split button both advance one progress bar, the split button's entries
 * rename it, and a toggle button passes one theme object to both panels. SampleTheme answers
 * colour lookups from a dictionary and leaves fonts at the defaults it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.InputPanel;

namespace Example
{
    partial class MainForm
    {
        // Part 015: an input panel holding one of each component (its "Dark theme" button applies a
        // theme to both panels), and one bound to a small table through a BindingSource.
        static Control Part015()
        {
            var host = new Panel();
            // Docked left at a fixed 560 pixels, this panel leaves the rest of the host to the
            // bound panel.
            var panel = new C1InputPanel { Dock = DockStyle.Left, Width = 560 };
            var items = panel.Items;
            items.Add(new InputGroupHeader { Text = "Components" });
            // The bar is created before the buttons so both click handlers can capture it, but it
            // is added to the items after the menu, so it follows them on the same row.
            var progress = new InputProgressBar { Width = 150, Break = BreakType.Row };     // advanced by Button and Split
            var button = new InputButton { Text = "&Button" };
            // Each click adds 10 and wraps at 110, so the value runs 0, 10, … 100 and then back to
            // 0, never leaving the range 0 to 100.
            button.Click += (s, e) => progress.Value = (progress.Value + 10) % 110;
            items.Add(button);
            var split = new InputSplitButton { Text = "Split" };
            split.Click += (s, e) => progress.Value = (progress.Value + 10) % 110;
            foreach (string text in new[] { "First", "Second" })
            {
                var item = new InputButton { Text = text };
                // Each pass of the foreach has its own item variable, so every lambda copies the
                // text of the entry it was made for.
                item.Click += (s, e) => split.Text = item.Text;
                split.Items.Add(item);
            }
            items.Add(split);
            var menu = new InputMenu { Text = "Menu" };
            menu.Items.Add(new InputButton { Text = "New" });
            menu.Items.Add(new InputButton { Text = "Bold", CheckOnClick = true });
            menu.Items.Add(new InputSeparator());
            menu.Items.Add(new InputButton { Text = "Close" });
            items.Add(menu);
            items.Add(progress);
            items.Add(new InputCheckBox { Text = "Check box", Break = BreakType.Row });
            items.Add(new InputRadioButton { Text = "Radio A", GroupName = "g", Checked = true });
            items.Add(new InputRadioButton { Text = "Radio B", GroupName = "g", Break = BreakType.Row });
            items.Add(new InputLabel { Text = "Text:", Width = 80 });
            items.Add(new InputTextBox { Text = "Hello", Width = 180, Break = BreakType.Row });
            items.Add(new InputLabel { Text = "Masked:", Width = 80 });
            items.Add(new InputMaskedTextBox { Mask = "(999) 000-0000", Width = 180, Break = BreakType.Row });
            items.Add(new InputLabel { Text = "Number:", Width = 80 });
            items.Add(new InputNumericBox { Format = "N2", Maximum = 1000, Value = 12.5m, Width = 180, Break = BreakType.Row });
            items.Add(new InputLabel { Text = "Date:", Width = 80 });
            items.Add(new InputDatePicker { Value = new DateTime(2024, 5, 17), Width = 180, Break = BreakType.Row });
            items.Add(new InputLabel { Text = "Time:", Width = 80 });
            items.Add(new InputTimePicker { Value = new TimeSpan(9, 30, 0), Width = 180, Break = BreakType.Row });
            items.Add(new InputLabel { Text = "Choice:", Width = 80 });
            // DropDownList lets the user pick only among the listed options, with no typed text.
            var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList, Width = 180, Break = BreakType.Row };
            foreach (string s in new[] { "Red", "Green", "Blue" }) combo.Items.Add(new InputOption(s));
            // SelectedIndex is set only after the three options are added; before that, index 0
            // would not exist.
            combo.SelectedIndex = 0;
            items.Add(combo);
            items.Add(new InputSeparator());
            // CheckOnClick makes each click flip the button between pressed and released, which
            // raises the PressedChanged handler below.
            var dark = new InputButton { Text = "Dark theme", CheckOnClick = true };
            items.Add(dark);

            var table = new DataTable("People");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Born", typeof(DateTime));
            table.Columns.Add("Active", typeof(bool));
            table.Columns.Add("Score", typeof(double));
            table.Rows.Add("Ann", new DateTime(1990, 3, 4), true, 7.5);
            table.Rows.Add("Bob", new DateTime(1985, 11, 20), false, 6.25);
            table.Rows.Add("Cid", new DateTime(2001, 7, 9), true, 9);
            // A null data member binds the BindingSource to the whole table.
            var bound = new C1InputPanel { Dock = DockStyle.Fill, DataSource = new BindingSource(table, null) };

            var theme = new SampleTheme(new Dictionary<string, Color>
            {
                { @"C1InputPanel\Panel", Color.FromArgb(45, 45, 48) },
                { @"C1InputPanel\Text", Color.Gainsboro },
                { @"C1InputPanel\HeaderText", Color.White },
                { @"C1InputPanel\HeaderBackground", Color.FromArgb(0, 90, 158) },
                { @"C1InputPanel\BoxBackground", Color.FromArgb(30, 30, 30) },
                { @"C1InputPanel\BoxText", Color.Gainsboro },
                { @"C1InputPanel\Button", Color.FromArgb(62, 62, 66) },
                { @"C1InputPanel\ButtonText", Color.Gainsboro },
                { @"C1InputPanel\ButtonHotText", Color.Black },
                { @"C1InputPanel\CheckBox", Color.FromArgb(30, 30, 30) },
                { @"C1InputPanel\CheckBoxChecked", Color.FromArgb(30, 30, 30) },
                { @"C1InputPanel\CheckMark", Color.White },
                { @"C1InputPanel\ProgressBar", Color.Orange },
            });
            // When pressed, both panels get the same theme object; when released, both get null.
            dark.PressedChanged += (s, e) =>
            {
                panel.ThemeChanged(dark.Pressed ? theme : null);
                bound.ThemeChanged(dark.Pressed ? theme : null);
            };
            // The bound panel (Fill) is added before the left panel, so docking gives the left
            // panel its strip first and the bound panel fills the rest.
            host.Controls.Add(bound);
            host.Controls.Add(panel);
            return host;
        }

        // A theme object as a theme library gives it: named colours read by HasValue/GetColor; fonts
        // asked for with a default (GetFont) keep the default.
        class SampleTheme
        {
            readonly Dictionary<string, Color> _colors;

            /// <summary>
            /// The dictionary is kept by reference, so entries changed later show up in lookups.
            /// </summary>
            public SampleTheme(Dictionary<string, Color> colors) => _colors = colors;

            /// <summary>
            /// Callers must check HasValue first, because GetColor uses the dictionary indexer,
            /// which throws KeyNotFoundException for an unknown path.
            /// </summary>
            public bool HasValue(string path) => _colors.ContainsKey(path);

            public Color GetColor(string path) => _colors[path];

            /// <summary>
            /// Returning the given default means this theme never changes a font.
            /// </summary>
            public Font GetFont(string path, Font defaultValue) => defaultValue;
        }
    }
}
