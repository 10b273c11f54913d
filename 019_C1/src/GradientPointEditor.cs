/*
 * Edits one color stop of a gradient rule as a row of three controls: a type drop-down, a number
 * text box and a color button. The Point property builds a GradientPoint from those controls on
 * each read and spreads one back across them on write. A change in any child raises
 * PropertyChanged with the name "Value". A change of type also re-evaluates which of the other two
 * controls are enabled. The typed getters return defaults whenever the control they read is hidden
 * or disabled.
 */
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The GradientPointEditor represent a editor of color point in a gradient rule.
/// </summary>
internal class GradientPointEditor : StyledRowPanel, INotifyPropertyChanged, IAccessibleItem, IDisposable
{
	/// <summary>
	/// Unscaled gap between children; the constructor scales it for DPI and uses it for both
	/// horizontal and vertical child spacing.
	/// </summary>
	private const int Spacing = 4;

	private string name;

	private AccessibleObject accessibleObject;

	private DropDownSplitButton<GradientPointType> typeSelector;

	private ValidatingTextBox valueBox;

	private ColorButton colorButton;

	/// <summary>
	/// Each get builds a new GradientPoint from the current state of the three child controls. The
	/// setter writes the type first because the value setter checks PointType to decide
	/// whether the text box gets the number or is cleared.
	/// </summary>
	public GradientPoint Point
	{
		get
		{
			return new GradientPoint(this.typeSelector.Value)
			{
				Value = PointValue,
				Color = PointColor
			};
		}
		set
		{
			PointType = value.Type;
			PointValue = value.Value;
			PointColor = value.Color;
		}
	}

	public GradientPointType PointType
	{
		get
		{
			return this.typeSelector.Value;
		}
		set
		{
			this.typeSelector.Value = value;
		}
	}

	/// <summary>
	/// MaxValue always reads as 1. Numeric and Percent parse the box text, but only while the box
	/// is visible and enabled. Any other type, or an unavailable box, reads as 0. Text that does
	/// not parse, such as "abc" under Percent, also gives 0, because TryParse sets result to 0 on
	/// failure.
	/// </summary>
	public float PointValue
	{
		get
		{
			float result = 0f;
			if (this.PointType == GradientPointType.MaxValue)
			{
				result = 1f;
			}
			else if (IsAvailable(this.valueBox))
			{
				if (this.PointType == GradientPointType.Percent || this.PointType == GradientPointType.Numeric)
				{
					float.TryParse(this.valueBox.Text, out result);
				}
			}
			return result;
		}
		set
		{
			// For types without a number the text is cleared even if the box is disabled. For
			// Numeric or Percent the number is written only when the box is available, so a
			// disabled box keeps its old text.
			if (this.PointType != GradientPointType.Percent && this.PointType != GradientPointType.Numeric)
			{
				this.valueBox.Text = string.Empty;
			}
			else if (IsAvailable(this.valueBox))
			{
				this.valueBox.Text = value.ToString();
			}
		}
	}

	public Color PointColor
	{
		get
		{
			// With the button hidden or disabled, for example while the type is NotSelected, the
			// color reads as Color.Empty and writes are dropped.
			if (!IsAvailable(this.colorButton))
			{
				return Color.Empty;
			}
			return this.colorButton.Value;
		}
		set
		{
			if (IsAvailable(this.colorButton))
			{
				this.colorButton.Value = value;
			}
		}
	}

	public PopupPlacement Placement
	{
		get
		{
			return this.typeSelector.ImageFactory;
		}
		set
		{
			this.typeSelector.ImageFactory = value;
		}
	}

	public ColorButton ColorPicker => this.colorButton;

	/// <summary>
	/// Create instance of <see cref="T:GradientPointEditor" />.
	/// </summary>
	/// <param name="sources">Element sources.</param>
	public GradientPointEditor(IEnumerable<KeyValuePair<GradientPointType, string>> sources)
	{
		// All three children get the same height and the same width.
		base.EqualizeHeights = true;
		base.EqualizeWidths = true;
		base.Style = new Style
		{
			ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSquareSize(Spacing)
		};
		this.typeSelector = new DropDownSplitButton<GradientPointType>
		{
			Width = 80,
			Name = "Type"
		};
		this.typeSelector.AddItems(sources);
		this.typeSelector.SelectedIndex = 0;
		this.valueBox = new ValidatingTextBox
		{
			Name = "Value"
		};
		this.colorButton = new ColorButton(IconExtensions.ToPathIcon(IconCatalog.Instance.FormatCaption, new Size(32, 20)))
		{
			Name = "Color"
		};
		// Handlers are attached after the first item is selected, so that initial selection does
		// not pass through OnPartChanged.
		this.typeSelector.ValueChanged += OnPartChanged;
		this.valueBox.EndEdit += OnPartChanged;
		this.colorButton.ValueChanged += OnPartChanged;
		((ArrayList)base.Children).Add(this.typeSelector);
		((ArrayList)base.Children).Add(this.valueBox);
		((ArrayList)base.Children).Add(this.colorButton);
		// Needed here because the initial selection did not raise OnPartChanged, so nothing else
		// would set the enabled state for the first type.
		UpdateEnabledState();
	}

	/// <summary>
	/// Returns the type to the first item and clears the text and color by writing the controls
	/// directly, so the availability checks in the typed setters are skipped.
	/// </summary>
	public void ResetHeights()
	{
		this.typeSelector.SelectedIndex = 0;
		this.valueBox.Text = string.Empty;
		this.colorButton.Value = Color.Empty;
	}

	/// <summary>
	/// The value box is on only for Numeric or Percent. The color button is on for every type
	/// except NotSelected.
	/// </summary>
	private void UpdateEnabledState()
	{
		this.valueBox.Enabled = (this.typeSelector.Value == GradientPointType.Numeric || this.typeSelector.Value == GradientPointType.Percent);
		this.colorButton.Enabled = (this.typeSelector.Value != GradientPointType.NotSelected);
	}

	/// <summary>
	/// Child margins are zeroed so that only the panel's ChildSpacing separates them. Panel padding
	/// comes from the split button margins when styles are given.
	/// </summary>
	public override void ApplyStyles(RulesManagerStyles styles)
	{
		base.ApplyStyles(styles);
		AdjustStyle(this.typeSelector.Style);
		AdjustStyle(this.valueBox.Style);
		AdjustStyle(this.colorButton.Style);
		if (styles != null)
		{
			base.Style.Padding = styles.Buttons.SplitButton.Margins;
		}
	}

	/// <summary>
	/// Returns the visible and enabled children in left-to-right order. For example, with type
	/// NotSelected only the type selector qualifies.
	/// </summary>
	public List<Element> DistributeWidths()
	{
		List<Element> list = new List<Element>();
		if (this.typeSelector.IsVisible && this.typeSelector.IsEnabled)
		{
			list.Add(this.typeSelector);
		}
		if (this.valueBox.IsVisible && this.valueBox.IsEnabled)
		{
			list.Add(this.valueBox);
		}
		if (this.colorButton.IsVisible && this.colorButton.IsEnabled)
		{
			list.Add(this.colorButton);
		}
		return list;
	}

	/// <summary>
	/// The base panel's inclusion check rejects only the color button.
	/// </summary>
	protected override bool IsChildIncluded(Element element)
	{
		return element != this.colorButton;
	}

	/// <summary>
	/// Zeroes margins on the base style and on each state variant that exists, so hover, press or
	/// disable does not shift the layout.
	/// </summary>
	private void AdjustStyle(Style style)
	{
		style.Margins = 0;
		if (style.Hot != null)
		{
			style.Hot.Margins = 0;
		}
		if (style.Pressed != null)
		{
			style.Pressed.Margins = 0;
		}
		if (style.HotPressed != null)
		{
			style.HotPressed.Margins = 0;
		}
		if (style.Disabled != null)
		{
			style.Disabled.Margins = 0;
		}
	}

	/// <summary>
	/// A control is available only when it is both visible and enabled.
	/// </summary>
	private bool IsAvailable(Element element)
	{
		if (element.IsVisible)
		{
			return element.IsEnabled;
		}
		return false;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// The event is raised before UpdateEnabledState runs. A listener that reads PointValue during
	/// a type change therefore still sees the old enabled state. For example, after switching from
	/// MaxValue to Numeric it gets 0 from the still-disabled box.
	/// </summary>
	private void OnPartChanged(object sender, EventArgs e)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(sender, new PropertyChangedEventArgs("Value"));
		}
		if (sender == this.typeSelector)
		{
			UpdateEnabledState();
		}
	}

	Element IAccessibleItem.OwnerElement => this;

	string IAccessibleItem.Description => string.Empty;

	void IAccessibleItem.Select()
	{
	}

	AccessibleRole IAccessibleItem.Role => AccessibleRole.Pane;

	/// <summary>
	/// A new list is built on each read, in visual order.
	/// </summary>
	ArrayList IAccessibleItem.Children => new ArrayList
	{
		this.typeSelector,
		this.valueBox,
		this.colorButton
	};

	/// <summary>
	/// Created on first request and then reused.
	/// </summary>
	AccessibleObject IAccessibleItem.Accessible
	{
		get
		{
			if (accessibleObject == null)
			{
				accessibleObject = new TextBoxAccessibleObject(this);
			}
			return accessibleObject;
		}
	}

	/// <summary>
	/// Falls back to "GradientPoint" while unset or set to null.
	/// </summary>
	public string Name
	{
		get
		{
			return name ?? "GradientPoint";
		}
		set
		{
			name = value;
		}
	}

	string IAccessibleItem.Value
	{
		get
		{
			return string.Empty;
		}
		set
		{
		}
	}

	/// <summary>
	/// Marked Unavailable when the editor is either disabled or hidden.
	/// </summary>
	AccessibleStates IAccessibleItem.States
	{
		get
		{
			AccessibleStates result = AccessibleStates.None;
			if (!IsEnabled || !base.IsVisible)
			{
				result |= AccessibleStates.Unavailable;
			}
			return result;
		}
	}

	void IAccessibleItem.Activate()
	{
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Each child's handler is unhooked before that child is disposed.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.typeSelector != null)
			{
				this.typeSelector.ValueChanged -= OnPartChanged;
				this.typeSelector.Dispose();
			}
			if (this.valueBox != null)
			{
				this.valueBox.EndEdit -= OnPartChanged;
				this.valueBox.Dispose();
			}
			if (this.colorButton != null)
			{
				this.colorButton.ValueChanged -= OnPartChanged;
				this.colorButton.Dispose();
			}
		}
	}
}
