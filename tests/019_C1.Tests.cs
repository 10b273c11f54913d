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
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using Xunit;
using Rule = C1.Win.RulesManager.Rule;

// Part 019: the rules manager's jobs on the classes C1RulesManager builds behind the licence check of
// the expression editor it hosts: the rule engine (FormattingRuleManager) attached to a view, the rule
// list, the toolbar and gradient editor, the styles and strings, and the XML of the model.
public class RulesManagerTests
{
    // A view of a table's rows, as the start's grid is: each cell asks the rules for its style.
    sealed class TableView : IFormattableView
    {
        public readonly DataTable Table = new DataTable();
        public event EventHandler<ItemFormattingEventArgs> ItemFormatting;
        public event ListChangedEventHandler DataChanged;

        public TableView(params int[] quantities)
        {
            Table.Columns.Add("Product", typeof(string));
            Table.Columns.Add("Qty", typeof(int));
            foreach (int q in quantities)
                Table.Rows.Add("P" + q, q);
            Table.DefaultView.ListChanged += (s, e) => DataChanged?.Invoke(this, e);
        }

        public IEnumerable<string> GetFieldNames() => Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
        public int GetItemCount() => Table.DefaultView.Count;
        public object GetValue(int item, string field) => Table.DefaultView[item][field];
        public void UpdateView() { }

        public IItemStyle Format(int item, string field, IItemStyle own = null)
        {
            var e = new ItemFormattingEventArgs(item, field) { Style = own };
            ItemFormatting?.Invoke(this, e);
            return e.Style;
        }
    }

    // A view's own plain style, which it hands to the rules with each item.
    sealed class ViewStyle : IItemStyle
    {
        public FontStyle FontStyle { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Image Icon { get; set; }
    }

    static Rule NewRule(string expression, string range, ItemStyle style, bool stopIfTrue = false)
    {
        var rule = new Rule { Expression = expression, Style = style, StopIfTrue = stopIfTrue };
        Assert.True(rule.AppliesTo.SetRange(range));
        return rule;
    }

    static FormattingRuleManager Engine(TableView view, params IRule[] rules)
    {
        var engine = new FormattingRuleManager();
        engine.Rules.AddRange(rules);
        engine.Attach(view);
        return engine;
    }

    static GradientPoint Point(GradientPointType type, Color color, float value = 0) => new GradientPoint(type) { Value = value, Color = color };

    // ---------------------------------------------------------------- job 1: rules apply

    [Fact]
    public void RulesApply_OnlyCellsOfTheRangeWhoseValueMatchesTakeTheStyle()
    {
        var view = new TableView(5, 25);
        Engine(view, NewRule("[CurrentValue] > 20", "[Qty]", new ItemStyle { BackColor = Color.Red, FontStyle = FontStyle.Bold }));

        IItemStyle matched = view.Format(1, "Qty");
        Assert.Equal(Color.Red.ToArgb(), matched.BackColor.ToArgb());
        Assert.Equal(FontStyle.Bold, matched.FontStyle);
        Assert.Null(view.Format(0, "Qty"));
        Assert.Null(view.Format(1, "Product"));

        // A view's own style keeps its back colour where no rule matches, and takes the rule's where one does.
        var own = new ViewStyle { BackColor = Color.Linen, ForeColor = Color.Gray };
        Assert.Equal(Color.Linen.ToArgb(), view.Format(0, "Qty", own).BackColor.ToArgb());
        Assert.Equal(Color.Red.ToArgb(), view.Format(1, "Qty", own).BackColor.ToArgb());
        Assert.Equal(Color.Gray.ToArgb(), view.Format(1, "Qty", own).ForeColor.ToArgb());

        // A copy of a rule is measured on its new range once that is changed.
        var copyView = new TableView(10, 20, 30);
        var copy = (Rule)NewRule("=true", "[Qty]", new ItemStyle
        {
            Gradient = new GradientSettings { BackgroundPoints = new[] { Point(GradientPointType.MinValue, Color.White), Point(GradientPointType.MaxValue, Color.Blue) } }
        }).Clone();
        Engine(copyView, copy);
        copy.AppliesTo.SetRange("0:1:[Qty]");
        Assert.Equal(Color.Blue.ToArgb(), copyView.Format(1, "Qty").BackColor.ToArgb());
    }

    [Fact]
    public void Merge_AnEarlierRuleWinsEachColourAndFontStylesAddUp_StopIfTrueEndsThePass()
    {
        var view = new TableView(30);
        var first = NewRule("[Qty] > 10", "", new ItemStyle { BackColor = Color.Red, FontStyle = FontStyle.Bold });
        var second = NewRule("[Qty] > 20", "", new ItemStyle { BackColor = Color.Blue, ForeColor = Color.Green, FontStyle = FontStyle.Italic });
        var engine = Engine(view, first, second);

        IItemStyle merged = view.Format(0, "Qty");
        Assert.Equal(Color.Red.ToArgb(), merged.BackColor.ToArgb());
        Assert.Equal(Color.Green.ToArgb(), merged.ForeColor.ToArgb());
        Assert.Equal(FontStyle.Bold | FontStyle.Italic, merged.FontStyle);

        first.StopIfTrue = true;
        Assert.True(view.Format(0, "Qty").ForeColor.IsEmpty);

        engine.Rules.IncreasePriority(second);
        Assert.Equal(Color.Blue.ToArgb(), view.Format(0, "Qty").BackColor.ToArgb());
    }

    [Fact]
    public void Merge_AGradientOfALaterRuleIsCopiedAndPlacedOnItsRange()
    {
        var view = new TableView(10, 20, 30);
        var solid = NewRule("=true", "[Qty]", new ItemStyle { ForeColor = Color.Navy });
        var gradient = NewRule("=true", "[Qty]", new ItemStyle
        {
            Gradient = new GradientSettings
            {
                BackgroundPoints = new[] { Point(GradientPointType.MinValue, Color.White), Point(GradientPointType.NotSelected, Color.Empty), Point(GradientPointType.MaxValue, Color.Red) }
            }
        });
        Engine(view, solid, gradient);

        IItemStyle top = view.Format(2, "Qty");
        Assert.Equal(Color.Navy.ToArgb(), top.ForeColor.ToArgb());
        Assert.Equal(Color.Red.ToArgb(), top.BackColor.ToArgb());
        Assert.NotEqual(Color.Red.ToArgb(), view.Format(1, "Qty").BackColor.ToArgb());

        // A style's own back colour and icon stay over the ones its gradient would give.
        var icon = new Bitmap(2, 2);
        var own = new TableView(10, 20, 30);
        Engine(own, NewRule("=true", "[Qty]", new ItemStyle
        {
            BackColor = Color.Gold,
            Icon = icon,
            Gradient = new GradientSettings { IconList = IconListKey.Flag, BackgroundPoints = new[] { Point(GradientPointType.MinValue, Color.White), Point(GradientPointType.MaxValue, Color.Red) } }
        }));
        Assert.Equal(Color.Gold.ToArgb(), own.Format(2, "Qty").BackColor.ToArgb());
        Assert.Same(icon, own.Format(2, "Qty").Icon);
    }

    [Fact]
    public void Gradient_APointWithoutAColourIsLeftOutOfTheBlend_AndIsLoadedWithoutOne()
    {
        var view = new TableView(10, 20, 30);
        var tan = Color.FromArgb(200, 100, 50);
        var points = new[] { Point(GradientPointType.MinValue, tan), Point(GradientPointType.NotSelected, Color.Empty), Point(GradientPointType.MaxValue, Color.Empty) };
        var rule = NewRule("=true", "[Qty]", new ItemStyle { Gradient = new GradientSettings { BackgroundPoints = points } });
        Engine(view, rule);
        Assert.Equal(tan.ToArgb(), view.Format(1, "Qty").BackColor.ToArgb());
        Assert.Equal(tan.ToArgb(), view.Format(2, "Qty").BackColor.ToArgb());

        Assert.True(RoundTrip(rule).Style.Gradient.BackgroundPoints[1].Color.IsEmpty);
    }

    [Fact]
    public void Rules_DisabledAndIncompleteRulesAreSkipped_DataChangesRemeasureTheRange()
    {
        var view = new TableView(10, 20);
        var disabled = NewRule("=true", "", new ItemStyle { BackColor = Color.Red });
        disabled.Enabled = false;
        var noStyle = NewRule("=true", "", null);
        var gradient = NewRule("=true", "[Qty]", new ItemStyle
        {
            Gradient = new GradientSettings { BackgroundPoints = new[] { Point(GradientPointType.MinValue, Color.White), Point(GradientPointType.MaxValue, Color.Blue) } }
        });
        Engine(view, disabled, noStyle, gradient);
        Assert.Equal(Color.Blue.ToArgb(), view.Format(1, "Qty").BackColor.ToArgb());

        view.Table.Rows.Add("P40", 40);
        Assert.NotEqual(Color.Blue.ToArgb(), view.Format(1, "Qty").BackColor.ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), view.Format(2, "Qty").BackColor.ToArgb());
    }

    [Fact]
    public void Attach_AnyViewCanAttachButOnlyAnAttachedOneIsAttached()
    {
        var view = new TableView(1);
        var engine = new FormattingRuleManager();
        Assert.True(engine.CanAttach(view));
        Assert.False(engine.IsAttached(view));
        engine.Attach(view);
        Assert.True(engine.IsAttached(view));
        Assert.Contains("Qty", engine.FieldNames);
        engine.Detach(view);
        Assert.False(engine.IsAttached(view));
    }

    [Theory]
    [InlineData("[Qty]", 3, "Qty", true)]
    [InlineData("[Qty]", 3, "Product", false)]
    [InlineData("1:2", 2, "Product", true)]
    [InlineData("1:2", 3, "Qty", false)]
    [InlineData("0:1:[Qty]", 1, "Qty", true)]
    [InlineData("0:1:[Qty]", 1, "Product", false)]
    public void Ranges_TheTextOfARangeSaysWhichCellsItCovers(string text, int item, string field, bool inRange)
    {
        var ranges = new C1.Win.RulesManager.Model.ItemRangeCollection();
        Assert.True(ranges.SetRange(text));
        Assert.Equal(inRange, ranges.Any(r => r.IsInRange(item, field)));
        Assert.Equal(text, ranges.ToString());
    }

    [Fact]
    public void Ranges_TextThatNamesNoFieldIsRefusedAndKeepsTheRanges()
    {
        var ranges = new C1.Win.RulesManager.Model.ItemRangeCollection();
        ranges.SetRange("[Qty]");
        Assert.False(ranges.SetRange("Qty"));
        Assert.Equal("[Qty]", ranges.ToString());
    }

    [Theory]
    [InlineData("GreaterThan2", "5", "", "[CurrentValue]>5")]
    [InlineData("Between", "1", "9", "Iif([CurrentValue]>=1,[CurrentValue]<=9,false)")]
    [InlineData("NotBetween", "1", "9", "Iif([CurrentValue]>=1,[CurrentValue]>9,true)")]
    [InlineData("IsNull", "", "", "IsNull([CurrentValue])")]
    public void Conditions_AConditionIsWrittenAsAnExpressionAndReadBack(string condition, string value, string value2, string expression)
    {
        var type = (ConditionType)Enum.Parse(typeof(ConditionType), condition);
        var formatter = new FilterFormatter { ColumnName = "CurrentValue" };
        Assert.Equal(expression, formatter.ToExpression(type, value, value2));
        formatter.Parse(expression, out ConditionType parsed, out string v1, out string _);
        Assert.Equal(type, parsed);
        if (type != ConditionType.Between)
            Assert.Equal(value, v1);
    }

    [Fact]
    public void Conditions_WrittenConditionsMatchTheirCells()
    {
        var view = new TableView(0, 4, 12);
        var formatter = new FilterFormatter { ColumnName = "CurrentValue" };
        Engine(view, NewRule(formatter.ToExpression(ConditionType.Between, "1", "9"), "[Qty]", new ItemStyle { BackColor = Color.Red }),
            NewRule(formatter.ToExpression(ConditionType.StartsWith, "\"P1\"", null), "[Product]", new ItemStyle { BackColor = Color.Blue }));
        Assert.Null(view.Format(0, "Qty"));
        Assert.NotNull(view.Format(1, "Qty"));
        Assert.Null(view.Format(2, "Qty"));
        Assert.NotNull(view.Format(2, "Product"));
        Assert.Null(view.Format(1, "Product"));

        var outside = new TableView(0, 4, 12);
        Engine(outside, NewRule(formatter.ToExpression(ConditionType.NotBetween, "1", "9"), "[Qty]", new ItemStyle { BackColor = Color.Red }));
        Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(i => outside.Format(i, "Qty") != null));
    }

    // ---------------------------------------------------------------- job 2: the rules UI

    static List<RuleItem> Rows(RulesPanel panel) => panel.GetRuleElements().Cast<RuleItem>().ToList();

    static RuleActionBar Actions(RuleItem row) => (RuleActionBar)row.Children.ToArray().Single(c => c is RuleActionBar);

    static void Click(IRuleEditorSurface button) => ((StyledButton)button).OnClick(EventArgs.Empty);

    [Fact]
    public void RuleList_ShowsTheRules_ItsButtonsReorderEnableAndRemoveThem()
    {
        var engine = new FormattingRuleManager();
        var a = new Rule { Name = "A", Expression = "=true", Style = new ItemStyle() };
        var b = new Rule { Name = "B", Expression = "=true", Style = new ItemStyle() };
        engine.Rules.AddRange(new[] { a, b });
        var panel = new RulesPanel(engine);

        Click(Actions(Rows(panel)[1]).MoveUpButton);
        panel.Rebuild();
        Assert.Equal(new IRule[] { b, a }, engine.Rules.ToArray());
        Assert.Equal(b, Rows(panel)[0].Rule);

        var toggle = (CheckBoxToggle)Rows(panel)[1].Children[0];
        toggle.OnClick(EventArgs.Empty);
        Assert.False(a.Enabled);

        Click(Actions(Rows(panel)[0]).DeleteButton);
        panel.Rebuild();
        Assert.Equal(new IRule[] { a }, engine.Rules.ToArray());
        Assert.Single(Rows(panel));
    }

    [Fact]
    public void Editor_GradientPointsAndToolbarWriteTheRule()
    {
        var rule = new Rule { Style = new ItemStyle() };
        var gradient = new GradientRuleCondition();
        gradient.SaveToRule(rule);
        Assert.Equal("=true", rule.Expression);
        Assert.Equal(new[] { GradientPointType.MinValue, GradientPointType.NotSelected, GradientPointType.MaxValue }, rule.Style.Gradient.BackgroundPoints.Select(p => p.Type).ToArray());

        var toolbar = new FormatToolbar { RuleType = RuleTypes.Gradient };
        toolbar.ApplyViewOptions(new ViewOptions());
        toolbar.HistogramColor = Color.Blue;
        toolbar.IconListMode = IconListKey.Star;
        toolbar.SaveToRule(rule);
        Assert.Equal(Color.Blue.ToArgb(), rule.Style.Gradient.HistogramColor.ToArgb());
        Assert.Equal(IconListKey.Star, rule.Style.Gradient.IconList);
        Assert.Same(rule.Style.Gradient.BackgroundPoints, rule.Style.Gradient.IconPoints);
        Assert.Equal(3, IconCatalog.Instance.GetIconList(IconListKey.Star).Count(i => i != null));

        var histogramOnly = new Rule { Style = new ItemStyle { Gradient = new GradientSettings { HistogramColor = Color.Blue, HistogramPoints = rule.Style.Gradient.BackgroundPoints } } };
        var types = new RuleTypePanel();
        types.UpdateFromRule(histogramOnly);
        types.ApplyToRule(histogramOnly);
        Assert.Equal(Color.Blue.ToArgb(), histogramOnly.Style.Gradient.HistogramColor.ToArgb());
    }

    [Fact]
    public void Buttons_AToggleFlipsOnEachClick_ARadioStaysPressed_APushDoesNot()
    {
        var toggle = new CheckBoxToggle();
        var types = new RuleTypePanel();
        var solid = (StyledButton)types.Children[0];
        var gradient = (StyledButton)types.Children[1];
        var push = new ExpressionPickerButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.TooltipCaption, 18));
        int clicks = 0;
        push.Click += (s, e) => clicks++;
        foreach (var button in new StyledButton[] { toggle, gradient, push })
            button.OnClick(EventArgs.Empty);
        Assert.True(toggle.IsPressed);
        Assert.Equal((RuleTypes.Gradient, true, false), (types.Type, gradient.IsPressed, solid.IsPressed));
        Assert.False(push.IsPressed);
        Assert.Equal(1, clicks);
        toggle.OnClick(EventArgs.Empty);
        gradient.OnClick(EventArgs.Empty);
        Assert.False(toggle.IsPressed);
        Assert.True(gradient.IsPressed);

        // by mouse, through the view that presses it while the button is held
        var view = new C1.Framework.XView { Element = toggle, Size = new Size(60, 30) };
        var at = new MouseEventArgs(MouseButtons.Left, 1, 30, 15, 0);
        foreach (bool pressed in new[] { true, false })
        {
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(view, new object[] { at });
            Assert.Equal(pressed, toggle.IsPressed);
        }
    }

    [Fact]
    public void ColorButton_APickedSwatchBecomesItsValue()
    {
        var button = new ColorButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.ApplyCaption, 16));
        int changes = 0;
        button.ValueChanged += (s, e) => changes++;
        var selector = (ColorSelector)button.ValueElement;
        var palette = (ColorPalettePicker)selector.Children[1];
        var swatch = (ColorSwatch)palette.Children[11];
        swatch.OnClick(EventArgs.Empty);
        Assert.Equal(swatch.Value.ToArgb(), button.Value.ToArgb());
        Assert.Equal(1, changes);
        button.Value = Color.FromArgb(1, 2, 3);
        Assert.True(selector.Contains(Color.FromArgb(1, 2, 3)));
        swatch.Value = Color.Navy;
        Assert.Equal(Color.Navy.ToArgb(), swatch.Value.ToArgb());
    }

    // ---------------------------------------------------------------- job 3: XML

    static T RoundTrip<T>(T value)
    {
        var serializer = new XmlSerializer(typeof(T));
        var writer = new StringWriter();
        serializer.Serialize(writer, value);
        return (T)serializer.Deserialize(new StringReader(writer.ToString()));
    }

    [Fact]
    public void Xml_RulesWithRangesStylesAndGradientsAndTheViewOptionsRoundTrip()
    {
        var rule = new Rule { Name = "Large", Expression = "[Qty] > 20", StopIfTrue = true, Enabled = false };
        Assert.True(rule.AppliesTo.SetRange("[Qty];1:3;0:2:[Product]"));
        rule.Style = new ItemStyle
        {
            FontStyle = FontStyle.Bold | FontStyle.Underline,
            TextAlignment = ContentAlignment.MiddleRight,
            ForeColor = Color.Red,
            BorderColor = Color.Blue,
            Gradient = new GradientSettings
            {
                HistogramColor = Color.Green,
                IsGradientHistogram = true,
                IconList = IconListKey.Flag,
                BackgroundPoints = new[] { Point(GradientPointType.Numeric, Color.White, 5), Point(GradientPointType.Percent, Color.Black, 50) }
            }
        };

        Rule copy = RoundTrip(rule);
        Assert.Equal(("Large", "[Qty] > 20", true, false), (copy.Name, copy.Expression, copy.StopIfTrue, copy.Enabled));
        Assert.Equal("[Qty];1:3;0:2:[Product]", copy.AppliesTo.ToString());
        Assert.Equal(FontStyle.Bold | FontStyle.Underline, copy.Style.FontStyle);
        Assert.Equal(ContentAlignment.MiddleRight, copy.Style.TextAlignment);
        Assert.Equal(Color.Red.ToArgb(), copy.Style.ForeColor.ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), copy.Style.BorderColor.ToArgb());
        var gradient = copy.Style.Gradient;
        Assert.Equal((Color.Green.ToArgb(), true, IconListKey.Flag), (gradient.HistogramColor.ToArgb(), gradient.IsGradientHistogram, gradient.IconList));
        Assert.Equal(new[] { (GradientPointType.Numeric, 5f), (GradientPointType.Percent, 50f) }, gradient.BackgroundPoints.Select(p => (p.Type, p.Value)));

        // A list of rules is read back whole, a rule without ranges or style among them.
        var rules = RoundTrip(new[] { rule, new Rule { Name = "Bare" }, NewRule("=true", "[Product]", new ItemStyle { BackColor = Color.Gold }) });
        Assert.Equal(new[] { "Large", "Bare", null }, rules.Select(r => r.Name));
        Assert.Equal(new[] { "[Qty];1:3;0:2:[Product]", "", "[Product]" }, rules.Select(r => r.AppliesTo.ToString()));
        Assert.Equal(Color.Blue.ToArgb(), rules[0].Style.BorderColor.ToArgb());
        Assert.Null(rules[1].Style);
        Assert.Equal(Color.Gold.ToArgb(), rules[2].Style.BackColor.ToArgb());

        var options = RoundTrip(new ViewOptions { AllowedRules = RuleTypes.Gradient, IsHeaderVisible = false, PopupPlacement = PopupPlacement.Picker });
        Assert.Equal((RuleTypes.Gradient, false, PopupPlacement.Picker), (options.AllowedRules, options.IsHeaderVisible, options.PopupPlacement));

        var styles = RoundTrip(new[] { new ItemStyle { Gradient = new GradientSettings() }, new ItemStyle { ForeColor = Color.Red } });
        Assert.Equal(2, styles.Length);
        Assert.NotNull(styles[0].Gradient);
        Assert.Equal(Color.Red.ToArgb(), styles[1].ForeColor.ToArgb());
    }

    [Fact]
    public void Xml_AnIconOfAStyleIsKeptAsItsImage()
    {
        var icon = new Bitmap(4, 4);
        icon.SetPixel(1, 2, Color.Red);
        var copy = RoundTrip(new ItemStyle { Icon = icon });
        Assert.Equal(Color.Red.ToArgb(), ((Bitmap)copy.Icon).GetPixel(1, 2).ToArgb());
    }

    // ---------------------------------------------------------------- job 4: styles, strings

    sealed class Texts : ResourceManager
    {
        readonly Dictionary<string, string> _texts;
        public Texts(Dictionary<string, string> texts) { _texts = texts; }
        public override string GetString(string name, CultureInfo culture) => _texts.TryGetValue(name, out string s) ? s : null;
    }

    [Fact]
    public void Styles_TheThemeStylesTheRuleRowsAndAChangeIsAnnounced()
    {
        var source = new RulesManagerThemeProvider(new Control());
        var styles = (RulesManagerStyles)source.CurrentTheme;
        var engine = new FormattingRuleManager();
        engine.Rules.Add(new Rule { Name = "A", Expression = "=true", Style = new ItemStyle() });
        var panel = new RulesPanel(engine);
        panel.ApplyStyles(styles);
        RuleItem row = Rows(panel)[0];
        Assert.Equal(SystemColors.ControlLight.ToArgb(), row.Style.Hot.BackColor.ToArgb());

        var changes = new List<string>();
        source.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
        styles.Rules.Hot.BackColor = Color.Orange;
        Assert.NotEmpty(changes);
        panel.ApplyStyles(styles);
        Assert.Equal(Color.Orange.ToArgb(), row.Style.Hot.BackColor.ToArgb());

        var box = new ValidatingTextBox();
        box.ApplyStyles(styles);
        box.IsValid = false;
        box.IsValid = true;
        Assert.Equal(SystemColors.WindowText.ToArgb(), box.Style.Hot.BorderColor.ToArgb());
    }

    [Fact]
    public void Styles_AppliedAgainATitleKeepsItsSizeOverTheInheritedFont()
    {
        var styles = (RulesManagerStyles)new RulesManagerThemeProvider(new Control()).CurrentTheme;
        var title = new TitleElement("Rules", 2);
        title.ApplyStyles(styles);
        title.ApplyStyles(styles);
        Assert.Equal(Control.DefaultFont.Size + 2, title.Style.Font.Size);
    }

    [Fact]
    public void Strings_TextsComeFromTheResourcesAHostSets()
    {
        try
        {
            Strings.ResourceManager = new Texts(new Dictionary<string, string> { ["Rules"] = "Regeln", ["ExpressionType.HasData"] = "Hat Daten" });
            Assert.Equal("Regeln", new RulesHeaderElement().Text);
            Assert.Equal("Hat Daten", Strings.ExpressionType.HasData);
            Assert.Equal("Gradient", Strings.Gradient);
        }
        finally
        {
            Strings.ResourceManager = null;
        }
    }
}
