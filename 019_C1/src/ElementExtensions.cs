/*
 * Mouse-state helpers and size measures for C1.Framework elements. The four state helpers set a
 * flag and, where relevant, the host cursor. They mark the element dirty only if it is not dirty
 * already, so repeated events do not call SetDirty again.
 */
using System.Collections;
using System.Windows.Forms;
using C1.Framework;

internal static class ElementExtensions
{
  internal static void ApplyHotState(this Element element)
  {
    if (element.HostControl != null)
      element.HostControl.Cursor = Cursors.Hand;
    element.IsHot = true;
    if (element.IsDirty)
      return;
    element.SetDirty(true);
  }

  internal static void ClearHotState(this Element element)
  {
    // A focused element keeps its hot state and hand cursor when the mouse leaves.
    if (element.Focused)
      return;
    if (element.HostControl != null)
      element.HostControl.Cursor = Cursors.Default;
    element.IsHot = false;
    if (element.IsDirty)
      return;
    element.SetDirty(true);
  }

  internal static void PressElement(this Element element, MouseEventArgs e)
  {
    // Only the left button changes the pressed state; other buttons leave it untouched.
    if (e.Button != MouseButtons.Left)
      return;
    element.IsPressed = true;
    if (element.IsDirty)
      return;
    element.SetDirty(true);
  }

  internal static void ReleaseElement(this Element element, MouseEventArgs e)
  {
    if (e.Button != MouseButtons.Left)
      return;
    element.IsPressed = false;
    if (element.IsDirty)
      return;
    element.SetDirty(true);
  }

  internal static int GetRemainingWidth(this Element element)
  {
    int num1 = 0;
    int num2 = element.Width;
    if (element.Style != null)
    {
      num1 = element.Style.ChildSpacing.Width;
      // Subtracting the insets minus one spacing cancels the extra spacing charged per child
      // below. With Width 200, insets 4+6+2, spacing 5 and visible children 50 and 40, the result
      // is 200-12+5-55-45 = 93, which leaves exactly one gap between the two children.
      num2 -= element.Style.Margins.Width + element.Style.Padding.Width + element.Style.Border.Width - num1;
    }
    foreach (Element child in (ArrayList) element.Children)
    {
      if (child.Visible)
        num2 -= child.Width + num1;
    }
    return num2;
  }

  internal static int GetInnerWidth(this Element element)
  {
    int num = element.Width;
    if (element.Style != null)
      num -= element.Style.Padding.Width + element.Style.Margins.Width + element.Style.Border.Width;
    return num;
  }

  internal static int GetInnerHeight(this Element element)
  {
    int num = element.Height;
    if (element.Style != null)
      num -= element.Style.Padding.Height + element.Style.Margins.Height + element.Style.Border.Height;
    return num;
  }
}
