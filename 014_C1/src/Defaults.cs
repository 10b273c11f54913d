using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

/// <summary>
/// Fixed sizes and counts of the pickers' drop-downs.
/// </summary>
internal static class Defaults
{
   /// <summary>
   /// Columns of the swatch grid.
   /// </summary>
   internal const int GridColumnCount = 10;

   /// <summary>
   /// Side of a grid swatch, in logical pixels.
   /// </summary>
   internal const int SwatchSize = 21;

   /// <summary>
   /// Size of the fonts the font list draws the names in, in points.
   /// </summary>
   internal const float FontSize = 10f;

   /// <summary>
   /// Rows the font list shows at once.
   /// </summary>
   internal const int VisibleItemCount = 8;

   /// <summary>
   /// Text of a font row's category label.
   /// </summary>
   internal const string CategoryText = "Other";
}

/// <summary>
/// The colour tables of the colour drop-down: the System and Web lists (the known colours) and the
/// swatch grid (a gray row, then nine rows of Defaults.GridColumnCount hues from light to dark).
/// </summary>
internal class PaletteDefaults
{
   public static readonly PaletteDefaults Default = new PaletteDefaults();

   private PaletteDefaults()
   {
      List<Color> known = Enum.GetValues( typeof( KnownColor ) ).Cast<KnownColor>().Select( Color.FromKnownColor ).ToList();
      SystemColors = known.Where( c => c.IsSystemColor ).ToList();
      WebColors = known.Where( c => !c.IsSystemColor ).ToList();

      var grid = new List<Color>();
      for( int row = 0; row < 10; row++ )
      {
         for( int column = 0; column < Defaults.GridColumnCount; column++ )
         {
            grid.Add( row == 0
               ? FromHsl( 0, 0, 1 - column / ( Defaults.GridColumnCount - 1.0 ) )
               : FromHsl( column * 360.0 / Defaults.GridColumnCount, 1, 0.9 - ( row - 1 ) * 0.1 ) );
         }
      }
      GridColors = grid.AsReadOnly();
   }

   public List<Color> SystemColors { get; }

   public List<Color> WebColors { get; }

   /// <summary>
   /// The swatch grid's colours, row by row.
   /// </summary>
   public IList<Color> GridColors { get; }

   private static Color FromHsl( double hue, double saturation, double lightness )
   {
      double c = ( 1 - Math.Abs( 2 * lightness - 1 ) ) * saturation;
      double x = c * ( 1 - Math.Abs( hue / 60 % 2 - 1 ) );
      double m = lightness - c / 2;
      int sector = (int) ( hue / 60 ) % 6;
      double r = sector == 0 || sector == 5 ? c : sector == 1 || sector == 4 ? x : 0;
      double g = sector == 1 || sector == 2 ? c : sector == 0 || sector == 3 ? x : 0;
      double b = sector == 3 || sector == 4 ? c : sector == 2 || sector == 5 ? x : 0;
      return Color.FromArgb( (int) Math.Round( ( r + m ) * 255 ), (int) Math.Round( ( g + m ) * 255 ), (int) Math.Round( ( b + m ) * 255 ) );
   }
}
