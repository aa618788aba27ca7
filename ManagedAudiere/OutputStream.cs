namespace ManagedAudiere
{

public partial class OutputStream : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.OutputStream* m_OutputStream;

	/// <summary>
	/// Finalization is suppressed only after Dispose(true) has completed.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
