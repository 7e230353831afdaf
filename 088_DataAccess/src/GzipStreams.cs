/*
 * Extracts one entry from a gzip-style archive, or, in mode 1, decodes a stream of variable-width
 * dictionary codes into a file. GzipStream takes its input from a caller stream, an archive path
 * or an in-memory byte array, in that order, and wraps it in a GzipDecompressStream. Prepare reads
 * the entry header and sets the entry name, comment and default output path. Compress then writes
 * the entry out and raises begin, end and progress events. Mode 1 bypasses the reader and hands
 * the raw input to LzwDecoder.Decode, which pulls codes through a BitBuffer.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataAccess
{
    /// <summary>
    /// Keeps per-entry state between calls. prepared marks that the current header has been read,
    /// entryIndex counts finished entries and feeds default output names, and reader stays open
    /// across calls until CloseStream or CloseReader drops it.
    /// </summary>
    internal sealed class GzipStream : CompressorBase, CompressionOptions2
    {
        private int entryIndex;
        private bool prepared;
        private GzipDecompressStream reader;
        /// <summary>
        /// 0 reads through GzipDecompressStream and 1 sends Compress to DecompressLzw; SetMode
        /// ignores any other value.
        /// </summary>
        private int mode;
        private byte[] archiveBytes;
        private bool suggestCompressedName;
        private long entryLength;
        /// <summary>
        /// Directory put in front of outputPath by Compress and DecompressLzw; SetPathPrefix keeps
        /// it ending in a separator when it is non-empty.
        /// </summary>
        protected internal string pathPrefix = "";
        private string fileComment = "";
        private string entryName = "";
        private string outputPath = "";

        /// <summary>
        /// Events are kept only when the object implements IGzipEventSink; any other object is
        /// ignored here.
        /// </summary>
        public GzipStream(object events, object owner) : base(owner)
        {
            if (events is IGzipEventSink)
            {
                eventSink = (IGzipEventSink)events;
            }
        }

        /// <summary>
        /// Trims the buffer to count bytes from offset before raising the data event. With offset 0
        /// the whole array is passed on unchanged, and count is passed alongside it.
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
        /// Rejects the change while busy, then stores the normalized value as entryName, which
        /// Compress passes to ExtractTo.
        /// </summary>
        public void SetPassword(string value)
        {
            if (IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            entryName = NormalizeName(value);
        }

        public string GetOutputPath()
        {
            return outputPath;
        }

        /// <summary>
        /// Rejected only while state is 2. The stored value is the relative output name that
        /// Compress appends to pathPrefix.
        /// </summary>
        public void SetOutputPath(string value)
        {
            if (state == 2)
            {
                Fail(125, "Component is busy.");
            }

            outputPath = NormalizePath(value);
        }

        /// <summary>
        /// Once prepared, asks the reader for the uncompressed size. Before that it falls back to
        /// the length of a file already at the output path, and returns -1 when neither is
        /// available.
        /// </summary>
        public long GetDecompressedSize()
        {
            if (prepared)
            {
                return reader.GetUncompressedSize();
            }

            TempFile file = new TempFile(GetOutputPath());
            if (file.Exists())
            {
                return file.Length();
            }

            return -1L;
        }

        public void SetMode(int value)
        {
            if (value == 0 || value == 1)
            {
                mode = value;
            }
        }

        /// <summary>
        /// Builds the reader lazily from the first source available: the caller stream (closed with
        /// the reader only when closeInputStream is set), then the archive file, then a non-empty
        /// byte array. With no source, reader stays null. Whenever reader was null on entry,
        /// entryIndex and prepared are reset, so the next Prepare reads a fresh header.
        /// </summary>
        private void OpenReader()
        {
            if (reader == null)
            {
                try
                {
                    if (inputStream != null)
                    {
                        reader = new GzipDecompressStream(inputStream);
                        reader.SetCloseInput(closeInputStream);
                    }
                    else if (archivePath.Length > 0)
                    {
                        reader = new GzipDecompressStream(new FileReadStream2(archivePath));
                    }
                    else if (archiveBytes != null && archiveBytes.Length != 0)
                    {
                        reader = new GzipDecompressStream(new MemoryInputStream(archiveBytes));
                    }
                }
                catch (IOException ex)
                {
                    // A partly built reader is closed before the IOException is rewrapped. A
                    // failure while closing is dropped so that the original error is the one
                    // reported.
                    try
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }
                    }
                    catch (IOException)
                    {
                    }

                    throw new EdiException(ex);
                }

                entryIndex = 0;
                prepared = false;
            }
        }

        /// <summary>
        /// Opening errors are swallowed here. The result is false when there is no reader or the
        /// decoder reports it is finished; otherwise it is whatever HasEntry says.
        /// </summary>
        public bool TryOpenReader()
        {
            try
            {
                OpenReader();
            }
            catch (EdiException)
            {
            }

            if (reader == null || ((DecompressionDecoder)reader).IsFinished())
            {
                return false;
            }

            return reader.HasEntry();
        }

        /// <summary>
        /// Each recognized option either answers a query as a string or applies the new value and
        /// returns an empty string. FileDecompressedSize is read-only: a set request for it is not
        /// matched here and goes on to the base handler, as does any unknown name.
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
            }
            else if (request.Matches("FileComment"))
            {
                if (request.IsQuery())
                {
                    return fileComment;
                }

                fileComment = request.StringValue();
            }
            else
            {
                if (request.Matches("FileDecompressedSize") && request.IsQuery())
                {
                    return GetDecompressedSize().ToString();
                }

                if (request.Matches("SuggestCompressedName"))
                {
                    if (request.IsQuery())
                    {
                        return suggestCompressedName.ToString();
                    }

                    suggestCompressedName = request.BoolValue();
                }
                else
                {
                    return base.HandleOption(request);
                }
            }

            return "";
        }

        /// <summary>
        /// After the base close, drops the in-memory archive and the reader. reader is nulled in
        /// finally, so even when a close failure surfaces as EdiException, the next OpenReader
        /// starts afresh.
        /// </summary>
        public override void CloseStream(string value)
        {
            base.CloseStream(value);
            archiveBytes = null;
            if (reader != null)
            {
                try
                {
                    reader.Close();
                }
                catch (IOException ex)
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
        /// Normalizes the prefix and appends PathSeparator when the caller's value is non-empty and
        /// does not end in a slash or backslash. So 'out' gains a separator, while 'out/' is kept
        /// as it is.
        /// </summary>
        public void SetPathPrefix(string value)
        {
            pathPrefix = NormalizePath(value);
            if (!value.Equals("") && !EndsWithSeparator(value))
            {
                pathPrefix += CompressorBase.PathSeparator.ToString();
            }
        }

        protected internal bool EndsWithSeparator(string value)
        {
            if (value.Length == 0)
            {
                return false;
            }

            char last = value[value.Length - 1];
            return last == '/' || last == '\\';
        }

        /// <summary>
        /// Extracts the current entry. Mode 1 leaves for DecompressLzw before any reader is opened.
        /// Otherwise Prepare reads the header if needed, state 3 marks the work in progress, and
        /// the begin-file handler may ask to drain the entry instead of writing it.
        /// </summary>
        public void Compress()
        {
            cancelled = false;
            if (IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            if (inputStream == null && archivePath.Equals(""))
            {
                if (archiveBytes == null || archiveBytes.Length == 0)
                {
                    Fail(119, "A valid archive stream or filename must be specified.");
                }
            }

            if (mode == 1)
            {
                DecompressLzw();
                return;
            }

            try
            {
                bytesProcessed = 0L;
                archiveLength = new TempFile(archivePath).Length();
                OpenReader();
                Prepare();
                state = 3;
                // The one-element array lets the begin-file handler return its skip decision by
                // reference.
                bool[] skip = new bool[1];
                RaiseBeginFile(entryIndex, skip);
                if (skip[0])
                {
                    SkipEntry(reader, 0);
                }
                else
                {
                    // Creates the prefix directory first, because ExtractTo writes to pathPrefix
                    // plus outputPath.
                    if (!pathPrefix.Equals(""))
                    {
                        new TempFile(pathPrefix).MakeDirectories();
                    }

                    string target = pathPrefix.Length > 0 ? pathPrefix + outputPath : outputPath;
                    // When ExtractTo returns false, the entry's data is still read through, so the
                    // reader ends up positioned after it.
                    if (!ExtractTo(target, entryName, reader, reader.GetCompressedLength(), 0, false, null))
                    {
                        SkipEntry(reader, 0);
                    }
                }

                // On cancel the entry is left unfinished and entryIndex is not advanced.
                if (!cancelled)
                {
                    reader.SkipRemaining();
                    reader.EndEntry();
                    // Post-increment: the end event carries the finished entry's index, and the
                    // next entry gets the following number for default names.
                    RaiseEndFile(entryIndex++);
                    RaiseProgress(0);
                }

                state = 1;
                // Clearing prepared makes the next Prepare read the following entry's header from
                // the same reader.
                prepared = false;
            }
            catch (Exception ex)
            {
                // The reader is closed on any failure before HandleError runs; errors while
                // closing are ignored.
                try
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                }

                HandleError(ex);
            }
            finally
            {
                // Also runs after the success path, so state is 0 once Compress returns, whichever
                // way it ends.
                state = 0;
            }
        }

        /// <summary>
        /// Reads the stream to its end in BufferSize chunks without keeping the data. For each
        /// chunk it updates bytesProcessed from the reader's byte count and raises progress, and it
        /// stops early once cancelled is set. The cast requires a GzipDecompressStream.
        /// </summary>
        private void SkipEntry(DataStream stream, int unused)
        {
            byte[] buffer = new byte[CompressorBase.BufferSize];
            while (stream.Read(buffer, 0, buffer.Length) > 0 && !cancelled)
            {
                bytesProcessed = ((GzipDecompressStream)stream).GetBytesRead();
                RaiseProgress(0);
            }
        }

        /// <summary>
        /// Reads the entry header once per entry; calling it again while prepared does nothing.
        /// </summary>
        public void Prepare()
        {
            if (IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            if (inputStream == null && archivePath.Equals(""))
            {
                if (archiveBytes == null || archiveBytes.Length == 0)
                {
                    Fail(119, "A valid archive filename must be specified.");
                }
            }

            try
            {
                if (!prepared)
                {
                    // Mode 1 has no header, so names come from the archive path: 'data.txt.Z'
                    // gives 'data.txt', and any other name gets '.uncompressed' appended. A
                    // byte-array source with no path gets 'temp.uncompressed'. With neither a path
                    // nor bytes, it returns without marking prepared.
                    if (mode == 1)
                    {
                        string name = "";
                        if (archivePath.Equals(""))
                        {
                            if (archiveBytes == null || archiveBytes.Length == 0)
                            {
                                return;
                            }

                            name = "temp.uncompressed";
                        }
                        else
                        {
                            name = GetFileName(archivePath);
                            if (name.EndsWith(".Z", StringComparison.Ordinal))
                            {
                                name = StringUtil2.Substring(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
                            }
                            else
                            {
                                name += ".uncompressed";
                            }
                        }

                        entryName = name;
                        outputPath = name;
                        prepared = true;
                        return;
                    }

                    OpenReader();
                    if (TryOpenReader())
                    {
                        // The charset is set before the header is read. The comment, stored file
                        // name and compressed length are then taken from the header. An empty
                        // stored name is replaced by a derived one only when SuggestCompressedName
                        // is on.
                        reader.SetCharset(charset);
                        reader.ReadHeader();
                        fileComment = reader.GetComment();
                        entryName = reader.GetFileName();
                        if (StringUtil2.IsNullOrEmpty(entryName) && suggestCompressedName)
                        {
                            entryName = GetSuggestedCompressedName();
                        }

                        // GetDefaultOutputPath reads entryName, so it has to run after the name is
                        // settled.
                        outputPath = GetDefaultOutputPath();
                        entryLength = reader.GetCompressedLength();
                    }

                    // Set whether or not TryOpenReader found an entry.
                    prepared = true;
                }
            }
            catch (IOException ex)
            {
                // On failure the reader is closed and nulled, so a later OpenReader builds a new
                // one.
                try
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                catch (IOException)
                {
                }

                reader = null;
                throw new EdiException(ex);
            }
        }

        /// <summary>
        /// Prefers an explicit outputPath, then the archive path with a trailing '.gz' removed
        /// (matched case-insensitively, only for paths longer than 4), and otherwise the archive
        /// path plus '.zipped'. Only the file-name part is returned; for example, 'logs/a.GZ' gives
        /// 'a'.
        /// </summary>
        private string GetSuggestedCompressedName()
        {
            string name = archivePath + ".zipped";
            if (!outputPath.Equals(""))
            {
                name = outputPath;
            }
            else if (archivePath.Length > 4 && archivePath.ToLower(CultureInfo.InvariantCulture).EndsWith(".gz", StringComparison.Ordinal))
            {
                name = StringUtil2.Substring(archivePath, 0, archivePath.Length - 3);
            }

            return GetFileName(name);
        }

        /// <summary>
        /// Prefers the header's entry name. Otherwise it strips '.gz' from the archive path and
        /// appends '.N' for entries after the first, so 'x.gz' gives 'x' for entry 0 and 'x.2' for
        /// entry 2. Without a '.gz' suffix, the result is the archive path, a dot, the index and
        /// '.unzipped'. Only the file-name part is kept.
        /// </summary>
        private string GetDefaultOutputPath()
        {
            string path = archivePath + "." + entryIndex + ".unzipped";
            if (!entryName.Equals(""))
            {
                path = entryName;
            }
            else if (archivePath.Length > 4 && archivePath.ToLower(CultureInfo.InvariantCulture).EndsWith(".gz", StringComparison.Ordinal))
            {
                path = StringUtil2.Substring(archivePath, 0, archivePath.Length - 3) + (entryIndex > 0 ? "." + entryIndex : "");
            }

            path = GetFileName(path);
            return path;
        }

        /// <summary>
        /// Decodes the whole input into the file at pathPrefix plus outputPath in one pass. It
        /// calls Prepare first unless state is already 1, so that outputPath has its mode-1
        /// default.
        /// </summary>
        private void DecompressLzw()
        {
            if (IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            if (archivePath.Equals(""))
            {
                if (archiveBytes == null || archiveBytes.Length == 0)
                {
                    Fail(119, "A valid archive filename must be specified.");
                }
            }

            if (state != 1)
            {
                Prepare();
            }

            // Input priority matches OpenReader: caller stream, then archive file, then byte
            // array. Only a caller stream can stay open afterwards, when closeInputStream is
            // false.
            DataStream input = null;
            DataStream output = null;
            bool closeInput = true;
            try
            {
                if (inputStream != null)
                {
                    input = inputStream;
                    closeInput = closeInputStream;
                }
                else if (!archivePath.Equals(""))
                {
                    input = new FileReadStream2(archivePath);
                }
                else
                {
                    input = new MemoryInputStream(archiveBytes);
                }

                output = new FileByteStream(pathPrefix + outputPath);
            }
            catch (IOException)
            {
                // Any IOException while opening either end is reported with code 119 and the
                // archive path, including a failure to create the output file.
                throw new EdiException(119, "Archive file " + archivePath + " was not found.");
            }

            try
            {
                try
                {
                    // The size is used only for progress percentages. When it cannot be read it is
                    // set to 0, and the decoder then reports 0 percent.
                    archiveLength = input.GetSize();
                }
                catch (Exception)
                {
                    archiveLength = 0L;
                }

                LzwDecoder.Decode(input, output, eventSink, archiveLength);
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }
            finally
            {
                // Both streams are closed whatever happened. Errors while closing are dropped so
                // they do not hide an exception from decoding.
                try
                {
                    if (closeInput && input != null)
                    {
                        input.Close();
                    }

                    if (output != null)
                    {
                        output.Close();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// reader is nulled in finally, so a failing Close still leaves the next OpenReader to
        /// build a new reader.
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
    }

    /// <summary>
    /// Checks a two-byte magic value against a fixed constant, then reads a flags byte, then reads
    /// codes that start at 9 bits and widen up to the header's maximum. Each decoded string is sent
    /// to the event sink, written to output, and used to extend the code table.
    /// </summary>
    internal sealed class LzwDecoder
    {
        public static void Decode(DataStream input, DataStream output, IArchiveEventSink events, long totalLength)
        {
            // Starts at 1 and counts the header bytes as well, so progress includes them.
            long bytesRead = 1L;
            int value = input.ReadByte();
            if (value < 0)
            {
                throw new EdiException(102, "Unable to read magic number");
            }

            bytesRead++;
            int magic = (value & 255) << 8;
            value = input.ReadByte();
            if (value < 0)
            {
                throw new EdiException(102, "Unable to read magic number");
            }

            if (magic + (value & 255) != 8093)
            {
                throw new EdiException(102, "Invalid input magic number.");
            }

            bytesRead++;
            int header = input.ReadByte();
            if (header < 0)
            {
                throw new EdiException(102, "Unable to read header");
            }

            // Flags byte: bit 7 turns on block mode, in which code 256 resets the table, and the
            // low 5 bits give the largest code width. Bits 5 and 6 must be clear. A width above 16
            // is rejected, which keeps the table at most 65536 slots and keeps codes within what
            // ReadBits can pull from three bytes.
            bool blockMode = (header & 128) > 0;
            int maxBits = header & 31;
            if (maxBits > 16)
            {
                throw new EdiException(102, "Data compressed with " + maxBits + " but can only handle 16.");
            }

            if ((header & 32) > 0)
            {
                throw new EdiException(102, "Header extension bit set");
            }

            if ((header & 64) > 0)
            {
                throw new EdiException(102, "Header bit 6 set");
            }

            int codeBits = 9;
            int maxCode = 511;
            bool moreInput = true;
            byte[] previous = null;
            // Indexed by code. Slots below 256 stay null, because those codes stand for single
            // bytes. In block mode 256 is reserved, so new strings start at 257.
            byte[][] table = new byte[1 << maxBits][];
            int nextCode = blockMode ? 257 : 256;
            BitBuffer bits = new BitBuffer();
            // Loops while more input may arrive or the buffer still holds a full code.
            while (moreInput || bits.AvailableBits() >= codeBits)
            {
                // Once every code of the current width is assigned, the width grows by one. The
                // reader first skips to the end of the current group of 8 codes, then maxCode
                // doubles plus one; for example, 511 becomes 1023 as the width goes from 9 to 10.
                if (nextCode > maxCode && codeBits < maxBits)
                {
                    bits.AlignBits(codeBits);
                    bits.Compact();
                    codeBits++;
                    maxCode = (1 + maxCode) * 2 - 1;
                }

                // CanReadCode is true once the bit position reaches the refill threshold. Fill
                // then compacts the window and reads more, and a read of 0 or less ends the input.
                if (moreInput && bits.CanReadCode(codeBits))
                {
                    int count = bits.Fill(input);
                    bytesRead += count > 0 ? count : 0;
                    moreInput = count > 0;
                }

                // At end of input, leftover bits shorter than one code are dropped.
                if (!moreInput && bits.AvailableBits() < codeBits)
                {
                    break;
                }

                int code = bits.ReadBits(codeBits);
                // Clear code: skips to the 8-code boundary, empties the table and returns to 9-bit
                // codes with no previous string, so the next code is taken as a literal.
                if (blockMode && code == 256)
                {
                    bits.AlignBits(codeBits);
                    bits.Compact();
                    table = new byte[1 << maxBits][];
                    nextCode = 257;
                    codeBits = 9;
                    maxCode = 511;
                    previous = null;
                }
                else
                {
                    byte[] entry;
                    // A known code reuses its string. A code above 255 that is not yet in the
                    // table is decoded as the previous string plus that string's first byte.
                    // Anything else is a literal byte.
                    if (code > 255 && table[code] != null && table[code].Length != 0)
                    {
                        entry = table[code];
                    }
                    else if (previous != null && code > 255)
                    {
                        entry = Append(previous, previous[0]);
                    }
                    else
                    {
                        entry = new byte[] { (byte)code };
                    }

                    if (events != null)
                    {
                        int percent = 0;
                        if (totalLength != 0L)
                        {
                            // Example: 500 bytes read of 2000 gives 25. With totalLength 0 the
                            // percent stays 0.
                            percent = (int)(100L * bytesRead / totalLength);
                        }

                        events.OnDataProgress(entry, "", bytesRead, percent);
                    }

                    if (output != null)
                    {
                        output.Write(entry);
                    }

                    // Each code after the first stores the previous string plus the first byte of
                    // the current one at nextCode. Once the table is full, adding stops, but
                    // decoding goes on with the existing entries.
                    if (previous != null && nextCode < table.Length)
                    {
                        table[nextCode++] = Append(previous, entry[0]);
                    }

                    previous = entry;
                }
            }
        }

        /// <summary>
        /// Returns a new array one byte longer; the input array is not changed.
        /// </summary>
        private static byte[] Append(byte[] data, byte value)
        {
            byte[] result = new byte[data.Length + 1];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = data[i];
            }

            result[data.Length] = value;
            return result;
        }
    }

    /// <summary>
    /// A window of up to 65536 bytes read from the input. bitPosition counts the bits consumed from
    /// the start of the window, and codes are read least-significant bit first.
    /// </summary>
    internal sealed class BitBuffer
    {
        internal int bitPosition;
        internal int bytesFilled;
        internal byte[] window = new byte[65536];

        public void Compact()
        {
            // Drops the whole bytes already consumed, moves the rest to the front, and keeps only
            // the bit offset within the first byte. With bitPosition 75 and 20 bytes filled, 9
            // bytes go and 11 remain, at bit 3.
            int consumed = bitPosition / 8;
            bytesFilled -= consumed;
            ArrayUtil.Copy(window, consumed, window, 0, bytesFilled);
            bitPosition %= 8;
        }

        public bool CanReadCode(int bits)
        {
            // The threshold is bytesFilled rounded down to a multiple of bits, counted in bits.
            // With 10 bytes and 9-bit codes it is 9*8 = 72, so the result is true once 72 bits are
            // consumed.
            int limit = (bytesFilled - bytesFilled % bits) << 3;
            return bitPosition >= limit;
        }

        public int Fill(DataStream input)
        {
            Compact();
            // Holds back one byte of space. A count of 0 or less is returned unchanged so the
            // caller can detect end of input.
            int count = input.Read(window, bytesFilled, window.Length - bytesFilled - 1);
            if (count <= 0)
            {
                return count;
            }

            bytesFilled += count;
            return count;
        }

        public int AvailableBits()
        {
            // Equals bytesFilled*8 minus bitPosition: the bits in the window not yet consumed.
            return (bytesFilled - bitPosition / 8) * 8 - bitPosition % 8;
        }

        public int ReadBits(int bits)
        {
            int offset = bitPosition / 8;
            // Combines three bytes from the current byte, little-endian, shifts out the bits
            // already used and masks to the code width, so at most 17 bits can be read. For
            // example, bitPosition 9 with 9 bits reads from byte 1, shifted right by 1.
            int value = (((window[offset] & 255) | ((window[offset + 1] & 255) << 8) | ((window[offset + 2] & 255) << 16)) >> (bitPosition % 8)) & ~(-1 << bits);
            bitPosition += bits;
            return value;
        }

        /// <summary>
        /// Rounds bitPosition up to the next multiple of bits*8. With 9-bit codes and position 100,
        /// the 72-bit group gives 144; a position already on a boundary, such as 0 or 72, is left
        /// as is.
        /// </summary>
        public void AlignBits(int bits)
        {
            int blockBits = bits * 8;
            bitPosition = bitPosition - 1 + blockBits - (bitPosition - 1 + blockBits) % blockBits;
        }
    }
}
