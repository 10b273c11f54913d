/*
 * Hosts an integer numeric edit as a focusable element, through which the customize panel reads
 * and writes one colour channel via ChannelValue. ApplyStyle copies the picker's editor style into
 * the edit, fixes the edit at its preferred size and sizes the host to that size plus the style's
 * margins. The nested ChannelEdit pulls out-of-range input back to 0 or 255 without a message. It
 * also hands Tab and Shift+Tab to a hosting view that manages element focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input.Base;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Styles;
using C1.Win.Themes;
using C1.Win.Util;

internal class ColorNumericHost : ControlHostElement, IStyledControl, IStyleable
{
   private ChannelEdit edit;
   private bool isChanged;

   public ColorNumericHost()
   {
      Focusable = true;
      Control = edit = new ChannelEdit();
      Style = new Style();
   }

   public int ChannelValue
   {
      get
      {
         // The field holds an int, since the edit's data type is int; an empty field reads as 0.
         return Edit.Value as int? ?? 0;
      }
      set
      {
         // Assigns only when the channel differs, skipping a redundant update of Value.
         if( Edit.Value as int? != value )
         {
            Edit.Value = value;
         }
      }
   }

   public bool IsChanged
   {
      get
      {
         return isChanged;
      }
      private set
      {
         isChanged = value;
      }
   }

   public C1.Win.Input.C1NumericEdit Edit
   {
      get
      {
         return edit;
      }
   }

   public void ApplyStyle( BaseStyle style, int dpi )
   {
      var s = style as ColorPickerStyles;
      // Styles other than ColorPickerStyles leave the host unchanged.
      if( s != null )
      {
         Style.Margins = DpiHelper.ScaleToDPI( s.Margins, dpi );

         edit.ApplyPickerStyle( s.DropDown.Editor );

         // AutoSize is turned on only to measure the preferred size for the new style; the edit is
         // then fixed at that size.
         edit.AutoSize = true;
         Size editorPreferredSize = edit.GetPreferredSize( Size.Empty );
         edit.AutoSize = false;
         edit.Size = editorPreferredSize;

         // The host is the editor size inflated by its style, which includes the margins scaled
         // above.
         Size = Style.Inflate( editorPreferredSize );
      }
   }

   public override void OnGotFocus( EventArgs e )
   {
      base.OnGotFocus( e );

      ( (XView) HostControl ).ScrollIntoView( this );
      Control.Focus();
   }

   #region IStyledControl

   Style IStyledControl.FrameworkStyle
   {
      get
      {
         return Style;
      }
      set
      {
         Style = value;
      }
   }

   #endregion

   private class ChannelEdit : C1.Win.Input.C1NumericEdit
   {
      /// <summary>
      /// Makes the default width two thirds of the base width, for example 100 becomes 66.
      /// </summary>
      private float widthFactor = 0.66f;

      public ChannelEdit()
      {
         // Three characters are enough for the largest channel value, 255.
         MaxLength = 3;
         DataType = typeof( int );
         // Rule-based post-validation, whose result OnPostValidated below adjusts to the channel
         // range.
         PostValidation.Validation = C1.Win.Input.PostValidationType.Rules;
      }

      protected override Size DefaultSize
      {
         get
         {
            Size size = base.DefaultSize;

            size.Width = (int) ( size.Width * widthFactor );

            return size;
         }
      }

      protected override void OnPostValidated( C1.Win.Input.PostValidationEventArgs e )
      {
         // Out-of-range input fails validation and is replaced silently: -5 becomes 0 and 300
         // becomes 255. Values from 0 to 255 pass through unchanged.
         int value = (int) e.Value;

         if( value < 0 )
         {
            e.Succeeded = false;
            e.ErrorInfo.ValueOnError = 0;
            e.ErrorInfo.ShowErrorMessage = false;
            e.ErrorInfo.ErrorAction = C1.Win.Input.ErrorAction.SetValueOnError;
         }
         else if( value > 255 )
         {
            e.Succeeded = false;
            e.ErrorInfo.ValueOnError = 255;
            e.ErrorInfo.ShowErrorMessage = false;
            e.ErrorInfo.ErrorAction = C1.Win.Input.ErrorAction.SetValueOnError;
         }

         base.OnPostValidated( e );
      }

      public void ApplyPickerStyle( PickerEditorStyle style )
      {
         // Each part of the picker editor style is copied into the edit's styles between
         // BeginUpdate and EndUpdate, then applied once.
         base.BeginUpdate();

         //basic
         C1.Win.Input.Styles.NumericEditStyles s = this.Styles;
         s.Font = style.Font;

         //border
         s.Border = style.Border;

         //padding
         s.Padding = style.Padding;

         //margin
         s.Margins = style.Margins;

         s.Default = style.Default;
         s.Hot = style.Hot;
         s.Focused = style.Focused;
         s.Disabled = style.Disabled;
         s.Readonly = style.Readonly;

         //button
         s.Button = style.Button;

         base.ApplyStyle();

         base.EndUpdate();
      }

      /// <summary>
      /// Left empty so the edit's look comes only from ApplyPickerStyle.
      /// </summary>
      public override void ThemeChanged( object theme )
      {

      }

      protected override bool IsInputKey( Keys keyData )
      {
         IView view = Parent as IView;
         if( view != null && view.HandleElementFocus )
         {
            // When the parent view handles element focus and the edit does not accept tabs, the
            // view decides whether Tab and Shift+Tab are input keys, so it can move focus between
            // elements.
            if( keyData == Keys.Tab || keyData == ( Keys.Tab | Keys.Shift ) )
            {
               if( !AcceptsTab )
               {
                  return view.IsInputKey( this, keyData );
               }
            }
         }

         return base.IsInputKey( keyData );
      }
   }
}
