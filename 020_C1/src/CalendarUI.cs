/*
 * Defines the clickable cells of a CalendarGrid: day cells and week-label cells. Each cell finds
 * its grid and owning MonthStripPanel on first use, by walking up its parents, and caches them.
 * Mouse and keyboard input is passed to the panel, which does the selecting. Drag state for week
 * selection lives on the panel (isDragging, dragStartDate), so labels in any grid share it.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Schedule;

// calendar's date panel element
internal class DayElement : ValueElement, IToolTipElement
{
	CalendarGrid _pdc;
	MonthStripPanel _cUI;

	/// <summary>
	/// Inactive days cannot be hit-tested or focused. The constructor sets Value directly, so no
	/// parent grid is needed before the cell is placed.
	/// </summary>
	internal DayElement(DateTime date, bool inactive)
	{
		Value = date;
		HitTestable = Focusable = !inactive;
		ShowFocusRectangle = false;
	}

	internal DayElement(DateTime date)
		: this(date, false)
	{
	}

	/// <summary>
	/// Setting Date restyles through the parent grid, so the cell must already sit inside a
	/// CalendarGrid.
	/// </summary>
	internal DateTime Date
	{
		get { return (DateTime)Value; }
		set
		{
			Value = value;
			Style = PrimaryCalendar.GetDayStyle(this);
		}
	}

	/// <summary>
	/// Looks up the parent once and fills both cached fields, so _UI and PrimaryCalendar share a
	/// single lookup.
	/// </summary>
	private MonthStripPanel _UI
	{
		get
		{
			if (_cUI == null)
			{
				_pdc = (CalendarGrid)GetParentOfType(typeof(CalendarGrid));
				_cUI = _pdc.owner;
			}
			return _cUI;
		}
	}

	private CalendarGrid PrimaryCalendar
	{
		get
		{
			if (_pdc == null)
			{
				_pdc = (CalendarGrid)GetParentOfType(typeof(CalendarGrid));
				_cUI = _pdc.owner;
			}
			return _pdc;
		}
	}

	public override void OnMouseEnterHover(EventArgs e)
	{
		_UI.HandleDragOver(this);
	}

	public override void OnMouseDown(MouseEventArgs e)
	{
		_UI.HandleMouseDown(this);
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		_UI.EndDrag();
	}

	public override void OnKeyDown(KeyEventArgs e)
	{
		DateTime targetDate;
		// Left and Right swap under right-to-left; Up and Down move by a week; PageUp and PageDown
		// move by a month, or by a year with Ctrl; Home goes to today. Other keys return
		// unhandled.
		switch (e.KeyCode)
		{
			case Keys.Left:	// move by day
				targetDate = Date.AddDays(((Element)_UI).RightToLeft ? 1 : -1);
				break;
			case Keys.Right: // move by day
				targetDate = Date.AddDays(((Element)_UI).RightToLeft ? -1 : 1);
				break;
			case Keys.Up:	// move by week
				targetDate = Date.AddDays(-7);
				break;
			case Keys.Down:
				targetDate = Date.AddDays(7);
				break;
			case Keys.PageUp:
				if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					targetDate = Date.AddYears(-1);	// year
				}
				else
				{
					targetDate = Date.AddMonths(-1);	// month
				}
				break;
			case Keys.PageDown:
				if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					targetDate = Date.AddYears(1);	// year
				}
				else
				{
					targetDate = Date.AddMonths(1);	// month
				}
				break;
			case Keys.Home:	// today
				targetDate = DateTime.Today;
				break;
			default:
				return;
		}

		// The target is clamped to the calendar's FirstDate..LastDate range before selecting.
		if (targetDate < _cUI.Info.FirstDate)
			targetDate = _cUI.Info.FirstDate;
		if (targetDate > _cUI.Info.LastDate)
			targetDate = _cUI.Info.LastDate;

		// set the focus
		SelectionMode action = SelectionMode.Replace;
		if ((Control.ModifierKeys & Keys.Shift) != 0) action = SelectionMode.Extend;

		_UI.SelectDay(targetDate, action);
		// Focus moves only if the target day is a displayed cell; selection still happens when it
		// is not.
		DayElement nextDayCell = _UI.GetHitInfo(targetDate);
		if (nextDayCell != null)
		{
			nextDayCell.Focus();
		}
		e.Handled = true;
	}

	public string ToolTipText
	{
		get
		{
			// Handlers may cancel the tooltip, which yields an empty string, or supply its text.
			BeforeDayTooltipShowEventArgs e = new BeforeDayTooltipShowEventArgs(Date);
			_UI.Calendar.RaiseBeforeDayTooltipShow(e);
			if (e.Cancel)
			{
				return string.Empty;
			}
			return e.Text;
		}
	}
}

// calendar's date selector element
internal class WeekLabel : ValueElement
{
	DateTime _date;
	CalendarGrid _pdc;
	MonthStripPanel _cUI;

	internal WeekLabel(Style style, int weekNum, DateTime date)
	{
		_date = date;
		Style = style;
		Value = weekNum;
		HitTestable = true;
		ShowFocusRectangle = false;
	}

	/// <summary>
	/// A blank label: it keeps only the cursor from the given style and has an empty value, but
	/// still selects its week.
	/// </summary>
	internal WeekLabel(Style style, DateTime date)
	{
		_date = date;
		Style = new Style();
		Style.Cursor = style.Cursor;
		Value = string.Empty;
		HitTestable = true;
		ShowFocusRectangle = false;
	}

	private MonthStripPanel _UI
	{
		get
		{
			if (_cUI == null)
			{
				_pdc = (CalendarGrid)GetParentOfType(typeof(CalendarGrid));
				_cUI = _pdc.owner;
			}
			return _cUI;
		}
	}

	public override void OnMouseEnterHover(EventArgs e)
	{
		// Only extends the selection while a drag begun on a week label is active and the left
		// button is still held.
		if (_UI.isDragging && ((Control.MouseButtons & MouseButtons.Left) != 0))
		{
			_UI.SelectWeek(_date, SelectionMode.Extend);
		}
	}

	public override void OnMouseDown(MouseEventArgs e)
	{
		if ((Control.MouseButtons & MouseButtons.Left) != 0)
		{
			_UI.isDragging = true;
			_UI.dragStartDate = _date;
			SelectionMode action = SelectionMode.Replace;
			// Shift is checked after Ctrl, so with both held the selection extends rather than
			// toggles.
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				// toggle
				action = SelectionMode.Toggle;
			}
			if ((Control.ModifierKeys & Keys.Shift) != 0)
			{
				// extend
				action = SelectionMode.Extend;
			}
			_UI.SelectWeek(_date, action);
		}
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		// Ends any drag on release and resets the start date to MinValue.
		_UI.isDragging = false;
		_UI.dragStartDate = DateTime.MinValue;
		base.OnMouseUp(e);
	}
}
