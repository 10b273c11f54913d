using System;
using C1.Win.TrueDBGrid.Styles;

// Event data carrying the modified style attributes. Provides AttributeFlags
internal class StyleAttributesEventArgs : EventArgs
{
    internal AttributeFlags Attributes;

    /// <summary>
    /// Attributes holds the flags of the changed style attributes.
    /// </summary>
    internal StyleAttributesEventArgs(AttributeFlags attrFlags)
    {
        this.Attributes = attrFlags;
    }
}
