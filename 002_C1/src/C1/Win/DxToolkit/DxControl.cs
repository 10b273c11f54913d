using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace C1.Win.DxToolkit
{
    /// <summary>
    /// A render host with a work loop: StartWork has OnDoWork called on the UI thread at each tick
    /// of the act timer (for a short time slice) until it returns false, then OnRunWorkerCompleted.
    /// </summary>
    public class DxControl : DirectRenderHost
    {
        /// <summary>act: the work timer; others may listen to its ticks.</summary>
        internal readonly Timer act = new Timer { Interval = 30 };
        /// <summary>qa: Direct2D 1.1 and its print API are there (not with the System.Drawing renderer).</summary>
        internal bool qa;
        private bool working;
        private int idleTicks;

        public DxControl()
        {
            act.Tick += OnWorkTick;
        }

        internal void StartWork()
        {
            working = true;
            idleTicks = 0;
            act.Start();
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
                    act.Stop();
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
                act.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
