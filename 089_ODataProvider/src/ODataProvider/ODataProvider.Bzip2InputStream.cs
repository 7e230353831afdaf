/*
 * Decompresses a bzip2 stream read from a ByteSink and hands the output back one byte at a time.
 * Reinitialize (or Reset) must run first: it checks the header, reads the block-size digit, then
 * InitBlock and GetAndMoveToFrontDecode pull one block's Huffman tables and move-to-front coded
 * symbols into blockData, and SetupBlock builds inverse Burrows–Wheeler links in transformTable.
 * ReadByte returns the byte already staged in currentChar, then drives a state machine (the
 * Setup*Part A, B and C methods) that walks those links, expands runs and feeds output to the CRC.
 * When a block runs out its CRC is checked and the next block is read, until the end marker sets
 * streamEnded.
 */
using System;
using System.Globalization;

namespace ODataProvider
{
	internal sealed partial class Bzip2InputStream : ByteSink, IPositionedStream
	{
		private static void ThrowBadChecksum()
		{
			throw new ProtocolException(127, "The checksum is incorrect.");
		}

		private static void OnStreamError()
		{
			Bzip2InputStream.ThrowBadChecksum();
		}

		/// <summary>
		/// Gives each byte value flagged in inUse a dense sequence number in ascending order, both
		/// ways; for example, if only 65 and 97 are used, seqToUnseq becomes [65, 97] and
		/// unseqToSeq[97] is 1, and symbolsInUse ends at 2.
		/// </summary>
		private void MakeMaps()
		{
			this.symbolsInUse = 0;
			for (int i = 0; i < 256; i++)
			{
				if (this.inUse[i])
				{
					this.seqToUnseq[this.symbolsInUse] = (char)i;
					this.unseqToSeq[i] = (char)this.symbolsInUse;
					this.symbolsInUse++;
				}
			}
		}

		public Bzip2InputStream(ByteSink stream) : this(stream, -1L)
		{
		}

		/// <summary>
		/// A size of -1 means "measure it now": totalSize is taken from the source's
		/// AvailableBytes, or 0 if that throws. totalSize is only used by GetBytesRead and
		/// GetTotalSize.
		/// </summary>
		public Bzip2InputStream(ByteSink stream, long size)
		{
			for (int i = 0; i < Bzip2Constants.E; i++)
			{
				this.limit[i] = new int[Bzip2Constants.V];
			}
			for (int j = 0; j < Bzip2Constants.E; j++)
			{
				this.baseValues[j] = new int[Bzip2Constants.V];
			}
			for (int k = 0; k < Bzip2Constants.E; k++)
			{
				this.perm[k] = new int[Bzip2Constants.V];
			}
			this.SetSource(stream);
			if (size == -1L)
			{
				try
				{
					this.totalSize = stream.AvailableBytes();
				}
				catch (System.IO.IOException)
				{
					this.totalSize = 0L;
				}
			}
			else
			{
				this.totalSize = size;
			}
		}

		/// <summary>
		/// Fills the buffer through ReadByte and stops early at end of stream, returning how many
		/// bytes were stored.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				int value = this.ReadByte();
				if (value == -1)
				{
					return i;
				}
				buffer[i + offset] = (byte)value;
			}
			return count;
		}

		/// <summary>
		/// Returns the byte staged by the last step and only then advances the state machine, so
		/// the value is one step ahead of the state. States 3 and 4 are the randomised run check
		/// and run expansion, 6 and 7 the same without randomisation; any other state does not
		/// advance. Before Reinitialize, currentChar is -1, so this returns -1 without moving.
		/// </summary>
		public override int ReadByte()
		{
			if (this.streamEnded)
			{
				return -1;
			}
			int result = this.currentChar;
			switch (this.currentState)
			{
			case 3:
				this.SetupRandPartB();
				break;
			case 4:
				this.SetupRandPartC();
				break;
			case 6:
				this.SetupNoRandPartB();
				break;
			case 7:
				this.SetupNoRandPartC();
				break;
			}
			return result;
		}

		/// <summary>
		/// Closes the source only when closeSource is set, and drops the reference so
		/// AvailableBytes then reports 0; IOException from the close is ignored.
		/// </summary>
		public override void Close()
		{
			try
			{
				if (this.source != null && this.closeSource)
				{
					this.source.Close();
					this.source = null;
				}
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// Clears the bit reader before reading so the three header characters start on a byte
		/// boundary of the source.
		/// </summary>
		public void ReadStreamHeader()
		{
			this.blockData = null;
			this.transformTable = null;
			this.streamEnded = false;
			this.bitsLive = 0;
			this.bitBuffer = 0;
			char c = this.ReadChar();
			char c2 = this.ReadChar();
			char c3 = this.ReadChar();
			if (c != 'B' || c2 != 'Z' || c3 != 'h')
			{
				throw new ProtocolException(104, "The BZIP2 header is invalid.");
			}
		}

		public override int AvailableBytes()
		{
			int result;
			if (this.source != null)
			{
				result = this.source.AvailableBytes();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public long GetTotalSize()
		{
			return this.totalSize;
		}

		public bool HasMoreData()
		{
			bool result;
			try
			{
				// Any exception from the source counts as no more data.
				result = (this.AvailableBytes() > 0);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public void Reset()
		{
			this.Reinitialize(true);
		}

		/// <summary>
		/// Pass false when the header has already been consumed. The order matters: Initialize
		/// sizes blockData and transformTable, InitBlock fills the first block, SetupBlock stages
		/// the first output byte.
		/// </summary>
		public void Reinitialize(bool readHeader)
		{
			this.blockData = null;
			this.transformTable = null;
			this.streamEnded = false;
			this.bitsLive = 0;
			this.bitBuffer = 0;
			if (readHeader)
			{
				this.ReadStreamHeader();
			}
			this.Initialize();
			this.InitBlock();
			this.SetupBlock();
		}

		public long GetBytesRead()
		{
			long result;
			try
			{
				// Assumes the source's AvailableBytes falls as it is read; on IOException
				// everything is reported as read.
				result = this.totalSize - this.AvailableBytes();
			}
			catch (System.IO.IOException)
			{
				result = this.totalSize;
			}
			return result;
		}

		internal void SetCloseSource(bool value)
		{
			this.closeSource = value;
		}

		/// <summary>
		/// A block-size digit from '1' to '9' sizes the buffers; anything else ends the stream at
		/// once.
		/// </summary>
		private void Initialize()
		{
			char c = this.ReadChar();
			if (c < '1' || c > '9')
			{
				this.FinishedWithStream();
				this.streamEnded = true;
			}
			else
			{
				this.SetDecompressStructureSizes(c - '0');
				this.computedCombinedCrc = 0;
			}
		}

		/// <summary>
		/// Six marker characters follow: one marker closes the stream and leads to the combined CRC
		/// check, the other opens a block, and anything else is rejected. A block then carries its
		/// stored CRC and a one-bit randomised flag before its coded data.
		/// </summary>
		private void InitBlock()
		{
			char c = this.ReadChar();
			char c2 = this.ReadChar();
			char c3 = this.ReadChar();
			char c4 = this.ReadChar();
			char c5 = this.ReadChar();
			char c6 = this.ReadChar();
			if (c == '\u0017' && c2 == 'r' && c3 == 'E' && c4 == '8' && c5 == 'P' && c6 == '\u0090')
			{
				this.Complete();
				return;
			}
			// OnBadBlockHeader throws, so the following assignment is not reached.
			if (c != '1' || c2 != 'A' || c3 != 'Y' || c4 != '&' || c5 != 'S' || c6 != 'Y')
			{
				Bzip2InputStream.OnBadBlockHeader();
				this.streamEnded = true;
				return;
			}
			this.storedBlockCrc = this.ReadInt32();
			if (this.ReadBits(1) == 1)
			{
				this.blockRandomised = true;
			}
			else
			{
				this.blockRandomised = false;
			}
			try
			{
				this.GetAndMoveToFrontDecode();
			}
			catch (System.IO.IOException)
			{
				Bzip2InputStream.OnStreamError();
			}
			this.crc.t();
			// State 1 is not handled in ReadByte; SetupBlock, called right after, sets the real
			// state.
			this.currentState = 1;
		}

		/// <summary>
		/// The combined CRC rotates left by one bit and then XORs in the block CRC, so block order
		/// affects it; for example 0x80000001 rotates to 0x00000003 before the XOR.
		/// </summary>
		private void EndBlock()
		{
			this.computedBlockCrc = this.crc.l();
			if (this.storedBlockCrc != this.computedBlockCrc)
			{
				Bzip2InputStream.OnCrcMismatch();
			}
			this.computedCombinedCrc = (this.computedCombinedCrc << 1 | (int)((uint)this.computedCombinedCrc >> 31));
			this.computedCombinedCrc ^= this.computedBlockCrc;
		}

		private void Complete()
		{
			this.storedCombinedCrc = this.ReadInt32();
			if (this.storedCombinedCrc != this.computedCombinedCrc)
			{
				Bzip2InputStream.OnCrcMismatch();
			}
			this.FinishedWithStream();
			this.streamEnded = true;
		}

		private static void OnBlockOverrun()
		{
			Bzip2InputStream.ThrowBadChecksum();
		}

		private static void OnBadBlockHeader()
		{
			Bzip2InputStream.ThrowBadChecksum();
		}

		private static void OnCrcMismatch()
		{
			Bzip2InputStream.ThrowBadChecksum();
		}

		private void FinishedWithStream()
		{
		}

		private void SetSource(ByteSink stream)
		{
			this.source = stream;
			this.bitsLive = 0;
			this.bitBuffer = 0;
		}

		/// <summary>
		/// Bits are taken most-significant first: whole bytes are shifted into bitBuffer until at
		/// least count bits are live, and the top live bits are returned. Example: with 3 live bits
		/// and count 5, one byte is added (11 live), the result is (bitBuffer &gt;&gt; 6) &amp; 31
		/// and 6 bits stay live. A missing byte throws through OnStreamError.
		/// </summary>
		private int ReadBits(int count)
		{
			while (this.bitsLive < count)
			{
				int value = 0;
				try
				{
					value = this.source.ReadByte();
				}
				catch (System.IO.IOException)
				{
					Bzip2InputStream.OnStreamError();
				}
				if (value == -1)
				{
					Bzip2InputStream.OnStreamError();
				}
				this.bitBuffer = (this.bitBuffer << 8 | (value & 255));
				this.bitsLive += 8;
			}
			int result = this.bitBuffer >> this.bitsLive - count & (1 << count) - 1;
			this.bitsLive -= count;
			return result;
		}

		private char ReadChar()
		{
			return (char)this.ReadBits(8);
		}

		/// <summary>
		/// Four bytes combined big-endian.
		/// </summary>
		private int ReadInt()
		{
			return ((((0 << 8 | this.ReadBits(8)) << 8 | this.ReadBits(8)) << 8 | this.ReadBits(8)) << 8 | this.ReadBits(8));
		}

		private int ReadIntBits(int count)
		{
			return this.ReadBits(count);
		}

		private int ReadInt32()
		{
			return this.ReadInt();
		}

		/// <summary>
		/// Builds canonical Huffman decode tables. permTable lists symbols sorted by code length,
		/// then by symbol index. baseTable is first turned into counts of symbols shorter than each
		/// length, limitTable[L] becomes the largest code of length L, and baseTable[L] becomes the
		/// offset that maps a code of length L to its permTable slot. Example: lengths {1,2,2} give
		/// codes 0, 10, 11; limit[1]=0, limit[2]=3, base[2]=1, so code 11 (3) decodes to perm[3-1],
		/// symbol 2.
		/// </summary>
		private void CreateDecodeTables(int[] limitTable, int[] baseTable, int[] permTable, char[] lengths, int minLength, int maxLength, int alphaSize)
		{
			int pp = 0;
			int i;
			for (i = minLength; i <= maxLength; i++)
			{
				for (int j = 0; j < alphaSize; j++)
				{
					if (lengths[j] == i)
					{
						permTable[pp] = j;
						pp++;
					}
				}
			}
			for (i = 0; i < Bzip2Constants.U; i++)
			{
				baseTable[i] = 0;
			}
			for (i = 0; i < alphaSize; i++)
			{
				// Counting at lengths[i]+1 makes the prefix sum below give, at index L, the number
				// of symbols with length below L.
				baseTable[lengths[i] + 1]++;
			}
			for (i = 1; i < Bzip2Constants.U; i++)
			{
				baseTable[i] += baseTable[i - 1];
			}
			for (i = 0; i < Bzip2Constants.U; i++)
			{
				limitTable[i] = 0;
			}
			int vec = 0;
			for (i = minLength; i <= maxLength; i++)
			{
				vec += baseTable[i + 1] - baseTable[i];
				limitTable[i] = vec - 1;
				vec <<= 1;
			}
			for (i = minLength + 1; i <= maxLength; i++)
			{
				baseTable[i] = (limitTable[i - 1] + 1 << 1) - baseTable[i];
			}
		}

		/// <summary>
		/// Reads the block's symbol map, Huffman group count, selectors and code lengths, then
		/// builds one decode table per group. The map comes in two levels: 16 bits mark which
		/// 16-value ranges of bytes occur, then 16 bits for each marked range.
		/// </summary>
		private void ReceiveDecodingTables()
		{
			char[][] lengths = new char[Bzip2Constants.E][];
			for (int i = 0; i < Bzip2Constants.E; i++)
			{
				lengths[i] = new char[Bzip2Constants.V];
			}
			bool[] inUse16 = new bool[16];
			int num = 0;
			while (num < 16)
			{
				if (this.ReadBits(1) == 1)
				{
					inUse16[num] = true;
				}
				else
				{
					inUse16[num] = false;
				}
				num++;
			}
			num = 0;
			while (num < 256)
			{
				this.inUse[num] = false;
				num++;
			}
			num = 0;
			while (num < 16)
			{
				if (inUse16[num])
				{
					for (int j = 0; j < 16; j++)
					{
						if (this.ReadBits(1) == 1)
						{
							this.inUse[num * 16 + j] = true;
						}
					}
				}
				num++;
			}
			this.MakeMaps();
			// The alphabet is the used bytes plus two: the run symbols fit in and the last value,
			// symbolsInUse + 1, ends the block.
			int alphaSize = this.symbolsInUse + 2;
			int groupCount = this.ReadBits(3);
			if (groupCount < 2 || groupCount > Bzip2Constants.E)
			{
				Bzip2InputStream.OnStreamError();
			}
			int selectorCount = this.ReadBits(15);
			if (selectorCount < 1 || selectorCount > this.selectorMtf.Length || selectorCount > this.selectors.Length)
			{
				Bzip2InputStream.OnStreamError();
			}
			// Each selector is unary-coded: the number of 1 bits before a 0, which must stay below
			// groupCount.
			num = 0;
			while (num < selectorCount)
			{
				int count = 0;
				while (this.ReadBits(1) == 1)
				{
					count++;
					if (count >= groupCount)
					{
						Bzip2InputStream.OnStreamError();
					}
				}
				this.selectorMtf[num] = (char)count;
				num++;
			}
			char[] position = new char[Bzip2Constants.E];
			for (char v = '\0'; v < groupCount; v++)
			{
				position[v] = v;
			}
			// Undoes move-to-front on selectors; for example, with position [0,1,2] a coded value
			// 2 yields group 2 and position becomes [2,0,1].
			num = 0;
			while (num < selectorCount)
			{
				char v = this.selectorMtf[num];
				char tmp = position[v];
				while (v > '\0')
				{
					position[v] = position[v - 1];
					v--;
				}
				position[0] = tmp;
				this.selectors[num] = tmp;
				num++;
			}
			// Each group's lengths start from a 5-bit value and are delta-coded per symbol: "10"
			// adds one, "11" subtracts one, and a 0 bit ends that symbol's length.
			for (int k = 0; k < groupCount; k++)
			{
				int current = this.ReadBits(5);
				int l = 0;
				while (l < alphaSize)
				{
					while (this.ReadBits(1) != 0)
					{
						if (this.ReadBits(1) == 0)
						{
							current++;
						}
						else
						{
							current--;
						}
					}
					lengths[k][l] = (char)current;
					l++;
				}
			}
			for (int m = 0; m < groupCount; m++)
			{
				int minLength = 32;
				int maxLength = 0;
				for (int l = 0; l < alphaSize; l++)
				{
					if (lengths[m][l] > maxLength)
					{
						maxLength = lengths[m][l];
					}
					if (lengths[m][l] < minLength)
					{
						minLength = lengths[m][l];
					}
				}
				this.CreateDecodeTables(this.limit[m], this.baseValues[m], this.perm[m], lengths[m], minLength, maxLength, alphaSize);
				this.minLengths[m] = minLength;
			}
		}

		/// <summary>
		/// Decodes one block into blockData, leaving lastIndex at its final index (-1 if empty) and
		/// symbolCounts holding how often each byte occurs. The Huffman group switches every
		/// Bzip2Constants.Y symbols as given by selectors; each symbol is read as minLengths bits,
		/// extended one bit at a time while it exceeds the group's limit. yy is the move-to-front
		/// list of sequence numbers, mapped to bytes through seqToUnseq.
		/// </summary>
		private void GetAndMoveToFrontDecode()
		{
			int[] yy = new int[256];
			// Block capacity; writing at or past it throws via OnBlockOverrun.
			int limitLast = Bzip2Constants.i * this.blockSize100k;
			// Starting row for the inverse Burrows–Wheeler walk in SetupBlock.
			this.originalPointer = this.ReadIntBits(24);
			this.ReceiveDecodingTables();
			int endOfBlock = this.symbolsInUse + 1;
			int groupNo = -1;
			int groupPos = 0;
			for (int i = 0; i <= 255; i++)
			{
				this.symbolCounts[i] = 0;
				yy[i] = i;
			}
			this.lastIndex = -1;
			if (groupPos == 0)
			{
				groupNo++;
				groupPos = Bzip2Constants.Y;
			}
			groupPos--;
			int zt = (int)this.selectors[groupNo];
			int zn = this.minLengths[zt];
			int zvec = this.ReadBits(zn);
			while (zvec > this.limit[zt][zn])
			{
				zn++;
				while (this.bitsLive < 1)
				{
					int value = 0;
					try
					{
						value = this.source.ReadByte();
					}
					catch (System.IO.IOException)
					{
						Bzip2InputStream.OnStreamError();
					}
					if (value == -1)
					{
						Bzip2InputStream.OnStreamError();
					}
					this.bitBuffer = (this.bitBuffer << 8 | (value & 255));
					this.bitsLive += 8;
				}
				int bit = this.bitBuffer >> this.bitsLive - 1 & 1;
				this.bitsLive--;
				zvec = (zvec << 1 | bit);
			}
			int nextSym = this.perm[zt][zvec - this.baseValues[zt][zn]];
			while (true)
			{
				if (nextSym == endOfBlock)
				{
					break;
				}
				// Consecutive run symbols encode a repeat count of the front byte in bijective
				// base 2: Bzip2Constants.t adds the current weight and Bzip2Constants.K adds twice
				// it, with the weight doubling each time. Starting from -1 and adding one at the
				// end: t gives 1, K gives 2, t then t gives 3.
				if (nextSym == Bzip2Constants.t || nextSym == Bzip2Constants.K)
				{
					char c;
					int run = -1;
					int weight = 1;
					do
					{
						if (nextSym == Bzip2Constants.t)
						{
							run += weight;
						}
						else if (nextSym == Bzip2Constants.K)
						{
							run = run + weight + weight;
						}
						weight <<= 1;
						if (groupPos == 0)
						{
							groupNo++;
							groupPos = Bzip2Constants.Y;
						}
						groupPos--;
						zt = (int)this.selectors[groupNo];
						zn = this.minLengths[zt];
						zvec = this.ReadBits(zn);
						while (zvec > this.limit[zt][zn])
						{
							zn++;
							int bit;
							while (this.bitsLive < 1)
							{
								int value = this.source.ReadByte();
								if (value == -1)
								{
									Bzip2InputStream.OnStreamError();
								}
								this.bitBuffer = (this.bitBuffer << 8 | (value & 255));
								this.bitsLive += 8;
							}
							bit = (this.bitBuffer >> this.bitsLive - 1 & 1);
							this.bitsLive--;
							zvec = (zvec << 1 | bit);
						}
						nextSym = this.perm[zt][zvec - this.baseValues[zt][zn]];
					}
					while (nextSym == Bzip2Constants.t || nextSym == Bzip2Constants.K);
					run++;
					c = this.seqToUnseq[yy[0]];
					this.symbolCounts[(int)c] += run;
					CollectionUtil.N<char>(this.blockData, this.lastIndex + 1, this.lastIndex + 1 + run, c);
					this.lastIndex += run;
					if (this.lastIndex >= limitLast)
					{
						Bzip2InputStream.OnBlockOverrun();
					}
				}
				else
				{
					this.lastIndex++;
					if (this.lastIndex >= limitLast)
					{
						Bzip2InputStream.OnBlockOverrun();
					}
					int tmp = yy[nextSym - 1];
					this.symbolCounts[(int)this.seqToUnseq[tmp]]++;
					this.blockData[this.lastIndex] = this.seqToUnseq[tmp];
					int count = nextSym - 1;
					Clock2.A(yy, 0, yy, 1, count);
					yy[0] = tmp;
					if (groupPos == 0)
					{
						groupNo++;
						groupPos = Bzip2Constants.Y;
					}
					groupPos--;
					zt = (int)this.selectors[groupNo];
					zn = this.minLengths[zt];
					zvec = this.ReadBits(zn);
					while (zvec > this.limit[zt][zn])
					{
						zn++;
						while (this.bitsLive < 1)
						{
							int value = this.source.ReadByte();
							this.bitBuffer = (this.bitBuffer << 8 | (value & 255));
							this.bitsLive += 8;
						}
						int bit = this.bitBuffer >> this.bitsLive - 1 & 1;
						this.bitsLive--;
						zvec = (zvec << 1 | bit);
					}
					nextSym = this.perm[zt][zvec - this.baseValues[zt][zn]];
				}
			}
		}

		/// <summary>
		/// Inverse Burrows–Wheeler setup: cftab[c] becomes the number of bytes in the block below
		/// c, so each position gets a link in transformTable, and decoding starts at the link for
		/// originalPointer.
		/// </summary>
		private void SetupBlock()
		{
			int[] cftab = new int[257];
			cftab[0] = 0;
			this.unbwtIndex = 1;
			while (this.unbwtIndex <= 256)
			{
				cftab[this.unbwtIndex] = this.symbolCounts[this.unbwtIndex - 1];
				this.unbwtIndex++;
			}
			this.unbwtIndex = 1;
			while (this.unbwtIndex <= 256)
			{
				cftab[this.unbwtIndex] += cftab[this.unbwtIndex - 1];
				this.unbwtIndex++;
			}
			this.unbwtIndex = 0;
			while (this.unbwtIndex <= this.lastIndex)
			{
				char c = this.blockData[this.unbwtIndex];
				this.transformTable[cftab[(int)c]] = this.unbwtIndex;
				cftab[(int)c]++;
				this.unbwtIndex++;
			}
			this.transformPosition = this.transformTable[this.originalPointer];
			this.sameByteRun = 0;
			this.decodedCount = 0;
			// 256 matches no byte value, so the first output byte never counts as repeating the
			// one before.
			this.currentByte = 256;
			if (this.blockRandomised)
			{
				this.randomCountdown = 0;
				this.randomIndex = 0;
				this.SetupRandPartA();
			}
			else
			{
				this.SetupNoRandPartA();
			}
		}

		/// <summary>
		/// Emits the next byte of the block by following the links, or, once decodedCount passes
		/// lastIndex, checks the block CRC and loads the next block. In a randomised block,
		/// randomCountdown is refilled from Bzip2Constants.a (the index wraps at 512) and the
		/// byte's low bit flips when the countdown reaches 1.
		/// </summary>
		private void SetupRandPartA()
		{
			if (this.decodedCount <= this.lastIndex)
			{
				this.previousByte = this.currentByte;
				this.currentByte = this.blockData[this.transformPosition];
				this.transformPosition = this.transformTable[this.transformPosition];
				if (this.randomCountdown == 0)
				{
					this.randomCountdown = Bzip2Constants.a[this.randomIndex];
					this.randomIndex++;
					if (this.randomIndex == 512)
					{
						this.randomIndex = 0;
					}
				}
				this.randomCountdown--;
				this.currentByte ^= ((this.randomCountdown == 1) ? 1 : 0);
				this.decodedCount++;
				this.currentChar = this.currentByte;
				this.currentState = 3;
				this.crc.Q(this.currentByte);
			}
			else
			{
				this.EndBlock();
				this.InitBlock();
				this.SetupBlock();
			}
		}

		private void SetupNoRandPartA()
		{
			if (this.decodedCount <= this.lastIndex)
			{
				this.previousByte = this.currentByte;
				this.currentByte = (int)this.blockData[this.transformPosition];
				this.transformPosition = this.transformTable[this.transformPosition];
				this.decodedCount++;
				this.currentChar = this.currentByte;
				this.currentState = 6;
				this.crc.Q(this.currentByte);
			}
			else
			{
				this.EndBlock();
				this.InitBlock();
				this.SetupBlock();
			}
		}

		/// <summary>
		/// Counts equal bytes in a row; after the fourth, the next block entry is a count of extra
		/// copies of that byte, which SetupRandPartC then emits one per call.
		/// </summary>
		private void SetupRandPartB()
		{
			if (this.currentByte != this.previousByte)
			{
				this.currentState = 2;
				this.sameByteRun = 1;
				this.SetupRandPartA();
			}
			else
			{
				this.sameByteRun++;
				if (this.sameByteRun >= 4)
				{
					this.runLength = this.blockData[this.transformPosition];
					this.transformPosition = this.transformTable[this.transformPosition];
					if (this.randomCountdown == 0)
					{
						this.randomCountdown = Bzip2Constants.a[this.randomIndex];
						this.randomIndex++;
						if (this.randomIndex == 512)
						{
							this.randomIndex = 0;
						}
					}
					this.randomCountdown--;
					this.runLength = (char)(this.runLength ^ ((this.randomCountdown == 1) ? 1 : 0));
					this.runCounter = 0;
					this.currentState = 4;
					this.SetupRandPartC();
				}
				else
				{
					this.currentState = 2;
					this.SetupRandPartA();
				}
			}
		}

		/// <summary>
		/// Each call stages one more copy of currentByte until runLength copies are out, then
		/// resets the count and moves on to a fresh byte.
		/// </summary>
		private void SetupRandPartC()
		{
			if (this.runCounter < this.runLength)
			{
				this.currentChar = this.currentByte;
				this.crc.Q(this.currentByte);
				this.runCounter++;
			}
			else
			{
				this.currentState = 2;
				this.decodedCount++;
				this.sameByteRun = 0;
				this.SetupRandPartA();
			}
		}

		/// <summary>
		/// Same run handling as SetupRandPartB without the randomising step.
		/// </summary>
		private void SetupNoRandPartB()
		{
			if (this.currentByte != this.previousByte)
			{
				this.currentState = 5;
				this.sameByteRun = 1;
				this.SetupNoRandPartA();
			}
			else
			{
				this.sameByteRun++;
				if (this.sameByteRun >= 4)
				{
					this.runLength = this.blockData[this.transformPosition];
					this.transformPosition = this.transformTable[this.transformPosition];
					this.currentState = 7;
					this.runCounter = 0;
					this.SetupNoRandPartC();
				}
				else
				{
					this.currentState = 5;
					this.SetupNoRandPartA();
				}
			}
		}

		/// <summary>
		/// Same as SetupRandPartC for non-randomised blocks.
		/// </summary>
		private void SetupNoRandPartC()
		{
			if (this.runCounter < this.runLength)
			{
				this.currentChar = this.currentByte;
				this.crc.Q(this.currentByte);
				this.runCounter++;
			}
			else
			{
				this.currentState = 5;
				this.decodedCount++;
				this.sameByteRun = 0;
				this.SetupNoRandPartA();
			}
		}

		/// <summary>
		/// The digit scales Bzip2Constants.i to the capacity of blockData and transformTable.
		/// </summary>
		private void SetDecompressStructureSizes(int size)
		{
			this.blockSize100k = size;
			if (size != 0)
			{
				int length = Bzip2Constants.i * size;
				this.blockData = new char[length];
				this.transformTable = new int[length];
			}
		}

		/// <summary>
		/// Bit reader state shared by ReadBits and the inline Huffman loops: bitBuffer holds bytes
		/// shifted in, and only its low bitsLive bits are still unread.
		/// </summary>
		private int bitsLive;
		private int bitBuffer;
		/// <summary>
		/// Index of the last byte decoded into blockData; -1 for an empty block.
		/// </summary>
		private int lastIndex;
		private int originalPointer;
		private int symbolsInUse;
		private int blockSize100k;
		private int[] transformTable;
		private char[] blockData;
		private ByteSink source;
		private bool streamEnded;
		private int storedBlockCrc;
		private int storedCombinedCrc;
		private int computedBlockCrc;
		private int computedCombinedCrc;
		/// <summary>
		/// Position of the output walk and run tracking, kept in fields so decoding can pause
		/// between ReadByte calls.
		/// </summary>
		internal int decodedCount;
		internal int sameByteRun;
		internal int previousByte;
		internal int currentByte;
		internal int unbwtIndex;
		internal int transformPosition;
		internal int randomCountdown;
		internal int randomIndex;
		internal int runCounter;
		internal char runLength;
		private bool blockRandomised;
		private long totalSize;
		private Crc32Calculator crc = new Crc32Calculator();
		private bool[] inUse = new bool[256];
		private char[] seqToUnseq = new char[256];
		private char[] unseqToSeq = new char[256];
		private char[] selectors = new char[Bzip2Constants.C];
		private char[] selectorMtf = new char[Bzip2Constants.C];
		private int[] symbolCounts = new int[256];
		private int[][] limit = new int[Bzip2Constants.E][];
		private int[][] baseValues = new int[Bzip2Constants.E][];
		private int[][] perm = new int[Bzip2Constants.E][];
		private int[] minLengths = new int[Bzip2Constants.E];
		/// <summary>
		/// Byte handed out by the next ReadByte; -1 until a block is set up.
		/// </summary>
		private int currentChar = -1;
		private int currentState = 1;
		private bool closeSource = true;
	}
}
