/*
 * Scroll bar panel that places an image element inside each line button of its vertical and
 * horizontal scroll bars and exposes them so styles can set arrow images; ApplyScrollBarStyle
 * hands the panel to the scroll bar style and marks it for relayout.
 */
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class ScrollBarArrowPanel : C1.Framework.ScrollBarPanel
{
    private ImageElement m_ButtonUp;
    private ImageElement m_ButtonDown;
    private ImageElement m_ButtonLeft;
    private ImageElement m_ButtonRight;

    public ScrollBarArrowPanel() 
        : base()
    {
        m_ButtonUp = new C1.Framework.ImageElement();
        m_ButtonDown = new C1.Framework.ImageElement();
        m_ButtonLeft = new C1.Framework.ImageElement();
        m_ButtonRight = new C1.Framework.ImageElement();

        ScrollBarElement mVert = this.ScrollBarVertical;
        mVert.LineUpButton.Children.Add(VerticalUpArrow);
        mVert.LineDownButton.Children.Add(VerticalDownArrow);

        ScrollBarElement mHoz = this.ScrollBarHorizontal;
        mHoz.LineUpButton.Children.Add(HorizontalUpArrow);
        mHoz.LineDownButton.Children.Add(HorizontalDownArrow);
    }

    #region UpdateStyle
    public void ApplyScrollBarStyle(OperandsStyle style)
    {
        style.ScrollBar.ApplyPanelStyle(this);
        this.SetDirty(true);
    }

    public ImageElement VerticalUpArrow
    {
        get
        {
            return m_ButtonUp;
        }
    }

    public ImageElement VerticalDownArrow
    {
        get
        {
            return m_ButtonDown;
        }
    }

    /// <summary>
    /// On the horizontal bar, "down" is the right arrow and "up" is the left arrow.
    /// </summary>
    public ImageElement HorizontalDownArrow
    {
        get
        {
            return m_ButtonRight;
        }
    }

    public ImageElement HorizontalUpArrow
    {
        get
        {
            return m_ButtonLeft;
        }
    }
    #endregion
}
