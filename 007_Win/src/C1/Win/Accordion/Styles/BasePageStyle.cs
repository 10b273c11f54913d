/*
 * Gives page body styles their parent. An active page state maps to the same-named state of
 * styles.Pages; otherwise any non-Default state inherits from the owner's Default state.
 */
using C1.Win.Themes;

namespace C1.Win.Accordion.Styles
{
	public class BasePageStyle : BaseTextItemStyle
	{
		private string _defaultStateName = "Default";

		internal BasePageStyle()
		{
		}

		[StyledPropertyCollection.ExcludeFromStyledProperty]
		protected override StyledPropertyCollection Parent
		{
			get
			{
				if (Owner != null)
				{
					// When the top owner is not AccordionStyles, resolution falls through to the
					// Default-state rule below.
					if (Owner is ActiveAccordionPageStyle)
					{
						AccordionStyles styles = TopOwner as AccordionStyles;
						if (styles != null)
						{
							return (StyledPropertyCollection)((StyledPropertyCollection)styles.Pages).GetProperty(Name);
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
