using C1.Win.Ribbon;
using C1.Win.FlexViewer.Localization;
using System.ComponentModel;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// Class representing action with label type in the C1FlexViewer.
    /// </summary>
    public class LabelActionElement : BaseActionElement
    {
        #region Fields

        private string _strTextStat;
        private string _strTextDef;

        #endregion

        #region Constructors

        /// <summary>
        /// Gets the instance of the <see cref="LabelActionElement"/> class with the specified <see cref="C1FlexViewer"/>,
        /// <see cref="C1.Win.Ribbon.RibbonLabel"/> and <see cref="FlexViewerAction"/>.
        /// </summary>
        /// <param name="fv">The instance of the <see cref="C1FlexViewer"/> object.</param>
        /// <param name="ribbonLabel">The instance of the <see cref="C1.Win.Ribbon.RibbonLabel"/> object.</param>
        /// <param name="action">A member of the <see cref="FlexViewerAction"/> enumeration.</param>
        /// <param name="forMinimizedRibbon">Childs of the <see cref="SetupElements.RibbonForMinimized"/> must set this attribute as true.
        /// The default is a false.</param>
        /// <param name="visibleDefault">Sets the default value of the <see cref="Visible"/> attribute (default true).</param>
        public LabelActionElement(C1FlexViewer fv, C1.Win.Ribbon.RibbonLabel ribbonLabel, FlexViewerAction action, bool forMinimizedRibbon = false, bool visibleDefault = true)
            : base(fv, ribbonLabel, action, forMinimizedRibbon, visibleDefault)
        {
            // A label keeps its own text copy rather than reading the ribbon label back, because
            // the stored text is a format that the viewer renders into the ribbon label.
            _strTextDef = ribbonLabel.Text;
            _strTextStat = _strTextDef;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the label format text.
        /// </summary>
        [C1Description("LabelActionElement.Text", "Gets or sets the label format text.")]
        public string Text
        {
            get
            {
                return _strTextStat;
            }
            set
            {
                if (_strTextStat != value)
                {
                    _strTextStat = value;

                    // The viewer refreshes the rendered labels for this action only once
                    // _bInitialized is true; before that only the stored format changes here.
                    if (FlexViewer._bInitialized)
                        FlexViewer.UpdateLabelElements(Action);
                }
            }
        }
        internal protected bool ShouldSerializeText()
        {
            return Text != TextDefault;
        }
        internal protected void ResetText()
        {
            Text = TextDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public string TextDefault
        {
            get
            {
                return _strTextDef;
            }
            set
            {
                _strTextDef = value ?? string.Empty;
                ResetText();
            }
        }

        #endregion
    }
}
