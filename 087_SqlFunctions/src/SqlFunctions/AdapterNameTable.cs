/*
 * Calls GetInterfaceInfo into a native buffer, then builds AdapterNameEntry views over the entries
 * that follow the count at offset 0. The views are made once, in the constructor; Count and
 * Entries return that cached array.
 */
using System;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class AdapterNameTable:NativeStructBase
{

private AdapterNameEntry[] entries = new AdapterNameEntry[0];

protected override int Size
{
	get{ return AdapterNameTable.StructSize;}
}

internal static int CountOffset = 0;
internal static int EntriesOffset = AdapterNameTable.CountOffset + 4;
internal static int StructSize = AdapterNameTable.EntriesOffset + AdapterNameEntry.StructSize;

internal AdapterNameTable()
{
	int size = AdapterNameTable.StructSize;
	int rc = IpHelper.GetInterfaceInfo(this.p, ref size);
	// Return 122 is treated as a buffer that is too small: the buffer is resized to the size
	// written back and the call is repeated once. Any other non-zero result throws.
	if(rc == 122) {
		ReAlloc(size);
		rc = IpHelper.GetInterfaceInfo(this.p, ref size);
	}
	if(rc != 0) {
		throw new CSystemException(rc);
	}
	this.entries = new AdapterNameEntry[this.ReadInt32(AdapterNameTable.CountOffset)];
	// Entry i starts at p + 4 + i * 260, so entry 2 starts 524 bytes into the buffer. Each view is
	// built with ownsMemory false and points into this table's buffer.
	long baseOffset = ((System.IntPtr) p).ToInt64() + AdapterNameTable.EntriesOffset;
	for (int i = 0; i < entries.Length; i++)
	{
		System.IntPtr offset = new System.IntPtr(baseOffset + i * AdapterNameEntry.StructSize);
		entries[i] = new AdapterNameEntry(false, offset);
		entries[i].Name();
	}
}

[System.Runtime.CompilerServices.SpecialName]
internal int Count()
{
	return entries.Length;
}
[System.Runtime.CompilerServices.SpecialName]
internal AdapterNameEntry[] Entries()
{
	return entries;
}

};
}
