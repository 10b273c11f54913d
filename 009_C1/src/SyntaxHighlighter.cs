/*
 * Colours the editor text by category and draws underlines under errors, driven by a WinForms
 * timer. Text changes only mark the text as needing highlighting, and the next timer tick
 * recolours the whole text. Ticks with nothing pending draw the model's error underlines straight
 * onto the host. The regex patterns for functions, fields, operators and constants are built from
 * the model's lists and cached, so they must be rebuilt when those lists change.
 */
using C1.Win.ExpressionEditor.UI;
using C1.ExpressionEditor.Engine;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;

// this class encapsulates syntax highlighting and code underline functionality
internal class SyntaxHighlighter : HostedController
{
    /// <summary>
    /// No Interval is set here, so ticks come at the Timer default; OnActivate and ApplyState tie
    /// Enabled to the controller's state.
    /// </summary>
    private System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
    /// <summary>
    /// Set by text changes and cleared by HighlightAll; while it is set, a tick recolours instead
    /// of underlining.
    /// </summary>
    private bool m_needsHighlighting;
    /// <summary>
    /// Armed by ClearStylesBeforeEdit so the next TextChanged recolours at once instead of waiting
    /// for a tick.
    /// </summary>
    private bool m_highlightOnChange;
    private ExpressionItemsModel m_model;
    private ExpressionEditorThemeProvider m_themeProvider;

    private bool m_underlineErrors = true;
    private bool m_syntaxHighlighting = true;

    /// <summary>
    /// FirstGroup holds function names, SecondGroup field names, ThirdGroup constant names and
    /// FourthGroup operator syntax.
    /// </summary>
    private PopupOptions m_options = new PopupOptions();

    private string m_functionPattern = string.Empty;
    private string m_fieldPattern = string.Empty;
    private string m_operatorPattern = string.Empty;
    private string m_constantPattern = string.Empty;

    /// <summary>
    /// Tiled along each error; its colour is fixed when it is created.
    /// </summary>
    private System.Drawing.TextureBrush m_underlineBrush;

    public SyntaxHighlighter(EditorControl editor, ExpressionItemsModel parent, ExpressionEditorThemeProvider themeProvider)
        : base(editor)
    {
        this.m_model = parent;
        this.m_themeProvider = themeProvider;

        this.Initialize();
    }

    /// <summary>Builds the patterns and assigns the event handlers</summary> 
    private void Initialize()
    {
        // Patterns and the brush are ready before OnActivate, since a TextChanged event or a tick
        // can arrive as soon as the handlers are attached.
        this.RebuildFunctionPattern();
        this.RebuildFieldPattern();
        this.RebuildOperatorPattern();
        this.RebuildConstantPattern();

        this.InitializeUnderlineBrush(); // initializes the underlining style

        // enable the highlighting of number and string literals
        this.m_options.IsPrimaryEnabled = true;
        this.m_options.IsSecondaryEnabled = true;

        // subscribe the event handlers
        this.OnActivate();
    }

    // dispose resources associated with the class instance
    public override void Dispose()
    {
        base.Dispose();
        // The timer is set to null here, which is why OnDeactivate and ApplyState check it before
        // use.
        if (this.m_timer != null)
        {
            this.m_timer.Stop();
            this.m_timer.Dispose();
            this.m_timer = null;
        }
    }

    protected override void OnActivate()
    {
        base.Host.TextChanged += this.OnTextStyleChanged;
        base.Host.KeyDown += this.OnHostKeyDown;
        base.Host.KeyPress += this.OnHostKeyPress;
        this.m_timer.Tick += this.OnTimerTick;
        this.m_timer.Enabled = base.Enabled;
    }

    protected override void OnDeactivate()
    {
        base.Host.TextChanged -= this.OnTextStyleChanged;
        base.Host.KeyDown -= this.OnHostKeyDown;
        base.Host.KeyPress -= this.OnHostKeyPress;
        if (this.m_timer != null)
        {
            this.m_timer.Tick -= this.OnTimerTick;
        }
    }

    protected override void ApplyState()
    {
        if (this.m_timer != null)
        {
            this.m_timer.Enabled = base.Enabled;
        }

        // A disabled controller leaves no colours behind.
        if (!base.Enabled)
        {
            this.ClearStyles();
        }
    }
    
    // these properties allows to suspend error underlining and syntax highlighting
    public bool UnderlineErrors
    {
        get
        {
           return this.m_underlineErrors;
        }
        set
        {
            if (this.m_underlineErrors != value)
            {
                this.m_underlineErrors = value;
                // Underlines are drawn outside painting, so repainting the host removes those
                // already drawn; when underlining is on again, the next tick draws them anew.
                base.Host.Invalidate();
            }
        }
    }

    public bool SyntaxHighlighting
    {
        get
        {
           return this.m_syntaxHighlighting;
        }
        set
        {
            if (this.m_syntaxHighlighting != value)
            {
                this.m_syntaxHighlighting = value;
                // Turning highlighting off strips all colours at once; turning it on recolours the
                // whole text straight away instead of at the next tick.
                if (!this.m_syntaxHighlighting)
                    this.ClearStyles();
                else
                    this.HighlightAll();
                base.Host.Invalidate();
            }
        }
    }

    public ExpressionEditorTheme Theme 
    {
        get
        {
            return m_themeProvider.Theme;
        }
    }

    // call once to initialize the underline brush
    internal void InitializeUnderlineBrush()
    {
        // The theme's underline colour is read only here, so a later theme change keeps the old
        // colour until this is called again.
        this.m_underlineBrush = this.CreateUnderlineBrush(Theme.SyntaxStyles.Underline);
    }

    internal void HighlightAll()
    {
        if (base.Enabled && this.m_syntaxHighlighting)
        {
            // Stopping and restarting the timer around the pass restarts its interval, so the next
            // tick is a full interval away.
            m_timer.Stop();
            // apply syntax highlighting
            this.ApplyHighlighting(0, base.Host.Text.Length);

            // the syntax is up to date now
            this.m_needsHighlighting = false;
            m_timer.Start();
        }
    }

    internal void UnderlineErrorsInView()
    {
        if (base.Enabled && this.m_underlineErrors)
        {
            m_timer.Stop();

            // get the errors
            List<ErrorInfo> errors = this.m_model.Engine.GetErrors();

            if (errors.Count > 0)
            {
                Rectangle visibleRect = base.Host.ClientRectangle;
                // Underlines are drawn with CreateGraphics outside painting, so each tick without
                // pending highlighting draws them again.
                using (Graphics g = base.Host.CreateGraphics())
                {
                    for (int i = 0; i < errors.Count; i++)
                    {
                        ErrorInfo e = errors[i];
                        DrawErrorUnderline(g, visibleRect, e.Position, e.Position + e.Length);
                    }
                }
            }

            m_timer.Start();
        }
    }

    // reset any custom colors
    public void ClearStyles()
    {
        base.Host.ApplySyntaxStyle(SyntaxTextStyle.Empty, 0, base.Host.Text.Length);
    }

    // the methods to build the regex expressions for each literals
    public void RebuildFunctionPattern()
    {
        var functions = this.m_model.AllFunctions;

        this.m_options.FirstGroup.Items.Clear();
        foreach (var function in functions)
        {
            this.m_options.FirstGroup.Items.Add(function.Name);
        }

        // Must be rerun when the model's function list changes; ApplyHighlighting only uses the
        // cached pattern.
        this.m_functionPattern = this.BuildPattern(this.m_options.FirstGroup);
    }

    public void RebuildFieldPattern()
    {
        var fields = this.m_model.Fields;

        this.m_options.SecondGroup.Items.Clear();
        foreach (var field in fields)
        {
            this.m_options.SecondGroup.Items.Add(field.Name);
        }

        this.m_fieldPattern = this.BuildPattern(this.m_options.SecondGroup);
    }

    public void RebuildOperatorPattern()
    {
        var operators = this.m_model.Operators;

        this.m_options.FourthGroup.Items.Clear();
        foreach (var oper in operators)
        {
            // Operators are matched by their Syntax text rather than by a name.
            this.m_options.FourthGroup.Items.Add(oper.Syntax);
        }
        this.m_operatorPattern = this.BuildPattern(this.m_options.FourthGroup);
    }

    public void RebuildConstantPattern()
    {
        var constansts = this.m_model.Constants;

        this.m_options.ThirdGroup.Items.Clear();
        foreach (var cons in constansts)
        {
            this.m_options.ThirdGroup.Items.Add(cons.Name);
        }
        this.m_constantPattern = this.BuildPattern(this.m_options.ThirdGroup);
    }

    // handle the editor changes
    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var propName = e.PropertyName;
        if (propName == "UnderlineErrors")
        {
            m_underlineErrors = this.m_model.UnderlineErrors;
            if (!this.m_underlineErrors && !this.m_syntaxHighlighting)
            {
                this.ClearStyles();
            }

            this.m_needsHighlighting = true;
            return;
        }

        if (propName == "SyntaxHighlighting")
        {
            this.m_syntaxHighlighting = this.m_model.SyntaxHighlighting;
            if (!this.m_syntaxHighlighting)
            {
                this.ClearStyles();
            }

            this.m_needsHighlighting = true;
        }
    }

    // handle the timer ticks
    private void OnTimerTick(object sender, EventArgs e)
    {
        if (!base.Host.Enabled || !base.Enabled)
        {
            return;
        }

        // syntax highlighting
        if (m_needsHighlighting)
        {
            // A pending recolour takes the whole tick, so underlines come back one tick later.
            if (this.m_syntaxHighlighting)
            {
                this.HighlightAll();
            }
            else
                m_needsHighlighting = false;

            return;
        }

        // underlining
        if (!this.m_underlineErrors)
        {
            return;
        }

        this.UnderlineErrorsInView();
    }

    // handle the text changes
    private void OnTextStyleChanged(object sender, EventArgs e)
    {
        this.m_needsHighlighting = true;
        // Recolouring at once after a deleting or replacing key keeps the text uncoloured no
        // longer than the edit itself takes.
        if (this.m_highlightOnChange)
        {
            this.m_highlightOnChange = false;
            this.HighlightAll();
        }
    }

    // Mono's RichTextBox keeps the colours as runs of text; deleting across the end of a run moves
    // the runs after it, except the one that starts where the deletion ends. When that run is the
    // last one, the run before it reaches past the text and drawing throws. Mono joins neighbouring
    // runs of one colour after such a deletion, so the colours are cleared before a key deletes or
    // replaces text, and the text is coloured again as soon as it has changed.
    private void OnHostKeyDown(object sender, KeyEventArgs e)
    {
        // && binds tighter than ||, so Delete always qualifies, while Ctrl+X, Ctrl+V and
        // Shift+Insert qualify only when there is a selection.
        if (e.KeyCode == Keys.Delete || base.Host.SelectionLength > 0 && (e.Control && (e.KeyCode == Keys.X || e.KeyCode == Keys.V) || e.Shift && e.KeyCode == Keys.Insert))
        {
            this.ClearStylesBeforeEdit();
        }
    }

    private void OnHostKeyPress(object sender, KeyPressEventArgs e)
    {
        // Backspace and char 127 always qualify; any other non-control character qualifies only
        // when there is a selection, since typing replaces it.
        if (e.KeyChar == '\b' || e.KeyChar == (char)127 || base.Host.SelectionLength > 0 && !char.IsControl(e.KeyChar))
        {
            this.ClearStylesBeforeEdit();
        }
    }

    private void ClearStylesBeforeEdit()
    {
        if (base.Enabled && this.m_syntaxHighlighting)
        {
            // ClearStyles spans the whole text, so the selection is saved and put back for the key
            // that is about to act on it.
            int start = base.Host.SelectionStart, length = base.Host.SelectionLength;
            this.ClearStyles();
            base.Host.SelectionStart = start;
            base.Host.SelectionLength = length;
            this.m_needsHighlighting = this.m_highlightOnChange = true;
        }
    }

    // draws an underline below the word that is not in the function list
    // visibleRect - the visible rectangle
    // start - the start index in text where error is located
    // end - the end index in text where error is located
    private void DrawErrorUnderline(Graphics graphics, Rectangle visibleRect, int start, int end)
    {
        // With a selection, selStart is -1, so only a bare caret can suppress an underline: an
        // error ending exactly at the caret of the focused host is not drawn.
        int selStart = base.Host.SelectionLength == 0 ? base.Host.SelectionStart : -1;

        // start is included, end is not
        if (end == selStart && base.Host.Focused)
            return;

        // find the coordinates of the errors (taken from the text box)
        var startPoint = base.Host.GetPositionFromCharIndex(start);
        var endPoint = base.Host.GetPositionFromCharIndex(end);

        // When the end lies on a lower line, the walk from start keeps the last position still on
        // the start line, so a wrapped error is underlined only on its first line.
        if (endPoint.Y > startPoint.Y)
        {
            // this means the drawing goes to new line - need to find the rightmost coordinates of the error
            for (int i = start; i <= end; i++)
            {
                var point = base.Host.GetPositionFromCharIndex(i);
                if (point.Y > startPoint.Y)
                {
                    break;
                }
                else
                {
                    endPoint = point;
                }
            }
        }

        var size = new Size(endPoint.X - startPoint.X, m_underlineBrush.Image.Height);
        var rect = new Rectangle(startPoint, size);

        // move the rectangle below the text line of the error
        var offset = base.Host.MeasureTextHeight(start);

        rect.Offset(0, offset);
        if (rect.IntersectsWith(visibleRect))
        {
            // The texture origin is moved to the strip's corner so the pattern starts at each
            // error's left edge, and moved back because the one brush is reused for every error.
            m_underlineBrush.TranslateTransform(rect.X, rect.Y);
            graphics.FillRectangle(m_underlineBrush, rect);
            m_underlineBrush.TranslateTransform(-rect.X, -rect.Y);
        }
    }

    internal System.Drawing.TextureBrush CreateUnderlineBrush(Color color)
    {
        // The embedded image is decoded and copied into a new Bitmap, since an image loaded by
        // Image.FromStream needs its stream for its lifetime, and this stream is disposed on
        // return.
        string data = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAYAAAC09K7GAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAABtJREFUGFdj/M/AAEKMDDDwH8gHicBoMBdZEACg/hLw0JhCwAAAAABJRU5ErkJggg==";

        using (MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(data)))
        {
            Bitmap image = new Bitmap(System.Drawing.Image.FromStream(stream));
            int defaultColor = System.Drawing.Color.Red.ToArgb();
            int newColor = color.ToArgb();

            // Only pixels exactly equal to opaque red are recoloured; when red is requested the
            // image is used as it is.
            if (newColor != defaultColor)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    for (int y = 0; y < image.Height; y++)
                    {
                        if (image.GetPixel(x, y).ToArgb() == defaultColor)
                            image.SetPixel(x, y, color);
                    }
                }
            }

            return new TextureBrush(image);
        }
    }

    private void ApplyHighlighting(int start, int length)
    {
        if (length == 0)
            return;

        // Painting is off while the styles are reset and reapplied, and is turned back on at the
        // end.
        base.Host.PaintEnabled = false;
        var originalCursorPos = base.Host.SelectionStart;

        // The range is first reset by passing null as the style.
        base.Host.ApplySyntaxStyle(null, start, length);
        SyntaxStyles styles = this.Theme.SyntaxStyles;

        // Categories are applied in order, so a later one overwrites an earlier one where they
        // overlap: a function name inside quotes ends up with the string style.
        if (this.m_options.FirstGroup.Enabled)
        {
            this.HighlightMatches(this.m_functionPattern, start, length, styles.Function);
        }

        if (this.m_options.SecondGroup.Enabled)
        {
            this.HighlightMatches(this.m_fieldPattern, start, length, styles.Field);
        }

        if (this.m_options.FourthGroup.Enabled)
        {
            this.HighlightMatches(this.m_operatorPattern, start, length, styles.Operator);
        }

        if (this.m_options.ThirdGroup.Enabled)
        {
            this.HighlightMatches(this.m_constantPattern, start, length, styles.Constant);
        }

        // highlight the digits
        if (this.m_options.IsPrimaryEnabled)
        {
            // For example, 42 and 3.14 are coloured whole, but in .5 only the 5 is, since \b
            // cannot match before the dot.
            this.HighlightMatches(@"\b(?:[0-9]*\.)?[0-9]+\b", start, length, styles.Integer);
        }

        // highlight the strings
        if (this.m_options.IsSecondaryEnabled)
        {
            // A double-quoted string without line breaks in which a backslash escapes the next
            // character; for example, "a\"b" is one match.
            this.HighlightMatches("\"[^\"\\\\\\r\\n]*(?:\\\\.[^\"\\\\\\r\\n]*)*\"", start, length, styles.String);
        }

        // Once all categories are coloured, the caret position saved at the start is passed back
        // with zero length and the empty style.
        base.Host.ApplySyntaxStyle(SyntaxTextStyle.Empty, originalCursorPos, 0);
        base.Host.PaintEnabled = true;
    }

    private void HighlightMatches(string pattern, int start, int length, SyntaxTextStyle style)
    {
        // The pattern is compiled anew on every call.
        var rgx = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        var fullExpr = base.Host.Text.Substring(start, length);
        var match = rgx.Match(fullExpr);
        while (match.Success)
        {
            // Match indexes are relative to the substring, so start is added: with start 10, a
            // match at index 3 of length 4 styles characters 13 to 16.
            int i = start + match.Index;
            int l = match.Length;
            base.Host.ApplySyntaxStyle(style, i, l);
            match = match.NextMatch();
        }
    }

    private string BuildPattern(StringListOption option)
    {
        string str = string.Empty;
        int count = option.Items.Count;
        for (int i = 0; i < count; i++)
        {
            // \b only where the item's own edge is a word character, so symbols such as "+" match too.
            string item = option.Items[i];
            // Items are escaped and joined by '|', so Sum and + give \bSum\b|\+; at any one
            // position the earliest listed alternative that matches wins.
            item = (Regex.IsMatch(item, @"^\w") ? @"\b" : "") + Regex.Escape(item) + (Regex.IsMatch(item, @"\w$") ? @"\b" : "");
            str += (i == count - 1) ? item : item + "|";
        }

        return str;
    }
}
