/*
 * Keeps a growable byte array whose used part is tracked by length, separate from the array's
 * size. Appends go through EnsureCapacity, Assign replaces the contents, and RemoveRange shifts
 * later bytes down. TrimIncompleteUtf8 returns text for every complete UTF-8 sequence and leaves a
 * cut-off trailing sequence in the buffer for the next chunk.
 */
using System;

namespace DataAccess
{

/**
 * dynamic byte array
 */
internal partial class ByteBuffer {

	private byte[] data;
	private int length;
	/// <summary>
	/// A value of -1 lets the buffer grow freely; any other value is the array size that Reset
	/// restores after growth.
	/// </summary>
	private int fixedLength;
	private bool collectOnGrow;
	private String encoding = "utf-8";

	public ByteBuffer()
	{
		this.data = new byte[256];
		this.fixedLength = -1;
	}

	public ByteBuffer(String text) : this(StringUtil.sM(text))
	{
	}

	public ByteBuffer(byte[] bytes) : this(bytes, 0, bytes.Length)
	{
	}

	public ByteBuffer(byte[] bytes, int offset, int count)
	{
		this.data = new byte[256];
		this.fixedLength = -1;
		this.Assign(bytes,offset,count);
	}

	public ByteBuffer(int size)
	{
		this.data = new byte[size];
		this.fixedLength = size;
	}

	public ByteBuffer WithEncoding(String name) {
		encoding = name;
		return this;
	}

	public void Reset() {
		length = 0;
		if (fixedLength != -1 && this.data.Length != fixedLength)
		{
			this.data = new byte[fixedLength];
		}
	}

	public ByteBuffer Assign(byte[] bytes, int offset, int count)
	{
		// Reuses the array only when it is strictly larger than count; otherwise it takes a
		// clamped copy of the source.
		if (this.data.Length > count)
		{
			System.Array.Copy(bytes, offset, this.data, 0, count);
		}else {
			this.data = Copy(bytes, offset, count);
		}
		length= count;
		return this;
	}

	
	public ByteBuffer AppendBytes(byte[] bytes) {
		return AppendRange(bytes, 0, bytes.Length);
	}

	
	public ByteBuffer AppendRange(byte[] bytes, int start, int end) {
		if (bytes != null) {
			int count = end - start;
			this.EnsureCapacity(count);
			System.Array.Copy(bytes, start, this.data, length, count);
			length += count; 
		}
		return this;
	}

	
	public ByteBuffer AppendByte(byte value) {
		this.EnsureCapacity(1);
		this.data[length++] = value;
		return this;
	}
	
	public ByteBuffer RemoveRange(int start, int end) {
		if (0 <= start && start < end && end <= length) {
			System.Array.Copy(this.data, end, this.data, start, length-end);
			length -= end - start;
		}
		return this;
	}

	private void EnsureCapacity(int extra) {
		int required = length + extra;
		if (this.data.Length < required) {
			// Adds a quarter of headroom: with 256 bytes in use, appending one byte allocates 257
			// + 64 = 321.
			byte[] array = new byte[required + required/4];
			System.Array.Copy(this.data, 0, array, 0, length);
			this.data = array;
			if (collectOnGrow) {
				System.GC.Collect();
			}
		}
	}

	public byte[] ToArray() {
		byte[] array = new byte[length];
		System.Array.Copy(this.data, 0, array, 0, length);
		return array;
	}
	
	public int GetLength() {
		return length;
	}

	public static byte[] Empty = {};
	
	/// <summary>
	/// Clamps instead of throwing: null gives the shared Empty, offset is moved into
	/// 0..bytes.Length, and count is cut to what remains, so 10 bytes at offset 8 with count 5
	/// yields 2.
	/// </summary>
	public static byte[] Copy(byte[] bytes, int offset, int count)
	{
		if (bytes == null) {
			return Empty;
		}
		if (offset < 0) {
			offset = 0;
		}
		else if (offset > bytes.Length) {
			offset = bytes.Length;
		}
		if (count < 0) {
			count = 0;
		}
		if (offset + count > bytes.Length) {
			count = bytes.Length - offset; 
		}
		return CopyUnchecked(bytes, offset, count);
	}



	private static byte[] CopyUnchecked(byte[] bytes, int offset, int count)
	{
		byte[] array = new byte[count];
		System.Array.Copy(bytes, offset, array, 0, count);
		return array;
	}
	
	private static byte[] leadByteMasks = {
		(byte)192,(byte)224,(byte)240,(byte)248,(byte)252
	};
	public String TrimIncompleteUtf8() {
		int offset = 0;
		int trimCount = 0;
		if (length == 0) {
			return "";
		}
		for (;;) {
			byte b = this.data[length-1-offset];
			if ((b&0x80) == 0) {
				break;
			}

			bool flag = false;
			for (int j = leadByteMasks.Length; j > 0; j--) {
				if ((b&leadByteMasks[j-1]) == leadByteMasks[j-1]) {
					// A lead byte matching mask j needs j continuation bytes. For E2 82 AC the
					// lead E2 matches 224 (j 2) at offset 2, so nothing is trimmed; E2 82 alone
					// gives trimCount 2.
					if (j-offset == 0) {
						trimCount = 0;
					}else {
						trimCount = offset+1;
					}
					flag = true;
					break;
				}
			}
			if (flag) {
				break;
			}

			if (++offset >= length) {
				break;
			}
		}

		String s = StringUtil.bf(this.data, 0, length-trimCount, "utf-8");
		// Removes the decoded bytes so the trimmed tail moves to the front; when nothing was
		// decodable the range is empty and no bytes move.
		this.RemoveRange(0, length - trimCount);
		return s;
	}
	
	public String GetText() {
    return StringUtil.bf(this.data, 0, length, encoding);
	}
}

}
