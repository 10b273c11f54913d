using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Licensing;
using C1.Win.Input.Base;
using C1.Win.Input.Base.Editors;
using C1.Win.Input.Pickers.ColorPicker;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Themes;

namespace C1.Win.Input.Pickers
{
   /// <summary>
   /// A colour editor: its text box shows Color in the Format, and its drop-down holds the System and
   /// Web colour lists and the Custom tab (swatch grid, RGBA fields and Apply). Picking a colour sets
   /// Color and closes the drop-down.
   /// </summary>
   public class C1ColorPicker : C1PickerBase
   {
      private Color color;
      private ColorFormatType format;

      public C1ColorPicker()
         : base( new PickerThemeProvider( ColorPickerStyles.CreateDefault ) )
      {
         ProviderInfo.RequestLicense( typeof( C1ColorPicker ), this );
         HostedControl = new TextEditorBase();
         ShowValue();
         ApplyStyle();
      }

      public Color Color
      {
         get => color;
         set
         {
            color = value;
            ShowValue();
         }
      }

      /// <summary>
      /// The form the text box shows the colour in.
      /// </summary>
      public ColorFormatType Format
      {
         get => format;
         set
         {
            format = value;
            ShowValue();
         }
      }

      public ColorPickerStyles Styles => (ColorPickerStyles) ThemeProvider.CurrentTheme;

      internal override string ValueText => FormatColor( color, format );

      internal override bool TakeText( string text )
      {
         if( !TryParseColor( text, out Color parsed ) )
         {
            return false;
         }
         color = parsed;
         return true;
      }

      /// <summary>
      /// A colour's text: Name gives the colour's name (an unnamed one in Hex), RGB
      /// "R, G, B", ARGB "A, R, G, B", Hex "#AARRGGBB", Default the name of a named colour, else
      /// "R, G, B" when opaque and "A, R, G, B" when not; Color.Empty shows the empty-colour caption.
      /// </summary>
      internal static string FormatColor( Color c, ColorFormatType format )
      {
         if( c.IsEmpty )
         {
            return Strings.ColorPicker.EmptyColor;
         }

         switch( format )
         {
            case ColorFormatType.Name:
               return c.IsNamedColor ? c.Name : FormatColor( c, ColorFormatType.Hex );
            case ColorFormatType.RGB:
               return $"{c.R}, {c.G}, {c.B}";
            case ColorFormatType.ARGB:
               return $"{c.A}, {c.R}, {c.G}, {c.B}";
            case ColorFormatType.Hex:
               return $"#{c.A:X2}{c.R:X2}{c.G:X2}{c.B:X2}";
            default:
               return c.IsNamedColor ? c.Name : c.A == 255 ? $"{c.R}, {c.G}, {c.B}" : $"{c.A}, {c.R}, {c.G}, {c.B}";
         }
      }

      /// <summary>
      /// Reads a colour in any of the formats: a known colour's name (any case), "#RRGGBB" or
      /// "#AARRGGBB", "R, G, B" or "A, R, G, B" (each 0 to 255); an empty text or the empty-colour
      /// caption is Color.Empty. False for any other text.
      /// </summary>
      internal static bool TryParseColor( string text, out Color c )
      {
         c = Color.Empty;
         if( text.Length == 0 || text == Strings.ColorPicker.EmptyColor )
         {
            return true;
         }

         if( text[ 0 ] == '#' )
         {
            if( ( text.Length != 7 && text.Length != 9 )
               || !int.TryParse( text.Substring( 1 ), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int argb ) )
            {
               return false;
            }
            c = Color.FromArgb( text.Length == 7 ? argb | unchecked( (int) 0xFF000000 ) : argb );
            return true;
         }

         string[] parts = text.Split( ',' );
         if( parts.Length == 3 || parts.Length == 4 )
         {
            var values = new int[ parts.Length ];
            for( int i = 0; i < parts.Length; i++ )
            {
               if( !int.TryParse( parts[ i ].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out values[ i ] ) || values[ i ] > 255 )
               {
                  return false;
               }
            }
            c = parts.Length == 3 ? Color.FromArgb( values[ 0 ], values[ 1 ], values[ 2 ] ) : Color.FromArgb( values[ 0 ], values[ 1 ], values[ 2 ], values[ 3 ] );
            return true;
         }

         c = PaletteDefaults.Default.WebColors.Concat( PaletteDefaults.Default.SystemColors )
            .FirstOrDefault( k => string.Equals( k.Name, text, StringComparison.OrdinalIgnoreCase ) );
         return !c.IsEmpty;
      }

      protected override IDropDownForm CreateDropDownForm()
      {
         return new ColorPickerDropDown( this );
      }

      protected override void OnDropDownOpening( CancelEventArgs e )
      {
         base.OnDropDownOpening( e );
         ( (ColorPickerDropDown) Form ).Panel.SelectedColor = color;
      }

      /// <summary>
      /// The drop-down: a ColorPickerDropDownPanel in a view that hands the keys and mouse moves to it;
      /// the colour the panel reports becomes the picker's Color and closes the drop-down.
      /// </summary>
      private class ColorPickerDropDown : DropDownForm
      {
         public ColorPickerDropDown( C1ColorPicker owner )
            : base( owner )
         {
            Panel = new ColorPickerDropDownPanel();
            Panel.ColorChanged2 += ( s, e ) =>
            {
               owner.Color = Panel.SelectedColor;
               owner.DroppedDown = false;
            };
            Control = new PanelView( Panel );
            PlainBorders = true;
         }

         public ColorPickerDropDownPanel Panel { get; }

         protected override Size GetContentSize()
         {
            Size size = Panel.GetPreferredSize( Size.Empty );
            Control.Size = size;
            return size + new Size( 2, 2 );
         }

         public override void ApplyStyle( BaseStyle style, int monitorId )
         {
            var s = (ColorPickerStyles) style;
            BorderColor = s.DropDown.BorderColor;
            BackColor = s.DropDown.BackColor;
            Panel.ApplyStyle( style, ( (XView) Control ).DeviceDpi );
         }

         private class PanelView : XView
         {
            private readonly ColorPickerDropDownPanel panel;

            public PanelView( ColorPickerDropDownPanel panel )
            {
               this.panel = panel;
               Element = panel;
            }

            protected override bool IsInputKey( Keys keyData )
            {
               switch( keyData & Keys.KeyCode )
               {
                  case Keys.Up:
                  case Keys.Down:
                  case Keys.Left:
                  case Keys.Right:
                  case Keys.Enter:
                     return true;
               }
               return base.IsInputKey( keyData );
            }

            /// <summary>
            /// Tab and Shift+Tab move through the tabs and the Custom tab's parts.
            /// </summary>
            protected override bool ProcessDialogKey( Keys keyData )
            {
               if( ( keyData & Keys.KeyCode ) == Keys.Tab && ( keyData & ( Keys.Control | Keys.Alt ) ) == 0 )
               {
                  return ( keyData & Keys.Shift ) == 0 ? panel.NavigateForward() : panel.NavigateBackward();
               }
               return base.ProcessDialogKey( keyData );
            }

            /// <summary>
            /// Enter takes the colour selected in the System or Web list, else clicks the focused
            /// element; the arrows move through the list or the swatch grid.
            /// </summary>
            protected override void OnKeyDown( KeyEventArgs e )
            {
               if( e.KeyCode == Keys.Enter )
               {
                  panel.ActivateCurrent();
                  if( !Visible )
                  {
                     return;
                  }
               }

               base.OnKeyDown( e );
               if( e.Handled )
               {
                  return;
               }

               switch( e.KeyCode )
               {
                  case Keys.Up:
                     e.Handled = panel.NavigateUp();
                     break;
                  case Keys.Down:
                     e.Handled = panel.NavigateDown();
                     break;
                  case Keys.Left:
                     e.Handled = panel.CanMoveLeft();
                     break;
                  case Keys.Right:
                     e.Handled = panel.CanMoveRight();
                     break;
               }
            }

            protected override void OnMouseMove( MouseEventArgs e )
            {
               base.OnMouseMove( e );
               panel.OnMouseMove( e );
            }
         }
      }
   }
}
