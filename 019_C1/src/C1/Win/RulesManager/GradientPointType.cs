namespace C1.Win.RulesManager
{
	/// <summary>
	/// Specifies values for the <see cref="T:C1.Win.RulesManager.GradientPoint" /> gradient point type.
	/// </summary>
	public enum GradientPointType
	{
		/// <summary>
		/// Default. Maximum value in a gradient.
		/// </summary>
		MaxValue,
		/// <summary>
		/// Minimum value in a gradient.
		/// </summary>
		MinValue,
		/// <summary>
		/// Average value in a gradient.
		/// </summary>
		Average,
		/// <summary>
		/// Specific numeric value in a gradient.
		/// </summary>
		Numeric
	}
}
