/*
 * Holds the option state and part list of a MIME message parser and decodes individual parts on
 * request. Options are read and written by name through GetOption, and Reset, run from the
 * constructor, puts the settings back to their defaults. DecodePart takes a part's byte range from
 * the current source (a file, the in-memory message or the input stream, chosen by sourceType). It
 * runs that range through the codec and stores the result either in a temporary file or in the
 * part's bjz field. Part data and part-end events are forwarded to the listener when one was
 * supplied.
 */
using System;
using System.IO;

namespace SqlFunctions {
internal sealed class MimeParser : JsonReaderBase {
    public void SetDontFoldHeaders(bool aa)  {
        dontFoldHeaders = aa;
    }

    public bool GetDontFoldHeaders()  {
        return dontFoldHeaders;
    }

    public bool GetAutoJapaneseCharset()  {
        return autoJapaneseCharset;
    }

    public void SetAutoJapaneseCharset(bool aa)  {
        autoJapaneseCharset = aa;
    }

    public bool GetAllowMissingBoundary()  {
        return allowMissingBoundary;
    }

    public void SetAllowMissingBoundary(bool aa)  {
        allowMissingBoundary = aa;
    }

    public bool GetSanitizeFilename()  {
        return sanitizeFilename;
    }

    public void SetSanitizeFilename(bool aa)  {
        sanitizeFilename = aa;
    }

    /// <summary>
    /// Restores the settings and buffers to their defaults and builds a fresh codec and part list;
    /// bodyPart is created last, after the other fields are set.
    /// </summary>
    private void Reset()     {
        codec = new Asn1Writer(null, new object());
        parseState = 0;
        sourceType = 0;
        boundary = "boundary";
        maxParts = 100;            // Should be 100 for backwards compatibility.
        dontQuoteBoundary = false;
        includeHeaders = false;
        allowBlankLine = false;
        messageHeaders = ChannelBase.N;
        message = ChannelBase.N;
        bytesProcessed = 0;
        lineCount = 0;
        dontFoldHeaders = false;
        ignoreInvalidQPEncoding = false;
        atStart = true;
        tempFilePath = "";
        parts = new PathSegmentList();

        inputStream = null;
        rawStream = null;

        requireVersionHeader = false;
        autoJapaneseCharset = false;
        allowMissingBoundary = false;
        sanitizeFilename = false;

        bodyPart = CreateBodyPart();
    }

    /// <summary>
    /// Dispatches a named option. Where aa.f() is true the current value is returned as text;
    /// otherwise the new value is stored and "" is returned. Names not matched here go to the base
    /// class.
    /// </summary>
    protected internal override String GetOption(ConfigItem aa)  {
        if(aa.e("TempFilePath")) {
            if(aa.f()) {
                return GetTempFilePath();
            }
            SetTempFilePath(aa.u());
        } else if(aa.e("MaxParts")) {
            if(aa.f()) {
                return GetMaxParts() + "";
            }
            SetMaxParts(aa.z());
        } else if(aa.e("IncludeHeaders")) {
            if(aa.f()) {
                return includeHeaders.ToString();
            }
            includeHeaders = aa.b();
        } else if (aa.e("RequireVersionHeader")) {
            if (aa.f()) {
                return requireVersionHeader.ToString();
            }
            requireVersionHeader = aa.b();
        } else if(aa.e("DontFoldHeaders")) {
            if(aa.f()) {
                return GetDontFoldHeaders().ToString();
            }
            SetDontFoldHeaders(aa.b());
        } else if(aa.e("FoldHeaders")) {
            if(aa.f()) {
                return (!GetDontFoldHeaders()).ToString();
            }
            SetDontFoldHeaders(!aa.b());
        } else if(aa.e("DontQuoteBoundary")) {
            if(aa.f()) {
                return GetDontQuoteBoundary().ToString();
            }
            SetDontQuoteBoundary(aa.b());
        } else if(aa.e("AllowBlankLineBeforeHeaders")) {
            if(aa.f()) {
                return GetAllowBlankLine().ToString();
            }
            SetAllowBlankLine(aa.b());
        } else if(aa.e("IgnoreInvalidQPEncoding")) {
            if(aa.f()) {
                return ignoreInvalidQPEncoding.ToString();
            }
            ignoreInvalidQPEncoding = aa.b();
        } else if (aa.e("AutoJapaneseCharset")) {
            if (aa.f()) {
                return GetAutoJapaneseCharset().ToString();
            }
            SetAutoJapaneseCharset(aa.b());
        } else if (aa.e("AllowMissingBoundary")) {
            if (aa.f()) {
                return GetAllowMissingBoundary().ToString();
            }
            SetAllowMissingBoundary(aa.b());
        } else if(aa.e("SanitizeFilename")) {
            if(aa.f()) {
                return GetSanitizeFilename().ToString();
            }
            SetSanitizeFilename(aa.b());
        } else if (aa.e("AlternateCharsetNames")) {
            if (aa.f()) {
                return alternateCharsetNames;
            }
            alternateCharsetNames = aa.a();
        } else if(aa.e("BodyOffset") && aa.f()) {
            if(bodyPart == null) {
                return "";
            }

            return bodyPart.a + "";
        } else if(aa.e("PartsOffset") && aa.f()) {
            // An index outside the part list makes GetPart throw error 202 rather than yield an
            // empty string.
            MimePart mp = GetPart(aa.n());
            if(mp == null) {
                return "";
            }

            return mp.bkc + "";
        } else if(aa.e("PartsLength") && aa.f()) {
            MimePart mp = GetPart(aa.n());
            if(mp == null) {
                return "";
            }

            return mp.bkd + "";
        } else {
            return base.GetOption(aa);
        }
        return "";
    }

    /// <summary>
    /// -1 leaves the part list alone; any other value below parts.Y() is passed to parts.j.
    /// Example: with 5 parts, SetMaxParts(3) calls j(3), while SetMaxParts(-1) calls nothing.
    /// </summary>
    public void SetMaxParts(int aa)  {
        maxParts = aa;
        if(parts.Y() > aa && aa != -1) {
            parts.j(aa);
        }
    }

    public int GetMaxParts()  {
        return maxParts;
    }

    public void SetTempFilePath(String aa)  {
        tempFilePath = ByteUtility.v(aa);
    }

    public String GetTempFilePath()  {
        return tempFilePath;
    }

    public bool GetDontQuoteBoundary()  {
        return dontQuoteBoundary;
    }

    public void SetDontQuoteBoundary(bool aa)  {
        dontQuoteBoundary = aa;
    }

    public bool GetAllowBlankLine()  {
        return allowBlankLine;
    }

    public void SetAllowBlankLine(bool aa)  {
        allowBlankLine = aa;
    }

    public MimePart GetPart(int aa)  {
        // Valid indexes run from 0 to one less than parts.Y().
        if(aa < 0 || aa >= parts.Y()) {
            throw new CngException(202, "MIMEPart index was " +
                "outside the bounds of the array.");
        }
        return (MimePart)(parts.s(aa));
    }

    /// <summary>
    /// Decodes one part. aa.a and aa.e become the LimitedStream's xo argument and remaining count,
    /// so at most aa.e bytes are read, or everything when aa.e is -1. With ab true the output goes
    /// to a temporary file built from tempFilePath; otherwise it goes to memory.
    /// </summary>
    public void DecodePart(MimePart aa, bool ab)  {
        IDataStream ns = null;
        int nu = 0;
        try {
            bool nf = true;

            switch(sourceType) {
            // Source 1 opens a file named from message, passing GetCharset() when one is set; an
            // open failure becomes error 303.
            case 1:
                try {
                    String mn;
                    if (GetCharset().Length > 0) {
                        mn = ByteUtility.Qo(message, GetCharset());
                    } else {
                        mn = ByteUtility.vK(message);
                    }
                    ns = new ReadStream(new FileReadStream(mn));
                } catch(IOException) {
                    throw new CngException(303,
                            "Could not open file \"" +
                            ByteUtility.vK(bodyPart.bjz) + "\".");
                }
                break;
            case 2:
                ns = new MemoryReadStream(message);
                break;
            // The shared input stream is read in place. nf false stops the LimitedStream from
            // closing it, and its tB() value is kept in nu for the finally block.
            case 6:
                ns = inputStream;
                try {
                    nu = inputStream.tB();
                } catch(IOException) { }
                nf = false;
                break;
            }
            codec.bkh = new LimitedStream(ns, aa.a,
                aa.e, nf);

            JsonDocument nk = null;
            if(ab) {
                try {
                    nk = JsonDocument.P(tempFilePath);
                    codec.bki = new WriteStream(new FileWriteStream(nk));
                } catch(IOException) {
                    throw new CngException(306,
                            "Could not create " +
                            "temporary file.");
                }
            }
            else {
                codec.bki = new MemoryWriteStream();
            }

            try {
                // Case 1 is the only decoder that receives ignoreInvalidQPEncoding. Any value
                // without its own case copies bytes unchanged in 64 KiB chunks until xW returns 0
                // or less.
                switch(aa.i()) {
                case 1:
                    codec.gw(ignoreInvalidQPEncoding);
                    break;
                case 2:
                    codec.aM();
                    break;
                case 5:
                    codec.aH();
                    codec.@as();
                    break;
                default:
                    byte[] ne = new byte[65536];
                    int nm;
                    while((nm = codec.bkh.xW(ne)) > 0) {
                        codec.bki.yp(ne, 0, nm);
                    }
                break;
                }
            } catch(IOException) {
                throw new CngException(304, "Could not write to " +
                    "file.");
            }

            // The file result goes through aa.m; the memory result is taken from the
            // MemoryWriteStream into bjz.
            if (ab) {
                aa.m(nk.v());
            } else {
                aa.bjz = ((MemoryWriteStream)(codec.bki)).j();
            }
        }
        finally {
            // Cleanup runs even on failure. The input is closed except for source 6, the output is
            // closed if set, and both codec streams are cleared so the next call starts without
            // them.
            if (codec.bkh != null && 6 != sourceType) {
                try {
                    codec.bkh.Close();
                }
                catch (IOException) {
                }
            }

            if(codec.bki != null) {
                try {
                    codec.bki.Close();
                } catch(IOException) { }
            }

            // For source 6, the stream is handed back through xo, using nu captured before
            // decoding.
            if(6 == sourceType && inputStream != null) {
                try {
                    inputStream.xo(inputStream.tB() - nu);
                } catch(IOException) { }
            }

            codec.bkh = null;
            codec.bki = null;
        }
    }

    /// <summary>
    /// Both factories build the same MimePart(false, this); Reset takes bodyPart from this one.
    /// </summary>
    protected internal MimePart CreateBodyPart()  {
        return new MimePart(false, this);
    }

    protected internal MimePart CreatePart()  {
        return new MimePart(false, this);
    }

    /// <summary>
    /// Part events reach the listener only when the constructor's first argument implemented
    /// IMimeListener; otherwise they are dropped.
    /// </summary>
    public void NotifyPartData(int aaQ, String aaAn, byte[] aadW)  {
        if(listener != null) {
            listener.S(aaQ, aaAn, aadW);
        }
    }

    public void NotifyPartEnd(int aaQ)  {
        if(listener != null) {
            listener.L(aaQ);
        }
    }

    public void AddPart(MimePart aaD)  {
        parts.Add(aaD);
    }

    private static Random random = new Random();

    private Asn1Writer codec;
    /// <summary>
    /// sourceType selects the source in DecodePart, which handles the values 1, 2 and 6.
    /// </summary>
    private int parseState, sourceType;
    private int maxParts = 100;
    private bool dontQuoteBoundary;
    private bool includeHeaders;            //force include of boundary headers
    private bool dontFoldHeaders;
    private bool allowBlankLine;
    private bool ignoreInvalidQPEncoding;
    private byte[] messageHeaders = ChannelBase.N;
    private byte[] message = ChannelBase.N;
    private long bytesProcessed;
    private int lineCount;
    private String boundary = "boundary";
    private MimePart bodyPart;
    private bool atStart = true;
    /// <summary>
    /// Passed to JsonDocument.P when DecodePart writes its output to a temporary file.
    /// </summary>
    private String tempFilePath = "";
    private PathSegmentList parts = new PathSegmentList();
    private IDataStream inputStream;
    private IDataStream rawStream;
    private IMimeListener listener;
    private bool autoJapaneseCharset, requireVersionHeader;
    private bool allowMissingBoundary;
    private bool sanitizeFilename;
    private String alternateCharsetNames = "";


    /// <summary>
    /// The listener is taken only from an IMimeListener; Reset then reapplies the defaults.
    /// </summary>
    public MimeParser(object aaC, object ab) : base(ab) {
        if (aaC is IMimeListener) {
            this.listener = (IMimeListener)aaC;
        }
        Reset();
    }
}
}
