/*
 * Adds the mouse location to the word data. This type's Word property returns that Point, while
 * the word string stays readable through the base type.
 */
using System.Drawing;

internal class WordHoverEventArgs : WordEventArgs
{
    private Point location;

    public WordHoverEventArgs(Point location, string word, int index)
        : base(word, index)
    {
        this.Word = location;
    }

    public new Point Word
    {
        get
        {
            return this.location;
        }

        private set
        {
            this.location = value;
        }
    }
}
