/*
 * A two-pane browser: a category list on the left, a splitter, and an item list on the right, each
 * list wrapped in a ScrollBarArrowPanel. Choosing a category loads the item list from the matching
 * collection on Help, which is the parent's ThemeSource. Choosing an item builds an HTML
 * description and hands it to the parent's Description. Splitter drags add up in gridPos, and
 * LayoutChildren uses that offset to shift the split from the middle. Dispose removes the three
 * handlers attached in Initialize.
 */
using C1.Framework;
using System;
using System.Collections.Generic;
using C1.ExpressionEditor.Engine;
using System.Drawing;
using C1.Win.ExpressionEditor.UI;

internal class OperandsPanel : RowPanel, IDisposable, IExpressionPanel
{
    #region Field

    /// <summary>
    /// Supplies Theme, ThemeSource and the Description target.
    /// </summary>
    EditorPanel _parent;
    CategoryListPanel _categoryList;
    ItemList _itemList;
    ScrollBarArrowPanel _itemPane;
    ScrollBarArrowPanel _categoryPane;
    SplitterElement _splitter;
    /// <summary>
    /// The total splitter drag away from an even split; only X is used in layout.
    /// </summary>
    System.Drawing.Point gridPos;

    #endregion

    #region Constructors

    public OperandsPanel(EditorPanel parent)
    {

        _parent = parent;

        Initialize();

    }

    #endregion

    #region Properties

    public ExpressionEditorPanelTheme Theme
    {
        get { return _parent.Theme; }
    }

    public ExpressionItemManager Help
    {
        get { return _parent.ThemeSource; }
    }

    internal ScrollBarArrowPanel[] Panes
    {
        // Builds a new array on each call, with the item pane first and the category pane second.
        get { return new ScrollBarArrowPanel[] { _itemPane, _categoryPane }; }
    }

    #endregion

    #region Methods

    private void Initialize()
    {
        Style = new Style();
        Style.Border = Theme.Operands.Border;
        Style.BorderColor = Theme.Operands.BorderColor;
        Style.Corners = (Corners)Theme.Operands.Corners;

        _categoryList = new CategoryListPanel(this);
        _categoryList.Focusable = true;
        _categoryList.ShowFocusRectangle = false;
        _categoryList.ItemSelected += categorySelectionChanged;

        _categoryPane = new ScrollBarArrowPanel();
        _categoryPane.ContentElement = _categoryList;
        _categoryPane.Style = new Style(); ;
        _categoryPane.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _categoryPane.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        // The category pane takes only the left corners and the item pane only the right ones, so
        // the two panes fill one rounded frame and meet along square inner edges.
        _categoryPane.Style.Corners = new Corners(Theme.Operands.GetStyle().Corners.LeftTop, 0, Theme.Operands.GetStyle().Corners.LeftBottom, 0);
        this.Children.Add(_categoryPane);

        _splitter = new SplitterElement(this) { Orientation = System.Windows.Forms.Orientation.Vertical };

        _splitter.DragMoved += splitterDragMoved;
        this.Children.Add(_splitter);

        _itemList = new ItemList(this);
        _itemList.Focusable = true;
        _itemList.ShowFocusRectangle = false;
        _itemList.ItemSelected += this.itemControlSelectionChanged;

        _itemPane = new ScrollBarArrowPanel();
        _itemPane.ContentElement = _itemList;
        _itemPane.Style = new Style();
        _itemPane.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _itemPane.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        _itemPane.Style.Corners = new Corners(0, Theme.Operands.GetStyle().Corners.RightTop, 0, Theme.Operands.GetStyle().Corners.RightBottom);
        this.Children.Add(_itemPane);
    }

    public void Dispose()
    {
        if (_categoryList != null)
        { _categoryList.ItemSelected -= categorySelectionChanged; }

        if (_itemList != null)
        { _itemList.ItemSelected -= itemControlSelectionChanged; }

        if (_splitter != null)
        { _splitter.DragMoved -= splitterDragMoved; }
    }

    #region Event

    private void splitterDragMoved(object sender, SplitterDragEventArgs e)
    {

        // Under RightToLeft each drag distance is negated before it is added. For example,
        // gridPos.X 10 and a drag of 5 give 15 left to right, or 5 right to left.
        int v = this.RightToLeft ? -1 : 1;
        gridPos = new System.Drawing.Point(
            gridPos.X + v * e.Position.X,
            gridPos.Y + v * e.Position.Y);

        // Marks the panel dirty so that LayoutChildren works out the pane widths again.
        this.SetDirty();
    }

    private void categorySelectionChanged(object sender, CategorySelectedEventArgs e)
    {
        // Each case loads the list from the ExpressionItemManager property named for its
        // category; any other type (the Functions category) loads all functions.
        switch (e.ItemType)
        {
            case ItemType.AggregateFuncs:
                // When Help is null every case assigns null, which empties the item list. Choosing
                // the same category again passes the same list instance, which ItemList does not
                // rebuild.
                _itemList.Items = Help?.AggregateFunctionItems;
                return;
            case ItemType.Constant:
                _itemList.Items = Help?.ConstantItems;
                return;
            case ItemType.DateTimeFuncs:
                _itemList.Items = Help?.DateTimeFunctionItems;
                return;
            case ItemType.Field:
                _itemList.Items = Help?.FieldItems;
                return;
            case ItemType.LogicalFuncs:
                _itemList.Items = Help?.LogicalFunctionItems;
                return;
            case ItemType.MathFuncs:
                _itemList.Items = Help?.MathFunctionItems;
                return;
            case ItemType.Operator:
                _itemList.Items = Help?.OperatorItems;
                return;
            case ItemType.ConvertFuncs:
                _itemList.Items = Help?.ConvertFunctionItems;
                return;
            case ItemType.TextFuncs:
                _itemList.Items = Help?.TextFunctionItems;
                return;
            default:
                _itemList.Items = Help?.FunctionItems;
                return;
        }
    }


    private void itemControlSelectionChanged(object sender, ItemSelectedEventArgs e)
    {
        string val = string.Empty;
        // Item types whose numeric value is above 8 get a bulleted list of the arguments flagged
        // IsShowDescription, each line written as Name - Description.
        if ((int)e.Item.ItemType > 8)
        {
            System.Collections.Generic.List<Argument> args = e.Item.Arguments;
            val = "<br>";
            foreach(Argument arg in args)
            {
                if (arg.IsShowDescription)
                {
                    val += string.Format("<font style=\"margin-left:10px;\">&#8226;</font> {0} - {1}<br>", arg.Name, arg.Description);
                }
            }
        }

        // An item with Definition Abs(x), Description Absolute value and no argument list gives
        // "<b>Abs(x)</b><br>Absolute value".
        _parent.Description = string.Format("<b>{0}</b><br>{1}{2}",e.Item.Definition, e.Item.Description,val);
    }


    public void ClearItems()
    {
        // Rebuilds the categories and empties the item list.
        _categoryList.BuildCategories();

        _itemList.Items = null;
    }

    public void FocusCategories()
    {
        if (_categoryList.IsNavigable)
        {
            _categoryList.Focus();
            if (_categoryList.SelectedItem == null)
            { _categoryList.SelectItem(_categoryList.ItemPanels[0].ItemList[0]); }
        }
    }

    public void FocusItems()
    {
        if (_itemList.CanFocusItems)
        {
            _itemList.Focus();
            // CanFocusItems has already checked that Items is not empty, so index 0 exists.
            if (_itemList.SelectedItem == null)
            { _itemList.SelectItem(_itemList.Items[0]); }
        }
    }

    public void ResetSplitterStyle()
    {
        _splitter.Style = new Style();
        // The splitter takes its colors from the Description theme, not from Operands.
        _splitter.Style.BackBrush = Theme.Description.GetStyle().BackBrush;
        _splitter.Style.BackColor = Theme.Description.GetStyle().BackColor;
    }

    #region UpdateStyle

    /// <summary>
    /// Repeats the styling done in Initialize with fresh pane styles, adds the scrollbar styles,
    /// then restyles both lists.
    /// </summary>
    public void UpdateStyle()
    {
        Style.Border = Theme.Operands.Border;
        Style.BorderColor = Theme.Operands.BorderColor;
        Style.Corners = (Corners)Theme.Operands.Corners;

        _itemPane.Style = new Style();
        _itemPane.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _itemPane.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        _itemPane.Style.Corners = new Corners(0, Theme.Operands.GetStyle().Corners.RightTop, 0, Theme.Operands.GetStyle().Corners.RightBottom);
        _itemPane.ApplyScrollBarStyle(Theme.Operands);

        _categoryPane.Style = new Style();
        _categoryPane.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _categoryPane.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        _categoryPane.Style.Corners = new Corners(Theme.Operands.GetStyle().Corners.LeftTop, 0, Theme.Operands.GetStyle().Corners.LeftBottom, 0);
        _categoryPane.ApplyScrollBarStyle(Theme.Operands);

        _itemList.UpdateStyle();
        _categoryList.UpdateStyle();

        SetDirty(true);
    }

    #endregion// UpdateStyle

    protected override void LayoutChildren(Graphics g)
    {
        // Every visible child is laid out first; the width split below runs only while the panel
        // is dirty.
        foreach (Element e in this.Children)
        { if (e.Visible) { e.Layout(g); } }

        if (IsDirty)
        {
            // At a DPI scale of 1, a Width of 410 with a splitter of 6 and a border width of 4
            // leaves 400. Half of that is 200, and a gridPos.X of 50 makes the category pane 250.
            int parentSizew = Width - _splitter.SplitterSize - DpiScaler.ScaleInt(Theme.Operands.Border.Width);

            int setSizew = parentSizew / 2;

            int newWidth = setSizew + gridPos.X;
            // The category pane is kept between no width and the space available, however far the
            // splitter is dragged.
            if (newWidth > parentSizew)
            { newWidth = parentSizew; }
            if (newWidth < 0)
            { newWidth = 0; }

            IWidthAdjustable widthAdjustable = _categoryPane.ContentElement as IWidthAdjustable;
            if (widthAdjustable != null)
            {
                // The list is fitted to the pane width minus the vertical scrollbar when that bar
                // is visible.
                int offsetWith = _categoryPane.ScrollBarVertical.IsVisible ? _categoryPane.ScrollBarVertical.Width : 0;
                widthAdjustable.FitWidth(newWidth - offsetWith);
            }

            _categoryPane.Width = newWidth;
            _categoryPane.Height = Height - DpiScaler.ScaleInt(Theme.Operands.Border.Height);

            // The item pane takes what remains: 410 - 250 - 6 - 4 = 150 in the example above.
            newWidth = Width - _categoryPane.Width - _splitter.SplitterSize - DpiScaler.ScaleInt(Theme.Operands.Border.Width);
            widthAdjustable = _itemPane.ContentElement as IWidthAdjustable;
            if (widthAdjustable != null)
            {
                int offsetWith = _itemPane.ScrollBarVertical.IsVisible ? _itemPane.ScrollBarVertical.Width : 0;
                widthAdjustable.FitWidth(newWidth - offsetWith);
            }

            _itemPane.Width = newWidth;
            _itemPane.Height = Height - DpiScaler.ScaleInt(Theme.Operands.Border.Height);
            // The base layout runs only inside the dirty branch.
            base.LayoutChildren(g);
        }
    }


    #endregion// Event

    #endregion// Methods


}
