/*
 * Extends the element layout style with a font and a text color, both kept in the named property
 * store and each paired with ShouldSerialize and Reset helpers for the designer.
 */
#region Using directives

using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;

using C1.Win.ExpressionEditor.Localization;
using SF = C1.Framework;

#endregion Using directives

namespace C1.Win.ExpressionEditor.UI
{
	/// <summary>
	/// Base class for styles of elements that show text
	/// </summary>
	public abstract class BaseTextStyle : BasePropStyle
	{
		#region ctors
		/// <summary>
		/// Creates new BaseTextStyle
		/// </summary>
		internal BaseTextStyle()
			: base()
		{
            // The base constructor has already set padding, margins, border and background, so
            // only the text color is added here; Font is left unset.
            ForeColor = Color.Black;
		}
		#endregion ctors			

		#region PropertyEditor properties
		/// <summary>
		/// Describes the typeface of a text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[C1Description("Style.Font", "Gets or sets text font of element.")]
		public virtual Font Font
		{
			get
			{
                // Unlike the other properties, Font gets no value in the constructor.
                return (Font)this.GetProperty("Font");
			}
			set
			{
				this.SetProperty(value, "Font");
			}
		}
		internal bool ShouldSerializeFont()
		{
			return !IsDefaultProperty("Font");
		}
		internal void ResetFont()
		{
            // Reset falls back to SystemFonts.DefaultFont, not to an empty value.
            ResetProperty("Font", SystemFonts.DefaultFont);
		}

	
		/// <summary>
		/// Describes the color used to paint characters
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
		public virtual Color ForeColor
		{
			get
			{
                return (Color)this.GetProperty("ForeColor");
			}
			set
			{
				this.SetProperty(value, "ForeColor");
			}
		}

		internal bool ShouldSerializeForeColor()
		{
			return !this.IsDefaultProperty("ForeColor");
		}
		internal void ResetForeColor()
		{
            // Black, the same value the constructor assigns.
            ResetProperty("ForeColor", Color.Black);
		}

		#endregion PropertyEditor properties
	} // class BaseTextStyle
}
