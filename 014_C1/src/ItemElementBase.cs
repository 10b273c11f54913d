using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Themes;

/// <summary>
/// A button-like item of the pickers' drop-downs (swatch, colour item, tab, font row) that takes its
/// look from a theme style of type T.
/// </summary>
internal class ItemElementBase<T> : ButtonElement, IStyleApplier, IAccessibleElement where T : BaseC1FrameworkStyle
{
   /// <summary>
   /// hitTestable: whether the item takes the mouse (an inner swatch does not).
   /// </summary>
   public ItemElementBase( bool hitTestable )
   {
      HitTestable = hitTestable;
      AccessibleObject = new ElementAccessibleObject( this );
   }

   public ItemElementBase( bool hitTestable, params object[] items )
      : base( items )
   {
      HitTestable = hitTestable;
      AccessibleObject = new ElementAccessibleObject( this );
   }

   public event EventHandler StyleChanged;

   /// <summary>
   /// Lays the item out once more when the pass gave a child another size after the children were
   /// placed (LabeledColorItem sizes its swatch to the item's height).
   /// </summary>
   public override void Layout( Graphics g )
   {
      if( !IsDirty )
      {
         return;
      }

      Size[] before = ChildSizes();
      base.Layout( g );

      if( !ChildSizes().SequenceEqual( before ) )
      {
         SetDirty( true, false );
         base.Layout( g );
      }
   }

   private Size[] ChildSizes()
   {
      return HasChildren ? Children.ToArray().Select( c => c.Size ).ToArray() : new Size[ 0 ];
   }

   /// <summary>
   /// Applies the item's style found in a theme (GetItemStyle, else GetButtonStyle).
   /// </summary>
   public void ApplyStyle( BaseStyle style, int dpi )
   {
      T itemStyle = GetItemStyle( style ) ?? GetButtonStyle( style );

      if( itemStyle != null )
      {
         ApplyStyle( itemStyle, dpi );
         StyleChanged?.Invoke( this, EventArgs.Empty );
      }
   }

   /// <summary>
   /// Writes the style onto the item's framework style, its states onto the state sub-styles.
   /// </summary>
   protected virtual void ApplyStyle( T style, int dpi )
   {
      style.ApplyToStyle( Style );
   }

   protected virtual T GetButtonStyle( BaseStyle style )
   {
      return style as T;
   }

   protected virtual T GetItemStyle( BaseStyle style )
   {
      return style as T;
   }

   protected virtual string DisplayText => Text;

   protected virtual Style CloneTextStyle()
   {
      return Style.Clone();
   }

   #region Accessibility

   public AccessibleObject AccessibleObject { get; }

   protected virtual AccessibleRole AccessibleRole => AccessibleRole.ListItem;

   protected virtual string AccessibleName => DisplayText;

   Element IAccessibleElement.Element => this;
   AccessibleRole IAccessibleElement.Role => AccessibleRole;
   string IAccessibleElement.Name => AccessibleName;
   string IAccessibleElement.Value { get; set; }
   AccessibleStates IAccessibleElement.State => ( Focused ? AccessibleStates.Focused : 0 ) | ( IsPressed ? AccessibleStates.Selected : 0 );
   List<IAccessibleElement> IAccessibleElement.Children => null;
   string IAccessibleElement.DefaultAction => "Click";

   void IAccessibleElement.DoDefaultAction()
   {
      OnClick();
   }

   void IAccessibleElement.Focus()
   {
      Focus();
   }

   #endregion
}
