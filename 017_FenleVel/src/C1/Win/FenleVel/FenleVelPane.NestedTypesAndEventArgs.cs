/*
 * Adds clipboard copy and selected-text extraction, theme handling, context-menu handlers and the
 * nested helper types that `FenleVelPane` uses for designer selection of documents, margin
 * dragging, page geometry, layout bracketing and ruler painting, followed by the event-argument
 * classes the pane raises. Copy and text extraction both run the current selection through a
 * `PreviewSelectionExporter`. `LayoutSection` and the rulers share pane state: `layoutDepth`,
 * `Busy`, `ZoomFactor`, `RulerUnits` and the page slots. Nested `LayoutSection` instances count
 * depth on the pane, so only the outermost one refreshes the layout and records history. The
 * rulers forward mouse presses to the pane and draw scales whose spacing comes from the DPI, the
 * zoom and the chosen units.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using C1.FenleVel;
using C1.FenleVel.Export;

namespace C1.Win.FenleVel
{
    public partial class FenleVelPane : Panel, INotifyPropertyChanged, ISupportInitialize, C1.FenleVel.ICollectionOwner, C1.Win.Themes.Shared.IC1ThemeControl
    {
        /// <summary>
        /// Copies the selected text into the clipboard.
        /// </summary>
        public void CopySelectionToClipboard()
        {
            // A collapsed selection leaves the clipboard untouched. Otherwise plain Unicode text
            // is always placed, and HTML is added only when the compatibility option allows it.
            if (!document.IsCollapsed)
            {
                // The exporter is built over the whole document and is used for both the plain
                // text and the EMF pages behind the HTML form.
                PreviewSelectionExporter exporter = new PreviewSelectionExporter(document);
                DataObject dataObject = new DataObject();
                dataObject.SetData(DataFormats.UnicodeText, exporter.GetText());
                if (CompatibilityOptions.ClipboardHtmlSupport)
                {
                    MemoryStream stream = null;
                    try
                    {
                        stream = new MemoryStream();
                        EmfTextToHtmlExporter tec = new EmfTextToHtmlExporter(exporter.GetEmfPages());
                        ((EmfTextExporterBase)tec).Export(stream);
                        // The exporter leaves the stream positioned at its end, so it is rewound
                        // before the reader reads the HTML back as a string.
                        stream.Seek(0, SeekOrigin.Begin);
                        // The raw HTML is passed through ClipboardFormatter.HtmlToClipboard before
                        // it is stored under the Html format.
                        string str = ClipboardFormatter.HtmlToClipboard(new StreamReader(stream).ReadToEnd());
                        dataObject.SetData(DataFormats.Html, str);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                }
                // Passing true asks Windows Forms to keep the data on the clipboard after the
                // application exits.
                Clipboard.SetDataObject(dataObject, true);
            }
        }

        /// <summary>
        /// Provides the text value of the document's selected text.
        /// </summary>
        public string GetSelectedText()
        {
            // Returns an empty string rather than null when nothing is selected, so callers can
            // use the result directly.
            if (document.IsCollapsed)
            {
                return string.Empty;
            }
            PreviewSelectionExporter exporter = new PreviewSelectionExporter(document);
            return exporter.GetText();
        }

        //----------------------------
        // Private members
        //----------------------------

        internal static Color NormalizeColor(Color color)
        {
            // Maps Transparent to Empty. ThemeChanged applies this to the pane and ruler back
            // colours, but not to PagesFillColor.
            return color == Color.Transparent ? Color.Empty : color;
        }

        /// <summary>
        /// Restores the font, back colour, page fill colour and both rulers' back colours to their
        /// defaults. ThemeChanged uses this when the theme is removed.
        /// </summary>
        private void ResetAppearance()
        {
            this.ResetFont();
            this.ResetBackColor();
            this.ResetPagesFillColor();
            horizontalRuler.ResetBackColor();
            verticalRuler.ResetBackColor();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object theme)
        {
            // A null theme means no theme is applied, so appearance falls back to the reset
            // defaults instead of being read from a theme.
            if (theme == null)
            {
                ResetAppearance();
                return;
            }

            // Each value is looked up by its theme key path, and the second argument is the
            // fallback when the theme lacks that key.
            ThemeReader helper = new ThemeReader(theme);
            Font = helper.GetFont("FenleVel\\FenleVelPane\\Font", Control.DefaultFont);
            BackColor = NormalizeColor(helper.GetColor("FenleVel\\FenleVelPane\\BackColor", SystemColors.ControlDark));
            // Both rulers share a single theme colour, read once and assigned to each.
            Color rulerBackColor = NormalizeColor(helper.GetColor("FenleVel\\FenleVelPane\\RulersBackColor", SystemColors.ControlDark));
            horizontalRuler.BackColor = rulerBackColor;
            verticalRuler.BackColor = rulerBackColor;
            PagesFillColor = helper.GetColor("FenleVel\\FenleVelPane\\PagesFillColor", Color.White);
        }

        //----------------------------
        // Private fields
        //----------------------------

        private static PaneContext DefaultOptions = PaneContext.None;
        /// <summary>
        /// Colour used for reversible lines drawn over the preview.
        /// </summary>
        private static readonly Color reversibleLineColor = Color.FromArgb(232, 232, 232);
        /// <summary>
        /// Hides the inherited Control.DefaultBackColor with white for this pane.
        /// </summary>
        private static new readonly Color DefaultBackColor = Color.White;
        private static readonly Size DefaultMinPageSize = new Size(12, 14);
        private static readonly Size DefaultMaxPageSize = new Size(4, 4);
        private static readonly Size DefaultPageSize = new Size(14, 18);
        /// <summary>
        /// Zoom levels in ascending order, from 5% up to 1000%.
        /// </summary>
        private static readonly float[] DefaultZoomSteps = new float[] { 0.05f, 0.25f, 0.5f, 0.75f, 1f, 1.25f, 1.5f, 2f, 4f, 8f, 10f };

        /// <summary>
        /// Handlers with the EventHandler signature that route context-menu commands to pane
        /// operations. The sender and arguments are ignored.
        /// </summary>
        private void SetSelectMode(object o, EventArgs ea)
        {
            MouseMode = MouseModeEnum.Select;
        }

        private void SetHandMode(object o, EventArgs ea)
        {
            MouseMode = MouseModeEnum.Hand;
        }

        private void SetZoomMode(object o, EventArgs ea)
        {
            MouseMode = MouseModeEnum.Zoom;
        }

        private void CopySelectionHandler(object o, EventArgs ea)
        {
            CopySelectionToClipboard();
        }

        private void SelectAllHandler(object o, EventArgs ea)
        {
            SelectAll();
        }

        private void ClearSelectionHandler(object o, EventArgs ea)
        {
            SelectionClear();
        }

        private void PrintHandler(object o, EventArgs ea)
        {
            this.Print();
        }

        private void ShowFindPanelHandler(object o, EventArgs ea)
        {
            this.ShowFindPanel();
        }

        private void ZoomInHandler(object o, EventArgs ea)
        {
            // true asks ZoomFromMenu to zoom in, and false, in ZoomOutHandler, to zoom out.
            this.ZoomFromMenu(true);
        }

        private void ZoomOutHandler(object o, EventArgs ea)
        {
            this.ZoomFromMenu(false);
        }

        /// <summary>
        /// Type converter for a document property at design time. It shows components of the
        /// designer container by site name and maps the name back to the component, with a "none"
        /// entry for null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class DocumentTypeConverter : TypeConverter
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool IsValid(ITypeDescriptorContext context, object o)
            {
                // Accepts C1 print documents, multi-documents, standard PrintDocument instances
                // and any IEnumerable as document sources.
                return C1.FenleVel.Utils.IsC1PrintDocument(o) || o is C1.FenleVel.C1MultiDocument || o is PrintDocument || o is IEnumerable;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
            {
                if (type == typeof(string))
                {
                    return true;
                }

                return base.CanConvertFrom(context, type);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
            {
                if (type == typeof(string))
                {
                    return true;
                }

                return base.CanConvertTo(context, type);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object o)
            {
                // A string is resolved by site name. The localized None text gives null, and so
                // does a name that matches no sited component in the container.
                if (o.GetType() == typeof(string))
                {
                    string stringValue = (string)o;

                    if (stringValue == Strings.Global.None)
                    {
                        return null;
                    }

                    // Components without a site are skipped, because their names cannot be
                    // compared.
                    foreach (IComponent component in context.Container.Components)
                    {
                        if (component.Site != null)
                        {
                            if (component.Site.Name == stringValue)
                            {
                                return component;
                            }
                        }
                    }
                    return null;
                }

                return base.ConvertFrom(context, culture, o);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object o, Type type)
            {
                if (type == typeof(string))
                {
                    // null is shown as the None text. A sited component is shown by its site name,
                    // an unsited one as Unknown, and any other non-null object as None.
                    if (o == null)
                    {
                        return Strings.Global.None;
                    }

                    Component comp = o as Component;

                    if (comp != null)
                    {
                        if (comp.Site != null)
                        {
                            return comp.Site.Name;
                        }

                        return Strings.Global.Unknown;
                    }

                    return Strings.Global.None;
                }

                return base.ConvertTo(context, culture, o, type);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The list always starts with null, which ConvertTo turns into the None text, so
                // the dropdown offers "none" even with no context or container.
                ArrayList list = new ArrayList();

                // add "none"
                list.Add(null);

                // exit if context is null
                if (context == null)
                {
                    return new StandardValuesCollection(list);
                }

                // exit if no container
                IContainer container = context.Container;
                if (container == null)
                {
                    return new StandardValuesCollection(list);
                }

                // build list of valid components
                foreach (object component in container.Components)
                {
                    // Only components that IsValid accepts appear, so controls and other unrelated
                    // components in the container are filtered out.
                    if (IsValid(context, component))
                    {
                        list.Add(component);
                    }
                }
                return new StandardValuesCollection(list);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Exclusive standard values restrict the property grid to the dropdown entries,
                // without free text.
                return true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        /// <summary>
        /// Holds the state of one margin drag on a page. It keeps the margin edge's starting pixel
        /// coordinate and converts a mouse coordinate into a snapped edge position and an offset
        /// that can be read back as a margin change.
        /// </summary>
        private class MarginDragInfo
        {
            private PageSlot page;
            private MarginIndexEnum marginIndex;
            /// <summary>
            /// Pixel coordinate of the dragged edge, taken from the bounds side that matches
            /// marginIndex.
            /// </summary>
            private int edgeStart;
            private double scale;
            /// <summary>
            /// Last pixel displacement from edgeStart computed by SnapMargin, and the source for
            /// ScaledOffset.
            /// </summary>
            private double offset;
            private Rectangle bounds = Rectangle.Empty;
            private bool snapToGrid = true;

            public MarginDragInfo(PageSlot page, MarginIndexEnum marginIndex, Rectangle bounds, double scale, bool snapToGrid)
            {
                this.page = page;
                this.marginIndex = marginIndex;
                this.bounds = bounds;
                this.scale = scale;
                this.snapToGrid = snapToGrid;

                // Left and Right take the horizontal edges of bounds, Top and Bottom the vertical
                // ones. Any other value leaves edgeStart at 0.
                switch (this.marginIndex)
                {
                    case MarginIndexEnum.Left: edgeStart = this.bounds.Left; break;
                    case MarginIndexEnum.Right: edgeStart = this.bounds.Right; break;
                    case MarginIndexEnum.Top: edgeStart = this.bounds.Top; break;
                    case MarginIndexEnum.Bottom: edgeStart = this.bounds.Bottom; break;
                }
            }

            /// <summary>
            /// Moves both the bounds and the reference edge by the same amount, so later SnapMargin
            /// offsets are measured from the new edge position. Top and bottom margins move along
            /// Y, left and right along X.
            /// </summary>
            public void ShiftMargin(int shift)
            {
                if (IsVertical)
                {
                    bounds.Offset(0, shift);
                }
                else
                {
                    bounds.Offset(shift, 0);
                }

                edgeStart += shift;
            }

            /// <summary>
            /// With sticky set, the displacement is rounded to a whole number of steps. Without
            /// grid snapping the step is zoomFactor*scale/8, so with zoom 1 and scale 96 it is 12
            /// px. A displacement of 29 px gives 29/12 = 2.42, which rounds to 2 steps, an offset
            /// of 24 and a result of edgeStart + 24. Without sticky, the edge follows the
            /// coordinate exactly.
            /// </summary>
            public int SnapMargin(int coord, double zoomFactor, bool sticky)
            {
                if (sticky)
                {
                    float miliToPix;
                    if (snapToGrid)
                    {
                        // Step size in pixels: zoomFactor*scale*CornerRadius/25.4, divided into
                        // four parts.
                        miliToPix = (float)(zoomFactor * scale * CornerRadius / 25.4 / 4d);
                    }
                    else
                    {
                        miliToPix = (float)(zoomFactor * scale / 8d);
                    }

                    // The int difference is divided by a float, so the division is fractional and
                    // rounding picks the nearest step instead of truncating.
                    int steps = (int)Math.Round((double)((coord - edgeStart) / miliToPix));
                    offset = steps * miliToPix;
                }
                else
                {
                    offset = coord - edgeStart;
                }
                return (int)Math.Round(edgeStart + offset);
            }

            /// <summary>
            /// Maps the dragged margin to the matching resize cursor operation. An unknown index
            /// gives None.
            /// </summary>
            public CursorOpEnum CursorOp
            {
                get
                {
                    switch (marginIndex)
                    {
                        case MarginIndexEnum.Left: return CursorOpEnum.ResizeMarginLeft;
                        case MarginIndexEnum.Right: return CursorOpEnum.ResizeMarginRight;
                        case MarginIndexEnum.Top: return CursorOpEnum.ResizeMarginTop;
                        case MarginIndexEnum.Bottom: return CursorOpEnum.ResizeMarginBottom;
                        default: return CursorOpEnum.None;
                    }
                }
            }

            public MarginIndexEnum MarginIndex
            {
                get { return marginIndex; }
            }

            public Rectangle Bounds
            {
                get { return bounds; }
            }

            public bool IsVertical
            {
                // Top and bottom margins are vertical drags, and they select the north-south
                // resize cursor and Y-axis shifting.
                get { return marginIndex == MarginIndexEnum.Top || marginIndex == MarginIndexEnum.Bottom; }
            }

            public System.Windows.Forms.Cursor ResizeCursor
            {
                get
                {
                    if (IsVertical)
                    {
                        return Cursors.SizeNS;
                    }
                    else
                    {
                        return Cursors.SizeWE;
                    }
                }
            }

            /// <summary>
            /// The pixel offset divided by scale, always non-negative. For example, an offset of
            /// -24 with scale 96 gives 0.25.
            /// </summary>
            public float ScaledOffset
            {
                get { return (float)Math.Abs(offset / scale); }
            }
        }

        /// <summary>
        /// Mutable geometry record for one laid-out page: its index, bounds, size, origin, zoom
        /// scale, margins and content origin. The rulers read pageOrigin, contentOrigin and margins
        /// from it.
        /// </summary>
        internal class PageSlot
        {
            public PageSlot()
            {
                // -1 marks a slot that has not been assigned a page yet. Zoom scale starts at 1
                // and all margins at zero.
                pageIndex = -1;
                pageBounds = RectangleF.Empty;
                pageSize = SizeF.Empty;
                pageOrigin = PointF.Empty;
                zoomScale = 1d;
                margins = new MarginValues(0f, 0f, 0f, 0f);
                contentOrigin = PointF.Empty;
            }

            public int pageIndex;
            public RectangleF pageBounds;
            public SizeF pageSize;
            public PointF pageOrigin;
            public double zoomScale;
            public MarginValues margins;
            public PointF contentOrigin;
        }

        /// <summary>
        /// Four float margins with settable sides. Empty is the default value with all sides zero.
        /// </summary>
        internal struct MarginValues
        {
            public static readonly MarginValues Empty;

            private float left;
            private float top;
            private float right;
            private float bottom;

            public MarginValues(float left, float top, float right, float bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public float Left
            {
                get { return left; }
                set { left = value; }
            }

            public float Top
            {
                get { return top; }
                set { top = value; }
            }

            public float Right
            {
                get { return right; }
                set { right = value; }
            }

            public float Bottom
            {
                get { return bottom; }
                set { bottom = value; }
            }
        }

        /// <summary>
        /// Encapsulates a busy section.
        /// </summary>
        /// <remarks>
        /// To be used with the using statement. All BusySections are dispose safe;
        /// the busy flag will reset to false when the last section is disposed.
        /// </remarks>
        public class LayoutSection : IDisposable
        {
            /// <summary>
            /// Pane whose layoutDepth counter is shared by all nested sections. Only the outermost
            /// section, at depth 0 on entry, locks history or sets Busy.
            /// </summary>
            private FenleVelPane pane;
            private HistorySavedActionsEnum historyAction;

            public LayoutSection(FenleVelPane pane, HistorySavedActionsEnum historyItemAction)
            {
                this.pane = pane;
                historyAction = historyItemAction;

                // Document actions lock history only when the first section opens. Nested sections
                // inherit that lock.
                if (this.pane.layoutDepth == 0 && (historyAction & HistorySavedActionsEnum.DocumentAction) != 0)
                {
                    this.pane.LockHistory();
                }

                // Zoom factor and zoom mode changes do not set Busy, and Dispose skips clearing
                // Busy for the same two actions, so the flag stays balanced.
                if (this.pane.layoutDepth == 0 && historyAction != HistorySavedActionsEnum.ZoomFactor && historyAction != HistorySavedActionsEnum.ZoomMode)
                {
                    this.pane.Busy = true;
                }
                this.pane.layoutDepth++;
            }

            /// <summary>
            /// Only the outermost section, with depth 1 at dispose, refreshes layout and records
            /// history, and the depth is always decremented. For example, an outer section takes
            /// depth 0 to 1 and an inner one 1 to 2. Disposing the inner one just returns depth to
            /// 1, and disposing the outer one performs the refresh. If the pane is already
            /// disposed, only the counter changes.
            /// </summary>
            public void Dispose()
            {
                if (!pane.IsDisposed && pane.layoutDepth == 1)
                {
                    // An action made only of Zoom flag bits, and not zero, gets the lighter
                    // RefreshLayout(false, false). Every other action, including none, uses the
                    // default refresh.
                    if ((historyAction & HistorySavedActionsEnum.Zoom) == historyAction && historyAction != 0)
                    {
                        pane.RefreshLayout(false, false);
                    }
                    else
                    {
                        pane.RefreshLayoutDefault();
                    }

                    // Document actions unlock the history and record the new document. Every other action is
                    // recorded as a view-history item whose text reflects the pane state after the
                    // refresh.
                    if ((historyAction & HistorySavedActionsEnum.DocumentAction) != 0)
                    {
                        // initCount is decremented before RecordDocumentOpen records the document.
                        pane.initCount--; pane.RecordDocumentOpen(historyAction);
                    }
                    else
                    {
                        string newHistoryItemText;
                        // Builds the history caption from the pane's current values after the
                        // refresh, such as the new column count or zoom. Unlisted actions use the
                        // enum name.
                        switch (historyAction)
                        {
                            case HistorySavedActionsEnum.Cols:
                                newHistoryItemText = string.Format(Strings.History.Cols, pane.Cols);
                                break;
                            case HistorySavedActionsEnum.Continuous:
                                newHistoryItemText = pane.Continuous ? Strings.History.ContinuousTrue : Strings.History.ContinuousFalse;
                                break;
                            case HistorySavedActionsEnum.HideMarginsState:
                                newHistoryItemText = string.Format(Strings.History.HideMarginsState, pane.HideMarginsState);
                                break;
                            case HistorySavedActionsEnum.PageLayout:
                                newHistoryItemText = string.Format(Strings.History.PageLayout, pane.PageLayout);
                                break;
                            case HistorySavedActionsEnum.PrinterSettings:
                                // Falls back to a literal placeholder when no printer settings are
                                // assigned.
                                newHistoryItemText = string.Format(Strings.History.PrinterSettings, (object)pane.PrinterSettings != null ? pane.PrinterSettings.PrinterName : "<no printer>");
                                break;
                            case HistorySavedActionsEnum.PrintingLayout:
                                newHistoryItemText = pane.PrintingLayout ? Strings.History.PrintingLayoutTrue : Strings.History.PrintingLayoutFalse;
                                break;
                            case HistorySavedActionsEnum.Rows:
                                newHistoryItemText = string.Format(Strings.History.Rows, pane.Rows);
                                break;
                            case HistorySavedActionsEnum.Scroll:
                                newHistoryItemText = Strings.History.Scroll;
                                break;
                            case HistorySavedActionsEnum.ShowPrintableArea:
                                newHistoryItemText = pane.ShowPrintableArea ? Strings.History.ShowPrintableAreaTrue : Strings.History.ShowPrintableAreaFalse;
                                break;
                            case HistorySavedActionsEnum.ShowRulers:
                                newHistoryItemText = string.Format(Strings.History.ShowRulers, pane.ShowRulers);
                                break;
                            case HistorySavedActionsEnum.ZoomFactor:
                                newHistoryItemText = string.Format(Strings.History.Zoom, pane.ZoomFactor);
                                break;
                            case HistorySavedActionsEnum.ZoomMode:
                                newHistoryItemText = string.Format(Strings.History.ZoomMode, pane.ZoomMode);
                                break;
                            default:
                                newHistoryItemText = historyAction.ToString();
                                break;
                        }
                        pane.AddCurrentViewStateToHistory(historyAction, newHistoryItemText, false);
                    }
                    if (historyAction != HistorySavedActionsEnum.ZoomFactor && historyAction != HistorySavedActionsEnum.ZoomMode)
                    {
                        pane.Busy = false;
                    }
                }
                pane.layoutDepth--;
            }
        }

        /// <summary>
        /// Sets Busy on construction and clears it on Dispose, for use with a using statement. It
        /// does not read or count layoutDepth.
        /// </summary>
        public class BusySection : IDisposable
        {
            private FenleVelPane pane;

            public BusySection(FenleVelPane pane)
            {
                pane.Busy = true;
                this.pane = pane;
            }

            public void Dispose()
            {
                pane.Busy = false;
            }
        }

        /// <summary>
        /// Base control for both rulers. It draws with double buffering, borrows the pane's cursor
        /// and forwards mouse presses to the pane, so ruler clicks go through the pane's own mouse
        /// handling.
        /// </summary>
        private class RulerBase : Control
        {
            protected FenleVelPane parentPane;
            /// <summary>
            /// Page whose origins and margins position the scale. The pane assigns it through Page,
            /// and VerticalRuler may replace it while painting.
            /// </summary>
            protected PageSlot pageInfo;

            protected const int Thickness = 3;

            public RulerBase()
            {
                this.TabStop = false;
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = SystemColors.Control;
            }

            public PageSlot Page
            {
                get { return pageInfo; }
                set { pageInfo = value; }
            }

            protected override void OnParentChanged(EventArgs e)
            {
                // The parent reference is re-read on every parent change and becomes null if the
                // ruler is placed outside a FenleVelPane. Painting then draws nothing.
                parentPane = this.Parent as FenleVelPane;
            }

            public override System.Windows.Forms.Cursor Cursor
            {
                get
                {
                    return parentPane != null ? parentPane.Cursor : base.Cursor;
                }
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                // Repaints on enter and leave so the mouse tracking marker appears or disappears.
                base.Invalidate();
                base.OnMouseEnter(e);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.Invalidate();
                base.OnMouseLeave(e);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (parentPane != null)
                {
                    // Converts the ruler-local point to screen coordinates and then to pane client
                    // coordinates, so the pane sees the press where it actually happened.
                    Point p = parentPane.PointToClient(this.PointToScreen(new Point(e.X, e.Y)));
                    e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
                    parentPane.OnMouseDown(e);
                }
                else
                {
                    base.OnMouseDown(e);
                }
            }

            /// <summary>
            /// Draws one scale along an axis starting at x. Direction -1 lets the vertical ruler
            /// draw under a -90 degree rotation. Margin widths are given in unzoomed units and
            /// scaled here, and below the pane's minimum zoom only a dark fill is painted.
            /// </summary>
            protected void DrawRuler(Graphics graphics, float dpi, bool forward, float x, float y, float length, float height, float startMargin, float endMargin)
            {
                if (parentPane.ZoomFactor < DefaultMinZoom)
                {
                    using (Region clip = graphics.Clip)
                    {
                        graphics.FillRegion(SystemBrushes.ControlDark, clip);
                    }
                    return;
                }

                int direction = forward ? 1 : -1;

                // Draw gutter background
                using (Region clip = graphics.Clip)
                {
                    graphics.FillRegion(SystemBrushes.Window, clip);
                }

                // Margins arrive unzoomed and are scaled to match the tick spacing.
                startMargin *= (float)parentPane.ZoomFactor;
                endMargin *= (float)parentPane.ZoomFactor;

                // Draw outside margins
                RectangleF startRect = new RectangleF(forward ? x : x - startMargin, y, startMargin, height);
                graphics.FillRectangle(SystemBrushes.ControlDark, startRect);
                RectangleF endRect = new RectangleF(forward ? x + length - endMargin : x - length, y, endMargin, height);
                graphics.FillRectangle(SystemBrushes.ControlDark, endRect);

                bool isMetric;
                // Default and any unrecognized value follow the current region's measurement
                // system.
                switch (parentPane.RulerUnits)
                {
                    case C1.Win.FenleVel.RulerUnits.Default:
                        isMetric = RegionInfo.CurrentRegion.IsMetric;
                        break;
                    case C1.Win.FenleVel.RulerUnits.Metric:
                        isMetric = true;
                        break;
                    case C1.Win.FenleVel.RulerUnits.Imperial:
                        isMetric = false;
                        break;
                    default:
                        isMetric = RegionInfo.CurrentRegion.IsMetric;
                        break;
                }
                float labelZoom;
                float tickZoom;
                float subTickZoom;
                int divisions;
                float step;
                if (isMetric)
                {
                    labelZoom = 0.4f;
                    tickZoom = 0.6f;
                    subTickZoom = 0.9f;
                    divisions = 4;
                    // Metric step: the pixel length from dpi*zoom*CornerRadius/25.4, split into
                    // four divisions.
                    step = (float)(dpi * parentPane.ZoomFactor * CornerRadius / 25.4) / divisions;
                }
                else
                {
                    labelZoom = 0.2f;
                    tickZoom = 0.25f;
                    subTickZoom = 0.5f;
                    divisions = 8;
                    // Imperial step: an eighth of an inch. At 96 dpi and zoom 1 that is 12 px, so
                    // labels fall every 96 px.
                    step = (float)(dpi * parentPane.ZoomFactor / divisions);
                }
                float middle = y + height / 2f;
                // Label spacing in whole units. It is 1 at or above labelZoom. Below that,
                // imperial uses every 2nd label, and metric every 2nd above zoom 0.3 and every 4th
                // otherwise. For example, metric at zoom 0.35 labels 0, 2, 4, and so on.
                int labelStep = parentPane.ZoomFactor >= labelZoom ? 1 : (isMetric ? (parentPane.ZoomFactor > 0.3 ? 2 : 4) : 2);

                int label = 0;
                while (label * step <= length)
                {
                    // label counts steps and grows by whole units, so label/divisions (integer
                    // division) is the unit number printed.
                    graphics.DrawString((label / divisions).ToString(), parentPane.labelFont, Brushes.Black, x + direction * label * step, middle, parentPane.stringFormat);
                    label += divisions * labelStep;
                }

                // Half-unit ticks are drawn from tickZoom upward. They start at divisions/2 steps
                // and repeat every whole unit, landing between labels.
                if (parentPane.ZoomFactor >= tickZoom)
                {
                    float tickLength = height / 4f;
                    float tickTop = (int)Math.Round((double)(middle - tickLength / 2f));
                    float tickBottom = (int)Math.Round((double)(middle + tickLength / 2f));
                    int tick = divisions / 2;
                    while (tick * step <= length)
                    {
                        float tickX = x + direction * tick * step;
                        graphics.DrawLine(Pens.Black, tickX, tickTop, tickX, tickBottom);
                        tick += divisions;
                    }
                }

                if (parentPane.ZoomFactor >= subTickZoom)
                {
                    float subTickLength = Math.Max(height / 14f, 2f);
                    float subTickTop = (int)Math.Round((double)(middle - subTickLength / 2f));
                    float subTickBottom = (int)Math.Round((double)(middle + subTickLength / 2f));
                    // Fine ticks are drawn on every step except the multiples of divisions/2,
                    // which hold the labels and half-unit ticks. For imperial these are steps 1,
                    // 2, 3, 5, 6, 7 and so on.
                    for (int subTick = 1; subTick * step <= length; subTick++)
                    {
                        if (subTick % (divisions / 2) != 0)
                        {
                            float subTickX = x + direction * subTick * step;
                            graphics.DrawLine(Pens.Black, subTickX, subTickTop, subTickX, subTickBottom);
                        }
                    }
                }
            }

            /// <summary>
            /// Fills the closed polygon with a radial gradient from a translucent light grey centre
            /// to a translucent black edge.
            /// </summary>
            protected void DrawPointer(Graphics graphics, Point[] points)
            {
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddLines(points);
                    path.CloseFigure();
                    using (PathGradientBrush brush = new PathGradientBrush(path))
                    {
                        brush.CenterColor = Color.FromArgb(100, Color.LightGray);
                        brush.SurroundColors = new Color[] { Color.FromArgb(140, Color.Black) };
                        graphics.FillPath(brush, path);
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal ruler that draws its scale along the page ruler rectangle and a downward
        /// pointer at the mouse X position.
        /// </summary>
        private class HorizontalRuler : RulerBase
        {
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (parentPane == null || this.Page == null)
                {
                    return;
                }

                // The pane's rectangle is mapped into this control's coordinates through screen
                // space, and the clip is narrowed to both the page ruler rectangle and the ruler
                // area.
                RectangleF rect = base.RectangleToClient(parentPane.RectangleToScreen(parentPane.HorzPageRulerRectangle));

                e.Graphics.SetClip(rect, CombineMode.Intersect);
                e.Graphics.SetClip(base.RectangleToClient(parentPane.RectangleToScreen(parentPane.HorzRulerArea)), CombineMode.Intersect);

                float startMargin = 0f;
                float endMargin = 0f;
                if (parentPane.UseSmallHorizontalPadding)
                {
                    // With small padding, the scale's zero moves by the page-to-content origin
                    // distance times the zoom, and the remaining length shrinks by the same
                    // amount.
                    rect.X += (float)((pageInfo.pageOrigin.X - pageInfo.contentOrigin.X) * parentPane.ZoomFactor);
                    rect.Width -= (float)((pageInfo.pageOrigin.X - pageInfo.contentOrigin.X) * parentPane.ZoomFactor);
                }
                else if (parentPane.PagesFitPaper)
                {
                    // Margins are shaded only when pages fit the paper and small padding is off.
                    startMargin = pageInfo.margins.Left;
                    endMargin = pageInfo.margins.Top;
                }

                this.DrawRuler(e.Graphics, parentPane.DpiX, true, rect.X, rect.Y, rect.Width, rect.Height, startMargin, endMargin);

                // Draw mouse tracking marker
                if (parentPane.TrackMousePosition && !parentPane.CompatibilityOptions.LegacyMouseTrack && !parentPane.IsInDesignMode)
                {
                    if (parentPane.PreviewRectangle.Contains(parentPane.PointToClient(System.Windows.Forms.Cursor.Position)))
                    {
                        Point mousePoint = this.PointToClient(System.Windows.Forms.Cursor.Position);
                        int pointerLength = (int)Math.Round((double)rect.Height) - 2;
                        int pointerTop = (int)Math.Round((double)rect.Top) + 1;
                        // Five points form a 7 px wide pentagon whose tip sits at the mouse X on
                        // the bottom edge.
                        Point[] points = new Point[] { new Point(mousePoint.X - 3, pointerTop), new Point(mousePoint.X + 3 + 1, pointerTop), new Point(mousePoint.X + 3 + 1, pointerTop + pointerLength - 3 - 1), new Point(mousePoint.X, pointerTop + pointerLength), new Point(mousePoint.X - 3, pointerTop + pointerLength - 3 - 1) };
                        DrawPointer(e.Graphics, points);
                    }
                }
            }
        }

        /// <summary>
        /// Vertical ruler that draws the same scale rotated, following the page at the pane's
        /// StartPageIdx.
        /// </summary>
        private class VerticalRuler : RulerBase
        {
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (parentPane == null || this.Page == null)
                {
                    return;
                }

                // Re-fetches the slot when the first visible page has changed. If the pane has no
                // page at that index, nothing is drawn.
                if (pageInfo.pageIndex != parentPane.StartPageIdx)
                {
                    pageInfo = parentPane.GetPageByIndex(parentPane.StartPageIdx);
                }

                if (pageInfo == null)
                {
                    return;
                }

                RectangleF rect = base.RectangleToClient(parentPane.RectangleToScreen(parentPane.VertPageRulerRectangle));

                e.Graphics.SetClip(rect, CombineMode.Intersect);
                e.Graphics.SetClip(base.RectangleToClient(parentPane.RectangleToScreen(parentPane.VertRulerArea)), CombineMode.Intersect);

                float startMargin = 0f;
                float endMargin = 0f;
                if (parentPane.UseSmallVerticalPadding)
                {
                    rect.Y += (float)((pageInfo.pageOrigin.Y - pageInfo.contentOrigin.Y) * parentPane.ZoomFactor);
                    rect.Height -= (float)((pageInfo.pageOrigin.Y - pageInfo.contentOrigin.Y) * parentPane.ZoomFactor);
                }
                else if (parentPane.PagesFitPaper)
                {
                    startMargin = pageInfo.margins.Right;
                    endMargin = pageInfo.margins.Bottom;
                }

                // After a -90 degree rotation, rotated (x', y') maps to client (y', -x'). Passing
                // x = -rect.Y and y = rect.X and drawing backward makes the scale run down from
                // rect.Y across rect.X.
                e.Graphics.RotateTransform(-90f);
                this.DrawRuler(e.Graphics, parentPane.DpiY, false, -rect.Y, rect.X, rect.Height, rect.Width, startMargin, endMargin);

                // Draw mouse tracking marker
                if (parentPane.TrackMousePosition && !parentPane.CompatibilityOptions.LegacyMouseTrack && !parentPane.IsInDesignMode)
                {
                    if (parentPane.PreviewRectangle.Contains(parentPane.PointToClient(System.Windows.Forms.Cursor.Position)))
                    {
                        // Rotating by +90 degrees cancels the earlier -90, so the pointer is drawn
                        // in client coordinates.
                        e.Graphics.RotateTransform(90f);
                        Point mousePoint = this.PointToClient(System.Windows.Forms.Cursor.Position);
                        int pointerLength = (int)Math.Round((double)rect.Width) - 2;
                        int pointerLeft = (int)Math.Round((double)rect.Left) + 1;
                        // Five points form a 7 px tall pentagon whose tip sits at the mouse Y on
                        // the right edge.
                        Point[] points = new Point[] { new Point(pointerLeft, mousePoint.Y - 3), new Point(pointerLeft + pointerLength - 3, mousePoint.Y - 3), new Point(pointerLeft + pointerLength, mousePoint.Y), new Point(pointerLeft + pointerLength - 3 - 1, mousePoint.Y + 3 + 1), new Point(pointerLeft, mousePoint.Y + 3 + 1) };
                        DrawPointer(e.Graphics, points);
                    }
                }
            }
        }

        /// <summary>
        /// Areas of the pane that choose which cursor is shown.
        /// </summary>
        private enum CursorRegion
        {
            Default = 0,
            HorzRuler = 1,
            VertRuler = 2,
            HorzMarginGap = 3,
            VertMarginGap = 4,
            AllMarginsGap = 5,
        }

        /// <summary>
        /// Keys for the context-menu commands that the handlers above carry out.
        /// </summary>
        private enum ContextMenuKey
        {
            SelectTool = 0,
            HandTool = 1,
            ZoomTool = 2,
            Copy = 3,
            SelectAll = 4,
            DeselectAll = 5,
            Find = 6,
            Print = 7,
            ZoomIn = 8,
            ZoomOut = 9,
        }
    }

    /// <summary>
    /// Arguments for adding a visited document. Cancel starts false.
    /// </summary>
    public class VisitedDocumentAddingEventArgs : CancelEventArgs
    {
        private VisitedDocument visitedDocument;

        public VisitedDocumentAddingEventArgs(VisitedDocument visitedDocument)
            : base(false)
        {
            this.visitedDocument = visitedDocument;
        }

        public VisitedDocument VisitedDocument
        {
            get { return visitedDocument; }
        }
    }

    /// <summary>
    /// Arguments for adding a view history item. Cancel starts false.
    /// </summary>
    public class HistoryItemAddingEventArgs : CancelEventArgs
    {
        private ViewHistoryItem historyItem;

        public HistoryItemAddingEventArgs(ViewHistoryItem historyItem)
            : base(false)
        {
            this.historyItem = historyItem;
        }

        public ViewHistoryItem HistoryItem
        {
            get { return historyItem; }
        }
    }

    /// <summary>
    /// Arguments that carry user data for a visited document. UserData is writable, so handlers can
    /// replace it.
    /// </summary>
    public class SaveVisitedDocumentEventArgs : EventArgs
    {
        private object _userData;

        public SaveVisitedDocumentEventArgs(object userData)
        {
            _userData = userData;
        }

        public object UserData
        {
            get { return _userData; }
            set { _userData = value; }
        }
    }

    /// <summary>
    /// Adds a Document slot to the visited-document arguments. It starts null, and handlers fill
    /// it.
    /// </summary>
    public class LoadVisitedDocumentEventArgs : SaveVisitedDocumentEventArgs
    {
        private object _documentType;

        public LoadVisitedDocumentEventArgs(object userData)
            : base(userData)
        {
        }

        public object Document
        {
            get { return _documentType; }
            set { _documentType = value; }
        }
    }

    public class HyperlinkEventArgs : EventArgs
    {
        private C1.FenleVel.C1Hyperlink hyperlink;

        public HyperlinkEventArgs(C1.FenleVel.C1Hyperlink hyperlink)
        {
            this.hyperlink = hyperlink;
        }

        public C1.FenleVel.C1Hyperlink Hyperlink
        {
            get { return hyperlink; }
        }
    }

    public class HyperlinkJumpEventArgs : HyperlinkEventArgs
    {
        private bool _cancel;

        public HyperlinkJumpEventArgs(C1.FenleVel.C1Hyperlink hyperlink)
            : base(hyperlink)
        {
        }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
    }

    /// <summary>
    /// Copies the button, clicks, position and delta from an existing mouse event and adds the
    /// hyperlink involved.
    /// </summary>
    public class HyperlinkMouseEventArgs : MouseEventArgs
    {
        private C1.FenleVel.C1Hyperlink hyperlink;

        public HyperlinkMouseEventArgs(MouseEventArgs e, C1.FenleVel.C1Hyperlink hyperlink)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            this.hyperlink = hyperlink;
        }

        public C1.FenleVel.C1Hyperlink Hyperlink
        {
            get { return hyperlink; }
        }
    }

    /// <summary>
    /// Describes a user action on a render input object. Handled starts false, and handlers set it
    /// to true.
    /// </summary>
    public class FormsUserActionEventArgs : EventArgs
    {
        private bool _handled;
        private C1.FenleVel.UserActionEnum _userAction;
        private C1.FenleVel.InputAction _inputAction;
        private C1.FenleVel.RenderInputBase _renderObject;

        public FormsUserActionEventArgs(C1.FenleVel.RenderInputBase renderObject, C1.FenleVel.UserActionEnum userAction, C1.FenleVel.InputAction inputAction)
        {
            _userAction = userAction;
            _inputAction = inputAction;
            _renderObject = renderObject;
        }

        public C1.FenleVel.UserActionEnum UserAction
        {
            get { return _userAction; }
        }

        public C1.FenleVel.InputAction InputAction
        {
            get { return _inputAction; }
        }

        public C1.FenleVel.RenderInputBase RenderObject
        {
            get { return _renderObject; }
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }
    }

    /// <summary>
    /// Wraps a document action handler. Handled starts false, and handlers set it to true.
    /// </summary>
    public class DocumentActionEventArgs : EventArgs
    {
        private C1.FenleVel.ActionHandlerBase _actionHandler;
        private bool _handled;

        public DocumentActionEventArgs(C1.FenleVel.ActionHandlerBase actionHandler)
        {
            _actionHandler = actionHandler;
        }

        public C1.FenleVel.ActionHandlerBase ActionHandler
        {
            get { return _actionHandler; }
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }
    }
}
