/*
 * Shows a tooltip for the error under the mouse and keeps an info panel showing the model's first
 * error. On each mouse move over the host it looks for an error range that holds the character
 * under the pointer. It shows the tip once per error and hides it when the pointer is over no
 * error. Expression changes in the model refresh the panel text.
 */
using C1.ExpressionEditor.Engine;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

internal class ErrorTooltipController : HostedController
{
    // the panel that displays the error message
    private EditorHostPanel m_infoPopup;

    private EditorModel m_model;

    // the info of error located in cursor location
    private ErrorInfo m_selectedItem;

    public ErrorTooltipController(EditorControl editor, EditorHostPanel infoPopup, EditorModel model)
        : base(editor)
    {
        this.m_model = model;
        this.m_infoPopup = infoPopup;

        // Subscribing reads m_model, so the fields must be set first.
        this.OnActivate();
    }

    /// <summary>Updates current information that is displayed.</summary>
    public void UpdateErrorMessage()
    {
        var firstError = this.m_model.GetErrors().FirstOrDefault();

        // With no errors the panel is given null text.
        this.m_infoPopup.SetText(firstError != null ? firstError.FullMessage : null);
    }

    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Expression")
        {
            this.UpdateErrorMessage();
        }
    }

    private void OnHostMouseMove(object sender, MouseEventArgs m)
    {
        if (this.m_model.GetErrors().Count > 0)
        {
            int cursorOffset = base.Host.GetCharIndexFromPosition(m.Location);
            // Offset 0 is never matched, so the first character never shows a tip.
            if (cursorOffset > 0)
            {
                foreach (ErrorInfo errorInfo in this.m_model.GetErrors())
                {
                    int errorStartPos = errorInfo.Position;
                    int errorEndPos = errorInfo.Position + errorInfo.Length;
                    // The end bound is inclusive: an error at Position 4 with Length 3 answers
                    // offsets 4 to 7.
                    if (errorStartPos <= cursorOffset && cursorOffset <= errorEndPos)
                    {
                        // An error whose tip is already on screen is not shown again on each move.
                        if (this.m_selectedItem != null && base.Host.ErrorPopup.Active && this.m_selectedItem.Equals(errorInfo))
                        {
                            return;
                        }
                        
                        base.Host.ShowErrorTip(errorInfo, cursorOffset);
                        this.m_selectedItem = errorInfo;
                        return;
                    }
                }
            }
        }

        // Reached when there are no errors or the pointer is over none of them, so the tip is
        // hidden.
        m_selectedItem = null;
        base.Host.ErrorPopup.Hide();
    }

    protected override void OnActivate()
    {
        m_model.PropertyChangedEvent += OnModelPropertyChanged;
        base.Host.MouseMove += OnHostMouseMove;
    }

    protected override void OnDeactivate()
    {
        m_model.PropertyChangedEvent -= OnModelPropertyChanged;
        base.Host.MouseMove -= OnHostMouseMove;
    }

    protected override void ApplyState()
    {
        base.Host.ErrorPopup.Hide();
        m_infoPopup.SetText(string.Empty);

        base.ApplyState();
    }
}
