using System.Windows.Forms.Design;

namespace C1.Win.Schedule.Design
{
    /// <summary>Designer named by C1Schedule's Designer attribute.</summary>
    internal class C1ScheduleDesigner : ParentControlDesigner { }

    /// <summary>Designer named by C1Calendar's Designer attribute.</summary>
    internal class C1CalendarDesigner : ControlDesigner { }
}
