/*
 * Reads the last operating system error code, looks up its system message text and throws it as an
 * exception, using a generic message when no text comes back.
 */
namespace BRITETIX.SystemUtilities
{

using System;
using BRITETIX.WindowsAPI;

public class Errors
{
    public static void RaiseLastOSError()
    {
        uint ErrorCode = BRITETIX.WindowsAPI.Errors.GetLastError();
        string Message = SysErrorMessage(ErrorCode);
        // An empty lookup result gets a fixed message instead of an empty one.
        if (Message == "")
            throw new Exception("An unknown operating system error has occurred.");
        Message = "Operating system error:\r\n" + Message;
        throw new Exception(Message);
    }

    public static string SysErrorMessage(uint ErrorCode)
    {
        uint dwFlags = BRITETIX.WindowsAPI.Errors.FORMAT_MESSAGE_FROM_SYSTEM
            | BRITETIX.WindowsAPI.Errors.FORMAT_MESSAGE_IGNORE_INSERTS
            | BRITETIX.WindowsAPI.Errors.FORMAT_MESSAGE_ARGUMENT_ARRAY;
        string result;
        // The text arrives through the out parameter, with 512 passed as the buffer size.
        BRITETIX.WindowsAPI.Errors.FormatMessage(dwFlags, IntPtr.Zero, ErrorCode, 0u, out result, IntPtr.Zero, 512);
        return result;
    }
}

}
