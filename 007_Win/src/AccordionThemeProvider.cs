/*
 * Builds the built-in accordion theme by copying colors, brushes and spacing from the shared
 * ColorSchemes instance into a new AccordionStyles tree. CreateEmptyTheme fills the styles in a
 * fixed order: the control-wide Common style first, then the page header and its states, then the
 * header button, then the page body. The order matters because the button's fore colors are read
 * back from the header states set just before them. The disabled look of the control, header,
 * button and page all comes from the Active scheme's DisabledState.
 */
using C1.Framework;
using C1.Win.Accordion.Styles;
using C1.Win.Themes;
using System.Drawing;
using System.Windows.Forms;

internal class AccordionThemeProvider : BaseThemeProvider
{
	public AccordionThemeProvider(Control control)
		: base(control)
	{
	}

	protected override BaseStyle CreateEmptyTheme()
	{
		// Each scheme below is read once and then reused across several target styles; the theme
		// is built fresh on every call.
		AccordionStyles styles = new AccordionStyles(this);
		HeaderStateStyle normal = ColorSchemes.Instance.Normal;
		HeaderStateStyle plain = ColorSchemes.Instance.Plain;
		HeaderStateStyle active = ColorSchemes.Instance.Active;
		HeaderStateStyle hovered = ColorSchemes.Instance.Hovered;

		AccordionStyle common = styles.Common;
		common.Default.CopyBrushFrom(normal.BackgroundBrush);
		common.Default.BackColor = normal.BackgroundBrush.BackColor;
		common.ShowBorder = true;
		common.Default.BorderColor = plain.BorderColor;
		common.Margins = (Thickness)normal.Margin;
		common.Padding = (Thickness)normal.Padding;
		common.Disabled.CopyBrushFrom(active.DisabledState.BackgroundBrush);
		common.Disabled.BackColor = active.DisabledState.BackgroundBrush.BackColor;
		common.Disabled.BorderColor = active.DisabledState.BorderColor;

		AccordionPageHeaderStyle header = styles.Pages.Header;
		header.Default.CopyBrushFrom(hovered.BackgroundBrush);
		header.Default.BackColor = hovered.BackColor;
		header.Default.ForeColor = hovered.ForeColor;

		// These four values are the same ones the HeaderTextItemStyle constructor assigns, so the
		// header text starts from its own defaults.
		HeaderTextItemStyle headerText = header.HeaderText;
		headerText.Padding = AccordionResources.IconPadding;
		headerText.WordWrap = false;
		headerText.Trimming = StringTrimming.None;
		headerText.TextDirection = default(TextDirection);

		// The header's Hot state follows the HotState of the hovered scheme, so brush, back color
		// and fore color change together on mouse-over.
		BasePageHeaderStyle hot = header.Hot;
		hot.CopyBrushFrom(hovered.HotState.BackgroundBrush);
		hot.BackColor = hovered.HotState.BackColor;
		hot.ForeColor = hovered.HotState.ForeColor;

		BasePageHeaderStyle disabled = header.Disabled;
		disabled.CopyBrushFrom(active.DisabledState.BackgroundBrush);
		disabled.BackColor = active.DisabledState.BackColor;
		disabled.ForeColor = active.DisabledState.ForeColor;

		// buttonBrush is the scheme's own hovered brush object, so making it transparent here also
		// changes it for anything else that reads hovered.BackgroundBrush afterwards.
		BackgroundBrushProvider buttonBrush = hovered.BackgroundBrush;
		buttonBrush.BackColor = Color.Transparent;

		// The button keeps a transparent back and border in all four states so only the header
		// behind it shows, while its text color tracks the matching header state.
		AccordionPageHeaderButtonStyle button = styles.Pages.Header.HeaderButton;
		button.Corners = 0;
		button.Border = Thickness.Empty;
		button.Default.BackColor = Color.Transparent;
		button.Default.CopyBrushFrom(buttonBrush);
		button.Default.BorderColor = Color.Transparent;
		// Reads the header fore colors assigned above, so the header must be configured before the
		// button.
		button.Default.ForeColor = header.Default.ForeColor;
		button.Hot.BackColor = Color.Transparent;
		button.Hot.CopyBrushFrom(buttonBrush);
		button.Hot.BorderColor = Color.Transparent;
		button.Hot.ForeColor = header.Hot.ForeColor;
		button.Pressed.BackColor = Color.Transparent;
		button.Pressed.CopyBrushFrom(buttonBrush);
		button.Pressed.BorderColor = Color.Transparent;
		button.Pressed.ForeColor = header.Hot.ForeColor;
		button.Disabled.BackColor = Color.Transparent;
		button.Disabled.CopyBrushFrom(buttonBrush);
		button.Disabled.BorderColor = Color.Transparent;
		button.Disabled.ForeColor = header.Disabled.ForeColor;
		// Stores the configured button back on the header.
		header.HeaderButton = button;

		// Pages get a 1-unit border with square corners and a 5-unit margin on all sides, and take
		// their body colors from the Active scheme.
		AccordionPageStyle pages = styles.Pages;
		pages.Border = (Thickness)1;
		pages.Corners = 0;
		pages.Margins = new Thickness(5);
		// Stores the configured header back on the page style.
		pages.Header = header;
		pages.Default.CopyBrushFrom(active.BackgroundBrush);
		pages.Default.BackColor = active.BackColor;
		pages.Default.BorderColor = plain.BorderColor;
		pages.Default.ForeColor = active.ForeColor;
		pages.Disabled.CopyBrushFrom(active.DisabledState.BackgroundBrush);
		pages.Disabled.BackColor = active.DisabledState.BackColor;
		pages.Disabled.BorderColor = active.DisabledState.BorderColor;
		pages.Disabled.ForeColor = active.DisabledState.ForeColor;
		return styles;
	}
}
