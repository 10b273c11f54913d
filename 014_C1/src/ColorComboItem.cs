/*
 * A labelled colour item for a combo box drop-down. Its padding is scaled to the device DPI and
 * applied to every visual state. When the item style asks for the Highlight selection view, a
 * highlight frame is drawn after the base rendering. The item style comes from the drop-down item
 * style when given ColorPickerStyles.
 */
using System.Drawing;
using C1.Framework;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Styles;
using C1.Win.Themes;

internal class ColorComboItem : LabeledColorItem<ComboBoxItemStyle>, IStyleApplier
{
   /// <summary>
   /// Shared padding that ApplyStyle scales to the device DPI for the default, hot, pressed,
   /// hot-pressed and disabled states, so the content does not shift when the state changes.
   /// </summary>
   private static Thickness ItemPadding = new Thickness( 4, 3, 3, 3 );
   private bool highlightSelection;

   public ColorComboItem( Color color, int insertPosition = 0 )
      : base( color, insertPosition )
   {
   }

   protected override void ApplyStyle( ComboBoxItemStyle style, int dpi )
   {
      base.ApplyStyle( style, dpi );

      // Recorded here so that DrawSelection draws its frame only in the Highlight selection view.
      highlightSelection = style.SelectionView == C1.Win.Input.SelectionView.Highlight;

      Style.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.Hot.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.Pressed.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.HotPressed.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
      Style.Disabled.Padding = base.ScaleToDeviceDPI( ColorComboItem.ItemPadding );
   }

   protected override ComboBoxItemStyle GetItemStyle( BaseStyle style )
   {
      var s = style as ColorPickerStyles;
      return s?.DropDown.Item ?? base.GetItemStyle( style );
   }

   public override void Render( Graphics g, Rectangle bounds )
   {
      base.Render( g, bounds );
      this.DrawSelection( g, bounds );
   }

   private void DrawSelection( Graphics g, Rectangle bounds )
   {
      // In any other selection view the item is rendered by the base alone.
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
            // The frame is drawn inside the margins so it sits within the item's own area.
            bounds = Style.Margins.Deflate( bounds );
            DrawUtil.DrawHighlightSelector( bounds, g, IsHot ? Style.HotPressed.BorderBrush : Style.Pressed.BorderBrush, RightToLeft, false );
         }
      }
   }
}
