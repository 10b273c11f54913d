/*
 * Shows argument hints for function-like expression items. Hovering a word shows its tip, and
 * typing '(' or ',' shows the hint for the call the caret is in. Left or Right keep the hint
 * following the caret while it stays inside the call, and any other key, key press or leaving a
 * word hides it. Items are read from the model at construction and again only when LoadItems is
 * called; FindItem picks among same-named items by argument count.
 */
using C1.ExpressionEditor.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

internal class ExpressionCompletionController : HostedController
{
    // the item types that can be called with arguments
    private const ItemType FunctionItemTypes = (ItemType)1008;

    private EditorModel m_manager;
    private IEnumerable<ExpressionItem> m_items;
    /// <summary>
    /// True only while a hint shown by ShowHintAt is up; arrow keys refresh the hint only then.
    /// </summary>
    private bool m_hintShown;

    public ExpressionCompletionController(EditorControl editor, EditorModel manager)
        : base(editor)
    {
        this.m_manager = manager;

        this.OnActivate();
        this.LoadItems();
    }

    /// <summary>Loads the expression items from the model.</summary>
    public void LoadItems()
    {
        this.m_items = this.m_manager.GetExpressionItems();
    }

    private void OnHostChanged(object sender, EventArgs e)
    {
        this.HideHint();
    }

    private void OnWordHover(object sender, WordHoverEventArgs e)
    {
        int charIndexFromPos = e.Index;
        string word = ((WordEventArgs)e).Word;
        ExpressionItem expressionItem = this.FindItem(word, charIndexFromPos);
        if (expressionItem != null)
        {
            int cursorOffset = base.Host.GetCharIndexFromPosition(e.Word);
            base.Host.ShowItemTip(expressionItem, cursorOffset);
        }
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (base.Host.ItemPopup.Active && this.m_hintShown)
        {
            string expr = base.Host.Text;
            if (e.KeyCode == Keys.Left)
            {
                // KeyDown comes before the caret moves, so after Left the character before the
                // caret is at SelectionStart - 2, and after Right it is at SelectionStart.
                this.ShowHintAt(expr, base.Host.SelectionStart - 2);
                return;
            }
            if (e.KeyCode == Keys.Right)
            {
                this.ShowHintAt(expr, base.Host.SelectionStart);
                return;
            }
        }
        this.HideHint();
    }

    private void OnKeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar == '(' || e.KeyChar == ',')
        {
            string expr = base.Host.Text;
            // KeyPress comes before the character is inserted, so the text is built as it will
            // read once the typed '(' or ',' is in place.
            expr = base.Host.SelectionStart >= expr.Length ? 
                expr + e.KeyChar : 
                expr.Substring(0, base.Host.SelectionStart) + e.KeyChar + expr.Substring(base.Host.SelectionStart);

            this.ShowHintAt(expr, base.Host.SelectionStart);
        }
        else
        {
            this.HideHint();
        }
    }

    private void ShowHintAt(string text, int index)
    {
        // check the full expression to find if the cursor is inside parenthesis
        index = index >= text.Length ? text.Length - 1 : index;
        // Scans left from index to the nearest '('; a ')' met first means the caret is past a
        // closed call. For example, with "Max(1," and index 5 the scan stops at 3, and the
        // substring "(1," holds one comma, so argsSoFar is 1.
        int endParenthesisIndex = index;
        while (index > 0 && text[index] != '(')
        {
            if (text[index] == ')')
            {
                this.HideHint();
                return;
            }
            index--;
        }

        // The loop stops at index 0 without testing it, so this check also covers a '(' at the
        // very start.
        if (text[index] != '(')
        {
            this.HideHint();
            return;
        }

        // try to find the word that is an expression item
        var word = ExpressionText.GetWordAt(text, index);
        var expItem = this.FindItem(word, index);

        if (expItem != null)
        {
            this.m_hintShown = true;
            var argsSoFar = text.Substring(index, endParenthesisIndex - index + 1).Count(t => t == ',');
            base.Host.ShowItemTipRange(expItem, base.Host.SelectionStart, argsSoFar);
        }
        else
        {
            this.HideHint();
        }
    }

    private void HideHint()
    {
        this.m_hintShown = false;
        base.Host.ItemPopup.Hide();
    }

    // word + the char position in the text - used to determine the number of 
    // parameters for the expression item (several could have the same name)
    private ExpressionItem FindItem(string word, int charOffset)
    {
        var relevantItems = this.m_items.Where(
            x => (x.ItemType & FunctionItemTypes) != 0 && x.Name.Equals(word, StringComparison.CurrentCultureIgnoreCase));

        // When several items share the name, the arguments after the first '(' at or beyond
        // charOffset in the host text are counted. The item with that many arguments wins, and the
        // first match is used otherwise.
        if (relevantItems.Count() > 1)
        {
            // find the number of params
            var expression = base.Host.Text;
            var indexOfEndOfFunction = expression.IndexOf('(', charOffset);
            
            string functionWithParams = string.Empty;
            if (indexOfEndOfFunction != -1)
                functionWithParams = expression.Substring(indexOfEndOfFunction);

            var argsCount = ExpressionText.CountArguments(functionWithParams);

            var correctItem = relevantItems.FirstOrDefault(x => x.Arguments.Count == argsCount);

            return correctItem ?? relevantItems.FirstOrDefault();
        }

        return relevantItems.FirstOrDefault();
    }

    protected override void OnActivate()
    {
        base.Host.WordEntered += OnWordHover;
        base.Host.WordLeft += OnHostChanged;
        base.Host.KeyPress += OnKeyPress;
        base.Host.KeyDown += OnKeyDown;
    }

    protected override void OnDeactivate()
    {
        base.Host.WordEntered -= OnWordHover;
        base.Host.WordLeft -= OnHostChanged;
        base.Host.KeyPress -= OnKeyPress;
        base.Host.KeyDown -= OnKeyDown;
    }

    protected override void ApplyState()
    {
        base.Host.ItemPopup.Hide();
        base.ApplyState();
    }
}
