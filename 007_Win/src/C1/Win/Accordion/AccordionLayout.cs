using System.Drawing;

using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Drawing.Imaging;

using C1.Framework;
using C1.Win.Accordion;
using C1.Win.Accordion.Styles;
using C1.Win.Themes;
using C1.Win.Util;

namespace C1.Win.Accordion
{
	/// <summary>
	/// Accordion container panel.
	/// </summary>
	internal class AccordionLayout : BasePanel, ICommandHost
	{
		private C1Accordion _owner;
		private bool _inUpdateThemes;

		/// <summary>
		/// Initializes a new instance of the AccordionLayout class.
		/// </summary>
		public AccordionLayout(C1Accordion control, Orientation orient)
		{
			_owner = control;

			this.LayoutOrientation = orient;
			this.Style = new Style();
		}

		/// <summary>
		/// The orientation of the children - horizontal or vertical.
		/// </summary>
		public Orientation LayoutOrientation
		{
			get { return GetFlags(ElementFlags.Horizontal) ? Orientation.Horizontal : Orientation.Vertical; }
			set { if (SetFlags(ElementFlags.Horizontal, (value == Orientation.Horizontal))) SetDirty(); }
		}

		/// <summary>
		/// Overridden. Layout the panel's children.
		/// </summary>
		public override void Layout(Graphics g)
		{
			if (!_owner.IsInitializing && this.IsDirty)
			{
				// Vertical fixes the width and lets the height follow the content; horizontal does
				// the reverse.
				if (LayoutOrientation == Orientation.Vertical)
				{
					AutoWidth = false;
					AutoHeight = true;
				}
				else
				{
					AutoWidth = true;
					AutoHeight = false;
				}

				RebuildChildren();

				LayoutChildren(g);
				AlignChildren(g);

				// SetDirty(false) must come before RefreshPages so that a page's UpdateThemes
				// cannot start this layout again.
				SetDirty(false); // do it BEFORE the update theme to prevent recursive loop

				RefreshPages();
			}
		}

		internal void RebuildChildren()
		{
			// Leave Children alone while ApplyTheme is looping over it, so the collection being
			// enumerated is not changed.
			if (!_inUpdateThemes)
			{
				Children.Clear();
				for (int i = 0; i < _owner.Pages.Count; i++)
				{
					Children.Add(_owner.Pages[i].Element);
				}
			}
		}

		internal void RefreshPages()
		{
			for (int i = 0; i < _owner.Pages.Count; i++)
			{
				_owner.Pages[i].UpdateBounds();
			}
		}

		/// <summary>
		/// Overridden. Layout the panel's children.
		/// </summary>
		protected override void LayoutChildren(Graphics g)
		{
			// get real size for header panels which will be updated in PanelPaint:
			Rectangle rcPanel = this.ContentBounds;
			Point pt = rcPanel.Location;
			Size size = Size.Empty;
			Style style = this.RenderStyle;
			int xSpace = style.ChildSpacing.Width;
			int ySpace = style.ChildSpacing.Height;
			bool horiz = GetFlags(ElementFlags.Horizontal);

			if (horiz && style.VerticalAlignment == Alignment.Stretch ||
				!horiz && style.HorizontalAlignment == Alignment.Stretch)
			{
				foreach(Element elm in Children)
					// all elements will need sizing (headers will not resize themselves:
					elm.SetFlags(ElementFlags.Updating, true);
			}

			bool firstElm = true;
			int minLeft = 0;

			if (RightToLeft)
			{
				// In right-to-left mode, placement starts at the right edge and moves leftward.
				// minLeft tracks the leftmost child edge.
				pt.X += rcPanel.Width;
				minLeft = pt.X;
			}

			foreach (Element elm in Children)
			{
				// Children that are not AccordionPage are not placed or measured.
				AccordionPage page = elm as AccordionPage;
				if (page != null)
				{
					if (elm.Visible)
					{
						if (elm.IsDirty)
						{
							if (horiz)
							{
								// set the height of the headers in this container to the height of the owner c1accordion: 
								page.Header.Height = _owner.Height;
							}
							else // vertical
							{
								// set the width of the headers in this container to the width of the owner c1accordion:
								page.Header.Width = _owner.Width;
							}

							// first, if AutoSize==false, resize the pages and headers to the maximum size:
							bool setFlag = false;
							if (horiz && style.VerticalAlignment == Alignment.Stretch)
							{
								// Stretch the child to the panel height for this layout only, then
								// mark it auto-height again afterwards.
								if (!AutoHeight && elm.AutoHeight)
								{
									setFlag = true;
									elm.Height = rcPanel.Height;
								}
								elm.Layout(g);
								if (setFlag)
									elm.SetFlags(ElementFlags.AutoHeight, true, false);
							}
							else if (!horiz && style.HorizontalAlignment == Alignment.Stretch)
							{
								if (!AutoWidth && elm.AutoWidth)
								{
									setFlag = true;
									elm.Width = rcPanel.Width;
								}
								elm.Layout(g);
								if (setFlag)
									elm.SetFlags(ElementFlags.AutoWidth, true, false);
							}
							else
								elm.Layout(g);
						}

						if (!RightToLeft)
						{
							// now, lay them out:
							elm.Location = pt;
						}
						else
						{
							// The child's right edge sits at pt.X.
							int newLeft = pt.X - elm.Width;
							elm.Location = new Point(newLeft, pt.Y);
							if (newLeft < minLeft)
								minLeft = newLeft;
						}

						if (horiz)
						{
							// A zero-width child does not move the position and does not count as
							// placed, so a trailing spacing is only removed after a real advance.
							if (elm.Width > 0)
							{
								firstElm = false;
								if (!RightToLeft)
									pt.X += elm.Width + xSpace;
								else
									pt.X -= elm.Width + xSpace;
							}
							if (elm.Height > size.Height)
								size.Height = elm.Height;
						}
						else
						{
							if (elm.Height > 0)
							{
								firstElm = false;
								pt.Y += elm.Height + ySpace;
							}
							if (elm.Width > size.Width)
								size.Width = elm.Width;
						}
					}
				}
			}

			// handle size according to direction:
			if (horiz)
			{
				if (!RightToLeft)
				{
					// Drop the spacing added after the last child. Example: widths 50 and 30 with
					// spacing 4 give 84.
					if (!firstElm) pt.X -= xSpace;
					size.Width = pt.X - rcPanel.X;
				}
				else
				{
					if (!firstElm) pt.X += xSpace;
					size.Width = rcPanel.Right - pt.X;
				}
			}
			else
			{
				if (!firstElm) pt.Y -= ySpace;
				size.Height = pt.Y - rcPanel.Y;
			}

			// With right-to-left and AutoWidth, shift every visible child so the leftmost one
			// starts at the content's left edge. Example: X=0, width 200, children 50 and 30,
			// spacing 4: minLeft is 116, so the offset is -116.
			if (RightToLeft && AutoWidth)
			{
				int offset = rcPanel.X - minLeft;
				if (offset != 0)
				{
					foreach(Element elm in Children)
						if (elm.Visible)
							elm.Location = new Point(elm.Left + offset, elm.Top);
				}
			}

			// size us to our content plus a little white space:
			SizeToContent(g, false, size);
		}

		protected override void OnRightToLeftChanged()
		{
			foreach(AccordionPage c in Children)
				c.IsRightToLeft = RightToLeft;
		}

		public void ApplyTheme(C1.Win.Themes.BaseThemeProvider themeProvider, bool bySystem, int zoomFactor)
		{
			// CurrentTheme must be an AccordionStyles, or the cast throws.
			var accordionStyles = (AccordionStyles)themeProvider.CurrentTheme;
			this.Style.Padding = DpiHelper.ScaleToDPI(accordionStyles.Common.Padding, zoomFactor);

			_inUpdateThemes = true;
			foreach (AccordionPage c in Children)
				 c.ApplyTheme(themeProvider, bySystem, zoomFactor);
			_inUpdateThemes = false;

			// Padding changed, so the next Layout must run again.
			SetDirty(true);
		}

	}
}
