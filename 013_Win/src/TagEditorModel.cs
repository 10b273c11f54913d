/*
 * Holds the tag editor's settings and its tag collection, raising PropertyChanged with the
 * setter's own name whenever a setting changes value. RefreshTags rebuilds the tags from
 * DataSource when it is an IList, converting each item to text through GetDisplayText.
 * IsRefreshing is true only while the old tags are being cleared, which lets listeners tell that
 * clear apart from a user removal.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using C1.Win.Input;
using C1.Win.Input.MultiSelect.Localization;
using System.Reflection;
using System.Data;

internal class TagEditorModel : INotifyPropertyChanged
{
    private object _dataSource;
    private string _displayMemberPath;
    private DisplayMode _displayMode;
    private string _headerFormat = "{count} items selected";
    private int _maxHeaderItems = -1;
    private string _placeholder = string.Empty;
    private string _separator = ",";
    private bool _showRemoveButton = true;
    /// <summary>
    /// Readonly and created once, so subscribers to Tags, such as DataBindingSync, stay attached
    /// for the model's whole life.
    /// </summary>
    private readonly TagCollection _tags;
    private bool _tagWrap;
    private bool _readonly;
    private bool _unbinding;

    public TagEditorModel()
    {
        _tags = new TagCollection();
    }

    public object DataSource
    {
        get
        {
            return _dataSource;
        }
        set
        {
            // This is a reference comparison, so setting the same list again raises nothing even
            // if its contents changed.
            if (_dataSource != value)
            {
                _dataSource = value;

                OnPropertyChanged();
            }
        }
    }

    public string DisplayMemberPath
    {
        get
        {
            return _displayMemberPath;
        }
        set
        {
            if (_displayMemberPath != value)
            {
                _displayMemberPath = value;

                OnPropertyChanged();
            }
        }
    }

    public DisplayMode DisplayMode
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

                OnPropertyChanged();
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

                OnPropertyChanged();
            }
        }
    }

    public bool IsRefreshing
    {
        get { return _unbinding; }
        private set { _unbinding = value; }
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

                OnPropertyChanged();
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

                OnPropertyChanged();
            }
        }
    }

    public string Separator
    {
        get
        {
            return _separator;
        }
        set
        {
            // Null and empty are rejected before the comparison, so Separator always holds at
            // least one character.
            if (string.IsNullOrEmpty(value))
            {
                throw new System.ArgumentException(Strings.SeparatorMustBeNotEmptyString);
            }
            if (_separator != value)
            {
                _separator = value;

                OnPropertyChanged();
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

                OnPropertyChanged();
            }
        }
    }

    public TagCollection Tags => _tags;

    public bool TagWrap
    {
        get { return _tagWrap; }
        set
        {
            if (value != _tagWrap)
            {
                _tagWrap = value;

                OnPropertyChanged();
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
                OnPropertyChanged();
            }
        }
    }

    public void RefreshTags()
    {
        var tags = this.Tags;

        // IsRefreshing is raised only around Clear, so the AddRange below is reported with
        // IsRefreshing false.
        IsRefreshing = true;
        tags.Clear();
        IsRefreshing = false;

        // A source that is not an IList, for example an IListSource such as a DataTable, leaves
        // the tags empty.
        if (this.DataSource is IList list)
        {
            var valueList = new List<string>();
            foreach (var item in list)
            {
                valueList.Add(GetDisplayText(item));
            }
            tags.AddRange(valueList);
        }
    }

    /// <summary>
    /// Tries a public property named DisplayMemberPath first, then a DataRowView column of that
    /// name, and otherwise falls back to the item's ToString. A null member value yields null, not
    /// an empty string. The value itself must not be null, since GetType and ToString are called on
    /// it.
    /// </summary>
    public string GetDisplayText(object value)
    {
        string path = DisplayMemberPath;
        if (!string.IsNullOrEmpty(path))
        {
            var itemType = value.GetType();
            var memberInfo = itemType.GetProperty(path);
            if (memberInfo != null)
            {
                return memberInfo.GetValue(value, null)?.ToString();
            }
            if (value is DataRowView rowView)
            {
                if (rowView.Row.Table.Columns.Contains(path))
                {
                    return rowView[path]?.ToString();
                }
            }
        }
        return value.ToString();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter raises its own name
    /// without a string literal.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
