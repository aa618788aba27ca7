namespace ManagedAudiere
{

public partial class MIDIDevice : System.IDisposable
{
	/* A wrapped pointer by the C# wrapper class */
	unsafe private global::audiere.MIDIDevice* m_MIDIDevice;

	/// <summary>
	/// Finalization is skipped only after Dispose(true) has run to completion.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
