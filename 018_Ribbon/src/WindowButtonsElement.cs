using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Ribbon;
using C1.Win.Ribbon.Localization;

// class to create the window buttons
internal class WindowButtonsElement : XRibbonElement
{
	// the three form buttons
	private ButtonElement _minimize;
	private ButtonElement _restore;
	private ButtonElement _close;

	//-------------------------------------------------------------
	// ** constructor
	internal WindowButtonsElement(IRibbonItem item) : base(item)
	{
		// create the form buttons
		_minimize = new WindowButton(FormButtonStyle.Minimize);
		_minimize.Click += OnMinimize;
		_minimize.ToolTipText = Strings.WindowButtons.MinimizeWindow;
		_restore = new WindowButton(FormButtonStyle.Maximize);
		_restore.Click += OnRestore;
		_restore.ToolTipText = Strings.WindowButtons.RestoreWindow;
		_close = new WindowButton(FormButtonStyle.Close);
		_close.Click += OnClose;
		_close.ToolTipText = Strings.WindowButtons.Close;
	}
	#region Element overrides

	// dispose the window buttons
	internal override void Dispose()
	{
		// Drop the button images before the base teardown, because the buttons themselves are kept
		// in fields and outlive this call.
		RemoveIcons();
		base.Dispose();
	}
	/// <summary>
	/// Window buttons are never dragged with the bar they sit in.
	/// </summary>
	public override bool IsDraggable => false;
	#endregion

	//-------------------------------------------------------------
	// ** AddWindowButtons
	// when the parent form or its child (Ribbon) information change,
	// recreate the window buttons
	internal void AddWindowButtons(Form form)
	{
		// clear all
		Children.Clear();
		// The buttons are cached fields, so re-adding them keeps their handlers and styles; only
		// which of them appear changes.
		if (form.ControlBox)
		{
			if (form.MinimizeBox)
			{
				// create the minimize
				Children.Add(_minimize);
			}
			// The restore button is added when MaximizeBox is set, even though it is built with
			// the Maximize style.
			if (form.MaximizeBox)
			{
				// create the restore
				Children.Add(_restore);
			}
			// create the close button
			Children.Add(_close);
		}
	}

	internal void ClearChildren()
	{
		Children.Clear();
	}

	//-------------------------------------------------------------
	// ** update style
	// when the element is requesting style, compute its glyph and colors
	protected override bool UpdateStyle(DynamicStyle style, Element element)
	{
		// get the style
		RibbonStyle ribbonStyle = ((XStyleSet)style.Owner).LegacyStyle;

		// Stays None for any element other than the three buttons, so such an element gets no
		// glyph.
		StyleGlyph glyph = StyleGlyph.None;

		// get the element's glyph
		if (element == _close)
			glyph = StyleGlyph.CloseButton;
		else if (element == _minimize)
			glyph = StyleGlyph.MinimizeButton;
		else if (element == _restore)
			glyph = StyleGlyph.RestoreButton;

		// get the color set
		StyleColorSet colorSet = ribbonStyle.ColorSet;

		// assume a color
		Color color;

		// Pressed wins over hot, so a button under the mouse while held shows the pressed look.
		if (element.IsPressed)
		{
			// if the element is pressed..
			if (element == _close)
			{
				// if the element is the close button, use the pressed close button color
				color = colorSet[StyleColor.FormPressedCloseButton];
				style.BackBrushProvider = ribbonStyle.BrushSet.GetBrushProvider(StyleBrush.FormPressedCloseButton);
			}
			else
			{
				// otherwise, use the pressed glyph color
				color = colorSet[StyleColor.FormPressedGlyph];
				style.BackBrushProvider = ribbonStyle.BrushSet.GetBrushProvider(StyleBrush.FormPressedButton);
			}
		}
		else if (element.IsHot)
		{
			// if the element is hot..
			if (element == _close)
			{
				// if the element is the close button, use the hot close button color
				color = colorSet[System.Windows.Forms.SystemInformation.HighContrast ? StyleColor.FormPressedCloseButton : StyleColor.FormHotCloseButton];
				style.BackBrushProvider = ribbonStyle.BrushSet.GetBrushProvider(System.Windows.Forms.SystemInformation.HighContrast ? StyleBrush.FormPressedCloseButton : StyleBrush.FormHotCloseButton);
			}
			else
			{
				// otherwise, use the hot glyph color
				color = colorSet[System.Windows.Forms.SystemInformation.HighContrast ? StyleColor.FormPressedGlyph : StyleColor.FormHotGlyph];
				style.BackBrushProvider = ribbonStyle.BrushSet.GetBrushProvider(System.Windows.Forms.SystemInformation.HighContrast ? StyleBrush.FormPressedButton : StyleBrush.FormHotButton);
			}
		}
		else
		{
			// At rest no back brush is set, and the glyph color depends on whether the quick
			// access toolbar is shown below the ribbon.
			RibbonStateInfo xqatb = ((C1Ribbon)RibbonItem)._qat;
			color = colorSet[xqatb.IsBelow? StyleColor.FrameGlyph : StyleColor.FormGlyph];
		}

		// compute the colored glyph
		style.BackImage = ribbonStyle.GlyphSet.GetColored(glyph, color, style.RightToLeft);

		// if the glyph is null..
		if (style.BackImage == null)
		{
			// if the element is a WindowButton..
			WindowButton winBtn = element as WindowButton;
			// When the glyph set has no ready-made image, the button renders one from a path icon
			// in the same color; if that is null too, the back image stays null.
			if (winBtn != null)
			{
				// update the button's icon
				winBtn.UpdateIcon(glyph, ribbonStyle, color);
				Image image = winBtn.GetImage();
				if (image != null)
				{
					style.BackImage = image;
				}
			}
		}

		// we're done
		return true;
	}

	//-------------------------------------------------------------
	// ** RemoveIcons
	// dereference the diagram image for each form button
	private void RemoveIcons()
	{
		_minimize.Image = null;
		_restore.Image = null;
		_close.Image = null;
	}

	//-------------------------------------------------------------
	// ** ApplyStyle
	internal override void ApplyStyle(XStyleSet styleSet)
	{
		// dereference the diagram images
		RemoveIcons();

		// get the style
		RibbonStyle ribbonStyle = styleSet.LegacyStyle;

		// Logical constants are scaled to the ribbon's device DPI, so the buttons keep their
		// proportion on high-DPI screens.
		Height = ((ISupportDpi)RibbonItem).LogicalToDeviceUnits(ribbonStyle.ConstSet[StyleConst.TabAreaHeight]);
		Style = styleSet[XRibbonStyles.ChildButtonArea];

		// compute size
		Size size = ((ISupportDpi)RibbonItem).LogicalToDeviceUnits(new Size(
			ribbonStyle.ConstSet[StyleConst.MdiChildButtonWidth],
			ribbonStyle.ConstSet[StyleConst.SmallItemHeight]
		));

		// update elements' height and width
		_minimize.Size = size;
		_minimize.Style = styleSet[XFormAreaStyles.WindowButton];
		_restore.Size = size;
		_restore.Style = styleSet[XFormAreaStyles.WindowButton];
		_close.Size = size;
		_close.Style = styleSet[XFormAreaStyles.WindowButton];
	}

	//-------------------------------------------------------------
	// ** OnMinimize
	// when the minimize button is clicked, ask the ribbon's window
	// command handler to minimize the form
	private void OnMinimize(object sender, EventArgs e)
	{
		// The window command handler may be null, for example when no form handles window
		// commands, and then the click is ignored.
		C1Ribbon ribbonControl = (C1Ribbon)RibbonItem.RibbonControl;
		WindowCommandHandler form = ribbonControl._drum;
		if (form != null)
		{
			form.FormMinimize();
		}
	}

	//-------------------------------------------------------------
	// ** OnRestore
	// when the restore button is clicked, ask the ribbon's window
	// command handler to restore the form
	private void OnRestore(object sender, EventArgs e)
	{
		C1Ribbon ribbonControl = (C1Ribbon)RibbonItem.RibbonControl;
		WindowCommandHandler form = ribbonControl._drum;
		if (form != null)
		{
			form.FormRestore();
		}
	}

	//-------------------------------------------------------------
	// ** OnClose
	// when the close button is clicked, ask the ribbon's window
	// command handler to close the form
	private void OnClose(object sender, EventArgs e)
	{
		C1Ribbon ribbonControl = (C1Ribbon)RibbonItem.RibbonControl;
		WindowCommandHandler form = ribbonControl._drum;
		if (form != null)
		{
			form.FormClose();
		}
	}


	/// <summary>
	/// Form button that tracks its own left-press state so that a click fires only when the mouse
	/// is released over it.
	/// </summary>
	private class WindowButton : ButtonElement, IAccessibleElement
	{
		private FormButtonStyle m_style;

		private ElementAccessibleObject _helper;
		private bool _pressed;

		internal WindowButton(FormButtonStyle style)
			: base(null, null)
		{
			m_style = style;
		}

		#region IAccessibleElement

		Element IAccessibleElement.Element
		{
			get { return this; }
		}

		AccessibleObject IAccessibleElement.AccessibleObject
		{
			get { return _helper ?? (_helper = new ElementAccessibleObject(this)); }
		}

		AccessibleRole IAccessibleElement.AccessibleRole
		{
			get
			{
				return AccessibleRole.PushButton;
			}
		}

		string IAccessibleElement.Name
		{
			get
			{
				// The Maximize-style button acts as restore, so it is reported to accessibility
				// under that name.
				if (m_style == FormButtonStyle.Maximize)
					return "Restore";
				return m_style.ToString();
			}
		}

		string IAccessibleElement.Value
		{
			get { return string.Empty; }
			set { }
		}

		AccessibleStates IAccessibleElement.AccessibleStates
		{
			get
			{
				AccessibleStates state = AccessibleStates.None;

				if (!IsEnabled)
					state |= AccessibleStates.Unavailable;

				return state;
			}
		}

		ArrayList IAccessibleElement.AccessibleChildren
		{
			get { return null; }
		}

		string IAccessibleElement.DefaultAction
		{
			get { return "Click"; }
		}

		void IAccessibleElement.DoDefaultAction()
		{
			OnClick();
		}

		void IAccessibleElement.ClearHelper()
		{
		}

		#endregion

		public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// While held, leaving the button clears the hot and pressed looks, and coming back
			// restores them.
			if (_pressed)
			{
				IsHot = IsPressed = RibbonUtil.IsMouseInside(this);
			}
		}

		public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// Presses are only taken when the mouse is already over an enabled button; only the
			// left button arms the click.
			if (IsEnabled && IsHot)
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Left)
				{
					_pressed = true;
				}

				base.OnMouseDown(e);
			}
		}

		public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			if (IsEnabled && IsPressed)
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Left)
				{
					// A click needs the press to have started here and the release to end inside
					// the button.
					if (_pressed && RibbonUtil.IsMouseInside(this))
					{
						OnClick();
					}
				}
			}

			// Any left release disarms, even one over a disabled button, so a stale press cannot
			// fire later.
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				_pressed = false;
			}
		}

		/// <summary>
		/// Losing capture cancels a pending press without clicking.
		/// </summary>
		public override void OnMouseLostCapture(System.Windows.Forms.MouseEventArgs e)
		{
			_pressed = false;
		}

		private StyleGlyph _glyphType;
		private C1PathIcon _icon;
		private PathIconRenderer _backIcon;
		public void UpdateIcon(StyleGlyph glyphType, RibbonStyle ribbonStyle, Color color)
		{
			// The renderer is rebuilt only when the glyph kind changes; color, DPI and direction
			// are refreshed on every call.
			if (_glyphType != glyphType)
			{
				_glyphType = glyphType;
				_icon = ribbonStyle.GlyphSet.CreateIcon(glyphType);
				_backIcon?.Dispose();
				// The icon is built at 96 DPI and scaled through DeviceDpi.
				_backIcon = new PathIconRenderer(_icon, 96);
			}
			_backIcon.Color = color;
			_backIcon.DeviceDpi = HostView.DeviceDpi;
			_backIcon.RightToLeft = RightToLeft;
		}

		public Image GetImage()
		{
			return _backIcon?.GetImage();
		}
	}
}
