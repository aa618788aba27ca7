/*
 * Groups a piece's four sides, a flag cleared whenever one of its edges moves, and its body
 * rectangle.
 */
using BRITETIX;
using System.Drawing;


namespace Jigsaw
{
	public class PieceDetails
	{
		public EdgeDetails Left;
		public EdgeDetails Top;
		public EdgeDetails Right;
		public EdgeDetails Bottom;
		public bool LugsAndHolesHaveBeenCheckedForCollisions;
		public Rectangle RectangularPart;
	} // class PieceDetails
} // namespace
