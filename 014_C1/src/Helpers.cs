using System;
using System.Collections.Generic;
using System.Drawing;

internal static class ColorHelper
{
   /// <summary>
   /// A fully transparent colour (not Color.Empty, which has alpha 0 too).
   /// </summary>
   internal static bool IsTransparent( Color color )
   {
      return color.A == 0 && !color.IsEmpty;
   }
}

internal static class SizeHelper
{
   /// <summary>
   /// A square of the given side.
   /// </summary>
   internal static Size Square( int side )
   {
      return new Size( side, side );
   }
}

internal static class CollectionHelper
{
   /// <summary>
   /// Runs the action on each item in order.
   /// </summary>
   internal static void ForEach<T>( IEnumerable<T> items, Action<T> action )
   {
      foreach( T item in items )
      {
         action( item );
      }
   }
}

/// <summary>
/// An item of the pickers that is known by a name (a font item, the font list and its drop-down).
/// </summary>
internal interface INamedItem
{
}
