/*
 * Declares the event argument types and delegates for group mouse events, which carry a grid
 * column name, and for group change events, which carry a snapshot of the group descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.FlexGrid;

internal class GroupMouseEventArgs : EventArgs
{
	private string _gridColumnName;
    public GroupMouseEventArgs(string gridColumnName)
    {
		_gridColumnName = gridColumnName;
    }

	public string GridColumnName
	{
		get { return _gridColumnName; }
	}
}

internal class GroupsChangedEventArgs : EventArgs
{
    private GroupDescription[] _groupDescriptions;

    public GroupsChangedEventArgs(IList<GroupDescription> gs)
    {
        // ToArray copies the list, so later edits to the caller's list do not reach the event
        // args; a null list leaves GroupDescriptions null.
        if (gs != null)
            _groupDescriptions = gs.ToArray();
    }

    public GroupDescription[] GroupDescriptions
    {
        get { return _groupDescriptions; }
    }
}

internal delegate void GroupMouseEventHandler(object sender, GroupMouseEventArgs e);

internal delegate void GroupsChangedEventHandler(object sender, GroupsChangedEventArgs e);
