using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
	/// <summary>
	/// The size of 28 bytes fixes this layout to match the native object, so fields must not be
	/// added or reordered here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	[NativeCppClass]
	[UnsafeValueType]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct Handle
	{
		/// <summary>
		/// Assign and Release take raw pointers, so both handles must point at live native memory
		/// for the whole call.
		/// </summary>
		[SpecialName]
		public unsafe static void Assign(Handle* target, Handle* source)
		{
			Module1.xj(target, source);
		}

		[SpecialName]
		public unsafe static void Release(Handle* target)
		{
			Module1.xk(target);
		}
	}
}
namespace std
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct Buffer
	{
		[SpecialName]
		public unsafe static void Copy(Buffer* target, Buffer* source)
		{
			Module1.xr(target, source);
		}
	}
}
namespace std
{
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct Token
	{
		/// <summary>
		/// Initialize does nothing, so target is left unchanged after the call.
		/// </summary>
		[SpecialName]
		public unsafe static void Initialize(Token* target, Token* source)
		{
		}
	}
}
namespace std
{
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct Record
	{
		/// <summary>
		/// Clear has an empty body and leaves both target and source as they were.
		/// </summary>
		[SpecialName]
		public unsafe static void Clear(Record* target, Record* source)
		{
		}
	}
}
namespace std
{
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct Slot
	{
		/// <summary>
		/// Reset has an empty body, so calling it has no effect on either slot.
		/// </summary>
		[SpecialName]
		public unsafe static void Reset(Slot* target, Slot* source)
		{
		}
	}
}
namespace std
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct Cursor
	{
		[SpecialName]
		public unsafe static void Transfer(Cursor* target, Cursor* source)
		{
			Module1.xs(target, source);
		}
	}
}
