/*
 * Shows a blocking message box that closes itself after timeout milliseconds. The constructor arms
 * a one-shot timer and then blocks in MessageBox.Show. When the timer fires on a pool thread, it
 * looks for a top-level window titled exactly caption, sends it WM_CLOSE and disposes the timer.
 * Show returns only after the box is closed, by the user or by the timer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace CalraRa.Utils
{
    class AutoClosingMessageBox
    {
        System.Threading.Timer _timeoutTimer;
        string _caption;
        const int WM_CLOSE = 0x0010;
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        AutoClosingMessageBox(string text, string caption, int timeout)
        {
            _caption = caption;
            _timeoutTimer = new System.Threading.Timer(OnTimerElapsed, null, timeout, System.Threading.Timeout.Infinite);
            MessageBox.Show(text, caption);
        }
        public static void Show(string text, string caption, int timeout)
        {
            new AutoClosingMessageBox(text, caption, timeout);
        }
        void OnTimerElapsed(object state)
        {
            IntPtr mbWnd = FindWindow(null, _caption);
            if (mbWnd != IntPtr.Zero)
                SendMessage(mbWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            _timeoutTimer.Dispose();
        }
    }
}
