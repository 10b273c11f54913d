/*
 * Holds the colors of an accordion page-header button for one state and links each state to the
 * header style it inherits from. The optional constructor seeds back, fore and border colors from
 * a header style. The Parent override resolves inheritance inside AccordionStyles: an active
 * button state points to the same-named state of the regular button. A regular Hot or Pressed
 * state points to the header's Hot state, and a regular Disabled state to the header's Disabled
 * state.
 */
using C1.Win.Themes;
using System.Drawing;

namespace C1.Win.Accordion.Styles.Base
{
	public class BasePageHeaderButtonStyle : BaseTextItemStyle
	{
		private string _pressedStateName = "Pressed";
		private string _hotStateName = "Hot";
		private string _disabledStateName = "Disabled";

		internal BasePageHeaderButtonStyle()
		{
		}

		/// <summary>
		/// A null header style leaves every color at its uninitialized default.
		/// </summary>
		internal BasePageHeaderButtonStyle(BasePageHeaderStyle headerStyle)
		{
			if (headerStyle != null)
			{
				CopyColorsFrom(headerStyle);
			}
		}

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

		/// <summary>
		/// Unset back and border colors default to SystemColors.Window and the fore color to black;
		/// any other property goes to the base class.
		/// </summary>
		protected override object OnGetUninitializedProperty(string name)
		{
			switch (name)
			{
				case "BackColor":
					return SystemColors.Window;
				case "BorderColor":
					return SystemColors.Window;
				case "ForeColor":
					return Color.Black;
				default:
					return base.OnGetUninitializedProperty(name);
			}
		}

		internal void CopyColorsFrom(BasePageHeaderStyle headerStyle)
		{
			BackColor = headerStyle.BackColor;
			ForeColor = headerStyle.ForeColor;
			// The border takes the header's back color rather than a border color, so it blends
			// into the header background.
			BorderColor = headerStyle.BackColor;
		}

		[StyledPropertyCollection.ExcludeFromStyledProperty]
		protected override StyledPropertyCollection Parent
		{
			get
			{
				if (Owner != null)
				{
					AccordionStyles styles = TopOwner as AccordionStyles;
					if (styles != null)
					{
						if (Owner is ActiveAccordionPageHeaderButtonStyle)
						{
							return (StyledPropertyCollection)((StyledPropertyCollection)styles.Pages.Header.HeaderButton).GetProperty(Name);
						}
						if (Name == _pressedStateName || Name == _hotStateName)
						{
							return (StyledPropertyCollection)((StyledPropertyCollection)styles.Pages.Header).GetProperty(_hotStateName);
						}
						if (Name == _disabledStateName)
						{
							return (StyledPropertyCollection)((StyledPropertyCollection)styles.Pages.Header).GetProperty(_disabledStateName);
						}
					}
				}
				return null;
			}
		}
	}
}
