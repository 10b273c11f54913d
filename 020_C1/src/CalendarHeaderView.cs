/*
 * Builds and refreshes the title bar shown above a C1Schedule, made of two browse buttons, a
 * title, a text describing the selected dates, an optional image and a row of group navigation
 * buttons. The constructor creates every element once, DoLayout docks them by the current
 * RightToLeft, and Refresh restyles them from the owner's theme, enables the navigation buttons,
 * sets the bar height and writes the date text. Button clicks call back into the owning schedule
 * to scroll dates or move through group pages. GetRangeString and Trim shorten a date pattern so a
 * range of dates does not repeat the parts its two ends share.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using C1.Framework;
using System.Drawing;
using System.Globalization;

/// <summary>
/// Represents the header bar of the C1Schedule control.
/// </summary>
internal class CalendarHeaderView : XView
{
    /// <summary>
    /// The owning schedule, set through Scheduler; the theme, the selected dates, the group lists
    /// and all navigation come from it.
    /// </summary>
    C1.Win.Schedule.C1Schedule _owner;
    DockPanel _dockPanel;
    TextElement _title;
    TextElement _info;
    ImageElement _image;
    EllipticalSpinButton _prev;
    EllipticalSpinButton _next;
    StackPanel _browsePanel;
    StackPanel _navPanel;
    internal CalendarHeaderView()
    {
        ShowToolTips = false;
        ScrollBars = ScrollBars.None;
        AutoSizeElement = AutoSizeElement.Both;
        Element = _dockPanel = new DockPanel();

        // These increments reach Navigate_Click as ScrollBy amounts; DoLayout swaps them when the
        // layout is right-to-left.
        _prev = new EllipticalSpinButton(new Style(), -1);
        _next = new EllipticalSpinButton(new Style(), 1);

        Style hStyle = new Style();
        hStyle.VerticalAlignment = Alignment.Center;
        _browsePanel = new StackPanel(hStyle, true);
        // The space-only text elements act as fixed gaps before, between and after the two browse
        // buttons.
        _browsePanel.Children.Add(new TextElement("    "));
        _browsePanel.Children.Add(_prev);
        _browsePanel.Children.Add(new TextElement("   "));
        _browsePanel.Children.Add(_next);
        _browsePanel.Children.Add(new TextElement("    "));

        ((SpinButton)_prev).Incremented += new EventHandler<IncrementEventArgs>(Navigate_Click);
        ((SpinButton)_next).Incremented += new EventHandler<IncrementEventArgs>(Navigate_Click);

        _title = new TextElement(" Calendar");

        _navPanel = new StackPanel(hStyle.Clone(), true);
        _navPanel.Style.Padding = new Thickness(4,0);

        // All six group buttons share NavigateGroup_Click, and their Increment picks the step:
        // -100 and 100 are replaced there by the page size, other values are passed on unchanged.
        // Refresh enables the buttons with a positive Increment only when a later checked group
        // exists, and the rest only when an earlier one does.
        SpinButton page = new SpinButton(new Style(), '9', -10000);
        page.Incremented += new EventHandler<IncrementEventArgs>(NavigateGroup_Click);
        _navPanel.Children.Add(page);

        page = new SpinButton(new Style(), '7', -100);
        page.Incremented += new EventHandler<IncrementEventArgs>(NavigateGroup_Click);
        _navPanel.Children.Add(page);

        page = new SpinButton(new Style(), -1);
        page.Incremented += new EventHandler<IncrementEventArgs>(NavigateGroup_Click);
        _navPanel.Children.Add(page);

        page = new SpinButton(new Style(), 1);
        page.Incremented += new EventHandler<IncrementEventArgs>(NavigateGroup_Click);
        _navPanel.Children.Add(page);

        page = new SpinButton(new Style(), '8', 100);
        page.Incremented += new EventHandler<IncrementEventArgs>(NavigateGroup_Click);
        _navPanel.Children.Add(page);

        page = new SpinButton(new Style(), ':', 10000);
        page.Incremented += new EventHandler<IncrementEventArgs>(NavigateGroup_Click);
        _navPanel.Children.Add(page);

        _image = new ImageElement();
        _image.Style = new Style();
        _image.Style.Padding = new Thickness(4);
        _image.Style.ImageAlignment = ImageAlignment.Near;
        _image.Style.ImageScaling = ImageScaling.ShrinkOnly;
        _info = new TextElement("");

        DoLayout();


    }

    /// <summary>
    /// Clears and re-adds the same elements, so it can run again on every RightToLeft change; in
    /// both branches _info is added last with Fill.
    /// </summary>
    void DoLayout()
    {
        if (_dockPanel.Children.Count > 0)
            _dockPanel.Children.Clear();

        // Left-to-right uses -1 for the previous button and 1 for the next; the else branch swaps
        // both the increments and the docking sides.
        if (RightToLeft == RightToLeft.No)
        {
            _prev.Increment = -1;
            _next.Increment = 1;
            _navPanel.Style.Border = new Thickness(1, 0, 0, 1);
            _dockPanel.AddChild(_browsePanel, System.Windows.Forms.DockStyle.Left);
            _dockPanel.AddChild(_title, System.Windows.Forms.DockStyle.Left);
            _dockPanel.AddChild(_navPanel, System.Windows.Forms.DockStyle.Right);
            _dockPanel.AddChild(_image, System.Windows.Forms.DockStyle.Right);
            _dockPanel.AddChild(_info, System.Windows.Forms.DockStyle.Fill);
        }
        else
        {
            _prev.Increment = 1;
            _next.Increment = -1;
            _navPanel.Style.Border = new Thickness(0, 0, 1, 1);
            _dockPanel.AddChild(_browsePanel, System.Windows.Forms.DockStyle.Right);
            _dockPanel.AddChild(_title, System.Windows.Forms.DockStyle.Right);
            _dockPanel.AddChild(_navPanel, System.Windows.Forms.DockStyle.Left);
            _dockPanel.AddChild(_image, System.Windows.Forms.DockStyle.Left);
            _dockPanel.AddChild(_info, System.Windows.Forms.DockStyle.Fill);
        }
    }

    /// <summary>
    /// The getter reads the owner's theme; the setter ignores the value and only calls Refresh, so
    /// assigning just repaints with the owner's theme.
    /// </summary>
    internal C1.Win.Schedule.UI.ScheduleTheme CurrentTheme
    {
        get
        {
            return _owner.Theme;
        }
        set
        {
            Refresh();
        }
    }

    internal C1.Win.Schedule.C1Schedule Scheduler
    {
        get
        {
            return _owner;
        }
        set
        {
            _owner = value;
        }
    }

    /// <summary>
    /// Example: with GroupPageSize 4, the -100 button calls NavigateToScheduleGroup(-4). Focus then
    /// returns to the schedule's view.
    /// </summary>
    void NavigateGroup_Click(object sender, IncrementEventArgs e)
    {
        int g = e.Increment;
        switch (g)
        {
            case -100:
                g = -_owner.GroupPageSize;
                break;
            case 100:
                g = _owner.GroupPageSize;
                break;
        }
        _owner.NavigateToScheduleGroup(g);
        _owner.View.Focus();
    }

    /// <summary>
    /// Increment 0 jumps to today; any other value scrolls the view by that amount. Refresh follows
    /// so the date text matches the new selection.
    /// </summary>
    void Navigate_Click(object sender, IncrementEventArgs e)
    {
        if (e.Increment == 0)
            _owner.GoToDate(DateTime.Today);
        else _owner.View.ScrollBy(e.Increment);
        Refresh();
        _owner.View.Focus();
    }

    protected override void OnSizeChanged(EventArgs a)
    {
        // Marks the element tree dirty so its layout is recomputed for the new size.
        Element.SetDirty();
        base.OnSizeChanged(a);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        // Keeps the bar hidden while the owner's ShowTitle is false, even when something else
        // makes it visible.
        if (Visible && !Scheduler.ShowTitle)
            Visible = false;
        base.OnVisibleChanged(e);
        Refresh();
    }

    public override void Refresh()
    {
        // Styling and sizing run only with a theme, an owner and a visible bar; base.Refresh runs
        // in any case unless the empty-group return below is taken.
        if (CurrentTheme != null && _owner != null && Visible)
        {
            _owner.ApplyCursor(this);
            _dockPanel.Style = CurrentTheme.Header;

            _title.Text = CurrentTheme.TitleText;
            _title.Style = CurrentTheme.Title;
            // The info style is cloned so flipping its alignment for right-to-left does not alter
            // the theme's own style object.
            _info.Style = CurrentTheme.Info.Clone();
            if (RightToLeft == RightToLeft.Yes)
            {
                if (_info.Style.HorizontalAlignment == Alignment.Near)
                    _info.Style.HorizontalAlignment = Alignment.Far;
                else if (_info.Style.HorizontalAlignment == Alignment.Far)
                    _info.Style.HorizontalAlignment = Alignment.Near;
            }

            _browsePanel.Visible = CurrentTheme.ShowBrowseButtons;
            // The group navigation row shows only when ShowGroupNavigation is on and fewer groups
            // are visible than exist.
            _navPanel.Visible = _owner.ShowGroupNavigation && _owner.VisibleGroupItems.Count < _owner.GroupItems.Count;

            if (_browsePanel.Visible)
            {
                _next.Style = _prev.Style = CurrentTheme.Button;
                if (CurrentTheme.ImagePrevious == null) _prev.Text = CurrentTheme.SymbolPrevious.ToString();
                else _prev.Image = CurrentTheme.ImagePrevious;
                if (CurrentTheme.ImageNext == null) _next.Text = CurrentTheme.SymbolNext.ToString();
                else _next.Image = CurrentTheme.ImageNext;
                _prev.Circle = _next.Circle = CurrentTheme.RoundBrowseButtons;
            }

            if (_navPanel.Visible)
            {
                _navPanel.Style.BorderColor = CurrentTheme.Common.BorderColor;
                // A clone of the theme button style with transparent background; when the theme
                // has no hot style, one is built using the selected month day header's back color.
                Style btn = CurrentTheme.Button.Clone();
                btn.BackColor = btn.BackColor2 = Color.Transparent;
                btn.GradientMode = GradientMode.None;
                if (btn.Hot == null)
                {
                    btn.Hot = btn.Clone();
                    btn.Hot.BackColor = CurrentTheme.Palette.MonthDayHeaderSelectedStyle.BackColor;
                }
                // Font, border, margins and padding are set identically on the normal and hot
                // styles.
                btn.Hot.Font =  btn.Font = new Font("Webdings", 10);
                btn.Hot.Border = btn.Border = btn.Hot.Margins = btn.Margins = btn.Hot.Padding = btn.Padding = new Thickness(0);
                btn.Indent = 0;
                btn.VerticalAlignment = Alignment.Center;

                // Example: groups A to E, C and D visible, B unchecked, A checked, E unchecked:
                // the backward scan finds A so hasPrev is true, the forward scan finds nothing so
                // hasNext stays false.
                bool hasPrev = false, hasNext = false;
                C1.Win.Schedule.ScheduleGroupItemCollection visGroups = Scheduler.VisibleGroupItems;
                // With no visible groups this return leaves Refresh entirely, skipping sizing, the
                // date text and base.Refresh.
                if (visGroups.Count == 0) return;
                C1.Win.Schedule.ScheduleGroupItemCollection allGroups = Scheduler.GroupItems;
                int idx = allGroups.IndexOf(visGroups[0]);
                if (idx > 0)
                {
                    for (int i = idx - 1; i >= 0; i--)
                    {
                        if (allGroups[i].IsChecked)
                        {
                            hasPrev = true;
                            break;
                        }
                    }
                }
                idx = allGroups.IndexOf(visGroups[visGroups.Count - 1]);
                if (idx < allGroups.Count - 1)
                {

                    for (int i = idx + 1; i < allGroups.Count; i++)
                    {
                        if (allGroups[i].IsChecked)
                        {
                            hasNext = true;
                            break;
                        }
                    }
                }
                foreach (SpinButton del in _navPanel.Children)
                {
                    SpinButton nav = del;
                    nav.Enabled = nav.Increment > 0 ? hasNext : hasPrev;
                    del.Style = btn;
                }
            }

            // The height is the tallest "MM" sample of the title, info and, when shown, button
            // styles, plus 8; a tallest sample of 17 gives Height 25. Height is written and the
            // title marked dirty only when it changes.
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(Handle))
            {
                SizeF f1 = _title.Measure(CurrentTheme.Title, graphics, "MM");
                SizeF f2 = _info.Measure(CurrentTheme.Header, graphics, "MM");
                int h = (int)Math.Max(f1.Height, f2.Height);
                if (_browsePanel.Visible)
                {
                    SizeF f3 = new TextElement(CurrentTheme.Button).Measure(graphics, "MM");
                    h = (int)Math.Max(h, f3.Height);
                    _dockPanel.SetDirty(true);
                }
                if (Height != h + 8)
                {
                    Height = h + 8;
                    _title.SetDirty(true);
                }
            }

            // Load theme info value format
            string format = _owner.Theme.Info.Format;
            // The theme's Info format is turned into a date pattern for the calendar culture; an
            // empty result falls back to the fixed pattern.
            format = C1.Win.Schedule.Utils.ParseDateFormatIntoDatePattern(format, _owner.CalendarInfo.CultureInfo).Trim();
            if (string.IsNullOrEmpty(format))
            {
                format = "MMMM d, yyy";
            }

            string info = "";
            // No selected dates leaves the text empty, one date is formatted directly, and more
            // use the first and last dates as a range; the range drops shared month parts in every
            // view except MonthView.
            if (_owner.SelectedDates.Length > 0)
            {
                if (_owner.SelectedDates.Length == 1)
                    info = _owner.SelectedDates[0].ToString(format, _owner.CalendarInfo.CultureInfo);
                else
                {
                    info = GetRangeString(_owner.SelectedDates[0], _owner.SelectedDates[_owner.SelectedDates.Length - 1],
                        format, (_owner.ViewType != C1.Win.Schedule.ScheduleViewEnum.MonthView), _owner.CalendarInfo.CultureInfo);
                }
            }
            _info.Text = info;


            _image.Image = CurrentTheme.TitleImage;
            if (_image.Image != null)
            {
                _image.Height = Height;
                // Keeps the image's aspect ratio: the height left after vertical padding is scaled
                // by width over height, then horizontal padding is added; a 40 by 20 image with 17
                // pixels left gives 34 plus the padding.
                _image.Width = _image.Style.Padding.Width + (Height - _image.Style.Padding.Height) * _image.Image.Width / _image.Image.Height;
            }

            _dockPanel.Invalidate(true);
        }

        base.Refresh();
    }

    /// <summary>
    /// Returns "start - end", formatting the start with f and the end with format; a part both
    /// dates share is cut from the end pattern if it leads, or from the start pattern if it trails.
    /// </summary>
    private static string GetRangeString(DateTime selectionStart, DateTime selectionEnd, string format, bool isEqualMonth, CultureInfo info)
    {
        string dateSeparator = info.DateTimeFormat.DateSeparator;

        if (isEqualMonth)
        {
            string f = format;

            // Remove year
            if (selectionStart.Year == selectionEnd.Year)
            {
                int yearIdx = f.IndexOf('y');
                if (yearIdx >= 0)
                {
                    // A year before the month or day leads, so every 'y' and the listed literal
                    // suffixes are removed from the end pattern; otherwise the start pattern is
                    // cut from the first 'y'. Example, same month: "MMMM d, yyyy" gives f "MMMM
                    // d", then the month rule turns format into "d, yyyy", producing "<month> 3 -
                    // 9, <year>".
                    if (yearIdx < f.IndexOf('M') ||
                        yearIdx < f.IndexOf('d'))
                    {
                        // (2003), YYYY, 2003, ..., (2030)
                        format = format.Replace("y", "");
                        format = format.Replace("年", "");
                        format = format.Replace("г.", "");
                        format = Trim(format, dateSeparator);
                    }
                    else
                    {
                        // (2003), 2003, ..., YYYY, (2030)
                        f = f.Remove(yearIdx);
                        f = Trim(f, dateSeparator);
                    }
                }

                // Remove month
                if (selectionStart.Month == selectionEnd.Month)
                {
                    int monthIdx = f.IndexOf('M');
                    if (monthIdx >= 0)
                    {
                        // A month before the first day is dropped from the end pattern, a month
                        // after the last day truncates the start pattern, and a month between day
                        // parts stays in both.
                        if (monthIdx < f.IndexOf('d'))
                        {
                            // d/M/yyyy
                            format = format.Replace("M", "");
                            format = format.Replace("月", "");
                            format = Trim(format, dateSeparator);
                        }
                        else if (monthIdx > f.LastIndexOf('d'))
                        {
                            // yyyy/d/M
                            f = f.Remove(monthIdx);
                            f = Trim(f, dateSeparator);
                        }
                    }
                }
            }

            string s1, s2;
            
            // Format for undefined format or only one <Y>, <M> or <D>.
            if (f == "d")
                s1 = selectionStart.Day.ToString();
            else s1 = selectionStart.ToString(f, info);
            if (format == "d")
                s2 = selectionEnd.Day.ToString();
            else s2 = selectionEnd.ToString(format, info);
            return s1 + " - " + s2;
        }
        else
        {
            // Remove day
            format = format.Replace("d", "");
            format = format.Replace("日", "");
            format = format.Replace(',', ' ').Trim();
            while (format.Contains("  "))
            {
                format = format.Replace("  ", " ").Trim();
            }
            if (format.StartsWith(dateSeparator))
                format = format.Replace(dateSeparator, "");
            format = format.Trim();

            string f = format;

            // Remove year
            if (selectionStart.Year == selectionEnd.Year)
            {
                int yearIdx = f.IndexOf('y');
                // Same year and month empties f, so only the end date is formatted; same year with
                // different months and a trailing year gives f "MMMM" and "<month> - <month>
                // <year>".
                if (selectionStart.Month == selectionEnd.Month)
                    f = string.Empty;
                else
                    if (yearIdx >= 0)
                {
                    if (yearIdx < f.IndexOf('M') ||
                        yearIdx < f.IndexOf('d'))
                    {
                        // (2003), YYYY, 2003, ..., (2030)
                        format = format.Replace("y", "");
                        format = format.Replace("年", "");
                        format = format.Replace("г.", "");
                        format = Trim(format, dateSeparator);
                    }
                    else
                    {
                        // (2003), 2003, ..., YYYY, (2030)
                        f = f.Remove(yearIdx);
                        f = Trim(f, dateSeparator);
                    }
                }
            }

            // Format date range.
            if (!string.IsNullOrEmpty(f))
            {
                string s1, s2;
                if (f == "M")
                    s1 = selectionStart.Month.ToString();
                else
                    s1 = selectionStart.ToString(f, info);
                if (format == "M")
                    s2 = selectionEnd.Month.ToString();
                else
                    s2 = selectionEnd.ToString(format, info);

                return s1 + " - " + s2;
            }
            else
            {
                string s1 = format == "M" ? selectionEnd.Month.ToString() : selectionEnd.ToString(format, info);
                return s1;
            }
        }
    }

    /// <summary>
    /// Trims whitespace, strips commas and date separators one character at a time from both ends,
    /// then collapses double spaces.
    /// </summary>
    private static string Trim(string s, string dateSeparator)
    {
        s = s.Trim();
        while (s.EndsWith(",") || s.EndsWith(dateSeparator))
            s = s.Remove(s.Length - 1, 1).Trim();
        while (s.StartsWith(",") || s.StartsWith(dateSeparator))
            s = s.Remove(0, 1).Trim();
        while (s.Contains("  "))
            s = s.Replace("  ", " ");
        return s;
    }

    protected override void OnRightToLeftChanged(EventArgs e)
    {
        base.OnRightToLeftChanged(e);
        // The docking sides and the button increments depend on RightToLeft, so layout is redone
        // before refreshing.
        DoLayout();
        Refresh();
    }
}
