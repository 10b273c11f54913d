/*
 * Builds the group panel that sits above a FlexGrid: a row of elements, one per grouped field, or
 * a single placeholder text when nothing is grouped. GroupPanelContainer listens to a
 * GroupPanelModel and rebuilds its children from the model's group descriptions whenever groups
 * change, then sizes itself and its host control during layout. Each GroupItem forwards its mouse
 * down, move and up to the container, which re-raises them as GroupPressed, GroupDragged and
 * GroupReleased with the field name. While a drag is flagged through SetDragging, FindDropIndex
 * maps the mouse position to an insertion index and Render draws a thin marker at the matching
 * gap. All styles come from the active theme of the shared GroupPanelTheme.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using C1.Win.FlexGrid;
using C1.Framework;

//-------------------------------------------------------------
#region -- GroupItem

internal class GroupItem : RowPanel
{
	/// <summary>
	/// Set on mouse down and cleared on mouse up, so moves that happen while the button is held
	/// keep the item drawn as pressed.
	/// </summary>
	bool _btnMouseDown = false;
	GroupCaptionElement _lblName;
	ClearButtonElement _btnClear;
	/// <summary>
	/// Theme shared with the container; the item reads its styles from this theme's active theme
	/// each time ApplyStyle runs.
	/// </summary>
	GroupPanelTheme _clv;

	/// <summary>
	/// Same as the full constructor with the clear button shown.
	/// </summary>
	public GroupItem(string name, string fieldName, GroupPanelTheme theme) :
		this(name, fieldName, true, theme)
	{
	}

	/// <summary>
	/// The caption and clear button are added before ApplyStyle runs, because ApplyStyle also
	/// updates the button and needs it to exist.
	/// </summary>
	public GroupItem(string name, string fieldName, bool showClearButton, GroupPanelTheme theme) : base() {

		this.HitTestable = true;
		this.PropertyName = fieldName;
		this._clv = theme;

		this._lblName = new GroupCaptionElement(name);
		this.Children.Add(_lblName);

		this._btnClear = new ClearButtonElement(this._clv);
		this.Children.Add(_btnClear);

		this.ShowClearButton = showClearButton;

		this.ApplyStyle();
	}

	/// <summary>
	/// Asks the owning container to remove this field from the model's groups, and does nothing
	/// while the item has no container parent; the visible items change only when the model raises
	/// GroupsChanged.
	/// </summary>
	public void NotifyParent() {
		if (_cont != null)
			_cont.RemoveGroupRow(this);
	}

	/// <summary>
	/// Field name the item stands for; the container looks it up in the model, and every mouse
	/// event carries it.
	/// </summary>
	public string PropertyName {
		get;
		private set;
	}

	/// <summary>
	/// Write-only; toggles only the clear button's visibility.
	/// </summary>
	public bool ShowClearButton {
		set {
			this._btnClear.Visible = value;
		}
	}

	public string Caption {
		get { return _lblName.Text; }
		set { _lblName.Text = value; }
	}

	/// <summary>
	/// Falls back to the default IconsStyle while the item is not inside a container; otherwise
	/// reads the grid's icon style through it.
	/// </summary>
	public IconsStyle GroupIconsStyle {
		get {
			if (_cont == null)
				return default(IconsStyle);
			
			return _cont.GroupIconsStyle;
		}
	}

	/// <summary>
	/// Marks the item pressed and reports the press to the container, which raises GroupPressed;
	/// skipped when detached.
	/// </summary>
	public override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		this.IsPressed = true;
		_btnMouseDown = true;

		if (_cont != null)
			_cont.RaiseGroupMouseDown(this.PropertyName);
	}

	public override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		// The pressed look is kept only while a press that started on this item is held; plain
		// hovering does not set it. The move is reported either way so the container can raise
		// GroupDragged.
		if (_btnMouseDown)
		{
			this.IsPressed = true;
		}

		if (_cont != null)
			_cont.RaiseGroupMouseMove(this.PropertyName);
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		// Both pressed flags are cleared before the release is reported.
		this.IsPressed = false;
		_btnMouseDown = false;

		if (_cont != null)
			_cont.RaiseGroupMouseUp(this.PropertyName);
	}

	public void ApplyStyle() {
		// Takes the theme's Group style by name, then lets the clear button refresh its own style.
		this.Style = this.GroupPanelStyles.GetStyle(this.GroupPanelStyles.Group.Name);
		_btnClear.UpdateStyle();
	}


	/// <summary>
	/// Null when the item is not a direct child of a GroupPanelContainer, which turns every
	/// container call in this class into a no-op.
	/// </summary>
	GroupPanelContainer _cont {
		get {
			return (this.Parent as GroupPanelContainer);
		}
	}


	/// <summary>
	/// Callers dereference this without a check, so the active theme must be a GroupPanelStyles
	/// whenever styles are applied.
	/// </summary>
	GroupPanelStyles GroupPanelStyles {
		get { return (_clv.ActiveTheme as GroupPanelStyles); }
	}
}

#endregion

//-------------------------------------------------------------
#region -- GroupPanelContainer

internal class GroupPanelContainer : RowPanel, IDisposable
{

	/// <summary>
	/// Width in pixels of the drop marker that Render draws between items.
	/// </summary>
	private const int DROP_INDICATOR_WIDTH = 2;


	GroupPanelModel _ctrlCore;
	/// <summary>
	/// Remembers ClearBorders so RefreshStyles can clear the borders again after it swaps in a
	/// fresh style from the theme.
	/// </summary>
	bool _bordersCleared;
	/// <summary>
	/// Set through SetDragging; Render draws the drop marker only while it is true.
	/// </summary>
	bool _isDragging;
	GroupPanelTheme _clv;

	public event GroupMouseEventHandler GroupPressed;
	public event GroupMouseEventHandler GroupDragged;
	public event GroupMouseEventHandler GroupReleased;

	public GroupPanelContainer(GroupPanelModel core, GroupPanelTheme theme) {
		_ctrlCore = core;
		_clv = theme;

		_ctrlCore.GroupsChanged += GroupPanelChanged;
		_ctrlCore.PropertyChanged += OnPropertyChanged;
		//---------------------------------------
		this.HitTestable = true;
		// Builds the initial children with no group descriptions, which leaves only the
		// placeholder element until the model raises GroupsChanged.
		this.SetBaseAreas();
		this.RefreshStyles();
	}

	private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// nameof yields the bare member names, so the cases match "ShowGroupPanel", "Text" and
		// "GridIconsStyle"; any other property change is ignored.
		switch (e.PropertyName)
		{
			case nameof(_ctrlCore.ShowGroupPanel):
				// The model's ShowGroupPanel value drives the clear buttons' visibility, both here
				// and when items are created in SetBaseAreas.
				ShowHideClearButton(_ctrlCore.ShowGroupPanel);
				break;
			case nameof(_ctrlCore.Text):
				SetTextForDefaultGroupArea(_ctrlCore.Text);
				break;
			case nameof(_ctrlCore.GridIconsStyle):
				RefreshStyles();
				break;
		}            
	}

	private void GroupPanelChanged(object sender, GroupsChangedEventArgs e) {
		SetBaseAreas(e.GroupDescriptions);
	}

	/// <summary>
	/// Rebuilds all children from scratch: one GroupItem per description whose Group flag is set,
	/// in array order. When none qualify, including for null or empty input, a single
	/// EmptyStateElement with the model's Text is added, so afterwards the panel always has at
	/// least one child and holds either only group items or only the placeholder.
	/// </summary>
	private void SetBaseAreas(GroupDescription[] groupDesc = null)
	{
		this.Children.Clear();

		if (groupDesc != null && groupDesc.Length > 0)
		{
			foreach(GroupDescription gd in groupDesc)
			{
				if (gd.Group)
				{
					// Assumes the model's Grid implements IFlexDataGrid, which supplies the
					// caption shown for the field.
					string name = (_ctrlCore.Grid as IFlexDataGrid).GetFieldCaption(gd.PropertyName);
					this.Children.Add(new GroupItem(name, gd.PropertyName, _ctrlCore.ShowGroupPanel, _clv));
				}
			}
		}

		if (this.Children.Count == 0)
			this.Children.Add(new EmptyStateElement(_ctrlCore.Text, _clv));

		this.RefreshStyles();
	}

	private void ShowHideClearButton(bool val)
	{
		foreach (var child in this.Children)
		{
			var baseArea = child as GroupItem;
			if (baseArea != null) 
				baseArea.ShowClearButton = val;	
		}
	}

	private void SetTextForDefaultGroupArea(string val)
	{
		// Indexing the first child relies on SetBaseAreas always leaving one; the text changes
		// only while that child is the placeholder.
		var panelArea = this.Children[0] as EmptyStateElement;
		if (panelArea != null)
			panelArea.Text = val;
	}

	/// <summary>
	/// Only removes the field from the model; a field the model does not find (index -1) is
	/// ignored.
	/// </summary>
	public void RemoveGroupRow(GroupItem item)
	{
		if (this.Children != null)
		{
			int index = _ctrlCore.FindGroupIndex(item.PropertyName);
			if (index > -1)
				_ctrlCore.RemoveGroupAt(index);
		}
	}

	public override void Layout(Graphics g)
	{
		// Does work only when the panel is dirty: lays out the children, measures them, resizes,
		// aligns and clears the dirty flag.
		if (this.IsDirty)
		{
			this.LayoutChildren(g);
			Size size = this.ComputeSize();
			Control host = this.HostControl.Parent;
			// An auto-sized host is resized to fit the content, and the panel's own Size is left
			// unchanged in this branch.
			if (host.AutoSize)
			{
				host.Size = size;
			}
			else
			{
				// Otherwise the panel grows to at least fill the host's inner area. Example: host
				// 300 wide, DeflateWidth gives 290, and a FixedSingle border of 1 pixel per side
				// leaves 288; content 244 wide becomes 288, while content 320 wide stays 320.
				XView view = this.HostControl as XView;
				if (view != null)
				{
					int width = this.Style.DeflateWidth(host.Width);
					int height = this.Style.DeflateHeight(host.Height);
					System.Windows.Forms.BorderStyle borderStyle = view.BorderStyle;
					if (borderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
					{
						width -= SystemInformation.BorderSize.Width * 2;
						height -= SystemInformation.BorderSize.Height * 2;
					}
					else if (borderStyle == System.Windows.Forms.BorderStyle.Fixed3D)
					{
						width -= SystemInformation.Border3DSize.Width * 2;
						height -= SystemInformation.Border3DSize.Height * 2;
					}
					size.Width = Math.Max(size.Width, width);
					size.Height = Math.Max(size.Height, height);
				}
				this.Size = size;
			}
			this.AlignChildren(g);
			this.SetDirty(false);
		}
	}

	/// <summary>
	/// Sums the child widths plus the last child's right margin. Heights follow the staircase from
	/// AlignChildren: the first group item counts fully, each later one adds half its height, and
	/// the last adds its bottom margin; a placeholder counts its height and bottom margin. Example:
	/// three items 80 by 20 whose last margins are 4 give 244 by 44 (20 + 10 + 10 + 4), before the
	/// panel's own margins and padding are added.
	/// </summary>
	internal Size ComputeSize() {
		ElementList	children	 = this.Children;			
		int	numberOfChildren = children.Count;
		int widthTotal = 0;
		int heightTotal = 0;
		for	(int i = 0; i < numberOfChildren; i++)
		{
			Element child = children[i];
			Rectangle bounds = child.Bounds;				
			Thickness margins = new Thickness();
			if (child.Style != null)
			{
				margins = child.Style.Margins;
			}
			widthTotal += bounds.Width;
			if (i == numberOfChildren - 1) 
				widthTotal += margins.Right;

			if (children[i] is GroupItem) {
				if (i == 0)
					heightTotal += bounds.Height;
				else
					heightTotal += bounds.Height / 2;
				if (i == numberOfChildren - 1) 
					heightTotal += margins.Bottom;
			}
			else {
				heightTotal += bounds.Height + margins.Bottom;
			}				
		}

		if (this.Style != null)
		{
			widthTotal += this.Style.Margins.Width + this.Style.Padding.Width;
			heightTotal += this.Style.Margins.Height + this.Style.Padding.Height;
		}
                        
		return new Size(widthTotal, heightTotal);
	}


	/// <summary>
	/// Read by each GroupItem through its parent.
	/// </summary>
	internal IconsStyle GroupIconsStyle
	{
		get
		{
			return this._ctrlCore.GridIconsStyle;
		}
	}

	#region IDisposable Members

	/// <summary>
	/// Unhooks both model events, so the model no longer keeps this container reachable or calls
	/// into it.
	/// </summary>
	public void Dispose() {
		if (_ctrlCore != null) {
			_ctrlCore.GroupsChanged -= GroupPanelChanged;
			_ctrlCore.PropertyChanged -= OnPropertyChanged;
		}
	}

	#endregion

	#region -- Calculate Drop Position


	/// <summary>
	/// This method uses the current mouse position to calculate where the dragged column should be dropped.
	/// </summary>
	/// <returns>The zero based index in the group list where the dragged column will be dropped.</returns>
	public int FindDropIndex() {
		// Compares the mouse X with the midpoint of each child's content area (bounds less
		// margins): before the first midpoint gives 0, past the last gives the child count, and
		// between two neighbours' midpoints gives the later one's index. In right-to-left mode
		// "before" means to the right. Example, left to right with contents at 10..90 and
		// 100..180: the midpoints are 50 and 140, so X 30 gives 0, X 100 gives 1 and X 160 gives
		// 2.
		Point mp = this.PointToClient(Control.MousePosition);

		ElementList	children = this.Children;
		Point offset = Point.Empty;

		// Child bounds are shifted by the view's scroll position before they are compared with the
		// mouse point.
		if (this.HostControl is XView view)
			offset = view.ScrollPosition;

		int	numberOfChildren = children.Count;

		//if we have at least one child.
		if (numberOfChildren > 0) {

			//handle first drop
			Element child = children[0];
			Rectangle cb = child.Bounds;
			cb = new Rectangle(cb.Left + offset.X, cb.Top + offset.Y, cb.Width, cb.Height);

			Thickness margin = new Thickness(); 
			if (child.Style != null) 
				margin = child.Style.Margins; 

			// A panel holding only the placeholder has no items, so any position returns 0 before
			// the midpoint tests.
			int	cbBoundsX = cb.X + margin.Left;

			//If we only have the "Drag a Column here to group area" text we do a quick check.
			if (child != null &&
				children[0] is EmptyStateElement)
				return 0;

			// Content width excludes both margins, so the midpoint sits at the centre of the
			// visible item.
			int childs_width = cb.Width - margin.Width;

			if (child != null &&
				((this.RightToLeft && cbBoundsX + (childs_width / 2) <= mp.X) ||
				(!this.RightToLeft && mp.X <= cbBoundsX + (childs_width / 2))))
				return 0;
			//--

			//handle last drop
			child = children[numberOfChildren - 1];
			Rectangle lb = child.Bounds;
			lb = new Rectangle(lb.Left + offset.X, lb.Top + offset.Y, lb.Width, lb.Height);
			margin = new Thickness();
			if (child.Style != null)
				margin = child.Style.Margins;

			// With a single item, this test and the first one use the same midpoint, so one of
			// them always returns.
			int	lbBoundsX = lb.X + margin.Left;
			int	lastChildWidth = lb.Width - margin.Width;

			if (child != null && 
				((this.RightToLeft && mp.X <= (lbBoundsX + (lastChildWidth / 2))) ||
				(!this.RightToLeft && (lbBoundsX + (lastChildWidth / 2)) <= mp.X)))
				return numberOfChildren;
			//---


			//handle all other children
			for	(int i = 0; i < numberOfChildren - 1; i++) {

				//Get the bounds off the left child and right child. We need the bounds to calculate where to draw our ghost / reorder drag image.
				Element leftChild = children[i];
				Element rightChild = children[i + 1];

				Rectangle lcBounds = leftChild.Bounds;
				lcBounds = new Rectangle(lcBounds.Left + offset.X, lcBounds.Top + offset.Y, lcBounds.Width, lcBounds.Height);
				margin = new Thickness();
				if (leftChild.Style != null) 
					margin = leftChild.Style.Margins; 

				Rectangle rcBounds = rightChild.Bounds;
				rcBounds = new Rectangle(rcBounds.Left + offset.X, rcBounds.Top + offset.Y, rcBounds.Width, rcBounds.Height);
				Thickness rightMargin = new Thickness();
				if (rightChild.Style != null)
					rightMargin = rightChild.Style.Margins;

				int lcBoundsX = lcBounds.X + margin.Left;
				int leftChildWidth = lcBounds.Width - margin.Width;
				int rcBoundsX = rcBounds.X + rightMargin.Left;
				int rightChildWidth = rcBounds.Width - rightMargin.Width;

				if (this.RightToLeft &&
					rcBoundsX + (rightChildWidth / 2) <= mp.X &&
					mp.X <= lcBoundsX + (leftChildWidth / 2))
					return i + 1;
				else if (!this.RightToLeft &&
					(lcBoundsX + (leftChildWidth / 2) <= mp.X) &&
					mp.X <= (rcBoundsX + (rightChildWidth / 2))
					)
					return i + 1;
			}

			//---
		}

		//drop at first position.
		return 0;
	}

	#endregion

	/// <summary>
	/// Zeroes the border in the normal, hot and disabled states and records this so RefreshStyles
	/// keeps the borders off.
	/// </summary>
	internal void ClearBorders()
	{
		_bordersCleared = true;
		this.Style.Border = (Thickness)0;
		this.Style.Hot.Border = (Thickness)0;
		this.Style.Disabled.Border = (Thickness)0;
	}

	public void OnGroupMouseDown(GroupMouseEventArgs e)
	{
		GroupPressed?.Invoke(this, e);
	}

	/// <summary>
	/// Called by GroupItem with its field name; each Raise method wraps the name in event args, and
	/// its On method raises the event only when a handler is attached.
	/// </summary>
	public void RaiseGroupMouseDown(string propertyName)
	{
		this.OnGroupMouseDown(new GroupMouseEventArgs(propertyName));
	}

	public void OnGroupMouseMove(GroupMouseEventArgs e)
	{
		GroupDragged?.Invoke(this, e);
	}

	public void RaiseGroupMouseMove(string propertyName)
	{
		this.OnGroupMouseMove(new GroupMouseEventArgs(propertyName));
	}

	public void OnGroupMouseUp(GroupMouseEventArgs e)
	{
		GroupReleased?.Invoke(this, e);
	}

	public void RaiseGroupMouseUp(string propertyName)
	{
		this.OnGroupMouseUp(new GroupMouseEventArgs(propertyName));
	}

	/// <summary>
	/// Invalidate forces a repaint, so the marker appears when dragging starts and disappears when
	/// it stops.
	/// </summary>
	public void SetDragging(bool dragging)
	{
		_isDragging = dragging;
		this.Invalidate();
	}

	/// <summary>
	/// Puts back the Common style's borders for all three states and stops RefreshStyles from
	/// clearing them.
	/// </summary>
	internal void RestoreBorders()
	{
		_bordersCleared = false;
		this.Style.Border = GroupPanelStyles.Common.Border;
		this.Style.Hot.Border = GroupPanelStyles.Common.Hot.Border;
		this.Style.Disabled.Border = GroupPanelStyles.Common.Disabled.Border;
	}

	/// <summary>
	/// Replaces the panel style with the theme's Common style, clears the borders again if
	/// ClearBorders was last applied, then restyles the placeholder and every group item, so a
	/// theme or icon style change reaches all of them.
	/// </summary>
	public void RefreshStyles()
	{
		this.Style = GroupPanelStyles.GetStyle(GroupPanelStyles.Common.Name);
		if (_bordersCleared)
		{
			this.ClearBorders();
		}

		//refresh everything
		var childs = this.Children;
		if (childs.Count > 0 && childs[0] is EmptyStateElement)
		{
			var defaultArea = (childs[0] as EmptyStateElement);
			if (defaultArea != null)
				defaultArea.ApplyEmptyStyle();
		}
		foreach (var child in childs)
		{
			var gpArea = child as GroupItem;
			if (gpArea != null)
				gpArea.ApplyStyle();

		}
	}

	/// <summary>
	/// After normal drawing, and only during a drag, paints a bar DROP_INDICATOR_WIDTH wide in the
	/// theme's DragMarkerColor at the gap chosen by the same midpoint tests FindDropIndex uses.
	/// Here the bounds are shifted by the clip rectangle's origin instead of the scroll position.
	/// Each case returns after drawing, so at most one bar is painted.
	/// </summary>
	public override void Render(Graphics g, Rectangle clipRect)
	{
		base.Render(g, clipRect);
		if (_isDragging)
		{
			Point mp = this.PointToClient(Control.MousePosition);
			var children = this.Children;
			var numberOfChildren = children.Count;

			if (numberOfChildren > 0)
			{
				using (SolidBrush brush = new SolidBrush(GroupPanelStyles.Common.DragMarkerColor))
				{
					//first drop
					Element child = children[0];
					Rectangle cb = child.Bounds;
					cb = new Rectangle(cb.Left + clipRect.X, cb.Top + clipRect.Y, cb.Width, cb.Height);
					Thickness margin = new Thickness();
					if (child.Style != null)
						margin = child.Style.Margins;

					int cbBoundsX = cb.X + margin.Left;
					int cbBoundsY = cb.Y + margin.Top;
					int childWidth = cb.Width - margin.Width;
					int childHeight = cb.Height - margin.Height;
					//If we only have the "Drag a Column here to group area" text we do a quick check.
					if (child != null &&
						children[0] is EmptyStateElement)
					{
						// Before the first item the bar sits halfway between the panel's leading
						// edge and the item. Left to right, that is at half the content's left X,
						// so content starting at 20 puts the bar at 10; right to left, it is
						// halfway between the content's right edge and the panel width, less the
						// bar width.
						if (this.RightToLeft)
							g.FillRectangle(brush, new Rectangle(new Point((cbBoundsX + childWidth + this.Width - DROP_INDICATOR_WIDTH) / 2, cbBoundsY), new Size(DROP_INDICATOR_WIDTH, childHeight)));
						else
							g.FillRectangle(brush, new Rectangle(new Point(cbBoundsX / 2, cbBoundsY), new Size(DROP_INDICATOR_WIDTH, childHeight)));
						return;
					}

					if (child != null &&
						((this.RightToLeft && cbBoundsX + (childWidth / 2) <= mp.X) ||
						(!this.RightToLeft && mp.X <= cbBoundsX + (childWidth / 2))))
					{
						if (this.RightToLeft)
							g.FillRectangle(brush, new Rectangle(new Point((cbBoundsX + childWidth + this.Width - DROP_INDICATOR_WIDTH) / 2, cbBoundsY), new Size(DROP_INDICATOR_WIDTH, childHeight)));
						else
							g.FillRectangle(brush, new Rectangle(new Point(cbBoundsX / 2, cbBoundsY), new Size(DROP_INDICATOR_WIDTH, childHeight)));

						return;
					}

					//last drop
					child = children[numberOfChildren - 1];
					Rectangle lb = child.Bounds;
					lb = new Rectangle(lb.Left + clipRect.X, lb.Top + clipRect.Y, lb.Width, lb.Height);
					margin = new Thickness();
					if (child.Style != null) margin = child.Style.Margins;

					int lbBoundsX = lb.X + margin.Left;
					int lbBoundsY = lb.Y + margin.Top;
					childWidth = lb.Width - margin.Width;
					childHeight = lb.Height - margin.Height;
					if (child != null &&
						((this.RightToLeft && mp.X <= (lbBoundsX + (childWidth / 2))) ||
						(!this.RightToLeft && (lbBoundsX + (childWidth / 2)) <= mp.X)))
					{
						// After the last item: left to right, the bar goes halfway to the panel's
						// right edge, but no further than the content's right edge plus half the
						// item's total horizontal margin; right to left, it takes the larger of
						// halfway to the left edge and the middle of the item's left margin.
						if (this.RightToLeft)
							g.FillRectangle(brush, new Rectangle(new Point(Math.Max(lbBoundsX / 2, (lb.X + lbBoundsX - DROP_INDICATOR_WIDTH) / 2), lbBoundsY), new Size(DROP_INDICATOR_WIDTH, childHeight)));
						else
							g.FillRectangle(brush, new Rectangle(new Point(Math.Min((lbBoundsX + childWidth + this.Width - DROP_INDICATOR_WIDTH) / 2, lbBoundsX + childWidth + margin.Width / 2), lbBoundsY), new Size((DROP_INDICATOR_WIDTH), childHeight)));

						return;
					}
					//---

					//handle all other children.
					for (int i = 0; i < numberOfChildren - 1; i++)
					{
						//Get the bounds off the left child and right child. We need the bounds to calculate where to draw our marker.
						Element leftChild = children[i];
						Element rightChild = children[i + 1];

						//Get the left bounds.
						Rectangle lcBounds = leftChild.Bounds;
						lcBounds = new Rectangle(lcBounds.Left + clipRect.X, lcBounds.Top + clipRect.Y, lcBounds.Width, lcBounds.Height);

						Thickness lcMargin = new Thickness();
						if (leftChild.Style != null) lcMargin = leftChild.Style.Margins;

						//Get the right bounds.
						Rectangle rcBounds = rightChild.Bounds;
						rcBounds = new Rectangle(rcBounds.Left + clipRect.X, rcBounds.Top + clipRect.Y, rcBounds.Width, rcBounds.Height);
						Thickness rcMargin = new Thickness();
						if (rightChild.Style != null)
						{
							rcMargin = rightChild.Style.Margins;
						}

						int lcBoundsX = lcBounds.X + lcMargin.Left;
						int lcBoundsY = lcBounds.Y + lcMargin.Top;
						int leftChildWidth = lcBounds.Width - lcMargin.Width;

						int rcBoundsX = rcBounds.X + rcMargin.Left;
						int rightChildWidth = rcBounds.Width - rcMargin.Width;
						int rightChildHeight = rcBounds.Height - rcMargin.Height;


						// Between two items the bar is centred in the gap from one item's content
						// end to the next item's content start, and is moved down a quarter of the
						// item height, which is half the staircase step. Example: content ending
						// at 90 with the next starting at 100 puts the bar at x 95. Right to left,
						// the roles of the two items swap.
						if (this.RightToLeft &&
							rcBoundsX + (rightChildWidth / 2) <= mp.X &&
							mp.X <= lcBoundsX + (leftChildWidth / 2))
						{
							//Keep in mind our items are right to left so our marker has to reflect that, that is why we draw from
							//its current index on the current loop var.
							g.FillRectangle(brush, new Rectangle(new Point(rcBoundsX + rightChildWidth + ((lcBoundsX - rcBoundsX - rightChildWidth) / 2), lcBoundsY + (rightChildHeight / 4)), new Size(DROP_INDICATOR_WIDTH, rightChildHeight)));
							return;
						}
						else if (!this.RightToLeft &&
							(lcBoundsX + (leftChildWidth / 2) <= mp.X &&
							mp.X <= (rcBoundsX + (rightChildWidth / 2))))
						{
							g.FillRectangle(brush, new Rectangle(new Point((lcBoundsX + leftChildWidth + ((rcBoundsX - lcBoundsX - leftChildWidth) / 2)), lcBoundsY + (rightChildHeight / 4)), new Size(DROP_INDICATOR_WIDTH, rightChildHeight)));
							return;
						}
					}
					//---

				}
			}
		}
	}



	#region -- Protected Overrides

	/// <summary>
	/// After the base alignment, moves each group item down by its index times half its height,
	/// giving the staircase that ComputeSize measures; the third item, of height 20, moves 20
	/// pixels down.
	/// </summary>
	protected override void AlignChildren(Graphics g) {
		base.AlignChildren(g);
		ElementList	children	 = this.Children;
		int	numberOfChildren = children.Count;

		if (numberOfChildren > 0) 
		{
			for	(int i = 0; i < numberOfChildren; i++)
			{
				GroupItem child = children[i] as GroupItem;
				if (child != null)
				{
					child.Location = new Point(child.Location.X, (child.Location.Y + (i * child.Height /2)));
				}
			}
		}
	}


	#endregion

	GroupPanelStyles GroupPanelStyles {
		get { return (_clv.ActiveTheme as GroupPanelStyles); }
	}

	//---------------------------

}

#endregion


#region -- TextElement

/// <summary>
/// Caption text shown inside a GroupItem.
/// </summary>
internal class GroupCaptionElement : TextElement
{
	public GroupCaptionElement(string text) : base(text) {
	}
}

/// <summary>
/// Placeholder text shown when no field is grouped; its text follows the model's Text.
/// </summary>
internal class EmptyStateElement : TextElement
{
	public EmptyStateElement(string text, GroupPanelTheme theme) : base(text) {
		_clv = theme;
	}

	/// <summary>
	/// Works on a clone of the theme's Group style, then takes the font and fore color from the
	/// Common style and removes the border and all background settings, so the text draws directly
	/// on the panel's own background.
	/// </summary>
	public void ApplyEmptyStyle() {
		this.Style = this.GroupPanelStyles.CloneStyle(this.GroupPanelStyles.GetStyle(this.GroupPanelStyles.Group.Name));
		Style s = this.GroupPanelStyles.GetStyle(this.GroupPanelStyles.Common.Name);
		this.Style.Font = s.Font;
		this.Style.ForeColor = s.ForeColor;
		this.Style.Border = (Thickness)0;
		this.Style.BackBrush = null;
		this.Style.BackColor = Color.Empty;
		this.Style.BackColor2 = Color.Empty;
	}

	/// <summary>
	/// Theme read on each ApplyEmptyStyle call.
	/// </summary>
	private GroupPanelTheme _clv;
	private GroupPanelStyles GroupPanelStyles {
		get { return _clv.ActiveTheme as GroupPanelStyles; }
	}
}

#endregion
