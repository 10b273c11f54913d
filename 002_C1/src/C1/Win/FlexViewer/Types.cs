using System;
using C1.Util.DX;

namespace C1.Win.FlexViewer
{
    /// <summary>The viewer's ribbon actions.</summary>
    public enum FlexViewerAction { CopyText, DeselectAll, SelectAll, SelectTextTool, ZoomIn, ZoomOut, FindText }

    /// <summary>The operation that failed (OperationError).</summary>
    public enum FlexViewerErrorOperation { Generate, Export, Print, CustomAction, FindAction }

    public enum FlexViewerRotateView { NoRotation, Rotation90Clockwise, Rotation90CounterClockwise, Rotation180 }

    public enum FlexViewerContentAlignment { Near, Center, Far }

    public enum FlexViewerPanelAlignment { Near, Far }

    public enum FlexViewerThumbScrollDirection { Vertical, Horizontal }

    public enum FlexViewerXpsType { Unknown, Xps, OpenXps }

    public enum FlexViewerZoomMode { ActualSize, PageWidth, WholePage, Custom }

    /// <summary>The pane's cursors, by the level of the item under the mouse.</summary>
    public enum FlexViewerCursor { Default, Hyperlink, Pan, Panning, SelectText, Wait, Splitter }

    /// <summary>A position in a document that can be returned to (GetNavigationTarget/NavigateTo).</summary>
    public interface INavigationTarget { }

    /// <summary>
    /// A place in the document: a page, optionally a point (the view's top-left, page units) or a
    /// rectangle to show, and a document context (a drill-through state) it belongs to.
    /// </summary>
    internal class PageView : INavigationTarget
    {
        internal PageView() { }

        internal PageView(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        internal PageView(int pageIndex, RectF visibleRect)
        {
            PageIndex = pageIndex;
            VisibleRect = visibleRect;
            IsRectangle = true;
        }

        internal PageView(int pageIndex, float x, float y)
        {
            PageIndex = pageIndex;
            X = x;
            Y = y;
            HasPoint = true;
        }

        internal int PageIndex { get; set; }
        internal float X { get; }
        internal float Y { get; }
        internal bool HasPoint { get; set; }
        internal RectF VisibleRect { get; }
        internal bool IsRectangle { get; set; }
        internal object Context { get; set; }
        internal bool HasContext => Context != null;
        /// <summary>A link whose position is looked up again when the pages are shown.</summary>
        internal Document.C1LinkTargetBase LinkTarget { get; set; }

        internal PageView Clone() => (PageView)MemberwiseClone();

        /// <summary>The same page and, within half a unit, the same point.</summary>
        internal bool Matches(PageView other) => other != null && other.PageIndex == PageIndex && other.HasPoint == HasPoint
            && (!HasPoint || Math.Abs(other.X - X) < 0.5f && Math.Abs(other.Y - Y) < 0.5f);
    }
}
