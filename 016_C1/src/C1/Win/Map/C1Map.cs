using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using C1.Win.Map.Localization;
using C1.FlexMap;
using C1.Util.Licensing;

namespace C1.Win.Map
{
  /// <summary>
  /// Represents a map with tiles and vectors.
  /// </summary>
  [ToolboxItem(true)]
  [ToolboxBitmap(typeof(C1Map), "C1Map.png")]
  [Description("Represents a map with tiles and vectors.")]
  [Designer("C1.Win.Map.Design.C1MapDesigner")]
  public partial class C1Map : Control, INotify, ISupportInitialize,
    C1.Win.Themes.Shared.IC1ThemeControl
  {
        /// <summary>
        /// Specifies a minimum zoom value.
        /// </summary>
        public const double MinZoomValue = 0.0;
        /// <summary>
        /// Specifies a maximum zoom value.
        /// </summary>
        public const double MaxZoomValue = 20.0;

        #region Private fields

        private const bool DefaultAllowZooming = true;           //default of AllowZooming
        private const bool DefaultAllowTranslating = true;       //default of AllowTranslating
        private const bool DefaultUseAntiAliasedGraphics = true; //default of UseAntiAliasedGraphics
        private bool allowZooming;
        private bool allowTranslating;
        private bool useAntiAliasedGraphics;
        private ICoordinateSystem coordinateSystem;
        private readonly MapViewport viewport;
        private readonly MapDistanceScale distanceScale;
        private readonly MapPanTool panTool;
        private readonly MapZoomTool zoomTool;
        private readonly TileLayer tileLayer;
        private readonly MapLayersCollection layers;
        private readonly MapLegendsCollection legends;

        private bool isUpdating;
        private bool hasRendered;
        private MapController controller;
        private MapRenderer renderer;
        private IContainer components;

    #endregion

        #region Constructor and destructor

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ShowAboutBox()
    {
      ProviderInfo.ShowAboutBox(this);
    }

    /// <summary>
    /// Create new instance of C1Map control.
    /// </summary>
    public C1Map()
    {
            allowZooming = DefaultAllowZooming;
            allowTranslating = DefaultAllowTranslating;
            useAntiAliasedGraphics = DefaultUseAntiAliasedGraphics;
            coordinateSystem = new GeographicCoordinateSystem();
            tileLayer = new TileLayer();
            legends = new MapLegendsCollection();

            // Runs before the styles and the first paint are set up.
            ProviderInfo.RequestLicense(typeof(C1Map), this);

      // Double buffering and painting everything in WM_PAINT avoid flicker while tiles are redrawn
      // during panning. ResizeRedraw repaints the whole map when the control changes size.
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.Selectable, true);
      UpdateStyles();

      InitializeComponent();

      layers                 = new MapLayersCollection(this);
      tileLayer.ParentMap        = this;
      viewport                  = new MapViewport(this);
      distanceScale                 = new MapDistanceScale(this);
      panTool                   = new MapPanTool(this);
      zoomTool                  = new MapZoomTool(this);
      // Cloned so that recording theme values on this map never changes the shared Default.
      StyleTemplate                   = (StyleTemplateSettings)StyleTemplateSettings.Default.Clone();

      legends.SetOwner(this);
      layers.SetOwner(this);
      viewport.SetOwner(this);
      distanceScale.SetOwner(this);
      panTool.SetOwner(this);
      zoomTool.SetOwner(this);
      tileLayer.SetOwner(this);
      // Handlers are attached last, after every part they may touch has been created.
      tileLayer.SourceChanged += OnTileLayerChanged;
      panTool.Pan += OnPanToolPan;
      zoomTool.Zoom += OnZoomToolZoom;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Gets the default size of the control.
    /// </summary>
    protected override Size DefaultSize => new(300, 300);
        #endregion

        #region Public properties

        /// <summary>
        /// Indicates whether it is possible to zoom in a map by user action by using mouse wheel or zoom tool.
        /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.AllowZooming", "Gets or sets whether allow change the zoom by user action.")]
    [DefaultValue(true)]
    public Boolean AllowZooming
    {
      get
      {
        return allowZooming;
      }
      set
      {
        if (allowZooming == value)
          return;
        allowZooming = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Indicates whether it is possible to move a map by user action by using mouse dragging or arrow keys.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.AllowTranslating", "Gets or sets whether allow translate the map by user action.")]
    [DefaultValue(true)]
    public Boolean AllowTranslating
    {
      get
      {
        return allowTranslating;
      }
      set
      {
        if (allowTranslating == value)
          return;
        allowTranslating = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Indicates whether to use anti-aliasing while rendering map graphics.
    /// </summary>
    [DefaultValue(true)]
    [Localization.C1Category("Appearance")]
    [Localization.C1Description("C1Map.UseAntiAliasedGraphics", "Indicates whether to use anti-aliasing while rendering map graphics.")]
    public Boolean UseAntiAliasedGraphics
    {
      get
      {
        return useAntiAliasedGraphics;
      }
      set
      {
        if (useAntiAliasedGraphics == value)
                    return;
                useAntiAliasedGraphics = value;
                Invalidate();
            }
        }

    /// <summary>
    /// Gets or sets the coordinate system used by this <see cref="C1Map"/>.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.CoordinateSystem", "Gets or sets the coordinate system used by this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [TypeConverter(typeof(Design.CoordinateSystemConverter))]
    [Browsable(false)]
    public ICoordinateSystem CoordinateSystem
    {
                get
                {
                    return coordinateSystem;
                }
                set
        {
          // A null coordinate system is rejected because projection in CalculateAutoZoomCenter
          // uses it without a check.
          if (value == null)
            throw new ArgumentNullException();
                    coordinateSystem = value;
                    NotifyChanged();
        }
      }

    private bool ShouldSerializeCoordinateSystem()
    {
      var gcs = coordinateSystem as GeographicCoordinateSystem;

      return (gcs == null) || !gcs.IsDefault;
    }

    private void ResetCoordinateSystem()
    {
                CoordinateSystem = new GeographicCoordinateSystem();
    }
    /// <summary>
    /// Gets the <see cref="MapViewport"/> that defines the map viewport and
    /// that contains all map layers and information legends.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.Viewport", "Gets the the viewport settings for this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MapViewport Viewport => viewport;
        private bool ShouldSerializeViewport()
    {
      return viewport.ShouldSerialize();
    }

    private void ResetViewport()
    {
      viewport.Reset();
      NotifyChanged();
    }

    /// <summary>
    /// Gets the <see cref="TileLayer"/> that defines the base tile layer.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.TileLayer", "Gets the tile layer settings for this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TileLayer TileLayer => tileLayer;
        private bool ShouldSerializeTileLayer()
    {
      return tileLayer.ShouldSerialize();
    }

    private void ResetTileLayer()
    {
      tileLayer.Reset();
      NotifyChanged();
    }

    /// <summary>
    /// Gets the <see cref="MapLayersCollection"/> with map layers.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.Layers", "Gets the collection of map layers displayed in this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor("C1.Win.Map.Design.MapLayersCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MapLayersCollection Layers => layers;
    private bool ShouldSerializeLayers()
    {
      return (layers != null) && (layers.Count > 0);
    }

    private void ResetLayers()
    {
      layers.Clear();
      NotifyChanged();
    }

    /// <summary>
    /// Gets the <see cref="MapLegendsCollection"/> with map legends.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.Legends", "Gets the collection of legends displayed in this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor("C1.Win.Map.Design.MapLegendsCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MapLegendsCollection Legends => legends;
    private bool ShouldSerializeLegends()
    {
      return (legends != null) && (legends.Count > 0);
    }

    private void ResetLegends()
    {
      legends.Clear();
      NotifyChanged();
    }

    /// <summary>
    /// Gets the <see cref="MapDistanceScale"/> that defines the distance scale.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.DistanceScale", "Gets the distance scale settings for this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MapDistanceScale DistanceScale => distanceScale;

    private bool ShouldSerializeDistanceScale()
    {
      return distanceScale.ShouldSerialize();
    }

    private void ResetDistanceScale()
    {
      distanceScale.Reset();
      NotifyChanged();
    }

    /// <summary>
    /// Gets the <see cref="MapPanTool"/> that defines the pan tool.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.PanTool", "Gets the pan tool settings for this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MapPanTool PanTool => panTool;

    private bool ShouldSerializePanTool()
    {
      return panTool.ShouldSerialize();
    }

    private void ResetPanTool()
    {
      panTool.Reset();
      NotifyChanged();
    }

    /// <summary>
    /// Gets the <see cref="MapZoomTool"/> that defines the zoom tool.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.ZoomTool", "Gets the zoom tool settings for this C1Map.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MapZoomTool ZoomTool => zoomTool;

    private bool ShouldSerializeZoomTool()
    {
      return zoomTool.ShouldSerialize();
    }

    private void ResetZoomTool()
    {
      zoomTool.Reset();
      NotifyChanged();
    }

    /// <summary>
    /// Indicates whether the map is scrolled to west or east endlessly.
    /// </summary>
    [Localization.C1Category("Map")]
    [Localization.C1Description("C1Map.HorizontalLoop", "Defines whether the map will be scrolled to west or east endlessly.")]
    [DefaultValue(false)]
    public Boolean HorizontalLoop { get; set; }

        #endregion

        #region Internal methods

        /// <summary>
        /// Gets or sets the web proxy.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
    public WebProxy Proxy { get; set; }
    
        /// <summary>
        /// Occurs after tile loaded.
        /// </summary>
        public event EventHandler TileLoaded;

    internal void RaiseTileLoaded()
    {
      if (TileLoaded != null)
                TileLoaded(this, EventArgs.Empty);
        }

    /// <summary>
    /// Occurs when the zoom value is changed
    /// </summary>
    public event EventHandler<EventArgs> ZoomChanged;

    internal void RaiseZoomChanged()
    {
      if (ZoomChanged != null)
                ZoomChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the center value is changed.
        /// </summary>
        public event EventHandler<EventArgs> CenterChanged;

    internal void RaiseCenterChanged()
    {
      if (CenterChanged != null)
                CenterChanged(this, EventArgs.Empty);
        }/// <summary>
    /// Resets colors for C1Map to the default.
    /// </summary>
    public void ResetToDefaultStyle()
    {
      BeginUpdate();

            viewport.Padding = new Padding(3);

            panTool.Reset();
            var panStyle = panTool.PanStyle;
            panStyle.BackColor = Color.FromArgb(243, 243, 243);
            panStyle.BackColor2 = Color.FromArgb(204, 204, 204);
            panStyle.GradientStyle = GradientStyle.Vertical;
            panStyle.Stroke.Color = Color.FromArgb(168, 168, 168);
            panStyle.Stroke.Width = 1;
            var markerStyle = panTool.MarkerStyle;
            markerStyle.BackColor = Color.FromArgb(131, 176, 202);
            markerStyle.BackColor2 = Color.FromArgb(185, 224, 245);
            markerStyle.GradientStyle = GradientStyle.Vertical;

            zoomTool.Reset();
            zoomTool.Margin = new Padding(20, 70, 0, 0);
            var buttonStyle = zoomTool.ButtonStyle;
            buttonStyle.BackColor = Color.FromArgb(243, 243, 243);
            buttonStyle.BackColor2 = Color.FromArgb(204, 204, 204);
            buttonStyle.GradientStyle = GradientStyle.Vertical;
            buttonStyle.Border.Color = Color.FromArgb(168, 168, 168);
            buttonStyle.Border.Width = 1;
            buttonStyle.Border.RoundRadius.All = 3;
            var trackStyle = zoomTool.TrackStyle;
            trackStyle.BackColor = Color.FromArgb(203, 203, 203);
            trackStyle.Border.Color = Color.FromArgb(168, 168, 168);
            trackStyle.Border.Width = 1;
            trackStyle.Border.RoundRadius.All = 3;
            var thumbStyle = zoomTool.ThumbStyle;
            thumbStyle.BackColor = Color.FromArgb(243, 243, 243);
            thumbStyle.BackColor2 = Color.FromArgb(131, 176, 202);
            thumbStyle.GradientStyle = GradientStyle.Vertical;
            thumbStyle.Border.Color = Color.FromArgb(138, 176, 198);
            thumbStyle.Border.Width = 1;
            thumbStyle.Border.RoundRadius.All = 3;

            distanceScale.Reset();
            distanceScale.Alignment = ContentAlignment.BottomLeft;
            var scaleStyle = distanceScale.BarStyle;
            scaleStyle.BackColor = Color.Black;

            // Without this capture, StyleTemplate would still hold the previous theme's values.
            // Every reset property would then look user-changed and stop following themes.
            this.StyleTemplate.CaptureFrom(this);

      // The map repaints once here, not once for each property set above.
      EndUpdate();
    }

    /// <summary>
    /// Returns the <see cref="T:Metafile"/> object that is the vector-based representation of the Map.
    /// </summary>
    public Metafile GetMetafile(Boolean loadTileAsync)
    {
      // The metafile needs a reference device context. A 1x1 bitmap's Graphics supplies one, and
      // the bounds are given in pixels, so the metafile matches the control's size.
      Metafile image = null;

      Rectangle bounds = new Rectangle(Point.Empty, Size);
      using(Bitmap bmp = new Bitmap(1, 1))
      {
        using(Graphics targetGraphics = Graphics.FromImage(bmp))
        {
          IntPtr desktopDC = targetGraphics.GetHdc();

          try
          {
            image = new Metafile(desktopDC, bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
          }
          finally
          {
            // The HDC is released before the Graphics is disposed; Graphics cannot be used while
            // its HDC is held.
            targetGraphics.ReleaseHdc(desktopDC);
          }
        }
      }

      // Drawing into the metafile records EMF+ with an EMF fallback (EmfPlusDual), so readers
      // without EMF+ support can still show it.
      using(Graphics graphics = Graphics.FromImage(image))
      {
        RenderTo(graphics, loadTileAsync, bounds, true);
      }

      return image;
    }

    /// <summary>
    /// Returns the <see cref="T:Image"/> object that is the bitmap-based representation of the Map.
    /// </summary>
    public Image GetBitmap(Boolean loadTileAsync)
    {
      Rectangle bounds = new Rectangle(Point.Empty, Size);
      // The bitmap matches the control's size, so an empty map (zero width or height) gives an
      // invalid size.
      Bitmap image = new Bitmap(base.Width, base.Height);

      using(Graphics graphics = Graphics.FromImage(image))
      {
        RenderTo(graphics, loadTileAsync, bounds, false);
      }

      return image;
    }

    /// <summary>
    /// Paints the back colour first unless it is transparent, so a transparent map leaves the image
    /// background as it is.
    /// </summary>
    private void RenderTo(Graphics graphics, Boolean loadTileAsync, Rectangle bounds, Boolean emf)
    {
      if(!Interop.C1Colors.IsTransparent(BackColor))
      {
        using(SolidBrush brush = new SolidBrush(BackColor))
        {
          graphics.FillRectangle(brush, bounds);
        }
      }

      // The asynchronous path reuses the control's own renderer and cached tiles. The other path
      // builds a fresh renderer and controller used only for this one image.
      if(loadTileAsync)
      {
                PaintMap(graphics, bounds, emf);
                return;
            }

      if(useAntiAliasedGraphics)
        graphics.SmoothingMode = SmoothingMode.AntiAlias;

            var imageRenderer = new MapRenderer(this);
            var imageController = new MapController(new MapDrawContext(this, graphics) { IsMetafile = emf });
            // Export follows the control's right-to-left setting, as the normal paint does.
            imageController.IsRightToLeft = RightToLeft == RightToLeft.Yes;
            imageRenderer.Paint(imageController, bounds);
        }
    #endregion
    #region Public methods
    /// <summary>
    /// Suspends normal layout logic until EndUpdate() method is called.
    /// </summary>
    public void BeginUpdate()
    {
      isUpdating = true;
        }

      /// <summary>
      /// Resumes normal layout logic and forces full refresh.
      /// </summary>
      public void EndUpdate()
    {
            EndUpdate(true);
        }

    /// <summary>
    /// Resumes normal layout logic and (optionally) forces full refresh.
    /// </summary>
    /// <param name="repaint">Indicates whether to refresh control.</param>
    public void EndUpdate(Boolean repaint)
    {
                // Invalidates the layout so that changes skipped while updating are shown.
                isUpdating = false;
                InvalidateLayout();
                if (repaint)
                    Invalidate();
        }

        /// <summary>
        /// Performs a hit test and returns information about the element over the specified point.
        /// </summary>
        /// <param name="point">The point to test for.</param>
        /// <returns>The <see cref="HitTestInfo"/> object containing information about the elements of the map located at the specified position.</returns>
    public HitTestInfo HitTest(Point point)
    {
      // Before the first paint there is no layout, so hit testing returns null instead of failing.
      if(renderer == null || controller == null)
        return null;

      // Tool elements are tested before vector items, so a tool drawn over a vector wins.
      var panHitInfo = controller.HitTool(point);
      if(panHitInfo != null)
        return new HitTestInfo(panHitInfo.Tool, point);

      var hitInfo = renderer.FlexMap.HitTest(controller.Context, point);
      if(hitInfo != null)
      {
        // Only hits whose vector is a VectorItem are reported; any other hit returns null.
        var layer = hitInfo.Layer.Tag as MapLayer;
        var item = hitInfo.Vector.Tag as VectorItem;
        if(item != null)
          return new HitTestInfo(layer, item, point);
      }

      return null;
    }

    /// <summary>
    /// Returns center and zoom that would best match specified items.
    /// If items is null, all items are used.
    /// </summary>
    /// <param name="zoom">The zoom value.</param>
    /// <param name="center">The center value saved in the Point structure.</param>
    /// <param name="items">The <see cref="VectorItem"/> collection.</param>
    /// <returns>True if items are in specified collection; otherwise, false.</returns>
    public bool CalculateAutoZoomCenter(out double zoom, out Interop.Point center, IEnumerable<VectorItem> items = null)
    {
      // Builds a renderer if needed, so this works before the first paint.
      if (renderer == null)
        renderer = new MapRenderer(this);
      C1FlexMap map = renderer.FlexMap;

      Interop.Rect bounds = Interop.Rect.Empty;
      var first = true;
      // The first rectangle replaces the empty bounds instead of being joined with them.
      Action<Interop.Rect> updateBounds = (rect) =>
      {
        if (first)
        {
          first = false;
          bounds = rect;
          return;
        }

        bounds = Interop.Rect.Union(bounds, rect);
      };

      // With no items given, only visible, tracked vector layers take part. Hidden or untracked
      // items are skipped in both cases.
      if (items == null)
        items = Layers.OfType<VectorLayer>().Where(l => l.Visible && l.Track).SelectMany(i => i.Items);

      foreach (var item in items)
      {
        if (!item.Visible || !item.Track)
          continue;
        var itemGeometry = item.Geometry;
        if (itemGeometry == null || itemGeometry.IsEmpty)
          continue;
        updateBounds(itemGeometry.Bounds);
      }

      // No item had a non-empty geometry, so the current view is returned unchanged and the result
      // is false.
      if (bounds.IsEmpty)
      {
        center = viewport.Center;
        zoom = viewport.Zoom;
        return false;
      }

      Interop.Point startPt = coordinateSystem.Project(bounds.TopLeft);
      Interop.Point endPt = coordinateSystem.Project(bounds.BottomRight);

      Size viewportSize = viewport.ZoomSize;
      Interop.Point viewportOrigin = new Interop.Point(0, 0);
      // Viewport extent expressed in units of ZoomSize, the scale the logarithm below turns into a
      // zoom level.
      Interop.Point viewportExtent = new Interop.Point((double)map.ViewportBounds.Width / viewportSize.Width, (double)map.ViewportBounds.Height / viewportSize.Height);

      var ratioX = Math.Abs(viewportExtent.X - viewportOrigin.X) / Math.Abs(endPt.X - startPt.X);
      var ratioY = Math.Abs(viewportExtent.Y - viewportOrigin.Y) / Math.Abs(endPt.Y - startPt.Y);
      // The smaller ratio keeps both axes inside the view. For example, ratios of 8 and 4 give 4,
      // and log2 of 4 gives zoom 2.
      zoom = Math.Min(ratioX, ratioY);
      // The result is clamped to the viewport's MinZoom..MaxZoom. A single point has zero extent,
      // so the ratio is infinite and the zoom is capped at MaxZoom.
      zoom = Math.Max(viewport.MinZoom, Math.Log(zoom, 2));
      zoom = Math.Min(zoom, viewport.MaxZoom);

      // The centre is the midpoint in projected space, converted back, so it lies in the middle of
      // the view rather than at the geographic midpoint.
      var pos = new Interop.Point((startPt.X + endPt.X) / 2, (startPt.Y + endPt.Y) / 2);
      center = coordinateSystem.Unproject(pos);

      return true;
    }

    /// <summary>
    /// Zooms to the map position that would display all the vector items.
    /// </summary>
    public bool ZoomToItems(IEnumerable<VectorItem> items = null)
    {
      if (CalculateAutoZoomCenter(out double zoom, out Interop.Point center, items))
      {
        SetZoomCenter(zoom, center);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Translate the map (move the map center).
    /// </summary>
    /// <param name="dx">Horizontal translation.</param>
    /// <param name="dy">Vertical translation.</param>
    public void Translate(float dx, float dy)
    {
      // Before any paint, calls throw. After a paint, a change discards the renderer until the
      // next paint, and calls made in that gap are ignored.
      if (renderer == null)
      {
        if (hasRendered)
          return;

        throw new InvalidOperationException(Strings.ValidAfterRender);
      }

      renderer.FlexMap.Translate(dx, dy);
      // Repaints only when the viewport reports a change to zoom or centre.
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
    }

    /// <summary>
    /// Translate the map logical position to the center of control.
    /// </summary>
    /// <param name="position">Screen position in logical coordinates (pixels) that should be moved to the center.</param>
    public void CenterTo(Point position)
    {
      if (renderer == null)
      {
        if (hasRendered)
          return;

        throw new InvalidOperationException(Strings.ValidAfterRender);
      }

      Interop.Point gLongLat = renderer.FlexMap.ScreenToGeographic(position);
      renderer.FlexMap.Center = gLongLat;
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
    }

    /// <summary>
    /// Zooms (increase or decrease the zoom value) a map at a specified position.
    /// </summary>
    /// <param name="zoomDelta">Zoom delta.</param>
    /// <param name="position">Screen position in logical coordinates (pixels) which remains the same.</param>
    public void ZoomAt(double zoomDelta, Point position)
    {
      if (renderer == null)
      {
        if (hasRendered)
          return;

        throw new InvalidOperationException(Strings.ValidAfterRender);
      }

      renderer.FlexMap.ZoomDelta(zoomDelta, position);
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
    }

    /// <summary>
    /// Sets the map zoom and center.
    /// </summary>
    /// <param name="zoom">The zoom value.</param>
    /// <param name="center">The center value saved in the Point structure.</param>
    public void SetZoomCenter(double zoom, Interop.Point center)
    {
      if (renderer == null)
      {
        if (hasRendered)
          return;

        throw new InvalidOperationException(Strings.ValidAfterRender);
      }

      renderer.FlexMap.Zoom = zoom;
      renderer.FlexMap.Center = center;
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
    }

    /// <summary>
    /// Converts a point from the screen (viewport) coordinates to the geographic coordinates.
    /// Latitude in pixels to the bottom of the tile map service.
    /// Origin is in the top-left corner.
    /// </summary>
    /// <param name="point">Point in screen coordinates.</param>
    public Interop.Point ScreenToGeographic(Interop.Point point)
    {
      // These conversions build a renderer when needed, so unlike Translate they work before the
      // first paint.
      EnsureRenderer();

      return renderer.FlexMap.ScreenToGeographic(point);
    }

    /// <summary>
    /// Converts a point from the geographic coordinates to the screen (viewport) coordinates.
    /// Latitude in pixels to the bottom of the tile map service.
    /// Origin is in the top-left corner.
    /// </summary>
    /// <param name="longLat">Point in geographic coordinates.</param>
    public Interop.Point GeographicToScreen(Interop.Point longLat)
    {
      EnsureRenderer();

      return renderer.FlexMap.GeographicToScreen(longLat);
    }

    /// <summary>
    /// Converts a point from the screen (viewport) coordinates to the logical coordinates.
    /// Latitude in pixels to the top of the tile map service.
    /// Origin is in the top-left corner.
    /// </summary>
    /// <param name="point">Point in screen coordinates.</param>
    public Interop.Point ScreenToLogic(Interop.Point point)
    {
      EnsureRenderer();

      return renderer.FlexMap.ScreenToLogic(point);
    }

    /// <summary>
    /// Converts a point from logical geographic coordinates to the screen (viewport) coordinates.
    /// Latitude in pixels to the top of the tile map service.
    /// Origin is in the top-left corner.
    /// </summary>
    /// <param name="point">Point in geographic coordinates.</param>
    public Interop.Point LogicToScreen(Interop.Point point)
    {
      EnsureRenderer();

      return renderer.FlexMap.LogicToScreen(point);
    }

    /// <summary>
    /// Converts a point from the geographic coordinates to the logical coordinates.
    /// Latitude in pixels to the top of the tile map service.
    /// Origin is in the top-left corner.
    /// </summary>
    /// <param name="longLat">Point in geographic coordinates.</param>
    public Interop.Point GeographicToLogic(Interop.Point longLat)
    {
      EnsureRenderer();

      return renderer.FlexMap.GeographicToLogic(longLat);
    }

    /// <summary>
    /// Converts a point from logical geographic coordinates to the geographic coordinates.
    /// Latitude in pixels to the top of the tile map service.
    /// Origin is in the top-left corner.
    /// </summary>
    /// <param name="point">Point in geographic coordinates.</param>
    public Interop.Point LogicToGeographic(Interop.Point point)
    {
      EnsureRenderer();

      return renderer.FlexMap.LogicToGeographic(point);
    }
    #endregion

    #region Events
    #region Overrides
    /// <summary>
    /// Determines whether the specified key is a regular input key or a key that requires preprocessing.
    /// </summary>
    /// <param name="keyData">One of the <see cref="Keys"/> values.</param>
    protected override Boolean IsInputKey(Keys keyData)
    {
      // Arrow keys are claimed as input keys so that they reach OnKeyDown instead of moving focus
      // to another control.
      if((keyData & Keys.KeyCode) == Keys.Up
        || (keyData & Keys.KeyCode) == Keys.Down
        || (keyData & Keys.KeyCode) == Keys.Left
        || (keyData & Keys.KeyCode) == Keys.Right)
        return true;

      return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Raises the <see cref="Control.KeyDown"/>  event.
    /// </summary>
    /// <param name="e"><see cref="KeyEventArgs"/> that contains the event data.</param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if(e.Handled)
        return;

      if(renderer == null)
        return;

      // Zoom keys are tried first; arrow keys are handled only when the key is not a zoom key.
      if(!ProcessZoomKey(e))
        ProcessTranslateKey(e);
      }

    private Boolean ProcessZoomKey(KeyEventArgs args)
    {
      if (!allowZooming)
        return false;

      double zoom = 0;
      switch(args.KeyCode)
      {
        // Plus and minus change the zoom by one whole level per key press.
        case Keys.Oemplus:
          zoom = 1.0;
          break;
        case Keys.OemMinus:
          zoom = -1.0;
          break;
        default:
          return false;
      }

      renderer.FlexMap.ZoomDelta(zoom);
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
      return true;
    }

    private Boolean ProcessTranslateKey(KeyEventArgs args)
    {
      if (!allowTranslating)
        return false;

      Int32 dx = 0, dy = 0;
      Boolean ctrl = args.Modifiers.HasFlag(Keys.Control);
      switch (args.KeyCode)
      {
        case Keys.Up:
          // Arrows move 10 pixels, or a full client height or width while Ctrl is held. Down and
          // Right use negative values, so the map moves in the opposite direction.
          dy = ctrl ? ClientSize.Height : 10;
          break;
        case Keys.Down:
          dy = ctrl ? -ClientSize.Height : -10;
          break;
        case Keys.Left:
          dx = ctrl ? ClientSize.Width : 10;
          break;
        case Keys.Right:
          dx = ctrl ? -ClientSize.Width : -10;
          break;
        default:
          return false;
      }
      renderer.FlexMap.Translate(dx, dy);
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
      return true;
    }

    /// <summary>
    /// Raises the MouseDown event.
    /// </summary>
    /// <param name="e"><see cref="MouseEventArgs"/> that contains the event data.</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Focus is read before Focus() so the map can repaint and draw the focus rectangle on the
      // first click.
      Boolean focused = Focused;
      if(!focused)
        Focus();

      if(controller == null)
        return;

      var eArgs = new PointerEventArgs(e);
      controller.MouseDown(eArgs);

      // Repaints when focus was just gained, or when the controller marks the event as needing a
      // repaint.
      if(!focused || (eArgs.Handled && eArgs.NeedsRepaint))
        Invalidate();
    }

    /// <summary>
    /// Raises the MouseMove event.
    /// </summary>
    /// <param name="e"><see cref="MouseEventArgs"/> that contains the event data.</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      if(controller == null)
        return;

      var eArgs = new PointerEventArgs(e);
      controller.MouseMove(eArgs);
      if(eArgs.Handled && eArgs.NeedsRepaint)
        Invalidate();
    }

    /// <summary>
    /// Raises the MouseUp event.
    /// </summary>
    /// <param name="e"><see cref="MouseEventArgs"/> that contains the event data.</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if(controller == null)
        return;

      var eArgs = new PointerEventArgs(e);
      controller.MouseUp(eArgs);

      if(eArgs.Handled && eArgs.NeedsRepaint)
        Invalidate();
    }

    /// <summary>
    /// Raises the Click event.
    /// </summary>
    /// <param name="e"><see cref="EventArgs"/> that contains the event data.</param>
    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);

      if(controller == null)
        return;

      var eArgs = new InteractionArgs();
      controller.Click(eArgs);

      if(eArgs.Handled && eArgs.NeedsRepaint)
        Invalidate();
    }

    /// <summary>
    /// Raises the MouseWheel event.
    /// </summary>
    /// <param name="e"><see cref="MouseEventArgs"/> that contains the event data.</param>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);

      if(renderer == null || !allowZooming)
        return;

      Point pt = e.Location;
      // One standard wheel notch (Delta 120) changes the zoom by 120 / 500 = 0.24 levels, around
      // the cursor position.
      renderer.FlexMap.ZoomDelta(e.Delta / 500.0, pt);
      if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
        Invalidate();
    }

    /// <summary>
    /// Raises the GotFocus event.
    /// </summary>
    /// <param name="e"><see cref="EventArgs"/> that contains the event data.</param>
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);

      if(controller == null)
        return;

      // Repaints to show the focus rectangle.
      Invalidate();
    }

    /// <summary>
    /// Raises the LostFocus event.
    /// </summary>
    /// <param name="e"><see cref="EventArgs"/> that contains the event data.</param>
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);

      if(controller == null)
        return;

      var eArgs = new InteractionArgs();
      controller.LostFocus(eArgs);

      Invalidate();
    }

    /// <summary>
    /// Dropping the renderer forces EnsureRenderer to rebuild the layout on the next paint. The
    /// controller and its tile state are kept.
    /// </summary>
    private void InvalidateLayout()
    {
      renderer = null;      //invalidate layout
    }

    /// <summary>
    /// Raises the Paint event.
    /// </summary>
    /// <param name="e"><see cref="PaintEventArgs"/> that contains the event data.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      PaintMap(e.Graphics, new RectangleF(0, 0, Width, Height), false);
    }

    private void PaintMap(Graphics graphics, RectangleF bounds, Boolean emf)
    {
            // Set before any failure, so the navigation methods stop throwing once a paint has
            // been tried.
            hasRendered = true;

            EnsureRenderer();
      controller.Context.IsMetafile = emf;
      controller.IsRightToLeft = RightToLeft == RightToLeft.Yes;
      controller.Graphics = graphics;
      if (useAntiAliasedGraphics)
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
      // Exceptions from rendering are dropped, so a failed paint leaves a partly drawn map instead
      // of an error in WM_PAINT.
      try
      {
        renderer.Paint(controller, bounds);
      }
      catch (Exception)
      {
      }

            if (Focused)
            {
                var r = ClientRectangle;
                // The focus rectangle sits 2 pixels inside the edges so that it is not clipped.
                r.Inflate(-2, -2);
                // draw focus
                ControlPaint.DrawFocusRectangle(graphics, r);
            }
        }

    private void EnsureRenderer()
    {
      if(renderer == null)
        renderer = new MapRenderer(this);

      if(controller == null)
      {
        var state = new MapStateTracker(this);
        // Each completed tile raises TileLoaded and repaints the map.
        state.TileLoaded += (sender, eArgs) =>
        {
          RaiseTileLoaded();
          Invalidate();
        };
        controller = new MapController(state);
      }
    }

    private void OnTileLayerChanged(Object sender, EventArgs args)
    {
      if(controller == null)
        return;

      controller.Context.ClearTiles();
    }

    private void OnPanToolPan(Object sender, PanEventArgs args)
    {
      Translate(args.Dx, args.Dy);
    }

    private void OnZoomToolZoom(Object sender, ZoomEventArgs args)
    {
      if(renderer == null)
        return;

      // The zoom tool reports an absolute level, so it is turned into a delta. Changes of 0.01 or
      // less are ignored to avoid repaints that show nothing new.
      var zoom = args.Zoom - renderer.FlexMap.Zoom;
      if (Math.Abs(zoom) > 0.01)
      {
        renderer.FlexMap.ZoomDelta(zoom);
        if (viewport.SetView(renderer.FlexMap.Zoom, renderer.FlexMap.Center))
          Invalidate();
      }
    }
    #endregion

    #region Explicit

    void ISupportInitialize.BeginInit()
    {
      BeginUpdate();
    }

    /// <summary>
    /// The layout is rebuilt after designer initialisation, but without a repaint; the first paint
    /// happens normally.
    /// </summary>
    void ISupportInitialize.EndInit()
    {
      InvalidateLayout();
      EndUpdate(false);
    }

    void INotify.NotifyChanges()
    {
      NotifyChanged();
    }
    #endregion

    #region Protected
    /// <summary>
    /// Changes made during an update are skipped here; EndUpdate rebuilds the layout for them.
    /// </summary>
    private void NotifyChanged()
    {
      if(isUpdating)
        return;

      InvalidateLayout();
      Invalidate();
    }
    /// <summary>
      /// Releases the unmanaged resources used and optionally disposes of the managed resources.
      /// </summary>
      /// <param name="disposing">Indicates whether to release only unmanaged resources or both managed and unmanaged resources.</param>
      protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #endregion
        #region ** Component Designer
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    
    /// <summary>
    /// Each map holds its own clone of the default template, which records the theme values last
    /// applied to this map.
    /// </summary>
    StyleTemplateSettings StyleTemplate { get; set; }

    /// <summary>
    /// Passing null restores the built-in look. Otherwise only properties the user has not changed
    /// since the last theme are replaced.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ThemeChanged(object theme)
    {
      ThemeReader thm = null;
      if (theme != null)
        thm = new ThemeReader(theme);

      if (thm == null)
      {
                ResetToDefaultStyle();
        return;
      }


      // Default supplies the fallback for any entry the theme does not define.
      StyleTemplate.ApplyTheme(this, StyleTemplateSettings.Default, thm);
    }

    #region FlexMap Compatibility

    private void OnStateChanged(object sender, EventArgs eArgs)
    {
      RaiseTileLoaded();
      Invalidate();
        }
        #endregion
    }
}
