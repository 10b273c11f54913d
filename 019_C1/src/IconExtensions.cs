/*
 * Extension methods that build framework icons, either a bitmap icon from an image or a vector
 * path icon from a path-data string; the square variant forwards to ToPathIcon with equal width
 * and height.
 */
using System.CodeDom;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

internal static class IconExtensions
{
    internal static C1Icon ToBitmapIcon(this Image image, ShowAsMonochrome showAsMonochrome = ShowAsMonochrome.Auto,
        Stretch stretch = Stretch.Fill)
    {
        C1BitmapIcon icon = new C1BitmapIcon();
        ((C1Icon)icon).Size = image.Size;
        icon.Source = image;
        icon.ShowAsMonochrome = showAsMonochrome;
        icon.Stretch = stretch;
        return icon;
    }

    internal static C1Icon ToSquarePathIcon(this string data, int size)
    {
        // For example, a size of 16 yields a 16x16 icon whose view box is also 0,0,16,16, so path
        // coordinates map one to one onto icon pixels.
        return ToPathIcon(data, new Size(size, size));
    }

    internal static C1Icon ToPathIcon(this string data, Size size)
    {
        C1PathIcon icon = new C1PathIcon();
        ((C1Icon)icon).Size = size;
        icon.Data = data;
        ((C1VectorIcon)icon).ViewBox = new Rectangle(0, 0, size.Width, size.Height);
        return icon;
    }
}
