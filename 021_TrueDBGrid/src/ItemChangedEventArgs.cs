using System;

// Event data carrying the changed style element.
internal class ItemChangedEventArgs : EventArgs
{
    internal readonly StyleElement Payload;

    /// <summary>
    /// The payload is the style element that changed and is set once here.
    /// </summary>
    internal ItemChangedEventArgs(StyleElement payload)
    {
        this.Payload = payload;
    }
}
