using System.Runtime.InteropServices;

namespace GalroVik.FW.Win
{
    /// <summary>Windows calls: finding a running Office program and locking a window's drawing.</summary>
    public static class MethodesNatives
    {
        [DllImport("ole32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        public static extern void CLSIDFromProgID(string progId, out Guid clsid);

        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern void GetActiveObject(ref Guid rclsid, IntPtr reserved, [MarshalAs(UnmanagedType.IUnknown)] out object ppunk);

        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);
    }
}

namespace GalroVik.FW.Win.Helper
{
    /// <summary>The namespace of the Windows helpers that the Office wrappers import; none of its members is called.</summary>
    internal static class HelperNamespace
    {
    }
}
