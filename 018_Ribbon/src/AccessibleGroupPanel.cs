/*
 * A column panel exposed to MSAA and UI Automation as a named pane that groups ribbon elements.
 * For MSAA it reports a Pane role with no value, states or default action, and it flattens its
 * children through RibbonUtil.ConcatChildren. The accessible object is created on first request
 * and reused after that. For UI Automation, the constructor flag chooses between converting
 * children generically and building menu items directly from button, menu and backstage-tab
 * children.
 */
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using System.Collections;
using C1.Framework;
using C1.Win.Ribbon;
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;
using System.Collections.Generic;

internal class AccessibleGroupPanel : ColumnPanel, IAccessibleElement, ISupportUiaContainer
{
	private string _accessibleName;
	private bool _hierarchyChildrenItem;
	private ElementAccessibleObject _helper;

	internal AccessibleGroupPanel(string accessibleName, bool hierarchyChildrenItem = false)
	{
		_accessibleName = accessibleName;
		_hierarchyChildrenItem = hierarchyChildrenItem;
	}

	#region IAccessibleElement

	Element IAccessibleElement.Element
	{
		get { return this; }
	}

	AccessibleObject IAccessibleElement.AccessibleObject
	{
		get { return _helper ?? (_helper = new ElementAccessibleObject(this)); }
	}

	AccessibleRole IAccessibleElement.AccessibleRole
	{
		get { return AccessibleRole.Pane; }
	}

	string IAccessibleElement.Name
	{
		get { return _accessibleName; }
	}

	string IAccessibleElement.Value
	{
		get { return string.Empty; }
		set { }
	}

	AccessibleStates IAccessibleElement.AccessibleStates
	{
		get { return AccessibleStates.None; }
	}

	ArrayList IAccessibleElement.AccessibleChildren
	{
		get
		{
			ArrayList list = new ArrayList();
			// A new list is built on every read, so it always reflects the current Children.
			RibbonUtil.ConcatChildren(list, Children);
			return list;
		}
	}

	string IAccessibleElement.DefaultAction
	{
		get { return string.Empty; }
	}

	void IAccessibleElement.DoDefaultAction()
	{
	}

	void IAccessibleElement.ClearHelper()
	{
	}

	#endregion

	#region UI Automation
	/// <summary>
	/// Uia name.
	/// </summary>
	public override string UiaName
	{
		get
		{
			// A null or empty name passed to the constructor falls back to the base UIA name.
			if (string.IsNullOrEmpty(_accessibleName))
			{
				return base.UiaName;
			}

			return _accessibleName;
		}
	}

	IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer container)
	{
		if (!_hierarchyChildrenItem)
			return RibbonAutomationContainer.CreateItemsFromElements(container, Children, null);

		// Children that are not buttons, menus or backstage tabs are skipped, so the list can be
		// shorter than Children.
		List<UiaItem> items = new List<UiaItem>();

		// The foreach casts each child to XRibbonElement, so a child of any other type throws
		// InvalidCastException.
		foreach (XRibbonElement xrbe in Children)
		{
			if (xrbe is XRibbonButton)
			{
				RibbonButton rbi = (RibbonButton)xrbe.RibbonItem;

				items.Add(new UiaMenuItem(container, (XRibbonButton)xrbe, null, null, rbi, rbi, null, null, null, null, rbi));
			}
			else if (xrbe is XRibbonMenu)
			{
				RibbonMenu rbi = (RibbonMenu)xrbe.RibbonItem;

				items.Add(new UiaMenuItem(container, (XRibbonMenu)xrbe, null, rbi, null, null, null, null, null, null, rbi));
			}
			else if (xrbe is BackstageTabElement)
			{
				BackstageViewTab backstageItem = (BackstageViewTab)xrbe.RibbonItem;
				items.Add(new UiaMenuItem(container, (BackstageTabElement)xrbe, null, null, null, backstageItem, backstageItem, null, null, null, backstageItem));
			}
		}

		return items;
	}
	#endregion
}
