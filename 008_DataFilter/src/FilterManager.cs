using C1.DataCollection;
using C1.DataCollection.BindingList;
using C1.DataFilter;
using C1.Win.DataFilter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

#nullable disable

/// <summary>
/// Wraps any supported data source in a data collection, keeps the FilterGroup tree in step with
/// it, and raises events when the item type or the filter changes.
/// </summary>
internal class FilterManager : IDisposable
{
    private object _dataSource;
    private IDataCollection<object> _dataCollection;
    private string _listingMember;
    private Type _itemType;
    private bool _changeProperties;

    /// <summary>
    /// Initializes a new instance of the <see cref="FilterManager"/> class.
    /// </summary>
    public FilterManager()
    {
        // DataMember starts as an empty string, not null, so comparisons and IsNullOrEmpty checks
        // work before it is first set.
        _listingMember = String.Empty;
        RootFilter = new FilterGroup();
    }

    /// <summary>
    /// Releases all resources used by the current instance.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases all resources used by the current instance.
    /// </summary>
    /// <param name="disposing">
    /// True, if managed resources should be disposed; otherwise, false.
    /// </param>
    protected void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.UnsubscriveEvents();
        }
    }

    #region Properties

    /// <summary>
    /// When true, GetListingProperties also walks the public properties of each property's type,
    /// but only for plain collections.
    /// </summary>
    public bool ShowNestedProperties
    {
        get
        {
            return _changeProperties;
        }
        set
        {
            _changeProperties = value;
        }
    }

    public FilterGroup RootFilter
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the items of the data collection.
    /// </summary>
    public IReadOnlyList<object> DataItems
    {
        get
        {
            return _dataCollection;
        }
    }

    public object DataSource
    {
        get
        {
            return _dataSource;
        }
        set
        {
            // Setting the same reference again does nothing, so event handlers are not attached
            // twice.
            if (value != _dataSource)
            {
                // Handlers are removed from the old BindingSource before the field is replaced,
                // because UnsubscriveEvents reads the current DataSource.
                this.UnsubscriveEvents();
                _dataSource = value;

                // The collection is rebuilt before the new BindingSource is subscribed, so its own
                // change events fire only for later changes.
                this.OnDataChanged();
                var bindingSource = _dataSource as BindingSource;
                if (bindingSource != null)
                {
                    bindingSource.DataMemberChanged += this.BindingSource_DataMemberChanged;
                    bindingSource.DataSourceChanged += this.BindingSource_DataSourceChanged;
                }
            }
        }
    }

    public string DataMember
    {
        get
        {
            return _listingMember;
        }
        set
        {
            if (value != _listingMember)
            {
                _listingMember = value;
                this.OnDataChanged();
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the data collection is not a binding list collection.
    /// </summary>
    /// <value> 
    /// A value indicating whether the data collection is not a binding list collection.
    /// </value>
    public bool IsPlainCollection
    {
        get
        {
            return !(_dataCollection is C1BindingListDataCollection);
        }
    }

    #endregion

    #region Methods

    public async Task ApplyFilterAsync()
    {
        if (DataSource != null && _dataCollection != null)
        {
            // A null expression means the tree has no conditions; the collection is then cleared
            // only if it still holds a filter.
            var filter = RootFilter.GetFilterExpression();
            // Listeners may set Cancel to keep the current filter; nothing is removed or applied
            // in that case.
            var args = new CancelEventArgs();
            // Remove filtering conditions.
            if (filter == null && _dataCollection.GetFilterExpression() != null)
            {
                this.OnBeforeFilterChange(args);
                if (args.Cancel)
                {
                    return;
                }
                await _dataCollection.RemoveFilterAsync();
            }
            // Apply filtering conditions.
            else if (filter != null && _dataCollection.CanFilter(filter))
            {
                this.OnBeforeFilterChange(args);
                if (args.Cancel)
                {
                    return;
                }
                await _dataCollection.FilterAsync(filter);
            }
        }
    }

    public void ClearFilters()
    {
        // Only the tree is emptied; the data stays filtered until ApplyFilterAsync runs.
        RootFilter.Filters.Clear();
    }

    public void SetFilter(Expression expression)
    {
        if (expression is CombinationExpression combination)
        {
            // A top-level combination replaces the root group, so its operator becomes the root's.
            // Other expressions are appended to the existing root without clearing it.
            RootFilter = new FilterGroup(combination);
            foreach (var expr in combination.Expressions)
            {
                AddModel(expr, RootFilter.Filters);
            }
        }
        else
        {
            AddModel(expression, RootFilter.Filters);
        }
    }

    private void OnDataChanged()
    {
        if (_dataCollection != null)
        {
            // The handler is detached from the old collection first, so a replaced collection
            // cannot raise FilterUpdated.
            _dataCollection.DetachFilterChanged(this.OnFilterChanged);
        }

        var dataSource = this.GetDataSource();
        // The order matters: a source that is already a data collection is used as it is, and a
        // general IEnumerable is wrapped only when nothing more specific matches.
        if (dataSource is IDataCollection<object> dataCollection)
        {
            _dataCollection = dataCollection;
        }
        else if (dataSource is IBindingListView listView)
        {
            _dataCollection = listView.AsDataCollection();
        }
        else if (dataSource is DataTable table)
        {
            _dataCollection = table.AsDataCollection();
        }
        else if (dataSource is IEnumerable collection)
        {
            _dataCollection = new C1FilterDataCollection<object>(collection);
        }
        else
        {
            _dataCollection = null;
        }

        // The old type is kept so that ItemTypeChange fires only when the type really differs,
        // such as on the first bind or when switching to another element type.
        var itemType = _itemType;
        if (_dataCollection != null)
        {
            _itemType = _dataCollection.GetItemType();
        }
        else
        {
            _itemType = null;
        }

        if (_itemType != itemType)
        {
            this.OnItemTypeChanged();
        }

        if (_dataCollection != null)
        {
            _dataCollection.AttachFilterChanged(this.OnFilterChanged);
        }
    }

    /// <summary>
    /// Gets a data source.
    /// </summary>
    private object GetDataSource()
    {
        object dataSource = this.DataSource;
        var bindingSource = dataSource as BindingSource;
        if (bindingSource != null)
        {
            // A BindingSource is returned whole, ignoring DataMember, because the BindingSource
            // applies its own data member.
            return bindingSource;
        }

        var dataSet = dataSource as DataSet;
        // If the DataSet has no table with that name, the indexer returns null and the collection
        // becomes null.
        if (dataSet != null && !String.IsNullOrEmpty(this.DataMember))
        {
            return dataSet.Tables[this.DataMember];
        }
        else if (!string.IsNullOrEmpty(this.DataMember) && dataSource != null)
        {
            // Support complex table with the dynamic datasource from any class
            PropertyInfo pi = dataSource.GetType().GetProperty(DataMember);
            if (pi != null)
            {
                dataSource = pi.GetValue(dataSource, null);
            }
        }

        return dataSource;
    }

    public IEnumerable<PropertyItem> GetListingProperties()
    {
        var items = new List<PropertyItem>();
        if (_itemType != null)
        {
            foreach (var propertyInfo in _itemType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var e = new ListingPropertyEventArgs(propertyInfo);
                this.OnPropertyListing(e);
                if (!e.Cancel)
                {
                    var propertyItem = new PropertyItem(propertyInfo, e.Name);
                    items.Add(propertyItem);
                    // Nested properties are listed only for plain collections, because a
                    // binding-list collection is not walked for nested properties.
                    if (_changeProperties && this.IsPlainCollection)
                    {
                        GetProperties(propertyItem);
                    }
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Recursion adds each accepted child to NestedProperties. A property with the same type
    /// and name as its parent is skipped, and a property whose type already appears on the path
    /// is listed but not expanded further.
    /// </summary>
    void GetProperties(PropertyItem item)
    {
        // The list holds the path from the root property down to this item, so listeners can see
        // where a nested property sits.
        var list = new List<PropertyInfo> { item.Property };
        for (var current = item.Parent; current != null; current = current.Parent)
        {
            list.Insert(0, current.Property);
        }

        var type = item.Property.PropertyType;
        foreach (var propertyInfo in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            if (!(propertyInfo.PropertyType == type && propertyInfo.Name == item.Property.Name))
            {
                var e = new ListingPropertyEventArgs(propertyInfo, list);
                this.OnPropertyListing(e);
                if (!e.Cancel)
                {
                    // The path name is the dotted chain of property names, for example
                    // "Address.City".
                    var propertyItem = new PropertyItem(propertyInfo, e.Name, item.PropertyName + "." + propertyInfo.Name, item);
                    if (item.NestedProperties == null)
                    {
                        item.NestedProperties = new List<PropertyItem>();
                    }
                    item.NestedProperties.Add(propertyItem);
                    if (!list.Exists(p => p.PropertyType == propertyInfo.PropertyType))
                    {
                        GetProperties(propertyItem);
                    }
                }
            }
        }
    }

    private void UnsubscriveEvents()
    {
        var bindingSource = this.DataSource as BindingSource;
        if (bindingSource != null)
        {
            bindingSource.DataMemberChanged -= this.BindingSource_DataMemberChanged;
            bindingSource.DataSourceChanged -= this.BindingSource_DataSourceChanged;
        }
    }

    /// <summary>
    /// Operations become conditions and combinations become nested groups, recursively. Any other
    /// kind of expression is dropped.
    /// </summary>
    private void AddModel(Expression expression, Collection<FilterNode> filterOperations)
    {
        var operation = expression as OperationExpression;
        if (operation != null)
        {
            filterOperations.Add(new FilterCondition(operation));
            return;
        }

        var conditional = expression as CombinationExpression;
        if (conditional == null)
        {
            return;
        }
        var filter = new FilterGroup(conditional);
        filterOperations.Add(filter);
        foreach (var expr in conditional.Expressions)
        {
            AddModel(expr, filter.Filters);
        }
    }
    #endregion

    #region Events

    /// <summary>
    /// Occurs when the item type of the data collection has changed.
    /// </summary>
    public event EventHandler<EventArgs> ItemTypeChange;

    /// <summary>
    /// Fires the <see cref="ItemTypeChange"/> event.
    /// </summary>
    protected void OnItemTypeChanged(EventArgs e)
    {
        this.ItemTypeChange?.Invoke(this, e);
    }

    private void OnItemTypeChanged()
    {
        this.OnItemTypeChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Raised for each property of the filtering list.
    /// </summary>
    public event EventHandler<ListingPropertyEventArgs> PropertyListing;

    /// <summary>
    /// Fires the <see cref="PropertyListing"/> event.
    /// </summary>
    /// <param name="e">
    /// A <see cref="ListingPropertyEventArgs"/> that contains the 
    /// <see cref="ListingPropertyEventArgs.Name"/> property.
    /// </param>
    protected void OnPropertyListing(ListingPropertyEventArgs e)
    {
        this.PropertyListing?.Invoke(this, e);
    }

    /// <summary>
    /// Occurs before filtering conditions are changed by <see cref="ApplyFilterAsync()"/> method.
    /// </summary>
    public event EventHandler<CancelEventArgs> BeforeFilterChange;

    /// <summary>
    /// Fires the <see cref="BeforeFilterChange"/> event.
    /// </summary>
    /// <param name="e">
    /// A <see cref="CancelEventArgs"/> that contains the 
    /// <see cref="CancelEventArgs.Cancel"/> property.
    /// </param>
    protected void OnBeforeFilterChange(CancelEventArgs e)
    {
        this.BeforeFilterChange?.Invoke(this, e);
    }

    /// <summary>
    /// Occurs after filtering conditions have changed, including changes from the <see cref="ApplyFilterAsync()"/> method.
    /// </summary>
    public event EventHandler FilterUpdated;

    /// <summary>
    /// Fires the <see cref="FilterUpdated"/> event.
    /// </summary>
    /// <param name="e">
    /// An <see cref="EventArgs"/> that contains the event data.
    /// </param>
    protected void OnFilterUpdated(EventArgs e)
    {
        this.FilterUpdated?.Invoke(this, e);
    }

    private void OnFilterChanged(object sender, EventArgs e)
    {
        this.OnFilterUpdated(e);
    }

    /// <summary>
    /// Handles a change of the binding source's data source.
    /// </summary>
    private void BindingSource_DataSourceChanged(object sender, EventArgs e)
    {
        this.OnDataChanged();
    }

    /// <summary>
    /// Handles a change of the binding source's data member.
    /// </summary>
    private void BindingSource_DataMemberChanged(object sender, EventArgs e)
    {
        this.OnDataChanged();
    }

    #endregion
}
