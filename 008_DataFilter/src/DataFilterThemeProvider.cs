/*
 * Builds the default DataFilter theme. CreateEmptyTheme creates a DataFilterTheme, whose
 * constructor already allocates every section style object, and then fills each section in place
 * from the static Constants of the common, header, button and checkbox style classes. The button
 * constants act as the shared palette for most interactive parts: the range slider thumb, check
 * box glyphs, editor, caption glyphs and scroll thumb. Editing those constants therefore changes
 * all of these parts together. A few colors are fixed RGB literals instead, and constant changes
 * do not reach them.
 */
using System.Drawing;

using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

/// <summary>
/// Internal provider whose only own logic is the CreateEmptyTheme override. The constructor just
/// hands the control to BaseThemeProvider.
/// </summary>
internal class DataFilterThemeProvider : BaseThemeProvider
{
	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="control"></param>
	public DataFilterThemeProvider(System.Windows.Forms.Control control)
		: base(control)
	{
	}
	/// <summary>
	/// Constructs an empty theme.
	/// </summary>
	/// <returns></returns>
	protected override C1.Win.Themes.BaseStyle CreateEmptyTheme()
	{
		// The theme constructor already creates every section object, and their setters are
		// private. All code below therefore changes the objects it reads through the getters and
		// never assigns new section instances.
		C1.Win.DataFilter.Styles.DataFilterTheme style = new C1.Win.DataFilter.Styles.DataFilterTheme(this);

		// Short aliases for the per-section default constants. Each later block copies its Font,
		// colors, Margin and Padding from one of these groups.
		var c_common = DataFilterCommonStyle.Constants;
		var c_header = DataFilterHeaderStyle.Constants;
		var c_button = DataFilterButtonStyle.Constants;
		var c_checkbox = DataFilterCheckBoxStyle.Constants;


		// This replaces the Transparent focus color set by the theme constructor with the button
		// border color. ShowFocusBorder is left at the false value set there.
		style.FocusBorderColor = c_button.Border;

		#region  Common
		C1.Win.DataFilter.Styles.DataFilterCommonStyle common = style.Common;
		common.Font = c_common.Font;
		common.BackColor = c_common.BackColor;
		// The control body gets a one-unit border, while the header below gets a zero border. The
		// header's BorderColor is still assigned so that it has a value if the border is later
		// widened.
		common.Border = new Thickness(1);
		common.BorderColor = c_common.Border;
		common.Margins = c_common.Margin;
		common.Padding = c_common.Padding;
		#endregion

		#region Header
		C1.Win.DataFilter.Styles.DataFilterHeaderStyle header = style.Header;

		header.Font = c_header.Font;
		header.BackColor = c_header.BackColor;
		header.Border = new Thickness(0);
		header.BorderColor = c_header.Border;
		header.Margins = c_header.Margin;
		header.Padding = c_header.Padding;
		header.ForeColor = c_header.ForeColor;
		// The header is kept on one line. Because of this, long header text is not wrapped onto
		// further lines.
		header.WordWrap = false;
		#endregion

		#region Button
		C1.Win.DataFilter.Styles.DataFilterButtonStyle button = style.Button;

		button.Font = c_button.Font;
		button.BackColor = c_button.BackColor;
		button.Border = new Thickness(1);
		button.BorderColor = c_button.Border;
		button.Margins = c_button.Margin;
		// The button padding is a fixed Thickness here, not c_button.Padding. The check box and
		// the range slider thumb repeat the same literal, so a change made here alone does not
		// carry over to them.
		button.Padding = new Thickness(4, 2);
		button.ForeColor = c_button.ForeColor;

		//Hot
		C1.Win.DataFilter.Styles.DataFilterButtonHotStyle buttonHot = button.Hot;
		// Hot and Pressed sub-styles only set font and colors. Border widths, margins and padding
		// are not set on them at all.
		buttonHot.Font = c_button.Hot.Font;
		buttonHot.BackColor = c_button.Hot.BackColor;
		buttonHot.BorderColor = c_button.Hot.Border;
		buttonHot.ForeColor = c_button.Hot.ForeColor;
		//Pressed
		C1.Win.DataFilter.Styles.DataFilterButtonPressedStyle buttonPressed = button.Pressed;
		buttonPressed.Font = c_button.Pressed.Font;
		buttonPressed.BackColor = c_button.Pressed.BackColor;
		buttonPressed.BorderColor = c_button.Pressed.Border;
		buttonPressed.ForeColor = c_button.Pressed.ForeColor;

		// The range slider bar takes the button border color. Its thumb is typed as a
		// DataFilterButtonStyle and is filled field for field like the button above, so both look
		// alike by default.
		style.RangeSlider.BarColor = c_button.Border;

		C1.Win.DataFilter.Styles.DataFilterButtonStyle thumb = style.RangeSlider.Thumb;

		thumb.Font = c_button.Font;
		thumb.BackColor = c_button.BackColor;
		thumb.Border = new Thickness(1);
		thumb.BorderColor = c_button.Border;
		thumb.Margins = c_button.Margin;
		thumb.Padding = new Thickness(4, 2);
		thumb.ForeColor = c_button.ForeColor;

		//Hot
		C1.Win.DataFilter.Styles.DataFilterButtonHotStyle thumbHot = thumb.Hot;
		thumbHot.Font = c_button.Hot.Font;
		thumbHot.BackColor = c_button.Hot.BackColor;
		thumbHot.BorderColor = c_button.Hot.Border;
		thumbHot.ForeColor = c_button.Hot.ForeColor;
		//Pressed
		C1.Win.DataFilter.Styles.DataFilterButtonPressedStyle thumbPressed = thumb.Pressed;
		thumbPressed.Font = c_button.Pressed.Font;
		thumbPressed.BackColor = c_button.Pressed.BackColor;
		thumbPressed.BorderColor = c_button.Pressed.Border;
		thumbPressed.ForeColor = c_button.Pressed.ForeColor;
		#endregion

		#region CheckBox
		// The check box section takes its base look from the checkbox constants. Its glyph and the
		// glyph's three states take theirs from the button constants.
		C1.Win.DataFilter.Styles.DataFilterCheckBoxStyle checkBox = style.CheckBox;

		checkBox.Font = c_checkbox.Font;
		checkBox.BackColor = c_checkbox.BackColor;
		checkBox.Border = new Thickness(0);
		checkBox.BorderColor = c_checkbox.Border;
		checkBox.Margins = c_checkbox.Margin;
		checkBox.Padding = new Thickness(4, 2);
		checkBox.ForeColor = c_checkbox.ForeColor;

		//Glyph
		C1.Win.DataFilter.Styles.DataFilterCheckBoxGlyphStyle glyph = checkBox.Glyph;
		// The glyph container only carries spacing. The visible colors come from the Checked,
		// Unchecked and Indeterminate styles set below.
		glyph.Padding = c_button.Padding;
		glyph.Margins = c_button.Margin;

		//Checked
		C1.Win.DataFilter.Styles.DataFilterCheckedGlyphStyle glyphChecked = glyph.Checked;
		// All three glyph states (Checked, Unchecked and Indeterminate) are given the same button
		// values. By default they look the same, and only later theme changes can set them apart.
		glyphChecked.Font = c_button.Font;
		glyphChecked.BackColor = c_button.BackColor;
		glyphChecked.BorderColor = c_button.Border;
		glyphChecked.Margins = c_button.Margin;
		glyphChecked.Padding = c_button.Padding;
		glyphChecked.ForeColor = c_button.ForeColor;
		//Checked+Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle glyphCheckedHot = glyphChecked.Hot;
		glyphCheckedHot.Font = c_button.Hot.Font;
		glyphCheckedHot.BackColor = c_button.Hot.BackColor;
		glyphCheckedHot.BorderColor = c_button.Hot.Border;
		glyphCheckedHot.ForeColor = c_button.Hot.ForeColor;
		//Checked+Pressed
		C1.Win.DataFilter.Styles.BaseSubItemStyle glyphCheckedPressed = glyphChecked.Pressed;
		glyphCheckedPressed.Font = c_button.Pressed.Font;
		glyphCheckedPressed.BackColor = c_button.Pressed.BackColor;
		glyphCheckedPressed.BorderColor = c_button.Pressed.Border;
		glyphCheckedPressed.ForeColor = c_button.Pressed.ForeColor;

		//UnChecked
		C1.Win.DataFilter.Styles.DataFilterUncheckedGlyphStyle glyphUnChecked = glyph.Unchecked;
		glyphUnChecked.Font = c_button.Font;
		glyphUnChecked.BackColor = c_button.BackColor;
		glyphUnChecked.BorderColor = c_button.Border;
		glyphUnChecked.Margins = c_button.Margin;
		glyphUnChecked.Padding = c_button.Padding;
		glyphUnChecked.ForeColor = c_button.ForeColor;
		//UnChecked+Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle glyphUnCheckedHot = glyphUnChecked.Hot;
		glyphUnCheckedHot.Font = c_button.Hot.Font;
		glyphUnCheckedHot.BackColor = c_button.Hot.BackColor;
		glyphUnCheckedHot.BorderColor = c_button.Hot.Border;
		glyphUnCheckedHot.ForeColor = c_button.Hot.ForeColor;
		//UnChecked+Pressed
		C1.Win.DataFilter.Styles.BaseSubItemStyle glyphUnCheckedPressed = glyphUnChecked.Pressed;
		glyphUnCheckedPressed.Font = c_button.Pressed.Font;
		glyphUnCheckedPressed.BackColor = c_button.Pressed.BackColor;
		glyphUnCheckedPressed.BorderColor = c_button.Pressed.Border;
		glyphUnCheckedPressed.ForeColor = c_button.Pressed.ForeColor;

		//Indeterminate
		C1.Win.DataFilter.Styles.DataFilterIndeterminateGlyphStyle glyphIndeterminate = glyph.Indeterminate;
		glyphIndeterminate.Font = c_button.Font;
		glyphIndeterminate.BackColor = c_button.BackColor;
		glyphIndeterminate.BorderColor = c_button.Border;
		glyphIndeterminate.Margins = c_button.Margin;
		glyphIndeterminate.Padding = c_button.Padding;
		glyphIndeterminate.ForeColor = c_button.ForeColor;
		//Indeterminate+Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle glyphIndeterminateHot = glyphIndeterminate.Hot;
		glyphIndeterminateHot.Font = c_button.Hot.Font;
		glyphIndeterminateHot.BackColor = c_button.Hot.BackColor;
		glyphIndeterminateHot.BorderColor = c_button.Hot.Border;
		glyphIndeterminateHot.ForeColor = c_button.Hot.ForeColor;
		//Indeterminate+Pressed
		C1.Win.DataFilter.Styles.BaseSubItemStyle glyphIndeterminatePressed = glyphIndeterminate.Pressed;
		glyphIndeterminatePressed.Font = c_button.Pressed.Font;
		glyphIndeterminatePressed.BackColor = c_button.Pressed.BackColor;
		glyphIndeterminatePressed.BorderColor = c_button.Pressed.Border;
		glyphIndeterminatePressed.ForeColor = c_button.Pressed.ForeColor;
		#endregion

		#region Filter
		C1.Win.DataFilter.Styles.DataFilterFilterStyle filterItem = style.Filter;

		// Filter items reuse the checkbox font, colors and margins. Only their padding comes from
		// DataFilterFilterStyle.Constants.Padding.
		filterItem.Font = c_checkbox.Font;
		filterItem.BackColor = c_checkbox.BackColor;
		filterItem.Border = new Thickness(0);
		filterItem.BorderColor = c_checkbox.Border;
		filterItem.Margins = c_checkbox.Margin;
		filterItem.Padding = new Thickness(DataFilterFilterStyle.Constants.Padding);
		filterItem.ForeColor = c_checkbox.ForeColor;
		#endregion

		#region Editor
		C1.Win.DataFilter.Styles.DataFilterEditorStyle editor = style.Editor;

		// The editor copies the button look with a one-unit border. Its padding comes from
		// DataFilterEditorStyle.Constants.Padding instead.
		editor.Font = c_button.Font;
		editor.BackColor = c_button.BackColor;
		editor.Border = new Thickness(1);
		editor.BorderColor = c_button.Border;
		editor.Margins = c_button.Margin;
		editor.Padding = new Thickness(DataFilterEditorStyle.Constants.Padding);
		editor.ForeColor = c_button.ForeColor;
		
		//Hot
		C1.Win.DataFilter.Styles.DataFilterEditorHotStyle editorHot = editor.Hot;
		editorHot.Font = c_button.Hot.Font;
		editorHot.BackColor = c_button.Hot.BackColor;
		editorHot.BorderColor = c_button.Hot.Border;
		editorHot.ForeColor = c_button.Hot.ForeColor;

		//Selected
		C1.Win.DataFilter.Styles.DataFilterEditorSelectedStyle editorSelected = editor.Selected;
		// Editor states map onto button states in this way: Hot goes to Hot, Selected goes to
		// Pressed, and HotSelected goes to HotPressed.
		editorSelected.Font = c_button.Pressed.Font;
		editorSelected.BackColor = c_button.Pressed.BackColor;
		editorSelected.BorderColor = c_button.Pressed.Border;
		editorSelected.ForeColor = c_button.Pressed.ForeColor;

		//Selected+Hot
		C1.Win.DataFilter.Styles.DataFilterEditorHotSelectedStyle editorHotSelected = editor.HotSelected;
		editorHotSelected.Font = c_button.HotPressed.Font;
		editorHotSelected.BackColor = c_button.HotPressed.BackColor;
		editorHotSelected.BorderColor = c_button.HotPressed.Border;
		editorHotSelected.ForeColor = c_button.HotPressed.ForeColor;

		//Arrow
		C1.Win.DataFilter.Styles.DataFilterArrowStyle arrow = editor.Arrow;
		arrow.Font = c_button.Font;
		arrow.BackColor = c_button.BackColor;
		arrow.BorderColor = c_button.Border;
		arrow.Margins = c_button.Margin;
		arrow.Padding = c_button.Padding;
		// The arrow's normal foreground is a fixed RGB value. The Hot and Pressed states below
		// switch it to Color.Black, so the arrow's look on hover and press does not follow the
		// button constants.
		arrow.ForeColor = Color.FromArgb(68, 68, 68);

		//Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle arrowHot = arrow.Hot;
		arrowHot.Font = c_button.Hot.Font;
		arrowHot.BackColor = c_button.Hot.BackColor;
		arrowHot.BorderColor = c_button.Hot.Border;
		arrowHot.ForeColor = Color.Black;

		C1.Win.DataFilter.Styles.BaseSubItemStyle arrowPressed = arrow.Pressed;
		arrowPressed.Font = c_button.Pressed.Font;
		arrowPressed.BackColor = c_button.Pressed.BackColor;
		arrowPressed.BorderColor = c_button.Pressed.Border;
		arrowPressed.ForeColor = Color.Black;

		#endregion

		#region FilterCaption
		C1.Win.DataFilter.Styles.DataFilterCaptionStyle filterCaption = style.FilterCaption;

		// Filter captions copy the header font and colors, but they get their own literal padding
		// and zero border. WordWrap is also turned off here.
		filterCaption.Font = c_header.Font;
		filterCaption.BackColor = c_header.BackColor;
		filterCaption.Border = new Thickness(0);
		filterCaption.BorderColor = c_header.Border;
		filterCaption.Margins = c_header.Margin;
		filterCaption.Padding = new Thickness(3, 3, 3, 6);
		filterCaption.ForeColor = c_header.ForeColor;
		filterCaption.VerticalAlignment = Alignment.BottomLeft;
		filterCaption.HorizontalAlignment = Alignment.CenterLeft;
		filterCaption.WordWrap = false;

		//Glyph
		C1.Win.DataFilter.Styles.DataFilterCaptionGlyphStyle captionGlyph = filterCaption.Glyph;
		captionGlyph.Padding = c_button.Padding;
		captionGlyph.Margins = c_button.Margin;
		// The caption's expand/collapse glyph uses the small glyph size.
		captionGlyph.GlyphSize = GlyphSize.Small;

		//Expanded
		C1.Win.DataFilter.Styles.DataFilterExpandedGlyphStyle expandedGlyph = captionGlyph.Expanded;
		// The Expanded and Collapsed glyph states get identical button-based values. Only a later
		// theme change makes the two states look different.
		expandedGlyph.Font = c_button.Font;
		expandedGlyph.BackColor = c_button.BackColor;
		expandedGlyph.BorderColor = c_button.Border;
		expandedGlyph.Margins = c_button.Margin;
		expandedGlyph.Padding = c_button.Padding;
		expandedGlyph.ForeColor = c_button.ForeColor;
		//Expanded+Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle expandedGlyphHot = expandedGlyph.Hot;
		expandedGlyphHot.Font = c_button.Hot.Font;
		expandedGlyphHot.BackColor = c_button.Hot.BackColor;
		expandedGlyphHot.BorderColor = c_button.Hot.Border;
		expandedGlyphHot.ForeColor = c_button.Hot.ForeColor;
		//Expanded+Pressed
		C1.Win.DataFilter.Styles.BaseSubItemStyle expandedGlyphPressed = expandedGlyph.Pressed;
		expandedGlyphPressed.Font = c_button.Pressed.Font;
		expandedGlyphPressed.BackColor = c_button.Pressed.BackColor;
		expandedGlyphPressed.BorderColor = c_button.Pressed.Border;
		expandedGlyphPressed.ForeColor = c_button.Pressed.ForeColor;

		//Collapsed
		C1.Win.DataFilter.Styles.DataFilterCollapsedGlyphStyle CollapsedGlyph = captionGlyph.Collapsed;
		CollapsedGlyph.Font = c_button.Font;
		CollapsedGlyph.BackColor = c_button.BackColor;
		CollapsedGlyph.BorderColor = c_button.Border;
		CollapsedGlyph.Margins = c_button.Margin;
		CollapsedGlyph.Padding = c_button.Padding;
		CollapsedGlyph.ForeColor = c_button.ForeColor;
		//Collapsed+Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle CollapsedGlyphHot = CollapsedGlyph.Hot;
		CollapsedGlyphHot.Font = c_button.Hot.Font;
		CollapsedGlyphHot.BackColor = c_button.Hot.BackColor;
		CollapsedGlyphHot.BorderColor = c_button.Hot.Border;
		CollapsedGlyphHot.ForeColor = c_button.Hot.ForeColor;
		//Collapsed+Pressed
		C1.Win.DataFilter.Styles.BaseSubItemStyle CollapsedGlyphPressed = CollapsedGlyph.Pressed;
		CollapsedGlyphPressed.Font = c_button.Pressed.Font;
		CollapsedGlyphPressed.BackColor = c_button.Pressed.BackColor;
		CollapsedGlyphPressed.BorderColor = c_button.Pressed.Border;
		CollapsedGlyphPressed.ForeColor = c_button.Pressed.ForeColor;

		//FilterClear
		C1.Win.DataFilter.Styles.DataFilterClearGlyphStyle clearGlyph = filterCaption.FilterClearGlyph;
		clearGlyph.Font = c_button.Font;
		clearGlyph.BackColor = c_button.BackColor;
		clearGlyph.BorderColor = c_button.Hot.Border;
		clearGlyph.Margins = c_button.Margin;
		clearGlyph.Padding = c_button.Padding;
		// The clear glyph's foreground is one fixed RGB literal, repeated in its Hot and Pressed
		// states. It therefore keeps the same color on hover and press, while its back and border
		// colors follow the button states.
		clearGlyph.ForeColor = Color.FromArgb(237, 61, 59);
		//FilterClear+Hot
		C1.Win.DataFilter.Styles.BaseSubItemStyle clearGlyphHot = clearGlyph.Hot;
		clearGlyphHot.Font = c_button.Hot.Font;
		clearGlyphHot.BackColor = c_button.Hot.BackColor;
		clearGlyphHot.BorderColor = c_button.Hot.Border;
		clearGlyphHot.ForeColor = Color.FromArgb(237, 61, 59);
		//FilterClear+Pressed
		C1.Win.DataFilter.Styles.BaseSubItemStyle clearGlyphPressed = clearGlyph.Pressed;
		clearGlyphPressed.Font = c_button.Pressed.Font;
		clearGlyphPressed.BackColor = c_button.Pressed.BackColor;
		clearGlyphPressed.BorderColor = c_button.Pressed.Border;
		clearGlyphPressed.ForeColor = Color.FromArgb(237, 61, 59);
		#endregion
		
		#region ScrollBar
		C1.Win.DataFilter.Styles.DataFilterScrollBarStyle scrollBar = style.ScrollBar;
		// The scroll bar frame is taken from the common constants and has a one-unit border. Its
		// buttons use the header palette, and its thumb uses the button palette.
		scrollBar.BackColor = DataFilterCommonStyle.Constants.BackColor;
		scrollBar.BorderColor = DataFilterCommonStyle.Constants.Border;
		scrollBar.Border = new Thickness(1);

		C1.Win.DataFilter.Styles.DataFilterScrollButtonsStyle buttons = scrollBar.Buttons;
		buttons.Font = c_header.Font;
		buttons.BackColor = c_header.BackColor;
		buttons.BorderColor = c_header.Border;
		buttons.ForeColor = c_header.ForeColor;

		C1.Win.DataFilter.Styles.DataFilterScrollButtonsHotStyle buttonsHot = buttons.Hot;
		// The hot scroll button background is a fixed literal. The scroll thumb's hot state below
		// uses the same literal.
		buttonsHot.BackColor = Color.FromArgb(166, 166, 166);
		buttonsHot.BorderColor = c_header.Border;
		buttonsHot.ForeColor = c_header.ForeColor;

		C1.Win.DataFilter.Styles.DataFilterScrollButtonsPressedStyle buttonsPressed = buttons.Pressed;
		buttonsPressed.BorderColor = c_header.Border;
		// This reads back the BorderColor that was just assigned, so the pressed background equals
		// c_header.Border. If the two lines were swapped, the background would take whatever
		// border color the object held before.
		buttonsPressed.BackColor = buttonsPressed.BorderColor;
		buttonsPressed.ForeColor = c_header.ForeColor;

		C1.Win.DataFilter.Styles.DataFilterScrollThumbStyle thumb1 = scrollBar.Thumb;
		thumb1.Font = c_button.Font;
		thumb1.BackColor = c_button.BackColor;
		thumb1.BorderColor = c_button.Border;

		C1.Win.DataFilter.Styles.DataFilterScrollThumbHotStyle thumb1Hot = thumb1.Hot;
		thumb1Hot.BackColor = Color.FromArgb(166, 166, 166);
		thumb1Hot.BorderColor = c_header.Border;

		C1.Win.DataFilter.Styles.DataFilterScrollThumbPressedStyle thumb1Pressed = thumb1.Pressed;
		thumb1Pressed.BorderColor = c_header.Border;
		// Same order dependence as the pressed scroll button: BorderColor must be set first, so
		// that the pressed thumb is filled with the header border color.
		thumb1Pressed.BackColor = thumb1Pressed.BorderColor;
		#endregion

	
		// The method returns the fully filled theme. Sections not touched above, such as the
		// thumb's border width, keep the values their own constructors gave them.
		return style;
	}
}
