namespace ManagedAudiere
{

public partial class SampleBuffer : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.SampleBuffer* m_SampleBuffer;

	/// <summary>
	/// Finalization is suppressed only once Dispose(true) has returned normally.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
