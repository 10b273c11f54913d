namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides support for styles of clear button based on <see cref="BasePropStyle"/> class.
    /// </summary>
    public class ClearButtonStyle : BaseClearButtonStyle
    {
        #region Initialize
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearButtonStyle"/> class.
        /// </summary>
        /// <param name="name">The name of style.</param>
        internal ClearButtonStyle(string name) :
            base(name)
        {
            // The Hot and Disabled sub-styles are created here with names derived from this
            // style's name, so the ParentStyle lookup in BaseClearButtonStyle can match them as
            // "ClearButton\Hot" and "ClearButton\Disabled".
            this.Style.Hot = new C1.Framework.Style(this.Name + @"\Hot");
            this.Style.Disabled = new C1.Framework.Style(this.Name + @"\Disabled");
            // Initialize must run after the sub-styles exist, because it writes alignment and
            // scaling into Style.Hot and Style.Disabled.
            this.Initialize();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearButtonStyle"/> class
        /// </summary>
        /// <param name="prototype">A prototype style.</param>
        internal ClearButtonStyle(C1.Framework.Style prototype) : base(prototype)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClearButtonStyle"/> class based on a prototype <see cref="C1.Framework.Style"/> object.
        /// </summary>
        /// <param name="prototype">Prototype <see cref="C1.Framework.Style"/>.</param>
        /// <param name="name">Style name.</param>
        internal ClearButtonStyle(C1.Framework.Style prototype, string name) : base(prototype, name)
        {
            // With a prototype the sub-styles already exist, so only their names are reset to
            // follow this style's name.
            this.Style.Hot.Name = this.Name + @"\Hot";
            this.Style.Disabled.Name = this.Name + @"\Disabled";
            this.Initialize();
        }

        /// <summary>
        /// Every state draws the image centred and unscaled, and then Hot and Disabled take the
        /// base style's current image, corners, padding, margins and vertical alignment.
        /// </summary>
        private void Initialize()
        {
            this.Style.VerticalAlignment = C1.Framework.Alignment.Center;
            this.Style.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            this.Style.BackImageScaling = C1.Framework.ImageScaling.No;
            this.Style.Hot.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            this.Style.Hot.BackImageScaling = C1.Framework.ImageScaling.No;
            this.Style.Disabled.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            this.Style.Disabled.BackImageScaling = C1.Framework.ImageScaling.No;

            this.InitializeHot();
            this.InitializeDisabled();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the radii of element corners.
        /// </summary>
        [
        C1Description("Style.Corners", "Gets or sets the radii of the element corners."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        ]
        public virtual int Corners
        {
            get
            {
                // Only the left-top radius is reported. A value set through this property applies
                // one radius to all four corners, so for such values the left-top radius stands
                // for the rest.
                return this.Style.Corners.LeftTop;
            }
            set
            {
                this.Style.Corners = new C1.Framework.Corners(value);
            }
        }

        internal bool ShouldSerializeCorners()
        {
            // This compares against the theme's clear button style, so it needs Prototype to be
            // set. Without one, DefStyle is null and this call throws.
            return !this.Corners.Equals(DefStyle.Corners);
        }

        internal void ResetCorners()
        {
            this.Corners = DefStyle.Corners;
        }

        /// <summary>
        /// Gets or sets the image for the element.
        /// </summary>
        [
        C1Description("Style.Image", " Gets or sets the Image for the element."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        ]
        public virtual System.Drawing.Image Image
        {
            get
            {
                return this.Style.BackImage;
            }
            set
            {
                this.Style.BackImage = value;
            }
        }

        internal bool ShouldSerializeImage()
        {
            // Any image counts as a change, because the default theme sets Image to null.
            return this.Image != null;
        }

        internal void ResetImage()
        {
            this.Image = null;
        }

        /// <summary>
        /// Gets or sets the thickness of the padding between the element edges and its content.
        /// </summary>
        [
        C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        ]
        public virtual C1.Framework.Thickness Padding
        {
            get
            {
                return this.Style.Padding;
            }
            set
            {
                this.Style.Padding = value;
            }
        }

        internal bool ShouldSerializePadding()
        {
            // Padding is serialized only when it differs from the prototype theme's clear button
            // padding. As with Corners, a Prototype is required.
            return !this.Padding.Equals(((ClearButtonStyle)this.ParentStyle).Padding);
        }

        internal void ResetPadding()
        {
            this.Padding = ((ClearButtonStyle)this.ParentStyle).Padding;
        }

        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [
        C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        ]
        public virtual C1.Framework.Thickness Margins
        {
            get
            {
                return this.Style.Margins;
            }
            set
            {
                this.Style.Margins = value;
            }
        }

        internal bool ShouldSerializeMargins()
        {
            return !this.Margins.Equals(((ClearButtonStyle)this.ParentStyle).Margins);
        }

        internal void ResetMargins()
        {
            this.Margins = ((ClearButtonStyle)this.ParentStyle).Margins;
        }

        /// <summary>
        /// Gets or sets the style to be used when the element is hot.
        /// </summary>
        [
        C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)
        ]
        public BaseClearButtonStyle Hot
        {
            get
            {
                // Each get returns a new wrapper over the shared Style.Hot. Changes made through
                // it reach the underlying style, but the wrapper itself is not kept.
                return new BaseClearButtonStyle(this.Style.Hot, @"ClearButton\Hot") { Prototype = this.Prototype };
            }
            set
            {
                // This getter always returns a new object, so the check always passes. Style.Hot
                // must therefore already exist.
                if (this.Hot != null)
                {
                    this.Hot.CopyFrom(((BaseClearButtonStyle)value).Style);
                }
                // After the values are copied in, the shared properties are pushed from the base
                // style again, so Hot keeps the base image, corners, padding and margins.
                this.InitializeHot();
            }
        }

        internal bool ShouldSerializeHot()
        {
            return !this.Hot.IsDefault;
        }

        internal void ResetHot()
        {
            this.Hot.ResetDefaults();
        }

        /// <summary>
        /// Gets or sets the style to be used when the element is disabled.
        /// </summary>
        [
        C1Description("Style.Disabled", "Gets or sets the style to be used when the element is disabled."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)
        ]
        public BaseClearButtonStyle Disabled
        {
            get
            {
                // The name given here must match a case in BaseClearButtonStyle.ParentStyle, or
                // looking up the parent throws.
                return new BaseClearButtonStyle(this.Style.Disabled, @"ClearButton\Disabled") { Prototype = this.Prototype };
            }
            set
            {
                if (this.Disabled != null)
                {
                    this.Disabled.CopyFrom(((BaseClearButtonStyle)value).Style);
                }
                this.InitializeDisabled();
            }
        }

        internal bool ShouldSerializeDisabled()
        {
            return !this.Disabled.IsDefault;
        }

        internal void ResetDisabled()
        {
            this.Disabled.ResetDefaults();
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Hot shares layout and image with the normal state and differs only in colours. Any edit
        /// to the base layout must be followed by this call to stay in step.
        /// </summary>
        private void InitializeHot()
        {
            this.Style.Hot.BackImage = this.Style.BackImage;
            this.Style.Hot.Corners = this.Style.Corners;
            this.Style.Hot.Padding = this.Style.Padding;
            this.Style.Hot.Margins = this.Style.Margins;
            this.Style.Hot.VerticalAlignment = this.Style.VerticalAlignment;
        }

        private void InitializeDisabled()
        {
            this.Style.Disabled.BackImage = this.Style.BackImage;
            this.Style.Disabled.Corners = this.Style.Corners;
            this.Style.Disabled.Padding = this.Style.Padding;
            this.Style.Disabled.Margins = this.Style.Margins;
            this.Style.Disabled.VerticalAlignment = this.Style.VerticalAlignment;
        }

        private ClearButtonStyle DefStyle
        {
            get
            {
                return (ClearButtonStyle)this.ParentStyle;
            }
        }

        internal override void LoadStyle(StyleReader style)
        {
            base.LoadStyle(style);
            // The sub-states are loaded first, and the base layout is copied onto them at the end,
            // so layout keys stored under Hot or Disabled are overwritten.
            this.Hot.LoadStyle(style);
            this.Disabled.LoadStyle(style);
            ClearButtonStyle defStyle = this.DefStyle;
            // With no prototype there is no fallback style, so only the base and sub-state values
            // are loaded.
            if (defStyle != null)
            {
                // Each key falls back to the prototype's value when the theme does not contain it.
                this.Corners = style.GetInt(this._themeTreePrefix + @"\Corners", defStyle.Corners);
                this.Image = style.GetImage(this._themeTreePrefix + @"\Image", defStyle.Image);
                this.Margins = BaseStyle.GetThickness(style, this._themeTreePrefix + @"\Margins", defStyle.Margins);
                this.Padding = BaseStyle.GetThickness(style, this._themeTreePrefix + @"\Padding", defStyle.Padding);
            }

            // This runs after the base values have loaded, so the sub-states take the final
            // corners, image, padding and margins.
            this.InitializeHot();
            this.InitializeDisabled();
        }

        internal override void CopyFrom(C1.Framework.Style style)
        {
            base.CopyFrom(style);
            this.Hot.CopyFrom(style.Hot);
            this.Disabled.CopyFrom(style.Disabled);

            this.Corners = style.Corners.LeftTop;
            // The image is cloned, so this style does not share an Image instance with the source.
            // A null source image leaves Image null.
            this.Image = (System.Drawing.Image)style.BackImage?.Clone();
            this.Margins = style.Margins;
            this.Padding = style.Padding;
        }

        internal override bool IsDefault
        {
            get
            {
                // The style counts as default only when every state and layout property matches
                // the prototype. The designer uses this to decide whether to write the style at
                // all.
                return base.IsDefault &&
                    !this.ShouldSerializeMargins() &&
                    !this.ShouldSerializePadding() &&
                    !this.ShouldSerializeCorners() &&
                    !this.ShouldSerializeImage() &&
                    !this.ShouldSerializeHot() &&
                    !this.ShouldSerializeDisabled();
            }
        }

        internal override BasePropStyle ParentStyle
        {
            get
            {
                if (this.Prototype != null)
                {
                    // The parent is the ClearButton style of the prototype theme's native theme,
                    // looked up again on each access.
                    return ((GroupPanelStyles)this.Prototype._nativeTheme).ClearButton;
                }
                return null;
            }
        }
        #endregion
    }
}
