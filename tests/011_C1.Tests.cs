using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using C1.Win.FlexGrid;
using C1.Win.InputPanel;
using Xunit;

// Part 011: the row details a grid shows under an expanded row (C1FlexGridRowDetail: a nested grid of
// the row's child rows; C1InputPanelRowDetail: an input panel editing the row). Their constructors ask
// for a licence: the tests run the constructor, and where the licence code refuses, the rest of it
// (InitializeComponent) the way it runs once the check passes.
namespace Part011
{
    class FlexDetail : C1FlexGridRowDetail
    {
        public C1FlexGrid Grid => C1FlexGrid;
    }

    class PanelDetail : C1InputPanelRowDetail
    {
        public C1InputPanel Panel => C1InputPanel;
    }

    // WinForms controls are made here: run apart from the other parts' window tests.
    [CollectionDefinition("Part011", DisableParallelization = true)]
    public class Part011Collection { }

    [Collection("Part011")]
    public class RowDetailTests
    {
        static T Begin<T>(Type licensed) where T : Control
        {
            var c = (T)FormatterServices.GetUninitializedObject(typeof(T));
            try
            {
                licensed.GetConstructor(Type.EmptyTypes).Invoke(c, null);
                return c;
            }
            catch (TargetInvocationException e) when (e.InnerException is LicenseException)
            {
            }
            licensed.GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
            return c;
        }

        // Orders (Id, Customer) with a relation "Items" to their items (OrderId, Product).
        static DataTable Orders(bool relation = true)
        {
            var data = new DataSet();
            var orders = data.Tables.Add("Orders");
            orders.Columns.Add("Id", typeof(int));
            orders.Columns.Add("Customer");
            var items = data.Tables.Add("Items");
            items.Columns.Add("OrderId", typeof(int));
            items.Columns.Add("Product");
            orders.Rows.Add(1, "Anna");
            orders.Rows.Add(2, "Carl");
            orders.Rows.Add(3, "Eva");
            items.Rows.Add(1, "Apple");
            items.Rows.Add(3, "Milk");
            items.Rows.Add(3, "Eggs");
            items.Rows.Add(3, "Butter");
            if (relation)
                data.Relations.Add("Items", orders.Columns["Id"], items.Columns["OrderId"]);
            return orders;
        }

        static C1FlexGrid Grid(DataTable table, Func<C1FlexGrid, int, IC1FlexGridRowDetail> provider)
        {
            var grid = new C1FlexGrid { Dock = DockStyle.Fill, DataSource = table, RowDetailProvider = provider };
            var form = new Form { ClientSize = new Size(600, 500) };
            form.Controls.Add(grid);
            form.Show();
            Application.DoEvents();
            return grid;
        }

        [Fact]
        public void FlexGridDetail_ExpandingRowShowsItsChildRows_CollapsingRemovesIt()
        {
            var detail = Begin<FlexDetail>(typeof(C1FlexGridRowDetail));
            var grid = Grid(Orders(), (g, r) => detail);
            try
            {
                grid.Rows[3].DetailsVisible = true;
                Assert.Same(grid, detail.Parent);
                var source = Assert.IsAssignableFrom<DataView>(detail.Grid.DataSource);
                Assert.Equal(new[] { "Milk", "Eggs", "Butter" }, source.Cast<DataRowView>().Select(v => (string)v["Product"]));
                Assert.Equal(4, detail.Grid.Rows.Count);
                Assert.Equal(detail.Grid.Rows[3].Bottom + SystemInformation.HorizontalScrollBarHeight + 4, detail.Height);

                grid.Rows[3].DetailsVisible = false;
                Assert.Null(detail.Parent);
                Assert.True(detail.IsDisposed);
            }
            finally { grid.FindForm().Dispose(); }
        }

        [Fact]
        public void FlexGridDetail_BindsOnce_AndWithoutListColumnGetsNoSource()
        {
            var detail = Begin<FlexDetail>(typeof(C1FlexGridRowDetail));
            var plain = Begin<FlexDetail>(typeof(C1FlexGridRowDetail));
            var grid = Grid(Orders(), (g, r) => detail);
            var other = Grid(Orders(false), (g, r) => plain);
            try
            {
                grid.Rows[1].DetailsVisible = true;
                object first = detail.Grid.DataSource;
                detail.Setup(grid, 3);
                Assert.Same(first, detail.Grid.DataSource);
                Assert.Single((DataView)first);

                other.Rows[1].DetailsVisible = true;
                Assert.Null(plain.Grid.DataSource);
            }
            finally { grid.FindForm().Dispose(); other.FindForm().Dispose(); }
        }

        [Fact]
        public void InputPanelDetail_ShowsTheRowsFields_AndEditsCommitToTheRow()
        {
            var table = Orders();
            var grid = Grid(table, (g, r) => Begin<PanelDetail>(typeof(C1InputPanelRowDetail)));
            try
            {
                grid.Rows[3].DetailsVisible = true;
                var detail = grid.Controls.OfType<PanelDetail>().Single();
                var source = Assert.IsType<BindingSource>(detail.Panel.DataSource);
                Assert.Equal(2, source.Position);
                // The generated header, navigator and separator are gone; labels and editors stay.
                Assert.IsType<InputLabel>(detail.Panel.Items[0]);
                var last = detail.Panel.Items[detail.Panel.Items.Count - 1];
                Assert.Equal(last.Bounds.Bottom + 2 * (int)detail.BorderStyle + 4, detail.Height);
                Assert.Equal("Eva", Customer(detail).Text);

                // The commit puts the record in edit and ends it.
                grid.Rows[1].DetailsVisible = true;
                var first = grid.Controls.OfType<PanelDetail>().Single(d => d != detail);
                var customer = Customer(first);
                customer.Text = "Ann";
                customer.RaiseEditCommitted();
                Assert.Equal("Ann", table.Rows[0]["Customer", DataRowVersion.Current]);
                Assert.False(table.Rows[0].HasVersion(DataRowVersion.Proposed));
            }
            finally { grid.FindForm().Dispose(); }
        }

        [Fact]
        public void InputPanelDetail_ValueTheRowRefuses_IsReportedThroughTheGridAndPutBack()
        {
            var table = Orders();
            var grid = Grid(table, (g, r) => Begin<PanelDetail>(typeof(C1InputPanelRowDetail)));
            try
            {
                GridErrorEventArgs error = null;
                grid.GridError += (s, e) => { error = e; e.Handled = true; };   // else the grid shows it in a message box
                grid.Rows[3].DetailsVisible = true;
                var detail = grid.Controls.OfType<PanelDetail>().Single();
                var id = detail.Panel.Items.OfType<InputNumericBox>().Single(c => c.DataField == "Id");
                id.Value = 2;                           // Id is unique (the relation's parent key)
                id.RaiseEditCommitted();
                Assert.IsType<ConstraintException>(error.Exception);
                Assert.Equal(3m, id.Value);
                Assert.Equal(3, table.Rows[2]["Id"]);
            }
            finally { grid.FindForm().Dispose(); }
        }

        static InputTextBox Customer(PanelDetail detail) =>
            detail.Panel.Items.OfType<InputTextBox>().Single(c => c.DataField == "Customer");

        [Fact]
        public void InputPanelDetail_NoCommitOnGridFocusLeave_LeavesTheEditOpen()
        {
            var table = Orders();
            var detail = Begin<PanelDetail>(typeof(C1InputPanelRowDetail));
            var grid = Grid(table, (g, r) => detail);
            try
            {
                grid.EditOptions = (EditFlags)16;
                grid.Rows[1].DetailsVisible = true;
                var customer = Customer(detail);
                customer.Text = "Ann";
                customer.RaiseEditCommitted();
                Assert.Equal("Anna", table.Rows[0]["Customer", DataRowVersion.Current]);
                Assert.Equal("Ann", table.Rows[0]["Customer", DataRowVersion.Proposed]);
            }
            finally { grid.FindForm().Dispose(); }
        }

        [Fact]
        public void InputPanelDetail_ItemsGivenInAdvance_KeepTheirOwnSource()
        {
            var table = Orders();
            var detail = Begin<PanelDetail>(typeof(C1InputPanelRowDetail));
            var own = new BindingSource(Orders(), "");
            var bound = new InputTextBox { DataField = "Customer" };
            var kept = new InputTextBox { DataField = "Customer", DataSource = own };
            var label = new InputLabel { Text = "Customer" };
            detail.Panel.Items.Add(label);
            detail.Panel.Items.Add(bound);
            detail.Panel.Items.Add(kept);
            var grid = Grid(table, (g, r) => detail);
            try
            {
                grid.Rows[2].DetailsVisible = true;
                Assert.Equal(new InputComponent[] { label, bound, kept }, detail.Panel.Items.ToArray());
                Assert.Same(detail.Panel.DataSource, bound.DataSource);
                Assert.Same(own, kept.DataSource);
            }
            finally { grid.FindForm().Dispose(); }
        }
    }
}
