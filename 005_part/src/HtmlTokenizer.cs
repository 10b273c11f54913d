using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Text;

/// <summary>
/// Splits markup into tokens one at a time; each read replaces the tag name, attributes and text of
/// the previous token, so callers must copy anything they need before reading again.
/// </summary>
internal class HtmlTokenizer
{
  #region Private members

  // source HTML
  private string source;

  // current name
  private string tagName;

  // text in the current cell
  private string text;

  // current position
  private int position;

  // attributes
  private Dictionary<string, object> attributes;

  // regex to parse the tag name
  private static Regex tagRegex;

  // regex to detect whitespace
  private static Regex whitespaceRegex;

  // regex to parse attributes
  private static Regex[] attributeRegexes;

  #endregion // private members

  #region Initialization

  /// <summary>
  /// Initializes static members.
  /// </summary>
  static HtmlTokenizer()
  {
    // compile Regular expressions for maximum performance
    tagRegex = new Regex("(\\S+)\\s+(.*)$",
      RegexOptions.Compiled | RegexOptions.Singleline);
    whitespaceRegex = new Regex(@"[ \f\n\r\t\v]+",
      RegexOptions.Compiled | RegexOptions.Singleline);
    // Three attribute forms: unquoted value, single-quoted value and double-quoted value.
    string[] patterns = new string[3]
    {
      "(\\S+)\\s*=\\s*([^'\" ]+)",
      "(\\S+)\\s*=\\s*'([^']*)'",
      "(\\S+)\\s*=\\s*\\\"([^\"]*)\\\""
    };
    attributeRegexes = new Regex[patterns.Length];
    for (int i = 0; i < patterns.Length; i++)
    {
      attributeRegexes[i] = new Regex(patterns[i], RegexOptions.Compiled);
    }
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="HtmlTokenizer"/> class.
  /// </summary>
  /// <param name="source">Source HTML.</param>
  public HtmlTokenizer(string source)
  {
    this.source = source;
    position = 0;
    // Attribute names are matched case-insensitively, so "HREF" and "href" find the same entry.
    attributes = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
    this.SetTag(string.Empty);
  }

  #endregion // Initialization

  #region Methods

  /// <summary>
  /// Gets the first/next token.
  /// <para>If a token is found, <b>ReadNextToken</b> returns True and the
  /// <b>TagName</b> and <b>Text</b> properties describe the token.</para>
  /// <para>Text found between tags is returned as a separate token with an
  /// empty tag name and the text as the Text property. Comments are returned
  /// as a <b>!--</b> tag with the comment contents as the Text property.</para>
  /// </summary>
  /// <returns>True if a token is found, false otherwise.</returns>
  public bool ReadNextToken()
  {
    text = string.Empty;
    // blank the current tag
    this.SetTag(string.Empty);
    if (position >= source.Length)
    {
      // Parking the position at int.MaxValue is what IsAtEnd tests; running out of input is the
      // only way to reach it.
      position = int.MaxValue;
      return false;
    }
    int end;
    if (source[position] == '<')
    {
      // The length check keeps Substring from throwing when a lone "<" sits within three
      // characters of the end.
      bool isComment = position + 3 < source.Length && source.Substring(position + 1, 3) == "!--";
      // find the end of this tag
      end = (isComment ? (source.IndexOf("-->", position + 1) + 2) : IndexOfUnquoted(source, '>', position + 1));
      if (end > position)
      {
        // extract this tag
        string tag = source.Substring(position + 1, end - position - 1);
        // The tag text still holds "!--" at the front and "--" at the back; for "<!--ab-->" the
        // tag is "!--ab--" (length 7) and the comment is "ab".
        if (isComment && tag.Length >= 5)
        {
          string comment = tag.Substring(3, tag.Length - 5);
          this.SetText(comment);
          tag = "!--";
        }
        // and make it the current tag
        this.SetTag(tag);
        position = end + 1;
        return true;
      }
    }
    // look for the next tag
    end = source.IndexOf('<', position + 1);
    if (end < 0)
    {
      end = source.Length;
    }
    this.SetText(source.Substring(position, end - position));
    position = end;
    // A run of text that is empty is skipped by reading the next token recursively, so callers
    // never see an empty text token.
    return text.Length != 0 || this.ReadNextToken();
  }

  /// <summary>
  /// Gets the name of the current html tag.
  /// </summary>
  /// <value>Name of the current tag, lower cased.</value>
  public string TagName
  {
    get
    {
      return tagName;
    }
  }

  /// <summary>
  /// Gets a the dictionary containing the attributes associated with the current tag.
  /// </summary>
  /// <value>Dictionary containing all the attribute-value pairs in the current tag.</value>
  public Dictionary<string, object> Attributes
  {
    get
    {
      return attributes;
    }
  }

  /// <summary>
  /// Gets the text associated with the html tag that was last extracted.
  /// </summary>
  /// <value>Text part of the last token.</value>
  public string Text
  {
    get
    {
      return text;
    }
  }

  /// <summary>
  /// Gets the position of the next character to be parsed.
  /// </summary>
  /// <value>Position in the source text of the next character to be parsed.</value>
  /// <remarks>This value is not always the same as the index of the next tag.</remarks>
  public int Position
  {
    get
    {
      return position;
    }
  }

  /// <summary>
  /// Gets a value indicating whether the tokenizer is positioned at the end of the source.
  /// </summary>
  /// <value>A value indicating whether the tokenizer has finished parsing the input string.</value>
  public bool IsAtEnd()
  {
    return position == int.MaxValue;
  }

  /// <summary>
  /// Reads and returns all the text until the and of the innermost
  /// parent tag, not including the tag itself.
  /// </summary>
  /// <param name="raw">Whether to include raw text.</param>
  /// <returns>The raw text before the next closing tag.</returns>
  public string ReadInnerHtml(bool raw = true)
  {
    // default end element
    return this.ReadUntil(null, raw);
  }

  /// <summary>
  /// Reads and returns all the text through the given end element.
  /// </summary>
  /// <param name="excludedTag">String that identifies the end element (e.g. &lt;/div&gt;).</param>
  /// <param name="raw">Whether to include raw text.</param>
  /// <returns>The raw text before the <paramref name="excludedTag"/>.</returns>
  public string ReadUntil(string excludedTag, bool raw = true)
  {
    if (excludedTag == null)
    {
      // With no end element given, the closing tag of the current token is used, e.g. "</svg>"
      // after reading an svg tag. Matching is case-insensitive.
      excludedTag = string.Format("</{0}>", TagName);
    }
    // find the end element
    int length = excludedTag.Length;
    for (int i = position; i < source.Length; i++)
    {
      if (string.Compare(excludedTag, 0, source, i, length, true) == 0)
      {
        int start = position;
        position = i + length;
        // found it: extract the string
        string result = source.Substring(start, i - start);
        if (raw)
        {
          return result;
        }
        // add tag name and attributes
        StringBuilder sb = new StringBuilder(result);
        // The opening tag is rebuilt from the parsed attributes, inserting them back to front so
        // they come out in dictionary order; the original quoting and spacing are not kept.
        sb.Insert(0, '>');
        for (int j = attributes.Count - 1; j >= 0; j--)
        {
          KeyValuePair<string, object> attribute = attributes.ElementAt(j);
          sb.Insert(0, string.Format(" {0}=\"{1}\"", attribute.Key, attribute.Value));
        }
        sb.Insert(0, "<" + TagName);
        // add ending tag
        sb.Append("</" + TagName + ">");
        return sb.ToString();
      }
    }
    // not found
    return string.Empty;
  }

  /// <summary>
  /// Advances past all whitespace characters.
  /// </summary>
  /// <returns>True if whitespace other than non-breaking spaces is found, false otherwise.</returns>
  public bool SkipWhitespace()
  {
    bool found = false;
    while (position < source.Length)
    {
      char c = source[position];
      if (!char.IsWhiteSpace(c))
      {
        break;
      }
      // Non-breaking spaces are skipped but do not count as a word break.
      found |= (c != '\u00a0' && c != '\u202f');
      position++;
    }
    return found;
  }

  /// <summary>
  /// Gets the current text element as normalized text (removing all sequences
  /// of whitespace characters and decoding &lt; and the like entities).
  /// </summary>
  /// <param name="preformatted">Whether to keep whitespace and only expand tabs.</param>
  /// <returns>HTML-decoded, normalized text.</returns>
  public string GetText(bool preformatted)
  {
    string result = string.Empty;
    if (text.Length > 0)
    {
      result = text;
      if (!preformatted)
      {
        // Each run of ASCII whitespace becomes a single space; decoding comes afterwards, so an
        // encoded &nbsp; survives as a non-breaking space.
        result = whitespaceRegex.Replace(result, " ");
      }
      else
      {
        // Tab stops fall every 8 columns.
        result = ExpandTabs(result, 8);
      }
      result = HttpUtility.HtmlDecode(result);
    }
    return result;
  }

  /// <summary>
  /// Replaces tabs with spaces in texts that contain tabs.
  /// </summary>
  /// <param name="s">Input string.</param>
  /// <param name="tabLength">Tab size, in characters.</param>
  /// <returns>Text decoded with tabs converted to spaces.</returns>
  private string ExpandTabs(string s, int tabLength)
  {
    // process tabs and other stuff if needed
    if (s.IndexOf('\t') > -1)
    {
      // The text is decoded before columns are counted, so an entity counts as one column; the
      // caller decodes the result a second time.
      s = HttpUtility.HtmlDecode(s);
      var result = new StringBuilder();
      int column = 0;
      foreach(var c in s)
      {
        switch (c)
        {
          case '\t':
            result.Append(' ');
            column++;
            // pad with spaces up to the next tab stop
            while (column % tabLength != 0)
            {
              result.Append(' ');
              column++;
            }
            break;
          case '\r':
          case '\n':
            result.Append(c);
            // The column count restarts on each line break, so tab stops are measured from the
            // start of every line.
            column = 0;
            break;
          default:
            result.Append(c);
            column++;
            break;
        }
      }
      s = result.ToString();
    }
    return s;
  }

  /// <summary>
  /// Sets the value of the current Text property.
  /// </summary>
  /// <param name="value">New value of the Text property.</param>
  private void SetText(string value)
  {
    text = value;
  }

  /// <summary>
  /// Sets the current value of the TagName property.
  /// </summary>
  /// <param name="tag">Tag associated with the token that was last parsed.</param>
  /// <remarks>Attributes are parsed and stored in the attributes dictionary.</remarks>
  private void SetTag(string tag)
  {
    tagName = string.Empty;
    attributes.Clear();
    if (tag.Length > 0)
    {
      // extract name and attributes
      Match match = tagRegex.Match(tag);
      // A tag with no whitespace has no attributes; a trailing slash is removed from its name, so
      // "br/" becomes "br".
      tagName = (match.Success ? match.Groups[1].Value.ToLower() : tag.ToLower().TrimEnd('/'));
      if (match.Success && match.Groups.Count > 2)
      {
        string attributeText = match.Groups[2].Value.Trim();
        ParseAttributes(attributeText);
      }
    }
  }

  /// <summary>
  /// Searches for a character in a string skipping enclosed sections (e.g. quoted strings).
  /// </summary>
  /// <param name="s">String to search in.</param>
  /// <param name="c">Character to search for.</param>
  /// <param name="start">Starting point.</param>
  /// <returns>Index of the first occurrence of the character that is not enclosed 
  /// in single or double quotes, or -1 if the character is not found.</returns>
  private static int IndexOfUnquoted(string s, char c, int start)
  {
    bool inSingleQuotes = false;
    bool inDoubleQuotes = false;
    for (int i = start; i < s.Length; i++)
    {
      if (s[i] == c)
      {
        if (!inSingleQuotes && !inDoubleQuotes)
        {
          return i;
        }
      }
      else if (s[i] == '\'' && !inDoubleQuotes)
      {
        // A quote of the other kind inside a quoted value is part of the value.
        inSingleQuotes = !inSingleQuotes;
      }
      else if (s[i] == '"' && !inSingleQuotes)
      {
        inDoubleQuotes = !inDoubleQuotes;
      }
    }
    return -1;
  }

  /// <summary>
  /// Searches for a character in a string skipping enclosed sections (e.g. quoted strings)
  /// </summary>
  /// <param name="s">String to search in.</param>
  /// <param name="c">Character to search for.</param>
  /// <returns>Index of the first occurrence of the character that is not enclosed in single or double quotes, or -1 if the character is not found.</returns>
  private static int IndexOfUnquoted(string s, char c)
  {
    return IndexOfUnquoted(s, c, 0);
  }

  /// <summary>
  /// Parses the attributes in the given string and updates the attributes dictionary.
  /// </summary>
  /// <param name="s">String to be parsed.</param>
  private void ParseAttributes(string s)
  {
    // attributes are separated by white space not enclosed
    // in single or double quotes
    char[] valueSeparators = new char[4]
    {
      ' ',
      '\t',
      '\n',
      '\r'
    };
    char[] nameSeparators = new char[5]
    {
      ' ',
      '\t',
      '\n',
      '\r',
      '='
    };
    // process all characters in the attribute
    int pos = 0;
    while (pos < s.Length)
    {
      // skip blanks before text
      while (pos < s.Length - 1 && char.IsWhiteSpace(s, pos))
      {
        pos++;
      }
      // seek the end of the attribute (blank or equal sign)
      int end = s.IndexOfAny(nameSeparators, pos);
      if (end < 0)
      {
        end = s.Length;
      }
      // extract the attribute name
      string name = s.Substring(pos, end - pos);
      // Removes the self-closing slash, so in "<img a=1/>" the name and value come out clean.
      name = name.TrimEnd('/');
      pos = end;
      // skip blanks before the equal sign
      while (pos < s.Length - 1 && char.IsWhiteSpace(s, pos))
      {
        pos++;
      }
      // look for the equal sign
      string value = null;
      if (pos < s.Length && s[pos] == '=')
      {
        // found the equal sign: skip all blanks following the equal sign
        pos++;
        while (pos < s.Length - 1 && char.IsWhiteSpace(s, pos))
        {
          pos++;
        }
        // find the end of this attribute (blank or unquoted quote)
        if (pos < s.Length)
        {
          char quote = s[pos];
          if (quote == '\'' || quote == '"')
          {
            // attribute is quoted: seek end of quote
            end = s.IndexOf(quote, pos + 1);
            if (end < 0)
            {
              end = s.Length;
            }
            // extract quoted value
            value = s.Substring(pos + 1, end - pos - 1);
          }
          else
          {
            // attribute is not quoted: seek end of attribute
            end = s.IndexOfAny(valueSeparators, pos + 1);
            if (end < 0)
            {
              end = s.Length;
            }
            // extract unquoted value; it runs on into a self-closing slash, which is dropped, while
            // a quoted value keeps its slashes
            value = s.Substring(pos, end - pos);
            value = value.TrimEnd('/');
          }
          // Skips the closing quote or the separator that follows the value.
          pos = end + 1;
        }
      }
      // An attribute without '=' is stored with a null value; a repeated name keeps the last
      // value.
      attributes[name] = value;
    }
  }

  #endregion // methods
}
