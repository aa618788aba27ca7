using System;

namespace BRITETIX.ImportUtilities
{
    #region Signed_Char
    /// <summary>
    /// Char data type.
    /// </summary>
    static class @char
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static sbyte Value = 0;
    }

    /// <summary>
    /// Int8 data type.
    /// </summary>
    static class INT8
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static sbyte Value = 0;
    }

    /// <summary>
    /// SByte data type.
    /// </summary>
    static class SBYTE
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static sbyte Value = 0;
    }
    #endregion Signed_Char

    #region Signed_Short
    /// <summary>
    /// Short data type.
    /// </summary>
    static class @short
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static short Value = 0;
    }

    /// <summary>
    /// ShortInt data type.
    /// </summary>
    static class ShortInt
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static short Value = 0;
    }

    /// <summary>
    /// Short_Int data type.
    /// </summary>
    static class short_int
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static short Value = 0;
    }

    /// <summary>
    /// Int16 data type.
    /// </summary>
    static class INT16
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static short Value = 0;
    }
    #endregion Signed_Short

    #region Signed_Long
    /// <summary>
    /// Int data type.
    /// </summary>
    static class @int
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }

    /// <summary>
    /// Long data type.
    /// </summary>
    static class @long
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }

    /// <summary>
    /// LongInt data type.
    /// </summary>
    static class LongInt
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }

    /// <summary>
    /// Long_Int data type.
    /// </summary>
    static class long_int
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }

    /// <summary>
    /// Int32 data type.
    /// </summary>
    static class INT32
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }

    /// <summary>
    /// Long32 data type.
    /// </summary>
    static class LONG32
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }

    /// <summary>
    /// BOOL data type.
    /// </summary>
    static class BOOL
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static int Value = 0;
    }
    #endregion Signed_Long

    #region Signed_Long_Long
    /// <summary>
    /// __Int64 data type.
    /// </summary>
    static class __int64
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static long Value = 0;
    }

    /// <summary>
    /// Int64 data type.
    /// </summary>
    static class INT64
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static long Value = 0;
    }

    /// <summary>
    /// LongLong data type.
    /// </summary>
    static class LONGLONG
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static long Value = 0;
    }
    #endregion Signed_Long_Long

    #region Unsigned_Char
    /// <summary>
    /// Unsigned_Char data type.
    /// </summary>
    static class UnsignedChar
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static byte Value = 0;
    }

    /// <summary>
    /// Unsigned_Char data type.
    /// </summary>
    static class unsigned_char
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static byte Value = 0;
    }

    /// <summary>
    /// UInt8 data type.
    /// </summary>
    static class UINT8
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static byte Value = 0;
    }

    /// <summary>
    /// UCHAR data type.
    /// </summary>
    static class UCHAR
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static byte Value = 0;
    }

    /// <summary>
    /// BYTE data type.
    /// </summary>
    static class BYTE
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static byte Value = 0;
    }
    #endregion Unsigned_Char

    #region Unsigned_Short
    /// <summary>
    /// UnsignedShort data type.
    /// </summary>
    static class UnsignedShort
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// unsigned_short data type.
    /// </summary>
    static class unsigned_short
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// UINT16 data type.
    /// </summary>
    static class UINT16
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// USHORT data type.
    /// </summary>
    static class USHORT
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// WORD data type.
    /// </summary>
    static class WORD
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// ATOM data type.
    /// </summary>
    static class ATOM
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// WCHAR data type.
    /// </summary>
    static class WCHAR
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }

    /// <summary>
    /// __wchar_t data type.
    /// </summary>
    static class __wchar_t
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ushort Value = 0;
    }
    #endregion Unsigned_Short

    #region Unsigned_Int
    /// <summary>
    /// unsigned data type.
    /// </summary>
    static class unsigned
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// UnsignedInt data type.
    /// </summary>
    static class UnsignedInt
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// unsigned_int data type.
    /// </summary>
    static class unsigned_int
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// UINT32 data type.
    /// </summary>
    static class UINT32
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// ULONG32 data type.
    /// </summary>
    static class ULONG32
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// DWORD32 data type.
    /// </summary>
    static class DWORD32
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// ULONG data type.
    /// </summary>
    static class ULONG
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// DWORD data type.
    /// </summary>
    static class DWORD
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }

    /// <summary>
    /// UINT data type.
    /// </summary>
    static class UINT
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static uint Value = 0;
    }
    #endregion Unsigned_Int

    #region Unsigned_Long_Long
    /// <summary>
    /// Unsigned__Int64 data type.
    /// </summary>
    static class Unsigned__Int64
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ulong Value = 0;
    }

    /// <summary>
    /// unsigned___int64 data type.
    /// </summary>
    static class unsigned___int64
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ulong Value = 0;
    }

    /// <summary>
    /// UINT64 data type.
    /// </summary>
    static class UINT64
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ulong Value = 0;
    }

    /// <summary>
    /// DWORDLONG data type.
    /// </summary>
    static class DWORDLONG
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ulong Value = 0;
    }

    /// <summary>
    /// ULONGLONG data type.
    /// </summary>
    static class ULONGLONG
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static ulong Value = 0;
    }
    #endregion Unsigned_Long_Long

    #region Real
    /// <summary>
    /// Float data type.
    /// </summary>
    static class @float
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static float Value = 0;
    }

    /// <summary>
    /// Double data type.
    /// </summary>
    static class @double
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static double Value = 0;
    }

    /// <summary>
    /// LongDouble data type.
    /// </summary>
    static class LongDouble
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static double Value = 0;
    }

    /// <summary>
    /// long_double data type.
    /// </summary>
    static class long_double
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static double Value = 0;
    }
    #endregion Real

    #region Pointer
    /// <summary>
    /// OpaquePointer data type.
    /// </summary>
    static class OpaquePointer
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// Handle data type.
    /// </summary>
    static class Handle
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// WindowHandle data type.
    /// </summary>
    static class WindowHandle
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// HWND data type.
    /// </summary>
    static class HWND
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// UINT_PTR data type.
    /// </summary>
    static class UINT_PTR
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// LONG_PTR data type.
    /// </summary>
    static class LONG_PTR
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// LPARAM data type.
    /// </summary>
    static class LPARAM
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// WPARAM data type.
    /// </summary>
    static class WPARAM
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }

    /// <summary>
    /// LRESULT data type.
    /// </summary>
    static class LRESULT
    {
        /// <summary>
        /// Singleton datatype
        /// </summary>
        public static IntPtr Value = IntPtr.Zero;
    }
    #endregion Pointer
}
