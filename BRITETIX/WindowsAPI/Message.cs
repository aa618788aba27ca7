using System;
using System.Drawing;
// ReSharper disable RedundantUsingDirective
using BRITETIX.SystemUtilities;
// ReSharper restore RedundantUsingDirective


namespace BRITETIX.WindowsAPI
{
  // Message structure.
  public struct Message
  {
    /// <summary>Window handle.</summary>
    internal IntPtr hwnd;
    /// <summary>Message identifier.</summary>
    internal uint message;
    /// <summary>First message parameter.</summary>
    internal IntPtr wParam;
    /// <summary>Second message parameter.</summary>
    internal IntPtr lParam;
    /// <summary>Time at which the message was posted.</summary>
    internal uint time;
    /// <summary>Cursor position, in screen coordinates, when the message was posted.</summary>
    internal Point pt;
  }
}
