namespace C1.Win.Input.MultiColumnCombo
{
  using C1.Win.Input.MultiColumnCombo.Localization;
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  
  /// <summary>
  /// Collection of <see cref="DisplayColumn"/>  used to define the columns format
  /// in a <see cref="MultiColumnCombo "/> control.
  /// </summary>
  public class DisplayColumnCollection : ObservableCollection<DisplayColumn>
  {
    /// <summary>
    /// Gets the display column by given name.
    /// </summary>
    /// <param name="columnName">The column name to get by.</param>
    /// <returns>
    /// The found column or null.
    /// </returns>
    public DisplayColumn this[string columnName]
    {
      get
      {
        // A linear search using ==, which is ordinal and case-sensitive. When several columns
        // share a name, the first in order wins; no match returns null.
        return this.FirstOrDefault(i => i.Name == columnName);
      }
    }

    /// <summary>
    /// Occurs when a property of a column from the collection changed.
    /// </summary>
    [C1Description("DisplayColumnCollection.ColumnChanged", "Occurs when a property of a column from the collection changed.")]
    public event EventHandler<ColumnChangedEventArgs> ColumnChanged;

    /// <summary>
    /// Raises the ColumnChanged event.
    /// </summary>
    /// <param name="e">The <see cref="ColumnChangedEventArgs"/> instance containing the event data.</param>
    protected void OnColumnChanged(ColumnChangedEventArgs e)
    {
      this.ColumnChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Inserts an element into the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which the item should be inserted.</param>
    /// <param name="item">The object to insert.</param>
    protected override void InsertItem(int index, DisplayColumn item)
    {
      // Subscribes only after the base insert has stored the item. Null entries stay in the list
      // but are never subscribed, so they raise no ColumnChanged.
      base.InsertItem(index, item);
      if (item != null)
        item.PropertyChanged += item_PropertyChanged;
    }

    /// <summary>
    /// Replaces the element at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to replace.</param>
    /// <param name="item">The new value for the element at the specified index.</param>
    protected override void SetItem(int index, DisplayColumn item)
    {
      if (this[index] != null)
        this[index].PropertyChanged -= item_PropertyChanged;
      base.SetItem(index, item);
      if (item != null)
        item.PropertyChanged += item_PropertyChanged;
    }

    /// <summary>
    /// Removes the element at the specified index of the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
    /// </summary>
    /// <param name="index">The zero-based index of the element to remove.</param>
    protected override void RemoveItem(int index)
    {
      // The handler is detached before base.RemoveItem, because afterwards this[index] would name
      // the next column instead of the removed one.
      if (this[index] != null)
        this[index].PropertyChanged -= item_PropertyChanged;
      base.RemoveItem(index);
    }

    /// <summary>
    /// Removes all elements from the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
    /// </summary>
    protected override void ClearItems()
    {
      // Every handler is detached before the base clear, so removed columns stop raising
      // ColumnChanged through this collection.
      foreach (var dc in Items)
        dc.PropertyChanged -= item_PropertyChanged;
      base.ClearItems();
    }

    /// <summary>
    /// Handles the PropertyChanged event of the item control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
    void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // The sender is always a DisplayColumn, since only DisplayColumn instances are subscribed
      // here. The property name is passed through unchanged, null included.
      OnColumnChanged(new ColumnChangedEventArgs((DisplayColumn)sender, e.PropertyName));
    }
  }

  /// <summary>
  /// Provides data for the event ColumnChanged in <see cref="DisplayColumnCollection" />.
  /// </summary>
  public class ColumnChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ColumnChangedEventArgs" /> class.
    /// </summary>
    /// <param name="column">The column.</param>
    /// <param name="propertName">Name of the propert.</param>
    public ColumnChangedEventArgs(DisplayColumn column, string propertName) : base(propertName)
    {
      this.Column = column;
    }

    /// <summary>
    /// Gets the column.
    /// </summary>    
    public DisplayColumn Column { get; }
  }

}
