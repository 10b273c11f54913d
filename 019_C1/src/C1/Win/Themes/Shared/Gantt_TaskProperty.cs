/*
 * Gantt task property identifiers; None at zero, then task fields in order from Name through
 * Notes.
 */
namespace C1.Win.Themes.Shared
{
    internal enum Gantt_TaskProperty
    {
        None,
        Name,
        Mode,
        Calendar,
        Duration,
        DurationUnits,
        Start,
        Finish,
        PercentComplete,
        Deadline,
        ConstraintType,
        ConstraintDate,
        Predecessors,
        ResourceNames,
        Notes,
    }
}
