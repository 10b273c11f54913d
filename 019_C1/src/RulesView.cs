/*
 * Hosts the rule elements and supplies RulesPanelAccessibleObject for accessibility. It also
 * provides keyboard navigation over the elements returned by the hosted ITooltipRulesHost. Home
 * and End focus the first or last element. GetNextElement steps through that same list and wraps
 * around only when anyButton is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;

/// <summary>
/// XView c настроенным AccessibilityInstance
/// </summary>
internal class RulesView : XView
{
	#region overridden methods
	protected override AccessibleObject CreateAccessibilityInstance()
	{
		return new RulesPanelAccessibleObject(this);
	}

	/// <summary>
	/// Home and End move focus while they are being checked. They report true only when an element
	/// was actually focused.
	/// </summary>
	protected override bool IsInputKey(Keys keyData)
	{
		if (base.IsInputKey(keyData))
			return true;

		switch (keyData)
		{
			case Keys.PageDown:
				// change always returns false, so PageUp and PageDown are not claimed as input
				// keys.
				return change(true);
			case Keys.PageUp:
				return change(false);
			case Keys.Home:
				return ToHome();
			case Keys.End:
				return ToEnd();
			default:
				break;
		}
		return false;
	}
	#endregion

	private bool ToHome()
	{
		// The hosted Element is cast to ITooltipRulesHost, and a null element list yields no
		// focus.
		var elem = (Element as ITooltipRulesHost).GetElements()?.FirstOrDefault();
		if (elem != null)
		{
			elem.Focus();
			return true;
		}

		return false;
	}

	private bool ToEnd()
	{
		var elem = (Element as ITooltipRulesHost).GetElements()?.LastOrDefault();
		if (elem != null)
		{
			elem.Focus();
			return true;
		}
		return false;
	}

	private bool change(bool up)
	{
		return false;
	}

	/// <summary>
	/// For example, with 3 elements, going forward from index 2 returns element 0 when anyButton is
	/// set and null otherwise. Going backward from index 0 returns the last element under the same
	/// condition. An element not in the list gets -1 from IndexOf, so forward moves to index 0.
	/// </summary>
	protected override Element GetNextElement(Element element, bool forward, bool cycle, bool cyclePage, bool anyButton)
	{
		Element nextElement = null;
		if (element != null)
		{
			ITooltipRulesHost con = element.GetParentOfType(typeof(ITooltipRulesHost)) as ITooltipRulesHost;
			if (con != null)
			{
				List<Element> childItems = con.GetElements();
				int indexOf = childItems.IndexOf(element);
				if (forward)
				{
					if (indexOf + 1 < childItems.Count)
						return childItems[indexOf + 1];
					else if (anyButton)
						return childItems[0];
				}
				else
				{
					if (indexOf > 0)
						return childItems[indexOf - 1];
					else if (anyButton)
						return childItems[childItems.Count - 1];
				}
			}
		}

		return nextElement;
	}
}
