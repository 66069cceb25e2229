/*
 * Shows a window modelessly while the owner's native window is disabled, and runs a nested
 * dispatcher frame so the call blocks like ShowDialog. The window's Tag is returned as the result,
 * so it must be null or a bool, and Owner must be set.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace System
{
    public static class WindowHelper
    {
        [DllImport("user32", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr hwnd, bool bEnable);

        public static bool? ShowModal(this Window wnd)
        {
            var handle = new WindowInteropHelper(wnd.Owner).Handle;
            EnableWindow(handle, false);
            DispatcherFrame frame = new DispatcherFrame();
            // On close, the owner is enabled again and the frame is told to stop, which lets
            // PushFrame return.
            wnd.Closed += delegate
            {
                wnd.Owner.Activate();
                EnableWindow(handle, true);
                wnd.Owner.Activate();
                frame.Continue = false;
                wnd.Owner.Activate();
            };
            wnd.Show();
            Dispatcher.PushFrame(frame);
            wnd.Owner.Activate();
            return (bool?)wnd.Tag;
        }
    }
}
