/*
 * Builds, registers and serializes calendar themes, which are sets of named styles for day cells,
 * headers and navigation buttons. One shared registry, keyed by theme name, holds the themes.
 * AddTheme registers a theme and gives a custom theme a numbered suffix when its name is taken,
 * and the registry's SyncRoot guards most lookups and changes. The Default and System getters
 * build a new built-in theme on each access, and GetTheme hands out unregistered copies made by
 * CreateClone. Themes load from XML through the XmlDefinition setter, which reads the definition,
 * registers the theme again and locks it when its name matches a default theme name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.ComponentModel;

namespace C1.Win.Schedule.UI
{
	/// <summary>
	/// Represents the style and appearance of a calendar.
	/// </summary>
	public class CalendarTheme : BaseTheme
	{
		#region static fields

		/// <summary>
		/// Name-keyed registry shared by all calendar themes; most code here locks its SyncRoot
		/// around lookups, adds and removals.
		/// </summary>
		private static ThemeRegistry _themes = new ThemeRegistry();

		#endregion

		/// <summary>
		/// Set only while CreateClone fills a new copy, so AddTheme ignores the copy while its name
		/// and styles are being assigned.
		/// </summary>
		private bool _cloning;

		#region ctor
		static CalendarTheme()
		{
		}

        /// <summary>
        /// Builds every style from one base Day style: the other day styles and Header start as
        /// clones of Day, and Button starts as a clone of Header, so later edits to Day do not
        /// reach them. brFore must be a SolidBrush because its color is read through a cast; null
        /// fonts fall back to the system default and menu fonts.
        /// </summary>
        internal CalendarTheme(VisualStyle style, Font font, Font headerFont, 
						C1.Framework.Thickness padding, 
						Brush brHeaderBack, Brush brHeaderFore, Brush brHeaderBorder, 
						Brush brFore, Brush brTrailFore, Brush brBackSelected,
						Brush brForeSelected
						)
		{
			SetVisualStyle(style);
			font = font ?? SystemFonts.DefaultFont;
			headerFont = headerFont ?? SystemFonts.MenuFont;

			Common.Padding = padding;
			Common.BackBrush = SystemBrushes.Window;
			Common.ForeBrush = brFore;
			Common.Border = new C1.Framework.Thickness(1);
			Common.BorderBrush = brHeaderBorder;

			Day = new C1.Framework.Style();
			Day.Padding = new C1.Framework.Thickness(4, 1);
			Day.HorizontalAlignment = Day.VerticalAlignment = C1.Framework.Alignment.Center;
			Day.WordWrap = false;
            Day.ForeColor = ((SolidBrush)brFore).Color;
			Day.Font = font;
			// '%d' formats the day of month alone; the percent sign keeps 'd' from being read as
			// the standard short-date pattern.
			Day.Format = "%d";

			DayWeekend = Day.Clone();
			DayToday = Day.Clone();
			DayToday.Border = new C1.Framework.Thickness(2, 1);
			DayToday.BorderColor = SystemColors.Highlight;
			DayToday.Padding = new C1.Framework.Thickness(2, 1);
			DayTrail = Day.Clone();
			DayTrail.ForeBrush = brTrailFore;

			DaySelected = Day.Clone();
			DaySelected.BackBrush = brBackSelected;
			DaySelected.ForeBrush = brForeSelected;

            DayBold = Day.Clone();
            
			DayBold.Font = new Font(font, FontStyle.Bold);

			DaySelectedBold = DayBold.Clone();
			DaySelectedBold.BackBrush = brBackSelected;
			
			DayHeader = Day.Clone();
			DayHeader.Format = "dd";
			DayHeader.Border = new C1.Framework.Thickness(0, 0, 0, 1);
			DayHeader.BorderBrush = brHeaderBorder;

			Header = Day.Clone();
			Header.Font = headerFont;
			Header.Padding = new C1.Framework.Thickness(2);
			Header.HorizontalAlignment = C1.Framework.Alignment.Center;
			Header.VerticalAlignment = C1.Framework.Alignment.Center;
			Header.BackBrush = brHeaderBack;
			Header.ForeBrush = brHeaderFore;
			Header.Format = "MMMM yyy";

			// Button starts from Header, so navigation buttons share its colors and alignment
			// unless overridden below.
			Button = Header.Clone();
			Button.Padding = new C1.Framework.Thickness(0);
			Button.BackColor = Color.Transparent;
			Button.Font = new Font("Webdings", 12);
		}

		/// <summary>
		/// Uses system fonts and system brushes; CreateClone and GetTheme start from this form
		/// before copying or naming.
		/// </summary>
		internal CalendarTheme() : 
			this(	VisualStyle.System, 
					SystemFonts.DefaultFont,
					SystemFonts.MenuFont,
					new C1.Framework.Thickness(1),
					SystemBrushes.Control,
					SystemBrushes.WindowText,
					SystemBrushes.ControlDark,
					SystemBrushes.WindowText,
					SystemBrushes.GrayText,
					SystemBrushes.ControlLight,
					SystemBrushes.WindowText)
		{		
		}

		/// <summary>
		/// Reads the XML over the system defaults, and the setter registers the result.
		/// </summary>
		internal CalendarTheme(string xmlDefinition) : this()
		{
			XmlDefinition = xmlDefinition;
		}

		#endregion

		#region public

		/// <summary>
		/// Reads custom themes from xml file.
		/// </summary>
		/// <param name="fileName">Theme file name.</param>
		/// <returns>Number of themes in file.</returns>
		public static int LoadThemes(string fileName)
		{
			// A root element with no Theme children is read as a single theme; otherwise each
			// Theme child becomes a theme. A definition that throws while being read is skipped
			// and not counted, so the result is the number of themes that loaded.
			int cnt = 0;
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			doc.Load(fileName);
			System.Xml.XmlNodeList nodes = doc.DocumentElement.SelectNodes("Theme");
			if (nodes.Count == 0)
			{
				// only 1 theme
				try
				{
					// The instance is not kept here; the XmlDefinition setter run by the
					// constructor has already registered it through OnThemeChanged.
					new CalendarTheme(doc.OuterXml);
					cnt++;
				}
				catch{}
			}
			else
			{
				foreach (System.Xml.XmlNode node in nodes)
				{
					try
					{
						// The XmlDefinition setter has already registered this theme, so this
						// AddTheme finds the same instance under its name and returns.
						AddTheme(new CalendarTheme(node.OuterXml));
						cnt++;
					}
					catch(Exception)
					{
					}
				}
			}
			return cnt;
		}
		#endregion

		#region internal & private
		#region Styles

		internal static ThemeRegistry Themes
		{
			get { return _themes; }
		}

		/// <summary>
		/// Empties the shared registry, so later GetTheme calls rebuild built-in themes and unknown
		/// names fall back to fresh default themes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void ClearThemes()
		{
			Themes.Clear();
		}

		/// <summary>
		/// A registered theme takes precedence over the built-ins, and its copy keeps its name and
		/// lock state without being registered. Only the lookup runs under the lock; built-in and
		/// fallback themes are built after the lock is released. An unknown name, such as "Ocean",
		/// yields a default-constructed theme named "Ocean" with VisualStyle.Custom.
		/// </summary>
		internal static CalendarTheme GetTheme(string name)
		{
			lock (_themes.SyncRoot)
			{
				if (_themes.ContainsTheme(name))
					return ((CalendarTheme)_themes[name]).CreateClone();
			}

			CalendarTheme res;
			switch (name)
			{
				case "System":
					// The System and Default getters build and register a new theme on every call.
					res = System;
					break;
				case "Default":
					res = Default;
					break;
				default:
					res = new CalendarTheme();
					res.Name = name;
					res.VisualStyle = VisualStyle.Custom;
					break;
			}
			// The caller always receives a copy, so edits to it never touch a registered instance.
			return res.CreateClone();
		}

		internal static CalendarTheme GetTheme(VisualStyle style) 
		{
			// Maps the style to its default theme name and looks that name up as above.
			return GetTheme(BaseTheme.DefaultThemeNames[style]);
		}

		public static CalendarTheme System
		{
            get
            {
                // Starts from the Default theme and recolors it with system colors, keeping
                // Default's fonts, paddings and button glyphs.
                CalendarTheme theme = Default;
                theme.Common.BackColor = SystemColors.Window;

                theme.DayHeader.ForeColor = theme.Button.ForeColor = SystemColors.WindowText;
                theme.Header.ForeColor = theme.DayHeader.ForeColor;
                theme.DayBold.ForeColor= theme.DayHeader.ForeColor;
                theme.Day.ForeColor = theme.DayHeader.ForeColor;
                theme.DayWeekend.ForeColor = theme.DayHeader.ForeColor;
                theme.DaySelected.ForeColor = theme.DayHeader.ForeColor;
                theme.DaySelectedBold.ForeColor = theme.DayHeader.ForeColor;

                theme.DaySelected.BackColor = theme.DaySelectedBold.BackColor = SystemColors.GradientActiveCaption;
                theme.DayToday.BackColor = SystemColors.Highlight;
                theme.DayToday.ForeColor = SystemColors.HighlightText;
                // The hover state of the navigation buttons is a clone of Button with its own
                // colors.
                theme.Button.Hot = theme.Button.Clone();
                theme.Button.Hot.ForeColor = SystemColors.InactiveCaptionText;
                theme.Button.Hot.BackColor = SystemColors.GradientInactiveCaption;
                theme.SubscribeOnStyleEvents();
                theme.Locked = true;
                AddTheme(theme);
                return theme;
            }
		}

		public static CalendarTheme Default
		{
			get 
			{
				// Gray used below for the navigation button glyphs.
				Color textColor = Color.FromArgb(87, 86, 85);
				// Starts from the gradient base theme, and the background settings below turn the
				// gradient off.
				CalendarTheme theme = CreateDefaultTheme(VisualStyle.System);
				
				theme.Common.BackColor = Color.FromArgb(250, 249, 248);
				theme.Common.GradientMode = C1.Framework.GradientMode.None;

				theme.Day.Padding =
				theme.DaySelected.Padding =
				theme.DaySelectedBold.Padding =
				theme.DayBold.Padding = 
					new C1.Framework.Thickness(4);
                
				theme.DayToday.Padding = 2;

				theme.DayToday.BackColor = Color.FromArgb(0, 114, 198);
				theme.DayToday.ForeColor = Color.White;

				theme.DayHeader.Border = theme.DayToday.Border = 
					new C1.Framework.Thickness(0);
				theme.DayHeader.BorderColor = Color.Transparent;

				// BaseFont overrides the fonts of all styles, and its setter also registers the
				// theme again through OnThemeChanged.
				theme.BaseFont = new Font(new FontFamily("Segoe UI"), 10);
				theme.Header.BackColor = Color.Transparent;
				theme.Header.Font = new Font(new FontFamily("Segoe UI"), 11, FontStyle.Bold);
				theme.Button.Font = new Font(new FontFamily("Segoe UI Symbol"), 11);
				theme.Button.ForeColor = textColor;
				theme.Button.Padding = new C1.Framework.Thickness(8, 2);
				// Navigation buttons draw these angle-bracket characters in the Segoe UI Symbol
				// font set above.
				theme._nextChar = '❯';
				theme._prevChar = '❮';

				// Hot is cloned before the selection color is assigned, and then Hot, DaySelected
				// and DaySelectedBold all receive the same light blue background.
				theme.Button.Hot = theme.Button.Clone();
				theme.DaySelected.BackColor = theme.DaySelectedBold.BackColor = theme.Button.Hot.BackColor = Color.FromArgb(222, 236, 249);
				theme.Locked = true;
				
				theme.SubscribeOnStyleEvents();

				AddTheme(theme);
				
				return theme;
			}
		}

		/// <summary>
		/// Builds the base theme that Default starts from: a blue header border and selection, gray
		/// trailing days, and a vertical two-color background.
		/// </summary>
		private static CalendarTheme CreateDefaultTheme(VisualStyle visualStyle)
		{
            CalendarTheme theme = new CalendarTheme(visualStyle, new Font("Segoe UI", 8.25f), new Font("Segoe UI", 9.75f), new C1.Framework.Thickness(1),
													Brushes.Transparent,
													Brushes.Black,
													new SolidBrush(Color.FromArgb(154, 198, 255)),
                                                    Brushes.Black,
                                                    new SolidBrush(Color.FromArgb(163, 171, 181)),
													new SolidBrush(Color.FromArgb(169, 193, 222)),
													Brushes.Black);
			theme.Common.BackColor = Color.FromArgb(207, 221, 238);
			theme.Common.BackColor2 = Color.FromArgb(196, 214, 233);
			theme.Common.GradientMode = C1.Framework.GradientMode.Vertical;

			theme.DayHeader.Padding = new C1.Framework.Thickness(2);
			theme.DayToday.BorderColor = Color.FromArgb(201, 92, 5);

			return theme;
		}

		/// <summary>
		/// Renaming takes the theme out of the registry and adds it back under the new name;
		/// AddTheme may add a numeric suffix to a custom theme whose new name is taken.
		/// </summary>
		internal override void SetName(string newName)
		{
			if (Name != newName)
			{
				lock (_themes.SyncRoot)
				{
					_themes.RemoveTheme(this);
				}
				Name = newName;
				AddTheme(this);
			}
		}

		protected override string ComponentType
		{
			get { return "C1Calendar"; }
		}

		/// <summary>
		/// Every theme change registers the theme again, so an edited custom theme can still be
		/// found by its name.
		/// </summary>
		protected override void OnThemeChanged()
		{
			AddTheme(this);
			base.OnThemeChanged ();
		}

		#endregion

		#region Serializing

		/// <summary>
		/// All elements are optional. PrevChar and NextChar take only the first character, so an
		/// empty element throws, and the two tooltip values throw on text that does not parse;
		/// LoadThemes then skips that theme.
		/// </summary>
		protected override void ReadCustomData(System.Xml.XmlNode node)
		{
			System.Xml.XmlNode res = node.SelectSingleNode("ImageNext");
			if (res != null)
			{
				_nextImage = LoadImage(res);
			}

			res = node.SelectSingleNode("PrevImage");
			if (res != null)
			{
				_prevImage = LoadImage(res);
			}

			res = node.SelectSingleNode("PrevChar");
			if (res != null)
			{
				_prevChar = res.InnerText[0];
			}
			res = node.SelectSingleNode("NextChar");
			if (res != null)
			{
				_nextChar = res.InnerText[0];
			}

			res = node.SelectSingleNode("ToolTipRoundedCorners");
			if (res != null)
			{
				_toolTipRoundedCorners = bool.Parse(res.InnerText);
			}
			res = node.SelectSingleNode("ToolTipBackgroundGradient");
			if (res != null)
			{
				// The gradient is stored as its integer enum value, matching WriteCustomData.
				_toolTipBackgroundGradient = (C1.Win.SuperTooltip.BackgroundGradient)int.Parse(res.InnerText);
			}
		}

		protected override void WriteCustomData(System.Xml.XmlWriter writer)
		{
			if (_nextImage != null)
			{
				SaveImage(writer, "ImageNext", _nextImage);
			}
			if (_prevImage != null)
			{
				SaveImage(writer, "PrevImage", _prevImage);
			}
			// Invariant culture keeps the written values readable by ReadCustomData under any
			// locale.
			writer.WriteElementString("PrevChar", _prevChar.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("NextChar", _nextChar.ToString(global::System.Globalization.CultureInfo.InvariantCulture));

			writer.WriteElementString("ToolTipRoundedCorners", ToolTipRoundedCorners.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("ToolTipBackgroundGradient", ((int)ToolTipBackgroundGradient).ToString(global::System.Globalization.CultureInfo.InvariantCulture));
		}
		#endregion

		#endregion

		#region public

		#region XmlDefinition

		/// <summary>
		/// Gets or sets a theme definition.
		/// </summary>
		[Browsable(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[C1.Win.Schedule.Localization.C1Description("Theme.Definition", "The current theme definition.")]
		public string XmlDefinition
		{
			get
			{
				// Serializes the whole theme, custom data included, into a string.
				System.Text.StringBuilder b = new System.Text.StringBuilder();
				using(System.IO.StringWriter sw = new System.IO.StringWriter(b))
				{
					base.WriteXml(new System.Xml.XmlTextWriter(sw));
				}
				return b.ToString();
			}
			set
			{
				// Takes the theme out of the registry and disposes its current styles before the
				// new definition replaces them.
				RemoveTheme(this);
				System.IO.StringReader reader = new System.IO.StringReader(value);

				System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader);
				xmlReader.XmlResolver = null;
				ReadXml(xmlReader);
                // Drops any other registered theme with the name just read, so OnThemeChanged
                // below registers this theme under that exact name instead of a suffixed one.
                Themes.RemoveThemeByName(Name);
				_themeStyle = VisualStyle.Custom;
				Locked = false;
				
				// A name equal to a default theme name turns the theme into that built-in style
				// and locks it; any other name leaves it Custom and unlocked.
				if (!string.IsNullOrEmpty(Name))
                {
					foreach (VisualStyle style in DefaultThemeNames.Keys)
					{
						if (Name == DefaultThemeNames[style])
						{
							VisualStyle = style;
							Locked = true;
							break;
						}
					}
				}
				
				OnThemeChanged();
			}
		}

		/// <summary>
		/// Gets or sets the base font for the theme. This allows overriding the font of 
		/// all the theme styles, without necessarily changing the style properties. 
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Font BaseFont
		{
			get
			{
				return base.BaseFont;
			}
			set
			{
				base.BaseFont = value;
				OnThemeChanged();
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			string name = Name;
			lock (_themes.SyncRoot)
			{
				// Only the registered instance itself leaves the registry; a copy that carries
				// its name, such as one returned by GetTheme, leaves it in place.
				if (_themes[name] == this)
					_themes.RemoveThemeByName(name);
			}
			base.Dispose (disposing);
		}

		#region Theme management
		/// <summary>
		/// A theme whose name is free is added as it is. If the name is taken, nothing is added
		/// when the registered theme equals the item or the item is not Custom; a custom theme
		/// instead takes the first free suffix. Example: with "Blue" and "Blue_1" registered, a new
		/// custom "Blue" becomes "Blue_2".
		/// </summary>
		private static void AddTheme(CalendarTheme item)
		{
			if (item._cloning)
				return;
			string name = item.Name;
			lock (_themes.SyncRoot)
			{
				if (_themes.ContainsTheme(name))
				{
					if (_themes[name].Equals(item) || item._themeStyle != VisualStyle.Custom)
						return;
					int i = 1;
					while (_themes.ContainsTheme(item.Name))
					{
						item.Name = name + "_" + i.ToString();
						i++;
					}
				}
				_themes.Add(item);
			}
		}

		/// <summary>
		/// Besides leaving the registry, the instance also has its styles disposed.
		/// </summary>
		private static void RemoveTheme(CalendarTheme item)
		{
			lock (_themes.SyncRoot)
				_themes.RemoveTheme(item);
			item.DisposeStyles ();
		}
		#endregion

		#region Styles

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for all Calendar dates.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style Day
		{
			get { return this["Day"]; }
			set { SetStyle (value, "Day"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for selected days in Calendar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DaySelected
		{
			get { return this["DaySelected"]; }
			set { SetStyle (value, "DaySelected"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for selected days in Calendar with bold text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DaySelectedBold
		{
			get { return this["DaySelectedBold"]; }
			set { SetStyle(value, "DaySelectedBold"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for weekend.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DayWeekend
		{
			// Created on first read as a copy of Day when the theme has no weekend style.
			get 
			{
				if (!this.Contains("DayWeekend"))
				{
					SetStyle (Day.Clone(), "DayWeekend");
				}
				return this["DayWeekend"];
			}
			set { SetStyle (value, "DayWeekend"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for first date in every month.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DayBold
		{
			get { return this["DayBold"]; }
			set { SetStyle (value, "DayBold"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for the trailing days.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DayTrail
		{
			get { return this["DayTrail"]; }
			set { SetStyle (value, "DayTrail"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for the dates header.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DayHeader
		{
			get { return this["DayHeader"]; }
			set { SetStyle (value, "DayHeader"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for the today's date.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style DayToday
		{
			get { return this["DayToday"]; }
			set { SetStyle (value, "DayToday"); }
		}

		/// <summary>
		/// Gets or sets <see cref="C1.Framework.Style"/> for the current month\year header.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Framework.Style Header
		{
			get { return this["Header"]; }
			set { SetStyle (value, "Header"); }
		}

		#endregion

		#endregion

		/// <summary>
		/// Creates a copy of this CalendarTheme.
		/// </summary>
		/// <returns>A copy of this CalendarTheme.</returns>
		internal CalendarTheme Clone()
		{
			// Unlike CreateClone, this makes the copy an unlocked custom theme and registers it,
			// so a taken name gets a numeric suffix.
			CalendarTheme clone = CreateClone();
			
			clone._themeStyle = VisualStyle.Custom;
			clone._locked = false;
			AddTheme(clone);
			return clone;
		}

		/// <summary>
		/// Copies the name, lock state, styles, tooltip settings, navigation symbols and images
		/// into a new theme; _cloning keeps AddTheme from registering it while the setters run.
		/// </summary>
		private CalendarTheme CreateClone()
		{
			CalendarTheme clone = new CalendarTheme();
			
			clone._cloning = true;
			clone.VisualStyle = this.VisualStyle;
			clone.Name = this.Name;
			clone._locked = this._locked;
			
			// Every style is cloned first, so the copy owns its own Style objects and edits to it
			// do not change this theme.
			List<C1.Framework.Style> installingStyles = new List<C1.Framework.Style>();
			foreach (C1.Framework.Style style in this.Items)
				installingStyles.Add(style.Clone());

			foreach (C1.Framework.Style style in installingStyles)
				clone.SetStyle(style, style.Name);

			clone._toolTipRoundedCorners = ToolTipRoundedCorners;
			clone._toolTipBackgroundGradient = ToolTipBackgroundGradient;
			clone.SymbolNext = this.SymbolNext;
			clone.SymbolPrevious = this.SymbolPrevious;
			clone.ImageNext = ImageNext;
			clone.ImagePrevious = ImagePrevious;		
			
			clone._cloning = false;
			return clone;
		}
	}
}
