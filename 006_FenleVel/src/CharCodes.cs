internal partial class CharCodes
{
	/// <summary>
	/// Each constant's value equals its numeric suffix, giving a contiguous run from 0 through 35
	/// with no gaps or duplicates.
	/// </summary>
	public const byte Code0 = 0;

	public const byte Code1 = 1;

	public const byte Code2 = 2;

	public const byte Code3 = 3;

	public const byte Code4 = 4;

	public const byte Code5 = 5;

	public const byte Code6 = 6;

	public const byte Code7 = 7;

	public const byte Code8 = 8;

	public const byte Code9 = 9;

	public const byte Code10 = 10;

	public const byte Code11 = 11;

	public const byte Code12 = 12;

	public const byte Code13 = 13;

	public const byte Code14 = 14;

	public const byte Code15 = 15;

	public const byte Code16 = 16;

	public const byte Code17 = 17;

	public const byte Code18 = 18;

	public const byte Code19 = 19;

	public const byte Code20 = 20;

	public const byte Code21 = 21;

	public const byte Code22 = 22;

	public const byte Code23 = 23;

	public const byte Code24 = 24;

	public const byte Code25 = 25;

	public const byte Code26 = 26;

	public const byte Code27 = 27;

	public const byte Code28 = 28;

	public const byte Code29 = 29;

	public const byte Code30 = 30;

	public const byte Code31 = 31;

	public const byte Code32 = 32;

	public const byte Code33 = 33;

	public const byte Code34 = 34;

	public const byte Code35 = 35;

	/// <summary>
	/// Sorts a single UTF-16 code unit by its position in the surrogate block, without checking
	/// whether it forms a valid pair with a neighbour.
	/// </summary>
	public static SurrogateKind Classify(char value)
	{
		// The outer test covers the whole surrogate block; the inner split at DBFF picks high
		// versus low, so D83D gives HighSurrogate, DE00 gives LowSurrogate, and 'A' gives
		// NotSurrogate.
		return ((value >= '\ud800' && value <= '\udfff') ? ((value <= '\udbff') ? SurrogateKind.HighSurrogate : SurrogateKind.LowSurrogate) : SurrogateKind.NotSurrogate);
	}
}
