/*
 * Wraps a WinForms control as a filter value editor element. If the control implements
 * IValueEditor, the value, change notification, styling and disposal all go through that
 * interface. Otherwise the control's Text is the value and TextChanged signals changes. Either
 * way, changes surface through this adapter's ValueChanged.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using C1.Win.Themes;

internal class ValueEditorAdapter : ControlHostElement, IValueEditor, IDropDownValueEditor
{
	private readonly IValueEditor editor;
	private object appliedTheme;

	public ValueEditorAdapter(Control control)
	{
		Control = control;
		Focusable = true;
		if (control is IValueEditor valueEditor) // the job of this helper to proxy calls more naturally to the "old" C1Input controls, and a new IValueEditor interface
		{
			editor = valueEditor;
			editor.ValueChanged += ValueChanged_Value;
		}
		else
		{
			Control!.TextChanged += Control_TextChanged;
		}
	}

	private void Control_TextChanged(object? sender, EventArgs? e)
	{
		RaiseValueChanged();
	}

	private void ValueChanged_Value(object? sender, EventArgs? e)
	{
		RaiseValueChanged();
	}

	public object? Value
	{
		get
		{
			// Plain controls yield a string. The setter stores value.ToString(), so null becomes
			// null text.
			return editor is not null ? editor.Value : Control.Text;
		}

		set
		{
			if (editor is not null)
			{
				editor.Value = value;
			}
			else
			{
				Control!.Text = value?.ToString();
			}
		}
	}

	public event EventHandler? ValueChanged;

	protected void RaiseValueChanged()
	{
		ValueChanged?.Invoke(this, EventArgs.Empty);
	}

	public void ApplyStyle(FilterEditorTheme theme)
	{
		editor?.ApplyStyle(theme);
	}

	public void ApplyTheme(BaseThemeProvider themeProvider)
	{
		// A theme is applied once per distinct InnerTheme object. ThemeChanged is found by
		// reflection as a public or non-public instance method taking one object, and controls
		// without it are skipped.
		if (appliedTheme != themeProvider.InnerTheme)
		{
			appliedTheme = themeProvider.InnerTheme;
			MethodInfo? method = Control?.GetType()?.GetMethod("ThemeChanged", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new[] { typeof(object) }, null);
			if (method is not null)
			{
				method.Invoke(Control, new object[] { themeProvider.InnerTheme });
			}
		}
	}

	public void Dispose()
	{
		if (editor is not null)
		{
			editor.ValueChanged -= ValueChanged_Value;
			editor.Dispose();
		}
		else
		{
			Control.TextChanged -= Control_TextChanged;
			Control.Dispose();
		}
	}

	public override void ApplyStyle()
	{
	}

	public override void OnGotFocus(EventArgs e)
	{
		base.OnGotFocus(e);
		Control.Focus();
		IsHot = Control == null || Control.ContainsFocus;
	}

	public override void Layout(Graphics g)
	{
		// Only when the element is marked dirty and auto-sized does it adopt the hosted control's
		// size, and then the dirty flag is cleared.
		if (IsDirty && AutoSize)
		{
			SetSize(Control.Size);
			SetDirty(false);
		}

		base.Layout(g);
	}

	bool IValueEditor.Enabled
	{
		get => Enabled;
		set => Enabled = value;
	}
}
