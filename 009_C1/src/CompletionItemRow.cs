/*
 * One completion entry drawn as an icon followed by the item's name. Both parts are hit-testable,
 * so a click on either reaches the popup's hit test. Layout narrows the name so the row fits
 * beside the vertical scroll bar when a CompletionPopup sits three levels above it.
 */
using System.Windows.Forms;

using C1.Framework;
using C1.ExpressionEditor.Engine;

internal class CompletionItemRow : RowPanel
{
    private TextElement m_nameElement;
    private ImageElement m_iconElement;

    public CompletionItemRow(ExpressionItem item, System.Drawing.Image image)
        : base()
    {
        this.Item = item;
        
        this.IconElement = new ImageElement(image);
        this.IconElement.HitTestable = true;

        this.m_nameElement = new TextElement(item.Name);
        this.m_nameElement.HitTestable = true;

        Children.Add(this.IconElement);
        Children.Add(this.m_nameElement);

        this.HitTestable = true;
        // Each row gets its own Style object, which CompletionPopup.ApplyItemStyles later fills
        // from the theme.
        this.Style = new Style(this);
    }

    public ImageElement IconElement
    {
        get
        {
            return this.m_iconElement;
        }
        private set
        {
            this.m_iconElement = value;
        }
    }

    public string ItemName
    {
        get
        {
            return Item.Name;
        }
    }

    public ExpressionItem Item
    {
        get;
        private set;
    }
    
    public override void Layout(System.Drawing.Graphics g)
    {
        if (IsDirty)
        {
            // reduce the width in accordance with the scroll bar if it is displayed
            var parent = Parent.Parent.Parent as CompletionPopup;
            if (parent != null)
            {
                // For example, a 200-pixel list with a 17-pixel scroll bar and a 1-pixel border
                // leaves 182 pixels for the name.
                m_nameElement.Width = this.Parent.Width - parent.ScrollBarVertical.Width - parent.Style.Border.Width;
            }
            else
                m_nameElement.Width = Parent.Width;
            
            base.Layout(g);
        }
    }
}
