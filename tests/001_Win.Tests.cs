/*
 * Checks the grid's group panel without the licensed panel itself. Each test builds a three-row
 * table bound to a grid, a GroupPanelModel on that grid, and a GroupPanelContainer that shows the
 * model with a GroupPanelTheme. Grouping goes through the model's calls (InsertGroup, MoveGroup,
 * CollapseToLevel and the like). The results are read back from the container's children, the
 * grid's group descriptions and node rows, and the theme's styles. Theme tests feed values through
 * ThemeReader from a nested Theme class shaped like the outside library's theme object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.FlexGrid;
using Xunit;

namespace Part001
{
    // The panel's constructor asks for a licence, which tests never get: the tests join the classes
    // the panel builds (model, theme, group container) to a grid the way the panel joins them.
    public class GroupPanelTests
    {
        readonly C1FlexGrid grid;
        readonly GroupPanelModel model;
        readonly GroupPanelTheme theme = new GroupPanelTheme();
        readonly GroupPanelContainer view;

        /// <summary>
        /// xUnit builds a fresh instance for every test, so each test starts from this ungrouped
        /// grid: two countries (Norway twice, Sweden once) and three cities.
        /// </summary>
        public GroupPanelTests()
        {
            var table = new DataTable();
            table.Columns.Add("Country");
            table.Columns.Add("City");
            table.Rows.Add("Norway", "Oslo");
            table.Rows.Add("Norway", "Bergen");
            table.Rows.Add("Sweden", "Lund");
            grid = new C1FlexGrid { DataSource = table };
            model = new GroupPanelModel { Grid = grid };
            view = new GroupPanelContainer(model, theme);
        }

        GroupStyle Group => ((GroupPanelStyles)theme.ActiveTheme).Group;
        /// <summary>
        /// Property names of the group buttons in display order; OfType drops other children such
        /// as the empty-state element.
        /// </summary>
        string[] Buttons => view.Children.Cast<C1.Framework.Element>().OfType<GroupItem>().Select(g => g.PropertyName).ToArray();
        /// <summary>
        /// Group node rows at one level: level 0 for the first grouping, level 1 for the grouping
        /// nested inside it.
        /// </summary>
        IEnumerable<Row> Nodes(int level) => grid.Rows.Cast<Row>().Where(r => r.IsNode && r.Node.Level == level);

        /// <summary>
        /// Appends each name after the existing groups, because the index passed is the current
        /// count; e.g. GroupBy("Country", "City") inserts Country at 0, then City at 1.
        /// </summary>
        void GroupBy(params string[] names)
        {
            foreach (string name in names)
                model.InsertGroup(name, model.GetGroupDescriptions().Count, model.GetGroupDescriptions());
        }

        [Fact]
        public void DroppingAHeaderGroupsTheGridAndShowsAButton()
        {
            // Set before grouping, so the column is already hidden when the group is made; Norway
            // and Sweden give the two level-0 nodes.
            model.HideGroupedColumns = true;
            GroupBy("Country");

            Assert.Equal(new[] { "Country" }, Buttons);
            Assert.Equal(2, Nodes(0).Count());
            Assert.False(grid.Cols["Country"].IsVisible);
        }

        [Fact]
        public void ClearButtonRemovesItsGroupAndMoveReorders()
        {
            GroupBy("Country", "City");
            model.MoveGroup("City", 0);
            Assert.Equal(new[] { "City", "Country" }, Buttons);

            // After the move the first child is the City button; a left mouse down on its clear
            // button removes that group from the panel and from the grid.
            var clear = ((GroupItem)view.Children[0]).Children.OfType<ClearButtonElement>().Single();
            clear.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

            Assert.Equal(new[] { "Country" }, Buttons);
            Assert.Equal("Country", grid.GroupDescriptions.Single().PropertyName);
        }

        [Fact]
        public void MenuActionsExpandAndCollapseGroups()
        {
            GroupBy("Country", "City");

            // CollapseToLevel(0) collapses only the country nodes and leaves the city nodes under
            // them expanded, while CollapseAll and ExpandAll reach both levels.
            model.CollapseToLevel(0);
            Assert.All(Nodes(0), r => Assert.True(r.Node.Collapsed));
            Assert.All(Nodes(1), r => Assert.False(r.Node.Collapsed));
            model.ExpandToLevel(0);
            Assert.All(Nodes(0), r => Assert.False(r.Node.Collapsed));

            model.CollapseAll();
            Assert.All(Nodes(0).Concat(Nodes(1)), r => Assert.True(r.Node.Collapsed));
            model.ExpandAll();
            Assert.All(Nodes(0).Concat(Nodes(1)), r => Assert.False(r.Node.Collapsed));
        }

        [Fact]
        public void StyleChangeReachesTheViewAndRaisesAChange()
        {
            var changed = new List<string>();
            theme.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // The styles start initialised; a single property change both reaches the view's style
            // and clears that flag, and the event carries the changed style's name, Common.
            Assert.True(theme.ActiveTheme.IsInitialized);

            ((GroupPanelStyles)theme.ActiveTheme).Common.BackColor = Color.Red;

            Assert.Contains("Common", changed);
            Assert.Equal(Color.Red, view.Style.BackColor);
            Assert.False(theme.ActiveTheme.IsInitialized);
        }

        [Fact]
        public void ThemeValuesAreLoadedIntoTheStyles()
        {
            // Keys follow C1FlexGrid\C1FlexGridGroupPanel\<style>\<property>; the Group background
            // is given as brush text, and the solid brush's colour is expected as the style's
            // BackColor.
            var values = new Dictionary<string, object>
            {
                [@"C1FlexGrid\C1FlexGridGroupPanel\Common\ForeColor"] = Color.Green,
                [@"C1FlexGrid\C1FlexGridGroupPanel\ClearButton\Corners"] = 3,
                [@"C1FlexGrid\C1FlexGridGroupPanel\Group\Background"] = "ThemeSolidBrush Navy",
            };
            var changed = new List<string>();
            theme.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            theme.ApplySettings(new ThemeReader(new Theme(values)));

            var styles = (GroupPanelStyles)theme.ActiveTheme;
            Assert.Equal(Color.Green, styles.Common.ForeColor);
            Assert.Equal(3, styles.ClearButton.Corners);
            Assert.Equal(Color.Navy, styles.Group.BackColor);
            Assert.Contains("GroupPanelStyles", changed);
        }

        [Fact]
        public void EmptyPanelShowsItsTextAndKeepsTheGroupLook()
        {
            // Text with no groups leaves a single empty-state child, drawn with a border of 0,
            // while the Group style keeps its border of 1 and window back colour.
            model.Text = "Drop here";

            var empty = Assert.IsType<EmptyStateElement>(view.Children.Cast<C1.Framework.Element>().Single());
            Assert.Equal("Drop here", empty.Text);
            Assert.Equal(new C1.Framework.Thickness(0), empty.Style.Border);
            Assert.Equal(new C1.Framework.Thickness(1), Group.Border);
            Assert.Equal(SystemColors.Window, Group.BackColor);
        }

        [Fact]
        public void ShowClearButtonReachesTheButtons()
        {
            GroupBy("Country");

            // Turning ShowGroupPanel off is expected to hide the clear button inside each group
            // button.
            model.ShowGroupPanel = false;

            Assert.False(((GroupItem)view.Children[0]).Children.OfType<ClearButtonElement>().Single().Visible);
        }

        [Fact]
        public void MaxGroupsRefusesNewGroupsAndTrimsOldOnes()
        {
            GroupBy("Country", "City");
            // Lowering the limit below the current count drops the later group (City); once the
            // limit is reached, adding City again is refused.
            model.MaxGroupLevels = 1;
            Assert.Equal(new[] { "Country" }, Buttons);

            GroupBy("City");
            Assert.Equal(new[] { "Country" }, Buttons);
        }

        [Fact]
        public void SortOnlyEntryComesBackAsAGroup()
        {
            // The grid starts with a City entry whose last argument is false, a sort that is not a
            // group; inserting City turns that entry into a group instead of adding a second one.
            grid.GroupDescriptions = new List<GroupDescription> { new GroupDescription("City", ListSortDirection.Ascending, false) };

            model.InsertGroup("City", 0, model.GetGroupDescriptions());

            Assert.True(grid.GroupDescriptions.Single().Group);
            Assert.Equal(new[] { "City" }, Buttons);
        }

        [Fact]
        public void GradientBackgroundTakesTheDirectionOfItsAngle()
        {
            // Brush text is the brush kind followed by its fields; the angle of 90 is expected to
            // give a vertical gradient from back colour Red to gradient colour Blue.
            var values = new Dictionary<string, object> { ["B"] = "ThemeTwoColorLinearBrush True 90 Red Blue \"\"" };
            var provider = new BackgroundBrushProvider();

            BaseStyle.LoadBackground(provider, new ThemeReader(new Theme(values)), "B");

            Assert.Equal(GradientMode.Vertical, provider.GradientMode);
            Assert.Equal(Color.Red, provider.BackColor);
            Assert.Equal(Color.Blue, provider.GradientColor);
        }

        // A theme object of the outside theme library as ThemeReader reads it (by reflection).
        public class Theme
        {
            /// <summary>
            /// ThemeReader finds these members by name, so their names and signatures matter. A
            /// missing path gives null only from GetBackgroundBrushStr; GetColor and GetInt throw
            /// KeyNotFoundException, and a value of another type fails the cast.
            /// </summary>
            readonly Dictionary<string, object> values;
            public Theme(Dictionary<string, object> values) { this.values = values; }
            public bool HasValue(string path) => values.ContainsKey(path);
            public Color GetColor(string path) => (Color)values[path];
            public int GetInt(string path) => (int)values[path];
            public string GetBackgroundBrushStr(string path) => values.TryGetValue(path, out object v) ? (string)v : null;
        }
    }
}
