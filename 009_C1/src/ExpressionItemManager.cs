/*
 * Keeps a category tree and reports changes to it, or to an attached item model, as one Changed
 * event. ResetCategories builds a fixed tree in which Functions holds six function subcategories
 * beside Operators, Fields and Constants. CategoriesAreModified checks whether that tree still has
 * this layout. Item lists are read from an ExpressionItemsModel attached through SetItemSource.
 * Selected PropertyChanged names from that model, and every ListChanged from the categories, go
 * through RaiseChanged. Dispose unhooks both subscriptions.
 */
using System;
using System.Collections.Generic;
using C1.ExpressionEditor.Engine;
using C1.Win.ExpressionEditor.Model;


class ExpressionItemManager: IDisposable
{
    public ExpressionItemManager()
    {
        // ResetCategories runs before the ListChanged subscription, so building the initial tree
        // raises no Changed event.
        ResetCategories();
        Categories.ListChanged += new System.ComponentModel.ListChangedEventHandler(CategoriesItemChanged);
    }

    #region ** events

    /// <summary>
    /// Occurs when the categories or the items model get changed.
    /// </summary>
    public event EventHandler Changed;

    /// <summary>
    /// Raises the <see cref="Changed"/> event.
    /// </summary>
    protected void RaiseChanged()
    {
        if (Changed != null)
            Changed(this, EventArgs.Empty);
    }

    #endregion

    #region ** properties

    /// <summary>
    /// Gets the categories.
    /// </summary>
    public ExpressionItemCategoriesCollection Categories
    {
        get { return _categories; }
        private set { _categories = value; }
    }

    #endregion


    #region ** temporary methods
    private bool CheckOwner(string name, CategoryType type, int subcount = 0)
    {
        // Looks the category up by its type through the collection indexer. A missing entry,
        // different text or a different number of subcategories makes the check fail. With the
        // default subcount of 0, a category passes only while it has no subcategories.
        ExpressionItemCategory item = Categories[type];
        return item != null && item.Text == name && item.SubCategories.Count == subcount;
    }


    internal bool CategoriesAreModified()
    {
        // Returns true when the tree no longer matches what ResetCategories builds. Functions must
        // keep six subcategories and every other checked category must keep its localized name and
        // have no subcategories. The top level must also hold exactly four entries: Functions,
        // Operators, Fields and Constants.
        return !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Functions, CategoryType.Functions, FUNC_COUNT)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Aggregate, CategoryType.AggregateFuncs)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Text, CategoryType.TextFuncs)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.DateTime, CategoryType.DateTimeFuncs)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Logical, CategoryType.LogicalFuncs)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Math, CategoryType.MathFuncs)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Convert, CategoryType.ConvertFuncs)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Operators, CategoryType.Operator)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Fields, CategoryType.Field)
            || !CheckOwner(C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Constants, CategoryType.Constant)
            || Categories.Count != CATEGORIES_COUNT;
    }

    #endregion

    #region ** implementation

    /// <summary>
    /// Resets the item categories registered in the collection of completions.
    /// </summary>
    internal void ResetCategories()
    {
        // Later calls reuse the existing collection, so the ListChanged subscription made in the
        // constructor stays attached. The Clear and the Adds then go through that collection's own
        // notifications.
        if (Categories == null)
        {
            Categories = new ExpressionItemCategoriesCollection(this);
        }
        else
            Categories.Clear();
        // Functions is the only nested category. Its six children match FUNC_COUNT, and with the
        // three top-level entries added after it the top level reaches CATEGORIES_COUNT of four.
        ExpressionItemCategory funcEic = new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Functions, CategoryType.Functions);
        funcEic.SubCategories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Aggregate, CategoryType.AggregateFuncs));
        funcEic.SubCategories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Text, CategoryType.TextFuncs));
        funcEic.SubCategories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.DateTime, CategoryType.DateTimeFuncs));
        funcEic.SubCategories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Logical, CategoryType.LogicalFuncs));
        funcEic.SubCategories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Math, CategoryType.MathFuncs));
        funcEic.SubCategories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Convert, CategoryType.ConvertFuncs));

        Categories.Add(funcEic);
        Categories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Operators, CategoryType.Operator));
        Categories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Fields, CategoryType.Field));
        Categories.Add(new ExpressionItemCategory(
            C1.ExpressionEditor.Localization.RuntimeStrings.Categories.Constants, CategoryType.Constant));
    }

    #endregion

    #region ** owned items

    public List<ExpressionItem> OperatorItems
    {
        // Each item list is read straight from the attached model and is null while no model has
        // been set through SetItemSource.
        get { return _itemsModel?.Operators; }
    }

    public List<ExpressionItem> ConstantItems
    {
        get { return _itemsModel?.Constants; }
    }

    public List<ExpressionItem> AggregateFunctionItems
    {
        get { return _itemsModel?.AggregateFunctions; }
    }

    public List<ExpressionItem> ConvertFunctionItems
    {
        get { return _itemsModel?.ConvertFunctions; }
    }

    public List<ExpressionItem> DateTimeFunctionItems
    {
        get { return _itemsModel?.DateTimeFunctions; }
    }

    public List<ExpressionItem> FieldItems
    {
        // Fields come from the model's DistinctFields list, not from a plain list of fields.
        get { return _itemsModel?.DistinctFields; }
    }

    public List<ExpressionItem> FunctionItems
    {
        get { return _itemsModel?.AllFunctions; }
    }

    public List<ExpressionItem> LogicalFunctionItems
    {
        get { return _itemsModel?.LogicalFunctions; }
    }

    public List<ExpressionItem> MathFunctionItems
    {
        get { return _itemsModel?.MathFunctions; }
    }

    public List<ExpressionItem> TextFunctionItems
    {
        get { return _itemsModel?.TextFunctions; }
    }

    /// <summary>
    /// Moves the PropertyChanged subscription from the old model to the new one. Passing null just
    /// detaches.
    /// </summary>
    public void SetItemSource(ExpressionItemsModel itemsModel)
    {
        if (_itemsModel != null)
        {
            _itemsModel.PropertyChanged -= OwnerPropertyChanged;
        }
        _itemsModel = itemsModel;

        if (_itemsModel != null)
        {
            _itemsModel.PropertyChanged += OwnerPropertyChanged;
        }
    }

    public void RefreshItems(string itemText)
    {
        // Passes the text to the model's InsertText; without a model the call does nothing.
        _itemsModel?.InsertText(itemText);
    }

    private void OwnerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only these property names become a Changed event; any other name falls to the default
        // branch and is ignored.
        switch (e.PropertyName)
        {
            case "Fields":
            case "ConvertFunctions":
            case "LogicalFunctions":
            case "MathFunctions":
            case "TextFunctions":
            case "DateTimeFunctions":
            case "AgregateFunctions":
                RaiseChanged();
                break;
        default:
                break;
        }
    }

    private void CategoriesItemChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
        // Every category list change, whatever its ListChangedType, is reported as a plain
        // Changed.
        RaiseChanged();
    }

    #endregion

    #region ** IDisposable

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Both handlers are detached before the references are nulled, so the model and the
            // collection no longer call into this manager. After this, the item properties return
            // null and Categories is null.
            if (_itemsModel != null)
            {
                _itemsModel.PropertyChanged -= OwnerPropertyChanged;
                _itemsModel = null;
            }
            if (Categories != null)
            {
                Categories.ListChanged -= new System.ComponentModel.ListChangedEventHandler(CategoriesItemChanged);
                Categories = null;
            }
        }
    }

    /// <summary>
    /// Releases all resources used by this <see cref="ExpressionItemManager"/>.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region ** fields
    /// <summary>
    /// These are the expected sizes that CategoriesAreModified compares against.
    /// </summary>
    private const int FUNC_COUNT = 6;
    private const int CATEGORIES_COUNT = 4;
    private ExpressionItemsModel _itemsModel;
    private ExpressionItemCategoriesCollection _categories;
    #endregion
}
