using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accordion;
using Xunit;

public class AccordionTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    // The licensed constructor refuses in the test host (design host, no licence): the tests start
    // behind it, building what it builds (base view, page settings, layout, theme, events).
    static C1Accordion Build(params string[] headers)
    {
        var a = (C1Accordion)FormatterServices.GetUninitializedObject(typeof(C1Accordion));
        typeof(XView).GetConstructor(Type.EmptyTypes).Invoke(a, null);
        typeof(C1Accordion).GetField("<PageSettings>k__BackingField", Any).SetValue(a, new C1AccordionPageSettings());
        Call(a, "InitializeControl");
        Call(a, "RegisterEvents");
        a.Dock = DockStyle.Fill;
        foreach (var h in headers)
        {
            var page = new C1AccordionPage(h) { ContentHeight = 100 };
            page.Controls.Add(new TextBox());
            page.Controls.Add(new Button());
            a.Pages.Add(page);
        }
        var form = new Form { ClientSize = new Size(300, 400) };
        form.Controls.Add(a);
        form.Show();
        Application.DoEvents();
        return a;
    }

    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);

    // A left click in the middle of an element, through the view's mouse handling.
    static void Click(C1Accordion a, C1.Framework.Element e)
    {
        var r = a.GetBounds(e);
        var args = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
        Call(a, "OnMouseDown", args);
        Call(a, "OnMouseUp", args);
    }

    static void Key(C1Accordion a, Keys key) => Call(a, "OnKeyDown", new KeyEventArgs(key));

    static void Close(C1Accordion a) => a.FindForm().Dispose();

    [Fact]
    public void ClickingAHeaderExpandsItsPageCollapsesTheOthersAndMakesItActive()
    {
        var a = Build("A", "B", "C");
        var changed = new List<string>();
        int clicks = 0, activeChanges = 0;
        a.PageHeaderClick += (s, e) => clicks++;
        a.ActivePageChanged += (s, e) => activeChanges++;
        a.PageExpandStateChanged += (s, e) => changed.Add(e.Page.HeaderText + e.NewExpandedState);
        Click(a, a.Pages[1].Header.HeaderContent);
        Assert.True(a.Pages[1].IsExpanded);
        Assert.False(a.Pages[0].IsExpanded);
        Assert.Same(a.Pages[1], a.ActivePage);
        Assert.Equal(1, clicks);
        Assert.Equal(1, activeChanges);
        Assert.Equal(new[] { "AFalse", "BTrue" }, changed);
        Assert.True(a.Pages[1].Visible && a.Pages[1].Height > 0 && !a.Pages[0].Bounds.Contains(a.Pages[1].Location));
        Close(a);
    }

    [Fact]
    public void ExpandDirectionLaysHeadersAndContentOutThatWayUnlessCancelled()
    {
        var a = Build("A", "B", "C");
        a.ExpandDirection = ExpandDirection.Right;
        Assert.Equal(Orientation.Horizontal, a.Orientation);
        Assert.Equal(ScrollBars.Horizontal, a.ScrollBars);
        var header = a.GetBounds(a.Pages[0].Header);
        var next = a.GetBounds(a.Pages[1].Header);
        Assert.True(header.Height > header.Width && next.Left > a.Pages[0].Right);
        Assert.True(a.Pages[0].Left > header.Left && a.GetBounds(a.Pages[0].Element).Contains(a.Pages[0].Bounds));
        Assert.Equal(TextDirection.Rotate90, a.Pages[0].Header.HeaderContent.GetTextElement(false).Style.TextDirection);
        a.ExpandDirectionChanging += (s, e) => e.Cancel = true;
        a.ExpandDirection = ExpandDirection.Down;
        Assert.Equal(ExpandDirection.Right, a.ExpandDirection);
        Close(a);
    }

    [Fact]
    public void CloseButtonAndDeleteKeyClosePagesAndTheAccordionHearsIt()
    {
        var a = Build("A", "B", "C");
        a.PageSettings.ShowCloseButton = true;
        var closed = new List<C1AccordionPage>();
        a.PageIsClosedChanged += (s, e) => closed.Add(e.Page);
        var top = a.GetBounds(a.Pages[2].Header).Top;
        Click(a, a.Pages[1].Header.CollapseButton);
        Assert.True(a.Pages[1].IsClosed);
        Assert.True(a.GetBounds(a.Pages[2].Header).Top < top);
        a.ActivePage = a.Pages[2];
        Key(a, Keys.Delete);
        Assert.True(a.Pages[2].IsClosed);
        Assert.Equal(new[] { a.Pages[1], a.Pages[2] }, closed);
        Close(a);
    }

    [Fact]
    public void KeysMoveBetweenHeadersToggleAndTabWalksHeaderCloseButtonAndContent()
    {
        var a = Build("A", "B", "C");
        a.PageSettings.ShowCloseButton = true;
        a.FindForm().Activate();
        a.Focus();
        a.Pages[0].Element.Focus();
        Key(a, Keys.Down);
        Assert.Same(a.Pages[1], a.ActivePage);
        Key(a, Keys.End);
        Assert.Same(a.Pages[2], a.ActivePage);
        Key(a, Keys.Space);
        Assert.True(a.Pages[2].IsExpanded && !a.Pages[0].IsExpanded);
        Key(a, Keys.Home);
        Assert.Same(a.Pages[0], a.ActivePage);
        Assert.True(a.MoveFocus(true));
        Assert.Same(a.Pages[0].Header.CollapseButton, a.FocusedElement);
        a.Pages[0].IsExpanded = true;
        Assert.True(a.MoveFocus(true));
        Assert.True(a.PendingFocus && a.Pages[0].ActiveControl is TextBox);
        Close(a);
    }

    [Fact]
    public void PageSettingsAndStylesChangeHeadersAndOverflowingContentScrolls()
    {
        var a = Build("A", "B", "C", "D");
        var page = a.Pages[0];
        a.PageSettings.ShowIcon = false;
        page.ShowIcon = IconsDisplayMode.ShowAlways;
        a.Pages[1].Icon = new C1BitmapIcon { Size = new Size(16, 16), Source = new Bitmap(16, 16) };
        page.Icon = a.Pages[1].Icon;
        Assert.True(page.Header.ShowIcon);
        Assert.False(a.Pages[1].Header.ShowIcon);
        a.PageSettings.ShowCloseButton = true;
        Assert.True(page.Header.CollapseButtonVisible);
        a.PageSettings.HighlightWholeHeader = false;
        a.PageSettings.HighlightWholeHeader = true;
        Assert.True(page.Header.IsSelected);
        a.Styles.Pages.Header.Default.BackColor = Color.Red;
        a.ApplyStyle(a.Styles.ThemeProvider, true);
        Assert.Equal(Color.Red, page.Header.Style.BackColor);
        a.ThemeChanged(null);
        Assert.NotEqual(Color.Red, page.Header.Style.BackColor);
        // a header takes its hover look while the mouse is over its content
        var r = a.GetBounds(a.Pages[2].Header.HeaderContent);
        Call(a, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, r.X + 5, r.Y + r.Height / 2, 0));
        Assert.True(a.Pages[2].Header.IsHot);
        a.AllowExpandMany = true;
        a.ExpandAll();
        a.ActivePage = a.Pages[3];
        Assert.True(a.ScrollPosition.Y < 0);
        Assert.True(a.GetBounds(a.Pages[3].Element).Contains(a.Pages[3].Bounds));
        // a UI Automation small increment from the top moves the view one small step, not to the end
        a.ScrollPosition = Point.Empty;
        a.EnsureAutomationProvider();
        a.AccessibilityProvider.Scroll(System.Windows.Automation.ScrollAmount.NoAmount, System.Windows.Automation.ScrollAmount.SmallIncrement);
        Assert.InRange(-a.ScrollPosition.Y, AccordionResources.SmallScrollStep.Height - 1, AccordionResources.SmallScrollStep.Height);
        // content that just fits the view has nothing to scroll: UI Automation reads 0 percent
        a.FindForm().ClientSize = new Size(300, a.ScrollSize.Height + 2);
        Application.DoEvents();
        a.EnsureAutomationProvider();
        Assert.Equal(a.ScrollSize.Height, a.ScrollableRectangle.Height);
        Assert.Equal(0.0, a.AccessibilityProvider.VerticalScrollPercent);
        Close(a);
    }

    [Fact]
    public void ExpandRulesKeepOnePageOpenUnlessCollapseAllIsAllowed()
    {
        var a = Build("A", "B", "C");
        Assert.True(a.Pages[0].IsExpanded);
        a.Pages[0].IsExpanded = false;
        Assert.True(a.Pages[0].IsExpanded);
        a.AllowCollapseAll = true;
        a.CollapseAll();
        Assert.DoesNotContain(a.Pages, p => p.IsExpanded);
        a.AllowCollapseAll = false;
        Assert.True(a.Pages[0].IsExpanded);
        // clearing the pages detaches the automation providers of every page it removes
        a.EnsureAutomationProvider();
        var page = a.Pages[0];
        a.Pages.Clear();
        Assert.False(page.AutomationProvider.IsSubscribed);
        Assert.Null(page.Header.HeaderController);
        Close(a);
        var empty = Build();
        empty.CollapseAll();
        Assert.Empty(empty.Pages);
        Close(empty);
    }

    [Fact]
    public void ExpandManyIsTrimmedToTheFirstOpenPageWhenSwitchedOff()
    {
        var a = Build("A", "B", "C");
        a.ExpandAll();
        Assert.Single(a.Pages, p => p.IsExpanded);
        a.AllowExpandMany = true;
        a.ExpandAll();
        Assert.All(a.Pages, p => Assert.True(p.IsExpanded));
        a.AllowExpandMany = false;
        Assert.Equal(new[] { true, false, false }, a.Pages.Select(p => p.IsExpanded));
        Close(a);
    }

    [Fact]
    public void AHandlerCanCancelAnExpandAndTheStateStays()
    {
        var a = Build("A", "B", "C");
        a.PageExpandStateChanging += (s, e) => e.Cancel = e.Page == a.Pages[2];
        a.ExpandAt(2);
        Assert.False(a.Pages[2].IsExpanded);
        Assert.True(a.Pages[0].IsExpanded);
        Close(a);
    }
}
