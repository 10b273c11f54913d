using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accordion;
using C1.Win.Themes;
using C1.Win.Accordion.Localization;


namespace C1.Win.Accordion.Styles
{
	#region C1AccordionPageHeaderStyle

	/// <summary>
	/// Determines the appearance of the element on the screen.
	/// </summary>
	public class AccordionPageHeaderStyle : StateElementBaseStyle
	{
        /// <summary>
        /// This is the page style that owns this header, and it may be null. When it is set, it
        /// supplies the header's default Font.
        /// </summary>
        private AccordionPageStyle _ownerStyle;

        /// <summary>
        /// A header built this way has no owner, so its Font default falls back to the base
        /// per-property behaviour.
        /// </summary>
        internal AccordionPageHeaderStyle() : this(null)
        {
        }

        internal AccordionPageHeaderStyle(AccordionPageStyle style)
		{
            // The owner is stored before any property is set, because the Font default logic reads
            // it.
            _ownerStyle = style;
            // ResetPadding restores this same resource value.
            this.Padding = AccordionResources.IconPadding;
            // Center on both axes matches the value used by ResetHorizontalAlignment and
            // ResetVerticalAlignment.
            this.HorizontalAlignment = Alignment.Center;
            this.VerticalAlignment = Alignment.Center;
            HeaderText = new HeaderTextItemStyle();
            Default = new BasePageHeaderStyle (); 
            Hot = new BasePageHeaderStyle ();
            Disabled  = new BasePageHeaderStyle ();
            // The button style receives this header as its parent.
            HeaderButton = new AccordionPageHeaderButtonStyle(this);
		}

        #region property Alignment

        /// <summary>
        /// Gets or sets the HorizontalAlignment of the icons in the page header. 
        /// </summary>
        [C1Description("Style.HorizontalAlignment", "Gets or sets the HorizontalAlignment of the icons in the page header.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Alignment HorizontalAlignment 
        {
            get
            { 
                return (Alignment)GetProperty("HorizontalAlignment");
            } 
            set
            { 
                SetProperty(value, "HorizontalAlignment");
            }
        }

        /// <summary>
        /// shall persist the HorizontalAlignment property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHorizontalAlignment()
        {
            return !IsPropertyDefault("HorizontalAlignment");
        }

        /// <summary>
        /// Resets the HorizontalAlignment to its default value.
        /// </summary>
        protected void ResetHorizontalAlignment()
        {
            // This must match the Center value set in the constructor.
            ResetProperty("HorizontalAlignment", Alignment.Center);
        }

        /// <summary>
        /// Gets or sets the VerticalAlignment of the icons in the page header.
        /// </summary>
        [C1Description("Style.VerticalAlignment", "Gets or sets the VerticalAlignment of the icons in the page header.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Alignment VerticalAlignment
        {
            get
            { 
                return (Alignment)GetProperty("VerticalAlignment");
            } 
            set
            { 
                SetProperty(value, "VerticalAlignment");
            }
        }

        /// <summary>
        /// shall persist the VerticalAlignment property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeVerticalAlignment()
        {
            return !IsPropertyDefault("VerticalAlignment");
        }

        /// <summary>
        /// Resets the VerticalAlignment to its default value.
        /// </summary>
        protected void ResetVerticalAlignment()
        {
            // This must match the Center value set in the constructor.
            ResetProperty("VerticalAlignment", Alignment.Center);
        }

        /// <summary>
        /// This maps the two independent alignment properties onto one of the nine ImageAlignment
        /// cells. Near and Left count as the leading edge; Center and Middle count as the middle.
        /// Only Far selects the trailing edge on either axis. For example, Horizontal Far with
        /// Vertical Near gives TopRight.
        /// </summary>
        internal ImageAlignment GetImageAlignment()
        {
            switch (HorizontalAlignment)
            {
                case Alignment.Near:
                case Alignment.Left:
                    switch (VerticalAlignment)
                    {
                        case Alignment.Near:
                        case Alignment.Left:
                            return ImageAlignment.TopLeft;
                        case Alignment.Center:
                        case Alignment.Middle:
                            return ImageAlignment.MiddleLeft;
                        case Alignment.Far:
                            return ImageAlignment.BottomLeft;
                    }
                    break;
                case Alignment.Center:
                case Alignment.Middle:
                    switch (VerticalAlignment)
                    {
                        case Alignment.Near:
                        case Alignment.Left:
                            return ImageAlignment.TopCenter;
                        case Alignment.Center:
                        case Alignment.Middle:
                            return ImageAlignment.MiddleCenter;
                        case Alignment.Far:
                            return ImageAlignment.BottomCenter;
                    }
                    break;
                case Alignment.Far:
                    switch (VerticalAlignment)
                    {
                        case Alignment.Near:
                        case Alignment.Left:
                            return ImageAlignment.TopRight;
                        case Alignment.Center:
                        case Alignment.Middle:
                            return ImageAlignment.MiddleRight;
                        case Alignment.Far:
                            return ImageAlignment.BottomRight;
                    }
                    break;
            }
            // This is reached when either alignment holds a value not listed in the cases above,
            // in which case the icon is centred.
            return ImageAlignment.MiddleCenter; // default
        }

        #endregion

        #region Padding

        /// <summary>
        /// Gets or sets the thickness of the padding between the element edges and its content.
        /// </summary>
        [C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Thickness Padding
        {
            get
            {
                return (Thickness)GetProperty("Padding");
            }
            set
            {
                SetProperty(value, "Padding");
            }
        }

        /// <summary>
        /// shall persist the Padding property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializePadding()
        {
			// For Padding this delegates to IsPropertyDefault. Only the Font name is special-cased
			// there, so the result is the base check.
			return !IsPropertyDefault("Padding");
		}

        /// <summary>
        /// Resets the Padding to its default value.
        /// </summary>
        protected void ResetPadding()
        {
            ResetProperty("Padding", AccordionResources.IconPadding);
        }

        #endregion

        #region HeaderButton

        /// <summary>
        /// Gets AccordionPageHeaderButtonStyle containing display attributes that determine the general appearance of the control Header buttons (Expand/Collapse and close button) on the screen.
        /// </summary>
        [C1Description("Style.Header.HeaderButton", "The style that determines an appearance of the page header expand-collapse icon and close button.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AccordionPageHeaderButtonStyle HeaderButton
        {
            get
            {
                return (AccordionPageHeaderButtonStyle)GetProperty("HeaderButton");
            }
            internal set
            {
                SetProperty(value, "HeaderButton");
            }
        }

        /// <summary>
        /// shall persist the HeaderButton property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHeaderButton()
        {
            // HeaderButton is a nested style, so it is persisted only when something inside it has
            // changed.
            return !HeaderButton.IsDefault;
        }

        /// <summary>
        /// Resets the HeaderButton to its default value.
        /// </summary>
        protected void ResetHeaderButton()
        {
            // This resets the nested style in place; the instance itself is kept.
            HeaderButton.Reset();
        }
        #endregion

        #region Header

        /// <summary>
        /// Gets or sets a style determines the appearance of the C1.Win.Accordion.C1AccordionPage.HeaderText on the screen.
        /// </summary>
        [C1Description("Style.HeaderText", "Gets or sets a style determines the appearance of the C1AccordionPage.HeaderText on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HeaderTextItemStyle HeaderText
        {
            get
            {
                return (HeaderTextItemStyle)GetProperty("HeaderText");
            }
            set
            {
                SetProperty(value, "HeaderText");
            }
        }

        /// <summary>
        /// Shall persist the HeaderStyle value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHeaderText()
        {
            return !HeaderText.IsDefault;
        }

        /// <summary>
        /// Resets Header property value.
        /// </summary>
        protected void ResetHeaderText()
        {
            HeaderText.Reset();
        }

        /// <summary>
        /// Text font of the C1AccordionPage's header.
        /// </summary>
        [C1Description("Style.Header.Font", "Text font of the C1AccordionPage's header.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Font Font
        {
            get
            {
                return (Font)GetProperty("Font");
            }
            set
            {
                SetProperty(value, "Font");
            }
        }

        /// <summary>
        /// Shall persist the Font property value.
        /// </summary>
        /// <returns>Whether to persist.</returns>
        protected bool ShouldSerializeFont()
        {
            // A header Font equal to the owner page's Font is treated as default and is not
            // persisted.
            return !IsPropertyDefault("Font");
        }
        /// <summary>
        /// Resets Font to its default value.
        /// </summary>
        protected internal	void ResetFont()
        {
            // With an owner, the override of ResetProperty receives this call and copies the
            // owner's Font.
            ResetProperty("Font", null);
        }

        #endregion

        #region Default

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of element on the screen.
        /// </summary>
        [C1Description("Style.Default", "Gets style containing display attributes that determine the general appearance of element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageHeaderStyle Default
        {
            get
            {
                return (BasePageHeaderStyle)GetProperty("Default");
            }
            internal set
            {
                SetProperty(value, "Default");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDefault()
        {
            return !Default.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetDefault()
        {
            Default.Reset();
        }

        #endregion

        #region Hot

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.
        /// </summary>
        [C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageHeaderStyle Hot
        {
            get
            {
                return (BasePageHeaderStyle )GetProperty("Hot");
            }
            internal set
            {
                SetProperty(value, "Hot");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHot()
        {
            return !Hot.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetHot()
        {
            Hot.Reset();
        }

        #endregion

        #region Disabled

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of disabled element on the screen.
        /// </summary>
        [C1Description("Style.Disabled", "Gets style containing display attributes that determine the general appearance of disabled element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageHeaderStyle Disabled
        {
            get
            {
                return (BasePageHeaderStyle)GetProperty("Disabled");
            }
            internal set
            {
                SetProperty(value, "Disabled");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDisabled()
        {
            return !Disabled.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetDisabled()
        {
            Disabled.Reset();
        }

        #endregion

        /// <summary>
        /// This copies the header-wide font, padding and alignment into one state slot, then lets
        /// the per-state style apply its own values on top, so the state settings win. The border
        /// is always cleared for headers. A null slot, meaning that state is not present in the
        /// destination, is skipped.
        /// </summary>
        private void ApplyVisualElement(Style style, BaseC1FrameworkStyle visualElementStyle)
        {
            if (style != null)
            {
                style.Font = this.Font;
                style.Padding = this.Padding;
                style.VerticalAlignment = VerticalAlignment;
                style.HorizontalAlignment = HorizontalAlignment;
                style.Border = Thickness.Empty;
                visualElementStyle.ApplyToStyle(style);
            }
        }

        /// <summary>
        /// This returns false only for a null destination. The base values go in first so that the
        /// Default, Hot and Disabled layers can override them. Hot and Disabled are written into
        /// the destination's own sub-styles.
        /// </summary>
        public override bool ApplyToStyle(Style dst)
        {
            if (dst == null)
                return false;

            // This is applied before the state layers; if it came after them, base values would
            // overwrite the per-state settings.
            base.ApplyToStyle(dst);
           
            ApplyVisualElement(dst, this.Default);
            ApplyVisualElement(dst.Hot, this.Hot);
            ApplyVisualElement(dst.Disabled, this.Disabled);
            return true;
        }

        /// <summary>
        /// Font counts as default while it equals the owning page style's Font, not a fixed value,
        /// so a header that follows the page font is not persisted. With no owner it falls back to
        /// the base per-property default check. Every other property name goes straight to the base
        /// check.
        /// </summary>
        internal bool IsPropertyDefault(string name)
        {
            if (name == "Font")
                if (_ownerStyle != null)
                    return this.Font.Equals(_ownerStyle.Font);
            
            return base.IsDefaultProperty(name);
        }

        /// <summary>
        /// Resetting Font on a header that has an owner copies the owner's current Font rather than
        /// clearing to a stored default. A disposed style, or one without an owner, takes the base
        /// reset path.
        /// </summary>
        protected override void ResetProperty(string name)
        {
            if (name == "Font" && !IsDisposed)
            {
                if (_ownerStyle != null)
                {
                    this.Font = _ownerStyle.Font;
                    return;
                }
            }
            base.ResetProperty(name);
        }
    }

    #endregion
    
    #region C1AccordionPageHeaderStyle

    /// <summary>
    /// Determines the appearance of the active C1.Win.Accordion.C1AccordionPage header element on the screen.
    /// </summary>
    public class ActiveAccordionPageHeaderStyle : BaseC1FrameworkStyle
	{
        internal ActiveAccordionPageHeaderStyle()
		{
            Default = new BasePageHeaderStyle();
            Hot = new BasePageHeaderStyle ();
            HeaderButton = new ActiveAccordionPageHeaderButtonStyle();
        }

        #region HeaderButton

        /// <summary>
        /// Gets AccordionPageHeaderButtonStyle containing display attributes that determine the general appearance of the control Header buttons (Expand/Collapse and close button) on the screen.
        /// </summary>
        [C1Description("Style.Header.HeaderButton", "The style that determines an appearance of the page header expand-collapse icon and close button.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActiveAccordionPageHeaderButtonStyle HeaderButton
        {
            get
            {
                return (ActiveAccordionPageHeaderButtonStyle)GetProperty("HeaderButton");
            }
            internal set
            {
                SetProperty(value, "HeaderButton");
            }
        }

        /// <summary>
        /// shall persist the HeaderButton property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHeaderButton()
        {
            return !HeaderButton.IsDefault;
        }

        /// <summary>
        /// Resets the HeaderButton to its default value.
        /// </summary>
        protected void ResetHeaderButton()
        {
            HeaderButton.Reset();
        }
        #endregion

        #region Default

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of element on the screen.
        /// </summary>
        [C1Description("Style.Default", "Gets style containing display attributes that determine the general appearance of element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageHeaderStyle Default
        {
            get
            {
                return (BasePageHeaderStyle)GetProperty("Default");
            }
            internal set
            {
                SetProperty(value, "Default");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDefault()
        {
            return !Default.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetDefault()
        {
            Default.Reset();
        }

        #endregion

        #region Hot

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.
        /// </summary>
        [C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageHeaderStyle Hot
        {
            get
            {
                return (BasePageHeaderStyle)GetProperty("Hot");
            }
            internal set
            {
                SetProperty(value, "Hot");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHot()
        {
            return !Hot.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetHot()
        {
            Hot.Reset();
        }

        #endregion

        /// <summary>
        /// The active header has only Default and Hot states and no Disabled. Default is written
        /// straight onto the destination and Hot onto dst.Hot. Font, padding and alignment are not
        /// copied here.
        /// </summary>
        public override bool ApplyToStyle(Style dst)
        {
            if (dst == null)
                return false;

            base.ApplyToStyle(dst);

            Default.ApplyToStyle(dst);
            Hot.ApplyToStyle(dst.Hot);
            return true;
        }
    }

    #endregion

    #region C1AccordionPageStyle

	/// <summary>
	/// Determines the appearance of the element on the screen.
	/// </summary>
	public class AccordionPageStyle : StateElementBaseStyle
	{
        internal AccordionPageStyle( )
		{
            // The values set here must match the ones used by ResetBorder (1) and ResetMargins
            // (5), or a reset will not return to the constructor state.
            Border = 1;
            Margins = 5;
            // The header gets this page style as its owner so that its Font defaults to and tracks
            // the page Font. Header is therefore created before anything reads or resets the Font.
            Header = new AccordionPageHeaderStyle(this);
            Default = new BasePageStyle();
            Hot = new BasePageStyle();
            Disabled = new BasePageStyle();
            // Corners is set through its property, so the negative clamp applies here too.
            Corners = 0;
        }

      	#region Method ApplyToStyle

        /// <summary>
        /// The page-wide font, border, margins and corner radius are written first, and the state
        /// style is applied afterwards so it can override them. Null state slots are skipped.
        /// </summary>
        private void ApplyVisualElement(Style style, BaseC1FrameworkStyle visualElementStyle)
        {
            if (style != null)
            {
                style.Font = this.Font;
                style.Border = this.Border;
                style.Margins = this.Margins;
                // The page radius is an int, and it is cast straight to the Corners type here.
                style.Corners = (Corners)this.Corners;

                visualElementStyle.ApplyToStyle(style);
            }
        }

        /// <summary>
        /// This returns false for a null destination. Otherwise it layers base values, then
        /// Default, Hot and Disabled.
        /// </summary>
        public override bool ApplyToStyle(Style dst)
        {
            if (dst == null)
                return false;
            base.ApplyToStyle(dst);

            ApplyVisualElement(dst, this.Default);
            ApplyVisualElement(dst.Hot, this.Hot);
            ApplyVisualElement(dst.Disabled, this.Disabled);
            return true;
        }
        #endregion  ApplyToStyle

        #region Border

        /// <summary>
        /// Gets or sets the thickness of the border around the element.
        /// </summary>
        [C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Border
		{
            get
            {
                return (Thickness)GetProperty("Border");
            }
			set 
			{
                SetProperty(value, "Border");
			}
		}

        /// <summary>
        /// shall persist the Border property value.
        /// </summary>
        /// <returns></returns>
		protected bool ShouldSerializeBorder()
		{
			return !IsDefaultProperty("Border");
		}

        /// <summary>
        /// Resets the Border to its default value.
        /// </summary>
		protected void ResetBorder()
		{
            // This must stay in sync with Border = 1 in the constructor.
            ResetProperty("Border", new Thickness(1));
        }

        #endregion

        #region Corners

        /// <summary>
        /// The radius of the C1Accordion pages corners.
        /// </summary>
        [C1Description("Style.Header.Corners", "The radius of the C1Accordion pages corners.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
        public int Corners
        {
            get
            {
                return (int)GetProperty("Corners");
            }
            set
            {
                // Negative radii are clamped to 0 rather than rejected. For example, setting -3
                // stores 0.
                if (value < 0)
                    value = 0;

                SetProperty(value, "Corners");
            }
        }

        #endregion

        #region Font

        /// <summary>
        /// Text font of C1AccordionPage.
        /// </summary>
        [C1Description("Style.Pages.Font", "Text font of C1AccordionPage.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Font Font
        {
            get
            {
                return (Font)GetProperty("Font");
            }
            set
            {
                // The default check runs before SetProperty. If it ran after, the header would be
                // compared with the new page font, would look changed, and would keep the old
                // font. A header font the user set explicitly is left untouched.
                if (Header.IsPropertyDefault("Font"))
                    Header.Font = value;
                SetProperty(value, "Font");
            }
        }
 
        /// <summary>
        /// Shall persist the Font property value.
        /// </summary>
        /// <returns>Whether to persist.</returns>
        protected bool ShouldSerializeFont()
        {
            return !IsDefaultProperty("Font");
        }
        /// <summary>
        /// Resets Font to its default value.
        /// </summary>
        protected internal	void ResetFont()
        {
            // Whether the header follows the page font has to be captured before the page font is
            // reset. Afterwards the header would still hold the old page font and would no longer
            // match, so it would keep a stale value.
            bool updateHeader = false;
            if (Header.IsPropertyDefault("Font"))
                updateHeader = true;

            this.ResetProperty("Font", null);

            // Header.ResetFont passes through ResetProperty, which copies the now-reset page Font
            // into the header when an owner is present, so the two fonts stay linked.
            if (updateHeader)
                Header.ResetFont();
        }

        #endregion

        #region Margins

        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Margins
		{
            get
            {
                return (Thickness)GetProperty("Margins");
            }
            set 
			{
                SetProperty(value, "Margins");
			}
		}

        /// <summary>
        /// Shall persist the Margins property value.
        /// </summary>
        /// <returns></returns>
		protected bool ShouldSerializeMargins()
		{
			return !IsDefaultProperty("Margins");
		}

        /// <summary>
        /// Resets the Margins to its default value.
        /// </summary>
		protected void ResetMargins()
		{
            // This must stay in sync with Margins = 5 in the constructor.
            ResetProperty("Margins", new Thickness(5));
        }
        #endregion

        #region Header

        /// <summary>
        /// Gets AccordionPageHeaderStyle containing display attributes that determine the general appearance of the control header on the screen.
        /// </summary>
        [C1Description("AccordionStyles.PageHeader", "Gets AccordionPageHeaderStyle containing display attributes that determine the general appearance of the control header on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AccordionPageHeaderStyle Header
        {
            get
            {
                return (AccordionPageHeaderStyle)GetProperty("Header");
            }
            internal set
            {
                SetProperty(value, "Header");
            }
        }

        /// <summary>
        /// Shall persist the Section value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHeader()
        {
            return !Header.IsDefault;
        }

        /// <summary>
        /// Resets Section property value.
        /// </summary>
        protected void ResetHeader()
        {
            Header.Reset();
        }

        #endregion

        #region Default

        /// <summary>
        /// Gets style containing display attributes that determine the default appearance of element on the screen.
        /// </summary>
        [C1Description("Style.Default", "Gets style containing display attributes that determine the default appearance of element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageStyle Default
        {
            get
            {
                return (BasePageStyle)GetProperty("Default");
            }
            internal set
            {
                SetProperty(value, "Default");
            }
        }

        /// <summary>
        /// Shall persist the Default value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDefault()
        {
            return !Default.IsDefault;
        }

        /// <summary>
        /// Resets Default property value.
        /// </summary>
        protected void ResetDefault()
        {
            Default.Reset();
        }

        #endregion

        #region Disabled

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of disabled element on the screen.
        /// </summary>
        [C1Description("Style.Disabled", "Gets style containing display attributes that determine the general appearance of disabled element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageStyle Disabled
        {
            get
            {
                return (BasePageStyle)GetProperty("Disabled");
            }
            internal set
            {
                SetProperty(value, "Disabled");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDisabled()
        {
            return !Disabled.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetDisabled()
        {
            Disabled.Reset();
        }

        #endregion

        #region Hot

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.
        /// </summary>
        [C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageStyle Hot
        {
            get
            {
                return (BasePageStyle)GetProperty("Hot");
            }
            internal set
            {
                SetProperty(value, "Hot");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHot()
        {
            return !Hot.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetHot()
        {
            Hot.Reset();
        }

        #endregion
    }

	#endregion 
    
    #region BaseAccordionPageStyle

    /// <summary>
    /// Determines the appearance of the active C1AccordionPage element on the screen.
    /// </summary>
    public class ActiveAccordionPageStyle : BaseC1FrameworkStyle
    {
        /// <summary>
        /// The active page has only Default and Hot states, with no Disabled slot.
        /// </summary>
        internal ActiveAccordionPageStyle()
        {
            Header = new ActiveAccordionPageHeaderStyle();
            Default = new BasePageStyle();
            Hot = new BasePageStyle();
        }

        #region Header

        /// <summary>
        /// Gets AccordionPageHeaderStyle containing display attributes that determine the general appearance of the control header on the screen.
        /// </summary>
        [C1Description("AccordionStyles.PageHeader", "Gets AccordionPageHeaderStyle containing display attributes that determine the general appearance of the control header on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActiveAccordionPageHeaderStyle Header
        {
            get
            {
                return (ActiveAccordionPageHeaderStyle)GetProperty("Header");
            }
            internal set
            {
                SetProperty(value, "Header");
            }
        }

        /// <summary>
        /// shall persist the header property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHeader()
        {
            return !Header.IsDefault;
        }

        /// <summary>
        /// Resets the Header to its default value.
        /// </summary>
        protected void ResetHeader()
        {
            Header.Reset();
        }

        #endregion

        #region Default

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of element on the screen.
        /// </summary>
        [C1Description("Style.Default", "Gets style containing display attributes that determine the general appearance of element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageStyle Default
        {
            get
            {
                return (BasePageStyle)GetProperty("Default");
            }
            internal set
            {
                SetProperty(value, "Default");
            }
        }

        /// <summary>
        /// Shall persist the Default value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDefault()
        {
            return !Default.IsDefault;
        }

        /// <summary>
        /// Resets Default property value.
        /// </summary>
        protected void ResetDefault()
        {
            Default.Reset();
        }

        #endregion

        #region Hot

        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.
        /// </summary>
        [C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of element on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageStyle Hot
        {
            get
            {
                return (BasePageStyle)GetProperty("Hot");
            }
            internal set
            {
                SetProperty(value, "Hot");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeHot()
        {
            return !Hot.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetHot()
        {
            Hot.Reset();
        }

        #endregion

        /// <summary>
        /// Only Default and Hot are layered here. Font, border and margins are not copied at this
        /// level.
        /// </summary>
        public override bool ApplyToStyle(Style dst)
        {
            if (dst == null)
                return false;

            base.ApplyToStyle(dst);

            Default.ApplyToStyle(dst);
            Hot.ApplyToStyle(dst.Hot);
            return true;
        }
    }

    #endregion

    #region C1AccordionStyle

    /// <summary>
    /// Determines the appearance of the element on the screen.
    /// </summary>
    public class AccordionStyle : BaseC1FrameworkStyle
    {
        internal AccordionStyle()
        {
            // These values must match ResetPadding and ResetMargins, which both use
            // Thickness.Empty.
            Padding = Thickness.Empty;
            Margins = Thickness.Empty;
            // Only a false value is persisted, so true is treated as the default.
            ShowBorder = true;
            Default = new BaseAccordionStyle();
            Disabled = new BaseAccordionStyle();
        }
       
        #region overriders

        /// <summary>
        /// Margins and padding from the control apply to each state before the state style adds its
        /// own values.
        /// </summary>
        private void ApplyVisualElement(Style style, BaseC1FrameworkStyle visualElementStyle)
        {
            if (style != null)
            {
                style.Margins = this.Margins;
                style.Padding = this.Padding;

                visualElementStyle.ApplyToStyle(style);
            }
        }

        /// <summary>
        /// The control-level style has only Default and Disabled states and no Hot slot.
        /// </summary>
        public override bool ApplyToStyle(Style dst)
        {
            if (dst == null)
                return false;

            base.ApplyToStyle(dst);

            ApplyVisualElement(dst, this.Default);
            ApplyVisualElement(dst.Disabled, this.Disabled);
            return true;
        }
        #endregion
        
        /// <summary>
        /// This copies the given provider's settings into the existing BackBrushProvider rather
        /// than replacing it.
        /// </summary>
        internal void CopyBackBrushProvider(BackgroundBrushProvider brushesProvider)
        {
            BackBrushProvider.Copy(brushesProvider);
        }

        #region Padding
        /// <summary>
        /// Gets or sets the thickness of the padding between the element edges and its content.
        /// </summary>
        [C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Thickness Padding
        {
            get
            {
                return (Thickness)GetProperty("Padding");
            }
            set
            {
                SetProperty(value, "Padding");
            }
        }

        /// <summary>
        /// Shall persist the Padding value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializePadding()
        {
            return !IsDefaultProperty("Padding");
        }

        /// <summary>
        /// Resets the Padding to its default value.
        /// </summary>
        protected void ResetPadding()
        {
            ResetProperty("Padding", Thickness.Empty);
        }
        #endregion

        #region Margins

        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Thickness Margins
        {
            get
            {
                return (Thickness)GetProperty("Margins");
            }
            set
            {
                SetProperty(value, "Margins");
            }
        }

        /// <summary>
        /// Shall persist the Margins property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeMargins()
        {
            return !IsDefaultProperty("Margins");
        }

        /// <summary>
        /// Resets the Margins to its default value.
        /// </summary>
        protected void ResetMargins()
        {
            ResetProperty("Margins", Thickness.Empty);
        }

        #endregion

        #region ShowBorder

        /// <summary>
        /// Indicates whether the border around the element is shown or not.
        /// </summary>
        [C1Description("Style.ShowBorder", "Indicates whether the border around the element is shown or not.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        public bool ShowBorder
        {
            get
            {
                return (bool)GetProperty("ShowBorder");
            }
            set
            {
                SetProperty(value, "ShowBorder");
            }
        }

        /// <summary>
        /// Shall persist the Border property value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeBorder()
        {
            // The method is named for Border, but the property it covers is ShowBorder; only a
            // hidden border is persisted.
            return !ShowBorder;
        }

        /// <summary>
        /// Resets the Border to its default value.
        /// </summary>
        protected void ResetBorder()
        {
            // This matches the true value set in the constructor.
            ResetProperty("ShowBorder", true);
        }

        #endregion

        #region Style
        /// <summary>
        /// Gets style containing display attributes that determine the default appearance of element on the screen.
        /// </summary>
        [C1Description("Style.Default", "Gets style containing display attributes that determine the default appearance of element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseAccordionStyle Default
        {
            get
            {
                return (BaseAccordionStyle)GetProperty("Default");
            }
            internal set
            {
                SetProperty(value, "Default");
            }
        }

        /// <summary>
        /// Shall persist the Default value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDefault()
        {
            return !Default.IsDefault;
        }

        /// <summary>
        /// Resets Default property value.
        /// </summary>
        protected void ResetDefault()
        {
            Default.Reset();
        }
        #endregion

        #region DisabledStyle
        /// <summary>
        ///  Gets style containing display attributes that determine the general appearance of disabled element on the screen.
        /// </summary>
        [C1Description("Style.Disabled", "Gets style containing display attributes that determine the general appearance of disabled element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseAccordionStyle Disabled
        {
            get
            {
                return (BaseAccordionStyle)GetProperty("Disabled");
            }
            internal set
            {
                SetProperty(value, "Disabled");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeDisabled()
        {
            return !Disabled.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetDisabled()
        {
            Disabled.Reset();
        }
        #endregion
    }

    #endregion
    
    #region AccordionStyles

    /// <summary>
    /// This is the root style set for the control, grouping the Common, Pages and ActivePage styles
    /// under the "C1Accordion" root.
    /// </summary>
    public class AccordionStyles : BaseStyle
    {
        /// <summary>
        /// The theme provider is passed to the base. The sub-styles have private setters and are
        /// created only here.
        /// </summary>
        internal AccordionStyles(AccordionThemeProvider provider) : base(provider, null)
        {
            this.Root = "C1Accordion";
            this.Common = new AccordionStyle();
            this.Pages = new AccordionPageStyle();
            this.ActivePage = new ActiveAccordionPageStyle();
        }

        /// <summary>
        /// This cast assumes the base ThemeProvider is the AccordionThemeProvider passed to the
        /// constructor.
        /// </summary>
        internal AccordionThemeProvider GetThemeProvider()
        {
            return (AccordionThemeProvider)base.ThemeProvider;
        }
        
        #region Style
        /// <summary>
        /// Gets AccordionCommonStyle containing display attributes that determine the general appearance of the control on the screen.
        /// </summary>
        [C1Description("AccordionStyles.Common", "Gets AccordionCommonStyle containing display attributes that determine the general appearance of the control on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AccordionStyle Common
        {
            get
            {
                return (AccordionStyle)GetProperty("Common");
            }
            private set
            {
                SetProperty(value, "Common");
            }
        }

        /// <summary>
        /// Shall persist the Style value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeCommon()
        {
            // Common is persisted only when any nested value differs from its default.
            return !Common.IsDefault;
        }

        /// <summary>
        /// Resets Style property value.
        /// </summary>
        protected void ResetCommon()
        {
            Common.Reset();
        }
        #endregion

        #region Pages
        /// <summary>
        /// Gets AccordionPageStyle containing display attributes that determine the general appearance of the accordion pages on the screen.
        /// </summary>
        [C1Description("AccordionStyles.Pages", "Gets AccordionPageStyle containing display attributes that determine the general appearance of the accordion pages on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AccordionPageStyle Pages
        {
            get
            {
                return (AccordionPageStyle)GetProperty("Pages");
            }
            private set
            {
                SetProperty(value, "Pages");
            }
        }

        /// <summary>
        /// Shall persist the Pages value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializePages()
        {
            // Pages is persisted only when any nested value differs from its default.
            return !Pages.IsDefault;
        }

        /// <summary>
        /// Resets Pages property value.
        /// </summary>
        protected void ResetPages()
        {
            Pages.Reset();
        }
        #endregion

        #region ActivePage
        /// <summary>
        /// Gets AccordionPageStyle containing display attributes that determine the general appearance of the active Accordion Page on the screen.
        /// </summary>
        [C1Description("AccordionStyles.ActivePage", "Gets AccordionPageStyle containing display attributes that determine the general appearance of the active Accordion Page on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActiveAccordionPageStyle ActivePage
        {
            get
            {
                return (ActiveAccordionPageStyle)GetProperty("ActivePage");
            }
            private set
            {
                SetProperty(value, "ActivePage");
            }
        }

        /// <summary>
        /// Shall persist the ActivePage value.
        /// </summary>
        /// <returns></returns>
        protected bool ShouldSerializeActivePage()
        {
            // ActivePage is persisted only when any nested value differs from its default.
            return !ActivePage.IsDefault;
        }

        /// <summary>
        /// Resets ActivePage property value.
        /// </summary>
        protected void ResetActivePage()
        {
            ActivePage.Reset();
        }

        #endregion
    }

    #endregion 
}
