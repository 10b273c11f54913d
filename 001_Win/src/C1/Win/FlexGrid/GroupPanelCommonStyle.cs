/*
 * Describes the group panel's common element as a tinted framework style plus hot and disabled
 * sub-styles. The tint color serves as the drag marker color, alongside font, padding, margins and
 * background image properties. The hot and disabled states take font, padding and margins from the
 * normal style through InitializeHot and InitializeDisabled. Those two run on construction, after
 * loading settings and whenever Hot or Disabled is assigned. Defaults come from the theme
 * provider's cached Common style: each ShouldSerialize and Reset pair compares against it or
 * copies from it, and IsDefaultStyle combines them. The background image properties are hidden
 * from designer serialization and are not handled by this class's loading, copying or default
 * check.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using C1.Framework;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides support for styles of C1FlexGridGroupPanel common element based on <see cref="BasePropStyle"/> class.
    /// </summary>
    public class GroupPanelCommonStyle : BaseGroupPanelCommonStyle
    {
        #region Initialize
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupPanelCommonStyle"/> class
        /// </summary>
        /// <param name="name">The name of style.</param>
        internal GroupPanelCommonStyle(string name)
            : base(name)
        {
            // The base name-only constructor has already installed a TintedStyle. Hot and Disabled
            // are created on it here before Initialize dereferences them to copy font, padding and
            // margins.
            this.FrameworkStyle.Hot = new C1.Framework.Style(this.Name + @"\Hot");
            this.FrameworkStyle.Disabled = new C1.Framework.Style(this.Name + @"\Disabled");
            this.Initialize();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupPanelCommonStyle"/> class
        /// </summary>
        /// <param name="prototype">A prototype style.</param>
        internal GroupPanelCommonStyle(C1.Framework.Style prototype) : base(prototype)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupPanelCommonStyle"/> class based on a prototype <see cref="C1.Framework.Style"/> object.
        /// </summary>
        /// <param name="prototype">Prototype <see cref="C1.Framework.Style"/>.</param>
        /// <param name="name">Style name.</param>
        internal GroupPanelCommonStyle(C1.Framework.Style prototype, string name)
            : base(prototype, name)
        {
            // Renames the prototype's sub-styles after the given name, so "Common" gives
            // "Common\Hot" and "Common\Disabled". The prototype must already carry both
            // sub-styles.
            this.FrameworkStyle.Hot.Name = this.Name + @"\Hot";
            this.FrameworkStyle.Disabled.Name = this.Name + @"\Disabled";
            this.Initialize();
        }

        private void Initialize()
        {
            this.InitializeHot();
            this.InitializeDisabled();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the color of drag marker.
        /// </summary>
        [
        C1Description("Style.DragMarkerColor", "Gets or sets the color of drag marker."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        ]
        public virtual System.Drawing.Color DragMarkerColor
        {
            get
            {
                // Both accessors require FrameworkStyle to be a TintedStyle, which the base
                // class's name-only constructor supplies. The drag marker color is stored as that
                // style's TintColor.
                return (this.FrameworkStyle as TintedStyle).TintColor;
            }
            set
            {
                (this.FrameworkStyle as TintedStyle).TintColor = value;
            }
        }

        internal bool ShouldSerializeDragMarkerColor()
        {
            // Needs a ThemeProvider, because the default color is read from the cached theme's
            // Common style through a cast of DefaultStyle.
            return !this.DragMarkerColor.Equals(((GroupPanelCommonStyle)this.DefaultStyle).DragMarkerColor);
        }

        internal void ResetDragMarkerColor()
        {
            this.DragMarkerColor = ((GroupPanelCommonStyle)this.DefaultStyle).DragMarkerColor;
        }

        /// <summary>
        /// Gets or sets the text font of element.
        /// </summary>
        [
        C1Description("Style.Font", "Gets or sets text font of element."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        ]
        public virtual System.Drawing.Font Font
        {
            get
            {
                return this.FrameworkStyle.Font;
            }
            set
            {
                this.FrameworkStyle.Font = value;
            }
        }

        internal bool ShouldSerializeFont()
        {
            // Handles a null font without calling Equals on it. A null font counts as changed only
            // when the theme's default font is not null; otherwise the fonts are compared with
            // Equals.
            if (this.Font == null)
                return ((GroupPanelCommonStyle)this.DefaultStyle).Font != null;
            else
                return !this.Font.Equals(((GroupPanelCommonStyle)this.DefaultStyle).Font);
        }

        internal void ResetFont()
        {
            // Resetting restores the prototype's font.
            this.Font = ((GroupPanelCommonStyle)this.DefaultStyle).Font;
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
            // Compares against the theme's Common padding, so like the other checks it relies on a
            // ThemeProvider being set.
            return !this.Padding.Equals(((GroupPanelCommonStyle)this.DefaultStyle).Padding);
        }

        internal void ResetPadding()
        {
            this.Padding = ((GroupPanelCommonStyle)this.DefaultStyle).Padding;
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
            return !this.Margins.Equals(((GroupPanelCommonStyle)this.DefaultStyle).Margins);
        }

        internal void ResetMargins()
        {
            this.Margins = ((GroupPanelCommonStyle)this.DefaultStyle).Margins;
        }

        /// <summary>
        /// Gets or sets the style to be used when the element is hot.
        /// </summary>
        [
        C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot."),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)
        ]
        public BaseGroupPanelCommonStyle Hot
        {
            get
            {
                // Each read builds a new wrapper from FrameworkStyle.Hot under the fixed name
                // "Common\Hot", so its DefaultStyle picks the theme's hot state. It also carries
                // the current ThemeProvider.
                return new BaseGroupPanelCommonStyle(this.FrameworkStyle.Hot, @"Common\Hot") { ThemeProvider = this.ThemeProvider };
            }
            set
            {
                // The getter never returns null, so the copy always runs. InitializeHot then sets
                // the hot font, padding and margins back to the normal state's values.
                if (this.Hot != null)
                {
                    this.Hot.CopyFromStyle(((BaseGroupPanelCommonStyle)value).FrameworkStyle);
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
        public BaseGroupPanelCommonStyle Disabled
        {
            get
            {
                // Built like Hot, but from FrameworkStyle.Disabled under "Common\Disabled", so the
                // theme's disabled state is its default.
                return new BaseGroupPanelCommonStyle(this.FrameworkStyle.Disabled, @"Common\Disabled"){ ThemeProvider = this.ThemeProvider};
            }
            set
            {
                // The copy always runs, and InitializeDisabled then reapplies the normal state's
                // font, padding and margins to the disabled state.
                if (this.Disabled != null)
                {
                    this.Disabled.CopyFromStyle(((BaseGroupPanelCommonStyle)value).FrameworkStyle);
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

        /// <summary>
        /// Gets or sets the background image displayed in the control.
        /// </summary>
        [C1Description("Style.BackgroundImage", "Gets or sets the background image displayed in the control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public virtual Image BackgroundImage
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

        /// <summary>
        /// Gets or sets the scaling used to render the background image.
        /// </summary>
        [C1Description("Style.BackImageScaling", "Gets or sets the scaling used to render the background image.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public virtual ImageScaling BackImageScaling
        {
            get
            {
                return this.FrameworkStyle.BackImageScaling;
            }
            set
            {
                // GdiPlus is never stored; it is replaced by GrowInSize. Assigning GdiPlus
                // therefore reads back as GrowInSize, while every other value is kept as given.
                if (value == ImageScaling.GdiPlus)
                {
                    this.FrameworkStyle.BackImageScaling = ImageScaling.GrowInSize;
                }
                else
                    this.FrameworkStyle.BackImageScaling = value;
            }
        }

        /// <summary>
        /// Gets or sets the alignment used to render the background image.
        /// </summary>
        [C1Description("Style.BackImageAlignment", "Gets or sets the alignment used to render the background image.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public ImageAlignment BackImageAlignment
        {
            get
            {
                return this.FrameworkStyle.BackImageAlignment;
            }
            set
            {
                this.FrameworkStyle.BackImageAlignment = value;
            }
        }
        #endregion

        #region Implementation
        private void InitializeHot()
        {
            // Setting Font, Padding or Margins alone does not update the hot state. The values
            // reach it only when this method runs, for example after LoadFromSettings or an
            // assignment to Hot.
            this.FrameworkStyle.Hot.Font = this.FrameworkStyle.Font;
            this.FrameworkStyle.Hot.Padding = this.FrameworkStyle.Padding;
            this.FrameworkStyle.Hot.Margins = this.FrameworkStyle.Margins;
        }

        private void InitializeDisabled()
        {
            // Gives the disabled state the same font, padding and margins as the normal state,
            // with the same timing as InitializeHot.
            this.FrameworkStyle.Disabled.Font = this.FrameworkStyle.Font;
            this.FrameworkStyle.Disabled.Padding = this.FrameworkStyle.Padding;
            this.FrameworkStyle.Disabled.Margins = this.FrameworkStyle.Margins;
        }

        /// <summary>
        /// Null when no ThemeProvider is set, which is why LoadFromSettings checks it before
        /// reading fallbacks.
        /// </summary>
        private GroupPanelCommonStyle DefStyle
        {
            get
            {
                return (GroupPanelCommonStyle)this.DefaultStyle;
            }
        }

        internal override BasePropStyle DefaultStyle
        {
            get
            {
                if (this.ThemeProvider != null)
                {
                    // Ignores Name, so every GroupPanelCommonStyle resolves to the theme's normal
                    // Common style.
                    return ((GroupPanelStyles)this.ThemeProvider.CachedTheme).Common;
                }
                return null;
            }
        }

        internal override bool IsDefaultStyle
        {
            get
            {
                // True only when the base check, the drag marker color, margins, padding, font and
                // both sub-states all match the theme default. The checks stop at the first one
                // that differs.
                return base.IsDefaultStyle &&
                    !this.ShouldSerializeDragMarkerColor() &&
                    !this.ShouldSerializeMargins() &&
                    !this.ShouldSerializePadding() &&
                    !this.ShouldSerializeFont() &&
                    !this.ShouldSerializeHot() &&
                    !this.ShouldSerializeDisabled();
            }
        }

        internal override void CopyFromStyle(C1.Framework.Style style)
        {
            // Copies the base values and both sub-states from the source's matching sub-states,
            // then font, margins and padding. This method itself does not set the drag marker
            // color or the background image.
            base.CopyFromStyle(style);
            this.Hot.CopyFromStyle(style.Hot);
            this.Disabled.CopyFromStyle(style.Disabled);

            this.Font = style.Font;
            this.Margins = style.Margins;
            this.Padding = style.Padding;
        }

        internal override void LoadFromSettings(ThemeReader style)
        {
            // The base values and both sub-states load first, then this style's own values with
            // theme defaults as fallbacks. For example, Font is read from
            // "C1FlexGrid\C1FlexGridGroupPanel\Common\Font".
            base.LoadFromSettings(style);
            this.Hot.LoadFromSettings(style);
            this.Disabled.LoadFromSettings(style);
            GroupPanelCommonStyle defStyle = this.DefStyle;
            // Without a theme there are no fallback values, and the drag marker color, font,
            // margins and padding stay as they were.
            if (defStyle != null)
            {
                this.DragMarkerColor = BaseStyle.GetColor(style, this.SettingsPath + @"\DragMarkerColor", defStyle.DragMarkerColor);
                this.Font = BaseStyle.GetFont(style, this.SettingsPath + @"\Font", defStyle.Font);
                this.Margins = BaseStyle.GetThickness(style, this.SettingsPath + @"\Margins", defStyle.Margins);
                this.Padding = BaseStyle.GetThickness(style, this.SettingsPath + @"\Padding", defStyle.Padding);
            }

            // This runs last, so the sub-states end with the loaded font, padding and margins
            // rather than the values they read under their own paths.
            this.InitializeHot();
            this.InitializeDisabled();
        }
        #endregion
    }
}
