// Stand-in for the C1.Win.SuperTooltip types the element framework's XView exposes (its SuperTooltip
// and tooltip settings) and that the parts use with it: a tooltip showing the text of its HTML (tags
// stripped) in a plain WinForms ToolTip. Written from the parts' callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace C1.Win.SuperTooltip
{
    /// <summary>Background fill of a tooltip.</summary>
    public enum BackgroundGradient
    {
        None,
        Gray,
        Gold,
        VerticalStandard,
    }

    /// <summary>Event data of a popup about to be shown: where it goes.</summary>
    public class PopupEventArgs : EventArgs
    {
        public Point Location { get; set; }
    }

    /// <summary>A tooltip that shows HTML text next to a control.</summary>
    public class C1SuperTooltipBase : Component
    {
        readonly ToolTip _tip = new ToolTip();
        Control _shownOn;

        public bool Active
        {
            get => _tip.Active;
            set => _tip.Active = value;
        }

        public bool RoundedCorners { get; set; }

        public Color BackColor { get; set; } = SystemColors.Info;
        public Color ForeColor { get; set; } = SystemColors.InfoText;
        public Font Font { get; set; }

        /// <summary>Takes the colours and font of a framework style.</summary>
        public void ApplyStyle(C1.Framework.Style style)
        {
            if (style == null) return;
            if (!style.BackColor.IsEmpty) BackColor = style.BackColor;
            if (!style.ForeColor.IsEmpty) ForeColor = style.ForeColor;
            if (style.Font != null) Font = style.Font;
        }

        /// <summary>Shows the text of the HTML at a client point of the control.</summary>
        public void Show(string html, Control control, Point location)
        {
            if (control == null) return;
            _shownOn = control;
            string text = Regex.Replace(html ?? "", "<br\\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            _tip.Show(text, control, location);
        }

        public void Hide()
        {
            if (_shownOn != null && !_shownOn.IsDisposed) _tip.Hide(_shownOn);
            _shownOn = null;
        }

        public void RemoveAll()
        {
            Hide();
            _tip.RemoveAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
