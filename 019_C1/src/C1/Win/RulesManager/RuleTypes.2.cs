namespace C1.Win.RulesManager {
    using System.Xml.Serialization;

    /// <summary>
    /// Represents an kind of rule.
    /// </summary>
    public enum RuleTypes : int
    {
        /// <summary>
        /// Represents no rule.
        /// </summary>
        None = 0,
        /// <summary>
        /// Represents solid color rule.
        /// </summary>
        Solid = 1,
        /// <summary>
        /// Represents gradient color rule.
        /// </summary>
        Gradient = 2,
        /// <summary>
        /// Represents any color rule.
        /// </summary>
        All = 65535
    }
}
