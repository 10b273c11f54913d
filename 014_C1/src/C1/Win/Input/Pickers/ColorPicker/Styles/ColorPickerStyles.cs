using System.Drawing;
using C1.Framework;
using C1.Win.Input.Pickers.Styles;
using C1.Win.Input.Styles;
using C1.Win.Themes;

namespace C1.Win.Input.Pickers.ColorPicker.Styles
{
   /// <summary>
   /// The look of a C1ColorPicker: its text box and button, the drop-down's font, the margins of its
   /// number fields, and the drop-down's items, buttons, tabs and fields.
   /// </summary>
   public class ColorPickerStyles : DropDownControlStyles
   {
      internal ColorPickerStyles( BaseThemeProvider provider )
         : base( provider )
      {
         base.DropDown = new ColorPickerDropDownStyle();
      }

      public Font Font { get => (Font) GetProperty( "Font" ); set => SetProperty( value, "Font" ); }

      public new ColorPickerDropDownStyle DropDown => (ColorPickerDropDownStyle) base.DropDown;

      /// <summary>
      /// The built-in look, from the system colours.
      /// </summary>
      internal static ColorPickerStyles CreateDefault( BaseThemeProvider provider )
      {
         var s = new ColorPickerStyles( provider );
         PickerThemeProvider.SetEditorLook( s );
         s.Margins = new Thickness( 2 );

         var item = s.DropDown.Item;
         item.SelectionView = SelectionView.Highlight;
         PickerThemeProvider.SetItemLook( item );

         PickerThemeProvider.SetButtonLook( s.DropDown.Button, new Thickness( 1 ), new Thickness( 4, 2, 4, 2 ) );
         s.DropDown.Button.Pressed.BorderColor = s.DropDown.Button.HotPressed.BorderColor = SystemColors.WindowText;

         var tab = s.DropDown.Tab;
         PickerThemeProvider.SetButtonLook( tab, new Thickness( 1, 1, 1, 0 ), new Thickness( 4, 3, 4, 3 ) );
         tab.Default.BorderColor = SystemColors.Window;
         tab.Pressed.BackColor = tab.HotPressed.BackColor = SystemColors.Window;
         tab.Pressed.BorderColor = tab.HotPressed.BorderColor = SystemColors.ControlDark;

         var editor = s.DropDown.Editor;
         editor.Padding = new Thickness( 0, 0, 0, 4 );
         editor.Default.BackColor = SystemColors.Window;
         editor.Default.ForeColor = SystemColors.WindowText;
         editor.Disabled.BackColor = SystemColors.Control;
         editor.Disabled.ForeColor = SystemColors.GrayText;
         return s;
      }
   }

   /// <summary>
   /// The colour drop-down: its colours, the list items, the buttons and swatches, the tabs and the
   /// number fields.
   /// </summary>
   public class ColorPickerDropDownStyle : DropDownStyle
   {
      public ColorPickerDropDownStyle()
      {
         Item = new ComboBoxItemStyle();
         Button = new PickerButtonStyle();
         Tab = new PickerButtonStyle();
         Editor = new PickerEditorStyle();
      }

      public ComboBoxItemStyle Item { get => (ComboBoxItemStyle) GetProperty( "Item" ); set => SetProperty( value, "Item" ); }
      public PickerButtonStyle Button { get => (PickerButtonStyle) GetProperty( "Button" ); set => SetProperty( value, "Button" ); }
      public PickerButtonStyle Tab { get => (PickerButtonStyle) GetProperty( "Tab" ); set => SetProperty( value, "Tab" ); }
      public PickerEditorStyle Editor { get => (PickerEditorStyle) GetProperty( "Editor" ); set => SetProperty( value, "Editor" ); }
   }
}
