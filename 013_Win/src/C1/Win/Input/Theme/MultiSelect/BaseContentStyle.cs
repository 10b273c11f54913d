using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;
using C1.Win.Input.MultiSelect.Localization;
using C1.Util.Win;

namespace C1.Win.Input.Theme.MultiSelect
{
	/// <summary>
	/// Provides the common settings for styles related to content drawing styles.
	/// </summary>
	public abstract class BaseContentStyle : BasePropStyle
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseContentStyle"/> class.
		/// </summary>
		internal BaseContentStyle() : base()
		{
			// This must match the value in ResetForeColor, or a reset colour would serialize as a
			// change.
			ForeColor = Color.Black;
		}

		#endregion

		#region Props

		/// <summary>
		/// Gets or sets the <see cref="Color"/> used to paint the text.
		/// </summary>
		[C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Color ForeColor
		{
			get
			{
				// The value is stored in the property bag under this key, and the serializer
				// compares it with the default by that name.
				return (Color)GetProperty("ForeColor");
			}
			set
			{
				SetProperty(value, "ForeColor");
			}
		}

		/// <summary>
		/// The designer writes ForeColor only after it moves away from the value set in the
		/// constructor.
		/// </summary>
		internal bool ShouldSerializeForeColor()
		{
			return !IsDefaultProperty("ForeColor");
		}

		internal void ResetForeColor()
		{
			// Reset restores Black, the same default the constructor sets.
			ResetProperty("ForeColor", Color.Black);
		}

		#endregion
	}
}
