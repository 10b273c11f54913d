/*
 * A state style whose non-Default states take the owner's Default state as their parent, while the
 * Default state itself has none.
 */
using C1.Win.Themes;
using System.Drawing;

namespace C1.Win.Accordion.Styles
{
	public class BaseAccordionStyle : BaseItemStyle
	{
		private string _defaultStateName = "Default";

		/// <summary>
		/// New instances start with a black border and an empty back color.
		/// </summary>
		internal BaseAccordionStyle()
		{
			BorderColor = Color.Black;
			BackColor = Color.Empty;
		}

		[StyledPropertyCollection.ExcludeFromStyledProperty]
		protected override StyledPropertyCollection Parent
		{
			get
			{
				if (Owner != null && Name != _defaultStateName)
				{
					return (StyledPropertyCollection)Owner.GetProperty(_defaultStateName);
				}
				return null;
			}
		}
	}
}
