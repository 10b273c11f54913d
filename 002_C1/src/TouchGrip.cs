using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Win.FlexViewer;
using C1.Win.Touch;

/// <summary>
/// A round touch handle at one end of a text selection. Host false marks the start handle and true
/// marks the end handle.
/// </summary>
internal class TouchGrip : LayoutItem, ITouchDestination
{
    /// <summary>
    /// Radius of the drawn ring in device-independent units, before the screen scale factor is
    /// applied.
    /// </summary>
    private const float eg = 9f;

    private RectF eh;
    private float ei;
    private float ej;
    private bool ek;

    public TouchGrip(bool a)
    {
        ek = a;
    }

    internal bool Host
    {
        get { return ek; }
        set { ek = value; }
    }

    internal override bool IsHitTestable
    {
        get { return true; }
    }

    internal override bool IsDraggable
    {
        get { return true; }
    }

    void ITouchDestination.StartManipulation(TouchManipulation a)
    {
        TextSelectionTool br = this.Parent as TextSelectionTool;
        if (br != null)
        {
            // Saves the bounds and touch origin at the start of the drag so each later move is
            // applied as an offset from them, not added step by step.
            eh = this.Bounds;
            ei = a.OriginX * ScreenMetrics.ScaleFactor;
            ej = a.OriginY * ScreenMetrics.ScaleFactor;
            // Only panning is requested, so pinch and rotate gestures do not reach the handle.
            a.Configuration.SupportedManipulations = Manipulations.TranslateX | Manipulations.TranslateY;

            if (!ek)
            {
                br.IsDraggingStart = true;
            }
            else
            {
                br.IsDraggingEnd = true;
            }
        }
    }

    void ITouchDestination.ProcessManipulation(TouchManipulation a)
    {
        DirectRenderHost yeh = base.Host;
        TextSelectionTool br = this.Parent as TextSelectionTool;
        if (br != null)
        {
            // When the gesture ends, only the dragging flag is cleared; the bounds stay where the
            // last move left them.
            if (a.End)
            {
                if (!ek)
                {
                    br.IsDraggingStart = false;
                }
                else
                {
                    br.IsDraggingEnd = false;
                }
            }
            else
            {
                float ef = a.OriginX* ScreenMetrics.ScaleFactor - ei;
                float el = a.OriginY * ScreenMetrics.ScaleFactor - ej;
                // Moves the handle by the total distance travelled since the drag started.
                this.Bounds = RectF.Offset(eh, ef, el);

                // The selection is extended from the handle's top-centre point, which sits on the
                // text line, not from the finger position lower on the handle.
                br.ExtendSelection(ek, (RectLeft + RectRight) / 2f, RectTop);
            }
            yeh.InvalidateContent();
        }
    }

    internal override void AccumulateOffset(MouseArgs a)
    {
        // Marks mouse input on a handle as handled so the tool underneath does not also start a
        // selection or a pan.
        a.Handled = true;
    }

    internal override void DrawOverlay(float a, float b, C1.Util.DX.RectF c)
    {
        C1.Util.DX.RectF @do = this.Bounds;
        @do.Offset(a, b);

        DirectRenderHost ee = base.Host;
        // When the handle reaches past the dirty area, it is drawn only if it still lies within
        // the parent layout's bounds, plus a margin below.
        if (@do.Bottom > c.Bottom || @do.Top < c.Top)
        {
            TextSelectionTool ef = this.Parent as TextSelectionTool;
            if (ef != null && ef.Parent != null)
            {
                RectF el;
                ee.TryGetItemBounds(ef.Parent, false, out el);
                // GC #80181: Halved additional area for display touch glyph
                double em = @do.Height * 0.5 - eg * ScreenMetrics.ScaleFactor;
                if (@do.Bottom > el.Bottom + em || @do.Top < el.Top)
                {
                    return;
                }
            }
        }

        c.IntersectFast(ref @do);
        if (c.HasSpace)
        {
            C1FlexViewerPane en = (C1FlexViewerPane)ee;
            DeviceContext eo = ee.DeviceContext;
            SolidColorBrush ep = ee.SolidBrush;
            C1.Util.DX.Point2F eq = @do.Center;

            if (en.TouchGripBackColor.A != 0)
            {
                ep.SetColor(new C1.Util.DX.ColorF(en.TouchGripBackColor));
                Ellipse es = new Ellipse(eq, @do.Width / 2, @do.Height / 2);
                eo.FillEllipse(es, ep);
            }
            // The ring has a fixed radius while the fill follows the bounds. The short line at the
            // top marks the point that touches the text.
            if (en.TouchGripBorderColor.A != 0)
            {
                ep.SetColor(new C1.Util.DX.ColorF(en.TouchGripBorderColor));
                float et = eg * ScreenMetrics.ScaleFactor;
                Ellipse eu = new Ellipse(eq, et, et);
                float ev = ScreenMetrics.ScaleFactor * 2;

                eo.DrawEllipse(eu, ep, ev);

                Point2F ew = new Point2F(eq.X, @do.Top);
                Point2F ex = new Point2F(eq.X, @do.Top + ScreenMetrics.ScaleFactor * 3);

                eo.DrawLine(ew, ex, ep, ev);
            }
        }
    }
}
