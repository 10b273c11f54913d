/*
 * Keeps a record of the style values last applied to the map's viewport, pan tool, zoom tool and
 * distance scale, and lays theme values over them. A StyleTemplateSettings owns a PanSettings, a
 * ZoomSettings and a ScaleSettings, and each of these owns ThemedStyle instances whose theme keys
 * are built by appending suffixes to the owner's name. ApplyTheme walks this tree and reads each
 * value from a ThemeReader, using the matching entry of the Default template as the fallback. It
 * overwrites a map value only when that value still equals the recorded one, so values a user
 * changed since the last apply are kept. CaptureFrom resyncs the record from the map, and Clone
 * gives each map its own copy of Default.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Win.Map
{
  partial class C1Map
  {
    /// <summary>
    /// A Style that also remembers which groups of values a theme may set and under which keys, so
    /// its own style values act as the record of what was last applied.
    /// </summary>
    class ThemedStyle : Style, ICloneable
    {
      /// <summary>
      /// The key is the prefix of every theme lookup this style makes; for example
      /// "C1Map\\Pan\\Style" becomes "C1Map\\Pan\\Style\\Alignment" for the alignment.
      /// </summary>
      public ThemedStyle(string key)
      {
                ThemeKey = key;
      }

      private string             themeKey;
      /// <summary>
      /// The setter is private, so the key can only be set in the constructor; Clone passes it on
      /// through the constructor.
      /// </summary>
      public  string             ThemeKey              { get { return themeKey; } private set { themeKey = value; } }

      /// <summary>
      /// Each Apply flag, true by default, gates one block in ApplyTheme; when a flag is false,
      /// neither the target nor this record is touched for that group.
      /// </summary>
      private bool               applyAlignment = true;
      public  bool               ApplyAlignment            { get { return applyAlignment; } set { applyAlignment = value; } }

      private bool               applyBackColor = true;
      public  bool               ApplyBackColor      { get { return applyBackColor; } set { applyBackColor = value; } }
      
      private bool               applyBackColor2 = true;
      public  bool               ApplyBackColor2      { get { return applyBackColor2; } set { applyBackColor2 = value; } }

      private bool               applyBorder = true;
      public  bool               ApplyBorder       { get { return applyBorder; } set { applyBorder = value; } }
      
      private bool               applyFont = true;
      public  bool               ApplyFont       { get { return applyFont; } set { applyFont = value; } }

      private bool               applyForeColor = true;
      public  bool               ApplyForeColor { get { return applyForeColor; } set { applyForeColor = value; } }
      
      private bool               applyGradientStyle = true;
      public  bool               ApplyGradientStyle { get { return applyGradientStyle; } set { applyGradientStyle = value; } }

      private bool               applyStroke = true;
      public  bool               ApplyStroke { get { return applyStroke; } set { applyStroke = value; } }

      /// <summary>
      /// These suffixes are appended directly to ThemeKey, so each one carries its own leading
      /// backslash separator; callers can redirect a lookup, as ScaleSettings does with
      /// "\\LineColor".
      /// </summary>
      private string             backColorKey = "\\BackColor";
      public  string             BackColorKey { get { return backColorKey; } set { backColorKey = value; } }

      private string             foreColorKey = "\\ForeColor";
      public  string             ForeColorKey { get { return foreColorKey; } set { foreColorKey = value; } }

      /// <summary>
      /// The stroke lookups append "\\Color", "\\Width" and "\\Style" to ThemeKey plus this suffix,
      /// so setting it to "\\Border" reads the stroke from the border entries of the theme.
      /// </summary>
      private string             strokeKey = "\\Stroke";
      public  string             StrokeKey  { get { return strokeKey; } set { strokeKey = value; } }

      /// <summary>
      /// Produces an independent copy: CopyFrom takes the style values, then the flags and key
      /// suffixes are copied one by one, because CopyFrom does not carry them.
      /// </summary>
      public object Clone()
      {
        var clone      = new ThemedStyle(ThemeKey);
        clone.CopyFrom(this);
        clone.ApplyAlignment = ApplyAlignment;
        clone.ApplyBackColor      = ApplyBackColor;
        clone.ApplyBackColor2      = ApplyBackColor2;
        clone.ApplyBorder       = ApplyBorder;
        clone.ApplyFont       = ApplyFont;
        clone.ApplyForeColor = ApplyForeColor;
        clone.ApplyGradientStyle = ApplyGradientStyle;
        clone.ApplyStroke = ApplyStroke;
        clone.BackColorKey      = BackColorKey;
        clone.ForeColorKey       = ForeColorKey;
        clone.StrokeKey  = StrokeKey;
        return clone;
      }

      /// <summary>
      /// Copies only visual values. Border and Stroke are set member by member into this instance's
      /// own objects, so the source's Border and Stroke objects are not shared. Apply flags and
      /// keys are left unchanged.
      /// </summary>
      public void CopyFrom(Style source)
      {
        Alignment           = source.Alignment;
        BackColor           = source.BackColor;
        BackColor2          = source.BackColor2;
        Border.Color        = source.Border.Color;
        Border.Width        = source.Border.Width;
        Border.Style        = source.Border.Style;
        Border.RoundRadius.All = source.Border.RoundRadius.All;
        Font                = source.Font;
        ForeColor           = source.ForeColor;
        GradientStyle       = source.GradientStyle;
        Stroke.Color        = source.Stroke.Color;
        Stroke.Width        = source.Stroke.Width;
        Stroke.Style        = source.Stroke.Style;
      }

      /// <summary>
      /// For each enabled group, reads the theme value, falling back to the value held by defaults.
      /// It pushes that value into target only if target still holds the value this record last
      /// applied, then stores it here. Example: if the record holds grey and target is grey, a
      /// theme red makes both red; if the user had set target to blue, target stays blue while the
      /// record still becomes red.
      /// </summary>
      public void ApplyTheme(Style target, ThemedStyle defaults, ThemeReader theme)
      {
        if (ApplyAlignment)
        {
          var alignment         = theme.GetEnum<ContentAlignment>(ThemeKey + "\\Alignment", defaults.Alignment);

          // This comparison against the record must happen before the record is overwritten on the
          // next line, or the check would always test against the new value.
          if (target.Alignment == Alignment) target.Alignment = alignment;
          Alignment         = alignment;
        }

        if (ApplyBackColor)
        {
          // BackColorKey is a settable suffix rather than a fixed "\\BackColor" key, so a style
          // can read its back color from a differently named entry.
          var backColor         = theme.GetColor(ThemeKey + BackColorKey, defaults.BackColor);

          if (target.BackColor == BackColor) target.BackColor = backColor;
          BackColor         = backColor;
        }

        if (ApplyBackColor2)
        {
          var backColor2        = theme.GetColor(ThemeKey + "\\BackColor2", defaults.BackColor2);

          if (target.BackColor2 == BackColor2) target.BackColor2 = backColor2;
          BackColor2        = backColor2;
        }

        if (ApplyBorder)
        {
          var borderColor         = theme.GetColor(ThemeKey + "\\Border\\Color", defaults.Border.Color);

          if (target.Border.Color == Border.Color) target.Border.Color = borderColor;
          Border.Color      = borderColor;

          // Border.Width is a nullable float; the default's value is passed as a double fallback,
          // and the result is cast back to float? for both target and record.
          var borderWidth = theme.GetDouble(ThemeKey + "\\Border\\Width", defaults.Border.Width.Value);

          if (target.Border.Width == Border.Width) target.Border.Width = (float?)borderWidth;
          Border.Width = (float?)borderWidth;

          var borderStyle        = theme.GetEnum<DashStyle?>(ThemeKey + "\\Border\\Style", defaults.Border.Style);

          if (target.Border.Style == Border.Style) target.Border.Style = borderStyle;
          Border.Style      = borderStyle;

          // The round radius is read from "\\Corners" directly under ThemeKey, not under
          // "\\Border", and is applied to all corners at once.
          var corners          = theme.GetInt(ThemeKey + "\\Corners", defaults.Border.RoundRadius.All);

          if (target.Border.RoundRadius.All == Border.RoundRadius.All) target.Border.RoundRadius.All = corners;
          Border.RoundRadius.All = corners;
        }

        if (ApplyFont)
        {
          var font            = theme.GetFont(ThemeKey + "\\Font", defaults.Font);

          // Fonts are compared by reference, not by value, so the target only follows the theme
          // while it still holds the exact Font instance that was last applied.
          if (ReferenceEquals(target.Font, Font)) target.Font = font;
          Font              = font;
        }

        if (ApplyForeColor)
        {
          var foreColor         = theme.GetColor(ThemeKey + ForeColorKey, defaults.ForeColor);

          if (target.ForeColor == ForeColor) target.ForeColor = foreColor;
          ForeColor         = foreColor;
        }

        if (ApplyGradientStyle)
        {
          var gradientStyle     = theme.GetEnum<GradientStyle>(ThemeKey + "\\GradientStyle", defaults.GradientStyle);

          if (target.GradientStyle == GradientStyle) target.GradientStyle = gradientStyle;
          GradientStyle     = gradientStyle;
        }

        if (ApplyStroke)
        {
          // With PanSettings' StrokeKey of "\\Border", this key becomes for example
          // "C1Map\\Pan\\Style\\Border\\Color".
          var strokeColor        = theme.GetColor(ThemeKey + StrokeKey + "\\Color", defaults.Stroke.Color);

          if (target.Stroke.Color == Stroke.Color) target.Stroke.Color = strokeColor;
          Stroke.Color      = strokeColor;

          // The theme returns a double; it is narrowed to float so that it matches the type of
          // Stroke.Width in the comparison and the assignments.
          var strokeWidth         = (float)theme.GetDouble(ThemeKey + StrokeKey + "\\Width", defaults.Stroke.Width);

          if (target.Stroke.Width == Stroke.Width) target.Stroke.Width = strokeWidth;
          Stroke.Width      = strokeWidth;

          var strokeStyle         = theme.GetEnum<DashStyle>(ThemeKey + StrokeKey + "\\Style", defaults.Stroke.Style);

          if (target.Stroke.Style == Stroke.Style) target.Stroke.Style = strokeStyle;
          Stroke.Style      = strokeStyle;
        }
      }
    }

    /// <summary>
    /// Layout values shared by the pan, zoom and scale settings. Name is the key prefix that every
    /// theme lookup and nested style key of a subclass builds on.
    /// </summary>
    class StyleSettingsBase
    {
      public StyleSettingsBase(string name)
      {
        this.Name = name;
      }

      private string                                 name;
      public  string                                 Name { get { return name; } private set { name = value; } }

      private Padding                                padding;
      public  Padding                                Padding        { get { return padding; } set { padding = value; } }

      private Padding                                margin;
      public  Padding                                Margin      { get { return margin; } set { margin = value; } }

      private ContentAlignment                       alignment;
      public  ContentAlignment                       Alignment  { get { return alignment; } set { alignment = value; } }
    }

    /// <summary>
    /// Theme record for the pan tool: its own padding, margin and alignment plus two nested styles
    /// keyed "\\Style" and "\\Marker" under Name.
    /// </summary>
    class PanSettings : StyleSettingsBase
    {
      public PanSettings(string name) : base(name)
      {
                // The pan style takes no alignment, border or font from the theme; its stroke is
                // read from the "\\Border" entries instead of "\\Stroke".
                PanStyle = new ThemedStyle(base.Name + "\\Style")
                {
                    ApplyAlignment = false,
                    ApplyBorder   = false,
                    ApplyFont = false,
                    StrokeKey = "\\Border"
                };

                // The marker style has the same exclusions and also leaves ForeColor alone, so
                // only its back colors, gradient and stroke come from the theme.
                MarkerStyle = new ThemedStyle(base.Name + "\\Marker")
                {
                    ApplyForeColor = false,
                                  ApplyAlignment = false,
                                  ApplyBorder   = false,
                                  ApplyFont = false,
                                  StrokeKey = "\\Border"
                              };
            }

      private ThemedStyle                            panStyle;
      public  ThemedStyle                            PanStyle        { get { return panStyle; } set { panStyle = value; } }

      private ThemedStyle markerStyle;
      public ThemedStyle MarkerStyle { get { return markerStyle; } set { markerStyle = value; } }

      /// <summary>
      /// Applies padding, margin and alignment with the same keep-user-changes rule as
      /// ThemedStyle.ApplyTheme, then delegates each nested style to its counterpart on the tool,
      /// with the matching nested default.
      /// </summary>
      public void ApplyToPanTool(MapPanTool tool, PanSettings defaults, ThemeReader theme)
      {
        var padding                                = theme.GetThickness(base.Name + "\\Padding", defaults.Padding);

        // base.Padding and this.Margin refer to the same inherited properties; the prefix makes no
        // difference here.
        if (tool.Padding == base.Padding) tool.Padding = padding;
        base.Padding                               = padding;

        var margin                                 = theme.GetThickness(base.Name + "\\Margin", defaults.Margin);

        if (tool.Margin == this.Margin) tool.Margin = margin;
        this.Margin                                = margin;

        var alignment                              = theme.GetEnum<ContentAlignment>(base.Name + "\\Alignment", defaults.Alignment);

        if (tool.Alignment == this.Alignment) tool.Alignment = alignment;
        this.Alignment                             = alignment;


        // Each nested style compares against, and updates, its own record, independently of the
        // layout values above.
        PanStyle.ApplyTheme(tool.PanStyle, defaults.PanStyle, theme);
        this.MarkerStyle.ApplyTheme(tool.MarkerStyle, defaults.MarkerStyle, theme);
      }
    }

    /// <summary>
    /// Theme record for the zoom tool, with button, track and thumb styles keyed under Name; each
    /// takes only colors, border and gradient from the theme.
    /// </summary>
    class ZoomSettings : StyleSettingsBase
    {
      public ZoomSettings(string name) : base(name)
      {
                ButtonStyle = new ThemedStyle(base.Name + "\\Button")
                {
                    ApplyAlignment = false,
                    ApplyStroke = false,
                    ApplyFont = false
                };

                TrackStyle = new ThemedStyle(base.Name + "\\Track")
                {
                    ApplyAlignment = false,
                    ApplyStroke = false,
                    ApplyFont = false
                };

                ThumbStyle = new ThemedStyle(base.Name + "\\Thumb")
                {
                    ApplyAlignment = false,
                    ApplyStroke = false,
                    ApplyFont = false
                };
            }

      private ThemedStyle                            buttonStyle;
      public  ThemedStyle                            ButtonStyle      { get { return buttonStyle; } set { buttonStyle = value; } }

      private ThemedStyle                            trackStyle;
      public  ThemedStyle                            TrackStyle      { get { return trackStyle; } set { trackStyle = value; } }

      private ThemedStyle                            thumbStyle;
      public  ThemedStyle                            ThumbStyle      { get { return thumbStyle; } set { thumbStyle = value; } }

      /// <summary>
      /// Same sequence as ApplyToPanTool: layout values first, then the three nested styles paired
      /// with the tool's styles and with the defaults' styles.
      /// </summary>
      public void ApplyToZoomTool(MapZoomTool tool, ZoomSettings defaults, ThemeReader theme)
      {
        var padding                                = theme.GetThickness(base.Name + "\\Padding", defaults.Padding);

        if (tool.Padding == base.Padding) tool.Padding = padding;
        base.Padding                               = padding;

        var margin                                 = theme.GetThickness(base.Name + "\\Margin", defaults.Margin);

        if (tool.Margin == base.Margin) tool.Margin = margin;
        base.Margin                                = margin;

        var alignment                   = theme.GetEnum<ContentAlignment>(base.Name + "\\Alignment", defaults.Alignment);

        if (tool.Alignment == this.Alignment) tool.Alignment                    = alignment;
        this.Alignment                  = alignment;


        ButtonStyle.ApplyTheme(tool.ButtonStyle,   defaults.ButtonStyle, theme);
        this.TrackStyle.ApplyTheme(tool.TrackStyle, defaults.TrackStyle, theme);
        this.ThumbStyle.ApplyTheme(tool.ThumbStyle, defaults.ThumbStyle, theme);
      }
    }

    /// <summary>
    /// Theme record for the distance scale, with a single bar style keyed "\\Bar" under Name.
    /// </summary>
    class ScaleSettings : StyleSettingsBase
    {
      public ScaleSettings(string name) : base(name)
      {
                // The bar reads its back color from "\\LineColor" and its fore color from
                // "\\TextColor", for example "C1Map\\Scale\\Bar\\LineColor"; BackColor2, border
                // and stroke are not themed.
                BarStyle = new ThemedStyle(base.Name + "\\Bar")
                {
                    ApplyBackColor2  = false,
                    ApplyBorder  = false,
                    ApplyStroke  = false,
                    BackColorKey = "\\LineColor",
                    ForeColorKey  = "\\TextColor"
                };
            }

      private ThemedStyle                            barStyle;
      public  ThemedStyle                            BarStyle   { get { return barStyle; } set { barStyle = value; } }

      /// <summary>
      /// Applies padding, margin and alignment with the keep-user-changes rule, then applies the
      /// bar style to the scale's BarStyle.
      /// </summary>
      public void ApplyToDistanceScale(MapDistanceScale scale, ScaleSettings defaults, ThemeReader theme)
      {
        var padding                                = theme.GetThickness(base.Name + "\\Padding", defaults.Padding);

        if (scale.Padding == this.Padding) scale.Padding = padding;
        this.Padding                               = padding;

        var margin                                 = theme.GetThickness(base.Name + "\\Margin" , defaults.Margin);

        if (scale.Margin == this.Margin) scale.Margin = margin;
        this.Margin                                = margin;

        var alignment                     = theme.GetEnum<ContentAlignment>(base.Name + "\\Alignment", defaults.Alignment);

        if (scale.Alignment == this.Alignment) scale.Alignment                    = alignment;
        this.Alignment                    = alignment;


        BarStyle.ApplyTheme(scale.BarStyle, defaults.BarStyle, theme);
      }
    }

    /// <summary>
    /// Root of the record tree for one map. Its own padding and margin track the map's viewport,
    /// and its three children track the tools and the scale.
    /// </summary>
    class StyleTemplateSettings : StyleSettingsBase, ICloneable
    {
      /// <summary>
      /// Child names are built from this name; with "C1Map" they are "C1Map\\Pan", "C1Map\\Zoom"
      /// and "C1Map\\Scale", and nested style keys extend these further.
      /// </summary>
      public StyleTemplateSettings(string name) : base(name)
      {
                this.PanSettings = new PanSettings(base.Name + "\\Pan");
                this.ZoomSettings = new ZoomSettings(base.Name + "\\Zoom");
                this.ScaleSettings = new ScaleSettings(base.Name + "\\Scale");
            }

      /// <summary>
      /// Stays true for clones and is cleared only on the Default instance, which acts purely as
      /// the fallback source and cannot be applied to a map.
      /// </summary>
      private bool                                   canApply                 = true;
      private PanSettings                            panSettings;
      public  PanSettings                            PanSettings { get { return panSettings; } set { panSettings = value; } }

      private ZoomSettings                           zoomSettings;
      public  ZoomSettings                           ZoomSettings { get { return zoomSettings; } set { zoomSettings = value; } }

      private ScaleSettings                          scaleSettings;
      public  ScaleSettings                          ScaleSettings { get { return scaleSettings; } set { scaleSettings = value; } }

      /// <summary>
      /// The constructor builds fresh child settings, and the listed values are then copied over
      /// them. Every nested ThemedStyle is cloned, so the copy shares no style objects with this
      /// instance, in particular with Default. canApply keeps its initializer value of true in the
      /// copy.
      /// </summary>
      public Object Clone()
      {
        var clone = new StyleTemplateSettings(base.Name);

        clone.Padding                = base.Padding;
        clone.Margin                 = base.Margin;
        clone.Alignment              = base.Alignment;

        clone.PanSettings.PanStyle             = (ThemedStyle)this.PanSettings.PanStyle.Clone();
        clone.PanSettings.MarkerStyle          = (ThemedStyle)this.PanSettings.MarkerStyle.Clone();

        clone.ZoomSettings.Padding                = this.ZoomSettings.Padding;
        clone.ZoomSettings.Margin                 = this.ZoomSettings.Margin;
        clone.ZoomSettings.Alignment              = this.ZoomSettings.Alignment;
        clone.ZoomSettings.ButtonStyle            = (ThemedStyle)this.ZoomSettings.ButtonStyle.Clone();
        clone.ZoomSettings.TrackStyle             = (ThemedStyle)this.ZoomSettings.TrackStyle.Clone();
        clone.ZoomSettings.ThumbStyle             = (ThemedStyle)this.ZoomSettings.ThumbStyle.Clone();

        clone.ScaleSettings.Padding              = this.ScaleSettings.Padding;
        clone.ScaleSettings.Margin               = this.ScaleSettings.Margin;
        clone.ScaleSettings.Alignment            = this.ScaleSettings.Alignment;
        clone.ScaleSettings.BarStyle             = (ThemedStyle)this.ScaleSettings.BarStyle.Clone();

        return clone;
      }

      /// <summary>
      /// Replaces the record with the map's current values, so that later ApplyTheme comparisons
      /// treat them as the last applied ones; C1Map.ResetToDefaultStyle calls this after setting
      /// its default values.
      /// </summary>
      public void CaptureFrom(C1Map map)
      {
        base.Padding                               = map.Viewport.Padding;
        base.Margin                                = map.Viewport.Margin;

        PanSettings.PanStyle.CopyFrom(map.PanTool.PanStyle);
        PanSettings.MarkerStyle.CopyFrom(map.PanTool.MarkerStyle);

        ZoomSettings.Padding                   = map.ZoomTool.Padding;
        ZoomSettings.Margin                    = map.ZoomTool.Margin;
        ZoomSettings.Alignment                 = map.ZoomTool.Alignment;
        ZoomSettings.ButtonStyle.CopyFrom(map.ZoomTool.ButtonStyle);
        ZoomSettings.TrackStyle.CopyFrom(map.ZoomTool.TrackStyle);
        ZoomSettings.ThumbStyle.CopyFrom(map.ZoomTool.ThumbStyle);

        ScaleSettings.Padding                 = map.DistanceScale.Padding;
        ScaleSettings.Margin                  = map.DistanceScale.Margin;
        ScaleSettings.Alignment               = map.DistanceScale.Alignment;
        ScaleSettings.BarStyle.CopyFrom(map.DistanceScale.BarStyle);
      }

      /// <summary>
      /// Does nothing on Default. Otherwise it applies the viewport padding and margin first, then
      /// the pan, zoom and scale settings, each with the matching child of defaults as the
      /// fallback.
      /// </summary>
      public void ApplyTheme(C1Map map, StyleTemplateSettings defaults, ThemeReader theme)
      {
        if (canApply)
        {
                    {
                        // The viewport values are read from a "\\Common" sub-key, for example
                        // "C1Map\\Common\\Padding"; the root's Alignment is not themed here.
                        var padding                                = theme.GetThickness(base.Name + "\\Common\\Padding", defaults.Padding);

                        if (map.Viewport.Padding == base.Padding) map.Viewport.Padding = padding;
                        base.Padding                               = padding;
                    }

                    {
                        var margin                                 = theme.GetThickness(base.Name + "\\Common\\Margin", defaults.Margin);

                        if (map.Viewport.Margin == base.Margin) map.Viewport.Margin = margin;
                        base.Margin                                = margin;
                    }

            this.PanSettings.ApplyToPanTool(map.PanTool, defaults.PanSettings, theme);
            this.ZoomSettings.ApplyToZoomTool(map.ZoomTool, defaults.ZoomSettings, theme);
            this.ScaleSettings.ApplyToDistanceScale(map.DistanceScale, defaults.ScaleSettings, theme);
        }
      }



      /// <summary>
      /// Created on first access and then reused; each map receives a Clone of it rather than the
      /// shared instance.
      /// </summary>
      static StyleTemplateSettings            defaultSettings;
      public static StyleTemplateSettings     Default
      {
        get
        {
          if (defaultSettings == null)
          {
            // The name "C1Map" is the root prefix of every theme key used by the clones taken from
            // this instance.
            defaultSettings                        = new StyleTemplateSettings("C1Map");
            // Applying Default to a map would make it overwrite its own fallback values, so it is
            // marked as not applicable.
            defaultSettings.canApply               = false;

            defaultSettings.Padding            = new Padding(3);

                        var panStyle = defaultSettings.PanSettings.PanStyle;

                        // Each default style is reset before the listed values are set, so only
                        // these assignments define it; the same values are set on the live tools
                        // in C1Map.ResetToDefaultStyle.
                        panStyle.Reset();
                        panStyle.BackColor                             = Color.FromArgb(243, 243, 243);
                        panStyle.BackColor2                            = Color.FromArgb(204, 204, 204);
                        panStyle.GradientStyle                         = GradientStyle.Vertical;
                        panStyle.Stroke.Color                          = Color.FromArgb(168, 168, 168);
                        panStyle.Stroke.Width                          = 1f;

                        var markerStyle = defaultSettings.PanSettings.MarkerStyle;

                        markerStyle.Reset();
                        markerStyle.BackColor                            = Color.FromArgb(131, 176, 202);
                        markerStyle.BackColor2                           = Color.FromArgb(185, 224, 245);
                        markerStyle.GradientStyle                        = GradientStyle.Vertical;

            // Of the layout values, only the root padding, this zoom margin and the scale
            // alignment differ from the zero and enum defaults of StyleSettingsBase.
            defaultSettings.ZoomSettings.Margin            = new Padding(20, 70, 0, 0);

                        var buttonStyle = defaultSettings.ZoomSettings.ButtonStyle;

                        buttonStyle.Reset();
                        buttonStyle.BackColor                            = Color.FromArgb(243, 243, 243);
                        buttonStyle.BackColor2                           = Color.FromArgb(204, 204, 204);
                        buttonStyle.GradientStyle                        = GradientStyle.Vertical;
                        buttonStyle.Border.Color                         = Color.FromArgb(168, 168, 168);
                        buttonStyle.Border.Width                         = 1;
                        buttonStyle.Border.RoundRadius.All               = 3;

                        var trackStyle = defaultSettings.ZoomSettings.TrackStyle;

                        trackStyle.Reset();
                        trackStyle.BackColor                            = Color.FromArgb(203, 203, 203);
                        trackStyle.Border.Color                         = Color.FromArgb(168, 168, 168);
                        trackStyle.Border.Width                         = 1;
                        trackStyle.Border.RoundRadius.All               = 3;

                        var thumbStyle = defaultSettings.ZoomSettings.ThumbStyle;

                        thumbStyle.Reset();
                        thumbStyle.BackColor                            = Color.FromArgb(243, 243, 243);
                        thumbStyle.BackColor2                           = Color.FromArgb(131, 176, 202);
                        thumbStyle.GradientStyle                        = GradientStyle.Vertical;
                        thumbStyle.Border.Color                         = Color.FromArgb(138, 176, 198);
                        thumbStyle.Border.Width                         = 1;
                        thumbStyle.Border.RoundRadius.All               = 3;

            defaultSettings.ScaleSettings.Alignment          = ContentAlignment.BottomLeft;

                        var barStyle = defaultSettings.ScaleSettings.BarStyle;

                        // The bar's BackColor is what the theme reads from "\\LineColor", so this
                        // is the fallback for the scale line color.
                        barStyle.Reset();
                        barStyle.BackColor                            = Color.Black;
          }

          // Returns the same instance on every call; callers that intend to modify it should clone
          // it, as the C1Map constructor does.
          return defaultSettings;
        }
      }
    }
  }
}
