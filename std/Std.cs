/*
 * Raw-pointer helpers on internal structs; the Handle, Buffer and Cursor helpers pass their
 * pointers straight to Module1 routines, so callers need an unsafe context.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>
	/// The fixed 28-byte sequential layout sets the struct's size, and UnsafeValueType marks it as
	/// holding an unmanaged buffer that could be overrun.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	[UnsafeValueType]
	internal struct Handle
	{
		/// <summary>
		/// Neither pointer is checked for null here before it is forwarded.
		/// </summary>
		public unsafe static void Assign(Handle* target, Handle* source)
		{
			Module1.AssignHandle(target, source);
		}

		public unsafe static void Release(Handle* target)
		{
			Module1.ReleaseHandle(target);
		}
	}
}
namespace std
{
	internal struct Buffer
	{
		public unsafe static void Copy(Buffer* target, Buffer* source)
		{
			Module1.CopyBuffer(target, source);
		}
	}
}
namespace std
{
	internal struct Token
	{
		public unsafe static void Initialize(Token* target, Token* source)
		{
		}
	}
}
namespace std
{
	internal struct Record
	{
		public unsafe static void Clear(Record* target, Record* source)
		{
		}
	}
}
namespace std
{
	internal struct Slot
	{
		public unsafe static void Reset(Slot* target, Slot* source)
		{
		}
	}
}
namespace std
{
	internal struct Cursor
	{
		public unsafe static void Transfer(Cursor* target, Cursor* source)
		{
			Module1.TransferCursor(target, source);
		}
	}
}
