using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid;

namespace Example
{
    partial class MainForm
    {
        // Part 001: a grid bound to a table with repeated countries, cities and products, and the
        // group panel above it (drag a column header onto the panel to group by that column; at most
        // two groups, grouped columns hidden). "Dark theme" applies a theme to the panel.
        static Control Part001()
        {
            var table = new DataTable();
            table.Columns.Add("Country");
            table.Columns.Add("City");
            table.Columns.Add("Product");
            table.Columns.Add("Sales", typeof(int));
            table.Rows.Add("Norway", "Oslo", "Tea", 120);
            table.Rows.Add("Norway", "Oslo", "Coffee", 80);
            table.Rows.Add("Norway", "Bergen", "Tea", 45);
            table.Rows.Add("Sweden", "Lund", "Coffee", 60);
            table.Rows.Add("Sweden", "Lund", "Tea", 30);
            table.Rows.Add("Denmark", "Aarhus", "Coffee", 95);
            table.Rows.Add("Denmark", "Odense", "Tea", 70);

            var host = new Panel();
            var grid = new C1FlexGrid { DataSource = table, Dock = DockStyle.Fill };
            var panel = new C1FlexGridGroupPanel { Dock = DockStyle.Top, Height = 60 };
            var dark = new CheckBox { Text = "Dark theme", Appearance = Appearance.Button, Dock = DockStyle.Top };
            dark.CheckedChanged += (s, e) => panel.ThemeChanged(dark.Checked ? new GroupPanelSampleTheme() : null);
            host.Controls.Add(grid);
            host.Controls.Add(panel);
            host.Controls.Add(dark);
            panel.FlexGrid = grid;
            panel.MaxGroups = 2;
            panel.HideGroupedColumns = true;
            return host;
        }

        // A theme object as a theme library gives it: colours and backgrounds read by name.
        class GroupPanelSampleTheme
        {
            const string Path = @"C1FlexGrid\C1FlexGridGroupPanel\";
            readonly Dictionary<string, object> _values = new Dictionary<string, object>
            {
                { Path + @"Common\Background", "ThemeSolidBrush #FF2D2D30" },
                { Path + @"Common\ForeColor", Color.Gainsboro },
                { Path + @"Group\Background", "ThemeSolidBrush #FF3E3E42" },
                { Path + @"Group\ForeColor", Color.White },
                { Path + @"Group\BorderColor", Color.Orange },
                // every state gets its background (the panel paints a state without one white)
                { Path + @"Common\Hot\Background", "ThemeSolidBrush #FF2D2D30" },
                { Path + @"Group\Hot\Background", "ThemeSolidBrush #FF505057" },
                { Path + @"Group\Hot\ForeColor", Color.White },
                { Path + @"Group\Hot\BorderColor", Color.Orange },
                { Path + @"Group\Pressed\Background", "ThemeSolidBrush #FF007ACC" },
                { Path + @"Group\Pressed\ForeColor", Color.White },
                { Path + @"ClearButton\Background", "ThemeSolidBrush #00000000" },
                { Path + @"ClearButton\Hot\Background", "ThemeSolidBrush #00000000" },
            };

            public bool HasValue(string path) => _values.ContainsKey(path);
            public Color GetColor(string path) => (Color)_values[path];
            public string GetBackgroundBrushStr(string path) => _values.TryGetValue(path, out object v) ? (string)v : null;
        }
    }
}
