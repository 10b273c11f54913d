/*
 * A vertical list that works as a single-value editor for T by tracking which child is selected.
 * For each child added through Add, the ValueChanged it raises on click is routed to OnItemClick.
 * OnItemClick either moves the selection or, for a repeated click, reports it again. Every
 * selection change raises the list's ValueChanged with the newly selected child as sender, or null
 * when the selection is cleared.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;
using System;
using System.Collections.Generic;
using System.Drawing;

// Generic List
internal class SelectionList<T> : StyledColumnPanel, IEditorContainer<T>, IValueEditor<T>, IStyledControl, IDisposable
{
    /// <summary>
    /// -1 means no selection; any other value is an index into Children.
    /// </summary>
    private int selectedIndex = -1;

    public event EventHandler ValueChanged;

    public SelectionList()
    {
        this.Style = new Style();
    }

    public IValueEditor<T> ValueEditor
    {
        get
        {
            if (this.SelectedIndex >= 0 && this.SelectedIndex < this.Children.Count)
                return this.Children[this.SelectedIndex] as IValueEditor<T>;

            return null;
        }
        // A value that is not a child makes IndexOf return -1, which clears the selection.
        set { this.SelectedIndex = this.Children.IndexOf(value); }
    }

    /// <summary>
    /// The selected index. Out-of-range values become -1, and the
    /// change event fires only on a real change.
    /// </summary>
    public int SelectedIndex
    {
        get { return this.selectedIndex; }
        set
        {
            if (value < 0 || value >= this.Children.Count)
                value = -1;

            if (this.selectedIndex != value)
            {
                this.selectedIndex = value;
                this.OnValueChanged(this.ValueEditor);
            }
        }
    }

    /// <summary>
    /// Reads the selected child's value, or default(T) when nothing is selected.
    /// </summary>
    public T Value
    {
        get
        {
            var child = this.ValueEditor;
            if (child == null)
                return default(T);

            return child.Value;
        }
        set
        {
            var current = this.ValueEditor;
            // Searches only when the value differs from the current one. With no match the
            // selection stays as it is. If several children hold the value, the last one ends up
            // selected, and ValueChanged is raised at each step.
            if (current == null || !object.Equals(current.Value, value))
            {
                for (int index = 0; index < this.Children.Count; index++)
                {
                    IValueEditor<T> child = this.Children[index] as IValueEditor<T>;
                    if (child != null && object.Equals(child.Value, value))
                        this.SelectedIndex = index;
                }
            }
        }
    }

    /// <summary>
    /// Only children that are value editors get the click handler; separators are added without it.
    /// </summary>
    public void Add(IStyledControl element)
    {
        this.Children.Add(element);

        IValueEditor<T> value = element as IValueEditor<T>;
        if (value != null)
            this.AttachEvents(value);
    }

    public void AddRange(IEnumerable<IStyledControl> elements)
    {
        foreach (var element in elements)
            this.Add(element);
    }

    /// <summary>
    /// Handlers are removed before the children are cleared. Resetting the index raises
    /// ValueChanged with a null sender if something was selected.
    /// </summary>
    public void Clear()
    {
        foreach (var element in this.Children)
        {
            var value = element as IValueEditor<T>;
            if (value != null)
                this.DetachEvents(value);
        }

        this.Children.Clear();
        this.SelectedIndex = -1;
    }

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);
        if (styles != null)
        {
            this.Style.ChildSpacing = new Size(0, 0);
        }
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles?.DropDowns.List;
    }

    private void OnItemClick(object sender, EventArgs e)
    {
        var previousItem = this.ValueEditor;
        var currentItem = sender as IValueEditor<T>;

        // A click on the already selected item raises ValueChanged again, although the index stays
        // the same. A click on another item goes through SelectedIndex, which raises it.
        if (previousItem == sender)
        {
            // Selection did not change.
            this.OnValueChanged(currentItem);
        }
        else
        {
            this.ValueEditor = currentItem;
        }
    }

    private void OnValueChanged(IValueEditor<T> element)
    {
        if (this.ValueChanged != null)
            this.ValueChanged(element, EventArgs.Empty);
    }

    private void AttachEvents(IValueEditor<T> element)
    {
        element.ValueChanged += this.OnItemClick;
    }

    private void DetachEvents(IValueEditor<T> element)
    {
        element.ValueChanged -= this.OnItemClick;
    }

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing clears the list, which detaches the handler from every item.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            this.Clear();
    }

    #endregion

    /// <summary>
    /// The explicit IStyledControl members forward to the panel's own Style, Enabled and Visible.
    /// </summary>
    Style IStyledControl.Style
    {
        get { return base.Style; }
    }

    bool IStyledControl.Enabled
    {
        get { return base.Enabled; }
        set { base.Enabled = value; }
    }

    bool IStyledControl.Visible
    {
        get { return base.Visible; }
        set { base.Visible = value; }
    }
}
