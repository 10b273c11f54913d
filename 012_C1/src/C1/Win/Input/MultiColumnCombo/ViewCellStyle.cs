using System;
using C1.Framework;
using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo.Localization;
using C1.Win.Themes;
using System.Drawing;
using System.Drawing.Printing;

namespace C1.Win.Input.MultiColumnCombo
{
    /// <summary>
    /// Represents a collection of styles that effect the appearance of 
    /// of a <see cref="MultiColumnComboStyles"/>'s DropDownView.
    /// </summary>
    public class ViewCellStyle : BaseC1FrameworkStyle
    {
        #region Public

        #region BackColor

        /// <summary>
        /// Gets or sets the color used to paint the cell background.
        /// </summary>
        [C1Description("ViewCellStyle.BackColor", "The color used to paint the cell background.")]
        public Color BackColor
        {
            get
            {
                // While a BackBrushProvider is set, its color wins and the stored BackColor is
                // ignored.
                if (this.BackBrushProvider != null)
                {
                    return this.BackBrushProvider.BackColor;
                }
                // Reached only without a provider. The cast expects GetProperty to hold a boxed
                // Color under this key.
                return (Color)GetProperty("BackColor");
            }

            set
            {
                // The provider is cleared first, so the getter returns the value just stored
                // rather than the provider's color.
                BackBrushProvider = null;
                this.SetProperty(value, "BackColor");
            }
        }

        /// <summary>
        /// Determines whether BackColor property value should be serialized or not.
        /// </summary>
        /// <returns>true if BackColor property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeBackColor()
        {
            // Looks only at the stored BackColor, never at BackBrushProvider. The Windows Forms
            // designer finds ShouldSerializeX and ResetX by name.
            return !IsDefaultProperty("BackColor");
        }

        /// <summary>
        /// Resets the BackColor property to its default value
        /// </summary>
        protected void ResetBackColor()
        {
            // Resetting does not touch BackBrushProvider. While one is set, the getter still
            // reports the provider's color.
            ResetProperty("BackColor");
        }

        #endregion BackColor

        #region ForeColor

        /// <summary>
        /// Gets or sets the color of the text in the cell.
        /// </summary>
        [C1Description("ViewCellStyle.ForeColor", "The color of the text in the cell.")]
        public Color ForeColor
        {
            get
            {
                // Unlike BackColor, this and the remaining properties read the stored value
                // directly, with no provider override.
                return (Color)GetProperty("ForeColor");
            }

            set
            {
                this.SetProperty(value, "ForeColor");
            }
        }

        /// <summary>
        /// Determines whether ForeColor property value should be serialized or not.
        /// </summary>
        /// <returns>true if ForeColor property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeForeColor()
        {
            // Returning false keeps the value out of designer-generated code.
            return !IsDefaultProperty("ForeColor");
        }

        /// <summary>
        /// Resets the ForeColor property to its default value
        /// </summary>
        protected void ResetForeColor()
        {
            ResetProperty("ForeColor");
        }

        #endregion ForeColor

        #region SearchBackColor

        /// <summary>
        /// Gets or sets the background color of the searched
        /// text in the cell.
        /// </summary>
        [C1Description("ViewCellStyle.SearchBackColor", "The background color of the searched text in the cell.")]
        public Color SearchBackColor
        {
            get
            {
                return (Color)GetProperty("SearchBackColor");
            }

            set
            {
                this.SetProperty(value, "SearchBackColor");
            }
        }

        /// <summary>
        /// Determines whether SearchBackColor property value should be serialized or not.
        /// </summary>
        /// <returns>true if SearchBackColor property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeSearchBackColor()
        {
            return !IsDefaultProperty("SearchBackColor");
        }

        /// <summary>
        /// Resets the SearchBackColor property to its default value
        /// </summary>
        protected void ResetSearchBackColor()
        {
            ResetProperty("SearchBackColor");
        }

        #endregion SearchBackColor

        #region Font

        /// <summary>
        /// Gets or sets the font used to paint text in the cell.
        /// </summary>
        [C1Description("ViewCellStyle.Font", "The font used to paint text in the cell.")]
        public Font Font
        {
            get
            {
                return (Font)GetProperty("Font");
            }

            set
            {
                this.SetProperty(value, "Font");
            }
        }

        /// <summary>
        /// Determines whether Font property value should be serialized or not.
        /// </summary>
        /// <returns>true if Font property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeFont()
        {
            return !IsDefaultProperty("Font");
        }

        /// <summary>
        /// Resets the Font property to its default value
        /// </summary>
        protected void ResetFont()
        {
            ResetProperty("Font");
        }

        #endregion Font

        #region Margins

        /// <summary>
        /// Gets or sets the margins
        /// between the edges of the cell and its contents, in pixels.
        /// </summary>
        [C1Description("ViewCellStyle.Margins", "The margins between the edges of the cell and its contents, in pixels.")]
        public Margins Margins
        {
            get
            {
                return (Margins)GetProperty("Margins");
            }

            set
            {
                // Copy clones Margins, whereas this setter passes the given instance straight to
                // SetProperty.
                this.SetProperty(value, "Margins");
            }
        }

        /// <summary>
        /// Determines whether Margins property value should be serialized or not.
        /// </summary>
        /// <returns>true if Margins property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeMargins()
        {
            return !IsDefaultProperty("Margins");
        }

        /// <summary>
        /// Resets the Margins property to its default value
        /// </summary>
        protected void ResetMargins()
        {
            ResetProperty("Margins");
        }

        #endregion Margins

        #region WordWrap

        /// <summary>
        /// Gets or sets the value that indicates whether
        /// long strings should automatically wrap within the cell.
        /// </summary>
        [C1Description("ViewCellStyle.WordWrap", "The value that indicates whether long strings should automatically wrap within the cell.")]
        public Boolean WordWrap
        {
            get
            {
                return (Boolean)GetProperty("WordWrap");
            }

            set
            {
                this.SetProperty(value, "WordWrap");
            }
        }

        /// <summary>
        /// Determines whether WordWrap property value should be serialized or not.
        /// </summary>
        /// <returns>true if WordWrap property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeWordWrap()
        {
            return !IsDefaultProperty("WordWrap");
        }

        /// <summary>
        /// Resets the WordWrap property to its default value
        /// </summary>
        protected void ResetWordWrap()
        {
            ResetProperty("WordWrap");
        }

        #endregion WordWrap

        #region Trimming

        /// <summary>
        /// Gets or sets the value indicating how to
        /// trim characters that do not fit in the space available.
        /// </summary>
        [C1Description("ViewCellStyle.Trimming", "The value that indicating how to trim characters that do not fit in the space available.")]
        public StringTrimming Trimming
        {
            get
            {
                return (StringTrimming)GetProperty("Trimming");
            }

            set
            {
                this.SetProperty(value, "Trimming");
            }
        }

        /// <summary>
        /// Determines whether Trimming property value should be serialized or not.
        /// </summary>
        /// <returns>true if Trimming property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeTrimming()
        {
            return !IsDefaultProperty("Trimming");
        }

        /// <summary>
        /// Resets the Trimming property to its default value
        /// </summary>
        protected void ResetTrimming()
        {
            ResetProperty("Trimming");
        }

        #endregion Trimming

        #region TextAlign

        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        [C1Description("ViewCellStyle.TextAlign", "The text alignment.")]
        public TextAlignEnum TextAlign
        {
            get
            {
                return (TextAlignEnum)GetProperty("TextAlign");
            }

            set
            {
                // ApplyViewCellStyle writes this to a grid style only when it differs from that
                // style's current alignment.
                this.SetProperty(value, "TextAlign");
            }
        }

        /// <summary>
        /// Determines whether TextAlign property value should be serialized or not.
        /// </summary>
        /// <returns>true if TextAlign property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeTextAlign()
        {
            return !IsDefaultProperty("TextAlign");
        }

        /// <summary>
        /// Resets the TextAlign property to its default value
        /// </summary>
        protected void ResetTextAlign()
        {
            ResetProperty("TextAlign");
        }

        #endregion TextAlign

        #region ImageAlign

        /// <summary>
        /// Gets or sets the image alignment.
        /// </summary>
        [C1Description("ViewCellStyle.ImageAlign", "The image alignment.")]
        public ImageAlignEnum ImageAlign
        {
            get
            {
                return (ImageAlignEnum)GetProperty("ImageAlign");
            }

            set
            {
                this.SetProperty(value, "ImageAlign");
            }
        }

        /// <summary>
        /// Determines whether ImageAlign property value should be serialized or not.
        /// </summary>
        /// <returns>true if ImageAlign property value should be serialized; otherwise, false.</returns>
        protected bool ShouldSerializeImageAlign()
        {
            return !IsDefaultProperty("ImageAlign");
        }

        /// <summary>
        /// Resets the ImageAlign property to its default value
        /// </summary>
        protected void ResetImageAlign()
        {
            ResetProperty("ImageAlign");
        }

        #endregion ImageAlign

        #endregion Public

        #region Overriden

        /// <summary>
        /// Copies the style object (all properties).
        /// </summary>
        /// <param name="prototype">Prototype.</param>
        public override void Copy(BaseStyle prototype)
        {
            // The base copy runs first. Margins is then replaced with a clone of the source's
            // margins, so the two styles do not share one Margins object and editing one leaves
            // the other unchanged. When prototype is not a ViewCellStyle, only the base copy
            // happens.
            base.Copy(prototype);
            var src = prototype as ViewCellStyle;
            if (src != null)
            {
                // The source's Margins must be non-null here, since Clone is called on it.
                Margins = (Margins)src.Margins.Clone();
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Indicate parent of current style.
        /// </summary>
        protected override StyledPropertyCollection Parent
        {
            get
            {
                // The parent depends on which slot of an owning DropDownViewStyles holds this
                // instance. Alternate, Fixed, Highlight, Search and SelectedColumnHeader point to
                // Normal. Focus, SelectedRowHeader and Hover point to Highlight, which gives
                // chains such as Hover to Highlight to Normal.
                var col = Owner as DropDownViewStyles;
                if (col != null)
                {
                    // Slots are compared by reference, and the Normal group is tested first. One
                    // instance placed in both Fixed and Focus therefore resolves to Normal.
                    if (col.Alternate == this ||
                        col.Fixed == this ||
                        col.Highlight == this ||
                        col.Search == this ||
                        col.SelectedColumnHeader == this)
                    {
                        return col.Normal;
                    }
                    if (col.Focus == this ||
                        col.SelectedRowHeader == this ||
                        col.Hover == this)
                    {
                        return col.Highlight;
                    }
                }
                // Normal itself, and any style not owned by a DropDownViewStyles, fall back to the
                // base parent.
                return base.Parent;
            }
        }

        #endregion
    }
}
