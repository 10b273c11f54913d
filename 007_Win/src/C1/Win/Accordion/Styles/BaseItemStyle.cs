/*
 * Adds back and border colors to the shared state style, backed by the style's named properties
 * with designer serialize and reset hooks. A background brush provider, when present, overrides
 * the stored back color, and assigning BackColor removes that provider.
 */
using C1.Framework;
using C1.Win.Accordion.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Accordion.Styles
{
	public abstract class BaseItemStyle : StateElementBaseStyle
	{
		internal BaseItemStyle()
		{
		}

		/// <summary>
		/// Copies the given provider's settings into this style's own BackBrushProvider through the
		/// extension helper.
		/// </summary>
		internal void CopyBrushFrom(BackgroundBrushProvider provider)
		{
			BackgroundBrushProviderExtension.Copy(BackBrushProvider, provider);
		}

		[C1Description("Style.BackColor", "Gets or sets the Color used to paint the background.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Color BackColor
		{
			// With a brush provider attached, its back color wins over the stored BackColor
			// property.
			get
			{
				if (BackBrushProvider != null)
				{
					return BackBrushProvider.BackColor;
				}
				return (Color)GetProperty("BackColor");
			}
			set
			{
				// The provider is dropped first so the plain color just stored is what the getter
				// returns.
				BackBrushProvider = null;
				SetProperty(value, "BackColor");
			}
		}

		/// <summary>
		/// Follows the designer's ShouldSerialize naming pattern: the value is written only when it
		/// differs from the default.
		/// </summary>
		protected bool ShouldSerializeBackColor()
		{
			return !IsDefaultProperty("BackColor");
		}

		protected void ResetBackColor()
		{
			ResetProperty("BackColor", Color.White);
		}

		[C1Description("Style.BorderColor", "Gets or sets the Color used to draw the border around the element.")]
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

		protected bool ShouldSerializeBorderColor()
		{
			return !IsDefaultProperty("BorderColor");
		}

		protected void ResetBorderColor()
		{
			ResetProperty("BorderColor", Color.Black);
		}

		/// <summary>
		/// Unset back color falls back to SystemColors.Window and unset border color to
		/// SystemColors.WindowFrame.
		/// </summary>
		protected override object OnGetUninitializedProperty(string name)
		{
			switch (name)
			{
				case "BackColor":
					return SystemColors.Window;
				case "BorderColor":
					return SystemColors.WindowFrame;
				default:
					return base.OnGetUninitializedProperty(name);
			}
		}
	}
}
