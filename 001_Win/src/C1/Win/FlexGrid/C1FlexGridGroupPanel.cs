/*
 * Hosts a grouping bar for a connected C1FlexGrid inside an XView-based WinForms control. Three
 * objects share the work: a GroupPanelModel holds the groups and behavior settings, a
 * GroupPanelTheme holds the styles, and a GroupPanelContainer element draws both. The public
 * properties mostly read and write the model or the theme's Common style. Mouse events from the
 * container come back out as this control's internal GroupPressed, GroupDragged and GroupReleased
 * events. Theme PropertyChanged notifications restyle the container, raise BackColorChanged and
 * ForeColorChanged when those colors differ from the cached values, and then raise StylesChanged.
 * Initialize must run before any member that touches _vw, _vwmodel or _repovm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using C1.Win.FlexGrid;
using C1.Framework;


namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Extends FlexGrid by providing the ability to create groups in grid at runtime.
	/// </summary>
	/// <example>This example adds a GroupPanel on a form and sets corresponding FlexGrid.
	/// <code>
	/// C1FlexGridGroupPanel p = new C1FlexGridGroupPanel();
	/// p.FlexGrid = c1FlexGrid1;
	/// p.MaxGroups = 2;
	/// </code>
	/// </example>
	[System.ComponentModel.ToolboxItem(true)]
	[System.Drawing.ToolboxBitmapAttribute(typeof(C1.Win.FlexGrid.C1FlexGridGroupPanel), "GroupPanel.png")]
	[System.ComponentModel.Designer("C1.Win.Design.C1ControlDesigner")]
	[C1Description("C1FlexGridGroupPanel", "Extends C1FlexGrid by providing the ability to create groups in grid at runtime.")]
	public class C1FlexGridGroupPanel : C1.Framework.XViewHost, C1.Win.Themes.Shared.IC1ThemeControl
    {
        #region fields
        /// <summary>
        /// Model behind the behavior properties and the internal group operations (insert, move,
        /// remove, expand, collapse); the container renders from it.
        /// </summary>
        private GroupPanelModel _vwmodel;
        /// <summary>
        /// Root element shown by the XView, built from the model and theme; its three group mouse
        /// events are re-raised by the handlers near the end of the class.
        /// </summary>
        private GroupPanelContainer _vw;
        /// <summary>
        /// Theme store: Styles reads and writes ActiveTheme, ShouldSerialize methods compare
        /// against CachedTheme, and its PropertyChanged event drives restyling.
        /// </summary>
        private GroupPanelTheme _repovm;

        /// <summary>
        /// Created for each grid assigned to FlexGrid; the previous one is disposed when the grid
        /// is replaced and again in Dispose.
        /// </summary>
        private GroupDragController _ghandler_grid;

        /// <summary>
        /// Static, so once any instance sets it, every later instance skips the license request.
        /// </summary>
        private static bool _vlicense;

        /// <summary>
        /// 240 by 40 pixels, returned through DefaultSize.
        /// </summary>
        private static readonly Size _defaultSize = new Size(240, 40);
        private static object syncObj = new object();

        /// <exclude/>
        protected override Size DefaultSize
        {
            get
            {
                return _defaultSize;
            }
        }

        /// <summary>
        /// While true, the Text setter ignores every assignment, even one that differs from the
        /// current text.
        /// </summary>
        private bool _isUpdating = false;

        /// <summary>
        /// Gets or sets the flag determining whether changes of the Text property are suppressed.
        /// </summary>
        internal bool IsTextUpdating
        {
            get { return _isUpdating; }
            set { _isUpdating = value; }
        }

        /// <summary>
        /// Last colors seen by _repovm_PropertyChanged; a mismatch there raises the matching
        /// Changed event and updates the cache.
        /// </summary>
        Color _backColor = Color.Empty;
        Color _foreColor = Color.Empty;
        System.Drawing.Font _font = SystemFonts.DefaultFont;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the C1GroupPanel class.
        /// </summary>
        public C1FlexGridGroupPanel()
            : base()
		{
			// Checked outside the lock so that instances created after the flag is set never take
			// the lock.
			if (!_vlicense)
			{
				lock (syncObj)
				{
					C1.Util.Licensing.ProviderInfo.RequestLicense(typeof(C1FlexGridGroupPanel), this);
					_vlicense = true;
				}
			}
			Initialize();

		}

		#endregion

		#region ** support code for forms without designer

		private void Initialize()
		{
			// Runs before the lines below, which all configure base.XView.
			base.InitializeComponent((C1.Framework.XView)null);

            base.XView.Dock = DockStyle.Fill;
            ((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.FixedSingle;
            // Matches AutoSize being off; OnAutoSizeChanged switches between None and Both later.
            base.XView.AutoSizeElement = AutoSizeElement.None;
            ((C1.Framework.ScrollableControl)base.XView).ScrollBars = ScrollBars.Both;

			// prepare datasource
            _vwmodel = new GroupPanelModel();
            _repovm = new GroupPanelTheme();

            // The model and theme are created first because the container is built from both.
            _vw = new GroupPanelContainer(_vwmodel, _repovm);
            _vw.GroupPressed += new GroupMouseEventHandler(OnGroupMouseDown);
            _vw.GroupDragged += new GroupMouseEventHandler(OnGroupMouseMove);
            _vw.GroupReleased += new GroupMouseEventHandler(OnGroupMouseUp);
			_vw.ClearBorders();

			// Assigning through the overridden ContextMenuStrip property also hooks the menu's
			// Opening event.
			ContextMenuStrip = new GroupPanelContextMenu(this);

			// From here the XView renders the container as its content.
			base.XView.Element = _vw;

            base.XView.SizeChanged += new EventHandler(OnHostControlSizeChanged);

            // Attached only after the container exists, because the handler restyles _vw.
            _repovm.PropertyChanged += new PropertyChangedEventHandler(_repovm_PropertyChanged);

            // BackColor and ForeColor read the theme's Common style, so the caches start equal to
            // the theme and no Changed event fires until a color really changes.
            _backColor = this.BackColor;
            _foreColor = this.ForeColor;
            _font = this.Font;

            _vw.RefreshStyles();
		}

		private void SetDesignMode()
		{
            ((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.None;
			_vw.ClearBorders();
		}

		private void SetRuntimeMode()
		{
            ((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.Fixed3D;
			_vw.ClearBorders();
		}

        internal void ApplyRightToLeft(RightToLeft value)
        {
            if (_vw != null)
                _vw.RightToLeft = (this.RightToLeft == RightToLeft.Yes);
        }

        #endregion

        #region * frame-work properties

        /// <summary>
        /// Determines whether all the groups within the View are automatically expanded.
        /// </summary>
		[C1Category("Behavior")]
		[C1Description("C1FlexGridGroupPanel.AutoExpandAllGroups", "Gets or sets whether all the groups within the View are automatically expanded.")]
	    [DefaultValue(true)]
        public bool AutoExpandAllGroups
        {
            // Backed by the model's ShowGroupTree flag.
            get { return _vwmodel.ShowGroupTree; }
            set { _vwmodel.ShowGroupTree = value;}
        }
        
        /// <exclude/>
        [System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

		/// <exclude/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Color BackColor
		{
			get
			{
				// Hides Control.BackColor: the color lives in the theme's Common style, and
				// BackColorChanged is raised from _repovm_PropertyChanged rather than by the base
				// setter.
				return this.Styles.Common.BackColor;
			}
			set
			{				
                this.Styles.Common.BackColor = value;
			}
		}

        internal bool ShouldSerializeBackColor()
        {
            // The color is serialized only when it differs from the cached theme's color, so a
            // color left at its theme value is not written to designer code.
            return !this.BackColor.Equals(((GroupPanelStyles)_repovm.CachedTheme).Common.BackColor);
        }

		/// <exclude/>
        protected new void ResetBackColor()
        {
            ((GroupPanelStyles)_repovm.ActiveTheme).Common.ResetBackColor();
		}

		/// <exclude/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Color ForeColor
		{
			get
			{
				// Same storage and change reporting as BackColor, using the Common style's
				// ForeColor.
				return this.Styles.Common.ForeColor;
			}
			set
			{
                this.Styles.Common.ForeColor = value;
			}
		}

        internal bool ShouldSerializeForeColor()
        {
            return !this.ForeColor.Equals(((GroupPanelStyles)_repovm.CachedTheme).Common.ForeColor);
        }
		
        /// <exclude/>
		protected new void ResetForeColor()
		{
            ((GroupPanelStyles)_repovm.ActiveTheme).Common.ResetForeColor();
		}

		/// <summary>
		/// Gets or sets the color of the control border.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexGridGroupPanel.BorderColor", "Gets or sets the color of the control border.")]
		public Color BorderColor
		{
			get
			{
                return this.Styles.Common.BorderColor;
			}
			// Sets the color on both the scrollable host's border and the Common style, so the two
			// stay in step.
			set
			{
                ((C1.Framework.ScrollableControl)base.XView).BorderColor = value;
                this.Styles.Common.BorderColor = value;
			}
		}

        internal bool ShouldSerializeBorderColor()
        {
            return !this.BorderColor.Equals(((GroupPanelStyles)_repovm.CachedTheme).Common.BorderColor);
        }

        internal void ResetBorderColor()
        {
            ((GroupPanelStyles)_repovm.ActiveTheme).Common.ResetBorderColor();
        }

		/// <summary>
		/// Gets or sets the BorderStyle value determining the type of border around the control.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexGridGroupPanel.BorderStyle", "Gets or sets the BorderStyle value determining the type of border around the control.")]
		[DefaultValue(BorderStyle.FixedSingle)]
		public BorderStyle BorderStyle
		{
			get
			{
				return ((C1.Framework.ScrollableControl)(base.XView)).BorderStyle;
			}
			set
			{
				// Assigns only when the style actually changes.
				if (((C1.Framework.ScrollableControl)(base.XView)).BorderStyle != value)
				{					
					((C1.Framework.ScrollableControl)(base.XView)).BorderStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the background image displayed in the control.
        /// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexGridGroupPanel.BackgroundImage", "Gets or sets the background image displayed in the control.")]
		public override Image BackgroundImage
		{
			get
			{
				return this.Styles.Common.BackgroundImage;				
			}
			set
			{				
                this.Styles.Common.BackgroundImage = value;
			}
		}


        /// <exclude/>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // The menu is stored on the XView control, not on this control; the
                // null-conditional covers the case where XView is not available.
                return ((System.Windows.Forms.Control)base.XView)?.ContextMenuStrip;
            }
            set
            {
                // Detaches the old menu's Opening handler so a replaced menu no longer raises
                // ContextMenuOpening.
                if (((System.Windows.Forms.Control)base.XView).ContextMenuStrip != null)
                    ((ToolStripDropDown)((System.Windows.Forms.Control)base.XView).ContextMenuStrip).Opening -= OnContextMenuOpening;

                ((System.Windows.Forms.Control)base.XView).ContextMenuStrip = value;
                // Hooks the new menu so its Opening event flows into ContextMenuOpening with a
                // cancelable argument.
                if (((System.Windows.Forms.Control)base.XView).ContextMenuStrip != null)
                    ((ToolStripDropDown)((System.Windows.Forms.Control)base.XView).ContextMenuStrip).Opening += OnContextMenuOpening;
            }
        }

		/// <summary>
		/// Gets or sets the C1FlexGrid that is connected to this C1FlexGridGroupPanel.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1FlexGridGroupPanel.FlexGrid", "Gets or sets the C1FlexGrid that is connected to this C1FlexGridGroupPanel.")]
		[DefaultValue(null)]
		public C1FlexGrid FlexGrid
		{
			get
			{
                return _vwmodel.Grid;
			}
			set
			{
                // The model receives the new grid before the drag controller is replaced.
                _vwmodel.Grid = value;
                
				if (_ghandler_grid != null)
					_ghandler_grid.Dispose();

				// A null grid creates no new controller.
				if (value != null)
                    _ghandler_grid = new GroupDragController(value, this);
			}
		}

		/// <summary>
		/// Gets or sets whether the control should automatically hide grouped columns.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1FlexGridGroupPanel.HideGroupedColumns", "Gets or sets whether the control should automatically hide grouped columns.")]
		[DefaultValue(false)]
		public bool HideGroupedColumns
		{
			get
			{
                return _vwmodel.HideGroupedColumns;
			}
			set
			{              
                _vwmodel.HideGroupedColumns = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of groups allowed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1FlexGridGroupPanel.MaxGroups", "Gets or sets the maximum number of groups allowed.")]
		[DefaultValue(-1)]
		public int MaxGroups
		{
			get
			{
                return _vwmodel.MaxGroupLevels;
			}
			set
			{
                _vwmodel.MaxGroupLevels = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicates whether to show clear button for each group.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexGridGroupPanel.ShowClearButton", "Gets or sets a value indicates whether to show clear button for each group.")]
		[DefaultValue(true)]
		public bool ShowClearButton
		{
			get
			{
                return _vwmodel.ShowGroupPanel;
			}
			set
			{
                _vwmodel.ShowGroupPanel = value;
			}
		}

        /// <summary>
        /// Gets or sets styles.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("Styles", "Gets or sets styles.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public GroupPanelStyles Styles
        {
            get
            {
                return _repovm.ActiveTheme as GroupPanelStyles;
            }
            set
            {
                _repovm.ActiveTheme = value;
            }
        }

        internal bool ShouldSerializeStyles()
        {
            // Styles are serialized only while the active theme reports that it is not
            // initialized.
            return !_repovm.ActiveTheme.IsInitialized;
        }

        internal void ResetStyles()
        {
            _repovm.ActiveTheme.Reset();
        }

		/// <summary>
		/// Gets or sets the message that appears in the empty group area.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1FlexGridGroupPanel.Text", "Gets or sets the message that appears in the empty group area.")]
		[DefaultValue("Drag a column here to group by that column.")]
		public override string Text
		{
			get
			{
                return _vwmodel.Text;
            }
			set
			{
                // Skips assignment when the text is unchanged or updates are suppressed, so
                // TextChanged fires only for real changes.
                if (_vwmodel.Text != value && _isUpdating==false)
                {
                    _vwmodel.Text = value;
                    OnTextChanged(EventArgs.Empty);
                }
            }
		}

		/// <exclude/>
        [C1Description("FlexGridGroupPanel.IconsStyle", "Style of icons that are used in the C1FlexGridGroupPanel.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IconsStyle IconsStyle
		{
			get
			{
                // Falls back to Default when the model has not been created yet.
                if (_vwmodel != null)
                    return _vwmodel.GridIconsStyle;
				return IconsStyle.Default;
			}
		}

	
		#region ** frame-work events

		/// <summary>
		/// Occurs when the context menu is opening.
		/// </summary>
		[C1Description("C1FlexGridGroupPanel.ContextMenuOpening", "Occurs when the context menu is opening.")]
		[C1Category("Appearance")]
        public event System.ComponentModel.CancelEventHandler ContextMenuOpening;

        /// <summary>
        /// Occurs when theme or some style has changed.
        /// </summary>
        [C1Description("Style.StylesChanged", "Occurs when theme or some style has changed.")]
        [C1Category("Appearance")]
        public event EventHandler StylesChanged;

		/// <exclude/>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{			
				// Disposes the drag controller, then unhooks and disposes the theme, then the
				// container, then detaches host and menu handlers, and finally calls base.Dispose.
				if (_ghandler_grid != null)
					_ghandler_grid.Dispose();

                if (_repovm != null)
                {
                    // Removing with a new delegate works because delegates compare equal by target
                    // and method.
                    _repovm.PropertyChanged -= new PropertyChangedEventHandler(_repovm_PropertyChanged);
                    _repovm.Dispose();
                }

				if (_vw != null)
				{
                    _vw.GroupPressed -= new GroupMouseEventHandler(OnGroupMouseDown);
                    _vw.GroupDragged -= new GroupMouseEventHandler(OnGroupMouseMove);
                    _vw.GroupReleased -= new GroupMouseEventHandler(OnGroupMouseUp);
                    _vw.Dispose();
				}

                if(base.XView != null)
                {
                    base.XView.SizeChanged -= new EventHandler(OnHostControlSizeChanged);
                }

				// Unhooks Opening so the menu does not keep calling into a disposed control.
				if (((System.Windows.Forms.Control)base.XView).ContextMenuStrip != null)
					((ToolStripDropDown)((System.Windows.Forms.Control)base.XView).ContextMenuStrip).Opening -= OnContextMenuOpening;
			}
			base.Dispose(disposing);
		}


		/// <exclude/>
		protected override void OnAutoSizeChanged(EventArgs e)
		{
			// AutoSize on lets the element size the host in both directions; off leaves sizing to
			// the control.
			if (AutoSize)
			{
                base.XView.AutoSizeElement = AutoSizeElement.Both;
            }
            else
            {
                base.XView.AutoSizeElement = AutoSizeElement.None;
			}

			// Marks the container dirty and lays it out before base raises AutoSizeChanged, so the
			// new layout already exists when handlers run.
			_vw.SetDirty(true);
			_vw.Layout();
			base.OnAutoSizeChanged(e);
		}

		/// <exclude/>
		protected virtual void OnContextMenuOpening(System.ComponentModel.CancelEventArgs e)
		{
			// The same CancelEventArgs is passed on, so a handler that sets Cancel stops the menu
			// from opening.
			if (ContextMenuOpening != null)
                ContextMenuOpening(this, e);
		}


		/// <exclude/>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
            // The base runs first so base.Enabled already holds the new value when it is copied to
            // the container.
            _vw.Enabled = base.Enabled;
		}

		/// <exclude/>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			ApplyRightToLeft(this.RightToLeft);
			base.OnRightToLeftChanged(e);
		}

		/// <exclude/>
		protected override void OnBackgroundImageLayoutChanged(EventArgs e)
		{
            // Maps WinForms layouts onto theme scaling and alignment: None and Tile stay at the
            // top left; Center, Stretch and Zoom are centered with no scaling, Resize and Fit;
            // unknown values fall back to tiling.
            switch (this.BackgroundImageLayout)
			{
				case ImageLayout.None:
                    Styles.Common.BackImageScaling = ImageScaling.None;
                    Styles.Common.BackImageAlignment = ImageAlignment.TopLeft;
					break;
				case ImageLayout.Tile:
                    Styles.Common.BackImageScaling = ImageScaling.Tile;
                    Styles.Common.BackImageAlignment = ImageAlignment.TopLeft;
					break;
				case ImageLayout.Center:
                    Styles.Common.BackImageScaling = ImageScaling.None;
                    Styles.Common.BackImageAlignment = ImageAlignment.MiddleCenter;
					break;
				case ImageLayout.Stretch:
                    Styles.Common.BackImageScaling = ImageScaling.Resize;
                    Styles.Common.BackImageAlignment = ImageAlignment.MiddleCenter;
					break;
				case ImageLayout.Zoom:
                    Styles.Common.BackImageScaling = ImageScaling.Fit;
                    Styles.Common.BackImageAlignment = ImageAlignment.MiddleCenter;
					break;
				default:
                    Styles.Common.BackImageScaling = ImageScaling.Tile;
                    Styles.Common.BackImageAlignment = ImageAlignment.TopLeft;
					break;
			}

			base.OnBackgroundImageLayoutChanged(e);
		}

        /// <summary>
        /// Occurs when theme or some style has changed.
        /// </summary>
        protected virtual void OnStylesChanged(EventArgs e)
        {
            if (StylesChanged != null)
                StylesChanged(this, e);
        }

		#endregion /* framework events */

    
		#endregion /* framework properties & events */

        #region * internal events

        internal event GroupMouseEventHandler GroupPressed;

        internal event GroupMouseEventHandler GroupDragged;

        internal event GroupMouseEventHandler GroupReleased;

        #endregion

		#region ** private
        internal void AddGroup(string name, int index, IList<GroupDescription> gds)
		{
            _vwmodel.InsertGroup(name, index, gds);
        }

        internal bool CanAddGroups(IList<GroupDescription> cmp)
        {
            return _vwmodel.CanAddGroup(cmp);
        }

		#endregion /* private */

		#region ** Designer helpers

		internal int GetHitElementIndex()
		{
		    // HitTest gives the element under the pointer.
		    C1.Framework.Element element = base.XView.HitTest();

			// Empty space, the container background and the empty-state placeholder all count as
			// no group.
			if (element == null || element is GroupPanelContainer || element is EmptyStateElement)
                return -1;
              
            GroupItem h = element as GroupItem;
			if (h != null)
                return (_vw.Children as ArrayList).IndexOf(h);

			return -1;
		}

		/// <exclude/>
		internal int GetDropIndex()
		{
            // The index under the pointer where a dropped group goes, found by the container.
            return _vw.FindDropIndex();
		}

        internal IList<GroupDescription> GetGroups()
        {
            // The model's current group descriptions in the order it keeps them.
            return _vwmodel.GetGroupDescriptions();
        }

			
		#endregion

		#region ** method invocation

        internal void SetGroupSortOrder(string name, int level)
        {
            // The group is identified by name and moved to the given level in the model.
            _vwmodel.MoveGroup(name, level);
        }

        internal void RemoveGroup(string name)
        {
            _vwmodel.RemoveGroup(name);
        }

        internal void ExpandGroup(int index)
        {
            _vwmodel.ExpandToLevel(index);
        }

        internal void CollapseGroup(int index)
        {
            _vwmodel.CollapseToLevel(index);
        }

        internal void ToggleGroup(int index)
        {
            _vwmodel.RemoveGroupAt(index);
        }

		internal void ExpandAllGroups()
        {  
			_vwmodel.ExpandAll();
		}

		internal void CollapseAllGroups()
        {
			_vwmodel.CollapseAll();
		}

        internal void SetDropMarkerVisible(bool visible)
        {
            _vw.SetDragging(visible);
        }

		internal void ShowAboutBox()
		{
			C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
		}

        internal int GetGroupIndex(string gdpName)
        {
            return _vwmodel.FindGroupIndex(gdpName);
        }

		#endregion



        // Redirect
        void OnGroupMouseDown(object s, GroupMouseEventArgs o)
        {
            // Re-raises the container's event with this panel as sender, so listeners deal only
            // with the panel.
            OnGroupPressed(o);
        }

        void OnGroupMouseMove(object s, GroupMouseEventArgs o)
        {
            OnGroupDragged(o);
        }

        void OnGroupMouseUp(object s, GroupMouseEventArgs o)
        {
            OnGroupReleased(o);
        }


        void _repovm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the Common style may change BackColor or ForeColor, so only this branch
            // compares the cached colors.
            if (e.PropertyName == "Common")
            {
                // Example: Common's BackColor goes from White to Black; the cache holds White, so
                // BackColorChanged fires and the cache becomes Black, and a later Common
                // notification with Black still set raises nothing.
                if (_backColor != this.BackColor)
                {
                    OnBackColorChanged(EventArgs.Empty);
                    _backColor = this.BackColor;
                }
                if (_foreColor != this.ForeColor)
                {
                    OnForeColorChanged(EventArgs.Empty);
                    _foreColor = this.ForeColor;
                }

                // Both branches restyle the container before StylesChanged is raised.
                RefreshLayout();
            }
            else
            {
                RefreshLayout();
            }
            // Raised for every theme property change, after any color events.
            OnStylesChanged(EventArgs.Empty);
        }

        void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnContextMenuOpening(e);
        }

        void OnHostControlSizeChanged(object sender, EventArgs e)
        {
            // A host resize only marks the container dirty; it is laid out again later.
            _vw.SetDirty();        
        }

        void OnGroupPressed(GroupMouseEventArgs e)
        {
            if (GroupPressed != null)
                GroupPressed(this, e);
        }

        void OnGroupDragged(GroupMouseEventArgs e)
        {
            if (GroupDragged != null)
                GroupDragged(this, e);
        }

        void OnGroupReleased(GroupMouseEventArgs e)
        {
            if (GroupReleased != null)
                GroupReleased(this, e);
        }

        void RelayoutFromScratch()
        {

            ((C1.Framework.ScrollableControl)base.XView).BorderStyle = BorderStyle.None;

            _vw.RestoreBorders();
        }

        void RefreshLayout()
        {
            _vw.RefreshStyles();
        }

		/// <exclude/>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Guarded because _repovm does not exist until Initialize has run.
			if (_repovm != null)
                _repovm.Font = this.Font;
		}

        #region IThemeControl implementation

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ThemeChanged(object newTheme)
        {
            ThemeReader theme = null;
            // A null theme reaches ApplySettings as null; otherwise the theme object is wrapped in
            // a ThemeReader.
            if (newTheme != null)
			    theme = new ThemeReader(newTheme);
            if (theme != null)
            {
                // Whenever a theme is applied, the border is forced to FixedSingle before the
                // settings are read.
                this.BorderStyle = BorderStyle.FixedSingle;
            }            
            _repovm.ApplySettings(theme);
        }
        #endregion

    }
}
