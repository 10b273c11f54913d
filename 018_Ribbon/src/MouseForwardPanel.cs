/*
 * A hit-testable row panel that passes mouse input to its ribbon element without calling the base
 * handlers. A left press starts a bar drag, a right press and release drive the context menu, and
 * other buttons are ignored.
 */
using C1.Framework;
using C1.Win.Ribbon;

internal class MouseForwardPanel : RowPanel
{
	private XRibbonElement _xElement;

	internal MouseForwardPanel(XRibbonElement xElement)
	{
		_xElement = xElement;
		HitTestable = true;
	}

	public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
	{
		switch (e.Button)
		{
			case System.Windows.Forms.MouseButtons.Left:
				_xElement.StartBarDrag();
				break;

			case System.Windows.Forms.MouseButtons.Right:
				_xElement.OnContextMenuDown(e);
				break;
		}
	}


	public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
	{
		if (e.Button == System.Windows.Forms.MouseButtons.Right)
		{
			_xElement.OnContextMenuUp(e);
		}
	}
}
