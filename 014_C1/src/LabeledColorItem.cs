/*
 * A generic item made of a text label and a colour swatch. The label reads the colour's name, or
 * the localized empty-colour text, and is set once at construction. SelectedColor reads and writes
 * through the swatch only. After the base lays out the children, the swatch is made square to the
 * item's inner height. A 2×2 child spacing is applied to every state. Hovering does not leave the
 * item hot, and it reports itself to accessibility as a menu item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Themes;

internal class LabeledColorItem<T0> : ItemElementBase<T0>, IColorHolder where T0 : BaseC1FrameworkStyle
{
   private int insertPosition;
   private static Size ChildSpacingSize = new Size( 2, 2 );
   private readonly ColorSwatch swatch;

   /// <summary>
   /// An empty color gets the localized empty-color text instead of its name; insertPosition is where the swatch
   /// sits among the children.
   /// </summary>
   public LabeledColorItem( Color color, int insertPosition = 0 )
      : base( true, new ColorLabelElement( color.IsEmpty ? Strings.ColorPicker.EmptyColor : color.Name, Alignment.LeftCenter ) )
   {
      this.InsertPosition = insertPosition;
      // A position of 0 places the swatch before the label.
      Children.Insert( insertPosition, swatch = new ColorSwatch( color ) );
   }

   protected int InsertPosition
   {
      get
      {
         return insertPosition;
      }
      private set
      {
         insertPosition = value;
      }
   }

   public Color SelectedColor
   {
      get
      {
         return Swatch.SelectedColor;
      }
      set
      {
         Swatch.SelectedColor = value;
      }
   }

   public ColorSwatch Swatch
   {
      get
      {
         return swatch;
      }
   }

   protected virtual void LayoutSwatch( Graphics g, ColorSwatch swatch )
   {
      // The swatch side equals the inner height: for example, a 24-pixel item whose style takes 3
      // pixels top and bottom gives an 18×18 swatch.
      swatch.Size = SizeHelper.Square( Style.Deflate( Size ).Height );

      if( swatch.IsDirty )
      {
         swatch.Layout( g );
      }
   }

   protected override void LayoutChildren( Graphics g )
   {
      // The base layout runs first so that Size is known before the swatch is sized from it.
      base.LayoutChildren( g );
      LayoutSwatch( g, Swatch );
   }

   protected override void ApplyStyle( T0 style, int dpi )
   {
      base.ApplyStyle( style, dpi );

      Style.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.Hot.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.Pressed.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.HotPressed.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.Disabled.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
   }

   protected override Style CloneTextStyle()
   {
      // The text style is cloned from the label element's own style.
      return GetTextElement().Style.Clone();
   }

   public override void OnMouseEnter( EventArgs e )
   {
      base.OnMouseEnter( e );
      // Hot is cleared right after the base handler, so hovering alone never puts the item in its
      // hot state.
      IsHot = false;
   }

   protected override AccessibleRole AccessibleRole { get => AccessibleRole.MenuItem; }
}
