/*
 * Sets up two multi-column combo boxes side by side. One is bound to an in-memory table and
 * grouped by one of its columns. The other is filled row by row from comma-separated strings. Each
 * names the column it shows and the column that gives its value, and those names must match the
 * table's columns or the headers given.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;

namespace Example
{
    partial class MainForm
    {
        // Part 012: a multi-column combo bound to a table of fruit and vegetables (Id, Name, Kind,
        // Price; shows Name, value Id; grouped by Kind; search highlights matches), and an unbound
        // one filled with AddItem (Code, Description; one item removed again; typing filters;
        // styled drop-down).
        static Control Part012()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            // Columns added without a type are string columns, so Name and Kind hold text while Id
            // and Price keep their int and decimal types.
            table.Columns.Add("Name");
            table.Columns.Add("Kind");
            table.Columns.Add("Price", typeof(decimal));
            // Values follow the column order: Id, Name, Kind, Price.
            table.Rows.Add(1, "Apple", "Fruit", 1.20m);
            table.Rows.Add(2, "Banana", "Fruit", 0.80m);
            table.Rows.Add(3, "Carrot", "Vegetable", 0.50m);
            table.Rows.Add(4, "Cherry", "Fruit", 4.00m);
            table.Rows.Add(5, "Leek", "Vegetable", 1.10m);
            table.Rows.Add(6, "Mango", "Fruit", 2.30m);
            table.Rows.Add(7, "Potato", "Vegetable", 0.40m);

            var bound = new C1MultiColumnCombo { Location = new Point(20, 40), Width = 260, AllowSearching = true };
            bound.DataSource = table;
            bound.DisplayMember = "Name";
            bound.ValueMember = "Id";
            // Grouping goes by the Kind text, so the seven rows fall into a Fruit group and a
            // Vegetable group, in ascending order.
            bound.GroupDescriptions.Add(new GroupDescription("Kind", ListSortDirection.Ascending, true));

            var unbound = new C1MultiColumnCombo { Location = new Point(320, 40), Width = 260, AutoFiltering = true, Placeholder = "Description" };
            // The header string names the columns that each comma-separated item string fills in
            // order, and that DisplayMember and ValueMember refer to below.
            unbound.AddColumnHeaders("Code,Description");
            unbound.AddItem("A,First");
            unbound.AddItem("B,Second");
            unbound.AddItem("X,Removed");
            unbound.AddItem("C,Third");
            // Counting from zero, index 2 is the "X,Removed" item, so A, B and C remain.
            unbound.RemoveItem(2);
            unbound.DisplayMember = "Description";
            unbound.ValueMember = "Code";
            unbound.Styles.DropDownView.Fixed.BackColor = Color.SteelBlue;
            unbound.Styles.DropDownView.Fixed.ForeColor = Color.White;
            unbound.Styles.DropDownView.Alternate.BackColor = Color.AliceBlue;
            unbound.Styles.DropDownView.Highlight.BackColor = Color.DarkOrange;
            unbound.Styles.Default.BorderColor = Color.SteelBlue;

            var panel = new Panel();
            panel.Controls.Add(new Label { Text = "Bound (Name, value Id)", Location = new Point(20, 15), AutoSize = true });
            panel.Controls.Add(bound);
            panel.Controls.Add(new Label { Text = "Unbound (Description, value Code)", Location = new Point(320, 15), AutoSize = true });
            panel.Controls.Add(unbound);
            return panel;
        }
    }
}
