/*
 * A string list with an Enabled flag that starts true. Items returns the live list, so callers add
 * and remove entries directly.
 */
using System.Collections.Generic;

internal class StringListOption
{
    private List<string> items;
    private bool enabled;

    public StringListOption()
        : base()
    {
        this.items = new List<string>();
        this.enabled = true;
    }

    public List<string> Items
    {
        get
        {
            return this.items;
        }
    }

    public bool Enabled
    {
        get
        {
            return this.enabled;
        }
        set
        {
            this.enabled = value;
        }
    }
}
