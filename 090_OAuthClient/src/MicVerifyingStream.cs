/*
 * Provides streams and writers for signed and encrypted message handling. MicVerifyingStream
 * passes a message through while digesting the prepended header text and every body byte, and at
 * end of stream can write an XML record holding the resulting MIC. CrLfNormalizingStream buffers a
 * source and can rewrite lone LF bytes as CRLF. DecodingWriter and CmsDecryptor run raw input
 * through PEM and Base64 detection into an Inflater constructed with the processor itself, and
 * both gather written bytes in a 64 KiB pending buffer before passing them on. CmsDecryptor builds
 * its cipher on the first Write from the parsed enveloped data and a matched RecipientInfo, and
 * Finish must come last to drain leftovers and the final block.
 */
namespace OAuthClient
{
    using System;

    internal sealed partial class MicVerifyingStream : DataStream
    {
        /// <summary>
        /// Selects the digest: 1, 2, 3, 4, 5 and 6 map to sha1, md5, sha-224, sha-256, sha-384 and
        /// sha-512 in both InitHash and GetContentMic; any other value leaves hash null, so no
        /// digest is produced.
        /// </summary>
        private int micAlgorithm;
        /// <summary>
        /// position is the next unread index into buffer and count the number of valid bytes; count
        /// drops to zero or below once the source is exhausted, which ReadByte and ReadRange treat
        /// as end of data.
        /// </summary>
        private int position;
        private int count;
        /// <summary>
        /// Set by the first OnEndOfStream, so repeated reads past the end neither finalize the
        /// digest twice nor rewrite the MDN file.
        /// </summary>
        private bool finished;
        /// <summary>
        /// Stays null until the end of the source is reached with a hash present; GetDigest,
        /// GetDigestDecoded and GetContentMic all read it.
        /// </summary>
        private byte[] digest;
        private DataStream source;
        private HashAlgorithmWrapper hash;
        /// <summary>
        /// Holds the header bytes first, then each block read from the source; its 0x10000 length
        /// is also the request size FillBuffer passes to the source.
        /// </summary>
        private byte[] buffer = new byte[0x10000];
        /// <summary>
        /// Empty values mean no MDN file is written at end of stream; only mdnDirectory is tested
        /// for that.
        /// </summary>
        private string mdnDirectory = "";
        private string mdnOptions = "";
        private string mdnFileName = "";
        private string customData = "";

        /// <summary>
        /// The header text is made to end with a blank line, digested and queued in buffer, so the
        /// first bytes a reader gets, and the first bytes hashed, are the headers plus the closing
        /// CRLF CRLF; body bytes are digested later as FillBuffer pulls them.
        /// </summary>
        public MicVerifyingStream(DataStream source, string headers, int micAlgorithm)
        {
            this.source = source;
            this.micAlgorithm = micAlgorithm;
            this.InitHash();
            // Example: "A: b" gets "\r\n\r\n" appended, while "A: b\r\n" gets one more "\r\n".
            // Text already ending in a blank line, or empty text, is left as it is, so empty
            // headers add nothing to the digest.
            if (headers.Length > 0 && !headers.EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                if (!headers.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    headers = headers + "\r\n\r\n";
                }
                else
                {
                    headers = headers + "\r\n";
                }
            }
            byte[] headerBytes = StringUtil.aC(headers);
            // Hashing the headers here, before any body byte is read, keeps the digest input in
            // the same order as the bytes returned to the caller.
            this.UpdateHash(headerBytes);
            BufferCopier.H(headerBytes, 0, this.buffer, 0, headerBytes.Length);
            // position stays 0, so the headers are served before FillBuffer is first called.
            this.count = headerBytes.Length;
        }

        /// <summary>
        /// Must be called before the source is read to its end, because OnEndOfStream reads these
        /// values once and never again.
        /// </summary>
        public void SetMdnContext(string mdnDirectory, string mdnOptions, string mdnFileName, string customData)
        {
            this.mdnDirectory = mdnDirectory;
            this.mdnOptions = mdnOptions;
            this.mdnFileName = mdnFileName;
            this.customData = customData;
        }

        /// <summary>
        /// Returns null until reading has reached end of stream, and stays null whenever
        /// micAlgorithm selected no hash.
        /// </summary>
        public byte[] GetDigest()
        {
            return this.digest;
        }

        public byte[] GetDigestDecoded()
        {
            if (this.digest != null)
            {
                return StringUtil.D(this.digest, false);
            }
            return null;
        }

        /// <summary>
        /// At the end of the buffered data it refills from the source; a fill that yields zero or
        /// fewer bytes leaves count non-positive and -1 is returned. The 0xff mask keeps results in
        /// 0 to 255, so a 0xFF byte is not confused with -1.
        /// </summary>
        public override int ReadByte()
        {
            if (this.position >= this.count)
            {
                this.FillBuffer();
            }
            if (this.count <= 0)
            {
                return -1;
            }
            return (this.buffer[this.position++] & 0xff);
        }

        public override int Read(byte[] data)
        {
            return this.ReadRange(data, 0, data.Length);
        }

        /// <summary>
        /// One byte is read first so an exhausted stream reports -1 rather than 0; then buffered
        /// runs are copied until length bytes are delivered or the source ends, in which case the
        /// shorter total is returned. Example: length 100 with 30 bytes left after the first byte
        /// gives chunk 30, a refill, and up to 69 more.
        /// </summary>
        public override int ReadRange(byte[] data, int offset, int length)
        {
            int value = this.ReadByte();
            if (value == -1)
            {
                return -1;
            }
            data[offset] = (byte) value;
            int total = 1;
            while (total < length)
            {
                if (this.position >= this.count)
                {
                    this.FillBuffer();
                }
                if (this.count <= 0)
                {
                    break;
                }
                // chunk is the smaller of what the caller still wants and what remains buffered.
                int chunk = Math.Min(length - total, this.count - this.position);
                ArrayHelper.V(this.buffer, this.position, data, offset + total, chunk);
                total += chunk;
                this.position += chunk;
            }
            return total;
        }

        public override int Available()
        {
            return this.source.Available();
        }

        public override void Close()
        {
            this.source.Close();
        }

        /// <summary>
        /// Each refill overwrites buffer from index 0 and hashes exactly the bytes just read, so
        /// every body byte is digested once and in order; a non-positive read goes to OnEndOfStream
        /// instead.
        /// </summary>
        private void FillBuffer()
        {
            this.count = this.source.ReadRange(this.buffer, 0, this.buffer.Length);
            this.position = 0;
            if (this.count <= 0)
            {
                this.OnEndOfStream();
            }
            else
            {
                this.UpdateHash(this.buffer, 0, this.count);
            }
        }

        /// <summary>
        /// Each supported code constructs one HashAlgorithmWrapper by name, and q() is then called
        /// on it. Code 2 yields no hash while ConfigBase.gwl is set, and unknown codes yield none.
        /// Any exception here is rethrown as a CryptoException with code 0x27ec.
        /// </summary>
        private void InitHash()
        {
            try
            {
                if ((this.micAlgorithm == 2) && !ConfigBase.gwl)
                {
                    this.hash = new HashAlgorithmWrapper("md5");
                }
                if (this.micAlgorithm == 1)
                {
                    this.hash = new HashAlgorithmWrapper("sha1");
                }
                if (this.micAlgorithm == 4)
                {
                    this.hash = new HashAlgorithmWrapper("sha-256");
                }
                if (this.micAlgorithm == 5)
                {
                    this.hash = new HashAlgorithmWrapper("sha-384");
                }
                if (this.micAlgorithm == 6)
                {
                    this.hash = new HashAlgorithmWrapper("sha-512");
                }
                if (this.micAlgorithm == 3)
                {
                    this.hash = new HashAlgorithmWrapper("sha-224");
                }
                if (this.hash != null)
                {
                    this.hash.q();
                }
            }
            catch (Exception exception)
            {
                throw new CryptoException(0x27ec, "Unknown crypto error: " + CryptoException.H(exception));
            }
        }

        /// <summary>
        /// Both UpdateHash overloads do nothing while hash is null, so streams without a supported
        /// algorithm still pass their data through.
        /// </summary>
        private void UpdateHash(byte[] data)
        {
            if (this.hash != null)
            {
                this.hash.c(data);
            }
        }

        private void UpdateHash(byte[] data, int offset, int length)
        {
            if (this.hash != null)
            {
                this.hash.Y(data, offset, length);
            }
        }

        /// <summary>
        /// Runs its body at most once. It stores hash.B() in digest, then writes an XML record only
        /// when mdnDirectory is non-empty; the record holds the content MIC, the MDN options and
        /// optionally customData, in that element order.
        /// </summary>
        private void OnEndOfStream()
        {
            if (!this.finished)
            {
                this.finished = true;
                if (this.hash != null)
                {
                    this.digest = this.hash.B();
                }
                if (!this.mdnDirectory.Equals(""))
                {
                    HeaderWriter xml = new HeaderWriter();
                    xml.dQ("<AsyncMDNVerificationData>\n");
                    // GetContentMic reads digest, so digest has to be assigned above before this
                    // line; its text already ends in CRLF, which ends up inside the element.
                    xml.dQ("<OriginalContentMIC>" + this.GetContentMic() + "</OriginalContentMIC>\n");
                    xml.dQ("<OriginalMDNOptions>" + this.mdnOptions + "</OriginalMDNOptions>\n");
                    if (!StringUtil.al(this.customData))
                    {
                        xml.dQ("<CustomData>" + this.customData + "</CustomData>\n");
                    }
                    xml.dQ("</AsyncMDNVerificationData>\n");
                    // The output file is located from mdnDirectory and mdnFileName together.
                    FileInfoPath path = new FileInfoPath(this.mdnDirectory, this.mdnFileName);
                    byte[] bytes = StringUtil.aC(xml.V());
                    FileByteSink sink = null;
                    try
                    {
                        sink = new FileByteSink(path);
                        sink.ms(bytes, 0, bytes.Length);
                    }
                    catch (System.IO.IOException exception)
                    {
                        // An IOException while opening or writing becomes a CryptoException with
                        // code 0x2976 that wraps the original exception.
                        throw new CryptoException(exception, 0x2976, CryptoException.H(exception));
                    }
                    finally
                    {
                        // IOExceptions from the sink.An() call are swallowed, so they neither
                        // replace an exception already in flight nor turn a completed write into a
                        // failure.
                        try
                        {
                            if (sink != null)
                            {
                                sink.An();
                            }
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds StringUtil.bY of the decoded digest, then ", ", the algorithm name and CRLF; for
        /// code 4 the text ends in ", sha-256\r\n". An empty string is returned while digest is
        /// null.
        /// </summary>
        public string GetContentMic()
        {
            string str = "";
            if (this.digest != null)
            {
                str = str + StringUtil.bY(this.GetDigestDecoded());
                if (this.micAlgorithm == 2)
                {
                    str = str + ", md5\r\n";
                }
                else if (this.micAlgorithm == 1)
                {
                    str = str + ", sha1\r\n";
                }
                else if (this.micAlgorithm == 4)
                {
                    str = str + ", sha-256\r\n";
                }
                else if (this.micAlgorithm == 5)
                {
                    str = str + ", sha-384\r\n";
                }
                else if (this.micAlgorithm == 6)
                {
                    str = str + ", sha-512\r\n";
                }
                else if (this.micAlgorithm == 3)
                {
                    str = str + ", sha-224\r\n";
                }
            }
            return str;
        }
    }

    internal sealed partial class CrLfNormalizingStream : DataStream
    {
        /// <summary>
        /// position indexes the next unread byte in buffer and length counts valid bytes; when
        /// position reaches length FillBuffer runs, and length 0 after a fill means the source is
        /// done.
        /// </summary>
        private int position;
        private int length;
        private DataStream source;
        /// <summary>
        /// When false, FillBuffer copies source bytes unchanged; only the two-argument constructor
        /// can set it.
        /// </summary>
        private bool normalize;
        /// <summary>
        /// Starts at 4096 bytes; normalization or Unread can swap in a larger array.
        /// </summary>
        private byte[] buffer = new byte[0x1000];

        public CrLfNormalizingStream(DataStream source)
        {
            this.source = source;
        }

        public CrLfNormalizingStream(DataStream source, bool normalize) : this(source)
        {
            this.normalize = normalize;
        }

        /// <summary>
        /// Adds the buffered but unread bytes to the source's own figure and clamps a negative sum
        /// to 0.
        /// </summary>
        public override int Available()
        {
            int available = ((this.length - this.position) + this.source.Available());
            if (available <= 0)
            {
                return 0;
            }
            return available;
        }

        /// <summary>
        /// Loops, refilling as needed, until count bytes are delivered. At end of source it returns
        /// what was gathered, or -1 if nothing was, so a positive count never yields 0. Example:
        /// count 10 with 4 bytes buffered copies 4, refills, then copies up to 6 more.
        /// </summary>
        public override int ReadRange(byte[] data, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                if (this.position >= this.length)
                {
                    this.FillBuffer();
                    if (this.length == 0)
                    {
                        if (total != 0)
                        {
                            return total;
                        }
                        return -1;
                    }
                }
                int chunk = count - total;
                if ((this.length - this.position) < chunk)
                {
                    chunk = this.length - this.position;
                }
                BufferCopier.H(this.buffer, this.position, data, offset, chunk);
                this.position += chunk;
                offset += chunk;
                total += chunk;
            }
            return total;
        }

        public override int Read(byte[] data)
        {
            return this.ReadRange(data, 0, data.Length);
        }

        /// <summary>
        /// Unlike ReadRange, end of data throws an IOException instead of returning -1, so callers
        /// must know that data remains before calling.
        /// </summary>
        public override int ReadByte()
        {
            if (this.position >= this.length)
            {
                this.FillBuffer();
                if (this.length == 0)
                {
                    throw new System.IO.IOException("No more data.");
                }
            }
            return (this.buffer[this.position++] & 0xff);
        }

        public override void Close()
        {
            this.source.Close();
        }

        /// <summary>
        /// Pushes data back in front of the unread bytes so the next reads return it first. The new
        /// array holds data followed by the unread part of buffer and is at least 4096 bytes.
        /// Example: 3 bytes pushed back with 10 unread gives total 13 in a 4096-byte array,
        /// position 0 and length 13.
        /// </summary>
        public void Unread(byte[] data)
        {
            int total = (data.Length + this.length) - this.position;
            byte[] dst = new byte[(total > 0x1000) ? total : 0x1000];
            BufferCopier.H(data, 0, dst, 0, data.Length);
            BufferCopier.H(this.buffer, this.position, dst, data.Length, this.length - this.position);
            this.buffer = dst;
            this.position = 0;
            this.length = total;
        }

        /// <summary>
        /// Resets position and length before every read, so any unread bytes left in buffer are
        /// dropped; the read methods only call this once position has reached length.
        /// </summary>
        private void FillBuffer()
        {
            if (this.normalize)
            {
                this.position = this.length = 0;
                // Only 0xfff bytes are requested, leaving one slot free for the extra byte read
                // below.
                this.length = this.source.ReadRange(this.buffer, this.position, 0xfff);
                // A source reporting end with -1 is mapped to length 0, the value ReadRange and
                // ReadByte test for.
                if (this.length < 0)
                {
                    this.length = 0;
                }
                if (this.length > 0)
                {
                    // If the chunk ends in CR (13), one more byte is pulled in so a CR LF pair is
                    // never split across two fills; otherwise that LF would open the next buffer
                    // at index 0 and be treated as lone.
                    if ((this.buffer[this.length - 1] == 13) && (this.source.ReadRange(this.buffer, this.length, 1) == 1))
                    {
                        this.length++;
                    }
                    // Lone LF bytes (10 not preceded by 13) are replaced: start marks the first
                    // byte not yet handed to normalized, the range before the LF goes over, "\r\n"
                    // is added in its place and start moves past the LF. Example: a LF b becomes a
                    // CR LF b, while a CR LF b is left unchanged.
                    MemoryBuffer normalized = new MemoryBuffer(this.length);
                    int start = 0;
                    for (int i = 0; i < this.length; i++)
                    {
                        if (this.buffer[i] == 10)
                        {
                            // An LF at index 0 always counts as lone, since the byte before it
                            // belonged to an earlier fill; the CR look-ahead above keeps a real CR
                            // LF pair from landing here.
                            if ((i == 0) || ((i > 0) && (this.buffer[i - 1] != 13)))
                            {
                                normalized.P(this.buffer, start, i);
                                normalized.V("\r\n");
                                start = i + 1;
                            }
                            continue;
                        }
                    }
                    // Hands over the bytes after the last lone LF, or the whole chunk when there
                    // was none.
                    if (start < this.length)
                    {
                        normalized.P(this.buffer, start, this.length);
                    }
                    // The result grows by one byte per lone LF, so it can exceed 4096 bytes; a
                    // result that fits is copied into the existing array, while a larger one
                    // replaces buffer, and length is then taken from normalized.
                    if (normalized.r() <= 0x1000)
                    {
                        BufferCopier.H(normalized.t(), 0, this.buffer, 0, normalized.r());
                    }
                    else
                    {
                        this.buffer = normalized.t();
                    }
                    this.length = normalized.r();
                }
            }
            else
            {
                this.position = this.length = 0;
                this.length = this.source.ReadRange(this.buffer, this.position, 0x1000);
                if (this.length < 0)
                {
                    this.length = 0;
                }
            }
        }
    }

    /// <summary>
    /// Feeds incoming bytes, after any PemDetector substitution and optional Base64 decoding, into
    /// an Inflater, and batches whatever reaches Write before forwarding it through a ChunkReader
    /// to an IDataSink; Finish must be the last call.
    /// </summary>
    internal sealed class DecodingWriter : StreamProcessorBase
    {
        private IDataSink sink;
        private Inflater inflater;
        private int pendingCount;
        private Base64Decoder base64;
        /// <summary>
        /// Chooses sink.ys over sink.yv for every forwarded piece.
        /// </summary>
        private bool useSecondaryWrite;
        /// <summary>
        /// Bytes the inflater did not consume on the previous Decode call; they are placed in front
        /// of the next input.
        /// </summary>
        private byte[] remainder = new byte[0];
        /// <summary>
        /// Write gathers bytes here until adding a call's bytes would reach 0x10000.
        /// </summary>
        private byte[] pending = new byte[0x10000];
        private ChunkReader chunkReader = new ChunkReader();
        private PemDetector pemDetector = new PemDetector();

        internal DecodingWriter(IDataSink sink, string headers, bool useSecondaryWrite)
        {
            this.sink = sink;
            this.useSecondaryWrite = useSecondaryWrite;
            this.inflater = new Inflater(this);
            // The header search ignores case through invariant lower-casing but needs exactly one
            // space after the colon; any other spacing leaves Base64 decoding off unless
            // PemDetector switches it on later.
            headers = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (headers.Contains("content-transfer-encoding: base64"))
            {
                this.base64 = new Base64Decoder();
            }
        }

        /// <summary>
        /// Returns how many bytes of the combined input the inflater consumed this call, a figure
        /// that includes leftover bytes from earlier calls; 0 is returned when PemDetector reports
        /// an empty range.
        /// </summary>
        public int Decode(byte[] data, int offset, int length)
        {
            try
            {
                // When pemDetector.H accepts the input, its own array, offset and length replace
                // the caller's, and if pemDetector.i() is true Base64 decoding is switched on for
                // this and every later call.
                if (this.pemDetector.H(data, offset, length))
                {
                    data = this.pemDetector.H();
                    offset = this.pemDetector.g();
                    length = this.pemDetector.S();
                    if (length == 0)
                    {
                        return 0;
                    }
                    if ((this.base64 == null) && this.pemDetector.i())
                    {
                        this.base64 = new Base64Decoder();
                    }
                }
                // After Base64 decoding, offset and length describe the whole decoded array.
                if (this.base64 != null)
                {
                    data = this.base64.H(data, offset, length);
                    offset = 0;
                    length = data.Length;
                }
                // Leftover bytes go first so the inflater sees one contiguous sequence, and
                // whatever it leaves unconsumed is kept for the next call. Example: 5 leftover
                // bytes plus 100 new ones give 105; if 90 are consumed, 15 remain.
                byte[] combined = new byte[this.remainder.Length + length];
                BufferCopier.H(this.remainder, 0, combined, 0, this.remainder.Length);
                BufferCopier.H(data, offset, combined, this.remainder.Length, length);
                int consumed = this.inflater.bd(combined, 0);
                this.remainder = new byte[combined.Length - consumed];
                BufferCopier.H(combined, consumed, this.remainder, 0, combined.Length - consumed);
                return consumed;
            }
            catch (Exception exception)
            {
                // A CryptoException with code 0x1bf keeps that code as a ProcessingException
                // "Missing data."; every other failure becomes code 0x2905.
                if ((exception is CryptoException) && (((CryptoException) exception).H() == 0x1bf))
                {
                    throw new ProcessingException(exception, 0x1bf, "Missing data.");
                }
                throw new ProcessingException(exception, 0x2905, "Decompression failed.");
            }
        }

        /// <summary>
        /// Small writes gather in pending. When pendingCount plus length would reach 0x10000,
        /// pending and the new bytes are joined into one array and sent on with last false, then
        /// pending is emptied. Example: pendingCount 65000 and length 600 give 65600, which is at
        /// least 65536, so one 65600-byte array goes out.
        /// </summary>
        public void Write(byte[] data, int offset, int length)
        {
            if ((this.pendingCount + length) >= this.pending.Length)
            {
                byte[] dst = new byte[this.pendingCount + length];
                BufferCopier.H(this.pending, 0, dst, 0, this.pendingCount);
                BufferCopier.H(data, offset, dst, this.pendingCount, length);
                this.WriteOutput(dst, 0, dst.Length, false);
                this.pendingCount = 0;
            }
            else
            {
                BufferCopier.H(data, offset, this.pending, this.pendingCount, length);
                this.pendingCount += length;
            }
        }

        /// <summary>
        /// Loads the data into chunkReader, then drains it in pieces of up to 64 KiB through a
        /// scratch array, handing every piece to the sink with the same last flag; the loop ends
        /// when chunkReader.N returns 0 or less.
        /// </summary>
        private void WriteOutput(byte[] data, int offset, int length, bool last)
        {
            this.chunkReader.j(data, offset, length);
            int read = 0;
            byte[] buffer = new byte[0x10000];
            while ((read = this.chunkReader.N(buffer, 0, buffer.Length)) > 0)
            {
                if (this.useSecondaryWrite)
                {
                    this.sink.ys(buffer, 0, read, last);
                    continue;
                }
                this.sink.yv(buffer, 0, read, last);
            }
        }

        /// <summary>
        /// Order matters: bytes still held by PemDetector are decoded first, then the remaining
        /// pending bytes go out with last true, then the inflater's m flag must be true or a
        /// ProcessingException with code 0x1bf is thrown, and only after that is chunkReader.q()
        /// called.
        /// </summary>
        public void Finish()
        {
            byte[] rest = this.pemDetector.q();
            if (rest != null)
            {
                this.Decode(rest, 0, rest.Length);
            }
            if (this.pendingCount > 0)
            {
                this.WriteOutput(this.pending, 0, this.pendingCount, true);
            }
            if (!this.inflater.m)
            {
                throw new ProcessingException(0x1bf, "No more data.");
            }
            this.chunkReader.q();
        }
    }

    /// <summary>
    /// Decrypts enveloped content: input passes PEM and Base64 detection into an Inflater, the
    /// first Write builds a symmetric decryptor from the parsed EnvelopedData and a matching
    /// RecipientInfo, and ciphertext is then decrypted in block-aligned runs, or in one piece for
    /// AES-GCM, with plaintext sent to sink.yR.
    /// </summary>
    internal sealed class CmsDecryptor : StreamProcessorBase
    {
        private IDataSink sink;
        private Inflater inflater;
        private System.Security.Cryptography.ICryptoTransform decryptor;
        /// <summary>
        /// tail holds the ciphertext DecryptBlocks held back, tailLength bytes of it valid; it is
        /// sized to one input block once the decryptor exists, and after any DecryptBlocks call it
        /// holds between one byte and a full block.
        /// </summary>
        private int tailLength;
        private byte[] tail;
        private int pendingCount;
        private Base64Decoder base64;
        private string contentAlgorithm;
        private string recipientCert;
        private string keyAlgorithm;
        /// <summary>
        /// Set when key unwrapping failed and a substitute key was used; Finish then tolerates a
        /// failure of the final block.
        /// </summary>
        private bool fallbackKeyUsed;
        /// <summary>
        /// When true, a RecipientInfo using rsaEncryption (PKCS#1 v1.5) is refused.
        /// </summary>
        private bool requireOaep;
        private int keyBits;
        private IDecryptionListener listener;
        private ILogger2 logger;
        /// <summary>
        /// Fixed on the first Write; in this mode every ciphertext byte collects in aeadInput and
        /// nothing reaches the sink until Finish.
        /// </summary>
        private bool aeadMode;
        private MemoryBuffer aeadInput;
        /// <summary>
        /// Certificates tried when matching RecipientInfos; the constructor's certificate comes
        /// first and AddCertificate appends more.
        /// </summary>
        private DirEntryList certificates = new DirEntryList();
        /// <summary>
        /// Maps X.500 attribute OIDs to short names such as CN and OU; filled in the constructor.
        /// </summary>
        protected internal System.Collections.Hashtable oidNames = new System.Collections.Hashtable();
        private byte[] remainder = new byte[0];
        private byte[] pending = new byte[0x10000];
        /// <summary>
        /// While detectEncoding is true and no PEM input was found, FeedInput gathers input in
        /// sniffBuffer until at least 512 bytes are present, then tests once for Base64;
        /// sniffBuffer becomes null after that.
        /// </summary>
        private bool detectEncoding = true;
        private MemoryBuffer sniffBuffer = new MemoryBuffer();
        private PemDetector pemDetector = new PemDetector();
        private string recipientCertBlob = "";
        /// <summary>
        /// Enables the substitute-key path; SetFallbackAllowed also resets fallbackKeyUsed.
        /// </summary>
        private bool fallbackAllowed = true;
        /// <summary>
        /// Scratch buffer reused by DecryptBlocks and cleared at the start of each call.
        /// </summary>
        private MemoryBuffer work = new MemoryBuffer();

        /// <summary>
        /// Throws when the certificate is null or certificate.gi() is false, and, when neither
        /// recipientCert nor recipientCertBlob is given, when the certificate's gw() value is null
        /// or empty. The OID table is filled before these checks.
        /// </summary>
        internal CmsDecryptor(IDecryptionListener listener, IDataSink sink, IProgressHandler certificate, string recipientCert, string recipientCertBlob)
        {
            this.listener = listener;
            this.sink = sink;
            this.certificates.Clear();
            this.certificates.Add(certificate);
            this.inflater = new Inflater(this);
            this.recipientCert = recipientCert;
            this.recipientCertBlob = recipientCertBlob;
            this.fallbackAllowed = true;
            this.fallbackKeyUsed = false;
            ArrayHelper.S(this.oidNames, "1.2.840.113549.1.9.1", "E");
            ArrayHelper.S(this.oidNames, "2.5.4.3", "CN");
            ArrayHelper.S(this.oidNames, "2.5.4.6", "C");
            ArrayHelper.S(this.oidNames, "2.5.4.7", "L");
            ArrayHelper.S(this.oidNames, "2.5.4.8", "S");
            ArrayHelper.S(this.oidNames, "2.5.4.9", "STREET");
            ArrayHelper.S(this.oidNames, "2.5.4.10", "O");
            ArrayHelper.S(this.oidNames, "2.5.4.11", "OU");
            ArrayHelper.S(this.oidNames, "2.5.4.12", "T");
            ArrayHelper.S(this.oidNames, "2.5.4.17", "PostalCode");
            if ((certificate == null) || !certificate.gi())
            {
                throw new CryptoException(0x27ee, "No digital id was specified.");
            }
            string serial = certificate.gw();
            if (((recipientCert == null) || (recipientCert.Length == 0)) && ((recipientCertBlob == null) || (recipientCertBlob.Length == 0)))
            {
                if ((serial == null) || (serial.Length == 0))
                {
                    throw new CryptoException(0x27d9, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
                }
            }
        }

        public void AddCertificate(IProgressHandler certificate)
        {
            this.certificates.Add(certificate);
        }

        public string GetContentAlgorithm()
        {
            return this.contentAlgorithm;
        }

        public string GetKeyAlgorithm()
        {
            return this.keyAlgorithm;
        }

        public void SetFallbackAllowed(bool allowed)
        {
            this.fallbackAllowed = allowed;
            this.fallbackKeyUsed = false;
        }

        public bool IsFallbackKeyUsed()
        {
            return this.fallbackKeyUsed;
        }

        public void SetRequireOaep(bool require)
        {
            this.requireOaep = require;
        }

        public void SetLogger(ILogger2 logger)
        {
            this.logger = logger;
        }

        public int GetKeyBits()
        {
            return this.keyBits;
        }

        /// <summary>
        /// Follows the same flow as DecodingWriter.Decode with Base64 sniffing added: returns 0
        /// while PemDetector reports an empty range or while fewer than 512 bytes have been
        /// gathered, and otherwise the count of combined bytes the inflater consumed.
        /// </summary>
        public int FeedInput(byte[] data, int offset, int length)
        {
            if (this.pemDetector.H(data, offset, length))
            {
                data = this.pemDetector.H();
                offset = this.pemDetector.g();
                length = this.pemDetector.S();
                if (length == 0)
                {
                    return 0;
                }
                if (this.pemDetector.i())
                {
                    Log(this.logger, 1, "INFO", "Input message PEM encoded");
                }
                if ((this.base64 == null) && this.pemDetector.i())
                {
                    // PEM input with pemDetector.i() true turns Base64 decoding on directly, so
                    // sniffing is switched off.
                    this.detectEncoding = false;
                    this.base64 = new Base64Decoder();
                }
            }
            if (this.detectEncoding)
            {
                if (this.sniffBuffer != null)
                {
                    // Each call's bytes go into sniffBuffer; once 0x200 (512) bytes are there, the
                    // whole gathered block becomes this call's input and sniffBuffer is dropped so
                    // later calls skip this step. Example: a 300-byte call returns 0, and a second
                    // 300-byte call goes on with all 600 bytes.
                    this.sniffBuffer.P(data, offset, offset + length);
                    if (this.sniffBuffer.r() < 0x200)
                    {
                        return 0;
                    }
                    data = this.sniffBuffer.t();
                    offset = 0;
                    length = data.Length;
                    this.sniffBuffer = null;
                }
                // The Base64 test runs once per message on the gathered bytes, and its answer
                // holds for the rest of the input.
                if (EncoderSink.Y(data, offset, length))
                {
                    Log(this.logger, 1, "INFO", "Input message Base64 encoded");
                    this.base64 = new Base64Decoder();
                }
                this.detectEncoding = false;
            }
            if (this.base64 != null)
            {
                data = this.base64.H(data, offset, length);
                offset = 0;
                length = data.Length;
            }
            // Unconsumed bytes from earlier calls go in front, as in DecodingWriter.Decode.
            byte[] dst = new byte[this.remainder.Length + length];
            BufferCopier.H(this.remainder, 0, dst, 0, this.remainder.Length);
            BufferCopier.H(data, offset, dst, this.remainder.Length, length);
            int consumed = this.inflater.bd(dst, 0);
            this.remainder = new byte[dst.Length - consumed];
            BufferCopier.H(dst, consumed, this.remainder, 0, dst.Length - consumed);
            return consumed;
        }

        /// <summary>
        /// The first call builds the decryptor from the already parsed envelope, so the inflater
        /// must have parsed the EnvelopedData before Write is reached. A PassThroughCipher
        /// decryptor selects AEAD mode, where all input is buffered; otherwise bytes gather in
        /// pending and reach DecryptBlocks in runs of at least 64 KiB until Finish.
        /// </summary>
        public void Write(byte[] data, int offset, int length)
        {
            if (this.decryptor == null)
            {
                this.InitializeDecryptor();
                this.aeadMode = this.decryptor is PassThroughCipher;
                if (this.aeadMode)
                {
                    this.aeadInput = new MemoryBuffer();
                }
            }
            if (this.aeadMode)
            {
                this.BufferAeadInput(data, offset, length);
                return;
            }
            if ((this.pendingCount + length) >= this.pending.Length)
            {
                byte[] dst = new byte[this.pendingCount + length];
                BufferCopier.H(this.pending, 0, dst, 0, this.pendingCount);
                BufferCopier.H(data, offset, dst, this.pendingCount, length);
                this.DecryptBlocks(dst, 0, dst.Length);
                this.pendingCount = 0;
            }
            else
            {
                BufferCopier.H(data, offset, this.pending, this.pendingCount, length);
                this.pendingCount += length;
            }
        }

        private void BufferAeadInput(byte[] data, int offset, int length)
        {
            this.aeadInput.P(data, offset, offset + length);
        }

        /// <summary>
        /// Completes AES-GCM: reads the nonce from the AES parameters and the tag from the parsed
        /// content, builds the additional data from content.w when it has a header, passes both to
        /// the decryptor, then decrypts all buffered ciphertext in one TransformFinalBlock and
        /// sends the result with last true.
        /// </summary>
        private void FinishAeadDecryption()
        {
            EnvelopedContent content = (EnvelopedContent) this.inflater.Y.t;
            byte[] offset = ((AesParams) content.X.q.dqq).d.n;
            byte[] tag = content.h.n;
            MemoryBuffer subject = new MemoryBuffer();
            if (content.w.H != null)
            {
                byte[] array = content.w.H;
                subject.Y(array);
                subject.Y(content.w.n);
                // A two-byte header whose second byte is 0x80 uses the BER indefinite-length form,
                // so two zero bytes are appended as its end-of-contents marker.
                if ((array.Length == 2) && (array[1] == 0x80))
                {
                    subject.Y(new byte[2]);
                }
                // A leading 0xA1 tag is rewritten to 0x31, the universal SET tag, before the bytes
                // serve as additional data.
                if (subject.PO(0) == 0xa1)
                {
                    subject.M()[0] = 0x31;
                }
            }
            try
            {
                // The cast target depends on ConfigBase.gwl; the tag length is passed in bits, so
                // a 16-byte tag gives 128.
                if (ConfigBase.gwl)
                {
                    ((hAC.AesGcmCipher) this.decryptor).nT(offset, subject.t(), tag, tag.Length * 8);
                }
                else
                {
                    ((hQu.AesGcmCipherAlt) this.decryptor).nT(offset, subject.t(), tag, tag.Length * 8);
                }
            }
            catch (Exception exception)
            {
                throw new CryptoException(0x282c, "Failed to decrypt AES-GCM encrypted data: " + CryptoException.H(exception));
            }
            // data starts as ConfigBase.Q and is replaced by the decryption result; any failure
            // throws, so the preset value is never sent from here.
            byte[] data = ConfigBase.Q;
            try
            {
                data = this.decryptor.TransformFinalBlock(this.aeadInput.M(), 0, this.aeadInput.r());
            }
            catch (Exception exception2)
            {
                throw new CryptoException(0x27ec, "Unknown AES-GCM crypto error: " + CryptoException.H(exception2));
            }
            this.sink.yR(data, 0, data.Length, true);
        }

        /// <summary>
        /// Both issuer forms go through JwtSigner.UD before an ordinal, case-sensitive string
        /// comparison; the recipient side is first rendered with JwtSigner.r.
        /// </summary>
        private static bool IssuerMatches(string issuer, RecipientIdentifier recipient)
        {
            string expected = JwtSigner.UD(JwtSigner.r(recipient.V.d));
            string actual = JwtSigner.UD(issuer);
            return expected.Equals(actual);
        }

        /// <summary>
        /// Runs once, from the first Write. It gathers the identity to look for, checks that the
        /// parsed content is EnvelopedData with a supported content algorithm and an IV of the
        /// right length, picks a RecipientInfo, recovers the content key with RSA (PKCS#1 v1.5 or
        /// OAEP) and creates the symmetric decryptor. Any failure is rethrown as a CryptoException
        /// with code 0x27d0 whose message includes the inner code.
        /// </summary>
        private void InitializeDecryptor()
        {
            Log(this.logger, 1, "DECRYPT", "Initializing decryptor");
            string issuer = "";
            byte[] serial = null;
            byte[] subjectKeyId = null;
            try
            {
                // An explicit recipientCert takes priority over recipientCertBlob; the issuer,
                // serial and key identifier read from either are what the matching below looks
                // for.
                if ((this.recipientCert != null) && (this.recipientCert.Length > 0))
                {
                    IProgressHandler fileCert = new IProgressHandler(7, this.recipientCert, "", "*");
                    issuer = fileCert.ge();
                    serial = StringUtil.bt(fileCert.gw());
                    subjectKeyId = fileCert.ya();
                }
                else if ((this.recipientCertBlob != null) && (this.recipientCertBlob.Length > 0))
                {
                    IProgressHandler blobCert = new IProgressHandler(6, this.recipientCertBlob, "", "*");
                    issuer = blobCert.ge();
                    serial = StringUtil.bt(blobCert.gw());
                    subjectKeyId = blobCert.ya();
                }
                else
                {
                    // Without an explicit recipient, at least one supplied certificate must carry
                    // a serial or a key identifier; each property stops being tested once any
                    // certificate supplies it.
                    bool noSerial = true;
                    bool noKeyId = true;
                    for (int j = 0; j < this.certificates.Count; j++)
                    {
                        IProgressHandler candidate = (IProgressHandler) this.certificates[j];
                        if (noSerial)
                        {
                            noSerial = StringUtil.al(candidate.gw());
                        }
                        if (noKeyId)
                        {
                            noKeyId = (candidate.ya() == null) || (candidate.ya().Length == 0);
                        }
                    }
                    if (noSerial && noKeyId)
                    {
                        throw new CryptoException(0x27d9, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
                    }
                }
                if (!(this.inflater.Y.t is EnvelopedData))
                {
                    throw new CryptoException(0x27d1, "Data is not encrypted data!");
                }
                EnvelopedData envelope = (EnvelopedData) this.inflater.Y.t;
                LogEnvelope(this.logger, envelope, "DECRYPT");
                // Only plain data (1.2.840.113549.1.7.1) is accepted as the encrypted content
                // type.
                if (!envelope.X.c.y.Equals("1.2.840.113549.1.7.1"))
                {
                    throw new CryptoException(0x27d1, "Unrecognized encrypted content type.");
                }
                this.contentAlgorithm = envelope.X.q.d.y;
                // Accepted content algorithms: 3DES-CBC, RC2-CBC, RC4, DES-CBC,
                // AES-128/192/256-CBC and AES-128/192/256-GCM; anything else fails with 0x27d2.
                if (!this.contentAlgorithm.Equals("1.2.840.113549.3.7") && !this.contentAlgorithm.Equals("1.2.840.113549.3.2")
                    && !this.contentAlgorithm.Equals("1.2.840.113549.3.4") && !this.contentAlgorithm.Equals("1.3.14.3.2.7")
                    && !this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") && !this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22")
                    && !this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42") && !this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6")
                    && !this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26") && !this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
                {
                    throw new CryptoException(0x27d2, "Unrecognized encryption algorithm.");
                }
                EncryptionParameters parameters = envelope.X.q.dqq;
                byte[] offset = null;
                // offset receives the IV: straight from the parameters for 3DES, DES and AES-CBC,
                // from the nested AES parameters for GCM, and from decoded RC2 parameters for RC2;
                // for RC4 it stays null.
                if (this.contentAlgorithm.Equals("1.2.840.113549.3.7") || this.contentAlgorithm.Equals("1.3.14.3.2.7")
                    || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22")
                    || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                {
                    offset = parameters.n;
                }
                else if (this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26")
                    || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
                {
                    offset = ((AesParams) parameters).d.n;
                }
                else if (this.contentAlgorithm.Equals("1.2.840.113549.3.2"))
                {
                    byte[] encoded = parameters.N();
                    RC2Params rc2 = new RC2Params();
                    rc2.j(encoded);
                    offset = rc2.dqp.n;
                    rc2.S();
                }
                // Required IV lengths are 16 for AES-CBC, 12 for AES-GCM and 8 for 3DES, DES and
                // RC2; RC4 and every AES OID skip the 8-byte check.
                if (this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22")
                    || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                {
                    if (offset.Length != 16)
                    {
                        throw new CryptoException(0x27d0, "Length of initialization vector must be 16.");
                    }
                }
                if (this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26")
                    || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
                {
                    if (offset.Length != 12)
                    {
                        throw new CryptoException(0x27d0, "Length of initialization vector for AES-GCM must be 12.");
                    }
                }
                if (!this.contentAlgorithm.Equals("1.2.840.113549.3.4") && !this.contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1", StringComparison.Ordinal) && (offset.Length != 8))
                {
                    throw new CryptoException(0x27d0, "Length of initialization vector must be 8.");
                }
                if (envelope.Y.B() == 0)
                {
                    throw new CryptoException(0x27d0, "No RecipientInfos specified!");
                }
                // index records the last RecipientInfo matched by serial, key identifier or
                // certificate; matched is set only for a decisive match, and candidates lists the
                // recipients tried, for the error text.
                RecipientInfo matched = null;
                int index = -1;
                int certIndex = -1;
                string candidates = "";
                for (int k = 0; k < envelope.Y.B(); k++)
                {
                    RecipientInfo recipient = (RecipientInfo) envelope.Y.E(k);
                    byte[] serialBytes = recipient.w.d.n;
                    byte[] keyId = recipient.c.n;
                    byte[] src = new BigNumber2(1, serialBytes).E();
                    string serialHex = StringUtil.bx(src).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    string issuerName = JwtSigner.r(recipient.w.V.d);
                    string[] from = new string[] { "" };
                    bool serialMatched = false;
                    bool issuerMatched = false;
                    bool keyIdMatched = false;
                    bool certMatched = false;
                    // A serial match alone is not decisive: the issuer must also match, or the
                    // loop continues and index only remembers this recipient as a fallback.
                    if ((serial != null) && JwtSigner.rF(src, serial))
                    {
                        serialMatched = true;
                        issuerMatched = IssuerMatches(issuer, ((RecipientInfo) envelope.Y.E(k)).w);
                        index = k;
                        certIndex = this.certificates.Count - 1;
                        if (issuerMatched)
                        {
                            from[0] = issuer;
                        }
                    }
                    else if (((subjectKeyId != null) && (subjectKeyId.Length != 0)) && BytesEqual(keyId, subjectKeyId))
                    {
                        // A matching subject key identifier is decisive on its own.
                        keyIdMatched = true;
                        index = k;
                        certIndex = this.certificates.Count - 1;
                    }
                    else
                    {
                        // Neither explicit value matched, so the supplied certificates are
                        // searched; a hit replaces issuer and serial with that certificate's
                        // values for logging and the issuer check below.
                        certIndex = this.FindCertificateIndex(((RecipientInfo) envelope.Y.E(k)).w, keyId, this.certificates, from);
                        if (certIndex >= 0)
                        {
                            certMatched = true;
                            index = k;
                            issuer = ((IProgressHandler) this.certificates[certIndex]).ge();
                            serial = StringUtil.bt(((IProgressHandler) this.certificates[certIndex]).gw());
                        }
                    }
                    // The listener hears about every RecipientInfo examined up to the match, with
                    // the confirmed issuer text when known and otherwise the recipient's own
                    // issuer name.
                    if (this.listener != null)
                    {
                        this.listener.mI((from[0].Length > 0) ? from[0] : issuerName, serialHex, StringUtil.bx(keyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), this.contentAlgorithm);
                    }
                    if (!(certMatched || (serialMatched || keyIdMatched)))
                    {
                        certIndex = this.FindCertificateIndex(((RecipientInfo) envelope.Y.E(k)).w, keyId, this.certificates, from);
                        if (certIndex >= 0)
                        {
                            certMatched = true;
                            index = k;
                            issuer = ((IProgressHandler) this.certificates[certIndex]).ge();
                            serial = StringUtil.bt(((IProgressHandler) this.certificates[certIndex]).gw());
                        }
                    }
                    // While no issuer has been confirmed, the current issuer is compared again
                    // with this recipient.
                    if (StringUtil.al(from[0]))
                    {
                        issuerMatched = IssuerMatches(issuer, ((RecipientInfo) envelope.Y.E(k)).w);
                        if (issuerMatched)
                        {
                            from[0] = issuer;
                        }
                    }
                    // Decisive when serial and issuer both match, or when the key identifier or a
                    // certificate matched; the first decisive recipient ends the loop.
                    if (((serialMatched & issuerMatched) || keyIdMatched) || certMatched)
                    {
                        matched = (RecipientInfo) envelope.Y.E(k);
                        break;
                    }
                    candidates = ((candidates + "\r\nRecipient SerialNumber: " + serialHex + ";  ") + "Recipient Issuer: " + ((from[0].Length > 0) ? from[0] : issuerName));
                }
                // With no decisive match, the last recipient matched by serial alone is used.
                if ((matched == null) && (index != -1))
                {
                    matched = (RecipientInfo) envelope.Y.E(index);
                }
                // With no match at all, the full candidate list goes to the listener under code
                // 0x27d9, while the thrown exception carries only a short message.
                if (matched == null)
                {
                    string details = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + candidates;
                    if (this.listener != null)
                    {
                        this.listener.bs(0x27d9, details);
                    }
                    throw new CryptoException(0x27d9, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
                }
                Log(this.logger, 1, "DECRYPT", "RecipientInfo " + index + " Matched");
                Log(this.logger, 1, "DECRYPT", "Matched Issuer      : " + JwtSigner.UD(issuer));
                Log(this.logger, 1, "DECRYPT", "Matched SerialNumber: " + StringUtil.bx(serial));
                Log(this.logger, 1, "DECRYPT", "Encryption algorithm: " + this.contentAlgorithm + " (" + JwtSigner.UM(this.contentAlgorithm) + ")");
                Log(this.logger, 3, "DECRYPT", "EncryptedKey        : (" + matched.dqs.n.Length + " bytes) " + StringUtil.bx(matched.dqs.n));
                byte[] encryptedKey = matched.dqs.n;
                IProgressHandler cert = (IProgressHandler) this.certificates[certIndex];
                byte[] key = null;
                // keyAlgorithm is recorded from the key-encryption OID for GetKeyAlgorithm.
                this.keyAlgorithm = OidMap.c(matched.dqr.d.y);
                bool useOaep = false;
                // rsaEncryption (1.2.840.113549.1.1.1) means PKCS#1 v1.5 and RSAES-OAEP
                // (1.2.840.113549.1.1.7) means OAEP; any other key-encryption algorithm is
                // refused.
                if (matched.dqr.d.y.Equals("1.2.840.113549.1.1.1"))
                {
                    useOaep = false;
                }
                else
                {
                    if (!matched.dqr.d.y.Equals("1.2.840.113549.1.1.7"))
                    {
                        throw new CryptoException(0x27d2, "Unrecognized secret key encryption algorithm (OID: " + matched.dqr.d.y + "). Please use RSA.");
                    }
                    useOaep = true;
                }
                object keyObject = null;
                // The private key form depends on cert.gC(): value 3 goes through JwtSigner.V;
                // otherwise the RSA parameters including private values are exported, with
                // JwtSigner.x used when that export throws.
                if (cert.gC() == 3)
                {
                    keyObject = JwtSigner.V(cert);
                }
                else
                {
                    try
                    {
                        keyObject = JwtSigner.W(cert).ExportParameters(true);
                    }
                    catch (Exception)
                    {
                        keyObject = JwtSigner.x(cert, true);
                    }
                }
                byte[] label = null;
                string oaepMD = null;
                string oaepMGF = null;
                // The OAEP hash, MGF hash and label are each taken from the parameters only when
                // present; absent parts stay null.
                if (useOaep)
                {
                    RsaOaepParams oaepParams = (RsaOaepParams) matched.dqr.dqq;
                    if (oaepParams != null)
                    {
                        if (oaepParams.y != null)
                        {
                            oaepMD = OidMap.g(oaepParams.y.d.y);
                        }
                        if (oaepParams.d != null)
                        {
                            oaepMGF = OidMap.g(oaepParams.d.e.d.y);
                        }
                        if ((oaepParams.r != null) && (oaepParams.r.dqq != null) && (oaepParams.r.dqq.n != null))
                        {
                            label = oaepParams.r.dqq.n;
                        }
                    }
                }
                else if (this.requireOaep)
                {
                    throw new CryptoException(0x27d0, "S/MIME message was not encrypted with RSAES-OAEP.");
                }
                try
                {
                    // For gC() value 1 whose exported parameters lack the private exponent D, the
                    // key is used through the handle from cert.gX(); this needs ConfigBase.g()
                    // true and a non-zero handle, or decryption fails with "No private keys".
                    if ((cert.gC() == 1) && ((((System.Security.Cryptography.RSAParameters) keyObject).D == null) || (((System.Security.Cryptography.RSAParameters) keyObject).D.Length == 0)))
                    {
                        if (!ConfigBase.g() || (cert.gX() == IntPtr.Zero))
                        {
                            throw new CryptoException(0x27d0, "Unable to decrypt data (No private keys)");
                        }
                        IntPtr ptr = cert.gX();
                        CryptoAlgorithm pRSA = new CryptoAlgorithm();
                        pRSA.g(ptr);
                        key = pRSA.g(encryptedKey, useOaep, label, oaepMD, oaepMGF);
                    }
                    else
                    {
                        key = CryptoUtil.s(keyObject, encryptedKey, useOaep, label, oaepMD, oaepMGF);
                    }
                    // Example: a 32-byte content key gives keyBits 256.
                    this.keyBits = key.Length * 8;
                    Log(this.logger, 3, "DECRYPT", "Decrypted secret key: (" + key.Length + " bytes)");
                }
                catch (Exception exception)
                {
                    // For PKCS#1 v1.5 with fallback allowed, a failed unwrap does not stop here: a
                    // buffer of OidMap.H(contentAlgorithm) / 8 bytes is passed to CryptoUtil.ks
                    // and used as the key, and fallbackKeyUsed is set, so a value of 128 gives 16
                    // bytes. A negative value, OAEP, or disabled fallback rethrows the original
                    // exception.
                    if (!useOaep && (this.fallbackAllowed == true))
                    {
                        int keySize = OidMap.H(this.contentAlgorithm);
                        if (keySize < 0)
                        {
                            throw exception;
                        }
                        key = new byte[keySize / 8];
                        CryptoUtil.ks(key);
                        this.fallbackKeyUsed = true;
                    }
                    else
                    {
                        throw exception;
                    }
                }
                // Each accepted content OID maps to one algorithm name; the GCM OIDs also set
                // isGcm.
                System.Security.Cryptography.SymmetricAlgorithm algorithm = null;
                bool isGcm = false;
                if (this.contentAlgorithm.Equals("1.2.840.113549.3.7"))
                {
                    algorithm = CryptoUtil.i("3des");
                }
                else if (this.contentAlgorithm.Equals("1.2.840.113549.3.2"))
                {
                    algorithm = CryptoUtil.i("rc2");
                }
                else if (this.contentAlgorithm.Equals("1.3.14.3.2.7"))
                {
                    algorithm = CryptoUtil.i("des");
                }
                else if (this.contentAlgorithm.Equals("1.2.840.113549.3.4"))
                {
                    algorithm = CryptoUtil.i("rc4");
                }
                else if (this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                {
                    algorithm = CryptoUtil.i("aes");
                }
                else if (this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26") || this.contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
                {
                    algorithm = CryptoUtil.i("aes-gcm");
                    isGcm = true;
                }
                // Block and stream ciphers get PKCS7 padding and CreateDecryptor with the key and
                // the IV in offset; GCM gets no padding and an AEAD decryptor built by nU.
                if (!isGcm)
                {
                    CryptoUtil.c(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
                    this.decryptor = algorithm.CreateDecryptor(key, offset);
                }
                else
                {
                    CryptoUtil.c(algorithm, System.Security.Cryptography.PaddingMode.None);
                    this.decryptor = ((AeadAlgorithm) algorithm).nU(key, offset, null, null);
                }
                // tail is sized to the decryptor's input block, the unit DecryptBlocks holds back.
                this.tail = new byte[this.decryptor.InputBlockSize];
            }
            catch (Exception exception)
            {
                string message = "Unable to decrypt message: " + CryptoException.H(exception);
                if (exception is CryptoException)
                {
                    message = message + " (Code " + ((CryptoException) exception).H() + ")";
                }
                throw new CryptoException(exception, 0x27d0, message);
            }
        }

        /// <summary>
        /// Returns the index of the first certificate whose serial equals the recipient's serial
        /// with a matching issuer, or whose non-empty key identifier equals keyId; -1 when none
        /// matches or the list is null or empty. On a serial match the certificate's issuer goes
        /// into matchedIssuer[0].
        /// </summary>
        private int FindCertificateIndex(RecipientIdentifier recipient, byte[] keyId, DirEntryList certs, string[] matchedIssuer)
        {
            int index = -1;
            if ((certs == null) || (certs.Count == 0))
            {
                return -1;
            }
            byte[] src = new BigNumber2(1, recipient.d.n).E();
            for (int j = 0; j < certs.Count; j++)
            {
                IProgressHandler cert = (IProgressHandler) certs[j];
                string serialHex = cert.gw();
                // An odd-length string gets a leading "0" so it has an even number of digits;
                // "ABC" becomes "0ABC".
                serialHex = ((serialHex.Length % 2) == 1) ? ("0" + serialHex) : serialHex;
                if (!StringUtil.al(serialHex))
                {
                    byte[] certSerial = StringUtil.bt(serialHex);
                    if (JwtSigner.rF(src, certSerial) && IssuerMatches(cert.ge(), recipient))
                    {
                        index = j;
                        matchedIssuer[0] = cert.ge();
                        break;
                    }
                }
                byte[] certKeyId = cert.ya();
                if (((certKeyId != null) && (certKeyId.Length != 0)) && BytesEqual(keyId, certKeyId))
                {
                    index = j;
                    break;
                }
            }
            return index;
        }

        public static void LogEnvelope(ILogger2 logger, EnvelopedData envelope, string category)
        {
            // Writes nothing unless the logger exists, logger.Xe() is at least 2 and logger.XI()
            // is true; encrypted keys appear only at level 3.
            if (((logger != null) && (logger.Xe() >= 2)) && logger.XI())
            {
                Log(logger, 2, category, "RecipientInfo count: " + envelope.Y.B());
                for (int j = 0; j < envelope.Y.B(); j++)
                {
                    RecipientInfo recipient = (RecipientInfo) envelope.Y.E(j);
                    Log(logger, 2, category, "-----BEGIN RecipientInfo " + j + "-----");
                    Log(logger, 2, category, "CMSVersion      : " + recipient.q.y);
                    // Recipients with a non-empty key identifier log that; the others log issuer
                    // and serial instead.
                    if (recipient.c.n.Length != 0)
                    {
                        Log(logger, 2, category, "SubjectKeyIdentifier   : " + StringUtil.bx(recipient.c.n));
                    }
                    else
                    {
                        Log(logger, 2, category, "Issuer          : " + JwtSigner.r(recipient.w.V.d));
                        Log(logger, 2, category, "SerialNumber    : " + StringUtil.bx(recipient.w.d.n));
                    }
                    Log(logger, 2, category, "KeyEncryptionAlg: " + recipient.dqr.d.y + " (" + JwtSigner.UM(recipient.dqr.d.y) + ")");
                    Log(logger, 3, category, "EncryptedKey    : (" + recipient.dqs.n.Length + " bytes) " + StringUtil.bx(recipient.dqs.n));
                    Log(logger, 2, category, "-----END RecipientInfo " + j + "-----");
                }
                Log(logger, 2, category, "ContentEncryptionAlg: " + envelope.X.q.d.y + " (" + JwtSigner.UM(envelope.X.q.d.y) + ") ");
            }
        }

        /// <summary>
        /// Must be the last call. Input still held by PemDetector and a sniff buffer below 512
        /// bytes are fed first, since either may hold ciphertext; then the inflater's m flag must
        /// be true or code 0x1bf is thrown, and the AEAD or block path finishes decryption.
        /// </summary>
        public void Finish()
        {
            byte[] rest = this.pemDetector.q();
            if (rest != null)
            {
                this.FeedInput(rest, 0, rest.Length);
            }
            byte[] data;
            // A message shorter than 512 bytes never crossed the sniffing threshold; setting
            // sniffBuffer to null first makes FeedInput test Base64 on what was gathered rather
            // than gather again.
            if (this.detectEncoding && ((this.sniffBuffer != null) && (this.sniffBuffer.r() > 0)))
            {
                data = this.sniffBuffer.t();
                this.sniffBuffer = null;
                this.FeedInput(data, 0, data.Length);
            }
            if (this.aeadMode)
            {
                if (this.inflater.m != true)
                {
                    throw new CryptoException(0x1bf, "No more data.");
                }
                this.FinishAeadDecryption();
            }
            else
            {
                // Pending bytes go through DecryptBlocks first, which again holds back the final
                // block in tail.
                if (this.pendingCount > 0)
                {
                    this.DecryptBlocks(this.pending, 0, this.pendingCount);
                }
                if (this.inflater.m != true)
                {
                    throw new CryptoException(0x1bf, "No more data.");
                }
                // The held-back block gets TransformFinalBlock, where PKCS7 padding is removed.
                // When a substitute key was used, a failure here is ignored and data keeps
                // ConfigBase.Q, which is still sent with last true.
                data = ConfigBase.Q;
                try
                {
                    data = this.decryptor.TransformFinalBlock(this.tail, 0, this.tailLength);
                }
                catch (Exception)
                {
                    if (this.fallbackKeyUsed != true)
                    {
                        throw new CryptoException(0x27d0, "Could not decode message.");
                    }
                }
                this.sink.yR(data, 0, data.Length, true);
            }
        }

        /// <summary>
        /// Decrypts every whole block except the last, keeping that block or a partial one in tail
        /// for Finish. Example with 16-byte blocks: 8 held plus 40 new gives 48, and 48 % 16 = 0,
        /// so a full 16 is held and 32 are decrypted; 40 in total holds 8 and decrypts 32; exactly
        /// 16 decrypts nothing.
        /// </summary>
        private void DecryptBlocks(byte[] data, int offset, int length)
        {
            this.work.F();
            this.work.P(this.tail, 0, this.tailLength);
            this.work.P(data, offset, offset + length);
            this.tailLength = this.work.r() % this.decryptor.InputBlockSize;
            this.tailLength = (this.tailLength > 0) ? this.tailLength : this.decryptor.InputBlockSize;
            int count = this.work.r() - this.tailLength;
            BufferCopier.H(this.work.t(), count, this.tail, 0, this.tailLength);
            if (count > 0)
            {
                byte[] outputBuffer = new byte[count];
                int written = 0;
                try
                {
                    written = this.decryptor.TransformBlock(this.work.t(), 0, count, outputBuffer, 0);
                }
                catch (Exception exception)
                {
                    throw new CryptoException(0x27ec, "Unknown crypto error: " + CryptoException.H(exception));
                }
                // Only the count TransformBlock reports as written is sent, with last false.
                this.sink.yR(outputBuffer, 0, written, false);
            }
        }

        /// <summary>
        /// Two null arrays compare equal and one null does not; otherwise lengths and every byte
        /// must match.
        /// </summary>
        public static bool BytesEqual(byte[] left, byte[] right)
        {
            if ((left == null) && (right == null))
            {
                return true;
            }
            if ((left == null) || (right == null))
            {
                return false;
            }
            if (left.Length != right.Length)
            {
                return false;
            }
            for (int i = 0; i < left.Length; i++)
            {
                if (left[i] != right[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes only when a logger exists, logger.Xe() is at least level and logger.XI() is true.
        /// </summary>
        private static void Log(ILogger2 logger, int level, string category, string message)
        {
            if ((logger != null) && (logger.Xe() >= level) && logger.XI())
            {
                logger.wJ(level, message, category);
            }
        }
    }
}
