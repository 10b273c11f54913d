using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;
using System.ComponentModel;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="ScrollThumbStyle"/> represents style containing display attributes that determine the appearance of scrollbar thumb in popup element on the screen.
    ///</summary>
    public class ScrollThumbStyle : BaseItemStyle
    {
        /// <summary>
        /// These constructor values are the defaults the designer compares against. Hot and Pressed
        /// are always created, because ApplyScrollBarStyle reads them without a null check.
        /// </summary>
        internal ScrollThumbStyle()
        {
            this.Corners = (Corners)0;
            this.Border = (Thickness)0;
            this.Hot = new ScrollThumbHotStyle();
            this.Pressed = new ScrollThumbPressedStyle();
        }

        ///<summary>
        ///The radii of the element corners.
        ///</summary>
        [C1Description("Style.Corners", "The radii of the element corners.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Corners Corners
        {
            get { return (Corners)GetProperty("Corners"); }
            set { SetProperty(value, "Corners"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Corners"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Corners</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeCorners()
        {
            // Only a value that differs from the stored default is written by the designer.
            return !IsDefaultProperty("Corners");
        }

        ///<summary>
        /// Resets the <see cref="Corners"/> to its default value.
        ///</summary>
        protected void ResetCorners()
        {
            // Zero matches the constructor default for Corners.
            ResetProperty("Corners", 0);
        }

        ///<summary>
        ///The thickness of the border around the element.
        ///</summary>
        [C1Description("Style.Border", "The thickness of the border around the element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Thickness Border
        {
            get { return (Thickness)GetProperty("Border"); }
            set { SetProperty(value, "Border"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Border"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Border</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeBorder()
        {
            return !IsDefaultProperty("Border");
        }

        ///<summary>
        /// Resets the <see cref="Border"/> to its default value.
        ///</summary>
        protected void ResetBorder()
        {
            ResetProperty("Border", 1);
        }

        ///<summary>
        ///Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.
        ///</summary>
        [C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ScrollThumbHotStyle Hot
        {
            get { return (ScrollThumbHotStyle)GetProperty("Hot"); }
            internal set { SetProperty(value, "Hot"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Hot"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Hot</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeHot()
        {
            // Hot is persisted as content. It is skipped while all of its members still hold their
            // defaults.
            return !Hot.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="Hot"/> to its default value.
        ///</summary>
        protected void ResetHot()
        {
            // Resets the existing object in place, so elements styled from it keep the same
            // instance.
            Hot.Reset();
        }

        ///<summary>
        ///Gets style containing display attributes that determine the general appearance of pressed element on the screen
        ///</summary>
        [C1Description("Style.Pressed", "Gets style containing display attributes that determine the general appearance of pressed element on the screen")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ScrollThumbPressedStyle Pressed
        {
            get { return (ScrollThumbPressedStyle)GetProperty("Pressed"); }
            internal set { SetProperty(value, "Pressed"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Pressed"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Pressed</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializePressed()
        {
            // Pressed is persisted as content. It is skipped while all of its members still hold
            // their defaults.
            return !Pressed.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="Pressed"/> to its default value.
        ///</summary>
        protected void ResetPressed()
        {
            // Resets the existing object in place rather than assigning a new style.
            Pressed.Reset();
        }
    }
}
