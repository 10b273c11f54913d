/*
 * Draws the horizontal ruler of the time line view: a narrow spacer column, a bordered column, and
 * a scrolling content area with up to three stacked rows. These rows hold hour captions per slot,
 * minute tick cells, and one caption cell per visible date. ApplyFormats builds the styles and row
 * heights, and it collapses the hour and minute rows when each slot is a whole day. Refresh fills
 * captions only for visible slots, places the vertical current-time marker, and keeps each date
 * caption inside the visible part of its cell as the content scrolls. SetSlotCount sizes the
 * viewport and copies the owning view's scroll offset into the scroll panel.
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
	internal class TimelineRulerPanel : TimeRulerPanel
	{
		#region Fields

		/// <summary>
		/// Both are zero when the slot duration is one day.
		/// </summary>
		int _timeRulerHeight, _timeMinutesRulerHeight;			// height of time and minutes rulers
		int _scaleHeight;										// height of date ruler

		UniformGridPanel _pane, _minPane, _calendarPane;

		Style _mtStyle;											// style of cells that start an hour
		Style _tzStylePrev, _tzStyleCurrent, _tzStyleNext;		// styles for date cells and minute captions

		#endregion
		
		internal TimelineRulerPanel( TimeLineView scheduler, List<DateTime> times, bool firstDayColumn ) : base( scheduler, times, 1, 3, firstDayColumn )
		{
			// first column means width of time ruler
			Columns[0].Width = 10;
			// add border of the second column
			Style s = viewContext.Theme.TimeLine.Clone();
			s.Border = new Thickness( 0, 0, 2, 1 );
			s.BackColor = Color.Transparent;
			s.GradientMode = GradientMode.None;
			s.BackImage = null;
			this[0, 1].Element = new Element( s );

			// create GridPanel
			contentPanel = new GridPanel( 3, 1 );
			// One column per slot; the last entry of times is only the end boundary.
			_pane = new UniformGridPanel( 1, times.Count - 1 );
			_pane.Height = _timeRulerHeight;	// set height
			_pane.Style = new Style();
			_pane.Style.Padding = new Thickness( 0, scheduler.Theme.TimeLineRuler.Padding.Top, 0, 0 );

			_minPane = new UniformGridPanel( 1, times.Count - 1 );
			_minPane.Height = _timeMinutesRulerHeight;
			// One column per visible date, independent of the slot count.
			_calendarPane = new UniformGridPanel( 1, owner.DateCount );
			_calendarPane.Height = _scaleHeight;
			BasePanel tzp = new BasePanel();
			tzp.Children.Add( _pane );
			contentPanel[0, 0].Element = tzp;
			contentPanel[1, 0].Element = _minPane;
			contentPanel[2, 0].Element = _calendarPane;

			Style timeMinutesStyle = viewContext.Theme.TimeLineRuler.Clone();	// style of ruler with minutes
			timeMinutesStyle.Border = new Thickness( 0 );
			timeMinutesStyle.Padding = new Thickness( 0 );

			scrollPanel.Style = timeMinutesStyle;
			scrollPanel.Height = contentPanel.Height = Height;
			scrollPanel.ContentElement = contentPanel;
			this[0,2].Element = scrollPanel;

			// add cells
			for ( int i = 0; i < times.Count - 1; i ++ )
			{
				Style timeStyle = times[i].TimeOfDay.Minutes % 60 == 0 ? _mtStyle : primaryStyle;
				Style minutesStyle = secondaryStyle;

				// change border of day-cells if previous cell has another date
				if ( i > 0 && times[i - 1].Date != times[i].Date )
				{
					// borders have been created once, but we need to add left side to cells with dates
					timeStyle = timeStyle.Clone(); minutesStyle = secondaryStyle.Clone();
					timeStyle.Border = new Thickness( 2, timeStyle.Border.Top, timeStyle.Border.Right, timeStyle.Border.Bottom );
					minutesStyle.Border = new Thickness( 2, minutesStyle.Border.Top, minutesStyle.Border.Right, minutesStyle.Border.Bottom );
				}

				// Each hour cell is a 1 x 2 grid: hour text on the left and minute or AM/PM text
				// on the right. Refresh writes into these two cells.
				GridPanel timeMinutesGrid = new GridPanel( timeStyle, 1, 2 );
				timeMinutesGrid[0,0].Element = new TextElement( primaryStyle );	// time cell
				timeMinutesGrid[0,1].Element = new TextElement( _tzStyleNext );	// minutes cell
				_pane[0,i].Element = timeMinutesGrid;
				_minPane[0, i].Element = new BasePanel( minutesStyle );
			}

			// create calendar
			string format = viewContext.Theme.TimeLine.Format;
			Style _noneCalendarStyle = _tzStylePrev.Clone();
			_noneCalendarStyle.ForeColor = viewContext.Theme.Today.ForeColor;
			_noneCalendarStyle.Font = viewContext.Theme.Today.Font;

			// Date cells after the first get a 2 px left border. The first cell uses a plain clone
			// without it.
			Style _calendarCellStyle = _tzStyleCurrent.Clone();
			_calendarCellStyle.Border = new Thickness( 2, _calendarCellStyle.Border.Top, _calendarCellStyle.Border.Right, _calendarCellStyle.Border.Bottom );

			Style _calendarCellStyle2 = _calendarCellStyle.Clone();
			_calendarCellStyle2.BackColor = viewContext.Theme.Today.BackColor;

			DateTime cal1 = owner.visibleDates[0];

			Style _calendarCellStyle1 = _tzStyleCurrent.Clone();
			// Today's date cell uses the Today back color, and its caption uses the Today fore
			// color and font.
			if ( cal1 == DateTime.Today )
				_calendarCellStyle1.BackColor = viewContext.Theme.Today.BackColor;

			BasePanel panel = new BasePanel( _calendarCellStyle1 );
			panel.Children.Add( new TextElement( cal1 == DateTime.Today ? _noneCalendarStyle : _tzStylePrev, cal1.ToString( format, calendarInfo.CultureInfo ) ) );
			_calendarPane[0, 0].Element = panel;

			for ( int i = 1; i < _calendarPane.Columns.Count; i ++ )
			{
				cal1 = owner.visibleDates[i];
				panel = new BasePanel( cal1 == DateTime.Today ? _calendarCellStyle2 : _calendarCellStyle );
				panel.Children.Add( new TextElement( ( cal1 == DateTime.Today ) ? _noneCalendarStyle : _tzStylePrev, cal1.ToString( format, calendarInfo.CultureInfo ) ) );
				_calendarPane[0, i].Element = panel;
			}
			
			Refresh();
		}

		protected override void ApplyFormats()
		{
			// create styles
			primaryStyle = viewContext.Theme.TimeLineRuler.Clone();
			primaryStyle.BackColor = Color.Transparent;
			primaryStyle.GradientMode = GradientMode.None;
			primaryStyle.BackImage = null;
			primaryStyle.VerticalAlignment = Alignment.Near;

			// borders - for day cells
			Thickness bt = primaryStyle.Border;
			Thickness tpm = primaryStyle.Padding;
			primaryStyle.Padding = new Thickness( tpm.Left, 0, tpm.Right, 2 );
			primaryStyle.Border = new Thickness( 0 );

			// style of cells that start an hour
			_mtStyle = primaryStyle.Clone();
			_mtStyle.Border = new Thickness( bt.Left, bt.Top, bt.Right, 0 );

			// minute ruler cells
			secondaryStyle = primaryStyle.Clone();
			secondaryStyle.Border = new Thickness( bt.Left, 0, bt.Right, bt.Bottom );
			secondaryStyle.HorizontalAlignment = Alignment.Spread;

			// date cell styles
			_tzStyleCurrent = viewContext.Theme.TimeLine.Clone();
			_tzStyleCurrent.BackColor = Color.Transparent;
			_tzStyleCurrent.GradientMode = GradientMode.None;
			_tzStyleCurrent.BackImage = null;
			_tzStyleCurrent.HorizontalAlignment = Alignment.Near;
			
			_tzStyleCurrent.ForeColor = viewContext.Theme.TimeLineRuler.ForeColor;
			_tzStyleCurrent.BorderEdges.Right = _tzStyleCurrent.BorderEdges.Left = viewContext.Theme.TimeLineRuler.BorderColor;
			_tzStyleCurrent.Border = new Thickness( bt.Left, 0, bt.Right, 1 );
			_tzStyleCurrent.Padding = new Thickness( 5, 3, 0, 3 );

			_tzStylePrev = _tzStyleCurrent.Clone();
			_tzStylePrev.Border = new Thickness( 0 );

			_tzStyleNext = primaryStyle.Clone();
			_tzStyleNext.Border = new Thickness( 0 );
			_tzStyleNext.Padding = new Thickness( 0 );
			_tzStyleNext.Font = viewContext.Theme.TimeRulerMinutesFont;
			_tzStyleNext.VerticalAlignment = Alignment.Near;

			using ( Graphics g = Graphics.FromHwnd( viewContext.Handle ) )
			{
				Size sz = new TextElement( primaryStyle ).Measure( g, "220" );
				slotHeight = Math.Max( 21, sz.Height );

				// With daily slots, only the date row is kept and the panel height is the date row
				// height plus half its vertical padding.
				if ( owner.SlotDuration.TotalDays == 1d )
				{
					// don't have time ruler, just calendar records
					_timeRulerHeight = _timeMinutesRulerHeight = 0;
					sz = new TextElement( _tzStylePrev ).Measure( g, "220" );
					_scaleHeight = sz.Height + _tzStyleCurrent.Padding.Height + _tzStyleCurrent.Border.Height;
					Height = _scaleHeight + _tzStyleCurrent.Padding.Height/2 ;
					return;
				}

				// calculate sizes of rulers (it is dependant to size of "220" string)
				_timeRulerHeight = sz.Height + primaryStyle.Padding.Height * 2 + primaryStyle.Border.Height * 2 + 8;
				_timeMinutesRulerHeight = tpm.Bottom + secondaryStyle.Border.Bottom;
				sz = new TextElement( _tzStylePrev ).Measure( g, "220" );
				_scaleHeight = sz.Height + _tzStyleCurrent.Padding.Height + _tzStyleCurrent.Border.Height;
				Height = _timeRulerHeight + _timeMinutesRulerHeight + _scaleHeight;
			}
		}

		/// <summary>
		/// Updates ruler text.
		/// </summary>
		internal override void Refresh()
		{
			Rectangle pr = viewContext.GetBounds( scrollPanel );
			// A zero width means the scroll panel has no bounds yet, so nothing can be tested for
			// visibility.
			if ( pr.Width == 0 ) return;

			String format  = Utils.ParseTimeFormatIntoTimePattern(viewContext.Theme.TimeLineRuler.Format, calendarInfo.CultureInfo);
			bool startPeriod = false;
			DateTime lastDay = dates[0].Date;
			TimeSpan prevTime = TimeSpan.Zero;
			for ( int j = 0; j < _minPane.Columns.Count; j ++ )
			{
				if ( dates[j].Date != lastDay )
				{
					// Resets at each new date, so the first labelled slot of a day that starts
					// later than one time scale after midnight shows AM/PM again.
					prevTime = TimeSpan.Zero;
					lastDay = dates[j].Date;
				}

				TimeSpan start = dates[j].TimeOfDay;
				GridPanel gp = (GridPanel)_pane[0, j].Element;

				string text1 = "", text2 = "";
				// Only the first labelled slot and slots on the hour get captions. Every other
				// slot has its text cleared below, because it is given an empty format.
				string nextFormat = ( !startPeriod || start.Minutes % 60 == 0 ) ? format : "";
				bool forceOnlyNoon = !string.IsNullOrEmpty(amDesignator) && nextFormat.EndsWith("t") ;

				if ( !String.IsNullOrEmpty( nextFormat ) )
				{
					Rectangle r = viewContext.GetBounds( gp );
					r.Intersect( pr );
					// Captions are set only when the slot's cell overlaps the visible scroll area
					// by more than 10 px each way.
					if ( r.Width > 10 && r.Height > 10 )
					{
						text1 = FormatHour( start,nextFormat,forceOnlyNoon ).ToLower();
						text2 = FormatMinute( start,nextFormat,forceOnlyNoon ).ToLower();
						if( !startPeriod )
						{
							startPeriod = true;
							if( forceOnlyNoon )
							{
								text2 = (start.TotalHours<12?amDesignator:pmDesignator).ToLower();
							}
						}
						if( forceOnlyNoon && (start.Subtract(prevTime) > calendarInfo.TimeScale))
							text2 = ( start.TotalHours < 12 ? amDesignator : pmDesignator).ToLower();
					}
				}
				prevTime = start ;

				( (TextElement)gp[0, 0].Element).Text = text1;
				( (TextElement)gp[0, 1].Element ).Text = text2;
			}

			// rulers may have scrollbars, add offset
			int scrollX = scrollPanel.ScrollPosition.X;
			// width1 is the full content width and width2 is the visible width; both feed the
			// right-to-left marker math and the caption pinning.
			int width1 = scrollPanel.ContentElement.ContentBounds.Width;
			int width2 = scrollPanel.ContentBounds.Width;

			// Update "current time" mark
			if ( timeText != null )
			{
				timeText.Visible = false;

				// Unlike the day ruler, this uses the real current date and time, since the time
				// line spans several dates.
				DateTime utnow = DateTime.UtcNow.ToLocalTime();
				if (utnow >= FirstDate && utnow < LastDate )
				{
					// find cell containing current time
					int i = dates.BinarySearch( utnow );
					// When there is no exact match, ~i - 1 selects the last slot starting before
					// now.
					if ( i < 0 ) i = ~i - 1;
					if (i >= 0 && dates[i] <= utnow )
					{
						if ( dates[i].Add( owner.SlotDuration ) >= utnow )
						{
							GridColumn col = _minPane.Columns[i];  // catch column that contains our datetime period
							if ( RightToLeft )
							{
								int x = _minPane.Left;
								// For right-to-left, the position is measured leftward from the
								// column's right edge, then shifted by the hidden part of the
								// content (width1 + scrollX - width2). It is shown only between
								// the pane's left and the visible width, and trimmed at width2.
								timeText.Left = x + col.Left + col.Width - col.Bounds.Width * (int)utnow.Subtract(dates[i]).TotalMinutes / (int)owner.SlotDuration.TotalMinutes - (width1 + scrollX - width2);
								if ( timeText.Left < width2 && timeText.Left > x )
								{
									if ( timeText.Left + 12 > width2 )
										timeText.Width = width2 - timeText.Left;
									else
										timeText.Width = 12;
									timeText.Visible = true;
								}
							}
							else
							{
								int sp = Columns[2].Left;

								// For left-to-right, the marker's right edge is put at the
								// proportional point. For example, a 60 px column, a 60-minute
								// slot and 15 minutes elapsed add 60 * 15 / 60 = 15 px.
								timeText.Left = sp - 12 + col.Left;
								timeText.Left += scrollX + col.Bounds.Width * (int)utnow.Subtract(dates[i]).TotalMinutes / (int)owner.SlotDuration.TotalMinutes;
								// Shown only if some of the marker reaches the scroll column, and
								// shortened when it starts left of that column.
								if (timeText.Left + 12 >= sp)
								{
									timeText.Width = 12;
									timeText.Visible = true;
									if(timeText.Left < sp)				
									{
										timeText.Width = timeText.Left +  12 - sp;
										timeText.Left = sp;
									}
								}
							}
						}
					}
				}
			}

			if ( width1 > 0 )
			{
				// move date captions into the visible part of their cells
				if ( RightToLeft )
				{
					for ( int i = 0; i < _calendarPane.Columns.Count; i++ )
					{
						Element cc = _calendarPane[0,i].Element;
						Element tt = cc.Children[0];
						// For a cell that straddles the right visible edge, the caption is
						// right-aligned to that edge; otherwise it is right-aligned in the cell
						// with a 5 px margin.
						if ( cc.Bounds.Right > scrollX + width1 && cc.Bounds.Left < scrollX + width1 )
						{
							tt.Location = new Point( scrollX + width1 - cc.Bounds.Left - tt.Width - 5, 0 );
						}
						else 
						{
							tt.Location = new Point( cc.Bounds.Width -tt.Width - 5, 0 );
						}
					}
				}
				else
				{
					for ( int i = 0; i < _calendarPane.Columns.Count; i++ )
					{
						Element cc = _calendarPane[0,i].Element;
						Element tt = cc.Children[0];
						// This treats -scrollX as the left edge of the visible content. If a date
						// cell starts before that edge and still extends past it by more than the
						// caption width, the caption is moved to the edge; otherwise it sits 5 px
						// inside the cell.
						if ( cc.Left < -scrollX && cc.Bounds.Right > -scrollX + tt.Width )
						{
							tt.Location = new Point( -scrollX - cc.Bounds.Left, 0 );
						}
						else 
						{
							tt.Location = new Point( 5, 0 );
						}
					}
				}
			}

		}

		internal override DateTime GetDateAt( Point pt )
		{
			// Points left of the scroll column map to midnight of the first slot's date.
			if ( pt.X < Columns[2].Left )
				return Dates[0].Date;

			int x = pt.X - Columns[2].Left - ((ScrollableDayView)owner).ScrollOffset;
			GridColumnCollection cols = _pane.Columns;
			for ( int i = 0; i < dates.Count - 1; i ++ )
			{
				// Returns the first column whose span contains x, so a shared border pixel
				// resolves to the earlier slot; positions past the last slot return
				// DateTime.MinValue.
				if ( x < cols[i].Left ) continue;
				if ( x > cols[i].Bounds.Right ) continue;
				return Dates[i];
			}

			return DateTime.MinValue;
		}

		internal override void AddCurrentTimeText()
		{
			Style s = viewContext.Theme.CurrentTimeVertical;
			timeText = new TextElement( s );
			timeText.Top = Rows[0].Top + 3;
			timeText.Width = 12;
			// With daily slots, the hour rows have zero height, so the marker spans the date row
			// instead.
			timeText.Height = _timeRulerHeight == 0 ? _scaleHeight : _timeRulerHeight + _timeMinutesRulerHeight - 4;
			Parent.Children.Add( timeText );
		}
		
		/// <summary>
		/// Finds the slot time next to or before <paramref name="date"/>.
		/// </summary>
		internal DateTime GetAdjacentSlotTime( DateTime date, bool next )
		{
			// Needs dates sorted ascending and at least two entries. A miss gives the index of the
			// first later entry. Next moves one slot later, clamped to the last slot start (Count
			// - 2), and previous moves one earlier, clamped to the first. For example, with 8:00,
			// 9:00, 10:00 and 11:00, a date of 9:30 gives index 2, so next returns 10:00 and
			// previous returns 9:00.
			int index = dates.BinarySearch( date );
			if ( index < 0 ) index = ~index;
			if ( next )
			{
				if ( index < dates.Count - 2 ) return dates[index + 1];
				return dates[dates.Count - 2];
			}
			else
			{
				if ( index > 0 ) return dates[index - 1];
				return dates[0];
			}
		}

		internal override void SetSlotCount( int rulerWidth )
		{
			// The viewport is the parent width minus the bordered column and the 10 px spacer
			// column. The panes take the larger of it and the requested ruler width, so scrolling
			// appears only when slots need more room.
			int viewport = Parent.Width - Columns[1].Width - 10;
			Columns[2].Width = viewport;
			_calendarPane.Width = contentPanel.Width = _pane.Width = _minPane.Width = Math.Max( rulerWidth, viewport );

			if ( this.IsDirty )
			{
				Layout();
				// Requires Parent to be a ScrollableDayView; the horizontal scroll position is
				// re-synchronised only after a re-layout.
				scrollPanel.ScrollPosition = new Point( ((ScrollableDayView)Parent).ScrollOffset, 0 );
			}
		}
	}
}
