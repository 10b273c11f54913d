/*
 * A vertical list of ItemButtons, one for each ExpressionItem in Items, with single selection,
 * keyboard navigation and insertion of an item's syntax. Setting Items rebuilds all buttons and
 * clears the selection. SelectItem presses the matching button and scrolls it into view. It then
 * raises ItemSelected, which OperandsPanel handles to show the item's description. The owning
 * OperandsPanel sets the width through FitWidth, and LayoutChildren stretches each button to that
 * width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.ExpressionEditor.Engine;
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class ItemList : ColumnPanel, IWidthAdjustable, IExpressionPanel
{

    #region Event

    /// <summary>
    /// Raised only when the selection really changes, and it carries the new item.
    /// </summary>
    public event EventHandler<ItemSelectedEventArgs> ItemSelected;

    #endregion// Event

    #region Field

    /// <summary>
    /// Null after each rebuild until a click or a key selects an item.
    /// </summary>
    ExpressionItem _selectedItem;
    /// <summary>
    /// The owner that supplies Theme and Help and takes focus back on Shift+Tab.
    /// </summary>
    OperandsPanel _dualhierarchicItemPanel;
    /// <summary>
    /// May be null, which leaves the list empty.
    /// </summary>
    List<ExpressionItem> _source;
    /// <summary>
    /// Kept in the same order as _source, so that key navigation can work by index.
    /// </summary>
    List<ItemButton> _eleList;

    #endregion// Field

    #region Constructors

    public ItemList(OperandsPanel dualhierarchicItemPanel)
    {
        _dualhierarchicItemPanel = dualhierarchicItemPanel;

        _eleList = new List<ItemButton>();
    }

    internal void RaiseItemSelected(ExpressionItem selectedItem)
    {
        ItemSelected?.Invoke(this, new ItemSelectedEventArgs(selectedItem));
    }
    #endregion// Constructors

    #region Properties

    public bool CanFocusItems
    {
        // True only with at least one item, so OperandsPanel.FocusItems can select index 0.
        get { return IsFocusable && _source != null && _source.Count > 0; }
    }

    public ExpressionItem SelectedItem
    {
        get { return _selectedItem; }
    }

    public List<ExpressionItem> Items
    {
        get { return _source; }
        set
        {
            // The lists are compared by reference: assigning the same list instance again does not
            // rebuild, even if its contents changed.
            if (_source != value)
            {
                _source = value;
                RebuildButtons();
            }

        }
    }

    public ExpressionEditorPanelTheme Theme
    { get { return _dualhierarchicItemPanel.Theme; } }

    public ExpressionItemManager Help
    {
        get { return _dualhierarchicItemPanel.Help; }
    }

    #endregion// Properties

    #region Methods

    public void FitWidth(int val)
    {
        int selfwidth = val;

        // The width is the larger of the requested value and the widest measured button text. For
        // example, val 120 and a widest text of 150 give 150, so the list can end up wider than
        // requested. Control.DefaultFont is used when a button style has no font.
        foreach (ItemButton element in _eleList)
        { selfwidth = Math.Max(selfwidth, TextRenderer.MeasureText(element.Text, element.Style.Font ?? Control.DefaultFont).Width); }

        if (Width != selfwidth)
        { Width = selfwidth; }
    }

    public void SelectItem(ExpressionItem item)
    {
        // Selecting the item that is already selected does nothing and raises no event.
        if (_selectedItem != item)
        {
            _selectedItem = item;

            foreach (ItemButton element in _eleList)
            {
                if (element.Item != item)
                { element.IsPressed = false; }
                else
                {
                    element.IsPressed = true;
                    // Scrolls within the nearest ScrollablePanel ancestor; when there is none,
                    // nothing scrolls.
                    ScrollablePanel parent = (ScrollablePanel)GetParentOfType(typeof(ScrollablePanel));
                    if (parent != null)
                    { parent.ScrollIntoView(element); }
                }
            }

            RaiseItemSelected(item);
        }
    }

    #region UpdateStyle

    public void UpdateStyle()
    {
        foreach (ItemButton element in _eleList)
        { element.UpdateStyle(); }

        SetDirty(true);
    }

    #endregion// UpdateStyle

    /// <summary>
    /// Wraps the syntax by item type before passing it to Help.RefreshItems. A Field with syntax
    /// Price sends "[Price]", an operator And sends " And ", and any other type sends its syntax
    /// unchanged. Nothing happens when Help is null.
    /// </summary>
    public void InsertItem(ExpressionItem item)
    {
        if (Help != null)
        {
            switch (item.ItemType)
            {
                case ItemType.Field:
                    Help.RefreshItems("[" + item.Syntax + "]");
                    break;
                case ItemType.Operator:
                    Help.RefreshItems(" " + item.Syntax + " ");
                    break;
                default:
                    Help.RefreshItems(item.Syntax);
                    break;
            }
        }
    }
    #endregion// Methods

    #region Event

    /// <summary>
    /// Clears the selection, the buttons and all children, then adds one button for each item, in
    /// source order.
    /// </summary>
    internal void RebuildButtons()
    {
        _selectedItem = null;
        _eleList.Clear();
        this.Children.Clear();

        if (_source != null)
        {
            foreach (ExpressionItem item in _source)
            {
                ItemButton element = new ItemButton(this, item);
                _eleList.Add(element);
                this.Children.Add(element);
            }
        }
    }

    public override bool IsInputKey(Keys keyData)
    {
        // Tab is reported as not an input key; every other key is treated as one and reaches
        // OnKeyDown.
        if (keyData == Keys.Tab)
            return false;
        else
            return true;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        if (_eleList.Count > 0)
        {
            if (_selectedItem != null)
            {
                char keyChar;
                // The position of the selected item's button, which the cases below move.
                var index = _eleList.FindIndex(x => x.Item == _selectedItem);

                switch (e.KeyCode)
                {
                    case Keys.Tab:
                        if (e.Shift)
                        { _dualhierarchicItemPanel.FocusCategories(); }
                        break;
                    case Keys.Down:
                        // Down stops on the last item and Up stops on the first: with 5 items,
                        // Down at index 4 stays at 4. PageUp and PageDown jump to the two ends.
                        index = (index == _eleList.Count - 1) ? index : index + 1; // last one
                        break;
                    case Keys.Up:
                        index = (index == 0) ? index : index - 1; // first one
                        break;
                    case Keys.PageUp:
                        index = 0;
                        break;
                    case Keys.PageDown:
                        index = _eleList.Count - 1;
                        break;
                    case Keys.Enter:
                        InsertItem(_selectedItem);
                        // Enter inserts the item and returns without changing the selection.
                        return;
                    default:
                        // NumPad key codes are shifted down by 48 to reach the digit character:
                        // NumPad3 (99) becomes '3' (51). Other keys are cast directly, so a letter
                        // key gives its uppercase character.
                        if (e.KeyData >= Keys.NumPad0 && e.KeyData <= Keys.NumPad9)
                        {
                            keyChar = (char)((int)e.KeyData - 48);
                        }
                        else
                        {
                            keyChar = (char)e.KeyData;
                        }

                        // Looks first for a name starting with that character below the current
                        // item, then wraps to the first match from the top; with no match the
                        // index stays where it is. With Abs, Avg, Count, Acos and Acos selected,
                        // pressing A finds nothing below and wraps to Abs.
                        ItemButton availableItem = _eleList.FirstOrDefault(x => x.Item.Name[0] == keyChar && _eleList.IndexOf(x) > index);

                        //Check if it found a similarly started element located bellow the selected one 
                        if (availableItem != null)
                        { index = _eleList.IndexOf(availableItem); }
                        else
                        {

                            //Search in the top of list
                            availableItem = _eleList.FirstOrDefault(x => x.Item.Name[0] == keyChar);
                            if (availableItem != null)
                            { index = _eleList.IndexOf(availableItem); }
                        }
                        break;
                }

                // Each case except Enter ends here; SelectItem ignores an unchanged selection.
                SelectItem(_eleList[index].Item);
            }
            else
            {
                // With nothing selected yet, any key selects the first item.
                SelectItem(_eleList[0].Item);
            }
        }
    }

    protected override void LayoutChildren(Graphics g)
    {
        // Button widths are reset only when the list is dirty; each button takes the full list
        // width.
        if (IsDirty)
        {
            foreach (ItemButton item in _eleList)
            { item.Width = Width; }
        }

        base.LayoutChildren(g);
    }


    #endregion// Event
}
