/*
 * Provides three dialogs for printing, all built on DialogBase rows. The options dialog lists the
 * print styles the context allows, shows dates and filter check boxes, and exposes the user's
 * choices as properties for the caller to read after it closes. The style options dialog writes
 * its one setting back to the PrintStyle only when closed with OK. The progress dialog takes a 0–1
 * progress value and records a Cancel click as a flag for the caller to poll rather than closing
 * itself.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using C1.Schedule.Printing;
using C1.Win.Schedule.Forms;

namespace C1.Win.Schedule.Printing
{
    /// <summary>What may be printed: a range of dates, the selected appointments.</summary>
    [Flags]
    internal enum PrintContextType { DateRange = 1, Appointment = 2 }

    /// <summary>Picks the print style, the dates and what to leave out.</summary>
    internal class PrintOptionsForm : DialogBase
    {
        /// <summary>
        /// DropDownList lets the user pick only one of the listed styles and not type a name.
        /// </summary>
        readonly ComboBox _style = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly DateTimePicker _start = new DateTimePicker(), _end = new DateTimePicker();
        readonly CheckBox _private = new CheckBox { Text = "Hide private appointments", AutoSize = true };
        readonly CheckBox _calendar = new CheckBox { Text = "Only the selected calendar", AutoSize = true };

        internal PrintOptionsForm(PrintInfo info, PrintStyle style, PrintContextType context) : base("Print")
        {
            // Row returns the control it adds, which is why later calls can set Checked directly
            // on its result.
            Row("Print style:", _style);
            // The "Memo" style is offered only when the context includes the Appointment flag. A
            // DateRange-only context lists every other style.
            foreach (PrintStyle s in info.PrintStyles)
                if (s.StyleName != "Memo" || (context & PrintContextType.Appointment) != 0)
                    _style.Items.Add(s);
            // The list shows each style's DisplayName, while SelectedItem stays the PrintStyle
            // object itself.
            _style.DisplayMember = "DisplayName";
            _style.SelectedItem = style;
            Row("Start:", _start);
            Row("End:", _end);
            Row("", _private).Checked = info.HidePrivateAppointments;
            Row("", _calendar).Checked = info.PrintSelectedCalendar;
        }

        internal PrintStyle SelectedStyle => (PrintStyle)_style.SelectedItem;
        /// <summary>
        /// The getters drop the time of day, so the caller always gets midnight of the chosen date.
        /// The setters pass the value through unchanged.
        /// </summary>
        internal DateTime StartDate { get => _start.Value.Date; set => _start.Value = value; }
        internal DateTime EndDate { get => _end.Value.Date; set => _end.Value = value; }
        internal bool HidePrivateAppointments => _private.Checked;
        internal bool PrintSelectedCalendar => _calendar.Checked;
    }

    /// <summary>Shows the options of a print style.</summary>
    internal class PrintStyleOptionsForm : DialogBase
    {
        internal PrintStyleOptionsForm(PrintStyle style, CultureInfo culture) : base(style.DisplayName)
        {
            // The check box starts from the style's current value.
            var hide = Row("", new CheckBox { Text = "Hide private appointments", AutoSize = true, Checked = style.HidePrivateAppointments });
            // The value is copied back only when DialogResult is OK, so closing any other way
            // leaves the style unchanged.
            FormClosed += (s, e) => { if (DialogResult == DialogResult.OK) style.HidePrivateAppointments = hide.Checked; };
        }
    }

    /// <summary>Shows the progress of building and printing the document; Cancel asks to stop.</summary>
    internal class PrintProgressForm : DialogBase
    {
        readonly ProgressBar _bar = new ProgressBar { Maximum = 100 };
        readonly System.Windows.Forms.Label _text = new System.Windows.Forms.Label { AutoSize = true };

        internal PrintProgressForm(PrintInfo info) : base("Printing", false)
        {
            Row("", _text);
            Row("", _bar);
            // DialogResult.None keeps a Cancel click from closing the dialog. The click only
            // raises CancelClicked, which the printing code must check itself.
            AddButton("Cancel", DialogResult.None).Click += (s, e) => CancelClicked = true;
        }

        internal bool CancelClicked { get; private set; }
        /// <summary>
        /// A fraction is scaled to a percentage, truncated and clamped to the bar's 0–100 range.
        /// For example, 0.457 gives 45, 1.2 gives 100 and -0.1 gives 0.
        /// </summary>
        internal double Progress { set => _bar.Value = Math.Max(0, Math.Min(100, (int)(value * 100))); }
        internal string TxtPrinting { get => _text.Text; set => _text.Text = value; }
    }
}
