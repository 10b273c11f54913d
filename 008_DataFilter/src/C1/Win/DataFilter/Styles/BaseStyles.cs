using System.ComponentModel;
using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Colours, font and geometry of an element of the filter controls. A state style (Hot, Pressed ...)
    /// takes what it leaves unset from the style that holds it.
    /// </summary>
    public class BaseSubItemStyle : BaseC1FrameworkStyle
    {
        internal BaseSubItemStyle()
        {
        }

        [Browsable(false), ExcludeFromStyledProperty]
        protected override StyledPropertyCollection Parent => Owner as BaseSubItemStyle;

        public Color BackColor { get => (Color)GetProperty("BackColor"); set => SetProperty(value, "BackColor"); }
        public Color BorderColor { get => (Color)GetProperty("BorderColor"); set => SetProperty(value, "BorderColor"); }
        public Color ForeColor { get => (Color)GetProperty("ForeColor"); set => SetProperty(value, "ForeColor"); }
        public Font Font { get => (Font)GetProperty("Font"); set => SetProperty(value, "Font"); }
        public Thickness Border { get => (Thickness)GetProperty("Border"); set => SetProperty(value, "Border"); }
        public Thickness Margins { get => (Thickness)GetProperty("Margins"); set => SetProperty(value, "Margins"); }
        public Thickness Padding { get => (Thickness)GetProperty("Padding"); set => SetProperty(value, "Padding"); }

        /// <summary>
        /// Takes the settings of a background brush into this style's brush, when it has one.
        /// </summary>
        internal void CopyBackgroundBrushFrom(BackgroundBrushProvider provider)
        {
            BackgroundBrushProviderExtension.Copy(BackBrushProvider, provider);
        }
    }

    /// <summary>
    /// An element style with hot and pressed looks.
    /// </summary>
    public class BaseItemStyle : BaseSubItemStyle
    {
        internal BaseItemStyle()
        {
            Hot = new BaseSubItemStyle();
            Pressed = new BaseSubItemStyle();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseSubItemStyle Hot { get => (BaseSubItemStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseSubItemStyle Pressed { get => (BaseSubItemStyle)GetProperty("Pressed"); internal set => SetProperty(value, "Pressed"); }
    }

    /// <summary>
    /// The style of a text or editor element.
    /// </summary>
    public class BaseTextElementStyle : BaseSubItemStyle
    {
        internal BaseTextElementStyle()
        {
        }
    }

    /// <summary>
    /// The hot look of a drop-down list item.
    /// </summary>
    public class BaseDropDownSubItemStyle : BaseSubItemStyle
    {
        internal BaseDropDownSubItemStyle()
        {
        }
    }

    /// <summary>
    /// The items of a drop-down list.
    /// </summary>
    public class BaseDropDownItemStyle : BaseSubItemStyle
    {
        internal BaseDropDownItemStyle()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseDropDownSubItemStyle Hot { get => (BaseDropDownSubItemStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }
    }

    /// <summary>
    /// A drop-down list: the element showing the choice (with its hot look), the drop-down and its items.
    /// </summary>
    public class BaseDropDownListStyle : BaseSubItemStyle
    {
        internal BaseDropDownListStyle()
        {
            DropDownShadow = true;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseSubItemStyle Hot { get => (BaseSubItemStyle)GetProperty("Hot"); internal set => SetProperty(value, "Hot"); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseDropDownItemStyle Items { get => (BaseDropDownItemStyle)GetProperty("Items"); internal set => SetProperty(value, "Items"); }

        public bool DropDownShadow { get => (bool)GetProperty("DropDownShadow"); set => SetProperty(value, "DropDownShadow"); }
        public Corners DropDownCorners { get => (Corners)GetProperty("DropDownCorners"); set => SetProperty(value, "DropDownCorners"); }
        public Color DropDownBorderColor { get => (Color)GetProperty("DropDownBorderColor"); set => SetProperty(value, "DropDownBorderColor"); }
        public Color DropDownBackColor { get => (Color)GetProperty("DropDownBackColor"); set => SetProperty(value, "DropDownBackColor"); }
    }
}
