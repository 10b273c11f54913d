/*
 * Shows the expression editor's categories as a vertical list of collapsible groups, with one
 * selected entry tracked across all of them. CategoryListPanel reads the model's categories
 * through its OperandsPanel and creates one CategoryPanel for each top-level category. Each
 * CategoryPanel holds a header ItemPanel followed by its nested subcategories, flattened into
 * further ItemPanels and indented by depth. Mouse clicks and keyboard moves both end in
 * CategoryListPanel.SelectItem, which marks the chosen item pressed, scrolls it into view and
 * raises ItemSelected. A group is expanded or collapsed through CategoryPanel, whether from the
 * header's ExpandButton or from the keyboard, and CategoryPanel keeps the button image in step.
 */
using System;

using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using C1.Framework;
using C1.ExpressionEditor.Engine;
using C1.Win.ExpressionEditor.Model;
using C1.Win.ExpressionEditor.UI;

internal class CategoryListPanel : C1.Framework.ColumnPanel, IWidthAdjustable, IExpressionPanel
{
    /// <summary>
    /// One entry per top-level model category, in model order; BuildCategories keeps it in step
    /// with Children.
    /// </summary>
    private List<CategoryPanel> m_Categories;
    /// <summary>
    /// The one item shown pressed across all groups; null until something is selected and again
    /// after a rebuild.
    /// </summary>
    private ItemPanel m_SelectedItem;
    /// <summary>
    /// Source of the theme and the model, and the target of Tab focus.
    /// </summary>
    private OperandsPanel m_OperandsPanel;

    public CategoryListPanel(OperandsPanel operandsPanel)
    {
        m_Categories = new List<CategoryPanel>();
        m_OperandsPanel = operandsPanel;
        BuildCategories();
    }

    public event EventHandler<CategorySelectedEventArgs> ItemSelected;
    protected void OnItemSelected(object sender, CategorySelectedEventArgs e)
    {
        // The sender argument is ignored; listeners receive this panel as sender.
        EventHandler<CategorySelectedEventArgs> handler = ItemSelected;
        if (handler != null)
            handler(this, e);
    }

    public bool IsNavigable
    {
        get
        {
            // Keyboard navigation needs at least one group to move within.
            return IsFocusable && m_Categories != null && m_Categories.Count > 0;
        }
    }

    public List<CategoryPanel> ItemPanels
    {
        get { return m_Categories; }
    }

    public ItemPanel SelectedItem
    {
        get { return m_SelectedItem; }
    }

    public ExpressionEditorPanelTheme Theme
    {
        get { return m_OperandsPanel.Theme; }
    }

    public ExpressionItemManager Model
    {
        get { return m_OperandsPanel.Help; }
    }

    public void UpdateStyle()
    {
        foreach (CategoryPanel item in ItemPanels)
        {
            item.UpdateStyle();
        }
        this.SetDirty(true);
    }
    public void SelectItem(ItemPanel itemPanel)
    {
        // Selecting the current item again does nothing, so no duplicate ItemSelected is raised;
        // this also makes the closing SelectItem call in OnKeyDown harmless when a key leaves the
        // selection unchanged.
        if (m_SelectedItem != itemPanel)
        {
            m_SelectedItem = itemPanel;
            // Each group unpresses all of its rows except the chosen one, so one item stays
            // pressed across the whole list.
            foreach (CategoryPanel item in ItemPanels)
            {
                item.HighlightItem(itemPanel);
            }

            // Scrolling only happens when this panel sits inside a ScrollablePanel.
            var parent = this.GetParentOfType(typeof(ScrollablePanel)) as ScrollablePanel;
            if (parent != null)
                parent.ScrollIntoView(itemPanel);

            OnItemSelected(this, new CategorySelectedEventArgs(itemPanel.ItemType));
        }

    }

    /// <summary>
    /// Gives every row the same width: the larger of the offered width and the widest measured
    /// content of any group. For example, an offered 120 with groups measuring 90 and 150 gives 150
    /// for every row.
    /// </summary>
    public void FitWidth(int width)
    {
        int calWidth = width;
        foreach (CategoryPanel item in ItemPanels)
        {
            calWidth = Math.Max(calWidth, item.ContentWidth);
        }

        Width = calWidth;

        foreach (CategoryPanel item in ItemPanels)
        {
            item.SetChildrenWidth(calWidth);
        }
    }

    /// <summary>
    /// Adds the category's own entry at the given depth, then recurses into its subcategories one
    /// level deeper, flattening the tree depth-first into a single group; e.g. A with child B and
    /// grandchild C yields rows A(1), B(2), C(3). Entries are added only while the group panel is
    /// enabled.
    /// </summary>
    private void AddCategory(CategoryPanel category, ExpressionItemCategory item, int level)
    {

        if (category.Enabled)
        { category.AddItem(item.Text, (C1.ExpressionEditor.Engine.ItemType)item.Type, level); }

        foreach (ExpressionItemCategory child in item.SubCategories)
        {
            AddCategory(category, child, level + 1);
        }
    }

    /// <summary>
    /// Discards all groups and the selection, then builds one CategoryPanel per top-level model
    /// category; each group starts collapsed because AddItem hides every row after the first.
    /// </summary>
    internal void BuildCategories()
    {
        m_SelectedItem = null;
        m_Categories.Clear();
        Children.Clear();

        foreach (ExpressionItemCategory item in Model.Categories)
        {
            CategoryPanel category = new CategoryPanel(this);
            AddCategory(category, item, 1);
            // Styling after all rows exist gives the header its theme images and computes
            // ContentWidth from every row's text.
            category.UpdateStyle();

            m_Categories.Add(category);
            Children.Add(category);
        }

    }

    #region Handle Keys
    /// <summary>
    /// Claims every key except Shift+Tab, so arrows, Tab and Enter reach OnKeyDown while Shift+Tab
    /// still moves focus out of the panel.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        switch (keyData)
        {
            
            case Keys.Tab | Keys.Shift:
                return false;
            default:
                return true;
        }
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        // Keys do nothing until an item is selected; navigation always starts from the selected
        // item.
        if (ItemPanels.Count > 0 && m_SelectedItem != null)
        {
            // i is the group holding the selection and j its row in that group; row 0 is the group
            // header.
            int i = ItemPanels.FindIndex(x => x.ItemList.Contains(m_SelectedItem));
            int j = ItemPanels[i].ItemList.IndexOf(m_SelectedItem);

            ItemPanel selectNew = m_SelectedItem;
            switch (e.KeyCode)
            {
                case Keys.Tab:
                    m_OperandsPanel.FocusItems();
                    break;
                case Keys.Down:
                    CategoryPanel currCategory = ItemPanels[i];
                    // Down leaves a group from its last row, or from the header of a collapsed
                    // group, and lands on the next group's header; on the last group it stays put.
                    // Otherwise an expanded group steps to its next row, e.g. in a 3-row group row
                    // 1 goes to row 2 and row 2 goes to the next header.
                    if (j == (currCategory.ItemList.Count - 1) || (!currCategory.IsExpanded && j == 0))
                    {
                        if ((ItemPanels.Count - 1) > i)
                            selectNew = (ItemPanels[i + 1].ItemList[0]);
                    }
                    else if (currCategory.IsExpanded)
                    {
                        selectNew = (currCategory.ItemList[j + 1]);
                    }
                    break;
                case Keys.Up:
                    // Up from a header goes to the previous group's last row if that group is
                    // expanded, else to its header; from any other row it steps back one row.
                    if (j == 0)
                    {
                        if (i > 0)
                        {
                            if (ItemPanels[i - 1].IsExpanded)
                            {
                                selectNew = (ItemPanels[i - 1].ItemList[ItemPanels[i - 1].ItemList.Count - 1]);
                            }
                            else
                                selectNew = (ItemPanels[i - 1].ItemList[0]);
                        }
                    }
                    else
                    {
                        selectNew = (ItemPanels[i].ItemList[j - 1]);
                    }
                    break;
                // PageUp jumps to the first group's header; PageDown jumps to the last row of the
                // last group.
                case Keys.PageUp:
                    selectNew = (ItemPanels[0].ItemList[0]);
                    break;
                case Keys.PageDown:
                    selectNew = (ItemPanels[ItemPanels.Count - 1].ItemList[ItemPanels[ItemPanels.Count - 1].ItemList.Count - 1]);
                    break;
                // Right, Left and Enter act only on a header: Right expands, Left collapses and
                // Enter toggles, while the selection stays on the header.
                case Keys.Right:
                    if (j == 0)
                    {
                        CategoryPanel cateogry = ItemPanels[i];
                        if (!cateogry.IsExpanded)
                            cateogry.Expand();
                    }
                    break;
                case Keys.Left:
                    if (j == 0)
                    {
                        CategoryPanel cateogry = ItemPanels[i];
                        if (cateogry.IsExpanded)
                            cateogry.Collapse();
                    }
                    break;
                case Keys.Enter:
                    if (j == 0)
                    {
                        CategoryPanel cateogry = ItemPanels[i];
                        if (cateogry.IsExpanded)
                            cateogry.Collapse();
                        else
                            cateogry.Expand();
                    }
                    break;
                // End and Home are accepted but do nothing.
                case Keys.End:
                    break;
                case Keys.Home:
                    break;
            }

            SelectItem(selectNew);
        }
    }
    #endregion
}

/// <summary>
/// Carries the ItemType of the newly selected row to ItemSelected listeners.
/// </summary>
internal class CategorySelectedEventArgs : EventArgs
{
    public CategorySelectedEventArgs(C1.ExpressionEditor.Engine.ItemType itemType)
    {
        ItemType = itemType;
    }

    private C1.ExpressionEditor.Engine.ItemType m_ItemType;
    public C1.ExpressionEditor.Engine.ItemType ItemType
    {
        get { return m_ItemType; }
        private set { m_ItemType = value; }
    }
}

/// <summary>
/// One collapsible group: row 0 is the header, and the rows after it are the nested entries, hidden
/// while collapsed.
/// </summary>
internal class CategoryPanel : C1.Framework.ColumnPanel, IExpressionPanel
{
    private List<ItemPanel> m_CategoryItems;
    /// <summary>
    /// Widest row text plus style padding, margins and border; UpdateStyle recomputes it and
    /// CategoryListPanel.FitWidth reads it.
    /// </summary>
    private int m_CalWidth;
    private CategoryListPanel m_ItemsPanel;
    /// <summary>
    /// Starts false, matching the hidden rows that AddItem creates.
    /// </summary>
    private bool m_IsExpanded;

    public CategoryPanel(CategoryListPanel itemsPanel)
    {
        m_CategoryItems = new List<ItemPanel>();
        m_ItemsPanel = itemsPanel;

    }



    public List<ItemPanel> ItemList
    {
        get
        {
            return m_CategoryItems;
        }
    }

    public int ContentWidth
    {
        get { return m_CalWidth; }
    }


    public ExpressionEditorPanelTheme Theme
    {
        get { return m_ItemsPanel.Theme; }
    }

    public bool IsExpanded
    {
        get { return m_IsExpanded; }
        private set { m_IsExpanded = value; }
    }

    public void UpdateStyle()
    {
        ExpandCollapseImageStyle stile = new ExpandCollapseImageStyle();
        Theme.Operands.ApplyToStyle(stile);

        stile.Border = new Thickness(0);
        // The hot, pressed and hot-pressed states copy the normal padding, margins and font, so
        // hovering or selecting a row does not change its size or text metrics.
        stile.Hot.Padding = stile.Padding;
        stile.Hot.Margins = stile.Margins;
        stile.Hot.Font = stile.Font;

        stile.Pressed.Padding = stile.Padding;
        stile.Pressed.Margins = stile.Margins;
        stile.Pressed.Font = stile.Font;

        stile.HotPressed.Padding = stile.Padding;
        stile.HotPressed.Margins = stile.Margins;
        stile.HotPressed.Font = stile.Font;

        stile.Hot.Corners = (Corners)Theme.Operands.Items.Corners;
        stile.Pressed.Corners = (Corners)Theme.Operands.Items.Corners;
        stile.HotPressed.Corners = (Corners)Theme.Operands.Items.Corners;
        stile.Corners = (Corners)Theme.Operands.Items.Corners;

        stile.CollapseImage = Theme.Operands.Items.Collapse;
        stile.ExpandImage = Theme.Operands.Items.Expand;
        int tWidth = 0;
        foreach (ItemPanel item in ItemList)
        {
            item.ApplyStyle(stile);
            // Falls back to the default control font when a row's style has none.
            tWidth = Math.Max(tWidth, System.Windows.Forms.TextRenderer.MeasureText(item.Text, item.Style.Font ?? System.Windows.Forms.Control.DefaultFont).Width);
        }
        // E.g. a widest text of 80 with a padding width of 8 and a margins width of 4 gives 92;
        // the border adds nothing because it was set to zero above.
        m_CalWidth = tWidth + stile.Padding.Width + stile.Margins.Width + stile.Border.Width;
        this.SetDirty(true);
    }

    public void SetChildrenWidth(int width)
    {
        int count = Children.Count;
        for (int i = 0; i < count; i++)
        {
            Children[i].Width = width;
        }
    }

    public void SelectItem(ItemPanel itemPanel)
    {
        m_ItemsPanel.SelectItem(itemPanel);
    }

    /// <summary>
    /// Presses only the given row; when the item belongs to another group, every row here is
    /// unpressed.
    /// </summary>
    public void HighlightItem(ItemPanel itemPanel)
    {
        foreach (ItemPanel item in ItemList)
        {
            if (item != itemPanel)
                item.IsPressed = false;
            else
                item.IsPressed = true;
        }
    }



    /// <summary>
    /// Appends a row that starts hidden unless it is the first; adding the second row gives the
    /// header its expand button, so single-row groups get none.
    /// </summary>
    public void AddItem(string megaName, C1.ExpressionEditor.Engine.ItemType controlType, int level)
    {
        ItemPanel item = new ItemPanel(this, megaName, controlType, level);

        Children.Add(item);
        m_CategoryItems.Add(item);

        int count = Children.Count;
        if (count > 1)
        {
            Children[count - 1].Visible = false;

            if (count == 2)
            {
                ((ItemPanel)Children[0]).AddExpandButton();
            }
        }
    }

    /// <summary>
    /// Shows every row and sets the height to the header's height times the row count, e.g. 4 rows
    /// of 20 give 80. Updating the header button keeps its image and toggle state right when
    /// expansion comes from the keyboard.
    /// </summary>
    public void Expand()
    {
        int count = Children.Count;
        if (count > 1)
        {
            foreach (Element item in Children)
            {
                item.Visible = true;
            }
        }

        Height = Children[0].Height * Children.Count;
        IsExpanded = true;
        m_CategoryItems[0].SetExpandState(IsExpanded);

    }

    /// <summary>
    /// Hides all rows but the header and shrinks the group to the header's height.
    /// </summary>
    public void Collapse()
    {
        int count = Children.Count;
        if (count > 1)
        {
            for (int i = 1; i < count; i++)
            {
                Children[i].Visible = false;
            }
        }

        Height = Children[0].Height;
        IsExpanded = false;
        m_CategoryItems[0].SetExpandState(IsExpanded);
    }
}

/// <summary>
/// Header image that toggles its group; m_Toggle mirrors whether the group is expanded.
/// </summary>
internal class ExpandButton : C1.Framework.ImageElement
{
    private bool m_Toggle;
    private CategoryPanel m_CategoryPanel;

    /// <summary>
    /// Theme images set by ApplyImages; while these are null, SetExpanded uses the built-in
    /// resources.
    /// </summary>
    private System.Drawing.Image m_Open;
    private System.Drawing.Image m_Close;


    public ExpandButton(CategoryPanel category)
    {
        m_Toggle = false;
        m_CategoryPanel = category;
        HitTestable = true;
        // Before any toggle, the theme's expand image is shown, or the built-in open image when
        // the theme has none.
        Image image = m_CategoryPanel.Theme?.Operands.Items.Expand;
        if (image == null)
            image = C1.Win.ExpressionEditor.Properties.Resources.ExpandButtonOpen;
        Image = image;

        Style = new Style();
        Style.ImageAlignment = ImageAlignment.Center;
    }

    public void Toggle()
    {
        // The new state is recorded first, then the group is expanded or collapsed; that calls
        // SetExpanded again with the same value, which only sets the image again.
        SetExpanded(!m_Toggle);

        if (m_Toggle)
            m_CategoryPanel.Expand();
        else
            m_CategoryPanel.Collapse();
    }


    public void SetExpanded(bool toggled)
    {
        m_Toggle = toggled;

        // An expanded group shows the collapse image, and a collapsed group shows the expand
        // image.
        if (m_Toggle)
            Image = m_Close == null ? C1.Win.ExpressionEditor.Properties.Resources.ExpandButtonClose : m_Close;
        else
            Image = m_Open == null ? C1.Win.ExpressionEditor.Properties.Resources.ExpandButtonOpen : m_Open;
    }

    public override void OnClick(EventArgs e)
    {
        base.OnClick(e);

        Toggle();
    }

    internal void ApplyImages(ExpandCollapseImageStyle style)
    {
        m_Close = style.CollapseImage;
        m_Open = style.ExpandImage;

    }
}

/// <summary>
/// One row: a two-column grid whose first cell holds the indent or the expand button and whose
/// second cell holds the entry text.
/// </summary>
internal class ItemPanel : C1.Framework.GridPanel
{
    private C1.ExpressionEditor.Engine.ItemType m_ItemType;
    private CategoryPanel m_CategoryPanel;
    private TextElement m_TextElement;
    private ExpandButton m_ToggleImage;

    public ItemPanel(CategoryPanel category, string megaName, C1.ExpressionEditor.Engine.ItemType controlType, int level)
    {
        m_CategoryPanel = category;
        m_ItemType = controlType;
        m_TextElement = new TextElement(megaName);
        m_TextElement.Style = new Style();

        // Text stays on one line, so the single-line widths measured in UpdateStyle match what is
        // drawn.
        m_TextElement.Style.WordWrap = false;

        HitTestable = true;
        // Column 0 is the indent: depth times the scaled width of the expand image plus 4. With a
        // 16-pixel image at 100% scaling, depth 2 gives 40.
        Columns.Add();
        if (m_ToggleImage != null)
        {
            Columns[0].Width = level * DpiScaler.ScaleInt(m_ToggleImage.Image.Width + 4);
        }
        else
        {
            Columns[0].Width = level * DpiScaler.ScaleInt(C1.Win.ExpressionEditor.Properties.Resources.ExpandButtonOpen.Width + 4);
        }

        Columns.Add();

        Rows.Add();
        this[0, 1].Element = m_TextElement;
    }


    internal void AddExpandButton()
    {
        m_ToggleImage = new ExpandButton(m_CategoryPanel);
        this[0, 0].Element = m_ToggleImage;
    }

    /// <summary>
    /// The null check covers rows that have no expand button.
    /// </summary>
    internal void SetExpandState(bool state)
    {
        ((ExpandButton)this[0, 0].Element)?.SetExpanded(state);
    }

    #region MouseEvent
    public override void OnMouseLeaveHover(EventArgs e)
    {

    }

    public override void OnMouseUp(MouseEventArgs e)
    {

    }

    /// <summary>
    /// A left press selects through the group, so the list panel updates the selection, the
    /// highlighting and the event.
    /// </summary>
    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        if (e.Button == MouseButtons.Left)
            m_CategoryPanel.SelectItem(this);
    }


    /// <summary>
    /// Double-clicking a header toggles its group; rows without a button ignore it.
    /// </summary>
    public override void OnDoubleClick(EventArgs e)
    {
        base.OnDoubleClick(e);
        if (m_ToggleImage != null)
            m_ToggleImage.Toggle();
    }
    #endregion

    public C1.ExpressionEditor.Engine.ItemType ItemType
    {
        get
        {
            return m_ItemType;
        }
    }

    public string Text
    {
        get
        {
            return m_TextElement.Text;
        }

    }

    /// <summary>
    /// Also passes the theme images to the expand button, if this row has one.
    /// </summary>
    internal void ApplyStyle(ExpandCollapseImageStyle style)
    {
        Style = style;
        if (m_ToggleImage != null)
            m_ToggleImage.ApplyImages(style);
    }
}
