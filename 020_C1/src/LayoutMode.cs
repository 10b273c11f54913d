/// <summary>Which appointments SlotLayout.LayoutAppointments places, and how.</summary>
internal enum LayoutMode { TimeSlots, AllDay, AllDayOnly, ShortOnly, Horizontal }

/// <summary>How a click changes the calendar's day selection.</summary>
internal enum SelectionMode { Replace, Extend, Toggle }
