using System.Drawing;
using System.ComponentModel;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;

namespace C1.Win.ExpressionEditor.UI
{
	/// <summary>
	/// Contains style attributes of <see cref="Operands"/> object.
	/// </summary>
	public class OperandsStyle : BaseOperandsStyle
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		internal OperandsStyle()
			: base()
		{
			// These defaults must match the values passed by the Reset methods below, or a new
			// instance would serialize as changed.
			Padding = Framework.Thickness.Empty;
			Margins = Framework.Thickness.Empty;
			Border = Framework.Thickness.Empty;
			Corners = 0;

			// The scroll bar setter is private, so this instance is kept for the object's
			// lifetime.
			ScrollBar = new BaseScrollBarStyle();

			// Every sub-style is created here, since ApplyToStyle and the ShouldSerialize members
			// dereference them without null checks.
			Items = new ItemsOperandsStyle();
			Hot = new BaseOperandsStyle();
			Pressed = new BaseOperandsStyle();
			HotPressed = new BaseOperandsStyle();
		}

		/// <summary>
		/// Applies own values to the given style.
		/// </summary>
		/// <param name="dst">Recipient of style changes.</param>
		/// <returns></returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			// The base values are applied first so the margins and corners set here override them.
			base.ApplyToStyle(dst);

			// Margins are DPI-scaled; padding and border are not adjusted here.
			dst.Margins = DpiScaler.ScaleThickness(this.Margins);
			// The integer corner value is cast straight to C1.Framework.Corners, so it must be a
			// value that type accepts.
			dst.Corners = (C1.Framework.Corners)this.Corners;

			// Each state style is reused when the destination already has one, otherwise created,
			// before the state's values are applied.
			if (dst.Hot == null)
				dst.Hot = new Framework.Style();
			Hot.ApplyToStyle(dst.Hot);

			if (dst.Pressed == null)
				dst.Pressed = new Framework.Style();
			Pressed.ApplyToStyle(dst.Pressed);

			if (dst.HotPressed == null)
				dst.HotPressed = new Framework.Style();
			HotPressed.ApplyToStyle(dst.HotPressed);

			// Items is applied to the main destination so an ExpandCollapseImageStyle receives the
			// expand and collapse images; for any other destination this step changes nothing.
			this.Items.ApplyToStyle(dst);

			return true;
		}

		/// <summary>
		/// Gets or sets text font of element.
		/// </summary>
		[C1Description("Style.Font", "Gets or sets text font of element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Font Font
		{
			get { return (Font)this.GetProperty("Font"); }
			set { SetProperty((object)value, "Font"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeFont()
		{
			return !IsDefaultProperty("Font");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetFont()
		{
			// The reset value is the system default font, while the constructor leaves Font unset.
			ResetProperty("Font", SystemFonts.DefaultFont);
		}

		/// <summary>
		/// Gets or sets the thickness of the padding between the element edges and its content.
		/// </summary>
		[C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Framework.Thickness Padding
		{
			get { return (Framework.Thickness)this.GetProperty("Padding"); }
			set { SetProperty((object)value, "Padding"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializePadding()
		{
			return !IsDefaultProperty("Padding");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetPadding()
		{
			ResetProperty("Padding", Framework.Thickness.Empty);
		}

		/// <summary>
		/// Gets or sets the thickness of the margins around the element.
		/// </summary>
		[C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Framework.Thickness Margins
		{
			get { return (Framework.Thickness)this.GetProperty("Margins"); }
			set { SetProperty((object)value, "Margins"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeMargins()
		{
			return !IsDefaultProperty("Margins");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetMargins()
		{
			ResetProperty("Margins", Framework.Thickness.Empty);
		}

		/// <summary>
		/// Gets or sets the thickness of the border around the element.
		/// </summary>
		[C1Description("Style.Border", "Gets or sets the thickness of the border around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Framework.Thickness Border
		{
			get { return (Framework.Thickness)this.GetProperty("Border"); }
			set { SetProperty((object)value, "Border"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeBorder()
		{
			return !IsDefaultProperty("Border");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetBorder()
		{
			ResetProperty("Border", Framework.Thickness.Empty);
		}

		/// <summary>
		/// The radii of the element corners.
		/// </summary>
		[C1Description("Style.Corners", "The radii of the element corners.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual int Corners
		{
			get { return (int)this.GetProperty("Corners"); }
			set { this.SetProperty((object)value, "Corners"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected bool ShouldSerializeCorners()
		{
			return !this.IsDefaultProperty("Corners");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected void ResetCorners()
		{
			this.ResetProperty("Corners");
		}

		/// <summary>
		/// Gets or sets the style for items of operands items.
		/// </summary>
		[C1Description("Style.Items", "Gets or sets the style to be used for items of operands.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ItemsOperandsStyle Items
		{
			get { return (ItemsOperandsStyle)this.GetProperty("Items"); }
			set { this.SetProperty((object)value, "Items"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected bool ShouldSerializeItems()
		{
			// Serialized as content, so only changes inside the items style are written.
			return !Items.IsDefault;
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected void ResetItems()
		{
			Items.Reset();
		}

		/// <summary>
		/// Gets or sets the style to be used when the element is hot.
		/// </summary>
		[C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BaseOperandsStyle Hot
		{
			get { return (BaseOperandsStyle)this.GetProperty("Hot"); }
			set { this.SetProperty((object)value, "Hot"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeHot() { return !Hot.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetHot() { Hot.Reset(); }

		/// <summary>
		/// Gets or sets the style to be used when the element is pressed.
		/// </summary>
		[C1Description("Style.Pressed", "Gets or sets the style to be used when the element is pressed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BaseOperandsStyle Pressed
		{
			get { return (BaseOperandsStyle)this.GetProperty("Pressed"); }
			set { this.SetProperty((object)value, "Pressed"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializePressed() { return !Pressed.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetPressed() { Pressed.Reset(); }

		/// <summary>
		/// Gets or sets the style to be used when element is hot and pressed.
		/// </summary>
		[C1Description("OperandsStyle.HotPressed", "Gets or sets the style to be used when item is hot and pressed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BaseOperandsStyle HotPressed
		{
			get { return (BaseOperandsStyle)this.GetProperty("HotPressed"); }
			set { this.SetProperty((object)value, "HotPressed"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeHotPressed() { return !HotPressed.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetHotPressed() { HotPressed.Reset(); }

		/// <summary>
		/// Gets or sets BaseScrollBarStyle containing display attributes that determine the general appearance of the scroll bars on the screen.
		/// </summary>
		/// <value>The horizontal scroll bar style.</value>
		[C1Description("ExpressionEditorTheme.ScrollBar", "Gets or sets BaseScrollBarStyle containing display attributes that determine the general appearance of the scroll bars on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BaseScrollBarStyle ScrollBar
		{
			get { return ((BaseScrollBarStyle)this.GetProperty("ScrollBar")); }
			private set { SetProperty(value, "ScrollBar"); }
		}

		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected bool ShouldSerializeScrollBar()
		{
			return !((BaseScrollBarStyle)this.GetProperty("ScrollBar")).IsDefault;
		}
		/// <summary>
		/// Resets ScrollBar property.
		/// </summary>
		protected void ResetScrollbar()
		{
			((BaseScrollBarStyle)this.GetProperty("ScrollBar")).Reset();
		}
	}

	/// <summary>
	/// Represents the Operands style.
	/// </summary>
	public class BaseOperandsStyle : BaseItemStyle
	{
		/// <summary>
		/// Applies own values to the given style.
		/// </summary>
		/// <param name="dst">Recipient of style changes.</param>
		/// <returns></returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			base.ApplyToStyle(dst);
			// Operand entries never wrap their text, whatever the base style sets.
			dst.WordWrap = false;
			return true;
		}
	}
}
