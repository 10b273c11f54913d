using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;
using C1.Win.FlexGrid.MultiRow;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds the column picker items from the bands and columns of a banded view and filters them by search text.
/// </summary>
internal class ColumnPickerModel
{
    IColumnPickerHost _listControler;
    C1FlexGridBandedView _bandedView;
    internal List<ColumnRef> Items { get; private set; }
    internal Dictionary<ColumnRef, ColumnPickerItemBase> ItemMap { get; private set; }
    internal List<IMultiRowFieldInfo> MultiRowFields { get; private set; }
    internal List<int> MergedColumnIndices { get; private set; } = new List<int>();

    /// <summary>
    /// Gets the items whose picker entries are hidden.
    /// </summary>
    internal IEnumerable<ColumnRef> HiddenItems 
    {
        get 
        {
            // Visibility is read from the picker entries; the query is re-run on every read.
            return ItemMap.Where(x => !x.Value.Visible).Select(x => x.Key);
        }
    }

    internal ColumnPickerModel(IColumnPickerHost listController, C1FlexGridBandedView bandedView)
    {
        _listControler = listController;
        _bandedView = bandedView;
    }

    /// <summary>
    /// Loads the Items with ColumnRefs with their corresponding Column element and Band Name.
    /// </summary>
    internal void Rebuild()
    {
        // The search panel is created only when a search mode is set; Items and ItemMap are then
        // rebuilt from scratch.
        if (_bandedView.FlexGrid.ColumnPickerInfo.SearchMode != ColumnPickerSearchMode.None)
        {
            _listControler.AddSearchBox();
        }

        Items = new List<ColumnRef>();
        ItemMap = new Dictionary<ColumnRef, ColumnPickerItemBase>();
        // Merged indices must be cleared before adding bands, or columns claimed earlier stay
        // excluded.
        MergedColumnIndices.Clear();
        MultiRowFields = new List<IMultiRowFieldInfo>(((IBandedGrid)_bandedView).Layout.GetDataFields());

        // Add band after they are already added as a column item
        if (_bandedView.BandsColumnsRelation == BandsColumnsRelation.ColumnsBeforeBands)
        {
            AddColumnsItems();
            AddBandColumnPickerTree(_bandedView.Bands);
        }
        // Add band before they are added as a column item
        else
        {
            AddBandColumnPickerTree(_bandedView.Bands);
            AddColumnsItems();
        }
    }

    /// <summary>
    /// Iterates through the Cols Collections and adds it to the Items if the column is not already taken by a band's multi-row field and does not have a caption that is same as a band caption. 
    /// Also excluded is the Index 0 column (this column is the handle column of the FlexGrid)
    /// </summary>
    private void AddColumnsItems()
    {
        // Column 0 is skipped. Columns whose caption equals a band caption are skipped, and so are
        // columns already held by a band item or claimed by bands in multi-row layout, but only if
        // the bands were added first.
        foreach (Column column in _bandedView.FlexGrid.Cols)
        {
            if (column.Index != 0
                && !(((IBandedGrid)_bandedView).BandsOutsideColumns && MergedColumnIndices.Contains(column.Index))
                && !_bandedView.Bands.Any(x => x.Caption == column.Caption) && !Items.Any(x => x.Column == column)) // Exclude the column that was already added by the band
            {
                var columnItemModel = new ColumnRef(column);
                Items.Add(columnItemModel);
                ItemMap.Add(columnItemModel, new ColumnPickerItem(columnItemModel.Column));
                _listControler.AddItem(columnItemModel, null);
            }
        }
    }

    /// <summary>
    /// Adds a band item (will be added as parent node) inside the Items and also adds its child bands.
    /// </summary>
    /// <param name="bands">The IBandCollection, assumes there is already a IBand that is being iterated and recursively adds the .Children of that IBand</param>
    /// <param name="parent">The colPicker item parent, the colPicker item band assumes this item is the parent of the band</param>
    private void AddBandColumnPickerTree(IBandCollection bands, ColumnRef parent = null)
    {
        foreach (var band in bands)
        {
            var itemModel = new ColumnRef(band);

            if (((IBandedGrid)_bandedView).BandsOutsideColumns)
            {
                // With a multi-row layout, the band takes the columns of its field that are not taken yet.
                var regionBand = MultiRowFields.Where(x => x.Name == band.Name).FirstOrDefault();

                if (regionBand != null)
                {
                    // Each unclaimed column rebinds the item, so the item ends up on the last
                    // unclaimed column of the field's range.
                    for (int i = regionBand.FirstCol; i <= regionBand.LastCol; i++)
                    {
                        if (!MergedColumnIndices.Contains(i))
                        {
                            itemModel = new ColumnRef(_bandedView.FlexGrid.Cols[i], band.Caption, band);
                            MergedColumnIndices.Add(i);
                        }
                    }
                }
            }
            else
            {
                // Top-level bands stay band-only; only child bands attach to a column of the same
                // name.
                if (parent != null)
                {
                    if (_bandedView.FlexGrid.Cols[band.Name] != null)
                    {
                        itemModel = new ColumnRef(_bandedView.FlexGrid.Cols[band.Name], band.Caption, band);
                    }
                }
            }

            Items.Add(itemModel);
            // ItemMap.Add throws if an equal ColumnRef was already added.
            ItemMap.Add(itemModel, new ColumnPickerBandItem(itemModel.Band));

            _listControler.AddItem(itemModel, parent);
            
            // Recursion is depth-first, so each band is followed by its descendants.
            AddBandColumnPickerTree(band.Children, itemModel);
        }
    }

    /// <summary>
    /// Shows the items whose caption contains the text, ignoring case, and scrolls to the first match.
    /// </summary>
    /// <param name="text"></param>
    internal void ApplySearch(string text)
    {
        bool result = false;
        foreach (var item in Items)
        {
            // Entries already hidden are left as they are. With empty or whitespace text, every
            // other entry is set invisible.
            if (!this.HiddenItems.Contains(item))
            {
                if (text.Trim().Length == 0)
                {
                    _listControler.SetItemHighlighted(item, false);
                }
                else
                {
                    // Case-insensitive substring match on the trimmed text. Only the first match
                    // is scrolled into view.
                    if (item.Caption.IndexOf(text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        _listControler.SetItemHighlighted(item, true);
                        if (!result)
                        {
                            _listControler.ScrollToColumn(item);
                            result = true;
                        }
                    }
                    else
                    {
                        _listControler.SetItemHighlighted(item, false);
                    }
                }
            }
        }
    }
}
