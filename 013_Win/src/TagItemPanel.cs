using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.Themes;

/// <summary>
/// Represents a tag item element within the tag host.
/// </summary>
internal class TagItemPanel : RowPanel
{
	#region Members
	/// <summary>
	/// The provider is shared with the remove button and read on every ApplyStyle, so it must hold
	/// a TagEditorStyles as its current style.
	/// </summary>
	private TagEditorThemeProvider _themeProvider;
	// Contains the text value
	private TagTextElement _content;
	private RemoveButtonElement _btnRemove;
	#endregion

	#region Constructors
	/// <summary>
	/// Initializes a new instance of the <see cref="TagItemPanel"/> class using a string.
	/// </summary>
	/// <param name="value">The value of the <see cref="TagItemPanel"/>.</param>
	/// <param name="themeProvider">The <see cref="TagEditorThemeProvider"/> instance.</param>
	public TagItemPanel(string value, TagEditorThemeProvider themeProvider) : this(value, true, themeProvider) { }

	/// <summary>
	/// Initializes a new instance of the <see cref="TagItemPanel"/> class using a string.
	/// </summary>
	/// <param name="value">The value of the <see cref="TagItemPanel"/>.</param>
	/// <param name="showRemoveButton">Indicates whether the remove button should be displayed within the <see cref="TagItemPanel"/>.</param>
	/// <param name="themeProvider">The <see cref="TagEditorThemeProvider"/> instance.</param>
	public TagItemPanel(string value, bool showRemoveButton, TagEditorThemeProvider themeProvider)
	{
		// Assigned before the remove button is created, because the button's constructor applies
		// the theme through this provider.
		_themeProvider = themeProvider;
		HitTestable = true;
		_content = new TagTextElement(value);
		Children.Add(_content);
		_btnRemove = new RemoveButtonElement(_themeProvider);
		Children.Add(_btnRemove);
		// Visibility is set after the button is added, so a hidden button still exists and
		// RemoveButtonVisible can show it later.
		_btnRemove.Visible = showRemoveButton;

		// The first style is applied only once both children exist, because ApplyStyle also
		// restyles the remove button.
		ApplyStyle();
	}
	#endregion

	#region Props
	/// <summary>
	/// Sets a value indicating whether the remove button within the <see cref="TagItemPanel"/> is visible.
	/// </summary>
	public bool RemoveButtonVisible
	{
		set => _btnRemove.Visible = value;
	}

	/// <summary>
	/// Gets or sets the value of the <see cref="TagItemPanel"/>.
	/// </summary>
	public string TagText
	{
		get => _content.Text;
		set => _content.Text = value;
	}

	/// <summary>
	/// This is null until the panel is placed in a TagHost, and null again after removal, so
	/// callers must check it.
	/// </summary>
	private TagHost _parent => Parent as TagHost;
	#endregion

	#region Overrides
	public override void OnDoubleClick(System.EventArgs e)
	{
		// The base handler runs first; editing is passed to the host only when the panel sits in a
		// TagHost.
		base.OnDoubleClick(e);
		var parent = _parent;
		if (parent != null)
		{
			parent.EditTagItem(this);
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Asks the host to remove this tag.
	/// </summary>
	public void RequestRemove()
	{
		var parent = _parent;
		if (parent != null)
		{
			// The panel does not remove itself; the host owns the tag collection and decides the
			// removal.
			parent.RemoveTagItem(this);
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
		// The Style instance is created once and then reused, so later theme changes update it in
		// place.
		if (Style == null)
		{
			Style = new C1.Framework.Style();
		}
		// This throws if the provider's current style is not a TagEditorStyles.
		_style.Tag.ApplyToStyle(Style);

		// For the remove button, we need to apply its appearances to another (child) instance
		// of Style and assign it to the remove button.
		_btnRemove.ApplyStyle();

		// Marks the panel for repaint so the new appearance shows without waiting for another
		// change.
		SetDirty(true);
	}
	#endregion
}
