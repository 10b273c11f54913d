namespace C1.Win.RulesManager
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using C1.Win.RulesManager.Model;

    /// <summary>
    /// Represents an interface to set display options per cell using different rules.
    /// </summary>
    public interface IRule : ICloneable, INotifyPropertyChanged, IXmlSerializable
    {
        /// <summary>
        /// Gets or sets the name of the rule.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the collection of item ranges the rule applies to.
        /// </summary>
        ItemRangeCollection AppliesTo { get; }
        /// <summary>
        /// Gets or sets the style applied to the cells if the rule condition
        /// is met.
        /// </summary>
        IItemStyleEx Style { get; set; }
        /// <summary>
        /// Gets or sets the expression that is evaluated to determine was a style
        /// should be applied to a cell or not.
        /// </summary>
        /// <remarks>If the expression is evaluated to a non-zero value the rule is applied
        /// and conditional formatting is shown. If the expression is evaluated to zero
        /// formatting is not applied.</remarks>
        string Expression { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the rule should stop to evaluate after 
        /// the rule is applied to a cell.
        /// </summary>
        bool StopIfTrue { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to rule is applied or not.
        /// </summary>
        bool Enabled { get; set; }
        /// <summary>
        /// Gets a value indicating whether the rule expression is valid and can be evaluated.
        /// </summary>
        bool IsValid { get; }
    }
}
