/*
 * Defines the background, border and border color shared by element styles. Each is stored on the
 * wrapped framework style and judged against the abstract DefaultStyle that subclasses supply.
 * Each property has a ShouldSerialize/Reset pair that compares to, or copies from, that default,
 * and IsDefaultStyle is true only when none of the three differ. LoadFromSettings reads values
 * under SettingsPath with the default's values as fallbacks, CopyFromStyle takes them from a
 * framework style, and CopyFromBaseStyle copies the whole default into a named style.
 */
using System.ComponentModel;
using System.Drawing;
using C1.Framework;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Base class for styles that specify background and border properties directly for every element.
	/// </summary>
	public abstract class BasePropStyle : BaseStyle
	{
        /// <summary>
        /// Supplies the style whose values count as defaults. Every ShouldSerialize and Reset
        /// member here dereferences it, so it must be non-null when they are called.
        /// </summary>
        internal abstract BasePropStyle DefaultStyle
        {
            get;
        }

        internal BasePropStyle(string name) : base(name)
		{
		}

		internal BasePropStyle(C1.Framework.Style C1Style) : base(C1Style)
		{
		}

		internal BasePropStyle(C1.Framework.Style C1Style, string name) : base(C1Style, name)
		{
		}

		#region Public properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
		public virtual Color BackColor
		{
			get { return FrameworkStyle.BackColor; }
			set { FrameworkStyle.BackColor = value; }
		}
		internal bool ShouldSerializeBackColor()
		{
			return !this.BackColor.Equals(DefaultStyle.BackColor);
		}

		internal void ResetBackColor()
		{
			BackColor = DefaultStyle.BackColor;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
		public virtual Thickness Border
		{
			get { return FrameworkStyle.Border; }
			set { FrameworkStyle.Border = value; }
		}
		internal bool ShouldSerializeBorder()
		{
			return !this.Border.Equals(DefaultStyle.Border);
		}

		internal void ResetBorder()
		{
			Border = DefaultStyle.Border;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[C1Description("Style.BorderColor", "Gets or sets the System.Drawing.Color used to draw the border around the element.")]
		public virtual Color BorderColor
		{
			get { return FrameworkStyle.BorderColor; }
			set { FrameworkStyle.BorderColor = value; }
		}
		internal bool ShouldSerializeBorderColor()
		{
			return !this.BorderColor.Equals(DefaultStyle.BorderColor);
		}

		internal void ResetBorderColor()
		{
			BorderColor = DefaultStyle.BorderColor;
		}

		#endregion Public properties

		#region Internal methods

		/// <summary>
		/// When DefaultStyle is null, nothing is loaded and all current values stay. The base
		/// version is abstract, so there is no base call.
		/// </summary>
		internal override void LoadFromSettings(ThemeReader tp)
		{
            var p = DefaultStyle;
			if (p != null)
			{
				// Keys are SettingsPath plus \Border, \BorderColor and \Background, and the
				// default style's values are passed as fallbacks for the first two.
				Border = GetThickness(tp, SettingsPath + @"\Border", p.Border);
				BorderColor = tp.GetColor(SettingsPath + @"\BorderColor", p.BorderColor);
				// The background goes into the framework style's brush provider, not into
				// BackColor. If the entry matches no known background kind, LoadBackground leaves
				// the provider solid white.
				BaseStyle.LoadBackground(this.FrameworkStyle.BackBrushProvider, tp, SettingsPath + @"\Background");
			}
		}

		internal override void CopyFromStyle(C1.Framework.Style prototype)
		{
			// assign PropStyle-specific properties
			Border = prototype.Border;
			this.BackColor = prototype.BackColor;
			this.FrameworkStyle.BackBrush = prototype.BackBrush; // may be null
			BorderColor = prototype.BorderColor;
		}

		internal virtual bool IsDefaultStyle
		{
			get
			{
				return
                    !ShouldSerializeBackColor() &&
                    !ShouldSerializeBorder() &&
                    !ShouldSerializeBorderColor();
			}
		}

		internal virtual void CopyFromBaseStyle()
		{
			// A style with an empty Name returns without copying. A named style takes every
			// property from DefaultStyle's framework style through the virtual CopyFromStyle, so
			// subclass additions such as ForeColor are copied too.
			if (this.Name == "")
				return;
			CopyFromStyle(this.DefaultStyle.FrameworkStyle);
		}
		#endregion Internal methods

	}
}
