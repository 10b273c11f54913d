/*
 * Tooltip whose rounded corners follow whether the applied style sets corners.
 */
using C1.Win.SuperTooltip;
using C1.Framework;

internal class StyledTooltip : C1SuperTooltipBase
{
    internal void ApplyCornerStyle(Style style)
    {
        this.RoundedCorners = !style.Corners.IsEmpty;
        base.ApplyStyle(style);
    }

}
