/*
 * Hosts a text box inside a parent TagHost and turns typing into tags or tag text. In Tag mode,
 * text ending in the host's separator is offered to the host as a tag and Enter offers the typed
 * text, while in Text mode the whole string goes to the host and Enter rebuilds it around the
 * caret. After a text change an AutoCompleting event may supply a completion, which is inserted at
 * the caret and selected; _isUpdatingText and _isDeleting stop that insertion from completing
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input;
using C1.Win.Input.Styles;
using C1.Win.Input.Theme.MultiSelect;

internal class TextTagElement : ControlHostElement, IDisposable
{
  /// <summary>
  /// True while the handler writes a completion back into the box, so the nested text change it
  /// causes returns before asking for another completion.
  /// </summary>
  private bool _isUpdatingText;
  /// <summary>
  /// Set by Backspace and Delete and cleared after the next text change, so a deletion never gets a
  /// completion inserted.
  /// </summary>
  private bool _isDeleting;
  private TagEditorThemeProvider _themeProvider;
  /// <summary>
  /// Consumed by UpdateControlBounds, which focuses the control once after its bounds are updated.
  /// </summary>
  private bool _focusPending;
  /// <summary>
  /// Raised at the end of an outer text change, after any completion is inserted; the nested pass
  /// and the Tag-mode early return skip it.
  /// </summary>
  internal EventHandler TagTextChanged;

  public event TagActionHandler AutoCompleting;

  public TextTagElement(TagEditorThemeProvider themeProvider)
  {
    _themeProvider = themeProvider;
    Control = CreateTextComponent();
    var textBox = InnerTextBox;
    if (textBox != null)
    {
      textBox.KeyDown += InnerTextBox_KeyDown;
      textBox.MouseDown += InnerTextBox_MouseDown;
      textBox.TextChanged += InnerTextBox_TextChanged;
      textBox.MouseEnter += InnerTextBox_MouseEnter;
      textBox.MouseLeave += InnerTextBox_MouseLeave;
    }
    ApplyTagStyle();
  }

  public TextTagElement(string text, TagEditorThemeProvider themeProvider)
    : this(themeProvider)
  {
    // Assigning EditText runs the text-changed handler; with no TagHost parent yet, Mode reads Tag
    // and the host calls are skipped.
    EditText = text;
  }

  public bool ReadOnly
  {
    get
    {
      return InnerTextBox != null && InnerTextBox.ReadOnly;
    }
    set
    {
      if (InnerTextBox != null)
      {
        InnerTextBox.ReadOnly = value;
      }
    }
  }

  public string EditText
  {
    get
    {
      var textBox = InnerTextBox;
      if (textBox != null)
      {
        return textBox.Text;
      }

      return string.Empty;
    }
    set
    {
      var textBox = InnerTextBox;
      if (textBox != null)
      {
        textBox.Text = value;
        if (!string.IsNullOrEmpty(textBox.Text))
        {
          textBox.SelectionStart = textBox.Text.Length;
        }
      }
    }
  }

  public bool FocusPending
  {
    get
    {
      return _focusPending;
    }
    set
    {
      _focusPending = value;
    }
  }

  private DisplayMode Mode
  {
    get
    {
      var host = Host;
      if (host != null)
      {
        return host.Mode;
      }

      return DisplayMode.Tag;
    }
  }

  private TagHost Host
  {
    get { return Parent as TagHost; }
  }

  private string Separator
  {
    get
    {
      var host = Host;
      if (host != null)
      {
        return host.Separator;
      }

      return null;
    }
  }

  private TextComponent InnerTextBox
  {
    get { return Control as TextComponent; }
  }

  public void Dispose()
  {
    var textBox = InnerTextBox;
    if (textBox != null)
    {
      textBox.KeyDown -= InnerTextBox_KeyDown;
      textBox.MouseDown -= InnerTextBox_MouseDown;
      textBox.TextChanged -= InnerTextBox_TextChanged;
      textBox.MouseEnter -= InnerTextBox_MouseEnter;
      textBox.MouseLeave -= InnerTextBox_MouseLeave;
    }
  }

  internal void SetMultiline(bool multiline)
  {
    var textBox = InnerTextBox;
    if (Mode == DisplayMode.Tag)
    {
      textBox.Multiline = false;
      return;
    }

    textBox.Multiline = multiline;
  }

  private void OnAutoCompleting(TagCancelArgs e)
  {
    AutoCompleting?.Invoke(this, e);
  }

  private void OnTagTextChanged(EventArgs e)
  {
    TagTextChanged?.Invoke(this, e);
  }

  /// <summary>
  /// Returns true whenever a host exists, even if the host turns the text down, so Enter in Tag
  /// mode is then marked handled; the box is cleared only when the host accepts the text in Tag
  /// mode.
  /// </summary>
  private bool TryAddTag(string text)
  {
    var host = Host;
    if (host != null)
    {
      if (host.TryAddTag(text) && Mode == DisplayMode.Tag)
      {
        ClearText();
      }
      return true;
    }

    return false;
  }

  /// <summary>
  /// With separator ', ' the text 'red, ' ends in it and 'red' is offered as a tag; 'red' alone, or
  /// text shorter than the separator, returns false without calling the host.
  /// </summary>
  private bool TryAddTagBeforeSeparator(string text)
  {
    var separator = Separator;
    if (!string.IsNullOrEmpty(separator) && text.Length >= separator.Length)
    {
      var ending = text.Substring(text.Length - separator.Length);
      if (separator == ending)
      {
        return TryAddTag(text.Substring(0, text.Length - separator.Length));
      }
    }

    return false;
  }

  private void ClearText()
  {
    var textBox = InnerTextBox;
    if (textBox != null)
    {
      textBox.Clear();
    }
  }

  private TextComponent CreateTextComponent()
  {
    var textBox = new TextComponent();
    textBox.Styles.Border = Thickness.Empty;
    textBox.Styles.Padding = Thickness.Empty;
    textBox.Styles.Margins = Thickness.Empty;
    textBox.DisplayFormat.EmptyAsNull = true;
    return textBox;
  }

  private void CommitTag(string text)
  {
    var host = Host;
    if (host != null)
    {
      host.CommitTag(text);
    }
  }

  private string BuildTagText(string text, int position)
  {
    var host = Host;
    if (host != null)
    {
      return host.BuildTagText(text, position);
    }

    return text;
  }

  private void InnerTextBox_KeyDown(object sender, KeyEventArgs e)
  {
    switch (e.KeyCode)
    {
      case Keys.Enter:
        // In Text mode the host rebuilds the text around the caret and, if it changed, the caret
        // moves past the next separator: with ',' and new text 'a,b,c', an old caret of 2 finds
        // the comma at 3 and lands at 4, capped at the text length.
        if (Mode == DisplayMode.Text)
        {
          var tagText = BuildTagText(EditText, InnerTextBox.SelectionStart);
          if (EditText != tagText)
          {
            var caret = InnerTextBox.SelectionStart;
            EditText = tagText;
            // The old caret may lie past the end of shorter rebuilt text, so it is clamped before
            // searching.
            if (caret > tagText.Length)
            {
              caret = tagText.Length;
            }

            var nextCaret = tagText.IndexOf(Separator, caret) + Separator.Length;
            InnerTextBox.SelectionStart = Math.Min(nextCaret, tagText.Length);
            e.Handled = true;
          }
        }
        else
        {
          e.Handled = TryAddTag(EditText);
        }
        break;
      case Keys.Back:
        // Backspace in an empty Tag-mode box removes the previous tag instead of a character; both
        // delete keys mark the next text change as a deletion.
        if (Mode == DisplayMode.Tag)
        {
          e.Handled = RemoveLastTagIfEmpty();
        }
        _isDeleting = true;
        break;
      case Keys.Delete:
        _isDeleting = true;
        break;
      case Keys.Down:
        if (e.Alt)
        {
          CommitTag(EditText);
        }
        break;
    }

    // Every key, handled or not, is passed on to the host along with its Handled flag.
    ForwardKeyDown(e);
  }

  private void ForwardKeyDown(KeyEventArgs e)
  {
    var host = Host;
    if (host != null)
    {
      host.ForwardKeyDown(e);
    }
  }

  private void InnerTextBox_MouseDown(object sender, MouseEventArgs e)
  {
    var host = Host;
    if (host != null)
    {
      host.ForwardMouseDown(e);
    }
    Invalidate();
  }

  private void InnerTextBox_TextChanged(object sender, EventArgs e)
  {
    var textBox = InnerTextBox;
    var text = EditText;
    var searchText = string.Empty;

    if (Mode == DisplayMode.Tag)
    {
      if (TryAddTagBeforeSeparator(text) && EditText != text)
      {
        // the cleared box already raised this handler for its new text
        return;
      }
      // Reached when no tag was split off, or when the host kept the text so the box was not
      // cleared; the host then gets the whole text, which is also the search text.
      CommitTag(text);
      searchText = text;
    }
    else
    {
      var host = Host;
      if (host != null)
      {
        // In Text mode the host gets the whole string, and the search text is the part
        // StringSlicer cuts from it around the selection using the separator.
        host.ApplyTagText(text);
      }
      if (textBox != null)
      {
        searchText = StringSlicer.SubstringBetween(text, Separator, textBox.SelectionStart, textBox.SelectionLength);
      }
    }

    // the text set below raises this handler again
    if (_isUpdatingText)
    {
      // The host calls above still ran on this nested pass, so any host has seen the completed
      // text before this return.
      _isDeleting = false;
      _isUpdatingText = false;
      return;
    }

    _isUpdatingText = true;
    var args = new TagCancelArgs(searchText);
    OnAutoCompleting(args);
    var completedText = args.Text;
    // Skipped while deleting, when cancelled, or when no completion came back. The completion must
    // extend the search text: with text 'ap', caret 2 and completion 'apple', 'ple' is inserted at
    // the caret and Select(2, 3) highlights it, so further typing replaces the suggestion.
    if (textBox != null && !_isDeleting && !args.Cancel && !string.IsNullOrEmpty(completedText))
    {
      var start = textBox.SelectionStart;
      var length = completedText.Length - searchText.Length;
      EditText = text.Substring(0, start) + completedText.Substring(searchText.Length) + text.Substring(start);
      textBox.Select(start, length);
    }

    _isDeleting = false;
    _isUpdatingText = false;
    OnTagTextChanged(EventArgs.Empty);
  }

  private void InnerTextBox_MouseEnter(object sender, EventArgs e)
  {
    IsHot = true;
  }

  private void InnerTextBox_MouseLeave(object sender, EventArgs e)
  {
    IsHot = false;
  }

  private bool RemoveLastTagIfEmpty()
  {
    var host = Host;
    if (string.IsNullOrEmpty(EditText) && host != null)
    {
      host.RemoveLastTag();
      return true;
    }

    return false;
  }

  /// <summary>
  /// Attach and Detach let callers set text without running the handler; they must be paired, since
  /// attaching twice would run the handler twice per change.
  /// </summary>
  internal void AttachTextChanged()
  {
    InnerTextBox.TextChanged += InnerTextBox_TextChanged;
  }

  internal void DetachTextChanged()
  {
    InnerTextBox.TextChanged -= InnerTextBox_TextChanged;
  }

  /// <summary>
  /// The flag is read by TextComponent.OnVisibleChanged, which refocuses the box when it is shown
  /// again.
  /// </summary>
  internal void MarkTextChanged()
  {
    var textBox = InnerTextBox;
    if (textBox != null)
    {
      textBox.IsTextChanged = true;
    }
  }

  public override void OnLostFocus(EventArgs e)
  {
    base.OnLostFocus(e);
    Invalidate();
  }

  public override void ApplyStyle()
  {
    C1TextBox textBox = InnerTextBox;
    if (textBox != null)
    {
      textBox.Enabled = IsEnabled;
      textBox.ForeColor = Color.FromArgb(255, Element.GetForeColor(this, false));
      textBox.BackColor = Color.FromArgb(255, Element.GetBackColor(this));
    }

    if (textBox != null && !SettingFont)
    {
      SettingFont = true;
      textBox.Font = Element.GetFont(this);
      SettingFont = false;
    }
  }

  public override void UpdateControlBounds()
  {
    base.UpdateControlBounds();
    // Focus waits until the control has its bounds and is given only once per request.
    if (FocusPending)
    {
      Control?.Focus();
      FocusPending = false;
    }
  }

  private TagEditorStyles TagStyles
  {
    get { return _themeProvider.CurrentStyle as TagEditorStyles; }
  }

  private Style CreateTagStyle()
  {
    var style = new Style();
    TagStyles.Common.ApplyToStyle(style);
    style.Border = Thickness.Empty;
    style.Padding = Thickness.Empty;
    style.Margins = new Thickness(3);

    //hot
    style.Hot.Border = Thickness.Empty;
    style.Hot.Padding = Thickness.Empty;
    style.Hot.Margins = new Thickness(3);

    //disabled
    style.Disabled.Border = Thickness.Empty;
    style.Disabled.Padding = Thickness.Empty;
    style.Disabled.Margins = new Thickness(3);
    return style;
  }

  internal void ApplyTagStyle()
  {
    // The element's normal, hot and disabled colours are mapped onto the box's states: Focused
    // reuses the hot colours and Readonly the normal ones, and each border colour equals its
    // background.
    Style = CreateTagStyle();
    TextBoxStyles styles = InnerTextBox.Styles;
    styles.Default.BackColor = Style.BackColor;
    styles.Default.ForeColor = Style.ForeColor;
    styles.Default.BorderColor = Style.BackColor;
    styles.Border = Thickness.Empty;

    styles.Hot.BackColor = Style.Hot.BackColor;
    styles.Hot.ForeColor = Style.Hot.ForeColor;
    styles.Hot.BorderColor = Style.Hot.BackColor;

    styles.Focused.BackColor = Style.Hot.BackColor;
    styles.Focused.ForeColor = Style.Hot.ForeColor;
    styles.Focused.BorderColor = Style.Hot.BackColor;

    styles.Readonly.BackColor = Style.BackColor;
    styles.Readonly.ForeColor = Style.ForeColor;
    styles.Readonly.BorderColor = Style.BackColor;

    styles.Disabled.BackColor = Style.Disabled.BackColor;
    styles.Disabled.ForeColor = Style.Disabled.ForeColor;
    styles.Disabled.BorderColor = Style.Disabled.BackColor;
    SetDirty(true);
  }

  class TextComponent : C1TextBox
  {
    private bool _isTextChanged;
    public TextComponent()
    {
      this.DoubleBuffered = false;
      this.InitialSelection = InitialSelection.None;
      AcceptsEscape = false;
    }

    /// <summary>
    /// Text changed while hidden is followed by focusing the box again when it becomes visible. A
    /// box taken out of the editor (Mono raises the change then) stays unfocused.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      if (this.Visible && IsTextChanged && Parent != null)
      {
        IsTextChanged = false;
        this.Focus();
      }
      base.OnVisibleChanged(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);

      // Tab and Shift+Tab key presses are suppressed unless the box accepts tabs, so no tab
      // character is typed.
      if (e.KeyData == Keys.Tab || e.KeyData == (Keys.Shift | Keys.Tab))
      {
        if (!this.AcceptsTab)
        {
          e.SuppressKeyPress = true;
        }
      }
    }

    /// <summary>
    /// Tab and Shift+Tab are handled here rather than by normal dialog navigation: the nearest
    /// C1MultiSelect ancestor, or failing that the nearest C1TagEditor, is asked to move focus
    /// forward for Tab or backward for Shift+Tab, with nested controls only for Shift+Tab.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      var isTab = keyData == Keys.Tab;
      var isShiftTab = keyData == (Keys.Shift | Keys.Tab);

      if (isShiftTab == true || isTab == true)
      {
        bool nested = !isTab;

        Control ms = Parent;
        while (ms != null && !(ms is C1MultiSelect))
        {
          ms = ms.Parent;
        }

        if (ms == null)
        {
          ms = Parent;
          while (ms != null && !(ms is C1TagEditor))
          {
            ms = ms.Parent;
          }
        }

        if (ms != null
          && ms.Parent != null
          && ms.Parent.SelectNextControl(ms, isTab, true, nested, true)
          && !ContainsFocus)
        {
          // If focus moved but is still inside the composite control, one more step moves it out.
          if (ms.ContainsFocus)
          {
            ms.Parent.SelectNextControl(ms, isTab, true, nested, true);
          }

          // Returning true marks the key as input, so the form does not also move focus.
          return true;
        }
      }

      return base.IsInputKey(keyData);
    }

    public override void ThemeChanged(object sender)
    {
    }

    internal bool IsTextChanged
    {
      get
      {
        return _isTextChanged;
      }
      set
      {
        _isTextChanged = value;
      }
    }
  }
}
