/*
 * Builds one cell of the viewer pane's thumbnail list: a stack layout holding a page-number
 * element and a preview element, both sized from the pane's thumbnail settings. Mouse and touch
 * input on the cell goes through AccumulateOffset, where a click or tap hides the thumbnails and
 * sends the pane to the cell's target page. DrawContent paints the pressed or selected background
 * behind the two children. The page number draws a cached DirectWrite layout, and the preview
 * draws a bitmap kept on the OutlineItem; if there is no bitmap and the item has a resource
 * stream, the preview queues the cell with the pane. RenderPreview draws the page into an
 * offscreen Direct2D bitmap and stores a copy back on the OutlineItem.
 */
using System;
using System.Windows.Forms;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.DirectWrite;
using C1.Win.Bitmap;
using C1.Win.FlexViewer;
using C1.Win.Touch;

internal class ThumbnailItem : StackLayoutEngine
{
	private OutlineItem _document;

	/// <summary>
	/// Child order matters: PageNumber and Preview cast Items[0] and Items[1], so the page number
	/// must be added first and the preview second. SetPreviewSize runs last because it reads
	/// Preview, which exists only after the second Add.
	/// </summary>
	public ThumbnailItem(C1FlexViewerPane pane, OutlineItem document)
	{
		_document = document;
		var padding = pane.ThumbPadding;
		this.Insets.SetAll(padding.Left, padding.Top, padding.Right, padding.Bottom);
		this.ItemSpacing = pane.ThumbPageNumSpacing;

		var pageNum = new PageNumberElement(this);
		pageNum.Width = pane.ThumbPageNumSize.Width;
		pageNum.Height = pane.ThumbPageNumSize.Height;
		this.Items.Add(pageNum);

		this.Items.Add(new PreviewElement(this));

		var size = pane.ThumbPagePreviewSize;
		this.SetPreviewSize(size.Width, size.Height);
	}

	internal OutlineItem Document { get { return _document; } }

	internal PageNumberElement PageNumber { get { return (PageNumberElement)this.Items[0]; } }

	internal PreviewElement Preview { get { return (PreviewElement)this.Items[1]; } }

	/// <summary>
	/// The getter is true only while the cell's parent is a ThumbnailList whose SelectedIndex
	/// equals this document's TargetPageIndex. Setting false does nothing. Setting true selects
	/// this page in the parent list, and that setter scrolls it into view.
	/// </summary>
	internal new bool Alignment
	{
		get
		{
			var p = this.Parent as ThumbnailList;
			return p != null && p.SelectedIndex == _document.TargetPageIndex;
		}
		set
		{
			var p = this.Parent as ThumbnailList;
			if (value && p != null)
			{
				p.SelectedIndex = _document.TargetPageIndex;
			}
		}
	}

	internal override bool IsHitTestable
	{
		get { return true; }
	}

	internal override bool IsDraggable
	{
		get { return true; }
	}

	internal override bool HasMediumPriority
	{
		get { return true; }
	}

	internal override bool ClosesOnPress
	{
		get { return true; }
	}

	/// <summary>
	/// For a mouse, left button down activates the cell and, on the first repeat, sets Defaults.
	/// Button up clears it, a click hides the thumbnails and opens the target page, and every move
	/// is marked handled. For touch, only the first repeat of a Tap is acted on. The base handler
	/// runs afterwards in every case.
	/// </summary>
	internal override void AccumulateOffset(MouseArgs e)
	{
		if (e.IsMouse)
		{
			switch (e.Kind)
			{
				case MouseActions.LeftButtonDown:
					this.TryActivate();
					if (e.IsFirstRepeat)
					{
						this.Defaults = true;
						e.Handled = true;
					}
					break;
				case MouseActions.LeftButtonUp:
					if (e.IsFirstRepeat)
					{
						this.Defaults = false;
						e.Handled = true;
					}
					break;
				case MouseActions.Click:
					if (e.IsFirstRepeat)
					{
						var pane = (C1FlexViewerPane)this.Host;
						pane.ShowThumbnails = false;
						pane.SetCurrentPage(_document.TargetPageIndex);
						e.Handled = true;
					}
					break;
				case MouseActions.Move:
					e.Handled = true;
					break;
			}
		}
		else if (e.Kind == MouseActions.Tap && e.IsFirstRepeat)
		{
			// A tap first clears the list selection to -1. Defaults stays true while DoEvents
			// keeps pumping messages until the touch timestamp has moved on by the fixed amount,
			// so the cell can repaint in that state. Only then is Defaults cleared and the page
			// opened.
			var list = this.Parent as ThumbnailList;
			if (list != null)
			{
				list.SelectedIndex = -1;
			}

			this.Defaults = true;
			long timestamp = e.Timestamp;
			do
			{
				Application.DoEvents();
			}
			while (TouchProcessor.GetTimestamp() - timestamp < 3500000L);

			this.Defaults = false;
			var pane = (C1FlexViewerPane)this.Host;
			pane.ShowThumbnails = false;
			pane.SetCurrentPage(_document.TargetPageIndex);
			e.Handled = true;
		}
		base.AccumulateOffset(e);
	}

	internal void SetPageNumberSize(int width, int height)
	{
		var item = this.PageNumber;
		item.Width = width;
		item.Height = height;
	}

	internal void ReleaseLayout()
	{
		this.PageNumber.ReleaseTextLayout();
	}

	/// <summary>
	/// For 90-degree views the requested width and height are swapped. A 100x140 request under
	/// Rotation90Clockwise gives a preview 140 wide and 100 high, matching the swapped fit in
	/// RenderPreview.
	/// </summary>
	internal void SetPreviewSize(int width, int height)
	{
		var item = this.Preview;
		switch (_document.Pane.RotateView)
		{
			case FlexViewerRotateView.NoRotation:
			case FlexViewerRotateView.Rotation180:
				item.Width = width;
				item.Height = height;
				break;

			case FlexViewerRotateView.Rotation90Clockwise:
			case FlexViewerRotateView.Rotation90CounterClockwise:
				item.Width = height;
				item.Height = width;
				break;
		}
	}

	/// <summary>
	/// Nothing is painted unless the item has one of the flags in the mask or is the selected page.
	/// All fills are limited to the section rectangle intersected with the offset bounds.
	/// </summary>
	internal override void DrawContent(float offsetX, float offsetY, RectF sectRect)
	{
		var pressed = this.HasAnyFlag(2621440u);
		if (!pressed && !this.Alignment)
		{
			return;
		}

		var bounds = this.Bounds;
		bounds.Offset(offsetX, offsetY);

		RectF r = sectRect;
		r.IntersectFast(ref bounds);
		if (!r.HasSpace)
		{
			return;
		}

		var pane = (C1FlexViewerPane)this.Host;
		var dc = pane.DeviceContext;
		var brush = pane.SolidBrush;

		// Pressed cells get ThumbBackColorPressed. When Defaults is false and the hot colour is
		// not transparent, a second fill uses a rectangle shrunk by the scaled pad on each side,
		// leaving a pressed-colour border. At a scale factor of 1.5 that border is 7.5 wide. The
		// hot fill is nested in the pressed-alpha check, so a transparent pressed colour skips
		// both fills.
		if (pressed)
		{
			var argb = pane.ThumbBackColorPressed;
			if (argb.A != 0)
			{
				brush.SetColor(new ColorF(argb));
				dc.FillRectangle(r, brush);

				if (!this.Defaults && pane.ThumbBackColorHot.A != 0)
				{
					float pad = ScreenMetrics.ScaleFactor * -5f;
					bounds.Inflate(pad, pad);
					r.IntersectFast(ref bounds);
					if (r.HasSpace)
					{
						brush.SetColor(new ColorF(pane.ThumbBackColorHot));
						dc.FillRectangle(r, brush);
					}
				}
			}
		}
		else
		{
			var argb = pane.ThumbBackColorSelected;
			if (argb.A != 0)
			{
				brush.SetColor(new ColorF(argb));
				dc.FillRectangle(r, brush);
			}
		}
	}

	/// <summary>
	/// Draws the one-based page number centred in its box. The text layout is created on first draw
	/// and reused until ReleaseTextLayout disposes it. That happens on Dispose, on a host change
	/// and through the owner's ReleaseLayout, and the next draw then rebuilds it with the current
	/// font and size.
	/// </summary>
	internal class PageNumberElement : LayoutItem
	{
		private ThumbnailItem _owner;
		private TextLayout1 _textLayout;

		internal PageNumberElement(ThumbnailItem owner)
		{
			_owner = owner;
		}

		public override void Dispose()
		{
			base.Dispose();
			ReleaseTextLayout();
		}

		internal override void OnHostChanged()
		{
			base.OnHostChanged();
			ReleaseTextLayout();
		}

		internal void ReleaseTextLayout()
		{
			// The field is cleared before Dispose, so a later draw rebuilds the layout and never
			// reuses the disposed one.
			var l = _textLayout;
			if (l != null)
			{
				_textLayout = null;
				l.Dispose();
			}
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
			var dc = pane.DeviceContext;

			if (_textLayout == null)
			{
				var dw = pane.DWriteFactory;
				var font = pane.EffectiveThumbPageNumFont();
				// Point size is converted to 96-DPI units, so a 9 pt font gives 9 * 96 / 72 = 12.
				float fontSize = font.SizeInPoints * 96f / 72f;
				var cui = System.Globalization.CultureInfo.CurrentUICulture;

				using (var tf = dw.CreateTextFormat(
					font.FontFamily.Name,
					null,
					font.Bold ? FontWeight.Bold : FontWeight.Normal,
					font.Italic ? FontStyle.Italic : FontStyle.Normal,
					FontStretch.Normal,
					fontSize,
					cui.Name
					))
				{
					// TargetPageIndex is zero-based, so index 0 shows "1". The number is formatted
					// with the current UI culture, and the text is centred both across and down
					// the layout box.
					_textLayout = TextLayout1.Create(dw, (_owner.Document.TargetPageIndex + 1).ToString(cui), tf, this.ScaledWidth, this.ScaledHeight);
					_textLayout.SetTextAlignment(TextAlignment.Center);
					_textLayout.SetParagraphAlignment(ParagraphAlignment.Center);
				}
			}

			var brush = pane.SolidBrush;

			// The clip keeps the background and the text inside r, and it is popped at the end on
			// every path past the early return.
			dc.PushAxisAlignedClip(r, AntialiasMode.Aliased);

			var argb = pane.ThumbPageNumBackColor;
			if (argb.A != 0)
			{
				brush.SetColor(new ColorF(argb));
				dc.FillRectangle(r, brush);
			}

			argb = pane.ThumbPageNumForeColor;
			if (argb.A != 0)
			{
				// The device context is scaled up by Scale and the bounds are divided by it, so
				// the origin lands on the same device position. With Scale 2 and bounds.X 40, the
				// text is drawn at 20 under a 2x transform, which is 40 on screen. The transform
				// is reset to identity afterwards.
				float totalScale = this.Scale;
				dc.Transform = Matrix3x2.Scale(totalScale);
				bounds.Scale(1f / totalScale);

				brush.SetColor(new ColorF(argb));
				// Reading direction follows IsRightToLeft on each draw, so the cached layout can be reused
				// after a direction change.
				_textLayout.SetReadingDirection(!this.IsRightToLeft ? ReadingDirection.LeftToRight : ReadingDirection.RightToLeft);
				dc.DrawTextLayout(new Point2F(bounds.X, bounds.Y), _textLayout, brush, DrawTextOptions.None);

				dc.Transform = Matrix3x2.Identity;
			}

			dc.PopAxisAlignedClip();
		}
	}

	internal class PreviewElement : LayoutItem
	{
		private ThumbnailItem _owner;

		internal PreviewElement(ThumbnailItem owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Returns without rendering when the element's rounded size or the page size is zero. The
		/// scale fits the whole page into the bounds. A 612x792 page in 100x130 bounds gives
		/// min(0.163, 0.164) = 0.163. For 90-degree views the page width is fitted against the
		/// element height and the bitmap dimensions are swapped back, because SetPreviewSize
		/// already swapped the element.
		/// </summary>
		internal void RenderPreview()
		{
			var thumbState = _owner.Document;
			float docW = thumbState.PageWidth;
			float docH = thumbState.PageHeight;
			var bounds = this.Bounds;
			// Adding 0.5 before truncating rounds to the nearest pixel, so 99.6 becomes 100.
			int targetW = (int)(bounds.Width + 0.5f);
			int targetH = (int)(bounds.Height + 0.5f);
			if (targetW == 0 || targetH == 0 || docW == 0f || docH == 0f)
			{
				return;
			}

			var pane = (C1FlexViewerPane)this.Host;
			float scale = 0f;

			switch (pane.RotateView)
			{
				case FlexViewerRotateView.NoRotation:
				case FlexViewerRotateView.Rotation180:
					scale = Math.Min(bounds.Width / docW, bounds.Height / docH);
					break;

				case FlexViewerRotateView.Rotation90Clockwise:
				case FlexViewerRotateView.Rotation90CounterClockwise:
					scale = Math.Min(bounds.Height / docW, bounds.Width / docH);

					int t = targetW;
					targetW = targetH;
					targetH = t;
					break;
			}

			// Renders into a new 96-DPI premultiplied BGRA target bitmap cleared to PageFillColor.
			// If EndDraw reports failure, the bitmap is dropped and the document keeps whatever it
			// had. On success the bitmap is copied into a C1Bitmap, disposed, and the copy is
			// handed to Document.SetBitmap.
			var dc = pane.RenderTarget;
			var bitmapProperties = new BitmapProperties1(new PixelFormat(C1.Util.DX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Premultiplied), 96f, 96f, BitmapOptions.Target);
			var bitmap = Bitmap1.Create(dc, new Size2L(targetW, targetH), null, 0, bitmapProperties);

			dc.SetTarget(bitmap);
			dc.BeginDraw();
			dc.Clear(new ColorF(pane.PageFillColor));
			dc.Transform = Matrix3x2.Scale(scale);
			thumbState.Render(dc);
			dc.Transform = Matrix3x2.Identity;

			bool ok = dc.EndDraw(true);
			if (!ok)
			{
				bitmap.Dispose();
				bitmap = null;
			}

			dc.SetTarget(null);

			if (bitmap != null)
			{
				var wic = new C1Bitmap(pane.ImagingFactory);
				wic.Import(bitmap, dc, new RectL(targetW, targetH));
				bitmap.Dispose();
				_owner.Document.SetBitmap(wic);
			}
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
			var dc = pane.DeviceContext;
			var brush = pane.SolidBrush;

			dc.PushAxisAlignedClip(r, AntialiasMode.Aliased);

			var argb = pane.ThumbPageAreaBackColor;
			if (argb.A != 0)
			{
				brush.SetColor(new ColorF(argb));
				dc.FillRectangle(r, brush);
			}

			// With no bitmap, the clip is popped before the early return. The cell is queued for
			// rendering only if the document has a resource stream, so a document without one just
			// shows the background fill.
			var thumbState = _owner.Document;
			var bitmap = thumbState.GetD2DBitmap(dc);

			if (bitmap == null)
			{
				dc.PopAxisAlignedClip();

				if (thumbState.ResourceStream != null)
				{
					pane.EnqueueThumbWork(_owner);
				}

				return;
			}

			// composite transforms for rotated source page
			var t1 = Matrix3x2.Identity;
			var t2 = Matrix3x2.Identity;

			// factor starts as the page width and becomes the drawn page width in element units.
			// Bounds 120x130 with a 612x792 page give 612 * min(0.196, 0.164) ≈ 100.5, so x moves
			// right by (120 - 100.5) / 2 ≈ 9.75 to centre the page.
			float factor = thumbState.PageWidth;
			float d1 = bounds.Width;
			float d2 = bounds.Height;
			r.Offset(-bounds.Left, -bounds.Top);

			// For each view, t1 moves the origin to the corner the rotated page starts from and t2
			// holds the rotation. The bounds are rebased to the origin, with width and height
			// swapped for 90-degree views.
			switch (pane.RotateView)
			{
				case FlexViewerRotateView.NoRotation:
					factor *= Math.Min(bounds.Width / factor, bounds.Height / thumbState.PageHeight);
					t1 = Matrix3x2.Translation(bounds.Left, bounds.Top);
					bounds = new RectF(0, 0, d1, d2);
					break;
				case FlexViewerRotateView.Rotation90Clockwise:
					factor *= Math.Min(bounds.Height / factor, bounds.Width / thumbState.PageHeight);
					t1 = Matrix3x2.Translation(bounds.Right, bounds.Top);
					t2 = Matrix3x2.Rotation(90f);
					r = new RectF(r.Top, d1 - r.Right, r.Height, r.Width);
					bounds = new RectF(0, 0, d2, d1);
					break;
				case FlexViewerRotateView.Rotation90CounterClockwise:
					factor *= Math.Min(bounds.Height / factor, bounds.Width / thumbState.PageHeight);
					t1 = Matrix3x2.Translation(bounds.Left, bounds.Bottom);
					t2 = Matrix3x2.Rotation(-90f);
					r = new RectF(d2 - r.Bottom, r.Left, r.Height, r.Width);
					bounds = new RectF(0, 0, d2, d1);
					break;
				case FlexViewerRotateView.Rotation180:
					factor *= Math.Min(bounds.Width / factor, bounds.Height / thumbState.PageHeight);
					t1 = Matrix3x2.Translation(bounds.Right, bounds.Bottom);
					t2 = Matrix3x2.Rotation(180f);
					r = new RectF(d1 - r.Right, d2 - r.Bottom, d1, d2);
					bounds = new RectF(0, 0, d1, d2);
					break;
			}

			dc.Transform = Matrix3x2.Multiply(ref t2, ref t1);
			float x = bounds.Left;
			if (bounds.Width > factor)
			{
				x += (bounds.Width - factor) * .5f;
			}
			dc.DrawBitmap(bitmap, new RectF(x, bounds.Top, bounds.Width, bounds.Height),
				1f, BitmapInterpolationMode.Linear);
			// The bitmap is disposed straight after drawing, and each later draw fetches it again
			// from the document.
			bitmap.Dispose();

			dc.Transform = Matrix3x2.Identity;
			dc.PopAxisAlignedClip();
		}
	}
}
