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
   /// An empty color gets the localized empty-color text instead of its name; b is where the swatch
   /// sits among the children.
   /// </summary>
   public LabeledColorItem( Color a, int b = 0 )
      : base( true, new ColorLabelElement( a.IsEmpty ? Strings.ColorPicker.EmptyColor : a.Name, Alignment.LeftCenter ) )
   {
      this.InsertPosition = b;
      Children.Insert( b, swatch = new ColorSwatch( a ) );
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

   protected virtual void LayoutSwatch( Graphics a, ColorSwatch b )
   {
      // The swatch is square, with its side equal to the item's inner height.
      b.Size = SizeHelper.Square( Style.Deflate( Size ).Height );

      if( b.IsDirty )
      {
         b.Layout( a );
      }
   }

   protected override void LayoutChildren( Graphics a )
   {
      base.LayoutChildren( a );
      LayoutSwatch( a, Swatch );
   }

   protected override void ApplyStyle( T0 a, int b )
   {
      base.ApplyStyle( a, b );

      Style.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.Hot.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.Pressed.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.HotPressed.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
      Style.Disabled.ChildSpacing = LabeledColorItem<T0>.ChildSpacingSize;
   }

   protected override Style CloneTextStyle()
   {
      return GetTextElement().Style.Clone();
   }

   public override void OnMouseEnter( EventArgs a )
   {
      base.OnMouseEnter( a );
      // Hover highlighting is switched off right after entering.
      IsHot = false;
   }

   protected override AccessibleRole AccessibleRole { get => AccessibleRole.MenuItem; }
}
