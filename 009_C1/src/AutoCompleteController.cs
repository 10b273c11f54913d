/*
 * Drives a completion list for an editor control. Key presses and key-downs on the host decide
 * whether the popup opens, is filtered, is navigated or closes, and choosing an entry rewrites the
 * token around the caret. Host events are hooked in OnActivate and unhooked in OnDeactivate,
 * following the base class's Enabled switch. ShowList filters the items model by the current
 * filter and the fields-only flag, fills the popup sorted by name and records where it opened;
 * HideList clears that record and the flag. CommitSelection runs from Return, Tab or the popup's
 * Selected event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.ExpressionEditor.Engine;

internal class AutoCompleteController : HostedController
{
    private ExpressionPopupForm popup;

    private ExpressionItemsModel itemsModel;

    /// <summary>
    /// Caret position when the popup was opened, or -1 while it is hidden; Left and Right close the
    /// list when it is negative.
    /// </summary>
    private int startPosition;

    /// <summary>
    /// Set by typing '[' so that later lists hold only fields; HideList clears it.
    /// </summary>
    private bool fieldsOnly;

    /// <summary>
    /// Substring matched against item names, rebuilt on every key press.
    /// </summary>
    private string filter;

    public AutoCompleteController(EditorControl host, ExpressionItemsModel itemsModel, ExpressionEditorThemeProvider themeProvider)
        : base(host)
    {
        this.itemsModel = itemsModel;
        this.popup = new ExpressionPopupForm(host, themeProvider, this);
        this.popup.Selected += OnPopupSelected;
        this.startPosition = -1;
        this.fieldsOnly = false;
        this.filter = string.Empty;
        // The base constructor marks the controller enabled but hooks nothing, so the host events
        // are hooked here.
        this.OnActivate();
    }

    public override void Dispose()
    {
        // The base Dispose calls OnDeactivate, which unhooks the host events before the popup is
        // torn down.
        base.Dispose();
        if (this.popup != null)
        {
            this.popup.Selected -= OnPopupSelected;
            this.popup.Dispose();
            this.popup = null;
        }
    }

    public void ActivateList()
    {
        this.popup.ApplyStyle();
    }

    public void DeactivateList()
    {
        this.popup.ApplyPopupStyle();
    }

    public void ResetList()
    {
        this.popup.InvalidateElement();
    }

    private void OnPopupSelected(object sender, EventArgs e)
    {
        CommitSelection();
    }

    private void OnHostLostFocus(object sender, EventArgs e)
    {
        HideList();
    }

    private void OnHostKeyPress(object sender, KeyPressEventArgs e)
    {
        // Cleared first. A Ctrl chord then returns with the list left as it is; any other key that
        // sets no filter below ends in HideList unless it is '['.
        filter = string.Empty;
        int caret = base.Host.SelectionStart;
        string text = base.Host.Text;
        if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
        {
            return;
        }

        // Backspace keeps the token before the caret as the filter only while the list is already
        // shown, so it can narrow an open list but never opens one.
        if (e.KeyChar == '\b')
        {
            filter = ExpressionText.GetTokenUpToCursor(text.Substring(0, caret), caret);
            if (!this.popup.Visible)
            {
                filter = string.Empty;
            }
        }
        else if (!ExpressionText.IsDelimiter(e.KeyChar))
        {
            bool isDigit = char.IsDigit(e.KeyChar);
            string prefix = string.Empty;
            if (caret > 0)
            {
                prefix = text.Substring(0, caret);
            }

            // KeyPress runs before the character reaches the text, so the typed character is
            // appended to the text before the caret to get the token as it will be.
            this.filter = ExpressionText.GetTokenUpToCursor(prefix + e.KeyChar, caret);
            // Only the first character of a token opens the list: a token longer than one
            // character is kept only while the list is already open, and a single digit never
            // opens it.
            if ((filter.Length > 1 && !this.popup.Visible) || (filter.Length == 1 && isDigit))
            {
                filter = string.Empty;
            }
        }

        // '[' opens a fields-only list even when the filter is empty.
        if (e.KeyChar == '[')
        {
            fieldsOnly = true;
            ShowList();
        }
        else if (!string.IsNullOrWhiteSpace(filter))
        {
            ShowList();
        }
        else
        {
            HideList();
        }
    }

    private void OnHostKeyDown(object sender, KeyEventArgs e)
    {
        // Ctrl+Space opens the list with an empty filter, which every item name contains, so all
        // items are offered.
        if (e.KeyData == (Keys.Control | Keys.Space))
        {
            filter = string.Empty;
            ShowList();
            e.SuppressKeyPress = true;
        }

        if (!this.popup.Visible)
        {
            return;
        }

        if (e.KeyData == Keys.Escape)
        {
            this.HideList();
            e.SuppressKeyPress = true;
            return;
        }

        // Tab reaches this handler because ExpressionTextBox.ProcessDialogKey returns false for it
        // instead of moving focus.
        if (e.KeyData == Keys.Return || e.KeyData == Keys.Tab)
        {
            this.CommitSelection();
            e.SuppressKeyPress = true;
            return;
        }

        if (e.KeyData == Keys.Up)
        {
            this.popup.Dismiss();
            e.SuppressKeyPress = true;
            return;
        }

        if (e.KeyData == Keys.Down)
        {
            this.popup.ResetElement();
            e.SuppressKeyPress = true;
            return;
        }

        // The arrow key moves the caret after this handler, so the character it is about to pass
        // is checked, and a space there closes the list. In "a b" with the caret at 2, Left checks
        // index 1, a space, so the list hides.
        if (e.KeyData == Keys.Left || e.KeyData == Keys.Right)
        {
            if (this.startPosition < 0)
            {
                this.HideList();
                return;
            }

            string text = base.Host.Text;
            int caret = base.Host.SelectionStart;
            if (e.KeyData == Keys.Left)
            {
                caret--;
            }

            // Clamps the index into 0..Length-1: at the end of "ab", Right turns 2 into 1.
            caret = ((caret >= text.Length) ? (caret - 1) : caret);
            caret = ((caret >= 0) ? caret : 0);
            if (text.Length > caret && text[caret] == ' ')
            {
                this.HideList();
            }

            return;
        }

        if (e.KeyData != Keys.Delete)
        {
            return;
        }

        string text2 = base.Host.Text;
        int selectionStart = base.Host.SelectionStart;
        // Deleting with the whole text selected, or deleting the only character from the start,
        // leaves nothing to complete. Any other Delete re-runs ShowList with the filter from the
        // last key press.
        if (base.Host.SelectionLength == text2.Length || (selectionStart == 0 && text2.Length == 1))
        {
            this.HideList();
        }
        else
        {
            this.ShowList();
        }
    }

    private void OnHostRightToLeftChanged(object sender, EventArgs e)
    {
        this.popup.RightToLeft = base.Host.RightToLeft;
    }

    private void OnHostMouseDown(object sender, MouseEventArgs e)
    {
        HideList();
    }

    protected override void OnActivate()
    {
        base.Host.MouseDown += OnHostMouseDown;
        base.Host.KeyDown += OnHostKeyDown;
        base.Host.KeyPress += OnHostKeyPress;
        base.Host.LostFocus += OnHostLostFocus;
        base.Host.RightToLeftChanged += OnHostRightToLeftChanged;
    }

    protected override void OnDeactivate()
    {
        base.Host.MouseDown -= OnHostMouseDown;
        base.Host.KeyDown -= OnHostKeyDown;
        base.Host.KeyPress -= OnHostKeyPress;
        base.Host.LostFocus -= OnHostLostFocus;
        base.Host.RightToLeftChanged -= OnHostRightToLeftChanged;
    }

    private void HideList()
    {
        popup.Hide();
        startPosition = -1;
        fieldsOnly = false;
    }

    /// <summary>
    /// Replaces the selection, or the token around the caret when nothing is selected, with the
    /// chosen item's syntax.
    /// </summary>
    private void CommitSelection()
    {
        ExpressionItem item = popup.CurrentItem.Item;
        string text = base.Host.Text;
        int start = base.Host.SelectionStart;
        int end = base.Host.SelectionStart + base.Host.SelectionLength;
        if (base.Host.SelectionLength == 0)
        {
            start = ExpressionText.FindTokenStart(text, base.Host.SelectionStart);
            end = ExpressionText.FindTokenEnd(text, base.Host.SelectionStart);
        }

        string insertText = item.Syntax;
        // Fields get brackets only on sides not already bracketed. With text "[Pri", start 1 and
        // end 4, text[0] is '[' so none is prepended, and end equals the length so "]" is
        // appended.
        if (item.ItemType == ItemType.Field)
        {
            if (start - 1 < 0 || (start - 1 >= 0 && text[start - 1] != '['))
            {
                insertText = "[" + insertText;
            }

            if (end >= text.Length || (end < text.Length && text[end] != ']'))
            {
                insertText += "]";
            }
        }

        text = text.Remove(start, end - start);
        string newText = text.Insert(start, insertText);
        base.Host.Text = newText;
        base.Host.SelectionStart = start + insertText.Length;
        HideList();
    }

    private void ShowList()
    {
        // Case-insensitive substring match on Name. When nothing matches, every item is used
        // instead, so a non-matching filter alone never empties the list.
        IEnumerable<ExpressionItem> items = itemsModel.AvailableItems.Where(delegate (ExpressionItem x) { return x.Name.ToLower().Contains(filter.ToLower()); });
        if (items.Count() == 0)
        {
            items = itemsModel.AvailableItems;
        }

        if (fieldsOnly)
        {
            items = items.Where((ExpressionItem x) => x.ItemType == ItemType.Field).ToList();
        }

        // Only the fields restriction can leave nothing here; the popup is then neither opened nor
        // updated.
        if (items.Count() == 0)
        {
            return;
        }

        FillList(items);
        // startPosition and the popup's filter are set only on opening; later calls while the list
        // is open just refill, reposition and prepare it.
        if (!this.popup.Visible)
        {
            this.popup.Open();
            this.startPosition = base.Host.SelectionStart;
            this.popup.SetFilter(this.filter);
        }

        this.popup.UpdatePlacement();
        this.popup.PrepareElement();
    }

    private void FillList(IEnumerable<ExpressionItem> items)
    {
        List<CompletionItemRow> collection = (
            from x in items
            select new CompletionItemRow(x, GetImage(x.ItemType))).OrderBy((CompletionItemRow x) => x.ItemName).ToList();
        this.popup.SetItems(collection);
    }

    private Image GetImage(ItemType itemType)
    {
        // Fields, constants and operators use an image named after their type, every function
        // category shares Function.png, and other types get none. Each call decodes a new image
        // from the resources.
        return itemType switch
        {
            ItemType.Field or ItemType.Constant or ItemType.Operator => ImageCache.LoadEmbeddedImage(itemType.ToString() + ".png"),
            ItemType.AggregateFuncs or ItemType.TextFuncs or ItemType.DateTimeFuncs or ItemType.LogicalFuncs or ItemType.MathFuncs or ItemType.ConvertFuncs => ImageCache.LoadEmbeddedImage("Function.png"),
            _ => null,
        };
    }
}
