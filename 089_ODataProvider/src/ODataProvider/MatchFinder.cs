/*
 * For each position of a byte window, finds earlier occurrences of the upcoming bytes. Hash tables
 * locate candidates, and a binary tree with one node per recent position walks them in sorted
 * order. It extends SlidingWindow, which owns the buffer and stream. MoveStart picks two-byte or
 * four-byte hashing, SetRange sizes buffers, tree and table, Attach sets the input, and Start
 * resets state before use. ReadValues reports matches and advances; WriteValue only inserts
 * positions and advances.
 */
using System;
using System.IO;

namespace ODataProvider {
    internal sealed class MatchFinder : SlidingWindow, IUintCodec, IStreamCodec {
        private uint cyclicPos;
        private uint cyclicSize;
        private uint matchMaxLen;
        private uint[] tree;
        private uint[] hashTable;
        private uint hashMask;
        private uint hashSizeSum;
        private uint directBytes;
        /// <summary>
        /// Hides the base MoveStart; here the argument selects the hash layout. Above 2, four bytes
        /// are hashed, and a fixed 66560-slot prefix of the table holds the 1024 two-byte and 65536
        /// three-byte heads. Otherwise the first two bytes index the table directly and comparisons
        /// start at byte 2. Call it before SetRange, which sizes the table from these fields.
        /// </summary>
        public new void MoveStart(int hashBytes) {
            hashArray = hashBytes > 2;
            if (hashArray) {
                directBytes = 0;
                minMatchCheck = 4;
                fixHashSize = 65536 * 1 + 1024;
            } else {
                directBytes = 2;
                minMatchCheck = 3;
                fixHashSize = 0;
            }
        }
        public void Attach(Stream stream) {
            SetStream(stream);
        }
        public void Finish() {
            CloseStream();
        }
        /// <summary>
        /// base.MoveStart(-1) casts -1 to unsigned, so bufferStart drops by one and position rises
        /// to 1, keeping bufferStart + position on byte 0. That leaves position 0 free to mean an
        /// empty hash or tree link.
        /// </summary>
        public void Start() {
            ResetState();
            for (uint i = 0; i < hashSizeSum; i++) {
                hashTable[i] = 0;
            }
            cyclicPos = 0;
            base.MoveStart(-1);
        }
        /// <summary>
        /// The cyclic slot wraps at cyclicSize, so each of the last cyclicSize positions owns one
        /// tree node. Once position reaches int.MaxValue, Normalize rebases all stored positions.
        /// </summary>
        public new void ShiftBuffer() {
            if (++cyclicPos >= cyclicSize)
                cyclicPos = 0;
            AdvancePosition();
            if (position == 2147483647)
                Normalize();
        }
        public byte ReadByte(int index) {
            return ReadByteAt(index);
        }
        public uint Apply(int index, uint distance, uint limit) {
            return CountMatchingBytes(index, distance, limit);
        }
        public uint GetValue() {
            return AvailableBytes();
        }
        /// <summary>
        /// cutValue bounds the tree steps per position; for example, matchMax 273 gives 16 + 136 =
        /// 152. In four-byte mode the mask comes from historySize - 1 by smearing bits right,
        /// halving, and forcing at least 16 bits. For example, 1 &lt;&lt; 22 gives 0x3FFFFF, then
        /// 0x1FFFFF, so the table has 0x200000 + 66560 slots. The tree and table are reallocated
        /// only when their sizes change.
        /// </summary>
        public void SetRange(uint historySize, uint keepAddBefore, uint matchMax, uint keepAddAfter) {
            if (historySize > int.MaxValue - 256) {
                throw new Exception();
            }
            cutValue = 16 + (matchMax >> 1);
            uint reserve = (historySize + keepAddBefore + matchMax + keepAddAfter) / 2 + 256;
            AllocateBuffers(historySize + keepAddBefore, matchMax + keepAddAfter, reserve);
            matchMaxLen = matchMax;
            uint newCyclicSize = historySize + 1;
            if (cyclicSize != newCyclicSize) {
                tree = new uint[(cyclicSize = newCyclicSize) * 2];
            }
            uint hashSize = 65536;
            if (hashArray) {
                hashSize = (historySize - 1) & uint.MaxValue;
                hashSize |= (hashSize >> 1);
                hashSize |= (hashSize >> 2);
                hashSize |= (hashSize >> 4);
                hashSize |= (hashSize >> 8);
                hashSize >>= 1;
                hashSize |= 65535;
                if (hashSize > 1 << 24) {
                    hashSize >>= 1;
                }
                hashMask = hashSize;
                hashSize++;
                hashSize += fixHashSize;
            }
            if (hashSize != hashSizeSum) {
                hashTable = new uint[hashSizeSum = hashSize];
            }
        }
        /// <summary>
        /// Writes pairs of (length, distance - 1) into distances and returns the number of entries
        /// written, so a return of 4 means two matches. For example, a length-5 match starting 10
        /// bytes back is stored as 5, 9. Returns 0 without searching when fewer than minMatchCheck
        /// bytes remain.
        /// </summary>
        public uint ReadValues(uint[] distances) {
            uint lenLimit;
            if (position + matchMaxLen <= bytesFilled) {
                lenLimit = matchMaxLen;
            } else {
                lenLimit = bytesFilled - position;
                if (lenLimit < minMatchCheck) {
                    ShiftBuffer();
                    return 0;
                }
            }
            uint offset = 0;
            // Positions at or below matchMinPos are older than the cyclic buffer, so links to them
            // count as empty.
            uint matchMinPos = position > cyclicSize ? position - cyclicSize : 0;
            uint cur = bufferStart + position;
            uint maxLen = 1;
            uint hashValue;
            uint hash2 = 0;
            uint hash3 = 0;
            if (hashArray) {
                uint temp = CrcTables.hes[Buffer[cur]] ^ Buffer[cur + 1];
                hash2 = temp & 1023;
                int temp2 = (int) temp ^ (Buffer[cur + 2] << 8);
                hash3 = ((uint) temp2) & 65535;
                hashValue = (((uint) temp2) ^ (CrcTables.hes[Buffer[cur + 3]] << 5)) & hashMask;
            } else {
                hashValue = Buffer[cur] ^ ((uint) Buffer[cur + 1] << 8);
            }
            uint curMatch = hashTable[fixHashSize + hashValue];
            if (hashArray) {
                uint curMatch2 = hashTable[hash2];
                uint curMatch3 = hashTable[1024 + hash3];
                hashTable[hash2] = position;
                hashTable[1024 + hash3] = position;
                if (curMatch2 > matchMinPos && Buffer[bufferStart + curMatch2] == Buffer[cur]) {
                    distances[offset++] = maxLen = 2;
                    distances[offset++] = position - curMatch2 - 1;
                }
                if (curMatch3 > matchMinPos && Buffer[bufferStart + curMatch3] == Buffer[cur]) {
                    // When both short hashes point to the same position, the length-3 pair
                    // overwrites the length-2 pair.
                    if (curMatch3 == curMatch2) {
                        offset -= 2;
                    }
                    distances[offset++] = maxLen = 3;
                    distances[offset++] = position - curMatch3 - 1;
                    curMatch2 = curMatch3;
                }
                // If the best short candidate is also the four-byte head, its pair is removed and
                // maxLen is reset, so the tree walk reports that position with its full length.
                if (offset != 0 && curMatch2 == curMatch) {
                    offset -= 2;
                    maxLen = 1;
                }
            }
            hashTable[fixHashSize + hashValue] = position;
            // ptr1 collects the subtree of positions whose bytes sort below the current ones, and
            // ptr0 collects those above. Both start at the current slot's pair of links, which are
            // overwritten as the walk proceeds.
            uint ptr0 = (cyclicPos << 1) + 1;
            uint ptr1 = cyclicPos << 1;
            uint len0, len1;
            len0 = len1 = directBytes;
            // In two-byte mode the first two bytes already match, so comparisons start at byte 2.
            // If byte 2 differs, the tree walk would not report a length-2 match, so it is
            // recorded here.
            if (directBytes != 0 && curMatch > matchMinPos && Buffer[bufferStart + curMatch + directBytes] != Buffer[cur + directBytes]) {
                distances[offset++] = maxLen = directBytes;
                distances[offset++] = position - curMatch - 1;
            }
            uint count = cutValue;
            while (true) {
                // Stops at an empty or out-of-window link, or after cutValue steps, closing both
                // open subtrees.
                if (curMatch <= matchMinPos || count-- == 0) {
                    tree[ptr0] = tree[ptr1] = 0;
                    break;
                }
                uint delta = position - curMatch;
                // Maps the candidate to its tree slot. For example, with cyclicPos 3, delta 5 and
                // cyclicSize 10, the unsigned underflow plus cyclicSize gives slot 8, whose links
                // are 16 and 17.
                uint cyclicIndex = (delta <= cyclicPos ? cyclicPos - delta : cyclicPos - delta + cyclicSize) << 1;
                uint matchStart = bufferStart + curMatch;
                // Bytes before the smaller of the two known common prefixes already match, so
                // comparison resumes there.
                uint len = Math.Min(len0, len1);
                if (Buffer[matchStart + len] == Buffer[cur + len]) {
                    while (++len != lenLimit) {
                        if (Buffer[matchStart + len] != Buffer[cur + len]) {
                            break;
                        }
                    }
                    if (maxLen < len) {
                        distances[offset++] = maxLen = len;
                        distances[offset++] = delta - 1;
                        // A match as long as lenLimit lets the new node take over the old node's
                        // children, which unlinks the old node from the tree.
                        if (len == lenLimit) {
                            tree[ptr1] = tree[cyclicIndex];
                            tree[ptr0] = tree[cyclicIndex + 1];
                            break;
                        }
                    }
                }
                if (Buffer[matchStart + len] < Buffer[cur + len]) {
                    tree[ptr1] = curMatch;
                    ptr1 = cyclicIndex + 1;
                    curMatch = tree[ptr1];
                    len1 = len;
                } else {
                    tree[ptr0] = curMatch;
                    ptr0 = cyclicIndex;
                    curMatch = tree[ptr0];
                    len0 = len;
                }
            }
            ShiftBuffer();
            return offset;
        }
        /// <summary>
        /// Inserts num consecutive positions into the hash tables and tree without collecting
        /// matches. num must be at least 1, because 0 would wrap on the first decrement. A position
        /// too near the end is skipped via continue, which still counts toward num.
        /// </summary>
        public void WriteValue(uint num) {
            do {
                uint lenLimit;
                if (position + matchMaxLen <= bytesFilled) {
                    lenLimit = matchMaxLen;
                } else {
                    lenLimit = bytesFilled - position;
                    if (lenLimit < minMatchCheck) {
                        ShiftBuffer();
                        continue;
                    }
                }
                uint matchMinPos = position > cyclicSize ? position - cyclicSize : 0;
                uint cur = bufferStart + position;
                uint hashValue;
                if (hashArray) {
                    uint temp = CrcTables.hes[Buffer[cur]] ^ Buffer[cur + 1];
                    uint hash2 = temp & 1023;
                    hashTable[hash2] = position;
                    int temp2 = (int) temp ^ (Buffer[cur + 2] << 8);
                    uint hash3 = ((uint) temp2) & 65535;
                    hashTable[1024 + hash3] = position;
                    hashValue = (((uint) temp2) ^ (CrcTables.hes[Buffer[cur + 3]] << 5)) & hashMask;
                } else {
                    hashValue = Buffer[cur] ^ ((uint) Buffer[cur + 1] << 8);
                }
                uint curMatch = hashTable[fixHashSize + hashValue];
                hashTable[fixHashSize + hashValue] = position;
                uint ptr0 = (cyclicPos << 1) + 1;
                uint ptr1 = cyclicPos << 1;
                uint len0, len1;
                len0 = len1 = directBytes;
                uint count = cutValue;
                while (true) {
                    if (curMatch <= matchMinPos || count-- == 0) {
                        tree[ptr0] = tree[ptr1] = 0;
                        break;
                    }
                    uint delta = position - curMatch;
                    uint cyclicIndex = (delta <= cyclicPos ? cyclicPos - delta : cyclicPos - delta + cyclicSize) << 1;
                    uint matchStart = bufferStart + curMatch;
                    uint len = Math.Min(len0, len1);
                    if (Buffer[matchStart + len] == Buffer[cur + len]) {
                        while (++len != lenLimit) {
                            if (Buffer[matchStart + len] != Buffer[cur + len]) {
                                break;
                            }
                        }
                        if (len == lenLimit) {
                            tree[ptr1] = tree[cyclicIndex];
                            tree[ptr0] = tree[cyclicIndex + 1];
                            break;
                        }
                    }
                    if (Buffer[matchStart + len] < Buffer[cur + len]) {
                        tree[ptr1] = curMatch;
                        ptr1 = cyclicIndex + 1;
                        curMatch = tree[ptr1];
                        len1 = len;
                    } else {
                        tree[ptr0] = curMatch;
                        ptr0 = cyclicIndex;
                        curMatch = tree[ptr0];
                        len0 = len;
                    }
                }
                ShiftBuffer();
            } while (--num != 0);
        }
        /// <summary>
        /// Links at or below subValue become 0, the empty marker; all others shift down by
        /// subValue.
        /// </summary>
        private void NormalizeLinks(uint[] items, uint numItems, uint subValue) {
            for (uint i = 0; i < numItems; i++) {
                uint value = items[i];
                if (value <= subValue) {
                    value = 0;
                } else {
                    value -= subValue;
                }
                items[i] = value;
            }
        }
        /// <summary>
        /// Rebases so that the current position becomes cyclicSize. For example, at position
        /// 2147483647 with cyclicSize 1000, subValue is 2147482647 and position ends at 1000,
        /// keeping every in-window link positive.
        /// </summary>
        private void Normalize() {
            uint subValue = position - cyclicSize;
            NormalizeLinks(tree, cyclicSize * 2, subValue);
            NormalizeLinks(hashTable, hashSizeSum, subValue);
            base.MoveStart((int) subValue);
        }
        /// <summary>
        /// These defaults match four-byte mode until MoveStart changes them.
        /// </summary>
        private uint cutValue = 255;
        private bool hashArray = true;
        private uint minMatchCheck = 4;
        private uint fixHashSize = 65536 * 1 + 1024;
    }
}
