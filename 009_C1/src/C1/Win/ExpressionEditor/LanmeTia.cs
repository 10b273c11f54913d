using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.ExpressionEditor.Engine;
using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.ExpressionEditor.UI;
using C1.Win.Themes.Shared;

namespace C1.Win.ExpressionEditor;

/// <summary>
/// Represents a control that dynamically produces an expression and gets result of the expression.
/// </summary>
[ToolboxItem(true)]
[ToolboxBitmap(typeof(LanmeTia), "LanmeTia.png")]
[ComplexBindingProperties("DataSource", "DataMember")]
[Designer("C1.Win.ExpressionEditor.Design.LanmeTiaDesigner")]
#nullable disable warnings
[C1Description("LanmeTia", "Represents a control that dynamically produces an expression and gets result of the expression.")]
public class LanmeTia : Control, ISupportInitialize, IC1ThemeControl
{
    private bool _isBindingRunning;
    private bool _isStartInit;
    private bool _disposed;
    private XView _xView;
    private EditorHostPanel _mainElement;
    private ExpressionTextBox _editorTextBox;
    private EditorModel _ownedData;
    private ExpressionItemsModel _styleChangesManager;
    private DataSourceBinder _sourceListManager;
    private ExpressionEditorThemeProvider _metaExpressionEditorOwner;
    private ExpressionCompletionController _signalAndErrorBar;
    private ErrorTooltipController _metaErrorChecker;
    private AutoCompleteController _editor;
    private SyntaxHighlighter _metaColorizer;

    #region ** Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="LanmeTia"/> class.
    /// </summary>
    public LanmeTia() : this(true)
    {
    }

    /// <summary>
    /// The construction order matters: the theme provider and models must exist before
    /// InitElements, because the text box takes the theme provider as its context and the
    /// controllers below take the text box and models.
    /// </summary>
    internal LanmeTia(bool checkLicense)
    {
        _metaExpressionEditorOwner = new ExpressionEditorThemeProvider(this);
        _ownedData = new EditorModel();
        _styleChangesManager = new ExpressionItemsModel(_ownedData);
        _sourceListManager = new DataSourceBinder(this);
        this.InitElements();
        if (checkLicense)
        {
            C1.Util.Licensing.ProviderInfo.RequestLicense(typeof(LanmeTia), this);
        }
        this.AttachEventHandler();
        // The controllers are created after AttachEventHandler, so any model event raised before
        // this point would reach handlers whose controller fields are still null.
        _editor = new AutoCompleteController(_editorTextBox, _styleChangesManager, _metaExpressionEditorOwner);
        _metaColorizer = new SyntaxHighlighter(_editorTextBox, _styleChangesManager, _metaExpressionEditorOwner);
        _metaErrorChecker = new ErrorTooltipController(_editorTextBox, _mainElement, _ownedData);
        _signalAndErrorBar = new ExpressionCompletionController(_editorTextBox, _ownedData);
        // ApplyStyles runs last because it uses the host panel, the highlighter and the
        // auto-complete controller, all of which must already exist.
        this.ApplyStyles();
    }

    private void AttachEventHandler()
    {
        _editorTextBox.SelectionChanged += Editor_SelectionChanged;
        _editorTextBox.TextChanged += Editor_TextChanged;
        _ownedData.PropertyChangedEvent += _data_PropertyChanged;
        _ownedData.FunctionAddedEvent += _data_FunctionAdded;
        _ownedData.AliasAddedEvent += _data_AliasAdded;
        _ownedData.EngineChangedEvent += _data_EngineChanged;
        _metaExpressionEditorOwner.PropertyChanged += MetaExpressionEditorOwner_PropertyChanged;
    }

    private void DetachEventHandler()
    {
        _editorTextBox.SelectionChanged -= Editor_SelectionChanged;
        _editorTextBox.TextChanged -= Editor_TextChanged;
        _ownedData.PropertyChangedEvent -= _data_PropertyChanged;
        _ownedData.FunctionAddedEvent -= _data_FunctionAdded;
        _ownedData.AliasAddedEvent -= _data_AliasAdded;
        _ownedData.EngineChangedEvent -= _data_EngineChanged;
        _metaExpressionEditorOwner.PropertyChanged -= MetaExpressionEditorOwner_PropertyChanged;
    }

    /// <summary>
    /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        // The _disposed flag makes a second Dispose call skip the teardown; events are detached
        // first so that no handler runs against a child that is already disposed.
        if (disposing && !_disposed)
        {
            this.DetachEventHandler();
            _sourceListManager?.Dispose();
            _metaColorizer?.Dispose();
            _editor?.Dispose();
            _metaErrorChecker?.Dispose();
            _signalAndErrorBar?.Dispose();
            _editorTextBox?.Dispose();
            _mainElement?.Dispose();
            _metaExpressionEditorOwner?.Dispose();
            _xView?.Dispose();
            _styleChangesManager?.Dispose();
            _disposed = true;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The text box is hosted inside the panel element, which XView fills; the XView is the only
    /// child control added here.
    /// </summary>
    private void InitElements()
    {
        _mainElement = new EditorHostPanel();
        _editorTextBox = new ExpressionTextBox();
        _editorTextBox.EditorContext = _metaExpressionEditorOwner;
        _xView = new XView();
        _mainElement.HostedControl = _editorTextBox;
        _xView.Dock = DockStyle.Fill;
        _xView.BorderStyle = System.Windows.Forms.BorderStyle.None;
        _xView.AutoSizeElement = AutoSizeElement.Both;
        _xView.ScrollBars = System.Windows.Forms.ScrollBars.None;
        _xView.TabIndex = 1;
        _xView.Element = _mainElement;
        _xView.SuperTooltip = new StyledTooltip();
        this.Controls.Add(_xView);
    }

    #endregion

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

    #region Events

    /// <summary>
    /// Occurs when expression string changed.
    /// </summary>
    [C1Category("Data")]
    [C1Description("LanmeTia.ExpressionChanged", "Occurs when expression string changed.")]
    public event EventHandler ExpressionChanged;

    /// <summary>
    /// Raises the ExpressionChanged event.
    /// </summary>
    /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
    protected void OnExpressionChanged(EventArgs e)
    {
        this.ExpressionChanged?.Invoke(this, e);
    }

    #endregion

    #region widget

    /// <summary>
    /// Each theme part restyles only what it affects; CurrentTheme, EditorTheme and any unknown
    /// name reapply every style. StylesChanged is raised afterwards in every case.
    /// </summary>
    private void MetaExpressionEditorOwner_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "Editor":
                var editorStyle = new Style();
                Theme.Editor.ApplyToStyle(editorStyle);
                _mainElement.ApplyEditorStyle(editorStyle);
                break;
            case "Tooltip":
                var tooltipStyle = new Style();
                Theme.Tooltip.ApplyToStyle(tooltipStyle);
                _mainElement.ApplyStyleToHosted(tooltipStyle);
                // Activating the list lets the new tooltip style reach the popup list.
                _editor.ActivateList();
                break;
            case "ErrorBar":
                var errorBarStyle = new Style();
                Theme.ErrorBar.ApplyToStyle(errorBarStyle);
                _mainElement.ApplyLabelStyle(errorBarStyle);
                break;
            case "Underline":
                _metaColorizer.InitializeUnderlineBrush();
                _metaColorizer.HighlightAll();
                break;
            case "Popup":
                _editor.DeactivateList();
                break;
            case "PopupItem":
                _editor.ResetList();
                break;
            case "CurrentTheme":
            case "EditorTheme":
                this.ApplyStyles();
                _metaColorizer.HighlightAll();
                break;
            default:
                this.ApplyStyles();
                // Highlighting is rebuilt here as well, since the change may affect
                // token colors.
                _metaColorizer.HighlightAll();
                break;
        }
        RaiseStylesChanged();
    }

    /// <summary>
    /// The model's cursor position is tracked so that PassDataToEditor can restore the caret after
    /// replacing the text.
    /// </summary>
    private void Editor_SelectionChanged(object sender, EventArgs e)
    {
        _styleChangesManager.CursorPosition = _editorTextBox.SelectionStart;
    }

    /// <summary>
    /// Typing pushes the text into the model, which raises Expression back through
    /// _data_PropertyChanged; PassDataToEditor then sees equal text and does nothing, so the loop
    /// ends after one pass.
    /// </summary>
    private void Editor_TextChanged(object sender, EventArgs e)
    {
        _ownedData.Expression = _editorTextBox.Text;
    }

    /// <summary>
    /// ItemContext changes need no UI work here; DataSource changes only alter which field names
    /// get highlighted.
    /// </summary>
    private void _data_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "Expression":
                this.PassDataToEditor();
                this.OnExpressionChanged(EventArgs.Empty);
                break;
            case "ItemContext":
                break;
            case "DataSource":
                _metaColorizer.RebuildFieldPattern();
                break;
        }
    }

    /// <summary>
    /// The text box is written only when it differs from the model; this guard is what stops the
    /// TextChanged/PropertyChanged round trip from recursing.
    /// </summary>
    private void PassDataToEditor()
    {
        if (_editorTextBox.Text != _ownedData.Expression)
        {
            // A disabled control gets only the text, with no caret restore, focus or highlighting.
            if (this.Enabled)
            {
                // Reading the position before setting Text matters: assigning Text raises
                // SelectionChanged, which would overwrite the saved position.
                int ss = _styleChangesManager.CursorPosition;
                _editorTextBox.Text = _ownedData.Expression;
                _editorTextBox.SelectionStart = ss;
                _editorTextBox.Focus();
                _metaColorizer.HighlightAll();
            }
            else
            {
                _editorTextBox.Text = _ownedData.Expression;
            }
        }
    }

    /// <summary>
    /// A new engine can change every token class, so all four patterns are rebuilt after the item
    /// lists and error message are refreshed.
    /// </summary>
    private void _data_EngineChanged(object sender, EventArgs e)
    {
        _styleChangesManager.RefreshItems();
        _signalAndErrorBar.LoadItems();
        _metaErrorChecker.UpdateErrorMessage();
        _metaColorizer.RebuildConstantPattern();
        _metaColorizer.RebuildFieldPattern();
        _metaColorizer.RebuildFunctionPattern();
        _metaColorizer.RebuildOperatorPattern();
    }

    /// <summary>
    /// Aliases and functions are narrower cases: each rebuilds only its own highlight pattern.
    /// </summary>
    private void _data_AliasAdded(object sender, EventArgs e)
    {
        _styleChangesManager.RefreshItems();
        _signalAndErrorBar.LoadItems();
        _metaErrorChecker.UpdateErrorMessage();
        _metaColorizer.RebuildFieldPattern();
    }

    private void _data_FunctionAdded(object sender, EventArgs e)
    {
        _styleChangesManager.RefreshItems();
        _signalAndErrorBar.LoadItems();
        _metaErrorChecker.UpdateErrorMessage();
        _metaColorizer.RebuildFunctionPattern();
    }

    #endregion

    #region Public members

    /// <summary>
    /// Gets or sets theme.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("LanmeTia.Theme", "Gets or sets theme.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public ExpressionEditorTheme Theme
    {
        get { return _metaExpressionEditorOwner.Theme; }
        set { _metaExpressionEditorOwner.Theme = value; }
    }

    /// <summary>
    /// Returns a bool value that indicates whether the serializer should generate an assignment statement for theme property.
    /// </summary>
    internal bool ShouldSerializeTheme()
    {
        return !_metaExpressionEditorOwner.Theme.IsDefault;
    }

    /// <summary>
    /// Reset theme property.
    /// </summary>
    internal void ResetTheme()
    {
        _metaExpressionEditorOwner.Theme.Reset();
    }
	
    /// <summary>
    /// ApplyStyles activates, then deactivates, then resets the list so that the popup is restyled
    /// without being left open.
    /// </summary>
    internal void ApplyStyles()
    {
        Style editorStyle = new Style();
        Theme.Editor.ApplyToStyle(editorStyle);
        _mainElement.ApplyEditorStyle(editorStyle);
        Style tooltipStyle = new Style();
        Theme.Tooltip.ApplyToStyle(tooltipStyle);
        _mainElement.ApplyStyleToHosted(tooltipStyle);
        Style errorBarStyle = new Style();
        Theme.ErrorBar.ApplyToStyle(errorBarStyle);
        _mainElement.ApplyLabelStyle(errorBarStyle);
        _metaColorizer.InitializeUnderlineBrush();
        _editor.ActivateList();
        _editor.DeactivateList();
        _editor.ResetList();
    }
    /// <summary>
    /// Gets the errors in current expression.
    /// </summary>
    /// <returns>Collection of the errors found.</returns>
    public List<ErrorInfo> GetErrors()
    {
        return _ownedData.GetErrors();
    }

    /// <summary>
    /// Sets custom engine and lexer to the expression editor
    /// </summary>
    public void SetCustomEngine(IEngine engine, IExpressionLexer lexer)
    {
        // If either the engine or the lexer is null, the default engine is restored rather than
        // installing a half-configured pair.
        if (engine is not null && lexer is not null)
        {
            _ownedData.SetEngine(engine, lexer);
        }
        else
        {
            _ownedData.ResetEngine();
        }
    }

	/// <summary>
	/// A null source editor resets this editor to the default engine.
	/// </summary>
	internal void CopyEngineFrom(LanmeTia editor)
	{
		if (editor is not null)
        {
            _ownedData.SetEngineFrom(editor.ModelInternal);
        }
        else
        {
            _ownedData.ResetEngine();
        }
	}

    /// <summary>
    /// Resets the engine to the default behavior.
    /// </summary>
    public void ResetEngine()
    {
        _ownedData.ResetEngine();
    }

    /// <summary>
    /// Actual value of expression - that is true if the expression is correct, otherwise false.
    /// </summary>
    [C1Description("LanmeTia.IsValid", "Gets value that indicates whether the expression is valid.")]
    [C1Category("Data")]
    [Browsable(false)]
    public bool IsValid
    {
        get { return _ownedData.IsValid; }
    }

    /// <summary>
    /// Actual expression.
    /// </summary>
    [C1Description("LanmeTia.Expression", "Gets or sets expression string.")]
    [C1Category("Data")]
    [DefaultValue("")]
    public string Expression
    {
        get
        {
            return _ownedData.Expression;
        }
        set
        {
            // A new value resets the caret to 0 before the model changes, so PassDataToEditor
            // places the caret at the start.
            if (_ownedData.Expression != value)
            {
                _styleChangesManager.CursorPosition = 0;
                _ownedData.Expression = value;
            }
            else if (_editorTextBox.Text != value)
            {
                _styleChangesManager.CursorPosition = 0;
                this.PassDataToEditor();
                this.OnExpressionChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets the object used as the context for evaluating an expression.
    /// </summary>
    [C1Description("LanmeTia.ItemContext", "Gets or sets the object used as the context for evaluating an expression.")]
    [C1Category("Data")]
    [DefaultValue(null)]
    [AttributeProvider(typeof(IListSource))]
    public object ItemContext
    {
        get { return _ownedData.ItemContext; }
        set { _ownedData.ItemContext = value; }
    }

    /// <summary>
    /// Gets or sets the object used as the data source.
    /// </summary>
    [C1Description("LanmeTia.DataSource", "Gets or sets the object used as the data source.")]
    [C1Category("Data")]
    [DefaultValue(null)]
    [AttributeProvider(typeof(IListSource))]
    public object DataSource
    {
        get { return _sourceListManager.DataSource; }
        set { _sourceListManager.DataSource = value; }
    }

    /// <summary>
    /// Gets or sets the specific list in a DataSource object.
    /// </summary>
    [C1Description("LanmeTia.DataMember", "Gets or sets the specific list in a DataSource object.")]
    [C1Category("Data")]
    [DefaultValue("")]
    [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
    public string DataMember
    {
        get { return _sourceListManager.BindingMember; }
        set { _sourceListManager.BindingMember = value; }
    }

    /// <summary>
    /// Calculate value of expression.
    /// </summary>
    /// <param name="result">The result of expression that cannot be calculated.</param>
    /// <returns>Returns true if the result has been successfully caclulated, otherwise false</returns>
    public bool TryEvaluate(out object result)
    {
        return _ownedData.TryEvaluate(out result);
    }

    /// <summary>
    /// Adds an alias for a field.
    /// </summary>
    /// <param name="field">The field name.</param>
    /// <param name="alias">The alias of the field.</param>
    public void AddAlias(string field, string alias)
    {
        _ownedData.AddAlias(field, alias);
    }

    /// <summary>
    /// Adds a custom function.
    /// </summary>
    /// <param name="item">The expression item that describes the function.</param>
    /// <param name="function">The function body.</param>
    /// <param name="minArgsCount">The minimum count of arguments.</param>
    /// <param name="maxArgsCount">The maximum count of arguments.</param>
    public void AddFunction(ExpressionItem item, Func<List<object>, object> function, int minArgsCount, int maxArgsCount)
    {
        _ownedData.AddFunction(item, function, minArgsCount, maxArgsCount);
    }

    /// <summary>
    /// Adds a custom function described by several expression items.
    /// </summary>
    /// <param name="items">The expression items that describe the function.</param>
    /// <param name="function">The function body.</param>
    /// <param name="minArgsCount">The minimum count of arguments.</param>
    /// <param name="maxArgsCount">The maximum count of arguments.</param>
    public void AddFunction(List<ExpressionItem> items, Func<List<object>, object> function, int minArgsCount, int maxArgsCount)
    {
        _ownedData.AddFunctions(items, function, minArgsCount, maxArgsCount);
    }

    /// <summary>
    /// Adds a custom function with a fixed count of arguments.
    /// </summary>
    /// <param name="item">The expression item that describes the function.</param>
    /// <param name="function">The function body.</param>
    /// <param name="argsCount">The count of arguments.</param>
    public void AddFunction(ExpressionItem item, Func<List<object>, object> function, int argsCount)
    {
        this.AddFunction(item, function, argsCount, argsCount);
    }

    /// <summary>
    /// Calculate value of expression.
    /// </summary>
    /// <returns>The value of expression that is already evaluated or an exception that throws an error.</returns>
    public object Evaluate()
    {
        return _ownedData.Evaluate();
    }

    /// <inheritdoc />
    public void ShowAboutBox()
    {
        C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
    }

    /// <summary>
    /// Gets or sets a value indicating whether to underline errors.
    /// </summary>
    [C1Description("LanmeTia.UnderlineErrors", "Gets or sets a value indicating whether to underline errors.")]
    [C1Category("Appearance")]
    [DefaultValue(true)]
    public bool UnderlineErrors
    {
        get { return _metaColorizer.UnderlineErrors; }
        set { _metaColorizer.UnderlineErrors = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to highlight syntax.
    /// </summary>
    [C1Description("LanmeTia.SyntaxHighlighting", "Gets or sets a value indicating whether to highlight syntax.")]
    [C1Category("Appearance")]
    [DefaultValue(true)]
    public bool SyntaxHighlighting
    {
        get { return _metaColorizer.SyntaxHighlighting; }
        set { _metaColorizer.SyntaxHighlighting = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating if the IntelliAutoCompletion is enabled.
    /// </summary>
    [C1Description("LanmeTia.IntelliAutoCompletionEnabled", "Gets or sets a value indicating if the IntelliAutoCompletion is enabled.")]
    [C1Category("Behavior")]
    [DefaultValue(true)]
    public bool IntelliAutoCompletionEnabled
    {
        get { return _editor.Enabled; }
        set { _editor.Enabled = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating if the IntelliErrors is enabled.
    /// </summary>
    [C1Description("LanmeTia.IntelliErrorsEnabled", "Gets or sets a value indicating if the IntelliErrors is enabled.")]
    [C1Category("Behavior")]
    [DefaultValue(true)]
    public bool IntelliErrorsEnabled
    {
        get { return _metaErrorChecker.Enabled; }
        set { _metaErrorChecker.Enabled = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating the IntelliDescription is enabled.
    /// </summary>
    [C1Description("LanmeTia.IntelliDescriptionEnabled", "Gets or sets a value indicating the IntelliDescription is enabled.")]
    [C1Category("Behavior")]
    [DefaultValue(true)]
    public bool IntelliDescriptionEnabled
    {
        get { return _signalAndErrorBar.Enabled; }
        set { _signalAndErrorBar.Enabled = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating if the IntelliSyntaxHighlighting is enabled.
    /// </summary>
    [C1Description("LanmeTia.IntelliSyntaxHighlightingEnabled", "Gets or sets a value indicating if the IntelliSyntaxHighlighting is enabled.")]
    [C1Category("Behavior")]
    [DefaultValue(true)]
    public bool IntelliSyntaxHighlightingEnabled
    {
        get { return _metaColorizer.Enabled; }
        set { _metaColorizer.Enabled = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether to show error box under the editor.
    /// </summary>
    [C1Description("LanmeTia.ShowErrorBox", "Gets or sets a value that indicates whether to show error box under the editor.")]
    [C1Category("Appearance")]
    [DefaultValue(true)]
    public bool ShowErrorBox
    {
        get
        {
            return _mainElement.LabelVisible;
        }
        set
        {
            _mainElement.LabelVisible = value;
        }
    }
    #endregion

    #region Layout

    /// <summary>
    /// Expression model of the editor.
    /// </summary>
    internal EditorModel ModelInternal
    {
        get
        {
            return _ownedData;
        }
    }
  
    /// <summary>
    /// Expression items model of the editor.
    /// </summary>
    internal ExpressionItemsModel StateInternal
    {
        get
        {
            return _styleChangesManager;
        }
    }

    /// <summary>Gets the size and position of the control when it was initially added to the form or container.</summary>
    /// <returns>A <see cref="T:System.Drawing.Rectangle"></see> that represents the default bounds.</returns>
    protected override Size DefaultSize
    {
        get
        {
            return new Size(200, 60);
        }
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Control.VisibleChanged"></see> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
    protected override void OnVisibleChanged(EventArgs e)
    {
        // After disposal the highlighter must not be touched; hiding the control also disables
        // highlighting.
        base.OnVisibleChanged(e);
        if (!_disposed)
        {
            _metaColorizer.Enabled = this.Visible;
        }
    }

    /// <summary>
    /// External Right-To-Left propagation.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnRightToLeftChanged(EventArgs e)
    {
        base.OnRightToLeftChanged(e);
        this._editorTextBox.RightToLeft = this.RightToLeft;
        _metaColorizer.HighlightAll();
    }

    #region ** Initialization

    /// <summary>
    /// Raises the BindingContextChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnBindingContextChanged(EventArgs e)
    {
        // While initialization is running, the base event is suppressed entirely; binding waits
        // until EndInit has cleared the flag.
        if (_isStartInit)
        {
            return;
        }
        base.OnBindingContextChanged(e);
        // The data source is refreshed only once, on the first binding-context change after
        // EndInit found a DataSource. Errors and highlights are recomputed then, because fields
        // that were unknown before binding become known.
        if (_isBindingRunning)
        {
            _isBindingRunning = false;
            this._sourceListManager.Refresh();
            if (!string.IsNullOrEmpty(this.Expression))
            {
                _metaErrorChecker.UpdateErrorMessage();
                _metaColorizer.UnderlineErrorsInView();
                _metaColorizer.HighlightAll();
            }
        }
    }

    /// <summary>
    /// Signals the object that initialization is starting.
    /// </summary>
    public virtual void BeginInit()
    {
        _isStartInit = true;
    }

    /// <summary>
    /// Signals the object that initialization is complete.
    /// </summary>
    public virtual void EndInit()
    {
        // Binding is deferred only when a DataSource was set during initialization.
        if (DataSource is not null)
        {
            _isBindingRunning = true;
        }
        _isStartInit = false;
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

#endregion
}
