/*
 * Exposes an EditorModel's expression items to an editor view as sorted per-category lists, and
 * passes edits of the expression text through to the model. The constructor takes a snapshot of
 * the model's items and subscribes to three model events, and Dispose removes those subscriptions.
 * When the data source changes or an alias or function is added, RefreshItems replaces the
 * snapshot and raises ItemsUpdated. It then raises PropertyChanged for the categories whose items
 * differ from before. The cursor position is kept only here and is advanced by InsertText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.ExpressionEditor.Engine;
using System.ComponentModel;

class ExpressionItemsModel : IDisposable
{
    private int _selectionStart = 0;
    private bool _underlineErrors = true;
    private bool _syntaxHighlighting = true;
    
    private EditorModel _model;
    private List<ExpressionItem> _expressionItems;

    public ExpressionItemsModel(EditorModel model)
    {
        _model = model;
        // The category properties all read this snapshot, so they show the state at construction
        // until RefreshItems replaces it.
        _expressionItems = model.GetExpressionItems();

        _model.PropertyChangedEvent += _format_propertyChanged;
        _model.AliasAddedEvent += _model_ItemsUpdated;
        _model.FunctionAddedEvent += _model_ItemsUpdated;
    }

    public void Dispose()
    {
        // Without these removals the model's delegates keep this object reachable, and model
        // events keep triggering RefreshItems.
        _model.PropertyChangedEvent -= _format_propertyChanged;
        _model.AliasAddedEvent -= _model_ItemsUpdated;
        _model.FunctionAddedEvent -= _model_ItemsUpdated;
    }

    /// <summary>
    /// Event to notify property changes
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Method for notify a property changed
    /// </summary>
    /// <param name="propertyName">Property name</param>
    protected void OnPropertyChanged(string propertyName)
    {
        // Copying the delegate to a local first means a handler removed between the null check and
        // the call cannot cause a NullReferenceException.
        var propertyChanged = PropertyChanged;
        if (propertyChanged != null)
        {
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public event EventHandler ItemsUpdated;

    protected void OnItemsUpdated()
    {
        var itemsUpdated = ItemsUpdated;
        if (itemsUpdated != null)
        {
            itemsUpdated(this, EventArgs.Empty);
        }
    }

    internal EditorModel Engine
    {
        get
        {
            return _model;
        }
    }
    
    public bool UnderlineErrors 
    { 
        get
        {
            return _underlineErrors;
        }
        set
        {
           // PropertyChanged fires only when the value actually changes, so assigning the current
           // value raises nothing.
           if( _underlineErrors != value)
           {
               _underlineErrors = value;
               OnPropertyChanged("UnderlineErrors");
           }
        }
    }
    
    public bool SyntaxHighlighting 
    { 
        get
        {
            return _syntaxHighlighting;
        }
        set
        {
           // Same change-only notification as UnderlineErrors.
           if( _syntaxHighlighting != value)
           {
               _syntaxHighlighting = value;
               OnPropertyChanged("SyntaxHighlighting");
           }
        }
    }

    public void InsertText(string str)
    {   
        // Inserts at the cursor and moves the cursor past the new text. For example, with
        // Expression "a+b", cursor 2 and str "x", the cursor becomes 3 and Expression becomes
        // "a+xb". The cursor must lie within 0..Expression.Length, or String.Insert throws after
        // CursorPosition has already been advanced.
        int oldStart = CursorPosition;
        CursorPosition += str.Length; 

        if( _model.Expression != null){
            _model.Expression = _model.Expression.Insert(oldStart, str); 
        }
        else{
            // With no expression the whole text becomes str, but the cursor still moves from its
            // old value.
            _model.Expression = str;
        }
    }

    public int CursorPosition
    {
        get
        {
            return _selectionStart;
        }
        set
        {
            // Any value is stored without a range check or change notification.
            _selectionStart = value;
        }
    }

    public List<ExpressionItem> ConvertFunctions
    {
        get
        {
            // Builds a new list on every read, keeping exact ItemType matches and sorting with
            // ExpressionItem's default comparer. The other category getters follow the same
            // pattern.
            return _expressionItems.Where(x => x.ItemType == ItemType.ConvertFuncs).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> MathFunctions
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.MathFuncs).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> TextFunctions
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.TextFuncs).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> LogicalFunctions
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.LogicalFuncs).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> DateTimeFunctions
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.DateTimeFuncs).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> AggregateFunctions
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.AggregateFuncs).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> Fields
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.Field).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> Operators
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.Operator).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> Constants
    {
        get
        {
            return _expressionItems.Where(x => x.ItemType == ItemType.Constant).OrderBy(x => x).ToList();
        }
    }
    public List<ExpressionItem> AllFunctions
    {
        get
        {
            // The bitwise test treats ItemType as flags, so an item with any function bit set is
            // included. The single-category getters instead require exact equality.
            return _expressionItems.Where(x => (x.ItemType & (ItemType.ConvertFuncs | ItemType.MathFuncs | ItemType.TextFuncs
                | ItemType.LogicalFuncs | ItemType.DateTimeFuncs | ItemType.AggregateFuncs)) != 0).OrderBy(x => x).ToList();
        }
    }

    public string Expression
    {
        get
        {
            return _model.Expression;
        }
        set
        {
            _model.Expression = value;
        }
    }

    public List<ExpressionItem> DistinctFields
    {
        get
        {
            // Fields sharing a Description collapse to the last one in list order. For example,
            // two "Name" fields at positions 1 and 4 leave only the one at 4. GroupBy never yields
            // empty groups, so LastOrDefault never returns null here.
            return _expressionItems.Where(x => x.ItemType == ItemType.Field).
                    GroupBy(x => x.Description).Select(
                    x => x.LastOrDefault()).OrderBy(x => x).ToList();
        }
    }

    public List<ExpressionItem> AvailableItems
    {
        get
        {
            // Union drops duplicates by ExpressionItem equality. The result is the non-field items
            // in snapshot order, followed by the sorted distinct fields, so the list as a whole is
            // not sorted.
            return _expressionItems.Where(x => x.ItemType != ItemType.Field).
                    Union(DistinctFields).ToList();
        }
    }

    void _model_ItemsUpdated(object sender, EventArgs e)
    {
        RefreshItems();
    }

    void _format_propertyChanged(object sender, PropertyChangedEventArgs e)
    {

        var p = e.PropertyName;
        // Only a DataSource change refreshes the items; every other model property change is
        // ignored.
        if (p == "DataSource")
        {
            RefreshItems();
        }
        
    }

    internal void RefreshItems()
    {
        // The previous snapshot is kept so each category can be compared after the replacement.
        var oldList = _expressionItems;
        _expressionItems = _model.GetExpressionItems();
        // ItemsUpdated fires on every refresh, before any per-category notification and even when
        // nothing changed.
        OnItemsUpdated();

        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.Field), 
            _expressionItems.Where(x => x.ItemType == ItemType.Field)))
        {
            OnPropertyChanged("Fields");
        }
        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.ConvertFuncs),
           _expressionItems.Where(x => x.ItemType == ItemType.ConvertFuncs)))
        {
            OnPropertyChanged("ConvertFunctions");
        }
        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.MathFuncs),
           _expressionItems.Where(x => x.ItemType == ItemType.MathFuncs)))
        {
            OnPropertyChanged("MathFunctions");
        }
        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.TextFuncs),
           _expressionItems.Where(x => x.ItemType == ItemType.TextFuncs)))
        {
            OnPropertyChanged("TextFunctions");
        }
        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.LogicalFuncs),
           _expressionItems.Where(x => x.ItemType == ItemType.LogicalFuncs)))
        {
            OnPropertyChanged("LogicalFunctions");
        }
        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.DateTimeFuncs),
           _expressionItems.Where(x => x.ItemType == ItemType.DateTimeFuncs)))
        {
            OnPropertyChanged("DateTimeFunctions");
        }
        if (!CompareExpressionLists(oldList.Where(x => x.ItemType == ItemType.AggregateFuncs),
            _expressionItems.Where(x => x.ItemType == ItemType.AggregateFuncs)))
        {
            OnPropertyChanged("AgregateFunctions");
        }
    }

    private bool CompareExpressionLists(IEnumerable<ExpressionItem> l1, 
        IEnumerable<ExpressionItem> l2) {
        // Lists count as equal when their counts match and every item of l1 is found in l2 by
        // Equals. Items are not matched one-to-one, so [A, A, B] and [A, B, B] compare equal. The
        // lazy queries are re-enumerated by Count and on each Contains call, so cost grows with
        // the product of both sizes.
        if (l1.Count() == l2.Count())
        {
            foreach (ExpressionItem item in l1)
            {
                if (!l2.Contains(item))
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }
}
