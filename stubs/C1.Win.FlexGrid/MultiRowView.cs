// Stand-in for the grid library's multi-row view base (C1.Win.FlexGrid.View.C1FlexGridMultiRowViewBase)
// and its field description (C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo): a component attached to
// a grid that turns the header fields a derived view lists into header rows with merged captions,
// and places the data columns the data fields list.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace C1.Win.FlexGrid.MultiRow
{
    /// <summary>A field laid over the cells from (FirstRow, FirstCol) to (LastRow, LastCol).</summary>
    public interface IMultiRowFieldInfo
    {
        /// <summary>Field name; for a data field, the name of the grid column it shows.</summary>
        string Name { get; }
        /// <summary>Text written into a header field's cells.</summary>
        string Caption { get; }
        int FirstRow { get; }
        int LastRow { get; }
        int FirstCol { get; }
        int LastCol { get; }
    }
}

namespace C1.Win.FlexGrid.View
{
    using C1.Win.FlexGrid.MultiRow;

    public abstract class C1FlexGridMultiRowViewBase : Component
    {
        static readonly ReadOnlyCollection<IMultiRowFieldInfo> NoFields = new ReadOnlyCollection<IMultiRowFieldInfo>(new IMultiRowFieldInfo[0]);
        C1FlexGrid _flexGrid;
        int _updateCount;
        readonly List<(Row row, Column col)> _written = new List<(Row, Column)>();

        /// <summary>The grid this view lays out; setting it lays the new grid out.</summary>
        public C1FlexGrid FlexGrid
        {
            get => _flexGrid;
            set
            {
                if (ReferenceEquals(_flexGrid, value))
                    return;
                OnFlexGridChanging(EventArgs.Empty);
                if (_flexGrid != null)
                    _flexGrid.DataBindingComplete -= OnGridDataBindingComplete;
                _flexGrid = value;
                if (_flexGrid != null)
                    _flexGrid.DataBindingComplete += OnGridDataBindingComplete;
                OnFlexGridChanged(EventArgs.Empty);
                UpdateGrid();
            }
        }

        protected virtual void OnFlexGridChanging(EventArgs e)
        {
        }

        protected virtual void OnFlexGridChanged(EventArgs e)
        {
        }

        void OnGridDataBindingComplete(object sender, EventArgs e)
        {
            UpdateGrid();
        }

        /// <summary>Whether the derived view wants the grid scrolled by moving its window contents.</summary>
        protected virtual bool UseScrollWindow => false;

        /// <summary>Header fields: their captions fill the grid's header rows.</summary>
        protected virtual ReadOnlyCollection<IMultiRowFieldInfo> Headers => NoFields;

        /// <summary>Data fields: the grid column named after each is moved to the field's first column.</summary>
        protected virtual ReadOnlyCollection<IMultiRowFieldInfo> DataFields => NoFields;

        protected bool IsUpdating => _updateCount > 0;

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0)
                OnEndUpdate();
        }

        protected virtual void OnEndUpdate()
        {
            UpdateGrid();
        }

        /// <summary>
        /// Lays the grid out from Headers and DataFields: removes the captions the last pass wrote,
        /// moves the data columns into place, makes as many header rows as the header and data fields
        /// reach and writes each field's caption into all of its header cells (a data field's caption
        /// is its column's header; header fields are written over them; the grid merges equal fixed cells).
        /// </summary>
        protected virtual void UpdateGrid()
        {
            C1FlexGrid grid = _flexGrid;
            if (grid == null)
                return;
            grid.BeginUpdate();
            foreach (var (row, col) in _written)
                row._values.Remove(col);
            _written.Clear();

            IList<IMultiRowFieldInfo> fields = DataFields ?? NoFields;
            foreach (IMultiRowFieldInfo field in fields.OrderBy(f => f.FirstCol))
            {
                int index = grid.Cols.IndexOf(field.Name);
                if (index >= 0 && index != field.FirstCol && field.FirstCol >= 0 && field.FirstCol < grid.Cols.Count)
                    grid.Cols.Move(index, field.FirstCol);
            }

            List<IMultiRowFieldInfo> captions = fields.Concat(Headers ?? NoFields).ToList();
            if (captions.Count > 0)
            {
                grid.Rows.Fixed = captions.Max(h => h.LastRow) + 1;
                foreach (IMultiRowFieldInfo field in captions)
                {
                    for (int r = Math.Max(0, field.FirstRow); r <= field.LastRow && r < grid.Rows.Fixed; r++)
                    {
                        for (int c = Math.Max(0, field.FirstCol); c <= field.LastCol && c < grid.Cols.Count; c++)
                        {
                            grid.Rows[r]._values[grid.Cols[c]] = field.Caption;
                            _written.Add((grid.Rows[r], grid.Cols[c]));
                        }
                    }
                }
            }
            grid.EndUpdate();
            grid.Invalidate();
        }
    }
}
