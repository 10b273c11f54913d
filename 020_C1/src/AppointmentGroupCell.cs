/*
 * A one-day cell holds appointment elements, stacks them in rows and can show a "more" button when
 * they don't fit. Create raises BeforeTimeFormat so that a handler can swap the cell's background
 * before the private constructor runs. Adding, removing or clearing blocks hooks or unhooks each
 * block's GotFocus handler, which selects the cell's range. Each of these calls also recomputes
 * the status colors. UpdateStatusColors may replace the active normal and focused styles with
 * copies tinted by an appointment's busy status, and the IsHighlighted setter applies whichever
 * pair is active.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.Schedule;
using C1.Win.Schedule.UI;
using C1.Framework;
using C1.Schedule;

#region AppointmentGroupCell
// Represents a day cell which hosts appointment elements.

internal class AppointmentGroupCell : TimeRangePanel
{
	private AppointmentPanelBase ownerPanel;
	private bool highlighted;
	private C1.Framework.Style normalStyle,focusedStyle,activeNormalStyle,activeFocusedStyle;
	private MoreAppointmentsButton moreButton;

	internal static AppointmentGroupCell Create(AppointmentPanelBase view,C1.Win.Schedule.ScheduleGroupItem item,C1.Framework.Style stlNormal,C1.Framework.Style stlFocused,DateTime start,bool bDrawBackgroundColor,bool bDrawBackgroundImage)
	{
		BeforeTimeFormatEventArgs e = new BeforeTimeFormatEventArgs(item,start,TimeSpan.FromDays(1),view.Schedule.CalendarInfo.IsWorkingDay(start));
		view.Schedule.RaiseBeforeTimeFormat(e);
		// Color.Empty means the handler set no background. Any other color is written to a clone,
		// so the style object the caller passed in is not the one modified.
		if (e.Background != System.Drawing.Color.Empty)
		{
			stlNormal = stlNormal.Clone();
			stlNormal.BackColor = e.Background;
		}
		return new AppointmentGroupCell(view,stlNormal,stlFocused,start,bDrawBackgroundColor,bDrawBackgroundImage);
	}

	private bool drawBackgroundColor=true, drawBackgroundImage=true;
	private AppointmentGroupCell (AppointmentPanelBase view,C1.Framework.Style stlNormal,C1.Framework.Style stlFocused,DateTime start,bool bDrawBackgroundColor,bool bDrawBackgroundImage):base(start,TimeSpan.FromDays(1))
	{
		ownerPanel = view;
		this.drawBackgroundColor = bDrawBackgroundColor;
		this.drawBackgroundImage = bDrawBackgroundImage;
		normalStyle = activeNormalStyle = stlNormal;
		focusedStyle = activeFocusedStyle = stlFocused;
		Style = normalStyle;
		Style.HorizontalAlignment = C1.Framework.Alignment.Near;
		// The more button exists only when drawBackgroundImage is set. LayoutChildren touches it
		// only under the same flag.
		if(this.drawBackgroundImage)
		{
			moreButton = new MoreAppointmentsButton(view);
			this.Children.Add(moreButton);
			moreButton.Visible = false;
		}
	}

	internal override bool IsHighlighted
	{
		get{return this.highlighted;}
		set 
		{
			this.highlighted = value;
			// UpdateStatusColors assigns IsHighlighted to itself to push freshly built active
			// styles through this setter.
			Style = (value) ? activeFocusedStyle : activeNormalStyle;
		}
	}

	internal override bool AddBlock(AppointmentElement c)
	{
		if(!base.AddBlock(c))
			return false;
		c.GotFocus += new System.EventHandler(OnBlockGotFocus);
		UpdateStatusColors();
		return true;
	}

	internal override void RemoveBlock(AppointmentElement c)
	{
		base.RemoveBlock(c);
		// Removing with a new delegate works because delegates compare equal by target and method.
		c.GotFocus -= new System.EventHandler(OnBlockGotFocus);
		UpdateStatusColors();
	}

	internal override void ClearBlocks()
	{
		int count = Blocks.Count;
		// Handlers are detached before base.ClearBlocks, while the Blocks list still holds the
		// elements.
		for(int index=count-1; index>=0; --index)
		{
			AppointmentElement block = (AppointmentElement) Blocks[index];
			block.GotFocus -= new System.EventHandler(OnBlockGotFocus);
		}
		base.ClearBlocks();
		UpdateStatusColors();
	}

	protected override void LayoutChildren(System.Drawing.Graphics g)
	{
		if(!(ownerPanel is DayView))
		{
			if(!ownerPanel.View.IsElementVisible(this))return;
		}
		int eventHeight = ownerPanel.appointmentHeight;
		if(drawBackgroundImage)
		{
			moreButton.Visible = false;
			// A block stays visible only if its bottom lies above the band reserved for the
			// button. For example, with height 100, button height 16 and row height 20, lastBounds
			// is 84. If content starts at 0, SortIndex 3 ends at 80 and is shown, while SortIndex
			// 4 ends at 100 and is hidden, which reveals the button.
			int lastBounds=this.Height - moreButton.Height ;
			foreach(AppointmentElement ev in Blocks)
			{
				System.Drawing.Point eventPosition;
				eventPosition = base.ContentBounds.Location;
				eventPosition.Offset(0,eventHeight * ev.SortIndex);
				if(eventPosition.Y + eventHeight < lastBounds)
				{
					ev.Visible= true;
				}
				else
				{
					ev.Visible = false;
					moreButton.Visible = true;
				}
			}
			if(moreButton.Visible)
			{
				moreButton.Left = this.Width - 18;
				// The top is computed from the height of the last child, with a 4-pixel margin.
				moreButton.Top = this.Height - this.Children[this.Children.Count-1].Height -4;
			}
		}
		return ;
	}

	internal void ResetSlots()
	{
		if(!drawBackgroundImage)
		{
			// With no slots yet, two rows are assumed. For example, an appointmentHeight of 18
			// gives (18+2)*2 = 40, which is then raised to DayView.DefaultScrollHeight if smaller.
			int slotCount = SlotCount > 0 ? SlotCount : 2;
			int newHeight = (ownerPanel.appointmentHeight+2) * slotCount;
			if(newHeight < DayView.DefaultScrollHeight)
				newHeight = DayView.DefaultScrollHeight;
			if(this.Height != newHeight)
			{
				this.Height = newHeight;
			}
		}
	}

	protected override void AlignChildren(System.Drawing.Graphics g)
	{
		if(!ownerPanel.View.IsElementVisible(this))return;
		Size sz = base.ContentBounds.Size;
		if(sz.Height > 0 && sz.Width > 0)
		{
			// The last child is skipped. Every other visible child is stretched to the content
			// width.
			for(int i=0; i<Children.Count-1;++i)
			{
				C1.Framework.Element e = Children[i];
				if(e.Visible)
				{
					Rectangle r = e.Bounds;
					r.Width = sz.Width;
					e.SetBounds(g,r);
				}
			}
		}
	}

	private void OnBlockGotFocus(object sender,System.EventArgs e)
	{
		// An already highlighted cell is not selected again.
		if(!this.IsHighlighted)
		{
			WeekSectionBase parent = (WeekSectionBase) GetParentOfType(typeof(WeekSectionBase));
			if (parent != null)
				parent.SelectRange(base.Start, base.End);
		}
	}

	private void UpdateStatusColors()
	{
		int eventCount = Blocks.Count;
		for(int i=0; i<eventCount; ++i)
		{
			AppointmentElement e = Blocks[i];

			if(e!=null)
			{
				C1.Schedule.Status stat = e.BoundAppointment.BusyStatus;
				// Only all-day appointments or ones longer than a day tint the cell. The first
				// qualifying block wins, and if its status object is already applied the method
				// returns without restyling.
				if(e.BoundAppointment.AllDayEvent || e.BoundAppointment.Duration.TotalDays>1)
				{
					if(stat != null &&
						stat.StatusType != C1.Schedule.StatusTypeEnum.Free &&
						stat.Brush.Style != C1.Schedule.C1BrushStyleEnum.None)
					{
						if((object)this.Status==(object)stat)
							return;

						this.Status = stat;

						if(this.drawBackgroundColor)
						{
							this.activeNormalStyle = this.normalStyle.Clone();
							ScheduleTheme.CombineBackground(this.activeNormalStyle,stat,false);

							activeFocusedStyle = focusedStyle.Clone();
							ScheduleTheme.CombineBackground(activeFocusedStyle,stat,false);

							this.IsHighlighted = this.IsHighlighted;
						}
						return; // don't reset the backcolor
					}
				}
			}
		}

		// reset the colors
		Status = null;
		// This point is reached when no block qualifies, so the original styles are restored.
		if(this.drawBackgroundColor)
		{
			this.activeNormalStyle = this.normalStyle;
			activeFocusedStyle = focusedStyle;
			this.IsHighlighted = this.IsHighlighted;
		}

	}
}
#endregion
