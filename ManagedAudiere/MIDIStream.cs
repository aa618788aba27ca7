namespace ManagedAudiere
{

public partial class MIDIStream : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.MIDIStream* m_MIDIStream;

	/// <summary>
	/// SuppressFinalize follows Dispose(true), so finalization is skipped only afterwards.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
