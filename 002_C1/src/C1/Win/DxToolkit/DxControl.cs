using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace C1.Win.DxToolkit
{
    /// <summary>
    /// A render host with a work loop: StartWork has OnDoWork called on the UI thread at each tick
    /// of the workTimer timer (for a short time slice) until it returns false, then OnRunWorkerCompleted.
    /// </summary>
    public class DxControl : DirectRenderHost
    {
        /// <summary>The work timer; others may listen to its ticks.</summary>
        internal readonly Timer workTimer = new Timer { Interval = 30 };
        /// <summary>Direct2D 1.1 and its print API are there (not with the System.Drawing renderer).</summary>
        internal bool isD2D11Available;
        private bool working;
        private int idleTicks;

        public DxControl()
        {
            workTimer.Tick += OnWorkTick;
        }

        internal void StartWork()
        {
            working = true;
            idleTicks = 0;
            workTimer.Start();
        }

        internal void CancelWork()
        {
            if (working)
            {
                working = false;
                OnRunWorkerCompleted();
            }
        }

        private void OnWorkTick(object sender, EventArgs e)
        {
            if (!working)
            {
                // A few idle ticks let the timer's other listeners see the last work done.
                if (++idleTicks > 2)
                    workTimer.Stop();
                return;
            }
            var time = Stopwatch.StartNew();
            while (working && time.ElapsedMilliseconds < 20)
            {
                if (!OnDoWork())
                {
                    working = false;
                    OnRunWorkerCompleted();
                }
            }
        }

        /// <summary>One piece of work; false when there is none left.</summary>
        protected virtual bool OnDoWork() => false;

        protected virtual void OnRunWorkerCompleted() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                working = false;
                workTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
