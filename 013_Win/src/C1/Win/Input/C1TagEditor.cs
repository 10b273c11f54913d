using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.Input.MultiSelect;
using C1.Win.Input;
using C1.Win.Input.MultiSelect.Localization;
using C1.Win.Themes;
using C1.Win.Themes.Shared;
using C1.Util.Licensing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable 1591

namespace C1.Win.Input
{
	[C1Description("C1TagEditor", "Represents a textbox based control that is used to display and edit tags.")]
	[ToolboxBitmap(typeof(C1TagEditor), "C1TagEditor.png")]
	[ToolboxItem(true)]
	[Designer("C1.Win.Input.MultiSelect.Design.C1TagEditorDesigner")]
	public class C1TagEditor : C1.Framework.XViewHost, IC1ThemeControl
	{
		private static bool? licenseChecked;
		private TagHost tagHost;
		private TagEditorModel editorModel;
		private TagModel tagModel;
		private DataBindingSync bindingSync;
		private TagEditorThemeProvider themeHolder;
		private BorderStyle borderStyle = BorderStyle.FixedSingle;
		private string lastText = string.Empty;

		internal void UpdateElementRightToLeft()
		{
			// Only RightToLeft.Yes counts. Inherit is treated as left-to-right here.
			if (this.tagHost != null)
			{
				((C1.Framework.Element)this.tagHost).RightToLeft = (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes);
			}
		}
		internal void ProcessKeyDown(KeyEventArgs keyEventArgs)
		{
			// KeyDown subscribers may set Handled. The saved value is put back so their choice
			// does not change what the drop-down or the caller sees.
			bool handled = keyEventArgs.Handled;
			this.OnKeyDown(keyEventArgs);
			keyEventArgs.Handled = handled;
			C1MultiSelect c1MultiSelect = this.GetOwnerMultiSelect();
			// Runs after OnKeyDown, so user handlers see the key before the owning drop-down acts
			// on it.
			if (c1MultiSelect != null)
				c1MultiSelect.HandleDropDownKey(keyEventArgs);
		}
		internal bool IsTagAvailable(string str)
		{
			C1MultiSelect c1MultiSelect = this.GetOwnerMultiSelect();
			if (c1MultiSelect != null)
			{
				string displayText = c1MultiSelect.GetItemDisplayText(str);
				List<int> list = new List<int>();
				// Collects every tag position whose name equals the display text, comparing
				// case-sensitively. Duplicates give several indexes: tags ["A","B","A"] and "A"
				// give [0, 2].
				for (int i = 0; i < this.tagModel.TagNames.Length; i++)
					if (this.tagModel.TagNames[i] == displayText)
						list.Add(i);
				bool flag = c1MultiSelect.HasItemWithText(displayText);
				// The conditional operator binds loosest, so the test is "the display text is
				// already a tag and a tag is being edited". In that case the text is available if
				// the drop-down has an item with that text, or if the item text exists and one of
				// the matching tags is the tag under edit. Otherwise the text only has to match a
				// drop-down item.
				return list.Count > 0 && this.IsEditingTag ? (c1MultiSelect.ContainsItemText(str) && list.Contains(this.tagModel.EditingTagIndex)) | flag : c1MultiSelect.ContainsItemText(str);
			}
			// Without an owning drop-down, duplicates are found case-insensitively. With tags
			// "Red" and "Blue", "red" is refused while adding but accepted while editing tag 0.
			string subStr = str.ToLower();
			bool isDup = false;
			foreach (object tag in Tags)
			{
				if (tag?.ToString().ToLower() == subStr)
				{
					isDup = true;
					break;
				}
			}
			if (isDup)
			{
				// A duplicate is allowed only when it is the tag under edit. An EditingTagIndex of
				// -1 means a new tag is being added, so the duplicate is refused.
				return this.tagModel.EditingTagIndex == -1 ? false : (Tags[this.tagModel.EditingTagIndex]?.ToString().ToLower() == subStr);
			}
			else
			{
				return true;
			}
		}
		internal string FormatTagText(string str)
		{
			C1MultiSelect c1MultiSelect = this.GetOwnerMultiSelect();
			// Inside a drop-down, the text is replaced by the matching item's display text. A
			// standalone editor returns the text unchanged.
			return c1MultiSelect != null ? c1MultiSelect.GetItemDisplayText(str) : str;
		}
		internal void AddTagText(string str)
		{
			C1MultiSelect c1MultiSelect = this.GetOwnerMultiSelect();
			if (c1MultiSelect != null)
				c1MultiSelect.HighlightItem(str);
		}
		internal void InvalidateElement()
		{
			this.tagHost.CommitEditingText();
		}
		internal bool CanAddCurrentTag()
		{
			return this.IsTagAvailable(this.tagHost?.ActiveTextTag.EditText);
		}
		internal void NotifyTextChanged()
		{
			// While autocomplete is suppressed, lastText is not updated. The first unsuppressed
			// call then compares against the text from before suppression and raises one
			// TextChanged for all the changes made meanwhile.
			if (this.tagModel.AutoCompleteSuppressed || !(this.Text != this.lastText))
				return;
			this.OnTextChanged(EventArgs.Empty);
			this.lastText = this.Text;
		}
		private void OnThemePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.ApplyStyle();
			this.OnStylesChanged(EventArgs.Empty);
		}
		private void OnBindingInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			switch (propertyName)
			{
				case "DataSource":
					this.bindingSync.DataSource = this.BindingInfo.DataSource;
					break;
				case "DisplayMemberPath":
					this.editorModel.DisplayMemberPath = this.BindingInfo.DisplayMemberPath;
					break;
			}
			// Raised for every binding property change, including names not handled above, so tag
			// listeners always rebuild.
			Tags.RaiseReset();
		}
		private void OnModelAutoCompleteRequested(object sender, TagCancelArgs e)
		{
			this.RaiseAutoCompleteRequested(e);
		}
		private void OnXViewEnabledChanged(object sender, EventArgs e)
		{
			((C1.Framework.Element)this.tagHost).Enabled = ((Control)base.XView).Enabled;
		}
		internal C1MultiSelect GetOwnerMultiSelect()
		{
			// The editor sits inside an XView that is itself a child of C1MultiSelect. Any other
			// parent chain yields null, which marks a standalone editor.
			C1.Framework.XView parent = (((Control)this).Parent as C1.Framework.XView);
			return parent != null ? ((Control)parent).Parent as C1MultiSelect : null;
		}
		private void InitializeEditor()
		{
			base.InitializeComponent((C1.Framework.XView)null);
			((Control)base.XView).Dock = DockStyle.Fill;
			((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.None;
			base.XView.AutoSizeElement = C1.Framework.AutoSizeElement.HorizontalAndVertical;
			((C1.Framework.ScrollableControl)base.XView).ScrollBars = ScrollBars.None;
			((Control)base.XView).TabStop = false;
			this.ThemeHolder = new TagEditorThemeProvider(this);
			this.editorModel = new TagEditorModel();
			this.tagModel = new TagModel(this.editorModel);
			this.tagModel.AutoCompleteRequested += new TagActionHandler(this.OnModelAutoCompleteRequested);
			// TagHost takes the model and the theme holder, so both must exist first.
			this.tagHost = new TagHost(this.tagModel, this.ThemeHolder);
			// Read only after tagHost exists, because Text comes from tagHost.TagText.
			this.lastText = this.Text;
			this.tagModel.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnTagsCollectionChanged);
			this.BindingInfo = new TagEditorBindingInfo();
			this.bindingSync = new DataBindingSync(this, this.editorModel);
			base.XView.Element = (C1.Framework.Element)this.tagHost;
			((Control)base.XView).EnabledChanged += new EventHandler(this.OnXViewEnabledChanged);
			((Control)base.XView).Enter += new EventHandler(this.OnXViewEnter);
			((Control)base.XView).Leave += new EventHandler(this.OnXViewLeave);
			((Control)base.XView).MouseUp += new MouseEventHandler(this.OnXViewMouseUp);
			// Subscribed last, because these handlers reach bindingSync, editorModel and tagHost,
			// which must already exist.
			this.BindingInfo.PropertyChanged += new PropertyChangedEventHandler(this.OnBindingInfoPropertyChanged);
			this.ThemeHolder.PropertyChanged += new PropertyChangedEventHandler(this.OnThemePropertyChanged);
		}
		private void OnXViewMouseUp(object sender, MouseEventArgs e)
		{
			this.tagHost.SelectAddingOnEmpty();
		}
		private void OnXViewLeave(object sender, EventArgs e)
		{
			this.tagHost.HandleTextBoxLeave();
		}
		private void OnXViewEnter(object sender, EventArgs e)
		{
			this.tagHost.SelectAddingOnEmpty();
			// Focus moves to the text box only when focus is already inside the host.
			if (!this.tagHost.IsFocusWithin())
				return;
			this.tagHost.FocusTextBox();
		}
		private void OnTagsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.NotifyTextChanged();
		}
		internal void RaiseMouseDown(MouseEventArgs e)
		{
			this.OnMouseDown(e);
		}
		private void ApplyStyle()
		{
			this.tagHost.ApplyStyle();
		}
		private void SetBorderNone()
		{
			((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.None;
			this.tagHost.ApplyBorderless();
		}
		private void SetBorderFixed3D()
		{
			((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.Fixed3D;
			this.tagHost.ApplyBorderless();
		}
		private void SetBorderFixedSingle()
		{
			((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.None;
			this.tagHost.RestoreBorder();
		}
		private static object licenseLock = new object();
		public C1TagEditor()
		{
			if (!C1TagEditor.licenseChecked.HasValue)
			{
				lock (C1TagEditor.licenseLock)
				{
					ProviderInfo.RequestLicense(typeof(C1TagEditor), (object)this);
					C1TagEditor.licenseChecked = new bool?(true);
				}
			}
			this.InitializeEditor();
		}
		protected override void Dispose(bool disposing)
		{
			// Handlers are detached before each object is disposed. Each field is nulled so that a
			// repeated dispose skips it.
			if (disposing)
			{
				if (this.BindingInfo != null)
				{
					this.BindingInfo.PropertyChanged -= new PropertyChangedEventHandler(this.OnBindingInfoPropertyChanged);
					this.BindingInfo = (TagEditorBindingInfo)null;
				}
				if (this.bindingSync != null)
				{
					this.bindingSync.Dispose();
					this.bindingSync = (DataBindingSync)null;
				}
				if (this.tagHost != null)
				{
					this.tagHost.Dispose();
					this.tagHost = (TagHost)null;
				}
				if (this.tagModel != null)
				{
					this.tagModel.AutoCompleteRequested -= new TagActionHandler(this.OnModelAutoCompleteRequested);
					this.tagModel.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnTagsCollectionChanged);
					this.tagModel.Dispose();
					this.tagModel = (TagModel)null;
				}
				if (this.ThemeHolder != null)
				{
					this.ThemeHolder.PropertyChanged -= new PropertyChangedEventHandler(this.OnThemePropertyChanged);
					this.ThemeHolder.Dispose();
					this.ThemeHolder = (TagEditorThemeProvider)null;
				}
				if (base.XView != null)
				{
					((Control)base.XView).EnabledChanged -= new EventHandler(this.OnXViewEnabledChanged);
					((Control)base.XView).Enter -= new EventHandler(this.OnXViewEnter);
					((Control)base.XView).Leave -= new EventHandler(this.OnXViewLeave);
					((Control)base.XView).MouseUp -= new MouseEventHandler(this.OnXViewMouseUp);
				}
			}
			// Always called, also when disposing is false.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Occurs when theme or some style has changed.
		/// </summary>
		[C1Description("Style.StylesChanged", "Occurs when theme or some style has changed.")]
		[C1Category("Appearance")]
		public event EventHandler StylesChanged;

		protected void OnStylesChanged(EventArgs e)
		{
			if (this.StylesChanged == null)
				return;
			this.StylesChanged((object)this, e);
		}

		internal event TagActionHandler AutoCompleteRequested;

		private void RaiseAutoCompleteRequested(TagCancelArgs arg)
		{
			if (this.AutoCompleteRequested == null)
				return;
			this.AutoCompleteRequested((object)this, arg);
		}

		/// <summary>
		/// Gets or sets styles.
		/// </summary>
		/// <value>The styles.</value>
		[C1Category("Appearance")]
		[C1Description("Styles", "Gets or sets styles.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public TagEditorStyles Styles
		{
			get
			{
				// Returns null while ThemeHolder is unset, and also when its style is not a
				// TagEditorStyles.
				return this.ThemeHolder?.CurrentStyle as TagEditorStyles;
			}
			set
			{
				this.ThemeHolder.CurrentStyle = value;
			}
		}

		internal bool ShouldSerializeStyles()
		{
			// Styles are serialized only when they differ from their defaults.
			return !((BaseStyle)this.ThemeHolder.CurrentStyle).IsDefault;
		}

		internal void ResetStyles()
		{
			((BaseStyle)this.ThemeHolder.CurrentStyle).Reset();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public override bool AutoSize
		{
			get
			{
				return base.AutoSize;
			}
			set
			{
				// An unchanged value does nothing. Otherwise the host is marked dirty and laid out
				// again, so the new sizing takes effect immediately.
				if (base.AutoSize == value)
					return;
				base.AutoSize = value;
				((C1.Framework.Element)this.tagHost).SetDirty(true);
				((C1.Framework.Element)this.tagHost).Layout();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// Styles is null while ThemeHolder is unset. In that case only the control keeps
				// the color.
				if (this.Styles == null)
					return;
				// Mirrored into the common style so the theme and the control show the same
				// background.
				this.Styles.Common.BackColor = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ResetBackColor()
		{
			((TagEditorStyles)this.ThemeHolder.CurrentStyle).Common.ResetBackColor();
		}

		/// <summary>
		/// Gets or sets the color of the control border.
		/// </summary>
		/// <value>The color of the border.</value>
		[C1Category("Appearance")]
		[C1Description("C1CheckList.BorderColor", "Gets or sets the color of the control border.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color BorderColor
		{
			get
			{
				return this.Styles.Common.BorderColor;
			}
			set
			{
				((C1.Framework.ScrollableControl)base.XView).BorderColor = value;
				// Written to both the view and the common style; the getter reads only the style.
				this.Styles.Common.BorderColor = value;
			}
		}

		internal bool ShouldSerializeBorderColor()
		{
			// Serialized only when it differs from the default theme's border color.
			return !this.BorderColor.Equals(((TagEditorStyles)this.ThemeHolder.DefaultTheme).Common.BorderColor);
		}

		internal void ResetBorderColor()
		{
			((TagEditorStyles)this.ThemeHolder.CurrentStyle).Common.ResetBorderColor();
		}

		/// <summary>
		/// Gets or sets the <see cref="P:C1.Win.Input.C1TagEditor.BorderStyle" /> value determining the type of border around the control.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1CheckList.BorderStyle", "Gets or sets the BorderStyle value determining the type of border around the control.")]
		[DefaultValue(BorderStyle.FixedSingle)]
		public BorderStyle BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				// An unchanged value skips the border helpers.
				if (value == this.borderStyle)
					return;
				this.borderStyle = value;
				// Any value other than None and Fixed3D is treated as FixedSingle.
				switch (this.borderStyle)
				{
					case BorderStyle.None:
						this.SetBorderNone();
						break;
					case BorderStyle.Fixed3D:
						this.SetBorderFixed3D();
						break;
					default:
						this.SetBorderFixedSingle();
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicates whether to show tag mode or text mode.
		/// </summary>
		/// <value>A value indicates whether to show tag mode or text mode. Default is C1.Win.Input.DisplayMode.Tag.</value>
		[DefaultValue(DisplayMode.Tag)]
		[C1Category("Behavior")]
		[C1Description("C1TagEditor.DisplayMode", "Gets or sets a value indicates whether to show tag mode or text mode.")]
		public DisplayMode DisplayMode
		{
			get
			{
				return this.editorModel.DisplayMode;
			}
			set
			{
				this.editorModel.DisplayMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the string shown as a hint when the control is empty. Default is an empty string.
		/// </summary>
		/// <value>A hint string.</value>
		[DefaultValue("")]
		[C1Category("Appearance")]
		[C1Description("C1TagEditor.Placeholder", "Gets or sets the string shown as a hint when the control is empty.")]
		public string Placeholder
		{
			get
			{
				return this.editorModel.Placeholder;
			}
			set
			{
				this.editorModel.Placeholder = value;
			}
		}

		/// <summary>
		/// Defines a separator string to separate items in text mode. Default is ',' .
		/// </summary>
		/// <value>The separator.</value>
		[DefaultValue(",")]
		[C1Category("Behavior")]
		[C1Description("C1TagEditor.Separator", "Defines a separator string to separate items in text mode.")]
		public string Separator
		{
			get
			{
				return this.editorModel.Separator;
			}
			set
			{
				this.editorModel.Separator = value;
			}
		}

		[DefaultValue(true)]
		[C1Description("C1TagEditor.ShowRemoveButton", "Gets or sets a value indicates whether to show remove button in each tag.")]
		[C1Category("Behavior")]
		public bool ShowRemoveButton
		{
			get
			{
				return this.editorModel.ShowRemoveButton;
			}
			set
			{
				this.editorModel.ShowRemoveButton = value;
			}
		}

		/// <summary>
		/// Gets the collection of tags in this C1TagEditor.
		/// </summary>
		/// <value>The tags.</value>
		[C1Category("Data")]
		[C1Description("C1TagEditor.Tags", "Gets the collection of tags in this C1TagEditor.")]
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		public TagCollection Tags
		{
			get
			{
				return this.editorModel.Tags;
			}
		}

		/// <summary>
		/// Indicates whether a tag editor control automatically wraps tags to the beginning of the next line when necessary. Default is false.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Behavior")]
		[C1Description("C1TagEditor.TagWrap", "Indicates whether a tag editor control automatically wraps tags to the beginning of the next line when necessary.")]
		public bool TagWrap
		{
			get
			{
				return this.editorModel.TagWrap;
			}
			set
			{
				this.editorModel.TagWrap = value;
			}
		}

		/// <summary>
		/// Contains information about a data binding.
		/// </summary>
		/// <value>Information about a data binding.</value>
		[C1Description("C1CheckList.BindingInfo", "Contains information about a data binding.")]
		[C1Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TagEditorBindingInfo BindingInfo { get; private set; }

		[DefaultValue("")]
		public override string Text
		{
			get
			{
				return this.tagHost.TagText;
			}
			set
			{
				// Unchanged text is skipped, so TagText is not reassigned.
				if (!(this.tagHost.TagText != value))
					return;
				this.tagHost.TagText = value;
			}
		}

		/// <summary>
		/// The value indicating whether text editor in the <see cref="T:C1.Win.Input.C1TagEditor" /> is read-only. Default is false.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Behavior")]
		[C1Description("C1TagEditor.ReadOnly", "The value indicating whether text editor in the C1TagEditor is read-only.")]
		public bool ReadOnly
		{
			get
			{
				return this.editorModel.ReadOnly;
			}
			set
			{
				this.editorModel.ReadOnly = value;
			}
		}

		internal bool ElementFlag
		{
			get
			{
				return this.tagHost.IsHidden;
			}
			set
			{
				this.tagHost.IsHidden = value;
			}
		}

		internal string HeaderFormat
		{
			get
			{
				return this.editorModel.HeaderFormat;
			}
			set
			{
				this.editorModel.HeaderFormat = value;
			}
		}

		internal int MaxHeaderItems
		{
			get
			{
				return this.editorModel.MaxHeaderItems;
			}
			set
			{
				this.editorModel.MaxHeaderItems = value;
			}
		}

		internal TagEditorThemeProvider ThemeHolder
		{
			get
			{
				return this.themeHolder;
			}
			private set
			{
				this.themeHolder = value;
			}
		}

		internal bool IsEditingTag
		{
			get
			{
				// An index of -1 means no tag is being edited.
				return this.tagModel.EditingTagIndex != -1;
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			((C1.Framework.Element)this.tagHost).Enabled = ((Control)this).Enabled;
		}

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			// The element is updated before the base raises RightToLeftChanged, so handlers see it
			// already changed.
			this.UpdateElementRightToLeft();
			base.OnRightToLeftChanged(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Only Shift+Tab is examined, and evaluating it moves focus back to the previous
			// control as a side effect. It counts as an input key only if that move succeeded and
			// focus has left this control. Every other key returns false.
			return keyData == (Keys.Shift | Keys.Tab) && this.Parent != null && this.Parent.SelectNextControl((Control)this, false, true, true, true) && !this.ContainsFocus;
		}

		/// <summary>
		/// This method is called by the theming engine whenever theme is changed while the application is running.
		/// </summary>
		/// <param name="newTheme">The new theme.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ThemeChanged(object newTheme)
		{
			// A non-null theme resets the border to FixedSingle before the theme is applied. A
			// null theme keeps the current border style.
			if (newTheme != null)
				this.BorderStyle = BorderStyle.FixedSingle;
			this.ThemeHolder.ApplyTheme(newTheme);
		}
	}

	public class TagCollection : IList, ICollection, IEnumerable, INotifyCollectionChanged
	{
		private List<string> items;

		[C1Description("TagCollection.Count", "Gets the number of items contained in the TagCollection instance.")]
		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		[C1Description("TagCollection.IsFixedSize", "Gets a value indicating whether the TagCollection instance is fixed size.")]
		public bool IsFixedSize
		{
			get
			{
				return ((IList)this.items).IsFixedSize;
			}
		}

		[C1Description("TagCollection.IsReadOnly", "Gets a value indicating whether the TagCollection instance is read-only.")]
		public bool IsReadOnly
		{
			get
			{
				return ((IList)this.items).IsReadOnly;
			}
		}

		[C1Description("TagCollection.IsSynchronized", "Gets a value indicating whether the TagCollection instance is synchronized.")]
		public bool IsSynchronized
		{
			get
			{
				return ((ICollection)this.items).IsSynchronized;
			}
		}

		[C1Description("TagCollection.SyncRoot", "Gets the synchronize root.")]
		public object SyncRoot
		{
			get
			{
				return ((ICollection)this.items).SyncRoot;
			}
		}

		public object this[int index]
		{
			get
			{
				return (object)this.items[index];
			}
			set
			{
				string str = this.items[index];
				if ((object)str == value)
					return;
				this.items[index] = value.ToString();
				this.RaiseItemReplaced(NotifyCollectionChangedAction.Replace, (object)str, (object)value.ToString(), index);
			}
		}

		/// <summary>Occurs when the <see cref="T:C1.Win.Input.TagCollection" /> changes, either by adding or removing an item.</summary>
		[C1Description("TagCollection.CollectionChanged", "Occurs when the TagCollection changes, either by adding or removing an item.")]
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		internal TagCollection()
		{
			this.items = new List<string>();
		}

		public int Add(object value)
		{
			// The count before adding is the new item's index, which is both raised and returned.
			int count = this.items.Count;
			// Every tag is stored as its ToString text, so a null value throws
			// NullReferenceException.
			this.items.Add(value.ToString());
			this.RaiseItemChanged(NotifyCollectionChangedAction.Add, (object)value.ToString(), count);
			return count;
		}

		public void AddRange(IEnumerable collection)
		{
			// One Reset is raised after all items are added, not an Add per item.
			foreach (object str in collection)
				this.items.Add(str.ToString());
			this.RaiseReset();
		}

		public void AddRange(IEnumerable<object> collection)
		{
			foreach (object str in collection)
				this.items.Add(str.ToString());
			this.RaiseReset();
		}

		public void Clear()
		{
			this.items.Clear();
			this.RaiseReset();
		}

		public bool Contains(object value)
		{
			return this.IndexOf(value) != -1;
		}

		public void CopyTo(Array array, int index)
		{
			string[] destinationArray = array as string[];
			if (destinationArray != null)
				this.items.CopyTo(destinationArray, index);
			else
				((ICollection)this.items).CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return (IEnumerator)this.items.GetEnumerator();
		}

		public int IndexOf(object value)
		{
			// Matching is on the ToString text, case-sensitive and first occurrence only. The list
			// may hold duplicates.
			return this.items.IndexOf(value.ToString());
		}

		public void Insert(int index, object value)
		{
			this.items.Insert(index, value.ToString());
			this.RaiseItemChanged(NotifyCollectionChangedAction.Add, (object)value.ToString(), index);
		}

		public void Remove(object value)
		{
			// Only the first match is removed. An absent value changes nothing and raises no
			// event.
			int index = this.IndexOf(value);
			if (index == -1)
				return;
			this.items.RemoveAt(index);
			this.RaiseItemChanged(NotifyCollectionChangedAction.Remove, (object)value.ToString(), index);
		}

		public void RemoveAt(int index)
		{
			object str = (object)this.items[index];
			this.items.RemoveAt(index);
			this.RaiseItemChanged(NotifyCollectionChangedAction.Remove, str.ToString(), index);
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this.CollectionChanged == null)
				return;
			this.CollectionChanged((object)this, e);
		}

		internal void ReplaceAll(IEnumerable listSource)
		{
			// Clearing raises no event of its own; the Reset from AddRange covers both the clear
			// and the new items.
			this.items.Clear();
			this.AddRange(listSource);
		}

		internal string[] ToArray()
		{
			return this.items.ToArray();
		}

		private void RaiseItemChanged(NotifyCollectionChangedAction action, object changedItem, int index)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, changedItem, index));
		}

		private void RaiseItemReplaced(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
		{
			// The event arguments constructor takes the new item before the old one, hence the
			// swapped order.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
		}

		internal void RaiseReset()
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}

	/// <summary>
	/// Contains information about a data binding.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MultiSelectBindingInfo : INotifyPropertyChanged
	{
		private object tagsDataSource;
		private object dataSource;
		/// <summary>
		/// Member paths start as empty strings, matching their DefaultValue attributes.
		/// </summary>
		private string tagsMemberPath = string.Empty;
		private string dataMember = string.Empty;
		private string checkedMemberPath = string.Empty;
		private string displayMemberPath = string.Empty;
		private string disabledMemberPath = string.Empty;
		private string valueMemberPath = string.Empty;

		/// <summary>
		/// Gets or sets the object used as the data source for the tags of <see cref="M:C1.Win.Input.C1MultiSelect.Tags" /> control.
		/// </summary>
		/// <value>The data source of tags.</value>
		[DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("C1MultiSelect.TagsDataSource", "Gets or sets the object used as the data source for the tags of C1MultiSelect control.")]
		[AttributeProvider(typeof(IListSource))]
		public object TagsDataSource
		{
			get
			{
				return this.tagsDataSource;
			}
			set
			{
				this.SetProperty<object>(ref this.tagsDataSource, value, "TagsDataSource");
			}
		}

		/// <summary>
		/// Gets or sets a path to a value on the source object for the tags of <see cref="M:C1.Win.Input.C1MultiSelect.Tags" /> control to serve as the visual representation of the object.
		/// </summary>
		[DefaultValue("")]
		[C1Category("Data")]
		[C1Description("C1MultiSelect.TagsMemberPath", "Gets or sets a path to a value on the source object for the tags of C1MultiSelect control.")]
		public string TagsMemberPath
		{
			get
			{
				return this.tagsMemberPath;
			}
			set
			{
				this.SetProperty<string>(ref this.tagsMemberPath, value, "TagsMemberPath");
			}
		}

		/// <summary>
		/// Gets or sets the object used as the data source for the drop-down part of <see cref="M:C1.Win.Input.C1MultiSelect.DataSource" /> control.
		/// </summary>
		/// <value>The object used as the data source for the drop-down part of <see cref="M:C1.Win.Input.C1MultiSelect.DataSource" /> control.</value>
		[AttributeProvider(typeof(IListSource))]
		[C1Category("Data")]
		[DefaultValue(null)]
		[C1Description("C1MultiSelect.DataSource", "Gets or sets the object used as the data source for the drop-down part of C1MultiSelect control.")]
		public object DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
				this.SetProperty<object>(ref this.dataSource, value, "DataSource");
			}
		}

		/// <summary>
		/// Gets or sets a name of a specific record set within the <see cref="M:C1.Win.Input.C1MultiSelect.DataSource" />.
		/// </summary>
		/// <value>The name of a specific record set within the <see cref="M:C1.Win.Input.C1MultiSelect.DataSource" />.</value>
		[C1Category("Data")]
		[DefaultValue("")]
		[C1Description("C1MultiSelect.DataMember", "Gets or sets a name of a specific record set within the DataSource.")]
		public string DataMember
		{
			get
			{
				return this.dataMember;
			}
			set
			{
				this.SetProperty<string>(ref this.dataMember, value, "DataMember");
			}
		}

		/// <summary>
		/// Gets or sets the name of the property used to control the check boxes placed next to each item.
		/// </summary>
		/// <value>The name of the property used to control the check boxes placed next to each item.</value>
		[C1Category("Data")]
		[DefaultValue("")]
		[C1Description("C1MultiSelect.CheckedMemberPath", "Gets or sets the name of the property used to control the check boxes placed next to each item.")]
		public string CheckedMemberPath
		{
			get
			{
				return this.checkedMemberPath;
			}
			set
			{
				this.SetProperty<string>(ref this.checkedMemberPath, value, "CheckedMemberPath");
			}
		}

		/// <summary>
		/// Gets or sets the name of the property used to control the enable or disable status to each item in <see cref="P:C1.Win.Input.MultiSelectBindingInfo.DataSource" />.
		/// </summary>
		/// <value>The name of the property used to control the enable or disable status to each item in <see cref="P:C1.Win.Input.MultiSelectBindingInfo.DataSource" />.</value>
		[C1Category("Data")]
		[DefaultValue("")]
		[C1Description("C1MultiSelect.DisabledMemberPath", "Gets or sets the name of the property used to control the enable or disable status to each item.")]
		public string DisabledMemberPath
		{
			get
			{
				return this.disabledMemberPath;
			}
			set
			{
				this.SetProperty<string>(ref this.disabledMemberPath, value, "DisabledMemberPath");
			}
		}

		/// <summary>
		/// Gets or sets a path to a value on the source object to serve as the visual representation of the object.
		/// </summary>
		/// <value>The path to a value on the source object to serve as the visual representation of the object. </value>
		[DefaultValue("")]
		[C1Category("Data")]
		[C1Description("C1MultiSelect.DisplayMemberPath", "Gets or sets a path to a value on the source object to serve as the visual representation of the object.")]
		public string DisplayMemberPath
		{
			get
			{
				return this.displayMemberPath;
			}
			set
			{
				this.SetProperty<string>(ref this.displayMemberPath, value, "DisplayMemberPath");
			}
		}

		/// <summary>
		/// Gets or sets the property path that is used to get the value of item in the <see cref="T:C1.Win.Input.C1MultiSelect" />.
		/// </summary>
		/// <value>The property path. The default is empty string. Which means the value of item in the <see cref="T:C1.Win.Input.C1MultiSelect" />
		/// is same with its Text.</value>
		[C1Description("C1MultiSelect.ValueMemberPath", "The property path that is used to get the value of item in the C1MultiSelect.")]
		[DefaultValue("")]
		[C1Category("Data")]
		public string ValueMemberPath
		{
			get
			{
				return this.valueMemberPath;
			}
			set
			{
				this.SetProperty<string>(ref this.valueMemberPath, value, "ValueMemberPath");
			}
		}

		/// <summary>
		/// Occurs when the value of a property changes.
		/// </summary>
		/// <seealso cref="T:System.ComponentModel.INotifyPropertyChanged" />
		[C1Description("MultiSelectBindingInfo.PropertyChanged", "Occurs when a property value changes.")]
		[C1Category("Behavior")]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName = null)
		{
			if (this.PropertyChanged == null)
				return;
			this.PropertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
		}

		internal MultiSelectBindingInfo()
		{
		}

		internal bool SetProperty<T>(ref T variable, T value, string propertyName = null)
		{
			// An equal value changes nothing and raises no event. The return value tells whether
			// the property changed.
			if (EqualityComparer<T>.Default.Equals(variable, value))
				return false;
			variable = value;
			this.OnPropertyChanged(propertyName);
			return true;
		}
	}

	/// <summary>
	/// Contains information about a TagEditor's data binding.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TagEditorBindingInfo : INotifyPropertyChanged
	{
		private object dataSource;
		private string displayMemberPath = string.Empty;

		/// <summary>
		/// Gets or sets the object used as the data source for the current <see cref="T:C1.Win.Input.C1TagEditor" /> control.
		/// </summary>
		/// <value>The object used as the data source for the current <see cref="T:C1.Win.Input.C1TagEditor" /> control.</value>
		[C1Description("C1TagEditor.DataSource", "Gets or sets the object used as the data source for the current C1TagEditor control.")]
		[DefaultValue(null)]
		[C1Category("Data")]
		[AttributeProvider(typeof(IListSource))]
		public object DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
				this.SetProperty<object>(ref this.dataSource, value, "DataSource");
			}
		}

		/// <summary>
		/// Gets or sets a path to display value on the source object.
		/// </summary>
		/// <value>The path to display value on the source object</value>
		[C1Category("Data")]
		[DefaultValue("")]
		[C1Description("C1TagEditor.DisplayMemberPath", "Gets or sets a path to display value on the source object.")]
		public string DisplayMemberPath
		{
			get
			{
				return this.displayMemberPath;
			}
			set
			{
				this.SetProperty<string>(ref this.displayMemberPath, value, "DisplayMemberPath");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName = null)
		{
			if (this.PropertyChanged == null)
				return;
			this.PropertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
		}

		internal TagEditorBindingInfo()
		{
		}

		internal bool SetProperty<T>(ref T variable, T value, string propertyName = null)
		{
			// Same rule as in MultiSelectBindingInfo: an equal value raises no PropertyChanged.
			if (EqualityComparer<T>.Default.Equals(variable, value))
				return false;
			variable = value;
			this.OnPropertyChanged(propertyName);
			return true;
		}
	}
}
