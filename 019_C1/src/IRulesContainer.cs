using System.ComponentModel;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Model;

/// <summary>
/// Represents an interface for the client that contains the rules collection.
/// </summary>
internal interface IRulesContainer
{
    /// <summary>
    /// Called when the rules list changed.
    /// </summary>
    event ListChangedEventHandler RulesChanged;
    /// <summary>
    /// Gets the <see cref="RuleCollection"/> containing rules for the client.
    /// </summary>
    RuleCollection Rules { get; }
    /// <summary>
    /// Gets or sets an instance of <see cref="IViewOptions"/> for the client.
    /// </summary>
    IViewOptions Options { get; set; }
}
