/*
 * Paints a blinking caret by hand on a text box while the combo's drop-down is open. Opening the
 * drop-down records the system caret position and starts a timer at the system blink rate. Each
 * tick either draws a short vertical line or invalidates that strip so the text box repaints over
 * it, then reads the position again. Closing the drop-down stops the timer, and Dispose stops and
 * releases it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using C1.Util.Win;
using C1.Win.Input.MultiColumnCombo;

internal class CaretBlinker : IDisposable
{
	private bool _state;
	private Timer _caretTimer = new Timer();
	private TextBox _textBox;
	private C1MultiColumnCombo _combo;
	private Point _caretPosition;

	public CaretBlinker(C1MultiColumnCombo combo, TextBox textbox)
	{
		_combo = combo;
		_combo.DropDownOpened += new EventHandler(DropDownDropped);
		_combo.DropDownClosed += new EventHandler(DropDownUnDropped);

		_textBox = textbox;

		_caretTimer.Interval = (int)Win32.GetCaretBlinkTime();
		_caretTimer.Tick += new EventHandler(CaretTimerTick);
	}

	private void DropDownUnDropped(object sender, EventArgs e)
	{
		HideCaret();
	}

	private void DropDownDropped(object sender, EventArgs e)
	{
		this.ShowCaret();
	}

	public void ShowCaret()
	{
		Win32.GetCaretPos(ref _caretPosition);
		_caretTimer.Start();
	}

	public void HideCaret()
	{
		_caretTimer.Stop();
	}

	private void CaretTimerTick(object sender, EventArgs e)
	{
		// A tick draws when _state is true and erases when it is false, then flips it, so one on
		// and one off phase pass per interval.
		if (_state)
			DrawCaret();
		else
			DisableCaret();

		_state = !_state;

		// update the caret position
		Win32.GetCaretPos(ref _caretPosition);
	}


	private void DrawCaret()
	{
		using (Graphics graphics = Graphics.FromHwnd(this._textBox.Handle))
		{
			Color color = Color.Black;
			if (!_state)
				color = _textBox.BackColor;

			using (Pen pen = new Pen(color, 1.0f))
			{
				graphics.DrawLine(pen,
					new Point(_caretPosition.X, _caretPosition.Y),
					new Point(_caretPosition.X, _caretPosition.Y + 10));
			}
		}
	}

	private void DisableCaret()
	{
		// The 1 by 11 rectangle spans the drawn line from Y to Y+10, so invalidating it makes the
		// text box repaint over the caret.
		Rectangle r = new Rectangle(_caretPosition, new Size(1, 0 + 11));
		_textBox.Invalidate(r);
	}

	#region IDisposable Members

	public void Dispose()
	{
		_caretTimer.Stop();
		_caretTimer.Tick -= new EventHandler(CaretTimerTick);
		_caretTimer.Dispose();
	}

	#endregion
}
