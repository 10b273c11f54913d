using C1.Win.FlexViewer.Localization;
using System.ComponentModel;

using C1.Win.Ribbon;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// Class representing action with textbox type in the C1FlexViewer.
    /// </summary>
    public class TextBoxActionElement : BaseActionElement
    {
        #region Fields

        /// <summary>
        /// These defaults start as empty strings but are overwritten from the text box in the
        /// constructor.
        /// </summary>
        private string _strLabelDef = string.Empty;
        private string _strKeyTipDef = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Gets the instance of the <see cref="TextBoxActionElement"/> class with the specified <see cref="C1FlexViewer"/>,
        /// <see cref="C1.Win.Ribbon.RibbonTextBox"/> and <see cref="FlexViewerAction"/>.
        /// </summary>
        /// <param name="fv">The instance of the <see cref="C1FlexViewer"/> object.</param>
        /// <param name="ribbonTextBox">The instance of the <see cref="C1.Win.Ribbon.RibbonTextBox"/> object.</param>
        /// <param name="action">A member of the <see cref="FlexViewerAction"/> enumeration.</param>
        /// <param name="forMinimizedRibbon">Childs of the <see cref="SetupElements.RibbonForMinimized"/> must set this attribute as true.
        /// The default is a false.</param>
        /// <param name="visibleDefault">Sets the default value of the <see cref="Visible"/> attribute (default true).</param>
        public TextBoxActionElement(C1FlexViewer fv, C1.Win.Ribbon.RibbonTextBox ribbonTextBox, FlexViewerAction action, bool forMinimizedRibbon = false, bool visibleDefault = true)
            : base(fv, ribbonTextBox, action, forMinimizedRibbon, visibleDefault)
        {
            _strLabelDef = ribbonTextBox.Label;
            _strKeyTipDef = ribbonTextBox.KeyTip;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        [C1Description("TextBoxActionElement.Label", "Gets or sets the label text.")]
        public string Label
        {
            get
            {
                // RibbonItem is always the RibbonTextBox passed to the constructor, so this cast
                // does not fail.
                return ((C1.Win.Ribbon.RibbonTextBox)RibbonItem).Label;
            }
            set
            {
                ((C1.Win.Ribbon.RibbonTextBox)RibbonItem).Label = value;
            }
        }
        internal protected bool ShouldSerializeLabel()
        {
            return Label != LabelDefault;
        }
        internal protected void ResetLabel()
        {
            Label = LabelDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public string LabelDefault
        {
            get
            {
                return _strLabelDef;
            }
            // A null default is stored as empty, and the text box label is reset to it at once.
            set
            {
                _strLabelDef = value ?? string.Empty;
                ResetLabel();
            }
        }

        /// <summary>
        /// Gets or sets the KeyTip text.
        /// </summary>
        [C1Description("TextBoxActionElement.KeyTip", "Gets or sets the KeyTip text.")]
        public string KeyTip
        {
            get
            {
                return ((C1.Win.Ribbon.RibbonTextBox)RibbonItem).KeyTip;
            }
            set
            {
                ((C1.Win.Ribbon.RibbonTextBox)RibbonItem).KeyTip = value;
            }
        }
        internal protected bool ShouldSerializeKeyTip()
        {
            return KeyTip != KeyTipDefault;
        }
        internal protected void ResetKeyTip()
        {
            KeyTip = KeyTipDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public string KeyTipDefault
        {
            get
            {
                return _strKeyTipDef;
            }
            // A null default becomes an empty string, and the text box's KeyTip is reset to it
            // immediately.
            set
            {
                _strKeyTipDef = value ?? string.Empty;
                ResetKeyTip();
            }
        }

        #endregion
    }
}
