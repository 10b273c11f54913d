/*
 * Shows a DetachedPageCollection like any image sequence, detaching it from its pane on release.
 */
using C1.Win.FenleVel;

internal class DetachedDocumentHandler : EnumerableDocumentHandler
{
	public DetachedDocumentHandler(FenleVelPane preview, DetachedPageCollection pages)
		: base(preview, pages)
	{
	}

	protected override void Release()
	{
		((DetachedPageCollection)this.Document).Detach();
		base.Release();
	}
}
