/*
 * Exposes rule-manager elements to accessibility clients. TextBoxAccessibleObject forwards name,
 * value, role, state, default action and children to an IAccessibleItem, and finds its screen
 * bounds and parent through the item's owner element and that element's host control.
 * RulesPanelAccessibleObject is the control-level object for an XView whose element is an
 * ITooltipRulesHost, and it lists that host's items as its children. Together the two classes form
 * a tree that runs from the control down to each accessible item.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using C1.Framework;

internal class TextBoxAccessibleObject : AccessibleObject
{
    protected IAccessibleItem item;

    public TextBoxAccessibleObject(IAccessibleItem accessibleItem)
    {
        item = accessibleItem;
    }
    public override string Name
    {
        get
        {
            return item.Name;
        }
        // The assigned value is ignored, so the name always comes from the item.
        set
        {
        }
    }
    public override string Value
    {
        get
        {
            return item.Value;
        }
        set
        {
            item.Value = value;
        }
    }
    public override AccessibleRole Role
    {
        get
        {
            return item.Role;
        }
    }

    public override AccessibleStates State
    {
        get
        {
            return item.States;
        }
    }
    public override Rectangle Bounds
    {
        get
        {
            Element element = item.OwnerElement;

            // A hidden element, or one without a host, reports Rectangle.Empty. Otherwise the
            // host's element-relative rectangle is converted to screen coordinates.
            if (element.IsVisible)
            {
                XView host = (XView)element.HostControl;
                if (host != null)
                    return host.RectangleToScreen(host.GetBounds(element));
            }

            return Rectangle.Empty;
        }
    }

    public override AccessibleObject Parent
    {
        get
        {
            Element parent = item.OwnerElement.Parent;
            // Walks up the element chain to the nearest ancestor that is itself an IAccessibleItem
            // and skips the elements that are not. If there is no such ancestor, the host
            // control's accessibility object is the parent, or null when there is no host.
            while (parent != null)
            {
                IAccessibleItem parentAccessibleItem = parent as IAccessibleItem;

                if (parentAccessibleItem != null)
                    return parentAccessibleItem.Accessible;

                parent = parent.Parent;
            }

            Control rmControl = item.OwnerElement.HostControl;
            return rmControl != null ? rmControl.AccessibilityObject : null;
        }
    }
    public override string DefaultAction
    {
        get
        {
            return item.Description;
        }
    }

    public override AccessibleObject GetChild(int index)
    {
        ArrayList children = item.Children;
        // An item with no children, or an out-of-range index, yields null instead of an exception.
        if (children != null && index >= 0 && index < children.Count)
            return ((IAccessibleItem)children[index]).Accessible;

        return null;
    }

    public override void Select(AccessibleSelection flags)
    {
        // Only a request that includes TakeFocus goes to the item's own Select. Any other
        // combination of flags is left to the default implementation.
        if ((flags & AccessibleSelection.TakeFocus) == AccessibleSelection.TakeFocus)
        {
            item.Select();
            return;
        }

        base.Select(flags);
    }

    public override int GetChildCount()
    {
        return item.Children != null ? item.Children.Count : 0;
    }

    public override void DoDefaultAction()
    {
        item.Activate();
    }
}

/// <summary>
/// Provides accessibility information for RulesManager
/// </summary>
internal class RulesPanelAccessibleObject : Control.ControlAccessibleObject
{
    private XView _rulesView;

    internal ITooltipRulesHost RulesView
    {
        get
        {
            return (ITooltipRulesHost)_rulesView.Element;
        }
    }

    public RulesPanelAccessibleObject(XView rulesView)
        : base(rulesView)
    {
        _rulesView = rulesView;
    }

    public override AccessibleRole Role
    {
        get
        {
            // An explicit AccessibleRole on the owner control wins, and Default falls back to
            // Pane.
            AccessibleRole role = Owner.AccessibleRole;
            return role != AccessibleRole.Default ? role : AccessibleRole.Pane;
        }
    }

    public override string Name
    {
        get
        {
            return "RulesManagerPanel";
        }
    }

    public override AccessibleObject GetChild(int index)
    {
        // Children are fetched from the host again on every call, so the index and count always
        // match its current item list.
        ArrayList children = RulesView.GetItems();
        if (index >= 0 && index < children.Count)
            return ((IAccessibleItem) children[index]).Accessible;

        return null;
    }

    public override int GetChildCount()
    {
        return RulesView.GetItems().Count;
    }
}
