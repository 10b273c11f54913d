using C1.Win.RulesManager;

/// <summary>
/// The condition editor of one rule type (solid or gradient): shown for its type, it loads the rule's
/// condition, writes it back and names it.
/// </summary>
internal interface IVisibilityHost
{
    bool Visible { get; set; }
    void LoadFromRule(IRule rule);
    void SaveToRule(IRule rule);
    string GetDisplayText();
}
