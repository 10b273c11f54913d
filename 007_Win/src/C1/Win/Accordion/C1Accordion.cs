/*
 * Hosts a stack of expandable pages and keeps that stack in step with the public Pages collection.
 * Each add, move, replace, remove or reset on Pages updates the layout element's children, hooks
 * or unhooks page events, and then applies the AllowCollapseAll and AllowExpandMany rules through
 * the expand-state manager. Page focus, header clicks and key presses drive ActivePage. Tab and
 * arrow handling moves focus between headers, page content and the controls around the accordion.
 * Between ISupportInitialize.BeginInit and EndInit, rule enforcement, container registration and
 * automation attachment are deferred until EndInit. Theme and PageSettings changes are pushed down
 * to every page, and a UI Automation provider is created lazily when Windows asks for it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Licensing;
using C1.Win.Accordion.Localization;
using C1.Win.Accordion.Styles;
using C1.Win.Themes;
using C1.Win.Themes.Shared;
using C1.Win.Util;

#nullable enable

namespace C1.Win.Accordion
{
	/// <summary>
	/// Provides a control with expanded-collapsed panels which can hold various content. 
	/// Supports additional visual styles.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(C1Accordion), "C1Accordion.png")]
	[C1Description("C1Accordion", "Provides a control with expanded-collapsed panels which can hold various content. Supports additional visual styles.")]
	[Designer("C1.Win.Accordion.Design.C1AccordionDesigner")]
	public class C1Accordion : XView, ISupportInitialize, IC1ThemeControl
	{
		/// <summary>
		/// Signature for ControlBoundsChanged, which SetBoundsCore raises with the old and new
		/// control rectangles.
		/// </summary>
		internal delegate void BoundsChangedHandler(object sender, RectangleChangedEventArgs e);

		/// <summary>
		/// Win32 message a window receives when a client asks for its accessibility object; WndProc
		/// intercepts it.
		/// </summary>
		private const int WM_GETOBJECT = 0x003D;
		/// <summary>
		/// Checked in ProcessKeyPreview so that the key-up of Tab can be consumed.
		/// </summary>
		private const int WM_KEYUP = 0x0101;
		/// <summary>
		/// Object id carried in LParam of WM_GETOBJECT for a UI Automation root request; other ids
		/// fall through to the base handling.
		/// </summary>
		private const int UiaRootObjectId = -25;

		#region State

		/// <summary>
		/// Changed only through the ExpandDirection setter, which can be vetoed by
		/// ExpandDirectionChanging.
		/// </summary>
		private ExpandDirection _expandDirection;
		/// <summary>
		/// Null when no page is active; the ActivePage setter only stores null or a page contained
		/// in Pages.
		/// </summary>
		private C1AccordionPage? _activePage;
		private bool _allowCollapseAll;
		private bool _allowExpandMany;

		/// <summary>
		/// Layout element installed as base.Element; its Children hold each page's Element in the
		/// same order as Pages, which the collection handler maintains.
		/// </summary>
		private AccordionLayout _accordionList;

		/// <summary>
		/// Owns the Pages collection and the operations that enforce the expand rules.
		/// </summary>
		private ExpandStateManager _pageCollection;
		/// <summary>
		/// Source of the AccordionStyles used for the control and its pages; its PropertyChanged
		/// re-applies the style.
		/// </summary>
		private AccordionThemeProvider _themeProvider;
		private Animation _pageAnimation;

		#endregion

		#region Fields

		/// <summary>
		/// Backing delegate for the internal PageVisibleVisibleChanged event.
		/// </summary>
		private EventHandler<PageToggledEventArgs>? PageVisibleChanged;

		/// <summary>
		/// True between BeginInit and EndInit; while set, collection changes skip rule enforcement
		/// and new pages are not added to the designer container.
		/// </summary>
		private bool _updating;
		/// <summary>
		/// Tab-navigation flag: set when focus is moved into page content or when the active page
		/// reports its next focus lies outside; OnPage_Leave, MoveFocus and OnLeave read or reset
		/// it.
		/// </summary>
		private bool _pendingFocus;

		/// <summary>
		/// Created on first WM_GETOBJECT root request or EnsureAutomationProvider call.
		/// </summary>
		private AccordionAutomationProvider? _provider;
		/// <summary>
		/// Backing delegates for the internal ControlBoundsChanged, Scrolled and PagesResized
		/// events.
		/// </summary>
		private BoundsChangedHandler? BoundsChanged;
		private EventHandler? ScrollChanged;
		private EventHandler? PagesSizeUpdated;

		/// <summary>
		/// Set by ThemeChanged; null when no theme object is applied.
		/// </summary>
		private ThemeStyleApplier? _themeApplier;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes new instance of the <see cref="C1Accordion"/> control.
		/// </summary>
		public C1Accordion()
		{
			PageSettings = new C1AccordionPageSettings();
			ProviderInfo.RequestLicense(typeof(C1Accordion), this);
			// InitializeControl must precede RegisterEvents, because Pages reads the expand-state
			// manager that InitializeControl creates.
			InitializeControl();
			RegisterEvents();
		}

		private void InitializeControl()
		{
			// Order matters: the layout and theme provider must exist before InitializeBehavior
			// installs the layout and ApplyStyle themes it.
			_pageCollection = new ExpandStateManager();
			// Starts vertical, matching the vertical scrollbar and height auto-sizing set in
			// InitializeBehavior.
			_accordionList = new AccordionLayout(this, Orientation.Vertical);

			_themeProvider = new AccordionThemeProvider(this);
			_themeProvider.PropertyChanged += OnCurrentThemeChanged;
			InitializeBehavior();
			ApplyStyle(_themeProvider, true);
		}

		private void OnCurrentThemeChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Any property change on the provider re-applies the style, but themeApplied is true
			// only when CurrentTheme itself was replaced.
			var themeApplied = e.PropertyName == nameof(BaseThemeProvider.CurrentTheme);
			ApplyStyle(_themeProvider, themeApplied);
		}

		private void InitializeBehavior()
		{
			BorderStyle = BorderStyle.FixedSingle;
			SetStyle(ControlStyles.ContainerControl, true);
			AutoSizeElement = AutoSizeElement.Height;
			ScrollBars = ScrollBars.Vertical;
			// Layout width is synced to the control before the layout becomes the rendered
			// element.
			_accordionList.Width = base.Width;
			base.Element = _accordionList;
			this.HandleElementFocus = true;
			ShowToolTips = true;
		}

		private void RegisterEvents()
		{
			// Subscriptions made here are removed in UnregisterEvents, which Dispose calls.
			Pages.CollectionChanged += OnPages_CollectionChanged;
			PageSettings.PropertyChanged += PageSettings_PropertyChanged;
		}
		/// <summary>
		/// Reverses RegisterEvents and also every per-page subscription added in AddPages, plus the
		/// theme provider handler.
		/// </summary>
		private void UnregisterEvents()
		{
			Pages.CollectionChanged -= OnPages_CollectionChanged;
			PageSettings.PropertyChanged -= PageSettings_PropertyChanged;
			foreach (C1AccordionPage page in Pages)
			{
				page.ExpandStateChanging -= OnPage_ExpandStateChanging;
				page.ExpandStateChanged -= OnPage_ExpandStateChanged;
				page.Leave -= OnPage_Leave;
				page.GotFocus -= OnPage_GotFocus;
				page.Element.GotFocus -= OnPageHeader_GotFocus;
				page.HeaderClick -= OnPage_HeaderClick;
				page.ControlAdded -= OnPage_ControlAdded;
				page.ControlRemoved -= OnPage_ControlRemoved;
				page.VisibleChanged -= OnPage_VisibleChanged;
				page.PageIsClosedChanged -= OnPage_IsClosedChanged;
			}

			// Null check on the theme provider before unsubscribing from it.
			if (_themeProvider != null)
			{
				_themeProvider.PropertyChanged -= OnCurrentThemeChanged;
			}
		}

		#endregion

		#region Pages

		/// <summary>
		/// Gets collection of the <see cref="C1AccordionPage"/>s.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("C1Accordion.Pages", "Gets collection of the C1AccordionPages.")]
		[Editor("C1.Win.Accordion.Design.AccordionPageCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public System.Collections.ObjectModel.ObservableCollection<C1AccordionPage> Pages => _pageCollection.Pages;

		/// <summary>
		/// Mirrors each Pages change onto the layout children and page subscriptions, then applies
		/// the expand rules unless initializing or in design mode.
		/// </summary>
		private void OnPages_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
						AddPages(e);
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems != null)
						RemovePages(e);
					break;
				case NotifyCollectionChangedAction.Move:
					if (e.NewItems != null)
					{
						// Move: moved elements are taken out and reinserted at NewStartingIndex;
						// for [A,B,C] moving A to index 2, removal gives [B,C] and insertion at 2
						// gives [B,C,A].
						foreach (C1AccordionPage page in e.NewItems)
						{
							_accordionList.Children.Remove(page.Element);
						}
						_accordionList.Children.InsertRange(e.NewStartingIndex, e.NewItems.Cast<C1AccordionPage>().Select(x => x.Element).ToArray());
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					// Replace is handled as removal of OldItems followed by insertion of NewItems
					// at NewStartingIndex.
					if (e.OldItems != null && e.NewItems != null)
					{
						RemovePages(e);
						AddPages(e, e.NewStartingIndex);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					// A Reset from ObservableCollection.Clear carries no OldItems, so the pages
					// are found through the layout children's OwnerPage instead.
					foreach (AccordionPage section in _accordionList.Children)
					{
						C1AccordionPage page = section.OwnerPage;
						page.Element.GotFocus -= OnPageHeader_GotFocus;
						page.GotFocus -= OnPage_GotFocus;
						page.Leave -= OnPage_Leave;
						page.HeaderClick -= OnPage_HeaderClick;
						page.ExpandStateChanging -= OnPage_ExpandStateChanging;
						page.ExpandStateChanged -= OnPage_ExpandStateChanged;
						page.ControlAdded -= OnPage_ControlAdded;
						page.ControlRemoved -= OnPage_ControlRemoved;
						page.VisibleChanged -= OnPage_VisibleChanged;
						page.PageIsClosedChanged -= OnPage_IsClosedChanged;
						// remove page from Controls
						Controls.Remove(page);
					}
					// Cleared after the loop, because the loop enumerates this same list.
					_accordionList.Children.Clear();
					break;
			}

			if (!_updating && !DesignMode)
			{
				// Runs EnsureOnePageExpanded with AllowCollapseAll first, then
				// KeepOnlyFirstExpanded with AllowExpandMany, the same pair EndInit runs after
				// initialization.
				_pageCollection.EnsureOnePageExpanded(AllowCollapseAll);
				_pageCollection.KeepOnlyFirstExpanded(AllowExpandMany);
			}
		}

		/// <summary>
		/// Undoes AddPages for each removed page: unhooks handlers, clears ActivePage if it was
		/// removed, and drops the page from the layout and from Controls.
		/// </summary>
		private void RemovePages(NotifyCollectionChangedEventArgs e)
		{

			foreach (C1AccordionPage page in e.OldItems!)
			{
				page.ExpandStateChanging -= OnPage_ExpandStateChanging;
				page.ExpandStateChanged -= OnPage_ExpandStateChanged;
				page.Element.GotFocus -= OnPageHeader_GotFocus;
				page.GotFocus -= OnPage_GotFocus;
				page.Leave -= OnPage_Leave;
				page.HeaderClick -= OnPage_HeaderClick;
				page.ControlAdded -= OnPage_ControlAdded;
				page.ControlRemoved -= OnPage_ControlRemoved;
				page.VisibleChanged -= OnPage_VisibleChanged;
				page.PageIsClosedChanged -= OnPage_IsClosedChanged;
				if (ActivePage != null && this.ActivePage.Equals(page))
				{
					// Clearing the active page raises ActivePageChanged with a null new page.
					ActivePage = null;
				}
				_accordionList.Children.Remove(page.Element);
				// remove page from Controls
				Controls.Remove(page);
			}
		}

		/// <summary>
		/// An index of -1 appends the new elements; any other value only selects insertion, which
		/// always uses e.NewStartingIndex.
		/// </summary>
		private void AddPages(NotifyCollectionChangedEventArgs e, int index = -1)
		{
			foreach (C1AccordionPage newPage in e.NewItems!)
			{
				// top level accordion becomes owner of the page
				newPage.ApplySettings(this);

				// Themes the page with the current provider at the control's DPI before it joins
				// the layout.
				newPage.ApplyTheme(_themeProvider, true, DeviceDpi);

				newPage.ExpandStateChanging += OnPage_ExpandStateChanging;
				newPage.ExpandStateChanged += OnPage_ExpandStateChanged;
				newPage.Element.GotFocus += OnPageHeader_GotFocus;
				newPage.GotFocus += OnPage_GotFocus;
				newPage.Leave += OnPage_Leave;
				newPage.HeaderClick += OnPage_HeaderClick;
				newPage.ControlAdded += OnPage_ControlAdded;
				newPage.ControlRemoved += OnPage_ControlRemoved;
				newPage.VisibleChanged += OnPage_VisibleChanged;
				newPage.PageIsClosedChanged += OnPage_IsClosedChanged;

				// Puts the page into the designer container when one exists.
				RegisterPageComponent(newPage);
			}

			// the collection of pages can be modified after Constructor was performed
			if (index == -1)
				_accordionList.Children.AddRange(e.NewItems!.Cast<C1AccordionPage>().Select(x => x.Element).ToArray());
			else
				_accordionList.Children.InsertRange(e.NewStartingIndex, e.NewItems!.Cast<C1AccordionPage>().Select(x => x.Element).ToArray());
		}

		private void OnPage_IsClosedChanged(object? sender, PageIsClosedChangedEventArgs e)
		{
			OnPageClosedChanged(e);
		}

		private void OnPage_VisibleChanged(object? sender, EventArgs e)
		{
			// Re-raises the page's visibility change with the page and its new Visible value.
			var page = sender as C1AccordionPage;
			OnPageVisibleChanged(new PageToggledEventArgs(page!, page!.Visible));
		}

		/// <summary>
		/// When focus leaves a page while PendingFocus is set and the page still holds focus, focus
		/// jumps to the next enabled header, or the previous one when Shift is held, without
		/// wrapping.
		/// </summary>
		private void OnPage_Leave(object? sender, EventArgs e)
		{
			var page = sender as C1AccordionPage;
			var forward = (ModifierKeys & Keys.Shift) != Keys.Shift;
			var pageIndex = this.Pages.IndexOf(page!);
			// On leaving the last page forward, the search returns -1 and nothing is focused here.
			var newIndex = forward ? GetNextEnabledPageIndex(pageIndex, false) : GetPreviousEnabledPageIndex(pageIndex, false);
			if (PendingFocus && newIndex != -1 && page!.ContainsFocus)
			{
				PendingFocus = false;
				Pages[newIndex].Element.Focus();
			}
		}

		/// <summary>
		/// Helper method used to control adding pages to parent accordion
		/// </summary>
		internal void RegisterPageComponent(C1AccordionPage page)
		{
			// Skipped during initialization and for pages that already have a Site; otherwise the
			// page is added to this control's Container under its own Name.
			if (!_updating && page.Site == null)
			{
				var container = Container;
				if (container != null)
				{
					container.Add(page, page.Name);
				}
			}
		}

		private void OnPage_ControlRemoved(object? sender, ControlEventArgs e)
		{
			// Child controls added to or removed from a page are re-raised as this control's own
			// ControlAdded or ControlRemoved.
			OnControlRemoved(e);
		}

		private void OnPage_ControlAdded(object? sender, ControlEventArgs e)
		{
			OnControlAdded(e);
		}

		private void OnPage_HeaderClick(object? sender, PageHeaderClickEventArgs e)
		{
			var page = sender as C1AccordionPage;
			// ActivePage is set before PageHeaderClick is raised, so handlers already see the
			// clicked page as active.
			ActivePage = page;
			OnPageHeaderClick(e);
		}

		private void OnPageHeader_GotFocus(object? sender, EventArgs e)
		{
			// The sender is the page's header element; its OwnerPage is the page to activate.
			ActivePage = (sender as AccordionPage)!.OwnerPage;
		}

		private void OnPage_GotFocus(object? sender, EventArgs e)
		{
			var page = sender as C1AccordionPage;
			ActivePage = page;
		}

		#endregion

		#region ActivePage and events

		/// <summary>
		/// Gets or sets the active page.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1AccordionPage ActivePage
		{
			[return: MaybeNull]
			get => _activePage!;
			set
			{
				// Setting the current value, or a page not in Pages, does nothing and throws
				// nothing.
				if (_activePage != value)
				{
					if (value == null || Pages.Contains(value))
					{
						if (_activePage != null)
						{
							// The old page is un-highlighted and re-themed so its header repaints
							// in the normal style.
							_activePage.IsHighlighted = false;
							_activePage.ApplyTheme(_themeProvider, true, DeviceDpi);
						}

						// Arguments are built before the field changes, so they carry both the old
						// and the new page.
						var e = new ActivePageChangedEventArgs(_activePage!, value);
						_activePage = value;
						if (_activePage != null)
						{
							_activePage.IsHighlighted = true;
							_activePage.ApplyTheme(_themeProvider, true, DeviceDpi);

							// The newly active page is highlighted, re-themed and scrolled into
							// view before ActivePageChanged is raised.
							ScrollIntoView(_activePage.Element);
						}

						OnActivePageChanged(e);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when the ActivePage property changed.
		/// </summary>
		[C1Category("Property Changed")]
		[C1Description("C1Accordion.ActivePageChanged", "Occurs when the ActivePage property changed.")]
		public event EventHandler<ActivePageChangedEventArgs>? ActivePageChanged;

		/// <summary>
		/// Raises the ActivePageChanged event.
		/// </summary>
		protected virtual void OnActivePageChanged(ActivePageChangedEventArgs e)
		{
			ActivePageChanged?.Invoke(this, e);
		}
		#endregion

		#region Animation

		[C1Category("Behavior")]
		[C1Description("C1Accordion.Animation", "Determines whether collapsing or expanding page should be animated.")]
		[DefaultValue(Animation.Off)]
		internal Animation PageAnimation
		{
			get
			{
				return _pageAnimation;
			}

			set
			{
				_pageAnimation = value;
			}
		}

		#endregion

		#region ScrollBarVisibility

		/// <summary>
		/// Gets or sets a value that specifies the visibility of a ScrollBar for C1Accordion content.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1Accordion.ScrollBarVisibility", "Gets or sets a value that specifies the visibility of a ScrollBar for C1Accordion content.")]
		[DefaultValue(ScrollBarVisibility.Auto)]
		public ScrollBarVisibility ScrollBarVisibility { get; set; }

		#endregion

		#region PageHeaderClick Event & OnPageHeaderClick method
		/// <summary>
		/// Occurs when an C1AccordionPage header is clicked.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Accordion.PageHeaderClick", "Occurs when an C1AccordionPage header is clicked.")]
		public event EventHandler<PageHeaderClickEventArgs>? PageHeaderClick;

		/// <summary>
		/// Raises the <see cref="PageHeaderClick"/> event.
		/// </summary>
		protected virtual void OnPageHeaderClick(PageHeaderClickEventArgs e)
		{
			if (PageHeaderClick != null)
				PageHeaderClick(this, e);
		}

		#endregion

		#region AllowCollapseAll & AllowExpandMany

		/// <summary>
		/// Determines whether users should be allowed to collapse all the items.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Accordion.AllowCollapseAll", "Determines whether users should be allowed to collapse all the items.")]
		[DefaultValue(false)]
		public bool AllowCollapseAll
		{
			get
			{
				return _allowCollapseAll;
			}
			set
			{
				if (_allowCollapseAll != value)
				{
					// Acts only on a real change and passes the new value to
					// EnsureOnePageExpanded.
					_allowCollapseAll = value;
					_pageCollection.EnsureOnePageExpanded(value);
				}
			}
		}

		[C1Category("Behavior")]
		[C1Description("C1Accordion.AllowExpandMany", "Determines whether users should be allowed to expand multiple pages at a time.")]
		[DefaultValue(false)]
		public bool AllowExpandMany
		{
			get
			{
				return _allowExpandMany;
			}
			set
			{
				if (_allowExpandMany != value)
				{
					// Acts only on a real change and passes the new value to
					// KeepOnlyFirstExpanded.
					_allowExpandMany = value;
					_pageCollection.KeepOnlyFirstExpanded(value);
				}
			}
		}

		#endregion

		#region CollapseAll & ExpandAll

		// Collapse all expanded pages (in accordance with the AllowCollapseAll property).
		public void CollapseAll(int stayExpanded = 0)
		{
			// Passes AllowCollapseAll and the index that stays expanded, 0 by default, to
			// SetSingleExpanded.
			_pageCollection.SetSingleExpanded(AllowCollapseAll, stayExpanded);
		}

		// stayExpanded - the index of the page that should stay expanded, if any.
		private void CollapseAllPages(bool ignoreRestriction, int stayExpanded = 0)
		{
			// Same call as CollapseAll, but the caller chooses the first argument instead of
			// AllowCollapseAll.
			_pageCollection.SetSingleExpanded(ignoreRestriction, stayExpanded);
		}

		// Expand all pages (in accordance with the AllowExpandMany property).
		public void ExpandAll()
		{
			// Passes AllowExpandMany to ApplyExpansionMode.
			_pageCollection.ApplyExpansionMode(AllowExpandMany);
		}

		// Collapse the page at the given index (i.e if it is expanded).
		public void CollapseAt(int index)
		{
			_pageCollection.CollapsePage(index);
		}

		// Expand the page at the given index (i.e if it is currently collapsed).
		public void ExpandAt(int index)
		{
			_pageCollection.ExpandPage(index);
		}
		#endregion

		#region PageExpandStateChanged & PageExpandStateChanging Events

		/// <summary>
		/// After a page expands while AllowExpandMany is false, the other pages are collapsed
		/// around it; with A expanded and B then expanded, IndexOf(B) = 1 is passed as the page to
		/// keep.
		/// </summary>
		private void OnPage_ExpandStateChanged(object? sender, PageExpandStateChangedEventArgs e)
		{
			if (e.NewExpandedState && !AllowExpandMany)
				CollapseAllPages(ignoreRestriction: false, Pages.IndexOf(e.Page));
			OnPageExpandStateChanged(e);
			// Marks the layout dirty so page sizes are recomputed after the state change.
			_accordionList.SetDirty();
		}

		/// <summary>
		/// Vetoes collapsing the last expanded page when AllowCollapseAll is false;
		/// PageExpandStateChanging is raised only for changes not already cancelled.
		/// </summary>
		private void OnPage_ExpandStateChanging(object? sender, PageExpandStateChangingEventArgs e)
		{
			if (!e.NewExpandedState && !AllowCollapseAll)
			{ // cancel expanded->collapsed change if there is only one expanded and collapse all is disabled
				// Counts pages whose IsExpanded is true at the time of the event; with three pages
				// and only B expanded, collapsing B gives a count of 1 and is cancelled.
				if (Pages.Where(p => p.IsExpanded).Count() == 1)
				{
					e.Cancel = true;
				}
			}
			if (!e.Cancel)
			{
				OnPageExpandStateChanging(e);
			}
		}

		#endregion

		#region PageExpandStateChanging Event & OnPageExpandStateChanging method

		/// <summary>
		/// Occurs when one of the <see cref="C1Accordion"/>.<see cref="Pages"/> C1AccordionPage.<see cref="C1AccordionPage.IsExpanded"/> property is changing.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Accordion.PageExpandStateChanging", "Occurs when one of the C1Accordion.Pages C1AccordionPage.IsExpanded property is changing.")]
		public event EventHandler<PageExpandStateChangingEventArgs>? PageExpandStateChanging;

		/// <summary>
		/// Raises the <see cref="PageExpandStateChanging"/> event.
		/// </summary>
		protected virtual void OnPageExpandStateChanging(PageExpandStateChangingEventArgs e)
		{
			if (PageExpandStateChanging != null)
				PageExpandStateChanging(this, e);
		}

		#endregion

		#region PageExpandStateChanged Event & OnPageExpandStateChanged method

		/// <summary>
		/// Occurs when one of the <see cref="C1Accordion"/>.<see cref="Pages"/> C1AccordionPage.<see cref="C1AccordionPage.IsExpanded"/> property has changed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Accordion.PageExpandStateChanged", "Occurs when one of the C1Accordion.Pages C1AccordionPage.IsExpanded property has changed.")]
		public event EventHandler<PageExpandStateChangedEventArgs>? PageExpandStateChanged;

		/// <summary>
		/// Raises the <see cref="PageExpandStateChanged"/> event.
		/// </summary>
		protected virtual void OnPageExpandStateChanged(PageExpandStateChangedEventArgs e)
		{
			if (PageExpandStateChanged != null)
				PageExpandStateChanged(this, e);
		}
		#endregion

		#region PageVisibleChanged Event & OnPageVisibleChanged method

		/// <summary>
		/// Internal event stored in the private PageVisibleChanged delegate.
		/// </summary>
		internal event EventHandler<PageToggledEventArgs> PageVisibleVisibleChanged
		{
			add { PageVisibleChanged += value; }
			remove { PageVisibleChanged -= value; }
		}

		/// <summary>
		/// Raises the <see cref="PageVisibleVisibleChanged"/> event.
		/// </summary>
		internal virtual void OnPageVisibleChanged(PageToggledEventArgs e)
		{
			PageVisibleChanged?.Invoke(this, e);
		}
		#endregion

		#region PageClosedChanged Event & OnPageClosedChanged method

		/// <summary>
		/// Occurs when the C1AccordionPage.IsClosed property of one of the <see cref="C1Accordion"/>.<see cref="Pages"/> has changed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Accordion.PageIsClosedChanged", "Occurs when the C1AccordionPage.IsClosed property of one of the C1Accordion.Pages has changed.")]
		public event EventHandler<PageIsClosedChangedEventArgs>? PageIsClosedChanged;

		/// <summary>
		/// Raises the <see cref="PageIsClosedChanged"/> event.
		/// </summary>
		protected virtual void OnPageClosedChanged(PageIsClosedChangedEventArgs e)
		{
			if (PageIsClosedChanged != null)
				PageIsClosedChanged(this, e);
		}

		#endregion

		#region ExpandDirection

		/// <summary>
		/// Indicates where the content area of an expanded C1AccordionPage is displayed in relation to its header.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Accordion.ExpandDirection", "Indicates where the content area of an expanded C1AccordionPage is displayed in relation to its header.")]
		[DefaultValue(ExpandDirection.Down)]
		public ExpandDirection ExpandDirection
		{
			get { return _expandDirection; }
			set
			{
				if (_expandDirection != value)
				{
					// Orientation is derived first so both event arguments can report the old and
					// new orientations.
					var newOrientation = GetExpandOrientation(value);
					var e_changed = new ExpandDirectionChangingEventArgs(_expandDirection,
						value,
						Orientation,
						newOrientation);
					// A handler that sets Cancel stops the change before any state is touched.
					OnExpandDirectionChanging(e_changed);
					if (e_changed.Cancel)
					{
						return;
					}

					// Built before the field is updated, so the arguments carry the old direction
					// and the old Orientation.
					var e_change = new ExpandDirectionChangedEventArgs(_expandDirection, value, Orientation, newOrientation);
					_expandDirection = value;
					foreach (C1AccordionPage page in Pages)
						page.SetExpandDirection(_expandDirection, true);
					// The layout orientation is switched only when the orientation actually
					// differs; going from Down to Up keeps it Vertical.
					if (e_change.OrientationChanged)
						_accordionList.LayoutOrientation = newOrientation;
					// Scrolling and auto-sizing follow the stacking axis: vertical layouts scroll
					// vertically and auto-size height, horizontal ones scroll horizontally and
					// auto-size width.
					if (newOrientation == Orientation.Vertical)
					{
						ScrollBars = ScrollBars.Vertical;
						AutoSizeElement = AutoSizeElement.Height;
					}
					else
					{
						ScrollBars = ScrollBars.Horizontal;
						AutoSizeElement = AutoSizeElement.Width;
					}
					if (ActivePage != null)
					{
						// Re-scrolls the active page into view, since its position moves with the
						// new layout.
						ScrollIntoView(ActivePage.Element);
					}

					OnExpandDirectionChanged(e_change);
				}
			}
		}
		/// <summary>
		/// Represents Orientation element property
		/// </summary>
		[Browsable(false)]
		public Orientation Orientation
		{
			// Read from the layout element, which the ExpandDirection setter updates.
			get { return _accordionList.LayoutOrientation; }
		}

		private Orientation GetExpandOrientation(ExpandDirection value)
		{
			// Down and Up stack pages vertically; every other direction gives a horizontal layout.
			return value == ExpandDirection.Down || value == ExpandDirection.Up ? Orientation.Vertical : Orientation.Horizontal;
		}

		#endregion

		#region ExpandDirectionChanging Event & OnExpandDirectionChanging method

		/// <summary>
		/// Occurs when the ExpandDirection property is changing.
		/// </summary>
		[C1Category("Property Changed")]
		[C1Description("C1Accordion.ExpandDirectionChanging", "Occurs when the ExpandDirection property is changing.")]
		public event EventHandler<ExpandDirectionChangingEventArgs>? ExpandDirectionChanging;


		/// <summary>
		/// Raises the <see cref="ExpandDirectionChanging"/> event.
		/// </summary>
		protected virtual void OnExpandDirectionChanging(ExpandDirectionChangingEventArgs e)
		{
			if (ExpandDirectionChanging != null)
				ExpandDirectionChanging(this, e);
		}
		#endregion

		#region ExpandDirectionChanged Event & OnExpandDirectionChanged method

		/// <summary>
		/// Occurs when the ExpandDirection property changed.
		/// </summary>
		[C1Category("Property Changed")]
		[C1Description("C1Accordion.ExpandDirectionChanged", "Occurs when the ExpandDirection property changed.")]
		public event EventHandler<ExpandDirectionChangedEventArgs>? ExpandDirectionChanged;

		/// <summary>
		/// Raises the <see cref="ExpandDirectionChanged"/> event.
		/// </summary>
		protected virtual void OnExpandDirectionChanged(ExpandDirectionChangedEventArgs e)
		{
			if (ExpandDirectionChanged != null)
				ExpandDirectionChanged(this, e);
		}

		#endregion

		#region PageSettings Properties

		/// <summary>
		/// See the <see cref="C1AccordionPageSettings"/> help page.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1Accordion.PageSettings", "The common displaying settings for Accordion pages.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public C1AccordionPageSettings PageSettings { get; }

		/// <summary>
		/// Determines whether <see cref="PageSettings"/> should be serialized.
		/// </summary>
		protected bool ShouldSerializePageSettings()
		{
			// Serialized only when the settings report changes from their defaults.
			return PageSettings.HasSerializableChanges();
		}

		/// <summary>
		/// Resets <see cref="PageSettings"/> to default values.
		/// </summary>
		protected void ResetPageSettings()
		{
			PageSettings.Reset();
		}

		/// <summary>
		/// Event handler for the <see cref="PageSettings"/> property changes.
		/// </summary>
		protected void PageSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Pushes the changed setting to every page by property name; unknown names are
			// ignored.
			switch (e.PropertyName)
			{
				case "ShowIcon":
					foreach (C1AccordionPage page in Pages)
						page.SetIconVisibility(HeaderSection.Icon, PageSettings.ShowIcon);
					break;
				case "ShowExpandIcon":
					foreach (C1AccordionPage page in Pages)
						page.SetIconVisibility(HeaderSection.ExpandButton, PageSettings.ShowExpandIcon);
					break;
				case "ShowCloseButton":
					foreach (C1AccordionPage page in Pages)
						page.SetIconVisibility(HeaderSection.CloseButton, PageSettings.ShowCloseButton);
					break;
				case "CloseIconImage":
					foreach (C1AccordionPage page in Pages)
						page.SetCloseIconImage(PageSettings.CloseIconImage);
					break;
				case "ExpandDownIconImage":
				// All four arrow images share one branch because SetIconImages always takes the
				// full set.
				case "CollapseDownIconImage":
				case "ExpandRightIconImage":
				case "CollapseRightIconImage":
					foreach (C1AccordionPage page in Pages)
						page.SetIconImages(PageSettings.CollapseDownIconImage, PageSettings.ExpandDownIconImage, PageSettings.CollapseRightIconImage, PageSettings.ExpandRightIconImage);
					break;
				case "HighlightWholeHeader":
					foreach (C1AccordionPage page in Pages)
						page.SetElementFlag(PageSettings.HighlightWholeHeader);
					break;
				default:
					break;
			}
		}
		#endregion

		#region ThemeStyle.

		/// <summary>
		/// Gets or sets C1Accordion styles.
		/// </summary>
		/// <remarks>
		/// You can use the Styles property at design-time in order to customize the C1Accordion appearance. 
		/// For this purpose, build the C1Accordion templates – the templates of the second level being required. 
		/// Modify the settings of some C1Accordion template locally at design-time, in order to apply the selected settings at run-time. 
		/// Modifying the styles by via code may prove useful when customizing multiple C1Accordion elements at once.
		/// </remarks>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("C1Accordion.Styles", "Gets or sets C1Accordion styles.")]
		[C1Category("Appearance")]
		public AccordionStyles Styles
		{
			// CurrentTheme is cast to AccordionStyles; the internal setter copies the values into
			// the existing theme object instead of replacing it.
			get => (_themeProvider.CurrentTheme as AccordionStyles)!;
			internal set
			{
				if (this._themeProvider.CurrentTheme != value) this._themeProvider.CurrentTheme.Copy(value);
			}
		}

		/// <summary>
		/// Applies styles to the C1Accordion.
		/// </summary>
		public void ApplyStyle(C1.Win.Themes.BaseThemeProvider provider, bool themeApplied)
		{
			// The cast requires the provider's CurrentTheme to be an AccordionStyles.
			var styles = (AccordionStyles)provider.CurrentTheme;

			// apply margin from control's style
			Margin = DpiHelper.ScaleToDPI(styles.Common.Margins, DeviceDpi);
			// update BorderStyle according to value specified in style.
			if (styles.Common.ShowBorder)
			{
				BorderStyle = BorderStyle.FixedSingle;
			}
			else
			{
				BorderStyle = BorderStyle.None;
			}

			// Border color comes from the Default or Disabled style group, depending on Enabled.
			this.BorderColor = Enabled ? styles.Common.Default.BorderColor : styles.Common.Disabled.BorderColor;

			if (ThemeApplier != null && ThemeApplier.HasValue("C1Accordion\\Pages\\HighlightWholeHeader"))
			{
				// A theme entry overrides HighlightWholeHeader; through
				// PageSettings_PropertyChanged this reaches every page.
				this.PageSettings.HighlightWholeHeader = ThemeApplier.GetBool("C1Accordion\\Pages\\HighlightWholeHeader", false);
			}

			// The layout and its pages are themed last, then the control is repainted.
			_accordionList.ApplyTheme(provider, themeApplied, DeviceDpi);
			Invalidate();
		}

		#endregion

		#region Override methods

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			base.OnRightToLeftChanged(e);
			switch (RightToLeft)
			{
				case RightToLeft.Yes:
					_accordionList.RightToLeft = true;
					break;
				case RightToLeft.No:
					_accordionList.RightToLeft = false;
					break;
				case RightToLeft.Inherit:
					// For Inherit, parents are walked up to the first one with an explicit
					// setting, and the layout follows that value.
					var ctrl = Parent;
					while (ctrl.RightToLeft == RightToLeft.Inherit)
						ctrl = ctrl.Parent;
					_accordionList.RightToLeft = ctrl.RightToLeft == RightToLeft.Yes;
					break;
			}
			Invalidate();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			_accordionList.Enabled = !_accordionList.Enabled;
			base.OnEnabledChanged(e);
			// Border color is recomputed because it depends on Enabled.
			var provider = (AccordionStyles)this._themeProvider.CurrentTheme;
			this.BorderColor = Enabled ? provider.Common.Default.BorderColor : provider.Common.Disabled.BorderColor;
			Invalidate();
		}

		protected override void OnScroll(ScrollBars sb)
		{
			base.OnScroll(sb);
			// Each page recomputes its bounds after a scroll so hosted content follows the
			// scrolled headers; Scrolled is raised afterwards.
			foreach (var page in this.Pages)
			{
				page.UpdateBounds();
			}
			ScrollChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnLeave(EventArgs e)
		{
			// Tab-navigation state is reset on exit so it does not carry over to the next time
			// focus enters.
			Pages.ToList().ForEach(p => p.NextFocusOutside = false);
			PendingFocus = false;
			base.OnLeave(e);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// ControlBoundsChanged is raised only when the rectangle actually differs after the
			// base call.
			var oldBounds = this.Bounds;
			base.SetBoundsCore(x, y, width, height, specified);
			if (!oldBounds.Equals(Bounds))
				BoundsChanged?.Invoke(this, new RectangleChangedEventArgs(oldBounds, Bounds));
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected override bool IsRtlScrollingSupported => true;

		#endregion

		/// <summary>
		/// Retrieves the size of a rectangular area into which a control can be fitted.
		/// </summary>
		/// <param name="proposedSize">The custom-sized area for a control.</param>
		/// <returns>An ordered pair of type <see cref="Size"/>representing the width and height of a rectangle.</returns>
		public override Size GetPreferredSize(Size proposedSize)
		{
			return base.GetPreferredSize(proposedSize);
		}

		/// <inheritdoc/>
		protected override Size DefaultSize => AccordionResources.ExpandedSize;

		#region Hidden properties

		/// <summary>
		/// Determines whether the C1Accordion should display a tooltip for page header when C1AccordionPage.ToolTipText is defined for this page.
		/// </summary>
		[C1Description("C1Accordion.ShowToolTips", "Determines whether the C1Accordion should display a tooltip for page header when C1AccordionPage.ToolTipText is defined for this page.")]
		[C1Category("Behavior")]
		[DefaultValue(true)]
		public new bool ShowToolTips
		{
			// Redeclared so the designer default is true, matching the value set in
			// InitializeBehavior.
			get { return base.ShowToolTips; }
			set { base.ShowToolTips = value; }
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ControlCollection Controls => base.Controls;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new AutoSizeElement AutoSizeElement
		{
			get => base.AutoSizeElement;
			// Internal setter: only this assembly can change the value, and the designer neither
			// shows nor serializes it.
			internal set => base.AutoSizeElement = value;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new BorderStyle BorderStyle
		{
			get => base.BorderStyle;
			internal set => base.BorderStyle = value;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Padding Margin
		{
			get => base.Margin;
			internal set => base.Margin = value;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Padding Padding
		{
			get => base.Padding;
			// Assignments are ignored; padding stays at the base value.
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color BackColor
		{
			get
			{
				// While a live theme provider exists, the color comes from the Default or Disabled
				// style group; before the provider exists, the base value is used.
				if (_themeProvider != null && !_themeProvider.IsDisposed)
				{
					return Enabled ? Styles.Common.Default.BackColor : Styles.Common.Disabled.BackColor;
				}
				return base.BackColor;
			}
			set
			{
				if (Enabled)
					Styles.Common.Default.BackColor = value;
				else
					Styles.Common.Default.BackColor = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Font Font
		{
			get => base.Font;
			// Assignments are ignored.
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color ForeColor
		{
			// Always reports Color.Empty and ignores assignments.
			get => Color.Empty;
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new ScrollBars ScrollBars
		{
			get => base.ScrollBars;
			internal set => base.ScrollBars = value;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get => base.Text;
			set => base.Text = value;
		}
		#endregion
		#region DISPOSE

		protected override void Dispose(bool disposing)
		{
			// Guards against running twice; event cleanup and automation detach happen only for
			// managed disposal.
			if (IsDisposed)
				return;
			if (disposing)
			{
				UnregisterEvents();
				AccessibilityProvider?.Detach();
				AccessibilityProvider = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region IsInitializing

		/// <summary>
		/// Same flag as _updating, set by BeginInit and cleared by EndInit.
		/// </summary>
		internal bool IsInitializing
		{
			get { return _updating; }
			set { _updating = value; }
		}

		void ISupportInitialize.BeginInit()
		{
			IsInitializing = true;
		}
		void ISupportInitialize.EndInit()
		{
			// Cleared before the deferred work so the calls below run with normal behavior.
			this.IsInitializing = false;

			// do the actual initialization
			_pageCollection.EnsureOnePageExpanded(AllowCollapseAll);
			_pageCollection.KeepOnlyFirstExpanded(AllowExpandMany);
			_accordionList.SetDirty();

			// Attaches a provider created during initialization, since EnsureAutomationProvider
			// does not attach while IsInitializing is true.
			if (AccessibilityProvider != null)
			{
				AccessibilityProvider.Attach();
			}
		}

		#endregion

		#region Code base

		/// <summary>
		/// Gets page by corresponsing point.
		/// </summary>
		/// <param name="point">Point in local coordinates.</param>
		/// <returns>An C1AccordionPage if find.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1AccordionPage HitTestPage(Point point)
		{
			// A hit on a header element maps to its parent page's owner; a hit on the page element
			// maps directly; any other hit returns null despite the non-nullable return type.
			var hit = HitTest(point);
			// locate page caption as target element
			if (hit is PageHeader sectionHeader)
				return ((AccordionPage)sectionHeader.Parent!).OwnerPage;

			// locate buttons and caption text
			if (hit is AccordionPage sectionHeaderText)
				return sectionHeaderText.OwnerPage;
			return null!;
		}

		protected override bool ProcessKeyPreview(ref Message m)
		{
			// The key-up of Tab is consumed while a page is active; if that page's next focus lies
			// outside, PendingFocus is raised for OnPage_Leave.
			if (m.Msg == WM_KEYUP && (int)m.WParam == (int)Keys.Tab && ActivePage != null)
			{
				if (ActivePage.NextFocusOutside)
					PendingFocus = true;
				return true;
			}
			return base.ProcessKeyPreview(ref m);
		}

		#endregion

		#region key navigation

		internal bool PendingFocus
		{
			get { return _pendingFocus; }
			set { _pendingFocus = value; }
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// IndexOf gives -1 when no page is active, so Down then starts at the first enabled
			// page and Up at the last.
			var pi = this.Pages.IndexOf(ActivePage!);
			int newIndex = -1;

			switch (e.KeyCode)
			{
				case Keys.Up:
					// Searches cycle and skip disabled or closed pages; with [A, B disabled, C]
					// and A active, Down yields 2.
					newIndex = GetPreviousEnabledPageIndex(pi, true);
					break;
				case Keys.Down:
					newIndex = GetNextEnabledPageIndex(pi, true);
					break;
				case Keys.Left:
					// Left and Right swap meaning under right-to-left layout.
					if (RightToLeft == RightToLeft.Yes)
						newIndex = GetNextEnabledPageIndex(pi, true);
					else
						newIndex = GetPreviousEnabledPageIndex(pi, true);
					break;
				case Keys.Right:
					if (RightToLeft == RightToLeft.Yes)
						newIndex = GetPreviousEnabledPageIndex(pi, true);
					else
						newIndex = GetNextEnabledPageIndex(pi, true);
					break;
				case Keys.Home:
					newIndex = GetFirstEnabledPageIndex();
					break;
				case Keys.End:
					newIndex = GetLastEnabledPageIndex();
					break;
				case Keys.Enter:
				case Keys.Space:
					if (ActivePage != null)
					{
						// When close buttons are shown and the collapse button has focus, the key
						// goes to that button; otherwise the active page toggles its expanded
						// state.
						if ((PageSettings.ShowCloseButton && ActivePage.Header.CollapseButton.Focused))
							ActivePage.Header.CollapseButton.OnKeyDown(e);
						else
							ActivePage.IsExpanded = !ActivePage.IsExpanded;
					}
					e.Handled = true;
					break;
				case Keys.Delete:
					if (PageSettings.ShowCloseButton && ActivePage != null)
					{
						// Delete closes the active page only when close buttons are shown.
						ActivePage.IsClosed = true;
						e.Handled = true;
					}
					break;
			}

			if (newIndex >= 0)
			{
				// Focusing the header triggers OnPageHeader_GotFocus, which makes that page
				// active.
				this.Pages[newIndex].Element.Focus();
				e.Handled = true;
			}

			if (!e.Handled)
				base.OnKeyDown(e);
		}

		/// <summary>
		/// Arrows, Home, End and Delete, even with Shift or Control held, are claimed as input keys
		/// so OnKeyDown receives them.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & ~(Keys.Shift | Keys.Control))
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
					return true;
				case Keys.Delete:
					return true;
			}

			// For Tab and Shift+Tab this check performs the focus move itself, and its result
			// decides whether the key counts as input.
			if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift))
			{
				if (keyData == Keys.Tab)
					return MoveFocus(true);
				else
					return MoveFocus(false);
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Tries focus targets in order: the close button within the header, the expanded page's
		/// content, the next header element, the surrounding containers and form, and finally a
		/// wrapped pass over the headers. Returns true once focus has been placed.
		/// </summary>
		internal bool MoveFocus(bool forward)
		{
			var pageTree = FocusedElement;
			if (pageTree != null)
			{
				if (PageSettings.ShowCloseButton)
				{
					// process tab key for close button as if it's located at the end of header caption.
					var nextElement = GetNextElement(pageTree, forward, true, true, false);
					if (nextElement != null)
					{
						nextElement.Focus();
						return true;
					}

					// if element is close button, consider expand toggle button as parent.
					if (pageTree is PageHeaderButtonElement)
						pageTree = pageTree.GetParentOfType(typeof(AccordionPage));
				}

				// process tab key for expand toggle button.
				var page = pageTree as AccordionPage;
				if (page != null)
				{
					// process tab key for page content, if page is expanded and has sub controls
					if (page.OwnerPage.IsExpanded && page.OwnerPage.Controls.Count > 0 && !PendingFocus &&
						page.OwnerPage.SelectNextControl(page.OwnerPage.ActiveControl, forward, true, true, false))
					{
						// While PendingFocus stays set, this branch is skipped, so the next Tab
						// goes on to header elements instead of cycling inside the content.
						PendingFocus = true;
						return true;
					}

					// reset ignore tab key mode, cause we are going out from curent page
					PendingFocus = false;
				}

				// process tab key for header elements.
				var nextPageTreeElement = GetNextElement(pageTree, forward, true, false, false);
				if (nextPageTreeElement != null)
				{
					nextPageTreeElement.Focus();
					return true;
				}

				var ctr = Parent;
				if (ctr != null)
				{
					// we process tab key when header gone, so set Validated property for page header
					pageTree.Validated = true;
					Control start = this;

					var parent = ctr.Parent;
					// going up across parents to find one that could be focused.
					while (parent != null && !(ctr is Form))
					{
						if (ctr.SelectNextControl(start, forward, true, true, false))
						{
							if (!start.ContainsFocus || !pageTree.Validated)
							{
								return true;
							}
						}
						start = ctr;
						ctr = parent;
						parent = parent.Parent;
					}

					// At the topmost container reached, selection may wrap, but only if at least
					// one level was climbed.
					if (start != this && ctr.SelectNextControl(start, forward, true, true, true))
					{
						if (!start.ContainsFocus || !pageTree.Validated)
						{
							return true;
						}
					}


					if (ctr is Form form)
					{
						if (form.IsMdiChild || form.ParentForm == null)
						{
							//In an Mdi container or top level form - additionally loop in the scenario that 
							//the next selectable control is a control which returns false for ContainsFocus
							//(but isn't an ancestor). E.g. Another active designer on the WinForms designer host form
							if (form.SelectNextControl(start, forward, true, false, true))
							{
								if (!ContainsFocus || !pageTree.Validated)
								{
									return true;
								}
							}
						}
					}
				}

				// start element processing again loop again. This time, wrapped
				nextPageTreeElement = GetNextElement(pageTree, forward, true, false, true);
				if (nextPageTreeElement != null)
				{
					nextPageTreeElement.Focus();
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Page Navigation

		/// <summary>
		/// Returns the index after pageIndex of a page that is enabled and not closed, wrapping to
		/// the front when cycle is set, or -1 when no other such page exists. With 4 pages, index 2
		/// and page 3 disabled, it wraps to 0 when cycling and returns -1 otherwise.
		/// </summary>
		internal int GetNextEnabledPageIndex(int pageIndex, bool cycle)
		{
			// Any negative start is normalized to -1, so the scan begins at page 0.
			if (pageIndex < 0)
				pageIndex = -1;

			int currentIndex = pageIndex;
			do
			{
				pageIndex++;
			} while ((pageIndex < Pages.Count) && (!Pages[pageIndex].Enabled || Pages[pageIndex].IsClosed));

			if (pageIndex >= Pages.Count & cycle)
			{ // cycle
				pageIndex = 0;
				while ((pageIndex < currentIndex) && (!Pages[pageIndex].Enabled || Pages[pageIndex].IsClosed))
					pageIndex++;
			}

			if (pageIndex == currentIndex || pageIndex >= Pages.Count)
				return -1;
			return pageIndex;
		}

		internal int GetPreviousEnabledPageIndex(int pageIndex, bool cycle)
		{
			// A start at or beyond Count returns -1. A start of -1 with cycle wraps to the last
			// enabled page, which is how Up behaves with no active page.
			if (pageIndex >= Pages.Count)
				return -1;

			int currentIndex = pageIndex;
			do
			{
				pageIndex--;
			} while ((pageIndex >= 0) && (!Pages[pageIndex].Enabled || Pages[pageIndex].IsClosed));

			if (pageIndex < 0 & cycle)
			{ // cycle
				pageIndex = Pages.Count - 1;
				while ((pageIndex > currentIndex) && (!Pages[pageIndex].Enabled || Pages[pageIndex].IsClosed))
					pageIndex--;
			}

			if (pageIndex == currentIndex || pageIndex < 0)
				return -1;
			return pageIndex;
		}

		/// <summary>
		/// Returns -1 when every page is disabled or closed, or when Pages is empty.
		/// </summary>
		internal int GetFirstEnabledPageIndex()
		{
			int pageIndex = 0;
			while ((pageIndex < Pages.Count) && (!Pages[pageIndex].Enabled || Pages[pageIndex].IsClosed))
				pageIndex++;
			if (pageIndex < Pages.Count)
				return pageIndex;
			return -1;
		}

		internal int GetLastEnabledPageIndex()
		{
			// When no page qualifies the loop ends at -1, which is then returned.
			int pageIndex = Pages.Count - 1;
			while ((pageIndex >= 0) && (!Pages[pageIndex].Enabled || Pages[pageIndex].IsClosed))
				pageIndex--;
			if (pageIndex < Pages.Count)
				return pageIndex;
			return -1;
		}

		/// <summary>
		/// Returns null when the page is not in Pages or when no other enabled, open page is found.
		/// </summary>
		internal C1AccordionPage? GetNextPage(C1AccordionPage page, bool cycle)
		{
			var pageIndex = Pages.IndexOf(page);
			if (pageIndex < 0)
				return null;
			pageIndex = GetNextEnabledPageIndex(pageIndex, cycle);
			if (pageIndex >= 0 && pageIndex < Pages.Count)
				return Pages[pageIndex];
			return null;
		}

		internal C1AccordionPage? GetPreviousPage(C1AccordionPage page, bool cycle)
		{
			var pageIndex = Pages.IndexOf(page);
			if (pageIndex < 0)
				return null;
			pageIndex = GetPreviousEnabledPageIndex(pageIndex, cycle);
			if (pageIndex >= 0 && pageIndex < Pages.Count)
				return Pages[pageIndex];
			return null;
		}
		#endregion

		#region Accessibility

		internal AccordionAutomationProvider? AccessibilityProvider
		{
			get { return _provider; }
			private set { _provider = value; }
		}

		protected override void WndProc(ref Message m)
		{
			// Only root automation requests get the custom provider; every other message,
			// including other WM_GETOBJECT ids, goes to the base handler.
			if (m.Msg == WM_GETOBJECT && (long)m.LParam == UiaRootObjectId)
			{
				EnsureAutomationProvider();

				m.Result = AutomationInteropProvider.ReturnRawElementProvider(this.Handle, m.WParam, m.LParam, (IRawElementProviderSimple)AccessibilityProvider!);
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Creates the provider on first use; attaching is deferred to EndInit while the control is
		/// initializing.
		/// </summary>
		internal void EnsureAutomationProvider()
		{
			if (AccessibilityProvider == null)
			{
				AccessibilityProvider = new AccordionAutomationProvider(this);
			}
			if (!IsInitializing)
			{
				AccessibilityProvider.Attach();
			}
		}

		internal bool IsOutOfView(Rectangle bounds)
		{
			// Returns false only when bounds overlap ScrollableRectangle with a non-empty
			// intersection; everything else counts as out of view.
			if (bounds.IntersectsWith(ScrollableRectangle))
			{
				bounds.Intersect(ScrollableRectangle);
				if (!bounds.IsEmpty)
				{
					return false;
				}
			}
			return true;
		}

		internal event BoundsChangedHandler ControlBoundsChanged
		{
			add { BoundsChanged += value; }
			remove { BoundsChanged -= value; }
		}

		internal event EventHandler Scrolled
		{
			add { ScrollChanged += value; }
			remove { ScrollChanged -= value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// PagesResized is raised after every paint.
			this.PagesSizeUpdated?.Invoke(this, EventArgs.Empty);
		}

		internal event EventHandler PagesResized
		{
			add { PagesSizeUpdated += value; }
			remove { PagesSizeUpdated -= value; }
		}

		#endregion
		#region Theme

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ThemeChanged(object newTheme)
		{
			// A non-null theme object gets a ThemeStyleApplier for the pages; a null theme instead
			// resets the scrollbar styling.
			ThemeStyleApplier? newThemeProvider = null;
			if (newTheme != null)
			{
				newThemeProvider = new ThemeStyleApplier(newTheme);
			}
			else
			{
				ThemeScrollBars?.ResetScrollBarsStyle();
			}

			_themeProvider.ApplyTheme(newTheme);

			// BackColor is reassigned from the newly applied styles.
			this.BackColor = Styles.Common.Default.BackColor;

			if (newThemeProvider != null)
			{
				ThemeScrollBars?.ApplyScrollBarsStyle(newTheme, "BaseThemeProperties\\ScrollBars");

				// Each page's control tree is themed with the new applier.
				foreach (C1AccordionPage page in Pages)
				{
					newThemeProvider.ApplyThemeToControlTree(page);
				}
			}

			// Assigned last, so code run earlier in this method still sees the previous applier.
			this.ThemeApplier = newThemeProvider;
		}

		internal ThemeStyleApplier? ThemeApplier
		{
			get
			{
				return _themeApplier;
			}

			set
			{
				_themeApplier = value;
			}
		}

		#endregion
	}
}
