using C1.Framework;

internal class ColorLabelElement : TextElement
{
   public ColorLabelElement( string a, Alignment b = Alignment.LeftCenter )
      : base( a )
   {
      // No wrapping, so labels stay on one line.
      Style = new Style
      {
         WordWrap = false,
         FontPadding = true,
         HorizontalAlignment = b,
         VerticalAlignment = Alignment.CenterBottom
      };
   }
}
