using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
// ReSharper disable RedundantUsingDirective
using BRITETIX.SystemUtilities;
// ReSharper restore RedundantUsingDirective


namespace BRITETIX.WindowsAPI
{
  // Windows Error API class.
  public static class Errors
  {
    #region Internal structures
    // Formatting flag constants
    public const int FORMAT_MESSAGE_ALLOCATE_BUFFER  = 0x00000100;
    /// <summary>
    /// Flags are combined with bitwise OR; the low byte (MAX_WIDTH_MASK) holds a line-width value
    /// rather than a flag.
    /// </summary>
    public const int FORMAT_MESSAGE_IGNORE_INSERTS   = 0x00000200;
    public const int FORMAT_MESSAGE_FROM_STRING      = 0x00000400;
    public const int FORMAT_MESSAGE_FROM_HMODULE     = 0x00000800;
    public const int FORMAT_MESSAGE_FROM_SYSTEM      = 0x00001000;
    public const int FORMAT_MESSAGE_ARGUMENT_ARRAY   = 0x00002000;
    public const int FORMAT_MESSAGE_MAX_WIDTH_MASK   = 0x000000FF;
    #endregion
    // Retrieves the calling thread's last-error code value.
    [DllImport("kernel32.dll", EntryPoint="GetLastError")]
    private extern static uint InternalGetLastError();
    // Generates the text string that corresponds to a specified error message.
    [DllImport("kernel32.dll", EntryPoint="FormatMessage", CharSet=CharSet.Auto, SetLastError=true)]
    private extern static uint InternalFormatMessage(uint Flags, IntPtr Source, uint MessageID, uint LanguageID, StringBuilder OutputBuffer, uint Size, IntPtr Arguments);

    // Retrieves the calling thread's last-error code value.
    public static uint GetLastError()
    {
      // The code that the runtime kept after the last native call imported with SetLastError=true
      // on this thread; a direct call to GetLastError could read a code that the runtime has
      // overwritten since.
      return (uint)Marshal.GetLastWin32Error();
    }

    // Generates the text string that corresponds to a specified error message.
    public static uint FormatMessage(uint Flags, IntPtr Source, uint MessageID, uint LanguageID, out string OutputBuffer, IntPtr Arguments, [DefaultParameterValue(32768)] int OutputBufferCapacity)
    {
      // Check input
      Debug.Assert((Flags & FORMAT_MESSAGE_ALLOCATE_BUFFER) == 0);
      // The capacity is passed to the native call as the buffer size, and FormatMessage fills at
      // most that many characters into the builder; allocation mode is asserted off because the
      // builder is caller-owned.
      Debug.Assert(OutputBufferCapacity <= 32768);
      Debug.Assert(OutputBufferCapacity > 0);
      // Prepare string builder
      StringBuilder buffer = new StringBuilder(OutputBufferCapacity);
      // Format string and trim it (we don't want stray null chars)
      uint result = InternalFormatMessage(Flags, Source, MessageID, LanguageID, buffer, (uint)buffer.Capacity, Arguments);
      // FormatMessage returns the number of characters stored, excluding the terminating null, or
      // zero on failure, so cutting the builder to that length drops any padding; on failure the
      // output becomes an empty string and zero is returned.
      buffer.Length = (int)result;
      // Output it
      OutputBuffer = buffer.ToString();
      // Return result
      return result;
    }
  }
}
