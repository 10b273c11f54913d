/*
 * Renders a group header tab: an HTML caption cell and, for the Office2007 and Office2016 tab
 * styles, a second cell holding a slanted edge drawn by TabEdgeElement. Layout sizes the caption
 * to its content plus 12 px and gives the remaining width to the edge, or lets the caption fill
 * the whole width when there is no edge. UpdateHotState copies the group item's selection into the
 * hot flag of both parts and marks the panel dirty only when that flag changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using C1.Framework;
using C1.Framework.Html;
using HtmlElement = C1.Framework.Html.HtmlElement;
using System.Linq;

// ignore variables inheritance warnings
#pragma warning disable 0108
#pragma warning disable 0114

namespace C1.Win.Schedule
{
	internal class ScheduleGroupTabPanel : GridPanel
	{
		C1Schedule sc;
		ScheduleGroupItem _item;
		TabEdgeElement _arrow;
		HtmlElement _tab;

		internal ScheduleGroupTabPanel(string group, ScheduleGroupItem item, Style tabStyle, Style panelStyle )
			: this(group,item,tabStyle,panelStyle,GroupTabStyle.FullWidth)
		{
		}

		internal ScheduleGroupTabPanel(string group, ScheduleGroupItem item, Style tabStyle, Style panelStyle, GroupTabStyle tabStyleType ): base ( 1, 2 )
		{
			HitTestable = true;
			this._item = item;
			this.sc = _item.Scheduler;
			RightToLeft = sc.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
			// color
			Style = new Style();
			Style.BackColor = panelStyle.BackColor;
			// style
			Style tabS = tabStyle.Clone();
			// Only the Office2007 and Office2016 styles get the edge element; for the others,
			// column 1 is collapsed to zero width.
			if (tabStyleType == GroupTabStyle.Office2007 || tabStyleType == GroupTabStyle.Office2016)
			{
				this._arrow = new TabEdgeElement(tabStyle.Clone(), RightToLeft);

				this[0, 1].Element = _arrow;

				_tab = new HtmlElement(tabS, RightToLeft);
			}
			else
			{
				_tab = new HtmlElement(tabS, false);
				Columns[1].Width = 0;
			}

			// html
			_tab.Connected = true;
			_tab.Html = group;
			this[0, 0].Element = _tab;

			// check hot
			UpdateHotState();

		}

		public override void Layout(Graphics graphics)
		{

			if ( this.Width > 0 )
			{
				if (this._arrow == null)
					Columns[0].Width = this.Width;
				else
				{
					// Measures the caption first so its natural width is known, then widens it by
					// 12 px but leaves at least 1 px for the edge. For example, a 80 px caption in
					// a 200 px panel becomes 92 px and the edge gets 108 px.
					Rows[0].Width = -1;
					_tab.Layout(graphics);
					_tab.SetWidth(Math.Min(_tab.Width + 12, this.Width - 1));
					Columns[1].Width = this.Width - _tab.Width;
				}
			}
			
			// fill ruler height for time line
			if (this.Height > 0 && sc.ViewType == ScheduleViewEnum.TimeLineView)
			{
				// In the time line view, the tab is stretched to the panel's full height.
				_tab.Height = this.Height;
			}
			base.Layout (graphics);
		}

		#region Implementation

		internal void UpdateHotState ()
		{
			// Compares before assigning, so a repeated call with an unchanged selection does not
			// trigger a redraw.
			bool flag = _tab.IsHot != _item.IsSelected;
			_tab.IsHot = _item.IsSelected;
			if (this._arrow != null)
			{
				_arrow.IsHot = _item.IsSelected;
			}
			if ( flag )
				SetDirty( true );
		}

		#endregion

	}

	/// <summary>
	/// Draws a sloped tab edge toward the right or left end of its bounds, on top of a 3 px strip
	/// along the bottom.
	/// </summary>
	internal class TabEdgeElement : Element
	{
		private bool rightSide;

		internal TabEdgeElement(Style style, bool rightSide)
			: base(style)
		{
			this.rightSide = rightSide;
			this.SetFlags(ElementFlags.Selectable, false);
		}

		public override void RenderContent(Graphics graphics, Rectangle r)
		{
			if (r.Width > 0 && r.Height > 0)
			{
				int x1 = r.Left;
				int y1 = r.Top;
				// The slope is square-ish: its width is the height minus 3, capped by the element
				// width and at least 1. For example, a 20 x 50 element gives w = 17, so on the
				// right side x2 = r.Right - 16.
				int w = Math.Max(1, Math.Min(this.Height - 3, this.Width));
				int x2 = rightSide ? r.Right - w + 1 : x1;
				int y2 = r.Bottom - 3;
				int x3 = x2 + w - 1;

				Brush brush = this.RenderStyle.BackBrushProvider.GetBrush(r);

				if (w > 1)
				{
					if (brush != null)
					{

						// The right-angle corner sits at the bottom right for the right side and
						// at the bottom left otherwise, so the slope rises toward the outer edge.
						if (rightSide)
							graphics.FillPolygon(brush, new Point[] { new Point(x2, y2), new Point(x3, y1), new Point(x3, y2) });
						else
							graphics.FillPolygon(brush, new Point[] { new Point(x2, y1), new Point(x2, y2), new Point(x3, y2) });

						graphics.FillRectangle(brush, x1, y2, this.Width, 3);
					}

					using (Pen p = new Pen(this.RenderStyle.BorderBrush, 1.0f))
					{
						if (rightSide)
						{
							graphics.DrawLine(p, x2 - 1, y2, x3, y1);
							graphics.DrawLine(p, r.Left, y2, x2, y2);
							graphics.DrawLine(p, r.Left, y2, r.Left, r.Bottom);
						}
						else
						{
							graphics.DrawLine(p, x2 - 1, y1, x3, y2);
							graphics.DrawLine(p, x3, y2, r.Right - 1, y2);
							graphics.DrawLine(p, r.Right - 1, y2, r.Right - 1, r.Bottom);
						}
					}
				}
				else
				{
					// When there is no room for a slope, only a vertical border line at the left
					// edge is drawn.
					using (Pen p = new Pen(this.RenderStyle.BorderBrush, 1.0f))
					{
						graphics.DrawLine(p, x1, y1, x1, r.Bottom);
					}
				}

				
			}
		}
	}
}
