namespace Jigsaw
{
	/// <summary>
	/// What one edge of a piece has: nothing, a tab sticking out, or a hole cut in.
	/// </summary>
	public enum EdgeType
	{
		FlatEdge,
		Lug,
		Hole
	} // enum EdgeType
} // namespace
