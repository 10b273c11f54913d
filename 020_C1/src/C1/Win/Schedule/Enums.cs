using System;

namespace C1.Win.Schedule
{
    /// <summary>Actions the end-user may do.</summary>
    [Flags]
    public enum EditOptions
    {
        None = 0,
        AllowAppointmentCreate = 1,
        AllowAppointmentDelete = 2,
        AllowAppointmentEdit = 4,
        AllowDrag = 8,
        AllowInplaceEdit = 16,
        AllowKeyboardDrag = 32,
        All = 63,
    }

    /// <summary>The views of C1Schedule.</summary>
    public enum ScheduleViewEnum { DayView, WorkWeekView, WeekView, MonthView, TimeLineView }

    /// <summary>Slots of the time line: hours (by the time scale) or whole days.</summary>
    public enum TimeLineStyleEnum { Hours, Days }

    /// <summary>Week view layout: Office2003 shows day boxes, Office2007 day columns.</summary>
    public enum WeekViewStyleEnum { Office2003, Office2007 }

    /// <summary>Content of the week tabs in the month view.</summary>
    public enum WeekTabFormat { Floating, Full, WeekNumber }

    /// <summary>Look of the group tabs.</summary>
    public enum GroupTabStyle { Standard, Office2007, Office2016, Flat, FullWidth }

    /// <summary>Look of the week tabs in the month view.</summary>
    public enum WeekTabStyle { Office2007, Office2016 }

    /// <summary>What was under the mouse when the context menu opened.</summary>
    public enum SelectionType { Period, Appointment, TimeInterval, TimeRuler, DayTitle, GroupHeader }

    /// <summary>Icons shown on an appointment.</summary>
    [Flags]
    public enum AppointmentIcons
    {
        None = 0,
        Reminder = 1,
        Occurrence = 2,
        Exception = 4,
        Locked = 8,
        Continued = 16,
        Custom = 32,
    }
}
