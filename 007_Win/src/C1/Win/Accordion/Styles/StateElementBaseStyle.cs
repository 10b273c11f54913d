/*
 * Gives a state style its parent through two rules tried in order. First, if the owner is a
 * StyleOwner whose parent styles contain an entry with this style's Name, that entry is the
 * parent. Otherwise any state other than Default inherits from the owner's Default entry.
 * TryGetProperty lets a missing entry fall through to the next rule, and with no owner the result
 * is null.
 */
using C1.Win.Themes;
using System.ComponentModel;

namespace C1.Win.Accordion.Styles
{
	public class StateElementBaseStyle : BaseC1FrameworkStyle
	{
		private static string s_defaultStateName = "Default";

		public StateElementBaseStyle()
		{
		}

		[Browsable(false)]
		[StyledPropertyCollection.ExcludeFromStyledProperty]
		protected override StyledPropertyCollection Parent
		{
			get
			{
				StyledPropertyCollection owner = Owner;
				if (owner != null)
				{
					object parent;
					StyleOwner styleOwner = owner as StyleOwner;
					if (styleOwner != null)
					{
						StyledPropertyCollection ownerParent = styleOwner.GetParentStyles();
						if (ownerParent != null && ownerParent.TryGetProperty(out parent, Name))
						{
							return parent as StyledPropertyCollection;
						}
					}
					// For example, a Hot state whose owner's parent styles have no Hot entry
					// resolves to the owner's Default; a Default state with no match there gets no
					// parent.
					if (Name != s_defaultStateName && owner.TryGetProperty(out parent, s_defaultStateName))
					{
						return parent as StyledPropertyCollection;
					}
				}
				return null;
			}
		}
	}
}
