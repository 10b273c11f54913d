using C1.Win.Themes;
using System.Windows.Forms;

/// <summary>
/// Serves as the base class for the theme providers that expose a typed current style.
/// </summary>
internal abstract class StyledThemeProvider : C1.Win.Themes.BaseThemeProvider
{
	public StyledThemeProvider(Control owner) : base(owner)
	{
	}

	#region ThemeProps

	/// <summary>
	/// Gets or sets the current theme for the element.
	/// </summary>
	public BaseC1FrameworkStyle CurrentStyle
	{
		get
		{
			// The cast assumes every theme this provider creates derives from
			// BaseC1FrameworkStyle.
			return (BaseC1FrameworkStyle)base.CurrentTheme;
		}
		set
		{
			if (value != null)
			{
				// A non-null value is copied into the existing theme object rather than replacing
				// it, so elements that hold that object see the change.
				if (base.CurrentTheme != value)
				{
					base.CurrentTheme.Copy(value);
				}
			}
			else
			{
				// A null value asks the base provider to apply no theme, which falls back to its
				// default handling.
				base.ApplyTheme(null);
			}
		}
	}

	#endregion
}
