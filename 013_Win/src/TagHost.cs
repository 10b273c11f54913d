/*
 * Shows a TagModel's tags in one of two modes: as separate tag panels with an inline text tag in
 * Tag mode, or as one text box of separator-joined text in Text mode. The model's
 * CollectionChanged and PropertyChanged events drive every change to the child elements. These
 * changes add, remove or replace panels, move the text tag to AddingTagIndex or EditingTagIndex,
 * show a placeholder when the model is empty, and collapse the panels into a count header past
 * MaxHeaderItems. User actions go back through the model's setters and the parent C1TagEditor.
 * Child positions and data indexes differ, because the text tag, header and placeholder sit among
 * the panels.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using C1.Framework;
using C1.Win.Input;
using C1.Win.Input.Theme.MultiSelect;

using C1.Win.Input.Base;

/// <summary>
/// IDisposable here unhooks the handlers attached to the model in the constructor and to the text
/// tag's control, so the host stops reacting to model events once disposed.
/// </summary>
internal class TagHost : FlowPanel, IDisposable
{
	#region ** fields
	/// <summary>
	/// The single text tag used both for typing a new tag and for editing an existing one. It is
	/// created by createAndInitTextBox and removed by removeTextBox, and it is null while the
	/// placeholder is shown.
	/// </summary>
	private TextTagElement _textBox;
	/// <summary>
	/// Count header shown instead of tag panels while the tag count exceeds MaxHeaderItems. While
	/// it is set, the add, remove and replace handlers leave individual panels alone.
	/// </summary>
	private CountHeaderElement _headerTag;
	/// <summary>
	/// Shown only while no text tag exists; addPlaceHolder never adds a second one.
	/// </summary>
	private PlaceholderElement _placeHolderTag;
	/// <summary>
	/// Backing value of IsHidden, combined with mode, read-only state and AddingTagIndex in
	/// UpdateTextBoxState.
	/// </summary>
	private bool _tagEditorCollapsed;
	/// <summary>
	/// Text of the tag that was swapped for the text tag by replaceTextbox. RestorePendingText
	/// writes it back, and addTextBox clears it.
	/// </summary>
	private string _oldTagEditorValue = string.Empty;
	private TagModel _listCore;
	/// <summary>
	/// Theme provider handed to every element this host creates, and the source of TagEditorStyle.
	/// </summary>
	private TagEditorThemeProvider _disabledStyle;
	/// <summary>
	/// True while borders are suppressed by ApplyBorderless. ApplyStyle checks it to re-suppress
	/// them after reapplying the common style, which would otherwise bring the borders back.
	/// </summary>
	private bool _inited;
	/// <summary>
	/// Text that ApplyTagText last diffed against. It is reset whenever a new text tag is created,
	/// so the next diff starts from that tag's initial text.
	/// </summary>
	private string _lastupdate = string.Empty;
	/// <summary>
	/// Lets the first text tag built by the parameterless createAndInitTextBox request focus even
	/// when focus is elsewhere; later ones request it only when focus is already inside.
	/// </summary>
	private bool _shouldInitControl = true;
	/// <summary>
	/// Set when Leave arrives while the text control still reports focus, so the following
	/// LostFocus reruns HandleTextBoxLeave; cleared after each LostFocus.
	/// </summary>
	private bool _lostFocus;
	#endregion ** fields

	#region ** properties
	internal TextTagElement ActiveTextTag
	{
		get { return _textBox; }
	}
	#endregion

	#region ** constructor

	/// <summary>
	/// The placeholder is added before any text tag exists, so an empty host shows it from the
	/// start.
	/// </summary>
	public TagHost(TagModel listCore, TagEditorThemeProvider disabledStyle)
		: base()
	{
		_disabledStyle = disabledStyle;
		_listCore = listCore;
		_listCore.CollectionChanged += new NotifyCollectionChangedEventHandler(core_CollectionChanged);
		_listCore.PropertyChanged += new PropertyChangedEventHandler(core_PropertyChanged);
		this.addPlaceHolder(_listCore.Placeholder);

		// Lets HitTest return the panel itself, which HandleClick uses to tell a click on empty
		// space from a click on a child.
		this.HitTestable = true;
		ApplyStyle();
	}
	#endregion ** constructor

	#region ** public properties
	/// <summary>
	/// Gets or sets a value that indicates whether the text tag is hidden.
	/// </summary>
	public bool IsHidden
	{
		get
		{
			return _tagEditorCollapsed;
		}
		set
		{
			_tagEditorCollapsed = value;
			// Visibility is recomputed at once, so hiding takes effect without waiting for a model
			// event.
			UpdateTextBoxState();
		}
	}

	/// <summary>
	/// Gets the display mode of the <see cref="C1.Win.Input.C1TagEditor"/>.
	/// </summary>
	public DisplayMode Mode
	{
		get { return _listCore.DisplayStyle; }
	}

	/// <summary>
	/// Gets the header tag text format string.
	/// </summary>
	public string HeaderFormat
	{
		get
		{
			return _listCore.HeaderFormat;
		}
	}

	/// <summary>
	/// Gets the maximum number of tags to display before the header is shown.
	/// </summary>
	public int MaxHeaderItems
	{
		get
		{
			return _listCore.MaxHeaderItems;
		}
	}

	/// <summary>
	/// Gets the separator between tags.
	/// </summary>
	public string Separator
	{
		get { return _listCore.Separator; }
	}

	/// <summary>
	/// Gets or sets the text associated with this control.
	/// </summary>
	public string TagText
	{
		get
		{
			// In Tag mode the text is composed from the model's tags plus whatever the text tag
			// holds at its adding or editing position; in Text mode it is the text box content as
			// typed.
			if (Mode == DisplayMode.Tag)
			{
				return convertTagsToText();
			}
			else
			{
				if (_textBox == null)
					return string.Empty;
				else
					return _textBox.EditText;
			}
		}
		set
		{
			if (Mode == DisplayMode.Tag)
			{
				// Completed tags go to the model, and an unfinished trailing piece stays in the
				// text tag (see convertTextToTags).
				convertTextToTags(value);
			}
			else
			{
				if (_textBox == null)
					_listCore.AddingTagIndex = 0; // set this property will trigger the code to init TextBox

				_textBox.EditText = value;
			}
		}
	}
	#endregion

	#region ** public methods

	/// <summary>
	/// Validates whether the specified tag is acceptable or not.
	/// </summary>
	/// <param name="tag">The tag to be validated.</param>
	/// <returns>True if the specified tag is acceptable, false otherwise.</returns>
	public bool ValidateTag(string tag)
	{
		// Null or empty input counts as valid, as does any tag when the host is not inside a
		// C1TagEditor; otherwise the editor decides. So TryAddTag(string.Empty) always passes
		// validation.
		if (!string.IsNullOrEmpty(tag))
		{
			C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
			if (tagEditor != null)
				return tagEditor.IsTagAvailable(tag);
		}
		return true;
	}

	/// <summary>
	/// Dispose.
	/// </summary>
	public void Dispose()
	{
		// Unhooks the same handlers createAndInitTextBox attached; new delegate instances remove
		// them because delegates compare equal by target and method.
		if (_textBox != null)
		{
			_textBox.AutoCompleting -= new TagActionHandler(textBox_TextChanged);
			_textBox.TagTextChanged -= new EventHandler(textBox_DeleteKeyDown);
			C1TextBox textBox = _textBox.Control as C1TextBox;
			textBox.Leave -= new EventHandler(textBox_Leave);
			textBox.LostFocus -= new EventHandler(textBox_LostFocus);
			textBox.Enter -= new EventHandler(textBox_Enter);
			_textBox.Dispose();
			_textBox = null;
		}
		if (_listCore != null)
		{
			// Detaching from the model drops the model's references to this host's handlers.
			_listCore.CollectionChanged -= new NotifyCollectionChangedEventHandler(core_CollectionChanged);
			_listCore.PropertyChanged -= new PropertyChangedEventHandler(core_PropertyChanged);
		}
	}

	/// <summary>
	/// Passes the specified tag to the tag editor.
	/// </summary>
	/// <param name="tag"></param>
	public void CommitTag(string tag)
	{
		// Unlike TryAddTag, the tag is neither validated nor formatted here; the editor's
		// AddTagText receives it as given.
		C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
		if (tagEditor != null)
		{
			tagEditor.AddTagText(tag);
		}
	}

	/// <summary>
	/// Commits the text being edited as a tag.
	/// </summary>
	public void CommitEditingText()
	{
		if (_textBox != null)
		{
			// If the typed text is rejected, an empty string is committed instead, and that always
			// passes ValidateTag. So whenever a text tag exists, CommitTagText is called once; for
			// example, rejected "x" becomes CommitTagText("").
			if (!TryAddTag(_textBox.EditText))
				TryAddTag(string.Empty);
		}
	}

	/// <summary>
	/// Forwards a key press to the tag editor.
	/// </summary>
	/// <param name="e"></param>
	public void ForwardKeyDown(KeyEventArgs e)
	{
		C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
		if (tagEditor != null)
		{
			// Has no effect when the host is not inside a C1TagEditor.
			tagEditor.ProcessKeyDown(e);
		}
	}

	/// <summary>
	/// On Mouse Down.
	/// </summary>
	/// <param name="e"></param>
	public void ForwardMouseDown(MouseEventArgs e)
	{
		C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
		if (tagEditor != null)
		{
			tagEditor.RaiseMouseDown(e);
		}
	}

	/// <summary>
	/// MouseDoubleClick.
	/// </summary>
	/// <param name="e"></param>
	public override void OnDoubleClick(EventArgs e)
	{
		base.OnDoubleClick(e);
		// The cursor's screen position is turned into panel coordinates so that a double-click on
		// a gap goes through the same hit logic as HandleClick.
		Point mousePos = this.PointToClient(Control.MousePosition);

		this.HandleClick(mousePos);
	}

	/// <summary>
	/// Adds the specified tag if it is valid.
	/// </summary>
	/// <param name="tag"></param>
	public bool TryAddTag(string tag)
	{
		// Validation runs before formatting, so the editor's FormatTagText only ever sees accepted
		// text; the model is left untouched when false is returned.
		if (ValidateTag(tag))
		{
			tag = ApplyWildCardOnTag(tag);
			_listCore.CommitTagText(tag);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Update content generated by string format.
	/// </summary>
	public void ApplyTagText(string inputValue)
	{
		// Both the previous and the new text are split on the separator with empty pieces dropped.
		// A last piece not followed by a separator is still being typed, so it is cut off. With
		// separator ",", "a,b,c" gives [a,b] and "a,b," gives [a,b].
		string[] tags = _lastupdate.Split(new string[] { _listCore.Separator }, StringSplitOptions.RemoveEmptyEntries);
		if (!string.IsNullOrEmpty(_lastupdate) && !_lastupdate.EndsWith(_listCore.Separator))
			Array.Resize<string>(ref tags, tags.Length - 1);
		string[] inputTags = inputValue.Split(new string[] { _listCore.Separator }, StringSplitOptions.RemoveEmptyEntries);
		if (!string.IsNullOrEmpty(inputValue) && !inputValue.EndsWith(_listCore.Separator))
			Array.Resize<string>(ref inputTags, inputTags.Length - 1);
		// With equal counts, a single tag changed at the same position becomes one SetTagAt. For
		// example, "a,b," to "a,x," yields added [(1,x)] and removed [(1,b)], so SetTagAt(1, "x")
		// runs.
		if (tags.Length == inputTags.Length)
		{
			List<KeyValuePair<int, string>> addedTags = getUpdateItems(inputTags, tags);
			List<KeyValuePair<int, string>> removedTags = getUpdateItems(tags, inputTags);
			// replace
			if (addedTags.Count == 1 && removedTags.Count == 1)
			{
				if (addedTags[0].Key == removedTags[0].Key)
					_listCore.SetTagAt(addedTags[0].Key, addedTags[0].Value);
				else
					_listCore.SetTags(inputTags); // reset
			}
			else
			{
				// Any other same-count change resets all tags. A reorder such as [a,b] to [b,a]
				// has no added or removed items by membership, so it also lands here.
				_listCore.SetTags(inputTags); // reset
			}
		}
		else if (tags.Length - 1 == inputTags.Length)
		{
			List<KeyValuePair<int, string>> addedTags = getUpdateItems(inputTags, tags);
			List<KeyValuePair<int, string>> removedTags = getUpdateItems(tags, inputTags);
			if (addedTags.Count == 1 && removedTags.Count == 0)
			{
				_listCore.InsertTag(addedTags[0].Key, addedTags[0].Value);
			}
			else
			{
				_listCore.SetTags(inputTags); // reset
			}
		}
		else if (tags.Length == inputTags.Length - 1)
		{
			List<KeyValuePair<int, string>> addedTags = getUpdateItems(inputTags, tags);
			List<KeyValuePair<int, string>> removedTags = getUpdateItems(tags, inputTags);
			if (addedTags.Count == 0 && removedTags.Count == 1)
			{
				_listCore.RemoveTagAt(removedTags[0].Key);
			}
			else
			{
				_listCore.SetTags(inputTags); // reset
			}
		}
		else
		{
			// Counts that differ by more than one always reset the whole tag list.
			_listCore.SetTags(inputTags); // reset
		}
		// Stored so that the next call diffs against this input.
		_lastupdate = inputValue;
	}

	/// <summary>
	/// Removes the tag placed just before the text tag.
	/// </summary>
	public void RemoveLastTag()
	{
		// The tag to remove sits just before the first text tag, and the child index is passed on
		// as the data index. With children [tag0, tag1, text], tag 1 is removed; with no text tag
		// the loop ends at Count and the last child's index is used; with a text tag first the
		// index becomes -1 and nothing happens.
		ElementList children = this.Children;
		int assumedIndex = 0;
		while (assumedIndex < children.Count && !(children[assumedIndex] is TextTagElement))
			assumedIndex++;
		assumedIndex--;
		if (assumedIndex >= 0 && !_listCore.IsReadOnly)
			_listCore.RemoveTagAt(assumedIndex);
	}

	public void RemoveTagItem(TagItemPanel element)
	{
		// Pending text is committed before the index is looked up, since committing can change the
		// children.
		this.CommitEditingText();
		int index = this.Children.IndexOf(element);
		// Converts the panel's child position to a data index by counting the panels before it;
		// with children [tag0, text, tag1], removing tag1 (child 2) removes data index 1.
		int removeIndex = getDataIndex(index);
		if (!_listCore.IsReadOnly)
			_listCore.RemoveTagAt(removeIndex);
	}

	public void EditTagItem(TagItemPanel te)
	{
		this.CommitEditingText();
		if (!_listCore.IsReadOnly)
		{
			// Setting EditingTagIndex makes core_PropertyChanged swap this panel for the text tag
			// through replaceTextbox.
			setEditingIndex(this.Children.IndexOf(te));
		}
	}

	/// <summary>
	/// Rebuilds the text with the tag at the specified position completed.
	/// </summary>
	public string BuildTagText(string text, int position)
	{
		// Null or empty text, or a position past the end, returns the text unchanged. Otherwise
		// the separator-bounded piece at the position is trimmed, formatted and spliced between
		// the text before and after it. When nothing follows, a separator is appended to a
		// non-empty tag, which completes it.
		if (!string.IsNullOrEmpty(text) && position <= text.Length)
		{
			string currentTag = StringSlicer.SubstringBetween(text, this.Separator, position, 0);
			string tag = this.ApplyWildCardOnTag(currentTag.Trim());
			string before = StringSlicer.SubstringBefore(text, this.Separator, position);
			string after = StringSlicer.SubstringAfter(text, this.Separator, position, 0);
			if (after.Length > 0)
			{
				text = string.Concat(before, tag, after);
			}
			else if (before.Length > 0 && !string.IsNullOrEmpty(tag))
			{
				text = string.Concat(before, tag, this.Separator);
			}
			else if (!string.IsNullOrEmpty(tag))
			{
				text = string.Concat(tag, this.Separator);
			}
		}
		return text;
	}

	protected override void LayoutChildren(Graphics g)
	{
		// The left and top content offsets are doubled below, so the right and bottom padding are
		// taken to equal them.
		int paddingX = this.ContentBounds.X;
		int paddingY = this.ContentBounds.Y;
		if (_textBox != null)
		{
			// The text tag is shrunk back to 100x20 before base layout, so its earlier stretched
			// width does not push the flow; resetLayout stretches it again afterwards.
			_textBox.Size = _defaultSize;
		}
		base.LayoutChildren(g);
		C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
		if (tagEditor == null)
			return;

		// When the editor has a fixed size, only the text tag is stretched; in Text mode with
		// wrapping it also fills the content height.
		if (!tagEditor.AutoSize)
		{
			resetLayout();
			if (this.Mode == DisplayMode.Text && _listCore.TagWrapping && _textBox != null)
			{
				_textBox.Height = this.ContentBounds.Height;
			}
			return;
		}

		ElementList children = this.Children;
		// Without wrapping, the editor becomes the sum of child widths and the tallest child
		// height plus padding. For example, widths 40, 60 and 100 with heights 20, 22 and 20 and
		// padding 2 give 204 by 26.
		if (!this.Wrapping)
		{
			if (children.Count > 0)
			{
				int height = 0;
				int width = 0;
				foreach (Element child in children)
				{
					height = Math.Max(height, child.Bounds.Height);
					width += child.Bounds.Width;
				}
				height += paddingY * 2;
				width += paddingX * 2;
				// A lone empty text tag, or a placeholder with empty text, falls back to the
				// 100-pixel default width, padding not added.
				if (children.Count == 1 && _textBox != null && string.IsNullOrEmpty(_textBox.EditText))
				{
					width = _defaultSize.Width;
				}
				if (_placeHolderTag != null && string.IsNullOrEmpty(_placeHolderTag.Text))
				{
					width = _defaultSize.Width;
				}
				tagEditor.Width = width;
				tagEditor.Height = height;
			}
		}
		else
		{
			// With wrapping, only the height is set. Walking back from the last child, all
			// children whose bottom reaches the current top row are scanned to find the lowest
			// bottom. For example, last-row children at Y 30 with heights 20 and 24 give 54 plus
			// the bottom padding.
			resetLayout();
			if (children.Count > 0)
			{
				Element topElement = children[children.Count - 1];
				Element bottomElement = children[children.Count - 1];
				int i = children.Count - 2;
				while (i >= 0 && children[i].Location.Y + children[i].Height >= topElement.Location.Y)
				{
					if (children[i].Location.Y + children[i].Height >= bottomElement.Location.Y + bottomElement.Height)
					{
						bottomElement = children[i];
					}
					if (children[i].Location.Y < topElement.Location.Y)
					{
						topElement = children[i];
					}
					i--;
				}
				tagEditor.Height = bottomElement.Location.Y + bottomElement.Height + paddingY;
			}
		}
	}

	internal void SelectAddingOnEmpty()
	{
		// Acts only while the model is empty and the placeholder is shown; AddingTagIndex 0 makes
		// core_PropertyChanged replace the placeholder with a text tag.
		if (_listCore.TagNames.Length == 0 && _placeHolderTag != null)
		{
			_listCore.AddingTagIndex = 0;
		}
	}

	internal void HandleTextBoxLeave()
	{
		// Leave can arrive while the control still holds focus; the check is then deferred to the
		// next LostFocus through _lostFocus.
		if (this.ActiveTextTag != null && this.ActiveTextTag.Control != null && this.ActiveTextTag.Control.Focused)
		{
			_lostFocus = true;
			return;
		}

		// With no tags and nothing typed, AddingTagIndex -1 makes core_PropertyChanged remove the
		// text tag and restore the placeholder.
		if (_listCore.TagNames.Length == 0 && _textBox != null && String.IsNullOrEmpty(_textBox.EditText))
		{
			_listCore.AddingTagIndex = -1;
		}
	}

	internal void FocusTextTag()
	{
		if (_textBox != null)
		{
			// Only marks a pending request on the element; unlike FocusTextBox, it does not call
			// Focus here.
			_textBox.FocusPending = true;
		}
	}

	internal void FocusTextBox()
	{
		if (_textBox != null)
		{
			// When the panel is dirty, the text tag is told its text changed before focus moves to
			// the control.
			if (IsDirty)
			{
				_textBox.MarkTextChanged();
			}

			C1TextBox textBox = _textBox.Control as C1TextBox;
			if (textBox != null)
			{
				textBox.Focus();
				textBox.Select();
			}
		}
	}

	internal void RestorePendingText()
	{
		if (_textBox != null)
		{
			C1TextBox textBox = _textBox.Control as C1TextBox;
			if (textBox != null)
			{
				// Writes the saved text straight into the control's Text rather than EditText,
				// then selects all of it.
				textBox.Text = _oldTagEditorValue;
				textBox.Select(0, textBox.Text.Length);
			}
		}
	}

	/// <summary>
	/// Check whether is focued.
	/// </summary>
	/// <returns></returns>
	internal bool IsFocusWithin()
	{
		C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
		if (tagEditor == null)
		{
			return false;
		}

		// When the editor belongs to a C1MultiSelect, focus anywhere inside that owner counts as
		// focus within.
		C1MultiSelect listSelect = tagEditor.GetOwnerMultiSelect();
		if (listSelect != null)
		{
			return listSelect.ContainsFocus;
		}

		return tagEditor.ContainsFocus;
	}
	#endregion

	#region ** private method

	/// <summary>
	/// Lets the parent editor's FormatTagText reshape a tag; null, empty text or a host outside a
	/// C1TagEditor returns the input unchanged.
	/// </summary>
	string ApplyWildCardOnTag(string tag)
	{
		if (!string.IsNullOrEmpty(tag))
		{
			C1TagEditor tagEditor = this.HostControl.Parent as C1TagEditor;
			if (tagEditor != null)
			{
				return tagEditor.FormatTagText(tag);
			}
		}
		return tag;
	}

	private void textBox_Enter(object sender, EventArgs e)
	{
		// Entering with no tags keeps AddingTagIndex at 0 and focuses the text box (see
		// updateTagEditorValue).
		this.updateTagEditorValue();
	}
	private void textBox_Leave(object sender, EventArgs e)
	{
		this.HandleTextBoxLeave();
	}

	private void textBox_LostFocus(object sender, EventArgs e)
	{
		if (_lostFocus)
		{
			this.HandleTextBoxLeave();
		}
		// Cleared on every LostFocus, so one deferred Leave check is honoured only once.
		_lostFocus = false;
	}

	private void core_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				// showTagsPartly runs first and may create the header and drop all panels. For
				// example, a third tag with MaxHeaderItems 2 shows the header, and no panel is
				// added.
				if (this.Mode == DisplayMode.Tag)
				{
					showTagsPartly(_listCore.TagNames.Length);
					if (_headerTag == null)
					{
						int itemIndex = e.NewStartingIndex;
						addTag(itemIndex, _listCore.TagNames[itemIndex]);
						// After a panel is inserted, the text tag is moved to the end of the tags.
						_listCore.AddingTagIndex = _listCore.TagNames.Length;
					}
				}
				else
				{
					// Text mode makes sure the text box exists, rewrites its text with change
					// events detached, and then cancels any pending autocomplete.
					if (_textBox == null)
						_listCore.AddingTagIndex = _listCore.TagNames.Length;
					updateTextBoxValue(false);
					notifyTextCanceled();
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				if (this.Mode == DisplayMode.Tag)
				{
					if (_headerTag == null)
					{
						int itemIndex = e.OldStartingIndex;
						removeTag(itemIndex);
						// A removal before the adding position calls MoveTagIndexUp; otherwise a
						// removal at or before the edited tag sets the adding position to the
						// editing index.
						if (itemIndex < _listCore.AddingTagIndex)
							_listCore.MoveTagIndexUp();
						else if (itemIndex <= _listCore.EditingTagIndex)
							_listCore.AddingTagIndex = _listCore.EditingTagIndex;
					}
					showTagsPartly(_listCore.TagNames.Length);
				}
				else
				{
					updateTextBoxValue(false);
				}
				// Once the model is empty, the text tag either stays focused at index 0 or gives
				// way to the placeholder, depending on focus.
				this.updateTagEditorValue();
				break;
			case NotifyCollectionChangedAction.Replace:
				if (this.Mode == DisplayMode.Tag)
				{
					if (_headerTag == null)
					{
						int itemIndex = e.OldStartingIndex;
						replaceTag(itemIndex, _listCore.TagNames[itemIndex]);
						// Once the replaced tag's panel is back, an active edit is followed by
						// MoveTagIndexDown.
						if (_listCore.EditingTagIndex > -1)
							_listCore.MoveTagIndexDown();
					}
				}
				else
				{
					// Passing true keeps change notifications attached while the text is
					// rewritten.
					updateTextBoxValue(true);
				}
				break;
			case NotifyCollectionChangedAction.Reset:
				if (this.Mode == DisplayMode.Tag)
				{
					// Reset rebuilds every panel from the model, then checks whether the header is
					// needed.
					rebuildTags();
					showTagsPartly(_listCore.TagNames.Length);
				}
				else
				{
					// Setting AddingTagIndex creates the text box when it is missing, so
					// updateTextBoxValue has something to write to.
					if (_textBox == null)
						_listCore.AddingTagIndex = 0;
					updateTextBoxValue(true);
				}
				break;
		}

		// Every collection change can move AddingTagIndex, so visibility is recomputed after each
		// one.
		this.UpdateTextBoxState();
	}

	private void updateTextBoxReadOnly()
	{
		if (_textBox != null)
		{
			_textBox.ReadOnly = _listCore.IsReadOnly;
		}
	}

	private void core_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
			case "ReadOnly":
				this.updateTextBoxReadOnly();
				break;
			case "DisplayMode":
				updateDisplayMode(_listCore.DisplayStyle);
				this.UpdateTextBoxState();
				break;
			case "HeaderFormat":
				resetHeaderTagValue(_listCore.HeaderFormat);
				break;
			case "MaxHeaderItems":
				resetHeaderItemMaximum(_listCore.MaxHeaderItems);
				break;
			case "Placeholder":
				resetPlaceHolderValue(_listCore.Placeholder);
				break;
			// A non-negative value moves the text tag to that child position after removing any
			// placeholder; the value is used as a child position directly, so with a header at
			// child 0, index 1 lands after it.
			case "AddingTagIndex":
				if (_listCore.AddingTagIndex > -1)
				{
					removePlaceHolder();
					addTextBox(_listCore.AddingTagIndex);
				}
				else
				{
					// A negative value with no edit active restores the placeholder only when the
					// model is empty; during an edit the adding text tag is removed.
					if (_listCore.EditingTagIndex == -1)
					{
						if (_listCore.TagNames.Length == 0)
						{
							removeTextBox();
							addPlaceHolder(_listCore.Placeholder);
						}
					}
					else
					{
						removeTextBox();
					}
				}
				this.updateTextBoxReadOnly();
				break;
			case "EditingTagIndex":
				// A non-negative index swaps that tag's panel for a text tag holding its text; -1
				// restores the placeholder only if no tags remain.
				if (_listCore.EditingTagIndex > -1)
				{
					replaceTextbox(_listCore.EditingTagIndex);
				}
				else
				{
					if (_listCore.TagNames.Length == 0)
					{
						removeTextBox();
						addPlaceHolder(_listCore.Placeholder);
					}
				}
				this.updateTextBoxReadOnly();
				break;
			case "ShowRemoveButton":
				resetCloseButtonVisibility(_listCore.RemoveButtonVisible);
				break;
			case "DataSource":
			case "DisplayMemberPath":
				// The model refresh can raise collection events, which rebuild the elements
				// through core_CollectionChanged.
				_listCore.Refresh();
				break;
			case "TagWrap":
				updateTagWrap(_listCore.TagWrapping);
				break;
			case "Separator":
				// Only Text mode text needs rejoining, since Tag mode panels hold one tag each.
				if (this.Mode == DisplayMode.Text)
				{
					ReBuildText();
				}
				break;
		}
	}

	private void resetLayout()
	{
		ElementList children = this.Children;
		if (_textBox != null)
		{
			// Stretching applies only when the text tag is the last child, so it fills the rest of
			// its row.
			int index = children.IndexOf(_textBox);
			if (index > -1 && index == children.Count - 1)
			{
				if (this.RightToLeft)
				{
					// In right-to-left layout the tag moves to the content's left edge and widens
					// by its old X; for example, X 80 and width 100 become width 180.
					int x = _textBox.Location.X;
					if (x > 0)
					{
						_textBox.Width = Math.Max(x + _textBox.Width, _textBox.Width);
						_textBox.Location = new Point(this.ContentBounds.X, _textBox.Location.Y);
					}
				}
				else
				{
					// Left-to-right, the width grows to the remaining content width but never
					// shrinks; for example, content width 300 and X 120 widen 100 to 180.
					_textBox.Width = Math.Max(this.ContentBounds.Width - _textBox.Location.X, _textBox.Width);
				}
			}
		}
	}

	/// <summary>
	/// Compares two tags equal or not equal.
	/// </summary>
	/// <param name="srcTags"></param>
	/// <param name="destTags"></param>
	/// <returns></returns>
	private static bool EqualTags(string[] srcTags, string[] destTags)
	{
		// Arrays are equal only with the same length and ordinally equal strings at each position.
		if (srcTags.Length != destTags.Length)
			return false;

		for (int i = 0; i < srcTags.Length; i++)
		{
			if (srcTags[i] != destTags[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Updates the visibility of the text tag.
	/// </summary>
	void UpdateTextBoxState()
	{
		if (_textBox != null)
		{
			// Visible unless collapsed in Tag mode with AddingTagIndex above 0, or read-only in
			// Tag mode with AddingTagIndex above 0. For example, collapsed in Tag mode at index 3
			// hides it, while index 0 keeps it visible.
			_textBox.Visible = (!_tagEditorCollapsed || _listCore.AddingTagIndex <= 0 || this.Mode == DisplayMode.Text) &&
								(this.Mode != DisplayMode.Tag || _listCore.AddingTagIndex <= 0 || !_listCore.IsReadOnly);
		}
	}

	TagEditorStyles TagEditorStyle
	{
		get
		{
			// Is null when the provider's current style is not TagEditorStyles, and ApplyStyle
			// reads through it.
			return _disabledStyle.CurrentStyle as TagEditorStyles;
		}
	}

	internal void ApplyStyle()
	{
		if (this.Style == null)
			this.Style = new Style();

		// The common style is reapplied first, so the borderless override below has to follow it.
		TagEditorStyle.Common.ApplyToStyle(this.Style);

		if (_inited)
		{
			ApplyBorderless();
		}

		if (_headerTag != null)
		{
			_headerTag.Init();
		}

		if (_placeHolderTag != null)
		{
			_placeHolderTag.ApplyStyle();
		}

		if (_textBox != null)
		{
			_textBox.ApplyTagStyle();
		}

		foreach (object c in this.Children)
		{
			TagItemPanel tl = c as TagItemPanel;
			if (tl != null)
			{
				tl.ApplyStyle();
			}
		}

		// Marks the panel dirty so the new styles are painted.
		this.SetDirty(true);
	}

	internal void ApplyBorderless()
	{
		// Records the borderless state so a later ApplyStyle keeps borders off.
		_inited = true;
		this.Style.Border = new Thickness(0);
		this.Style.Hot.Border = new Thickness(0);
		this.Style.Disabled.Border = new Thickness(0);
	}

	internal void RestoreBorder()
	{
		_inited = false;
		// Puts back the theme's borders for the normal, hot and disabled states.
		this.Style.Border = TagEditorStyle.Common.Border;
		this.Style.Hot.Border = TagEditorStyle.Common.Hot.Border;
		this.Style.Disabled.Border = TagEditorStyle.Common.Disabled.Border;
	}
	#endregion

	#region ** overrides
	public override void OnMouseEnterHover(EventArgs e)
	{
		base.OnMouseEnterHover(e);

		// Hot state is passed to the text tag and placeholder, so they highlight together with the
		// panel.
		if (_textBox != null)
			_textBox.IsHot = true;

		if (_placeHolderTag != null)
			_placeHolderTag.IsHot = true;
	}

	public override void OnMouseLeaveHover(EventArgs e)
	{
		base.OnMouseLeaveHover(e);

		if (_textBox != null)
			_textBox.IsHot = false;

		if (_placeHolderTag != null)
			_placeHolderTag.IsHot = false;
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		// Any mouse-up on the panel moves keyboard focus into the text tag's control.
		if (_textBox != null)
		{
			(_textBox.Control as C1TextBox).Focus();
		}
		base.OnMouseUp(e);
	}

	internal void HandleClick(Point point)
	{
		// Only Tag mode clicks that hit the panel itself, not a child, move the adding position.
		if (this.Mode == DisplayMode.Tag)
		{
			Element hitElement = this.HitTest(point);
			if (this == hitElement)
			{
				ElementList children = this.Children;
				if (checkIsBefore(point))
				{
					CommitEditingText();
					_listCore.AddingTagIndex = 0;
					return;
				}
				if (checkIsAfter(point))
				{
					CommitEditingText();
					// With a header at child 0, the text tag's position after it is 1; otherwise
					// it is the end of the tags.
					if (_headerTag != null)
						_listCore.AddingTagIndex = 1;
					else
						_listCore.AddingTagIndex = _listCore.TagNames.Length;
					return;
				}
				// Each adjacent pair among tag panels and the text tag is checked for a gap
				// holding the click.
				for (int i = 0; i < children.Count - 1; i++)
				{
					Element curEl = children[i];
					Element nextEl = children[i + 1];
					if ((curEl is TagItemPanel && nextEl is TagItemPanel) || (curEl is TextTagElement && nextEl is TagItemPanel) || (curEl is TagItemPanel && nextEl is TextTagElement))
					{
						Rectangle curBounds = curEl.Bounds;
						Thickness curMargin = curEl.Style.Margins;
						Rectangle nextBounds = nextEl.Bounds;
						Thickness nextMargin = nextEl.Style.Margins;
						// When the two overlap vertically they share a row, and the gap runs
						// between the first's content right edge and the next's content left edge.
						if (curBounds.Bottom > nextBounds.Top) // is multi lines
						{
							// The content right edge is X plus the left margin plus the width
							// minus both margins; for example, X 10, left 2, width 50 and margins
							// 4 give 58.
							int x = curBounds.X + curMargin.Left + curBounds.Width - curMargin.Width;
							int y = Math.Min(curBounds.Y + curMargin.Top, nextBounds.Y + nextMargin.Top);
							int width = nextBounds.X + nextMargin.Left - x;
							int height = Math.Max(curBounds.Height - curMargin.Height, nextBounds.Height - nextMargin.Height);
							Rectangle addingRect = new Rectangle(x, y, width, height);
							if (addingRect.Contains(point))
							{
								CommitEditingText();
								// The clicked gap becomes the adding position: the count of tag
								// panels before the next element.
								_listCore.AddingTagIndex = getDataIndex(children.IndexOf(nextEl));
								return;
							}
						}
						else
						{
							{
								// When the next element starts a new row, the strip right of the
								// current element to the panel edge and the strip left of the next
								// element both count.
								int x = curBounds.X + curMargin.Left + curBounds.Width - curMargin.Width;
								int y = curBounds.Y + curMargin.Top;
								int width = this.Width - x;
								int height = curBounds.Height - curMargin.Height;
								Rectangle curRightRect = new Rectangle(x, y, width, height);
								int l = 0;
								int t = nextBounds.Y + nextMargin.Top;
								int w = nextBounds.X + nextMargin.Left;
								int h = nextBounds.Height - nextMargin.Height;
								Rectangle nextLeftRect = new Rectangle(l, t, w, h);
								if (curRightRect.Contains(point) || nextLeftRect.Contains(point))
								{
									CommitEditingText();
									_listCore.AddingTagIndex = getDataIndex(children.IndexOf(nextEl));
									return;
								}
							}
						}
					}
				}
			}
		}
	}

	private bool checkIsBefore(Point point)
	{
		// Only the first child is examined; a header or placeholder there never matches. The strip
		// runs from x 0 to its content left edge at its content row.
		Element firstTag = this.Children[0];
		if (firstTag is TagItemPanel || firstTag is TextTagElement)
		{
			Rectangle bounds = firstTag.Bounds;
			Thickness margin = firstTag.Style.Margins;
			int beforeX = 0;
			int beforeY = bounds.Y + margin.Top;
			int beforeWidth = bounds.X + margin.Left;
			int beforeHeight = bounds.Height - margin.Height;
			Rectangle beforeRect = new Rectangle(beforeX, beforeY, beforeWidth, beforeHeight);
			return beforeRect.Contains(point);
		}
		return false;
	}

	private bool checkIsAfter(Point point)
	{
		ElementList children = this.Children;
		Element lastTag = children[children.Count - 1];
		if (lastTag is TagItemPanel || lastTag is TextTagElement)
		{
			Rectangle bounds = lastTag.Bounds;
			Thickness margin = lastTag.Style.Margins;
			int afterX = bounds.X + margin.Left + bounds.Width - margin.Width;
			int afterY = bounds.Y + margin.Top;
			int afterWidth = this.Width - afterX;
			int afterHeight = bounds.Height - margin.Height;
			Rectangle afterRect = new Rectangle(afterX, afterY, afterWidth, afterHeight);
			// A click in the strip to the right of the last element, or anywhere below it, counts
			// as after.
			return afterRect.Contains(point) || afterRect.Bottom < point.Y;
		}
		return false;
	}
	#endregion

	#region ** private methods

	private void notifyTextCanceled()
	{
		// A cancelled autocomplete argument is sent to the model to end any suggestion in
		// progress.
		TagCancelArgs args = new TagCancelArgs();
		args.Cancel = true;
		_listCore.HandleAutoComplete(args);
	}

	private void removePlaceHolder()
	{
		if (_placeHolderTag != null)
		{
			ElementList children = this.Children;
			children.Remove(_placeHolderTag);
			_placeHolderTag = null;
		}
	}

	private void removeCloseButton()
	{
		// Drops the count header from the children and clears the field.
		this.Children.Remove(_headerTag);
		_headerTag = null;
	}

	private void removeTextBox()
	{
		if (_textBox != null)
		{
			// Handlers are detached before disposal, so the disposed control raises nothing into
			// this host.
			_textBox.AutoCompleting -= new TagActionHandler(textBox_TextChanged);
			_textBox.TagTextChanged -= new EventHandler(textBox_DeleteKeyDown);
			C1TextBox textBox = _textBox.Control as C1TextBox;
			textBox.Leave -= new EventHandler(textBox_Leave);
			textBox.LostFocus -= new EventHandler(textBox_LostFocus);
			textBox.Enter -= new EventHandler(textBox_Enter);

			this.Children.Remove(_textBox);
			_textBox.Dispose();
			_textBox = null;
		}
	}

	/// <summary>
	/// Returns the child position just past the first dataIndex tag panels. With children [tag0,
	/// text, tag1], dataIndex 1 gives 1, before the text tag; a dataIndex beyond the panel count
	/// gives Count.
	/// </summary>
	private int getChildIndex(int dataIndex)
	{
		ElementList children = this.Children;
		int index = 0;
		int tagCount = 0;
		for (; index < children.Count; index++)
		{
			if (tagCount == dataIndex)
				break;
			if (children[index] is TagItemPanel)
				tagCount++;
		}
		return index;

	}

	/// <summary>
	/// While an edit is active every child is counted, since the edited tag's text tag stands in
	/// for its panel; otherwise only panels are counted. For example, editing in [tag0, text,
	/// tag2], data index 2 maps to child 2.
	/// </summary>
	private int getChildIndexToRemove(int dataIndex)
	{
		ElementList children = this.Children;
		int index = 0;
		int tagCount = 0;
		for (; index < children.Count; index++)
		{
			if (children[index] is TagItemPanel || _listCore.EditingTagIndex > -1)
				tagCount++;
			if (tagCount == dataIndex + 1)
				break;
		}
		return index;

	}

	/// <summary>
	/// Counts the tag panels before the given child; with [tag0, text, tag1], child 2 maps to data
	/// index 1.
	/// </summary>
	private int getDataIndex(int index)
	{
		ElementList children = this.Children;
		int childIndex = 0;
		int dataIndex = 0;
		for (; childIndex < children.Count; childIndex++)
		{
			if (childIndex == index)
				break;
			if (children[childIndex] is TagItemPanel)
				dataIndex++;
		}
		return dataIndex;
	}

	/// <summary>
	/// Places the text tag at the specified position for adding a new tag.
	/// </summary>
	/// <param name="addingIndex"></param>
	private void addTextBox(int addingIndex)
	{
		ElementList children = this.Children;
		int oldIndex = -1;
		if (_textBox != null)
		{
			oldIndex = children.IndexOf(_textBox);
		}
		// A text tag already at the target position is cleared in place with change events
		// detached; otherwise a fresh one is created and inserted, clamped to the end.
		if (addingIndex != oldIndex)
		{
			this.removeTextBox();
			createAndInitTextBox();
			if (addingIndex < children.Count)
			{
				children.Insert(addingIndex, _textBox);
			}
			else
			{
				children.Insert(children.Count, _textBox);
			}
		}
		else
		{
			if (_textBox != null)
			{
				_textBox.DetachTextChanged();
				notifyTextCanceled();
				_textBox.EditText = string.Empty;
				_textBox.AttachTextChanged();
			}
		}

		// Text mode takes focus at once, since the text box is the whole editor there.
		if (Mode == DisplayMode.Text)
		{
			FocusTextBox();
		}

		_oldTagEditorValue = string.Empty;
	}
	#endregion *private methods

	#region ** reset elements

	private void addPlaceHolder(string placeholder)
	{
		if (_placeHolderTag == null)
		{
			_placeHolderTag = new PlaceholderElement(placeholder, _disabledStyle);
			// The placeholder is appended after all other children.
			this.Children.Add(_placeHolderTag);
		}
	}

	private void addTag(int index, string tagStr)
	{
		ElementList children = this.Children;
		// getChildIndex places the new panel before any non-panel child that follows the preceding
		// tags.
		children.Insert(getChildIndex(index), createTagObject(tagStr, _listCore.RemoveButtonVisible));
	}

	private void updateTextBoxValue(bool checkSame = true)
	{
		if (_textBox != null)
		{
			// Trailing unfinished text is ignored in the comparison, so it survives when the
			// completed tags already match. For example, "a,b,c" against tags [a,b] stays as
			// typed, while tags [a,b,d] rewrite it to "a,b,d,".
			string currText = _textBox.EditText;
			string[] tagValues = _listCore.TagNames;
			string[] tags = parseValue(currText);
			if (tagValues != null && tags != null && !EqualTags(tagValues, tags))
			{
				string msg = joinTags();
				if (checkSame)
				{
					_textBox.EditText = msg;
				}
				else
				{
					// With false, change events are detached so the rewrite does not feed back as
					// user input.
					_textBox.DetachTextChanged();
					_textBox.EditText = msg;
					_textBox.AttachTextChanged();
				}
			}
		}
	}

	private void replaceTag(int index, string tagStr)
	{
		ElementList children = this.Children;
		int innerIndex = getChildIndex(index);
		// If the position holds the text tag rather than a panel, it is removed and a panel is
		// inserted in its place; this is how a finished edit turns back into a panel.
		TagItemPanel el = children[innerIndex] as TagItemPanel;
		if (el == null)
		{
			removeTextBox();
			children.Insert(innerIndex, createTagObject(tagStr, _listCore.RemoveButtonVisible));
			return;
		}
		el.TagText = tagStr;
	}

	private void addTag(string[] tagValues)
	{
		// Panels are inserted from position 0, so they precede any remaining non-panel children
		// such as the text tag.
		removeAllTag();
		ElementList children = this.Children;
		for (int i = 0; i < tagValues.Length; i++)
		{
			children.Insert(i, createTagObject(tagValues[i], _listCore.RemoveButtonVisible));
		}
	}

	private void replaceTextbox(int index)
	{
		ElementList children = this.Children;
		int innerIndex = getChildIndex(index);
		TagItemPanel el = children[innerIndex] as TagItemPanel;
		if (el != null)
		{
			// The old text is saved for RestorePendingText, and the new text tag starts with it,
			// as does _lastupdate.
			string text = el.TagText;
			_oldTagEditorValue = text;
			children.Remove(el);
			this.createAndInitTextBox(text);
			children.Insert(innerIndex, _textBox);
		}
	}

	private void setEditingIndex(int index)
	{
		int dataIndex = getDataIndex(index);
		_listCore.EditingTagIndex = dataIndex;
	}

	private void convertTextToTags(string text)
	{
		// With separator ",": "a,b," sets [a,b] and clears the text tag; "a,b,c" sets [a,b] and
		// leaves "c" typed; "" sets no tags.
		string[] tagValues = text.Split(new string[] { this.Separator }, StringSplitOptions.RemoveEmptyEntries);
		if (text.EndsWith(this.Separator))
		{
			_listCore.SetTags(tagValues);
			if (_textBox != null)
				_textBox.EditText = string.Empty;
		}
		else
		{
			string fillText = string.Empty;
			if (tagValues.Length != 0)
			{
				fillText = tagValues[tagValues.Length - 1];
				Array.Resize<string>(ref tagValues, tagValues.Length - 1);
			}

			// removingWhileAssign is true only for the duration of this SetTags call.
			_listCore.removingWhileAssign = true;
			_listCore.SetTags(tagValues);
			_listCore.removingWhileAssign = false;
			if (_textBox == null)
				_listCore.AddingTagIndex = 0;
			_textBox.EditText = fillText;
		}
	}

	private void updateDisplayMode(DisplayMode value)
	{
		if (value == DisplayMode.Tag)
		{
			// Switching to Tag mode acts only when a text box exists. Panels are rebuilt from the
			// model's tags, and the text tag keeps just the unfinished trailing piece.
			if (_textBox != null)
			{
				string textBoxValue = _textBox.EditText;
				string[] tagValues = textBoxValue.Split(new string[] { _listCore.Separator }, StringSplitOptions.RemoveEmptyEntries);
				if (textBoxValue.EndsWith(_listCore.Separator))
				{
					rebuildTags();
					if (_textBox != null)
						_textBox.EditText = string.Empty;
				}
				else
				{
					string fillText = string.Empty;
					if (tagValues.Length != 0)
					{
						fillText = tagValues[tagValues.Length - 1];
						Array.Resize<string>(ref tagValues, tagValues.Length - 1);
					}

					rebuildTags();
					if (_textBox != null)
						_textBox.EditText = fillText;
				}
				showTagsPartly(_listCore.TagNames.Length);
				if (_listCore.TagNames.Length == 0)
				{
					resetPlaceHolderValue(_listCore.Placeholder);
				}
			}
		}
		else
		{
			// The text is captured before the panels are removed, since convertTagsToText reads
			// the current text tag.
			string text = convertTagsToText();
			if (_listCore.TagNames.Length != 0)
			{
				removeAllTag();
				removeCloseButton();
				// The text box is ensured at position 0, filled without change events, and given
				// the current wrap setting before relayout.
				_listCore.AddingTagIndex = 0;
				if (_textBox != null)
				{
					_textBox.DetachTextChanged();
					_textBox.EditText = text;
					_textBox.AttachTextChanged();
				}
				updateTagWrap(_listCore.TagWrapping);
				SetDirty(true);
				Layout();
			}
			else
			{
				// With no tags, -1 lets core_PropertyChanged restore the placeholder.
				_listCore.AddingTagIndex = -1;
			}
		}

	}

	private void rebuildTags()
	{
		// The header goes first, so all tags show as panels before showTagsPartly decides again.
		removeCloseButton();
		addTag(_listCore.TagNames);
		if (_listCore.TagNames.Length != 0)
		{
			_listCore.AddingTagIndex = _listCore.TagNames.Length;
		}
		else
		{
			updateTagEditorValue();
		}
	}

	private void updateTagEditorValue()
	{
		// Only acts on an empty model: focus inside keeps a focused text tag at 0, and otherwise
		// the placeholder returns.
		if (_listCore.TagNames.Length == 0)
		{
			if (this.IsFocusWithin())
			{
				_listCore.AddingTagIndex = 0;
				FocusTextBox();
			}
			else
			{
				_listCore.AddingTagIndex = -1;
			}
		}
	}

	private void ReBuildText()
	{
		if (_textBox != null)
		{
			// Rejoins all tags with the current separator, replacing any unfinished text in the
			// box.
			_textBox.EditText = joinTags();
		}
		SetDirty(true);
		Layout();

	}

	private void resetHeaderTagValue(string value)
	{
		if (_headerTag != null)
		{
			// "{count}" is replaced by the tag count; for example, "{count} selected" with 5 tags
			// shows "5 selected".
			_headerTag.Text = value.Replace("{count}", _listCore.TagNames.Length.ToString());
		}
	}

	private void resetHeaderItemMaximum(int value)
	{
		createHeaderTag(value, _listCore.TagNames.Length);
	}

	private void createHeaderTag(int value, int tagCount)
	{
		if (this.Mode == DisplayMode.Tag)
		{
			// A negative maximum disables the header. For example, with a maximum of 2 and 3 tags,
			// all panels are removed, the header is inserted at child 0, and AddingTagIndex
			// becomes 1.
			if (-1 < value && value < tagCount)
			{
				if (_headerTag != null)
				{
					_headerTag.Text = this.HeaderFormat.Replace("{count}", tagCount.ToString());
				}
				else
				{
					removeAllTag();
					createHeaderTag(this.HeaderFormat.Replace("{count}", tagCount.ToString()));
					this.Children.Insert(0, _headerTag);
					_listCore.AddingTagIndex = 1;
				}
				// Text being typed is cleared whenever the header is in use.
				if (_textBox != null)
					_textBox.EditText = string.Empty;

			}
			else
			{
				if (_headerTag != null)
				{
					// Dropping back to the maximum or below restores full panels.
					rebuildTags();
				}
			}

		}
	}

	private void resetPlaceHolderValue(string placeholder)
	{
		if (_placeHolderTag != null)
		{
			_placeHolderTag.Text = placeholder;
		}
	}

	private void resetCloseButtonVisibility(bool value)
	{
		foreach (object c in this.Children)
		{
			TagItemPanel tl = c as TagItemPanel;
			if (tl != null)
			{
				// Each panel gets the new remove-button visibility directly; no panels are
				// rebuilt.
				tl.RemoveButtonVisible = value;
			}
		}
	}

	private void updateTagWrap(bool value)
	{
		// Panel wrapping and text box multiline follow the same flag.
		Wrapping = value;
		if (_textBox != null)
		{
			_textBox.SetMultiline(value);
		}
	}
	#endregion ** reset elements

	#region ** private method

	/// <summary>
	/// Create a new text tag instance.
	/// </summary>
	private void createAndInitTextBox()
	{
		_textBox = new TextTagElement(_disabledStyle);
		UpdateTextBoxState();
		// _lastupdate is reset, so ApplyTagText diffs the new tag against empty text.
		_lastupdate = string.Empty;

		_textBox.AutoCompleting += new TagActionHandler(textBox_TextChanged);
		_textBox.TagTextChanged += new EventHandler(textBox_DeleteKeyDown);
		C1TextBox textBox = _textBox.Control as C1TextBox;
		textBox.Leave += new EventHandler(textBox_Leave);
		textBox.LostFocus += new EventHandler(textBox_LostFocus);
		textBox.Enter += new EventHandler(textBox_Enter);

		if (_shouldInitControl)
		{
			_shouldInitControl = false;
			FocusTextTag();
		}

		// Later text tags request focus only when focus is already inside the editor.
		if (IsFocusWithin())
		{
			FocusTextTag();
		}
	}

	/// <summary>
	/// Used when editing an existing tag; unlike the parameterless version it never requests focus.
	/// </summary>
	private void createAndInitTextBox(string textBoxValue)
	{
		_textBox = new TextTagElement(textBoxValue, _disabledStyle);
		UpdateTextBoxState();
		_lastupdate = textBoxValue;

		_textBox.AutoCompleting += new TagActionHandler(textBox_TextChanged);
		_textBox.TagTextChanged += new EventHandler(textBox_DeleteKeyDown);
		C1TextBox textBox = _textBox.Control as C1TextBox;
		textBox.Leave += new EventHandler(textBox_Leave);
		textBox.LostFocus += new EventHandler(textBox_LostFocus);
		textBox.Enter += new EventHandler(textBox_Enter);
	}

	private void createHeaderTag(string text)
	{
		_headerTag = new CountHeaderElement(text, _disabledStyle);
	}

	private TagItemPanel createTagObject(string value, bool removeVisible)
	{
		return new TagItemPanel(value, removeVisible, _disabledStyle);
	}

	/// <summary>
	/// Membership is checked rather than position: items of srcItems found nowhere in destItems are
	/// returned with their srcItems index. For example, [a,x,c] against [a,b,c] gives [(1,x)].
	/// </summary>
	static List<KeyValuePair<int, string>> getUpdateItems(string[] srcItems, string[] destItems)
	{
		List<KeyValuePair<int, string>> updateItems = new List<KeyValuePair<int, string>>();
		for (int i = 0; i < srcItems.Length; i++)
		{
			if (Array.IndexOf(destItems, srcItems[i]) == -1)
			{
				updateItems.Add(new KeyValuePair<int, string>(i, srcItems[i]));
			}
		}
		return updateItems;
	}

	private void showTagsPartly(int tagsCount)
	{
		// Header creation or removal depends only on the count compared with MaxHeaderItems.
		createHeaderTag(this.MaxHeaderItems, tagsCount);
	}

	private void removeTag(int index)
	{
		ElementList children = this.Children;
		int innerIndex = getChildIndexToRemove(index);
		// An index mapping past the last child is ignored.
		if ((innerIndex) < children.Count)
		{
			this.Children.RemoveAt(innerIndex);
		}
	}

	/// <summary>
	/// Removes all tag items.
	/// </summary>
	private void removeAllTag()
	{
		ElementList children = this.Children;
		int assumedIndex = 0;
		while (children.Count > 1 && assumedIndex < children.Count)
		{
			// The index advances only past non-panel children, so the shift after RemoveAt skips
			// nothing.
			if (children[assumedIndex] is TagItemPanel)
			{
				children.RemoveAt(assumedIndex);
			}
			else
			{
				assumedIndex++;
			}
		}
	}

	/// <summary>
	/// With separator ",", "a,b,c" gives [a,b] and "a,b," gives [a,b]; the unfinished last piece is
	/// dropped.
	/// </summary>
	private string[] parseValue(string value)
	{
		string[] newValues = value.Split(new string[] { _listCore.Separator }, StringSplitOptions.RemoveEmptyEntries);
		if (!value.EndsWith(_listCore.Separator) && newValues.Length != 0)
		{
			Array.Resize<string>(ref newValues, newValues.Length - 1);
		}
		return newValues;

	}


	/// <summary>
	/// The text tag's content replaces the tag at EditingTagIndex, or is placed before the tag at
	/// AddingTagIndex. Each non-empty piece is followed by a separator. For example, tags [a,b],
	/// adding at 1 and box "x" give "a,x,b,"; adding at 2 with box "c" gives "a,b,c".
	/// </summary>
	private string convertTagsToText()
	{
		string[] txtValue = _listCore.TagNames;
		StringBuilder strBuilder = new StringBuilder();
		for (int i = 0; i < txtValue.Length; i++)
		{
			StringBuilder sb = new StringBuilder();
			if (i == _listCore.EditingTagIndex)
			{
				if (_textBox != null)
				{
					sb.Append(_textBox.EditText);
				}
			}
			else if (i == _listCore.AddingTagIndex)
			{
				if (_textBox != null)
				{
					sb.Append(_textBox.EditText);
				}

				if (sb.Length > 0)
				{
					sb.Append(_listCore.Separator);
				}
				sb.Append(txtValue[i]);
			}
			else
			{
				sb.Append(txtValue[i]);
			}

			strBuilder.Append(sb.ToString());
			if (sb.Length > 0)
				strBuilder.Append(_listCore.Separator);
		}
		// An adding position at the end appends the typed text without a trailing separator, so it
		// stays unfinished.
		if (txtValue.Length == _listCore.AddingTagIndex)
		{
			if (_textBox != null)
			{
				strBuilder.Append(_textBox.EditText);
			}
		}
		return strBuilder.ToString();
	}

	private string joinTags()
	{
		string[] tagValues = _listCore.TagNames;
		string text = string.Empty;
		for (int i = 0; i < tagValues.Length; i++)
		{
			// Every tag, the last included, is followed by the separator; for example, [a,b] gives
			// "a,b," and no tags give "".
			text = string.Concat(text, tagValues[i], this.Separator);
		}
		return text;
	}

	void textBox_TextChanged(object sender, TagCancelArgs e)
	{
		// Autocomplete requests from the text tag are passed straight to the model.
		_listCore.HandleAutoComplete(e);
	}

	void textBox_DeleteKeyDown(object sender, EventArgs e)
	{
		// Text changes in the text tag are reported through the parent editor's NotifyTextChanged.
		C1TagEditor tagEditor = (this.HostControl.Parent as C1TagEditor);
		if (tagEditor != null)
			tagEditor.NotifyTextChanged();
	}
	#endregion

	/// <summary>
	/// Reset size of the text tag before each layout, and the auto-size width used when the editor
	/// is otherwise empty.
	/// </summary>
	private static Size _defaultSize = new Size(100, 20);
}
