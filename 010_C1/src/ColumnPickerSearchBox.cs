/*
 * A TextBoxElement whose native text box is a private subclass that reports selection and answers
 * UI Automation requests. Text changes and selections are raised again as SearchTextChanged and
 * SelectionMade. The first root-object request from an automation client creates the
 * SearchBoxProvider and raises AutomationObjectCreated.
 */
using System;
using System.Windows.Forms;
using System.Windows.Automation.Provider;
using C1.Framework;

/// <summary>
/// Represents a new <see cref="TextBoxElement"/>.
/// </summary>
internal class ColumnPickerSearchBox : TextBoxElement
{
    private const int WM_GETOBJECT = 0x003D;
    private const int UiaRootObjectId = -25;

    /// <summary>
    /// Null until the first automation request, and later requests reuse the same provider.
    /// </summary>
    internal SearchBoxProvider automation;

    internal event EventHandler SearchTextChanged;
    internal event EventHandler AutomationObjectCreated;
    internal event EventHandler SelectionMade;

    protected override TextBox CreateTextBoxControl()
    {
        return new SearchTextBoxControl(this);
    }

    /// <summary>
    /// Called when the text has changed.
    /// </summary>
    public override void OnTextChanged(EventArgs e)
    {
        // Base handling runs before SearchTextChanged listeners are notified.
        base.OnTextChanged(e);

        SearchTextChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Called when the control has received the focus.
    /// </summary>
    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);

        // Focus on the element is passed to the native text box, but only once its handle exists
        // and while it is not already focused.
        if (Control.IsHandleCreated && !Control.Focused)
        {
            Control?.Focus();
        }
    }

    private class SearchTextBoxControl : TextBoxElement.TextBoxWithTabHandling
    {
        ColumnPickerSearchBox _element;
        internal SearchTextBoxControl(ColumnPickerSearchBox element)
        {
            _element = element;
        }

        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            _element.SelectionMade?.Invoke(_element, EventArgs.Empty);
        }

        protected override void WndProc(ref Message m)
        {
            // WM_GETOBJECT with UiaRootObjectId as lParam is how UI Automation asks a window for
            // its root provider, and every other message takes the normal path.
            if (m.Msg == WM_GETOBJECT && m.LParam == (IntPtr)UiaRootObjectId)
            {
                if (_element.automation == null)
                {
                    _element.automation = new SearchBoxProvider(_element);
                    _element.AutomationObjectCreated?.Invoke(_element, EventArgs.Empty);
                }

                m.Result = AutomationInteropProvider.ReturnRawElementProvider(
                    this.Handle,
                    m.WParam,
                    m.LParam,
                    _element.automation
                );
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
