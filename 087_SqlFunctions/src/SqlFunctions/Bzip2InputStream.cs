/*
 * Decompresses a bzip2 stream and hands it out one byte at a time. Initialize reads the "BZh"
 * header (optional) and the block-size digit, then each block is decoded in the same order:
 * InitialiseBlock checks the magic and stored CRC, GetAndMoveToFrontDecode rebuilds the Huffman
 * tables and undoes the move-to-front and zero-run coding into blockData, and SetupBlock builds
 * transformVector to invert the block sort. After that, a small state machine driven by ReadByte
 * walks the transform chain, expands the run-length form and updates the CRC. At the end of a
 * block EndBlock checks its CRC and folds it into the combined CRC. The next block header, or the
 * end-of-stream marker with the combined CRC, is then read.
 */
namespace SqlFunctions {
	internal sealed class Bzip2InputStream:IDataStream, IDecompressor {
		public Bzip2InputStream(IDataStream source)
			: this(source, -1L)
			 {
		}
		private CrcCalculator crc = new CrcCalculator();
		/// <summary>
		/// Which byte values occur in the current block, read from its bitmap.
		/// </summary>
		private bool[] inUse = new bool[256];
		/// <summary>
		/// Dense index to real byte value, filled by MakeMaps for the values in use.
		/// </summary>
		private char[] seqToUnseq = new char[256];
		private char[] unseqToSeq = new char[256];
		/// <summary>
		/// Huffman table number for each group of symbols, after undoing the move-to-front coding
		/// held in selectorMtf.
		/// </summary>
		private char[] selectors = new char[Bzip2Constants.MaxSelectors];
		private char[] selectorMtf = new char[Bzip2Constants.MaxSelectors];
		private int[] byteCounts = new int[256];
		/// <summary>
		/// Per-table canonical Huffman decode data built by CreateDecodeTables: largest code for
		/// each length, offsets, and symbols sorted by length.
		/// </summary>
		private int[][] limit = new int[Bzip2Constants.GroupCount][ ];
		private int[][] baseValues = new int[Bzip2Constants.GroupCount][ ];
		private int[][] perm = new int[Bzip2Constants.GroupCount][ ];
		private int[] minLengths = new int[Bzip2Constants.GroupCount];
		/// <summary>
		/// Last filled index in blockData, and the 24-bit start position used to invert the block
		/// sort.
		/// </summary>
		private int lastIndex, originalPointer;
		/// <summary>
		/// Byte that the next ReadByte returns; it is computed one step ahead.
		/// </summary>
		private int currentChar = -1;
		private int blockSize100k;
		private bool streamEnd = false, blockRandomised = false;
		/// <summary>
		/// State machine position: 3 or 6 after a literal byte, 4 or 7 while repeating a run byte,
		/// for randomised and plain blocks.
		/// </summary>
		private int bitBuffer = 0, bitCount = 0, currentState = 1, inUseCount;
		/// <summary>
		/// For each sorted position, the index of that byte in blockData; following it from
		/// tPointer yields the original order.
		/// </summary>
		private int[] transformVector;
		private char[] blockData;
		private IDataStream baseStream;
		private int storedBlockCrc;
		private int storedCombinedCrc;
		private int computedBlockCrc;
		private int computedCombinedCrc;
		private bool closeBaseStream = true;
		private long initialLength;
		/// <summary>
		/// Output walk state shared by the Setup methods: bytes consumed from the block, current
		/// run of equal bytes, the last two bytes, the chain pointer, the randomisation countdown
		/// and table index, and the run repeat count with its progress.
		/// </summary>
		internal int outputCount;
		internal int runLength;
		internal int previousByte;
		internal int currentByte;
		internal int loopIndex;
		internal int tPointer;
		internal int randomRemaining;
		internal int randomIndex;
		internal int runCopyCount;
		internal char runRepeatLength;

		/// <summary>
		/// Numbers the used byte values densely in ascending order, e.g. if only 'a' and 'z' occur
		/// then seqToUnseq = ['a','z'] and inUseCount = 2.
		/// </summary>
		private void MakeMaps() {
			inUseCount = 0;
			for (int index = 0; index < 256; index++) {
				if (inUse[index]) {
					seqToUnseq[inUseCount] = (char)index;
					unseqToSeq[index] = (char)inUseCount;
					inUseCount++;
				}
			}
		}

        /// <summary>
        /// Every failure routed through these helpers throws the same code 127 exception.
        /// </summary>
        private static void ReportCrcError() => throw new CngException(127, "The checksum is incorrect.");

        private static void ReportEndOfStream() => ReportCrcError();

        /// <summary>
        /// Allocates one limit, base and perm array per table. A length of -1 takes the source's
        /// current position as the initial length, or 0 if that throws.
        /// </summary>
        public Bzip2InputStream(IDataStream source, long length) {
			int group;
			for (group = 0; group < Bzip2Constants.GroupCount; group++) {
				limit[group] = new int[Bzip2Constants.MaxAlphaSize];
			}
			for (group = 0; group < Bzip2Constants.GroupCount; group++) {
				baseValues[group] = new int[Bzip2Constants.MaxAlphaSize];
			}
			for (group = 0; group < Bzip2Constants.GroupCount; group++) {
				perm[group] = new int[Bzip2Constants.MaxAlphaSize];
			}
			SetBaseStream(source);
			if (length == -1L) {
				try {
					initialLength = source.StreamPosition();
				}
				catch (System.IO.IOException) {
					initialLength = 0L;
				}
			}
			else {
				initialLength = length;
			}
		}

		/// <summary>
		/// Stops at the first -1 and returns how many bytes were written from offset, so a short
		/// count means the stream has ended.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			for (int index = 0; index < count; index++) {
				int value = ReadByte();
				if (value == -1) {
					return index;
				}
				buffer[index + offset] = (byte)value;
			}
			return count;
		}

		/// <summary>
		/// Returns the byte prepared by the previous step, then advances the state machine so that
		/// the following byte is ready.
		/// </summary>
		public override int ReadByte() {
			if (streamEnd) {
				return -1;
			}
			int result = currentChar;
			switch (currentState) {
				case 3:
					SetupRandPartB();
					break;
				case 4:
					SetupRandPartC();
					break;
				case 6:
					SetupNoRandPartB();
					break;
				case 7:
					SetupNoRandPartC();
					break;
				case 1:
					break;
				case 2:
					break;
			}
			return result;
		}

		/// <summary>
		/// Closes the source only when the stream owns it, and ignores an IOException.
		/// </summary>
		public override void Close() {
			try {
				if (baseStream != null && closeBaseStream) {
					baseStream.Close();
					baseStream = null;
				}
			}
			catch (System.IO.IOException) {
			}
		}

		/// <summary>
		/// Only the three header letters are read here; the block-size digit that follows is read
		/// by ReadBlockSize.
		/// </summary>
		public void ReadStreamHeader() {
			blockData = null;
			transformVector = null;
			streamEnd = false;
			bitCount = 0;
			bitBuffer = 0;
			char first = ReadUChar(), second = ReadUChar(), third = ReadUChar();
			if (first != 'B' || second != 'Z' || third != 'h') {
				throw new CngException(104, "The BZIP2 header is invalid.");
			}
		}

		public override int StreamPosition() {
			if (baseStream != null) {
				return baseStream.StreamPosition();
			}
			return 0;
		}

		public void Reset() {
			Initialize(true);
		}

		/// <summary>
		/// Must run before any read. It clears the bit buffer and block arrays, then loads the
		/// first block so that currentChar already holds the first byte.
		/// </summary>
		public void Initialize(bool readHeader) {
			blockData = null;
			transformVector = null;
			streamEnd = false;
			bitCount = 0;
			bitBuffer = 0;
			if (readHeader) {
				ReadStreamHeader();
			}
			ReadBlockSize();
			InitialiseBlock();
			SetupBlock();
		}

		/// <summary>
		/// Subtracts the source's current position from the initial length.
		/// </summary>
		public long GetPosition() {
			try {
				return initialLength - StreamPosition();
			}
			catch (System.IO.IOException) {
				return initialLength;
			}
		}

		/// <summary>
		/// A digit from '1' to '9' sets the block size and resets the combined CRC; anything else
		/// ends the stream without an error.
		/// </summary>
		private void ReadBlockSize() {
			char blockSizeChar = ReadUChar();
			if (blockSizeChar < '1' || blockSizeChar > '9') {
				CloseStream();
				streamEnd = true;
				return;
			}
			SetDecompressStructureSizes(blockSizeChar - (int)'0');
			computedCombinedCrc = 0;
		}

		/// <summary>
		/// The six bytes are either the end-of-stream marker, which leads to Complete, or a block
		/// header; any other bytes throw code 127. A block then carries its CRC, a one-bit
		/// randomised flag and the coded data.
		/// </summary>
		private void InitialiseBlock() {
			char magic1 = ReadUChar(), magic2 = ReadUChar(), magic3 = ReadUChar(), magic4 = ReadUChar(), magic5 = ReadUChar(), magic6 = ReadUChar();
			if (magic1 == 23 && magic2 == 'r' && magic3 == 'E' && magic4 == '8' && magic5 == 'P' && magic6 == 144) {
				Complete();
				return;
			}
			if (magic1 != '1' || magic2 != 'A' || magic3 != 'Y' || magic4 != '&' || magic5 != 'S' || magic6 != 'Y') {
				ReportBadBlockHeader();
				streamEnd = true;
				return;
			}
			storedBlockCrc = ReadCrcValue();
			if (ReadBits(1) == 1) {
				blockRandomised = true;
			}
			else {
				blockRandomised = false;
			}
			try {
				GetAndMoveToFrontDecode();
			}
			catch (System.IO.IOException) {
				ReportEndOfStream();
			}
			crc.InitialiseCrc();
			currentState = 1;
		}

		/// <summary>
		/// The combined CRC is rotated left one bit and then XORed with the block CRC, e.g.
		/// 0x80000001 rotates to 0x00000003 before the XOR.
		/// </summary>
		private void EndBlock() {
			computedBlockCrc = crc.GetFinalCrc();
			if (storedBlockCrc != computedBlockCrc) {
				ReportCrcMismatch();
			}
			computedCombinedCrc = (computedCombinedCrc << 1) | ((int)((uint)computedCombinedCrc >> 31));
			computedCombinedCrc ^= computedBlockCrc;
		}

		/// <summary>
		/// Reads the 32-bit combined CRC after the end marker, compares it, and ends the stream.
		/// </summary>
		private void Complete() {
			storedCombinedCrc = ReadCrcValue();
			if (storedCombinedCrc != computedCombinedCrc) {
				ReportCrcMismatch();
			}
			CloseStream();
			streamEnd = true;
		}

		private static void ReportBlockOverrun() => ReportCrcError();

        private static void ReportBadBlockHeader() => ReportCrcError();

        private static void ReportCrcMismatch() => ReportCrcError();

        private void CloseStream() {
		}

		private void SetBaseStream(IDataStream source) {
			baseStream = source;
			bitCount = 0;
			bitBuffer = 0;
		}

		/// <summary>
		/// Bytes are appended at the low end of bitBuffer and bits are taken from the top, most
		/// significant first. With 3 bits held and 5 needed, one byte is read, giving 11 bits; the
		/// result is (bitBuffer &gt;&gt; 6) &amp; 31, and 6 bits remain. End of input throws code
		/// 127.
		/// </summary>
		private int ReadBits(int bitsNeeded) {
			while (bitCount < bitsNeeded) {
				int value;
				int nextByte = 0;
				try {
					nextByte = baseStream.ReadByte();
				}
				catch (System.IO.IOException) {
					ReportEndOfStream();
				}
				if (nextByte == -1) {
					ReportEndOfStream();
				}
				value = nextByte;
				bitBuffer = ((bitBuffer << 8) | (value & 255));
				bitCount += 8;
			}
			int result = ((bitBuffer >> (bitCount - bitsNeeded)) & ((1 << bitsNeeded) - 1));
			bitCount -= bitsNeeded;
			return result;
		}

		private char ReadUChar() {
			return (char)ReadBits(8);
		}

		/// <summary>
		/// Reads four bytes, most significant first.
		/// </summary>
		private int ReadInt() {
			int value = 0;
			value = ((value << 8) | ReadBits(8));
			value = ((value << 8) | ReadBits(8));
			value = ((value << 8) | ReadBits(8));
			value = ((value << 8) | ReadBits(8));
			return value;
		}

		private int GetBits(int bitsNeeded) {
			return ReadBits(bitsNeeded);
		}

		private int ReadCrcValue() {
			return ReadInt();
		}

		/// <summary>
		/// Builds canonical Huffman tables. perm lists symbols by rising code length, limit[n]
		/// holds the largest code of length n, and base[n] is adjusted so that code - base[n]
		/// indexes perm. The decoder reads minLength bits and adds one bit while the code exceeds
		/// limit at that length.
		/// </summary>
		private void CreateDecodeTables(int[ ] limitTable, int[ ] baseTable, int[ ] permTable, char[ ] lengths, int minLength, int maxLength, int alphaSize) {
			int permIndex = 0;
			int index;
			for (index = minLength; index <= maxLength; index++) {
				for (int symbol = 0; symbol < alphaSize; symbol++) {
					if (lengths[symbol] == index) {
						permTable[permIndex] = symbol;
						permIndex++;
					}
				}
			}
			for (index = 0; index < Bzip2Constants.MaxCodeLength; index++) {
				baseTable[index] = 0;
			}
			for (index = 0; index < alphaSize; index++) {
				baseTable[lengths[index] + 1]++;
			}
			for (index = 1; index < Bzip2Constants.MaxCodeLength; index++) {
				baseTable[index] += baseTable[index - 1];
			}
			for (index = 0; index < Bzip2Constants.MaxCodeLength; index++) {
				limitTable[index] = 0;
			}
			int code = 0;
			for (index = minLength; index <= maxLength; index++) {
				code += baseTable[index + 1] - baseTable[index];
				limitTable[index] = code - 1;
				code <<= 1;
			}
			for (index = minLength + 1; index <= maxLength; index++) {
				baseTable[index] = (((limitTable[index - 1] + 1) << 1) - baseTable[index]);
			}
		}

		/// <summary>
		/// Byte usage is sent as 16 flags, each covering 16 values, followed by 16 bits for every
		/// flagged range. The alphabet is the used bytes plus two, so the end-of-block symbol is
		/// inUseCount + 1.
		/// </summary>
		private void ReceiveDecodingTables() {
			char[ ][ ] codeLengths = new char[Bzip2Constants.GroupCount][ ];
			for (int group = 0; group < Bzip2Constants.GroupCount; group++) {
				codeLengths[group] = new char[Bzip2Constants.MaxAlphaSize];
			}
			bool[ ] inUse16 = new bool[16];
			int index;
			for (index = 0; index < 16; index++) {
				if (ReadBits(1) == 1) {
					inUse16[index] = true;
				}
				else {
					inUse16[index] = false;
				}
			}
			for (index = 0; index < 256; index++) {
				inUse[index] = false;
			}
			for (index = 0; index < 16; index++) {
				if (inUse16[index]) {
					for (int bit = 0; bit < 16; bit++) {
						if (ReadBits(1) == 1) {
							inUse[index * 16 + bit] = true;
						}
					}
				}
			}
			MakeMaps();
			// Next come a 3-bit table count, a 15-bit selector count, and then each selector as a
			// unary move-to-front index.
			int alphaSize = inUseCount + 2, groupCount = ReadBits(3), selectorCount = ReadBits(15);
			for (index = 0; index < selectorCount; index++) {
				int mtfValue = 0;
				while (ReadBits(1) == 1) {
					mtfValue++;
				}
				selectorMtf[index] = (char)mtfValue;
			}
			char[ ] positions = new char[Bzip2Constants.GroupCount];
			// Undoes the move-to-front coding: with positions [0,1,2], an index of 2 selects table
			// 2 and leaves [2,0,1].
			for (char value = (char)0; value < groupCount; value++) {
				positions[value] = value;
			}
			for (index = 0; index < selectorCount; index++) {
				char position = selectorMtf[index];
				char selected = positions[position];
				while (position > 0) {
					positions[position] = positions[position - 1];
					position--;
				}
				positions[0] = selected;
				selectors[index] = selected;
			}
			// Each table's code lengths start from a 5-bit value; for every symbol, each 1 bit is
			// followed by a 0 to add one or a 1 to subtract one, and a 0 bit ends the symbol.
			for (int group = 0; group < groupCount; group++) {
				int currentLength = ReadBits(5);
				for (index = 0; index < alphaSize; index++) {
					while (ReadBits(1) == 1) {
						if (ReadBits(1) == 0) {
							currentLength++;
						}
						else {
							currentLength--;
						}
					}
					codeLengths[group][index] = (char)currentLength;
				}
			}
			for (int group = 0; group < groupCount; group++) {
				int minLength = 32, maxLength = 0;
				for (index = 0; index < alphaSize; index++) {
					if (codeLengths[group][index] > maxLength) {
						maxLength = codeLengths[group][index];
					}
					if (codeLengths[group][index] < minLength) {
						minLength = codeLengths[group][index];
					}
				}
				CreateDecodeTables(limit[group], baseValues[group], perm[group], codeLengths[group], minLength, maxLength, alphaSize);
				minLengths[group] = minLength;
			}
		}

		/// <summary>
		/// Decodes symbols until end-of-block, switching to the next selector's table every
		/// GroupSize symbols. byteCounts is filled for the counting sort in SetupBlock, and going
		/// past the block size throws code 127.
		/// </summary>
		private void GetAndMoveToFrontDecode() {
			int[ ] mtfOrder = new int[256];
			int blockLimit = Bzip2Constants.BaseBlockSize * blockSize100k, index;
			originalPointer = GetBits(24);
			ReceiveDecodingTables();
			int endOfBlock = inUseCount + 1, groupIndex = -1, groupPosition = 0;
			for (index = 0; index <= 255; index++) {
				byteCounts[index] = 0;
				mtfOrder[index] = index;
			}
			lastIndex = -1;
			if (groupPosition == 0) {
				groupIndex++;
				groupPosition = Bzip2Constants.GroupSize;
			}
			groupPosition--;
			int table = selectors[groupIndex];
			int length = minLengths[table];
			int code = ReadBits(length);
			while (code > limit[table][length]) {
				length++;
				while (bitCount < 1) {
					int nextByte = 0;
					try {
						nextByte = baseStream.ReadByte();
					}
					catch (System.IO.IOException) {
						ReportEndOfStream();
					}
					if (nextByte == -1) {
						ReportEndOfStream();
					}
					bitBuffer = ((bitBuffer << 8) | (nextByte & 255));
					bitCount += 8;
				}
				int bit = ((bitBuffer >> (bitCount - 1)) & 1);
				bitCount--;
				code = (code << 1) | bit;
			}
			int symbol = perm[table][code - baseValues[table][length]];
			while (true) {
				if (symbol == endOfBlock) {
					break;
				}
				// Run symbols form a bijective base-2 count, where RunA adds the weight, RunB adds
				// twice the weight, and the weight doubles each time. RunA gives 1, RunB gives 2
				// and RunA RunA gives 3 copies of the byte at the front of the move-to-front list.
				if (symbol == Bzip2Constants.RunA || symbol == Bzip2Constants.RunB) {
					int runCount = -1, weight = 1;
					do {
						if (symbol == Bzip2Constants.RunA) {
							runCount = (runCount + weight);
						}
						else if (symbol == Bzip2Constants.RunB) {
							runCount = (runCount + weight + weight);
						}
						weight <<= 1;
						if (groupPosition == 0) {
							groupIndex++;
							groupPosition = Bzip2Constants.GroupSize;
						}
						groupPosition--;
						int runTable = selectors[groupIndex];
						int runCodeLength = minLengths[runTable];
						int runCode = ReadBits(runCodeLength);
						while (runCode > limit[runTable][runCodeLength]) {
							runCodeLength++;
							while (bitCount < 1) {
								int nextByte = baseStream.ReadByte();
								if (nextByte == -1) {
									ReportEndOfStream();
								}
								bitBuffer = ((bitBuffer << 8) | (nextByte & 255));
								bitCount += 8;
							}
							int bit = ((bitBuffer >> (bitCount - 1)) & 1);
							bitCount--;
							runCode = (runCode << 1) | bit;
						}
						symbol = perm[runTable][runCode - baseValues[runTable][runCodeLength]];
					} while (symbol == Bzip2Constants.RunA || symbol == Bzip2Constants.RunB);
					runCount++;
					char value = seqToUnseq[mtfOrder[0]];
					byteCounts[value] += runCount;
					ArrayFiller.Fill<char>(blockData, lastIndex + 1, lastIndex + 1 + runCount, value);
					lastIndex += runCount;
					if (lastIndex >= blockLimit) {
						ReportBlockOverrun();
					}
				}
				else {
					lastIndex++;
					if (lastIndex >= blockLimit) {
						ReportBlockOverrun();
					}
					// Other symbols are move-to-front positions plus one. The chosen entry is
					// written out and moved to the front of the list.
					int mtfValue = mtfOrder[symbol - 1];
					byteCounts[seqToUnseq[mtfValue]]++;
					blockData[lastIndex] = seqToUnseq[mtfValue];
					int shift = symbol - 1;
					ArrayHelper.Copy(mtfOrder, 0, mtfOrder, 1, shift);
					mtfOrder[0] = mtfValue;
					if (groupPosition == 0) {
						groupIndex++;
						groupPosition = Bzip2Constants.GroupSize;
					}
					groupPosition--;
					int nextTable = selectors[groupIndex];
					int nextCodeLength = minLengths[nextTable];
					int nextCode = ReadBits(nextCodeLength);
					while (nextCode > limit[nextTable][nextCodeLength]) {
						nextCodeLength++;
						while (bitCount < 1) {
							int nextByte = baseStream.ReadByte();
							if (nextByte == -1) {
								ReportEndOfStream();
							}
							bitBuffer = ((bitBuffer << 8) | (nextByte & 255));
							bitCount += 8;
						}
						int bit = ((bitBuffer >> (bitCount - 1)) & 1);
						bitCount--;
						nextCode = (nextCode << 1) | bit;
					}
					symbol = perm[nextTable][nextCode - baseValues[nextTable][nextCodeLength]];
				}
			}
		}

		/// <summary>
		/// Counting sort over the block: cumulative[c] starts as the number of bytes below c, and
		/// each byte's slot records its index, which inverts the block sort from originalPointer.
		/// </summary>
		private void SetupBlock() {
			int[ ] cumulative = new int[257];
			cumulative[0] = 0;
			for (loopIndex = 1; loopIndex <= 256; loopIndex++) {
				cumulative[loopIndex] = byteCounts[loopIndex - 1];
			}
			for (loopIndex = 1; loopIndex <= 256; loopIndex++) {
				cumulative[loopIndex] += cumulative[loopIndex - 1];
			}
			for (loopIndex = 0; loopIndex <= lastIndex; loopIndex++) {
				char value = blockData[loopIndex];
				transformVector[cumulative[value]] = loopIndex;
				cumulative[value]++;
			}
			tPointer = transformVector[originalPointer];
			runLength = 0;
			outputCount = 0;
			// 256 matches no byte, so the first output byte never continues a run.
			currentByte = 256;
			if (blockRandomised) {
				randomRemaining = 0;
				randomIndex = 0;
				SetupRandPartA();
			}
			else {
				SetupNoRandPartA();
			}
		}

		/// <summary>
		/// For randomised blocks the countdown is reloaded from a 512-entry table that wraps. When
		/// the countdown reaches 1, the low bit of the byte is flipped. At the end of the block the
		/// CRC is checked and the next block is loaded.
		/// </summary>
		private void SetupRandPartA() {
			if (outputCount <= lastIndex) {
				previousByte = currentByte;
				currentByte = blockData[tPointer];
				tPointer = transformVector[tPointer];
				if (randomRemaining == 0) {
					randomRemaining = Bzip2Constants.RandomNumbers[randomIndex];
					randomIndex++;
					if (randomIndex == 512) {
						randomIndex = 0;
					}
				}
				randomRemaining--;
				currentByte ^= randomRemaining == 1 ? 1 : 0;
				outputCount++;
				currentChar = currentByte;
				currentState = 3;
				crc.UpdateCrc(currentByte);
				return;
			}
			EndBlock();
			InitialiseBlock();
			SetupBlock();
		}

		/// <summary>
		/// Takes the next byte along the transform chain and updates the CRC; at the end of the
		/// block it moves on as in the randomised case.
		/// </summary>
		private void SetupNoRandPartA() {
			if (outputCount <= lastIndex) {
				previousByte = currentByte;
				currentByte = blockData[tPointer];
				tPointer = transformVector[tPointer];
				outputCount++;
				currentChar = currentByte;
				currentState = 6;
				crc.UpdateCrc(currentByte);
				return;
			}
			EndBlock();
			InitialiseBlock();
			SetupBlock();
		}

		/// <summary>
		/// Counts equal consecutive bytes. After the fourth, the next block byte is a repeat count,
		/// so "AAAA" followed by a count of 3 gives seven A's. Fewer than four equal bytes just
		/// continue with part A.
		/// </summary>
		private void SetupRandPartB() {
			if (currentByte != previousByte) {
				currentState = 2;
				runLength = 1;
				SetupRandPartA();
				return;
			}
			runLength++;
			if (runLength >= 4) {
				runRepeatLength = blockData[tPointer];
				tPointer = transformVector[tPointer];
				if (randomRemaining == 0) {
					randomRemaining = Bzip2Constants.RandomNumbers[randomIndex];
					randomIndex++;
					if (randomIndex == 512) {
						randomIndex = 0;
					}
				}
				randomRemaining--;
				runRepeatLength = (char)(runRepeatLength ^ (randomRemaining == 1 ? 1 : 0));
				runCopyCount = 0;
				currentState = 4;
				SetupRandPartC();
				return;
			}
			currentState = 2;
			SetupRandPartA();
		}

		/// <summary>
		/// Repeats the run byte runRepeatLength times. The count byte is then recorded as consumed
		/// and run counting starts again.
		/// </summary>
		private void SetupRandPartC() {
			if (runCopyCount < runRepeatLength) {
				currentChar = currentByte;
				crc.UpdateCrc(currentByte);
				runCopyCount++;
				return;
			}
			currentState = 2;
			outputCount++;
			runLength = 0;
			SetupRandPartA();
		}

		/// <summary>
		/// Same run rule as the randomised path, without flipping the count byte.
		/// </summary>
		private void SetupNoRandPartB() {
			if (currentByte != previousByte) {
				currentState = 5;
				runLength = 1;
				SetupNoRandPartA();
				return;
			}
			runLength++;
			if (runLength >= 4) {
				runRepeatLength = blockData[tPointer];
				tPointer = transformVector[tPointer];
				currentState = 7;
				runCopyCount = 0;
				SetupNoRandPartC();
				return;
			}
			currentState = 5;
			SetupNoRandPartA();
		}

		private void SetupNoRandPartC() {
			if (runCopyCount < runRepeatLength) {
				currentChar = currentByte;
				crc.UpdateCrc(currentByte);
				runCopyCount++;
				return;
			}
			currentState = 5;
			outputCount++;
			runLength = 0;
			SetupNoRandPartA();
		}

		/// <summary>
		/// Allocates both block arrays at BaseBlockSize times the header digit; a digit of 0 leaves
		/// them unallocated.
		/// </summary>
		private void SetDecompressStructureSizes(int newSize100k) {
			blockSize100k = newSize100k;
			if (newSize100k == 0) {
				return;
			}
			int size = Bzip2Constants.BaseBlockSize * newSize100k;
			blockData = new char[size];
			transformVector = new int[size];
		}
	}
}
