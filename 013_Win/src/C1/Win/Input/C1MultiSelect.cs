using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.Themes.Shared;
using C1.Win.TreeView;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

#pragma warning disable 1591

namespace C1.Win.Input
{
	/// <summary>
	/// A tag editor whose drop-down is a check list of items: checking an item adds its tag, unchecking
	/// it or removing the tag unchecks it. The header is the tag editor (with its count header) and a
	/// drop-down button.
	/// </summary>
	[ToolboxItem(true)]
	public class C1MultiSelect : C1.Framework.XViewHost, IC1ThemeControl
	{
		private readonly DropDownPopup _popup;
		private readonly DropDownPopup _suggestPopup;
		private readonly CheckListBridge _bridge;
		private readonly MultiSelectThemeProvider _themeProvider;
		private readonly TagsElement _header;
		private int _dropDownHeight = DropDownPopup.MaxHeight;
		private int _dropDownWidth;

		public C1MultiSelect()
		{
			base.InitializeComponent((C1.Framework.XView)null);
			((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.None;
			((C1.Framework.ScrollableControl)base.XView).ScrollBars = ScrollBars.None;
			base.XView.AutoSizeElement = C1.Framework.AutoSizeElement.HorizontalAndVertical;
			_popup = new DropDownPopup(this);
			_suggestPopup = new DropDownPopup(this);
			_bridge = new CheckListBridge(_popup.List, _suggestPopup.List);
			_bridge.AutoComplete += OnAutoComplete;
			_themeProvider = new MultiSelectThemeProvider(this);
			_themeProvider.SetCheckLists(_popup.List, _suggestPopup.List);
			// The tags element builds the tag editor, whose constructor asks for the licence.
			_header = new TagsElement(_bridge, _themeProvider);
			base.XView.Element = _header;
			BindingInfo = new MultiSelectBindingInfo();
			BindingInfo.PropertyChanged += OnBindingInfoPropertyChanged;
			// The drop-down keys also work where the header's text box does not see them: F4, which the
			// drop-downs hand to their lists, and keys to the view that a click on the header's button focuses.
			_popup.List.TreeViewControl.KeyDown += (s, e) => HandleDropDownKey(e);
			_suggestPopup.List.TreeViewControl.KeyDown += (s, e) => HandleDropDownKey(e);
			base.XView.GotFocus += (s, e) => _header.Focus();
			Height = 24;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				BindingInfo.PropertyChanged -= OnBindingInfoPropertyChanged;
				_bridge.AutoComplete -= OnAutoComplete;
				_popup.HidePopup();
				_header.Dispose();
				_bridge.Dispose();
				_popup.Dispose();
				_suggestPopup.Dispose();
				_themeProvider.Dispose();
			}
			base.Dispose(disposing);
		}

		#region public properties

		/// <summary>The items of the drop-down check list.</summary>
		public C1CheckListItemCollection Items => _popup.List.Items;

		/// <summary>The checked items, in the order they were checked.</summary>
		public C1CheckListSelectedItems SelectedItems => _popup.List.SelectedItems;

		/// <summary>The data sources of the items and of the tags.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public MultiSelectBindingInfo BindingInfo { get; private set; }

		public MultiSelectStyles Styles
		{
			get { return _themeProvider.CurrentStyle as MultiSelectStyles; }
		}

		[DefaultValue(DisplayMode.Tag)]
		public DisplayMode DisplayMode { get { return _bridge.DisplayMode; } set { _bridge.DisplayMode = value; } }

		[DefaultValue("{count} items selected")]
		public string HeaderFormat { get { return _bridge.HeaderFormat; } set { _bridge.HeaderFormat = value; } }

		/// <summary>With more checked items than this, the header shows their count instead of tags (-1: never).</summary>
		[DefaultValue(-1)]
		public int MaxHeaderItems { get { return _bridge.MaxHeaderItems; } set { _bridge.MaxHeaderItems = value; } }

		[DefaultValue("")]
		public string Placeholder { get { return _bridge.Placeholder; } set { _bridge.Placeholder = value; } }

		[DefaultValue(",")]
		public string Separator { get { return _bridge.Separator; } set { _bridge.Separator = value; } }

		[DefaultValue(true)]
		public bool ShowDropDownButton { get { return _bridge.ShowDropDownButton; } set { _bridge.ShowDropDownButton = value; } }

		[DefaultValue(true)]
		public bool ShowRemoveButton { get { return _bridge.ShowRemoveButton; } set { _bridge.ShowRemoveButton = value; } }

		[DefaultValue(false)]
		public bool TagWrap { get { return _bridge.TagWrap; } set { _bridge.TagWrap = value; } }

		[DefaultValue(false)]
		public bool ReadOnly { get { return _bridge.ReadOnly; } set { _bridge.ReadOnly = value; } }

		[DefaultValue(AutoCompleteMode.None)]
		public AutoCompleteMode AutoCompleteMode { get { return _bridge.AutoCompleteMode; } set { _bridge.AutoCompleteMode = value; } }

		[DefaultValue(AutoSuggestMode.StartsWith)]
		public AutoSuggestMode AutoSuggestMode { get { return _bridge.AutoSuggestMode; } set { _bridge.AutoSuggestMode = value; } }

		/// <summary>Whether the check list has a "Select all" row.</summary>
		[DefaultValue(false)]
		public bool ShowSelectAll { get { return _popup.List.ShowSelectAll; } set { _popup.List.ShowSelectAll = value; } }

		public int DropDownHeight { get { return _dropDownHeight; } set { _dropDownHeight = value; } }

		public int DropDownWidth { get { return _dropDownWidth; } set { _dropDownWidth = value; } }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DroppedDown
		{
			get { return _popup.Visible; }
			set
			{
				if (value == _popup.Visible)
					return;
				if (value)
				{
					_suggestPopup.HidePopup();
					_popup.ShowPopup();
				}
				else
				{
					_popup.HidePopup();
				}
			}
		}

		/// <summary>Raised before Enter in the drop-down closes it; cancel to keep it open.</summary>
		public event CancelEventHandler BeforeDropDownValueChange;

		public void ThemeChanged(object theme)
		{
			_themeProvider.ApplyTheme(theme);
			_themeProvider.ApplyThemeToCheckLists(theme);
			// The header's tag editor holds the tag styles; it stays without a border of its own.
			_header.TagEditor.ThemeChanged(theme);
			_header.TagEditor.BorderStyle = BorderStyle.None;
			_header.OnThemeChanged();
		}

		#endregion

		#region internal members used by the drop-down, header and tag editor

		internal TagsElement HeaderElement => _header;

		internal bool ShouldSerializeDropDownHeight() => _dropDownHeight != DropDownPopup.MaxHeight;

		internal void EndDropDown() => DroppedDown = false;

		internal bool RaiseBeforeDropDownValueChange()
		{
			var e = new CancelEventArgs();
			BeforeDropDownValueChange?.Invoke(this, e);
			return e.Cancel;
		}

		/// <summary>Whether an unchecked, enabled item has this text (any case).</summary>
		internal bool ContainsItemText(string text) => _popup.List.FindEnabledItem(text, true) != null;

		/// <summary>Whether an item shows exactly this text.</summary>
		internal bool HasItemWithText(string text) => _popup.List.FindItemFrom(text) != null;

		/// <summary>The text of the item matching this text in any case, or the text itself.</summary>
		internal string GetItemDisplayText(string text) => _popup.List.FindItemFrom(text, 0, true)?.DisplayText ?? text;

		/// <summary>Highlights in the list the first unchecked item matching the typed text.</summary>
		internal void HighlightItem(string text)
		{
			var item = string.IsNullOrEmpty(text) ? null : _popup.List.FindUnselectedItem(text, AutoSuggestMode == AutoSuggestMode.StartsWith);
			_popup.List.SetHighlightedItem(item, item != null);
		}

		/// <summary>F4 and Alt+Down open or close the list, Escape closes it.</summary>
		internal void HandleDropDownKey(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F4 || (e.Alt && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)))
			{
				DroppedDown = !DroppedDown;
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape && (DroppedDown || _suggestPopup.Visible))
			{
				DroppedDown = false;
				_suggestPopup.HidePopup();
				e.Handled = true;
			}
		}

		// The header's tag editor hands its input on here through the tags element; each is raised as
		// the event of this control that the tag editor raised (Click, MouseClick, DoubleClick,
		// MouseDoubleClick, MouseEnter, MouseHover, MouseLeave, KeyDown in this order).
		internal void HeaderEditCompostitionStart(EventArgs e) => OnClick(e);
		internal void HeaderEditOnMouseDown(MouseEventArgs e) => OnMouseClick(e);
		internal void HeaderEditOnTextChanged(EventArgs e) => OnDoubleClick(e);
		internal void HeaderEditOnMouseUp(MouseEventArgs e) => OnMouseDoubleClick(e);
		internal void HeaderEditOnMouseMove(EventArgs e) => OnMouseEnter(e);
		internal void HeaderEditOnMouseEnter(EventArgs e) => OnMouseHover(e);
		internal void HeaderEditOnMouseLeave(EventArgs e) => OnMouseLeave(e);
		internal void HeaderEditOnKeyDown(KeyEventArgs e) => OnKeyDown(e);

		internal void OnTagEditorTextChanged(EventArgs e) => OnTextChanged(e);

		#endregion

		/// <summary>The header's tag editor and drop-down button fill the header's height inside its border and padding.</summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (_header == null || _header.AutoSize)
				return;
			int height = Math.Max(1, ClientSize.Height - _header.Style.Border.Height - _header.Style.Padding.Height);
			if (_header.TagEditor.Height != height)
				_header.TagEditor.Height = height;
			_header.DropDownButtonHostElement.Height = height;
		}

		/// <summary>
		/// In the Suggest modes the unchecked items matching the typed text show in a list of their
		/// own (checking one there checks it in the drop-down); no match or no text hides it.
		/// </summary>
		private void OnAutoComplete(object sender, TagCancelArgs e)
		{
			bool suggest = AutoCompleteMode == AutoCompleteMode.Suggest || AutoCompleteMode == AutoCompleteMode.SuggestAppend;
			if (suggest && !e.Cancel && !string.IsNullOrEmpty(e.SearchText) && !DroppedDown)
				_suggestPopup.ShowPopup();
			else
				_suggestPopup.HidePopup();
		}

		private void OnBindingInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "TagsDataSource":
					_bridge.TagsDataSource = BindingInfo.TagsDataSource;
					break;
				case "TagsMemberPath":
					_bridge.TagsMemberPath = BindingInfo.TagsMemberPath;
					break;
				case "DataSource":
				case "DataMember":
				case "DisplayMemberPath":
					LoadItems();
					break;
			}
		}

		/// <summary>Fills the check list with the display text of each record of the data source.</summary>
		private void LoadItems()
		{
			Items.Clear();
			IList list = ListBindingHelper.GetList(BindingInfo.DataSource, BindingInfo.DataMember) as IList;
			if (list == null)
				return;
			PropertyDescriptor display = string.IsNullOrEmpty(BindingInfo.DisplayMemberPath) ? null
				: ListBindingHelper.GetListItemProperties(list).Find(BindingInfo.DisplayMemberPath, true);
			foreach (object record in list)
			{
				Items.Add(display != null ? display.GetValue(record) : record);
			}
		}
	}
}
