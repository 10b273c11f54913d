/*
 * A hit-testable row panel that makes its ribbon element invalidate its parent whenever IsHot
 * disagrees with the Hot bit of the changed flag.
 */
using C1.Framework;
using C1.Win.Ribbon;

internal class HotStateForwardPanel : RowPanel
{
	private XRibbonElement _xElement;

	internal HotStateForwardPanel(XRibbonElement xElement)
	{
		_xElement = xElement;
		HitTestable = true;
	}

	protected override void OnStateChanged(ElementFlags flag)
	{
		base.OnStateChanged(flag);
		if (IsHot != ((flag & ElementFlags.Hot) == ElementFlags.Hot))
			_xElement.InvalidateParent(true);
	}
}
