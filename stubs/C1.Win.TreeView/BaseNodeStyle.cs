// Stand-in for the tree view library's node style base (C1.Win.TreeView.BaseNodeStyle): the back colour
// and margins of a node, written onto framework styles; and its expand-button kinds. Written from the
// parts' callers.
using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.TreeView
{
    public enum ExpandButtonStyle { None, Arrow, PlusMinus }

    public abstract class BaseNodeStyle : BaseC1FrameworkStyle
    {
        public Color BackColor { get => (Color)GetProperty("BackColor"); set => SetProperty(value, "BackColor"); }
        public Thickness Margins { get => (Thickness)GetProperty("Margins"); set => SetProperty(value, "Margins"); }
    }
}
