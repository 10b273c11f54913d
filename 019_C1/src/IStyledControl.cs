/*
 * Common contract for styled controls: a Style, Enabled and Visible flags, and applying
 * RulesManagerStyles.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;

internal interface IStyledControl {
    Style Style { get; }
    bool Enabled { get; set; }
    bool Visible { get; set; }
    void ApplyStyles(RulesManagerStyles styles);
}
