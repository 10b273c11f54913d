using C1.Util.DX;

/// <summary>
/// Contains information about a point on a page under the mouse.
/// </summary>
internal class HitTestResult
{
    internal C1.Win.Document.HitTestInfo hitInfo;
    internal PageRenderer page;
    internal int offsetX;
    internal int offsetY;

    /// <summary>
    /// Page coordinates are divided by the page scale, so a point 200 px in at scale 2 is tested at
    /// 100.
    /// </summary>
    private HitTestResult(PageRenderer page, MouseArgs e, float x, float y)
    {
        this.page = page;
        float factor = page.Scale;
        hitInfo = page.Page.HitTest(x / factor, y / factor);
        this.offsetX = e.X;
        this.offsetY = e.Y;
    }

    /// <summary>
    /// Finds an item at the mouse position on the specified page.
    /// </summary>
    internal static HitTestResult Create(TextSelectionTool tool, PageRenderer page, MouseArgs e)
    {
        RectF bounds;
        // Returns null when there is no page or its bounds are unknown, so callers must handle
        // null.
        if (page != null && tool.TryGetBounds(page, false, out bounds))
        {
            return new HitTestResult(page, e, e.ControlX - bounds.X, e.ControlY - bounds.Y);
        }
        return null;
    }
}
