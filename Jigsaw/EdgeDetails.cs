/*
 * Describes one piece side: its kind, offset along the side, and drawn circle bounds.
 */
using BRITETIX;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Jigsaw
{
	public struct EdgeDetails
	{
		public EdgeType EdgeType;
		public int LugOrHolePosition;
		public Rectangle Ellipse;
	} // struct EdgeDetails
} // namespace
