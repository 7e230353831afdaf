/*
 * Reads an existing ZIP archive's central directory into a list of UpdateEntry objects, then
 * writes or updates the archive from that list. BeginWrite opens the source through OpenArchive,
 * which keeps one SeekableSource in curFile built from a stream, a file name or a byte array,
 * parses it into _otfMainDirectory and fills the list with LoadEntries. UpdateEntries marks
 * entries by name pattern or all at once, collects zero-size ones into a skip list and hands the
 * selection to the directory; SaveArchive writes each selected entry through a ZipStreamWriter
 * from CreateWriter. Settings are mostly plain fields exposed through ProcessProperty.
 */
using System;

namespace ODataProvider
{		
	/// <summary>
	///	Creates and updates ZIP archives.
	/// </summary>
	internal sealed class ZipWriter : ZipComponent, IBlockWriter2
	{
        /// <summary>
        /// Header encryption setting.
        /// </summary>
        private bool _haveEncryption;
        /// <summary>
        /// In-memory archive; OpenArchive uses it only when there is no stream and the array is
        /// non-empty. SetArchiveName sets it to null.
        /// </summary>
        private byte[] _exposedBytes = Buffers.Empty2;
        /// <summary>
        /// Only stored and returned in this class.
        /// </summary>
        private int _threadCount;
        /// <summary>
        /// Stream on the existing archive.
        /// </summary>
        private SeekableSource curFile = null;
        /// <summary>
        /// The Central Directory of the archive.
        /// </summary>
        private ZipDirectory _otfMainDirectory;
        private bool _inheritPermissions;

		/// <summary>
		/// Reports progress for a block of data.
		/// </summary>
        public void WriteBlock(byte[] n, int v, int x)
        {
            // A null buffer stays null; x bytes from offset v are copied into a new array, and x
            // of 0 or less gives an empty array.
            if (n != null)
            {
                if (x > 0)
                {
                    byte[] copy = new byte[x];
                    Clock2.A(n, v, copy, 0, x);
                    n = copy;
                }
                else
                {
                    n = Buffers.Empty2;
                }
            }
            ReportProgress(n, x, archiveName, bytesProcessed);
        }

		/// <summary>
		/// Reports progress for a block of data of the given entry.
		/// </summary>
        public void WriteEntryBlock(int n, byte[] v, int x, int z)
        {
            string name;
            if (v != null && z > 0)
            {
                byte[] copy = new byte[z];
                Clock2.A(v, x, copy, 0, z);
                v = copy;
            }
            name = "";
            // An index outside the list reports an empty name.
            if (n >= 0 && n < O.Count)
            {
                name = ((TarEntry)O[n]).GetLinkName();
            }
            ReportProgress(v, z, name, bytesProcessed);
        }

		public string GetPassword()
		{
			return _password;
		}

		public void SetPassword(string value)
		{
			// Null is stored as "".
			_password = value == null ? "" : value;
		}

		public int GetThreadCount()
		{
			return _threadCount;
		}

		public void SetThreadCount(int value)
		{
			_threadCount = value;
		}

		public override void SetCompressionLevel(int value)
		{
			compressionLevel = value;
		}

		public override ObjectList2 GetEntries()
		{
			return O;
		}

		protected internal override void AddNewEntry()
		{
			// The list holds only UpdateEntry objects, which the casts elsewhere rely on.
			O.Add(new UpdateEntry());
		}

		public override void SetArchiveName(string value)
		{
			base.SetArchiveName(value);
			// A file name replaces any byte-array source.
			_exposedBytes = null;
		}

		/// <summary>
		/// Gets or sets the value of the specified setting.
		/// </summary>
		protected internal override string ProcessProperty(ArgumentReader n)
		{
			if (n.pa("EnableFilter"))
			{
				if (n.pM())
				{
					return IsFilterEnabled() + "";
				}
				SetFilterEnabled(n.pe());
			}
			else if (n.pa("writetoprogressevent"))
			{
				if (n.pM())
				{
					return IsStreamEnabled() + "";
				}
				SetStreamEnabled(n.pe());
			}
			else if (n.pa("EnableHeaderCompression"))
			{
				if (n.pM())
				{
					return GetCompressHeaders() + "";
				}
				SetCompressHeaders(n.pe());
			}
			else if (n.pa("EnableHeaderEncryption"))
			{
				if (n.pM())
				{
					return IsEncryptionEnabled() + "";
				}
				SetEncryptionEnabled(n.pe());
			}
			else if (n.pa("TempPath"))
			{
				if (n.pM())
				{
					return GetTempPath() ?? "";
				}
				SetTempPath(n.pc());
			}
			else if (n.pa("Files.CompressionLevel"))
			{
				// n.pb() serves as the entry index for both reading and setting.
				if (n.pM() && n.pb() < O.Count)
				{
					return ((TarEntry)O[n.pb()]).GetDeviceNumber() + "";
				}
				((TarEntry)O[n.pb()]).SetDeviceNumber(n.ph());
			}
			else if (n.pa("InheritPermissions"))
			{
				if (n.pM())
				{
					return _inheritPermissions + "";
				}
				_inheritPermissions = n.pe();
			}
			else if (n.pa("IsEncrypted"))
			{
				// Read-only; a set request does nothing and returns "".
				if (n.pM())
				{
					return HasEncryptedEntries() + "";
				}
			}
			else if (n.pa("BeginFileOnUpdate"))
			{
				if (n.pM())
				{
					return _beginFileOnUpdate + "";
				}
				_beginFileOnUpdate = n.pe();
			}
			else
			{
				return base.ProcessProperty(n);
			}
			// Each set request returns an empty string.
			return "";
		}

		protected internal override void OnEntryWritten(int i)
		{
		}

		/// <summary>
		/// Whether the archive contains encrypted entries.
		/// </summary>
		private bool HasEncryptedEntries(){
			// True at the first entry whose HasPaxHeader holds; an empty list gives false.
			for (int i=0; i<O.Count; i++){
				if (((UpdateEntry) O[i]).HasPaxHeader()){
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Filter setting
        /// </summary>
        private bool _useFilter = true;
        /// <summary>
        /// Header compression setting
        /// </summary>
        private bool _includeHeaders = true;
        /// <summary>
        /// Temporary folder
        /// </summary>
        private string _tempPath = "";
        private string _password = "";
        private bool _beginFileOnUpdate = true;

		/// <summary>
		/// ZipWriter Constructor.
		/// </summary>
        public ZipWriter(object n, object y) : base(y)
        {
            if (n is IZipEventSink)
                callbacks = (IZipEventSink)n;
        }

		private bool AutoRename(UpdateEntry entry)
        {
            UpdateEntry t;
			t = entry;
            bool dn = false;
            long decompressedSize = t.GetModifiedTime();
            int pp_sa = t.GetUserId();
            // Only entries without a data stream take attributes and modified time from the file
            // on disk; stream entries keep their own values and return false.
            if (t.ResolveDataStream() == null){  
                dn = this.Tf(((TarEntry)t).GetFileName());
                pp_sa = GetAttributes(new SchemaPath(((TarEntry)t).GetFileName()), dn);
                decompressedSize = DateTimeTicks.E(new SchemaPath(((TarEntry)t).GetFileName()).X());
            }
            t.SetUserId(pp_sa);
            t.SetModifiedTime(decompressedSize);
            // The result goes to the writer as decompressSizeNull in CompressEntry.
            return dn;
        }

		/// <summary>
		/// Updates the archive from all entries.
		/// </summary>
		public override void ClearEntries(){
			UpdateEntries(false, null);
		}
		
		/// <summary> Updates the archive from the entries matching a name. </summary>
		/// <param name="source"> Name criteria</param>
		public override void SaveArchiveAs(string source){
			UpdateEntries(true, source);
		}

        /// <summary>
        /// Writes the archive from the selected entries.
        /// </summary>
        public override void SaveArchive()
        {
			ZipStreamWriter out_p = null;
			try {
				// Nothing is written when PrepareExtraction returns false.
				if (!PrepareExtraction()) {
					return;
				}
				state = 2;
		    	WriterCallback otf = new WriterCallback(this);
		    	out_p = CreateWriter(otf);
		    	out_p.K();
		    	for (int dirEntryCounter=0; dirEntryCounter<O.Count; dirEntryCounter++) {
		    		// Only entries marked in guc are written; a cancel stops the rest.
		    		if ( guc[dirEntryCounter] && !cancelled ){
						CompressEntry(dirEntryCounter, out_p, otf);
		    		}
		    	}
		    	if (!cancelled){
					// Finishing happens only when not cancelled.
					out_p.u();
		    	}
				// The output is closed when it was opened here or when closeStreamAfterCompress is
				// set.
				if (outputStream == null || closeStreamAfterCompress) {
					out_p.S();
				}
			} catch (System.Exception ex) {
				try
				{
					if (outputStream == null || closeStreamAfterCompress) {
						if (out_p != null) {
							out_p.S();
						}
					}
				} catch (System.Exception) {
					// generally ignorable
				}
				state = 0;
				// IOException goes to RethrowError, ProtocolException passes through, and anything
				// else becomes error 700 naming the exception type.
				if (ex is System.IO.IOException)
					RethrowError(ex);
				else
				{
					if (ex is ProtocolException)
						throw ((ProtocolException) ex);
					else
					{
						string ex_class =  ex.GetType().Name;
						string ex_error = "Unknown exception type (" + ex_class + "): " + ProtocolException.K(ex);
						throw new ProtocolException(700, ex_error);
					}
				}
			}

			state = 0;

            // After a cancel the archive file gets v() and the writer is reset; errors there are
            // ignored.
            if (cancelled){
                try{                    
                    new SchemaPath(archiveName).v();
                }
                catch (System.Exception)
                {
					// generally ignorable
				}
				this.ResetWriter();
            }
        }

		/// <summary>
		/// Opens the archive and reads its central directory.
		/// </summary>
		public override void BeginWrite()
		{
			if (IsBusy()){
				Fail(125, "Component is busy.");
			}
			// Setting state 1 lets UpdateEntries skip its own BeginWrite call.
			state = 1;

			try
			{
				if (_otfMainDirectory != null)
				{
					// Drops the old directory and closes curFile so the source is read again.
					ReleaseDirectory();
				}
				
				_otfMainDirectory = new ZipDirectory();
				_otfMainDirectory.N(OpenArchive(), GetPassword());
				LoadEntries(_otfMainDirectory);
				FinishWrite();
			}
			catch (System.Exception ex)
			{
				// On failure the entry list is emptied and the state reset.
				O.Clear();
				ResetState();
				RethrowError(ex);
			}			
		}

		/// <summary>
		/// Prepares archive for update.
		/// </summary>
		protected internal override void PrepareStream()
		{
			if (_otfMainDirectory == null)
			{
				// With no directory, any cached source is closed before a fresh parse.
				if (curFile != null)
				{
					curFile.E();
					curFile = null;
				}
				_otfMainDirectory = new ZipDirectory();
				_otfMainDirectory.N(OpenArchive(), GetPassword());
			}
			else
			{
				// An existing directory is handed the source again instead of being parsed again.
				_otfMainDirectory.C(OpenArchive());
			}
		}

		/// <summary>
		/// Closes the archive stream.
		/// </summary>
		protected internal override void FinishWrite()
		{
			if (curFile != null)
			{
				// Moves to position 0 and closes; clearing curFile makes OpenArchive reopen next
				// time.
				curFile.d(0L);
				curFile.E();
				curFile = null;
			}
			_otfMainDirectory.C();
		}

		/// <summary>
		/// Closes streams.
		/// </summary>
		protected internal override void ReleaseResources()
		{
			if (_otfMainDirectory != null)
			{
				ReleaseDirectory();
			}
		}
   
		public override void ResetWriter()
		{
			base.ResetWriter();
            // Clears the password along with the base settings.
            SetPassword("");
		}

		/// <summary> Opens the existing archive for reading.
		/// </summary>
		public SeekableSource OpenArchive(){
			// Returns the cached source until FinishWrite, PrepareStream or ReleaseDirectory
			// clears it.
			if (curFile != null){
				return curFile;
			}

			try {
				if (archiveStream != null) {
                    curFile = new SeekableSource(archiveStream);
				} else if ((_exposedBytes == null) || (_exposedBytes.Length == 0)){
					if (archiveName.Equals("")) {
						Fail(119, "A valid archive filename must be specified.");
					}
			        curFile = new SeekableSource(archiveName, "r");						
				} else {
                    curFile = new SeekableSource(_exposedBytes);
				}
                curFile.d(0L);
			} catch (System.IO.IOException e) { 
				throw new ProtocolException(e);
			}
			return curFile;
		}

		public void SetFilterEnabled(bool value){
			_useFilter = value;
		}

		public bool IsFilterEnabled(){
			return _useFilter;
		}

		public bool GetCompressHeaders()
		{
			return _includeHeaders;
		}

		public void SetCompressHeaders(bool value)
		{
			_includeHeaders = value;
		}

		public bool IsEncryptionEnabled()
		{
			return _haveEncryption;
		}

		public void SetEncryptionEnabled(bool value)
		{
			_haveEncryption = value;
		}

		public string GetTempPath(){
			return _tempPath;
		}

		public void SetTempPath(string value){
			_tempPath = value;
		}

		/// <summary>
		/// Creates the writer for the output archive.
		/// </summary>
		public ZipStreamWriter CreateWriter(IWriterCallback otf)
		{
			// Prefers outputStream, then the archive file opened "rw", else a writer with no
			// target; the temp path goes to all three.
			SchemaPath file = archiveName.Equals("") ? null : new SchemaPath(archiveName);
			ZipStreamWriter writer = null;
			if (outputStream != null)
			{
				writer = new ZipStreamWriter(outputStream, otf, GetTempPath());
			}
			else if (file != null)
			{
				try
				{
					writer = new ZipStreamWriter(new FileStreamWriter(file, "rw"), otf, GetTempPath());
				}
				catch (System.IO.IOException e)
				{
					throw new ProtocolException(e);
				}
			}
			else
			{
				writer = new ZipStreamWriter(otf, GetTempPath());
			}
			return writer;
		}

		/// <summary>
		/// Opens the source file of an entry.
		/// </summary>
		public FileInputStream OpenEntryStream(int index)
		{
			UpdateEntry entry = (UpdateEntry)O[index];
			try
			{
				return new FileInputStream(((TarEntry)entry).GetFileName());
			}
			catch (System.IO.FileNotFoundException e)
			{
				// Only FileNotFoundException is wrapped here.
				throw new ProtocolException(e);
			}
		}

		/// <summary>
		/// Fills the entry list from the central directory.
		/// </summary>
		private void LoadEntries(ZipDirectory directory)
		{
			O.Clear();
			// Entry i mirrors directory header i; the list is cleared first.
			for (int count = directory.N(), i = 0; i < count; i++)
			{
				ZipEntryHeader header = directory.N(i);
				this.AddNewEntry();
				UpdateEntry entry = (UpdateEntry)O[i];
				// A zero timestamp leaves the entry's default time.
				if (header.w != 0L)
				{
					entry.SetModifiedTime(DateTimeTicks.E(header.w));
				}
				entry.SetLinkName(ToArchiveSeparators(header.s).Replace('\u00A0', '\u00E1'));
				entry.SetFileName(ToNativeSeparators(header.s).Replace('\u00A0', '\u00E1'));
				entry.SetDataOffset(header.Q);
				entry.SetDeclaredSize(header.M);
				entry.SetUserId(header.D);
				// Each entry keeps the password current at load time, so a later SetPassword does
				// not change loaded entries.
				entry.SetMagic(_password);
				entry.SetPaxHeader(header.t);
				entry.SetSize(header.H);
			}
		}

		/// <summary> Updates the ZIP archive </summary>
		/// <param name="f">Whether to use specific selection filter</param>
		/// <param name="sourceName">Specific Filename Selection criteria</param>
		private void UpdateEntries(bool f, string sourceName)
		{
			try {
                cancelled = false;
				if (IsBusy()) {
					Fail(125, "Component is busy.");
				}
				
				// BeginWrite is called only when state is not 1.
				if (state != 1) {
					BeginWrite();
				}

				PrepareStream();
				bytesProcessed = 0L;
				totalSize = 0L;

                EntrySelection otfdata = new EntrySelection(this);
			    Histogram toSkip = new Histogram();
				if (f){
					for (int i = 0; i < O.Count; i++) {
                        UpdateEntry ent = ((UpdateEntry) O[i]);
						// A match needs the name to fit sourceName and not fit gud.
						bool match = (this.i(ent.GetLinkName(), sourceName, false) && !this.i(ent.GetLinkName(), gud, false));
	                    otfdata.ex(i, match);
						// Selected entries of size 0 go on the skip list.
						if(match && ent.GetEffectiveSize() == 0)
						{
							toSkip.g((object)i);	
						}
					}
				}
				else
				{
					otfdata.R();
					for (int i = 0; i < O.Count; i++)
					{
						if(((UpdateEntry) O[i]).GetEffectiveSize() == 0)
						{
							toSkip.g((object)i);	
						}
					}
				}

				if (w != 0) {
                    for (int i = 0; i < O.Count; i++) {
						// Entries whose user id shares any bit with w are deselected.
						if((((UpdateEntry) O[i]).GetUserId() & w) != 0){
							otfdata.ex(i, false);
						}					
                    }
                }

                otfdata.S();
				try
				{
					if (!toSkip.o())
					{
						int skipLen = toSkip.X();
						for (int j = 0; j != skipLen; j++)
						{
							if (!(cancelled))
							{
								// When base.d() holds, entries with bit 16 in their user id are
								// not passed on.
								if (!(base.d()) || ((((UpdateEntry)O[toSkip.g(j)]).GetUserId() & 16) != 16))
								{
                                    _otfMainDirectory.C((IEntrySelection) otfdata,toSkip.g(j));
								}
							}
						} 
                    }
					
					_otfMainDirectory.N((IEntrySelection) otfdata, GetTempPath(), OpenArchive());
				} 
				catch(UpdateAbortedException){}
				FinishWrite();				
			} catch (System.Exception ex) {
				// On any other failure the entry list is emptied before rethrowing.
				O.Clear();
				ResetState();				
				RethrowError(ex);
			}
        }

		/// <summary>
		/// Compresses one entry into the archive.
		/// </summary>
        private void CompressEntry(int a, ZipStreamWriter b, IWriterCallback c){
            UpdateEntry e = (UpdateEntry) O[a];
            bool decompressSizeNull = AutoRename(e);

            // The skip flag starts from S's result; a false Z check forces a skip and reports
            // error 136, and RequestEntryDecision may still change it.
            bool[] f = new bool[]{ S(((TarEntry)e).GetFileName(), a)};
			if(!Z(a))
			{
				f[0] = true;
				ConfirmError("File has relative path outside the root folder.", 136, a, ((TarEntry) O[a]).GetLinkName(), true);
			}

			RequestEntryDecision(a, f);

			if ( f[0] )
            {
				return;
            }

			try {
				ZipEntryHeader res = b.i(c, decompressSizeNull, a, e.GetLinkName(), e.GetUserId(), e.ResolveDataStream(), e.GetEffectiveSize(), e.GetModifiedTime());

				// Entry sizes, offset and header flag are updated from the written header only
				// when not cancelled.
				if (!cancelled)
				{
					e.SetSize(res.H);
					e.SetDataOffset(res.Q);
					e.SetDeclaredSize(res.M);
					e.SetPaxHeader(res.t);
					NotifyEntryStarted(a);
				}
			}
			catch(UpdateAbortedException){}			
		}

		/// <summary>
		/// Drops the central directory and closes the archive stream.
		/// </summary>
        private void ReleaseDirectory(){
            // Clearing the directory makes PrepareStream parse the archive again.
            _otfMainDirectory = null;
			if (curFile != null)
			{
				curFile.E();
				curFile = null;
			}
        }                
    }
}
