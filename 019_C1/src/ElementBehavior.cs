using System;

/// <summary>
/// The editor a bound button opens for its value (a drop-down): the button follows its visibility
/// and closes it once a value is picked.
/// </summary>
internal interface ElementBehavior
{
    event EventHandler VisibleChanged;
    bool Visible { get; }
    void Close();
}
