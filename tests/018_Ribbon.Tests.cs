/*
 * UI tests for the ribbon: menus, galleries, the application menu, key tips, MDI window buttons,
 * collapsed groups and XML save and load. Each test gets a fresh instance with a shown form that
 * holds one tab with one group. Menu and Gallery add into that group, and Dispose closes every
 * drop-down before the form goes. Keys are delivered by invoking the protected OnKeyDown and
 * OnKeyPress handlers through reflection, so only the target control's own handling runs and no
 * message loop is needed. Xml and Read round-trip an item through its XML form.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Win.Ribbon;
using Xunit;
using FElement = C1.Framework.Element;

namespace Part018
{
    public class RibbonTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so these fields are never shared
        /// between tests.
        /// </summary>
        readonly Form _form = new Form { Width = 800, Height = 400 };
        readonly C1Ribbon _ribbon = new C1Ribbon();
        readonly RibbonGroup _group = new RibbonGroup("Group");

        public RibbonTests()
        {
            var tab = new RibbonTab("Home");
            tab.Groups.Add(_group);
            _ribbon.Tabs.Add(tab);
            _form.Controls.Add(_ribbon);
            // Showing the form creates the window handles and runs layout, which the visibility,
            // focus and popup-size assertions depend on.
            _form.Show();
        }

        public void Dispose()
        {
            // Drop-downs still open from the test are closed first, so no popup outlives its
            // owning form or carries into the next test.
            DropDownBase.CloseAll();
            _form.Dispose();
        }

        /// <summary>
        /// Invokes the protected handler directly, skipping key preview and dialog-key processing;
        /// ProcessDialogKey is invoked separately where a test needs it.
        /// </summary>
        static void Key(Control c, Keys key) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });

        static void Press(Control c, char ch) =>
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyPressEventArgs(ch) });

        /// <summary>
        /// The buttons are added in argument order, so list index matches argument index. The menu
        /// joins the shared group on the shown ribbon.
        /// </summary>
        RibbonMenu Menu(params string[] texts)
        {
            var menu = new RibbonMenu { Text = "Menu" };
            foreach (var t in texts) menu.Items.Add(new RibbonButton(t));
            _group.Items.Add(menu);
            return menu;
        }

        /// <summary>
        /// Makes one item per argument, named Item0, Item1 and so on, with that argument as its
        /// group name. Three distinct-or-empty names or the Warm/Cool mix decide whether a filter
        /// appears.
        /// </summary>
        RibbonGallery Gallery(params string[] groups)
        {
            var gallery = new RibbonGallery();
            for (int i = 0; i < groups.Length; i++)
                gallery.Items.Add(new RibbonGalleryItem("Item" + i) { GroupName = groups[i] });
            _group.Items.Add(gallery);
            return gallery;
        }

        /// <summary>
        /// The XML declaration is left out so that two saves of equal items compare equal as
        /// strings.
        /// </summary>
        static string Xml(RibbonItem item)
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true })) item.Save(w);
            return sb.ToString();
        }

        /// <summary>
        /// Create picks the item type from the element, and Load then fills its properties and
        /// children; both steps are needed to get a complete item.
        /// </summary>
        static RibbonItem Read(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var reader = new Reader();
            var item = RibbonItem.Create(doc.DocumentElement, reader);
            item.Load(doc.DocumentElement, reader);
            return item;
        }

        /// <summary>
        /// A deserialization sink that ignores the per-item event, enough for Create and Load to
        /// run.
        /// </summary>
        sealed class Reader : ISupportDeserialization
        {
            public void RaiseItemDeserialized(ItemDeserializedEventArgs e) { }
        }

        // ---------------------------------------------------------------- jobs
        [Fact]
        public void MenuOpensItsItemsTheKeyboardMovesAndEnterClicksAndCloses()
        {
            var menu = Menu("A", "B", "C");
            string clicked = null;
            foreach (RibbonButton b in menu.Items) b.Click += (s, e) => clicked = ((RibbonButton)s).Text;
            menu.DroppedDown = true;
            var popup = menu.XDropDown.DropDownControl;
            Assert.True(popup.Visible);
            Assert.Equal(ExpandCollapseState.Expanded, ((IExpandCollapseProvider)menu).ExpandCollapseState);
            // From the freshly opened menu, two Down presses land on the second item, so Enter
            // clicks B and closes the popup.
            Key(popup, Keys.Down);
            Key(popup, Keys.Down);
            Key(popup, Keys.Enter);
            Assert.Equal("B", clicked);
            Assert.False(menu.DroppedDown);
            Assert.False(popup.Visible);
        }

        [Fact]
        public void GalleryPickSelectsTheItemRaisesClickAndClosesTheDropDown()
        {
            var gallery = Gallery("", "", "");
            object sender = null;
            ((RibbonGalleryItem)gallery.Items[2]).Click += (s, e) => sender = s;
            // Opening the drop-down moves the item elements into the drop-down's pane; the
            // IsChildOf check confirms the click goes through the popup.
            gallery.XRibbonGallery.OpenDropDown();
            var element = gallery.Items[2].XRibbonElement;
            Assert.True(element.IsChildOf(gallery.XRibbonGallery.PaneElement));
            element.PerformClick();
            Assert.Same(gallery.Items[2], sender);
            Assert.Equal(2, gallery.SelectedIndex);
            Assert.True(((RibbonGalleryItem)gallery.Items[2]).Selected);
            Assert.False(gallery.XRibbonGallery.DroppedDown);
        }

        [Fact]
        public void ApplicationMenuEntryShowsItsTextAndItsKeyTipClicksIt()
        {
            var entry = new RibbonListItem(new RibbonLabel("Report.docx")) { KeyTip = "r" };
            int clicks = 0;
            entry.Click += (s, e) => clicks++;
            _ribbon.ApplicationMenu.Items.Add(entry);
            // The key tip is stored in upper case even though it was set as "r".
            Assert.Equal("R", entry.KeyTip);
            Assert.Equal("Report.docx", ((RibbonLabel)entry.Items[0]).XRibbonElement.Text);
            var label = new RibbonLabel("Size");
            _group.Items.Add(label);
            Assert.Equal("Size", label.XRibbonElement.Text);
            _ribbon.ShowKeyTips();
            Assert.True(entry.ListElement.KeyTipDisplayed);
            ((XRibbonDropDownBase)_ribbon.ApplicationMenu.DropDown).OpenDropDown();
            // Once key tips are shown, pressing the tip's letter in the opened application menu
            // clicks the entry once and ends key-tip mode.
            Press(((XRibbonDropDownBase)_ribbon.ApplicationMenu.DropDown).DropDownControl, 'r');
            Assert.Equal(1, clicks);
            Assert.False(_ribbon.KeyTipsShown);
        }

        [Fact]
        public void ItemsSaveToXmlAndLoadBack()
        {
            var menu = new RibbonMenu { Text = "Paste", KeyTip = "V", DropDownAlign = DropDownAlignment.Right, MaxDropDownItems = 4, GripHandleVisible = true };
            menu.Items.Add(new RibbonButton("Copy"));
            menu.Items.Add(new RibbonLabel("Note") { MaxTextWidth = 80 });
            // The copy must keep the menu's own settings, each child's type and text, and the
            // label's MaxTextWidth. Saving it again gives exactly the same XML.
            var copy = (RibbonMenu)Read(Xml(menu));
            Assert.Equal(("Paste", "V", DropDownAlignment.Right, 4, true), (copy.Text, copy.KeyTip, copy.DropDownAlign, copy.MaxDropDownItems, copy.GripHandleVisible));
            Assert.Equal("Copy", ((RibbonButton)copy.Items[0]).Text);
            Assert.Equal(80, ((RibbonLabel)copy.Items[1]).MaxTextWidth);
            Assert.Equal(Xml(menu), Xml(copy));
        }

        [Fact]
        public void RepeatButtonScrollsTheGalleryRowsOnEachRepeat()
        {
            // Seven items need more rows than the gallery shows. The second repeat button found
            // two levels down is the one the assertions prove scrolls forward.
            var gallery = Gallery("", "", "", "", "", "", "");
            var down = gallery.XRibbonGallery.Children.Cast<FElement>().SelectMany(e => e.Children.Cast<FElement>())
                .OfType<RepeatButtonElement>().ElementAt(1);
            Assert.Equal(0, gallery.XRibbonGallery.FirstRow);
            ((dynamic)down).ClickPending = true;
            typeof(ButtonElement).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(down, null);
            ((dynamic)down).ClickPending = true;
            typeof(ButtonElement).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(down, null);
            Assert.Equal(2, gallery.XRibbonGallery.FirstRow);
            Assert.False(down.Enabled);
        }

        [Fact]
        public void WindowButtonsMinimizeRestoreAndCloseTheMaximizedChild()
        {
            var window = new Form { IsMdiContainer = true };
            var ribbon = new C1Ribbon();
            window.Controls.Add(ribbon);
            window.Show();
            var child = new Form { MdiParent = window };
            child.Show();
            // The maximized MDI child is what makes the ribbon show window buttons. Children 0, 1
            // and 2 minimize, restore and close it.
            child.WindowState = FormWindowState.Maximized;
            ribbon.UpdateWindowButtons();
            ButtonElement Button(int i) => (ButtonElement)FindWindowButtons(ribbon.Element).Children[i];
            Button(1).PerformClick();
            Assert.Equal(FormWindowState.Normal, child.WindowState);
            // Each button acts on a maximized child, so the child is maximized again and the
            // buttons rebuilt before every press.
            child.WindowState = FormWindowState.Maximized;
            ribbon.UpdateWindowButtons();
            Button(0).PerformClick();
            Assert.Equal(FormWindowState.Minimized, child.WindowState);
            child.WindowState = FormWindowState.Maximized;
            ribbon.UpdateWindowButtons();
            Button(2).PerformClick();
            Assert.True(child.IsDisposed);
            window.Dispose();
        }

        /// <summary>
        /// Searches depth first by runtime type name and returns the first match, or null when no
        /// element has that name.
        /// </summary>
        static FElement FindWindowButtons(FElement root)
        {
            foreach (FElement c in root.Children)
            {
                if (c.GetType().Name == "WindowButtonsElement") return c;
                if (c.HasChildren && FindWindowButtons(c) is FElement found) return found;
            }
            return null;
        }

        // ---------------------------------------------------------------- rules
        [Fact]
        public void MenuRowLimitScrollsAndReportsPartialExpansion()
        {
            var menu = Menu("A", "B", "C", "D", "E");
            menu.DroppedDown = true;
            // The height with all five rows is measured first, so the limited drop-down can be
            // compared against it.
            int all = menu.XDropDown.DropDownControl.Height;
            menu.DroppedDown = false;
            menu.MaxDropDownItems = 2;
            menu.DroppedDown = true;
            Assert.True(menu.XDropDown.DropDownControl.Height < all);
            // With two of five rows shown, automation reports partial rather than full expansion.
            Assert.Equal(ExpandCollapseState.PartiallyExpanded, ((IExpandCollapseProvider)menu).ExpandCollapseState);
        }

        [Fact]
        public void MenuRowLimitShowsAScrollButtonOnlyWhereRowsAreHidden()
        {
            var menu = Menu("A", "B", "C", "D", "E", "F", "G");
            menu.MaxDropDownItems = 5;
            menu.DroppedDown = true;
            var popup = menu.XDropDown.DropDownControl;
            var pane = (DropDownPane)menu.XRibbonMenu.PaneElement;
            // Layout must run before reading positions, or rows and scroll buttons keep stale
            // bounds.
            pane.Layout();     // as the view does before it paints
            var selector = pane.Selector;
            var rows = pane.ItemElements.Cast<FElement>().ToList();
            // the scroll buttons shown, the rows wholly in view, the first and the last among them
            (bool, bool, int, bool, bool) View()
            {
                // A row counts as in view only when its top and bottom, shifted by the scroll
                // offset, both fall within the content height. Half-visible rows are not counted.
                int y = pane.SizeContent.ScrollPosition.Y, height = pane.SizeContent.Height;
                var whole = rows.Where(r => r.Top + y >= 0 && r.Bottom + y <= height).ToList();
                return (selector.ButtonPrevious.Visible, selector.ButtonNext.Visible, whole.Count, whole.Contains(rows[0]), whole.Contains(rows[6]));
            }
            // At the top only the next button shows. End scrolls so the last row is in view and
            // only the previous button shows. Home reverses this.
            Assert.Equal((false, true, 5, true, false), View());
            Key(popup, Keys.End);
            Assert.Equal((true, false, 5, false, true), View());
            Key(popup, Keys.Home);
            Assert.Equal((false, true, 5, true, false), View());
            // the down arrow held scrolls until it goes
            var press = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
            // Each press and release of the next button scrolls it, and relayout updates its
            // visibility. The loop stops when the button hides, with a cap of 20 in case it never
            // does.
            for (int i = 0; i < 20 && selector.ButtonNext.Visible; i++)
            {
                selector.ButtonNext.OnMouseDown(press);
                selector.ButtonNext.OnMouseUp(press);
                selector.Layout();
            }
            Assert.Equal((true, false, 5, false, true), View());
            // the wheel over the rows: back to the top
            pane.SizeContent.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 1, 1, 360));
            pane.Layout();
            Assert.Equal((false, true, 5, true, false), View());
        }

        [Fact]
        public void PressOrWheelOutsideTheOpenPopupsClosesThemButNotOnTheOwner()
        {
            var menu = Menu("A");
            var sub = new RibbonMenu { Text = "Sub" };
            sub.Items.Add(new RibbonButton("S1"));
            menu.Items.Add(sub);
            var gallery = Gallery("", "", "");
            // a mouse message with the pointer at p, as the message loop filters it
            void Mouse(int msg, System.Drawing.Point p)
            {
                // The message itself carries no coordinates, so Cursor.Position is what places the
                // pointer for the message filters.
                Cursor.Position = p;
                var m = Message.Create(_form.Handle, msg, IntPtr.Zero, IntPtr.Zero);
                Application.FilterMessage(ref m);
            }
            const int WM_LBUTTONDOWN = 0x201, WM_MOUSEWHEEL = 0x20A;
            var outside = _form.PointToScreen(new System.Drawing.Point(500, 300));
            menu.DroppedDown = true;
            var popup = menu.XDropDown.DropDownControl;
            // Presses on the menu's own header and inside its popup must leave it open.
            Mouse(WM_LBUTTONDOWN, _ribbon.PointToScreen(_ribbon.GetBounds(menu.XRibbonElement).Location + new System.Drawing.Size(3, 3)));
            Mouse(WM_LBUTTONDOWN, popup.Location + new System.Drawing.Size(3, 3));
            Assert.True(menu.DroppedDown);
            Key(popup, Keys.End);
            // End reaches the submenu, the last item, and Right opens it. One press outside then
            // closes both levels.
            Key(popup, Keys.Right);
            Assert.True(sub.DroppedDown);
            Mouse(WM_LBUTTONDOWN, outside);
            Assert.Equal((false, false), (menu.DroppedDown, sub.DroppedDown));
            gallery.XRibbonGallery.OpenDropDown();
            // A wheel message outside also closes an open gallery drop-down.
            Mouse(WM_MOUSEWHEEL, outside);
            Assert.False(gallery.XRibbonGallery.DroppedDown);
        }

        [Fact]
        public void EscapeInASubMenuClosesOnlyItAndSelectsItsOwner()
        {
            var menu = Menu("A");
            var sub = new RibbonMenu { Text = "Sub" };
            sub.Items.Add(new RibbonButton("S1"));
            menu.Items.Add(sub);
            menu.DroppedDown = true;
            var popup = menu.XDropDown.DropDownControl;
            Key(popup, Keys.End);
            Key(popup, Keys.Right);
            Assert.True(sub.DroppedDown);
            Assert.True(sub.XDropDown.DropDownControl.ContainsFocus);
            // Escape in the submenu closes only the submenu. Focus returns to the parent popup
            // with the submenu's header highlighted, and a second Escape closes the menu and gives
            // focus back to the ribbon.
            Key(sub.XDropDown.DropDownControl, Keys.Escape);
            Assert.False(sub.DroppedDown);
            Assert.True(menu.DroppedDown);
            Assert.True(sub.XRibbonMenu.HeaderElement.IsHot);
            Assert.True(popup.ContainsFocus);
            Key(popup, Keys.Escape);
            Assert.False(menu.DroppedDown);
            Assert.True(_ribbon.ContainsFocus);
        }

        [Fact]
        public void MnemonicClicksTheMenuItem()
        {
            var menu = Menu("&Alpha", "&Beta");
            string clicked = null;
            ((RibbonButton)menu.Items[1]).Click += (s, e) => clicked = "Beta";
            menu.DroppedDown = true;
            // The ampersand marks the mnemonic, and a lower-case 'b' matches "&Beta".
            Press(menu.XDropDown.DropDownControl, 'b');
            Assert.Equal("Beta", clicked);
        }

        [Fact]
        public void FilterShowsOnlyTheChosenGroup()
        {
            var gallery = Gallery("Warm", "Cool", "Warm");
            Assert.True(gallery.XRibbonGallery.FilterVisible);
            gallery.XRibbonGallery.OpenDropDown();
            var filter = ((GalleryDropDownPane)gallery.XRibbonGallery.PaneElement).FilterBox;
            filter.OpenDropDown();
            ((XRibbonElement)((DropDownPane)filter.PaneElement).ItemElements[2]).PerformClick();
            Assert.Equal("Cool", filter.Filter);
            Assert.Equal(new[] { false, true, false }, gallery.Items.Cast<RibbonItem>().Select(i => i.XRibbonElement.Visible));
            Assert.All(gallery.Items.Cast<RibbonItem>(), i => Assert.True(i.Visible));
            Assert.True(gallery.XRibbonGallery.DroppedDown);
            filter.OpenDropDown();
            ((XRibbonElement)((DropDownPane)filter.PaneElement).ItemElements[0]).PerformClick();
            Assert.All(gallery.Items.Cast<RibbonItem>(), i => Assert.True(i.XRibbonElement.Visible));
        }

        [Fact]
        public void AutomationResizeCanShrinkTheGalleryDropDown()
        {
            var gallery = Gallery("", "", "", "", "", "");
            gallery.XRibbonGallery.OpenDropDown();
            var popup = gallery.XRibbonGallery.DropDownControl;
            var grip = (ITransformProvider)((GalleryDropDownPane)gallery.XRibbonGallery.PaneElement).GripPanel.Children[0];
            int width = popup.Width, height = popup.Height;
            // The grip's transform provider sets the popup size directly, both smaller and larger
            // than the opened size.
            grip.Resize(width - 30, height - 20);
            Assert.Equal((width - 30, height - 20), (popup.Width, popup.Height));
            grip.Resize(width + 10, height);
            Assert.Equal((width + 10, height), (popup.Width, popup.Height));
        }

        [Fact]
        public void GroupThatDoesNotFitCollapsesToAButtonOpeningItInAPopupThatEscapeAndAPickClose()
        {
            Menu("A");
            Gallery("", "", "");
            // 40 pixels is too narrow for the group, so it collapses into a button hosted on the
            // ribbon while the group itself has no host.
            _form.ClientSize = new System.Drawing.Size(40, 300);
            var button = _group.CollapsedElement;
            Assert.Same(_ribbon, button.HostView);
            Assert.Null(_group.XRibbonGroup.HostView);
            button.PerformClick();
            Assert.True(button.DroppedDown);
            // Opening the button moves the group into the popup's host control.
            Assert.Same(button.DropDownControl.HostControl, _group.XRibbonGroup.HostView);
            // ProcessDialogKey returns true for Escape, meaning the key was handled, and the popup
            // closes.
            Assert.True((bool)typeof(DropDownBase).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button.DropDownControl, new object[] { Keys.Escape }));
            Assert.False(button.DroppedDown);
            button.PerformClick();
            var gallery = (RibbonGallery)_group.Items[1];
            // Picking a gallery item inside the collapsed popup selects it and closes the popup as
            // well.
            gallery.Items[1].XRibbonElement.PerformClick();
            Assert.Equal(1, gallery.SelectedIndex);
            Assert.False(button.DroppedDown);
            // Widening the form puts the group back on the ribbon.
            _form.ClientSize = new System.Drawing.Size(700, 300);
            Assert.Same(_ribbon, _group.XRibbonGroup.HostView);
        }

        [Fact]
        public void GalleryItemLegacyVerticalLayoutFalseReadsAsImageBeforeText()
        {
            // The legacy attribute verticalLayout='false' is read as ImageBeforeText, and saving
            // writes the current attribute in its place.
            var item = (RibbonGalleryItem)Read("<galleryItem text='Red' groupName='Warm' verticalLayout='false'/>");
            Assert.Equal(("Red", "Warm", GalleryItemTextImageRelation.ImageBeforeText), (item.Text, item.GroupName, item.GalleryItemTextImageRelation));
            Assert.Contains("galleryItemTextImageRelation=\"ImageBeforeText\"", Xml(item));
        }

        [Fact]
        public void ContainersRefuseItemsOfOtherKinds()
        {
            var menu = new RibbonMenu();
            // Each container throws ArgumentException for an item kind it does not hold.
            Assert.Throws<ArgumentException>(() => menu.Items.Add(new RibbonGalleryItem("x")));
            var entry = new RibbonListItem();
            Assert.Throws<ArgumentException>(() => entry.Items.Add(new RibbonMenu()));
        }

        [Fact]
        public void UnselectableListItemIsNotHitAndSavesSelectableFalse()
        {
            // With selectable='false' the list element is not hit-testable, yet the key tip is
            // still upper-cased and saving keeps the attribute. The display text comes from the
            // child label.
            var entry = (RibbonListItem)Read("<listItem selectable='false' keyTip='x'><labelControl text='A'/></listItem>");
            Assert.False(entry.ListElement.HitTestable);
            Assert.Equal("X", entry.KeyTip);
            Assert.Equal("A", entry.GetCollectionEditorDisplayText());
            Assert.Contains("selectable=\"false\"", Xml(entry));
        }
    }
}
