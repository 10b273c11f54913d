/*
 * Holds the completion rows as an owned list and shows them as a column; RefreshChildren copies
 * Items into the displayed children, and Layout stretches the column to its parent's width before
 * laying it out.
 */
using System.Collections.Generic;

using C1.Framework;

internal class CompletionItemList : ColumnPanel
{
    private List<CompletionItemRow> m_items;

    public CompletionItemList()
        : base()
    {
        this.Items = new List<CompletionItemRow>();
    }

    public List<CompletionItemRow> Items
    {
        get
        {
            return this.m_items;
        }
        private set
        {
            this.m_items = value;
        }
    }

    public void RefreshChildren()
    {
        Children.Clear();
        Children.AddRange(Items);
    }

    public override void Layout(System.Drawing.Graphics g)
    {
        if (IsDirty)
        {
            Width = this.Parent.Width;
            base.Layout(g);
        }
    }
}
