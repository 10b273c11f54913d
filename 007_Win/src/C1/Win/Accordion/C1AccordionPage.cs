/*
 * A Windows Forms container that holds one accordion page's content and pairs it with a header
 * element (AccordionPage) that keeps the header text, icons, tooltip, sizes and expand state; most
 * public properties simply forward to that element. ApplySettings attaches the page to its
 * C1Accordion and copies the accordion-wide page settings. UpdateBounds then places the control
 * inside the element's area, after margins, border, header and scroll offset. Expanding goes
 * through IsExpanded (cancellable Changing event, layout, Changed event), and closing goes through
 * IsClosed, which hides the page and may move the accordion's active page. Focus overrides track
 * whether the next tab stop leaves the page, and WndProc serves UI Automation root requests
 * through a lazily built PageContentProvider.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using C1.Framework;
using C1.Win.Accordion.Localization;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using C1.Win.Accessibility;

namespace C1.Win.Accordion
{
    /// <summary>
    /// Represents a page in a C1Accordion control.
    /// <remarks>
    /// C1AccordionPage is a container control.
    /// </remarks>
    /// </summary>
    [ToolboxItem(false)]
    [Designer("C1.Win.Accordion.Design.C1AccordionPageDesigner")]
    public class C1AccordionPage : ContainerControl, IAccordionPage, IToolTipElement
    {
        /// <summary>
        /// Window message a client sends to ask for an accessibility object; WndProc handles it
        /// here only when LParam equals UiaRootObjectId, the object id UI Automation uses for a
        /// root provider request.
        /// </summary>
        private const int WM_GETOBJECT = 0x003D;
        private const int UiaRootObjectId = -25;

        /// <summary>
        /// Owning accordion, stored by AttachTo and cleared in Dispose; UpdateBounds,
        /// EnsureAutomationProvider and Dispose check it for null before using it.
        /// </summary>
        private C1Accordion _accordion;
        /// <summary>
        /// Backing field for IsClosed; the element's Visible flag and base.Visible are set from it
        /// whenever it changes.
        /// </summary>
        private bool _isClosed;
        internal delegate void PageBoundsChangedHandler(object sender, RectangleChangedEventArgs e);
        /// <summary>
        /// Created once in the constructor and never replaced, so every forwarding property below
        /// reads and writes the same header state for the page's lifetime.
        /// </summary>
        private readonly AccordionPage _headerElement;
        internal event PageBoundsChangedHandler BoundsChanged;
        /// <summary>
        /// Written by OnEnter, OnLeave and ProcessKeyPreview: true when the next control in tab
        /// order, in the direction given by Shift, is missing or is not a direct child of this
        /// page.
        /// </summary>
        private bool _nextFocusOutside;

        /// <summary>
        /// Built on first need by EnsureAutomationProvider over Element.PageLayout, and
        /// unsubscribed and dropped in Dispose.
        /// </summary>
        private PageContentProvider _automationProvider;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1AccordionPage"/> class.
        /// </summary>
        public C1AccordionPage()
			: this("")
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="C1AccordionPage"/> class with text and icon in its header.
        /// </summary>
        /// <param name="headerText">The text that will appears in the header.</param>
        /// <param name="headerIcon">The C1Icon that will appears in the header.</param>
        /// <param name="isExpanded">Determines whether page is expanded.</param>
        public C1AccordionPage(string headerText = "", C1.Framework.C1Icon headerIcon = null, bool isExpanded = false)
        {
            // The element has to exist before anything else, because the next line and most
            // members reach header state through Element.
            _headerElement = new AccordionPage(this) 
            { 
                HeaderText = headerText, 
                HeaderIcon = headerIcon, 
                IsExpanded = isExpanded 
            };
            // Header clicks reported by the element are routed to HandleHeaderClick, which raises
            // HeaderClick and then expands or closes the page.
            Element.PageHeaderClick += new EventHandler<PageHeaderClickEventArgs>(HandleHeaderClick);
            _headerElement.Focusable = true;
			// The container itself is not selectable, so focus lands on its child controls, while
			// the header element is the focusable part of the page.
			SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			DoubleBuffered = true;
			BackColor = Color.Transparent;
			// base.Visible is used because the public Visible maps to IsClosed; a collapsed page
			// starts hidden, so its content stays out of view until UpdateBounds lays it out.
			base.Visible = isExpanded;
            // Children added after construction get the accordion's theme. Children added before
            // AttachTo are themed when AttachTo applies the theme to the whole page tree.
            this.ControlAdded += new ControlEventHandler(OnControlAdded);
        }
		#endregion

        #region public

        private void OnControlAdded(object sender, ControlEventArgs e)
        {
            // Before the page is attached there is no accordion, so nothing is applied here.
            Accordion?.ThemeApplier?.ApplyThemeToControlTree(e.Control);
        }

        /// <summary>
        /// Gets a reference to the parent <see cref="C1Accordion"/> control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1Accordion Accordion
		{
			get { return _accordion; }
		}

        internal PageHeader Header
        {
            get
            {
                return Element.Header;
            }
        }
        internal AccordionPage Element
        {
            get
            {
                return _headerElement;
            }
        }

        /// <summary>
        /// AttachTo runs first because SetExpandDirection below reads this.Accordion, which only
        /// AttachTo sets. Every call copies the accordion's current PageSettings to the element
        /// again.
        /// </summary>
        internal void ApplySettings(C1Accordion accordion)
        {
            AttachTo(accordion);
            C1AccordionPageSettings ps = accordion.PageSettings;
            SetIconImages(ps.CollapseDownIconImage, ps.ExpandDownIconImage, ps.CollapseRightIconImage, ps.ExpandRightIconImage);
            SetCloseIconImage(ps.CloseIconImage);
            SetIconVisibility(HeaderSection.Icon, ps.ShowIcon);
            SetIconVisibility(HeaderSection.ExpandButton, ps.ShowExpandIcon);
            SetIconVisibility(HeaderSection.CloseButton, ps.ShowCloseButton);
            SetElementFlag(ps.HighlightWholeHeader);
            Orientation = accordion.Orientation;
            Element.SetExpandDirection(this.Accordion.ExpandDirection, false);

            Element.IsRightToLeft = accordion.Element.RightToLeft;
        }

        /// <summary>
        /// The reference is stored even when null. The page is added to the accordion's Controls
        /// and themed only when its parent differs, so repeated calls do not re-add or re-theme it.
        /// A null accordion leaves the control in its current parent.
        /// </summary>
        internal void AttachTo(C1Accordion accordion)
        {
            _accordion = accordion;

            if (accordion != null && this.Parent != accordion)
            {
                accordion.Controls.Add(this);
                accordion.ThemeApplier?.ApplyThemeToControlTree(this);
            }
        }
        /// <summary>
        /// Gets or sets the C1Icon in the header of this C1AccordionPage.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPage.Icon", "Determines C1Icon which shown in the C1AccordionPage's header.")]
        [DefaultValue(null)]
        public C1.Framework.C1Icon Icon
        {
            get
            {
                return Element.HeaderIcon;
            }
            set
            {
                Element.HeaderIcon = value;
            }
        }

        internal void SetCloseIconImage(Image icon)
        {
            // A non-null image is converted to a bitmap icon; null passes null on to the element.
            Element.SetCloseIcon(icon != null ? ImageExtensions.ToBitmapIcon(icon, "") : null);
        }

        internal void SetIconVisibility(HeaderSection iconKind, bool isVisible)
        {
            Element.ApplyIconVisibility(iconKind, isVisible);
        }

        internal void SetElementFlag(bool isExpanded)
        {
            Element.SetHeaderFlag(isExpanded);
        }

        /// <summary>
        /// Each non-null image is converted separately and each null passes through as null.
        /// SetExpandIcons receives the down pair first and then the right pair.
        /// </summary>
        internal void SetIconImages(Image iExpandedDown, Image iCollapsedDown, Image iCollapsedRight, Image iExpandedRight)
        {
            Element.SetExpandIcons(
                iExpandedDown != null ? ImageExtensions.ToBitmapIcon(iExpandedDown, "") : null,
                iCollapsedDown != null ? ImageExtensions.ToBitmapIcon(iCollapsedDown, "") : null,
                iExpandedRight != null ? ImageExtensions.ToBitmapIcon(iExpandedRight, "") : null,
                iCollapsedRight != null ? ImageExtensions.ToBitmapIcon(iCollapsedRight, "") : null);
        }

        /// <summary>
        /// Indicates whether to show or hide the ExpandIcon for this page, regardless of the 
        /// ShowExpandIcon set in C1Accordion.PageSettings value.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPage.ShowExpandIcon", "Indicates whether to show or hide the ExpandIcon for this page, regardless of the ShowExpandIcon set in C1Accordion.PageSettings value.")]
        [DefaultValue(IconsDisplayMode.Inherit)]
        public IconsDisplayMode ShowExpandIcon
        {
            // Per-page mode stored on the element; the default, Inherit, is declared by the
            // DefaultValue attribute.
            get { return _headerElement.ExpandIconMode; }
            set
            {
                _headerElement.ExpandIconMode = value;
            }
        }

        /// <summary>
        /// Indicates whether to show or hide the CloseButton for this page, regardless of the 
        /// ShowCloseButton set in C1Accordion.PageSettings value.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPage.ShowCloseButton", "Indicates whether to show or hide the CloseButton for this page, regardless of the ShowCloseButton set in C1Accordion.PageSettings value.")]
        [DefaultValue(IconsDisplayMode.Inherit)]
        public IconsDisplayMode ShowCloseButton
        {
            get { return _headerElement.CloseButtonMode; }
            set
            {
                _headerElement.CloseButtonMode = value;
            }
        }

        /// <summary>
        /// Indicates whether to show or hide the Icon for this page, regardless of the 
        /// ShowIcon set in C1Accordion.PageSettings value.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPage.ShowIcon", "Indicates whether to show or hide the Icon for this page, regardless of the ShowIcon set in C1Accordion.PageSettings value.")]
        [DefaultValue(IconsDisplayMode.Inherit)]
        public IconsDisplayMode ShowIcon
        {
            get { return _headerElement.IconsMode; }
            set
            {
                _headerElement.IconsMode = value;
            }
        }
        /// <summary>
        /// Gets or sets the text displayed at the C1AccordionPage's header.
        /// </summary>
        [C1Category("Appearance")]
		[C1Description("C1AccordionPage.HeaderText", "The text displayed at the C1AccordionPage's header.")]
		[DefaultValue("")]
		public string HeaderText
		{
			get
			{ 
				return this.Header.HeaderText;
			}
			set
			{
                Header.HeaderText = value;
			}
		}

        /// <summary>
        /// Gets or sets the scroll content.
        /// </summary>
        [C1Category("Behavior")]
		[C1Description("C1AccordionPage.ScrollContent", "Determines a style of scrolling C1AccordionPage content.")]
		[DefaultValue(ScrollContent.Autosize)]
		public ScrollContent ScrollContent
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the text associated with this C1AccordionPage.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1AccordionPage.ToolTipText", "The text that appears as a ToolTip for this C1AccordionPage.")]
		[DefaultValue("")]
		public string ToolTipText
		{
			get { return this.Element.ToolTipText; }
			set { this.Element.ToolTipText = value; }
		}
		/// <summary>
		/// Maps to the element's active-page style flag, which decides whether the header is drawn
		/// in the active-page style.
		/// </summary>
		internal bool IsHighlighted
		{
			get { return this.Element.ApplyActivePageStyle; }
			set { this.Element.ApplyActivePageStyle = value; }
		}

		/// <summary>
		/// Gets or sets the width of the C1AccordionPage content area.
		/// </summary>
		[C1Category("Behavior")]
        [C1Description("C1AccordionPage.ContentWidth", "Gets or sets the width of the C1AccordionPage content area.")]
        [DefaultValue(200)]
        public int ContentWidth
        {
            get
            {
                return this.Element.ExpandedWidth;
            }
            // Stored on the element, then UpdateBounds resizes the control at once; while the
            // accordion is initializing, UpdateBounds does nothing.
            set
            {
                Element.ExpandedWidth = value;
                UpdateBounds();
            }
        }

		/// <summary>
        /// Gets or sets the height of the C1AccordionPage content area.
		/// </summary>
		[C1Category("Behavior")]
        [C1Description("C1AccordionPage.ContentHeight", "Gets or sets the height of the C1AccordionPage content area.")]
        [DefaultValue(200)]
        public int ContentHeight
        {
            get
            {
                return this.Element.ExpandedHeight;
            }
            set
            {
                this.Element.ExpandedHeight = value;
                UpdateBounds();
            }
        }

        /// <summary>
        /// Sizes and places the content control inside the element's rectangle. Example: element
        /// 200x300 at (0,50), Margins.Width/Height 4 with Left/Top 2, Border.Width/Height 2 with
        /// Left/Top 1, header height 30, direction Down, scroll (0,0). Then clientWidth = 194,
        /// clientHeight = 294, left = 3, top = 3 + 30 = 33, Size = (194, 264), Location = (3, 83).
        /// </summary>
        internal new void UpdateBounds()
        {
            // Nothing happens before attachment or during accordion initialization; the page keeps
            // its previous bounds until a later call.
            if (_accordion != null && !_accordion.IsInitializing)
            {
                int clientWidth = Element.Size.Width - Element.Style.Margins.Width - Element.Style.Border.Width;
                int clientHeight = Element.Size.Height - Element.Style.Margins.Height - Element.Style.Border.Height;
                int offsetH = 0;
                int offsetW = 0;
                int left = Element.Style.Margins.Left + Element.Style.Border.Left; 
                int top =  Element.Style.Margins.Top + Element.Style.Border.Top;
                int scrollOffX = Accordion.ScrollPosition.X;
                int scrollOffY = Accordion.ScrollPosition.Y;

                // With right-to-left horizontal layout the X scroll is mirrored. Example: scroll X
                // -100, client width 500, element width 800 gives 100 + (500 - 800) = -200.
                if (_accordion.Orientation == Orientation.Horizontal && Element.IsRightToLeft)
                {
                    scrollOffX = -scrollOffX + (Accordion.ClientSize.Width - Accordion.Element.Width);
                }

                Point p1 = Element.Location;

                switch (_accordion.ExpandDirection)
                {
                    // Down and Right put the header before the content, so the origin also moves
                    // past the header. Up and Left only shrink the content by the header size and
                    // keep the origin.
                    case ExpandDirection.Down:
                        offsetH = Header.Height;
                        top += Header.Height;
                        break;
                    case ExpandDirection.Up:
                        offsetH = Header.Height;
                        break;
                    case ExpandDirection.Left:
                        offsetW = Header.Width;
                        break;
                    case ExpandDirection.Right:
                        offsetW = Header.Width;
                        left += Header.Width;
                        break;
                }

                // A page that is open and expanded fills the remaining space. Otherwise it shrinks
                // to zero and is hidden through base.Visible, which leaves IsClosed unchanged.
                if (IsExpanded && !IsClosed)
                {
                    this.Size = new Size(clientWidth - offsetW, clientHeight - offsetH);
                    this.Location = new Point(scrollOffX + p1.X + left, scrollOffY + p1.Y + top);
                    base.Visible = true;
                }
                else
                {
                    this.Size = new Size(0, 0);
                    base.Visible = false;
                }
            }

        }

		/// <summary>
        /// Determines whether a child C1AccordionPage is expanded or not.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1AccordionPage.IsExpanded", "Determines whether C1AccordionPage is expanded or not.")]
		[DefaultValue(false)]
		public bool IsExpanded
		{
			get
			{
				return this.Element.IsExpanded;
			}
			set
			{
			    // Assigning the current value raises no events. Otherwise the order is: the
			    // cancellable Changing event, then the element update, then layout, then Changed,
			    // so Changed handlers already see the new bounds.
			    if (Element.IsExpanded != value)
				{
					var e = new PageExpandStateChangingEventArgs(this, value);
					OnExpandStateChanging(e);

					// A cancelled change leaves the element, the layout and the Changed event
					// untouched.
					if (e.Cancel == true)
						return;

                    Element.IsExpanded = value;

					var ec = new PageExpandStateChangedEventArgs(this, value);
					UpdateBounds();

                    OnExpandStateChanged(ec);
				}
			}
		}

		/// <summary>
		/// Occurs after click on the C1AccordionPage header.
		/// </summary>
        [C1Description("C1AccordionPage.HeaderClick", "Occurs after click on the C1AccordionPage header.")]
		public event EventHandler<PageHeaderClickEventArgs> HeaderClick;

		/// <summary>
		/// HeaderClick subscribers run first. The header then raises a UI Automation Invoked event,
		/// and only after that does the click act: Expand toggles IsExpanded, which a Changing
		/// handler can cancel, and Close sets IsClosed. Any other click type only raises the
		/// events.
		/// </summary>
		internal void HandleHeaderClick(object sender, PageHeaderClickEventArgs e)
		{
			if(HeaderClick != null)
				HeaderClick(this, e);

            var header = Header;

            // The Invoked event is raised only when the header has an automation controller.
            if (header.HeaderController != null)
            {
                header.HeaderController.GetPatternProvider(InvokePatternIdentifiers.Pattern.Id);
                AutomationEventArgs eventArgs = new AutomationEventArgs(
                    InvokePatternIdentifiers.InvokedEvent);
                header.HeaderController.RaiseUiaEvent(InvokePatternIdentifiers.InvokedEvent,eventArgs);
            }

            switch (e.ClickType)
            {
                case HeaderClickType.Expand:
                    IsExpanded = !IsExpanded;
                    break;
                case HeaderClickType.Close:
                    IsClosed = true;
                    break;
            }
		}

        /// <summary>
        /// Occurs after the IsExpanded property is changed.
        /// </summary>
        [C1Description("C1AccordionPage.ExpandStateChanged", "Occurs after the IsExpanded property is changed.")]
        public event EventHandler<PageExpandStateChangedEventArgs> ExpandStateChanged;

        /// <summary>
        /// Raises the ExpandStateChanged event.
        /// </summary>
        protected virtual void OnExpandStateChanged(PageExpandStateChangedEventArgs e)
		{
			// Raised only when there are subscribers; derived classes overriding this should call
			// the base method to keep ExpandStateChanged firing.
			if(ExpandStateChanged != null)
				ExpandStateChanged(this, e);
		}

		/// <summary>
        /// Occurs before the IsExpanded property is changed.
        /// </summary>
        [C1Description("C1AccordionPage.ExpandStateChanging", "Occurs before the IsExpanded property is changed.")]
        public event EventHandler<PageExpandStateChangingEventArgs> ExpandStateChanging;

        /// <summary>
        /// RaisePageExpandStateChanging
        /// </summary>
        protected virtual void OnExpandStateChanging(PageExpandStateChangingEventArgs e)
		{
			if(ExpandStateChanging != null)
				ExpandStateChanging(this, e);
		}

        /// <summary>
        /// Determines whether a child C1AccordionPage is closed or not.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPage.IsClosed", "Determines whether C1AccordionPage is closed or not.")]
        [DefaultValue(false)]
        public bool IsClosed
        {
            get
            {
                return _isClosed;
            }

            // A closed page hides both the header element and the content control. If it was the
            // accordion's active page, the active page moves to the next page from GetNextPage
            // while focus is inside the accordion, and is cleared otherwise.
            set
            {
                if (_isClosed != value)
                {
                    _isClosed = value;
                    Element.Visible = !_isClosed;
                    base.Visible = !_isClosed;
                    this.OnVisibleChanged(EventArgs.Empty);
                    // PageIsClosedChanged fires before the active page is reassigned, so its handlers
                    // still see this page as active.
                    OnIsClosedChanged(new PageIsClosedChangedEventArgs(this, value));

                    // Equals is used, so reassignment happens only when this exact page is active.
                    if (_accordion != null && _accordion.ActivePage != null && _accordion.ActivePage.Equals(this))
                    {
                        if (_accordion.ContainsFocus)
                        {
                            _accordion.ActivePage = _accordion.GetNextPage(this, true);
                        }
                        else
                        {
                            _accordion.ActivePage = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs after the IsClosed property is changed.
        /// </summary>
        [C1Description("C1AccordionPage.IsClosedChanged", "Occurs after the IsClosed property is changed.")]
        internal event EventHandler<PageIsClosedChangedEventArgs> PageIsClosedChanged;

		/// <summary>
		/// Raises PageIsClosedChanged event.
		/// </summary>
        /// <param name="e"></param>
		internal virtual void OnIsClosedChanged(PageIsClosedChangedEventArgs e)
		{
			if(PageIsClosedChanged != null)
				PageIsClosedChanged(this, e);
		}
		#endregion

		#region internal

		/// <summary>
		/// Stored on the element as its panel orientation; ApplySettings copies it from the
		/// accordion.
		/// </summary>
		internal Orientation Orientation
		{
			get
			{
				return this.Element.PanelOrientation;
			}
			set
			{
				this.Element.PanelOrientation = value;
			}
		}

        /// <summary>
        /// ApplySettings passes false for updateElement; other callers get true by default.
        /// </summary>
        internal void SetExpandDirection(ExpandDirection dir, bool updateElement = true)
		{
            this._headerElement.SetExpandDirection(dir, updateElement);
		}

        /// <summary>
        /// The element is themed first, then Invalidate repaints the control with the new colors.
        /// </summary>
        internal void ApplyTheme(C1.Win.Themes.BaseThemeProvider provider, bool v, int componentId)
        {
            this.Element.ApplyTheme(provider, true, componentId);

            this.Invalidate();

        }
        #endregion internal

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">release unmanaged resourceses.</param>
        protected override void Dispose(bool disposing)
        {
            // With an owner, the page first removes itself from the accordion's Pages (only when
            // that list is non-empty), then detaches its layout from the element, then drops the
            // owner reference. The automation provider, built over that layout, is released in the
            // same branch.
            if (disposing)
            {
                if (_accordion != null)
                {
                    if (_accordion.Pages != null && _accordion.Pages.Count > 0)
                    {
                        _accordion.Pages.Remove(this);
                    }

                    if (Element.PageLayout != null)
                    {
                        Element.PageLayout.Detach();
                        Element.PageLayout = null;

                        if (_automationProvider != null)
                        {
                            _automationProvider.Unsubscribe();
                            _automationProvider = null;
                        }
                    }

                    _accordion = null;
                }
                // A new delegate for the same instance and method compares equal, so this removes
                // the handler added in the constructor.
                this.ControlAdded -= new ControlEventHandler(OnControlAdded);
            }
            base.Dispose(disposing);
        }
    #region Hidden properties

    /// <summary>
    /// Hidden from the designer and settable only inside the assembly; the constructor makes it
    /// Transparent.
    /// </summary>
    [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            internal set
            {
                base.BackColor = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DockStyle Dock
        {
            // The setter discards the value, so docking never competes with the position
            // UpdateBounds assigns. Margin, Padding, Anchor, AutoSize, MaximumSize, MinimumSize
            // and TabIndex below ignore assignments in the same way.
            get
            {
                return base.Dock;
            }
            set
            {
                // not need.
            }
        }

        /// <summary>
        /// The setter is internal, so outside code can read the position but only this assembly,
        /// for example UpdateBounds, can move the page.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Point Location
        {
            get
            {
                return base.Location;
            }
            internal set
            {
                base.Location = value;
            }
        }


        /// <summary>
        /// Still publicly settable, but the next UpdateBounds call replaces any size set here.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
            // Assigns only when the value differs.
            internal set
            {
                if (base.RightToLeft != value)
                {
                    base.RightToLeft = value;
                }
            }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Padding Margin
		{
			get
			{
				return base.Margin;
			}
			set
			{
				// not need to change.
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Padding Padding
		{
			get
			{
				return base.Padding;
			}
			set
			{
				// not need to change.
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override AnchorStyles Anchor
		{
			get
			{
				return base.Anchor;
			}
			set
			{
				// not need to change.
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool AutoSize
		{
			get
			{
				return base.AutoSize;
			}
			set
			{
				// not need to change.
			}
		}

        /// <summary>
        /// The header element is synced before the base raises EnabledChanged, so handlers see
        /// header and content agree.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            this.Element.Enabled = this.Enabled;
            base.OnEnabledChanged(e);
        }

        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool AllowDrop
		{
			get
			{
				return base.AllowDrop;
			}
			set
			{
				base.AllowDrop = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Size MaximumSize
		{
			get
			{
				return base.MaximumSize;
			}
			set
			{
				// not need to change.
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Size MinimumSize
		{
			get
			{
				return base.MinimumSize;
			}
			set
			{
				// not need to change.
			}
		}

		/// <summary>
		/// Routed to HeaderText, so Text and HeaderText always read the same value.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text
		{
			get
			{
				return HeaderText;
			}
			set
			{
                HeaderText = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new int TabIndex
		{
			get
			{
				return base.TabIndex;
			}
			set
			{
				// not need to change.
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Font Font
		{
			get
			{
				return base.Font;
			}
			internal set
			{
                base.Font = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			internal set
			{
				base.ForeColor = value;
			}
		}
		#endregion

        /// <summary>
        /// Public visibility means "not closed". A collapsed but open page reads true here even
        /// though base.Visible is false, because collapsing never touches IsClosed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        public new bool Visible
        {
            get { return !IsClosed; }
            set { IsClosed = !value; }
        }

        /// <summary>
        /// checkTab is true unless Shift is held, so the search runs forward or backward.
        /// Controls.Contains looks only at direct children, so a following control nested deeper
        /// also counts as outside. Entering the page also sets the accordion's PendingFocus.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            bool checkTab = (Control.ModifierKeys & Keys.Shift) != Keys.Shift;
            Control next = GetNextControl(ActiveControl, checkTab);

            if (next == null || Controls.Contains(next) != true)
            {
                NextFocusOutside = true;
            }
            else
            {
                NextFocusOutside = false;
            }
            Accordion.PendingFocus = true;
            base.OnEnter(e);
        }

        /// <summary>
        /// Re-evaluates the same outside-focus test when focus leaves, using the state at that
        /// moment.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            bool checkTab = (Control.ModifierKeys & Keys.Shift) != Keys.Shift;
            Control next = GetNextControl(ActiveControl, checkTab);

            if (next == null || Controls.Contains(next) != true)
            {
                NextFocusOutside = true;
            }
            else
            {
                NextFocusOutside = false;
            }
            base.OnLeave(e);
        }

        /// <summary>
        /// When the page itself receives focus, it passes focus to its first child in tab order, or
        /// to the last one when Shift is held, because GetNextControl with null starts from the
        /// ends.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            bool checkTab = (Control.ModifierKeys & Keys.Shift) != Keys.Shift;
            ActiveControl = GetNextControl(null, checkTab);
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Runs on every key message the page previews, so NextFocusOutside is current by the time
        /// Tab is processed.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            bool checkTab = (Control.ModifierKeys & Keys.Shift) != Keys.Shift;
            Control next = GetNextControl(ActiveControl, checkTab);

            if (next == null || Controls.Contains(next) != true)
            {
                NextFocusOutside = true;
            }
            else
            {
                NextFocusOutside = false;
            }
            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// A plain stored flag; this file only writes it.
        /// </summary>
        internal bool NextFocusOutside
        {
            get
            {
                return _nextFocusOutside;
            }
            set
            {
                _nextFocusOutside = value;
            }
        }

        internal PageContentProvider AutomationProvider
        {
            get
            {
                return _automationProvider;
            }
            private set
            {
                _automationProvider = value;
            }
        }

        /// <summary>
        /// Only the root-object request is answered here, with the page's provider; every other
        /// message, including WM_GETOBJECT with other ids, goes to the base window procedure.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GETOBJECT && m.LParam == (IntPtr)UiaRootObjectId)
            {
			    EnsureAutomationProvider();

                m.Result = AutomationInteropProvider.ReturnRawElementProvider(this.Handle, m.WParam, m.LParam, AutomationProvider);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Does nothing without an accordion. The provider is created once, and Subscribe runs on
        /// every call made outside accordion initialization.
        /// </summary>
        internal void EnsureAutomationProvider()
        {
            if (Accordion != null)
            {
                if (_automationProvider == null)
                {
                    _automationProvider = new PageContentProvider(this, Element.PageLayout);
                }

                if (Accordion.IsInitializing != true)
                {
                    AutomationProvider.Subscribe();
                }
            }
        }

        /// <summary>
        /// BoundsChanged is raised only when the bounds actually differ after the base call, and
        /// it carries both the old and the new rectangle.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Captured before the base call, because the base call is what updates Bounds.
            System.Drawing.Rectangle oldBounds = this.Bounds;

            base.SetBoundsCore(x, y, width, height, specified);

            System.Drawing.Rectangle newBounds = this.Bounds;

            if (!oldBounds.Equals(newBounds))
            {
                if (this.BoundsChanged != null)
                    this.BoundsChanged(this, new RectangleChangedEventArgs(oldBounds, newBounds));
            }
        }
    }
}
