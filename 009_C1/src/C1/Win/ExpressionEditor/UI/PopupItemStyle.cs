using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="PopupItemStyle"/> class represents style containing display attributes that determine the appearance of popup item element on the screen.
    ///</summary>
    public class PopupItemStyle : BasePopupItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PopupItemStyle"/> class.
        /// </summary>
        internal PopupItemStyle()
        {
            // Items start with no padding, margins, border or corner radius. The Reset methods
            // below restore these same values. Hot and Selected are created here so their
            // ShouldSerialize and Reset methods can use them without a null check.
            this.Padding = Thickness.Empty;
            this.Margins = Thickness.Empty;
            this.Border = Thickness.Empty;
            this.Corners = 0;
            this.Hot = new BasePopupItemStyle();
            this.Selected = new BasePopupItemStyle();
        }

        ///<summary>
        ///Gets or sets text font of element.
        ///</summary>
        [C1Description("Style.Font", "Gets or sets text font of element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Font Font
        {
            // No value is set in the constructor. A reset stores the system default font.
            get { return (Font)GetProperty("Font"); }
            set { SetProperty(value, "Font"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Font"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Font</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeFont()
        {
            return !IsDefaultProperty("Font");
        }

        ///<summary>
        /// Resets the <see cref="Font"/> to its default value.
        ///</summary>
        internal void ResetFont()
        {
            // Resetting stores the system default font as the default value.
            ResetProperty("Font", SystemFonts.DefaultFont);
        }

        ///<summary>
        ///Gets or sets the thickness of the padding between the element edges and its content.
        ///</summary>
        [C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Thickness Padding
        {
            get { return (Thickness)GetProperty("Padding"); }
            set { SetProperty(value, "Padding"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Padding"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Padding</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializePadding()
        {
            return !IsDefaultProperty("Padding");
        }

        ///<summary>
        /// Resets the <see cref="Padding"/> to its default value.
        ///</summary>
        internal void ResetPadding()
        {
            // Thickness.Empty matches the constructor default, so a reset value is not serialized.
            ResetProperty("Padding", Thickness.Empty);
        }

        ///<summary>
        ///Gets or sets the thickness of the margins around the element.
        ///</summary>
        [C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Thickness Margins
        {
            get { return (Thickness)GetProperty("Margins"); }
            set { SetProperty(value, "Margins"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Margins"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Margins</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeMargins()
        {
            return !IsDefaultProperty("Margins");
        }

        ///<summary>
        /// Resets the <see cref="Margins"/> to its default value.
        ///</summary>
        internal void ResetMargins()
        {
            // Thickness.Empty matches the constructor default for Margins.
            ResetProperty("Margins", Thickness.Empty);
        }

        ///<summary>
        ///Gets or sets the thickness of the border around the element.
        ///</summary>
        [C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Thickness Border
        {
            get { return (Thickness)GetProperty("Border"); }
            set { SetProperty(value, "Border"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Border"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Border</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeBorder()
        {
            return !IsDefaultProperty("Border");
        }

        ///<summary>
        /// Resets the <see cref="Border"/> to its default value.
        ///</summary>
        internal void ResetBorder()
        {
            // Thickness.Empty matches the constructor default for Border.
            ResetProperty("Border", Thickness.Empty);
        }

        ///<summary>
        ///The radii of the element corners.
        ///</summary>
        [C1Description("Style.Corners", "The radii of the element corners.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual int Corners
        {
            // The radius is a plain int here, unlike the Corners type used by the scroll bar
            // styles.
            get { return (int)GetProperty("Corners"); }
            set { SetProperty(value, "Corners"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Corners"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Corners</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeCorners()
        {
            return !IsDefaultProperty("Corners");
        }

        ///<summary>
        /// Resets the <see cref="Corners"/> to its default value.
        ///</summary>
        protected void ResetCorners()
        {
            // Called without an explicit value, so the reset relies on the base class's stored
            // default for Corners.
            ResetProperty("Corners");
        }

        ///<summary>
        ///Gets or sets the style to be used when item is hot.
        ///</summary>
        [C1Description("Style.Hot", "Gets or sets the style to be used when item is hot.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePopupItemStyle Hot
        {
            get { return (BasePopupItemStyle)GetProperty("Hot"); }
            // Unlike the scroll bar sub-styles, this setter is public, so a caller can replace or
            // null the hot style.
            set { SetProperty(value, "Hot"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Hot"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Hot</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeHot()
        {
            // Hot is persisted as content. It is skipped while all of its members still hold their
            // defaults.
            return !Hot.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="Hot"/> to its default value.
        ///</summary>
        internal void ResetHot()
        {
            Hot.Reset();
        }

        ///<summary>
        ///Gets or sets the style to be used when item is selected.
        ///</summary>
        [C1Description("Style.Selected", "Gets or sets the style to be used when item is selected.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePopupItemStyle Selected
        {
            get { return (BasePopupItemStyle)GetProperty("Selected"); }
            // This setter is public as well. ShouldSerializeSelected and ResetSelected dereference
            // the value without a null check.
            set { SetProperty(value, "Selected"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Selected"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Selected</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeSelected()
        {
            // Selected is persisted as content. It is skipped while all of its members still hold
            // their defaults.
            return !Selected.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="Selected"/> to its default value.
        ///</summary>
        internal void ResetSelected()
        {
            Selected.Reset();
        }
    }

    ///<summary>
    ///The <see cref="BasePopupItemStyle"/> represents display attributes for popup item style variations.
    ///</summary>
    public class BasePopupItemStyle : BaseItemStyle
    {
        /// <summary>
        /// The public constructor lets the Hot and Selected setters accept style objects created
        /// outside this assembly.
        /// </summary>
        public BasePopupItemStyle()
        {
        }
    }
}
