/*
 * A labelled colour item drawn as a picker button, with its swatch styled the same way as the
 * item. A click runs the base click handling and then raises RequestApplyColor. The button style
 * comes from the drop-down button style when given ColorPickerStyles, and otherwise from the base.
 */
using System.Drawing;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Styles;
using C1.Win.Themes;

internal class ColorButtonItem : LabeledColorItem<PickerButtonStyle>
{
   public ColorButtonItem( Color color )
      : base( color, 0 )
   {
   }

   protected override void ApplyStyle( PickerButtonStyle style, int dpi )
   {
      base.ApplyStyle( style, dpi );
      // The swatch is styled with the same button style, so its border colours match the item's.
      Swatch.ApplyStyle( style, dpi );
   }

   public event System.EventHandler RequestApplyColor;

   /// <summary>
   /// A click asks for the button's colour to be applied.
   /// </summary>
   protected override void OnClick()
   {
      base.OnClick();
      RequestApplyColor?.Invoke( this, System.EventArgs.Empty );
   }

   protected override PickerButtonStyle GetButtonStyle( BaseStyle style )
   {
      var s = style as ColorPickerStyles;
      return s?.DropDown.Button ?? base.GetButtonStyle( style );
   }
}
