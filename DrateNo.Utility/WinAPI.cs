/*
 * P/Invoke declarations for registering and releasing system-wide hotkeys in user32; both record
 * the Win32 error, which Marshal.GetLastWin32Error returns when a call gives false.
 */
using System;
using System.Runtime.InteropServices;

namespace DrateNo.Utility
{
    /// <summary>
    /// user32 的系统热键
    /// </summary>
    public static class WinAPI
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
