/*
 * Describes a page header button's border, corner radius and colors in four states (default, hot,
 * pressed and disabled). Each state style is seeded from the matching state of the parent header
 * style, with Pressed taken from the parent's Hot. The parent link is also used to decide
 * serialization: a state counts as default while its colors still match the parent, and resetting
 * a state copies the parent's colors back into it. ApplyToStyle writes the shared border and
 * corners into a framework Style and each of its state sub-styles, then applies the matching state
 * colors.
 */
using System.ComponentModel;
using C1.Framework;
using C1.Win.Accordion.Localization;
using C1.Win.Accordion.Styles.Base;
using C1.Win.Themes;

namespace C1.Win.Accordion.Styles
{
    /// <summary>
    /// Contains style elements that determine the visual appearance of <see cref="AccordionPage"/> header button.
    /// </summary>
    public class AccordionPageHeaderButtonStyle : StateElementBaseStyle
    {
        /// <summary>
        /// May be null, because the constructor reads it through null-conditional access. When it
        /// is null, default checks and resets fall back to the base class behaviour.
        /// </summary>
        private AccordionPageHeaderStyle _parent;

        internal AccordionPageHeaderButtonStyle(AccordionPageHeaderStyle parent)
        {
            _parent = parent;
            // Each state style is built from the parent's style for the same state, so a new
            // button starts with the parent header's colors.
            Default = new BasePageHeaderButtonStyle(_parent?.Default);
            Hot = new BasePageHeaderButtonStyle(_parent?.Hot);
            // Pressed is seeded from the parent's Hot style. IsPropertyAtDefault and ResetProperty
            // compare and copy against Hot in the same way, so all three places stay in step.
            Pressed = new BasePageHeaderButtonStyle(_parent?.Hot);
            Disabled = new BasePageHeaderButtonStyle(_parent?.Disabled);
            // These starting values (empty border, zero corners) match what ShouldSerializeBorder
            // and the DefaultValue(0) on Corners treat as default, so a fresh instance serializes
            // neither.
            Border = Thickness.Empty;
            Corners = 0;
        }
        #region Properties
        /// <summary>
        /// Gets or sets the thickness of the border around the header button.
        /// </summary>
        [C1Description("Style.HeaderButton.Border", "Gets or sets the thickness of the border around the header button.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Thickness Border
        {
            get { return (Thickness)GetProperty(nameof(Border)); }
            set { SetProperty(value, nameof(Border)); }
        }
        /// @exclude 
        protected bool ShouldSerializeBorder()
        {
            // The border is written by the designer only when it is not empty, and ResetBorder
            // restores the empty value.
            return Border != Thickness.Empty;
        }
        /// @exclude 
        protected void ResetBorder()
        {
            Border = Thickness.Empty;
        }
        /// <summary>
        /// The radius of the <see cref="C1Accordion"/> pages header buttons corners.
        /// </summary>
        [C1Description("Style.HeaderButton.Corners", "The radius of the C1Accordion pages header buttons corners.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
        public int Corners
        {
            get { return (int)GetProperty(nameof(Corners)); }
            set
            {
                // Negative radii are clamped, so setting -3 stores 0.
                if (value < 0) value = 0;
                SetProperty(value, nameof(Corners));
            }
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of header button on the screen.
        /// </summary>
        [C1Description("Style.HeaderButton.Default", "Gets style containing display attributes that determine the general appearance of header button on the screen.")]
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
            // Serialization of each state style depends on IsPropertyAtDefault below, which
            // compares against the parent's colors instead of a fixed default.
            return !IsPropertyAtDefault(nameof(Default));
        }
        /// @exclude 
        protected void ResetDefault()
        {
            ResetProperty(nameof(Default));
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of header button on the screen when the cursor is over it.
        /// </summary>
        [C1Description("Style.HeaderButton.Hot", "Gets style containing display attributes that determine the general appearance of header button on the screen when the cursor is over it.")]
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
            return !IsPropertyAtDefault(nameof(Hot));
        }
        /// @exclude 
        protected void ResetHot()
        {
            ResetProperty(nameof(Hot));
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of header button on the screen when it is pressed.
        /// </summary>
        [C1Description("Style.HeaderButton.Pressed", "Gets style containing display attributes that determine the general appearance of header button on the screen when it is pressed.")]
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
            return !IsPropertyAtDefault(nameof(Pressed));
        }
        /// @exclude 
        protected void ResetPressed()
        {
            ResetProperty(nameof(Pressed));
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of header button on the screen when it is disabled.
        /// </summary>
        [C1Description("Style.HeaderButton.Disabled", "Gets style containing display attributes that determine the general appearance of header button on the screen when it is disabled.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BasePageHeaderButtonStyle Disabled
        {
            get { return (BasePageHeaderButtonStyle)GetProperty(nameof(Disabled)); }
            internal set
            {
                SetProperty(value, nameof(Disabled));
            }
        }
        /// @exclude 
        protected bool ShouldSerializeDisabled()
        {
            return !IsPropertyAtDefault(nameof(Disabled));
        }
        /// @exclude 
        protected void ResetDisabled()
        {
            ResetProperty(nameof(Disabled));
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Border and corners are single values for the whole button, so they are copied into every
        /// state's destination style. The state style then applies its own attributes to the same
        /// destination.
        /// </summary>
        private void ApplyHeaderButtonStyle(C1.Framework.Style dst, BaseC1FrameworkStyle srcStyle)
        {
            // A destination sub-style that is null is skipped silently, so a framework Style
            // without, say, a Pressed sub-style still receives the other states.
            if (dst != null)
            {
                dst.Border = this.Border;
                dst.Corners = (C1.Framework.Corners)Corners;
                srcStyle.ApplyToStyle(dst);
            }
        }

        /// @include-file ../Shared/BaseC1FrameworkStyle-AccordionStyling.ApplyToStyle.xml
        public override bool ApplyToStyle(C1.Framework.Style dst)
        {
            if (dst == null)
            {
                return false;
            }

            // The base class applies its settings first, and the state-specific values below are
            // written on top of them.
            base.ApplyToStyle(dst);

            // Default goes into the destination style itself, while Hot, Pressed and Disabled go
            // into the matching sub-styles of that destination.
            ApplyHeaderButtonStyle(dst, Default);
            ApplyHeaderButtonStyle(dst.Hot, Hot);
            ApplyHeaderButtonStyle(dst.Pressed, Pressed);
            ApplyHeaderButtonStyle(dst.Disabled, Disabled);
            return true;
        }
        /// <summary>
        /// When a parent exists, each state counts as default while its colors equal those of the
        /// parent's matching state. For example, a Hot style whose BackColor was changed after
        /// construction is no longer default and gets serialized. Names other than the four states
        /// go to the base check.
        /// </summary>
        internal bool IsPropertyAtDefault(string propertyName)
        {
            if (_parent == null)
                return base.IsDefaultProperty(propertyName);

            if (propertyName == nameof(Default))
                return IsDefaultHeaderButton(_parent.Default, Default);
            else if (propertyName == nameof(Hot))
                return IsDefaultHeaderButton(_parent.Hot, Hot);
            else if (propertyName == nameof(Pressed))
                return IsDefaultHeaderButton(_parent.Hot, Pressed);
            else if (propertyName == nameof(Disabled))
                return IsDefaultHeaderButton(_parent.Disabled, Disabled);
            return base.IsDefaultProperty(propertyName);
        }
        bool IsDefaultHeaderButton(BasePageHeaderStyle source, BasePageHeaderButtonStyle compare)
        {
            return compare.BackColor == source.BackColor && compare.ForeColor == source.ForeColor && compare.BorderColor == source.BackColor;
        }
        /// @exclude 
        protected override void ResetProperty(string name)
        {
            if (IsDisposed)
            {
                base.ResetProperty(name);
            }
            // Corners is handled before the parent check, so it resets to 0 whether or not a
            // parent exists.
            if (name == nameof(Corners))
            {
                this.Corners = 0;
                return;
            }
            if (_parent == null)
            {
                base.ResetProperty(name);
                return;
            }
            // With a parent, resetting a state copies the parent's colors into the existing state
            // object instead of replacing it. References already handed out keep pointing at the
            // reset style.
            switch (name)
            {
                case nameof(Default):
                    Default.CopyColorsFrom(_parent.Default);
                    return;
                case nameof(Hot):
                    Hot.CopyColorsFrom(_parent.Hot);
                    return;
                case nameof(Pressed):
                    Pressed.CopyColorsFrom(_parent.Hot);
                    return;
                case nameof(Disabled):
                    Disabled.CopyColorsFrom(_parent.Disabled);
                    return;
            }
            // Border and any other names fall through to the base reset.
            base.ResetProperty(name);
        }
        #endregion
    }
}
