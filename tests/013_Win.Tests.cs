using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input;
using Xunit;

// Part 013: the jobs of C1TagEditor and C1MultiSelect on the classes they build behind their licence
// check (the tag editor asks for a licence in its constructor, which tests never get, and the
// multi-select's header is a tag editor): the tag host on its model as the editor joins them, the
// editor model's side of binding, the bridge and lists the multi-select syncs checked items and tags
// with, and the theme holder.
namespace Part013
{
    // WinForms controls are made here: run apart from the other parts' window tests.
    [CollectionDefinition("Part013", DisableParallelization = true)]
    public class Part013Collection { }

    // The tag host as C1TagEditor builds it, shown in a view.
    sealed class Editor
    {
        public readonly TagEditorModel Model = new TagEditorModel();
        public readonly TagModel TagModel;
        public readonly TagEditorThemeProvider Theme = new TagEditorThemeProvider(new Control());
        public readonly TagHost Host;
        public readonly XView View;

        public Editor(params string[] tags)
        {
            TagModel = new TagModel(Model);
            Host = new TagHost(TagModel, Theme);
            View = new XView { Element = Host, Size = new Size(400, 40), Dock = DockStyle.Fill };
            foreach (var t in tags)
                Model.Tags.Add(t);
            Host.Layout();
        }

        public TextBox Box => (TextBox)Host.ActiveTextTag.Control;

        public List<TagItemPanel> Chips => Host.Children.OfType<TagItemPanel>().ToList();

        public string[] Tags => Model.Tags.ToArray();

        // A key pressed in the text box.
        public void Key(Keys key) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Box, new object[] { new KeyEventArgs(key) });
    }

    // A theme object as a theme library gives it: named colours read by HasValue/GetColor.
    class SampleTheme
    {
        public bool HasValue(string path) => path == @"C1Input\C1MultiSelect\C1TagEditor\Tag\BackColor";
        public Color GetColor(string path) => Color.DarkOrange;
    }

    class Person
    {
        public string Name { get; set; }
    }

    [Collection("Part013")]
    public class TagEditorTests
    {
        [Fact]
        public void TypingTextAndSeparatorOrEnterAddsAChip()
        {
            var ed = new Editor("red", "green");
            ed.Box.Text = "blue,";
            ed.Box.Text = "pink";
            ed.Key(Keys.Enter);
            Assert.Equal(new[] { "red", "green", "blue", "pink" }, ed.Tags);
            Assert.Equal(4, ed.Chips.Count);
            Assert.Equal("", ed.Box.Text);
        }

        [Fact]
        public void BackspaceInAnEmptyBoxRemovesTheLastTag()
        {
            var ed = new Editor("red", "green");
            ed.Key(Keys.Back);
            Assert.Equal(new[] { "red" }, ed.Tags);
        }

        [Fact]
        public void RemoveButtonRemovesItsChip()
        {
            var ed = new Editor("red", "green", "blue");
            var button = ed.Chips[1].Children.OfType<RemoveButtonElement>().Single();
            var at = ed.View.GetBounds(button);
            Assert.Same(button, ed.Host.HitTest(new Point(at.X + at.Width / 2, at.Y + at.Height / 2)));
            button.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.Equal(new[] { "red", "blue" }, ed.Tags);
        }

        [Fact]
        public void DoubleClickEditsAChipInPlace()
        {
            var ed = new Editor("red", "green", "blue");
            ed.Chips[1].OnDoubleClick(EventArgs.Empty);
            Assert.Equal("green", ed.Box.Text);
            ed.Box.Text = "lime";
            ed.Key(Keys.Enter);
            Assert.Equal(new[] { "red", "lime", "blue" }, ed.Tags);
            Assert.Equal(new[] { "red", "lime", "blue" }, ed.Chips.Select(c => c.TagText));
        }

        [Fact]
        public void TextModeShowsTheTagsAsTextAndReadsEditsBack()
        {
            var ed = new Editor("red", "green");
            ed.Model.DisplayMode = DisplayMode.Text;
            Assert.Empty(ed.Chips);
            Assert.Equal("red,green,", ed.Box.Text);
            ed.Box.Text = "red,lime,";
            Assert.Equal(new[] { "red", "lime" }, ed.Tags);
            ed.Box.Text = "red,lime,blue,";
            Assert.Equal(new[] { "red", "lime", "blue" }, ed.Tags);
        }

        [Fact]
        public void PlaceholderSeparatorAndReadOnlyAreHonoured()
        {
            var ed = new Editor();
            ed.Model.Placeholder = "hint";
            Assert.Equal("hint", ed.Host.Children.OfType<PlaceholderElement>().Single().Text);
            Assert.Throws<ArgumentException>(() => ed.Model.Separator = "");
            ed.Model.Separator = ";";
            ed.TagModel.AddingTagIndex = 0;
            ed.Box.Text = "a;";
            Assert.Equal(new[] { "a" }, ed.Tags);
            ed.Model.ReadOnly = true;
            Assert.True(ed.Box.ReadOnly);
            ed.Chips[0].OnDoubleClick(EventArgs.Empty);
            Assert.Equal(-1, ed.TagModel.EditingTagIndex);
            ed.Chips[0].Children.OfType<RemoveButtonElement>().Single().OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            ed.Key(Keys.Back);
            Assert.Equal(new[] { "a" }, ed.Tags);
        }

        [Fact]
        public void BindingReadsTagsFromTheDisplayMember()
        {
            var model = new TagEditorModel { DisplayMemberPath = "Name" };
            model.DataSource = new BindingList<Person> { new Person { Name = "Ann" }, new Person { Name = "Bob" } };
            model.RefreshTags();
            Assert.Equal(new[] { "Ann", "Bob" }, model.Tags.ToArray());
            Assert.Equal(new object[] { "Ann", "Bob" }, new System.Collections.ArrayList(model.Tags).ToArray());
        }

        [Fact]
        public void MoreTagsThanMaxHeaderItemsShowTheirCount()
        {
            var ed = new Editor("a", "b", "c");
            ed.Model.MaxHeaderItems = 2;
            Assert.Equal("3 items selected", ed.Host.Children.OfType<CountHeaderElement>().Single().Text);
            Assert.Empty(ed.Chips);
            ed.Model.MaxHeaderItems = -1;
            Assert.Equal(3, ed.Chips.Count);
        }

        [Fact]
        public void ThemeColoursTheChips()
        {
            var ed = new Editor("red");
            ed.Theme.ApplyTheme(new SampleTheme());
            ed.Host.ApplyStyle();
            Assert.Equal(Color.DarkOrange, ed.Chips[0].Style.BackColor);
        }

        [Fact]
        public void TheViewsFontReachesTheTextBoxAndStays()
        {
            var ed = new Editor("red");
            ed.View.Font = new Font(FontFamily.GenericSansSerif, 14);
            typeof(Control).GetMethod("OnGotFocus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ed.Box, new object[] { EventArgs.Empty });
            Assert.Equal(14, ed.Box.Font.Size);
        }

        [Fact]
        public void TextModeEnterCompletesTheTagUnderTheCaret()
        {
            var ed = new Editor();
            Assert.Equal("a,b,", ed.Host.BuildTagText("a,b", 3));
            Assert.Equal("a,b,c", ed.Host.BuildTagText("a,b,c", 1));
            Assert.Equal("", ed.Host.BuildTagText("", 0));
        }

        [Fact]
        public void AddingAndEditingIndexesResetEachOther()
        {
            var model = new TagModel(new TagEditorModel());
            model.EditingTagIndex = 2;
            model.MoveTagIndexUp();
            Assert.Equal(1, model.AddingTagIndex);
            Assert.Equal(-1, model.EditingTagIndex);
            model.EditingTagIndex = 0;
            model.MoveTagIndexDown();
            Assert.Equal(1, model.AddingTagIndex);
            Assert.Equal(-1, model.EditingTagIndex);
        }
    }

    [Collection("Part013")]
    public class MultiSelectTests
    {
        static CheckListBridge Bridge(out MultiSelectList list, out MultiSelectList suggestions)
        {
            list = new MultiSelectList();
            suggestions = new MultiSelectList();
            var bridge = new CheckListBridge(list, suggestions);
            foreach (var name in new[] { "Ann", "Bob", "Cid" })
                list.Items.Add(name);
            return bridge;
        }

        [Fact]
        public void CheckingAnItemAddsItsTagAndRemovingTheTagUnchecksIt()
        {
            var bridge = Bridge(out var list, out _);
            var changes = new List<NotifyCollectionChangedEventArgs>();
            bridge.CollectionChanged += (s, e) => changes.Add(e);
            list.Items[1].Selected = true;
            Assert.Equal(NotifyCollectionChangedAction.Add, changes.Single().Action);
            Assert.Equal("Bob", ((C1.Win.TreeView.C1CheckListItem)changes.Single().NewItems[0]).DisplayText);
            bridge.DeselectItem("Bob");
            Assert.False(list.Items[1].Selected);
            Assert.Single(changes);
            bridge.SetSelectedItems(new[] { "Cid", "Ann" });
            Assert.Equal(new[] { "Cid", "Ann" }, bridge.SelectedItemsArray.Select(i => i.DisplayText));
        }

        [Fact]
        public void TypedTextIsCompletedFromUncheckedItems()
        {
            var bridge = Bridge(out var list, out var suggestions);
            Assert.Equal(3, suggestions.Items.Count);
            bridge.AutoCompleteMode = AutoCompleteMode.Append;
            list.Items[0].Selected = true;
            var e = new TagCancelArgs("a");
            bridge.HandleAutoComplete(e);
            Assert.Equal("", e.Text);
            e = new TagCancelArgs("b");
            bridge.HandleAutoComplete(e);
            Assert.Equal("Bob", e.Text);
            Assert.True(e.Handled);
        }

        [Fact]
        public void DisposeDetachesTheBridgeFromBothLists()
        {
            var bridge = Bridge(out var list, out var suggestions);
            int valueChanges = 0;
            bridge.ItemValueChanged += (s, e) => valueChanges++;
            bridge.Dispose();
            list.Items[0].Value = "Anna";
            list.Items.Add("Dan");
            Assert.Equal(0, valueChanges);
            Assert.Equal(3, suggestions.Items.Count);
        }
    }
}
