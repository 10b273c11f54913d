using System;
using System.ComponentModel;
using System.Drawing;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;

namespace C1.Win.ExpressionEditor.UI
{
	/// <summary>
	/// Contains style attributes for syntax classes in different languages.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SyntaxStyles : C1.Win.Themes.BaseStyle
	{
		/// <summary>
		/// Initializes new instance.
		/// </summary>
		internal SyntaxStyles()
		{
			// Red matches the default that ResetUnderline restores, so a fresh instance does not
			// serialize Underline.
			Underline = Color.Red;

			// Each syntax class gets its own SyntaxTextStyle so the ShouldSerialize and Reset
			// members below can dereference them without null checks.
			Operator = new SyntaxTextStyle();
			Function = new SyntaxTextStyle();
			Constant = new SyntaxTextStyle();
			Integer = new SyntaxTextStyle();
			String = new SyntaxTextStyle();
			Field = new SyntaxTextStyle();
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="prototype">The theme whose syntax styles are employed as the template on which to base the new instance.</param>
		public SyntaxStyles(ExpressionEditorTheme prototype)
			: this()
		{
			// Copy runs after the parameterless constructor has created every sub-style, so the
			// values of the prototype's syntax styles overwrite those defaults.
			this.Copy(prototype.SyntaxStyles);
		}

		/// <summary>
		/// Gets or sets error underline color.
		/// </summary>
		[C1Description("SyntaxStyle.Underline", "Gets or sets error underline color.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color Underline
		{
			get { return (Color)this.GetProperty("Underline"); }
			set { SetProperty((object)value, "Underline"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeUnderline()
		{
			// Compares against the stored default, so Underline is written by the designer only
			// after it has been changed from red.
			return !IsDefaultProperty("Underline");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetUnderline()
		{
			// The value passed here must stay equal to the one set in the constructor, or a reset
			// instance would look changed to the designer.
			ResetProperty("Underline", (Color)Color.Red);
		}

		/// <summary>
		/// Gets or sets operator style.
		/// </summary>
		[C1Description("SyntaxStyle.Operator", "Gets or sets operator style.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SyntaxTextStyle Operator
		{
			// Properties are kept in the base style's bag under their own name, so the key string
			// must match the property name used by ShouldSerialize and Reset.
			get { return (SyntaxTextStyle)this.GetProperty("Operator"); }
			set { SetProperty((object)value, "Operator"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeOperator() { return !Operator.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetOperator() { Operator.Reset(); }

		/// <summary>
		/// Gets or sets function style.
		/// </summary>
		[C1Description("SyntaxStyle.Function", "Gets or sets function style.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SyntaxTextStyle Function
		{
			get { return (SyntaxTextStyle)this.GetProperty("Function"); }
			set { SetProperty((object)value, "Function"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeFunction() { return !Function.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetFunction() { Function.Reset(); }

		/// <summary>
		/// Gets or sets constant style.
		/// </summary>
		[C1Description("SyntaxStyle.Constant", "Gets or sets constant style.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SyntaxTextStyle Constant
		{
			get { return (SyntaxTextStyle)this.GetProperty("Constant"); }
			set { SetProperty((object)value, "Constant"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeConstant() { return !Constant.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetConstant() { Constant.Reset(); }

		/// <summary>
		/// Gets or sets style of a numbers.
		/// </summary>
		[C1Description("SyntaxStyle.Integer", "Gets or sets style of a numbers.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SyntaxTextStyle Integer
		{
			get { return (SyntaxTextStyle)this.GetProperty("Integer"); }
			set { SetProperty((object)value, "Integer"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeInteger() { return !Integer.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetInteger() { Integer.Reset(); }

		/// <summary>
		/// Gets or sets string style.
		/// </summary>
		[C1Description("SyntaxStyle.String", "Gets or sets string style.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SyntaxTextStyle String
		{
			get { return (SyntaxTextStyle)this.GetProperty("String"); }
			set { SetProperty((object)value, "String"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeString() { return !String.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetString() { String.Reset(); }

		/// <summary>
		/// Gets or sets field style.
		/// </summary>
		[C1Description("SyntaxStyle.Field", "Gets or sets field style.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SyntaxTextStyle Field
		{
			get { return (SyntaxTextStyle)this.GetProperty("Field"); }
			set { SetProperty((object)value, "Field"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeField() { return !Field.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetField() { Field.Reset(); }
	}

	/// <summary>
	/// Represents the SyntaxStyle theme.
	/// </summary>
	public class SyntaxTextStyle : BaseStyle
	{
		/// <summary>
		/// Get a default instance.
		/// </summary>
		[C1Description("SyntaxTextStyle.Empty", "Gets empty SyntaxTextStyle object.")]
		[StyledPropertyCollection.ExcludeFromStyledProperty]
		public static SyntaxTextStyle Empty { get; } = new SyntaxTextStyle() { ForeColor = Color.Empty, BackColor = Color.Empty };

		/// <summary>
		/// Black text with an empty background is the default that ResetForeColor and
		/// ResetBackColor restore; the static Empty instance overrides both to Color.Empty.
		/// </summary>
		internal SyntaxTextStyle()
		{
			ForeColor = Color.Black;
			BackColor = Color.Empty;
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to paint the text.
		/// </summary>
		[C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ForeColor
		{
			get { return (Color)this.GetProperty("ForeColor"); }
			set { this.SetProperty((object)value, "ForeColor"); }
		}
        /// <summary>
        /// Do not use, needed for serialization.
        /// </summary>
        internal bool ShouldSerializeForeColor()
		{
			return !IsDefaultProperty("ForeColor");
		}
        /// <summary>
        /// Do not use, needed for serialization.
        /// </summary>
        internal void ResetForeColor()
		{
			// Black must match the constructor value so IsDefaultProperty agrees after a reset.
			ResetProperty("ForeColor", (Color)Color.Black);
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to paint the background.
		/// </summary>
		[C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BackColor
		{
			get
			{
				// While a brush provider is attached, its color takes precedence over the stored
				// BackColor.
				if (this.BackBrushProvider != null)
					return this.BackBrushProvider.BackColor;
				return (Color)this.GetProperty("BackColor");
			}
			set
			{
				// Assigning a plain color detaches the brush provider first, otherwise the getter
				// would keep returning the provider's color.
				this.BackBrushProvider = null;
				this.SetProperty((object)value, "BackColor");
			}
		}
        /// <summary>
        /// Do not use, needed for serialization.
        /// </summary>
        internal bool ShouldSerializeBackColor()
		{
			return !IsDefaultProperty("BackColor");
		}
        /// <summary>
        /// Do not use, needed for serialization.
        /// </summary>
        internal void ResetBackColor()
		{
			// Color.Empty must match the constructor value so IsDefaultProperty agrees after a
			// reset.
			ResetProperty("BackColor", (Color)Color.Empty);
		}
	}

	/// <summary>
	/// Represents style for tooltips in ExpressionEditor.
	/// </summary>
	public class TooltipStyle : BaseTextStyle
	{
		/// <summary>
		/// This property is not used in Tooltip.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Framework.Thickness Margins
		{
			// Passes through to the base value; the property is only overridden to hide it from
			// the property grid and from serialization.
			get { return base.Margins; }
			set{ base.Margins = value; }
		}
	}

	/// <summary>
	/// Represents style for description of any element in ExpressionEditor.
	/// </summary>
	public class DescriptionStyle : BaseTextStyle
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		internal DescriptionStyle()
			: base()
		{
			// The scroll bar style is created once here; the setter is private, so this instance
			// is kept for the object's lifetime and only its contents are serialized.
			this.ScrollBar = new BaseScrollBarStyle();
		}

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
			// Serialized as content, so only a change inside the scroll bar style makes the
			// designer write it.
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
	/// Represents style for panels in ExpressionEditor.
	/// </summary>
	public class ExpressionEditorPanelTheme : C1.Win.Themes.BaseStyle
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="provider">theme provider</param>
		internal ExpressionEditorPanelTheme(ExpressionEditorPanelThemeProvider provider)
			: base(provider, null, Array.Empty<StyledPropertyInfo>())
		{
			// Root is assigned before the sub-styles are created, which keeps them under the same
			// location for this panel theme.
			Root = @"LanmeTia\LanmeTiaPanelStyles";

			// All four sub-styles must exist before any ShouldSerialize or Reset member below
			// runs, since those dereference them directly.
			ImageButton = new ImageButtonStyle();
			ButtonPanel = new ButtonPanelStyle();
			Description = new DescriptionStyle();
			Operands = new OperandsStyle();
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="prototype">The style that is employed as the template on which to base the new instance.</param>
		public ExpressionEditorPanelTheme(ExpressionEditorPanelTheme prototype)
			: this((ExpressionEditorPanelThemeProvider)prototype.ThemeProvider)
		{
			// The provider comes from the prototype, so the new instance shares it; Copy then
			// takes over the prototype's values.
			Copy(prototype);
		}

		/// <summary>
		/// Gets style contains display attributes that determine the appearance of ImageButton on the screen.
		/// </summary>
		[C1Description("ExpressionEditorTheme.ImageButton", "Gets style contains display attributes that determine the appearance of ImageButton on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageButtonStyle ImageButton
		{
			get { return (ImageButtonStyle)GetProperty("ImageButton"); }
			set { SetProperty((object)value, "ImageButton"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeImageButton() { return !ImageButton.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetImageButton() { ImageButton.Reset(); }

		/// <summary>
		/// Gets or sets style contains display attributes that determine the appearance of button panel element on the screen.
		/// </summary>
		[C1Description("ExpressionEditorTheme.ButtonPanel", "Gets or sets style contains display attributes that determine the appearance of button panel element on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ButtonPanelStyle ButtonPanel
		{
			get { return (ButtonPanelStyle)GetProperty("ButtonPanel"); }
			set { SetProperty((object)value, "ButtonPanel"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeButtonPanel() { return !ButtonPanel.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetButtonPanel() { ButtonPanel.Reset(); }

		/// <summary>
		/// Gets or sets style contains display attributes that determine the appearance of description element on the screen.
		/// </summary>
		[C1Description("ExpressionEditorTheme.Description", "Gets or sets style contains display attributes that determine the appearance of description element on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DescriptionStyle Description
		{
			get { return (DescriptionStyle)GetProperty("Description"); }
			set { SetProperty((object)value, "Description"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeDescription() { return !Description.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetDescription() { Description.Reset(); }

		/// <summary>
		/// Gets or sets style contains display attributes that determine the appearance of operands panel element on the screen.
		/// </summary>
		[C1Description("ExpressionEditorTheme.Operands", "Gets or sets style contains display attributes that determine the appearance of operands panel element on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OperandsStyle Operands
		{
			get { return (OperandsStyle)GetProperty("Operands"); }
			set { SetProperty((object)value, "Operands"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeOperands() { return !Operands.IsDefault; }
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetOperands() { Operands.Reset(); }
	}

	/// <summary>
	/// Represents style for ImageButton in ExpressionEditor.
	/// </summary>
	public class ImageButtonStyle : BaseImageButtonStyle
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		internal ImageButtonStyle()
			: base()
		{
			// These defaults must stay in step with ResetPadding, ResetMargins and ResetBorder
			// below, e.g. a 1-pixel border on each side.
			Padding = Framework.Thickness.Empty;
			Margins = Framework.Thickness.Empty;
			Border = new Framework.Thickness(1);
			Corners = 1;

			// Hot and Pressed start as plain BaseImageButtonStyle instances so ApplyToStyle can
			// call them without null checks.
			Hot = new BaseImageButtonStyle();
			Pressed = new BaseImageButtonStyle();
		}

		/// <summary>
		/// Applies own values to the given style.
		/// </summary>
		/// <param name="dst">Recipient of style changes.</param>
		/// <returns></returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			// The base values are applied first so the padding, margins and border set below win
			// over anything the base writes.
			base.ApplyToStyle(dst);

			// Margins are DPI-scaled once and reused for all three states; padding and border are
			// copied unscaled.
			Framework.Thickness margin = DpiScaler.ScaleThickness(this.Margins);
			dst.Padding = this.Padding;
			dst.Margins = margin;
			dst.Border = this.Border;

			// Created lazily so a destination that already has a hot style keeps it and only
			// receives these values.
			if (dst.Hot == null)
				dst.Hot = new Framework.Style();
			// The state's own style is applied first, then the shared geometry is forced so hot
			// and normal buttons keep the same size.
			Hot.ApplyToStyle(dst.Hot);
			dst.Hot.Padding = this.Padding;
			dst.Hot.Margins = margin;
			dst.Hot.Border = this.Border;

			// Same pattern as Hot: reuse or create, apply the pressed style, then force the shared
			// geometry.
			if (dst.Pressed == null)
				dst.Pressed = new Framework.Style();
			Pressed.ApplyToStyle(dst.Pressed);
			dst.Pressed.Padding = this.Padding;
			dst.Pressed.Margins = margin;
			dst.Pressed.Border = this.Border;

			return true;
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
			// A new 1-pixel thickness is the default, matching the constructor.
			ResetProperty("Border", new Framework.Thickness(1));
		}

		/// <summary>
		/// The radii of the element corners.
		/// </summary>
		[C1Description("Style.Corners", "The radii of the element corners.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual int Corners
		{
			get { return (int) this.GetProperty("Corners"); }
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
			// No explicit default is passed, unlike the other resets in this class.
			this.ResetProperty("Corners");
		}

		/// <summary>
		/// Gets or sets the style to be used when the element is hot.
		/// </summary>
		[C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BaseImageButtonStyle Hot
		{
			get { return (BaseImageButtonStyle)this.GetProperty("Hot"); }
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
		public BaseImageButtonStyle Pressed
		{
			get { return (BaseImageButtonStyle)this.GetProperty("Pressed"); }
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
	}

	/// <summary>
	/// Represents the image button style.
	/// </summary>
	public class BaseImageButtonStyle : BaseItemStyle
	{
		/// <summary>
		/// Applies own values to the given style.
		/// </summary>
		/// <param name="dst">Recipient of style changes.</param>
		/// <returns></returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			base.ApplyToStyle(dst);
			// Image buttons never wrap their text, whatever the base style sets.
			dst.WordWrap = false;
			return true;
		}
	}

	/// <summary>
	/// Represents style for ButtonPanel in ExpressionEditor.
	/// </summary>
	public class ButtonPanelStyle : BasePropStyle
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		internal ButtonPanelStyle()
			: base()
		{
			// Uses the alignment type's default value, which ResetHorizontalAlignment also
			// restores.
			HorizontalAlignment = default(Framework.Alignment);
			Corners = 1;
		}

		/// <summary>
		/// Applies own values to the given style.
		/// </summary>
		/// <param name="dst">Recipient of style changes.</param>
		/// <returns></returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			base.ApplyToStyle(dst);

			// A 10-pixel horizontal gap between child buttons, DPI-scaled; at 150% scaling this
			// would be 15 pixels.
			dst.ChildSpacing = DpiScaler.ScaleSize(new Size(10, 0));
			return true;
		}

		/// <summary>
		/// Gets or sets how elements should be aligned in the horizontal direction.
		/// </summary>
		[C1Description("Style.HorizontalAlignment", "Gets or sets how elements should be aligned in the horizontal direction.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Framework.Alignment HorizontalAlignment
		{
			get { return (Framework.Alignment)this.GetProperty("HorizontalAlignment"); }
			set { SetProperty((object)value, "HorizontalAlignment"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal bool ShouldSerializeHorizontalAlignment()
		{
			return !IsDefaultProperty("HorizontalAlignment");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		internal void ResetHorizontalAlignment()
		{
			ResetProperty("HorizontalAlignment", default(Framework.Alignment));
		}
	}

	/// <summary>
	/// Contains style attributes of the object which contains <see cref="ItemsOperandsStyle"/>.
	/// </summary>
	public class ItemsOperandsStyle : BasePropStyle
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		internal ItemsOperandsStyle()
			: base()
		{
			// Items have square corners by default.
			Corners = 0;
		}

		/// <summary>
		/// Applies style attributes to the given <see cref="Framework.Style"/>.
		/// </summary>
		/// <param name="dst">Recipient of style changes.</param>
		/// <returns>If attributes applied - <c>true</c>, otherwise <c>false</c>.</returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			// Only a destination of type ExpandCollapseImageStyle receives the images; for any
			// other style nothing is applied, yet true is still returned.
			if (dst is ExpandCollapseImageStyle)
			{
				((ExpandCollapseImageStyle)dst).CollapseImage = Collapse;
				((ExpandCollapseImageStyle)dst).ExpandImage = Expand;
			}

			return true;
		}

		/// <summary>
		/// Gets or sets the Collapse image.
		/// </summary>
		[C1Description("Items.Collapse", "Image for Collapse button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Image Collapse
		{
			get { return (Image)this.GetProperty("Collapse"); }
			set { SetProperty((object)value, "Collapse"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected bool ShouldSerializeCollapse()
		{
			return !IsDefaultProperty("Collapse");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected void ResetCollapse()
		{
			ResetProperty("Collapse");
		}

		/// <summary>
		/// Gets or sets the Expand image.
		/// </summary>
		[C1Description("Items.Expand", "Image for Expand button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Image Expand
		{
			get { return (Image)this.GetProperty("Expand"); }
			set { SetProperty((object)value, "Expand"); }
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected bool ShouldSerializeExpand()
		{
			return !IsDefaultProperty("Expand");
		}
		/// <summary>
		/// Do not use, needed for serialization.
		/// </summary>
		protected void ResetExpand()
		{
			ResetProperty("Expand");
		}
	}
}
