using C1.Win.Input.MultiColumnCombo.Localization;
using C1.Win.Themes;
using System.ComponentModel;

namespace C1.Win.Input.MultiColumnCombo
{
    /// <summary>
    /// Represents collection of styles that affect the appearance of 
    /// of a <see cref="MultiColumnComboStyles"/>'s DropDownView.
    /// </summary>
    public class DropDownViewStyles : BaseStyle
    {
        #region Constructor

        /// <summary>
        /// Internal constructor.
        /// </summary>
        internal DropDownViewStyles()
          : base()
        {
            // All nine styles are created here, so no getter returns null on a new instance. The
            // ShouldSerializeX and ResetX methods below dereference these styles, so each slot
            // must hold one.
            Alternate = new ViewCellStyle();
            Fixed = new ViewCellStyle();
            Focus = new ViewCellStyle();
            Highlight = new ViewCellStyle();
            // Normal is created after styles that name it as parent. This does no harm, because
            // ViewCellStyle works out its parent on every read of Parent, not at construction.
            Normal = new ViewCellStyle();
            Search = new ViewCellStyle();
            SelectedColumnHeader = new ViewCellStyle();
            SelectedRowHeader = new ViewCellStyle();
            Hover = new ViewCellStyle();
        }

        #endregion

        #region Public

        #region Alternate

        /// <summary>
        /// Gets or sets the style used to paint scrollable
        /// cells in alternate rows.
        /// </summary>
        [C1Description("DropDownViewStyles.Alternate", "The style used to paint scrollable cells in alternate rows.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Alternate
        {
            get
            {
                return (ViewCellStyle)GetProperty("Alternate");
            }

            set
            {
                // ViewCellStyle.Parent matches slots by reference, so assigning another instance
                // changes how parents resolve. The new style gets Normal as its parent, and the
                // old instance no longer matches any slot here.
                this.SetProperty(value, "Alternate");
            }
        }
        /// <summary>
        /// Determines whether Alternate property value should be serialized or not.
        /// </summary>
        /// <returns>true if Alternate property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeAlternate()
        {
            // Content visibility makes the designer write the style's own properties rather than a
            // new object, and only when the style holds a non-default value.
            return !Alternate.IsDefault;
        }

        /// <summary>
        /// Resets the Alternate property to default value.
        /// </summary>
        protected void ResetAlternate()
        {
            // Reset works in place and keeps the same instance, so the reference match in
            // ViewCellStyle.Parent still finds it in this slot.
            Alternate.Reset();
        }
        #endregion Alternate

        #region Fixed

        /// <summary>
        /// Gets or sets the style used to paint fixed cells.
        /// </summary>
        [C1Description("DropDownViewStyles.Fixed", "The style used to paint fixed cells.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Fixed
        {
            get
            {
                return (ViewCellStyle)GetProperty("Fixed");
            }

            set
            {
                this.SetProperty(value, "Fixed");
            }
        }
        /// <summary>
        /// Determines whether Fixed property value should be serialized or not.
        /// </summary>
        /// <returns>true if Fixed property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeFixed()
        {
            return !Fixed.IsDefault;
        }

        /// <summary>
        /// Resets the Fixed property to default value.
        /// </summary>
        protected void ResetFixed()
        {
            Fixed.Reset();
        }
        #endregion Fixed

        #region Focus

        /// <summary>
        /// Gets or sets the style used to paint the current
        /// cell when the control has focus.
        /// </summary>
        [C1Description("DropDownViewStyles.Focus", "The style used to paint the current cell when the control has focus.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Focus
        {
            get
            {
                return (ViewCellStyle)GetProperty("Focus");
            }

            set
            {
                this.SetProperty(value, "Focus");
            }
        }
        /// <summary>
        /// Determines whether Focus property value should be serialized or not.
        /// </summary>
        /// <returns>true if Focus property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeFocus()
        {
            return !Focus.IsDefault;
        }

        /// <summary>
        /// Resets the Focus property to default value.
        /// </summary>
        protected void ResetFocus()
        {
            Focus.Reset();
        }
        #endregion Focus

        #region Highlight

        /// <summary>
        /// Gets or sets the style used to paint highlighted
        /// selected cells.
        /// </summary>
        [C1Description("DropDownViewStyles.Highlight", "The style used to paint highlighted selected cells.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Highlight
        {
            get
            {
                return (ViewCellStyle)GetProperty("Highlight");
            }

            set
            {
                // Highlight is a child of Normal and the parent of Focus, SelectedRowHeader and
                // Hover, so it sits between Normal and those three in the chain.
                this.SetProperty(value, "Highlight");
            }
        }
        /// <summary>
        /// Determines whether Highlight property value should be serialized or not.
        /// </summary>
        /// <returns>true if Highlight property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeHighlight()
        {
            return !Highlight.IsDefault;
        }

        /// <summary>
        /// Resets the Highlight property to default value.
        /// </summary>
        protected void ResetHighlight()
        {
            Highlight.Reset();
        }
        #endregion Highlight

        #region Normal

        /// <summary>
        /// Gets or sets the default style used to paint
        /// scrollable cells.
        /// </summary>
        [C1Description("DropDownViewStyles.Normal", "The default style used to paint scrollable cells.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Normal
        {
            get
            {
                return (ViewCellStyle)GetProperty("Normal");
            }

            set
            {
                // Normal ends every chain built by ViewCellStyle.Parent. Alternate, Fixed,
                // Highlight, Search and SelectedColumnHeader name it directly, and the rest reach
                // it through Highlight. Its own parent comes from the base class.
                this.SetProperty(value, "Normal");
            }
        }
        /// <summary>
        /// Determines whether Normal property value should be serialized or not.
        /// </summary>
        /// <returns>true if Normal property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeNormal()
        {
            return !Normal.IsDefault;
        }

        /// <summary>
        /// Resets the Normal property to default value.
        /// </summary>
        protected void ResetNormal()
        {
            // Resetting in place keeps the styles that name Normal as parent pointing at the same
            // object.
            Normal.Reset();
        }
        #endregion Normal

        #region Search

        /// <summary>
        /// Gets or sets the style used to paint the cell
        /// selected while auto-searching.
        /// </summary>
        [C1Description("DropDownViewStyles.Search", "The style used to paint the cell selected while auto-searching.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Search
        {
            get
            {
                return (ViewCellStyle)GetProperty("Search");
            }

            set
            {
                // When parents are resolved, Search is matched to Normal, not Highlight.
                this.SetProperty(value, "Search");
            }
        }

        /// <summary>
        /// Determines whether Search property value should be serialized or not.
        /// </summary>
        /// <returns>true if Search property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeSearch()
        {
            return !Search.IsDefault;
        }

        /// <summary>
        /// Resets the Search property to default value.
        /// </summary>
        protected void ResetSearch()
        {
            Search.Reset();
        }
        #endregion Search

        #region SelectedColumnHeader

        /// <summary>
        /// Gets or sets the style used to paint selected column headers.
        /// </summary>
        [C1Description("DropDownViewStyles.SelectedColumnHeader", "The style used to paint selected column headers.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle SelectedColumnHeader
        {
            get
            {
                return (ViewCellStyle)GetProperty("SelectedColumnHeader");
            }

            set
            {
                this.SetProperty(value, "SelectedColumnHeader");
            }
        }
        /// <summary>
        /// Determines whether SelectedColumnHeader property value should be serialized or not.
        /// </summary>
        /// <returns>true if SelectedColumnHeader property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeSelectedColumnHeader()
        {
            return !SelectedColumnHeader.IsDefault;
        }

        /// <summary>
        /// Resets the SelectedColumnHeader property to default value.
        /// </summary>
        protected void ResetSelectedColumnHeader()
        {
            SelectedColumnHeader.Reset();
        }
        #endregion SelectedColumnHeader

        #region SelectedRowHeader

        /// <summary>
        /// Gets or sets the style used to paint selected row headers.
        /// </summary>
        [C1Description("DropDownViewStyles.SelectedRowHeader", "The style used to paint selected row headers.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle SelectedRowHeader
        {
            get
            {
                return (ViewCellStyle)GetProperty("SelectedRowHeader");
            }

            set
            {
                // SelectedRowHeader resolves to Highlight while SelectedColumnHeader resolves to
                // Normal, so the two headers sit on different chains.
                this.SetProperty(value, "SelectedRowHeader");
            }
        }
        /// <summary>
        /// Determines whether SelectedRowHeader property value should be serialized or not.
        /// </summary>
        /// <returns>true if SelectedRowHeader property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeSelectedRowHeader()
        {
            return !SelectedRowHeader.IsDefault;
        }

        /// <summary>
        /// Resets the SelectedRowHeader property to default value.
        /// </summary>
        protected void ResetSelectedRowHeader()
        {
            SelectedRowHeader.Reset();
        }
        #endregion SelectedRowHeader

        #region Hover

        /// <summary>
        /// Gets or sets the style used to paint hovered cells.
        /// </summary>
        [C1Description("DropDownViewStyles.Hover", "The style used to paint hovered cells.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ViewCellStyle Hover
        {
            get
            {
                return (ViewCellStyle)GetProperty("Hover");
            }

            set
            {
                // Hover, Focus and SelectedRowHeader resolve to Highlight as parent, which puts
                // them two steps from Normal.
                this.SetProperty(value, "Hover");
            }
        }
        /// <summary>
        /// Determines whether Hover property value should be serialized or not.
        /// </summary>
        /// <returns>true if Hover property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeHover()
        {
            return !Hover.IsDefault;
        }

        /// <summary>
        /// Resets the Hover property to default value.
        /// </summary>
        protected void ResetHover()
        {
            Hover.Reset();
        }
        #endregion Hover

        #endregion Public

    }
}
