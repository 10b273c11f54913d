using System.ComponentModel;
using System.Drawing;
using C1.Framework;
using System;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Base implementation of theme
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class BaseTheme : IDisposable
    {

        private ThemeStyleCollection _items; // Styles collection, for designer
        private ThemeContainer _customThemer; // Theme Container, for custom themers support

        /// <summary>
        /// Event when item in the theme was changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires PropertyChanged event when it is not suppressed
        /// </summary>
        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised only while _suppressPropertyChanged is true.
            if (_suppressPropertyChanged)
            {
                if (PropertyChanged != null)
                    PropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// The sender must be a framework style, either the item or one of its state substyles. Its
        /// name becomes the property name, and the cast throws on any other sender.
        /// </summary>
        private void styleChanged(object sender, EventArgs e)
        {
            if (_suppressPropertyChanged)
            {
                if (PropertyChanged != null)
                    PropertyChanged(sender, new PropertyChangedEventArgs(((C1.Framework.Style)sender).Name));
            }
        }

        /// <summary>
        /// When true, PropertyChanged is raised. NotificationsEnabled exposes the same flag.
        /// </summary>
        private bool _suppressPropertyChanged = true;

        /// <summary>
        /// Creates new instance
        /// </summary>
        public BaseTheme()
        {
            _items = new ThemeStyleCollection();
        }

        /// <summary>
        /// Creates new instance as a copy of the another theme
        /// </summary>
        /// <param name="prototype">BaseTheme instance to assign properties from</param>
        public BaseTheme(BaseTheme prototype)
        {
            _customThemer = prototype._customThemer;
            CopyFrom(prototype);
        }

        internal BaseTheme(ThemeContainer provider)
        {
            // A theme created through this constructor must have a container.
            if (provider == null)
                throw new NullReferenceException("ThemeProvider is null!");
            _items = new ThemeStyleCollection();
            _customThemer = provider;
        }

        internal BaseTheme(BaseTheme ot, ThemeContainer provider)
        {
            _customThemer = provider;
            CopyFrom(ot);

        }

        internal bool NotificationsEnabled
        {
            get
            {
                return _suppressPropertyChanged;
            }
            set
            {
                _suppressPropertyChanged = value;
            }
        }

        internal ThemeContainer Provider
        {
            get
            {
                return _customThemer;
            }
            set
            {
                _customThemer = value;
            }
        }

        // clone style with notifications disabled, then unsubscribe the clone
        internal C1.Framework.Style CloneStyle(C1.Framework.Style op)
        {
            // The flag is left true afterwards, whatever it was before the call.
            _suppressPropertyChanged = false;
            C1.Framework.Style cloned = op.Clone();
            _suppressPropertyChanged = true;
            // Detached so the clone starts with no styleChanged subscription until
            // prepareAndSubscribeItem adds one.
            UnsubscribeOnStyleChanged(cloned);

            return cloned;
        }

        internal ThemeStyleCollection Styles
        {
            get { return _items; }
        }

        /// <summary>
        /// Each style is cloned and keyed by its name, so the source theme's style instances never
        /// end up in this theme.
        /// </summary>
        internal void CopyFrom(BaseTheme op)
        {
            _items = new ThemeStyleCollection();
            foreach (C1.Framework.Style s in op.Styles)
            {
                SetStyle(CloneStyle(s), s.Name);
            }
        }


        /// <summary>
        /// Gets style from theme
        /// </summary>
        /// <param name="name">Style name</param>
        /// <returns>Style instance with provided name or <c>null</c></returns>
        internal C1.Framework.Style GetStyle(string name)
        {
            // The KeyedCollection indexer throws for a missing key, and that becomes null. A null
            // name still throws ArgumentNullException.
            try
            {
                return _items[name];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets style in theme
        /// </summary>
        /// <param name="value">Style for theme</param>
        /// <param name="name">Key to be associated</param>
        protected void SetStyle(C1.Framework.Style value, string name)
        {
            // Null values are ignored, so a style cannot be removed this way.
            if (value == null)
                return;
            if (_items.Contains(name))
            {
                C1.Framework.Style oldI = _items[name];
                // Compared by reference. The same instance changes nothing. Any other instance is
                // cloned and replaces the old one at its position, so the order is kept.
                if (value != oldI)
                {
                    UnsubscribeOnStyleChanged(oldI);
                    _items.ReplaceAt(_items.IndexOf(oldI), prepareAndSubscribeItem(value, name));
                    OnPropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            else
            {
                _items.Add(prepareAndSubscribeItem(value, name));
                OnPropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        // prepare theme and add styleChanged handler
        private C1.Framework.Style prepareAndSubscribeItem(C1.Framework.Style fop, string name)
        {
            // A clone is stored, so later edits to the caller's style do not reach the theme. The
            // name is set to the key because the collection keys items by Name.
            C1.Framework.Style pop = CloneStyle(fop);
            pop.Name = name;
            SubscribeOnStyleChanged(pop);
            return pop;
        }

        internal virtual void ApplyFont(Font value)
        {

        }



        /// <summary>
        /// Subscribes new item to StyleChanged event
        /// </summary>
        /// <param name="item"></param>
        protected virtual void SubscribeOnStyleChanged(C1.Framework.Style item)
        {
            // State substyles are subscribed too, so their changes also notify, and null ones are
            // skipped. UnsubscribeOnStyleChanged must mirror this list exactly.
            item.StyleChanged += new EventHandler(styleChanged);
            if (item.Hot != null)
                item.Hot.StyleChanged += new EventHandler(styleChanged);
            if (item.Pressed != null)
                item.Pressed.StyleChanged += new EventHandler(styleChanged);
            if (item.HotPressed != null)
                item.HotPressed.StyleChanged += new EventHandler(styleChanged);
            if (item.Disabled != null)
                item.Disabled.StyleChanged += new EventHandler(styleChanged);
        }

        /// <summary>
        /// Unsubscribes the item from theme to unbound resources
        /// </summary>
        /// <param name="item"></param>
        protected virtual void UnsubscribeOnStyleChanged(C1.Framework.Style item)
        {
            item.StyleChanged -= new EventHandler(styleChanged);
            if (item.Hot != null)
                item.Hot.StyleChanged -= new EventHandler(styleChanged);
            if (item.Pressed != null)
                item.Pressed.StyleChanged -= new EventHandler(styleChanged);
            if (item.HotPressed != null)
                item.HotPressed.StyleChanged -= new EventHandler(styleChanged);
            if (item.Disabled != null)
                item.Disabled.StyleChanged -= new EventHandler(styleChanged);
        }

        /// <summary>
        /// Gets theme component type
        /// </summary>
        protected virtual string ComponentType
        {
            get;
        }


        #region overridable

        /// <summary>
        /// Clears and sets base theme content.
        /// </summary>
        public abstract void Reset();

        internal abstract bool IsInitialized
        {
            get;
        }

        internal abstract void LoadFromSettings(ThemeReader tp);
        #endregion overridable

        #region IDisposable implementation

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only detaches the handlers. The styles themselves are not disposed.
            if (disposing)
            {
                foreach (C1.Framework.Style s in _items)
                    UnsubscribeOnStyleChanged(s);

            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }


}
