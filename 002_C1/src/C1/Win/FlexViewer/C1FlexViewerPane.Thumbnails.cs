/*
 * Holds the part of the viewer pane that deals with appearance settings for outline buttons, the
 * parameter header and page thumbnails, and the thumbnail view itself. Each color, font and size
 * property stores its value in a field, pushes it to the drawing objects or invalidates their
 * layout, and raises a property-changed notification; ShouldSerialize/Reset pairs compare against
 * and restore default fields. ThumbViewActive swaps the page renderer and the thumbnail view and
 * points both scroll bars at the matching scroller. Thumbnail previews are drawn in the
 * background: EnqueueThumbWork queues items under syncLock, OnDoWork renders the first visible
 * one, and a timer tick relayouts once previews have finished. Nested helpers cover a Busy scope,
 * a designer converter for document source components, and a per-pane table of bitmaps, colors and
 * effects.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using C1.Win.DxToolkit;
using C1.Win.FlexViewer.Localization;
using C1.Win.InputPanel;
using C1.Util.DX;
using C1.Win.Document;
using C1.Win.Document.Util;
using C1.Win.Themes.Shared;

namespace C1.Win.FlexViewer
{
	public partial class C1FlexViewerPane : DxControl, ISupportInitialize, INotifyPropertyChanged, IC1HighlightingManager, IC1ThemeControl
	{
		/// <summary>
		/// The setter mirrors the value into paneExtension under
		/// StyleColor.OutlineButtonForePressed as a ColorF, so drawing code that reads the
		/// extension table sees the change; assigning an equal color does nothing and raises no
		/// notification.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.OutlineButtonForeColorPressed", "The foreground color of the expand/collapse outline button in pressed state.")]
		public Color OutlineButtonForeColorPressed
		{
			get
			{
				return this.paneShadowColor;
			}
			set
			{
				if (this.paneShadowColor != value)
				{
					this.paneShadowColor = value;
					this.paneExtension[StyleColor.OutlineButtonForePressed] = new ColorF(value);
					this.OnPropertyChanged("OutlineButtonForeColorPressed");
				}
			}
		}

		/// <summary>
		/// The designer writes this property only when it differs from darkGrayShadow. Reset goes
		/// through the property setter, so the extension table and the notification are updated as
		/// well. The other ShouldSerialize/Reset pairs in this file follow the same scheme, each
		/// with its own default field.
		/// </summary>
		protected internal bool ShouldSerializeOutlineButtonForeColorPressed()
		{
			return this.paneShadowColor != darkGrayShadow;
		}

		public void ResetOutlineButtonForeColorPressed()
		{
			this.OutlineButtonForeColorPressed = darkGrayShadow;
		}

		/// <summary>
		/// Works like OutlineButtonForeColorPressed, with the value mirrored under
		/// StyleColor.OutlineButtonBackPressed.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.OutlineButtonBackColorPressed", "The background color of the expand/collapse outline button in pressed state.")]
		public Color OutlineButtonBackColorPressed
		{
			get
			{
				return this.paneSkyBlueColor;
			}
			set
			{
				if (this.paneSkyBlueColor != value)
				{
					this.paneSkyBlueColor = value;
					this.paneExtension[StyleColor.OutlineButtonBackPressed] = new ColorF(value);
					this.OnPropertyChanged("OutlineButtonBackColorPressed");
				}
			}
		}

		protected internal bool ShouldSerializeOutlineButtonBackColorPressed()
		{
			return this.paneSkyBlueColor != skyBlueColor;
		}

		public void ResetOutlineButtonBackColorPressed()
		{
			this.OutlineButtonBackColorPressed = skyBlueColor;
		}

		/// <summary>
		/// Works like OutlineButtonForeColorPressed, with the value mirrored under
		/// StyleColor.OutlineButtonBorderPressed.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.OutlineButtonBorderColorPressed", "The border color of the expand/collapse outline button in pressed state.")]
		public Color OutlineButtonBorderColorPressed
		{
			get
			{
				return this.paneTabColor;
			}
			set
			{
				if (this.paneTabColor != value)
				{
					this.paneTabColor = value;
					this.paneExtension[StyleColor.OutlineButtonBorderPressed] = new ColorF(value);
					this.OnPropertyChanged("OutlineButtonBorderColorPressed");
				}
			}
		}

		protected internal bool ShouldSerializeOutlineButtonBorderColorPressed()
		{
			return this.paneTabColor != whiteTabColor;
		}

		public void ResetOutlineButtonBorderColorPressed()
		{
			this.OutlineButtonBorderColorPressed = whiteTabColor;
		}

		/// <summary>
		/// Null is accepted and falls back to defaultOutlineFont through EffectiveOutlineFont. A
		/// change releases the highlight manager's layouts, because text measured with the old font
		/// no longer matches.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexViewerPane.OutlineFont", "Specifies the font used for drawing outlines.")]
		[Localizable(true)]
		[DefaultValue(null)]
		public Font OutlineFont
		{
			get
			{
				return this.outlineFont;
			}
			set
			{
				if (this.outlineFont != value)
				{
					this.outlineFont = value;
					this.highlightManager.ReleaseLayouts();
					this.OnPropertyChanged("OutlineFont");
				}
			}
		}

		/// <summary>
		/// Null selects defaultOutlineFont.
		/// </summary>
		internal Font EffectiveOutlineFont()
		{
			return this.outlineFont ?? defaultOutlineFont;
		}

		/// <summary>
		/// headerGroup can be null, for example before the parameters header has been built. The
		/// field still keeps the new color in that case.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ParamHeaderBackColor", "The background color of the Parameters panel header.")]
		public Color ParamHeaderBackColor
		{
			get
			{
				return this.panePaleBlueColor;
			}
			set
			{
				if (this.panePaleBlueColor != value)
				{
					this.panePaleBlueColor = value;
					if (this.headerGroup != null)
					{
						this.headerGroup.BackColor = value;
					}

					this.OnPropertyChanged("ParamHeaderBackColor");
				}
			}
		}

		protected internal bool ShouldSerializeParamHeaderBackColor()
		{
			return this.panePaleBlueColor != paleBlueColor;
		}

		public void ResetParamHeaderBackColor()
		{
			this.ParamHeaderBackColor = paleBlueColor;
		}

		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ParamHeaderForeColor", "The foreground color of the Parameters panel header.")]
		public Color ParamHeaderForeColor
		{
			get
			{
				return this.paneEmptyColor;
			}
			set
			{
				if (this.paneEmptyColor != value)
				{
					this.paneEmptyColor = value;
					// headerGroup is cast to InputComponent to reach its ForeColor.
					if (this.headerGroup != null)
					{
						((InputComponent)this.headerGroup).ForeColor = value;
					}

					this.OnPropertyChanged("ParamHeaderForeColor");
				}
			}
		}

		protected internal bool ShouldSerializeParamHeaderForeColor()
		{
			return this.paneEmptyColor != emptyColor;
		}

		public void ResetParamHeaderForeColor()
		{
			this.ParamHeaderForeColor = emptyColor;
		}

		/// <summary>
		/// The new color is not passed to the editors. Instead, ResetErrorColor is called on every
		/// entry in parameterEditors.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ParamErrorForeColor", "The color of the validation error message displayed for the report parameters.")]
		public Color ParamErrorForeColor
		{
			get
			{
				return this.paneOrangeRedColor;
			}
			set
			{
				if (this.paneOrangeRedColor != value)
				{
					this.paneOrangeRedColor = value;
					foreach (var c1FlexViewerParameters in this.parameterEditors)
					{
						c1FlexViewerParameters.ResetErrorColor();
					}

					this.OnPropertyChanged("ParamErrorForeColor");
				}
			}
		}

		protected internal bool ShouldSerializeParamErrorForeColor()
		{
			return this.paneOrangeRedColor != orangeRedColor;
		}

		public void ResetParamErrorForeColor()
		{
			this.ParamErrorForeColor = orangeRedColor;
		}

		/// <summary>
		/// The color is applied straight to the thumbnail view's background as a ColorF.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ThumbAreaBackColor", "The color used to fill the area behind the page thumbnails.")]
		public Color ThumbAreaBackColor
		{
			get
			{
				return this.paneHoverColor;
			}
			set
			{
				if (this.paneHoverColor != value)
				{
					this.paneHoverColor = value;
					this.thumbnailView.BackgroundColor = new ColorF(value);
					this.OnPropertyChanged("ThumbAreaBackColor");
				}
			}
		}

		protected internal bool ShouldSerializeThumbAreaBackColor()
		{
			return this.paneHoverColor != hoverWorkspaceColor;
		}

		public void ResetThumbAreaBackColor()
		{
			this.ThumbAreaBackColor = hoverWorkspaceColor;
		}

		/// <summary>
		/// The hot, selected, pressed and page-number colors are not pushed into the items. The
		/// setter only invalidates thumbScroller's layout, so the next layout pass draws with the
		/// new value.
		/// </summary>
		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ThumbBackColorHot", "The background color of a 'hot' thumbnail.")]
		public Color ThumbBackColorHot
		{
			get
			{
				return this.paneTransparentColor;
			}
			set
			{
				if (this.paneTransparentColor != value)
				{
					this.paneTransparentColor = value;
					this.OnPropertyChanged("ThumbBackColorHot");
					this.thumbScroller.InvalidateLayout();
				}
			}
		}

		protected internal bool ShouldSerializeThumbBackColorHot()
		{
			return this.paneTransparentColor != transparentWhite;
		}

		public void ResetThumbBackColorHot()
		{
			this.ThumbBackColorHot = transparentWhite;
		}

		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ThumbBackColorSelected", "The background color of a selected thumbnail.")]
		public Color ThumbBackColorSelected
		{
			get
			{
				return this.paneDimmedColor;
			}
			set
			{
				if (this.paneDimmedColor != value)
				{
					this.paneDimmedColor = value;
					this.OnPropertyChanged("ThumbBackColorSelected");
					this.thumbScroller.InvalidateLayout();
				}
			}
		}

		protected internal bool ShouldSerializeThumbBackColorSelected()
		{
			return this.paneDimmedColor != mistyRoseColor;
		}

		public void ResetThumbBackColorSelected()
		{
			this.ThumbBackColorSelected = mistyRoseColor;
		}

		[C1Description("C1FlexViewerPane.ThumbBackColorPressed", "The background color of a pressed thumbnail.")]
		[C1Category("Colors")]
		public Color ThumbBackColorPressed
		{
			get
			{
				return this.paneTomatoColor;
			}
			set
			{
				if (this.paneTomatoColor != value)
				{
					this.paneTomatoColor = value;
					this.OnPropertyChanged("ThumbBackColorPressed");
					this.thumbScroller.InvalidateLayout();
				}
			}
		}

		protected internal bool ShouldSerializeThumbBackColorPressed()
		{
			return this.paneTomatoColor != tomatoColor;
		}

		public void ResetThumbBackColorPressed()
		{
			this.ThumbBackColorPressed = tomatoColor;
		}

		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ThumbPageNumBackColor", "The color used to fill the page number background on thumbnails.")]
		public Color ThumbPageNumBackColor
		{
			get
			{
				return this.paneDarkBlueColor;
			}
			set
			{
				if (this.paneDarkBlueColor != value)
				{
					this.paneDarkBlueColor = value;
					this.OnPropertyChanged("ThumbPageNumBackColor");
					this.thumbScroller.InvalidateLayout();
				}
			}
		}

		protected internal bool ShouldSerializeThumbPageNumBackColor()
		{
			return this.paneDarkBlueColor != darkBlueColor;
		}

		public void ResetThumbPageNumBackColor()
		{
			this.ThumbPageNumBackColor = darkBlueColor;
		}

		[C1Category("Colors")]
		[C1Description("C1FlexViewerPane.ThumbPageNumForeColor", "The color used to draw the page number on thumbnails.")]
		public Color ThumbPageNumForeColor
		{
			get
			{
				return this.paneBannerColor;
			}
			set
			{
				if (this.paneBannerColor != value)
				{
					this.paneBannerColor = value;
					this.OnPropertyChanged("ThumbPageNumForeColor");
					this.thumbScroller.InvalidateLayout();
				}
			}
		}

		protected internal bool ShouldSerializeThumbPageNumForeColor()
		{
			return this.paneBannerColor != bannerTextColor;
		}

		public void ResetThumbPageNumForeColor()
		{
			this.ThumbPageNumForeColor = bannerTextColor;
		}

		/// <summary>
		/// Each ThumbnailItem's cached layout is released before the relayout, since the
		/// page-number text was measured with the old font. Null selects the default font.
		/// </summary>
		[C1Category("Appearance")]
		[Localizable(true)]
		[DefaultValue(null)]
		[C1Description("C1FlexViewerPane.ThumbPageNumFont", "Specifies the font used for drawing numbers on page thumbnails.")]
		public Font ThumbPageNumFont
		{
			get
			{
				return this.thumbPageNumFont;
			}
			set
			{
				if (this.thumbPageNumFont != value)
				{
					this.thumbPageNumFont = value;
					// Every entry in thumbScroller.Items is cast to ThumbnailItem, so the list
					// must hold only such items.
					var pageLayouts = this.thumbScroller.Items;
					for (var i = 0; i < pageLayouts.Count; i++)
					{
						((ThumbnailItem)pageLayouts[i]).ReleaseLayout();
					}

					this.thumbScroller.InvalidateLayout();
					this.OnPropertyChanged("ThumbPageNumFont");
				}
			}
		}

		/// <summary>
		/// Null selects defaultThumbPageNumFont, which is why the property's DefaultValue is null.
		/// </summary>
		internal Font EffectiveThumbPageNumFont()
		{
			return this.thumbPageNumFont ?? defaultThumbPageNumFont;
		}

		[C1Description("C1FlexViewerPane.ThumbPageAreaBackColor", "The color used to fill the area of a thumbnail where the page is drawn.")]
		[C1Category("Colors")]
		public Color ThumbPageAreaBackColor
		{
			get
			{
				return this.paneButtonTextColor;
			}
			set
			{
				if (this.paneButtonTextColor != value)
				{
					this.paneButtonTextColor = value;
					this.OnPropertyChanged("ThumbPageAreaBackColor");
					this.thumbScroller.InvalidateLayout();
				}
			}
		}

		protected internal bool ShouldSerializeThumbPageAreaBackColor()
		{
			return this.paneButtonTextColor != buttonTextColor;
		}

		public void ResetThumbPageAreaBackColor()
		{
			this.ThumbPageAreaBackColor = buttonTextColor;
		}

		/// <summary>
		/// Exposes the filler that hosts the thumbnail list to the pane's helpers.
		/// </summary>
		internal FillerItem ThumbnailView
		{
			get
			{
				return this.thumbnailView;
			}
		}

		internal ThumbnailList ThumbManager
		{
			get
			{
				return this.thumbScroller;
			}
		}

		/// <summary>
		/// The view is switched only when the pane has pages, is paginated and ShowThumbnails is
		/// set. For example, turning this off while thumbnails are showing sets ThumbViewActive to
		/// false and returns to page view; turning it on with ShowThumbnails false changes nothing
		/// visible.
		/// </summary>
		[C1Category("Thumbnails")]
		[C1Description("C1FlexViewerPane.CanShowThumbnails", "Indicates if the Thumbnails view can be activated.")]
		[DefaultValue(true)]
		public bool CanShowThumbnails
		{
			get
			{
				return this.canShowThumbnails;
			}
			set
			{
				if (this.canShowThumbnails != value)
				{
					this.canShowThumbnails = value;
					if (this.HasPages && this.Paginated && this.ShowThumbnails)
					{
						this.ThumbViewActive = value;
					}

					this.OnPropertyChanged("CanShowThumbnails");
				}
			}
		}

		/// <summary>
		/// Mirrors CanShowThumbnails: the view follows this value only while pages exist, the
		/// document is paginated and CanShowThumbnails is true.
		/// </summary>
		[C1Category("Thumbnails")]
		[DefaultValue(false)]
		[C1Description("C1FlexViewerPane.ShowThumbnails", "Indicates if the Thumbnails view should be activated whenever possible.")]
		public bool ShowThumbnails
		{
			get
			{
				return this.showThumbnails;
			}
			set
			{
				if (this.showThumbnails != value)
				{
					this.showThumbnails = value;
					if (this.HasPages && this.Paginated && this.CanShowThumbnails)
					{
						this.ThumbViewActive = value;
					}

					this.OnPropertyChanged("ShowThumbnails");
				}
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ThumbViewActive
		{
			get
			{
				return this.thumbViewActive;
			}
			// Switching views toggles which renderer participates and points both layouts at the
			// matching scroller. Turning the view off stops pending thumbnail rendering, clears
			// the selection and hands the view saved on activation back as pendingTarget.
			internal set
			{
				if (this.thumbViewActive != value)
				{
					this.thumbViewActive = value;
					if (!value)
					{
						// Pending preview renders are dropped before switching, so no background
						// work continues for a view that is no longer shown.
						this.ClearWorkQueue();
						this.thumbScroller.SelectedIndex = -1;
						this.thumbnailView.IsParticipating = false;
						this.pageRenderer.IsParticipating = true;
						this.verticalScrollBar.ScrollTarget = this.scrollController;
						this.horizontalScrollBar.ScrollTarget = this.scrollController;
						// The page position captured when thumbnails were activated becomes the
						// target that page view returns to.
						this.pendingTarget = this.savedPageView;
						this.scrollController.TryActivate();
					}
					else
					{
						// The current page position is captured before the page renderer stops
						// participating, so it can be restored on the way back.
						this.savedPageView = this.GetPageNavTarget(false);
						this.pageRenderer.IsParticipating = false;
						this.thumbnailView.IsParticipating = true;
						this.verticalScrollBar.ScrollTarget = this.thumbScroller;
						this.horizontalScrollBar.ScrollTarget = this.thumbScroller;
						// Thumbnail items are built lazily on the first activation. Setting
						// thumbScale to 0 marks the scale as not yet computed for the new content.
						if (this.thumbnailView.Content == null)
						{
							this.BuildThumbItems();
							this.thumbnailView.Content = this.thumbScroller;
							this.thumbScale = 0f;
						}

						// The selection and pending page both follow currentPageIndex, so the
						// thumbnail for the page being viewed is highlighted.
						this.thumbScroller.SelectedIndex = this.currentPageIndex;
						this.pendingPageIndex = this.currentPageIndex;
						this.thumbScroller.TryActivate();
					}

					this.OnPropertyChanged("ThumbViewActive");
				}
			}
		}

		[C1Description("C1FlexViewerPane.ThumbScrollDirection", "The direction of scrolling for the Thumbnails view.")]
		[C1Category("Thumbnails")]
		[DefaultValue(FlexViewerThumbScrollDirection.Vertical)]
		public FlexViewerThumbScrollDirection ThumbScrollDirection
		{
			get
			{
				return this.thumbScrollDirection;
			}
			set
			{
				if (this.thumbScrollDirection != value)
				{
					this.thumbScrollDirection = value;

					// Vertical scrolling stretches the view across its width and stacks thumbnails
					// downward; horizontal scrolling stretches it in height and packs thumbnails
					// side by side.
					if (value == FlexViewerThumbScrollDirection.Vertical)
					{
						this.thumbnailView.HorizontalAlignment = global::Alignment.Stretch;
						this.thumbnailView.VerticalAlignment = global::Alignment.Near;
						this.thumbScroller.Packing = global::PackMode.Vertical;
					}
					else
					{
						this.thumbnailView.HorizontalAlignment = global::Alignment.Near;
						this.thumbnailView.VerticalAlignment = global::Alignment.Stretch;
						this.thumbScroller.Packing = global::PackMode.Horizontal;
					}

					this.OnPropertyChanged("ThumbScrollDirection");
				}
			}
		}

		[C1Description("C1FlexViewerPane.ThumbPagePreviewSize", "The size of a page preview in thumbnail.")]
		[C1Category("Thumbnails")]
		public Size ThumbPagePreviewSize
		{
			get
			{
				return this.thumbPagePreviewSize;
			}
			set
			{
				if (this.thumbPagePreviewSize != value)
				{
					// Queued renders are cleared first, because they would otherwise draw previews
					// at the old size.
					this.ClearWorkQueue();
					this.thumbPagePreviewSize = value;
					var pageLayouts = this.thumbScroller.Items;
					// Each item's Document is invalidated before the new preview size is applied
					// to every item.
					ResetThumbLayouts(pageLayouts);
					var width = value.Width;
					var height = value.Height;
					for (var i = 0; i < pageLayouts.Count; i++)
					{
						((ThumbnailItem)pageLayouts[i]).SetPreviewSize(width, height);
					}

					this.OnPropertyChanged("ThumbPagePreviewSize");
				}
			}
		}

		protected internal bool ShouldSerializeThumbPagePreviewSize()
		{
			return this.thumbPagePreviewSize != defaultThumbPagePreviewSize;
		}

		public void ResetThumbPagePreviewSize()
		{
			this.ThumbPagePreviewSize = defaultThumbPagePreviewSize;
		}

		/// <summary>
		/// The padding is applied as the thumbnail view's margins, in left, top, right, bottom
		/// order.
		/// </summary>
		[C1Category("Thumbnails")]
		[C1Description("C1FlexViewerPane.ThumbAreaPadding", "The amount of padding between the thumbnails and the preview window edges.")]
		public Padding ThumbAreaPadding
		{
			get
			{
				return this.thumbAreaPadding;
			}
			set
			{
				if (this.thumbAreaPadding != value)
				{
					this.thumbAreaPadding = value;
					this.thumbnailView.Margins.SetAll(value.Left, value.Top, value.Right, value.Bottom);
					this.OnPropertyChanged("ThumbAreaPadding");
				}
			}
		}

		protected internal bool ShouldSerializeThumbAreaPadding()
		{
			return this.thumbAreaPadding != defaultThumbAreaPadding;
		}

		public void ResetThumbAreaPadding()
		{
			this.ThumbAreaPadding = defaultThumbAreaPadding;
		}

		/// <summary>
		/// The padding becomes the Insets of every existing ThumbnailItem.
		/// </summary>
		[C1Description("C1FlexViewerPane.ThumbPadding", "The amount of padding within a page thumbnail.")]
		[C1Category("Thumbnails")]
		public Padding ThumbPadding
		{
			get
			{
				return this.thumbPadding;
			}
			set
			{
				if (this.thumbPadding != value)
				{
					this.thumbPadding = value;
					var pageLayouts = this.thumbScroller.Items;
					for (var i = 0; i < pageLayouts.Count; i++)
					{
						((ThumbnailItem)pageLayouts[i]).Insets.SetAll(value.Left, value.Top, value.Right, value.Bottom);
					}

					this.OnPropertyChanged("ThumbPadding");
				}
			}
		}

		protected internal bool ShouldSerializeThumbPadding()
		{
			return this.thumbPadding != defaultThumbPadding;
		}

		public void ResetThumbPadding()
		{
			this.ThumbPadding = defaultThumbPadding;
		}

		/// <summary>
		/// The new size is passed to every existing item through SetPageNumberSize.
		/// </summary>
		[C1Category("Thumbnails")]
		[C1Description("C1FlexViewerPane.ThumbPageNumSize", "The size of the page number area within a thumbnail.")]
		public Size ThumbPageNumSize
		{
			get
			{
				return this.thumbPageNumSize;
			}
			set
			{
				if (this.thumbPageNumSize != value)
				{
					this.thumbPageNumSize = value;
					var width = value.Width;
					var height = value.Height;
					var pageLayouts = this.thumbScroller.Items;
					for (var i = 0; i < pageLayouts.Count; i++)
					{
						((ThumbnailItem)pageLayouts[i]).SetPageNumberSize(width, height);
					}

					this.OnPropertyChanged("ThumbPageNumSize");
				}
			}
		}

		protected internal bool ShouldSerializeThumbPageNumSize()
		{
			return this.thumbPageNumSize != defaultThumbPageNumSize;
		}

		public void ResetThumbPageNumSize()
		{
			this.ThumbPageNumSize = defaultThumbPageNumSize;
		}

		/// <summary>
		/// The value becomes each existing item's ItemSpacing.
		/// </summary>
		[DefaultValue(10)]
		[C1Description("C1FlexViewerPane.ThumbPageNumSpacing", "The amount of spacing between the page number and page content in thumbnails.")]
		[C1Category("Thumbnails")]
		public int ThumbPageNumSpacing
		{
			get
			{
				return this.thumbPageNumSpacing;
			}
			set
			{
				if (this.thumbPageNumSpacing != value)
				{
					this.thumbPageNumSpacing = value;
					var pageLayouts = this.thumbScroller.Items;
					for (var i = 0; i < pageLayouts.Count; i++)
					{
						((ThumbnailItem)pageLayouts[i]).ItemSpacing = value;
					}

					this.OnPropertyChanged("ThumbPageNumSpacing");
				}
			}
		}

		/// <summary>
		/// Creates the thumbnail filler in grid cell (1, 6), not participating, so page view shows
		/// first. It wires viewport and scroll-setting events to the pane and creates the
		/// ThumbnailList. The list is attached as content only on the first activation.
		/// InitializeWorkQueue must run here, because ClearWorkQueue and EnqueueThumbWork use the
		/// collections it creates.
		/// </summary>
		private void InitializeThumbPanel(GridLayoutEngine layout)
		{
			this.thumbnailView = new FillerItem();
			this.thumbnailView.BackgroundColor = new ColorF(this.ThumbAreaBackColor);
			this.thumbnailView.DrawBackground = true;
			this.thumbnailView.IsParticipating = false;
			this.thumbnailView.PagesChanged = false;
			this.thumbnailView.ViewportChanged += new EventHandler(this.OnViewportChanged);
			this.thumbnailView.ScrollSettingsChanged += new EventHandler(this.SyncScrollSettings);
			this.thumbnailView.Margins.SetAll(this.thumbAreaPadding.Left, this.thumbAreaPadding.Top, this.thumbAreaPadding.Right, this.thumbAreaPadding.Bottom);
			layout.SetCell(this.thumbnailView, 1, 6);
			this.thumbScroller = new ThumbnailList(this);
			if (this.thumbScrollDirection == FlexViewerThumbScrollDirection.Vertical)
			{
				this.thumbnailView.VerticalAlignment = global::Alignment.Near;
				this.thumbScroller.Packing = global::PackMode.Vertical;
			}
			else
			{
				this.thumbnailView.HorizontalAlignment = global::Alignment.Near;
				this.thumbScroller.Packing = global::PackMode.Horizontal;
			}

			InitializeWorkQueue();
		}

		/// <summary>
		/// Rebuilds the thumbnails with one ThumbnailItem per entry in outlineItems. The work queue
		/// is cleared first so the worker holds no reference to items that
		/// ClearAndMaybeDispose(true) is about to remove.
		/// </summary>
		private void BuildThumbItems()
		{
			ClearWorkQueue();
			var pageLayouts = this.thumbScroller.Items;
			pageLayouts.ClearAndMaybeDispose(true);
			for (int count = this.outlineItems.Count, i = 0; i < count; i++)
			{
				pageLayouts.Add(new ThumbnailItem(this, this.outlineItems[i]));
			}
		}

		/// <summary>
		/// Out-of-range indexes are clamped rather than rejected: with 5 items, index 7 becomes 4
		/// and index -2 becomes 0. An empty list leaves the view unchanged. Scrolling uses
		/// linkOverpan's width and height and the current thumbScale.
		/// </summary>
		private void ScrollThumbToIndex(int index)
		{
			int count = this.thumbScroller.Items.Count;
			if (count > 0)
			{
				if (index >= count)
				{
					index = count - 1;
				}

				if (index < 0)
				{
					index = 0;
				}

				LayoutItem item = this.thumbScroller.Items[index];
				this.thumbnailView.ScrollIntoView(item, this.linkOverpan.Width, this.linkOverpan.Height, this.thumbScale, -1f);
			}
		}

		/// <summary>
		/// thumbGraphics exists only from the first OnDoWork call until OnRunWorkerCompleted
		/// disposes it. Outside that span this property returns null.
		/// </summary>
		internal C1DXGraphics Graphics
		{
			get
			{
				return this.thumbGraphics;
			}
		}

		/// <summary>
		/// renderedPageIndexes holds the page indexes that are queued or being rendered, and is
		/// used to reject duplicates.
		/// </summary>
		private void InitializeWorkQueue()
		{
			this.renderQueue = new Queue<ThumbnailItem>();
			this.renderedPageIndexes = new HashSet<int>();
			this.workTimer.Tick += new EventHandler(this.OnWorkTimerTick);
		}

		/// <summary>
		/// Coalesces repaints: the worker sets thumbnailRendered after each preview, and a tick
		/// clears the flag and invalidates the layout once. Several previews finished between ticks
		/// therefore cause a single relayout.
		/// </summary>
		private void OnWorkTimerTick(object? sender, EventArgs e)
		{
			if (!this.thumbnailRendered)
			{
				return;
			}

			this.thumbnailRendered = false;
			this.thumbScroller.InvalidateLayout();
		}

		/// <summary>
		/// Both collections are cleared under the same lock so they stay consistent with each
		/// other. Background work is cancelled after the lock is released. Resetting the flag stops
		/// a pending tick from relaying out stale results.
		/// </summary>
		internal void ClearWorkQueue()
		{
			lock (syncLock)
			{
				this.renderQueue.Clear();
				this.renderedPageIndexes.Clear();
			}

			base.CancelWork();
			this.thumbnailRendered = false;
		}

		/// <summary>
		/// Invalidates the Document of every item. The cast requires that the collection holds only
		/// ThumbnailItem instances.
		/// </summary>
		internal static void ResetThumbLayouts(OwnedItemCollection pall)
		{
			for (int i = pall.Count, j = 0; j < i; j++)
			{
				((ThumbnailItem)pall[j]).Document.Invalidate();
			}
		}

		/// <summary>
		/// A page already queued or in progress is skipped; for example, asking twice for page 3
		/// before it renders leaves one entry. The count is read inside the lock. StartWork is
		/// called whenever the queue is non-empty afterwards, even if this call added nothing.
		/// </summary>
		internal void EnqueueThumbWork(ThumbnailItem pageLayout)
		{
			int thumbViewCurrentRenderingQueueCount = 0;
			lock (syncLock)
			{
				int pageIndex = pageLayout.Document.PageIndex;
				if (!this.renderedPageIndexes.Contains(pageIndex))
				{
					this.renderQueue.Enqueue(pageLayout);
					this.renderedPageIndexes.Add(pageIndex);
				}

				thumbViewCurrentRenderingQueueCount = this.renderQueue.Count;
			}

			if (thumbViewCurrentRenderingQueueCount > 0)
			{
				base.StartWork();
			}
		}

		/// <summary>
		/// Makes one pass over the queue to find the first item whose preview bounds overlap the
		/// viewport, from 0 to the scaled width and height. Items that are not visible go to the
		/// back. Example: with [A, B, C] and only B visible, the pass leaves [C, A] and renders B.
		/// If none is visible, the full rotation restores [A, B, C] and A is taken. An empty queue
		/// yields null and returns false.
		/// </summary>
		protected override bool OnDoWork()
		{
			ThumbnailItem thumbnailPageLayout = null;
			Monitor.Enter(syncLock);
			try
			{
				float viewportWidth = this.thumbnailView.ScaledWidth;
				float viewportHeight = this.thumbnailView.ScaledHeight;
				int num = this.renderQueue.Count - 1;
				for (int i = 0; i <= num; i++)
				{
					thumbnailPageLayout = this.renderQueue.Dequeue();
					if (this.thumbnailView.TryGetBounds(thumbnailPageLayout.Preview, false, out RectF rectF) && rectF.Bottom > 0f && rectF.Y < viewportHeight && rectF.Right > 0f && rectF.X < viewportWidth)
					{
						break;
					}

					this.renderQueue.Enqueue(thumbnailPageLayout);
					if (i == num)
					{
						thumbnailPageLayout = this.renderQueue.Dequeue();
					}
				}
			}
			finally
			{
				Monitor.Exit(syncLock);
			}

			if (thumbnailPageLayout == null)
			{
				return false;
			}

			// The graphics object is created lazily from the host's Direct2D, imaging, device and
			// DirectWrite factories, with no device context.
			if (this.thumbGraphics == null)
			{
				DirectRenderHost host = this;
				this.thumbGraphics = new C1DXGraphics((C1.Util.DX.Direct2D.DeviceContext)null, host.D2DFactory, host.ImagingFactory, host.GraphicsDevice, host.DWriteFactory);
			}

			// Rendering happens outside the lock, so EnqueueThumbWork is not blocked while a
			// preview draws.
			thumbnailPageLayout.Preview.RenderPreview();

			Monitor.Enter(syncLock);
			try
			{
				// Removing the index lets the page be queued again later. Until then, requests for
				// the same page are ignored.
				this.renderedPageIndexes.Remove(thumbnailPageLayout.Document.PageIndex);
			}
			finally
			{
				Monitor.Exit(syncLock);
			}

			// Signals OnWorkTimerTick that a relayout is due.
			this.thumbnailRendered = true;
			return true;
		}

		/// <summary>
		/// Releases the graphics created in OnDoWork; the next run of work recreates it.
		/// </summary>
		protected override void OnRunWorkerCompleted()
		{
			if (this.thumbGraphics != null)
			{
				this.thumbGraphics.Dispose();
				this.thumbGraphics = null;
			}
		}

		/// <summary>
		/// Sets the pane's Busy flag for the lifetime of the object and clears it in Dispose, so it
		/// suits a using block.
		/// </summary>
		public class BusySection : IDisposable
		{
			public BusySection(C1FlexViewerPane pane)
			{
				pane.Busy = true;
				owner = pane;
			}

			public void Dispose()
			{
				owner.Busy = false;
			}

			C1FlexViewerPane owner;
		}

		/// <summary>
		/// Designer converter that lets a property pick a C1DocumentSource component from the
		/// design container. Components are shown by site name, and null is shown as
		/// DesignStrings.None.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class DocumentTypeConverter : TypeConverter
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool IsValid(ITypeDescriptorContext? context, object? o)
			{
				return o is C1DocumentSource;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool CanConvertFrom(ITypeDescriptorContext? context, Type type)
			{
				if (type == typeof(string))
				{
					return true;
				}

				return base.CanConvertFrom(context, type);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool CanConvertTo(ITypeDescriptorContext? context, Type? type)
			{
				if (type == typeof(string))
				{
					return true;
				}

				return base.CanConvertTo(context, type);
			}

			/// <summary>
			/// A string equal to DesignStrings.None maps to null. Any other string is matched
			/// against component site names, and the first match wins. No match also yields null.
			/// Non-string input goes to the base converter.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? o)
			{
				if (o.GetType() != typeof(string))
				{
					return base.ConvertFrom(context, culture, o);
				}

				var name = (string)o;
				if (name == DesignStrings.None)
				{
					return null;
				}

				foreach (IComponent c in context.Container.Components)
				{
					if (c.Site != null && c.Site.Name == name)
					{
						return c;
					}
				}

				return null;
			}

			/// <summary>
			/// Null, or any object that is not a Component, is shown as DesignStrings.None. A
			/// component without a site is shown as DesignStrings.Unknown.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? o, Type type)
			{
				if (type != typeof(string))
				{
					return base.ConvertTo(context, culture, o, type);
				}

				if (o == null)
				{
					return C1.Win.FlexViewer.Localization.DesignStrings.None;
				}

				var c = o as Component;
				if (c == null)
				{
					return C1.Win.FlexViewer.Localization.DesignStrings.None;
				}

				if (c.Site != null)
				{
					return c.Site.Name;
				}

				return C1.Win.FlexViewer.Localization.DesignStrings.Unknown;
			}

			/// <summary>
			/// Null is always offered first. Without a context or a container it is the only
			/// choice; otherwise every component that passes IsValid follows.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
			{
				var values = new ArrayList();
				values.Add(null);
				if (context == null)
				{
					return new StandardValuesCollection(values);
				}

				var host = context.Container;
				if (host == null)
				{
					return new StandardValuesCollection(values);
				}

				foreach (var c in host.Components)
				{
					if (IsValid(context, c))
					{
						values.Add(c);
					}
				}

				return new StandardValuesCollection(values);
			}

			/// <summary>
			/// Marks the list as exclusive, so the designer offers only these values rather than
			/// free text.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
			{
				return true;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
			{
				return true;
			}
		}

		internal partial class PaneExtension : ExtensionInstance
		{
			/// <summary>
			/// Each store is sized by the number of names in its enum, counted once in the static
			/// constructor.
			/// </summary>
			public PaneExtension()
			{
				this.ResourceTable = new ExtensionInstance.BitmapStore(this, bitmapCount);
				this.ColorRules = new ExtensionInstance.ColorStore(this, colorCount);
				this.EffectFactories = new ExtensionInstance.EffectStore(this, effectCount);
			}

			/// <summary>
			/// Each indexer casts the enum value to an int slot. This lines up only while the enum
			/// values run from zero without gaps, matching the counts used to size the stores.
			/// </summary>
			public C1.Util.DX.Direct2D.Bitmap this[StyleBitmap styleBitmap]
			{
				get
				{
					return this.ResourceTable[(int)styleBitmap];
				}
			}

			public ColorF this[StyleColor styleColor]
			{
				get
				{
					return this.ColorRules[(int)styleColor];
				}
				set
				{
					this.ColorRules[(int)styleColor] = value;
				}
			}

			public EffectImage this[StyleEffect styleEffect]
			{
				get
				{
					return this.EffectFactories[(int)styleEffect];
				}
			}

			/// <summary>
			/// These overrides hand the three stores to the ExtensionInstance base.
			/// </summary>
			internal override ExtensionInstance.BitmapStore GetBitmapStore()
			{
				return this.ResourceTable;
			}

			internal override ExtensionInstance.ColorStore GetColorStore()
			{
				return this.ColorRules;
			}

			internal override ExtensionInstance.EffectStore GetEffectStore()
			{
				return this.EffectFactories;
			}

			static PaneExtension()
			{
				bitmapCount = Enum.GetNames(typeof(StyleBitmap)).Length;
				colorCount = Enum.GetNames(typeof(StyleColor)).Length;
				effectCount = Enum.GetNames(typeof(StyleEffect)).Length;
			}

			private static int bitmapCount;
			private static int colorCount;
			private static int effectCount;
			private ExtensionInstance.BitmapStore ResourceTable;
			private ExtensionInstance.ColorStore ColorRules;
			private ExtensionInstance.EffectStore EffectFactories;
		}
	}
}
