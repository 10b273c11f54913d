/*
 * Builds an in-memory DataSet of twelve orders with related item rows, then shows it in one
 * C1TrueDBGrid per DataViewEnum value, each on its own tab. Every grid is bound to the Orders
 * table through its own BindingContext, and Configure then adjusts its columns and splits
 * according to that grid's view. The export and preview buttons under each grid capture that grid
 * in their handlers, so they act only on their own tab.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;

namespace Example
{
    partial class MainForm
    {
        // Part 021: a true grid bound to a dozen orders (mixed types) with their items as child rows,
        // once per data view; buttons export the rows to a delimited file and preview the print.
        static Control Part021()
        {
            DataSet data = new DataSet();
            DataTable orders = data.Tables.Add("Orders");
            orders.Columns.Add("ID", typeof(int));
            orders.Columns.Add("Customer", typeof(string));
            orders.Columns.Add("Date", typeof(DateTime));
            orders.Columns.Add("Amount", typeof(decimal));
            orders.Columns.Add("Paid", typeof(bool));
            orders.Columns.Add("Status", typeof(int));
            orders.Columns.Add("Phone", typeof(string));
            string[] customers = { "Alfreds", "Ana Trujillo", "Antonio Moreno", "Around the Horn", "Berglunds", "Blauer See",
                "Blondel", "Bolido", "Bon app'", "Bottom-Dollar", "Cactus", "Centro" };
            DataTable items = data.Tables.Add("Items");
            items.Columns.Add("OrderID", typeof(int));
            items.Columns.Add("Product", typeof(string));
            items.Columns.Add("Quantity", typeof(int));
            for (int i = 0; i < customers.Length; i++)
            {
                // For i = 2, the row is ID 1003 for "Antonio Moreno", dated 3 January 2024 plus 18
                // days. The amount is 120.5 + 74.5 = 195.00, Paid is false, Status is 2 and the
                // phone is "(555) 102-2014". Paid is true only for i = 0, 3, 6 and 9.
                orders.Rows.Add(1001 + i, customers[i], new DateTime(2024, 1, 3).AddDays(i * 9), 120.5m + i * 37.25m, i % 3 == 0, i % 3,
                    string.Format("(555) {0:000}-{1:0000}", 100 + i, 2000 + i * 7));
                // Each order gets i % 3 + 1 items, so the counts run 1, 2, 3 repeating, 24 items
                // in all. For i = 2, the items are products C, D and E with quantities 3, 4 and 5.
                for (int k = 0; k <= i % 3; k++)
                    items.Rows.Add(1001 + i, "Product " + (char)('A' + k + i % 4), 1 + (i + k) % 5);
            }
            // This overload also creates the default constraints, so every OrderID must already
            // exist in Orders. The loop guarantees that, because each order's items are added
            // right after the order.
            data.Relations.Add("Items", orders.Columns["ID"], items.Columns["OrderID"]);

            TabControl views = new TabControl();
            foreach (DataViewEnum view in Enum.GetValues(typeof(DataViewEnum)))
            {
                C1TrueDBGrid grid = new C1TrueDBGrid { Dock = DockStyle.Fill, DataView = view, Caption = "Orders (" + view + ")" };
                grid.AllowAddNew = grid.AllowDelete = true;
                grid.FilterBar = view == DataViewEnum.Normal;
                grid.ColumnFooters = view == DataViewEnum.Normal;
                grid.PrintInfo.PrintHorizontalSplits = true; // off by default: only split 0 would print
                // A separate BindingContext gives each grid its own current row. Grids sharing the
                // form's context over the same DataSet and table would move together.
                grid.BindingContext = new BindingContext();
                grid.SetDataBinding(data, "Orders", false);
                // Configure runs after binding because it looks columns up by their bound names.
                Configure(grid);
                TabPage page = new TabPage(view.ToString());
                page.Controls.Add(grid);
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
                Button export = new Button { Text = "Export...", AutoSize = true };
                export.Click += (s, e) =>
                {
                    using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Text files|*.txt;*.csv|All files|*.*", FileName = "orders.csv" })
                        if (dialog.ShowDialog(grid) == DialogResult.OK)
                            grid.ExportToDelimitedFile(dialog.FileName, RowSelectorEnum.AllRows, ",", "", "", true);
                };
                Button preview = new Button { Text = "Print preview", AutoSize = true };
                preview.Click += (s, e) => grid.PrintInfo.PrintPreview();
                buttons.Controls.Add(export);
                buttons.Controls.Add(preview);
                // The buttons are added after the grid, so they are docked first at the bottom and
                // the Fill grid takes the rest of the page.
                page.Controls.Add(buttons);
                views.TabPages.Add(page);
            }
            return views;
        }

        // Column settings of the sample: value items, check box, edit mask, formats, styles and cell conditions.
        static void Configure(C1TrueDBGrid grid)
        {
            C1DataColumn status = grid.Columns["Status"];
            // With translation on, the stored values 0, 1 and 2 show as Open, Shipped and Closed.
            // For example, an order with Status 1 reads "Shipped".
            status.ValueItems.Translate = true;
            status.ValueItems.Presentation = PresentationEnum.ComboBox;
            status.ValueItems.Values.Add(new ValueItem(0, "Open"));
            status.ValueItems.Values.Add(new ValueItem(1, "Shipped"));
            status.ValueItems.Values.Add(new ValueItem(2, "Closed"));
            grid.Columns["Paid"].ValueItems.Presentation = PresentationEnum.CheckBox;
            grid.Columns["Phone"].EditMask = "(999) 000-0000";
            grid.Columns["Amount"].NumberFormat = "N2";
            // The footer text shows only where ColumnFooters is on, which is the Normal view
            // alone.
            grid.Columns["Amount"].FooterText = "Amount";
            // "d" is the .NET short date format.
            grid.Columns["Date"].NumberFormat = "d";
            Split split = grid.Splits[0];
            if (grid.DataView == DataViewEnum.MultipleLinesFixed)
                foreach (string name in new[] { "Amount", "Paid", "Status", "Phone" })
                    split.DisplayColumns[name].SubLine = 1;
            if (grid.DataView == DataViewEnum.Normal || grid.DataView == DataViewEnum.Inverted)
                split.DisplayColumns["ID"].Frozen = true;
            C1DisplayColumn customer = split.DisplayColumns["Customer"];
            // Without a Customer display column, everything below is skipped, including the
            // two-split layout.
            if (customer == null)
                return;
            customer.Width = 130;
            customer.FilterButton = true;
            Style highlight = grid.Styles.Add("Highlight");
            highlight.ForeColor = Color.DarkBlue;
            highlight.BackColor = Color.LightYellow;
            // The pattern "^A" matches customers starting with A: Alfreds, Ana Trujillo, Antonio
            // Moreno and Around the Horn.
            customer.AddRegexCellStyle(CellStyleFlag.AllCells, highlight, "^A");
            // This style is built from the grid's font with bold added. Unlike Highlight, it is
            // not added to grid.Styles.
            Style current = new Style();
            current.Font = new Font(grid.Font, FontStyle.Bold);
            customer.AddCellStyle(CellStyleFlag.CurrentCell, current);
            if (grid.DataView != DataViewEnum.Normal)
                return;
            // Two splits side by side: ID and customer on the left, the rest on the right.
            grid.InsertVerticalSplit(1);
            grid.Splits[0].SplitSize = 1;
            grid.Splits[1].SplitSize = 3;
            // Columns are in table order, so i < 2 means ID and Customer. These two are shown only
            // in split 0, and all other columns only in split 1. The null checks guard each index
            // lookup.
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                bool left = i < 2;
                if (grid.Splits[0].DisplayColumns[i] != null)
                    grid.Splits[0].DisplayColumns[i].Visible = left;
                if (grid.Splits[1].DisplayColumns[i] != null)
                    grid.Splits[1].DisplayColumns[i].Visible = !left;
            }
        }
    }
}
