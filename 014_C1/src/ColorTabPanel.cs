/*
 * A tab strip for the colour picker, laid out in a row panel and styled from the drop-down tab
 * style when given ColorPickerStyles. After the base rendering it draws a bottom line in the
 * selected tab's border colour on both sides of that tab, leaving a gap beneath it so the tab
 * looks open to the content. It presents itself as a pane whose accessible children are its
 * elements.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Styles;
using C1.Win.Themes;
using C1.Win.Util;

internal class ColorTabPanel : TabStripBase<ColorTab, PickerButtonStyle>, IAccessibleElement
{
   public ColorTabPanel()
   {
      ContentElement = new RowPanel
      {
         Style = new Style()
      };

      AccessibleObject = new ElementAccessibleObject( this );
   }

   public override void ApplyStyle( BaseStyle style, int dpi )
   {
      var s = style as ColorPickerStyles;

      if( s != null )
      {
         // Two pixels of padding, scaled to the dpi on the next line.
         ContentElement.Style.Padding = 2;

         DpiHelper.ScaleToDPI( ContentElement.Style, dpi );
      }

      base.ApplyStyle( style, dpi );
   }

   protected override PickerButtonStyle GetButtonStyle( BaseStyle style )
   {
      var s = style as ColorPickerStyles;
      return s?.DropDown.Tab ?? base.GetButtonStyle( style );
   }

   public override void Render( Graphics g, Rectangle bounds )
   {
      base.Render( g, bounds );

      // With no tab selected, no bottom line is drawn.
      if( SelectedElement == null )
      {
         return;
      }

      using( Pen pen = new Pen( SelectedElement.RenderStyle.BorderColor ) )
      {
         // Bottom − 1 is the last pixel row inside the bounds. For example, a selected tab from 40
         // to 90 in a 200-wide strip gives lines from 0 to 40 and from 90 to 200.
         int horBorder = Bounds.Bottom - 1;

         Point p1 = new Point( 0, horBorder );
         Point p2 = new Point( Left + SelectedElement.Left, horBorder );

         Point p3 = new Point( Left + SelectedElement.Bounds.Right, horBorder );
         Point p4 = new Point( Bounds.Right, horBorder );

         g.DrawLine( pen, p1, p2 );
         g.DrawLine( pen, p3, p4 );
      }
   }

   #region Accessibility

   Element IAccessibleElement.Element => this;
   public AccessibleObject AccessibleObject { get; }
   AccessibleRole IAccessibleElement.Role => AccessibleRole.Pane;
   string IAccessibleElement.Name => "Tabs panel";

   string IAccessibleElement.Value { get; set; }

   AccessibleStates IAccessibleElement.State => AccessibleStates.None;
   /// <summary>
   /// Cast throws if any element does not implement IAccessibleElement.
   /// </summary>
   List<IAccessibleElement> IAccessibleElement.Children => Elements.Cast<IAccessibleElement>().ToList();
   string IAccessibleElement.DefaultAction => "";
   void IAccessibleElement.DoDefaultAction()
   {

   }

   void IAccessibleElement.Focus()
   {

   }

   #endregion
}
