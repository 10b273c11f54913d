using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FenleVel
{
    /// <summary>
    /// Provides mouse-navigation between document and thumbnail view.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ThumbnailNavigator
    {
        /// <summary>
        /// lastBox is the visible-area box now drawn on the host; lastBoxTM is the exact XOR-drawn
        /// region.
        /// </summary>
        private Rectangle lastBox    = Rectangle.Empty;
        private Region    lastBoxTM  = new Region(Rectangle.Empty);
        private Point     lastClientLocation = Point.Empty;
        private Control   host;
        private NavigatorOperation opInProgress = NavigatorOperation.None;
        private Point     docDelta = Point.Empty;
        private Color     boxColor = Color.SpringGreen;
        private bool immediateZoom = false;

        private const int Ch_R = 6;     // zoom handle size
        /// <summary>
        /// Pan clamp limits start fully open, at the int range ends, and are narrowed only during a
        /// pan.
        /// </summary>
        private const int MMRight  = Int32.MaxValue;
        private const int MMTop    = Int32.MinValue;
        private const int MMLeft   = Int32.MinValue;
        private const int MMBottom = Int32.MaxValue;
        private int mmRight = MMRight;
        private int mmTop = MMTop;
        private int mmLeft = MMLeft;
        private int mmBottom = MMBottom;

        #region Enums, classes, delegates

        ///<summary>Custom operation definitions</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public enum NavigatorOperation
        {
            /// <summary>No operation / mouse passed to the control</summary>
            None = 0,
            /// <summary>Change client view where HotSpot is pointing</summary>
            Zoom = 1,
            /// <summary>Move box around showing client part</summary>
            Pan = 2,
        }

        ///<summary>Event argument contains visible area information.</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public class UpdateVisibleAreaEventArgs : EventArgs
        {
            /// <summary>The rectangle of visible area</summary>
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public Rectangle VisibleArea = Rectangle.Empty;
        }
        ///<summary>Event argument possesses all information about Pan operation.</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public class PanEventArgs : System.EventArgs
        {
            /// <summary>The current shift of the visible region</summary>
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public Point Offset = Point.Empty;
            ///<summary>Creates event arguments with Pan shift</summary>
            ///<param name="offset">The current shift of the visible region</param>
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public PanEventArgs(Point offset)
            {
                Offset = offset;
            }
        }
        ///<summary>Occurs while one gets visible region.</summary>
        ///<param name="sender">The object which raises this event.</param>
        ///<param name="e">Event argument contains visible area information.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public delegate void UpdateVisibleAreaEventHandler(object sender, UpdateVisibleAreaEventArgs e);
        ///<summary>Occurs while Pan operation is in progress.</summary>
        ///<param name="sender">The object which raises this event.</param>
        ///<param name="e">Event argument possesses all information about Pan operation.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public delegate void PanEventHandler(object sender, PanEventArgs e);
        /// <summary>Occurs while Zoom operation is in progress.</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public class ZoomEventArgs : System.EventArgs
        {
            /// <summary>The current zoom quotient</summary>
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public double ZoomQ = 1.0;
            /// <summary>Creates event arguments with zoom quotient</summary>
            /// <param name="zoomQ">Zoom quotion</param>
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public ZoomEventArgs(double zoomQ)
            {
                ZoomQ = zoomQ;
            }
        }
        /// <summary>Occurs while Zoom operation is in progress.</summary>
        /// <param name="sender">The object which raises this event.</param>
        /// <param name="e">Event argument possesses all information about Zoom operation.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public delegate void ZoomEventHandler(object sender, ZoomEventArgs e);

        #endregion  Enums, classes, delegates

        #region Handlers

        /// <summary>Retrieves visible area of client</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public UpdateVisibleAreaEventHandler UpdateVisibleArea;
        ///<summary>Zooms client area</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ZoomEventHandler Zoom;
        ///<summary>Pans visible area of client</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PanEventHandler Pan;

        #endregion Handlers

        #region Public Properties

        ///<summary>Gets type of current operation (can be None, Zoom or Pan).</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public NavigatorOperation OpInProgress { get { return opInProgress; } }
        /// <summary>Gets or sets color of visible area box.</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Color BoxColor 
        { 
            get { return boxColor; }
            set { boxColor = value; }
        }
        /// <summary>Set this property to "true" to get immediate zooming</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ImmediateZoom 
        { 
            get { return immediateZoom; }
            set { immediateZoom = value; }
        }

        #endregion Public Properties
        ///<summary>Initializes a new instance of  <see cref="ThumbnailNavigator"/> class. </summary>
        ///<param name="host">A control which navigator draws on.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThumbnailNavigator(Control host)
        {
            this.host = host;
        }
        ///<summary>Clears all internal variables.</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Clear()
        {
            lastBox = Rectangle.Empty;
            lastBoxTM.MakeEmpty();
            lastClientLocation = Point.Empty;
            opInProgress = NavigatorOperation.None;
        }
        ///<summary>Refreshes both client visible area box and zoom handle.</summary>
        ///<param name = "location">The current scroll offset of the client as
        ///a Point structure.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Refresh(Point location)
        {
            Update(GetVisibleArea(), location);
        }
        ///<summary>Updates a client locations in case of when the host is repainted.</summary>
        ///<param name = "newLocation">The current scroll offset of the client as
        ///a Point structure.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void UpdateClientLocation(Point newLocation)
        {
            // Shifts the stored box by the scroll change so it stays over the same content.
            int dx = newLocation.X - lastClientLocation.X;
            int dy = newLocation.Y - lastClientLocation.Y;
            if (dx != 0 || dy != 0)
            {
                lastBox.Offset(dx, dy);
                lastBoxTM.Translate(dx, dy);
                lastClientLocation.Offset(dx, dy);
            }
        }
        ///<summary>Redraws whole a navigator </summary>
        ///<param name="g">The <see cref="Graphics"/> object of host control. </param>
        ///<param name = "location">The current scroll offset of the client as
        ///a Point structure.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClientPaint(Graphics g, Point location)
        {
            // During a drag the box follows the mouse rather than the client's reported area, so
            // it is not reread here.
            if (opInProgress == NavigatorOperation.None)
            {
                UpdateView(GetVisibleArea(), location);
            }
            Display(g);
        }
        ///<summary>Excludes an invalidated rectangle from a zoom handle.</summary>
        ///<param name="e">An <see cref="InvalidateEventArgs"/> that contains the event
        ///data.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClientInvalidated(InvalidateEventArgs e)
        {
            // Invalidated pixels are repainted by the host, so they leave the drawn region.
            lastBoxTM.Exclude(e.InvalidRect);
        }

        #region Operations

        ///<summary>Gets navigator's operation which is under point.</summary>
        ///<param name="clientPt">A point to test.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public NavigatorOperation HitTest(Point clientPt)
        {
            // The zoom handle is tested first because it overlaps the bottom-right corner of the
            // box.
            if (PtOnZoomHandle(clientPt)) return NavigatorOperation.Zoom;
            if (PtInVisibleAreaBox(clientPt)) return NavigatorOperation.Pan;
            return NavigatorOperation.None; 
        }
        ///<summary>Starts mouse operation
        ///</summary>
        ///<param name="x">The x-coordinate of the mouse's position when operation started.</param>
        ///<param name="y">The y-coordinate of the mouse's position when operation started.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginMouseOp( int x, int y)
        {
            Point pt = new Point(x, y);
            opInProgress = HitTest(pt);
            if (opInProgress == NavigatorOperation.Pan)
            {
                docDelta = pt;
            }
            // Each new operation starts with unlimited pan bounds.
            UpdateLims();
        }
        ///<summary>Updates position of the navigation tools while operation is in progress.</summary>
        ///<param name="x">The x-coordinate of the mouse's current position.</param>
        ///<param name="y">The y-coordinate of the mouse's current position.</param>
        ///<param name="thumbnail">A rectangle of thumbnail on host control.</param>
        ///<param name="host">A control which navigator draws on.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void UpdateMouseOp( int x, int y, Rectangle thumbnail, Control host)
        {
            if (opInProgress == NavigatorOperation.None) return;
            Rectangle newVisibleArea = Rectangle.Empty;
            if (opInProgress == NavigatorOperation.Zoom)
            {
                #region Zoom
                // The width and height are kept at least 12 pixels (twice the handle size) and
                // inside the thumbnail, which prevents zero or negative sizes reaching GetMinProp.
                x = Math.Max(x, lastBox.Left + Ch_R * 2);
                x = Math.Min(x, thumbnail.Right);
                y = Math.Max(y, lastBox.Top + Ch_R * 2);
                y = Math.Min(y, thumbnail.Bottom);
                // The box grows from its fixed top-left corner to the mouse position.
                Size newSize = new Size(x - lastBox.X, y - lastBox.Y);        // new visible size
                if (ImmediateZoom)
                {
                    if (Zoom != null)
                        Zoom(this, new ZoomEventArgs(GetMinProp(GetVisibleArea().Size, newSize)));
                    newVisibleArea = GetVisibleArea();
                }
                else
                    newVisibleArea = new Rectangle(lastBox.Location, newSize);// new visible area                
                #endregion Zoom
            }
            else if (opInProgress == NavigatorOperation.Pan)
            {
                x = Math.Max(Math.Min(x, mmRight), mmLeft);
                y = Math.Max(Math.Min(y, mmBottom), mmTop);

                int dx = x - docDelta.X;
                int dy = y - docDelta.Y;
                // docDelta is moved to the mouse, so each Pan event carries only the step since
                // the last move.
                docDelta.Offset(dx, dy);                            // update shift from hotspot
                if (Pan != null) Pan(this, new PanEventArgs(new Point(dx, dy)));
                newVisibleArea = GetVisibleArea();
                // A shrinking box means the client hit a scroll edge; the mouse position on that
                // side becomes a limit so the box stops following the cursor.
                if (newVisibleArea.Width < lastBox.Width)
                {
                    if (dx < 0)
                        mmLeft = x;
                    else
                        mmRight = x;
                }
                if (newVisibleArea.Height < lastBox.Height)
                {
                    if (dy < 0)
                        mmTop = y;
                    else
                        mmBottom = y;
                }
            }
            Update(newVisibleArea, lastClientLocation);
        }
        ///<summary>Finalizes mouse operation</summary>
        ///<param name="x">The x-coordinate of the mouse's current position.</param>
        ///<param name="y">The y-coordinate of the mouse's current position.</param>
        ///<param name="cancel">Indicates if cancellation occurred.</param>
        ///<param name="host">A control which navigator draws on.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void EndMouseOp( int x, int y, bool cancel, Control host)
        {
            if (!cancel)
            {
                switch (opInProgress)
                {
                    case NavigatorOperation.Zoom:
                        if (Zoom != null && !ImmediateZoom)
                            Zoom(this, new ZoomEventArgs(GetMinProp(GetVisibleArea().Size, lastBox.Size)));
                        break;
                    case NavigatorOperation.Pan:
                        break;
                }
            }
            // The limits are reset so they do not carry over to the next operation.
            UpdateLims();
            opInProgress = NavigatorOperation.None;

            Update(GetVisibleArea(), lastClientLocation);
        }

        #endregion Operations

        #region Private Members

        #region Misc helpers

        private void UpdateLims()
        {
            mmRight = MMRight;
            mmTop = MMTop;
            mmLeft = MMLeft;
            mmBottom = MMBottom;
        }

        private static double GetMinProp(Size a, Size b)
        {
            // A zero width or height in b gives infinity or NaN; the caller's clamping keeps the
            // zoom drag from producing zero.
            double PropX = Math.Abs((double)a.Width / (double)b.Width);
            double PropY = Math.Abs((double)a.Height / (double)b.Height);         
            return Math.Min(PropX, PropY);
        }
        #endregion Misc helpers

        #region Drawing

        /// <summary>
        /// The frame is drawn by the host's item paint (ClientPaint), so the box is stored and the
        /// host (with the child window that holds the items) repainted.
        /// </summary>
        private void Update(Rectangle updatedBox, Point clientLocation)
        {
            UpdateView(updatedBox, clientLocation);
            host.Invalidate(true);
        }

        private void UpdateView(Rectangle box, Point location)
        {
            lastBox = box;
            lastClientLocation = location;
        }

        private void Display(Graphics g)
        {
            // The frame is a ring two pixels wide around the box edge, from 1 pixel outside to 1
            // pixel inside, plus the zoom handle square.
            Rectangle newBoxTMifOuter = lastBox;            // outer box
            newBoxTMifOuter.Inflate(1, 1);
            Rectangle newBoxTMifInner = lastBox;
            newBoxTMifInner.Inflate(-1, -1);
            lastBoxTM.MakeEmpty();
            lastBoxTM.Union(newBoxTMifOuter);             // updated exterior frame
            lastBoxTM.Exclude(newBoxTMifInner);           // updated interior frame
            // The handle is anchored to the outer frame, so it sits over the box's bottom-right
            // corner.
            lastBoxTM.Union(GetZoomHandlePlace(newBoxTMifOuter));  // updated zoom handle

            if (!lastBoxTM.IsEmpty(g))
                XorRegion(g, lastBoxTM, boxColor);
        }

        #endregion Drawing


        ///<summary>Helper methods for obtaining visible area</summary>
        private Rectangle GetVisibleArea()
        {
            if (UpdateVisibleArea != null)
            {
                UpdateVisibleAreaEventArgs ea = new UpdateVisibleAreaEventArgs();
                UpdateVisibleArea(this, ea);
                return ea.VisibleArea;
            }
            return Rectangle.Empty;
        }

        #region Zoom handle management

        /// <summary>
        /// A 6x6 square in the bottom-right corner inside the given rectangle.
        /// </summary>
        private Rectangle GetZoomHandlePlace(Rectangle lastBox)
        {
            return new Rectangle(
                lastBox.Right - Ch_R, lastBox.Bottom - Ch_R, Ch_R, Ch_R);
        }
        #endregion Zoom handle management

        #region Hit tests

        private bool PtOnZoomHandle(Point clientPt)
        {
            Rectangle zoomRect = GetZoomHandlePlace(lastBox);
            // The hit target is 2 pixels wider on every side than the drawn handle, making it
            // easier to grab.
            zoomRect.Inflate(2, 2);
            return zoomRect.Contains(clientPt);
        }

        private bool PtInVisibleAreaBox(Point clientPt)
        {
            return lastBox.Contains(clientPt);
        }

        #endregion Hit tests

        #region GDI

        private static void XorRegion(Graphics g, Region rgn, Color c)
        {
            nint hRegion = rgn.GetHrgn(g);
            nint hDC = g.GetHdc();
            // With R2_XORPEN, filling the same region twice with the same colour restores the
            // original pixels, which is how Removal erases.
            int oldRop2 = C1.Util.Win.Win32.SetROP2(hDC, C1.Util.Win.Win32.R2_XORPEN);
            nint hOldbrush = C1.Util.Win.Win32.CreateSolidBrush(C1.Util.Win.Win32.ColorToWin32(c));
            C1.Util.Win.Win32.FillRgn(hDC, hRegion, hOldbrush);
            // The brush, previous raster mode, DC and region handle are each released in reverse
            // order of acquisition.
            C1.Util.Win.Win32.DeleteObject(hOldbrush);
            C1.Util.Win.Win32.SetROP2(hDC, oldRop2);
            g.ReleaseHdc(hDC);
            rgn.ReleaseHrgn(hRegion);
        }

        #endregion GDI
        
        #endregion Private Members

    }
}
