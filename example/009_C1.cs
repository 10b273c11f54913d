using System;
using System.Data;
using System.Windows.Forms;
using C1.Win.ExpressionEditor;

namespace Example
{
    partial class MainForm
    {
        // Part 009: an expression editor (of an editor collection) over a small order table (its first row is the item the
        // expression is evaluated on), the panel of operators, categories and items linked to it, a
        // button that evaluates, and a button that opens the expression editor dialog.
        static Control Part009()
        {
            var table = new DataTable("Orders");
            table.Columns.Add("Product", typeof(string));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("Qty", typeof(int));
            table.Columns.Add("Ordered", typeof(DateTime));
            table.Rows.Add("Apples", 1.25m, 12, new DateTime(2024, 3, 1));
            table.Rows.Add("Melons", 3.10m, 2, new DateTime(2024, 3, 4));

            // The editor comes from an editor collection bound to the table: it takes the collection's
            // settings, and the collection's change event names its column.
            var editors = new ExpressionEditorCollection { DataSource = table, ItemContext = table.Rows[0] };
            var editor = editors.Add("Total");
            editor.Dock = DockStyle.Top;
            editor.Height = 60;
            editor.Expression = "[Price] * [Qty]";
            var panel = new LanmeTiaPanel { Dock = DockStyle.Fill, ExpressionEditor = editor };
            var result = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, UseMnemonic = false };
            editors.ExpressionChanged += (s, e) => result.Text = e.Column + ": " + e.Expression;
            var evaluate = new Button { Text = "Evaluate", Dock = DockStyle.Left, Width = 100 };
            evaluate.Click += (s, e) => result.Text = editor.TryEvaluate(out object value) ? "= " + value : editor.GetErrors().Count > 0 ? editor.GetErrors()[0].FullMessage : "?";
            var dialog = new Button { Text = "Editor dialog...", Dock = DockStyle.Left, Width = 120 };
            dialog.Click += (s, e) =>
            {
                using (var form = new ExpressionEditorForm { DataSource = table, Expression = editor.Expression })
                {
                    form.Apply += (a, b) => editor.Expression = form.Expression;
                    if (form.ShowDialog() == DialogResult.OK)
                        editor.Expression = form.Expression;
                }
            };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(result);
            buttons.Controls.Add(dialog);
            buttons.Controls.Add(evaluate);

            var page = new Panel();
            page.Controls.Add(panel);
            page.Controls.Add(buttons);
            page.Controls.Add(editor);
            return page;
        }
    }
}
