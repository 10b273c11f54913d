// The cell editors' host and helpers: the masked text box the grid's masked editor derives from, the
// attribute reader the editors use, the combo drop-down and its items (missing from the part).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.BaseGrid;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

/// <summary>Reads an editor attribute, with a default when it is missing.</summary>
internal static class CellEditor
{
    /// <summary>
    /// Returns the stored value only when the dictionary exists, contains the key and maps it to a
    /// non-null value. A null dictionary, a missing key and a key mapped to null all give the
    /// default.
    /// </summary>
    internal static object Get(IDictionary attributes, string key, object defaultValue)
    {
        return attributes != null && attributes.Contains(key) && attributes[key] != null ? attributes[key] : defaultValue;
    }
}

/// <summary>
/// The grid's text box with an edit mask: typed characters go through a MaskedTextProvider, so the
/// text always fits the mask (the WinForms MaskedTextBox is not a TextBox, which the editor needs).
/// </summary>
internal class MaskedTextBox : TextBox
{
    /// <summary>
    /// Null while no mask is set. Every member checks it and falls back to plain TextBox behaviour,
    /// so a box without a mask takes any text.
    /// </summary>
    private MaskedTextProvider provider;
    private char promptChar = '_';
    /// <summary>
    /// True while this class writes Text itself. OnTextChanged then skips the provider, so the
    /// display string, prompt characters included, is not parsed back into the mask a second time.
    /// </summary>
    private bool applying;

    /// <summary>The edit mask (empty: plain text).</summary>
    internal string a
    {
        get => provider?.Mask ?? string.Empty;
        set
        {
            // Prompt characters are accepted as input and no password character is used. Input is
            // not restricted to ASCII. A null or empty mask drops the provider altogether.
            provider = string.IsNullOrEmpty(value) ? null : new MaskedTextProvider(value, System.Globalization.CultureInfo.CurrentCulture, true, promptChar, '\0', false);
            // Runs the current text through the new mask, so the shown text takes the new mask's
            // layout straight away.
            if (provider != null)
                d(Text);
        }
    }

    /// <summary>Whether the text fills the mask's required positions.</summary>
    internal bool MaskCompleted => provider == null || provider.MaskCompleted;

    /// <summary>The value: the text as the mask formats it.</summary>
    internal string b => provider == null ? Text : provider.ToString(false, true);

    /// <summary>The prompt character of empty mask positions.</summary>
    internal char c
    {
        get => promptChar;
        // The provider keeps its own prompt character, so it is updated here too. A mask set later
        // picks up promptChar in its constructor.
        set
        {
            promptChar = value;
            if (provider != null)
                provider.PromptChar = value;
        }
    }

    /// <summary>Sets the text through the mask.</summary>
    internal void d(string text)
    {
        // Without a mask the text is taken exactly as given.
        if (provider == null)
        {
            Text = text;
            return;
        }
        // Set parses the text into the mask's positions, and null is treated as an empty string.
        // The box then shows the provider's display form rather than the raw text.
        provider.Set(text ?? string.Empty);
        // The guard must be raised before Text is written, or OnTextChanged would call Set again
        // with the display string.
        applying = true;
        Text = provider.ToDisplayString();
        applying = false;
    }

    /// <summary>Number of lines of the text.</summary>
    internal int e => Math.Max(1, GetLineFromCharIndex(TextLength) + 1);

    /// <summary>Prepares the box when it is shown: the caret goes to the first mask position.</summary>
    internal void f()
    {
        // Acts only with a mask and some text. FindEditPositionFrom(0, true) gives the first
        // editable position, and a negative result (no editable position) leaves the caret at 0.
        if (provider != null && TextLength > 0)
        {
            int pos = provider.FindEditPositionFrom(0, true);
            SelectionStart = pos < 0 ? 0 : pos;
        }
    }

    /// <summary>The character index nearest to a point (low word) of the box.</summary>
    internal int l(Point p) => GetCharIndexFromPosition(p);

    /// <summary>
    /// With a mask, printable keys and backspace are applied to the provider and marked Handled, so
    /// the TextBox never inserts them itself. Other control keys, and every key in read-only mode
    /// or without a mask, go to the base class.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        if (provider != null && !char.IsControl(e.KeyChar) && !ReadOnly)
        {
            int pos = SelectionStart;
            // A selection is removed first so the typed character replaces it. RemoveAt takes an
            // inclusive start and end, so start 2 with length 3 removes positions 2 to 4.
            if (SelectionLength > 0)
                provider.RemoveAt(pos, pos + SelectionLength - 1);
            // Skips literal positions forward, so typing over a literal fills the next editable
            // slot. A negative result means no slot is left.
            pos = provider.FindEditPositionFrom(pos, true);
            // Replace fails for a character the mask rejects at that position. The text then stays
            // as it was, but the key is still swallowed.
            if (pos >= 0 && provider.Replace(e.KeyChar, pos))
            {
                applying = true;
                Text = provider.ToDisplayString();
                applying = false;
                // The caret moves to the editable position after the one just filled, or to the
                // end of the text when none is left.
                int next = provider.FindEditPositionFrom(pos + 1, true);
                SelectionStart = next < 0 ? TextLength : next;
                // Raised again after the caret has moved, so handlers see both the new text and
                // the final caret position.
                base.OnTextChanged(EventArgs.Empty);
            }
            e.Handled = true;
            return;
        }
        if (provider != null && e.KeyChar == '\b' && !ReadOnly)
        {
            // Without a selection, backspace removes the character before the caret. At the start,
            // pos is -1 and nothing is removed.
            int pos = SelectionLength > 0 ? SelectionStart : SelectionStart - 1;
            if (pos >= 0)
            {
                // Removes either the selected range or the single character. For example, caret 4
                // with no selection removes position 3, and later characters move down within the
                // mask.
                provider.RemoveAt(pos, SelectionLength > 0 ? pos + SelectionLength - 1 : pos);
                applying = true;
                Text = provider.ToDisplayString();
                applying = false;
                SelectionStart = pos;
                base.OnTextChanged(EventArgs.Empty);
            }
            e.Handled = true;
            return;
        }
        base.OnKeyPress(e);
    }

    /// <summary>
    /// Text set from outside the key handling (code, paste, the base class) is re-parsed through
    /// the provider. The box is rewritten only when the display form differs, and the applying flag
    /// keeps that rewrite from recursing.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
        if (provider != null && !applying)
        {
            provider.Set(Text);
            string shown = provider.ToDisplayString();
            if (shown != Text)
            {
                applying = true;
                Text = shown;
                applying = false;
            }
        }
        base.OnTextChanged(e);
    }
}

namespace C1.Win.TrueDBGrid.BaseGrid
{
    /// <summary>The open cell editor (masked text or date): what the view reads and sets while editing.</summary>
    internal class CellEditorHost
    {
        /// <summary>
        /// Exactly one of mask and date is non-null for each host, as the factory methods create
        /// it. Control picks whichever is set, and every member branches on mask != null.
        /// </summary>
        private readonly View view;
        private readonly GridMaskEditor mask;
        private readonly C1InputDate date;
        private Control Control => (Control)mask ?? date;

        /// <summary>
        /// Forwards the editor's key, text and leave events to the view. A date editor also
        /// forwards ValueChanged as a text change.
        /// </summary>
        private CellEditorHost(View view, GridMaskEditor mask, C1InputDate date)
        {
            this.view = view;
            this.mask = mask;
            this.date = date;
            Control.KeyDown += OnKeyDown;
            Control.TextChanged += OnTextChanged;
            Control.Leave += OnLeave;
            if (date != null)
                date.ValueChanged += OnTextChanged;
        }

        /// <summary>
        /// There is one host per editor and view. It is kept in the editor's Tag and reused when it
        /// belongs to the same view; otherwise a new host is attached in its place.
        /// </summary>
        internal static CellEditorHost ForMask(View view, GridMaskEditor editor)
        {
            return editor.Tag is CellEditorHost host && host.view == view ? host : Attach(new CellEditorHost(view, editor, null));
        }

        internal static CellEditorHost ForDate(View view, C1InputDate editor)
        {
            return editor.Tag is CellEditorHost host && host.view == view ? host : Attach(new CellEditorHost(view, null, editor));
        }

        /// <summary>
        /// An older host stored on the same control is detached first, so its handlers stop
        /// forwarding events to the previous view.
        /// </summary>
        private static CellEditorHost Attach(CellEditorHost host)
        {
            if (host.Control.Tag is CellEditorHost old)
                old.Detach();
            host.Control.Tag = host;
            return host;
        }

        /// <summary>
        /// Unhooks exactly the handlers the constructor added, including ValueChanged for a date
        /// editor.
        /// </summary>
        private void Detach()
        {
            Control.KeyDown -= OnKeyDown;
            Control.TextChanged -= OnTextChanged;
            Control.Leave -= OnLeave;
            if (date != null)
                date.ValueChanged -= OnTextChanged;
        }

        /// <summary>
        /// Each handler passes its event straight to the view; the host keeps no edit state of its
        /// own.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e) => view.OnEditorKeyDown(e);
        private void OnTextChanged(object sender, EventArgs e) => view.OnEditorTextChanged();
        private void OnLeave(object sender, EventArgs e) => view.OnEditorLeave();

        internal void Initialize(object value, IDictionary attributes)
        {
            if (mask != null)
                mask.C1EditorInitialize(value, attributes);
            else
                date.C1EditorInitialize(value, attributes);
        }

        internal void UpdateBounds(Rectangle r)
        {
            if (mask != null)
                mask.C1EditorUpdateBounds(r);
            else
                date.C1EditorUpdateBounds(r);
        }

        /// <summary>
        /// BringToFront puts the editor above its sibling controls, so it is visible over the cell
        /// before it takes focus.
        /// </summary>
        internal void Show(bool focus)
        {
            Control.Visible = true;
            Control.BringToFront();
            if (focus)
                Control.Focus();
        }

        /// <summary>
        /// Selection applies only to the masked editor; the date editor just receives focus.
        /// </summary>
        internal void Focus(bool select)
        {
            Control.Focus();
            if (select)
                SelectAll();
        }

        internal bool Focused => Control.Focused;

        internal bool IsValid => mask != null ? mask.C1EditorValueIsValid() : date.C1EditorValueIsValid();

        internal bool FinishesOn(KeyEventArgs e) => mask != null ? mask.C1EditorKeyDownFinishEdit(e) : date.C1EditorKeyDownFinishEdit(e);

        internal string Text
        {
            get => Control.Text;
            set
            {
                // Masked text goes through the mask. For the date editor, text that parses as a
                // date sets Value; any other text is passed to TypeChar one character at a time.
                if (mask != null)
                    mask.d(value);
                else if (DateTime.TryParse(value, out DateTime d))
                    date.Value = d;
                else
                    foreach (char c in value)
                        date.TypeChar(c);
            }
        }

        /// <summary>
        /// Returns the same value as Text.
        /// </summary>
        internal string t => Text;

        internal int SelectionStart
        {
            // The date editor exposes no caret here, so reads give 0 and writes are ignored.
            get => mask?.SelectionStart ?? 0;
            set
            {
                if (mask != null)
                    mask.SelectionStart = value;
            }
        }

        internal int SelectionLength
        {
            get => mask?.SelectionLength ?? 0;
            set
            {
                if (mask != null)
                    mask.SelectionLength = value;
            }
        }

        internal void SelectAll() => mask?.SelectAll();

        /// <summary>Types a character into the editor.</summary>
        internal void SendChar(char ch)
        {
            if (mask == null)
            {
                date.TypeChar(ch);
                return;
            }
            // Backspace with no selection first selects the character before the caret, and
            // clearing the selection then deletes it. Writing SelectedText does not go through
            // OnKeyPress, so the mask is applied afterwards by the OnTextChanged re-parse.
            if (ch == '\b')
            {
                if (mask.SelectionLength == 0 && mask.SelectionStart > 0)
                    mask.Select(mask.SelectionStart - 1, 1);
                mask.SelectedText = string.Empty;
            }
            else
                mask.SelectedText = ch.ToString();
        }

        /// <summary>Writes text a drop-down left pending (the editor already holds it).</summary>
        internal void ApplyPendingText()
        {
            // Puts the box's own current text through the mask again, so text left there by a
            // drop-down takes the mask's display form.
            if (mask != null)
                mask.d(mask.Text);
        }

        /// <summary>
        /// A null value from either editor is returned as an empty string.
        /// </summary>
        internal object C1EditorGetValue() => (mask != null ? mask.C1EditorGetValue() : date.C1EditorGetValue()) ?? string.Empty;

        internal void C1EditorSetValue(object value)
        {
            // A date editor takes a DateTime directly. Any other value is converted to text and
            // parsed, and a value that does not parse leaves the date unchanged.
            if (mask != null)
                mask.C1EditorSetValue(value);
            else if (value is DateTime d)
                date.Value = d;
            else if (DateTime.TryParse(Convert.ToString(value), out DateTime parsed))
                date.Value = parsed;
        }
    }
}

namespace C1.Win.TrueDBGrid
{
    /// <summary>An item of a drop-down list.</summary>
    internal class DropDownItem
    {
        internal DropDownItem(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Key is also what ToString returns, so it is both the text a list box shows and the text
        /// the searches compare against.
        /// </summary>
        internal string Key;
        internal bool Selected;

        public override string ToString() => Key;
    }

    /// <summary>The drop-down list a combo cell opens; choosing an item (click or Enter) closes it.</summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class C1TrueDBDropdown : Control
    {
        /// <summary>
        /// The list fills the control. With IntegralHeight off, it keeps any height instead of
        /// snapping to whole items.
        /// </summary>
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, BorderStyle = BorderStyle.FixedSingle };
        private object dataSource;
        /// <summary>
        /// Notified when an item is chosen. With no host, choosing only hides the list.
        /// </summary>
        internal IEditHost Host;

        public C1TrueDBDropdown()
        {
            Visible = false;
            Controls.Add(list);
            // Any click chooses, but Choose ignores it while no item is selected.
            list.MouseClick += (s, e) => Choose();
            list.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.Handled = true;
                    Choose();
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    // Escape hides the list. When the host is a View, it also calls
                    // CloseDropDown(false) on it.
                    e.Handled = true;
                    Visible = false;
                    (Host as View)?.CloseDropDown(false);
                }
            };
        }

        private void Choose()
        {
            // Without a selected item the list stays open, so a click on empty space does nothing.
            if (list.SelectedIndex < 0)
                return;
            Visible = false;
            Host?.ComboClosed();
        }

        public object DataSource
        {
            get => dataSource;
            set
            {
                // Items are copied once from any IEnumerable. A null or non-enumerable value
                // leaves the list empty, and later changes to the source do not reach the list.
                dataSource = value;
                list.Items.Clear();
                if (value is IEnumerable items)
                    foreach (object item in items)
                        list.Items.Add(item);
            }
        }

        /// <summary>
        /// Only stored: the list shows each item's ToString.
        /// </summary>
        public string DisplayMember { get; set; } = string.Empty;
        internal bool IsMultiSelect => false;
        internal int ItemHeight => list.ItemHeight;

        internal int GetCurrentSelIndex() => list.SelectedIndex;
        internal string GetSelectedText() => list.SelectedItem?.ToString() ?? string.Empty;
        internal string GetDisplayText() => GetSelectedText();

        /// <summary>Selects the item with exactly the text; false when there is none.</summary>
        internal bool FindExact(string text, bool select)
        {
            // A linear scan where the first match wins, compared case-insensitively in the current
            // culture. With select false it only tests for a match.
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (string.Equals(list.Items[i].ToString(), text, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (select)
                        list.SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Selects the first item starting with the text; false when there is none.</summary>
        internal bool FindIncremental(string text, bool select, bool wrap)
        {
            for (int i = 0; i < list.Items.Count; i++)
            {
                // A null text counts as empty, which every item starts with, so it matches the
                // first item when the list has any.
                if (list.Items[i].ToString().StartsWith(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (select)
                        list.SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Focus given to the control is passed on to the inner list, so keystrokes reach the Enter
        /// and Escape handler.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            list.Focus();
        }
    }
}
