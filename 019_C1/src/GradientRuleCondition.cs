/*
 * Edits the minimum, middle and maximum points of a gradient rule through three labelled
 * GradientPointEditor rows and stores them in the rule's GradientSettings. LoadFromRule maps the
 * rule's BackgroundPoints onto the three editors (first, middle index and last). SaveToRule writes
 * the three editor points back as background, histogram and icon points and also sets the rule's
 * expression. A nestable update counter suppresses the "Condition" PropertyChanged that each
 * editor change would otherwise raise. The panel shows itself only when the view options allow
 * gradient rules.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Localization;
using System.Linq;

	#region GradientRuleCondition

	internal class GradientRuleCondition : StyledColumnPanel, IVisibilityHost, IRuleTypePanel, IUpdatable, INotifyPropertyChanged, IAccessibleItem, IDisposable
	{
		#region CONSTANTS

		private const int	ROW_GAP = 4;

		#endregion

        // METHODS

		#region Constructor

		public GradientRuleCondition()
		{
			// The minimum and maximum editors choose between their extreme-value type, a number
			// and a percentage; the middle editor's list starts with NotSelected instead of an
			// extreme.
			var pointTypes = new KeyValuePair<GradientPointType, string>[]
            {
                new KeyValuePair<GradientPointType, string>(GradientPointType.MinValue, Strings.GradientPointType.MinValue),
                new KeyValuePair<GradientPointType, string>(GradientPointType.Numeric,  Strings.GradientPointType.Numeric),
                new KeyValuePair<GradientPointType, string>(GradientPointType.Percent,  Strings.GradientPointType.Percent),
            };

            var pointTypesMid = new KeyValuePair<GradientPointType, string>[]
            {
                new KeyValuePair<GradientPointType, string>(GradientPointType.NotSelected, Strings.GradientPointType.NotSelected),
                new KeyValuePair<GradientPointType, string>((GradientPointType)255, "-"),
                new KeyValuePair<GradientPointType, string>(GradientPointType.Numeric,  Strings.GradientPointType.Numeric),
                new KeyValuePair<GradientPointType, string>(GradientPointType.Percent,  Strings.GradientPointType.Percent),
            };

            var pointTypesMax = new KeyValuePair<GradientPointType, string>[]
            {
                new KeyValuePair<GradientPointType, string>(GradientPointType.MaxValue, Strings.GradientPointType.MaxValue),
                new KeyValuePair<GradientPointType, string>(GradientPointType.Numeric, Strings.GradientPointType.Numeric),
                new KeyValuePair<GradientPointType, string>(GradientPointType.Percent, Strings.GradientPointType.Percent),
            };            

			// CREATE ELEMENTS

            minPointTitle = new LabelElement(Strings.MinPoint);
            minPointValue = new GradientPointEditor(pointTypes)	{ Name = "MinPoint" };
            minPointValue.ColorPicker.ToolTipText = Strings.ToolTip.MinPointButton;

            midPointTitle = new LabelElement(Strings.CenterPoint);
            midPointValue = new GradientPointEditor(pointTypesMid) { Name = "MidPoint" };
            midPointValue.ColorPicker.ToolTipText = Strings.ToolTip.MidPointButton;

			maxPointTitle = new LabelElement(Strings.MaxPoint);
			maxPointValue = new GradientPointEditor(pointTypesMax) { Name = "MaxPoint" };
			maxPointValue.ColorPicker.ToolTipText = Strings.ToolTip.MaxPointButton;

			// SUBSCRIBE EVENTS

            minPointValue.PropertyChanged += OnPointChanged;
			// All three editors share OnPointChanged, so listeners hear only "Condition" and must
			// re-read every point.
			midPointValue.PropertyChanged += OnPointChanged;
			maxPointValue.PropertyChanged += OnPointChanged;

			// SETUP CONTROLS

			this.Style = new Style();
			// Row spacing is ROW_GAP (4) scaled for the current DPI, with the same value in both
			// dimensions.
			this.Style.ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSquareSize(ROW_GAP);
			
			// ADD CONTROLS

			this.Children.Add(minPointTitle);
            this.Children.Add(minPointValue);

            this.Children.Add(midPointTitle);
			this.Children.Add(midPointValue);

			this.Children.Add(maxPointTitle);
            this.Children.Add(maxPointValue);
        }
		#endregion

        // METHODS

		#region IRuleTypePanel Members

		public List<Element> ResetWidths()
		{
			// Gathers, in min, mid, max order, the elements that each visible and enabled editor
			// returns from DistributeWidths; a hidden or disabled editor contributes nothing.
			List<Element> visibleButtons = new List<Element>();
            
            if (minPointValue.IsVisible && minPointValue.IsEnabled)
				visibleButtons.AddRange(this.minPointValue.DistributeWidths());

			if (midPointValue.IsVisible && midPointValue.IsEnabled)
				visibleButtons.AddRange(this.midPointValue.DistributeWidths());

			if (maxPointValue.IsVisible && maxPointValue.IsEnabled)
				visibleButtons.AddRange(this.maxPointValue.DistributeWidths());

			return visibleButtons;
		}

		public void LoadFromRule(IRule rule)
		{
			// Skipped when hidden or already updating. The update bracket keeps editor changes
			// from raising "Condition" while the rule is loaded.
			if (this.IsVisible && !this.IsUpdating)
			{
				this.BeginUpdate();

				if (rule?.Style == null)
				{
					this.minPointValue.ResetHeights();
					this.midPointValue.ResetHeights();
					this.maxPointValue.ResetHeights();
				}
				else
				{
                    // count is 0 when Gradient or its BackgroundPoints is null, and that value
                    // drives the fallbacks below.
                    int count = (rule.Style.Gradient?.BackgroundPoints == null) ? 0 : rule.Style.Gradient.BackgroundPoints.Length;

                    if (count > 0)
                    {
                        this.minPointValue.Point = rule.Style.Gradient.BackgroundPoints[0];
                    }
                    else
                    {
                        // Without gradient points, the minimum editor is reset and seeded with the
                        // rule's solid back color.
                        this.minPointValue.ResetHeights();

                        this.minPointValue.PointColor = rule.Style.BackColor;
                    }


                    if (count > 1)
                    {
                        // Max takes the last point and mid the point at count / 2. With 3 points,
                        // mid is index 1 and max index 2, which matches the layout SaveToRule
                        // writes. With 2 points, both indexes are 1, the points are equal, and the
                        // mid editor is reset. With 5 points, mid is index 2.
                        var gp = rule.Style.Gradient.BackgroundPoints[count - 1];
                        var mid = rule.Style.Gradient.BackgroundPoints[count / 2];

                        this.maxPointValue.Point = gp;

                        if (!object.Equals(gp, mid))
                            this.midPointValue.Point = mid;
                        else
                            this.midPointValue.ResetHeights();
                    }
                    else
                    {
                        // A single point, or none, leaves both the middle and maximum editors
                        // reset.
                        this.midPointValue.ResetHeights();
                        this.maxPointValue.ResetHeights();
                    }
				}

				this.EndUpdate();
			}
		}
		
		public void SaveToRule(IRule rule)
		{
			// Skipped when hidden, while updating, or when rule is null; unlike the format
			// toolbar, a missing Style is created here.
			if (this.IsVisible && !this.IsUpdating)
			{
				if (rule != null)
				{
					// Saving replaces the rule's expression with the fixed string "=true",
					// discarding whatever expression it had.
					this.BeginUpdate();

					// condition
					rule.Expression = "=true";

					// styles
					if (rule.Style == null)
                        rule.Style = new ItemStyle();

                    // Gradient rules carry no solid back color.
                    rule.Style.BackColor = System.Drawing.Color.Empty;

                    if (rule.Style.Gradient == null)
					{
						rule.Style.Gradient = new GradientSettings();
					}

                    // Three separate arrays are written, each always holding three entries
                    // including the middle point, whatever its type. The histogram and icon arrays
                    // overwrite what FormatToolbar.SaveToRule sets, so the order of the two saves
                    // decides the result.
                    rule.Style.Gradient.BackgroundPoints = new GradientPoint[] { this.minPointValue.Point, this.midPointValue.Point, this.maxPointValue.Point };
                    rule.Style.Gradient.HistogramPoints = new GradientPoint[] { this.minPointValue.Point, this.midPointValue.Point, this.maxPointValue.Point };
                    rule.Style.Gradient.IconPoints = new GradientPoint[] { this.minPointValue.Point, this.midPointValue.Point, this.maxPointValue.Point };

					this.EndUpdate();
				}
			}
		}

        public void ApplyViewOptions(IViewOptions options)
        {
            // A null options object leaves visibility and placement unchanged. Otherwise the panel
            // is shown only when the condition area is visible and AllowedRules includes the
            // Gradient flag; AllowedRules without that flag hides it.
            if (options != null)
            {
                this.Visible = options.IsConditionVisible && ((options.AllowedRules & RuleTypes.Gradient) == RuleTypes.Gradient);

                // The same popup placement is applied to all three editors.
                this.minPointValue.Placement = this.midPointValue.Placement = this.maxPointValue.Placement = options.PopupPlacement;
            }
        }

		public string GetDisplayText()
		{
			return Strings.Gradient;
		}

		#endregion

        // PROPERTIES

		#region IsUpdating

		public bool IsUpdating => this.lockUpdate != 0;

		#endregion

		#region BeginUpdate

		public void BeginUpdate()
		{
			lockUpdate++;
		}
		#endregion

		#region EndUpdate

		public void EndUpdate()
		{
			// Clamping at zero means an extra EndUpdate cannot leave the panel stuck in update
			// mode; Begin, Begin, End still leaves IsUpdating true.
			lockUpdate--;

			if (lockUpdate <= 0)
				lockUpdate = 0;
		}
		#endregion

		#region RaisePropertyChanged / OnPointChanged

		protected void RaisePropertyChanged()
		{
			// Unlike the format toolbar, this also stays silent while the panel is hidden.
			if (this.IsVisible && !this.IsUpdating)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Condition"));
			}
        }

        protected void OnPointChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }
        #endregion

        // FIELDS

		private LabelElement minPointTitle;
		private GradientPointEditor minPointValue;
		private LabelElement midPointTitle;
		private GradientPointEditor midPointValue;
		private LabelElement maxPointTitle;
		private GradientPointEditor maxPointValue;
		private AccessibleObject accessibleObject;
		private int lockUpdate;

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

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
				return AccessibleRole.Pane;
			}
		}

		/// <summary>
		/// Always exposes the three editors, regardless of their visibility; the labels are not
		/// included.
		/// </summary>
		ArrayList IAccessibleItem.Children =>
            new ArrayList(new object[] { this.minPointValue, this.midPointValue, this.maxPointValue });

        AccessibleObject IAccessibleItem.Accessible
		{
			get
			{
				// Created on first request and reused afterwards.
				if (this.accessibleObject == null)
					this.accessibleObject = new TextBoxAccessibleObject(this);
				return this.accessibleObject;
			}
		}

		string IAccessibleItem.Name
		{
			get
			{
				return "GradientRuleCondition";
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
				// Unavailable when disabled or hidden.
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
            // Each editor is detached from OnPointChanged before it is disposed; the labels are
            // not disposed here.
            if (disposing)
            {
                if (minPointValue != null)
                {
                    minPointValue.PropertyChanged -= OnPointChanged;
                    minPointValue.Dispose();
                }

                if (midPointValue != null)
                {
                    midPointValue.PropertyChanged -= OnPointChanged;
                    midPointValue.Dispose();
                }

                if (maxPointValue != null)
                { 
                    maxPointValue.PropertyChanged -= OnPointChanged;
                    maxPointValue.Dispose();
                }
            }
        }
        #endregion

        #region IVisibilityHost members
        /// <summary>
        /// The explicit implementation routes IVisibilityHost straight to the base Visible
        /// property.
        /// </summary>
        bool IVisibilityHost.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }
        #endregion
    }

	#endregion
