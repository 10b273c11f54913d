/*
 * Shows HTML description text in a panel that scrolls vertically and takes its look from the
 * parent editor's theme. The HTML lives in an HtmlElement. That element is rebuilt with the
 * current HTML each time the style or the right-to-left setting changes. The panel's height is set
 * once, to four lines of text plus the style's padding, margins and border.
 */
using C1.Framework;
using C1.Framework.Html;
using C1.Win.ExpressionEditor.UI;

internal class DescriptionPanel : ScrollBarArrowPanel, IExpressionPanel
{

    #region Field

    /// <summary>
    /// Supplies the theme; the panel has no theme of its own.
    /// </summary>
    EditorPanel _parent;
    /// <summary>
    /// Replaced by setValue on every restyle or right-to-left change, so outside references to it
    /// go stale.
    /// </summary>
    HtmlElement _element;

    #endregion// Field

    #region Constructors

    public DescriptionPanel(EditorPanel parent)
        : this(parent, string.Empty)
    {
    }

    public DescriptionPanel(EditorPanel parent, string htmlText)
    {
        _parent = parent;
        // _parent must be assigned before initialize, because UpdateStyle reads Theme through it.
        initialize(htmlText);
    }

    #endregion

    #region Properties

    public string Html
    {
        get { return _element.Html; }
        set { _element.Html = value; }
    }

    public ExpressionEditorPanelTheme Theme
    { get { return _parent.Theme; } }

    #endregion

    #region Methods

    private void initialize(string htmlText)
    {
        ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        // This first element gives UpdateStyle's setValue(Html) an element to read the text from;
        // it is replaced straight away.
        _element = new HtmlElement(new Style(), htmlText, RightToLeft);
        UpdateStyle();
        // For example, a font height of 15 with padding, margin and border heights of 4, 0 and 2
        // gives 15 * 4 + 6 = 66.
        Height = Element.GetFont(this).Height * 4 + Style.Padding.Height + Style.Margins.Height + Style.Border.Height;
    }

    protected override void OnRightToLeftChanged()
    {
        base.OnRightToLeftChanged();
        // HtmlElement takes RightToLeft only when it is constructed, so the element is rebuilt
        // with the same HTML.
        setValue(Html);
    }

    #region UpdateStyle

    public void UpdateStyle()
    {
        if (Style == null)
        { Style = new Style(); }

        Theme.Description.ApplyToStyle(Style);

        Theme.Description.ScrollBar.ApplyPanelStyle(this);

        // Rebuilds the content element so that it picks up the newly themed style.
        this.setValue(Html);

        SetDirty(true);
    }

    #endregion// UpdateStyle

    private void setValue(string htmlText)
    {
        // Works on a clone so that zeroing the content's spacing below leaves the panel's own
        // Style untouched.
        _element = new HtmlElement(Style.Clone(), htmlText, RightToLeft);
   
        // The panel already draws the border, padding and margins, so the content gets none;
        // otherwise they would be applied twice.
        _element.Style.Border = new Thickness(0);
        _element.Style.Padding = new Thickness(0);
        _element.Style.Margins = new Thickness(0);
         
        ContentElement = _element;

    }
    #endregion// Methods



}
