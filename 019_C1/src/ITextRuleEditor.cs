using System;
using System.Windows.Forms;

/// <summary>
/// Text editor for a rule; EndEdit reports the text as edited.
/// </summary>
internal interface ITextRuleEditor : IStyledControl {
    event EventHandler EndEdit;
    bool IsValid { get; set; }
    string Text { get; set; }
    TextBoxBase TextBox { get; }
    IRuleEditorSurface EditorSurface { get; }
}
