/*
 * Button that hosts a single smoothed path icon, defaulting to 16×16 when no size is given, and
 * keeps the icon's margin scaled with the DPI.
 */
using System.Drawing;
using C1.Framework;

/// <summary>
/// Represents an icon that we use inside the <see cref="ColumnPickerSearchPanel"/>.
/// </summary>
internal class IconButtonElement : ButtonElement
{
    private int _margin = 0;
    private PathIconElement _icon;

    internal IconButtonElement(string templateIcon, Size size = default)
    {
        Size iconSize = size == Size.Empty ? new Size(16, 16) : size;
        var iconFinal = new C1PathIcon()
        {
            Data = templateIcon,
            AllowSmoothing = true,
            Size = iconSize,
        };

        // The margin pads the icon toward a 16-pixel box: a width of 12 gives 4, while exactly 16
        // gives 1 instead of 0.
        _margin = (16 - iconSize.Width == 0) ? 1: (16 - iconSize.Width);
        _icon = new PathIconElement(iconFinal)
        {
            Style = new Style()
            {
                Margins = new Thickness(_margin),
            },
        };

        this.Children.Add(_icon);
    }

    protected override void RescaleConstantsForDpi(int prevDpi, int deviceDpiNew)
    {
        base.RescaleConstantsForDpi(prevDpi, deviceDpiNew);

        // Updated Scalable properties.
        _icon.Style.Margins = (Thickness)base.ScaleToDeviceDPI(_margin);
    }

    protected override void FinalizeUI()
    {
        // The icon's style is disposed before base teardown runs.
        _icon.Style?.Dispose();
        base.FinalizeUI();
    }
}
