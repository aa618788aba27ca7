namespace ManagedAudiere
{
public class MemoryFileBuffer : System.IDisposable
{
	unsafe private byte* my_buffer;
	private int size;
	/// <summary>
	/// The buffer must hold at least _size elements, or the copy loop throws.
	/// </summary>
	unsafe public MemoryFileBuffer(byte[] buffer, int _size)
	{
		int i;
		void* ptr;
		size = _size;

		ptr = NativeHeap.Allocate((uint)_size);
		my_buffer = (byte*)ptr;

		// copy the data from the buffer to my_buffer
		for (i = 0; i < size; i++)
		{
			*((byte*)ptr + i) = buffer[i];
		}
	}

	/// <summary>
	/// Frees the block held so far and adopts the given pointer; a later Dispose frees it through
	/// NativeHeap.
	/// </summary>
	unsafe public void UseNative(byte* buffer, int _size)
	{
		ReleaseNative();
		size = _size;
		my_buffer = buffer;
	}

	unsafe private void ReleaseNative()
	{
		if (my_buffer != null)
			NativeHeap.Free(my_buffer);
	}

	unsafe public byte* GetNative()
	{
		return my_buffer;
	}

	public int GetSize()
	{
		return size;
	}

	/// <summary>
	/// Returns a fresh managed copy; a size of zero yields an empty array.
	/// </summary>
	unsafe public byte[] GetBuffer()
	{
		int i;
		byte[] buffer = new byte[size];
		for (i = 0; i < size; i++)
		{
			buffer[i] = *(my_buffer + i);
		}
		return buffer;
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (my_buffer != null)
			{
				NativeHeap.Free(my_buffer);
				// Nulling the pointer makes any repeated Dispose skip the free.
				my_buffer = null;
			}
		}
		else
		{
			ReleaseNative();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
