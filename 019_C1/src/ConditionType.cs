/// <summary>
/// The conditions a solid rule offers; None2 is a free expression and Delimiter separates groups in
/// the condition list.
/// </summary>
internal enum ConditionType
{
    None2,
    IsNull,
    IsNotNull,
    Contains,
    NotContains,
    StartsWith,
    EndsWith,
    Delimiter,
    GreaterThan2,
    GreaterThanOrEqual2,
    LessThan2,
    LessThanOrEqual2,
    Equal2,
    NotEqual2,
    Between,
    NotBetween
}
