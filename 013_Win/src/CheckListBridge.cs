/*
 * Re-raises the visible list's selection changes as this object's CollectionChanged, and its item
 * value changes as ItemValueChanged, while copying its items into the suggestion list. The
 * editor-facing calls SelectItem, DeselectItem, ReplaceItem and SetSelectedItems set _silent so
 * that the selection events they cause in _helper are not echoed back. They do nothing at all
 * while _isChanging is set, which is the case while one of this object's own notifications is
 * running. HandleAutoComplete fills in append text, filters the suggestion list and then raises
 * AutoComplete. Every setting except AutoCompleteMode and AutoSuggestMode raises PropertyChanged
 * when its value changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using C1.Win.Input;
using C1.Win.TreeView;

/// <summary>
/// Connects the drop-down check list to the tag editor. _helper is the visible list. _suggestList
/// mirrors its item values for suggestion filtering, and checks made in it are moved back to
/// _helper.
/// </summary>
internal class CheckListBridge : INotifyPropertyChanged, INotifyCollectionChanged, IDisposable
{
    /// <summary>
    /// Read only by HandleAutoComplete. Append and SuggestAppend fill in completion text, and
    /// Suggest and SuggestAppend filter the suggestion list.
    /// </summary>
    private System.Windows.Forms.AutoCompleteMode _autoCompleteMode;
    /// <summary>
    /// Contains or StartsWith passes true as the last FilterItems argument, and any other mode
    /// passes false.
    /// </summary>
    private AutoSuggestMode _autoSuggestMode;
    private MultiSelectList _helper;
    private MultiSelectList _suggestList;
    private C1.Win.Input.DisplayMode _displayMode;
    /// <summary>
    /// Set while CollectionChanged or ItemValueChanged is being raised from this object. The
    /// editor-facing mutators are skipped meanwhile, so a handler cannot feed a change back into
    /// _helper in the middle of a notification.
    /// </summary>
    private bool _isChanging;
    /// <summary>
    /// Set while this object itself changes _helper's selection, so OnCollectionChanged and
    /// _list_ItemValueChanged drop the events that change produces.
    /// </summary>
    private bool _silent;
    private bool _tagWrap;
    private object _tagsDataSource;
    private bool _readonly;

    private string _headerFormat = "{count} items selected";
    private int _maxHeaderItems = -1;
    private string _placeholder = "";
    private string _separator = ",";
    private bool _showDropDownButton = true;
    private bool _showRemoveButton = true;
    private string _tagsMemberPath = string.Empty;

    /// <summary>
    /// Dispose detaches the same four handlers attached here.
    /// </summary>
    public CheckListBridge(MultiSelectList helper, MultiSelectList suggestions)
    {
        _helper = helper;
        _helper.SelectedItems.CollectionChanged += OnCollectionChanged;
        _helper.Items.CollectionChanged += _list_CollectionChanged;
        _helper.ItemValueChanged += _list_ItemValueChanged;

        _suggestList = suggestions;
        _suggestList.SelectedItems.CollectionChanged += SuggestList_SelectedItems_CollectionChanged;
    }

    /// <summary>
    /// Changing this raises no PropertyChanged. The value only matters when HandleAutoComplete
    /// runs.
    /// </summary>
    public System.Windows.Forms.AutoCompleteMode AutoCompleteMode
    {
        get { return _autoCompleteMode; }
        set
        {
            if (_autoCompleteMode != value)
            {
                _autoCompleteMode = value;
            }
        }
    }

    public AutoSuggestMode AutoSuggestMode
    {
        get { return _autoSuggestMode; }
        set
        {
            if (_autoSuggestMode != value)
            {
                _autoSuggestMode = value;
            }
        }
    }

    public C1.Win.Input.DisplayMode DisplayMode
    {
        get
        {
            return _displayMode;
        }
        set
        {
            if (_displayMode != value)
            {
                _displayMode = value;

                OnPropertyChanged("DisplayMode");
            }
        }
    }

    public string HeaderFormat
    {
        get
        {
            return _headerFormat;
        }
        set
        {
            if (_headerFormat != value)
            {
                _headerFormat = value;

                OnPropertyChanged("HeaderFormat");
            }
        }
    }

    public int MaxHeaderItems
    {
        get
        {
            return _maxHeaderItems;
        }
        set
        {
            if (_maxHeaderItems != value)
            {
                _maxHeaderItems = value;

                OnPropertyChanged("MaxHeaderItems");
            }
        }
    }

    public string Placeholder
    {
        get { return _placeholder; }
        set
        {
            if (_placeholder != value)
            {
                _placeholder = value;

                OnPropertyChanged("Placeholder");
            }
        }
    }

    /// <summary>
    /// ToArray makes a new array, so later selection changes do not alter the returned snapshot.
    /// </summary>
    public C1CheckListItem[] SelectedItemsArray => _helper.SelectedItems.ToArray();

    public string Separator
    {
        get
        {
            return _separator;
        }
        set
        {
            // Null and empty are rejected before the equality check, so Separator always holds at
            // least one character.
            if (string.IsNullOrEmpty(value))
            {
                throw new System.ArgumentException(C1.Win.Input.MultiSelect.Localization.Strings.SeparatorMustBeNotEmptyString);
            }
            if (_separator != value)
            {
                _separator = value;

                OnPropertyChanged("Separator");
            }
        }
    }

    public bool ShowDropDownButton
    {
        get
        {
            return _showDropDownButton;
        }
        set
        {
            if (value != _showDropDownButton)
            {
                _showDropDownButton = value;

                OnPropertyChanged("ShowDropDownButton");
            }
        }
    }

    public bool ShowRemoveButton
    {
        get { return _showRemoveButton; }
        set
        {
            if (value != _showRemoveButton)
            {
                _showRemoveButton = value;

                OnPropertyChanged("ShowRemoveButton");
            }
        }
    }

    public bool TagWrap
    {
        get { return _tagWrap; }
        set
        {
            if (value != _tagWrap)
            {
                _tagWrap = value;

                OnPropertyChanged("TagWrap");
            }
        }
    }

    public bool ReadOnly
    {
        get { return _readonly; }
        set
        {
            if (value != _readonly)
            {
                _readonly = value;

                OnPropertyChanged("ReadOnly");
            }
        }
    }

    public string TagsMemberPath
    {
        get
        {
            return _tagsMemberPath;
        }
        set
        {
            if (this._tagsMemberPath != value)
            {
                this._tagsMemberPath = value;

                OnPropertyChanged("TagsMemberPath");
            }
        }
    }

    public object TagsDataSource
    {
        get
        {
            return _tagsDataSource;
        }
        set
        {
            if (_tagsDataSource != value)
            {
                _tagsDataSource = value;
                OnPropertyChanged("TagsDataSource");
            }
        }
    }

    /// <summary>
    /// Read straight from the visible list and has no setter, so the mode is configured on _helper
    /// itself.
    /// </summary>
    public C1.Win.TreeView.SelectionMode SelectionMode
    {
        get
        {
            return _helper.SelectionMode;
        }
    }

    /// <summary>
    /// _silent around the call suppresses the CollectionChanged that _helper raises for this
    /// selection, because the caller already knows about it.
    /// </summary>
    public void SelectItem(string value)
    {
        if (!_isChanging)
        {
            _silent = true;
            _helper.SelectItem(value);
            _silent = false;
        }
    }

    public event TagActionHandler AutoComplete;

    internal event EventHandler<C1CheckListEventArgs> ItemValueChanged;

    /// <summary>
    /// The index is within SelectedItems, not within all of _helper's items.
    /// </summary>
    public int IndexOfItem(C1CheckListItem item)
    {
        return _helper.SelectedItems.IndexOf(item);
    }

    public void DeselectItem(string value)
    {
        if (!_isChanging)
        {
            _silent = true;
            _helper.DeselectItem(value);
            _silent = false;
        }
    }

    public void Dispose()
    {
        if (_helper != null)
        {
            _helper.SelectedItems.CollectionChanged -= OnCollectionChanged;
            _helper.Items.CollectionChanged -= _list_CollectionChanged;
            _helper.ItemValueChanged -= _list_ItemValueChanged;
            _suggestList.SelectedItems.CollectionChanged -= SuggestList_SelectedItems_CollectionChanged;
        }
    }

    /// <summary>
    /// The args are processed at most once: Handled is set at the end, so a second call with the
    /// same args does nothing. If Cancel is already set, the append and suggest steps are skipped,
    /// but AutoComplete is still raised.
    /// </summary>
    public void HandleAutoComplete(TagCancelArgs e)
    {
        if (!e.Handled)
        {
            if (!e.Cancel)
            {
                if (AutoCompleteMode == System.Windows.Forms.AutoCompleteMode.Append || AutoCompleteMode == System.Windows.Forms.AutoCompleteMode.SuggestAppend)
                {
                    // Completes to the display text of a matching item that is not yet selected.
                    // When nothing matches, Text keeps its current value.
                    var item = _helper.FindUnselectedItem(e.SearchText, true);
                    if (item != null)
                    {
                        e.Text = item.DisplayText;
                    }
                }

                if (AutoCompleteMode == System.Windows.Forms.AutoCompleteMode.Suggest || AutoCompleteMode == System.Windows.Forms.AutoCompleteMode.SuggestAppend)
                {

                    // The suggestion list is filtered against _helper's items. A false result sets
                    // Cancel, so AutoComplete handlers see the request as cancelled.
                    if (!_suggestList.FilterItems(e.SearchText, _helper.Items, AutoSuggestMode == AutoSuggestMode.Contains || AutoSuggestMode == AutoSuggestMode.StartsWith))
                    {
                        e.Cancel = true;
                    }
                }
            }

            // Raised whether or not the request was cancelled, so handlers must check Cancel
            // themselves.
            OnItemsChanging(e);

            e.Handled = true;
        }
    }

    public void ReplaceItem(string value, string newValue)
    {
        if (!_isChanging)
        {
            _silent = true;
            _helper.ReplaceSelection(value, newValue);
            _silent = false;
        }
    }

    /// <summary>
    /// All values are selected inside one _silent window, so none of the resulting selection
    /// changes are forwarded.
    /// </summary>
    public void SetSelectedItems(string[] value)
    {
        if (!_isChanging)
        {
            _silent = true;
            _helper.SelectItems(value);
            _silent = false;
        }
    }

    /// <summary>
    /// Copies item changes of the visible list into the backing list by value at the same indexes.
    /// SuggestList_SelectedItems_CollectionChanged relies on those indexes matching. Moves are not copied.
    /// </summary>
    private void _list_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    // Inserts the item's Value at the same index, keeping both lists aligned.
                    // Example: two items added at index 3 put their values at 3 and 4 in the
                    // suggestion list.
                    _suggestList.Items.Insert(e.NewStartingIndex + i, (e.NewItems[i] as C1CheckListItem).Value);
                }
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Remove:
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    var item = e.OldItems[i] as C1CheckListItem;
                    // Removes by value rather than by index, and only if the value is present. A
                    // value that is absent from the suggestion list is skipped.
                    if (item != null && _suggestList.Items.Contains(item.Value))
                    {
                        _suggestList.Items.Remove(item.Value);
                    }
                }
                break;
            case NotifyCollectionChangedAction.Replace:
                // Only the first new item is copied. The existing suggestion entry keeps its
                // object and only has its Value overwritten.
                _suggestList.Items[e.OldStartingIndex].Value = (e.NewItems[0] as C1CheckListItem).Value;
                break;
            case NotifyCollectionChangedAction.Reset:
                // A Reset carries no item details, so the suggestion list is rebuilt in order from
                // _helper's current items.
                _suggestList.Items.Clear();
                foreach (var item in _helper.Items)
                {
                    _suggestList.Items.Add(item.Value);
                }
                break;
        }
    }

    /// <summary>
    /// private protected means only derived types in the same assembly can override this.
    /// </summary>
    private protected virtual void OnItemsChanging(TagCancelArgs e)
    {
        AutoComplete?.Invoke(this, e);
    }

    protected virtual void OnNotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }

    protected virtual void OnValueChanged(C1CheckListEventArgs e)
    {
        ItemValueChanged?.Invoke(this, e);
    }

    /// <summary>
    /// A check made in the suggestion list is moved to the item at the same index in _helper, then
    /// cleared on the suggestion entry. Example: checking the third suggestion selects _helper's
    /// third item. The uncheck raises a change that is not an Add, and this handler ignores it.
    /// </summary>
    private void SuggestList_SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            for (int i = 0; i < e.NewItems.Count; i++)
            {
                var item = e.NewItems[i] as C1CheckListItem;
                if (item != null)
                {
                    _helper.Items[_suggestList.Items.IndexOf(item)].Selected = true;

                    item.Selected = false;
                }
            }
        }
    }

    /// <summary>
    /// Forwards only selection changes that this object did not cause itself. While the forward
    /// runs, _isChanging blocks re-entrant calls from handlers into SelectItem and the other
    /// mutators.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (!_silent)
        {
            _isChanging = true;
            OnNotifyCollectionChanged(e);
            _isChanging = false;
        }
    }

    /// <summary>
    /// Same guard as OnCollectionChanged, applied to value edits of _helper's items.
    /// </summary>
    private void _list_ItemValueChanged(object sender, C1CheckListEventArgs e)
    {
        if (!_silent)
        {
            _isChanging = true;
            OnValueChanged(e);
            _isChanging = false;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public event NotifyCollectionChangedEventHandler CollectionChanged;
}
