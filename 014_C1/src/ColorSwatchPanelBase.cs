using C1.Framework;
using C1.Win.Themes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
        using C1.Win.Input.Pickers.Localization;
using C1.Framework.Accessibility;
using System.Windows.Forms;

/// <summary>
/// Abstract class that contains the color items.
/// </summary>
/// <typeparam name="T">Type of items that can be held - this type has to implement <see cref="IColorHolder"/></typeparam>
/// <typeparam name="S">Class that represents the style of items in the palette</typeparam>
internal abstract class ColorSwatchPanelBase<T, S> : TabStripBase<T, S>, IColorHolder, IAccessibleElement, IReadOnlyState
    where T : ButtonElement, IStyleApplier, IColorHolder
    where S : BaseC1FrameworkStyle
{
    /// <summary>
    /// Creates an element that will be held by the palette.
    /// </summary>
    /// <param name="color">The value needed to create the element.</param>
    /// <returns>An element initialized with the specified color.</returns>
    protected abstract T CreateItem(Color color);

    /// <summary>
    /// Initializes a new instance of the <see cref="ColorSwatchPanelBase{T, S}"/> class.
    /// </summary>
    protected ColorSwatchPanelBase()
    {
        this.AccessibleObject = new ElementAccessibleObject(this);
    }

    /// <summary>
    /// Gets or sets the <see cref="T:System.Drawing.Color"/> of the selected item.
    /// </summary>
    public Color SelectedColor
    {
        get
        {
            var ics = this.SelectedElement;
            // Empty when no item is selected.
            return ics == null ? Color.Empty : ics.SelectedColor;
        }
        set
        {
            // Compared by ARGB, so the same value given as a named or an unnamed color makes no
            // change.
            if (this.SelectedColor.ToArgb() == value.ToArgb())
            {
                return;
            }

            // If no item has this color, null is passed on.
            var element = this.Elements.FirstOrDefault((color) => color.SelectedColor.ToArgb() == value.ToArgb());
            this.SetColor(element, false, false);
        }
    }

    /// <summary>
    /// Dynamically creates a new C1FrameWork element and adds it to the palette.
    /// </summary>
    /// <param name="color">The color to initialize with.</param>
    public void SelectColor(Color color)
    {
        // Each call adds a new item, so calling it twice with the same color gives two items.
        T element = this.CreateItem(color);
        element.Focusable = true;

        this.AddElement(element);
    }

    protected override void AttachItemHandler(T element)
    {
        // The click handler is attached per item; DetachItemHandler must mirror it so removed
        // items keep no handler.
        element.Click += Element_Click;
    }

    protected override void DetachItemHandler(T element)
    {
        element.Click -= Element_Click;
    }

    /// <summary>
    /// Gets the <see cref="IAccessibleElement.Element"/> that owns this interface.
    /// </summary>
    Element IAccessibleElement.Element
    {
        get { return this; }
    }

    /// <summary>
    /// Gets the object representing accessibility information about this instance.
    /// </summary>
    public AccessibleObject AccessibleObject { get; }

    /// <summary>
    /// Gets the accessible element's role.
    /// </summary>
    AccessibleRole IAccessibleElement.Role
    {
        get { return AccessibleRole.Pane; }
    }

    /// <summary>
    /// Gets the accessible element's name.
    /// </summary>
    string IAccessibleElement.Name
    {
        get { return "Colors panel"; }
    }

    /// <summary>
    /// Gets or sets the value of the element.
    /// </summary>
    string IAccessibleElement.Value { get; set; }

    /// <summary>
    /// Gets the accessible element's state.
    /// </summary>
    AccessibleStates IAccessibleElement.State
    {
        get { return AccessibleStates.None; }
    }

    /// <summary>
    /// Gets the child accessible elements.
    /// </summary>
    List<IAccessibleElement> IAccessibleElement.Children
    {
        get
        {
            // Only the children of the content element are reported, so the accessible tree lists
            // the color items.
            return this.ContentElement.Children.GetAccessibleElements();
        }
    }

    /// <summary>
    /// Gets a description of the default action of the accessible element.
    /// </summary>
    string IAccessibleElement.DefaultAction
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Performs the default action associated with the element.
    /// </summary>
    void IAccessibleElement.DoDefaultAction()
    {
        
    }

    /// <summary>
    /// Sets the keyboard focus on this element.
    /// </summary>
    void IAccessibleElement.Focus()
    {

    }
}
