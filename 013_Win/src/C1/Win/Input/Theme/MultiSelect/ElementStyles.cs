using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.Input.Theme.MultiSelect
{
    /// <summary>
    /// Specifies formatting for remove button element of <see cref="P:C1.Win.Input.Theme.MultiSelect.TagEditorStyles.RemoveButton" />.
    /// </summary>
    public class RemoveButtonStyle : BaseRemoveButtonStyle
    {
        /// <summary>
        /// Starts with no padding, margins, corner rounding or image, and with empty Hot and
        /// Disabled sub-styles, so each property reads as its default until a theme sets it.
        /// </summary>
        internal RemoveButtonStyle()
        {
            this.Padding = Thickness.Empty;
            this.Margins = Thickness.Empty;

            this.Corners = 0;
            this.Image = null;

            // Hot and Disabled must be non-null here, because ApplyToStyle and the ShouldSerialize
            // and Reset members call into them without a null check.
            this.Hot = new BaseRemoveButtonStyle();
            this.Disabled = new BaseRemoveButtonStyle();
        }

        /// <summary>
        /// Apply the style to a <see cref="T:C1.Framework.Style" />.
        /// </summary>
        /// <param name="dst">
        /// Destination.
        /// </param>
        /// <returns>
        /// A value indicating whether the specified <see cref="T:C1.Framework.Style" /> was changed.
        /// </returns>
        public override bool ApplyToStyle(Style dst)
        {
            // The base class applies the normal-state settings first, and the state sub-styles are
            // then layered onto dst.Hot and dst.Disabled.
            base.ApplyToStyle(dst);
            this.ApplyToLocalStyle(dst);

            // A state style is created only when it is missing, so an existing dst.Hot keeps any
            // values this method does not overwrite.
            if (dst.Hot == null)
            {
                dst.Hot = new Style();
            }

            // The shared geometry and image are copied into the state before its own colours are
            // applied. Hot and Disabled cannot change corners, padding, margins or the image,
            // because BaseRemoveButtonStyle has no such properties.
            this.ApplyToLocalStyle(dst.Hot);
            this.Hot.ApplyToStyle(dst.Hot);

            if (dst.Disabled == null)
            {
                dst.Disabled = new Style();
            }

            this.ApplyToLocalStyle(dst.Disabled);
            this.Disabled.ApplyToStyle(dst.Disabled);

            // This always reports a change, even when the values written match what dst already
            // held.
            return true;
        }

        /// <summary>
        /// Copies the properties that exist only on RemoveButtonStyle into a state style. The int
        /// corner value is cast to C1.Framework.Corners, so a single number stands for the radius
        /// of every corner.
        /// </summary>
        private void ApplyToLocalStyle(Style a)
        {
            a.Corners = (C1.Framework.Corners)this.Corners;
            a.Padding = this.Padding;
            a.Margins = this.Margins;
            a.BackImage = this.Image;
        }
        /// <summary>
        /// Gets or sets the radii of the element corners.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Corners", "Gets or sets the radii of the element corners.")]
        public virtual int Corners
        {
            get
            {
                return (int)this.GetProperty("Corners");
            }

            set
            {
                this.SetProperty(value, "Corners");
            }
        }

        /// <summary>
        /// The designer writes this value to code only when it differs from the stored default, and
        /// ResetCorners sets that default back to 0.
        /// </summary>
        internal bool ShouldSerializeCorners()
        {
            return !IsDefaultProperty("Corners");
        }

        internal void ResetCorners()
        {
            this.ResetProperty("Corners", 0);
        }
        /// <summary>
        /// Gets or sets the Image for the element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Image", "Gets or sets the Image for the element.")]
        public virtual Image Image
        {
            get
            {
                return (Image)this.GetProperty("Image");
            }

            set
            {
                this.SetProperty(value, "Image");
            }
        }

        internal bool ShouldSerializeImage()
        {
            return !IsDefaultProperty("Image");
        }

        internal void ResetImage()
        {
            this.ResetProperty("Image", null);
        }
        /// <summary>
        /// Gets or sets the thickness of the padding between the element edges and its content.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        public virtual Thickness Padding
        {
            get
            {
                return (Thickness)this.GetProperty("Padding");
            }

            set
            {
                this.SetProperty(value, "Padding");
            }
        }

        internal bool ShouldSerializePadding()
        {
            return !IsDefaultProperty("Padding");
        }

        internal void ResetPadding()
        {
            this.ResetProperty("Padding", Thickness.Empty);
        }
        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
        public virtual Thickness Margins
        {
            get
            {
                return (Thickness)this.GetProperty("Margins");
            }

            set
            {
                this.SetProperty(value, "Margins");
            }
        }

        internal bool ShouldSerializeMargins()
        {
            return !IsDefaultProperty("Margins");
        }

        internal void ResetMargins()
        {
            this.ResetProperty("Margins", Thickness.Empty);
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is hot.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
        public BaseRemoveButtonStyle Hot
        {
            get
            {
                return (BaseRemoveButtonStyle)this.GetProperty("Hot");
            }

            set
            {
                this.SetProperty(value, "Hot");
            }
        }

        /// <summary>
        /// A nested style is serialized as content, so it is written when any of its own values
        /// differ from their defaults. Reset clears it in place and keeps the same instance.
        /// </summary>
        internal bool ShouldSerializeHot()
        {
            return !this.Hot.IsDefault;
        }

        internal void ResetHot()
        {
            this.Hot.Reset();
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is disabled.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Disabled", "Gets or sets the style to be used when the element is disabled.")]
        public BaseRemoveButtonStyle Disabled
        {
            get
            {
                return (BaseRemoveButtonStyle)this.GetProperty("Disabled");
            }

            set
            {
                this.SetProperty(value, "Disabled");
            }
        }

        internal bool ShouldSerializeDisabled()
        {
            return !this.Disabled.IsDefault;
        }

        internal void ResetDisabled()
        {
            this.Disabled.Reset();
        }
    }

    /// <summary>
    /// Specifies formatting for remove button element of <see cref="P:C1.Win.Input.Theme.MultiSelect.RemoveButtonStyle.Hot" /> and
    /// <see cref="P:C1.Win.Input.Theme.MultiSelect.RemoveButtonStyle.Disabled" />.
    /// </summary>
    public class BaseRemoveButtonStyle : BaseContentStyle
    {
        /// <summary>
        /// Apply the style to a <see cref="T:C1.Framework.Style" />.
        /// </summary>
        /// <param name="dst">
        /// Destination.
        /// </param>
        /// <returns>
        /// A value indicating whether the specified <see cref="T:C1.Framework.Style" /> was changed.
        /// </returns>
        public override bool ApplyToStyle(Style dst)
        {
            // Remove-button content never wraps, and its image is drawn centred at its native size
            // rather than scaled to the element.
            base.ApplyToStyle(dst);
            dst.WordWrap = false;
            dst.BackImageAlignment = ImageAlignment.MiddleCenter;
            dst.BackImageScaling = ImageScaling.None;
            return true;
        }
    }

    /// <summary>
    /// Specifies formatting for tag editor element of <see cref="P:C1.Win.Input.Theme.MultiSelect.TagEditorStyles.Common" />.
    /// </summary>
    public class TagEditorCommonStyle : BaseTagEditorCommonStyle
    {
        /// <summary>
        /// Unlike the tag and remove-button styles, the editor Common style uses a full Corners
        /// value, so each corner can have its own radius.
        /// </summary>
        internal TagEditorCommonStyle() : base()
        {
            this.Padding = Thickness.Empty;
            this.Margins = Thickness.Empty;

            this.Corners = Corners.Empty;

            this.Hot = new BaseTagEditorCommonStyle();
            this.Disabled = new BaseTagEditorCommonStyle();
        }

        /// <summary>
        /// Apply the style to a <see cref="T:C1.Framework.Style" />.
        /// </summary>
        /// <param name="dst">
        /// Destination.
        /// </param>
        /// <returns>
        /// A value indicating whether the specified <see cref="T:C1.Framework.Style" /> was changed.
        /// </returns>
        public override bool ApplyToStyle(Style dst)
        {
            // The order matches RemoveButtonStyle: base normal state first, then each state gets
            // the shared font, padding, margins and corners, then its own colours on top.
            base.ApplyToStyle(dst);
            this.ApplyToLocalStyle(dst);

            if (dst.Hot == null)
            {
                dst.Hot = new Style();
            }

            this.ApplyToLocalStyle(dst.Hot);
            this.Hot.ApplyToStyle(dst.Hot);

            if (dst.Disabled == null)
            {
                dst.Disabled = new Style();
            }

            this.ApplyToLocalStyle(dst.Disabled);
            this.Disabled.ApplyToStyle(dst.Disabled);

            return true;
        }

        /// <summary>
        /// Font is copied along with the geometry, so the Hot and Disabled states always render
        /// with the same font as the normal state.
        /// </summary>
        private void ApplyToLocalStyle(Style a)
        {
            a.Font = this.Font;
            a.Padding = this.Padding;
            a.Margins = this.Margins;
            a.Corners = this.Corners;
        }
        /// <summary>
        /// Gets or sets text font of element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Font", "Gets or sets text font of element.")]
        public virtual Font Font
        {
            get
            {
                return (Font)this.GetProperty("Font");
            }

            set
            {
                this.SetProperty(value, "Font");
            }
        }

        internal bool ShouldSerializeFont()
        {
            return !IsDefaultProperty("Font");
        }

        internal void ResetFont()
        {
            // Resetting restores SystemFonts.DefaultFont, not null, so Font always yields a usable
            // font after a reset.
            this.ResetProperty("Font", SystemFonts.DefaultFont);
        }
        /// <summary>
        /// Gets or sets the thickness of the padding between the element edges and its content.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        public virtual Thickness Padding
        {
            get
            {
                return (Thickness)this.GetProperty("Padding");
            }

            set
            {
                this.SetProperty(value, "Padding");
            }
        }

        internal bool ShouldSerializePadding()
        {
            return !IsDefaultProperty("Padding");
        }

        internal void ResetPadding()
        {
            this.ResetProperty("Padding", Thickness.Empty);
        }
        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
        public virtual Thickness Margins
        {
            get
            {
                return (Thickness)this.GetProperty("Margins");
            }

            set
            {
                this.SetProperty(value, "Margins");
            }
        }

        internal bool ShouldSerializeMargins()
        {
            return !IsDefaultProperty("Margins");
        }

        internal void ResetMargins()
        {
            this.ResetProperty("Margins", Thickness.Empty);
        }
        /// <summary>
        /// The radii of the element corners.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Corners", "The radii of the element corners.")]
        public Corners Corners
        {
            get
            {
                return (Corners)this.GetProperty("Corners");
            }

            set
            {
                this.SetProperty(value, "Corners");
            }
        }

        protected bool ShouldSerializeCorners()
        {
            return !IsDefaultProperty("Corners");
        }

        /// <summary>
        /// Unlike the other resets, this passes no default value. It is also protected, while the
        /// other ShouldSerialize and Reset members are internal.
        /// </summary>
        protected void ResetCorners()
        {
            this.ResetProperty("Corners");
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is hot.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
        public BaseTagEditorCommonStyle Hot
        {
            get
            {
                return (BaseTagEditorCommonStyle)this.GetProperty("Hot");
            }

            set
            {
                this.SetProperty(value, "Hot");
            }
        }

        internal bool ShouldSerializeHot()
        {
            return !this.Hot.IsDefault;
        }

        internal void ResetHot()
        {
            this.Hot.Reset();
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is disabled.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Disabled", "Gets or sets the style to be used when the element is disabled.")]
        public BaseTagEditorCommonStyle Disabled
        {
            get
            {
                return (BaseTagEditorCommonStyle)this.GetProperty("Disabled");
            }

            set
            {
                this.SetProperty(value, "Disabled");
            }
        }

        internal bool ShouldSerializeDisabled()
        {
            return !this.Disabled.IsDefault;
        }

        internal void ResetDisabled()
        {
            this.Disabled.Reset();
        }
    }

    /// <summary>
    /// Specifies formatting for tag editor element of <see cref="P:C1.Win.Input.Theme.MultiSelect.TagEditorCommonStyle.Hot" />
    /// and <see cref="P:C1.Win.Input.Theme.MultiSelect.TagEditorCommonStyle.Disabled" />.
    /// </summary>
    public class BaseTagEditorCommonStyle : BaseContentStyle
    {
    }
}
