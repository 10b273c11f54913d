// Stand-in for the calendar library (C1.Win.Calendar): C1DateEdit, a date editor with a drop-down
// month calendar (a DateTimePicker dropping down the C1CalendarView below; EmptyAsNull gives it a check
// box, unchecked meaning no date), and C1CalendarView, a month calendar drawn here with the culture
// settings it is given. Their style settings keep the colours given; the font is shown. Written from
// the parts' callers.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Win.Input;

namespace C1.Win.Calendar
{
    public class CalendarCommonStyle
    {
        public Font Font { get; set; }
    }

    public class CalendarStyles
    {
        public CalendarCommonStyle Common { get; } = new CalendarCommonStyle();
    }

    public class DateEditStyles
    {
        public EditorStyles Editor { get; } = new EditorStyles();
        public CalendarStyles Calendar { get; } = new CalendarStyles();
    }

    public class C1DateEdit : DateTimePicker
    {
        public C1DateEdit()
        {
            Format = DateTimePickerFormat.Short;
            // the picker has a drop-down button and no up/down buttons
            ButtonsSettings.UpDownButton.Width = 0;
        }

        /// <summary>Kept for the editor's owner (the picker's own auto-size would shrink it to its button).</summary>
        public new bool AutoSize { get; set; }

        public ErrorInfo ErrorInfo { get; } = new ErrorInfo();
        public FormatType FormatType { get; set; }
        public DateEditStyles Styles { get; } = new DateEditStyles();
        public ButtonsSettings ButtonsSettings { get; } = new ButtonsSettings(false, true, false, false);

        /// <summary>With EmptyAsNull a check box tells whether there is a date.</summary>
        public bool EmptyAsNull
        {
            get => ShowCheckBox;
            set
            {
                ShowCheckBox = value;
                // the check box stands where an editor's up/down buttons would
                ButtonsSettings.UpDownButton.Width = value ? SystemInformation.MenuCheckSize.Width + 16 : 0;
            }
        }

        /// <summary>The date, DBNull when EmptyAsNull and unchecked.</summary>
        public new object Value
        {
            get => ShowCheckBox && !Checked ? DBNull.Value : (object)base.Value.Date;
            set
            {
                if (value is DateTime d)
                {
                    base.Value = d < MinDate ? MinDate : d > MaxDate ? MaxDate : d;
                    if (ShowCheckBox) Checked = true;
                }
                else if (ShowCheckBox) Checked = false;
            }
        }

        /// <summary>The date as shown (Mono's picker has no text before it is drawn).</summary>
        public override string Text
        {
            get => base.Value.ToString("d", CultureInfo.CurrentCulture);
            set => base.Text = value;
        }

        public int GetDeviceDpi()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero)) return (int)g.DpiX;
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            var f = Styles.Editor.Font;
            if (f != null && !Equals(Font, f)) Font = f;
            f = Styles.Calendar.Common.Font;
            if (f != null && !Equals(CalendarFont, f)) CalendarFont = f;
        }

        ToolStripDropDown _dropDown;
        C1CalendarView _calendar;

        /// <summary>The drop-down button drops down this library's month calendar: Mono's
        /// picker draws its own without days. A click on a day sets the date and closes it.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.X >= Width - ButtonsSettings.DropDownButton.Width - 2) DropDownCalendar();
            else base.OnMouseDown(e);
        }

        void DropDownCalendar()
        {
            if (_dropDown == null)
            {
                _calendar = new C1CalendarView();
                _calendar.DateSelected += (s, e) => { Value = _calendar.SelectedDate; _dropDown.Close(); };
                _dropDown = new ToolStripDropDown { Padding = Padding.Empty };
                // the editor takes the focus back (Mono leaves it in the closed drop-down)
                _dropDown.Closed += (s, e) => Focus();
                _dropDown.Items.Add(new ToolStripControlHost(_calendar) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = _calendar.Size });
            }
            _calendar.Font = CalendarFont;
            _calendar.MinDate = MinDate;
            _calendar.MaxDate = MaxDate;
            _calendar.SelectedDate = base.Value;
            _dropDown.Show(this, 0, Height);
            _calendar.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _dropDown?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A month of days: arrows (and PageUp/PageDown) change the month, a click or Enter picks the
    /// day (DateSelected), arrow keys move the day; days outside MinDate..MaxDate are grey.</summary>
    public class C1CalendarView : Control
    {
        const int CellW = 26, CellH = 20;
        DateTime _selected = DateTime.Today, _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        DateTime _min = DateTime.MinValue, _max = DateTime.MaxValue;

        public C1CalendarView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Size = GetPreferredSize(Size.Empty);
        }

        /// <summary>Raised when a day is picked (clicked, or Enter).</summary>
        public event EventHandler DateSelected;

        public int MaxSelectionCount { get; set; } = 1;
        public bool ShowWeekNumbers { get; set; }
        public DayOfWeek FirstDayOfWeek { get; set; } = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        public System.Globalization.Calendar Calendar { get; set; } = CultureInfo.CurrentCulture.Calendar;
        public CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentCulture;
        public CalendarWeekRule CalendarWeekRule { get; set; } = CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
        public bool ShowToday { get; set; } = true;
        public bool ShowArrowButtons { get; set; } = true;
        public bool VerticalOrientationLayout { get; set; }

        public DateTime MinDate { get => _min; set { _min = value; if (_max < _min) _max = _min; SelectedDate = _selected; } }
        public DateTime MaxDate { get => _max; set { _max = value; if (_min > _max) _min = _max; SelectedDate = _selected; } }

        /// <summary>The picked day (held within MinDate..MaxDate); its month is shown.</summary>
        public DateTime SelectedDate
        {
            get => _selected;
            set
            {
                _selected = (value < _min ? _min : value > _max ? _max : value).Date;
                _month = new DateTime(_selected.Year, _selected.Month, 1);
                Invalidate();
            }
        }

        /// <summary>Takes a theme object of the theme library (this stand-in keeps its own look).</summary>
        public virtual void ThemeChanged(object newTheme) { }

        int Left0 => ShowWeekNumbers ? CellW : 0;
        int Top0 => CellH * 2 + 4;

        public override Size GetPreferredSize(Size proposedSize) => new Size(Left0 + 7 * CellW + 2, Top0 + 6 * CellH + (ShowToday ? CellH : 0) + 2);

        DateTime FirstShown
        {
            get
            {
                int back = ((int)_month.DayOfWeek - (int)FirstDayOfWeek + 7) % 7;
                return _month.Ticks >= TimeSpan.TicksPerDay * back ? _month.AddDays(-back) : _month;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var culture = CurrentCulture ?? CultureInfo.CurrentCulture;
            using (var head = new SolidBrush(SystemColors.Highlight))
                g.FillRectangle(head, 0, 0, Width, CellH + 2);
            var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            TextRenderer.DrawText(g, _month.ToString("MMMM yyyy", culture), Font, new Rectangle(0, 0, Width, CellH + 2), SystemColors.HighlightText, flags);
            if (ShowArrowButtons)
            {
                TextRenderer.DrawText(g, "<", Font, new Rectangle(0, 0, CellW, CellH + 2), SystemColors.HighlightText, flags);
                TextRenderer.DrawText(g, ">", Font, new Rectangle(Width - CellW, 0, CellW, CellH + 2), SystemColors.HighlightText, flags);
            }
            for (int c = 0; c < 7; c++)
                TextRenderer.DrawText(g, culture.DateTimeFormat.GetShortestDayName((DayOfWeek)(((int)FirstDayOfWeek + c) % 7)), Font,
                    new Rectangle(Left0 + c * CellW, CellH + 2, CellW, CellH), SystemColors.GrayText, flags);
            DateTime day = FirstShown;
            for (int r = 0; r < 6; r++)
            {
                if (ShowWeekNumbers)
                    TextRenderer.DrawText(g, (Calendar ?? culture.Calendar).GetWeekOfYear(day, CalendarWeekRule, FirstDayOfWeek).ToString(), Font,
                        new Rectangle(0, Top0 + r * CellH, CellW, CellH), SystemColors.GrayText, flags);
                for (int c = 0; c < 7; c++, day = day < DateTime.MaxValue.Date ? day.AddDays(1) : day)
                {
                    var cell = new Rectangle(Left0 + c * CellW, Top0 + r * CellH, CellW, CellH);
                    bool selected = day == _selected;
                    if (selected)
                        g.FillRectangle(SystemBrushes.Highlight, cell);
                    if (ShowToday && day == DateTime.Today)
                        g.DrawRectangle(Pens.Red, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                    Color fore = selected ? SystemColors.HighlightText : day.Month != _month.Month || day < _min || day > _max ? SystemColors.GrayText : ForeColor;
                    TextRenderer.DrawText(g, day.Day.ToString(culture), Font, cell, fore, flags);
                }
            }
            if (ShowToday)
                TextRenderer.DrawText(g, "Today: " + DateTime.Today.ToString("d", culture), Font, new Rectangle(0, Top0 + 6 * CellH, Width, CellH), ForeColor, flags);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Y < CellH + 2)
            {
                if (ShowArrowButtons && e.X < CellW) ShowMonth(-1);
                else if (ShowArrowButtons && e.X >= Width - CellW) ShowMonth(1);
                return;
            }
            int c = (e.X - Left0) / CellW, r = (e.Y - Top0) / CellH;
            if (e.X < Left0 || e.Y < Top0 || c > 6 || r > 5) return;
            Pick(FirstShown.AddDays(r * 7 + c));
        }

        void ShowMonth(int delta)
        {
            var month = _month.AddMonths(delta);
            if (month.AddMonths(1) <= _min || month > _max) return;
            _month = month;
            Invalidate();
        }

        void Pick(DateTime day)
        {
            if (day < _min || day > _max) return;
            SelectedDate = day;
            DateSelected?.Invoke(this, EventArgs.Empty);
        }

        protected override bool IsInputKey(Keys keyData) =>
            (keyData & Keys.KeyCode) is Keys k && (k == Keys.Left || k == Keys.Right || k == Keys.Up || k == Keys.Down) || base.IsInputKey(keyData);

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int days = e.KeyCode == Keys.Left ? -1 : e.KeyCode == Keys.Right ? 1 : e.KeyCode == Keys.Up ? -7 : e.KeyCode == Keys.Down ? 7 : 0;
            if (days != 0 && _selected.AddDays(days) >= _min && _selected.AddDays(days) <= _max) SelectedDate = _selected.AddDays(days);
            else if (e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown) ShowMonth(e.KeyCode == Keys.PageUp ? -1 : 1);
            else if (e.KeyCode == Keys.Enter) Pick(_selected);
        }
    }
}
