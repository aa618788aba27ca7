namespace ManagedAudiere
{

public partial class File : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.File* m_File;

	/// <summary>
	/// Dispose(true) must complete before SuppressFinalize turns off the finalizer.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
