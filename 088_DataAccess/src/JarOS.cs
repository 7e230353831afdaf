/*
 * Archive writers and helpers built on the shared component base. JarOutputStream makes sure a
 * META-INF/ directory entry and a manifest entry exist, writes those two itself on the first pass,
 * and hands other entries to its base writer. ZipArchiveWriter opens an existing archive through a
 * ZipDirectory and loads its entries. It then either rewrites the selected entries with
 * SaveEntries or streams every included entry through a ZipStreamWriter in WriteArchive. Its
 * source stream is opened lazily and closed by FinishWriter or ReleaseDirectory. Pbkdf2KeyDeriver
 * derives key bytes with HMAC-SHA1, and CompressedStream holds options and stream bookkeeping.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataAccess
{
    /// <summary>
    /// EnsureManifestEntries sets writeMetaInfDirectory and writeDefaultManifest. WriteEntry clears
    /// each one the first time it writes the matching entry, so each special header is written at
    /// most once per EnsureManifestEntries call.
    /// </summary>
    internal sealed class JarOutputStream : ZipComponentWriter
    {
        private byte[] jarMagic;
        private bool writeMetaInfDirectory;
        private bool writeDefaultManifest;

        /// <summary>
        /// Extra-field bytes attached only to the META-INF/ directory header in WriteEntry.
        /// </summary>
        private void InitJarMagic()
        {
            jarMagic = new byte[4];
            jarMagic[0] = 254;
            jarMagic[1] = 202;
            jarMagic[2] = 0;
            jarMagic[3] = 0;
        }

        /// <summary>
        /// EnsureManifestEntries copies this into the manifest entry's decompressed name, and
        /// ProcessEntry passes it as the text to WriteTextEntry. Empty means no custom manifest.
        /// </summary>
        private string manifestText = "";

        /// <summary>
        /// The encoding is set to UTF-8 here and again on Reset. Events go to the JAR sink only
        /// when the object implements IJarEventSink.
        /// </summary>
        public JarOutputStream(object events, object owner) : base(events, owner)
        {
            InitJarMagic();
            SetEncoding("UTF-8");
            if (events is IJarEventSink)
            {
                eventSink = (IJarEventSink)events;
            }
        }

        private byte[] GetDefaultManifest()
        {
            return StringUtil2.GetBytes("Manifest-Version: 1.0\n\n");
        }

        public string GetManifestText()
        {
            return manifestText;
        }

        /// <summary>
        /// Rejected while state is 2; the value is normalized like an entry name.
        /// </summary>
        public void SetManifestText(string value)
        {
            if (state == 2)
            {
                Fail(125, "Component is busy.");
            }

            manifestText = NormalizeName(value);
        }

        protected internal override void AddNewEntry()
        {
            entries.Add(new JarEntry());
        }

        /// <summary>
        /// Scans the entries for the directory and the manifest, comparing upper-cased names with
        /// or without a leading '/', and stops once both are found.
        /// </summary>
        public override void EnsureManifestEntries()
        {
            if (IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            int metaInfIndex = -1;
            int manifestIndex = -1;
            for (int i = 0; i < entries.Count && (metaInfIndex == -1 || manifestIndex == -1); i++)
            {
                string name = ((JarEntry)entries[i]).GetCompressedName();
                if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/"))
                {
                    metaInfIndex = i;
                }
                else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/"))
                {
                    metaInfIndex = i;
                }
                else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF"))
                {
                    manifestIndex = i;
                }
            }

            // A missing manifest is inserted at position 0 with empty input data and attribute
            // value 32. Its decompressed name is manifestText, which may be empty.
            if (manifestIndex == -1)
            {
                entries.Insert(0, new JarEntry());
                ((JarEntry)entries[0]).SetCompressedName("META-INF/MANIFEST.MF");
                ((JarEntry)entries[0]).SetDecompressedName(manifestText);
                ((JarEntry)entries[0]).SetAttributes(32);
                ((JarEntry)entries[0]).SetInputData("");
                manifestIndex = 0;
            }

            // A missing directory is also inserted at 0, ahead of the manifest. This pushes the
            // manifest down one place, hence the increment; when both are added, the list starts
            // with META-INF/ then META-INF/MANIFEST.MF.
            if (metaInfIndex == -1)
            {
                entries.Insert(0, new JarEntry());
                ((JarEntry)entries[0]).SetCompressedName("META-INF/");
                ((JarEntry)entries[0]).SetDecompressedName("");
                ((JarEntry)entries[0]).SetAttributes(16);
                ((JarEntry)entries[0]).SetInputData("");
                manifestIndex++;
            }

            // An existing manifest entry also takes a non-empty manifestText as its decompressed
            // name.
            if (!manifestText.Equals(""))
            {
                ((JarEntry)entries[manifestIndex]).SetDecompressedName(manifestText);
            }

            // The directory header is always written by WriteEntry. The default manifest body is
            // used only when the manifest entry's decompressed name is empty.
            writeMetaInfDirectory = true;
            writeDefaultManifest = ((JarEntry)entries[manifestIndex]).GetDecompressedName().Equals("");
            base.EnsureManifestEntries();
        }

        /// <summary>
        /// Reloads entries through the base, then takes manifestText from the first manifest
        /// entry's decompressed name, or leaves it empty when there is none.
        /// </summary>
        public override void ReadManifest()
        {
            base.ReadManifest();
            manifestText = "";
            for (int i = 0; i < entries.Count; i++)
            {
                string name = ((JarEntry)entries[i]).GetCompressedName().ToUpper(CultureInfo.InvariantCulture);
                if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF"))
                {
                    manifestText = ((JarEntry)entries[i]).GetDecompressedName();
                    return;
                }
            }
        }

        /// <summary>
        /// Only the exact upper-cased names 'META-INF/' and 'META-INF/MANIFEST.MF' are handled
        /// here; the variant with a leading '/' goes to the base writer. The begin-file event gets
        /// a fresh skip array whose value is not read, so these entries cannot be skipped.
        /// </summary>
        protected internal override void WriteEntry(int index, IChannelProxy output)
        {
            string name = ((JarEntry)entries[index]).GetCompressedName().ToUpper(CultureInfo.InvariantCulture);
            if (writeMetaInfDirectory && name.Equals("META-INF/"))
            {
                RaiseBeginFile(index, new bool[1]);
                writeMetaInfDirectory = false;
                // The directory header gets extra field jarMagic, method 8, the current time and
                // external attribute value 16, with no data between PutNextEntry and CloseEntry.
                ChannelHandle directoryHeader = new ChannelHandle("META-INF/");
                directoryHeader.SetExtraField(jarMagic);
                directoryHeader.SetMethod(8);
                directoryHeader.SetCurrentTime();
                directoryHeader.SetExternalAttributes(16);
                output.PutNextEntry(directoryHeader);
                output.CloseEntry();
                RaiseEndFile(index);
                return;
            }

            if (writeDefaultManifest && name.Equals("META-INF/MANIFEST.MF"))
            {
                RaiseBeginFile(index, new bool[1]);
                writeDefaultManifest = false;
                ChannelHandle manifestHeader = new ChannelHandle("META-INF/MANIFEST.MF");
                manifestHeader.SetMethod(8);
                manifestHeader.SetCurrentTime();
                output.PutNextEntry(manifestHeader);
                // The fixed manifest from GetDefaultManifest becomes the entry body.
                byte[] manifest = GetDefaultManifest();
                output.Write(manifest, 0, manifest.Length);
                output.CloseEntry();
                RaiseEndFile(index);
                return;
            }

            base.WriteEntry(index, output);
        }

        /// <summary>
        /// A manifest entry with non-empty manifestText, when not cancelled, is written from that
        /// text through WriteTextEntry with the entry's name, file length, index and timestamp. An
        /// IOException goes to HandleError, and the base processing is skipped in both cases. All
        /// other entries use the base.
        /// </summary>
        protected internal override void ProcessEntry(int index)
        {
            string name = ((JarEntry)entries[index]).GetCompressedName().ToUpper(CultureInfo.InvariantCulture);
            if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF"))
            {
                if (!manifestText.Equals("") && !cancelled)
                {
                    try
                    {
                        string path = ((JarEntry)entries[index]).GetDecompressedName();
                        WriteTextEntry(path, manifestText, entryInfo.GetName(index), entryInfo.GetFile(index).GetLength(), index, ((JarEntry)entries[index]).GetTimestamp());
                    }
                    catch (IOException ex)
                    {
                        HandleError(ex);
                    }

                    return;
                }
            }

            base.ProcessEntry(index);
        }

        /// <summary>
        /// Clears manifestText through SetManifestText, so Reset also fails while state is 2, and
        /// then restores UTF-8.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SetManifestText("");
            SetEncoding("UTF-8");
        }
    }

    internal sealed class JarEntry : ArchiveEntry
    {
    }

    /// <summary>
    /// Follows the PBKDF2 block construction with HMAC-SHA1: each 20-byte block is the XOR of
    /// iterationCount chained MACs keyed with the password. The parameterless constructor leaves
    /// password, salt and count at their defaults.
    /// </summary>
    internal sealed class Pbkdf2KeyDeriver
    {
        internal byte[] password;
        internal byte[] salt;
        internal int iterationCount;

        public Pbkdf2KeyDeriver()
        {
        }

        public Pbkdf2KeyDeriver(byte[] password, byte[] salt, int iterationCount)
        {
            this.password = password;
            this.salt = salt;
            this.iterationCount = iterationCount;
        }

        private byte[] Hmac(byte[] key, byte[] data)
        {
            return CryptoFactory.ComputeMac("hmacsha1", key, data);
        }

        /// <summary>
        /// The block input is the salt followed by a four-byte block number in which only the last
        /// byte is written, so block numbers up to 255 are encoded in full. Round 1 MACs that
        /// input, each later round MACs the previous MAC, and every MAC is XORed into the 20-byte
        /// result.
        /// </summary>
        private byte[] ComputeBlock(byte[] key, byte[] saltBytes, int blockIndex)
        {
            byte[] input = new byte[saltBytes.Length + 4];
            ArrayUtil.Copy(saltBytes, 0, input, 0, saltBytes.Length);
            input[saltBytes.Length + 3] = (byte)blockIndex;
            byte[] block = input;
            byte[] result = new byte[20];
            for (int round = 1; round <= iterationCount; round++)
            {
                block = Hmac(key, block);
                for (int k = 0; k < block.Length; k++)
                {
                    result[k] ^= block[k];
                }
            }

            return result;
        }

        /// <summary>
        /// Computes ceil(length / 20) blocks, numbered from 1, and copies each into place, cutting
        /// the last one to fit. For length 32: 2 blocks with padding 8, so 20 bytes come from block
        /// 1 and 12 from block 2. Length 0 gives an empty result after still computing one block.
        /// </summary>
        public byte[] DeriveBytes(int length)
        {
            int hashLength = 20;
            int blockCount = 1 + (length - 1) / hashLength;
            int padding = hashLength * blockCount - length;
            int lastBlockLength = hashLength - padding;
            byte[] result = new byte[length];
            for (int j = 0; j < blockCount; j++)
            {
                byte[] block = ComputeBlock(password, salt, j + 1);
                int count = hashLength;
                if (j + 1 == blockCount)
                {
                    count = lastBlockLength;
                }

                ArrayUtil.Copy(block, 0, result, 20 * j, count);
            }

            return result;
        }
    }

    /// <summary>
    /// Keeps a ZipDirectory for the archive being updated and a cached SeekableSource over the
    /// archive input. OpenStream creates the source on demand, and FinishWriter and
    /// ReleaseDirectory close it, so each pass reopens it.
    /// </summary>
    internal sealed class ZipArchiveWriter : ZipComponent, CompressionOptions2
    {
        private bool headerEncryption;
        private byte[] archiveBytes;
        private int archiveFlags;
        private SeekableSource source;
        private ZipDirectory directory;
        private bool inheritPermissions;

        /// <summary>
        /// Copies count bytes from offset into a new array before raising the data event, so the
        /// handler does not get the caller's buffer. A zero or negative count sends the shared
        /// empty array, and a null buffer is passed on as null.
        /// </summary>
        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            if (buffer != null)
            {
                if (count > 0)
                {
                    byte[] copy = new byte[count];
                    ArrayUtil.Copy(buffer, offset, copy, 0, count);
                    buffer = copy;
                }
                else
                {
                    buffer = EmptyBytes.Value;
                }
            }

            RaiseData(buffer, count, archivePath, bytesProcessed);
        }

        /// <summary>
        /// Copies the same way as WriteBuffer, but tags the data with the compressed name of the
        /// entry at index, or with an empty name when the index is out of range.
        /// </summary>
        public void WriteChunk(int index, byte[] buffer, int offset, int count)
        {
            string name;
            if (buffer != null && count > 0)
            {
                byte[] copy = new byte[count];
                ArrayUtil.Copy(buffer, offset, copy, 0, count);
                buffer = copy;
            }

            name = "";
            if (index >= 0 && index < entries.Count)
            {
                name = ((ArchiveEntry)entries[index]).GetCompressedName();
            }

            RaiseData(buffer, count, name, bytesProcessed);
        }

        public string GetArchiveName()
        {
            return archiveName;
        }

        public void SetArchiveName(string value)
        {
            archiveName = value == null ? "" : value;
        }

        public int GetArchiveFlags()
        {
            return archiveFlags;
        }

        public void SetArchiveFlags(int value)
        {
            archiveFlags = value;
        }

        public override void SetDefaultLevel(int value)
        {
            defaultLevel = value;
        }

        public override ObjectList3 GetEntries()
        {
            return entries;
        }

        protected internal override void AddEntry()
        {
            entries.Add(new ZipEntry());
        }

        public override void CloseStream(string value)
        {
            base.CloseStream(value);
            archiveBytes = null;
        }

        /// <summary>
        /// Queries return the current value as a string; sets return an empty string, and unknown
        /// names go to the base handler. IsEncrypted reports whether any entry is encrypted, and a
        /// set request for it is accepted and has no effect. Files.CompressionLevel uses the
        /// request index to pick the entry.
        /// </summary>
        protected internal override string HandleOption(SettingRequest request)
        {
            if (request.Matches("EnableFilter"))
            {
                if (request.IsQuery())
                {
                    return GetEnableFilter().ToString();
                }

                SetEnableFilter(request.BoolValue());
            }
            else if (request.Matches("writetoprogressevent"))
            {
                if (request.IsQuery())
                {
                    return GetWriteToProgressEvent().ToString();
                }

                SetWriteToProgressEvent(request.BoolValue());
            }
            else if (request.Matches("EnableHeaderCompression"))
            {
                if (request.IsQuery())
                {
                    return GetHeaderCompression().ToString();
                }

                SetHeaderCompression(request.BoolValue());
            }
            else if (request.Matches("EnableHeaderEncryption"))
            {
                if (request.IsQuery())
                {
                    return GetHeaderEncryption().ToString();
                }

                SetHeaderEncryption(request.BoolValue());
            }
            else if (request.Matches("TempPath"))
            {
                if (request.IsQuery())
                {
                    return GetTempPath() ?? "";
                }

                SetTempPath(request.StringValue());
            }
            else if (request.Matches("Files.CompressionLevel"))
            {
                if (request.IsQuery() && request.Index() < entries.Count)
                {
                    return ((ArchiveEntry)entries[request.Index()]).GetCompressionLevel().ToString();
                }

                ((ArchiveEntry)entries[request.Index()]).SetCompressionLevel(request.IntValue());
            }
            else if (request.Matches("InheritPermissions"))
            {
                if (request.IsQuery())
                {
                    return inheritPermissions.ToString();
                }

                inheritPermissions = request.BoolValue();
            }
            else if (request.Matches("IsEncrypted"))
            {
                if (request.IsQuery())
                {
                    return HasEncryptedEntries().ToString();
                }
            }
            else if (request.Matches("BeginFileOnUpdate"))
            {
                if (request.IsQuery())
                {
                    return beginFileOnUpdate.ToString();
                }

                beginFileOnUpdate = request.BoolValue();
            }
            else
            {
                return base.HandleOption(request);
            }

            return "";
        }

        protected internal override void OnEntryAdded(int index)
        {
        }

        private bool HasEncryptedEntries()
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (((ZipEntry)entries[i]).IsEncrypted())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Filtering and header compression start on and header encryption starts off.
        /// </summary>
        private bool enableFilter = true;
        private bool headerCompression = true;
        private string tempPath = "";
        private string archiveName = "";
        private bool beginFileOnUpdate = true;

        public ZipArchiveWriter(object events, object owner) : base(owner)
        {
            if (events is IZipEventSink)
            {
                eventSink = (IZipEventSink)events;
            }
        }

        /// <summary>
        /// Entries without input data are backed by the file at their decompressed name, so their
        /// attributes, modified time and link status are read fresh from that file. Entries with
        /// input data keep their stored values. Returns whether the file is a symbolic link.
        /// </summary>
        private bool RefreshEntryInfo(ZipEntry entry)
        {
            bool isLink = false;
            long modified = entry.GetModifiedTime();
            int attributes = entry.GetAttributes();
            if (entry.GetInputData() == null)
            {
                isLink = IsSymbolicLink(entry.GetDecompressedName());
                attributes = GetFileAttributes(new TempFile(entry.GetDecompressedName()), isLink);
                modified = DateUtil.ConvertTime(new TempFile(entry.GetDecompressedName()).LastModified());
            }

            entry.SetAttributes(attributes);
            entry.SetModifiedTime(modified);
            return isLink;
        }

        public override void Save()
        {
            SaveEntries(false, null);
        }

        public override void SaveAs(string pattern)
        {
            SaveEntries(true, pattern);
        }

        /// <summary>
        /// Streams every included entry to a new ZipStreamWriter until cancelled. Returns at once,
        /// with state untouched, when there is nothing to write. The writer is closed only when it
        /// owns its target, that is, when there is no caller output stream or closeStreamAfterWrite
        /// is set.
        /// </summary>
        public override void WriteArchive()
        {
            ZipStreamWriter writer = null;
            try
            {
                if (!HasEntriesToWrite())
                {
                    return;
                }

                state = 2;
                WriterCallback callback = new WriterCallback(this);
                writer = CreateWriter(callback);
                writer.Begin();
                for (int i = 0; i < entries.Count; i++)
                {
                    if (includedEntries[i] && !cancelled)
                    {
                        WriteEntry(i, writer, callback);
                    }
                }

                if (!cancelled)
                {
                    writer.Finish();
                }

                if (outputStream == null || closeStreamAfterWrite)
                {
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (outputStream == null || closeStreamAfterWrite)
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Failures reset state to 0. IOExceptions go to HandleError, EdiExceptions are
                // rethrown as they are, and any other type is wrapped with code 700 and its type
                // name.
                state = 0;
                if (ex is IOException)
                {
                    HandleError(ex);
                }
                else
                {
                    if (ex is EdiException)
                    {
                        throw;
                    }

                    string typeName = ex.GetType().Name;
                    string message = "Unknown exception type (" + typeName + "): " + EdiException.Describe(ex);
                    throw new EdiException(700, message);
                }
            }

            state = 0;
            // A cancelled write deletes the file at archivePath, ignoring errors, and resets the
            // component.
            if (cancelled)
            {
                try
                {
                    new TempFile(archivePath).Delete();
                }
                catch (Exception)
                {
                }

                Reset();
            }
        }

        /// <summary>
        /// Loads the entry list from the archive. Any previous directory and source are released
        /// first, and FinishWriter closes the source once loading is done. On failure the entry
        /// list is emptied and state is reset before HandleError.
        /// </summary>
        public override void OpenArchive()
        {
            if (IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            state = 1;
            try
            {
                if (directory != null)
                {
                    ReleaseDirectory();
                }

                directory = new ZipDirectory();
                directory.Open(OpenStream(), GetArchiveName());
                LoadEntries(directory);
                FinishWriter();
            }
            catch (Exception ex)
            {
                entries.Clear();
                ResetState();
                HandleError(ex);
            }
        }

        /// <summary>
        /// Binds the directory to an open source. With no directory, a stale source is closed and a
        /// new directory is opened on a fresh one. Otherwise the existing directory gets the source
        /// from OpenStream, which reopens it after FinishWriter closed it.
        /// </summary>
        protected internal override void PrepareWriter()
        {
            if (directory == null)
            {
                if (source != null)
                {
                    source.Close();
                    source = null;
                }

                directory = new ZipDirectory();
                directory.Open(OpenStream(), GetArchiveName());
                return;
            }

            directory.SetSource(OpenStream());
        }

        /// <summary>
        /// Rewinds and closes the source so the next OpenStream starts over, then finishes the
        /// directory; directory must already be set.
        /// </summary>
        protected internal override void FinishWriter()
        {
            if (source != null)
            {
                source.Seek(0L);
                source.Close();
                source = null;
            }

            directory.Finish();
        }

        protected internal override void CloseWriter()
        {
            if (directory != null)
            {
                ReleaseDirectory();
            }
        }

        public override void Reset()
        {
            base.Reset();
            SetArchiveName("");
        }

        /// <summary>
        /// Returns the cached source if there is one. Otherwise it uses the caller's input stream;
        /// then the archive file opened read-only when no bytes are held (failing with code 119 if
        /// the path is empty too); then the byte array. The chosen source is rewound to position 0.
        /// </summary>
        public SeekableSource OpenStream()
        {
            if (source != null)
            {
                return source;
            }

            try
            {
                if (inputStream != null)
                {
                    source = new SeekableSource(inputStream);
                }
                else if (archiveBytes == null || archiveBytes.Length == 0)
                {
                    if (archivePath.Equals(""))
                    {
                        Fail(119, "A valid archive filename must be specified.");
                    }

                    source = new SeekableSource(archivePath, "r");
                }
                else
                {
                    source = new SeekableSource(archiveBytes);
                }

                source.Seek(0L);
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }

            return source;
        }

        public void SetEnableFilter(bool value)
        {
            enableFilter = value;
        }

        public bool GetEnableFilter()
        {
            return enableFilter;
        }

        public bool GetHeaderCompression()
        {
            return headerCompression;
        }

        public void SetHeaderCompression(bool value)
        {
            headerCompression = value;
        }

        public bool GetHeaderEncryption()
        {
            return headerEncryption;
        }

        public void SetHeaderEncryption(bool value)
        {
            headerEncryption = value;
        }

        public string GetTempPath()
        {
            return tempPath;
        }

        public void SetTempPath(string value)
        {
            tempPath = value;
        }

        /// <summary>
        /// Targets the caller's output stream first, then the archive file opened read-write, and
        /// with neither builds a writer without a target. All three get the temp path.
        /// </summary>
        public ZipStreamWriter CreateWriter(IWriterCallback callback)
        {
            TempFile file = archivePath.Equals("") ? null : new TempFile(archivePath);
            ZipStreamWriter writer = null;
            if (outputStream != null)
            {
                writer = new ZipStreamWriter(outputStream, callback, GetTempPath());
            }
            else if (file != null)
            {
                try
                {
                    writer = new ZipStreamWriter(new FileWriter2(file, "rw"), callback, GetTempPath());
                }
                catch (IOException ex)
                {
                    throw new EdiException(ex);
                }
            }
            else
            {
                writer = new ZipStreamWriter(callback, GetTempPath());
            }

            return writer;
        }

        /// <summary>
        /// Opens the entry's source file by its decompressed name; a missing file becomes an
        /// EdiException.
        /// </summary>
        public FileReadStream2 OpenEntryStream(int index)
        {
            ZipEntry entry = (ZipEntry)entries[index];
            try
            {
                return new FileReadStream2(entry.GetDecompressedName());
            }
            catch (FileNotFoundException ex)
            {
                throw new EdiException(ex);
            }
        }

        /// <summary>
        /// Rebuilds entries from the directory headers in order, so entry i matches header i. The
        /// modified time is set only when the header has one. Names go through NormalizeName and
        /// NormalizePath with the same character substitution, and sizes, attributes, CRC and
        /// stored size are copied over.
        /// </summary>
        private void LoadEntries(ZipDirectory zipDirectory)
        {
            entries.Clear();
            for (int count = zipDirectory.Count(), i = 0; i < count; i++)
            {
                ZipEntryHeader header = zipDirectory.GetEntry(i);
                AddEntry();
                ZipEntry entry = (ZipEntry)entries[i];
                if (header.lastModified != 0L)
                {
                    entry.SetModifiedTime(DateUtil.ConvertTime(header.lastModified));
                }

                entry.SetCompressedName(NormalizeName(header.fileName).Replace('\u00A0', '\u00E1'));
                entry.SetDecompressedName(NormalizePath(header.fileName).Replace('\u00A0', '\u00E1'));
                entry.SetCompressedSize(header.compressedSize);
                entry.SetDecompressedSize(header.decompressedSize);
                entry.SetAttributes(header.attributes);
                entry.SetArchiveName(archiveName);
                entry.SetCrc(header.crc);
                entry.SetStoredSize((long)header.storedSize);
            }
        }

        /// <summary>
        /// Opens the archive if needed, selects entries, adds new ones to the directory and writes
        /// it back. With useFilter, only names that match pattern and do not match excludedFiles
        /// are selected; without it, all entries are. Entries with stored size 0 count as new and
        /// go to AddFile. A non-zero excludedAttributes mask then deselects any entry that has one
        /// of its bits.
        /// </summary>
        private void SaveEntries(bool useFilter, string pattern)
        {
            try
            {
                cancelled = false;
                if (IsBusy())
                {
                    Fail(125, "Component is busy.");
                }

                if (state != 1)
                {
                    OpenArchive();
                }

                PrepareWriter();
                bytesProcessed = 0L;
                archiveLength = 0L;
                EntrySelection selection = new EntrySelection(this);
                RawBuffer newEntries = new RawBuffer();
                if (useFilter)
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        ZipEntry entry = (ZipEntry)entries[i];
                        bool selected = MatchesPattern(entry.GetCompressedName(), pattern, false) && !MatchesPattern(entry.GetCompressedName(), excludedFiles, false);
                        selection.Select(i, selected);
                        if (selected && entry.GetStoredSize() == 0L)
                        {
                            newEntries.Add(i);
                        }
                    }
                }
                else
                {
                    selection.SelectAll();
                    for (int i = 0; i < entries.Count; i++)
                    {
                        if (((ZipEntry)entries[i]).GetStoredSize() == 0L)
                        {
                            newEntries.Add(i);
                        }
                    }
                }

                if (excludedAttributes != 0)
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        if ((((ZipEntry)entries[i]).GetAttributes() & excludedAttributes) != 0)
                        {
                            selection.Select(i, false);
                        }
                    }
                }

                selection.Apply();
                try
                {
                    if (!newEntries.IsEmpty())
                    {
                        for (int i = 0; i < newEntries.Count(); i++)
                        {
                            if (!cancelled)
                            {
                                // When ExcludeDirectories is on, entries with attribute bit 16 set
                                // are not added.
                                if (!ExcludeDirectories() || (((ZipEntry)entries[newEntries.Get(i)]).GetAttributes() & 16) != 16)
                                {
                                    directory.AddFile(selection, newEntries.Get(i));
                                }
                            }
                        }
                    }

                    // An EntryException from adding or writing ends this step without an error,
                    // and FinishWriter still runs. Any other failure clears the entries, resets
                    // state and goes to HandleError.
                    directory.Write(selection, GetTempPath(), OpenStream());
                }
                catch (EntryException)
                {
                }

                FinishWriter();
            }
            catch (Exception ex)
            {
                entries.Clear();
                ResetState();
                HandleError(ex);
            }
        }

        /// <summary>
        /// Starts from IsExcluded, then forces a skip and raises error 136 for a path that leaves
        /// the root. The begin-file handler may still change the decision. After a write, unless
        /// cancelled, the returned header's sizes and CRC are copied back to the entry. An
        /// EntryException means no end-file event for that entry.
        /// </summary>
        private void WriteEntry(int index, ZipStreamWriter writer, IWriterCallback callback)
        {
            ZipEntry entry = (ZipEntry)entries[index];
            bool isLink = RefreshEntryInfo(entry);
            bool[] skip = new bool[] { IsExcluded(entry.GetDecompressedName(), index) };
            if (!IsPathSafe(index))
            {
                skip[0] = true;
                RaiseError("File has relative path outside the root folder.", 136, index, ((ArchiveEntry)entries[index]).GetCompressedName(), true);
            }

            RaiseBeginFile(index, skip);
            if (skip[0])
            {
                return;
            }

            try
            {
                ZipEntryHeader header = writer.WriteEntry(callback, isLink, index, entry.GetCompressedName(), entry.GetAttributes(), entry.GetInputData(), entry.GetStoredSize(), entry.GetModifiedTime());
                if (!cancelled)
                {
                    entry.SetStoredSize((long)header.storedSize);
                    entry.SetCompressedSize(header.compressedSize);
                    entry.SetDecompressedSize(header.decompressedSize);
                    entry.SetCrc(header.crc);
                    RaiseEndFile(index);
                }
            }
            catch (EntryException)
            {
            }
        }

        /// <summary>
        /// Drops the directory and closes the source, so the next OpenStream opens a new one.
        /// </summary>
        private void ReleaseDirectory()
        {
            directory = null;
            if (source != null)
            {
                source.Close();
                source = null;
            }
        }
    }

    /// <summary>
    /// Reported with error code 310 and the given message.
    /// </summary>
    internal sealed class EntryException : EdiException
    {
        internal static byte[] cachedBytes;

        public EntryException(string message) : base(310, message)
        {
        }
    }

    /// <summary>
    /// index starts at -1. Clone uses MemberwiseClone, a shallow copy, so reference fields are
    /// shared between the clone and the original.
    /// </summary>
    internal sealed class ZipEntry : ArchiveEntry
    {
        private int index = -1;

        public int GetIndex()
        {
            return index;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds options, paths and stream bookkeeping for a compressor. Setting a new input stream or
    /// closing the streams also closes the reader, so no reader over the old input remains.
    /// </summary>
    internal sealed class CompressedStream : CompressorBase, CompressionOptions2
    {
        private bool mergeExtractedData;
        private ArchiveReader reader;
        private int chunkSize;
        private string entryPath = "";
        private string directoryPrefix = "";

        public CompressedStream(object events, object owner) : base(owner)
        {
            if (events is ICompressEventSink)
            {
                eventSink = (ICompressEventSink)events;
            }
        }

        public void SetChunkSize(int value)
        {
            chunkSize = value;
        }

        /// <summary>
        /// Handles two options itself, returning the value on a query and an empty string on a set,
        /// and passes everything else to the base.
        /// </summary>
        protected internal override string HandleOption(SettingRequest request)
        {
            if (request.Matches("writetoprogressevent"))
            {
                if (request.IsQuery())
                {
                    return GetWriteToProgressEvent().ToString();
                }

                SetWriteToProgressEvent(request.BoolValue());
                return "";
            }

            if (request.Matches("MergeExtractedData"))
            {
                if (request.IsQuery())
                {
                    return mergeExtractedData.ToString();
                }

                mergeExtractedData = request.BoolValue();
                return "";
            }

            return base.HandleOption(request);
        }

        public void SetEntryPath(string value)
        {
            if (state == 2)
            {
                Fail(125, "Component is busy.");
            }

            entryPath = NormalizePath(value);
        }

        public override void CloseStream(string value)
        {
            base.CloseStream(value);
            CloseReader();
        }

        public override void SetInputStream(DataStream stream)
        {
            inputStream = stream;
            CloseReader();
        }

        public override void SetOutputStream(DataStream stream)
        {
            outputStream = stream;
        }

        /// <summary>
        /// Same rule as GzipStream.SetPathPrefix: a non-empty value without a trailing slash or
        /// backslash gets PathSeparator appended.
        /// </summary>
        public void SetDirectoryPrefix(string value)
        {
            directoryPrefix = NormalizePath(value);
            if (!value.Equals("") && !EndsWithSeparator(value))
            {
                directoryPrefix += CompressorBase.PathSeparator.ToString();
            }
        }

        /// <summary>
        /// reader is nulled in finally, so it is cleared even when Close throws and the error is
        /// rewrapped.
        /// </summary>
        protected internal override void CloseReader()
        {
            if (reader != null)
            {
                try
                {
                    reader.Close();
                }
                catch (Exception ex)
                {
                    throw new EdiException(ex);
                }
                finally
                {
                    reader = null;
                }
            }
        }

        /// <summary>
        /// With offset 0 the whole array goes out unchanged; only a non-zero offset with a positive
        /// count produces a trimmed copy.
        /// </summary>
        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            if (buffer != null && offset != 0 && count > 0)
            {
                buffer = StringUtil2.Slice(buffer, offset, count);
            }

            RaiseData(buffer, count, archivePath, bytesProcessed);
        }

        /// <summary>
        /// True only for a non-empty value ending in '/' or a backslash.
        /// </summary>
        private bool EndsWithSeparator(string value)
        {
            if (value.Length == 0)
            {
                return false;
            }

            char last = value[value.Length - 1];
            return last == '/' || last == '\\';
        }
    }
}
