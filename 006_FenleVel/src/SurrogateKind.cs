/// <summary>
/// What a UTF-16 code unit is in a surrogate pair (see CharCodes.Classify).
/// </summary>
internal enum SurrogateKind
{
    NotSurrogate,
    HighSurrogate,
    LowSurrogate
}
