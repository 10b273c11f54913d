// Stand-in for the C1.Win long-operation progress event (shared library): the arguments a long
// operation (document generation, serialization, printing) reports its progress with.
using System;

namespace C1.Win
{
    /// <summary>
    /// Progress of a long operation: the completed fraction (0 to 1), whether it may be cancelled,
    /// and the handler's request to cancel it.
    /// </summary>
    public class LongOperationEventArgs : EventArgs
    {
        public LongOperationEventArgs(double complete) : this(complete, false)
        {
        }

        public LongOperationEventArgs(double complete, bool canCancel)
        {
            Complete = complete;
            CanCancel = canCancel;
        }

        public double Complete { get; private set; }

        public bool CanCancel { get; private set; }

        public bool Cancel { get; set; }
    }

    public delegate void LongOperationEventHandler(object sender, LongOperationEventArgs e);
}
