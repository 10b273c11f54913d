/*
 * Describes how a tag looks in its normal, hot, pressed and disabled states, and writes that
 * description into a C1.Framework.Style tree. ApplyToStyle first lets the base class fill the main
 * style. It then makes sure each state sub-style exists, copies this object's corner, padding and
 * margin values into it, and applies the matching state object on top. The constructor's defaults
 * are the same values the Reset methods restore, and the designer relies on the ShouldSerialize
 * and Reset methods to decide what to persist.
 */
using System.ComponentModel;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.Input.Theme.MultiSelect
{
    /// <summary>
    /// Specifies formatting for tag element of <see cref="P:C1.Win.Input.Theme.MultiSelect.TagEditorStyles.Tag" />.
    /// </summary>
    public class TagStyle : BaseTagStyle
    {
        /// <summary>
        /// Sets the defaults that ShouldSerialize compares against. Corners 0 and empty thicknesses
        /// match ResetCorners, ResetPadding and ResetMargins.
        /// </summary>
        internal TagStyle()
        {
            this.Padding = Thickness.Empty;
            this.Margins = Thickness.Empty;

            this.Corners = 0;

            // Each state gets its own BaseTagStyle instance, which the ShouldSerialize and Reset
            // members for that state read directly.
            this.Hot = new BaseTagStyle();
            this.Pressed = new BaseTagStyle();
            this.Disabled = new BaseTagStyle();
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
            // The base call runs first. It sets word wrap and alignment on the main style before
            // the per-state sub-styles are filled.
            base.ApplyToStyle(dst);

            // A destination without a hot sub-style gets a new empty Style, so the copy below
            // always has a target. An existing sub-style is reused and overwritten.
            if (dst.Hot == null)
            {
                dst.Hot = new Style();
            }

            // The shared geometry is copied before the state style is applied, so anything
            // Hot.ApplyToStyle writes to the same properties wins.
            this.ApplyToLocalStyle(dst.Hot);
            this.Hot.ApplyToStyle(dst.Hot);

            // The pressed state follows the same create, copy, then apply sequence as the hot
            // state.
            if (dst.Pressed == null)
            {
                dst.Pressed = new Style();
            }

            this.ApplyToLocalStyle(dst.Pressed);
            this.Pressed.ApplyToStyle(dst.Pressed);

            // The disabled state is handled in the same way, so after this method all three
            // sub-styles exist on dst.
            if (dst.Disabled == null)
            {
                dst.Disabled = new Style();
            }

            this.ApplyToLocalStyle(dst.Disabled);
            this.Disabled.ApplyToStyle(dst.Disabled);

            // Returns true unconditionally, whatever values were written.
            return true;
        }

        /// <summary>
        /// Copies only corners, padding and margins. Colors and borders come from each state's own
        /// ApplyToStyle.
        /// </summary>
        private void ApplyToLocalStyle(Style a)
        {
            // The int value is converted to C1.Framework.Corners by cast. For example, Corners = 1
            // yields the struct produced by that conversion from 1.
            a.Corners = (C1.Framework.Corners)this.Corners;
            a.Padding = this.Padding;
            a.Margins = this.Margins;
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
                // The value lives in the base class property store under the key "Corners". The
                // property name string must match in the getter, setter, ShouldSerialize and
                // Reset.
                return (int)this.GetProperty("Corners");
            }

            set
            {
                this.SetProperty(value, "Corners");
            }
        }

        /// <summary>
        /// Named by the designer's ShouldSerialize convention. It returns true only once the stored
        /// value differs from its default.
        /// </summary>
        internal bool ShouldSerializeCorners()
        {
            return !IsDefaultProperty("Corners");
        }

        internal void ResetCorners()
        {
            // Restores 0, the same value the constructor assigns.
            this.ResetProperty("Corners", 0);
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
            // Restores Thickness.Empty, matching the constructor default.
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
            // Restores Thickness.Empty, matching the constructor default.
            this.ResetProperty("Margins", Thickness.Empty);
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is hot.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
        public BaseTagStyle Hot
        {
            get
            {
                return (BaseTagStyle)this.GetProperty("Hot");
            }

            set
            {
                this.SetProperty(value, "Hot");
            }
        }

        internal bool ShouldSerializeHot()
        {
            // Persisted as content: the hot style is written only when something inside it differs
            // from its defaults.
            return !this.Hot.IsDefault;
        }

        internal void ResetHot()
        {
            // Resets the contents of the existing hot object instead of replacing it, so
            // references held elsewhere stay valid.
            this.Hot.Reset();
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is pressed.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Pressed", "Gets or sets the style to be used when the element is pressed.")]
        public BaseTagStyle Pressed
        {
            get
            {
                return (BaseTagStyle)this.GetProperty("Pressed");
            }

            set
            {
                this.SetProperty(value, "Pressed");
            }
        }

        internal bool ShouldSerializePressed()
        {
            // The pressed state is serialized only when its contents differ from their defaults.
            return !this.Pressed.IsDefault;
        }

        internal void ResetPressed()
        {
            this.Pressed.Reset();
        }
        /// <summary>
        /// Gets or sets the style to be used when the element is disabled.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1.Win.Input.MultiSelect.Localization.C1Description("Style.Disabled", "Gets or sets the style to be used when the element is disabled.")]
        public BaseTagStyle Disabled
        {
            get
            {
                return (BaseTagStyle)this.GetProperty("Disabled");
            }

            set
            {
                this.SetProperty(value, "Disabled");
            }
        }

        internal bool ShouldSerializeDisabled()
        {
            // The disabled state is serialized only when its contents differ from their defaults.
            return !this.Disabled.IsDefault;
        }

        internal void ResetDisabled()
        {
            this.Disabled.Reset();
        }
    }

    /// <summary>
    /// Specifies formatting for tag element of <see cref="P:C1.Win.Input.Theme.MultiSelect.TagEditorStyles.Tag" />.
    /// </summary>
    public class BaseTagStyle : BaseContentStyle
    {
        /// <summary>
        /// Used both by each state object and, through inheritance, by TagStyle itself. Every level
        /// therefore gets word wrap off and middle-left vertical alignment after the base content
        /// style is applied.
        /// </summary>
        public override bool ApplyToStyle(Style dst)
        {
            base.ApplyToStyle(dst);
            dst.WordWrap = false;
            dst.VerticalAlignment = Alignment.MiddleLeft;
            return true;
        }
    }
}
