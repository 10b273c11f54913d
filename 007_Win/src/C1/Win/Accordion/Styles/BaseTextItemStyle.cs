/*
 * Adds a fore color to item styles, kept as the named property "ForeColor"; both its unset value
 * and its reset value are black.
 */
using C1.Win.Accordion.Localization;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Accordion.Styles
{
	public abstract class BaseTextItemStyle : BaseItemStyle
	{
		internal BaseTextItemStyle()
		{
		}

		[C1Description("Style.ForeColor", "Gets or sets the Color used to draw the text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ForeColor
		{
			get
			{
				return (Color)GetProperty("ForeColor");
			}
			set
			{
				SetProperty(value, "ForeColor");
			}
		}

		protected bool ShouldSerializeForeColor()
		{
			return !IsDefaultProperty("ForeColor");
		}

		protected void ResetForeColor()
		{
			ResetProperty("ForeColor", Color.Black);
		}

		protected override object OnGetUninitializedProperty(string name)
		{
			if (name == "ForeColor")
			{
				return Color.Black;
			}
			// Names other than ForeColor are resolved by BaseItemStyle.
			return base.OnGetUninitializedProperty(name);
		}
	}
}
