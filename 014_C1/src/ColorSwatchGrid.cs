/*
 * A grid of clickable swatches held in a horizontal flow panel. The panel's width is fixed to fit
 * columnCount swatches, so the flow wraps them into rows. Arrow moves change a row and column
 * cursor, which is turned into a child index and focused. A swatch that becomes hot moves the
 * cursor to itself through Activated. Each given colour is passed to SelectColor, and CreateItem
 * makes hit-testable swatches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.Framework;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Styles;
using C1.Win.Themes;
using C1.Win.Util;

internal class ColorSwatchGrid : ColorSwatchPanelBase<ColorSwatch, PickerButtonStyle>
{
   private const int ContentPadding = 2;

   private int itemSize;
   private int row;
   private int column;
   /// <summary>
   /// Ten rows are assumed at most by MoveDown; it only moves to a row whose swatch exists
   /// among the children.
   /// </summary>
   private int rowCount = 10;
   private int columnCount = Defaults.GridColumnCount;
   /// <summary>
   /// One pixel between neighbouring swatches in both directions.
   /// </summary>
   private static Size itemSpacing = new Size( 1, 1 );

   public ColorSwatchGrid()
      : this( PaletteDefaults.Default.GridColors )
   {
   }

   protected ColorSwatchGrid( IList<Color> colors )
   {
      ScrollBars = System.Windows.Forms.ScrollBars.None;

      ContentElement = new FlowPanel
      {
         Style = new Style(),
         Orientation = System.Windows.Forms.Orientation.Horizontal,
      };

      CollectionHelper.ForEach( colors, SelectColor );
   }

   public override void OnGotFocus( EventArgs e )
   {
      base.OnGotFocus( e );
      // Entering the grid always starts at the top-left swatch.
      row = 0;
      column = 0;
      FocusCurrent();
   }

   public override void ApplyStyle( BaseStyle style, int dpi )
   {
      // Kept for Layout, which derives the content width from it.
      itemSize = DpiHelper.ScaleToDPI( Defaults.SwatchSize, dpi );

      ContentElement.Style.ChildSpacing = itemSpacing;
      ContentElement.Style.Padding = new Thickness( 0, 2, 0, 2 );

      DpiHelper.ScaleToDPI( ContentElement.Style, dpi );

      base.ApplyStyle( style, dpi );
   }

   protected override PickerButtonStyle GetButtonStyle( BaseStyle style )
   {
      var s = style as ColorPickerStyles;
      return s?.DropDown.Button ?? base.GetButtonStyle( style );
   }

   protected override ColorSwatch CreateItem( Color color )
   {
      return new ColorSwatch( color, true );
   }

   #region Layouting

   public override void Layout( Graphics g )
   {
      if( IsDirty )
      {
         Style style = ContentElement.Style;

         // For example, 16-pixel swatches, spacing 1 and 10 columns give (16 + 1) × 10 − 1 = 169.
         // The border, margin and padding widths are then added, and the flow wraps after the
         // tenth swatch.
         ContentElement.Width = ( itemSize + style.ChildSpacing.Width ) * columnCount - style.ChildSpacing.Width;
         ContentElement.Width += style.Border.Width + style.Margins.Width + style.Padding.Width;

         base.Layout( g );
      }
   }

   #endregion

   public void MoveUp()
   {
      // Clamped at the first row and does not wrap; the swatch is refocused even when the cursor
      // does not move.
      row = Math.Max( row - 1, 0 );
      FocusCurrent();
   }

   public void MoveDown()
   {
      // Moves only if a swatch exists directly below. For example, with 10 columns and 25
      // swatches, row 1 column 7 would need index 27, so the cursor stays.
      if( ( row + 1 ) * columnCount + column < ContentElement.Children.Count )
         row = Math.Min( row + 1, rowCount - 1 );
      FocusCurrent();
   }

   public void MoveLeft()
   {
      // Clamped at the first column and does not wrap.
      column = Math.Max( column - 1, 0 );
      FocusCurrent();
   }

   public void MoveRight()
   {
      column = Math.Min( column + 1, columnCount - 1 );
      FocusCurrent();
   }

   public void FocusCurrent()
   {
      // Row-major index: row 2, column 3 with 10 columns gives 23.
      int index = row * columnCount + column;

      FocusIndex( index );
   }

   public void FocusIndex( int index )
   {
      // The index must be within the children; the grid reports focus to its owner before focusing
      // the swatch.
      RaiseGotFocus( EventArgs.Empty );
      ContentElement.Children[ index ].Focus();
   }

   public void OnItemGotFocus( object sender, EventArgs e )
   {
      int index = ContentElement.Children.IndexOf( sender );

      // A sender that is not a child of this grid is ignored.
      if( index != -1 )
      {
         // Inverse of FocusCurrent: index 23 with 10 columns gives row 2 and column 3.
         row = (int) Math.Floor( index / (double) columnCount );
         column = index - row * columnCount;
         FocusIndex( index );
      }
   }

   protected override void AttachItemHandler( ColorSwatch swatch )
   {
      base.AttachItemHandler( swatch );
      // Hovering a swatch therefore moves the cursor and focus to it.
      swatch.Activated += OnItemGotFocus;
   }

   protected override void DetachItemHandler( ColorSwatch swatch )
   {
      base.DetachItemHandler( swatch );
      swatch.Activated -= OnItemGotFocus;
   }
}
