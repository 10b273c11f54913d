using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
    /// <summary>Initialization state of a component, as its elements read it.</summary>
    internal interface IInputComponent
    {
        bool Initializing { get; }
    }

    /// <summary>
    /// Base class of the components of a <see cref="C1InputPanel"/>: its place in the layout (size,
    /// line break, visibility), colours and font, its binding to a data field, and the events its
    /// element raises (clicks, keys, focus, validation, committed changes).
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public abstract class InputComponent : Component, IBindableComponent, IInputComponent
    {
        XInputElement _element;
        StyleResolver _resolver;
        ControlBindingsCollection _bindings;
        BindingContext _bindingContext;
        int _width = -1, _height = -1;
        Visibility _visibility = Visibility.Visible;
        Color _foreColor = Color.Empty, _backColor = Color.Empty;
        Font _font;
        Padding _padding = Padding.Empty;
        string _toolTipText = string.Empty;
        object _dataSource;
        string _dataField = string.Empty;
        int _initCount;

        /// <summary>Initializes the component and its element.</summary>
        protected InputComponent()
        {
        }

        /// <summary>Makes the element that shows the component.</summary>
        internal abstract XInputElement CreateElement();

        internal XInputElement XInputElement
        {
            get { return _element ?? (_element = CreateElement()); }
        }

        internal StyleResolver StyleResolver
        {
            get { return _resolver ?? (_resolver = new StyleResolver(this)); }
        }

        #region layout and look

        /// <summary>Gets or sets the text of the component.</summary>
        public virtual string Text { get; set; } = string.Empty;

        /// <summary>Gets or sets data kept with the component.</summary>
        [DefaultValue(null)]
        public object Tag { get; set; }

        /// <summary>Gets or sets the width (-1: fits the content).</summary>
        [DefaultValue(-1)]
        public int Width
        {
            get { return _width; }
            set { _width = value; XInputElement.ElementWidth = value; InputPanel?.Invalidate(); }
        }

        /// <summary>Gets or sets the height (-1: fits the content).</summary>
        [DefaultValue(-1)]
        public int Height
        {
            get { return _height; }
            set { _height = value; XInputElement.ElementHeight = value; InputPanel?.Invalidate(); }
        }

        /// <summary>Gets or sets whether a new row starts after the component.</summary>
        [DefaultValue(BreakType.None)]
        public BreakType Break
        {
            get { return _break; }
            set { _break = value; XInputElement.SetDirty(); }
        }
        BreakType _break;

        /// <summary>Gets or sets whether the component is shown, hidden (keeping its place) or left out.</summary>
        [DefaultValue(Visibility.Visible)]
        public Visibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; XInputElement.SetDirty(); InputPanel?.Invalidate(); }
        }

        /// <summary>Gets or sets whether the user can use the component.</summary>
        [DefaultValue(true)]
        public bool Enabled
        {
            get { return XInputElement.Enabled; }
            set { XInputElement.Enabled = value; }
        }

        /// <summary>Gets or sets the text colour (empty: the theme's).</summary>
        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; Restyle(); }
        }

        /// <summary>Gets or sets the background colour (empty: the theme's).</summary>
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; Restyle(); }
        }

        /// <summary>Gets or sets the font (null: the panel's).</summary>
        [DefaultValue(null)]
        public Font Font
        {
            get { return _font ?? InputPanel?.Font ?? Control.DefaultFont; }
            set { _font = value; Restyle(); }
        }

        internal Font FontOrNull { get { return _font; } }

        /// <summary>Gets or sets the space inside the component's border.</summary>
        public Padding Padding
        {
            get { return _padding; }
            set { _padding = value; Restyle(); }
        }

        /// <summary>Gets or sets the tool tip shown over the component.</summary>
        [DefaultValue("")]
        public string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value ?? string.Empty; XInputElement.ToolTipText = _toolTipText; }
        }

        /// <summary>Gets the bounds of the component in its panel's client coordinates.</summary>
        [Browsable(false)]
        public Rectangle Bounds
        {
            get { C1InputPanel p = InputPanel; return p == null ? Rectangle.Empty : p.GetItemBounds(this); }
        }

        /// <summary>Gives the focus to the component.</summary>
        public bool Focus()
        {
            C1InputPanel p = InputPanel;
            if (p == null || !XInputElement.IsEnabled) return false;
            if (!p.Focused && !p.ContainsFocus) p.Focus();
            XInputElement.SetFocus(false);
            return XInputElement.Focused;
        }

        void Restyle()
        {
            if (InputPanel != null && !IsInitializing) XInputElement.ReapplyTheme();
        }

        #endregion

        #region owner

        internal C1InputPanel _panel;

        /// <summary>The component whose items hold this one (a menu or combo box; null: the panel).</summary>
        internal InputComponent Owner { get; set; }

        /// <summary>The panel the component is shown in (through its owner for drop-down items).</summary>
        internal C1InputPanel InputPanel
        {
            get { return Owner != null ? Owner.InputPanel : _panel; }
        }

        /// <summary>The items shown in the component's drop-down (null: it has none).</summary>
        internal virtual IEnumerable DropDownItems { get { return null; } }

        /// <summary>An item of the component's drop-down was clicked.</summary>
        internal virtual void OnItemClick(InputComponent item)
        {
        }

        /// <summary>A click on an item that cannot take the focus leaves the drop-down it is shown in.</summary>
        internal void ExitTopLevelContainer(bool close)
        {
            if (close && Owner != null && Owner.XInputElement is InputElementBase b) b.CloseDropDown(true);
        }

        internal virtual void OnPanelReadOnlyChanged()
        {
            XInputElement.Invalidate();
        }

        internal void EndInitFromPanel()
        {
            XInputElement.RefreshFormat();
        }

        internal bool IsDisposed { get; private set; }

        /// <summary>Set while a component changes others of its group, so they do not change it back.</summary>
        internal bool CriticalSection { get; set; }

        /// <summary>Keeps the hot look of a menu item's image from following the item.</summary>
        internal bool SuppressHotState { get; set; }

        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;
            base.Dispose(disposing);
        }

        #endregion

        #region initialization

        /// <summary>True between BeginInit and EndInit of the component or of its panel.</summary>
        internal bool IsInitializing
        {
            get { return _initCount > 0 || (InputPanel != null && InputPanel.IsInitializing); }
        }

        bool IInputComponent.Initializing { get { return IsInitializing; } }

        #endregion

        #region data

        /// <summary>Gets or sets the data source of the component (null: the panel's).</summary>
        [DefaultValue(null), AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; Bind(); }
        }

        /// <summary>Gets or sets the field of the data source the component shows and edits.</summary>
        [DefaultValue("")]
        public string DataField
        {
            get { return _dataField; }
            set { _dataField = value ?? string.Empty; Bind(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControlBindingsCollection DataBindings
        {
            get { return _bindings ?? (_bindings = new ControlBindingsCollection(this)); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BindingContext BindingContext
        {
            get { return _bindingContext ?? InputPanel?.BindingContext; }
            set { _bindingContext = value; Bind(); }
        }

        /// <summary>The value the binding to DataField reads and writes.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object BoundValue
        {
            get { return Text; }
            set { Text = value == null || value is DBNull ? string.Empty : Convert.ToString(value); }
        }

        /// <summary>Raised when the bound value was changed by the user.</summary>
        public event EventHandler BoundValueChanged;

        internal void OnPanelDataSourceChanged()
        {
            Bind();
        }

        /// <summary>Binds BoundValue to DataField of the component's (else the panel's) source.</summary>
        void Bind()
        {
            object source = _dataSource ?? InputPanel?.DataSource;
            if (_dataField.Length == 0 || source == null) return;
            string member = _dataSource == null ? InputPanel.DataMember : string.Empty;
            string field = member.Length > 0 ? member + "." + _dataField : _dataField;
            foreach (Binding b in DataBindings)
                if (b.PropertyName == "BoundValue" && b.DataSource == source && b.BindingMemberInfo.BindingMember == field && b.IsBinding) return;
            if (BindingContext == null) return;
            for (int i = DataBindings.Count - 1; i >= 0; i--)
                if (DataBindings[i].PropertyName == "BoundValue") DataBindings.RemoveAt(i);
            DataBindings.Add(new Binding("BoundValue", source, field, true, DataSourceUpdateMode.OnPropertyChanged));
        }

        /// <summary>Reads the bound value again after the format changed.</summary>
        internal void FinishDataBinding()
        {
            foreach (Binding b in DataBindings)
                if (b.IsBinding) b.ReadValue();
        }

        #endregion

        #region events

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler TextChanged;
        public event EventHandler ValueChanged;
        /// <summary>Raised when the user committed a change (Enter, leaving the editor, a click ...).</summary>
        public event EventHandler ChangeCommitted;
        /// <summary>Raised when the user cancelled an edit (Escape).</summary>
        public event EventHandler ChangeCanceled;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;
        public event KeyEventHandler KeyDown;
        public event KeyPressEventHandler KeyPress;
        public event KeyEventHandler KeyUp;
        public event CancelEventHandler Validating;
        public event EventHandler Validated;

        internal void RaiseClick(bool user)
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseDoubleClick(bool user)
        {
            DoubleClick?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseTextChanged()
        {
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseGotFocus()
        {
            GotFocus?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseLostFocus()
        {
            LostFocus?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
        }

        internal void RaiseKeyPress(KeyPressEventArgs e)
        {
            KeyPress?.Invoke(this, e);
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            KeyUp?.Invoke(this, e);
        }

        internal void RaiseValidating(CancelEventArgs e)
        {
            Validating?.Invoke(this, e);
        }

        internal void RaiseValidated(EventArgs e)
        {
            Validated?.Invoke(this, e);
        }

        /// <summary>The user committed a change: the bound field is written and ChangeCommitted raised.</summary>
        internal void RaiseEditCommitted()
        {
            // the bound record goes into edit before the value is written, as .NET's binding does (Mono's
            // writes straight into it), so a value the record refuses comes at its EndEdit
            foreach (Binding b in DataBindings)
                if (b.IsBinding && b.BindingManagerBase.Current is IEditableObject o) o.BeginEdit();
            BoundValueChanged?.Invoke(this, EventArgs.Empty);
            ChangeCommitted?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEditCanceled()
        {
            ChangeCanceled?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }

    /// <summary>The components of a panel, or the items of a menu or combo box.</summary>
    public class InputComponentCollection : Collection<InputComponent>
    {
        readonly C1InputPanel _panel;
        readonly InputComponent _owner;

        internal InputComponentCollection(C1InputPanel panel, InputComponent owner)
        {
            _panel = panel;
            _owner = owner;
        }

        /// <summary>Removes all components; with dispose they are disposed too.</summary>
        public void Clear(bool dispose)
        {
            var old = new InputComponent[Count];
            CopyTo(old, 0);
            Clear();
            if (dispose) foreach (InputComponent c in old) c.Dispose();
        }

        protected override void InsertItem(int index, InputComponent item)
        {
            base.InsertItem(index, item);
            Attach(item);
            Changed();
        }

        protected override void SetItem(int index, InputComponent item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            Attach(item);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (InputComponent c in this) Detach(c);
            base.ClearItems();
            Changed();
        }

        void Attach(InputComponent c)
        {
            c._panel = _panel;
            c.Owner = _owner;
            if (c.XInputElement.Parent != null) c.XInputElement.Parent.Children.Remove(c.XInputElement);
            c.OnPanelDataSourceChanged();
        }

        void Detach(InputComponent c)
        {
            c._panel = null;
            c.Owner = null;
        }

        void Changed()
        {
            if (_panel != null) _panel.OnItemsChanged();
        }
    }
}
