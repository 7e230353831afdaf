/*
 * Runs the client side of HTTP/3 over a QUIC connection held in the inherited field t, with its
 * own frame classes and a QPACK header codec. Start resets all per-connection state, sends
 * SETTINGS and MAX_PUSH_ID on a new control stream, and opens the QPACK encoder and decoder
 * streams. Requests go through BuildRequestHeaders, OpenRequestStream, SendHeadersFrame and
 * SendBody. Incoming bytes arrive through the IEventSink callbacks. OnDataReceived classifies peer
 * unidirectional streams by their first byte and buffers bytes per stream. It then either hands
 * QPACK instructions to QpackCodec or parses frames with Http3Frame.ReadFrame for ProcessFrame,
 * which passes headers and body to the client; decoder acknowledgements that QpackCodec produces
 * are sent back on our decoder stream.
 */
using System;
using System.Collections;
using System.Text;

using MelmeTro;

#nullable disable

namespace OAuthClient
{
  /// <summary>
  /// Connection object that is also the transport's event sink, so the QUIC layer calls back into
  /// OnDataReceived, OnStreamClosed and the Notify/Handle methods below. Most of these callbacks
  /// just pass values on to the owning ClientBase.
  /// </summary>
  internal sealed class Http3Connection : HttpConnectionBase2, IEventSink
  {
    private ClientBase client;
    private QpackCodec codec;
    private bool dynamicTableEnabled = false;
    /// <summary>
    /// All six stream ids stay -1 until the matching stream is opened by Start or first seen in
    /// OnDataReceived; GetStreamName compares against them, so -1 never matches a real id.
    /// </summary>
    private long ourControlStreamId = -1;
    private long peerControlStreamId = -1;
    private long ourEncoderStreamId = -1;
    private long peerEncoderStreamId = -1;
    private long ourDecoderStreamId = -1;
    private long peerDecoderStreamId = -1;
    /// <summary>
    /// Maps a peer push stream id to the push id read after its type byte; entries are added in
    /// OnDataReceived and removed in OnStreamClosed.
    /// </summary>
    private Hashtable pushStreams = new Hashtable();
    /// <summary>
    /// Sent to the peer in a MAX_PUSH_ID frame by Start whenever it is greater than zero.
    /// </summary>
    private long maxPushId = Int32.MaxValue;
    /// <summary>
    /// Advertised in our SETTINGS frame and also handed to the codec by SetLimits(true, ...), where
    /// it fixes the entry count used to decode Required Insert Count (1048576 / 32 = 32768
    /// entries).
    /// </summary>
    private long qpackMaxTableCapacity = 1048576;
    private long qpackMaxBlockedStreams = 10;

    private long peerMaxFieldSectionSize = -1;
    private DirEntryList pushPromiseHeaders = new DirEntryList();
    /// <summary>
    /// Per-stream BinaryBuffer holding received bytes that have not yet formed a complete frame or
    /// instruction; its presence also marks a stream whose first byte has already been classified.
    /// </summary>
    private Hashtable streamBuffers = new Hashtable();
    /// <summary>
    /// Request streams opened by this side, stored with the id as both key and value; used by
    /// GetStreamName and to decide which streams carry frames.
    /// </summary>
    private Hashtable requestStreams = new Hashtable();
    /// <summary>
    /// Content-Length from the most recent HEADERS frame, or -1 when none was given;
    /// IsStreamFinished compares it with a count taken from the client.
    /// </summary>
    private long contentLength = -1;

    /// <summary>
    /// Creates the transport at construction time, so t is ready before Start or any option is
    /// applied.
    /// </summary>
    public Http3Connection(ClientBase a)
    {
      this.client = a;
      CreateTransport();
    }

    public long GetMaxPushId()
    {
      return this.maxPushId;
    }

    public bool IsDynamicTableEnabled() => this.dynamicTableEnabled;

    public void SetDynamicTableEnabled(bool a) => this.dynamicTableEnabled = a;

    public String GetConnectionInfo() => this.t.xy();

    public bool IsConnected() => this.t.D();

    public void SetActive(bool a)
    {
      if (a)
        this.Start();
      else
        this.Stop();
    }

    /// <summary>
    /// Order matters: ResetState builds a fresh QpackCodec, so the SetLimits call at the end must
    /// come after it, and the control stream must carry SETTINGS before any request frames.
    /// </summary>
    public void Start()
    {
      this.ResetState();
      this.t.Ls("ConnectionTimeout=" + this.client.sf());
      this.t.Q = this.client.vC();
      this.t.E(this.client.se(), this.client.CD());
      // The id returned here becomes our control stream; the 0 passed to SendFrames below is
      // written ahead of the frames as the HTTP/3 control stream type.
      this.ourControlStreamId = this.t.Y();
      DirEntryList numberList = new DirEntryList();
      Http3SettingsFrame http3SettingsFrame = new Http3SettingsFrame();
      http3SettingsFrame.SetQpackMaxTableCapacity(qpackMaxTableCapacity);
      http3SettingsFrame.SetQpackMaxBlockedStreams(this.qpackMaxBlockedStreams);
      numberList.Add(http3SettingsFrame);
      // With the default maxPushId of Int32.MaxValue this is always taken, so SETTINGS and
      // MAX_PUSH_ID go out together in one write.
      if (this.GetMaxPushId() > 0L)
      {
        Http3MaxPushIdFrame http3MaxPushIdFrame = new Http3MaxPushIdFrame();
        http3MaxPushIdFrame.SetPushId(this.GetMaxPushId());
        numberList.Add(http3MaxPushIdFrame);
      }
      this.SendFrames(this.ourControlStreamId, numberList, 0, false);
      this.ourEncoderStreamId = this.t.Y();
      // The single bytes 0x02 and 0x03 are the QPACK encoder and decoder stream type bytes,
      // written as the first data on each new stream.
      this.t.H(this.ourEncoderStreamId, new Byte[] { 0x02 }, 0, 1);
      this.ourDecoderStreamId = this.t.Y();
      this.t.H(this.ourDecoderStreamId, new Byte[] { 0x03 }, 0, 1);
      this.Log(3, "Open Our Encoder Stream(id=" + this.ourEncoderStreamId.ToString() + ")", "Info");
      this.Log(3, "Open Our Decoder Stream(id=" + this.ourDecoderStreamId.ToString() + ")", "Info");

      // Local limits let DecodeFieldSection and ProcessEncoderInstructions check what the peer
      // sends against the capacity advertised above.
      this.codec.SetLimits(true, this.qpackMaxTableCapacity, this.qpackMaxBlockedStreams);
    }

    public void Stop() => this.t.S();

    public void Flush()
    {
      this.t.vO();
    }

    public string ApplyOption(SettingReader a)
    {
      return this.t.Ls(a);
    }

    /// <summary>
    /// Builds a flat name/value list, pseudo-headers first in the order :method, :scheme, :path,
    /// :authority, followed by the client's ordinary headers.
    /// </summary>
    public DirEntryList BuildRequestHeaders(string a, string b, string c)
    {
      DirEntryList list = new DirEntryList();
      list.Add(":method");
      // The method is upper-cased with the invariant culture so the result does not depend on the
      // machine's locale.
      list.Add(b.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
      list.Add(":scheme");
      list.Add(a);
      list.Add(":path");
      list.Add(c);
      list.Add(":authority");
      list.Add(this.client.ya() + ":" + this.client.yD());
      // Header text from the client is split on CRLF; lines without a colon are dropped, and a
      // line is split at its first colon, so "X-A: b:c" yields name "X-A" and value "b:c".
      String[] strArray = StringUtil.hc(this.client.x(b, false), "\r\n");
      for (int index = 0; index < strArray.Length; ++index)
      {
        String str1 = strArray[index];
        int num = str1.IndexOf(":", StringComparison.Ordinal);
        if (num >= 0)
        {
          String str2 = StringUtil.c(str1, 0, num).Trim();
          String str3 = StringUtil.hi(str1, num + 1).Trim();
          // Host and Connection lines are left out because :authority already carries the host and
          // HTTP/3 does not use connection-specific headers.
          if (!StringUtil.hm(str2, "Host") && !StringUtil.hm(str2, "Connection"))
          {
            list.Add(str2);
            list.Add(str3);
          }
        }
      }
      return list;
    }

    public long OpenRequestStream()
    {
      long l = this.t.W();
      // Recording the id lets OnDataReceived accept frames arriving on this stream; ids not in
      // this table or pushStreams are logged and ignored.
      ArrayHelper.S(requestStreams, l, l);
      return l;
    }

    /// <summary>
    /// The bool c is passed unchanged as the last argument of t.S, the same position SendBody uses
    /// to mark its final frame.
    /// </summary>
    public void SendHeadersFrame(long a, DirEntryList b, bool c)
    {
      ByteReader3 byteBuffer = new ByteReader3();
      ByteReader3 cbb = new ByteReader3();
      // EncodeHeaders writes encoder-stream instructions into cbb and the encoded field section
      // (prefix plus field lines) into byteBuffer.
      this.codec.EncodeHeaders(b, cbb, byteBuffer);
      // Any encoder instructions are written on our encoder stream before the HEADERS frame that
      // may reference the entries they insert.
      if (cbb.j() > 0)
      {
        this.t.H(this.ourEncoderStreamId, cbb.q(), 0, cbb.j());
      }
      Http3HeadersFrame requestHeaderFrame = new Http3HeadersFrame();
      requestHeaderFrame.SetFieldSection(byteBuffer.q());
      this.Log(3, "==> stream id: " + a.ToString() + ", frame: " + requestHeaderFrame.ToString(), "Frame");
      BinaryBuffer byteBuffer2 = new BinaryBuffer();
      requestHeaderFrame.Encode(byteBuffer2);
      this.t.S(a, byteBuffer2.q(), 0, byteBuffer2.j(), c);
    }

    /// <summary>
    /// Reads the body in 5 MB chunks as DATA frames, then finishes the stream with an empty DATA
    /// frame.
    /// </summary>
    public void SendBody(long a, DataStream bzz, bool c)
    {
      try
      {
        this.client.Z("Sending Body", "Info");
        int i = 0;
        byte[] buffer = null;
        // 5120 * 1024 = 5,242,880 bytes per read; a full read sends the buffer itself, a shorter
        // one sends a copy of its first i bytes.
        buffer = new byte[5120 * 1024];
        while ((i = bzz.mT(buffer, 0, buffer.Length)) > 0)
        {
          // Body bytes are logged only when the client's level from vh() is at least 3.
          if (this.client.vh() >= 3)
            this.client.F(StringUtil.bu(StringUtil.B(8, buffer, 0, i, true)), "RequestBody");
          Http3DataFrame dataFrame = new Http3DataFrame();
          dataFrame.SetData(i == buffer.Length ? buffer : StringUtil.P(buffer, 0, i));
          this.SendFrame(a, dataFrame, -1, false);
        }
        // The empty DATA frame is the one sent with true, after the loop ends on a read returning
        // 0 or less.
        Http3DataFrame lastFrame = new Http3DataFrame();
        lastFrame.SetData(new byte[0]);
        this.SendFrame(a, lastFrame, -1, true);
      }
      catch (Exception ex)
      {
        String str = "Failed to send body: " + CryptoException.H(ex);
        throw new CryptoException(ex, 0x97, str);
      }
      finally
      {
        // When c is true the body stream's An() is called even after a failure, and an IOException
        // from it is ignored so it cannot replace the original exception.
        if (c)
        {
          try { bzz.An(); } catch (System.IO.IOException) { }
        }
        this.client.Z("Finished sending body", "Info");
      }
    }

    public void ResetStream(long a)
    {
      // 256 is 0x100, the HTTP/3 no-error code; the id is also dropped from requestStreams so
      // later data on it is treated as an unknown stream.
      this.t.c(a, 256L);
      requestStreams.Remove(a);
    }

    public void CreateTransport()
    {
      // The transport gets this object as its event sink; "h3" is the HTTP/3 protocol token.
      this.t = new QuicConnection(this, ((ConfigBase)this.client).D());
      this.t.Ls("KeepAlive=true");
      this.t.j("h3");
      this.t.Ls("MaxCloseDelay=0");
      // ResetState here means a codec exists even before Start is first called.
      this.ResetState();
    }

    public void Release() => this.client = null;

    /// <summary>
    /// Called from CreateTransport and from every Start, so a restarted connection begins with an
    /// empty QPACK dynamic table, no known streams and no buffered data.
    /// </summary>
    private void ResetState()
    {
      this.codec = new QpackCodec(this);
      this.t.TK(this.dynamicTableEnabled ? this.client.vh() : 0);
      this.ourControlStreamId = -1L;
      this.peerControlStreamId = -1L;
      this.ourEncoderStreamId = -1L;
      this.peerEncoderStreamId = -1L;
      this.ourDecoderStreamId = -1L;
      this.peerDecoderStreamId = -1L;
      this.pushStreams.Clear();
      this.streamBuffers.Clear();
      this.requestStreams.Clear();
      this.contentLength = -1L;
    }

    /// <summary>
    /// Encodes every frame in b into one buffer and writes it with a single t.S call; when c is 0
    /// or more it is written first as a stream-type prefix, and -1 skips it.
    /// </summary>
    private void SendFrames(long a, DirEntryList b, int c, bool d)
    {
      BinaryBuffer byteBuffer = new BinaryBuffer();
      if (c >= 0)
      {
        byteBuffer.xi(c);
      }
      StringBuilder stringBuilder = new StringBuilder();
      for (int index = 0; index < b.Count; ++index)
      {
        Http3Frame http3Frame = (Http3Frame)b[index];
        http3Frame.Encode(byteBuffer);
        if (index > 0)
          stringBuilder.Append("\r\n");
        stringBuilder.Append("Sending (StreamId:" + a.ToString() + ", StreamName:" + this.GetStreamName(a) + ")" + "\r\n" + "==> " + http3Frame.ToString());
      }
      this.t.S(a, byteBuffer.q(), 0, byteBuffer.j(), d);
      this.Log(3, stringBuilder.ToString(), "Info");
    }

    /// <summary>
    /// Single-frame version of SendFrames; SendBody passes -1, so no stream-type prefix is written
    /// ahead of DATA frames.
    /// </summary>
    private void SendFrame(long a, Http3Frame b, int c, bool d)
    {
      BinaryBuffer byteBuffer = new BinaryBuffer();
      if (c >= 0)
      {
        byteBuffer.xi(c);
      }
      b.Encode(byteBuffer);
      this.t.S(a, byteBuffer.q(), 0, byteBuffer.j(), d);
      this.Log(3, "Sending (StreamId:" + a.ToString() + ", StreamName:" + this.GetStreamName(a) + ")", "Info");
      this.Log(3, "==> " + b.ToString(), "Frame");
    }

    /// <summary>
    /// Reports to the client through H with a code: 0 for each header pair, 1 after all headers, 2
    /// with DATA bytes, and 3 once IsStreamFinished says the stream is done.
    /// </summary>
    private void ProcessFrame(long streamId, Http3Frame http3Frame)
    {
      this.Log(3, "Receiving (StreamId:" + streamId.ToString() + ", StreamName:" + this.GetStreamName(streamId) + ")", "Info");
      this.Log(3, "<== " + http3Frame.ToString(), "Frame");
      switch (http3Frame.GetFrameType())
      {
        case 0: // Data
          Http3DataFrame data = (Http3DataFrame)http3Frame;
          this.client.H(2, data.GetData());

          if (this.IsStreamFinished(streamId))
            this.client.H(3, "");
          break;
        case 1: // Headers
          DirEntryList headers = new DirEntryList();
          Http3HeadersFrame headersFrame = (Http3HeadersFrame)http3Frame;
          BinaryBuffer source = new BinaryBuffer();
          // Decoding may produce a Section Acknowledgement in source, which is sent on our decoder
          // stream right after.
          this.codec.DecodeFieldSection(headersFrame.GetFieldSection(), headers, streamId, source);

          if (source.j() > 0)
          {
            this.t.g(this.ourDecoderStreamId, source.q(), 0, source.j(), false);
          }

          // Puts :status first so the client receives the status before any other header pair.
          this.MoveStatusFirst(headers);

          // The same headerPair list object is cleared and refilled for each pair, so each H(0,
          // ...) call sees a two-element list that is reused on the next call.
          DirEntryList headerPair = new DirEntryList();
          for (int ii = 0; ii < headers.Count; ii += 2)
          {
            headerPair.Clear();
            headerPair.Add(headers[ii]);
            headerPair.Add(headers[ii + 1]);
            this.client.H(0, headerPair);
          }

          // Runs before the end check below so a response with a Content-Length and an
          // already-complete body can be marked finished.
          this.UpdateContentLength(headers);

          this.client.H(1, "");
          if (this.IsStreamFinished(streamId))
            this.client.H(3, "");
          break;
        case 4: // Http3SettingsFrame
          Http3SettingsFrame http3SettingsFrame = (Http3SettingsFrame)http3Frame;
          this.peerMaxFieldSectionSize = http3SettingsFrame.GetMaxFieldSectionSize();
          // Peer limits feed EncodeHeaders; if the peer omits the capacity setting the frame's
          // default of 0 is stored.
          this.codec.SetLimits(false, http3SettingsFrame.GetQpackMaxTableCapacity(), http3SettingsFrame.GetQpackMaxBlockedStreams());
          break;
        case 5: // PushPromiseFrame
          pushPromiseHeaders.Clear();
          BinaryBuffer source2 = new BinaryBuffer();
          // Push promise headers are decoded so the dynamic-table state and acknowledgements stay
          // in step, then kept only in pushPromiseHeaders, which is cleared for each promise.
          codec.DecodeFieldSection(((Http3PushPromiseFrame)http3Frame).GetEncodedFieldSection(), this.pushPromiseHeaders, streamId, source2);
          if (source2.j() > 0)
          {
            t.g(ourDecoderStreamId, source2.q(), 0, source2.j(), false);
          }
          break;
        // These frame types are logged above and otherwise ignored.
        case 2: // Reserved
        case 3: // Cancel Push
        case 6: // Reserved
        case 7: // Goaway
          break;
      }
    }

    /// <summary>
    /// Linear scan over the transport's list, comparing each entry's i() with the id; returns null
    /// when no entry matches.
    /// </summary>
    private QuicStream FindStream(long l)
    {
      DirEntryList km = t.F();
      for (int i = 0; i < km.Count; i++)
      {
        QuicStream kn = (QuicStream)km[i];
        if (kn.i() == l)
          return kn;
      }
      return null;
    }

    /// <summary>
    /// Names only serve the log lines; checks run in this order, so a fixed stream id wins over the
    /// request and push tables.
    /// </summary>
    private String GetStreamName(long l)
    {
      if (l == this.ourControlStreamId)
        return "Our Control Stream";
      else if (l == this.peerControlStreamId)
        return "Peer Control Stream";
      else if (l == this.ourEncoderStreamId)
        return "Our Encoder Stream";
      else if (l == this.peerEncoderStreamId)
        return "Peer Encoder Stream";
      else if (l == this.ourDecoderStreamId)
        return "Our Decoder Stream";
      else if (l == this.peerDecoderStreamId)
        return "Peer Decoder Stream";
      else if (requestStreams.ContainsKey(l))
        return "Request/Response Stream";
      else if (pushStreams.ContainsKey(l))
        return "Push Stream";
      else
        return "Unknown stream";
    }

    /// <summary>
    /// Moves the :status name and value to positions 0 and 1, e.g. [a, 1, :status, 200] becomes
    /// [:status, 200, a, 1]; a list that already starts with :status or lacks it is left as is.
    /// </summary>
    private void MoveStatusFirst(DirEntryList a)
    {
      int index = a.IndexOf(":status");
      if (index > 0)
      {
        String str = (String)a[index + 1];
        a.RemoveAt(index + 1);
        a.RemoveAt(index);
        a.ym(":status", 0);
        a.ym(str, 1);
      }
    }

    /// <summary>
    /// Resets first so a later HEADERS frame without Content-Length clears the previous value; if
    /// the name appears twice the last value wins.
    /// </summary>
    private void UpdateContentLength(DirEntryList a)
    {
      this.contentLength = -1L;
      for (int index = 0; index < a.Count; index += 2)
      {
        if (StringUtil.hm((String)a[index], "content-length"))
        {
          this.contentLength = StringUtil.bi((String)a[index + 1]);
        }
      }
    }

    /// <summary>
    /// A stream the transport no longer lists counts as finished. Buffered unread bytes keep it
    /// open even if EE() is true. Otherwise a positive Content-Length that the client's gP() count
    /// has reached also ends it.
    /// </summary>
    private bool IsStreamFinished(long l)
    {
      QuicStream kn = this.FindStream(l);
      if (kn == null)
        return true;
      BinaryBuffer dataBuf = (BinaryBuffer)ArrayHelper.i(streamBuffers, l);
      if (dataBuf != null && dataBuf.j() > 0)
        return false;
      if (kn.EE())
        return true;
      if (this.contentLength > 0 && this.client.gP() >= this.contentLength)
        return true;
      return false;
    }

    public void Log(int a, string b, string c)
    {
      this.client.nO(a, b, c);
    }

    public void OnStreamOpened(long a)
    {
    }

    /// <summary>
    /// Bytes for stream streamId come in as a[c..c+d); they are appended to that stream's buffer,
    /// and only complete frames or instructions are consumed, so data split across calls is joined
    /// up.
    /// </summary>
    public void OnDataReceived(long streamId, byte[] a, int c, int d)
    {
      try
      {
        BinaryBuffer dataBuf = (BinaryBuffer)ArrayHelper.i(streamBuffers, streamId);
        if (dataBuf == null)
        {
          // Handle the PeerInitiated Unidirectional stream type(The first byte of data on the stream will be stream type).
          if (this.FindStream(streamId).D() == 3)
          {
            // Stream type is read from a[0], the first byte of the stream's first delivery; 0
            // control, 1 push, 2 QPACK encoder, 3 QPACK decoder.
            byte streamType = a[0];
            if (streamType == 0) // Peer Control stream
            {
              this.Log(3, "Peer Control Stream opened(id=" + streamId.ToString() + ")", "Info");
              this.peerControlStreamId = streamId;
            }
            else if (streamType == 1) // Push peer stream
            {
              // A push stream carries a push id right after its type byte; the offset and length
              // move past the bytes read for that id, and the lines below skip the type byte
              // itself.
              BinaryBuffer infoBuf = new BinaryBuffer(StringUtil.P(a, 1, a.Length - 1));
              long l = infoBuf.S();
              ArrayHelper.S(pushStreams, streamId, l);
              this.Log(3, "Peer Push Stream opened(id=" + streamId.ToString() + ", push id=" + l.ToString() + ")", "Info");
              c += infoBuf.t();
              d -= infoBuf.t();
            }
            else if (streamType == 2) // QPack encode stream
            {
              this.Log(3, "Peer Encoder Stream opened(id=" + streamId.ToString() + ")", "Info");
              this.peerEncoderStreamId = streamId;
            }
            else if (streamType == 3) // QPack decode stream
            {
              this.Log(3, "Peer Decoder Stream opened(id=" + streamId.ToString() + ")", "Info");
              this.peerDecoderStreamId = streamId;
            }
            else
            {
              // An unknown stream type is reported as a protocol error and the data is dropped; no
              // buffer is created, so the next delivery on this stream is classified again.
              NotifyProtocolError(0xCA, "Unknown Server Initiated Unidirectional Stream: " + streamId.ToString() + ", ignore the data: " + StringUtil.bx(a));
              return;
            }
            c += 1;
            d -= 1;
          }
          dataBuf = new BinaryBuffer();
          ArrayHelper.S(streamBuffers, streamId, dataBuf);
        }
        dataBuf.o(dataBuf.j());
        dataBuf.N(a, c, d);
        // Nothing is left to process when the delivery contained only the stream-type and push-id
        // bytes.
        if (dataBuf.j() == 0)
          return;
        ((ByteReader3)dataBuf).S();
        // The peer's encoder stream updates our decoder table; the resulting Insert Count
        // Increment goes out on our decoder stream.
        if (streamId == this.peerEncoderStreamId)
        {
          BinaryBuffer source = new BinaryBuffer();
          this.codec.ProcessEncoderInstructions(dataBuf, source);

          if (source.j() > 0)
          {
            t.g(ourDecoderStreamId, source.q(), 0, source.j(), false);
          }
        }
        else if (streamId == this.peerDecoderStreamId)
        {
          // Instructions from the peer's decoder stream are handed to the codec, whose
          // ProcessDecoderInstructions has an empty body.
          this.codec.ProcessDecoderInstructions(dataBuf);
        }
        else if (streamId != this.peerControlStreamId && !pushStreams.ContainsKey(streamId) && !requestStreams.ContainsKey(streamId))
        {
          this.Log(3, "Unknown stream(id=" + streamId.ToString() + "), ignore the data", "Info");
        }
        else
        {
          // Reads frames until ReadFrame returns null, which happens when fewer than a whole
          // frame's bytes remain; the remainder stays buffered for the next call.
          while (dataBuf.x() > 0)
          {
            Http3Frame a2 = Http3Frame.ReadFrame(dataBuf);
            if (a2 == null)
              break;
            ProcessFrame(streamId, a2);
          }
        }
      }
      catch (Exception e)
      {
        this.Log(1, "Error: " + CryptoException.H(e), "Info");
        this.client.Ky(e);
      }
    }

    /// <summary>
    /// Only the request, buffer and push tables are cleaned up; the control and QPACK stream ids
    /// keep their values until the next ResetState.
    /// </summary>
    public void OnStreamClosed(long a)
    {
      Log(3, this.GetStreamName(a).ToString() + " is close(id=" + a.ToString() + ")", "Info");

      if (requestStreams.ContainsKey(a))
        requestStreams.Remove(a);
      if (this.streamBuffers.ContainsKey(a))
        this.streamBuffers.Remove(a);
      if (this.pushStreams.ContainsKey(a))
        this.pushStreams.Remove(a);
    }

    public void SetServerName(string a)
    {
      this.client.lS(a);
    }

    public void HandleCertificate(
      byte[] a,
      string b,
      string c,
      string d,
      bool[] e)
    {
      this.client.c(a, b, c, d, e);
    }

    public void NotifyFailure(int a, string b)
    {
      this.client.bz(a, b);
    }

    public void NotifyConnectionClosed(
      string a,
      int b,
      string c)
    {
      this.client.nG(a, b, c, "");
    }

    public void HandleTransportError(int a, string b)
    {
      // Codes of zero or below and 256 (the HTTP/3 no-error code) skip the exception; yQ is called
      // for every code.
      if (a > 0 && a != 256)
        this.client.Ky(new CryptoException(a, b));
      this.client.yQ(a, b);
    }

    public void NotifyProtocolError(int a, string b)
    {
      this.client.bs(a, b);
    }

    public void LogQuicMessage(
      int a,
      string b,
      string c)
    {
      this.client.nO(a, "[QUIC]" + b, c);
    }

    public void OnStreamAborted(long a)
    {
    }
  }

  /// <summary>
  /// Base of the frame classes: frameType holds the HTTP/3 frame type and payload the raw frame
  /// body, which subclasses rebuild from their fields in EncodePayload and parse in DecodePayload.
  /// </summary>
  internal class Http3Frame
  {
    protected internal long frameType;
    protected internal byte[] payload = ConfigBase.Q;

    public long GetFrameType()
    {
      return this.frameType;
    }

    /// <summary>
    /// EncodePayload runs first so payload reflects the current field values before the type and
    /// payload are written.
    /// </summary>
    public void Encode(BinaryBuffer a)
    {
      this.EncodePayload();
      a.M(this.frameType);
      a.i(payload);
    }

    /// <summary>
    /// An empty payload skips DecodePayload, leaving the subclass fields at their defaults.
    /// </summary>
    public void Decode(byte[] a)
    {
      payload = StringUtil.o(a);
      if (payload.Length == 0)
        return;
      this.DecodePayload();
    }

    protected internal virtual void EncodePayload()
    {
    }

    protected internal virtual void DecodePayload()
    {
    }

    protected internal void SetPayload(byte[] a)
    {
      if (a == null)
        payload = ConfigBase.Q;
      payload = StringUtil.o(a);
    }

    /// <summary>
    /// Returns null without consuming input when the buffer holds too few bytes; the two-byte check
    /// is the smallest possible frame, one byte each for type and length.
    /// </summary>
    public static Http3Frame ReadFrame(BinaryBuffer byteBuffer)
    {
      if (byteBuffer.j() < 2)
        return null;

      int frameType = -1;
      int frameLength = -1;
      // mark is the read position before the type and length varints, so an incomplete frame can
      // be put back and read again after more data arrives.
      int mark = byteBuffer.t();
      Http3Frame http3Frame = null;
      try
      {
        frameType = (int)byteBuffer.S();
        frameLength = (int)byteBuffer.S();
      }
      catch (Exception ex)
      {
        byteBuffer.o(mark);
        return null;
      }

      // A frame whose body is not fully buffered yet is not decoded.
      if (byteBuffer.x() < frameLength)
      {
        byteBuffer.o(mark);
        return null;
      }

      switch (frameType)
      {
        case 0: // DATA
          http3Frame = new Http3DataFrame();
          break;
        case 1: // HEADERS
          http3Frame = new Http3HeadersFrame();
          break;
        case 3: // CANCEL_PUSH
          http3Frame = new Http3CancelPushFrame();
          break;
        case 4: // SETTINGS
          http3Frame = new Http3SettingsFrame();
          break;
        case 5: // PUSH_PROMISE
          http3Frame = new Http3PushPromiseFrame();
          break;
        case 7: // GoAway
          http3Frame = new Http3GoAwayFrame();
          break;
        case 13: // Http3 Max Push Id Frame(0xD)
          http3Frame = new Http3MaxPushIdFrame();
          break;
        default:
          // Types without a class here, including 2, 6 and reserved types, have their body bytes
          // consumed; the recursive call then tries the next frame so one unknown frame cannot
          // stall the stream.
          if (frameLength > 0)
            byteBuffer.xv(frameLength);
          byteBuffer.r(0, byteBuffer.t());
          ((ByteReader3)byteBuffer).S();
          // Skip it and Try to get next Http3 frame to avoid data stuck.
          return ReadFrame(byteBuffer); // No need to handle.
      }

      // After decoding, the bytes already read are dropped so the buffer again starts at the next
      // unread frame.
      http3Frame.Decode(byteBuffer.xv(frameLength));
      byteBuffer.r(0, byteBuffer.t());
      ((ByteReader3)byteBuffer).S();

      return http3Frame;
    }
  }

  /// <summary>
  /// DATA frame (type 0); the payload is the body bytes themselves.
  /// </summary>
  internal sealed class Http3DataFrame : Http3Frame
  {
    public Http3DataFrame() => this.frameType = 0L;

    public byte[] GetData() => this.payload;

    public void SetData(byte[] a) => this.SetPayload(a);

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[Http3.Data] Length(" + this.payload.Length.ToString() + "), " + "Payload(" + StringUtil.bx(this.payload) + ")");
      return stringBuilder.ToString();
    }
  }

  /// <summary>
  /// HEADERS frame (type 1); the payload is the QPACK-encoded field section, unchanged.
  /// </summary>
  internal sealed class Http3HeadersFrame : Http3Frame
  {
    public Http3HeadersFrame() => this.frameType = 1L;

    public byte[] GetFieldSection() => this.payload;

    public void SetFieldSection(byte[] a) => this.SetPayload(a);

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[Http3.Headers] Length(" + this.payload.Length.ToString() + "), " + "EncodedFieldSection(" + StringUtil.bx(this.payload) + ")");
      return stringBuilder.ToString();
    }
  }

  internal sealed class Http3CancelPushFrame : Http3Frame
  {
    private long pushId = -1;

    public Http3CancelPushFrame() => this.frameType = 3L;

    /// <summary>
    /// Payload is just the push id as one varint.
    /// </summary>
    protected internal override void EncodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer();
      bbw.M(this.pushId);
      this.SetPayload(bbw.q());
    }

    protected internal override void DecodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer(this.payload);
      this.pushId = bbw.S();
    }

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[Http3.CancelPush] Length(" + this.payload.Length.ToString() + "), " + "PushId(" + this.pushId.ToString() + ")");
      return stringBuilder.ToString();
    }
  }

  internal sealed class Http3SettingsFrame : Http3Frame
  {
    private long qpackMaxTableCapacity = 0;
    private long maxFieldSectionSize = -1;
    private long qpackMaxBlockedStreams = 10;

    public Http3SettingsFrame() => this.frameType = 4L;

    public long GetMaxFieldSectionSize() => this.maxFieldSectionSize;

    public long GetQpackMaxTableCapacity() => this.qpackMaxTableCapacity;

    public void SetQpackMaxTableCapacity(long v)
    {
      this.qpackMaxTableCapacity = v;
    }

    public long GetQpackMaxBlockedStreams() => this.qpackMaxBlockedStreams;

    public void SetQpackMaxBlockedStreams(long f)
    {
      this.qpackMaxBlockedStreams = f;
    }

    /// <summary>
    /// Only settings with a meaningful value are written as identifier and value pairs: 6 (max
    /// field section size) when 0 or more, 1 (QPACK max table capacity) and 7 (QPACK blocked
    /// streams) when positive.
    /// </summary>
    protected internal override void EncodePayload()
    {
      BinaryBuffer byteBuffer = new BinaryBuffer();
      if (this.maxFieldSectionSize >= 0)
      {
        byteBuffer.M(6);
        byteBuffer.M(this.maxFieldSectionSize);
      }

      if (this.qpackMaxTableCapacity > 0L)
      {
        byteBuffer.M(1L);
        byteBuffer.M(this.qpackMaxTableCapacity);
      }

      if (this.qpackMaxBlockedStreams > 0L)
      {
        byteBuffer.M(7L);
        byteBuffer.M(this.qpackMaxBlockedStreams);
      }

      this.SetPayload(byteBuffer.q());
    }

    /// <summary>
    /// Reads every identifier and value pair. Unknown identifiers have their value skipped and
    /// leave the defaults in place.
    /// </summary>
    protected internal override void DecodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer(this.payload);
      while (bbw.x() > 0)
      {
        long num = bbw.S();
        if (num == 6L)
        {
          this.maxFieldSectionSize = bbw.S();
        }
        else if (num == 1L)
        {
          this.qpackMaxTableCapacity = bbw.S();
        }
        else if (num == 7L)
        {
          this.qpackMaxBlockedStreams = bbw.S();
        }
        else
        {
          bbw.S();
        }
      }
    }

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[Http3.Settings] Length(" + this.payload.Length.ToString() + "), " + "MaxFieldSectionSize(" + this.maxFieldSectionSize.ToString() + "), ");
      stringBuilder.Append("QPackMaxTableCapacity(" + this.qpackMaxTableCapacity.ToString() + "), " + "QPackMaxBlockedStreams(" + this.qpackMaxBlockedStreams.ToString() + ")");
      return stringBuilder.ToString();
    }
  }

  internal sealed class Http3PushPromiseFrame : Http3Frame
  {
    private long pushId = -1;
    private byte[] encodedFieldSection = ConfigBase.Q;

    public Http3PushPromiseFrame() => this.frameType = 5L;

    public byte[] GetEncodedFieldSection() => this.encodedFieldSection;

    protected internal override void EncodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer();
      bbw.M(this.pushId);
      bbw.i(this.encodedFieldSection);
      this.SetPayload(bbw.q());
    }

    /// <summary>
    /// Payload layout is the push id varint followed by the encoded field section, which takes
    /// every remaining byte.
    /// </summary>
    protected internal override void DecodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer(this.payload);
      this.pushId = bbw.S();
      this.encodedFieldSection = bbw.xv(bbw.x());
    }

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[Http3.PushPromiseFrame] Length(" + this.payload.Length.ToString() + "), " + "PushId(" + this.pushId.ToString() + "), EncodedFieldSection(" + StringUtil.bx(this.encodedFieldSection) + ")");
      return stringBuilder.ToString();
    }
  }

  internal sealed class Http3GoAwayFrame : Http3Frame
  {
    private long streamOrPushId = -1;

    public Http3GoAwayFrame() => this.frameType = 7L;

    protected internal override void EncodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer();
      bbw.M(this.streamOrPushId);
      this.SetPayload(bbw.q());
    }

    protected internal override void DecodePayload()
    {
      BinaryBuffer bbw = new BinaryBuffer(this.payload);
      this.streamOrPushId = bbw.S();
    }

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[Http3.Goaway] Length(" + this.payload.Length.ToString() + "), " + "PushId/StreamId(" + this.streamOrPushId.ToString() + ")");
      return stringBuilder.ToString();
    }
  }

  internal sealed class Http3MaxPushIdFrame : Http3Frame
  {
    private long pushId = -1;

    /// <summary>
    /// 0xD is the HTTP/3 MAX_PUSH_ID frame type.
    /// </summary>
    public Http3MaxPushIdFrame() => this.frameType = 0xD;

    public void SetPushId(long a) => this.pushId = a;

    protected internal override void EncodePayload()
    {
      BinaryBuffer a = new BinaryBuffer();
      a.M(pushId);
      this.SetPayload(a.q());
    }

    protected internal override void DecodePayload()
    {
      BinaryBuffer a = new BinaryBuffer(this.payload);
      this.pushId = a.S();
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("[Http3.MaxPushId] Length(" + this.payload.Length.ToString() + "), " + "PushId(" + this.pushId.ToString() + ")");
      return sb.ToString();
    }
  }

  /// <summary>
  /// QPACK encoder and decoder for one connection: encoderTable tracks entries this side inserts,
  /// decoderTable mirrors the peer's inserts, and field sections index into them with bases and
  /// relative or post-base indexes.
  /// </summary>
  internal sealed class QpackCodec
  {
    private Http3Connection connection;
    private bool useHuffman = false;
    private long localMaxTableCapacity = 0; // This endpoint's Max Table Capacity

    private long localMaxBlockedStreams;
    private long peerMaxTableCapacity; // Peer's Max Table Capacity
    private long peerMaxBlockedStreams;

    private QpackTable staticTable = new QpackTable(false); // Static Table
    private QpackTable encoderTable = new QpackTable(true); // Our Dynamic Table (encoder)
    private QpackTable decoderTable = new QpackTable(true); // Peer Dynamic Table (decoder)

    public QpackCodec(Http3Connection b) => this.connection = b;

    /// <summary>
    /// Writes encoder instructions to c, and the field section prefix followed by the field lines
    /// to e; p is taken as the base, and q tracks the largest dynamic index referenced so the
    /// prefix can be computed.
    /// </summary>
    public void EncodeHeaders(DirEntryList b, ByteReader3 c, ByteReader3 e)
    {
      ByteReader3 byteBuffer = new ByteReader3();
      ByteReader3 byteBuffer2 = new ByteReader3();
      ByteReader3 kyu = new ByteReader3();

      long p = this.encoderTable.l();
      long q = 0;
      for (int index = 0; index < b.Count; index += 2)
      {
        String name = ((String)b[index]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
        String ts = (String)b[index + 1];

        int staticIndex0 = -1; // This is the first occur of the name-value pair in static table.
        int staticIndex1 = -1; // This is the first occur of the name in static table.
        int dynamicIndex0 = -1; // This is the first occur of the name-value pair in dynamic table.
        int dynamicIndex1 = -1; // This is the first occur of the name in dynamic table.

        // An exact match in the static table wins over everything and needs no dynamic-table
        // state.
        staticIndex0 = this.staticTable.x(name, ts);
        if (staticIndex0 >= 0)
        {
          WriteIndexedField(byteBuffer2, true, staticIndex0, -1);
          continue;
        }

        dynamicIndex0 = encoderTable.x(name, ts);
        if (dynamicIndex0 < 0)
        {
          // A static name match is looked up first; the dynamic table is searched by name only
          // when the static table has no such name.
          staticIndex1 = staticTable.a(name);
          if (staticIndex1 < 0)
          {
            dynamicIndex1 = encoderTable.a(name);
          }
          // Update the encoder table to add the name-value pair, prepare the Insert With Name Reference or With literal Name.
          {
            // ShouldIndex returns false for every pair, so this insert branch and the encoder
            // instructions it writes are not reached with the current code.
            if (this.ShouldIndex(name, ts) && this.encoderTable.B(name, ts))
            {
              WriteInsertInstruction(byteBuffer, staticIndex1, dynamicIndex1, name, ts, useHuffman);
              dynamicIndex0 = this.encoderTable.u(name, ts);
            }
          }
        }

        // Without an exact dynamic match the line falls back to a literal with a dynamic name
        // reference, then a static name reference, then a literal name.
        if (dynamicIndex0 < 0)
        {
          if (dynamicIndex1 >= 0)
          {
            WriteLiteralWithNameRef(byteBuffer2, false, dynamicIndex1, p, ts, useHuffman);
            if (dynamicIndex1 > q)
            {
              q = dynamicIndex1;
            }
          }
          else if (staticIndex1 >= 0)
          {
            WriteLiteralWithNameRef(byteBuffer2, true, staticIndex1, -1, ts, useHuffman);
          }
          else
          {
            WriteLiteralWithLiteralName(byteBuffer2, name, ts, useHuffman);
          }
        }
        else
        {
          if (dynamicIndex0 > q)
          {
            q = dynamicIndex0;
          }
          WriteIndexedField(byteBuffer2, false, dynamicIndex0, p);
        }
      }

      // We always return the RequiredInsertCount and ack with '0', we never
      // reference an entry in the dynamic table which is
      // not guaranteed to be there when the corresponding request stream is
      // destroyed before the server peer receives all packets of the request.
      if (q == 0)
      {
        WriteInteger(kyu, 0, 0, 8);
        WriteInteger(kyu, 0, 0, 7);
      }
      else
      {
        // https://www.rfc-editor.org/rfc/rfc9204.html#section-4.5.1.1
        long large = q / (2L * (this.peerMaxTableCapacity / 32L)) + 1L;

        WriteInteger(kyu, 0, large, 8);

        // Base is sent as a sign and delta: with p 5 and q 3 the sign is 0 and the delta 2; with p
        // 3 and q 5 the sign bit 128 is set and the delta is 5 - 3 - 1 = 1.
        if (p >= q)
        {
          WriteInteger(kyu, 0, p - q, 7);
        }
        else
        {
          WriteInteger(kyu, 128, q - p - 1, 7);
        }
      }

      // Encoder instructions go to c; the prefix is written to e before the field lines so e forms
      // a complete field section.
      c.xx(byteBuffer.q());
      e.xx(kyu.q());
      e.xx(byteBuffer2.q());
    }

    /// <summary>
    /// Decodes a field section into name, value pairs appended to c; l is the stream id used in the
    /// acknowledgement, and any decoder-stream bytes are written to inst.
    /// </summary>
    public void DecodeFieldSection(byte[] blockBytes, DirEntryList c, long l, ByteReader3 inst)
    {
      ByteReader3 byteBuffer = new ByteReader3(blockBytes);

      long num1 = 0;
      long num2 = 0;
      long num3 = ReadInteger(byteBuffer, 8);
      // The sign bit is read from the byte at the current position before ReadInteger consumes it,
      // then the remaining 7 bits give the Base delta.
      byte num4 = (byte)((byteBuffer.l(byteBuffer.t()) & 128) >> 7);
      long num5 = ReadInteger(byteBuffer, 7);

      // num6 is the local capacity in 32-byte entries and num7 twice that, the wrap range of the
      // encoded count; with 1048576 they are 32768 and 65536.
      long num6 = this.localMaxTableCapacity / 32L;
      long num7 = 2L * num6;
      if (num3 == 0L)
      {
        num1 = 0L;
      }
      else
      {
        // https://www.rfc-editor.org/rfc/rfc9204.html#section-4.5.1
        if (num3 > num7)
          throw new CryptoException(512, "Failed to parse RequiredInsertCount");
        // Worked example: 10 inserts so far and an encoded value of 11 give num8 = 32778 and num1
        // = 0 + 11 - 1 = 10, which is not above num8, so 10 stands.
        long num8 = decoderTable.l() + num6;
        num1 = num8 / num7 * num7 + num3 - 1L;
        if (num1 > num8)
        {
          if (num1 <= num7)
            throw new CryptoException(512, "Failed to parse RequiredInsertCount");
          num1 -= num7;
        }
        if (num1 == 0L)
          throw new CryptoException(512, "Failed to parse RequiredInsertCount");
      }
      // Base is the Required Insert Count plus the delta, or minus delta plus one when the sign
      // bit is set; with num1 10 and delta 2, Base is 12.
      if (num4 == (byte)0)
      {
        num2 = num1 + num5;
      }
      else
      {
        num2 = num1 - num5 - 1L;
      }
      while (byteBuffer.x() > 0)
      {
        String str1 = "";
        String str2 = "";
        byte num9 = byteBuffer.l(byteBuffer.t());
        if ((num9 & 128) == 128)
        {
          // 1 T Index (6+)
          bool isStatic = (num9 & 64) == 64;
          int index = ToIndex(ReadInteger(byteBuffer, 6));
          // Relative dynamic indexes count back from Base: with Base 12, relative index 0 is
          // absolute entry 11.
          QpackEntry http3Header = isStatic ? this.staticTable.B(index) : this.decoderTable.B(ToIndex(num2 - 1L - index));
          str1 = http3Header.g();
          str2 = http3Header.x();
        }
        else if ((num9 & 240) == 16)
        {
          // 0001 Index (4+)
          int j = ToIndex(num2 + ReadInteger(byteBuffer, 4));
          QpackEntry http3Header = this.decoderTable.B(j);
          str1 = http3Header.g();
          str2 = http3Header.x();
        }
        else if ((num9 & 192) == 64)
        {
          // 01 N T Name Index (4+) H Value Length (7+) H Value String (Length bytes)
          bool flag3 = (num9 & 16) == 16;
          int num12 = ToIndex(ReadInteger(byteBuffer, 4));
          if (flag3)
          {
            str1 = this.staticTable.B(num12).g();
          }
          else
          {
            str1 = this.decoderTable.B(ToIndex(num2 - 1L - num12)).g();
          }
          str2 = this.ReadString(byteBuffer, 7);
        }
        else if ((num9 & 240) == 0)
        {
          // 0000 N Index (3+) H Value Length (7+) H Value String (Length bytes)
          int num13 = ToIndex(num2 + ReadInteger(byteBuffer, 3));
          str1 = this.decoderTable.B(num13).g();
          str2 = this.ReadString(byteBuffer, 7);
        }
        else
        {
          if ((num9 & 224) != 32)
            throw new CryptoException(514, "Invalid field line representation: " + num9.ToString());
          str1 = this.ReadString(byteBuffer, 3);
          str2 = this.ReadString(byteBuffer, 7);
        }
        c.Add(str1);
        c.Add(str2);
      }
      // Every section with a nonzero Required Insert Count is acknowledged.
      if (num1 > 0L)
      {
        // 1 Stream ID (7+)
        WriteInteger(inst, 128, l, 7);
        this.connection.Log(3, "[Decoder Instruction]: Section Acknowledgement", "Info");
      }
    }

    /// <summary>
    /// local true stores the limits this side advertised; false stores the peer's limits from its
    /// SETTINGS frame.
    /// </summary>
    public void SetLimits(bool local, long maxTableCap, long num2)
    {
      if (local)
      {
        localMaxTableCapacity = maxTableCap;
        localMaxBlockedStreams = num2;
      }
      else
      {
        peerMaxTableCapacity = maxTableCap;
        peerMaxBlockedStreams = num2;
      }
    }

    public void ProcessEncoderInstructions(BinaryBuffer c, ByteReader3 inst)
    {
      // The decoder processes each encoder instruction to update the dynamic table.
      long originalInsertCount = decoderTable.l();
      while (c.x() > 0)
      {
        int mark = c.t();
        try
        {
          byte num1 = c.l(c.t());
          if ((num1 & 224) == 32)
          {
            // Handle the '001' Set Dynamic Table Capacity instruction(reading 5 bits integer).
            long capacity = ReadInteger(c, 5);
            // A capacity above the locally advertised maximum is rejected with code 513; a local
            // maximum of 0 turns the check off.
            if (capacity > localMaxTableCapacity && localMaxTableCapacity > 0)
            {
              throw new CryptoException(513, "Dynamic Table Capacity(" + capacity + ") exceeds the Max Table Capacity(" + localMaxTableCapacity + ")");
            }
            this.connection.Log(3, "[Encoder Instruction]: Set Dynamic Table Capacity: " + decoderTable.V() + " -> " + capacity, "Info");
            decoderTable.P(capacity);
          }
          else if ((num1 & 128) == 128)
          {
            // Handle the '1' Insert With Name Reference instruction(handle 6 bits integer).
            bool isStatic = (num1 & 64) == 64;
            int index0 = ToIndex(ReadInteger(c, 6));
            String name = isStatic ? this.staticTable.B(index0).g() : this.decoderTable.B(index0).g();
            String value = this.ReadString(c, 7);
            this.decoderTable.u(name, value);
            this.connection.Log(3, "[Encoder Instruction]: Insert With Name Reference: " + name + ":" + value, "Info");
          }
          else if ((num1 & 192) == 64)
          {
            // Handle the '01' Insert With Literal Name instruction.
            String name = this.ReadString(c, 5);
            String value = this.ReadString(c, 7);
            this.decoderTable.u(name, value); // Insert header entry.
            this.connection.Log(3, "[Encoder Instruction]: Insert With Literal Name: " + name + ":" + value, "Info");
          }
          else if ((num1 & 224) == 0)
          {
            // Handle the '000' Duplicate instruction.
            int index = ToIndex(ReadInteger(c, 5));
            QpackEntry entry = this.decoderTable.B(index);
            this.decoderTable.u(entry.g(), entry.x()); // Insert header entry.

            this.connection.Log(3, "[Encoder Instruction]: Duplicate: " + entry.g() + ":" + entry.x(), "Info");
          }
          else
          {
            throw new CryptoException(513, "Unknown Encoder instruction: " + num1.ToString());
          }
        }
        catch (Exception ex)
        {
          // A rejected instruction is an error; one cut off at the end of the received bytes is
          // kept and read again once more bytes arrive.
          if (CryptoException.g(ex) == 513)
            throw;
          c.o(mark);
          break;
        }
      }
      // Drops the bytes already read so the next call starts at the buffer's front. An instruction
      // cut off mid-read stays for the next call.
      c.r(0, c.t());
      ((ByteReader3)c).S();

      // Feedback Increment by decoder.
      inst.AL();
      if (this.decoderTable.l() > originalInsertCount)
      {
        long num = this.decoderTable.l() - originalInsertCount;

        // 00 Insert Count Increment
        WriteInteger(inst, 0, num, 6);
        this.connection.Log(3, "[Decoder Instruction]: Insert Count Increment: " + num.ToString(), "Info");
      }
    }

    public void ProcessDecoderInstructions(BinaryBuffer c)
    {
    }

    private bool ShouldIndex(String a, String b) => false;

    /// <summary>
    /// With a static (e) or dynamic (g) name index this writes Insert With Name Reference, 0x80
    /// plus 0x40 for static with a 6-bit index; otherwise Insert With Literal Name, 0x40 with a
    /// 5-bit name-length prefix. The value always follows with a 7-bit length prefix.
    /// </summary>
    private void WriteInsertInstruction(ByteReader3 c, int e, int g, String i, String l, bool p)
    {
      if (e >= 0 || g >= 0)
      {
        // Insert With Name Reference
        byte num1 = 128;
        if (e >= 0) // Static
          num1 |= 64;
        WriteInteger(c, num1, e >= 0 ? e : g, 6);
      }
      else
      {
        // Insert With Literal Name
        byte num1 = 64;
        byte[] numArray = EncodeString(i, 5, p);
        numArray[0] |= num1;
        c.xx(numArray);
      }
      c.xx(EncodeString(l, 7, p));
    }

    /// <summary>
    /// Static entries get 0xC0 with a 6-bit index; dynamic entries below insertCount get 0x80 with
    /// the index, and those at or above it use the post-base form 0x10 with index - insertCount in
    /// a 4-bit prefix.
    /// </summary>
    private void WriteIndexedField(ByteReader3 c, bool t, int index, long insertCount)
    {
      if (!t)
      {
        if (index >= insertCount)
        {
          // Use post-base index
          byte num1 = 16;
          WriteInteger(c, num1, index - insertCount, 4);
          return;
        }
      }

      byte type = 128;
      if (t)
        type |= 64;
      WriteInteger(c, type, index, 6);
    }

    /// <summary>
    /// Static names use 0x50 with a 4-bit index; dynamic names use a 3-bit post-base form at or
    /// above g and the 0x40 form with a 4-bit index below it; the value follows in every case.
    /// </summary>
    private void WriteLiteralWithNameRef(ByteReader3 c, bool t, int e, long g, String i, bool p)
    {
      if (!t)
      {
        if (e >= g)
        {
          // Use post-base index
          byte num1 = 8;
          WriteInteger(c, num1, e - g, 3);
        }
        else
        {
          byte num1 = 64;
          WriteInteger(c, num1, e, 4);
        }
        c.xx(this.EncodeString(i, 7, p));
      }
      else
      {
        byte num1 = 64;
        if (t)
          num1 |= 16;
        WriteInteger(c, num1, e, 4);
        c.xx(this.EncodeString(i, 7, p));
      }
    }

    /// <summary>
    /// Literal name form: 0x20 is ORed into the first byte of the name string, whose length uses a
    /// 3-bit prefix, then the value with a 7-bit prefix.
    /// </summary>
    private void WriteLiteralWithLiteralName(ByteReader3 c, String name, String value, bool p)
    {
      byte[] numArray = this.EncodeString(name, 3, p);
      numArray[0] |= 32;
      c.xx(numArray);
      c.xx(this.EncodeString(value, 7, p));
    }

    /// <summary>
    /// type is the length prefix size in bits; the Huffman flag is the bit just above it (1
    /// &lt;&lt; type), e.g. 0x80 for a 7-bit prefix and 0x08 for a 3-bit one.
    /// </summary>
    private byte[] EncodeString(String value, int type, bool p)
    {
      ByteReader3 bbw = new ByteReader3();
      if (p)
      {
        byte[] bytes = HuffmanCoder.D(value);
        WriteInteger(bbw, 1 << type, bytes.Length, type);
        bbw.N(bytes, 0, bytes.Length);
      }
      else
      {
        WriteInteger(bbw, 0, value.Length, type);
        bbw.xx(StringUtil.aa(value));
      }
      return bbw.q();
    }

    private String ReadString(ByteReader3 c, int type)
    {
      // The Huffman flag is read from the current byte before ReadInteger consumes it; a length
      // larger than the bytes left is rejected with code 514.
      bool huff = ((int)c.l(c.t()) & (1 << type)) != 0;
      long length = ReadInteger(c, type);
      if (length < 0 || length > c.x())
        throw new CryptoException(514, "Invalid string length: " + length.ToString());
      byte[] buffer = c.xv((int)length);

      if (!huff)
      {
        return StringUtil.bu(buffer);
      }

      return HuffmanCoder.t(buffer);
    }

    /// <summary>
    /// Writes a prefixed integer: values below 2^lenBits - 1 fit in the first byte; otherwise the
    /// prefix is all ones and the rest follows 7 bits per byte. E.g. 40 with 5 bits gives bytes 31
    /// and 9. type is ORed into the first byte afterwards.
    /// </summary>
    private static void WriteInteger(ByteReader3 byteBuffer, int type, long v, int lenBits)
    {
      int pos = byteBuffer.t();
      int max = (1 << lenBits) - 1;

      if (v < max)
      {
        byteBuffer.xT((byte)(v & 255));
      }
      else
      {
        byteBuffer.xT((byte)(max & 255));
        v -= max;

        while (v >= 128)
        {
          byteBuffer.xT((byte)(((v % 128) + 128) & 255));
          v /= 128;
        }

        byteBuffer.xT((byte)(v & 255));
      }

      byteBuffer.t(pos, (byte)(byteBuffer.l(pos) | type));
    }

    /// <summary>
    /// Reverse of WriteInteger: reading 31 then 9 with a 5-bit prefix gives 31 + 9 = 40; more than
    /// eight continuation bytes, or running out of bytes, throws code 514.
    /// </summary>
    private static long ReadInteger(ByteReader3 c, int type)
    {
      int max = (1 << type) - 1;
      long r = c.l() & 255 & max;
      if (r < max)
        return r;

      int m = 0;
      int b;

      do
      {
        if (m > 56 || c.x() <= 0)
          throw new CryptoException(514, "Invalid integer encoding");
        b = c.l() & 255;
        r += (long)(b & 127) << m;
        m += 7;
      }
      while ((b & 128) == 128);

      return r;
    }

    /// <summary>
    /// Table lookups take an int, so indexes outside 0..Int32.MaxValue, including negative results
    /// of Base arithmetic, are rejected with code 514.
    /// </summary>
    private static int ToIndex(long v)
    {
      if (v < 0 || v > Int32.MaxValue)
        throw new CryptoException(514, "Invalid table index: " + v.ToString());
      return (int)v;
    }

  }
}
