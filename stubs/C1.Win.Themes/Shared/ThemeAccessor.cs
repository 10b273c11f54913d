// Stand-in for the shared theme-reading helpers of C1.Win.Themes.Shared (ThemeAccessor, ThemeResolver)
// as 009's expression editor dialog calls them: a theme object of the outside theme library is read by
// reflection (through ThemeStyleApplier); a value the theme lacks reads as none. Written from 009's
// callers.
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.Themes.Shared
{
    /// <summary>Reads the values of a theme object by path ("Group\\Element\\Property").</summary>
    public class ThemeAccessor
    {
        readonly ThemeStyleApplier _applier;

        public ThemeAccessor(object theme)
        {
            _applier = new ThemeStyleApplier(theme);
        }

        public bool HasValue(string path) => _applier.HasValue(path);

        /// <summary>The font at the path, else null.</summary>
        public Font GetFont(string path) => _applier.Read(path, typeof(Font)) as Font;

        /// <summary>The colour at the path, else null.</summary>
        internal object GetColor(string path) => _applier.Read(path, typeof(Color));

        /// <summary>Lets the theme style a control (and its children).</summary>
        public void ApplyThemeToObject(Control control) => _applier.ApplyThemeToControlTree(control);
    }

    /// <summary>Resolves theme values to colour sources.</summary>
    public static class ThemeResolver
    {
        /// <summary>
        /// The colour source of the theme's colour at the path: a solid colour when the theme has one
        /// there, else the given default (a ColorSource or null).
        /// </summary>
        public static ColorSource h(ThemeAccessor theme, string path, object defaultValue)
        {
            if (theme != null && theme.GetColor(path) is Color color)
                return new SolidColorSource { Color = color };
            return defaultValue as ColorSource;
        }
    }
}
