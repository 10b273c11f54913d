/// <summary>
/// Holds rules for one engine and can reload them from Owner.
/// </summary>
internal interface IRuleHolder
{
    IRuleEngine Owner { get; }
    bool IsActive { get; set; }
    void Reload();
}
