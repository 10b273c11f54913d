using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.ExpressionEditor.Engine;
using C1.Framework;
using FwElement = C1.Framework.Element;
using C1.Win.ExpressionEditor;
using Xunit;

// Part 009: the controls' jobs, on the classes the controls build behind their licence check
// (the internal constructors ExpressionEditorCollection and the dialog use).
public class ExpressionEditorJobTests
{
    static DataTable Products()
    {
        var table = new DataTable();
        table.Columns.Add("Price", typeof(decimal));
        table.Columns.Add("Qty", typeof(int));
        table.Rows.Add(2.5m, 4);
        return table;
    }

    static IEnumerable<FwElement> Tree(FwElement element)
    {
        if (element == null)
            yield break;
        yield return element;
        for (int i = 0; i < element.Children.Count; i++)
            foreach (var child in Tree(element.Children[i]))
                yield return child;
    }

    static FwElement Root(Control control) => ((XView)control.Controls[0]).Element;

    static RichTextBox TextBox(LanmeTia editor) => (RichTextBox)((ControlHostElement)Root(editor).Children[0]).Control;

    static void Raise(Control control, string handler, EventArgs e) =>
        typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });

    static Form Host(params Control[] controls)
    {
        var form = new Form { Width = 600, Height = 400 };
        foreach (var c in controls)
            form.Controls.Add(c);
        form.Show();
        return form;
    }

    [Fact]
    public void Editor_ExpressionIsColouredEvaluatedOnItsRow_TypedErrorShowsOnTheErrorBar()
    {
        var table = Products();
        var editor = new LanmeTia(false) { Dock = DockStyle.Top, DataSource = table, ItemContext = table.Rows[0] };
        using (Host(editor))
        {
            var box = TextBox(editor);
            editor.Expression = "[Price] * [Qty]";
            Assert.Equal("[Price] * [Qty]", box.Text);
            Assert.Equal(10m, editor.Evaluate());
            box.Select(1, 5);
            Assert.Equal(editor.Theme.SyntaxStyles.Field.ForeColor.ToArgb(), box.SelectionColor.ToArgb());
            editor.Theme.SyntaxStyles.Operator.ForeColor = System.Drawing.Color.Orange;
            box.Select(8, 1);
            Assert.Equal(System.Drawing.Color.Orange.ToArgb(), box.SelectionColor.ToArgb());
            // syntax styles made with the theme as prototype take over its colours
            var copy = new C1.Win.ExpressionEditor.UI.SyntaxStyles(editor.Theme);
            Assert.Equal(System.Drawing.Color.Orange.ToArgb(), copy.Operator.ForeColor.ToArgb());
            Assert.Equal(editor.Theme.SyntaxStyles.Field.ForeColor.ToArgb(), copy.Field.ForeColor.ToArgb());

            box.Text = "[Price] *";
            Assert.False(editor.IsValid);
            Assert.Equal(editor.GetErrors()[0].FullMessage, ((TextElement)Root(editor).Children[1]).Text);
        }
    }

    [Fact]
    public void Editor_DeletingAcrossColoursKeepsTheTextDrawable_AndAnExpressionSetBeforeShowingIsColoured()
    {
        var table = Products();
        var editor = new LanmeTia(false) { Dock = DockStyle.Top, DataSource = table, Expression = "[Price] * [Qty]" };
        using (Host(editor))
        {
            var box = TextBox(editor);
            var field = editor.Theme.SyntaxStyles.Field.ForeColor.ToArgb();
            int Colour() { box.Select(1, 5); return box.SelectionColor.ToArgb(); }
            for (int i = 0; i < 50 && Colour() != field; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.Equal(field, Colour());

            // a key's message, as the keyboard sends it: Delete on " [Qty", then a letter typed over all
            var wndProc = typeof(RichTextBox).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            void Send(int msg, int key) => wndProc.Invoke(box, new object[] { Message.Create(box.Handle, msg, (IntPtr)key, IntPtr.Zero) });
            using (var bitmap = new System.Drawing.Bitmap(300, 40))
            {
                box.Select(9, 5);
                Send(0x100, (int)Keys.Delete);
                Assert.Equal("[Price] *]", box.Text);
                box.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 300, 40));
                Assert.Equal(field, Colour());

                box.SelectAll();
                Send(0x102, 'x');
                Assert.Equal("x", box.Text);
                box.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 300, 40));
            }
        }
    }

    [Fact]
    public void Completion_TypingOpensTheListAndEnterPutsTheChosenFunctionIn()
    {
        var editor = new LanmeTia(false) { Dock = DockStyle.Top };
        using (Host(editor))
        {
            var box = TextBox(editor);
            box.Focus();
            Raise(box, "OnKeyPress", new KeyPressEventArgs('A'));
            box.Text = "A";
            box.SelectionStart = 1;
            Raise(box, "OnKeyPress", new KeyPressEventArgs('b'));
            box.Text = "Ab";
            box.SelectionStart = 2;
            var enter = new KeyEventArgs(Keys.Return);
            Raise(box, "OnKeyDown", enter);
            Assert.True(enter.SuppressKeyPress);
            Assert.Equal("Abs()", editor.Expression);
        }
    }

    [Fact]
    public void Panel_OperatorButtonAndCategoryItemGoIntoTheLinkedEditor_DescriptionShowsTheItem()
    {
        var editor = new LanmeTia(false) { Dock = DockStyle.Top };
        var panel = new LanmeTiaPanel(false) { Dock = DockStyle.Fill, ExpressionEditor = editor };
        using (Host(panel, editor))
        {
            // a mouse click through the view inserts the operator once
            var view = (XView)panel.Controls[0];
            void Click(FwElement element)
            {
                var r = view.GetBounds(element);
                var at = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
                Raise(view, "OnMouseDown", at);
                Raise(view, "OnMouseUp", at);
            }
            Click(Tree(Root(panel)).OfType<OperatorButton>().First(b => b.Key == "Plus"));
            Assert.Equal(" + ", editor.Expression);

            var categories = Tree(Root(panel)).OfType<CategoryListPanel>().Single();
            var math = categories.ItemPanels.SelectMany(c => c.ItemList).First(i => i.ItemType == ItemType.MathFuncs);
            categories.SelectItem(math);
            var items = Tree(Root(panel)).OfType<ItemList>().Single();
            Assert.All(items.Items, i => Assert.Equal(ItemType.MathFuncs, i.ItemType));
            // every category lists its own items, and the item manager gives each list under its own name
            foreach (var category in categories.ItemPanels.SelectMany(c => c.ItemList).Where(i => i.ItemType != ItemType.Field))
            {
                categories.SelectItem(category);
                Assert.NotEmpty(items.Items);
                Assert.All(items.Items, i => Assert.NotEqual(0, (int)(i.ItemType & category.ItemType)));
            }
            var help = Tree(Root(panel)).OfType<OperandsPanel>().Single().Help;
            Assert.NotEmpty(help.OperatorItems);
            Assert.All(help.OperatorItems, i => Assert.Equal(ItemType.Operator, i.ItemType));
            categories.SelectItem(math);
            var abs = Tree(Root(panel)).OfType<ItemButton>().First(b => b.Item.Name == "Abs");
            Click(abs);
            Assert.True(abs.IsPressed);     // the clicked item stays selected
            Assert.Contains("Abs", Tree(Root(panel)).OfType<DescriptionPanel>().Single().Html);
            abs.OnDoubleClick(EventArgs.Empty);
            Assert.Contains("Abs()", editor.Expression);

            // dragging the splitter onto the left edge leaves the category pane at no width and the rest to the items
            var operands = Tree(Root(panel)).OfType<OperandsPanel>().Single();
            var splitter = Tree(operands).OfType<SplitterElement>().Single();
            int both = operands.Panes[0].Width + operands.Panes[1].Width;
            splitter.SetDirty();    // measured before the panel had its height; takes it now
            var r = view.GetBounds(splitter);
            int x = r.X + r.Width / 2, y = r.Y + r.Height / 2;
            Raise(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Raise(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x - 1, y, 0));
            Raise(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 1, y, 0));
            Raise(view, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, y, 0));
            view.GetBounds(operands);
            Assert.Equal(0, operands.Panes[1].Width);
            Assert.Equal(both, operands.Panes[0].Width);
        }
    }

    [Fact]
    public void Dialog_OkReturnsTheEditedExpression()
    {
        using (var form = new ExpressionEditorForm(false) { DataSource = Products(), Expression = "[Qty]" })
        {
            form.Show();
            TextBox(form.ExpressionEditor).Text = "[Qty] + 1";
            form.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single(b => b.Name == "button1").PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal("[Qty] + 1", form.Expression);
        }
    }

    [Fact]
    public void Collection_KeepsAnEditorPerColumn_EvaluatesIt_AndExtendsTheGridByTypeName()
    {
        var table = Products();
        var collection = new ExpressionEditorCollection { DataSource = table, ItemContext = table.Rows[0] };
        string changed = null;
        collection.ExpressionChanged += (s, e) => changed = e.Column + ": " + e.Expression;
        collection.Add("Total");
        collection.Update("Total", "[Price] * [Qty]");
        Assert.Equal("Total: [Price] * [Qty]", changed);
        Assert.Equal(10m, collection.Evaluate("Total"));
        collection.Add("Tax");
        Assert.Throws<ArgumentException>(() => collection.Rename("Tax", "Total"));
        Assert.True(collection.Contains("Tax"));

        var grid = new C1.Win.FlexGrid.C1FlexGrid();
        Assert.True(((IExtenderProvider)collection).CanExtend(grid));
        Assert.False(((IExtenderProvider)collection).CanExtend(new Button()));
        collection.SetExpressionEditorCollection(grid, collection);
        Assert.Same(collection, collection.GetExpressionEditorCollection(grid));
        Assert.Same(collection, grid.ExpressionEditorCollection);
    }
}

// Part 009: the expression engine as the editor joins it (EditorModel = ExpressionEngine + ExpressionLexer).
public class ExpressionEngineTests
{
    static DataTable Products()
    {
        var table = new DataTable();
        table.Columns.Add("Price", typeof(decimal));
        table.Columns.Add("Qty", typeof(int));
        table.Columns.Add("Name", typeof(string));
        table.Rows.Add(2.5m, 4, "Apple");
        table.Rows.Add(10m, 1, "Melon");
        return table;
    }

    static object Eval(string expression, object dataSource = null, object item = null)
    {
        var model = new EditorModel { DataSource = dataSource, ItemContext = item, Expression = expression };
        return model.Evaluate();
    }

    [Fact]
    public void Precedence_MultiplicativeOverAdditiveOverComparisonOverLogic_UnaryBindsTightest()
    {
        Assert.Equal(7.0, Eval("1 + 2 * 3"));
        Assert.Equal(9.0, Eval("(1 + 2) * 3"));
        Assert.Equal(-5.0, Eval("-2 * 3 + 1"));
        Assert.Equal(true, Eval("1 + 2 * 3 = 7 And 10 Mod 4 = 2 Or 1 > 2"));
        Assert.Equal("33", Eval("1 + 2 & 3"));
        Assert.Equal(10.0, Eval("=2*5"));
    }

    [Fact]
    public void Types_IntegersStayIntegers_DecimalWinsOverIntegers_DivisionNeverTruncates()
    {
        var table = Products();
        Assert.Equal(10m, Eval("[Price] * [Qty]", table, table.Rows[0]));
        Assert.Equal(8, Eval("[Qty] + [Qty]", table, table.Rows[0]));
        Assert.Equal(0.25, Eval("CInt(1) / CInt(4)"));
        Assert.Equal(2.5, Eval("5 / 2"));
        Assert.Equal("x1", Eval("\"x\" + 1"));
        Assert.Equal(TimeSpan.FromDays(9), Eval("#2024-01-10# - #2024-01-01#"));
        Assert.Equal(new DateTime(2024, 1, 3), Eval("AddDays(#2024-01-01#, 2)"));
    }

    [Fact]
    public void Nothing_PropagatesThroughArithmetic_AndEqualsOnlyNothing()
    {
        Assert.Null(Eval("Nothing + 1"));
        Assert.Equal(true, Eval("Nothing = Nothing"));
        Assert.Equal(false, Eval("Nothing > 1"));
        Assert.Equal(true, Eval("IsNull(Nothing)"));
        Assert.Equal("a", Eval("\"a\" & Nothing"));
    }

    [Fact]
    public void Functions_TextCountsFromOne_RoundsHalfAway_AggregatesSkipNothing()
    {
        Assert.Equal("ell", Eval("Mid(\"Hello\", 2, 3)"));
        Assert.Equal(3, Eval("InStr(\"Hello\", \"l\")"));
        Assert.Equal(0, Eval("InStr(\"Hello\", \"z\")"));
        Assert.Equal("  ab", Eval("RSet(\"ab\", 4)"));
        Assert.Equal(3.0, Eval("Round(2.5, 0)"));
        Assert.Equal(3.0, Eval("Sum(1, Nothing, 2)"));
        Assert.Equal(2, Eval("Count(1, Nothing, 2)"));
        Assert.Equal(1.5, Eval("Average(1, 2)"));
        Assert.Equal("b", Eval("Max(\"a\", \"b\")"));
        Assert.Equal("y", Eval("Iif(Len(\"abc\") = 3, \"y\", \"n\")"));
        Assert.Equal(42, Eval("CType(\"42\", \"Integer\")"));
        Assert.Equal(9L, Eval("DateDiffDay(#2024-01-01 23:00#, #2024-01-10 01:00#)"));
    }

    [Theory]
    [InlineData("1 +", ErrorType.ExpressionExpected, 3, 1)]
    [InlineData("(1 + 2", ErrorType.UnbalancedParenthesis, 0, 1)]
    [InlineData("Abs()", ErrorType.TooFewParameters, 3, 2)]
    [InlineData("Abs(1, 2)", ErrorType.TooManyParameters, 3, 6)]
    [InlineData("1 + Foo", ErrorType.UnexpectedIdentifier, 4, 3)]
    [InlineData("\"abc", ErrorType.CanNotFindFinalQuote, 0, 1)]
    [InlineData("1 + \"", ErrorType.CanNotFindFinalQuote, 4, 1)]
    [InlineData("1e", ErrorType.SyntaxError, 0, 2)]
    [InlineData("[Price", ErrorType.CanNotFindFinalSquareBracket, 0, 1)]
    [InlineData("1 + #2024-01", ErrorType.CanNotFindFinalDateDelimiter, 4, 8)]
    [InlineData("#no date#", ErrorType.IncorrectDateFormat, 0, 8)]
    [InlineData("1 2", ErrorType.SyntaxError, 2, 1)]
    [InlineData("1 ? 2", ErrorType.IdentifierExpected, 2, 1)]
    public void ParseErrors_NameTypeAndSpan(string expression, ErrorType type, int position, int length)
    {
        var model = new EditorModel { Expression = expression };
        Assert.False(model.IsValid);
        var error = (ScriptErrorInfo)model.GetErrors()[0];
        Assert.Equal(type, error.Type);
        Assert.Equal((position, length), (error.Position, error.Length));
        Assert.False(string.IsNullOrEmpty(error.Message));
        var thrown = Assert.Throws<Exception>(() => model.Evaluate());
        Assert.Equal(error.Message, thrown.Message);
        Assert.False(model.TryEvaluate(out object result));
        Assert.Null(result);
    }

    [Fact]
    public void EvaluationErrors_ComparisonOfStrangersAndMissingMember_MakeExpressionInvalid()
    {
        var model = new EditorModel { Expression = "1 = \"x\"" };
        Assert.True(model.IsValid);
        Assert.Throws<Exception>(() => model.Evaluate());
        Assert.Equal(ErrorType.ComparisonError, ((ScriptErrorInfo)model.GetErrors()[0]).Type);

        model = new EditorModel { ItemContext = Products().Rows[0], Expression = "[Missing] + 1" };
        Assert.False(model.TryEvaluate(out _));
        Assert.Equal(ErrorType.FieldOrVariableDidNotFound, ((ScriptErrorInfo)model.GetErrors()[0]).Type);
    }

    [Fact]
    public void Fields_ReadFromItemContext_ElseFromDataSourcesCurrentItem_ElseUnknown()
    {
        var table = Products();
        Assert.Equal("Melon", Eval("[Name]", table, table.Rows[1]));
        Assert.Equal("Apple", Eval("Name", table));
        Assert.Equal(6.0, Eval("Length + 1", null, "hello"));
        var model = new EditorModel { Expression = "[Price]" };
        Assert.False(model.IsValid);
        model.DataSource = table;
        Assert.True(model.IsValid);
        model.DataSource = new DataTable();
        Assert.False(model.IsValid);
    }

    [Fact]
    public void Aliases_NameAField_DuplicatesAndFieldNamesAreRefused()
    {
        var table = Products();
        var model = new EditorModel { DataSource = table, ItemContext = table.Rows[0] };
        model.AddAlias("Qty", "Quantity");
        model.Expression = "[Quantity] * 2";
        Assert.Equal(8.0, model.Evaluate());
        Assert.Contains(model.GetExpressionItems(), i => i.Name == "Quantity" && i.ItemType == ItemType.Field);
        Assert.Throws<Exception>(() => model.AddAlias("Price", "Quantity"));
        Assert.Throws<Exception>(() => model.AddAlias("Name", "Qty"));
    }

    [Fact]
    public void CustomFunction_IsListedAndEvaluated_WithItsArgumentCount()
    {
        var model = new EditorModel();
        model.AddFunction(new ExpressionItem("Twice", "Twice()", "Doubles a number.", ItemType.MathFuncs), args => Convert.ToDouble(args[0]) * 2, 1, 1);
        Assert.Contains(model.GetExpressionItems(), i => i.Name == "Twice");
        model.Expression = "twice(21)";
        Assert.Equal(42.0, model.Evaluate());
        model.Expression = "Twice(1, 2)";
        Assert.Equal(ErrorType.TooManyParameters, ((ScriptErrorInfo)model.GetErrors()[0]).Type);
    }

    [Fact]
    public void ParseCache_ReturningToAValidExpressionClearsTheErrorsOfTheLastOne()
    {
        var model = new EditorModel { Expression = "1 + 1" };
        model.Expression = "1 +";
        Assert.False(model.IsValid);
        model.Expression = "1 + 1";
        Assert.True(model.IsValid);
        Assert.Empty(model.GetErrors());
    }

    [Fact]
    public void Lexer_OffersEveryBuiltInTheEngineEvaluates()
    {
        var model = new EditorModel();
        foreach (var item in model.GetExpressionItems().Where(i => (i.ItemType & (ItemType)1008) != 0))
        {
            model.Expression = item.Name + "(" + string.Join(", ", Enumerable.Repeat("1", item.Arguments.Count)) + ")";
            Assert.True(model.IsValid, item.Syntax);
            Assert.False(string.IsNullOrEmpty(item.Description), item.Syntax);
        }
    }
}
