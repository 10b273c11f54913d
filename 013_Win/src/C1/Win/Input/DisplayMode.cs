namespace C1.Win.Input
{
	/// <summary>
	/// How a tag editor shows its tags: as chips, or as one text of the tags joined by the separator.
	/// </summary>
	public enum DisplayMode
	{
		Tag,
		Text
	}

	/// <summary>
	/// How typed text is matched against the items of a multi-select drop-down.
	/// </summary>
	public enum AutoSuggestMode
	{
		StartsWith,
		Contains
	}
}
