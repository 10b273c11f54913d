/// <summary>
/// The list a ColumnPickerModel fills and searches (the column picker view).
/// </summary>
internal interface IColumnPickerHost
{
    void AddItem(ColumnRef item, ColumnRef parent);
    void AddSearchBox();
    void ScrollToColumn(ColumnRef item);
    void SetItemHighlighted(ColumnRef item, bool highlighted);
}
