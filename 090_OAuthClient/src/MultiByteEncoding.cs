/*
 * An abstract double-byte encoding driven by string tables. A subclass's InitializeMaps allocates
 * the arrays; the constructor then fills DoubleByteRows and SingleByteChars from the strings and
 * builds the encode lookups through EncodingTables.a. Encoding writes one byte for codes up to
 * EncodingTables.kgt and two bytes for larger ones, with byte 14 before a run of two-byte codes
 * and byte 15 after it, and decoding reverses this. pendingShift holds the mode on the instance:
 * GetChars resets it at the start, and GetBytes leaves it at 0 when it returns.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System.Text;
    
    internal abstract class MultiByteEncoding : System.Text.Encoding {
        
        internal readonly int CodePage;
        
        /// <summary>
        /// One char per single-byte value, copied into SingleByteChars by LoadTables.
        /// </summary>
        internal readonly string ByteMap;
        
        /// <summary>
        /// One string per double-byte lead row; a null entry is replaced by EncodingTables.c.
        /// </summary>
        internal readonly string[] RowTables;
        
        internal readonly string SecondaryMap;
        
        internal readonly string FallbackMap;
        
        /// <summary>
        /// Indexed by lead byte, then by trail byte minus 64. InitializeMaps must allocate at least
        /// RowTables.Length rows, since LoadTables locks on this array and fills it.
        /// </summary>
        protected internal char[][] DoubleByteRows;

        internal char[] SingleByteChars;

        private bool tablesLoaded;
        
        /// <summary>
        /// Filled together with RowOffsets by EncodingTables.a; GetCodeIndex reads it at
        /// RowOffsets[high byte] plus the low byte.
        /// </summary>
        protected internal char[] DecodeTable;
        
        protected internal char[] RowOffsets;
        
        protected internal bool mapsReady;
        
        /// <summary>
        /// 0 in single-byte mode, 1 after a shift into double-byte mode.
        /// </summary>
        protected internal int pendingShift;
        
        /// <summary>
        /// Must allocate DoubleByteRows, DecodeTable and RowOffsets, because the loading steps lock
        /// on the first two and write into all three.
        /// </summary>
        protected internal abstract void InitializeMaps();

        /// <summary>
        /// Written for any char without a mapping; a second element, if present, would be written
        /// as well.
        /// </summary>
        private byte[] replacementBytes = new byte[] {
                111};

        /// <summary>
        /// Trail bytes outside 64 to 254 decode to the replacement character.
        /// </summary>
        private int minTrailByte = 64;

        private int maxTrailByte = 254;
        
        public MultiByteEncoding(int codePage, string name, string byteMap, string[] rowTables, string secondaryMap, string fallbackMap) {
            this.CodePage = codePage;
            this.ByteMap = byteMap;
            this.RowTables = rowTables;
            this.SecondaryMap = secondaryMap;
            this.FallbackMap = fallbackMap;
            this.Initialize();
        }
        
        /// <summary>
        /// InitializeMaps must run first so the arrays exist before LoadTables and LoadMappings
        /// lock on them; the flags are cleared in between so both loads run.
        /// </summary>
        private void Initialize() {
            this.InitializeMaps();
            this.tablesLoaded = false;
            this.mapsReady = false;
            this.LoadTables();
            this.LoadMappings();
        }
        
        /// <summary>
        /// Counts by running GetBytes with a null target, where SetByte skips every write, so the
        /// count equals the bytes a real encode produces.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count) {
            return this.GetBytes(chars, index, count, null, 0);
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) {
            int position = byteIndex;
            int end = charIndex + charCount;
            while (charIndex < end) {
                char ch = chars[charIndex++];
                int code = this.GetCodeIndex(ch);
                // An unmapped high surrogate followed by a low surrogate consumes both chars and
                // yields a single replacement.
                if (code == EncodingTables.h) {
                    if (EncodingTables.D(ch) == true && charIndex < end && EncodingTables.u(chars[charIndex]) == true) {
                        charIndex++;
                    }
                    this.SetByte(bytes, position++, this.replacementBytes[0]);
                    if (this.replacementBytes.Length > 1) {
                        this.SetByte(bytes, position++, this.replacementBytes[1]);
                    }
                }
                else {
                    // Two chars with codes above kgt followed by one smaller code give 14, high,
                    // low, high, low, 15 and then the single byte; byte 14 is emitted only once
                    // per run.
                    if (code > EncodingTables.kgt) {
                        if (this.pendingShift == 0) {
                            this.pendingShift = 1;
                            this.SetByte(bytes, position++, 14);
                        }
                        this.SetByte(bytes, position++, ((byte)(code >> 8)));
                        this.SetByte(bytes, position++, ((byte)(code)));
                    }
                    else {
                        if (this.pendingShift == 1) {
                            this.pendingShift = 0;
                            this.SetByte(bytes, position++, 15);
                        }
                        this.SetByte(bytes, position++, ((byte)(code)));
                    }
                }
            }
            // A final 15 closes any open double-byte run, so every output ends in single-byte
            // mode.
            if (this.pendingShift == 1) {
                this.pendingShift = 0;
                this.SetByte(bytes, position++, 15);
            }
            return (position - byteIndex);
        }
        
        private void SetByte(byte[] bytes, int index, byte value) {
            if (bytes != null) {
                bytes[index] = value;
            }
        }
        
        public override int GetCharCount(byte[] bytes, int index, int count) {
            return this.GetChars(bytes, index, count, null, 0);
        }
        
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) {
            int position = charIndex;
            int end = byteIndex + byteCount;
            // Decoding always starts in single-byte mode, whatever earlier calls left behind.
            this.pendingShift = 0;
            char replacement = '�';
            while (byteIndex < end) {
                int lead = bytes[byteIndex++] & 255;
                // A 14 while already shifted, or a 15 while not shifted, yields a replacement char
                // instead of changing mode.
                if (lead == 14) {
                    if (this.pendingShift != 0) {
                        this.SetChar(chars, position++, replacement);
                    }
                    else {
                        this.pendingShift = 1;
                    }
                }
                else {
                    if (lead == 15) {
                        if (this.pendingShift != 1) {
                            this.SetChar(chars, position++, replacement);
                        }
                        else {
                            this.pendingShift = 0;
                        }
                    }
                    else {
                        char decoded = EncodingTables.k;
                        if (this.pendingShift == 0) {
                            // Single-byte values map through SingleByteChars, and an entry equal
                            // to EncodingTables.k becomes the replacement.
                            decoded = this.SingleByteChars[lead];
                            if (decoded == EncodingTables.k) {
                                decoded = replacement;
                            }
                        }
                        else {
                            // A lead byte at the very end of the input in double-byte mode has no
                            // trail byte and becomes one replacement.
                            if (end == byteIndex) {
                                decoded = replacement;
                            }
                            else {
                                int trail = bytes[byteIndex++] & 255;
                                // The short-circuit order means the row lookup runs only for trail
                                // bytes in range; trail byte 64 reads column 0.
                                if (trail < this.minTrailByte || trail > this.maxTrailByte || (decoded = this.DoubleByteRows[lead][trail - this.minTrailByte]) == EncodingTables.k) {
                                    decoded = replacement;
                                }
                            }
                        }
                        this.SetChar(chars, position++, decoded);
                    }
                }
            }
            return (position - charIndex);
        }
        
        private void SetChar(char[] chars, int index, char value) {
            if (chars != null) {
                chars[index] = value;
            }
        }
        
        /// <summary>
        /// Allows five bytes per char, while one char encodes to at most four here: 14, two code
        /// bytes and the closing 15.
        /// </summary>
        public override int GetMaxByteCount(int charCount) {
            return (charCount * 5);
        }
        
        /// <summary>
        /// Every decoded char consumes at least one byte, so the char count never exceeds the byte
        /// count.
        /// </summary>
        public override int GetMaxCharCount(int byteCount) {
            return byteCount;
        }
        
        /// <summary>
        /// Two-step lookup: RowOffsets by the high byte, then DecodeTable at that offset plus the
        /// low byte, so U+3042 reads DecodeTable[RowOffsets[0x30] + 0x42].
        /// </summary>
        public int GetCodeIndex(char ch) {
            return this.DecodeTable[this.RowOffsets[(ch >> 8)] + (ch & 255)];
        }
        
        /// <summary>
        /// Double-checked lock on DoubleByteRows so the row strings are copied once; tablesLoaded
        /// is set only after the copies finish.
        /// </summary>
        internal void LoadTables() {
            if ((this.tablesLoaded == false)) {
                lock (this.DoubleByteRows) {
                    if ((this.tablesLoaded == false)) {
                        for (int i = 0; (i < this.RowTables.Length); i++) {
                            if (this.RowTables[i] == null) {
                                this.DoubleByteRows[i] = EncodingTables.c;
                            }
                            else {
                                this.DoubleByteRows[i] = this.RowTables[i].ToCharArray();
                            }
                        }
                        this.SingleByteChars = this.ByteMap.ToCharArray();
                        this.tablesLoaded = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Subclasses may override this; the default passes the trail range 64 to 254 to
        /// EncodingTables.a under a lock on DecodeTable and sets mapsReady afterward.
        /// </summary>
        protected internal virtual void LoadMappings() {
            if ((this.mapsReady == false)) {
                lock (this.DecodeTable) {
                    if ((this.mapsReady == false)) {
                        EncodingTables.a(this.RowTables, this.ByteMap, this.SecondaryMap, this.FallbackMap, 64, 254, this.DecodeTable, this.RowOffsets);
                        this.mapsReady = true;
                    }
                }
            }
        }
    }
}
