/// <summary>
/// Scroll bar control built by passing true to its base constructor.
/// </summary>
internal class VerticalLayout : ScrollBarControl
{
    public VerticalLayout()
      : base(true)
    {
    }
}
