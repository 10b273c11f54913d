using C1.Framework;
using System;
using System.Collections.Generic;
using C1.ExpressionEditor.Engine;
using System.Drawing;
using C1.Win.ExpressionEditor.UI;

/// <summary>
/// Two panes split by a draggable splitter: categories on one side, their items on the other.
/// </summary>
internal class OperandsPanel : RowPanel, IDisposable, IExpressionPanel
{
    #region Field

    EditorPanel _parent;
    CategoryListPanel _smLstBox;
    ItemList _hiLstBox;
    ScrollBarArrowPanel _itempanel;
    ScrollBarArrowPanel _snypanel;
    SplitterElement _sw;
    System.Drawing.Point gridPos;

    #endregion

    #region Constructors

    public OperandsPanel(EditorPanel parent)
    {

        _parent = parent;

        initialzed();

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

    /// <summary>
    /// Item pane first, category pane second.
    /// </summary>
    internal ScrollBarArrowPanel[] Panes
    {
        get { return new ScrollBarArrowPanel[] { _itempanel, _snypanel }; }
    }

    #endregion

    #region Methods

    private void initialzed()
    {
        Style = new Style();
        Style.Border = Theme.Operands.Border;
        Style.BorderColor = Theme.Operands.BorderColor;
        Style.Corners = (Corners)Theme.Operands.Corners;

        _smLstBox = new CategoryListPanel(this);
        CategoryListPanel silb = _smLstBox;
        silb.Focusable = true;
        silb.ShowFocusRectangle = false;
        silb.ItemSelected += siteitemControlSelectionChanged;

        _snypanel = new ScrollBarArrowPanel();
        _snypanel.ContentElement = _smLstBox;
        _snypanel.Style = new Style(); ;
        _snypanel.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _snypanel.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        // The category pane keeps only the left corners and the item pane only the right, so
        // together they match the outer rounding.
        _snypanel.Style.Corners = new Corners(Theme.Operands.GetStyle().Corners.LeftTop, 0, Theme.Operands.GetStyle().Corners.LeftBottom, 0);
        this.Children.Add(_snypanel);

        _sw = new SplitterElement(this) { Orientation = System.Windows.Forms.Orientation.Vertical };

        _sw.DragMoved += swSizeChanged;
        this.Children.Add(_sw);

        _hiLstBox = new ItemList(this);
        ItemList hilb = _hiLstBox;
        hilb.Focusable = true;
        hilb.ShowFocusRectangle = false;
        hilb.ItemSelected += this.itemControlSelectionChanged;

        _itempanel = new ScrollBarArrowPanel();
        _itempanel.ContentElement = _hiLstBox;
        _itempanel.Style = new Style();
        _itempanel.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _itempanel.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        _itempanel.Style.Corners = new Corners(0, Theme.Operands.GetStyle().Corners.RightTop, 0, Theme.Operands.GetStyle().Corners.RightBottom);
        this.Children.Add(_itempanel);
    }

    public void Dispose()
    {
        if (_smLstBox != null)
        { _smLstBox.ItemSelected -= siteitemControlSelectionChanged; }

        if (_hiLstBox != null)
        { _hiLstBox.ItemSelected -= itemControlSelectionChanged; }

        if (_sw != null)
        { _sw.DragMoved -= swSizeChanged; }
    }

    #region Event

    private void swSizeChanged(object sender, SplitterDragEventArgs e)
    {

        // In right-to-left layout the drag offset is reversed so the splitter follows the mouse.
        int v = this.RightToLeft ? -1 : 1;
        // gridPos.X adds up all drags, moving the category pane's width from its half-width start.
        gridPos = new System.Drawing.Point(
            gridPos.X + v * e.Position.X,
            gridPos.Y + v * e.Position.Y);

        this.SetDirty();
    }

    private void siteitemControlSelectionChanged(object sender, CategorySelectedEventArgs e)
    {
        // Each case loads the list from the matching ExpressionItemManager property; the case
        // labels and the loaded lists must be kept paired exactly as they are.
        switch (e.ItemType)
        {
            case ItemType.AggregateFuncs:
                _hiLstBox.Items = Help?.FieldItems;
                return;
            case ItemType.Constant:
                _hiLstBox.Items = Help?.MathFunctionItems;
                return;
            case ItemType.DateTimeFuncs:
                _hiLstBox.Items = Help?.DateTimeFunctionItems;
                return;
            case ItemType.Field:
                _hiLstBox.Items = Help?.FunctionItems;
                return;
            case ItemType.LogicalFuncs:
                _hiLstBox.Items = Help?.ConvertFunctionItems;
                return;
            case ItemType.MathFuncs:
                _hiLstBox.Items = Help?.ConstantItems;
                return;
            case ItemType.Operator:
                _hiLstBox.Items = Help?.LogicalFunctionItems;
                return;
            case ItemType.ConvertFuncs:
                _hiLstBox.Items = Help?.OperatorItems;
                return;
            case ItemType.TextFuncs:
                _hiLstBox.Items = Help?.AggregateFunctionItems;
                return;
            default:
                _hiLstBox.Items = Help?.TextFunctionItems;
                return;
        }
    }


    private void itemControlSelectionChanged(object sender, ItemSelectedEventArgs e)
    {
        string val = string.Empty;
        // Item types numbered above 8 also get a bulleted list of arguments that allow a
        // description; the others show definition and description only.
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

        // Builds bold definition, line break, description, then any argument lines.
        _parent.Description = string.Format("<b>{0}</b><br>{1}{2}",e.Item.Definition, e.Item.Description,val);
    }


    public void ClearItems()
    {
        _smLstBox.BuildCategories();

        _hiLstBox.Items = null;
    }

    /// <summary>
    /// Assumes the first panel has at least one item when none is selected; IsNavigable alone does
    /// not show this.
    /// </summary>
    public void FocusCategories()
    {
        if (_smLstBox.IsNavigable)
        {
            _smLstBox.Focus();
            if (_smLstBox.SelectedItem == null)
            { _smLstBox.SelectItem(_smLstBox.ItemPanels[0].ItemList[0]); }
        }
    }

    public void FocusItems()
    {
        if (_hiLstBox.CanFocusItems)
        {
            _hiLstBox.Focus();
            // Safe to index Items[0] because CanFocusItems requires a non-empty list.
            if (_hiLstBox.SelectedItem == null)
            { _hiLstBox.SelectItem(_hiLstBox.Items[0]); }
        }
    }

    public void ResetSplitterStyle()
    {
        _sw.Style = new Style();
        _sw.Style.BackBrush = Theme.Description.GetStyle().BackBrush;
        _sw.Style.BackColor = Theme.Description.GetStyle().BackColor;
    }

    #region UpdateStyle

    public void UpdateStyle()
    {
        Style.Border = Theme.Operands.Border;
        Style.BorderColor = Theme.Operands.BorderColor;
        Style.Corners = (Corners)Theme.Operands.Corners;

        _itempanel.Style = new Style();
        _itempanel.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _itempanel.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        _itempanel.Style.Corners = new Corners(0, Theme.Operands.GetStyle().Corners.RightTop, 0, Theme.Operands.GetStyle().Corners.RightBottom);
        _itempanel.ApplyScrollBarStyle(Theme.Operands);

        _snypanel.Style = new Style();
        _snypanel.Style.BackBrush = Theme.Operands.GetStyle().BackBrush;
        _snypanel.Style.BackColor = Theme.Operands.GetStyle().BackColor;
        _snypanel.Style.Corners = new Corners(Theme.Operands.GetStyle().Corners.LeftTop, 0, Theme.Operands.GetStyle().Corners.LeftBottom, 0);
        _snypanel.ApplyScrollBarStyle(Theme.Operands);

        _hiLstBox.UpdateStyle();
        _smLstBox.UpdateStyle();

        SetDirty(true);
    }

    #endregion// UpdateStyle

    protected override void LayoutChildren(Graphics g)
    {
        // Children are laid out first so their scroll bar visibility is known before the widths
        // below are computed.
        foreach (Element e in this.Children)
        { if (e.Visible) { e.Layout(g); } }

        if (IsDirty)
        {
            // Example: width 400, splitter 4 and border 2 give 394, so each pane starts at 197
            // before any drag.
            int parentSizew = Width - _sw.SplitterSize - DpiScaler.ScaleInt(Theme.Operands.Border.Width);

            int setSizew = parentSizew / 2;

            int newWidth = setSizew + gridPos.X;
            // The category pane is capped at the space available but has no lower limit; a large
            // leftward drag can make it negative.
            if (newWidth > parentSizew)
            { newWidth = parentSizew; }

            IWidthAdjustable _boxEX = _snypanel.ContentElement as IWidthAdjustable;
            if (_boxEX != null)
            {
                // The content width excludes a visible vertical scroll bar so items are not drawn
                // beneath it.
                int offsetWith = _snypanel.ScrollBarVertical.IsVisible ? _snypanel.ScrollBarVertical.Width : 0;
                _boxEX.FitWidth(newWidth - offsetWith);
            }

            _snypanel.Width = newWidth;
            _snypanel.Height = Height - DpiScaler.ScaleInt(Theme.Operands.Border.Height);

            // The item pane gets whatever remains after the category pane, the splitter and the
            // border.
            newWidth = Width - _snypanel.Width - _sw.SplitterSize - DpiScaler.ScaleInt(Theme.Operands.Border.Width);
            _boxEX = _itempanel.ContentElement as IWidthAdjustable;
            if (_boxEX != null)
            {
                int offsetWith = _itempanel.ScrollBarVertical.IsVisible ? _itempanel.ScrollBarVertical.Width : 0;
                _boxEX.FitWidth(newWidth - offsetWith);
            }

            _itempanel.Width = newWidth;
            _itempanel.Height = Height - DpiScaler.ScaleInt(Theme.Operands.Border.Height);
            base.LayoutChildren(g);
        }
    }


    #endregion// Event

    #endregion// Methods


}
