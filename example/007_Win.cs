/*
 * Builds a two-by-two grid of accordions, one per expand direction, each holding the same four
 * pages of ordinary controls. It also adds a toggle button that hands one theme object to every
 * accordion by walking the grid's child controls, so the grid must hold nothing but accordions.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accordion;

namespace Example
{
    partial class MainForm
    {
        // Part 007: four accordions, one per expand direction (Down, Up, Left, Right), each with
        // pages holding ordinary controls; the first shows close buttons, the second allows many
        // pages open and all closed. "Dark theme" applies a theme to all four.
        static Control Part007()
        {
            var grid = new TableLayoutPanel { ColumnCount = 2, RowCount = 2 };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            // The table panel fills its cells row by row, so Down lands top-left, Up top-right,
            // Left bottom-left and Right bottom-right.
            foreach (ExpandDirection direction in new[] { ExpandDirection.Down, ExpandDirection.Up, ExpandDirection.Left, ExpandDirection.Right })
            {
                var accordion = new C1Accordion { Dock = DockStyle.Fill, ExpandDirection = direction };
                accordion.PageSettings.ShowCloseButton = direction == ExpandDirection.Down;
                // The chained assignment sets both flags from one comparison: both are true for Up
                // and false for the other three.
                accordion.AllowExpandMany = accordion.AllowCollapseAll = direction == ExpandDirection.Up;
                foreach (var name in new[] { "Mail", "Calendar", "Contacts", "Tasks" })
                {
                    // The icon colour depends only on the length of the name, so Calendar and
                    // Contacts, both 8 letters, share a colour while Mail (4) and Tasks (5) each
                    // get their own.
                    var page = new C1AccordionPage(name + " (" + direction + ")", Swatch(name.Length)) { ToolTipText = name, ContentHeight = 120, ContentWidth = 160 };
                    var text = new TextBox { Text = name, Location = new Point(8, 8), Width = 140 };
                    var button = new Button { Text = "Send", Location = new Point(8, 40) };
                    var check = new CheckBox { Text = "Done", Location = new Point(8, 72) };
                    page.Controls.AddRange(new Control[] { text, button, check });
                    accordion.Pages.Add(page);
                }
                grid.Controls.Add(accordion);
            }
            var dark = new CheckBox { Text = "Dark theme", Appearance = Appearance.Button, Dock = DockStyle.Top };
            dark.CheckedChanged += (s, e) =>
            {
                // Every child of the grid is cast to C1Accordion, so any other kind of control
                // added to the grid would make this loop throw an InvalidCastException.
                foreach (C1Accordion accordion in grid.Controls)
                    accordion.ThemeChanged(dark.Checked ? new AccordionSampleTheme() : null);
            };
            var host = new Panel();
            // The grid is added before the button because docking lays out from the last-added
            // control back: the Top button gets its strip first and the grid fills what is left.
            grid.Dock = DockStyle.Fill;
            host.Controls.Add(grid);
            host.Controls.Add(dark);
            return host;
        }

        // A theme object as a theme library gives it: colours read by name.
        class AccordionSampleTheme
        {
            readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>
            {
                { @"C1Accordion\Common\Default\BackColor", Color.FromArgb(45, 45, 48) },
                { @"C1Accordion\Pages\Default\BackColor", Color.FromArgb(45, 45, 48) },
                { @"C1Accordion\Pages\Header\Default\BackColor", Color.FromArgb(62, 62, 66) },
                { @"C1Accordion\Pages\Header\Default\ForeColor", Color.Gainsboro },
                { @"C1Accordion\Pages\Header\Hot\BackColor", Color.FromArgb(80, 80, 86) },
                { @"C1Accordion\Pages\Header\Hot\ForeColor", Color.White },
                { @"C1Accordion\ActivePage\Header\Default\BackColor", Color.FromArgb(0, 122, 204) },
                { @"C1Accordion\ActivePage\Header\Default\ForeColor", Color.White },
            };

            /// <summary>
            /// HasValue lets a caller check a path before GetColor, whose dictionary indexer throws
            /// KeyNotFoundException for a path that is not listed.
            /// </summary>
            public bool HasValue(string path) => _colors.ContainsKey(path);
            public Color GetColor(string path) => _colors[path];
        }

        static C1Icon Swatch(int seed)
        {
            var image = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.FromArgb(40 * seed % 256, 120, 200));
            return new C1BitmapIcon { Size = image.Size, Source = image };
        }
    }
}
