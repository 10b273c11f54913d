// Stand-in for the maker's UI Automation item model (C1.Win.Accessibility): automation elements for
// the parts of a control that have no window of their own. An item is built from the parts its
// caller hands it, in the caller's order: its element (an ISupportUia element or a control), the
// pattern providers it exposes, its name (a string) and the objects it is found by in its root's
// cache. A container gets its children from the ISupportUiaContainer parts (or itself).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace C1.Win.Accessibility
{
    /// <summary>
    /// An element that an automation item can describe.
    /// </summary>
    public interface ISupportUia
    {
        string UiaName { get; }

        /// <summary>
        /// The element's bounds in screen coordinates.
        /// </summary>
        Rectangle UiaBounds { get; }
    }

    /// <summary>
    /// Something that creates the automation items inside a container item.
    /// </summary>
    public interface ISupportUiaContainer
    {
        IEnumerable<UiaItem> GetInnerItems(UiaItemContainer container);
    }

    public interface IUiaButton
    {
        string AcceleratorKey { get; }
    }

    public abstract class UiaItem : IRawElementProviderFragment
    {
        private static int s_lastId;
        private readonly int _id = Interlocked.Increment(ref s_lastId);
        private readonly object[] _parts;

        protected UiaItem(UiaItemContainer parent, params object[] parts)
        {
            Parent = parent;
            _parts = (parts ?? new object[0]).Where(p => p != null).ToArray();
            parent?.Root.Register(this);
        }

        public UiaItemContainer Parent { get; }

        /// <summary>
        /// The id of the item's UIA control type.
        /// </summary>
        protected abstract int UiaControlType { get; }

        internal IEnumerable<object> Parts => _parts;

        private T Part<T>() where T : class
        {
            return _parts.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The control that hosts the item: its own, else its parent's.
        /// </summary>
        public Control RootControl => Part<Control>() ?? Parent?.RootControl;

        /// <summary>
        /// The name given by the caller, else the element's.
        /// </summary>
        public string Name
        {
            get
            {
                string name = Part<string>();
                if (name != null)
                    return name;
                if (Part<ISupportUia>() is ISupportUia element)
                    return element.UiaName;
                Control control = Part<Control>();
                return control == null ? null : control.AccessibleName ?? control.Text;
            }
        }

        public virtual ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

        public virtual IRawElementProviderSimple HostRawElementProvider => null;

        /// <summary>
        /// The first part that provides the pattern.
        /// </summary>
        public virtual object GetPatternProvider(int patternId)
        {
            if (patternId == InvokePatternIdentifiers.Pattern.Id)
                return Part<IInvokeProvider>();
            if (patternId == SelectionPatternIdentifiers.Pattern.Id)
                return Part<ISelectionProvider>();
            if (patternId == ValuePatternIdentifiers.Pattern.Id)
                return Part<IValueProvider>();
            if (patternId == ScrollPatternIdentifiers.Pattern.Id)
                return Part<IScrollProvider>();
            if (patternId == ExpandCollapsePatternIdentifiers.Pattern.Id)
                return Part<IExpandCollapseProvider>();
            if (patternId == SelectionItemPatternIdentifiers.Pattern.Id)
                return Part<ISelectionItemProvider>();
            if (patternId == TogglePatternIdentifiers.Pattern.Id)
                return Part<IToggleProvider>();
            if (patternId == TransformPatternIdentifiers.Pattern.Id)
                return Part<ITransformProvider>();
            if (patternId == ScrollItemPatternIdentifiers.Pattern.Id)
                return Part<IScrollItemProvider>();
            return null;
        }

        public virtual object GetPropertyValue(int propertyId)
        {
            Control control = Part<Control>();
            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
                return UiaControlType;
            if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
                return Name;
            if (propertyId == AutomationElementIdentifiers.AcceleratorKeyProperty.Id)
                return Part<IUiaButton>()?.AcceleratorKey;
            if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
                return control == null || control.Enabled;
            if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
                return BoundingRectangle.IsEmpty;
            if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
                return control != null && control.CanFocus;
            if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
                return control != null && control.Focused;
            if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id
                || propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
                return true;
            if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
                return (Part<ISupportUia>() ?? (object)control)?.GetType().Name;
            return null;
        }

        /// <summary>
        /// The element's screen bounds; empty when it isn't shown.
        /// </summary>
        public virtual Rect BoundingRectangle
        {
            get
            {
                if (Part<ISupportUia>() is ISupportUia element)
                    return element.UiaBounds.IsEmpty ? Rect.Empty : element.UiaBounds.ToRect();
                Control control = Part<Control>();
                if (control == null || !control.IsHandleCreated || !control.Visible)
                    return Rect.Empty;
                return control.RectangleToScreen(control.ClientRectangle).ToRect();
            }
        }

        public virtual IRawElementProviderFragmentRoot FragmentRoot => Parent == null ? this as IRawElementProviderFragmentRoot : Parent.FragmentRoot;

        /// <summary>
        /// The UIA "append" marker (3) and the item's own number.
        /// </summary>
        public virtual int[] GetRuntimeId()
        {
            return new[] { 3, _id };
        }

        public virtual IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.Parent:
                    return Parent;
                case NavigateDirection.NextSibling:
                case NavigateDirection.PreviousSibling:
                    if (Parent == null)
                        return null;
                    IList<UiaItem> siblings = Parent.Children;
                    int index = siblings.IndexOf(this) + (direction == NavigateDirection.NextSibling ? 1 : -1);
                    return index >= 0 && index < siblings.Count && siblings.Contains(this) ? siblings[index] : null;
                case NavigateDirection.FirstChild:
                    return (this as UiaItemContainer)?.Children.FirstOrDefault();
                case NavigateDirection.LastChild:
                    return (this as UiaItemContainer)?.Children.LastOrDefault();
                default:
                    return null;
            }
        }

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            return null;
        }

        public void SetFocus()
        {
            Part<Control>()?.Focus();
        }
    }

    /// <summary>
    /// An item with children; the one without a parent is the fragment root and keeps the cache of
    /// every item made under it.
    /// </summary>
    public abstract class UiaItemContainer : UiaItem, IRawElementProviderFragmentRoot
    {
        private List<UiaItem> _children;
        private readonly Dictionary<object, UiaItem> _cache = new Dictionary<object, UiaItem>();

        protected UiaItemContainer(UiaItemContainer parent, params object[] parts)
            : base(parent, parts)
        {
            if (parent == null)
                Register(this);
        }

        internal UiaItemContainer Root => Parent == null ? this : Parent.Root;

        /// <summary>
        /// The items inside this one, made on first use.
        /// </summary>
        internal IList<UiaItem> Children
        {
            get
            {
                if (_children == null)
                    Initialize();
                return _children;
            }
        }

        /// <summary>
        /// (Re)makes the items inside this one from its ISupportUiaContainer parts (and itself, when it
        /// is one).
        /// </summary>
        public void Initialize()
        {
            _children = new List<UiaItem>();
            IEnumerable<ISupportUiaContainer> sources = Parts.OfType<ISupportUiaContainer>();
            if (this is ISupportUiaContainer self)
                sources = new[] { self }.Concat(sources);
            foreach (ISupportUiaContainer source in sources.Distinct())
                _children.AddRange(source.GetInnerItems(this) ?? Enumerable.Empty<UiaItem>());
        }

        internal void Register(UiaItem item)
        {
            foreach (object part in item.Parts)
            {
                if (!(part is string) && !_cache.ContainsKey(part))
                    _cache[part] = item;
            }
        }

        /// <summary>
        /// The item made for the object under this item's root, making the items not made yet.
        /// </summary>
        public UiaItem FindUiaItemInCache(object item)
        {
            UiaItemContainer root = Root;
            if (item == null)
                return null;
            if (!root._cache.ContainsKey(item))
                root.MakeAll();
            return root._cache.TryGetValue(item, out UiaItem found) ? found : null;
        }

        private void MakeAll()
        {
            foreach (UiaItemContainer child in Children.OfType<UiaItemContainer>().ToList())
                child.MakeAll();
        }

        /// <summary>
        /// The innermost item at the screen point.
        /// </summary>
        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            foreach (UiaItem child in Children)
            {
                if (child.BoundingRectangle.Contains(x, y))
                    return child is UiaItemContainer container ? container.ElementProviderFromPoint(x, y) : child;
            }
            return this;
        }

        /// <summary>
        /// The item whose control has the keyboard focus.
        /// </summary>
        public IRawElementProviderFragment GetFocus()
        {
            foreach (UiaItem child in Children)
            {
                if (child.GetPropertyValue(AutomationElementIdentifiers.HasKeyboardFocusProperty.Id) is true)
                    return child;
                if (child is UiaItemContainer container && container.GetFocus() is IRawElementProviderFragment focused)
                    return focused;
            }
            return null;
        }
    }
}
