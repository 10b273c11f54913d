/*
 * Defines the theme style for the multi-column combo and the provider that builds its default
 * theme. MultiColumnComboStyles adds a DropDownView sub-style to the inherited drop-down styles
 * and keeps it in the base property store under the "DropDownView" key.
 * MultiColumnComboThemeProvider.CreateEmptyTheme fills in the text-box states, drop-down, view,
 * button and underline styles with system colors and palette colors. When running on Windows 11,
 * it then overwrites part of that baseline with rounded corners and different palette colors.
 */
using System.Drawing;
using System.Drawing.Printing;

using C1.Win.Themes;
using C1.Win.Input.Styles;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util;
using C1.Framework;
using System.ComponentModel;

namespace C1.Win.Input.MultiColumnCombo
{
    /// <summary>
    /// Appearance definitions for <see cref="C1MultiColumnCombo"/> control.
    /// </summary>
	public class MultiColumnComboStyles : DropDownControlStyles
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MultiColumnComboStyles"/> class.
		/// </summary>
		internal MultiColumnComboStyles(MultiColumnComboThemeProvider owner)
			: base(owner)
		{
			// DropDownView is created here, so ShouldSerializeDropDownView and ResetDropDownView
			// can read it on a fresh instance without a null check.
			Root = "C1Input\\C1MultiColumnCombo";
			DropDownView = new DropDownViewStyles();
		}

        /// <summary>
        /// The getter and the setter both go through the base property store with the same
        /// "DropDownView" key string; changing one key without the other breaks the round trip.
        /// </summary>
        [Localization.C1Description("MultiColumnComboStyles.DropDownView", "The style containing display attributes that determine the dropdown view on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DropDownViewStyles DropDownView
		{
			get
			{
				// Any object stored under this key that is not a DropDownViewStyles makes this
				// cast throw.
				return (DropDownViewStyles)GetProperty("DropDownView");
			}
			set
			{
				SetProperty(value, "DropDownView");
			}
		}

		/// <summary>
		/// Determines whether <see cref="DropDownView"/> processing should be done during theme serialization.
		/// </summary>
		protected bool ShouldSerializeDropDownView()
		{
			// The designer finds this ShouldSerialize method by name, and the view is written out
			// only when it differs from its defaults.
			return !DropDownView.IsDefault;
		}

		/// <summary>
		/// Resets <see cref="DropDownView"/> to default settings.
		/// </summary>
		protected void ResetDropDownView()
		{
			// Resets the existing view style in place instead of assigning a new one, so the
			// stored instance stays the same.
			DropDownView.Reset();
		}
	}
}

/// <summary>
/// Contains a collection of <see cref="T:C1.Win.Input.MultiColumnCombo.MultiColumnComboStyles"/> themes. 
/// One of these themes always renders the <see cref="T:C1.Win.Input.MultiColumnCombo.C1MultiColumnCombo"/> control.
/// </summary>
internal class MultiColumnComboThemeProvider : BaseThemeProvider
{
	/// <summary>
	/// Creates an empty theme.
	/// </summary>
	/// <returns><see cref="C1.Win.Themes.BaseStyle"/> object.</returns>
	protected override BaseStyle CreateEmptyTheme()
	{
		var theme = new C1.Win.Input.MultiColumnCombo.MultiColumnComboStyles(this);
        // Both Thickness values are uniform, with 3 on every side.
        theme.Padding = new Thickness(3);
        theme.Margins = new Thickness(3);

		theme.Border = new Thickness(1);
		theme.MarkEmptyColor = Color.Red;

		// The state styles are kept in local variables because the Windows 11 block below adjusts
		// several of them again.
		var textStyle = theme.Default;
		textStyle.BackColor = SystemColors.Window;
		textStyle.ForeColor = SystemColors.WindowText;
		textStyle.BorderColor = ColorPalette.LightBorder;

		var hotStyle = theme.Hot;
		hotStyle.BorderColor = ColorPalette.DarkBorder;

		var focusedStyle = theme.Focused;
		focusedStyle.BorderColor = SystemColors.Highlight;

		var readonlyStyle = theme.Readonly;
		readonlyStyle.BackColor = SystemColors.Control;

		var disabledStyle = theme.Disabled;
		disabledStyle.ForeColor = SystemColors.GrayText;
		disabledStyle.BackColor = SystemColors.Control;
		disabledStyle.BorderColor = ColorPalette.LightestBorder;

		// Drop-down styles
		var dd = theme.DropDown;
		dd.BackColor = SystemColors.Menu;
		dd.BorderColor = SystemColors.Highlight;

        // View and search styles
		theme.DropDownView.Normal.BackColor = SystemColors.Window;
		theme.DropDownView.Normal.ForeColor = SystemColors.WindowText;
		theme.DropDownView.Normal.SearchBackColor = Color.Yellow;

		// The System.Drawing.Printing.Margins arguments are left, right, top, bottom, so cells get
		// 1 at each side and 3 above and below.
		theme.DropDownView.Normal.Margins = new Margins(1, 1, 3, 3);
		theme.DropDownView.Normal.WordWrap = false;
		theme.DropDownView.Normal.Trimming = StringTrimming.None;
        theme.DropDownView.Normal.TextAlign = TextAlignEnum.GeneralCenter;
        theme.DropDownView.Normal.ImageAlign = ImageAlignEnum.LeftCenter;

		theme.DropDownView.Highlight.BackColor = SystemColors.Highlight;
		theme.DropDownView.Highlight.ForeColor = SystemColors.HighlightText;
		theme.DropDownView.Highlight.SearchBackColor = Color.Orange;

        theme.DropDownView.Search.BackColor = SystemColors.Highlight;
		theme.DropDownView.Search.ForeColor = SystemColors.HighlightText;

		// Button styles
		var button = theme.Button;
		var btnDefault = button.Default;
		btnDefault.BackColor = SystemColors.Window;
		btnDefault.ForeColor = SystemColors.WindowText;
		btnDefault.BorderColor = SystemColors.Window;
		var btnHot = button.Hot;
		btnHot.BackColor = SystemColors.GradientInactiveCaption;
		btnHot.BorderColor = SystemColors.HotTrack;
		var btnPressed = button.Pressed;
		btnPressed.BackColor = SystemColors.GradientActiveCaption;
		btnPressed.BorderColor = SystemColors.HotTrack;
		var btnHotPressed = button.HotPressed;
		btnHotPressed.BackColor = SystemColors.GradientActiveCaption;
		btnHotPressed.BorderColor = SystemColors.HotTrack;
		var btnDisabled = button.Disabled;
		btnDisabled.ForeColor = SystemColors.ScrollBar;
		btnDisabled.BackColor = SystemColors.ControlDark;
		btnDisabled.BorderColor = SystemColors.ActiveBorder;

		// Underline styles 
		var u = theme.Underline;
		var uDefault = u.Default;
		// A width of 0 leaves the default underline with no thickness, while the focused state
		// below changes only its color.
		uDefault.Width = 0;
		uDefault.Indent = 0;
		uDefault.Color = ColorPalette.LightBorder;

		var uFocused = u.Focused;
		uFocused.Color = SystemColors.HotTrack;

		// This block runs after the whole baseline is set, so every value assigned here wins over
		// the one above.
		if (C1.Util.Win.Win32.IsWin11())
		{
			theme.Corners = new Corners(1);
			// The chained assignment gives all three state styles MidLightBorder; readonlyStyle
			// had no border color of its own before this.
			hotStyle.BorderColor = readonlyStyle.BorderColor = textStyle.BorderColor = ColorPalette.MidLightBorder;
			disabledStyle.BorderColor = ColorPalette.LightestBorder;
			btnHot.BackColor = ColorPalette.LightInactiveCaption;
			btnPressed.BackColor = btnHotPressed.BackColor = ColorPalette.LightActiveCaption;
			// This must follow the chained assignment above, so the default button glyph gets
			// MidLightBorder; run earlier, it would get LightBorder.
			btnDefault.ForeColor = textStyle.BorderColor;
			btnDisabled.ForeColor = disabledStyle.BorderColor;
			// Both values take the default button's back color, which is still
			// SystemColors.Window, so the disabled button blends into the box.
			btnDisabled.BackColor = btnDisabled.BorderColor = btnDefault.BackColor;
		}

		return theme;
	}
}
