// Stand-in for the themes library's ScrollBarElementStyles (C1.Win.Shared.Themes, used by 010 and 020):
// keeps the scroll-bar colours a theme holds under a path and applies them to element scroll bars.
using System.Drawing;
using C1.Framework;

namespace C1.Win.Shared.Themes
{
    public class ScrollBarElementStyles
    {
        Color _back, _thumb, _button;

        /// <summary>Reads the scroll-bar colours (path\Background, path\Thumb, path\Button) of a theme.</summary>
        public void StoreScrollBarElementStyles(object theme, string path)
        {
            _back = Read(theme, path + "\\Background");
            _thumb = Read(theme, path + "\\Thumb");
            _button = Read(theme, path + "\\Button");
        }

        /// <summary>Forgets the stored colours; scroll bars then keep their own look.</summary>
        public void ClearScrollBarElementStyles()
        {
            _back = _thumb = _button = Color.Empty;
        }

        /// <summary>Gives the scroll bar the stored colours (when <paramref name="buttons"/>, its line buttons too).</summary>
        public void ApplyScrollBarElementStyles(ScrollBarElement scrollBar, bool buttons)
        {
            if (scrollBar == null) return;
            if (!_back.IsEmpty) scrollBar.Style.BackColor = _back;
            if (!_thumb.IsEmpty) scrollBar.Thumb.Style.BackColor = _thumb;
            if (buttons && !_button.IsEmpty)
                scrollBar.LineUpButton.Style.BackColor = scrollBar.LineDownButton.Style.BackColor = _button;
        }

        static Color Read(object theme, string key)
        {
            var hasValue = theme?.GetType().GetMethod("HasValue", new[] { typeof(string) });
            var getColor = theme?.GetType().GetMethod("GetColor", new[] { typeof(string) });
            if (hasValue == null || getColor == null || !(bool)hasValue.Invoke(theme, new object[] { key }))
                return Color.Empty;
            return (Color)getColor.Invoke(theme, new object[] { key });
        }
    }
}
