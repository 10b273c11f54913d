/*
 * Supplies the band items added to the grid's column context menu: show all columns and bands,
 * toggle band headers, hide one band, and show that band's columns. OnColumnContextMenuOpening has
 * to run before the menu appears. It refreshes the captions and stores the band under the mouse in
 * _currentBand, which the hide-band and show-band-columns handlers then act on. The four menu
 * items are built once in the constructor, and their Click handlers are attached there and
 * detached again on Dispose.
 */
using System;
using System.Windows.Forms;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Localization;

#nullable enable annotations
#nullable disable warnings
/// <summary> Default class for DefaultContextMenu </summary>
internal class BandContextMenu : IContextMenuProvider, IDisposable
{
    /// <summary>
    /// Handlers are attached before the item array is built. The separator is created inline and
    /// has no handler, so DetachEvents only has to cover the four named items.
    /// </summary>
    public BandContextMenu(IBandedGrid extender)
    {
        _extender = extender;
        _showAllColumnsMenuItem = new ToolStripMenuItem(Strings.ContextMenu.ShowColumns);
        _hideBandHeadersMenuItem = new ToolStripMenuItem(Strings.ContextMenu.ShowBandHeaders);
        _hideBandMenuItem = new ToolStripMenuItem(Strings.ContextMenu.HideBand);
        _showBandColumnsMenuItem = new ToolStripMenuItem(Strings.ContextMenu.ShowBandColumns);

        AttachEvents();

        _contextMenu = new ToolStripItem[]
        {
            _showAllColumnsMenuItem, new ToolStripSeparator(), _hideBandHeadersMenuItem, _hideBandMenuItem, _showBandColumnsMenuItem
        };
    }

    private void AttachEvents()
    {
        _showAllColumnsMenuItem.Click += ShowAllColumnsMenuItem_Click;
        _hideBandHeadersMenuItem.Click += HideBandHeadersMenuItem_Click;
        _hideBandMenuItem.Click += HideBandMenuItem_Click;
        _showBandColumnsMenuItem.Click += ShowBandColumnsMenuItem_Click;
    }

    private void DetachEvents()
    {
        _showAllColumnsMenuItem.Click -= ShowAllColumnsMenuItem_Click;
        _hideBandHeadersMenuItem.Click -= HideBandHeadersMenuItem_Click;
        _hideBandMenuItem.Click -= HideBandMenuItem_Click;
        _showBandColumnsMenuItem.Click -= ShowBandColumnsMenuItem_Click;
    }

    private void HideBandHeadersMenuItem_Click(object sender, EventArgs e)
    {
        // This only flips the extender's flag. The item's caption is updated to match the next
        // time the menu opens.
        _extender.ShowBandHeaders = !_extender.ShowBandHeaders;
    }

    /// <summary>
    /// Shows a band and then, recursively and depth first, all of its descendants. A null band, as
    /// when no band was found under the mouse, is ignored.
    /// </summary>
    private static void MakeVisible(IBand band)
    {
        if (band != null)
        {
            band.Visible = true;
            CollectionExtensions.ForEach<IBand>(band.Children, MakeVisible);
        }
    }

    private void ShowAllColumnsMenuItem_Click(object sender, EventArgs e)
    {
        ShowAllColumnsAndBands();
    }

    /// <summary>
    /// When the grid is not assigned, the column step is skipped, but every top-level band and its
    /// subtree is still made visible.
    /// </summary>
    internal void ShowAllColumnsAndBands()
    { 
        C1FlexGrid flexGrid = _extender.FlexGrid;
        if (flexGrid != null)
        {
            CollectionExtensions.ForEachObject<Column>(flexGrid.Cols, col => { col.Visible = true; });
        }
        CollectionExtensions.ForEach<IBand>(_extender.Bands, MakeVisible);
    }


    void HideBandMenuItem_Click(object sender, EventArgs e)
    {
        // _currentBand is whatever the last menu opening found, so when no band was under the
        // mouse this click does nothing.
        if (_currentBand != null)
            _currentBand.Visible = false;
    }

    void ShowBandColumnsMenuItem_Click(object sender, EventArgs e)
    {
        MakeVisible(_currentBand);
    }

    #region IContextMenuProvider

    /// <summary>
    /// The same array instance is returned on every call, so the host adds the same item objects
    /// each time the menu opens.
    /// </summary>
    public ToolStripItem[] MenuItems { get { return _contextMenu; } }

    public void OnColumnContextMenuOpening(ColumnContextMenuOpeningEventArgs args)
    {
        C1FlexGrid flexGrid = _extender.FlexGrid;
        if (flexGrid != null)
        {
            // The caption follows the current ShowBandHeaders value: it reads hide while headers
            // are shown and show otherwise.
            _hideBandHeadersMenuItem.Text = _extender.ShowBandHeaders
                ? Strings.ContextMenu.HideBandHeaders
                : Strings.ContextMenu.ShowBandHeaders;

            // The row comes from a hit test at the current mouse position converted to grid
            // coordinates, while the column comes from the event arguments.
            HitTestInfo hit = flexGrid.HitTest(flexGrid.PointToClient(Cursor.Position));
            // This is reassigned on every opening where the grid exists, including to null, so a
            // band found by an earlier opening is not acted on.
            _currentBand = _extender.FindBand(hit.Row, args.Col);
            if (_currentBand != null)
            {
                // The HideBand resource is used as a format string, with the band caption as its
                // argument.
                _hideBandMenuItem.Text = string.Format(Strings.ContextMenu.HideBand, _currentBand.Caption);
            }
        }
    }
    #endregion

    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Implementation

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DetachEvents();
        }
    }
    #endregion

    #region Fields

    private readonly ToolStripItem[] _contextMenu;
    private readonly IBandedGrid _extender;
    /// <summary>
    /// Written by OnColumnContextMenuOpening and read by the hide-band and show-band-columns
    /// handlers. It may be null.
    /// </summary>
    private IBand _currentBand;
    private readonly ToolStripMenuItem _showAllColumnsMenuItem;
    private readonly ToolStripMenuItem _hideBandHeadersMenuItem;
    private readonly ToolStripMenuItem _hideBandMenuItem;
    private readonly ToolStripMenuItem _showBandColumnsMenuItem;

    #endregion
}
