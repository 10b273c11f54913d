using C1.Win.RulesManager;

/// <summary>
/// A part of the rule editor that shows or hides its pieces by the view options.
/// </summary>
internal interface IRuleTypePanel
{
    void ApplyViewOptions(IViewOptions viewOptions);
}
