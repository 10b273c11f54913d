using C1.Framework;

/// <summary>
/// Represents the text element within a tag item.
/// </summary>
internal class TagTextElement : TextElement
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TagTextElement"/> class using a string.
	/// </summary>
	/// <param name="text">The text of the element.</param>
	public TagTextElement(string text) : base(text)
	{
	}
}
