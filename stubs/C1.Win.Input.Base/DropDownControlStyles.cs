// Stand-in for the input library's theme styles of a drop-down editor (C1.Win.Input.Styles): the
// text area's states (Default, Hot, Focused, Readonly, Disabled), the drop-down form, the buttons and
// the underline, as named style values. A state leaves unset colours to its owner's Default.
// C1DropDownControlBase paints with them. Written from the parts' callers.
using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.Input.Styles
{
    public class DropDownControlStyles : BaseStyle
    {
        public DropDownControlStyles(BaseThemeProvider provider) : base(provider, null)
        {
            Default = new InputStateStyle();
            Hot = new InputStateStyle();
            Focused = new InputStateStyle();
            Readonly = new InputStateStyle();
            Disabled = new InputStateStyle();
            DropDown = new DropDownStyle();
            Button = new ButtonStyles();
            Underline = new UnderlineStyles();
        }

        public Thickness Padding { get => (Thickness)GetProperty("Padding"); set => SetProperty(value, "Padding"); }
        public Thickness Margins { get => (Thickness)GetProperty("Margins"); set => SetProperty(value, "Margins"); }
        public Thickness Border { get => (Thickness)GetProperty("Border"); set => SetProperty(value, "Border"); }
        public Corners Corners { get => (Corners)GetProperty("Corners"); set => SetProperty(value, "Corners"); }
        public Color MarkEmptyColor { get => (Color)GetProperty("MarkEmptyColor"); set => SetProperty(value, "MarkEmptyColor"); }

        public InputStateStyle Default { get => (InputStateStyle)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public InputStateStyle Hot { get => (InputStateStyle)GetProperty("Hot"); set => SetProperty(value, "Hot"); }
        public InputStateStyle Focused { get => (InputStateStyle)GetProperty("Focused"); set => SetProperty(value, "Focused"); }
        public InputStateStyle Readonly { get => (InputStateStyle)GetProperty("Readonly"); set => SetProperty(value, "Readonly"); }
        public InputStateStyle Disabled { get => (InputStateStyle)GetProperty("Disabled"); set => SetProperty(value, "Disabled"); }
        public DropDownStyle DropDown { get => (DropDownStyle)GetProperty("DropDown"); set => SetProperty(value, "DropDown"); }
        public ButtonStyles Button { get => (ButtonStyles)GetProperty("Button"); set => SetProperty(value, "Button"); }
        public UnderlineStyles Underline { get => (UnderlineStyles)GetProperty("Underline"); set => SetProperty(value, "Underline"); }
    }

    /// <summary>Colours of the text area or of a button in one state.</summary>
    public class InputStateStyle : BaseStyle
    {
        public Color BackColor { get => (Color)GetProperty("BackColor"); set => SetProperty(value, "BackColor"); }
        public Color ForeColor { get => (Color)GetProperty("ForeColor"); set => SetProperty(value, "ForeColor"); }
        public Color BorderColor { get => (Color)GetProperty("BorderColor"); set => SetProperty(value, "BorderColor"); }

        protected override StyledPropertyCollection Parent
        {
            get
            {
                var d = (Owner as DropDownControlStyles)?.Default ?? (Owner as ButtonStyles)?.Default;
                return d == this ? null : d;
            }
        }
    }

    /// <summary>The drop-down form's colours and corners.</summary>
    public class DropDownStyle : BaseStyle
    {
        public Color BackColor { get => (Color)GetProperty("BackColor"); set => SetProperty(value, "BackColor"); }
        public Color BorderColor { get => (Color)GetProperty("BorderColor"); set => SetProperty(value, "BorderColor"); }
        public Corners Corners { get => (Corners)GetProperty("Corners"); set => SetProperty(value, "Corners"); }
    }

    /// <summary>The buttons' states.</summary>
    public class ButtonStyles : BaseStyle
    {
        public ButtonStyles()
        {
            Default = new InputStateStyle();
            Hot = new InputStateStyle();
            Pressed = new InputStateStyle();
            HotPressed = new InputStateStyle();
            Disabled = new InputStateStyle();
        }

        public InputStateStyle Default { get => (InputStateStyle)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public InputStateStyle Hot { get => (InputStateStyle)GetProperty("Hot"); set => SetProperty(value, "Hot"); }
        public InputStateStyle Pressed { get => (InputStateStyle)GetProperty("Pressed"); set => SetProperty(value, "Pressed"); }
        public InputStateStyle HotPressed { get => (InputStateStyle)GetProperty("HotPressed"); set => SetProperty(value, "HotPressed"); }
        public InputStateStyle Disabled { get => (InputStateStyle)GetProperty("Disabled"); set => SetProperty(value, "Disabled"); }
    }

    /// <summary>The line under the text area, unfocused and focused.</summary>
    public class UnderlineStyles : BaseStyle
    {
        public UnderlineStyles()
        {
            Default = new UnderlineStyle();
            Focused = new UnderlineStyle();
        }

        public UnderlineStyle Default { get => (UnderlineStyle)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public UnderlineStyle Focused { get => (UnderlineStyle)GetProperty("Focused"); set => SetProperty(value, "Focused"); }
    }

    public class UnderlineStyle : BaseStyle
    {
        public int Width { get => (int)GetProperty("Width"); set => SetProperty(value, "Width"); }
        public int Indent { get => (int)GetProperty("Indent"); set => SetProperty(value, "Indent"); }
        public Color Color { get => (Color)GetProperty("Color"); set => SetProperty(value, "Color"); }
    }
}
