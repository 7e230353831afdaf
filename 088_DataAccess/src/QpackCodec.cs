/*
 * Implements the QPACK header compression used by Http3Connection. EncodeFieldSection turns a flat
 * name/value list into a field section plus any encoder-stream instructions. DecodeFieldSection
 * reverses that against the static table and the decoder's dynamic table, and
 * ProcessEncoderInstructions applies the peer's table updates. Local limits bound what the peer
 * may do to our decoder table, while peer limits come from the peer's SETTINGS. Integers use
 * WritePrefixedInteger and ReadPrefixedInteger, and each string carries a Huffman flag just above
 * its length prefix.
 */
using System;
using System.Globalization;
using System.Text;
namespace DataAccess
{
	sealed class QpackCodec
	{
		private Http3Connection connection = null;
		/// <summary>
		/// Strings are encoded as plain bytes unless this is set; decoding accepts both forms
		/// regardless.
		/// </summary>
		private bool useHuffman = false;
		/// <summary>
		/// Our own limits, set by Connect; they bound the capacity the peer may set and the range
		/// used to decode the Required Insert Count.
		/// </summary>
		private long maxTableCapacity = 0;
		private long maxBlockedStreams = 0;
		/// <summary>
		/// The peer's limits, taken from its SETTINGS frame and used when writing the field section
		/// prefix.
		/// </summary>
		private long peerMaxTableCapacity = 0;
		private long peerMaxBlockedStreams = 0;
		private DynamicTable staticTable = new DynamicTable(false);
		/// <summary>
		/// encoderTable tracks entries we insert; decoderTable mirrors the entries the peer
		/// inserts.
		/// </summary>
		private DynamicTable encoderTable = new DynamicTable(true);
		private DynamicTable decoderTable = new DynamicTable(true);
		public QpackCodec(Http3Connection owner)
		{
			this.connection = owner;
		}
		/// <summary>
		/// Lowercases each name, then prefers an exact static match, then an exact dynamic match,
		/// then a literal with a dynamic or static name reference, and finally a fully literal
		/// line. The base is the encoder table's insert count at entry. Field lines and
		/// instructions are built in separate buffers, and the prefix is built last because it
		/// depends on the largest dynamic index used.
		/// </summary>
		public void EncodeFieldSection(ObjectList3 headers, PacketBuffer3 encoderStream, PacketBuffer3 fieldSection)
		{
			PacketBuffer3 instructions;
			instructions = new PacketBuffer3();
			PacketBuffer3 fieldLines;
			fieldLines = new PacketBuffer3();
			PacketBuffer3 prefix;
			prefix = new PacketBuffer3();
			long baseIndex;
			baseIndex = encoderTable.GetInsertCount();
			long maxIndex;
			maxIndex = 0L;
			for (int index = 0; index < headers.Count; index += 2)
			{
				string name;
				name = ((string)(headers[index])).ToLower(CultureInfo.InvariantCulture);
				string value;
				value = (string)(headers[index + 1]);
				int staticIndex;
				staticIndex = -1;
				int staticNameIndex;
				staticNameIndex = -1;
				int dynamicIndex;
				dynamicIndex = -1;
				int dynamicNameIndex;
				dynamicNameIndex = -1;
				staticIndex = staticTable.FindExact(name, value);
				if (staticIndex >= 0)
				{
					WriteIndexedFieldLine(fieldLines, true, staticIndex, -1L);
					continue;
				}
				dynamicIndex = encoderTable.FindExact(name, value);
				if (dynamicIndex < 0)
				{
					// A dynamic name reference is looked up only when the static table lacks the
					// name, so a static name is preferred.
					staticNameIndex = staticTable.FindName(name);
					if (staticNameIndex < 0)
					{
						dynamicNameIndex = encoderTable.FindName(name);
					}
					if (ShouldIndex(name, value) && encoderTable.Contains(name, value))
					{
						WriteInsertInstruction(instructions, staticNameIndex, dynamicNameIndex, name, value, useHuffman);
						dynamicIndex = encoderTable.AddEntry(name, value);
					}
				}
				if (dynamicIndex < 0)
				{
					if (dynamicNameIndex >= 0)
					{
						WriteLiteralWithNameReference(fieldLines, false, dynamicNameIndex, baseIndex, value, useHuffman);
						if (dynamicNameIndex > maxIndex)
						{
							maxIndex = dynamicNameIndex;
						}
					}
					else if (staticNameIndex >= 0)
					{
						WriteLiteralWithNameReference(fieldLines, true, staticNameIndex, -1L, value, useHuffman);
					}
					else
					{
						WriteLiteralWithLiteralName(fieldLines, name, value, useHuffman);
					}
				}
				else
				{
					if (dynamicIndex > maxIndex)
					{
						maxIndex = dynamicIndex;
					}
					WriteIndexedFieldLine(fieldLines, false, dynamicIndex, baseIndex);
				}
			}
			// With no dynamic reference the prefix is two zero bytes: an encoded insert count of 0
			// and a delta base of 0.
			if (maxIndex == 0)
			{
				WritePrefixedInteger(prefix, 0, 0L, 8);
				WritePrefixedInteger(prefix, 0, 0L, 7);
			}
			else
			{
				long encodedInsertCount;
				encodedInsertCount = maxIndex / (2L * (peerMaxTableCapacity / 32L)) + 1L;
				WritePrefixedInteger(prefix, 0, encodedInsertCount, 8);
				// The sign bit (flag 128) is set only when the base is below the largest dynamic
				// index used.
				if (baseIndex >= maxIndex)
				{
					WritePrefixedInteger(prefix, 0, baseIndex - maxIndex, 7);
				}
				else
				{
					WritePrefixedInteger(prefix, 128, maxIndex - baseIndex - 1L, 7);
				}
			}
			encoderStream.WriteBytes(instructions.ToArray());
			fieldSection.WriteBytes(prefix.ToArray());
			fieldSection.WriteBytes(fieldLines.ToArray());
		}
		/// <summary>
		/// Reads the prefix, rebuilds the Required Insert Count, derives the base from the sign bit
		/// and delta, and then decodes field lines until the data runs out, appending each name and
		/// value to headers. A Section Acknowledgement for streamId goes to decoderStream only when
		/// the section depended on the dynamic table.
		/// </summary>
		public void DecodeFieldSection(byte[] data, ObjectList3 headers, long streamId, PacketBuffer3 decoderStream)
		{
			PacketBuffer3 reader;
			reader = new PacketBuffer3(data);
			long requiredInsertCount;
			requiredInsertCount = 0L;
			long baseIndex;
			baseIndex = 0L;
			long encodedInsertCount;
			encodedInsertCount = ReadPrefixedInteger(reader, 8);
			byte sign;
			// The sign bit is read before the delta base, because both come from the same byte.
			sign = (byte) ((((reader.GetByte(reader.GetPosition())) & 128) >> 7));
			long deltaBase;
			deltaBase = ReadPrefixedInteger(reader, 7);
			long maxEntries;
			// A table holds at most capacity / 32 entries, since each entry counts 32 bytes of
			// overhead.
			maxEntries = maxTableCapacity / 32L;
			long fullRange;
			fullRange = 2L * maxEntries;
			if (encodedInsertCount == 0)
			{
				requiredInsertCount = 0L;
			}
			else
			{
				// An encoded value above the full range is rejected with code 512.
				if (encodedInsertCount > fullRange)
				{
					throw new EdiException(512, "Failed to parse RequiredInsertCount");
				}
				long maxValue;
				maxValue = decoderTable.GetInsertCount() + maxEntries;
				// For example, a capacity of 1048576 gives 32768 entries and a full range of
				// 65536; with 10 inserts so far, maxValue is 32778, and an encoded 12 gives 0 *
				// 65536 + 12 - 1 = 11.
				requiredInsertCount = ((maxValue / fullRange) * (fullRange)) + (encodedInsertCount) - 1L;
				// A value past maxValue has wrapped, so one full range is subtracted; when that
				// would reach zero or below, the value is rejected.
				if (requiredInsertCount > maxValue)
				{
					if (requiredInsertCount <= fullRange)
					{
						throw new EdiException(512, "Failed to parse RequiredInsertCount");
					}
					requiredInsertCount -= fullRange;
				}
				if (requiredInsertCount == 0)
				{
					throw new EdiException(512, "Failed to parse RequiredInsertCount");
				}
			}
			if (sign == 0)
			{
				baseIndex = requiredInsertCount + deltaBase;
			}
			else
			{
				baseIndex = requiredInsertCount - deltaBase - 1;
			}
			while (reader.GetRemaining() > 0)
			{
				string name;
				name = "";
				string value;
				value = "";
				byte first;
				first = reader.GetByte(reader.GetPosition());
				// Indexed field line: bit 6 selects the static table, and a dynamic index counts
				// back from the base, so relative index 0 is absolute entry base - 1.
				if ((first & 128) == 128)
				{
					bool isStatic;
					isStatic = (first & 64) == 64;
					long index;
					index = ReadPrefixedInteger(reader, 6);
					HeaderField field;
					field = isStatic ? staticTable.GetEntry((int) (index)) : decoderTable.GetEntry((int) (baseIndex - 1L - index));
					name = field.GetName();
					value = field.GetValue();
				}
				else if ((first & 240) == 16)
				{
					long index;
					index = baseIndex + ReadPrefixedInteger(reader, 4);
					HeaderField field;
					field = decoderTable.GetEntry((int) (index));
					name = field.GetName();
					value = field.GetValue();
				}
				else if ((first & 192) == 64)
				{
					bool isStatic;
					isStatic = (first & 16) == 16;
					long index;
					index = ReadPrefixedInteger(reader, 4);
					name = isStatic ? (staticTable.GetEntry((int) (index))).GetName() : (decoderTable.GetEntry((int) (baseIndex - 1L - index))).GetName();
					value = DecodeString(reader, 7);
				}
				else if ((first & 240) == 0)
				{
					long index;
					index = baseIndex + ReadPrefixedInteger(reader, 3);
					name = (decoderTable.GetEntry((int) (index))).GetName();
					value = DecodeString(reader, 7);
				}
				else if ((first & 224) == 32)
				{
					name = DecodeString(reader, 3);
					value = DecodeString(reader, 7);
				}
				else
				{
					throw new EdiException(514, "Invalid field line representation: " + first);
				}
				headers.Add(name);
				headers.Add(value);
			}
			if (requiredInsertCount > 0)
			{
				WritePrefixedInteger(decoderStream, 128, streamId, 7);
				connection.Log(3, "[Decoder Instruction]: Section Acknowledgement", "Info");
			}
		}
		/// <summary>
		/// local true stores our own limits; false stores the peer's limits.
		/// </summary>
		public void SetTableLimits(bool local, long tableCapacity, long blockedStreams)
		{
			if (local)
			{
				maxTableCapacity = tableCapacity;
				maxBlockedStreams = blockedStreams;
			}
			else
			{
				peerMaxTableCapacity = tableCapacity;
				peerMaxBlockedStreams = blockedStreams;
			}
		}
		/// <summary>
		/// Applies each complete instruction to decoderTable and then removes the consumed bytes
		/// from data, so the caller's buffer keeps only what is unread. decoderStream is cleared
		/// and, if entries were added, receives an Insert Count Increment by that number; for
		/// example, three inserts write the single byte 3.
		/// </summary>
		public void ProcessEncoderInstructions(PacketBuffer2 data, PacketBuffer3 decoderStream)
		{
			long insertCount;
			insertCount = decoderTable.GetInsertCount();
			while (data.GetRemaining() > 0)
			{
				int mark;
				mark = ((PacketBuffer3)data).GetPosition();
				try
				{
					byte first;
					first = data.GetByte(((PacketBuffer3)data).GetPosition());
					// Set Dynamic Table Capacity: the value may not exceed our announced maximum,
					// otherwise the code is 513.
					if ((first & 224) == 32)
					{
						long capacity;
						capacity = ReadPrefixedInteger(data, 5);
						if (capacity < 0 || capacity > maxTableCapacity)
						{
							throw new EdiException(513, "Dynamic Table Capacity(" + capacity + ") exceeds the Max Table Capacity(" + maxTableCapacity + ")");
						}
						connection.Log(3, "[Encoder Instruction]: Set Dynamic Table Capacity: " + decoderTable.GetCapacity() + " -> " + capacity, "Info");
						decoderTable.SetCapacity(capacity);
					}
					else if ((first & 128) == 128)
					{
						bool isStatic;
						isStatic = (first & 64) == 64;
						int index;
						index = (int) (ReadPrefixedInteger(data, 6));
						string name;
						name = isStatic ? (staticTable.GetEntry(index)).GetName() : (decoderTable.GetEntry(index)).GetName();
						string value;
						value = DecodeString(data, 7);
						decoderTable.AddEntry(name, value);
						connection.Log(3, "[Encoder Instruction]: Insert With Name Reference: " + name + ":" + value, "Info");
					}
					else if ((first & 192) == 64)
					{
						string name;
						name = DecodeString(data, 5);
						string value;
						value = DecodeString(data, 7);
						decoderTable.AddEntry(name, value);
						connection.Log(3, "[Encoder Instruction]: Insert With Literal Name: " + name + ":" + value, "Info");
					}
					else if ((first & 224) == 0)
					{
						int index;
						index = (int) (ReadPrefixedInteger(data, 5));
						HeaderField field;
						field = (decoderTable.GetEntry(index));
						decoderTable.AddEntry((field.GetName()), (field.GetValue()));
						connection.Log(3, "[Encoder Instruction]: Duplicate: " + (field.GetName()) + ":" + (field.GetValue()), "Info");
					}
					else
					{
						throw new EdiException(513, "Unknown Encoder instruction: " + first);
					}
				}
				catch (EdiException ex)
				{
					// A rejected instruction is an error; one cut off at the end of the received bytes is
					// kept and read again once more bytes arrive.
					if (ex.GetCode() == 513)
					{
						throw;
					}
					data.SetPosition(mark);
					break;
				}
			}
			data.RemoveRange(0, ((PacketBuffer3)data).GetPosition());
			data.Rewind();
			decoderStream.Clear();
			if (decoderTable.GetInsertCount() > insertCount)
			{
				long increment;
				increment = (decoderTable.GetInsertCount()) - insertCount;
				WritePrefixedInteger(decoderStream, 0, increment, 6);
				connection.Log(3, "[Decoder Instruction]: Insert Count Increment: " + increment, "Info");
			}
		}
		public void ProcessStreamData(PacketBuffer2 data)
		{
		}
		private bool ShouldIndex(string name, string value)
		{
			return false;
		}
		/// <summary>
		/// Writes an insert instruction. With a name reference, the first byte carries 128, plus 64
		/// for a static name, and a 6-bit index. Otherwise 64 is ORed into the first byte of a name
		/// encoded with a 5-bit prefix. The value always follows with a 7-bit prefix.
		/// </summary>
		private void WriteInsertInstruction(PacketBuffer3 buffer, int staticNameIndex, int dynamicNameIndex, string name, string value, bool huffman)
		{
			byte flags;
			if (staticNameIndex >= 0 || dynamicNameIndex >= 0)
			{
				flags = 128;
				if (staticNameIndex >= 0)
				{
					flags |= 64;
				}
				WritePrefixedInteger(buffer, flags, staticNameIndex >= 0 ? staticNameIndex : dynamicNameIndex, 6);
				buffer.WriteBytes(EncodeString(value, 7, huffman));
			}
			else
			{
				byte literalFlag;
				literalFlag = 64;
				byte[] encodedName;
				encodedName = EncodeString(name, 5, huffman);
				encodedName[0] |= literalFlag;
				buffer.WriteBytes(encodedName);
				buffer.WriteBytes(EncodeString(value, 7, huffman));
			}
		}
		/// <summary>
		/// Dynamic entries at or past the base use the post-base form with flag 16 and index -
		/// base, so base 4 with index 6 writes 0x12; static entries write 128 | 64 with a 6-bit
		/// index, so index 17 writes 0xD1.
		/// </summary>
		private void WriteIndexedFieldLine(PacketBuffer3 buffer, bool isStatic, int index, long baseIndex)
		{
			byte postBaseFlag;
			if (!isStatic && index >= baseIndex)
			{
				postBaseFlag = 16;
				WritePrefixedInteger(buffer, postBaseFlag, index - baseIndex, 4);
				return;
			}
			byte flags;
			flags = 128;
			if (isStatic)
			{
				flags |= 64;
			}
			WritePrefixedInteger(buffer, flags, index, 6);
		}
		/// <summary>
		/// Static name references set 64 | 16 with a 4-bit index; the value always follows with a
		/// 7-bit length prefix.
		/// </summary>
		private void WriteLiteralWithNameReference(PacketBuffer3 buffer, bool isStatic, int index, long baseIndex, string value, bool huffman)
		{
			if (!isStatic && index >= baseIndex)
			{
				byte postBaseFlag;
				postBaseFlag = 8;
				WritePrefixedInteger(buffer, postBaseFlag, index - baseIndex, 3);
			}
			else
			{
				byte flags;
				flags = 64;
				if (isStatic)
				{
					flags |= 16;
				}
				WritePrefixedInteger(buffer, flags, index, 4);
			}
			buffer.WriteBytes(EncodeString(value, 7, huffman));
		}
		/// <summary>
		/// 32 is ORed into the first byte of the name, whose length uses a 3-bit prefix; with
		/// Huffman, bit 3 of that byte is also set.
		/// </summary>
		private void WriteLiteralWithLiteralName(PacketBuffer3 buffer, string name, string value, bool huffman)
		{
			byte[] encodedName;
			encodedName = EncodeString(name, 3, huffman);
			encodedName[0] |= 32;
			buffer.WriteBytes(encodedName);
			buffer.WriteBytes(EncodeString(value, 7, huffman));
		}
		/// <summary>
		/// Huffman output is prefixed by its byte length with the flag bit 1 &lt;&lt; prefixBits
		/// set; plain text gets the same prefix without the flag.
		/// </summary>
		private byte[] EncodeString(string text, int prefixBits, bool huffman)
		{
			PacketBuffer3 buffer;
			buffer = new PacketBuffer3();
			if (huffman)
			{
				byte[] encoded;
				encoded = Huffman.Encode(text);
				WritePrefixedInteger(buffer, ((1) << prefixBits), encoded.Length, prefixBits);
				buffer.WriteRange(encoded, 0, encoded.Length);
			}
			else
			{
				WritePrefixedInteger(buffer, 0, text.Length, prefixBits);
				buffer.WriteBytes(StringUtil2.xW(text));
			}
			return buffer.ToArray();
		}
		/// <summary>
		/// Checks the Huffman bit at 1 &lt;&lt; prefixBits before reading the length; a length past
		/// the remaining bytes throws 514 before any bytes are read.
		/// </summary>
		private string DecodeString(PacketBuffer3 buffer, int prefixBits)
		{
			bool huffman;
			huffman = (((buffer.GetByte(buffer.GetPosition())) & ((1) << prefixBits)) != 0);
			long encodedLength;
			encodedLength = ReadPrefixedInteger(buffer, prefixBits);
			if (encodedLength < 0 || encodedLength > buffer.GetRemaining())
			{
				throw new EdiException(514, "Invalid string length: " + encodedLength);
			}
			int length;
			length = (int) (encodedLength);
			byte[] bytes;
			bytes = buffer.ReadBytes(length);
			if (!huffman)
			{
				return StringUtil2.xE(bytes);
			}
			return Huffman.Decode(bytes);
		}
		/// <summary>
		/// A value below 2^N - 1 fits in the first byte. A larger value fills the prefix and
		/// continues in 7-bit groups, lowest group first, with bit 7 set on all but the last group.
		/// Flags are ORed into the first byte afterwards. For example, 300 with N = 5 writes 31,
		/// then 0x8D and 0x02 for the remaining 269.
		/// </summary>
		private static void WritePrefixedInteger(PacketBuffer3 buffer, int flags, long value, int prefixBits)
		{
			int start;
			start = buffer.GetPosition();
			int maxPrefix;
			maxPrefix = ((1) << prefixBits) - 1;
			if (value < maxPrefix)
			{
				buffer.WriteByte((byte) (value & 255));
			}
			else
			{
				buffer.WriteByte((byte) (maxPrefix & 255));
				value -= maxPrefix;
				while ((value >= 128))
				{
					buffer.WriteByte((byte) ((value % 128 + 128) & 255));
					value /= 128;
				}
				buffer.WriteByte((byte) (value & 255));
			}
			buffer.SetByte(start, (byte) ((buffer.GetByte(start) | flags)));
		}
		/// <summary>
		/// Masks the first byte to its N prefix bits, and only a full prefix leads to continuation
		/// bytes, each adding 7 bits at a growing shift; a tenth continuation byte (shift above 56)
		/// throws 514.
		/// </summary>
		private static long ReadPrefixedInteger(PacketBuffer3 buffer, int prefixBits)
		{
			int maxPrefix;
			maxPrefix = ((1) << prefixBits) - 1;
			long value;
			value = ((buffer.ReadByte()) & 255 & maxPrefix);
			if (value < maxPrefix)
			{
				return value;
			}
			int shift;
			shift = 0;
			int next;
			do
			{
				if (shift > 56)
				{
					throw new EdiException(514, "Integer value too large");
				}
				next = (buffer.ReadByte()) & 255;
				value += (((long) (next & 127)) << shift);
				shift += 7;
			} while (((next & 128) == 128));
			return value;
		}
	}
}
