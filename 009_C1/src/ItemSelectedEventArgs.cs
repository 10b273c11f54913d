/*
 * Carries to ItemSelected handlers the ExpressionItem that was just chosen in an ItemList.
 */
using System;
using C1.ExpressionEditor.Engine;

internal class ItemSelectedEventArgs : EventArgs
{

    public ItemSelectedEventArgs(ExpressionItem selectedItem)
    {
        Item = selectedItem;
    }

    public ExpressionItem Item
    {
        get;
        private set;
    }

}
