using System.ComponentModel;

namespace C1.Win.RulesManager
{
    /// <summary>
    /// Represents an interface to set advanced options for the rules client.
    /// </summary>
    public interface IViewOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating the types of the CF rules (solid or gradient) 
        /// that are allowed to show.
        /// </summary>
        RuleTypes AllowedRules { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user can change rule names
        /// using the Rule Manager dialog below.
        /// </summary>
        bool CanEditName { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user can change rule priority
        /// from the Rule Manager dialog window.
        /// </summary>
        bool CanChangePriority { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to create
        /// rules that are based on expressions.
        /// <para>If the value is <c>false</c> a drop-down button with an expression editor
        /// hides itself and becames inaccessible.</para>
        /// </summary>
        bool IsExpressionButtonVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to name rules.
        /// </summary>
        bool IsRuleNameVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to disable a rule.
        /// </summary>
        bool IsRuleCheckBoxVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user allows the "Stop if True" option.
        /// </summary>
        bool IsStopIfTrueVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to see rule header.
        /// </summary>
        bool IsHeaderVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to change cell range.
        /// </summary>
        bool IsRangeSelectorVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to specify when rule is executed.
        /// </summary>
        bool IsConditionVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to add new rules.
        /// </summary>
        bool IsAddButtonVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to remove existing rules.
        /// </summary>
        bool IsRemoveButtonVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to change font style in conditional formatting.
        /// </summary>
        bool IsFontStyleVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to change text align in conditional formatting.
        /// </summary>
        bool IsTextAlignVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to change font color in conditional formatting.
        /// </summary>
        bool IsTextColorVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to change background color in conditional formatting.
        /// </summary>
        bool IsBackColorVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to change border color in conditional formatting.
        /// </summary>
        bool IsBorderColorVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to create and edit a histogram.
        /// </summary>
        bool IsHistogramVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user should be allowed to create and edit icons indicators.
        /// </summary>
        bool IsIconsButtonVisible { get; set; }
        /// <summary>
        /// Gets or sets the placement of the inner drop-down and pop-up controls.
        /// </summary>
        PopupPlacement PopupPlacement { get; set; }
    }

    /// <summary>
    /// Defines the position of internal drop-down and pop-up controls.
    /// </summary>
    public enum PopupPlacement
    {
        /// <summary>
        /// Default mode of inner controls placement are drop-down mode for the <see cref="IViewOptions.PopupPlacement"/> property, and picker placement for the rule manager property.
        /// <para>The default mode can differ depending on the application style.</para>
        /// </summary>
        Default,
        /// <summary>
        /// A drop-down placement.
        /// </summary>
        DropDown,
        /// <summary>
        /// A picker placement.
        /// </summary>
        Picker
    }
}
