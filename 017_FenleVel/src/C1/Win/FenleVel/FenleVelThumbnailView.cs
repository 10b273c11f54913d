/*
 * Shows one ListView item per page of a connected preview pane, draws each page's thumbnail only
 * when it is needed, and can overlay a navigation rectangle that mirrors the pane's visible area.
 * Assigning PreviewPane subscribes to the pane's property and page-collection events, and those
 * events add, remove, relabel or rebuild the items. A 250 ms timer calls UpdateThumbnails, which
 * draws images only for items near the visible ones and reuses ImageList slots taken from items
 * that scrolled away. Slot 0 of the ImageList is reserved for a gray placeholder, so an ImageIndex
 * of 0 means "no image yet". Selection and the pane's StartPageIdx are kept in sync in both
 * directions, and mouse events drive a ThumbnailNavigator that pans and zooms the pane.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Util.Licensing;
using C1.Win.Themes.Shared;

namespace C1.Win.FenleVel
{
    /// <summary>
    /// Displays a list of thumbnails representing the pages of the connected preview pane. 
    /// </summary>
    [C1Description("FenleVelThumbnailView", "Displays a list of thumbnails representing the pages of the connected preview pane."), 
    DesignTimeVisible(true), ToolboxItem(true), 
    ToolboxBitmap(typeof(FenleVelThumbnailView), "FenleVelThumbnailView.png"), 
    Designer("C1.Win.Design.C1ControlDesigner")]
    public class FenleVelThumbnailView : ListView, INotifyPropertyChanged, IC1ThemeControl
    {
        /// <summary>
        /// Pane whose pages are listed; change it only through the PreviewPane setter so that event
        /// handlers are moved from the old pane to the new one.
        /// </summary>
        FenleVelPane _previewPane;
        bool _useImageAsThumbnail = false;
        /// <summary>
        /// Nesting depth of PagesChanging/PagesChanged pairs; PagesChangedHandler acts only when
        /// this drops back to zero.
        /// </summary>
        int _suspendPagesChanged = 0;
        /// <summary>
        /// Re-entrancy guard for UpdateThumbnails; InvalidateThumbnail and PagesReset also raise it
        /// so that no thumbnails are drawn while the items are being rebuilt.
        /// </summary>
        int _suspendUpdate = 0;
        /// <summary>
        /// Logical thumbnail size as set by the user (96 DPI units); the ImageList's ImageSize
        /// holds the DPI-scaled size actually used for the bitmaps.
        /// </summary>
        Size _thumbnailSize = new Size(96, 96);
        /// <summary>
        /// Backing image store for LargeImageList. Slot 0 is the placeholder, and slots 1..n are
        /// shared between items by recycling. The page_indices list runs in parallel with it: entry
        /// j holds the page index that currently owns slot j, and -1 marks a free slot or the
        /// placeholder.
        /// </summary>
        ImageList _images;

        // This thumbnail view implements the singleton hack:
        // it destroys old images as soon as a new image is added, 
        // so any given ListView item can only have one ImageIndex value
        // at any given time. This implementation will not work correctly
        // when multiple ListView's share an ImageList. The advantage of
        // this hack is that it saves a lot of memory.

        // The ImageList must be updated whenever items are added/removed.
        // Changed ImageIndex values will then be picked up automatically.

        ArrayList page_indices = new ArrayList();
        /// <summary>
        /// Polls UpdateThumbnails every 250 ms so that thumbnails which scrolled into view get
        /// drawn.
        /// </summary>
        Timer timer;

        /// <summary>
        /// Snapshot of the client rectangle, the bounds of item 0 and the item count taken after
        /// the last drawing pass; InvalidateThumbnailsIfNeeded compares against it so that timer
        /// ticks with no scroll, resize or new items do no work.
        /// </summary>
        Rectangle oldClientRect = Rectangle.Empty, oldItemsZeroRect = Rectangle.Empty;
        int oldItemsCount;
        /// <summary>
        /// Used together with the factor 256/96 to cap the DPI-scaled image size at 96 * 256 / 96 =
        /// 256 pixels per side.
        /// </summary>
        internal const int DefaultThumbnailDimension = 96;

        /// <summary>
        /// One StringFormat is shared by GetImageAndTextRect (measuring) and OnDrawItem (drawing),
        /// so the measured label rectangle matches the text that is drawn.
        /// </summary>
        StringFormat centered_sf;

        /// <summary>
        /// Null while ThumbnailNavigation is off; the ThumbnailNavigation getter simply tests this
        /// field.
        /// </summary>
        ThumbnailNavigator navigator;

        /// <summary>
        /// Abort callback handed to Image.GetThumbnailImage; because it returns false, thumbnail
        /// generation is never asked to stop.
        /// </summary>
        static System.Drawing.Image.GetThumbnailImageAbort alwaysFalse = new Image.GetThumbnailImageAbort(AlwaysFalse);

        /// <summary>
        /// Format for the label under each thumbnail, applied with the page number as its single
        /// argument in MakeLabel.
        /// </summary>
        string _pageNoFmt = DefaultPageNoFormat;
        /// <summary>
        /// Resource defaults; ShouldSerializePageNoFmt compares against DefaultPageNoFormat so that
        /// only a changed format is saved.
        /// </summary>
        private static readonly string DefaultPageNoFormat = Strings.Thumbnails.PageFmt;
        private static readonly string UnknownPageText = Strings.Thumbnails.UnknownPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenleVelThumbnailView"/> class.
        /// </summary>
        public FenleVelThumbnailView()
        {
            // The following line is critical for licensing.
            ProviderInfo.RequestLicense(typeof(FenleVelThumbnailView), this);

            // Init must run before ThumbnailNavigation is turned on, because that setter calls
            // PagesReset, which uses _images and centered_sf. The property starts out false
            // (navigator is null), so this assignment really creates the navigator and switches on
            // OwnerDraw.
            Init();
            ThumbnailNavigation = true;
            
            // when the mouse is down, the control does not always respond to resizes, paints, etc.
            timer = new Timer();
            // Each tick calls UpdateThumbnails only while the control is Visible, and the snapshot
            // check makes ticks with no changes cheap.
            timer.Interval = 250;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// The timer is stopped first so that no tick can start drawing while the control is being
        /// unbound and its images cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Tick -= new EventHandler(timer_Tick);
                    timer.Dispose();
                    timer = null;
                }
                // UnbindPreview unhooks the pane's events and clears the items and images; any
                // exception thrown here is swallowed so that base.Dispose still runs.
                try
                {
                    UnbindPreview();
                    _images.Images.Clear();
                }
                catch
                {
                    // NOP
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the centered label format and the ImageList at the default 96x96 size scaled to
        /// the screen DPI, capped at 256 pixels. For example, if ScaleToDpi returns 288x288, then x
        /// = 256 / 288 ≈ 0.889, the image size becomes (int)(288 * 0.889 + .01) = 256 and
        /// _thumbnailSize becomes 85x85. The +.01 keeps float error such as 255.999 from truncating
        /// down to 255.
        /// </summary>
        void Init()
        {
            centered_sf = new StringFormat(StringFormat.GenericDefault);
            centered_sf.FormatFlags |= StringFormatFlags.LineLimit | StringFormatFlags.NoClip;
            centered_sf.LineAlignment = StringAlignment.Center;
            centered_sf.Alignment = StringAlignment.Center;
            _images = new ImageList();
            _thumbnailSize = new Size(96, 96);
            Size is96 = Util.ScaleToDpi(_thumbnailSize);
            if (is96.Width > DefaultThumbnailDimension * 256 / 96f || is96.Height > DefaultThumbnailDimension * 256 / 96f)
            {
                float x = DefaultThumbnailDimension * 256 / 96f / Math.Max(is96.Width, is96.Height);
                is96.Width = (int)(is96.Width * x + .01);
                is96.Height = (int)(is96.Height * x + .01);
                _thumbnailSize.Width = (int)(_thumbnailSize.Width * x + .01);
                _thumbnailSize.Height = (int)(_thumbnailSize.Height * x + .01);
            }
            // The ImageList gets the scaled size while _thumbnailSize keeps the logical one.
            // HideSelection is false so that the current page stays marked when focus moves to the
            // preview pane.
            _images.ImageSize = is96;
            HideSelection = false;
            LargeImageList = _images;
        }

        /// <summary>
        /// Overrides DefaultSize, returns 128x260.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new System.Drawing.Size(128, 260);
            }
        }

        // ------------------------------------------------------------
        // PreviewPane link management

        void BindPreview()
        {
            // The order matters: events are hooked first, then the selection is aimed at the
            // pane's current page, and PagesReset creates one item per page while saving and
            // restoring that selection around the rebuild.
            if (PreviewPane == null)
                return;
            PreviewPane.PropertyChanged += new PropertyChangedEventHandler(PreviewPaneChanged);
            PreviewPane.Pages.PagesChanging += new PagesChangeEventHandler(PagesChangingHandler);
            PreviewPane.Pages.PagesChanged += new PagesChangeEventHandler(PagesChangedHandler);
            SelStartPageIdx = PreviewPane.StartPageIdx;
            PagesReset();
        }

        /// <summary>
        /// Removal with freshly created delegates works because delegates compare equal by target
        /// and method. InvalidateThumbnail(true) then empties the list and leaves only a fresh
        /// placeholder in slot 0.
        /// </summary>
        void UnbindPreview()
        {
            if (PreviewPane == null)
                return;
            PreviewPane.PropertyChanged -= new PropertyChangedEventHandler(PreviewPaneChanged);
            PreviewPane.Pages.PagesChanging -= new PagesChangeEventHandler(PagesChangingHandler);
            PreviewPane.Pages.PagesChanged -= new PagesChangeEventHandler(PagesChangedHandler);
            InvalidateThumbnail(true);
        }

        /// <summary>
        /// Reports work to do when items were added since the last snapshot, when item 0's bounds
        /// moved (which is what scrolling does), or when the client area changed. A lower item
        /// count alone does not trigger a pass.
        /// </summary>
        bool InvalidateThumbnailsIfNeeded()
        {
            return oldItemsCount < Items.Count || (
                (Items.Count == 0 ? Rectangle.Empty : Items[0].Bounds) != oldItemsZeroRect ||
                   ClientRectangle != oldClientRect);
        }

        /// <summary>
        /// Records the state that the just-finished drawing pass was based on.
        /// </summary>
        void FixInvalids()
        {
            oldClientRect = ClientRectangle;
            oldItemsZeroRect = Items.Count == 0 ? Rectangle.Empty : Items[0].Bounds;
            oldItemsCount = Items.Count;
        }

        /// <summary>
        /// Zeroing the snapshot makes the next InvalidateThumbnailsIfNeeded return true whenever
        /// there is at least one item, because oldItemsCount becomes 0.
        /// </summary>
        void UnfixInvalids()
        {
            oldItemsZeroRect = oldClientRect = Rectangle.Empty;
            oldItemsCount = 0;
        }

        void UpdateThumbnails()
        {
            // Nested calls and calls made during a rebuild return at once; the counter is
            // decremented in the finally block on every path, including the early returns.
            if (_suspendUpdate > 0)   return;
            _suspendUpdate++;

            try
            {
                if ((!InvalidateThumbnailsIfNeeded()) || PreviewPane == null || !Visible)
                    return;

                // Items and pages can differ in number while pages are changing, so every index
                // below is kept under the smaller of the two counts.
                int last_item = Math.Min(PreviewPane.Pages.Count, Items.Count);

                int first_visible = -1;
                int first_outside_from = last_item;

                int idx;
                // The first visible item is searched for near the current page first, from 24
                // before it to 36 after it. For example, with StartPageIdx 100 and 200 items,
                // items 76..135 are tested.
                int sel_idx_from_local = Math.Max(0, PreviewPane.StartPageIdx - 24);
                int sel_idx_to_local = Math.Min(last_item, PreviewPane.StartPageIdx + 36);
                for (int i = sel_idx_from_local; i < sel_idx_to_local; ++i)
                    if (ClientRectangle.IntersectsWith(Items[i].Bounds))
                    { first_visible = i; break; }
                int local_delta_idx;

                int outside_to = sel_idx_to_local;
                // If nothing in that window is visible, the items before the window are scanned
                // from 0 upward.
                if (first_visible == -1)
                {
                    sel_idx_to_local = Math.Min(last_item, sel_idx_from_local);
                    sel_idx_from_local = 0;
                    for (int i = sel_idx_from_local; i < sel_idx_to_local; ++i)
                        if (ClientRectangle.IntersectsWith(Items[i].Bounds))
                        { first_visible = i; break; }
                }

            // If still nothing is found, the items after the window are scanned backwards from the
            // last one. first_outside_from becomes one past the first visible item met, and
            // first_visible becomes one past the next invisible item below it, which brackets the
            // visible run.
            if (first_visible == -1)
            {
                sel_idx_to_local = last_item; sel_idx_from_local = outside_to;
                bool visible = false;
                for (int i = sel_idx_to_local - 1; i >= outside_to; --i)
                {
                    bool now_visible = ClientRectangle.IntersectsWith(Items[i].Bounds);
                    if (!visible)
                    {
                        if (now_visible)
                        {
                            first_outside_from = i + 1;
                            visible = true;
                        }
                    }
                    else
                    {
                        if (!now_visible)
                        {
                            first_visible = i + 1;
                            break;
                        }
                    }
                }
            }

            if (first_visible == -1)
                return;

                // Makes sure the placeholder exists in slot 0 without replacing an existing one.
                MakeNoPage(false);

                // When the backward scan did not fix the end of the visible run, the code walks
                // forward from first_visible to the first item that no longer intersects the
                // client area.
                if (first_outside_from == last_item)
                    for (int i = first_visible; i < first_outside_from; ++i)
                    {
                        ListViewItem item = Items[i];
                        if (!ClientRectangle.IntersectsWith(item.Bounds))
                        {
                            first_outside_from = i + 1;
                            break;
                        }
                    }

                // Widens the range by one run length on each side so that nearby pages are ready
                // before they scroll in. For example, visible items 10..14 (first_outside_from 15)
                // give delta 5 and a drawing range of 5..19, clamped to 0 and last_item.
                local_delta_idx = first_outside_from - first_visible;

                first_visible = Math.Max(0, first_visible - local_delta_idx);
                first_outside_from = Math.Min(last_item, first_outside_from + local_delta_idx);

                bool inited = false;
                // Only items still showing the placeholder are drawn; SuspendLayout is called
                // lazily, on the first item that actually needs an image.
                for (int i = first_visible; i < first_outside_from; ++i)
                {
                    ThumbnailItem item = Items[i] as ThumbnailItem;
                    if (item != null && !item.HasImage)
                    {
                        if (!inited)
                        {
                            inited = true;
                            SuspendLayout();
                        }

                        PreviewPageBase page = PreviewPane.Pages[i];
                        System.Drawing.Rectangle thumbRectangle;
                        // The bitmap is drawn at the ImageList slot size, and thumbRectangle
                        // receives where the page sits inside it; that rectangle is later used for
                        // navigation and the zoom ratio.
                        Image img = this.MakeThumbnail(page.GetImage(true), out thumbRectangle);
                        idx = 0;

                        // Looks for a slot (never slot 0) whose owner lies outside the drawing
                        // range, including freed slots marked -1. The old owner, if it still
                        // exists, falls back to the placeholder, and the old bitmap is disposed
                        // and replaced in place.
                        for (int j = 1; j < page_indices.Count; j++)
                        {
                            int k = (int)page_indices[j];
                            if (k >= first_outside_from || k < first_visible)
                            {
                                // The owner index can be -1 or stale after deletions, so it is
                                // range-checked before the item is touched.
                                if (k >= 0 && k < Items.Count)
                                    Items[k].ImageIndex = 0;
                                _images.Images[j].Dispose();
                                _images.Images[j] = img;
                                page_indices[j] = i;
                                idx = j;
                                break;
                            }
                        }

                        // When no slot can be reused, the ImageList grows by one and the new slot
                        // is recorded as owned by page i.
                        if (idx == 0)
                        {
                            _images.Images.Add(img);
                            page_indices.Add(i);
                            idx = _images.Images.Count - 1;
                        }
                        item.ImageIndex = idx;
                        // ThumbnailBounds is read by GetNavigationRect,
                        // MouseMoveThumbnailNavigator and GetZoomRatio.
                        item.ThumbnailBounds = thumbRectangle;
                    }
                }
                // The snapshot is taken only when something was drawn, so a pass that found
                // everything already drawn leaves it as it was.
                if (inited)
                {
                    FixInvalids();                    
                    ResumeLayout(false);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _suspendUpdate--;
            }
        }

        /// <summary>
        /// Empties the ListView, the slot ownership list and the ImageList. Because the ImageList
        /// is then empty, MakeNoPage always adds a new placeholder as slot 0 with owner -1. The
        /// raised counter makes any UpdateThumbnails call triggered meanwhile return at once.
        /// </summary>
        private void InvalidateThumbnail(bool keepNoPage)
        {
            try
            {
                _suspendUpdate++;
                this.Clear();

                page_indices.Clear();
                _images.Images.Clear();

                MakeNoPage(keepNoPage);
            }
            finally
            {
                _suspendUpdate--;
            }

        }
        /// <summary>
        /// Rebuilds everything. It remembers the selected page, clears the list, then appends one
        /// item per page through UpdatePage (its index == Items.Count branch) with drawing
        /// suspended. It then forces and runs an immediate drawing pass and restores the selection,
        /// which also scrolls it into view.
        /// </summary>
        private void PagesReset()
        {
            SuspendLayout();
            int oldIndex = SelStartPageIdx;
            InvalidateThumbnail(true);
            _suspendUpdate++;
            try
            {
                if (PreviewPane != null && PreviewPane.Pages != null)
                    for (int i = 0; i < PreviewPane.Pages.Count; ++i)
                        UpdatePage(i);
            }
            finally
            {
                _suspendUpdate--;
            }

            UnfixInvalids();

            UpdateThumbnails();

            SelStartPageIdx = oldIndex;
            ResumeLayout();
        }

        /// <summary>
        /// With an empty ImageList the placeholder is added and registered with owner -1. Otherwise
        /// keepOld true replaces slot 0 with a freshly drawn placeholder, and false leaves it
        /// untouched. MakeThumbnail(null) draws a light-gray page with letter proportions.
        /// </summary>
        private void MakeNoPage(bool keepOld)
        {
            if (_images.Images.Count > 0)
            {
                if (!keepOld)
                    return;
                if (_images.Images[0] != null)
                    _images.Images[0].Dispose();
                _images.Images[0] = MakeThumbnail(null);
            }
            else
            {
                _images.Images.Add(MakeThumbnail(null));
                page_indices.Add(-1);
            }
        }

        /// <summary>
        /// Precondition: index must not exceed Items.Count. Equal to the count appends a new item
        /// and sets its label once it belongs to the list. Below it, the item drops back to the
        /// placeholder and its slot is marked free (-1) so the next pass draws it again.
        /// </summary>
        private void UpdatePage(int index)
        {
            if (index == Items.Count)
            {
                ThumbnailItem item = new ThumbnailItem();
                Items.Add(item);
                item.UpdateText();
            }
            else
            {
                ListViewItem item = Items[index];
                int oldImgIndex = item.ImageIndex;
                item.ImageIndex = 0;
                if (oldImgIndex > 0)
                    this.page_indices[oldImgIndex] = -1;
            }
            // Makes sure the next timer tick is not skipped by the snapshot check.
            UnfixInvalids();
        }

        /// <summary>
        /// Refreshes the labels of every item from startIndex to the end, because each label is
        /// derived from the item's position; the images are not touched.
        /// </summary>
        private void InvalidateThumbnails(int startIndex)
        {
            for (int count = startIndex; count < Items.Count; ++count)
            {
                ThumbnailItem item = Items[count] as ThumbnailItem;
                if (item != null)
                    item.UpdateText();
            }
        }

        /// <summary>
        /// The page number shown comes from the document state for the item's position. Without a
        /// pane or a document, every item shows the unknown-page text.
        /// </summary>
        private string MakeLabel(int index)
        {
            if (PreviewPane != null && PreviewPane.Document != null)
                return string.Format(PageNoFmt, _previewPane.documentState.GetPageNumber(index));
            else
                return UnknownPageText;
        }

        /// <summary>
        /// Overrides OnSelectedIndexChanged to sync SelectedPage and SelectedIndex to PreviewPane.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Any drag on the frame is ended before the pane moves to another page; pressing the
            // selected page again (Mono deselects and selects it) keeps the drag.
            int newStart = SelStartPageIdx;
            // SelStartPageIdx is -1 when zero or several items are selected, and in that case the
            // pane is not moved. When the pane reports the new StartPageIdx back,
            // PreviewPaneChanged assigns the same value, which the setter ignores, so the round
            // trip stops there.
            if (newStart >= 0 && newStart != PreviewPane.StartPageIdx)
                MouseUpThumbnailNavigator(0, 0, true);

            if (newStart >= 0)        PreviewPane.StartPageIdx = newStart;

            // Repaints the navigation rectangle on the newly selected page.
            if (ThumbnailNavigation)
                InvalidateNavigation();

            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// Hidden controls skip drawing; the snapshot is not updated, so drawing resumes on the
        /// first tick after the control becomes visible.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (Visible)    UpdateThumbnails();
        }

        // ------------------------------------------------------------
        // Utility functions

        private int SelStartPageIdx
        {
            // Returns -1 unless exactly one item is selected, so a multi-selection never moves the
            // pane.
            get
            {
                if (SelectedIndices.Count != 1)
                    return -1;
                return SelectedIndices[0];
            }
            // An out-of-range or negative value leaves nothing selected. Clearing first raises
            // SelectedIndexChanged with no selection, and OnSelectedIndexChanged ignores that
            // because the index is -1. Any drag is ended before the selection moves.
            set
            {
                if (SelStartPageIdx != value)
                {
                    MouseUpThumbnailNavigator(0, 0, true);
                    SelectedIndices.Clear();
                    if (value >= 0 && value < Items.Count)
                    {
                        SelectedIndices.Add(value);
                        EnsureVisible(value);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the selection on the pane's current page, and redraws the navigation rectangle
        /// after a scroll or zoom. Redrawing is skipped while a navigator pan or zoom is in
        /// progress.
        /// </summary>
        void PreviewPaneChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "StartPageIdx":
                    SelStartPageIdx = PreviewPane.StartPageIdx;
                    break;
                case "PreviewScrollPosition":
                case "ZoomFactor":
                    if (ThumbnailNavigation && PreviewPane.StartPageIdx >= 0 && navigator.OpInProgress == ThumbnailNavigator.NavigatorOperation.None)
                        InvalidateNavigation();
                    break;
            }
        }
            

        /// <summary>
        /// Ends any drag before the page collection changes and counts the nesting level.
        /// </summary>
        void PagesChangingHandler(object sender, PagesChangeEventArgs e)
        {
            MouseUpThumbnailNavigator(0, 0, true);
            _suspendPagesChanged++;
        }

        void PagesChangedHandler(object sender, PagesChangeEventArgs e)
        {
            // Only the PagesChanged call that brings the counter back to zero is handled, and only
            // with its own arguments.
            _suspendPagesChanged--;
            if (_suspendPagesChanged > 0)
                return;

            switch (e.PagesChangeType)
            {
                // An append at the end is handled like an insert; one at any other position
                // rebuilds the whole list.
                case PagesChangeTypeEnum.PageAppended:
                    if (e.NewIndex != Items.Count)
                        goto case PagesChangeTypeEnum.Reset;
                    goto case PagesChangeTypeEnum.PageAdded;
                // The changed page loses its image and is drawn again on the next pass, and its
                // label is refreshed.
                case PagesChangeTypeEnum.PageChanged:
                    {
                        UpdatePage(e.NewIndex);
                        if (e.NewIndex >= 0 && e.NewIndex < Items.Count)
                        {
                            ThumbnailItem item = Items[e.NewIndex] as ThumbnailItem;
                            if (item != null)
                                item.UpdateText();
                        }
                        break;
                    }
                // Labels are refreshed from the insertion point on, because every later page
                // number moves up by one.
                case PagesChangeTypeEnum.PageAdded:
                    {
                        SuspendLayout();
                        Items.Insert(e.NewIndex, new ThumbnailItem());
                        InvalidateThumbnails(e.NewIndex);
                        ResumeLayout();
                        break;
                    }
                // The deleted item's slot is marked free so its bitmap can be reused, and the
                // labels after it are refreshed.
                case PagesChangeTypeEnum.PageDeleted:
                    {
                        SuspendLayout();
                        int imgIndex = Items[e.NewIndex].ImageIndex;
                        Items.RemoveAt(e.NewIndex);
                        if (imgIndex > 0)
                            page_indices[imgIndex] = -1;
                        InvalidateThumbnails(e.NewIndex);
                        ResumeLayout();
                       break;
                    }
                // Both affected positions drop their images, and labels are refreshed from the
                // lower of the two positions.
                case PagesChangeTypeEnum.PageMoved:
                    {
                        SuspendLayout();
                        UpdatePage(e.OldIndex);
                        UpdatePage(e.NewIndex);
                        InvalidateThumbnails(Math.Min(e.OldIndex, e.NewIndex));
                        ResumeLayout();
                        break;
                    }
                case PagesChangeTypeEnum.Reset:
                    PagesReset();
                    break;
            }
            // After any change, the selection is set back to the pane's current page.
            if (SelStartPageIdx != PreviewPane.StartPageIdx)
                SelStartPageIdx = PreviewPane.StartPageIdx;
        }

        /// <summary>
        /// Callback for Image.GetThumbnailImage that never requests an abort.
        /// </summary>
        static bool AlwaysFalse()
        {
            return false;
        }

        // ------------------------------------------------------------
        // Making thumbnails

        /// <summary>
        /// Makes a thumbnail from the specified image.
        /// </summary>
        /// <param name="image">Source image.</param>
        /// <param name="pageRectangleInThumb">Rectangle for page in thumbnail.</param>
        /// <returns>The resulting thumbnail.</returns>
        public Image MakeThumbnail(Image image, out Rectangle pageRectangleInThumb)
        {
            // Uses this view's UseImageAsThumbnail setting and the DPI-scaled slot size, outlined
            // with the system text pen.
            return MakeThumbnail(image, this.UseImageAsThumbnail, _images.ImageSize, SystemPens.ControlText, out pageRectangleInThumb);
        }

        /// <summary>
        /// Makes a thumbnail from the specified image.
        /// </summary>
        /// <param name="image">Source image.</param>
        /// <returns></returns>
        public Image MakeThumbnail(Image image)
        {
            // Same as the overload above; the page rectangle is discarded.
            return MakeThumbnail(image, this.UseImageAsThumbnail, _images.ImageSize, SystemPens.ControlText, out var _);
        }

        /// <summary>
        /// Makes a thumbnail from the specified image.
        /// </summary>
        /// <param name="image">Source image.</param>
        /// <param name="size">Size, in px, of the new thumbnail.</param>
        /// <param name="outlinePen">Pen used to outline the edges of the thumbnail.</param>
        /// <returns>The resulting thumbnail.</returns>
        public static Image MakeThumbnail(Image image, Size size, Pen outlinePen)
        {
            // The static form always goes through Image.GetThumbnailImage, because
            // useImageAsThumbnail is passed as false.
            return MakeThumbnail(image, false, size, outlinePen, out _);
        }

        /// <summary>
        /// Makes a thumbnail from the specified image.
        /// </summary>
        /// <param name="image">Source image.</param>
        /// <param name="useImageAsThumbnail">Whether to use the image itself as the thumbnail, or call Image.GetThumbnailImage.</param>
        /// <param name="size">Size, in px, of the new thumbnail.</param>
        /// <param name="outlinePen">Pen used to outline the edges of the thumbnail.</param>
        /// <param name="imageRectangle">Rectangle of the destination image.</param>
        /// <returns>The resulting thumbnail.</returns>
        public static Image MakeThumbnail(Image image, bool useImageAsThumbnail, Size size, Pen outlinePen, out Rectangle imageRectangle)
        {
            // The lock on the type serialises all thumbnail drawing across instances and threads.
            // The outline uses size - 1 because DrawRectangle covers width + 1 pixels. The caller
            // owns the returned bitmap, and UpdateThumbnails disposes any bitmap it replaces.
            lock (typeof(FenleVelThumbnailView))
            {
                Bitmap bitmap = new Bitmap(size.Width, size.Height);
                using (Graphics dst = Graphics.FromImage(bitmap))
                {
                    Rectangle clrIntr = new Rectangle(0, 0, size.Width - 1, size.Height - 1);
                    dst.DrawRectangle(outlinePen, clrIntr);
                    try
                    {
                        // Keeps an 8-pixel margin at 96 DPI, scaled by the bitmap's DPI. A null
                        // image is treated as an 8.5 x 11 inch page at that DPI, so the
                        // placeholder has page proportions.
                        float margin = 8 * dst.DpiX / 96;
                        SizeF srcSize = (image == null) ?
                            new SizeF(8.5f * dst.DpiX, 11f * dst.DpiY) : image.Size;

                        // Picks the smaller fit so the whole page fits inside the margin. For
                        // example, a 96x96 slot at 96 DPI leaves 88 pixels, and an 850x1100 image
                        // gives min(88/850, 88/1100) = 0.08, i.e. a 68x88 rectangle placed inside
                        // the 96x96 bitmap.
                        float scale = Math.Min((size.Width - margin) / srcSize.Width,
                            (size.Height - margin) / srcSize.Height);

                        Rectangle imgRect = DrawingUtil.CenterRect(
                            Size.Round(DrawingUtil.ZoomSize(srcSize, scale)), new Rectangle(Point.Empty, size));
                        imageRectangle = imgRect;

                        if (image != null)
                        {
                            dst.FillRectangle(Brushes.White, imgRect);
                            Image tempImage = null;
                            // Without useImageAsThumbnail, a bitmap of exactly the target size is
                            // produced first; with it, the full page image is scaled by DrawImage.
                            if (!useImageAsThumbnail)
                                tempImage = image.GetThumbnailImage(imageRectangle.Width, imageRectangle.Height,
                                alwaysFalse, IntPtr.Zero);
                            else
                                tempImage = image;
                            dst.DrawImage(tempImage, imageRectangle);
                        }
                        else
                        {
                            dst.FillRectangle(Brushes.LightGray, imgRect);
                        }

                        dst.DrawRectangle(Pens.Black, imgRect);
                    }
                    catch
                    {
                        // Any drawing failure produces a gray box crossed in red, and the page
                        // rectangle is reported as empty.
                        dst.FillRectangle(Brushes.LightGray, clrIntr.Left + 1, clrIntr.Top + 1,
                            clrIntr.Width - 1, clrIntr.Height - 1);
                        dst.DrawLine(Pens.Red, clrIntr.Left + 1, clrIntr.Top + 1, clrIntr.Right - 1, clrIntr.Bottom - 1);
                        dst.DrawLine(Pens.Red, clrIntr.Left + 1, clrIntr.Bottom - 1, clrIntr.Right - 1, clrIntr.Top + 1);
                        imageRectangle = Rectangle.Empty;
                    }
                }
                return bitmap;
            }
        }

        // ------------------------------------------------------------
        // Thumbnail navigation

        void navigator_UpdateVisibleArea(object sender, ThumbnailNavigator.UpdateVisibleAreaEventArgs e)
        {
            // Supplies the navigator with the current on-screen navigation rectangle.
            e.VisibleArea = GetNavigationRect();
        }

        void navigator_Pan(object sender, ThumbnailNavigator.PanEventArgs e)
        {           
            // Converts the drag offset from thumbnail pixels to page units by dividing by the zoom
            // ratio. With a thumbnail page 88 pixels tall for a page 1100 units tall, the ratio is
            // 0.08, so a 4-pixel drag scrolls the pane by 50 units.
            int idx = PreviewPane.StartPageIdx;
            if (idx < 0 || idx >= Items.Count)
                return;
            ThumbnailItem item = Items[idx] as ThumbnailItem;
            if (item == null)
                return;

            double actualToClient = item.GetZoomRatio(PreviewPane);
            float x = (float)(e.Offset.X / actualToClient);
            float y = (float)(e.Offset.Y / actualToClient);
            PreviewPane.ScrollPreview(x, y, false);
        }

        void navigator_Zoom(object sender, ThumbnailNavigator.ZoomEventArgs e)
        {
            // The navigator reports a relative factor, so the pane's zoom is multiplied rather
            // than replaced.
            PreviewPane.ZoomFactor *= e.ZoomQ;
        }

        /// <summary>
        /// Reproduces the layout OnDrawItem uses. The item bounds are shrunk by 1, and the
        /// slot-sized image is centered in a strip at the top. The label area below it is narrowed
        /// to the measured text width, centered, and capped at the text height + 2. For example, a
        /// 40-pixel label in a 96-pixel-wide area is offset by 28.
        /// </summary>
        void GetImageAndTextRect(int index, out Rectangle imageRect, out Rectangle textRect)
        {
            Rectangle rect = this.GetItemRect(index, ItemBoundsPortion.Entire);
            rect.Inflate(-1, -1);
            imageRect = new Rectangle(rect.Location, new Size(rect.Width, _images.ImageSize.Height));
            imageRect = DrawingUtil.CenterRect(_images.ImageSize, imageRect);

            textRect = new Rectangle(imageRect.X, imageRect.Bottom, imageRect.Width, rect.Height - imageRect.Height);
            using (Graphics g = this.CreateGraphics())
            {
                ListViewItem info = Items[index];
                Size textSize = Size.Ceiling(g.MeasureString(info.Text, info.Font, textRect.Size, centered_sf));
                textRect.Offset((textRect.Width - textSize.Width) / 2, 0);
                textRect.Width = textSize.Width;
                textRect.Height = Math.Min(textSize.Height + 2, textRect.Height);
            }
        }

        /// <summary>
        /// Passes the current page item's location, or the origin when there is no valid page, to
        /// the navigator so it can redraw.
        /// </summary>
        void InvalidateNavigation()
        {
            System.Drawing.Point location;
            int index = (PreviewPane == null) ? -1 : this.PreviewPane.StartPageIdx;
            if (index >= 0 && index < Items.Count)
                location = Items[index].Bounds.Location;
            else
                location = Point.Empty;
            navigator.Refresh(location);
        }

        /// <summary>
        /// Maps the pane's visible part of the current page into control coordinates. The result is
        /// empty when there is no page, no item or no visible area.
        /// </summary>
        Rectangle GetNavigationRect()
        {
            int index = (PreviewPane == null) ? -1 : this.PreviewPane.StartPageIdx;
            if (index < 0 || index >= Items.Count)
                return Rectangle.Empty;

            ThumbnailItem item = Items[index] as ThumbnailItem;
            if (item == null)
                return Rectangle.Empty;

            // Initial rectangle
            RectangleF rect = PreviewPane.GetPageVisibleArea(index);
            if (rect.IsEmpty)
                return Rectangle.Empty;

            // Convert to px
            rect = DrawingUtil.ZoomRect(rect, item.GetZoomRatio(this.PreviewPane));

            // More offset
            Rectangle imageRect, textRect;
            GetImageAndTextRect(index, out imageRect, out textRect);
            // The offset is first moved to the image slot, then to the page inside the thumbnail,
            // then inset by one pixel so the rectangle sits inside the black page border drawn by
            // MakeThumbnail.
            rect.Offset(imageRect.Location);
            rect.Offset(item.ThumbnailBounds.Location);
            rect.Offset(1, 1);
            rect.Width -= 1;
            rect.Height -= 1;

            return Rectangle.Round(rect);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Item positions can change during layout, so the navigator drops its cached
            // rectangle; it is restored on the next OnDrawItem.
            if (ThumbnailNavigation)
                navigator.Clear();
            base.OnLayout(levent);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // The control draws its own items only while navigation is on, which is also the only
            // time the ThumbnailNavigation setter enables OwnerDraw.
            if (!ThumbnailNavigation)
            {
                base.OnDrawItem(e);
                return;
            }

            // On every item paint, the navigator is updated with where the current page's item now
            // sits, or is cleared when the pane has no valid page.
            int index = PreviewPane.StartPageIdx;
            if (index >= 0 && index < Items.Count && Items[index] != null)
                navigator.UpdateClientLocation(Items[index].Bounds.Location);
            else
                navigator.Clear();

            e.DrawBackground();

            int i = e.ItemIndex;
            int imgIndex = Items[i].ImageIndex;
            // The image is drawn at its slot size; items that have not been drawn yet show slot 0,
            // the placeholder.
            if (imgIndex >= 0)
            {
                // Draw image and text rect
                Image img = LargeImageList.Images[imgIndex];
                Rectangle imageRect, textRect;
                GetImageAndTextRect(i, out imageRect, out textRect);
                e.Graphics.DrawImage(img, imageRect.Location);

                Color textColor;
                // A selected label gets the system highlight while the control has focus and a
                // plain control-colored fill otherwise.
                if (e.Item.Selected)
                {
                    if (this.Focused)
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, textRect);
                        textColor = SystemColors.HighlightText;
                    }
                    else
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Control, textRect);
                        textColor = this.ForeColor;
                    }
                }
                else
                {
                    textColor = this.ForeColor;
                }

                using (Brush textBrush = new SolidBrush(textColor))
                    e.Graphics.DrawString(e.Item.Text, e.Item.Font, textBrush, textRect, centered_sf);

                // Draw highlight effect for the item
                const int HighlightThicknes = 3;
                // The selection outline is a 3-pixel line around both the image and the label,
                // using GetHighlightPoints.
                if (e.Item.Selected)
                {
                    using (Pen pen = new Pen(SystemColors.Highlight, HighlightThicknes))
                    {
                        pen.EndCap = LineCap.Square;
                        e.Graphics.DrawLines(
                            pen, GetHighlightPoints(imageRect, textRect));
                    }
                }

                // Draw navigation rect
                if (i == index)
                    navigator.ClientPaint(e.Graphics, Items[i].Bounds.Location);
            }

            // Called after the custom drawing, so DrawItem subscribers draw on top of it.
            base.OnDrawItem(e);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // Lets the navigator react to the invalidated region.
            if (ThumbnailNavigation)
                this.navigator.ClientInvalidated(e);
            base.OnInvalidated(e);
        }

        /// <summary>
        /// Returns the points used to draw highlight.
        /// </summary>
        /// <param name="imageRect">Rectangle of the item thumbnail image.</param>
        /// <param name="textRect">Rectangle of the item text.</param>
        /// <returns>The points used to draw highlight for the item.</returns>
        private static Point[] GetHighlightPoints(
            Rectangle imageRect,
            Rectangle textRect)
        {
            // Nine points trace one closed outline: along the image top, down its right side, over
            // to the label's right edge, down and along the label bottom, up its left edge, back
            // to the image's left edge and up to the start. Using Right - 1 and Bottom - 1 keeps
            // the line on the last pixel inside each rectangle.
            return new Point[]
            {
                imageRect.Location,
                new Point(imageRect.Right - 1, imageRect.Top),
                new Point(imageRect.Right - 1, imageRect.Bottom - 1),
                new Point(textRect.Right - 1, imageRect.Bottom - 1),
                new Point(textRect.Right - 1, textRect.Bottom - 1),
                new Point(textRect.Left, textRect.Bottom - 1),
                new Point(textRect.Left, imageRect.Bottom - 1),
                new Point(imageRect.Left, imageRect.Bottom - 1),
                new Point(imageRect.Left, imageRect.Top)
            };
        }

        // ------------------------------------------------------------
        // User interaction

        /// <summary>
        /// Gets or sets a mouse cursor.
        /// </summary>
        public override Cursor Cursor
        {
            // The cursor is computed on every read. With no operation running, it hit-tests the
            // current mouse position (Cursor.Position here is the static screen position): a
            // resize cursor over the zoom handle and an open hand over the pan area. During an
            // operation it shows resize or a grabbing hand.
            get
            {
                if (!ThumbnailNavigation || PreviewPane == null)
                    return base.Cursor;

                switch (navigator.OpInProgress)
                {
                    case ThumbnailNavigator.NavigatorOperation.None:
                        switch (navigator.HitTest(PointToClient(Cursor.Position)))
                        {
                            case ThumbnailNavigator.NavigatorOperation.Zoom:
                                return Cursors.SizeNWSE;
                            case ThumbnailNavigator.NavigatorOperation.Pan:
                                return PreviewPane.PreviewCursors.HandHover;
                        }
                        return base.Cursor;
                    case ThumbnailNavigator.NavigatorOperation.Zoom:
                        return Cursors.SizeNWSE;
                    case ThumbnailNavigator.NavigatorOperation.Pan:
                        return PreviewPane.PreviewCursors.HandGrab;
                    default:
                        return base.Cursor;
                }
            }
            set
            {
                // Only the stored base cursor changes; the getter can still return a navigation
                // cursor instead.
                base.Cursor = value;
            }
        }

        /// <summary>
		/// Returns true if the Cursor differs from the default.
		/// </summary>
		protected bool ShouldSerializeCursor()
        {
            // Compares the stored base cursor, not the computed one, so that navigation cursors
            // are never serialised.
            return base.Cursor != Cursors.Default;
        }

        /// <summary>
        /// Overrides base.OnMouseDown to begin navigator's operation.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button starts a navigator operation. When it starts a pan, the pane's
            // history is locked and the flag records it so that OnMouseUp unlocks it exactly once.
            if (e.Button == MouseButtons.Left)
            {
                MouseDownThumbnailNavigator(e.X, e.Y);
                this.Cursor = base.Cursor;
                if (ThumbnailNavigation && navigator.OpInProgress == ThumbnailNavigator.NavigatorOperation.Pan)
                {
                    _previewPane.LockHistory();
                    _historyLocked = true;
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Overrides base.OnMouseMove to continue navigator's operation.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The navigator only reacts while an operation is in progress; see
            // MouseMoveThumbnailNavigator.
            base.OnMouseMove(e);
            MouseMoveThumbnailNavigator(e.X, e.Y);
        }

        /// <summary>
        /// Guards against re-entering OnMouseUp while an earlier call is still running.
        /// </summary>
        bool _inMouseUp;
        /// <summary>
        /// True between a pan's LockHistory in OnMouseDown and the matching UnlockHistory in
        /// OnMouseUp.
        /// </summary>
        bool _historyLocked;

        /// <summary>
        /// Overrides base.OnMouseUp to finish navigator's operation.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_inMouseUp) return;
            _inMouseUp = true;
            try
            {
                base.OnMouseUp(e);
                if (ThumbnailNavigation)
                {
                    // A left-button release passes false; any other button passes true, the value
                    // every other caller of MouseUpThumbnailNavigator uses.
                    MouseUpThumbnailNavigator(e.X, e.Y, e.Button != MouseButtons.Left);
                }
                // What mouse-down locked is unlocked, even when the pan was ended before.
                if (_historyLocked)
                {
                    _historyLocked = false;
                    _previewPane.UnlockHistory(
                        HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
                }
                this.Cursor = base.Cursor;
            }
            finally
            {
                _inMouseUp = false;
            }
        }

        /// <summary>
        /// Starts a navigator operation at the given point only when navigation is on.
        /// </summary>
        private void MouseDownThumbnailNavigator(int x, int y)
        {
            if (ThumbnailNavigation)
                navigator.BeginMouseOp(x, y);
        }

        private void MouseMoveThumbnailNavigator(int x, int y)
        {
            // Gives the navigator the current page's rectangle in control coordinates (the page
            // rectangle inside the thumbnail, offset by the slot location) so it can turn the
            // mouse movement into a pan or zoom.
            if (!ThumbnailNavigation || navigator.OpInProgress == ThumbnailNavigator.NavigatorOperation.None)
                return;

            int index = PreviewPane.StartPageIdx;
            if (index < 0 || index >= Items.Count)
                return;

            ThumbnailItem item = Items[index] as ThumbnailItem;
            if (item == null)
                return;

            Rectangle imageRect, textRect;
            GetImageAndTextRect(index, out imageRect, out textRect);
            Rectangle rect = item.ThumbnailBounds;
            rect.Offset(imageRect.Location);
            navigator.UpdateMouseOp(x, y, rect, this);
        }

        /// <summary>
        /// Ends any navigator operation; the other callers use (0, 0, true) to end a drag before
        /// the selection or the pages change.
        /// </summary>
        private void MouseUpThumbnailNavigator(int x, int y, bool doEvents)
        {
            if (ThumbnailNavigation)
                navigator.EndMouseOp(x, y, doEvents, this);
        }

        /// <summary>
        /// Occurs when a property of the outline view that is not inherited from the base class changes.
        /// </summary>
        [C1Description("FenleVelThumbnailView.PropertyChanged", "Occurs when a property of the outline view that is not inherited from the base class changes."), C1Category("PropertyChanged")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raised by the setters below only when a value actually changes.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // ------------------------------------------------------------
        // inherited properties that should be hidden
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new ListView.ListViewItemCollection Items { get { return base.Items; } }

        /// <summary>
        /// These redeclarations hide ListView settings from the designer and from IntelliSense;
        /// each one only forwards to the base property. OwnerDraw among them is switched by
        /// ThumbnailNavigation.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageList LargeImageList { get { return base.LargeImageList; } set { base.LargeImageList = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageList SmallImageList { get { return base.SmallImageList; } set { base.SmallImageList = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageList StateImageList { get { return base.StateImageList; } set { base.StateImageList = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new View View { set { base.View = value; } get { return base.View; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool HideSelection { get { return base.HideSelection; } set { base.HideSelection = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool HotTracking { get { return base.HotTracking; } set { base.HotTracking = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool LabelEdit { get { return base.LabelEdit; } set { base.LabelEdit = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool LabelWrap { get { return base.LabelWrap; } set { base.LabelWrap = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool AllowColumnReorder { get { return base.AllowColumnReorder; } set { base.AllowColumnReorder = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool AutoArrange { get { return base.AutoArrange; } set { base.AutoArrange = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool CheckBoxes { get { return base.CheckBoxes; } set { base.CheckBoxes = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ListView.ColumnHeaderCollection Columns { get { return base.Columns; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool FullRowSelect { get { return base.FullRowSelect; } set { base.FullRowSelect = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool GridLines { get { return base.GridLines; } set { base.GridLines = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ListViewGroupCollection Groups { get { return base.Groups; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ColumnHeaderStyle HeaderStyle { get { return base.HeaderStyle; } set { base.HeaderStyle = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool OwnerDraw { get { return base.OwnerDraw; } set { base.OwnerDraw = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool ShowGroups { get { return base.ShowGroups; } set { base.ShowGroups = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool ShowItemToolTips { get { return base.ShowItemToolTips; } set { base.ShowItemToolTips = value; } }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new SortOrder Sorting { get { return base.Sorting; } set { base.Sorting = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new Size TileSize { get { return base.TileSize; } set { base.TileSize = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new int VirtualListSize { get { return base.VirtualListSize; } set { base.VirtualListSize = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool VirtualMode { get { return base.VirtualMode; } set { base.VirtualMode = value; } }

        /// <summary>
        /// Gets or sets the preview pane to which this thumbnail view is connected.
        /// </summary>
        [C1Description("FenleVelThumbnailView.PreviewPane", "Gets or sets the preview pane to which this thumbnail view is connected."), C1Category("Preview"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FenleVelPane PreviewPane
        {
            get { return _previewPane; }
            // Assigning the same pane does nothing. The old pane is unbound first, which clears
            // the list, and then the new one is bound and the list rebuilt. Null leaves an empty
            // list holding only the placeholder.
            set
            {
                if (PreviewPane == value)
                    return;
                UnbindPreview();
                _previewPane = value;
                BindPreview();
                OnPropertyChanged("PreviewPane");
            }
        }
        /// <summary>
        /// Determines whether PreviewPane property should be serialized.
        /// </summary>
        /// <returns></returns>
        protected internal bool ShouldSerializePreviewPane()
        {
            // The pane is saved only when it is set and GetParentPreviewControl finds no parent
            // preview control.
            return PreviewPane != null && Util.GetParentPreviewControl(this) == null;
        }
        /// <summary>
        /// Resets the PreviewPane.
        /// </summary>
        protected internal void ResetPreviewPane()
        {
            // Goes through the setter, so the current pane is unbound.
            PreviewPane = null;
        }

        /// <summary>
        /// Gets or sets the format used to display the page number below the page thumbnail.
        /// </summary>
        [C1Description("FenleVelThumbnailView.PageNoFmt", "Gets or sets the format used to display the page number below the page thumbnail."), C1Category("Preview")]
        public string PageNoFmt
        {
            get { return _pageNoFmt; }
            // Only the labels are refreshed; the thumbnails are kept.
            set
            {
                if (_pageNoFmt == value) return;
                _pageNoFmt = value;
                InvalidateThumbnails(0);
                OnPropertyChanged("PageNoFmt");
            }
        }

        /// <summary>
        /// Determines whether PageNoFmt property should be serialized.
        /// </summary>
        protected internal bool ShouldSerializePageNoFmt()
        {
            // Only a format that differs from the resource default is saved.
            return _pageNoFmt != DefaultPageNoFormat;
        }

        /// <summary>
        /// Gets or sets a value indicating whether thumbnails should show the navigation
        /// rectangle, which can be dragged or resized using the mouse.
        /// </summary>
        [C1Description("FenleVelThumbnailView.ThumbnailNavigation", "Gets or sets a value indicating whether thumbnails should show the navigation rectangle which can be dragged or resized using the mouse."), C1Category("Preview"), DefaultValue(true)]
        public bool ThumbnailNavigation
        {
            // Navigation is on exactly when a navigator exists.
            get { return navigator != null; }
            set
            {
                if (ThumbnailNavigation == value)
                    return;

                // Enabling creates the navigator, hooks its events and turns on OwnerDraw.
                // Disabling turns OwnerDraw off, unhooks the events and drops the navigator.
                // Either way PagesReset rebuilds the items for the new drawing mode.
                if (value == true)
                {
                    navigator = new ThumbnailNavigator(this);
                    navigator.UpdateVisibleArea += new ThumbnailNavigator.UpdateVisibleAreaEventHandler(navigator_UpdateVisibleArea);
                    navigator.Pan += new ThumbnailNavigator.PanEventHandler(navigator_Pan);
                    navigator.Zoom += new ThumbnailNavigator.ZoomEventHandler(navigator_Zoom);
                    OwnerDraw = true;
                }
                else
                {
                    OwnerDraw = false;
                    navigator.UpdateVisibleArea -= new ThumbnailNavigator.UpdateVisibleAreaEventHandler(navigator_UpdateVisibleArea);
                    navigator.Pan -= new ThumbnailNavigator.PanEventHandler(navigator_Pan);
                    navigator.Zoom -= new ThumbnailNavigator.ZoomEventHandler(navigator_Zoom);
                    navigator = null;
                }

                PagesReset();
                OnPropertyChanged("ThumbnailNavigation");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page image obtained from the preview
        /// pane should be used as the thumbnail (if this property is false, Image.GetThumbnailImage is called
        /// to obtain the thumbnail).
        /// </summary>
        [C1Description("FenleVelThumbnailView.UseImageAsThumbnail", "Gets or sets a value indicating whether the page image obtained from the preview pane should be used as the thumbnail (if this property is false, Image.GetThumbnailImage is called to obtain the thumbnail)."), C1Category("Preview")]
        public bool UseImageAsThumbnail
        {
            get { return _useImageAsThumbnail; }
            // All existing bitmaps were made the other way, so the whole list is rebuilt.
            set
            {
                if (_useImageAsThumbnail == value) return;
                _useImageAsThumbnail = value;
                PagesReset();
                OnPropertyChanged("UseImageAsThumbnail");
            }
        }

        /// <summary>
        /// Gets or sets the size of page thumbnails.
        /// </summary>
        [C1Description("FenleVelThumbnailView.ThumbnailSize", "Gets or sets the size of page thumbnails."), C1Category("Preview")]
        public Size ThumbnailSize
        {
            get { return _thumbnailSize; }
            set
            {
                // The 15..256 range applies to the logical size; the scaled size is then capped at
                // 256 as in Init. For example, if 200x200 scales to 400x400, then x = 0.64, the
                // images become 256x256 and the stored size becomes 128x128, smaller than what was
                // assigned.
                if (value.Width < 15 || value.Height < 15 || value.Width > 256 || value.Height > 256)
                    throw new ArgumentOutOfRangeException("Thumbnails cannot be smaller than 15x15 or larger than 256x256 pixels.");
                Size is96 = Util.ScaleToDpi(value);
                if (is96.Width > DefaultThumbnailDimension * 256 / 96f || is96.Height > DefaultThumbnailDimension * 256 / 96f)
                {
                    float x = DefaultThumbnailDimension * 256 / 96f / Math.Max(is96.Width, is96.Height);
                    is96.Width = (int)(is96.Width * x + .01);
                    is96.Height = (int)(is96.Height * x + .01);
                    value.Width = (int)(value.Width * x + .01);
                    value.Height = (int)(value.Height * x + .01);
                }
                _thumbnailSize = value;
                _images.ImageSize = is96;
                // The rebuild recreates the placeholder and all thumbnails at the new ImageList
                // size.
                PagesReset();
                OnPropertyChanged("ThumbnailSize");
            }
        }

        /// <summary>
        /// Returns true unless the ThumbnailSize property has its default value.
        /// </summary>
        protected bool ShouldSerializeThumbnailSize()
        {
            // Compares the stored size, which may already be capped, against 96x96.
            return ThumbnailSize != new Size(96, 96);
        }

        /// <summary>
        /// Resets the ThumbnailSize property to its default value, 96x96.
        /// </summary>
        protected void ResetThumbnailSize()
        {
            // Goes through the setter, which rebuilds the list; it does nothing if the size is
            // already 96x96.
            if (ShouldSerializeThumbnailSize())
                ThumbnailSize = new Size(96, 96);
        }


        /// <summary>
        /// Returns true if the ForeColor differs from the default.
        /// </summary>
        internal bool ShouldSerializeForeColor()
        {
            // Only a ForeColor that differs from the system window text color is saved.
            return (ForeColor != SystemColors.WindowText);
        }


        /// <summary>
        /// Returns true if the BackColor differs from the default.
        /// </summary>
        internal bool ShouldSerializeBackColor()
        {
            // Only a BackColor that differs from the system window color is saved.
            return (BackColor != SystemColors.Window);
        }


        /// <summary>
        /// Puts the font and colors back to their ambient defaults when the theme is removed.
        /// </summary>
        private void ResetForBackColorChanged()
        {
            // reset all properties that could have been set to some custom value
            this.ResetFont();
            this.ResetBackColor();
            this.ResetForeColor();
        }


        /// <summary>
        /// Imports the VS theme.
        /// </summary>
        /// <param name="theme">The VS theme.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object theme)
        {
            // A null theme restores the defaults. Otherwise the font and both colors are read from
            // the theme, each with a default, and the back color is passed through ToOpaqueColor.
            if (theme == null)
            {
                //Reset if no theme set.
                ResetForBackColorChanged();
                return;
            }

            ThemeReader r = new ThemeReader(theme);
            this.Font = r.GetFont(@"FenleVel\FenleVelThumbnailView\Font", Control.DefaultFont);

            this.BackColor = FenleVelPane.ToOpaqueColor(r.GetColor(@"FenleVel\FenleVelThumbnailView\BackColor", SystemColors.Window));

            this.ForeColor = r.GetColor(@"FenleVel\FenleVelThumbnailView\ForeColor", SystemColors.WindowText);
        }

        /// <summary>
        /// A list item that also remembers where the page sits inside its thumbnail bitmap.
        /// </summary>
        class ThumbnailItem : ListViewItem
        {
            /// <summary>
            /// Stays empty until UpdateThumbnails draws this item's thumbnail.
            /// </summary>
            Rectangle thumbRect = Rectangle.Empty; // used by mouse interaction

            public ThumbnailItem()
            {
                // New items start on the placeholder slot, so HasImage is false until a drawing
                // pass assigns a real slot.
                this.ImageIndex = 0;
            }

            public void UpdateText()
            {
                // The label depends on the item's Index in the owning view; before the item is
                // added to a FenleVelThumbnailView it gets the unknown-page text, which is why
                // UpdatePage sets the text only after Items.Add.
                FenleVelThumbnailView listView = this.ListView as FenleVelThumbnailView;
                if (listView != null)
                    Text = listView.MakeLabel(Index);
                else
                    Text = UnknownPageText;
            }

            public double GetZoomRatio(FenleVelPane viewer)
            {
                // Thumbnail pixels per page unit, from the heights. For example, 88 / 1100 = 0.08;
                // it is 1.0 when there is no pane.
                return viewer == null ? 1.0 : (double)ThumbnailBounds.Height / (double)viewer.GetPageSize(ItemIndex).Height;
            }

            // used by code
            public Rectangle ThumbnailBounds
            {
                get { return thumbRect; }
                set { thumbRect = value; }
            }

            public bool HasImage
            {
                // Any slot above 0 is a drawn thumbnail; slot 0 is the placeholder.
                get { return this.ImageIndex > 0; }
            }

            /// <summary>
            /// Index in the owning list, which equals the page index because items and pages are
            /// kept in the same order.
            /// </summary>
            public int ItemIndex
            {
                get { return this.Index; }
            }
        }
    }
}
