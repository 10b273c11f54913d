/*
 * Supplies the text box part of the drop-down view. It creates an EditorTextBox as the inner
 * control and copies the element's placeholder color into the editor before base styling runs. On
 * the first render with a visible text box it collapses the selection to the start. Explicit
 * interface members expose the text box and the style.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input.Base.Controls;
using C1.Win.Input.Base.Editors;
using C1.Win.Input.Base.Views;

class TextBoxElement : InputTextBoxElementBase<IDropDownControlViewBase>, IInputEditorElement, IInputTextBoxElement
{
    #region Fields

    private readonly TextEditorBase _editor;
    private bool _moveTextBoxCaret = true;

    #endregion

	public TextBoxElement(IDropDownControlViewBase owner) : base(owner)
	{
		// The cast requires the base Control to be a TextEditorBase.
		_editor = (TextEditorBase)Control;
	}
	#region Overrides

	protected override TextBox CreateTextBoxControl()
    {
        return new EditorTextBox();
    }

    public override void Render(Graphics g, Rectangle bounds)
    {
        base.Render(g, bounds);

        if (_moveTextBoxCaret && TextBox != null && TextBox.Visible)
        {
            // Cleared first so the selection reset runs only once per element, leaving later user
            // selections alone.
            _moveTextBoxCaret = false;
            TextBox.Select(0, 0);
        }
    }

    public override void ApplyStyle()
    {
        // The color is copied before base styling runs and only when both an owner and an editor
        // exist.
        if (Owner != null && _editor != null)
            _editor.PlaceHolderColor = PlaceHolderColor;

        base.ApplyStyle();
    }

    #endregion

    #region Implementation of IInputEditorElement

    TextBox IInputTextBoxElement.TextBox
    {
        get { return TextBox; }
    }

    Style IInputEditorElement.Style
    {
        get { return Style; }
        set { Style = value; }
    }

    #endregion
}
