/*
 * Declares internal contracts for the color and font pickers and their settings objects, covering
 * color and font values, text parsing and formatting, spin commands, style application, read-only
 * state and placeholder text. The picker interfaces extend INotifyPropertyChanged, so implementers
 * report property changes through that event. The settings interfaces build on ISpinnableEditor,
 * which adds the spin and text-alignment members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#region Interface IEditable

internal interface IColorPicker : INotifyPropertyChanged
{
	Color Color { get; set; }
	bool AllowTransparent { get; set; }
	bool AllowEmpty { get; set; }
	bool AllowSpinLoop { get; set; }
	string EmptyColorCaption { get; set; }
	C1.Win.Input.Pickers.ColorPicker.ColorFormatType Format { get; set; }

	/// <summary>
	/// The nullable result lets an implementation return null for unparsable input instead of a
	/// Color value.
	/// </summary>
	Color? ParseColor(string input);
	string FormatColor(Color color);
	void ResetColor();
	void Refresh();
}
/// <summary>
/// The font picker pairs the selected family name with validity flags, and FindFontIndex turns a
/// family name into an index.
/// </summary>
internal interface IFontPicker : INotifyPropertyChanged
{
	string SelectedFontFamily { get; set; }

	void Refresh();
	void Reset();
	int FindFontIndex(string fontFamily);
	bool IsValidFontFamily { get; set; }
	bool AllowInvalidFontFamily { get; set; }
}

#endregion

#region Interface IColorEditor
/// <summary>
/// Inheriting ISpinnableEditor means implementers must also supply TextAlign, TextAlignChanged,
/// SpinUp and SpinDown.
/// </summary>
internal interface IColorPickerSettings : ISpinnableEditor
{
	bool AllowTransparent { get; set; }
	bool AllowEmpty { get; set; }

	bool AllowSpinLoop { get; set; }
	Color Color { get; set; }

	string EmptyColorCaption { get; set; }

	C1.Win.Input.Pickers.ColorPicker.Styles.ColorPickerStyles Styles { get; set; }

	C1.Win.Input.Pickers.ColorPicker.ColorFormatType Format { get; set; }
}

internal interface IFontPickerSettings : ISpinnableEditor
{
	string SelectedFontFamily { get; set; }

	C1.Win.Input.Pickers.FontPicker.Styles.FontPickerStyles Styles { get; set; }
}

internal interface ISpinnableEditor
{
	event EventHandler TextAlignChanged;

	HorizontalAlignment TextAlign { get; set; }

	void SpinUp();
	void SpinDown();
}

/// <summary>
/// Lets the spin-button control enable or disable each direction separately.
/// </summary>
internal interface ISpinControl
{
	void SetSpinUpEnabled(bool enabled);
	void SetSpinDownEnabled(bool enabled);
}

#endregion

#region Interface IColorPicker
internal interface IColorHolder
{
	Color SelectedColor { get; set; }
}

/// <summary>
/// Extends IColorHolder with an event, so a notifier can also be used wherever only SelectedColor
/// is read or written.
/// </summary>
internal interface IColorNotifier : IColorHolder
{
	event EventHandler ColorChanged2;
}

#endregion

#region ICustomFormat

/// <summary>
/// Pairs the ApplyStyle method inherited from IStyleable with a settable framework Style.
/// </summary>
internal interface IStyledControl : IStyleable
{
	C1.Framework.Style FrameworkStyle { get; set; }
}

internal interface IStyleable
{
	void ApplyStyle(C1.Win.Themes.BaseStyle style, int flags);
}
#endregion

internal interface IReadOnlyState
{
	bool IsReadOnly { get; }
}

internal interface IPlaceHolderEditor
{
	object Value { get; set; }
	Color PlaceHolderColor { get; set; }
	string PlaceHolder { get; set; }
}

/// <summary>
/// Combines the INamedItem members with a SelectionChanged event.
/// </summary>
internal interface ISelectionNotifier : INamedItem
{
	event EventHandler SelectionChanged;
}

namespace C1.Win.Input.Pickers
{
	public enum ValidationBehavior
	{
		None = 0,
		ErrorMessage = 1,
	}
}
