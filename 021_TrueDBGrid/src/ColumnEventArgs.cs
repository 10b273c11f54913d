/*
 * Event data that carries the grid column the event concerns.
 */
using System;
using C1.Win.TrueDBGrid;

internal class ColumnEventArgs : EventArgs
{
    private C1DataColumn column;

    internal ColumnEventArgs(C1DataColumn column)
    {
        this.column = column;
    }
}
