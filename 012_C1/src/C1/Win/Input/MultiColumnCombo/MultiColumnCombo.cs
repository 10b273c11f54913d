namespace C1.Win.Input.MultiColumnCombo
{
/// <summary>
/// Determines the view to which the <see cref="C1MultiColumnCombo.DataSource"/> property is bound.
/// </summary>
public enum DropDownView
{
/// <summary>
/// C1.Win.FlexGrid view.
/// </summary>
Grid,
/// <summary>
/// Custom view.
/// The view could be set by <see cref="C1MultiColumnCombo.CustomView"/> property.
/// </summary>
Custom
}
/// <summary>
/// Represents an interface for the view to which the <see cref="C1MultiColumnCombo.DataSource"/> property is bound.
/// </summary>
public interface IDropDownView : ISupportSorting, ISupportUnboundMode
{
/// <summary>
/// Gets or sets a value indicating whether the data columns are automatically generated for the bound data source.
/// </summary>
bool AutoGenerateColumns { get; set; }
/// <summary>
/// Gets or sets the data source for the control.
/// </summary>
object DataSource { get; set; }
/// <summary>
/// Gets or sets the string indicating the data member that you want the C1MultiColumnCombo control to display.
/// </summary>
string DataMember { get; set; }
/// <summary>
/// Gets or sets the index specifying the currently selected row in the view.
/// </summary>
int SelectedIndex { get; set; }
/// <summary>
/// Gets a value indicating whether the view has any selected rows at this time.
/// </summary>
bool HasSelection { get; }
/// <summary>
/// Gets a value indicating the number of rows in the view.
/// </summary>
int ItemsCount { get; }
/// <summary>
/// Gets or sets a value indicating whether the view displays a triangular symbol on the left side of the selected row.
/// </summary>
bool RowTracking { get; set; }
/// <summary>
/// Gets or sets a value indicating whether column headers are visible.
/// </summary>
bool ShowColumnHeaders { get; set; }
/// <summary>
/// Gets or sets the height, in pixels, of the row that displays the column headers.
/// </summary>
int HeaderHeight { get; set; }
/// <summary>
/// Gets or sets the default width, in pixels, of the columns.
/// </summary>
int DefaultColumnWidth { get; set; }
/// <summary>
/// Gets or sets a value indicating whether the last column has the same width as the available header space.
/// </summary>
bool ExtendLastColumn { get; set; }
/// <summary>
/// Gets or sets the height, in pixels, of the rows.
/// </summary>
int ItemHeight { get; set; }
/// <summary>
/// Gets the collection of columns displayed by the view.
/// </summary>
DisplayColumnCollection Columns { get; set; }
/// <summary>
/// Gets or sets a collection of grouping definitions.
/// Not available for <see cref="FlexPopupView"/>.
/// </summary>
System.Collections.Generic.IList<C1.Win.FlexGrid.GroupDescription> GroupDescriptions { get; set; }
/// <summary>
/// Occurs when a different row is selected in the view.
/// </summary>
event System.EventHandler SelectionChanged;
/// <summary>
/// Occurs when the <see cref="IDropDownView.DataSource"/> and <see cref="IDropDownView.DataMember"/> properties
/// have been changed, and data has been reloaded.
/// </summary>
event System.EventHandler DataBindingComplete;
/// <summary>
/// Returns the index of the first column that represents the specified column name.
/// </summary>
/// <param name="columnName">The name of the column.</param>
/// <returns>The zero-based index of the specified column.
/// The return value is -1 if the specified column name is not found in the <see cref="Columns"/> collection.</returns>
int GetColumnIndex(string columnName);
/// <summary>
/// Applies selected theme to drop-down part.
/// </summary>
/// <param name="currentTheme">The theme that should be applied.</param>
void ApplyStyle(C1.Win.Themes.BaseStyle currentTheme);
/// <summary>
/// Gets the visual height for the preferred number of visible rows.
/// </summary>
/// <param name="itemsCount">The preferred number of visible rows.</param>
/// <returns>The visible height in pixels.</returns>
int GetHeight(int itemsCount);
/// <summary>
/// Gets the total visual width for all available columns.
/// </summary>
/// <returns>The visible width in pixels.</returns>
int GetWidth();
/// <summary>
/// Scrolls the view contents to the specified cell and column indexes.
/// </summary>
/// <param name="columnIndex">The zero-based column index.</param>
/// <param name="rowIndex">The zero-based row index.</param>
void ScrollToCell(int columnIndex, int rowIndex);
/// <summary>
/// Selects the row which has the specified value in the <see cref="IDropDownView.DataSource"/>.
/// </summary>
/// <param name="value">The specified value.</param>
/// <param name="columnName">The column name of the <see cref="IDropDownView.DataSource"/> that contains the specified value.</param>
void Select(object value, string columnName);
/// <summary>
/// Gets the drop-down part.
/// </summary>
/// <returns>The drop-down part.</returns>
System.Windows.Forms.Control GetControl();
/// <summary>
/// Gets the value that is associated with the specified cell and column index.
/// </summary>
/// <param name="rowIndex">The zero-based row index of the desired cell value.</param>
/// <param name="columnIndex">The zero-based column index of the desired cell value.</param>
object GetValue(int rowIndex, int columnIndex);
/// <summary>
/// Applies search to the view.
/// </summary>
/// <param name="text">The text to search for.</param>
/// <param name="highlight">Indicate highlight matched result.</param>
/// <param name="filter">Indicate filter matched result.</param>
void ApplySearch(string text, bool highlight, bool filter);
/// <summary>
/// Searches for the first item that begins with the specified text value, (optionally) starting at the specified index and
/// (optionally) matching some set of criteria.
/// </summary>
/// <param name="value">The <see cref="string"/> that the method searches for.</param>
/// <param name="startIndex">The zero-based index of the item at which to start the search.</param>
/// <param name="columnIndex">The zero-based index of the column in which to search. If it is -1, the whole row is searched.</param>
/// <param name="caseSensitive">A value indicating whether the search should be case-sensitive.</param>
/// <param name="fullMatch">A value indicating whether the entire text of the item must match the search string.</param>
/// <param name="wrap">A value indicating whether the search should wrap around to the first column when the
/// end of the grid is reached.</param>
/// <returns>The zero-based position of the item found in the item's collection.
/// If the search fails, the method returns -1.</returns>
int FindString(string value, int startIndex = 0, int columnIndex = -1, bool caseSensitive = false, bool fullMatch = false,
bool wrap = false);
}
/// <summary>
/// Represents an interface for sortable drop-down part.
/// </summary>
public interface ISupportSorting
{
/// <summary>
/// Gets or sets a value indicating whether the user can sort by columns.
/// </summary>
bool AllowSorting { get; set; }
/// <summary>
/// Occurs when the sorting column has been changed.
/// </summary>
event System.EventHandler Sorted;
/// <summary>
/// Sorts the view contents by the specified column index in the specified sorting direction.
/// </summary>
/// <param name="columnIndex">The zero-based index of the column to be sorted.</param>
/// <param name="direction"><see cref="SortDirection"/> values.</param>
void Sort(int columnIndex, SortDirection direction);
/// <summary>
/// Sorts the view contents by the specified column name in the specified sorting direction.
/// </summary>
/// <param name="columnName">The column name of the column to be sorted.</param>
/// <param name="direction"><see cref="SortDirection"/> values.</param>
void Sort(string columnName, SortDirection direction);
}
/// <summary>
/// Represents an interface for drop-down part for unbound mode.
/// </summary>
public interface ISupportUnboundMode
{
/// <summary>
/// Gets or sets the character or string used to separate observations
/// when values are added to the view with <see cref="AddItem"/>, <see cref="InsertItem"/>,
/// <see cref="ClearItems"/>, and <see cref="AddColumnHeaders"/> methods. The default value
/// is a comma (,). The character or string cannot contain the character \0.
/// </summary>
string AddItemSeparator { get; set; }
/// <summary>
/// Adds an item to the view.
/// </summary>
/// <remarks>
/// The <see cref="DataSource"/> and <see cref="DataMember"/> properties must be empty, other
/// the InvalidOperationException occurs.
/// </remarks>
/// <param name="newItem">The new item to be added to the view.</param>
void AddItem(string newItem);
/// <summary>
/// Inserts an item into the view at the specified row index.
/// </summary>
/// <remarks>
/// The <see cref="DataSource"/> and <see cref="DataMember"/> properties must be empty,
/// otherwise the InvalidOperationException occurs.
/// </remarks>
/// <param name="newItem">The <see cref="Object"/> to insert into the view.</param>
/// <param name="rowIndex">The zero-based row index at which the item should be inserted.</param>
void InsertItem(string newItem, int rowIndex);
/// <summary>
/// Sets the cell value at the specified row and column indexes.
/// </summary>
/// <remarks>
/// The <see cref="DataSource"/> and <see cref="DataMember"/> properties must be empty,
/// otherwise the InvalidOperationException occurs.
/// </remarks>
/// <param name="rowIndex">The zero-based row index of the cell to set.</param>
/// <param name="columnIndex">The zero-based column index of the cell to set.</param>
/// <param name="data">The cell value.</param>
void SetItemData(int rowIndex, int columnIndex, string data);
/// <summary>
/// Removes an item from the view at the specified index.
/// </summary>
/// <remarks>
/// The <see cref="DataSource"/> and <see cref="DataMember"/> properties must be empty,
/// otherwise the InvalidOperationException occurs.
/// </remarks>
/// <param name="rowIndex">The zero-based row index of the item to be removed from the view.</param>
void RemoveItem(int rowIndex);
/// <summary>
/// Removes all the items from the view.
/// </summary>
void ClearItems();
/// <summary>
/// Sets new headers for all the columns in the view.
/// </summary>
/// <remarks>
/// The <see cref="DataSource"/> and <see cref="DataMember"/> properties must be empty,
/// otherwise the InvalidOperationException occurs.
/// </remarks>
/// <param name="headers">The settings for headers separated with delimiter.</param>
void AddColumnHeaders(string headers);
}
/// <summary>
/// Determines the column sorting direction.
/// </summary>
public enum SortDirection
{
/// <summary>
/// No sorting.
/// </summary>
None,
/// <summary>
/// Ascending sorting direction.
/// </summary>
Ascending,
/// <summary>
/// Descending sorting direction.
/// </summary>
Descending
}
}
