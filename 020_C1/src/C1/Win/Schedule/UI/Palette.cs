/*
 * Holds a set of calendar colors and turns them into named Style objects for the schedule views.
 * Colors come from the constructor, the Office 2007/2010 factory methods, or LoadFromXml, and
 * SaveToXml writes them back. ApplyTheme, through UpdateSlotStyles, clones the styles of a
 * ScheduleTheme, overlays the palette colors with ApplyColors, and fixes text contrast with
 * AdjustForeColor. The results are stored by name in a private dictionary, which the internal
 * Style properties read and write. ReleaseStyles disposes that dictionary, and every style getter
 * then throws, so styles must be built by ApplyTheme before they are read.
 */
using C1.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace C1.Win.Schedule.UI
{
    /// <summary>
    /// Represents a palette of colors apllied to calendar.
    /// </summary>
    public class Palette
    {
        /// <summary>
        /// Type chosen at construction; KeyColor and ApplyTheme branch on it, and LoadFromXml can
        /// replace it.
        /// </summary>
        PaletteType _type = PaletteType.Office2007;

        /// <summary>
        /// Alternative month color.
        /// </summary>
        public Color AlternateMonth = Color.Empty;

        /// <summary>
        /// Work hour color.
        /// </summary>
        public Color WorkHour = Color.Empty;

        /// <summary>
        /// Free hour color.
        /// </summary>
        public Color FreeHour = Color.Empty;

        /// <summary>
        /// Free hour border color.
        /// </summary>
        public Color FreeHourBorder = Color.Empty;

        /// <summary>
        /// Free hour additional border color.
        /// </summary>
        public Color FreeHourLightBorder = Color.Empty;

        /// <summary>
        /// Work hour border color.
        /// </summary>
        public Color WorkHourBorder = Color.Empty;

        /// <summary>
        /// Work hour additional border color.
        /// </summary>
        public Color WorkHourLightBorder = Color.Empty;

        /// <summary>
        /// Day header border color.
        /// </summary>
        public Color DayHeaderBorder = Color.Empty;

        /// <summary>
        /// Day header background color.
        /// </summary>
        public Color DayHeaderBackground = Color.Empty;

        /// <summary>
        /// Day header second background color.
        /// </summary>
        public Color DayHeaderBackground2 = Color.Empty;

        /// <summary>
        /// Basic border color.
        /// </summary>
        public Color Border = Color.Empty;

        /// <summary>
        /// Selected slot color.
        /// </summary>
        public Color SelectedSlot = Color.Empty;

        /// <summary>
        /// Border color of Month Grid.
        /// </summary>
        public Color MonthGridBorder = Color.Empty;

        /// <summary>
        /// Text color of Month Grid.
        /// </summary>
        public Color MonthGridText = Color.Empty;

        /// <summary>
        /// Selected day color.
        /// </summary>
        public Color SelectedDay = Color.Empty;

        /// <summary>
        /// Set by ReleaseStyles and reset on clones; GetStyle checks it before every lookup.
        /// </summary>
        internal bool IsDisposed
        {
            get
            {
                return _disposed;
            }
            private set
            {
                _disposed = value;
            }
        }

        private bool _disposed;

        /// <summary>
        /// Styles keyed by name ("WorkSlot", "TodayHeader", …), created lazily by SetStyle; null
        /// until the first style is set and again after ReleaseStyles.
        /// </summary>
        private Dictionary<string, Style> _styles;
        /// <summary>
        /// Theme last passed to UpdateSlotStyles; GetTodayBorderColor reads from it.
        /// </summary>
        [CLSCompliant(false)]
        protected ScheduleTheme _theme;

        /// <summary>
        /// Initializes a new instance of the <see cref="Palette"/> class.
        /// </summary>
        public Palette(PaletteType type)
        {
            _type = type;

            // Only the two Office types start with a white work-hour color; every other color, and
            // WorkHour for other types, stays Color.Empty until set.
            if ((_type == PaletteType.Office2007) || (_type == PaletteType.Office2010))
            {
                WorkHour = Color.White;
            }
        }

        /// <summary>
        /// Gets an instance of Palette class with Office 2007 colors set.
        /// </summary>
        /// <param name="freeHour">Free hour color.</param>
        /// <param name="freeHourBorder">Free hour border color.</param>
        /// <param name="freeHourLightBorder">Free hour additional border color.</param>
        /// <param name="dayHeaderBorder">Day header border color.</param>
        /// <param name="dayHeaderBack">Day header background color.</param>
        /// <param name="dayHeaderBack2">Day header second background color.</param>
        /// <param name="border">Basic border color.</param>
		/// <param name="selectedSlot">Selected slot color.</param>
		/// <param name="monthGridBorder">Border color of Month Grid.</param>
		/// <param name="monthGridText">Text color of Month Grid.</param>
        public static Palette CreateOffice2007Palette(Color freeHour, Color freeHourBorder, Color freeHourLightBorder,
            Color dayHeaderBorder, Color dayHeaderBack, Color dayHeaderBack2, Color border, Color selectedSlot,
            Color monthGridBorder, Color monthGridText)
        {
            Palette p = new Palette(PaletteType.Office2007);
            // One argument feeds several fields: the free-hour color is also the selected-day and
            // light work-hour border color, and freeHourBorder also serves as the alternate-month
            // and work-hour border color.
            p.SelectedDay = p.FreeHour = p.WorkHourLightBorder = freeHour;
            p.FreeHourBorder = p.AlternateMonth = p.WorkHourBorder = freeHourBorder;
            p.FreeHourLightBorder = freeHourLightBorder;
            p.DayHeaderBorder = dayHeaderBorder;
            p.DayHeaderBackground = dayHeaderBack;
            p.DayHeaderBackground2 = dayHeaderBack2;
            p.Border = border;
            p.SelectedSlot = selectedSlot;
            p.MonthGridBorder = monthGridBorder;
            p.MonthGridText = monthGridText;
            return p;
        }

        /// <summary>
        /// Gets an instance of Palette class with Office 2010 colors set.
        /// </summary>
        /// <param name="freeHour">Free hour color.</param>
        /// <param name="freeHourBorder">Free hour border color.</param>
        /// <param name="freeHourLightBorder">Free hour additional border color.</param>
        /// <param name="dayHeaderBorder">Day header border color.</param>
        /// <param name="dayHeaderBack">Day header background color.</param>
		/// <param name="selectedSlot">Selected slot color.</param>
        public static Palette CreateOffice2010Palette(Color freeHour, Color freeHourBorder, Color freeHourLightBorder,
            Color dayHeaderBorder, Color dayHeaderBack, Color selectedSlot)
        {
            Palette p = new Palette(PaletteType.Office2010);
            p.SelectedDay = p.FreeHour = p.WorkHourLightBorder = freeHour;
            p.FreeHourBorder = p.AlternateMonth = p.WorkHourBorder = freeHourBorder;
            p.FreeHourLightBorder = freeHourLightBorder;
            // Unlike the 2007 factory there is no second header background parameter, so the day
            // header border color also becomes the basic border and the second header background.
            p.Border = p.DayHeaderBackground2 = p.DayHeaderBorder = dayHeaderBorder;
            p.DayHeaderBackground = dayHeaderBack;
            p.SelectedSlot = selectedSlot;
            // The month grid border and text colors are fixed here rather than taken from
            // arguments.
            p.MonthGridBorder = Color.FromArgb(49, 97, 156);
            p.MonthGridText = Color.FromArgb(82, 97, 165);
            return p;
        }

        /// <summary>
        /// Gets palette type.
        /// </summary>
        public PaletteType PaletteType
        {
            get { return _type; }
            internal set { _type = value; }
        }

        /// <summary>
        /// Gets the color used as a key when applying colors from the palette.
        /// </summary>
        public virtual Color KeyColor
        {
            get
            {
                // Office palettes key on AlternateMonth; every other type keys on WorkHour, which
                // may be Color.Empty.
                switch (PaletteType)
                {
                    case PaletteType.Office2007:
                    case PaletteType.Office2010:
                        return AlternateMonth;
                    default:
                        return WorkHour;

                }
            }
        }

        /// <summary>
        /// MemberwiseClone copies the colors and the type, but it would also share the style
        /// dictionary and theme. Clearing them keeps ReleaseStyles on one palette from disposing
        /// styles the other still uses, and the copy starts undisposed with no styles until
        /// ApplyTheme is called on it.
        /// </summary>
        internal Palette CloneWithoutState()
        {
            Palette p = (Palette)MemberwiseClone();
            p._theme = null;
            p._styles = null;
            p.IsDisposed = false;

            return p;
        }

        internal virtual void ApplyTheme(ScheduleTheme theme)
        {
            // Runs first because it rejects a null theme and stores _theme before any theme member
            // is read.
            UpdateSlotStyles(theme);

            // Today's header style is copied from the theme unchanged; no palette colors are
            // applied to it.
            TodayHeaderStyle = theme.Today.Clone();
            CommonStyle = ApplyColors(theme.Common, FreeHour, Color.Empty, Border);
            // Each header style is built in two steps: the palette colors are overlaid first, then
            // AdjustForeColor picks a readable text color against the new background.
            DayViewDayNameStyle = ApplyColors(theme.DayViewDayName, DayHeaderBackground, DayHeaderBackground2, DayHeaderBorder);
            AdjustForeColor(DayViewDayNameStyle);
            MonthDayHeaderStyle = ApplyColors(theme.MonthDayHeader, DayHeaderBackground, DayHeaderBackground2, DayHeaderBorder);
            WeekDayHeaderStyle = ApplyColors(theme.WeekDayHeader, DayHeaderBackground, DayHeaderBackground2, DayHeaderBorder);
            AdjustForeColor(MonthDayHeaderStyle);
            AdjustForeColor(WeekDayHeaderStyle);
            DayViewHeaderStyle = ApplyColors(theme.DayViewHeader, AlternateMonth, Color.Empty, Border);
            DayViewHeaderSelectedStyle = ApplyColors(theme.DayViewHeaderSelected, SelectedSlot, Color.Empty, Border);

            // Office 2007 paints week tabs and the navigation pane with the day header gradient.
            // Other types use flat free-hour or light-border colors instead.
            if (_type == PaletteType.Office2007)
            {
                WeekTabStyle = ApplyColors(theme.WeekTab, DayHeaderBackground, DayHeaderBackground2, DayHeaderBorder);
                NavigationPaneStyle = ApplyColors(theme.NavigationPane, DayHeaderBackground, DayHeaderBackground2, DayHeaderBorder);
            }
            else
            {
                WeekTabStyle = ApplyColors(theme.WeekTab, FreeHour, Color.Empty, DayHeaderBorder);
                NavigationPaneStyle = ApplyColors(theme.NavigationPane, FreeHourLightBorder, DayHeaderBackground2, DayHeaderBorder);
            }

            AdjustForeColor(WeekTabStyle);
            AdjustForeColor(NavigationPaneStyle);

            // The selected variants are cloned after AdjustForeColor, so they start with the
            // adjusted text colors but are separate objects that can be changed on their own.
            MonthDayHeaderSelectedStyle = MonthDayHeaderStyle.Clone();
            WeekDayHeaderSelectedStyle = WeekDayHeaderStyle.Clone();

        }

        /// <summary>
        /// Builds the free and work slot styles from the theme's hour styles, using the palette's
        /// hour colors and Border. A non-empty hour border color replaces only the bottom edge. For
        /// example, an Office 2007 palette created with a freeHourBorder color also gets that color
        /// as WorkHourBorder, so both slot styles get that bottom line.
        /// </summary>
        protected void UpdateSlotStyles(ScheduleTheme theme)
        {
            if (theme == null)
            {
                throw new ArgumentException("Theme can't be null.");
            }

            _theme = theme;

            FreeSlotStyle = ApplyColors(theme.FreeHour, FreeHour, Color.Empty, Border);
            WorkSlotStyle = ApplyColors(theme.WorkHour, WorkHour, Color.Empty, Border);

            if (WorkHourBorder != Color.Empty)
            {
                WorkSlotStyle.BorderEdges.Bottom = WorkHourBorder;
            }

            if (FreeHourBorder != Color.Empty)
            {
                FreeSlotStyle.BorderEdges.Bottom = FreeHourBorder;
            }

            // The month grid header is cloned from the theme with no palette colors; MonthGroup
            // overlays colors on it later when needed.
            MonthViewGridHeaderStyle = theme.MonthViewGridHeader.Clone();
        }

        internal Style TodayHeaderStyle
        {
            get
            {
                return GetStyle("TodayHeader");
            }
            set
            {
                SetStyle("TodayHeader", value);
            }
        }

        internal Style CommonStyle
        {
            get
            {
                return GetStyle("Common");
            }
            set
            {
                SetStyle("Common", value);
            }
        }

        internal Style MonthDayHeaderStyle
        {
            get
            {
                return GetStyle("MonthDayHeader");
            }
            set
            {
                SetStyle("MonthDayHeader", value);
            }
        }

        internal Style MonthDayHeaderSelectedStyle
        {
            get
            {
                return GetStyle("MonthDayHeaderSelected");
            }
            set
            {
                SetStyle("MonthDayHeaderSelected", value);
            }
        }

        internal Style WeekDayHeaderStyle
        {
            get
            {
                return GetStyle("WeekDayHeader");
            }
            set
            {
                SetStyle("WeekDayHeader", value);
            }
        }

        internal Style WeekDayHeaderSelectedStyle
        {
            get
            {
                return GetStyle("WeekDayHeaderSelected");
            }
            set
            {
                SetStyle("WeekDayHeaderSelected", value);
            }
        }

        internal Style WeekTabStyle
        {
            get
            {
                return GetStyle("WeekTab");
            }
            set
            {
                SetStyle("WeekTab", value);
            }
        }
        internal Style NavigationPaneStyle
        {
            get
            {
                return GetStyle("NavigationPane");
            }
            set
            {
                SetStyle("NavigationPane", value);
            }
        }
        internal Style DayViewHeaderStyle
        {
            get
            {
                return GetStyle("DayViewHeader");
            }
            set
            {
                SetStyle("DayViewHeader", value);
            }
        }

        internal Style DayViewDayNameStyle
        {
            get
            {
                return GetStyle("DayViewDayName");
            }
            set
            {
                SetStyle("DayViewDayName", value);
            }
        }

        /// <summary>
        /// Falls back to the day-name style when no calendar title style has been set; ApplyTheme
        /// itself never sets "CalendarTitle".
        /// </summary>
        internal Style CalendarTitleStyle
        {
            get
            {
                return GetStyle("CalendarTitle") ??
                    GetStyle("DayViewDayName");
            }
            set
            {
                SetStyle("CalendarTitle", value);
            }
        }

        internal Style DayViewHeaderSelectedStyle
        {
            get
            {
                return GetStyle("DayViewHeaderSelected");
            }
            set
            {
                SetStyle("DayViewHeaderSelected", value);
            }
        }

        internal Style MonthViewGridHeaderStyle
        {
            get
            {
                return GetStyle("MonthViewGridHeader");
            }
            set
            {
                SetStyle("MonthViewGridHeader", value);
            }
        }

        internal Style WorkSlotStyle
        {
            get
            {
                return GetStyle("WorkSlot");
            }
            set
            {
                SetStyle("WorkSlot", value);
            }
        }

        internal Style FreeSlotStyle
        {
            get
            {
                return GetStyle("FreeSlot");
            }
            set
            {
                SetStyle("FreeSlot", value);
            }
        }

        /// <summary>
        /// Reapplies the work-hour background and border to a copy of the current common style.
        /// CommonStyle must already exist, or ApplyColors starts from a new empty Style.
        /// </summary>
        internal virtual Style CreateCommonStyle()
        {
            Style style = ApplyColors(CommonStyle, WorkHour, Color.Empty, Border);
            AdjustForeColor(style);
            return style;
        }

        /// <summary>
        /// Needs a prior UpdateSlotStyles call. _theme is null before that, after ReleaseStyles,
        /// and in copies made by CloneWithoutState.
        /// </summary>
        internal virtual Color GetTodayBorderColor()
        {
            return _theme.Today.BorderColor;
        }

        internal virtual Color GetBorderColor()
        {
            return Border;
        }

        internal virtual Color GetDayHeaderBorderColor()
        {
            return DayHeaderBorder;
        }

        /// <summary>
        /// Disposes the palette styles.
        /// </summary>
        internal void ReleaseStyles()
        {
            // Repeated calls do nothing once the palette is marked disposed.
            if (IsDisposed)
            {
                return;
            }

            if (_styles != null)
            {
                // The values are copied to a list before disposing, so the loop does not run over
                // the live dictionary.
                foreach (Style style in _styles.Values.ToList())
                {
                    style.Dispose();
                }

                _styles.Clear();
                _styles = null;
            }

            _theme = null;
            IsDisposed = true;
        }

        /// <summary>
        /// Tags the style with its key, then stores it. An existing entry is replaced only when the
        /// new style is not Equal to it; otherwise the stored instance is kept.
        /// </summary>
        private void SetStyle(string name, Style style)
        {
            if (_styles == null)
            {
                _styles = new Dictionary<string, Style>();
            }

            style.Name = name;

            if (_styles.ContainsKey(name))
            {
                if (!_styles[name].Equals(style))
                {
                    _styles[name] = style;
                }
            }
            else
            {
                _styles.Add(name, style);
            }
        }

        /// <summary>
        /// Returns null when the name was never set, so callers such as CalendarTitleStyle can fall
        /// back; after ReleaseStyles it throws instead.
        /// </summary>
        private Style GetStyle(string name)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("palette");
            }

            if (_styles != null && _styles.ContainsKey(name))
            {
                return _styles[name];
            }

            return null;
        }

        internal virtual void LoadFromXml(XmlNode paletteNode)
        {
            XmlNode node = paletteNode.SelectSingleNode("PaletteType");
            TypeConverter colorConverter;

            if (node != null)
            {
                // The type is stored as its integer value. int.Parse throws on non-numeric text,
                // and no check limits the number to a defined PaletteType member.
                int type = int.Parse(node.InnerText, CultureInfo.InvariantCulture);

                if ((int)_type != type)
                {
                    _type = (PaletteType)type;
                }
            }

#pragma warning disable CS0612 // Type or member is obsolete
            // Each color is parsed with the invariant-culture Color converter. A missing element
            // sets the field to Color.Empty, so loading also clears colors the constructor set,
            // such as the white WorkHour. This matches SaveToXml, which omits empty colors.
            colorConverter = TypeDescriptor.GetConverter(typeof(Color));
            node = paletteNode.SelectSingleNode("FreeHourLightBorder");
            FreeHourLightBorder = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("WorkHourLightBorder");
            WorkHourLightBorder = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("SelectedSlot");
            SelectedSlot = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("MonthGridBorder");
            MonthGridBorder = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("SelectedDay");
            SelectedDay = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("MonthGridText");
            MonthGridText = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("AlternateMonth");
            AlternateMonth = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("WorkHour");
            WorkHour = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("FreeHour");
            FreeHour = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("FreeHourBorder");
            FreeHourBorder = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("WorkHourBorder");
            WorkHourBorder = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("DayHeaderBorder");
            DayHeaderBorder = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("DayHeaderBackground");
            DayHeaderBackground = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("DayHeaderBackground2");
            DayHeaderBackground2 = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("Border");
            Border = (node == null) ? Color.Empty : (Color)colorConverter.ConvertFromInvariantString(node.InnerText);
            node = paletteNode.SelectSingleNode("AccentColor");

#pragma warning restore CS0612 // Type or member is obsolete
        }

        internal virtual void SaveToXml(XmlWriter writer)
        {
            // Writes the type as an integer, then each color with the invariant Color converter.
            // Empty colors are skipped, so LoadFromXml reads them back as Color.Empty.
            writer.WriteElementString("PaletteType", ((int)_type).ToString(CultureInfo.InvariantCulture));
            TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));

            if (FreeHourLightBorder != Color.Empty)
            {
                writer.WriteElementString("FreeHourLightBorder", colorConverter.ConvertToInvariantString(FreeHourLightBorder));
            }

            if (WorkHourLightBorder != Color.Empty)
            {
                writer.WriteElementString("WorkHourLightBorder", colorConverter.ConvertToInvariantString(WorkHourLightBorder));
            }

            if (SelectedSlot != Color.Empty)
            {
                writer.WriteElementString("SelectedSlot", colorConverter.ConvertToInvariantString(SelectedSlot));
            }

            if (MonthGridBorder != Color.Empty)
            {
                writer.WriteElementString("MonthGridBorder", colorConverter.ConvertToInvariantString(MonthGridBorder));
            }

            if (SelectedDay != Color.Empty)
            {
                writer.WriteElementString("SelectedDay", colorConverter.ConvertToInvariantString(SelectedDay));
            }

            if (MonthGridText != Color.Empty)
            {
                writer.WriteElementString("MonthGridText", colorConverter.ConvertToInvariantString(MonthGridText));
            }

            if (AlternateMonth != Color.Empty)
            {
                writer.WriteElementString("AlternateMonth", colorConverter.ConvertToInvariantString(AlternateMonth));
            }

            if (WorkHour != Color.Empty)
            {
                writer.WriteElementString("WorkHour", colorConverter.ConvertToInvariantString(WorkHour));
            }

            if (FreeHour != Color.Empty)
            {
                writer.WriteElementString("FreeHour", colorConverter.ConvertToInvariantString(FreeHour));
            }

            if (FreeHourBorder != Color.Empty)
            {
                writer.WriteElementString("FreeHourBorder", colorConverter.ConvertToInvariantString(FreeHourBorder));
            }

            if (WorkHourBorder != Color.Empty)
            {
                writer.WriteElementString("WorkHourBorder", colorConverter.ConvertToInvariantString(WorkHourBorder));
            }

            if (DayHeaderBorder != Color.Empty)
            {
                writer.WriteElementString("DayHeaderBorder", colorConverter.ConvertToInvariantString(DayHeaderBorder));
            }

            if (DayHeaderBackground != Color.Empty)
            {
                writer.WriteElementString("DayHeaderBackground", colorConverter.ConvertToInvariantString(DayHeaderBackground));
            }

            if (DayHeaderBackground2 != Color.Empty)
            {
                writer.WriteElementString("DayHeaderBackground2", colorConverter.ConvertToInvariantString(DayHeaderBackground2));
            }

            if (Border != Color.Empty)
            {
                writer.WriteElementString("Border", colorConverter.ConvertToInvariantString(Border));
            }
        }

        /// <summary>
        /// Works on a clone of s1 (or on a new Style when s1 is null), so theme styles are never
        /// changed. Any color argument that is Color.Empty leaves the cloned value as it is. For
        /// example, ApplyColors(theme.Common, FreeHour, Color.Empty, Border) keeps the theme's
        /// second back color.
        /// </summary>
        internal static Style ApplyColors(Style s1, Color backColor, Color backColor2, Color borderColor)
        {
            Style style = s1 == null ? new Style() : s1.Clone();

            if (backColor != Color.Empty)
            {
                style.BackColor = backColor;
            }

            if (backColor2 != Color.Empty)
            {
                style.BackColor2 = backColor2;
            }

            // With a gradient set, the interpolation colors are dropped, leaving only BackColor
            // and BackColor2 as the gradient colors.
            if (style.GradientMode != GradientMode.None && style.GradientInterpolationColors != null)
            {
                style.GradientInterpolationColors = null;
            }

            if (borderColor != Color.Empty)
            {
                style.BorderColor = borderColor;
            }

            // The hot state gets the resulting colors of the base style, including values kept
            // from s1, so hovering does not bring back the theme's colors.
            if (style.Hot != null)
            {
                style.Hot.BorderColor = style.BorderColor;
                style.Hot.BackColor = style.BackColor;
                style.Hot.BackColor2 = style.BackColor2;

                if (style.Hot.GradientMode != GradientMode.None && style.Hot.GradientInterpolationColors != null)
                {
                    style.Hot.GradientInterpolationColors = null;
                }
            }

            return style;
        }

        /// <summary>
        /// Averages the brightness of the backgrounds that are painted: BackColor, plus BackColor2
        /// only when a gradient is set. Empty and transparent colors are skipped, and with none
        /// counted the style is left alone. With no fore color, black is used from average 128 up
        /// and white below. A set fore color is moved away from the background, darkened on light
        /// backgrounds (127 and up) and lightened on dark ones.
        /// </summary>
        internal static void AdjustForeColor(Style style)
        {
            double brightness = 0;
            int count = 0;

            if (!style.BackColor.IsEmpty && style.BackColor != Color.Transparent)
            {
                brightness += GetBrightness(style.BackColor);
                count++;
            }

            if (style.GradientMode != GradientMode.None)
            {
                if (!style.BackColor2.IsEmpty && style.BackColor2 != Color.Transparent)
                {
                    brightness += GetBrightness(style.BackColor2);
                    count++;
                }
            }

            if (count == 0)
            {
                return;
            }

            brightness /= count;

            Color fontColor = style.ForeColor;

            if (fontColor.IsEmpty || fontColor == Color.Transparent)
            {
                fontColor = brightness >= 128D ? Color.Black : Color.White;
            }
            else
            {
                double ffb = GetBrightness(fontColor);

                if (brightness >= 127)
                {
                    // Example: white background (255) with gray text (200,200,200). diff = max(80,
                    // min(128, 200)) = 128 gives (72,72,72) with brightness 72. Since |255 − 72| =
                    // 183 is not below 128, the second step is skipped.
                    if (ffb >= 128)
                    {
                        int diff = Math.Max(80, Math.Min(128, (int)Math.Min(fontColor.G, Math.Min(fontColor.R, fontColor.B))));
                        fontColor = Color.FromArgb(Math.Max(0, fontColor.R - diff), Math.Max(0, fontColor.G - diff), Math.Max(0, fontColor.B - diff));
                        ffb = GetBrightness(fontColor);
                    }

                    if (Math.Abs(brightness - ffb) < 128)
                    {
                        // Second push when the contrast is still under 128: the shift is 128 minus
                        // the gap, but at least 60. Channels are clamped at 0.
                        int diff = Math.Max(60, 128 - (int)Math.Abs(brightness - ffb));
                        fontColor = Color.FromArgb(Math.Max(0, fontColor.R - diff), Math.Max(0, fontColor.G - diff), Math.Max(0, fontColor.B - diff));
                    }
                }
                else
                {
                    // Example: background brightness 50 with text (100,100,100). diff = max(80,
                    // min(128, 155)) = 128 gives (228,228,228), a gap of 178, so no further
                    // change.
                    if (ffb < 128)
                    {
                        int diff = Math.Max(80, Math.Min(128, Math.Min(255 - fontColor.G, Math.Min(255 - fontColor.R, 255 - fontColor.B))));
                        fontColor = Color.FromArgb(Math.Min(255, fontColor.R + diff), Math.Min(255, fontColor.G + diff), Math.Min(255, fontColor.B + diff));
                        ffb = GetBrightness(fontColor);
                    }

                    if (Math.Abs(brightness - ffb) < 128)
                    {
                        int diff = Math.Max(60, 128 - (int)Math.Abs(brightness - ffb));
                        fontColor = Color.FromArgb(Math.Min(255, fontColor.R + diff), Math.Min(255, fontColor.G + diff), Math.Min(255, fontColor.B + diff));
                    }
                }
            }

            if (fontColor != style.ForeColor)
            {
                style.ForeColor = fontColor;
            }

            // The hot state's fore color is adjusted the same way against its own backgrounds.
            if (style.Hot != null)
            {
                AdjustForeColor(style.Hot);
            }
        }

        /// <summary>
        /// Weighted sum 299/587/114 of R, G and B. It is computed in integer arithmetic and divided
        /// by 1000 before widening to double, so the result is a whole number from 0 (black) to 255
        /// (white).
        /// </summary>
        private static double GetBrightness(Color color)
        {
            return (color.R * 299 + color.G * 587 + color.B * 114) / 1000;
        }
    }
}
