using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.RulesManager.Styles
{
    /// <summary>
    /// The styles of the rules manager: the common look, the rule rows, buttons, text boxes, strings
    /// and drop-downs. Changing a value restyles the control.
    /// </summary>
    public class RulesManagerStyles : BaseStyle
    {
        internal RulesManagerStyles(RulesManagerThemeProvider provider) : base(provider, null)
        {
            Root = "C1RulesManager";
            Common = new CommonStyle();
            Rules = new RulesStyle();
            Buttons = new ButtonsStyle();
            TextBoxes = new TextBoxesStyle();
            Strings = new StringsStyle();
            DropDowns = new DropDownsStyle();
        }

        public CommonStyle Common { get => (CommonStyle)GetProperty("Common"); set => SetProperty(value, "Common"); }
        public RulesStyle Rules { get => (RulesStyle)GetProperty("Rules"); set => SetProperty(value, "Rules"); }
        public ButtonsStyle Buttons { get => (ButtonsStyle)GetProperty("Buttons"); set => SetProperty(value, "Buttons"); }
        public TextBoxesStyle TextBoxes { get => (TextBoxesStyle)GetProperty("TextBoxes"); set => SetProperty(value, "TextBoxes"); }
        public StringsStyle Strings { get => (StringsStyle)GetProperty("Strings"); set => SetProperty(value, "Strings"); }
        public DropDownsStyle DropDowns { get => (DropDownsStyle)GetProperty("DropDowns"); set => SetProperty(value, "DropDowns"); }
    }

    /// <summary>
    /// The look shared by the whole control: background, border, spacing, lines and glyph images.
    /// </summary>
    public class CommonStyle : BaseElementStyle
    {
        internal CommonStyle()
        {
            BorderColor = Color.Empty;
            EmptyBackColor = Color.Empty;
            LineColor = Color.Empty;
            Icons = new IconsStyle();
        }

        /// <summary>Horizontal space between child elements.</summary>
        public int ChildSpacingHorz { get => (int)GetProperty("ChildSpacingHorz"); set => SetProperty(value, "ChildSpacingHorz"); }
        /// <summary>Vertical space between child elements.</summary>
        public int ChildSpacingVert { get => (int)GetProperty("ChildSpacingVert"); set => SetProperty(value, "ChildSpacingVert"); }
        public Color BorderColor { get => (Color)GetProperty("BorderColor"); set => SetProperty(value, "BorderColor"); }
        /// <summary>The background of the control outside its elements.</summary>
        public Color EmptyBackColor { get => (Color)GetProperty("EmptyBackColor"); set => SetProperty(value, "EmptyBackColor"); }
        /// <summary>Thickness of lines and separators.</summary>
        public int Line { get => (int)GetProperty("Line"); set => SetProperty(value, "Line"); }
        public Color LineColor { get => (Color)GetProperty("LineColor"); set => SetProperty(value, "LineColor"); }
        public IconsStyle Icons { get => (IconsStyle)GetProperty("Icons"); set => SetProperty(value, "Icons"); }

        public override bool ApplyToStyle(Style dst)
        {
            if (!base.ApplyToStyle(dst))
                return false;
            dst.ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSize(ChildSpacingHorz, ChildSpacingVert);
            return true;
        }
    }

    /// <summary>
    /// Images that replace the built-in glyphs (null: the built-in glyph).
    /// </summary>
    public class IconsStyle : BaseC1FrameworkStyle
    {
        internal IconsStyle() { }

        public Image UpArrow { get => (Image)GetProperty("UpArrow"); set => SetProperty(value, "UpArrow"); }
        public Image DownArrow { get => (Image)GetProperty("DownArrow"); set => SetProperty(value, "DownArrow"); }
        public Image Expand { get => (Image)GetProperty("Expand"); set => SetProperty(value, "Expand"); }
        public Image Delete { get => (Image)GetProperty("Delete"); set => SetProperty(value, "Delete"); }
    }

    /// <summary>
    /// The look of an element that reacts to the mouse, in each of its states.
    /// </summary>
    public class ClickableElementStyle : BaseElementStyle
    {
        internal ClickableElementStyle()
        {
            Default = new StateElementStyle();
            Hot = new StateElementStyle();
            Pressed = new StateElementStyle();
            HotPressed = new StateElementStyle();
            Selected = new SelectedStateElementStyle();
        }

        public StateElementStyle Default { get => (StateElementStyle)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public StateElementStyle Hot { get => (StateElementStyle)GetProperty("Hot"); set => SetProperty(value, "Hot"); }
        public StateElementStyle Pressed { get => (StateElementStyle)GetProperty("Pressed"); set => SetProperty(value, "Pressed"); }
        public StateElementStyle HotPressed { get => (StateElementStyle)GetProperty("HotPressed"); set => SetProperty(value, "HotPressed"); }
        /// <summary>The look of the selected item of a list.</summary>
        public SelectedStateElementStyle Selected { get => (SelectedStateElementStyle)GetProperty("Selected"); set => SetProperty(value, "Selected"); }
    }

    /// <summary>
    /// The selected state of a list item, with the accent bar drawn at its side.
    /// </summary>
    public class SelectedStateElementStyle : StateElementStyle
    {
        internal SelectedStateElementStyle()
        {
            SideAccentColor = Color.Empty;
        }

        public Color SideAccentColor { get => (Color)GetProperty("SideAccentColor"); set => SetProperty(value, "SideAccentColor"); }
        /// <summary>Width of the accent bar.</summary>
        public int Width { get => (int)GetProperty("Width"); set => SetProperty(value, "Width"); }
        public int IndentX { get => (int)GetProperty("IndentX"); set => SetProperty(value, "IndentX"); }
        public int IndentY { get => (int)GetProperty("IndentY"); set => SetProperty(value, "IndentY"); }
        /// <summary>Corner radius of the accent bar.</summary>
        public int Corners { get => (int)GetProperty("Corners"); set => SetProperty(value, "Corners"); }
    }

    /// <summary>
    /// The rule rows of the list: their states, fonts, the preview and toolbar corners and the action
    /// glyphs.
    /// </summary>
    public class RulesStyle : ClickableElementStyle
    {
        internal RulesStyle()
        {
            Glyph = new ClickableElementStyle();
        }

        /// <summary>Font of the rule name.</summary>
        public Font Font { get => (Font)GetProperty("Font"); set => SetProperty(value, "Font"); }
        /// <summary>Font of the range a rule applies to.</summary>
        public Font Font2 { get => (Font)GetProperty("Font2"); set => SetProperty(value, "Font2"); }
        /// <summary>Corner radius of the format preview.</summary>
        public int FormatCorners { get => (int)GetProperty("FormatCorners"); set => SetProperty(value, "FormatCorners"); }
        /// <summary>Corner radius of the format toolbar.</summary>
        public int ToolbarCorners { get => (int)GetProperty("ToolbarCorners"); set => SetProperty(value, "ToolbarCorners"); }
        /// <summary>The delete and move glyph buttons of a row.</summary>
        public ClickableElementStyle Glyph { get => (ClickableElementStyle)GetProperty("Glyph"); set => SetProperty(value, "Glyph"); }
    }

    /// <summary>
    /// Text boxes in each state, the button inside them and their underline.
    /// </summary>
    public class TextBoxesStyle : BaseElementStyle
    {
        internal TextBoxesStyle()
        {
            Default = new StateElementStyle();
            Hot = new StateElementStyle();
            Selected = new StateElementStyle();
            HotSelected = new StateElementStyle();
            Disabled = new StateElementStyle();
            Invalid = new StateElementStyle();
            Button = new ClickableElementStyle();
            Underline = new UnderlineStyle();
        }

        public StateElementStyle Default { get => (StateElementStyle)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public StateElementStyle Hot { get => (StateElementStyle)GetProperty("Hot"); set => SetProperty(value, "Hot"); }
        /// <summary>The text box holding the focus.</summary>
        public StateElementStyle Selected { get => (StateElementStyle)GetProperty("Selected"); set => SetProperty(value, "Selected"); }
        public StateElementStyle HotSelected { get => (StateElementStyle)GetProperty("HotSelected"); set => SetProperty(value, "HotSelected"); }
        public StateElementStyle Disabled { get => (StateElementStyle)GetProperty("Disabled"); set => SetProperty(value, "Disabled"); }
        /// <summary>A text box whose text is not valid.</summary>
        public StateElementStyle Invalid { get => (StateElementStyle)GetProperty("Invalid"); set => SetProperty(value, "Invalid"); }
        public ClickableElementStyle Button { get => (ClickableElementStyle)GetProperty("Button"); set => SetProperty(value, "Button"); }
        public UnderlineStyle Underline { get => (UnderlineStyle)GetProperty("Underline"); set => SetProperty(value, "Underline"); }
    }

    /// <summary>
    /// The line drawn under a text box, in each state.
    /// </summary>
    public class UnderlineStyle : BaseC1FrameworkStyle
    {
        internal UnderlineStyle()
        {
            Default = new StateUnderlineStyle();
            Hot = new StateUnderlineStyle();
            Focused = new StateUnderlineStyle();
            Readonly = new StateUnderlineStyle();
            Disabled = new StateUnderlineStyle();
        }

        public StateUnderlineStyle Default { get => (StateUnderlineStyle)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public StateUnderlineStyle Hot { get => (StateUnderlineStyle)GetProperty("Hot"); set => SetProperty(value, "Hot"); }
        public StateUnderlineStyle Focused { get => (StateUnderlineStyle)GetProperty("Focused"); set => SetProperty(value, "Focused"); }
        public StateUnderlineStyle Readonly { get => (StateUnderlineStyle)GetProperty("Readonly"); set => SetProperty(value, "Readonly"); }
        public StateUnderlineStyle Disabled { get => (StateUnderlineStyle)GetProperty("Disabled"); set => SetProperty(value, "Disabled"); }
    }

    /// <summary>
    /// The underline of a text box in one state: its width, indent and colour.
    /// </summary>
    public class StateUnderlineStyle : BaseC1FrameworkStyle
    {
        internal StateUnderlineStyle()
        {
            Color = Color.Empty;
        }

        public int Width { get => (int)GetProperty("Width"); set => SetProperty(value, "Width"); }
        public int Indent { get => (int)GetProperty("Indent"); set => SetProperty(value, "Indent"); }
        public Color Color { get => (Color)GetProperty("Color"); set => SetProperty(value, "Color"); }
    }

    /// <summary>
    /// The drop-downs: their corners, the form of an editor drop-down and the lists.
    /// </summary>
    public class DropDownsStyle : BaseC1FrameworkStyle
    {
        internal DropDownsStyle()
        {
            Form = new FormStyle();
            List = new ListStyle();
        }

        /// <summary>Corner radius of a drop-down.</summary>
        public int Corners { get => (int)GetProperty("Corners"); set => SetProperty(value, "Corners"); }
        public FormStyle Form { get => (FormStyle)GetProperty("Form"); set => SetProperty(value, "Form"); }
        public ListStyle List { get => (ListStyle)GetProperty("List"); set => SetProperty(value, "List"); }
    }
}
