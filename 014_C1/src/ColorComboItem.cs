using System.Drawing;
using C1.Framework;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Styles;
using C1.Win.Themes;

internal class ColorComboItem : LabeledColorItem<ComboBoxItemStyle>, IStyleApplier
{
   private static Thickness ItemPadding = new Thickness( 4, 3, 3, 3 );
   private bool highlightSelection;

   public ColorComboItem( Color a, int b = 0 )
      : base( a, b )
   {
   }

   protected override void ApplyStyle( ComboBoxItemStyle a, int b )
   {
      base.ApplyStyle( a, b );

      // A selection frame is drawn only when the style asks for highlight selection.
      highlightSelection = a.SelectionView == C1.Win.Input.SelectionView.Highlight;

      Style.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.Hot.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.Pressed.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.HotPressed.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.Disabled.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
   }

   protected override ComboBoxItemStyle GetItemStyle( BaseStyle a )
   {
      var s = a as ColorPickerStyles;
      return s?.DropDown.Item ?? base.GetItemStyle( a );
   }

   public override void Render( Graphics a, Rectangle b )
   {
      base.Render( a, b );
      this.DrawSelection( a, b );
   }

   private void DrawSelection( Graphics a, Rectangle b )
   {
      if( !highlightSelection )
      {
         return;
      }

      if( IsEnabled )
      {
         // Framed when focused, or while pressed and hot; the hot case uses the hot-pressed border
         // brush.
         if( Focused || IsPressed && IsHot )
         {
            b = Style.Margins.Deflate( b );
            DrawUtil.DrawHighlightSelector( b, a, IsHot ? Style.HotPressed.BorderBrush : Style.Pressed.BorderBrush, RightToLeft, false );
         }
      }
   }
}
