/*
 * Views one fixed-size entry of the interface name table: a 4-byte value followed by a 256-byte
 * name field, 260 bytes in all.
 */
using System;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class AdapterNameEntry:NativeStructBase
{

protected override int Size
{
	get{ return AdapterNameEntry.StructSize;}
}

internal static int LengthOffset = 0;
internal static int NameOffset = AdapterNameEntry.LengthOffset + 4;
internal static int StructSize = AdapterNameEntry.NameOffset + 256;

internal AdapterNameEntry(bool ownsMemory, System.IntPtr pointer) : base(ownsMemory, pointer) {
}

[System.Runtime.CompilerServices.SpecialName]
internal string Name()
{
	// The maximum read length passed is StructSize - NameOffset = 260 - 4 = 256 bytes, which is
	// the whole name field of this entry.
	return this.ReadCString(AdapterNameEntry.NameOffset, AdapterNameEntry.StructSize - AdapterNameEntry.NameOffset,false);
}

};
}
