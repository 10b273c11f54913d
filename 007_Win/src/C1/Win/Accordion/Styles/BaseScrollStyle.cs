/*
 * Back and border colors for accordion scroll parts, built directly on BaseC1FrameworkStyle with
 * no state parent. Like BaseItemStyle, a background brush provider overrides the stored back
 * color, and setting BackColor detaches that provider. Unlike it, these properties are not
 * virtual.
 */
using C1.Framework;
using C1.Win.Accordion.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Accordion.Styles
{
	public abstract class BaseScrollStyle : BaseC1FrameworkStyle
	{
		/// <summary>
		/// Passes a null name plus the given property list to the base, then starts with an empty
		/// back color and a black border.
		/// </summary>
		internal BaseScrollStyle(params StyledPropertyInfo[] properties)
			: base((string)null, properties)
		{
			BackColor = Color.Empty;
			BorderColor = Color.Black;
		}

		internal void CopyBrushFrom(BackgroundBrushProvider provider)
		{
			BackgroundBrushProviderExtension.Copy(BackBrushProvider, provider);
		}

		[C1Description("Style.BackColor", "Gets or sets the Color used to paint the background.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BackColor
		{
			get
			{
				// A brush provider, when attached, supplies the back color instead of the stored
				// property.
				if (BackBrushProvider != null)
				{
					return BackBrushProvider.BackColor;
				}
				return (Color)GetProperty("BackColor");
			}
			set
			{
				BackBrushProvider = null;
				SetProperty(value, "BackColor");
			}
		}

		protected bool ShouldSerializeBackColor()
		{
			return !IsDefaultProperty("BackColor");
		}

		protected void ResetBackColor()
		{
			// Resets to Color.Empty, the same value the constructor assigns.
			ResetProperty("BackColor", Color.Empty);
		}

		[C1Description("Style.BorderColor", "Gets or sets the Color used to draw the border around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BorderColor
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

		protected bool ShouldSerializeBorderColor()
		{
			return !IsDefaultProperty("BorderColor");
		}

		protected void ResetBorderColor()
		{
			ResetProperty("BorderColor", Color.Black);
		}
	}
}
