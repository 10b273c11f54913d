using C1.Win.TreeView.Styles;

/// <summary>
/// Copies the colours of one check list item state onto another.
/// </summary>
internal static class ItemStyleCopier
{
	public static void CopyTo(ItemStyle destination, ItemStyle source)
	{
		destination.BackColor = source.BackColor;
		destination.ForeColor = source.ForeColor;
	}
}
