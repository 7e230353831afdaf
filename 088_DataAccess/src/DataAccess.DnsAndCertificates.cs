/*
 * Sends DNS queries over three kinds of channel, decodes the fields of DNS resource records,
 * checks certificate chains against a trusted list, and models a MIME attachment part. Each
 * transport takes its target and settings from a DnsClient and passes every reply back through
 * client.ProcessResponse with the host and port it came from. ResourceRecord holds a record in one
 * of three forms (wire bytes, text, or a list of values) and decodes one field at a time into a
 * cached buffer, using a shared static table of type names and field names. CertificateStore runs
 * a CertificateManager that calls back into its CheckChain and AddCertificate overrides, and those
 * callbacks fill the fields it later returns. Callers must call SelectField before reading field
 * names or display values, and AddCertificate relies on the table that GetCertificates creates.
 */
using System;

namespace DataAccess {
  /// <summary>
  /// DNS over TCP, where every message in each direction starts with a two-byte big-endian length.
  /// The length header is parsed across OnData calls, so it may arrive split over packets.
  /// </summary>
  internal sealed class TcpTransport : ChannelBase {
    private DnsClient client;
    /// <summary>
    /// Bytes of the current reply still expected after its length header; it is built from the
    /// header bytes and then reduced by each payload chunk.
    /// </summary>
    private int remaining;
    /// <summary>
    /// How many of the two length-header bytes of the current reply have been read so far (0, 1 or
    /// 2).
    /// </summary>
    private int headerBytes;

    public TcpTransport(object owner, DnsClient dnsClient): base(null, owner) {
      client = dnsClient;
      remaining = 0;
      headerBytes = 0;
    }

    /// <summary>
    /// Resets both header counters first, so the reply to this message is parsed from a new length
    /// header and not from the state left by an earlier reply.
    /// </summary>
    public void SendFramed(byte[] message) {
      remaining = 0;
      headerBytes = 0;
      ByteBuilder frame = new ByteBuilder();
      // The frame starts with the message length split into its high and low byte, then the
      // message itself; a 300-byte query gives 1 and 44 before the payload.
      frame.f((byte)((message.Length >> 8) & 0xff));
      frame.f((byte)(message.Length & 0xff));
      frame.C(message);
      WH(frame.g());
    }

    public override void OnStatus(int code, string description) {
    }
    public override void OnMessage(string message) {
    }

    public override void OnResponse(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
    }

    /// <summary>
    /// Reads the length header, then hands each later chunk straight to the client without
    /// buffering it, so ProcessResponse may get one reply in several pieces.
    /// </summary>
    public override void OnData(byte[] data, bool endOfMessage) {
      int pos = 0;
      // Each header byte is shifted by 8 * (2 - headerBytes): the first by 8 and the second by 0.
      // Bytes 0x01 then 0x2C give remaining = 256 + 44 = 300.
      for (; (headerBytes < 2) && (pos < data.Length); pos++) {
        headerBytes += 1;
        remaining |= ((0xff & data[pos]) << (8 * (2 - headerBytes)));
      }
      // Payload is forwarded only once both header bytes are in and this chunk has bytes left
      // after them; a chunk that holds only header bytes forwards nothing.
      if ((headerBytes == 2) && (pos < data.Length)) {
        // When this chunk also held header bytes, only the part after pos is copied out, so the
        // header never reaches ProcessResponse.
        if (pos > 0) {
          byte[] rest = new byte[data.Length - pos];
          DictionaryUtil.C(data, pos, rest, 0, rest.Length);
          data = rest;
        }
        client.ProcessResponse(data, cm(), VX());
        // A chunk bigger than what is left drives remaining below zero; the <= test still ends the
        // reply.
        remaining -= data.Length;
        if (remaining <= 0) {
          try {
            // Called once the whole announced length has arrived; an EdiException thrown here is
            // caught and dropped, so ending the reply never fails OnData.
            U(false, false);
           } catch (EdiException) { }
        }
      }
    }

    public override void OnClose(int code, string description) {
    }

    /// <summary>
    /// Error codes from the channel go to the DnsClient, not to a listener.
    /// </summary>
    public override void OnCode(int code, string description) {
      client.OnError(code, description);
    }

    public override void OnConnected() {
    }

   }
}
namespace DataAccess {
  /// <summary>
  /// Stream-based DNS transport that keeps one receive buffer per host:port and sends only complete
  /// length-prefixed replies on to the client.
  /// </summary>
  internal sealed class StreamTransport : ChannelBase, IDnsTransport {
    private DnsClient client;
    private IDnsListener listener;
    private bool active;
    /// <summary>
    /// Receive buffers keyed by "host:port", so bytes from different servers are never joined into
    /// one reply.
    /// </summary>
    private System.Collections.Hashtable buffers = new System.Collections.Hashtable();

    public StreamTransport(object owner, object context, DnsClient dnsClient): base(null, context) {
      client = dnsClient;
      // The owner is used as the listener only if it implements IDnsListener; otherwise the On*
      // callbacks below do nothing.
      if (owner is IDnsListener) {
        listener = (IDnsListener)owner;
      }

      // nD(true) is called only when the client's GetTransport() is 2, unlike HttpsTransport,
      // which always calls it.
      if (client.GetTransport() == 2) {
        nD(true);
      }
    }

    public bool IsActive() {
      return active;
    }

    /// <summary>
    /// Setting true while already active throws EdiException 104; setting false, or true while
    /// inactive, is always allowed.
    /// </summary>
    public void SetActive(bool value) {
      if (IsActive() && value) {
        throw new EdiException(104, "Control is already Active.");
      }
      rc(client.uj());
      active = value;
      // A new table on every call drops any partial replies left from the previous session.
      buffers = new System.Collections.Hashtable();
    }

    /// <summary>
    /// Null or empty messages are ignored and nothing is sent or connected.
    /// </summary>
    public void Send(byte[] message) {
      if ((message == null) || (message.Length == 0)) {
        return;
      }
      int length = message.Length;
      string host = client.Kg();
      int port = client.KM();
      // A two-byte value built from the original length goes before the message, which is why
      // length grows by 2 before the send.
      message = StringUtil2.GS(StringUtil2.GJ(length, 2), message);
      length += 2;
      rj(0);
      // When Wd() is true, the channel is cycled only if its current host or port (cm(), VX())
      // differs from the client's; otherwise the open channel is reused as it is.
      if (Wd()) {
        if (!(cm().Equals(host) && (VX() == port))) {
          SetConnected(false);
          vX(host);
          WW(port);
          SetConnected(true);
        }
      } else {
        // On the other path, eI and em take the client's Kf() and KV() values before host and port
        // are set and SetConnected(true) runs.
        eI(client.Kf());
        em(client.KV());
        vX(host);
        WW(port);
        SetConnected(true);
      }
      NF(message, 0, length);
    }

    /// <summary>
    /// rc holds 60 only while vB runs and then goes back to client.uj(), the same value SetActive
    /// sets.
    /// </summary>
    private void SetConnected(bool connected) {
      rc(60);
      vB(connected);
      rc(client.uj());
    }

    /// <summary>
    /// Appends data to the buffer for this source, then reads the expected reply length from the
    /// first two buffered bytes with StringUtil2.k.
    /// </summary>
    private void Accumulate(byte[] data, string host, int port) {
      string key = host + ":" + port;
      ByteBuilder buffer = null;
      if (!buffers.ContainsKey(key)) {
        buffer = new ByteBuilder();
        DictionaryUtil.h(buffers, key, buffer);
      } else {
        buffer = (ByteBuilder)DictionaryUtil.Y(buffers, key);
      }
      buffer.C(data);
      // The length is read again from the buffer start on every call, so the prefix has to be at
      // offset 0 of the buffer.
      int expected = StringUtil2.k(buffer.g(), 0, 2);
      // Nothing is delivered until buffer.U() reaches the length from the prefix; until then the
      // chunks stay buffered.
      if (buffer.U() >= expected) {
        client.ProcessResponse(buffer.mx(2), host, port);
        // buffer.a(0, expected + 2) covers the two-byte prefix plus the reply just delivered.
        buffer.a(0, (expected + 2));
        try {
          // An EdiException from U(false, false) is caught and dropped, so delivery to the client
          // still counts as done.
          U(false, false);
         } catch (EdiException) { }
      }
    }
    public override void OnData(byte[] data, bool endOfMessage) {
      Accumulate(data, cm(), VX());
    }

    public override void OnCode(int code, string description) {
      if (listener != null) {
        listener.BH(code, description);
      }
    }
    public override void OnMessage(string message) {
      if (listener != null) {
        // This callback passes Vr() as the host, while the other two callbacks pass cm().
        listener.yr(Vr(), VX(), message);
      }
    }
    public override void OnResponse(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
      if (listener != null) {
        listener.r(cm(), VX(), certificate, subject, issuer, status, accept);
      }
    }

    public void ConnectBase() {
      E();
    }

    public void FlushBase() {
      uI();
    }

    public void CloseBase() {
      uA();
    }
  }
}
namespace DataAccess {
  /// <summary>
  /// DNS over HTTPS. Send builds the HTTP request in one of three forms chosen by
  /// client.GetDohMethod(), then reads the response and passes it to the client at once.
  /// </summary>
  internal sealed class HttpsTransport : HttpRequestChannel, IDnsTransport {
    private DnsClient client;
    private IDnsListener listener;
    private bool active;
    private System.Collections.Hashtable buffers = new System.Collections.Hashtable();

    public HttpsTransport(object owner, object context, DnsClient dnsClient): base(null, context) {
      // nD(true) is called for every instance, before the client and listener are stored.
      nD(true);
      client = dnsClient;
      if (owner is IDnsListener) {
        listener = (IDnsListener)owner;
      }
    }

    public bool IsActive() {
      return active;
    }

    /// <summary>
    /// Same rules as StreamTransport.SetActive: throws EdiException 104 when already active and
    /// asked to activate, and always clears the buffers.
    /// </summary>
    public void SetActive(bool value) {
      if (IsActive() && value) {
        throw new EdiException(104, "Control is already Active.");
      }
      rc(client.uj());
      active = value;
      buffers = new System.Collections.Hashtable();
    }

    /// <summary>
    /// Null or empty messages are ignored. Method values other than 0, 1 and 2 configure no request
    /// but still reach the Accumulate call below.
    /// </summary>
    public void Send(byte[] message) {
      if ((message == null) || (message.Length == 0)) {
        return;
      }

      int length = message.Length;
      // Method 0: the query bytes form the request body, and both content-type strings are set to
      // "application/dns-message".
      if (client.GetDohMethod() == 0) {
         ad(client.GetDohUrl());
         Y(message, 0, length);
         rr("application/dns-message");
         aX("application/dns-message");
         ar(2);
      }
      else if (client.GetDohMethod() == 1) {
         ad(StringUtil2.GF(
            client.GetDohUrl() + "?dns=" + StringUtil2.R(message),
            new char[] { ('=')}
         ));
         aX("application/dns-message");
         ar(1);
      }
      else if (client.GetDohMethod() == 2) {
         string url = client.GetDohUrl()
            + "?name=" + client.GetQueryName() + "&ct=application/dns-json&do=false&cd=1&type="
            + client.GetQueryType();
         ad(url);
         ar(1);
      }

      // bZ() is read right after the request is set up, and its result is passed on under the
      // current cm() and VX().
      Accumulate(bZ(), cm(), VX());
    }

    /// <summary>
    /// Unlike the stream version, this applies no length check: whatever is buffered for the source
    /// goes to the client at once.
    /// </summary>
    private void Accumulate(byte[] data, string host, int port) {
      string key = host + ":" + port;
      ByteBuilder buffer = null;
      if (!buffers.ContainsKey(key)) {
        buffer = new ByteBuilder();
        DictionaryUtil.h(buffers, key, buffer);
      } else {
        buffer = (ByteBuilder)DictionaryUtil.Y(buffers, key);
      }

      buffer.C(data);
      // The whole buffer is passed, including anything left in it from earlier calls for the same
      // host:port.
      client.ProcessResponse(buffer.g(), host, port);
      try {
        ((ChannelBase)this).U(false, false);
       } catch (EdiException) { }
      // buffer.x() is the last step, after delivery and after the U(false, false) call whose
      // EdiException is caught.
      buffer.x();
    }
    public override void OnCode(int code, string description) {
      if (listener != null) {
        listener.BH(code, description);
      }
    }

    public override void OnMessage(string message) {
      if (listener != null) {
        listener.yr(cm(), VX(), message);
      }
    }

    public override void OnResponse(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
      if (listener != null) {
        listener.r(cm(), VX(), certificate, subject, issuer, status, accept);
      }
    }

    public void ConnectBase() {
      E();
    }

    public void FlushBase() {
      uI();
    }

    public void CloseBase() {
      uA();
    }
  }
}
namespace DataAccess {
  /// <summary>
  /// Name and field names of one record type; Count always equals FieldNames.Length because both
  /// come from the same array. A null array throws in the constructor.
  /// </summary>
  internal sealed class RecordTypeInfo {
    public int Count;
    public string Name = "";
    public string[] FieldNames = new string[0];
    internal RecordTypeInfo(string name, string[] fieldNames) {
      Name = name;
      Count = fieldNames.Length;
      FieldNames = fieldNames;
    }
  }
}
namespace DataAccess {
  /// <summary>
  /// One DNS resource record. Fields are decoded on demand from wire bytes, text, or a value list,
  /// and the result is cached in fieldBuffer.
  /// </summary>
  internal sealed class ResourceRecord : BaseCommand {
    /// <summary>
    /// Indexed by the numeric record type code, 0 to 255; null entries mark types with no name or
    /// field list.
    /// </summary>
    private static RecordTypeInfo[] recordTypes;
    private byte[] rawData;
    private int dataOffset;
    private int dataLength;
    private int typeCode;
    private int recordLength;
    private string textName;
    private int textTypeCode;
    private int textDataLength;
    private string textData;

    /// <summary>
    /// Every slot starts null and only the listed codes are filled in, so codes 22–27, 29–32, 34
    /// and 36 count as unknown as well.
    /// </summary>
    static ResourceRecord() {
      recordTypes = new RecordTypeInfo[256];
      for (int index = 0; index < 256; index++) {
        recordTypes[index] = null;
      }
      recordTypes[1] = new RecordTypeInfo("A", new string[]{ "ADDRESS" });
      recordTypes[2] = new RecordTypeInfo("NS", new string[]{ "DNAME" });
      recordTypes[3] = new RecordTypeInfo("MD", new string[]{ "MADNAME" });
      recordTypes[4] = new RecordTypeInfo("MF", new string[]{ "MADNAME" });
      recordTypes[5] = new RecordTypeInfo("CNAME", new string[]{ "CNAME" });
      recordTypes[6] = new RecordTypeInfo("SOA", new string[]{ "MNAME", "RNAME",
         "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM" });
      recordTypes[7] = new RecordTypeInfo("MB", new string[]{ "MADNAME" });
      recordTypes[8] = new RecordTypeInfo("MG", new string[]{ "MGMNAME" });
      recordTypes[9] = new RecordTypeInfo("MR", new string[]{ "NEWNAME" });
      recordTypes[10] = new RecordTypeInfo("NULL", new string[]{  });
      recordTypes[11] = new RecordTypeInfo("WKS", new string[]{ "ADDRESS", "PROTOCOL",
         "SERVICEMAP" });
      recordTypes[12] = new RecordTypeInfo("PTR", new string[]{ "PTRDNAME" });
      recordTypes[13] = new RecordTypeInfo("HINFO", new string[]{ "CPU", "OS" });
      recordTypes[14] = new RecordTypeInfo("MINFO", new string[]{ "RMAILBX", "EMAILBX" });
      recordTypes[15] = new RecordTypeInfo("MX", new string[]{ "PREFERENCE", "EXCHANGE" });
      recordTypes[16] = new RecordTypeInfo("TXT", new string[]{ "TXT" });
      recordTypes[17] = new RecordTypeInfo("RP", new string[]{ "MBOXDNAME", "TXTDNAME" });
      recordTypes[18] = new RecordTypeInfo("AFSDB", new string[]{ "SUBTYPE", "HOSTNAME" });
      recordTypes[19] = new RecordTypeInfo("X25", new string[]{ "PSDNADDRESS" });
      recordTypes[20] = new RecordTypeInfo("ISDN", new string[]{ "ISDNADDRESS" });
      recordTypes[21] = new RecordTypeInfo("RT", new string[]{ "PREFERENCE", "INTERMEDIATE" });
      recordTypes[28] = new RecordTypeInfo("AAAA", new string[]{ "ADDRESS" });
      recordTypes[33] = new RecordTypeInfo("SRV", new string[]{ "PRIORITY", "WEIGHT", "PORT",
         "TARGET" });
      recordTypes[35] = new RecordTypeInfo("NAPTR", new string[]{ "ORDER", "PRIORITY", "FLAGS",
         "SERVICES", "REGEXP", "REPLACEMENT" });
      recordTypes[37] = new RecordTypeInfo("CERT", new string[]{ "TYPE", "KEYTAG",
         "ALGORITHM", "CERTIFICATE" });
      recordTypes[38] = new RecordTypeInfo("A6", new string[]{ "PREFIX_LEN", "ADDRESS_SUFFIX",
         "PREFIX_NAME" });
      recordTypes[39] = new RecordTypeInfo("DNAME", new string[]{ "DNAME" });
    }

    /// <summary>
    /// Starts at -1, so SelectField must run before GetFieldName or GetDisplayValue; indexing with
    /// -1 throws.
    /// </summary>
    private int fieldIndex = -1;
    private string recordName = "";
    /// <summary>
    /// Values from the list constructor; when it is not empty, GetFieldData reads from it instead
    /// of rawData or textData.
    /// </summary>
    private System.Collections.ArrayList values = new System.Collections.ArrayList();
    /// <summary>
    /// Holds the decoded bytes of the selected field; GetFieldData and GetFieldBytes decode only
    /// while fieldBuffer.U() is 0 and otherwise return it as it stands.
    /// </summary>
    private ByteBuilder fieldBuffer = new ByteBuilder();

    public ResourceRecord() {
    }

    /// <summary>
    /// Wire form: buffer holds the whole message, offset is where this record's data starts, length
    /// is the byte count that CERT parsing uses, and size is the reported data length.
    /// </summary>
    public ResourceRecord(byte[] buffer, int offset, int length, string owner, int size, int type) {
      rawData = buffer;
      dataOffset = offset;
      recordName = owner;
      dataLength = size;
      typeCode = type;
      recordLength = length;
    }

    /// <summary>
    /// Text form: the fields come from splitting text on spaces, and rawData stays null.
    /// </summary>
    public ResourceRecord(string owner, int type, int size, string text) {
      textName = owner;
      textTypeCode = type;
      textDataLength = size;
      textData = text;
    }

    /// <summary>
    /// List form: rawData stays null, so GetTypeCode and GetDataLength return the text-form fields,
    /// while GetFieldBytes switches on typeCode directly.
    /// </summary>
    public ResourceRecord(System.Collections.ArrayList fields, int length, string owner, int size, int type) { 
      values = fields;
      recordName = owner;
      dataLength = size;
      typeCode = type;
      recordLength = length;
    }

    /// <summary>
    /// The owner name comes from recordName in wire form and from textName otherwise.
    /// </summary>
    public string GetText() {
      if (rawData != null) {
        return recordName;
      }
      return textName;
    }

    /// <summary>
    /// True only for codes 1–255 whose table slot is filled; code 0 and anything out of range give
    /// false.
    /// </summary>
    private bool IsKnownType() {
      return ((GetTypeCode() > 0) && (GetTypeCode() < 256) && (recordTypes[GetTypeCode()] != null));
    }

    public int GetFieldCount() {
      if (!IsKnownType()) {
        return 0;
      }
      return recordTypes[GetTypeCode()].Count;
    }

    /// <summary>
    /// Unknown types have zero fields, so any index throws EdiException 221 for them.
    /// </summary>
    public void SelectField(int index) {
      if ((index < 0) || (index >= GetFieldCount())) {
        throw new EdiException(221, "Field index out of range.");
      }
      // fieldBuffer.x() runs only when the index actually changes, so selecting the same field
      // again keeps its cached bytes.
      if (fieldIndex != index) {
        fieldIndex = index;
        fieldBuffer.x();
      }
    }

    /// <summary>
    /// Returns "" for unknown types, but for known ones it indexes with fieldIndex, which must
    /// already be set by SelectField.
    /// </summary>
    public string GetFieldName() {
      if (!IsKnownType()) {
        return "";
      }
      return recordTypes[GetTypeCode()].FieldNames[fieldIndex];
    }

    public int GetDataLength() {
      if (rawData != null) {
        return dataLength;
      }
      return textDataLength;
    }

    public int GetTypeCode() {
      if (rawData != null) {
        return typeCode;
      }
      return textTypeCode;
    }

    public string GetTypeName() {
      if (!IsKnownType()) {
        return "";
      }
      return recordTypes[GetTypeCode()].Name;
    }

    /// <summary>
    /// For typeCode 11 and 33, index 0 is read as a string and other indexes as a byte (11) or an
    /// int (33), and the result goes into a new builder that is not cached.
    /// </summary>
    public byte[] GetFieldBytes(int index) {
      if (fieldBuffer.U() == 0) {
        ByteBuilder result = new ByteBuilder();
        switch(typeCode) {
          case 11: if (index == 0) {
                    result.l((string)values[index]);
                  } else {
                    result.f((byte)values[index]);
                  }
                  return result.g();
          case 33: if (index == 0) {
                    result.l((string)values[index]);
                  } else {
                    result.D((int)values[index]);
                  }
                  return result.g();
        }
        // Other types store values[index].ToString() in fieldBuffer; once that is filled, later
        // calls return it whatever index they pass.
        fieldBuffer.l(values[index].ToString());
      }
      return fieldBuffer.g();
    }

    /// <summary>
    /// Writes one 16-bit group from two bytes, indexing the digit table with a 4-bit value (0–15).
    /// Leading zero nibbles are skipped, but the last nibble is always written: bytes 0x00,0x05
    /// give one digit and 0x01,0x00 give three.
    /// </summary>
    private void AppendHexGroup(ByteBuilder target, byte[] source, int pos) {
      byte[] digits = new byte[] { 48, 49, 50, 51, 52, 53, 54, 55,
         56, 57, 97, 98, 99, 100, 101, 102 };
      // High nibble of the first byte: written only if it is not zero.
      if ((source[pos] & 240) != 0) {
        target.D(digits[(source[pos] >> 4) & 15]);
      }
      // Low nibble of the first byte: written if any bit of the first byte is set.
      if (((source[pos] & 240) != 0) || ((source[pos] & 15) != 0)) {
        target.D(digits[source[pos] & 15]);
      }
      // High nibble of the second byte: written if the first byte is not zero or this nibble is
      // not zero.
      if (((source[pos] & 255) != 0) || ((source[pos + 1] & 240) != 0)) {
        target.D(digits[(source[pos + 1] >> 4) & 15]);
      }
      target.D(digits[source[pos + 1] & 15]);
    }

    /// <summary>
    /// Decodes field index of the record. Earlier fields are parsed as well so that pos reaches the
    /// one asked for, and each step replaces what the step before wrote.
    /// </summary>
    public byte[] GetFieldData(int index) {
      // Records built from a value list are always answered by GetFieldBytes.
      if (values.Count > 0) {
        return GetFieldBytes(index);
      }
      if (rawData == null) {
        if (fieldBuffer.U() == 0) {
          string[] parts = StringUtil2.Gx(textData, " ");
          // A negative index picks the last space-separated part, so GetDisplayValue on a text
          // record works even before SelectField.
          string part = (index >= 0) ? parts[index] : parts[(parts.Length - 1)];
          fieldBuffer.U(StringUtil2.GF(part, new char[]{ ('.') }));
        }
        return fieldBuffer.g();
      }
      // Wire form: pos starts at this record's data offset and moves forward field by field.
      if (fieldBuffer.U() == 0) {
        int pos = dataOffset;
        int type = typeCode;
        switch(type) {
          // Four bytes are written as decimal numbers with separator byte 46 between them.
          case 1: fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255))).f(46);
                  fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255))).f(46);
                  fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255))).f(46);
                  fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255)));
                  break;
          // Types whose one field is a domain name go through ReadName, which follows compression
          // pointers.
          case 2: case 3: case 4: case 5: case 7: case 8: case 9:
          case 12: case 19: case 20: case 39:
                  pos = ReadName(rawData, pos, fieldBuffer);
                  break;
          // Scans the eight 16-bit groups for the longest run of all-zero groups, which is then
          // written as a double separator.
          case 28: byte[] separator = StringUtil2.xu(":");
                  byte[] doubleSeparator = StringUtil2.xu("::");
                  int start = pos;
                  int group;
                  int bestStart = -1;
                  int bestLength = 0;
                  int runStart = -1;
                  int runLength = 0;
                  for (group = 0; group < 8; group++) {
                    if ((rawData[start + (group * 2)] == 0) && (rawData[start + (group * 2) + 1] == 0)) {
                      if (runStart == -1) {
                        runStart = group;
                        runLength = 1;
                      } else {
                        runLength += 1;
                      }
                    } else if (runStart != -1) {
                      // A later run wins only if it is strictly longer, so on a tie the first run
                      // is kept.
                      if ((bestStart == -1) || (runLength > bestLength)) {
                        bestStart = runStart;
                        bestLength = runLength;
                      }
                      runStart = -1;
                    }
                  }
                  // A run that lasts to the last group is checked here, since the loop only closes
                  // a run when a nonzero group follows it.
                  if (runStart != -1) {
                    if ((bestStart == -1) || (runLength > bestLength)) {
                      bestStart = runStart;
                      bestLength = runLength;
                    }
                  }
                  // A single zero group is not compressed; it is written as a normal group.
                  if ((bestStart != -1) && (bestLength < 2)) {
                    bestStart = -1;
                  }
                  // When the zero run starts at group 0 and is 6 groups long, or 5 groups long
                  // followed by a group whose two bytes are both 255, the last four bytes (offsets
                  // 12–15) are written as dotted decimals and the group loop is skipped.
                  if (bestStart == 0) {
                    if ((bestLength == 6) || ((bestLength == 5) && (rawData[start + 10] == 255)
                          && (rawData[start + 10 + 1] == 255))) {
                      fieldBuffer.g(doubleSeparator);
                      if (bestLength == 5) {
                        fieldBuffer.g(StringUtil2.xu(""));
                      }
                      fieldBuffer.C(StringUtil2.xu("" + (rawData[start + 12] & 255))).f(46);
                      fieldBuffer.C(StringUtil2.xu("" + (rawData[start + 12 + 1] & 255))).f(46);
                      fieldBuffer.C(StringUtil2.xu("" + (rawData[start + 12 + 2] & 255))).f(46);
                      fieldBuffer.C(StringUtil2.xu("" + (rawData[start + 12 + 3] & 255)));
                      break;
                    }
                  }
                  // Example: groups 2001,db8,0,0,0,0,0,1 give bestStart 2 and bestLength 5, so
                  // group 2 writes a separator, jumps to group 7, and the output ends with two
                  // separators followed by the last group.
                  for (group = 0; group < 8; group++) {
                    if (group == bestStart) {
                      fieldBuffer.C(separator);
                      // If the run reaches group 8, one more separator ends the output, since no
                      // group follows.
                      group += bestLength;
                      if (group == 8) {
                        fieldBuffer.C(separator);
                        break;
                      }
                    }
                    if (group != 0) {
                      fieldBuffer.C(separator);
                    }
                    AppendHexGroup(fieldBuffer, rawData, (start + (group * 2)));
                  }
                  break;
          // SOA: two names, then five fields that each take 4 bytes. Index 3, for example, parses
          // both names and two numbers before it reads the third number.
          case 6: pos = ReadName(rawData, pos, fieldBuffer);
                  if (index != 0) {
                    pos = ReadName(rawData, pos, fieldBuffer);
                    if (index != 1) {
                      fieldBuffer.x();
                      fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 4)));
                      pos += 4;
                      if (index != 2) {
                        fieldBuffer.x();
                        fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 4)));
                        pos += 4;
                        if (index != 3) {
                          fieldBuffer.x();
                          fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 4)));
                          pos += 4;
                          if (index != 4) {
                            fieldBuffer.x();
                            fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 4)));
                            pos += 4;
                            if (index != 5) {
                              fieldBuffer.x();
                              fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 4)));
                              pos += 4;
                            }
                          }
                        }
                      }
                    }
                  }
                  break;
          // Only the first length-prefixed string of the record is read: its first byte gives the
          // count of bytes after it.
          case 16: fieldBuffer.x();
                  fieldBuffer.C(StringUtil2.a(rawData, pos + 1, (rawData[pos] & 255)));
                  pos += rawData[pos] + 1;
                  break;
          // Two length-prefixed strings, one after the other; index 0 returns the first and any
          // other index returns the second.
          case 13: fieldBuffer.x();
                fieldBuffer.C(StringUtil2.a(rawData, pos + 1, (rawData[pos] & 255)));
                pos += (rawData[pos] & 255) + 1;
                if (index != 0) {
                  fieldBuffer.x();
                  fieldBuffer.C(StringUtil2.a(rawData, pos + 1, (rawData[pos] & 255)));
                  pos += (rawData[pos] & 255) + 1;
                }
                break;
          // Two names in a row; ReadName starts each name afresh, so index 1 returns only the
          // second.
          case 14: case 17: pos = ReadName(rawData, pos, fieldBuffer);
                  if (index != 0) {
                    pos = ReadName(rawData, pos, fieldBuffer);
                  }
                  break;
          // A 2-byte number followed by a name.
          case 15: case 18: case 21:
                  fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                  pos += 2;
                  if (index != 0) {
                    pos = ReadName(rawData, pos, fieldBuffer);
                  }
                  break;
          // Address, then a protocol byte, then a bitmap. Each set bit adds its bit number,
          // counted from the most significant bit of the first bitmap byte, with byte 32 between
          // numbers: a bitmap byte 0x60 gives 1 and 2.
          case 11: fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255))).f(46);
                  fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255))).f(46);
                  fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255))).f(46);
                  fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255)));
                  if (index != 0) {
                    fieldBuffer.x();
                    fieldBuffer.C(StringUtil2.xu("" + (rawData[pos++] & 255)));
                    if (index != 1) {
                      fieldBuffer.x();
                      byte mask = 128;
                      int port = 0;
                      for (; pos < rawData.Length; pos++) {
                        for (int bit = 0; bit < 8; bit++) {
                          if ((rawData[pos] & (mask >> bit)) != 0) {
                            if (fieldBuffer.U() > 0) {
                              fieldBuffer.f(32);
                            }
                            fieldBuffer.C(StringUtil2.xu("" + port));
                          }
                          port++;
                        }
                      }
                    }
                  }
                  break;
          // Three 2-byte numbers followed by the target name.
          case 33: fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                  pos += 2;
                  if (index != 0) {
                    fieldBuffer.x();
                    fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                    pos += 2;
                    if (index != 1) {
                      fieldBuffer.x();
                      fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                      pos += 2;
                      if (index != 2) {
                        pos = ReadName(rawData, pos, fieldBuffer);
                      }
                    }
                  }
                  break;
          // Two 2-byte numbers; each of the four later fields is parsed with ReadName.
          case 35: fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                  pos += 2;
                  if (index != 0) {
                    fieldBuffer.x();
                    fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                    pos += 2;
                    if (index != 1) {
                      pos = ReadName(rawData, pos, fieldBuffer);
                      if (index != 2) {
                        pos = ReadName(rawData, pos, fieldBuffer);
                        if (index != 3) {
                          pos = ReadName(rawData, pos, fieldBuffer);
                          if (index != 4) {
                            pos = ReadName(rawData, pos, fieldBuffer);
                          }
                        }
                      }
                    }
                  }
                  break;
          // A 2-byte field, a 2-byte field and a 1-byte field, then the remaining recordLength - 5
          // bytes (5 being 2 + 2 + 1) as the certificate.
          case 37: fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                  pos += 2;
                  if (index != 0) {
                    fieldBuffer.x();
                    fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 2)));
                    pos += 2;
                    if (index != 1) {
                      fieldBuffer.x();
                      fieldBuffer.C(StringUtil2.xu("" + StringUtil2.C(rawData, pos, 1)));
                      pos += 1;
                      if (index != 2) {
                        fieldBuffer.x();
                        fieldBuffer.S(rawData, pos, pos + recordLength - 5);
                      }
                    }
                  }
                  break;
          // One byte gives the prefix length n; the suffix field reads 16 - n bytes, and a null
          // result from StringUtil2.p becomes "".
          case 38: int prefixLength = StringUtil2.C(rawData, pos, 1);
                  fieldBuffer.x();
                  fieldBuffer.C(StringUtil2.xu("" + prefixLength));
                  if (index != 0) {
                    pos += 1;
                    fieldBuffer.x();
                    fieldBuffer.C(StringUtil2.xu(StringUtil2.p(rawData, pos, 16 - prefixLength) ?? ""));
                    if (index != 1) {
                      ReadName(rawData, 16, fieldBuffer);
                    }
                  }
                  break;
          // Codes without a parser, including known types such as NULL, throw EdiException 223.
          default: string message = "Unknown record type"
                        + " (can't parse fields).";
                  throw new EdiException(223, message);
        }
      }
      return fieldBuffer.g();
    }

    /// <summary>
    /// Decodes the selected field and turns it into text; for type 37 field 3, the bytes first go
    /// through StringUtil2.M(8, data).
    /// </summary>
    public string GetDisplayValue() {
      byte[] data = GetFieldData(fieldIndex);
      if ((typeCode == 37) && (fieldIndex == 3)) {
        return StringUtil2.xh(StringUtil2.M(8, data));
      }
      return StringUtil2.xh(data);
    }

    /// <summary>
    /// Calls target.x() first and then reads a full name, following every label until the
    /// terminating zero byte or a pointer.
    /// </summary>
    private static int ReadName(byte[] data, int pos, ByteBuilder target) {
      target.x();
      return ReadLabels(data, pos, target, true);
    }

    private static int ReadLabels(byte[] data, int pos, ByteBuilder target, bool recurse) {
      return ReadLabels(data, pos, target, recurse, data.Length);
    }

    /// <summary>
    /// Returns the offset just after the name as it is stored at pos, never the offset reached by
    /// following a pointer, so callers can go on with the next field.
    /// </summary>
    private static int ReadLabels(byte[] data, int pos, ByteBuilder target, bool recurse, int pointerLimit) {
      // An offset outside the buffer ends decoding and returns data.Length.
      if ((pos >= data.Length) || (pos < 0)) {
        return data.Length;
      }
      // A zero length byte ends the name and takes one byte.
      if (data[pos] == 0) {
        return (pos + 1);
      }
      // A byte with either of its top two bits set starts a pointer: its low 6 bits and the next
      // byte form a 14-bit offset.
      if ((data[pos] & 0xc0) != 0) {
        int pointer = ((256 * (data[pos] & 63)) + data[pos + 1]);
        // A pointer is followed only if it points before the current limit, and that pointer
        // becomes the new limit, so each hop must move backwards and a loop of pointers ends.
        if (pointer < pointerLimit) {
          ReadLabels(data, pointer, target, recurse, pointer);
        }
        // A pointer always takes two bytes at pos, whether it was followed or not.
        return (pos + 2);
      }
      if (data[pos] == 0) {
        return (pos + 1);
      }
      // Byte 46 goes between labels, but not before the first one.
      if (target.U() > 0) {
        target.f(46);
      }
      target.S(data, pos + 1, pos + 1 + data[pos]);
      if (!recurse) {
        return (pos + 1 + data[pos]);
      }
      // Goes on with the next label right after this one, keeping the same pointer limit.
      return ReadLabels(data, (pos + 1 + data[pos]), target, recurse, pointerLimit);
    }

    /// <summary>
    /// Shallow copy: the clone shares rawData, values and fieldBuffer with the original, so
    /// decoding in one changes the cache the other sees.
    /// </summary>
    public override object Clone() {
        return MemberwiseClone();
    }
  }
}
namespace DataAccess {
  /// <summary>
  /// Checks a certificate chain through CertificateManager callbacks, and can clear selected status
  /// bits or treat the chain as trusted if it matches a stored list; it also lists root-store
  /// subjects as encoded names.
  /// </summary>
  internal sealed class CertificateStore : CertificateVerifierBase {
    /// <summary>
    /// Status that the last CheckChain call stored, after its masking; RunVerification returns it.
    /// </summary>
    private int verificationResult;
    /// <summary>
    /// Subject string mapped to its encoded name; created in GetCertificates and filled by
    /// AddCertificate.
    /// </summary>
    private System.Collections.Hashtable certificates;
    private System.Collections.Hashtable oidMap;
    /// <summary>
    /// Flag bits from VerifyWithOptions: 0x10 clears status bit 0x20 for self-issued certificates,
    /// and 0x1 clears status bit 0x1.
    /// </summary>
    private int options;
    private ObjectList3 trustedCertificates;
    /// <summary>
    /// Once set, this is never cleared, so every later CheckChain on the same instance returns at
    /// once and leaves verificationResult as it is.
    /// </summary>
    private bool trusted;

    public void SetSearchMachineStore(bool value) {
      searchMachineStore = value;
    }

    /// <summary>
    /// Checks against a fixed, semicolon-separated list of CA bundle paths with no time point, and
    /// uses whatever options are already stored.
    /// </summary>
    public int Verify(CertificateHandle certificate) {
      return RunVerification(
         certificate,
         "/etc/ssl/ca-bundle.pem;"
         + "/etc/pki/tls/certs/ca-bundle.crt;"
         + "/etc/ssl/certs/ca-certificates.crt;"
         + "/etc/pki/tls/cacert.pem",
         ""
      );
    }

    /// <summary>
    /// The flags are stored before the run and stay in effect for later Verify calls.
    /// </summary>
    public int VerifyWithOptions(CertificateHandle certificate, string caBundlePaths, int flags, string timePoint) {
      options = flags;
      return RunVerification(certificate, caBundlePaths, timePoint);
    }

    /// <summary>
    /// ValidateCertificate triggers the CheckChain callbacks; verificationResult is not reset here,
    /// so it holds whatever the last CheckChain call stored.
    /// </summary>
    public int RunVerification(CertificateHandle certificate, string caBundlePaths, string timePoint) {
      CertificateManager manager = new CertificateManager(this, this, true);
      manager.SetCaBundlePaths(caBundlePaths);
      manager.ProcessSetting("SearchMachineStore=" + searchMachineStore.ToString());
      manager.ProcessSetting("CertValidateTimePoint=" + timePoint);
      manager.SetCertificate(certificate);
      manager.ValidateCertificate();
      return verificationResult;
    }

    public void SetStore(ObjectList3 store) {
      trustedCertificates = store;
    }

    /// <summary>
    /// Builds the subject table once. Later calls reuse it and return a new list of its values,
    /// which are encoded names, not certificates.
    /// </summary>
    public ObjectList3 GetCertificates() {
      if (certificates == null) {
        // The OID map must exist before ListCertificates, because the AddCertificate callbacks
        // encode names through ResolveOid.
        InitOidMap();
        CertificateManager manager = new CertificateManager(this, this);
        certificates = new System.Collections.Hashtable();
        manager.IsManaged = true;
        manager.SetStoreContent(StringUtil2.xI("Root"));
        manager.SetStoreType(1);
        manager.ListCertificates();
        // After listing, the manager is reset and set back to store type 0.
        manager.Reset();
        manager.SetStoreContent(StringUtil2.xI("Root"));
        manager.SetStoreType(0);
      }
      ObjectList3 result = new ObjectList3();
      // Hashtable enumeration order is unspecified, so the list order is not guaranteed.
      System.Collections.IEnumerator keys = DictionaryUtil.h(certificates);
      while (keys.MoveNext()) {
        result.Add(DictionaryUtil.Y(certificates, keys.Current));
      }
      return result;
    }

    /// <summary>
    /// Stores the status and then clears bits: 0x20 for self-issued certificates when option 0x10
    /// is set, 0x1 when option 0x1 is set, and 0x20 again when a trusted entry matches.
    /// </summary>
    public override void CheckChain(byte[] certificate, string subject, string issuer, string algorithm, int status, int depth) {
      if (trusted) {
        return;
      }
      verificationResult = status;
      if (((options & (int)0x10) == (int)0x10)
            && subject.Equals(issuer)) {
        verificationResult &= ~0x20;
      }
      if (((options & (int)0x1) == (int)0x1)) {
        verificationResult &= ~0x1;
      }
      // The trusted list is searched in order, and the loop stops at the first candidate that
      // passes either test.
      if (trustedCertificates != null && !trusted) {
        for (int index = 0; index < trustedCertificates.Count; index++) {
          CertificateHandle candidate = (CertificateHandle)trustedCertificates.q(index);
          // An exception from any one candidate is caught and dropped, and the search moves on to
          // the next candidate.
          try {
            if (MatchesCertificate(certificate, subject, issuer, algorithm, candidate)) {
              trusted = true;
              verificationResult &= ~0x20;
              break;
            } else if (candidate.GetIssuerName().Equals(issuer) && CertificateHelper.bP(new CertificateHandle(certificate).GetRawCertificate(), candidate.GetRawCertificate())) {
              bool valid = true;
              // If the candidate is self-issued, bP must also accept the candidate against itself
              // before trust is granted.
              if (candidate.GetIssuerName().Equals(candidate.GetSubjectName())) {
                valid = CertificateHelper.bP(candidate.GetRawCertificate(), candidate.GetRawCertificate());
              }
              if (valid) {
                trusted = true;
                verificationResult &= ~0x20;
              }
              // The loop ends here even when that last check fails, so no further candidate is
              // tried.
              break;
            }
          } catch (System.Exception) { }
        }
      }
    }

    /// <summary>
    /// Keyed by subject, so a repeated subject keeps its first encoding. certificates is created
    /// only in GetCertificates, so this callback relies on being reached from there.
    /// </summary>
    public override void AddCertificate(byte[] certificate, string subject, string issuer, string algorithm, bool hasPrivateKey) {
      if (!certificates.ContainsKey(subject)) {
        DictionaryUtil.h(certificates, subject, EncodeDistinguishedName(subject));
      }
    }
    public void OnStatus(int code, string description) { }
    public void OnChainError(string subject, int code, string description, int depth) { }
    public void OnNotice(string message) { }
    public void OnAlert(int code, string level, string description) { }

    /// <summary>
    /// Parses "KEY=value,KEY=value" text and encodes each pair, wrapped by WrapInSet, into a
    /// sequence tagged 48. A final part that has no '=' produces no attribute.
    /// </summary>
    private byte[] EncodeDistinguishedName(string name) {
      Asn1Reader sequence = new Asn1Reader();
      TextBuffer2 key = new TextBuffer2();
      TextBuffer2 value = new TextBuffer2();
      bool inKey = true;
      bool inQuotes = false;
      bool complete = false;
      for (int index = 0; index < name.Length; index++) {
        char c = name[index];
        if (inKey) {
          if (c == '=') {
            inKey = false;
          } else if (c != ' ') {
            key.Py(c);
          }
        } else {
          // Inside quotes, commas are kept as value text: O="x, y" gives the value x, y without
          // the quotes.
          if (inQuotes) {
            if (c == '\"') {
              inQuotes = false;
            } else {
              value.Py(c);
            }
          } else if (c == '\"') {
            inQuotes = true;
          } else if (c == ',') {
            inKey = true;
            complete = true;
          } else {
            value.Py(c);
          }
          // The last character also ends the pair, so the final attribute is written without a
          // trailing comma.
          if (index == (name.Length - 1)) {
            complete = true;
          }
          if (complete) {
            Asn1Reader attribute = EncodeAttribute(key.S(), value.S());
            Asn1Reader set = WrapInSet(attribute);
            sequence.GQ(set);
            value.g(0);
            key.g(0);
            complete = false;
          }
        }
      }
      // The sequence is tagged 48 only after all attribute sets have been added.
      sequence.k(48);
      return sequence.pr();
    }

    private Asn1Reader WrapInSet(Asn1Reader attribute) {
      Asn1Reader set = new Asn1Reader();
      set.k(49);
      set.GQ(attribute);
      return set;
    }

    /// <summary>
    /// Each attribute holds the OID text with tag 6 and the value with the string tag that
    /// GetStringTag picks for that OID.
    /// </summary>
    private Asn1Reader EncodeAttribute(string key, string value) {
      Asn1Reader encoder = new Asn1Reader();
      string oid = ResolveOid(key);
      encoder.D(oid, 6);
      encoder.S(StringUtil2.xW(value), GetStringTag(oid));
      encoder.pK();
      return encoder;
    }

    /// <summary>
    /// Keys missing from the map are used as OID text unchanged; the lookup is case-sensitive.
    /// </summary>
    private string ResolveOid(string key) {
      string oid = (string)DictionaryUtil.Y(oidMap, key);
      if (oid == null) {
        oid = key;
      }
      return oid;
    }

    /// <summary>
    /// Tag 19 for country, serial number and unstructured address; tag 22 for email, DC, the
    /// 0.9.2342.19200300.100.1.3 OID and unstructured name; tag 12 for every other OID.
    /// </summary>
    private int GetStringTag(string oid) {
      if (oid.Equals("2.5.4.6")
            || oid.Equals("2.5.4.5")
            || oid.Equals("1.2.840.113549.1.9.8")) {
        return 19;
      }
      if (oid.Equals("1.2.840.113549.1.9.1")
            || oid.Equals("0.9.2342.19200300.100.1.2.25")
            || oid.Equals("0.9.2342.19200300.100.1.3")
            || oid.Equals("1.2.840.113549.1.9.2")) {
        return 22;
      }
      return 12;
    }

    /// <summary>
    /// Maps the short attribute keys used in distinguished-name text to their OID strings.
    /// </summary>
    private void InitOidMap() {
      oidMap = new System.Collections.Hashtable();
      DictionaryUtil.h(oidMap, "E", "1.2.840.113549.1.9.1");
      DictionaryUtil.h(oidMap, "DC", "0.9.2342.19200300.100.1.2.25");
      DictionaryUtil.h(oidMap, "CN", "2.5.4.3");
      DictionaryUtil.h(oidMap, "C", "2.5.4.6");
      DictionaryUtil.h(oidMap, "L", "2.5.4.7");
      DictionaryUtil.h(oidMap, "S", "2.5.4.8");
      DictionaryUtil.h(oidMap, "STREET", "2.5.4.9");
      DictionaryUtil.h(oidMap, "O", "2.5.4.10");
      DictionaryUtil.h(oidMap, "OU", "2.5.4.11");
      DictionaryUtil.h(oidMap, "T", "2.5.4.12");
      DictionaryUtil.h(oidMap, "PostalCode", "2.5.4.17");
      DictionaryUtil.h(oidMap, "SERIALNUMBER", "2.5.4.5");
      DictionaryUtil.h(oidMap, "UNSTRUCTUREDNAME", "1.2.840.113549.1.9.2");
      DictionaryUtil.h(oidMap, "UNSTRUCTUREDADDRESS", "1.2.840.113549.1.9.8");
    }

    /// <summary>
    /// A candidate matches when its issuer equals the given subject, its subject equals the given
    /// issuer, its algorithm is the same, and both MD5 fingerprints are equal.
    /// </summary>
    private bool MatchesCertificate(byte[] certificate, string subject, string issuer, string algorithm, CertificateHandle candidate) {
      string candidateIssuer = candidate.GetIssuerName();
      string candidateSubject = candidate.GetSubjectName();
      string candidateAlgorithm = candidate.GetSignatureAlgorithm();
      if (subject.Equals(candidateIssuer) && issuer.Equals(candidateSubject) && algorithm.Equals(candidateAlgorithm)) {
        string fingerprint = candidate.GetMd5Fingerprint();
        if (new CertificateHandle(certificate).GetMd5Fingerprint() == fingerprint) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Starts true and is sent to each verification as the SearchMachineStore setting.
    /// </summary>
    private bool searchMachineStore = true;
  }
}
namespace DataAccess {
  /// <summary>
  /// A MIME entity whose disposition is always "attachment", with an optional display name, name,
  /// body and transfer encoding.
  /// </summary>
  internal sealed class AttachmentPart : MimeEntity {
    public AttachmentPart() : this("", "", null, "") {
    }

    /// <summary>
    /// Empty strings and a null body are skipped; null strings throw on .Length. SetName runs
    /// before SetBody, so a body given here takes its file name from name.
    /// </summary>
    public AttachmentPart(string displayName, string name, DataStream body, string transferEncoding) {
      if (transferEncoding.Length > 0) {
        SetTransferEncoding(transferEncoding);
      }
      if (displayName.Length > 0) {
        SetDisplayName(displayName);
      }
      if (name.Length > 0) {
        SetName(name);
      }
      if (body != null) {
        SetBody(body);
      }
      SetDisposition("attachment");
    }

    public DataStream GetContent() {
      return GetDataSource();
    }

    /// <summary>
    /// The file name follows the name only when content is already present; otherwise SetBody
    /// copies it later.
    /// </summary>
    public override void SetName(string name) {
      base.SetName(name);
      if (GetContent() != null) {
        SetFileName(name);
      }
    }

    public void SetDisplayName(string text) {
      SetText(text);
    }

    /// <summary>
    /// GetName() is read before InitSource, so the name must be set before the body for the file
    /// name to carry it.
    /// </summary>
    public void SetBody(DataStream body) {
      if (body != null) {
        SetFileName(GetName());
      }
      InitSource(body);
    }

    /// <summary>
    /// Shallow copy: the clone shares its body stream and other reference fields with the original.
    /// </summary>
    public override object Clone() {
      return MemberwiseClone();
    }
  }
}
