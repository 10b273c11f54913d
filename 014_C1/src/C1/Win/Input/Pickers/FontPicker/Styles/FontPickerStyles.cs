using C1.Win.Input.Styles;
using C1.Win.Themes;

namespace C1.Win.Input.Pickers.FontPicker.Styles
{
   /// <summary>
   /// The look of a C1FontPicker: its text box and button, and the drop-down list's colours and items.
   /// </summary>
   public class FontPickerStyles : DropDownControlStyles
   {
      internal FontPickerStyles( BaseThemeProvider provider )
         : base( provider )
      {
         base.DropDown = new FontPickerDropDownStyle();
      }

      public new FontPickerDropDownStyle DropDown => (FontPickerDropDownStyle) base.DropDown;

      /// <summary>
      /// The built-in look, from the system colours.
      /// </summary>
      internal static FontPickerStyles CreateDefault( BaseThemeProvider provider )
      {
         var s = new FontPickerStyles( provider );
         PickerThemeProvider.SetEditorLook( s );
         s.DropDown.Item.SelectionView = C1.Win.Input.SelectionView.Highlight;
         PickerThemeProvider.SetItemLook( s.DropDown.Item );
         return s;
      }
   }

   /// <summary>
   /// The font drop-down: its colours and the rows.
   /// </summary>
   public class FontPickerDropDownStyle : DropDownStyle
   {
      public FontPickerDropDownStyle()
      {
         Item = new ComboBoxItemStyle();
      }

      public ComboBoxItemStyle Item { get => (ComboBoxItemStyle) GetProperty( "Item" ); set => SetProperty( value, "Item" ); }
   }
}
