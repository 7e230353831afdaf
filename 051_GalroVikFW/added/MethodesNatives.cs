using System.Runtime.InteropServices;

namespace GalroVik.FW.Win
{
    /// <summary>
    /// Win32 calls of the desktop programs (user32).
    /// </summary>
    public static partial class MethodesNatives
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        /// <summary>Position of the mouse cursor on the screen.</summary>
        public static POINT GetCursorPosition()
        {
            GetCursorPos(out POINT point);
            return point;
        }

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        /// <summary>True in a remote desktop (terminal server) session (SM_REMOTESESSION).</summary>
        public static bool IsTSE() => OperatingSystem.IsWindows() && GetSystemMetrics(0x1000) != 0;
    }
}
