namespace Jigsaw
{
	/// <summary>
	/// The screen the program is showing.
	/// </summary>
	internal enum ProgramState
	{
		Title,
		Menu,
		Help,
		Game,
		WellDone,
		Exit
	} // enum ProgramState
} // namespace
