/*
 * Draws and drags one round touch handle of a text selection; manipulation does nothing unless the
 * parent is a TextSelectionTool. On start it records its bounds and the touch origin and tells the
 * tool which handle is dragging. Each update moves the bounds by the finger's travel and asks the
 * tool to extend the selection from the handle's top center, and the final event clears the drag
 * flag. DrawOverlay paints a filled circle, a ring and a short stem at the top edge, and skips a
 * handle that reaches too far past its parent's page area.
 */
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Win.FlexViewer;
using C1.Win.Touch;

/// <summary>
/// A round touch handle at one end of a text selection. IsEndGrip false marks the start handle and
/// true marks the end handle.
/// </summary>
internal class TouchGrip : LayoutItem, ITouchDestination
{
    /// <summary>
    /// Ring radius before screen scaling; DrawOverlay also uses it to limit how far below the page
    /// area a handle may still be drawn.
    /// </summary>
    private const float RingRadius = 9f;

    private RectF dragStartBounds;
    private float dragOriginX;
    private float dragOriginY;
    private bool isEndGrip;

    public TouchGrip(bool isEndGrip)
    {
        this.isEndGrip = isEndGrip;
    }

    internal bool IsEndGrip
    {
        get { return isEndGrip; }
        set { isEndGrip = value; }
    }

    internal override bool IsHitTestable
    {
        get { return true; }
    }

    internal override bool IsDraggable
    {
        get { return true; }
    }

    void ITouchDestination.StartManipulation(TouchManipulation manipulation)
    {
        TextSelectionTool tool = this.Parent as TextSelectionTool;
        if (tool != null)
        {
            dragStartBounds = this.Bounds;
            // Origins are multiplied by ScaleFactor, the same factor used for the handle size, and
            // are compared the same way in ProcessManipulation.
            dragOriginX = manipulation.OriginX * ScreenMetrics.ScaleFactor;
            dragOriginY = manipulation.OriginY * ScreenMetrics.ScaleFactor;
            // Only horizontal and vertical translation is requested for the handle.
            manipulation.Configuration.SupportedManipulations = Manipulations.TranslateX | Manipulations.TranslateY;

            // While the flag is set, UpdateGrips leaves this handle's bounds alone.
            if (!isEndGrip)
            {
                tool.IsDraggingStart = true;
            }
            else
            {
                tool.IsDraggingEnd = true;
            }
        }
    }

    void ITouchDestination.ProcessManipulation(TouchManipulation manipulation)
    {
        DirectRenderHost host = base.Host;
        TextSelectionTool tool = this.Parent as TextSelectionTool;
        if (tool != null)
        {
            // The final event only clears the drag flag, so the next redraw places the handle on
            // the selection end again.
            if (manipulation.End)
            {
                if (!isEndGrip)
                {
                    tool.IsDraggingStart = false;
                }
                else
                {
                    tool.IsDraggingEnd = false;
                }
            }
            else
            {
                // Travel is measured from the start origin, not the previous event; example:
                // origin X 100, then 130, at ScaleFactor 1.5 moves the box 45 from its start.
                float dx = manipulation.OriginX* ScreenMetrics.ScaleFactor - dragOriginX;
                float dy = manipulation.OriginY * ScreenMetrics.ScaleFactor - dragOriginY;
                this.Bounds = RectF.Offset(dragStartBounds, dx, dy);

                // The handle's top center is the point it hangs from, so the selection is extended
                // from there.
                tool.ExtendSelection(isEndGrip, (RectLeft + RectRight) / 2f, RectTop);
            }
            // Redraw after every event, including the final one.
            host.InvalidateContent();
        }
    }

    internal override void AccumulateOffset(MouseArgs e)
    {
        // Claims every mouse event on the handle; dragging arrives through touch manipulation
        // instead.
        e.Handled = true;
    }

    internal override void DrawOverlay(float x, float y, C1.Util.DX.RectF dirty)
    {
        C1.Util.DX.RectF bounds = this.Bounds;
        bounds.Offset(x, y);

        DirectRenderHost host = base.Host;
        // Only a handle reaching past the dirty area gets the extra check: one extending below the
        // page area by more than half its height minus the ring radius, or above its top, is not
        // drawn.
        if (bounds.Bottom > dirty.Bottom || bounds.Top < dirty.Top)
        {
            TextSelectionTool tool = this.Parent as TextSelectionTool;
            if (tool != null && tool.Parent != null)
            {
                RectF parentBounds;
                host.TryGetItemBounds(tool.Parent, false, out parentBounds);
                // Halved additional area for display touch glyph
                double margin = bounds.Height * 0.5 - RingRadius * ScreenMetrics.ScaleFactor;
                if (bounds.Bottom > parentBounds.Bottom + margin || bounds.Top < parentBounds.Top)
                {
                    return;
                }
            }
        }

        // A handle with no overlap with the dirty area is skipped.
        dirty.IntersectFast(ref bounds);
        if (dirty.HasSpace)
        {
            C1FlexViewerPane pane = (C1FlexViewerPane)host;
            DeviceContext context = host.DeviceContext;
            SolidColorBrush brush = host.SolidBrush;
            C1.Util.DX.Point2F center = bounds.Center;

            // A transparent back color skips the fill, and a transparent border color skips the
            // ring and stem.
            if (pane.TouchGripBackColor.A != 0)
            {
                brush.SetColor(new C1.Util.DX.ColorF(pane.TouchGripBackColor));
                Ellipse fill = new Ellipse(center, bounds.Width / 2, bounds.Height / 2);
                context.FillEllipse(fill, brush);
            }
            if (pane.TouchGripBorderColor.A != 0)
            {
                brush.SetColor(new C1.Util.DX.ColorF(pane.TouchGripBorderColor));
                float radius = RingRadius * ScreenMetrics.ScaleFactor;
                Ellipse ring = new Ellipse(center, radius, radius);
                float lineWidth = ScreenMetrics.ScaleFactor * 2;

                context.DrawEllipse(ring, brush, lineWidth);

                Point2F lineTop = new Point2F(center.X, bounds.Top);
                // The stem runs 3 scaled units down from the top center of the box, toward the
                // ring.
                Point2F lineBottom = new Point2F(center.X, bounds.Top + ScreenMetrics.ScaleFactor * 3);

                context.DrawLine(lineTop, lineBottom, brush, lineWidth);
            }
        }
    }
}
