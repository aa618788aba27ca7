using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
// ReSharper disable RedundantUsingDirective
using BRITETIX.SystemUtilities;
// ReSharper restore RedundantUsingDirective


namespace BRITETIX.WindowsAPI
{
  // Windows Messaging API class
  public static class Messaging
  {
    // Constants
    public const int HWND_BROADCAST = 0xffff;
    // Places a message in the message queue associated with the thread that created the specified window, and returns without waiting for the thread to process the message.
    [DllImport("user32.dll", EntryPoint="PostMessage", CharSet=CharSet.Auto, SetLastError=true)]
    private extern static int InternalPostMessage(IntPtr WindowHandle, uint Msg, IntPtr WParam, IntPtr LParam);
    // Defines a new window message that is guaranteed to be unique throughout the system.
    [DllImport("user32.dll", EntryPoint="RegisterWindowMessage", CharSet=CharSet.Auto, SetLastError=true)]
    private extern static uint InternalRegisterWindowMessage(string MessageIdentifier);
    // Sends the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and does not return until the window procedure has processed the message.
    [DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
    private extern static IntPtr InternalSendMessage(IntPtr WindowHandle, uint Msg, IntPtr WParam, IntPtr LParam);
    // Indicates to the system that a thread has made a request to terminate (quit).
    [DllImport("user32.dll", EntryPoint="PostQuitMessage")]
    private extern static void InternalPostQuitMessage(int ExitCode);
    // Dispatches incoming sent messages, checks the thread message queue for a posted message, and retrieves the message (if any exist).
    [DllImport("user32.dll", EntryPoint="PeekMessage", CharSet=CharSet.Auto)]
    private extern static int InternalPeekMessage(out Message msg, IntPtr hWND, uint MsgFilterMin, uint MsgFilterMax, uint RemoveMsg);

    // PostMessage
    public static bool PostMessage(IntPtr WindowHandle, uint Msg, IntPtr WParam, IntPtr LParam)
    {
      int result = InternalPostMessage(WindowHandle, Msg, WParam, LParam);
      return Convert.ToBoolean(result);
    }

    // PostMessage
    public static bool PostMessage(System.Windows.Forms.Message Message)
    {
      // Only the handle, message and two parameters are posted; the message identifier is cast
      // from int to uint without a range check.
      int result = InternalPostMessage(Message.HWnd, (uint)Message.Msg, Message.WParam, Message.LParam);
      return Convert.ToBoolean(result);
    }

    // PostMessageRaisingExceptions
    public static void PostMessageRaisingExceptions(IntPtr WindowHandle, uint Msg, IntPtr WParam, IntPtr LParam)
    {
      // PostMessage returns nonzero on success, so false here means the post failed and the last
      // OS error describes why.
      if (!PostMessage(WindowHandle, Msg, WParam, LParam))
        BRITETIX.SystemUtilities.Errors.RaiseLastOSError();
    }

    // PostMessageRaisingExceptions
    public static void PostMessageRaisingExceptions(System.Windows.Forms.Message Message)
    {
      if (!PostMessage(Message.HWnd, (uint)Message.Msg, Message.WParam, Message.LParam))
        BRITETIX.SystemUtilities.Errors.RaiseLastOSError();
    }

    // RegisterWindowMessage
    public static uint RegisterWindowMessage(string MessageIdentifier)
    {
      return InternalRegisterWindowMessage(MessageIdentifier);
    }

    // RegisterWindowMessageRaisingExceptions
    public static uint RegisterWindowMessageRaisingExceptions(string MessageIdentifier)
    {
      // Zero is the only failure value of RegisterWindowMessage, so any nonzero identifier is a
      // registered message; the same string always yields the same identifier within a session.
      uint result = RegisterWindowMessage(MessageIdentifier);
      if (result == 0)
        BRITETIX.SystemUtilities.Errors.RaiseLastOSError();
      return result;
    }

    // SendMessage
    public static IntPtr SendMessage(IntPtr WindowHandle, uint Msg, IntPtr WParam, IntPtr LParam)
    {
      // Blocks until the target window procedure has processed the message; the return value's
      // meaning depends on the message sent.
      return InternalSendMessage(WindowHandle, Msg, WParam, LParam);
    }

    // PostQuitMessage
    public static void PostQuitMessage(int ExitCode)
    {
      // Only posts a quit request to the calling thread's queue; it does not end the thread
      // itself.
      InternalPostQuitMessage(ExitCode);
    }

    // PeekMessage
    public static bool PeekMessage(out Message msg, IntPtr hWND, uint MsgFilterMin, uint MsgFilterMax, uint RemoveMsg)
    {
      // Nonzero means a message was available; RemoveMsg decides whether it is taken off the
      // queue, and a filter range of 0 to 0 accepts all messages.
      int result = InternalPeekMessage(out msg, hWND, MsgFilterMin, MsgFilterMax, RemoveMsg);
      return Convert.ToBoolean(result);
    }
  }
}
