/*
 * Connects a filter panel to a data source and keeps the two in step. C1DataFilter hands
 * DataSource and DataMember to a FilterManager and builds one filter per listed property when the
 * item type changes. It mirrors every change of the Filters collection into the panel and filters
 * the data again whenever a filter's Expression changes. FilterHost is the view that shows the
 * panel; it supplies glyph images and replaces the default focus order with the panel's list of
 * visible elements. Theme changes flow from the theme provider back into the panel and the view's
 * background.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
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
    /// A panel of filters over a data source, one per property: a check list for text, a range for
    /// numbers, a date range for dates and a check box for flags. Each filter sits in a section that
    /// collapses and clears; changing a filter filters the data source.
    /// </summary>
    public class C1DataFilter : XViewHost
    {
        private readonly FilterHost _view;
        private readonly DataFilterPanel _panel;
        private readonly DataFilterThemeProvider _themeProvider;
        private readonly FilterManager _manager = new FilterManager();
        private readonly ObservableCollection<Filter> _filters = new ObservableCollection<Filter>();
        /// <summary>
        /// Filters whose PropertyChanged is subscribed. A Reset event carries no old items, so this
        /// list is the only record of what to unsubscribe.
        /// </summary>
        private readonly List<Filter> _hooked = new List<Filter>();
        /// <summary>
        /// Set by the manager's ItemTypeChange event and cleared by the next OnDataChanged.
        /// </summary>
        private bool _itemTypeChanged;

        public C1DataFilter()
        {
            // Created first, because the ApplyTheme call at the end reads Styles through it.
            _themeProvider = new DataFilterThemeProvider(this);
            _view = new FilterHost(this) { ScrollBars = ScrollBars.Vertical, BorderStyle = BorderStyle.None };
            InitializeComponent(_view);
            _panel = new DataFilterPanel();
            _panel.SetHost(_view);
            _panel.CaptionVisible = false;
            // every row shows its clear-filter button
            _panel.SetAllExpanded(true);
            _view.Element = _panel;
            _themeProvider.PropertyChanged += (s, e) => ApplyTheme();
            _manager.ItemTypeChange += (s, e) => _itemTypeChanged = true;
            // Subscribed before any filter exists, so every filter added later, by code or by
            // OnDataChanged, reaches the panel.
            _filters.CollectionChanged += OnFiltersChanged;
            ApplyTheme();
        }

        /// <summary>
        /// The data the filters take their values from and filter.
        /// </summary>
        public object DataSource
        {
            get => _manager.DataSource;
            set
            {
                // OnDataChanged runs after the assignment, so an ItemTypeChange raised during it
                // is already recorded in the flag.
                _manager.DataSource = value;
                OnDataChanged();
            }
        }

        public string DataMember
        {
            get => _manager.DataMember;
            set
            {
                _manager.DataMember = value;
                OnDataChanged();
            }
        }

        /// <summary>
        /// The filters, in the order they show.
        /// </summary>
        public ObservableCollection<Filter> Filters => _filters;

        /// <summary>
        /// Whether the control widens to fit its filters.
        /// </summary>
        public AutoWidthMode AutoWidthMode
        {
            get => _autoWidthMode;
            set
            {
                _autoWidthMode = value;
                // The mode is kept for the getter and passed to the panel at once.
                _panel.SetAutoWidthMode(value);
            }
        }
        private AutoWidthMode _autoWidthMode;

        /// <summary>
        /// The theme of the control; changing a value changes the look.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataFilterTheme Styles => (DataFilterTheme)_themeProvider.CurrentTheme;

        /// <summary>
        /// Raised before a filter's or a value's tooltip shows.
        /// </summary>
        public event EventHandler<BeforeTooltipShowEventArgs> BeforeTooltipShow
        {
            add { _panel.TooltipShowing += value; }
            remove { _panel.TooltipShowing -= value; }
        }

        /// <summary>
        /// Filters the data source by all filters.
        /// </summary>
        public async Task ApplyFilterAsync()
        {
            // Filters that return a null expression take no part; the rest, in collection order,
            // are joined by And into one expression.
            var expressions = _filters.Select(f => f.GetExpression()).Where(e => e != null).ToList();
            // Cleared first, so that with no expressions the manager is applied with no filter at
            // all.
            _manager.ClearFilters();
            if (expressions.Count > 0)
                _manager.SetFilter(new CombinationExpression(FilterCombination.And, expressions));
            await _manager.ApplyFilterAsync();
        }

        private void OnDataChanged()
        {
            // Only a change of item type rebuilds the list, dropping any filters added by hand; a
            // new source of the same item type keeps them and only reloads them.
            if (_itemTypeChanged)
            {
                _filters.Clear();
                foreach (PropertyItem property in _manager.GetListingProperties())
                {
                    Filter filter = CreateFilter(property);
                    filter.HeaderText = property.Name;
                    _filters.Add(filter);
                }
            }
            _itemTypeChanged = false;
            // With no DataItems every filter is still loaded, with an empty array.
            foreach (Filter filter in _filters)
                filter.Load(_manager.DataItems ?? new object[0]);
        }

        private static Filter CreateFilter(PropertyItem property)
        {
            Type type = TypeHelper.GetUnderlyingType(property.Property.PropertyType);
            // The check list takes every type code other than Boolean, DateTime and the numeric
            // ones, such as String or Char.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return new BoolFilter(property.PropertyName);
                case TypeCode.DateTime:
                    return new DateRangeFilter(property.PropertyName);
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double:
                case TypeCode.Decimal:
                    return new RangeFilter(property.PropertyName);
                default:
                    return new ChecklistFilter(property.PropertyName);
            }
        }

        private void OnFiltersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewStartingIndex + i keeps the panel in the collection's order when several
                    // items arrive at once.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var filter = (Filter)e.NewItems[i];
                        Hook(filter);
                        // Data is loaded only when the manager has items.
                        if (_manager.DataItems != null)
                            filter.Load(_manager.DataItems);
                        _panel.AddFilter(filter, e.NewStartingIndex + i);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Filter filter in e.OldItems)
                        Unhook(filter);
                    // ObservableCollection reports one removed item per event, so one panel row is
                    // removed at its old index.
                    _panel.RemoveFilterAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    _panel.MoveFilter(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    // Reset and Replace rebuild the whole panel; a copy is iterated because Unhook
                    // edits _hooked.
                    foreach (Filter filter in _hooked.ToArray())
                        Unhook(filter);
                    _panel.ClearFilters();
                    for (int i = 0; i < _filters.Count; i++)
                    {
                        Hook(_filters[i]);
                        _panel.AddFilter(_filters[i], i);
                    }
                    break;
            }
            _view.Invalidate();
        }

        private void Hook(Filter filter)
        {
            filter.PropertyChanged += OnFilterChanged;
            _hooked.Add(filter);
        }

        private void Unhook(Filter filter)
        {
            filter.PropertyChanged -= OnFilterChanged;
            _hooked.Remove(filter);
        }

        private async void OnFilterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Expression changes filter again, and each one reapplies all filters, not just
            // the one that changed.
            if (e.PropertyName == "Expression")
                await ApplyFilterAsync();
        }

        private void ApplyTheme()
        {
            _panel.ApplyTheme(_themeProvider, true);
            _view.BackColor = Styles.Common.BackColor;
            _view.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The manager and the theme provider are created here and disposed with the
                // control.
                _manager.Dispose();
                _themeProvider.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/// <summary>
/// The view of a C1DataFilter: it shows the filter panel, gives it the theme and the glyph images,
/// and moves the focus in the panel's order (Tab through all, Up/Down between captions).
/// </summary>
internal class FilterHost : XView
{
    private readonly C1.Win.DataFilter.C1DataFilter _owner;
    private readonly GlyphCache _glyphs = new GlyphCache();

    public FilterHost(C1.Win.DataFilter.C1DataFilter owner)
    {
        _owner = owner;
        HandleElementFocus = true;
    }

    public DataFilterTheme Theme => _owner.Styles;

    public Image GetImage(Glyphs glyph, Color backColor, Color borderColor, Color innerColor, GlyphSize glyphSize)
    {
        return _glyphs.GetImage(glyph, backColor, borderColor, innerColor, glyphSize);
    }

    protected override Element GetNextElement(Element element, bool forward, bool nested, bool visibleOnly, bool wrap)
    {
        // Without an IFilterPanelHost as the element, the base order applies.
        var panel = Element as IFilterPanelHost;
        if (panel == null)
            return base.GetNextElement(element, forward, nested, visibleOnly, wrap);
        List<Element> order = panel.GetVisibleElements();
        if (order.Count == 0)
            return null;
        int i = -1;
        // A focused element that is not in the list counts by its nearest listed ancestor, so
        // focus inside a filter steps on from that filter's place.
        for (Element e = element; e != null && i < 0; e = e.Parent)
            i = order.IndexOf(e);
        // With no match, the first element is taken going forward and the last going back.
        if (i < 0)
            return forward ? order[0] : order[order.Count - 1];
        i += forward ? 1 : -1;
        if (i >= 0 && i < order.Count)
            return order[i];
        // Past an end, wrap gives the opposite end: with A, B, C and focus in C, forward gives A
        // with wrap and null without it.
        return wrap ? order[forward ? 0 : order.Count - 1] : null;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        var panel = Element as IFilterPanelHost;
        // Up and Down are handled only when the base left them unhandled and a FilterHeader has
        // focus; they jump to the next or previous visible element, and the key is consumed even
        // when there is none.
        if (!e.Handled && panel != null && FocusedElement is FilterHeader && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
        {
            Element next = e.KeyCode == Keys.Down ? panel.GetNextVisibleElement(FocusedElement) : panel.GetPreviousVisibleElement(FocusedElement);
            next?.Focus();
            e.Handled = true;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The glyph cache is created by this view and disposed with it.
        if (disposing)
            _glyphs.Dispose();
        base.Dispose(disposing);
    }
}
