using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.ExpressionEditor.Model;
using C1.Win.ExpressionEditor.UI;
using C1.Win.Themes.Shared;

namespace C1.Win.ExpressionEditor;

/// <summary>
/// Represents a control that provides LanmeTia by panel of useful tools. It provides a list of predefined and dynamic elements that can be used in expression.
/// </summary>
[ToolboxItem(true)]
[ToolboxBitmap(typeof(LanmeTiaPanel), "LanmeTiaPanel.png")]
[Designer("C1.Win.ExpressionEditor.Design.LanmeTiaPanelDesigner")]
#nullable disable warnings
[C1Description("LanmeTiaPanel", "Represents a control that provides LanmeTia by panel of useful tools. It provides a list of predefined and dynamic elements that can be used in expression.")]
public class LanmeTiaPanel : Control, ISupportInitialize, IC1ThemeControl
{

    private LanmeTia _expressionEditor;

    private XView _xView;

    private EditorPanel _mainElement;
    private ExpressionEditorPanelThemeProvider _metaExpressionEditorOwner;
    private ExpressionItemManager _categories;

    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="LanmeTiaPanel"/> class.
    /// </summary>
    public LanmeTiaPanel() : this(true)
    {
    }

    /// <summary>
    /// InitXView must run first: it creates the _xView that AttachEventHandler subscribes to.
    /// </summary>
    internal LanmeTiaPanel(bool checkLicense)
    {
        this.InitXView();
        if (checkLicense)
        {
            C1.Util.Licensing.ProviderInfo.RequestLicense(typeof(LanmeTiaPanel), this);
        }
        this.AttachEventHandler();
    }

    /// <summary>
    /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        // The theme and category fields are nulled after disposal, so a repeated Dispose skips
        // them. DetachEventHandler still runs each time and only removes handlers from _xView.
        if (disposing)
        {
            if (_metaExpressionEditorOwner is not null)
            {
                _metaExpressionEditorOwner.PropertyChanged -= _themeManager_PropertyChanged;
                _metaExpressionEditorOwner.Dispose();
                _metaExpressionEditorOwner = null;
            }
            if (_categories is not null)
            {
                _categories.Dispose();
                _categories = null;
            }
            this.DetachEventHandler();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Layout

	#region ** thememanager

    /// <summary>
    /// Occurs when theme or some style has changed.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("LanmeTia.StylesChanged", "Occurs when theme or some style has changed.")]
	public event EventHandler StylesChanged;

    /// <summary>
    /// Raises the StylesChanged event.
    /// </summary>
    /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
    protected void OnThemeChanged(EventArgs e)
    {
	    StylesChanged?.Invoke(this, e);
    }
	
	internal void RaiseStylesChanged()
	{
		this.OnThemeChanged(EventArgs.Empty);
	}

	#endregion

    /// <summary>
    /// Occurs when ExpressionEditor property changed.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("LanmeTiaPanel.EditorChanged", "Occurs when ExpressionEditor property changed.")]
    public event EventHandler EditorChanged;

    /// <summary>
    /// Raises the EditorChanged event.
    /// </summary>
    /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
    protected void OnEditorChanged(EventArgs e)
    {
        EditorChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Gets or sets theme.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("LanmeTia.Theme", "Gets or sets theme.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public ExpressionEditorPanelTheme Theme
    {
        get { return _metaExpressionEditorOwner.PanelTheme; }
        set { _metaExpressionEditorOwner.PanelTheme = value; }
    }

    /// <summary>
    /// Returns a bool value that indicates whether the serializer should generate an assignment statement for theme property.
    /// </summary>
    internal bool ShouldSerializeTheme()
    {
        return !_metaExpressionEditorOwner.PanelTheme.IsDefault;
    }

    /// <summary>
    /// Reset theme property.
    /// </summary>
    internal void ResetTheme()
    {
        _metaExpressionEditorOwner.PanelTheme.Reset();
    }

    /// <summary>
    /// Gets the expression item categories.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("LanmeTiaPanel.Categories", "Gets the expression item categories.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExpressionItemCategoriesCollection Categories
    {
        get { return _categories.Categories; }
    }

    /// <summary>
    /// Indicates whether any properties of Categories changed from their default values.
    /// </summary>
    /// <returns>A boolean value indicating whether any properties of Categories changed from their default values.</returns>
    protected bool ShouldSerializeCategories()
    {
        // Categories are always serialized, whatever their state.
        return true;
    }

    /// <summary>
    /// Restores all the Categories to their default values.
    /// </summary>
    protected void ResetCategories()
    {
        _categories.ResetCategories();
    }

    /// <summary>
    /// Gets or sets related expression editor control.
    /// </summary>
    [C1Description("ExpressionEditorPanel.ExpressionEditor", "Gets or sets related expression editor control.")]
    [C1Category("Data")]
    public LanmeTia ExpressionEditor
    {
        get { return _expressionEditor; }
        set
        {
            // Setting the same editor again is ignored. Setting null keeps the previous item
            // source and still raises EditorChanged.
            if (_expressionEditor != value)
            {
                _expressionEditor = value;
                if (_expressionEditor is not null)
                {
                    _categories.SetItemSource(_expressionEditor.StateInternal);
                }
                this.OnEditorChanged(EventArgs.Empty);
            }
        }
    }

    /// <inheritdoc />
    public void ShowAboutBox()
    {
        C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
    }

    /// <summary>Gets the size and position of the control when it was initially added to the form or container.</summary>
    protected override Size DefaultSize
    {
        get
        {
            return new Size(430, 250);
        }
    }

    /// <summary>
    /// External Right-To-Left propagation.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnRightToLeftChanged(EventArgs e)
    {
        base.OnRightToLeftChanged(e);
        _xView.RightToLeft = this.RightToLeft;
        // The element takes a boolean, so only Yes counts as right to left; Inherit and No both
        // map to false.
        _mainElement.RightToLeft = this.RightToLeft == RightToLeft.Yes;
    }

    /// <summary>
    /// Signals the object that initialization is starting.
    /// </summary>
    public virtual void BeginInit()
    {
        Categories.BeginRebuild();
    }

    /// <summary>
    /// Signals the object that initialization is complete.
    /// </summary>
    public virtual void EndInit()
    {
        Categories.EndRebuild(this.DesignMode);
    }

    /// <summary>
    /// Called when theme changed in designer.
    /// </summary>
    /// <param name="newTheme">New theme.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ThemeChanged(object newTheme)
    {
        _metaExpressionEditorOwner.ApplyTheme(newTheme);
    }
    #endregion

    #region InitElements
    #region XView
    private void InitXView()
    {
        // The category manager and theme provider must exist before the EditorPanel, which
        // receives both.
        _categories = new ExpressionItemManager();
        _metaExpressionEditorOwner = new ExpressionEditorPanelThemeProvider(this);
        _mainElement = new EditorPanel(_categories, _metaExpressionEditorOwner);
        _xView = new XView();
        _xView.Dock = DockStyle.Fill;
        _xView.BorderStyle = System.Windows.Forms.BorderStyle.None;
        _xView.AutoSizeElement = AutoSizeElement.Both;
        _xView.ScrollBars = System.Windows.Forms.ScrollBars.None;
        _xView.HandleElementFocus = true;
        // The XView is added before its Element is set and before the theme handler is attached.
        this.Controls.Add(_xView);
        _xView.Element = _mainElement;
        _metaExpressionEditorOwner.PropertyChanged += _themeManager_PropertyChanged;
    }
    #endregion  // XView

    #region EventHandler

    #region mouse
    /// <summary>
    /// Mouse events from the filling XView are re-raised as this control's own events, because the
    /// XView covers the whole client area.
    /// </summary>
    private void _xView_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        this.OnMouseDoubleClick(e);
    }

    private void _xView_MouseClick(object sender, MouseEventArgs e)
    {
        this.OnMouseClick(e);
    }

    private void _xView_MouseDown(object sender, MouseEventArgs e)
    {
        this.OnMouseDown(e);
    }

    private void _xView_MouseWheel(object sender, MouseEventArgs e)
    {
        this.OnMouseWheel(e);
    }

    private void _xView_MouseUp(object sender, MouseEventArgs e)
    {
        this.OnMouseUp(e);
    }

    private void _xView_MouseLeave(object sender, EventArgs e)
    {
        this.OnMouseLeave(e);
    }

    private void _xView_MouseHover(object sender, EventArgs e)
    {
        this.OnMouseHover(e);
    }

    private void _xView_MouseEnter(object sender, EventArgs e)
    {
        this.OnMouseEnter(e);
    }
    #endregion              //mouse
    #region themeManager
    private void _themeManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        this.RaiseStylesChanged();
    }

    #endregion          //themeManager
    #endregion  // EventHandler

    private void DetachEventHandler()
    {
        _xView.MouseDown -= _xView_MouseDown;
        _xView.MouseClick -= _xView_MouseClick;
        _xView.MouseDoubleClick -= _xView_MouseDoubleClick;
        _xView.MouseEnter -= _xView_MouseEnter;
        _xView.MouseHover -= _xView_MouseHover;
        _xView.MouseLeave -= _xView_MouseLeave;
        _xView.MouseUp -= _xView_MouseUp;
        _xView.MouseWheel -= _xView_MouseWheel;
    }
    private void AttachEventHandler()
    {
        _xView.MouseDown += _xView_MouseDown;
        _xView.MouseClick += _xView_MouseClick;
        _xView.MouseDoubleClick += _xView_MouseDoubleClick;
        _xView.MouseEnter += _xView_MouseEnter;
        _xView.MouseHover += _xView_MouseHover;
        _xView.MouseLeave += _xView_MouseLeave;
        _xView.MouseUp += _xView_MouseUp;
        _xView.MouseWheel += _xView_MouseWheel;
    }
    #endregion
}
