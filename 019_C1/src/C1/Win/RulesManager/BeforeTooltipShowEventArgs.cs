using System.ComponentModel;

namespace C1.Win.RulesManager
{
  /// <summary>
  /// Provides data for the <see cref="C1RulesManager.BeforeTooltipShow"/> event.
  /// </summary>
  public class BeforeTooltipShowEventArgs : CancelEventArgs
  {
    /// <summary>
    /// Value defaults to null for hovered controls that have no associated value, so handlers must
    /// allow for null.
    /// </summary>
    internal BeforeTooltipShowEventArgs(string name, string toolTip, object value = null)
    {
      Name = name;
      // ToolTip stays writable so a handler can replace the text before display; setting Cancel
      // instead suppresses the tooltip.
      ToolTip = toolTip;
      Value = value;
    }

    /// <summary>
    /// Gets a value representing a value which is hovered.
    /// </summary>
    public object Value { get; private set; }
    /// <summary>
    /// Gets and allow write a value tool tip which will be displayed which tool tip get mouse hover.
    /// </summary>
    public string ToolTip { get; set; }
    /// <summary>
    /// Gets a value representing a name of control which is hovered.
    /// </summary>
    public string Name { get; private set; }
  }
}
