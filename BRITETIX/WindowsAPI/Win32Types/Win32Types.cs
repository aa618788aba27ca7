// ReSharper disable RedundantUsingDirective
using BRITETIX.SystemUtilities;
// ReSharper restore RedundantUsingDirective


namespace BRITETIX.WindowsAPI.Win32Types {
  /// <summary>
  /// Declares one static class per type name, each holding only a public static field Value of a
  /// fixed-size .NET primitive, so the class names serve as an index from each name to a .NET type
  /// of a given size and signedness. Several names share the same primitive. Value is a single
  /// static slot per class, not a per-instance value, so anything stored there is shared by every
  /// reader on every thread.
  /// </summary>
  internal static class @char {
    public static sbyte     Value;
  }
  internal static class        INT8 {
    public static sbyte     Value;
  }
  internal static class       SBYTE {
    public static sbyte     Value;
  }
  internal static class       @short {
    public static short     Value;
  }
  internal static class       short_int {
    public static short     Value;
  }
  internal static class       INT16 {
    public static short     Value;
  }
  internal static class       @int {
    public static int       Value;
  }
  internal static class       @long {
    public static int       Value;
  }
  internal static class       long_int {
    public static int       Value;
  }
  internal static class       INT32 {
    public static int       Value;
  }
  internal static class       LONG32 {
    public static int       Value;
  }
  /// <summary>
  /// BOOL is a 4-byte int rather than a C# bool, so any nonzero Value reads as true through
  /// Convert.ToBoolean, as Messaging does with native int results.
  /// </summary>
  internal static class       BOOL {
    public static int       Value;
  }
  internal static class       __int64 {
    public static long      Value;
  }
  internal static class       INT64 {
    public static long      Value;
  }
  internal static class       LONGLONG {
    public static long      Value;
  }
  internal static class       unsigned_char {
    public static byte      Value;
  }
  internal static class       UINT8 {
    public static byte      Value;
  }
  internal static class       UCHAR {
    public static byte      Value;
  }
  internal static class       BYTE {
    public static byte      Value;
  }
  internal static class       unsigned_short {
    public static ushort    Value;
  }
  internal static class       UINT16 {
    public static ushort    Value;
  }
  internal static class       USHORT {
    public static ushort    Value;
  }
  internal static class       WORD {
    public static ushort    Value;
  }
  internal static class       ATOM {
    public static ushort    Value;
  }
  /// <summary>
  /// WCHAR and __wchar_t hold ushort, an unsigned 16-bit number, not a C# char, so converting needs
  /// an explicit cast such as (char)WCHAR.Value.
  /// </summary>
  internal static class       WCHAR {
    public static ushort    Value;
  }
  internal static class       __wchar_t {
    public static ushort    Value;
  }
  internal static class       unsigned {
    public static uint      Value;
  }
  internal static class       unsigned_int {
    public static uint      Value;
  }
  internal static class       UINT32 {
    public static uint      Value;
  }
  internal static class       ULONG32 {
    public static uint      Value;
  }
  internal static class       DWORD32 {
    public static uint      Value;
  }
  internal static class       ULONG {
    public static uint      Value;
  }
  internal static class       DWORD {
    public static uint      Value;
  }
  internal static class       UINT {
    public static uint      Value;
  }
  internal static class       unsigned___int64 {
    public static ulong     Value;
  }
  internal static class       UINT64 {
    public static ulong     Value;
  }
  internal static class       DWORDLONG {
    public static ulong     Value;
  }
  internal static class       ULONGLONG {
    public static ulong     Value;
  }
  internal static class       @float {
    public static float     Value;
  }
  internal static class       @double {
    public static double    Value;
  }
  internal static class       long_double {
    public static double    Value;
  }
}
