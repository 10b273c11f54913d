using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Win.Ribbon;

namespace Example
{
    partial class MainForm
    {
        // Part 018: an MDI window with a ribbon (one tab, one group: a menu with a sub-menu, a grip
        // and a row limit, a gallery of colour swatches with row up/down repeat buttons and a drop-down
        // with filter box and resize grip, a label) and an application menu of recent files with key
        // tips; the maximized document's minimize/restore/close buttons sit right of the tab. Alt
        // shows the key tips. The line at the bottom names the last item clicked; the buttons above it
        // save the group's items as XML and load them back (the swatch images are not in the XML).
        static Control Part018()
        {
            var window = new Form { TopLevel = false, IsMdiContainer = true, FormBorderStyle = FormBorderStyle.None };
            var status = new Label { Dock = DockStyle.Bottom, Height = 22, Text = "Ready" };
            var ribbon = new C1Ribbon();
            System.Action<string> show = text => status.Text = text;

            var group = new RibbonGroup("Clipboard") { HasLauncherButton = true };
            var menu = new RibbonMenu { Text = "&Paste", KeyTip = "V", MaxDropDownItems = 5, GripHandleVisible = true };
            foreach (var text in new[] { "&Keep Source", "&Merge Formatting", "Keep &Text Only", "&Picture", "&Link", "&Default" })
            {
                var item = new RibbonButton(text);
                item.Click += (s, e) => show("Clicked " + ((RibbonButton)s).Text.Replace("&", ""));
                menu.Items.Add(item);
            }
            var more = new RibbonMenu { Text = "Paste &Special" };
            foreach (var text in new[] { "Unformatted", "HTML" })
            {
                var item = new RibbonButton(text);
                item.Click += (s, e) => show("Clicked " + ((RibbonButton)s).Text);
                more.Items.Add(item);
            }
            menu.Items.Add(more);
            group.Items.Add(menu);

            var gallery = new RibbonGallery();
            string[] names = { "Red", "Orange", "Gold", "Green", "Teal", "Blue", "Navy", "Purple", "Gray", "Black" };
            Color[] colors = { Color.Red, Color.Orange, Color.Gold, Color.Green, Color.Teal, Color.RoyalBlue, Color.Navy, Color.Purple, Color.Gray, Color.Black };
            for (int i = 0; i < names.Length; i++)
            {
                var swatch = new Bitmap(24, 16);
                using (var g = Graphics.FromImage(swatch)) g.Clear(colors[i]);
                var item = new RibbonGalleryItem(names[i], swatch) { GroupName = i < 5 ? "Warm" : "Cool" };
                item.Click += (s, e) => show("Picked " + ((RibbonGalleryItem)s).Text + " (index " + gallery.SelectedIndex + ")");
                gallery.Items.Add(item);
            }
            gallery.MenuItems.Add(new RibbonButton("More Colors..."));
            group.Items.Add(gallery);
            group.Items.Add(new RibbonLabel("Pick a colour"));

            var tab = new RibbonTab("Home") { KeyTip = "H" };
            tab.Groups.Add(group);
            ribbon.Tabs.Add(tab);

            ribbon.ApplicationMenu.Text = "File";
            ribbon.ApplicationMenu.KeyTip = "F";
            string[] files = { "Report.docx", "Budget.xlsx", "Notes.txt" };
            for (int i = 0; i < files.Length; i++)
            {
                var entry = new RibbonListItem(new RibbonLabel(files[i])) { KeyTip = (i + 1).ToString() };
                entry.Click += (s, e) => show("Opened " + ((RibbonLabel)((RibbonListItem)s).Items[0]).Text);
                ribbon.ApplicationMenu.Items.Add(entry);
            }

            var xml = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
            var save = new Button { Text = "Save XML...", AutoSize = true };
            save.Click += (s, e) =>
            {
                using (var dialog = new SaveFileDialog { Filter = "XML files|*.xml", FileName = "ribbon.xml" })
                    if (dialog.ShowDialog() == DialogResult.OK)
                        using (var writer = XmlWriter.Create(dialog.FileName, new XmlWriterSettings { Indent = true }))
                        {
                            writer.WriteStartElement("items");
                            foreach (RibbonItem item in group.Items)
                                item.Save(writer);
                            writer.WriteEndElement();
                        }
            };
            var load = new Button { Text = "Load XML...", AutoSize = true };
            load.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "XML files|*.xml" })
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // the whole file is read into a group of its own first: a file that can't be read leaves the items as they are
                        var read = new RibbonGroup();
                        try
                        {
                            var doc = new XmlDocument();
                            doc.Load(dialog.FileName);
                            var reader = new ItemReader(show);
                            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                                if (node.NodeType == XmlNodeType.Element)
                                {
                                    RibbonItem item = RibbonItem.Create(node, reader);
                                    read.Items.Add(item);
                                    item.Load(node, reader);
                                }
                        }
                        catch (System.Exception ex)
                        {
                            read.Items.ClearAndDisposeItems();
                            show("Not loaded: " + ex.Message);
                            return;
                        }
                        group.Items.ClearAndDisposeItems();
                        while (read.Items.Count > 0)
                        {
                            RibbonItem item = read.Items[0];
                            read.Items.RemoveAt(0);
                            group.Items.Add(item);
                        }
                        show("Loaded " + group.Items.Count + " items");
                    }
            };
            xml.Controls.Add(save);
            xml.Controls.Add(load);

            window.Controls.Add(xml);
            window.Controls.Add(status);
            window.Controls.Add(ribbon);
            window.Visible = true;
            var document = new Form { Text = "Document 1", MdiParent = window };
            document.Controls.Add(new TextBox { Multiline = true, Dock = DockStyle.Fill, Text = "Document 1" });
            document.FormClosed += (s, e) => show("Document closed");
            document.Show();
            document.WindowState = FormWindowState.Maximized;
            return window;
        }

        // Hooks the items read from XML to the status line, as the tab's own items are.
        class ItemReader : ISupportDeserialization
        {
            readonly System.Action<string> _show;

            public ItemReader(System.Action<string> show) => _show = show;

            public void RaiseItemDeserialized(ItemDeserializedEventArgs e)
            {
                if (e.Item is RibbonButton button)
                    button.Click += (s, a) => _show("Clicked " + button.Text.Replace("&", ""));
                else if (e.Item is RibbonGalleryItem item)
                    item.Click += (s, a) => _show("Picked " + item.Text);
            }
        }
    }
}
