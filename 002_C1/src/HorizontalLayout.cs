/// <summary>
/// Scroll bar control built by passing false to its base constructor.
/// </summary>
internal class HorizontalLayout : ScrollBarControl
{
    public HorizontalLayout()
      : base(false)
    {
    }
}
