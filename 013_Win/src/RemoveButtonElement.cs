using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.Themes;
using System.Windows.Forms;

/// <summary>
/// Represents the remove button element within a TagItemPanel.
/// </summary>
internal class RemoveButtonElement : ButtonElement
{
	#region Members

	TagEditorThemeProvider _themeProvider;
	/// <summary>
	/// Each button keeps its own factory, which turns the one source image into per-state tinted
	/// images.
	/// </summary>
	ButtonImageFactory _iconCache;

	#endregion

	#region Constructors
	/// <summary>
	/// Initializes a new instance of the <see cref="RemoveButtonElement"/> class using the specified <see cref="TagEditorThemeProvider"/>.
	/// </summary>
	/// <param name="themeProvider">The theme provider that supplies the styles.</param>
	public RemoveButtonElement(TagEditorThemeProvider themeProvider)
	{
		_themeProvider = themeProvider;
		// prepare images
		_iconCache = new ButtonImageFactory();
		ApplyStyle();
	}
	#endregion

	#region Props
	private TagItemPanel _parent
	{
		get
		{
			return Parent as TagItemPanel;
		}
	}
	#endregion

	#region Overrides
	public override void OnMouseDown(MouseEventArgs e)
	{
		// Removal fires on mouse down rather than click, so a press alone removes the tag.
		base.OnMouseDown(e);
		var parent = _parent;
		if (parent != null)
		{
			// Does nothing while the button has no TagItemPanel parent, for example during
			// construction.
			parent.RequestRemove();
		}
	}
	#endregion

	#region ThemeProvider
	private TagEditorStyles _style
	{
		get
		{
			return _themeProvider.CurrentStyle as TagEditorStyles;
		}
	}

	/// <summary>
	/// Applies the current theme to the element.
	/// </summary>
	internal void ApplyStyle()
	{
		if (Style == null)
		{
			Style = new C1.Framework.Style();
		}
		// update the style
		_style.RemoveButton.ApplyToStyle(Style);
		// A theme without an image falls back to the built-in remove icon, so BackImage is never
		// left null.
		var img = _style.RemoveButton.Image;
		if (img == null)
			img = ButtonImageFactory.GetImage("RemoveButton.png");
		// Each state's image is tinted with that state's ForeColor, so the ForeColor values must
		// be applied before this point.
		Style.BackImage = _iconCache.GetTintedImage(img, Style.ForeColor, false);
		Style.Hot.BackImage = _iconCache.GetTintedImage(img, Style.Hot.ForeColor, false);
		Style.Disabled.BackImage = _iconCache.GetTintedImage(img, Style.Disabled.ForeColor, false);

		// The size follows the image plus margins and padding; for example a 10 px image with 2+2
		// padding and no margins gives 14 px.
		Width = Style.BackImage.Width + Style.Margins.Width + Style.Padding.Width;
		Height = Style.BackImage.Height + Style.Margins.Height + Style.Padding.Height;
	}
	#endregion
}
