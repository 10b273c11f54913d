using System;
using System.Collections.Generic;
using C1.Framework;
using C1.Win.Themes;

/// <summary>
/// A strip of elements (tabs, colour items) shown in a scrollable content element; one element at a
/// time is selected and shown pressed. A click on an element selects it and raises ValueChanged.
/// </summary>
/// <typeparam name="T">The elements held.</typeparam>
/// <typeparam name="S">The theme style of the elements.</typeparam>
internal abstract class TabStripBase<T, S> : ScrollBarPanel, IValueHolder
   where T : ButtonElement, IStyleApplier
   where S : BaseC1FrameworkStyle
{
   private readonly List<T> elements = new List<T>();
   private T selectedElement;

   /// <summary>
   /// The content shows in full unless a strip asks for scroll bars.
   /// </summary>
   protected TabStripBase()
   {
      ScrollBars = System.Windows.Forms.ScrollBars.None;
   }

   public event EventHandler ValueChanged;

   public List<T> Elements => elements;

   public T SelectedElement => selectedElement;

   /// <summary>
   /// Selecting another tab raises ValueChanged.
   /// </summary>
   public T SelectedTab
   {
      get => selectedElement;
      set => SetColor( value, true, false );
   }

   /// <summary>
   /// Index of the selected element (-1: none); selecting another one raises ValueChanged.
   /// </summary>
   public int SelectedIndex
   {
      get => elements.IndexOf( selectedElement );
      set => SelectedTab = value >= 0 && value < elements.Count ? elements[ value ] : null;
   }

   int IValueHolder.Value
   {
      get => SelectedIndex;
      set => SelectedIndex = value;
   }

   /// <summary>
   /// Set once the strip has left the UI (FinalizeUI).
   /// </summary>
   public bool IsReadOnly { get; private set; }

   public void AddElement( T element )
   {
      elements.Add( element );
      ContentElement.Children.Add( element );
      AttachItemHandler( element );
   }

   /// <summary>
   /// Selects an element (null: none); raiseEvent raises ValueChanged, force also when the element
   /// was selected already.
   /// </summary>
   public void SetColor( T element, bool raiseEvent, bool force )
   {
      if( element == selectedElement && !force )
      {
         return;
      }

      Select( element );

      if( raiseEvent )
      {
         ValueChanged?.Invoke( this, EventArgs.Empty );
      }
   }

   /// <summary>
   /// Selects the element at an index without raising ValueChanged (keyboard and mouse browsing).
   /// </summary>
   public void SelectDirectly( int index )
   {
      Select( index >= 0 && index < elements.Count ? elements[ index ] : null );
   }

   private void Select( T element )
   {
      if( selectedElement != null )
      {
         selectedElement.IsPressed = false;
      }

      selectedElement = element;

      if( selectedElement != null )
      {
         selectedElement.IsPressed = true;
      }
   }

   /// <summary>
   /// Scrolls the selected element into view and repaints.
   /// </summary>
   public void Update()
   {
      if( selectedElement != null )
      {
         ScrollablePanel.ScrollIntoView( selectedElement );
      }

      Invalidate();
   }

   protected virtual void AttachItemHandler( T element )
   {
      element.Click += Element_Click;
   }

   protected virtual void DetachItemHandler( T element )
   {
      element.Click -= Element_Click;
   }

   /// <summary>
   /// A clicked element is selected and reported, also when it was selected already.
   /// </summary>
   protected void Element_Click( object sender, EventArgs e )
   {
      SetColor( (T) sender, true, true );
   }

   /// <summary>
   /// Gives every element the style GetItemStyle or GetButtonStyle finds in the theme.
   /// </summary>
   public virtual void ApplyStyle( BaseStyle style, int dpi )
   {
      BaseStyle elementStyle = GetItemStyle( style ) ?? GetButtonStyle( style ) ?? style;
      elements.ForEach( e => e.ApplyStyle( elementStyle, dpi ) );
   }

   protected virtual S GetButtonStyle( BaseStyle style )
   {
      return style as S;
   }

   protected virtual S GetItemStyle( BaseStyle style )
   {
      return style as S;
   }

   protected override void FinalizeUI()
   {
      if( !IsReadOnly )
      {
         IsReadOnly = true;
         elements.ForEach( DetachItemHandler );
         base.FinalizeUI();
      }
   }
}
