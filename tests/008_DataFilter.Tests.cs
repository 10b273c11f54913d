using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.DataCollection;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using Xunit;
using FwElement = C1.Framework.Element;

// Part 008: the data filter's and the filter editor's jobs, through the controls and the elements
// they build (the part has no licence check).
public class DataFilterJobTests
{
    public class Person
    {
        public Person(string name, int age, string city, DateTime birthDate, bool active)
        {
            Name = name;
            Age = age;
            City = city;
            BirthDate = birthDate;
            Active = active;
        }

        public string Name { get; set; }
        public int Age { get; set; }
        public string City { get; set; }
        public DateTime BirthDate { get; set; }
        public bool Active { get; set; }
    }

    static C1FilterDataCollection<Person> People() => new C1FilterDataCollection<Person>(new[]
    {
        new Person("Anna", 34, "Oslo", new DateTime(1990, 3, 12), true),
        new Person("Carl", 52, "Bergen", new DateTime(1972, 7, 1), false),
        new Person("Eva", 27, "Lund", new DateTime(1997, 11, 23), true),
        new Person("Ida", 19, "Odense", new DateTime(2005, 5, 5), false),
        new Person("Jon", 61, "Oslo", new DateTime(1963, 9, 17), true),
        new Person("Kari", 38, "Malmo", new DateTime(1986, 2, 8), true),
    });

    internal static IEnumerable<FwElement> Tree(FwElement element)
    {
        yield return element;
        if (element.HasChildren)
            foreach (FwElement child in element.Children)
                foreach (var e in Tree(child))
                    yield return e;
    }

    static FwElement Root(Control control) => ((XView)control.Controls[0]).Element;

    static Form Host(Control control)
    {
        control.Dock = DockStyle.Fill;
        var form = new Form { Width = 400, Height = 900 };
        form.Controls.Add(control);
        form.Show();
        Application.DoEvents();
        return form;
    }

    static ChecklistFilterHost Section(C1DataFilter filter, string property) =>
        Tree(Root(filter)).OfType<ChecklistFilterHost>().First(h => h.Filter.PropertyName == property);

    static ButtonElement Button(FwElement element, string styleName) =>
        Tree(element).OfType<ButtonElement>().First(b => b.Style?.Name == styleName);

    static IEnumerable<ChecklistItemElement> Items(FwElement element) => Tree(element).OfType<ChecklistItemElement>();

    [Fact]
    public void DataFilter_SectionPerProperty_UncheckingAValueFiltersTheRows_ClearRestores_CaptionCollapses()
    {
        var people = People();
        var filter = new C1DataFilter { DataSource = people };
        using (Host(filter))
        {
            Assert.Equal(new[] { typeof(ChecklistFilter), typeof(RangeFilter), typeof(ChecklistFilter), typeof(DateRangeFilter), typeof(BoolFilter) },
                filter.Filters.Select(f => f.GetType()));
            var city = Section(filter, "City");
            Items(city).First(i => i.DisplayText == "Oslo").PerformClick();
            Assert.Equal(new[] { "Carl", "Eva", "Ida", "Kari" }, people.Select(p => p.Name));

            Button(city.Header, "ClearButton").PerformClick();
            Assert.Equal(6, people.Count);
            Assert.True(Items(city).All(i => i.Checked));

            Button(city.Header, "ExpandButton").PerformClick();
            Assert.False(city.Header.IsExpanded);
            Assert.False(city.Filter.Expanded);
            Assert.False(city.Content.Visible);
        }
    }

    [Fact]
    public void Checklist_CountsBesideValues_SearchNarrows_ShowAllPastTheCap()
    {
        var filter = new C1DataFilter { DataSource = People() };
        using (Host(filter))
        {
            var city = Section(filter, "City");
            var oslo = Items(city).First(i => i.DisplayText == "Oslo");
            Assert.Contains("(2)", Tree(oslo).OfType<TextElement>().Select(t => t.Text));

            var name = Section(filter, "Name");
            Assert.Equal(5, Items(name).Count(i => i.Visible));
            var showAll = Tree(name).OfType<ButtonElement>().First(b => b.Text == "Show all");
            Assert.True(showAll.Visible);
            showAll.PerformClick();
            Assert.Equal(6, Items(name).Count(i => i.Visible));
            Assert.False(showAll.Visible);

            Tree(name).OfType<SearchTextBox>().Single().Text = "A";
            Assert.Equal(new[] { "Anna", "Carl", "Eva", "Ida", "Kari" }, Items(name).Where(i => i.Visible).Select(i => i.DisplayText));
        }
    }

    [Fact]
    public void RangeAndDates_SpinStepsTheLowerAge_TypedYearAndCalendarPickSetTheDateRange()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var people = People();
            var filter = new C1DataFilter { DataSource = people };
            using (Host(filter))
            {
                Tree(Section(filter, "Age")).OfType<IncrementButton>().First().PerformClick();
                Assert.Equal(new[] { "Anna", "Carl", "Eva", "Jon", "Kari" }, people.Select(p => p.Name));

                var dates = Tree(Section(filter, "BirthDate")).OfType<DateRangePickerElement>().ToArray();
                var box = dates[0].Editor;
                box.OnKeyDown(new KeyEventArgs(Keys.End));
                foreach (char c in "1980")
                    box.OnKeyPress(new KeyPressEventArgs(c));
                box.OnKeyDown(new KeyEventArgs(Keys.Enter));
                Assert.Equal(new DateTime(1980, 9, 17), dates[0].SelectedDate);
                Assert.Equal(new[] { "Anna", "Eva", "Kari" }, people.Select(p => p.Name));

                dates[1].ToggleDropDown();
                Assert.True(dates[1].IsDropDownOpen);
                // the editor's calendar drop-down (020 has a global CalendarPopup too: reached by reflection)
                var popup = (ToolStripDropDown)typeof(DateEditorBase).GetField("calendarPopup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dates[1]);
                popup.GetType().GetProperty("SelectedDate").SetValue(popup, new DateTime(1995, 1, 1));
                popup.Close();
                Assert.False(dates[1].IsDropDownOpen);
                Assert.Equal(new[] { "Anna", "Kari" }, people.Select(p => p.Name));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async System.Threading.Tasks.Task FilterEditor_OperationsFollowTheType_ConditionsCombineAndOr_RemoveThenApply()
    {
        var people = People();
        var editor = new C1FilterEditor { DataSource = people };
        using (Host(editor))
        {
            var root = Tree(Root(editor)).OfType<CombinationElement>().Single();
            var city = new FilterCondition();
            root.Add(city);
            city.PropertyName = "City";
            var cityRow = Tree(root).OfType<FilterEditorPanel>().Single();
            var operations = Tree(cityRow).OfType<OperationListControl>().Single();
            Assert.True(operations.ContainsValue("StartsWith"));
            Assert.False(operations.ContainsValue("GreaterThan"));
            Assert.Equal(FilterOperation.EqualText, city.Operation);
            ((Control)Tree(cityRow).OfType<ValueEditorAdapter>().Single().Control).Text = "Oslo";
            await editor.ApplyFilterAsync();
            Assert.Equal(new[] { "Anna", "Jon" }, people.Select(p => p.Name));

            var age = new FilterCondition();
            root.Add(age);
            age.PropertyName = "Age";
            var ageRow = Tree(root).OfType<FilterEditorPanel>().Last();
            Assert.True(Tree(ageRow).OfType<OperationListControl>().Single().ContainsValue("GreaterThan"));
            age.Operation = FilterOperation.GreaterThan;
            ((Control)Tree(ageRow).OfType<ValueEditorAdapter>().Single().Control).Text = "50";
            Tree(root).OfType<OperationListControl>().First().SelectedItem = new OperationItem { Value = "Or", Text = "Or" };
            await editor.ApplyFilterAsync();
            Assert.Equal(new[] { "Anna", "Carl", "Jon" }, people.Select(p => p.Name));

            Button(cityRow, "RemoveGlyph").PerformClick();
            await editor.ApplyFilterAsync();
            Assert.Equal(new[] { "Carl", "Jon" }, people.Select(p => p.Name));
        }
    }

    [Fact]
    public void Themes_ChangingAStyleValueChangesTheLook()
    {
        var filter = new C1DataFilter { DataSource = People() };
        var editor = new C1FilterEditor { DataSource = People() };
        using (Host(filter))
        using (Host(editor))
        {
            filter.Styles.FilterCaption.BackColor = Color.Red;
            Assert.Equal(Color.Red, Section(filter, "Name").Header.RenderStyle.BackBrushProvider.BackColor);

            editor.Styles.CombinationNode.BackColor = Color.Yellow;
            Assert.Equal(Color.Yellow, Tree(Root(editor)).OfType<CombinationElement>().Single().Style.BackColor);
        }
    }
}

// Part 008: the rules the jobs rest on.
public class DataFilterRuleTests
{
    [Fact]
    public void GlyphCache_KeepsOneImagePerKey_CheckBoxNamesDrawTheCheckBox_OperatorGlyphsLoadFromResources()
    {
        using (var cache = new GlyphCache())
        {
            var check = cache.GetImage(Glyphs.CheckMarkLargeNormal, Color.White, Color.Black, Color.Blue, GlyphSize.Small);
            Assert.NotNull(check);
            Assert.Same(check, cache.GetImage(Glyphs.CheckBoxChecked, Color.White, Color.Black, Color.Blue, GlyphSize.Small));
            Assert.NotSame(check, cache.GetImage(Glyphs.CheckBoxChecked, Color.White, Color.Black, Color.Red, GlyphSize.Small));
            Assert.NotNull(cache.GetImage(Glyphs.PartialSquareSmallHover, Color.White, Color.Black, Color.Blue, GlyphSize.Small));
            Assert.NotNull(cache.GetImage(Glyphs.GreaterThanOrEqual, Color.White, Color.Black, Color.Blue, GlyphSize.Small));
        }
    }

    [Fact]
    public void DateSegments_DigitsCompleteAFieldAndMoveOn_DayHeldInMonth_UpDownWrap_TwoYearDigits()
    {
        var model = new DateValueModel();
        var list = new DateSegmentList();
        list.Bind(model, "MM/dd/yyyy");
        model.Set(new DateTime(2024, 1, 31));
        Assert.Equal(CharProcessType.ValidIncomplete, list.ApplyChar(new KeyPressEventArgs('0')));
        Assert.Equal(CharProcessType.ValidComplete, list.ApplyChar(new KeyPressEventArgs('2')));
        Assert.Equal(new DateTime(2024, 2, 29), model.GetDate());
        Assert.Equal(CharProcessType.Invalid, list.ApplyChar(new KeyPressEventArgs('x')));
        Assert.True(list[list.SelectedIndex + 1].MatchesNext('/'));

        list.MoveFirst();
        list.Decrement();
        list.Decrement();
        Assert.Equal(12, model.GetDate().Month);

        list.MoveLast();
        list.ApplyChar(new KeyPressEventArgs('9'));
        list.ApplyChar(new KeyPressEventArgs('9'));
        list.CommitInput();
        Assert.Equal(2099, model.GetDate().Year);
    }

    class Customer
    {
        public string Name { get; set; }
        public Address Address { get; set; }
    }

    class Address
    {
        public string City { get; set; }
    }

    class Node
    {
        public Node Parent { get; set; }
        public Node Next { get; set; }
    }

    [Fact]
    public async System.Threading.Tasks.Task FilterManager_NestedPropertiesByPath_ListingCanLeaveOut_CancelledChangeKeepsTheData()
    {
        var data = new C1FilterDataCollection<Customer>(new[]
        {
            new Customer { Name = "A", Address = new Address { City = "Oslo" } },
            new Customer { Name = "B", Address = new Address { City = "Lund" } },
        });
        var manager = new FilterManager { ShowNestedProperties = true, DataSource = data };
        manager.PropertyListing += (s, e) => e.Cancel = e.Name == "Name";
        var address = manager.GetListingProperties().Single();
        Assert.Equal("Address.City", address.NestedProperties.Single().PropertyName);

        // Two properties of the item's own type: each lists the other once, without walking on.
        var nodes = new FilterManager { ShowNestedProperties = true, DataSource = new C1FilterDataCollection<Node>(new[] { new Node() }) };
        PropertyItem next = nodes.GetListingProperties().First().NestedProperties.Single();
        Assert.Equal("Parent.Next", next.PropertyName);
        Assert.Null(next.NestedProperties);

        manager.SetFilter(new C1.DataFilter.OperationExpression("Address.City", FilterOperation.EqualText, "lund"));
        manager.BeforeFilterChange += (s, e) => e.Cancel = true;
        await manager.ApplyFilterAsync();
        Assert.Equal(2, data.Count);
    }

    [Fact]
    public void DataFilterPanel_DownAndUpSkipHiddenCaptions_VisibleElementsInRowOrder_ToolTipHandlerDecides()
    {
        var filter = new C1DataFilter { DataSource = new C1FilterDataCollection<DataFilterJobTests.Person>(new DataFilterJobTests.Person[0]) };
        filter.Filters[1].ShowHeader = false;
        var panel = (DataFilterPanel)((XView)filter.Controls[0]).Element;
        var headers = DataFilterJobTests.Tree(panel).OfType<FilterHeader>().ToArray();
        Assert.Same(headers[2], panel.GetNextVisibleElement(headers[0]));
        Assert.Same(headers[0], panel.GetPreviousVisibleElement(headers[2]));
        Assert.Same(headers[0], panel.GetVisibleElements()[0]);

        filter.Filters[0].ToolTip = "names";
        filter.BeforeTooltipShow += (s, e) => { e.ToolTip = "changed"; e.Cancel = filter.Filters[2].ToolTip == "off"; };
        Assert.Equal("changed", headers[0].ToolTipText);
        filter.Filters[2].ToolTip = "off";
        Assert.Equal("", headers[2].ToolTipText);
    }

    [Fact]
    public void DataFilterTheme_ScrollBarResetsThroughItsDesignerReset()
    {
        var filter = new C1DataFilter();
        var property = TypeDescriptor.GetProperties(filter.Styles)["ScrollBar"];
        filter.Styles.ScrollBar.BackColor = Color.Red;
        Assert.True(property.ShouldSerializeValue(filter.Styles));
        property.ResetValue(filter.Styles);
        Assert.False(property.ShouldSerializeValue(filter.Styles));
    }
}
