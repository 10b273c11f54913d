class DrawableElement : ViewBase, IRenderable, IBoundsLayout
{
	string _caption;

	/// <summary>
	/// The base constructor receives only context.Style; other members of the context are not stored
	/// here.
	/// </summary>
	internal DrawableElement(object owner, ElementContext context) : base(owner, context.Style)
	{
	}

	// ** overrides

	public override void Reset()
	{
	}

	public override void SetBounds(System.Drawing.RectangleF bounds)
	{
	}

	public void ApplyState(ElementState state) {
	}

	/// <summary>
	/// Caption is stored as given, including null.
	/// </summary>
	public string Caption
	{
		get
		{
			return _caption;
		}
		set
		{
			_caption = value;
		}
	}
}
