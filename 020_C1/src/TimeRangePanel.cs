/*
 * Lays out overlapping appointments in side-by-side columns across time-range cells. Each
 * TimeRangePanel covers one interval, keeps the appointment elements that overlap it in sorted
 * order, and tracks which columns, called slots, are in use. SlotLayout groups the panels that one
 * appointment spans. LayoutAppointments builds one group per appointment, and AssignColumns then
 * gives each appointment the lowest column free in all of its panels, writing it to the elements'
 * SortIndex. Adding or removing blocks clears the slots, so layout must run again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

internal abstract class TimeRangePanel : C1.Framework.BasePanel
{
    /// <summary>
    /// Kept ordered by AppointmentElement.CompareElements, because AddBlock inserts each element in
    /// place.
    /// </summary>
    private List<AppointmentElement> blocks;
    private DateTime start;
    private TimeSpan duration;

    /// <summary>
    /// Wannabe busy status for the constraint period.
    /// </summary>
    protected C1.Schedule.Status Status;

    /// <summary>
    /// Maps slot index to occupancy, 1 for occupied and 0 for free; keys stay contiguous from 0
    /// because entries are only appended at the current count.
    /// </summary>
    private SortedList<int, int> slots = new SortedList<int, int>();
    /// <summary>
    /// DateTime.MinValue means End has not been computed yet.
    /// </summary>
    private DateTime end = DateTime.MinValue;

    internal TimeRangePanel(DateTime start, TimeSpan duration)
    {
        this.start = start;
        this.duration = duration;
        this.blocks = new List<AppointmentElement>();

        this.HitTestable = true;
        this.Focusable = true;
        this.ShowFocusRectangle = false;
    }

    /// <summary>
    /// Constraint start time.
    /// </summary>
    internal DateTime Start
    {
        get
        {
            return this.start;
        }
    }

    /// <summary>
    /// Constraint duration time.
    /// </summary>
    internal TimeSpan Duration
    {
        get
        {
            return this.duration;
        }
    }

    /// <summary>
    /// Constraint end time.
    /// </summary>
    internal DateTime End
    {
        get
        {
            // Computed once and cached; start and duration do not change after construction.
            if (this.end == DateTime.MinValue)
                this.end = this.start.Add(this.duration);
            return this.end;
        }
    }

    /// <summary>
    /// Sorted collection of appointments for this constraint.
    /// </summary>
    internal List<AppointmentElement> Blocks
    {
        get
        {
            return this.blocks;
        }
    }

    /// <summary>
    /// Accepts an element only if it overlaps the half-open interval [Start, End); a zero-length
    /// element counts at Start or inside, but not at End. Example: for a 9:00–9:30 panel, 8:30–9:00
    /// is rejected, 9:00–9:00 is accepted and 9:30–9:30 is rejected. A duplicate returns false.
    /// </summary>
    internal virtual bool AddBlock(AppointmentElement element)
    {
        if (this.blocks.Contains(element))
            return false;
        if (element.ViewStart == element.ViewEnd)
        {
            if (element.ViewEnd < this.start || element.ViewStart >= this.End) return false;
        }
        else if (element.ViewEnd <= this.start || element.ViewStart >= this.End) return false;
        // Any change to the set of blocks invalidates the column occupancy.
        this.ResetSlots();

        int count = blocks.Count;
        for(int i=0; i<count; ++i )
        {
            // Inserted before the first element that does not sort ahead of it, so among equal
            // elements the newest comes first.
            if (AppointmentElement.CompareElements(element, blocks[i]) <= 0)
            {
                blocks.Insert(i, element);
                return true;

            }
        }
        blocks.Add(element);

        return true;
    }

    internal virtual void RemoveBlock(AppointmentElement element)
    {
        if (!this.blocks.Contains(element))
            return;
        // Slots are cleared only when an element is actually removed.
        this.ResetSlots();
        this.blocks.Remove(element);
    }

    internal virtual void ClearBlocks()
    {
        this.blocks.Clear();
        this.ResetSlots();
    }

    internal bool ContainsBlock(AppointmentElement element)
    {
        return this.blocks.Contains(element);
    }

    /// <summary>
    /// Wannabe busy status for the constraint period.
    /// </summary>
    public C1.Schedule.Status CurrentStatus
    {
        get
        {
            return this.Status;
        }
    }

    internal abstract bool IsHighlighted
    {
        get;
        set;
    }

    internal void ResetSlots()
    {
        this.slots.Clear();
    }

    /// <summary>
    /// Reading a slot beyond the current count fills the map with free slots up to it, so an
    /// unknown slot reads as free. The appointment argument is unused here; AppointmentBlock uses
    /// it.
    /// </summary>
    internal virtual bool IsSlotOccupied(int slot, C1.Schedule.Appointment appointment)
    {
        if (!this.slots.ContainsKey(slot))
            this.EnsureSlots(slot);
        return this.slots[slot] == 1;
    }

    internal void MarkSlot(int slot)
    {
        if (!this.slots.ContainsKey(slot))
            this.EnsureSlots(slot);
        this.slots[slot] = 1;
    }

    internal void AddSlot()
    {
        this.slots.Add(this.slots.Count, 0);
    }

    /// <summary>
    /// Appends free slots from the current count up to and including slot, and does nothing when
    /// slot is below the count.
    /// </summary>
    internal void EnsureSlots(int slot)
    {
        for (int i = this.slots.Count; i <= slot; ++i)
            this.slots.Add(i, 0);
    }

    internal int SlotCount
    {
        get
        {
            return this.slots.Count;
        }
    }

    public override void OnDoubleClick(EventArgs e)
    {
        // A panel that starts at midnight and lasts exactly one day creates an all-day event; any
        // other panel creates a timed appointment.
        if (this.duration.TotalDays == 1.0 && this.start.TimeOfDay == new TimeSpan(0L))
            ((ScheduleView)this.HostControl).Schedule.CreateAllDayEvent();
        else
            ((ScheduleView)this.HostControl).Schedule.CreateAppointment();
        base.OnDoubleClick(e);
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        // Enter creates an in-place appointment, all-day under the same test as OnDoubleClick;
        // other keys go to the enclosing GroupPanelBase.
        if (e.KeyCode == Keys.Return)
        {
            ((ScheduleView)this.HostControl).Schedule.CreateInplaceAppointment(this.duration.TotalDays == 1.0 && this.start.TimeOfDay == new TimeSpan(0L));
            e.Handled = true;
        }
        else
            this.GetParentOfType(typeof(GroupPanelBase)).OnKeyDown(e);
        base.OnKeyDown(e);
    }


    public override void OnMouseDown(MouseEventArgs e)
    {
        this.GetParentOfType(typeof(GroupPanelBase)).OnMouseDown(e);
        base.OnMouseDown(e);
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        // Only left-button releases reach the enclosing GroupPanelBase.
        if (e.Button == MouseButtons.Left)
            this.GetParentOfType(typeof(GroupPanelBase)).OnMouseUp(e);
        base.OnMouseUp(e);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
            this.GetParentOfType(typeof(GroupPanelBase)).OnMouseUp(e);
        base.OnMouseMove(e);
    }
}


/// <summary>
/// The panels that one appointment covers; a slot chosen here must be free in all of them.
/// </summary>
internal class SlotLayout : List<TimeRangePanel>
{
    /// <summary>
    /// Collection of constraints, holding the start/stop times and the current search state for each of them.
    /// </summary>
    internal SlotLayout()
    {
    }

    /// <summary>
    /// Largest slot count among the panels, or -1 when the layout holds none.
    /// </summary>
    internal int MaxSlotCount
    {
        get
        {
            int max = -1;
            for (int i = 0; i < Count; ++i)
            {
                int count = base[i].SlotCount;
                if (count > max) max = count;
            }
            return max;
        }
    }

    /// <summary>
    /// Marks the chosen slot as occupied in every panel, growing any panel that is shorter.
    /// </summary>
    private int AssignSlot(C1.Schedule.Appointment appointment)
    {
        int slot = this.FindFreeSlot(appointment);
        for (int i = 0; i < Count; i++)
        {
            base[i].MarkSlot(slot);
        }
        return slot;
    }

    /// <summary>
    /// Grows every panel to include the slot this appointment would get, without marking it, so all
    /// panels share the same slot range before assignment.
    /// </summary>
    private void ReserveSlots(C1.Schedule.Appointment appointment)
    {
        int slot = this.FindFreeSlot(appointment);
        for (int i = 0; i < Count; i++)
        {
            base[i].EnsureSlots(slot);
        }
    }

    /// <summary>
    /// Returns the lowest slot below MaxSlotCount that no panel reports as occupied, or
    /// MaxSlotCount itself, meaning a new column, when all are taken. Example: with panel counts 2
    /// and 3, slot 0 occupied in one panel and slot 1 free in both, the result is 1; if each of
    /// slots 0–2 is taken somewhere, the result is 3.
    /// </summary>
    private int FindFreeSlot(C1.Schedule.Appointment appointment)
    {
        int slot = this.MaxSlotCount;
        for (int i = 0; i < slot; i++)
        {
            bool free = true;
            for (int j = 0; j < Count; j++)
            {
                if (base[j].IsSlotOccupied(i, appointment))
                {
                    free = false;
                    break;
                }
            }
            if (free)
            {
                slot = i;
                break;
            }
        }
        return slot;
    }

    /// <summary>
    /// Pads every panel to MaxSlotCount slots so all panels report the same column count; a layout
    /// with no slots is left alone.
    /// </summary>
    private void ExtendSlots()
    {
        int i = this.MaxSlotCount;
        if (i <= 0)
            return;
        int count = Count;
        --i;
        for (int j = 0; j < count; ++j)
            base[j].EnsureSlots(i);
    }

    /// <summary>
    /// Ends the search by setting up the Column properties in data placeholders.
    /// </summary>
    /// <param name="scheduler">Scheduler.</param>
    /// <param name="mode">Sorting mode.</param>
    internal static void LayoutAppointments(GroupPanelBase scheduler, LayoutMode mode, ref SortedList<DateTime, TimeRangePanel> panels, ref Dictionary<C1.Schedule.Appointment, SlotLayout> overlaps)
    {
        // Clears every panel's slots, then records for each appointment the panels that hold it,
        // without duplicates. AllDayOnly skips appointments shorter than one day and ShortOnly
        // skips those lasting a day or longer. The overlaps map is filled in place and may already
        // hold groups from the caller.
        foreach (TimeRangePanel panel in panels.Values)
        {
            panel.ResetSlots();
            foreach (AppointmentElement element in panel.Blocks)
            {
                C1.Schedule.Appointment appointment = element.BoundAppointment;
                if ((appointment.Duration < TimeSpan.FromDays(1.0)) && (mode == LayoutMode.AllDayOnly) ||
                    (appointment.Duration >= TimeSpan.FromDays(1.0)) && (mode == LayoutMode.ShortOnly))
                {
                    continue;
                }
                SlotLayout layout = null;
                if (!overlaps.ContainsKey(appointment))
                {
                    layout = new SlotLayout();
                    overlaps.Add(appointment, layout);
                }
                else
                    layout = overlaps[appointment];
                if (!layout.Contains(panel))
                    layout.Add(panel);
            }
        }
        AssignColumns(scheduler, ref overlaps);
    }

    private static void AssignColumns(GroupPanelBase scheduler, ref Dictionary<C1.Schedule.Appointment, SlotLayout> overlaps)
    {
        // Only appointments for which the scheduler has elements take part. All of them reserve
        // their slot ranges first, and then each one gets a column that is written to the
        // SortIndex of every element shown for it.
        Dictionary<C1.Schedule.Appointment, List<AppointmentElement>> overlapsCopy = new Dictionary<C1.Schedule.Appointment, List<AppointmentElement>>();
        List<C1.Schedule.Appointment> keys = new List<C1.Schedule.Appointment>(overlaps.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            C1.Schedule.Appointment appointment = keys[i];
            List<AppointmentElement> elements = scheduler[appointment];
            if (elements != null && elements.Count > 0)
            {
                overlaps[appointment].ReserveSlots(appointment);
                overlapsCopy.Add(appointment, elements);
            }
        }
        foreach (C1.Schedule.Appointment appointment in overlapsCopy.Keys)
        {
            int slot = overlaps[appointment].AssignSlot(appointment);
            foreach (AppointmentElement element in overlapsCopy[appointment])
                element.SortIndex = slot;
        }
        // Panels are shared between groups, so padding one group can raise counts that an earlier
        // group must match; the backward pass carries those increases back.
        for (int i = 0; i < keys.Count; ++i)
            overlaps[keys[i]].ExtendSlots();
        for (int i = keys.Count - 1; i >= 0; --i)
            overlaps[keys[i]].ExtendSlots();
    }
}

internal class AppointmentPanel : C1.Framework.BasePanel
{
    private SortedList<DateTime, TimeRangePanel> panels;
    private List<AppointmentElement> elements;

    public AppointmentPanel(SortedList<DateTime, TimeRangePanel> panels, List<AppointmentElement> elements)
    {
        this.Style = new C1.Framework.Style();
        this.Style.HorizontalAlignment = C1.Framework.Alignment.Stretch;
        this.Style.VerticalAlignment = C1.Framework.Alignment.Stretch;

        this.elements = elements;
        this.panels = panels;
    }

    /// <summary>
    /// The element becomes a child only once and is offered to every panel, and each panel keeps it
    /// only if the times overlap.
    /// </summary>
    public void Add(AppointmentElement app)
    {
        if (!this.Children.Contains(app))
            this.Children.Add(app);
        foreach (TimeRangePanel c in panels.Values)
            c.AddBlock(app);
        
    }

    public void Remove(AppointmentElement element)
    {
        this.Children.Remove(element);
        // -1 marks the element as having no column until layout runs again.
        element.SortIndex = -1;
        foreach (TimeRangePanel c in panels.Values)
            c.RemoveBlock(element);
    }

    /// <summary>
    /// Clears all panels and column indices; with allChildren set, the tracked elements also leave
    /// the child list.
    /// </summary>
    internal void Clear(bool allChildren)
    {
        foreach (TimeRangePanel c in panels.Values)
            c.ClearBlocks();
        foreach (AppointmentElement app in elements)
            app.SortIndex = -1;
        if (allChildren)
            foreach (AppointmentElement app in elements)
                Children.Remove(app);
    }
}

internal class AppointmentBlock : TimeRangePanel
{
    private C1.Framework.Style baseStyle;
    private C1.Framework.Style highlightStyle;
    private C1.Framework.Style currentStyle;

    /// <summary>
    /// A non-empty color is applied to a clone of the style, leaving the shared style unchanged.
    /// </summary>
    internal static AppointmentBlock Create(Color color, C1.Framework.Style style, C1.Framework.Style highlightStyle, DateTime start, TimeSpan duration)
    {
        if (color != Color.Empty)
        {
            style = style.Clone();
            style.BackColor = color;
        }
        return new AppointmentBlock(style, highlightStyle, start, duration);
    }

    private AppointmentBlock(C1.Framework.Style style, C1.Framework.Style highlightStyle, DateTime start, TimeSpan duration)
        : base(start, duration)
    {
        // currentStyle is the style shown when the block is not highlighted; baseStyle is the
        // style that status colors are applied over.
        this.currentStyle = this.baseStyle = this.Style = style;
        this.highlightStyle = highlightStyle;
    }

    internal override bool IsHighlighted
    {
        get
        {
            // Compared by reference with the highlight style.
            return this.Style == this.highlightStyle;
        }
        set
        {
            if (value)
            {
                this.Style = this.highlightStyle;
            }
            else
            {
                this.Style = this.currentStyle;
            }
        }
    }

    /// <summary>
    /// A null status restores the base style; otherwise the status background is combined into a
    /// fresh clone of the base style. Assigning IsHighlighted to itself then shows the new style at
    /// once, unless the block is highlighted.
    /// </summary>
    internal void ApplyStatus(C1.Schedule.Status status)
    {
        this.Status = status;
        if (status == null)
        {
            this.currentStyle = this.baseStyle;
        }
        else
        {
            C1.Framework.Style style = this.baseStyle.Clone();
            C1.Win.Schedule.UI.ScheduleTheme.CombineBackground(style, status, true);
            this.currentStyle = style;
        }
        this.IsHighlighted = this.IsHighlighted;
    }


    /// <summary>
    /// Narrows the base check: a marked slot counts as occupied only if another element in this
    /// panel uses that column and overlaps the given appointment's element in time. When the
    /// appointment has no element here, the slot reads as free, so two appointments can share a
    /// column in one panel when their times do not overlap there.
    /// </summary>
    internal override bool IsSlotOccupied(int slot, C1.Schedule.Appointment appointment)
    {
        if (base.IsSlotOccupied(slot, appointment))
        {
            AppointmentElement element = null;
            foreach (AppointmentElement item in Blocks)
            {
                if (item.BoundAppointment == appointment)
                {
                    element = item;
                    break;
                }
            }
            if (element != null)
            {
                foreach (AppointmentElement item in Blocks)
                {
                    if (item != element && item.SortIndex == slot && item.ViewEnd > element.ViewStart && item.ViewStart < element.ViewEnd)
                        return true;
                }
            }
        }
        return false;
    }
}
