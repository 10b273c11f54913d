using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using C1.Win.ExpressionEditor;
using C1.Win.ExpressionEditor.Model;
using C1.Win.ExpressionEditor.Localization;

/// <summary>
/// Connects a DataSource and BindingMember pair to the editor model's DataSource. It resolves the
/// list through the editor's BindingContext and drops the binding when a component source is
/// disposed.
/// </summary>
class DataSourceBinder: IDisposable
{
    #region ** fields

    private object _dataSource = null;
    /// <summary>
    /// The source whose Disposed event is subscribed. BindingMember and Refresh bind against this
    /// field, not against _dataSource.
    /// </summary>
    private object _trackedDataSource = null;
    private LanmeTia _editor = null;
    private BindingMemberInfo _bindMemberInfo;
    private IBindingList _bindingList;
    /// <summary>
    /// Reentrancy guard. It is set while an update runs and must be cleared on every exit path, or
    /// all later updates are ignored.
    /// </summary>
    private bool _updated = false;
    #endregion

    #region ** ctors

    /// <summary>
    /// Creates an instance of the <see cref="DataSourceBinder"/> class.
    /// </summary>
    public DataSourceBinder(LanmeTia editor)
    {
        this._editor = editor;
        _bindMemberInfo = new BindingMemberInfo(string.Empty);
    }

    #endregion

    #region ** public

    /// <summary>
    /// Gets or sets the data source for the LanmeTia.
    /// </summary>
    public object DataSource
    {
        get
        {
            return this._dataSource;
        }

        set
        {
            if (value != this._dataSource)
            {
                this._dataSource = value;
                // Clearing the source also clears the member, so an old member is never resolved
                // against the next source.
                if (value == null)
                    _bindMemberInfo = new BindingMemberInfo(string.Empty);
                SetDataBindingInternal(_dataSource, _bindMemberInfo, false);
            }
        }
    }


    /// <summary>
    /// Gets the data source binding list.
    /// </summary>
    public IBindingList BindingList
    {
        get
        {
            return this._bindingList;
        }
    }

    /// <summary>
    /// Gets or sets the data member.
    /// </summary>
    public string BindingMember
    {
        get
        {
            return this._bindMemberInfo.BindingMember;
        }
        set
        {
            // A member change is applied to the last source that bound successfully. If binding
            // fails, _bindMemberInfo keeps its previous value.
            if (value != this._bindMemberInfo.BindingMember)
                SetDataBindingInternal(_trackedDataSource, new BindingMemberInfo(value), false);
        }
    }

    /// <summary>
    /// Updates the data source binding.
    /// </summary>
    public void Refresh()
    {
        UpdateDataBindingInternal(_trackedDataSource, _bindMemberInfo, true);
        _updated = false;
    }

    #endregion

    #region ** implementation

    /// <summary>
    /// Updates the data binding.
    /// </summary>
    /// <param name="dataSource">The path to the list.</param>
    private void SetDataBindingInternal(object dataSource, BindingMemberInfo dataMember, bool forceRaiseEvent)
    {
        // The member and the tracked source are committed only after binding succeeds.
        if (this.UpdateDataBindingInternal(dataSource, dataMember, false))
        {
            this._bindMemberInfo = dataMember;
            TrackDataSource(dataSource);
            _updated = false;
        }
    }
    
    /// <summary>
    /// Updates the data binding .
    /// </summary>
    /// <param name="dataSource">The path to the list.</param>
    /// <param name="membelInfo">The Binding member information.</param>
    /// <param name="forceRaiseEvent">Whether the data source of the model
    /// must be reset in any case.</param>
    private bool UpdateDataBindingInternal(object dataSource, BindingMemberInfo membelInfo, bool forceRaiseEvent = false)
    {
        // While an update is in progress, nested calls return false and are ignored.
        if (_updated)
            return false;

        _updated = true;

        object dataList = null;
        if (dataSource != null && dataSource != DBNull.Value)
        {
            CurrencyManager cm = null;
            // Falls back to a fresh BindingContext when the editor has none.
            BindingContext bc = this._editor.BindingContext ?? new BindingContext();
            if (dataSource != null && bc != null && dataSource != DBNull.Value)
            {
                try
                {
                    cm = bc[dataSource, membelInfo.BindingMember] as CurrencyManager;
                    if (cm == null)
                    {
                        // A manager that is not a CurrencyManager is accepted only when the member
                        // is empty. In that case the source itself is passed to the model.
                        return CheckEmptyDataMember(dataSource, membelInfo);
                    }

                }
                catch
                {
                    // A lookup failure is also tolerated when the member is empty. Otherwise the
                    // guard is cleared and the error is raised as a DataBindingException.
                    if (CheckEmptyDataMember(dataSource, membelInfo))
                        return true;
                    throw new DataBindingException(Strings.Errors.DataMemberNotExist);
                }
                dataList = cm.List;
            }
        }

        // dataList stays null for a null or DBNull source, which clears the model.
        this.ResetDataSource(dataList, forceRaiseEvent);

        this._bindingList = dataList as IBindingList;
        return true;
    }

    private bool CheckEmptyDataMember(object dataSource, BindingMemberInfo membelInfo)
    {
        if (string.IsNullOrEmpty(membelInfo.BindingMember))
        {
            _bindingList = null;
            this.ResetDataSource(dataSource, false);
            return true;
        }
        // Clears the guard so a later attempt can run.
        _updated = false;
        return false;
    }

    /// <summary>
    /// Resets the data source of the editor model to a new value.
    /// </summary>
    /// <param name="dataList">A new value to set to the data source of the editor model.</param>
    /// <param name="forceRaiseEvent">Whether the data source must be reset
    /// even if it is unchanged.</param>
    private void ResetDataSource(object dataList, bool forceRaiseEvent = false)
    {
        try
        {
            // Setting null first forces a change when the same list is assigned again.
            if (forceRaiseEvent && this._editor.ModelInternal.DataSource == dataList)
                this._editor.ModelInternal.DataSource = null;
            this._editor.ModelInternal.DataSource = dataList;
        }
        catch (Exception)
        {
            // Clears the guard before throwing, so the binder is not left blocked.
            _updated = false;
            throw new DataBindingException(Strings.Errors.CantSetDataSource);
        }
    }

    /// <summary>
    /// Tracks the current <see cref="DataSource"/> value for disposal.
    /// </summary>
    /// <param name="value">The value to track.</param>
    private void TrackDataSource(object value)
    {
        if (value != this._trackedDataSource)
        {
            // Unsubscribes from the old source before subscribing to the new one, so at most one
            // source holds this handler.
            this.UntrackDataSource();
            this._trackedDataSource = value;
            this.TrackDataSourceDispose();
        }
    }

    /// <summary>
    /// Stops tracking the <see cref="DataSource"/> value for disposal.
    /// </summary>
    private void UntrackDataSource()
    {
        if (this._trackedDataSource is IComponent)
            ((IComponent)this._trackedDataSource).Disposed -= new EventHandler(this.DataSourceDisposed);
    }

    /// <summary>
    /// Starts tracking the <see cref="DataSource"/> value for disposal.
    /// </summary>
    private void TrackDataSourceDispose()
    {
        if (this._trackedDataSource is IComponent)
            ((IComponent)this._trackedDataSource).Disposed += new EventHandler(this.DataSourceDisposed);
    }

    /// <summary>
    /// Handles the <see cref="DataSource"/> being disposed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event data.</param>
    private void DataSourceDisposed(object sender, EventArgs e)
    {
        // A disposed source unbinds the editor and also clears the member.
        this.SetDataBindingInternal(null, new BindingMemberInfo(string.Empty), true);
    }

    #endregion

    #region ** IDisposable

    /// <summary>
    /// Releases all resources used by this <see cref="DataSourceBinder"/>.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases all resources used by this <see cref="DataSourceBinder"/>.
    /// </summary>
    /// <param name="disposing"><b>True</b> to release both managed and unmanaged resources; <b>false</b>
    /// to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this._trackedDataSource is IComponent)
                ((IComponent)this._trackedDataSource).Disposed -= new EventHandler(this.DataSourceDisposed);

            this._trackedDataSource = null;
            this._dataSource = null;
            this._bindingList = null;
        }
    }

    #endregion
}
