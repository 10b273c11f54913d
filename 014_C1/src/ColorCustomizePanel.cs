/*
 * A 4×4 grid panel for editing a colour channel by channel. Column 0 holds the initial and current
 * previews, column 1 the labels, column 2 four numeric editors for red, green, blue and alpha, and
 * column 3 the apply panel. A change in any editor rebuilds the colour from all four channels,
 * shows it in the current preview and raises SelectedColorChanged. The apply button raises
 * ColorChanged2. Setting SelectedColor loads the channels and the initial preview with both events
 * held back through raiseEvents. Keyboard focus moves round a fixed ring of the editors and the
 * apply button. FinalizeUI detaches the handlers and disposes the elements once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Themes;

internal class ColorCustomizePanel : GridPanel, IColorNotifier, IColorHolder, ISpinControl, IStyledControl, IStyleable, IReadOnlyState, IAccessibleElement
{
   // fields

   private bool alphaEnabled;
   /// <summary>
   /// Cleared by the SelectedColor setter while it loads the channels, so neither event fires for a
   /// programmatic load.
   /// </summary>
   private bool raiseEvents = true;
   private readonly ColorPreviewElement initialPreview; // initial element
   private readonly ColorPreviewElement currentPreview; // current element
   private readonly ColorNumericHost redEdit; // red numeric
   private readonly ColorNumericHost greenEdit; // green numeric
   private readonly ColorNumericHost blueEdit; // blue numeric
   private readonly ColorNumericHost alphaEdit; // alpha numeric
   private readonly ColorPickerApplyPanel applyPanel; // color customize controls
   /// <summary>
   /// Backing delegate for SelectedColorChanged, invoked from OnEditValueChanged.
   /// </summary>
   private EventHandler CurrentColorChanged;

   /// <summary>
   /// Slot 0 is null and stands for "outside the panel": FocusNext and FocusPrevious return false
   /// when they land on it.
   /// </summary>
   private readonly Element[] focusableElements;
   /// <summary>
   /// Starts at the null slot, so the first FocusNext focuses the red editor at index 1.
   /// </summary>
   private int focusIndex = 0;

   private EventHandler ColorChanged;

   private bool isReadOnly;
   // events

   public event EventHandler SelectedColorChanged
   {
      add
      {
         // Lock-free add: the combined delegate is stored only if the field still holds the value
         // that was read; otherwise the loop retries with the newer value.
         var prev = CurrentColorChanged;
         EventHandler observed;
         do
         {
            observed = prev;
            var next = (EventHandler) Delegate.Combine( observed, value );
            prev = Interlocked.CompareExchange( ref CurrentColorChanged, next, observed );
         } while( prev != observed );
      }
      remove
      {
         // Same compare-exchange loop as add, using Delegate.Remove.
         var prev = CurrentColorChanged;
         EventHandler observed;
         do
         {
            observed = prev;
            var next = (EventHandler) Delegate.Remove( observed, value );
            prev = Interlocked.CompareExchange( ref CurrentColorChanged, next, observed );
         } while( prev != observed );
      }
   }

   // constructor
   public ColorCustomizePanel()
      : base( null, 4, 4 )
   {
      AccessibleObject = new ElementAccessibleObject( this );

      // The initial preview spans rows 0–1 beside the red and green editors; Layout sizes it to
      // their combined height.
      base[ 0, 0 ].Element = initialPreview = new ColorPreviewElement( Strings.ColorPicker.PreviewControlInitial,
                                         1 );
      base[ 0, 0 ].RowSpan = 2;

      // The current preview spans rows 2–3 beside the blue and alpha editors.
      base[ 2, 0 ].Element = currentPreview = new ColorPreviewElement( Strings.ColorPicker.PreviewControlCurrent,
                                         0 );
      base[ 2, 0 ].RowSpan = 2;

      base[ 0, 1 ].Element = new ColorLabelElement( Strings.ColorPicker.Red, Alignment.LeftCenter );
      base[ 1, 1 ].Element = new ColorLabelElement( Strings.ColorPicker.Green, Alignment.LeftCenter );
      base[ 2, 1 ].Element = new ColorLabelElement( Strings.ColorPicker.Blue, Alignment.LeftCenter );
      base[ 3, 1 ].Element = new ColorLabelElement( Strings.ColorPicker.Alpha, Alignment.LeftCenter );

      base[ 0, 2 ].Element = redEdit = new ColorNumericHost();
      base[ 1, 2 ].Element = greenEdit = new ColorNumericHost();
      base[ 2, 2 ].Element = blueEdit = new ColorNumericHost();
      base[ 3, 2 ].Element = alphaEdit = new ColorNumericHost();

      base[ 0, 3 ].Element = applyPanel = new ColorPickerApplyPanel();
      // The apply panel spans all four rows of column 3.
      base[ 0, 3 ].RowSpan = 4;

      focusableElements = new Element[] { null, redEdit, greenEdit, blueEdit, alphaEdit, applyPanel.ApplyButton };
      // The focus index follows a part however it got the focus (a click as well), so Tab goes on
      // from there; the panel tells its owner that focus is inside it.
      for( int i = 1; i < focusableElements.Length; i++ )
      {
         // A copy of the loop variable is needed because a for-loop variable is shared by every
         // lambda; without it, each handler would see the final value 6.
         int index = i;
         focusableElements[ i ].GotFocus += ( a, b ) =>
         {
            focusIndex = index;
            RaiseGotFocus( b );
         };
      }

      // Column 3 keeps a fixed width so that SetPanelWidth can adjust it directly.
      Columns[ 3 ].AutoWidth = false;

      AttachEdit( redEdit );
      AttachEdit( greenEdit );
      AttachEdit( blueEdit );
      AttachEdit( alphaEdit );

      AttachButton( applyPanel.ApplyButton );
   }

   private void AttachEdit( ColorNumericHost edit )
   {
      edit.Edit.ValueChanged += OnEditValueChanged;
   }

   private void DetachEdit( ColorNumericHost edit )
   {
      edit.Edit.ValueChanged -= OnEditValueChanged;
   }

   private void OnEditValueChanged( object sender, EventArgs e )
   {
      // This preview update also runs while raiseEvents is false, so loading a colour refreshes
      // the current preview for each channel that changes.
      currentPreview.SelectedColor = SelectedColor;
      if( raiseEvents )
      {
         CurrentColorChanged?.Invoke( this, e );
      }
   }

   private void AttachButton( ButtonElement button )
   {
      button.Click += OnApplyButtonClick;
   }

   private void DetachButton( ButtonElement button )
   {
      button.Click -= OnApplyButtonClick;
   }

   private void OnApplyButtonClick( object sender, EventArgs e )
   {
      RaiseColorChanged( this, e );
   }

   // methods

   public void SetPanelWidth( int width )
   {
      // Only column 3 absorbs the difference: for example, a requested 300 with a current Width of
      // 260 widens it by 40, and 240 narrows it by 20.
      Columns[ 3 ].Width += width - Width;
   }

   #region Layouting

   public override void Layout( Graphics g )
   {
      if( IsDirty )
      {
         // The first pass measures the editors; setting the preview heights from them can mark the
         // panel dirty again, which the second pass resolves. For example, editors 24 pixels high
         // give 48-pixel previews.
         base.Layout( g );

          initialPreview.Height = redEdit.Height
                     + greenEdit.Height;

          currentPreview.Height = blueEdit.Height
                     + alphaEdit.Height;

          if( IsDirty )
          {
             base.Layout( g );
          }
      }
   }

   #endregion

   // properties

   public event EventHandler ColorChanged2
   {
      add
      {
         var prev = ColorChanged;
         EventHandler observed;
         do
         {
            observed = prev;
            var next = (EventHandler) Delegate.Combine( observed, value );
            prev = Interlocked.CompareExchange( ref ColorChanged, next, observed );
         } while( prev != observed );
      }
      remove
      {
         var prev = ColorChanged;
         EventHandler observed;
         do
         {
            observed = prev;
            var next = (EventHandler) Delegate.Remove( observed, value );
            prev = Interlocked.CompareExchange( ref ColorChanged, next, observed );
         } while( prev != observed );
      }
   }

   protected void RaiseColorChanged( object sender, EventArgs e )
   {
      if (raiseEvents)
      {
         ColorChanged?.Invoke( this, e );
      }
   }

   public Color SelectedColor
   {
      get
      {
         // ChannelEdit clamps each channel to 0..255, the range Color.FromArgb accepts; an empty
         // editor reads as 0.
         return Color.FromArgb( alphaEdit.ChannelValue, redEdit.ChannelValue, greenEdit.ChannelValue, blueEdit.ChannelValue );
      }
      set
      {
         raiseEvents = false;

         // Each assignment can fire OnEditValueChanged, which updates only the current preview
         // while events are suppressed.
         alphaEdit.ChannelValue = value.A;
         redEdit.ChannelValue = value.R;
         greenEdit.ChannelValue = value.G;
         blueEdit.ChannelValue = value.B;

         // Only the initial preview is set directly here; it keeps the colour the editing started
         // from.
         initialPreview.SelectedColor = value;
         raiseEvents = true;
      }
   }

   public void SetSpinUpEnabled( bool enabled )
   {

   }

   public void SetSpinDownEnabled( bool enabled )
   {
      // The flag passed here enables or disables the alpha editor.
      alphaEnabled = enabled;
      UpdateAlphaEditor();
   }

   private void UpdateAlphaEditor()
   {
      alphaEdit.Enabled = alphaEnabled;
   }

   #region Styling

   public void ApplyStyle( BaseStyle style, int dpi )
   {
      // With no children there is nothing to style.
      if( !HasChildren )
      {
          return;
      }

      // Each part styles itself from the same style and dpi.
      initialPreview.ApplyStyle( style, dpi );
      currentPreview.ApplyStyle( style, dpi );
      redEdit.ApplyStyle( style, dpi );
      greenEdit.ApplyStyle( style, dpi );
      blueEdit.ApplyStyle( style, dpi );
      alphaEdit.ApplyStyle( style, dpi );

      applyPanel.ApplyStyle( style, dpi );
   }

   #endregion

   public bool IsReadOnly
   {
      get
      {
         return isReadOnly;
      }
      private set
      {
         isReadOnly = value;
      }
   }

   protected override void FinalizeUI()
   {
      // IsReadOnly works as a once-only guard: a second call does nothing.
      if( !IsReadOnly )
      {
         IsReadOnly = true;

         base.FinalizeUI();

         // The handlers are detached before the elements are disposed.
         DetachEdit( redEdit );
         DetachEdit( greenEdit );
         DetachEdit( blueEdit );
         DetachEdit( alphaEdit );

         DetachButton( applyPanel.ApplyButton );

         DisposeElements();
      }
   }

   #region Accessibility

   Element IAccessibleElement.Element => this;
   public AccessibleObject AccessibleObject { get; }
   AccessibleRole IAccessibleElement.Role => AccessibleRole.Pane;
   string IAccessibleElement.Name => "Color customize panel";

   string IAccessibleElement.Value
   {
      get;
      set;
   }

   AccessibleStates IAccessibleElement.State { get; }
   List<IAccessibleElement> IAccessibleElement.Children
   {
      get
      {
         // Only the apply panel's children are exposed to accessibility clients.
         List<IAccessibleElement> output = new List<IAccessibleElement>();
         output.AddRange( applyPanel.Children.GetAccessibleElements() );
         return output;
      }
   }

   string IAccessibleElement.DefaultAction => string.Empty;
   void IAccessibleElement.DoDefaultAction()
   {

   }

   void IAccessibleElement.Focus()
   {

   }

   #endregion

   public void ResetFocusIndex()
   {
      // Goes back to the null slot, so the next time the panel gets focus it starts at the red
      // editor.
      focusIndex = 0;
   }

   public override void OnGotFocus( EventArgs e )
   {
      base.OnGotFocus( e );
      // Moves from the current slot to the next one. After a reset this lands on the red editor.
      FocusNext();
   }

   public bool FocusPrevious()
   {
      focusIndex--;

      // Wraps backwards: from slot 0, focusIndex becomes -1 and then 5, the apply button. From the
      // red editor (slot 1) it moves to the null slot, and the method returns false.
      if( focusIndex < 0 )
      {
         focusIndex = focusableElements.Length - 1;
      }

      Element element = focusableElements[ focusIndex ];
      element?.Focus();
      return element != null;
   }

   public bool FocusNext()
   {
      // From the apply button (slot 5), (5 + 1) % 6 = 0 gives the null slot, and the method
      // returns false so the caller can move focus out of the panel.
      focusIndex = ( focusIndex + 1 ) % focusableElements.Length;

      Element element = focusableElements[ focusIndex ];
      element?.Focus();
      return element != null;
   }

   /// <summary>
   /// Maps the framework style interface onto this element's Style.
   /// </summary>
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
}
