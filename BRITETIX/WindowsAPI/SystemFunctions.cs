/*
 * Gathers shell-folder, path-size and COM result constants together with direct P/Invoke bindings
 * to three Windows functions, with no managed wrappers, so callers manage buffers and return codes
 * themselves. A folder path comes from SHGetFolderPath filling a caller-owned StringBuilder, with
 * the folder chosen by a CSIDL value and an SHGFP flag. Its int result is then checked against the
 * uint codes below.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
// ReSharper disable RedundantUsingDirective
using BRITETIX.SystemUtilities;
// ReSharper restore RedundantUsingDirective


namespace BRITETIX.WindowsAPI
{
  // SystemFunctions class.
  public static class SystemFunctions
  {
    #region Internal structures
    /// <summary>
    /// A StringBuilder passed to SHGetFolderPath needs at least this capacity, because the function
    /// writes up to MAX_PATH characters and the marshaller only provides the builder's capacity.
    /// </summary>
    public const int MAX_PATH            = 260;

    /// <summary>
    /// CSIDL values select the folder through SHGetFolderPath's nFolder argument; the numbering
    /// skips 0x000c to 0x000f and 0x001c, so these cannot be looped over as a contiguous range.
    /// </summary>
    public const int CSIDL_DESKTOP       = 0x0000;
    public const int CSIDL_INTERNET      = 0x0001;
    public const int CSIDL_PROGRAMS      = 0x0002;
    public const int CSIDL_CONTROLS      = 0x0003;
    public const int CSIDL_PRINTERS      = 0x0004;
    public const int CSIDL_PERSONAL      = 0x0005;
    public const int CSIDL_FAVORITES     = 0x0006;
    public const int CSIDL_STARTUP       = 0x0007;
    public const int CSIDL_RECENT        = 0x0008;
    public const int CSIDL_SENDTO        = 0x0009;
    public const int CSIDL_BITBUCKET     = 0x000a;
    public const int CSIDL_STARTMENU     = 0x000b;
    public const int CSIDL_DESKTOPDIRECTORY = 0x0010;
    public const int CSIDL_DRIVES        = 0x0011;
    public const int CSIDL_NETWORK       = 0x0012;
    public const int CSIDL_NETHOOD       = 0x0013;
    public const int CSIDL_FONTS         = 0x0014;
    public const int CSIDL_TEMPLATES     = 0x0015;
    public const int CSIDL_COMMON_STARTMENU        = 0x0016;
    public const int CSIDL_COMMON_PROGRAMS         = 0X0017;
    public const int CSIDL_COMMON_STARTUP          = 0x0018;
    public const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;
    public const int CSIDL_APPDATA       = 0x001a;
    public const int CSIDL_PRINTHOOD     = 0x001b;
    public const int CSIDL_ALTSTARTUP    = 0x001d;
    public const int CSIDL_COMMON_ALTSTARTUP = 0x001e;
    public const int CSIDL_COMMON_FAVORITES  = 0x001f;
    public const int CSIDL_INTERNET_CACHE    = 0x0020;
    public const int CSIDL_COOKIES       = 0x0021;
    public const int CSIDL_HISTORY       = 0x0022;

    /// <summary>
    /// Passed as dwFlags: CURRENT asks for the folder's present location, DEFAULT for its default
    /// location.
    /// </summary>
    public const uint SHGFP_TYPE_CURRENT = 0;
    public const uint SHGFP_TYPE_DEFAULT = 1;
    // Standard COM error codes (based on Winerror.h)
    public const uint S_OK            = 0x00000000;
    /// <summary>
    /// The high bit marks failure, so S_FALSE still counts as success; because SHGetFolderPath
    /// returns int, compare with (uint)result or test result &gt;= 0, since E_FAIL read as an int
    /// is -2147467259.
    /// </summary>
    public const uint S_FALSE         = 0x00000001;
    public const uint E_UNEXPECTED    = 0x8000FFFF;
    public const uint E_NOTIMPL       = 0x80004001;
    public const uint E_OUTOFMEMORY   = 0x8007000E;
    public const uint E_INVALIDARG    = 0x80070057;
    public const uint E_NOINTERFACE   = 0x80004002;
    public const uint E_POINTER       = 0x80004003;
    public const uint E_HANDLE        = 0x80070006;
    public const uint E_ABORT         = 0x80004004;
    public const uint E_FAIL          = 0x80004005;
    public const uint E_ACCESSDENIED  = 0x80070005;
    #endregion
    // Retrieves the number of milliseconds that have elapsed since the system was started.
    [DllImport("kernel32.dll", EntryPoint="GetTickCount")]
    public extern static uint GetTickCount();
    // Plays a waveform sound. The waveform sound for each sound type is identified by an entry in the registry.
    [DllImport("user32.dll", EntryPoint="MessageBeep")]
    public extern static void MessageBeep(int uType);
    // Searches for shell folder.
    [DllImport("shell32.dll", EntryPoint="SHGetFolderPath", CharSet=CharSet.Auto)]
    public extern static int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);
  }
}
