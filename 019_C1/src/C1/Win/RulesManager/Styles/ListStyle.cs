using C1.Win.RulesManager.Localization;
using System.Drawing;
using System.Drawing.Design;

namespace C1.Win.RulesManager.Styles
{
    /// <summary>
    /// Represents an object that determines the general style of the element of type <see cref="RulesListWrapper"/>.
    /// </summary>
    public class ListStyle : FormStyle
    {

        #region Ctors
        internal ListStyle()
        {
            // Items is created here so ShouldSerializeItems and ResetItems can dereference it
            // without a null check.
            this.Items = new ClickableElementStyle();
        }
        #endregion
        /// <summary>
        /// Gets or sets text font of element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), C1Description("Style.Font", "Gets or sets text font of element.")]
        public System.Drawing.Font Font
        {
            get { return (System.Drawing.Font)GetProperty("Font"); }
            set { this.SetProperty(value, "Font"); }
        }
        /// <summary>
        /// Designers call this by naming convention; a Font equal to its stored default is left out
        /// of generated code.
        /// </summary>
        internal bool ShouldSerializeFont()
        {
            return !IsDefaultProperty("Font");
        }
        internal void ResetFont()
        {
            ResetProperty("Font");
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of the list items
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), C1Description("Style.Items", "Gets style containing display attributes that determine the general appearance of the list items")]
        public ClickableElementStyle Items
        {
            get { return (ClickableElementStyle)GetProperty("Items"); }
            set { this.SetProperty(value, "Items"); }
        }
        /// <summary>
        /// Items is serialized as content, so it is written only when one of its own values differs
        /// from the default.
        /// </summary>
        internal bool ShouldSerializeItems()
        {
            return !this.Items.IsDefault;
        }
        /// <summary>
        /// Resets the existing Items object in place rather than replacing it, so references held
        /// elsewhere stay valid.
        /// </summary>
        internal void ResetItems()
        {
            this.Items.Reset();
        }
    }
}
