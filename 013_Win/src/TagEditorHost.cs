/*
 * Wraps a C1TagEditor control in a hosted element and relays its mouse, key, auto-complete and
 * tag-collection events to the parent TagsElement, while the parent pushes settings and tags back
 * through the setter methods. The constructor builds the control and subscribes the handlers.
 * Dispose removes the same handlers, disposes the control and clears Control, after which
 * TagEditor is null and every member does nothing. Tag list changes become selection, filtering
 * and search updates on the parent.
 */
using C1.Framework;
using C1.Win.Input;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.TreeView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

/// <summary>
/// Hosts a C1TagEditor and forwards its input and tag events to the parent TagsElement. Every
/// forward is a no-op while unparented.
/// </summary>
class TagEditorHost : ControlHostElement, IDisposable
{
	#region Constructor

	public TagEditorHost()
	{
		// Control must be set before the collection subscription because TagEditor reads it; the
		// input and auto-complete handlers are attached inside ConstructInputControl.
		this.Control = this.ConstructInputControl();
		if (this.TagEditor != null)
		{
			this.TagEditor.Tags.CollectionChanged += this.OnFastInputTags_CollectionChanged;
		}
	}
	#endregion Constructor

	#region Public Properties

	public bool IsTagEditing
	{
		get
		{
			return this.TagEditor != null && this.TagEditor.IsEditingTag;
		}
	}

	/// <summary>
	/// Reads and writes the editor's Text; without an editor the getter yields an empty string and
	/// the setter drops the value.
	/// </summary>
	public string TagText
	{
		get
		{
			C1TagEditor tagBox = this.TagEditor;
			if (tagBox != null)
			{
				return this.TagEditor.Text;
			}
			return string.Empty;
		}
		set
		{
			C1TagEditor tagBox = this.TagEditor;
			if (tagBox != null)
			{
				this.TagEditor.Text = value;
			}
		}
	}

	#endregion Public Properties

	#region Events

	public event TagActionHandler AutoCompleteRequested;

	#endregion Events

	#region Events Methods

	private void OnAutoCompletePopupShowing(TagCancelArgs e)
	{
		if (this.AutoCompleteRequested != null)
		{
			this.AutoCompleteRequested(this, e);
		}
	}

	#endregion Events Methods

	#region Event Handlers

	#region Inputs

	/// <summary>
	/// Relays the editor's auto-complete request to AutoCompleteRequested, with this host as the
	/// sender.
	/// </summary>
	private void OnAutoCompletePopupShowing(object sender, TagCancelArgs e)
	{
		this.OnAutoCompletePopupShowing(e);
	}

	#region FastMultiSelect

	/// <summary>
	/// Only the first entry of NewItems or OldItems is forwarded, so an add of several items
	/// reaches the parent as its first one. For example, a Replace of tag "a" by "b" calls
	/// UpdateSearchText("a", "b"). Reset sends the whole current list because its args carry no
	/// items. Other actions, such as Move, are ignored.
	/// </summary>
	private void OnFastInputTags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				this.OnFastInputTag_Add(e.NewItems[0] as string);
				break;
			case NotifyCollectionChangedAction.Remove:
				this.OnFastInputTag_Remove(e.OldItems[0] as string);
				break;
			case NotifyCollectionChangedAction.Replace:
				this.OnFastInputTag_Replace(e.OldItems[0] as string, e.NewItems[0] as string);
				break;
			case NotifyCollectionChangedAction.Reset:
				C1TagEditor tagEditor = this.TagEditor;
				if (tagEditor != null)
				{
					string[] tags = tagEditor.Tags.ToArray();
					this.OnFastInputTag_Reset(tags);
				}
				break;
		}
	}
	#endregion FastMultiSelect

	#region FastInputControl

	/// <summary>
	/// Bound to MouseDown, so any press inside the editor closes the parent's tags drop-down.
	/// </summary>
	private void OnFastInputClick(object sender, MouseEventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.HideTagsDropDown();
		}
	}

	/// <summary>
	/// Bound to Click and forwarded as InputTextComposition; the MouseDown overload above shares
	/// this name.
	/// </summary>
	private void OnFastInputClick(object sender, EventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputTextComposition(e);
		}
	}

	/// <summary>
	/// These handlers map editor events onto differently named parent calls: MouseClick goes to
	/// InputMouseDown, MouseDoubleClick to InputMouseUp, DoubleClick to InputTextChanged,
	/// MouseEnter to InputMouseMove and MouseHover to InputMouseEnter.
	/// </summary>
	private void OnFastInputMouseClick(object sender, MouseEventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputMouseDown(e);
		}
	}

	private void OnFastInputMouseDoubleClick(object sender, MouseEventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputMouseUp(e);
		}
	}

	private void OnFastInputDoubleClick(object sender, EventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputTextChanged(e);
		}
	}

	private void OnFastInputMouseEnter(object sender, EventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputMouseMove(e);
		}
	}

	private void OnFastInputMouseHover(object sender, EventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputMouseEnter(e);
		}
	}

	private void OnFastInputMouseLeave(object sender, EventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputMouseLeave(e);
		}
	}

	private void OnKeyDown(object sender, KeyEventArgs e)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.InputKeyDown(e);
		}
	}

	#endregion FastInputControl

	#endregion Inputs

	#endregion Events Handlers

	#region Public Methods

	/// <summary>
	/// Only the enabled state is passed to the control; no visual style is set here.
	/// </summary>
	public override void ApplyStyle()
	{
		if (this.Control != null)
		{
			this.Control.Enabled = this.IsEnabled;
		}
	}

	/// <summary>
	/// Tags are keyed by DisplayText. Any Add notification the Tags list raises for this call comes
	/// back through OnFastInputTags_CollectionChanged to the parent's SelectAutocompleteItem.
	/// </summary>
	public void AddTag(C1CheckListItem item)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.Tags.Add(item.DisplayText);
		}
	}

	/// <summary>
	/// Handlers are removed with fresh delegates, which works because delegates compare equal by
	/// target and method. The control is disposed last, and Control is cleared so later calls find
	/// no editor.
	/// </summary>
	public void Dispose()
	{
		var fastInput = this.TagEditor;
		if (fastInput != null)
		{
			fastInput.MouseDown -= new MouseEventHandler(this.OnFastInputClick);
			fastInput.Click -= new EventHandler(this.OnFastInputClick);
			fastInput.MouseClick -= new MouseEventHandler(this.OnFastInputMouseClick);
			fastInput.DoubleClick -= new EventHandler(this.OnFastInputDoubleClick);
			fastInput.MouseDoubleClick -= new MouseEventHandler(this.OnFastInputMouseDoubleClick);
			fastInput.MouseEnter -= new EventHandler(this.OnFastInputMouseEnter);
			fastInput.MouseHover -= new EventHandler(this.OnFastInputMouseHover);
			fastInput.MouseLeave -= new EventHandler(this.OnFastInputMouseLeave);
			fastInput.KeyDown -= new KeyEventHandler(this.OnKeyDown);

			fastInput.AutoCompleteRequested -= new TagActionHandler(this.OnAutoCompletePopupShowing);

			#region FastMultiSelect
			fastInput.Tags.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnFastInputTags_CollectionChanged);
			#endregion FastMultiSelect

			fastInput.Dispose();
			this.Control = null;
		}
	}

	public void Reflow()
	{
		var fastInput = this.TagEditor;
		if (fastInput != null)
		{
			fastInput.InvalidateElement();
		}
	}

	/// <summary>
	/// The Contains check makes removing a tag that is not shown a no-op; matching is by display
	/// text, so the first tag with that text is removed.
	/// </summary>
	public void RemoveTag(C1CheckListItem item)
	{
		var fastInput = this.TagEditor;
		if (fastInput != null && fastInput.Tags.Contains(item.DisplayText))
		{
			fastInput.Tags.Remove(item.DisplayText);
		}
	}

	/// <summary>
	/// Replaces every tag in one call with the items' display texts, in the given order.
	/// </summary>
	public void AddTags(C1CheckListItem[] items)
	{
		var fastInput = this.TagEditor;
		if (fastInput != null)
		{
			List<object> v = new List<object>();
			foreach (C1CheckListItem item in items)
			{
				v.Add(item.DisplayText);
			}
			fastInput.Tags.ReplaceAll(v);
		}
	}

	public void SetDisplayMode(DisplayMode s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.DisplayMode = s;
		}
	}

	public void SetHeaderFormat(string s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.HeaderFormat = s;
		}
	}

	public void SetMaxHeaderItems(int s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.MaxHeaderItems = s;
		}
	}

	public void SetPlaceholder(string s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.Placeholder = s;
		}
	}

	public void SetSeparator(string s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.Separator = s;
		}
	}

	public void SetShowRemoveButton(bool s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.ShowRemoveButton = s;
		}
	}

	public void SetTagWrap(bool s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.TagWrap = s;
		}
	}

	public void SetReadOnly(bool s)
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox != null)
		{
			tagBox.ReadOnly = s;
		}
	}

	/// <summary>
	/// Zeroes corners and padding of the editor's inner element for the normal, hot and disabled
	/// states; other states keep theirs, and nothing happens when GetElement finds no element.
	/// </summary>
	public void ClearStyleCorners()
	{
		var style = this.GetElement()?.Style;
		if (style == null) return;
		style.Corners = 0;
		style.Hot.Corners = 0;
		style.Disabled.Corners = 0;
		style.Padding = 0;
		style.Hot.Padding = 0;
		style.Disabled.Padding = 0;
	}

	/// <summary>
	/// The inner element is taken from the editor's first child control, which must be an XView;
	/// with no children or another control type the result is null.
	/// </summary>
	public Element GetElement()
	{
		C1TagEditor tagBox = this.TagEditor;
		if (tagBox == null || tagBox.Controls.Count == 0)
		{
			return null;
		}

		XView xView = tagBox.Controls[0] as XView;
		if (xView == null)
		{
			return null;
		}
		return xView.Element;
	}
	#endregion Public Methods

	#region Internal Properities

	internal C1TagEditor TagEditor
	{
		get { return this.Control as C1TagEditor; }
	}
	#endregion

	#region Private Properties

	private TagsElement myParent
	{
		get { return this.Parent as TagsElement; }
	}
	#endregion

	#region Private Methods

	/// <summary>
	/// Each handler attached here is removed again in Dispose, so the two lists must be kept in
	/// step.
	/// </summary>
	private Control ConstructInputControl()
	{
		var tagEditor = new TagEditorControl()
		{
			TabStop = false,
			BorderStyle = BorderStyle.None
		};

		#region FastMultiSelect
		tagEditor.AutoCompleteRequested += new TagActionHandler(this.OnAutoCompletePopupShowing);
		#endregion FastMultiSelect

		#region FastInput
		tagEditor.MouseDown += new MouseEventHandler(this.OnFastInputClick);
		tagEditor.Click += new EventHandler(this.OnFastInputClick);
		tagEditor.MouseClick += new MouseEventHandler(this.OnFastInputMouseClick);
		tagEditor.DoubleClick += new EventHandler(this.OnFastInputDoubleClick);
		tagEditor.MouseDoubleClick += new MouseEventHandler(this.OnFastInputMouseDoubleClick);
		tagEditor.MouseEnter += new EventHandler(this.OnFastInputMouseEnter);
		tagEditor.MouseHover += new EventHandler(this.OnFastInputMouseHover);
		tagEditor.MouseLeave += new EventHandler(this.OnFastInputMouseLeave);

		tagEditor.KeyDown += new KeyEventHandler(this.OnKeyDown);
		#endregion FastInput

		return tagEditor;
	}

	private void OnFastInputTag_Add(string tagValue)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.SelectAutocompleteItem(tagValue);
		}
	}

	private void OnFastInputTag_Remove(string tagValue)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.FilterDataSource(tagValue);
		}
	}

	private void OnFastInputTag_Replace(string oldValue, string newValue)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.UpdateSearchText(oldValue, newValue);
		}
	}

	private void OnFastInputTag_Reset(string[] tags)
	{
		TagsElement parent = this.myParent;
		if (parent != null)
		{
			parent.SelectItems(tags);
		}
	}

	#endregion Private Methods

	#region Internal Methods

	/// <summary>
	/// Writes the item's Value as text, not its DisplayText as AddTag does, into the tag at index;
	/// an index of -1 is skipped.
	/// </summary>
	internal void SetTagValue(C1CheckListItem item, int index)
	{
		C1TagEditor tagEditor = this.TagEditor;
		if (tagEditor != null && index > -1)
		{
			tagEditor.Tags[index] = item.Value.ToString();
		}
	}

	#endregion Internal Methods

	/// <summary>
	/// Theme notifications reach the base ThemeChanged only from inside ForceThemeChanged, which
	/// sets myForceTheme around the call; a direct NotifyThemeChanged call does nothing.
	/// </summary>
	private class TagEditorControl : C1TagEditor
	{
		private bool myForceTheme;

		public void ForceThemeChanged(object a)
		{
			this.myForceTheme = true;
			this.NotifyThemeChanged(a);
			this.myForceTheme = false;
		}

		public void NotifyThemeChanged(object a)
		{
			if (this.myForceTheme)
			{
				this.ThemeChanged(a);
			}
		}
	}
}
