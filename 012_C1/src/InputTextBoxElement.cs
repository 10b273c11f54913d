/*
 * Defines the text editor type and a drop-down view that builds its editor from a TextBoxElement.
 */
using System.Windows.Forms;
using C1.Win.Input;
using C1.Win.Input.Base.Editors;
using C1.Win.Input.Base.Views;

class EditorTextBox : TextEditorBase
{
}

class TextBoxDropDownView : DropDownEditorViewBase, IComboViewHost, ITextBoxBaseView
{
    #region Overrides

    public TextBoxDropDownView()
        : base(new ButtonsSettings(false, true, false, false))
    { }

    protected override IInputEditorElement GetEditorElement()
    {
        return new TextBoxElement(this);
    }

    #endregion

    public EditorTextBox GetViewSurface()
    {
        // The cast holds because TextBoxElement creates an EditorTextBox as its text box.
        return (EditorTextBox)GetTextBox();
    }
}
