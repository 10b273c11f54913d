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
   public EventHandler Activated;

   public ColorSwatch( Color a, bool b = false )
      : base( b )
   {
      SelectedColor = a;
   }

   protected override void OnStateChanged( ElementFlags a )
   {
      // Any state change while hot counts as activation, so hovering a swatch moves grid focus to
      // it.
      if( IsHot )
      {
         Activated?.Invoke( this, EventArgs.Empty );
      }
   }

   public override void Render( Graphics a, Rectangle b )
   {
      base.Render( a, b );

      // For colors flagged by ColorHelper, a red diagonal is drawn, clipped to the content area,
      // in place of the fill.
      if( ColorHelper.IsTransparent( this.SelectedColor ) )
      {
         b = Style.Deflate( b );

         RectangleF clip = a.ClipBounds;
         a.SetClip( b );

         using( Pen pen = new Pen( Color.Red, ScaleToDeviceDPI( LineWidth ) ) )
         {
            a.DrawLine( pen, new Point( b.Left, b.Bottom ), new Point( b.Right, b.Top ) );
         }

         a.SetClip( clip );
         return;
      }

      // An empty color shows a gray check mark; the rectangle is widened by the border so the
      // strokes reach its edges.
      if( this.SelectedColor.IsEmpty )
      {
         b = Style.Deflate( b );

         RectangleF clip = a.ClipBounds;
         a.SetClip( b );

         using( Pen pen = new Pen( Color.Gray, ScaleToDeviceDPI( LineWidth ) ) )
         {
            Thickness border = Style.Border;
            b.X -= border.Left;
            b.Y -= border.Top;
            b.Width += border.Width;
            b.Height += border.Height;

            int x = (int) ( b.Left + ( b.Right - b.Left ) * 0.5 );
            int y = (int) ( b.Top + ( b.Bottom - b.Top ) * 0.5 );

            a.DrawLine( pen, new Point( b.Left, y ), new Point( x, b.Bottom ) );
            a.DrawLine( pen, new Point( x, b.Top ), new Point( b.Right, y ) );
         }

         a.SetClip( clip );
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
         if( color != value )
         {
            // Interactive swatches copy the color into every state, so hover and press never
            // change the fill.
            Style.BackColor = color = value;

            if( HitTestable )
            {
               Style.Hot.BackColor = value;
               Style.Pressed.BackColor = value;
               Style.HotPressed.BackColor = value;
               Style.Disabled.BackColor = value;
            }
         }

         // Repaints even when the color is unchanged.
         Invalidate();
      }
   }

   protected override void ApplyStyle( PickerButtonStyle a, int b )
   {
      Style.Border = 1;
      Style.BorderColor = a.Default.BorderColor;

      if( HitTestable )
      {
         Style.Hot.Border = 1;
         Style.Hot.BorderColor = a.Hot.BorderColor;

         Style.Pressed.Border = 1;
         Style.Pressed.BorderColor = a.Pressed.BorderColor;

         Style.HotPressed.Border = 1;
         Style.HotPressed.BorderColor = a.HotPressed.BorderColor;

         Style.Disabled.Border = 1;
         Style.Disabled.BorderColor = a.Disabled.BorderColor;

         // Only interactive swatches get a fixed DPI-scaled size; others are sized by their owner,
         // as in LabeledColorItem.LayoutSwatch.
         Size = SizeHelper.Square( DpiHelper.ScaleToDPI( Defaults.SwatchSize, b ) );
      }
   }

   protected override PickerButtonStyle GetButtonStyle( BaseStyle a )
   {
      var s = a as ColorPickerStyles;
      return s?.DropDown.Button ?? base.GetButtonStyle( a );
   }

   protected override string DisplayText
   {
      get
      {
         return SelectedColor.ToString();
      }
   }
}
