// Stand-in for the input library's button settings (C1.Win.Input.ButtonsSettings): which of an input
// editor's buttons are shown. This stand-in draws only the drop-down and up-down buttons; the first
// and last flags are kept for buttons it does not draw. Written from the parts' callers.
using System.Windows.Forms;

namespace C1.Win.Input
{
    public class ButtonsSettings
    {
        public ButtonsSettings(bool modalButton, bool dropDownButton, bool upDownButton, bool customButton)
        {
            DropDownButton.Visible = dropDownButton;
            UpDownButton.Visible = upDownButton;
        }

        public ButtonSettings DropDownButton { get; } = new ButtonSettings();

        public ButtonSettings UpDownButton { get; } = new ButtonSettings();
    }

    /// <summary>One button of an input editor.</summary>
    public class ButtonSettings
    {
        public bool Visible { get; set; }

        public int Width { get; set; } = SystemInformation.VerticalScrollBarWidth;
    }
}
