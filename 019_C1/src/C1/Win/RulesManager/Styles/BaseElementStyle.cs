/*
 * Stores four layout values (padding, margins, border and corners) in the property store inherited
 * from BaseC1FrameworkStyle, and starts each of them at empty. ApplyToStyle first applies the base
 * settings to a target Style, then writes DPI-scaled copies of the four values onto it. The stored
 * values therefore stay in unscaled units, and scaling happens only when a style is applied. Each
 * property has a ShouldSerialize and Reset pair, which the Windows Forms designer finds by naming
 * convention.
 */
using System.ComponentModel;
using C1.Framework;
using C1.Win.RulesManager.Localization;
using C1.Win.Themes;

namespace C1.Win.RulesManager.Styles
{
  /// <summary>
  /// An abstract base class for various style types.
  /// </summary>
  public abstract class BaseElementStyle : BaseC1FrameworkStyle
  {
    /// <summary>
    /// Every layout value starts empty, so a new style adds no spacing and no rounding until one is
    /// set.
    /// </summary>
    internal BaseElementStyle()
    {
      Padding = Thickness.Empty;
      Margins = Thickness.Empty;
      Border = Thickness.Empty;
      Corners = C1.Framework.Corners.Empty;
    }

    /// <inheritdoc />
    public override bool ApplyToStyle(Style dst)
    {
      // A null target returns false before the base call, so nothing is applied.
      if (dst == null)
        return false;

      // The base settings are applied first, and only then are the scaled layout values below set
      // on dst.
      base.ApplyToStyle(dst);

      // ScaleThickness rounds each side on its own. For example, at scale 1.5 a padding side of 3
      // gives (int)(4.5 + 0.4995) = 4.
      dst.Padding = DrawingHelpers.DpiScaling.ScaleThickness(Padding);
      dst.Margins = DrawingHelpers.DpiScaling.ScaleThickness(Margins);
      dst.Border = DrawingHelpers.DpiScaling.ScaleThickness(Border);
      // No thickness helper exists for Corners, so each radius is scaled separately with ScaleInt,
      // in left-top, right-top, left-bottom, right-bottom order.
      dst.Corners = new Corners(DrawingHelpers.DpiScaling.ScaleInt(Corners.LeftTop), DrawingHelpers.DpiScaling.ScaleInt(Corners.RightTop), DrawingHelpers.DpiScaling.ScaleInt(Corners.LeftBottom), DrawingHelpers.DpiScaling.ScaleInt(Corners.RightBottom));

      return true;
    }

    /// <summary>
    /// Gets or sets the thickness of the padding between the element edges and its content.
    /// </summary>
    [C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Thickness Padding
    {
      // The string key must match the one used in ShouldSerializePadding and ResetPadding, or the
      // designer will check and reset a different entry.
      get { return (Thickness)GetProperty("Padding"); }
      set { SetProperty(value, "Padding"); }
    }

    internal bool ShouldSerializePadding()
    {
      // Padding is written to designer code only while it differs from the store's default.
      return !IsDefaultProperty("Padding");
    }

    internal void ResetPadding()
    {
      ResetProperty("Padding");
    }

    /// <summary>
    /// Gets or sets the thickness of the margins around the element.
    /// </summary>
    [C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Thickness Margins
    {
      get { return (Thickness)GetProperty("Margins"); }
      set { SetProperty(value, "Margins"); }
    }

    internal bool ShouldSerializeMargins()
    {
      return !IsDefaultProperty("Margins");
    }

    internal void ResetMargins()
    {
      ResetProperty("Margins");
    }

    /// <summary>
    /// Gets or sets the thickness of the border around the element.
    /// </summary>
    [C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual Thickness Border
    {
      // Border is virtual, but ShouldSerializeBorder and ResetBorder still work on the store key
      // "Border" directly.
      get { return (Thickness)GetProperty("Border"); }
      set { SetProperty(value, "Border"); }
    }

    internal bool ShouldSerializeBorder()
    {
      return !IsDefaultProperty("Border");
    }

    internal void ResetBorder()
    {
      ResetProperty("Border");
    }

    /// <summary>
    /// Gets or sets corners of the element.
    /// </summary>
    [C1Description("Style.Corners", "Gets or sets corners of the element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Corners Corners
    {
      get { return (Corners)GetProperty("Corners"); }
      set { SetProperty(value, "Corners"); }
    }

    internal bool ShouldSerializeCorners()
    {
      return !IsDefaultProperty("Corners");
    }

    internal void ResetCorners()
    {
      ResetProperty("Corners");
    }
  }
}
