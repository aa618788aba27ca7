namespace ManagedAudiere
{

public partial class CDDevice : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.CDDevice* m_CDDevice;

	/// <summary>
	/// Finalization is suppressed only if Dispose(true) completes without an exception.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
