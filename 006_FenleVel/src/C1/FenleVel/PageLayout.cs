using System;

namespace C1.FenleVel
{
    #region Event Args classes
    // base class of PageConfigureEventArgs
    public class PageEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null if the event is raised without a page; this class never checks it.
        /// </summary>
        private C1.FenleVel.C1Page _page;

        /// <summary>
        /// Create when C1PrintDocument generates new page.
        /// </summary>
        internal PageEventArgs(C1.FenleVel.C1Page page)
        {
            _page = page;
        }

        /// <summary>
        /// Current page object.
        /// </summary>
        public C1.FenleVel.C1Page Page
        {
            get
            {
                return _page;
            }
        }
    }

    /// <summary>
    /// Event Args for page configuration events.
    /// </summary>
    public class PageConfigureEventArgs : C1.FenleVel.PageEventArgs
    {
        private C1.FenleVel.PageLayout _pageLayout;

        /// <summary>
        /// Internal so that only the document raises configuration events; handlers read and
        /// replace the layout through the public property.
        /// </summary>
        internal PageConfigureEventArgs(
            C1.FenleVel.C1Page page, C1.FenleVel.PageLayout pageLayout) : base(page)
        {
            _pageLayout = pageLayout;
        }

        /// <summary>
        /// Page layout for this page.
        /// </summary>
        public C1.FenleVel.PageLayout PageLayout
        {
            get
            {
                return _pageLayout;
            }
            // Handlers may assign a different layout, and the raising code reads it back after the
            // event, so this setter is how a page gets its layout changed.
            set
            {
                _pageLayout = value;
            }
        }
    }
    /// <summary>
    /// Carries the input render object whose value changed; the reference is kept as passed.
    /// </summary>
    public class InputValueChangedEventArgs : EventArgs
    {
        private RenderInputBase _renderObject;

        public InputValueChangedEventArgs(RenderInputBase renderObject)
        {
            this._renderObject = renderObject;
        }

        public RenderInputBase RenderObject
        {
            get { return _renderObject; }
        }
    }
    #endregion
}
