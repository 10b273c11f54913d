using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;

using C1.Framework;
using C1.Util.Win;
using C1.Util.Licensing;
using C1.Win.Themes;
using C1.Win.Input.Base;
using C1.Win.Input.Base.Views;
using C1.Win.Input.MultiColumnCombo.Localization;
using C1.Win.FlexGrid;

namespace C1.Win.Input.MultiColumnCombo
{
    /// <summary>
    /// Represents a multicolumn drop-down list box, supports seaching, filtering, sorting, data binding and themes.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(C1MultiColumnCombo), "C1MultiColumnCombo.png")]
    [C1Description("C1MultiColumnCombo", "Represents a multicolumn drop-down list box, supports seaching, filtering, sorting, data binding and themes.")]
    [Designer("C1.Win.Input.MultiColumnCombo.Design.C1MultiColumnComboDesigner")]
    public class C1MultiColumnCombo : C1DropDownControlBase, IMultiColumnComboControl, ITextEditorBase, IDropDownMessageHandler, IDropDownFormHost, ISupportSorting, IDropDownTextSync, ISupportUnboundMode, IDropDownControlBase, IInputEditor, IEmbeddedEditor
    {
        /* Private/Internal fields */
        private bool _syncTextWithSelectedItemLock = false; // Syncronization lock between C1MultiColumnCombo.Text and C1MultiColumnCombo.SelectedItem

        private const int EM_LINEFROMCHAR = 0xC9;
        private const int EM_GETLINECOUNT = 0xBA;

        private DropDownView _dropdownViewType;
        private IDropDownView _dropdownView;
        private IDropDownView _customView;
        private readonly ComboDropDownForm _dropdownForm;
        private IComboViewHost _textBox;
        private EditorTextBox _editor;
        private object _dataSource;
        private string _dataMember = "";
        private string _displayMember = "";
        private string _valueMember = "";
        private int _selectedIndex = -1;
        private object _selectedValue;
        private bool _settingNewText = false;
        private bool _autoGenerateColumns = true;
        private bool _allowSorting = true;
        private bool _autoFiltering = false;
        private bool _allowSearching = false;
        private string _addItemSeprator = ",";
        private bool _rowTracking = true;
        private bool _showColumnHeaders = true;
        private int _headerHeight = -1;
        private int _defaultColumnWidth = -1;
        private bool _extendLastColumn = false;
        private int _itemHeight = -1;

        /// <summary>
        /// Initalizes new instance of the C1MultiColumnCombo.
        /// </summary>
        public C1MultiColumnCombo()
            : base(new MultiColumnComboThemeProvider())
        {
            // The license check runs before any view is built.
            ProviderInfo.RequestLicense(typeof(C1MultiColumnCombo), this);

            // The order matters. The text view must exist before its text box becomes
            // HostedControl and before _editor is taken from it. The drop-down form must be
            // fetched before InitDropdownView assigns the grid into it.
            _textBox = new TextBoxDropDownView();
            this.HostedControl = ((ITextBoxBaseView)_textBox).GetTextBox();
            InitilizeView((IDropDownControlViewBase)_textBox);
            _editor = _textBox.GetViewSurface();
            _dropdownForm = (ComboDropDownForm)this.Form;
            this.InitDropdownView();
            this.ApplyStyle();
            // -1 is the default width and is not serialized; see ShouldSerializeDropDownWidth.
            this.DropDownWidth = -1;
        }

        /* Overrides */

        /// <summary>
        /// The C1MultiColumnCombo styles.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.Styles", "The C1MultiColumnCombo styles.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MultiColumnComboStyles Styles
        {
            get
            {
                return ThemeProvider.CurrentTheme as MultiColumnComboStyles;
            }
            set
            {
                // Copies the values into the current theme object rather than replacing it, so the
                // provider keeps its own instance.
                if (ThemeProvider.CurrentTheme != value)
                {
                    ThemeProvider.CurrentTheme.Copy(value);
                }
            }
        }

        /// <summary>
        /// The collection of DisplayColumn to display in the dropdown view.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.Columns", "The collection of DisplayColumn to display in the dropdown view.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("C1.Win.Input.MultiColumnCombo.Design.DisplayColumnCollectionEdtor", typeof(UITypeEditor))]
        public DisplayColumnCollection Columns { get; } = new DisplayColumnCollection();

        /// <summary>
        /// The value that indicates whether track rows or not.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.RowTracking", "The value that indicates whether track rows or not.")]
        [DefaultValue(true)]
        public bool RowTracking
        {
            get { return _rowTracking; }
            set
            {
                if (_rowTracking != value)
                {
                    _rowTracking = value;
                    _dropdownView.RowTracking = value;
                }
            }
        }

        /// <summary>
        /// The value that indicates whether show column headers in the dropdown view or not.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.ShowColumnHeaders", "The value that indicates whether show column headers in the dropdown view or not.")]
        [DefaultValue(true)]
        public bool ShowColumnHeaders
        {
            get { return _showColumnHeaders; }
            set
            {
                if (_showColumnHeaders != value)
                {
                    _showColumnHeaders = value;
                    _dropdownView.ShowColumnHeaders = value;
                }
            }
        }

        /// <summary>
        /// The height of column headers in the dropdown view.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.HeaderHeight", "The height of column headers in the dropdown view.")]
        [DefaultValue(-1)]
        public int HeaderHeight
        {
            get { return _headerHeight; }
            set
            {
                if (_headerHeight != value)
                {
                    _headerHeight = value;
                    _dropdownView.HeaderHeight = value;
                }
            }
        }

        /// <summary>
        /// The default column width for each column in the dropdown view.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.DefaultColumnWidth", "The default column width for each column in the dropdown view.")]
        [DefaultValue(-1)]
        public int DefaultColumnWidth
        {
            get { return _defaultColumnWidth; }
            set
            {
                if (_defaultColumnWidth != value)
                {
                    _defaultColumnWidth = value;
                    _dropdownView.DefaultColumnWidth = value;
                }
            }
        }

        /// <summary>
        /// The value that indicates whether the last column should be extended to fill the dropdown view.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.ExtendLastColumn", "The value that indicates whether the last column should be extended to fill the dropdown view.")]
        [DefaultValue(false)]
        public bool ExtendLastColumn
        {
            get { return _extendLastColumn; }
            set
            {
                if (_extendLastColumn != value)
                {
                    _extendLastColumn = value;
                    _dropdownView.ExtendLastColumn = value;
                }
            }
        }

        /// <summary>
        /// The height of all items in the dropdown view.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.ItemHeight", "The height of all items in the dropdown view.")]
        [DefaultValue(-1)]
        public int ItemHeight
        {
            get { return _itemHeight; }
            set
            {
                if (_itemHeight != value)
                {
                    _itemHeight = value;
                    _dropdownView.ItemHeight = value;
                }
            }
        }

        /// <summary>
        /// Gets the count of items in the dropdown view.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ItemsCount
        {
            get { return _dropdownView.ItemsCount; }
        }

        /// <summary>
        /// The collection of GroupDescription to group the items of the dropdown view.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<GroupDescription> GroupDescriptions { get; set; } = new List<GroupDescription>();

        /// <summary>
        /// Scrolls the cell in the dropdown view to bring into view.
        /// </summary>
        /// <param name="columnIndex">The column index.</param>
        /// <param name="rowIndex">The row index.</param>
        public void ScrollToCell(int columnIndex, int rowIndex)
        {
            _dropdownView.ScrollToCell(columnIndex, rowIndex);
        }

        #region ** Text Editor

        /// <summary>
        /// The text associated with this control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.Text", "The text associated with this control.")]
        [DefaultValue("")]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design.Core", typeof(UITypeEditor))]
        public override string Text
        {
            get { return _editor.Text; }
            set { _editor.Text = value; }
        }

        #region ** Delegate Properties to _editor

        /// <summary>
        /// It indicates a selected substring of the text in the C1MultiColumnCombo.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedText
        {
            get { return _editor.SelectedText; }
            set { _editor.SelectedText = value; }
        }

        /// <summary>
        /// Gets or sets a value specifying the number of characters selected in the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectionLength
        {
            get { return _editor.SelectionLength; }
            set { _editor.SelectionLength = value; }
        }

        /// <summary>
        /// Gets or sets a value specifying the starting index of selected text in the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectionStart
        {
            get { return _editor.SelectionStart; }
            set { _editor.SelectionStart = value; }
        }

        #endregion

        /// <summary>
        /// The maximum number of characters the user can type or paste into the text box control.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.MaxLength", "The maximum number of characters the user can type or paste into the text box control.")]
        [DefaultValue(32767)]
        public int MaxLength
        {
            get { return _editor.MaxLength; }
            set { _editor.MaxLength = value; }
        }

        /// <summary>
        /// The value indicating whether text editor in the C1MultiColumnCombo is read-only.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.ReadOnly", "The value indicating whether text editor in the C1MultiColumnCombo is read-only.")]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return ((ITextBoxBaseView)_textBox).ReadOnly; }
            set { if (ReadOnly == value) return; ((ITextBoxBaseView)_textBox).ReadOnly = value; OnReadOnlyChanged(EventArgs.Empty); }
        }

        /// <summary>
        /// The textual place holder, that is displayed by C1MultiColumnCombo to prompt the user for information.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.Placeholder", "The textual place holder, that is displayed by C1MultiColumnCombo to prompt the user for information.")]
        [DefaultValue("")]
        public string Placeholder
        {
            get { return _editor.PlaceHolder; }
            set { _editor.PlaceHolder = value; }
        }

        /// <summary>
        /// Indicates how text is aligned in a text editor in the C1MultiColumnCombo control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.TextAlign", "Indicates how text is aligned in a text editor in the C1MultiColumnCombo control.")]
        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlign
        {
            get { return ((ITextBoxBaseView)_textBox).HorizontalAlignment; }
            set
            {
                if (TextAlign == value) return;
                ((ITextBoxBaseView)_textBox).HorizontalAlignment = value;
                OnTextAlignChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Indicates how text is vertical aligned in a text editor in the C1MultiColumnCombo control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.VerticalAlign", "Indicates how text is vertical aligned in a text editor in the C1MultiColumnCombo control.")]
        [DefaultValue(VerticalAlignment.Top)]
        public VerticalAlignment VerticalAlign
        {
            get { return ((ITextBoxBaseView)_textBox).VerticalAlignment; }
            set
            {
                if (((ITextBoxBaseView)_textBox).VerticalAlignment != value)
                {
                    ((ITextBoxBaseView)_textBox).VerticalAlignment = value;
                    this.OnVerticalAlignChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the value of the TextAlign has changed.
        /// </summary>
        [C1Category("Property Changed")]
        [C1Description("C1MultiColumnCombo.TextAlignChanged", "Occurs when the value of the TextAlign has changed.")]
        public event EventHandler TextAlignChanged;

        /// <summary>
        /// Raise the TextAlignChanged event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnTextAlignChanged(EventArgs e)
        {
            if (TextAlignChanged != null)
                TextAlignChanged(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="VerticalAlign"/> property has changed.
        /// </summary>
        [C1Category("Property Changed")]
        [C1Description("C1MultiColumnCombo.VerticalAlignChanged", "Occurs when the value of the VerticalAlign property has changed.")]
        public event EventHandler VerticalAlignChanged;

        /// <summary>
        /// Raise the <see cref="VerticalAlignChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnVerticalAlignChanged(EventArgs e)
        {
            if (VerticalAlignChanged != null)
            {
                VerticalAlignChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="ReadOnly"/> property has changed.
        /// </summary>
        [C1Category("Property Changed")]
        [C1Description("C1MultiColumnCombo.ReadOnlyChanged", "Occurs when the value of the ReadOnly property has changed.")]
        public event EventHandler ReadOnlyChanged;

        /// <summary>
        /// Raise the <see cref="ReadOnlyChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnReadOnlyChanged(EventArgs e)
        {
            if (ReadOnlyChanged != null)
            {
                ReadOnlyChanged(this, e);
            }
        }

        /// <summary>
        /// Selects all text in the C1MultiColumnCombo.
        /// </summary>
        public void SelectAll()
        {
            _editor.SelectAll();
        }

        /// <summary>
        /// Selects a range of text in the text box.
        /// </summary>
        /// <param name="start">Specifying the position of the first character in the current text selection within the text box.</param>
        /// <param name="length">Specifying the number of characters to select.</param>
        public void Select(int start, int length)
        {
            _editor.Select(start, length);
        }

        #endregion



        # region ** options

        /// <summary>
        /// The number of visible items in the drop-down form.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.MaxDropDownItems", "The number of visible items in the drop-down form.")]
        [DefaultValue(5)]
        public int MaxDropDownItems { get; set; } = 5;

        /// <summary>
        /// The height of the drop-down form.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.DropDownHeight", "The height of the drop-down form.")]
        [DefaultValue(-1)]
        public int DropDownHeight { get; set; } = -1;

        /// <summary>
        /// The width of the drop down form.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1MultiColumnCombo.DropDownWidth", "The width of the drop down form.")]
        public override int DropDownWidth
        {
            get { return base.DropDownWidth; }
            set { base.DropDownWidth = value; }
        }

        /// <include file='..\..\..\Shared\Doc\Common.xml' path=' Members[@name="ShouldSerializeDropDownWidth"]/*' />
        protected override bool ShouldSerializeDropDownWidth()
        {
            return (DropDownWidth != -1);
        }

        /// <include file='..\..\..\Shared\Doc\Common.xml' path=' Members[@name="ResetDropDownWidth"]/*' />
        protected override void ResetDropDownWidth()
        {
            DropDownWidth = -1;
        }

        #endregion

        #region ** IDropDownMessageHandler

        /// <summary>
        /// The three handlers forward messages received by the drop-down straight to the hosted
        /// text box, so typing and mouse input while the list is open still edit the text. The text
        /// box's reply is returned as the message result.
        /// </summary>
        void IDropDownMessageHandler.PreProcessMessage(ref Message m)
        {
            m.Result = (IntPtr)C1.Util.Win.Win32.SendMessage(this.HostedControl.Handle, m.Msg, m.WParam, m.LParam);
        }

        void IDropDownMessageHandler.ProcessMouseMessage(ref Message m)
        {
            m.Result = (IntPtr)C1.Util.Win.Win32.SendMessage(this.HostedControl.Handle, m.Msg, m.WParam, m.LParam);
        }

        void IDropDownMessageHandler.ProcessKeyMessage(ref Message m)
        {
            m.Result = (IntPtr)C1.Util.Win.Win32.SendMessage(this.HostedControl.Handle, m.Msg, m.WParam, m.LParam);
        }

        #endregion

        #region ** Provide Interfaces

        #region ** Data

        /// <summary>
        /// The value that indicating whether columns are automatically created when the view is bound to a data source.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.AutoGenerateColumns", "The value that indicating whether columns are automatically created when the view is bound to a data source.")]
        [DefaultValue(true)]
        public bool AutoGenerateColumns
        {
            get { return _autoGenerateColumns; }
            set
            {
                if (_autoGenerateColumns != value)
                {
                    _autoGenerateColumns = value;
                    _dropdownView.AutoGenerateColumns = value;
                }
            }
        }

        /// <summary>
        /// The data source object to which the control is bound.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.DataSource", "The data source object to which the control is bound.")]
        [DefaultValue(null)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [MergableProperty(false)]
        public override object DataSource
        {
            get { return this._dataSource; }
            set
            {
                if (this._dataSource != value)
                {
                    this._dataSource = value;
                    _dropdownView.DataSource = value;
                }
            }
        }

        /// <summary>
        /// The member of the data source object to which the control is bound.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.DataMember", "The member of the data source object to which the control is bound.")]
        [DefaultValue("")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design.Core", typeof(UITypeEditor))]
        [MergableProperty(false)]
        public override string DataMember
        {
            get { return this._dataMember; }
            set
            {
                if (this._dataMember != value)
                {
                    this._dataMember = value;
                    _dropdownView.DataMember = value;
                }
            }
        }

        /// <summary>
        /// The DataSource member name to display as Text of this control.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.DisplayMember", "The DataSource member name to display as Text of this control.")]
        [DefaultValue("")]
        public string DisplayMember
        {
            get { return this._displayMember; }
            set
            {
                if (this._displayMember != value)
                {
                    this._displayMember = value;
                    UpdateEditText();
                }
            }
        }

        /// <summary>
        /// The DataSource member name as value of this control.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.ValueMember", "The DataSource member name as value of this control.")]
        [DefaultValue("")]
        public string ValueMember
        {
            get { return this._valueMember; }
            set
            {
                if (this._valueMember != value)
                {
                    this._valueMember = value;
                    UpdateEditText();
                }
            }
        }

        /// <summary>
        /// Gets or sets the index specifying the currently selected item.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get { return this._selectedIndex; }
            // Anything below -1 is clamped to -1, so SelectedIndex-- on row 0 lands on -1, which
            // means no selection. Example: setting -5 stores -1.
            set
            {
                // Use -1 if value < -1
                value = value < -1 ? -1 : value;
                if (this._selectedIndex != value)
                {
                    // The view may refuse or adjust the index, for example when it is past the
                    // last row. The stored index is read back from the view so the two never
                    // disagree, and the event fires only on a real change.
                    _dropdownView.SelectedIndex = value;
                    int oldValue = this._selectedIndex;
                    // Get the value from View, since the value is -1 if no selection is made.
                    this._selectedIndex = _dropdownView.SelectedIndex;
                    if (oldValue != this._selectedIndex)
                    {
                        OnSelectedIndexChanged(EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The selected DataSource value of the C1MultiColumnCombo.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedValue
        {
            get { return this._selectedValue; }
            set
            {
                // Fires only on a real change. null to null is a no-op, and a non-null old value
                // uses Equals. The view is then asked to select the row whose ValueMember column
                // equals the new value.
                if ((this._selectedValue == null && value != null)
                    || (this._selectedValue != null && !this._selectedValue.Equals(value)))
                {
                    this._selectedValue = value;
                    _dropdownView.Select(value, this.ValueMember);
                    OnSelectedValueChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the SelectedValue property changed.
        /// </summary>
        [C1Category("Property Changed")]
        [C1Description("C1MultiColumnCombo.SelectedValueChanged", "Occurs when the SelectedValue property changed.")]
        public event EventHandler SelectedValueChanged;

        /// <summary>
        /// Raise the SelectedValueChanged event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnSelectedValueChanged(EventArgs e)
        {
            if (SelectedValueChanged != null)
            {
                SelectedValueChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the SelectedIndex property changed.
        /// </summary>
        [C1Category("Property Changed")]
        [C1Description("C1MultiColumnCombo.SelectedIndexChanged", "Occurs when the SelectedIndex property changed.")]
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Raise the SelectedIndexChanged event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when a data-binding operation has finished.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.DataBindingComplete", "Occurs when a data-binding operation has finished.")]
        public event EventHandler DataBindingComplete;

        /// <summary>
        /// Raises the DataBindingComplete event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnDataBindingComplete(EventArgs e)
        {
            if (DataBindingComplete != null)
            {
                DataBindingComplete(this, e);
            }
        }

        /// <summary>
        /// Gets the text value the specified cell.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="columnIndex">The column index.</param>
        /// <returns></returns>
        public string GetItemText(int rowIndex, int columnIndex)
        {
            object value = _dropdownView.GetValue(rowIndex, columnIndex);
            // A null cell yields null, not an empty string.
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Gets the text value the specified cell.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="columnName">The column name.</param>
        /// <returns></returns>
        public string GetItemText(int rowIndex, string columnName)
        {
            // The column name is resolved by the view; an unknown name goes through with whatever
            // index the view returns.
            int columnIndex = this._dropdownView.GetColumnIndex(columnName);
            return GetItemText(rowIndex, columnIndex);
        }
        #endregion

       #region ** Behavior

        /// <summary>
        /// The value that indicates whether the user is allowed to sort columns using the mouse.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.AllowSorting", "The value that indicates whether the user is allowed to sort columns using the mouse.")]
        [DefaultValue(true)]
        public bool AllowSorting
        {
            get { return _allowSorting; }
            set
            {
                if (_allowSorting != value)
                {
                    _allowSorting = value;
                    _dropdownView.AllowSorting = value;
                }
            }
        }

        /// <summary>
        /// Occurs when the view was sorted.
        /// </summary>
        [C1Description("C1MultiColumnCombo.Sorted", "Occurs when the view was sorted.")]
        public event EventHandler Sorted;

        /// <summary>
        /// Raises the Sorted event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnSorted(EventArgs e)
        {
            if (Sorted != null)
            {
                Sorted(this, e);
            }
        }

        /// <summary>
        /// Sort the view by the specified column and direction.
        /// </summary>
        /// <param name="columnIndex">The sorted column's index.</param>
        /// <param name="direction">The direction.</param>
        public void Sort(int columnIndex, SortDirection direction)
        {
            ((ISupportSorting)_dropdownView).Sort(columnIndex, direction);
        }

        /// <summary>
        /// Sort the view by the specified column and direction.
        /// </summary>
        /// <param name="columnName">The sorted column name.</param>
        /// <param name="direction">The direction.</param>
        public void Sort(string columnName, SortDirection direction)
        {
            ((ISupportSorting)_dropdownView).Sort(columnName, direction);
        }

        /// <summary>
        /// The value indicating whether automatic filtering is applied on matching values.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.AutoFiltering", "The value indicating whether automatic filtering is applied on matching values.")]
        [DefaultValue(false)]
        public bool AutoFiltering
        {
            get { return _autoFiltering; }
            set
            {
                if (_autoFiltering != value)
                {
                    _autoFiltering = value;
                    // Re-runs the search with the current text so the list reflects the new
                    // setting. The null check covers calls made before any view exists.
                    _dropdownView?.ApplySearch(Text, this.AllowSearching, this.AutoFiltering);
                }
            }
        }

        /// <summary>
        /// The value indicating whether the view uses view content search.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.AllowSearching", "The value indicating whether the view uses view content search.")]
        [DefaultValue(false)]
        public bool AllowSearching
        {
            get { return _allowSearching; }
            set
            {
                if (_allowSearching != value)
                {
                    _allowSearching = value;
                    _dropdownView?.ApplySearch(Text, this.AllowSearching, this.AutoFiltering);
                }
            }
        }

        /// <summary>
        /// Searches for an item in the dropdown view.
        /// </summary>
        /// <param name="value">The search string.</param>
        /// <param name="startIndex">The row index to start searching from.</param>
        /// <param name="columnIndex">The column index.</param>
        /// <param name="caseSensitive">Indicates whether the search is case-sensitive or not.</param>
        /// <param name="fullMatch">Indicates whether the search should match the full cell text or not.</param>
        /// <returns>A int value containing the row index. -1 if the value could not be found.</returns>
        public int FindString(string value, int startIndex = 0, int columnIndex = -1, bool caseSensitive = false, bool fullMatch = false)
        {
            return _dropdownView.FindString(value, startIndex, columnIndex, caseSensitive, fullMatch, false);
        }

        /// <summary>
        /// Searches for an item in the dropdown view.
        /// </summary>
        /// <param name="value">The search string.</param>
        /// <param name="startIndex">The row index to start searching from.</param>
        /// <param name="columnName">The column name.</param>
        /// <param name="caseSensitive">Indicates whether the search is case-sensitive or not.</param>
        /// <param name="fullMatch">Indicates whether the search should match the full cell text or not.</param>
        /// <returns>A int value containing the row index. -1 if the value could not be found.</returns>
        public int FindString(string value, int startIndex = 0, string columnName = "", bool caseSensitive = false, bool fullMatch = false)
        {
            return FindString(value, startIndex, _dropdownView.GetColumnIndex(columnName), caseSensitive, fullMatch);
        }

        #endregion

        #region ** Unbound Mode support

        /// <summary>
        /// The value that determines the separation string for columns for unbound mode.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1MultiColumnCombo.AddItemSeparator", "The value that determines the separation string for columns for unbound mode.")]
        [DefaultValue(",")]
        public string AddItemSeparator
        {
            get { return _addItemSeprator; }
            set
            {
                if (_addItemSeprator != value)
                {
                    _addItemSeprator = value;
                    _dropdownView.AddItemSeparator = value;
                }
            }
        }

        /// <summary>
        /// Add item to the dropdown view when in unbound mode.
        /// </summary>
        /// <param name="newItem">The item to be added.</param>
        public void AddItem(string newItem)
        {
            _dropdownView.AddItem(newItem);
        }

        /// <summary>
        /// Inserts an item into the dropdown view at the specified index.
        /// </summary>
        /// <param name="newItem">The item to be inserted.</param>
        /// <param name="rowIndex">The row index where the item should be inserted in.</param>
        public void InsertItem(string newItem, int rowIndex)
        {
            _dropdownView.InsertItem(newItem, rowIndex);
        }

        /// <summary>
        /// Sets the item data for the specified cell in the dropdown view.
        /// </summary>
        /// <param name="rowIndex">The row index of the item.</param>
        /// <param name="columnIndex">The column index of the item.</param>
        /// <param name="data">The data to set.</param>
        public void SetItemData(int rowIndex, int columnIndex, string data)
        {
            _dropdownView.SetItemData(rowIndex, columnIndex, data);
        }

        /// <summary>
        /// Removes the item from the dropdown view at the specified index.
        /// </summary>
        /// <param name="rowIndex">The row index of the item to be removed.</param>
        public void RemoveItem(int rowIndex)
        {
            // Negative row indexes are rejected here; the upper bound is left to the view.
            if (rowIndex < 0)
            {
                throw new ArgumentOutOfRangeException("rowIndex", Strings.ExceptionMessages.RowIndexCantBeLess0);
            }

            _dropdownView.RemoveItem(rowIndex);
        }

        /// <summary>
        /// Clears all the items in the dropdown view.
        /// </summary>
        public void ClearItems()
        {
            _dropdownView.ClearItems();
        }

        /// <summary>
        /// Add column headers separated by AddItemSeparator when the dropdown view is in unbound mode.
        /// </summary>
        /// <param name="headers">The header row strings comma separated.</param>
        public void AddColumnHeaders(string headers)
        {
            _dropdownView.AddColumnHeaders(headers);
        }
        #endregion

        /// <summary>
        /// The custom dropdown view.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.CustomView", "The custom dropdown view.")]
        [DefaultValue(null)]
        public IDropDownView CustomView
        {
            get { return _customView; }
            set
            {
                // Order matters. If Custom is already active, the view is rebuilt straight away to
                // use the new object. If not, switching DropDownView to Custom rebuilds through
                // its own setter. Setting null keeps the current mode; in Custom mode that falls
                // back to a grid view.
                if (_customView != value)
                {
                    IDropDownView previousView = _customView;
                    _customView = value;
                    if (DropDownView == DropDownView.Custom)
                    {
                        InitDropdownView(previousView);
                    }

                    if (value != null)
                    {
                        DropDownView = DropDownView.Custom;
                    }
                }
            }
        }

        /// <summary>
        /// The view of the dropdown view.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.DropDownView", "The view of the dropdown view.")]
        [DefaultValue(DropDownView.Grid)]
        public DropDownView DropDownView
        {
            get { return this._dropdownViewType; }
            set
            {
                // Every real change rebuilds the view, so selection state held in the view is
                // replaced.
                if (this._dropdownViewType != value)
                {
                    this._dropdownViewType = value;
                    InitDropdownView();
                    OnDropDownViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the DropDownView property was changed.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1MultiColumnCombo.DropDownViewChanged", "Occurs when the DropDownView property was changed.")]
        public event EventHandler DropDownViewChanged;

        /// <summary>
        /// Raises the <see cref="DropDownViewChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnDropDownViewChanged(EventArgs e)
        {
            if (this.DropDownViewChanged != null)
            {
                this.DropDownViewChanged(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Replaces the dropdown view. It closes the drop-down first, so the form is never showing
        /// a view that is about to be disposed.
        /// </summary>
        private void InitDropdownView(IDropDownView previousCustomView = null)
        {
            this.DroppedDown = false;
            if (_dropdownView != null)
            {
                // Handlers come off the old view before it goes away, so it cannot raise selection
                // or sort events into this control afterwards.
                _dropdownView.SelectionChanged -= OnViewSelectionChanged;
                _dropdownView.DataBindingComplete -= OnViewDataBindingComplete;
                _dropdownView.Sorted -= OnViewSorted;

                IDisposable disposable = _dropdownView as IDisposable;
                // A user-supplied CustomView is owned by the caller and is never disposed here, nor
                // is the one it replaces; only views this control created are disposed.
                if (disposable != null && _dropdownView != _customView && _dropdownView != previousCustomView)
                {
                    disposable.Dispose();
                }
            }

            // The new view is built from the current DropDownView setting and gets its theme at
            // once, so switching views keeps the styling.
            _dropdownView = CreateDropDownView(this.DropDownView);
            _dropdownForm.Control = _dropdownView.GetControl();
            _dropdownView.ApplyStyle(this.ThemeProvider.CurrentTheme);
        }

        /// <summary>
        /// Creates the dropdown view for the specified view type.
        /// </summary>
        /// <param name="dropDownView">The type of the dropdown view.</param>
        /// <returns>The created dropdown view.</returns>
        protected virtual IDropDownView CreateDropDownView(DropDownView dropDownView)
        {
            // Custom mode without a CustomView falls back to the grid view, so there is always a
            // view.
            IDropDownView view = null;
            if (dropDownView == DropDownView.Custom)
            {
                view = CustomView ?? new GridDropDownView(this);
            }
            else
            {
                view = new GridDropDownView(this);
            }

            // Copies every stored setting onto the new view; the properties only forward changes
            // to the current view. A new setting kept in a field needs a line here as well, or it
            // is lost when the view is replaced.
            view.AddItemSeparator = this.AddItemSeparator;
            view.HeaderHeight = this.HeaderHeight;
            view.DefaultColumnWidth = this.DefaultColumnWidth;
            view.ExtendLastColumn = this.ExtendLastColumn;
            view.ItemHeight = this.ItemHeight;
            view.AllowSorting = this.AllowSorting;
            view.RowTracking = this.RowTracking;
            view.ShowColumnHeaders = this.ShowColumnHeaders;
            // Columns and GroupDescriptions are handed over as the same collection objects, not
            // copies.
            view.Columns = this.Columns;
            view.AutoGenerateColumns = this.AutoGenerateColumns;
            view.DataMember = this.DataMember;
            // DataMember is assigned before DataSource, so the view binds once with the member
            // already known.
            view.DataSource = this.DataSource;
            view.GroupDescriptions = this.GroupDescriptions;
            view.SelectionChanged += OnViewSelectionChanged;
            view.DataBindingComplete += OnViewDataBindingComplete;
            view.Sorted += OnViewSorted;
            return view;
        }

        private void OnViewSorted(object sender, EventArgs e)
        {
            OnSorted(EventArgs.Empty);
        }

        private void OnViewDataBindingComplete(object sender, EventArgs e)
        {
            OnDataBindingComplete(EventArgs.Empty);
        }

        private void OnViewSelectionChanged(object sender, EventArgs e)
        {
            UpdateEditText();
        }

        object IInputEditor.SetValue(object value)
        {
            // Returns the assigned value, not the value read back from SelectedValue.
            return SelectedValue = value;
        }

        BaseStyle IInputEditor.GetStyles()
        {
            return this.Styles;
        }

        /// <summary>
        /// Applies the grid cell's settings, then the value. SelectedValue is set last so that the
        /// row lookup happens after the alignment and length settings are in place. Every key is
        /// optional; a key that is present must hold the expected type, or the cast throws.
        /// </summary>
        void IEmbeddedEditor.Initialize(object value, IDictionary parameters)
        {
            // The text surface is reattached to this control if a grid has detached it.
            if (_editor.Parent == null)
            {
                _editor.Parent = this;
            }

            this.AutoSize = false;
            this.TabStop = false;

            if (parameters.Contains("HorizontalAlignment"))
            {
                TextAlign = (HorizontalAlignment)parameters["HorizontalAlignment"];
            }

            if (parameters.Contains("VerticalAlignment"))
            {
                VerticalAlign = (VerticalAlignment)parameters["VerticalAlignment"];
            }

            if (parameters.Contains("AcceptReturn"))
            {
                _editor.AcceptsReturn = (bool)parameters["AcceptReturn"];
            }

            if (parameters.Contains("AcceptTab"))
            {
                _editor.AcceptsTab = (bool)parameters["AcceptTab"];
            }

            if (parameters.Contains("MaxLength"))
            {
                this.MaxLength = (int)parameters["MaxLength"];
            }

            if (parameters.Contains("ReadOnly"))
            {
                this.ReadOnly = (bool)parameters["ReadOnly"];
            }

            if (parameters.Contains("WordWrap"))
            {
                _editor.WordWrap = (bool)parameters["WordWrap"];
            }

            // SelectedValue is a no-op when the value equals the current one, so no
            // SelectedValueChanged fires in that case.
            SelectedValue = value;
        }

        object IEmbeddedEditor.GetValue()
        {
            return this.SelectedValue;
        }

        bool IEmbeddedEditor.IsValueValid()
        {
            // Every value is accepted; no validation takes place here.
            return true;
        }

        void IEmbeddedEditor.UpdateBounds(Rectangle bounds)
        {
            this.Bounds = bounds;
        }

        /// <summary>
        /// Tells the hosting grid whether a key should end editing. true means the grid takes the
        /// key; false means the editor keeps it.
        /// </summary>
        bool IEmbeddedEditor.HandleFinishEdit(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                case Keys.Enter:
                    // In a single-line editor, Enter always finishes editing. In a multiline
                    // editor, Ctrl+Enter or Shift+Enter stays in the editor, and plain Enter still
                    // finishes.
                    return !_editor.Multiline || (e.Modifiers != Keys.Control && e.Modifiers != Keys.Shift);
                case Keys.Escape:
                    return true;
                // Left and Right never end editing; they always move the caret inside the text.
                case Keys.Left:
                    return false;
                case Keys.Right:
                    return false;
                case Keys.Up:
                    if (_editor.Multiline)
                    {
                        // In a multiline editor, Up leaves the cell only when the caret is on the
                        // first line (line 0). In a single-line editor, Up leaves the cell unless
                        // an up-down button is shown.
                        return C1.Util.Win.Win32.SendMessage(_editor.Handle, EM_LINEFROMCHAR, new IntPtr(SelectionStart), IntPtr.Zero) == 0;
                    }
                    else
                    {
                        if (ButtonsSettings.UpDownButton.Visible)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case Keys.Down:
                    if (_editor.Multiline)
                    {
                        int countLines = C1.Util.Win.Win32.SendMessage(_editor.Handle, EM_GETLINECOUNT, IntPtr.Zero, IntPtr.Zero);
                        // Down leaves only from the last line. Example: 3 lines and the caret on
                        // line 2 gives 2 >= 2, so editing finishes.
                        return (C1.Util.Win.Win32.SendMessage(_editor.Handle, EM_LINEFROMCHAR, new IntPtr(SelectionStart), IntPtr.Zero) >= countLines - 1);
                    }
                    else
                    {
                        if (ButtonsSettings.UpDownButton.Visible)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
            }
            return false;
        }

        void IEmbeddedEditor.SetFormat(string format)
        {
        }


        UITypeEditorEditStyle IEmbeddedEditor.GetEditStyle()
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Create derived dropdown form.
        /// </summary>
        /// <returns>Form instance.</returns>
        protected override IDropDownForm CreateDropDownForm()
        {
            return new ComboDropDownForm(this);
        }

        /// <summary>
        /// Applys the style to the C1MultiColumnCombo.
        /// </summary>
        protected override void ApplyStyle()
        {
            // Restyles the view as well. The null check is needed because the base constructor may
            // apply styles before the view exists.
            base.ApplyStyle();

            _dropdownView?.ApplyStyle(this.ThemeProvider.CurrentTheme);
        }

        /// <summary>
        /// Raises the <see cref="DropDownOpening"/> event.
        /// </summary>
        /// <param name="e">A <see cref="System.ComponentModel.CancelEventArgs"/> containing the data used to cancel.</param>
        protected override void OnDropDownOpening(CancelEventArgs e)
        {
            // Before opening, the view gets the current groups, the row matching Text is
            // reselected, and the current text is applied as a search. The list therefore opens in
            // sync with what was typed.
            base.OnDropDownOpening(e);
            _dropdownView.GroupDescriptions = this.GroupDescriptions;
            // The row is matched by Text against DisplayMember.
            _dropdownView.Select(this.Text, this.DisplayMember);
            _dropdownView.ApplySearch(this.Text, this.AllowSearching, this.AutoFiltering);
            this.SelectValue();
        }

        /// <summary>
        /// Raises the <see cref="DropDownClosed"/> event.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            // Sync back the value of temporary GroupDescriptions
            if (this.GroupDescriptions != _dropdownView.GroupDescriptions)
            {
                this.GroupDescriptions.Clear();

                // A null list on the view leaves this control with no groups.
                if (_dropdownView.GroupDescriptions != null)
                {
                    foreach (var gd in _dropdownView.GroupDescriptions)
                    {
                        this.GroupDescriptions.Add(gd);
                    }                    
                }
            }

            base.OnDropDownClosed(e);
        }

        /// <summary>
        /// Raises the <see cref="KeyDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Up and Down change the selection only while the list is closed. When it is open, the
            // drop-down view handles the keys.
            if (!this.DroppedDown)
            {
                if (e.KeyCode == Keys.Up)
                {
                    // Up from row 0 reaches -1 and clears the selection, because of the clamp in
                    // SelectedIndex.
                    SelectedIndex--;
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Down)
                {
                    SelectedIndex++;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseWheel"/> event.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // A wheel tick up (positive Delta) moves to the previous row and a tick down moves to
            // the next. Only the sign is used, so one event moves by one row regardless of how
            // large Delta is.
            if (!this.DroppedDown)
            {
                if (e.Delta > 0) SelectedIndex--;
                if (e.Delta < 0) SelectedIndex++;
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Raises the <see cref="TextChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // When syncing SelectedItem with Text, don't sync the text back
            if (!_syncTextWithSelectedItemLock)
            {
                int newSelectIndex = -1;
                string text = this.Text;
                // First tries an exact, case-insensitive match on the display column, starting at
                // the current row. If that fails, it tries a partial match. Only when neither
                // matches, or the text is empty, is the selection cleared.
                newSelectIndex = SearchNext(this.SelectedIndex, true);
                if (newSelectIndex != -1)
                {
                    this.SelectedIndex = newSelectIndex;
                }
                else
                {
                    newSelectIndex = SearchNext(this.SelectedIndex, false);
                    // A partial match leaves the current selection as it is, so typing a prefix
                    // does not deselect the row. Empty text always clears the selection, even if
                    // some row would match it.
                    if (newSelectIndex == -1 || string.IsNullOrEmpty(text))
                    {
                        // Set around the SelectedIndex change so that the UpdateEditText it
                        // triggers does not replace the user's text.
                        _settingNewText = true;
                        this.SelectedIndex = -1;
                        _settingNewText = false;
                    }
                }
            }

            // Re-filters only on text typed while the list is open and searching or filtering is
            // on (not on text set from the selection); otherwise the view is left untouched.
            if (DroppedDown && !_syncTextWithSelectedItemLock)
            {
                if (AllowSearching || AutoFiltering)
                {
                    _dropdownView.ApplySearch(this.Text, this.AllowSearching, this.AutoFiltering);
                }
            }
        }

        /// <summary>
        /// Searches the DisplayMember column, or the ValueMember column when DisplayMember is
        /// empty. Example: DisplayMember "" and ValueMember "Id" searches the Id column. Matching
        /// is never case-sensitive. The trailing true flag is passed only by this internal search;
        /// the public FindString passes false.
        /// </summary>
        private int SearchNext(int selectIndex, bool exact = true)
        {
            return _dropdownView.FindString(this.Text, selectIndex, this._dropdownView.GetColumnIndex(string.IsNullOrEmpty(this.DisplayMember) ? this.ValueMember : this.DisplayMember), false, exact, true);
        }

        /// <summary>
        /// Pushes the view's current selection into SelectedIndex, SelectedValue and Text. The lock
        /// is held for the whole body so that setting Text here does not re-enter OnTextChanged's
        /// search and pick a different row. An exception thrown from inside would leave the lock
        /// set, because it is released by a plain assignment and not in a finally block.
        /// </summary>
        private void UpdateEditText()
        {
            this._syncTextWithSelectedItemLock = true;
            if (_dropdownView.HasSelection)
            {
                this.SelectedIndex = _dropdownView.SelectedIndex;
                this.SelectedValue = this._dropdownView.GetValue(this.SelectedIndex, this._dropdownView.GetColumnIndex(this.ValueMember));
                // _settingNewText is true only while OnTextChanged clears the selection because
                // the typed text matched nothing. In that case the user's text is kept as typed
                // and is not overwritten with the row's text.
                if (!_settingNewText)
                {
                    if (!string.IsNullOrEmpty(this.DisplayMember))
                    {
                        // With DisplayMember set, Text comes from that column of the selected row.
                        // A null cell gives a null Text.
                        this.Text = this._dropdownView.GetValue(this.SelectedIndex, this._dropdownView.GetColumnIndex(this.DisplayMember))?.ToString();
                    }
                    else
                    {
                        // Without a DisplayMember, the value column doubles as the display text.
                        this.Text = this.SelectedValue == null ? null : this.SelectedValue.ToString();
                    }

                    // Puts the caret after the new text so that further typing appends to it.
                    this.SelectValue();
                }
            }
            else
            {
                this.SelectedIndex = -1;
                this.SelectedValue = null;
                // Same rule for the no-selection branch: text the user is typing is not wiped to
                // empty when no row matches it.
                if (!_settingNewText)
                {
                    this.Text = "";
                }
            }

            this._syncTextWithSelectedItemLock = false;
        }

        /// <summary>
        /// Puts the caret after the text without selecting anything. Empty text leaves the caret as
        /// it is.
        /// </summary>
        private void SelectValue()
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                _editor.Select(this.Text.Length, 0);
            }
        }
    }
}
