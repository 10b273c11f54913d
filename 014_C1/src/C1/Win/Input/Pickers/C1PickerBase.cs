using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input.Base;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Input.Styles;
using C1.Win.Themes;

namespace C1.Win.Input.Pickers
{
   /// <summary>
   /// Base of the pickers: a text box with a drop-down button. An edited text is taken when Enter is
   /// pressed or the picker is left; a text the picker can't read is replaced by the current value's
   /// text, after an error message when ValidationBehavior is ErrorMessage.
   /// </summary>
   public abstract class C1PickerBase : C1DropDownControlBase, ParentEditor
   {
      internal C1PickerBase( BaseThemeProvider themeProvider )
         : base( themeProvider )
      {
      }

      /// <summary>
      /// What follows a typed text the picker can't read.
      /// </summary>
      public ValidationBehavior ValidationBehavior { get; set; }

      /// <summary>
      /// The text the current value is shown as.
      /// </summary>
      internal abstract string ValueText { get; }

      /// <summary>
      /// Takes a typed text as the value; false when it names no value.
      /// </summary>
      internal abstract bool TakeText( string text );

      internal void ShowValue()
      {
         if( HostedControl != null )
         {
            HostedControl.Text = ValueText;
         }
      }

      /// <summary>
      /// The message a typed text gets: the parsing error when it was not read and ValidationBehavior
      /// is ErrorMessage, else none.
      /// </summary>
      internal static string GetValidationMessage( ValidationBehavior behavior, bool accepted )
      {
         return !accepted && behavior == ValidationBehavior.ErrorMessage ? Strings.Errors.ParsingError : null;
      }

      private void CommitText()
      {
         if( HostedControl.Text == ValueText )
         {
            return;
         }

         string message = GetValidationMessage( ValidationBehavior, TakeText( HostedControl.Text.Trim() ) );
         if( message != null )
         {
            MessageBox.Show( this, message, Strings.ExceptionMessages.ValidatonErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning );
         }
         ShowValue();
      }

      protected override void OnKeyDown( KeyEventArgs e )
      {
         base.OnKeyDown( e );
         if( e.KeyCode == Keys.Enter && !DroppedDown )
         {
            CommitText();
            e.Handled = true;
         }
      }

      protected override void OnLeave( EventArgs e )
      {
         base.OnLeave( e );
         CommitText();
      }
   }

   /// <summary>
   /// Holds a picker's styles; the built-in look comes from the given function.
   /// </summary>
   internal class PickerThemeProvider : BaseThemeProvider
   {
      private readonly Func<BaseThemeProvider, BaseStyle> createTheme;

      public PickerThemeProvider( Func<BaseThemeProvider, BaseStyle> createTheme )
      {
         this.createTheme = createTheme;
      }

      protected override BaseStyle CreateEmptyTheme()
      {
         return createTheme( this );
      }

      /// <summary>
      /// The text box, its button and the drop-down's frame in the system colours.
      /// </summary>
      internal static void SetEditorLook( DropDownControlStyles s )
      {
         s.Border = new Thickness( 1 );
         s.Padding = new Thickness( 2 );
         s.Default.BackColor = SystemColors.Window;
         s.Default.ForeColor = SystemColors.WindowText;
         s.Default.BorderColor = SystemColors.ControlDark;
         s.Hot.BorderColor = SystemColors.HotTrack;
         s.Focused.BorderColor = SystemColors.Highlight;
         s.Readonly.BackColor = SystemColors.Control;
         s.Disabled.BackColor = SystemColors.Control;
         s.Disabled.ForeColor = SystemColors.GrayText;
         s.Button.Default.BackColor = SystemColors.Window;
         s.Button.Default.ForeColor = SystemColors.WindowText;
         s.Button.Default.BorderColor = SystemColors.Window;
         s.Button.Hot.BackColor = SystemColors.GradientInactiveCaption;
         s.Button.Pressed.BackColor = s.Button.HotPressed.BackColor = SystemColors.GradientActiveCaption;
         s.Button.Disabled.ForeColor = SystemColors.GrayText;
         s.DropDown.BackColor = SystemColors.Window;
         s.DropDown.BorderColor = SystemColors.ControlDark;
      }

      /// <summary>
      /// List items: hot rows lightly marked, the selected row in the highlight colours.
      /// </summary>
      internal static void SetItemLook( ComboBoxItemStyle item )
      {
         item.Default.BackColor = SystemColors.Window;
         item.Default.ForeColor = SystemColors.WindowText;
         item.Hot.BackColor = SystemColors.GradientInactiveCaption;
         item.Pressed.BackColor = item.HotPressed.BackColor = SystemColors.Highlight;
         item.Pressed.ForeColor = item.HotPressed.ForeColor = SystemColors.HighlightText;
         item.Disabled.ForeColor = SystemColors.GrayText;
      }

      /// <summary>
      /// Buttons: a gray border that darkens when hot and disabled in light gray.
      /// </summary>
      internal static void SetButtonLook( C1.Win.Input.Pickers.Styles.PickerButtonStyle button, Thickness border, Thickness padding )
      {
         button.Border = border;
         button.Padding = padding;
         button.Default.BorderColor = SystemColors.ControlDark;
         button.Hot.BorderColor = button.HotPressed.BorderColor = SystemColors.HotTrack;
         button.Hot.BackColor = SystemColors.GradientInactiveCaption;
         button.Pressed.BorderColor = SystemColors.Highlight;
         button.Disabled.BorderColor = SystemColors.ControlLight;
         button.Disabled.ForeColor = SystemColors.GrayText;
      }
   }
}
