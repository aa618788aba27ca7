namespace ManagedAudiere
{

public partial class SoundEffect : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.SoundEffect* m_SoundEffect;
	
	/// <summary>
	/// Dispose(true) runs first, so finalization is suppressed only after cleanup.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
