namespace ManagedAudiere
{

public partial class AudioDevice : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.AudioDevice* m_AudioDevice;

	/// <summary>
	/// Finalization is skipped only after Dispose(true) has finished its cleanup.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
