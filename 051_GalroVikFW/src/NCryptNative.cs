/*
 * P/Invoke bindings to the Windows CNG key storage library that open a storage provider, import a
 * key blob through it, encrypt a buffer with the resulting key, and free handles. Provider and key
 * handles are SafeHandle subclasses released through NCryptFreeObject on dispose or finalization,
 * and a key can only be imported once a provider handle exists. Each native call returns a status
 * code for ThrowOnError to check.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle hProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider, IntPtr hImportKey,
        string pszBlobType, IntPtr pParameterList,
        out SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData, uint dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput,
        out int pcbResult, int dwFlags);

    /// <summary>
    /// Zero is success; any other status becomes an InvalidOperationException whose message is the
    /// code in decimal.
    /// </summary>
    public static void ThrowOnError(uint errorCode)
    {
        if (errorCode != 0) throw new InvalidOperationException(errorCode.ToString());
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }

        /// <summary>
        /// Only zero is invalid here, so unlike the base class a handle of -1 counts as valid and
        /// would be released.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true) { }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(handle) == 0;
        }
    }

    public struct NativeKeyHeader
    {
        public uint Magic;
        public int Version;
        public int Length;
        public int Flags;
        public int Reserved;
        public int Checksum;
    }
}
