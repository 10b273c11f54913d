internal class ExpressionText
{
    /// <summary>
    /// Determine if a char is a separator.
    /// </summary>
    /// <param name="c"> The char to determine.</param>
    /// <returns> True if Symbol or Punctuation, false if is the underscore character '_'. </returns>
    internal static bool IsDelimiter(char c)
    {
        // Symbols, separators, punctuation and CR/LF split words; letters and digits never do. Tab
        // is neither separator nor punctuation, so it does not split.
        if ((char.IsSymbol(c) &&
            !char.IsDigit(c) &&
            !char.IsLetter(c)) ||
            (char.IsSeparator(c) ||
            char.IsPunctuation(c) ||
            c == '\r' || c == '\n'))
        {
            // Underscore is connector punctuation, so it is excluded here to keep names like a_b
            // whole.
            if (c == '_')
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Get the pos of the beginning of the word.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="pos">The pos.</param>
    /// <returns>The word start related to the text char.</returns>
    internal static int FindTokenStart(string text, int pos)
    {
        // pos is a cursor, so scanning starts one character before it. In "a+bc", pos 4 stops at
        // '+' and returns 2, and pos 0 returns 0.
        pos--;
        for (; text.Length > pos && ((pos > 0) && !IsDelimiter(text[pos])); pos--)
        {
        }

        // A word reaching index 0 starts the text; if text[0] is a delimiter, the word starts at
        // 1.
        if ((pos == 0) && (text.Length > pos) && !IsDelimiter(text[pos]))
        {
            return 0;
        }
        else
        {
            return pos + 1;
        }
    }

    /// <summary>
    /// Get the pos of the end of the word.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="pos">The pos.</param>
    /// <returns>The word end text char related to the text char.</returns>
    internal static int FindTokenEnd(string text, int pos)
    {
        for (; text.Length > pos && !IsDelimiter(text[pos]); pos++)
        {
        }

        return pos;
    }

    /// <summary>
    /// Get the word at the char i after i.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="posAhead">The position ahead char.</param>
    /// <returns>The word start to pos.</returns>
    internal static string GetTokenUpToCursor(string text, int posAhead)
    {
        int start = FindTokenStart(text, posAhead);

        // A position past the end is clamped to the last character, and the character at posAhead
        // is included: "a+bc" with 3 gives "bc".
        posAhead = text.Length <= posAhead ? text.Length - 1 : posAhead;

        int length = posAhead - start + 1;

        return text.Substring(start, length);
    }

    /// <summary>
    /// Get word at.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="posAt">The position at.</param>
    /// <returns>The word found related to the char at posAt.</returns>
    internal static string GetWordAt(string text, int posAt)
    {
        int start = FindTokenStart(text, posAt);
        int end = FindTokenEnd(text, posAt);

        int length = end - start;

        return text.Substring(start, length);
    }

    /// <summary>
    /// Calculates the index of the current argument, if cursor is before first comma, index is 1, etc.
    /// </summary>
    /// <param name="input">The input text.</param>
    /// <returns>The current argument index.</returns>
    internal static int CountArguments(string input)
    {
        int brackets = 1;
        int arguments = 1;
        int i = 1;

        // Input must start with '(' and not continue with ')'; "()" gives 0.
        if (string.IsNullOrWhiteSpace(input) || input.Length < 2 || ((input.Length > 1 && input[i] == ')') || (input.Length > 0 && input[0] != '(')))
        {
            return 0;
        }

        while ((brackets != 0) && (i < input.Length))
        {
            if (input[i] == '(')
            {
                brackets++;
            }

            if (input[i] == ')')
            {
                brackets--;
            }

            // Only commas at the outer depth count, and the scan stops at the matching ')': "(a,
            // f(b, c), d" gives 3.
            if (input[i] == ',' && brackets == 1)
            {
                arguments++;
            }

            i++;
        }

        return arguments;
    }

    /// <summary>
    /// The height of a line of the text in the style's font, which the completion popup keeps
    /// below the caret's line.
    /// </summary>
    internal static int GetItemSize(string text, C1.Framework.Style style)
    {
        System.Drawing.Font font = style.Font ?? System.Windows.Forms.Control.DefaultFont;
        return System.Windows.Forms.TextRenderer.MeasureText(string.IsNullOrEmpty(text) ? " " : text, font).Height;
    }
}
