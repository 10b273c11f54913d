using System;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents the event arguments for the <see cref="C1DocumentSource.FormattingPageCountChanged"/>.
    /// </summary>
    public class PagesEventArgs : EventArgs
    {
        int _firstPageIndex;
        int _pageCount;

        /// <summary>
        /// FirstPageIndex is zero-based, and the event covers pageCount pages starting there.
        /// </summary>
        internal PagesEventArgs(int firstPageIndex, int pageCount)
        {
            _firstPageIndex = firstPageIndex;
            _pageCount = pageCount;
        }

        /// <summary>
        /// Index of the page that starts, starting from zero.
        /// </summary>
        public int FirstPageIndex
        {
            get { return _firstPageIndex; }
        }

        /// <summary>
        /// The number of pages in the event
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
        }
    }

    /// <summary>
    /// Represents the event arguments for the <see cref="C1MultiDocument.Added"/> and 
    /// <see cref="C1MultiDocument.Removing"/> events.
    /// </summary>
    public class MultiDocumentItemEventArgs : EventArgs
    {
        C1MultiDocumentItem _item;

        internal MultiDocumentItemEventArgs(C1MultiDocumentItem item)
        {
            _item = item;
        }

        /// <summary>
        /// Item being added or removed.
        /// </summary>
        public C1MultiDocumentItem Item
        {
            get { return _item; }
        }

    }

    /// <summary>
    /// Represents the event arguments for the <see cref="C1MultiDocumentItem.Loaded"/> event.
    /// </summary>
    public class MultiDocumentItemLoadedEventArgs : MultiDocumentItemEventArgs
    {
        object _doc;

        /// <summary>
        /// The document is held as an object because it may be either of the two document types.
        /// </summary>
        internal MultiDocumentItemLoadedEventArgs(C1MultiDocumentItem item, object doc)
            : base(item)
        {
            _doc = doc;
        }

        /// <summary>
        /// The <see cref="C1PrintDocument"/> or <see cref="C1.Win.FlexReport.C1FlexReport"/> 
        /// associated with the item.
        /// </summary>
        public object Document
        {
            get { return _doc; }
        }
    }
}
