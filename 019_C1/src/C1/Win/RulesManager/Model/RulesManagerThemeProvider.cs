/*
 * Builds the default visual settings for a rules manager control from operating-system colors, and
 * provides the helpers that its model and editor use. The theme provider fills a fresh style tree
 * state by state and exposes the current and default themes through the theme-styles interface.
 * BaseNotifyPropertyChanged raises change notifications for its own properties and forwards those
 * of property values that notify in turn. FilterFormatter turns a condition type and operand text
 * into an expression string for one bracketed column, and parses such strings back.
 * ExpressionEditorDialog creates an expression editor form when first needed and reuses it, wiring
 * it to an engine adapter built from the owning rule engine.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Color = System.Drawing.Color;
using SystemColors = System.Drawing.SystemColors;
using Control = System.Windows.Forms.Control;
using C1.Win.ExpressionEditor;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;
using System.Windows.Forms;
using C1.Framework;


/// <summary>
/// Theme provider attached to one control; its only own logic is building the empty theme and
/// mapping the two interface styles onto the base class themes.
/// </summary>
internal class RulesManagerThemeProvider : BaseThemeProvider, IThemeStyles
{
    public RulesManagerThemeProvider(Control ctrl) : base(ctrl)
    {
	}

	/// <summary>
	/// Builds a new RulesManagerStyles tree and assigns spacing, borders, padding and colors
	/// section by section: common, rules, buttons, text boxes, strings and drop-downs. Colors come
	/// from SystemColors, so they follow the current Windows color settings, except the red border
	/// for invalid text boxes. States and properties not assigned here keep whatever
	/// RulesManagerStyles gives them.
	/// </summary>
	protected override BaseStyle CreateEmptyTheme()
	{
		// The style tree receives this provider, so every section below hangs off an object that
		// knows its provider.
		var theme = new RulesManagerStyles(this);

		var common = theme.Common;

		// Common spacing and padding use the same 4-unit step that most sections below repeat,
		// which keeps the layout on one grid.
		common.ChildSpacingHorz = 4;
		common.ChildSpacingVert = 4;
		common.Padding = 4;
		common.BorderColor = SystemColors.WindowFrame;
		common.Line = 1;
		common.LineColor = SystemColors.WindowFrame;
		
		var icons = common.Icons;

		// All four common icons are set to null here, so none of them carries an image from this
		// method.
		icons.UpArrow = null;
		icons.DownArrow = null;
		icons.Expand = null;
		icons.Delete = null;

		var rule = theme.Rules;

		rule.Border = 1;
		rule.Padding = 4;
		// Zero corner values for the format area and the toolbar of a rule.
		rule.FormatCorners = 0;
		rule.ToolbarCorners = 0;

		// Rule states share one pattern: text in ControlText and border in ControlDark in every
		// state, with a ControlLight background only in the hot, pressed and hot-pressed states.
		var stateDefault = rule.Default;
		stateDefault.ForeColor = SystemColors.ControlText;
		stateDefault.BorderColor = SystemColors.ControlDark;
		var stateHot = rule.Hot;
		stateHot.ForeColor = SystemColors.ControlText;
		stateHot.BackColor = SystemColors.ControlLight;
		stateHot.BorderColor = SystemColors.ControlDark;
		var statePressed = rule.Pressed;
		statePressed.ForeColor = SystemColors.ControlText;
		statePressed.BackColor = SystemColors.ControlLight;
		statePressed.BorderColor = SystemColors.ControlDark;
		var stateHotPressed = rule.HotPressed;
		stateHotPressed.ForeColor = SystemColors.ControlText;
		stateHotPressed.BackColor = SystemColors.ControlLight;
		stateHotPressed.BorderColor = SystemColors.ControlDark;

		// The rule glyph is dimmed (ControlDark) by default and switches to ControlText with a
		// ControlLight border when hot or pressed.
		rule.Glyph.Default.ForeColor = SystemColors.ControlDark;
		var glyphHot = rule.Glyph.Hot;
		glyphHot.ForeColor = SystemColors.ControlText;
		glyphHot.BorderColor = SystemColors.ControlLight;
		var glyphPressed = rule.Glyph.Pressed;
		glyphPressed.ForeColor = SystemColors.ControlText;
		glyphPressed.BorderColor = SystemColors.ControlLight;
		var glyphHotPressed = rule.Glyph.HotPressed;
		glyphHotPressed.ForeColor = SystemColors.ControlText;
		glyphHotPressed.BorderColor = SystemColors.ControlLight;

		var buttons = theme.Buttons;

		// The add-rule button sets no border width here; in its active states the border and
		// background are both ControlLight, so the border blends into the fill.
		var addRule = buttons.AddRuleButton;

		addRule.Padding = 4;
		var addHot = addRule.Hot;
		addHot.ForeColor = SystemColors.ControlText;
		addHot.BackColor = SystemColors.ControlLight;
		addHot.BorderColor = SystemColors.ControlLight;
		var addPressed = addRule.Pressed;
		addPressed.ForeColor = SystemColors.ControlText;
		addPressed.BackColor = SystemColors.ControlLight;
		addPressed.BorderColor = SystemColors.ControlLight;
		var addHotPressed = addRule.HotPressed;
		addHotPressed.ForeColor = SystemColors.ControlText;
		addHotPressed.BackColor = SystemColors.ControlLight;
		addHotPressed.BorderColor = SystemColors.ControlLight;
		addRule.Default.ForeColor = SystemColors.ControlText;

		// The accept button differs from the cancel button only in its default border, Highlight
		// instead of ControlDark; their hot and pressed states are identical.
		var ok  = buttons.AcceptButton;
		
		ok.Border = 1;
		ok.Padding = 4;
		var okDefault = ok.Default;
		okDefault.ForeColor = SystemColors.ControlText;
		okDefault.BackColor = SystemColors.ControlLight;
		okDefault.BorderColor = SystemColors.Highlight;
		var okHot = ok.Hot;
		okHot.ForeColor = SystemColors.ControlText;
		okHot.BackColor = SystemColors.GradientInactiveCaption;
		okHot.BorderColor = SystemColors.Highlight;
		var okPressed = ok.Pressed;
		okPressed.ForeColor = SystemColors.ControlText;
		okPressed.BackColor = SystemColors.GradientActiveCaption;
		okPressed.BorderColor = SystemColors.HotTrack;
		var okHotPressed = ok.HotPressed;
		okHotPressed.ForeColor = SystemColors.ControlText;
		okHotPressed.BackColor = SystemColors.GradientActiveCaption;
		okHotPressed.BorderColor = SystemColors.HotTrack;

		var cancel = buttons.CancelButton;

		cancel.Border = 1;
		cancel.Padding = 4;
		var cancelDefault = cancel.Default;
		cancelDefault.ForeColor = SystemColors.ControlText;
		cancelDefault.BackColor = SystemColors.ControlLight;
		cancelDefault.BorderColor = SystemColors.ControlDark;
		var cancelHot = cancel.Hot;
		cancelHot.ForeColor = SystemColors.ControlText;
		cancelHot.BackColor = SystemColors.GradientInactiveCaption;
		cancelHot.BorderColor = SystemColors.Highlight;
		var cancelPressed = cancel.Pressed;
		cancelPressed.ForeColor = SystemColors.ControlText;
		cancelPressed.BackColor = SystemColors.GradientActiveCaption;
		cancelPressed.BorderColor = SystemColors.HotTrack;
		var cancelHotPressed = cancel.HotPressed;
		cancelHotPressed.ForeColor = SystemColors.ControlText;
		cancelHotPressed.BackColor = SystemColors.GradientActiveCaption;
		cancelHotPressed.BorderColor = SystemColors.HotTrack;

		// The split button follows the same state colors as a rule, with a 1-unit border and
		// 4-unit padding.
		var splitButton = buttons.SplitButton;

		splitButton.Border = 1;
		splitButton.Padding = 4;
		var splitButtonDefault = splitButton.Default;
		splitButtonDefault.ForeColor = SystemColors.ControlText;
		splitButtonDefault.BorderColor = SystemColors.ControlDark;
		var splitButtonHot = splitButton.Hot;
		splitButtonHot.ForeColor = SystemColors.ControlText;
		splitButtonHot.BackColor = SystemColors.ControlLight;
		splitButtonHot.BorderColor = SystemColors.ControlDark;
		var splitButtonPressed = splitButton.Pressed;
		splitButtonPressed.ForeColor = SystemColors.ControlText;
		splitButtonPressed.BackColor = SystemColors.ControlLight;
		splitButtonPressed.BorderColor = SystemColors.ControlDark;
		var splitButtonHotPressed = splitButton.HotPressed;
		splitButtonHotPressed.ForeColor = SystemColors.ControlText;
		splitButtonHotPressed.BackColor = SystemColors.ControlLight;
		splitButtonHotPressed.BorderColor = SystemColors.ControlDark;

		var imageButton = buttons.ImageButton;

		// The image button keeps a ControlDark glyph in its default and hot states and switches to
		// ControlText only when pressed.
		imageButton.Default.ForeColor = SystemColors.ControlDark;
		var imageButtonHot = imageButton.Hot;
		imageButtonHot.ForeColor = SystemColors.ControlDark;
		imageButtonHot.BackColor = SystemColors.ControlLight;
		imageButtonHot.BorderColor = SystemColors.ControlLight;
		var imageButtonPressed = imageButton.Pressed;
		imageButtonPressed.ForeColor = SystemColors.ControlText;
		imageButtonPressed.BackColor = SystemColors.ControlLight;
		imageButtonPressed.BorderColor = SystemColors.ControlLight;
		var imageButtonHotPressed = imageButton.HotPressed;
		imageButtonHotPressed.ForeColor = SystemColors.ControlText;
		imageButtonHotPressed.BackColor = SystemColors.ControlLight;
		imageButtonHotPressed.BorderColor = SystemColors.ControlLight;

		// Check box colors come from the Window color family rather than Control, matching the
		// text boxes below; only the default state uses WindowFrame as its foreground.
		var checkBox = buttons.CheckBox;
		
		checkBox.Border = 1;
		var checkBoxDefault = checkBox.Default;
		checkBoxDefault.ForeColor = SystemColors.WindowFrame;
		checkBoxDefault.BackColor = SystemColors.Window;
		checkBoxDefault.BorderColor = SystemColors.WindowFrame;
		var checkBoxHot = checkBox.Hot;
		checkBoxHot.ForeColor = SystemColors.WindowText;
		checkBoxHot.BackColor = SystemColors.Window;
		checkBoxHot.BorderColor = SystemColors.WindowFrame;
		var checkBoxPressed = checkBox.Pressed;
		checkBoxPressed.ForeColor = SystemColors.WindowText;
		checkBoxPressed.BackColor = SystemColors.Window;
		checkBoxPressed.BorderColor = SystemColors.WindowFrame;
		var checkBoxHotPressed = checkBox.HotPressed;
		checkBoxHotPressed.ForeColor = SystemColors.WindowText;
		checkBoxHotPressed.BackColor = SystemColors.Window;
		checkBoxHotPressed.BorderColor = SystemColors.WindowFrame;

		var tabButton = buttons.TabButton;

		// The tab button gets a Thickness border with one side at 1 and the rest at 0, and its
		// pressed states color that border with HotTrack.
		tabButton.Border = new Thickness(0, 0, 0, 1);
		tabButton.Padding = 4;
		tabButton.Margins = new Thickness(4, 4, 4, 0);
		tabButton.Default.ForeColor = SystemColors.ControlText;
		tabButton.Hot.ForeColor = SystemColors.HotTrack;
		var tabButtonPressed = tabButton.Pressed;
		tabButtonPressed.ForeColor = SystemColors.HotTrack;
		tabButtonPressed.BorderColor = SystemColors.HotTrack;
		var tabButtonHotPressed = tabButton.HotPressed;
		tabButtonHotPressed.ForeColor = SystemColors.HotTrack;
		tabButtonHotPressed.BorderColor = SystemColors.HotTrack;

		// Text boxes define six states; besides hot and selected, disabled uses GrayText on
		// Control, and invalid differs from normal only in its border.
		var textBoxes = theme.TextBoxes;

		textBoxes.Border = 1;
		textBoxes.Padding = 4;
		var textBoxesDefault = textBoxes.Default;
		textBoxesDefault.ForeColor = SystemColors.WindowText;
		textBoxesDefault.BackColor = SystemColors.Window;
		textBoxesDefault.BorderColor = SystemColors.ControlDark;
		var textBoxesHot = textBoxes.Hot;
		textBoxesHot.ForeColor = SystemColors.WindowText;
		textBoxesHot.BackColor = SystemColors.Window;
		textBoxesHot.BorderColor = SystemColors.WindowText;
		var selectedTextBoxes = textBoxes.Selected;
		selectedTextBoxes.ForeColor = SystemColors.WindowText;
		selectedTextBoxes.BackColor = SystemColors.Window;
		selectedTextBoxes.BorderColor = SystemColors.HotTrack;
		var textBoxesHotSelected = textBoxes.HotSelected;
		textBoxesHotSelected.ForeColor = SystemColors.WindowText;
		textBoxesHotSelected.BackColor = SystemColors.Window;
		textBoxesHotSelected.BorderColor = SystemColors.HotTrack;
		var disabled = textBoxes.Disabled;
		disabled.ForeColor = SystemColors.GrayText;
		disabled.BackColor = SystemColors.Control;
		disabled.BorderColor = SystemColors.ControlDark;
		var invalid = textBoxes.Invalid;
		invalid.ForeColor = SystemColors.WindowText;
		invalid.BackColor = SystemColors.Window;
		// Color.Red is the single fixed color in this theme; it does not follow system settings.
		invalid.BorderColor = Color.Red;

		// The small button inside a text box sets no background color, only foreground and border
		// per state.
		var textButton = theme.TextBoxes.Button;

		var textButtonDefault = textButton.Default;
		textButtonDefault.ForeColor = SystemColors.ControlDark;
		textButtonDefault.BorderColor = SystemColors.Control;
		var textButtonHot = textButton.Hot;
		textButtonHot.ForeColor = SystemColors.ControlText;
		textButtonHot.BorderColor = SystemColors.ControlLight;
		var textButtonPressed = textButton.Pressed;
		textButtonPressed.ForeColor = SystemColors.ControlText;
		textButtonPressed.BorderColor = SystemColors.ControlLight;
		var textButtonHotPressed = textButton.HotPressed;
		textButtonHotPressed.ForeColor = SystemColors.ControlText;
		textButtonHotPressed.BorderColor = SystemColors.ControlLight;

		var underline = theme.TextBoxes.Underline;

		var underlineDefault = underline.Default;
		// Underline width and indent are zero in the default state; the focused state changes only
		// the color, to HotTrack.
		underlineDefault.Width = 0;
		underlineDefault.Indent = 0;
		underlineDefault.Color = SystemColors.ControlDark;
		var underlineFocused = underline.Focused;
		underlineFocused.Color = SystemColors.HotTrack;

		var strings = theme.Strings;

		// Header strings get a full 1-unit ControlDark border and padding, while titles get
		// padding on one side only and labels use GrayText.
		var stringHeader = strings.Header;
		stringHeader.Padding = 4;
		stringHeader.Border = 1;
		stringHeader.BorderColor = SystemColors.ControlDark;
		stringHeader.ForeColor = SystemColors.ControlText;

		var stringTitles = strings.Titles;
		stringTitles.Padding = new Thickness(0, 4, 0, 0);
		stringTitles.BorderColor = SystemColors.ControlDark;
		stringTitles.ForeColor = SystemColors.ControlText;

		var stringLabels = strings.Labels;
		stringLabels.BorderColor = SystemColors.ControlDark;
		stringLabels.ForeColor = SystemColors.GrayText;


		var dropDowns = theme.DropDowns;

		// Drop-down corners are zero, and both the form and the list draw 1-unit WindowFrame
		// lines.
		dropDowns.Corners = 0;

		var form = dropDowns.Form;

		form.BackColor = SystemColors.Control;
		form.BorderColor = SystemColors.WindowFrame;
		form.Padding = 4;
		form.Line = 1;
		form.LineColor = SystemColors.WindowFrame;


		var list = dropDowns.List;

		list.BackColor = SystemColors.Window;
		list.BorderColor = SystemColors.WindowFrame;
		list.Padding = 1;
		list.Line = 1;
		list.LineColor = SystemColors.WindowFrame;


		var item = list.Items;

		item.Border = 0;
		// List items have no border and uneven padding, with 20 units on one side and 4 on the
		// others.
		item.Padding = new Thickness(20, 4, 4, 4);
		item.Default.ForeColor = SystemColors.ControlText;

		var itemHot = item.Hot;
		itemHot.ForeColor = SystemColors.ControlText;
		itemHot.BackColor = SystemColors.ControlLight;
		itemHot.BorderColor = SystemColors.ControlLight;
		var itemPressed = item.Pressed;
		itemPressed.ForeColor = SystemColors.ControlText;
		itemPressed.BackColor = SystemColors.ControlLight;
		itemPressed.BorderColor = SystemColors.ControlLight;
		var itemHotPressed = item.HotPressed;
		itemHotPressed.ForeColor = SystemColors.ControlText;
		// Hot-pressed is the only item state that uses ControlDark for background and border; the
		// hot, pressed and selected states stay ControlLight.
		itemHotPressed.BackColor = SystemColors.ControlDark;
		itemHotPressed.BorderColor = SystemColors.ControlDark;
		var itemSelected = item.Selected;
		itemSelected.ForeColor = SystemColors.ControlText;
		itemSelected.BackColor = SystemColors.ControlLight;
		itemSelected.BorderColor = SystemColors.ControlLight;
		// The selected item sets a side accent in ControlLight with width 1 and zero indents.
		itemSelected.SideAccentColor = SystemColors.ControlLight;
		itemSelected.Width = 1;
		itemSelected.IndentX = 0;
		itemSelected.IndentY = 0;

		return theme;
	}

	/// <summary>
	/// The interface maps its normal style to the base class CurrentTheme and its hover style to
	/// DefaultTheme.
	/// </summary>
	BaseStyle IThemeStyles.NormalStyle => CurrentTheme;
	BaseStyle IThemeStyles.HoverStyle => DefaultTheme;
}
namespace C1.Win.RulesManager.Model
{
	/// <summary>
	/// Represents a class base implementation of a <see cref="INotifyPropertyChanged"/> interface.
	/// </summary>
	public abstract class BaseNotifyPropertyChanged : INotifyPropertyChanged
	{
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		[C1Description("BaseNotifyPropertyChanged.PropertyChanged", "Occurs when a property value changes.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sets a property value and raises <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
		/// <param name="prop">The property field to set the value.</param>
		/// <param name="value">The value to be set.</param>
		/// <param name="propertyName">The name of changed property.</param>
		/// <returns><c>True</c> if property value changed, <c>false</c> - otherwise.</returns>
		protected virtual bool SetProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
		{
			// object.Equals handles nulls on both sides and compares boxed value types by value,
			// so setting an equal value does nothing and returns false. For example, assigning 5
			// over 5 raises no event and leaves subscriptions unchanged.
			if (!object.Equals(prop, value))
			{
				// The old value is unhooked before the field is overwritten, because afterwards
				// the reference to it is gone; without this step the old object would keep
				// forwarding events into this instance.
				var notify1 = prop as INotifyPropertyChanged;
				this.DetachSourceHandler(notify1);
				prop = value;
				// The new value is hooked after assignment, so nested changes from it are
				// forwarded; a null or non-notifying value is skipped by the helpers.
				var notify2 = prop as INotifyPropertyChanged;
				this.SubscribePropertyChanged(notify2);
				// The event is raised last, when the field already holds the new value and the
				// subscriptions match it. propertyName is filled by the compiler with the calling
				// member's name when omitted.
				this.OnPropertyChanged(propertyName);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">The name of changed property.</param>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="args"> A <see cref="PropertyChangedEventArgs"/> that contains the event data.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			// Handlers are read through the null-conditional operator, so raising with no
			// subscribers does nothing.
			this.PropertyChanged?.Invoke(this, args);
		}

		private void SubscribePropertyChanged(INotifyPropertyChanged prop)
		{
			if (prop != null)
			{
				// Together with DetachSourceHandler this keeps at most one forwarding subscription
				// per stored value, since SetProperty removes the old one before adding the new
				// one.
				prop.PropertyChanged += this.Prop_PropertyChanged;
			}
		}

		/// <summary>
		/// Internal so that other code in the assembly can unhook this instance from a value it
		/// stores.
		/// </summary>
		internal void DetachSourceHandler(INotifyPropertyChanged prop)
		{
			if (prop != null)
			{
				prop.PropertyChanged -= this.Prop_PropertyChanged;
			}
		}

		private void Prop_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Nested notifications are re-raised with the original sender and arguments, so
			// listeners see the inner object as sender, not this instance.
			this.PropertyChanged?.Invoke(sender, e);
		}
	}
}
/// <summary>
/// Converts between a condition type plus operand text and an expression string that refers to one
/// column as "[name]". ColumnName must be assigned before Parse, because the bracketed form is
/// built only in its setter.
/// </summary>
internal class FilterFormatter
{
	private string _columnName;
	/// <summary>
	/// Cached "[" + name + "]" text used both to build and to search expressions.
	/// </summary>
	private string _bracketedName;

	public string ColumnName
	{
		get { return _columnName; }
		set
		{
			// The bracketed name is rebuilt only when the name actually changes; for "Price" it
			// becomes "[Price]".
			if (_columnName != value)
			{
				_columnName = value;
				_bracketedName = "[" + _columnName + "]";
			}
		}
	}

	/// <summary>
	/// value and value2 are inserted as given, with no quoting or escaping, so operand text must
	/// already be in expression syntax; value2 is used only by the two range types.
	/// </summary>
	public string ToExpression(ConditionType opsType, string value, string value2)
	{
		switch (opsType)
		{
			case ConditionType.IsNull:
				// IsNull and IsNotNull use the same templates that Parse compares against, which
				// keeps the two directions in step.
				return string.Format(IsNullTemplate, _bracketedName);
			case ConditionType.IsNotNull:
				return string.Format(IsNotNullTemplate, _bracketedName);
			case ConditionType.Contains:
				return string.Format("Contains({0},{1})", _bracketedName, value);
			case ConditionType.NotContains:
				// With column "A" and value x this yields "Contains([A],x)=false", the form Parse
				// detects through NotEndString.
				return string.Format("Contains({0},{1})=false", _bracketedName, value);
			case ConditionType.StartsWith:
				return string.Format("StartsWith({0},{1})", _bracketedName, value);
			case ConditionType.EndsWith:
				return string.Format("EndsWith({0},{1})", _bracketedName, value);
			case ConditionType.GreaterThan2:
				return string.Format("{0}>{1}", _bracketedName, value);
			case ConditionType.GreaterThanOrEqual2:
				return string.Format("{0}>={1}", _bracketedName, value);
			case ConditionType.LessThan2:
				return string.Format("{0}<{1}", _bracketedName, value);
			case ConditionType.LessThanOrEqual2:
				return string.Format("{0}<={1}", _bracketedName, value);
			case ConditionType.Equal2:
				return string.Format("{0}={1}", _bracketedName, value);
			case ConditionType.NotEqual2:
				return string.Format("{0}<>{1}", _bracketedName, value);
			case ConditionType.Between:
				// For column "A", 1 and 5 this gives "Iif([A]>=1,[A]<=5,false)"; Parse recognizes
				// it by the ",false)" ending.
				return string.Format("Iif({0}>={1},{0}<={2},false)", _bracketedName, value, value2);
		case ConditionType.NotBetween:
				// For column "A", 1 and 5 this gives "Iif([A]>=1,[A]>5,true)"; Parse recognizes it
				// by the ",true)" ending.
				return string.Format("Iif({0}>={1},{0}>{2},true)", _bracketedName, value, value2);
			case ConditionType.None2:
			default:
				// None2 and any unlisted type return the operand text unchanged as the whole
				// expression.
				return value;
		}
	}

	/// <summary>
	/// Reverses ToExpression by matching fixed text shapes. When no shape matches, the outputs keep
	/// their defaults: type None2, value the whole input and value2 empty, so unknown text comes
	/// back as a raw expression.
	/// </summary>
	public void Parse(string expr, out ConditionType opsType, out string value, out string value2)
	{
		opsType = ConditionType.None2;
		value = expr;
		value2 = "";
		if (string.IsNullOrEmpty(expr))
			return;
		string str = expr;
		// Text starting with '=' is left as a raw None2 expression without further checks.
		if (str[0] == '=')
			return;
		int num1 = 0;
		// All the shapes contain the bracketed name; text without it cannot be parsed into a
		// condition.
		int num2 = str.IndexOf(_bracketedName);
		if (num2 < 0)
			return;
		// The name at position 0 means a comparison such as "[A]>=10"; otherwise the text is tried
		// against the function forms below.
		if (num2 == num1)
		{
			num1 += _bracketedName.Length;
			if (num1 >= str.Length)
				return;
			// A character after the name other than '<', '=' or '>' matches no case, so the result
			// stays None2 with value equal to the input.
			switch (str[num1])
			{
				case '<':
					int num3;
					// The character after '<' decides between "<=", "<>" and "<"; for "[A]<>3"
					// num1 ends at 5 and value is "3".
					if ((num3 = num1 + 1) < str.Length)
					{
						switch (str[num3])
						{
							case '=':
								num1 = num3 + 1;
								opsType = ConditionType.LessThanOrEqual2;   // [值] */"<="
								break;
							case '>':
								num1 = num3 + 1;
								opsType = ConditionType.NotEqual2;   // [值] */"<>"
								break;
							default:
								num1 = num3;
								opsType = ConditionType.LessThan2;   // [值] */"<"
								break;
						}
						// An operator that ends the string produces an empty value instead of an
						// out-of-range Substring.
						value = num1 < str.Length ? str.Substring(num1) : "";
					}
					else
					{
						// "[A]<" ends right after '<', so it still parses as LessThan2 with an
						// empty operand.
						opsType = ConditionType.LessThan2;
						value = "";
					}
					break;
				case '=':
					opsType = ConditionType.Equal2;   // [值] */"="
					int num4;
					// For "[A]=7", num4 is 4 and value is "7"; for "[A]=" value is empty.
					value = (num4 = num1 + 1) < str.Length ? str.Substring(num4) : "";
					break;
				case '>':
					// num1 moves past '>' and then past an optional '='; for "[A]>=10" it ends at
					// 5 and value is "10".
					if ((num1 = num1 + 1) < str.Length)
					{
						if (str[num1] == '=')
						{
							++num1;
							opsType = ConditionType.GreaterThanOrEqual2;
						}
						else
							opsType = ConditionType.GreaterThan2;   // [值] */">"
						value = num1 < str.Length ? str.Substring(num1) : "";
					}
					else
					{
						opsType = ConditionType.GreaterThan2;
						value = "";
					}
					break;
			}
		}
		else if (expr == string.Format(IsNullTemplate, _bracketedName))
		{
			// Exact match with the IsNull template; any extra text, such as spaces, misses it.
			opsType = ConditionType.IsNull;
			value = "";
		}
		else if (expr == string.Format(IsNotNullTemplate, _bracketedName))
		{
			opsType = ConditionType.IsNotNull;
			value = "";
		}
		else
		{
			// The name must follow "Contains(" directly, so the bracketed name has to be the first
			// argument.
			if (expr.StartsWith(ContainsString) && num2 == num1 + ContainsString.Length)
			{
				// length holds the index of the last character, not the string length.
				int length = expr.Length - 1;
				if (expr[length] == ')')
				{
					// The +1 skips the comma after the name. For "Contains([A],x)", num1 is 9+3+1
					// = 13 and the last index is 14, so value is "x".
					num1 = num2 + _bracketedName.Length + 1;
					opsType = ConditionType.Contains;
					value = expr.Substring(num1, length - num1);
					return;
				}
				// A text that does not end in ')' is checked for the negated form; for
				// "Contains([A],x)=false" the operand ends 7 characters before the end, giving "x"
				// again.
				if (expr.EndsWith(NotEndString))
				{
					num1 = num2 + _bracketedName.Length + 1;
					length = expr.Length - NotEndString.Length;
					opsType = ConditionType.NotContains;
					value = expr.Substring(num1, length - num1);
					return;
				}
			}
			string str1 = "StartsWith(";
			// StartsWith and EndsWith reuse the Contains logic without a negated form; if the text
			// does not end in ')', parsing moves on to the later shapes.
			if (expr.StartsWith(str1) && num2 == num1 + str1.Length)
			{
				int length = expr.Length - 1;
				if (expr[length] == ')')
				{
					num1 = num2 + _bracketedName.Length + 1;
					opsType = ConditionType.StartsWith;
					value = expr.Substring(num1, length - num1);
					return;
				}
			}
			string str2 = "EndsWith(";
			if (expr.StartsWith(str2) && num2 == num1 + str2.Length)
			{
				int length = expr.Length - 1;
				if (expr[length] == ')')
				{
					num1 = num2 + _bracketedName.Length + 1;
					opsType = ConditionType.EndsWith;
					value = expr.Substring(num1, length - num1);
					return;
				}
			}
			string str3 = "Iif(";
			// num5 and num6 are the lengths of the operators after the first and second names: 2 and
			// 2 for ">=" and "<=" in Between, 2 and 1 for ">=" and ">" in NotBetween.
			if (expr.StartsWith(str3) && num2 == num1 + str3.Length)
			{
				// num3 stays -1 when neither range ending is found, which skips the operand
				// extraction and leaves the type None2.
				int num3 = -1;
				int num5 = 1;
				int num6 = 1;
				// Traced for "Iif([A]>=1,[A]<=5,false)": num2 is 4, num3 is 17, the first operand
				// starts at 9 and the second name is found at 11.
				if (expr.EndsWith(",false)"))
				{
					num5 = 2;
					num6 = 2;
					opsType = ConditionType.Between;
					num3 = expr.LastIndexOf(",false)");
				}
				else if (expr.EndsWith(",true)"))
				{
					opsType = ConditionType.NotBetween;
					num3 = expr.LastIndexOf(",true)");
					// Looks at the character after the '>' that follows the first name to tell
					// ">=" from ">".
					num5 = expr[num2 + _bracketedName.Length + 1] == '=' ? 2 : 1;
				}
				if (num3 > 0)
				{
					// Operand start is the name's start, plus the name's length, plus the operator
					// length held in num5.
					num1 = num2 + _bracketedName.Length + num5;
					int num4 = expr.IndexOf(_bracketedName, num1);
					if (num4 > 0)
					{
						// The -1 drops the comma before the second name; in the trace above
						// Substring(9, 1) gives "1", and then Substring(16, 1) gives "5".
						value = expr.Substring(num1, num4 - num1 - 1);
						num1 = num4 + _bracketedName.Length + num6;
						value2 = expr.Substring(num1, num3 - num1);
						return;
					}
					// Without a second bracketed name the text is treated as unparsed; value was
					// not yet reassigned here, so it still holds the whole input.
					opsType = ConditionType.None2;
				}
			}
		}
	}

	/// <summary>
	/// Instance fields shared by ToExpression and Parse; editing one template changes both the text
	/// that is produced and the text that is recognized.
	/// </summary>
	private string IsNullTemplate = "IsNull({0})";
	private string IsNotNullTemplate = "IsNull({0})=false";
	private string ContainsString = "Contains(";
	private string NotEndString = ")=false";
}
/// <summary>
/// Expression editor dialog for a rule engine.
/// </summary>
internal class ExpressionEditorDialog : IRuleHolder
{
    /// <summary>
    /// Theme object passed through from SetTag and handed to the form on every show; it stays null
    /// until SetTag is called.
    /// </summary>
    private object _obj;
    /// <summary>
    /// Created on the first ShowEditor call and reused by later calls.
    /// </summary>
    private C1.Win.ExpressionEditor.ExpressionEditorForm _editForm;
    private C1.ExpressionEditor.Engine.IEngine _engine;
    private C1.ExpressionEditor.Engine.IExpressionLexer _lexer;
    private IRuleEngine _owner;

    /// <summary>
    /// Initializes a new instance of the ExpressionEditorDialog class with specified rule engine.
    /// </summary>
    public ExpressionEditorDialog(IRuleEngine owner) 
    {
        // Owner is assigned before Reload because Reload builds the engine adapter from it.
        this.Owner = owner;
        this.Reload();
    }

    /// <summary>
    /// Expression engine. 
    /// </summary>
    public C1.ExpressionEditor.Engine.IEngine Engine
    {
        get { return _engine; }
        private set { _engine = value; }
    }

    /// <summary>
    /// Expression lexer. 
    /// </summary>
    public C1.ExpressionEditor.Engine.IExpressionLexer Lexer
    {
        get { return _lexer; }
        private set { _lexer = value; }
    }

    /// <summary>
    /// Owning rule engine. 
    /// </summary>
    public IRuleEngine Owner
    {
        get { return _owner; }
        private set { _owner = value; }
    }

    /// <summary>
    /// The right-to-left flag is kept here so it can be applied to a form that does not exist yet.
    /// </summary>
    private bool _isRtl;
    public bool IsRightToLeft
    {
        get { return _isRtl; }
        set
        {
            if (_isRtl != value)
            {
                _isRtl = value;
                // A form that already exists is updated at once; otherwise ShowEditor applies the
                // flag when it creates the form.
                if (_editForm != null)
                {
                    _editForm.RightToLeft = _isRtl ? RightToLeft.Yes : RightToLeft.No;
                }
            }
        }
    }

    /// <summary>
    /// Builds one ExpressionEngineAdapter and uses that single object as both engine and lexer.
    /// Controls of a form that already exists keep the adapter given to them when the form was
    /// built, because the wiring happens only at form creation.
    /// </summary>
    public void Reload()
    {
        ExpressionEngineAdapter engine = new ExpressionEngineAdapter(Owner);
        this.Engine = engine;
        this.Lexer = engine;
    }

    /// <summary>
    /// Shows expression-editing dialog box for the current rule engine. 
    /// </summary>
    /// <param name="expr">The current rule expression.</param>
    /// <returns>Expression-editing dialog box return value.</returns>
    public DialogResult ShowEditor(ref String expr)
    {
        // First use builds the form, sets its title from localized strings, hides the apply button
        // and applies the right-to-left flag.
        if (_editForm == null)
        {
            _editForm = new ExpressionEditorForm();
            _editForm.Text = Strings.ExpressionEditorForm;
            _editForm.ShowApplyButton = false;
            _editForm.RightToLeft = _isRtl ? RightToLeft.Yes : RightToLeft.No;
            // Only top-level controls of type LanmeTia receive the custom engine and lexer; nested
            // controls are not searched.
            foreach (Control ctrl in this._editForm.Controls)
            {
                C1.Win.ExpressionEditor.LanmeTia editCtrl = ctrl as C1.Win.ExpressionEditor.LanmeTia;
                if (editCtrl != null)
                {
                    editCtrl.SetCustomEngine(this.Engine, this.Lexer);
                }
            }
        }
        // The expression and the theme object are pushed in on every call, so a reused form shows
        // the caller's current text.
        this._editForm.Expression = expr;
        this._editForm.ThemeChanged(_obj);
        DialogResult dlgRes = this._editForm.ShowDialog();

        // expr is replaced only when the user confirms; on any other result the caller's text
        // stays as it was.
        if (dlgRes == DialogResult.OK)
            expr = _editForm.Expression;
        return dlgRes;
    }

	public void SetTag(object newTheme)
	{
		// Stored until the next ShowEditor call, which passes it to the form's ThemeChanged.
		_obj = newTheme;
	}
}
