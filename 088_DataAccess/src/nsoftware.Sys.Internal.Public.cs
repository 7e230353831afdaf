/*
 * Declares unsafe, sequentially laid out structs for memory shared with native certificate and
 * provider code. They hold chain, chain-element and store records built from raw pointers, handles
 * and counts, plus a descriptor made of string fields. Field order and types determine every
 * offset, so reordering or retyping a field shifts the layout that pointer-based readers depend
 * on.
 */
namespace DataAccess;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal struct CertExtensionData
{
    public int Count;
    public unsafe sbyte* BytePointer;
    public unsafe char* CharPointer;
    public int Flags;
    public int Reserved;
    public nsoftware.Sys.Internal.Public.CRYPT_BLOB Blob;
}
internal struct CertChainInfo
{
    public int Count;
    public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
    public int Flags;
    /// <summary>
    /// A pointer to an array of CertChainNode pointers, read through unsafe code; nothing in the
    /// type ties the array's length to Count.
    /// </summary>
    public unsafe CertChainNode** Elements;
}
internal struct IntPtrPair
{
    /// <summary>
    /// nint is pointer-sized, so this struct is 8 bytes in a 32-bit process and 16 in a 64-bit one.
    /// </summary>
    public nint First;
    public nint Second;
}
internal struct CertChainNode
{
    public int Flags;
    public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
    public int ElementCount;
    public unsafe CertChainElementDetail** Children;
    public unsafe void* Context;
}
internal struct CertStoreInfo
{
    public uint Size;
    public uint Flags;
    public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** Certificates;
    public unsafe void* Handle;
    public uint Reserved;
    public unsafe void** Pointers;
    public uint PointerCount;
    public unsafe uint* Lengths;
    public int Major;
    public int Minor;
    public int Revision;
    public uint Build;
    public uint Encoding;
    public uint Usage;
}
internal struct ProviderDescriptor
{
    /// <summary>
    /// LPWStr marshals each string as a pointer to a null-terminated UTF-16 buffer, which makes the
    /// struct non-blittable, so the marshaler copies it rather than pinning it.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Name;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Provider;
    public uint Type;
    public Guid Id;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Description;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Container;
    public uint Version;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Path;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Signature;
}
internal struct HandleHolder
{
    public nint Handle;
}
/// <summary>
/// Size = 512 sets the unmanaged size to 512 bytes, well beyond the declared fields, so native code
/// sees trailing space after Reserved.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 512)]
internal struct FixedNameBuffer
{
    public unsafe char* Start;
    public unsafe char* End;
    public uint Length;
    public uint MaxLength;
    public uint Flags;
    public unsafe void* Context;
    public uint Reserved;
}
internal struct CertChainElementDetail
{
    public int Flags;
    public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT* Certificate;
    public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
    public nint Handle;
    public unsafe DetailInfo* Parent;
    public unsafe DetailInfo* Child;
    public unsafe char* Name;
}
internal struct SizedHandle
{
    public uint Size;
    public nint Handle;
}
internal struct StringRefBlock
{
    public unsafe char* Name;
    public int NameLength;
    public unsafe char* Value;
    public int ValueLength;
    public unsafe char* Alias;
    public int AliasLength;
    public int Flags;
}
