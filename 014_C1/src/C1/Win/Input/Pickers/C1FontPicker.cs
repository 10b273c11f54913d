/*
 * A picker control for a font family name. The constructor lists the installed families once into
 * options, which then feeds both the text box's auto-completion and the drop-down list. TakeText
 * accepts typed text only when it names a listed family, ignoring case. The drop-down list writes
 * its selection back through SelectedFontFamily. Moving through the list while it reports keyboard
 * navigation updates the value but keeps the drop-down open, while a click or Enter closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Util.Licensing;
using C1.Win.Input.Base;
using C1.Win.Input.Pickers.FontPicker.Styles;

namespace C1.Win.Input.Pickers
{
   /// <summary>
   /// A font family editor: its text box completes typed font names, and its drop-down lists the
   /// installed font families, each drawn in its own font. Picking one sets SelectedFontFamily and
   /// closes the drop-down.
   /// </summary>
   public class C1FontPicker : C1PickerBase
   {
      private const int IconSize = 20;
      private static readonly Keys[] ListKeys = { Keys.Up, Keys.Down, Keys.PageUp, Keys.PageDown, Keys.Enter };

      private readonly FontPickerOptions options;
      private string selectedFontFamily = string.Empty;

      public C1FontPicker()
         : base( new PickerThemeProvider( FontPickerStyles.CreateDefault ) )
      {
         ProviderInfo.RequestLicense( typeof( C1FontPicker ), this );
         // Built before the text box, since its item names become the auto-completion source.
         options = CreateOptions( FontFamily.Families );

         TextBox box = new FontPickerEditBox( this ).TextBox;
         box.AutoCompleteSource = AutoCompleteSource.CustomSource;
         box.AutoCompleteCustomSource.AddRange( options.Items.Select( i => i.Name ).ToArray() );
         HostedControl = box;
         ApplyStyle();
      }

      public string SelectedFontFamily
      {
         get => selectedFontFamily;
         set
         {
            // Null is stored as empty, so the getter never returns null.
            selectedFontFamily = value ?? string.Empty;
            ShowValue();
         }
      }

      public FontPickerStyles Styles => (FontPickerStyles) ThemeProvider.CurrentTheme;

      internal override string ValueText => selectedFontFamily;

      internal override bool TakeText( string text )
      {
         // For example, arial becomes the listed Arial. Empty text clears the value and succeeds;
         // any other unlisted text is refused and leaves the value as it was.
         string name = FindFontFamily( options, text );
         if( name == null && text.Length > 0 )
         {
            return false;
         }
         selectedFontFamily = name ?? string.Empty;
         return true;
      }

      /// <summary>
      /// The list's items, by name: one per family name that has a regular, bold or italic face, the
      /// name drawn in that face.
      /// </summary>
      internal static FontPickerOptions CreateOptions( IEnumerable<FontFamily> families )
      {
         var result = new FontPickerOptions { IconSize = IconSize };
         foreach( FontFamily family in families.OrderBy( f => f.Name, StringComparer.CurrentCultureIgnoreCase ) )
         {
            FontStyle[] faces = { FontStyle.Regular, FontStyle.Bold, FontStyle.Italic };
            // When none of the three faces is available, FirstOrDefault yields Regular, which the
            // next check then rejects, so such a family is left out.
            FontStyle face = faces.FirstOrDefault( family.IsStyleAvailable );
            // Families whose names differ only in case are listed once, under the name that comes
            // first in sort order.
            if( family.IsStyleAvailable( face ) && FindFontFamily( result, family.Name ) == null )
            {
               result.Items.Add( new FontPickerOptions.FontPickerItemData { Name = family.Name, Font = new Font( family, Defaults.FontSize, face ) } );
            }
         }
         return result;
      }

      /// <summary>
      /// The listed name a text names, in any case (null: none).
      /// </summary>
      internal static string FindFontFamily( FontPickerOptions options, string text )
      {
         // Matching is ordinal and case-insensitive, while the list itself is sorted
         // case-insensitively by the current culture.
         return options.Items.Select( i => i.Name ).FirstOrDefault( n => string.Equals( n, text, StringComparison.OrdinalIgnoreCase ) );
      }

      protected override IDropDownForm CreateDropDownForm()
      {
         var list = new FontPickerListView( options );
         list.SelectionChanged += ( s, e ) =>
         {
            SelectedFontFamily = list.SelectedName;
            // While the list reports keyboard navigation, the drop-down stays open as the
            // selection moves; any other selection change closes it.
            if( !list.KeyboardNavigating )
            {
               DroppedDown = false;
            }
         };
         // A mouse press ends keyboard navigation, so a selection made by clicking closes the
         // drop-down.
         list.MouseDown += ( s, e ) => list.KeyboardNavigating = false;
         // the list takes the keys it handles in OnKeyDown
         list.PreviewKeyDown += ( s, e ) => e.IsInputKey |= Array.IndexOf( ListKeys, e.KeyCode ) >= 0;
         list.KeyDown += ( s, e ) =>
         {
            // Enter closes the drop-down even while keyboard navigation is keeping it open.
            if( e.KeyCode == Keys.Enter )
            {
               DroppedDown = false;
            }
         };
         return new FontPickerDropDown( this ) { Control = list };
      }

      /// <summary>
      /// Valid only once the drop-down built by CreateDropDownForm is the current Form; the casts
      /// fail otherwise.
      /// </summary>
      private FontPickerListView List => (FontPickerListView) ( (FontPickerDropDown) Form ).Control;

      protected override void OnDropDownOpening( CancelEventArgs e )
      {
         base.OnDropDownOpening( e );
         // A DropDownWidth of zero or less means the list takes the picker's own width.
         List.Width = DropDownWidth > 0 ? DropDownWidth : Width;
         // Every opening starts outside keyboard navigation.
         List.KeyboardNavigating = false;
         // Set before the list is shown, so it opens on the current value.
         List.SelectedName = selectedFontFamily;
      }

      protected override void OnDropDownOpened( EventArgs e )
      {
         base.OnDropDownOpened( e );
         // Scrolling waits until the drop-down has opened.
         List.ScrollToSelected();
      }
   }
}
