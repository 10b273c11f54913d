/*
 * Lays out the schedule's small dialogs on DialogBase: a two-column table that Row fills with
 * label and control pairs, and a bottom strip of buttons added by AddButton. OnLoad sizes the form
 * from the laid-out controls instead of relying on auto-size. The derived forms either expose
 * their controls' values as properties (QEditForm, GoToDate) or write them back in a FormClosed
 * handler that acts only when DialogResult is OK (PaletteForm, ListForm).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Schedule;

namespace C1.Win.Schedule.Forms
{
    /// <summary>A dialog laid out as rows of a label and a control, with OK and Cancel at the bottom.</summary>
    internal class DialogBase : Form
    {
        /// <summary>
        /// With two columns, each label and control pair added in turn fills one row.
        /// </summary>
        protected readonly TableLayoutPanel Table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true, Padding = new Padding(6) };
        /// <summary>
        /// Flows right to left, so the first button added sits furthest right; OK ends up to the
        /// right of Cancel.
        /// </summary>
        protected readonly FlowLayoutPanel Buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(4), WrapContents = false };

        /// <summary>
        /// okCancel adds OK and Cancel wired to DialogResult, so pressing Enter or Escape closes
        /// the form with that result.
        /// </summary>
        internal DialogBase(string title, bool okCancel = true)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            Table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            Controls.Add(Table);
            Controls.Add(Buttons);
            if (okCancel)
            {
                AcceptButton = AddButton("OK", DialogResult.OK);
                CancelButton = AddButton("Cancel", DialogResult.Cancel);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // sized to the laid-out rows and the row of buttons: Mono's auto-sized form leaves out a
            // row pushed down by a wrapped label and the buttons beyond the rows' width
            AutoSize = false;
            // The buttons' preferred size is taken before the table is measured, so the form stays
            // at least as wide as the button row.
            Size buttons = Buttons.GetPreferredSize(Size.Empty);
            // The table is laid out first so that each control's Right, Height and row position
            // are final.
            Table.PerformLayout();
            int w = 0, h = Table.Padding.Vertical;
            var rows = new Dictionary<int, int>();    // the tallest control of each row
            foreach (Control c in Table.Controls)
            {
                w = Math.Max(w, c.Right + c.Margin.Right);
                int row = Table.GetPositionFromControl(c).Row;
                // Keeps the tallest control of each row. For example, a label of 15 and a text box
                // of 20, each with margins of 3 above and below, give that row 26.
                rows[row] = Math.Max(rows.TryGetValue(row, out int tallest) ? tallest : 0, c.Height + c.Margin.Vertical);
            }
            foreach (int height in rows.Values)
                h += height;
            // The width also covers the table's right padding; the height is the summed rows, plus
            // the table's vertical padding, plus the button row.
            ClientSize = new Size(Math.Max(w + Table.Padding.Right, buttons.Width), h + buttons.Height);
            base.OnLoad(e);
        }

        /// <summary>
        /// Buttons appear in the order they are added, subject to the right-to-left flow.
        /// </summary>
        protected Button AddButton(string text, DialogResult result)
        {
            var b = new Button { Text = text, DialogResult = result, AutoSize = true };
            Buttons.Controls.Add(b);
            return b;
        }

        /// <summary>
        /// The label takes the next cell and the control the cell after it. The control is widened
        /// to at least 220 before it is added.
        /// </summary>
        protected T Row<T>(string label, T control) where T : Control
        {
            Table.Controls.Add(new System.Windows.Forms.Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Width = Math.Max(control.Width, 220);
            Table.Controls.Add(control);
            return control;
        }
    }

    /// <summary>Asks whether to work on one occurrence or on the whole series.</summary>
    internal class QEditForm : DialogBase
    {
        readonly RadioButton _all;

        /// <summary>
        /// The default wording asks whether to open one occurrence or the whole series.
        /// </summary>
        internal QEditForm(C1Schedule schedule, string question) : this(schedule, question, "Open Recurring Item", "Open this occurrence", "Open the series") { }

        protected QEditForm(C1Schedule schedule, string question, string title, string one, string series) : base(title)
        {
            // MaximumSize width 320 with height 0 wraps a long question onto more lines, with no
            // limit on height.
            Table.Controls.Add(new System.Windows.Forms.Label { Text = question, AutoSize = true, MaximumSize = new Size(320, 0) }, 0, 0);
            // Fetches the label just placed at column 0, row 0 and spans it over both columns.
            Table.SetColumnSpan(Table.GetControlFromPosition(0, 0), 2);
            // Both radio buttons share the table, so checking one unchecks the other; the single
            // occurrence is checked first.
            Table.Controls.Add(new RadioButton { Text = one, Checked = true, AutoSize = true }, 0, 1);
            Table.Controls.Add(_all = new RadioButton { Text = series, AutoSize = true }, 0, 2);
            RightToLeft = schedule.RightToLeft;
        }

        /// <summary>True when the whole series was chosen.</summary>
        internal bool All => _all.Checked;
    }

    /// <summary>
    /// The same choice with delete wording; All still means the whole series.
    /// </summary>
    internal class QRemoveForm : QEditForm
    {
        internal QRemoveForm(C1Schedule schedule, string question) : base(schedule, question, "Confirm Delete", "Delete this occurrence", "Delete the series") { }
    }

    /// <summary>Picks a date and the view to show it in.</summary>
    internal class GoToDate : DialogBase
    {
        readonly DateTimePicker _date;
        readonly ComboBox _view;

        internal GoToDate(C1Schedule schedule, string dateFormat, DateTime date) : base("Go To Date")
        {
            // Uses the caller's date format; Date later drops any time of day.
            _date = Row("Date:", new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = dateFormat });
            _date.Value = date.Date;
            // Nothing is selected until ViewType is set.
            _view = Row("Show in:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            foreach (ScheduleViewEnum v in Enum.GetValues(typeof(ScheduleViewEnum)))
                _view.Items.Add(v);
            RightToLeft = schedule.RightToLeft;
        }

        internal DateTime Date => _date.Value.Date;
        /// <summary>
        /// These pass straight through to the picker's own range.
        /// </summary>
        internal DateTime MinDate { get => _date.MinDate; set => _date.MinDate = value; }
        internal DateTime MaxDate { get => _date.MaxDate; set => _date.MaxDate = value; }
        internal ScheduleViewEnum ViewType { get => (ScheduleViewEnum)_view.SelectedItem; set => _view.SelectedItem = value; }
    }

    /// <summary>Picks the colour of the calendar (the palette of the selected group).</summary>
    internal class PaletteForm : DialogBase
    {
        internal PaletteForm(C1Schedule schedule) : base("Background Color")
        {
            var list = Row("Color:", new ListBox { Height = 110 });
            // Owner drawing lets each item appear as a swatch of its colour instead of its name.
            list.DrawMode = DrawMode.OwnerDrawFixed;
            foreach (UI.Palette p in schedule.Theme.Palettes)
                list.Items.Add(p.KeyColor);
            list.DrawItem += (s, e) =>
            {
                // An index below zero arrives when the list has no item to draw.
                if (e.Index < 0) return;
                e.DrawBackground();
                Rectangle r = e.Bounds;
                // Shrinking by 2 on each side leaves a border where the selection background
                // shows.
                r.Inflate(-2, -2);
                using (var b = new SolidBrush((Color)list.Items[e.Index]))
                    e.Graphics.FillRectangle(b, r);
                e.DrawFocusRectangle();
            };
            // With no selected group, the theme's current palette is shown and changed; otherwise
            // the group's own colour is.
            Color current = schedule.SelectedGroupItem == null ? schedule.Theme.CurrentPalette : schedule.SelectedGroupItem.PaletteColor;
            list.SelectedItem = current;
            FormClosed += (s, e) =>
            {
                // Ignores any close other than OK, and also ignores OK with nothing selected.
                if (DialogResult != DialogResult.OK || list.SelectedItem == null) return;
                Color c = (Color)list.SelectedItem;
                if (schedule.SelectedGroupItem == null) schedule.Theme.CurrentPalette = c;
                else schedule.SelectedGroupItem.PaletteColor = c;
                schedule.Refresh();
            };
        }
    }

    /// <summary>Checks the items of a storage (categories, contacts, resources) that belong to an appointment.</summary>
    internal class ListForm<T> : DialogBase where T : BaseObject, new()
    {
        internal ListForm(string title, C1ObservableCollection<T> storage, List<T> list, bool multi, bool edit) : base(title)
        {
            var check = new CheckedListBox { Height = 160, CheckOnClick = true };
            Table.Controls.Add(check, 0, 0);
            Table.SetColumnSpan(check, 2);
            foreach (T item in storage)
                check.Items.Add(item, list.Contains(item));
            // For single choice, checking one item unchecks every other checked item before the
            // change applies.
            if (!multi)
                check.ItemCheck += (s, e) =>
                {
                    if (e.NewValue == CheckState.Checked)
                        foreach (int i in check.CheckedIndices)
                            if (i != e.Index) check.SetItemChecked(i, false);
                };
            if (edit)
            {
                var text = new TextBox();
                var add = new Button { Text = "Add", AutoSize = true };
                Table.Controls.Add(text, 0, 1);
                Table.Controls.Add(add, 1, 1);
                add.Click += (s, e) =>
                {
                    // Blank or whitespace-only text adds nothing; other text is trimmed before
                    // use.
                    if (text.Text.Trim().Length == 0) return;
                    T item = new T { Text = text.Text.Trim() };
                    // The new item goes into storage straight away and is checked, whether or not
                    // the dialog ends with OK.
                    storage.Add(item);
                    check.Items.Add(item, true);
                    text.Clear();
                };
            }
            // On OK the list is rebuilt from the checked items; on any other result it is left
            // unchanged.
            FormClosed += (s, e) =>
            {
                if (DialogResult != DialogResult.OK) return;
                list.Clear();
                foreach (T item in check.CheckedItems)
                    list.Add(item);
            };
        }
    }

    /// <summary>
    /// The schedule settings decide whether several categories may be checked and whether new ones
    /// may be added; the contact and resource forms follow the same pattern.
    /// </summary>
    internal class CategoryListForm : ListForm<Category>
    {
        internal CategoryListForm(C1Schedule schedule, List<Category> list)
            : base("Categories", schedule.DataStorage.CategoryStorage.Categories, list, schedule.Settings.AllowCategoriesMultiSelection, schedule.Settings.AllowCategoriesEditing) { }
    }

    internal class ContactListForm : ListForm<Contact>
    {
        internal ContactListForm(C1Schedule schedule, List<Contact> list)
            : base("Contacts", schedule.DataStorage.ContactStorage.Contacts, list, schedule.Settings.AllowContactsMultiSelection, schedule.Settings.AllowContactsEditing) { }
    }

    internal class ResourceListForm : ListForm<Resource>
    {
        internal ResourceListForm(C1Schedule schedule, List<Resource> list)
            : base("Resources", schedule.DataStorage.ResourceStorage.Resources, list, schedule.Settings.AllowResourcesMultiSelection, schedule.Settings.AllowResourcesEditing) { }
    }
}
