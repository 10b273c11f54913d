/*
 * Holds two version strings and a process-wide palette of ThemeStyle presets. ThemePalette is a
 * lazily created singleton. Each preset property builds its ThemeStyle on first read and caches it
 * in a private field, so all callers share one object per preset. Button and ListItem also carry
 * nested state styles, while the other presets are single flat styles.
 */
using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.Themes
{
    /// <summary>
    /// Two static version markers, a minimum and a current value, held as plain strings.
    /// </summary>
    internal class ControlThemeVersion
    {
        public static readonly string Min = "1.0 5.0.20133.12";
        public static readonly string Current = "1.1 5.0.20141.20";
    }
}

internal class ThemePalette
{
    private ThemeStyle _borderless;
    private ThemeStyle _flat;
    private ThemeStyle _normal;
    private ThemeStyle _button;
    private ThemeStyle _selected;
    private ThemeStyle _listItem;
    /// <summary>
    /// The single shared palette, created on the first read of Instance.
    /// </summary>
    private static ThemePalette _instance;

    /// <summary>
    /// Protected, so outside code cannot construct a palette. It is reached only through Instance
    /// or a subclass.
    /// </summary>
    protected ThemePalette()
    {
    }

    public static ThemePalette Instance
    {
        get
        {
            // The first call creates the palette and stores it, and every later call returns that
            // same object.
            return _instance ?? (_instance = new ThemePalette());
        }
    }

    public ThemeStyle Normal
    {
        get
        {
            // Built on first read and then cached. Changes made to the returned object are seen by
            // every later caller.
            if (_normal == null)
            {
                _normal = new ThemeStyle(CreateBackground(Color.FromArgb(0xF0, 0xF0, 0xF0)), Color.FromArgb(0x64, 0x64, 0x64), Color.FromArgb(0x00, 0x00, 0x00), 0, 0);
            }

            return _normal;
        }
    }

    public ThemeStyle Borderless
    {
        get
        {
            if (_borderless == null)
            {
                // Has no background provider (null) and passes 3 as its first integer argument. It
                // differs from Flat only in that value.
                _borderless = new ThemeStyle(null, Color.FromArgb(0x64, 0x64, 0x64), Color.FromArgb(0x00, 0x00, 0x00), 3, 0);
            }

            return _borderless;
        }
    }

    public ThemeStyle Button
    {
        get
        {
            if (_button == null)
            {
                // The four state styles are passed, in this order, after the outer style's own
                // arguments in the constructor call below.
                ThemeStyle normal = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xFF, 0xFF, 0xFF)),
                    Color.FromArgb(0x17, 0x17, 0x17),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    0, 0);

                ThemeStyle hot = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xFF, 0xFF, 0xFF)),
                    Color.FromArgb(0x00, 0x78, 0xD7),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    0, 0);

                // Takes the same arguments as hot but is a separate object, so either can be
                // changed without affecting the other.
                ThemeStyle pressed = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xFF, 0xFF, 0xFF)),
                    Color.FromArgb(0x00, 0x78, 0xD7),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    0, 0);

                ThemeStyle disabled = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xF0, 0xF0, 0xF0)),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    Color.FromArgb(0xF4, 0xF7, 0xFC),
                    0, 0);

                _button = new ThemeStyle(
                CreateBackground(Color.FromArgb(0xFF, 0xFF, 0xFF)),
                Color.FromArgb(0x7A, 0x7A, 0x7A),
                Color.FromArgb(0x00, 0x00, 0x00),
                0, 0,
                normal, hot, pressed, disabled);
            }

            return _button;
        }
    }

    public ThemeStyle Flat
    {
        get
        {
            if (_flat == null)
            {
                _flat = new ThemeStyle(null, Color.FromArgb(0x64, 0x64, 0x64), Color.FromArgb(0x00, 0x00, 0x00), 0, 0);
            }

            return _flat;
        }
    }

    public ThemeStyle Selected
    {
        get
        {
            if (_selected == null)
            {
                // Built from system colors at first read, so the cached preset holds the values
                // handed out at that moment.
                _selected = new ThemeStyle(
                    CreateBackground(SystemColors.Highlight), SystemColors.WindowFrame, SystemColors.HighlightText,
                    0, 0);
            }

            return _selected;
        }
    }

    public ThemeStyle ListItem
    {
        get
        {
            if (_listItem == null)
            {
                ThemeStyle normal = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xE5, 0xF1, 0xFB)),
                    Color.FromArgb(0x00, 0x78, 0xD7),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    0, 0);

                ThemeStyle hot = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xE1, 0xE1, 0xE1)),
                    Color.FromArgb(0x00, 0x78, 0xD7),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    0, 0);

                ThemeStyle pressed = new ThemeStyle(
                    CreateBackground(Color.FromArgb(0xCC, 0xE4, 0xF7)),
                    Color.FromArgb(0x00, 0x54, 0x99),
                    Color.FromArgb(0x00, 0x00, 0x00),
                    0, 0);

                // Passes null in the disabled slot, so this preset defines normal, hot and pressed
                // state styles only.
                _listItem = new ThemeStyle(
                   CreateBackground(Color.FromArgb(0xE1, 0xE1, 0xE1)),
                   Color.FromArgb(0x64, 0x64, 0x64),
                   Color.FromArgb(0x00, 0x00, 0x00),
                   0, 0,
                   normal, hot, pressed, null);
            }

            return _listItem;
        }
    }

    private static BackgroundBrushProvider CreateBackground(Color backColor)
    {
        // Each call returns a new provider with only BackColor set, so no two presets share a
        // background object.
        return new BackgroundBrushProvider { BackColor = backColor };
    }
}
