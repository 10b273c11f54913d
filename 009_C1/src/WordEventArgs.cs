/*
 * Event data holding a word and the index where it starts, both set only through the constructor.
 */
using System;

internal class WordEventArgs : EventArgs
{
    private string word;

    private int index;

    public WordEventArgs(string word, int index)
    {
        this.Word = word;
        this.Index = index;
    }

    public string Word
    {
        get
        {
            return this.word;
        }

        private set
        {
            this.word = value;
        }
    }

    public int Index
    {
        get
        {
            return this.index;
        }

        private set
        {
            this.index = value;
        }
    }
}
