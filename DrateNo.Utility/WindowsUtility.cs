/*
 * Wraps two Windows features. The first is a per-user autostart entry under the Run key of
 * HKEY_CURRENT_USER, named after the executable's file name without its extension. The second is
 * global hot keys through WinAPI. RegisterHotKey turns a Windows Forms Keys value into the
 * modifier mask and key code the native call expects, and it unregisters the id first, so a second
 * call with the same id replaces the old binding. Failures are caught and show up only as false,
 * or not at all.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace DrateNo.Utility
{
    public class WindowsUtility
    {
        private const string AutoRunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// 设置软件开机启动
        /// </summary>
        public static void SetStartWithWindows(bool bAutoStart, string exeFullName)
        {
            try
            {
                if (bAutoStart)// 注册开机自启动
                    Registry.SetValue(@"HKEY_CURRENT_USER\" + AutoRunKey, Path.GetFileNameWithoutExtension(exeFullName), exeFullName, RegistryValueKind.String);
                else//取消开机自启动
                {
                    RegistryKey delKey = Registry.CurrentUser.OpenSubKey(AutoRunKey, true);
                    // Removal uses the same value name as registration, e.g. Tool.exe maps to the
                    // value "Tool".
                    delKey.DeleteValue(Path.GetFileNameWithoutExtension(exeFullName));
                }
            }
            catch { }
        }
        /// <summary>
        /// 注册热键
        /// </summary>
        public static bool RegisterHotKey(IntPtr handle, int nId, System.Windows.Forms.Keys kKey)
        {
            if (kKey == System.Windows.Forms.Keys.None)
                return false;

            //组合修饰键
            uint keyModifiers = 0;
            if ((kKey & System.Windows.Forms.Keys.Shift) != 0)
                keyModifiers |= 4; // MOD_SHIFT
            if ((kKey & System.Windows.Forms.Keys.Alt) != 0)
                keyModifiers |= 1; // MOD_ALT
            if ((kKey & System.Windows.Forms.Keys.Control) != 0)
                keyModifiers |= 2; // MOD_CONTROL

            //最终的按键
            uint vk = ((uint)kKey) & 0x0000FFFF;

            // Its result is ignored, so registration goes ahead whether or not the id was already
            // registered.
            UnregisterHotKey(handle, nId);

            try
            {
                if (WinAPI.RegisterHotKey(handle, nId, keyModifiers, vk))
                    return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// 注销热键
        /// </summary>
        public static bool UnregisterHotKey(IntPtr handle, int nId)
        {
            try
            {
                return WinAPI.UnregisterHotKey(handle, nId);
            }
            catch { }
            return false;
        }
    }
}
