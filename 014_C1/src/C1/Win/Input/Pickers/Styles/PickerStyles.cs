using System.Drawing;
using C1.Framework;
using C1.Win.Input;
using C1.Win.Input.Styles;
using C1.Win.Themes;

namespace C1.Win.Input.Pickers.Styles
{
   /// <summary>
   /// The look of a drop-down button (swatch, colour button, tab, Apply): its border and padding and
   /// the colours of its states.
   /// </summary>
   public class PickerButtonStyle : ItemStyle<StateElementStyle>
   {
      public Thickness Border { get => (Thickness) GetProperty( "Border" ); set => SetProperty( value, "Border" ); }
      public Thickness Padding { get => (Thickness) GetProperty( "Padding" ); set => SetProperty( value, "Padding" ); }
   }

   /// <summary>
   /// The look of the drop-down's number fields (red, green, blue, alpha): what C1NumericEdit's styles take.
   /// </summary>
   public class PickerEditorStyle : BaseStyle
   {
      public Font Font { get => (Font) GetProperty( "Font" ); set => SetProperty( value, "Font" ); }
      public Thickness Border { get => (Thickness) GetProperty( "Border" ); set => SetProperty( value, "Border" ); }
      public Thickness Padding { get => (Thickness) GetProperty( "Padding" ); set => SetProperty( value, "Padding" ); }
      public Thickness Margins { get => (Thickness) GetProperty( "Margins" ); set => SetProperty( value, "Margins" ); }
      public StateColors Default { get; set; } = new StateColors();
      public StateColors Hot { get; set; } = new StateColors();
      public StateColors Focused { get; set; } = new StateColors();
      public StateColors Disabled { get; set; } = new StateColors();
      public StateColors Readonly { get; set; } = new StateColors();
      public EditorButtonColors Button { get; set; } = new EditorButtonColors();
   }
}
