namespace ManagedAudiere
{
/// <summary>
/// The wrapper's unmanaged heap: blocks from Allocate stay where they are until Free.
/// </summary>
internal static class NativeHeap
{
	unsafe public static void* Allocate(uint size)
	{
		return (void*)System.Runtime.InteropServices.Marshal.AllocHGlobal((System.IntPtr)size);
	}

	unsafe public static void Free(void* block)
	{
		System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)block);
	}
}
}
