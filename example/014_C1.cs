using System.Drawing;
using System.Windows.Forms;
using C1.Win.Input.Pickers;
using C1.Win.Input.Pickers.ColorPicker;

namespace Example
{
    partial class MainForm
    {
        // Part 014: two colour pickers (one shows names or numbers and reports text it can't read
        // in a message, the other shows hex and has a restyled drop-down) and a font picker.
        static Control Part014()
        {
            var color = new C1ColorPicker { Location = new Point(20, 40), Width = 200, Color = Color.SteelBlue, ValidationBehavior = ValidationBehavior.ErrorMessage };
            var hex = new C1ColorPicker { Location = new Point(20, 110), Width = 200, Color = Color.FromArgb(128, 255, 128, 0), Format = ColorFormatType.Hex };
            hex.Styles.DropDown.BackColor = Color.Honeydew;
            hex.Styles.DropDown.Item.Pressed.BackColor = hex.Styles.DropDown.Item.HotPressed.BackColor = Color.DarkOrange;
            hex.Styles.DropDown.Tab.Pressed.BackColor = hex.Styles.DropDown.Tab.HotPressed.BackColor = Color.PaleGreen;
            var font = new C1FontPicker { Location = new Point(280, 40), Width = 240, SelectedFontFamily = FontFamily.GenericSansSerif.Name };

            var panel = new Panel();
            panel.Controls.Add(new Label { Text = "Colour (names or numbers; error message)", Location = new Point(20, 15), AutoSize = true });
            panel.Controls.Add(color);
            panel.Controls.Add(new Label { Text = "Colour (hex; styled drop-down)", Location = new Point(20, 85), AutoSize = true });
            panel.Controls.Add(hex);
            panel.Controls.Add(new Label { Text = "Font", Location = new Point(280, 15), AutoSize = true });
            panel.Controls.Add(font);
            return panel;
        }
    }
}
