/*
 * Holds a rectangle before and after a change; PageContentProvider reads OldBounds and NewBounds
 * to raise a bounding-rectangle change event.
 */
using System;
using System.Drawing;

internal class RectangleChangedEventArgs : EventArgs
{
    private readonly Rectangle _fromRectangle;
    private readonly Rectangle _toRectangle;

    internal RectangleChangedEventArgs(Rectangle fromRect, Rectangle toRect)
    { 
        _fromRectangle = fromRect;
        _toRectangle = toRect;
    }

    internal Rectangle OldBounds => _fromRectangle;
    internal Rectangle NewBounds => _toRectangle;
}
