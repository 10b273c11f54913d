/*
 * Style with a TintColor, starting as Color.Empty, that raises a style-changed notification only
 * when an assigned colour differs from the current one.
 */
using System.Drawing;
using C1.Framework;

internal class TintedStyle : C1.Framework.Style
{
    private Color tintColor = Color.Empty;

    public TintedStyle(string name) : base(name)
    {
        
    }

    public Color TintColor
    {
        get { return tintColor; }
        set
        {
            if (tintColor != value)
            {
                tintColor = value;
                OnStyleChanged(System.EventArgs.Empty);
            }
        }
    }
}
