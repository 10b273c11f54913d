using System;
using System.Windows.Forms;

/// <summary>
/// Text editor for a rule; EqualizeWidths asks siblings to line up their widths.
/// </summary>
internal interface ITextRuleEditor : IStyledControl {
    event EventHandler EqualizeWidths;
    bool IsValid { get; set; }
    string Text { get; set; }
    TextBoxBase TextBox { get; }
    IRuleEditorSurface EditorSurface { get; }
}
