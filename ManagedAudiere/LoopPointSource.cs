namespace ManagedAudiere
{

public partial class LoopPointSource : System.IDisposable
{
	/// <summary>
	/// Plain holder for one loop point's values; nothing here validates them.
	/// </summary>
	public class LoopPointInformation
	{
		public int location;
		public int target;
		public int loopCount;
	}

	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.LoopPointSource* m_LoopPointSource;

	/// <summary>
	/// SuppressFinalize comes after Dispose(true), so cleanup always runs first.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
