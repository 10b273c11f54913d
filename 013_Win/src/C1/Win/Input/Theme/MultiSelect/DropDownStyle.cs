using C1.Framework;
using C1.Win.Input.MultiSelect.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Input.Theme.MultiSelect
{
	/// <summary>
	/// Contains the visual settings of the  popup element.
	/// Note: this shall be used instead of the default theme.
	/// </summary>
	public class DropDownStyle : BaseC1FrameworkStyle
	{
		#region Ctors
		/// <summary>
		/// Initializes a new instance of the <see cref="DropDownStyle"/> class with default values.
		/// </summary>
		internal DropDownStyle() : base()
		{
			// These defaults must match the values in ResetBorderColor and ResetCorners for
			// default detection to work.
			BorderColor = Color.Black;
			// Corners.Empty gives the popup square corners.
			Corners = Corners.Empty;
		}
		#endregion

		#region Props

		/// <summary>
		/// Gets or sets the <see cref="Color"/> used to draw the border around the element.
		/// </summary>
		[C1Description("Style.BorderColor", "Gets or sets the System.Drawing.Color used to draw the border around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Color BorderColor
		{
			get
			{
				return (Color)GetProperty("BorderColor");
			}
			set
			{
				SetProperty(value, "BorderColor");
			}
		}

		internal bool ShouldSerializeBorderColor()
		{
			return !IsDefaultProperty("BorderColor");
		}

		internal void ResetBorderColor()
		{
			// Reset restores Black, which matches the constructor default.
			ResetProperty("BorderColor", (Color)Color.Black);
		}

		/// <summary>
		/// Gets or sets the radii of the element corners.
		/// </summary>
		[C1Description("Style.Corners", "Gets or sets the radii of the element corners.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Corners Corners
		{
			get
			{
				return (Corners)GetProperty("Corners");
			}
			set
			{
				SetProperty(value, "Corners");
			}
		}

		internal bool ShouldSerializeCorners()
		{
			return !IsDefaultProperty("Corners");
		}

		internal void ResetCorners()
		{
			// Corners.Empty must match the constructor value so that a reset popup counts as
			// default.
			ResetProperty("Corners", Corners.Empty);
		}

		#endregion
	}
}
