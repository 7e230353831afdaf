/// <summary>
/// Declares P/Invoke entry points into the Windows CNG library ncrypt.dll for opening a storage
/// provider, importing a key from a blob, encrypting bytes and freeing objects. A provider handle
/// from NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle then feeds
/// NCryptEncrypt. Both handle types wrap their native objects in safe handles that free them
/// through NCryptFreeObject. Each call returns a status code that callers can pass to ThrowIfError.
/// </summary>
internal static class NCryptNative {
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint handle);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(NCryptNative.SafeKeyHandle key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] input, int inputSize, nint paddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptImportKey(NCryptNative.SafeProviderHandle provider, nint importKey, string blobType, nint parameterList, out NCryptNative.SafeKeyHandle key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out NCryptNative.SafeProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// Zero returns silently, and any other status becomes an InvalidOperationException whose
    /// message is the status as an unsigned decimal.
    /// </summary>
    public static void ThrowIfError(uint status) {
        if (status != 0u) {
            uint code = status;
            throw new System.InvalidOperationException(code.ToString());
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Passing true marks the handle as owned, so disposal or finalization runs ReleaseHandle.
        /// </summary>
        public SafeKeyHandle() : base(true) {
        }
        /// <summary>
        /// Only zero counts as invalid, so a handle of minus one is treated as valid.
        /// </summary>
        public override bool IsInvalid {
            get {
                return handle == System.IntPtr.Zero;
            }
        }
        /// <summary>
        /// Release reports success only when NCryptFreeObject returns status zero.
        /// </summary>
        protected override bool ReleaseHandle() {
            return NCryptNative.NCryptFreeObject(handle) == 0u;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        public SafeProviderHandle() : base(true) {
        }
        public override bool IsInvalid {
            get {
                return handle == System.IntPtr.Zero;
            }
        }
        protected override bool ReleaseHandle() {
            return NCryptNative.NCryptFreeObject(handle) == 0u;
        }
    }

    /// <summary>
    /// With the default sequential layout, the six 4-byte fields form a 24-byte header with Magic
    /// first.
    /// </summary>
    public struct KeyBlobHeader {
        public uint Magic;
        public int Version;
        public int KeyLength;
        public int Flags;
        public int Reserved;
        public int Size;
    }
}
