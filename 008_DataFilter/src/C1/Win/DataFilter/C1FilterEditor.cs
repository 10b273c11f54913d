using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using C1.DataCollection;
using C1.DataFilter;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

namespace C1.Win.DataFilter
{
    /// <summary>
    /// A tree of filter conditions over a data source: groups combine their conditions and groups
    /// with And or Or; each condition picks a property, an operation that fits its type and a value.
    /// ApplyFilterAsync filters the data source by the tree.
    /// </summary>
    public class C1FilterEditor : XViewHost
    {
        private readonly FilterEditorControl _view;
        private readonly FilterEditorThemeProvider _themeProvider;
        private readonly FilterManager _manager = new FilterManager();
        private readonly FilterEditorHost _host;

        public C1FilterEditor()
        {
            _themeProvider = new FilterEditorThemeProvider(this);
            _view = new FilterEditorControl(this) { ScrollBars = ScrollBars.Both, BorderStyle = BorderStyle.None };
            InitializeComponent(_view);
            _host = new FilterEditorHost(this);
            _view.Element = _host;
            _themeProvider.PropertyChanged += (s, e) => _host.ApplyTheme();
            _manager.ItemTypeChange += (s, e) => _host.Build(_manager.RootFilter);
            _host.Build(_manager.RootFilter);
        }

        /// <summary>
        /// The data whose properties the conditions test and which ApplyFilterAsync filters.
        /// </summary>
        public object DataSource
        {
            get => _manager.DataSource;
            set => _manager.DataSource = value;
        }

        public string DataMember
        {
            get => _manager.DataMember;
            set => _manager.DataMember = value;
        }

        /// <summary>
        /// The theme of the control; changing a value changes the look.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FilterEditorTheme Styles => (FilterEditorTheme)_themeProvider.CurrentTheme;

        /// <summary>
        /// Raised before a condition's value editor is made: a handler may give its own control.
        /// </summary>
        public event EventHandler<CustomEditorEventArgs> CustomEditorInitializing;

        /// <summary>
        /// Filters the data source by the conditions.
        /// </summary>
        public Task ApplyFilterAsync() => _manager.ApplyFilterAsync();

        internal IEnumerable<PropertyItem> GetProperties() => _manager.GetListingProperties();

        internal void OnCustomEditor(CustomEditorEventArgs e) => CustomEditorInitializing?.Invoke(this, e);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _manager.Dispose();
                _themeProvider.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/// <summary>
/// The view of a C1FilterEditor: the properties of its data and the custom editors come from the
/// editor.
/// </summary>
internal class FilterEditorControl : XView
{
    private readonly C1.Win.DataFilter.C1FilterEditor _owner;

    public FilterEditorControl(C1.Win.DataFilter.C1FilterEditor owner)
    {
        _owner = owner;
        HandleElementFocus = true;
    }

    public IEnumerable<PropertyItem> GetProperties() => _owner.GetProperties();

    public void OnCustomEditor(CustomEditorEventArgs e) => _owner.OnCustomEditor(e);
}

/// <summary>
/// The root of the filter editor's elements: it holds the top group and gives the theme, the glyph
/// images and the calendar settings to the elements.
/// </summary>
internal class FilterEditorHost : ColumnPanel
{
    private readonly C1.Win.DataFilter.C1FilterEditor _owner;
    private readonly GlyphCache _glyphs = new GlyphCache();
    private readonly CalendarSettings _calendarSettings = new CalendarSettings();

    public FilterEditorHost(C1.Win.DataFilter.C1FilterEditor owner)
    {
        _owner = owner;
        Style = new Style { HorizontalAlignment = Alignment.Near, Padding = new Thickness(4) };
    }

    public FilterEditorTheme Theme => _owner.Styles;

    public Image GetImage(Glyphs glyph, Color backColor, Color borderColor, Color innerColor, GlyphSize glyphSize)
    {
        return _glyphs.GetImage(glyph, backColor, borderColor, innerColor, glyphSize);
    }

    public CalendarSettings GetCalendarSettings() => _calendarSettings;

    /// <summary>
    /// Shows the tree of a top group.
    /// </summary>
    public void Build(FilterGroup root)
    {
        Children.Clear();
        var element = new CombinationElement(root) { RemoveButtonVisible = false };
        Children.Add(element);
        element.Build();
        ApplyTheme();
    }

    public void ApplyTheme()
    {
        FilterEditorTheme theme = Theme;
        theme.Common.ApplyToStyle(Style);
        if (HostControl != null && !theme.Common.BackColor.IsEmpty)
            HostControl.BackColor = theme.Common.BackColor;
        foreach (Element element in Children)
            (element as FilterEditorElement)?.ApplyTheme(theme);
        SetDirty();
        Invalidate();
    }
}

/// <summary>
/// A node of the filter editor: a row whose left end is the button that removes it.
/// </summary>
internal abstract class FilterEditorElement : DockPanel
{
    private ButtonElement _removeButton;

    /// <summary>
    /// Raised when the remove button is clicked.
    /// </summary>
    public event EventHandler RemoveClick;

    protected FilterEditorHost Host => GetParentOfType(typeof(FilterEditorHost)) as FilterEditorHost;

    public bool RemoveButtonVisible
    {
        get => _removeButton.Visible;
        set => _removeButton.Visible = value;
    }

    /// <summary>
    /// Makes the row's style and its remove button.
    /// </summary>
    protected void InitializeElement()
    {
        Style = new Style(this) { VerticalAlignment = Alignment.Center };
        _removeButton = new ButtonElement()
        {
            Focusable = true,
            Style = new Style(this) { Name = "RemoveGlyph", BackImageAlignment = ImageAlignment.Center, BackImageScaling = ImageScaling.None, Margins = new Thickness(2) },
        };
        _removeButton.Size = new Size(19, 19);
        _removeButton.Click += (s, e) => RemoveClick?.Invoke(this, EventArgs.Empty);
        AddChild(_removeButton, DockStyle.Left);
    }

    /// <summary>
    /// Lays the row out again and repaints it.
    /// </summary>
    protected void RefreshElement()
    {
        SetDirty();
        Invalidate();
    }

    public abstract void ApplyTheme(FilterEditorTheme theme);

    protected abstract BaseItemStyle GetRemoveGlyph();

    protected abstract BaseItemStyle GetDragGlyph();

    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        if (style.Name == "RemoveGlyph" && Host != null)
        {
            BaseItemStyle glyph = GetRemoveGlyph();
            BaseSubItemStyle state = element.IsPressed ? glyph.Pressed : element.IsHot ? glyph.Hot : glyph;
            style.BackImage = Host.GetImage(Glyphs.RemoveExpression, state.BackColor, state.BorderColor, state.ForeColor, GlyphSize.Small);
            return true;
        }
        return base.UpdateStyle(style, element);
    }
}

/// <summary>
/// A group node: its And/Or choice, the button adding a condition or a group, and its nodes below.
/// </summary>
internal class CombinationElement : FilterEditorElement
{
    private readonly FilterGroup _group;
    private readonly OperationListControl _combination = new OperationListControl();
    private readonly ButtonElement _add;
    private readonly ColumnPanel _nodes;
    private readonly ContextMenuStrip _addMenu = new ContextMenuStrip();

    public CombinationElement(FilterGroup group)
    {
        _group = group;
        InitializeElement();
        Style.VerticalAlignment = Alignment.Near;
        _combination.SetItems(Enum.GetNames(typeof(FilterCombination)).Select(x => new OperationItem() { Value = x, Text = x }));
        _combination.SetSelectedValue(group.FilterCombination.ToString());
        _combination.SelectedItemChanged += (s, e) =>
            _group.FilterCombination = (FilterCombination)Enum.Parse(typeof(FilterCombination), _combination.SelectedItem.Value);
        _add = new ButtonElement()
        {
            Focusable = true,
            Style = new Style(this) { Name = "AddGlyph", BackImageAlignment = ImageAlignment.Center, BackImageScaling = ImageScaling.None, Margins = new Thickness(2) },
        };
        _add.Size = new Size(20, 20);
        _add.Click += (s, e) => ShowAddMenu();
        _addMenu.Items.Add("Condition", null, (s, e) => Add(new FilterCondition()));
        _addMenu.Items.Add("Group", null, (s, e) => Add(new FilterGroup()));
        var header = new RowPanel() { Style = new Style() { VerticalAlignment = Alignment.Center } };
        header.Children.Add(_combination);
        header.Children.Add(_add);
        AddChild(header, DockStyle.Top);
        _nodes = new ColumnPanel() { Style = new Style() { Padding = new Thickness(16, 0, 0, 0) } };
        AddChild(_nodes, DockStyle.Fill);
    }

    /// <summary>
    /// Shows the group's nodes (once the element is in the editor).
    /// </summary>
    public void Build()
    {
        _nodes.Children.Clear();
        foreach (FilterNode node in _group.Filters)
            Show(node);
    }

    private void ShowAddMenu()
    {
        var view = (XView)HostControl;
        Rectangle bounds = view.GetBounds(_add);
        _addMenu.Show(view, new Point(bounds.Left, bounds.Bottom));
    }

    internal void Add(FilterNode node)
    {
        _group.Filters.Add(node);
        Show(node);
        if (Host != null)
            ApplyTheme(Host.Theme);
    }

    private void Show(FilterNode node)
    {
        FilterEditorElement element;
        if (node is FilterCondition condition)
        {
            var panel = new FilterEditorPanel();
            _nodes.Children.Add(panel);
            panel.SetFilter(condition);
            condition.PropertyChanged += (s, e) => panel.SetFilter(condition);
            element = panel;
        }
        else
        {
            var group = new CombinationElement((FilterGroup)node);
            _nodes.Children.Add(group);
            group.Build();
            element = group;
        }
        element.RemoveClick += (s, e) =>
        {
            _group.Filters.Remove(node);
            _nodes.Children.Remove(element);
        };
    }

    public override void ApplyTheme(FilterEditorTheme theme)
    {
        theme.CombinationNode.ApplyToStyle(Style);
        _combination.ApplyDropDownStyle(theme.CombinationNode.CombinationList);
        NewExpressionDropDownListStyle list = theme.CombinationNode.NewExpressionList;
        _addMenu.BackColor = list.DropDownBackColor;
        _addMenu.ForeColor = list.Items.ForeColor;
        foreach (Element element in _nodes.Children)
            ((FilterEditorElement)element).ApplyTheme(theme);
        RefreshElement();
    }

    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        if (style.Name == "AddGlyph" && Host != null)
        {
            BaseSubItemStyle state = element.IsHot || element.IsPressed ? (BaseSubItemStyle)Host.Theme.CombinationNode.NewExpressionList.Hot : Host.Theme.CombinationNode.NewExpressionList;
            style.BackImage = Host.GetImage(Glyphs.AddExpression, state.BackColor, state.BorderColor, state.ForeColor, GlyphSize.Small);
            return true;
        }
        return base.UpdateStyle(style, element);
    }

    protected override BaseItemStyle GetRemoveGlyph() => Host.Theme.CombinationNode.RemoveGlyph;

    protected override BaseItemStyle GetDragGlyph() => Host.Theme.CombinationNode.DragGlyph;
}
