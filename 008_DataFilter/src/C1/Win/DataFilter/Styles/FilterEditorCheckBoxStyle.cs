using System.ComponentModel;
using System.Drawing.Design;

using C1.Framework;

using C1.Win.DataFilter.Localization;
using C1.Win.Themes;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	///	FilterEditorCheckBoxStyle class.
	/// </summary>
	public class FilterEditorCheckBoxStyle : BaseTextElementStyle
	{
		/// <summary>
		/// Glyph is created here so ShouldSerializeGlyph and ResetGlyph can use it without a null
		/// check.
		/// </summary>
		internal FilterEditorCheckBoxStyle()
		{
			Glyph = new FilterEditorCheckBoxGlyphStyle();
		}

		/// <summary>
		/// Gets style containing display attributes that determine the general appearance of the glyph on the screen.
		/// </summary>
		[C1Description("Style.Glyph", "Gets style containing display attributes that determine the general appearance of the glyph on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FilterEditorCheckBoxGlyphStyle Glyph
		{
			get
			{
				return (FilterEditorCheckBoxGlyphStyle)GetProperty("Glyph");
			}
			// Only code in this assembly can replace the glyph style. Outside callers change its
			// members instead.
			internal set
			{
				SetProperty(value, "Glyph");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Glyph"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeGlyph()
		{
			// Serialization depends on whether the glyph style or any of its nested state styles
			// was changed.
			return !Glyph.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Glyph"/> property.
		/// </summary>
		protected void ResetGlyph()
		{
			Glyph.Reset();
		}
	}

	/// <summary>
	///	FilterEditorCheckBoxGlyphStyle class.
	/// </summary>
	public class FilterEditorCheckBoxGlyphStyle : BaseC1FrameworkStyle
	{
		/// <summary>
		/// The constructor values (empty Padding and Margins, Small size) are the same ones the
		/// ResetX methods pass explicitly. Keep the two in step, or reset would lead to a different
		/// state than a new instance.
		/// </summary>
		internal FilterEditorCheckBoxGlyphStyle()
		{
			Padding = Thickness.Empty;
			Margins = Thickness.Empty;
			// The small glyph size set here is also the value ResetGlyphSize restores.
			this.GlyphSize = GlyphSize.Small;
			Checked = new FilterEditorCheckedGlyphStyle();
			Unchecked = new FilterEditorUncheckedGlyphStyle();
			Indeterminate = new FilterEditorIndeterminateGlyphStyle();
		}

		/// <summary>
		/// The size of the glyph.
		/// </summary>
		[C1Description("Style.GlyphSize", "The size of the glyph.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public GlyphSize GlyphSize
		{
			get
			{
				return (GlyphSize)GetProperty("GlyphSize");
			}
			set
			{
				SetProperty(value, "GlyphSize");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="GlyphSize"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeGlyphSize()
		{
			return !IsDefaultProperty("GlyphSize");
		}
		/// <summary>
		/// Resets <see cref="GlyphSize"/> property.
		/// </summary>
		protected void ResetGlyphSize()
		{
			// This reset value must stay equal to the value the constructor sets.
			ResetProperty("GlyphSize", GlyphSize.Small);
		}
				
		/// <summary>
		/// Gets or sets the thickness of the padding between the element
		/// edges and its content.
		/// </summary>
		[C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Thickness Padding
		{
			get
			{
				return (Thickness)GetProperty("Padding");
			}
			// Padding has an internal setter, while Margins below has a public one. Outside code
			// can change Margins but not Padding.
			internal set
			{
				SetProperty(value, "Padding");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Padding"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializePadding()
		{
			return !IsDefaultProperty("Padding");
		}
		/// <summary>
		/// Resets <see cref="Padding"/> property.
		/// </summary>
		protected void ResetPadding()
		{
			// Thickness.Empty must match the constructor's Padding value.
			ResetProperty("Padding", Thickness.Empty);
		}

		/// <summary>
		/// Gets or sets the thickness of the margins around the element.
		/// </summary>
		[C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Thickness Margins
		{
			get
			{
				return (Thickness)GetProperty("Margins");
			}
			set
			{
				SetProperty(value, "Margins");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Margins"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeMargins()
		{
			return !IsDefaultProperty("Margins");
		}
		/// <summary>
		/// Resets <see cref="Margins"/> property.
		/// </summary>
		protected void ResetMargins()
		{
			// Thickness.Empty must match the constructor's Margins value.
			ResetProperty("Margins", Thickness.Empty);
		}

		/// <summary>
		/// Gets style containing display attributes that determine the general appearance of check box on the screen in checked state.
		/// </summary>
		[C1Description("FilterEditorCheckBoxGlyphStyle.Checked", "Gets style containing display attributes that determine the general appearance of check box on the screen in checked state.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FilterEditorCheckedGlyphStyle Checked
		{
			get
			{
				return (FilterEditorCheckedGlyphStyle)GetProperty("Checked");
			}
			internal set
			{
				SetProperty(value, "Checked");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Checked"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeChecked()
		{
			// Each state style reports its own default status, including its Hot and Pressed
			// sub-styles.
			return !Checked.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Checked"/> property.
		/// </summary>
		protected void ResetChecked()
		{
			Checked.Reset();
		}

		/// <summary>
		/// Gets style containing display attributes that determine the general appearance of check box on the screen in unchecked state.
		/// </summary>
		[C1Description("FilterEditorCheckBoxGlyphStyle.Unchecked", "Gets style containing display attributes that determine the general appearance of check box on the screen in unchecked state.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FilterEditorUncheckedGlyphStyle Unchecked
		{
			get
			{
				return (FilterEditorUncheckedGlyphStyle)GetProperty("Unchecked");
			}
			internal set
			{
				SetProperty(value, "Unchecked");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Unchecked"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeUnchecked()
		{
			return !Unchecked.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Unchecked"/> property.
		/// </summary>
		protected void ResetUnchecked()
		{
			Unchecked.Reset();
		}

		/// <summary>
		/// Gets style containing display attributes that determine the general appearance of check box on the screen in Indeterminate state.
		/// </summary>
		[C1Description("FilterEditorCheckBoxGlyphStyle.Indeterminate", "Gets style containing display attributes that determine the general appearance of check box on the screen in Indeterminate state.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FilterEditorIndeterminateGlyphStyle Indeterminate
		{
			get
			{
				return (FilterEditorIndeterminateGlyphStyle)GetProperty("Indeterminate");
			}
			internal set
			{
				SetProperty(value, "Indeterminate");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Indeterminate"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeIndeterminate()
		{
			return !Indeterminate.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Indeterminate"/> property.
		/// </summary>
		protected void ResetIndeterminate()
		{
			Indeterminate.Reset();
		}
	}

	/// <summary>
	///	FilterEditorCheckedGlyphStyle class.
	/// </summary>
	public class FilterEditorCheckedGlyphStyle : BaseItemStyle
	{
		internal FilterEditorCheckedGlyphStyle()
		{
			// Hot and Pressed are filled with state-specific subclasses, which keeps the checked,
			// unchecked and indeterminate glyph states as distinct types.
			Hot = new FilterEditorCheckedGlyphHotStyle();
			Pressed = new FilterEditorCheckedGlyphPressedStyle();
		}
	}

	/// <summary>
	///	FilterEditorCheckedGlyphHotStyle class.
	/// </summary>
	public class FilterEditorCheckedGlyphHotStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorCheckedGlyphHotStyle"/> class.
		/// </summary>
		public FilterEditorCheckedGlyphHotStyle() { }
	}

	/// <summary>
	///	FilterEditorCheckedGlyphPressedStyle class.
	/// </summary>
	public class FilterEditorCheckedGlyphPressedStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorCheckedGlyphPressedStyle"/> class.
		/// </summary>
		public FilterEditorCheckedGlyphPressedStyle() { }
	}

	/// <summary>
	///	FilterEditorUncheckedGlyphStyle class.
	/// </summary>
	public class FilterEditorUncheckedGlyphStyle : BaseItemStyle
	{
		internal FilterEditorUncheckedGlyphStyle()
		{
			// This follows the same pattern as the checked glyph, using the unchecked subclasses.
			Hot = new FilterEditorUncheckedGlyphHotStyle();
			Pressed = new FilterEditorUncheckedGlyphPressedStyle();
		}
	}

	/// <summary>
	///	FilterEditorUncheckedGlyphHotStyle class.
	/// </summary>
	public class FilterEditorUncheckedGlyphHotStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorUncheckedGlyphHotStyle"/> class.
		/// </summary>
		public FilterEditorUncheckedGlyphHotStyle() { }
	}

	/// <summary>
	///	FilterEditorUncheckedGlyphPressedStyle class.
	/// </summary>
	public class FilterEditorUncheckedGlyphPressedStyle : BaseSubItemStyle
	{	
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorUncheckedGlyphPressedStyle"/> class.
		/// </summary>
		public FilterEditorUncheckedGlyphPressedStyle() { }
	}

	/// <summary>
	///	FilterEditorIndeterminateGlyphStyle class.
	/// </summary>
	public class FilterEditorIndeterminateGlyphStyle : BaseItemStyle
	{
		internal FilterEditorIndeterminateGlyphStyle()
		{
			// This follows the same pattern as the checked glyph, using the indeterminate
			// subclasses.
			Hot = new FilterEditorIndeterminateGlyphHotStyle();
			Pressed = new FilterEditorIndeterminateGlyphPressedStyle();
		}
	}
}
