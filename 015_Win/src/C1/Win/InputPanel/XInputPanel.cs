/*
 * Hosts the input panel's scrollable surface. C1InputPanel drives it through the internal
 * properties, and each change calls the owner's _styleInvalidated. ApplyStyle then pushes the
 * resolved StyleContext onto the panel, both scroll bars and every item. The panel owns its back
 * and border brushes, which UpdateStyle hands to the dynamic style named InputPanel, falling back
 * to theme brushes while BackColor is Empty. UpdateStyle also chooses the glyphs and brushes of
 * the scroll arrows, buttons, thumbs and tracks from each element's enabled, pressed and hot
 * state, and Layout runs a second pass when the owner's AdjustLayout leaves the panel dirty.
 */
namespace C1.Win.InputPanel
{
	/// <summary>
	/// XInputPanel is an internal class that is part of the InputPanel component.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class XInputPanel : C1.Framework.ScrollBarPanel, C1.Framework.IToolTipElement, C1.Framework.IBrushProvider
	{
		internal XInputPanel(C1.Win.InputPanel.C1InputPanel owner)
		{
			_owner = owner;

			// set default values
			_borderColor = InputStyle.DefaultBorderColor;
			// Tile is the starting layout; ApplyStyle maps it to ImageScaling.Tile.
			_backImageLayout = System.Windows.Forms.ImageLayout.Tile;
			// Only the border brush is created here; _brush stays null because _backColor starts
			// Empty, so the theme's Panel brush fills the background until BackColor is given a
			// colour.
			_borderBrush = new System.Drawing.SolidBrush(_borderColor);

			HitTestable = true;

			ScrollBars = System.Windows.Forms.ScrollBars.Both;

			// The arrow images sit inside the line buttons, and UpdateStyle tells up from down by
			// comparing the element against these fields, so these exact instances must stay in
			// place.
			_vertUpImg = new C1.Framework.ImageElement();
			_vertDownImg = new C1.Framework.ImageElement();

			C1.Framework.ScrollBarElement scrollBarV = ScrollBarVertical;
			scrollBarV.LineUpButton.Children.Add(_vertUpImg);
			scrollBarV.LineDownButton.Children.Add(_vertDownImg);

			_horizUpImg = new C1.Framework.ImageElement();
			_horizDownImg = new C1.Framework.ImageElement();

			C1.Framework.ScrollBarElement scrollBarH = ScrollBarHorizontal;
			scrollBarH.LineUpButton.Children.Add(_horizUpImg);
			scrollBarH.LineDownButton.Children.Add(_horizDownImg);

			// The inner panel becomes the scrolled content; ApplyStyle gives it a cloned
			// InnerPanel style carrying the owner's ChildSpacing.
			_contentElement = new InnerPanel(this);

			ContentElement = _contentElement;
		}

		/// <summary>
		/// False because _brush is owned by this panel and reused on every paint; it is disposed
		/// only by the BackColor setter or DisposeBrushes.
		/// </summary>
		bool C1.Framework.IBrushProvider.DisposeBrushAfterUse
		{
			get { return false; }
		}

		/// <summary>
		/// The bounds are ignored, since one solid brush fills any area; UpdateStyle registers this
		/// provider only while _brush is non-null.
		/// </summary>
		System.Drawing.Brush C1.Framework.IBrushProvider.GetBrush(System.Drawing.Rectangle bounds)
		{
			return _brush;
		}

		System.Drawing.Color C1.Framework.IBrushProvider.GetBrushColor()
		{
			return _backColor;
		}

		string C1.Framework.IToolTipElement.ToolTipText
		{
			get { return _toolTipText; }
		}

		/// <summary>
		/// Gets or sets text that shows in the tooltip window.
		/// </summary>
		internal string TipText
		{
			get { return _toolTipText; }
			// A null value is stored as an empty string, so ToolTipText never returns null.
			set { _toolTipText = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// Gets or sets the background image for the XInputPanel.
		/// </summary>
		internal System.Drawing.Image BackImage
		{
			get { return _backImage; }
			set
			{
				// Assigning the same image does nothing, so there is no style invalidation and no
				// BackImageChanged event.
				if (_backImage != value)
				{
					_backImage = value;

					_owner._styleInvalidated();
					_owner.OnBackImageChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background image layout for the background image associated with the XInputPanel.
		/// </summary>
		internal System.Windows.Forms.ImageLayout BackImageLayout
		{
			get { return _backImageLayout; }
			set
			{
				if (_backImageLayout != value)
				{
					_backImageLayout = value;

					_owner._styleInvalidated();
					_owner.OnBackImageLayoutChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color for the XInputPanel.
		/// </summary>
		internal System.Drawing.Color BackColor
		{
			get { return _backColor; }
			set
			{
				if (_backColor != value)
				{
					// The old brush is disposed before the colour changes; assigning Color.Empty
					// leaves _brush null, which makes UpdateStyle fall back to the theme's Panel
					// brush.
					if (_brush != null)
					{
						_brush.Dispose();
						_brush = null;
					}

					_backColor = value;

					if (!value.IsEmpty)
					{
						_brush = new System.Drawing.SolidBrush(value);
					}

					_owner._styleInvalidated();
					_owner.OnBackColorChanged(System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the secondary color for the XInputPanel.
		/// </summary>
		internal System.Drawing.Color SecondaryColor
		{
			get { return _highlightColor; }
			set
			{
				if (_highlightColor != value)
				{
					_highlightColor = value;

					_owner._styleInvalidated();
					_owner.OnSecondaryColorChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the border width for the XInputPanel.
		/// </summary>
		internal int BorderWidth
		{
			get { return _borderWidth; }
			set
			{
				// Unlike the other setters, this raises no change event and only invalidates the
				// style; a width of zero or less means no border in UpdateStyle and no extra
				// padding in ApplyStyle.
				if (_borderWidth != value)
				{
					_borderWidth = value;

					_owner._styleInvalidated();
				}
			}
		}

		/// <summary>
		/// Gets or sets the border color of the XInputPanel.
		/// </summary>
		internal System.Drawing.Color BorderColor
		{
			get { return _borderColor; }
			set
			{
				if (_borderColor != value)
				{
					// Follows the same pattern as BackColor: an Empty colour leaves _borderBrush
					// null, and UpdateStyle then draws no border whatever BorderWidth is.
					if (_borderBrush != null)
					{
						_borderBrush.Dispose();
						_borderBrush = null;
					}

					_borderColor = value;

					if (!value.IsEmpty)
					{
						_borderBrush = new System.Drawing.SolidBrush(value);
					}

					_owner._styleInvalidated();
				}
			}
		}

		/// <summary>
		/// Gets the style context of the XInputPanel.
		/// </summary>
		internal StyleContext Styles
		{
			get
			{
				// The context is created on first use and refreshed in place when the owner flags
				// its theme dirty. Clearing the flag makes that refresh happen once per change,
				// and any read of Styles can trigger it.
				if (_effectiveTheme == null)
				{
					_effectiveTheme = new StyleContext(_owner);
				}

				if (_owner.IsThemeDirty)
				{
					_effectiveTheme.ReplaceInfo();
					_owner.IsThemeDirty = false;
				}

				return _effectiveTheme;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the operating system is Windows 11.
		/// </summary>
		internal bool IsWindows11
		{
			get { return C1.Util.Win.Win32.IsWin11(); }
		}

		/// <summary>
		/// Gets the XInputPanel's owner.
		/// </summary>
		internal C1.Win.InputPanel.C1InputPanel OwnerPanel
		{
			get { return _owner; }
		}

		/// <summary>
		///  Gets the inner panel of the XInputPanel.
		/// </summary>
		internal InnerPanel ContentPanel
		{
			get { return _contentElement; }
		}

		/// <summary>
		/// Releases both owned brushes and nulls them so UpdateStyle treats them as absent. The
		/// colour setters rebuild a brush only when given a colour that differs from the stored
		/// one.
		/// </summary>
		internal void DisposeBrushes()
		{
			if (_brush != null)
			{
				_brush.Dispose();
				_brush = null;
			}

			if (_borderBrush != null)
			{
				_borderBrush.Dispose();
				_borderBrush = null;
			}
		}

		/// <summary>
		/// Reapplies the current styles to the panel and its items.
		/// </summary>
		internal void RefreshStyle()
		{
			// Goes through Styles, so a dirty theme is refreshed before it is applied.
			ApplyStyle(Styles);
		}

		/// <summary>
		/// Updates the styles of the elements in the XInputPanel.
		/// </summary>
		protected override bool UpdateStyle(C1.Framework.DynamicStyle ds,
			C1.Framework.Element el)
		{
			// ds.Owner must be a StyleContext. Each handled name sets the dynamic style and
			// returns true; any other name returns false.
			StyleContext context = (StyleContext)ds.Owner;
			C1.Win.InputPanel.InputStyle curStyle = context.InputStyle;

			switch (ds.Name)
			{
				case "InputPanel":
					{
						// A custom BackColor takes precedence over the theme's Panel brush.
						if (_brush != null)
						{
							ds.BackBrushProvider = this;
						}
						else
						{
							ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.Panel);
						}

						// A border is drawn only when the width is positive and BorderColor is not
						// Empty.
						if (_borderWidth > 0)
						{
							if (_borderBrush != null)
							{
								ds.Border = context.GetThickness(_borderWidth);
								ds.BorderBrush = _borderBrush;
							}
						}

						ds.BackImage = _backImage;
						return true;
					}

				case "VScrollArrow":
					{
						// The glyph is chosen by identity: the up image gets ArrowUp and any other
						// element gets ArrowDown.
						C1.Win.InputPanel.StyleGlyph glyph =
							(el == _vertUpImg) ?
								C1.Win.InputPanel.StyleGlyph.ArrowUp :
								C1.Win.InputPanel.StyleGlyph.ArrowDown;

						// The arrow colour follows the element's enabled state, and ds.RightToLeft
						// is passed through to the coloured glyph.
						if (el.IsEnabled)
						{
							ds.BackImage = curStyle.GlyphSet.GetColored(glyph,
								curStyle.ColorSet[C1.Win.InputPanel.StyleColor.ScrollBarArrow],
								ds.RightToLeft);
						}
						else
						{
							ds.BackImage = curStyle.GlyphSet.GetColored(glyph,
								curStyle.ColorSet[C1.Win.InputPanel.StyleColor.ScrollBarArrowDisabled],
								ds.RightToLeft);
						}

						return true;
					}

				case "HScrollArrow":
					{
						C1.Win.InputPanel.StyleGlyph glyph =
							(el == _horizUpImg) ? 
								C1.Win.InputPanel.StyleGlyph.ArrowLeft :
								C1.Win.InputPanel.StyleGlyph.ArrowRight;

						if (el.IsEnabled)
						{
							ds.BackImage = curStyle.GlyphSet.GetColored(glyph,
								curStyle.ColorSet[C1.Win.InputPanel.StyleColor.ScrollBarArrow],
								ds.RightToLeft);
						}
						else
						{
							ds.BackImage = curStyle.GlyphSet.GetColored(glyph,
								curStyle.ColorSet[C1.Win.InputPanel.StyleColor.ScrollBarArrowDisabled],
								ds.RightToLeft);
						}

						return true;
					}

				case "VScrollBarButton":
				case "HScrollBarButton":
					{
						ds.Border = new C1.Framework.Thickness(1);

						C1.Win.InputPanel.StyleColor colorKind;

						// States are checked in priority order: disabled, then pressed, then hot,
						// then normal. A pressed button under the mouse therefore gets the pressed
						// brush and border.
						if (!el.IsEnabled)
						{
							colorKind = C1.Win.InputPanel.StyleColor.ScrollBarButtonDisabledBorder;
							ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarButtonDisabled);
						}
						else if (el.IsPressed)
						{
							colorKind = C1.Win.InputPanel.StyleColor.ScrollBarButtonPressedBorder;
							ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarButtonPressed);
						}
						else if (el.IsHot)
						{
							colorKind = C1.Win.InputPanel.StyleColor.ScrollBarButtonHotBorder;
							ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarButtonHot);
						}
						else
						{
							colorKind = C1.Win.InputPanel.StyleColor.ScrollBarButtonBorder;
							ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarButton);
						}

						ds.BorderBrush = curStyle.ColorSet.GetBrush(colorKind);

						return true;
					}

				case "VScrollBarThumb":
				case "HScrollBarThumb":
					{
						// A disabled thumb keeps its base style with no border, yet the case still
						// reports the style as handled.
						if (el.IsEnabled)
						{
							ds.Border = new C1.Framework.Thickness(1);

							C1.Win.InputPanel.StyleColor colorKind;

							if (el.IsPressed)
							{
								colorKind = C1.Win.InputPanel.StyleColor.ScrollBarThumbPressedBorder;
								ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarThumbPressed);
							}
							else if (el.IsHot)
							{
								colorKind = C1.Win.InputPanel.StyleColor.ScrollBarThumbHotBorder;
								ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarThumbHot);
							}
							else
							{
								colorKind = C1.Win.InputPanel.StyleColor.ScrollBarThumbBorder;
								ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarThumb);
							}

							ds.BorderBrush = curStyle.ColorSet.GetBrush(colorKind);
						}

						return true;
					}

				// Both tracks use the same ScrollBarTrack brush.
				case "VScrollBarPage":
					ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarTrack);
					return true;

				case "HScrollBarPage":
					ds.BackBrushProvider = curStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ScrollBarTrack);
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Applies the given styles to the panel, its scroll bars and its items.
		/// </summary>
		internal void ApplyStyle(StyleContext context)
		{
			C1.Win.InputPanel.InputStyle theme = context.InputStyle;

			// The style is cloned so the per-panel changes below stay off the style object the
			// context hands out.
			_contentElement.Style = context[C1.Win.InputPanel.XElementStyles.InnerPanel].Clone();
			_contentElement.Style.ChildSpacing = context.ConvertToSize(_owner.ChildSpacing);

			C1.Framework.Style panelStyle = context[C1.Win.InputPanel.XElementStyles.InputPanel].Clone();
			panelStyle.Padding = context.ScalePadding(_owner.Padding);

			// Border space is added to the owner's scaled padding whenever BorderWidth is
			// positive, regardless of BorderColor.
			if (_borderWidth > 0)
			{
				panelStyle.Padding = panelStyle.Padding.Inflate(context.GetBorderPadding(_borderWidth));
			}

			// None clips at the top-left, Center clips centred, Stretch stretches and Zoom scales;
			// any value not listed keeps the scaling of the context's InputPanel style.
			switch (_backImageLayout)
			{
				case System.Windows.Forms.ImageLayout.None:
					panelStyle.BackImageScaling = C1.Framework.ImageScaling.Clip;
					panelStyle.BackImageAlignment = C1.Framework.ImageAlignment.LeftTop;
					break;

				case System.Windows.Forms.ImageLayout.Tile:
					panelStyle.BackImageScaling = C1.Framework.ImageScaling.Tile;
					break;

				case System.Windows.Forms.ImageLayout.Center:
					panelStyle.BackImageScaling = C1.Framework.ImageScaling.Clip;
					panelStyle.BackImageAlignment = C1.Framework.ImageAlignment.CenterCenter;
					break;

				case System.Windows.Forms.ImageLayout.Stretch:
					panelStyle.BackImageScaling = C1.Framework.ImageScaling.Stretch;
					break;

				case System.Windows.Forms.ImageLayout.Zoom:
					panelStyle.BackImageScaling = C1.Framework.ImageScaling.Scale;
					break;
			}

			panelStyle.Font = _owner.Font;
			Style = panelStyle;

			C1.Framework.ScrollBarElement scrollBarV = ScrollBarVertical;
			// Each bar gets the context zoom factor and styles for its arrows, line buttons, page
			// areas and thumb; arrow sizes come from the theme glyph sizes through ConvertToSize.
			scrollBarV.ProportionalThumb = true;
			scrollBarV.ZoomFactor = context.ZoomFactor;
			scrollBarV.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollBar];
			_vertUpImg.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollArrow];
			_vertUpImg.Size = context.ConvertToSize(theme.GlyphSet.GetSize(C1.Win.InputPanel.StyleGlyph.ArrowUp));
			_vertDownImg.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollArrow];
			_vertDownImg.Size = context.ConvertToSize(theme.GlyphSet.GetSize(C1.Win.InputPanel.StyleGlyph.ArrowDown));
			scrollBarV.LineUpButton.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollBarButton];
			scrollBarV.LineDownButton.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollBarButton];
			scrollBarV.PageUpButton.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollBarPage];
			scrollBarV.PageDownButton.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollBarPage];
			scrollBarV.Thumb.Style = context[C1.Win.InputPanel.XDropDownStyles.VScrollBarThumb];
			// The thumb image is cleared, so the thumb is drawn from its style alone.
			scrollBarV.Thumb.Image = null;

			C1.Framework.ScrollBarElement scrollBarH = ScrollBarHorizontal;
			scrollBarH.ProportionalThumb = true;
			scrollBarH.ZoomFactor = context.ZoomFactor;
			scrollBarH.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollBar];
			_horizUpImg.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollArrow];
			_horizUpImg.Size = context.ConvertToSize(theme.GlyphSet.GetSize(C1.Win.InputPanel.StyleGlyph.ArrowLeft));
			_horizDownImg.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollArrow];
			_horizDownImg.Size = context.ConvertToSize(theme.GlyphSet.GetSize(C1.Win.InputPanel.StyleGlyph.ArrowRight));
			scrollBarH.LineUpButton.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollBarButton];
			scrollBarH.LineDownButton.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollBarButton];
			scrollBarH.PageUpButton.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollBarPage];
			scrollBarH.PageDownButton.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollBarPage];
			scrollBarH.Thumb.Style = context[C1.Win.InputPanel.XDropDownStyles.HScrollBarThumb];
			scrollBarH.Thumb.Image = null;

			// Every item restyles itself from the same context, so the items and the panel share
			// one theme.
			foreach (C1.Win.InputPanel.InputComponent item in _owner.Items)
			{
				item.XInputElement.ApplyStyle(context);
			}
		}

		public override void Layout(System.Drawing.Graphics g)
		{
			// A first pass runs, then the owner's AdjustLayout; if that leaves the panel dirty,
			// exactly one more base pass follows.
			base.Layout(g);

			_owner.AdjustLayout();

			if (IsDirty)
			{
				base.Layout(g);
			}
		}

		/// <summary>
		/// Every setter reports style invalidation and changes to this owner, and it supplies
		/// Padding, ChildSpacing, Font and Items to ApplyStyle.
		/// </summary>
		private C1.Win.InputPanel.C1InputPanel _owner;

		private string _toolTipText = string.Empty;

		private System.Drawing.Color _backColor = System.Drawing.Color.Empty;
		/// <summary>
		/// Owned brush for BackColor; it is null while BackColor is Empty.
		/// </summary>
		private System.Drawing.Brush _brush;

		private System.Drawing.Image _backImage;
		private System.Windows.Forms.ImageLayout _backImageLayout;

		private int _borderWidth;
		/// <summary>
		/// Backing field of SecondaryColor; here it is only stored and announced, and UpdateStyle
		/// does not read it.
		/// </summary>
		private System.Drawing.Color _highlightColor = System.Drawing.Color.Empty;
		private System.Drawing.Color _borderColor = System.Drawing.Color.Empty;
		private System.Drawing.Brush _borderBrush;

		/// <summary>
		/// Created lazily by Styles.
		/// </summary>
		private StyleContext _effectiveTheme;

		private InnerPanel _contentElement;

		private C1.Framework.ImageElement _vertUpImg;
		private C1.Framework.ImageElement _vertDownImg;

		private C1.Framework.ImageElement _horizUpImg;
		private C1.Framework.ImageElement _horizDownImg;
	}
}
