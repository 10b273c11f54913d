/*
 * Tracks a text selection over the pages of a preview pane, where each page's text is a sequence
 * of layout regions treated as lines. The selection is an anchor page plus one SelectionRange per
 * page, stored in order from the anchor outward in the current direction, and GetRange turns a
 * page index into a position in that list. A mouse selection runs BeginSelectionAt, then
 * ExtendSelectionTo any number of times, then EndSelection; the word, page, fragment, select-all
 * and search calls replace the selection outright. Searching and word picking flatten a page into
 * one string with BuildText, keeping a per-character map back to region and column so that hits
 * become ranges. GetHighlightRects, GetFragments and CollectLines read a range by walking its
 * lines and cutting the first and last line at the range offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using C1.Win.FenleVel;

internal class PreviewSelection
{
    private C1.Win.FenleVel.FenleVelPane pane;

    /// <summary>
    /// Page where the selection started; -1 means no selection, which IsCollapsed treats as empty.
    /// </summary>
    private int anchorPage;

    /// <summary>
    /// One range per selected page: element 0 belongs to the anchor page, and later elements move
    /// away from it in the direction given by forward.
    /// </summary>
    private List<SelectionRange> ranges;
    /// <summary>
    /// True while a drag is being extended; ExtendSelectionTo throws without it.
    /// </summary>
    private bool selecting;
    /// <summary>
    /// Direction of the selection: forward ranges run down from the anchor and backward ones run up
    /// from it, which changes how GetRange, FirstPage and every SelectionRange accessor read the
    /// stored numbers.
    /// </summary>
    private bool forward;

    public PreviewSelection(C1.Win.FenleVel.FenleVelPane pane)
    {
        anchorPage = -1;
        ranges = new List<SelectionRange>();
        forward = true;
        this.pane = pane;
        // ranges must already exist here, because Reset clears it.
        this.Reset();
        // A document swap or a change to the page list resets the selection, since the stored page
        // and region indexes would no longer match.
        this.pane.PropertyChanged += new PropertyChangedEventHandler(this.OnPanePropertyChanged);
        this.pane.Pages.PagesChanging += new C1.Win.FenleVel.PagesChangeEventHandler(this.OnPagesChanging);
    }

    public C1.Win.FenleVel.FenleVelPane Pane
    {
        get
        {
            return pane;
        }
    }

    /// <summary>
    /// Returns one rectangle per region line the page's range covers, or an empty array for a page
    /// outside the selection. The first line is cut from the start offset to the end offset, or to
    /// its own end when more lines follow; the last line runs from column 0 to the end offset;
    /// lines between use their full bounds.
    /// </summary>
    public Rectangle[] GetHighlightRects(int pageIndex)
    {
        SelectionRange range = this.GetRange(pageIndex);
        if (range == null)
        {
            return new Rectangle[0];
        }
        Rectangle[] rects = new Rectangle[range.LineCount];
        MetafileLayout layout = pane.Pages[pageIndex].GetTextLayout(pane.DpiX, pane.DpiY);
        int firstLine = range.GetFirstLine(this.IsForward);
        int lastLine = range.GetLastLine(this.IsForward);
        int index = 0;
        for (int line = firstLine; line <= lastLine; line++)
        {
            MetafileRegion region = layout.GetRegion(line);
            if (line == firstLine)
            {
                int start = range.GetStartOffset(this.IsForward, region.LinkName.Length);
                int end = (line == lastLine ? range.GetEndOffset(this.IsForward, region.LinkName.Length) : region.LinkName.Length);
                rects[index] = region.GetColumnSpan(start, end - start);
            }
            else if (line == lastLine)
            {
                rects[index] = region.GetColumnSpan(0, range.GetEndOffset(this.IsForward, region.LinkName.Length));
            }
            else
            {
                rects[index] = region.Bounds;
            }
            // Spans and bounds are in the layout's screen space, so each one is converted to
            // metafile coordinates before it is returned.
            rects[index] = layout.ToMetafileRect(rects[index]);
            index++;
        }
        return rects;
    }

    /// <summary>
    /// Empty means no anchor, no range, a single range with no lines, or a single one-line range
    /// whose EndOffset (a length in that case) is zero, as StartAt leaves it. Two or more pages, or
    /// two or more lines, count as non-empty even if their spans hold no characters.
    /// </summary>
    public bool IsCollapsed
    {
        get
        {
            if (anchorPage == -1)
            {
                return true;
            }
            if (ranges.Count == 0)
            {
                return true;
            }
            if (ranges.Count > 1)
            {
                return false;
            }
            SelectionRange range = ranges[ranges.Count - 1];
            if (range.LineCount == 0)
            {
                return true;
            }
            if (range.LineCount > 1)
            {
                return false;
            }
            return range.EndOffset == 0;
        }
    }

    public bool IsSelecting
    {
        get
        {
            return selecting;
        }
    }

    public bool IsForward
    {
        get
        {
            return forward;
        }
    }

    /// <summary>
    /// Lowest selected page: in a backward selection the anchor is the last page, so anchor 5 with
    /// three ranges gives pages 3 to 5. After Reset this is -1.
    /// </summary>
    public int FirstPage
    {
        get
        {
            if (this.IsForward)
            {
                return anchorPage;
            }
            else
            {
                return anchorPage - ranges.Count + 1;
            }
        }
    }

    public int RangeCount
    {
        get
        {
            return ranges.Count;
        }
    }

    /// <summary>
    /// Tests pageIndex against the block FirstPage .. FirstPage + RangeCount - 1; with no ranges
    /// every page falls outside.
    /// </summary>
    public bool ContainsPage(int pageIndex)
    {
        int firstPage = this.FirstPage;
        int count = this.RangeCount;
        return pageIndex >= firstPage && pageIndex < firstPage + count;
    }

    /// <summary>
    /// Selected text of one page split into visual rows; the list is empty when the page is not
    /// selected.
    /// </summary>
    public List<string> GetPageLines(int pageIndex)
    {
        List<string> lines = new List<string>();
        this.CollectLines(lines, pageIndex);
        return lines;
    }

    /// <summary>
    /// Starts a fresh drag at a client point. When the point lies on no page the selection stays
    /// cleared and IsSelecting stays false, so a following ExtendSelectionTo throws.
    /// </summary>
    public void BeginSelectionAt(Point point)
    {
        this.Reset();
        int pageIndex;
        PointF docPoint;
        if (pane.ClientToDocument(point, out pageIndex, out docPoint))
        {
            PreviewPageBase page = pane.Pages[pageIndex];
            this.StartAt(pageIndex, page.GetTextLayout(pane.DpiX, pane.DpiY).ToScreenPoint(docPoint));
        }
    }

    /// <summary>
    /// Moves the free end of a drag to a client point and leaves the anchor in place; points that
    /// fall on no page are ignored.
    /// </summary>
    public void ExtendSelectionTo(Point point)
    {
        if (!this.IsSelecting)
        {
            throw new ArgumentException();
        }
        int pageIndex;
        PointF docPoint;
        if (pane.ClientToDocument(point, out pageIndex, out docPoint))
        {
            PreviewPageBase page = pane.Pages[pageIndex];
            this.ExtendTo(pageIndex, page.GetTextLayout(pane.DpiX, pane.DpiY).ToScreenPoint(docPoint));
        }
    }

    public void EndSelection()
    {
        if (this.IsSelecting)
        {
            selecting = false;
        }
    }

    /// <summary>
    /// Resumes extending a finished selection. When nothing is selected it instead starts a new
    /// empty selection at the top-left of page 0, which must exist; a selection still in progress
    /// is left alone.
    /// </summary>
    public void ContinueSelection()
    {
        if (!selecting)
        {
            if (this.IsCollapsed)
            {
                this.Reset();
                this.StartAt(0, Point.Empty);
                return;
            }
            selecting = true;
        }
    }

    /// <summary>
    /// Returns to the state the constructor sets up: no anchor, not selecting, forward direction
    /// and no ranges.
    /// </summary>
    public void Reset()
    {
        this.EndSelection();
        anchorPage = -1;
        selecting = false;
        forward = true;
        ranges.Clear();
    }

    /// <summary>
    /// Selects every page from page 0 forward, with one whole-page range each; an empty pane leaves
    /// the selection cleared.
    /// </summary>
    public void SelectAll()
    {
        this.Reset();
        if (pane.Pages.IsEmpty)
        {
            return;
        }
        anchorPage = 0;
        {
            SelectionRange range;
            int pageIndex = anchorPage;
            while (pageIndex <= pane.Pages.Count - 1)
            {
                range = new SelectionRange();
                range.SetWholePage(pane, pane.Pages[pageIndex]);
                ranges.Add(range);
                pageIndex++;
            }
        }
    }

    /// <summary>
    /// An empty pane returns before the index check, so any index is accepted then; otherwise an
    /// out-of-range index throws after the old selection has already been cleared.
    /// </summary>
    public void SelectPage(int pageIndex)
    {
        this.Reset();
        if (pane.Pages.IsEmpty)
        {
            return;
        }
        if (pageIndex < 0 || pageIndex >= pane.Pages.Count)
        {
            throw new IndexOutOfRangeException();
        }
        anchorPage = pageIndex;
        SelectionRange range = new SelectionRange();
        range.SetWholePage(pane, pane.Pages[pageIndex]);
        ranges.Add(range);
    }

    /// <summary>
    /// Selects the run of letters and digits under a client point and returns whether one was
    /// found. Only the visual row holding the hit region is searched, meaning the neighbours
    /// FindRowBounds groups with it, so a word split across regions on one row can be selected
    /// whole, while a separator BuildText inserts between regions ends a word.
    /// </summary>
    public bool SelectWordAt(Point point)
    {
        this.Reset();
        PointF docPoint;
        // ClientToDocument writes the page straight into anchorPage; on a miss no range is added,
        // so the selection still reads as collapsed.
        if (!pane.ClientToDocument(point, out anchorPage, out docPoint))
        {
            return false;
        }
        PreviewPageBase page = pane.Pages[anchorPage];
        MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
        Point screenPoint = layout.ToScreenPoint(docPoint);
        MetafileRegion region = layout.HitTest(screenPoint);
        int column = region.FindColumn(screenPoint);
        int line = region.OrderIndex;
        int firstLine;
        int lastLine;
        this.FindRowBounds(layout, region, out firstLine, out lastLine);
        int position;
        ArrayList locations = new ArrayList();
        // position is where the hit column lands in the row text, and locations maps each
        // character index of that text back to a region and column.
        string text = this.BuildText(page, firstLine, lastLine, line, column, out position, locations);
        int wordStart;
        int wordLength;
        this.FindWordBounds(text, position, out wordStart, out wordLength);
        if (wordLength == 0)
        {
            return false;
        }
        TextLocation first = (TextLocation)locations[wordStart];
        TextLocation last = (TextLocation)locations[wordStart + wordLength - 1];
        SelectionRange range = new SelectionRange();
        range.StartLine = first.Line;
        range.LineCount = last.Line - first.Line + 1;
        range.StartOffset = first.Offset;
        // On one line EndOffset is a length from StartOffset; otherwise it is an exclusive column
        // in the last line. A word at columns 4 to 7 gives StartOffset 4 and EndOffset 4, and one
        // ending at column 2 of the next line gives EndOffset 3.
        range.EndOffset = last.Offset + 1 - (range.LineCount == 1 ? range.StartOffset : 0);
        ranges.Add(range);
        return true;
    }

    /// <summary>
    /// Selects a hit produced by FindAll. StartPos indexes the whole page's BuildText output, so
    /// the page text is rebuilt the same way to map it back, and the page layout must be unchanged
    /// since the search.
    /// </summary>
    public void SelectFragment(C1TextFragment fragment)
    {
        this.Reset();
        PreviewPageBase page = pane.Pages[fragment.PageIdx];
        MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
        int position;
        ArrayList locations = new ArrayList();
        this.BuildText(page, 0, layout.RegionCount - 1, 0, 0, out position, locations);
        TextLocation first = (TextLocation)locations[fragment.StartPos];
        TextLocation last = (TextLocation)locations[fragment.StartPos + fragment.Text.Length - 1];
        anchorPage = fragment.PageIdx;
        SelectionRange range = new SelectionRange();
        range.StartLine = first.Line;
        range.LineCount = last.Line - first.Line + 1;
        range.StartOffset = first.Offset;
        range.EndOffset = last.Offset + 1 - (range.LineCount == 1 ? range.StartOffset : 0);
        ranges.Add(range);
    }

    /// <summary>
    /// Returns every occurrence of text on every page, in reverse page order when backward, or an
    /// empty array for an empty pane or empty text. Each page is searched as one string built from
    /// all its regions, and each hit records the text before and after it within its own region.
    /// </summary>
    public C1TextFragment[] FindAll(string text, bool matchCase, bool wholeWord, bool backward)
    {
        if (pane.Pages.IsEmpty)
        {
            return new C1TextFragment[0];
        }
        if (text.Length == 0)
        {
            return new C1TextFragment[0];
        }
        List<C1TextFragment> found = new List<C1TextFragment>();
        int startPage = (backward ? pane.Pages.Count - 1 : 0);
        int endPage = (backward ? -1 : pane.Pages.Count);
        int step = (backward ? -1 : 1);
        for (int pageIndex = startPage; pageIndex != endPage; pageIndex += step)
        {
            PreviewPageBase page = pane.Pages[pageIndex];
            MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
            int position;
            int firstLine = 0;
            int lastLine = layout.RegionCount - 1;
            ArrayList locations = new ArrayList();
            string pageText = this.BuildText(page, firstLine, lastLine, 0, 0, out position, locations);
            int[] matches = TextFinder.FindOccurrences(text, pageText, (backward ? pageText.Length - 1 : 0), pageText.Length, int.MaxValue, !backward, matchCase, wholeWord);
            foreach (int match in matches)
            {
                C1TextFragment fragment = new C1TextFragment(pageIndex, match, text.Length);
                TextLocation location = (TextLocation)locations[match];
                MetafileRegion region = layout.GetRegion(location.Line);
                // Region "Total due" with a hit for "due" at offset 6 gives Prefix "Total ", Text
                // "due" and Suffix "".
                fragment.Prefix = region.LinkName.Substring(0, location.Offset);
                // A hit that runs past the end of its region, across a separator into the next
                // region, is not reported.
                if (region.LinkName.Length >= location.Offset + text.Length)
                {
                    fragment.Text = region.LinkName.Substring(location.Offset, text.Length);
                    fragment.Suffix = region.LinkName.Substring(location.Offset + text.Length);
                    found.Add(fragment);
                }
            }
        }
        return found.ToArray();
    }

    /// <summary>
    /// Moves the selection to the next occurrence of text and returns whether one was found. With
    /// fromSelection and a non-empty selection the search begins on the anchor page next to the
    /// current selection; otherwise it begins at the first page (down) or the last page (up). Each
    /// page visited is itself selected in the search direction to get its lines, so the selection
    /// changes while searching, and a failed search ends with the selection cleared.
    /// </summary>
    public bool FindNext(string text, bool fromSelection, bool down, bool matchCase, bool wholeWord)
    {
        if (pane.Pages.IsEmpty)
        {
            return false;
        }
        if (text.Length == 0)
        {
            return false;
        }
        this.EndSelection();
        // Searching from an empty selection falls back to a search of the whole document from the
        // first or last page.
        fromSelection = fromSelection && !this.IsCollapsed;
        int startPage = (fromSelection ? anchorPage : (down ? 0 : pane.Pages.Count - 1));
        int endPage = (down ? pane.Pages.Count : -1);
        int step = (down ? 1 : -1);
        // Corners used to select a whole page: top-left and a far bottom-right point, swapped for
        // an upward search.
        Point startPoint = (down ? Point.Empty : new Point(int.MaxValue - 1, int.MaxValue - 1));
        Point endPoint = (down ? new Point(int.MaxValue - 1, int.MaxValue - 1) : Point.Empty);
        for (int pageIndex = startPage; pageIndex != endPage; pageIndex += step)
        {
            if (fromSelection && pageIndex == startPage)
            {
                // Keeps the selection's anchor and stretches it to the page end (down) or start
                // (up), so the range covers the text still to be searched.
                this.ContinueSelection();
                this.ExtendTo(pageIndex, endPoint);
            }
            else
            {
                // Every other page is selected whole, in the search direction.
                this.Reset();
                this.StartAt(pageIndex, startPoint);
                this.ExtendTo(pageIndex, endPoint);
            }
            PreviewPageBase page = pane.Pages[pageIndex];
            MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
            SelectionRange range = this.GetRange(pageIndex);
            int position;
            ArrayList locations = new ArrayList();
            int firstLine = range.GetFirstLine(this.IsForward);
            int lastLine = range.GetLastLine(this.IsForward);
            string pageText = this.BuildText(page, firstLine, lastLine, 0, 0, out position, locations);
            int[] matches;
            if (fromSelection && pageIndex == startPage)
            {
                if (down)
                {
                    int startOffset = range.GetStartOffset(this.IsForward, layout.GetRegion(firstLine).LinkName.Length);
                    // pageText begins with the selection's first line, so searching resumes one
                    // past its start offset: a selection starting at column 4 resumes at 5 and
                    // skips the current hit.
                    matches = TextFinder.FindOccurrences(text, pageText, startOffset + 1, int.MaxValue, 1, down, matchCase, wholeWord);
                }
                else
                {
                    int lastLength = layout.GetRegion(lastLine).LinkName.Length;
                    int endOffset = range.GetEndOffset(this.IsForward, lastLength);
                    // The last line fills the tail of pageText, so text length minus its length is
                    // where it begins. Adding the end offset and stepping back one starts at the
                    // last selected character: 100 characters, a 20-character last line and end
                    // offset 5 give 84.
                    matches = TextFinder.FindOccurrences(text, pageText, pageText.Length - lastLength + endOffset - 1, int.MaxValue, 1, down, matchCase, wholeWord);
                }
            }
            else if (down)
            {
                matches = TextFinder.FindOccurrences(text, pageText, 0, int.MaxValue, 1, down, matchCase, wholeWord);
            }
            else
            {
                matches = TextFinder.FindOccurrences(text, pageText, pageText.Length - 1, int.MaxValue, 1, down, matchCase, wholeWord);
            }
            int match;
            // Only a single returned hit is used; any other count is treated as no match on this
            // page.
            if (matches.Length != 1)
            {
                match = -1;
            }
            else
            {
                match = matches[0];
            }
            int matchIndex = match;
            if (matchIndex >= 0)
            {
                // Replaces the whole-page search range with the hit, built the same way as in
                // SelectWordAt.
                this.Reset();
                anchorPage = pageIndex;
                TextLocation first = (TextLocation)locations[matchIndex];
                TextLocation last = (TextLocation)locations[matchIndex + text.Length - 1];
                range = new SelectionRange();
                range.StartLine = first.Line;
                range.LineCount = last.Line - first.Line + 1;
                range.StartOffset = first.Offset;
                range.EndOffset = last.Offset + 1 - (range.LineCount == 1 ? range.StartOffset : 0);
                ranges.Add(range);
                return true;
            }
        }
        this.Reset();
        return false;
    }

    /// <summary>
    /// Maps a page to a range by its distance from the anchor in the current direction: anchor 5
    /// backward with page 3 gives index 2. Pages outside the selection give null.
    /// </summary>
    private SelectionRange GetRange(int pageIndex)
    {
        int index = (this.IsForward ? pageIndex - anchorPage : anchorPage - pageIndex);
        if (index >= 0 && index < ranges.Count)
        {
            return ranges[index];
        }
        return null;
    }

    /// <summary>
    /// Adds the anchor range as a zero-length, one-line span at the hit column, with negative
    /// columns clamped to 0, and turns on selecting. It appends without clearing, so callers reset
    /// first to keep this range at index 0.
    /// </summary>
    private void StartAt(int pageIndex, Point point)
    {
        anchorPage = pageIndex;
        MetafileRegion region = pane.Pages[anchorPage].GetTextLayout(pane.DpiX, pane.DpiY).HitTest(point);
        SelectionRange range = new SelectionRange();
        range.StartLine = region.OrderIndex;
        range.StartOffset = Math.Max(region.FindColumn(point), 0);
        range.LineCount = 1;
        range.EndOffset = 0;
        ranges.Add(range);
        selecting = true;
    }

    /// <summary>
    /// Recomputes the selection from the anchor range to the given page and layout point, first
    /// dropping every range except the anchor's, so the list must hold at least one. For another
    /// page the direction follows page order, the anchor range is stretched to the end or start of
    /// its page, and each page up to the target gets a whole-page range; the target's range is then
    /// cut at the point below.
    /// </summary>
    private void ExtendTo(int pageIndex, Point point)
    {
        ranges.RemoveRange(1, ranges.Count - 1);
        SelectionRange range;
        MetafileLayout layout;
        MetafileRegion region;
        int column;
        int comparison;
        if (pageIndex != anchorPage)
        {
            forward = pageIndex > anchorPage;
            range = this.GetRange(anchorPage);
            layout = pane.Pages[anchorPage].GetTextLayout(pane.DpiX, pane.DpiY);
            if (forward)
            {
                region = layout.GetRegion(layout.RegionCount - 1);
                // Forward: covers from the anchor line to the last region. EndOffset is a length
                // from StartOffset when that leaves one line, otherwise the last region's full
                // length.
                range.LineCount = layout.RegionCount - range.StartLine;
                range.EndOffset = region.LinkName.Length - (range.LineCount == 1 ? range.StartOffset : 0);
                for (int page = anchorPage + 1; page <= pageIndex; page++)
                {
                    range = new SelectionRange();
                    range.SetWholePage(pane, pane.Pages[page]);
                    ranges.Add(range);
                }
            }
            else
            {
                region = layout.GetRegion(0);
                range.LineCount = range.StartLine + 1;
                range.EndOffset = (range.LineCount == 1 ? range.StartOffset : region.LinkName.Length);
                for (int page = anchorPage - 1; page >= pageIndex; page--)
                {
                    range = new SelectionRange();
                    range.SetWholePageFromEnd(pane, pane.Pages[page]);
                    ranges.Add(range);
                }
            }
        }
        // On a page past the anchor this is the whole-page range just added, whose StartLine is 0
        // forward or the last line backward, so the point can only fall on that line or beyond it
        // in the selection direction.
        range = this.GetRange(pageIndex);
        layout = pane.Pages[pageIndex].GetTextLayout(pane.DpiX, pane.DpiY);
        region = layout.HitTest(point);
        column = region.FindColumn(point);
        // When FindColumn gives a negative column, comparison picks which end of the hit region to
        // snap to.
        comparison = ((IComparable)region).CompareTo(point);
        if (region.OrderIndex == range.StartLine)
        {
            if (pageIndex == anchorPage)
            {
                // On the anchor page the direction is recomputed from where the point lies
                // relative to the anchor column.
                forward = comparison < 0 || !(column < range.StartOffset);
            }
            range.LineCount = 1;
            if (column < 0)
            {
                column = (comparison < 0 ? region.LinkName.Length - 1 : -1);
            }
            if (forward)
            {
                // The forward length includes the column under the point: anchor column 3 and
                // point column 7 give EndOffset 5, covering columns 3 to 7.
                range.EndOffset = column - range.StartOffset + 1;
            }
            else
            {
                // Backward, GetStartOffset returns StartOffset - EndOffset, so the span starts at
                // column + 1 and ends before the anchor column.
                range.EndOffset = range.StartOffset - column - 1;
            }
        }
        else if (region.OrderIndex > range.StartLine)
        {
            if (pageIndex == anchorPage)
            {
                forward = true;
            }
            // Point below the anchor line: EndOffset is an exclusive end column in the hit line,
            // so column -1 selects none of it and the last column selects all of it.
            range.LineCount = region.OrderIndex - range.StartLine + 1;
            if (column < 0)
            {
                column = (comparison > 0 ? -1 : region.LinkName.Length - 1);
            }
            range.EndOffset = column + 1;
        }
        else
        {
            if (pageIndex == anchorPage)
            {
                forward = false;
            }
            // Point above the anchor line: EndOffset counts back from the line's end, so the first
            // line starts at column; 0 takes the whole line and the full length takes none of it.
            range.LineCount = range.StartLine - region.OrderIndex + 1;
            if (column < 0)
            {
                column = (comparison > 0 ? 0 : region.LinkName.Length);
            }
            range.EndOffset = region.LinkName.Length - column;
        }
    }

    /// <summary>
    /// Joins regions firstLine..lastLine into one string and fills locations with one entry per
    /// character, giving that character's region and column. A separator inserted between regions
    /// that AppendText judges apart maps to column 0 of the following region. position gets the
    /// index of targetColumn on targetLine, clamped to the last character, and is -1 when the text
    /// is empty.
    /// </summary>
    private string BuildText(PreviewPageBase page, int firstLine, int lastLine, int targetLine, int targetColumn, out int position, ArrayList locations)
    {
        position = 0;
        StringBuilder text = new StringBuilder();
        // A space here stops a separator from being added before the first region, whose bounds
        // are compared with themselves.
        string previousText = " ";
        MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
        Rectangle rowBounds = layout.GetRegion(firstLine).Bounds;
        for (int line = firstLine; line <= lastLine; line++)
        {
            MetafileRegion region = layout.GetRegion(line);
            int lineStart = text.Length;
            // An empty last region adds nothing, not even a separator.
            if (line < lastLine || region.LinkName.Length > 0)
            {
                if (this.AppendText(text, region.LinkName, region, rowBounds, previousText, '\0'))
                {
                    locations.Add(new TextLocation(line, 0));
                    lineStart++;
                }
            }
            // Adds one location per character this region appended after any separator, which
            // keeps locations the same length as text.
            for (int offset = 0; offset < text.Length - lineStart; offset++)
            {
                locations.Add(new TextLocation(line, offset));
            }
            if (line == targetLine)
            {
                position = Math.Min(lineStart + Math.Max(targetColumn, 0), text.Length - 1);
            }
            previousText = region.LinkName;
            // The row grows region by region, so AppendText can tell whether the next region
            // continues it.
            rowBounds = PreviewSelection.UnionRow(rowBounds, region.Bounds);
        }
        return text.ToString();
    }

    /// <summary>
    /// Scans left from position to the first character that is not a letter or digit, then right.
    /// If the character at position is not one, or position is -1, the length is 0. For "ab cd" at
    /// position 4 the result is start 3, length 2.
    /// </summary>
    private void FindWordBounds(string text, int position, out int start, out int length)
    {
        start = 0;
        for (int index = position; index >= 0; index--)
        {
            if (!Char.IsLetterOrDigit(text, index))
            {
                start = index + 1;
                break;
            }
        }
        if (start > position)
        {
            length = 0;
            return;
        }
        length = text.Length - start;
        for (int index = start; index < text.Length; index++)
        {
            if (!Char.IsLetterOrDigit(text, index))
            {
                length = index - start;
                return;
            }
        }
    }

    /// <summary>
    /// Widens from the given region to neighbouring region indexes that MetafileLayout.SameRow puts
    /// on its row, first backward and then forward, growing the row rectangle as it goes and
    /// stopping at the first region on another row in each direction.
    /// </summary>
    private void FindRowBounds(MetafileLayout layout, MetafileRegion region, out int firstLine, out int lastLine)
    {
        Rectangle rowBounds = region.Bounds;
        int line = firstLine = lastLine = region.OrderIndex;
        for (int index = line - 1; index >= 0; index--)
        {
            region = layout.GetRegion(index);
            if (!MetafileLayout.SameRow(region.Bounds, rowBounds))
            {
                firstLine = index + 1;
                break;
            }
            firstLine = index;
            rowBounds = PreviewSelection.UnionRow(region.Bounds, rowBounds);
        }
        for (int index = line + 1; index < layout.RegionCount; index++)
        {
            region = layout.GetRegion(index);
            if (!MetafileLayout.SameRow(rowBounds, region.Bounds))
            {
                lastLine = index - 1;
                return;
            }
            lastLine = index;
            rowBounds = PreviewSelection.UnionRow(rowBounds, region.Bounds);
        }
    }

    /// <summary>
    /// For each line of the page's range that is not a page-end region, lists the region's source
    /// index with inclusive start and end character indexes. A page outside the selection gives
    /// null rather than an empty list.
    /// </summary>
    public List<C1.FenleVel.Export.EmfTextFragment> GetFragments(int pageIndex)
    {
        SelectionRange range = this.GetRange(pageIndex);
        if (range == null)
        {
            return null;
        }
        List<C1.FenleVel.Export.EmfTextFragment> fragments = new List<C1.FenleVel.Export.EmfTextFragment>();
        MetafileLayout layout = pane.Pages[pageIndex].GetTextLayout(pane.DpiX, pane.DpiY);
        int firstLine = range.GetFirstLine(this.IsForward);
        for (int lastLine = range.GetLastLine(this.IsForward), line = firstLine; line <= lastLine; line++)
        {
            MetafileRegion region = layout.GetRegion(line);
            if (!MetafileLayout.IsPageEnd(region))
            {
                int start;
                int end;
                if (line == firstLine)
                {
                    start = range.GetStartOffset(this.IsForward, region.LinkName.Length);
                    end = line == lastLine ? range.GetEndOffset(this.IsForward, region.LinkName.Length) : region.LinkName.Length;
                }
                else if (line == lastLine)
                {
                    start = 0;
                    end = range.GetEndOffset(this.IsForward, region.LinkName.Length);
                }
                else
                {
                    start = 0;
                    end = region.LinkName.Length;
                }
                // end - 1 turns the exclusive end into the index of the last selected character.
                fragments.Add(new C1.FenleVel.Export.EmfTextFragment(region.SourceIndex, start, end - 1));
            }
        }
        return fragments;
    }

    /// <summary>
    /// Rebuilds one page's selected text as visual rows. Regions on the current row are joined,
    /// with a space where AppendText sees a gap, and a region on a new row closes the current line.
    /// The last line is added after the loop, so a selected page yields at least one string,
    /// possibly empty.
    /// </summary>
    private void CollectLines(List<string> lines, int pageIndex)
    {
        SelectionRange range = this.GetRange(pageIndex);
        if (range == null)
        {
            return;
        }
        StringBuilder lineText = new StringBuilder();
        MetafileLayout layout = pane.Pages[pageIndex].GetTextLayout(pane.DpiX, pane.DpiY);
        int firstLine = range.GetFirstLine(this.IsForward);
        int lastLine = range.GetLastLine(this.IsForward);
        string previousText = string.Empty;
        Rectangle rowBounds = Rectangle.Empty;
        string text = string.Empty;
        for (int line = firstLine; line <= lastLine; line++)
        {
            MetafileRegion region = layout.GetRegion(line);
            if (!MetafileLayout.IsPageEnd(region))
            {
                if (line == firstLine)
                {
                    int start = range.GetStartOffset(this.IsForward, region.LinkName.Length);
                    int end = (line == lastLine ? range.GetEndOffset(this.IsForward, region.LinkName.Length) : region.LinkName.Length);
                    text = region.LinkName.Substring(start, end - start);
                    rowBounds = region.Bounds;
                    // The first region is compared with its own bounds and previousText is a
                    // space, so it starts the line with no separator.
                    previousText = " ";
                }
                else if (line == lastLine)
                {
                    text = region.LinkName.Substring(0, range.GetEndOffset(this.IsForward, region.LinkName.Length));
                }
                else
                {
                    text = region.LinkName;
                }
                if (MetafileLayout.SameRow(rowBounds, region.Bounds))
                {
                    this.AppendText(lineText, text, region, rowBounds, previousText, ' ');
                    rowBounds = PreviewSelection.UnionRow(rowBounds, region.Bounds);
                }
                else
                {
                    // A new row flushes the line built so far and starts the next one with this
                    // region's text, with no separator.
                    lines.Add(lineText.ToString());
                    lineText.Remove(0, lineText.Length);
                    lineText.Append(text);
                    rowBounds = region.Bounds;
                }
                previousText = text;
            }
        }
        lines.Add(lineText.ToString());
    }

    /// <summary>
    /// Adds separator first only when neither side of the join has a space and the region is on
    /// another row or starts more than 2 units from the row's right edge; returns whether it added
    /// one.
    /// </summary>
    private bool AppendText(StringBuilder builder, string text, MetafileRegion region, Rectangle rowBounds, string previousText, char separator)
    {
        bool separated = false;
        if (!previousText.EndsWith(" ") && !text.StartsWith(" "))
        {
            if (!MetafileLayout.SameRow(rowBounds, region.Bounds) || this.HasGap(rowBounds, region.Bounds))
            {
                builder.Append(separator);
                separated = true;
            }
        }
        builder.Append(text);
        return separated;
    }

    /// <summary>
    /// Stretches the row to the new region while keeping its position: width runs from the row's
    /// left edge to the region's right edge, and height covers both. Row left 10 with region right
    /// 90 gives width 80.
    /// </summary>
    private static Rectangle UnionRow(Rectangle rowBounds, Rectangle bounds)
    {
        rowBounds.Width = Math.Abs(bounds.Right - rowBounds.Left);
        rowBounds.Height = Math.Max(bounds.Bottom, rowBounds.Bottom) - Math.Min(bounds.Top, rowBounds.Top);
        return rowBounds;
    }

    /// <summary>
    /// A distance over 2 units, in either direction, between the row's right edge and the next
    /// region's left edge counts as a gap.
    /// </summary>
    private bool HasGap(Rectangle left, Rectangle right)
    {
        return Math.Abs(left.Right - right.Left) > 2;
    }

    /// <summary>
    /// Only a change of the pane's Document property clears the selection.
    /// </summary>
    private void OnPanePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Document")
        {
            this.Reset();
        }
    }

    private void OnPagesChanging(object sender, C1.Win.FenleVel.PagesChangeEventArgs e)
    {
        this.Reset();
    }

    /// <summary>
    /// Region index and column of one character of BuildText output.
    /// </summary>
    private struct TextLocation
    {
        public int Line;
        public int Offset;

        public TextLocation(int line, int offset)
        {
            this.Line = line;
            this.Offset = offset;
        }
    }

    /// <summary>
    /// Selected part of one page, read through the direction flag. Forward: starts at StartOffset
    /// on StartLine and runs LineCount lines; EndOffset is a length from StartOffset on one line,
    /// otherwise an exclusive end column on the last line. Backward: StartLine and StartOffset are
    /// the last line and its exclusive end column; EndOffset is a length back from StartOffset on
    /// one line, otherwise it counts back from the end of the first line.
    /// </summary>
    private class SelectionRange
    {
        public int StartLine;
        public int StartOffset;
        public int LineCount;
        public int EndOffset;

        public void SetWholePage(C1.Win.FenleVel.FenleVelPane pane, C1.Win.FenleVel.PreviewPageBase page)
        {
            MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
            StartLine = 0;
            StartOffset = 0;
            LineCount = layout.RegionCount;
            EndOffset = layout.GetRegion(layout.RegionCount - 1).LinkName.Length;
        }

        /// <summary>
        /// Backward whole page anchored at the last region, with StartOffset one less than its
        /// length but not below 0; the first line starts at column 0 because lineLength - EndOffset
        /// is 0.
        /// </summary>
        public void SetWholePageFromEnd(C1.Win.FenleVel.FenleVelPane pane, C1.Win.FenleVel.PreviewPageBase page)
        {
            MetafileLayout layout = page.GetTextLayout(pane.DpiX, pane.DpiY);
            StartLine = layout.RegionCount - 1;
            StartOffset = Math.Max(layout.GetRegion(layout.RegionCount - 1).LinkName.Length - 1, 0);
            LineCount = layout.RegionCount;
            EndOffset = layout.GetRegion(0).LinkName.Length;
        }

        public int GetFirstLine(bool forward)
        {
            if (forward)
            {
                return StartLine;
            }
            return StartLine - LineCount + 1;
        }

        public int GetLastLine(bool forward)
        {
            if (forward)
            {
                return StartLine + LineCount - 1;
            }
            return StartLine;
        }

        /// <summary>
        /// Backward on one line, StartOffset 7 with EndOffset 4 gives start 3, and GetEndOffset
        /// then gives 7.
        /// </summary>
        public int GetStartOffset(bool forward, int lineLength)
        {
            if (forward)
            {
                return StartOffset;
            }
            if (LineCount != 1)
            {
                return lineLength - EndOffset;
            }
            return StartOffset - EndOffset;
        }

        /// <summary>
        /// Forward on one line, StartOffset 3 with EndOffset 5 gives end 8.
        /// </summary>
        public int GetEndOffset(bool forward, int lineLength)
        {
            if (forward)
            {
                if (LineCount != 1)
                {
                    return EndOffset;
                }
                return StartOffset + EndOffset;
            }
            return StartOffset;
        }
    }
}
