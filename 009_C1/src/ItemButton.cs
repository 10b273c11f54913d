/*
 * A clickable text entry for one ExpressionItem inside an ItemList, showing the item's Definition.
 * It takes its theme from the owning list. A left press tells the list to select the item, and the
 * list then sets IsPressed on the matching button. A double click asks the list to insert the
 * item. Its pressed state is driven by the list's selection, not by its own mouse handling.
 */
using System;
using C1.ExpressionEditor.Engine;
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class ItemButton : TextElement, IExpressionPanel
{
    #region Field

    ExpressionItem _item;
    ItemList _element;

    #endregion// Field

    #region Constructors

    public ItemButton(ItemList ele, ExpressionItem item)
        : base(item.Definition)
    {
        _item = item;
        _element = ele;

        // Lets the button receive the mouse events handled below.
        this.HitTestable = true;

        UpdateStyle();
    }

    #endregion// Constructors

    #region Properties

    public ExpressionEditorPanelTheme Theme
    {
        get { return _element.Theme; }
    }

    public ExpressionItem Item
    {
        get { return _item; }
    }

    #endregion// Properties

    #region Methods

    #region UpdateStyle

    public void UpdateStyle()
    {
        if (Style == null)
        { Style = new Style(); }

        Theme.Operands.ApplyToStyle(Style);
        Style.Border = new Thickness(0);
        // The hot, pressed and hot-pressed states reuse the normal padding, margins and font, so
        // the button keeps its size whatever its state.
        Style.Hot.Padding = Style.Padding;
        Style.Hot.Margins = Style.Margins;
        Style.Hot.Font = Style.Font;

        Style.Pressed.Padding = Style.Padding;
        Style.Pressed.Margins = Style.Margins;
        Style.Pressed.Font = Style.Font;

        Style.HotPressed.Padding = Style.Padding;
        Style.HotPressed.Margins = Style.Margins;
        Style.HotPressed.Font = Style.Font;

        // All four states share the corner radii that the theme gives for operand items.
        Style.Hot.Corners = Style.Pressed.Corners = Style.HotPressed.Corners = Style.Corners = Theme.Operands.Items.Corners;


        SetDirty(true);
    }

    #endregion//  UpdateStyle

    #region Event Method

    /// <summary>
    /// Left empty so that the base class's hover-leave handling does not run.
    /// </summary>
    public override void OnMouseLeaveHover(EventArgs e)
    {
    }

    /// <summary>
    /// Left empty so that releasing the mouse does not clear IsPressed; the pressed look stays
    /// until ItemList.SelectItem picks another item.
    /// </summary>
    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
    }
    public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            // Only the left button selects; other buttons still run the base handling.
            _element.SelectItem(_item);
        }
    }
    public override void OnDoubleClick(EventArgs e)
    {
        base.OnDoubleClick(e);
        // Double clicking hands the item to the list for insertion, whatever button was used.
        _element.InsertItem(_item);
    }
    #endregion// Event Method


    #endregion// Methods

}
