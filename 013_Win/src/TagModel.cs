/*
 * Wraps a TagEditorModel, relays its property and tag-list notifications with itself as the
 * sender, and tracks an insertion position and an edited position for tag text entry.
 * AddingTagIndex and EditingTagIndex are kept mutually exclusive, with -1 meaning unused.
 * CommitTagText turns the typed text into an insert, a replace or a removal at whichever index is
 * set. Read-only properties expose the model's display settings, and Dispose detaches from the
 * model.
 */
using C1.Win.Input;
using System;
using System.ComponentModel;
using System.Collections.Specialized;

class TagModel : INotifyPropertyChanged, INotifyCollectionChanged, IDisposable
{
	#region Fields

	private TagEditorModel myModel;
	private int myAddingTagIndex;
	private int myEditingTagIndex;
	private bool showAutoCompleteMenu;
	// Set by TagHost while an assigned text replaces the tags.
	internal bool removingWhileAssign;

	#endregion Fields

	#region Constructor
	public TagModel(TagEditorModel model)
	{
		// Both indexes start at -1, so no commit or move does anything until one of them is set.
		this.myAddingTagIndex = -1;
		this.myEditingTagIndex = -1;
		this.myModel = model;
		this.myModel.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
		this.myModel.Tags.CollectionChanged += new NotifyCollectionChangedEventHandler(OnTagList_CollectionChanged);
	}

	#endregion Constructor

	#region Events

	public event TagActionHandler AutoCompleteRequested;

	#endregion Events

	#region Events Methods

	private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		this.OnPropertyChanged(e);
	}

	private void OnAutoCompletePopupShowing(TagCancelArgs e)
	{
		if (this.AutoCompleteRequested != null)
		{
			this.AutoCompleteRequested(this, e);
		}
	}

	#endregion Events Methods

	#region Event Handlers

	public event NotifyCollectionChangedEventHandler CollectionChanged;

	private void OnTagList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		OnCollectionChanged(e);
	}

	#endregion Event Handlers

	#region INotifyPropertyChanged

	public event PropertyChangedEventHandler PropertyChanged;

	#endregion INotifyPropertyChanged

	#region Public Methods

	/// <summary>
	/// With an insertion point set, it moves one place left; for example, 0 becomes -1 and ends
	/// insertion. Otherwise an edit at 3 becomes an insertion at 2, which also ends the edit.
	/// </summary>
	public void MoveTagIndexUp()
	{
		if (this.myAddingTagIndex > -1)
		{
			this.AddingTagIndex--;
		}
		else if (this.myEditingTagIndex > -1)
		{
			this.AddingTagIndex = this.myEditingTagIndex - 1;
		}
	}

	public void Dispose()
	{
		if (this.myModel != null)
		{
			this.myModel.PropertyChanged -= new PropertyChangedEventHandler(OnModelPropertyChanged);
			this.myModel.Tags.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnTagList_CollectionChanged);
		}
	}

	/// <summary>
	/// Subscribers may mark the args handled; when none does, the request is canceled and marked
	/// handled here.
	/// </summary>
	public void HandleAutoComplete(TagCancelArgs e)
	{
		this.OnAutoCompletePopupShowing(e);
		if (!e.Handled)
		{
			e.Cancel = true;
			e.Handled = true;
		}
	}

	/// <summary>
	/// Mirrors MoveTagIndexUp: an insertion at 2 moves to 3, and an edit at 3 becomes an insertion
	/// at 4.
	/// </summary>
	public void MoveTagIndexDown()
	{
		if (this.myAddingTagIndex > -1)
		{
			this.AddingTagIndex++;
		}
		else if (this.myEditingTagIndex > -1)
		{
			this.AddingTagIndex = this.myEditingTagIndex + 1;
		}
	}

	/// <summary>
	/// Null or empty text adds nothing while inserting; while editing, it removes the edited tag.
	/// </summary>
	public void CommitTagText(string tagValue)
	{
		if (this.myAddingTagIndex > -1)
		{
			if (!string.IsNullOrEmpty(tagValue))
			{
				this.myModel.Tags.Insert(this.myAddingTagIndex, tagValue);
			}
		}
		else if (this.myEditingTagIndex > -1)
		{
			if (!string.IsNullOrEmpty(tagValue))
			{
				NotifyCollectionChangedEventArgs e;

				// Unchanged text still raises a Replace notification with the same old and new
				// value, so listeners see the commit. For example, committing "x" over "x" at
				// index 1 sends Replace("x", "x", 1) without touching the list.
				if (this.myModel.Tags[this.myEditingTagIndex].ToString() != tagValue)
				{
					this.myModel.Tags[this.myEditingTagIndex] = tagValue;
				}
				else
				{
					e = new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Replace,
						this.myModel.Tags[this.myEditingTagIndex],
						tagValue,
						this.myEditingTagIndex
					);
					this.OnCollectionChanged(e);
				}
			}
			else
			{
				this.myModel.Tags.RemoveAt(this.myEditingTagIndex);
			}
		}
	}

	public void Refresh()
	{
		this.myModel.RefreshTags();
	}

	public void InsertTag(int index, string tagValue)
	{
		this.myModel.Tags.Insert(index, tagValue);
	}

	/// <summary>
	/// Removes only when index is below Count; an index past the end is ignored.
	/// </summary>
	public void RemoveTagAt(int index)
	{
		if (this.myModel.Tags.Count > index)
		{
			this.myModel.Tags.RemoveAt(index);
		}
	}

	public void SetTagAt(int index, string tagValue)
	{
		this.myModel.Tags[index] = tagValue;
	}

	public void SetTags(string[] tag)
	{
		this.myModel.Tags.ReplaceAll(tag);
	}

	#endregion Public Methods

	#region Internal Properties

	/// <summary>
	/// Reads and writes the showAutoCompleteMenu field directly.
	/// </summary>
	internal bool AutoCompleteSuppressed
	{
		get
		{
			return this.showAutoCompleteMenu;
		}
		set
		{
			this.showAutoCompleteMenu = value;
		}
	}

	#endregion Internal Properties

	#region Private Methods

	private void OnPropertyChanged(PropertyChangedEventArgs e)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, e);
		}
	}

	private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
	{
		if (this.CollectionChanged != null)
		{
			this.CollectionChanged(this, e);
		}
	}

	private void RelayPropertyChanged(string propName)
	{
		this.OnPropertyChanged(new PropertyChangedEventArgs(propName));
	}

	#endregion Private Methods

	#region Public Properties

	#region Editing Tag Indexes

	public int AddingTagIndex
	{
		get
		{
			return this.myAddingTagIndex;
		}
		set
		{
			// Setting a non -1 value clears EditingTagIndex first, so listeners get the
			// EditingTagIndex change before the AddingTagIndex one. Clearing to -1 does not call
			// back, which ends the mutual reset.
			if (this.myAddingTagIndex != value)
			{
				this.myAddingTagIndex = value;
				if (value != -1)
				{
					this.EditingTagIndex = -1;
				}
				RelayPropertyChanged("AddingTagIndex");
			}
		}
	}

	public int EditingTagIndex
	{
		get
		{
			return this.myEditingTagIndex;
		}
		// Same rule in reverse: a non -1 edit index resets AddingTagIndex to -1 before
		// EditingTagIndex is announced.
		set
		{
			if (this.myEditingTagIndex != value)
			{
				this.myEditingTagIndex = value;
				if (value != -1)
				{
					this.AddingTagIndex = -1;
				}
				RelayPropertyChanged("EditingTagIndex");
			}
		}
	}

	#endregion Editing Tag Indexes

	#region DisplayMode

	public DisplayMode DisplayStyle
	{
		get
		{
			return this.myModel.DisplayMode;
		}
	}
	#endregion

	#region HeaderFormat

	public string HeaderFormat
	{
		get
		{
			return this.myModel.HeaderFormat;
		}
	}
	#endregion

	#region MaxHeaderItems

	public int MaxHeaderItems
	{
		get
		{
			return this.myModel.MaxHeaderItems;
		}
	}
	#endregion

	#region Placeholder

	public string Placeholder
	{
		get
		{
			return this.myModel.Placeholder;
		}
	}
	#endregion

	#region Separator

	public string Separator
	{
		get
		{
			return this.myModel.Separator;
		}
	}

	#endregion

	#region ShowRemoveButton

	public bool RemoveButtonVisible
	{
		get
		{
			return this.myModel.ShowRemoveButton;
		}
	}
	#endregion

	#region TagList

	/// <summary>
	/// Returns a new array on each call, so changes to it do not reach the model.
	/// </summary>
	public string[] TagNames
	{
		get
		{
			return this.myModel.Tags.ToArray();
		}
	}
	#endregion

	#region TagWrap

	public bool TagWrapping
	{
		get
		{
			return this.myModel.TagWrap;
		}
	}
	#endregion

	#region ReadOnly

	public bool IsReadOnly
	{
		get
		{
			return this.myModel.ReadOnly;
		}
	}
	#endregion	

	#endregion Public Properties
}
