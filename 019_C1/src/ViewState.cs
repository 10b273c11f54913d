/// <summary>
/// View states; Collapsed is explicitly zero and the rest follow as 1 through 5.
/// </summary>
internal enum ViewState
{
    Collapsed = 0,
    Expanded,
    Hidden,
    Visible,
    Disabled,
    Loading
}
