using System;
using System.ComponentModel;
using C1.ExpressionEditor.Localization;

namespace C1.Win.ExpressionEditor.Model
{
    /// <summary>
    /// Represents a collection of expression categories.
    /// </summary>
    [Editor("C1.Win.ExpressionEditor.Design.ExpressionItemCategoriesCollectionEditor",
        typeof(System.Drawing.Design.UITypeEditor))]
    public class ExpressionItemCategoriesCollection : BindingList<ExpressionItemCategory>
    {
        bool _isDefault;
        int _index;
        ExpressionItemManager _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionItemCategoriesCollection"/> class.
        /// </summary>
        public ExpressionItemCategoriesCollection()
            : base()
        {
        }

        internal ExpressionItemCategoriesCollection(ExpressionItemManager owner)
        {
            this.Context = owner;
        }

        internal ExpressionItemManager Context
        {
            get { return _context; }
            private set { _context = value; }
        }

        /// <summary>
        /// Finds a category by type: root items first, then each root's subcategories through this
        /// same indexer, so the search reaches every depth. A root match wins over a nested one of
        /// the same type. Returns null when no category has the type.
        /// </summary>
        internal ExpressionItemCategory this[CategoryType type]
        {
            get
            {
                // get category in root categories
                foreach (ExpressionItemCategory item in this)
                {
                    if (type == item.Type) return item;
                }

                // get category in sub categories
                foreach (ExpressionItemCategory item in this)
                {
                    ExpressionItemCategory subItem = item.SubCategories[type];
                    if (subItem != null) return subItem;
                }
                
                return null;
            }
        }

        /// <summary>
        /// Pushes a new owner down the whole tree. Assigning the owner it already has does nothing.
        /// </summary>
        internal void SetContext(ExpressionItemManager owner)
        {
            if (Context != owner)
            {
                Context = owner;
                foreach (ExpressionItemCategory category in this)
                    category.ApplyContext(owner);
            }
        }

        /// <summary>
        /// Starts a rebuild pass. Marks are cleared through the whole tree, and Add then places
        /// categories in call order from position 0. Pair it with EndRebuild.
        /// </summary>
        internal void BeginRebuild()
        {
            _index = 0;
            _isDefault = true;
            foreach (ExpressionItemCategory item in this)
            {
                item.IsMarked = false;
                item.SubCategories.BeginRebuild();
            }
        }

        /// <summary>
        /// Ends a rebuild pass. Only marked categories recurse into their subcategories. When
        /// remove is true, categories that no Add call claimed are dropped.
        /// </summary>
        internal void EndRebuild(bool remove)
        {
            _index = 0;
            _isDefault = false;

            // Walks backwards so Remove does not shift the items still to be visited.
            for (int i = Count - 1; i >= 0; i--)
            {
                ExpressionItemCategory item = this[i];
                if (item.IsMarked)
                {
                    item.SubCategories.EndRebuild(remove);
                } else
                {
                    if (remove) 
                        Remove(item);
                }
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="ExpressionItemCategory"/>.
        /// </summary>
        /// <param name="item">The <see cref="ExpressionItemCategory"/> to add to the list.</param>
        public new void Add(ExpressionItemCategory item)
        {
            // A null item is ignored and does not advance the rebuild position.
            if (item == null) return;

            if (Context != null)
            {
                // The lookup spans nested levels, but merging below happens only when the match is
                // a root item of this list.
                ExpressionItemCategory old = this[item.Type];
                // it is the default category
                if (old != null && _isDefault && Contains(old) && !old.IsMarked)
                {
                    // During a rebuild, an unmarked root category of the same type is reused
                    // instead of adding the new item. It moves to the current rebuild position and
                    // takes the new item's subcategories. It takes the new item's text only when
                    // that text differs from the localized default. Example: with _index 2 and the
                    // match at 5, it is removed and reinserted at 2.
                    if (IndexOf(old) != _index)
                    {
                        // exchange to the default order
                        Remove(old);
                        if (_index < Count)
                            Insert(_index, old);
                        else
                            base.Add(old);
                    }

                    // edit existing default category, not default
                    // do not set text if text is not set in the default category
                    if (item.ShouldSerializeText()) old.Text = item.Text;
                    // add subcategories
                    foreach (ExpressionItemCategory subItem in item.SubCategories)
                        old.SubCategories.Add(subItem);

                    if (_isDefault) old.IsMarked = true;
                }
                else
                {
                    // The context reaches the new item's subtree before the item is inserted. A
                    // null text falls back to the localized name for its type.
                    item.ApplyContext(Context);
                    if (item.Text == null) item.ResetText();

                    // During a rebuild, new categories go to the current position, so call order
                    // becomes list order. Otherwise they are appended.
                    if (_isDefault && _index < Count)
                        Insert(_index, item);
                    else
                        base.Add(item);

                    if (_isDefault) item.IsMarked = true;
                }
            }
            else
            {
                // Without an owner, items are only appended and marked, with no merging by type.
                base.Add(item);
                if (item.Text == null) item.ResetText();
                item.IsMarked = true;
            }

            // The position advances once per non-null Add during a rebuild, whether the item was
            // merged or inserted.
            if (_isDefault)
                _index++;
        }
    }

    /// <summary>
    /// Represents a single expression category.
    /// </summary>
    public class ExpressionItemCategory : INotifyPropertyChanged, IDisposable
    {
        string _text;
        CategoryType _type;
        bool _isMarked;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionItemCategory"/> class.
        /// </summary>
        public ExpressionItemCategory()
        {
            // Subcategories start with no owner. ApplyContext assigns one when this category joins
            // an owned collection.
            SubCategories = new ExpressionItemCategoriesCollection(null);
            SubCategories.ListChanged += new ListChangedEventHandler(SubCategories_ListChanged);
        }

        internal ExpressionItemCategory(string text, CategoryType type)
        {
            this.Text = text;
            // _type keeps the constructor's type as the default for ResetType and IsDefaultType.
            // The public constructor leaves it at the enum's zero value.
            this.Type = _type = type;
            SubCategories = new ExpressionItemCategoriesCollection(null);
            SubCategories.ListChanged += new ListChangedEventHandler(SubCategories_ListChanged);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name of the property that has changed.</param>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        internal bool IsMarked
        {
            get { return _isMarked; }
            set { _isMarked = value; }
        }

        /// <summary>
        /// Gets or sets type of the category.
        /// </summary>
        public CategoryType Type { get; set; }

        /// <summary>
        /// Gets or set a value indicating whether the type is set to default value..
        /// </summary>
        internal bool IsDefaultType
        {
            get { return Type == _type; }
        }

        /// <summary>
        /// Gets a value indicating whether the type should be serialized..
        /// </summary>
        /// <returns>true if type is set to non default value; otherwise, false.</returns>
        public bool ShouldSerializeType()
        {
            return true;
        }

        /// <summary>
        /// Resets the type to its default value.
        /// </summary>
        protected void ResetType()
        {
            Type = _type;
        }

        /// <summary>
        /// Gets or sets the text associated with this category.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // Empty text is stored as null, so neither counts as set. PropertyChanged fires
                // only on an actual change.
                string val = (value == "") ? null : value;

                if (_text != val)
                {
                    _text = val;
                    OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the text should be serialized.
        /// </summary>
        /// <returns>true if text is set to non default value; otherwise, false.</returns>
        public bool ShouldSerializeText()
        {
            // True only for custom text. Text equal to the localized name for the type is not
            // serialized.
            return Text != null && !Text.Equals(DefaultText);
        }

        /// <summary>
        /// Resets the text to its default value.
        /// </summary>
        protected internal void ResetText()
        {
            // For a type outside the listed cases the text ends up null, because the setter turns
            // the returned empty string into null.
            Text = DefaultText;
        }

        /// <summary>
        /// Gets sub categories.
        /// </summary>
        /// <value>The <see cref="ExpressionItemCategoriesCollection"/> contains subcategories.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("C1.Win.ExpressionEditor.Design.ExpressionItemCategoriesCollectionEditor, C1.Win.ExpressionEditor.6.Design, Version=8.0.20242.693",
            typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionItemCategoriesCollection SubCategories { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the categories should be serialized.
        /// </summary>
        /// <returns>true if categories are set to non default value; otherwise, false.</returns>
        protected bool ShouldSerializeCategories()
        {
            return true;
        }

        /// <summary>
        /// Resets the categories to its default value.
        /// </summary>
        protected void ResetCategories()
        {
            SubCategories.Clear();
        }

        internal void ApplyContext(ExpressionItemManager owner)
        {
            SubCategories.SetContext(owner);
        }

        string DefaultText
        {
            get
            {
                switch (Type)
                {
                    case CategoryType.Functions:
                        return RuntimeStrings.Categories.Functions;
                    case CategoryType.AggregateFuncs:
                        return RuntimeStrings.Categories.Aggregate;
                    case CategoryType.TextFuncs:
                        return RuntimeStrings.Categories.Text;
                    case CategoryType.DateTimeFuncs:
                        return RuntimeStrings.Categories.DateTime;
                    case CategoryType.LogicalFuncs:
                        return RuntimeStrings.Categories.Logical;
                    case CategoryType.MathFuncs:
                        return RuntimeStrings.Categories.Math;
                    case CategoryType.ConvertFuncs:
                        return RuntimeStrings.Categories.Convert;
                    case CategoryType.Operator:
                        return RuntimeStrings.Categories.Operators;
                    case CategoryType.Field:
                        return RuntimeStrings.Categories.Fields;
                    case CategoryType.Constant:
                        return RuntimeStrings.Categories.Constants;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Re-raises any change in the nested list as a change of SubCategories, so listeners on
        /// this category see nested edits.
        /// </summary>
        void SubCategories_ListChanged(object sender, ListChangedEventArgs e)
        {
            OnPropertyChanged("SubCategories");
        }


        /// <summary>
        /// Releases resources used by the <see cref="ExpressionItemCategory"/>.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // After disposal SubCategories is null. The handler is detached first so the list no
            // longer refers to this category.
            if (disposing)
            {
                if (SubCategories != null)
                {
                    SubCategories.ListChanged -= SubCategories_ListChanged;
                    SubCategories = null;
                }
            }
        }

        /// <summary>
        /// Releases all resources used by the <see cref="ExpressionItemCategory"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
