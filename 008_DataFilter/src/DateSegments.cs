using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// What a typed character did to the selected date segment.
/// </summary>
internal enum CharProcessType
{
    Invalid,
    ValidIncomplete,
    ValidComplete
}

/// <summary>
/// The date a date text box edits; IsInputAreaInit tells that the user has started typing.
/// </summary>
internal class DateValueModel
{
    private DateTime date = DateTime.Today;

    public bool IsInputAreaInit { get; set; }

    public DateTime GetDate() => date;

    public void Set(DateTime value) => date = value;

    internal int Get(char field) => field == 'y' ? date.Year : field == 'M' ? date.Month : date.Day;

    /// <summary>
    /// Sets the year, month or day; the day is held within the month.
    /// </summary>
    internal void Set(char field, int value)
    {
        int year = field == 'y' ? Math.Max(1, Math.Min(9999, value)) : date.Year;
        int month = field == 'M' ? Math.Max(1, Math.Min(12, value)) : date.Month;
        int day = field == 'd' ? value : date.Day;
        date = new DateTime(year, month, Math.Max(1, Math.Min(DateTime.DaysInMonth(year, month), day)), date.Hour, date.Minute, date.Second);
    }
}

/// <summary>
/// One part of a date's text: a field (day, month, year) or the literal text between fields.
/// </summary>
internal class DateSegment
{
    private readonly DateSegmentList list;

    public DateSegment(DateSegmentList list, char field, int width, string literal)
    {
        this.list = list;
        Field = field;
        Width = width;
        Literal = literal;
    }

    /// <summary>
    /// 'd', 'M' or 'y' for a field, '\0' for literal text.
    /// </summary>
    public char Field { get; }

    /// <summary>
    /// How many pattern letters the field has ("dd" is 2, "MMM" is 3).
    /// </summary>
    public int Width { get; }

    public string Literal { get; }

    public int Start { get; private set; }

    public int Length { get; private set; }

    public bool IsField => Field != '\0';

    /// <summary>
    /// Most digits the field takes.
    /// </summary>
    public int MaxDigits => Field == 'y' ? (Width <= 2 ? 2 : 4) : 2;

    /// <summary>
    /// Writes the segment's text and notes where it stands.
    /// </summary>
    public void Append(StringBuilder sb)
    {
        Start = sb.Length;
        sb.Append(Text);
        Length = sb.Length - Start;
    }

    private string Text
    {
        get
        {
            if (!IsField)
                return Literal;
            DateTime date = list.Model.GetDate();
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            switch (Field)
            {
                case 'y':
                    return Width <= 2 ? (date.Year % 100).ToString("00") : date.Year.ToString(new string('0', Width));
                case 'M':
                    return Width >= 4 ? format.GetMonthName(date.Month) : Width == 3 ? format.GetAbbreviatedMonthName(date.Month) : date.Month.ToString(Width == 2 ? "00" : "0");
                default:
                    return date.Day.ToString(Width >= 2 ? "00" : "0");
            }
        }
    }

    /// <summary>
    /// True when a typed character is this literal's (a separator typed to move on).
    /// </summary>
    public bool MatchesNext(char c) => !IsField && Literal.Trim().IndexOf(c) >= 0;
}

/// <summary>
/// The segments of a date text (from a date pattern, the culture's short date by default) and the
/// selected field that keys and typed digits change.
/// </summary>
internal class DateSegmentList
{
    private readonly List<DateSegment> segments = new List<DateSegment>();
    private string pending = "";
    private bool allSelected;

    public event EventHandler ValueChanged;

    internal DateValueModel Model { get; private set; } = new DateValueModel();

    public int SelectedIndex { get; private set; }

    public int Count => segments.Count;

    public DateSegment this[int index] => segments[index];

    /// <summary>
    /// True while the whole text, not one field, is selected.
    /// </summary>
    public bool AnyBoundSelected => allSelected;

    public int SelectStart => segments.Count > 0 ? segments[SelectedIndex].Start : 0;

    public int SelectLen => segments.Count > 0 ? segments[SelectedIndex].Length : 0;

    /// <summary>
    /// Splits the pattern (empty: the culture's short date pattern) into segments over the model.
    /// </summary>
    public void Bind(DateValueModel model, string pattern)
    {
        Model = model;
        segments.Clear();
        pending = "";
        if (string.IsNullOrEmpty(pattern))
            pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        var literal = new StringBuilder();
        for (int i = 0; i < pattern.Length;)
        {
            char c = pattern[i];
            int n = 1;
            while (i + n < pattern.Length && pattern[i + n] == c)
                n++;
            if ((c == 'd' && n <= 2) || c == 'M' || c == 'y')
            {
                if (literal.Length > 0)
                    segments.Add(new DateSegment(this, '\0', 0, literal.ToString()));
                literal.Clear();
                segments.Add(new DateSegment(this, c, n, null));
            }
            else if (c == '\'')
            {
                int end = pattern.IndexOf('\'', i + 1);
                literal.Append(end < 0 ? pattern.Substring(i + 1) : pattern.Substring(i + 1, end - i - 1));
                n = end < 0 ? pattern.Length - i : end - i + 1;
            }
            else
                literal.Append(c == '/' ? CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator : new string(c, n));
            i += n;
        }
        if (literal.Length > 0)
            segments.Add(new DateSegment(this, '\0', 0, literal.ToString()));
        MoveFirst();
    }

    public void SetBoundOnly(bool value)
    {
        CommitInput();
        allSelected = value;
    }

    public void Increment() => Step(1);

    public void Decrement() => Step(-1);

    private void Step(int delta)
    {
        CommitInput();
        DateSegment s = Selected;
        if (s == null)
            return;
        int value = Model.Get(s.Field) + delta;
        if (s.Field == 'M')
            value = (value + 11) % 12 + 1;
        else if (s.Field == 'd')
        {
            DateTime date = Model.GetDate();
            int days = DateTime.DaysInMonth(date.Year, date.Month);
            value = (value + days - 1) % days + 1;
        }
        Model.Set(s.Field, value);
        OnValueChanged();
    }

    public void MoveFirst() => Select(FindField(-1, 1, false));

    public void MoveLast() => Select(FindField(segments.Count, -1, false));

    public void MoveLeft(bool wrap) => Select(FindField(SelectedIndex, -1, wrap));

    public void MoveRight(bool wrap) => Select(FindField(SelectedIndex, 1, wrap));

    /// <summary>
    /// Selects the field at a caret position of the text.
    /// </summary>
    public void SelectRelative(int position)
    {
        int best = -1;
        for (int i = 0; i < segments.Count; i++)
            if (segments[i].IsField && (best < 0 || segments[i].Start <= position))
                best = i;
        Select(best);
    }

    /// <summary>
    /// Types a character into the selected field: digits set it (a field is complete at its last
    /// digit or when no further digit fits), anything else is invalid.
    /// </summary>
    public CharProcessType ApplyChar(KeyPressEventArgs e)
    {
        DateSegment s = Selected;
        if (s == null || !char.IsDigit(e.KeyChar))
            return CharProcessType.Invalid;
        pending += e.KeyChar;
        int value = int.Parse(pending, CultureInfo.InvariantCulture);
        if (s.Field == 'y')
        {
            if (pending.Length < s.MaxDigits)
                return CharProcessType.ValidIncomplete;
            Model.Set('y', s.MaxDigits == 2 ? 2000 + value : value);
            pending = "";
            OnValueChanged();
            return CharProcessType.ValidComplete;
        }
        int max = s.Field == 'M' ? 12 : DateTime.DaysInMonth(Model.GetDate().Year, Model.GetDate().Month);
        if (value > max)
        {
            pending = e.KeyChar.ToString();
            value = e.KeyChar - '0';
        }
        if (value == 0)
            return CharProcessType.ValidIncomplete;
        Model.Set(s.Field, value);
        OnValueChanged();
        if (pending.Length >= s.MaxDigits || value * 10 > max)
        {
            pending = "";
            return CharProcessType.ValidComplete;
        }
        return CharProcessType.ValidIncomplete;
    }

    /// <summary>
    /// Ends the typing in the selected field (two typed year digits are a year of this century).
    /// </summary>
    public void CommitInput()
    {
        DateSegment s = Selected;
        if (s != null && s.Field == 'y' && pending.Length > 0)
        {
            int value = int.Parse(pending, CultureInfo.InvariantCulture);
            Model.Set('y', pending.Length <= 2 ? 2000 + value : value);
            pending = "";
            OnValueChanged();
        }
        pending = "";
    }

    private DateSegment Selected => SelectedIndex >= 0 && SelectedIndex < segments.Count && segments[SelectedIndex].IsField ? segments[SelectedIndex] : null;

    private int FindField(int from, int step, bool wrap)
    {
        for (int i = from + step, n = 0; n <= segments.Count; i += step, n++)
        {
            if (i < 0 || i >= segments.Count)
            {
                if (!wrap)
                    return -1;
                i = i < 0 ? segments.Count - 1 : 0;
            }
            if (segments[i].IsField)
                return i;
        }
        return -1;
    }

    private void Select(int index)
    {
        CommitInput();
        allSelected = false;
        if (index >= 0)
            SelectedIndex = index;
    }

    private void OnValueChanged() => ValueChanged?.Invoke(this, EventArgs.Empty);
}
