// Stand-in for the C1.Win.Themes built-in look (ThemeDefinitions.Default: the colours, brushes and
// spacings of common, control, button, hot-item and check-box elements in their states) and for the
// colour sources a theme value can be (solid, palette, named, gradient, blend). Written from the parts'
// callers; the colours are a plain light look.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.Themes
{
    /// <summary>The look of one kind of element in one state, with its other states.</summary>
    public class ThemeElementStyles
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
        public BackgroundBrushProvider BackgroundBrush { get; set; }
        public Padding Margins { get; set; }
        public Padding Padding { get; set; }
        public ThemeElementStyles Hot { get; set; }
        public ThemeElementStyles Pressed { get; set; }
        public ThemeElementStyles HotSelected { get; set; }
        public ThemeElementStyles Disabled { get; set; }

        internal static ThemeElementStyles Make(Color back, Color fore, Color border, int margins = 0, int padding = 0) =>
            new ThemeElementStyles
            {
                BackColor = back, ForeColor = fore, BorderColor = border,
                BackgroundBrush = new BackgroundBrushProvider { BackColor = back },
                Margins = new Padding(margins), Padding = new Padding(padding),
            };

        internal ThemeElementStyles WithStates(ThemeElementStyles hot, ThemeElementStyles pressed, ThemeElementStyles disabled)
        {
            Hot = hot;
            Pressed = pressed;
            HotSelected = pressed;
            Disabled = disabled;
            foreach (var s in new[] { hot, pressed, disabled }) { s.Margins = Margins; s.Padding = Padding; }
            return this;
        }
    }

    /// <summary>The built-in look the controls use when no theme is applied.</summary>
    public class ThemeDefinitions
    {
        public static ThemeDefinitions Default { get; } = new ThemeDefinitions();

        ThemeDefinitions()
        {
            Color text = Color.FromArgb(0x33, 0x33, 0x33), gray = SystemColors.GrayText;
            Color hotBack = Color.FromArgb(0xE5, 0xF1, 0xFB), hotBorder = Color.FromArgb(0x00, 0x78, 0xD7);
            Color pressBack = Color.FromArgb(0xCC, 0xE4, 0xF7), pressBorder = Color.FromArgb(0x00, 0x54, 0x99);
            Color disBack = Color.FromArgb(0xF0, 0xF0, 0xF0), disBorder = Color.FromArgb(0xBF, 0xBF, 0xBF);
            Common = ThemeElementStyles.Make(Color.White, text, Color.FromArgb(0xAB, 0xAB, 0xAB)).WithStates(
                ThemeElementStyles.Make(hotBack, text, hotBorder), ThemeElementStyles.Make(pressBack, text, pressBorder),
                ThemeElementStyles.Make(disBack, gray, disBorder));
            Control = ThemeElementStyles.Make(Color.White, text, Color.FromArgb(0xAB, 0xAB, 0xAB), 0, 2).WithStates(
                ThemeElementStyles.Make(Color.White, text, hotBorder), ThemeElementStyles.Make(Color.White, text, pressBorder),
                ThemeElementStyles.Make(disBack, gray, disBorder));
            Button = ThemeElementStyles.Make(Color.FromArgb(0xE1, 0xE1, 0xE1), text, Color.FromArgb(0xAD, 0xAD, 0xAD), 1, 3).WithStates(
                ThemeElementStyles.Make(hotBack, text, hotBorder), ThemeElementStyles.Make(pressBack, text, pressBorder),
                ThemeElementStyles.Make(disBack, gray, disBorder));
            HotItem = ThemeElementStyles.Make(Color.White, text, Color.White).WithStates(
                ThemeElementStyles.Make(Color.FromArgb(0xE5, 0xF3, 0xFF), text, Color.FromArgb(0xCC, 0xE8, 0xFF)),
                ThemeElementStyles.Make(Color.FromArgb(0xCC, 0xE8, 0xFF), text, Color.FromArgb(0x99, 0xD1, 0xFF)),
                ThemeElementStyles.Make(Color.White, gray, Color.White));
            CheckBox = ThemeElementStyles.Make(Color.White, text, text, 2, 0).WithStates(
                ThemeElementStyles.Make(Color.White, hotBorder, hotBorder), ThemeElementStyles.Make(pressBack, pressBorder, pressBorder),
                ThemeElementStyles.Make(disBack, gray, disBorder));
        }

        public ThemeElementStyles Common { get; }
        public ThemeElementStyles Control { get; }
        public ThemeElementStyles Button { get; }
        public ThemeElementStyles HotItem { get; }
        public ThemeElementStyles CheckBox { get; }
    }

    /// <summary>Where a theme colour comes from.</summary>
    public abstract class ColorSource { }

    public class SolidColorSource : ColorSource
    {
        public Color Color { get; set; }
    }

    /// <summary>A colour of the theme's palette.</summary>
    public class PaletteColorSource : ColorSource
    {
        public string Name { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>A named (system or web) colour.</summary>
    public class NamedColorSource : ColorSource
    {
        public string Name { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>A gradient; its colours are in Brush.</summary>
    public class GradientColorSource : ColorSource
    {
        public ColorBlend Brush { get; set; } = new ColorBlend();
    }

    /// <summary>A blend of colours; its colours are in BackBrush.</summary>
    public class BlendColorSource : ColorSource
    {
        public ColorBlend BackBrush { get; set; } = new ColorBlend();
    }
}

namespace C1.Win.Themes
{
    /// <summary>Corner kinds a theme gives an element, as the radius value of its style (009).</summary>
    public static class CornersType
    {
        /// <summary>Square corners: radius 0.</summary>
        public const int Square = 0;
    }
}
