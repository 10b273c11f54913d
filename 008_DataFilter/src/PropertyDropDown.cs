/*
 * Shows the data properties as a column of clickable button elements inside a borderless view
 * hosted in a tool-strip drop-down. SetItems walks the property tree depth-first, keeping a flat
 * list of items in the same order as the panel's child elements, with each element remembering how
 * deeply it is nested. ApplyItemStyles indents and styles those elements, lays the panel out and
 * sizes the view to fit, and it runs again after every SetItems or ApplyDropDownStyle, so either
 * may be called first. A click on an element records its item as SelectedItem and closes the
 * drop-down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

/// <summary>
/// Drop-down listing the data properties (nested ones indented under their parent); a click selects
/// one and closes it.
/// </summary>
internal class PropertyDropDown : ToolStripDropDown
{
    private readonly ColumnPanel panel;
    private readonly XView view;
    /// <summary>
    /// Every item at every level, in depth-first order, so that SelectItemByName can also find
    /// nested properties.
    /// </summary>
    private readonly List<PropertyItem> items = new List<PropertyItem>();
    /// <summary>
    /// Null until ApplyDropDownStyle is called; until then only the default layout and indent are
    /// applied.
    /// </summary>
    private BaseDropDownListStyle listStyle;

    public PropertyDropDown()
    {
        AutoClose = true;
        AutoSize = true;
        Margin = Padding.Empty;
        Padding = Padding.Empty;
        panel = new ColumnPanel() { Style = new Style() { Border = new Thickness(1), HorizontalAlignment = Alignment.Stretch } };
        // With no scroll bars, the view never scrolls; ApplyItemStyles sets its size to the
        // panel's measured size instead.
        view = new XView() { AutoSizeElement = AutoSizeElement.Desired, BorderStyle = BorderStyle.None, ScrollBars = ScrollBars.None, Element = panel };
        // The host does not auto-size, so the view's explicit size decides how large the drop-down
        // is.
        Items.Add(new ToolStripControlHost(view) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, AutoToolTip = false });
    }

    /// <summary>
    /// The property picked (or selected by name).
    /// </summary>
    public PropertyItem SelectedItem { get; private set; }

    public void SetItems(IEnumerable<PropertyItem> properties)
    {
        // Cleared first so that an item from the previous list is never reported as selected.
        SelectedItem = null;
        items.Clear();
        panel.Children.Clear();
        if (properties != null)
            foreach (PropertyItem item in properties)
                Add(item, 0);
        ApplyItemStyles();
    }

    /// <summary>
    /// Adds the item, then its nested properties one level deeper, recursively. For example, A with
    /// nested B and C gives A at level 0, then B and C at level 1. Each click handler keeps its own
    /// item.
    /// </summary>
    private void Add(PropertyItem item, int level)
    {
        items.Add(item);
        var element = new ItemElement(item.Name) { Level = level, Focusable = true, ShowFocusRectangle = false };
        element.Click += (s, e) =>
        {
            SelectedItem = item;
            Close();
        };
        panel.Children.Add(element);
        if (item.NestedProperties != null)
            foreach (PropertyItem nested in item.NestedProperties)
                Add(nested, level + 1);
    }

    /// <summary>
    /// Selects the property of that path (null when there is none) and returns it.
    /// </summary>
    public PropertyItem SelectItemByName(string name)
    {
        // Exact, case-sensitive match on PropertyName. Because the list is depth-first, the first
        // match wins if two paths are equal.
        SelectedItem = items.Find(x => x.PropertyName == name);
        return SelectedItem;
    }

    public void ApplyDropDownStyle(BaseDropDownListStyle style)
    {
        listStyle = style;
        DropShadowEnabled = style.DropDownShadow;
        panel.Style.Corners = style.DropDownCorners;
        panel.Style.BorderColor = style.DropDownBorderColor;
        panel.Style.BackColor = style.DropDownBackColor;
        // Restyles the elements that already exist, so the style also applies to items set
        // earlier.
        ApplyItemStyles();
    }

    private void ApplyItemStyles()
    {
        for (int i = 0; i < panel.Children.Count; i++)
        {
            Element element = panel.Children[i];
            int level = ((ItemElement)element).Level;
            // The left padding grows 12 pixels per level. For example, level 2 gives 4 + 24 = 28.
            element.Style = new Style() { HorizontalAlignment = Alignment.Near, Padding = new Thickness(4 + 12 * level, 2, 4, 2) };
            element.Style.Hot = new Style();
            if (listStyle != null)
            {
                listStyle.Items.ApplyToStyle(element.Style);
                listStyle.Items.Hot.ApplyToStyle(element.Style.Hot);
                // Set again after the list style's values are copied in, so that the final left
                // padding is always the level indent.
                element.Style.Padding = new Thickness(4 + 12 * level, 2, 4, 2);
            }
        }
        // The panel is measured with the view's graphics, and the view then takes the panel's
        // size.
        using (var g = view.CreateGraphics())
            panel.Layout(g);
        view.Size = panel.Size;
    }

    protected override void OnRightToLeftChanged(EventArgs e)
    {
        base.OnRightToLeftChanged(e);
        // Passes the right-to-left setting to the panel so the item layout follows it.
        panel.RightToLeft = RightToLeft == RightToLeft.Yes;
    }

    private class ItemElement : ButtonElement
    {
        public ItemElement(string text) : base(text)
        {
        }

        /// <summary>
        /// Nesting depth given by Add; ApplyItemStyles uses it for the indent.
        /// </summary>
        public int Level;
    }
}

