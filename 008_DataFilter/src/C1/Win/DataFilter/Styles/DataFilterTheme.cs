using System.ComponentModel;

using System.Drawing;
using C1.Framework;

using C1.Win.DataFilter.Localization;
using C1.Win.Themes;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Represents a collection of style tags for resetting section(s) of the theme.
	/// </summary>
	public class DataFilterTheme : BaseStyle
	{
		/// <summary>
		/// Every sub-style is created here, so the ShouldSerializeX and ResetX methods below can
		/// use them without null checks. Their setters are private, so these instances are the ones
		/// the theme keeps for its whole life.
		/// </summary>
		internal DataFilterTheme(DataFilterThemeProvider provider)
			: base(provider, null)
		{
			Root = "C1DataFilter\\C1DataFilter";
			Common = new DataFilterCommonStyle();
			Header = new DataFilterHeaderStyle();
			FilterCaption = new DataFilterCaptionStyle();
			Filter = new DataFilterFilterStyle();
			Editor = new DataFilterEditorStyle();
			Button = new DataFilterButtonStyle();
			CheckBox = new DataFilterCheckBoxStyle();
			ScrollBar = new DataFilterScrollBarStyle();
			RangeSlider = new DataFilterRangeSliderStyle();
			// These are only the initial values. CreateEmptyTheme later overwrites
			// FocusBorderColor with the button border constant and leaves ShowFocusBorder false.
			ShowFocusBorder = false;
			FocusBorderColor = Color.Transparent;
		}

		internal DataFilterThemeProvider GetThemeProvider()
		{
			// The constructor accepts only a DataFilterThemeProvider and passes it to the base,
			// which is why this downcast is expected to succeed.
			return (DataFilterThemeProvider)ThemeProvider;
		}

		/// <summary>
		/// Gets or sets a value indicating whether a control should show the focus rectangle or not.
		/// </summary>
		[C1Description("DataFilterTheme.ShowFocusBorder", "The value indicating whether a control should show the focus rectangle or not.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual bool ShowFocusBorder
		{
			get
			{
				// This unboxes the stored value. The constructor always stores a bool under this
				// key before any caller can read it.
				return (bool)GetProperty("ShowFocusBorder");
			}
			set
			{
				SetProperty(value, "ShowFocusBorder");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="ShowFocusBorder"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeShowFocusBorder()
		{
			// The value is written only when it differs from the default, which keeps designer
			// output free of unchanged settings.
			return !IsDefaultProperty("ShowFocusBorder");
		}
		/// <summary>
		/// Resets <see cref="ShowFocusBorder"/> property.
		/// </summary>
		protected void ResetShowFocusBorder()
		{
			ResetProperty("ShowFocusBorder");
		}

		/// <summary>
		/// Gets or sets the color of the focus rectangle.
		/// </summary>
		[C1Description("DataFilterTheme.FocusBorderColor", "The color of the focus rectangle.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual System.Drawing.Color FocusBorderColor
		{
			get
			{
				// The constructor stores a Color under this key, so the unboxing cast matches the
				// stored type.
				return (System.Drawing.Color)GetProperty("FocusBorderColor");
			}
			set
			{
				SetProperty(value, "FocusBorderColor");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="FocusBorderColor"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeFocusBorderColor()
		{
			return !IsDefaultProperty("FocusBorderColor");
		}
		/// <summary>
		/// Resets <see cref="FocusBorderColor"/> property.
		/// </summary>
		protected void ResetFocusBorderColor()
		{
			ResetProperty("FocusBorderColor");
		}

		/// <summary>
		/// Gets DataFilterCommonStyle containing display attributes that determine the general appearance of the control on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.Common", "Gets DataFilterCommonStyle containing display attributes that determine the general appearance of the control on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterCommonStyle Common
		{
			get
			{
				return (DataFilterCommonStyle)GetProperty("Common");
			}
			// Only the constructor assigns this. Callers change the existing instance's members
			// and never replace it.
			private set
			{
				SetProperty(value, "Common");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Common"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeCommon()
		{
			// Because the property is serialized as Content, the decision depends on whether any
			// member of the sub-style was changed, not on which object it is.
			return !Common.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Common"/> property.
		/// </summary>
		protected void ResetCommon()
		{
			// This resets the existing instance in place. The private setter means the object
			// itself is never swapped.
			Common.Reset();
		}

		/// <summary>
		/// Gets DataFilterHeaderStyle containing display attributes that determine the general appearance of the control header on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.Header", "Gets DataFilterHeaderStyle containing display attributes that determine the general appearance of the control header on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterHeaderStyle Header
		{
			get
			{
				return (DataFilterHeaderStyle)GetProperty("Header");
			}
			private set
			{
				SetProperty(value, "Header");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Header"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeHeader()
		{
			// As with Common, this decision looks at the sub-style's own default state.
			return !Header.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Header"/> property.
		/// </summary>
		protected void ResetHeader()
		{
			// This resets in place, like ResetCommon. The header object stays the same instance.
			Header.Reset();
		}

		/// <summary>
		/// Gets DataFilterCaptionStyle containing display attributes that determine the general appearance of the filter captions on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.FilterCaption", "Gets DataFilterCaptionStyle containing display attributes that determine the general appearance of the filter captions on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterCaptionStyle FilterCaption
		{
			get
			{
				return (DataFilterCaptionStyle)GetProperty("FilterCaption");
			}
			private set
			{
				SetProperty(value, "FilterCaption");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="FilterCaption"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeFilterCaption()
		{
			return !FilterCaption.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="FilterCaption"/> property.
		/// </summary>
		protected void ResetFilterCaption()
		{
			FilterCaption.Reset();
		}

		/// <summary>
		/// Gets DataFilterFilterStyle containing display attributes that determine the general appearance of the filters on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.Filter", "Gets DataFilterFilterStyle containing display attributes that determine the general appearance of the filters on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterFilterStyle Filter
		{
			get
			{
				return (DataFilterFilterStyle)GetProperty("Filter");
			}
			private set
			{
				SetProperty(value, "Filter");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Filter"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeFilter()
		{
			return !Filter.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Filter"/> property.
		/// </summary>
		protected void ResetFilter()
		{
			Filter.Reset();
		}

		/// <summary>
		/// Gets DataFilterEditorStyle containing display attributes that determine the general appearance of the editors on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.Editor", "Gets DataFilterEditorStyle containing display attributes that determine the general appearance of the editors on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterEditorStyle Editor
		{
			get
			{
				return (DataFilterEditorStyle)GetProperty("Editor");
			}
			private set
			{
				SetProperty(value, "Editor");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Editor"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeEditor()
		{
			return !Editor.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Editor"/> property.
		/// </summary>
		protected void ResetEditor()
		{
			Editor.Reset();
		}

		/// <summary>
		/// Gets or sets DataFilterButtonStyle containing display attributes that determine the general appearance of buttons on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.Button", "Gets or sets DataFilterButtonStyle containing display attributes that determine the general appearance of buttons on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterButtonStyle Button
		{
			get
			{
				return (DataFilterButtonStyle)GetProperty("Button");
			}
			private set
			{
				SetProperty(value, "Button");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="Button"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeButton()
		{
			return !Button.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="Button"/> property.
		/// </summary>
		protected void ResetButton()
		{
			Button.Reset();
		}

		/// <summary>
		/// The <see cref="DataFilterRangeSliderStyle"/> that contains display attributes that define the appearance of the range sliders.
		/// </summary>
		[C1Description("DataFilterTheme.RangeSlider", "The DataFilterRangeSliderStyle that contains display attributes that define the appearance of the range sliders.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterRangeSliderStyle RangeSlider
		{
			get
			{
				return (DataFilterRangeSliderStyle)GetProperty("RangeSlider");
			}
			private set
			{
				// Only the constructor assigns this. CreateEmptyTheme then fills in BarColor and
				// Thumb on the same instance.
				SetProperty(value, "RangeSlider");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="RangeSlider"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeRangeSlider()
		{
			return !RangeSlider.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="RangeSlider"/> property.
		/// </summary>
		protected void ResetRangeSlider()
		{
			RangeSlider.Reset();
		}

		/// <summary>
		/// Gets or sets DataFilterCheckBoxStyle containing display attributes that determine the general appearance of the 
		/// check boxes on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.CheckBox", "Gets or sets DataFilterCheckBoxStyle containing display attributes that determine the general appearance of the  check boxes on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterCheckBoxStyle CheckBox
		{
			get
			{
				return (DataFilterCheckBoxStyle)GetProperty("CheckBox");
			}
			private set
			{
				SetProperty(value, "CheckBox");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="CheckBox"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeCheckBox()
		{
			return !CheckBox.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="CheckBox"/> property.
		/// </summary>
		protected void ResetCheckBox()
		{
			CheckBox.Reset();
		}

		/// <summary>
		/// Gets or sets DataFilterScrollBarStyle containing display attributes that determine the general appearance of the scroll bars on the screen.
		/// </summary>
		[C1Description("DataFilterTheme.ScrollBar", "Gets or sets DataFilterScrollBarStyle containing display attributes that determine the general appearance of the scroll bars on the screen.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFilterScrollBarStyle ScrollBar
		{
			get
			{
				return (DataFilterScrollBarStyle)GetProperty("ScrollBar");
			}
			private set
			{
				SetProperty(value, "ScrollBar");
			}
		}
		/// <summary>
		/// Checks whether to serialize <see cref="ScrollBar"/> property.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeScrollBar()
		{
			return !ScrollBar.IsDefault;
		}
		/// <summary>
		/// Resets <see cref="ScrollBar"/> property.
		/// </summary>
		protected void ResetScrollBar()
		{
			// This resets the existing ScrollBar instance in place, including its Buttons and
			// Thumb sub-styles, through Reset.
			ScrollBar.Reset();
		}
	}
}
