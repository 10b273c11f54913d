using C1.Util.DX;
using C1.Win.DxToolkit;
using C1.Win.FlexViewer.Localization;
using System.Drawing;
using C1.Win.Document;

#pragma warning disable 1591 // disable warnings on XML comments
namespace C1.Win.FlexViewer
{
    /// <summary>
    /// Represents a control showing the preview of the associated document.
    /// </summary>
    public partial class C1FlexViewerPane : DxControl, System.ComponentModel.ISupportInitialize, System.ComponentModel.INotifyPropertyChanged, IC1HighlightingManager, C1.Win.Themes.Shared.IC1ThemeControl
    {
        #region ** theming
        /// <summary>
        /// Maps theme keys onto the pane's appearance properties. For every key the rule is the
        /// same: a value that is present is applied, and a missing one restores the property
        /// default. Because of this, switching themes never leaves a value behind from the previous
        /// theme.
        /// </summary>
        private void ApplySettings(ThemeValueReader reader)
        {
            // The outline button setters below write into paneExtension one color at a time.
            // Bracketing them with BeginUpdate/EndUpdate groups those writes into a single update.
            paneExtension.BeginUpdate();
            try
            {
                // Reused by every line below. GetColor is given Color.Empty as the fallback, so
                // IsEmpty means the theme has no value for that key. The same IsEmpty test also
                // treats a key that explicitly holds Color.Empty as missing.
                Color color;
                // viewer common
                if (!(color = reader.GetColor("C1FlexViewer\\Common\\BackColor", Color.Empty)).IsEmpty) BackColor = PrintHelpers.EnsureOpaque(color); else ResetBackColor();
                // The splitter color is applied with the common settings. The splitter is shared
                // by the outline and parameter panels rather than belonging to one of them.
                if (!(color = reader.GetColor("C1FlexViewer\\Common\\SplitterColor", Color.Empty)).IsEmpty) SplitterColor = color; else ResetSplitterColor();

                // preview
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\PageAreaBackColor", Color.Empty)).IsEmpty) PageAreaBackColor = color; else ResetPageAreaBackColor();
                // Both PageAreaBackColor and PageFillColor can write pageRenderer.ClearColor, but
                // each does so only in its own Paginated mode, so the order of these two lines
                // does not decide which one wins.
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\PageFillColor", Color.Empty)).IsEmpty) PageFillColor = color; else ResetPageFillColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\LoadingPageForeColor", Color.Empty)).IsEmpty) LoadingPageForeColor = color; else ResetLoadingPageForeColor();
                // The key is held in a local because HasValue and GetFont both need it.
                string loadFont = "C1FlexViewer\\Preview\\LoadingPageFont";
                // Fonts are tested with HasValue instead of an empty sentinel. A missing font sets
                // null, and GetLoadingPageFont then falls back to defaultLoadingPageFont.
                if (reader.HasValue(loadFont)) LoadingPageFont = reader.GetFont(loadFont); else LoadingPageFont = null;
                // The three highlight colors repaint only when search matches or a selection
                // exist, so applying a theme with no active search costs no repaint here.
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\FindMatchHighlightColor", Color.Empty)).IsEmpty) FindMatchHighlightColor = color; else ResetFindMatchHighlightColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\ActiveFindMatchHighlightColor", Color.Empty)).IsEmpty) ActiveFindMatchHighlightColor = color; else ResetActiveFindMatchHighlightColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\SelectionHighlightColor", Color.Empty)).IsEmpty) SelectionHighlightColor = color; else ResetSelectionHighlightColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\TouchGripBackColor", Color.Empty)).IsEmpty) TouchGripBackColor = color; else ResetTouchGripBackColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Preview\\TouchGripBorderColor", Color.Empty)).IsEmpty) TouchGripBorderColor = color; else ResetTouchGripBorderColor();

                // outlines
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineAreaBackColor", Color.Empty)).IsEmpty) OutlineAreaBackColor = color; else ResetOutlineAreaBackColor();
                // The outline setters from here to the font only call
                // highlightManager.InvalidateLayout, so their order does not matter.
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineLineColor", Color.Empty)).IsEmpty) OutlineLineColor = color; else ResetOutlineLineColor();

                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineBackColorNormal", Color.Empty)).IsEmpty) OutlineBackColorNormal = color; else ResetOutlineBackColorNormal();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineBackColorHot", Color.Empty)).IsEmpty) OutlineBackColorHot = color; else ResetOutlineBackColorHot();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineBackColorHotSelected", Color.Empty)).IsEmpty) OutlineBackColorHotSelected = color; else ResetOutlineBackColorHotSelected();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineBackColorSelected", Color.Empty)).IsEmpty) OutlineBackColorSelected = color; else ResetOutlineBackColorSelected();

                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineForeColorNormal", Color.Empty)).IsEmpty) OutlineForeColorNormal = color; else ResetOutlineForeColorNormal();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineForeColorHot", Color.Empty)).IsEmpty) OutlineForeColorHot = color; else ResetOutlineForeColorHot();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineForeColorHotSelected", Color.Empty)).IsEmpty) OutlineForeColorHotSelected = color; else ResetOutlineForeColorHotSelected();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\OutlineForeColorSelected", Color.Empty)).IsEmpty) OutlineForeColorSelected = color; else ResetOutlineForeColorSelected();
                string outFont = "C1FlexViewer\\Outlines\\OutlineFont";
                // Null clears any font set by an earlier theme, in the same way as the
                // loading-page font above.
                if (reader.HasValue(outFont)) OutlineFont = reader.GetFont(outFont); else OutlineFont = null;

                // outline expand/collapse buttons
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\Default\\ForeColor", Color.Empty)).IsEmpty) OutlineButtonForeColorNormal = color; else ResetOutlineButtonForeColorNormal();
                // The nine button colors each write one StyleColor slot of paneExtension. This is
                // where the BeginUpdate bracket matters most.
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\Default\\BackColor", Color.Empty)).IsEmpty) OutlineButtonBackColorNormal = color; else ResetOutlineButtonBackColorNormal();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\Default\\BorderColor", Color.Empty)).IsEmpty) OutlineButtonBorderColorNormal = color; else ResetOutlineButtonBorderColorNormal();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\Hot\\ForeColor", Color.Empty)).IsEmpty) OutlineButtonForeColorHot = color; else ResetOutlineButtonForeColorHot();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\Hot\\BackColor", Color.Empty)).IsEmpty) OutlineButtonBackColorHot = color; else ResetOutlineButtonBackColorHot();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\Hot\\BorderColor", Color.Empty)).IsEmpty) OutlineButtonBorderColorHot = color; else ResetOutlineButtonBorderColorHot();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\HotPressed\\ForeColor", Color.Empty)).IsEmpty) OutlineButtonForeColorPressed = color; else ResetOutlineButtonForeColorPressed();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\HotPressed\\BackColor", Color.Empty)).IsEmpty) OutlineButtonBackColorPressed = color; else ResetOutlineButtonBackColorPressed();
                if (!(color = reader.GetColor("C1FlexViewer\\Outlines\\CollapseButton\\HotPressed\\BorderColor", Color.Empty)).IsEmpty) OutlineButtonBorderColorPressed = color; else ResetOutlineButtonBorderColorPressed();

                // parameters
                if (!(color = reader.GetColor("C1FlexViewer\\Parameters\\ParamHeaderBackColor", Color.Empty)).IsEmpty) ParamHeaderBackColor = color; else ResetParamHeaderBackColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Parameters\\ParamHeaderForeColor", Color.Empty)).IsEmpty) ParamHeaderForeColor = color; else ResetParamHeaderForeColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Parameters\\ParamErrorForeColor", Color.Empty)).IsEmpty) ParamErrorForeColor = color; else ResetParamErrorForeColor();

                // thumbnails
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbAreaBackColor", Color.Empty)).IsEmpty) ThumbAreaBackColor = color; else ResetThumbAreaBackColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbBackColorHot", Color.Empty)).IsEmpty) ThumbBackColorHot = color; else ResetThumbBackColorHot();
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbBackColorSelected", Color.Empty)).IsEmpty) ThumbBackColorSelected = color; else ResetThumbBackColorSelected();
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbBackColorPressed", Color.Empty)).IsEmpty) ThumbBackColorPressed = color; else ResetThumbBackColorPressed();
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbPageNumBackColor", Color.Empty)).IsEmpty) ThumbPageNumBackColor = color; else ResetThumbPageNumBackColor();
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbPageNumForeColor", Color.Empty)).IsEmpty) ThumbPageNumForeColor = color; else ResetThumbPageNumForeColor();
                string numFont = "C1FlexViewer\\Thumbnails\\ThumbPageNumFont";
                // Same rule as the other fonts: a missing key sets null rather than keeping the
                // previous value.
                if (reader.HasValue(numFont)) ThumbPageNumFont = reader.GetFont(numFont); else ThumbPageNumFont = null;
                // Kept last inside the try block. If any reader call throws, the finally below
                // still closes the update.
                if (!(color = reader.GetColor("C1FlexViewer\\Thumbnails\\ThumbPageAreaBackColor", Color.Empty)).IsEmpty) ThumbPageAreaBackColor = color; else ResetThumbPageAreaBackColor();
            }
            finally
            {
                // Runs even when a theme read fails part-way. Without it, paneExtension would stay
                // inside an update that never ends.
                paneExtension.EndUpdate();
            }
        }
        #endregion ** theming

        #region ** options
        /// <summary>
        /// The color used to fill the area behind the document pages.
        /// </summary>
        [C1Description("C1FlexViewerPane.PageAreaBackColor", "The color used to fill the area behind the document pages."), C1Category("Colors")]
        public Color PageAreaBackColor
        {
            get { return paneBackColor; }
            set
            {
                // The page area is forced opaque while the RGB channels are kept. For example,
                // ARGB(128, 10, 20, 30) is stored as ARGB(255, 10, 20, 30). Normalizing before the
                // comparison below means a translucent value equal to the stored one after
                // normalization is not treated as a change.
                if (value.A < 255) value = Color.FromArgb(255, value);
                // System.Drawing.Color equality also compares the name, so Color.White and
                // FromArgb(255, 255, 255, 255) count as different. Either of them triggers the
                // update.
                if (paneBackColor != value)
                {
                    paneBackColor = value;
                    // In paginated mode the renderer clears to the area behind the pages. In the
                    // other mode PageFillColor owns ClearColor instead, so this value is only
                    // stored.
                    if (Paginated)
                    {
                        pageRenderer.BackgroundColor = new ColorF(value);
                    }
                    // Raised after the renderer is updated, so handlers observe a consistent
                    // state.
                    OnPropertyChanged("PageAreaBackColor");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="PageAreaBackColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializePageAreaBackColor()
        {
            // The designer writes the value only when it differs from workspaceColor. Because
            // Color equality includes names, a named color with the same ARGB as the default is
            // still serialized.
            return paneBackColor != workspaceColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="PageAreaBackColor"/> property to its default value.
        /// </summary>
        public void ResetPageAreaBackColor()
        {
            // Goes through the setter so the alpha rule, the renderer update and the change
            // notification all run on reset.
            PageAreaBackColor = workspaceColor;
        }

        /// <summary>
        /// The color used to fill the document pages before drawing the content.
        /// </summary>
        [C1Description("C1FlexViewerPane.PageFillColor", "The color used to fill the document pages before drawing the content."), C1Category("Colors")]
        public Color PageFillColor
        {
            get { return paneForeColor; }
            set
            {
                // Same opaque rule as PageAreaBackColor. For example, ARGB(0, 255, 255, 255)
                // becomes opaque white.
                if (value.A < 255) value = Color.FromArgb(255, value);
                if (paneForeColor != value)
                {
                    // Queued work is cleared before the new fill is stored. The fill is part of
                    // the rendered page content, and the thumbnail layouts are reset right after
                    // for the same reason.
                    ClearWorkQueue();
                    paneForeColor = value;
                    ResetThumbLayouts(thumbScroller.Items);
                    if (!Paginated)
                    {
                        // Outside paginated mode the page fill is the renderer's clear color, the
                        // mirror image of the PageAreaBackColor setter.
                        pageRenderer.BackgroundColor = new ColorF(value); // update background color
                    }
                    OnPropertyChanged("PageFillColor");
                    // Only the view that is currently shown is invalidated. The other view relies
                    // on the cleared queue and the reset layouts.
                    if (ThumbViewActive)
                        thumbScroller.Invalidate();
                    else
                        scrollController.Invalidate();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="PageFillColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializePageFillColor()
        {
            // Serialized only when it differs from whiteColor. Reset assigns whiteColor itself, so
            // a reset value is never written out.
            return paneForeColor != whiteColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="PageFillColor"/> property to its default value.
        /// </summary>
        public void ResetPageFillColor()
        {
            PageFillColor = whiteColor;
        }

        /// <summary>
        /// The color used to draw the message on a page which is not loaded yet.
        /// </summary>
        [C1Description("C1FlexViewerPane.LoadingPageForeColor", "The color used to draw the message on a page which is not loaded yet."), C1Category("Colors")]
        public Color LoadingPageForeColor
        {
            get { return paneTextColor; }
            set
            {
                // Not forced opaque, unlike the two page colors above, so a translucent
                // loading-text color is kept as given.
                if (paneTextColor != value)
                {
                    paneTextColor = value;
                    OnPropertyChanged("LoadingPageForeColor");
                    // Repaints only when rendering is enabled. Otherwise the new color is simply
                    // stored.
                    if (IsGenerating)
                        scrollController.Invalidate();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="LoadingPageForeColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeLoadingPageForeColor()
        {
            return paneTextColor != blackColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="LoadingPageForeColor"/> property to its default value.
        /// </summary>
        public void ResetLoadingPageForeColor()
        {
            LoadingPageForeColor = blackColor;
        }

        /// <summary>
        /// Specifies the font used for drawing the message on a page which is not loaded yet.
        /// </summary>
        [C1Description("C1FlexViewerPane.LoadingPageFont", "Specifies the font used for drawing the message on a page which is not loaded yet."), C1Category("Appearance")]
        [System.ComponentModel.DefaultValue((string)null), System.ComponentModel.Localizable(true)]
        public Font LoadingPageFont
        {
            get { return loadingPageFont; }
            set
            {
                // This is a reference comparison, so assigning an equal but distinct Font instance
                // still counts as a change. No repaint is requested here.
                if (loadingPageFont != value)
                {
                    loadingPageFont = value;
                    OnPropertyChanged("LoadingPageFont");
                }
            }
        }

        /// <summary>
        /// Returns the font actually used for the loading message. A null LoadingPageFont means
        /// defaultLoadingPageFont is used, so callers need not handle null themselves.
        /// </summary>
        internal Font GetLoadingPageFont()
        {
            return loadingPageFont ?? defaultLoadingPageFont;
        }

        /// <summary>
        /// The color used to highlight each find match except the active one.
        /// </summary>
        [C1Description("C1FlexViewerPane.FindMatchHighlightColor", "The color used to highlight each find match except the active one."), C1Category("Colors")]
        public Color FindMatchHighlightColor
        {
            get { return paneAccentColor; }
            set
            {
                if (paneAccentColor != value)
                {
                    paneAccentColor = value;
                    // findMatchHighlight is updated before the notification, so a repaint triggered
                    // by a handler already uses the new color.
                    findMatchHighlight.BackColor = value;
                    OnPropertyChanged("FindMatchHighlightColor");
                    // searchManager can be null. The guard also skips the repaint when there are
                    // no matches, since nothing would look different.
                    if (searchManager != null && searchManager.HasFoundPositions())
                        scrollController.Invalidate();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="FindMatchHighlightColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeFindMatchHighlightColor()
        {
            return paneAccentColor != accentColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="FindMatchHighlightColor"/> property to its default value.
        /// </summary>
        public void ResetFindMatchHighlightColor()
        {
            FindMatchHighlightColor = accentColor;
        }

        /// <summary>
        /// The color used to highlight the active find match.
        /// </summary>
        [C1Description("C1FlexViewerPane.ActiveFindMatchHighlightColor", "The color used to highlight the active find match."), C1Category("Colors")]
        public Color ActiveFindMatchHighlightColor
        {
            get { return paneErrorColor; }
            set
            {
                if (paneErrorColor != value)
                {
                    paneErrorColor = value;
                    // The same pattern as FindMatchHighlightColor, but for the single current
                    // match through activeFindMatchHighlight.
                    activeFindMatchHighlight.BackColor = value;
                    OnPropertyChanged("ActiveFindMatchHighlightColor");
                    if (searchManager != null && searchManager.HasFoundPositions())
                        scrollController.Invalidate();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="ActiveFindMatchHighlightColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeActiveFindMatchHighlightColor()
        {
            // The default for the active match is redColor. Reset assigns that same value, so
            // after a reset ShouldSerialize returns false.
            return paneErrorColor != redColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="ActiveFindMatchHighlightColor"/> property to its default value.
        /// </summary>
        public void ResetActiveFindMatchHighlightColor()
        {
            ActiveFindMatchHighlightColor = redColor;
        }

        /// <summary>
        /// The color used to highlight text selection.
        /// </summary>
        [C1Description("C1FlexViewerPane.SelectionHighlightColor", "The color used to highlight text selection."), C1Category("Colors")]
        public Color SelectionHighlightColor
        {
            get { return paneSelectionColor; }
            set
            {
                if (paneSelectionColor != value)
                {
                    paneSelectionColor = value;
                    // selectionHighlight carries the color into rendering. The stored field alone
                    // is not enough.
                    selectionHighlight.BackColor = value;
                    OnPropertyChanged("SelectionHighlightColor");
                    // A repaint is needed only when something is selected. With a null
                    // selectionRange only the stored color changes.
                    if (selectionRange != null)
                        scrollController.Invalidate();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="SelectionHighlightColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeSelectionHighlightColor()
        {
            return paneSelectionColor != selectionColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="SelectionHighlightColor"/> property to its default value.
        /// </summary>
        public void ResetSelectionHighlightColor()
        {
            SelectionHighlightColor = selectionColor;
        }

        /// <summary>
        /// The color used for filling background of a grip handle for text selection with touch.
        /// </summary>
        [C1Description("C1FlexViewerPane.TouchGripBackColor", "The color used for filling background of a grip handle for text selection with touch."), C1Category("Colors")]
        public Color TouchGripBackColor
        {
            get { return paneLightColor; }
            set
            {
                if (paneLightColor != value)
                {
                    // Only the field and the notification change. Nothing is invalidated or pushed
                    // to a renderer here.
                    paneLightColor = value;
                    OnPropertyChanged("TouchGripBackColor");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="TouchGripBackColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeTouchGripBackColor()
        {
            return paneLightColor != paperColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="TouchGripBackColor"/> property to its default value.
        /// </summary>
        public void ResetTouchGripBackColor()
        {
            // Reset assigns paperColor, the value ShouldSerializeTouchGripBackColor compares
            // against, so a reset grip color is not serialized.
            TouchGripBackColor = paperColor;
        }

        /// <summary>
        /// The color used for drawing border of a selection grip handle.
        /// </summary>
        [C1Description("C1FlexViewerPane.TouchGripBorderColor", "The color used for drawing border of a selection grip handle."), C1Category("Colors")]
        public Color TouchGripBorderColor
        {
            get { return paneWarningColor; }
            set
            {
                if (paneWarningColor != value)
                {
                    // Like TouchGripBackColor, this stores the value and notifies, without
                    // requesting a repaint.
                    paneWarningColor = value;
                    OnPropertyChanged("TouchGripBorderColor");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="TouchGripBorderColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeTouchGripBorderColor()
        {
            return paneWarningColor != warningColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="TouchGripBorderColor"/> property to its default value.
        /// </summary>
        public void ResetTouchGripBorderColor()
        {
            TouchGripBorderColor = warningColor;
        }

        /// <summary>
        /// The color of the splitter for resizing the outline and parameter panels.
        /// </summary>
        [C1Description("C1FlexViewerPane.SplitterColor", "The color of the splitter for resizing the outline and parameter panels."), C1Category("Colors")]
        public Color SplitterColor
        {
            get { return paneLightBlueAccent; }
            set
            {
                if (paneLightBlueAccent != value)
                {
                    paneLightBlueAccent = value;
                    OnPropertyChanged("SplitterColor");
                    // Both thumb panels get a layout invalidation, since the splitter color is
                    // used by both panels rather than by one.
                    parameterSplitter.InvalidateLayout();
                    outlineSplitter.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="SplitterColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeSplitterColor()
        {
            return paneLightBlueAccent != lightBlueAccent;
        }
        /// <summary>
        /// Resets the value of the <see cref="SplitterColor"/> property to its default value.
        /// </summary>
        public void ResetSplitterColor()
        {
            // Reset assigns lightBlueAccent, which is exactly the value
            // ShouldSerializeSplitterColor tests against.
            SplitterColor = lightBlueAccent;
        }
        #endregion ** options

        #region ** outlines options
        /// <summary>
        /// The background color for the outline panel.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineAreaBackColor", "The background color for the outline panel."), C1Category("Colors")]
        public Color OutlineAreaBackColor
        {
            get { return paneButtonBackColor; }
            set
            {
                if (paneButtonBackColor != value)
                {
                    paneButtonBackColor = value;
                    // The outline panel background becomes outlineView's clear color. Unlike the
                    // page colors, it is not forced opaque.
                    outlineView.BackgroundColor = new ColorF(value);
                    OnPropertyChanged("OutlineAreaBackColor");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineAreaBackColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineAreaBackColor()
        {
            return paneButtonBackColor != buttonBackColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineAreaBackColor"/> property to its default value.
        /// </summary>
        public void ResetOutlineAreaBackColor()
        {
            OutlineAreaBackColor = buttonBackColor;
        }

        /// <summary>
        /// The color of a vertical line drawn for child outline nodes.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineLineColor", "The color of a vertical line drawn for child outline nodes."), C1Category("Colors")]
        public Color OutlineLineColor
        {
            get { return paneBorderColor; }
            set
            {
                if (paneBorderColor != value)
                {
                    paneBorderColor = value;
                    OnPropertyChanged("OutlineLineColor");
                    // Outline colors are read during layout, so a layout invalidation is needed
                    // rather than a plain repaint. The same holds for each outline item color
                    // below.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineLineColor"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineLineColor()
        {
            return paneBorderColor != borderGrayColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineLineColor"/> property to its default value.
        /// </summary>
        public void ResetOutlineLineColor()
        {
            OutlineLineColor = borderGrayColor;
        }

        /// <summary>
        /// The background color used for filling outline items in normal state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineBackColorNormal", "The background color used for filling outline items in normal state."), C1Category("Colors")]
        public Color OutlineBackColorNormal
        {
            get { return paneHighlightTextColor; }
            set
            {
                if (paneHighlightTextColor != value)
                {
                    paneHighlightTextColor = value;
                    OnPropertyChanged("OutlineBackColorNormal");
                    // Same invalidation as OutlineLineColor. The field name does not match the
                    // property; the property name describes what it controls.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineBackColorNormal"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineBackColorNormal()
        {
            return paneHighlightTextColor != highlightTextColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineBackColorNormal"/> property to its default value.
        /// </summary>
        public void ResetOutlineBackColorNormal()
        {
            OutlineBackColorNormal = highlightTextColor;
        }

        /// <summary>
        /// The background color used for filling outline items in 'hot' state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineBackColorHot", "The background color used for filling outline items in 'hot' state."), C1Category("Colors")]
        public Color OutlineBackColorHot
        {
            get { return paneLightGrayColor; }
            set
            {
                if (paneLightGrayColor != value)
                {
                    paneLightGrayColor = value;
                    OnPropertyChanged("OutlineBackColorHot");
                    // The hot state shares the same layout invalidation. Changing one state color
                    // rebuilds the whole outline layout.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineBackColorHot"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineBackColorHot()
        {
            return paneLightGrayColor != lightGrayColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineBackColorHot"/> property to its default value.
        /// </summary>
        public void ResetOutlineBackColorHot()
        {
            OutlineBackColorHot = lightGrayColor;
        }

        /// <summary>
        /// The background color used for filling the selected outline item in 'hot' state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineBackColorHotSelected", "The background color used for filling the selected outline item in 'hot' state."), C1Category("Colors")]
        public Color OutlineBackColorHotSelected
        {
            get { return paneSalmonColor; }
            set
            {
                if (paneSalmonColor != value)
                {
                    paneSalmonColor = value;
                    OnPropertyChanged("OutlineBackColorHotSelected");
                    // Same as the other outline item colors: store, notify, then invalidate
                    // layout.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineBackColorHotSelected"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineBackColorHotSelected()
        {
            return paneSalmonColor != salmonColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineBackColorHotSelected"/> property to its default value.
        /// </summary>
        public void ResetOutlineBackColorHotSelected()
        {
            OutlineBackColorHotSelected = salmonColor;
        }

        /// <summary>
        /// The background color used for filling the selected outline item.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineBackColorSelected", "The background color used for filling the selected outline item."), C1Category("Colors")]
        public Color OutlineBackColorSelected
        {
            get { return paneErrorHighlightColor; }
            set
            {
                if (paneErrorHighlightColor != value)
                {
                    paneErrorHighlightColor = value;
                    OnPropertyChanged("OutlineBackColorSelected");
                    // Same as the other outline item colors: store, notify, then invalidate
                    // layout.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineBackColorSelected"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineBackColorSelected()
        {
            return paneErrorHighlightColor != errorHighlightColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineBackColorSelected"/> property to its default value.
        /// </summary>
        public void ResetOutlineBackColorSelected()
        {
            OutlineBackColorSelected = errorHighlightColor;
        }

        /// <summary>
        /// The foreground color used for drawing text on the outline items in normal state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineForeColorNormal", "The foreground color used for drawing text on the outline items in normal state."), C1Category("Colors")]
        public Color OutlineForeColorNormal
        {
            get { return paneBlackTextColor; }
            set
            {
                if (paneBlackTextColor != value)
                {
                    paneBlackTextColor = value;
                    OnPropertyChanged("OutlineForeColorNormal");
                    // The text colors follow the same store, notify and invalidate order as the
                    // back colors.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineForeColorNormal"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineForeColorNormal()
        {
            return paneBlackTextColor != blackTextColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineForeColorNormal"/> property to its default value.
        /// </summary>
        public void ResetOutlineForeColorNormal()
        {
            OutlineForeColorNormal = blackTextColor;
        }

        /// <summary>
        /// The foreground color used for drawing text on 'hot' outline items.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineForeColorHot", "The foreground color used for drawing text on 'hot' outline items."), C1Category("Colors")]
        public Color OutlineForeColorHot
        {
            get { return paneBlackLineColor; }
            set
            {
                if (paneBlackLineColor != value)
                {
                    paneBlackLineColor = value;
                    OnPropertyChanged("OutlineForeColorHot");
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineForeColorHot"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineForeColorHot()
        {
            return paneBlackLineColor != blackLineColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineForeColorHot"/> property to its default value.
        /// </summary>
        public void ResetOutlineForeColorHot()
        {
            OutlineForeColorHot = blackLineColor;
        }

        /// <summary>
        /// The foreground color used for drawing text on a selected outline item when it is also 'hot'.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineForeColorHotSelected", "The foreground color used for drawing text on a selected outline item when it is also 'hot'."), C1Category("Colors")]
        public Color OutlineForeColorHotSelected
        {
            get { return paneWhiteItemColor; }
            set
            {
                if (paneWhiteItemColor != value)
                {
                    paneWhiteItemColor = value;
                    OnPropertyChanged("OutlineForeColorHotSelected");
                    // Same pattern as the other outline text colors.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineForeColorHotSelected"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineForeColorHotSelected()
        {
            return paneWhiteItemColor != whiteItemColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineForeColorHotSelected"/> property to its default value.
        /// </summary>
        public void ResetOutlineForeColorHotSelected()
        {
            OutlineForeColorHotSelected = whiteItemColor;
        }

        /// <summary>
        /// The foreground color used for drawing text on a selected outline item.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineForeColorSelected", "The foreground color used for drawing text on a selected outline item."), C1Category("Colors")]
        public Color OutlineForeColorSelected
        {
            get { return paneWhiteFrameColor; }
            set
            {
                if (paneWhiteFrameColor != value)
                {
                    paneWhiteFrameColor = value;
                    OnPropertyChanged("OutlineForeColorSelected");
                    // Same pattern as the other outline text colors.
                    highlightManager.InvalidateLayout();
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineForeColorSelected"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineForeColorSelected()
        {
            return paneWhiteFrameColor != whiteFrameColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineForeColorSelected"/> property to its default value.
        /// </summary>
        public void ResetOutlineForeColorSelected()
        {
            OutlineForeColorSelected = whiteFrameColor;
        }

        /// <summary>
        /// The foreground color of the expand/collapse outline button in normal state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineButtonForeColorNormal", "The foreground color of the expand/collapse outline button in normal state."), C1Category("Colors")]
        public Color OutlineButtonForeColorNormal
        {
            get { return paneDarkGrayColor; }
            set
            {
                if (paneDarkGrayColor != value)
                {
                    paneDarkGrayColor = value;
                    // Button colors reach drawing through the paneExtension style table keyed by
                    // StyleColor. No InvalidateLayout call is made here. Each write is a separate
                    // slot, which is why ApplySettings batches them.
                    paneExtension[StyleColor.OutlineButtonForeNormal] = new ColorF(value);
                    OnPropertyChanged("OutlineButtonForeColorNormal");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineButtonForeColorNormal"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineButtonForeColorNormal()
        {
            return paneDarkGrayColor != darkGrayColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineButtonForeColorNormal"/> property to its default value.
        /// </summary>
        public void ResetOutlineButtonForeColorNormal()
        {
            OutlineButtonForeColorNormal = darkGrayColor;
        }

        /// <summary>
        /// The background color of the expand/collapse outline button in normal state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineButtonBackColorNormal", "The background color of the expand/collapse outline button in normal state."), C1Category("Colors")]
        public Color OutlineButtonBackColorNormal
        {
            get { return paneEdgeColor; }
            set
            {
                if (paneEdgeColor != value)
                {
                    paneEdgeColor = value;
                    // Same pattern as OutlineButtonForeColorNormal, but for the
                    // StyleColor.OutlineButtonBackNormal slot.
                    paneExtension[StyleColor.OutlineButtonBackNormal] = new ColorF(value);
                    OnPropertyChanged("OutlineButtonBackColorNormal");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineButtonBackColorNormal"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineButtonBackColorNormal()
        {
            return paneEdgeColor != whiteEdgeColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineButtonBackColorNormal"/> property to its default value.
        /// </summary>
        public void ResetOutlineButtonBackColorNormal()
        {
            OutlineButtonBackColorNormal = whiteEdgeColor;
        }

        /// <summary>
        /// The border color of the expand/collapse outline button in normal state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineButtonBorderColorNormal", "The border color of the expand/collapse outline button in normal state."), C1Category("Colors")]
        public Color OutlineButtonBorderColorNormal
        {
            get { return paneFillColor; }
            set
            {
                if (paneFillColor != value)
                {
                    paneFillColor = value;
                    // Same pattern as OutlineButtonForeColorNormal, but for the
                    // StyleColor.OutlineButtonBorderNormal slot.
                    paneExtension[StyleColor.OutlineButtonBorderNormal] = new ColorF(value);
                    OnPropertyChanged("OutlineButtonBorderColorNormal");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineButtonBorderColorNormal"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineButtonBorderColorNormal()
        {
            return paneFillColor != whiteFillColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineButtonBorderColorNormal"/> property to its default value.
        /// </summary>
        public void ResetOutlineButtonBorderColorNormal()
        {
            OutlineButtonBorderColorNormal = whiteFillColor;
        }

        /// <summary>
        /// The foreground color of the expand/collapse outline button in 'hot' state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineButtonForeColorHot", "The foreground color of the expand/collapse outline button in 'hot' state."), C1Category("Colors")]
        public Color OutlineButtonForeColorHot
        {
            get { return paneGrayBorderColor; }
            set
            {
                if (paneGrayBorderColor != value)
                {
                    paneGrayBorderColor = value;
                    // The hot-state slots mirror the normal ones. Each property owns exactly one
                    // StyleColor entry.
                    paneExtension[StyleColor.OutlineButtonForeHot] = new ColorF(value);
                    OnPropertyChanged("OutlineButtonForeColorHot");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineButtonForeColorHot"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineButtonForeColorHot()
        {
            return paneGrayBorderColor != darkGrayBorder;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineButtonForeColorHot"/> property to its default value.
        /// </summary>
        public void ResetOutlineButtonForeColorHot()
        {
            OutlineButtonForeColorHot = darkGrayBorder;
        }

        /// <summary>
        /// The background color of the expand/collapse outline button in 'hot' state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineButtonBackColorHot", "The background color of the expand/collapse outline button in 'hot' state."), C1Category("Colors")]
        public Color OutlineButtonBackColorHot
        {
            get { return paneLightBlueColor; }
            set
            {
                if (paneLightBlueColor != value)
                {
                    paneLightBlueColor = value;
                    // Same pattern as OutlineButtonForeColorHot, but for the back color slot.
                    paneExtension[StyleColor.OutlineButtonBackHot] = new ColorF(value);
                    OnPropertyChanged("OutlineButtonBackColorHot");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineButtonBackColorHot"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineButtonBackColorHot()
        {
            return paneLightBlueColor != lightBlueColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineButtonBackColorHot"/> property to its default value.
        /// </summary>
        public void ResetOutlineButtonBackColorHot()
        {
            OutlineButtonBackColorHot = lightBlueColor;
        }

        /// <summary>
        /// The border color of the expand/collapse outline button in 'hot' state.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineButtonBorderColorHot", "The border color of the expand/collapse outline button in 'hot' state."), C1Category("Colors")]
        public Color OutlineButtonBorderColorHot
        {
            get { return paneIconColor; }
            set
            {
                if (paneIconColor != value)
                {
                    paneIconColor = value;
                    // Same pattern as OutlineButtonForeColorHot, but for the border color slot.
                    paneExtension[StyleColor.OutlineButtonBorderHot] = new ColorF(value);
                    OnPropertyChanged("OutlineButtonBorderColorHot");
                }
            }
        }
        /// <summary>
        /// Returns a value indicating whether the <see cref="OutlineButtonBorderColorHot"/> property value should be serialized.
        /// </summary>
        protected internal bool ShouldSerializeOutlineButtonBorderColorHot()
        {
            return paneIconColor != whiteIconColor;
        }
        /// <summary>
        /// Resets the value of the <see cref="OutlineButtonBorderColorHot"/> property to its default value.
        /// </summary>
        public void ResetOutlineButtonBorderColorHot()
        {
            // Like every reset here, this goes through the setter, so the paneExtension slot is
            // rewritten with the default too.
            OutlineButtonBorderColorHot = whiteIconColor;
        }
        #endregion ** outlines options
    }
}
