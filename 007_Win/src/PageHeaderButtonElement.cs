/*
 * Draws a page-header button that can show an icon as its first child and restyles itself from the
 * current accordion theme. ApplyTheme copies the header alignment, makes sure Hot, Pressed and
 * Disabled sub-styles exist, applies the regular header-button style and then the active one for
 * the expanded page, and scales the result to the DPI. It then marks the element dirty, so the
 * next Layout resizes the icon and lays the button out again.
 */
using C1.Framework;
using C1.Win.Accordion.Styles;
using C1.Win.Themes;
using C1.Win.Util;
using System.Drawing;

internal class PageHeaderButtonElement : ButtonElement
{
	private IconElement _headerIcon;
	/// <summary>
	/// Remembered separately from the icon so an icon set later starts with the current visibility.
	/// </summary>
	private bool _iconVisible = true;

	public PageHeaderButtonElement()
	{
		_toolTipText = string.Empty;
		Style = new Style();
	}

	public override void Layout(Graphics graphics)
	{
		// Layout is skipped unless the element is dirty; the icon is resized to the DPI-scaled
		// icon size before the base layout so the base measures it at its final size.
		if (IsDirty)
		{
			if (HeaderIcon != null)
			{
				HeaderIcon.Size = ScaleToDeviceDPI(AccordionResources.IconSize);
			}
			base.Layout(graphics);
		}
	}

	internal virtual void ApplyTheme(BaseThemeProvider themeProvider, bool flag, int dpi, bool active)
	{
		AccordionStyles styles = (AccordionStyles)themeProvider.CurrentTheme;
		Style.VerticalAlignment = styles.Pages.Header.VerticalAlignment;
		Style.HorizontalAlignment = styles.Pages.Header.HorizontalAlignment;
		// The state sub-styles are created when missing so ApplyToStyle has a target for each
		// state.
		if (Style.Hot == null)
		{
			Style.Hot = new Style();
		}
		if (Style.Pressed == null)
		{
			Style.Pressed = new Style();
		}
		if (Style.Disabled == null)
		{
			Style.Disabled = new Style();
		}
		styles.Pages.Header.HeaderButton.ApplyToStyle(Style);
		// The active style is applied after the regular one so its values take precedence for the
		// active page.
		if (active)
		{
			styles.ActivePage.Header.HeaderButton.ApplyToStyle(Style);
		}
		DpiHelper.ScaleToDPI(Style, dpi);
		SetDirty(true);
	}

	protected IconElement HeaderIcon
	{
		get
		{
			return _headerIcon;
		}
		set
		{
			_headerIcon = value;
		}
	}

	/// <summary>
	/// The old icon element is removed before a new one is inserted at index 0, keeping the icon
	/// ahead of the other children.
	/// </summary>
	public virtual void SetIcon(C1Icon icon)
	{
		if (HeaderIcon != null)
		{
			Children.Remove(HeaderIcon);
		}
		if (icon != null)
		{
			HeaderIcon = IconElement.CreateElement(icon);
			HeaderIcon.Visible = _iconVisible;
			Children.Insert(0, HeaderIcon);
		}
	}

	public bool IconVisible
	{
		get
		{
			return _iconVisible;
		}
		set
		{
			_iconVisible = value;
			if (HeaderIcon != null)
			{
				HeaderIcon.Visible = value;
			}
		}
	}
}
