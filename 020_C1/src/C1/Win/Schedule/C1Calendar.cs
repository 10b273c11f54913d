/*
 * Hosts a month-strip calendar element inside a view control and keeps it in step with an optional
 * linked C1Schedule. Selection flows both ways. Day picks in the element are pushed to the
 * schedule by CheckDatesRange, and this is held back until mouse-up while the left button is down.
 * The schedule's SelectionChanged, BoldedDatesChanged and CalendarInfo changes are mirrored back
 * through handlers that RegisterSchedule adds and UnregisterSchedule removes. Appearance comes
 * from a CalendarTheme that is either a built-in visual style or a custom clone, with one
 * ThemeChanged subscription kept on whichever theme is current. The isInitialized flag holds back
 * Refresh and default-size enforcement until construction or EndInit completes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using C1.Util;

using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule.Design;
using C1.Win.Schedule.Localization;
using C1.Win.Schedule.UI;
using C1.Win.SuperTooltip;
using BackgroundGradient = C1.Win.SuperTooltip.BackgroundGradient;
using C1.Win.Themes.Shared;
using C1.Util.Win;
using C1.Util.Licensing;

namespace C1.Win.Schedule
{
    /// <summary>
    /// Represents a fully-functional Outlook-style calendar.
    /// </summary>
    [
    ToolboxBitmap(typeof(C1Calendar), "C1Calendar.png"),
    LicenseProvider(typeof(LicenseProvider)),
    ToolboxItem(true),
    C1Description("C1Calendar", "Represents a fully-functional Outlook-style calendar."),
    Designer("C1.Win.Schedule.Design.C1CalendarDesigner"),
    ]
    public class C1Calendar : XView, ISupportInitialize, IC1ThemeControl
    {
        #region Fields 

        /// <summary>
        /// Upper limit applied to MaxSelectionCount whenever a schedule is linked, and the starting
        /// value of that property.
        /// </summary>
        internal  static int                DefaultMaxSelectionCount = 70;

        /// <summary>
        /// Font size seen at the last font change, so OnFontChanged can pass both the old and the
        /// new size to the theme.
        /// </summary>
        private     Font _prevFont = null;    //Helps calculate FontDependentProportionalSizes

        /// <summary>
        /// Linked schedule, or null when the calendar works alone; its CalendarInfo, bolded dates
        /// and selection replace the element's own while linked.
        /// </summary>
        private C1Schedule _schedule;
        /// <summary>
        /// The single element that draws and hit-tests the months; every display property of this
        /// control forwards to it.
        /// </summary>
        private MonthStripPanel _calendarElement;
        /// <summary>
        /// Last visual style applied; kept in step with the theme's own VisualStyle after each
        /// theme swap.
        /// </summary>
        private VisualStyle _visualStyle;
        private static Size _defaultCtrlSize = new Size(200, 180);
        /// <summary>
        /// License key shared by all instances; it is requested on the first construction only.
        /// </summary>
        private static object       _key;
        /// <summary>
        /// False while constructing or between BeginInit and EndInit; Refresh does nothing and
        /// NormalizeWidth/NormalizeHeight skip the DefaultSize minimum (unless the size is zero)
        /// until it is true.
        /// </summary>
        internal    bool isInitialized = false;
        /// <summary>
        /// Set when the element changes selection during a left-button drag on the focused control,
        /// so SelectionChanged is raised once on mouse-up instead of on every step.
        /// </summary>
        private     bool _selectionChanged = false;
        /// <summary>
        /// Reentrancy guard for HdlSysEvtTimeChanged; true only while that handler runs.
        /// </summary>
        private     bool _unregisterTimeChanged = false;
        /// <summary>
        /// True while the theme was built by ThemeChanged(object), which makes ShouldSerializeTheme
        /// return false so the custom theme is not written to designer code.
        /// </summary>
        private bool _skipThemeChanged = false;

        #endregion 

        /// <summary>
        /// Fired when the range of selected days is changed.
        /// </summary>
        [
        C1Description("SelectionChanged", "Fired when the range of selected days is changed."),
        C1Category("Selection")]
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Fired before the day tooltip is shown
        /// </summary>
        [
        C1Description("BeforeDayTooltipShow", "Fired before the day tooltip is shown."),
        C1Category("UI")]
        public event EventHandler<BeforeDayTooltipShowEventArgs> BeforeDayTooltipShow;

        /// <summary>
        /// Null-checked so raising with no subscribers is harmless; the element's tooltip code can
        /// read back whatever handlers changed in args.
        /// </summary>
        internal void RaiseBeforeDayTooltipShow(BeforeDayTooltipShowEventArgs args)
        {
            if (BeforeDayTooltipShow != null)
                BeforeDayTooltipShow(this, args);
        }

        /// <summary>
        /// Fired before the day is formatted.
        /// </summary>
        [
        C1Description("BeforeDayFormat", "Fired before the day is formatted."),
        C1Category("UI")]
        public event EventHandler<BeforeDayFormatEventArgs> BeforeDayFormat;

        /// <summary>
        /// Same pattern as RaiseBeforeDayTooltipShow; handlers can alter args before the day is
        /// drawn.
        /// </summary>
        internal void RaiseBeforeDayFormat(BeforeDayFormatEventArgs args)
        {
            if (BeforeDayFormat != null)
                BeforeDayFormat(this, args);
        }

        /// <summary>
        /// Occurs when display range changed.
        /// </summary>
        [
        C1Description("DisplayRangeChanged", "Occurs when display range changed."),
        C1Category("UI")]
        public event DateRangeEventHandler DisplayRangeChanged;

        /// <summary>
        /// Forwards a range change to subscribers with this control as sender; does nothing when
        /// none are attached.
        /// </summary>
        internal void RaiseDisplayRangeChanged(DateRangeEventArgs e)
        {
            if (this.DisplayRangeChanged != null)
                this.DisplayRangeChanged(this, e);
        }


        #region Initialize/Designer

        /// <summary>
        /// Constructor
        /// </summary>
        public C1Calendar()
        {
            //Licensing
            if (_key == null)
                lock (typeof(C1Calendar))
                    _key = ProviderInfo.RequestLicense(typeof(C1Calendar), this);

            // Runs after the license check; every field the overrides rely on is set up here.
            Initialize();
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        private void Initialize()
        {
            // Writes the base property directly because the BorderStyle override below ignores
            // assignments.
            base.BorderStyle = BorderStyle.None;
            this.AutoSizeElement = AutoSizeElement.Both;
            this.ShowToolTips = true;

            this._visualStyle = VisualStyle.System;
            // The element exists before SetupVisualStyle runs, since that method reads and
            // replaces the element's Theme.
            this._calendarElement = new MonthStripPanel(CalendarTheme.System, this);
            // Replaces the System theme the element was created with by the one for _visualStyle
            // and hooks HdlTimeOfDayChanged to it.
            this.SetupVisualStyle(this._visualStyle);

            // Element selection changes reach the public SelectionChanged event only through this
            // handler, which may defer them until mouse-up.
            this._calendarElement.DateSelectionChanged += new EventHandler<SelectionChangedEventArgs>(_calendarElement_SelectionChanged);
            this.Element = this._calendarElement;
            // Marks the element dirty so its layout is computed on the first paint.
            this.Element.SetDirty(true); //Force to update
            // Goes through the override, whose setter discards the value, so this has no effect on
            // the control.
            this.ScrollBars = System.Windows.Forms.ScrollBars.None;

            // SystemEvents is static and holds this handler until Dispose removes it.
            Microsoft.Win32.SystemEvents.TimeChanged += new EventHandler(HdlSysEvtTimeChanged);

            // With no schedule yet this only subscribes to CalendarInfo.PropertyChanged on the
            // element's Info.
            this.RegisterSchedule();

            this._prevFont = this.Font;
            // Set last, so Refresh calls made by the setup steps above are skipped.
            this.isInitialized = true;
        }

        /// <summary>
        /// Handles the current theme's ThemeChanged event. A locked theme is replaced by an
        /// editable clone via SetupVisualStyle(Custom), which also moves this subscription to the
        /// clone; then the cached style, tooltip and display are brought up to date.
        /// </summary>
        private void HdlTimeOfDayChanged(object sender, PropertyChangedEventArgs args)
        {
            if (Theme.Locked)
                this.SetupVisualStyle(VisualStyle.Custom);

            // Reads the style from the theme now installed, which may differ from the one before
            // the lock check.
            if (this._visualStyle != this._calendarElement.Theme.VisualStyle)
                this._visualStyle = this._calendarElement.Theme.VisualStyle;

            this.UpdateToolTip();

            this.Refresh();
        }

        /// <summary>
        /// Copies the tooltip appearance from the current theme onto the shared tooltip instance.
        /// </summary>
        private void UpdateToolTip()
        {
            this.InnerTooltip.BackgroundGradient = this._calendarElement.Theme.ToolTipBackgroundGradient;
            this.InnerTooltip.RoundedCorners = this._calendarElement.Theme.ToolTipRoundedCorners;
        }

        #endregion

        #region Schedule Property

        /// <summary>
        /// The reference to the C1Schedule control associated with the C1Calendar control.
        /// </summary>
        [
        C1Description("Calendar.Schedule", "The reference to the C1Schedule control associated with the C1Calendar control."),
        C1Category("Behavior"),
        DefaultValue(null)]
        public C1Schedule Schedule
        {
            get
            {
                return _schedule;
            }
            set
            {
                // Assigning the same schedule again does nothing, so handlers are not added twice.
                if (this._schedule == value) return;

                // Must run before Info is replaced, because it unsubscribes from the CalendarInfo
                // that is current at this moment.
                UnregisterSchedule();
                if (this._schedule != null)
                    this._calendarElement.Info = null;
                // Bolded dates from the previous schedule are dropped even when the new value is
                // null.
                this._calendarElement.highlightedDates.Clear();
                this._schedule = value;


                if (this._schedule != null)
                {
                    // The element now shows the schedule's CalendarInfo, so week start, culture
                    // and date limits follow the schedule.
                    _calendarElement.Info = this._schedule.CalendarInfo;
                    this._calendarElement.HighlightedDates = this._schedule.BoldedDates.Items;
                    // Takes the schedule's current selection so both controls start out showing
                    // the same days.
                    this.SelectedDates = this._schedule.SelectedDates;
                    this.Refresh();
                }

                // Subscribes to the new schedule (if any) and to the CalendarInfo now in place.
                RegisterSchedule();
            }
        }

        #endregion

        #region CalendarInfo Property
        /// <summary>
        /// The CalendarInfo object.
        /// </summary>
        [
        C1Description("CalendarInfo", "The CalendarInfo object."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        C1Category("Behavior"),
        ]
        public CalendarInfo CalendarInfo
        {
            get
            {
                // Returns the element's Info, which is the schedule's CalendarInfo while a
                // schedule is linked.
                return this._calendarElement.Info;
            }
        }

        /// <summary>
        /// The designer writes CalendarInfo only for a stand-alone calendar; a linked one takes it
        /// from the schedule.
        /// </summary>
        protected internal bool ShouldSerializeCalendarInfo()
        {
            return this.Schedule == null;
        }

        #endregion

        #region ShowNavigationButtons Property

        /// <summary>
        /// Indicates whether control displays navigation buttons in the month header.
        /// </summary>
        [
        C1Description("Calendar.ShowNavigationButtons", "Indicates whether control displays navigation buttons in the month header."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        C1Category("Behavior"),
        DefaultValue(true)]
        public bool ShowNavigationButtons
        {
            get
            {
                // Forwards to the element's MarkEdgeDays flag.
                return _calendarElement.MarkEdgeDays;
            }
            set
            {
                _calendarElement.MarkEdgeDays = value;
            }
        }

        #endregion

        #region ShowWeekNumbers Property

        /// <summary>
        /// Indicates whether control displays week numbers to the left of each row of days.
        /// </summary>
        [
        C1Description("Calendar.ShowWeekNumbers", "Indicates whether control displays week numbers to the left of each row of days."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        C1Category("Behavior"),
        DefaultValue(true)]
        public bool ShowWeekNumbers
        {
            get
            {
                // Forwards to the element's ShowAdjacentDays flag.
                return _calendarElement.ShowAdjacentDays;
            }
            set
            {
                _calendarElement.ShowAdjacentDays = value;
            }
        }

        #endregion

        #region MaxSelectionCount Property

        /// <summary>
        /// Starts at DefaultMaxSelectionCount (70).
        /// </summary>
        private int _maxSelectionCount = DefaultMaxSelectionCount;

        /// <summary>
        /// Gets or sets the maximum number of days that can be selected in the control.
        /// </summary>
        [
        C1Description("Calendar.MaxSelectionCount", "Gets or sets the maximum number of days that can be selected in the control."),
        C1Category("Behavior"),
        DefaultValue(42)]
        public int MaxSelectionCount
        {
            get
            {
                // A linked schedule caps the value: after setting 100, the getter returns 70 while
                // a schedule is set and 100 after it is removed.
                if (_schedule != null)
                    return Math.Min(_maxSelectionCount, DefaultMaxSelectionCount);

                return _maxSelectionCount;
            }
            set
            {
                // Zero and negative values throw instead of being clamped.
                if (value < 1)
                    throw new ArgumentException(Strings.C1Schedule.Exceptions.ValueLessThan1);

                // Only a real change triggers a redraw.
                if (_maxSelectionCount != value)
                {
                    _maxSelectionCount = value;
                    this.Refresh();
                }
            }
        }

        #endregion

        #region DropDownMonthCount Property

        private int _dropDownMonthCount = 9;
        /// <summary>
        /// Gets or sets the number of items in dropdown month/year selectors.
        /// </summary>
        [
        C1Description("Calendar.DropDownMonthCount", "Gets or sets the number of items in dropdown month/year selectors."),
        C1Category("Behavior"),
        DefaultValue(9)]
        public int DropDownMonthCount
        {
            get
            {
                return _dropDownMonthCount;
            }
            set
            {
                // Clamped into 1..12 rather than rejected: 0 becomes 1 and 20 becomes 12.
                if (value < 1)
                    value = 1;
                if (value > 12)
                    value = 12;
                if (_dropDownMonthCount != value)
                {
                    _dropDownMonthCount = value;
                    this.Refresh();
                }
            }
        }

        #endregion

        #region CalendarDimensions Property

        /// <summary>
        /// Gets or sets the maximum number of months to display in control.
        /// </summary>
        [
        C1Description("Calendar.CalendarDimensions", "Gets or sets the maximum number of months to display in control."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        C1Category("Appearance"),
        DefaultValue(1)]
        public int CalendarDimensions
        {
            get
            {
                // Forwards to the element's MonthCount.
                return this._calendarElement.MonthCount;
            }
            set
            {
                this._calendarElement.MonthCount = value;
            }
        }

        #endregion

        #region CurrentMonthDisplayOffset Property

        /// <summary>
        /// Gets or sets the current month display offset.
        /// </summary>
        [
        C1Description("Calendar.CurrentMonthDisplayOffset", "Gets or sets the current month display offset."),
        C1Category("Appearance"),
        DefaultValue(0)]
        public int CurrentMonthDisplayOffset
        {
            get
            {
                // Forwards to the element's MonthsBehind.
                return this._calendarElement.MonthsBehind;
            }
            set
            {
                this._calendarElement.MonthsBehind = value;
            }
        }

        #endregion

        #region Theme Property

        /// <summary>
        /// The Theme object determining the control appearance.
        /// </summary>
        [
        C1Description("Theme", "The Theme object determining the control appearance."),
        C1Category("Appearance"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        RefreshProperties(RefreshProperties.All),
        ParenthesizePropertyName(true),
        ]
        public CalendarTheme Theme
        {
            get
            {
                return this._calendarElement.Theme;
            }
            set
            {
                // The same theme instance assigned again is ignored, so its handler is not hooked
                // twice.
                if (this._calendarElement.Theme != value)
                {
                    // Detaches from the outgoing theme so it no longer drives this control.
                    this._calendarElement.Theme.ThemeChanged -= this.HdlTimeOfDayChanged;
                    if (value != null)
                    {
                        this._calendarElement.Theme = value;
                        // Calls the base class tooltip update, not the private UpdateToolTip
                        // method of this class.
                        base.UpdateToolTip();
                        // The cached style follows whatever style the assigned theme reports.
                        this._visualStyle = this.Theme.VisualStyle;
                        this._calendarElement.Theme.ThemeChanged += this.HdlTimeOfDayChanged;
                    }
                    else
                    {
                        // A null theme is never stored; the System theme is installed instead, and
                        // SetupVisualStyle hooks its ThemeChanged event.
                        this.ResetVisualStyle();
                    }
                }
            }
        }

        #endregion

        #region SelectedDates

        /// <summary>
        /// An array of selected dates.
        /// </summary>
        [
        Browsable(false),
        C1Description("Calendar.SelectedDates", "An array of selected dates."),
        C1Category("Misc"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime[] SelectedDates
        {
            get
            {
                // Returns a new array each time, so editing it does not change the calendar's
                // selection.
                return this._calendarElement.SelectedDates.ToArray();
            }
            set
            {
                // Copies value into a new list; a null array makes the List constructor throw
                // ArgumentNullException.
                this._calendarElement.SelectedDates = new List<DateTime>(value);
            }
        }

        #endregion

        #region BoldedDates

        /// <summary>
        /// An array of bolded dates.
        /// </summary>
        [
        Browsable(false),
        C1Description("Calendar.BoldedDates", "An array of bolded dates."),
        C1Category("Misc")]
        public DateTime[] BoldedDates
        {
            get
            {
                // Returns a copy; assign a whole new array to change bolded days.
                return this._calendarElement.HighlightedDates.ToArray();
            }
            set
            {
                this._calendarElement.HighlightedDates = new List<DateTime>(value);
            }
        }

        #endregion

        /// <summary>
        /// Built-in styles are recreated from their VisualStyle, so only a hand-made custom theme
        /// needs serializing, and not one produced by ThemeChanged(object).
        /// </summary>
        protected internal bool ShouldSerializeTheme()
        {
            // check that Theme is not Custom
            return ((this.CurrentVisualStyle == VisualStyle.Custom)
                    && !_skipThemeChanged);
        }

        #region VisualStyle integration

        /// <summary>
        /// Gets or sets the current visual style of this <see cref="T:C1.Win.Schedule.C1Calendar" />.
        /// </summary>
        internal VisualStyle CurrentVisualStyle
        {
            // Reads the cached _visualStyle, not the theme's own value.
            get
            {
                return this.GetVisualStyle();
            }
            set
            {
                // The setter works only on a change; ThemeChanged(object) depends on this when it
                // assigns Default before Custom.
                if (this._visualStyle != value)
                {
                    this.SetupVisualStyle(value);
                    // Stores the style the new theme reports rather than the value passed in.
                    this._visualStyle = this._calendarElement.Theme.VisualStyle;
                }
            }
        }

        /// <summary>
        /// Returns the current visual style.
        /// </summary>
        /// <returns>
        /// A <see cref="T:C1.Win.Schedule.VisualStyle"/> that specifies the current visual style
        /// as defined in the <see cref="T:C1.Win.Schedule.VisualStyle" /> enumeration.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public VisualStyle GetVisualStyle()
        {
            return this._visualStyle;
        }

        [
        C1Description("Calendar.RightToLeftLayout", "Gets or sets a value indicating whether the control can be laid out from right to left."),
        C1Category("Appearance"),
        DefaultValue(false)]
        public virtual bool RightToLeftLayout
        {
            get 
            {
                // Forwards to the element's AllowRightToLeft flag; OnRightToLeftChanged separately
                // passes the control's RightToLeft value to the element.
                return _calendarElement.AllowRightToLeft;
            }
            set
            {
                this._calendarElement.AllowRightToLeft = value;
            }
        }

        /// <summary>
        /// Resets the visual style to the default value.
        /// </summary>
        public void ResetVisualStyle()
        {
            // Stores System first so the cache matches the theme that SetupVisualStyle is about to
            // install.
            this._visualStyle = VisualStyle.System;
            this.SetupVisualStyle(_visualStyle);
        }

        /// <summary>
        /// Resets the theme to the default value.
        /// </summary>
        public void ResetTheme()
        {
            this.ResetVisualStyle();
        }

        /// <summary>
        /// Replaces the element's theme for the given style and moves the ThemeChanged subscription
        /// from the old theme to the new one. Unhooking first stops the old theme from calling
        /// HdlTimeOfDayChanged after it is replaced.
        /// </summary>
        private void SetupVisualStyle(VisualStyle visualStyle)
        {
            if (this._calendarElement.Theme != null)
                this._calendarElement.Theme.ThemeChanged -= this.HdlTimeOfDayChanged;

            switch (visualStyle)
            {
                // Custom clones the theme currently shown, so the custom copy starts with all of
                // its settings.
                case VisualStyle.Custom:
                    this._calendarElement.Theme = this._calendarElement.Theme.Clone();
                    break;
                default:
                    // Every other style loads its built-in theme.
                    this._calendarElement.Theme = CalendarTheme.GetTheme(visualStyle);
                    break;
            }

            // Exactly one theme, the one now on the element, has this control's handler attached
            // after this call.
            this._calendarElement.Theme.ThemeChanged += this.HdlTimeOfDayChanged;
        }

        #endregion

        /// <summary>
        /// Retrieves the date and time at the first and last points in the calendar for a particular month.
        /// </summary>
        /// <param name="visible">
        /// true to retrieve the visible first and last dates.
        /// false to retrieve the non-visible first and last dates.
        /// </param>
        /// <returns>
        /// A SelectionRange that represents the first and last dates and times shown for the month 
        /// currently displayed in the calendar.
        /// </returns>
        public SelectionRange GetDisplayRange(bool visible)
        {
            // Delegates to the element, which knows which months are laid out.
            return this._calendarElement.GetSelectionRange(visible);
        }

        #region Not applicable properties

        /// <summary>
        /// Gets or sets the background color for the control.
        /// This property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            // Passed through to the base class; the attributes above keep it out of the property
            // grid and designer code.
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Gets or sets the background image for the control.
        /// This property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        /// <summary>
        /// Gets or sets the background image layout as defined in the System.Windows.Forms.ImageLayout enumeration.
        /// This property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        /// <summary>
        /// Gets or sets the font of the text displayed by the control.
        /// This property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Font Font
        {
            // Still raises OnFontChanged, which rescales the theme's base font.
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// This property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        /// <summary>
        /// Gets or sets which scroll bars should appear on the control.
        /// This property is not relevant for this class.
        /// </summary>
        [
        C1Category("Layout"),
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        DefaultValue(ScrollBars.None),
        C1Description("ScrollBars", "Gets or sets which scroll bars should appear on the control.")]
        public override ScrollBars ScrollBars
        {
            get
            {
                // Always reports None; the setter below discards any value, so scroll bars cannot
                // be turned on.
                return ScrollBars.None;
            }
            set
            {
            }
        }

        #endregion Not applicable properties

        #region Overriden Methods

        /// <summary>
        /// Performs the work of setting the specified bounds of this control.
        /// </summary>
        /// <param name="x">The new Left property value of the control.</param>
        /// <param name="y">The new Top property value of the control.</param>
        /// <param name="width">
        /// The new Width property value of the control.
        /// </param>
        /// <param name="height">
        /// The new Height property value of the control.
        /// </param>
        /// <param name="specified">
        /// A bitwise combination of the BoundsSpecified values.
        /// </param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Adjusts only the dimensions that differ from the current bounds; a move that keeps
            // the size passes width and height through unchanged.
            Rectangle oldBounds = this.Bounds;
            // First caps each new dimension at the largest window size the system tracks, then
            // applies the control's own limits.
            Size maxSize = SystemInformation.MaxWindowTrackSize;

            if (width != oldBounds.Width)
            {
                if (width > maxSize.Width)
                    width = maxSize.Width;
                width = this.NormalizeWidth(width);
            }
            if (height != oldBounds.Height)
            {
                if (height > maxSize.Height)
                    height = maxSize.Height;
                height = NormalizeHeight(height);
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Applies limits in this order: MinimumSize, then DefaultSize (once initialized, or when
        /// zero is asked for), then MaximumSize. Example: initialized, no minimum, DefaultSize
        /// height 180, request 100 gives 180; with MaximumSize height 150 the last step cuts it to
        /// 150.
        /// </summary>
        private int NormalizeHeight(int height)
        {
            if (this.MinimumSize.Height > 0)
                height = Math.Max(height, this.MinimumSize.Height);

            // Before initialization a nonzero height is taken as given, so sizes restored by
            // designer code are not overridden while cell sizes are still unknown.
            if (this.isInitialized || height == 0)
                height = Math.Max(height, DefaultSize.Height);

            if (this.MaximumSize.Height > 0)
            {
                if (height > this.MaximumSize.Height)
                    height = this.MaximumSize.Height;
            }

            return height;
        }

        /// <summary>
        /// Same order as NormalizeHeight for width: MinimumSize, DefaultSize once initialized or
        /// when zero, then MaximumSize last, so a positive MaximumSize wins over the DefaultSize
        /// minimum.
        /// </summary>
        private int NormalizeWidth(int width)
        {
            if (this.MinimumSize.Width > 0)
                width = Math.Max(width, this.MinimumSize.Width);

            if (this.isInitialized || width == 0)
                width = Math.Max(width, DefaultSize.Width);

            if (this.MaximumSize.Width > 0)
            {
                if (width > this.MaximumSize.Width)
                    width = this.MaximumSize.Width;
            }

            return width;
        }

        /// <summary>
        /// Adjusts elements when right to left layout value changed.
        /// </summary>
        /// <param name="e">An System.EventArgs that contains the event data.</param>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            // Passes the control's RightToLeft value to the element; this is separate from the
            // RightToLeftLayout flag.
            this._calendarElement.ApplyRightToLeft(this.RightToLeft);
        }

        /// <summary>
        /// Handles font changed event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            // Passes the old and new sizes to the theme so its base font is scaled to match;
            // skipped if either font is null.
            if (_prevFont != null && Font != null)
                Theme.ScaleBaseFont(_prevFont.Size, Font.Size);
            // Remembered before the base call and Refresh so the next change scales from this
            // size.
            _prevFont = Font;
            base.OnFontChanged(e);
            Refresh();
        }

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        /// <value>
        /// The default <see cref="T:System.Drawing.Size" /> of the control.
        /// </value>
        protected override System.Drawing.Size DefaultSize
        {
            get
            {
                // With no element yet (during construction) or before the first layout, returns
                // the fixed 200 x 180 size.
                if (_calendarElement != null)
                {
                    // Invalidating the element before reading cellWidth and cellHeight.
                    _calendarElement.Invalidate();

                    if (_calendarElement.cellWidth > 0 )
                    {
                        // Size is one month cell plus the theme border on each axis.
                        Thickness borderThickness = this.Theme.Common.Border;
                        return new Size(_calendarElement.cellWidth + borderThickness.Width,
                                        _calendarElement.cellHeight + borderThickness.Height);
                    }
                }
                return _defaultCtrlSize;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override BorderStyle BorderStyle
        {
            get
            {
                // The setter ignores values; Initialize sets base.BorderStyle directly instead.
                return base.BorderStyle;
            }
            set
            {
                //nop
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.Control
        /// and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to
        /// release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (_calendarElement != null)
            {
                // Unhooks and releases the theme so it no longer holds a reference back to this
                // control.
                if (_calendarElement.Theme != null)
                {
                    _calendarElement.Theme.ThemeChanged -= this.HdlTimeOfDayChanged;
                    _calendarElement.Theme = null;
                }

                // Removes this control's handlers from the linked schedule and from CalendarInfo.
                UnregisterSchedule();
            }

            // Removal matches the delegate added in Initialize by target and method; without it
            // the static SystemEvents would keep this control reachable.
            Microsoft.Win32.SystemEvents.TimeChanged -= new EventHandler(HdlSysEvtTimeChanged);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Forces the control to invalidate its client area and immediately redraw itself
        /// and any child controls.
        /// </summary>
        public override void Refresh()
        {
            // Skipped until initialized, so the many Refresh calls made while properties are set
            // during construction or between BeginInit and EndInit cost nothing.
            if (this.isInitialized)
            {
                // The element reapplies the theme before the base class repaints.
                _calendarElement.ResetTheme();
                base.Refresh();
            }
        }

        /// <summary>
        /// Raises the System.Windows.Forms.Control.MouseWheel event.
        /// </summary>
        /// <param name="e">
        /// A System.Windows.Forms.MouseEventArgs that contains the event data.</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // WinForms supplies HandledMouseEventArgs for wheel messages (Mono plain ones). A
            // MouseWheel handler that sets Handled keeps the calendar from scrolling.
            if (!(e is HandledMouseEventArgs h && h.Handled))
            {
                // The wheel is forwarded only while the pointer is inside the client area.
                if (this.ClientRectangle.Contains(e.Location))
                    this._calendarElement.HandleMouseWheel(e);
            }
        }

        /// <summary>
        /// Raises the System.Windows.Forms.Control.ParentChanged event.
        /// </summary>
        /// <param name="e">
        /// A System.EventArgs that contains the event data.
        /// </param>
        protected override void OnParentChanged(EventArgs e)
        {
            // In the designer a control with no laid-out cells gets a refresh when parented, so it
            // can take a real size.
            if (base.DesignMode && this._calendarElement != null)
            {
                if (this._calendarElement.cellHeight == 0)
                    //Refresh will force DefaultSize
                    this.Refresh();
            }

            base.OnParentChanged(e);
        }

        #endregion

        #region Drag and drop
        /// <summary>
        /// Raises the DragDrop event.
        /// </summary>
        /// <param name="drgevent">
        /// A DragEventArgs that contains the event data.
        /// </param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // Without a linked schedule, or with data that holds no appointment, the drop is
            // ignored and base.OnDragDrop is not raised.
            Appointment apnt = this.Schedule?.ReadAppointmentFromData(drgevent.Data);
            if (apnt != null)
            {
                // Only Move or Copy, the effects OnDragOverAndEnter can set, go on to process the
                // drop.
                if ((drgevent.Effect == DragDropEffects.Move) || (drgevent.Effect == DragDropEffects.Copy))
                {
                    // Drop coordinates are in screen space and are converted to the element's
                    // client space before hit-testing.
                    Element element = _calendarElement.HitTest(_calendarElement.PointToClient(new System.Drawing.Point(drgevent.X, drgevent.Y)));
                    if (element != null)
                    {
                        // The hit element may be a child of a day cell, so the nearest DayElement
                        // ancestor is used.
                        DayElement dayElement = ((element as DayElement) ?? element.GetParentOfType(typeof(DayElement)) as DayElement);
                        if (dayElement != null)
                        {
                            // Days outside the CalendarInfo date limits do not accept drops.
                            if (dayElement.Date >= this.CalendarInfo.FirstDate && dayElement.Date <= this.CalendarInfo.LastDate)
                            {
                                AppointmentCollection apntCollection = this.Schedule.DataStorage.AppointmentStorage.Appointments;
                                // Looks up the appointment in the schedule's storage by Id to tell
                                // a new appointment from one already stored.
                                Appointment existApnt = apntCollection[apnt.Id];
                                bool newApnt = existApnt == null;
                                if (newApnt)
                                {
                                    // A new appointment is removed from whatever collection it
                                    // came from before it is added to the storage.
                                    if (apnt.ParentCollection != null)
                                        apnt.ParentCollection.Remove(apnt);
                                }
                                else
                                {
                                    // Edits the stored instance rather than the copy read from the
                                    // drag data.
                                    apnt = existApnt;
                                }
                                // Keeps the time of day and changes only the date: a start of 2:30
                                // PM dropped on any day becomes 2:30 PM on that day.
                                apnt.Start = dayElement.Date.Add(apnt.Start.TimeOfDay);


                                CancelAppointmentEventArgs args = new CancelAppointmentEventArgs(apnt);
                                // The schedule may cancel the drop through args.Cancel.
                                this.Schedule.HandleAppointmentDrop(this, args, null, true, false);
                                if (args.Cancel)
                                {
                                    // On cancel the appointment's edit is cancelled, the schedule
                                    // is told to update it, the effect becomes None and
                                    // base.OnDragDrop is skipped.
                                    apnt.CancelEdit();
                                    this.Schedule.UpdateAppointment(this, new AppointmentEventArgs(apnt));
                                    drgevent.Effect = DragDropEffects.None;
                                    return;
                                }
                                else
                                {
                                    if (newApnt)
                                    {
                                        // A new appointment has its properties invalidated before
                                        // it joins the collection.
                                        apnt.InvalidateProperties();
                                        apntCollection.Add(apnt);
                                    }
                                    // Commits the changed start, then moves the schedule to the
                                    // target day.
                                    apnt.EndEdit();
                                    this.Schedule.GoToDate(dayElement.Date);
                                    // The effect becomes Copy even when Move was requested.
                                    drgevent.Effect = DragDropEffects.Copy;
                                }

                            }
                        }
                    }
                    // Raised for any Move or Copy drop that was not cancelled, including drops
                    // that missed a day.
                    base.OnDragDrop(drgevent);
                }
            }
        }

        /// <summary>
        /// Raises the DragOver event.
        /// </summary>
        /// <param name="drgevent">
        /// A DragEventArgs that contains the event data.
        /// </param>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if (OnDragOverAndEnter(drgevent))
                base.OnDragOver(drgevent);
        }

        /// <summary>
        /// Raises the DragEnter event.
        /// </summary>
        /// <param name="drgevent">
        /// A DragEventArgs that contains the event data.
        /// </param>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            if (OnDragOverAndEnter(drgevent))
                base.OnDragEnter(drgevent);
        }

        /// <summary>
        /// Shared by DragOver and DragEnter: sets the effect and returns whether the base event
        /// should be raised. The effect is Copy when allowed, else Move, but only over a day inside
        /// the CalendarInfo date limits; everywhere else it is None.
        /// </summary>
        private bool OnDragOverAndEnter(DragEventArgs drgevent)
        {
            // Reset first so a stale effect from an earlier event never carries over.
            drgevent.Effect = DragDropEffects.None;

            if (this.Schedule != null)
            {
                Appointment apnt = this.Schedule.ReadAppointmentFromData(drgevent.Data);
                if (apnt != null)
                {
                    Element element = _calendarElement.HitTest(_calendarElement.PointToClient(new System.Drawing.Point(drgevent.X, drgevent.Y)));
                    if (element != null)
                    {
                        DayElement dayElement = ((element as DayElement) ?? element.GetParentOfType(typeof(DayElement)) as DayElement);
                        if (dayElement != null)
                        {
                            if (dayElement.Date >= this.CalendarInfo.FirstDate && dayElement.Date <= this.CalendarInfo.LastDate)
                            {
                                if ((drgevent.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                                    drgevent.Effect = DragDropEffects.Copy;
                                else if ((drgevent.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                                    drgevent.Effect = DragDropEffects.Move;
                            }
                        }
                    }
                    // True whenever appointment data is present, even over no day, so base events
                    // still fire with the effect left at None.
                    return true;
                }
            }
            // No schedule or no appointment in the data: the base event is not raised.
            return false;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// While the focused control is being dragged with the left button, only the flag is set
        /// and OnMouseUp sends one event later; otherwise the change is pushed to the schedule and
        /// reported at once.
        /// </summary>
        void _calendarElement_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.Focused || ((Control.MouseButtons &
                                    MouseButtons.Left) != MouseButtons.Left))
            {
                CheckDatesRange();

                if (SelectionChanged != null)
                    SelectionChanged(this, e);
            }
            else
            {
                this._selectionChanged = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Selection is checked on every mouse-up, even if no change was deferred.
            base.OnMouseUp(e);

            CheckDatesRange();

            if (this._selectionChanged)
            {
                if (SelectionChanged != null)
                {
                    // Builds new event args from the current selection rather than keeping the
                    // args from the deferred change.
                    SelectionChangedEventArgs args = new SelectionChangedEventArgs(this.SelectedDates);
                    SelectionChanged(this, args);
                }
            }
            // Cleared whether or not anyone is subscribed, so a deferred change is reported only
            // once.
            this._selectionChanged = false;
        }

        /// <summary>
        /// Pushes the element's selection to the linked schedule if the two differ, then reads the
        /// selection back from the schedule so the calendar shows what the schedule accepted. Does
        /// nothing without a schedule or with an empty selection.
        /// </summary>
        private void CheckDatesRange()
        {
            DateTime[] selection = this.SelectedDates;
            if (this._schedule != null && selection.Length != 0)
            {
                bool selectionChanged = false;
                // check if internal C1Schedule selection was changed
                if (selection.Length != this._schedule.SelectedDates.Length)
                    selectionChanged = true;
                else
                {
                    // Compares element by element from the end; the first mismatch is enough.
                    for (int i = selection.Length - 1; i >= 0; i--)
                    {
                        if (selection[i] != this._schedule.SelectedDates[i])
                        {
                            selectionChanged = true;
                            break;
                        }
                    }
                }
                if (selectionChanged)
                {
                    if (selection.Length == 1)
                    {
                        // A single day picked while the schedule shows a work week or an
                        // Office2007 week view navigates there with GoToDate; every other case
                        // asks the schedule to show exactly the selected dates.
                        if (_schedule.ViewType == ScheduleViewEnum.WorkWeekView ||
                            (_schedule.ViewType == ScheduleViewEnum.WeekView && 
                             _schedule.WeekViewStyle == WeekViewStyleEnum.Office2007))
                        {
                            _schedule.GoToDate(selection[0]);
                        }else
                        {
                            this._schedule.ShowDates(selection);
                        }
                    }
                    else
                    {
                        this._schedule.ShowDates(selection);
                    }
                    // The schedule may change the range it shows, for example to a whole week
                    // after GoToDate, so its selection replaces the calendar's.
                    this.SelectedDates = this._schedule.SelectedDates;
                }
            }
        }

        /// <summary>
        /// At run time listens to the schedule's selection and bolded-date changes; in the designer
        /// listens only for its disposal. CalendarInfo.PropertyChanged is subscribed in both cases
        /// and with no schedule.
        /// </summary>
        private void RegisterSchedule()
        {
            if (this._schedule != null)
            {
                if (!base.DesignMode)
                {
                    this._schedule.SelectionChanged += new EventHandler<SelectionChangedEventArgs>(_schedule_SelectionChanged);
                    this._schedule.BoldedDatesChanged += new EventHandler(_schedule__BoldedDateChanged);
                }
                else
                {
                    // In the designer, deleting the schedule component clears this control's
                    // Schedule property through _schedule_Disposed.
                    this._schedule.Disposed += new EventHandler(_schedule_Disposed);
                }
            }

            // Subscribes to the CalendarInfo in place at this moment, which is why the Schedule
            // setter calls this after replacing Info.
            CalendarInfo.PropertyChanged += new PropertyChangedEventHandler(CalendarInfo_PropertyChanged);
        }

        void _schedule_Disposed(object sender, EventArgs e)
        {
            // Runs the full Schedule setter, which unsubscribes and drops the schedule's data.
            this.Schedule = null;
        }

        private void CalendarInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only properties that change which days appear, or their limits, trigger a refresh;
            // other property names are ignored.
            if (e.PropertyName == "WeekStart" ||
                e.PropertyName == "WorkDays" ||
                e.PropertyName == "CultureInfo" ||
                e.PropertyName == "FirstDate" ||
                e.PropertyName == "LastDate")
            {
                if (this._schedule != null)
                {
                    // The schedule may have changed its selection along with the setting, so it is
                    // copied again.
                    this.SelectedDates = this._schedule.SelectedDates;
                }
                Refresh();
            }
        }

        private void _schedule_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the schedule's selection into the element; this path does not raise this
            // control's SelectionChanged itself.
            this.SelectedDates = e.Selection;
        }

        private void _schedule__BoldedDateChanged(object sender, EventArgs e)
        {
            this._calendarElement.HighlightedDates = this._schedule.BoldedDates.Items;
        }

        private void HdlSysEvtTimeChanged(object sender, EventArgs e)
        {
            // Refresh could lead here again while running; the flag makes the nested call return
            // at once.
            if (this._unregisterTimeChanged)
                return;

            this._unregisterTimeChanged = true;

            //Force recreate these properties if date or time was changed
            //in the operating system.
            CalendarInfo.Culture.ClearCachedData();
            // Clears the cached data on the CultureInfo too, besides the Culture above.
            CalendarInfo.CultureInfo.ClearCachedData();
            
            Refresh();
            // Not reset if Refresh throws, which would block later time-change handling.
            this._unregisterTimeChanged = false;
        }

        /// <summary>
        /// Mirrors RegisterSchedule. Detaches from the CalendarInfo that is current now, so it must
        /// run before Info is replaced. The schedule's Disposed handler is removed only in design
        /// mode, where it was added; the other two are removed in both modes.
        /// </summary>
        private void UnregisterSchedule()
        {
            CalendarInfo.PropertyChanged -= new PropertyChangedEventHandler(CalendarInfo_PropertyChanged);
            if (this._schedule != null)
            {
                if (base.DesignMode)
                {
                    this._schedule.Disposed -= new EventHandler(_schedule_Disposed);
                }
                this._schedule.SelectionChanged -= new EventHandler<SelectionChangedEventArgs>(_schedule_SelectionChanged);
                this._schedule.BoldedDatesChanged -= new EventHandler(_schedule__BoldedDateChanged);
            }
        }

        #endregion Event handlers

        #region ISupportInitialize Members

        public void BeginInit()
        {
            // Holds back Refresh and the DefaultSize minimum while the designer sets properties in
            // bulk.
            this.isInitialized = false;
        }

        public void EndInit()
        {
            // Set before Refresh so that call actually repaints.
            this.isInitialized = true;
            Refresh();
        }

        /// <summary>
        /// Applies an external theme object. Null selects System; a theme naming a built-in
        /// VisualStyle other than Custom selects that style; otherwise a custom theme is built from
        /// the Default style and each listed key read from the theme.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object newTheme)
        {
            // Cleared so ShouldSerializeTheme works normally unless the custom branch below sets
            // it again.
            this._skipThemeChanged = false;

            if (newTheme == null)
            {
                this.CurrentVisualStyle = VisualStyle.System;
                return;
            }

            ThemeReader themeReader = new ThemeReader(newTheme);
            if (themeReader.HasValue("C1Schedule\\C1Calendar\\VisualStyle"))
            {
                // A missing or unreadable value counts as Custom and falls through to the custom
                // branch.
                VisualStyle newStyle = themeReader.GetEnum<VisualStyle>("C1Schedule\\C1Calendar\\VisualStyle", VisualStyle.Custom);
                if (newStyle != VisualStyle.Custom)
                {
                    this.CurrentVisualStyle = newStyle;
                    return;
                }
            }

            // Theme built here is marked as not for serialization.
            this._skipThemeChanged = true;
            this.BeginUpdate();

            // The setter ignores unchanged values, so Default is applied first; then Custom clones
            // the Default theme, so keys missing from the theme keep Default values. Setting
            // Custom alone while already Custom would do nothing.
            this.CurrentVisualStyle = VisualStyle.Default;
            this.CurrentVisualStyle = VisualStyle.Custom;
            // Edits are made on the custom clone now installed on the element.
            CalendarTheme thm = this.Theme;

            if (themeReader.HasValue("C1Schedule\\C1Calendar\\Common\\BaseFont"))
                thm.BaseFont = themeReader.GetFont("C1Schedule\\C1Calendar\\Common\\BaseFont");
            else //Reset to default the control's font
            {
                // Without a font in the theme, the control font is reset and used as the base
                // font.
                this.ResetFont();
                thm.BaseFont = this.Font;
            }

            // Gold gradient and square corners are used when the theme lacks these keys.
            thm.ToolTipBackgroundGradient = themeReader.GetEnum<BackgroundGradient>("C1Schedule\\C1Calendar\\Common\\ToolTipBackgroundGradient", BackgroundGradient.Gold);
            thm.ToolTipRoundedCorners = themeReader.GetBool("C1Schedule\\C1Calendar\\Common\\ToolTipRoundedCorners", false);
            ThemeStyleLoader.LoadStyle(themeReader, thm.Common, "C1Schedule\\C1Calendar\\Common\\Common\\");

            thm.ImagePrevious = themeReader.GetImage("C1Schedule\\C1Calendar\\NavButtons\\ImagePrevious", null);
            thm.ImageNext = themeReader.GetImage("C1Schedule\\C1Calendar\\NavButtons\\ImageNext", null);

            // A null result keeps the clone's current symbol.
            char? itemValue = Utils.GetCharFromString(themeReader.GetString("C1Schedule\\C1Calendar\\NavButtons\\SymbolPrevious", ""));
            if (itemValue != null)
                thm.SymbolPrevious = itemValue.Value;

            itemValue = Utils.GetCharFromString(themeReader.GetString("C1Schedule\\C1Calendar\\NavButtons\\SymbolNext", ""));
            if (itemValue != null)
                thm.SymbolNext = itemValue.Value;

            ThemeStyleLoader.LoadStyle(themeReader, thm.Button, "C1Schedule\\C1Calendar\\NavButtons\\Button\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.Button, "C1Schedule\\C1Calendar\\NavButtons\\Button\\Hot\\");

            ThemeStyleLoader.LoadStyle(themeReader, thm.Header, "C1Schedule\\C1Calendar\\MonthHeader\\");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DayHeader, "C1Schedule\\C1Calendar\\DayHeader\\");

            ThemeStyleLoader.LoadStyle(themeReader, thm.Day, "C1Schedule\\C1Calendar\\DayStyles\\Day\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.Day, "C1Schedule\\C1Calendar\\DayStyles\\Day\\Hot");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DaySelected, "C1Schedule\\C1Calendar\\DayStyles\\DaySelected\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.DaySelected, "C1Schedule\\C1Calendar\\DayStyles\\DaySelected\\Hot");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DaySelectedBold, "C1Schedule\\C1Calendar\\DayStyles\\DaySelectedBold\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.DaySelectedBold, "C1Schedule\\C1Calendar\\DayStyles\\DaySelectedBold\\Hot");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DayWeekend, "C1Schedule\\C1Calendar\\DayStyles\\DayWeekend\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.DayWeekend, "C1Schedule\\C1Calendar\\DayStyles\\DayWeekend\\Hot");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DayToday, "C1Schedule\\C1Calendar\\DayStyles\\DayToday\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.DayToday, "C1Schedule\\C1Calendar\\DayStyles\\DayToday\\Hot");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DayBold, "C1Schedule\\C1Calendar\\DayStyles\\DayBold\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.DayBold, "C1Schedule\\C1Calendar\\DayStyles\\DayBold\\Hot");

            ThemeStyleLoader.LoadStyle(themeReader, thm.DayTrail, "C1Schedule\\C1Calendar\\DayStyles\\DayTrail\\");
            ThemeStyleLoader.LoadHotStyle(themeReader, thm.DayTrail, "C1Schedule\\C1Calendar\\DayStyles\\DayTrail\\Hot");

            // Ends the batch begun before the theme swap, then repaints once with the new
            // settings.
            this.EndUpdate();
            this.Refresh();
        }

        #endregion
    }
}
