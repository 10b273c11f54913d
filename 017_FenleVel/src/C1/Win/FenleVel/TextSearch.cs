namespace C1.Win.FenleVel
{
	/// <summary>
	/// What to search for in the pane's document and how.
	/// </summary>
	public class C1TextSearchArgs
	{
		public string Text { get; set; }
		public bool FromTop { get; set; }
		public bool Forward { get; set; }
		public bool IgnoreCase { get; set; }
		public bool WholeWord { get; set; }
	}

	/// <summary>
	/// A found piece of text: its page, its start in the page text, its text and the text around it.
	/// </summary>
	public class C1TextFragment
	{
		public C1TextFragment(int pageIdx, int startPos, int length)
		{
			PageIdx = pageIdx;
			StartPos = startPos;
			Length = length;
		}

		public int PageIdx { get; private set; }
		public int StartPos { get; private set; }
		public int Length { get; private set; }
		public string Text { get; set; }
		public string Prefix { get; set; }
		public string Suffix { get; set; }
	}
}
