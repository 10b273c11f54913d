using System;
using System.Data;
using System.Windows.Forms;
using C1.Win.FlexGrid;

namespace Example
{
    partial class MainForm
    {
        // Part 011: two grids over a table of orders with a child relation to their items. Clicking a
        // row header expands the row (again: collapses it): in the first grid the row's items show in a
        // nested grid (C1FlexGridRowDetail), in the second the row's fields show in an input panel
        // (C1InputPanelRowDetail) whose edits go to the row. Row 1 of each grid opens expanded.
        static Control Part011()
        {
            var data = new DataSet();
            var orders = data.Tables.Add("Orders");
            orders.Columns.Add("Id", typeof(int));
            orders.Columns.Add("Customer");
            orders.Columns.Add("Date", typeof(DateTime));
            var items = data.Tables.Add("Items");
            items.Columns.Add("OrderId", typeof(int));
            items.Columns.Add("Product");
            items.Columns.Add("Quantity", typeof(int));
            items.Columns.Add("Price", typeof(decimal));
            orders.Rows.Add(1, "Anna Berg", new DateTime(2024, 3, 1));
            orders.Rows.Add(2, "Carl Dahl", new DateTime(2024, 3, 4));
            orders.Rows.Add(3, "Eva Frost", new DateTime(2024, 3, 9));
            orders.Rows.Add(4, "Ida Jensen", new DateTime(2024, 3, 12));
            items.Rows.Add(1, "Apple", 6, 1.20m);
            items.Rows.Add(1, "Bread", 1, 2.50m);
            items.Rows.Add(2, "Cheese", 2, 4.00m);
            items.Rows.Add(3, "Milk", 3, 0.90m);
            items.Rows.Add(3, "Eggs", 12, 0.25m);
            items.Rows.Add(3, "Butter", 1, 1.80m);
            data.Relations.Add("Items", orders.Columns["Id"], items.Columns["OrderId"]);

            // The host's own binding context lets the rows below expand before the tab shows them.
            var host = new TableLayoutPanel { ColumnCount = 1, RowCount = 4, BindingContext = new BindingContext() };
            host.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            host.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            host.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            host.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            var nested = new C1FlexGrid { Dock = DockStyle.Fill, DataSource = orders };
            nested.RowDetailProvider = (g, row) => new C1FlexGridRowDetail();
            var panel = new C1FlexGrid { Dock = DockStyle.Fill, DataSource = orders };
            panel.RowDetailProvider = (g, row) => new C1InputPanelRowDetail();
            host.Controls.Add(new Label { Text = "Order items in a nested grid (click a row header)", AutoSize = true });
            host.Controls.Add(nested);
            host.Controls.Add(new Label { Text = "Order fields in an input panel (click a row header; edits go to the row)", AutoSize = true });
            host.Controls.Add(panel);
            foreach (C1FlexGrid grid in new[] { nested, panel })
            {
                grid.Cols["Items"].Visible = false;
                grid.Rows[1].DetailsVisible = true;
            }
            return host;
        }
    }
}
