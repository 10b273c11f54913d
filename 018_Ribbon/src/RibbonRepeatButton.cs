/*
 * A repeat button inside a ribbon element that reports itself as a push button and mirrors its
 * owner's accessible states. A left press first collapses the owner's down part, right clicks go
 * to the owner's context menu, and a left release raises MouseReleased. OnClick passes a click to
 * the base only while a press is under way or pending.
 */
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Ribbon;

// core button
internal class RibbonRepeatButton : RepeatButtonElement, IAccessibleElement
{
	public event MouseEventHandler MouseReleased;

	private XRibbonElement _owner;
	private string _name;
	private ElementAccessibleObject _helper;

	private bool _mouseDown = false;

	/// <summary>
	/// Lets a click through OnClick even when the left button is up or the pointer is outside; it
	/// is cleared after OnClick acts.
	/// </summary>
	internal bool ClickPending { get; set; }

	internal RibbonRepeatButton(XRibbonElement owner, string name)
	{
		_owner = owner;
		_name = name;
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
		get { return AccessibleRole.PushButton; }
	}

	string IAccessibleElement.Name
	{
		get { return _name; }
	}

	string IAccessibleElement.Value
	{
		get { return string.Empty; }
		set { }
	}

	AccessibleStates IAccessibleElement.AccessibleStates
	{
		get { return ((IAccessibleElement)_owner).AccessibleStates; }
	}

	ArrayList IAccessibleElement.AccessibleChildren
	{
		get { return null; }
	}

	string IAccessibleElement.DefaultAction
	{
		get { return "Press"; }
	}

	void IAccessibleElement.DoDefaultAction()
	{
		if (IsEnabled)
		{
			// A hidden button still responds while the owner shows key tips. Calling base.OnClick
			// directly skips the press checks in this class's OnClick.
			if (IsVisible || _owner.KeyTipDisplayed)
			{
				base.OnClick();
			}
		}
	}

	void IAccessibleElement.ClearHelper()
	{
	}

	#endregion

	public override void OnMouseDown(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			_owner.CollapseDownPart();
		}

		// _mouseDown is true only during the base call, so any OnClick reached from inside
		// base.OnMouseDown passes the first test.
		_mouseDown = true;
		base.OnMouseDown(e);
		_mouseDown = false;

		if (e.Button == MouseButtons.Right)
		{
			_owner.OnContextMenuDown(e);
		}
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);

		if (e.Button == MouseButtons.Left)
		{
			if (MouseReleased != null)
			{
				MouseReleased(this, e);
			}
		}
		else if (e.Button == MouseButtons.Right)
		{
			_owner.OnContextMenuUp(e);
		}
	}

	public override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);

		if (e.Button == MouseButtons.Left)
		{
			// While the left button is dragged, the hot and pressed states follow whether the
			// pointer is inside, so moving out releases the pressed look.
			IsHot = IsPressed = RibbonUtil.IsMouseInside(this);
		}
	}

	protected override void OnClick()
	{
		if (_mouseDown || IsPressed || ClickPending)
		{
			// The click is let through only if the left button is still down over the button, or a
			// click is pending; otherwise the pressed state is dropped.
			if (((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left && RibbonUtil.IsMouseInside(this)) || ClickPending)
			{
				base.OnClick();
			}
			else
			{
				IsPressed = false;
			}

			ClickPending = false;
		}
	}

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
			return _name;
		}
	}
	#endregion

}
