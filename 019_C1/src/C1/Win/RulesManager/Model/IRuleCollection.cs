namespace C1.Win.RulesManager.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents strongly typed rule collection.
    /// </summary>
    public interface IRuleCollection : System.Collections.Generic.IList<IRule>
    {
        /// <summary>
        /// Appends the rules specified in the <paramref name="rules"/> to the collection.
        /// </summary>
        /// <param name="rules">An enumerable collection of rules that should be added.</param>
        void AddRange(IEnumerable<IRule> rules);
        /// <summary>
        /// Increases priority of the specified <paramref name="rule"/>.
        /// </summary>
        /// <param name="rule">A rule of which priority should be increased.</param>
        void IncreasePriority(IRule rule);
        /// <summary>
        /// Decreases the priority of the specified <paramref name="rule"/>.
        /// </summary>
        /// <param name="rule">A rule of which priority should be decreased.</param>
        void DecreasePriority(IRule rule);
    }
}
