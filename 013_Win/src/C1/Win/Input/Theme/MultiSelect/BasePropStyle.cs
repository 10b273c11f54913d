using C1.Framework;
using C1.Win.Input.MultiSelect.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Input.Theme.MultiSelect
{
    /// <summary>
    /// Serves as the base class for all MultiSelect styles.
    /// </summary>
    public abstract class BasePropStyle : BaseC1FrameworkStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasePropStyle"/> class.
        /// </summary>
        internal BasePropStyle() : base()
        {
            // These three defaults must stay equal to the values in the matching Reset methods, so
            // that IsDefaultProperty treats them as default.
            BackColor = Color.White;
            Border = Thickness.Empty;
            BorderColor = Color.Black;
        }

		#region Public Props

		/// <summary>
		/// Gets or sets the <see cref="Color"/> used to paint the background.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
		public virtual Color BackColor
		{
			get
			{
				// While a brush provider is set, its colour takes precedence over the stored
				// BackColor.
				if (BackBrushProvider != null)
				{
					return BackBrushProvider.BackColor;
				}
				return (Color)GetProperty("BackColor");
			}
			set
			{
				// Clears the brush provider first; otherwise the getter would keep returning the
				// provider's colour and ignore the new value.
				BackBrushProvider = null;
				SetProperty(value, "BackColor");
			}
		}

		/// <summary>
		/// BackColor is written only when it differs from White.
		/// </summary>
		internal bool ShouldSerializeBackColor()
		{
			return !IsDefaultProperty("BackColor");
		}

		internal void ResetBackColor()
		{
			ResetProperty("BackColor", Color.White);
		}

		/// <summary>
		/// Gets or sets the thickness of the border around the element.
		/// </summary>
		[C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Border
		{
			get
			{
				// Thickness.Empty means no border is drawn.
				return (Thickness)GetProperty("Border");
			}
			set
			{
				SetProperty(value, "Border");
			}
		}

		internal bool ShouldSerializeBorder()
		{
			return !IsDefaultProperty("Border");
		}

		internal void ResetBorder()
		{
			// Resetting to Thickness.Empty turns the border off again.
			ResetProperty("Border", Thickness.Empty);
		}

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
			ResetProperty("BorderColor", Color.Black);
		}

		#endregion
	}
}
