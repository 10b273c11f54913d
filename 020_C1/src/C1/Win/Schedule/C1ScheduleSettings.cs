using System;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Schedule;
using C1.Win.Schedule.Localization;

namespace C1.Win.Schedule
{
	/// <summary>
	/// Provides settings for the <see cref="C1ScheduleSettings"/> component.
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false), TypeConverter(typeof(ExpandableObjectConverter))]
	public class C1ScheduleSettings : System.ComponentModel.Component
	{
		/// <summary>
		/// Initializes new instance of <see cref="C1ScheduleSettings"/> class.
		/// </summary>
		public C1ScheduleSettings()
		{
			// Every editing and multi-selection permission starts on, matching each property's
			// DefaultValue(true); a constructor default that differs from its attribute makes the
			// designer write or drop the value wrongly.
			AllowContactsEditing = true;
			AllowContactsMultiSelection = true;
			AllowResourcesEditing = true;
			AllowResourcesMultiSelection = true;
			AllowCategoriesEditing = true;
			AllowCategoriesMultiSelection = true;
			// Zero means the time view starts at midnight unless a caller sets another first
			// visible time.
			FirstVisibleTime = TimeSpan.FromMinutes(0);
			AutoScrollToFirstAppointment = false;
			// This default must stay equal to the DefaultValue attribute on
			// ReminderTimeBeforeStart, or the designer will serialize or reset the property
			// wrongly.
			ReminderTimeBeforeStart = TimeSpan.FromMinutes(15);
			SetReminder = true;
			// This must match the DefaultValue attribute on DefaultFileFormat so the designer
			// treats Xml as the unchanged value.
			DefaultFileFormat = FileFormatEnum.Xml;
		}

		/// <summary>
		/// Gets or sets whether an end-user can edit the Contact objects.
		/// </summary>
		[C1Description("AllowContactsEditing", "Determines whether end-user has permission to edit Contacts."), 
		C1Category("Behavior"), DefaultValue(true)]
		public bool AllowContactsEditing { get; set; }

		/// <summary>
		/// Gets or sets whether an end-user can assign multiple Contact objects to a single Appointment.
		/// </summary>
		[C1Description("AllowContactsMultiSelection", "Determines whether multiple Contact objects might be assigned to the single Appointment object."), 
		C1Category("Behavior"), DefaultValue(true)]
		public bool AllowContactsMultiSelection { get; set; }

		/// <summary>
		/// Gets or sets whether an end-user can edit the Resource objects.
		/// </summary>
		[C1Description("AllowResourcesEditing", "Determines whether end-user has permission to edit Resources."), 
		C1Category("Behavior"),	DefaultValue(true)]
		public bool AllowResourcesEditing { get; set; }

		/// <summary>
		/// Gets or sets whether an end-user can assign multiple Resource objects to a single Appointment.
		/// </summary>
		[C1Description("AllowResourcesMultiSelection", "Determines whether multiple Resource objects might be assigned to the single Appointment object."), 
		C1Category("Behavior"), DefaultValue(true)]
		public bool AllowResourcesMultiSelection { get; set; }

		/// <summary>
		/// Gets or sets whether an end-user can edit the Category objects.
		/// </summary>
		[C1Description("AllowCategoriesEditing", "Determines whether end-user has permission to edit Categories."), 
		C1Category("Behavior"), DefaultValue(true)]
		public bool AllowCategoriesEditing { get; set; }

		/// <summary>
		/// Gets or sets whether an end-user can assign multiple Category objects to a single Appointment.
		/// </summary>
		[C1Description("AllowCategoriesMultiSelection", "Determines whether multiple Category objects might be assigned to the single Appointment object."),
		C1Category("Behavior"), DefaultValue(true)]
		public bool AllowCategoriesMultiSelection { get; set; }

		/// <summary>
		/// Gets or sets the first visible time.
		/// </summary>
		[C1Description("FirstVisibleTime", "The first visible time."), 
		C1Category("Behavior"), DefaultValue(typeof(TimeSpan), "0:00:00")]
		public TimeSpan FirstVisibleTime { get; set; }

		/// <summary>
		/// Gets or sets whether control automatically scrolls to the first appointment which is visible on selected view (Day,Week,Month, etc).
		/// </summary>
		[C1Description("AutoScrollToFirstAppointment", "Determines whether control scrolls itself to the first appointment in a view."), 
		C1Category("Behavior"),	DefaultValue(false)]
		public bool AutoScrollToFirstAppointment { get; set; }

		/// <summary>
		/// Gets or sets whether reminders should be set for the appointments which are created using control.
		/// </summary>
		[C1Description("SetReminder", "Determines whether reminder should be set for the newly created appointments."), 
		C1Category("Behavior"), DefaultValue(true)]
		public bool SetReminder { get; set; }

		/// <summary>
		/// Gets or sets the default value of the <see cref="Appointment.ReminderTimeBeforeStart"/> property of the appointments which are created using control	.
		/// </summary>
		[C1Description("ReminderTimeBeforeStart", "The default value for the Appointment.ReminderTimeBeforeStart property."), 
		C1Category("Behavior"), DefaultValue(typeof(TimeSpan), "0:15:00")]//15 minutes.
		public TimeSpan ReminderTimeBeforeStart { get; set; }

		/// <summary>
		/// Gets or sets the default file format for import and export operations.
		/// </summary>
		[C1Description("DefaultFileFormat", "The default file format for import and export operations."), 
		C1Category("Behavior"), DefaultValue(typeof(FileFormatEnum), "XML")]//FileFormat.Xml
		public FileFormatEnum DefaultFileFormat { get; set; }
	}
}
