/*
 * Lists where a tab-strip button is placed: left, right, or following the tabs' edge.
 */
namespace BRITETIX.TabStrip
{
	public enum TabStripButtonAlignment
	{
		Left,
		Right,
		FollowTabEdge
	}
}
