namespace C1.Win.Themes
{
	/// <summary>
	/// Holds the oldest and newest theme file version strings; both are fixed at type load and
	/// compared as text elsewhere.
	/// </summary>
	internal class ControlThemeVersion
	{
		/// <summary>The minimal supported version of theme files.</summary>
		public static readonly string Min = "1.0 5.0.20133.12";
		/// <summary>The current version of theme files.</summary>
		public static readonly string Current = "1.1 5.0.20141.20";
    }
}
