/*
 * A bordered colour square, used alone inside labelled items and as a clickable cell in the swatch
 * grid. A hit-testable swatch repeats its colour and border colours in the hot, pressed,
 * hot-pressed and disabled states and takes the default swatch size. A swatch that is not
 * hit-testable styles only its default state. Rendering marks special colours: a red diagonal for
 * transparent, and two gray diagonal strokes for an empty colour. Becoming hot raises Activated,
 * which the grid uses to move its focus cursor.
 */
using System;
using System.Drawing;
using C1.Framework;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Styles;
using C1.Win.Themes;
using C1.Win.Util;

internal class ColorSwatch : ItemElementBase<PickerButtonStyle>, IColorHolder, IStyleApplier
{
   private const int LineWidth = 2;
   private const int BorderWidth = 1;

   private Color color;
   /// <summary>
   /// Raised from OnStateChanged whenever the swatch is hot after a state change, so it can fire
   /// more than once while the pointer stays over it.
   /// </summary>
   public EventHandler Activated;

   public ColorSwatch( Color color, bool hitTestable = false )
      : base( hitTestable )
   {
      SelectedColor = color;
   }

   protected override void OnStateChanged( ElementFlags flags )
   {
      if( IsHot )
      {
         Activated?.Invoke( this, EventArgs.Empty );
      }
   }

   public override void Render( Graphics g, Rectangle bounds )
   {
      base.Render( g, bounds );

      // Transparent is checked first and returns early, so the empty-colour mark is never drawn on
      // top of it.
      if( ColorHelper.IsTransparent( this.SelectedColor ) )
      {
         bounds = Style.Deflate( bounds );

         RectangleF clip = g.ClipBounds;
         // Clipping to the deflated bounds keeps the stroke inside the border; the previous clip
         // is restored afterwards.
         g.SetClip( bounds );

         using( Pen pen = new Pen( Color.Red, ScaleToDeviceDPI( LineWidth ) ) )
         {
            g.DrawLine( pen, new Point( bounds.Left, bounds.Bottom ), new Point( bounds.Right, bounds.Top ) );
         }

         g.SetClip( clip );
         return;
      }

      if( this.SelectedColor.IsEmpty )
      {
         bounds = Style.Deflate( bounds );

         RectangleF clip = g.ClipBounds;
         g.SetClip( bounds );

         using( Pen pen = new Pen( Color.Gray, ScaleToDeviceDPI( LineWidth ) ) )
         {
            Thickness border = Style.Border;
            // The bounds are widened by the border after clipping, so the strokes run to the
            // border while the clip trims them. For example, bounds (0,0,20,20) give a midpoint of
            // (10,10), with strokes from (0,10) to (10,20) and from (10,0) to (20,10).
            bounds.X -= border.Left;
            bounds.Y -= border.Top;
            bounds.Width += border.Width;
            bounds.Height += border.Height;

            int x = (int) ( bounds.Left + ( bounds.Right - bounds.Left ) * 0.5 );
            int y = (int) ( bounds.Top + ( bounds.Bottom - bounds.Top ) * 0.5 );

            g.DrawLine( pen, new Point( bounds.Left, y ), new Point( x, bounds.Bottom ) );
            g.DrawLine( pen, new Point( x, bounds.Top ), new Point( bounds.Right, y ) );
         }

         g.SetClip( clip );
      }
   }

   public virtual Color SelectedColor
   {
      get
      {
         return color;
      }
      set
      {
         // The style is touched only when the colour changes, but the swatch is invalidated on
         // every assignment.
         if( color != value )
         {
            Style.BackColor = color = value;

            if( HitTestable )
            {
               Style.Hot.BackColor = value;
               Style.Pressed.BackColor = value;
               Style.HotPressed.BackColor = value;
               Style.Disabled.BackColor = value;
            }
         }

         Invalidate();
      }
   }

   protected override void ApplyStyle( PickerButtonStyle style, int dpi )
   {
      // The border is 1 pixel wide and is set without DPI scaling.
      Style.Border = BorderWidth;
      Style.BorderColor = style.Default.BorderColor;

      if( HitTestable )
      {
         Style.Hot.Border = BorderWidth;
         Style.Hot.BorderColor = style.Hot.BorderColor;

         Style.Pressed.Border = BorderWidth;
         Style.Pressed.BorderColor = style.Pressed.BorderColor;

         Style.HotPressed.Border = BorderWidth;
         Style.HotPressed.BorderColor = style.HotPressed.BorderColor;

         Style.Disabled.Border = BorderWidth;
         Style.Disabled.BorderColor = style.Disabled.BorderColor;

         // Only hit-testable swatches size themselves. Embedded swatches are sized by
         // LabeledColorItem.LayoutSwatch.
         Size = SizeHelper.Square( DpiHelper.ScaleToDPI( Defaults.SwatchSize, dpi ) );
      }
   }

   protected override PickerButtonStyle GetButtonStyle( BaseStyle style )
   {
      var s = style as ColorPickerStyles;
      return s?.DropDown.Button ?? base.GetButtonStyle( style );
   }

   protected override string DisplayText
   {
      get
      {
         // Uses Color.ToString, for example "Color [Red]" for a named colour.
         return SelectedColor.ToString();
      }
   }
}
