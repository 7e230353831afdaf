using System;
using System.Globalization;
using System.IO;

namespace OAuthClient
{
    /// <summary>
    /// <para>Compresses data from a file or an in-memory stream into an archive.</para>
    /// </summary>
    internal sealed class ArchiveCompressor : ArchiveProcessor, IReadableBuffer
    {
        /// <summary>
        /// The current file.
        /// </summary>
        private int currentFileIndex = 0;
        /// <summary>
        /// True if we are currently adding files.
        /// </summary>
        private bool isAdding = false;
        /// <summary>
        /// True if the entry index is not prefixed to entry names.
        /// </summary>
        private bool mergeExtractedData = false;
        /// <summary>
        /// The archive,
        /// </summary>
        private ArchiveInputReader archive = null;
        /// <summary>
        /// The block size.
        /// </summary>
        private int blockSize = 9;
        /// <summary>
        /// The base name of the entry.
        /// </summary>
        private string baseName = "";
        /// <summary>
        /// The base path.
        /// </summary>
        private string basePath = "";
        /// <summary>
        /// The file contents
        /// </summary>
        private byte[] fileContents = ConfigBase.Q;

        /// <summary>
        /// Creates a new <see cref="ArchiveCompressor"/>.
        /// </summary>
        public ArchiveCompressor(object source, object context) : base(context)
        {
            // Only an IExtractionCallbacks source is kept; any other source object is ignored and gny stays as it
            // was.
            if (source is IExtractionCallbacks)
            {
                gny = (IExtractionCallbacks)source;
            }
        }

        /// <summary>
        /// Each property is read or written through the same call: when setting.P() is true the
        /// current value is returned as text, otherwise the new value is applied and an empty
        /// string returned.
        /// </summary>
        protected internal override string HandleProperty(SettingReader setting)
        {
            if (setting.a("writetoprogressevent"))
            {
                if (setting.P())
                {
                    return this.sj().ToString() ?? "";
                }

                S(setting.l());
                return "";
            }
            if (setting.a("BlockSize"))
            {
                if (setting.P())
                {
                    return blockSize.ToString();
                }

                blockSize = setting.E();
                return "";
            }
            if (setting.a("MergeExtractedData"))
            {
                if (setting.P())
                {
                    return (mergeExtractedData).ToString() ?? "";
                }

                mergeExtractedData = setting.l();
                return "";
            }
            return base.HandleProperty(setting);
        }

        /// <summary>
        /// Sets the base name of the entry to create.
        /// </summary>
        public void SetBaseName(string name)
        {
            // State 2 is treated as busy, so the base name cannot change while an entry is in
            // progress.
            if (base.q == 2)
            {
                M(125, "Component is busy.");
            }
            baseName = this.o(name);
        }

        /// <summary>
        /// Sets the archive file and closes any open archive.
        /// </summary>
        public override void SetArchiveFile(string file)
        {
            base.SetArchiveFile(file);
            this.CloseWriter();
        }

        /// <summary>
        /// Sets the archive stream and closes any open archive.
        /// </summary>
        public override void SetArchiveStream(DataStream stream)
        {
            gnw = stream;
            this.CloseWriter();
        }

        /// <summary>
        /// <para>A prefix to add to the location of the files in the archive.</para>
        /// </summary>
        public void SetDirectoryPath(string path)
        {
            basePath = this.o(path);
            // Appends the separator unless the path already ends in '/' or '\'; for example "docs"
            // becomes "docs" plus ArchiveProcessor.n, while "docs/" is kept as is. An empty path adds nothing.
            if (!path.Equals("") && !IsDirectory(path))
            {
                basePath += ArchiveProcessor.n.ToString();
            }
        }

        /// <summary>
        /// Compresses the current entry into the archive.
        /// </summary>
        public void Compress()
        {
            // Compress checks u() before PrepareArchive checks it again, so a busy component fails
            // before any archive state changes.
            if (u())
            {
                M(125, "Component is busy.");
            }
            base.h = false;
            PrepareArchive();
            ProcessEntry();
            // After ProcessEntry the state is 0 if the archive still holds data, otherwise 1, and
            // the archive is closed through An() while it is still open.
            if (HasData())
            {
                base.q = 0;
                return;
            }
            base.q = 1;
            if (archive != null)
            {
                archive.An();
                archive = null;
            }
        }

        /// <summary>
        /// Releases any resources neccesary to create an archive by flushing and closing streams,
        /// releasing manual stream processing etc... If an archive is created, this method is called automatically;
        /// if the Archive is not created, the consumer should call ReleaseResources.
        /// </summary>
        protected internal override void CloseWriter()
        {
            if ((archive != null))
            {
                try
                {
                    archive.An();
                }
                catch (Exception ex)
                {
                    // Any failure while closing is rethrown as a CryptoException, and the finally
                    // block clears the field so a later call opens a fresh archive.
                    throw new CryptoException(ex);
                }
                finally
                {
                    archive = null;
                }
            }
        }

        /// <summary>
        /// Opens the archive and gets a value indicating whether it holds data.
        /// </summary>
        public bool HasData()
        {
            // Errors from opening are swallowed here, so a failed open reads as "no data" rather
            // than throwing.
            try
            {
                RefreshArchive();
            }
            catch (CryptoException)
            {
            }
            if ((archive == null))
            {
                return false;
            }
            return archive.V();
        }

        /// <summary>
        /// Opens an archive file for reading in prepartion for additional files being
        /// added to the archive.
        /// </summary>
        public void PrepareArchive()
        {
            if (u())
            {
                M(125, "Component is busy.");
            }
            if (((gnw == null) && this.C.Equals("")))
            {
                M(119, "A valid archive filename must be specified.");
            }
            // Once adding has started the archive is not reopened; ProcessEntry clears this flag
            // in its finally block.
            if (isAdding)
            {
                return;
            }
            try
            {
                RefreshArchive();
                if (HasData())
                {
                    archive.o();
                }
                isAdding = true;
            }
            catch (CryptoException ex)
            {
                if ((archive != null))
                {
                    // Only an archive opened from a file is closed here; a caller-supplied stream
                    // in gnw is left open and just released.
                    if ((gnw == null))
                    {
                        archive.An();
                    }
                    archive = null;
                }
                throw ex;
            }
        }

        /// <summary>
        /// Adds an inmemory file to the archive.
        /// </summary>
        /// <param name="data">An array of byte that represents the data of the file to add</param>
        /// <param name="offset">The offset into the data where the file starts.</param>
        /// <param name="count">The length of the data to add.</param>
        public void ReadBuffer(byte[] data, int offset, int count)
        {
            if (offset != 0)
            {
                data = StringUtil.P(data, offset, count);
            }
            c(data, count, this.C, this.I);
        }


        /// <summary>
        /// Process the files in file system to create an archive and notify consumer with
        /// events that files are done compressing.
        /// </summary>
        private void ProcessEntry()
        {
            if (gnw == null && this.C.Equals(""))
            {
                M(119, "A valid archive stream or filename must be specified.");
            }
            // The entry name is put into baseName for the duration of P(), and the finally block
            // always restores the caller's value.
            string previousBaseName = baseName;
            string entryName = this.BuildEntryName();
            baseName = entryName;
            try
            {
                this.I = 0L;
                RefreshArchive();
                goc = archive.P();
                if (HasData())
                {
                    archive.t(false);
                }
                base.q = 3;
                bool[] skipped = new bool[] { false };
                string currentBaseName = baseName;
                P(this.currentFileIndex, skipped);
                // P() may change baseName, so the entry name is rebuilt when it differs from the
                // value passed in.
                if (!StringUtil.hm(baseName, currentBaseName))
                {
                    entryName = this.BuildEntryName();
                }
                bool wasSkipped = skipped[0];
                if (wasSkipped)
                {
                    // A skipped or rejected entry still has its input read to the end so the
                    // archive stream is left fully consumed.
                    DrainArchive();
                }
                else
                {
                    long timestamp = DXm.H(DateTime.Now.Ticks);
                    // The index is left off entry names only after the first entry and only when
                    // mergeExtractedData is set.
                    bool omitIndex = this.currentFileIndex != 0 && this.mergeExtractedData;
                    if (!S(entryName, entryName, archive, timestamp, 0, omitIndex, null))
                    {
                        DrainArchive();
                    }
                }
                // Progress and completion are reported only when the entry was neither skipped nor
                // flagged through base.h.
                if (!(base.h) && !(wasSkipped))
                {
                    x(this.currentFileIndex);
                    this.Ts(0);
                }
                // The index advances even for skipped entries, so later names keep their
                // numbering.
                this.currentFileIndex++;
                return;
            }
            catch (Exception error)
            {
                try
                {
                    if (archive != null)
                    {
                        archive.An();
                    }
                    archive = null;
                }
                catch (Exception)
                {
                }
                // Errors are passed to F() instead of being rethrown, after the archive is closed
                // and cleared.
                F(error);
                return;
            }
            finally
            {
                baseName = previousBaseName;
                base.q = 1;
                isAdding = false;
            }
        }

        /// <summary>
        /// Whether or not the path is a directory.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>Whether or not the path is a directory.</returns>
        private bool IsDirectory(string path)
        {
            if (path.Length == 0)
            {
                return false;
            }
            char last = path[path.Length - 1];
            return last == '/' || last == '\\';

        }

        /// <summary>
        /// Finishes writing the contents of the entry to the output stream
        /// </summary>
        private void DrainArchive()
        {
            if ((archive != null))
            {
                do
                {
                } while (!(archive.ReadNextByte() == -1));
            }
        }

        /// <summary>
        /// Opens an archive file for reading in prepartion for additional files being
        /// added to the archive.
        /// </summary>
        private void RefreshArchive()
        {
            if ((archive != null))
            {
                return;
            }
            try
            {
                if ((gnw != null))
                {
                    archive = new ArchiveInputReader(gnw);
                    archive.D(gnt);
                }
                else if (this.C.Length > 0)
                {
                    FileInfoPath fileInfo = new FileInfoPath(this.C);
                    archive = new ArchiveInputReader(new FileReaderStream(this.C), fileInfo.k());
                }
            }
            catch (IOException ex)
            {
                try
                {
                    if ((archive != null))
                    {
                        archive.An();
                    }
                }
                catch (Exception)
                {
                }
                throw new CryptoException(ex);
            }
            // The index and the adding flag reset only when a new archive is actually opened; an
            // already open archive returns early and keeps them.
            this.currentFileIndex = 0;
            isAdding = false;
        }

        /// <summary>
        ///  Generates the CompressionFolder based on the set Path and BasePath.
        /// </summary>
        private string BuildEntryName()
        {
            if (basePath.Length == 0 && baseName.Length == 0)
            {
                return "";
            }
            string result = "";
            if ((basePath.Length > 0))
            {
                Y(basePath);
                result = basePath;
            }
            string folder = this.LD(baseName);
            if (basePath.Length == 0 && baseName.Length > 0)
            {
                result += baseName;
            }
            else
            {
                bool useBaseName = folder.Length == 0 && baseName.Length > 0;
                // The name comes from the archive path this.C unless LD() gives no folder and a
                // base name exists.
                string fileName = this.Lr(useBaseName ? baseName : this.C);
                if (fileName.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal))
                {
                    // A trailing ".bz2" is matched without regard to case and removed; for example
                    // "Data.BZ2" becomes "Data".
                    fileName = StringUtil.c(fileName, 0, fileName.Length - 4);
                }
                if (this.currentFileIndex > 0 && !(useBaseName) && !(this.mergeExtractedData))
                {
                    // Entries after the first are given an index prefix, so entry 2 of "a.txt" is
                    // named "2_a.txt".
                    result = String.Concat(result, this.currentFileIndex, "_");
                }
                result += fileName;
            }
            if (result.Length == 0)
            {
                // An empty result falls back to "noname" so an entry never gets an empty name.
                result = "noname";
            }
            return result;
        }

    }
}
