namespace C1.Win.RulesManager
{
	/// <summary>
	/// Specifies values for C1.Win.RulesManager.IRule rule type.
	/// </summary>
	public enum RuleTypes
	{
		/// <summary>
		/// Default. Rule without style.
		/// </summary>
		None,
		/// <summary>
		/// Rule with solid style. Use <see cref="P:C1.Win.RulesManager.IRule.Style" /> to set up rule style.
		/// </summary>
		Solid,
		/// <summary>
		/// Rule with gradient style. Use <see cref="P:C1.Win.RulesManager.IRule.Gradient" /> to set up rule style.
		/// </summary>
		Gradient
	}
}
