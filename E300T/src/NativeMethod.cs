using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace E300T
{
    /// <summary>
    /// Kiosk limits of the operator station ("Windows limit"): the taskbar is hidden and Task Manager is
    /// disabled for the current user.
    /// </summary>
    public static class NativeMethod
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void WindowsLimitEnable()
        {
            ShowWindow(FindWindow("Shell_TrayWnd", null), 0);
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System");
            key.SetValue("DisableTaskMgr", 1, RegistryValueKind.DWord);
        }
    }
}
