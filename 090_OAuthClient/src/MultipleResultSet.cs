namespace OAuthClient {
    using System;
    
    
    /// <summary>
    /// Iterates through a multiple result set.  Wrapper around another
    /// ResultSet, to allow movement through multiple results.
    /// </summary>
    internal class MultipleResultSet : EvdeFen.Sql.IResultSet, EvdeFen.Sql.IMultipleResultSet {
        
        private StatementBatch batch;
        
        /// <summary>
        /// Current result set.
        /// </summary>
        private EvdeFen.Sql.IResultSet current;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="batch">Multi result set.</param>
        /// <param name="firstResult">First result set.</param>
        public MultipleResultSet(StatementBatch batch, EvdeFen.Sql.IResultSet firstResult) {
            this.batch = batch;
            this.current = firstResult;
        }
        
        /// <summary>
        /// Moves forward to the next result set (if one exists).
        /// </summary>
        /// <remarks>
        /// This method moves this result set to the next result in the
        /// underlying result set (if one exists), while also moving the
        /// statement's result set (or the underlying result set) to the same
        /// result.
        /// </remarks>
        /// <returns>
        /// True if there is another result set to iterate to.
        /// </returns>
        public bool NextResult() {
            try {
                // The current result and the current statement are closed before moving on, so
                // only one statement's resources are open at a time.
                if ((this.current != null)) {
                    this.current.Close();
                }
                if ((this.batch.GetCurrentStatement() != null)) {
                    this.batch.GetCurrentStatement().CloseAll();
                }
                // Iteration stops when the batch reports V() as true, or when there is no further
                // statement. In both cases the previous result and statement have already been
                // closed above.
                if ((this.batch.V() || !this.batch.MoveToNextStatement())) {
                    return false;
                }
                OAuthClient.AdoStatement statement = this.batch.GetCurrentStatement();
                if ((statement == null)) {
                    throw new MelmeTro.MIRORELException("EvdeFenStatement", OAuthClient.ErrorFactory.c("No statement to execute."));
                }
                // The next statement runs with the batch's stored parameters, so every statement
                // in the batch sees the same parameter collection.
                EvdeFen.Sql.IResultSet next = statement.ExecuteBatch(this.batch.D());
                // A null result ends iteration without replacing current, so current still refers
                // to the result that was just closed.
                if ((next == null)) {
                    return false;
                }
                this.current = next;
                return true;
            }
            catch (System.Exception ex) {
                // Every failure, including the "No statement to execute." error raised above, is
                // rewrapped here. Unlike the other members, the original exception is not passed
                // as the inner exception.
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex));
            }
        }
        
        /// <summary>
        /// Returns whether the current result is a special "no-result-set"
        /// result.
        /// </summary>
        /// <remarks>
        /// A special result set (as deteremined by the result being an
        /// ISPResultSet) is a result that is not a regular row-set.  This
        /// includes update counts, return values, parameter values and
        /// other unusual results.
        /// </remarks>
        /// <returns>
        /// True if the current result set is a special result set
        /// (ISPResultSet).
        /// </returns>
        public bool IsSPResult() {
            // A null current result counts as not special. Otherwise this is a type check against
            // ISPResultSet.
            if (((this.current != null) 
                        && (this.current is EvdeFen.Sql.ISPResultSet))) {
                return true;
            }
            else {
                return false;
            }
        }
        
        /// <summary>
        /// Moves to the previous row in the result set.
        /// </summary>
        /// <returns>
        /// True if there is another row to move to, else false.
        /// </returns>
        public bool Previous() {
            try {
                if ((this.current != null)) {
                    return this.current.Previous();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
            return false;
        }
        
        /// <summary>
        /// Moves to the next row in the result set.
        /// </summary>
        /// <returns>
        /// True if there is another row to move to, else false.
        /// </returns>
        public bool Next() {
            try {
                if ((this.current != null)) {
                    return this.current.Next();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
            return false;
        }
        
        /// <summary>
        /// Moves an absolute number of rows from the beginning of the result
        /// set.
        /// </summary>
        /// <remarks>
        /// Rows are numbered from 0.
        /// </remarks>
        /// <param name="row">The absolute row number to move to.</param>
        /// <returns>
        /// True if there was a row at the specified position.
        /// </returns>
        public bool Absolute(int row) {
            try {
                if ((this.current != null)) {
                    return this.current.Absolute(row);
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
            return false;
        }
        
        /// <summary>
        /// Closes the result set and any related resources.
        /// </summary>
        public void Close() {
            try {
                if ((this.current != null)) {
                    this.current.Close();
                }
                if ((this.batch != null)) {
                    this.batch.CloseAll();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
        }
        
        /// <summary>
        /// Returns the metadata for the columns in the result set.
        /// </summary>
        /// <returns>An array of ColumnInfo structures for each column.</returns>
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            try {
                if ((this.current != null)) {
                    return this.current.GetMetadata();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
            return null;
        }
        
        /// <summary>
        /// Returns the value of the field at the given index
        /// </summary>
        /// <param name="ordinal">The field index.</param>
        /// <returns>The value as a .NET value.</returns>
        public object GetValue(int ordinal) {
            try {
                // Unlike the navigation methods, this one has no null check. A missing current
                // result surfaces as a wrapped exception instead of a default value.
                return this.current.GetValue(ordinal);
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
        }
        
        /// <summary>
        /// Returns the value of the field at the given index and given time-zone.
        /// </summary>
        /// <param name="ordinal">The field index.</param>
        /// <param name="timeZoneOffset">The timezone offset in minutes.</param>
        /// <returns>The value as a .NET value.</returns>
        public object GetValue(int ordinal, int timeZoneOffset) {
            try {
                return this.current.GetValue(ordinal, timeZoneOffset);
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", OAuthClient.ErrorText.H(ex), ex);
            }
        }
        
        /// <summary>
        /// Returns the number of columns in the result set.
        /// </summary>
        /// <returns>The number of columns in the result set.</returns>
        public int GetColumnCount() {
            if ((this.current != null)) {
                return this.current.GetColumnCount();
            }
            return 0;
        }
        
        /// <summary>
        /// If the current result is an update, the number of rows affected.
        /// Else returns -1.
        /// </summary>
        /// <returns>The number of affected rows.</returns>
        public int GetRowsAffected() {
            if ((this.current != null)) {
                return this.current.GetRowsAffected();
            }
            return -1;
        }
        
        /// <summary>
        /// Adds a next page watcher.
        /// </summary>
        /// <param name="watcher">A valid next page watcher.</param>
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
            // There is no null guard here, so the watcher can only be attached while a current
            // result exists.
            this.current.AddNextPageWatcher(watcher);
        }
        
        /// <summary>
        /// Access the current result.
        /// </summary>
        /// <returns>A valid result.</returns>
        public EvdeFen.Sql.IResultSet GetCurrentResult() {
            return this.current;
        }
    }
    
    /// <summary>
    /// Multi-result-set implementation.
    /// </summary>
    /// <remarks>
    /// This class wraps a number of other statements, and executes them
    /// sequentially as a representation of a multi-result-set.
    /// </remarks>
    internal class StatementBatch : OAuthClient.AdoStatement {
        
        /// <summary>
        /// List of wrapped/underlying statements.
        /// </summary>
        private AdoStatement[] statements;
        
        /// <summary>
        /// Current result set iterator.
        /// </summary>
        private MultipleResultSet resultSetIterator;
        
        /// <summary>
        /// Index of current statement.
        /// </summary>
        private int index = -1;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection">Connection creating us.</param>
        /// <param name="statements">List of statements to wrap.</param>
        public StatementBatch(IConnection connection, AdoStatement[] statements) {
            this.irp = connection;
            this.statements = statements;
            this.resultSetIterator = null;
            // The field initializer sets -1, but the constructor starts at 0, so the first
            // statement is current immediately and MoveToNextStatement advances to index 1.
            this.index = 0;
        }
        
        /// <summary>
        /// Move through statements, to the next available statement.
        /// </summary>
        /// <returns>True if there is another statement available in some form.</returns>
        public bool MoveToNextStatement() {
            // The index is pre-incremented. Once iteration has finished it is set to -2, and later
            // calls yield -1, which still fails the range check.
            index++;
            if (((this.index > -1) 
                        && (this.index < this.statements.Length))) {
                OAuthClient.AdoStatement statement = this.GetCurrentStatement();
                // The batch takes over state from the newly current statement so that callers of
                // the batch see that statement's values.
                this.w = statement.j();
                this.irt = statement.N();
                this.c = statement.u();
                return true;
            }
            w = null;
            // Moving past the end parks the index at -2, so GetCurrentStatement returns null from
            // then on.
            this.index = -2;
            return false;
        }
        
        /// <summary>
        /// Access the current statement.
        /// </summary>
        /// <returns>The current statement.</returns>
        public AdoStatement GetCurrentStatement() {
            if ((this.statements == null)) {
                return null;
            }
            // Any index outside the array, including the -1 and -2 sentinels, yields null instead
            // of throwing.
            if (((this.index >= this.statements.Length) 
                        || (this.index < 0))) {
                return null;
            }
            return this.statements[index];
        }
        
        /// <summary>
        /// Execute the current batch.
        /// </summary>
        /// <param name="parameters">The batch parameters for this batch.</param>
        /// <returns>The result of the execution.</returns>
        public override EvdeFen.Sql.IResultSet ExecuteBatch(EvdeFen.Sql.QueryParameterCollection parameters) {
            this.O = parameters;
            OAuthClient.AdoStatement statement = this.GetCurrentStatement();
            if ((statement == null)) {
                throw new MelmeTro.MIRORELException("EvdeFenStatement", OAuthClient.ErrorFactory.c("No statement to execute."));
            }
            EvdeFen.Sql.IResultSet result = statement.ExecuteBatch(this.O);
            // Each execution creates a new iterator that starts at the current statement's result.
            // NextResult then drives the rest of the batch through this object.
            this.resultSetIterator = new OAuthClient.MultipleResultSet(this, result);
            return this.resultSetIterator;
        }
        
        /// <summary>
        /// Tracks modified tables.
        /// </summary>
        /// <returns>A flag, indicating how tables were modified.</returns>
        public override int CollectFlags() {
            int flags = 0;
            if ((this.statements != null)) {
                foreach (AdoStatement statement in this.statements) {
                    // The flags of all wrapped statements are OR-ed together. An empty or null
                    // list yields 0.
                    flags = flags | statement.CollectFlags();
                }
            }
            return flags;
        }
        
        /// <summary>
        /// Close the statement, closing all wrapped statements.
        /// </summary>
        public override void CloseAll() {
            // Every statement is closed even if some throw. Only the first error is rethrown,
            // after all of them have been attempted.
            System.Exception firstError = null;
            if ((this.statements != null)) {
                foreach (AdoStatement statement in this.statements) {
                    try {
                        statement.CloseAll();
                    }
                    catch (System.Exception ex) {
                        if ((firstError == null)) {
                            firstError = ex;
                        }
                    }
                }
                this.index = -1;
                // Dropping the statements array makes repeated CloseAll calls do nothing, and
                // GetCurrentStatement returns null afterwards.
                this.statements = null;
                this.w = null;
            }
            if ((firstError != null)) {
                throw firstError;
            }
        }
        
        /// <summary>
        /// Returns no result set.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateNullResult() {
            return null;
        }
    }

    /// <summary>
    /// MurmurHash3 (x64, 128-bit) hasher.
    /// </summary>
    internal class StreamHasher : OAuthClient.IRangeWriter {
        
        /// <summary>
        /// A pair of hash values used to generate the result of each iteration.
        /// </summary>
        private ulong hash1;
        
        private ulong hash2;
        
        /// <summary>
        /// Counter of how many bytes have been written to this Hasher.
        /// </summary>
        private int length;
        
        private OAuthClient.StreamEncoder encoder;
        
        private byte[] buffer = new byte[8];
        
        /// <summary>
        /// Constructs a new MurmurHash3 object.
        /// </summary>
        public StreamHasher() {
            // Strings are encoded as UTF-8 and passed back through WriteRange, so strings and raw
            // bytes share one hash state.
            this.encoder = new OAuthClient.StreamEncoder("utf-8", this);
            // Both halves start from the same 32-bit seed, and the mask keeps only its low 32
            // bits.
            this.hash1 = (OAuthClient.StreamHasher.seed & 4294967295UL);
            this.hash2 = (OAuthClient.StreamHasher.seed & 4294967295UL);
        }
        
        /// <summary>
        /// Writes a string to the hash function.
        /// </summary>
        /// <param name="value">The string to be added to this hash computation.</param>
        public void WriteString(string value) {
            this.encoder.Encode(value);
        }
        
        /// <summary>
        /// Writes a series of bytes to the hash function.
        /// </summary>
        /// <param name="value">The byte array containing the source of data to be hashed.</param>
        /// <param name="start">The starting position in 'value' of the data to be hashed.</param>
        /// <param name="length">The number of bytes from 'value' to be hashed.</param>
        public void ProcessBytes(byte[] value, int start, int length) {
            ulong c1 = 9782798678568883157UL;
            ulong c2 = 5545529020109919103UL;
            ulong k1 = 0UL;
            ulong k2 = 0UL;
            // Masking clears the low 4 bits, so only whole 16-byte blocks go through the loop. For
            // example, a length of 37 gives 32 bytes in two blocks and a tail of 5.
            int blockEnd = (start + (int)((length & 4294967280L)));
            // Each 16-byte block is read as two little-endian 64-bit words by BitConverter. This
            // assumes the platform is little-endian.
            for (int pos = start; (pos < blockEnd); pos = (pos + 16)) {
                // Blocks are mixed into the running hash1 and hash2 state on each call. As a
                // result, the split of data across calls changes the result whenever a call's
                // length is not a multiple of 16.
                k1 = OAuthClient.StreamHasher.ReadUInt64(value, pos);
                k2 = OAuthClient.StreamHasher.ReadUInt64(value, (pos + 8));
                k1 = (k1 * c1);
                k1 = ((k1 << 31) 
                            | (k1 >> 33));
                k1 = (k1 * c2);
                this.hash1 = (this.hash1 ^ k1);
                this.hash1 = ((this.hash1 << 27) 
                            | (this.hash1 >> 37));
                this.hash1 = (this.hash1 + this.hash2);
                this.hash1 = ((this.hash1 * 5) 
                            + 1390208809);
                k2 = (k2 * c2);
                k2 = ((k2 << 33) 
                            | (k2 >> 31));
                k2 = (k2 * c1);
                this.hash2 = (this.hash2 ^ k2);
                this.hash2 = ((this.hash2 << 31) 
                            | (this.hash2 >> 33));
                this.hash2 = (this.hash2 + this.hash1);
                this.hash2 = ((this.hash2 * 5) 
                            + 944331445);
            }
            k2 = 0UL;
            k1 = 0UL;
            // The tail holds 0 to 15 bytes. Bytes 8 to 14 fill k2 and bytes 0 to 7 fill k1. Each
            // check deliberately continues into the lower ones, so a tail of 10 sets bytes 9, 8
            // and then 7 through 0.
            int tail = (length & 15);
            if ((tail >= 15)) {
                k2 = ((value[(blockEnd + 14)] & 255UL) 
                            << 48);
            }
            if ((tail >= 14)) {
                k2 = (k2 
                            | ((value[(blockEnd + 13)] & 255UL) 
                            << 40));
            }
            if ((tail >= 13)) {
                k2 = (k2 
                            | ((value[(blockEnd + 12)] & 255UL) 
                            << 32));
            }
            if ((tail >= 12)) {
                k2 = (k2 
                            | ((value[(blockEnd + 11)] & 255UL) 
                            << 24));
            }
            if ((tail >= 11)) {
                k2 = (k2 
                            | ((value[(blockEnd + 10)] & 255UL) 
                            << 16));
            }
            if ((tail >= 10)) {
                k2 = (k2 
                            | ((value[(blockEnd + 9)] & 255UL) 
                            << 8));
            }
            if ((tail >= 9)) {
                k2 = (k2 
                            | (value[(blockEnd + 8)] & 255UL));
                // k2 is mixed into hash2 only when the tail reaches past 8 bytes. The rotate and
                // multiply order is the mirror of the k1 path.
                k2 = (k2 * c2);
                k2 = ((k2 << 33) 
                            | (k2 >> 31));
                k2 = (k2 * c1);
                this.hash2 = (this.hash2 ^ k2);
            }
            if ((tail >= 8)) {
                k1 = (((ulong)(value[(blockEnd + 7)])) 
                            << 56);
            }
            if ((tail >= 7)) {
                k1 = (k1 
                            | ((value[(blockEnd + 6)] & 255UL) 
                            << 48));
            }
            if ((tail >= 6)) {
                k1 = (k1 
                            | ((value[(blockEnd + 5)] & 255UL) 
                            << 40));
            }
            if ((tail >= 5)) {
                k1 = (k1 
                            | ((value[(blockEnd + 4)] & 255UL) 
                            << 32));
            }
            if ((tail >= 4)) {
                k1 = (k1 
                            | ((value[(blockEnd + 3)] & 255UL) 
                            << 24));
            }
            if ((tail >= 3)) {
                k1 = (k1 
                            | ((value[(blockEnd + 2)] & 255UL) 
                            << 16));
            }
            if ((tail >= 2)) {
                k1 = (k1 
                            | ((value[(blockEnd + 1)] & 255UL) 
                            << 8));
            }
            if ((tail >= 1)) {
                k1 = (k1 
                            | (value[blockEnd] & 255UL));
                // k1 is mixed into hash1 only when at least one tail byte exists, so a tail of
                // zero leaves the state untouched.
                k1 = (k1 * c1);
                k1 = ((k1 << 31) 
                            | (k1 >> 33));
                k1 = (k1 * c2);
                this.hash1 = (this.hash1 ^ k1);
            }
            // The total length accumulates across calls and is folded into both halves during
            // finalization.
            this.length = (this.length + length);
        }
        
        /// <summary>
        /// Returns the result of the current MurmurHash computation.
        /// </summary>
        /// <returns>A string holding the decimal digits of both 64-bit halves of the MurmurHash3 of the data written to this Hasher.</returns>
        public string ComputeHash() {
            // The encoder is reset first, presumably so that buffered character bytes are handed
            // to WriteRange before the length is folded in.
            encoder.ResetEncoder();
            // Finalization changes hash1 and hash2 in place, so calling ComputeHash twice, or
            // writing after it, does not give the hash of the same data.
            this.hash1 = (this.hash1 ^ ((ulong)(length)));
            this.hash2 = (this.hash2 ^ ((ulong)(length)));
            this.hash1 = (this.hash1 + this.hash2);
            this.hash2 = (this.hash2 + this.hash1);
            this.hash1 = OAuthClient.StreamHasher.FinalMix(this.hash1);
            this.hash2 = OAuthClient.StreamHasher.FinalMix(this.hash2);
            this.hash1 = (this.hash1 + this.hash2);
            this.hash2 = (this.hash2 + this.hash1);
            // The two 64-bit halves are joined as decimal digits with no separator, so the
            // resulting string length varies.
            return string.Concat(this.hash1, this.hash2);
        }
        
        /// <summary>
        /// A 64-bit finalization mix of xor-shifts and multiplications. The multiplications wrap
        /// modulo 2^64 because the code is unchecked by default.
        /// </summary>
        private static ulong FinalMix(ulong k) {
            k = (k ^ (k >> 33));
            k = (k * 18397679294719823053UL);
            k = (k ^ (k >> 33));
            k = (k * 14181476777654086739UL);
            k = (k ^ (k >> 33));
            return k;
        }
        
        public static ulong ReadUInt64(byte[] data, int offset) {
            return System.BitConverter.ToUInt64(data, offset);
        }
        
        public void WriteRange(byte[] data, int start, int length) {
            this.ProcessBytes(data, start, length);
        }
        
        private static ulong seed = 3782874213u;
    }
    
    
    internal class ProviderException : MelmeTro.MIRORELException {
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">A detail message for this exception.</param>
        public ProviderException(string message) : 
                base("", message) {
        }
    }

    /// <summary>
    /// 对称加密方案的基类。
    /// </summary>
    internal abstract class Encryptor {
        
        public static byte[] SaltBytes = new byte[] {
                0,
                0,
                0,
                0,
                0,
                0,
                0,
                0};
        
        /// <summary>
        /// 获取加密方案的名称。
        /// </summary>
        /// <returns>返回方案的名称。</returns>
        public abstract string GetAlgorithmName();
        
        /// <summary>
        /// 加密数据。
        /// </summary>
        /// <param name="p0">要加密的字符串。</param>
        /// <returns>表示加密数据的字符串。</returns>
        public abstract string EncryptText(string p0);
        
        /// <summary>
        /// 解密数据。
        /// </summary>
        /// <param name="p0">表示加密数据的字符串。</param>
        /// <returns>已解密的字符串。</returns>
        public abstract string DecryptText(string p0);
        
        /// <summary>
        /// 实现关闭功能：清除任何临时数据，擦除内存，等等(如果有的话)。
        /// </summary>
        public abstract void ClearKeys();
        
        /// <summary>
        /// 创建一个新的加密器。
        /// </summary>
        /// <param name="method">加密方案名称：“AES256”、“AES256PK”、“AES256PKNEW”或“PASSWORD”。</param>
        /// <param name="key">用于加密的密钥。</param>
        /// <returns>实现了适当加密方案的加密器；方案未知时返回null。</returns>
        public static Encryptor Create(string method, string key) {
            // Method names are matched exactly and case-sensitively. An unknown name returns null,
            // and a null method throws on the Equals call.
            if (method.Equals("AES256")) {
                return OAuthClient.Aes256Encryptor.CreateFromPassphrase(key);
            }
            if (method.Equals("AES256PK")) {
                return OAuthClient.KeyPairEncryptor.CreateLegacy(key);
            }
            if (method.Equals("AES256PKNEW")) {
                return OAuthClient.KeyPairEncryptor.CreateAuto(key);
            }
            if (method.Equals("PASSWORD")) {
                return OAuthClient.PasswordEncryptor.Create(key);
            }
            return null;
        }
        
        /// <summary>
        /// 创建密钥材料。
        /// </summary>
        /// <param name="secret">用于导出加密材料的字符串。</param>
        /// <param name="length">返回的字节数组的长度。</param>
        /// <returns>字节数组。</returns>
        public static byte[] DeriveKey(string secret, int length) {
            byte[] source = OAuthClient.StringUtil2.wY(secret);
            byte[] result = new byte[length];
            // The copy length is the smaller of the secret's byte length and the requested length.
            // For example, a 20-byte secret with a length of 48 copies 20 bytes, and the rest of
            // the result keeps the array's default value.
            int copyLength = (((source.Length > length)
                        && (length < source.Length)) ? length : source.Length);
            OAuthClient.BufferCopy.a(source, 0, result, 0, copyLength);
            return result;
        }
    }
    
    /// <summary>
    /// Cipher based upon an AES-256 cipher with stored key and IV.
    /// </summary>
    internal sealed class Aes256Encryptor : OAuthClient.Encryptor {
        
        /// <summary>
        /// AES Key for encryption/decryption
        /// </summary>
        private readonly byte[] key;
        
        /// <summary>
        /// AES IV for encryption/decryption
        /// </summary>
        private readonly byte[] iv;
        
        /// <summary>
        /// Base cypher implementation
        /// </summary>
        private readonly OAuthClient.BlockCipher cipher;
        
        /// <summary>
        /// Create cipher using a fixed key and IV.
        /// </summary>
        /// <param name="key">AES key</param>
        /// <param name="iv">AES IV</param>
        private Aes256Encryptor(byte[] key, byte[] iv) {
            this.cipher = new OAuthClient.BlockCipher();
            this.cipher.B(1);
            this.cipher.x(3);
            this.key = key;
            this.iv = iv;
        }
        
        /// <summary>
        /// Create a Cipher from a passphrase
        /// </summary>
        /// <param name="passphrase">passphrase the key and IV are derived from</param>
        /// <returns>Aes256Encryptor</returns>
        public static OAuthClient.Aes256Encryptor CreateFromPassphrase(string passphrase) {
            // The 48 bytes are split into a 32-byte key at offset 0 and a 16-byte IV at offset 32.
            // The same passphrase therefore always gives the same key and IV.
            byte[] material = OAuthClient.Encryptor.DeriveKey(passphrase, 48);
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            OAuthClient.BufferCopy.a(material, 0, key, 0, 32);
            OAuthClient.BufferCopy.a(material, 32, iv, 0, 16);
            return new OAuthClient.Aes256Encryptor(key, iv);
        }
        
        /// <summary>
        /// Get opaque name
        /// </summary>
        /// <returns>AES256</returns>
        public override string GetAlgorithmName() {
            return "AES256";
        }
        
        /// <summary>
        /// Encrypt a value.
        /// </summary>
        /// <param name="data">String to encrypt</param>
        /// <returns>Encrypted Value</returns>
        public override string EncryptText(string data) {
            byte[] bytes = OAuthClient.StringUtil2.uC(data, "utf-8");
            // Key and IV are set before each encryption. Decryption does not set them again and
            // relies on the cipher state left by earlier calls on this instance.
            this.cipher.u(this.key);
            this.cipher.N(this.iv);
            this.cipher.j(bytes);
            this.cipher.P();
            return OAuthClient.StringUtil2.EL(this.cipher.c());
        }
        
        /// <summary>
        /// Decrypt a value.
        /// </summary>
        /// <param name="value">Value to decrypt</param>
        /// <returns>Decrypted Value</returns>
        public override string DecryptText(string value) {
            byte[] bytes = OAuthClient.StringUtil2.EZ(value);
            this.cipher.j(bytes);
            this.cipher.D();
            return OAuthClient.StringUtil2.uy(this.cipher.c(), "utf-8");
        }

        /// <summary>
        /// 清除任何临时状态，擦除内存等。
        /// </summary>
        public override void ClearKeys() {
        }
    }
    
    /// <summary>
    /// Cipher based upon an AES-256 key generator
    /// </summary>
    internal sealed class KeyPairEncryptor : OAuthClient.Encryptor {
        
        /// <summary>
        /// AES Key for encryption/decryption
        /// </summary>
        private readonly byte[] key;
        
        /// <summary>
        /// Key generator
        /// </summary>
        private readonly OAuthClient.KeyProvider keyProvider;
        
        /// <summary>
        /// Flag indicates whether newer-style kdf is used.
        /// </summary>
        private readonly bool useNewKdf;
        
        /// <summary>
        /// Construct a Cipher using an AES generator and a supplied key. 
        /// </summary>
        /// <param name="key">AES key to use</param>
        /// <param name="useNewKdf">Whether newer-style kdf is used</param>
        private KeyPairEncryptor(byte[] key, bool useNewKdf) {
            this.keyProvider = new OAuthClient.KeyProvider();
            this.key = key;
            this.useNewKdf = useNewKdf;
        }
        
        /// <summary>
        /// Produce a Cipher using a AES-256 Key Generator
        /// </summary>
        /// <param name="key">key string</param>
        /// <returns>KeyPairEncryptor</returns>
        public static OAuthClient.KeyPairEncryptor CreateLegacy(string key) {
            // Only the first 32 of the 48 derived bytes are used as the key.
            byte[] material = OAuthClient.Encryptor.DeriveKey(key, 48);
            byte[] keyBytes = new byte[32];
            OAuthClient.BufferCopy.a(material, 0, keyBytes, 0, 32);
            return new OAuthClient.KeyPairEncryptor(keyBytes, false);
        }
        
        /// <summary>
        /// Produce a Cipher using a newer-style AES-256 Key Generator
        /// </summary>
        /// <param name="key">base-64 encoded string</param>
        /// <returns>KeyPairEncryptor</returns>
        public static OAuthClient.KeyPairEncryptor CreateAuto(string key) {
            // Detect if key is simply base-64 encoded v/s elaborate generation
            try {
                // If the key decodes as base-64 to at least 32 bytes, its first 32 bytes are used
                // directly. Any decode failure, or a shorter result, falls back to the legacy
                // derivation, which is still reported as AES256PK.
                byte[] decoded = OAuthClient.StringUtil2.EZ(key);
                if (((decoded != null) 
                            && (decoded.Length >= 32))) {
                    byte[] keyBytes = new byte[32];
                    OAuthClient.BufferCopy.a(decoded, 0, keyBytes, 0, 32);
                    return new OAuthClient.KeyPairEncryptor(keyBytes, true);
                }
            }
            catch (System.Exception ) {
            }
            return OAuthClient.KeyPairEncryptor.CreateLegacy(key);
        }

        /// <summary>
        /// Get opaque name
        /// </summary>
        /// <returns>AES256PK or AES256PKNEW</returns>
        public override string GetAlgorithmName() {
            // The reported name follows the derivation that was actually used, not the name
            // requested from Create.
            if ((this.useNewKdf == false)) {
                return "AES256PK";
            }
            return "AES256PKNEW";
        }
        
        /// <summary>
        /// Encrypt a value.
        /// </summary>
        /// <param name="data">String to encrypt</param>
        /// <returns>Encrypted Value</returns>
        public override string EncryptText(string data) {
            byte[] bytes = OAuthClient.StringUtil2.uC(data, "utf-8");
            return OAuthClient.StringUtil2.EL(this.keyProvider.c(this.key, bytes));
        }
        
        /// <summary>
        /// Decrypt a value.
        /// </summary>
        /// <param name="value">Value to decrypt</param>
        /// <returns>Decrypted Value</returns>
        public override string DecryptText(string value) {
            byte[] bytes = OAuthClient.StringUtil2.EZ(value);
            return OAuthClient.StringUtil2.uy(this.keyProvider.E(this.key, bytes), "utf-8");
        }
        
        /// <summary>
        /// 清除任何临时状态，擦除内存等。
        /// </summary>
        public override void ClearKeys() {
        }
    }
    
    /// <summary>
    /// Cipher based upon a Password
    /// </summary>
    internal sealed class PasswordEncryptor : OAuthClient.Encryptor {
        
        /// <summary>
        /// Key for encryption/decryption
        /// </summary>
        private readonly string password;
        
        public PasswordEncryptor(string password) {
            this.password = password;
        }
        
        public static OAuthClient.PasswordEncryptor Create(string password) {
            return new OAuthClient.PasswordEncryptor(password);
        }
        
        /// <summary>
        /// Get opaque name
        /// </summary>
        /// <returns>PASSWORD</returns>
        public override string GetAlgorithmName() {
            return "PASSWORD";
        }
        
        /// <summary>
        /// Encrypt a value.
        /// </summary>
        /// <param name="data">String to encrypt</param>
        /// <returns>Encrypted Value</returns>
        public override string EncryptText(string data) {
            return OAuthClient.CryptoHelper.EncryptToString(this.password, OAuthClient.StringUtil2.wk(data));
        }
        
        /// <summary>
        /// Decrypt a value.
        /// </summary>
        /// <param name="value">Value to decrypt</param>
        /// <returns>Decrypted Value</returns>
        public override string DecryptText(string value) {
            return OAuthClient.StringUtil2.wq(OAuthClient.CryptoHelper.DecryptFromString(this.password, value));
        }
        
        /// <summary>
        /// 清除任何临时状态，擦除内存等。
        /// </summary>
        public override void ClearKeys() {
        }
    }
    
    /// <summary>
    /// 作为queue实现的缓存。它允许在一个页面数组中进行缓存。
    /// </summary>
    internal class PagedResultBuffer : IStorage, IPageBuffer {
        
        /// <summary>
        /// 缓冲类型。为2时按到达顺序为页面编号。
        /// </summary>
        private int bufferMode;
        
        /// <summary>
        /// 当前读取索引。当页面被读取时，此索引被增加
        /// </summary>
        private AtomicCounter readCounter;
        
        /// <summary>
        /// 当前写入索引。按到达顺序放入页面时，此索引被增加
        /// </summary>
        private AtomicCounter writeCounter;
        
        /// <summary>
        /// 缓存中页面的数量。
        /// </summary>
        private int pageCount;
        
        /// <summary>
        /// 页面槽数组。
        /// </summary>
        private OAuthClient.PageSlot[] slots;
        
        private OAuthClient.IConnection connection;
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        public PagedResultBuffer(int pageCount, int bufferMode, OAuthClient.IConnection connection) {
            this.bufferMode = bufferMode;
            this.pageCount = pageCount;
            this.connection = connection;
            this.readCounter = new OAuthClient.AtomicCounter(0);
            this.writeCounter = new OAuthClient.AtomicCounter(0);
            // Every slot starts in round 0 with pendingCount 0, which means empty and ready for
            // pages 0 to pageCount-1. A pageCount of 0 would make the modulo in StorePage and
            // ReadNextPage divide by zero.
            this.slots = new OAuthClient.PageSlot[this.pageCount];
            for (int i = 0; (i < this.pageCount); i++) {
                this.slots[i] = new OAuthClient.PageSlot(0);
            }
        }
        
        /// <summary>
        /// 将一页放入缓冲区。
        /// </summary>
        public void PushPage(int pageIndex, ItemList<MelmeTro.MIRORELItem> rows) {
            // In mode 2 the caller's page index is ignored and pages are numbered in arrival
            // order. The atomic increment gives each concurrent writer a distinct index.
            if ((this.bufferMode == 2)) {
                pageIndex = this.writeCounter.GetAndIncrement();
            }
            this.StorePage(pageIndex, rows);
        }
        
        /// <summary>
        /// 返回下一页
        /// </summary>
        /// <param name="startTime">开始等待数据的时间</param>
        /// <returns>下一页</returns>
        public ItemList<MelmeTro.MIRORELItem> ReadPage(long startTime) {
            return this.ReadNextPage(startTime);
        }
        
        /// <summary>
        /// 清除页面
        /// </summary>
        public void Clear() {
            // After Clear the slot array is null, so any later PushPage or ReadPage call on this
            // buffer will fail when it indexes the slots.
            this.slots = null;
        }
        
        /// <summary>
        /// 取得当前读取索引
        /// </summary>
        /// <returns>当前读取索引</returns>
        public int GetReadSequence() {
            return readCounter.GetValue();
        }
        
        /// <summary>
        /// 返回下一页
        /// </summary>
        /// <param name="startTime">开始等待数据的时间</param>
        /// <returns>下一页</returns>
        private ItemList<MelmeTro.MIRORELItem> ReadNextPage(long startTime) {
            ItemList<MelmeTro.MIRORELItem> rows = null;
            int sequence = readCounter.GetValue();
            // The same modulo and division as in StorePage map a sequence number onto a slot and a
            // round. The two must stay identical or readers and writers will disagree about where
            // a page lives.
            int slotIndex = (sequence % this.pageCount);
            int round = (sequence / this.pageCount);
            OAuthClient.PageSlot slot = this.slots[slotIndex];
            System.Threading.Monitor.Enter(slot);
            try  {
                // The reader never blocks. It returns null when the next page in sequence has not
                // been stored yet, or when the slot still belongs to an earlier round. The caller
                // has to poll again.
                if (((slot.pendingCount.GetValue() != 1) 
                            || (slot.readIndex != round))) {
                    return null;
                }
                rows = slot.rows;
                // Moving readIndex to the next round releases any writer waiting in StorePage for
                // this slot's next round. It must happen before the pulse below.
                slot.readIndex = (round + 1);
                // The read sequence advances only after a page is actually taken, so pages are
                // always consumed in strict order 0, 1, 2 and so on.
                readCounter.GetAndIncrement();
                // Setting pendingCount back to 0 marks the slot empty. StorePage needs this
                // together with the round match before it will write again.
                slot.pendingCount.SetValue(0);
                this.NotifyAll(slot);
            }
            finally {
                System.Threading.Monitor.Exit(slot);
            }
            if ((rows != null)) {
                long now = OAuthClient.BufferCopy.V();
                if ((this.connection != null)) {
                    this.connection.O(2, OAuthClient.LogCategory.ExecPage, "[Read] page [{0} {1}/{2}], rows[{3}], time [{4}].", new object[] {
                                sequence,
                                slotIndex,
                                round,
                                slot.rows.yC(),
                                (now - startTime)});
                }
            }
            return rows;
        }
        
        /// <summary>
        /// 将一页放在缓冲区
        /// </summary>
        /// <param name="pageIndex">页面索引</param>
        /// <param name="rows">结果</param>
        private void StorePage(int pageIndex, ItemList<MelmeTro.MIRORELItem> rows) {
            int slotIndex = (pageIndex % this.pageCount);
            int round = (pageIndex / this.pageCount);
            if ((this.connection != null)) {
                this.connection.O(2, OAuthClient.LogCategory.ExecPage, "[Download ] prepare push page [{0}, {1}/{2}], rows [{3}].", new object[] {
                            pageIndex,
                            slotIndex,
                            round,
                            rows.yC()});
            }
            OAuthClient.PageSlot slot = this.slots[slotIndex];
            long startTime = OAuthClient.BufferCopy.V();
            System.Threading.Monitor.Enter(slot);
            try  {
                // The writer blocks until this slot has been read for the previous round and
                // emptied. For example, with pageCount 4, page 6 uses slot 2 in round 1. It waits
                // until the reader has taken page 2 and moved the slot's readIndex to 1, so a page
                // never overwrites one that has not been read.
                while (((round != slot.readIndex) 
                            || (slot.pendingCount.GetValue() != 0))) {
                    // The 20 ms timed wait re-checks the condition even if a pulse is missed. The
                    // loop, not the wait, decides when to proceed.
                    this.WaitOn(slot, 20);
                }
                slot.rows = rows;
                slot.pendingCount.SetValue(1);
            }
            finally {
                System.Threading.Monitor.Exit(slot);
            }
            long endTime = OAuthClient.BufferCopy.V();
            if ((this.connection != null)) {
                this.connection.O(2, OAuthClient.LogCategory.ExecPage, "[Download ] push page [{0}, {1}/{2}] rows [{3}] time [{4}].", new object[] {
                            pageIndex,
                            slotIndex,
                            round,
                            rows.yC(),
                            (endTime - startTime)});
            }
        }
        
        /// <summary>
        /// 等待。
        /// </summary>
        /// <param name="waitItem">等待的对象。</param>
        /// <param name="timeout">超时时间(毫秒)。</param>
        private void WaitOn(object waitItem, int timeout) {
            try {
                System.Threading.Monitor.Wait(waitItem, timeout);
            }
            catch (System.Threading.ThreadInterruptedException ) {
            }
        }
        
        /// <summary>
        /// 通知所有等待 monitor 的线程。
        /// </summary>
        /// <param name="notifyItem">要通知的对象。</param>
        private void NotifyAll(object notifyItem) {
            System.Threading.Monitor.PulseAll(notifyItem);
        }
    }
    
    /// <summary>
    /// 包含资源和状态的页面结构。
    /// </summary>
    internal sealed class PageSlot {
        
        /// <summary>
        /// 此槽期望的读取轮次。
        /// </summary>
        public int readIndex;
        
        /// <summary>
        /// 状态参数
        /// </summary>
        public OAuthClient.AtomicCounter pendingCount;
        
        /// <summary>
        /// 页面内容。
        /// </summary>
        public ItemList<MelmeTro.MIRORELItem> rows;
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        public PageSlot(int initialState) {
            // Slots always start expecting round 0. The initialState argument only seeds the
            // pending flag, and PagedResultBuffer passes 0 for empty.
            this.readIndex = 0;
            this.pendingCount = new OAuthClient.AtomicCounter(initialState);
        }
    }
    
    /// <summary>
    /// 线程安全的计数器
    /// </summary>
    internal sealed class AtomicCounter {
        
        /// <summary>
        /// 值。
        /// </summary>
        private int value;
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="init">初始值。</param>
        public AtomicCounter(int init) {
            this.value = init;
        }
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        public AtomicCounter() : 
                this(0) {
        }
        
        /// <summary>
        /// 返回当前值。
        /// </summary>
        /// <returns>当前值。</returns>
        public int GetValue() {
            // This is a plain read without a memory barrier. Callers in this file read it under
            // the slot's monitor, or use it only as a hint before the monitor is taken.
            return this.value;
        }
        
        /// <summary>
        /// 将值提高1。
        /// </summary>
        /// <returns>增加之前的值。</returns>
        public int GetAndIncrement() {
            // Interlocked.Increment returns the new value, so subtracting 1 yields the value
            // before the increment. This gives post-increment semantics, for example 0 becomes 1
            // and 0 is returned.
            return (System.Threading.Interlocked.Increment(ref value) - 1);
        }
        
        /// <summary>
        /// 将值设置为新值。
        /// </summary>
        /// <param name="newValue">新值。</param>
        public void SetValue(int newValue) {
            System.Threading.Interlocked.Exchange(ref value, newValue);
        }
    }
    
    /// <summary>
    /// 这一类实现了可页的基本接口。
    /// </summary>
    internal abstract class PageProvider : PageProvider2, IPageRequest, ITextSink {
        
        protected internal DataAccessBase2 requestSettings;
        
        /// <summary>
        /// 连接。
        /// </summary>
        protected internal IConnection provider;
        
        protected internal HeaderCollection parameters;
        
        /// <summary>
        /// 上下文。
        /// </summary>
        protected internal MelmeTro.MIRORELContext context;
        
        protected internal object state;
        
        /// <summary>
        /// 语句。
        /// </summary>
        protected internal EvdeFen.Sql.IDataStatement statement;
        
        /// <summary>
        /// 查询。
        /// </summary>
        protected internal EvdeFen.Sql.SQLQuery query;
        
        /// <summary>
        /// 模式类型
        /// </summary>
        protected internal int pageMode;
        
        protected internal int pageSize2;
        
        protected internal long createdTicks;
        
        /// <summary>
        /// 开始时间。
        /// </summary>
        protected internal long startTime2;
        
        /// <summary>
        /// 最后一次错误。
        /// </summary>
        protected internal System.Exception lastError2;
        
        /// <summary>
        /// 是否已完成。
        /// </summary>
        protected internal bool done;
        
        /// <summary>
        /// 当前页。
        /// </summary>
        protected internal ItemList<MelmeTro.MIRORELItem> cachedPage;
        
        /// <summary>
        /// 元数据的当前页面。
        /// </summary>
        protected internal ItemList<MelmeTro.MIRORELItem> schemaRows;
        
        /// <summary>
        /// 模式映射。
        /// </summary>
        protected internal OAuthClient.ColumnInfoCollection schemaResult;
        
        protected internal System.Collections.Generic.Queue<string> messages;
        
        /// <summary>
        /// 检测是否有更多页面。
        /// </summary>
        public abstract bool HasMorePages();
        
        public abstract string GetPageToken();
        
        /// <summary>
        /// 获取下一页的行。
        /// </summary>
        /// <returns>行列表。</returns>
        protected internal abstract ItemList<MelmeTro.MIRORELItem> FetchPage();
        
        public abstract void SinkText(string p0);
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        protected internal PageProvider(DataAccessBase2 requestSettings, IConnection provider, MelmeTro.MIRORELContext context, HeaderCollection parameters, EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, object state, int pageMode) {
            this.requestSettings = requestSettings;
            this.provider = provider;
            this.parameters = parameters;
            this.statement = statement;
            this.query = query;
            this.pageMode = pageMode;
            this.context = context;
            this.state = state;
            this.done = false;
            this.startTime2 = OAuthClient.BufferCopy.V();
            this.messages = new System.Collections.Generic.Queue<string>();
            // Registering the provider in the context makes it reachable under the key
            // "pageprovider" for the lifetime of that context.
            this.context.SetObject("pageprovider", this);
        }
        
        /// <summary>
        /// 访问元数据页面。
        /// </summary>
        /// <returns>
        /// 当前的一页的元数据，如果没有，就什么都没有。
        /// </returns>
        public ItemList<MelmeTro.MIRORELItem> GetSchemaRows() {
            return this.schemaRows;
        }
        
        /// <summary>
        /// 访问方案行映射
        /// </summary>
        /// <returns>
        /// 模式映射，如果没有，则不进行模式映射。
        /// </returns>
        public OAuthClient.ColumnInfoCollection GetSchemaResult() {
            return this.schemaResult;
        }
        
        /// <summary>
        /// 获取当前页面。
        /// </summary>
        /// <returns>当前页。</returns>
        public ItemList<MelmeTro.MIRORELItem> GetPage() {
            // The first page is computed once and cached. ResetPage clears it.
            if ((this.cachedPage != null)) {
                return this.cachedPage;
            }
            ItemList<MelmeTro.MIRORELItem> page = null;
            try {
                // InternalException failures turn into an empty page with the error kept for
                // GetLastError, unless the ThrowsKeyNotFound option is set, in which case they
                // propagate.
                page = this.FetchPage();
            }
            catch (MelmeTro.MIRORELException ex) when (OAuthClient.StringUtil2.Em(ex, typeof(OAuthClient.InternalException))) {
                if (this.provider.bm("ThrowsKeyNotFound", false)) {
                    throw;
                }
                else {
                    page = new ItemList<MelmeTro.MIRORELItem>();
                    this.lastError2 = ex;
                }
            }
            // On later calls after completion, empty pages are skipped while more pages exist.
            // Errors from those fetches are not caught.
            if (this.done) {
                while ((((page == null) 
                            || (page.yC() == 0)) 
                            && this.HasMorePages())) {
                    page = this.FetchPage();
                }
                this.cachedPage = page;
                return this.cachedPage;
            }
            while (!(this.done)) {
                if (OAuthClient.ProviderUtilities.IsStoredProcedureQuery(this.query, this.provider)) {
                    EvdeFen.Sql.SqlTable table = null;
                    if ((this.query.GetQuery().GetStatement() == null)) {
                        table = ((EvdeFen.Sql.SqlTable)(this.query.GetSettings().N("SpName")));
                    }
                    else {
                        table = this.query.GetQuery().GetStatement().GetTable();
                    }
                    if ((table == null)) {
                        table = EvdeFen.Sql.SqlTable.CreateBuilder("DUMMY").Build();
                    }
                    // Schema columns are derived from the stored procedure's metadata only when
                    // the page has no rows marked @isschema.
                    if (this.HasSchemaRows(page)) {
                        this.schemaResult = null;
                    }
                    else {
                        this.schemaResult = this.BuildSchemaColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), page);
                    }
                    // One execution mode caches an empty page and another caches only the first
                    // row. If the page is empty in that second mode, the cache stays null.
                    if (OAuthClient.ExecutionModes.H(this.pageMode)) {
                        this.cachedPage = new ItemList<MelmeTro.MIRORELItem>();
                    }
                    else {
                        if (OAuthClient.ExecutionModes.F(this.pageMode)) {
                            if (((page != null) 
                                        && (page.yC() > 0))) {
                                ItemList<MelmeTro.MIRORELItem> firstRow = new ItemList<MelmeTro.MIRORELItem>();
                                firstRow.Add(page.bf(0));
                                this.cachedPage = firstRow;
                            }
                        }
                        else {
                            this.cachedPage = page;
                        }
                    }
                }
                else {
                    if (this.HasSchemaRows(page)) {
                        bool readingSchema = true;
                        this.schemaRows = new ItemList<MelmeTro.MIRORELItem>();
                        ItemList<MelmeTro.MIRORELItem> dataRows = new ItemList<MelmeTro.MIRORELItem>();
                        for (int idx = 0; (idx < page.yC()); idx = (idx + 1)) {
                            MelmeTro.MIRORELItem item = page.bf(idx);
                            // Rows marked @isschema are collected only until the first data row
                            // that follows at least one schema row. After that, marked rows are
                            // treated as data.
                            if ((readingSchema 
                                        && (item.GetAttr("@isschema") != null))) {
                                this.schemaRows.Add(item);
                            }
                            else {
                                if ((this.schemaRows.yC() > 0)) {
                                    readingSchema = false;
                                }
                                dataRows.Add(item);
                            }
                        }
                        if (OAuthClient.ExecutionModes.H(this.pageMode)) {
                            this.cachedPage = new ItemList<MelmeTro.MIRORELItem>();
                        }
                        else {
                            if (OAuthClient.ExecutionModes.F(this.pageMode)) {
                                if (((dataRows != null) 
                                            && (dataRows.yC() > 0))) {
                                    ItemList<MelmeTro.MIRORELItem> firstRow = new ItemList<MelmeTro.MIRORELItem>();
                                    firstRow.Add(dataRows.bf(0));
                                    this.cachedPage = firstRow;
                                }
                            }
                            else {
                                this.cachedPage = dataRows;
                            }
                        }
                    }
                    else {
                        if (OAuthClient.ExecutionModes.H(this.pageMode)) {
                            this.cachedPage = new ItemList<MelmeTro.MIRORELItem>();
                        }
                        else {
                            if (OAuthClient.ExecutionModes.F(this.pageMode)) {
                                if (((page != null) 
                                            && (page.yC() > 0))) {
                                    ItemList<MelmeTro.MIRORELItem> firstRow = new ItemList<MelmeTro.MIRORELItem>();
                                    firstRow.Add(page.bf(0));
                                    this.cachedPage = firstRow;
                                }
                            }
                            else {
                                this.cachedPage = page;
                            }
                        }
                    }
                }
                // The loop ends on the first non-empty page, or when no pages remain. Empty pages
                // cause the next one to be fetched.
                if (((page != null) 
                            && (page.yC() > 0))) {
                    this.done = true;
                }
                else {
                    if (this.HasMorePages()) {
                        page = this.FetchPage();
                    }
                    else {
                        this.done = true;
                    }
                }
            }
            return this.cachedPage;
        }
        
        protected internal static void RunAndCheck(OAuthClient.IConnection connection, OAuthClient.IRowSource source) {
            OAuthClient.RetryingRequestExecutor executor = new OAuthClient.RetryingRequestExecutor(connection, source);
            executor.GetRowSourceName();
            ItemList<FilterCondition> errors = executor.GetRetryErrors();
            if ((errors.yC() > 0)) {
                // Only the first collected error is thrown, and the rest are discarded.
                throw errors.bf(0);
            }
        }
        
        protected internal ItemList<MelmeTro.MIRORELItem> FetchChecked(OAuthClient.RetryingRequestExecutor executor) {
            ItemList<MelmeTro.MIRORELItem> rows = executor.GetRowSourceItems();
            ItemList<FilterCondition> errors = executor.GetRetryErrors();
            if ((errors.yC() > 0)) {
                throw errors.bf(0);
            }
            return rows;
        }
        
        protected internal static OAuthClient.HeaderCollection CloneParameters(OAuthClient.HeaderCollection source) {
            if ((source == null)) {
                return new OAuthClient.HeaderCollection();
            }
            OAuthClient.HeaderCollection copy = new OAuthClient.HeaderCollection();
            OAuthClient.AttributeEnumerator keys = source.E();
            while (keys.nwb()) {
                object key = keys.nwm();
                // This is a shallow copy. Keys and values are shared with the source, and a null
                // source yields an empty collection.
                copy.t(key, source.k(key));
            }
            return copy;
        }
        
        public virtual void ResetPage() {
            if ((this.cachedPage != null)) {
                this.cachedPage = null;
            }
            // ResetPage also resets any state store that has been registered in the context.
            OAuthClient.StateStore store = ((OAuthClient.StateStore)(this.context.GetObject("statestore")));
            if ((store != null)) {
                store.nmh();
            }
        }
        
        public System.Exception GetLastError() {
            return this.lastError2;
        }
        
        protected internal bool HasSchemaRows(ItemList<MelmeTro.MIRORELItem> rows) {
            if (((rows != null) 
                        && (rows.yC() > 0))) {
                for (int idx = 0; (idx < rows.yC()); idx = (idx + 1)) {
                    MelmeTro.MIRORELItem item = rows.bf(idx);
                    try {
                        // Items whose attribute lookup throws are treated as non-schema rows.
                        if ((item.GetAttr("@isschema") != null)) {
                            return true;
                        }
                    }
                    catch (MelmeTro.MIRORELException ) {
                    }
                }
            }
            return false;
        }
        
        private OAuthClient.ColumnInfoCollection BuildSchemaColumns(string catalog, string schema, string table, ItemList<MelmeTro.MIRORELItem> rows) {
            OAuthClient.ProcedureParameterList procParams = this.provider.q(catalog, schema, table);
            ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
            string catalogName;
            string schemaName;
            int ordinal;
            ItemList<string> names = new ItemList<string>();
            System.Collections.Hashtable keyIndex;
            bool enforceSchema;
            // Output parameters of type 6 come first and keep their declared ordinals. Their names
            // also prevent duplicate columns below.
            if ((procParams.D() > 0)) {
                for (int idx = 0; (idx < procParams.D()); idx = (idx + 1)) {
                    if ((procParams.GetParamTypeAt(idx) == 6)) {
                        catalogName = procParams.GetCatalogNameAt(idx);
                        schemaName = procParams.GetSchemaNameAt(idx);
                        string procedureName = procParams.GetProcedureNameAt(idx);
                        string parameterName = procParams.GetParameterNameAt(idx);
                        int columnSize = procParams.GetColumnSizeAt(idx);
                        int paramOrdinal = procParams.GetOrdinalAt(idx);
                        string dataType = OAuthClient.TimeConstants.nbR(procParams.GetDataTypeAt(idx));
                        columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, procedureName, parameterName, string.Concat(columnSize), paramOrdinal, dataType, false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                        names.Add(parameterName);
                    }
                }
            }
            catalogName = catalog;
            if ((catalogName == null)) {
                catalogName = this.provider.GetCatalogName();
            }
            schemaName = schema;
            if ((schemaName == null)) {
                schemaName = this.provider.GetSchemaName();
            }
            ordinal = 0;
            keyIndex = null;
            enforceSchema = this.provider.bJ(EvdeFen.Sql.DbOptions.EnforceStoredProcedureOutputSchema, false);
            if (enforceSchema) {
                // Enforcing the schema is turned off when the first matching procedure reports
                // WildcardOutput. When enforcement stays on, no columns are derived from the rows.
                enforceSchema = (OAuthClient.StringUtil2.kd(this.provider.GetProcedures(catalogName, schemaName, table)[0].GetExtraInfo("WildcardOutput"), false) == false);
            }
            if ((enforceSchema == false)) {
                if (((rows != null) 
                            && ((rows.yC() > 0) 
                            && ((OAuthClient.ItemWrapper)(object)rows.bf(0)).IsVectorItem()))) {
                    // If the first row is a vector item, its key index defines the columns, and
                    // the keys are sorted before use.
                    keyIndex = ((OAuthClient.ItemWrapper)(object)rows.bf(0)).GetKeyIndex();
                }
                if ((keyIndex != null)) {
                    OAuthClient.HashtableKeyComparer keys = new OAuthClient.HashtableKeyComparer(keyIndex);
                    keys.u();
                    for (int idx = 0; (idx < keys.D()); idx = (idx + 1)) {
                        string keyName = keys.S(idx);
                        if ((this.ContainsName(names, keyName) == false)) {
                            // Derived columns are typed as string with a size of 2000, and their
                            // ordinals count from 0 independently of the parameter ordinals.
                            columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, table, keys.S(idx), "2000", ordinal++, "string", false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                            names.Add(keyName);
                        }
                    }
                }
                else if ((rows != null)) {
                    using (OAuthClient.ItemEnumerator<MelmeTro.MIRORELItem> enumerator = rows.a()) {
                        while (enumerator.MoveNext()) {
                            MelmeTro.MIRORELItem item = enumerator.Current;
                            foreach (string attrName in item.ListAttrs()) {
                                // An attribute with several values becomes a count column "name#"
                                // plus the columns "name#1", "name#2" and so on. Under provider
                                // option D every attribute collapses to a single column.
                                int attrCount = ((keyIndex == null) ? item.GetAttrCount(attrName) : 1);
                                if (this.provider.D()) {
                                    attrCount = ((attrCount > 0) ? 1 : 0);
                                }
                                if ((attrCount > 1)) {
                                    string countName = string.Concat(attrName, "#");
                                    if ((this.ContainsName(names, countName) == false)) {
                                        columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, table, countName, "2000", ordinal++, "string", false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                                        names.Add(countName);
                                    }
                                }
                                for (int valueIndex = 0; (valueIndex < attrCount); valueIndex = (valueIndex + 1)) {
                                    string columnName;
                                    if ((attrCount > 1)) {
                                        columnName = string.Concat(attrName, "#", OAuthClient.StringUtil2.TE((valueIndex + 1)));
                                    }
                                    else {
                                        columnName = attrName;
                                    }
                                    // The paging marker "rows@next" is never exposed as a column.
                                    // Name comparison goes through kC.
                                    if (((OAuthClient.StringUtil2.kC(columnName, "rows@next") == false) 
                                                && (this.ContainsName(names, columnName) == false))) {
                                        columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, table, columnName, "2000", ordinal++, "string", false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                                        names.Add(columnName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return new OAuthClient.ColumnInfoCollection(columns.l(typeof(EvdeFen.Sql.ColumnInfo)));
        }
        
        private bool ContainsName(ItemList<string> names, string name) {
            using (OAuthClient.ItemEnumerator<string> enumerator = names.a()) {
                while (enumerator.MoveNext()) {
                    if (OAuthClient.StringUtil2.kC(enumerator.Current, name)) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
