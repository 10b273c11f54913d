/// <summary>
/// Pairs BeginUpdate and EndUpdate around a batch of changes.
/// </summary>
internal interface IUpdatable {
    void BeginUpdate();
    void EndUpdate();
}
