using System;
using C1.Framework;
using System.Drawing;
using System.Drawing.Imaging;


// A Panel implement that layouts its children in a single row
// or wraps them into several rows
internal class FlowPanel : BasePanel
{
	private bool _autocompletepathmode = false; // true wraps the children into several rows

	#region Construction
	//---------------------------------------------------------------------
	//
	//	Construction
	//
	//---------------------------------------------------------------------

	public FlowPanel(Style theme, bool autoCompletePathMode)
	{
		Style = theme;
		// The mode chosen here decides which layout path every later pass takes until Wrapping
		// changes it.
		_autocompletepathmode = autoCompletePathMode;
	}

	public FlowPanel(Style theme) : this(theme, false)
	{}

	public FlowPanel(bool autoCompletePathMode) : this(null, autoCompletePathMode)
	{}

	public FlowPanel() : this(null, false)
	{}
	#endregion

	#region public properties
	//---------------------------------------------------------------------------
	//
	//	Public Properties
	//
	//---------------------------------------------------------------------------

	public bool Wrapping
	{
		get
		{
			return _autocompletepathmode;
		}
		set
		{
			// SetDirty is called only on a real change, so setting the same value does not force a
			// relayout.
			if (value != _autocompletepathmode)
			{
				_autocompletepathmode = value;

				SetDirty();
			}
		}
	}
	#endregion

	#region Layout
	//---------------------------------------------------------------------------
	//
	//	Layout
	//
	//---------------------------------------------------------------------------

	public override void  Layout(Graphics g)
	{
		// Wrapping mode hands the whole pass to the base layout. Single-row mode checks IsDirty
		// itself and clears it only after both the placement and alignment steps have run.
		if (_autocompletepathmode)
			base.Layout(g);
		else
		{
			if (!IsDirty)
				return;
				
			LayoutChildren(g);
			AlignChildren(g);
			SetDirty(false);
		}
	}

	protected override void LayoutChildren(Graphics g)
	{
		if (!_autocompletepathmode)
		{
			// Layout our children horizontally in a single row

			Rectangle rect = ContentBounds;
			Point loc = rect.Location;
			Size size = Size.Empty;

			// Item spacing separates children along a row.
			Style theme = RenderStyle;
			int itemSpacing = theme.ChildSpacing.Width;
			int lineSpacing = theme.ChildSpacing.Height;

			// Set the flag for each child when the children are stretched to the
			// content area
			if (theme.VerticalAlignment == Alignment.BaseLine)
			{
				// With BaseLine alignment every child is flagged Measured before the loop.
				foreach (Element child in Children)
					child.SetFlags(ElementFlags.Measured, true);
			}

			// first child doesn't have left space
			bool firstItemInRow = true;

			// Layout our children from left to right
			// Children width including the gap between children cannot
			// exceed our bounds.
			if (!RightToLeft)
			{
				foreach (Element child in Children)
				{
					if (child.Visible)
					{
						if (child.IsDirty)
						{
							// The flag is only set when this child was stretched to the content
							// height.
							bool restoreAutoHeight = false;


							// If we are going to align the child vertically, fill the
							// available height

							if (theme.VerticalAlignment == Alignment.BaseLine)
							{
								// The child is stretched only when the panel's height is fixed and
								// the child sizes itself. AutoHeight is set back after layout so
								// the child keeps it for later passes.
								if (!AutoHeight && child.AutoHeight)
								{
									restoreAutoHeight = true;
									child.Height = rect.Height;
								}
								child.Layout(g);

								if (restoreAutoHeight)
									// Restore the child's AutoHeight property
									child.SetFlags(ElementFlags.AutoHeight, true, false);
							}
							else
								child.Layout(g);
						}
					
						// Position it horizontally next to the last child and add extra ItemSpacing,
						// the last child will not apply extra ItemSpacing
						child.Location = loc;

						// only non-zero width children following other children will apply left ItemSpacing
						if (child.Width > 0)
						{
							// The first non-zero-width child ends the empty-row state, so a later
							// trailing gap can be removed.
							firstItemInRow = false;
							loc.X += child.Width + itemSpacing;
						}

						// check the common height between previous elements and the current element
						if (child.Height > size.Height)
						{
							size.Height = child.Height;
						}
					}
				}

				// remove the space added after the last child
				// only if there's at least one non zero width child
				if (!firstItemInRow)
					loc.X -= itemSpacing;

				// The trailing spacing is already removed here. For example, with rect.X 10,
				// widths 40 and 60 and spacing 5, loc.X ends at 115 and the width is 105.
				size.Width = loc.X - rect.X;
			}

				// Right to left
			else
			{
				// start from the right edge
				loc.X += rect.Width;

				// adjust this layout at the end to let the 1st row
				// fit into the content bounds
				int firstChildX = loc.X;

				foreach (Element child in Children)
				{
					if (child.Visible)
					{
						if (child.IsDirty)
						{
							// Same stretch rule as the left-to-right pass.
							bool restoreAutoHeight = false;

							// If we are going to align the child vertically, fill the
							// available height

							if (theme.VerticalAlignment == Alignment.BaseLine)
							{
								if (!AutoHeight && child.AutoHeight)
								{
									restoreAutoHeight = true;
									child.Height = rect.Height;
								}
								child.Layout(g);

								if (restoreAutoHeight)
									// Restore the child's AutoHeight property
									child.SetFlags(ElementFlags.AutoHeight, true, false);
							}
							else
								child.Layout(g);

						}

						// In right-to-left order loc.X is the right edge of the next child.
						int left = loc.X - child.Width;

						child.Location = new Point(left, loc.Y);

						// firstChildX keeps the leftmost edge reached, which may lie left of the
						// content bounds.
						if (left < firstChildX)
							firstChildX = left;

						// Position it horizontally next to the last child and add extra ItemSpacing
						// only non-zero width elements add the spaces

						// only non-zero width children following other children will apply left ItemSpacing
						if (child.Width > 0)
						{
							firstItemInRow = false;
							// Spacing is subtracted together with the width, so the next child's
							// right edge sits one gap left of this child.
							loc.X -= child.Width + itemSpacing;
						}

						// check the common height between previous elements and the current element
						if (child.Height > size.Height)
						{
							size.Height = child.Height;
						}
					}
				}

				// remove the space added after the last child
				// only if there's at least one non zero width child
				if (!firstItemInRow)
					loc.X += itemSpacing;

				// The width is measured back from the right edge because the children grew
				// leftward.
				size.Width = rect.Right - loc.X;

				if (AutoWidth)
				{
					// replace the controls which start before original
					int xOffset = rect.X - firstChildX;

					if (xOffset > 0)
					{
						foreach (Element child in Children)
						{
							if (child.Visible)
								child.Location = new Point(child.Left + xOffset, child.Top);
						}
					}
				}
			}

			// The measured row size is passed on so the panel can size itself to its content.
			SizeToContent(g, false, size);
		}
		else
		{
			// In wrapping mode an unchanged panel keeps its current child positions.
			if (!IsDirty)
				return;

			//
			// layouts its children in rows, starting a new row when
			// the next child doesn't fit into the content bounds
			//
			Rectangle rect = ContentBounds;
			Point loc = rect.Location;
			bool firstItemInRow = true;	// first child doesn't have left space

			Style theme = RenderStyle;
			int itemSpacing = theme.ChildSpacing.Width;
			int lineSpacing = theme.ChildSpacing.Height;

			int rowHeight = 0;

			// RightToLeft is read once, so all rows in this pass use the same direction.
			bool RightToLeftMode = RightToLeft;	// caches the current indication

			// Right-to-left rows start from the right edge of the content bounds.
			if (RightToLeftMode)
				loc.X += rect.Width;


			// Layout and position the visible children
			foreach (Element child in Children)
			{
				if (child.Visible)
				{
					if (child.IsDirty)
					{
						child.Layout(g);
					}

					if (!RightToLeftMode)
					{
						// start a new row if there is not enough space on the right
						// for the current child
						if (!firstItemInRow && loc.X + child.Width > rect.Right)
						{
							firstItemInRow = true;
							// start a new row

							loc.Y += rowHeight + lineSpacing;

							// back to the 1st column
							loc.X = rect.X;

							rowHeight = 0;
						}

						child.Location = loc;

						// A zero-width child takes the current position but does not advance it,
						// does not count as the row's first item, and does not set the row height.
						if (child.Width > 0)
						{
							firstItemInRow = false;
							rowHeight = Math.Max(rowHeight, child.Height);

							// advance the position to right
							loc.X += child.Width + itemSpacing;
						}
					}		// if (!RightToLeftMode)

						// Right to left
					else
					{
						// start a new row if there is not enough space on the left
						// for the current child
						if (!firstItemInRow && loc.X - child.Width < rect.X)
						{
							firstItemInRow = true;

							// start a new row
							loc.Y += rowHeight + lineSpacing;

							// back to the 1st column
							loc.X = rect.Right;

							rowHeight = 0;
						}

						// aligns to the right
						child.Location = new Point(loc.X - child.Width, loc.Y);

						if (child.Width > 0)
						{
							firstItemInRow = false;
							rowHeight = Math.Max(rowHeight, child.Height); // use the tallest child in the same row

							// advance the position to left
							loc.X -= child.Width + itemSpacing;
						}
					}
				}
			}
		}
	}

	protected override void AlignChildren(Graphics g)
	{
		if (!_autocompletepathmode)
		{
			// Align children vertically within each layout line
			if (HasChildren)
			{
				Style theme = RenderStyle;
				Rectangle rect = ContentBounds;

				bool rtl = RightToLeft;

				switch (theme.VerticalAlignment)
				{
					case Alignment.Near:
						// no change if near alignment is specified
					case Alignment.Middle:
						// no change if middle alignment is specified
						break;
					case Alignment.BaseLine:
						// Fill the height of the content area for each child
						AlignChildHorizontally(g, false);

						break;
					default:
						// other alignment align the current line
						for (int l = 0; l < Children.Count; l++)
						{
							// Each child is aligned on its own as a one-item line.
							AlignVertically(rect,
								theme.VerticalAlignment,
								l,
								1//colCount
								);
						}
						break;
				}

				// Align children horizontally over the entire layout 
				switch (theme.HorizontalAlignment)
				{
					case Alignment.Near:
						// no change if near alignment is specified
					case Alignment.Middle:
						// no change if middle alignment is specified
						break;
					case Alignment.BaseLine:
						// Fill the entire width of content area for a single child
						if (Children.Count == 1)
						{
							AlignChildHorizontally(g, true);
							break;
						}

						AlignHorizontally(rect,
							theme.HorizontalAlignment,
							0,
							Children.Count);
						break;
					default:
						AlignHorizontally(rect,
							theme.HorizontalAlignment,
							0,
							Children.Count);
						break;
				}	// switch by HorizontalAlignment

			} // if HasChildren
		}
		else
		{
			// group the children by their position, each vertical group
			// will be horizontally aligned

			if (HasChildren)
			{
				Style theme = RenderStyle;
				Rectangle rect = ContentBounds;

				// find the 1st visible child in the panel
				int curr_index = 0;
				// Invisible leading children are skipped, so the first line starts at the first
				// visible child.
				for (; curr_index < Children.Count; curr_index++)
				{
					// break if a visible child is found
					if (Children[curr_index].Visible)
						break;
				}

				// only proceed if found one existing visible child 
				if (curr_index < Children.Count)
				{
					// Align children horizontally within each layout line
					switch (theme.HorizontalAlignment)
					{
						case Alignment.Near:
							// no change if near alignment is specified
						case Alignment.Middle:
							// no change if middle alignment is specified
							break;
						default :
							// Lines are found by an increase in Top between visible children. This
							// relies on LayoutChildren having placed the rows in child order, top
							// to bottom.
							int currLineTop = Children[curr_index].Top;
							for (int k = curr_index + 1; k < Children.Count; k ++)
							{
								Element child = Children[k];
								if (child.Visible)
								{
									// end of the line is found
									if (child.Top > currLineTop)
									{
										// align the current line horizontally
										AlignHorizontally(rect,
											theme.HorizontalAlignment,
											curr_index,
											k - curr_index);
										// move to the next line
										curr_index = k;
										currLineTop = child.Top;
									}
								}
							}

							// align the last line
							AlignHorizontally(rect,
								theme.HorizontalAlignment,
								curr_index,
								Children.Count - curr_index);

							break;
					}
				}
			} // if HasChildren
		}
	}

	/// <summary>
	/// Stretches the visible children for BaseLine alignment
	/// </summary>
	/// <param name="g"></param>
	/// <param name="fit">false = fill the height, true = fill the width</param>
	private void AlignChildHorizontally(Graphics g, bool fit)
	{
		// The content size is the target for both stretch directions.
		Size childSize = ContentBounds.Size;

		bool rtl = RightToLeft;

		foreach (Element child in Children)
		{
			if (child.Visible)
			{
				Rectangle bounds = child.Bounds;

				// Filling the height of the content area
				if (!fit)
				{
					// Current scheme just maintains a uniform height
					bounds.Height = childSize.Height;
				}
					// Filling the width of the content area,
					// in RTL the child keeps its right edge
				else
				{
					if (!rtl)
					{
						// Current scheme just maintains a uniform width
						bounds.Width = childSize.Width;
					}
					else
					{
						// Adjust total width
						int widthDiff = childSize.Width - bounds.Width;

						bounds.Width += widthDiff;

						bounds.X -= widthDiff;

					}
				}

				// Make the child fit the new bounds
				child.SetBounds(g, bounds);
			}
		}
	}
	#endregion
}
