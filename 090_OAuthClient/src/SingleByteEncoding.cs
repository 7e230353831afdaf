/*
 * An abstract one-byte-per-char encoding. Decoding indexes DecodeTable with each byte offset by
 * 128. Encoding finds a char through RowIndex by its high byte and EncodeMap by its low byte, and
 * EncodingTables.j builds both tables once. A subclass's InitializeLookups must allocate EncodeMap
 * and RowIndex before the base constructor builds them, and unmapped values become the replacement
 * byte or char.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;
    using System.Linq;
    using System.Text;

    internal abstract class SingleByteEncoding : System.Text.Encoding {

        internal readonly int CodePageId;

        internal readonly char[] EncodeTable;

        internal char[] DecodeTable;

        internal char[] EncodeMap;

        internal char[] RowIndex;

        private bool initialized;

        private bool tablesBuilt;

        protected internal abstract void InitializeLookups();

        /// <summary>
        /// Written for chars with no mapping; an unmapped surrogate pair yields one of these.
        /// </summary>
        private readonly byte replacementByte = (byte)(((int)('?')));

        private readonly char replacementChar = '�';

        public SingleByteEncoding(int codePage, string name, char[] decodeTable, char[] encodeTable) {
            this.CodePageId = codePage;
            this.EncodeTable = encodeTable;
            this.DecodeTable = decodeTable;
            this.Initialize();
        }

        /// <summary>
        /// InitializeLookups must run first, since BuildTables locks on EncodeMap and fills it.
        /// </summary>
        private void Initialize() {
            this.InitializeLookups();
            this.initialized = false;
            this.tablesBuilt = false;
            this.EnsureInitialized();
            this.BuildTables();
        }

        /// <summary>
        /// One byte per char, so a surrogate pair counts as two here even though GetBytes may write
        /// one byte for it.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count) {
            return count;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) {
            int position = byteIndex;
            // The number of chars processed is capped at bytes.Length.
            int end = charIndex + System.Math.Min(charCount, bytes.Length);
            while (charIndex < end) {
                char ch = chars[charIndex++];
                int code = this.GetEncodedByte(ch);
                if (code != EncodingTables.h) {
                    bytes[position++] = ((byte)(code));
                }
                else {
                    // An unmapped surrogate pair becomes one replacement byte; when the input was
                    // capped, end moves one further so the skipped low surrogate does not use up
                    // the cap.
                    if (char.IsHighSurrogate(ch) == true && charIndex < end && char.IsLowSurrogate(chars[charIndex]) == true) {
                        if (charCount > bytes.Length) {
                            end++;
                            charCount--;
                        }
                        charIndex++;
                    }
                    bytes[position++] = this.replacementByte;
                }
            }
            return (position - byteIndex);
        }

        public override int GetCharCount(byte[] bytes, int index, int count) {
            return count;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) {
            if (byteCount > chars.Length) {
                byteCount = chars.Length;
            }
            int count;
            for (count = 0; (count < byteCount); count++) {
                chars[count] = this.DecodeChar(bytes[byteIndex++]);
                // A decoded value equal to EncodingTables.k becomes the replacement char.
                if (chars[count] == EncodingTables.k) {
                    chars[count] = this.replacementChar;
                }
            }
            return (count - charIndex);
        }

        public override int GetMaxByteCount(int charCount) {
            return charCount;
        }

        public override int GetMaxCharCount(int byteCount) {
            return byteCount;
        }

        /// <summary>
        /// A high byte whose RowIndex entry equals EncodingTables.h has no mapping; otherwise
        /// EncodeMap is read at the row value plus the low byte.
        /// </summary>
        public int GetEncodedByte(char ch) {
            char row = this.RowIndex[(ch >> 8)];
            if (row == EncodingTables.h) {
                return EncodingTables.h;
            }
            return this.EncodeMap[row + (ch & 255)];
        }

        /// <summary>
        /// Offsets the value by 128 and wraps past the table end; with a 256-entry table, byte 0
        /// reads entry 128 and byte 200 reads entry 72.
        /// </summary>
        public char DecodeChar(int value) {
            return this.DecodeTable[(value + 128 >= this.DecodeTable.Length ? value + 128 - this.DecodeTable.Length : value + 128)];
        }

        /// <summary>
        /// Only sets the flag; nothing else in this class reads it.
        /// </summary>
        internal void EnsureInitialized() {
            if ((this.initialized == false)) {
                this.initialized = true;
            }
        }

        /// <summary>
        /// Double-checked lock on EncodeMap so the tables are built once; tablesBuilt is set after
        /// EncodingTables.j returns.
        /// </summary>
        internal void BuildTables() {
            if ((this.tablesBuilt == false)) {
                lock (this.EncodeMap) {
                    if ((this.tablesBuilt == false)) {
                        EncodingTables.j(this.DecodeTable, this.EncodeTable, this.EncodeMap, this.RowIndex);
                        this.tablesBuilt = true;
                    }
                }
            }
        }
    }
}
