using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.Win.CoditionalFormatting;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using Rule = C1.Win.RulesManager.Rule;

namespace Example
{
    partial class MainForm
    {
        // Part 019: a grid of products (numbers and text) that formats its cells through the rules of
        // a rules manager beside it; the rules manager lists the rules, adds, edits, reorders,
        // enables and removes them. The buttons above save the rules as XML and load them back, restyle
        // the rules manager through its Styles, and show it anew with German texts (Strings.ResourceManager).
        static Control Part019()
        {
            var table = new DataTable("Products");
            table.Columns.Add("Product", typeof(string));
            table.Columns.Add("Category", typeof(string));
            table.Columns.Add("Price", typeof(double));
            table.Columns.Add("Qty", typeof(int));
            string[] names = { "Apples", "Bananas", "Cherries", "Dates", "Figs", "Grapes", "Kiwis", "Lemons", "Mangos", "Oranges", "Pears", "Plums" };
            for (int i = 0; i < names.Length; i++)
                table.Rows.Add(names[i], i % 3 == 0 ? "Citrus" : i % 3 == 1 ? "Tropical" : "Orchard", 0.5 + (i * 7 % 12) * 0.75, (i * 5 % 11) * 3);

            var grid = new FormattableGrid(table) { Dock = DockStyle.Fill };
            var rules = new C1RulesManager { Dock = DockStyle.Right, Width = 420 };
            rules.Rules.Add(new Rule { Name = "Large orders", Expression = "[CurrentValue] > 20", Style = new ItemStyle { BackColor = Color.LightGreen, FontStyle = FontStyle.Bold } });
            rules.Rules.Add(new Rule { Name = "Tropical", Expression = "[CurrentValue] = \"Tropical\"", Style = new ItemStyle { ForeColor = Color.DarkOrange } });
            rules.Rules[0].AppliesTo.SetRange("[Qty]");
            rules.Rules[1].AppliesTo.SetRange("[Category]");
            rules.Attach(grid);

            var page = new Panel();
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            var serializer = new XmlSerializer(typeof(Rule[]));
            var save = new Button { Text = "Save rules...", AutoSize = true };
            save.Click += (s, e) =>
            {
                using (var dialog = new SaveFileDialog { Filter = "XML files|*.xml", FileName = "rules.xml" })
                    if (dialog.ShowDialog(page) == DialogResult.OK)
                        using (var stream = File.Create(dialog.FileName))
                            serializer.Serialize(stream, rules.Rules.Cast<Rule>().ToArray());
            };
            var load = new Button { Text = "Load rules...", AutoSize = true };
            load.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "XML files|*.xml" })
                    if (dialog.ShowDialog(page) == DialogResult.OK)
                    {
                        Rule[] loaded;
                        using (var stream = File.OpenRead(dialog.FileName))
                            loaded = (Rule[])serializer.Deserialize(stream);
                        rules.Rules.Clear();
                        rules.Rules.AddRange(loaded);
                    }
            };
            var restyle = new CheckBox { Text = "Restyle", AutoSize = true, Appearance = Appearance.Button };
            restyle.CheckedChanged += (s, e) =>
            {
                RulesManagerStyles styles = rules.Styles;
                styles.Copy(styles.ThemeProvider.DefaultTheme);
                if (restyle.Checked)
                {
                    styles.Rules.Default.BackColor = Color.LightYellow;
                    styles.Rules.Hot.BackColor = Color.Orange;
                    styles.Common.LineColor = styles.Rules.Default.BorderColor = Color.DarkOrange;
                }
            };
            var german = new CheckBox { Text = "German texts", AutoSize = true, Appearance = Appearance.Button };
            german.CheckedChanged += (s, e) =>
            {
                C1.Win.RulesManager.Localization.Strings.ResourceManager = german.Checked ? new GermanTexts() : null;
                var fresh = new C1RulesManager { Dock = DockStyle.Right, Width = 420 };
                fresh.Rules.AddRange(rules.Rules.Select(r => (IRule)r.Clone()).ToList());
                rules.Detach(grid);
                rules.Dispose();
                rules = fresh;
                page.Controls.Add(rules);
                page.Controls.SetChildIndex(rules, 1);
                rules.Attach(grid);
                restyle.Checked = false;
            };
            bar.Controls.AddRange(new Control[] { save, load, restyle, german });
            page.Controls.Add(grid);
            page.Controls.Add(rules);
            page.Controls.Add(bar);
            return page;
        }

        // A few German texts of the rules manager, by the keys of its Strings.
        class GermanTexts : ResourceManager
        {
            readonly Dictionary<string, string> _texts = new Dictionary<string, string>
            {
                ["Rules"] = "Regeln der bedingten Formatierung",
                ["AddRule"] = "+ Regel hinzufügen",
                ["AppliesTo"] = "Gilt für Bereich",
                ["FormattingRules"] = "Formatierungsregeln",
                ["FormattingCondition"] = "Formatierungsbedingung",
                ["Cancel"] = "Abbrechen",
                ["Apply"] = "Übernehmen",
                ["Format"] = "Format",
                ["RuleName"] = "Regelname",
                ["SolidColor"] = "Einfarbig",
                ["Gradient"] = "Farbverlauf",
                ["StopIfTrue"] = "Anhalten, wenn wahr",
            };

            public override string GetString(string name, CultureInfo culture) => _texts.TryGetValue(name, out string text) ? text : null;
        }

        // A grid over a table whose cells take the style the rules give them.
        class FormattableGrid : DataGridView, IFormattableView
        {
            readonly DataTable _table;
            readonly Dictionary<Point, IItemStyle> _styles = new Dictionary<Point, IItemStyle>();

            public event EventHandler<ItemFormattingEventArgs> ItemFormatting;
            public event ListChangedEventHandler DataChanged;

            public FormattableGrid(DataTable table)
            {
                _table = table;
                AllowUserToAddRows = false;
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                DataSource = table;
                table.DefaultView.ListChanged += (s, e) => DataChanged?.Invoke(this, e);
            }

            public IEnumerable<string> GetFieldNames() => _table.Columns.Cast<DataColumn>().Select(c => c.ColumnName);

            public int GetItemCount() => _table.DefaultView.Count;

            public object GetValue(int item, string field) => _table.DefaultView[item][field];

            public void UpdateView() => Invalidate();

            protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
            {
                base.OnCellFormatting(e);
                if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= GetItemCount())
                    return;
                var args = new ItemFormattingEventArgs(e.RowIndex, Columns[e.ColumnIndex].DataPropertyName);
                ItemFormatting?.Invoke(this, args);
                IItemStyle style = args.Style;
                _styles[new Point(e.ColumnIndex, e.RowIndex)] = style;
                if (style == null)
                    return;
                if (!style.BackColor.IsEmpty)
                    e.CellStyle.BackColor = style.BackColor;
                if (!style.ForeColor.IsEmpty)
                    e.CellStyle.ForeColor = style.ForeColor;
                if (style.FontStyle != FontStyle.Regular)
                    e.CellStyle.Font = new Font(Font, style.FontStyle);
                if (style.TextAlignment != 0)
                    e.CellStyle.Alignment = (DataGridViewContentAlignment)Enum.Parse(typeof(DataGridViewContentAlignment), style.TextAlignment.ToString());
            }

            // The histogram bar is drawn under the text, the icon and border over the cell.
            protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
            {
                base.OnCellPainting(e);
                if (e.RowIndex < 0 || e.ColumnIndex < 0 || !_styles.TryGetValue(new Point(e.ColumnIndex, e.RowIndex), out IItemStyle style) || style == null)
                    return;
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
                Rectangle r = e.CellBounds;
                Image bar = (style as ItemStyle)?.GetHistogramImage(new Rectangle(0, 0, r.Width, r.Height));
                if (bar != null)
                    using (bar)
                        e.Graphics.DrawImage(bar, r.Location);
                e.PaintContent(e.ClipBounds);
                if (style.Icon != null)
                    e.Graphics.DrawImage(style.Icon, r.X + 2, r.Y + (r.Height - 16) / 2, 16, 16);
                if (!style.BorderColor.IsEmpty)
                    using (var pen = new Pen(style.BorderColor))
                        e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 2, r.Height - 2);
                e.Handled = true;
            }
        }
    }
}
