/*
 * Event arguments for one autocomplete pass. SearchText holds the typed query, Text receives the
 * completion, Handled marks the args as already processed, and the inherited Cancel reports a
 * rejected request.
 */
using System.ComponentModel;

internal class TagCancelArgs : CancelEventArgs
{
    private bool _readonly;
    private string _value = string.Empty;
    private string _query = string.Empty;

    /// <summary>
    /// Without a query, SearchText and Text both start as empty strings, not null.
    /// </summary>
    public TagCancelArgs() { }
    public TagCancelArgs(string query)
    {
        _query = query;
    }

    public string Text
    {
        get { return _value; }
        set
        {
            if (_value != value)
            {
                _value = value;
            }
        }
    }

    public bool Handled
    {
        get { return _readonly; }
        set
        {
            if (_readonly != value)
            {
                _readonly = value;
            }
        }
    }

    public string SearchText
    {
        get { return _query; }
        set
        {
            if (_query != value)
            {
                _query = value;
            }
        }
    }
}
