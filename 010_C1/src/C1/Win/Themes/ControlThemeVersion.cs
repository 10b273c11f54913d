/*
 * Holds fixed minimum and current version strings for control themes.
 */
using System.Windows.Forms;

namespace C1.Win.Themes
{
	internal class ControlThemeVersion
	{
		public static readonly string Min = "1.0 5.0.20133.12";
		public static readonly string Current = "1.1 5.0.20141.20";
	}
}
