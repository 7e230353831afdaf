/*
 * Accumulates bytes in a growable buffer that starts at 256 bytes. ToArray copies out just the
 * written part.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed class ByteBuilder {
	private byte[] buffer;
	private int length;
	private int mark;
	private bool collectOnGrow;
	private string encodingName = ByteCodec.GetEncoding().WebName;

	internal ByteBuilder() {
		this.buffer = new byte[256];
		this.mark = -1;
	}

	internal ByteBuilder Append(byte[] buf) {
		return Append(buf, 0, buf.Length);
	}

	/// <summary>
	/// Copies length minus offset bytes starting at offset, so the third argument acts as an end
	/// index. For example, Append(buf, 2, 5) copies 3 bytes. A null buffer is ignored.
	/// </summary>
	internal ByteBuilder Append(byte[] buf, int offset, int length) {
		if (buf != null) {
			int num = length - offset;
			this.EnsureCapacity(num);
			SystemHelpers.CopyArray(buf, offset, this.buffer, this.length, num);
			this.length += num;
		}
		return this;
	}

	internal ByteBuilder AppendInt(int x) {
		return this.Append(ByteCodec.ToMinimalBytes(x));
	}

	/// <summary>
	/// When the total needed exceeds the buffer, the new size is the total plus a quarter of it.
	/// For example, 256 bytes held plus 100 appended gives 356, grown to 445.
	/// </summary>
	private void EnsureCapacity(int dataLength) {
		int num = this.length + dataLength;
		if (this.buffer.Length < num) {
			byte[] array = new byte[num + num / 4];
			SystemHelpers.CopyArray(this.buffer, 0, array, 0, this.length);
			this.buffer = array;
			if (this.collectOnGrow) {
				GC.Collect();
			}
		}
	}

	internal byte[] ToArray() {
		byte[] array = new byte[this.length];
		SystemHelpers.CopyArray(this.buffer, 0, array, 0, this.length);
		return array;
	}
}
}
