/// <summary>
/// Editing state reported by a rule editor surface: ReadOnly is zero, then Editable, then Locked.
/// </summary>
internal enum EditorMode
{
    ReadOnly,
    Editable,
    Locked
}
