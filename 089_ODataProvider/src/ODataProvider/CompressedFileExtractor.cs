/*
 * Extracts the one file held in a compressed source, which is an open archive stream, an archive
 * file name or an in-memory byte array, tried in that order. Prepare reads the header once through
 * a lazily opened passthrough stream, fills the comment, stored name and output path, and sets
 * _getDecompressedSize so later calls skip that work. GetTotalSize then writes the data out, or in
 * operation mode 1 hands the whole source to LzwDecoder through DecompressOTF. SetArchiveName and
 * ReleaseResources close and drop the stream so the next call opens it again.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Extracts the single file held in a compressed archive file, stream or byte array.
	/// </summary>
	/// <remarks> In operation mode 1 the archive is decoded with the LZW decoder
	/// (Unix compress, .Z); otherwise a decompressing stream is used.</remarks>
	internal sealed class CompressedFileExtractor : ArchiveProcessor, IBlockWriter2
	{
        /// <summary>
        /// Counts finished extractions since the stream was opened; fixTarFile resets it to 0 and
        /// GetExtractedName uses it as a name suffix.
        /// </summary>
        private int _totalFiles;
        /// <summary>
        /// True once Prepare has handled the current source; it gates Prepare and tells
        /// IsStreamEnabled to ask the open stream for the size.
        /// </summary>
        private bool _getDecompressedSize;
        /// <summary>
        /// Null means no stream is open; only fixTarFile creates it.
        /// </summary>
        private IPassthroughStream _outputTar;
        /// <summary>
        /// Only 0 or 1 can be stored; 1 selects the LZW path in GetTotalSize and Prepare.
        /// </summary>
        private int _outputType;
        /// <summary>
        /// In-memory source, used only when there is no archive stream and no archive name;
        /// SetArchiveName sets it to null.
        /// </summary>
        private byte[] _exposedBytes = Buffers.Empty2;
        /// <summary>
        /// When on, Prepare replaces a header name that StringHelper.ia accepts with
        /// GetSuggestedName.
        /// </summary>
        private bool _suggestName;
        private long _decompSize;
        /// <summary>
        /// Ends with a separator unless empty, so callers join it to a file name by plain
        /// concatenation.
        /// </summary>
        protected internal string OutputFolder = "";
        private string _headerComment = "";
        /// <summary>
        /// Stored file name in archive separators, from the header or from SetOutputFileName.
        /// </summary>
        private string _name = "";
        /// <summary>
        /// Output file path in native separators; this is what GetHashAlgorithm returns.
        /// </summary>
        private string _headerFileName = "";

        /// <summary>
		/// CompressedFileExtractor Constructor.
		/// </summary>
        public CompressedFileExtractor(object n, object v) : base(v)
        {
            // Callbacks change only when the first argument implements IGzipEventSink.
            if (n is IGzipEventSink)
                callbacks = (IGzipEventSink)n;
        }

		/// <summary>
		/// Reports progress for a block of data.
		/// </summary>
        public void WriteBlock(byte[] buffer, int offset, int count)
        {
			// At offset 0 the buffer is passed as is, with count telling how many bytes are valid;
			// otherwise StringHelper.FD produces the block from the offset.
			byte[] block = offset != 0 ? StringHelper.FD(buffer, offset, count) : buffer;
			ReportProgress(block, count, archiveName, bytesProcessed);
        }
        
        /// <summary>
        /// Sets the name of the extracted file.
		/// </summary>
        public void SetOutputFileName(string value)
		{
			if (IsBusy()){
				Fail(125, "Component is busy.");
			}
            // Refused while IsBusy is true.
            _name = ToArchiveSeparators(value);
        }

		/// <summary>
		/// Gets the path of the extracted file.
		/// </summary>
        public new string GetHashAlgorithm()
        {
            // Holds the path set by Prepare or SetOutputPath.
            return _headerFileName;
        }

		/// <summary>
		/// Sets the path of the extracted file.
		/// </summary>
        public void SetOutputPath(string value)
        {
            // Busy here means state 2 only, unlike the IsBusy check in SetOutputFileName.
            if (state == 2){
                Fail(125, "Component is busy.");
            }
            _headerFileName = base.ToNativeSeparators(value);
        }

		/// <summary> Gets the original file size of the compressed archive. </summary>
		/// <returns> The decompressed size, or -1 if it cannot be determined. </returns>
        public new long IsStreamEnabled()
        {
			// Falls back to a SchemaPath on the output path, returning its m() when N() holds and
			// -1 otherwise.
			if (_getDecompressedSize && _outputTar != null){
				return _outputTar.B();
			}
			SchemaPath t = new SchemaPath(GetHashAlgorithm());
			if (t.N())
			{
				return t.m();
			}
			return -1;
        }

		/// <summary>
		/// Sets the operation mode (0 or 1).
		/// </summary>
        public void SetOperationMode(int value)
        {
			// Any other value is ignored and the mode stays as it was.
			if (value == 0 || value == 1){
				_outputType = value;
			}
        }

		/// <summary>
		/// Opens the decompressing stream on the archive source if not yet open.
		/// </summary>
		private void fixTarFile()
        {
            // Opens only once; with no stream, no name and no bytes the field stays null and
            // IsWriteToFile returns false.
            if (_outputTar == null){
                try {
                    if (archiveStream != null){
						_outputTar = new IPassthroughStream(archiveStream);
						// Passes closeStreamAfterExtract on, so a caller's stream is closed only
						// if asked.
						_outputTar.m(closeStreamAfterExtract);
                    } else if (archiveName.Length > 0) {
						_outputTar = new IPassthroughStream(new FileInputStream(archiveName));
                    } else if ((_exposedBytes != null) && (_exposedBytes.Length != 0)) {
						_outputTar = new IPassthroughStream(new ByteArrayStream(_exposedBytes));
					}
                } catch (System.IO.IOException ex) {
					// Closes the half-built stream before wrapping the original error.
					try {
						if (_outputTar != null)
						{
							_outputTar.hV();
						}
					}
					catch (System.IO.IOException)
					{
						// generally ignorable
					}
				    throw new ProtocolException(ex);
				}
				// A new stream resets the counter and clears the flag, so Prepare reads the new
				// header.
				_totalFiles = 0;
				_getDecompressedSize = false;
            }
        }

		/// <summary>
		/// Finds if the archive can be decompressed.
		/// </summary>
		/// <returns>True on success, false otherwise.</returns>
        public new bool IsWriteToFile()
        {
            try{
                // Open errors are swallowed here; a null stream then yields false.
                fixTarFile();
            }catch(ProtocolException){}
            
            if (_outputTar == null || _outputTar.A()){
                return false;
            }
            return _outputTar.g();
        }

		/// <summary>
		/// Gets or sets the value of the specified setting.
		/// </summary>
		protected internal override string ProcessProperty(ArgumentReader n)
		{
			if (n.pa("writetoprogressevent"))
			{
				if (n.pM())
				{
					// The base call is needed because this class's IsStreamEnabled hides it and
					// returns the decompressed size.
					return base.IsStreamEnabled() + "";
				}
				SetStreamEnabled(n.pe());
			}
			else if (n.pa("FileComment"))
			{
                if (n.pM())
                {
                    return _headerComment;
                }
                _headerComment = n.pc();
			}
			else if (n.pa("FileDecompressedSize") && n.pM())
            {
                // Read-only: a set request fails this test and goes to base.ProcessProperty.
                return IsStreamEnabled().ToString();
			}
			else if (n.pa("SuggestCompressedName"))
			{
				if (n.pM())
				{
					return _suggestName + "";
				}
				_suggestName = n.pe();
			}
			else
			{
				return base.ProcessProperty(n);
			}
			// Each set request returns an empty string.
			return "";
		}

		/// <summary>
		/// Changes the active archive.
		/// </summary>
		public override void SetArchiveName(string nfile)
		{
			base.SetArchiveName(nfile);
			// A file name replaces any byte-array source, and the cleared flag makes Prepare run
			// again.
			_exposedBytes = null;
			_getDecompressedSize = false;

			if (_outputTar != null)
			{
				try
				{
					_outputTar.hV();
				}
				catch (System.IO.IOException e)
				{
					throw new ProtocolException(e);
				}
				finally
				{
					// Cleared even when closing fails, so fixTarFile opens the new archive.
					_outputTar = null;
				}
			}
		}

		/// <summary>
		/// Sets the folder the file is extracted to.
		/// </summary>
		public new void ToNativeSeparators(string value)
		{
			OutputFolder = base.ToNativeSeparators(value);

			// The trailing-separator test runs on the raw value; an empty value leaves the folder
			// empty.
			if (!value.Equals("") && !EndsWithSeparator(value)){
				OutputFolder += ArchiveProcessor.directorySeparator.ToString();
			}
		}

		/// <summary>
		/// Tests if the path contains a trailing "/" or "\" character to indicate a directory reference.
		/// </summary>
		/// <param name="path">The path to test.</param>
		/// <returns>
		/// True if the path has a trailing separator character.
		/// </returns>
		protected internal bool EndsWithSeparator(string path)
		{
			if (path.Length == 0)
			{
				// An empty path has no trailing separator.
				return false;
			}
            char c = path[path.Length - 1];
			return ((c == '/') || (c == '\\'));
		}

		/// <summary>
		/// Extracts the archive.
		/// </summary>
        public new void GetTotalSize(){
			// Cleared first so a cancel from an earlier run does not stop this one.
			cancelled = false;
			if (IsBusy()){
				Fail(125, "Component is busy.");
			}
            if ((archiveStream == null) && (archiveName.Equals(""))){				
                if ((_exposedBytes == null) || (_exposedBytes.Length == 0)){
					Fail(119, "A valid archive stream or filename must be specified.");
                }
            }

			// Mode 1 skips the stream-based steps below; DecompressOTF opens and closes its own
			// streams.
			if (_outputType == 1){
				DecompressOTF(); return;
			}

			try{
				bytesProcessed = 0L;
				totalSize = new SchemaPath(archiveName).m();
				fixTarFile();
				// The header is read before state is set to 3.
				Prepare();
				state = 3;

                // One-element array lets RequestEntryDecision set the skip flag; when set,
                // extractTo only reads through the data and reports progress.
                bool[] fileExists = new bool[1];

				RequestEntryDecision(_totalFiles, fileExists);

				if (fileExists[0])
					extractTo(_outputTar, 0);
				else{					
					if (!OutputFolder.Equals("")){						
						new SchemaPath(OutputFolder).uN();
					}
					string path = OutputFolder.Length > 0 ? OutputFolder + _headerFileName : _headerFileName;
					// When CopyEntryData returns false, the data is still drained through
					// extractTo.
					if (!CopyEntryData(path, _name, _outputTar, _outputTar.y(), 0, false, null))
						extractTo(_outputTar, 0);
				}

				// A cancelled run leaves the counter unchanged and sends no entry event.
				if (!cancelled){
					_outputTar.kJ();
					_outputTar.P();

					// Post-increment: the event gets the current index, then the counter moves on,
					// so GetExtractedName adds a ".N" suffix next time.
					NotifyEntryStarted(_totalFiles++);
					JL(0);
				}
                state = 1;

				// Clearing the flag makes the next call read the header again.
				_getDecompressedSize = false;
			}catch (System.Exception ex){
				try
				{
					if (_outputTar != null)
					{
						_outputTar.hV();
					}
				}
				catch (System.Exception)
				{
					// generally ignorable
				}
				// Dropped after any failure so the next call reopens the source.
				_outputTar = null;
				
				RethrowError(ex);
			}
			finally{
				// State ends at 0 on both success and failure.
				state = 0;
			}
        }

		/// <summary>
		/// Reads the source through to the end, reporting progress.
		/// </summary>
		private void extractTo(ByteSink source, int entryNum){
			byte[] data = new byte[ArchiveProcessor.bufferSize];
			// Stops when a read returns 0 or less, or on cancellation; bytesProcessed is taken
			// from the stream after each read.
			while (source.rJ(data, 0, data.Length) > 0 && !cancelled)
			{
                bytesProcessed = ((IPassthroughStream)source).xw();
				JL(0);
			}
		}

		/// <summary>
		/// Reads the archive header and determines the name of the extracted file.
		/// </summary>
		public void Prepare()
        {
			if (IsBusy()){
				Fail(125, "Component is busy.");
			}
            if ((archiveStream == null) && (archiveName.Equals(""))){				
                if ((_exposedBytes == null) || (_exposedBytes.Length == 0)){
					Fail(119, "A valid archive filename must be specified.");
                }
            }
			try
			{
                // Runs once per opened source.
                if (!_getDecompressedSize)
                {
                    // Mode 1 reads no header; the name comes from the archive name: "data.Z" gives
                    // "data", "data.bin" gives "data.bin.uncompressed", and a bytes-only source
                    // gives "temp.uncompressed".
                    if (_outputType == 1)
                    {
                        String name = "";
                        if (archiveName.Equals("")) {
                            if (_exposedBytes == null || _exposedBytes.Length == 0)
                            {
                                // A stream-only source in mode 1 returns here with the names and
                                // the flag unchanged.
                                return;
                            }
                            name = "temp.uncompressed";
                        }
                        else
                        {
                            name = GetFileNamePart(archiveName);
                            // Ordinal and case-sensitive, so "data.z" is not stripped.
                            if (name.EndsWith(".Z", System.StringComparison.Ordinal))
                            {
                                // Only the last suffix goes: "a.Z.Z" becomes "a.Z".
                                name = StringHelper.Mc(name, 0, name.LastIndexOf(".Z", System.StringComparison.Ordinal));
                            }
                            else
                            {
                                name += ".uncompressed";
                            }
                        }
                        _name = name;
                        _headerFileName = name;
                        _getDecompressedSize = true;
                        return;
                    }
                    fixTarFile();
                    // When IsWriteToFile is false the names stay as they were, but the flag is
                    // still set.
                    if (IsWriteToFile())
                    {
                        // The encoding name goes to the stream before the comment and name are
                        // taken from it.
                        _outputTar.m(encodingName);
                        _outputTar.X();
                        _headerComment = _outputTar.W();
                        _name = _outputTar.i();

                        if (StringHelper.ia(_name) && _suggestName){
                            _name = GetSuggestedName();
                        }

                        // GetExtractedName relies on _name as set above.
                        _headerFileName = GetExtractedName();
                        _decompSize = _outputTar.y();
                    }
                    _getDecompressedSize = true;
                } 
			}
			catch (System.IO.IOException ex)
			{
				try
				{
					if (_outputTar != null)
					{
						_outputTar.hV();
					}
				}
				catch (System.IO.IOException)
				{
					// generally ignorable
				}
				_outputTar = null;
				throw new ProtocolException(ex);
			}
        }
		
		/// <summary>
		/// Order: existing output path, then the archive name without ".gz", then the archive name
		/// plus ".zipped"; only GetFileNamePart's result is kept. "a.gz" has length 4, fails the
		/// &gt;4 test and gives "a.gz.zipped".
		/// </summary>
		private string GetSuggestedName(){
			String newname = archiveName + ".zipped";
            if (!_headerFileName.Equals("")){
                newname = _headerFileName;                
            } else if (archiveName.Length > 4 && archiveName.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".gz",System.StringComparison.Ordinal)){
                newname = StringHelper.Mc(archiveName,0,(archiveName.Length-3));
            }

			return GetFileNamePart(newname);
        }

        private string GetExtractedName()
        {
            // With no stored name, "data.gz" gives "data" when _totalFiles is 0 and "data.2" when
            // it is 2; other names give for example "x.bin.0.unzipped".
            String newfilename = archiveName + "." + _totalFiles + ".unzipped";            
            
            if (!_name.Equals("")){
                newfilename = _name;
            } else if (archiveName.Length > 4 && archiveName.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".gz",System.StringComparison.Ordinal)){
                newfilename = StringHelper.Mc(archiveName,0,(archiveName.Length-3)) + (_totalFiles > 0 ? ("." + _totalFiles):"");
            }

            newfilename = GetFileNamePart(newfilename);
            return newfilename;
        }

		/// <summary>
		/// Decodes an LZW (.Z) archive into the output file.
		/// </summary>
		private void DecompressOTF()
        {
			if (IsBusy()){
				Fail(125, "Component is busy.");
			}
            if ((archiveStream == null) && archiveName.Equals("")){				
                if ((_exposedBytes == null) || (_exposedBytes.Length == 0)){
					Fail(119, "A valid archive filename must be specified.");
                }
            }

            // Prepare runs unless state is already 1.
            if (state != 1)
            {
				Prepare();
            }
            
			ByteSink bab = null;
			ByteSink writableFile = null;
            // Only a caller's stream obeys closeStreamAfterExtract; streams opened here are always
            // closed.
            bool fullClose = true;
			try
			{
                if (archiveStream != null)
                {
                    bab = archiveStream;
                    fullClose = closeStreamAfterExtract;
                }
                else if (!archiveName.Equals(""))
                {
                    bab = new FileInputStream(archiveName);
                }
                else {
                    bab = new ByteArrayStream(_exposedBytes);
                }

				// OutputFolder already ends with a separator, so plain concatenation forms the
				// path.
				writableFile = new FileOutputStream(OutputFolder + _headerFileName);
			}
			catch (System.IO.IOException)
			{
				// Any IOException, including failure to create the output file, is reported as
				// error 119.
				throw new ProtocolException(119, "Archive file " + archiveName + " was not found.");
			}
			try
			{
                try
                {
					totalSize = bab.hO();
                }
                catch (System.Exception)
                {
					// A source that cannot report its length gives a total size of 0.
					totalSize = 0L;
                }
				
				LzwDecoder.Decode(bab, writableFile, callbacks, totalSize);
			}
			catch (System.IO.IOException ex)
			{
				throw new ProtocolException(ex);
			}
			finally
			{
				try
				{
					if (fullClose && bab != null)
					{
						bab.hV();
					}

					if (writableFile != null)
					{
						writableFile.hV();
					}
				}
				catch (System.IO.IOException)
				{
					// generally ignorable
				}
			}
		}

		/// <summary>
		/// Close Archive.
		/// </summary>
		protected internal override void ReleaseResources()
		{
			// The field is cleared even when closing throws.
			if (_outputTar != null)
			{
				try
				{
					_outputTar.hV();
				}
				catch (System.Exception e)
				{
					throw new ProtocolException(e);
				}
				finally
				{
					_outputTar = null;
				}
			}
		}
	}
}
