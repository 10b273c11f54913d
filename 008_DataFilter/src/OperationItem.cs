/// <summary>
/// Holds an operation's value used for matching, its display text, and the name of the Glyphs
/// member drawn beside it.
/// </summary>
internal class OperationItem
{
	private string itemValue;
	private string itemText;
	private string glyphName;
	public string Value
	{
		get
		{
			return itemValue;
		}
		set
		{
			itemValue = value;
		}
	}

	public string Text
	{
		get
		{
			return itemText;
		}
		set
		{
			itemText = value;
		}
	}

	public string GlyphName
	{
		get
		{
			return glyphName;
		}
		set
		{
			glyphName = value;
		}
	}
}
