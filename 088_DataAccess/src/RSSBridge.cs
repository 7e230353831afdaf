/*
 * Compresses one entry at a time through a DecompressionReader, which is opened lazily from the
 * output stream hdf when one is set and from the archive file name K otherwise. Compress calls
 * Prepare and then ProcessEntry. ProcessEntry builds an entry name from directoryPath and
 * baseName, hands the reader to Z and advances entryIndex. The reader, prepared and entryIndex are
 * shared: changing the archive or stream releases the reader, and opening a new one restarts
 * entryIndex at 0. MemoryByteStream is an in-memory byte buffer that grows on write and compacts
 * itself on read once the position passes 65536.
 */
using System;
using System.IO;

namespace DataAccess
{

    internal sealed partial class Bzip2Compressor : CompressorBase, CompressionOptions2
    {
        /// <summary>
        /// Counts entries handled since the reader was opened. It is reset in OpenReader and
        /// incremented after each ProcessEntry that does not throw, and BuildEntryName turns it
        /// into prefixes such as "2_".
        /// </summary>
        private int entryIndex;

        /// <summary>
        /// Makes repeated Prepare calls return early. It is cleared after every ProcessEntry and
        /// whenever a new reader is opened.
        /// </summary>
        private bool prepared;

        /// <summary>
        /// When true, entries after the first get the merge flag in Z, and BuildEntryName gives
        /// them no index prefix.
        /// </summary>
        private bool mergeExtractedData;

        private DecompressionReader reader;

		/// <summary>
		/// Only stored and returned through ProcessProperty in this class.
		/// </summary>
		private int blockSize = 9;

		private string baseName = "";

		private string directoryPath = "";

		private byte[] buffer = EmptyBytes.hmj;

		public Bzip2Compressor(Object progressSink, Object owner)
			: base(owner)
		{
			// A progressSink of any other type is ignored, so hdi keeps its prior value.
			if (progressSink is ProgressReporter)
			{
				hdi = (ProgressReporter)progressSink;
			}
		}

		/// <summary>
		/// Each known name reads its value when request.S() is true and assigns it otherwise.
		/// Unknown names fall through to the base class.
		/// </summary>
		protected internal override string ProcessProperty(SettingRequest request)
		{
			if (request.a("writetoprogressevent"))
			{
				if (request.S())
				{
					return LV().ToString() ?? "";
				}
				p(request.b());
				return "";
			}
			else if (request.a("BlockSize"))
			{
				if (request.S())
				{
					return blockSize.ToString();
				}
				blockSize = request.J();
				return "";
			}
			else if (request.a("MergeExtractedData"))
			{
				if (request.S())
				{
					return mergeExtractedData.ToString() ?? "";
				}
				mergeExtractedData = request.b();
				return "";
			}
			else
			{
				return base.ProcessProperty(request);
			}
		}

		public void SetBaseName(string name)
		{
			if (hda == 2)
			{
				i(125, "Component is busy.");
			}
			baseName = M(name);
		}

		public override void SetArchiveName(string fileName)
		{
			base.SetArchiveName(fileName);
			// Dropping the reader makes the next OpenReader reopen from the new archive, which
			// also resets entryIndex and prepared.
			ReleaseWorker();
		}

		public override void SetOutputStream(DataStream stream)
		{
			hdf = stream;
			ReleaseWorker();
		}

		public void SetDirectoryPath(string path)
		{
			directoryPath = M(path);
			// The checks use the raw path. A non-empty path without a trailing '/' or '\\' gets F
			// appended, so "out" becomes "out" followed by F.
			if (!path.Equals("") && !EndsWithSeparator(path))
			{
				directoryPath += F.ToString();
			}
		}

		public void Compress()
		{
			if (f())
			{
				i(125, "Component is busy.");
			}
			// ProcessEntry reads hdc afterwards to decide whether o and rj are called for the
			// entry.
			hdc = false;
			Prepare();
			ProcessEntry();
			// After one entry, IsWorkerBusy picks the next state: hda 0 keeps the reader open,
			// while hda 1 closes and drops it.
			if (IsWorkerBusy())
			{
				hda = 0;
			}
			else
			{
				hda = 1;
				if (reader != null)
				{
					reader.uZ();
					reader = null;
				}
			}
		}

		protected internal override void ReleaseWorker()
		{
			// Close failures are rethrown as EdiException, but the finally block still clears
			// reader so a later open starts fresh.
			if (reader != null)
			{
				try
				{
					reader.uZ();
				}
				catch (Exception e)
				{
					throw new EdiException(e);
				}
				finally
				{
					reader = null;
				}
			}
		}

		public bool IsWorkerBusy()
		{
			// An EdiException from opening is swallowed, so a failed open makes this return false
			// instead of throwing.
			try
			{
				OpenReader();
			}
			catch (EdiException)
			{
			}
			if (reader == null)
			{
				return false;
			}
			return reader.o();
		}

		public void Prepare()
		{
			if (f())
			{
				i(125, "Component is busy.");
			}
			if (hdf == null && K.Equals(""))
			{
				i(119, "A valid archive filename must be specified.");
			}
			if (prepared)
			{
				return;
			}
			try
			{
				OpenReader();
				if (IsWorkerBusy())
				{
					reader.C();
				}
				prepared = true;
			}
			catch (EdiException ex)
			{
				// A reader built from a file name is closed here, while one wrapping the caller's
				// stream hdf is only dropped without uZ.
				if (reader != null)
				{
					if (hdf == null)
					{
						reader.uZ();
					}
					reader = null;
				}
				throw ex;
			}
		}

        public void WriteData(byte[] data, int offset, int count)
        {
            // A nonzero offset slices the data first, so l always receives a buffer that starts at
            // index 0.
            if (offset != 0)
            {
                data = StringUtil2.Slice(data, offset, count);
            }
            l(data, count, this.K, hdn);
        }

        private void ProcessEntry()
        {
            if (hdf == null && K.Equals(""))
            {
                i(119, "A valid archive stream or filename must be specified.");
            }
            // baseName temporarily holds the full entry name so the callback a sees it, and the
            // finally block restores it.
            string previousBaseName = baseName;
            string entryName = BuildEntryName();
            baseName = entryName;
            try
            {
                hdn = 0L;
                OpenReader();
                L = reader.l();
                if (IsWorkerBusy())
                {
                    reader.D(false);
                }
                hda = 3;
                // A one-element array acts as an out parameter through which a reports whether
                // this entry is skipped.
                bool[] skipResult = new bool[1];
                string nameBefore = baseName;
                a(entryIndex, skipResult);
                // If a changed baseName, the name is rebuilt from the new value.
                if (!StringUtil2.Gd(baseName, nameBefore))
                {
                    entryName = BuildEntryName();
                }
                bool skip = skipResult[0];
                if (skip)
                {
                    // The reader is read until ud returns -1, both for a skipped entry and when Z
                    // returns false.
                    this.DrainInput();
                }
                else
                {
                    long mTime = DateUtil.V(DateTime.Now.Ticks);
                    if (!this.Z(entryName, entryName, reader, mTime, 0, entryIndex != 0 && mergeExtractedData, null))
                    {
                        this.DrainInput();
                    }
                }
                if (!hdc && !skip)
                {
                    this.o(entryIndex);
                    this.rj(0);
                }
                entryIndex++;
            }
            catch (Exception e)
            {
                // Cleanup errors are ignored so that the original exception is the one passed to
                // a(e).
                try
                {
                    if (reader != null)
                    {
                        reader.uZ();
                    }
                    reader = null;
                }
                catch (Exception)
                {
                }
                this.a(e);
            }
            finally
            {
                // This runs on every exit path, so hda ends at 1 and the next Compress must
                // prepare again.
                baseName = previousBaseName;
                hda = 1;
                prepared = false;
            }
        }

        private bool EndsWithSeparator(string path)
		{
			if (path.Length == 0)
			{
				return false;
			}
			char last = path[path.Length-1];
			if (last != '/')
			{
				return last == '\\';
			}
			return true;
		}

		private void DrainInput()
		{
			if (reader != null)
			{
				while (true)
				{
					if (reader.ud() == -1)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The stream takes priority over K. With neither set, reader stays null, but entryIndex
		/// and prepared are still reset.
		/// </summary>
		private void OpenReader()
        {
            if (reader == null)
            {
                try
                {
                    if (hdf != null)
                    {
                        reader = new DecompressionReader(hdf);
                        reader.V(base.x);
                    }
                    else if (K.Length > 0)
                    {
                        TempFile tempFile = new TempFile(K);
                        reader = new DecompressionReader(new FileReadStream2(K), tempFile.a());
                    }
                }
                catch (IOException ex)
                {
                    try
                    {
                        if (reader != null)
                        {
                            reader.uZ();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    throw new EdiException(ex);
                }
                entryIndex = 0;
                prepared = false;
            }
        }

        
        /// <summary>
        /// With directoryPath empty and baseName "data", the result is just "data". With
        /// directoryPath "out/", baseName empty and entryIndex 2 without merging, it is "out/" +
        /// "2_" + Wa(K), cut at Length - 4 when that name ends in ".bz2" in any letter case.
        /// </summary>
        private string BuildEntryName()
        {
            if (directoryPath.Length == 0 && baseName.Length == 0)
            {
                return "";
            }
            string result = "";
            if (directoryPath.Length > 0)
            {
                J(directoryPath);
                result = directoryPath;
            }
            string pathPart = q(baseName);
            if (directoryPath.Length == 0 && baseName.Length > 0)
            {
                result += baseName;
            }
            else
            {
                bool useBaseName = pathPart.Length == 0 && baseName.Length > 0;
                string fileName = Wa(useBaseName ? baseName : K);
                if (fileName.ToLower(global::System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal))
                {
                    fileName = StringUtil2.o(fileName, 0, fileName.Length - 4);
                }
                if (entryIndex > 0 && !useBaseName && !mergeExtractedData)
                {
                    result = string.Concat(result, entryIndex, "_");
                }
                result += fileName;
            }
            if (result.Length == 0)
            {
                result = "noname";
            }
            return result;
        }
    }

    internal sealed class MemoryByteStream : DataStream
    {
        internal int position;

        internal byte[] buffer;

        public MemoryByteStream(byte[] data)
        {
            buffer = data;
        }

        public override void WriteAll(byte[] data)
        {
            WriteRange(data, 0, data.Length);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            // The buffer grows to exactly count + position bytes, keeping the old contents before
            // the new bytes are copied in.
            if (count + position > buffer.Length)
            {
                byte[] oldBuffer = new byte[buffer.Length];
                ArrayUtil.C(buffer, 0, oldBuffer, 0, buffer.Length);
                buffer = new byte[count + position];
                ArrayUtil.C(oldBuffer, 0, buffer, 0, oldBuffer.Length);
            }
            ArrayUtil.C(data, offset, buffer, position, count);
        }

        public override int ReadByte()
        {
            // Once more than 65536 bytes have been consumed, the unread tail moves to a fresh
            // array and position returns to 0. For example, length 70000 at position 65537 leaves
            // 4463 bytes.
            if (position > 65536)
            {
                byte[] remaining = new byte[buffer.Length - position];
                ArrayUtil.C(buffer, position, remaining, 0, buffer.Length - position);
                buffer = remaining;
                position = 0;
            }
            if (position >= buffer.Length)
            {
                return -1;
            }
            // Masking keeps results in 0..255, so -1 can only mean end of data.
            return buffer[position++] & 0xFF;
        }

        public override int ReadAll(byte[] data)
        {
            return ReadRange(data, 0, data.Length);
        }

        public override int ReadRange(byte[] data, int offset, int count)
        {
            int read;
            // The loop stops at the first -1 and returns the count consumed. A null data array
            // reads up to count bytes and discards them.
            for (read = 0; read < count; read++)
            {
                int value = ReadByte();
                if (value == -1)
                {
                    break;
                }
                if (data != null)
                {
                    data[offset + read] = (byte)value;
                }
            }
            return read;
        }
    }
}
