using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;
using System.ComponentModel;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="PopupStyle"/> class represents style containing display attributes that determine the appearance of popup element on the screen.
    ///</summary>
    public class PopupStyle : BasePropStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PopupStyle"/> class.
        /// </summary>
        internal PopupStyle()
        {
            // The scroll bar style is created once here. Its setter is private, so callers can
            // only modify it, not replace it.
            this.ScrollBar = new BaseScrollBarStyle();
        }

        ///<summary>
        ///The thickness of the margins around the element.
        ///</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Thickness Margins
        {
            get { return base.Margins; }
            set { base.Margins = value; }
        }

        ///<summary>
        ///Gets style contains display attributes that determine the appearance of scroll bar in popup element on the screen.
        ///</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseScrollBarStyle ScrollBar
        {
            get { return (BaseScrollBarStyle)GetProperty("ScrollBar"); }
            private set { SetProperty(value, "ScrollBar"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="ScrollBar"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>ScrollBar</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeScrollBar()
        {
            // ScrollBar is persisted as content. It is skipped while all of its members still hold
            // their defaults.
            return !ScrollBar.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="ScrollBar"/> to its default value.
        ///</summary>
        protected void ResetScrollbar()
        {
            // Resets the existing scroll bar style in place.
            ScrollBar.Reset();
        }
    }
}
