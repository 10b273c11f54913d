using C1.Framework;
using C1.Win.Input.MultiSelect.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Input.Theme.MultiSelect
{
	/// <summary>
	/// Contains the visual settings of the drop down button element (on text boxes, mostly).
	/// </summary>
	public class DropDownButtonStyle : BaseDropDownButtonStyle
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DropDownButtonStyle"/> class.
		/// </summary>
		internal DropDownButtonStyle() : base()
		{
			// These values must agree with the Reset methods so that a new instance reports
			// IsDefault.
			Padding = Thickness.Empty;
			Margins = Thickness.Empty;
			Corners = 0;
			Width = 0;
			Image = null;
			// Each state gets its own instance so its values can differ from the normal state.
			Hot = new BaseDropDownButtonStyle();
			Pressed = new BaseDropDownButtonStyle();
			HotPressed = new BaseDropDownButtonStyle();
			Disabled = new BaseDropDownButtonStyle();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Converts the current style to a <see cref="C1.Win.Themes.BaseStyle" />.
		/// </summary>
		/// <param name="dst">The destination style.</param>
		/// <returns>Always <c>true</c>.</returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			// The normal state is written first; each state style below starts from the same
			// layout and then applies its own colours.
			this._ApplyCustomToStyle(dst);
			base.ApplyToStyle(dst);

			// A state Style is created only when missing; an existing one is updated in place.
			if (dst.Hot == null)
			{
				dst.Hot = new Framework.Style();
			}
			// The shared geometry and image are copied into the state before the state colours, so
			// a state can never change the button's size or shape.
			this._ApplyCustomToStyle(dst.Hot);
			Hot.ApplyToStyle(dst.Hot);

			if (dst.Pressed == null)
			{
				dst.Pressed = new Framework.Style();
			}
			this._ApplyCustomToStyle(dst.Pressed);
			Pressed.ApplyToStyle(dst.Pressed);

			if (dst.HotPressed == null)
			{
				dst.HotPressed = new Framework.Style();
			}
			this._ApplyCustomToStyle(dst.HotPressed);
			HotPressed.ApplyToStyle(dst.HotPressed);

			if (dst.Disabled == null)
			{
				dst.Disabled = new Framework.Style();
			}
			this._ApplyCustomToStyle(dst.Disabled);
			Disabled.ApplyToStyle(dst.Disabled);

			return true;
		}

		/// <summary>
		/// This copies only the layout and image, which the BaseDropDownButtonStyle states do not
		/// define.
		/// </summary>
		private  void _ApplyCustomToStyle(Framework.Style a)
		{
			// The single int radius is converted to the framework Corners type for all corners.
			a.Corners = (Corners)Corners;
			a.Padding = Padding;
			a.Margins = Margins;
			a.BackImage = Image;
		}
		#endregion

		#region Props
		/// <summary>
		/// The width of the drop down button
		/// </summary>
		[C1Description("Style.Width", "The width of the drop down button")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual int Width
		{
			get
			{
				// Zero is the default; how zero is interpreted as a width is decided outside this
				// class.
				return (int)GetProperty("Width");
			}
			set
			{
				SetProperty(value, "Width");
			}
		}

		internal bool ShouldSerializeWidth()
		{
			return !IsDefaultProperty("Width");
		}

		internal void ResetWidth()
		{
			// Resetting to 0 must match the value set in the constructor.
			ResetProperty("Width", 0);
		}

		/// <summary>
		/// Gets or sets the radii of the element corners.
		/// </summary>
		[C1Description("Style.Corners", "Gets or sets the radii of the element corners.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual int Corners
		{
			get
			{
				return (int)GetProperty("Corners");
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
			ResetProperty("Corners", 0);
		}

		/// <summary>
		/// Gets or sets the <see cref="Image"/> for the element.
		/// </summary>
		[C1Description("Style.Image", "Gets or sets the Image for the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Image Image
		{
			get
			{
				return (Image)GetProperty("Image");
			}
			set
			{
				SetProperty(value, "Image");
			}
		}

		internal bool ShouldSerializeImage()
		{
			return !IsDefaultProperty("Image");
		}

		internal void ResetImage()
		{
			// A null Image means no button glyph is set by this style.
			ResetProperty("Image", null);
		}

		/// <summary>
		/// Gets or sets the thickness of the padding between the element edges and its content.
		/// </summary>
		[C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Padding
		{
			get
			{
				return (Thickness)GetProperty("Padding");
			}
			set
			{
				SetProperty(value, "Padding");
			}
		}

		internal bool ShouldSerializePadding()
		{
			return !IsDefaultProperty("Padding");
		}

		internal void ResetPadding()
		{
			ResetProperty("Padding", Thickness.Empty);
		}

		/// <summary>
		/// Gets or sets the thickness of the margins around the element.
		/// </summary>
		[C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Margins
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

		internal bool ShouldSerializeMargins()
		{
			return !IsDefaultProperty("Margins");
		}

		internal void ResetMargins()
		{
			ResetProperty("Margins", Thickness.Empty);
		}

		/// <summary>
		/// Gets or sets the style to be used when the element is hot.
		/// </summary>
		[C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new BaseDropDownButtonStyle Hot
		{
			get
			{
				return (BaseDropDownButtonStyle)GetProperty("Hot");
			}
			set
			{
				SetProperty(value, "Hot");
			}
		}

		internal bool ShouldSerializeHot()
		{
			// The state styles are serialized as content, so only a state that holds non-default
			// values is written.
			return !Hot.IsDefault;
		}

		internal void ResetHot()
		{
			// Reset clears the values inside the existing state object rather than replacing the
			// object.
			Hot.Reset();
		}

		/// <summary>
		/// Gets or sets the style to be used when the element is pressed.
		/// </summary>
		[C1Description("Style.Pressed", "Gets or sets the style to be used when the element is pressed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new BaseDropDownButtonStyle Pressed
		{
			get
			{
				return (BaseDropDownButtonStyle)GetProperty("Pressed");
			}
			set
			{
				SetProperty(value, "Pressed");
			}
		}

		internal bool ShouldSerializePressed()
		{
			return !Pressed.IsDefault;
		}

		internal void ResetPressed()
		{
			Pressed.Reset();
		}

		/// <summary>
		/// Gets or sets the style to be used when the element is  hot and pressed.
		/// </summary>
		[C1Description("Style.HotPressed", "Gets or sets the style to be used when the element is  hot and pressed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new BaseDropDownButtonStyle HotPressed
		{
			get
			{
				return (BaseDropDownButtonStyle)GetProperty("HotPressed");
			}
			set
			{
				SetProperty(value, "HotPressed");
			}
		}

		internal bool ShouldSerializeHotPressed()
		{
			return !HotPressed.IsDefault;
		}

		internal void ResetHotPressed()
		{
			HotPressed.Reset();
		}

		/// <summary>
		/// Gets or sets the style to be used when the element is disabled.
		/// </summary>
		[C1Description("Style.Disabled", "Gets or sets the style to be used when the element is disabled.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new BaseDropDownButtonStyle Disabled
		{
			get
			{
				return (BaseDropDownButtonStyle)GetProperty("Disabled");
			}
			set
			{
				SetProperty(value, "Disabled");
			}
		}

		internal bool ShouldSerializeDisabled()
		{
			return !Disabled.IsDefault;
		}

		internal void ResetDisabled()
		{
			Disabled.Reset();
		}
		#endregion
	}
}
