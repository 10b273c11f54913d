using System.Collections.Generic;

/// <summary>
/// Parse cache of an engine: the indexer gives the parsed tree of an expression, parsing it only
/// when no valid tree is kept for it (or the data source or the presence of an item context has
/// changed since); Remove(expression) drops the kept tree.
/// </summary>
internal class Resolver
{
    private const int MaxEntries = 256;

    private class Entry
    {
        public Node Node;
        public object DataSource;
        public bool HasItemContext;
    }

    private readonly ExpressionEngine engine;
    private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

    public Resolver(ExpressionEngine engine)
    {
        this.engine = engine;
    }

    public Node this[string expression]
    {
        get
        {
            Entry entry;
            if (this.entries.TryGetValue(expression, out entry) && entry.DataSource == this.engine.DataSource
                && entry.HasItemContext == (this.engine.ItemContext != null))
            {
                // Only valid trees are kept, so the errors of an earlier expression go.
                this.engine.ClearErrors();
                return entry.Node;
            }
            Node node = this.engine.Parse(expression);
            if (node == null)
            {
                this.entries.Remove(expression);
                return null;
            }
            if (this.entries.Count >= MaxEntries)
            {
                this.entries.Clear();
            }
            this.entries[expression] = new Entry { Node = node, DataSource = this.engine.DataSource, HasItemContext = this.engine.ItemContext != null };
            return node;
        }
    }

    public void Remove(string expression)
    {
        this.entries.Remove(expression);
    }
}
