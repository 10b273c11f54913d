/*
 * Keeps a theme's named styles in its base collection: the constructor adds "Common" and "Button",
 * and the `Button` getter re-adds "Button" whenever it is missing. The font, image, scroll-symbol
 * and tooltip properties store their values in fields, and the setters that use `OnThemeChanged`
 * raise `ThemeChanged` only when a value really changes. In design mode, `SubscribeOnStyleEvents`
 * hooks each style's `StyleChanged` to the same event, so editing a style also signals a theme
 * change. The type implements `IComponent` so it can be sited, and `Dispose` unhooks and disposes
 * the styles before raising `Disposed`.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Xml.Schema;
using C1.Framework;
using C1.Win.Schedule.UI;
using C1.Win.Schedule.Localization;

namespace C1.Win.Schedule.UI
{
	/// <summary>
	/// Base class for themes holding a collection of named styles.
	/// </summary>
	[ToolboxItem(false)]
	public class BaseTheme : C1.Framework.Theme, IComponent, IDisposable
	{
    //--------------------------------------------------------------------
        internal static readonly Dictionary<VisualStyle, string> DefaultThemeNames = new Dictionary<VisualStyle, string>();
        /// <summary>
        /// Fills the name table that `SetVisualStyle` reads; it has only these three keys, so any
        /// other `VisualStyle` passed there makes the lookup throw `KeyNotFoundException`.
        /// </summary>
        static BaseTheme()
        {
			DefaultThemeNames.Add(VisualStyle.System, "System");
			DefaultThemeNames.Add(VisualStyle.Default, "Default");
            DefaultThemeNames.Add(VisualStyle.Custom, "");
        }

		/// <summary>
		/// Raised by `OnThemeChanged` with null event args, so handlers cannot read a property name
		/// from the args.
		/// </summary>
		internal event PropertyChangedEventHandler ThemeChanged;
        
        /// <summary>
        /// Default symbol characters for the next and previous scroll buttons, read and written
        /// through `SymbolNext` and `SymbolPrevious`.
        /// </summary>
        [CLSCompliant(false)]
        protected char _nextChar = '4';
        [CLSCompliant(false)]
        protected char _prevChar = '3';
        [CLSCompliant(false)]
        protected System.Drawing.Image _nextImage;
        [CLSCompliant(false)]
        protected System.Drawing.Image _prevImage;

        [CLSCompliant(false)]
        protected bool _toolTipRoundedCorners;
        internal C1.Win.SuperTooltip.BackgroundGradient _toolTipBackgroundGradient = C1.Win.SuperTooltip.BackgroundGradient.Gray;

        private ISite _iSite;

        /// <summary>
        /// Creates a theme with the system visual style.
        /// </summary>
        public BaseTheme()
        {
            // Starts as the System style, with the same name that `DefaultThemeNames` gives
            // `VisualStyle.System`, and with the two styles that `BaseFont`, `Common` and `Button`
            // look up by name.
            _themeStyle = VisualStyle.System;
            Name = "System";
            Add(new Style("Common"));
            Add(new Style("Button"));
        }

        /// <summary>
        /// Changes the style and the name together, unlike the `VisualStyle` setter, which leaves
        /// `Name` as it was; neither raises `ThemeChanged`.
        /// </summary>
        internal void SetVisualStyle(VisualStyle style)
        {
            _themeStyle = style;
            Name = DefaultThemeNames[style];
        }
        /// <summary>
        /// Gets or sets the theme name.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        [C1Description("Theme.VisualStyle", "The visual style of the theme")]
        [C1Category("Appearance")]
        public VisualStyle VisualStyle
        {
            get { return _themeStyle; }
            internal set
            {
                _themeStyle = value;
            }
        }

        internal string ComponentName { get { return ComponentType; } }

        internal VisualStyle _themeStyle;
        [CLSCompliant(false)]
        protected bool _locked;
        
        /// <summary>
        /// Stores the flag only when it differs; setting it raises no event and changes nothing
        /// else here.
        /// </summary>
        internal bool Locked
        {
            get
            {
                return _locked;
            }
            set
            {
                if (_locked != value)
                {
                    _locked = value;
                }
            }
        }
        #region ** Font related settings

        /// <summary>
        /// The getter falls back to `SystemFonts.DefaultFont` when Common has no font. A non-null
        /// value gives every style except Button the value's family and size, but keeps that
        /// style's own `FontStyle`: a Bold 8pt style set to an 11pt regular font becomes 11pt Bold.
        /// If the `Font` constructor throws, the value is assigned unchanged. A null value clears
        /// the fonts instead, so the getter then returns the system default.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Drawing.Font BaseFont
        {
            get
            {
                Style common = this["Common"];
                if (common != null && common.Font != null)
                    return common.Font;
                return System.Drawing.SystemFonts.DefaultFont;
            }
            set
            {
                if (value != null)
                {
                    foreach (C1.Framework.Style style in Items)
                    {
                        if (style.Name != "Button")
                        {
                            //If font is not created earlier, create default, and resize it.
                            try
                            {
                                style.Font = style.Font == null ? value : new Font(value.Name, value.Size, style.Font.Style);
                            }
                            catch
                            {
                                style.Font = value;
                            }
                            if (style.Hot != null)
                                try
                                {
                                    style.Hot.Font = style.Hot.Font == null ? value : new Font(value.Name, value.Size, style.Hot.Font.Style);
                                }
                                catch
                                {
                                    style.Hot.Font = value;
                                }
                        }
                    }
                }
                else
                {
                    //If style font is null we should restore it to default.
                    foreach (C1.Framework.Style style in Items)
                    {
                        if (style.Name != "Button")
                        {
                            style.Font = null;
                            if (style.Hot != null)
                                style.Hot.Font = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike `BaseFont`, this scales every style, Button included, along with each hot font,
        /// by `newSize / oldSize`. For example, oldSize 8 and newSize 10 give a factor of 1.25,
        /// which turns a 9pt font into 11.25pt.
        /// </summary>
        internal void ScaleBaseFont(float oldSize, float newSize)
		{
			float factor = newSize / oldSize;

			foreach (Style style in Items)
			{
				style.Font = ChangeFontSize(style.Font, factor);
				if (style.Hot != null)
				{
					style.Hot.Font = ChangeFontSize(style.Hot.Font, factor);
				}
			}
		} 

        /// <summary>
        /// Null fonts stay null. The size is rounded to three decimals, so 9 × (4/3) becomes
        /// exactly 12 rather than 11.9999…; family, style, unit, GDI charset and vertical flag are
        /// copied unchanged.
        /// </summary>
        private static Font ChangeFontSize(Font font, float factor)
        {
            if (font == null) return font;
            float size = font.Size * factor;
            size = (float)Math.Round(size, 3);
            return new Font(font.FontFamily, size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }
        #endregion
        #region ** Images
        /// <summary>
        /// Gets or sets the image of the button that scrolls to the previous range.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Image ImagePrevious { get { return _prevImage; }
            // Compares references, so ThemeChanged fires only when a different image object is
            // assigned.
            set
            {
                if (_prevImage != value)
                {
                    _prevImage = value;
                    OnThemeChanged();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the image of the button that scrolls to the next range.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Image ImageNext
        {
            get { return _nextImage; }
            set
            {
                if (_nextImage != value)
                {
                    _nextImage = value;
                    OnThemeChanged();
                }
            }
        }
        
        #endregion

        #region ** Arrows
        /// <summary>
        /// Gets or sets the symbol that is displayed in the previous scroll button.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public char SymbolPrevious
        {
            get { return _prevChar; }
            set
            {
                if (_prevChar != value)
                {
                    _prevChar = value;
                    OnThemeChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol that is displayed in the next scroll button.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public char SymbolNext
        {
            get { return _nextChar; }
            set
            {
                if (_nextChar != value)
                {
                    _nextChar = value;
                    OnThemeChanged();
                }
            }
        }
        #endregion

        #region ** Styles
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Style Button
        {
            get
            {
                // Re-creates the Button style if it has gone missing, for example after
                // `DisposeStyles` has emptied the collection; `Common` has no such fallback.
                if (!Contains("Button"))
                    Add(new Style("Button"));
                return this["Button"];
            }
            // `SetStyle` renames the assigned style to "Button", so the incoming object's own name
            // is overwritten.
            set { SetStyle(value, "Button"); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Style Common
        {
            get { return this["Common"]; }
            set { SetStyle(value, "Common"); }
        }
        #endregion

        #region ** ToolTipBackgroundGradient
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal C1.Win.SuperTooltip.BackgroundGradient ToolTipBackgroundGradient
        {
            get { return _toolTipBackgroundGradient; }
            set
            {
                if (_toolTipBackgroundGradient != value)
                {
                    _toolTipBackgroundGradient = value;
                    OnThemeChanged();
                }
            }
        }
        #endregion
        #region ** ToolTipRoundedCorners
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ToolTipRoundedCorners
        {
            get { return _toolTipRoundedCorners; }
            set
            {
                if (_toolTipRoundedCorners != value)
                {
                    _toolTipRoundedCorners = value;
                    OnThemeChanged();
                }
            }
        }
        #endregion

        #region ** Collection
        /// <summary>
        /// `Count` and `Comparer` re-expose the base members unchanged, only so they can be hidden
        /// from the property browser.
        /// </summary>
        [Browsable(false)]
        public new int Count
        {
            get { return base.Count; }
        }

        [Browsable(false)]
        public new IEqualityComparer<string> Comparer
        {
            get { return base.Comparer; }
        }
        #endregion

        #region ** IComponent, IDisposable
        public event EventHandler Disposed;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual ISite Site
        {
            get { return _iSite; }
            set { _iSite = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Styles are released only on an explicit Dispose. The Disposed event fires only on an explicit
            // Dispose, never from the finalizer.
            if (disposing)
                DisposeStyles();
            // Image references are dropped on both the explicit and the finalizer path; the images
            // themselves are not disposed here.
            _prevImage = null;
            _nextImage = null;
            if (disposing && Disposed != null)
                Disposed(this, EventArgs.Empty);
        }

        ~BaseTheme()
        {
            Dispose(false);
        }

        /// <summary>
        /// Unhooks the theme's handler from each style before disposing it, then empties the
        /// collection. After this, `Common` finds nothing, and `Button` adds a new style on its
        /// next read.
        /// </summary>
        protected internal void DisposeStyles()
        {
            foreach (Style style in this)
            {
                style.StyleChanged -= Style_StyleChanged;
                style.Dispose();
            }
            Clear();
        }
        #endregion

        public override string ToString()
        {
            return Name;
        }

        internal virtual void SetName(string newName)
        {
            Name = newName;
        }

        protected virtual void OnThemeChanged()
        {
            if (ThemeChanged != null)
                ThemeChanged(this, null);
        }

        /// <summary>
        /// `value` must not be null, because its name is set first. An existing style of that name
        /// is replaced at the same index after its handler is removed; otherwise the value is
        /// appended. The new style is not hooked to `StyleChanged` here.
        /// </summary>
        protected void SetStyle(Style value, string name)
        {
            value.Name = name;
            if (Contains(name))
            {
                this[name].StyleChanged -= Style_StyleChanged;
                SetItem(IndexOf(this[name]), value);
                return;
            }
            Add(value);
        }

        protected void SubscribeOnStyleEvents()
        {
            // Only hooks style events in design mode, so at run time editing a style's properties
            // raises no `ThemeChanged`.
            if (C1.Win.Design.DesignUtil.IsInDesignMode())
            {
                foreach (Style style in this)
                    style.StyleChanged += Style_StyleChanged;
            }
        }

        private void Style_StyleChanged(object sender, EventArgs e)
        {
            OnThemeChanged();
        }
	}
}
