/*
 * Shows a grid's columns and bands as a checkable tree in a scrollable panel, with an optional
 * search box above it, and ties each check box to its entry's visibility. A ColumnPickerModel
 * created in the constructor supplies the content. Initialize builds the element tree and calls
 * model.Rebuild. Search text is passed to the model, and UpdateItemsVisible reads the model's
 * hidden items back to show or hide rows. AddItem registers each row in ItemMap, which lookups,
 * theming, highlighting and release all walk. Initialize must run before AddSearchBox, and
 * ReleaseResources undoes it so that Initialize can run again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;
using C1.Win.FlexGrid.MultiRow;
using C1.Win.Util;
using C1.Win.Shared.Themes;
using System.Windows.Automation.Provider;
using System.Collections;

internal class ColumnPickerView : XView, IColumnPickerHost, IColumnPickerView
{
    internal delegate void BoundsChangedHandler(object a, BoundsChangedEventArgs b);

    private ColumnPickerModel model;
    private PickerColumnPanel columnPanel;
    private C1FlexGridBase flexGrid;
    /// <summary>
    /// Set once the first paint has moved focus into the picker. ReleaseResources clears it so that
    /// the next paint after re-initialization does this again.
    /// </summary>
    private bool focusSet;
    private ColumnPickerProvider uiaProvider;
    private bool initialized;
    private ColumnPickerSearchPanel searchBox;
    private PickerScrollPanel scrollPanel;
    private event BoundsChangedHandler BoundsChanged;
    private event EventHandler ScrollChanged;
    private event EventHandler ColumnItemAdded;
    private event EventHandler ColumnItemRemoved;
    private TreePanel treePanel;
    /// <summary>
    /// Maps each column or band entry to its tree row. ColumnRef does not override Equals, so a
    /// lookup needs the same instance that was passed to AddItem.
    /// </summary>
    private Dictionary<ColumnRef, PickerRow> itemMap;

    internal ColumnPickerProvider UiaProvider
    {
        get
        {
            return uiaProvider;
        }
        private set
        {
            uiaProvider = value;
        }
    }

    internal bool Initialized
    {
        get
        {
            return initialized;
        }
        private set
        {
            initialized = value;
        }
    }

    internal ColumnPickerSearchPanel SearchBox
    {
        get
        {
            return searchBox;
        }
        private set
        {
            searchBox = value;
        }
    }

    internal PickerScrollPanel ScrollPanel
    {
        get
        {
            return scrollPanel;
        }
        private set
        {
            scrollPanel = value;
        }
    }

    internal event BoundsChangedHandler BoundsChangedEvent
    {
        add
        {
            BoundsChanged += value;
        }
        remove
        {
            BoundsChanged -= value;
        }
    }

    internal event EventHandler ScrollPositionChanged
    {
        add
        {
            ScrollChanged += value;
        }
        remove
        {
            ScrollChanged -= value;
        }
    }

    internal event EventHandler ItemAdded
    {
        add
        {
            ColumnItemAdded += value;
        }
        remove
        {
            ColumnItemAdded -= value;
        }
    }

    internal event EventHandler ItemRemoved
    {
        add
        {
            ColumnItemRemoved += value;
        }
        remove
        {
            ColumnItemRemoved -= value;
        }
    }

    internal TreePanel TreePanel
    {
        get
        {
            return treePanel;
        }
        private set
        {
            treePanel = value;
        }
    }

    internal Dictionary<ColumnRef, PickerRow> ItemMap
    {
        get
        {
            return itemMap;
        }
        private set
        {
            itemMap = value;
        }
    }

    /// <summary>
    /// Both properties read straight through to the model and are recomputed on each access.
    /// </summary>
    internal List<IMultiRowFieldInfo> FieldInfos => model.MultiRowFields;

    internal List<int> ColumnIndexes => model.MergedColumnIndices;

    public System.Drawing.Size ViewDefaultSize
    {
        get
        {
            // Scales 250 x 350 logical pixels to the device DPI, so 150 % scaling gives 375 x 525.
            // PickerColumnPanel sizes its scroll area from this height.
            return LogicalToDeviceUnits(new Size(250, 350));
        }
    }

    public IList<ColumnPickerItemBase> ColumnItems
    {
        get
        {
            // Builds a new list on each call, so changes to the returned list don't alter the
            // model's map.
            return model.ItemMap.Values.ToList<ColumnPickerItemBase>();
        }
    }

    public ColumnPickerView(C1FlexGridBandedView fgridBandedView)
    {
        flexGrid = fgridBandedView.FlexGrid;
        model = new ColumnPickerModel(this, fgridBandedView);
    }

    public void Initialize(object theme = null)
    {
        BorderStyle = BorderStyle.FixedSingle;
        AutoSizeElement = AutoSizeElement.Width;
        ScrollBars = ScrollBars.None;
        Dock = DockStyle.Fill;
        // Each Initialize starts a fresh map, so rows from a released run are not carried over.
        ItemMap = new Dictionary<ColumnRef, PickerRow>();
        HandleElementFocus = true;

        columnPanel = new PickerColumnPanel()
        {
            Style = new Style()
            {
                HorizontalAlignment = Alignment.Stretch
            },
            Orientation = Orientation.Vertical,
            BorderWidth = DpiHelper.GetBorderSize(GetDeviceDpi()).Width,
            ViewSize = ViewDefaultSize
        };
        // The column panel is the root element and holds the scroll panel. AddSearchBox later
        // inserts the search box above the scroll panel.
        Element = columnPanel;

        ScrollPanel = new PickerScrollPanel()
        {
            Style = new Style()
            {
                HorizontalAlignment = Alignment.Stretch
            }
        };
        // Vertical scroll changes are passed on to listeners through ScrollPositionChanged.
        ScrollPanel.ScrollBarVertical.ValueChanged += OnScrollValueChanged;
        ((IList)columnPanel.Children).Add(ScrollPanel);
        // The column panel's Layout resizes this scroll panel to fill the height left after the
        // borders and the search box.
        columnPanel.ScrollBar = ScrollPanel;

        TreePanel = new TreePanel()
        {
            Style = new Style()
            {
                HorizontalAlignment = Alignment.Near,
                VerticalAlignment = Alignment.Far
            },
            AutoWidth = true,
            AutoHeight = true,
            ShowCheckBoxes = true,
            HitTestable = true
        };
        TreePanel.TreeLine.Visible = true;
        TreePanel.Columns.Add(new GridColumn() { AutoWidth = true, AutoHeight = true });
        ScrollPanel.ContentElement = TreePanel;

        // Runs after ItemMap and TreePanel exist. It also runs before ApplyTheme, so the theme
        // loop over ItemMap reaches every row present at that point.
        model.Rebuild();
        ApplyTheme(theme);
        // Set last because UpdateItemsVisible returns early, and EnsureUiaProvider skips Attach,
        // until this flag is true.
        Initialized = true;
    }

    private void OnScrollValueChanged(object a, EventArgs b)
    {
        ScrollChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnSearchTextChanged(object a, EventArgs b)
    {
        ApplySearch(SearchBox.SearchBox.Text);
    }

    private void OnItemGotFocus(object a, EventArgs b)
    {
        // The sender is the row itself, because AddItem subscribes to each row's own GotFocus.
        TreeRow pickerItem = (TreeRow)a;

        // Scrolls only when the row is not wholly inside the viewport, so moving focus among rows
        // that are fully shown keeps the scroll position.
        if (!IsRowVisible(pickerItem))
            ScrollToRow(pickerItem);
    }

    private void ApplySearch(string a)
    {
        model.ApplySearch(a);
    }

    private void FocusRowOnCheck(object a, EventArgs b)
    {
        // The cast holds because PickerRow creates PickerCheckBox elements, and each one carries
        // its row.
        TreeRow treeRow = ((PickerCheckBox)a).Row;
        // Checking a box moves focus to its row. This is skipped while the control is hidden or
        // the row already has focus.
        if (Visible && !treeRow.Focused)
            treeRow.Focus();
    }

    private TextElement GetTextElement(TreeRow a)
    {
        // Follows the layout that AddItem builds: the row's first RowPanel child, then that
        // panel's first TextElement.
        if (a.Children.Count == 0)
            return null;
        return (TextElement)((RowPanel)a.Children.ToArray().First(x => x is RowPanel)).Children.ToArray().First(x => x is TextElement);
    }

    private void OnItemCheckedChanged(object a, EventArgs b)
    {
        CheckBoxButtonElement checkBox = (CheckBoxButtonElement)a;
        // Scans the map for the row that owns this check box and writes the new state through
        // ColumnRef.Visible to the band or column.
        ItemMap.First(x => x.Value.CheckBox == checkBox).Key.Visible = checkBox.Checked;
    }

    protected override Element GetNextElement(Element element, bool forward, bool leaveFocus, bool skipInvisibleElements, bool findChildren)
    {
        Element result = null;
        // With a search box present, Tab order forms a cycle. Forward from the search box goes to
        // the first row and backward goes to the last. Forward from the last row, or backward from
        // the first, returns to the search box. Without a search box, the base order applies.
        if (element != null && SearchBox != null && element == SearchBox.SearchBox)
        {
            if (forward)
            {
                // Descends three levels from the tree panel's first child to get the first target
                // in the tree.
                result = TreePanel.Children[0].Children[0].Children[0];
            }
            else
            {
                result = TreePanel.Children[TreePanel.Children.Count - 1].Children[0].Children[0];
            }
        }
        else if (element != null && SearchBox != null)
        {
            TreeRow itemRow;
            if ((itemRow = (element as TreeRow)) != null)
            {
                if (forward)
                {
                    // The tree panel keeps every shown row, of any level, in one flat list, so
                    // this holds only for the last shown row of the whole tree.
                    if (itemRow.Parent.Children.IndexOf(itemRow) == itemRow.Parent.Children.Count-1)
                    {
                        result = SearchBox.SearchBox;
                    }
                    else
                    {
                        result = base.GetNextElement(element, forward, leaveFocus, skipInvisibleElements, findChildren);
                    }
                }
                else
                {
                    // Backward from the first shown row wraps around to the search box.
                    if (itemRow.Parent.Children.IndexOf(itemRow) == 0)
                    {
                        result = SearchBox.SearchBox;
                    }
                    else
                    {
                        result = base.GetNextElement(element, forward, leaveFocus, skipInvisibleElements, findChildren);
                    }
                }
            }
            else
            {
                result = base.GetNextElement(element, forward, leaveFocus, skipInvisibleElements, findChildren);
            }
        }
        else
        {
            result = base.GetNextElement(element, forward, leaveFocus, skipInvisibleElements, findChildren);
        }
        return result;
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
        // Captured before the base call, so listeners receive both the old and the new rectangle.
        Rectangle oldBounds = Bounds;
        base.SetBoundsCore(x, y, width, height, specified);
        BoundsChanged?.Invoke(this, new BoundsChangedEventArgs(oldBounds, Bounds));
    }

    protected override void OnPaint(PaintEventArgs pevent)
    {
        base.OnPaint(pevent);
        // Runs on the first paint only. Focus goes to the search box if there is one, otherwise to
        // the first mapped row.
        if (!focusSet)
        {
            if (SearchBox != null)
            {
                SearchBox.SearchBox.Focus();
            }
            else if(ItemMap.Count > 0)
            {
                ItemMap.First().Value.Focus();
            }
            focusSet = true;
        }
    }

    protected override void WndProc(ref Message msg)
    {
        // Answers this automation request with the lazily created provider. Every other message,
        // and this one in design mode, goes to the base handler.
        if (msg.Msg == 0x3D && msg.LParam == new IntPtr(-25) && !DesignMode)
        {
            EnsureUiaProvider();
            msg.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, msg.WParam, msg.LParam, UiaProvider);
            return;
        }
        base.WndProc(ref msg);
    }

    protected override void OnRightToLeftChanged(EventArgs e)
    {
        base.OnRightToLeftChanged(e);
        // Only RightToLeft.Yes turns right-to-left on; both No and Inherit give left-to-right.
        Element.RightToLeft = RightToLeft == RightToLeft.Yes;
    }

    internal void EnsureUiaProvider()
    {
        // The provider is created once and kept. Attach is repeated on every call once the view is
        // initialized.
        if (UiaProvider == null)
        {
            UiaProvider = new ColumnPickerProvider(this, flexGrid.UiaElement);
        }
        if (Initialized)
            UiaProvider.Attach();
    }

    public string GetItemText(TreeRow a)
    {
        // Expects a row built by AddItem. For a row with no children, GetTextElement returns null.
        return GetTextElement(a).Text;
    }

    public void AddSearchBox()
    {
        // Initialize must run first, because this inserts into columnPanel.
        SearchBox = new ColumnPickerSearchPanel();
        SearchBox.Build();
        // Index 0 places the search box above the scroll panel. Setting columnPanel.Search makes
        // its layout subtract the box's height.
        columnPanel.Children.Insert(0, SearchBox);
        columnPanel.Search = SearchBox;
        SearchBox.SearchBox.AfterTextChanged += OnSearchTextChanged;
    }

    public void ReleaseResources()
    {
        // Disposes the styles that Initialize and AddItem created and detaches the provider. It
        // then clears both flags so that Initialize and the first-paint focus can run again.
        Element.Style?.Dispose();
        Element = null;
        ScrollPanel.Style?.Dispose();
        SearchBox?.Style?.Dispose();
        SearchBox?.SearchBox.Style?.Dispose();
        SearchBox?.Children.Clear();

        // Disposes each row's text style, which AddItem created.
        ItemMap.Values.ToList().ForEach(x =>
        {
            ((Element)GetTextElement(x)).Style?.Dispose();
        });
        TreePanel.Children.Clear();

        ScrollPanel.ScrollBarVertical.Children.Cast<Element>().ToList().ForEach(x =>
        {
            x.Style?.Dispose();
        });

        UiaProvider?.Detach();
        UiaProvider = null;

        Initialized = false;
        focusSet = false;
    }

    public void SetItemHighlighted(ColumnRef a, bool b)
    {
        // The cast relies on AddItem giving every text element a SelectionStyle. Invalidate then
        // redraws the new highlight state.
        Element element = GetTextElement(ItemMap[a]);
        ((SelectionStyle)element.Style).ApplySelection(b);
        element.Invalidate();
    }

    public void AddItem(ColumnRef a, ColumnRef b = null)
    {
        // Expanded so that child rows show at once, and focusable so that Tab order and focus
        // scrolling reach the row.
        PickerRow item = new PickerRow()
        {
            Expanded = true,
            Focusable = true
        };
        // FocusRowOnCheck is hooked before the initial Checked assignment and OnItemCheckedChanged
        // after it. As a result, setting the starting state is not written back into the entry's
        // Visible.
        item.CheckBox.CheckedChanged += FocusRowOnCheck;
        item.GotFocus += OnItemGotFocus;

        RowPanel multiRowItem = new RowPanel();
        PickerTextElement itemTextElement = new PickerTextElement()
        {
            Text = a.Caption,
            Style = new SelectionStyle()
            {
                Padding = LogicalToDeviceUnits(3, 3, 3, 3)
            }
        };
        multiRowItem.Children.Add(itemTextElement);
        item.Children.Add(multiRowItem);

        item.CheckBox.Checked = a.Visible;
        item.CheckBox.CheckedChanged += OnItemCheckedChanged;
        // Adding a ColumnRef that is already in the map makes Add throw ArgumentException.
        ItemMap.Add(a, item);
        // A parent b must already be in the map, or the indexer throws KeyNotFoundException. With
        // no parent, the row goes at the top level of the tree.
        if (b != null)
        {
            ItemMap[b].Rows.Add(item);
        }
        else
        {
            TreePanel.Rows.Add(item);
        }
        ColumnItemAdded?.Invoke(item, EventArgs.Empty);
    }

    private void HideRows(IEnumerable<TreeRow> a)
    {
        // Hides each row and then, recursively, its descendants, so hiding a parent hides its
        // whole subtree.
        foreach (TreeRow pickerItemControl in a)
        {
            pickerItemControl.Visible = false;
            HideRows(pickerItemControl.Rows);
        }
    }

    public void UpdateItemsVisible()
    {
        // Does nothing before Initialize.
        if (!Initialized) return;
        var hiddenColumns = model.HiddenItems.ToList();
        // Snapshot taken in ItemMap's enumeration order. The loop below enumerates the same
        // unchanged map, so index i refers to the same row in both.
        var previousVisibilities = ItemMap.Values.Select(x => x.Visible).ToList();
        // All rows are made visible first, and then the hidden set and its subtrees are hidden.
        // This way a row becomes visible again once the model no longer lists it as hidden.
        CollectionExtensions.ForEach(ItemMap.Values, x =>
        {
            x.Visible = true;
        });
        HideRows(ItemMap.Where(x => hiddenColumns.Contains(x.Key)).Select(x => x.Value));
        int index = 0;
        // Raises ItemAdded or ItemRemoved only for rows whose visibility changed. For example, a
        // row hidden before and shown now raises ItemAdded once, and unchanged rows raise nothing.
        foreach (TreeRow pickerItemControl in ItemMap.Values)
        {
            if (pickerItemControl.Visible && !previousVisibilities[index])
            {
                ColumnItemAdded?.Invoke(pickerItemControl, EventArgs.Empty);
            }
            else if (!pickerItemControl.Visible && previousVisibilities[index])
            {
                ColumnItemRemoved?.Invoke(pickerItemControl, EventArgs.Empty);
            }
            index++;
        }
    }

    public bool IsRowVisible(Element a, bool partialVisibilityIsVisible = false)
    {
        // Moves the row's bounds to x = 0 and shifts them down by the tree panel's top. For
        // example, a row at (12, 40, 100, 20) with the tree at top 30 becomes (0, 70, 100, 20).
        // The row counts as visible when ContentBounds holds it wholly, or, with
        // partialVisibilityIsVisible, when the two overlap at all.
        Rectangle bounds = a.Bounds;
        bounds.Offset(-bounds.X, TreePanel.Top);
        bool visible = ScrollPanel.ContentBounds.Contains(bounds);
        if (partialVisibilityIsVisible)
        {
            bool EmbeddedLabelVisiblity = ScrollPanel.ContentBounds.IntersectsWith(bounds);
            return visible || EmbeddedLabelVisiblity;
        }
        return visible;
    }

    public void ScrollToColumn(ColumnRef a)
    {
        // Throws KeyNotFoundException if the ColumnRef is not in the map.
        PickerRow pickerItemControl = ItemMap[a];
        ScrollToRow(pickerItemControl);
    }

    public void ScrollToRow(TreeRow a)
    {
        ScrollPanel.ScrollablePanel.ScrollIntoView(a);
    }

    public void SetScrollPercent(double scrollAmount)
    {
        // Values outside 0 to 100 are ignored. Inside that range, the given percent of Maximum is
        // truncated: with Maximum 400, 25 gives 100 and 33.3 gives 133.
        if (scrollAmount < 0 || scrollAmount > 100)
        {
            return;
        }
        ScrollPanel.ScrollBarVertical.Value = (int)(ScrollPanel.ScrollBarVertical.Maximum * scrollAmount / 100);
    }

    public void ApplyTheme(object theme)
    {
        // A null theme leaves the styles unchanged, and so does a released view whose Element is
        // null.
        if (theme is null)
            return;
        ThemeReader themePropValues = new ThemeReader(theme);
        if (themePropValues is null)
            return;
        if(Element is null)
            return;
        // Each theme lookup passes the matching system color or font as its default.
        BorderColor = themePropValues.GetColor("BaseThemeProperties\\Styles\\Content\\BorderColor", SystemColors.ActiveBorder);
        Element.Style.BackColor = themePropValues.GetColor("WinForms\\Containers\\BackColor", SystemColors.Control);
        Element.Style.ForeColor = themePropValues.GetColor("WinForms\\Containers\\ForeColor", SystemColors.ControlText);
        columnPanel.Style.Font = themePropValues.GetFont("WinForms\\Containers\\Font", Control.DefaultFont);

        // The search box copies the panel colors just set, so that the two match.
        if (SearchBox != null)
        {
            SearchBox.Style.BackColor = Element.Style.BackColor;
            SearchBox.Style.ForeColor = Element.Style.ForeColor;
            SearchBox.Style.BorderColor = BorderColor;
        }

        // The old scroll bar part styles are disposed before the theme's styles are applied to
        // those parts.
        ScrollPanel.ScrollBarVertical.Children.Cast<Element>().ToList().ForEach(x =>
        {
            x.Style?.Dispose();
        });

        ScrollBarElementStyles scrollBarElementStyles = new ScrollBarElementStyles();
        scrollBarElementStyles.StoreScrollBarElementStyles(theme, "BaseThemeProperties\\ScrollBars");
        scrollBarElementStyles.ApplyScrollBarElementStyles(ScrollPanel.ScrollBarVertical, false);

        // Sets each row's selection colors from the theme; SetItemHighlighted later applies these
        // colors.
        foreach (PickerRow pickerItemControl in ItemMap.Values)
        {
            ((SelectionStyle)((Element)GetTextElement(pickerItemControl)).Style).SetColors(themePropValues.GetColor("C1FlexGrid\\ColumnContextMenu\\MenuItem\\SelectedBackColor", SystemColors.Highlight),
                                                           themePropValues.GetColor("BaseThemeProperties\\Styles\\Highlight\\ForeColor", SystemColors.HighlightText)
                                                           );
        }
    }

    public void ResetStyles()
    {
        // The border color is reset even on a released view; everything after this needs Element.
        BorderColor = SystemColors.ActiveBorder;

        if (Element is null)
            return;
        Element.Style.BackColor = SystemColors.Control;
        Element.Style.ForeColor = SystemColors.ControlText;
        if (SearchBox != null)
        {
            SearchBox.Style.BackColor = Element.Style.BackColor;
            SearchBox.Style.ForeColor = Element.Style.ForeColor;
            SearchBox.Style.Font = Control.DefaultFont;
        }

        ScrollPanel.ScrollBarVertical.Children.Cast<Element>().ToList().ForEach(x =>
        {
            x.Style?.Dispose();
        });

        (new ScrollBarElementStyles()).ApplyScrollBarElementStyles(ScrollPanel.ScrollBarVertical, false);

        // Returns each row to the default font and the system highlight colors.
        foreach (PickerRow pickerItemControl in ItemMap.Values)
        {
            SelectionStyle style = (SelectionStyle)GetTextElement(pickerItemControl).Style;
            style.Font = Control.DefaultFont;
            style.SetColors(SystemColors.Highlight, SystemColors.HighlightText);
        }
    }
}
