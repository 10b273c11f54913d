using System;
using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

/// <summary>
/// A captioned colour preview of the customize panel: the swatch fills the width and the height the
/// caption leaves; captionFirst 1 puts the caption above the swatch, 0 below it.
/// </summary>
internal class ColorPreviewElement : ColumnPanel
{
   private const int MinSwatchWidth = 40;

   private readonly ColorLabelElement caption;
   private readonly ColorSwatch swatch = new ColorSwatch( Color.Empty );

   public ColorPreviewElement( string text, int captionFirst )
   {
      Style = new Style();
      caption = new ColorLabelElement( text, Alignment.Center );

      if( captionFirst == 1 )
      {
         Children.Add( caption );
         Children.Add( swatch );
      }
      else
      {
         Children.Add( swatch );
         Children.Add( caption );
      }
   }

   public Color SelectedColor
   {
      get => swatch.SelectedColor;
      set => swatch.SelectedColor = value;
   }

   public void ApplyStyle( BaseStyle style, int dpi )
   {
      swatch.ApplyStyle( style, dpi );
   }

   protected override void LayoutChildren( Graphics g )
   {
      if( caption.IsDirty )
      {
         caption.Layout( g );
      }

      swatch.Width = Math.Max( Math.Max( caption.Width, ScaleToDeviceDPI( MinSwatchWidth ) ), ContentBounds.Width );
      swatch.Height = Math.Max( 0, ContentBounds.Height - caption.Height );

      base.LayoutChildren( g );
   }
}
