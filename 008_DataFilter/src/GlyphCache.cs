/*
 * Draws small glyph bitmaps with GDI+ in caller-chosen colours and caches them: check boxes, radio
 * buttons, expand/collapse markers, spin arrows, filter and expression buttons, and operator
 * icons. GetImage is the entry point. It searches the shared _coloredIcons list for an entry whose
 * glyph, three colours and size all match. On a miss it builds a GlyphEntry and passes it to one
 * drawing routine chosen by the glyph, and that routine stores its bitmap in the entry's Image.
 * Operator glyphs instead load an embedded PNG and recolour it. Every entry stays in the list
 * until Dispose frees its bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;

/// <summary>
/// Owns every image it returns. A later request with the same key returns the same instance, so
/// callers must not dispose a returned Image themselves.
/// </summary>
internal class GlyphCache : IDisposable
{
    public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
    /// <summary>
    /// Only the managed path does any work. Each entry frees its bitmap and then the list is
    /// emptied, so a GetImage call made afterwards draws fresh bitmaps instead of finding disposed
    /// ones.
    /// </summary>
    protected virtual void Dispose(bool disposing)
	{
		if (disposing && _coloredIcons != null)
		{
			foreach (var icon in _coloredIcons)
			{
				icon.Dispose();
			}
			_coloredIcons.Clear();
		}
	}
	#region methods

	/// <summary>
	/// Returns a cached or newly drawn image for the glyph, colours and size given. The lookup is a
	/// linear scan of the list, so cost grows with the number of distinct combinations requested.
	/// Only IconSize reaches the arrow and expand/collapse routines, through GetGlyphParams; the
	/// other routines ignore it, though it still takes part in the cache key.
	/// </summary>
	public Image GetImage(Glyphs glyph, Color backColor, Color borderColor, Color internalColor, GlyphSize iconSize)
	{
		// Color equality also compares a colour's name and state, not just its ARGB value. A named
		// colour and Color.FromArgb with the same value therefore count as different keys, and
		// each gets its own bitmap.
		var coloredGlyph = _coloredIcons.FirstOrDefault(x => x.Glyph == glyph && x.BackColor == backColor && x.BorderColor == borderColor && x.InternalColor == internalColor && x.IconSize == iconSize);
		if (coloredGlyph != null) return coloredGlyph.Image;

		// The entry carries the requested key into the drawing routine, which fills in Image; the
		// entry is cached only after drawing.
		coloredGlyph = new GlyphEntry
		{
		    Glyph = glyph,
		    BackColor = backColor,
		    BorderColor = borderColor,
		    InternalColor = internalColor,
		    IconSize = iconSize
		};
		// The Disabled, Hot and Pressed variants of a glyph mostly share one routine, so they look
		// different only through the colours the caller passes. The rounded radio Hot and Pressed
		// states are the exception.
		switch (glyph)
		{
		case Glyphs.AddExpression:
			AddExpression(coloredGlyph);
			break;
		case Glyphs.CheckBoxChecked:
		case Glyphs.CheckBoxCheckedDisabled:
		case Glyphs.CheckBoxCheckedHot:
		case Glyphs.CheckBoxCheckedPressed:
			CheckBoxChecked(coloredGlyph);
			break;
		case Glyphs.CheckBoxIndeterminate:
		case Glyphs.CheckBoxIndeterminateDisabled:
		case Glyphs.CheckBoxIndeterminateHot:
		case Glyphs.CheckBoxIndeterminatePressed:
			CheckBoxIndeterminate(coloredGlyph);
			break;
		case Glyphs.CheckBoxRoundedChecked:
		case Glyphs.CheckBoxRoundedCheckedDisabled:
		case Glyphs.CheckBoxRoundedCheckedHot:
		case Glyphs.CheckBoxRoundedCheckedPressed:
			CheckBoxRoundedChecked(coloredGlyph);
			break;
		case Glyphs.CheckBoxRoundedIndeterminate:
		case Glyphs.CheckBoxRoundedIndeterminateDisabled:
		case Glyphs.CheckBoxRoundedIndeterminateHot:
		case Glyphs.CheckBoxRoundedIndeterminatePressed:
			CheckBoxRoundedIndeterminate(coloredGlyph);
			break;
		case Glyphs.CheckBoxRoundedUnchecked:
		case Glyphs.CheckBoxRoundedUncheckedDisabled:
		case Glyphs.CheckBoxRoundedUncheckedHot:
		case Glyphs.CheckBoxRoundedUncheckedPressed:
			CheckBoxRoundedUnchecked(coloredGlyph);
			break;
		case Glyphs.CheckBoxUnchecked:
		case Glyphs.CheckBoxUncheckedDisabled:
		case Glyphs.CheckBoxUncheckedHot:
		case Glyphs.CheckBoxUncheckedPressed:
			CheckBoxUnchecked(coloredGlyph);
			break;
		case Glyphs.ClearFilter:
			ClearFilter(coloredGlyph);
			break;
		case Glyphs.Collapsed:
		case Glyphs.CollapsedHot:
		case Glyphs.CollapsedPressed:
			Collapsed(coloredGlyph);
			break;
		case Glyphs.CollapsedArrow:
		case Glyphs.CollapsedArrowHot:
		case Glyphs.CollapsedArrowPressed:
			CollapsedArrow(coloredGlyph);
			break;
		case Glyphs.DragExpression:
			DragExpression(coloredGlyph);
			break;
		case Glyphs.Expanded:
		case Glyphs.ExpandedHot:
		case Glyphs.ExpandedPressed:
			Expanded(coloredGlyph);
			break;
		case Glyphs.ExpandedArrow:
		case Glyphs.ExpandedArrowHot:
		case Glyphs.ExpandedArrowPressed:
			ExpandedArrow(coloredGlyph);
			break;
		case Glyphs.RadioChecked:
		case Glyphs.RadioCheckedDisabled:
		case Glyphs.RadioCheckedHot:
		case Glyphs.RadioCheckedPressed:
			RadioChecked(coloredGlyph);
			break;
		case Glyphs.RadioUnchecked:
		case Glyphs.RadioUncheckedDisabled:
		case Glyphs.RadioUncheckedHot:
		case Glyphs.RadioUncheckedPressed:
			RadioUnchecked(coloredGlyph);
			break;
		case Glyphs.RadioRoundedChecked:
		case Glyphs.RadioRoundedCheckedDisabled:
			RadioRoundedChecked(coloredGlyph);
			break;
		// The Hot and Pressed checked states of the rounded radio have routines of their own,
		// which differ from RadioRoundedChecked only in the size of the inner dot.
		case Glyphs.RadioRoundedCheckedHot:
			RadioRoundedCheckedHot(coloredGlyph);
			break;
		case Glyphs.RadioRoundedCheckedPressed:
			RadioRoundedCheckedPressed(coloredGlyph);
			break;
		case Glyphs.RadioRoundedUnchecked:
		case Glyphs.RadioRoundedUncheckedDisabled:
		case Glyphs.RadioRoundedUncheckedHot:
		case Glyphs.RadioRoundedUncheckedPressed:
			RadioRoundedUnchecked(coloredGlyph);
			break;
		case Glyphs.SpinArrowDown:
			SpinArrowDown(coloredGlyph);
			break;
		case Glyphs.SpinArrowUp:
			SpinArrowUp(coloredGlyph);
			break;
		case Glyphs.RemoveExpression:
			RemoveExpression(coloredGlyph);
			break;

		// Operator glyphs are not drawn. The enum name becomes the resource file name, so
		// Glyphs.Contains loads a resource ending in ".Contains.png".
		case Glyphs.IsOneOf:
		case Glyphs.StartsWith:
		case Glyphs.GreaterThanOrEqual:
		case Glyphs.LessThanOrEqual:
		case Glyphs.EndsWith:
		case Glyphs.Equal:
		case Glyphs.EqualText:
		case Glyphs.GreaterThan:
		case Glyphs.LessThan:
		case Glyphs.NotEqual:
		case Glyphs.NotEqualText:
		case Glyphs.Contains:
			var glyphName = coloredGlyph.Glyph.ToString();
			ImageForExpression(glyphName, coloredGlyph);
			break;
		}
		// A glyph not listed in the switch leaves Image null, yet the entry is still added. Later
		// requests with the same key then find it and return null as well.
		if (coloredGlyph != null)
		{
			_coloredIcons.Add(coloredGlyph);
		}

		return coloredGlyph?.Image;
	}

	#region draw checkbox
	/// <summary>
	/// Fills the whole square with BackColor, then outlines it in BorderColor.
	/// </summary>
	private static void CheckBoxUnchecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(13);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				// Shrinking the rectangle by the pen width keeps the right and bottom edges inside
				// the bitmap. With size 13 and width 1, the outline spans pixels 0 to 12.
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void CheckBoxIndeterminate(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(13);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				var limit = Libs.GetSize(5);
				// Centres the filled square. With unscaled values 13 and 5, integer division gives
				// 6 - 2 = 4, so the square covers pixels 4 to 8.
				var offset = size / 2 - limit / 2;
				g.FillRectangle(brush, offset, offset, limit, limit);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void CheckBoxChecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(13);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// The check mark is a two-segment polyline drawn with anti-aliasing and a fixed 1.0
			// width, so its stroke does not go through Libs.GetSize.
			using (var internalPen = new Pen(coloredGlyph.InternalColor, 1.0f))
			{
				var point1 = new Point(Libs.GetSize(2), Libs.GetSize(6));
				var point2 = new Point(Libs.GetSize(5), Libs.GetSize(9));
				var point3 = new Point(Libs.GetSize(10), Libs.GetSize(3));
				g.DrawLines(internalPen, new[] { point1, point2, point3 });
			}
		}
		coloredGlyph.Image = icon;
	}
	#endregion

	#region draw rounded checkbox
	/// <summary>
	/// Fills the outline that DrawUtil.CreatePath builds for the full square with BackColor. It
	/// then fills DrawUtil's border path of thickness 1 in BorderColor over it; the border is a
	/// filled path rather than a pen stroke.
	/// </summary>
	private static void CheckBoxRoundedUnchecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			var rect = new Rectangle(0,0,size, size);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				using (var path = DrawUtil.CreatePath(Corners.All, false, rect))
				{
					g.FillPath(brush, path);
				}
			}
			using (var brush = new SolidBrush(coloredGlyph.BorderColor))
			{
				using (var path = DrawUtil.CreateBorderPath(Corners.All, false, rect, new Thickness(1)))
				{
					g.FillPath(brush, path);
				}
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void CheckBoxRoundedIndeterminate(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			var rect = new Rectangle(0, 0, size, size);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				using (var path = DrawUtil.CreatePath(Corners.All, false, rect))
				{
					g.FillPath(brush, path);
				}
			}
			using (var brush = new SolidBrush(coloredGlyph.BorderColor))
			{
				using (var path = DrawUtil.CreateBorderPath(Corners.All, false, rect, new Thickness(1)))
				{
					g.FillPath(brush, path);
				}
			}
			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				g.FillRectangle(brush, new Rectangle(6, 9, 8, 2));
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void CheckBoxRoundedChecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			var rect = new Rectangle(0, 0, size, size);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				using (var path = DrawUtil.CreatePath(Corners.All, false, rect))
				{
					g.FillPath(brush, path);
				}
			}
			using (var brush = new SolidBrush(coloredGlyph.BorderColor))
			{
				using (var path = DrawUtil.CreateBorderPath(Corners.All, false, rect, new Thickness(1)))
				{
					g.FillPath(brush, path);
				}
			}
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (var internalPen = new Pen(coloredGlyph.InternalColor, 1.0f))
			{
				// Same check-mark shape as the square box, moved and widened for the 20-unit
				// canvas.
				var point1 = new Point(Libs.GetSize(5), Libs.GetSize(10));
				var point2 = new Point(Libs.GetSize(8), Libs.GetSize(13));
				var point3 = new Point(Libs.GetSize(14), Libs.GetSize(7));
				g.DrawLines(internalPen, new[] { point1, point2, point3 });
			}
		}
		coloredGlyph.Image = icon;
	}
	#endregion

	#region draw radio button
	/// <summary>
	/// The ellipse is inset by the pen width on the right and bottom so the anti-aliased border is
	/// not clipped at the bitmap edge.
	/// </summary>
	private static void RadioUnchecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(12);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.HighQuality;
			var lineWidth = Libs.GetSize(1);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillEllipse(brush, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawEllipse(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void RadioChecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(12);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.HighQuality;
			var lineWidth = Libs.GetSize(1);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillEllipse(brush, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawEllipse(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}

			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				var indicatorSize = Libs.GetSize(5);
				// The extra subtraction re-centres the dot on the inset ellipse. With unscaled
				// values the outer circle spans 0 to 11 (centre 5.5), and 6 - 2 - 1 = 3 puts the
				// 5-unit dot at 3 to 8, also centred at 5.5.
				var location = (size / 2) - (indicatorSize / 2) - Libs.GetSize(1);
				g.FillEllipse(brush, location, location, indicatorSize, indicatorSize);
			}
		}
		coloredGlyph.Image = icon;
	}
	#endregion

	#region draw rounded radio button
	private static void RadioRoundedUnchecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.HighQuality;
			var lineWidth = Libs.GetSize(1);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillEllipse(brush, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawEllipse(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void RadioRoundedChecked(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.HighQuality;
			var lineWidth = Libs.GetSize(1);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillEllipse(brush, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawEllipse(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				var indicatorSize = Libs.GetSize(9);
				// With unscaled values the outer circle spans 0 to 19 (centre 9.5). Here 10 - 4 -
				// 1 = 5 places the 9-unit dot at 5 to 14, centred the same way.
				var location = (size / 2) - (indicatorSize / 2) - lineWidth;
				g.FillEllipse(brush, location, location, indicatorSize, indicatorSize);
			}
		}
		coloredGlyph.Image = icon;
	}
	#endregion

	#region draw rounded radio button when hot or pressed
	private static void RadioRoundedCheckedPressed(GlyphEntry coloredGlyph)
	{

		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.HighQuality;
			var lineWidth = Libs.GetSize(1);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillEllipse(brush, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawEllipse(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				// Smaller dot than the normal checked state: with a 7-unit dot, 10 - 3 - 1 = 6
				// gives 6 to 13, still centred at 9.5.
				var indicatorSize = Libs.GetSize(7);
				var location = (size / 2) - (indicatorSize / 2) - lineWidth;
				g.FillEllipse(brush, location, location, indicatorSize, indicatorSize);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void RadioRoundedCheckedHot(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(20);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.HighQuality;
			var lineWidth = Libs.GetSize(1);
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillEllipse(brush, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawEllipse(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				// Larger dot than the normal checked state: with an 11-unit dot, 10 - 5 - 1 = 4
				// gives 4 to 15, centred at 9.5.
				var indicatorSize = Libs.GetSize(11);
				var location = (size / 2) - (indicatorSize / 2) - lineWidth;
				g.FillEllipse(brush, location, location, indicatorSize, indicatorSize);
			}
		}
		coloredGlyph.Image = icon;
	}
	#endregion

	#region Draw arrow
	private static void ExpandedArrow(GlyphEntry coloredGlyph)
	{
		// values[0] is the canvas size and values[1] the stroke width, both from GetGlyphParams.
		// No background or border is painted, so the area outside the stroke stays transparent.
		var values = coloredGlyph.GetGlyphParams();
		var size = Libs.GetSize(values[0]);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.SmoothingMode = SmoothingMode.HighQuality;

			var borderSize = Libs.GetSize(values[1]);
			var mid = size / 2;
			var middle = size / 4;
			using (var internalPen = new Pen(coloredGlyph.InternalColor, borderSize))
			{
				var pointTop = new Point(0, middle);
				// Traced for the small size (9 and 1, GetSize unchanged): mid = 4 and middle = 2,
				// giving points (0,2), (4,6), (8,2). That is a V opening upward with its point at
				// the bottom; size % 2 nudges the apex right for odd sizes.
				var pointMid = new Point(mid + (size % 2) - borderSize, mid + middle);
				var pointBottom = new Point(size - borderSize, middle);
				g.DrawLines(internalPen, new[] { pointTop, pointMid, pointBottom });
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void Expanded(GlyphEntry coloredGlyph)
	{
		var values = coloredGlyph.GetGlyphParams();
		var size = Libs.GetSize(values[0]);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}

			// values[1] is the stroke width, and values[2] and values[3] are where the horizontal
			// bar starts and ends. The bar is drawn at half height over a bordered square.
			lineWidth = Libs.GetSize(values[1]);
			var point1 = Libs.GetSize(values[2]);
			var point2 = size / 2;
			using (var borderPen = new Pen(coloredGlyph.InternalColor, lineWidth))
			{
				g.DrawLine(borderPen, point1, point2, Libs.GetSize(values[3]), point2);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void CollapsedArrow(GlyphEntry coloredGlyph)
	{
		var values = coloredGlyph.GetGlyphParams();
		var size = Libs.GetSize(values[0]);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.SmoothingMode = SmoothingMode.HighQuality;

			var borderSize = Libs.GetSize(values[1]);
			var mid = size / 2;
			var middle = size / 4;
			using (var internalPen = new Pen(coloredGlyph.InternalColor, borderSize))
			{
				var pointTop = new Point(0, mid + middle);
				// Mirror of ExpandedArrow. For size 9 the points are (0,6), (4,2), (8,6), an
				// inverted V with its point at the top.
				var pointMid = new Point(mid + (size % 2) - borderSize, middle);
				var pointBottom = new Point(size - borderSize, mid + middle);
				g.DrawLines(internalPen, new[] { pointTop, pointMid, pointBottom });
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void Collapsed(GlyphEntry coloredGlyph)
	{
		var values = coloredGlyph.GetGlyphParams();
		var size = Libs.GetSize(values[0]);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}

			lineWidth = Libs.GetSize(values[1]);
			var point1 = Libs.GetSize(values[2]);
			var point2 = size / 2;
			using (var borderPen = new Pen(coloredGlyph.InternalColor, lineWidth))
			{
				g.DrawLine(borderPen, point1, point2, Libs.GetSize(values[3]), point2);
				// Draws the same span vertically at half width, turning the bar into a cross.
				g.DrawLine(borderPen, point2, point1, point2, Libs.GetSize(values[3]));
			}
		}
		coloredGlyph.Image = icon;
	}

	#endregion

	#region draw number spin arrow
	/// <summary>
	/// Draws the up arrow first, then flips that bitmap vertically in place, so both arrows share
	/// one shape.
	/// </summary>
	private static void SpinArrowDown(GlyphEntry coloredGlyph)
	{
		SpinArrowUp(coloredGlyph);
		coloredGlyph.Image.RotateFlip(RotateFlipType.RotateNoneFlipY);
	}

	private static void SpinArrowUp(GlyphEntry coloredGlyph)
	{
		var spinSize = new Size(8, 4);
		spinSize = Libs.GetSize(spinSize);

		var icon = new Bitmap(spinSize.Width, spinSize.Height, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.SmoothingMode = SmoothingMode.HighQuality;

			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				// Triangle whose base is the full bottom edge and whose apex is the top centre.
				var point0 = new Point(0, icon.Height);
				var point1 = new Point(icon.Width, icon.Height);
				var point2 = new Point(icon.Width / 2, 0);
				g.FillPolygon(brush, new[] { point0, point1, point2 });
			}
		}
		coloredGlyph.Image = icon;
	}

	#endregion

	#region Draw filter and expression buttons
	/// <summary>
	/// Traces an outline in BorderColor through the listed points with a default-width pen, then
	/// draws an X in InternalColor from 6 to 12 over its lower right.
	/// </summary>
	private static void ClearFilter(GlyphEntry coloredGlyph)
	{
		var glyphSize = new Size(13, 13);
		glyphSize = Libs.GetSize(glyphSize);

		var icon = new Bitmap(glyphSize.Width, glyphSize.Height, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.SmoothingMode = SmoothingMode.HighQuality;

			using (var borderPen = new Pen(coloredGlyph.BorderColor))
			{
				var point0 = new Point(0, 0);
				var point1 = new Point(Libs.GetSize(10), 0);
				var point2 = new Point(Libs.GetSize(10), Libs.GetSize(1));
				var point3 = new Point(Libs.GetSize(7), Libs.GetSize(4));
				g.DrawLine(borderPen, point0, point1);
				g.DrawLine(borderPen, point1, point2);
				g.DrawLine(borderPen, point2, point3);
				var point4 = new Point(Libs.GetSize(4), Libs.GetSize(10));
				var point5 = new Point(Libs.GetSize(5), Libs.GetSize(10));
				g.DrawLine(borderPen, point4, point5);
				var point6 = new Point(Libs.GetSize(4), Libs.GetSize(5));
				var point7 = new Point(0, Libs.GetSize(1));
				g.DrawLine(borderPen, point6, point4);
				g.DrawLine(borderPen, point7, point6);
				g.DrawLine(borderPen, point0, point7);
			}
			// A fixed 1.55 stroke width, not scaled through Libs.GetSize.
			using (var borderPen = new Pen(coloredGlyph.InternalColor, 1.55f))
			{
				var location = Libs.GetSize(6);
				var size = Libs.GetSize(12);
				g.DrawLine(borderPen, location, location, size, size);
				g.DrawLine(borderPen, location, size, size, location);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void RemoveExpression(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(15);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			lineWidth = Libs.GetSize(2);
			using (var internalPen = new Pen(coloredGlyph.InternalColor, lineWidth))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				g.SmoothingMode = SmoothingMode.HighQuality;
				var start = Libs.GetSize(3);
				var end = Libs.GetSize(11);
				// The two diagonals span 3 to 11 inside the 15-unit square, leaving the same
				// margin on every side.
				g.DrawLine(internalPen, start, start, end, end);
				g.DrawLine(internalPen, end, start, start, end);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void AddExpression(GlyphEntry coloredGlyph)
	{
		var size = Libs.GetSize(16);
		var icon = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			lineWidth = Libs.GetSize(2);
			using (var internalPen = new Pen(coloredGlyph.InternalColor, lineWidth))
			{
				var start = Libs.GetSize(3);
				var mid = Libs.GetSize(8);
				var end = Libs.GetSize(13);
				// A plus sign: both bars run from 3 to 13 and cross at 8, the middle of the
				// 16-unit square.
				g.DrawLine(internalPen, start, mid, end, mid);
				g.DrawLine(internalPen, mid, start, mid, end);
			}
		}
		coloredGlyph.Image = icon;
	}

	private static void DragExpression(GlyphEntry coloredGlyph)
	{
		var height = Libs.GetSize(18);
		var width = Libs.GetSize(11);
		var icon = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
		using (var g = Graphics.FromImage(icon))
		{
			using (var brush = new SolidBrush(coloredGlyph.BackColor))
			{
				g.FillRectangle(brush, 0, 0, icon.Width, icon.Height);
			}
			var lineWidth = Libs.GetSize(1);
			using (var borderPen = new Pen(coloredGlyph.BorderColor, lineWidth))
			{
				g.DrawRectangle(borderPen, 0, 0, icon.Width - lineWidth, icon.Height - lineWidth);
			}
			lineWidth = Libs.GetSize(3);
			using (var brush = new SolidBrush(coloredGlyph.InternalColor))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				g.SmoothingMode = SmoothingMode.HighQuality;

				// Three dots spaced at quarter heights. With unscaled values the radius is 3 / 2 =
				// 1 and the quarter height is 18 / 4 = 4, so the dots start at x = 4 and y = 3, 7
				// and 11 and run down the centre of the 11-wide bitmap.
				var radius = lineWidth / 2;

				var yLocation = height / 4;
				var xLocation = (width / 2) - radius;
				var yLocation2 = yLocation - radius;
				var yLocation3 = 2 * yLocation - radius;
				var yLocation4 = 3 * yLocation - radius;

				g.FillEllipse(brush, xLocation, yLocation2, lineWidth, lineWidth);
				g.FillEllipse(brush, xLocation, yLocation3, lineWidth, lineWidth);
				g.FillEllipse(brush, xLocation, yLocation4, lineWidth, lineWidth);

			}
		}
		coloredGlyph.Image = icon;
	}

	#endregion

	#region Draw Expression
	private void ImageForExpression(string imageName, GlyphEntry coloredGlyph)
	{
		var current = coloredGlyph;
		// This lookup matches on the glyph alone. Any earlier entry for the same operator,
		// whatever its colours or size, supplies the pixels to recolour, so the embedded PNG is
		// read only once per operator.
		var glyph = _coloredIcons.FirstOrDefault(x => x.Glyph == current.Glyph);
		if (glyph != null)
		{
			coloredGlyph.Image = Colored(glyph.Image, coloredGlyph.InternalColor);
               return;
		}
		// The loaded bitmap is needed only as the source for recolouring and is disposed once the
		// tinted copy exists.
		using (Image image = GetImage(imageName + ".png"))
		{
			coloredGlyph.Image = Colored(image, coloredGlyph.InternalColor);
		}
	}

	/// <summary>
	/// Returns a new 32bpp ARGB bitmap of the same size in which every pixel's colour channels are
	/// replaced by the given colour and its alpha is kept. The image's shape therefore survives as
	/// a solid silhouette.
	/// </summary>
	private static Image Colored(Image image, Color color)
	{
		var width = image.Width;
		var height = image.Height;
		// Bytes per pixel come from the format size, 32 bits / 8 = 4, so a 16 by 16 image needs
		// 1024 bytes. At 32 bits per pixel each row fills exactly width × 4 bytes, so the locked
		// data is copied in one block.
		var imageSize = width * height * Image.GetPixelFormatSize(PixelFormat.Format32bppArgb) / 8;
		var buffer = new byte[imageSize];
		// Redrawing into a known format fixes the byte layout before the pixels are read, whatever
		// format the source used.
		var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
		using (var g = Graphics.FromImage(bitmap))
		{
			g.DrawImage(image, 0, 0, width, height);
		}
		var bmpData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		Marshal.Copy(bmpData.Scan0, buffer, 0, imageSize);
		bitmap.UnlockBits(bmpData);
		bitmap.Dispose();
		// In-memory 32bpp ARGB stores each pixel as blue, green, red, alpha. Only the first three
		// bytes are overwritten; index + 3, the alpha, is left as it was.
		for (var index = 0; index < imageSize; index += 4)
		{
			buffer[index] = color.B; // Blue
			buffer[index + 1] = color.G; // Green
			buffer[index + 2] = color.R; // Red
		}
		// A second bitmap receives the edited bytes, so the buffer's contents become the returned
		// image.
		var updatedBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
		var updatedData = updatedBitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
		Marshal.Copy(buffer, 0, updatedData.Scan0, imageSize);
		updatedBitmap.UnlockBits(updatedData);
		return updatedBitmap;
	}

	private static Image GetImage(string fileName)
	{
		var resource = GetResource(fileName);
		Image image;
		using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
		using (var loaded = Image.FromStream(stream))
		{
			// GDI+ requires the stream behind Image.FromStream to stay open while the image is in
			// use. Copying into a new Bitmap lets the stream and the loaded image be disposed
			// straight away.
			image = new Bitmap(loaded);
		}
		return image;
	}

	private static string GetResource(string name)
	{
		var assembly = Assembly.GetExecutingAssembly();
		// The leading dot makes the match cover a whole name segment. "Equal.png" becomes
		// ".Equal.png", so it does not match a resource ending in "NotEqual.png".
		name = "." + name;
		var resources = assembly.GetManifestResourceNames();
		var findResource = string.Empty;
		for (var index = 0; index < resources.Length; index++)
		{
			findResource = resources[index];
			// Returns the first name that matches, ignoring case, in the order the assembly lists
			// its resources; if none matches, the loop ends and an empty string is returned.
			if (findResource.EndsWith(name, StringComparison.OrdinalIgnoreCase))
			{
				return findResource;
			}
		}
		return string.Empty;
	}

	#endregion

	#endregion

	#region fields

	/// <summary>
	/// Holds every entry created by GetImage. It is only added to, never trimmed, until Dispose
	/// clears it.
	/// </summary>
	private readonly List<GlyphEntry> _coloredIcons = new List<GlyphEntry>();

	#endregion

	/// <summary>
	/// One cache record: the key fields used for lookup and the bitmap drawn for them. Disposing
	/// the entry releases that bitmap.
	/// </summary>
	private class GlyphEntry : IDisposable
	{
		#region properties

		public Glyphs Glyph { get; set; }
		public Image Image { get; set; }
		public Color BackColor { get; set; }
		public Color BorderColor { get; set; }
		public Color InternalColor { get; set; }
		public GlyphSize IconSize { get; set; }

		#endregion
		/// <summary>
		/// Returns the drawing parameters for the arrow and expand/collapse glyphs at the entry's
		/// IconSize. It returns null for any other glyph or size.
		/// </summary>
		public int[] GetGlyphParams()
		{
			switch (Glyph)
			{
			case Glyphs.Collapsed:
			case Glyphs.CollapsedHot:
			case Glyphs.CollapsedPressed:
			case Glyphs.Expanded:
			case Glyphs.ExpandedHot:
			case Glyphs.ExpandedPressed:
			{
				// For the boxed markers, the first value (canvas size) comes from GlyphFactory.
				// The rest are stroke width, bar start and bar end, which grow with size: 1, 2, 6
				// for small and 2, 4, 16 for large.
				var glyphSize = GlyphFactory.GetGlyphValues(IconSize);
				switch (IconSize)
				{
				case GlyphSize.Small:
					return new[] { glyphSize, 1, 2, 6 };
				case GlyphSize.Medium:
					return new[] { glyphSize, 2, 3, 11 };
				case GlyphSize.Large:
					return new[] { glyphSize, 2, 4, 16 };
				default:
					return null;
				}
			}
			case Glyphs.CollapsedArrow:
			case Glyphs.CollapsedArrowHot:
			case Glyphs.CollapsedArrowPressed:
			case Glyphs.ExpandedArrow:
			case Glyphs.ExpandedArrowHot:
			case Glyphs.ExpandedArrowPressed:
				// For the arrow glyphs the canvas size and stroke width are fixed here: 9 and 1,
				// 13 and 1, or 19 and 2.
				switch (IconSize)
				{
				case GlyphSize.Small:
					return new[] { 9, 1 };
				case GlyphSize.Medium:
					return new[] { 13, 1 };
				case GlyphSize.Large:
					return new[] { 19, 2 };
				}
				break;
			}

			return null;
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Releases the bitmap and clears the reference, so calling Dispose a second time finds
		/// null and does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Image?.Dispose();
				Image = null;
			}
		}
	}
}
