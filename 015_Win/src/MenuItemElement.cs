/*
 * Implements a menu-item element that can sit in an input panel as a button-like cell or appear
 * inside a drop-down menu. BuildLayout nests a dock panel inside inside_elem, with an image cell
 * on the left, a label cell filling the middle and an arrow cell on the right. ApplyStyle picks
 * panel or menu styles from IsMenuItemType and resolves Icon from BackImage, StyleIndex and
 * StyleName. Enter, Space, F4, Alt+Down and a mnemonic match all click inside_elem.
 * MenuItemElementBehavior closes the menu after a pressed selection.
 */
using System;
using C1.Framework;
using C1.Win.InputPanel;

using System.Drawing;
using System.Windows.Forms;

internal class MenuItemElement : InputElementBase, IButtonImageOptions
{
	protected DockPanel ContentDock;
	protected RowPanel ImageRow;
	protected ButtonImageElement ImageElement;
	protected RowPanel LabelRow;
	protected TextElement Label;
	protected RowPanel ArrowRow;
	/// <summary>
	/// Holds no children; it is sized in ApplyStyle from the arrow glyph size and gets its look
	/// only from its assigned style.
	/// </summary>
	protected RowPanel ArrowElement;

	int position;
	/// <summary>
	/// Source image passed to GetImageFromCollections together with StyleIndex and StyleName when
	/// ApplyStyle derives Icon.
	/// </summary>
	Image button_image;
	/// <summary>
	/// NotSetSize is the default, meaning no explicit image size has been chosen.
	/// </summary>
	private Size image_size = InputUtil.NotSetSize;
	private InputImageAlignment image_alignment = InputImageAlignment.MiddleCenter;
	private InputImageScaling image_scaling = InputImageScaling.Scale;
	/// <summary>
	/// Only one of button_image_index and _button_image_key is active. A non-negative index clears
	/// the key, and a non-empty key resets the index to -1.
	/// </summary>
	int button_image_index = -1;

	string _button_image_key = string.Empty;

	internal MenuItemElement(InputMenu menu):base(menu)
	{
	}

	/// <summary>
	/// Enabled is set before the layout exists, and the child cells are built only after base
	/// initialization.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();
		Enabled = true;
		BuildLayout();
	}

	/// <summary>
	/// Builds the tree this, then inside_elem, then ContentDock, then the three row cells. The
	/// image and label cells start hidden, and the arrow cell does not.
	/// </summary>
	protected virtual void BuildLayout()
	{
		ContentDock = new DockPanel();
		ImageRow = new RowPanel();
		ImageElement = new ButtonImageElement(this, false);
		LabelRow = new RowPanel();
		Label = new InputTextElement(this);
		Label.Text = string.Empty;
		ArrowRow = new RowPanel();
		ArrowElement = new RowPanel();

		Children.Add(inside_elem);
		inside_elem.Children.Add(ContentDock);
		ContentDock.AddChild(ImageRow, DockStyle.Left);
		ContentDock.AddChild(ArrowRow, DockStyle.Right);
		ContentDock.AddChild(LabelRow, DockStyle.Fill);
		ImageRow.Children.Add(ImageElement);
		LabelRow.Children.Add(Label);
		ArrowRow.Children.Add(ArrowElement);

		//hide the cells until we have some information
		ImageRow.Visible = false;
		LabelRow.Visible = false;
	}

	/// <summary>
	/// Runs its body only once. After that, both cells stay visible whether or not Text or Icon has
	/// content.
	/// </summary>
	protected override void ShowContent()
	{
		// The DelayDynamicStyling flag doubles as the "shown inside a drop-down menu" marker: once set, Text
		// and Icon no longer toggle row visibility, focus is not drawn and hover is not tracked on
		// inside_elem.
		if (!DelayDynamicStyling)
		{
			LabelRow.Visible = true;
			ImageRow.Visible = true;
			DelayDynamicStyling = true;
		}
	}

	Size IButtonImageOptions.LayoutSize
	{
		// While the item sits in the panel (not DelayDynamicStyling) the image element gets the user's size,
		// alignment and scaling; once shown in a menu it falls back to not-set size, MiddleCenter
		// and Scale so the menu's own layout governs the icon.
		get { return !DelayDynamicStyling ? ImageSize : InputUtil.NotSetSize; }
	}
	InputImageAlignment IButtonImageOptions.LayoutAlignment
	{
		get { return !DelayDynamicStyling ? ImageAlignment : InputImageAlignment.MiddleCenter; }
	}
	InputImageScaling IButtonImageOptions.LayoutScaling
	{
		get { return !DelayDynamicStyling ? ImageScaling : InputImageScaling.Scale; }
	}

	internal int Position
	{
		get { return position; }
		set { position = value; }
	}

	/// <summary>
	/// In panel mode an empty string hides the label cell. The value must not be null, because its
	/// Length is read.
	/// </summary>
	internal string Text
	{
		get { return Label.Text; }
		set
		{
			Label.Text = value;
			if (!DelayDynamicStyling)
				LabelRow.Visible = value.Length > 0;
			SetDirty();
		}
	}

	/// <summary>
	/// Acts only when the image actually changes. In panel mode a null image hides the image cell.
	/// </summary>
	internal Image Icon
	{
		get { return ImageElement.Image; }
		set
		{
			if (ImageElement.Image != value)
			{
				ImageElement.Image = value;
				if (!DelayDynamicStyling)
					ImageRow.Visible = value != null;
				SetDirty();
			}
		}
	}

	/// <summary>
	/// Any change triggers ReapplyTheme. Icon is recomputed from this value in ApplyStyle, not
	/// here.
	/// </summary>
	internal Image BackImage
	{
		get { return button_image; }
		set
		{
			if (button_image != value)
			{
				button_image = value;
				ReapplyTheme();
			}
		}
	}

	/// <summary>
	/// Example: with StyleName "open", setting 2 clears the name and stores index 2. Setting -1
	/// leaves the name as it is.
	/// </summary>
	internal int StyleIndex
	{
		get { return button_image_index; }
		set
		{
			if (value != button_image_index)
			{
				if (value >= 0)
					_button_image_key = String.Empty;
				button_image_index = value;
				ReapplyTheme();
			}
		}
	}

	/// <summary>
	/// Example: with StyleIndex 3, setting "save" resets the index to -1. Setting an empty string
	/// keeps the index.
	/// </summary>
	internal string StyleName
	{
		get { return _button_image_key; }
		set
		{
			if (value != _button_image_key)
			{
				if (value.Length > 0)
					button_image_index = -1;
				_button_image_key = value;
				ReapplyTheme();
			}
		}
	}

	/// <summary>
	/// Compares width and height separately, so only a real size change triggers ReapplyTheme.
	/// </summary>
	internal Size ImageSize
	{
		get { return image_size; }
		set
		{
			if (image_size.Width != value.Width ||
				image_size.Height != value.Height)
			{
				image_size = value;
				ReapplyTheme();
			}
		}
	}

	internal InputImageAlignment ImageAlignment
	{
		get { return this.image_alignment; }
		set
		{
			if (this.image_alignment != value)
			{
				this.image_alignment = value;
				this.ReapplyTheme();
			}
		}
	}

	internal InputImageScaling ImageScaling
	{
		get { return this.image_scaling; }
		set
		{
			if (this.image_scaling != value)
			{
				this.image_scaling = value;
				this.ReapplyTheme();
			}
		}
	}

	internal InputMenu Menu { get { return (InputMenu)InputComponent; } }

	#region overrides

	/// <summary>
	/// The element acts as a container only after ShowContent has marked it as shown in a menu.
	/// </summary>
	internal override bool IsContainer { get { return DelayDynamicStyling; } }

	internal override ElementController CreateController()
	{
		return new MenuItemElementBehavior(this);
	}

	internal override ElementLayout CreateLayout()
	{
		return new DropDownPanel(this);
	}

	internal override DropDownWindow CreateRenderer()
	{
		return new MenuItemBehavior(this);
	}

	/// <summary>
	/// Picks brushes and colors by dynamic style name. For button and text styles the order is
	/// pressed, then hot, then enabled, then disabled. The arrow styles test disabled before hot.
	/// Disabled text colors skip ConvertForeColor. MenuItem leaves the back brush untouched when
	/// neither pressed nor hot. Unknown names return false so the caller handles them.
	/// </summary>
	protected override bool UpdateStyle(C1.Framework.DynamicStyle ds, C1.Framework.Element elem)
	{
		InputStyle style = ((StyleContext)ds.Owner).InputStyle;
		StyleColorSet colors = style.ColorSet;
		string name = ds.Name;
		StyleColor color;

		switch (name)
		{
			case "MenuDockPanel":
				ds.Border = new C1.Framework.Thickness(1, 1, 1, 1);
				if (pressed)
				{
					ds.BorderBrush = colors.GetBrush(StyleColor.ButtonPressedBorder);
					ds.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				}
				else if (IsHot)
				{
					ds.BorderBrush = colors.GetBrush(StyleColor.ButtonHotBorder);
					ds.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				}
				else if (IsEnabled)
				{
					ds.BorderBrush = colors.GetBrush(StyleColor.ButtonBorder);
					ds.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.Button);
				}
				else
				{
					ds.BorderBrush = colors.GetBrush(StyleColor.ButtonDisabledBorder);
					ds.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonDisabled);
				}
				break;
			case "MenuItem":
				if (pressed)
					ds.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.MenuPressed);
				else if (IsHot)
					ds.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
				break;
			case "NormalText":
				if (pressed)
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.ButtonPressedText]);
				else if (IsHot)
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.ButtonHotText]);
				else if (IsEnabled)
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.ButtonText]);
				else
					ds.ForeColor = colors[StyleColor.ButtonDisabledText];
				break;
			case "MenuText":
				if (pressed)
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.MenuPressedText]);
				else if (IsHot)
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.MenuHotText]);
				else if (IsEnabled)
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.MenuText]);
				else
					ds.ForeColor = colors[StyleColor.MenuDisabledText];
				break;
			case "DropDownArrow":
				ds.BackImage = style.GlyphSet.GetColored(StyleGlyph.SmallArrowDown, colors[pressed ? StyleColor.PressedDownArrowSmall :
					!IsEnabled ? StyleColor.DisabledDownArrowSmall : IsHot ? StyleColor.HotDownArrowSmall : StyleColor.DownArrowSmall], false);
				break;
			case "SubmenuArrowElement":
				if (pressed)
					color = StyleColor.PressedSubmenuArrow;
				else if (!IsEnabled)
					color = StyleColor.DisabledSubmenuArrow;
				else if (IsHot)
					color = StyleColor.HotSubmenuArrow;
				else
					color = StyleColor.SubmenuArrow;
				// The submenu arrow follows the style's RightToLeft setting, while the small down
				// arrow is always requested with false.
				ds.BackImage = style.GlyphSet.GetColored(StyleGlyph.SubmenuArrow, colors[color],
					ds.RightToLeft);
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Icon is reassigned from the collections on every call, and in menu mode it is then scaled to
	/// small size. ShowContent runs first in that branch, so DelayDynamicStyling is already set
	/// when ImageElement.ApplyStyle runs at the end. At that point the IButtonImageOptions
	/// properties return their menu fallbacks.
	/// </summary>
	internal override void ApplyStyle(StyleContext styles)
	{
		EnsureInnerObjectCreated();
		InputStyle style = styles.InputStyle;

		// initialize images from collections
		Icon = GetImageFromCollections(
			BackImage, StyleIndex, StyleName);

		StyleResolver theming = InputComponent.StyleResolver;
		if (IsMenuItemType)
		{
			ShowContent();
			Icon = InputUtil.ScaleImageToSmall(Icon);

			Style = styles[XCoreStyles.DropDownItem];
			inside_elem.Style = styles[XMenuStyles.MenuItem];
			ContentDock.Style = styles[XCoreStyles.SpreadContents];
			ImageRow.Style = styles[XMenuStyles.MenuImageCell];
			// The image cell is a converted 16 by 16 area enlarged by its own style's Inflate, so
			// the cell keeps a fixed width even without an icon.
			ImageRow.Size = ImageRow.Style.Inflate(styles.ConvertToSize(16, 16));
			LabelRow.Style = styles[XMenuStyles.MenuLabelCell];
			ArrowRow.Style = styles[XMenuStyles.SubmenuArrowCell];
			ArrowElement.Style = styles[XMenuStyles.SubmenuArrowElement];
			ArrowElement.Size = styles.ConvertToSize(style.GlyphSet.GetSize(StyleGlyph.SubmenuArrow));
			Label.Style = theming.CreateStyle(styles[XCoreStyles.MenuText], false);
		}
		else // inside the InputPanel
		{
			Style = theming.CreateElementStyle(this, styles[XCoreStyles.SpreadContents]);

			inside_elem.Style = styles[XCoreStyles.SpreadContents];
			ContentDock.Style = styles[XElementStyles.MenuDockPanel];
			ImageRow.Style = styles[XElementStyles.MenuImageCell];
			LabelRow.Style = styles[XElementStyles.MenuTextCell];
			ArrowRow.Style = styles[XElementStyles.MenuDropDownCell];
			ArrowElement.Style = styles[XCoreStyles.DropDownArrow];
			ArrowElement.Size = ArrowElement.Style.Inflate(styles.ConvertToSize(style.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
			Label.Style = theming.CreateStyle(styles[XCoreStyles.NormalText], false);
		}

		// update the image element
		ImageElement.ApplyStyle(styles);
	}

	/// <summary>
	/// Draws nothing in menu mode. When the FocusedBorder flag is set, it draws a border around the
	/// whole element. Otherwise it draws a dotted rectangle over ContentDock minus the arrow cell.
	/// Example: a 100x24 dock with a 16-wide arrow cell gives 84x24, moved 16 right under
	/// right-to-left, then shrunk to 80x20.
	/// </summary>
	internal override void DrawFocusCue(Graphics g, C1InputPanel panel)
	{
		if (DelayDynamicStyling)
			return;
		if (panel.InputStyle.FlagSet[StyleFlag.FocusedBorder])
		{
			DrawFocusBorder(g, panel, panel.GetBounds(this), 2);
			return;
		}

		Rectangle rc = panel.GetBounds(ContentDock);
		rc.Width -= ArrowRow.Width;
		if (right_to_left) rc.Offset(ArrowRow.Width, 0);
		rc.Inflate(-2, -2);
		ControlPaint.DrawFocusRectangle(g, rc, Color.Black, Color.White);
	}

	#endregion

	#region key events

	/// <summary>
	/// Marks the element hot before base handling. The component's GotFocus is raised unless the
	/// menu behavior has DontExecute set or the hosting C1InputPanel suppresses focus events.
	/// </summary>
	public override void OnGotFocus(EventArgs e)
	{
		SetHot(true);
		base.OnGotFocus(e);
		C1InputPanel ip_host = HostControl as C1InputPanel;
		if (_menuBehavior == null || !_menuBehavior.DontExecute)
		{
			if (ip_host == null || !ip_host.SuppressFocusEvents)
				InputComponent.RaiseGotFocus();
		}
	}

	/// <summary>
	/// The component event depends on DontExecute, but the element's own RaiseLostFocus is always
	/// raised.
	/// </summary>
	public override void OnLostFocus(EventArgs e)
	{
		SetHot(false);
		if (_menuBehavior == null || !_menuBehavior.DontExecute)
		{
			// release the focus
			InputComponent.RaiseLostFocus();
		}
		RaiseLostFocus(e);
	}

	/// <summary>
	/// Claiming Enter makes it arrive in OnKeyDown as an input key, where HandleEnterKey can treat
	/// it as a click.
	/// </summary>
	public override bool IsInputKey(Keys kd)
	{
		if (kd == Keys.Enter) return true;
		return base.IsInputKey(kd);
	}

	/// <summary>
	/// Component handlers run first. Setting Handled there stops the click.
	/// </summary>
	public override void OnKeyDown(KeyEventArgs e)
	{
		InputComponent.RaiseKeyDown(e);
		if (!e.Handled) HandleEnterKey(e);
	}

	public override void OnKeyUp(KeyEventArgs e)
	{
		InputComponent.RaiseKeyUp(e);
		if (!e.Handled) HandleKeyUp(e);
	}

	public override void OnKeyPress(KeyPressEventArgs e)
	{
		InputComponent.RaiseKeyPress(e);
	}

	#endregion

	#region mouse events

	internal override void BeginEdit()
	{
		base.BeginEdit();
		Invalidate();
	}

	internal override void ResetEdit()
	{
		base.ResetEdit();
		Invalidate();
	}

	#endregion

	internal DropDownPanel Behavior { get { return (DropDownPanel)_inputBehavior; } }

	internal MenuItemBehavior ItemBehavior { get { return (MenuItemBehavior)_menuBehavior; } }

	/// <summary>
	/// Hover sync happens only in panel mode, so focus changes inside a drop-down menu do not alter
	/// hot state.
	/// </summary>
	protected virtual void SetHot(bool entered)
	{
		if (!DelayDynamicStyling)
			SyncHotElements(entered);
	}

	/// <summary>
	/// KeyData is compared exactly, so Enter, Space and F4 count only without modifiers. Down
	/// counts only with Alt alone.
	/// </summary>
	protected virtual void HandleEnterKey(KeyEventArgs e)
	{
		if (e.KeyData == Keys.Enter ||
			e.KeyData == Keys.Space ||
			// excel way
			e.KeyData == Keys.F4 ||
			// explorer way
			(e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt))
		{
			inside_elem.PerformClick();
			e.Handled = true;
		}
	}

	/// <summary>
	/// Empty hook that OnKeyUp calls for keys the component left unhandled.
	/// </summary>
	protected virtual void HandleKeyUp(KeyEventArgs e)
	{
	}

	#region mnemonics

	/// <summary>
	/// Matches only a visible, enabled item whose Text carries the character as its mnemonic.
	/// </summary>
	internal override bool IsMnemonicMatch(char ch)
	{
		return (IsVisible && IsEnabled && Control.IsMnemonic(ch, Text));
	}

	/// <summary>
	/// Performs no checks of its own and always reports the mnemonic as processed, relying on
	/// IsMnemonicMatch to filter first.
	/// </summary>
	internal override bool ProcessMnemonic(char ch)
	{
		inside_elem.PerformClick();
		return true;
	}
	#endregion
}

/// <summary>
/// Controller created by MenuItemElement.CreateController.
/// </summary>
internal class MenuItemElementBehavior : ElementController
{
	internal MenuItemElementBehavior(MenuItemElement d) : base(d)
	{
	}

	internal MenuItemElement MenuItem { get { return (MenuItemElement)owner_elem; } }

	/// <summary>
	/// After the base selection handling, a pressed item closes its menu through the owner's
	/// ItemBehavior.
	/// </summary>
	internal override void ProcessSelection()
	{
		base.ProcessSelection();
		if (owner_elem.pressed)
			MenuItem.ItemBehavior.CloseMenu();
	}
}
