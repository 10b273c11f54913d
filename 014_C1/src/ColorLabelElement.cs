/*
 * A non-wrapping text label with the given horizontal alignment, CenterBottom vertical alignment
 * and font padding.
 */
using C1.Framework;

internal class ColorLabelElement : TextElement
{
   public ColorLabelElement( string text, Alignment alignment = Alignment.LeftCenter )
      : base( text )
   {
      Style = new Style
      {
         WordWrap = false,
         FontPadding = true,
         HorizontalAlignment = alignment,
         VerticalAlignment = Alignment.CenterBottom
      };
   }
}
