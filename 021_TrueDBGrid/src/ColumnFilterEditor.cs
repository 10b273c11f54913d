/*
 * Implements an owner-drawn list box that keeps a per-item check state, plus a filter that
 * combines a value filter and a text filter. The list box stores check states in a dictionary
 * keyed by the item object, and only non-unchecked items are kept in it. It draws a check glyph
 * beside each item and toggles state on a mouse click or the space bar. Typed characters run an
 * incremental search, and Alt+Up/Down jumps between checked items. The composite filter accepts a
 * value only when both inner filters accept it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Linq;

/// <summary>
/// The item height, the check-box hit area and the painted glyph all come from the same cached
/// glyph size. A padding of 3 pixels on each side keeps them in step.
/// </summary>
internal class CheckListBox : System.Windows.Forms.ListBox
{
    /// <summary>
    /// The bold font is created here and recreated on every font change. The height is computed
    /// last because it depends on ShowCheckBoxes and the current font.
    /// </summary>
    public CheckListBox()
    {
        this._stringFormat = new StringFormat();
        this._stringFormat.LineAlignment = StringAlignment.Center;
        this._stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
        this._fontBold = new Font(this.Font, FontStyle.Bold);
        this.IntegralHeight = false;
        ItemDrawMode = DrawMode.OwnerDrawFixed;
        this.updateItemHeight();
    }

    /// <summary>
    /// Only the bold font is disposed here. The shared StringFormat is left alone.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_isDisposed)
            return;
        if (disposing)
        {
            _fontBold.Dispose();
            _isDisposed = true;
        }
        base.Dispose(disposing);
    }

    [DefaultValue(DrawMode.OwnerDrawFixed)]
    public DrawMode ItemDrawMode
    {
        get
        {
            return base.DrawMode;
        }
        set
        {
            base.DrawMode = value;
        }
    }

    /// <summary>
    /// Turning this on or off changes the item height, since the padded check box may be taller
    /// than the text line.
    /// </summary>
    [DefaultValue(false)]
    public bool ShowCheckBoxes
    {
        get
        {
            return this._checkBoxes;
        }
        set
        {
            if (value != this._checkBoxes)
            {
                this._checkBoxes = value;
                this.updateItemHeight();
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// When set, checked items are painted with the bold font. This only has an effect while check
    /// boxes are shown.
    /// </summary>
    [DefaultValue(true)]
    public bool BoldCheckedItems
    {
        get
        {
            return this._threeState;
        }
        set
        {
            if (value != this._threeState)
            {
                this._threeState = value;
                this.Invalidate();
            }
        }
    }

    public bool IsChecked(string item)
    {
        return this.GetItemCheckState(item) == CheckState.Checked;
    }

    public bool IsCheckedAt(int index)
    {
        return this.GetCheckState(index) == CheckState.Checked;
    }

    public void SetChecked(int index, bool value)
    {
        this.SetCheckState(
            index,
            value ? CheckState.Checked : CheckState.Unchecked);
    }

    public CheckState GetCheckState(int index)
    {
        return this.GetItemCheckState(Items[index]);
    }

    /// <summary>
    /// Nothing happens if the state does not change, so no event is raised for a repeated value.
    /// The state is stored before ItemCheckChanged fires, so handlers already see the new value.
    /// Only this item's rectangle is repainted.
    /// </summary>
    public void SetCheckState(int index, CheckState value)
    {
        CheckState oldValue = this.GetCheckState(index);

        if (value != oldValue)
        {
            this.SetItemCheckState(Items[index], value);
            ItemCheckEventArgs e = new ItemCheckEventArgs(
                index,
                oldValue,
                value);
            this.OnItemCheck(e);

            Rectangle itemRect = GetItemRectangle(index);
            Invalidate(itemRect);
        }
    }

    /// <summary>
    /// Adds the dictionary keys as items and marks the entries whose value is true as checked.
    /// Items[i] is matched with keys[i], so this expects the list to be empty before the call. It
    /// also replaces all earlier check states.
    /// </summary>
    public void LoadCheckStates(Dictionary<string, bool> dic)
    {
        _itemsCheckState = new Dictionary<object, CheckState>();
        string[] keys = dic.Keys.ToArray();
        Items.AddRange(keys);
        for (int i = 0; i < dic.Count; i++)
        {
            if (dic[keys[i]])
                _itemsCheckState[Items[i]] = CheckState.Checked;
        }

        Invalidate();
    }

    public event ItemCheckHandler ItemCheckChanged;

    protected virtual new string GetItemText(object value)
    {
        return value.ToString();
    }

    /// <summary>
    /// A missing key gives default(CheckState), which is Unchecked, so any item that was never
    /// stored reads as unchecked. The dictionary is created here if it does not exist yet.
    /// </summary>
    protected virtual CheckState GetItemCheckState(object value)
    {
        if (_itemsCheckState == null)
            _itemsCheckState = new Dictionary<object, CheckState>();
        CheckState state = new CheckState();
        _itemsCheckState.TryGetValue(value, out state);
        return state;
    }

    /// <summary>
    /// Unchecked is stored by removing the key, which keeps the dictionary holding only checked and
    /// indeterminate items.
    /// </summary>
    protected virtual void SetItemCheckState(object value, CheckState state)
    {
        if (_itemsCheckState == null)
            _itemsCheckState = new Dictionary<object, CheckState>();
        if (state != CheckState.Unchecked)
            _itemsCheckState[value] = state;
        else
        {
            if (_itemsCheckState.ContainsKey(value))
                _itemsCheckState.Remove(value);
        }
    }

    protected virtual void OnItemCheck(ItemCheckEventArgs e)
    {
        if (this.ItemCheckChanged != null)
            this.ItemCheckChanged(this, e);
    }

    /// <summary>
    /// Indexes outside the item range are skipped, because the system can ask to draw with index -1
    /// when the list is empty. The text is shifted right by the padded check-box width, not the
    /// bare glyph width.
    /// </summary>
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        if (e.Index > -1 && e.Index < this.Items.Count)
        {
            object value = Items[e.Index];
            string text = GetItemText(value);
            CheckState checkState = GetItemCheckState(value);

            using (SolidBrush foreBrush = new SolidBrush(e.ForeColor))
            {
                e.DrawBackground();

                if (this.ShowCheckBoxes)
                {
                    Rectangle rectangle = this.getCheckBoxRect(e.Bounds, true);

                    drawCheckBox(e.Graphics, rectangle, checkState);

                    Rectangle bounds = e.Bounds;
                    bounds.X += rectangle.Width;
                    bounds.Width -= rectangle.Width;

                    Font font = CheckState.Checked == checkState && this.BoldCheckedItems
                        ? this._fontBold
                        : this.Font;
                    e.Graphics.DrawString(
                        text,
                        font,
                        foreBrush,
                        bounds,
                        _stringFormat);
                }
                else
                {
                    e.Graphics.DrawString(
                        text,
                        this.Font,
                        foreBrush,
                        e.Bounds,
                        this._stringFormat);
                }
            }
        }
    }

    protected override void OnFontChanged(EventArgs e)
    {
        this.updateItemHeight();
        this._fontBold?.Dispose();
        this._fontBold = new Font(this.Font, FontStyle.Bold);

        base.OnFontChanged(e);
    }

    /// <summary>
    /// Records the index only when a left press lands inside the selected item's check box.
    /// OnMouseUp then toggles only if the same item is still selected. This way a drag that ends on
    /// another item does not change its state.
    /// </summary>
    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        this._mouseDownIndex = -1;

        int selectedIndex = this.SelectedIndex;
        if (selectedIndex > -1 && this.ShowCheckBoxes && e.Button == MouseButtons.Left)
        {
            Rectangle itemRect = this.GetItemRectangle(selectedIndex);
            Rectangle checkBoxRect = this.getCheckBoxRect(itemRect, false);

            if (checkBoxRect.Contains(e.X, e.Y))
                this._mouseDownIndex = selectedIndex;
        }

        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        if (this.ShowCheckBoxes && e.Button == MouseButtons.Left
            && this.SelectedIndex == this._mouseDownIndex)
        {
            int selectedIndex = this.SelectedIndex;
            if (selectedIndex > -1)
            {
                Point point = new Point(e.X, e.Y);
                Rectangle itemRect = this.GetItemRectangle(selectedIndex);
                Rectangle checkBoxRect = this.getCheckBoxRect(itemRect, false);

                if (checkBoxRect.Contains(point))
                    this.SetChecked(selectedIndex, !this.IsCheckedAt(selectedIndex));
            }
        }

        base.OnMouseUp(e);
    }

    /// <summary>
    /// Search text builds up over key presses that come within 400 ms of each other. A longer pause
    /// or a control character starts a fresh search. For example, pressing 'a' then 'b' 200 ms
    /// apart searches for "ab". Space toggles the check only when no search is in progress, and
    /// every selected item gets the inverse of the focused item's state.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);
        if (DateTime.Now.Subtract(_lastTimePressedKey).TotalMilliseconds > SEARCH_TIMEOUT
           || e.KeyChar < 32)
            _searchingText = string.Empty;
        _lastTimePressedKey = DateTime.Now;
        if (!e.Handled)
        {
            if (e.KeyChar == ' ' && this.ShowCheckBoxes
                && this.SelectedItem != null && _searchingText.Length == 0)
            {
                bool check = !IsCheckedAt(this.SelectedIndex);
                foreach (int index in SelectedIndices)
                    this.SetChecked(index, check);
                e.Handled = true;
            }
            else if (e.KeyChar >= 32)
            {
                _searchingText += e.KeyChar;
                int index = getNextIndex();
                if (index >= 0)
                {
                    this.SelectedIndex = index;
                    e.Handled = true;
                }
            }
        }
    }

    /// <summary>
    /// Starts at the current selection and wraps around, so the selected item itself is tested
    /// first. Extending the search text therefore keeps the selection while it still matches. The
    /// match is a case-insensitive substring search, not a prefix search.
    /// </summary>
    private int getNextIndex()
    {
        int startIndex = Math.Max(0, this.SelectedIndex);

        for (int i = 0; i < Items.Count; i++)
        {
            int index = (startIndex + i) % Items.Count;
            if (Items[index].ToString().IndexOf(_searchingText, StringComparison.OrdinalIgnoreCase) > -1)
                return index;
        }

        return -1;
    }

    /// <summary>
    /// With Alt held, Up or Down moves to the nearest checked item above or below. The key counts
    /// as handled even when no checked item is found, so the selection stays put.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (ShowCheckBoxes && e.Modifiers == Keys.Alt)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    for (int i = this.SelectedIndex - 1; i >= 0; i--)
                    {
                        if (IsCheckedAt(i))
                        {
                            this.SelectedIndex = i;
                            break;
                        }
                    }
                    e.Handled = true;
                    break;
                case Keys.Down:
                    for (int i = this.SelectedIndex + 1; i < this.Items.Count; i++)
                    {
                        if (IsCheckedAt(i))
                        {
                            this.SelectedIndex = i;
                            break;
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }

        base.OnKeyDown(e);
    }

    /// <summary>
    /// For drawing, the glyph size is grown by 3 on each side, placed at the item's left edge and
    /// centered vertically. For hit testing it shrinks back to the glyph. Example: a 13x13 glyph in
    /// a 20-pixel item at Y=40 gives a 19x19 box at Y=40 and a hit area of 13x13 at (X+3, 43).
    /// </summary>
    private Rectangle getCheckBoxRect(Rectangle itemRect, bool isDraw)
    {
        Rectangle rect = new Rectangle(Point.Empty, getCheckBoxSize());

        rect.Inflate(3, 3);
        rect.X = itemRect.X;
        rect.Y = itemRect.Y + (itemRect.Height - rect.Height) / 2;

        if (!isDraw)
            rect.Inflate(-3, -3);

        return rect;
    }

    /// <summary>
    /// The check-box height is the glyph plus the 6 pixels of padding used by getCheckBoxRect. The
    /// height is never less than the font height.
    /// </summary>
    private void updateItemHeight()
    {
        this.ItemHeight = this.ShowCheckBoxes
            ? Math.Max(this.Font.Height, getCheckBoxSize().Height + 6)
            : this.Font.Height + 2;
    }

    /// <summary>
    /// Measured once and then shared by all instances through the static field. The renderer needs
    /// a Graphics, so a 1x1 bitmap supplies one. Without visual styles a fixed 13x13 is used.
    /// </summary>
    private static Size getCheckBoxSize()
    {
        if (_checkBoxSize.IsEmpty)
        {
            if (Application.RenderWithVisualStyles)
            {
                using (Bitmap image = new Bitmap(1, 1))
                {
                  using (Graphics graphics = Graphics.FromImage(image))
                    _checkBoxSize = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.CheckedNormal);
                }
            }
            else
                _checkBoxSize = new Size(13, 13);
        }

        return _checkBoxSize;
    }

    /// <summary>
    /// The visual-styles branch reads _checkBoxSize directly. It relies on getCheckBoxRect having
    /// already filled that field during the same paint. The glyph is centered inside the padded
    /// rectangle. In classic style, Indeterminate is drawn with the Inactive button state.
    /// </summary>
    private static void drawCheckBox(Graphics gfx, Rectangle rect, CheckState state)
    {
        if (Application.RenderWithVisualStyles)
        {
            CheckBoxState checkedState = state == CheckState.Checked
                ? CheckBoxState.CheckedNormal
                : (state == CheckState.Unchecked
                    ? CheckBoxState.UncheckedNormal
                    : CheckBoxState.MixedNormal);
            rect.Offset((rect.Width - _checkBoxSize.Width) / 2, (rect.Height - _checkBoxSize.Height) / 2);
            CheckBoxRenderer.DrawCheckBox(
                gfx,
                rect.Location,
                checkedState);
        }
        else
        {
            ButtonState buttonState = ButtonState.Normal;
            if (state == CheckState.Checked)
                buttonState = ButtonState.Checked;
            if (state == CheckState.Indeterminate)
                buttonState = ButtonState.Inactive;

            ControlPaint.DrawCheckBox(
                gfx,
                rect,
                buttonState);
        }
    }

    private static Size _checkBoxSize = Size.Empty;

    private StringFormat _stringFormat;
    private bool _isDisposed;
    private int _mouseDownIndex;
    private bool _checkBoxes = false;
    private bool _threeState = true;
    private string _searchingText = string.Empty;
    private Font _fontBold;
    private DateTime _lastTimePressedKey;
    private Dictionary<object, CheckState> _itemsCheckState;
    private const int SEARCH_TIMEOUT = 400;
}

/// <summary>
/// Carries the item index and the state before and after a change made through SetCheckState.
/// </summary>
internal class ItemCheckEventArgs : EventArgs
{
    public readonly CheckState PreviousState;
    public readonly CheckState NewState;
    public readonly int Index;

    public ItemCheckEventArgs(int index, CheckState currentValue, CheckState newValue)
    {
        this.Index = index;
        this.PreviousState = currentValue;
        this.NewState = newValue;
    }
}

/// <summary>
/// Acts as an active filter when either inner filter is active. Values are loaded only into the
/// value filter, and filter text is formatted only by the text filter.
/// </summary>
internal class CompositeFilter : FilterBase
{
    public ValueFilter PrimaryFilter
    {
        get { return this._columnValueFilter; }
        internal set { this._columnValueFilter = value; }
    }

    public TextFilter SecondaryFilter
    {
        get { return this._columnNameFilter; }
        internal set { this._columnNameFilter = value; }
    }

    public bool HasFilter
    {
        get
        {
            return this._columnValueFilter.HasFilter || this._columnNameFilter.HasFilter;
        }
    }

    public void ClearFilters()
    {
        this._columnValueFilter.ClearFilters();
        this._columnNameFilter.ClearFilters();
    }

    public bool Matches(object value)
    {
        return this._columnValueFilter.Matches(value) && this._columnNameFilter.Matches(value);
    }

    public FilterEditor CreateEditor()
    {
        return new C1.Win.TrueDBGrid.ColumnFilterEditor();
    }

    public void LoadValues(List<object> values)
    {
        this._columnValueFilter.LoadValues(values);
    }

    public bool PrimaryActive
    {
        get { return this._columnValueFilter.HasFilter; }
    }

    public bool SecondaryActive
    {
        get { return this._columnNameFilter.HasFilter; }
    }

    public string FormatFilter(string name, Type type, string format)
    {
        return this._columnNameFilter.FormatFilter(name, type, format);
    }

    private ValueFilter _columnValueFilter = new ValueFilter();
    private TextFilter _columnNameFilter = new TextFilter();
}
