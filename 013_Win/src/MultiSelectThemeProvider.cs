using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.Themes;
using C1.Win.TreeView;
using C1.Win.TreeView.Styles;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Handles the styles behavior 
/// </summary>
internal class MultiSelectThemeProvider : StyledThemeProvider
{
	#region Members
	// The CheckList element used for rendering.
	C1CheckList _checkList;

	// The FlexCheckList element used for rendering.
	C1CheckList _flexCheckList;

	/// <summary>
	/// This second provider holds the tag editor styles that MultiSelectStyles.TagEditor forwards
	/// to.
	/// </summary>
	TagEditorThemeProvider _host;
	#endregion

	#region Properties
	/// <summary>
	/// Gets or sets the theme provider that holds the tag editor styles.
	/// </summary>
	public TagEditorThemeProvider Host
	{
		get
		{
			return _host;
		}
		set
		{
			_host = value;
		}
	}
	#endregion

	#region Constructors
	/// <summary>
	/// Initializes a new instance of the <see cref="MultiSelectThemeProvider"/> class.
	/// </summary>
	/// <param name="owner">The owner.</param>
	public MultiSelectThemeProvider(Control owner) : base(owner)
	{ }

	/// <summary>
	/// Gets the <see cref="C1CheckList"/> used to paint lists.
	/// </summary>
	public C1CheckList PrimaryCheckList
	{
		get
		{
			return _checkList;
		}
	}
	/// <summary>
	/// Must be called before ApplyThemeToCheckLists, ApplyFont or any access to CheckList; both
	/// lists are required, because those methods do not check for null.
	/// </summary>
	public void SetCheckLists(C1CheckList checkList, C1CheckList flexCheckList)
	{
		_checkList = checkList;
		_flexCheckList = flexCheckList;
	}
	#endregion

	#region Overrides
	internal void ApplyThemeToCheckLists(object sender)
	{
		_checkList.ThemeChanged(sender);
		// BorderStyle is set after ThemeChanged so that the theme cannot bring back a border
		// around the embedded lists.
		_checkList.BorderStyle = BorderStyle.None;
		_flexCheckList.ThemeChanged(sender);
		_flexCheckList.BorderStyle = BorderStyle.None;
	}

	public void ApplyFont(Font font)
	{
		_checkList.Font = font;
		// The font is set on both the control and its styles so that the theme font cannot
		// override the control font.
		_checkList.Styles.Font = font;
		_flexCheckList.Font = font;
		_flexCheckList.Styles.Font = font;
	}

	/// <summary>
	/// Creates an empty <see cref="MultiSelectStyles"/> theme using
	/// appropriate settings dependent on the currnet color scheme.
	/// </summary>
	/// <returns>The new theme.</returns>
	protected override BaseStyle CreateEmptyTheme()
	{
		var result = new MultiSelectStyles(this);
		var dropDownButton = result.DropDownButton;
		dropDownButton.BackColor = SystemColors.Control;
		// The default button has a 1 px border on the left side only, which separates it from the
		// text.
		dropDownButton.Border = new Thickness(1, 0, 0, 0);
		dropDownButton.BorderColor = SystemColors.ActiveBorder;
		dropDownButton.ForeColor = Color.Gray;
		dropDownButton.Margins = Thickness.Empty;
		dropDownButton.Padding = new Thickness(2);
		dropDownButton.Corners = 0;
		dropDownButton.Image = null;
		result.DropDown.Corners = (Corners)0;
		result.DropDown.BorderColor = SystemColors.ActiveBorder;
		var hot = dropDownButton.Hot;
		hot.BackColor = SystemColors.Control;
		hot.Border = new Thickness(1, 0, 0, 0);
		hot.BorderColor = SystemColors.ActiveBorder;
		hot.ForeColor = SystemColors.ControlText;
		var pressed = dropDownButton.Pressed;
		pressed.BackColor = SystemColors.Control;
		pressed.Border = new Thickness(1, 0, 0, 0);
		pressed.BorderColor = SystemColors.ActiveBorder;
		pressed.ForeColor = SystemColors.ControlText;
		var hotPressed = dropDownButton.HotPressed;
		hotPressed.BackColor = SystemColors.Control;
		hotPressed.Border = new Thickness(1, 0, 0, 0);
		hotPressed.BorderColor = SystemColors.ActiveBorder;
		hotPressed.ForeColor = SystemColors.ControlText;
		var disabled = dropDownButton.Disabled;
		disabled.BackColor = SystemColors.Control;
		disabled.Border = new Thickness(1, 0, 0, 0);
		disabled.BorderColor = SystemColors.ActiveBorder;
		disabled.ForeColor = SystemColors.InactiveCaptionText;

		if (C1.Util.Win.Win32.IsWin11())
		{
			// On Windows 11 the flat colours overwrite the classic ones set above, so these
			// assignments must stay after them.
			var c = ControlPaint.Light(SystemColors.WindowFrame, 0.5f);
			dropDownButton.BackColor = SystemColors.Window;
			dropDownButton.ForeColor = c;
			hot.BackColor = ControlPaint.Light(SystemColors.GradientInactiveCaption);
			hot.ForeColor = c;
			// Pressed and hot-pressed share one background colour.
			pressed.BackColor = hotPressed.BackColor = ControlPaint.Light(SystemColors.GradientActiveCaption);
			pressed.ForeColor = c;
			// The disabled border matches the background, which makes the border invisible.
			disabled.BackColor = disabled.BorderColor = dropDownButton.BackColor;
			disabled.ForeColor = ControlPaint.Light(SystemColors.WindowFrame, 1.35f);
		}
		return result;
	}
	#endregion
}
