/*
 * Describes the group panel's clear button as a normal framework style plus hot and disabled
 * sub-styles, with public corners, image, padding and margins that read and write the normal
 * style. The hot and disabled states take image, corners, padding, margins and vertical alignment
 * from the normal style through InitializeHot and InitializeDisabled. Those two run on
 * construction, after loading settings and whenever Hot or Disabled is assigned. Defaults come
 * from the theme provider's cached ClearButton style: each ShouldSerialize and Reset pair compares
 * against it or copies from it, and IsDefaultStyle combines all of them.
 */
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
            // Hot and Disabled must exist before Initialize, because Initialize sets their image
            // alignment and scaling. Their names follow this style's name, so "ClearButton" gives
            // "ClearButton\Hot" and "ClearButton\Disabled".
            this.FrameworkStyle.Hot = new C1.Framework.Style(this.Name + @"\Hot");
            this.FrameworkStyle.Disabled = new C1.Framework.Style(this.Name + @"\Disabled");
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
            // Renames the prototype's hot and disabled sub-styles after the name given here. The
            // prototype must already carry both sub-styles, or these lines fail.
            this.FrameworkStyle.Hot.Name = this.Name + @"\Hot";
            this.FrameworkStyle.Disabled.Name = this.Name + @"\Disabled";
            this.Initialize();
        }

        private void Initialize()
        {
            // Centers content vertically and shows the image centered and unscaled in all three
            // states. The layout values are then copied into the hot and disabled states.
            this.FrameworkStyle.VerticalAlignment = C1.Framework.Alignment.Center;
            this.FrameworkStyle.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            this.FrameworkStyle.BackImageScaling = C1.Framework.ImageScaling.No;
            this.FrameworkStyle.Hot.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            this.FrameworkStyle.Hot.BackImageScaling = C1.Framework.ImageScaling.No;
            this.FrameworkStyle.Disabled.BackImageAlignment = C1.Framework.ImageAlignment.Center;
            this.FrameworkStyle.Disabled.BackImageScaling = C1.Framework.ImageScaling.No;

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
                // Only the left-top radius is read back, while the setter builds Corners from that
                // single value. A style whose corners differ therefore reads and serializes as its
                // left-top radius alone.
                return this.FrameworkStyle.Corners.LeftTop;
            }
            set
            {
                this.FrameworkStyle.Corners = new C1.Framework.Corners(value);
            }
        }

        internal bool ShouldSerializeCorners()
        {
            // Needs a ThemeProvider, because DefStyle is cast from DefaultStyle, which is null
            // without one.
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
                return this.FrameworkStyle.BackImage;
            }
            set
            {
                this.FrameworkStyle.BackImage = value;
            }
        }

        internal bool ShouldSerializeImage()
        {
            // Any non-null image counts as changed, whatever the theme default holds, and
            // ResetImage restores null rather than the theme's image.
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
                return this.FrameworkStyle.Padding;
            }
            set
            {
                this.FrameworkStyle.Padding = value;
            }
        }

        internal bool ShouldSerializePadding()
        {
            // The comparison goes against the theme's ClearButton padding, so it needs a
            // ThemeProvider in the same way the corners check does.
            return !this.Padding.Equals(((ClearButtonStyle)this.DefaultStyle).Padding);
        }

        internal void ResetPadding()
        {
            this.Padding = ((ClearButtonStyle)this.DefaultStyle).Padding;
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
                return this.FrameworkStyle.Margins;
            }
            set
            {
                this.FrameworkStyle.Margins = value;
            }
        }

        internal bool ShouldSerializeMargins()
        {
            return !this.Margins.Equals(((ClearButtonStyle)this.DefaultStyle).Margins);
        }

        internal void ResetMargins()
        {
            this.Margins = ((ClearButtonStyle)this.DefaultStyle).Margins;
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
                // Each read builds a new BaseClearButtonStyle from FrameworkStyle.Hot with the
                // fixed name "ClearButton\Hot", so its DefaultStyle resolves to the theme's hot
                // state. The new object carries this style's current ThemeProvider.
                return new BaseClearButtonStyle(this.FrameworkStyle.Hot, @"ClearButton\Hot") { ThemeProvider = this.ThemeProvider };
            }
            set
            {
                // The getter never returns null, so the copy always runs. InitializeHot then
                // overwrites the hot state's image, corners, padding, margins and vertical
                // alignment with the normal state's values.
                if (this.Hot != null)
                {
                    this.Hot.CopyFromStyle(((BaseClearButtonStyle)value).FrameworkStyle);
                }
                this.InitializeHot();
            }
        }

        internal bool ShouldSerializeHot()
        {
            return !this.Hot.IsDefaultStyle;
        }

        internal void ResetHot()
        {
            this.Hot.CopyFromBaseStyle();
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
                // Same as Hot, but built from FrameworkStyle.Disabled under the name
                // "ClearButton\Disabled", so the theme's disabled state is its default.
                return new BaseClearButtonStyle(this.FrameworkStyle.Disabled, @"ClearButton\Disabled") { ThemeProvider = this.ThemeProvider };
            }
            set
            {
                // The copy always runs, and InitializeDisabled then reapplies the normal state's
                // image and layout to the disabled state.
                if (this.Disabled != null)
                {
                    this.Disabled.CopyFromStyle(((BaseClearButtonStyle)value).FrameworkStyle);
                }
                this.InitializeDisabled();
            }
        }

        internal bool ShouldSerializeDisabled()
        {
            return !this.Disabled.IsDefaultStyle;
        }

        internal void ResetDisabled()
        {
            this.Disabled.CopyFromBaseStyle();
        }
        #endregion

        #region Implementation
        private void InitializeHot()
        {
            // The hot state shares the normal state's image and geometry, so it can differ only in
            // properties not copied here. Setting Image, Corners, Padding or Margins alone does
            // not reach Hot; the values arrive only when this method runs.
            this.FrameworkStyle.Hot.BackImage = this.FrameworkStyle.BackImage;
            this.FrameworkStyle.Hot.Corners = this.FrameworkStyle.Corners;
            this.FrameworkStyle.Hot.Padding = this.FrameworkStyle.Padding;
            this.FrameworkStyle.Hot.Margins = this.FrameworkStyle.Margins;
            this.FrameworkStyle.Hot.VerticalAlignment = this.FrameworkStyle.VerticalAlignment;
        }

        private void InitializeDisabled()
        {
            // Mirrors InitializeHot for the disabled state, with the same copied properties and
            // the same timing.
            this.FrameworkStyle.Disabled.BackImage = this.FrameworkStyle.BackImage;
            this.FrameworkStyle.Disabled.Corners = this.FrameworkStyle.Corners;
            this.FrameworkStyle.Disabled.Padding = this.FrameworkStyle.Padding;
            this.FrameworkStyle.Disabled.Margins = this.FrameworkStyle.Margins;
            this.FrameworkStyle.Disabled.VerticalAlignment = this.FrameworkStyle.VerticalAlignment;
        }

        /// <summary>
        /// Null when no ThemeProvider is set. LoadFromSettings tests for that before reading
        /// fallbacks, while the serialization checks cast and use it directly.
        /// </summary>
        private ClearButtonStyle DefStyle
        {
            get
            {
                return (ClearButtonStyle)this.DefaultStyle;
            }
        }

        internal override void LoadFromSettings(ThemeReader style)
        {
            // The base values and both sub-states load first, then this style's own values with
            // the theme defaults as fallbacks. For example, Corners is read from
            // "C1FlexGrid\C1FlexGridGroupPanel\ClearButton\Corners".
            base.LoadFromSettings(style);
            this.Hot.LoadFromSettings(style);
            this.Disabled.LoadFromSettings(style);
            ClearButtonStyle defStyle = this.DefStyle;
            // Without a theme there are no fallback values, so corners, image, margins and padding
            // keep whatever they held before.
            if (defStyle != null)
            {
                this.Corners = style.GetInt(this.SettingsPath + @"\Corners", defStyle.Corners);
                this.Image = style.GetImage(this.SettingsPath + @"\Image", defStyle.Image);
                this.Margins = BaseStyle.GetThickness(style, this.SettingsPath + @"\Margins", defStyle.Margins);
                this.Padding = BaseStyle.GetThickness(style, this.SettingsPath + @"\Padding", defStyle.Padding);
            }

            // This runs last, so the sub-states end with the loaded image and layout rather than
            // the values they read under their own paths.
            this.InitializeHot();
            this.InitializeDisabled();
        }

        internal override void CopyFromStyle(C1.Framework.Style style)
        {
            base.CopyFromStyle(style);
            // Both sub-states copy from the source's matching sub-states. The source must
            // therefore carry Hot and Disabled.
            this.Hot.CopyFromStyle(style.Hot);
            this.Disabled.CopyFromStyle(style.Disabled);

            // Only the left-top radius is copied. The image is cloned so this style does not hold
            // the source's Image object, and a null image stays null through the null-conditional
            // call.
            this.Corners = style.Corners.LeftTop;
            this.Image = (System.Drawing.Image)style.BackImage?.Clone();
            this.Margins = style.Margins;
            this.Padding = style.Padding;
        }

        internal override bool IsDefaultStyle
        {
            get
            {
                // True only when the base check, every own property and both sub-states match the
                // theme default. The checks are evaluated left to right and stop at the first one
                // that differs.
                return base.IsDefaultStyle &&
                    !this.ShouldSerializeMargins() &&
                    !this.ShouldSerializePadding() &&
                    !this.ShouldSerializeCorners() &&
                    !this.ShouldSerializeImage() &&
                    !this.ShouldSerializeHot() &&
                    !this.ShouldSerializeDisabled();
            }
        }

        internal override BasePropStyle DefaultStyle
        {
            get
            {
                // Unlike the base class, this ignores Name, so every ClearButtonStyle resolves to
                // the theme's normal ClearButton style.
                if (this.ThemeProvider != null)
                {
                    return ((GroupPanelStyles)this.ThemeProvider.CachedTheme).ClearButton;
                }
                return null;
            }
        }
        #endregion
    }
}
