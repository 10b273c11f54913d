/*
 * Collects everything that decides how a schedule looks: twenty named styles, a set of display
 * settings, and colour palettes made from key colours. Every setter goes through SetValue or
 * clears cached palettes, then calls OnThemeChanged, which raises ThemeChanging before the base
 * notification. Palettes are built lazily. The current palette is always first in the list, and
 * the list is cleared whenever the palette type or current palette changes, then rebuilt on the
 * next read. GetTheme builds a preset, locked theme from scratch, and Clone copies a theme's
 * styles and fields without raising change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using C1.Framework;

namespace C1.Win.Schedule.UI
{
    /// <summary>The built-in looks of the schedule and calendar.</summary>
    public enum VisualStyle { Custom, System, Default }

    /// <summary>How a palette colours the schedule.</summary>
    public enum PaletteType { Office2007, Office2010, Office2016 }

    /// <summary>
    /// Represents the style and appearance of a schedule: named styles for its parts, display
    /// settings and the colour palettes of its calendars (one per group).
    /// </summary>
    public class ScheduleTheme : BaseTheme
    {
        /// <summary>
        /// These are the six key colours a palette can be built from. The first one is used for the
        /// current palette until another is chosen, and the rest make up the group palettes.
        /// </summary>
        static readonly Color[] KeyColors =
        {
            Color.FromArgb(141, 174, 217), Color.FromArgb(143, 201, 108), Color.FromArgb(219, 139, 139),
            Color.FromArgb(176, 148, 214), Color.FromArgb(235, 179, 99), Color.FromArgb(102, 189, 189),
        };

        /// <summary>
        /// The list is filled only on reading Palettes, and it is cleared by every change that
        /// would alter its contents or order.
        /// </summary>
        readonly PaletteCollection _palettes;
        /// <summary>
        /// This is the current palette. When it is null or disposed, the Palette getter creates it
        /// again.
        /// </summary>
        Palette _palette;
        PaletteType _paletteType = PaletteType.Office2010;
        GroupTabStyle _groupTabStyle = GroupTabStyle.Office2007;
        WeekTabStyle _weekTabStyle = WeekTabStyle.Office2007;
        int _cornerRadius;
        bool _highlightDayStatus = true, _roundBrowseButtons, _showBrowseButtons = true, _showEndTimeMonthView = true,
            _showEndTimeWeekView = true, _showMinuteLine, _showNavigationPanels = true, _showTimeMonthView = true,
            _showTodayBorder = true, _showWeekTabs = true;
        string _timeRulerFormat2 = "mm", _titleText = "", _shortMonthDayFormat = "MMM d";
        Font _timeRulerMinutesFont;
        Image _titleImage;

        /// <summary>Raised before a change of the theme is applied.</summary>
        internal event PropertyChangedEventHandler ThemeChanging;

        public ScheduleTheme()
        {
            // The palette collection keeps a reference back to this theme.
            _palettes = new PaletteCollection(this);
            string[] names = { "Header", "Title", "Info", "Appointment", "CurrentTime", "CurrentTimeVertical", "DayViewDayName",
                "DayViewHeader", "DayViewHeaderSelected", "FreeHour", "WorkHour", "MonthDayHeader", "MonthViewGridHeader",
                "NavigationPane", "TimeLine", "TimeLineRuler", "TimeRuler", "Today", "WeekDayHeader", "WeekTab" };
            // All twenty named styles are added up front, so the style getters find them without
            // adding on first use.
            foreach (string name in names)
                Add(new Style(name));
        }

        protected override string ComponentType => "C1Schedule";

        /// <summary>
        /// ThemeChanging fires first, so its subscribers act before the base class handles the
        /// change.
        /// </summary>
        protected override void OnThemeChanged()
        {
            ThemeChanging?.Invoke(this, null);
            base.OnThemeChanged();
        }

        void SetValue<T>(ref T field, T value)
        {
            // Setting a value equal to the current one is ignored and raises no notification.
            // Equality uses the default comparer, which means Equals for Font and reference
            // equality for Image.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnThemeChanged();
        }

        #region styles
        /// <summary>
        /// A style that is missing, for example after being removed, is created empty. The getters
        /// therefore never return null, although reading one can add a style to the theme.
        /// </summary>
        Style Get(string name)
        {
            if (!Contains(name)) Add(new Style(name));
            return this[name];
        }

        /// <summary>
        /// These style properties are hidden from designer serialization. Reading one goes through
        /// Get and setting one goes through SetStyle under the fixed name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style Header { get => Get("Header"); set => SetStyle(value, "Header"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style Title { get => Get("Title"); set => SetStyle(value, "Title"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style Info { get => Get("Info"); set => SetStyle(value, "Info"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style Appointment { get => Get("Appointment"); set => SetStyle(value, "Appointment"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style CurrentTime { get => Get("CurrentTime"); set => SetStyle(value, "CurrentTime"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style CurrentTimeVertical { get => Get("CurrentTimeVertical"); set => SetStyle(value, "CurrentTimeVertical"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style DayViewDayName { get => Get("DayViewDayName"); set => SetStyle(value, "DayViewDayName"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style DayViewHeader { get => Get("DayViewHeader"); set => SetStyle(value, "DayViewHeader"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style DayViewHeaderSelected { get => Get("DayViewHeaderSelected"); set => SetStyle(value, "DayViewHeaderSelected"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style FreeHour { get => Get("FreeHour"); set => SetStyle(value, "FreeHour"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style WorkHour { get => Get("WorkHour"); set => SetStyle(value, "WorkHour"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style MonthDayHeader { get => Get("MonthDayHeader"); set => SetStyle(value, "MonthDayHeader"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style MonthViewGridHeader { get => Get("MonthViewGridHeader"); set => SetStyle(value, "MonthViewGridHeader"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style NavigationPane { get => Get("NavigationPane"); set => SetStyle(value, "NavigationPane"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style TimeLine { get => Get("TimeLine"); set => SetStyle(value, "TimeLine"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style TimeLineRuler { get => Get("TimeLineRuler"); set => SetStyle(value, "TimeLineRuler"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style TimeRuler { get => Get("TimeRuler"); set => SetStyle(value, "TimeRuler"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style Today { get => Get("Today"); set => SetStyle(value, "Today"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style WeekDayHeader { get => Get("WeekDayHeader"); set => SetStyle(value, "WeekDayHeader"); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Style WeekTab { get => Get("WeekTab"); set => SetStyle(value, "WeekTab"); }
        #endregion

        #region settings
        /// <summary>
        /// Each setting raises a theme change only when its value actually differs.
        /// </summary>
        public GroupTabStyle GroupTabStyle { get => _groupTabStyle; set => SetValue(ref _groupTabStyle, value); }
        public WeekTabStyle WeekTabStyle { get => _weekTabStyle; set => SetValue(ref _weekTabStyle, value); }
        public int AppointmentCornerRadius { get => _cornerRadius; set => SetValue(ref _cornerRadius, value); }
        public bool HighlightDayStatus { get => _highlightDayStatus; set => SetValue(ref _highlightDayStatus, value); }
        public bool RoundBrowseButtons { get => _roundBrowseButtons; set => SetValue(ref _roundBrowseButtons, value); }
        public bool ShowBrowseButtons { get => _showBrowseButtons; set => SetValue(ref _showBrowseButtons, value); }
        public bool ShowEndTimeMonthView { get => _showEndTimeMonthView; set => SetValue(ref _showEndTimeMonthView, value); }
        public bool ShowEndTimeWeekView { get => _showEndTimeWeekView; set => SetValue(ref _showEndTimeWeekView, value); }
        public bool ShowMinuteLine { get => _showMinuteLine; set => SetValue(ref _showMinuteLine, value); }
        public bool ShowNavigationPanels { get => _showNavigationPanels; set => SetValue(ref _showNavigationPanels, value); }
        public bool ShowTimeMonthView { get => _showTimeMonthView; set => SetValue(ref _showTimeMonthView, value); }
        public bool ShowTodayBorder { get => _showTodayBorder; set => SetValue(ref _showTodayBorder, value); }
        public bool ShowWeekTabs { get => _showWeekTabs; set => SetValue(ref _showWeekTabs, value); }
        public string TimeRulerFormat2 { get => _timeRulerFormat2; set => SetValue(ref _timeRulerFormat2, value); }
        /// <summary>
        /// The font falls back to the TimeRuler style's font and then to BaseFont. Setting null
        /// restores this fallback.
        /// </summary>
        public Font TimeRulerMinutesFont { get => _timeRulerMinutesFont ?? TimeRuler.Font ?? BaseFont; set => SetValue(ref _timeRulerMinutesFont, value); }
        /// <summary>
        /// Null is stored as an empty string, so the getter never returns null.
        /// </summary>
        public string TitleText { get => _titleText; set => SetValue(ref _titleText, value ?? ""); }
        public Image TitleImage { get => _titleImage; set => SetValue(ref _titleImage, value); }
        /// <summary>Format of the first day of a month in the month view.</summary>
        public string ShortMonthDayFormat { get => _shortMonthDayFormat; set => SetValue(ref _shortMonthDayFormat, value); }
        #endregion

        #region palettes
        /// <summary>Kind of the palettes; changing it makes the palettes anew.</summary>
        public PaletteType PaletteType
        {
            get => _paletteType;
            set
            {
                // When the type changes, both the current palette and the list are dropped. The
                // next read rebuilds them with the new type from KeyColors[0], so a previously
                // chosen current palette is lost.
                if (_paletteType == value) return;
                _paletteType = value;
                _palette = null;
                _palettes.Clear();
                OnThemeChanged();
            }
        }

        /// <summary>The palette of the calendar without groups.</summary>
        public Palette Palette
        {
            get
            {
                // A disposed palette is replaced as well as a missing one, so callers always get a
                // usable palette.
                if (_palette == null || _palette.IsDisposed)
                    _palette = CreatePalette(_paletteType, KeyColors[0]);
                return _palette;
            }
        }

        /// <summary>The palettes the groups take their colours from (the current palette first).</summary>
        public PaletteCollection Palettes
        {
            get
            {
                // The list is rebuilt only when empty: the current palette goes first, then one
                // palette for each key colour not already present by ARGB value. With the default
                // current palette this gives six palettes, because KeyColors[0] is skipped. With a
                // current palette whose colour is not a key colour, it gives seven. Every palette
                // then receives the theme's styles.
                if (_palettes.Count == 0)
                {
                    _palettes.Add(Palette);
                    foreach (Color c in KeyColors)
                        if (!_palettes.Contains(c)) _palettes.Add(CreatePalette(_paletteType, c));
                    foreach (Palette p in _palettes) p.ApplyTheme(this);
                }
                return _palettes;
            }
        }

        /// <summary>Makes the palette with the given key colour the current one.</summary>
        public Color CurrentPalette
        {
            // Reading this property creates the current palette if needed.
            get => Palette.KeyColor;
            set
            {
                // Only a colour already in the list can become current. An unknown colour finds no
                // palette, and nothing changes.
                Palette p = Palettes[value];
                if (p != null && p != _palette)
                {
                    // the current palette leads the list, so the first group takes it
                    _palette = p;
                    // Clearing the list makes the next read put the new current palette first. For
                    // example, choosing KeyColors[2] gives a list starting with that palette,
                    // followed by the other five key colours.
                    _palettes.Clear();
                    OnThemeChanged();
                }
            }
        }

        /// <summary>Applies the theme's styles to the palettes again (after the palette colours changed).</summary>
        public void UpdatePalette()
        {
            // Only the current palette gets the styles applied here. The other palettes get them
            // when the cleared list is rebuilt on the next read of Palettes.
            _palettes.Clear();
            Palette.ApplyTheme(this);
            OnThemeChanged();
        }

        static Palette CreatePalette(PaletteType type, Color key)
        {
            // All shades come from the key colour. For example, with key (141, 174, 217), light
            // becomes (232, 238, 247) and dark becomes (98, 121, 151).
            Color light = Blend(key, Color.White, 0.8), mid = Blend(key, Color.White, 0.5), dark = Blend(key, Color.Black, 0.3);
            if (type == PaletteType.Office2007)
                return Palette.CreateOffice2007Palette(light, key, mid, dark, Blend(key, Color.White, 0.6), Blend(key, Color.White, 0.4), dark, mid, dark, Blend(key, Color.Black, 0.6));
            // Office2010 and Office2016 palettes take their colours from an Office2010 palette
            // built from the same shades. For Office2016, the object is a PaletteOffice2016, so
            // its own ApplyTheme runs later.
            Palette p = type == PaletteType.Office2016 ? new PaletteOffice2016() : new Palette(type);
            Palette o = Palette.CreateOffice2010Palette(light, key, mid, dark, Blend(key, Color.White, 0.6), mid);
            p.SelectedDay = o.SelectedDay; p.FreeHour = o.FreeHour; p.WorkHourLightBorder = o.WorkHourLightBorder;
            p.FreeHourBorder = o.FreeHourBorder; p.AlternateMonth = o.AlternateMonth; p.WorkHourBorder = o.WorkHourBorder;
            p.FreeHourLightBorder = o.FreeHourLightBorder; p.Border = o.Border; p.DayHeaderBackground2 = o.DayHeaderBackground2;
            p.DayHeaderBorder = o.DayHeaderBorder; p.DayHeaderBackground = o.DayHeaderBackground; p.SelectedSlot = o.SelectedSlot;
            p.MonthGridBorder = o.MonthGridBorder; p.MonthGridText = o.MonthGridText;
            return p;
        }

        /// <summary>
        /// Each channel moves linearly toward the other colour by the given amount and is
        /// truncated, so 0 returns c and 1 returns with. Alpha is not passed, so the result is
        /// always opaque. For example, 255 toward 0 by 0.4 gives 153.
        /// </summary>
        static Color Blend(Color c, Color with, double amount) => Color.FromArgb(
            (int)(c.R + (with.R - c.R) * amount), (int)(c.G + (with.G - c.G) * amount), (int)(c.B + (with.B - c.B) * amount));
        #endregion

        /// <summary>Tints the style's background with the colour of a busy status (lighter for time slots).</summary>
        internal static void CombineBackground(Style style, C1.Schedule.Status status, bool slot)
        {
            // A null status, or one whose brush style is None, leaves the style unchanged.
            if (status == null || status.Brush.Style == C1.Schedule.C1BrushStyleEnum.None) return;
            // An empty or fully transparent background is treated as white, so the tint is always
            // visible. White tinted 0.4 toward (0, 128, 0) gives (153, 204, 153).
            Color back = style.BackColor.IsEmpty || style.BackColor.A == 0 ? Color.White : style.BackColor;
            style.BackColor = Blend(back, status.Color, slot ? 0.25 : 0.4);
            // The gradient is turned off so that the flat, tinted BackColor is what gets drawn.
            // This changes the passed style in place.
            style.GradientMode = GradientMode.None;
        }

        /// <summary>Gets a new theme with the given look.</summary>
        public static ScheduleTheme GetTheme(VisualStyle style)
        {
            var t = new ScheduleTheme();
            t.SetVisualStyle(style);
            // Any look other than Default, including Custom, takes the system colours and fonts.
            bool system = style != VisualStyle.Default;
            Color text = system ? SystemColors.WindowText : Color.FromArgb(68, 68, 68);
            Color back = system ? SystemColors.Window : Color.White;
            Color face = system ? SystemColors.Control : Color.FromArgb(241, 245, 251);
            Color line = system ? SystemColors.ControlDark : Color.FromArgb(171, 186, 208);
            // The field is set directly, without the property setter, so neither a change event
            // nor clearing of the palette list happens during setup.
            t._paletteType = system ? PaletteType.Office2007 : PaletteType.Office2010;
            t.BaseFont = system ? SystemFonts.DefaultFont : new Font("Segoe UI", 9f);
            t.Common.BackColor = back;
            t.Common.ForeColor = text;
            t.Common.BorderColor = line;
            // Common and Button are left out here because they get their own colours just above
            // and below.
            foreach (Style s in t.Items)
                if (s.Name != "Common" && s.Name != "Button")
                {
                    s.ForeColor = text;
                    s.BorderColor = line;
                }

            t.Button.BackColor = Color.Transparent;
            t.Button.ForeColor = text;
            // The font is two points larger than Common's in the same family.
            t.Button.Font = new Font(t.Common.Font.FontFamily, t.Common.Font.Size + 2);
            // The browse buttons' previous and next characters are set to fixed characters for
            // these looks.
            t._prevChar = '\u276E';
            t._nextChar = '\u276F';
            t.Button.Padding = new Thickness(2);
            // Hot is cloned after the base settings so the hover state inherits them. Only its
            // BackColor is then changed.
            t.Button.Hot = t.Button.Clone();
            t.Button.Hot.BackColor = system ? SystemColors.GradientInactiveCaption : Color.FromArgb(222, 236, 249);

            t.Header.BackColor = face;
            t.Header.Font = new Font(t.Common.Font.FontFamily, t.Common.Font.Size + 3, FontStyle.Bold);
            t.Header.Padding = new Thickness(4, 2);
            t.Header.VerticalAlignment = Alignment.Center;
            t.Header.Format = "D";
            // Title shares the same Font object as Header.
            t.Title.Font = t.Header.Font;
            t.Info.Format = "D";
            t.Info.HorizontalAlignment = Alignment.Far;

            t.Appointment.BackColor = back;
            t.Appointment.Border = new Thickness(1);
            t.Appointment.BorderColor = Color.FromArgb(93, 140, 201);
            t.Appointment.Padding = new Thickness(2, 1);
            t.Appointment.Hot = t.Appointment.Clone();

            t.CurrentTime.BackColor = t.CurrentTimeVertical.BackColor = Color.FromArgb(235, 137, 0);
            t.CurrentTime.BorderColor = t.CurrentTimeVertical.BorderColor = Color.FromArgb(235, 137, 0);
            t.Today.BackColor = system ? SystemColors.Highlight : Color.FromArgb(247, 196, 84);
            t.Today.ForeColor = system ? SystemColors.HighlightText : text;
            t.Today.BorderColor = Color.FromArgb(235, 137, 0);
            t.Today.Border = new Thickness(1);
            t.Today.Padding = new Thickness(2);

            // These header-like styles all get the same padding, border and centring, and each
            // gets a Hot copy taken after these settings.
            foreach (Style s in new[] { t.DayViewDayName, t.MonthDayHeader, t.WeekDayHeader, t.NavigationPane, t.WeekTab })
            {
                s.Padding = new Thickness(2);
                s.Border = new Thickness(1);
                s.HorizontalAlignment = Alignment.Center;
                s.VerticalAlignment = Alignment.Center;
                s.Hot = s.Clone();
            }
            t.DayViewDayName.Format = "dddd d";
            t.MonthDayHeader.Format = "d";
            t.MonthDayHeader.HorizontalAlignment = Alignment.Far;
            t.WeekDayHeader.Format = "dddd, MMMM d";
            t.MonthViewGridHeader.Format = "dddd";
            t.MonthViewGridHeader.HorizontalAlignment = Alignment.Center;
            t.MonthViewGridHeader.Padding = new Thickness(2);
            t.DayViewHeader.Border = t.DayViewHeaderSelected.Border = new Thickness(0, 0, 1, 0);
            t.TimeRuler.BackColor = face;
            t.TimeRuler.Format = "H";
            t.TimeRuler.Padding = new Thickness(2);
            t.TimeRuler.HorizontalAlignment = Alignment.Far;
            t.TimeLineRuler.Format = "t";
            t.TimeLineRuler.BackColor = face;
            t.TimeLineRuler.Padding = new Thickness(2);
            t.TimeLine.Format = "dddd, MMMM d";
            t.TimeLine.BackColor = face;
            t.TimeLine.Padding = new Thickness(2);
            t.FreeHour.Border = t.WorkHour.Border = new Thickness(0, 0, 1, 1);
            t.WorkHour.BackColor = back;
            // The theme is locked and subscribed to style events only after every style has been
            // set.
            t.Locked = true;
            t.SubscribeOnStyleEvents();
            return t;
        }

        /// <summary>Creates an unlocked copy with the Custom look.</summary>
        public ScheduleTheme Clone()
        {
            var t = new ScheduleTheme();
            // The copy always has the Custom look, whatever look the source had.
            t.SetVisualStyle(VisualStyle.Custom);
            // Every style, including any added since construction, is cloned and stored under its
            // own name.
            foreach (Style s in Items)
                t.SetStyle(s.Clone(), s.Name);
            // The fields are copied directly, so the copy raises no change events. The Font and
            // Image objects are shared, not copied.
            t._paletteType = _paletteType;
            t._groupTabStyle = _groupTabStyle; t._weekTabStyle = _weekTabStyle; t._cornerRadius = _cornerRadius;
            t._highlightDayStatus = _highlightDayStatus; t._roundBrowseButtons = _roundBrowseButtons; t._showBrowseButtons = _showBrowseButtons;
            t._showEndTimeMonthView = _showEndTimeMonthView; t._showEndTimeWeekView = _showEndTimeWeekView; t._showMinuteLine = _showMinuteLine;
            t._showNavigationPanels = _showNavigationPanels; t._showTimeMonthView = _showTimeMonthView; t._showTodayBorder = _showTodayBorder;
            t._showWeekTabs = _showWeekTabs; t._timeRulerFormat2 = _timeRulerFormat2; t._timeRulerMinutesFont = _timeRulerMinutesFont;
            t._titleText = _titleText; t._titleImage = _titleImage; t._shortMonthDayFormat = _shortMonthDayFormat;
            t._toolTipRoundedCorners = _toolTipRoundedCorners; t._toolTipBackgroundGradient = _toolTipBackgroundGradient;
            t._nextChar = _nextChar; t._prevChar = _prevChar; t._nextImage = _nextImage; t._prevImage = _prevImage;
            // The palette list is not copied, so the clone rebuilds it from its own current
            // palette on first read.
            if (_palette != null) t._palette = _palette.CloneWithoutState();
            return t;
        }
    }

    /// <summary>The palettes of a theme, found by position or by key colour.</summary>
    public class PaletteCollection : List<Palette>
    {
        readonly ScheduleTheme _theme;
        internal PaletteCollection(ScheduleTheme theme) { _theme = theme; }

        /// <summary>
        /// This overload matches by key colour, alongside List&lt;Palette&gt;.Contains, which
        /// matches by palette.
        /// </summary>
        public bool Contains(Color keyColor) => this[keyColor] != null;

        /// <summary>The palette with the key colour, or null.</summary>
        public Palette this[Color keyColor]
        {
            get
            {
                // Colours are compared by ToArgb, so a named colour and an unnamed one with the
                // same ARGB value match. The first matching palette in the list wins.
                foreach (Palette p in this)
                    if (p.KeyColor.ToArgb() == keyColor.ToArgb()) return p;
                return null;
            }
        }
    }

    /// <summary>The palettes every theme starts with.</summary>
    public static class Palettes
    {
        /// <summary>The palette of a theme with the default look.</summary>
        public static Palette Default => ScheduleTheme.GetTheme(VisualStyle.Default).Palette;
    }

    /// <summary>A flat palette with an accent colour (headers, today) over light slots.</summary>
    public class PaletteOffice2016 : Palette
    {
        public PaletteOffice2016() : base(PaletteType.Office2016) { }

        /// <summary>Colour of the day headers and selection.</summary>
        public Color AccentColor = Color.Empty;
        /// <summary>Colour of today's header.</summary>
        public Color TodayColor = Color.Empty;

        /// <summary>
        /// The base colours are applied first. Each colour left Empty keeps the base style, and
        /// each set colour replaces that style afterwards.
        /// </summary>
        internal override void ApplyTheme(ScheduleTheme theme)
        {
            base.ApplyTheme(theme);
            if (AccentColor != Color.Empty)
            {
                DayViewDayNameStyle = ApplyColors(DayViewDayNameStyle, AccentColor, Color.Empty, AccentColor);
                // AdjustForeColor runs on the style that ApplyColors returned, after the accent
                // colour has been applied.
                AdjustForeColor(DayViewDayNameStyle);
            }
            if (TodayColor != Color.Empty)
                TodayHeaderStyle = ApplyColors(TodayHeaderStyle, TodayColor, Color.Empty, TodayColor);
        }
    }
}
