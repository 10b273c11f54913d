/*
 * Shows a scrollable list of completion rows and tracks which one is selected. SetItems replaces
 * the rows and keeps the selection by name. The Select methods move the selection by keyboard or
 * by prefix, and a mouse click on a row's icon or name selects that row. Every change of selection
 * invalidates the old and the new row, so UpdateStyle repaints them with the theme's selected or
 * normal colours, and it raises ItemChosen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class CompletionPopup : ScrollBarArrowPanel
{
    private CompletionItemList m_bodyPanel;
    private CompletionItemRow m_selectedItem;
    /// <summary>
    /// Caps the number of rows GetPreferredHeight makes room for; longer lists scroll.
    /// </summary>
    private int m_itemsVisible = 9;

    private int m_width = 200;

    /// <summary>Occurs when the expression editor item is selected.</summary>
    public event EventHandler ItemChosen;

    public CompletionPopup()
        : base()
    {
        this.m_bodyPanel = new CompletionItemList();
        this.ContentElement = this.m_bodyPanel;
        this.ScrollBars = ScrollBars.Vertical;
    }

    /// <summary>Raises the <see cref="E:ItemChosen" /> event.</summary>
    /// <param name="e">The <see cref="T:System.EventArgs" /> instance containing the event data.</param>
    public void OnItemSelected(EventArgs e)
    {
        ItemChosen?.Invoke(this, e);
    }

    internal ExpressionEditorTheme m_theme;

    public ExpressionEditorTheme Theme
    {
        get
        {
            return this.m_theme;
        }
        set
        {
            this.m_theme = value;
        }
    }

    /// <summary>
    /// True only for an element directly inside a row (its icon or name), not for the row itself.
    /// </summary>
    public bool IsItemElement(Element element)
    {
        if (element != null && element.Parent is CompletionItemRow)
        {
            return true;
        }
        return false;
    }

    public int MaxHeight
    {
        get
        {
            return this.m_width;
        }
    }

    public int SelectedIndex
    {
        get
        {
            // Position in the displayed children, or -1 when nothing is selected or the selected
            // row is not shown.
            return m_bodyPanel.Children.IndexOf(SelectedItem);
        }
    }

    public CompletionItemRow SelectedItem
    {
        get
        {
            return this.m_selectedItem;
        }
        set
        {
            // Both the newly selected row and the previous one are invalidated so their colours
            // swap; ItemChosen is raised even when the same row is assigned again.
            CompletionItemRow selectedItem = this.m_selectedItem;
            this.m_selectedItem = value;
            if (this.m_selectedItem != null)
            {
                this.m_selectedItem.Invalidate();
            }
            if (selectedItem != null)
            {
                selectedItem.Invalidate();
            }
            this.OnItemSelected(EventArgs.Empty);
        }
    }

    public void SetItems(List<CompletionItemRow> items)
    {
        m_bodyPanel.Items.Clear();
        m_bodyPanel.Items.AddRange(items);

        // The old row belongs to the replaced list, so it is matched to the new rows by ItemName;
        // with no earlier selection nothing gets selected.
        var oldSelected = this.SelectedItem;
        m_bodyPanel.RefreshChildren();
        this.ApplyItemStyles();

        if (oldSelected != null)
        {
            var toSelect = items.FirstOrDefault(x => x.ItemName == oldSelected.ItemName);
            if (toSelect != null)
            {
                this.SelectedItem = toSelect;
            }
            else
            {
                // no such item - select the first
                this.SelectedItem = items.FirstOrDefault();
            }
        }
    }

    public int GetPreferredHeight()
    {
        var firstItemHeight = 0;
        if (m_bodyPanel.Children.Count > 0)
            firstItemHeight = m_bodyPanel.Children[0].Height;

        // Only the first row's height is used, so all rows are taken to be equally tall. For
        // example, 15 rows of 20 pixels give 20 * 9 plus padding and two border heights, while 4
        // rows give 20 * 4 plus the same.
        return firstItemHeight * (this.m_bodyPanel.Children.Count > m_itemsVisible ? m_itemsVisible : this.m_bodyPanel.Children.Count) + Style.Padding.Height + Style.Border.Height * 2;
    }        

    public void ScrollSelectedIntoView()
    {
        if (SelectedItem != null)
        {
            ScrollablePanel.ScrollIntoView(SelectedItem.IconElement);
        }
    }

    public void SelectItemByPrefix(string s)
    {
        string upperPrefix = s;

        // Selects the first item whose name starts with s, ignoring case under the current
        // culture; with no match it falls back to the first item, and an empty list leaves the
        // selection alone.
        var item = m_bodyPanel.Items.FirstOrDefault(x => x.ItemName.StartsWith(upperPrefix, StringComparison.CurrentCultureIgnoreCase));
        if (item != null)
            this.SelectedItem = item;
        else
        {
            if (m_bodyPanel.Items.Count > 0)
                this.SelectedItem = m_bodyPanel.Items[0];
        }
    }

    public void SelectNext()
    {
        // With no selection SelectedIndex is -1, so this selects the first row; at the last row
        // nothing happens.
        var nextIndex = SelectedIndex + 1;
        if (m_bodyPanel.Items.Count > nextIndex)
        {
            var item = m_bodyPanel.Items[nextIndex];
            // Scrolls before selecting, so the row is already in view when ItemChosen handlers
            // run.
            ScrollablePanel.ScrollIntoView(item.IconElement);
            this.SelectedItem = item;
        }
    }

    public void SelectPrevious()
    {
        // From the first row, or with no selection, the index drops below zero and the selection
        // stays.
        int index = SelectedIndex - 1;
        if (index >= 0)
        {
            var item = m_bodyPanel.Items[index];
            ScrollablePanel.ScrollIntoView(item.IconElement);
            this.SelectedItem = item;
        }
    }

    public void SetWidth(int width)
    {
        m_bodyPanel.Width = width;
    }

    internal void ApplyItemStyles()
    {
        if (Theme != null)
        {
            var itemStyle = this.Theme.PopupItem;
            // Copies the theme's layout values into every row; colours are left to UpdateStyle so
            // they can follow the selection.
            foreach (var child in m_bodyPanel.Items)
            {
                var element = child as Element;
                element.Style.Border = itemStyle.Border;
                element.Style.Margins = itemStyle.Margins;
                element.Style.Padding = itemStyle.Padding;
                element.Style.Font = itemStyle.Font;
                element.Style.Corners = itemStyle.Corners;
            }

            // the color of the scroll bar
            Theme.Popup.ScrollBar.ApplyPanelStyle(this);
        }
    }

    protected override bool UpdateStyle(DynamicStyle s, Element e)
    {
        // Rows take the theme's selected colours when they are the current selection and its
        // normal colours otherwise; every other element goes to the base class.
        if (e is CompletionItemRow)
        {
            var c = (CompletionItemRow)e;
            var itemStyle = Theme.PopupItem;

            // it is selected
            if (c == this.SelectedItem)
            {
                s.ForeColor = itemStyle.Selected.ForeColor;
                s.BackBrushProvider = itemStyle.Selected.GetStyle().BackBrushProvider;
                s.BorderBrush = itemStyle.Selected.GetStyle().BorderBrush;
            }
            else
            {
                s.ForeColor = itemStyle.ForeColor;
                s.BackBrushProvider = itemStyle.GetStyle().BackBrushProvider;
                s.BorderBrush = itemStyle.GetStyle().BorderBrush;
            }

            return true;
        }

        return base.UpdateStyle(s, e);
    }

    #region OnMouseEvents

    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        // A click on a row's icon or name selects the row; any other element that is hit gets the
        // mouse-down passed on.
        var elem = HitTest(e.Location);
        if (IsItemElement(elem))
        {
            this.SelectedItem = (CompletionItemRow)elem.Parent;
        }
        else if (elem != null)
        {
            elem.OnMouseDown(e);
        }
    }

    #endregion
}
