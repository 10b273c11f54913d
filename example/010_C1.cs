using System.Data;
using System.Windows.Forms;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;

namespace Example
{
    partial class MainForm
    {
        // Part 010: a grid bound to a table, with a banded view over it: bands Name (FirstName,
        // LastName) and Address (City, Country), both collapsible; band items in the header menu;
        // the column picker (top-left cell) with a search box.
        static Control Part010()
        {
            var table = new DataTable();
            foreach (string name in new[] { "FirstName", "LastName", "City", "Country" })
                table.Columns.Add(name);
            table.Rows.Add("Anna", "Berg", "Oslo", "Norway");
            table.Rows.Add("Carl", "Dahl", "Bergen", "Norway");
            table.Rows.Add("Eva", "Frost", "Lund", "Sweden");
            table.Rows.Add("Gustav", "Holm", "Aarhus", "Denmark");
            table.Rows.Add("Ida", "Jensen", "Odense", "Denmark");

            var grid = new C1FlexGrid { DataSource = table };
            grid.ColumnPickerInfo.SearchMode = ColumnPickerSearchMode.Highlight;
            var view = new C1FlexGridBandedView { ColumnContextMenuEnabled = true };
            view.Bands.Add(new Band("Name", "Name", new Band("FirstName"), new Band("LastName")) { CollapseTo = "FirstName" });
            view.Bands.Add(new Band("Address", "Address", new Band("City"), new Band("Country")) { CollapseTo = "City" });
            view.FlexGrid = grid;
            grid.Disposed += (s, e) => view.Dispose();
            return grid;
        }
    }
}
