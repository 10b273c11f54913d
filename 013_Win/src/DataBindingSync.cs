/*
 * Keeps the editor's tag collection and an external data source in step in both directions.
 * Setting DataSource looks up a CurrencyManager through the owner's BindingContext, or through a
 * new context if the owner has none. It then hands that manager's List to
 * TagEditorModel.DataSource and listens to ListChanged, which ExternalCollectionChanged turns into
 * tag inserts, updates and removals. In the other direction, OnItemsCollectionChanged writes tag
 * changes into the bound list, and for an IBindingList it applies each kind of change only if that
 * list allows it. Disposing a bound component unbinds it through its Disposed event.
 */
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.Input;
using C1.Win.TreeView;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

#region DataBindingSync

internal class DataBindingSync : IDisposable
{
    private object _dataSource;     // external data source
    /// <summary>
    /// The value last bound. It carries the Disposed subscription and serves as the "bound at all"
    /// test in both change handlers.
    /// </summary>
    private object _listSource;
    /// <summary>
    /// The list that tag changes are written into: the currency manager's List, or the raw value
    /// when no currency manager could be used.
    /// </summary>
    private object _listSourceBound;
    private C1TagEditor _owner;
    /// <summary>
    /// Passed as the binding member when the currency manager is looked up. An empty member binds
    /// to the data source itself.
    /// </summary>
    private BindingMemberInfo _bindingMemberInfo;

    /// <summary>
    /// Re-entrancy guard for binding. TryBindDataSource refuses while it is set, and SetDataSource
    /// clears it after a bind completes.
    /// </summary>
    bool _updatingSource = false;
    private TagEditorModel _itemsManager;
    private CurrencyManager _currencyManager;
    /// <summary>
    /// Raised while tag changes are written into the bound list, and while list changes are copied
    /// into the tags. While it is above zero, neither side's notifications are passed on, so no
    /// write echoes back.
    /// </summary>
    private int lockUpdating;

    #region ctor

    /// <summary>
    /// Tag changes are subscribed to immediately, but OnItemsCollectionChanged ignores them until a
    /// data source is bound.
    /// </summary>
    public DataBindingSync(C1TagEditor owner, TagEditorModel items)
    {
        _owner = owner;
        _itemsManager = items;

        _bindingMemberInfo = new BindingMemberInfo(string.Empty);

        _itemsManager.Tags.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnItemsCollectionChanged);
    }

    #endregion

    #region Public properties

    public object DataSource
    {
        get { return _dataSource; }
        set
        {
            // This is a reference comparison, so assigning the same object again does not rebind
            // it.
            if (value != _dataSource)
            {
                _dataSource = value;

                // Clearing the source also resets the binding member, so a later source is bound
                // without one.
                if (value == null)
                {
                    _bindingMemberInfo = new BindingMemberInfo(string.Empty);
                }

                // Null also goes through SetDataSource, which passes null on to the model.
                SetDataSource(value, _bindingMemberInfo);
            }
        }
    }

    #endregion

    #region Externaldatasource (tree) Collection processing

    private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Ignored while unbound, while the model clears tags inside RefreshTags, so that clear
        // does not empty the bound list, and while a list change is being copied into the tags.
        if (_listSource == null || _itemsManager.IsRefreshing || lockUpdating > 0)
            return;

        // If the bound list is not an IList, nothing is written back.
        IList list = _listSourceBound as IList;
        if (list == null)
            return;
        // Binding lists go to the overload that respects their AllowNew, AllowRemove and AllowEdit
        // flags.
        if (list is IBindingList bindingList)
        {
            OnItemsCollectionChanged(e, bindingList);
            return;
        }

        lockUpdating++;
        try
        {

        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                // Each Add event inserts one list item, built from the tag at NewStartingIndex.
                InsertItemIntoList(list, e.NewStartingIndex);
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                // Removal mirrors by position, which relies on tags and list rows sharing one
                // order.
                list.RemoveAt(e.OldStartingIndex);
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                var index = e.OldStartingIndex;
                // If DisplayMemberPath names no writable member, the tag string itself replaces
                // the list entry.
                if (!SetItemValue(list[e.OldStartingIndex], _itemsManager.Tags[index]))
                    list[index] = _itemsManager.Tags[index];
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                var newCount = _itemsManager.Tags.Count;
                // Zero tags clears the list, and more tags than rows appends the extra ones.
                // Example: 2 rows and 4 tags inserts tags 2 and 3 at indexes 2 and 3. A non-zero
                // count at or below the row count leaves the list unchanged.
                if (newCount == 0)
                    list.Clear();
                else if (newCount > list.Count)
                {
                    for (int i = list.Count; i < newCount; i++)
                        InsertItemIntoList(list, i);
                }
                break;
        }
        }
        finally
        {
            lockUpdating--;
        }
    }

    #endregion

    #region Externaldatasource (tree) CollectionChanged

    /// <summary>
    /// Copies changes in the bound list into Tags as display text, using the ListChanged indexes
    /// directly as tag indexes.
    /// </summary>
    private void ExternalCollectionChanged(object sender, ListChangedEventArgs e)
    {
        if (_listSource == null || lockUpdating > 0)
            return;

        // Changed items are read from _listSource, or from the list an IListSource supplies, at
        // the indexes ListChanged reports.
        IList sendar = null;
        if (_listSource is IList list)
        {
            sendar = list;
        }
        else if (_listSource is IListSource listSource)
        {
            sendar = listSource.GetList();
        }
        if (sendar == null)
            return;

        lockUpdating++;

        switch (e.ListChangedType)
        {
            default:	// changing of columns is not supported
                break;

            case ListChangedType.ItemAdded:
                // A DataRowView row that is still being edited does not add a tag at this point.
                if (sendar[e.NewIndex] is DataRowView rowView)
                {
                    if (!rowView.IsEdit)
                        _itemsManager.Tags.Insert(e.NewIndex, _itemsManager.GetDisplayText(sendar[e.NewIndex]));
                }
                else
                {
                    _itemsManager.Tags.Insert(e.NewIndex, _itemsManager.GetDisplayText(sendar[e.NewIndex]));
                }
                break;

            case ListChangedType.ItemChanged:
                // The tag at the same index is re-read from the changed item.
                _itemsManager.Tags[e.NewIndex] = _itemsManager.GetDisplayText(sendar[e.NewIndex]);
                break;

            case ListChangedType.ItemDeleted:
                _itemsManager.Tags.RemoveAt(e.NewIndex);
                break;

            case ListChangedType.ItemMoved:
                // A move is replayed as a removal at OldIndex, then an insertion of the item now
                // at NewIndex.
                _itemsManager.Tags.RemoveAt(e.OldIndex);
                _itemsManager.Tags.Insert(e.NewIndex, _itemsManager.GetDisplayText(sendar[e.NewIndex]));
                break;

            case ListChangedType.Reset:
                // Every tag is rebuilt from the model's DataSource list.
                _itemsManager.RefreshTags();
                break;
        }

        lockUpdating--;
    }

    /// <summary>
    /// Same mapping as the plain IList path, but each change is applied only if the binding list
    /// allows it. A list that forbids a change keeps its rows while the tags change.
    /// </summary>
    private void OnItemsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e, IBindingList bindingList)
    {
        lockUpdating++;
        try
        {

        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                if (bindingList.AllowNew)
                {
                    InsertItemIntoList(bindingList, e.NewStartingIndex);
                }
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                if (bindingList.AllowRemove)
                {
                    bindingList.RemoveAt(e.OldStartingIndex);
                }
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                if (bindingList.AllowEdit)
                {
                    var index = e.OldStartingIndex;
                    SetItemValue(bindingList[index], _itemsManager.Tags[index]);
                    // Commits the item, which the currency manager may hold in edit as its current one.
                    if (bindingList[index] is IEditableObject editable)
                        editable.EndEdit();
                }
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                var newCount = _itemsManager.Tags.Count;
                if (newCount == 0)
                {
                    if (bindingList.AllowRemove)
                    {
                        // Rows are removed one at a time from the front, each through the binding
                        // list's own RemoveAt.
                        while (bindingList.Count > 0)
                        {
                            bindingList.RemoveAt(0);
                        }
                    }
                }
                else if (newCount > bindingList.Count && bindingList.AllowNew)
                {
                    for (int i = bindingList.Count; i < newCount; i++)
                        InsertItemIntoList(bindingList, i);
                }
                break;
        }
        }
        finally
        {
            lockUpdating--;
        }
    }

    #endregion

    #region Helper methodss

    private void InsertItemIntoList(IList list, int index)
    {
        // Non-generic binding lists create items through AddNew, so the list decides where the
        // item goes. The index selects which tag supplies the value, and the tag then moves to
        // where the item went, so that chips and rows keep one order.
        if (list is IBindingList bindingList && list.GetType().GetGenericArguments().Length == 0)
        {
            if (bindingList.AllowNew)
            {
                var newItem = bindingList.AddNew();
                var tag = _itemsManager.Tags[index];
                SetItemValue(newItem, tag);
                // Commits the new item on a BindingSource, or the new row of a DataView.
                if ((bindingList is BindingSource bindingsource))
                    bindingsource.EndEdit();
                else if (newItem is IEditableObject editable)
                    editable.EndEdit();
                // Example: a tag inserted at index 0 whose new row lands at index 5 is moved from
                // 0 to 5. lockUpdating is raised here, so these two tag edits are not written
                // back. Generic lists such as BindingList<T> have type arguments and take the
                // Insert path below instead.
                var at = bindingList.IndexOf(newItem);
                if (at > -1 && at != index)
                {
                    _itemsManager.Tags.RemoveAt(index);
                    _itemsManager.Tags.Insert(at, tag);
                }
            }
        }
        else
        {
            // With a display member and a generic list, a new element of the type argument is
            // built through its parameterless constructor, and the tag is written into that
            // member. Otherwise the tag string itself is inserted.
            if (!string.IsNullOrEmpty(_itemsManager.DisplayMemberPath) && list.GetType().GetGenericArguments().Length != 0)
            {
                var newItem = Activator.CreateInstance(list.GetType().GetGenericArguments()[0]);
                SetItemValue(newItem, _itemsManager.Tags[index]);
                list.Insert(index, newItem);
            }
            else
                list.Insert(index, _itemsManager.Tags[index]);
        }
    }

    /// <summary>
    /// Writes the value into the public property named by DisplayMemberPath, or else into the
    /// DataRowView column of that name. Returns false when no path is set or neither exists, so
    /// callers can fall back to storing the tag itself.
    /// </summary>
    private bool SetItemValue(object item, object value)
    {
        string path = _itemsManager.DisplayMemberPath;
        if (!string.IsNullOrEmpty(path))
        {
            var itemType = item.GetType();
            var memberInfo = itemType.GetProperty(path);
            if (memberInfo != null)
            {
                memberInfo.SetValue(item, value, null);
                return true;
            }
            if (item is DataRowView rowView)
            {
                if (rowView.Row.Table.Columns.Contains(path))
                {
                    rowView[path] = value;
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region DataSource

    /// <summary>
    /// TryBindDataSource returns false only while a bind is already running, and then nothing here
    /// changes.
    /// </summary>
    private void SetDataSource(object value, BindingMemberInfo memberInfo)
    {
        if (TryBindDataSource(value, memberInfo))
        {
            _bindingMemberInfo = memberInfo;

            SetListWithCheck(value);

            _updatingSource = false;
        }
    }

    /// <summary>
    /// The old ListChanged subscription is dropped, the currency manager for the value is looked up
    /// and subscribed, and its List is passed to the model.
    /// </summary>
    private bool TryBindDataSource(object value, BindingMemberInfo bindingMemberInfo)
    {
        if (_updatingSource)
            return false;

        _updatingSource = true;

        object newList = null;
        _listSourceBound = null;

        // Null or DBNull binds nothing, and the model receives null.
        if (value != null && value != DBNull.Value)
        {
            UnsubscribeListChangedHandler();

            _currencyManager = null;

            BindingContext bindingContext = _owner.BindingContext;

            if (bindingContext == null)
            {
                bindingContext = new BindingContext();
            }

            if (value != null && bindingContext != null && value != DBNull.Value)
            {
                try
                {
                    // For a data source that is not a list, the context supplies a
                    // PropertyManager. This cast then throws, and the catch below uses the raw
                    // value as the list.
                    _currencyManager = (CurrencyManager)bindingContext[value, bindingMemberInfo.BindingMember];

                    SubscribeListChangedHandler();
                }
                catch (Exception)
                {
                    // Without a binding member, the raw value becomes the list and no ListChanged
                    // subscription is made. With a member, the guard is cleared and an exception
                    // is thrown.
                    if (string.IsNullOrEmpty(bindingMemberInfo.BindingMember))
                    {
                        // if all is bad set value be data source
                        SetListWithoutCheck(value);
                        return true;
                    }
                    else
                    {
                        _updatingSource = false;
                        throw new Exception();
                    }
                }

                newList = _currencyManager.List;
            }
        }

        // Also reached for null, which unbinds the model.
        SetListWithoutCheck(newList);

        return true;
    }

    /// <summary>
    /// Sets both the write-back target and the model's DataSource. If the model's setter fails,
    /// _updatingSource is cleared and a new Exception is thrown.
    /// </summary>
    private void SetListWithoutCheck(object newList)
    {
        try
        {
            _listSourceBound = newList;
            _itemsManager.DataSource = newList;
        }
        catch (Exception)
        {
            _updatingSource = false;
            throw new Exception();
        }
    }

    #endregion

    #region DataSoure (list)

    /// <summary>
    /// Moves the Disposed subscription to the new source, so disposing a bound component unbinds it
    /// through RemoveDisposedDataSource.
    /// </summary>
    private void SetListWithCheck(object value)
    {
        if (value != _listSource)
        {
            UnsubscribeDisposedNotifier();

            _listSource = value;

            SubscribeDisposedNotifier();
        }
    }

    private void UnsubscribeListChangedHandler()
    {
        if (_currencyManager != null)
        {
            _currencyManager.ListChanged -= new ListChangedEventHandler(ExternalCollectionChanged);
        }
    }

    private void SubscribeListChangedHandler()
    {
        if (_currencyManager != null)
        {
            _currencyManager.ListChanged += new ListChangedEventHandler(ExternalCollectionChanged);
        }
    }

    private void UnsubscribeDisposedNotifier()
    {
        if (_listSource is IComponent)
        {
            ((IComponent)_listSource).Disposed -= new EventHandler(this.RemoveDisposedDataSource);
        }
    }

    private void SubscribeDisposedNotifier()
    {
        if (_listSource is IComponent)
        {
            ((IComponent)_listSource).Disposed += new EventHandler(this.RemoveDisposedDataSource);
        }
    }

    /// <summary>
    /// Calls SetDataSource directly rather than the DataSource setter. The model and _listSource
    /// are cleared, but _dataSource still holds the disposed object.
    /// </summary>
    private void RemoveDisposedDataSource(object sender, EventArgs e)
    {
        SetDataSource(null, new BindingMemberInfo(string.Empty));
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Detaches from Tags, from the currency manager and from the source's Disposed event, then
    /// drops the references. The model's DataSource is left as it is.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_itemsManager != null && _itemsManager.Tags != null)
                _itemsManager.Tags.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnItemsCollectionChanged);

            if (_currencyManager != null)
            {
                UnsubscribeListChangedHandler();
                _currencyManager = null;
            }
            if (_listSource != null)
            {
                UnsubscribeDisposedNotifier();
                _listSource = null;
            }

            _dataSource = null;
            _listSourceBound = null;
        }
    }
    #endregion
}

#endregion
