/*
 * A borderless RichTextBox that serves as the editor control the completion and highlighting code
 * works through. It colours ranges by selecting them, measures line height, and places tooltips
 * and the completion popup just below a character. It also tracks the word under the mouse to
 * raise WordEntered and WordLeft. ShowTip shows its item tooltip and error tooltip one at a time.
 * PaintEnabled can switch painting off, and the explicit EditorControl members forward to the
 * inherited control members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.ExpressionEditor.Engine;
using C1.Framework;
using C1.Util.Win;
using C1.Win.ExpressionEditor.UI;

[ToolboxItem(false)]
internal class ExpressionTextBox : RichTextBox, EditorControl
{
    /// <summary>
    /// The word under the mouse and its start index; OnMouseMove compares both to tell moving
    /// within a word from moving onto another.
    /// </summary>
    private class HoveredWord
    {
        private string word;

        private int index;

        public string Word
        {
            get
            {
                return this.word;
            }

            set
            {
                this.word = value;
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }

            set
            {
                this.index = value;
            }
        }
    }

    private HoveredWord hoveredWord;

    /// <summary>
    /// While false, WndProc answers message 15 with a zero result instead of passing it to the base
    /// control.
    /// </summary>
    private bool paintEnabled = true;

    private StyledTooltip itemPopup;

    private StyledTooltip errorPopup;

    /// <summary>
    /// Must be set before ShowItemTip or ShowItemTipRange, which read its Theme.
    /// </summary>
    private ExpressionEditorThemeProvider editorContext;

    public ExpressionTextBox()
    {
        base.BorderStyle = BorderStyle.None;
        this.errorPopup = new StyledTooltip();
        this.itemPopup = new StyledTooltip();
    }

    protected override void Dispose(bool disposing)
    {
        // The tooltips are disposed after the control, and only on explicit disposal.
        base.Dispose(disposing);
        if (disposing)
        {
            if (this.errorPopup != null)
            {
                this.errorPopup.RemoveAll();
                this.errorPopup.Dispose();
                this.errorPopup = null;
            }

            if (this.itemPopup != null)
            {
                this.itemPopup.RemoveAll();
                this.itemPopup.Dispose();
                this.itemPopup = null;
            }
        }
    }

    public bool PaintEnabled
    {
        get
        {
            return this.paintEnabled;
        }

        set
        {
            this.paintEnabled = value;
        }
    }

    public StyledTooltip ItemPopup
    {
        get
        {
            return this.itemPopup;
        }
    }

    public StyledTooltip ErrorPopup
    {
        get
        {
            return this.errorPopup;
        }
    }

    public ExpressionEditorThemeProvider EditorContext
    {
        get
        {
            return this.editorContext;
        }

        set
        {
            this.editorContext = value;
        }
    }

    private ExpressionEditorTheme Theme
    {
        get
        {
            return this.EditorContext.Theme;
        }
    }

    /// <summary>
    /// Leaves the range selected, so callers restore the caret themselves. A null style, or an
    /// empty or transparent colour, falls back to the box's own colour.
    /// </summary>
    public void ApplySyntaxStyle(SyntaxTextStyle style, int start, int length)
    {
        base.SelectionStart = start;
        base.SelectionLength = length;
        base.SelectionColor = ((style != null && !style.ForeColor.IsEmpty && style.ForeColor != Color.Transparent) ? style.ForeColor : this.ForeColor);
        base.SelectionBackColor = ((style != null && !style.BackColor.IsEmpty && style.BackColor != Color.Transparent) ? style.BackColor : this.BackColor);
    }

    /// <summary>
    /// Formats from the start of charIndex's line to the end of the text, with an unbounded right
    /// edge, and treats the result as twips. For 360 at 96 dpi and zoom 1: 360*96/1440 = 24, times
    /// 0.85 is 20.4, plus 0.5 minus 1 is 19.9, truncated to 19.
    /// </summary>
    public int MeasureTextHeight(int charIndex)
    {
        int lineFromCharIndex = this.GetLineFromCharIndex(charIndex);
        int firstCharIndex = base.GetFirstCharIndexFromLine(lineFromCharIndex);
        int lastCharIndex = base.Text.Length - 1;
        using (Graphics graphics = base.CreateGraphics())
        {
            Win32.FORMATRANGE formatRange = default(Win32.FORMATRANGE);
            formatRange.chrg.cpMin = firstCharIndex;
            // With a single-character text the last index is 0, so the range end is raised to 1.
            formatRange.chrg.cpMax = ((lastCharIndex == 0) ? 1 : lastCharIndex);
            formatRange.rc.right = int.MaxValue;
            formatRange.rcPage = formatRange.rc;
            formatRange.hdc = (formatRange.hdcTarget = graphics.GetHdc());
            int height = Win32.FormatRange(base.Handle, ref formatRange);
            // The device context is released before the Graphics object is disposed.
            graphics.ReleaseHdc(formatRange.hdc);
            return (int)((float)height * graphics.DpiY / 1440f * base.ZoomFactor * 0.85f + 0.5f - 1f);
        }
    }

    /// <summary>
    /// Returns the character's top-left moved down one font height, that is, just under its line.
    /// </summary>
    public Point GetCharPosition(int charIndex)
    {
        Point positionFromCharIndex = base.GetPositionFromCharIndex(charIndex);
        positionFromCharIndex.Offset(0, base.Font.Height);
        return positionFromCharIndex;
    }

    public void ShowErrorTip(ErrorInfo error, int charIndex)
    {
        this.ShowTip(this.ErrorPopup, SyntaxFormatter.GetErrorMessage(error), charIndex);
    }

    public void ShowItemTip(ExpressionItem item, int charIndex)
    {
        this.ShowTip(this.ItemPopup, SyntaxFormatter.BuildItemDescription(item, this.Theme.SyntaxStyles), charIndex);
    }

    public void ShowItemTipRange(ExpressionItem item, int charIndex, int index)
    {
        this.ShowTip(this.ItemPopup, SyntaxFormatter.BuildSignatureHtml(item, this.Theme.SyntaxStyles, index), charIndex);
    }

    /// <summary>
    /// Both tooltips are hidden first so only the requested one shows, 4 pixels below the point
    /// under the character.
    /// </summary>
    private void ShowTip(StyledTooltip tooltip, string text, int charIndex)
    {
        Point location = this.GetCharPosition(charIndex);
        location.Offset(0, 4);
        errorPopup.Hide();
        this.itemPopup.Hide();
        tooltip.Show(text, this, location);
    }

    public event HoverItemHandler WordEntered;

    public event EventHandler WordLeft;

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        if (!base.Enabled)
        {
            string text = base.Text;
            base.Clear();
            base.Text = text;
        }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // Mono gives all the text the box's font and colour when the handle comes after they were
        // set, which clears the syntax colours: the text is reported changed so it is coloured anew.
        base.OnTextChanged(e);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        // Tab is not used to move focus here, so it reaches KeyDown, where the completion
        // controller commits on it.
        if (keyData == Keys.Tab)
        {
            return false;
        }

        return base.ProcessDialogKey(keyData);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (this.hoveredWord != null)
        {
            OnWordLeft(e);
            this.hoveredWord = null;
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        // Index 0 is handled like no character at all, the same as the -1 that
        // GetCharIndexFromPosition returns.
        int charIndexFromPosition = GetCharIndexFromPosition(e.Location);
        if (charIndexFromPosition > 0)
        {
            string text = base.Text;
            string word = ExpressionText.GetWordAt(text, charIndexFromPosition);
            int wordStart = ExpressionText.FindTokenStart(text, charIndexFromPosition);
            // Moving onto a different word only raises WordLeft; the new word is entered on the
            // next mouse move, once hoveredWord is null. Staying on the same word raises nothing.
            if (this.hoveredWord != null && (word != this.hoveredWord.Word || wordStart != this.hoveredWord.Index))
            {
                this.hoveredWord = null;
                OnWordLeft(e);
                return;
            }

            if (this.hoveredWord != null && word == this.hoveredWord.Word && wordStart == this.hoveredWord.Index)
            {
                return;
            }

            // An empty word, or one starting with a delimiter, is never tracked.
            if (this.hoveredWord == null && !string.IsNullOrEmpty(word) && !ExpressionText.IsDelimiter(word[0]))
            {
                this.hoveredWord = new HoveredWord
                {
                    Index = wordStart,
                    Word = word
                };
                this.OnWordEntered(new WordHoverEventArgs(e.Location, word, wordStart));
            }
        }
        else if (this.hoveredWord != null)
        {
            this.hoveredWord = null;
            OnWordLeft(e);
        }
    }

    public override int GetCharIndexFromPosition(Point position)
    {
        Win32.POINT lParam = new Win32.POINT(position);
        // Message 215 is sent with the point to get a character index. The index is replaced by -1
        // when it is at or past the end of the text, or when the point lies more than one pixel
        // below the line under that character. For example, with a character top of 10 and a font
        // height of 15, a point at y 27 gives 26 < 27, so -1.
        int charIndex = (int)Win32.SendMessage(base.Handle, 215u, 0, ref lParam);
        string text = base.Text;
        Point point = this.GetCharPosition(charIndex);
        if (charIndex >= text.Length || point.Y + 1 < position.Y)
        {
            return -1;
        }

        return charIndex;
    }

    protected override void WndProc(ref Message m)
    {
        // Only message 15 is gated by paintEnabled; every other message goes to the base control.
        if (m.Msg == 15)
        {
            if (this.paintEnabled)
            {
                base.WndProc(ref m);
            }
            else
            {
                m.Result = IntPtr.Zero;
            }
        }
        else
        {
            base.WndProc(ref m);
        }
    }

    protected void OnWordEntered(WordHoverEventArgs e)
    {
        WordEntered?.Invoke(this, e);
    }

    protected void OnWordLeft(EventArgs e)
    {
        WordLeft?.Invoke(this, e);
    }

    Point EditorControl.Location
    {
        get
        {
            return Location;
        }
        set
        {
            Location = value;
        }
    }

    int EditorControl.SelectionStart
    {
        get
        {
            return base.SelectionStart;
        }
        set
        {
            base.SelectionStart = value;
        }
    }

    Rectangle EditorControl.ClientRectangle
    {
        get
        {
            return ClientRectangle;
        }
    }

    event KeyEventHandler EditorControl.KeyDown
    {
        add
        {
            KeyDown += value;
        }
        remove
        {
            KeyDown -= value;
        }
    }

    event KeyPressEventHandler EditorControl.KeyPress
    {
        add
        {
            KeyPress += value;
        }
        remove
        {
            KeyPress -= value;
        }
    }

    event EventHandler EditorControl.LostFocus
    {
        add
        {
            LostFocus += value;
        }
        remove
        {
            LostFocus -= value;
        }
    }

    event EventHandler EditorControl.RightToLeftChanged
    {
        add
        {
            RightToLeftChanged += value;
        }
        remove
        {
            RightToLeftChanged -= value;
        }
    }

    event EventHandler EditorControl.TextChanged
    {
        add
        {
            TextChanged += value;
        }
        remove
        {
            TextChanged -= value;
        }
    }

    event MouseEventHandler EditorControl.MouseMove
    {
        add
        {
            MouseMove += value;
        }
        remove
        {
            MouseMove -= value;
        }
    }

    event MouseEventHandler EditorControl.MouseDown
    {
        add
        {
            MouseDown += value;
        }
        remove
        {
            MouseDown -= value;
        }
    }

    Form EditorControl.GetForm()
    {
        return FindForm();
    }

    Point EditorControl.ConvertToScreen(Point point)
    {
        return PointToScreen(point);
    }

    Graphics EditorControl.CreateGraphics()
    {
        return CreateGraphics();
    }

    void EditorControl.Invalidate()
    {
        Invalidate();
    }

    /// <summary>
    /// The style the completion popup measures the text with: the text box's font.
    /// </summary>
    public Style Style
    {
        get
        {
            return new Style { Font = this.Font };
        }
    }

    public Point PopupPositionOffset
    {
        get
        {
            return new Point(0, 2);
        }
    }

    /// <summary>
    /// The point one line below the start of the word at the caret (past the last character when
    /// the word is empty at the end of the text).
    /// </summary>
    public Point GetPopupPosition(int lineHeight)
    {
        string text = base.Text;
        // Start of the token around the caret; when it is at or past the end of the text, there is
        // no character there to read a position from.
        int start = ExpressionText.FindTokenStart(text, base.SelectionStart);
        Point point;
        if (start < text.Length)
        {
            point = base.GetPositionFromCharIndex(start);
        }
        else if (text.Length > 0)
        {
            point = base.GetPositionFromCharIndex(text.Length - 1);
            // The point past the last character is that character's position plus its width
            // measured without padding; for example, x 40 plus a width of 7 gives 47.
            point.X += TextRenderer.MeasureText(text.Substring(text.Length - 1), this.Font, Size.Empty, TextFormatFlags.NoPadding).Width;
        }
        else
        {
            // With an empty text, the popup is placed from the control's origin.
            point = Point.Empty;
        }
        point.Offset(0, lineHeight);
        return point;
    }
}
