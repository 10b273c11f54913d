using System;
using System.Drawing;
using System.Windows.Forms;
using C1.ExpressionEditor.Engine;
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

/// <summary>
/// The text box the editor's controllers and completion popup work on (ExpressionTextBox).
/// SelectionStart is the caret position.
/// </summary>
internal interface EditorControl
{
    Point Location { get; set; }

    int SelectionStart { get; set; }

    Rectangle ClientRectangle { get; }

    event KeyEventHandler KeyDown;

    event KeyPressEventHandler KeyPress;

    event EventHandler LostFocus;

    event EventHandler RightToLeftChanged;

    event EventHandler TextChanged;

    event MouseEventHandler MouseMove;

    event MouseEventHandler MouseDown;

    Form GetForm();

    Point ConvertToScreen(Point point);

    Graphics CreateGraphics();

    void Invalidate();

    string Text { get; set; }

    int SelectionLength { get; set; }

    RightToLeft RightToLeft { get; set; }

    bool Enabled { get; set; }

    bool Focused { get; }

    int GetCharIndexFromPosition(Point position);

    Point GetPositionFromCharIndex(int index);

    StyledTooltip ItemPopup { get; }

    StyledTooltip ErrorPopup { get; }

    bool PaintEnabled { get; set; }

    event HoverItemHandler WordEntered;

    event EventHandler WordLeft;

    void ShowErrorTip(ErrorInfo error, int charIndex);

    void ShowItemTip(ExpressionItem item, int charIndex);

    void ShowItemTipRange(ExpressionItem item, int charIndex, int index);

    void ApplySyntaxStyle(SyntaxTextStyle style, int start, int length);

    int MeasureTextHeight(int charIndex);

    /// <summary>The style (font) the completion popup measures the editor's text with.</summary>
    Style Style { get; }

    /// <summary>Where the completion popup goes: under the start of the word at the caret.</summary>
    Point GetPopupPosition(int lineHeight);

    Point PopupPositionOffset { get; }
}
