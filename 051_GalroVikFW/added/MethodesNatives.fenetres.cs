using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GalroVik.FW.Win
{
    /// <summary>
    /// The top-level windows of a thread, their class names and the closing message (MyMessageBox, 066).
    /// </summary>
    public static partial class MethodesNatives
    {
        public const uint WM_CLOSE = 0x0010;

        public delegate bool EnumThreadWndProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumThreadWindows(int dwThreadId, EnumThreadWndProc lpfn, IntPtr lParam);

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
