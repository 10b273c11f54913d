/*
 * Lays out the expression editor: an operator panel docked at the top, the operands panel filling
 * the middle, and a description panel plus a horizontal splitter docked at the bottom. Theme
 * changes arrive as PropertyChanged notifications and restyle only the affected panel. Any change
 * on the item manager clears the listed items and the description. Dragging the splitter builds up
 * an offset that LayoutChildren subtracts from the description panel's first height.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using System.Drawing;
using C1.Win.ExpressionEditor.Model;
using C1.Win.ExpressionEditor.UI;

internal class EditorPanel : DockPanel, IDisposable, IExpressionPanel
{
    private SplitterElement m_Sizeble;
    /// <summary>
    /// Total splitter movement so far; only Y is used for resizing.
    /// </summary>
    private System.Drawing.Point m_Offset;
    /// <summary>
    /// Description height at the first layout; 0 means it has not been recorded yet.
    /// </summary>
    private int m_OldHeight;
    private ExpressionEditorPanelThemeProvider m_ThemeProvider;
    private ExpressionItemManager m_ItemManager;
    private OperatorPanel m_ButtonPanel;
    private OperandsPanel m_ItemsPanel;
    private DescriptionPanel m_DescriptionPanel;

    public EditorPanel(ExpressionItemManager itemManager, ExpressionEditorPanelThemeProvider themeProvider)
    {
        // The theme provider must be assigned before RebuildChildren, because ApplyLayoutStyle
        // reads Theme through it.
        ThemeSource = itemManager;
        m_ThemeProvider = themeProvider;
        m_ThemeProvider.PropertyChanged += OnModelChanged;

        RebuildChildren();
    }

    public ExpressionEditorPanelTheme Theme
    {
        get
        {
            return m_ThemeProvider.PanelTheme;
        }
    }

    public ExpressionItemManager ThemeSource
    {
        get { return m_ItemManager; }
        private set
        {
            // Subscribes only when the manager actually changes, so assigning the same one again
            // adds no second handler.
            if (m_ItemManager != value)
            {
                m_ItemManager = value;

                if (m_ItemManager != null)
                    m_ItemManager.Changed += Instance_SelectionApplied;
            }
        }
    }

    public string Description
    {
        get
        {
            return m_DescriptionPanel.Html;
        }
        set
        {
            m_DescriptionPanel.Html = value;
        }
    }

    internal ScrollBarArrowPanel[] ScrollBars
    {
        get
        {
            // Builds a new array on each call: the description panel and the operands panel's
            // first two panes.
            return new ScrollBarArrowPanel[] { m_DescriptionPanel, m_ItemsPanel.Panes[0], m_ItemsPanel.Panes[1] };
        }
    }

    /// <summary>
    /// Gives the splitter the description background and the operands' left and right borders, then
    /// clears the current items and description, so any restyle that reaches here also drops the
    /// data shown.
    /// </summary>
    public void ApplyLayoutStyle()
    {
        m_ItemsPanel.ResetSplitterStyle();
        m_Sizeble.Style = new Style();
        m_Sizeble.Style.BackBrush = Theme.Description.GetStyle().BackBrush;
        m_Sizeble.Style.BackColor = Theme.Description.GetStyle().BackColor;
        m_Sizeble.Style.Border = new Thickness(Theme.Operands.GetStyle().Border.Left, 0, Theme.Operands.GetStyle().Border.Right, 0);
        m_Sizeble.Style.BorderColor = Theme.Operands.GetStyle().BorderColor;

        ResetData();
        SetDirty(true);
    }

    public void UpdateStyle()
    {
        m_ButtonPanel.UpdateStyle();
        m_ItemsPanel.UpdateStyle();
        m_DescriptionPanel.UpdateStyle();
        ApplyLayoutStyle();
        SetDirty(true);

    }

    private void ResetData()
    {
        m_ItemsPanel.ClearItems();
        m_DescriptionPanel.Html = null;

    }

    private void Sizeble_Dragging(object sender, SplitterDragEventArgs e)
    {
        // In right-to-left layout the drag delta is negated before it is added to the offset.
        int dir = (RightToLeft == true ? -1 : 1);
        m_Offset = new Point(m_Offset.X + dir * e.Position.X, m_Offset.Y + dir * e.Position.Y);
        SetDirty();
    }

    private void OnModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Restyles only the panel named by the changed theme property; unknown names restyle
        // everything.
        switch (e.PropertyName)
        {
            case "ImageButton":
            case "ButtonPanel":
                m_ButtonPanel.UpdateStyle();
                break;
            case "Operands":
                m_ItemsPanel.UpdateStyle();
                ApplyLayoutStyle();
                break;
            case "Description":
                m_DescriptionPanel.UpdateStyle();
                ApplyLayoutStyle();
                break;
            default:
                UpdateStyle();
                break;
        }

        SetDirty(true);

    }

    internal void RebuildChildren()
    {
        Children.Clear();

        m_ButtonPanel = new OperatorPanel(this);
        AddChild(m_ButtonPanel, System.Windows.Forms.DockStyle.Top);

        m_ItemsPanel = new OperandsPanel(this);
        AddChild(m_ItemsPanel, System.Windows.Forms.DockStyle.Fill);

        m_DescriptionPanel = new DescriptionPanel(this);
        AddChild(m_DescriptionPanel, System.Windows.Forms.DockStyle.Bottom);

        m_Sizeble = new SplitterElement(this);
        m_Sizeble.Orientation = Orientation.Horizontal;
        m_Sizeble.DragMoved += Sizeble_Dragging;
        AddChild(m_Sizeble, DockStyle.Bottom);

        ApplyLayoutStyle();
    }

    private void Instance_SelectionApplied(object sender, EventArgs e)
    {
        ResetData();
    }

    #region Layout
    protected override void LayoutChildren(Graphics g)
    {
        if (IsDirty)
        {
            // E.g. a description first laid out at 100 with the splitter dragged up 30 (offset Y
            // of -30) becomes 130 tall.
            if (m_OldHeight == 0)
            {
                m_OldHeight = m_DescriptionPanel.Height;
            }
            m_DescriptionPanel.Height = m_OldHeight - m_Offset.Y;
            base.LayoutChildren(g);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaches the handlers this panel attached, so the provider, splitter and manager stop
    /// calling into it.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (m_ThemeProvider != null)
                m_ThemeProvider.PropertyChanged -= OnModelChanged;

            if (m_Sizeble != null)
                m_Sizeble.DragMoved -= Sizeble_Dragging;

            if (m_ItemManager != null)
                m_ItemManager.Changed -= Instance_SelectionApplied;
        }
    }
    #endregion

}
