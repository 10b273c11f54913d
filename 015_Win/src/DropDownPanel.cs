/*
 * Builds and styles the drop-down body of a menu item and lets the user resize it by dragging a
 * grip. DropDownPanel stacks a ScrollStackPanel, which scrolls a ColumnPanel of content between
 * two arrow buttons, and a ResizeGripPanel either below or above it. ApplyStyle pushes styles to
 * these parts and their content, while UpdateStyle fills in the dynamic styles whose look depends
 * on hover state. ScrollStackPanel adjusts the scroll offset and hover state after each layout.
 * ResizeGripPanel records start sizes on mouse down, resizes the window, view and scroll stack by
 * the same vertical offset on mouse move, and ends sizing on mouse up.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

#endregion

#region Internal Classes

internal class DropDownPanel : ElementLayout
{
    #region Constructors

    /// <summary>
    /// Puts an arrow row inside each scroll button in place of its default children, then adds the
    /// scroll stack before the grip overlay, so the grip starts below the content, matching the
    /// false default of _resizetop.
    /// </summary>
    internal DropDownPanel(MenuItemElement c)
        : base(c)
    {
        _scrollablestack = new ScrollStackPanel(c);
        _scrollablestack.ForceScrollButtons = false;
        _scrollablestack.ScrollStep = 5;
        _scrollablestack.ScrollDelay = 200;
        _scrollablestack.ScrollInterval = 50;
        _scrollablestack.ScrollDelayHover = 200;

        _panel = new ColumnPanel();

        _overlay = new ResizeGripPanel(this);

        _arrowV1 = new RowPanel();

        _arrowV2 = new RowPanel();

        _handle = new RowPanel();


        _scrollablestack.ButtonPrevious.Children.Clear();
        _scrollablestack.ButtonPrevious.Children.Add(_arrowV1);

        _scrollablestack.ButtonNext.Children.Clear();
        _scrollablestack.ButtonNext.Children.Add(_arrowV2);

        Children.Add(_scrollablestack);
        _scrollablestack.ContentElement = _panel;

        Children.Add(_overlay);

        _overlay.Children.Add(_handle);
    }

    #endregion //Constructors

    #region Public

    #region Owner

    internal MenuItemElement Owner
    {
        get
        {
            return (MenuItemElement)InputElement;
        }
    }

    #endregion //Owner

    #region Panel

    internal ElementList ContentChildren
    {
        get
        {
            return _panel.Children;
        }
    }

    /// <summary>
    /// Lower bound on the view height while the grip is dragged in ResizeGripPanel.OnMouseMove; at
    /// its default of zero the view can be dragged down to zero height.
    /// </summary>
    internal int MinHeight
    {
        get
        {
            return _mindropdownheight;
        }
        set
        {
            _mindropdownheight = value;
        }
    }

    /// <summary>
    /// The minimum width of the drop-down.
    /// </summary>
    internal int MinWidth
    {
        get
        {
            return _minimumdropdownwidth;
        }
        set
        {
            _minimumdropdownwidth = value;
        }
    }

    #endregion //Panel

    #region ScrollableStack

    internal ScrollStackPanel ScrollStack
    {
        get
        {
            return _scrollablestack;
        }
    }

    internal ScrollablePanel ScrollView
    {
        get
        {
            return _scrollablestack.ScrollablePanel;
        }
    }

    internal ColumnPanel ContentPanel
    {
        get
        {
            return _panel;
        }
    }

    #endregion //ScrollableStack

    #region Grip

    internal ResizeGripPanel GripPanel
    {
        get
        {
            return _overlay;
        }
    }

    /// <summary>
    /// Changing the value rebuilds the child list so the grip comes first (top) or last (bottom),
    /// then calls PerformStyleUpdate; ApplyStyle picks the top or bottom grip style from
    /// _resizetop. Setting the current value again does nothing.
    /// </summary>
    internal bool GripOnTop
    {
        get
        {
            return _resizetop;
        }
        set
        {
            if (_resizetop != value)
            {
                Children.Clear();
                _resizetop = value;

                if (value)
                {
                    Children.Add(_overlay);
                    Children.Add(_scrollablestack);
                }
                else
                {
                    Children.Add(_scrollablestack);
                    Children.Add(_overlay);
                }

                PerformStyleUpdate();
            }
        }
    }

    #endregion //Grip

    #endregion //Public

    #region Protected

    /// <summary>
    /// Handles the dynamic styles built for this panel by name and returns true; any other name
    /// returns false. A scroll button gets a one-pixel border that switches to hot colors while
    /// hovered, each arrow glyph is drawn darker until its own button is hot, and the grip glyph
    /// follows RightToLeft.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle Style, Element Element)
    {
        InputStyle inputstyle = ((StyleContext)Style.Owner).InputStyle;
        StyleColorSet colorset = inputstyle.ColorSet;

        switch (Style.Name)
        {
            case "StackScrollButton":
                Style.Border = new Thickness(1, 1, 1, 1);
                if (Element.IsHot)
                {
                    Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonBoxHotBorder);
                    Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                }
                else
                    Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonBoxBorder);

                break;
            case "StackScrollArrowVPrev":
                DynamicStyle dstyle_vprev = Style;
                StyleGlyphSet glyphset_vprev = inputstyle.GlyphSet;
                StyleGlyph glyph_vprev = StyleGlyph.SmallArrowUp;
                StyleColorSet colorset_vprev = colorset;
                StyleColor color_pressed_vprev = _scrollablestack.ButtonPrevious.IsHot ? StyleColor.ControlText : StyleColor.ControlDarkDark;
                dstyle_vprev.BackImage = glyphset_vprev.GetColored(glyph_vprev, colorset_vprev[color_pressed_vprev], false);
                break;
            case "StackScrollArrowVNext":
                DynamicStyle dstyle_vnext = Style;
                StyleGlyphSet glyphset_vnext = inputstyle.GlyphSet;
                StyleGlyph glyph_vnext = StyleGlyph.SmallArrowDown;
                StyleColorSet colorset_vnext = colorset;
                StyleColor color_pressed_vnext = _scrollablestack.ButtonNext.IsHot ? StyleColor.ControlText : StyleColor.ControlDarkDark;
                dstyle_vnext.BackImage = glyphset_vnext.GetColored(glyph_vnext, colorset_vnext[color_pressed_vnext], false);
                break;
            case "ComboGripHandle":
                {
                    Style.BackImage = inputstyle.GlyphSet.GetColored(StyleGlyph.PopupResizeGripper
                        , inputstyle.ColorSet[StyleColor.MenuResizeGripper], Style.RightToLeft);
                    return true;
                }
            case "MainPanel":
                {
                    Style.Border = 1;
                    Style.BorderBrush = colorset.GetBrush(StyleColor.DropDownBorder);
                    return true;
                }
            default:
                return false;
        }

        return true;
    }

    #endregion //Protected

    #region Internals

    internal override ElementList GetContent()
    {
        return ContentChildren;
    }

    internal override void ApplyStyle(StyleContext iss)
    {
        InputStyle inputstyle = iss.InputStyle;

        Style = iss[XDropDownStyles.MainPanel];
        // Corner shape of the drop-down window comes from a style constant; ResizeGripPanel checks
        // Corners to decide whether the window region needs recomputing.
        InputElement.DropDown.Corners = (Corners)iss.InputStyle.ConstSet[StyleConst.DropDownCorners];

        _scrollablestack.Style = iss[XMenuStyles.ScrollableStack];
        _panel.Style = iss[XDropDownStyles.Panel];

        // Only XInputElement children get the style context; other content elements are skipped.
        foreach (object o in ContentChildren)
        {
            XInputElement ie;
            ie = o as XInputElement;
            if (ie != null)
                ie.ApplyStyle(iss);
        }

        Style scrollbutton = iss[XMenuStyles.StackScrollButton];

        _scrollablestack.ButtonPrevious.Style = scrollbutton;
        _scrollablestack.ButtonNext.Style = scrollbutton;
        _scrollablestack.ButtonSize = iss.ToUnit(inputstyle.ConstSet[StyleConst.StackScrollButtonHeight]);

        _arrowV1.Style = iss[XMenuStyles.StackScrollArrowVPrev];
        // Each arrow row is sized to its glyph, converted to the style's units and grown by the
        // arrow style's own padding and border.
        _arrowV1.Size = _arrowV1.Style.Inflate(iss.ConvertToSize(inputstyle.GlyphSet.GetSize(StyleGlyph.SmallArrowUp)));

        _arrowV2.Style = iss[XMenuStyles.StackScrollArrowVNext];
        _arrowV2.Size = _arrowV2.Style.Inflate(iss.ConvertToSize(inputstyle.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));

        // The grip is shown and sized only when the owner allows resizing; otherwise it is hidden
        // and keeps whatever style it had.
        if (InputElement.AllowResizeDropDown)
        {
            _overlay.Style = _resizetop ? iss[XDropDownStyles.ComboGripTopPanel] : iss[XDropDownStyles.ComboGripPanel];
            _overlay.Height = iss.ToUnit(inputstyle.ConstSet[StyleConst.GripPanelHeight]);

            _handle.Style = iss[XDropDownStyles.ComboGripHandle];
            _handle.Size = iss.ConvertToSize(inputstyle.GlyphSet.GetSize(StyleGlyph.PopupResizeGripper));

            _overlay.Visible = true;
        }
        else
        {
            _overlay.Visible = false;
        }
    }

    #endregion //Internals

    #region Private

    #region Fields

    private RowPanel _arrowV1;
    private RowPanel _arrowV2;

    private ColumnPanel _panel;

    private ScrollStackPanel _scrollablestack;

    private ResizeGripPanel _overlay;

    private RowPanel _handle;

    private int _mindropdownheight;

    int _minimumdropdownwidth;

    bool _resizetop;

    #endregion //Fields

    #endregion //Private
}


/// <summary>
/// Scroll stack that remembers its menu item so it can reach the drop-down window's host view
/// during layout.
/// </summary>
internal class ScrollStackPanel : ScrollableStackPanel
{
    private MenuItemElement _inputcomponent;
    private Element _updatedsizeelement;

    internal ScrollStackPanel(MenuItemElement c)
    {
        _inputcomponent = c;
    }

    /// <summary>
    /// Marks an element whose size has just changed; the next Layout call uses it once and then
    /// clears it.
    /// </summary>
    internal void SetPendingTarget(Element e)
    {
        _updatedsizeelement = e;
    }


    /// <summary>
    /// Runs the base layout, then two fix-ups. If a pending element is set and the previous button
    /// has just appeared, the content is scrolled back by one button size when the element fits
    /// between the buttons: with Height 200 and ButtonSize 16 the space is 168, so an element 150
    /// high moves ScrollPosition.Y down by 16. If either button was hot before layout, the pointer
    /// is tested against both buttons again.
    /// </summary>
    public override void Layout(Graphics g)
    {
        XView view = null;
        if (_inputcomponent.DropDown != null)
            view = _inputcomponent.DropDown.HostControl;

        bool previousvisible = ButtonPrevious.Visible;

        bool hotdetect = ButtonPrevious.IsHot || ButtonNext.IsHot;

        base.Layout(g);

        // The pending element is cleared only when a host view exists, so it stays pending while
        // the drop-down has no view.
        if (_updatedsizeelement != null && view != null )
        {
            // check if upbutton has been visible
            if (!previousvisible && ButtonPrevious.Visible && ButtonNext.Visible)
            {
                int updatedheight = _updatedsizeelement.Height;
                int viewheight = this.Height - ButtonSize * 2;
                if (updatedheight <= viewheight)
                {
                    Point p = ScrollablePanel.ScrollPosition;
                    p.Y -= ButtonSize;
                    ScrollablePanel.ScrollPosition = p;
                }
            }
            _updatedsizeelement = null;
        }

        if (hotdetect)
        {
            if (view != null)
            {
                Point p = view.PointToClient(Control.MousePosition);
                DetectButton(view, ButtonPrevious, p);
                DetectButton(view, ButtonNext, p);
            }
        }
    }

    /// <summary>
    /// Only sets hot and pressed on a visible button under the point; it never clears them.
    /// </summary>
    private static void DetectButton(XView view, RepeatButtonElement b, Point p)
    {
        if (b.Visible)
        {
            if (view.GetBounds(b).Contains(p))
            {
                b.IsHot = true;
                b.IsPressed = true;
            }
        }
    }
}

/// <summary>
/// Grip strip that resizes the drop-down window while the left mouse button drags it.
/// </summary>
internal class ResizeGripPanel : RowPanel
{

    DropDownPanel _dropdownpanel = null;

    internal ResizeGripPanel(DropDownPanel dropdownpanel)
    {
        _dropdownpanel = dropdownpanel;
        // Marked hit-testable so it receives the mouse events below.
        HitTestable = true;
    }

    #region OnMouseDown

    /// <summary>
    /// A left press clears the window region, rebuilding it when the window has corners, then
    /// stores the pointer in screen coordinates together with the starting window top, window
    /// height, view height and scroll stack height. All later moves are measured from these values,
    /// and SizingDrop stays set until the button is released.
    /// </summary>
    public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        base.OnMouseDown(e);

        if (e.Button == MouseButtons.Left)
        {
            DropDownWindow form = _dropdownpanel.InputElement.DropDown;
            XView view = _dropdownpanel.HostControl as XView;
            if (form != null && view != null)
            {
                form.Region = null;
                if (!form.Corners.IsEmpty)
                    form.UpdateRegion();

                _mousescreenstartpoint = view.PointToScreen(e.Location);

                _formstarttop = form.Top;
                _formstartheight = form.Height;
                _viewstartheight = view.Height;
                _scrollablepanelstartheight = _dropdownpanel.ScrollStack.Height;
                form.SizingDrop = true;
                _resizing = true;
            }
        }
    }

    #endregion //OnMouseDown

    #region OnMouseUp

    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        base.OnMouseUp(e);

        if (e.Button == MouseButtons.Left)
        {
            DropDownWindow form = _dropdownpanel.InputElement.DropDown;
            if (form != null)
            {
                form.SizingDrop = false;
                form.UpdateRegion();
            }

            _resizing = false;
        }
    }

    #endregion //OnMouseUp

    #region OnMouseMove

    /// <summary>
    /// Applies delta, the screen Y distance from the press point, to the starting sizes. With the
    /// grip on top, dragging up makes delta negative, so the window moves up and grows while its
    /// bottom edge stays put. With view 200 and MinHeight 100, a delta of 150 is cut to 100,
    /// leaving the view at 100. With the grip at the bottom, a delta of -150 is cut to -100 in the
    /// same way.
    /// </summary>
    public override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        if (_resizing)
        {
            DropDownWindow form = _dropdownpanel.InputElement.DropDown;
            XView view = _dropdownpanel.HostControl as XView;
            if (form != null && view != null)
            {
                Point p = view.PointToScreen(e.Location);
                int delta = p.Y - _mousescreenstartpoint.Y;

                if (_dropdownpanel.GripOnTop)
                {
                    if (_viewstartheight - delta < _dropdownpanel.MinHeight)
                        delta = _viewstartheight - _dropdownpanel.MinHeight;

                    form.SetBounds(0, _formstarttop + delta, 0, _formstartheight - delta, BoundsSpecified.Y | BoundsSpecified.Height);
                    view.Height = _viewstartheight - delta;
                    _dropdownpanel.ScrollStack.Height = _scrollablepanelstartheight - delta;
                }
                else
                {
                    if (_viewstartheight + delta < _dropdownpanel.MinHeight)
                        delta = _dropdownpanel.MinHeight - _viewstartheight;

                    form.Height = _formstartheight + delta;
                    view.Height = _viewstartheight + delta;
                    _dropdownpanel.ScrollStack.Height = _scrollablepanelstartheight + delta;
                }

                if (!form.Corners.IsEmpty)
                    form.UpdateRegion();
            }
        }
    }

    #endregion //OnMouseMove

    /// <summary>
    /// True from a left press that found both window and view until the left button is released;
    /// mouse moves resize only while it is set.
    /// </summary>
    private bool _resizing;

    private Point _mousescreenstartpoint;

    private int _formstarttop;
    private int _formstartheight;
    private int _viewstartheight;
    private int _scrollablepanelstartheight;

}

#endregion //Internal Classes
