using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.TrueDBGrid
{
	internal class GridAccessible:Control.ControlAccessibleObject
	{
		public GridAccessible(C1TrueDBGrid owner):base(owner)
		{
		}

		internal C1TrueDBGrid Grid
		{
			get
			{
				return(Owner as C1TrueDBGrid);
			}
		}

		/// <summary>
		/// The group bar exists only in GroupBy data view and only when its area is visible; both
		/// must hold.
		/// </summary>
		internal bool IsGroupBarShown
		{
			get
			{
				if(this.Grid.DataView != DataViewEnum.GroupBy)
					return false;

				if(!this.Grid.GroupByAreaVisible)
					return false;

				return true;
			}
		}

		public override int GetChildCount()
		{
			return this.Grid.Splits.Count + (((this.IsGroupBarShown))?1:0);
		}

		/// <summary>
		/// Negative indices give null. Index 0 is the group bar only while IsGroupBarShown; other
		/// indices are offsets into Grid.Splits after that shift.
		/// </summary>
		public override AccessibleObject GetChild(int index)
		{
			if(index < 0)
				return null;

			if(this.IsGroupBarShown)
			{
				if(index == 0)
					return new GroupBarAccessible(this);

				index--;
			}

			BaseGrid.View view = this.Grid.Splits[index];
			return new ViewAccessible(this, view);
		}

		/// <summary>
		/// x and y arrive in screen coordinates. They are converted to client coordinates for the
		/// grid's own rectangle tests, but the view's HitTest gets the original screen point
		/// because it converts again itself.
		/// </summary>
		public override AccessibleObject HitTest(int x, int y)
		{
			Point pt = new Point(x,y);
			pt = this.Grid.PointToClient(pt);

			// The group bar is tested before the views, so a point inside Grid.GroupByArea resolves to the bar
			// even if a view rectangle also contains it.
			if(this.IsGroupBarShown)
			{
				if(this.Grid.GroupByArea.Contains(pt))
					return new GroupBarAccessible(this);
			}

			BaseGrid.View view = this.Grid.ViewManager.GetViewAt(pt);
			if(view != null)
				return new ViewAccessible(this, view).HitTest(x,y);

			// Points outside the group bar and every view fall back to the standard control hit
			// test.
			return base.HitTest(x,y);
		}

		/// <summary>
		/// Focus is reported only while the grid control itself has keyboard focus; otherwise null,
		/// even if the view manager has an active view.
		/// </summary>
		public override AccessibleObject GetFocused()
		{
			if(this.Grid.Focused)
			{
				BaseGrid.View view = this.Grid.ViewManager.ActiveView;
				if(view != null)				
					return new ViewAccessible(this, view);
			}

			return null;
		}

		/// <summary>
		/// Selection is reported as the focused view, so selected and focused always match.
		/// </summary>
		public override AccessibleObject GetSelected()
		{			
			return GetFocused();
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			if(this.Grid.Splits.Count > 0)
			{
				switch(navdir)
				{
					case AccessibleNavigation.FirstChild:
						return new ViewAccessible(this, this.Grid.Splits[0]);
					case AccessibleNavigation.LastChild:
						return new ViewAccessible(this, this.Grid.Splits[this.Grid.Splits.Count - 1]);					
				}
			}

			return null;
		}
	}

	internal class GroupBarAccessible:AccessibleObject
	{
		internal GridAccessible ParentAccessible;

		internal GroupBarAccessible(GridAccessible parent)
		{
			this.ParentAccessible = parent;
		}
	
		internal C1TrueDBGrid Grid
		{
			get{return this.ParentAccessible.Grid;}
		}

		public override AccessibleObject Parent 
		{
			get
			{
				return this.ParentAccessible;
			}
		}

		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.Pane;
			}
		}

		public override AccessibleStates State
		{
			get
			{
				return AccessibleStates.Default;
			}
		}

		/// <summary>
		/// Grid.GroupByArea is in grid client coordinates and is converted to screen coordinates here, as
		/// accessibility clients expect.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				Rectangle r = this.Grid.GroupByArea;

				return this.Grid.RectangleToScreen(r);
			}
		}

		public override string Name 
		{
			get
			{
				return "Group Bar of " + this.Grid.Name;
			}
		}
	}

	internal class ViewAccessible:AccessibleObject
	{
		internal GridAccessible GroupAccessible;
		internal BaseGrid.View Target;

		internal ViewAccessible(GridAccessible parent, BaseGrid.View view)
		{
			this.GroupAccessible = parent;
			this.Target = view;
		}
	
		internal C1TrueDBGrid Grid
		{
			get{return this.Target.Grid as C1TrueDBGrid;}
		}		
		
		internal BaseGrid.View TargetView
		{
			get{return this.Target;}
		}
		
		public override AccessibleObject Parent 
		{
			get
			{
				return this.GroupAccessible;
			}
		}

		public override AccessibleObject GetFocused()
		{
			if(this.Grid.Focused)
			{
				return this.GetRowAccessible(this.TargetView.CurrentRow);
			}

			return null;
		}

		public override AccessibleObject GetSelected()
		{			
			return GetFocused();
		}

		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.Pane;
			}
		}

		/// <summary>
		/// Focusable and Selectable are added only when IsFocusable is set; Selected is added only for the
		/// view that is the view manager's ActiveView.
		/// </summary>
		public override AccessibleStates State
		{
			get
			{
				AccessibleStates states = AccessibleStates.Default;

				if(this.Target.IsFocusable)
					states|= AccessibleStates.Focusable | AccessibleStates.Selectable;


				if(object.ReferenceEquals(this.Target, this.Grid.ViewManager.ActiveView))
					states|= AccessibleStates.Selected;

				return states;
			}			
		}

		public override Rectangle Bounds 
		{
 			get
			{
				System.Drawing.Rectangle r = this.Target.ClientRect;
				return this.Grid.RectangleToScreen(r);
			}
		}
		
		/// <summary>
		/// Name falls back in order: SplitMarker, then Label, then the view's position in Grid.Splits as
		/// "Split[j,i]". If the view is not found the name is empty.
		/// </summary>
		public override string Name 
		{
			get
			{
				if(!string.IsNullOrEmpty(this.Target.SplitMarker))
					return this.Target.SplitMarker;

				if(!string.IsNullOrEmpty(this.Target.Label))
					return this.Target.Label;

				// The outer loop runs over NumberVerticalSplits and the inner over NumberHorizontalSplits, while
				// the label keeps Splits' index order. A view at Splits[1,0] is named "Split[1,0]".
				for(int i=0; i < this.Grid.Splits.NumberVerticalSplits; i++)
				{
					for(int j = 0; j < this.Grid.Splits.NumberHorizontalSplits; j++)
					{
						if(object.ReferenceEquals(this.Target, this.Grid.Splits[j, i]))
							return "Split[" + j + "," + i + "]";
					}
				}

				return string.Empty;
			}
		}

		public override string Value
		{
			get
			{
				return Name;
			}
		}	

		/// <summary>
		/// CanTabAcrossSplits is forced to true only around the GetNextFocusableView call and then restored, so the grid's setting
		/// is unchanged afterwards.
		/// </summary>
		private BaseGrid.View GetNextView()
		{
			bool b = this.Grid.CanTabAcrossSplits;
			this.Grid.CanTabAcrossSplits = true;
			BaseGrid.View v = this.Grid.ViewManager.GetNextFocusableView(this.Target);
			this.Grid.CanTabAcrossSplits = b;
			
			// A result equal to the current view means there is no other view to move to, and it
			// is reported as null.
			if(v == null || object.ReferenceEquals(v, this.Target))
				return null;

			return v;
		}

		/// <summary>
		/// This mirrors GetNextView with GetPreviousFocusableView. CanTabAcrossSplits is restored the same way, and a self result maps
		/// to null.
		/// </summary>
		private BaseGrid.View GetPreviousView()
		{
			bool b = this.Grid.CanTabAcrossSplits;
			this.Grid.CanTabAcrossSplits = true;
			BaseGrid.View v = this.Grid.ViewManager.GetPreviousFocusableView(this.Target);
			this.Grid.CanTabAcrossSplits = b;

			if(v == null || object.ReferenceEquals(v, this.Target))
				return null;

			return v;
		}

		/// <summary>
		/// The first index of Grid.Splits is the vertical position. The first row has no upper neighbour,
		/// and a neighbour whose IsFocusable is false is not offered.
		/// </summary>
		private BaseGrid.View GetUpperView()
		{
			for(int i = 0; i < this.Grid.Splits.NumberHorizontalSplits; i++)
			{
				for(int j=0; j < this.Grid.Splits.NumberVerticalSplits; j++)
				{
					if(object.ReferenceEquals(this.Target, this.Grid.Splits[i,j]))		
					{
						if(i == 0)
							return null;

						if(this.Grid.Splits[i-1,j].IsFocusable)
							return this.Grid.Splits[i-1,j];
						else
							return null;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The last row (NumberHorizontalSplits - 1) has no lower neighbour. As with GetUpperView, only a neighbour
		/// with IsFocusable set is returned.
		/// </summary>
		private BaseGrid.View GetLowerView()
		{
			for(int i = 0; i < this.Grid.Splits.NumberHorizontalSplits; i++)
			{
				for(int j=0; j < this.Grid.Splits.NumberVerticalSplits; j++)
				{
					if(object.ReferenceEquals(this.Target, this.Grid.Splits[i,j]))		
					{
						if(i == this.Grid.Splits.NumberHorizontalSplits - 1)
							return null;

						if(this.Grid.Splits[i+1,j].IsFocusable)
							return this.Grid.Splits[i+1,j];
						else
							return null;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Negative indices are fixed rows: -1 is the column header, -2 the filter bar and -3 the
		/// footer. Each is returned only when its flag on the view is set; data rows must lie
		/// within Rows.
		/// </summary>
		internal RowAccessible GetRowAccessible(int row)
		{
			if(row == -1 && this.TargetView.ColumnHeaders) // Column header
				return new ColumnHeaderRow(this, -1);
			if(row == -2 && this.TargetView.FilterBar) // Filter Bar
				return new FilterBarRow(this, -2);
			if(row == -3 && this.TargetView.ShowFooters) // Footer
				return new FooterRow( this, -3);
			if(row >= 0 && row < this.TargetView.Rows.Count)
				return new RowAccessible(this, row);
			return null;
		}

		internal CellAccessible GetCellAccessible(int row, int column)
		{
			RowAccessible r = this.GetRowAccessible(row);

			if(r != null)
				return r.GetCell(column);

			return null;
		}

		/// <summary>
		/// Form data view never exposes header, footer or filter rows. A view with no visible
		/// columns hides them too.
		/// </summary>
		private bool ShowsColumnHeaders
		{
			get
			{
				if(this.Grid.DataView == DataViewEnum.Form)
					return false;

				return this.TargetView.ColumnHeaders && this.TargetView.VisibleColumnCount > 0;
			}
		}

		private bool ShowsFooters
		{
			get
			{
				if(this.Grid.DataView == DataViewEnum.Form)
					return false;

				return this.TargetView.ShowFooters && this.TargetView.VisibleColumnCount > 0;
			}
		}

		private bool ShowsFilterBar
		{
			get
			{
				if(this.Grid.DataView == DataViewEnum.Form)
					return false;

				return this.TargetView.FilterBar && this.TargetView.VisibleColumnCount > 0;				
			}
		}

		/// <summary>
		/// Fixed rows come before data rows in child order: header, filter bar, footer, then data
		/// rows.
		/// </summary>
		public override int GetChildCount()
		{
			return ((this.ShowsColumnHeaders)?1:0) + ((this.ShowsFooters)?1:0) + ((this.ShowsFilterBar)?1:0) + this.TargetView.Rows.Count;
		}

		/// <summary>
		/// With header, filter bar and footer all shown, indices 0 to 2 are those rows, and index 3
		/// becomes data row 0 after the three decrements.
		/// </summary>
		public override AccessibleObject GetChild(int index)
		{
			if(index == 0)
			{
				if(this.ShowsColumnHeaders)
					return new ColumnHeaderRow(this, -1);
				if(this.ShowsFilterBar)
					return new FilterBarRow(this, -2);
				if(this.ShowsFooters)
					return new FooterRow(this, -3);
			}
			if(index == 1 && this.ShowsColumnHeaders && this.ShowsFilterBar)
				return new FilterBarRow(this, -2);
			if(index == 1 && (this.ShowsColumnHeaders != this.ShowsFilterBar) && this.ShowsFooters)
				return new FooterRow(this, -3);
			if(index == 2 && this.ShowsColumnHeaders && this.ShowsFilterBar && this.ShowsFooters)
				return new FooterRow(this, -3);

			if(this.ShowsColumnHeaders)index--;
			if(this.ShowsFilterBar)index--;
			if(this.ShowsFooters)index--;

			if(index >= 0 && index < this.TargetView.Rows.Count)
				return new RowAccessible(this, index);

			return null;
		}

		internal Rectangle GetSplitRectangle()
		{
			Split split = this.Target as Split;
			if(split != null)
				return split.ClientArea;

			return Rectangle.Empty;
		}

		/// <summary>
		/// j counts the fixed rows already passed, so a data row index from TryGetHeadingAtPoint is offset by j to
		/// get the child index. With header and footer shown, data row 2 is child 4.
		/// </summary>
		public override AccessibleObject HitTest(int x, int y)
		{
			Point pt = new Point(x,y);
			pt = this.Grid.PointToClient(pt);

			AccessibleObject accObjSplit = null;
			int j = 0;
			if(this.ShowsColumnHeaders)
			{
				if(this.Target.SplitBounds.Contains(pt))
					accObjSplit = GetChild(j);
				j++;
			}
			
			if(this.ShowsFilterBar)
			{
				if(accObjSplit == null)
				{				
					if(this.GetSplitRectangle().Contains(pt))
						accObjSplit = GetChild(j);
				}
				j++;
			}

			if(this.ShowsFooters)
			{
				if(accObjSplit == null)
				{
					if(this.Target.FooterRect.Contains(pt))
						accObjSplit = GetChild(j);
				}
				j++;
			}

			if(accObjSplit == null)
			{				
				int result;

				if(this.Target.TryGetHeadingAtPoint(pt, out result))
				{
					if(result >= 0)					
						accObjSplit = GetChild(result + j);					
				}
			}

			// The row found is asked to hit-test again so that the deepest cell is returned. If it
			// finds nothing, the view itself is the result.
			if(accObjSplit != null)
				accObjSplit = accObjSplit.HitTest(x,y);

			if(accObjSplit != null)
				return accObjSplit;

			return this;
		}

		/// <summary>
		/// Down and Up move between rows of Grid.Splits, while Right/Next and Left/Previous follow the
		/// grid's own view order. Only the first pair checks IsFocusable.
		/// </summary>
		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			BaseGrid.View view;
			switch(navdir)
			{
				case AccessibleNavigation.Down:
					view = this.GetLowerView();
					if(view != null)
						return new ViewAccessible(this.GroupAccessible, view);

					break;
				case AccessibleNavigation.Up:
					view = this.GetUpperView();
					if(view != null)
						return new ViewAccessible(this.GroupAccessible, view);

					break;

				case AccessibleNavigation.Right:
				case AccessibleNavigation.Next:
					view = this.GetNextView();
					if(view != null)
						return new ViewAccessible(this.GroupAccessible, view);		
			
					break;
				case AccessibleNavigation.Left:
				case AccessibleNavigation.Previous:
					view = this.GetPreviousView();
					if(view != null)
						return new ViewAccessible(this.GroupAccessible, view);		

					break;			
				case AccessibleNavigation.FirstChild:
					return GetChild(0);					
				case AccessibleNavigation.LastChild:
					if(GetChildCount() > 0)
						return GetChild(GetChildCount() - 1);					
					break;
			}

			return null;
		}

		/// <summary>
		/// The flags are applied in order, so RemoveSelection after AddSelection clears the result,
		/// and TakeSelection or TakeFocus then sets the view again.
		/// </summary>
		public override void Select(AccessibleSelection flags)
		{
			if(((int)flags & (int)AccessibleSelection.AddSelection) != 0 || ((int)flags & (int)AccessibleSelection.ExtendSelection) != 0)
			{
				this.Grid.ViewManager.TrySetActiveView(this.Target);
			}

			if(((int)flags & (int)AccessibleSelection.RemoveSelection) != 0)
			{
				this.Grid.ViewManager.TrySetActiveView(null);
			}

			if(((int)flags & (int)AccessibleSelection.TakeSelection) != 0 || ((int)flags & (int)AccessibleSelection.TakeFocus) != 0)
			{
				this.Grid.ViewManager.TrySetActiveView(this.Target);				
			}


		}
	}

	internal class ColumnHeaderRow:RowAccessible
	{		
		internal ColumnHeaderRow(ViewAccessible view, int row):base(view,row)
		{
		}

		public override string Name
		{
			get
			{
				return "Column Header Row";
			}
		}

		/// <summary>
		/// In Inverted and Form views the header block is grown upward by ContentWidth. In other
		/// views it is grown left by HeaderDividerHeight to take in the top-left cell. With a
		/// height of 20, a rectangle at X 30 and Width 100 becomes X 10 and Width 120.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				System.Drawing.Rectangle ret;
 
				if(((int)this.Grid.DataView) == ((int)DataViewEnum.Inverted) || ((int)this.Grid.DataView) == ((int)DataViewEnum.Form))
				{
					ret = this.View.SplitBounds;

					if(this.View.HeaderDividerVisible)
					{
						ret.Height+= this.View.ContentWidth;
						ret.Offset(0, -this.View.ContentWidth);
					}				

					return this.Grid.RectangleToScreen(ret);
				}
	
				ret = this.View.SplitBounds;

				if(this.View.HeaderDividerVisible)
				{
					ret.Width+= this.View.HeaderDividerHeight;
					ret.Offset(-this.View.HeaderDividerHeight, 0);
				}

				return this.Grid.RectangleToScreen(ret);				
			}
		}

		public override AccessibleObject HitTest(int x, int y)
		{
			Point pt = new Point(x,y);
			pt = this.Grid.PointToClient(pt);

			// Column hits from GetHeaderColumnAt are shifted by one when the divider cell occupies child 0.
			int ret = this.View.GetHeaderColumnAt(pt);
			if(ret >= 0)
				return GetChild(ret + ((((this.View.HeaderDividerVisible))?1:0)));

			// This compares the raw screen x, not the converted point, with HeaderDividerHeight.
			if(this.View.HeaderDividerVisible && x >= 0 && x < this.View.HeaderDividerHeight)
			{
				return GetChild(0);
			}

			return null;
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			return base.Navigate (navdir);
		}

		public override void Select(AccessibleSelection flags)
		{			
		}

		/// <summary>
		/// When HeaderDividerVisible, child 0 is the top-left cell with column index -1, and
		/// display columns follow from child 1.
		/// </summary>
		public override AccessibleObject GetChild(int index)
		{
			if(index == 0 && this.View.HeaderDividerVisible)
				return new ColumnHeaderCell(this, this.RowIndex, -1);

			if(this.View.HeaderDividerVisible)
				index--;

			if(index >= 0 && index < this.View.DisplayColumns.Count)
				return new ColumnHeaderCell(this, this.RowIndex, index);

			return null;
		}
	}

	internal class FilterBarRow:RowAccessible
	{		
		internal FilterBarRow(ViewAccessible view, int row):base(view,row)
		{
		}

		public override string Name
		{
			get
			{
				return "Filter Bar Row";
			}
		}

		/// <summary>
		/// Only Normal view gives the filter bar a rectangle; other views report an empty
		/// rectangle, converted to screen coordinates.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				Rectangle ret = System.Drawing.Rectangle.Empty;

				if(this.Grid.DataView == DataViewEnum.Normal)
				{
					ret = this.ViewAccessible.GetSplitRectangle();

					if(this.View.HeaderDividerVisible)
					{
						ret.Height+= this.View.ContentWidth;
						ret.Offset(0, -this.View.ContentWidth);
					}
				}
				else
				{
					return this.Grid.RectangleToScreen(ret);
				}

				return this.Grid.RectangleToScreen(ret);
			}
		}

		public override AccessibleObject HitTest(int x, int y)
		{
			Point pt = new Point(x,y);
			pt = this.Grid.PointToClient(pt);

			int ret = this.View.GetFilterColumnAt(pt);
			if(ret >= 0)
				return GetChild(ret + ((((this.View.HeaderDividerVisible))?1:0)));

			if(this.View.HeaderDividerVisible && x >= 0 && x < this.View.HeaderDividerHeight)
			{
				return GetChild(0);
			}

			return null;
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			return base.Navigate (navdir);
		}

		public override void Select(AccessibleSelection flags)
		{
		}

		public override AccessibleObject GetChild(int index)
		{
			if(index == 0 && this.View.HeaderDividerVisible)
				return new FilterCell(this, this.RowIndex, -1);

			if(this.View.HeaderDividerVisible)
				index--;

			if(index >= 0 && index < this.View.DisplayColumns.Count)
				return new FilterCell(this, this.RowIndex, index);

			return null;
		}
	}

	internal class FooterRow:RowAccessible
	{		
		internal FooterRow(ViewAccessible view, int row):base(view,row)
		{
		}

		public override string Name
		{
			get
			{
				return "Column Footer Row";
			}
		}

		/// <summary>
		/// Same layout rule as the column header row, applied to the footer rectangle FooterRect.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				Rectangle ret = System.Drawing.Rectangle.Empty;
 
				if(((int)this.Grid.DataView) == ((int)DataViewEnum.Inverted) || ((int)this.Grid.DataView) == ((int)DataViewEnum.Form))
				{
					ret = this.View.FooterRect;

					if(this.View.HeaderDividerVisible)
					{
						ret.Height+= this.View.ContentWidth;
						ret.Offset(0, -this.View.ContentWidth);
					}				

					return this.Grid.RectangleToScreen(ret);
				}
	
				ret = this.View.FooterRect;

				if(this.View.HeaderDividerVisible)
				{
					ret.Width+= this.View.HeaderDividerHeight;
					ret.Offset(-this.View.HeaderDividerHeight, 0);
				}

				return this.Grid.RectangleToScreen(ret);				
			}
		}

		public override AccessibleObject HitTest(int x, int y)
		{
			Point pt = new Point(x,y);
			pt = this.Grid.PointToClient(pt);

			int ret = this.View.GetFooterColumnAt(pt);
			if(ret >= 0)
				return GetChild(ret + ((((this.View.HeaderDividerVisible))?1:0)));

			if(this.View.HeaderDividerVisible && x >= 0 && x < this.View.HeaderDividerHeight)
			{
				return GetChild(0);
			}

			return null;
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			return base.Navigate (navdir);
		}

		public override void Select(AccessibleSelection flags)
		{
		}

		public override AccessibleObject GetChild(int index)
		{
			if(index == 0 && this.View.HeaderDividerVisible)
				return new ColumnFooterAccessible(this, this.RowIndex, -1);

			if(this.View.HeaderDividerVisible)
				index--;

			if(index >= 0 && index < this.View.DisplayColumns.Count)
				return new ColumnFooterAccessible(this, this.RowIndex, index);

			return null;
		}
	}

	/// <summary>
	/// One row of a view. RowIndex is a data row index, or -1, -2 or -3 for the header, filter bar
	/// and footer rows.
	/// </summary>
	internal class RowAccessible:AccessibleObject
	{
		internal ViewAccessible ViewAccessible;
		internal int RowIndex;

		internal RowAccessible(ViewAccessible view, int row)
		{
			this.ViewAccessible = view;
			this.RowIndex = row;
		}

		internal C1TrueDBGrid Grid
		{
			get{return this.ViewAccessible.Grid;}
		}

		internal BaseGrid.View View
		{
			get{return this.ViewAccessible.Target;}
		}

		public override AccessibleObject Parent
		{
			get{return this.ViewAccessible;}
		}

		public override AccessibleRole Role 
		{
			get
			{
				return AccessibleRole.Row;
			}
		}

		/// <summary>
		/// Fixed rows (negative index) are always just focusable and selectable. Data rows add
		/// Selected when the row's Selected is set, and Invisible when the row is hidden.
		/// </summary>
		public override AccessibleStates State
		{
			get
			{
				AccessibleStates states = AccessibleStates.Default;
				states |= AccessibleStates.Focusable | AccessibleStates.Selectable;

				if(this.RowIndex >= 0)
				{
					BaseGrid.ViewRow row = this.View.Rows[this.RowIndex];
					if(row.Selected)
						states |= AccessibleStates.Selected;

					if(!row.Visible)
						states |= AccessibleStates.Invisible;
				}

				return states;
			}
		}

		public override AccessibleObject GetFocused()
		{
			if(this.Grid.Focused)
			{
				return this.GetCell(this.View.CurrentColumn);
			}

			return null;
		}

		public override AccessibleObject GetSelected()
		{			
			return GetFocused();
		}	

		/// <summary>
		/// A negative column yields the row-header cell only when the divider is visible;
		/// out-of-range columns give null.
		/// </summary>
		internal CellAccessible GetCell(int column)
		{
			if(column < 0 && this.View.HeaderDividerVisible)
				return new CellAccessible(this, this.RowIndex, -1);		

			if(column >= 0 && column < this.View.DisplayColumns.Count)
				return new CellAccessible(this, this.RowIndex, column);

			return null;
		}

		public override int GetChildCount()
		{
			return ((this.View.HeaderDividerVisible)?1:0) + this.View.DisplayColumns.Count;
		}

		public override AccessibleObject GetChild(int index)
		{
			if(index == 0 && this.View.HeaderDividerVisible)
				return new CellAccessible(this, this.RowIndex, -1);

			if(this.View.HeaderDividerVisible)
				index--;
			
			if(index >= 0 && index < this.View.DisplayColumns.Count)
				return new CellAccessible(this, this.RowIndex, index);

			return null;
		}

		/// <summary>
		/// In Inverted and Form views a record is a vertical strip: X comes from GetRowLeft and the width
		/// from the column width, running from the client top to the scrollable bottom. Otherwise
		/// it is a horizontal band from GetRowTop and GetRowPixelHeight. Hidden, fixed or out-of-range rows give an empty
		/// rectangle.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				Rectangle ret = System.Drawing.Rectangle.Empty;

				if(this.Grid.DataView == DataViewEnum.Inverted || this.Grid.DataView == DataViewEnum.Form)
				{
								
					if(this.RowIndex >=0 && this.RowIndex < this.View.Rows.Count)
					{
						global::ColumnHeaderLayout tvc = this.View as global::ColumnHeaderLayout;
                        global::GridSplitView tvr = this.View as global::GridSplitView;

                        // Only GridSplitView and ColumnHeaderLayout provide GetColumnWidth(int); other
                        // views get an empty rectangle.
                        if (tvr == null && tvc == null)
							return ret;


						if(this.View.Rows[this.RowIndex].Visible)
						{
							ret = this.View.ScrollableBounds;
						
							ret.X = this.View.GetRowLeft(this.RowIndex);													
							ret.Width = (tvr != null)?tvr.GetColumnWidth(this.RowIndex):tvc.GetColumnWidth(this.RowIndex);

							ret.Y = this.View.ClientArea.Top;
							ret.Height = this.View.ScrollableBounds.Bottom - ret.Y;
						}
					}

					return this.Grid.RectangleToScreen(ret);
				}
				else
				{
					if(this.RowIndex >= 0 && this.RowIndex < this.View.Rows.Count && this.View.Rows[this.RowIndex].Visible)
					{
						ret = this.View.ScrollableBounds;
						ret.Y = this.View.GetRowTop(this.RowIndex);
						ret.Height = this.View.GetRowPixelHeight(this.RowIndex);

						ret.X = this.View.ClientArea.Left;
						ret.Width = this.View.ScrollableBounds.Right - ret.X;
					}

					return this.Grid.RectangleToScreen(ret);
				}
			}
		}
		
		/// <summary>
		/// The name carries the raw index, so the header row of a data row type would read "Row-1".
		/// </summary>
		public override string Name
		{
			get
			{
				return "Row" + this.RowIndex;
			}
		}

		public override string Value
		{
			get
			{
				return Name;
			}
		}

		public override AccessibleObject HitTest(int x, int y)
		{
			Point pt = new Point(x,y);
			pt = this.Grid.PointToClient(pt);

			if(this.RowIndex >= 0 && this.RowIndex < this.View.Rows.Count)
			{
				int column;
				int row;

				// Cell column hits are offset by one when the divider cell is child 0. Failing
				// that, the row rectangle (GetRowBounds) maps to child 0.
				if(this.View.TryGetCellAt(pt,out row,out column))
					return GetChild(column + ((((this.View.HeaderDividerVisible))?1:0)));

				if(this.View.GetRowBounds(this.RowIndex).Contains(pt))
					return GetChild(0);
			}

			return null;
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			int childCount = GetChildCount();
			
			if(childCount <= 0)
				return null;

			// Records run horizontally in Form and Inverted views, so directions are rotated: Down
			// becomes Right and Right becomes Down.
			if(this.Grid.DataView == DataViewEnum.Form || this.Grid.DataView == DataViewEnum.Inverted)
			{
				switch(navdir)
				{
					case AccessibleNavigation.Down:
                        navdir = AccessibleNavigation.Right;
                        break;

					case AccessibleNavigation.Up:
                        navdir = AccessibleNavigation.Left;

                        break;

					case AccessibleNavigation.Left:
					case AccessibleNavigation.Previous:
                        navdir = AccessibleNavigation.Up;                       
                        break;
					case AccessibleNavigation.Right:
					case AccessibleNavigation.Next:
                        navdir = AccessibleNavigation.Down;
                        break;
				}
			}

			int index = this.RowIndex;

			switch(navdir)
			{													
				
				case AccessibleNavigation.FirstChild:
					return GetChild(0);
										
				case AccessibleNavigation.LastChild:
					return GetChild(childCount - 1);											

				// The footer (-3) is the last row. GetVisibleRowPos maps the next index to a displayable row,
				// and a result of -1 goes to the filter bar.
				case AccessibleNavigation.Down:	
				case AccessibleNavigation.Next:
					if(index == -3)
						return null;

					index++;
					index = this.View.GetVisibleRowPos(index);
					if(index == -1)
						return this.ViewAccessible.GetRowAccessible(-2);
					return this.ViewAccessible.GetRowAccessible(index);
								
				// The header (-1) is the first row. Moving up from the footer lands on the last
				// displayable data row given by GetPreviousVisibleRowPos.
				case AccessibleNavigation.Up:				
				case AccessibleNavigation.Previous:
					if(index == -1)
						return null;

					if(index == -3)					
						index = this.View.GetPreviousVisibleRowPos(this.View.RowCount-1);					
					else
						index--;

					return this.ViewAccessible.GetRowAccessible(index);

			}

			return this;			
		}

		/// <summary>
		/// RemoveSelection is applied first, so Remove with Add leaves the row selected.
		/// TakeSelection calls UpdateCell before adding this row.
		/// </summary>
		public override void Select(AccessibleSelection flags)
		{
			if(((int)flags & (int)AccessibleSelection.RemoveSelection) != 0)
                this.View.SelectedRows.Remove(this.RowIndex); //unselect

			if(((int)flags & (int)AccessibleSelection.AddSelection) != 0 || ((int)flags & (int)AccessibleSelection.ExtendSelection) != 0)
			{
				this.View.SelectedRows.Add(this.RowIndex);
			}

			if(((int)flags & (int)AccessibleSelection.TakeSelection) != 0 || ((int)flags & (int)AccessibleSelection.TakeFocus) != 0)
			{
				this.View.UpdateCell();
				this.View.SelectedRows.Add(this.RowIndex);
			}

			// The current cell moves to this row only when TrySetActiveView accepts the view; if it returns
			// false nothing more happens.
			if(((int)flags & (int)AccessibleSelection.TakeFocus) != 0)
			{
				if(!this.Grid.ViewManager.TrySetActiveView(this.View))
					return;

				this.View.NavigateXY(this.RowIndex, this.View.CurrentColumn);
			}
		}
	}

	internal class ColumnHeaderCell:CellAccessible
	{
		internal ColumnHeaderCell(RowAccessible owner, int row, int column):base(owner,row,column)
		{
		}

		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.ColumnHeader;
			}
		}

		public override AccessibleStates State
		{
			get
			{
				if(this.ColumnIndex < 0)
					return AccessibleStates.Default;

				AccessibleStates states = AccessibleStates.None;
				states|= AccessibleStates.Selectable;

				return states;
			}			
		}
  
		public override Rectangle Bounds
		{
			get
			{
				System.Drawing.Rectangle r = System.Drawing.Rectangle.Empty;

				if(this.ColumnIndex < 0)
					r = this.GridView.GetRowBounds(this.RowIndex);
				else
					r = this.GridView.GetHeaderCellRect(this.ColumnIndex);
				
				return this.Grid.RectangleToScreen(r);
			}
		}
		
		public override string Name
		{
			get
			{
				if(this.ColumnIndex < 0)
				{
					return "Top Left Header Cell";
				}

				return this.GridView.DisplayColumns[ColumnIndex].Name + "[Column Header]";
			}
		}

		public override string Value
		{
			get
			{
				return Name;
			}
		}

		/// <summary>
		/// UIA
		/// </summary>
		public override string DefaultAction
		{
			// Sorting is offered only for real columns and only while CanSort returns true.
			get
			{
				if(this.ColumnIndex < 0)
					return null;

				if(!this.Grid.CanSort())
					return null;

				return "Press to sort column";
			}
		}

		/// <summary>
		/// UIA
		/// </summary>
		public override void DoDefaultAction()
		{
			if(this.ColumnIndex < 0)
				return;
			
			if(!this.Grid.CanSort())
				return;
			
			// Columns with an empty DataField are not sorted.
			if(this.GridView.DisplayColumns[ColumnIndex].DataColumn.DataField.Length > 0)
			{
				this.GridView.SortByColumn(this.ColumnIndex);
			}
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			if(this.Grid.DataView == DataViewEnum.Form && (navdir == AccessibleNavigation.Left || navdir == AccessibleNavigation.Right))
				return null;

			// Navigation directions go through TranslateNavigation before use; Down from a header
			// goes to the filter cell (row -2) of the same column.
			navdir = base.TranslateNavigation(navdir);
			
			int j = this.RowIndex;
			int i = this.ColumnIndex;

			switch(navdir)
			{
				case AccessibleNavigation.Down:
					return this.Owner.ViewAccessible.GetCellAccessible(-2, i);					

				case AccessibleNavigation.Up:
					return null;

				case AccessibleNavigation.Left:								
				case AccessibleNavigation.Previous:				
					if(i == -1)
						return null;

					// PreviousVisibleColumn and NextVisibleColumn map column indices to displayable ones. Past the last column,
					// Right wraps to the top-left cell (-1).
					i = this.GridView.PreviousVisibleColumn(i);
					i--;

					return this.Owner.ViewAccessible.GetCellAccessible(j,i);

				case AccessibleNavigation.Right:								
				case AccessibleNavigation.Next:		
					i++;					
					i = this.GridView.NextVisibleColumn(i);

					if(i == -1)
						return this.Owner.ViewAccessible.GetCellAccessible(j,-1);

					return this.Owner.ViewAccessible.GetCellAccessible(j,i);				
			}

			return null;
		}
	
		/// <summary>
		/// Only the top-left cell handles selection, by passing it to its row.
		/// </summary>
		public override void Select(AccessibleSelection flags)
		{
			if(this.ColumnIndex < 0)
				this.Owner.Select(flags);
		}
	}

	internal class FilterCell:CellAccessible
	{
		internal FilterCell(RowAccessible owner, int row, int column):base(owner,row,column)
		{
		}

		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.ColumnHeader;
			}
		}

		public override AccessibleStates State
		{
			get
			{
				if(this.ColumnIndex < 0)
					return AccessibleStates.Default;

				AccessibleStates states = AccessibleStates.Default;

				if(!this.GridView.DisplayColumns[this.ColumnIndex].Visible)
					states|= AccessibleStates.Invisible;
				else
					states|= AccessibleStates.Selectable;

				return states;
			}			
		}

		/// <summary>
		/// Only a Split has filter rectangles; other views give an empty rectangle.
		/// </summary>
		internal Rectangle GetFilterRect(int i)
		{
			Split split = this.GridView as Split;
			if(split != null)
				return split.getFilterRect(i);

			return Rectangle.Empty;
		}

		public override Rectangle Bounds
		{
			get
			{
				System.Drawing.Rectangle r = System.Drawing.Rectangle.Empty;

				if(this.ColumnIndex < 0)
					r = this.GridView.GetRowBounds(this.RowIndex);
				else
					r = this.GetFilterRect(this.ColumnIndex);
				
				return this.Grid.RectangleToScreen(r);
			}
		}
		
		public override string Name
		{
			get
			{
				if(this.ColumnIndex < 0)
				{
					return "Top Left Filter Cell";
				}

				return this.GridView.DisplayColumns[ColumnIndex].Name + "[Filter Cell]";
			}
		}

		/// <summary>
		/// The value of a column cell is that column's current filter expression.
		/// </summary>
		public override string Value
		{
			get
			{
				if(this.ColumnIndex < 0)
				{
					return "Top Left Filter Cell";
				}

				return this.GridView.DisplayColumns[ColumnIndex].GetFilterExpression();
			}
		}

		/// <summary>
		/// UIA
		/// </summary>
		public override string DefaultAction
		{
			get
			{
				if(this.ColumnIndex < 0)
					return null;

				if(!this.Grid.AllowFilter)
					return null;

				return "Press to edit column filter";
			}
		}

		/// <summary>
		/// UIA
		/// </summary>
		public override void DoDefaultAction()
		{
			// Editing starts only on a Split. Columns showing a filter button are not given the
			// inline editor; only UpdateCell and SelectedCols.Clear run for them.
			if(this.ColumnIndex < 0)
				return;

			Split split = this.GridView as Split;			
			if(split != null)
			{
				this.GridView.UpdateCell();
				this.GridView.SelectedCols.Clear();
				

				if(!this.GridView.DisplayColumns[ColumnIndex].FilterButton)
				{
					// The cell is made current and FilterActive is set before BeginEdit opens the editor,
					// passing '\0' as its character argument.
					this.GridView.SetCurrentColumn(this.ColumnIndex, true);
					split.FilterActive = true;
					
					this.GridView.BeginEdit('\0', false, true);
				}
			}
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			if(this.Grid.DataView == DataViewEnum.Form && (navdir == AccessibleNavigation.Left || navdir == AccessibleNavigation.Right))
				return null;

			navdir = base.TranslateNavigation(navdir);
			
			int j = this.RowIndex;
			int i = this.ColumnIndex;

			switch(navdir)
			{
				case AccessibleNavigation.Down:					
					j++;					
					j = this.GridView.GetVisibleRowPos(j);
					return this.Owner.ViewAccessible.GetCellAccessible(j,i);

				case AccessibleNavigation.Up:					
					j--;
					return this.Owner.ViewAccessible.GetCellAccessible(j,i);					

				case AccessibleNavigation.Left:								
				case AccessibleNavigation.Previous:				
					i = this.GridView.PreviousVisibleColumn(i);
					i--;

					return this.Owner.ViewAccessible.GetCellAccessible(j,i);

				case AccessibleNavigation.Right:								
				case AccessibleNavigation.Next:		
					i++;					
					i = this.GridView.NextVisibleColumn(i);

					return this.Owner.ViewAccessible.GetCellAccessible(j,i);				
			}

			return null;
		}

		public override void Select(AccessibleSelection flags)
		{
			if(this.ColumnIndex < 0)
				this.Owner.Select(flags);
		}
	}
}
