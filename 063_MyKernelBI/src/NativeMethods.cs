/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll for opening a provider,
 * importing a key blob and encrypting with the imported key. Callers open a provider, pass its
 * handle to the import call, then encrypt with the returned key handle. Both handle classes free
 * their object through NCryptFreeObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NativeMethods
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// Passing a null pbOutput with cbOutput of zero makes CNG report the needed output size in
    /// pcbResult.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(KeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[]? pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(ProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out KeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out ProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// Any nonzero status throws, with the status in decimal as the message.
    /// </summary>
    public static void ThrowIfFailed(uint res)
    {
        if (res != 0)
            throw new InvalidOperationException(res.ToString());
    }

    /// <summary>
    /// Sequential layout keeps the six 4-byte fields in declared order, 24 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyBlobHeader
    {
        public uint Length;
        public int Flags;
        public int Algorithm;
        public int KeyLength;
        public int Reserved;
        public int Padding;
    }

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
}
