/*
 * Finds earlier occurrences of the bytes at the current window position for LZ-style compression.
 * It keeps one binary search tree of past positions per hash bucket, stored in a cyclic array.
 * Setup runs in order: PeekByteAt picks the hash layout, ConfigureWindow sizes the buffers and
 * tables from that layout, SetInputStream attaches input, and Reset fills the window and clears
 * the hash heads. EncodeMatches then reports matches of growing length and inserts the position
 * into its tree, while SkipPositions only inserts. Both finish through AdvancePosition, which
 * steps the cyclic slot and rebases stored positions before the 32-bit counter can overflow.
 */
using System;
using System.IO;

namespace DataAccess
{
	internal sealed class BinaryTreeMatchFinder : SlidingWindowBase, IMatchFinder, ILzEncoder
	{
		/// <summary>
		/// Slot of the current position in son; it moves with currentPosition and wraps at
		/// cyclicBufferSize.
		/// </summary>
		private uint cyclicBufferPos;
		private uint cyclicBufferSize;
		private uint matchMaxLen;
		/// <summary>
		/// Two links per cyclic slot: index 2*slot holds the subtree whose bytes sort lower than
		/// the slot's, and 2*slot+1 the rest. A value of 0 means empty, because positions start at
		/// 1 after Reset.
		/// </summary>
		private uint[] son;
		/// <summary>
		/// Heads of the hash buckets. With hashArray set, slots 0..1023 serve the 2-byte hash,
		/// slots from 1024 serve the 3-byte hash, and the main hash starts at fixHashSize.
		/// </summary>
		private uint[] hash;
		private uint hashMask;
		private uint hashSizeSum;
		private uint numHashDirectBytes;
		private uint cutValue = 255u;
		private bool hashArray = true;
		private uint minMatchCheck = 4u;
		private uint fixHashSize = 66560u;

		/// <summary>
		/// Chooses the hash layout and must run before ConfigureWindow, which sizes the table from
		/// hashArray and fixHashSize. Above 2 bytes, the two side tables take the first 66560 slots
		/// (1024 + 65536). Otherwise the main hash is the raw two-byte value, so those two bytes
		/// count as already matched. The new modifier hides the base PeekByteAt, which is why
		/// PeekByte calls base explicitly.
		/// </summary>
		public new void PeekByteAt(int numHashBytes)
		{
			this.hashArray = (numHashBytes > 2);
			if (this.hashArray)
			{
				this.numHashDirectBytes = 0u;
				this.minMatchCheck = 4u;
				this.fixHashSize = 66560u;
				return;
			}
			this.numHashDirectBytes = 2u;
			this.minMatchCheck = 3u;
			this.fixHashSize = 0u;
		}

		public void SetInputStream(Stream stream)
		{
			this.AttachStream(stream);
		}

		public void ReleaseInputStream()
		{
			this.DetachStream();
		}

		/// <summary>
		/// Must follow ConfigureWindow, since it clears the hashSizeSum entries of the table
		/// allocated there.
		/// </summary>
		public void Reset()
		{
			this.ResetBuffer();
			for (uint index = 0u; index < this.hashSizeSum; index += 1u)
			{
				this.hash[(int)index] = 0u;
			}
			this.cyclicBufferPos = 0u;
			// Shifting by -1 raises currentPosition, filledSize and positionLimit by one and
			// lowers bufferStart by one, wrapping it, so bufferStart + currentPosition still
			// indexes the first byte. The first byte therefore sits at position 1, and a stored 0
			// can mean empty because every candidate test requires curMatch > matchMinPos.
			this.ShiftOffsets(-1);
		}

		public void AdvancePosition()
		{
			this.cyclicBufferPos += 1u;
			if (this.cyclicBufferPos >= this.cyclicBufferSize)
			{
				this.cyclicBufferPos = 0u;
			}
			this.AdvanceReadPosition();
			// Before the counter reaches int.MaxValue, Normalize subtracts a common offset from
			// every stored position.
			if (base.currentPosition == 2147483647u)
			{
				this.Normalize();
			}
		}

		public byte PeekByte(int index)
		{
			return base.PeekByteAt(index);
		}

		public uint GetMatchLength(int index, uint distance, uint limit)
		{
			return this.CountMatchingBytes(index, distance, limit);
		}

		public uint GetAvailableBytes()
		{
			return this.GetRemainingBytes();
		}

		public void ConfigureWindow(uint historySize, uint keepAddBufferBefore, uint maxMatchLength, uint keepAddBufferAfter)
		{
			if (historySize > 2147483391u)
			{
				throw new Exception();
			}
			// Search depth grows with the match length. Example: maxMatchLength 273 gives 16 + 136
			// = 152 nodes.
			this.cutValue = 16u + (maxMatchLength >> 1);
			// Extra capacity beyond the kept history and lookahead, so that SlideBuffer has to run
			// less often.
			uint reserve = (historySize + keepAddBufferBefore + maxMatchLength + keepAddBufferAfter) / 2u + 256u;
			this.AllocateBuffer(historySize + keepAddBufferBefore, maxMatchLength + keepAddBufferAfter, reserve);
			this.matchMaxLen = maxMatchLength;
			// One slot more than historySize. Candidates must lie above currentPosition -
			// cyclicBufferSize, so distances up to historySize stay reachable.
			uint newCyclicBufferSize = historySize + 1u;
			if (this.cyclicBufferSize != newCyclicBufferSize)
			{
				this.son = new uint[(int)(this.cyclicBufferSize = newCyclicBufferSize) * 2];
			}
			// Two-byte mode indexes the table by the raw 16-bit value, so 65536 slots suffice.
			uint hashSize = 65536u;
			if (this.hashArray)
			{
				// Spreads the bits below the top set bit of historySize - 1, halves the result,
				// forces at least 16 bits, and halves again above 2^24. Example: historySize 1 <<
				// 20 gives 0xFFFFF, then 0x7FFFF after the shift, so hashMask is 524287 and the
				// table holds 524288 + 66560 slots.
				hashSize = historySize - 1u;
				hashSize |= hashSize >> 1;
				hashSize |= hashSize >> 2;
				hashSize |= hashSize >> 4;
				hashSize |= hashSize >> 8;
				hashSize >>= 1;
				hashSize |= 65535u;
				if (hashSize > 16777216u)
				{
					hashSize >>= 1;
				}
				this.hashMask = hashSize;
				hashSize += 1u;
				hashSize += this.fixHashSize;
			}
			// Both arrays are reallocated only when their size changes, and they are not cleared
			// here; Reset does the clearing.
			if (hashSize != this.hashSizeSum)
			{
				this.hash = new uint[(int)(this.hashSizeSum = hashSize)];
			}
		}

		/// <summary>
		/// Writes (length, distance - 1) pairs into distances with strictly increasing lengths and
		/// returns the number of uints written, which is twice the match count; a stored 0 means
		/// the byte just before. Short candidates come from the 2- and 3-byte side tables. Longer
		/// ones come from walking the tree of the main bucket, and that walk also makes the current
		/// position the new root.
		/// </summary>
		public uint EncodeMatches(uint[] distances)
		{
			uint lenLimit;
			if (base.currentPosition + this.matchMaxLen <= base.filledSize)
			{
				lenLimit = this.matchMaxLen;
			}
			else
			{
				lenLimit = base.filledSize - base.currentPosition;
				// Fewer than minMatchCheck bytes cannot supply every byte the hash reads, so the
				// position is passed over without indexing and no match is reported.
				if (lenLimit < this.minMatchCheck)
				{
					this.AdvancePosition();
					return 0u;
				}
			}
			uint offset = 0u;
			// Candidates at or below this position are outside the window, and the empty marker 0
			// always falls here.
			uint matchMinPos = (base.currentPosition > this.cyclicBufferSize) ? (base.currentPosition - this.cyclicBufferSize) : 0u;
			uint cur = base.bufferStart + base.currentPosition;
			uint maxLen = 1u;
			uint hashValue;
			uint hash2Value = 0u;
			uint hash3Value = 0u;
			if (this.hashArray)
			{
				// The 2-byte hash keeps 10 bits, the 3-byte hash 16 bits, and the main hash is
				// masked by hashMask. All three build on one table lookup mixed with the following
				// bytes.
				uint temp = LzTables.s[(int)base.WindowBuffer[(int)cur]] ^ (uint)base.WindowBuffer[(int)cur + 1];
				hash2Value = (temp & 1023u);
				int temp3 = (int)temp ^ base.WindowBuffer[(int)cur + 2] << 8;
				hash3Value = (uint)(temp3 & 65535);
				hashValue = (((uint)temp3 ^ LzTables.s[(int)base.WindowBuffer[(int)cur + 3]] << 5) & this.hashMask);
			}
			else
			{
				hashValue = ((uint)base.WindowBuffer[(int)cur] ^ (uint)base.WindowBuffer[(int)cur + 1] << 8);
			}
			uint curMatch = this.hash[(int)(this.fixHashSize + hashValue)];
			if (this.hashArray)
			{
				uint curMatch2 = this.hash[(int)hash2Value];
				uint curMatch3 = this.hash[1024 + (int)hash3Value];
				// Both side tables take the current position only after their old heads have been
				// read.
				this.hash[(int)hash2Value] = base.currentPosition;
				this.hash[1024 + (int)hash3Value] = base.currentPosition;
				// Only the first byte is compared; the rest of the length is taken from the hash
				// hit.
				if (curMatch2 > matchMinPos && (int)base.WindowBuffer[(int)(base.bufferStart + curMatch2)] == (int)base.WindowBuffer[(int)cur])
				{
					distances[(int)(offset++)] = (maxLen = 2u);
					distances[(int)(offset++)] = base.currentPosition - curMatch2 - 1u;
				}
				if (curMatch3 > matchMinPos && (int)base.WindowBuffer[(int)(base.bufferStart + curMatch3)] == (int)base.WindowBuffer[(int)cur])
				{
					// A 3-byte hit at the same position as the 2-byte one replaces that pair
					// instead of adding a second one.
					if (curMatch3 == curMatch2)
					{
						offset -= 2u;
					}
					distances[(int)(offset++)] = (maxLen = 3u);
					distances[(int)(offset++)] = base.currentPosition - curMatch3 - 1u;
					curMatch2 = curMatch3;
				}
				// If the best short candidate is also the tree's first candidate, its pair is
				// dropped and maxLen is reset. The tree walk then reports it with a length it has
				// actually compared.
				if (offset != 0u && curMatch2 == curMatch)
				{
					offset -= 2u;
					maxLen = 1u;
				}
			}
			// The bucket head is overwritten only after curMatch has been read from it.
			this.hash[(int)(this.fixHashSize + hashValue)] = base.currentPosition;
			// ptr1 and ptr0 are the still-open child links of the new node; they receive the next
			// lower and higher candidates the walk finds.
			uint ptr0 = (this.cyclicBufferPos << 1) + 1u;
			uint ptr1 = this.cyclicBufferPos << 1;
			uint len1;
			uint len0 = len1 = this.numHashDirectBytes;
			// In two-byte mode the hash equals the first two bytes, so a candidate that differs at
			// byte 2 is reported here as a length-2 match. The tree walk starts comparing at byte
			// 2 and would not report it.
			if (this.numHashDirectBytes != 0u && curMatch > matchMinPos && (int)base.WindowBuffer[(int)(base.bufferStart + curMatch + this.numHashDirectBytes)] != (int)base.WindowBuffer[(int)(cur + this.numHashDirectBytes)])
			{
				distances[(int)(offset++)] = (maxLen = this.numHashDirectBytes);
				distances[(int)(offset++)] = base.currentPosition - curMatch - 1u;
			}
			uint count = this.cutValue;
			while (true)
			{
				// The walk stops when the candidate has left the window or cutValue nodes have
				// been visited, and both open links are closed.
				if (curMatch <= matchMinPos || count-- == 0u)
				{
					this.son[(int)ptr0] = this.son[(int)ptr1] = 0u;
					break;
				}
				uint delta = base.currentPosition - curMatch;
				// Maps curMatch to its cyclic slot. Example: cyclicBufferPos 3, delta 5 and
				// cyclicBufferSize 1025 give (3 - 5 + 1025) * 2 = 2046.
				uint cyclicPos = ((delta <= this.cyclicBufferPos) ? (this.cyclicBufferPos - delta) : (this.cyclicBufferPos - delta + this.cyclicBufferSize)) << 1;
				uint pby1 = base.bufferStart + curMatch;
				// Bytes before min(len0, len1) are shared with both bounding nodes, so comparison
				// resumes at that point.
				uint len = Math.Min(len0, len1);
				if ((int)base.WindowBuffer[(int)(pby1 + len)] == (int)base.WindowBuffer[(int)(cur + len)])
				{
					while ((len += 1u) != lenLimit)
					{
						if ((int)base.WindowBuffer[(int)(pby1 + len)] != (int)base.WindowBuffer[(int)(cur + len)])
						{
							break;
						}
					}
					if (maxLen < len)
					{
						distances[(int)(offset++)] = (maxLen = len);
						distances[(int)(offset++)] = delta - 1u;
						// At full length the candidate is redundant: the new node inherits its two
						// subtrees and the candidate leaves the tree.
						if (len == lenLimit)
						{
							this.son[(int)ptr1] = this.son[(int)cyclicPos];
							this.son[(int)ptr0] = this.son[(int)cyclicPos + 1];
							break;
						}
					}
				}
				// A candidate that sorts lower hangs on the lower side, and the walk continues
				// into its higher subtree; the else branch is the mirror case.
				if (base.WindowBuffer[(int)(pby1 + len)] < base.WindowBuffer[(int)(cur + len)])
				{
					this.son[(int)ptr1] = curMatch;
					ptr1 = cyclicPos + 1u;
					curMatch = this.son[(int)ptr1];
					len1 = len;
				}
				else
				{
					this.son[(int)ptr0] = curMatch;
					ptr0 = cyclicPos;
					curMatch = this.son[(int)ptr0];
					len0 = len;
				}
			}
			// Both return paths consume exactly one position.
			this.AdvancePosition();
			return offset;
		}

		/// <summary>
		/// Inserts num positions into the hash tables and trees the way EncodeMatches does, but
		/// records no matches. The body runs before num is tested, so each call handles at least
		/// one position. The continue taken at a short tail jumps to that test, so positions passed
		/// over still count.
		/// </summary>
		public void SkipPositions(uint num)
		{
			do
			{
				uint lenLimit;
				if (base.currentPosition + this.matchMaxLen <= base.filledSize)
				{
					lenLimit = this.matchMaxLen;
				}
				else
				{
					lenLimit = base.filledSize - base.currentPosition;
					if (lenLimit < this.minMatchCheck)
					{
						this.AdvancePosition();
						continue;
					}
				}
				uint matchMinPos = (base.currentPosition > this.cyclicBufferSize) ? (base.currentPosition - this.cyclicBufferSize) : 0u;
				uint cur = base.bufferStart + base.currentPosition;
				uint hashValue;
				if (this.hashArray)
				{
					uint temp = LzTables.s[(int)base.WindowBuffer[(int)cur]] ^ (uint)base.WindowBuffer[(int)cur + 1];
					uint hash2Value = temp & 1023u;
					this.hash[(int)hash2Value] = base.currentPosition;
					int temp3 = (int)temp ^ base.WindowBuffer[(int)cur + 2] << 8;
					uint hash3Value = (uint)(temp3 & 65535);
					this.hash[1024 + (int)hash3Value] = base.currentPosition;
					hashValue = (((uint)temp3 ^ LzTables.s[(int)base.WindowBuffer[(int)cur + 3]] << 5) & this.hashMask);
				}
				else
				{
					hashValue = ((uint)base.WindowBuffer[(int)cur] ^ (uint)base.WindowBuffer[(int)cur + 1] << 8);
				}
				uint curMatch = this.hash[(int)(this.fixHashSize + hashValue)];
				this.hash[(int)(this.fixHashSize + hashValue)] = base.currentPosition;
				uint ptr0 = (this.cyclicBufferPos << 1) + 1u;
				uint ptr1 = this.cyclicBufferPos << 1;
				uint len1;
				uint len0 = len1 = this.numHashDirectBytes;
				uint count = this.cutValue;
				while (true)
				{
					if (curMatch <= matchMinPos || count-- == 0u)
					{
						this.son[(int)ptr0] = this.son[(int)ptr1] = 0u;
						break;
					}
					uint delta = base.currentPosition - curMatch;
					uint cyclicPos = ((delta <= this.cyclicBufferPos) ? (this.cyclicBufferPos - delta) : (this.cyclicBufferPos - delta + this.cyclicBufferSize)) << 1;
					uint pby1 = base.bufferStart + curMatch;
					uint len = Math.Min(len0, len1);
					if ((int)base.WindowBuffer[(int)(pby1 + len)] == (int)base.WindowBuffer[(int)(cur + len)])
					{
						while ((len += 1u) != lenLimit)
						{
							if ((int)base.WindowBuffer[(int)(pby1 + len)] != (int)base.WindowBuffer[(int)(cur + len)])
							{
								break;
							}
						}
						// Without reporting, only the full-length case matters; it replaces the
						// candidate as in EncodeMatches.
						if (len == lenLimit)
						{
							this.son[(int)ptr1] = this.son[(int)cyclicPos];
							this.son[(int)ptr0] = this.son[(int)cyclicPos + 1];
							break;
						}
					}
					if (base.WindowBuffer[(int)(pby1 + len)] < base.WindowBuffer[(int)(cur + len)])
					{
						this.son[(int)ptr1] = curMatch;
						ptr1 = cyclicPos + 1u;
						curMatch = this.son[(int)ptr1];
						len1 = len;
					}
					else
					{
						this.son[(int)ptr0] = curMatch;
						ptr0 = cyclicPos;
						curMatch = this.son[(int)ptr0];
						len0 = len;
					}
				}
				this.AdvancePosition();
			}
			while ((num -= 1u) != 0u);
		}

		/// <summary>
		/// Example with subValue 1000: 1500 becomes 500, while 1000 or less becomes 0, the empty
		/// marker, because that position has left the window.
		/// </summary>
		private void NormalizeLinks(uint[] items, uint numItems, uint subValue)
		{
			for (uint index = 0u; index < numItems; index += 1u)
			{
				uint value = items[(int)index];
				if (value <= subValue)
				{
					value = 0u;
				}
				else
				{
					value -= subValue;
				}
				items[(int)index] = value;
			}
		}

		private void Normalize()
		{
			// Example: currentPosition 2147483647 and cyclicBufferSize 1025 give subValue
			// 2147482622. currentPosition drops to 1025, and every link still in the window stays
			// at 1 or above.
			uint subValue = base.currentPosition - this.cyclicBufferSize;
			this.NormalizeLinks(this.son, this.cyclicBufferSize * 2u, subValue);
			this.NormalizeLinks(this.hash, this.hashSizeSum, subValue);
			// bufferStart rises by the same amount, so absolute buffer indices stay valid.
			this.ShiftOffsets((int)subValue);
		}
	}
}
