using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace GalroVik.FW.Win
{
    /// <summary>
    /// Windows calls: finding a running Office program and locking a window's drawing. Elsewhere
    /// there is no system table of running programs: a program registers its object in this
    /// process's table, and there is no window to lock.
    /// </summary>
    public static partial class MethodesNatives
    {
        private const int MK_E_UNAVAILABLE = unchecked((int)0x800401E3);
        private static readonly ConcurrentDictionary<Guid, object> _objetsActifs = new ConcurrentDictionary<Guid, object>();

        public static void CLSIDFromProgID(string progId, out Guid clsid)
        {
            if (OperatingSystem.IsWindows())
            {
                NativeCLSIDFromProgID(progId, out clsid);
                return;
            }
            clsid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(progId)));
        }

        /// <summary>The running object of that class; throws when none is registered.</summary>
        public static void GetActiveObject(ref Guid rclsid, IntPtr reserved, out object ppunk)
        {
            if (OperatingSystem.IsWindows())
            {
                NativeGetActiveObject(ref rclsid, reserved, out ppunk);
                return;
            }
            if (!_objetsActifs.TryGetValue(rclsid, out ppunk))
            {
                throw new COMException(null, MK_E_UNAVAILABLE);
            }
        }

        /// <summary>What a program does when it starts: registers its object as the running one of its class.</summary>
        public static void RegisterActiveObject(object punk, ref Guid rclsid)
        {
            if (OperatingSystem.IsWindows())
            {
                NativeRegisterActiveObject(punk, ref rclsid, 0, out _);
                return;
            }
            _objetsActifs[rclsid] = punk;
        }

        public static bool LockWindowUpdate(IntPtr hWndLock) => OperatingSystem.IsWindows() && NativeLockWindowUpdate(hWndLock);

        public static bool UpdateWindow(IntPtr hWnd) => OperatingSystem.IsWindows() && NativeUpdateWindow(hWnd);

        [DllImport("ole32.dll", EntryPoint = "CLSIDFromProgID", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void NativeCLSIDFromProgID(string progId, out Guid clsid);

        [DllImport("oleaut32.dll", EntryPoint = "GetActiveObject", PreserveSig = false)]
        private static extern void NativeGetActiveObject(ref Guid rclsid, IntPtr reserved, [MarshalAs(UnmanagedType.IUnknown)] out object ppunk);

        [DllImport("oleaut32.dll", EntryPoint = "RegisterActiveObject", PreserveSig = false)]
        private static extern void NativeRegisterActiveObject([MarshalAs(UnmanagedType.IUnknown)] object punk, ref Guid rclsid, uint dwFlags, out uint pdwRegister);

        [DllImport("user32.dll", EntryPoint = "LockWindowUpdate")]
        private static extern bool NativeLockWindowUpdate(IntPtr hWndLock);

        [DllImport("user32.dll", EntryPoint = "UpdateWindow")]
        private static extern bool NativeUpdateWindow(IntPtr hWnd);
    }
}

namespace GalroVik.FW.Win.Helper
{
    /// <summary>The namespace of the Windows helpers that the Office wrappers import; none of its members is called.</summary>
    internal static class HelperNamespace
    {
    }
}

namespace GalroVik.FW.Win
{
    public static partial class MethodesNatives
    {
        /// <summary>The show commands of ShowWindow.</summary>
        public enum EnumSwCommand
        {
            SwHide = 0,
            SwShowNormal = 1,
            SwShowMinimized = 2,
            SwShowMaximized = 3,
            SwShow = 5,
            SwMinimize = 6,
            SwRestore = 9
        }

        public static bool ShowWindow(IntPtr hWnd, EnumSwCommand nCmdShow) => OperatingSystem.IsWindows() && NativeShowWindow(hWnd, (int)nCmdShow);

        public static IntPtr SetFocus(HandleRef hWnd) => OperatingSystem.IsWindows() ? NativeSetFocus(hWnd) : IntPtr.Zero;

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr NativeSetFocus(HandleRef hWnd);
    }
}
