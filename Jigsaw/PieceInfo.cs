using System.Drawing;


namespace Jigsaw
{
	/// <summary>
	/// Kept in a piece sprite's Tag: the piece's column (X) and row (Y) in the puzzle.
	/// </summary>
	internal class PieceInfo
	{
		public Point PositionInPuzzle;
	} // class PieceInfo
} // namespace
