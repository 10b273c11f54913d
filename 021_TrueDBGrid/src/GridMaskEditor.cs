/*
 * Hosts a masked text box as an in-cell grid editor. C1EditorInitialize loads the cell value and
 * style settings, and C1EditorUpdateBounds places the box. UpdateLayout then sizes the native text
 * rectangle, aligns the text vertically and, when expandOnOverflow is set, grows the box up or
 * down inside parentBounds. Date values are rendered through whichever date pattern the edit mask
 * accepts furthest. The mouse handlers share the dragSelection fields to drag out selected text,
 * and static key helpers decide which keys end editing for this box and for date-picker and combo
 * editors.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using C1.Util.Win;

internal class GridMaskEditor : MaskedTextBox
{
    /// <summary>
    /// Win32 thin-border window style bit; UpdateLayout adds it only while the box has grown past
    /// its cell, and C1EditorUpdateBounds removes it.
    /// </summary>
    const int WS_BORDER = 0x00800000;

    /// <summary>
    /// Raised while C1EditorInitialize runs, so OnTextChanged skips both its base call and the
    /// relayout for the text set there.
    /// </summary>
    bool isInitializing;
    private ContentAlignment contentAlignment = ContentAlignment.TopLeft;
    /// <summary>
    /// When true, UpdateLayout enlarges the editor vertically if its text is taller than the cell
    /// bounds.
    /// </summary>
    internal bool expandOnOverflow;
    internal bool dragEnabled;
    internal bool isDragging;
    /// <summary>
    /// Selection range recorded by OnMouseMove while the pointer is over selected text; OnMouseDown
    /// arms isDragging only over this range, and OnMouseUp clears it.
    /// </summary>
    internal int dragSelectionStart;
    internal int dragSelectionLength;
    /// <summary>
    /// Area the editor may grow into; UpdateLayout measures the free space above and below the cell
    /// against its top and bottom.
    /// </summary>
    internal Rectangle parentBounds = Rectangle.Empty;
    /// <summary>
    /// Cell rectangle stored by C1EditorUpdateBounds; UpdateLayout starts from it on every call, so
    /// growth never compounds across calls.
    /// </summary>
    Rectangle editorBounds = Rectangle.Empty;
    /// <summary>
    /// When set, Left or Right with the whole text selected ends editing, and a fresh UpdateLayout
    /// extends the selection length to the text length.
    /// </summary>
    internal bool endOnArrowsWhenAllSelected;
    internal bool acceptTab;
    internal bool acceptShiftTab;
    /// <summary>
    /// Separate masked box used by C1EditorFormat, so formatting a value leaves this editor's own
    /// text and selection unchanged.
    /// </summary>
    MaskedTextBox formatBox;
    internal GridMaskEditor() : base()
    {
        // Starts hidden, borderless and zero-sized until C1EditorUpdateBounds gives it a cell
        // rectangle.
        Visible = false;
        BorderStyle = BorderStyle.None;
        formatBox = new MaskedTextBox();
        formatBox.c = ' ';
        Size = new Size(0, 0);
    }

    internal bool SuppressLayout {get {return suppressLayout;}  private set {suppressLayout = value;}}
    bool suppressLayout;

    /// <summary>
    /// Picks a string for a date that fits the mask. With no mask, format is applied directly.
    /// Otherwise the explicit format is tried first, then every date pattern of the current
    /// culture. The candidate whose VerifyString succeeds with the largest test position wins. A
    /// later pattern must beat it strictly, so the explicit format wins ties. If no candidate
    /// verifies, value.ToString() is returned.
    /// </summary>
    string FormatDateForMask(DateTime value, string mask, string format)
    {
        if (string.IsNullOrEmpty(mask))
        {
            return value.ToString(format);
        }
        List<string> patterns = new List<string>();
        if (!string.IsNullOrEmpty(format))
        {
            patterns.Add(format);
        }
        DateTimeFormatInfo dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
        patterns.AddRange(dateFormat.GetAllDateTimePatterns());
        MaskedTextProvider provider = new MaskedTextProvider(mask);
        int bestPosition = -1;
        string result = value.ToString();
        foreach (string pattern in patterns)
        {
            // A pattern that throws while formatting is skipped instead of ending the search.
            try
            {
                int testPosition;
                MaskedTextResultHint hint;
                string candidate;
                DateTime date = value;
                candidate = date.ToString(pattern);
                if (provider.VerifyString(candidate, out testPosition, out hint) && testPosition > bestPosition)
                {
                    bestPosition = testPosition;
                    result = candidate;
                }
            }
            catch (FormatException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Sizes the editor from editorBounds and the current line count, then sets the native text
    /// rectangle. keepSelection is true after text changes, so typing does not reselect the text.
    /// </summary>
    void UpdateLayout(bool keepSelection = false)
    {
        Rectangle bounds = editorBounds;
        int lineCount = base.e;
        int lineHeight = (int)Math.Round( (double)Font.GetHeight());
        // Adds one pixel per line to the rounded font height; for example, 3 lines at height 13
        // give 3*13+3 = 42 pixels.
        int textHeight = lineCount * lineHeight + lineCount;
        int rectWidth = bounds.Width - 2;
        if (expandOnOverflow && textHeight > bounds.Height)
        {
            // Space available if the box grows upward (ending at the cell bottom) or downward
            // (starting at the cell top). Example: a cell at 100..120 in a parent at 0..150 gives
            // 120 up and 50 down. The box then grows up to min(42+2, 120) = 44 pixels, with its
            // top at 120-44 = 76.
            int spaceUp = editorBounds.Bottom - parentBounds.Top;
            int spaceDown = parentBounds.Bottom - editorBounds.Top;
            bool growUp = spaceUp > spaceDown;
            int newHeight;
            if (spaceUp > spaceDown)
            {
                newHeight = Math.Min(textHeight + 2, spaceUp);
            }
            else
            {
                newHeight = Math.Min(textHeight + 2, spaceDown);
            }
            bounds.Height = newHeight;
            Point location = editorBounds.Location;
            if (growUp)
            {
                location.Y = editorBounds.Bottom - newHeight;
                bounds.Location = location;
            }
            // A grown box gets the border style if it lacks it, and in that case the text
            // rectangle narrows to the width minus 5.
            int style = Win32.GetWindowLong(Handle, Win32.GWL_STYLE);
            if ((style & WS_BORDER) == 0)
            {
                rectWidth = bounds.Width - 5;
                style |= WS_BORDER;
                Win32.SetWindowLong(Handle, Win32.GWL_STYLE, style);
            }
        }
        else
        {
            // Inside the cell the border is removed; if the text still does not fit, Multiline is
            // switched off with SuppressLayout raised during the change.
            int style = Win32.GetWindowLong(Handle, Win32.GWL_STYLE);
            if ((style & WS_BORDER) != 0)
            {
                style &= ~WS_BORDER;
                Win32.SetWindowLong(Handle, Win32.GWL_STYLE, style);
            }
            if (textHeight > bounds.Height)
            {
                SuppressLayout = true;
                Multiline = false;
                SuppressLayout = false;
            }
        }
        Location = bounds.Location;
        Size = bounds.Size;
        // The text rectangle starts 2 pixels in from the left and spans the full height; extra is
        // the height left over for vertical alignment.
        Win32.RECT rect = new Win32.RECT(2, 0, rectWidth, bounds.Height);
        int extra = rect.Height - textHeight;
        // Middle alignments shift the rectangle down by half the spare height and bottom
        // alignments by all of it: for a 30-pixel box with 14 pixels of text, that is 8 or 16.
        // When the text is taller, extra is not positive and the rectangle stays at the top, as it
        // does for top alignments.
        switch (contentAlignment)
        {
            case System.Drawing.ContentAlignment.MiddleLeft:
            case System.Drawing.ContentAlignment.MiddleCenter:
            case System.Drawing.ContentAlignment.MiddleRight:
                if (extra > 0)
                {
                    rect.Offset(0, extra / 2);
                }
                break;
            case System.Drawing.ContentAlignment.BottomLeft:
            case System.Drawing.ContentAlignment.BottomCenter:
            case System.Drawing.ContentAlignment.BottomRight:
                if (extra > 0)
                {
                    rect.Offset(0, extra);
                }
                break;
        }
        // EM_SETRECT hands the rectangle to the native edit control, which draws text only inside
        // it.
        Win32.SendMessageRect(Handle, Win32.EM_SETRECT, IntPtr.Zero, ref rect);
        // The selection is extended only on a fresh layout with text present; ScrollToCaret then
        // brings the caret into view.
        if (this.TextLength > 0 && this.endOnArrowsWhenAllSelected && !keepSelection)
        {
            SelectionLength = this.TextLength;
        }
        ScrollToCaret();
    }

    /// <summary>
    /// During initialization the event is swallowed entirely, so handlers see no change for the
    /// initial text; afterwards each change relays out the box while keeping the user's selection.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
        if (!isInitializing)
        {
            base.OnTextChanged(e);
            UpdateLayout(true);
        }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        // Each time the editor is shown, f() is called and then a full layout runs without
        // keepSelection, so the select-all rule applies.
        if (Visible)
        {
            f();
            UpdateLayout(false);
        }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);
        if (e.Handled)
        {
            return;
        }
        // Enter, Escape and Tab characters are marked handled, so the box does not take them as
        // text; one further character code is swallowed the same way.
        if (e.KeyChar == '\r' || e.KeyChar == (char)27 || e.KeyChar == '\t')
        {
            e.Handled = true;
        }
        if (e.KeyChar == (char)9787)
        {
            e.Handled = true;
        }
    }

    protected override bool IsInputKey(Keys keyData)
    {
        // Tab with any mix of Shift, Control and Alt counts as an input key, so it reaches the key
        // events instead of moving focus.
        if ((keyData & ~(Keys.Shift | Keys.Control | Keys.Alt)) == (Keys.Tab))
        {
            return true;
        }
        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// True only when dragging is enabled, length is positive and the character index under the
    /// pointer lies within start..start+length inclusive; for example, start 2 and length 3 accept
    /// indices 2 through 5.
    /// </summary>
    bool IsMouseOverSelection(int start, int length)
    {
        if (dragEnabled)
        {
            Point mouse = Control.MousePosition;
            mouse = PointToClient(mouse);
            // charIndex is the low word of l's result for the pointer in client coordinates.
            int charIndex = Win32.LOWORD(l(mouse));
            int end = start + length;
            if (length > 0 && charIndex >= start && charIndex <= end)
            {
                return true;
            }
        }
        return false;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        // Arms a drag only when the press lands on the range that OnMouseMove last recorded.
        if (IsMouseOverSelection(dragSelectionStart, dragSelectionLength))
        {
            isDragging = true;
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        // The first move after an armed press restores the recorded range, disarms, and starts a
        // copy-or-move drag of that text. Resetting isDragging before DoDragDrop keeps the next
        // move from starting another drag.
        if (isDragging)
        {
            SelectionStart = dragSelectionStart;
            SelectionLength = dragSelectionLength;
            isDragging = false;
            DoDragDrop(SelectedText, DragDropEffects.Copy | DragDropEffects.Move);
        }
        else
        {
            // Without an armed drag, hovering over the selection records it and shows the default
            // arrow cursor; elsewhere the I-beam returns and the record is cleared.
            if (IsMouseOverSelection(SelectionStart, SelectionLength))
            {
                dragSelectionStart = SelectionStart;
                dragSelectionLength = SelectionLength;
                Cursor = System.Windows.Forms.Cursors.Default;
            }
            else
            {
                this.Cursor = System.Windows.Forms.Cursors.IBeam;
                dragSelectionStart = dragSelectionLength = 0;
            }
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // Releasing the button ends any armed drag and clears the recorded range.
        dragSelectionStart = dragSelectionLength = 0;
        isDragging = false;
    }

    /// <summary>
    /// Prepares the editor for a cell value from the ea settings. isInitializing is raised first
    /// and cleared last, so the text assignments here cause no relayout. The EditMask setting is
    /// assigned to a and to formatBox.a before any text is set.
    /// </summary>
    public void C1EditorInitialize(object value, IDictionary ea)
    {
        isInitializing = true;
        TabStop = false;
        Visible = false;
        AutoSize = false;
        AcceptsReturn = true;
        a = (string)CellEditor.Get(ea, "EditMask", "");
        formatBox.a = a;
        string format = (string)CellEditor.Get(ea, "Format", "");
        // DateTime values go through FormatDateForMask with the Format setting; any other value is
        // passed to d as its string, with null becoming an empty string.
        if (value is DateTime)
        {
            Text = FormatDateForMask((DateTime)value, a, format);
        }
        else
        {
            d(value != null ? value.ToString(): "");
        }
        Multiline = true;
        // Colors are forced fully opaque by replacing their alpha with 255.
        BackColor = System.Drawing.Color.FromArgb(255, (Color)CellEditor.Get(ea, "BackColor", BackColor));
        ForeColor = System.Drawing.Color.FromArgb(255, (Color)CellEditor.Get(ea, "ForeColor", ForeColor));
        Font = (Font)CellEditor.Get(ea, "Font", this.Font);
        this.ReadOnly = (bool)CellEditor.Get(ea, "ReadOnly", false);
        MaxLength = (int)CellEditor.Get(ea, "MaxLength", 0);
        WordWrap = (bool)CellEditor.Get(ea, "WordWrap", true);
        contentAlignment = (ContentAlignment)CellEditor.Get(ea, "ContentAlignment", ContentAlignment.TopLeft);
        endOnArrowsWhenAllSelected = (bool)CellEditor.Get(ea, "EndOnArrowsWhenAllSelected", false);
        acceptTab = (bool)CellEditor.Get(ea, "AcceptTab", false);
        acceptShiftTab = (bool)CellEditor.Get(ea, "AcceptShiftTab", false);
        // Horizontal alignment follows the column of contentAlignment, so MiddleRight gives Right;
        // vertical placement is left to UpdateLayout.
        if (contentAlignment == System.Drawing.ContentAlignment.TopLeft || contentAlignment == System.Drawing.ContentAlignment.MiddleLeft || contentAlignment == System.Drawing.ContentAlignment.BottomLeft)
        {
            TextAlign = HorizontalAlignment.Left;
        }
        if (contentAlignment == ContentAlignment.TopCenter || contentAlignment == ContentAlignment.MiddleCenter || contentAlignment == ContentAlignment.BottomCenter)
        {
            TextAlign = HorizontalAlignment.Center;
        }
        if (contentAlignment == System.Drawing.ContentAlignment.TopRight || contentAlignment == System.Drawing.ContentAlignment.MiddleRight || contentAlignment == System.Drawing.ContentAlignment.BottomRight)
        {
            TextAlign = HorizontalAlignment.Right;
        }
        isInitializing = false;
    }

    public object C1EditorGetValue()
    {
        return base.b;
    }

    /// <summary>
    /// value must not be null, since ToString is called on it.
    /// </summary>
    public void C1EditorSetValue(object value)
    {
        Text = value.ToString();
    }

    /// <summary>
    /// Reports no drop-down or modal editing style.
    /// </summary>
    public UITypeEditorEditStyle C1EditorGetStyle()
    {
        return UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// The value counts as valid only when every required mask position has been filled.
    /// </summary>
    public bool C1EditorValueIsValid()
    {
        return this.MaskCompleted;
    }

    /// <summary>
    /// Places the editor in cell rectangle r without a border, with a text rectangle 2 pixels in
    /// and 5 pixels narrower. It stores r as editorBounds, the base for later UpdateLayout calls.
    /// </summary>
    public void C1EditorUpdateBounds(Rectangle r)
    {
        int style = Win32.GetWindowLong(Handle, Win32.GWL_STYLE);
        if ((style & WS_BORDER) != 0)
        {
            style &= ~WS_BORDER;
            Win32.SetWindowLong(this.Handle, Win32.GWL_STYLE, style);
        }
        Bounds = r;
        Win32.RECT rect = new Win32.RECT(2, 0, r.Width - 5, r.Height);
        Win32.SendMessageRect(this.Handle, Win32.EM_SETRECT, IntPtr.Zero, ref rect);
        editorBounds = r;
    }

    /// <summary>
    /// Delegates to ShouldFinishOnKey with this editor's EndOnArrowsWhenAllSelected setting.
    /// </summary>
    public bool C1EditorKeyDownFinishEdit(KeyEventArgs e)
    {
        return ShouldFinishOnKey(this, e, endOnArrowsWhenAllSelected);
    }

    /// <summary>
    /// Runs val's string through the hidden box with the given mask and returns the resulting Text.
    /// The mask stays assigned to formatBox afterwards, and val must not be null.
    /// </summary>
    public string C1EditorFormat(object val, string mask)
    {
        formatBox.a = mask;
        formatBox.Text = val.ToString();
        return formatBox.Text;
    }

    /// <summary>
    /// Decides whether a key should end editing of textBox. Escape, PageUp, PageDown and Tab always
    /// do; Home, End and unlisted keys never do.
    /// </summary>
    internal static bool ShouldFinishOnKey(TextBox textBox, KeyEventArgs e, bool endOnAllSelected)
    {
        bool finish = false;
        int lineCount;
        int start = textBox.SelectionStart;
        int length = textBox.SelectionLength;
        int textLength = textBox.TextLength;
        bool shift = (e.KeyData & Keys.Shift) != 0;
        // Unshifted Right ends editing when the caret is past the last character (start 3 in
        // "abc", since 3 > 2; empty text always qualifies) or when endOnAllSelected is set and the
        // whole text is selected. Left mirrors this at position 0 with nothing selected.
        switch (e.KeyCode)
        {
            case System.Windows.Forms.Keys.Right:
                if (!shift)
                {
                    if (start > textLength - 1)
                    {
                        finish = true;
                    }
                    else if (endOnAllSelected && length == textLength)
                    {
                        finish = true;
                    }
                }
                break;
            case System.Windows.Forms.Keys.Left:
                if (!shift)
                {
                    if (start == 0 && length == 0)
                    {
                        finish = true;
                    }
                    else if (endOnAllSelected && length == textLength)
                    {
                        finish = true;
                    }
                }
                break;
            case System.Windows.Forms.Keys.Escape:
                finish = true;
                break;
            // Down ends editing only when EM_LINEFROMCHAR places the caret on the last of the
            // EM_GETLINECOUNT lines, and Up only on the first line, so the arrows first move
            // between the lines of multiline text.
            case Keys.Down:
                lineCount = Win32.SendMessage(textBox.Handle, Win32.EM_GETLINECOUNT, IntPtr.Zero, IntPtr.Zero);
                finish = Win32.SendMessage(textBox.Handle, Win32.EM_LINEFROMCHAR, new IntPtr(textBox.SelectionStart), IntPtr.Zero) >= lineCount - 1;
                break;
            case Keys.Up:
                finish = Win32.SendMessage(textBox.Handle, Win32.EM_LINEFROMCHAR, new IntPtr(textBox.SelectionStart), IntPtr.Zero) == 0;
                break;
            case Keys.PageUp:
                finish = true;
                break;
            case Keys.PageDown:
                finish = true;
                break;
            case Keys.Tab:
                finish = true;
                break;
            case Keys.End:
                break;
            case Keys.Home:
                break;
        }
        return finish;
    }

    /// <summary>
    /// Tab and Return flip ShowUpDown twice, which leaves it as it was, and return true; Escape is
    /// marked handled and also returns true. Other keys return false.
    /// </summary>
    internal static bool HandleDateTimePickerKey(DateTimePicker picker, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case System.Windows.Forms.Keys.Tab:
            case System.Windows.Forms.Keys.Return:
                picker.ShowUpDown = !picker.ShowUpDown;
                picker.ShowUpDown = !picker.ShowUpDown;
                return true;
            case System.Windows.Forms.Keys.Escape:
                e.Handled = true;
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when a key should leave the combo editor: Tab, PageUp, PageDown, unmodified
    /// Return, and Escape, which is also marked handled. Left and Right always qualify in a
    /// DropDownList, which has no editable text; otherwise they qualify only at the matching text
    /// edge with nothing selected.
    /// </summary>
    internal static bool IsComboNavigationKey(ComboBox comboBox, KeyEventArgs e)
    {
        bool isDropDownList = comboBox.DropDownStyle == ComboBoxStyle.DropDownList;
        int start = comboBox.SelectionStart;
        int length = comboBox.SelectionLength;

        switch (e.KeyCode)
        {
            case Keys.Tab:
            case Keys.PageUp:
            case Keys.PageDown:
                return true;
            case Keys.Return:
                return e.Modifiers == Keys.None;
            case Keys.Escape:
                e.Handled = true;
                return true;
            case Keys.Left:
                if (isDropDownList)
                {
                    return true;
                }
                if (start == 0 && length == 0)
                {
                    return true;
                }
                break;
            case Keys.Right:
                if (isDropDownList)
                {
                    return true;
                }
                if (start >= comboBox.Text.Length && length == 0)
                {
                    return true;
                }
                break;
        }
        return false;
    }
}
