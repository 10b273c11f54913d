namespace C1.Win.RulesManager.Styles
{
	/// <summary>
	/// Provides information about the style that determines the general appearance of the Form.
	/// </summary>
	public class FormStyle : C1.Win.Themes.BaseC1FrameworkStyle
	{
		#region ** constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="FormStyle"/> class.
		/// </summary>
		internal FormStyle()
		{
			// The constructor assigns every property through its setter so each key exists in the
			// property store before any getter casts it; an unset key would make the unboxing
			// casts in the getters fail.
			this.Padding = C1.Framework.Thickness.Empty;
			this.BackColor = System.Drawing.Color.Empty;
			this.BorderColor = System.Drawing.Color.Empty;
			// Line starts at zero thickness, so no separator lines are drawn until a theme or the
			// user sets a width.
			this.Line = 0;
			this.LineColor = System.Drawing.Color.Empty;
		}

		#endregion ** constructor

		#region ** methods

		/// <summary>
		/// Applies this style to a <see cref="T:C1.Framework.Style"/> instance.
		/// </summary>
		/// <param name="dst"> The <see cref="T:C1.Framework.Style"/> instance to apply style to. </param>
		/// <returns>False if <b>dst</b> is <b>null</b>, True otherwise.</returns>

		public override bool ApplyToStyle(C1.Framework.Style dst)
		{
			// A null target returns false before the base call, so nothing is applied and no
			// exception is raised.
			if (dst == null)
				return false;

			// The base call copies the shared properties first, and Padding is set after it so the
			// DPI-scaled value is the one left on dst.
			base.ApplyToStyle(dst);

			// Padding is stored unscaled and scaled to the current screen DPI only here, on every
			// apply, so the stored value must stay in logical units; scaling it before storing it
			// would double-scale the applied result.
			dst.Padding = DrawingHelpers.DpiScaling.ScaleThickness(this.Padding);
			return true;
		}

		#endregion ** methods
		#region ** properties

		/// <summary>
		/// Gets or sets the thickness of the padding between the element edges and its content.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public C1.Framework.Thickness Padding 
		{
			get
			{
				return ((C1.Framework.Thickness)(this.GetProperty("Padding")));
			}
			set
			{
				this.SetProperty(value, "Padding");
			}
		}

		/// <summary>
		/// The designer writes Padding only when it differs from its default, keeping generated
		/// code free of unchanged values.
		/// </summary>
		internal bool ShouldSerializePadding()
		{
			return !this.IsDefaultProperty("Padding");
		}

		/// <summary>
		/// Called by the designer's Reset command; it restores the stored default rather than
		/// assigning Empty directly.
		/// </summary>
		internal void ResetPadding()
		{
			this.ResetProperty("Padding");
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to paint the background.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public System.Drawing.Color BackColor 
		{
			get
			{
				// While a back brush provider is set, its colour takes precedence over the stored
				// BackColor, so the stored value can differ from what the getter reports.
				if (this.BackBrushProvider != null)
					return this.BackBrushProvider.BackColor;

				return ((System.Drawing.Color)(this.GetProperty("BackColor")));
			}
			set
			{
				// Clearing the brush provider before storing makes an explicit BackColor win;
				// otherwise the getter would keep returning the provider's colour and the
				// assignment would have no visible effect.
				this.BackBrushProvider = null;
				this.SetProperty(value, "BackColor");
			}
		}

		/// <summary>
		/// The check reads the stored property, not the getter, so a colour coming from a brush
		/// provider does not by itself cause serialization.
		/// </summary>
		internal bool ShouldSerializeBackColor()
		{
			return !this.IsDefaultProperty("BackColor");
		}

		internal void ResetBackColor()
		{
			this.ResetProperty("BackColor");
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to draw the border around the element.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.BorderColor", "Gets or sets the System.Drawing.Color used to draw the border around the element.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public virtual System.Drawing.Color BorderColor 
		{
			get
			{
				return ((System.Drawing.Color)(this.GetProperty("BorderColor")));
			}
			set
			{
				this.SetProperty(value, "BorderColor");
			}
		}

		internal bool ShouldSerializeBorderColor()
		{
			return !this.IsDefaultProperty("BorderColor");
		}

		internal void ResetBorderColor()
		{
			this.ResetProperty("BorderColor");
		}

		/// <summary>
		/// Gets or sets the thickness of the lines and separators.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.Line", "Gets or sets the thickness of the lines and separators.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public virtual int Line 
		{
			get
			{
				return ((int)(this.GetProperty("Line")));
			}
			set
			{
				this.SetProperty(value, "Line");
			}
		}

		internal bool ShouldSerializeLine()
		{
			return !this.IsDefaultProperty("Line");
		}

		internal void ResetLine()
		{
			this.ResetProperty("Line");
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to draw the lines and separators.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.LineColor", "Gets or sets the System.Drawing.Color used to draw the lines and separators.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public virtual System.Drawing.Color LineColor 
		{
			get
			{
				return ((System.Drawing.Color)(this.GetProperty("LineColor")));
			}
			set
			{
				this.SetProperty(value, "LineColor");
			}
		}

		internal bool ShouldSerializeLineColor()
		{
			return !this.IsDefaultProperty("LineColor");
		}

		internal void ResetLineColor()
		{
			this.ResetProperty("LineColor");
		}

		#endregion ** properties
	}

	/// <summary>
	/// Provides information about the style that determines the specific appearance of the StateElement in a particular state.
	/// </summary>
	public class StateElementStyle : C1.Win.Themes.BaseC1FrameworkStyle
	{
		#region ** constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="StateElementStyle"/> class.
		/// </summary>
		internal StateElementStyle()
		{
			// All three state colours start as Color.Empty, which leaves each state without its
			// own colour until one is assigned.
			this.ForeColor = System.Drawing.Color.Empty;
			this.BackColor = System.Drawing.Color.Empty;
			this.BorderColor = System.Drawing.Color.Empty;
		}

		#endregion ** constructor

		#region ** properties

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to paint the text.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public System.Drawing.Color ForeColor 
		{
			get
			{
				return ((System.Drawing.Color)(this.GetProperty("ForeColor")));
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
			this.ResetProperty("ForeColor");
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to paint the background.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public System.Drawing.Color BackColor 
		{
			get
			{
				// A brush provider, when present, overrides the stored BackColor.
				if (this.BackBrushProvider != null)
					return this.BackBrushProvider.BackColor;

				return ((System.Drawing.Color)(this.GetProperty("BackColor")));
			}
			set
			{
				// Same rule as the form style: an explicit BackColor drops any brush provider so
				// the getter returns the assigned colour.
				this.BackBrushProvider = null;
				this.SetProperty(value, "BackColor");
			}
		}

		internal bool ShouldSerializeBackColor()
		{
			return !this.IsDefaultProperty("BackColor");
		}

		internal void ResetBackColor()
		{
			this.ResetProperty("BackColor");
		}

		/// <summary>
		/// Gets or sets the System.Drawing.Color used to draw the border around the element.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.BorderColor", "Gets or sets the System.Drawing.Color used to draw the border around the element.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public virtual System.Drawing.Color BorderColor 
		{
			get
			{
				return ((System.Drawing.Color)(this.GetProperty("BorderColor")));
			}
			set
			{
				this.SetProperty(value, "BorderColor");
			}
		}

		internal bool ShouldSerializeBorderColor()
		{
			return !this.IsDefaultProperty("BorderColor");
		}

		internal void ResetBorderColor()
		{
			this.ResetProperty("BorderColor");
		}

		#endregion ** properties
	}

	/// <summary>
	/// Provides information about the style that determines the appearance of the ButtonElement.
	/// </summary>
	public class ButtonElementStyle : ClickableElementStyle
	{
		#region ** constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonElementStyle"/> class.
		/// </summary>
		internal ButtonElementStyle()
		{
			// Each of the four states gets its own instance, so changing one state's colours never
			// affects another state.
			this.Default = new StateElementStyle();
			this.Hot = new StateElementStyle();
			this.Pressed = new StateElementStyle();
			this.HotPressed = new StateElementStyle();
		}

		#endregion ** constructor

		#region ** properties

		/// <summary>
		/// Gets or sets text font of element.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.Font", "Gets or sets text font of element.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public System.Drawing.Font Font 
		{
			get
			{
				// Font has no initial value in this constructor, so what the getter returns before
				// a set depends on the property store's default.
				return ((System.Drawing.Font)(this.GetProperty("Font")));
			}
			set
			{
				this.SetProperty(value, "Font");
			}
		}

		internal bool ShouldSerializeFont()
		{
			return !this.IsDefaultProperty("Font");
		}

		internal void ResetFont()
		{
			this.ResetProperty("Font");
		}

		#endregion ** properties
	}

	/// <summary>
	/// Provides information about the style that determines the general appearance of the collection of ButtonElements.
	/// </summary>
	public class ButtonsStyle : C1.Win.Themes.BaseC1FrameworkStyle
	{
		#region ** constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonsStyle"/> class.
		/// </summary>
		internal ButtonsStyle()
		{
			// Every child style is created here so the getters and the ShouldSerialize and Reset
			// methods below can use them without null checks; assigning null to one of these
			// properties would make those methods throw.
			this.SplitButton = new ButtonElementStyle();
			this.AcceptButton = new ButtonElementStyle();
			this.CancelButton = new ButtonElementStyle();
			// ImageButton and CheckBox use ClickableElementStyle rather than ButtonElementStyle,
			// so they have no Font or per-state substyles of their own.
			this.ImageButton = new ClickableElementStyle();
			this.CheckBox = new ClickableElementStyle();
			this.AddRuleButton = new ButtonElementStyle();
			this.TabButton = new ButtonElementStyle();
		}

		#endregion ** constructor

		#region ** properties

		/// <summary>
		/// The ButtonElementStyle containing display attributes that determine the general appearance of the SplitButton elements on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.SplitButton", "The ButtonElementStyle containing display attributes that determine the general appearance of the SplitButton elements on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ButtonElementStyle SplitButton 
		{
			get
			{
				return ((ButtonElementStyle)(this.GetProperty("SplitButton")));
			}
			set
			{
				this.SetProperty(value, "SplitButton");
			}
		}

		internal bool ShouldSerializeSplitButton()
		{
			// Child styles are serialized as Content, so the decision depends on whether any value
			// inside the child differs from its default, not on the reference itself.
			return !this.SplitButton.IsDefault;
		}

		internal void ResetSplitButton()
		{
			// Reset clears the values inside the existing child style and keeps the same instance,
			// so references held elsewhere remain valid.
			this.SplitButton.Reset();
		}

		/// <summary>
		/// The ButtonElementStyle containing display attributes that determine the general appearance of the AcceptButton elements on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.ButtonElementStyle", "The ButtonElementStyle containing display attributes that determine the general appearance of the AcceptButton elements on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ButtonElementStyle AcceptButton 
		{
			get
			{
				return ((ButtonElementStyle)(this.GetProperty("AcceptButton")));
			}
			set
			{
				this.SetProperty(value, "AcceptButton");
			}
		}

		internal bool ShouldSerializeAcceptButton()
		{
			// Like the other buttons, AcceptButton is written out only when some value inside it
			// is not default.
			return !this.AcceptButton.IsDefault;
		}

		internal void ResetAcceptButton()
		{
			// Resets the existing AcceptButton style in place instead of replacing it.
			this.AcceptButton.Reset();
		}

		/// <summary>
		/// The ButtonElementStyle containing display attributes that determine the general appearance of the CancelButton elements on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.CancelButton", "The ButtonElementStyle containing display attributes that determine the general appearance of the CancelButton elements on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ButtonElementStyle CancelButton 
		{
			get
			{
				return ((ButtonElementStyle)(this.GetProperty("CancelButton")));
			}
			set
			{
				this.SetProperty(value, "CancelButton");
			}
		}

		internal bool ShouldSerializeCancelButton()
		{
			return !this.CancelButton.IsDefault;
		}

		internal void ResetCancelButton()
		{
			this.CancelButton.Reset();
		}

		/// <summary>
		/// The ClickableElementStyle containing display attributes that determine the general appearance of the ImageButton elements on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.ImageButton", "The ClickableElementStyle containing display attributes that determine the general appearance of the ImageButton elements on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ClickableElementStyle ImageButton 
		{
			get
			{
				return ((ClickableElementStyle)(this.GetProperty("ImageButton")));
			}
			set
			{
				this.SetProperty(value, "ImageButton");
			}
		}

		internal bool ShouldSerializeImageButton()
		{
			// ImageButton is serialized by content, only when it holds a non-default value.
			return !this.ImageButton.IsDefault;
		}

		internal void ResetImageButton()
		{
			this.ImageButton.Reset();
		}

		/// <summary>
		/// The ClickableElementStyle containing display attributes that determine the general appearance of the CheckBox elements on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.CheckBox", "The ClickableElementStyle containing display attributes that determine the general appearance of the CheckBox elements on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ClickableElementStyle CheckBox 
		{
			get
			{
				return ((ClickableElementStyle)(this.GetProperty("CheckBox")));
			}
			set
			{
				this.SetProperty(value, "CheckBox");
			}
		}

		internal bool ShouldSerializeCheckBox()
		{
			// CheckBox is serialized by content, only when it holds a non-default value.
			return !this.CheckBox.IsDefault;
		}

		internal void ResetCheckBox()
		{
			this.CheckBox.Reset();
		}

		/// <summary>
		/// The ButtonElementStyle containing display attributes that determine the general appearance of the AddRuleButton elements on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.AddRuleButton", "The ButtonElementStyle containing display attributes that determine the general appearance of the AddRuleButton elements on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ButtonElementStyle AddRuleButton 
		{
			get
			{
				return ((ButtonElementStyle)(this.GetProperty("AddRuleButton")));
			}
			set
			{
				this.SetProperty(value, "AddRuleButton");
			}
		}

		internal bool ShouldSerializeAddRuleButton()
		{
			return !this.AddRuleButton.IsDefault;
		}

		internal void ResetAddRuleButton()
		{
			this.AddRuleButton.Reset();
		}

		/// <summary>
		/// The ButtonElementStyle containing display attributes that determine the general appearance of the tab button on the screen.
		/// </summary>
		[C1.Win.RulesManager.Localization.C1Description("Style.TabButton", "The ButtonElementStyle containing display attributes that determine the general appearance of the tab button on the screen.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ButtonElementStyle TabButton 
		{
			get
			{
				return ((ButtonElementStyle)(this.GetProperty("TabButton")));
			}
			set
			{
				this.SetProperty(value, "TabButton");
			}
		}

		internal bool ShouldSerializeTabButton()
		{
			// TabButton follows the same content rule as the other child styles.
			return !this.TabButton.IsDefault;
		}

		internal void ResetTabButton()
		{
			this.TabButton.Reset();
		}

		#endregion ** properties
	}
}
