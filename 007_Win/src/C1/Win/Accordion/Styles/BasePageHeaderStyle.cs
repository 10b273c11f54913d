/*
 * Holds a page header's colors for one state and resolves which style each state inherits from.
 * BorderColor is hidden from the property grid and from designer serialization. Unset colors fall
 * back to Window back, WindowFrame border and black text.
 */
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Accordion.Styles
{
	public class BasePageHeaderStyle : BaseTextItemStyle
	{
		private string _defaultStateName = "Default";

		internal BasePageHeaderStyle()
		{
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color BorderColor
		{
			get
			{
				return (Color)GetProperty("BorderColor");
			}
			set
			{
				SetProperty(value, "BorderColor");
			}
		}

		protected override object OnGetUninitializedProperty(string name)
		{
			switch (name)
			{
				case "BackColor":
					return SystemColors.Window;
				case "BorderColor":
					return SystemColors.WindowFrame;
				case "ForeColor":
					return Color.Black;
				default:
					return base.OnGetUninitializedProperty(name);
			}
		}

		[StyledPropertyCollection.ExcludeFromStyledProperty]
		protected override StyledPropertyCollection Parent
		{
			get
			{
				if (Owner != null)
				{
					if (Owner is ActiveAccordionPageHeaderStyle)
					{
						AccordionStyles styles = TopOwner as AccordionStyles;
						if (styles != null)
						{
							return (StyledPropertyCollection)((StyledPropertyCollection)styles.Pages.Header).GetProperty(Name);
						}
					}
					if (Name != _defaultStateName)
					{
						return (StyledPropertyCollection)Owner.GetProperty(_defaultStateName);
					}
				}
				return null;
			}
		}
	}
}
