using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="BaseScrollBarStyle"/> represents style containing display attributes that determine the appearance of scroll bar in popup element on the screen.
    ///</summary>
    public class BaseScrollBarStyle : BaseItemStyle
    {
        /// <summary>
        /// Created lazily by ApplyArrowStyle and shared by every arrow it tints. Dispose releases
        /// it only if it was ever created.
        /// </summary>
        ImageTinter _im = null;

        /// <summary>
        /// Registers the four arrow images as styled properties so GetProperty and SetProperty can
        /// store them by name. ApplyArrowStyle reads them back by the same strings.
        /// </summary>
        internal BaseScrollBarStyle() : base(new StyledPropertyInfo[]
        {
            new StyledPropertyInfo("ArrowUp", typeof(Image)),
            new StyledPropertyInfo("ArrowDown", typeof(Image)),
            new StyledPropertyInfo("ArrowLeft", typeof(Image)),
            new StyledPropertyInfo("ArrowRight", typeof(Image))
        })
        {
            // Untinted source images. ApplyArrowStyle recolours them from the button fore colours
            // each time it runs, so these stay as the base for later retints.
            ArrowUp = ImageTinter.GetImageFromResource("ArrowUp.png");
            ArrowDown = ImageTinter.GetImageFromResource("ArrowDown.png");

            ArrowLeft = ImageTinter.GetImageFromResource("ArrowLeft.png");
            ArrowRight = ImageTinter.GetImageFromResource("ArrowRight.png");

            // These constructor values are the defaults the ShouldSerialize and Reset methods
            // below compare against and restore. Changing one here without the matching Reset call
            // makes the designer persist or restore a different value.
            this.Border = (Thickness)1;
            this.Corners = (Corners)0;
            this.ItemsMargins = 0;
            this.Buttons = new ScrollButtonsStyle();
            this.Thumb = new ScrollThumbStyle();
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
            // Zero matches the constructor default, so a reset value is not serialized.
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
            // One matches the constructor default border of this style.
            ResetProperty("Border", 1);
        }

        ///<summary>
        ///The thickness of the margins around scroll bar elements.
        ///</summary>
        [C1Description("Style.Margins", "The thickness of the margins around scroll bar elements.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ItemsMargins
        {
            get { return (int)GetProperty("ItemsMargins"); }
            set { SetProperty(value, "ItemsMargins"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="ItemsMargins"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>ItemsMargins</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeItemsMargins()
        {
            return !IsDefaultProperty("ItemsMargins");
        }

        ///<summary>
        /// Resets the <see cref="ItemsMargins"/> to its default value.
        ///</summary>
        protected void ResetItemsMargins()
        {
            // The cast keeps the boxed default an int, the same type the getter unboxes.
            ResetProperty("ItemsMargins", (int)0);
        }

        /// <summary>
        /// Internal, so these images never appear in the designer or get serialized. They are
        /// replaced only from code.
        /// </summary>
        internal Image ArrowUp
        {
            get { return (Image)GetProperty("ArrowUp"); }
            set { SetProperty(value, "ArrowUp"); }
        }
        internal Image ArrowDown
        {
            get { return (Image)GetProperty("ArrowDown"); }
            set { SetProperty(value, "ArrowDown"); }
        }
        internal Image ArrowLeft
        {
            get { return (Image)GetProperty("ArrowLeft"); }
            set { SetProperty(value, "ArrowLeft"); }
        }
        internal Image ArrowRight
        {
            get { return (Image)GetProperty("ArrowRight"); }
            set { SetProperty(value, "ArrowRight"); }
        }

        ///<summary>
        /// Gets style containing display attributes that determine the general appearance of the scrollbar buttons on the screen. 
        ///</summary>
        [C1Description("ScrollBarStyle.Buttons", "Gets style containing display attributes that determine the general appearance of the scrollbar buttons on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ScrollButtonsStyle Buttons
        {
            get { return (ScrollButtonsStyle)GetProperty("Buttons"); }
            internal set { SetProperty(value, "Buttons"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Buttons"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Buttons</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeButtons()
        {
            // Nested styles are persisted as a whole. They are skipped only while every member of
            // the nested style still holds its default.
            return !Buttons.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="Buttons"/> to its default value.
        ///</summary>
        protected void ResetButtons()
        {
            // Resets the existing object in place instead of replacing it, so elements styled from
            // it keep pointing at the same instance.
            Buttons.Reset();
        }

        ///<summary>
        /// Gets style containing display attributes that determine the general appearance of the scrollbar thumb on the screen. 
        ///</summary>
        [C1Description("ScrollBarStyle.Thumb", "Gets style containing display attributes that determine the general appearance of the scrollbar thumb on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ScrollThumbStyle Thumb
        {
            get { return (ScrollThumbStyle)GetProperty("Thumb"); }
            internal set { SetProperty(value, "Thumb"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Thumb"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Thumb</b> should not be serialized, otherwise True.</returns>
        protected bool ShouldSerializeThumb()
        {
            return !Thumb.IsDefault;
        }

        ///<summary>
        /// Resets the <see cref="Thumb"/> to its default value.
        ///</summary>
        protected void ResetThumb()
        {
            Thumb.Reset();
        }

        /// <summary>
        /// Styles one arrow button in its normal, hot and pressed states. Each state gets the arrow
        /// image tinted with that state's fore colour, centred and fully scaled. The style objects
        /// are created when missing and otherwise reused and overwritten. imageName must be one of
        /// the four registered arrow property names.
        /// </summary>
        internal void ApplyArrowStyle(Element element, string imageName, Thickness margins)
        {
            if (_im == null)
            {
                _im = new ImageTinter();
            }

            if (element.Style == null)
            {
                element.Style = new Style();
            }
            element.Style.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            element.Style.BackImageScaling = C1.Framework.ImageScaling.Full;
            // SetColors produces the tinted image from the stored original, so repeated calls do
            // not compound earlier tints.
            element.Style.BackImage = _im.SetColors((Image)GetProperty(imageName), Buttons.ForeColor, false);
            // Applied after the image assignments, so any value the buttons style sets is applied
            // last.
            Buttons.ApplyToStyle(element.Style);
            element.Style.Margins = margins;

            if (element.Style.Hot == null)
            {
                element.Style.Hot = new Style();
            }
            element.Style.Hot.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            element.Style.Hot.BackImageScaling = C1.Framework.ImageScaling.Full;
            element.Style.Hot.BackImage = _im.SetColors((Image)GetProperty(imageName), Buttons.Hot.ForeColor, false);
            Buttons.Hot.ApplyToStyle(element.Style.Hot);
            // Hot and pressed reuse the normal-state border thickness, so the button does not
            // change size between states.
            element.Style.Hot.Border = Buttons.Border;
            element.Style.Hot.Margins = margins;

            if (element.Style.Pressed == null)
            {
                element.Style.Pressed = new Style();
            }
            element.Style.Pressed.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            element.Style.Pressed.BackImageScaling = C1.Framework.ImageScaling.Full;
            element.Style.Pressed.BackImage = _im.SetColors((Image)GetProperty(imageName), Buttons.Pressed.ForeColor, false);
            Buttons.Pressed.ApplyToStyle(element.Style.Pressed);
            element.Style.Pressed.Border = Buttons.Border;
            element.Style.Pressed.Margins = margins;
        }

        /// <summary>
        /// Applies this style to a scroll bar, its page areas, both arrow buttons and the thumb.
        /// bVertical selects which arrow images are used and the axis of the margins.
        /// </summary>
        internal void ApplyScrollBarStyle(ScrollBarElement a, bool bVertical)
        {
            if (a.Style == null)
            {
                a.Style = new Style();
            }
            ApplyToStyle(a.Style);

            if (a.PageDownButton.Style == null)
            {
                a.PageDownButton.Style = new Style();
            }
            ApplyToStyle(a.PageDownButton.Style);
            // Page areas take the bar's colours but always draw without a border.
            a.PageDownButton.Style.Border = (Thickness)0;

            if (a.PageUpButton.Style == null)
            {
                a.PageUpButton.Style = new Style();
            }
            ApplyToStyle(a.PageUpButton.Style);
            a.PageUpButton.Style.Border = (Thickness)0;

            // The margin is applied across the bar only. For ItemsMargins = 2 on a vertical bar,
            // this gives Thickness(2, 0), so items are inset by 2 on the left and right and not
            // along the scroll direction.
            Thickness t = bVertical ? new Thickness(ItemsMargins, 0) : new Thickness(0, ItemsMargins);
            // On a horizontal bar, the down button shows the right arrow and the up button shows
            // the left arrow.
            ApplyArrowStyle(a.LineDownButton,
                bVertical ? "ArrowDown" : "ArrowRight",
                t);
            ApplyArrowStyle(a.LineUpButton,
                bVertical ? "ArrowUp" : "ArrowLeft",
                t);

            if (a.Thumb.Style == null)
            {
                a.Thumb.Style = new Style();
            }
            Thumb.ApplyToStyle(a.Thumb.Style);
            a.Thumb.Style.Margins = t;

            if (a.Thumb.Style.Hot == null)
            {
                a.Thumb.Style.Hot = new Style();
            }
            Thumb.Hot.ApplyToStyle(a.Thumb.Style.Hot);
            // Corners and border come from the normal thumb style, so the thumb keeps its shape
            // while hovered or pressed.
            a.Thumb.Style.Hot.Corners = Thumb.Corners;
            a.Thumb.Style.Hot.Border = Thumb.Border;
            a.Thumb.Style.Hot.Margins = t;

            if (a.Thumb.Style.Pressed == null)
            {
                a.Thumb.Style.Pressed = new Style();
            }
            Thumb.Pressed.ApplyToStyle(a.Thumb.Style.Pressed);
            a.Thumb.Style.Pressed.Corners = Thumb.Corners;
            a.Thumb.Style.Pressed.Border = Thumb.Border;
            a.Thumb.Style.Pressed.Margins = t;
        }

        /// <summary>
        /// A panel's horizontal bar gets the left and right arrows. Its vertical bar gets the up
        /// and down arrows.
        /// </summary>
        internal void ApplyPanelStyle(ScrollBarPanel a)
        {
            ApplyScrollBarStyle(a.ScrollBarHorizontal, false);
            ApplyScrollBarStyle(a.ScrollBarVertical, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _im stays null when no arrow was ever styled.
                if (_im != null)
                {
                    _im.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
