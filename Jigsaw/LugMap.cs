using BRITETIX;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;


namespace Jigsaw
{
	public class LugMap
	{
		private int FNumberOfPiecesWide;
		private int FNumberOfPiecesHigh;
		private PieceDetails[,] PieceArray;
		private int FLugSize;
		private int FLugOffset;
		private Size FPieceSize;
		private Size FPieceSizePlusBorders;
		private string FOutputFolder;

		[IndexerName("Pieces")]
		public PieceDetails this[int x, int y]
		{
			get{return PieceArray[x,y];}
			set{PieceArray[x,y] = value;}
		} // this

		private void InitializeArray()
		{
			for (int Y = 0; Y <= NumberOfPiecesHigh - 1; Y ++)
			{
				for (int X = 0; X <= NumberOfPiecesWide - 1; X ++)
				{
					this[X, Y] = new PieceDetails();
				} // for
			} // for
		} // InitializeArray

		Random rnd = new Random();

		// This function initializes the puzzle piece array. A puzzle
		// is created with Lugs or Tabs and corresponding Holes on
		// the edges of each puzzle piece.
		// This function has taken some work to understand, and
		// I have attempted to clarify how this puzzle works. See
		// illustration below:
		/******************************************************************
	   Algorithm:

	      +-------+-------+-------+-------+-------+
	      |   A   |   B   |   C   |   D   |   E   |
	      |       |       |       |       |       |
	      |   F   |   G   |   H   |   I   |   J   |
	      |       |       |       |       |       |
	      +-------+-------+-------+-------+-------+
	      |   K   |   L   |   M   |   N   |   O   |
	      |       |       |       |       |       |
	      |   P   |   Q   |   R   |   S   |   T   | <-- T is the bottom right corner piece
	      |       |       |       |       |       |
	      +-------+-------+-------+-------+-------+

	      The top left corner piece is A. The algorithm will randomly
	      pick if the edge of A that is shared with B is a lug or a
	      hole. Likewise, the edge of A that is shared with F will
	      also be randomly determined. Thus, the two edges on the right
	      and bottom of "A" piece are randomly populated. For the "B"
	      piece, the algorithm notices that the edge of "B" that
	      is shared with "A" has already been randomly chosen. Now,
	      since the edge between B and A is already picked, the
	      algorithm gives B the opposite type on that edge. If A has
	      a lug on the edge between A and B, then B will have a hole
	      there. If A has a hole there, then B will have a lug there.
	      The edge between B and C and the edge between B and G will
	      be randomly chosen. This process is followed for most of
	      the pieces, but
	      special consideration must be taken for the edges of pieces
	      that are on the puzzle's border. In this case, "A", "B", "C",
	      "D", and "E" are on the puzzle's border. "A" does not have
	      a piece to its left nor a piece above it, so its left and
	      top sides are flat, while the line between
	      A and B will be randomly chosen to be a lug or hole, and the
	      line between A and F will also be so determined. For pieces
	      "B", "C", and "D",
	      we know that the edge between these pieces and the
	      pieces above them are flat-sided, since there are no pieces
	      above B, C, and D. Thus, the top side of "B" is flat, and
	      the edge between "B" and "G" will be randomly chosen to be
	      a lug or a hole, as will the edge between
	      "B" and "C"; similarly for "C" and "D".
	      Now, when the algorithm
	      gets to "G", it sees that the top edge of G is shared with
	      B. It knows that the edge between G and B is a lug or
	      hole, so it chooses the opposite piece to be on the
	      line between B and G. Thus, if B has a lug to its right,
	      C will have a hole to its left... etc. In a similar
	      process, we complete a jigsaw of any size.


	   ******************************************************************/
		public LugMap(int _NumberOfPiecesWide, int _NumberOfPiecesHigh)
		{
			// The array is indexed [column, row], so the width comes first.
			PieceArray = new PieceDetails[_NumberOfPiecesWide, _NumberOfPiecesHigh];
			FNumberOfPiecesWide = _NumberOfPiecesWide; // readonly
			FNumberOfPiecesHigh = _NumberOfPiecesHigh; // readonly
			InitializeArray();
		} // LugMap

		public void DetermineInitialLugAndHolePositionsForAllPieces()
		{
			for (int Y = 0; Y <= NumberOfPiecesHigh - 1; Y ++)
			{
				for (int X = 0; X <= NumberOfPiecesWide - 1; X ++)
				{
					// Every edge starts flat and only an edge shared with a neighbour is given a
					// tab or hole, so the outer border of the puzzle stays flat.
					this[X, Y].Left.EdgeType = EdgeType.FlatEdge;
					if (X > 0)
					{
						// left side doesn't have a flat edge
						this[X, Y].Left.LugOrHolePosition = this[X - 1, Y].Right.LugOrHolePosition;
						this[X, Y].Left.EdgeType = GetOppositeEdgeType(this[X - 1, Y].Right.EdgeType);
					} // if

					this[X, Y].Right.EdgeType = EdgeType.FlatEdge;
					if (X < NumberOfPiecesWide - 1)
					{
						// right side doesn't have a flat edge
						this[X, Y].Right.LugOrHolePosition =
							GetRandomVerticalLugOrHolePosition();
						this[X, Y].Right.EdgeType =
							GetRandomNonFlatEdgeType();
					} // if

					this[X, Y].Top.EdgeType = EdgeType.FlatEdge;
					if (Y > 0)
					{
						// Top side doesn't have a flat edge
						this[X, Y].Top.LugOrHolePosition = this[X, Y-1].Bottom.LugOrHolePosition;
						this[X, Y].Top.EdgeType = GetOppositeEdgeType(this[X, Y - 1].Bottom.EdgeType);
					} // if

					this[X, Y].Bottom.EdgeType = EdgeType.FlatEdge;
					if (Y < NumberOfPiecesHigh - 1)
					{
						// bottom side doesn't have a flat edge
						this[X, Y].Bottom.LugOrHolePosition =
							GetRandomHorizontalLugOrHolePosition();
						this[X, Y].Bottom.EdgeType =
							GetRandomNonFlatEdgeType();
					} // if
				} // for
			} // for
		} // DetermineInitialLugAndHolePositionsForAllPieces

		public EdgeType GetRandomNonFlatEdgeType()
		{
			EdgeType Result = EdgeType.Lug;
			// Next(999) gives 0 to 998, so a hole comes up a little less than half the time (499
			// in 999).
			if (rnd.Next(999) >= 500) Result = EdgeType.Hole;
			return Result;
		} // GetRandomNonFlatEdgeType

		public EdgeType GetOppositeEdgeType(EdgeType AnEdgeType)
		{
			EdgeType Result;
			switch (AnEdgeType) 
			{
				case EdgeType.Lug:
					Result = EdgeType.Hole;
					break;
				case EdgeType.Hole: 
					Result = EdgeType.Lug;
					break;
				// A flat edge stays flat, because there is no neighbour to match.
				default:
					Result = EdgeType.FlatEdge;
					break;
			}  // switch
			return Result;
		} // GetOppositeEdgeType

		public int GetRandomVerticalLugOrHolePosition()
		{
			// determines a number between 0 and
			//        PieceSize.Height-LugSize-EdgeMarginSize*2-1
			return (rnd.Next(0,
				PieceSize.Height - LugSize - Math.Max(PieceSize.Height/10, 1)*2 - 1))
				+ LugSize/2
				+ Math.Max(PieceSize.Height/10, 1);
		} // GetRandomVerticalLugOrHolePosition

		public int GetRandomHorizontalLugOrHolePosition()
		{
			// determines a number between 0 and
			//        PieceSize.Width-LugSize-EdgeMarginSize*2-1
			return (rnd.Next(0,
				PieceSize.Width - LugSize - Math.Max(PieceSize.Width/10, 1)*2 - 1))
				+ LugSize/2
				+ Math.Max(PieceSize.Width/10, 1);
		} // GetRandomHorizontalLugOrHolePosition

	    // Lugs must be within the bounds. The following routine translates
		// the randomly chosen LugOrHolePosition to real picture drawing
		// rectangle boarders.
		public void FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(int x, int y)
		{
			// Each piece bitmap has a border LugSize wide on every side, so the body starts at
			// (LugSize, LugSize). LugOrHolePosition is measured from the body's corner, so each
			// ellipse adds LugSize to it.
			PieceArray[x,y].RectangularPart
				= new Rectangle(LugSize,
				LugSize,
				PieceSize.Width,
				PieceSize.Height);

			int HalfLugSize = LugSize/2;

			if (PieceArray[x,y].Left.EdgeType == EdgeType.Lug)
			{
				// A left tab sits out in the border at x = LugOffset. For example, with LugSize 20
				// and LugOffset 5, a position of 40 gives the box (5, 40 - 10 + 20 = 50, 20, 20).
				PieceArray[x,y].Left.Ellipse
					= new Rectangle(LugOffset, // x
					PieceArray[x,y].Left.LugOrHolePosition - HalfLugSize + LugSize, //y
				    LugSize,
					LugSize);
			} // if

			if (PieceArray[x,y].Left.EdgeType == EdgeType.Hole)
			{
				// A left hole is placed at LugSize - LugOffset, so it cuts into the body by the
				// same amount the matching tab sticks out.
				PieceArray[x,y].Left.Ellipse
					= new Rectangle(LugSize-LugOffset, // x
					PieceArray[x,y].Left.LugOrHolePosition - HalfLugSize + LugSize, //y
				    LugSize,
					LugSize); // width, height
			} // if

			if (PieceArray[x,y].Top.EdgeType == EdgeType.Lug)
			{
				PieceArray[x,y].Top.Ellipse
					= new Rectangle(PieceArray[x,y].Top.LugOrHolePosition - HalfLugSize + LugSize, // x
					LugOffset,
				    LugSize,
					LugSize); // width, height
			} // if

			if (PieceArray[x,y].Top.EdgeType == EdgeType.Hole)
			{
				PieceArray[x,y].Top.Ellipse
					= new Rectangle(PieceArray[x,y].Top.LugOrHolePosition - HalfLugSize + LugSize, // x
					LugSize - LugOffset, //y
					LugSize,
					LugSize); // width, height
			} // if


			if (PieceArray[x,y].Right.EdgeType == EdgeType.Lug)
			{
				PieceArray[x,y].Right.Ellipse
					= new Rectangle(LugSize+PieceSize.Width-LugOffset, // x
					PieceArray[x,y].Right.LugOrHolePosition - HalfLugSize + LugSize, // y
				    LugSize,
					LugSize); // width, height
			} // if

			if (PieceArray[x,y].Right.EdgeType == EdgeType.Hole)
			{
				PieceArray[x,y].Right.Ellipse
					= new Rectangle(PieceSize.Width+LugOffset, // x
					PieceArray[x,y].Right.LugOrHolePosition - HalfLugSize + LugSize, // y
					LugSize, // width
					LugSize); // Height
			} // if

			if (PieceArray[x,y].Bottom.EdgeType == EdgeType.Lug)
			{
				PieceArray[x,y].Bottom.Ellipse
					= new Rectangle(PieceArray[x,y].Bottom.LugOrHolePosition - HalfLugSize + LugSize, // x
					LugSize+PieceSize.Height-LugOffset, // y
				    LugSize,
					LugSize); // width, height
			} // if

			if (PieceArray[x,y].Bottom.EdgeType == EdgeType.Hole)
			{
				PieceArray[x,y].Bottom.Ellipse
					= new Rectangle(PieceArray[x,y].Bottom.LugOrHolePosition - HalfLugSize + LugSize, // x
					PieceSize.Height+LugOffset, // y
					LugSize, // width
					LugSize); // height
			} // if
		} // Function FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece

		public void FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPieces()
		{
			for (int Y = 0; Y <= NumberOfPiecesHigh - 1; Y ++)
			{
				for (int X = 0; X <= NumberOfPiecesWide - 1; X ++)
				{
					FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(
						X, Y);
				} // for
			} // for
		} // FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPieces

		public bool CheckForAndCorrectAnyLugOrHoleCollisions(int x, int y)
		{
			bool AnyCheckedFlagsHaveBeenSet = false;
			// The flag is set before any moves. A move on this piece clears it again.
			PieceArray[x, y].LugsAndHolesHaveBeenCheckedForCollisions = true;

			if (CollisionExistsBetweenHolesOrLugs(PieceArray[x,y].Top, PieceArray[x,y].Right))
			{
				AnyCheckedFlagsHaveBeenSet = true;
				// randomly choose to reposition either the top or the right
				if (rnd.Next(0, 999) >= 500)
				{
					RandomizeTopEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				}
				else
				{
					RandomizeRightEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				} // if
			} // if

			if (CollisionExistsBetweenHolesOrLugs(PieceArray[x,y].Right, PieceArray[x,y].Bottom))
			{
				AnyCheckedFlagsHaveBeenSet = true;
				// randomly choose to reposition either the right or the bottom
				if (rnd.Next(0, 999) >= 500)
				{
					RandomizeRightEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				}
				else
				{
					RandomizeBottomEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				} // if
			} // if

			if (CollisionExistsBetweenHolesOrLugs(PieceArray[x, y].Bottom, PieceArray[x, y].Left))
			{
				AnyCheckedFlagsHaveBeenSet = true;
				// randomly choose to reposition either the bottom or the left
				if (rnd.Next(0, 999) >= 500)
				{
					RandomizeBottomEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				}
				else
				{
					RandomizeLeftEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				} // if
			} // if

			if (CollisionExistsBetweenHolesOrLugs(PieceArray[x, y].Left, PieceArray[x, y].Top))
			{
				AnyCheckedFlagsHaveBeenSet = true;
				// randomly choose to reposition either the left or the top
				if (rnd.Next(0, 999) >= 500)
				{
					RandomizeLeftEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				}
				else
				{
					RandomizeTopEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(x, y);
				} // if
			} // if
			// Returns true if anything was moved. The caller uses this to restart its scan.
			return AnyCheckedFlagsHaveBeenSet;
		} // CheckForAndCorrectAnyLugOrHoleCollisions

		public void EliminateLugAndHoleCollisionsBetweenPieces()
		{
			bool AnyCheckedFlagsHaveBeenSet;
			bool AnyCheckedFlagsHaveBeenSetReturnValue;

			// After each fix the scan starts again from the top-left piece, because a move can
			// create new collisions in pieces that were already scanned. The loop ends only after
			// a full pass with no collisions. It has no limit on the number of passes.
			do 
			{
				AnyCheckedFlagsHaveBeenSet = false;

				for (int Y = 0; Y <= NumberOfPiecesHigh - 1; Y ++)
				{
					for (int X = 0; X <= NumberOfPiecesWide - 1; X ++)
					{
						AnyCheckedFlagsHaveBeenSetReturnValue
							= CheckForAndCorrectAnyLugOrHoleCollisions(X, Y);
						if (AnyCheckedFlagsHaveBeenSetReturnValue)
						{
							AnyCheckedFlagsHaveBeenSet = true;
							break;
						} //if
					} // for
					if (AnyCheckedFlagsHaveBeenSet) break;
				} // for
			} while 
				(AnyCheckedFlagsHaveBeenSet);
	
		} // EliminateLugAndHoleCollisionsBetweenPieces

		// draw and save individual pieces it to disk
		public void DrawAndSaveIndividualPiece(int x, int y, BitmapArray PuzzleBitmapArray)
		{
			SolidBrush Brush;

			// inner is a mask of the piece's shape: its red channel
			// becomes the transparency of the saved piece.
			// When we copy from the main puzzle picture, we must
			// not run off its borders. For example, if base indices
			// (375, 0) is in a piece
			// and we index (-1, 1) or (376, 1), we will
			// run off the indexing of the main puzzle
			// picture. Accessing negative index or an
			// index in the X plane that is greater than
			// the main puzzle size will cause an error.
	      using (var inner = new BitmapArray(PieceSizePlusBorders.Width,
				  PieceSizePlusBorders.Height))
			{

				// Draw pieces to the "inner" picture
				using (Graphics g = Graphics.FromImage(inner.Bitmap))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;

					// Clearing the mask to zero first makes everything outside the piece outline
					// fully transparent.
					Brush = new SolidBrush(Color.
						FromArgb(0, 0, 0, 0));
					Rectangle FilledAreaOfGraphics
						= new Rectangle(0,
						0,
						inner.Width,
						inner.Height);
					g.FillRectangle(Brush, FilledAreaOfGraphics);

					Brush.Color = Color.White;
					// Tabs are painted white to add to the shape. Holes are painted black to cut
					// into it. Holes are drawn after the body, so they cut into it.
					g.FillRectangle(Brush,
						PieceArray[x,y].RectangularPart);

					FillEdgeEllipse(PieceArray[x,y].Left, g, ref Brush);
					FillEdgeEllipse(PieceArray[x, y].Top, g, ref Brush);
					FillEdgeEllipse(PieceArray[x, y].Right, g, ref Brush);
					FillEdgeEllipse(PieceArray[x, y].Bottom, g, ref Brush);
					Brush.Dispose();
				} // using Graphics

				// Base indices, where X and Y are the lower edges
				// of the puzzle piece with borders. Notice that
				// the actual puzzle piece is in:
				// +---------+
				// |         |
				// |         |
				// |         |
				// |         |
				// |         |
				// +---------+
				// however, there is an extra space around the
				// edges that is white when we don't want to
				// keep any extra white space in the final
				// puzzle piece. Therefore, it is made
				// transparent by the above code.
				int BaseX;
				int BaseY; 		
				// This moves back by LugSize so the bordered bitmap lines up with the piece's
				// place in the whole picture. For example, piece (2, 0) with Width 100 and LugSize
				// 20 starts at (180, -20).
				BaseX = PieceSize.Width * x - LugSize;
				BaseY = PieceSize.Height * y - LugSize;

	      using (var outer = new BitmapArray(PieceSizePlusBorders.Width,
				  PieceSizePlusBorders.Height))
				{
					byte ARand;
					byte BRand;
					byte CRand;

					int CoeffR1, CoeffR2, CoeffRo;
					int CoeffG1, CoeffG2, CoeffGo;
					int CoeffB1, CoeffB2, CoeffBo;
					int PixelColor;
					int PixelTrans;

					// Next(0, 255) never returns 255. One random colour and one set of
					// coefficients is picked per piece, for the pixels that fall outside the
					// picture.
					ARand = (byte) rnd.Next(0, 255);
					BRand = (byte) rnd.Next(0, 255);
					CRand = (byte) rnd.Next(0, 255);
					PixelColor = GraphicUtilities.ARGBToInt(0, ARand, BRand, CRand);
					CoeffR1 = GetZeroOrOne();
					CoeffR2 = GetZeroOrOne();
					CoeffRo = GetZeroOrOne();
					// Some coefficients copy others instead of getting their own draw.
					CoeffG1 = CoeffR1;
					CoeffG2 = GetZeroOrOne();
					CoeffGo = GetZeroOrOne();
					CoeffB1 = GetZeroOrOne();
					CoeffB2 = CoeffR2;
					CoeffBo = GetZeroOrOne();

			      // read each pixel in the puzzle pieces with borders
					for (int Y = 0; Y <= PieceSizePlusBorders.Height - 1; Y ++)
					{
						for (int X = 0; X <= PieceSizePlusBorders.Width - 1; X ++)
						{
							int Yindex;
							int Xindex;
							Yindex = Y + BaseY;
							Xindex = X + BaseX;
							// Border pixels of edge pieces can lie outside the source picture.
							// Reading them would index out of range, so they are filled another
							// way.
							if ((Xindex >= 0) && (Xindex < PuzzleBitmapArray.Width) &&
									(Yindex >= 0) && (Yindex < PuzzleBitmapArray.Height))
							{
								// if inside the boundaries of the puzzle, draw
								// the pixel that corresponds to the basic puzzle.
								outer[X, Y] =
									PuzzleBitmapArray[Xindex, Yindex];
							} // if
							else
							{
								Nonsense(Y,
									CoeffR2,
									X,
									CoeffRo,
									CoeffR1,
									CoeffG2,
									CoeffG1,
									CoeffGo,
									CoeffB2,
									CoeffB1,
									CoeffBo,
									ref
									PixelColor);
							} // if

							// The mask's red channel becomes this pixel's alpha, so white is
							// opaque and black is transparent. The antialiased edges give partial
							// transparency.
							PixelTrans
								= inner.get_PixelsR(X, Y);

							outer.set_PixelsA(
								X,
								Y,
								PixelTrans
								);

							if (PixelTrans == 0)
							{
									Nonsense(Y,
									CoeffR2,
									X,
									CoeffRo,
									CoeffR1,
									CoeffG2,
									CoeffG1,
									CoeffGo,
									CoeffB2,
									CoeffB1,
									CoeffBo,
									ref
									PixelColor);
							} // if
						} // for
					} // for

					string theFileName;
					// Files are named "x,y.png". Any existing file with the same name is
					// overwritten.
					theFileName = System.IO.Path.Combine(OutputFolder,
						x + "," + y + ".png");
					outer.Bitmap.Save(theFileName, System.Drawing.Imaging.ImageFormat.Png);				
				} // using outer
			} // using inner
		} // DrawAndSaveIndividualPiece

		// Save all puzzle pieces - individually
		public void DrawAndSaveIndividualPieces(BitmapArray PuzzleBitmapArray)
		{
			for (int Y = 0; Y <= NumberOfPiecesHigh - 1; Y ++)
			{
				for (int X = 0; X <= NumberOfPiecesWide - 1; X ++)
				{
					DrawAndSaveIndividualPiece(X, Y, PuzzleBitmapArray);
				} // for
			} // for
		} // DrawAndSaveIndividualPieces

		public bool CollisionExistsBetweenHolesOrLugs(EdgeDetails Lug1, EdgeDetails Lug2)
		{
			double Radius1,
				Radius2;
			PointF Circle1Center, Circle2Center;
			bool Result = false;

			// A flat edge has no circle, so it cannot collide.
			if ((Lug1.EdgeType == EdgeType.FlatEdge)
				|| (Lug2.EdgeType == EdgeType.FlatEdge))
			{
				// no possibilities for lug and hole or hole and lug
				// intersections
				return Result;
			} // if

			// find centers and radii
			BRITETIXMath.CircleAsRectangleToCircleAsCenterAndRadius(Lug1.Ellipse,
				out Circle1Center, out Radius1);
			BRITETIXMath.CircleAsRectangleToCircleAsCenterAndRadius(Lug2.Ellipse,
				out Circle2Center, out Radius2);

			// add some padding to the radii of each circle, so that lugs and holes
			// don't run into each other
			Radius1 *= 1.1;
			Radius2 = Radius1;

			// check for points of intersection
			return BRITETIXMath.CirclesIntersect(Circle1Center, Circle2Center, Radius1, Radius2);
		} // CollisionExistsBetweenHolesOrLugs

		public void RandomizeTopEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(int x, int y)
		{
			int Phase = GetRandomHorizontalLugOrHolePosition();
			PieceArray[x,y].Top.LugOrHolePosition = Phase;
			if (y > 0)
			{
				PieceArray[x,y-1].Bottom.LugOrHolePosition = Phase;
			} // if
			// For y = 0 this indexes row -1 and throws, even though the if above guards the
			// neighbour write. The same pattern appears in the other Randomize methods at the
			// outer border.
			PieceArray[x, y].LugsAndHolesHaveBeenCheckedForCollisions = false;
			PieceArray[x, y-1].LugsAndHolesHaveBeenCheckedForCollisions = false;
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x, y);
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x, y-1);
		} // RandomizeTopEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions

		public void RandomizeBottomEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(int x, int y)
		{
			int Phase = GetRandomHorizontalLugOrHolePosition();
			PieceArray[x, y].Bottom.LugOrHolePosition = Phase;
			if (y + 1 < NumberOfPiecesHigh)
			{
				PieceArray[x,y+1].Top.LugOrHolePosition = Phase;
			} // if
			PieceArray[x,y].LugsAndHolesHaveBeenCheckedForCollisions = false;
			PieceArray[x,y+1].LugsAndHolesHaveBeenCheckedForCollisions = false;
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x, y);
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x, y + 1);
		} // RandomizeBottomEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions

		public void RandomizeLeftEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(int x, int y)
		{
			int Phase = GetRandomVerticalLugOrHolePosition();
			PieceArray[x,y].Left.LugOrHolePosition = Phase;
			if (x > 0)
			{
				PieceArray[x-1,y].Right.LugOrHolePosition = Phase;
			} // if
			PieceArray[x,y].LugsAndHolesHaveBeenCheckedForCollisions = false;
			PieceArray[x-1,y].LugsAndHolesHaveBeenCheckedForCollisions = false;
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x, y);
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x-1, y);
		} // RandomizeLeftEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions

		public void RandomizeRightEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions(int x, int y)
		{
			int Phase = GetRandomVerticalLugOrHolePosition();
			PieceArray[x,y].Right.LugOrHolePosition = Phase;
			if (x + 1 < NumberOfPiecesWide)
			{
				PieceArray[x+1,y].Left.LugOrHolePosition = Phase;
			} // if
			PieceArray[x,y].LugsAndHolesHaveBeenCheckedForCollisions = false;
			PieceArray[x+1,y].LugsAndHolesHaveBeenCheckedForCollisions = false;
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x, y);
			FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPiece(x+1, y);
		} // RandomizeRightEdgePositionUpdatingCollisionCheckFlagsAndDrawingPositions

		public int LugSize
		{
			get{return FLugSize;}
			set{FLugSize = value;}
		} // LugSize

		public int LugOffset
		{
			get{return FLugOffset;}
			set{FLugOffset = value;}
		} // LugOffset

		public Size PieceSize
		{
			get{return FPieceSize;}
			set{FPieceSize = value;}
		} // PieceSize

		public Size PieceSizePlusBorders
		{
			get{return FPieceSizePlusBorders;}
			set{FPieceSizePlusBorders = value;}
		} // PieceSizePlusBorders

		public int NumberOfPiecesWide
		{
			get {return FNumberOfPiecesWide;}
		}

		public int NumberOfPiecesHigh
		{
			get{return FNumberOfPiecesHigh;}
		}

		public string OutputFolder
		{
			get {return FOutputFolder;}
			set {FOutputFolder = value;}
		} // OutputFolder

		/// <summary>
		/// The brush's colour chosen here carries over to the next edge. A flat edge reuses the last
		/// colour on a zero-sized ellipse.
		/// </summary>
		private void FillEdgeEllipse(EdgeDetails AEdgeDetails, Graphics g, ref SolidBrush Brush)
		{
			if (AEdgeDetails.EdgeType == EdgeType.Lug) Brush.Color = Color.White;
			if (AEdgeDetails.EdgeType == EdgeType.Hole) Brush.Color = Color.Black;
			g.FillEllipse(Brush, AEdgeDetails.Ellipse);
		} // FillEdgeEllipse

		private int GetZeroOrOne()
		{
			int Result = 0;
			if (rnd.Next(0, 999) >= 500) Result = 1;
			return Result;
		} // GetZeroOrOne

		// creates random nonsense for the areas outside the edges of the
		// main picture / photograph.
		private void Nonsense(int DestY,
							int NonsenseYSelectionR, int DestX, int NonSenseXSelectionR,
							int NonsenseROffset,
							int NonsenseYSelectionG, int NonsenseXSelectionG,
							int NonsenseGOffset,
							int NonsenseYSelectionB, int NonsenseXSelectionB,
							int NonsenseBOffset,
							ref int NonsenseColor)
		{
			int ColorIntA;
			// Each channel is a 0/1 combination of X, Y and an offset, wrapped to 0 to 255. For
			// example, with coefficients 1, 1, 0 at (300, 10), the result is 310 % 256 = 54. This
			// is a simple pattern, not noise.
			ColorIntA = (DestY * NonsenseYSelectionR + DestX * NonSenseXSelectionR + NonsenseROffset) % 256;

			int ColorIntB;
			ColorIntB = (DestY * NonsenseYSelectionG + DestX * NonsenseXSelectionG + NonsenseGOffset) % 256;

			int ColorIntC;
			ColorIntC = (DestY * NonsenseYSelectionB + DestX * NonsenseXSelectionB + NonsenseBOffset) % 256;

			// The alpha is 0 here. The caller then sets the pixel's alpha from the mask.
			NonsenseColor = GraphicUtilities.ARGBToInt(0, ColorIntA, ColorIntB, ColorIntC);
		} // Nonsense
	} // class LugMap
} // namespace
