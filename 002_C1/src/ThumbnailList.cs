/*
 * Holds the viewer pane's thumbnail items in a stack panel and tracks a single selected index,
 * scrolling the selected item into view when it changes. RouteMouseDown only claims commands, and
 * RouteMouseUp carries them out: opening the selected page, toggling panels, or moving the
 * selection. Moves between neighbours compare item edges and centres, while page up and page down
 * scan for items beyond the view's visible extent minus the overpan. PanelSplitter resizes the
 * outline or parameter panel from a mouse or touch drag and limits the width.
 */
using System;
using C1.Util.DX;
using C1.Win.FlexViewer;
using C1.Win.Touch;

internal class ThumbnailList : StackPanel
{
	private C1FlexViewerPane _pane;
	/// <summary>
	/// -1 means no thumbnail is selected.
	/// </summary>
	private int _selectedIndex = -1;

	public ThumbnailList(C1FlexViewerPane pane)
	{
		_pane = pane;
	}

	internal int SelectedIndex
	{
		get
		{
			return _selectedIndex;
		}
		// Values are clamped only from above, to Count - 1, so an empty list always stores -1, and
		// negative values are stored without scrolling. Assigning the current value does nothing.
		// A change also clears the pane's active item and invalidates the items so the selection
		// highlight is redrawn.
		set
		{
			value = Math.Min(value, this.Items.Count - 1);

			if (_selectedIndex != value)
			{
				_selectedIndex = value;

				if (value >= 0)
				{
					_pane.ThumbnailView.ScrollIntoView(Items[value], _pane.LinkOverpan.Width, _pane.LinkOverpan.Height, -1f, -1f);
				}

				if (_pane.activeItem != null) _pane.activeItem.IsActive = false;
				this.InvalidateFromItems();
			}
		}
	}

	internal override bool IsFloatingPanel
	{
		get { return true; }
	}

	internal override bool AcceptsActivation
	{
		get { return true; }
	}

	internal override bool IsHitTestable
	{
		get { return true; }
	}

	internal override bool IsDraggable
	{
		get { return true; }
	}

	internal override bool HasCustomFlow
	{
		get { return true; }
	}

	/// <summary>
	/// Marks handled only the commands RouteMouseUp acts on. FocusOutlines is claimed only while
	/// the outline panel is visible, and the outline toggle only when outlines can be shown.
	/// </summary>
	internal override void RouteMouseDown(CommandArgs e)
	{
		switch (e.CommandId)
		{
			case CommandIds.FocusOutlines:
				e.Handled = _pane.OutlinePanelVisible;
				break;

			case CommandIds.OpenPage:
			case CommandIds.RequestClose:
			case CommandIds.GotoPageUp:
			case CommandIds.GotoPageDown:
			case CommandIds.GotoLastPage:
			case CommandIds.GotoFirstPage:
			case CommandIds.GotoAboveLeftPage:
			case CommandIds.GotoLeftPage:
			case CommandIds.GotoBelowRightPage:
			case CommandIds.GotoRightPage:
				e.Handled = true;
				break;

			case CommandIds.Outlines | CommandIds.Toggle:
				if (_pane.CanShowOutlines)
				{
					e.Handled = true;
				}
				break;

			case CommandIds.Thumbnails | CommandIds.Toggle:
				e.Handled = true;
				break;
		}
	}

	/// <summary>
	/// The selected index is read once into tp before any move. When the scroll direction is not
	/// vertical, left and right step one index. When it is vertical, they jump to the nearest item
	/// in the neighbouring group that shares a top edge. Above and below swap under IsRightToLeft.
	/// </summary>
	internal override void RouteMouseUp(CommandArgs e)
	{
		int tp = SelectedIndex;
		bool vertical = _pane.ThumbScrollDirection == FlexViewerThumbScrollDirection.Vertical;

		switch (e.CommandId)
		{
			case CommandIds.FocusOutlines:
				if (_pane.OutlinePanelVisible)
				{
					_pane.OutlineContentView.TryActivate();
					e.Handled = true;
				}
				break;

			case CommandIds.OpenPage:
				if (tp >= 0)
				{
					_pane.ShowThumbnails = false;
					_pane.SetCurrentPage(tp);
				}
				e.Handled = true;
				break;

			case CommandIds.Outlines | CommandIds.Toggle:
				if (!_pane.CanShowOutlines)
				{
					break;
				}
				else if (_pane.HasOutlines)
				{
					_pane.ShowOutlines = !_pane.ShowOutlines;
				}
				e.Handled = true;
				break;

			case CommandIds.RequestClose:
			case CommandIds.Thumbnails | CommandIds.Toggle:
				_pane.ShowThumbnails = false;
				e.Handled = true;
				break;

			case CommandIds.GotoFirstPage:
				this.SelectedIndex = 0;
				e.Handled = true;
				break;

			case CommandIds.GotoLastPage:
				this.SelectedIndex = this.Items.Count - 1;
				e.Handled = true;
				break;

			case CommandIds.GotoLeftPage:
				if (tp <= 0)
				{
					this.SelectedIndex = 0;
				}
				else if (!vertical)
				{
					this.SelectedIndex = tp - 1;
				}
				else
				{
					findHorzPageToLeft(tp);
				}
				e.Handled = true;
				break;

			case CommandIds.GotoRightPage:
				if (tp < 0)
				{
					this.SelectedIndex = 0;
				}
				else if (!vertical)
				{
					this.SelectedIndex = tp + 1;
				}
				else
				{
					findHorzPageToRight(tp);
				}
				e.Handled = true;
				break;

			case CommandIds.GotoAboveLeftPage:
				if (tp < 0)
				{
					this.SelectedIndex = 0;
				}
				else if (!this.IsRightToLeft)
				{
					if (!vertical)
					{
						findVertPageAbove(tp);
					}
					else if (tp > 0)
					{
						this.SelectedIndex = tp - 1;
					}
				}
				else
				{
					if (!vertical)
					{
						findVertPageBelow(tp);
					}
					else
					{
						this.SelectedIndex = tp + 1;
					}
				}
				e.Handled = true;
				break;

			case CommandIds.GotoBelowRightPage:
				if (tp < 0)
				{
					this.SelectedIndex = 0;
				}
				else if (!this.IsRightToLeft)
				{
					if (!vertical)
					{
						findVertPageBelow(tp);
					}
					else
					{
						this.SelectedIndex = tp + 1;
					}
				}
				else
				{
					if (!vertical)
					{
						findVertPageAbove(tp);
					}
					else if (tp > 0)
					{
						this.SelectedIndex = tp - 1;
					}
				}
				e.Handled = true;
				break;

			case CommandIds.GotoPageUp:
				if (tp < 0)
				{
					this.SelectedIndex = 0;
				}
				else if (!vertical)
				{
					findPageUp(tp);
				}
				else
				{
					findVertPageUp(tp);
				}
				e.Handled = true;
				break;

			case CommandIds.GotoPageDown:
				if (tp < 0)
				{
					this.SelectedIndex = 0;
				}
				else if (!vertical)
				{
					findPageDown(tp);
				}
				else
				{
					findVertPageDown(tp);
				}
				e.Handled = true;
				break;
		}
	}

	/// <summary>
	/// Skips back past the items sharing the current item's left edge. In the previous group with
	/// one left edge, it picks the item whose centre is nearest by squared distance, and the strict
	/// comparison keeps the later index on ties. With current index 7 in a group starting at 6 and
	/// the previous group at 3 to 5, items 5, 4 and 3 are compared. If there is no earlier group,
	/// the selection is left as it is.
	/// </summary>
	private void findVertPageAbove(int i)
	{
		var items = Items;
		float col = items[i].RectLeft;
		var center = items[i].Bounds.Center;
		for (i--; i >= 0 && items[i].RectLeft == col; i--);
		if (i >= 0) {
			float dist = center.DistanceSquared(items[i].Bounds.Center);
			col = items[i].RectLeft;
			for (int j = i - 1; j >= 0 && items[j].RectLeft == col; j--)
			{
				float d = center.DistanceSquared(items[j].Bounds.Center);
				if (dist > d)
				{
					dist = d;
					i = j;
				}
			}
			this.SelectedIndex = i;
		}
	}

	/// <summary>
	/// Mirror of findVertPageAbove scanning forward: skips the current left-edge group and picks
	/// the nearest centre in the next one, leaving the selection unchanged at the end.
	/// </summary>
	private void findVertPageBelow(int i)
	{
		var items = Items;
		float col = items[i].RectLeft;
		var center = items[i].Bounds.Center;
		for (i++; i < items.Count && items[i].RectLeft == col; i++);
		if (i < items.Count) {
			float dist = center.DistanceSquared(items[i].Bounds.Center);
			col = items[i].RectLeft;
			for (int j = i + 1; j < items.Count && items[j].RectLeft == col; j++)
			{
				float d = center.DistanceSquared(items[j].Bounds.Center);
				if (dist > d)
				{
					dist = d;
					i = j;
				}
			}
			this.SelectedIndex = i;
		}
	}

	/// <summary>
	/// Same search as findVertPageAbove, but items are grouped by top edge instead of left edge.
	/// </summary>
	private void findHorzPageToLeft(int i)
	{
		var items = Items;
		float row = items[i].RectTop;
		var center = items[i].Bounds.Center;
		for (i--; i >= 0 && items[i].RectTop == row; i--) ;
		if (i >= 0)
		{
			float dist = center.DistanceSquared(items[i].Bounds.Center);
			row = items[i].RectTop;
			for (int j = i - 1; j >= 0 && items[j].RectTop == row; j--)
			{
				float d = center.DistanceSquared(items[j].Bounds.Center);
				if (dist > d)
				{
					dist = d;
					i = j;
				}
			}
			this.SelectedIndex = i;
		}
	}

	/// <summary>
	/// Forward twin of findHorzPageToLeft, using the next group that shares a top edge.
	/// </summary>
	private void findHorzPageToRight(int i)
	{
		var items = Items;
		float row = items[i].RectTop;
		var center = items[i].Bounds.Center;
		for (i++; i < items.Count && items[i].RectTop == row; i++) ;
		if (i < items.Count)
		{
			float dist = center.DistanceSquared(items[i].Bounds.Center);
			row = items[i].RectTop;
			for (int j = i + 1; j < items.Count && items[j].RectTop == row; j++)
			{
				float d = center.DistanceSquared(items[j].Bounds.Center);
				if (dist > d)
				{
					dist = d;
					i = j;
				}
			}
			this.SelectedIndex = i;
		}
	}

	/// <summary>
	/// The threshold is the view width minus the scaled overpan, so width 800, Scale 1 and overpan
	/// 40 give 760. The scan goes back until an item lies farther than that from the current item's
	/// edge, with the edges swapped under IsRightToLeft. It then snaps to the first item sharing
	/// that item's left edge, or selects 0 if none qualifies.
	/// </summary>
	private void findPageUp(int i)
	{
		var items = Items;
		float linkOverpan = _pane.ThumbnailView.RectWidth - _pane.ThumbnailView.Scale * _pane.LinkOverpan.Width;

		if (!this.IsRightToLeft)
		{
			float row = items[i].RectRight;
			for (i--; i >= 0; i--)
			{
				if (row - items[i].RectLeft > linkOverpan)
				{
					break;
				}
			}
		}
		else
		{
			float row = items[i].RectLeft;
			for (i--; i >= 0; i--)
			{
				if (items[i].RectRight - row > linkOverpan)
				{
					break;
				}
			}
		}

		if (i < 0)
		{
			i = 0;
		}
		else
		{
			float row = items[i].RectLeft;
			for (i--; i >= 0 && items[i].RectLeft == row; i--);
			i++;
		}

		this.SelectedIndex = i;
	}

	/// <summary>
	/// Forward version with no snap. If no item passes the threshold, i ends at Count and the
	/// SelectedIndex clamp turns it into the last item.
	/// </summary>
	private void findPageDown(int i)
	{
		var items = Items;
		float linkOverpan = _pane.ThumbnailView.RectWidth - _pane.ThumbnailView.Scale * _pane.LinkOverpan.Width;

		if (!this.IsRightToLeft)
		{
			float row = items[i].RectLeft;
			for (i++; i < items.Count; i++)
			{
				if (items[i].RectRight - row > linkOverpan)
				{
					break;
				}
			}
		}
		else
		{
			float row = items[i].RectRight;
			for (i++; i < items.Count; i++)
			{
				if (row - items[i].RectLeft > linkOverpan)
				{
					break;
				}
			}
		}

		this.SelectedIndex = i;
	}

	/// <summary>
	/// Vertical version of findPageUp, using the view height, the vertical overpan and top and
	/// bottom edges. It snaps to the first item sharing the found item's top edge.
	/// </summary>
	private void findVertPageUp(int i)
	{
		var items = Items;
		float linkOverpan = _pane.ThumbnailView.RectHeight - _pane.ThumbnailView.Scale * _pane.LinkOverpan.Height;

		float col = items[i].RectBottom;
		for (i--; i >= 0; i--)
		{
			if(col - items[i].RectTop > linkOverpan)
			{
				break;
			}
		}

		if (i < 0)
		{
			i = 0;
		}
		else
		{
			float col2 = items[i].RectTop;
			for (i--; i >= 0 && items[i].RectTop == col2; i--);
			i++;
		}

		this.SelectedIndex = i;
	}

	/// <summary>
	/// If the scan runs past the end, the setter clamps the index to the last item.
	/// </summary>
	private void findVertPageDown(int i)
	{
		var items = Items;
		float linkOverpan = _pane.ThumbnailView.RectHeight - _pane.ThumbnailView.Scale * _pane.LinkOverpan.Height;

		float col = items[i].RectTop;
		for (i++; i < items.Count; i++)
		{
			if (items[i].RectBottom - col > linkOverpan)
			{
				break;
			}
		}

		this.SelectedIndex = i;
	}

	internal override void AccumulateOffset(MouseArgs e)
	{
		if (e.Kind == MouseActions.LeftButtonDown)
		{
			this.TryActivate();
		}
		base.AccumulateOffset(e);
	}
}

/// <summary>
/// Drag handle that resizes a side panel: _params true targets the parameter panel, false the
/// outline panel.
/// </summary>
internal class PanelSplitter : LayoutItem, ITouchDestination
{
	private int _mouseX;
	private float _origSize;
	private FillerItem _target;
	private bool _params;

	internal PanelSplitter(bool paramsPanel)
	{
		_params = paramsPanel;
	}

	internal override int Level
	{
		get
		{
			return 6;
		}
	}

	internal override bool IsHitTestable
	{
		get { return true; }
	}

	internal override bool IsDraggable
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Only horizontal translation is enabled. The touch origin is converted by Scale /
	/// ScreenMetrics.ScaleFactor and rounded, then passed to the same drag methods the mouse uses.
	/// </summary>
	void ITouchDestination.StartManipulation(TouchManipulation m)
	{
		float factor = this.Scale / ScreenMetrics.ScaleFactor;
		m.Configuration.SupportedManipulations = Manipulations.TranslateX;

		this.StartDragging((int)(m.OriginX * factor + 0.5f));
	}

	void ITouchDestination.ProcessManipulation(TouchManipulation m)
	{
		if (m.End)
		{
			this.StopDragging();
			return;
		}

		float factor = this.Scale / ScreenMetrics.ScaleFactor;
		this.ContinueDragging((int)(m.OriginX * factor + 0.5f));
	}

	/// <summary>
	/// Mouse down, up and move act only on their first repeat, mapping to start, stop and continue
	/// drag.
	/// </summary>
	internal override void AccumulateOffset(MouseArgs e)
	{
		if (e.IsMouse)
		{
			switch (e.Kind)
			{
				case MouseActions.LeftButtonDown:
					if (e.IsFirstRepeat)
					{
						this.StartDragging(e.X);
						e.Handled = true;
					}
					break;
				case MouseActions.LeftButtonUp:
					if (e.IsFirstRepeat)
					{
						this.StopDragging();
						e.Handled = true;
					}
					break;
				case MouseActions.Move:
					if (e.IsFirstRepeat)
					{
						this.ContinueDragging(e.X);
						e.Handled = true;
					}
					break;
			}
		}

		base.AccumulateOffset(e);
	}

	internal override void DrawOverlay(float offsetX, float offsetY, RectF sectRect)
	{
		var bounds = this.Bounds;
		bounds.Offset(offsetX, offsetY);

		RectF r = sectRect;
		r.IntersectFast(ref bounds);
		if (!r.HasSpace)
		{
			return;
		}

		var pane = (C1FlexViewerPane)this.Host;
		var argb = pane.SplitterColor;

		if (argb.A != 0)
		{
			var brush = pane.SolidBrush;
			brush.SetColor(new ColorF(argb));
			pane.DeviceContext.FillRectangle(r, brush);
		}
	}

	/// <summary>
	/// Records the start x and the panel width at the start. It also turns off ItemsChangedEnabled
	/// on the thumbnail or outline view, whichever is active, until StopDragging turns it back on.
	/// StopDragging therefore needs a prior StartDragging to have set _target.
	/// </summary>
	private void StartDragging(int x)
	{
		_mouseX = x;
		var pane = (C1FlexViewerPane)this.Host;
		_origSize = _params ? pane.ParamPanelWidth : pane.OutlinePanelWidth;
		_target = pane.ThumbViewActive ? pane.ThumbnailView : pane.OutlineView;
		_target.ItemsChangedEnabled = false;
	}

	private void StopDragging()
	{
		_target.ItemsChangedEnabled = true;
		_target = null;
	}

	private void ContinueDragging(int x)
	{
		var pane = (C1FlexViewerPane)this.Host;
		// The delta is measured from the drag start rather than the last move, so rounding does
		// not build up; in mirrored layout (IsRightToLeft) it is negated.
		float delta = (x - _mouseX) / this.Scale;
		if (this.IsRightToLeft)
		{
			delta = -delta;
		}

		int width = pane.Width;
		int newWidth;

		// The outline panel grows with a positive delta when Near-aligned and shrinks otherwise,
		// with a minimum of 150. The cap is the pane width, minus a visible parameter panel, minus
		// 260, and it is applied after the minimum so it wins. For example, pane 1000, parameter
		// panel 200, start 300 and delta 600 give min(900, 540) = 540, and a 350-wide pane gives
		// 90.
		if (!_params)
		{
			newWidth = LayoutMath.RoundToInt(pane.OutlinePanelAlignment == FlexViewerPanelAlignment.Near ?
				_origSize + delta : _origSize - delta);
			if (newWidth < 150)
			{
				newWidth = 150;
			}
			if (pane.ParamPanelVisible)
			{
				width -= pane.ParamPanelWidth;
			}
			pane.OutlinePanelWidth = Math.Min(newWidth, width - 260);
			return;
		}

		// The parameter panel follows the same rules with a minimum of 120, subtracting the
		// outline panel's width when that panel is visible.
		newWidth = LayoutMath.RoundToInt(pane.ParamPanelAlignment == FlexViewerPanelAlignment.Near ?
			_origSize + delta : _origSize - delta);
		if (newWidth < 120)
		{
			newWidth = 120;
		}
		if (pane.OutlinePanelVisible)
		{
			width -= pane.OutlinePanelWidth;
		}
		pane.ParamPanelWidth = Math.Min(newWidth, width - 260);
	}
}
