// Stand-in for C1.Framework.Accessibility: the MSAA bridge of the element framework. Elements that
// implement IAccessibleElement are exposed as WinForms AccessibleObjects (ElementAccessibleObject)
// with their role, name, value, state, bounds and children. Written from the parts' callers.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework.Accessibility
{
    /// <summary>An element that describes itself to accessibility clients.</summary>
    public interface IAccessibleElement
    {
        Element Element { get; }
        AccessibleObject AccessibleObject { get; }
        AccessibleRole Role { get; }
        string Name { get; }
        string Value { get; set; }
        AccessibleStates State { get; }
        List<IAccessibleElement> Children { get; }
        string DefaultAction { get; }
        void DoDefaultAction();
        void Focus();
    }

    /// <summary>Something that lists the accessible elements it holds.</summary>
    public interface IAccessibleElementsHolder
    {
        List<IAccessibleElement> GetAccessibleElements();
    }

    public static class ElementListAccessibility
    {
        /// <summary>The accessible elements among the children (looking into children that are not
        /// accessible themselves, and into holders).</summary>
        public static List<IAccessibleElement> GetAccessibleElements(this ElementList list)
        {
            var result = new List<IAccessibleElement>();
            if (list == null) return result;
            foreach (Element e in list)
            {
                if (e == null || !e.Visible) continue;
                if (e is IAccessibleElement a) result.Add(a);
                else if (e is IAccessibleElementsHolder h) result.AddRange(h.GetAccessibleElements());
                else if (e.HasChildren) result.AddRange(GetAccessibleElements(e.Children));
            }
            return result;
        }
    }

    /// <summary>The AccessibleObject of an accessible element.</summary>
    public class ElementAccessibleObject : AccessibleObject
    {
        readonly IAccessibleElement _owner;

        public ElementAccessibleObject(IAccessibleElement owner)
        {
            _owner = owner;
        }

        public IAccessibleElement Owner => _owner;

        public override AccessibleRole Role => _owner.Role;
        public override string Name { get => _owner.Name; set { } }
        public override string Value { get => _owner.Value; set => _owner.Value = value; }
        public override AccessibleStates State
        {
            get
            {
                var s = _owner.State;
                var e = _owner.Element;
                if (e != null)
                {
                    if (!e.IsVisible) s |= AccessibleStates.Invisible;
                    if (!e.IsEnabled) s |= AccessibleStates.Unavailable;
                    if (e.Focusable) s |= AccessibleStates.Focusable;
                    if (e.Focused) s |= AccessibleStates.Focused;
                    if (e.IsHot) s |= AccessibleStates.HotTracked;
                }
                return s;
            }
        }

        public override string DefaultAction => _owner.DefaultAction;

        public override void DoDefaultAction() => _owner.DoDefaultAction();

        /// <summary>The element's bounds on the screen.</summary>
        public override Rectangle Bounds
        {
            get
            {
                var e = _owner.Element;
                var v = e?.HostView;
                if (v == null || !v.IsHandleCreated) return Rectangle.Empty;
                return v.RectangleToScreen(v.GetBounds(e));
            }
        }

        public override AccessibleObject Parent
        {
            get
            {
                for (var p = _owner.Element?.Parent; p != null; p = p.Parent)
                    if (p is IAccessibleElement a) return a.AccessibleObject;
                return _owner.Element?.HostView?.AccessibilityObject;
            }
        }

        public override int GetChildCount() => _owner.Children?.Count ?? 0;

        public override AccessibleObject GetChild(int index)
        {
            var c = _owner.Children;
            return c != null && index >= 0 && index < c.Count ? c[index].AccessibleObject : null;
        }

        public override void Select(AccessibleSelection flags)
        {
            if ((flags & AccessibleSelection.TakeFocus) != 0) _owner.Focus();
        }
    }
}
