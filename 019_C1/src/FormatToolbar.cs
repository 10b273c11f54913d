/*
 * Presents a row of formatting controls (font-style buttons, an alignment chooser, color buttons,
 * histogram options and an icon picker) and maps them to and from a rule's ItemStyle.
 * ApplyViewOptions stores the view options, and together with RuleType these decide which controls
 * are visible. Each property getter reports an empty or default value for a hidden control, so
 * visibility directly shapes what SaveToRule writes. LoadFromRule and SaveToRule wrap their work
 * in BeginUpdate/EndUpdate, and while that counter is nonzero, control events raise no
 * PropertyChanged. Outside an update, a change in any control raises a single PropertyChanged
 * named "Format".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using C1.Win.RulesManager.Localization;

	internal class FormatToolbar : StyledFlowPanel, IRuleTypePanel, IUpdatable, INotifyPropertyChanged, IAccessibleItem, IDisposable
    {
		// METHODS

        public FormatToolbar()
        {
            // Assigned to the field rather than the RuleType property, so UpdateToolbar does not
            // run here; visibility is settled only once ApplyViewOptions supplies options.
            _ruleType = RuleTypes.Solid;

            EqualizeHeights = true;

            this.Style = new Style();

            // The IsPressed state of these four buttons is what the FontStyle property reads and
            // writes.
            this.bold		= new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.DeleteRuleCaption, 24), EditorMode.Editable)		{ Name = "Bold",		ToolTipText = Strings.ToolTip.AlignmentButton };
            this.italic		= new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.MoveUpCaption, 24), EditorMode.Editable)	{ Name = "Italic",		ToolTipText = Strings.ToolTip.ItalicFontStyleButton };
            this.underline	= new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.MoveDownCaption, 24), EditorMode.Editable)	{ Name = "Underline",	ToolTipText = Strings.ToolTip.UnderlineFontStyleButton };
            this.strikeOut	= new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.OkCaption, 24), EditorMode.Editable)	{ Name = "Strikeout",	ToolTipText = Strings.ToolTip.StrikeoutFontStyleButton };

            this.alignment	= new AlignmentChooser()						{ Name = "Alignment",		ToolTipText = Strings.ToolTip.AlignmentButton };

            this.separatorx		= new TextBoxFrame();

			this.foreColor		= new ColorButton(IconExtensions.ToPathIcon(IconCatalog.Instance.CancelCaption, new Size(32, 20)))	{ Name = "u",			ToolTipText = Strings.ToolTip.ForeColorButton };
			this.backColor		= new ColorButton(IconExtensions.ToPathIcon(IconCatalog.Instance.ApplyCaption, new Size(32, 20)))	{ Name = "v",			ToolTipText = Strings.ToolTip.BackColorButton };
			this.borderColor	= new ColorButton(IconExtensions.ToPathIcon(IconCatalog.Instance.ConditionCaption, new Size(32, 20)))	{ Name = "w",			ToolTipText = Strings.ToolTip.BorderColorButton };

            this.separatory = new TextBoxFrame();

            this.histogram = new ColorButton(IconExtensions.ToPathIcon(IconCatalog.Instance.NoneCaption, new Size(32, 20))) { Name = "Histogram", ToolTipText = Strings.ToolTip.HistogramButton };
            this.gradientHistogram = new ClickableIconElement() { Name = "y", ToolTipText = Strings.ToolTip.GradientHistogramButton };

            this.iconList = new IconPicker() { ToolTipText = Strings.ToolTip.IconsButton };

			// Every control feeds the same handler, so PropertyChanged carries no detail about
			// which control changed; listeners learn only that something in the toolbar changed
			// and must re-read all of it.
			bold.Click				+= OnToolbarClick;
			italic.Click			+= OnToolbarClick;
			underline.Click		+= OnToolbarClick;
			strikeOut.Click			+= OnToolbarClick;

			alignment.ValueChanged	+= OnToolbarClick;
			foreColor.ValueChanged	+= OnToolbarClick;
			backColor.ValueChanged	+= OnToolbarClick;
			borderColor.ValueChanged	+= OnToolbarClick;

			histogram.ValueChanged	+= OnToolbarClick;
			gradientHistogram.Click		+= OnToolbarClick;

            iconList.ValueChanged += OnToolbarClick;

			// Insertion order sets the display order in the panel and also the order that
			// ResetHeights and the accessible Children list return.
			this.Children.Add(bold);
			this.Children.Add(italic);
			this.Children.Add(underline);
			this.Children.Add(strikeOut);
			this.Children.Add(alignment);

			this.Children.Add(separatorx);

			this.Children.Add(foreColor);
			this.Children.Add(backColor);
			this.Children.Add(borderColor);

            this.Children.Add(separatory);

            this.Children.Add(histogram);
            this.Children.Add(gradientHistogram);
            this.Children.Add(iconList);
        }

        /// <summary>
        /// Does nothing until ApplyViewOptions has stored options. Back color belongs only to solid
        /// rules, while the second separator, histogram color, histogram toggle and icon picker
        /// appear only for gradient rules; font style, alignment, text color and border color
        /// depend on the options alone. Runs again whenever RuleType changes.
        /// </summary>
        private void UpdateToolbar()
        {
            if (_options != null)
            {
                this.bold.Visible = _options.IsFontStyleVisible;
                this.italic.Visible = _options.IsFontStyleVisible;
                this.underline.Visible = _options.IsFontStyleVisible;
                this.strikeOut.Visible = _options.IsFontStyleVisible;

                this.alignment.Visible = _options.IsTextAlignVisible;
                // The first separator is shown when at least one control placed before it can be
                // visible.
                this.separatorx.Visible = _options.IsFontStyleVisible || _options.IsTextAlignVisible;

                this.foreColor.Visible = _options.IsTextColorVisible;
                this.backColor.Visible = this.RuleType == RuleTypes.Solid && _options.IsBackColorVisible;
                this.borderColor.Visible = _options.IsBorderColorVisible;

                this.separatory.Visible = RuleType == RuleTypes.Gradient && (_options.IsTextColorVisible || _options.IsBorderColorVisible || _options.IsHistogramVisible || _options.IsIconsButtonVisible);

                this.histogram.Visible = RuleType == RuleTypes.Gradient && _options.IsHistogramVisible;
                this.gradientHistogram.Visible = RuleType == RuleTypes.Gradient && _options.IsHistogramVisible;

                this.iconList.Visible = RuleType == RuleTypes.Gradient && _options.IsIconsButtonVisible;
            }
        }

		/// <summary>
		/// Collects, in Children order, the children that are IconButtonElement instances and are
		/// both visible and enabled; other children are skipped, and the list is empty when none
		/// qualify.
		/// </summary>
		public List<Element> ResetHeights()
		{
			List<Element> buttons = new List<Element>();

			foreach (object child in this.Children)
			{
				IconButtonElement childToolbarButton = child as IconButtonElement;
				if (childToolbarButton != null && childToolbarButton.IsVisible && childToolbarButton.IsEnabled)
					buttons.Add(childToolbarButton);
			}

			return buttons;
		}

		/// <summary>
		/// Skipped while an update is already in progress or when the toolbar is hidden. The
		/// BeginUpdate/EndUpdate pair keeps events raised by the assignments below from producing a
		/// "Format" PropertyChanged, so loading a rule is not reported as a user edit.
		/// </summary>
		public void LoadFromRule(IRule rule)
		{
			if (!IsUpdating && this.IsVisible)
			{
				this.BeginUpdate();

				// styles
				if (rule?.Style == null)
				{
                    // A null rule, or a rule without a style, resets every control to its empty
                    // default.
                    this.FontStyle = FontStyle.Regular;
                    this.TextAlignment = 0;

					this.ForeColor = Color.Empty;
					this.BackColor = Color.Empty;
					this.BorderColor = Color.Empty;

					this.HistogramColor = Color.Empty;
                    this.IsHistogramEnabled = false;
                    this.IconList = null;
                }
				else
				{
					this.FontStyle = rule.Style.FontStyle;
                    this.TextAlignment = rule.Style.TextAlignment;

                    this.ForeColor = rule.Style.ForeColor;
					this.BorderColor = rule.Style.BorderColor;

                    // Only the controls for the current rule type are loaded. For a solid rule,
                    // the histogram and icon controls keep whatever values they already had; for a
                    // gradient rule, the back color does.
                    if (this.RuleType == RuleTypes.Solid)
					{
						this.BackColor = rule.Style.BackColor;
					}
					else if (this.RuleType == RuleTypes.Gradient)
					{
						if (rule.Style.Gradient != null)
						{
							this.HistogramColor = rule.Style.Gradient.HistogramColor;
							this.IsHistogramEnabled = rule.Style.Gradient.IsGradientHistogram;
							this.IconListMode = rule.Style.Gradient.IconList;
						}
						else
						{
							this.HistogramColor = Color.Empty;
							this.IsHistogramEnabled = false;
							this.IconList = null;
						}
					}
				}

				this.EndUpdate();
			}
		}

		/// <summary>
		/// Writes nothing when the toolbar is hidden, while updating, or when the rule or its Style
		/// is null; the Style is never created here. Because each getter returns an empty value for
		/// a hidden control, a hidden option overwrites the rule's value. For example, with
		/// IsTextColorVisible false, ForeColor reads Color.Empty, and that is what
		/// rule.Style.ForeColor receives.
		/// </summary>
		public void SaveToRule(IRule rule)
		{
			if (this.IsVisible && !this.IsUpdating)
			{
				if (rule?.Style != null)
				{
					this.BeginUpdate();

					// styles
					rule.Style.FontStyle = this.FontStyle;
                    rule.Style.TextAlignment = TextAlignment;

					rule.Style.ForeColor = ForeColor;
					rule.Style.BorderColor	= BorderColor;

					// A solid rule keeps its back color and drops any gradient settings; a
					// gradient rule gets an empty back color and a GradientSettings object created
					// on demand.
					if (this.RuleType == RuleTypes.Solid)
					{
						rule.Style.BackColor = BackColor;
						rule.Style.Gradient = null;
					}
					else if (this.RuleType == RuleTypes.Gradient)
					{
						rule.Style.BackColor = Color.Empty;

						if (rule.Style.Gradient == null)
						{
							rule.Style.Gradient = new GradientSettings();
						}

						rule.Style.Gradient.HistogramColor = this.HistogramColor;

                        // Histogram points exist only while a histogram color is set: an empty
                        // color clears them, otherwise they are taken from the background points.
                        // GradientRuleCondition.SaveToRule also assigns HistogramPoints and
                        // IconPoints, so whichever of the two saves runs last decides their final
                        // value.
                        if (rule.Style.Gradient.HistogramColor.IsEmpty)
                        {
                            rule.Style.Gradient.HistogramPoints = null;
                        }
                        else
                        {
                            rule.Style.Gradient.HistogramPoints = rule.Style.Gradient.BackgroundPoints;
                        }

						rule.Style.Gradient.IsGradientHistogram = this.IsHistogramEnabled;

						rule.Style.Gradient.IconList = this.IconListMode;
                        // The same rule applies to icons: IconListKey.None, which the getter also
                        // returns when the picker is hidden, clears IconPoints.
                        if (rule.Style.Gradient.IconList == IconListKey.None)
                        {
                            rule.Style.Gradient.IconPoints = null;
                        }
                        else
                        {
                            rule.Style.Gradient.IconPoints = rule.Style.Gradient.BackgroundPoints;
                        }
                    }

                    this.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Replaces the stored options and recomputes visibility at once; passing null leaves the
		/// controls' current visibility untouched because UpdateToolbar ignores null options.
		/// </summary>
		public void ApplyViewOptions(IViewOptions options)
		{
            _options = options;
            UpdateToolbar();
		}

		/// <summary>
		/// Calls nest: two BeginUpdate calls need two EndUpdate calls before IsUpdating turns
		/// false.
		/// </summary>
		public void BeginUpdate()
		{
			_lockUpdate++;
		}

		public void EndUpdate()
		{
			// Clamped at zero so an unmatched EndUpdate cannot push the counter negative and leave
			// IsUpdating stuck true; for example, Begin, End, End still ends at 0.
			_lockUpdate--;

			if (_lockUpdate <= 0)
				_lockUpdate = 0;
		}

		// PROPERTIES

		public bool IsUpdating => _lockUpdate != 0;

		/// <summary>
		/// Setting the same value does nothing. A different value re-runs UpdateToolbar, which may
		/// hide controls and therefore change what the getters report.
		/// </summary>
		public RuleTypes RuleType
		{
			get
			{
				return _ruleType;
			}
			set
			{
				if (_ruleType != value)
				{
					_ruleType = value;
                    UpdateToolbar();
                }
			}
		}

		// -----

		public FontStyle FontStyle
		{
			get
			{
				// Combines the flags of buttons that are both pressed and visible. For example,
				// bold and underline pressed give Bold | Underline (1 | 4 = 5); a hidden button
				// contributes nothing even if pressed.
				FontStyle fs = 0;

				if (bold.IsPressed && bold.IsVisible)				fs |= FontStyle.Bold;
				if (italic.IsPressed && italic.IsVisible)			fs |= FontStyle.Italic;
				if (underline.IsPressed && underline.IsVisible)		fs |= FontStyle.Underline;
				if (strikeOut.IsPressed && strikeOut.IsVisible)		fs |= FontStyle.Strikeout;

				return fs;
			}
			set
			{
				// The setter ignores visibility and touches only buttons whose pressed state
				// actually changes, marking just those dirty.
				bool boldPressed = ((value & FontStyle.Bold) > 0);
				if (bold.IsPressed != boldPressed)
				{
					bold.IsPressed = boldPressed;
					bold.SetDirty(true);
				}

				bool italicPressed = ((value & FontStyle.Italic) > 0);
				if (italic.IsPressed != italicPressed)
				{
					italic.IsPressed = italicPressed;
					italic.SetDirty(true);
				}

				bool underlinePressed = ((value & FontStyle.Underline) > 0);
				if (underline.IsPressed != underlinePressed)
				{
					underline.IsPressed = underlinePressed;
					underline.SetDirty(true);
				}

				bool strikeOutPressed = ((value & FontStyle.Strikeout) > 0);
				if (strikeOut.IsPressed != strikeOutPressed)
				{
					strikeOut.IsPressed = strikeOutPressed;
					strikeOut.SetDirty(true);
				}
			}
		}

		public ContentAlignment TextAlignment
		{
			get
            {
                // 0 matches no named ContentAlignment value, so a hidden alignment chooser saves
                // as no alignment.
                if (!alignment.IsVisible)
                    return 0;

                return alignment.Value;
            }
			set
            {
                alignment.Value = value;
            }
		}

		/// <summary>
		/// Specifies the font color of a value field.
		/// </summary>
		public Color ForeColor
		{
			get
            {
                // Returns Color.Empty when the button is hidden. The setter writes to the button
                // regardless of visibility, so a color loaded while hidden appears once the button
                // is shown.
                if (!foreColor.IsVisible)
                    return Color.Empty;

                return foreColor.Value;
            }
			set
            {
                foreColor.Value = value;
            }
		}

		public Color BackColor
		{
			get
            {
                // Once options are applied, this button is hidden for gradient rules, so they read
                // Color.Empty here.
                if (!backColor.IsVisible)
                    return Color.Empty;

                return backColor.Value;
            }
			set
            {
                backColor.Value = value;
            }
		}

        /// <summary>
        /// Gets or sets the solid border color of the rule.
        /// </summary>
		public Color BorderColor
		{
			get
			{
                if (!borderColor.IsVisible)
                    return Color.Empty;

                return borderColor.Value;
			}
			set
            {
                borderColor.Value = value;
            }
		}

		public Color HistogramColor
		{
			get
			{
                if (!histogram.IsVisible)
                    return Color.Empty;

                return histogram.Value;
			}
			set
			{
                histogram.Value = value;
			}
		}

		public bool IsHistogramEnabled
		{
			get
            {
                if (!gradientHistogram.IsVisible)
                    return false;

                return gradientHistogram.IsPressed;
            }
			set
			{
                // As in the FontStyle setter, only a change of pressed state updates the control
                // and marks it dirty.
                if (gradientHistogram.IsPressed != value)
                {
                    gradientHistogram.IsPressed = value;
                    gradientHistogram.SetDirty(true);
                }
            }
        }

		/// <summary>
		/// Specifies the appearance of the value field.
		/// </summary>
		public IList<C1.Framework.C1Icon> IconList
        {
			get
            {
                // Returns null when the icon picker is hidden, which is the case for solid rules
                // once options are applied.
                if (!this.iconList.IsVisible)
                    return null;

                return this.iconList.Value;
            }
			set
            {
                this.iconList.Value = value;
            }
		}

        public IconListKey IconListMode
        {
            get
            {
                // IconListKey.None when hidden; SaveToRule turns that into null IconPoints.
                if (!iconList.IsVisible)
                    return IconListKey.None;

                return iconList.SelectedIcon;
            }
            set
            {
                iconList.SelectedIcon = value;
            }
        }

		// FIELDS

		private IViewOptions _options;
		private IconButtonElement bold;
		private IconButtonElement italic;
		private IconButtonElement underline;
		private IconButtonElement strikeOut;
		private AlignmentChooser alignment;
		private TextBoxFrame separatorx;
		private ColorButton foreColor;
		private ColorButton backColor;
		private ColorButton borderColor;
		private TextBoxFrame separatory;
		private ColorButton histogram;
		private ClickableIconElement gradientHistogram;
		private IconPicker iconList;
		private AccessibleObject accessibleObject;
		private RuleTypes _ruleType;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; a nonzero value means IsUpdating and suppresses
		/// PropertyChanged.
		/// </summary>
		private int _lockUpdate;

        #region IStyle

        /// <summary>
        /// Style.
        /// </summary>
        public override void ApplyStyles(RulesManagerStyles s)
        {
            // Base styles are applied first and then partly overridden: with a non-null s, the
            // border takes the common line width in three slots and zero in the second Thickness
            // slot, and only the last two corners take the rules toolbar radius.
            base.ApplyStyles(s);

            if (s != null)
            {
                var common = s.Common;
                int lineW = (int)common.Line;

                Style.Border = new Thickness(lineW, 0, lineW, lineW);
                Style.BorderColor = common.BorderColor;
                Style.Corners = new Corners(0, 0, (int)s.Rules.ToolbarCorners, (int)s.Rules.ToolbarCorners);
            }
        }
        #endregion

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Silent while IsUpdating, so changes made inside LoadFromRule or SaveToRule do not reach
		/// listeners; the property name is always "Format", and hidden state is not checked here.
		/// </summary>
		protected void RaisePropertyChanged()
		{
			if (!IsUpdating)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Format"));
			}
		}

		protected void OnToolbarClick(object sender, EventArgs e)
		{
			RaisePropertyChanged();
		}

		#endregion

		#region IAccessibleItem

		Element IAccessibleItem.OwnerElement
		{
			get
			{
				return this;
			}
		}

		string IAccessibleItem.Description
		{
			get
			{
				return string.Empty;
			}
        }

        void IAccessibleItem.Select()
        {

        }

        AccessibleRole IAccessibleItem.Role
		{
			get
			{
				return AccessibleRole.ToolBar;
			}
		}

		/// <summary>
		/// Built fresh on every read from the children that implement IAccessibleItem; children
		/// that do not implement it are left out.
		/// </summary>
		ArrayList IAccessibleItem.Children =>
            new ArrayList(this.Children.OfType<IAccessibleItem>().ToList());

        AccessibleObject IAccessibleItem.Accessible
		{
			get
			{
				// Created on first request and cached for later reads.
				if (this.accessibleObject == null)
					this.accessibleObject = new TextBoxAccessibleObject(this);
				return this.accessibleObject;
			}
		}

		string IAccessibleItem.Name
		{
			get
			{
				return "Format Toolbar";
			}
		}

        string IAccessibleItem.Value
        {
            get
            {
                return string.Empty;
            }
            set { }
        }

        AccessibleStates IAccessibleItem.States
		{
			get
			{
				AccessibleStates as2 = 0;
				// Reported as unavailable when the toolbar is disabled or hidden; otherwise no
				// state flags are set.
				if (!IsEnabled || !this.IsVisible)
					as2 |= AccessibleStates.Unavailable;
				return as2;
			}
        }

        void IAccessibleItem.Activate() { }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does work. It detaches OnToolbarClick from the controls and
            // disposes the alignment chooser and the color buttons; the font-style buttons and the
            // histogram toggle are only unsubscribed.
            if (disposing)
            {
                if (bold != null) bold.Click -= OnToolbarClick;
                if (italic != null) italic.Click -= OnToolbarClick;
                if (underline != null) underline.Click -= OnToolbarClick;
                if (strikeOut != null) strikeOut.Click -= OnToolbarClick;

                if (alignment != null) { alignment.ValueChanged -= OnToolbarClick; alignment.Dispose(); }
                if (foreColor != null) { foreColor.ValueChanged -= OnToolbarClick; foreColor.Dispose(); }
                if (backColor != null) { backColor.ValueChanged -= OnToolbarClick; backColor.Dispose(); }
                if (borderColor != null) { borderColor.ValueChanged -= OnToolbarClick; borderColor.Dispose(); }

                if (histogram != null) { histogram.ValueChanged -= OnToolbarClick; histogram.Dispose(); }
                if (gradientHistogram != null) gradientHistogram.Click -= OnToolbarClick;
            }
        }
        #endregion
    }
