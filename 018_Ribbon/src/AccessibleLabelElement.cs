/*
 * A read-only static-text element that takes its accessible name, value and states from its owner.
 * The owner must implement IAccessibleElement, or the casts in those getters throw. The element
 * has no children and no default action.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using C1.Framework;
using C1.Win.Ribbon;

internal class AccessibleLabelElement : TextElement, IAccessibleElement
{
	private object _owner;
	private ElementAccessibleObject _helper;
	#region IAccessibleElement

	internal AccessibleLabelElement(object owner)
	{
		_owner = owner;
	}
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
		get { return AccessibleRole.StaticText; }
	}

	string IAccessibleElement.Name
	{
		get { return ((IAccessibleElement)_owner).Name; }
	}

	string IAccessibleElement.Value
	{
		get { return ((IAccessibleElement)_owner).Value; }
		set { }
	}

	AccessibleStates IAccessibleElement.AccessibleStates
	{
		// ReadOnly is added to whatever the owner reports; an owner reporting Focused yields
		// Focused plus ReadOnly.
		get { return ((IAccessibleElement)_owner).AccessibleStates | AccessibleStates.ReadOnly; }
	}

	ArrayList IAccessibleElement.AccessibleChildren
	{
		get { return null; }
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
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override string UiaName
	{
		get
		{
			// The UIA name comes from this element's own Text, while the MSAA name comes from the
			// owner, so the two can differ.
			if (string.IsNullOrEmpty(Text))
				return "Label";

			return Text;
		}
	}
	#endregion
}
