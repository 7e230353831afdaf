/*
 * Views one node of a native unicast address list. Next gives the following node, Address decodes
 * the socket address, and the other accessors read prefix and lifetime fields. Offsets chain from
 * zero, and pointer-sized fields use StructBase.PTR_SIZE.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class UnicastAddress:NativeStructBase
{

protected override int Size
{
	get{ return UnicastAddress.StructSize;}
}

internal static int LengthOffset = 0;/* 0 */
internal static int FlagsOffset = UnicastAddress.LengthOffset + 4;/* 4 */
internal static int NextOffset = UnicastAddress.FlagsOffset + 4;/* 8 */
internal static int AddressOffset = UnicastAddress.NextOffset + StructBase.PTR_SIZE;/* 12 */
/// <summary>
/// The address block is two pointers wide. With PTR_SIZE 4, PrefixOffset is 20 and the offsets
/// noted below hold. With PTR_SIZE 8, Address is 16, Prefix 32, PrefixOrigin 40, ValidLifetime 44
/// and StructSize 60.
/// </summary>
internal static int PrefixOffset = UnicastAddress.AddressOffset + (2 * StructBase.PTR_SIZE);
internal static int PrefixLengthOffset = UnicastAddress.PrefixOffset + 4;/* 24 */
internal static int PrefixOriginOffset = UnicastAddress.PrefixLengthOffset + 4;/* 28 */
internal static int ValidLifetimeOffset = UnicastAddress.PrefixOriginOffset + 4;/* 32 */
internal static int PreferredLifetimeOffset = UnicastAddress.ValidLifetimeOffset + 4;/* 36 */
internal static int LeaseLifetimeOffset = UnicastAddress.PreferredLifetimeOffset + 4;/* 40 */
internal static int PrefixLengthByteOffset = UnicastAddress.LeaseLifetimeOffset + 4;/* 44 */

internal static int StructSize = UnicastAddress.PrefixLengthByteOffset + 4;

internal UnicastAddress(bool ownsMemory, System.IntPtr pointer) : base(ownsMemory, pointer) {
}
[System.Runtime.CompilerServices.SpecialName]
internal UnicastAddress Next()
{
	return e(this.ReadIntPtr(NextOffset));
}
[System.Runtime.CompilerServices.SpecialName]
internal IPAddress Address()
{
	return v(UnicastAddress.AddressOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal PrefixOrigin PrefixOrigin()
{
	// The cast has no range check, so an undefined 32-bit value becomes an unnamed enum value and
	// does not fail.
	return (PrefixOrigin)this.ReadInt32(PrefixOriginOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal ulong ValidLifetime()
{
	// Reads 4 bytes through ReadLong and converts the result to ulong; PreferredLifetime does the
	// same at its own offset.
	return (ulong)this.ReadLong(ValidLifetimeOffset, 4);
}
[System.Runtime.CompilerServices.SpecialName]
internal ulong PreferredLifetime()
{
	return (ulong)this.ReadLong(PreferredLifetimeOffset, 4);
}
[System.Runtime.CompilerServices.SpecialName]
internal uint PrefixLength()
{
	// Only one byte is read, so the result lies between 0 and 255 even though the return type is
	// uint.
	return this.ReadByte(PrefixLengthByteOffset);
}

};
}
