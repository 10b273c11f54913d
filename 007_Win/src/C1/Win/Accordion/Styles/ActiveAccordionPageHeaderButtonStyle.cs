using System.ComponentModel;
using C1.Win.Accordion.Localization;
using C1.Win.Accordion.Styles.Base;
using C1.Win.Themes;
using C1.Framework;

namespace C1.Win.Accordion.Styles
{
    /// <summary>
    /// Contains style elements that determine the visual appearance of <see cref="AccordionPage"/> active header button.
    /// </summary>
    public class ActiveAccordionPageHeaderButtonStyle : BaseC1FrameworkStyle
    {
        #region Constructors
        internal ActiveAccordionPageHeaderButtonStyle()
        {
         Default = new BasePageHeaderButtonStyle();
         Hot = new BasePageHeaderButtonStyle();
         Pressed = new BasePageHeaderButtonStyle();
        }

        #endregion
		#region Properties

        /// <summary>
		/// Gets style containing display attributes that determine the general appearance of element on the screen.
		/// </summary>
        [C1Description("Style.Default", "Gets style containing display attributes that determine the general appearance of element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BasePageHeaderButtonStyle Default
		{
            get { return (BasePageHeaderButtonStyle)GetProperty(nameof(Default)); }
            internal set
			{
                SetProperty(value, nameof(Default));
			}
		}
        /// @exclude 
		protected bool ShouldSerializeDefault()
		{
			return !Default.IsDefault;
		}
        /// @exclude 
		protected void ResetDefault()
		{
			Default.Reset();
		}

		/// <summary>
		/// Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.
		/// </summary>
        [C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BasePageHeaderButtonStyle Hot
		{
            get { return (BasePageHeaderButtonStyle)GetProperty(nameof(Hot)); }
            internal set
			{
                SetProperty(value, nameof(Hot));
			}
		}
        /// @exclude 
		protected bool ShouldSerializeHot()
		{
			return !Hot.IsDefault;
		}
        /// @exclude 
		protected void ResetHot()
		{
			Hot.Reset();
		}

		/// <summary>
		/// Gets style containing display attributes that determine the general appearance of element on the screen when it is pressed.
		/// </summary>
        [C1Description("Style.Pressed", "Gets style containing display attributes that determine the general appearance of element on the screen when it is pressed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BasePageHeaderButtonStyle Pressed
		{
            get { return (BasePageHeaderButtonStyle)GetProperty(nameof(Pressed)); }
            internal set
			{
                SetProperty(value, nameof(Pressed));
			}
		}
        /// @exclude 
		protected bool ShouldSerializePressed()
		{
			return !Pressed.IsDefault;
		}
        /// @exclude 
		protected void ResetPressed()
		{
			Pressed.Reset();
		}
		#endregion

        /// @include-file ../Shared/BaseC1FrameworkStyle-AccordionStyling.ApplyToStyle.xml
        public override bool ApplyToStyle(C1.Framework.Style dst)
        {
            if (dst == null)
            {
                return false;
            }

            base.ApplyToStyle(dst);

            // Default goes onto dst itself, Hot and Pressed onto dst's state sub-styles; a null
            // sub-style is passed on, since no null check is made here.
            Default.ApplyToStyle(dst);
            Hot.ApplyToStyle(dst.Hot);
            Pressed.ApplyToStyle(dst.Pressed);

            return true;
        }
    }
}
