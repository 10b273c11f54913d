using System.Data;
using System.Windows.Forms;
using C1.Win.FlexGrid;

namespace Example
{
    partial class MainForm
    {
        // Part 001: a grid bound to a table with repeated countries, cities and products, and the
        // group panel above it (drag a column header onto the panel to group by that column; at most
        // two groups, grouped columns hidden).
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
            host.Controls.Add(grid);
            host.Controls.Add(panel);
            panel.FlexGrid = grid;
            panel.MaxGroups = 2;
            panel.HideGroupedColumns = true;
            return host;
        }
    }
}
