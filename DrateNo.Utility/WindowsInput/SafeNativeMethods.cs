/*
 * Declares enums and sequential-layout structs that mirror the Win32 INPUT record used to
 * synthesize mouse, keyboard and hardware input. All three payload structs are overlaid at offset
 * zero in a single union.
 */
using System;
using System.Runtime.InteropServices;

namespace DrateNo.Utility.WindowsInput
{
	public enum InputType : uint
	{
		MOUSE = 0,
		KEYBOARD = 1,
		HARDWARE = 2
	}

	[Flags]
	public enum KeyboardFlag : uint
    {
		/// <summary>
		/// The values combine with bitwise OR, for example KEYUP | SCANCODE gives 0x0002 | 0x0008 =
		/// 0x000A.
		/// </summary>
		EXTENDEDKEY = 0x0001,
		KEYUP = 0x0002,
		UNICODE = 0x0004,
		SCANCODE = 0x0008
	}

	[StructLayout(LayoutKind.Sequential)]
    internal struct MOUSEINPUT
    {
		public int X;
		public int Y;
		public uint MouseData;
		public uint Flags;
		public uint Time;
		public System.IntPtr ExtraInfo;
	}
	[StructLayout(LayoutKind.Sequential)]
    internal struct KEYBDINPUT
    {
		public ushort Vk;
		public ushort Scan;
		public uint Flags;
		public uint Time;
		public System.IntPtr ExtraInfo;
	}
	[StructLayout(LayoutKind.Sequential)]
    internal struct HARDWAREINPUT
    {
		public uint Msg;
		public ushort ParamL;
		public ushort ParamH;
	}
	[StructLayout(LayoutKind.Sequential)]
    internal struct INPUT
    {
		/// <summary>
		/// Holds an InputType value that selects which overlaid member of Data is meaningful.
		/// </summary>
		public uint Type;
		public MOUSEKEYBDHARDWAREINPUT Data;
	}

	/// @see http://msdn.microsoft.com/en-us/library/ms646271(VS.85).aspx
	[StructLayout(LayoutKind.Explicit)]
    internal struct MOUSEKEYBDHARDWAREINPUT
    {
		/// mi
		[FieldOffset(0)] internal MOUSEINPUT Mouse;
		/// ki
		[FieldOffset(0)] internal KEYBDINPUT Keyboard;
		/// hi
		[FieldOffset(0)] internal HARDWAREINPUT Hardware;
	}

	/// <summary>
	/// Identifies the extra mouse buttons; 0x0001 is XBUTTON1 and 0x0002 is XBUTTON2.
	/// </summary>
	public enum XButton : uint
	{
		XBUTTON1 = 0x0001,
		XBUTTON2 = 0x0002
	}
}
