using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using C1.Win.Schedule;
using C1.Win.Schedule.Localization;
using C1.Win.Schedule.Printing;

namespace C1.Schedule.Printing
{
	/// <summary>
	/// The <b>PrintInfo</b> object provides consistent access to printing properties. 
	/// </summary>
	[
	TypeConverter(typeof(ExpandableObjectConverter)),
	]
	public class PrintInfo
	{
		#region fields
		internal C1Schedule schedule;
		private PrintDocumentWrapper _printDocument;
		private PreviewWrapper _preview;
		private PrintStyleCollection _printStyles;

		private bool _privateAppoitments, _selectedCalendar;
		private PrintStyle _currentStyle;
		private List<Appointment> _appointments;
		private DateTime? _rangeStart, _rangeEnd;
		private bool _showOptionsForm = true, _printingEnabled = true, _showProgressForm = true;
		#endregion
		#region constructors
		internal PrintInfo()
		{
			_printDocument = new PrintDocumentWrapper(this);
			_printStyles = new PrintStyleCollection();
			CreatePrintStyles();
			_printDocument.DocumentStarting += new EventHandler(document_DocumentStarting);
			_preview = new PreviewWrapper(this);
		}

		internal PrintInfo(C1Schedule control)
		{
			schedule = control;
			_printDocument = new PrintDocumentWrapper(this);
			_printStyles = new PrintStyleCollection();
			CreatePrintStyles();
			_printDocument.DocumentStarting += new EventHandler(document_DocumentStarting);

			_preview = new PreviewWrapper(this);
		}
		#endregion constructors
		#region public
		#region properties

		/// <summary>
		/// Determines whether print operations are enabled.
		/// </summary>
		[DefaultValue(true)]
		[C1Description("Printing.IsPrintingEnabled", "Determines whether print operations are enabled.")]
		public bool IsPrintingEnabled
		{
			get
			{
				bool res = _printingEnabled;
				// Only at run time does this also require an underlying C1PrintDocument, so in
				// design mode only the flag counts.
				if (!schedule.IsDesignMode)
					res = res && _printDocument.C1PrintDocument != null;
				return res;
			}
			set { _printingEnabled = value; }
		}

		/// <summary>
		/// Determines whether preview operations are enabled.
		/// </summary>
		[Browsable(false)]
		public bool IsPreviewEnabled
		{
			get
			{
				// Preview needs printing to be enabled as well as a preview dialog.
				bool res = IsPrintingEnabled && null != _preview.C1PrintPreviewDialog;
				return res;
			}
		}

		/// <summary>
		/// The collection of printing styles.
		/// </summary>
		[
		ParenthesizePropertyName(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1Description("Printing.PrintStyles", "The collection of printing styles.")
		]
		public PrintStyleCollection PrintStyles
		{
			get
			{
				return _printStyles;
			}
		}

		/// <summary>
		/// The C1PrintDocument wrapper.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1Description("Printing.PrintDocumentWrapper", "The C1PrintDocument wrapper.")
		]
		public PrintDocumentWrapper PrintDocumentHelper
		{
			get
			{
				return _printDocument;
			}
		}

		/// <summary>
		/// The preview wrapper.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1Description("Printing.PreviewWrapper", "The preview wrapper.")
		]
		public PreviewWrapper PreviewHelper
		{
			get
			{
				return _preview;
			}
		}

		/// <summary>
		/// Determines whether the Options form appears.
		/// </summary>
		[
		DefaultValue(true),
		C1Description("Printing.ShowOptionsForm", "Determines whether the Options form appears.")
		]
		public bool ShowOptionsForm
		{
			get { return _showOptionsForm; }
			set { _showOptionsForm = value; }
		}

		/// <summary>
		/// Determines whether the Progress Form appears.
		/// </summary>
		[
		DefaultValue(true),
		C1Description("Printing.ShowProgressForm", "Determines whether the Progress Form appears.")
		]
		public bool ShowProgressForm
		{
			get { return _showProgressForm; }
			set { _showProgressForm = value; }
		}

		/// <summary>
		/// Gets default printing style for current context.
		/// </summary>
		[Browsable(false)]
		public PrintStyle CurrentStyle
		{
			get { return _currentStyle; }
			internal set
			{
				if (_currentStyle != value)
				{
					// The outgoing style is marked unloaded so that it is loaded again when it is
					// reused.
					if (_currentStyle != null)
						_currentStyle.IsLoaded = false;
					_currentStyle = value;
					// This is ORed, so once true it stays true across style changes and only an
					// explicit set clears it.
					HidePrivateAppointments = HidePrivateAppointments || _currentStyle.HidePrivateAppointments;
				}
				// The calendar info is refreshed on every set, even when the same style is
				// assigned again.
				if (_currentStyle != null)
					_currentStyle._calendarInfo = schedule.CalendarInfo;
			}
		}

		/// <summary>
		/// Determines whether the private appointments should be printed.
		/// </summary>
		[
		DefaultValue(false),
		C1Description("Printing.HidePrivateAppointments", "Determines whether the private appointments should be printed.")
		]
		public bool HidePrivateAppointments
		{
			get { return _privateAppoitments; }
			set { _privateAppoitments = value; }
		}

		/// <summary>
		/// Determines whether selected ScheduleGroupItem appointments should be
		///  printed.
		/// </summary>
		[
		DefaultValue(false),
		C1Description("Printing.PrintSelectedCalendar", "Determines whether selected ScheduleGroupItem appointments should be printed.")
		]
		public bool PrintSelectedCalendar
		{
			get { return _selectedCalendar; }
			set { _selectedCalendar = value; }
		}
		#endregion

		#region methods

		#region print
		/// <summary>
		/// Starts printing in the options form.
		/// </summary>
		public void Print()
		{
			if (!IsPrintingEnabled)
				return;

			if (initPrint(null))
				doPrint();
		}

		/// <summary>
		/// Starts printing with specified print style for dates selected in ScheduleControl.
		/// </summary>
		/// <param name="style">Specified print style.</param>
		public void Print(PrintStyle style)
		{
			if (!IsPrintingEnabled)
				return;

			// This expects at least one selected date and uses the first and last entries as the
			// range.
			Print(style, schedule.SelectedDates[0], schedule.SelectedDates[schedule.SelectedDates.Length - 1]);
		}

		/// <summary>
		/// Prints specified appointment to print style for this appointment.
		/// </summary>
		/// <param name="appointment">Appointment for printing.</param>
		public void Print(Appointment appointment)
		{
			if (!IsPrintingEnabled)
				return;

			if (initPrint(appointment))
				doPrint();
		}

		/// <summary>
		/// Prints with specified style and range of dates.
		/// </summary>
		/// <param name="style">Specified print style.</param>
		/// <param name="start">Start of date interval.</param>
		/// <param name="end">End of date interval.</param>
		public void Print(PrintStyle style, DateTime start, DateTime end)
		{
			if (!IsPrintingEnabled)
				return;

			// A null style is ignored, and nothing is printed.
			if (style != null)
			{
				ApplyStyleRange(style, start, end);
				doPrint();
			}
		}
		#endregion

		#region print to preview
		/// <summary>
		/// Opens the preview options form.
		/// </summary>
		public void Preview()
		{
			if (!IsPreviewEnabled)
				return;

			if (initPrint(null))
				doPreview();
		}

		/// <summary>
		/// Opens preview with specified style for dates selected in ScheduleControl.
		/// </summary>
		/// <param name="style">Specified print style.</param>
		public void Preview(PrintStyle style)
		{
			if (!IsPreviewEnabled)
				return;

			Preview(style, schedule.SelectedDates[0], schedule.SelectedDates[schedule.SelectedDates.Length - 1]);
		}

		/// <summary>
		/// Opens specified appointment to print style for this appointment.
		/// </summary>
		/// <param name="appointment">Appointment for preview.</param>
		public void Preview(Appointment appointment)
		{
			if (!IsPreviewEnabled)
				return;

			if (initPrint(appointment))
				doPreview();
		}

		/// <summary>
		/// Opens print preview with specified style and range of dates.
		/// </summary>
		/// <param name="style">Specified print style.</param>
		/// <param name="start">Start of date interval.</param>
		/// <param name="end">End of date interval.</param>
		public void Preview(PrintStyle style, DateTime start, DateTime end)
		{
			if (!IsPreviewEnabled)
				return;

			if (style != null)
			{
				ApplyStyleRange(style, start, end);
				doPreview();
			}
		}
		#endregion

		/// <summary>
		/// Loads style in the internal C1PrintDocument.
		/// </summary>
		/// <param name="style">Printing style.</param>
		public void LoadStyle(PrintStyle style)
		{
			if (!IsPrintingEnabled)
				return;

			// CurrentStyle changes only when the style loads into the document.
			if (style.Load(_printDocument))
				CurrentStyle = style;
		}
		#endregion
		#endregion public
		#region internal
		private void CreatePrintStyles()
		{
			_printStyles.LoadDefaults();
		}

		internal bool ShowStyleOptions(PrintStyle style)
		{
			PrintStyleOptionsForm form = new PrintStyleOptionsForm(style, schedule.CalendarInfo.CultureInfo)
			{
				RightToLeft = schedule.RightToLeft,
			};
			// Only OK counts; closing or cancelling the dialog returns false.
			if (form.ShowDialog() == DialogResult.OK)
				return true;
			return false;
		}

		internal bool ShowPrintOptions()
		{
			PrintContextType context = PrintContextType.DateRange;
			// The Appointment context is offered only when appointments are selected; a date range
			// is always offered.
			if (schedule.SelectedAppointments.Count > 0)
				context |= PrintContextType.Appointment;

			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
			OnScheduleLoadPrintDataBeforeOptionsForm(e);
			// When the handler cancels, the form is skipped but printing still goes ahead: the
			// caller gets true and uses the style already chosen, and no date range is applied
			// here.
			if (e.Cancel)
				return true;
			PrintOptionsForm form = new PrintOptionsForm(this, CurrentStyle, context);
			form.StartDate = schedule.SelectedDates[0];
			form.EndDate = schedule.SelectedDates[schedule.SelectedDates.Length - 1];

			if (form.ShowDialog() == DialogResult.OK)
			{
				CurrentStyle = form.SelectedStyle;
				// This runs after CurrentStyle is set, so the form's choice replaces the value the
				// style setter just ORed in.
				_privateAppoitments = form.HidePrivateAppointments;
				_selectedCalendar = form.PrintSelectedCalendar;
				
				ApplyStyleRange(CurrentStyle, form.StartDate, form.EndDate);
				return true;
			}
			return false;
		}

		internal C1Schedule Scheduler
		{
			get { return schedule; }
		}
		#endregion

		#region private
		private void OnScheduleLoadPrintDataBeforeOptionsForm(System.ComponentModel.CancelEventArgs e)
		{
			schedule.RaiseBeforeOptionsFormShow(this, e);
		}

		private void OnScheduleBeforePrint(System.ComponentModel.CancelEventArgs e)
		{
			schedule.RaiseBeforePrint(this, e);
		}

		private void OnSchedulePreviewBeforePrint(System.ComponentModel.CancelEventArgs e)
		{
			schedule.RaiseBeforePrintPreview(this, e);
		}

		private void doPrint()
		{
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
			OnScheduleBeforePrint(e);
			if (e.Cancel)
				return;

			_printDocument.Print();
		}

		private bool initPrint(Appointment appointment)
		{
			// The list and the range are rebuilt on each call, so a previous print's appointments
			// and dates never carry over.
			_appointments = null;
			_rangeStart = _rangeEnd = null;
			bool showOptions = ShowOptionsForm;
			if (appointment != null)
			{
				_appointments = new List<Appointment>();
				_appointments.Add(appointment);
				// A single appointment passed in never shows the options form, whatever
				// ShowOptionsForm says.
				showOptions = false;
			}
			else
				_appointments = new List<Appointment>(schedule.SelectedAppointments);

			// A non-empty appointment list always wins over the date selection. Otherwise more
			// than 14 selected dates picks "Month" and exactly 7 picks "Week", so 10 dates fall
			// through to "Daily", then "Details", then the first style in the collection.
			if (_printStyles.Contains("Memo") && null != _appointments && _appointments.Count > 0)
				CurrentStyle = _printStyles["Memo"];
			else
			{
				int count = schedule.SelectedDates.Length;
				if (count > 14 && _printStyles.Contains("Month"))
					CurrentStyle = _printStyles["Month"];
				else if (count == 7 && _printStyles.Contains("Week"))
					CurrentStyle = _printStyles["Week"];
				else if (_printStyles.Contains("Daily"))
					CurrentStyle = _printStyles["Daily"];
				else if (_printStyles.Contains("Details"))
					CurrentStyle = _printStyles["Details"];
				else
					CurrentStyle = _printStyles[0];
			}

			if (showOptions)
			{
				if (!ShowPrintOptions())
					return false;
			}
			else
			{
				// This path has no dialog to pick a style, so a missing style stops printing here.
				if (CurrentStyle == null)
					return false;
				ApplyStyleRange(CurrentStyle, schedule.SelectedDates[0], schedule.SelectedDates[schedule.SelectedDates.Length - 1]);
			}
			return true;
		}

		/// <summary>
		/// This runs when the document starts, so appointments are read from storage at print time
		/// rather than when the style was chosen.
		/// </summary>
		private void document_DocumentStarting(object sender, EventArgs e)
		{
			if (null == _currentStyle)
				return;

			// The bounds come from the range last passed to ApplyStyleRange, or from the control's
			// current selection when none was passed, with the time of day dropped.
			DateTime start = (_rangeStart ?? schedule.SelectedDates[0]).Date;
			DateTime end = (_rangeEnd ?? schedule.SelectedDates[schedule.SelectedDates.Length - 1]).Date;
			CalendarInfo info = schedule.CalendarInfo;
			// This expects DataStorage to be a C1ScheduleStorage; any other type throws
			// InvalidCastException.
			_currentStyle.Load(((C1ScheduleStorage)schedule.DataStorage).AppointmentStorage.Appointments, _appointments, start, end, HidePrivateAppointments, info, _selectedCalendar,
				schedule.SelectedGroupItem == null ? null : schedule.SelectedGroupItem.Owner, schedule.GroupBy,
				schedule.AppointmentComparison);
			schedule.RaisePrintDocumentStarting(sender, e);
		}

		internal void ApplyStyleRange(PrintStyle style, DateTime start, DateTime end)
		{
			// LoadStyle does nothing while printing is disabled and changes CurrentStyle only when
			// the load succeeds. SetBounds is still applied to the style in either case.
			LoadStyle(style);
			style.SetBounds(start, end);
			_rangeStart = start;
			_rangeEnd = end;
		}

		private void doPreview()
		{
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
			OnSchedulePreviewBeforePrint(e);
			if (e.Cancel)
				return;

			PageSettings settings = CurrentStyle.CurrentPageSettings;
			// The settings are passed by reference, so the preview can replace them, but the
			// changed value is not stored back into the style here.
			_preview.Preview(_printDocument, ref settings);
		}
		#endregion
	}
}
