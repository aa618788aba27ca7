namespace ManagedAudiere
{

public partial class SampleSource : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.SampleSource* m_SampleSource;

	/// <summary>
	/// SuppressFinalize runs only once Dispose(true) has returned without throwing.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
