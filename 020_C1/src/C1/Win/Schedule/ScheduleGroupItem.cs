using System;
using System.Windows.Forms;
using C1.Framework;
using System.Drawing;

namespace C1.Win.Schedule
{
    /// <summary>
    /// Represents a group of the C1Schedule.
    /// </summary>
    public class ScheduleGroupItem
    {
        C1Schedule _scheduler;
        C1.Schedule.BaseObject _owner;
        bool _isSelected;
        bool _isChecked = true;
        bool _getColor = true;
        Color _paletteColor = Color.Empty;

        /// <summary>
        /// With no owner, both names come from the scheduler's empty-group name. With an owner
        /// whose MenuCaption is null or empty, Name is used for display instead.
        /// </summary>
        internal ScheduleGroupItem(C1Schedule scheduler, C1.Schedule.BaseObject owner)
        {
            _scheduler = scheduler;
            _owner = owner;

            if (_owner != null)
            {
                Name = _owner.Text;
                DisplayName = _owner.MenuCaption;
            }
            else
                Name = DisplayName = _scheduler.EmptyGroupName;

            if (string.IsNullOrEmpty(DisplayName)) DisplayName = Name;

            // _isChecked already starts true, so this assignment matches the current value and
            // does not reach the page-reset logic in the setter.
            IsChecked = true;
        }

        /// <summary>
        /// Gets or sets whether ScheduleGroupItem's header is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            internal set
            {
                // Only a change to true does more work. Setting false merely clears the flag,
                // while setting true deselects the old selected group and records this one, so at
                // most one group is selected.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (!_isSelected) return;
                    // After Detach the scheduler is gone; selecting then only writes a trace line
                    // and leaves the flag set.
                    if (_scheduler == null)
                    {
                        System.Diagnostics.Trace.WriteLine("*** Attempt to select disposed group" + Environment.StackTrace);
                        return;
                    }
                    if (Scheduler.SelectedGroupItem != null) Scheduler.SelectedGroupItem.IsSelected = false;
                    Scheduler.SelectedGroupItem = this;
                }
            }
        }

        /// <summary>
        /// Gets the ScheduleGroupItem's owner C1Schedule.
        /// </summary>
        public C1Schedule Scheduler
        {
            get
            {
                // Detach clears the scheduler reference, and every later use through this property
                // throws.
                if (_scheduler == null) throw new ObjectDisposedException(GetType().Name + ". Group name is " + Name);
                return _scheduler;
            }
        }

        /// <summary>
        /// Gets the ScheduleGroupItem's linked object.
        /// </summary>
        public C1.Schedule.BaseObject Owner 
        { 
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Gets the name of the ScheduleGroupItem.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the displayed name of the ScheduleGroupItem.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Returns a ScheduleGroupItem's color in palette form.
        /// </summary>
        public Color PaletteColor
        {
            get
            {
                // The colour is recomputed on every read, so theme changes are picked up without
                // notification.
                ComputePaletteColor();
                return _paletteColor;
            }
            set
            {
                if (_paletteColor != value)
                {
                    _paletteColor = value;
                    // An explicitly set colour turns off index-based colouring. If it is not in
                    // the theme palettes, ComputePaletteColor replaces it on the next read.
                    _getColor = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the ScheduleGroupItem is checked.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }

            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    // Reads through Scheduler, so changing the checked state of a detached group
                    // throws.
                    ScheduleGroupItemCollection items = Scheduler.VisibleGroupItems;
                    if (_isChecked)
                    {
                        ScheduleGroupItemCollection allItems = _scheduler.GroupItems;
                        int idx = allItems.IndexOf(this);
                        // When we unselect not all the current page group items or unselect group from other pages and select current page group,
                        // current group is placed at the beggining or at the end of the current page.     
                        if (items.Count < _scheduler.GroupPageSize || idx >= allItems.IndexOf(items[0]) || idx < allItems.IndexOf(items[items.Count - 1]))
                            _scheduler.NavigateGroupPage(0, true);
                    }
                    else if (items.Contains(this)) _scheduler.NavigateGroupPage(0, true);
                    // Visible groups are rebuilt after every change, whether or not the page index
                    // was reset.
                    _scheduler.NavigateGroupPage(0, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value associated with this ScheduleGroupItem.
        /// </summary>
        /// <remarks>
        /// Allows to attach any additional data to any corresponding instance of the ScheduleGroupItem.
        /// </remarks>
        public object Tag { get; set; }

        /// <summary>
        /// Returns ScheduleGroupItem's DisplayName.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        internal void Detach()
        {
            // Both references are cleared, so Owner returns null and Scheduler throws afterwards.
            if (_owner != null) _owner = null;
            _scheduler = null;
        }

        void ComputePaletteColor()
        {
            // The stored colour is kept only while it is one of the theme palette key colours.
            // Otherwise it is matched again from the owner colour.
            if (_paletteColor.IsEmpty || !Scheduler.Theme.Palettes.Contains(_paletteColor))
            {
                if (_owner != null)
                {
                    Color col = _owner.Color;
                    if (!global::ColorHelper.IsEmptyOrTransparent(col))
                    {
                        int r = col.R, g = col.G, b = col.B;
                        // The negative start value marks that no candidate exists yet, so the
                        // first palette entry is always taken.
                        long m = -1000;
                        Color paletteColor = Color.Empty;
                        foreach (UI.Palette p in Scheduler.Theme.Palettes)
                        {
                            Color pc = p.KeyColor;
                            // Squared RGB distance, with no square root needed for the comparison.
                            // Owner (200,0,0) against key (180,20,0) gives 400+400+0 = 800. The
                            // nearest key colour wins, and on a tie the earlier palette entry
                            // wins.
                            long km = (r - pc.R) * (r - pc.R) + (g - pc.G) * (g - pc.G) + (b - pc.B) * (b - pc.B);
                            if (m < 0 || km < m)
                            {
                                m = km;
                                paletteColor = pc;
                            }
                        }
                        _paletteColor = paletteColor;
                        _getColor = false;
                        return;
                    }
                }
                // An owner with no colour, or an empty or transparent one, falls back to a colour
                // by position.
                _getColor = true;
            }
            if (_getColor)
            {
                int i = Scheduler.GroupItems.IndexOf(this);
                // When the empty group is hidden, indexes after the first move down by one, so the
                // first shown group gets palette 0. With 5 palettes, index 7 becomes 6 and then 6
                // % 5 = 1.
                if (i > 0) if (!Scheduler.ShowEmptyGroupItem) i--;
                // An empty palette list makes this a division by zero.
                i %= Scheduler.Theme.Palettes.Count;
                _paletteColor = Scheduler.Theme.Palettes[i].KeyColor;
            }
        }
    }

    /// <summary>
    /// Represents a strongly typed collection of ScheduleGroupItem objects.
    /// </summary>
    public class ScheduleGroupItemCollection : C1.Schedule.C1ObservableCollection<ScheduleGroupItem>
    {
        /// <summary>
        /// Gets the item at a specified index.
        /// </summary>
        /// <param name="index">Specifies the index to get the item</param>
        public ScheduleGroupItem this[int index]
        {
            get
            {
                // An index at or past Count returns null instead of throwing. A negative index
                // still reaches the base indexer.
                if (index < Count) return base[index];

                return null;
            }
        }

        /// <summary>
        /// Gets the item by its owner.
        /// </summary>
        /// <param name="owner">The object linked to the item.</param>
        public ScheduleGroupItem this[object owner]
        {
            get
            {
                foreach (ScheduleGroupItem info in Items)
                {
                    // Reference comparison of the owner objects; the first matching item is
                    // returned, and null if none match.
                    if (info.Owner == owner) return info;
                }

                return null;
            }
        }
    }
}
