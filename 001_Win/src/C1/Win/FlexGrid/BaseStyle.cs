/*
 * Wraps a framework style object together with the owning theme container and a settings path.
 * Loading and copying are left to subclasses through two abstract methods. Name reads and writes
 * the wrapped style's own name, so a rename changes the framework object itself. Static helpers
 * turn theme reader values into drawing values: fonts from a whole entry or from per-part keys,
 * thicknesses passed through a Padding, and backgrounds mapped onto a brush provider. Subclasses
 * call them from LoadFromSettings with keys built from SettingsPath.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.FlexGrid
{
	#region BaseStyle class

	/// <summary>
	/// Base class for styles that wrap a framework style.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class BaseStyle
	{
		private ThemeContainer _provider; // The owner
		private C1.Framework.Style _C1Style;
        /// <summary>
        /// Prefix for theme reader keys; subclasses append segments such as \Border or \ForeColor
        /// to it.
        /// </summary>
        private string _path;

        internal abstract void LoadFromSettings(ThemeReader ct);
        internal abstract void CopyFromStyle(C1.Framework.Style pstyle);

		internal BaseStyle(string name)
		{
			_C1Style = new C1.Framework.Style(name);
		}

		internal BaseStyle(C1.Framework.Style C1Style)
		{
			_C1Style = C1Style;
		}

		/// <summary>
		/// Adopts the given framework style and overwrites its Name, so the caller's object is
		/// renamed as well.
		/// </summary>
		internal BaseStyle(C1.Framework.Style C1Style, string name)
		{
			_C1Style = C1Style;
			_C1Style.Name = name;
		}

		#region Public properties

		[Browsable(false)]
        public string Name
		{
			get { return _C1Style.Name; }
            internal set { _C1Style.Name = value; }
		}

        #endregion Public properties

        #region Internal properties

        internal C1.Framework.Style FrameworkStyle
		{
			get { return _C1Style; }
			set { _C1Style = value; }
		}

		internal ThemeContainer ThemeProvider
		{
			get { return _provider; }
			set { _provider = value; }
		}

        internal string SettingsPath
		{
			get { return _path; }
			set { _path = value; }
		}

		#endregion Internal properties

        #region Internal methods

        /// <summary>
        /// Thin wrapper over the reader's GetColor, with defaultValue passed as the fallback.
        /// </summary>
        internal static Color GetColor(ThemeReader tp, string path, Color defaultValue)
        {
            return tp.GetColor(path, defaultValue);
        }

        /// <summary>
        /// If the path itself holds a value, the reader builds the font from it. Otherwise the font
        /// is put together from the sub-keys Size, Name, Bold, Italic, Underline and Strikeout,
        /// each falling back to the matching part of defaultFont. With no value at the path and a
        /// null defaultFont, null is returned.
        /// </summary>
        internal static Font GetFont(ThemeReader tp, string path, Font defaultFont)
        {
            Font font;
            if (tp.HasValue(path))
            {
                font = tp.GetFont(path, defaultFont);
            }
            else
            {
                if (defaultFont == null)
                    return null;
                // Size is read as a double and cast to float for the Font constructor, which
                // measures it in points. For example, a stored 9.75 gives a 9.75-point font.
                double size = tp.GetDouble(path + @"\Size", defaultFont.Size);
                string name = tp.GetString(path + @"\Name", defaultFont.Name);
                // Flags start from Regular and are OR-ed in one by one; for example, Bold and
                // Italic both true give Bold | Italic.
                FontStyle style = FontStyle.Regular;
                if (tp.GetBool(path + @"\Bold", defaultFont.Bold))
                    style |= FontStyle.Bold;
                if (tp.GetBool(path + @"\Italic", defaultFont.Italic))
                    style |= FontStyle.Italic;
                if (tp.GetBool(path + @"\Underline", defaultFont.Underline))
                    style |= FontStyle.Underline;
                if (tp.GetBool(path + @"\Strikeout", defaultFont.Strikeout))
                    style |= FontStyle.Strikeout;
                // A new Font and FontFamily are created on this path; the FontFamily constructor
                // throws ArgumentException if the name is not an installed family.
                font = new Font(new FontFamily(name), (float)size, style);
            }
            return font;
        }

        internal static Thickness GetThickness(ThemeReader tp, string path, Thickness defaultValue)
        {
            // The reader works with Padding, so values are converted field by field in Left, Top,
            // Right, Bottom order. For example, a Thickness of 1,2,3,4 goes in as
            // Padding(1,2,3,4), and a returned Padding(1,2,3,4) comes back as Thickness(1,2,3,4).
            Padding padding = tp.GetThickness(path, new Padding(defaultValue.Left, defaultValue.Top, defaultValue.Right, defaultValue.Bottom));
            return new Thickness(padding.Left, padding.Top, padding.Right, padding.Bottom);
        }

        internal static void LoadBackground(BackgroundBrushProvider bbp, ThemeReader tp, string path)
        {
            // Null is passed as the reader's fallback value.
            BackgroundBase value = BackgroundReader.Read(tp, path, null);

            // Every provider field is reset before the type checks, so nothing from a previous
            // background survives. Each branch below then sets only the fields its kind uses and
            // returns.
            bbp.BackColor = Color.Transparent;
            bbp.GradientColor = Color.Transparent;
            bbp.GradientMode = GradientMode.None;
            bbp.InterpolationColors = null;
            bbp.Blend = null;
            bbp.Center = new Point(50, 50);
            bbp.GammaCorrection = true;
            if (value is SolidBackground)
            {
                bbp.BackColor = ((SolidBackground)value).Color;
                return;
            }
            if (value is LinearGradientBackground)
            {
                LinearGradientBackground linear = (LinearGradientBackground)value;
                // Linear kinds turn their angle into a GradientMode. BackColor takes the start
                // color and GradientColor the end color.
                bbp.GradientMode = GradientModeConverter.FromAngle(linear.Angle);
                bbp.GammaCorrection = linear.GammaCorrection;
                bbp.BackColor = linear.StartColor;
                bbp.GradientColor = linear.EndColor;
                bbp.Blend = linear.Blend;
                return;
            }
            if (value is PathGradientBackground)
            {
                PathGradientBackground pathGradient = (PathGradientBackground)value;
                bbp.Center = pathGradient.Center;
                // Path kinds always use Radial mode with their own Center, with BackColor as the
                // center color and GradientColor as the surround color.
                bbp.GradientMode = GradientMode.Radial;
                bbp.BackColor = pathGradient.CenterColor;
                bbp.GradientColor = pathGradient.SurroundColor;
                bbp.Blend = pathGradient.Blend;
                return;
            }
            if (value is LinearInterpolatedBackground)
            {
                LinearInterpolatedBackground interpolated = (LinearInterpolatedBackground)value;
                bbp.GradientMode = GradientModeConverter.FromAngle(interpolated.Angle);
                bbp.GammaCorrection = interpolated.GammaCorrection;
                // Interpolated kinds set only the color list, so BackColor and GradientColor stay
                // Transparent from the reset.
                bbp.InterpolationColors = interpolated.InterpolationColors;
                return;
            }
            if (value is PathInterpolatedBackground)
            {
                PathInterpolatedBackground pathInterpolated = (PathInterpolatedBackground)value;
                bbp.Center = pathInterpolated.Center;
                bbp.GradientMode = GradientMode.Radial;
                bbp.InterpolationColors = pathInterpolated.InterpolationColors;
                return;
            }
            // Reached when the value is none of the five kinds, null included, and the background
            // becomes solid white.
            bbp.BackColor = Color.White;
        }

        #endregion Internal methods
    }
	#endregion BaseStyle class
}
