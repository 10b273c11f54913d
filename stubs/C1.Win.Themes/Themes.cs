// Stand-in for the C1.Win.Themes style engine the parts build their Styles classes on: a named
// property bag with an owner hierarchy, parent fallback, defaults and reset (StyledPropertyCollection),
// theme roots (BaseStyle), styles that write themselves onto C1.Framework styles (BaseC1FrameworkStyle),
// the theme provider that holds the current theme and raises PropertyChanged when it changes
// (BaseThemeProvider), and a late-bound reader of theme objects (ThemeStyleApplier). Theme objects come
// from an outside theme library and are read by reflection, as the parts' own ThemeReader does.
// Written from the parts' callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.Themes
{
    /// <summary>Name and type of a styled property (its default is the type's default value unless given).</summary>
    public class StyledPropertyInfo
    {
        public StyledPropertyInfo(string name, Type type) : this(name, type, null) { }

        public StyledPropertyInfo(string name, Type type, object defaultValue)
        {
            Name = name;
            Type = type;
            DefaultValue = defaultValue ?? (type != null && type.IsValueType ? Activator.CreateInstance(type) : null);
        }

        public string Name { get; }
        public Type Type { get; }
        public object DefaultValue { get; }
    }

    /// <summary>A bag of named style values. A value not set here comes from Parent, else from
    /// OnGetUninitializedProperty (the declared default). Collections set as values become children
    /// (Owner/Name) of this one.</summary>
    public abstract class StyledPropertyCollection : IDisposable
    {
        /// <summary>Marks a member that is not a styled property.</summary>
        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
        public sealed class ExcludeFromStyledPropertyAttribute : Attribute { }

        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly Dictionary<string, object> _defaults = new Dictionary<string, object>();
        readonly Dictionary<string, StyledPropertyInfo> _infos = new Dictionary<string, StyledPropertyInfo>();

        protected StyledPropertyCollection() { }

        protected StyledPropertyCollection(StyledPropertyInfo[] infos)
        {
            if (infos != null)
                foreach (var i in infos) if (i != null) _infos[i.Name] = i;
        }

        /// <summary>Raised after a value of this collection (or of a child collection) changed.</summary>
        internal event EventHandler Changed;

        /// <summary>The collection that holds this one.</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public StyledPropertyCollection Owner { get; private set; }

        /// <summary>The name under which the owner holds this collection.</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public string Name { get; internal set; }

        /// <summary>The outermost owner (the theme root).</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public StyledPropertyCollection TopOwner
        {
            get
            {
                var c = this;
                while (c.Owner != null) c = c.Owner;
                return c;
            }
        }

        [Browsable(false), ExcludeFromStyledProperty]
        public bool IsDisposed { get; private set; }

        /// <summary>The collection values fall back to (none by default).</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        protected virtual StyledPropertyCollection Parent => null;

        /// <summary>The value of a property that is set neither here nor on a parent: the declared default.</summary>
        protected virtual object OnGetUninitializedProperty(string name)
        {
            if (_infos.TryGetValue(name, out var info)) return info.DefaultValue;
            var p = GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (p != null && p.PropertyType.IsValueType) return Activator.CreateInstance(p.PropertyType);
            return null;
        }

        public object GetProperty(string name)
        {
            if (TryGetProperty(out object v, name)) return v;
            return OnGetUninitializedProperty(name);
        }

        /// <summary>The value set here or on a parent.</summary>
        public bool TryGetProperty(out object value, string name)
        {
            if (_values.TryGetValue(name, out value)) return true;
            var parent = Parent;
            if (parent != null && parent != this) return parent.TryGetProperty(out value, name);
            value = null;
            return false;
        }

        public void SetProperty(object value, string name)
        {
            if (_values.TryGetValue(name, out object old) && Equals(old, value)) return;
            if (old is StyledPropertyCollection oc && oc.Owner == this && !ReferenceEquals(oc, value))
            {
                oc.Changed -= ChildChanged;
                oc.Owner = null;
            }
            _values[name] = value;
            if (value is StyledPropertyCollection c && c != this)
            {
                c.Owner = this;
                c.Name = name;
                c.Changed -= ChildChanged;
                c.Changed += ChildChanged;
            }
            OnChanged();
        }

        void ChildChanged(object sender, EventArgs e) => OnChanged();

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        internal bool HasOwnValue(string name) => _values.ContainsKey(name);

        internal IEnumerable<string> OwnNames => _values.Keys;

        /// <summary>True when the value equals its default (a child collection: when it is all default).</summary>
        public bool IsDefaultProperty(string name)
        {
            if (!_values.TryGetValue(name, out object v)) return true;
            if (v is StyledPropertyCollection c) return c.IsDefault;
            if (_defaults.TryGetValue(name, out object d)) return Equals(v, d);
            return false;
        }

        /// <summary>Clears a value (a child collection is reset instead).</summary>
        protected virtual void ResetProperty(string name)
        {
            if (_values.TryGetValue(name, out object v) && v is StyledPropertyCollection c) { c.Reset(); return; }
            if (_defaults.TryGetValue(name, out object d)) { SetProperty(d, name); return; }
            if (_values.Remove(name)) OnChanged();
        }

        /// <summary>Sets a value back to the given default, which becomes its default from now on.</summary>
        protected void ResetProperty(string name, object defaultValue)
        {
            _defaults[name] = defaultValue;
            SetProperty(defaultValue, name);
        }

        /// <summary>True when every property is default.</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public virtual bool IsDefault
        {
            get
            {
                foreach (var name in new List<string>(_values.Keys))
                    if (!IsDefaultProperty(name)) return false;
                return true;
            }
        }

        /// <summary>Resets every property.</summary>
        public virtual void Reset()
        {
            foreach (var name in new List<string>(_values.Keys)) ResetProperty(name);
        }

        /// <summary>Writes the values set here (and on the parents) onto a framework style: each one whose
        /// name and type match a property of Style.</summary>
        public virtual bool ApplyToStyle(Style style)
        {
            if (style == null) return false;
            var names = new List<string>();
            for (var c = this; c != null; c = c.Parent)
                foreach (var n in c._values.Keys) if (!names.Contains(n)) names.Add(n);
            // a brush first: a plain colour set after it replaces it
            names.Sort((a, b) => (b == "BackBrushProvider").CompareTo(a == "BackBrushProvider"));
            foreach (var n in names)
            {
                var sp = typeof(Style).GetProperty(n, BindingFlags.Public | BindingFlags.Instance);
                if (sp == null || !sp.CanWrite) continue;
                object v;
                var own = GetType().GetProperty(n, BindingFlags.Public | BindingFlags.Instance);
                if (own != null && own.CanRead && own.GetIndexParameters().Length == 0 && own.GetCustomAttribute<ExcludeFromStyledPropertyAttribute>() == null)
                {
                    try { v = own.GetValue(this); } catch (TargetInvocationException) { continue; }
                }
                else v = GetProperty(n);
                if (v is BackgroundBrushProvider bp) v = bp.Clone();
                if (v == null ? sp.PropertyType.IsValueType : !sp.PropertyType.IsInstanceOfType(v)) continue;
                sp.SetValue(style, v);
            }
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            IsDisposed = true;
            if (disposing)
                foreach (var v in _values.Values)
                    if (v is StyledPropertyCollection c && c.Owner == this) c.Dispose();
        }

        /// <summary>Copies the values of another collection (child collections are copied into the
        /// existing children).</summary>
        internal void CopyValues(StyledPropertyCollection other)
        {
            if (other == null || other == this) return;
            foreach (var kv in other._values)
            {
                if (kv.Value is StyledPropertyCollection oc && _values.TryGetValue(kv.Key, out object mine) && mine is StyledPropertyCollection mc)
                    mc.CopyValues(oc);
                else if (kv.Value is BackgroundBrushProvider bp)
                    SetProperty(bp.Clone(), kv.Key);
                else if (!(kv.Value is StyledPropertyCollection))
                    SetProperty(kv.Value, kv.Key);
            }
            foreach (var kv in other._defaults) _defaults[kv.Key] = kv.Value;
        }
    }

    /// <summary>A style collection whose same-named states fall back to the owner's parent styles.</summary>
    public abstract class StyleOwner : StyledPropertyCollection
    {
        /// <summary>The collection whose states this owner's states inherit from.</summary>
        public virtual StyledPropertyCollection GetParentStyles() => null;
    }

    /// <summary>A style collection of a theme: belongs to a theme provider and has the path of its
    /// settings in a theme (Root).</summary>
    public abstract class BaseStyle : StyledPropertyCollection
    {
        BaseThemeProvider _provider;

        protected BaseStyle() { }

        protected BaseStyle(BaseThemeProvider provider, BaseStyle parent) : this(provider, parent, null) { }

        protected BaseStyle(BaseThemeProvider provider, BaseStyle parent, StyledPropertyInfo[] infos) : base(infos)
        {
            _provider = provider;
            ParentStyle = parent;
        }

        protected BaseStyle(StyledPropertyInfo[] infos) : base(infos) { }

        /// <summary>The theme provider (taken from the owner when not given).</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public BaseThemeProvider ThemeProvider
        {
            get => _provider ?? (Owner as BaseStyle)?.ThemeProvider;
            internal set => _provider = value;
        }

        /// <summary>The path of this style's settings in a theme (e.g. "C1Accordion\\C1Accordion").</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public string Root { get; set; }

        internal BaseStyle ParentStyle { get; }

        /// <summary>Takes the values of another style of the same kind.</summary>
        public virtual void Copy(BaseStyle style) => CopyValues(style);
    }

    /// <summary>A theme style that writes itself onto C1.Framework styles.</summary>
    public abstract class BaseC1FrameworkStyle : BaseStyle
    {
        protected BaseC1FrameworkStyle() { }

        protected BaseC1FrameworkStyle(BaseThemeProvider provider) : base(provider, null) { }

        protected BaseC1FrameworkStyle(BaseThemeProvider provider, BaseStyle parent, StyledPropertyInfo[] infos)
            : base(provider, parent, infos) { }

        protected BaseC1FrameworkStyle(string name, params StyledPropertyInfo[] infos) : base(infos)
        {
            Name = name;
        }

        /// <summary>The background brush (null: none; the colour is used).</summary>
        public BackgroundBrushProvider BackBrushProvider
        {
            get => GetProperty("BackBrushProvider") as BackgroundBrushProvider;
            set => SetProperty(value, "BackBrushProvider");
        }

        /// <summary>The style at the same place in the provider's built-in theme (null when there is none).</summary>
        [Browsable(false), ExcludeFromStyledProperty]
        public BaseStyle DefaultStyle
        {
            get
            {
                var path = new Stack<string>();
                StyledPropertyCollection c = this;
                for (; c.Owner != null; c = c.Owner) path.Push(c.Name);
                object d = (c as BaseStyle)?.ThemeProvider?.DefaultTheme;
                while (path.Count > 0 && d is StyledPropertyCollection s) d = s.GetProperty(path.Pop());
                return d == this ? null : d as BaseStyle;
            }
        }

        /// <summary>A new framework style holding this style's values.</summary>
        public Style GetStyle()
        {
            var s = new Style(Name);
            ApplyToStyle(s);
            return s;
        }
    }

    /// <summary>Holds the current theme (a BaseStyle tree) of a control; PropertyChanged("CurrentTheme")
    /// is raised when a theme is applied.</summary>
    public class BaseThemeProvider : INotifyPropertyChanged, IDisposable
    {
        BaseStyle _current, _default;

        public BaseThemeProvider(Control owner)
        {
            Owner = owner;
        }

        /// <summary>A provider whose control is not known to it.</summary>
        public BaseThemeProvider() { }

        public event PropertyChangedEventHandler PropertyChanged;

        public Control Owner { get; }

        /// <summary>The theme object last applied (null: the built-in look).</summary>
        public object InnerTheme { get; private set; }

        /// <summary>The style tree in use.</summary>
        public BaseStyle CurrentTheme
        {
            get
            {
                if (_current == null) SetCurrent(CreateEmptyTheme());
                return _current;
            }
        }

        /// <summary>The built-in style tree (the control's look without a theme).</summary>
        public BaseStyle DefaultTheme => _default ?? (_default = Prepare(CreateEmptyTheme()));

        public bool IsDisposed { get; private set; }

        /// <summary>Creates the built-in style tree of the control.</summary>
        protected virtual BaseStyle CreateEmptyTheme() => null;

        BaseStyle Prepare(BaseStyle s)
        {
            if (s != null && s.ThemeProvider == null) s.ThemeProvider = this;
            return s;
        }

        void SetCurrent(BaseStyle s)
        {
            if (_current != null) _current.Changed -= OnStylesChanged;
            _current = Prepare(s);
            if (_current != null) _current.Changed += OnStylesChanged;
        }

        bool _raising;

        /// <summary>A value of the current styles changed: PropertyChanged("Styles") (not again while its
        /// handlers run and set styles themselves).</summary>
        void OnStylesChanged(object sender, EventArgs e)
        {
            if (_raising) return;
            _raising = true;
            try { OnPropertyChanged("Styles"); }
            finally { _raising = false; }
        }

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>Builds a fresh style tree, fills it from the theme's values (when a theme is given)
        /// and makes it current.</summary>
        public void ApplyTheme(object theme)
        {
            InnerTheme = theme;
            var s = CreateEmptyTheme();
            if (s != null && theme != null) ThemeStyleApplier.Fill(s, new ThemeStyleApplier(theme), s.Root ?? "");
            SetCurrent(s);
            OnPropertyChanged(nameof(CurrentTheme));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            IsDisposed = true;
            if (disposing)
            {
                if (_current != null) _current.Changed -= OnStylesChanged;
                _current?.Dispose();
                _default?.Dispose();
            }
        }
    }

    /// <summary>Reads a theme object of the outside theme library by reflection (HasValue, GetBool ...,
    /// ApplyThemeToControlTree); members the object lacks read as "no value".</summary>
    public class ThemeStyleApplier
    {
        readonly object _theme;

        public ThemeStyleApplier(object theme)
        {
            _theme = theme;
        }

        object Call(string method, Type[] types, params object[] args)
        {
            if (_theme == null) return null;
            var m = _theme.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, types, null);
            if (m == null) return null;
            try { return m.Invoke(_theme, args); }
            catch (TargetInvocationException) { return null; }
        }

        static readonly Type[] Str = { typeof(string) };

        public bool HasValue(string path) => Call("HasValue", Str, path) is bool b && b;

        public bool GetBool(string path, bool defaultValue) =>
            HasValue(path) && Call("GetBool", Str, path) is bool b ? b : defaultValue;

        /// <summary>Lets the theme style a control and its children.</summary>
        public void ApplyThemeToControlTree(Control root)
        {
            if (root == null) return;
            if (Call("ApplyThemeToControlTree", new[] { typeof(Control), typeof(Predicate<Control>) }, root, null) == null)
                Call("ApplyThemeToControlTree", new[] { typeof(Control) }, root);
        }

        /// <summary>A value of the theme for a property type (null: none).</summary>
        internal object Read(string path, Type type)
        {
            if (!HasValue(path)) return null;
            if (type == typeof(Color)) return Call("GetColor", Str, path);
            if (type == typeof(bool)) return Call("GetBool", Str, path);
            if (type == typeof(int)) return Call("GetInt", Str, path);
            if (type == typeof(double)) return Call("GetDouble", Str, path);
            if (type == typeof(string)) return Call("GetString", Str, path);
            if (type == typeof(Font)) return Call("GetFont", Str, path);
            if (type == typeof(Image)) return Call("GetImage", Str, path);
            if (type == typeof(Thickness)) return Call("GetThickness", Str, path) is Padding p ? (object)(Thickness)p : null;
            if (type.IsEnum && Call("GetEnumStr", Str, path) is string s)
                try { return Enum.Parse(type, s, true); } catch (ArgumentException) { return null; }
            return null;
        }

        /// <summary>Sets the writable properties of a style tree from the theme values at path\Name.</summary>
        internal static void Fill(StyledPropertyCollection style, ThemeStyleApplier theme, string path)
        {
            foreach (var p in style.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || p.GetCustomAttribute<StyledPropertyCollection.ExcludeFromStyledPropertyAttribute>() != null) continue;
                string sub = path.Length == 0 ? p.Name : path + "\\" + p.Name;
                if (typeof(StyledPropertyCollection).IsAssignableFrom(p.PropertyType))
                {
                    if (p.GetValue(style) is StyledPropertyCollection child && child != style) Fill(child, theme, sub);
                    continue;
                }
                if (!p.CanWrite || p.GetSetMethod() == null) continue;
                var v = theme.Read(sub, p.PropertyType);
                if (v != null)
                    try { p.SetValue(style, v); } catch (TargetInvocationException) { }
            }
        }
    }

    /// <summary>Copies background brush settings.</summary>
    public static class BackgroundBrushProviderExtension
    {
        /// <summary>Takes the settings of source into target (nothing when either is null).</summary>
        public static void Copy(this BackgroundBrushProvider target, BackgroundBrushProvider source)
        {
            if (target == null || source == null) return;
            target.Copy(source);
        }
    }
}
