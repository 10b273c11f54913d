/*
 * Gantt bar fill patterns: Empty at zero, then SolidBrush and Gradient, followed by percentage
 * hatches, line hatches and decorative patterns.
 */
namespace C1.Win.Themes.Shared
{
    internal enum Gantt_HatchPattern
    {
        Empty,
        SolidBrush,
        Gradient,
        Percent25,
        Percent50,
        Percent70,
        ForwardDiagonal,
        BackwardDiagonal,
        DiagonalCross,
        Vertical,
        Horizontal,
        NarrowVertical,
        NarrowHorizontal,
        Confetti,
        ZigZag,
    }
}
