/*
 * Caption text element that raises a single FocusChange event, after the base handling, whenever
 * it gains or loses focus.
 */
using System;

using C1.Framework;

internal class PickerTextElement : TextElement
{
    private event EventHandler FocusChanged;

    internal event EventHandler FocusChange
    {
        add
        {
            FocusChanged += value;
        }
        remove
        {
            FocusChanged -= value;
        }
    }

    public override void OnClick(EventArgs e)
    {
        base.OnClick(e);
    }

    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        // Listeners read Focused to tell gain from loss.
        FocusChanged?.Invoke(this, EventArgs.Empty);
    }

    public override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        FocusChanged?.Invoke(this, EventArgs.Empty);
    }
}
