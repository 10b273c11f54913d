using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.TreeView;
using Xunit;

// Part 013: the jobs of C1TagEditor and C1MultiSelect on the classes they build behind their licence
// check (the tag editor asks for a licence in its constructor, which tests never get; the
// multi-select builds a tag editor): the tag host with its model as the editor joins them, the
// editor model's binding side, the check list bridge and list the multi-select syncs tags with, and
// the theme holder.
namespace Part013
{
    [CollectionDefinition("Part013", DisableParallelization = true)]
    public class Part013Collection { }

    [Collection("Part013")]
    public class TagEditorTests
    {
        // The tag host as C1TagEditor builds it, shown in a view.
        sealed class Editor
        {
            public readonly TagEditorModel Model = new TagEditorModel();
            public readonly TagModel TagModel;
            public readonly MultiSelectThemeProvider2 Theme = new MultiSelectThemeProvider2(new Control());
            public readonly TagHost Host;
            public readonly XView View;

            public Editor(params string[] tags)
            {
                TagModel = new TagModel(Model);
                Host = new TagHost(TagModel, Theme);
                View = new XView { Element = Host, Size = new Size(400, 40) };
                foreach (var t in tags)
                    Model.Tags.Add(t);
                Host.Layout();
            }

            public TextBox Box => (TextBox)Host.ActiveTextTag.Control;

            public List<TagItemPanel> Chips => Host.Children.OfType<TagItemPanel>().ToList();

            public void Key(Keys key)
            {
                var m = typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                m.Invoke(Box, new object[] { new KeyEventArgs(key) });
            }
        }

        [Fact]
        public void TypingTextAndSeparatorAddsAChip()
        {
            var ed = new Editor("red", "green");
            Assert.Equal(2, ed.Chips.Count);
            ed.Box.Text = "blue,";
            Assert.Equal(new[] { "red", "green", "blue" }, ed.Model.Tags.ToArray());
            Assert.Equal(3, ed.Chips.Count);
            Assert.Equal("", ed.Box.Text);
        }

        [Fact]
        public void RemoveButtonRemovesItsChip()
        {
            var ed = new Editor("red", "green", "blue");
            var chip = ed.Chips[1];
            var button = chip.Children.OfType<RemoveButtonElement>().Single();
            var at = ed.View.GetBounds(button);
            var hit = ed.Host.HitTest(new Point(at.X + at.Width / 2, at.Y + at.Height / 2));
            Assert.Same(button, hit);
            button.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.Equal(new[] { "red", "blue" }, ed.Model.Tags.ToArray());
        }
    }
}
