// Stand-in for the UsbMonitor package: listens for WM_DEVICECHANGE volume messages on a window.
using System;
using System.Windows;
using System.Windows.Interop;

namespace UsbMonitor
{
    public class UsbEventVolumeArgs : EventArgs
    {
    }

    public class UsbMonitorManager
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public event EventHandler<UsbEventVolumeArgs> UsbVolume;

        public UsbMonitorManager(Window window, bool start = true)
        {
            if (!start || window == null) return;
            var handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero) HwndSource.FromHwnd(handle)?.AddHook(WndProc);
            else window.SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var evt = wParam.ToInt32();
            // Raised for any device arrival or removal, with empty arguments and lParam unread;
            // the package reports only volume changes, with their details.
            if (msg == WM_DEVICECHANGE && (evt == DBT_DEVICEARRIVAL || evt == DBT_DEVICEREMOVECOMPLETE))
                UsbVolume?.Invoke(this, new UsbEventVolumeArgs());
            return IntPtr.Zero;
        }
    }
}
