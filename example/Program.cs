using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Example
{
    // The main window: one tab per joined part. Each part's file adds a static method named
    // PartNNN to this class that creates the part's controls; the tab creates them when selected.
    partial class MainForm : Form
    {
        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };

        MainForm(string start)
        {
            Text = "Controls";
            Width = 1100;
            Height = 750;
            Controls.Add(tabs);
            var parts = typeof(MainForm).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(m => m.Name.StartsWith("Part") && m.ReturnType == typeof(Control))
                .OrderBy(m => m.Name);
            foreach (var part in parts)
                tabs.TabPages.Add(new TabPage(part.Name.Substring(4)) { Tag = part });
            tabs.Selected += (s, e) => Open(e.TabPage);
            tabs.MouseClick += (s, e) => Open(tabs.SelectedTab);
            var first = tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Text == start);
            if (first != null)
                tabs.SelectedTab = first;
            Load += (s, e) => Open(tabs.SelectedTab);
        }

        // Creates the tab's part, unless it already stands there. A refusal (a licence check, say)
        // shows its message in the tab; selecting the tab again creates the part anew.
        static void Open(TabPage page)
        {
            if (page == null || (page.Controls.Count > 0 && !(page.Controls[0].Tag is Exception)))
                return;
            foreach (Control old in page.Controls.Cast<Control>().ToArray())
                old.Dispose();
            Control content;
            try
            {
                content = (Control)((MethodInfo)page.Tag).Invoke(null, null);
            }
            catch (TargetInvocationException ex)
            {
                content = new Label { Text = ex.InnerException.Message, Tag = ex.InnerException, AutoSize = false };
            }
            content.Dock = DockStyle.Fill;
            page.Controls.Add(content);
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.FirstOrDefault()));
        }
    }
}
