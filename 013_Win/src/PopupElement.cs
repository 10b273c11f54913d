/*
 * Builds the drop-down button of a tags element from the theme's DropDownButton style and turns a
 * press on it into a toggle of the parent's drop-down. ApplyDropDownStyle copies the theme
 * settings, then tints one image with each state's fore color. ClearBorders and CopyBorders switch
 * the per-state borders between zero and the theme's values.
 */
using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Drop-down button of a TagsElement whose look comes from the theme's DropDownButton style.
/// </summary>
class PopupElement : ButtonElement
{
	#region Fields

	private ButtonImageFactory imageFactory;
	private MultiSelectThemeProvider myEditor;

	#endregion Fields

	#region Constructor

	/// <summary>
	/// The style must be applied here, after the image factory exists, because ApplyDropDownStyle
	/// tints through it.
	/// </summary>
	public PopupElement(MultiSelectThemeProvider editor)
	{
		myEditor = editor;
		imageFactory = new ButtonImageFactory();
		ApplyDropDownStyle();
	}
	#endregion Constructor

	private TagsElement myParent
	{
		get
		{
			return this.Parent as TagsElement;
		}
	}

	#region Event Handler

	public override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.ToggleDropDown();
		}
	}
	#endregion

	#region Private Methods

	/// <summary>
	/// Requires the provider to derive from StyledThemeProvider and its CurrentStyle to be
	/// MultiSelectStyles; it is read afresh on each use, so a theme switch is seen on the next
	/// ApplyDropDownStyle call.
	/// </summary>
	private MultiSelectStyles myStyle
	{
		get
		{
			return ((StyledThemeProvider)myEditor).CurrentStyle as MultiSelectStyles;
		}
	}

	internal void ApplyDropDownStyle()
	{
		if (this.Style == null)
		{
			this.Style = new Style();
		}

		// The theme settings are applied first because the tints below read the fore color that
		// each state gets from them.
		this.myStyle.DropDownButton.ApplyToStyle(this.Style);

		Image image = this.myStyle.DropDownButton.Image;
		if (image == null)
		{
			// Built-in image used when the theme gives none.
			image = ButtonImageFactory.GetImage("DropDown.png");
		}

		this.Style.BackImage = this.imageFactory.GetTintedImage(image, this.Style.ForeColor, false);
		this.Style.Hot.BackImage = this.imageFactory.GetTintedImage(image, this.Style.Hot.ForeColor, false);
		this.Style.Pressed.BackImage = this.imageFactory.GetTintedImage(image, this.Style.Pressed.ForeColor, false);
		this.Style.HotPressed.BackImage = this.imageFactory.GetTintedImage(image, this.Style.HotPressed.ForeColor, false);
		this.Style.Disabled.BackImage = this.imageFactory.GetTintedImage(image, this.Style.Disabled.ForeColor, false);
	}

	internal void ClearBorders()
	{
		this.Style.Border = new Thickness(0);
		this.Style.Hot.Border = new Thickness(0);
		this.Style.Pressed.Border = new Thickness(0);
		this.Style.HotPressed.Border = new Thickness(0);
		this.Style.Disabled.Border = new Thickness(0);
	}

	internal void CopyBorders()
	{
		this.Style.Border = this.myStyle.DropDownButton.Border;
		this.Style.Hot.Border = this.myStyle.DropDownButton.Hot.Border;
		this.Style.Pressed.Border = this.myStyle.DropDownButton.Pressed.Border;
		this.Style.HotPressed.Border = this.myStyle.DropDownButton.HotPressed.Border;
		this.Style.Disabled.Border = this.myStyle.DropDownButton.Disabled.Border;
	}
	#endregion Private Methods
}
