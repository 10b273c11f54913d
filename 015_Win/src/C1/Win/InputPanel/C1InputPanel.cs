using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// A panel of input components (buttons, check boxes, text, numeric, date and time editors, menus,
    /// combo boxes ...) laid out in rows that wrap and scroll; bound to a data source it makes a
    /// component for each field of the current record.
    /// </summary>
    public class C1InputPanel : XView, ISupportInitialize
    {
        readonly XInputPanel _xpanel;
        readonly InputComponentCollection _items;
        InputStyle _inputStyle = InputStyle.CreateDefault();
        Size _childSpacing = new Size(4, 4);
        object _dataSource;
        string _dataMember = string.Empty;
        bool _readOnly;
        int _initCount;

        /// <summary>Initializes a new instance of the <see cref="C1InputPanel"/> class.</summary>
        public C1InputPanel()
        {
            _items = new InputComponentCollection(this, null);
            _xpanel = new XInputPanel(this);
            Element = _xpanel;
            HandleElementFocus = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Padding = new Padding(4);
        }

        #region public

        /// <summary>Gets the components of the panel, in layout order.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InputComponentCollection Items { get { return _items; } }

        /// <summary>Gets or sets the space between neighbouring components.</summary>
        public Size ChildSpacing
        {
            get { return _childSpacing; }
            set { _childSpacing = value; _styleInvalidated(); }
        }

        /// <summary>Gets or sets the indent of the components that follow a group header.</summary>
        [DefaultValue(8)]
        public int GroupIndent { get; set; } = 8;

        /// <summary>Gets or sets whether the values of the components can be changed by the user.</summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                foreach (InputComponent c in _items) c.OnPanelReadOnlyChanged();
                Invalidate();
            }
        }

        /// <summary>Gets or sets the images the components can name by index or key.</summary>
        [DefaultValue(null)]
        public ImageList ImageList { get; set; }

        /// <summary>Gets or sets the data source. With no components yet, the panel makes a header, a
        /// navigator, a separator and one labelled editor per field of the source.</summary>
        [DefaultValue(null), AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource == value) return;
                _dataSource = value;
                if (_initCount == 0) OnDataSourceChanged();
            }
        }

        /// <summary>Gets or sets the list of the data source the panel shows.</summary>
        [DefaultValue("")]
        public string DataMember
        {
            get { return _dataMember; }
            set
            {
                _dataMember = value ?? string.Empty;
                if (_initCount == 0 && _dataSource != null) OnDataSourceChanged();
            }
        }

        /// <summary>Gets the component that has the focus (null: none).</summary>
        [Browsable(false)]
        public InputComponent FocusedComponent
        {
            get { return ComponentOf(FocusedElement); }
        }

        /// <summary>Raised after the panel laid out its components.</summary>
        public event EventHandler LayoutCompleted;

        /// <summary>The component whose element holds the mouse capture (null: none).</summary>
        public InputComponent GetCapturedComponent()
        {
            return ComponentOf(CapturedElement);
        }

        /// <summary>Bounds of a component in the panel's client coordinates.</summary>
        public Rectangle GetItemBounds(InputComponent component)
        {
            return component == null ? Rectangle.Empty : GetBounds(component.XInputElement);
        }

        /// <summary>Scrolls the panel so the component is visible.</summary>
        public void ScrollIntoView(InputComponent component)
        {
            if (component == null) return;
            GetBounds(_xpanel);
            _xpanel.ScrollablePanel.ScrollIntoView(component.XInputElement);
        }

        /// <summary>The width the components can take (the client width inside the panel's padding and
        /// vertical scroll bar).</summary>
        public int GetScrollPanelWidth()
        {
            int w = ClientSize.Width - Padding.Horizontal;
            if (_xpanel.ScrollBarVertical.Visible) w -= _xpanel.ScrollBarVertical.Width;
            return Math.Max(0, w);
        }

        /// <summary>Applies a theme (null: the built-in look).</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object theme)
        {
            _inputStyle = InputStyle.FromTheme(theme);
            IsThemeDirty = true;
            foreach (InputComponent c in _items) c.XInputElement.RefreshFormat();
            _styleInvalidated();
        }

        public override Color BackColor
        {
            get { return _xpanel == null || _xpanel.BackColor.IsEmpty ? base.BackColor : _xpanel.BackColor; }
            set { if (_xpanel != null) _xpanel.BackColor = value; else base.BackColor = value; }
        }

        public override Image BackgroundImage
        {
            get { return _xpanel?.BackImage; }
            set { if (_xpanel != null) _xpanel.BackImage = value; }
        }

        public override ImageLayout BackgroundImageLayout
        {
            get { return _xpanel == null ? ImageLayout.Tile : _xpanel.BackImageLayout; }
            set { if (_xpanel != null) _xpanel.BackImageLayout = value; }
        }

        void ISupportInitialize.BeginInit()
        {
            _initCount++;
        }

        void ISupportInitialize.EndInit()
        {
            if (_initCount > 0 && --_initCount == 0)
            {
                foreach (InputComponent c in _items) c.EndInitFromPanel();
                if (_dataSource != null) OnDataSourceChanged();
                _styleInvalidated();
            }
        }

        #endregion

        #region internal

        internal XInputPanel XPanel { get { return _xpanel; } }

        internal StyleContext Styles { get { return _xpanel.Styles; } }

        internal InputStyle InputStyle { get { return _inputStyle; } }

        /// <summary>The theme changed: the styles are rebuilt on their next use.</summary>
        internal bool IsThemeDirty { get; set; }

        /// <summary>The panel moves the focus itself: the components raise no focus events.</summary>
        internal bool SuppressFocusEvents { get; set; }

        internal bool IsInitializing { get { return _initCount > 0; } }

        /// <summary>Scales a length given at 96 DPI to the panel's device.</summary>
        internal int ScaleValue(int value)
        {
            return (int)Math.Round(value * DeviceDpi / 96.0);
        }

        internal Size ScaleSize(Size size)
        {
            return new Size(ScaleValue(size.Width), ScaleValue(size.Height));
        }

        /// <summary>Restyles the panel and its components.</summary>
        internal void _styleInvalidated()
        {
            if (_xpanel == null) return;
            _xpanel.RefreshStyle();
            ApplyHostStyles(_xpanel);
            _xpanel.SetDirty();
            Invalidate();
        }

        /// <summary>Hosted controls take the colours and font of the new styles.</summary>
        internal static void ApplyHostStyles(Element e)
        {
            if (e is ControlHostElement h) h.ApplyStyle();
            if (e.HasChildren)
                foreach (Element c in e.Children) if (c != null) ApplyHostStyles(c);
        }

        internal new void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
        }

        internal void OnBackImageChanged()
        {
            base.OnBackgroundImageChanged(EventArgs.Empty);
        }

        internal void OnBackImageLayoutChanged()
        {
            base.OnBackgroundImageLayoutChanged(EventArgs.Empty);
        }

        internal void OnSecondaryColorChanged()
        {
            Invalidate();
        }

        /// <summary>Called after each layout of the panel's element tree.</summary>
        internal void AdjustLayout()
        {
            LayoutCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the panel's context menu for a component at a screen point (-1,-1: under the
        /// component); false when the panel has none.</summary>
        internal bool ShowContextMenu(InputComponent component, int x, int y)
        {
            ContextMenuStrip menu = ContextMenuStrip;
            if (menu == null) return false;
            Point p = x == -1 && y == -1 ? PointToScreen(GetItemBounds(component).Location) : new Point(x, y);
            menu.Show(p);
            return true;
        }

        /// <summary>The components changed: their elements are put in the panel again.</summary>
        internal void OnItemsChanged()
        {
            InnerPanel inner = _xpanel.ContentPanel;
            inner.Children.Clear();
            foreach (InputComponent c in _items) inner.Children.Add(c.XInputElement);
            if (!IsInitializing) foreach (InputComponent c in _items) c.XInputElement.ApplyStyle(Styles);
            inner.SetDirty();
            Invalidate();
        }

        static InputComponent ComponentOf(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is XInputElement x) return x.InputComponent;
            return null;
        }

        #endregion

        #region overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Focused && FocusedElement is XInputElement x && x.InputComponent.InputPanel == this)
                x.DrawFocusCue(e.Graphics, this);
        }

        protected override bool ProcessMnemonic(char charCode)
        {
            if (CanSelect)
                foreach (InputComponent c in _items)
                {
                    XInputElement x = c.XInputElement;
                    if (c.Visibility == Visibility.Visible && x.IsMnemonicMatch(charCode)) return x.ProcessMnemonic(charCode);
                }
            return base.ProcessMnemonic(charCode);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            IsThemeDirty = true;
            _styleInvalidated();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _styleInvalidated();
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            foreach (InputComponent c in _items) c.OnPanelDataSourceChanged();
            Invalidate();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (!e.Cancel && FocusedElement is XInputElement x) x.OnValidating(e);
        }

        #endregion

        #region data

        /// <summary>The manager of the current record of the data source (null: no source).</summary>
        internal BindingManagerBase CurrencyManager
        {
            get { return _dataSource == null ? null : BindingContext?[_dataSource, _dataMember]; }
        }

        void OnDataSourceChanged()
        {
            if (_items.Count == 0 && _dataSource != null) GenerateItems();
            foreach (InputComponent c in _items) c.OnPanelDataSourceChanged();
        }

        /// <summary>Makes the components of a bound panel: a header, a navigator, a separator, and a
        /// label and editor per field (check box for bool, date picker for dates, numeric box for numbers,
        /// else a text box).</summary>
        void GenerateItems()
        {
            PropertyDescriptorCollection props = new BindingContext()[_dataSource, _dataMember].GetItemProperties();
            object list = _dataSource is BindingSource bs ? bs.DataSource : _dataSource;
            string name = list is DataTable dt ? dt.TableName : (list as ITypedList)?.GetListName(null);
            BeginUpdate();
            try
            {
                _items.Add(new InputGroupHeader { Text = string.IsNullOrEmpty(name) ? "Record" : name });
                _items.Add(new InputDataNavigator());
                _items.Add(new InputSeparator());
                foreach (PropertyDescriptor p in props)
                {
                    if (typeof(IList).IsAssignableFrom(p.PropertyType)) continue;
                    Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    _items.Add(new InputLabel { Text = p.DisplayName, Width = 100 });
                    InputComponent editor;
                    if (t == typeof(bool)) editor = new InputCheckBox();
                    else if (t == typeof(DateTime)) editor = new InputDatePicker();
                    else if (t.IsPrimitive && t != typeof(char) || t == typeof(decimal))
                        editor = new InputNumericBox
                        {
                            DecimalPlaces = t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? 2 : 0,
                            Minimum = decimal.MinValue,
                            Maximum = decimal.MaxValue,
                        };
                    else editor = new InputTextBox();
                    editor.Break = BreakType.Row;
                    editor.Width = 150;
                    editor.DataField = p.Name;
                    _items.Add(editor);
                }
            }
            finally { EndUpdate(); }
        }

        #endregion
    }
}
