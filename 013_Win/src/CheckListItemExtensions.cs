using System;
using C1.Win.TreeView;

/// <summary>
/// Both comparisons lower-case the text. IndexOfText returns -1 when the value is absent and 0 for
/// an empty value.
/// </summary>
static class CheckListItemExtensions
{
	/// <summary>
	/// Tries to find entered text in visible item presentation (case-insensitive).
	/// </summary>
	internal static int IndexOfText(this C1CheckListItem source,string  value)
	{
		return source.DisplayText.ToLower().IndexOf(value?.ToLower());
	}
	/// <summary>
	/// Compares entered text with visible item presentation (case-insensitive).
	/// </summary>
	internal static bool EqualsText(this C1CheckListItem source, string value)
	{
		return source.DisplayText.ToLower().Equals(value?.ToLower());
	}
}
