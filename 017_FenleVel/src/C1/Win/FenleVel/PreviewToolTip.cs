using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using Strings = C1.Win.FenleVel.Strings;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// PreviewToolTip shows delayed tooltips for objects of a control, the objects being identified by tags.
	/// </summary>
    [ToolboxItem(false)]
	public class PreviewToolTip : ToolTip
	{
        #region Private stuff

        private Control host = null;      // control that displays the tooltips
        private System.Windows.Forms.Timer timer = null; // to generate show tooltip requests
        private Point lastPoint = Point.Empty; // point that was used to generate tooltip
        private Hashtable hash = new Hashtable(); // hashtable with current active tooltips
        private Size tooltipSize = Size.Empty; // measured tooltip size

        #region ToolTipRequested event

        /// <summary>
        /// The handler fills the passed hashtable with tag-to-text pairs; only non-empty string
        /// values are ever shown.
        /// </summary>
        internal delegate void ToolTipRequestHandler(object sender, ToolTipRequestEventArgs e);
        internal event ToolTipRequestHandler ToolTipRequested
        {
            // Adding or removing a handler rebuilds the table at once, so the tooltip set always
            // reflects the current subscribers.
            add
            {
                _getToolTips += value;
                RequestToolTips();
            }
            remove
            {
                _getToolTips -= value;
                RequestToolTips();
            }
        }
        private ToolTipRequestHandler _getToolTips;
        internal class ToolTipRequestEventArgs : EventArgs
        {
            private Hashtable _tooltips;
            public ToolTipRequestEventArgs(Hashtable tooltips)
            {
                _tooltips = tooltips;
            }
            public System.Collections.Hashtable ToolTips { get { return _tooltips; } }
        }

        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="PreviewToolTip"/> class for the specified control.
        /// </summary>
        /// <param name="box">The control that displays the tooltips.</param>
        internal PreviewToolTip(Control box)
        {
            host = box;
            // Runs with the tooltip active by default and no timer yet, so this creates the timer
            // and loads the tooltips.
            OnActiveChanged();
        }

        #region Public interface

        /// <summary>
        /// Gets or sets a value indicating whether the tooltip is currently active.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool Active 
        { 
            get { return IsActivated; }
            set { IsActivated = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tooltip is currently active.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsActivated
        {
            get { return base.Active; }
            set
            {
                base.Active = value;
                OnActiveChanged();
            }
        }

        #endregion

        #region Tooltip handling

        /// <summary>
        /// Shows the ToolTip for passed object (associates the tooltip with the timer's Tag).
        /// </summary>
        /// <param name="tag">Tag associated with the object that provides the tooltip.</param>
        internal void ShowForTag(object tag)
        {
            // Inactive means the timer is null, so returning here keeps the code below from
            // dereferencing it.
            if (!IsActivated) return;

            // refresh current tooltip container
            Point pt = Cursor.Position;
            bool restart = false;
            // A cursor move restarts the delay, so the tooltip appears only after the cursor rests
            // for the full interval.
            if (lastPoint != pt)               // different position
            {
                timer.Stop();
                lastPoint = pt;
                restart = true;
            }
            // Equals rather than reference comparison, so boxed or recreated tags that compare
            // equal keep the running delay.
            if (timer.Tag == null || !timer.Tag.Equals(tag))    // different object
            {
                base.Hide(host);
                // A Windows Forms timer rejects an interval of zero, so an InitialDelay of 0 is
                // raised to 1 ms.
                timer.Interval = Math.Max(1, InitialDelay);
                timer.Tag = tag;
                restart = true;
            }
            if (restart) timer.Start();
        }

        /// <summary>
        /// Updates tooltips database.
        /// </summary>
        internal void RequestToolTips()
        {
            // Cleared first so that tags dropped by subscribers do not keep stale text.
            hash.Clear();
            if (_getToolTips != null)
            {
                _getToolTips(this, new ToolTipRequestEventArgs(hash));
            }
        }


        /// <summary>
        /// Measures by showing the text and cancelling it in the Popup event, which reports the
        /// size before anything is drawn; returns Size.Empty if no popup occurs.
        /// </summary>
        internal Size MeasureToolTip(string text)
        {
            tooltipSize = Size.Empty;
            Popup += new PopupEventHandler(PopupHandler);
            Show(text, host);
            return tooltipSize;
        }
        // processes preview tooltip
        private void PopupHandler(object sender, PopupEventArgs e)
        {
            // Only the first popup after a measure request is captured and cancelled; the handler
            // then detaches itself so later real tooltips show normally.
            if (tooltipSize == Size.Empty)
            {
                tooltipSize = e.ToolTipSize;
                Popup -= new PopupEventHandler(PopupHandler);
                e.Cancel = true;
            }
        }

        private void OnActiveChanged()
        {
            // nothing to do if the state didn't change
            if (IsActivated == (timer != null)) return;

            if (IsActivated)
            {
                RemoveAll();        // remove all tooltips that might be left
                RequestToolTips();   // update hashtable
                timer = new Timer();   // create the timer
                timer.Tick += new EventHandler(TimerHandler);
            }
            else
            {
                base.Hide(host);      // hide additionally
                RemoveAll();
                hash.Clear();
                // The handler is detached before disposing so a pending tick cannot reach a null
                // timer.
                timer.Tick -= new EventHandler(TimerHandler);
                timer.Dispose();
                timer = null;
            }
        }

        // processes timer's event and shows the tooltip
        private void TimerHandler(object sender, EventArgs e)
        {
            try
            {
                // One-shot: the timer is stopped on every tick and restarted only by ShowForTag.
                timer.Stop();
                Point pt = Cursor.Position;
                // Shows only if the cursor is still where the delay began, as movement means the
                // user has passed over the object.
                if (pt == lastPoint)          // cursor didn't move, show tooltip
                {
                    string tip = hash[timer.Tag] as string;
                    if (tip != null && tip.Length > 0)
                    {
                        Point pthotspot = host.PointToClient(pt);  // get relative position
                        Size sz = host.Cursor.Size;
                        if (sz.IsEmpty) sz = SystemInformation.CursorSize; // Mono gives 0x0
                        // Offsets by half the cursor size so the tooltip is not covered by the
                        // cursor; for a 32x32 cursor the tip moves 16 pixels right and down.
                        pthotspot.Offset(sz.Width / 2, sz.Height / 2); // add cursor size for better view of tooltip
                        Show(tip, host, pthotspot, AutoPopDelay);
                    }
                }
            }
            catch { }
        }

        #endregion
    }

}
