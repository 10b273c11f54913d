/*
 * Classifies a rule as None, Solid or Gradient, judged by which parts of its style's gradient
 * settings are filled in.
 */
using C1.Win.RulesManager;

internal static class RuleTypeExtensions
{
	internal static RuleTypes GetRuleType(this IRule rule)
	{
		if (rule == null)
		{
			return RuleTypes.None;
		}
		// A rule without a style or gradient still counts as Solid; only a null rule gives None.
		if (rule.Style == null || rule.Style.Gradient == null)
		{
			return RuleTypes.Solid;
		}
		GradientSettings gradient = rule.Style.Gradient;
		if (gradient.BackgroundPoints != null && gradient.BackgroundPoints.Length != 0)
		{
			return RuleTypes.Gradient;
		}
		// Histogram points count only with a non-empty histogram colour, and icon points only with
		// a non-zero icon list.
		if (!gradient.HistogramColor.IsEmpty && gradient.HistogramPoints != null && gradient.HistogramPoints.Length != 0)
		{
			return RuleTypes.Gradient;
		}
		if (gradient.IconList != 0 && gradient.IconPoints != null && gradient.IconPoints.Length != 0)
		{
			return RuleTypes.Gradient;
		}
		return RuleTypes.Solid;
	}
}
