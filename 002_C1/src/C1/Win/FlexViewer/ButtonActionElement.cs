/*
 * Binds one ribbon button or split button to a viewer action and exposes its text, key tip,
 * images, layout, RTL flipping and quick-access-toolbar membership as designer properties. The
 * constructor runs after the base class has registered the element with the viewer, reads each of
 * these values from the ribbon item, and keeps them as the defaults. Each property reads and
 * writes the live ribbon item directly. Its ShouldSerialize method compares the live value with
 * the default, its Reset method writes the default back, and assigning a new default also resets
 * the live value to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using C1.Win.Ribbon;
using C1.Win.FlexViewer.Localization;
using ImageLayout = System.Windows.Forms.ImageLayout;
using ImageAlignment = System.Drawing.ContentAlignment;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// Class representing action with button type in the C1FlexViewer.
    /// </summary>
    public class ButtonActionElement : BaseActionElement
    {
        #region Fields

        /// <summary>
        /// Lazily filled copy of Text used by GetCachedText; null means it has not been read yet,
        /// and every Text assignment clears it.
        /// </summary>
        private string _strTextStat;
        /// <summary>
        /// Default text captured from the ribbon item in the constructor; the TextDefault setter
        /// turns null into an empty string.
        /// </summary>
        private string _strTextDef;
        /// <summary>
        /// Default key tip captured in the constructor; the KeyTipDefault setter turns null into an
        /// empty string.
        /// </summary>
        private string _strKeyTipDef;

        /// <summary>
        /// Default for FlipImageRtl, read from the item's own FlipImageRtl in the constructor.
        /// </summary>
        private bool _bFilpImageRtlDef;

        /// <summary>
        /// Default images are held by reference and compared by reference in
        /// ShouldSerializeSmallImage and ShouldSerializeLargeImage.
        /// </summary>
        private Image _valSmallImageDef;
        private Image _valLargeImageDef;
        /// <summary>
        /// True only when the item started with ImageAboveText; any other starting relation is
        /// recorded as false.
        /// </summary>
        private bool _bCompactLayoutDef;

        /// <summary>
        /// Whether the item was on the quick access toolbar at the moment the element was built.
        /// </summary>
        private bool _bShowInQatDef;

        #endregion

        #region Constructors

        /// <summary>
        /// Gets the instance of the <see cref="ButtonActionElement"/> class with the specified <see cref="C1FlexViewer"/>,
        /// <see cref="C1.Win.Ribbon.RibbonButton"/> and <see cref="FlexViewerAction"/>.
        /// </summary>
        /// <param name="fv">The instance of the <see cref="C1FlexViewer"/> object.</param>
        /// <param name="ribbonItem">The instance of the <see cref="C1.Win.Ribbon.RibbonButton"/> object.</param>
        /// <param name="action">A member of the <see cref="FlexViewerAction"/> enumeration.</param>
        /// <param name="forMinimizedRibbon">Childs of the <see cref="SetupElements.RibbonForMinimized"/> must set this attribute as true.
        /// The default is a false.</param>
        /// <param name="visibleDefault">Sets the default value of the <see cref="Visible"/> attribute (default true).</param>
        public ButtonActionElement(C1FlexViewer fv, C1.Win.Ribbon.RibbonIconItem ribbonItem, FlexViewerAction action, bool forMinimizedRibbon = false, bool visibleDefault = true)
            : base(fv, ribbonItem, action, forMinimizedRibbon, visibleDefault)
        {
            // Text and KeyTip live on the concrete button types rather than on RibbonIconItem, so
            // the item is tested as a RibbonButton first.
            var rb = ribbonItem as RibbonButton;
            if (rb != null)
            {
                _strTextDef = rb.Text;
                _strKeyTipDef = rb.KeyTip;
            }
            else
            {
                // Anything that is not a RibbonButton is taken to be a RibbonSplitButton, and any
                // other item type makes this cast throw; the Text and KeyTip properties below use
                // the same two-way branch.
                RibbonSplitButton sb = (RibbonSplitButton)(RibbonItem)ribbonItem;
                _strTextDef = sb.Text;
                _strKeyTipDef = sb.KeyTip;
            }

            _bCompactLayoutDef = ribbonItem.TextImageRelation == C1.Win.Ribbon.TextImageRelation.ImageAboveText;
            _bFilpImageRtlDef = ribbonItem.FlipImageRtl;
            _valSmallImageDef = ribbonItem.SmallImage;
            _valLargeImageDef = ribbonItem.LargeImage;

            // Reads live QAT membership through the viewer stored by the base constructor, so the
            // viewer's toolbar must already exist when the element is created.
            _bShowInQatDef = ShowInQat;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets whether the button is added to Ribbon QAT. 
        /// </summary>
        [C1Description("ButtonActionElement.ShowInQat", "Gets or sets whether the button is added to Ribbon QAT.")]
        public bool ShowInQat
        {
            get
            {
                // Membership in the QAT item list is the only state; the element stores nothing of
                // its own for this property.
                var qat = FlexViewer._aalToolBar.Qat.Items;
                return qat.Contains(RibbonItem);
            }
            set
            {
                var qat = FlexViewer._aalToolBar.Qat.Items;
                // IndexOf gives -1 when the item is absent, which makes both branches below do
                // nothing when repeated: adding an item already present or removing one that is
                // absent has no effect.
                var index = qat.IndexOf(RibbonItem);

                if (value)
                {
                    if (index < 0)
                        qat.Add(RibbonItem);
                    return;
                }

                if (index >= 0)
                {
                    // The entry found at that position is removed from the list and then disposed.
                    var item = qat[index];
                    qat.RemoveAt(index);
                    item.Dispose();
                }
            }
        }
        /// <summary>
        /// The designer writes ShowInQat only when live membership differs from what the toolbar
        /// held when the element was built.
        /// </summary>
        internal protected bool ShouldSerializeShowInQat()
        {
            return ShowInQat != ShowInQatDefault;
        }
        internal protected void ResetShowInQat()
        {
            ShowInQat = ShowInQatDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowInQatDefault
        {
            get
            {
                return _bShowInQatDef;
            }
            set
            {
                // Assigning a new default immediately adds the item to, or removes it from, the
                // toolbar through ResetShowInQat.
                _bShowInQatDef = value;
                ResetShowInQat();
            }
        }

        /// <summary>
        /// Gets or sets the button text.
        /// </summary>
        [C1Description("ButtonActionElement.Text", "Gets or sets the button text.")]
        public string Text
        {
            get
            {
                var rb = RibbonItem as RibbonButton;
                if (rb != null)
                    return rb.Text;
                return ((RibbonSplitButton)RibbonItem).Text;
            }
            set
            {
                var rb = RibbonItem as RibbonButton;
                if (rb != null)
                    rb.Text = value;
                else
                    ((RibbonSplitButton)RibbonItem).Text = value;

                // Clearing the cache makes the next GetCachedText call reread the value just
                // assigned, for example after Text = "Copy" it returns "Copy" instead of an older
                // text.
                _strTextStat = null;
            }
        }

        /// <summary>
        /// Returns the text as first read after the last assignment; if Text itself returns null,
        /// the cache stays empty and the item is read again on every call.
        /// </summary>
        internal string GetCachedText()
        {
            if (_strTextStat == null)
            {
                _strTextStat = Text;
            }
            return _strTextStat;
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
                // A null default is stored as an empty string, and ResetText then pushes it to the
                // ribbon item, so the button receives empty text rather than null.
                _strTextDef = value ?? string.Empty;
                ResetText();
            }
        }

        /// <summary>
        /// Gets or sets the KeyTip text.
        /// </summary>
        [C1Description("ButtonActionElement.KeyTip", "Gets or sets the KeyTip text.")]
        public string KeyTip
        {
            get
            {
                var rb = RibbonItem as RibbonButton;
                if (rb != null)
                    return rb.KeyTip;
                return ((RibbonSplitButton)RibbonItem).KeyTip;
            }
            set
            {
                var rb = RibbonItem as RibbonButton;
                if (rb != null)
                    rb.KeyTip = value;
                else
                    ((RibbonSplitButton)RibbonItem).KeyTip = value;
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
            set
            {
                // Same null handling as TextDefault; the new key tip is applied to the item at
                // once through ResetKeyTip.
                _strKeyTipDef = value ?? string.Empty;
                ResetKeyTip();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the image should be flipped horizontally in RightToLeft mode.
        /// </summary>
        [C1Description("ButtonActionElement.FlipImageRtl", "Gets or sets a value indicating if the image should be flipped horizontally in RightToLeft mode.")]
        public bool FlipImageRtl
        {
            get
            {
                // Reports false for an item that is not a RibbonIconItem, and the setter below
                // ignores the value for such an item.
                return (RibbonItem is C1.Win.Ribbon.RibbonIconItem) &&
                    (RibbonItem as C1.Win.Ribbon.RibbonIconItem).FlipImageRtl;
            }
            set
            {
                if (RibbonItem is C1.Win.Ribbon.RibbonIconItem)
                    (RibbonItem as C1.Win.Ribbon.RibbonIconItem).FlipImageRtl = value;
            }
        }
        internal protected bool ShouldSerializeFlipImageRtl()
        {
            return FlipImageRtl != FlipImageRtlDefault;
        }
        internal protected void ResetFlipImageRtl()
        {
            FlipImageRtl = FlipImageRtlDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool FlipImageRtlDefault
        {
            get
            {
                return _bFilpImageRtlDef;
            }
            set
            {
                _bFilpImageRtlDef = value;
                ResetFlipImageRtl();
            }
        }

        /// <summary>
        /// Gets or sets the button small image.
        /// </summary>
        [C1Description("ButtonActionElement.SmallImage", "Gets or sets the button small image.")]
        public Image SmallImage
        {
            get
            {
                var icon = RibbonItem as RibbonIconItem;
                return icon != null ? icon.SmallImage : null;
            }
            set
            {
                var icon = RibbonItem as RibbonIconItem;
                if (icon != null)
                    icon.SmallImage = value;
            }
        }
        internal protected bool ShouldSerializeSmallImage()
        {
            // Image does not overload the equality operator, so this compares references: a
            // different Image instance with identical pixels still counts as changed and is
            // serialized.
            return SmallImage != SmallImageDefault;
        }
        internal protected void ResetSmallImage()
        {
            SmallImage = SmallImageDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public Image SmallImageDefault
        {
            get
            {
                return _valSmallImageDef;
            }
            set
            {
                // Setting a default image also replaces the item's current small image through
                // ResetSmallImage; LargeImageDefault behaves the same way for the large image.
                _valSmallImageDef = value;
                ResetSmallImage();
            }
        }

        /// <summary>
        /// Gets or sets the button large image.
        /// </summary>
        [C1Description("ButtonActionElement.LargeImage", "Gets or sets the button large image.")]
        public Image LargeImage
        {
            get
            {
                var icon = RibbonItem as RibbonIconItem;
                return icon != null ? icon.LargeImage : null;
            }
            set
            {
                var icon = RibbonItem as RibbonIconItem;
                if (icon != null)
                    icon.LargeImage = value;
            }
        }
        internal protected bool ShouldSerializeLargeImage()
        {
            return LargeImage != LargeImageDefault;
        }
        internal protected void ResetLargeImage()
        {
            LargeImage = LargeImageDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public Image LargeImageDefault
        {
            get
            {
                return _valLargeImageDef;
            }
            set
            {
                _valLargeImageDef = value;
                ResetLargeImage();
            }
        }

        /// <summary>
        /// Gets or sets whether the button should display text below the image in one row.
        /// </summary>
        [C1Description("ButtonActionElement.CompactLayout", "Gets or sets whether the button should display text below the image in one row.")]
        public bool CompactLayout
        {
            get
            {
                return (RibbonItem is C1.Win.Ribbon.RibbonIconItem) &&
                    (RibbonItem as C1.Win.Ribbon.RibbonIconItem).TextImageRelation == C1.Win.Ribbon.TextImageRelation.ImageAboveText;
            }
            set
            {
                // False maps to Overlay rather than to the relation the item started with, so
                // turning compact layout off, or resetting to a false default, leaves the item
                // with Overlay.
                if (RibbonItem is C1.Win.Ribbon.RibbonIconItem)
                    (RibbonItem as C1.Win.Ribbon.RibbonIconItem).TextImageRelation = value ? C1.Win.Ribbon.TextImageRelation.ImageAboveText : C1.Win.Ribbon.TextImageRelation.Overlay;
            }
        }
        internal protected bool ShouldSerializeCompactLayout()
        {
            return CompactLayout != CompactLayoutDefault;
        }
        internal protected void ResetCompactLayout()
        {
            CompactLayout = CompactLayoutDefault;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool CompactLayoutDefault
        {
            get
            {
                return _bCompactLayoutDef;
            }
            set
            {
                // Assigning the default rewrites the item's TextImageRelation at once via
                // ResetCompactLayout.
                _bCompactLayoutDef = value;
                ResetCompactLayout();
            }
        }

        #endregion
    }
}
