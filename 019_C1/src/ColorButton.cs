/*
 * Button that shows an icon with a thin bar under it painted in the current Color, and opens a
 * ColorSelector in a FlippedPopup to edit it. Each value change recolours the bar and marks the
 * element dirty, which lets LayoutChildren stack icon and bar again and resize to fit. Text parses
 * a known color name or an HTML color into Value.
 */
using System;
using C1.Framework;
using System.Drawing;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class ColorButton : BoundButton<Color>
{
	private Element _colorBar;
	private IconElement _colorIcon;

	public ColorButton(C1.Framework.C1Icon colorIcon) : base(null)
	{
		this.Name = "Color";
		this._colorIcon = IconElement.CreateElement(colorIcon);
		this._colorIcon.Size = DrawingHelpers.DpiScaling.ScaleSize(this._colorIcon.Size);
		this.Children.Add(this._colorIcon);
		this._colorBar = new Element()
		{
			Size = DrawingHelpers.DpiScaling.CreateScaledSize(21, 4),
			Style = new Style()
			{
				Margins = new Thickness(DrawingHelpers.DpiScaling.ScaleInt(2), 0)
			}
		};
		this.Children.Add(this._colorBar);
	}

	protected override void OnValueModelChanged(object sender, EventArgs e)
	{
		base.OnValueModelChanged (sender, e);
		// Color.Empty is shown as a transparent bar, so "no color" leaves the icon without a
		// visible underline.
		_colorBar.Style.BackColor = this.Value.IsEmpty ? Color.Transparent : this.Value;
		this.SetDirty();
	}

    protected override void LayoutChildren(Graphics g)
    {
        if (this.IsDirty)
        {
            // Both children start at the same inner left edge (padding + margin + border), and the
            // bar is placed directly under the icon's bottom edge.
            int left = this.Style.Padding.Left + this.Style.Margins.Left + this.Style.Border.Left;

            this._colorIcon.Location = new Point(left, this.Style.Border.Top);
            this._colorIcon.Layout(g);
            this._colorBar.Location = new Point(left, this._colorIcon.Top + this._colorIcon.Height);
            this._colorBar.Layout(g);
            this.SizeToContent(g, false);
        }
    }
    
    protected override void AlignChildren(Graphics g)
    {
        if (this.HasChildren)
        {
            this.AlignVertically(this.Bounds, Alignment.Center, 0, 2);
        }
    }

	protected override string Text
	{
		get
		{
			return this.Value.ToString();
		}
		set
		{
			// Names are tried first, e.g. "Red"; anything else goes to FromHtml, e.g. "#FF0000",
			// and a string that FromHtml rejects becomes Color.Empty.
			var color = Color.FromName(value);
			if (!color.IsKnownColor)
			{
				try
				{
					color = ColorTranslator.FromHtml(value);
				}
				catch
				{
					color = Color.Empty;
				}
			}

			this.Value = color;
		}
    }

    protected override ElementBehavior CreateEditor()
    {
		return new FlippedPopup(this, (Element)base.ValueElement);
	}

    protected override IValueEditor<Color> CreateValueElement()
    {
        return new ColorSelector();
    }

	protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
	{
		return s?.Buttons.ImageButton;
	}
}
