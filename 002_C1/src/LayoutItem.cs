/*
 * Holds the state of one node in a tree of layout items drawn by a DirectRenderHost: its parent
 * link, requested size, arranged bounds relative to the parent, and bit flags for visibility,
 * measuring, connection and interaction. Setters change a flag through UpdateFlag. Only when a
 * flag really changed do they push work up the tree, either through RequestLayout (re-measure) or
 * through InvalidateLayout and InvalidateFromItems (repaint). The host keeps single pointers to
 * the active, hovered, pressed and focused item, and these setters keep those pointers in step
 * with each item's flags. SetParent attaches and detaches items, copying host, direction,
 * activation and connection state from the new parent. Derived types supply measuring through
 * ScaleSize and other behavior through the virtual hooks.
 */
using System;
using C1.Util.DX;

internal class LayoutItem : IDisposable
{
  /// <summary>
  /// Each constant is one bit of the flags field, so they combine with |; code below also passes
  /// numeric sums, e.g. 3 is HiddenFlag|MeasureDirtyFlag and 33 is HiddenFlag|ZeroSizeFlag.
  /// </summary>
  internal const uint HiddenFlag = 1;
  internal const uint MeasureDirtyFlag = 2;
  internal const uint ReservedFlag4 = 4;
  internal const uint AutoWidthFlag = 8;
  internal const uint AutoHeightFlag = 16;
  internal const uint ZeroSizeFlag = 32;
  internal const uint ReservedFlag64 = 64;
  internal const uint ReservedFlag128 = 128;
  internal const uint ReservedFlag256 = 256;
  internal const uint StretchWidthFlag = 512;
  internal const uint StretchHeightFlag = 1024;
  internal const uint NeedsRefreshFlag = 2048;
  internal const uint ParticipatingFlag = 4096;
  internal const uint ConnectedFlag = 8192;
  internal const uint ReservedFlag16384 = 16384;
  internal const uint OpenFlag = 32768;
  internal const uint ActivatedFlag = 65536;
  internal const uint CollapsedFlag = 131072;
  internal const uint ActiveFlag = 262144;
  internal const uint TopmostFlag = 524288;
  internal const uint HoveredFlag = 1048576;
  internal const uint PressedFlag = 2097152;
  internal const uint MarkedFlag = 4194304;
  internal const uint InheritsRightToLeftFlag = 8388608;
  internal const uint RightToLeftFlag = 16777216;
  private uint flags;
  private DirectRenderHost host;
  private LayoutItem parent;
  private float width;
  private float height;
  private float margin;
  private float padding;
  /// <summary>
  /// Scale recorded by the last TryReuseSize call; children divide their bounds by it to get their
  /// scaled sizes and normalized edges.
  /// </summary>
  private float scale;
  private float scaledWidth;
  private float scaledHeight;
  /// <summary>
  /// Arranged rectangle in the parent's coordinates; TryGetBounds and AccumulateOffset add each
  /// ancestor's Left and Top to reach outer coordinates.
  /// </summary>
  private RectF bounds;
  public LayoutItem()
  {
    // 8556569 is
    // HiddenFlag|AutoWidthFlag|AutoHeightFlag|ParticipatingFlag|OpenFlag|CollapsedFlag|InheritsRightToLeftFlag.
    // A new item is therefore hidden and auto-sized until measured, takes part in layout and
    // inherits direction. It is not connected until SetParent attaches it to a connected parent.
    flags = 8556569U;
  }

  protected virtual void OnChildDetached(LayoutItem child)
  {
  }

  /// <summary>
  /// Only notifies the parent through OnChildDetached; parent and host are left as they are, so
  /// releasing the host's pointers is done by SetParent(null).
  /// </summary>
  public virtual void Dispose()
  {
    if (parent == null)
      return;
    parent.OnChildDetached(this);
  }

  public DirectRenderHost Host => host;

  public LayoutItem Parent => parent;

  public virtual bool IsOpen
  {
    get => HasFlags(OpenFlag);
    set
    {
      // The Open flag always changes, but activation follows it only under an activated parent,
      // and the state-change hook and repaint run only while connected.
      if (!UpdateFlag(OpenFlag, value) || parent == null || !parent.IsActivated)
        return;
      SetActivated(value);
      if (!IsConnected)
        return;
      OnStateChanged();
      InvalidateLayout();
    }
  }

  public bool IsActivated => HasFlags(ActivatedFlag);

  public bool IsCollapsed
  {
    get => HasFlags(CollapsedFlag);
    set
    {
      // Only a topmost item pushes the change into its parent's topmost chain; the returned level
      // picks the repaint: 1 repaints from the nearest FillerItem's parent, 2 invalidates the
      // whole layout path.
      if (!UpdateFlag(CollapsedFlag, value) || parent == null || !IsTopmost)
        return;
      switch (parent.UpdateTopmost(!value))
      {
        case 1:
          parent.InvalidateFromItems();
          break;
        case 2:
          parent.InvalidateLayout();
          break;
      }
    }
  }

  public bool IsActive
  {
    get => HasFlags(ActiveFlag);
    set
    {
      // At most one item per host is active. Activating first strips the Active flag and topmost
      // chain from the previous host.activeItem, then claims the pointer; deactivating clears it.
      // Nothing happens without a host, while disconnected, or when the flag already has the
      // value.
      DirectRenderHost owner = Host;
      if (owner == null || !IsConnected || !UpdateFlag(ActiveFlag, value))
        return;
      if (value)
      {
        LayoutItem active = owner.activeItem;
        if (active != null)
        {
          active.ClearFlags(ActiveFlag);
          switch (active.UpdateTopmost(false))
          {
            case 1:
              active.InvalidateFromItems();
              break;
            case 2:
              active.InvalidateLayout();
              break;
          }
        }
        switch (UpdateTopmost(true))
        {
          case 1:
            InvalidateFromItems();
            break;
          case 2:
            InvalidateLayout();
            break;
        }
        owner.activeItem = this;
      }
      else
      {
        switch (UpdateTopmost(false))
        {
          case 1:
            InvalidateFromItems();
            break;
          case 2:
            InvalidateLayout();
            break;
        }
        owner.activeItem = null;
      }
    }
  }

  public bool IsTopmost => HasFlags(TopmostFlag);

  public bool IsHovered
  {
    get => HasFlags(HoveredFlag);
    set
    {
      DirectRenderHost owner = Host;
      // Setting true is refused while the host already tracks any hovered item, so the previous
      // one must be cleared first; clearing nulls the host pointer.
      if (owner == null || !IsConnected || value && owner.hoveredItem != null || !UpdateFlag(HoveredFlag, value))
        return;
      owner.hoveredItem = value ? this : null;
    }
  }

  public bool Defaults
  {
    get => HasFlags(PressedFlag);
    set
    {
      DirectRenderHost owner = Host;
      // Pressed state follows the same single-owner rule as IsHovered through host.pressedItem;
      // InvalidatesOnPress is checked before ClosesOnPress to choose the repaint.
      if (owner == null || !IsConnected || value && owner.pressedItem != null || !UpdateFlag(PressedFlag, value))
        return;
      owner.pressedItem = value ? this : null;
      if (InvalidatesOnPress)
      {
        InvalidateLayout();
      }
      else
      {
        if (!ClosesOnPress)
          return;
        InvalidateFromItems();
      }
    }
  }

  public bool IsMarked
  {
    get => HasFlags(MarkedFlag);
    set
    {
      DirectRenderHost owner = Host;
      // Only clearing is handled here; the Marked flag and host.focusedItem are set by
      // TryActivate.
      if (value || owner == null || !UpdateFlag(MarkedFlag, value))
        return;
      owner.focusedItem = null;
      if (InvalidatesOnActivate)
      {
        InvalidateLayout();
      }
      else
      {
        if (!ClosesOnActivate)
          return;
        InvalidateFromItems();
      }
    }
  }

  public float Scale => scale;

  public bool NeedsRefresh
  {
    get => HasFlags(NeedsRefreshFlag);
    set
    {
      if (!UpdateFlag(NeedsRefreshFlag, value))
        return;
      InvalidateLayout();
    }
  }

  public bool InheritsRightToLeft
  {
    get => HasFlags(InheritsRightToLeftFlag);
    set
    {
      // The non-short-circuit & still runs UpdateFlag when value is false; only a change to true
      // copies the parent's direction.
      if (!(UpdateFlag(InheritsRightToLeftFlag, value) & value) || parent == null)
        return;
      ApplyRightToLeft(parent.IsRightToLeft);
    }
  }

  public bool IsRightToLeft
  {
    get => HasFlags(RightToLeftFlag);
    set
    {
      // An explicit setting stops inheriting from the parent.
      ClearFlags(InheritsRightToLeftFlag);
      ApplyRightToLeft(value);
    }
  }

  private void ApplyRightToLeft(bool rightToLeft)
  {
    // Skipping an unchanged value keeps the virtual SetRightToLeft, and its RequestLayout, from
    // running.
    if (HasFlags(RightToLeftFlag) == rightToLeft)
      return;
    SetRightToLeft(rightToLeft);
  }

  public virtual bool IsParticipating
  {
    get => HasFlags(ParticipatingFlag);
    set
    {
      // Acts only under a connected parent: leaving calls Detach before disconnecting, and in both
      // directions the parent re-measures.
      if (!UpdateFlag(ParticipatingFlag, value) || parent == null || !parent.IsConnected)
        return;
      if (!value)
        Detach();
      SetConnected(value);
      parent.RequestLayout();
    }
  }

  public bool IsConnected => HasFlags(ConnectedFlag);

  public float Width
  {
    get => width;
    set
    {
      // Assigning Width always turns AutoWidth off. If it was on, the layout request happens even
      // when the number is unchanged, e.g. assigning 0 to an auto item whose stored width is
      // already 0.
      if (!UpdateFlag(AutoWidthFlag, false) && width == value)
        return;
      width = value;
      if (parent == null)
        return;
      parent.RequestLayout();
    }
  }

  public float Height
  {
    get => height;
    set
    {
      // Same rule as Width, applied to AutoHeightFlag.
      if (!UpdateFlag(AutoHeightFlag, false) && height == value)
        return;
      height = value;
      if (parent == null)
        return;
      parent.RequestLayout();
    }
  }

  public bool AutoWidth
  {
    get => HasFlags(AutoWidthFlag);
    set
    {
      // Only true is acted on: it zeroes the stored width so measuring treats it as unbounded;
      // AutoWidth is switched off by assigning Width.
      if (!value)
        return;
      width = 0.0f;
      if (!UpdateFlag(AutoWidthFlag, true) || parent == null)
        return;
      parent.RequestLayout();
    }
  }

  public bool AutoHeight
  {
    get => HasFlags(AutoHeightFlag);
    set
    {
      if (!value)
        return;
      height = 0.0f;
      if (!UpdateFlag(AutoHeightFlag, true) || parent == null)
        return;
      parent.RequestLayout();
    }
  }

  public float Margin
  {
    get => margin;
    set
    {
      if (margin == value)
        return;
      margin = value;
      if (parent == null)
        return;
      parent.RequestLayout();
    }
  }

  public float Padding
  {
    get => padding;
    set
    {
      if (padding == value)
        return;
      padding = value;
      if (parent == null)
        return;
      parent.RequestLayout();
    }
  }

  /// <summary>
  /// Divides the arranged edge by the parent's scale, or by the screen factor at the root; e.g.
  /// Left 30 under a parent scale of 1.5 gives 20.
  /// </summary>
  public float NormalizedLeft => bounds.Left / (parent == null ? ScreenMetrics.ScaleFactor : parent.scale);

  public float NormalizedTop => bounds.Top / (parent == null ? ScreenMetrics.ScaleFactor : parent.scale);

  public float NormalizedRight => bounds.Right / (parent == null ? ScreenMetrics.ScaleFactor : parent.scale);

  public float NormalizedBottom => bounds.Bottom / (parent == null ? ScreenMetrics.ScaleFactor : parent.scale);

  public float ScaledWidth => scaledWidth;

  public float ScaledHeight => scaledHeight;

  public bool IsHidden => HasFlags(HiddenFlag);

  public float RectLeft => bounds.Left;

  public float RectTop => bounds.Top;

  public float RectRight => bounds.Right;

  public float RectBottom => bounds.Bottom;

  public float RectWidth => bounds.Width;

  public float RectHeight => bounds.Height;

  /// <summary>
  /// Does nothing while disconnected; otherwise asks the parent chain to repaint through
  /// Invalidate, then has the host redraw its content.
  /// </summary>
  public void InvalidateLayout()
  {
    if (!HasFlags(ConnectedFlag))
      return;
    if (parent != null)
      parent.Invalidate();
    if (host == null)
      return;
    host.InvalidateContent();
  }

  public void InvalidateFromItems()
  {
    if (!HasFlags(ConnectedFlag))
      return;
    // Climbs to the nearest FillerItem ancestor and invalidates only that filler's parent. With no
    // FillerItem above, no ancestor is invalidated, but the host content still is.
    for (LayoutItem item = parent; item != null; item = item.Parent)
    {
      if (item is FillerItem)
      {
        item = item.Parent;
        if (item != null)
          item.Invalidate();
        break;
      }
    }
    if (host == null)
      return;
    host.InvalidateContent();
  }

  /// <summary>
  /// Returns false without a host, while disconnected, or when neither this item nor any ancestor
  /// accepts activation; otherwise the nearest accepting item becomes the host's focused item.
  /// </summary>
  public bool TryActivate()
  {
    DirectRenderHost owner = Host;
    if (owner == null || !IsConnected)
      return false;
    LayoutItem item = this;
    while (!item.AcceptsActivation)
    {
      item = item.Parent;
      if (item == null)
        return false;
    }
    LayoutItem current = owner.focusedItem;
    if (current == item)
      return true;
    // The previous focused item loses its Marked flag and repaints before the new one is marked,
    // so only one of the two keeps the flag.
    if (current != null)
    {
      current.ClearFlags(MarkedFlag);
      if (current.InvalidatesOnActivate)
        current.InvalidateLayout();
      else if (current.ClosesOnActivate)
        current.InvalidateFromItems();
    }
    item.SetFlags(MarkedFlag);
    owner.focusedItem = item;
    if (item.InvalidatesOnActivate)
      item.InvalidateLayout();
    else if (item.ClosesOnActivate)
      item.InvalidateFromItems();
    return true;
  }

  /// <summary>
  /// True when c is an ancestor of this item.
  /// </summary>
  public bool HasAncestor(LayoutItem c)
  {
    for (LayoutItem item = Parent; item != null; item = item.Parent)
    {
      if (item == c)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Walks c's parent chain, so the result is true when this item is found above c.
  /// </summary>
  public bool IsDescendantOf(LayoutItem c)
  {
    for (LayoutItem item = c.Parent; item != null; item = item.Parent)
    {
      if (item == this)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Maps child's bounds into this item's coordinates by adding each intermediate ancestor's Left
  /// and Top; e.g. a child at (5,5) inside an item at (20,30) directly under this one gives
  /// (25,35). Fails when child is hidden, when this is not among its ancestors, or, with continuous
  /// set, when clipping to an ancestor's rectangle leaves no space.
  /// </summary>
  internal bool TryGetBounds(LayoutItem child, bool continuous, out RectF space)
  {
    space = RectF.Empty;
    if (child.IsHidden)
      return false;
    RectF rectF = child.Bounds;
    for (LayoutItem item = child.Parent; item != this; item = item.Parent)
    {
      if (item == null)
        return false;
      RectF other = item.Bounds;
      rectF.Offset(other.Left, other.Top);
      if (continuous)
      {
        rectF.IntersectFast(ref other);
        if (!rectF.HasSpace)
          return false;
      }
    }
    space = rectF;
    return true;
  }

  internal bool HasZeroSize
  {
    get => HasFlags(ZeroSizeFlag);
    set => UpdateFlag(ZeroSizeFlag, value);
  }

  /// <summary>
  /// Empties the rectangle and scaled sizes, sets HiddenFlag (1) and clears
  /// MeasureDirtyFlag|ZeroSizeFlag (34), so layout loops skip the item and HitTest ignores it.
  /// </summary>
  internal void Collapse()
  {
    bounds = RectF.Empty;
    scaledWidth = 0.0f;
    scaledHeight = 0.0f;
    ClearFlags(34U);
    SetFlags(1U);
  }

  internal RectF Bounds
  {
    get => bounds;
    set
    {
      // An empty or inverted rectangle collapses the item instead of being stored.
      if (value.Right <= value.Left || value.Bottom <= value.Top)
      {
        Collapse();
      }
      else
      {
        bounds = value;
        // Scaled sizes divide by the parent's scale, or the screen factor at the root: width 60
        // under scale 2 gives ScaledWidth 30. Clearing 3 (Hidden|MeasureDirty) marks the item
        // visible and measured.
        float factor = parent == null ? ScreenMetrics.ScaleFactor : parent.scale;
        scaledWidth = value.Width / factor;
        scaledHeight = value.Height / factor;
        ClearFlags(3U);
      }
    }
  }

  /// <summary>
  /// Moves the rectangle without changing its size, scaled sizes or flags; arrangement calls these
  /// after sizing through Bounds.
  /// </summary>
  internal void SetLeft(float left) => bounds.X = left;

  internal void SetTop(float top) => bounds.Y = top;

  internal void SetParent(LayoutItem newParent)
  {
    // Detaching releases each host pointer that refers to this item before SetHost(null), because
    // those steps read host.
    if (newParent == null)
    {
      if (Defaults)
      {
        ClearFlags(PressedFlag);
        host.pressedItem = null;
      }
      if (IsHovered)
      {
        ClearFlags(HoveredFlag);
        host.hoveredItem = null;
      }
      if (IsMarked)
      {
        ClearFlags(MarkedFlag);
        host.focusedItem = null;
      }
      if (IsTopmost)
      {
        DirectRenderHost owner = host;
        LayoutItem active = owner.activeItem;
        active.ClearFlags(ActiveFlag);
        active.UpdateTopmost(false);
        owner.activeItem = null;
      }
      if (IsActivated)
        SetActivated(false);
      if (IsConnected)
      {
        Detach();
        SetConnected(false);
      }
      SetHost(null);
    }
    parent = newParent;
    if (newParent == null)
      return;
    // Attaching copies host, then direction if inherited, then activation if open under an
    // activated parent, then connection if participating under a connected parent.
    SetHost(newParent.host);
    if (InheritsRightToLeft)
      ApplyRightToLeft(newParent.IsRightToLeft);
    if (newParent.IsActivated && IsOpen)
      SetActivated(true);
    if (!newParent.IsConnected || !IsParticipating)
      return;
    SetConnected(true);
  }

  internal bool IsMeasureDirty => HasFlags(2U);

  /// <summary>
  /// Marks MeasureDirty from this item upward. Reaching an item that is already dirty returns at
  /// once without repainting. Climbing continues only through items flagged Hidden or ZeroSize (33)
  /// and stops after the first other item.
  /// </summary>
  internal void RequestLayout()
  {
    if (!HasFlags(ConnectedFlag))
      return;
    LayoutItem item = this;
    do
    {
      if (!item.UpdateFlag(2U, true))
        return;
      if (!item.HasAnyFlag(33U))
        break;
      item = item.Parent;
    }
    while (item != null);
    Invalidate();
    if (host == null)
      return;
    host.UpdateContentLayout(false);
  }

  /// <summary>
  /// Reuses the current size when the item is not Hidden, MeasureDirty or ZeroSize (35), the scale
  /// is unchanged, and each requested dimension is 0 or equal to the current one. E.g. current
  /// 100x40 with a request of 0x40 returns 100x40, while 80x40 returns false. Failing records the
  /// new scale for the caller's measuring.
  /// </summary>
  internal bool TryReuseSize(ref float width, ref float height, float scale)
  {
    if (!HasAnyFlag(35U) && this.scale == scale)
    {
      float currentWidth = bounds.Width;
      float currentHeight = bounds.Height;
      if ((width == 0.0f || width == currentWidth) && (height == 0.0f || height == currentHeight))
      {
        width = currentWidth;
        height = currentHeight;
        return true;
      }
    }
    this.scale = scale;
    return false;
  }

  /// <summary>
  /// Sets or clears Topmost here and, unless this item is collapsed, up the ancestors until the
  /// first collapsed one. Returns the highest level found: 2 for HasHighPriority, 1 for
  /// HasMediumPriority, otherwise 0. A 2 returned by a FillerItem parent counts as 1, so a medium
  /// item under a high-priority FillerItem returns 1.
  /// </summary>
  private int UpdateTopmost(bool topmost)
  {
    int num = HasHighPriority ? 2 : (HasMediumPriority ? 1 : 0);
    UpdateFlag(TopmostFlag, topmost);
    if (parent != null && !HasFlags(CollapsedFlag))
    {
      int val1 = parent.UpdateTopmost(topmost);
      if (val1 == 2 && parent is FillerItem)
        val1 = 1;
      if (num < val1)
        num = val1;
    }
    return num;
  }

  /// <summary>
  /// The root is level 0 with an empty path; this base version passes the parent's value through
  /// unchanged.
  /// </summary>
  internal virtual int Level => parent == null ? 0 : parent.Level;

  internal virtual string Path
  {
    get => parent == null ? string.Empty : parent.Path;
  }

  internal virtual void SetHost(DirectRenderHost newHost)
  {
    host = newHost;
  }

  internal virtual void SetRightToLeft(bool rightToLeft)
  {
    if (rightToLeft)
      SetFlags(RightToLeftFlag);
    else
      ClearFlags(RightToLeftFlag);
    RequestLayout();
  }

  internal virtual void SetActivated(bool activated)
  {
    if (activated)
      SetFlags(ActivatedFlag);
    else
      ClearFlags(ActivatedFlag);
  }

  /// <summary>
  /// Disconnecting releases the host's pressed, hovered and focused pointers held by this item,
  /// and, when this item is topmost, strips the host's active item of its Active flag and topmost
  /// chain, then collapses this item.
  /// </summary>
  internal virtual void SetConnected(bool connected)
  {
    if (connected)
    {
      SetFlags(ConnectedFlag);
    }
    else
    {
      if (Defaults)
      {
        ClearFlags(PressedFlag);
        host.pressedItem = null;
      }
      if (IsHovered)
      {
        ClearFlags(HoveredFlag);
        host.hoveredItem = null;
      }
      if (IsMarked)
      {
        ClearFlags(MarkedFlag);
        host.focusedItem = null;
      }
      if (IsTopmost)
      {
        DirectRenderHost owner = host;
        LayoutItem active = owner.activeItem;
        active.ClearFlags(ActiveFlag);
        active.UpdateTopmost(false);
        owner.activeItem = null;
      }
      ClearFlags(ConnectedFlag);
      Collapse();
    }
  }

  internal virtual void Detach()
  {
  }

  internal virtual void OnHostChanged()
  {
  }

  internal virtual bool AcceptsActivation => false;

  internal virtual bool InvalidatesOnActivate => false;

  internal virtual bool ClosesOnActivate => false;

  /// <summary>
  /// Bubbles the event up the parent chain until an item marks it handled or the root is reached;
  /// the other Route methods do the same.
  /// </summary>
  internal virtual void RouteMouseDown(CommandArgs e)
  {
    if (e.Handled || parent == null)
      return;
    parent.RouteMouseDown(e);
  }

  internal virtual void RouteMouseUp(CommandArgs e)
  {
    if (e.Handled || parent == null)
      return;
    parent.RouteMouseUp(e);
  }

  internal virtual void RouteMouseMove(CommandArgs e)
  {
    if (e.Handled || parent == null)
      return;
    parent.RouteMouseMove(e);
  }

  internal virtual void RouteKeyEvent(KeyEventArgs e)
  {
    if (e.Handled || parent == null)
      return;
    parent.RouteKeyEvent(e);
  }

  internal virtual bool IsHitTestable => false;

  internal virtual bool IsDraggable => false;

  internal virtual bool HasHighPriority => false;

  internal virtual bool HasMediumPriority => false;

  internal virtual bool InvalidatesOnPress => false;

  internal virtual bool ClosesOnPress => false;

  internal virtual bool HasCustomFlow => false;

  /// <summary>
  /// The base test compares against bounds in parent coordinates, so x and y must be given in the
  /// parent's space.
  /// </summary>
  internal virtual LayoutItem HitTest(float x, float y)
  {
    return IsHitTestable && IsConnected && !IsHidden && bounds.Contains(x, y) ? this : null;
  }

  /// <summary>
  /// Adds this item's offset and each ancestor's, except the root's, to the event's layout offsets,
  /// stopping early once the event is handled.
  /// </summary>
  internal virtual void AccumulateOffset(MouseArgs e)
  {
    if (e.Handled || parent == null)
      return;
    e.layoutOffsetX += bounds.Left;
    e.layoutOffsetY += bounds.Top;
    parent.AccumulateOffset(e);
  }

  /// <summary>
  /// Only a MeasureDirty item is re-measured, at its current arranged size and the new scale; the
  /// dirty bit is then cleared even if ScaleSize did not assign Bounds.
  /// </summary>
  internal virtual void Rescale(float scale)
  {
    if (!HasFlags(2U))
      return;
    float width = bounds.Width;
    float height = bounds.Height;
    ScaleSize(ref width, ref height, scale);
    ClearFlags(2U);
  }

  /// <summary>
  /// The base measure only reuses the current size or records the scale; overrides such as
  /// StackPanel's size their content.
  /// </summary>
  internal virtual void ScaleSize(ref float width, ref float height, float scale)
  {
    TryReuseSize(ref width, ref height, scale);
  }

  internal virtual bool CanArrange() => true;

  internal virtual bool IsOverlay => false;

  internal virtual bool IsFloatingPanel => false;

  internal virtual void DrawBackground(float x, float y, RectF dirty)
  {
  }

  internal virtual void DrawContent(float x, float y, RectF dirty)
  {
  }

  internal virtual void DrawOverlay(float x, float y, RectF dirty)
  {
  }

  /// <summary>
  /// Forwards to the parent, so the request reaches the root unless an override stops it.
  /// </summary>
  internal virtual void Invalidate()
  {
    if (parent == null)
      return;
    parent.Invalidate();
  }

  internal virtual void OnStateChanged()
  {
  }

  /// <summary>
  /// True only when every bit of e is set, whereas HasAnyFlag needs just one.
  /// </summary>
  internal bool HasFlags(uint e) => (flags & e) == e;

  internal bool HasAnyFlag(uint e) => (flags & e) != 0U;

  internal void SetFlags(uint e)
  {
    flags |= e;
  }

  /// <summary>
  /// Reports whether flags changed. Setting reports false only when all bits of e were already set,
  /// and clearing only when none were; e.g. with flags 1, UpdateFlag(3, true) sets bit 2 and
  /// returns true.
  /// </summary>
  internal bool UpdateFlag(uint e, bool b)
  {
    if (b)
    {
      if ((flags & e) == e)
        return false;
      flags |= e;
      return true;
    }
    if ((flags & e) == 0U)
      return false;
    flags &= ~e;
    return true;
  }

  internal void ClearFlags(uint e)
  {
    flags &= ~e;
  }
}
