using C1.Win.Ribbon;
using C1.Win.FlexViewer.Localization;
using System;
using System.ComponentModel;
using System.Drawing;
using ImageAlignment = System.Drawing.ContentAlignment;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// Base class representing action in the C1FlexViewer.
    /// </summary>
    public class BaseActionElement
    {
        #region Fields

        /// <summary>
        /// The viewer that owns this element; the constructor registers the element with it, so one
        /// element belongs to exactly one viewer.
        /// </summary>
        private C1FlexViewer _fv;
        private BaseActionElement _linkedElement;
        private C1.Win.Ribbon.RibbonItem _ribbonItem;
        private FlexViewerAction _action;
        private string _strToolTipStat;
        private bool _forMinimizedRibbon;
        private bool _visibleStat;
        private bool _visibleDefault;

        #endregion

        #region Constructors

        /// <summary>
        /// Gets the instance of the <see cref="BaseActionElement"/> class with the specified <see cref="C1FlexViewer"/>,
        /// <see cref="C1.Win.Ribbon.RibbonItem"/> and <see cref="FlexViewerAction"/>.
        /// </summary>
        /// <param name="fv">The instance of the <see cref="C1FlexViewer"/> object.</param>
        /// <param name="ribbonItem">The instance of the <see cref="C1.Win.Ribbon.RibbonItem"/> object.</param>
        /// <param name="action">A member of the <see cref="FlexViewerAction"/> enumeration.</param>
        /// <param name="forMinimizedRibbon">Childs of the <see cref="SetupElements.RibbonForMinimized"/> must set this attribute as true.
        /// The default is a false.</param>
        /// <param name="visibleDefault">Sets the default value of the <see cref="Visible"/> attribute (default true).</param>
        public BaseActionElement(C1FlexViewer fv, C1.Win.Ribbon.RibbonItem ribbonItem, FlexViewerAction action, bool forMinimizedRibbon = false, bool visibleDefault = true)
        {
            // The order of these assignments does not matter, but all of them must be set before
            // the element is registered with the viewer on the last line.
            _fv = fv;
            _ribbonItem = ribbonItem;
            _action = action;
            _forMinimizedRibbon = forMinimizedRibbon;
            _visibleDefault = visibleDefault;
            // The current visibility starts equal to its default, so a new element reports nothing
            // to serialize for Visible.
            _visibleStat = visibleDefault;

            // The ribbon item's tooltip at construction becomes the default, so a later change is
            // what ShouldSerializeToolTip detects.
            _strToolTipStat = ribbonItem.ToolTip;

            // Tag points back to this element, so code holding only the ribbon item can find its
            // settings.
            ribbonItem.Tag = this;

            // Registration comes last so the viewer sees an element whose fields are already set.
            fv._addActionItem(this);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the instance of the <see cref="C1FlexViewer"/> object.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1FlexViewer FlexViewer { get { return _fv; } }

        internal BaseActionElement LinkedElement { get { return _linkedElement; } set { _linkedElement = value; } }

        /// <summary>
        /// Gets the instance of the <see cref="C1.Win.Ribbon.RibbonItem"/> object.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1.Win.Ribbon.RibbonItem RibbonItem { get { return _ribbonItem; } }

        /// <summary>
        /// Gets a member of the <see cref="FlexViewerAction"/> enumeration.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FlexViewerAction Action { get { return _action; } }

        /// <summary>
        /// Gets a value indicating whether this instance created to the minimized ribbon.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ForMinimizedRibbon { get { return _forMinimizedRibbon; } }

        /// <summary>
        /// Gets or sets the tooltip text.
        /// </summary>
        [C1Description("BaseActionElement.ToolTip", "Gets or sets the tooltip text.")]
        public string ToolTip
        {
            get
            {
                return RibbonItem.ToolTip;
            }
            set
            {
                RibbonItem.ToolTip = value;
            }
        }

        /// <summary>
        /// The designer writes ToolTip only when it differs from the default; the comparison is
        /// ordinal string equality.
        /// </summary>
        internal protected bool ShouldSerializeToolTip()
        {
            return ToolTip != ToolTipDefault;
        }
        internal protected void ResetToolTip()
        {
            ToolTip = ToolTipDefault;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public string ToolTipDefault
        {
            get
            {
                return _strToolTipStat;
            }
            // A null default is stored as an empty string, and the live tooltip is then reset to
            // it, so changing the default also discards any custom tooltip.
            set
            {
                _strToolTipStat = value ?? string.Empty;
                ResetToolTip();
            }
        }

        /// <summary>
        /// Gets or sets whether the element can be enabled.
        /// </summary>
        [C1Description("BaseActionElement.Enabled", "Gets or sets whether the element can be enabled.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                // Enabled is not stored here; it reads the viewer's per-action state, so elements
                // sharing an action always agree.
                return _fv.IsActionEnabled(_action);
            }
            set
            {
                _fv.SetActionEnabling(_action, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the element can be shown.
        /// </summary>
        [C1Description("BaseActionElement.Visible", "Gets or sets whether the element can be shown.")]
        public bool Visible
        {
            get
            {
                return _visibleStat;
            }
            set
            {
                // The viewer refreshes its ribbon visibility only on a real change, so assigning
                // the same value costs nothing.
                if (_visibleStat != value)
                {
                    _visibleStat = value;
                    _fv.UpdateRibbonElementVisible();
                }
            }
        }

        internal protected bool ShouldSerializeVisible()
        {
            return Visible != VisibleDefault;
        }
        internal protected void ResetVisible()
        {
            Visible = VisibleDefault;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool VisibleDefault
        {
            get
            {
                return _visibleDefault;
            }
            // Unlike the other Default setters, this one does not reset Visible, so a changed
            // default can leave the current value differing and therefore serialized.
            set
            {
                _visibleDefault = value;
            }
        }

        #endregion
    }
}
