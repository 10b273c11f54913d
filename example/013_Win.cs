using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Input;

namespace Example
{
    partial class MainForm
    {
        // Part 013: a tag editor with three tags, a tag editor bound to a table shown in a grid, and
        // a multi-select bound to a list of names (check list with "Select all"; more than three
        // checked show as a count). The property grid shows the control last entered; the check box
        // applies a dark theme.
        static Control Part013()
        {
            var tags = new C1TagEditor { Location = new Point(20, 40), Width = 360, AutoSize = true, Placeholder = "Type a tag, then a comma or Enter" };
            tags.Tags.Add("red");
            tags.Tags.Add("green");
            tags.Tags.Add("blue");

            var table = new DataTable("Colours");
            table.Columns.Add("Name");
            table.Rows.Add("cyan");
            table.Rows.Add("magenta");
            var bound = new C1TagEditor { Location = new Point(20, 110), Size = new Size(360, 28) };
            bound.BindingInfo.DisplayMemberPath = "Name";
            bound.BindingInfo.DataSource = table;
            // The grid shows a view of its own on the table: Mono's default view, where the tag editor adds its rows,
            // raises ItemAdded twice for one row (at AddNew and at its commit), another view once.
            var grid = new DataGridView { Location = new Point(20, 150), Size = new Size(360, 150), DataSource = new DataView(table), AllowUserToAddRows = false };

            var names = new List<string> { "Ann", "Bob", "Cid", "Dora", "Eve", "Finn", "Gus" };
            var multi = new C1MultiSelect { Location = new Point(420, 40), Width = 300, ShowSelectAll = true, MaxHeaderItems = 3, Placeholder = "Pick names", AutoCompleteMode = AutoCompleteMode.SuggestAppend };
            multi.BindingInfo.DataSource = names;

            var properties = new PropertyGrid { Location = new Point(420, 110), Size = new Size(300, 420), SelectedObject = tags };
            foreach (Control c in new Control[] { tags, bound, multi })
                c.Enter += (s, e) => properties.SelectedObject = s;

            var theme = new SampleTheme(new Dictionary<string, Color>
            {
                { @"C1Input\C1MultiSelect\C1TagEditor\Common\BackColor", Color.FromArgb(45, 45, 48) },
                { @"C1Input\C1MultiSelect\C1TagEditor\Common\ForeColor", Color.Gainsboro },
                { @"C1Input\C1MultiSelect\C1TagEditor\Common\Hot\BackColor", Color.FromArgb(62, 62, 66) },
                { @"C1Input\C1MultiSelect\C1TagEditor\Common\Hot\ForeColor", Color.White },
                { @"C1Input\C1MultiSelect\C1TagEditor\Tag\BackColor", Color.FromArgb(0, 90, 158) },
                { @"C1Input\C1MultiSelect\C1TagEditor\Tag\ForeColor", Color.White },
                { @"C1Input\C1MultiSelect\C1TagEditor\Tag\Hot\BackColor", Color.FromArgb(0, 122, 204) },
                { @"C1Input\C1MultiSelect\C1TagEditor\Tag\Hot\ForeColor", Color.White },
                { @"C1Input\C1MultiSelect\DropDownButton\BackColor", Color.FromArgb(62, 62, 66) },
                { @"C1Input\C1MultiSelect\DropDownButton\ForeColor", Color.White },
            });
            var dark = new CheckBox { Text = "Dark theme", Location = new Point(20, 320), AutoSize = true };
            dark.CheckedChanged += (s, e) =>
            {
                tags.ThemeChanged(dark.Checked ? theme : null);
                bound.ThemeChanged(dark.Checked ? theme : null);
                multi.ThemeChanged(dark.Checked ? theme : null);
            };

            var panel = new Panel();
            panel.Controls.Add(new Label { Text = "Tag editor", Location = new Point(20, 15), AutoSize = true });
            panel.Controls.Add(tags);
            panel.Controls.Add(new Label { Text = "Tag editor bound to the table below (Name)", Location = new Point(20, 85), AutoSize = true });
            panel.Controls.Add(bound);
            panel.Controls.Add(grid);
            panel.Controls.Add(dark);
            panel.Controls.Add(new Label { Text = "Multi-select of names", Location = new Point(420, 15), AutoSize = true });
            panel.Controls.Add(multi);
            panel.Controls.Add(properties);
            return panel;
        }
    }
}
