/*
 * Draws the vertical time ruler of the day view: a header cell on top and, below it, a scrolling
 * two-column grid with one row per time slot, hour labels on the left and minute or AM/PM labels
 * on the right. ApplyFormats builds the styles and measures the pane widths and slot height that
 * the constructor then uses to build the grid. Refresh fills the labels only for rows that are
 * visible and places the current-time marker that AddCurrentTimeText created on the parent panel.
 * SetSlotCount sizes the scroll viewport and keeps its scroll position in step with the owning
 * ScrollableDayView's ScrollOffset.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using C1.Framework;
using C1.Win.Schedule;

// ignore variables inheritance warnings
#pragma warning disable 0108
#pragma warning disable 0114

namespace C1.Win.Schedule
{
	/// <summary>
	/// Provides functionality of schedule ruler.
	/// </summary>
	internal class DayRulerPanel : TimeRulerPanel
	{
		/// <summary>
		/// Pixel widths of the hour and minute panes; they are only assigned in ApplyFormats, from
		/// measured text.
		/// </summary>
		private int _paneLeftWidth;
		private int _paneRightWidth;
		/// <summary>
		/// Styles for the last row of each hour, which keep a bottom border so a line is drawn at
		/// each hour boundary.
		/// </summary>
		private Style _topStyle, _bottomStyle;
		private UniformGridPanel _paneLeft, _paneRight;

		internal DayRulerPanel( DayView scheduler, List<DateTime> times, bool firstDayColumn ) : base( scheduler, times, 2, 1, firstDayColumn )
		{
			this[0,0].Element = new Element( viewContext.Theme.TimeRuler );

			contentPanel = new GridPanel( 1, 2 );
			// The last entry of times is the end boundary, so there is one row fewer than times;
			// for example, times 9:00, 9:30 and 10:00 give two rows.
			_paneLeft = new UniformGridPanel( times.Count - 1, 1 );
			_paneLeft.Width = _paneLeftWidth;
			_paneRight = new UniformGridPanel( times.Count - 1, 1 );
			_paneRight.Width = _paneRightWidth + 4;
			contentPanel[0, 0].Element = _paneLeft;
			contentPanel[0, 1].Element = _paneRight;
			scrollPanel.ContentElement = contentPanel;
			this[1,0].Element = scrollPanel;

			for ( int i = 0; i < times.Count - 1; i++ )
			{
				// Minutes is 0..59, so this tests whether the next slot starts on the hour. With
				// 9:00, 9:30 and 10:00, only row 1 (9:30-10:00) gets the hour-boundary styles.
				bool dayCell = ( times[i + 1].TimeOfDay.Minutes % 60 ) == 0;
				_paneLeft[i, 0].Element = new TextElement( (dayCell)? _topStyle : primaryStyle );
				_paneRight[i, 0].Element = new TextElement( (dayCell)? _bottomStyle : secondaryStyle );
			}
			GridColumn col = Columns[0];
			col.Width = scrollPanel.Width = contentPanel.Width = Width;

			Refresh();
		}

		#region Implementation

		/// <summary>
		/// Updates ruler text.
		/// </summary>
		internal override void Refresh()
		{
			// Only text cells that overlap this rectangle by more than 10 px each way get labels.
			Rectangle pr = viewContext.ScrollableRectangle;
			String format1 = Utils.ParseTimeFormatIntoTimePattern(viewContext.Theme.TimeRuler.Format, calendarInfo.CultureInfo);
			String format2 = String.IsNullOrEmpty(viewContext.Theme.TimeRulerFormat2) ? "" : Utils.ParseTimeFormatIntoTimePattern(viewContext.Theme.TimeRulerFormat2, calendarInfo.CultureInfo);
			bool startPeriod = false;
			TimeSpan prevTime = TimeSpan.Zero;
			for ( int j = 0; j < _paneRight.Rows.Count; j ++ )
			{
				DateTime time = dates[j];
				TimeSpan start = time.TimeOfDay;
				TextElement hourText = (TextElement)_paneLeft[j, 0].Element;
				TextElement minuteText = (TextElement)_paneRight[j, 0].Element;
				minuteText.Text = hourText.Text = "";

				// The first labelled row and any row on the hour use the main format. Other rows
				// use the optional second format, which is empty when the theme sets none, so
				// those rows stay blank.
				string f = ( !startPeriod || start.Minutes % 60 == 0 ) ? format1 : format2;
				// A format ending in the AM/PM specifier means the minute column shows the
				// designator only where noted below, when the culture has one.
				bool forceOnlyNoon = !string.IsNullOrEmpty(amDesignator) && f.EndsWith("t");

				if ( !String.IsNullOrEmpty( f ) )
				{
					Rectangle r = viewContext.GetBounds( minuteText );
					r.Intersect( pr );
					if ( r.Width > 10 && r.Height > 10 )
					{
						hourText.Text = FormatHour( start, f, forceOnlyNoon ).ToLower();
						minuteText.Text = FormatMinute( start, f, forceOnlyNoon ).ToLower();
						if( !startPeriod )
						{
							startPeriod = true;
							if( forceOnlyNoon )
							{
								minuteText.Text = (start.TotalHours < 12 ? amDesignator : pmDesignator).ToLower();
							}
						}
						// Shows the designator again after a gap larger than the time scale, for
						// example, a row at 8:00 following one at 6:00 with a one-hour scale.
						if( forceOnlyNoon && (start.Subtract(prevTime) > calendarInfo.TimeScale))
							minuteText.Text = ( start.TotalHours < 12 ? amDesignator : pmDesignator).ToLower();
					}
				}

				prevTime = start;
			}

			// Update "current time" mark
			if ( timeText != null )
			{
				timeText.Visible = false;

				DateTime today = FirstDate.Date;
				DateTime now = DateTime.UtcNow.ToLocalTime();
				// Uses today's time of day on the first shown day's date, so the marker appears on
				// the ruler whichever visible day is today.
				DateTime cur = today.Add(now.TimeOfDay); // with date of the first shown day
				if (cur >= FirstDate && cur < LastDate )
				{
					int offset = Rows[1].Top;

					// find cell containing current time
					int i = dates.BinarySearch( cur );
					// When there is no exact match, ~i - 1 is the last slot starting before cur;
					// for example, dates 9:00 and 9:30 with cur 9:12 give ~1, so i = 0.
					if ( i < 0 ) i = ~i - 1;
					if (i >= 0 && dates[i] <= cur )
					{
						if ( dates[i].Add( owner.SlotDuration ) >= cur )
						{
							Element row = ((GridPanel)contentPanel[0, 0].Element).Rows[i];  // row that contains our datetime period
							// Puts the marker's bottom edge (it is 12 px tall) at the proportional
							// point in the slot. Multiplication happens before the integer
							// division, so a 21 px row 12 minutes into a 30-minute slot adds 252 /
							// 30 = 8 px.
							timeText.Top = row.Top + offset - 12 + row.Height * (int)cur.Subtract(dates[i]).TotalMinutes / (int)owner.SlotDuration.TotalMinutes + ((ScrollableDayView)owner).ScrollOffset;
							timeText.Height = 12;
							timeText.Visible = true;
							// Clips the marker against the top of the scroll area: it is hidden if
							// entirely above it and shortened if only partly above.
							if(timeText.Top < offset)
							{
								if(timeText.Top + 12 < offset )
								{
									timeText.Visible = false;
									return;
								}
								timeText.Height = timeText.Top + 12 - offset;
								timeText.Top = offset;
							}
						}
					}
				}
			}
		}

		internal override DateTime GetDateAt( Point pt )
		{
			// Points in the header row map to the first visible date.
			if ( pt.Y < Rows[1].Top )
				return owner.visibleDates[0];

			int y = pt.Y - Rows[1].Top - ((ScrollableDayView)owner).ScrollOffset;
			GridRowCollection rows = _paneLeft.Rows;
			for ( int i = 0; i < dates.Count - 1; i ++ )
			{
				// Returns the first row whose span contains y, so a shared border pixel resolves
				// to the earlier slot. The slot's time of day is applied to the first visible
				// date.
				if ( y < rows[i].Top ) continue;
				if ( y > rows[i].Bounds.Bottom ) continue;

				DateTime firstTime = owner.visibleDates[0];
				return firstTime.Add( Dates[i].TimeOfDay );
			}

			return DateTime.MinValue;
		}

		internal override void AddCurrentTimeText()
		{
			// A clone with its top border removed; the marker is added to the parent's children
			// rather than to the ruler grid, so it can overlay the scrolling content.
			Style s = viewContext.Theme.CurrentTime.Clone();
			s.Border = new Thickness( s.Border.Left, 0, s.Border.Right, s.Border.Bottom );
			timeText = new TextElement( s );
			timeText.Left = 3;
			timeText.Width = this.Width - 3;
			timeText.Height = 12;
			Parent.Children.Add( timeText );
		}

		internal void SetMarkerLeft( int left )
		{
			// The 3 px offset matches the left margin set in AddCurrentTimeText.
			if ( timeText != null )
				timeText.Left = left + 3;
		}

		protected override void ApplyFormats()
		{
			Style = viewContext.Theme.TimeRuler.Clone();
			Thickness th = Style.Padding;
			Style.Padding = new Thickness( th.Left, 0, th.Right, 0 );
			primaryStyle = viewContext.Theme.TimeRuler.Clone();
			Thickness bt = primaryStyle.Border;
			// The bottom padding is reduced by 2 but clamped at zero, so small theme paddings
			// never go negative.
			primaryStyle.Padding = new Thickness( 4, th.Top, 4, Math.Max( 0,th.Bottom - 2 ) );

			_topStyle = primaryStyle.Clone();
			_topStyle.Border = new Thickness( 0, bt.Top, 0, bt.Bottom );

			secondaryStyle = primaryStyle.Clone();
			secondaryStyle.Padding = new Thickness( 2, Math.Max( 0,th.Top - 2 ), 2, th.Bottom );
			secondaryStyle.VerticalAlignment = Alignment.Center;
			secondaryStyle.HorizontalAlignment = Alignment.Near;
			secondaryStyle.Font = viewContext.Theme.TimeRulerMinutesFont;

			_bottomStyle = secondaryStyle.Clone();
			_bottomStyle.Border = new Thickness( 0, bt.Top, bt.Right, bt.Bottom );

			// Tests only the minutes component of TimeScale, not its total length.
			if ( calendarInfo.TimeScale.Minutes <= 30 )
				primaryStyle.Border = new Thickness( 0, bt.Top, 0, 0 );

			secondaryStyle.Border = new Thickness( 0, bt.Top, bt.Right, viewContext.Theme.ShowMinuteLine || calendarInfo.TimeScale.Minutes > 30 ? 1 : 0 );

			using ( Graphics g = Graphics.FromHwnd(viewContext.Handle ))
			{
				// The width of the sample string "20" plus 8 px sets the hour pane width. The slot
				// height is at least 21 px.
				Size sz = new TextElement( primaryStyle ).Measure( g, "20" );
				_paneLeftWidth = sz.Width + 8;
				slotHeight = Math.Max( 21,sz.Height + th.Height );
				// The minute pane is sized for the AM designator when the culture has one,
				// otherwise for the sample "m0".
				sz = new TextElement( secondaryStyle ).Measure( g, String.IsNullOrEmpty(amDesignator)? "m0":amDesignator );
				_paneRightWidth = sz.Width + 4;
				Width = _paneLeftWidth + _paneRightWidth + th.Width + bt.Width;
			}
		}

		public override bool OnMouseWheel(MouseEventArgs e)
		{
			return scrollPanel.OnMouseWheel( e );
		}

		internal override void SetSlotCount( int rulerHeight )
		{
			// The viewport is the parent height minus the header row. The panes take the larger of
			// it and the requested ruler height, so the scroll panel scrolls only when the slots
			// need more room.
			int viewport = Parent.Height - Rows[0].Height;
			Rows[1].Height = viewport;
			contentPanel.Height = _paneLeft.Height = _paneRight.Height = Math.Max(rulerHeight, viewport);

			if (this.IsDirty)
			{
				Layout();
				// Requires Parent to be a ScrollableDayView; the ruler takes the same vertical
				// scroll offset as the view after a re-layout.
				scrollPanel.ScrollPosition = new Point(0, ((ScrollableDayView)Parent).ScrollOffset);
			}
		}
		#endregion
	}
}
