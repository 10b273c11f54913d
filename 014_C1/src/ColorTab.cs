using C1.Framework;
using C1.Win.Input.Pickers.Styles;

/// <summary>
/// A tab of the colour drop-down (System, Web, Custom): a button with a centred caption.
/// </summary>
internal class ColorTab : ItemElementBase<PickerButtonStyle>
{
   public ColorTab( string text )
      : base( true, new ColorLabelElement( text, Alignment.Center ) )
   {
   }
}
