/*
 * Extends C1CheckList with lookups by display text that drive selection, substring filtering that
 * hides item elements, hover styling and a custom focus rectangle. Its inner C1TreeView is the
 * first child control; in the tree's root element, child 0 is a helper element and item i maps to
 * child i + 1. Matching runs either on exact display text (FindItemFrom and the finders built on
 * it) or on a position within the text (FindContainedItemByCondition and FilterItems). The finders
 * call each other in a loop, restarting one index after the previous hit until a candidate passes
 * their own test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.TreeView;
using C1.Win.TreeView.Styles;

internal class MultiSelectList : C1CheckList {
    /// <summary>
    /// Item drawn with the Selected colors in OnApplyItemStyles; set only by SetHighlightedItem.
    /// </summary>
    private C1CheckListItem _hotItem;
    private C1TreeView _innerTreeView;
    /// <summary>
    /// Selected node under the mouse whose styles were last re-applied; cleared when the mouse
    /// moves on or leaves.
    /// </summary>
    private C1TreeNode _hoverNode;

    public MultiSelectList()
    {
      ((Control) this.TreeViewControl).Paint += new PaintEventHandler(this.TreeView_Paint);
      ((Control) this.TreeViewControl).MouseMove += new MouseEventHandler(this.TreeView_MouseMove);
      ((Control) this.TreeViewControl).MouseLeave += new EventHandler(this.TreeView_MouseLeave);
      // The tree view already exists here, since TreeViewControl reads Controls[0] created by the
      // base constructor.
      this.BorderStyle = BorderStyle.None;
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // Handlers are removed only when disposing and while child controls are still present.
      if (!disposing || ((Control) this).Controls.Count <= 0)
        return;
      ((Control) this.TreeViewControl).Paint -= new PaintEventHandler(this.TreeView_Paint);
      ((Control) this.TreeViewControl).MouseMove -= new MouseEventHandler(this.TreeView_MouseMove);
      ((Control) this.TreeViewControl).MouseLeave -= new EventHandler(this.TreeView_MouseLeave);
    }

    internal C1TreeView TreeViewControl
    {
      get
      {
        // Cached on first read; a null result is not cached, so later reads look again.
        if (this._innerTreeView == null)
          this._innerTreeView = this.Controls[0] as C1TreeView;
        return this._innerTreeView;
      }
    }

    internal void CopyStylesFrom(C1CheckList checkList)
    {
      this.BackColor = ((Control) checkList).BackColor;
      this.Font = ((Control) checkList).Font;
      this.Styles.CheckBoxColor = checkList.Styles.CheckBoxColor;
      ((CheckListItemStyles) this.Styles).Font = ((CheckListItemStyles) checkList.Styles).Font;
      ((CheckListItemStyles) this.Styles).HorizontalAlign = ((CheckListItemStyles) checkList.Styles).HorizontalAlign;
      ((CheckListItemStyles) this.Styles).VerticalAlign = ((CheckListItemStyles) checkList.Styles).VerticalAlign;
      ((CheckListItemStyles) this.Styles).WordWrap = ((CheckListItemStyles) checkList.Styles).WordWrap;
      ((ItemStyle) this.Styles.Header).BackColor = ((ItemStyle) checkList.Styles.Header).BackColor;
      this.Styles.Header.Font = checkList.Styles.Header.Font;
      ((ItemStyle) this.Styles.Header).ForeColor = ((ItemStyle) checkList.Styles.Header).ForeColor;
      this.Styles.Header.HorizontalAlign = checkList.Styles.Header.HorizontalAlign;
      this.Styles.Header.VerticalAlign = checkList.Styles.Header.VerticalAlign;
      this.Styles.Header.WordWrap = checkList.Styles.Header.WordWrap;
      // Each of the six state styles is passed to ItemStyleCopier.CopyTo with this list's style
      // first and the source list's style second.
      ItemStyleCopier.CopyTo(((CheckListItemStyles) this.Styles).Default, ((CheckListItemStyles) checkList.Styles).Default);
      ItemStyleCopier.CopyTo(((CheckListItemStyles) this.Styles).Disabled, ((CheckListItemStyles) checkList.Styles).Disabled);
      ItemStyleCopier.CopyTo(((CheckListItemStyles) this.Styles).Hot, ((CheckListItemStyles) checkList.Styles).Hot);
      ItemStyleCopier.CopyTo(((CheckListItemStyles) this.Styles).HotSelected, ((CheckListItemStyles) checkList.Styles).HotSelected);
      ItemStyleCopier.CopyTo(((CheckListItemStyles) this.Styles).Selected, ((CheckListItemStyles) checkList.Styles).Selected);
      ItemStyleCopier.CopyTo(((CheckListItemStyles) this.Styles).UnfocusedSelected, ((CheckListItemStyles) checkList.Styles).UnfocusedSelected);
    }

    internal void SelectItem(string text)
    {
      // Case-sensitive match that skips selected and disabled items, so an item that is already
      // selected stays as it is.
      C1CheckListItem item = this.FindEnabledItem(text, false);
      if (item == null)
        return;
      item.Selected = true;
    }

    internal void DeselectItem(string text)
    {
      C1CheckListItem selectedItem = this.FindSelectedItem(text, false);
      if (selectedItem == null)
        return;
      selectedItem.Selected = false;
    }

    internal void ReplaceSelection(string textRemove, string textAdd)
    {
      // The deselect and select run inside one suspended selection block, so the two changes are
      // applied together.
      this.SuspendSelection();
      this.DeselectItem(textRemove);
      this.SelectItem(textAdd);
      this.ResumeSelection();
    }

    internal void SelectItems(string[] tokens)
    {
      this.SuspendSelection();
      // Each token takes the first exact match not already taken: tokens "A","A" over items A, B,
      // A select items 0 and 2. If only one A exists, the second token matches nothing and is
      // dropped. Enabled state is not checked here.
      this.SelectedItems.Clear();
      List<C1CheckListItem> matchedItems = new List<C1CheckListItem>();
      foreach (string token in tokens)
      {
        C1CheckListItem unusedItem = this.FindUnusedItem(token, matchedItems);
        if (unusedItem != null)
          matchedItems.Add(unusedItem);
      }
      this.SelectedItems.AddRange((IEnumerable<C1CheckListItem>) matchedItems);
      this.ResumeSelection();
    }

    internal bool FilterItems(string text, C1CheckListItemCollection items, bool matchStart = false)
    {
      // An empty filter returns false without changing any element's visibility.
      if (string.IsNullOrEmpty(text))
        return false;
      int visibleCount = 0;
      C1CheckListItemCollection allItems = this.Items;
      Element rootElement = ((XView) this.TreeViewControl).Element;
      if (rootElement != null && ((ArrayList) rootElement.Children)?.Count > 1 && items != null)
      {
        ElementList children = rootElement.Children;
        for (int index = 0; index < allItems.Count; ++index)
        {
          // Text is read from this.Items but selection and enabled state from the items argument,
          // so both collections must share the same order. With text "an", items "banana" and
          // "angle" report positions 1 and 0: both are shown when matchStart is false, and only
          // "angle" is shown when it is true.
          int position = allItems[index].IndexOfText(text);
          Element child = children[index + 1];
          bool matches = position > -1 && (!matchStart || position == 0);
          bool available = !items[index].Selected && items[index].Enabled;
          child.Visible = matches && available;
          if (child.Visible)
            ++visibleCount;
        }
      }
      // True when at least one item element remains visible.
      return 0 < visibleCount;
    }

    internal C1CheckListItem FindUnselectedItem(
      string text,
      bool matchStart = false)
    {
      C1CheckListItem itemByCondition = (C1CheckListItem) null;
      do
      {
        // Restarts one past the previous hit until an unselected item contains the text, or
        // returns null when the list runs out.
        int startIndex = itemByCondition == null ? 0 : this.Items.IndexOf(itemByCondition) + 1;
        itemByCondition = this.FindContainedItemByCondition(text, matchStart, startIndex);
      }
      while (itemByCondition != null && itemByCondition.Selected);
      return itemByCondition;
    }

    internal C1CheckListItem FindEnabledItem(
      string text,
      bool ignoreCase = false)
    {
      C1CheckListItem itemByCondition = (C1CheckListItem) null;
      do
      {
        int startIndex = itemByCondition == null ? 0 : this.Items.IndexOf(itemByCondition) + 1;
        itemByCondition = this.FindItemFrom(text, startIndex, ignoreCase);
      }
      while (itemByCondition != null && (itemByCondition.Selected || !itemByCondition.Enabled));
      return itemByCondition;
    }

    internal C1CheckListItem FindSelectedItem(
      string text,
      bool ignoreCase = false)
    {
      // Searches only the selected items, so unselected items with the same text are ignored.
      return ((IEnumerable<C1CheckListItem>) this.SelectedItems).FirstOrDefault<C1CheckListItem>(x => !ignoreCase ? x.DisplayText == text : x.EqualsText(text));
    }

    internal C1CheckListItem FindUnusedItem(
      string text,
      List<C1CheckListItem> matchedItems)
    {
      C1CheckListItem itemByCondition = (C1CheckListItem) null;
      do
      {
        int startIndex = itemByCondition == null ? 0 : this.Items.IndexOf(itemByCondition) + 1;
        itemByCondition = this.FindItemFrom(text, startIndex, false);
      }
      while (itemByCondition != null && matchedItems.Contains(itemByCondition));
      return itemByCondition;
    }

    internal C1CheckListItem FindItemFrom(
      string text,
      int startIndex = 0,
      bool ignoreCase = false)
    {
      C1CheckListItemCollection items = this.Items;
      // A startIndex at or beyond Count returns null without looping.
      for (int index = startIndex; index < items.Count; ++index)
      {
        if (ignoreCase)
        {
          if (items[index].EqualsText(text))
            return items[index];
        }
        else if (items[index].DisplayText == text)
          return items[index];
      }
      return (C1CheckListItem) null;
    }

    private C1CheckListItem FindContainedItemByCondition(
      string text,
      bool matchStart = false,
      int startIndex = 0)
    {
      C1CheckListItemCollection items = this.Items;
      // Empty or null text never matches, unlike FindItemFrom.
      if (!string.IsNullOrEmpty(text))
      {
        for (int index = startIndex; index < items.Count; ++index)
        {
          int num = items[index].IndexOfText(text);
          if (num > -1 && (!matchStart || num == 0))
            return items[index];
        }
      }
      return (C1CheckListItem) null;
    }

    /// <summary>
    /// Sets highlight item in hot-tracking.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="highlight"></param>
    internal void SetHighlightedItem(C1CheckListItem item, bool highlight)
    {
      // Every item's styles are reset first, so at most one item shows the highlight; passing
      // false only clears it.
      this._hotItem = (C1CheckListItem) null;
      foreach (C1CheckListItem checkListItem in this.Items)
        checkListItem.ResetStyles();
      if (!highlight)
        return;
      // Assigned before the event is raised, because OnApplyItemStyles compares each item against
      // this field.
      this._hotItem = item;
      this.RaiseApplyItemStyles(item);
    }

    /// <summary>
    /// Raises the ApplyItemStyles event.
    /// </summary>
    /// <param name="e">Provides data for the <see cref="C1.Win.TreeView.C1CheckList.ApplyItemStyles">ApplyItemStyles</see> event.</param>
    protected override void OnApplyItemStyles(C1CheckListItemStylesEventArgs e)
    {
      if (e.Item == this._hotItem)
      {
        // The hot item takes the Selected colors before the base handler applies the rest.
        e.ItemStyles.Default.BackColor = ((CheckListItemStyles) this.Styles).Selected.BackColor;
        e.ItemStyles.Default.ForeColor = ((CheckListItemStyles) this.Styles).Selected.ForeColor;
      }
      base.OnApplyItemStyles(e);
    }

    /// <summary>
    /// Gets focused CheckListItem
    /// </summary>
    /// <returns>The <see cref="C1TreeNode"/> object that has the focus; otherwise, a null reference.</returns>
    internal C1TreeNode GetFocusedTreeNode() => this.TreeViewControl.GetFocusedNode();

    internal bool HasFocusInside
    {
      get
      {
        Element focusedElement = ((XView) this.TreeViewControl).FocusedElement;
        Element checkListElementInner = this.GetCheckListElementInner();
        // True only when the focused element lies under the inner helper element, the first child
        // of the check-list element.
        return focusedElement != null && checkListElementInner != null && focusedElement.IsChildOf(checkListElementInner);
      }
    }

    internal void FocusFirstVisibleItem()
    {
      C1CheckListItemCollection items = this.Items;
      Element element = ((XView) this.TreeViewControl).Element;
      if (element == null || !(((ArrayList) element.Children)?.Count > 1))
        return;
      ElementList children = element.Children;
      for (int index = 0; index < items.Count; ++index)
      {
        // Visibility comes from FilterItems, so after filtering this focuses the first matching
        // item.
        if (children[index + 1].Visible)
        {
          this.FocusItem(items[index]);
          break;
        }
      }
    }

    internal void FocusItem(C1CheckListItem item)
    {
      if (item == null)
        ((XView) this.TreeViewControl).Focus((Element) null);
      else
        this.Focus(item);
    }

    internal void ForwardKeyDown(KeyEventArgs e) => this.TreeViewControl.RaiseKeyDown(e);

    private void TreeView_MouseLeave(object sender, EventArgs e)
    {
      if (this._hoverNode == null)
        return;
      this.TreeViewControl.RaiseApplyNodeStyles(this._hoverNode);
      this._hoverNode = (C1TreeNode) null;
    }

    private void TreeView_MouseMove(object sender, MouseEventArgs e)
    {
      if (this._hoverNode != null)
      {
        // The previous node is restyled only while it still belongs to a collection, then
        // forgotten either way.
        if (this._hoverNode.ParentCollection != null)
          this.TreeViewControl.RaiseApplyNodeStyles(this._hoverNode);
        this._hoverNode = (C1TreeNode) null;
      }
      C1TreeNode nodeAtPoint = this.TreeViewControl.GetNodeAtPoint(e.Location);
      // Only selected nodes are tracked; hovering an unselected node leaves no hover node.
      if (nodeAtPoint == null || !nodeAtPoint.Selected)
        return;
      this.TreeViewControl.RaiseApplyNodeStyles(nodeAtPoint);
      this._hoverNode = nodeAtPoint;
    }

    private void TreeView_Paint(object sender, PaintEventArgs e) => this.DrawFocusRectangle(e);

    /// <summary>
    /// Draws the focus rectangle around the focused element.
    /// </summary>
    private void DrawFocusRectangle(PaintEventArgs e)
    {
      Element focusedElement = ((XView) this.TreeViewControl).FocusedElement;
      if (focusedElement == null || focusedElement.HostControl == null)
        return;
      Point location = focusedElement.Location;
      Element parent = focusedElement.Parent;
      // Element locations are relative to their parent, so the point is taken to screen and back
      // into the tree view's client coordinates.
      if (parent != null)
        location = ((Control) this.TreeViewControl).PointToClient(parent.PointToScreen(location));
      Point scrollPosition = ((C1.Framework.ScrollableControl) this.TreeViewControl).ScrollPosition;
      Rectangle excludedBounds = Rectangle.Empty;
      Element checkListElementInner = this.GetCheckListElementInner();
      if (checkListElementInner != null)
      {
        // Elements inside the inner helper element use no vertical scroll offset. For any other
        // element, the check-list element's bounds are clipped out so the rectangle is not drawn
        // over it.
        if (focusedElement.IsChildOf(checkListElementInner))
          scrollPosition.Y = 0;
        else
          excludedBounds = ((XView) this.TreeViewControl).GetBounds(this.GetCheckListElement());
      }
      Rectangle focusRect = new Rectangle(new Point(scrollPosition.X + location.X, scrollPosition.Y + location.Y), focusedElement.Size);
      Graphics graphics = e.Graphics;
      // The clip is saved and restored around the exclusion, so later painting in this handler
      // sees the original clip.
      using (Region clip = graphics.Clip)
      {
        graphics.ExcludeClip(excludedBounds);
        ControlPaint.DrawFocusRectangle(graphics, focusRect);
        graphics.Clip = clip;
      }
    }

    /// <summary>
    /// Returns the inner helper element for drawing focus rectangle.
    /// </summary>
    private Element GetCheckListElementInner()
    {
      ElementList children = this.GetCheckListElement()?.Children;
      // Returns null when either level has no children.
      return children != null && ((ArrayList) children).Count > 0 ? children[0] : (Element) null;
    }

    /// <summary>
    /// Returns the helper element containing children for checkboxes and text elements of the individual CheckListItems.
    /// </summary>
    private Element GetCheckListElement()
    {
      ElementList children = ((XView) this.TreeViewControl).Element?.Children;
      return children != null && ((ArrayList) children).Count > 0 ? children[0] : (Element) null;
    }
}
