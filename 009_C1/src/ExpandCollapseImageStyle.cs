/*
 * Holds expand and collapse images on a framework style; ItemsOperandsStyle.ApplyToStyle fills
 * both when its destination style is of this type.
 */
using System;
using System.Drawing;
using C1.Win.ExpressionEditor.UI;

internal class ExpandCollapseImageStyle : C1.Framework.Style
{
	private Image _expand, _collapse;

	[System.ComponentModel.Category("Image")]
	[System.ComponentModel.Description("Gets or sets the expand image for the element.")]
	public Image ExpandImage
	{
		get { return _expand; }
		set
		{
			// Images compare by reference, so assigning the same image again raises no
			// style-changed notification.
			if (_expand != value)
			{
				_expand = value;
				this.OnStyleChanged(EventArgs.Empty);
			}
		}
	}

	[System.ComponentModel.Category("Image")]
	[System.ComponentModel.Description("Gets or sets the collapse image for the element.")]
	public Image CollapseImage
	{
		get { return _collapse; }
		set
		{
			if (_collapse != value)
			{
				_collapse = value;
				this.OnStyleChanged(EventArgs.Empty);
			}
		}
	}
}
