/*
 * Builds the on-screen element for each kind of filter and keeps it in step with its filter model.
 * The boolean, range and date range elements copy the model into their editors in Sync. Sync runs
 * once from the constructor and again on every PropertyChanged. Edits go back to the model through
 * a change handler guarded by a _syncing flag, so values being loaded from the model are not
 * written straight back. Each element also restyles its parts from a DataFilterTheme and lists the
 * elements it shows, through IThemedStyleTarget and IElementListProvider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using C1.Win.Themes;

/// <summary>
/// The check box of a boolean filter: checked or unchecked keeps the items with that value,
/// indeterminate keeps all.
/// </summary>
internal class BooleanFilterUI : GlyphCheckElement, IThemedStyleTarget, IElementListProvider
{
    private readonly BoolFilter _filter;
    private bool _syncing;

    public BooleanFilterUI(BoolFilter filter)
    {
        _filter = filter;
        // ThreeState lets the user reach Indeterminate, which stands for a Checked value of null.
        ThreeState = true;
        Text = filter.HeaderText;
        Sync();
        filter.PropertyChanged += (s, e) => Sync();
    }

    private void Sync()
    {
        _syncing = true;
        // Maps null to Indeterminate, true to Checked and false to Unchecked.
        CheckState = _filter.Checked == null ? CheckState.Indeterminate : _filter.Checked.Value ? CheckState.Checked : CheckState.Unchecked;
        _syncing = false;
    }

    protected override void OnCheckedChanged()
    {
        base.OnCheckedChanged();
        // Skipped while Sync runs; otherwise Indeterminate writes null and the other two states
        // write Checked as true or false.
        if (!_syncing)
            _filter.Checked = CheckState == CheckState.Indeterminate ? (bool?)null : Checked;
    }

    /// <summary>
    /// The cast picks the base ApplyStyle(BaseStyle) overload instead of this method, so the theme
    /// must be a BaseStyle at run time.
    /// </summary>
    public void ApplyStyle(DataFilterTheme theme) => base.ApplyStyle((BaseStyle)theme);

    public List<Element> GetVisibleElements() => new List<Element> { this };
}

/// <summary>
/// The lower and upper spin editors of a range filter.
/// </summary>
internal class RangeFilterUI : ColumnPanel, IThemedStyleTarget, IElementListProvider
{
    private readonly RangeFilter _filter;
    private readonly SpinEditorPanel _lower = new SpinEditorPanel(), _upper = new SpinEditorPanel();
    private bool _syncing;

    public RangeFilterUI(RangeFilter filter)
    {
        _filter = filter;
        Style = new Style { HorizontalAlignment = Alignment.Stretch, ChildSpacing = new System.Drawing.Size(0, 4) };
        foreach (var spin in new[] { _lower, _upper })
        {
            // Both spins take the step once here; Sync copies only the values, so a later change
            // to Increment does not reach them.
            spin.Step = filter.Increment;
            spin.ShowSpinButtons = true;
            spin.ValueChanged += (s, e) => OnSpin();
            Children.Add(spin);
        }
        Sync();
        filter.PropertyChanged += (s, e) => Sync();
    }

    private void Sync()
    {
        _syncing = true;
        _lower.Value = _filter.LowerValue;
        _upper.Value = _filter.UpperValue;
        _syncing = false;
    }

    private void OnSpin()
    {
        if (_syncing)
            return;
        // Both values are written on any change, as they stand: with lower 3 and upper 10, moving
        // the lower spin to 5 gives the filter 5 and 10, and no check is made here that lower
        // stays below upper.
        _filter.LowerValue = _lower.Value;
        _filter.UpperValue = _upper.Value;
    }

    public void ApplyStyle(DataFilterTheme theme)
    {
        _lower.ApplyTheme(theme);
        _upper.ApplyTheme(theme);
    }

    /// <summary>
    /// Only the text boxes are listed, not the spin buttons.
    /// </summary>
    public List<Element> GetVisibleElements() => new List<Element> { _lower.TextBox, _upper.TextBox };
}

/// <summary>
/// The from and to date editors of a date range filter.
/// </summary>
internal class DateRangeFilterUI : ColumnPanel, IThemedStyleTarget, IElementListProvider, IDropDownValueEditor
{
    private readonly DateRangeFilter _filter;
    private readonly DateRangePickerElement _lower, _upper;
    private bool _syncing;

    public DateRangeFilterUI(DateRangeFilter filter)
    {
        _filter = filter;
        Style = new Style { HorizontalAlignment = Alignment.Stretch, ChildSpacing = new System.Drawing.Size(0, 4) };
        _lower = new DateRangePickerElement(filter);
        // The upper picker is the one built with the extra true argument; otherwise the two are
        // built alike.
        _upper = new DateRangePickerElement(filter, true);
        foreach (var picker in new[] { _lower, _upper })
        {
            picker.ValueChanged += (s, e) => OnPicked();
            Children.Add(picker);
        }
        Sync();
        filter.PropertyChanged += (s, e) => Sync();
    }

    private void Sync()
    {
        _syncing = true;
        _lower.SelectedDate = _filter.LowerValue;
        _upper.SelectedDate = _filter.UpperValue;
        _syncing = false;
    }

    private void OnPicked()
    {
        if (_syncing)
            return;
        _filter.LowerValue = _lower.SelectedDate;
        _filter.UpperValue = _upper.SelectedDate;
    }

    public void ApplyStyle(DataFilterTheme theme)
    {
        _lower.ApplyStyle(theme);
        _upper.ApplyStyle(theme);
    }

    /// <summary>
    /// ApplyTheme takes a theme provider and ApplyStyle takes a DataFilterTheme; each passes
    /// straight to both pickers.
    /// </summary>
    public void ApplyTheme(BaseThemeProvider themeProvider)
    {
        _lower.ApplyTheme(themeProvider);
        _upper.ApplyTheme(themeProvider);
    }

    public List<Element> GetVisibleElements() => new List<Element> { _lower.Editor, _upper.Editor };
}

/// <summary>
/// A check-list filter: a search box, the values with their counts (up to the filter's cap until
/// "Show all" is clicked).
/// </summary>
internal class ChecklistFilterUI : ColumnPanel, IThemedStyleTarget, IElementListProvider
{
    private readonly ChecklistFilter _filter;
    private readonly SearchTextBox _search = new SearchTextBox();
    private readonly ItemListScrollPanel _list = new ItemListScrollPanel();
    /// <summary>
    /// Declared as ChecklistPanel but built as ItemsPanel, so the list sizes itself to its items.
    /// </summary>
    private readonly ChecklistPanel _panel = new ItemsPanel();
    private readonly ButtonElement _showAll = new ButtonElement("Show all") { Focusable = true };

    public ChecklistFilterUI(ChecklistFilter filter)
    {
        _filter = filter;
        Style = new Style { HorizontalAlignment = Alignment.Stretch, ChildSpacing = new System.Drawing.Size(0, 4) };
        _panel.Style = new Style();
        // a check list: any item can be checked and unchecked
        _panel.IsLocked = true;
        _list.Style = new Style();
        _list.ScrollBars = ScrollBars.Vertical;
        _list.ContentElement = _panel;
        _showAll.Style = new Style { HorizontalAlignment = Alignment.Near };
        // Each search change narrows the list, then rechecks whether Show all is needed.
        _search.TextChanged += (s, e) => { _panel.SetFilterText(_search.Text); UpdateShowAll(); };
        _showAll.Click += (s, e) => { _panel.SetShowAll(true); UpdateShowAll(); };
        _panel.VisibleCountChanged += (s, e) => UpdateShowAll();
        Children.Add(_search);
        Children.Add(_list);
        Children.Add(_showAll);
        // Loads at most MaxVisibleItems items; the same load runs again whenever the filter's item
        // collection changes.
        _panel.LoadItems(filter, filter.MaxVisibleItems);
        filter.Items.CollectionChanged += (s, e) => { _panel.LoadItems(filter, filter.MaxVisibleItems); UpdateShowAll(); };
        UpdateShowAll();
    }

    private void UpdateShowAll()
    {
        // Shown only while the panel is not showing all and more items match than the cap: with a
        // cap of 100 and 250 matches it shows, and a search leaving 40 hides it; after a click
        // ShowAll is true, and nothing in this class sets it back.
        _showAll.Visible = !_panel.ShowAll && _panel.CountMatching() > _filter.MaxVisibleItems;
    }

    public void ApplyStyle(DataFilterTheme theme)
    {
        _search.ApplyTheme(theme);
        _list.ApplyTheme(theme);
        _panel.ApplyTheme(theme);
        theme.Button.ApplyToStyle(_showAll.Style);
        theme.Button.Hot.ApplyToStyle(_showAll.Style.Hot);
        theme.Button.Pressed.ApplyToStyle(_showAll.Style.Pressed);
    }

    /// <summary>
    /// The check list, sized to the items it places (the scroll panel scrolls it).
    /// </summary>
    private sealed class ItemsPanel : ChecklistPanel
    {
        protected override void LayoutChildren(System.Drawing.Graphics g)
        {
            base.LayoutChildren(g);
            // After the base lays out the items, the panel resizes to fit them, so the scroll
            // panel has their full height to scroll.
            SizeToContent(g, false);
        }
    }

    public List<Element> GetVisibleElements()
    {
        var list = new List<Element> { _search };
        // Only items still visible after the search are listed, between the search box and the
        // button.
        list.AddRange(_panel.Children.Cast<Element>().Where(e => e.Visible));
        if (_showAll.Visible)
            list.Add(_showAll);
        return list;
    }
}

/// <summary>
/// The control of a custom filter.
/// </summary>
internal class CustomFilterUI : ControlHostElement
{
    public CustomFilterUI(CustomFilter filter)
    {
        Style = new Style();
        // Hosts the filter's own Control instance.
        Control = filter.Control;
    }
}

/// <summary>
/// A month calendar whose selected day filters the items.
/// </summary>
internal class CalendarFilterUI : ControlHostElement
{
    public CalendarFilterUI(CalendarFilter filter)
    {
        Style = new Style();
        // At most one day can be selected, and the first day of the week is read once from the
        // filter's settings.
        var calendar = new C1.Win.Calendar.C1CalendarView { MaxSelectionCount = 1, FirstDayOfWeek = filter.CalendarSettings.FirstDayOfWeek };
        // Each selection writes to the filter, but this class never copies the filter's date back
        // to the calendar.
        calendar.DateSelected += (s, e) => filter.SelectedDate = calendar.SelectedDate;
        Control = calendar;
    }
}
