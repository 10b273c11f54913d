/*
 * Builds a fixed set of theme styles and hands out the same instances to every caller.
 * ThemeBrushes is a lazily created singleton. Each of its properties builds a ThemeStateStyle on
 * first read, stores it in a field and returns that stored object from then on. Styles with
 * per-state variants first build the nested state styles and then pass them into the outer style's
 * last four constructor arguments. ControlThemeVersion only holds two fixed, read-only strings.
 */
using System.Drawing;

using C1.Framework;

class ThemeBrushes
{
    ThemeStateStyle _default;
    ThemeStateStyle _emphasized;
    ThemeStateStyle _button;
    ThemeStateStyle _selection;
    ThemeStateStyle _tab;
    ThemeStateStyle _muted;

    /// <summary>
    /// Shared instance; it stays null until Instance is first read.
    /// </summary>
    static ThemeBrushes _instance;

    /// <summary>
    /// The constructor is protected, so outside code goes through Instance while derived classes
    /// can still construct their own.
    /// </summary>
    protected ThemeBrushes()
    {

    }

    public static ThemeBrushes Instance
    {
        get
        {
            // The first read stores the new object, and every later read returns that same object.
            return _instance ?? (_instance = new ThemeBrushes());
        }
    }

    public ThemeStateStyle Default
    {
        get
        {
            // Built once, then returned to every caller as the same object.
            if (_default == null)
                _default = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(240, 240, 240)),
                    Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
            return _default;
        }
    }

    public ThemeStateStyle Emphasized
    {
        get
        {
            // Unlike Default, no brush provider is passed, so this style has no background
            // provider. Its fourth argument is 3 instead of 0.
            if (this._emphasized == null)
                this._emphasized = new ThemeStateStyle(null,
                    Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 3, 0, null, null, null, null);
            return this._emphasized;
        }
    }

    public ThemeStateStyle Button
    {
        get
        {
            if (_button == null)
            {
                // The four state styles are created first because the outer style takes them as
                // its last four arguments, in the order disabled, focus, hot, pressed.
                ThemeStateStyle disabled = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(255, 255, 255)),
                    Color.FromArgb(23, 23, 23), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                ThemeStateStyle focus = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(255, 255, 255)),
                    Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                ThemeStateStyle hot = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(255, 255, 255)),
                    Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                ThemeStateStyle pressed = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(240, 240, 240)),
                    Color.FromArgb(0, 0, 0), Color.FromArgb(244, 247, 252), 0, 0, null, null, null, null);
                _button = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(255, 255, 255)),
                    Color.FromArgb(122, 122, 122), Color.FromArgb(0, 0, 0), 0, 0, disabled, focus, hot, pressed);
            }
            return _button;
        }
    }

    public ThemeStateStyle Selection
    {
        get
        {
            if (_selection == null)
                _selection = new ThemeStateStyle(CreateBrushProvider(SystemColors.Highlight),
                    SystemColors.WindowFrame, SystemColors.HighlightText, 0, 0, null, null, null, null);
            return _selection;
        }
    }

    public ThemeStateStyle Tab
    {
        get
        {
            if (_tab == null)
            {
                ThemeStateStyle focus = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(229, 241, 251)),
                    Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                ThemeStateStyle hot = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(225, 225, 225)),
                    Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                ThemeStateStyle pressed = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(204, 228, 247)),
                    Color.FromArgb(0, 84, 153), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                // Here the state styles fill the slots in a different order from Button: focus,
                // hot and pressed take the first three state arguments, and the last slot is null.
                _tab = new ThemeStateStyle(CreateBrushProvider(Color.FromArgb(225, 225, 225)),
                    Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 0, 0, focus, hot, pressed, null);
            }
            return _tab;
        }
    }

    public ThemeStateStyle Muted
    {
        get
        {
            if (this._muted == null)
                this._muted = new ThemeStateStyle(null,
                    Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
            return this._muted;
        }
    }

    static BackgroundBrushProvider CreateBrushProvider(Color color)
    {
        // Each call creates a new provider, so no two styles share a brush provider.
        return new BackgroundBrushProvider() { BackColor = color };
    }
}

namespace C1.Win.Themes
{
    /// <summary>
    /// Holds two static read-only strings, Min and Current.
    /// </summary>
    internal class ControlThemeVersion
    {
        public static readonly string Min = "1.0 5.0.20133.12";
        public static readonly string Current = "1.1 5.0.20141.20";
    }
}
