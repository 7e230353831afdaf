/*
 * Relays every IDataAccess call to a next layer, reads and writes text files that are either plain
 * or AES-encrypted after a fixed header, keeps a setting in one file with a sibling ".lock" file,
 * sorts LIKE patterns into match kinds, and holds small helpers for SQL trees.
 * ForwardingDataAccess2 either calls NextAccess directly or hands a delegate bound to it to a
 * CallDispatcher. SecureFile drives both file paths: reads check the header, choose a level and
 * wrap the file in DecryptingStream2, while writes put the header and wrap the file in
 * EncryptingStream. ProtectionContext supplies the key for each level, and LockFile stores its
 * value as plain text through SecureFile with ProtectionContext.Disabled. LikePattern.Parse runs
 * PatternTokenizer and then builds its result from the tokens and the literal text.
 */
namespace SqlFunctions {
    /// <summary>
    /// Each method has two paths: with no forwarder it calls NextAccess itself; otherwise it builds
    /// a delegate bound to NextAccess's method, puts the arguments in an object array and casts
    /// whatever forwarder.Dispatch returns to the method's return type. Subclasses must set
    /// NextAccess before any call, and forwarder if calls are to go through a dispatcher.
    /// </summary>
    internal abstract class ForwardingDataAccess2: EvdeFen.Sql.IDataAccess
    {
        /// <summary>
        /// Every method except GetNext dereferences this field, so a null value throws
        /// NullReferenceException on the first call.
        /// </summary>
        protected internal EvdeFen.Sql.IDataAccess NextAccess;
        protected internal EvdeFen.Sql.IDataConnection Connection;
        /// <summary>
        /// When null, every call goes straight to NextAccess; when set, the dispatcher chooses how
        /// and where the bound delegate runs.
        /// </summary>
        protected CallDispatcher forwarder;
        public abstract void Shutdown();
        public EvdeFen.Sql.IDataAccess GetNext(){
            return NextAccess;
        }
        public int GetIsolationLevel(){
            if(forwarder != null){
                // The delegate is created on each call from NextAccess as it is at that moment, so
                // changing NextAccess between calls takes effect at once; null is passed as the
                // argument array because the method takes no parameters.
                IsolationLevelDelegate a = new IsolationLevelDelegate(NextAccess.GetIsolationLevel);
                // The cast unboxes the object, so Dispatch must return a boxed int here, or the
                // call fails with InvalidCastException.
                return(int)forwarder.Dispatch(a, null);
            }
            return NextAccess.GetIsolationLevel();
        }
        public bool GetAutoCommit(){
            if(forwarder != null){
                AutoCommitDelegate a = new AutoCommitDelegate(NextAccess.GetAutoCommit);
                return(bool)forwarder.Dispatch(a, null);
            }
            return NextAccess.GetAutoCommit();
        }
        public EvdeFen.Sql.CatalogInfo[] GetCatalogs(){
            if(forwarder != null){
                CatalogsDelegate a = new CatalogsDelegate(NextAccess.GetCatalogs);
                return(EvdeFen.Sql.CatalogInfo[])forwarder.Dispatch(a, null);
            }
            return NextAccess.GetCatalogs();
        }
        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string parCatalogName){
            if(forwarder != null){
                SchemasDelegate a = new SchemasDelegate(NextAccess.GetSchemas);
                // The dispatcher receives only a System.Delegate and an object array, so the array
                // must list the arguments in the same order and with the same types as the
                // delegate's parameters.
                return(EvdeFen.Sql.SchemaInfo[])forwarder.Dispatch(a, new object[]{parCatalogName});
            }
            return NextAccess.GetSchemas(parCatalogName);
        }
        public EvdeFen.Sql.TableInfo[] GetTables(string parCatalogName, string parSchemaName, string parTableName, string[] parTableTypes){
            if(forwarder != null){
                TablesDelegate a = new TablesDelegate(NextAccess.GetTables);
                return(EvdeFen.Sql.TableInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parTableName, parTableTypes});
            }
            return NextAccess.GetTables(parCatalogName, parSchemaName, parTableName, parTableTypes);
        }
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string parCatalogName, string parSchemaName, string parTableName){
            if(forwarder != null){
                ColumnsDelegate a = new ColumnsDelegate(NextAccess.GetColumns);
                return(EvdeFen.Sql.ColumnInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parTableName});
            }
            return NextAccess.GetColumns(parCatalogName, parSchemaName, parTableName);
        }
        public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string parCatalogName, string parSchemaName, string parTableName){
            if(forwarder != null){
                PrimaryKeysDelegate a = new PrimaryKeysDelegate(NextAccess.GetPrimaryKeys);
                return(EvdeFen.Sql.PrimaryKeyInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parTableName});
            }
            return NextAccess.GetPrimaryKeys(parCatalogName, parSchemaName, parTableName);
        }
        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string parCatalogName, string parSchemaName, string parTableName, int parIncludeKeys){
            if(forwarder != null){
                ForeignKeysDelegate a = new ForeignKeysDelegate(NextAccess.GetForeignKeys);
                // The int argument is boxed into the object array; Dispatch must pass it through
                // as an int for the delegate call to bind.
                return(EvdeFen.Sql.ForeignKeyInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parTableName, parIncludeKeys});
            }
            return NextAccess.GetForeignKeys(parCatalogName, parSchemaName, parTableName, parIncludeKeys);
        }
        public EvdeFen.Sql.IndexInfo[] GetIndexes(string parCatalogName, string parSchemaName, string parTableName){
            if(forwarder != null){
                IndexesDelegate a = new IndexesDelegate(NextAccess.GetIndexes);
                return(EvdeFen.Sql.IndexInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parTableName});
            }
            return NextAccess.GetIndexes(parCatalogName, parSchemaName, parTableName);
        }
        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string parCatalogName, string parSchemaName, string parProcedureName){
            if(forwarder != null){
                ProcedureParametersDelegate a = new ProcedureParametersDelegate(NextAccess.GetProcedureParameters);
                return(EvdeFen.Sql.SpParameterInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parProcedureName});
            }
            return NextAccess.GetProcedureParameters(parCatalogName, parSchemaName, parProcedureName);
        }
        public EvdeFen.Sql.SpInfo[] GetProcedures(string parCatalogName, string parSchemaName, string parProcedureName){
            if(forwarder != null){
                ProceduresDelegate a = new ProceduresDelegate(NextAccess.GetProcedures);
                return(EvdeFen.Sql.SpInfo[])forwarder.Dispatch(a, new object[]{parCatalogName, parSchemaName, parProcedureName});
            }
            return NextAccess.GetProcedures(parCatalogName, parSchemaName, parProcedureName);
        }
        public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query){
            if(forwarder != null){
                CreateStatementDelegate a = new CreateStatementDelegate(NextAccess.CreateStatement);
                return(EvdeFen.Sql.IDataStatement)forwarder.Dispatch(a, new object[]{query});
            }
            return NextAccess.CreateStatement(query);
        }
        public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement stmt){
            if(forwarder != null){
                PrepareQueryDelegate a = new PrepareQueryDelegate(NextAccess.PrepareQuery);
                return(EvdeFen.Sql.PreparedResult)forwarder.Dispatch(a, new object[]{stmt});
            }
            return NextAccess.PrepareQuery(stmt);
        }
        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int fetchSize){
            if(forwarder != null){
                ExecuteQueryDelegate a = new ExecuteQueryDelegate(NextAccess.ExecuteQuery);
                // fetchSize goes into the array as a boxed int, after stmt and parameters, in the
                // order of ExecuteQueryDelegate's parameters.
                return(EvdeFen.Sql.IResultSet)forwarder.Dispatch(a, new object[]{stmt, parameters, fetchSize});
            }
            return NextAccess.ExecuteQuery(stmt, parameters, fetchSize);
        }
        /// <summary>
        /// Connection and transaction methods are virtual so a subclass can add work around them;
        /// the metadata and query methods are not virtual and always use the shared path.
        /// </summary>
        public virtual void TestConnection(){
            if(forwarder != null){
                TestConnectionDelegate a = new TestConnectionDelegate(NextAccess.TestConnection);
                // For void methods, whatever Dispatch returns is discarded and only its exceptions
                // reach the caller.
                forwarder.Dispatch(a, null);
                return;
            }
            NextAccess.TestConnection();
        }
        public virtual void Connect(){
            if(forwarder != null){
                ConnectDelegate a = new ConnectDelegate(NextAccess.Connect);
                forwarder.Dispatch(a, null);
                return;
            }
            NextAccess.Connect();
        }
        public virtual void Disconnect(){
            // Unlike the other calls, Disconnect always calls NextAccess directly, even when a
            // forwarder is set.
            NextAccess.Disconnect();
        }
        public virtual void Reset(){
            if(forwarder != null){
                ResetDelegate a = new ResetDelegate(NextAccess.Reset);
                forwarder.Dispatch(a, null);
                return;
            }
            NextAccess.Reset();
        }
        public void SetAutoCommit(bool autoCommit){
            if(forwarder != null){
                SetAutoCommitDelegate a = new SetAutoCommitDelegate(NextAccess.SetAutoCommit);
                // autoCommit is boxed as a bool, the only element of the array for
                // SetAutoCommitDelegate.
                forwarder.Dispatch(a, new object[]{autoCommit});
                return;
            }
            NextAccess.SetAutoCommit(autoCommit);
        }
        public virtual void BeginTransaction(){
            if(forwarder != null){
                BeginTransactionDelegate a = new BeginTransactionDelegate(NextAccess.BeginTransaction);
                forwarder.Dispatch(a, null);
                return;
            }
            NextAccess.BeginTransaction();
        }
        public virtual void CommitTransaction(){
            if(forwarder != null){
                CommitTransactionDelegate a = new CommitTransactionDelegate(NextAccess.CommitTransaction);
                forwarder.Dispatch(a, null);
                return;
            }
            NextAccess.CommitTransaction();
        }
        public virtual void RollbackTransaction(){
            if(forwarder != null){
                RollbackTransactionDelegate a = new RollbackTransactionDelegate(NextAccess.RollbackTransaction);
                forwarder.Dispatch(a, null);
                return;
            }
            NextAccess.RollbackTransaction();
        }
        public void SetIsolationLevel(int isolationLevel){
            if(forwarder != null){
                SetIsolationLevelDelegate a = new SetIsolationLevelDelegate(NextAccess.SetIsolationLevel);
                // isolationLevel is boxed as an int, the only element of the array for
                // SetIsolationLevelDelegate.
                forwarder.Dispatch(a, new object[]{isolationLevel});
                return;
            }
            NextAccess.SetIsolationLevel(isolationLevel);
        }
        public void CancelQuery(EvdeFen.Sql.IDataStatement stmt){
            if(forwarder != null){
                CancelQueryDelegate a = new CancelQueryDelegate(NextAccess.CancelQuery);
                forwarder.Dispatch(a, new object[]{stmt});
                return;
            }
            NextAccess.CancelQuery(stmt);
        }
        protected ForwardingDataAccess2(){}
        /// <summary>
        /// These private delegate types copy the IDataAccess signatures one to one so that method
        /// groups such as NextAccess.GetColumns convert to them; when an interface signature
        /// changes, the matching delegate must change with it.
        /// </summary>
        private delegate EvdeFen.Sql.ColumnInfo[] ColumnsDelegate(string parCatalogName, string parSchemaName, string parTableName);

        private delegate EvdeFen.Sql.CatalogInfo[] CatalogsDelegate();

        private delegate EvdeFen.Sql.PrimaryKeyInfo[] PrimaryKeysDelegate(string parCatalogName, string parSchemaName, string parTableName);

        private delegate EvdeFen.Sql.SchemaInfo[] SchemasDelegate(string parCatalogName);

        private delegate EvdeFen.Sql.SpParameterInfo[] ProcedureParametersDelegate(string parCatalogName, string parSchemaName, string parProcedureName);

        private delegate EvdeFen.Sql.IndexInfo[] IndexesDelegate(string parCatalogName, string parSchemaName, string parTableName);

        private delegate EvdeFen.Sql.IDataStatement CreateStatementDelegate(EvdeFen.Sql.SQLQuery query);

        private delegate bool AutoCommitDelegate();

        private delegate int IsolationLevelDelegate();

        private delegate EvdeFen.Sql.TableInfo[] TablesDelegate(string parCatalogName, string parSchemaName, string parTableName, string[] parTableTypes);

        private delegate EvdeFen.Sql.SpInfo[] ProceduresDelegate(string parCatalogName, string parSchemaName, string parProcedureName);

        private delegate EvdeFen.Sql.ForeignKeyInfo[] ForeignKeysDelegate(string parCatalogName, string parSchemaName, string parTableName, int parIncludeKeys);

        private delegate void TestConnectionDelegate();

        private delegate void CancelQueryDelegate(EvdeFen.Sql.IDataStatement stmt);

        private delegate void BeginTransactionDelegate();

        private delegate EvdeFen.Sql.PreparedResult PrepareQueryDelegate(EvdeFen.Sql.IDataStatement stmt);

        private delegate void RollbackTransactionDelegate();

        private delegate void CommitTransactionDelegate();

        private delegate void SetIsolationLevelDelegate(int isolationLevel);

        private delegate EvdeFen.Sql.IResultSet ExecuteQueryDelegate(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int fetchSize);

        private delegate void SetAutoCommitDelegate(bool autoCommit);

        private delegate void ConnectDelegate();

        private delegate void ResetDelegate();
    }


    /// <summary>
    /// Dispatch gets the bound delegate and its arguments, with null meaning none, and returns the
    /// invocation's result, which ForwardingDataAccess2 casts to the type it expects.
    /// </summary>
    internal abstract class CallDispatcher
    {
        public abstract object Dispatch(System.Delegate del, object[] parameters);
        protected CallDispatcher(){}
    }


    /// <summary>
    /// Holds the on/off state and the two 32-byte keys that SecureFile uses for protection levels 0
    /// and 1.
    /// </summary>
    internal class ProtectionContext: IFlushable
    {
        public readonly bool ProtectionEnabled;
        public readonly byte[] LocalKey;
        public readonly byte[] ProtectionKey;
        public ProtectionContext(string contentSecurityPolicy, bool hadHeader){
            // With no header the context is disabled and both keys stay null; SecureFile then
            // forces level 2 before any key is used, so null keys never reach a cipher through its
            // open methods.
            this.ProtectionEnabled = hadHeader;
            if(!this.ProtectionEnabled){
                this.LocalKey = null;
                this.ProtectionKey = null;
                return;
            }
            // LocalKey, used for level 0, comes from QueryRewriter.LK with argument 32.
            this.LocalKey = QueryRewriter.LK(32);
            byte[] value = null;
            if(!StringUtil2.ge(contentSecurityPolicy)){
                try{
                    // Any exception from the conversion is swallowed and leaves value null, so a
                    // malformed policy string falls through to the built-in key instead of failing
                    // construction.
                    value = StringUtil2.oR(contentSecurityPolicy);
                }catch(System.Exception){}
            }
            if(value == null){
                byte[] data1 = new byte[]{0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
                byte[] text = null;
                try{
                    // If this call throws, text stays null and so does ProtectionKey; level-1
                    // streams would then receive a null key.
                    text = CryptoUtils.s(StringUtil2.Qh(data1), "ENCRYPTED_KEY_PLACEHOLDER");
                }catch(System.Exception){}
                this.ProtectionKey = text;
            }else if(value.Length == 32){
                this.ProtectionKey = value;
            }else{
                // Any other length is fitted into 32 bytes: a 20-byte value fills the first 20
                // bytes and leaves the last 12 as zero, and a 40-byte value keeps only its first
                // 32 bytes.
                this.ProtectionKey = new byte[32];
                SystemHelpers.CopyArray(value, 0, ProtectionKey, 0, System.Math.Min(value.Length, 32));
            }
        }
        public void Flush(){}
        /// <summary>
        /// A shared disabled context; because hadHeader is false, the constructor returns before
        /// touching the null policy string.
        /// </summary>
        public static ProtectionContext Disabled = new ProtectionContext(null, false);
    }


    /// <summary>
    /// Stores one value in one file, plain text at level 2, and ignores the owner argument in every
    /// method. SetNumber waits in a loop on a sibling ".lock" file.
    /// </summary>
    internal sealed class LockFile: IConfigStore
    {
        private string fileName;
        internal LockFile(string file){
            this.fileName = file;
        }
        private string GetLockPath(){
            // The lock file sits next to the data file, for example "cfg.xml" gives
            // "cfg.xml.lock".
            return this.fileName + ".lock";
        }
        /// <summary>
        /// Creates the parent folder of the data file when it does not exist, so the write that
        /// follows does not fail on a missing directory.
        /// </summary>
        private void EnsureDirectory(){
            string filename = new FileEntry(this.fileName).GetDirectory();
            if(!StringUtil2.ge(filename)){
                FileEntry file = new FileEntry(filename);
                if(!file.Exists()){
                    file.CreateDirectory();
                }
            }
        }
        public bool Contains(string owner){
            // Reports every owner as present, whatever is on disk.
            return true;
        }
        public string GetValue(string owner){
            if(!StringUtil2.e(this.fileName)){
                return null;
            }
            // Reads with the disabled context at level 2, which means plain text; OpenRead throws
            // if the file starts with the protection header.
            return SecureFile.ReadFile(ProtectionContext.Disabled, this.fileName, 2);
        }
        public void SetNumber(string owner, int timeout){
            EnsureDirectory();
            // The loop below keeps running while this result is the empty string and stops at the
            // first other value.
            string lockOwner = StringUtil2.Q((string)null, this.fileName);
            // end holds the start time and now holds the deadline; for example, with timeout 5000
            // and a start of 100000, the check just below compares with 95000 and the deadline is
            // 105000.
            long end = SystemHelpers.NowUnixMillis();
            long now = SystemHelpers.NowUnixMillis() + timeout;
            // Before waiting, StringUtil2.Q of the lock path is compared with the start time minus
            // timeout, and StringUtil2.P is called on the lock path when it is lower.
            if(StringUtil2.Q(GetLockPath()) < end - timeout)
                StringUtil2.P(GetLockPath());
            while(lockOwner.Equals("")){
                // Each pass waits through StringUtil2.G with the shared syncRoot and 50 before
                // checking again.
                StringUtil2.G(syncRoot, 50, true);
                long now2 = SystemHelpers.NowUnixMillis();
                // When the lock path's value is newer than the recorded start, the wait window
                // restarts from the current time with a new deadline.
                if(StringUtil2.Q(GetLockPath()) > end){
                    end = now2;
                    now = SystemHelpers.NowUnixMillis() + timeout;
                }else if(now2 > now){
                    StringUtil2.P(GetLockPath());
                    end = now2;
                    now = SystemHelpers.NowUnixMillis() + timeout;
                }else{
                    // Only this branch can end the loop, by trying again for a non-empty result on
                    // the data file.
                    lockOwner = StringUtil2.Q((string)null, this.fileName);
                }
            }
        }
        /// <summary>
        /// Writes the whole value again each time: level 2 with append false opens the file with
        /// FileMode.Create, which truncates it, and no trailing newline is added because that only
        /// happens when appending.
        /// </summary>
        public void SetValue(string owner, string context){
            EnsureDirectory();
            if(StringUtil2.e(this.fileName)){
                StringUtil2.gg(this.fileName);
            }
            SecureFile.SaveFileUtf8(ProtectionContext.Disabled, context, this.fileName, 2, false);
        }
        public void Remove(string owner){
            // Calls StringUtil2.P on the lock path, the same call SetNumber makes when its
            // deadline has passed; the owner is ignored.
            StringUtil2.P(GetLockPath());
        }
        /// <summary>
        /// Static, so every LockFile instance in the process passes the same object to the wait
        /// call in SetNumber.
        /// </summary>
        private static object syncRoot = new object();
    }


    /// <summary>
    /// Protected files, levels 0 and 1, hold Header followed by AES ciphertext, while level-2 files
    /// are raw text with no header. Both levels write the same header, so a reader must give the
    /// level that was used for writing.
    /// </summary>
    internal class SecureFile
    {
        /// <summary>
        /// Compares a file's first Header.Length bytes with Header; a file shorter than the header,
        /// or one that differs in any byte, counts as not protected.
        /// </summary>
        public static bool IsProtected(string parFileName){
            DataStream fs = null;
            try{
                fs = new FileByteStream(parFileName);
                byte[] data = new byte[SecureFile.Header.Length];
                int count = 0;
                // A single read may return fewer bytes than asked, so reading goes on until the
                // whole header length is collected; a result of zero or less ends the check with
                // false.
                while(count < SecureFile.Header.Length){
                    int read;
                    try{
                        read = fs.a(data, count, SecureFile.Header.Length - count);
                    }catch(System.Exception ex){
                        throw new LocalizedException(ex);
                    }
                    if(read <= 0)
                        return false;
                    count += read;
                }
                for(int i = 0; i < data.Length; i++){
                    if(SecureFile.Header[i] != data[i])
                        return false;
                }
                return true;
            }catch(System.Exception ex){
                throw new LocalizedException(ex);
            }finally{
                // The finally block runs fs.lI() on every path, and its exceptions are ignored so
                // they do not hide the result or the first exception.
                if(fs != null){
                    try{
                        fs.lI();
                    }catch(System.Exception){}
                }
            }
        }
        /// <summary>
        /// For levels 0 and 1 the position moves past the header before decrypting, so the stream
        /// must support seeking, which a FileStream from File.Open does; level 2 reads from the
        /// start.
        /// </summary>
        private static System.IO.Stream WrapForRead(System.IO.Stream file, ProtectionContext info, int level){
            if(level != 2){
                try{
                    file.Seek(SecureFile.Header.Length, System.IO.SeekOrigin.Begin);
                }catch(System.Exception ex){
                    throw new LocalizedException(ex);
                }
            }
            switch(level){
            // Level 0 decrypts with LocalKey and level 1 with ProtectionKey; any other level
            // throws after the seek has already run.
            case 0:
                return new DecryptingStream2(file, info.LocalKey);
            case 1:
                return new DecryptingStream2(file, info.ProtectionKey);
            case 2:
                return file;
            default:
                throw new LocalizedException("Invalid file protection level");
            }
        }
        /// <summary>
        /// The header is written unencrypted before the cipher wraps the stream, so only the bytes
        /// after it are encrypted, matching the skip in WrapForRead.
        /// </summary>
        private static System.IO.Stream WrapForWrite(System.IO.Stream file, ProtectionContext info, int level){
            if(level != 2){
                try{
                    file.Write(SecureFile.Header, 0, SecureFile.Header.Length);
                }catch(System.Exception ex){
                    throw new LocalizedException(ex);
                }
            }
            switch(level){
            case 0:
                return new EncryptingStream(file, info.LocalKey);
            case 1:
                return new EncryptingStream(file, info.ProtectionKey);
            case 2:
                return file;
            default:
                throw new LocalizedException("Invalid file protection level");
            }
        }
        /// <summary>
        /// A null or empty encoding uses StreamReader's default UTF-8 with byte-order-mark
        /// detection; closing the reader also closes parStream, and so the file under a decrypting
        /// stream.
        /// </summary>
        public static string ReadText(System.IO.Stream parStream, string parCharacterEncoding){
            System.IO.StreamReader sr = null;
            try{
                if(!string.IsNullOrEmpty(parCharacterEncoding)){
                    sr = new System.IO.StreamReader(parStream, System.Text.Encoding.GetEncoding(parCharacterEncoding));
                }else{
                    sr = new System.IO.StreamReader(parStream);
                }
                return sr.ReadToEnd();
            }catch(System.Exception ex){
                throw new LocalizedException(ex);
            }finally{
                if(sr != null)sr.Close();
            }
        }
        /// <summary>
        /// Writes the whole string and closes the writer, which flushes it and closes parStream;
        /// for an EncryptingStream that close writes the final padded block.
        /// </summary>
        public static void WriteText(System.IO.Stream parStream, string parContent, string parCharacterEncoding){
            System.IO.StreamWriter sw = null;
            try{
                if(!string.IsNullOrEmpty(parCharacterEncoding)){
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(parCharacterEncoding);
                    // UTF-8 is replaced by an encoding that emits no byte order mark, so files
                    // written as "utf-8" start with their content.
                    if(encoding is System.Text.UTF8Encoding)
                        encoding = new System.Text.UTF8Encoding(false);
                    sw = new System.IO.StreamWriter(parStream, encoding);
                }else{
                    sw = new System.IO.StreamWriter(parStream);
                }
                sw.Write(parContent);
                return ;
            }catch(System.Exception ex){
                throw new LocalizedException(ex);
            }finally{
                if(sw != null)sw.Close();
            }
        }
        /// <summary>
        /// Sets the level from the file rather than trusting the caller: a disabled context means
        /// level 2, a protected file read at level 2 throws, and an unprotected file is always read
        /// raw; for example, asking for level 1 on a plain file gives its raw text.
        /// </summary>
        public static System.IO.Stream OpenRead(ProtectionContext parInfo, string parFileName, int parLevel){
            try{
                if(!parInfo.ProtectionEnabled)
                    parLevel = 2;
                if(IsProtected(parFileName)){
                    if(parLevel == 2)
                        throw new LocalizedException("Cannot read protected file in public mode");
                }else{
                    parLevel = 2;
                }
                parFileName = StringUtil2.w(parFileName);
                System.IO.Stream fs;
                try{
                    // FileShare.Read lets other readers open the file but stops writers while it
                    // is open.
                    fs = System.IO.File.Open(parFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }catch(System.Exception ex){
                    throw new LocalizedException("Unable to open file for read: " + StringUtil2.QA(ex));
                }
                return WrapForRead(fs, parInfo, parLevel);
            }catch(ProviderException){
                throw;
            }catch(System.Exception ex){
                throw new LocalizedException(ex);
            }
        }
        public static System.IO.Stream OpenWriteStream(ConnectionProperties parContext, string parFileName, int parLevel, bool parAppend){
            try{
                // Append is refused for levels 0 and 1, because a second header and cipher run in
                // the middle of a file would not be skipped by WrapForRead; the check runs before
                // a disabled context forces level 2, so it applies there as well.
                if(parAppend && parLevel != 2)
                    throw new LocalizedException("Cannot append to protected files");
                // The protection settings come from the connection properties through
                // QueryRewriter.LW, and the file is opened through the IFileService from
                // StringUtil2.QP rather than System.IO.
                ProtectionContext info = QueryRewriter.LW(parContext);
                if(!info.ProtectionEnabled)
                    parLevel = 2;
                IFileService file = StringUtil2.QP(parContext);
                // Mode "fw+" is used for appending and "fw" otherwise, and the third argument is
                // true only when not appending.
                string mode = parAppend ? "fw+" : "fw";
                return WrapForWrite(file.OpenStreamWithMode(parFileName, mode, !parAppend), info, parLevel);
            }catch(ProviderException){
                throw;
            }catch(System.Exception ex){
                throw new LocalizedException(ex);
            }
        }
        public static System.IO.Stream OpenFileForWrite(ProtectionContext parInfo, string parFileName, int parLevel, bool parAppend){
            try{
                if(parAppend && parLevel != 2)
                    throw new LocalizedException("Cannot append to protected files");
                if(!parInfo.ProtectionEnabled)
                    parLevel = 2;
                parFileName = StringUtil2.w(parFileName);
                System.IO.FileMode mode;
                // Append keeps existing bytes and Create truncates; FileShare.None keeps every
                // other handle out while writing.
                if(parAppend) mode = System.IO.FileMode.Append; else mode = System.IO.FileMode.Create;
                return WrapForWrite(System.IO.File.Open(parFileName, mode, System.IO.FileAccess.Write, System.IO.FileShare.None), parInfo, parLevel);
            }catch(ProviderException){
                throw;
            }catch(System.Exception ex){
                throw new LocalizedException(ex);
            }
        }
        public static string ReadProtectedText(ProtectionContext parInfo, string parFileName, int parLevel, string parCharacterEncoding)
        {
            return ReadText(OpenRead(parInfo, parFileName, parLevel), parCharacterEncoding);
        }
        public static void SaveText(ConnectionProperties parContext, string parContent, string parFileName, int parLevel, bool parAppend, string parCharacterEncoding, bool parNliBefore)
        {
            // Despite the parameter's name, the newline is added at the end of the content and
            // only when appending; a new or overwritten file gets none.
            if(parNliBefore && parAppend)
                parContent += System.Environment.NewLine;
            WriteText(OpenWriteStream(parContext, parFileName, parLevel, parAppend), parContent, parCharacterEncoding);
        }
        public static void SaveFile(ProtectionContext parInfo, string parContent, string parFileName, int parLevel, bool parAppend, string parCharacterEncoding, bool parNliBefore)
        {
            if(parNliBefore && parAppend)
                parContent += System.Environment.NewLine;
            WriteText(OpenFileForWrite(parInfo, parFileName, parLevel, parAppend), parContent, parCharacterEncoding);
        }
        public static string ReadFile(ProtectionContext info, string fileName, int level)
        { return ReadProtectedText(info, fileName, level, null); }

        public static void SaveTextUtf8(ConnectionProperties context, string content, string fileName, int level, bool append)
        { SaveText(context, content, fileName, level, append, "utf-8", true); }

        public static void SaveFileUtf8(ProtectionContext info, string content, string fileName, int level, bool append)
        { SaveFile(info, content, fileName, level, append, "utf-8", true); }

        public static void SaveFileEncoded(ProtectionContext info, string content, string fileName, int level, bool append, string characterEncoding)
        { SaveFile(info, content, fileName, level, append, characterEncoding, true); }

        public static void SaveFileDefault(ProtectionContext info, string content, string fileName, int level, bool append)
        { SaveFileEncoded(info, content, fileName, level, append, "utf-8"); }

        /// <summary>
        /// IsProtected, WrapForRead and WrapForWrite all depend on this length and content, so
        /// changing it changes the file format and stops existing protected files from being
        /// recognised.
        /// </summary>
        public static byte[] Header = new byte[]{0x00, 0x52, 0x53, 0x42, 0x45, 0x4e, 0x43, 0x00};
    }


    /// <summary>
    /// A read-only, forward-only stream that decrypts the inner stream in 8192-byte ciphertext
    /// chunks with AesCipher, which gets "CBC", "PKCS7", the key and "IncludeIV=true". These
    /// settings and the chunk size must stay the same as EncryptingStream's, or chunk boundaries
    /// will not match.
    /// </summary>
    internal sealed class DecryptingStream2: System.IO.Stream
    {
        private AesCipher cipher;
        private System.IO.Stream inner;
        private bool endOfStream;
        private byte[] buffer;
        /// <summary>
        /// plain holds the decrypted output of the last chunk and plainPosition counts how much of
        /// it has been handed out.
        /// </summary>
        private byte[] plain;
        private int bufferLength;
        private int plainPosition;
        public DecryptingStream2(System.IO.Stream impl, byte[] key){
            this.inner = impl;
            this.cipher = new AesCipher();
            this.cipher.d("CBC");
            this.cipher.T("PKCS7");
            this.cipher.X(key);
            this.cipher.r("IncludeIV=true");
            this.buffer = new byte[8192];
        }
        /// <summary>
        /// Fills the buffer until it is full or the inner stream returns nothing; for example,
        /// 20000 bytes of ciphertext give chunks of 8192, 8192 and 3616, and the third one sets
        /// endOfStream.
        /// </summary>
        private void FillBuffer(){
            this.bufferLength = 0;
            while(this.bufferLength < this.buffer.Length){
                int count = this.inner.Read(this.buffer, this.bufferLength, this.buffer.Length - this.bufferLength);
                if(count <= 0){
                    this.endOfStream = true;
                    break;
                }
                this.bufferLength += count;
            }
        }
        /// <summary>
        /// A partly filled chunk is copied into an array of its exact size so the cipher sees only
        /// real bytes, and endOfStream is passed as the flag for the last block.
        /// </summary>
        private void DecryptBuffer(){
            byte[] last;
            if(this.bufferLength < this.buffer.Length){
                last = new byte[this.bufferLength];
                SystemHelpers.CopyArray(this.buffer, 0, last, 0, this.bufferLength);
            }else{
                last = this.buffer;
            }
            this.plain = this.cipher.b(last, this.endOfStream);
            this.plainPosition = 0;
        }
        public override int Read(byte[] buffer, int offset, int count){
            if(count == 0)
                return 0;
            // Once the input has ended and every decrypted byte is handed out, the reader gets 0,
            // which is the end-of-stream signal.
            if(this.endOfStream && this.plainPosition == this.plain.Length)
                return 0;
            int read = 0;
            // Bytes left over from the previous chunk are returned first, before any more
            // ciphertext is read.
            if(this.plain != null && this.plainPosition < this.plain.Length){
                read = System.Math.Min(this.plain.Length - this.plainPosition, count);
                SystemHelpers.CopyArray(this.plain, this.plainPosition, buffer, offset, read);
                this.plainPosition += read;
            }
            while(read < count && !this.endOfStream){
                this.FillBuffer();
                this.DecryptBuffer();
                int size = System.Math.Min(this.plain.Length, count - read);
                SystemHelpers.CopyArray(this.plain, 0, buffer, offset + read, size);
                // Records how much of the new chunk was handed out, so the rest is returned by the
                // next Read.
                this.plainPosition = size;
                read += size;
            }
            return read;
        }
        /// <summary>
        /// Closing this stream also closes the inner file stream.
        /// </summary>
        public override void Close(){
            this.inner.Close();
            base.Close();
        }
        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public override long Seek(long offset, System.IO.SeekOrigin origin){ throw new System.NotSupportedException(); }
        public override void SetLength(long value){ throw new System.NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count){ throw new System.NotSupportedException(); }
        public override void Flush(){}
    }


    /// <summary>
    /// Collects plaintext in an 8192-byte buffer and writes each full chunk to the inner stream as
    /// AesCipher output, with the same settings as DecryptingStream2. Close must be called, or the
    /// buffered bytes and the final padded block are never written.
    /// </summary>
    internal sealed class EncryptingStream: System.IO.Stream
    {
        private AesCipher cipher;
        private System.IO.Stream inner;
        private byte[] buffer;
        private int bufferLength;
        public EncryptingStream(System.IO.Stream impl, byte[] key){
            this.inner = impl;
            this.cipher = new AesCipher();
            this.cipher.d("CBC");
            this.cipher.T("PKCS7");
            this.cipher.X(key);
            this.cipher.r("IncludeIV=true");
            this.buffer = new byte[8192];
            this.bufferLength = 0;
        }
        /// <summary>
        /// A partial buffer is copied into an exact-size array before encryption; isLast tells the
        /// cipher whether this is the final block.
        /// </summary>
        private void WriteBuffer(bool isLast){
            byte[] last;
            if(this.bufferLength < this.buffer.Length){
                last = new byte[this.bufferLength];
                SystemHelpers.CopyArray(this.buffer, 0, last, 0, this.bufferLength);
            }else{
                last = this.buffer;
            }
            byte[] encrypted = this.cipher.f(last, isLast);
            this.inner.Write(encrypted, 0, encrypted.Length);
            this.bufferLength = 0;
        }
        /// <summary>
        /// A full buffer is only encrypted when more bytes arrive, so the last chunk waits for
        /// Close even at exactly 8192 bytes; for example, writing 20000 bytes encrypts 16384 at
        /// once and keeps 3616.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count){
            int s = 0;
            while(s < count){
                if(this.bufferLength == this.buffer.Length)
                    this.WriteBuffer(false);
                int size = System.Math.Min(this.buffer.Length - this.bufferLength, count - s);
                SystemHelpers.CopyArray(buffer, offset + s, this.buffer, this.bufferLength, size);
                this.bufferLength += size;
                s += size;
            }
        }
        /// <summary>
        /// Encrypts whatever is buffered as a chunk that is not the last one, then flushes the
        /// inner stream.
        /// </summary>
        public override void Flush(){
            this.WriteBuffer(false);
            this.inner.Flush();
        }
        /// <summary>
        /// Encrypts the remaining bytes, even none, as the last chunk before closing the inner
        /// stream.
        /// </summary>
        public override void Close(){
            this.WriteBuffer(true);
            this.inner.Close();
            base.Close();
        }
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public override long Seek(long offset, System.IO.SeekOrigin origin){ throw new System.NotSupportedException(); }
        public override void SetLength(long value){ throw new System.NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count){ throw new System.NotSupportedException(); }
    }


    /// <summary>
    /// Kind is 0 for match-anything or null input, 1 for a literal, 2 for a trailing %, 3 for a
    /// leading %, 4 for both, and 5 for an unescaped % inside the pattern. Prefix holds the pattern
    /// passed to the kind and Pattern holds the full processed literal.
    /// </summary>
    internal class LikePattern
    {
        public readonly int Kind;
        public readonly string Prefix;
        public readonly string Pattern;
        public readonly string Escape;
        public LikePattern(int type, string pattern, string value, string escapeChar){
            this.Kind = type;
            this.Prefix = pattern;
            this.Pattern = value;
            this.Escape = escapeChar;
        }
        /// <summary>
        /// Without wildcards the value is kept as a literal of kind 1; with them, "%abc%" gives 4,
        /// "abc%" gives 2, "%abc" gives 3, "a%c" gives 5, "abc" gives 1 and "%" gives 0.
        /// </summary>
        public static LikePattern Parse(string value, string escapeChar, bool useWildcards)
        {
            if (value == null)
                { return new LikePattern(0, null, null, escapeChar); }
            else if (useWildcards)
            {
                // The tokenizer always treats backslash as the escape character, while escapeChar
                // is only stored in the result.
                PatternTokenizer lexer = new PatternTokenizer(value); PatternChar[] toks = lexer.Tokenize(); string processedVal =
                    lexer.GetLiteral();
                if (toks == null || toks.Length == 0)
                    { return new LikePattern(0, null, null, escapeChar); }
                else {
                    int type; string pattern; int ncTokens = toks.Length;
                    if (toks.Length == 1)
                    {
                        // A single-token pattern is kind 0 when that token is a %, and kind 1
                        // otherwise.
                        if (toks[0].IsWildcard())
                            { type = 0; pattern = null; } else {
                            type = 1; pattern = processedVal;
                        } }
                    else {
                        // len is the length of the processed literal, which can be shorter than
                        // the token count once escape backslashes are dropped; the bounds passed
                        // to StringHelper.e are based on it.
                        int len = processedVal.Length; bool hasLeadingMod = toks[0].IsWildcard()
                            && !toks[0].IsEscaped(); bool hasTrailingMod = toks[ncTokens - 1].IsWildcard() &&
                            !toks[ncTokens - 1].IsEscaped(); bool hasProhibitedMods = false; for (int i = 1; i < ncTokens -
                            1; i++)
                        {
                            PatternChar tok = toks[i];
                            if (tok.IsWildcard() && !tok.IsEscaped())
                            { hasProhibitedMods = true; }
                        }
                        // Only unescaped % between the first and last token counts here; for
                        // example, "%a\%b%" is still kind 4, and its literal is "%a%b%".
                        if (hasProhibitedMods)
                            { type = 5; pattern = processedVal; }
                        else
                        {
                            if (hasLeadingMod & hasTrailingMod)
                            { type = 4; pattern = StringHelper.e(processedVal, 1, len - 1); }
                            else if (hasLeadingMod)
                            { type = 3; pattern = StringHelper.e(processedVal, 1, len); }
                            else if (hasTrailingMod)
                            { type = 2; pattern = StringHelper.e(processedVal, 0, len - 1); }
                            else
                            { type = 1; pattern = processedVal; }
                        }
                    }
                    return new LikePattern(type, pattern, processedVal, escapeChar);
                }
            }
            else
                { return new LikePattern(1, value, value, escapeChar); }
        }
    }


    /// <summary>
    /// One input character, with a flag set for every % and a flag for being preceded by a
    /// backslash.
    /// </summary>
    internal sealed class PatternChar
    {
        private bool wildcard;
        private bool escaped;
        private char value;
        public PatternChar(char value, bool isMod, bool escaped){
            this.value = value;
            this.escaped = escaped;
            this.wildcard = isMod;
        }
        public char GetChar(){
            return this.value;
        }
        public bool IsEscaped(){
            return this.escaped;
        }
        public bool IsWildcard(){
            return this.wildcard;
        }
    }


    internal sealed class PatternTokenizer
    {
        private string text;
        private int length;
        private int position;
        private ItemList<PatternChar> tokens;
        private string literal;
        public PatternTokenizer(string text){
            this.text = text;
            this.position = 0;
            this.length = text.Length;
            this.tokens = new ItemList<PatternChar>();
        }
        /// <summary>
        /// Marks every % as a wildcard and sets the escaped flag on the character after any
        /// backslash; _ gets no special handling.
        /// </summary>
        public PatternChar[] Tokenize(){
            bool isEscaped = false;
            while(this.position < this.length){
                bool isMod = false; bool wasEscaped = false;
                char tval = text[this.position];
                if(tval == '\\')
                    wasEscaped = true;
                else if(tval == '%'){isMod = true;}
            tokens.Add(new PatternChar(tval, isMod, isEscaped));
                // The escaped flag looks only at the previous character, so after two backslashes
                // the following % still counts as escaped.
                isEscaped = wasEscaped;
                this.position++;
            }
            return this.tokens.n();
        }
        /// <summary>
        /// Builds the literal once from the tokens collected by Tokenize and caches it, so Tokenize
        /// must run first and later calls return the cached text.
        /// </summary>
        public string GetLiteral(){
            if(this.literal == null){
                if(this.tokens == null || this.tokens.CM() == 0)
                    return null;
                TextBuilder buf = new TextBuilder();
                for(int i = 0; i < this.tokens.CM(); i++){
                    PatternChar tokn = this.tokens.hx(i); char v = tokn.GetChar();
                    // An unescaped backslash is dropped when another token follows it and that
                    // token is %, _, ^, [, ] or a backslash, so "a\_b" becomes "a_b" while "a\x"
                    // and a trailing backslash stay as they are.
                    if(tokn.GetChar() == '\\' && !tokn.IsEscaped() && (i + 1) < this.tokens.CM
                        ()){
                    char escd = this.tokens.hx(i + 1).GetChar();
                    switch(escd){case '%': case '_':
                            continue;}if(escd == '^' || escd == '[' || escd == ']' ||
                        escd == '\\'){continue;}
                    }
                    buf.oS(v);
                }
                this.literal = buf.ToString();
            }
            return this.literal;
        }
    }


    internal partial class QueryNode2
    {
        protected internal object Value;
        private EvdeFen.Sql.ColumnInfo column;
        private QueryNode2.NodeDetails details;
        private ItemList<QueryNode2> children;
        internal QueryNode2(){}
        public virtual int Count(){ return this.children.CM(); }
        public virtual QueryNode2 GetChild(int index){ return this.children.hx(index); }
        public virtual void AddChild(QueryNode2 child){ this.children.Add(child); }
        public virtual QueryNode2 Clone(){ QueryNode2 clone = new QueryNode2(); clone.CopyFrom(this); return clone; }
        /// <summary>
        /// Assigns each field from the source, including the children reference, instead of copying
        /// the children one by one.
        /// </summary>
        protected internal void CopyFrom(QueryNode2 source){ this.Value = source.Value; this.column = source.column; details = source.details; this.Value = source.Value; this.children = source.children; }
    }


    /// <summary>
    /// Subclasses supply ResolveIndex and BuildNode for a table; the constructor sets up default
    /// naming options.
    /// </summary>
    internal abstract class SqlNameBuilder
    {
        private SqlNameBuilder.NamingOptions options;
        protected internal abstract int ResolveIndex(EvdeFen.Sql.SqlTable table);
        protected internal abstract QueryNode2 BuildNode(EvdeFen.Sql.SqlTable table, int index);
        public SqlNameBuilder()
        {
            options = new SqlNameBuilder.NamingOptions();
        }
        private sealed class NamingOptions
        {
            public string SeparatorName;
            public string Separator;
            public bool Quoted;
            public TypedHashtable<string, int> Aliases;
            /// <summary>
            /// The defaults are a "." separator named "PERIOD", no quoting and no alias table.
            /// </summary>
            public NamingOptions()
            {
                SeparatorName = "PERIOD";
                Separator = ".";
                Quoted = false;
                Aliases = null;
            }
        }
    }


    /// <summary>
    /// A ComparableList of foreign keys that starts from an empty array; Compare returns 0 for
    /// every pair and GetKey returns null for every key, so all entries compare equal and none has
    /// a name.
    /// </summary>
    internal class ForeignKeyComparer: ComparableList<EvdeFen.Sql.ForeignKeyInfo>
    {
        public ForeignKeyComparer(): base(new EvdeFen.Sql.ForeignKeyInfo[0])
        { }
        /// <summary>
        /// Returns the items held by the base list's doy field as an array.
        /// </summary>
        public EvdeFen.Sql.ForeignKeyInfo[] GetAll()
        { return this.doy.n(); }
        public override int CompareItems(EvdeFen.Sql.ForeignKeyInfo x, EvdeFen.Sql.ForeignKeyInfo y) { return Compare(x, y); }
        public int Compare(EvdeFen.Sql.ForeignKeyInfo x, EvdeFen.Sql.ForeignKeyInfo y)
        { return 0; }
        protected internal override string GetItemName(EvdeFen.Sql.ForeignKeyInfo key) { return GetKey(key); }
        protected internal string GetKey(EvdeFen.Sql.ForeignKeyInfo key)
        { return null; }
    }


    internal class ColumnFilterModifier: EvdeFen.Sql.SqlModifier
    {
        /// <summary>
        /// Only the COLUMNS clause is changed here; every other clause goes to the base visitor.
        /// </summary>
        protected override EvdeFen.Sql.SqlCollection<F> Visit<F>(EvdeFen.Sql.SqlCollection<F> tarCol){
            if(this._clause != EvdeFen.Sql.CLAUSE_TYPE.COLUMNS)
                return base.Visit<F>(tarCol);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> newCol = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            // Items that are not SqlColumn are dropped from the result, and the columns keep their
            // order.
            foreach(F item in tarCol)
                if(item is EvdeFen.Sql.SqlColumn) newCol.Add((EvdeFen.Sql.SqlColumn)(object)item);
            // Columns pass through Normalizer.AliasAmbiguousFormulas before being put back into a
            // collection of F.
            Normalizer.AliasAmbiguousFormulas(newCol);
            EvdeFen.Sql.SqlCollection<F> res = new EvdeFen.Sql.SqlCollection<F>();
            foreach(EvdeFen.Sql.SqlColumn item in newCol){
                // The cast through object requires F to accept a SqlColumn; any other F throws
                // InvalidCastException.
                res.Add((F)(object)item);
            }
            return res;
        }
    }
}
