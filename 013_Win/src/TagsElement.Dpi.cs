internal partial class TagsElement
{
  /// <summary>
  /// Mono lacks SystemInformation.GetVerticalScrollBarWidthForDpi: the width at 96 DPI is scaled
  /// here.
  /// </summary>
  private static class SystemInformation
  {
    public static int GetVerticalScrollBarWidthForDpi(int dpi)
    {
      return System.Windows.Forms.SystemInformation.VerticalScrollBarWidth * dpi / 96;
    }
  }
}
