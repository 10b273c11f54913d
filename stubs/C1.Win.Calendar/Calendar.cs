// Stand-in for the calendar library (C1.Win.Calendar): C1DateEdit, a date editor with a drop-down
// month calendar (a DateTimePicker; EmptyAsNull gives it a check box, unchecked meaning no date), and
// C1CalendarView, a month calendar (a MonthCalendar) with the culture settings it is given. Their
// style settings keep the colours given; the font is shown. Written from the parts' callers.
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

        public ErrorInfo ErrorInfo { get; } = new ErrorInfo();
        public FormatType FormatType { get; set; }
        public DateEditStyles Styles { get; } = new DateEditStyles();
        public ButtonsSettings ButtonsSettings { get; } = new ButtonsSettings(false, true, false, false);

        /// <summary>With EmptyAsNull a check box tells whether there is a date.</summary>
        public bool EmptyAsNull
        {
            get => ShowCheckBox;
            set => ShowCheckBox = value;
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
    }

    public class C1CalendarView : MonthCalendar
    {
        public new DayOfWeek FirstDayOfWeek
        {
            get => (DayOfWeek)(((int)base.FirstDayOfWeek + 1) % 7);
            set => base.FirstDayOfWeek = (Day)(((int)value + 6) % 7);
        }

        public System.Globalization.Calendar Calendar { get; set; }
        public CultureInfo CurrentCulture { get; set; }
        public CalendarWeekRule CalendarWeekRule { get; set; }
        public bool ShowArrowButtons { get; set; } = true;
        public bool VerticalOrientationLayout { get; set; }

        /// <summary>The earliest date shown (held within the range a month calendar can show).</summary>
        public new DateTime MinDate
        {
            get => base.MinDate;
            set => base.MinDate = value < DateTimePicker.MinimumDateTime ? DateTimePicker.MinimumDateTime : value > base.MaxDate ? base.MaxDate : value;
        }

        public new DateTime MaxDate
        {
            get => base.MaxDate;
            set => base.MaxDate = value > DateTimePicker.MaximumDateTime ? DateTimePicker.MaximumDateTime : value < base.MinDate ? base.MinDate : value;
        }

        /// <summary>Takes a theme object of the theme library (this stand-in keeps its own look).</summary>
        public virtual void ThemeChanged(object newTheme) { }
    }
}
