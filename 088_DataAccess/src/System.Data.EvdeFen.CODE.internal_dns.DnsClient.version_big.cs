/*
 * Implements a DNS client over a byte-buffer layer. PacketBuffer3 keeps one array with a shared
 * cursor and a logical length, and sends every multi-byte value through a ByteOrderCodec that its
 * constructor picks through a virtual method. DnsClient.SendQuery builds a wire-format query,
 * sends it over the TCP transport, a pluggable transport or the base class, and may block until a
 * reply arrives. ProcessResponse parses either a JSON DoH reply or a binary DNS message into three
 * record lists (answers, authority, additional), sets the status code and message, and then
 * notifies the listener. SendQuery and ProcessResponse coordinate through syncRoot and the
 * processingResponse flag.
 */
namespace DataAccess {
	/// <summary>
	/// Growable byte buffer with one cursor (Position) shared by reads and writes, and a logical
	/// length (DataLength) that can be smaller than Data.Length, so spare capacity is never read.
	/// </summary>
	internal class PacketBuffer3 {
		protected internal int DataLength;protected internal ByteOrderCodec Codec;protected internal int Position;protected internal bool Expandable;protected internal byte[] Data = EmptyBytes.hmj;
		internal PacketBuffer3 () {
			// CreateCodec is virtual and called here, so a subclass override picks the byte order
			// before any value is read or written.
			Codec = this.CreateCodec();
		}
		internal PacketBuffer3(byte[]data, int offset, int length): this() {
			this.SetData(data,offset, length);
		}
		internal PacketBuffer3(byte[] data) : this(data,0, data.Length) {
		}
		internal PacketBuffer3(int size): this(new byte[size]) {
			// The array already has size bytes, but DataLength is reset so the buffer starts
			// logically empty. Writes from Position 0 then fill the preallocated space without
			// growing it.
			DataLength=0;
		}
		protected internal virtual ByteOrderCodec CreateCodec() {
			return new BigEndianCodec();
		}
		/// <summary>
		/// Rebuilds Data without the count bytes at index by joining the part before index with the
		/// part after index + count. For a 10-byte array, index 2 and count 3 keep bytes 0–1 and
		/// 5–9, giving 7 bytes. Afterwards the cursor and DataLength both sit at the new end. The
		/// bounds check is against Data.Length, not DataLength.
		/// </summary>
		public void RemoveRange(int index, int count) {
			if (index + count > Data.Length) {
				throw new EdiException ("");
			}
			byte[] result = new byte[Data.Length - count];
			if (index > 0) {
				ArrayUtil.C((System.Array)(Data), 0, (System.Array)(result), 0, index);
			}
			ArrayUtil.C((System.Array)(Data), index + count, (System.Array)(result), index, result.Length - index);
			Data=result;
			Position=Data.Length;
			DataLength=Data.Length;
		}
		public void SetData(byte[] data) {
			Data=data;
			DataLength=data.Length;
		}
		public void SetData(byte[] data,int offset, int length) {
			// When the whole array is passed, the caller's array becomes Data itself, so later
			// changes the caller makes to it show through. A partial range first goes through
			// StringUtil2.a.
			if (offset == 0 && length == data.Length) {
				this.SetData(data);
				return;
			}
			this.SetData(StringUtil2.a(data,offset, length));
		}
		public void SetByte(int index, byte value) {
			Data[index]=value;
		}
		public byte GetByte(int index) {
			return Data[index];
		}
		/// <summary>
		/// The indexed get and set methods neither move Position nor change DataLength, and unlike
		/// the Write methods they never grow the array.
		/// </summary>
		public void SetShort(int index, long value) {
			Codec.WriteValue(value,Data, index, 2);
		}
		public int GetShort ( int index) {
			// The short cast keeps the low 16 bits and sign-extends them, so a stored 65535 comes
			// back as -1. Use ReadUInt16-style masking when an unsigned value is needed.
			return (short)Codec.ReadValue(Data,index, 2);
		}
		public void SetInt32(int index, long value) {
			Codec.WriteValue(value,Data, index, 4);
		}
		public int GetInt32(int index) {
			return (int)Codec.ReadValue(Data,index, 4);
		}
		public void SetInt24(int index, int value) {
			Codec.WriteValue(value,Data, index, 3);
		}
		public int GetInt24 ( int index) {
			return (int)Codec.ReadValue(Data,index, 3);
		}
		public byte[] GetSlice(int index, int length) {
			return StringUtil2.a(Data,index, length);
		}
		public virtual int GetDataLength() {
			return DataLength;
		}
		public virtual void CopyTo(int index, int count,byte[] target, int targetIndex) {
			// The count is clamped twice: first to the bytes left before DataLength, then to the
			// room left in target. With DataLength 10, index 8, count 5 and one free slot in
			// target, only 1 byte is passed on.
			count=System.Math.Min(DataLength - index,count);
			count=System.Math.Min(target.Length - targetIndex,count);
			ArrayUtil.C((System.Array)(Data), index,(System.Array)(target), targetIndex, count);
		}
		public int GetPosition() {
			return Position;
		}
		public void SetPosition(int position) {
			Position=position;
		}
		public void Advance(int count) {
			Position+=count;
		}
		public virtual void Clear() {
			Data=EmptyBytes.hmj;
			Position=DataLength=0;
		}
		public void Rewind() {
			Position = 0;
		}
		public int GetRemaining() {
			// Goes through the virtual GetDataLength, so a subclass override of the logical length
			// also changes what counts as remaining.
			return this.GetDataLength() - GetPosition();
		}
		public virtual byte[] ToArray() {
			// When the logical length fills the array, the backing array itself is returned, so
			// changes by the caller alter this buffer.
			if (DataLength == Data.Length) {
				return Data;
			}
			return StringUtil2.a(Data,0, DataLength);
		}
		public byte[] GetBuffer() {
			return Data;
		}
		public byte[] GetTail(int index) {
			return StringUtil2.a(Data,index, DataLength - index);
		}
		/// <summary>
		/// Grows Data only when Position + count passes its end. For example, with Data.Length 10,
		/// Position 8 and count 6, missing is 4; an Expandable buffer gets 14 + 14/2 = 21 bytes of
		/// slack, otherwise exactly 14. Only the first Position bytes are handed to the copy into
		/// the new array.
		/// </summary>
		protected internal void EnsureCapacity(int count) {
			int missing = Position + count - Data.Length;
			byte[] grown;
			if (missing > 0) {
				if (Expandable) {
					grown=new byte[Data.Length+missing+(Data.Length+missing) / 2];
					ArrayUtil.C((System.Array)(Data), 0, (System.Array)(grown), 0, Position);
					Data=grown;
				} else {
					byte[] exact = new byte[Data.Length + missing];
					ArrayUtil.C((System.Array)(Data), 0, (System.Array)(exact), 0, Position);
					Data=exact;
				}
			}
		}
		public void WriteBytes(byte[] data) {
			WriteRange(data,0, data.Length);
		}
		/// <summary>
		/// Writes land at Position, not at DataLength, and capacity is checked first so the copy
		/// target always has room. Both counters advance together.
		/// </summary>
		public void WriteRange(byte[] data,int offset, int length) {
			EnsureCapacity(length);
			ArrayUtil.C((System.Array)(data), offset, (System.Array)(Data), Position, length);
			Position+=length;
			DataLength+=length;
		}
		/// <summary>
		/// Copies the encoded bytes only up to the first zero byte. The trailing zero terminator is
		/// added only when the encoding contained no zero byte.
		/// </summary>
		public void WriteCString(string text) {
			byte[] bytes = StringUtil2.xu(text);
			int length = 0;
			for (; length<bytes.Length&&bytes[length] != 0; length++) {
			}
			WriteRange(bytes,0, length);
			if (length == bytes.Length) {
				WriteInt8(0);
			}
		}
		public void WriteBool(bool value) {
			WriteByte((byte)(value ? 1 : 0));
		}
		public void WriteInt8(int value) {
			WriteByte((byte)value);
		}
		public void WriteByte(byte value) {
			EnsureCapacity(1);
			Data[Position++]=value;
			DataLength++;
		}
		public void WriteUInt16(int value) {
			WriteNumber((long)value,2);
		}
		public void WriteInt16(short value) {
			WriteNumber((long)value, 2);
		}
		public void WriteUInt24(int value) {
			WriteNumber((long)value, 3);
		}
		public void WriteInt32(int value) {
			WriteNumber((long)value, 4);
		}
		public void WriteUInt32(long value) {
			WriteNumber(value, 4);
		}
		public void WriteInt64(long value) {
			WriteNumber(value, 8);
		}
		/// <summary>
		/// Every integer Write method ends here. size gives the byte count and Codec the byte
		/// order; for example, WriteUInt24 advances Position and DataLength by 3.
		/// </summary>
		private void WriteNumber(long value, int size) {
			EnsureCapacity(size);
			Codec.WriteValue(value,Data, Position, size);
			Position+=size;
			DataLength+=size;
		}
		public void WriteEncoded(string text, string encoding) {
			WriteBlock(StringUtil2.GL(text,encoding));
		}
		public void WriteString(string text) {
			WriteBlock(StringUtil2.xu(text));
		}
		public virtual void WriteBlock(byte[] data) {
			this.WriteLengthPrefixed(data,0, data.Length);
		}
		/// <summary>
		/// Writes a 4-byte Int32 length and then the bytes, reserving room for both in one step.
		/// ReadBlock is the matching reader.
		/// </summary>
		public void WriteLengthPrefixed(byte[] data, int offset, int length) {
			EnsureCapacity(length + 4);
			WriteInt32(length);
			WriteRange(data,offset, length);
		}
		public void WriteZeros(int count) {
			// Reserves count bytes at Position and hands them to CryptoFactory.i before both
			// counters move past them.
			EnsureCapacity(count);
			CryptoFactory.i(Data, Position, count);
			Position+=count;
			DataLength+=count;
		}
		/// <summary>
		/// Reads are bounded by DataLength, not the array size. With Position 6, DataLength 8 and
		/// count 4, 10 &gt; 8 throws "Packet too short."
		/// </summary>
		protected internal void EnsureAvailable(int count) {
			if (Position + count > DataLength) {
				throw new EdiException(0, "Packet too short.");
			}
		}
		public int ReadInto(byte[] target, int offset, int count) {
			// Unlike ReadBytes, this reader never throws for a short buffer. It clamps to what is
			// left and returns the number actually read, which may be less than asked.
			count=System.Math.Min(DataLength - Position,count);
			ArrayUtil.C((System.Array)(Data), Position,(System.Array)(target), offset, count);
			Position+=count;
			return count;
		}
		public byte[] ReadBytes(int count) {
			// The check runs before allocating, so a short packet raises an exception instead of
			// returning a partly filled array.
			EnsureAvailable(count);
			byte[] result = new byte[count];
			ReadInto(result,0, count);
			return result;
		}
		public byte[] ReadRemaining() {
			return ReadBytes(DataLength - Position);
		}
		public string ReadCString() {
			// Scans from Position to the first zero byte or to DataLength. The text excludes the
			// terminator, and Position is set one past it so the next read starts after the zero.
			int end = 0;
			end=Position;
			for (; end<DataLength&&Data[end] != 0; end++) {
			}
			if (end > DataLength) {
				string message = "Could not find null terminator for string.";
				throw new EdiException(0, message);
			}
			string text = StringUtil2.S(Data, Position, end - Position);
			Position=end + 1;
			return text;
		}
		public bool ReadBool() {
			return ReadByte() != 0;
		}
		public byte ReadByte() {
			EnsureAvailable(1);
			return Data[Position++];
		}
		public long ReadInteger(int size) {
			// The shared path for the sized integer reads: it checks availability, decodes size
			// bytes with Codec, and then advances the cursor by size.
			EnsureAvailable(size);
			long value = Codec.ReadValue(Data,Position, size);
			Position+=size;
			return value;
		}
		public short ReadInt16() {
			return (short)ReadInteger(2);
		}
		public int ReadUInt16() {
			// The mask drops the sign that the 2-byte read may carry, so the result stays in
			// 0–65535.
			return (int)(ReadInteger(2) & 0xffff);
		}
		public int ReadInt24() {
			return (int)ReadInteger(3);
		}
		public int ReadInt32() {
			return (int)ReadInteger(4);
		}
		public long ReadInt64() {
			return (long) ReadInteger(8);
		}
		public string ReadEncodedString(string encoding) {
			return StringUtil2.Gh(ReadBlock(), encoding);
		}
		public string ReadString() {
			return StringUtil2.xh(ReadBlock());
		}
		public virtual byte[] ReadBlock() {
			// Reads the 4-byte length written by WriteLengthPrefixed and then that many bytes.
			return ReadBytes(ReadInt32());
		}
		public virtual byte[] ReadBitmask() {
			// The Int32 is a bit count, rounded up to whole bytes: 10 bits read 2 bytes, 8 bits
			// read 1 byte and 0 bits read none.
			return ReadBytes((ReadInt32() + 7) / 8);
		}
	}
	/// <summary>
	/// Identical to PacketBuffer3 except that the overridden CreateCodec, called from the base
	/// constructor, selects little-endian order.
	/// </summary>
	internal sealed class LittleEndianPacketBuffer: PacketBuffer3 {
		internal LittleEndianPacketBuffer () {
		}
		internal LittleEndianPacketBuffer(byte[]data, int offset, int length): this() {
			this.SetData(data,offset, length);
		}
		internal LittleEndianPacketBuffer(byte[] data) : this(data,0, data.Length) {
		}
		protected internal override ByteOrderCodec CreateCodec() {
			return new LittleEndianCodec();
		}
	}
	/// <summary>
	/// Contract for the buffer's integer encoding: a value occupies exactly size bytes starting at
	/// offset in buffer.
	/// </summary>
	internal abstract class ByteOrderCodec {
		public abstract void WriteValue(long value,byte[] buffer, int offset, int size);
		public abstract long ReadValue(byte[] buffer, int offset, int size);
		protected ByteOrderCodec () {
		}
	}
	internal sealed class BigEndianCodec: ByteOrderCodec {
		public override void WriteValue(long value,byte[] buffer, int offset, int size) {
			StringUtil2.J(value,buffer, offset, size);
		}
		public override long ReadValue(byte[] buffer, int offset, int size) {
			return StringUtil2.ga(buffer,offset, size);
		}
		public BigEndianCodec () {
		}
	}
	internal sealed class LittleEndianCodec: ByteOrderCodec {
		public override void WriteValue(long value,byte[] buffer, int offset, int size) {
			StringUtil2.S(value,buffer, offset, size);
		}
		public override long ReadValue(byte[] buffer, int offset, int size) {
			return StringUtil2.gg(buffer,offset, size);
		}
		public LittleEndianCodec () {
		}
	}
	internal sealed class DavProperty: BaseCommand {
		private string name;private int status;private string value;private string language;private string namespaceUri;private string prefix;
		/// <summary>
		/// The default property has namespace "DAV:", status 0 and empty strings for everything
		/// else.
		/// </summary>
		public DavProperty () : this("DAV:","", 0,"","","") {
		}
		public DavProperty(string uri, string propertyName, int propertyStatus, string propertyValue, string propertyLanguage, string propertyPrefix) {
			namespaceUri=uri;
			this.name = propertyName;
			this.status = propertyStatus;
			value=propertyValue;
			this.language = propertyLanguage;
			this.prefix = propertyPrefix;
		}
		public void SetPrefix (string text) {
			this.prefix = text;
		}
		public void SetName (string text) {
			this.name = text;
		}
		public void SetUri (string text) {
			namespaceUri=text;
		}
		public void SetValue (string text) {
			value=text;
		}
		public void SetLanguage (string text) {
			this.language = text;
		}
		public override object Clone() {
			// MemberwiseClone gives a shallow copy; every field is a string or int, so the copy
			// shares nothing mutable.
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// Holds six strings and a secure flag that only the constructors set; IsSecure is the only
	/// reader.
	/// </summary>
	internal sealed class DnsQuestion: BaseCommand {
		private string text3;private string text4;private string text5;private string text2;private string text6;private string text1;private bool secure;
		public DnsQuestion(string value1, string value2, string value3, string value4, string value5, string value6, bool isSecure) {
			text3=value3;
			text4=value4;
			this.text5 = value5;
			text2=value2;
			this.text6 = value6;
			this.text1 = value1;
			secure=isSecure;
		}
		public DnsQuestion () {
			text3="";
			text4="";
			this.text5 = "";
			text2="";
			this.text6 = "";
			this.text1 = "";
			secure=false;
		}
		public bool IsSecure() {
			return secure;
		}
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	internal sealed class DnsRecord: BaseCommand {
		/// <summary>
		/// Plain record of a name, type, flags, TTL and data text. The parameterless constructor
		/// gives empty strings and zero or false values instead of nulls.
		/// </summary>
		protected internal string Name;protected internal string Type;protected internal bool Authoritative;protected internal bool Cached;protected internal long Ttl;protected internal string Data;private string extraName = "";private string extraValue = "";public DnsRecord (string name, string type, bool authoritative, bool cached, long ttl, string data) {
			this.Name = name;
			Type=type;
			Authoritative=authoritative;
			Cached=cached;
			Ttl=ttl;
			Data=data;
		}
		public DnsRecord () {
			this.Name = "";
			Type="";
			Authoritative=false;
			Cached=false;
			Ttl=0L;
			Data="";
		}
		public string GetName() {
			return this.Name;
		}
		public string GetRecordType() {
			return Type;
		}
		public bool IsAuthoritative() {
			return Authoritative;
		}
		public bool IsCached() {
			return Cached;
		}
		public long GetTtl() {
			return Ttl;
		}
		public string GetData() {
			return Data;
		}
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// DNS client that sends one query at a time and collects results into three ResourceRecord
	/// lists. It reports to the owner when the owner implements IDnsListener.
	/// </summary>
	internal sealed class DnsClient: DnsMxQuery {
		/// <summary>
		/// records[0] holds answers, [1] authority and [2] additional records. connectionMode 0
		/// lets a truncated reply switch useTcp on. transportType 3 selects HTTPS, and dohMethod 2
		/// makes replies parse as JSON.
		/// </summary>
		private int recordCount;private int statusCode;private bool responseTruncated;private bool processingResponse;private bool protocolLogEnabled;private IDnsListener listener;private TcpTransport tcpTransport;private bool useTcp;private int transportType;private IDnsTransport transport;private int dohMethod;private bool useDnsApi;private bool useIdns;private string queryName = "";private int queryType = 1;private bool recursive = true;private int requestState = 1;private string statusMessage = "";private ByteBuilder responseBuffer = new ByteBuilder();private ObjectList3[] records = new ObjectList3[3];private TextBuffer2 protocolLog = new TextBuffer2();private int connectionMode = 1;private string dohUrl = "";
		public DnsClient (object owner,object context): base(owner, context) {
			// listener is set before ResetState, because SetTransport passes listener into the
			// transports it creates.
			if (owner is IDnsListener) {
				listener=(IDnsListener)owner;
			}
			ResetState();
		}
		public override void Reset() {
			ResetState();
		}
		/// <summary>
		/// Order matters here. The records array is replaced, then filled with fresh lists before
		/// ClearResults runs, because ClearResults calls Clear on each element. tcpTransport is
		/// rebuilt after SetTransport so it uses the current syncRoot.
		/// </summary>
		private void ResetState() {
			queryName="";
			queryType=1;
			recursive=true;
			this.requestState = 1;
			recordCount=0;
			this.statusCode = 0;
			statusMessage="";
			responseBuffer=new ByteBuilder();
			records=new ObjectList3[3];
			processingResponse=false;
			protocolLogEnabled=false;
			protocolLog=new TextBuffer2();
			tcpTransport=null;
			useTcp=false;
			connectionMode=1;
			SetTransport(0);
			dohUrl="";
			dohMethod=0;
			this.useIdns = false;
			tcpTransport=new TcpTransport(syncRoot, this);
			for (int index = 0; index < records.Length; index++) {
				records[index]=new ObjectList3();
			}
			SetRecursive(true);
			this.ClearResults();
			// An EdiException from base.V(true) is swallowed so a reset always completes.
			try {
				base.V(true);
			} catch (EdiException) {
			}
		}
		/// <summary>
		/// Empties the existing lists instead of replacing them. The protocol log is touched only
		/// when logging is enabled.
		/// </summary>
		private void ClearResults() {
			this.statusCode = 0;
			statusMessage="";
			this.requestState = 1;
			responseTruncated=false;
			for (int index = 0; index < records.Length; index++) {
				records[index].Clear();
			}
			if (protocolLogEnabled) {
				protocolLog.g(0);
			}
		}
		public override void SetServerAddress(string address) {
			if (sB()) {
				WG(false);
			}
			if (!StringUtil2.TQ(address) && address.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://", System.StringComparison.Ordinal)) {
				dohUrl=address;
				return;
			}
			base.SetServerAddress(address);
		}
		public int GetQueryType() {
			return queryType;
		}
		public string GetQueryName() {
			return queryName;
		}
		public void SetRecursive(bool value) {
			recursive=value;
		}
		public override int GetMaxRetries() {
			// Returns the last response code: the DNS rcode, or 100 when no records were found or
			// an internal error occurred.
			return this.statusCode;
		}
		public override string GetStatusMessage() {
			return statusMessage;
		}
		public void SetTransport(int type) {
			transportType=type;
			// Type 0 leaves transport null, so every private transport helper below falls back to
			// the base class members. Type 3 uses HttpsTransport and any other value uses
			// StreamTransport.
			switch (type) {
				case 0:
				this.transport=null;
				break;
				
				case 3:
				this.transport=new HttpsTransport(listener, syncRoot, this);
				break;default:
				this.transport=new StreamTransport(listener, syncRoot, this);
				break;
			}
		}
		public int GetTransport() {
			return transportType;
		}
		public string GetDohUrl() {
			return dohUrl;
		}
		public int GetDohMethod() {
			return dohMethod;
		}
		public override void Connect() {
			FlushTransport();
			if (useTcp && tcpTransport.Wd()) {
				tcpTransport.vs();
			}
		}
		internal override void SetTimeout(int timeout) {
			base.SetTimeout(timeout);
			tcpTransport.rj(timeout);
		}
		private bool IsTransportActive() {
			// Each of these helpers sends the call to the pluggable transport when one is set and
			// otherwise to the base class, so the rest of the class needs no branching on
			// transportType.
			if (this.transport != null) {
				return this.transport.IsActive();
			}
			return sB();
		}
		private void SetTransportActive(bool active) {
			if (this.transport != null) {
				this.transport.SetActive(active);
				return;
			}
			WG(active);
		}
		private void SendPacket(byte[] packet) {
			if (this.transport != null) {
				this.transport.Send(packet);
				return;
			}
			this.J(packet);
		}
		private void DoEvents() {
			if (this.transport != null) {
				this.transport.CloseBase();
				return;
			}
			uA();
		}
		private void OpenTransport() {
			if (this.transport != null) {
				this.transport.ConnectBase();
				return;
			}
			E();
		}
		private void FlushTransport() {
			if (this.transport != null) {
				this.transport.FlushBase();
				return;
			}
			CancelQuery();
		}
		private void ConnectToServer() {
			this.LogError("Connect to DNS Server: " + this.Kg() + ":" + this.KM(), "Info");
			tcpTransport.vQ(null);
			// With useTcp, only the TCP transport is configured and started, and only when not yet
			// connected; the pluggable or base path is skipped entirely.
			if (useTcp) {
				LogInfo("UseTCP is enabled", "Info");
				if (!tcpTransport.Wd()) {
					tcpTransport.rc(uj());
					tcpTransport.vX(this.Kg());
					tcpTransport.WW(this.KM());
					tcpTransport.U(true, true);
				} else {
					LogInfo("Already connected", "Info");
				}
				return;
			}
			if (!this.IsTransportActive()) {
				SetTransportActive(true);
			} else {
				LogInfo("Already connected", "Info");
			}
		}
		private void Disconnect() {
			SetTransportActive(false);
			tcpTransport.U(false, true);
		}
		private void SendQuery(string domain) {
			// Holding syncRoot serialises queries. The loop pumps events until a response callback
			// still in progress has finished, so its results are not cleared underneath it.
			lock (syncRoot) {
				while (processingResponse) {
					DoEvents();
				}
				this.ClearResults();
				queryName=StringUtil2.T(domain);
				// The DNS API path fills records through AddDnsEntry callbacks and decides the
				// status only from whether any list received entries. An exception becomes status
				// 100 with its message, unless records were still added.
				if (useDnsApi) {
					if (queryType == 100) {
						throw new EdiException(223, "Invalid QueryType.");
					}
					try {
						DnsLookup.QueryRecords(domain, queryType, new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(this.AddDnsEntry));
					} catch (System.Exception ex) {
						this.statusCode = 100;
						statusMessage="Internal error: " + ex.Message;
					}
					if (records[0].Count > 0 || records[1].Count > 0 || records[2].Count > 0) {
						this.statusCode = 0;
						statusMessage="OK";
					} else {
						this.statusCode = 100;
						statusMessage="No records were found.";
					}
					return ;
				}
				// An empty name sends nothing and raises no error; it only disconnects.
				if (queryName.Length == 0) {
					Disconnect();
					return ;
				}
				if (base.GetServerAddress().Length == 0) {
					int errorCode = 224;
					string errorText = "Could not determine DNS Server address. Please supply in DNSServer property.";
					throw new EdiException(errorCode, errorText);
				}
				ConnectToServer();
				int type = queryType;
				// Query type 100 means reverse lookup: the address is rewritten into its arpa name
				// and sent as type 12, which TypeName lists as PTR.
				switch (type) {
					case 100:
					queryName=BuildReverseName(queryName);
					type=12;
					break;
				}

				if (transportType == 3) {
					// HTTPS queries always go out with id 0.
					QueryId=0;
				}
				ByteBuilder request = new ByteBuilder();
				// These twelve values form the DNS header: id high and low bytes, a first flags
				// byte of 1 (recursion desired) or 0, a second flags byte of 0, a question count
				// of 1, and zero answer, authority and additional counts.
				request.f((byte)((QueryId & 65280) >> 8));
				request.f((byte)(QueryId & 255));
				request.f((byte)(recursive ? 1 : 0));
				request.f(0);
				request.f(0);
				request.f(1);
				request.f(0);
				request.f(0);
				request.f(0);
				request.f(0);
				request.f(0);
				request.f(0);
				LogInfo("Request: id = " + QueryId + ", recursive = " + recursive.ToString() + ", domain: " + domain, "Info");
				byte position=0;
				byte[] nameBytes = StringUtil2.xu(queryName);
				if (this.useIdns && !StringUtil2.Tb(queryName)) {
					nameBytes=StringUtil2.xu(StringUtil2.xx(queryName));
				}
				for (; position < nameBytes.Length; ) {
					int labelStart = position;
					for (; position < nameBytes.Length && nameBytes[(int)position] != 0x2e; position++) {
					}
					request.f((byte)(position - labelStart));
					request.S(nameBytes, (int)labelStart, (int)position);
					if (position < nameBytes.Length) {
						position++;
					}
				}
				request.f(0);
				// Two bytes of query type (the high byte always 0) are followed by class 1.
				request.f(0);
				request.f((byte)type);
				request.f(0);
				request.f(1);
				// The id already in the request is the old value. The next query gets the
				// following id, masked to 15 bits, so 32767 wraps to 0.
				QueryId++;
				QueryId&=0x7fff;
				OpenTransport();
				tcpTransport.E();
				SendRequest(request.g());
				// When uj() is positive the call blocks, pumping events until ProcessResponse has
				// produced a status message and finished notifying.
				if (uj() > 0) {
					for (; statusMessage.Length == 0||processingResponse; ) {
						DoEvents();
					}
				}
			}
		}
		public void AddDnsEntry(string name, int type, int ttl, int size, string section, string extra1, string extra2, System.Collections.ArrayList fields) {
			// Any section text other than answer or authority, including an unrecognised one, goes
			// to the additional list.
			int sectionIndex = 2;
			if (StringUtil2.Gd("additional", section)) {
				sectionIndex=2;
			} else if (StringUtil2.Gd("authority", section)) {
				sectionIndex=1;
			} else if (StringUtil2.Gd("answer", section)) {
				sectionIndex=0;
			}
			records[sectionIndex].Add((object)new ResourceRecord(fields,size, name, ttl, type));
		}
		private void SendRequest(byte[] packet) {
			if (useTcp) {
				tcpTransport.SendFramed(packet);
			} else {
				this.SendPacket(packet);
			}
		}
		private string BuildReverseName(string address) {
			TokenReader tokens = new TokenReader(address, ".");
			string result = "";
			try {
				for (int part = 0; part < 4; part++) {
					result=StringUtil2.xT(tokens.w()) + "." + result;
				}
				result+="in-addr.arpa";
			} catch (System.Exception ) {
				result="";
			}
			if (result.Length == 0) {
				string[] groups = StringUtil2.E(address, ":", true, true);
				try {
					int groupCount = 0;
					for (int index = 0; index < groups.Length; index++) {
						if (groups[index].Length > 0) {
							groupCount++;
						}
					}
					for (int index = 0; index < groups.Length; index++) {
						string group = groups[index];
						if (group.Length == 0) {
							// An empty group inside the address stands for the omitted zero
							// groups; it adds 8 − groupCount groups of four zeros. Empty groups at
							// the first or last index add nothing.
							if (index != 0 && index < groups.Length - 1) {
								for (int missing = 0; missing < 8 - groupCount; missing++) {
									result="0.0.0.0." + result;
								}
							}
						} else {
							for (int padding = 4 - group.Length; padding > 0; padding--) {
								result="0." + result;
							}
							for (int digit = 0; digit < group.Length; digit++) {
								result=group[digit].ToString() + "." + result;
							}
						}
					}
					result+="ip6.arpa";
				} catch (System.Exception ) {
					result="";
				}
			}
			// Both attempts failed, so the address is reported with error 225.
			if (result.Length == 0) {
				throw new EdiException(225, "Could not parse address <" + address + ">.");
			}
			return result;
		}
		private bool IsFlagSet(EdiWriter json, string path) {
			// A flag counts as set only when the path exists and its text equals "true" exactly,
			// case-sensitively.
			return json.nm(path) && json.Du().Equals("true");
		}
		private JsonNode GetNode(EdiWriter json, string path) {
			// A missing section yields a new JsonNode rather than null, so the callers can ask it
			// for counts and items directly.
			if (json.nm(path)) {
				return json.T();
			}
			return new JsonNode();
		}
		/// <summary>
		/// The section text must be one of the three labels ProcessResponse passes; any other text
		/// only logs. Records are logged when protocol logging is on or the debug level is at least
		/// 3.
		/// </summary>
		private void ParseJsonRecords(JsonNode list, string section) {
			if (list.Lc() <= 0) {
				return;
			}
			LogProtocol("\t" + section + ":");
			for (int index = 0; index < list.Lc(); index++) {
				JsonNode item = list.n(index);
				int ttl = (int)StringUtil2.xK(item.i("TTL").Lt());
				int type = (int)StringUtil2.xK(item.i("type").Lt());
				ResourceRecord record = new ResourceRecord(StringUtil2.GF(item.i("name").Lt(), new char[] {'.'}),type, ttl, item.i("data").Lt());
				if (section.Equals("ANSWERS")) {
					records[0].Add((object)record);
				} else if (section.Equals("AUTHORITY RECORDS")) {
					records[1].Add((object)record);
				} else if (section.Equals("ADDITIONAL RECORDS")) {
					records[2].Add((object)record);
				}
				if (protocolLogEnabled || dzx >= 3) {
					this.LogRecord(record);
				}
			}
		}
		public override void ProcessResponse(byte[] response, string remoteHost, int remotePort) {
			// The JSON branch runs only for HTTPS transport with DoH method 2; every other reply
			// is parsed as a binary DNS message.
			if (transportType == 3 && dohMethod == 2) {
				EdiWriter json = new EdiWriter(this, syncRoot);
				json.n(StringUtil2.xh(response));
				json.l(true);
				json.nn(1);
				json.Dx();
				json.q("/json/Status");
				// int.Parse throws when Status is missing or not numeric, before any record is
				// collected.
				this.statusCode=int.Parse(json.Du());
				LogProtocol("Go answer:");
				LogProtocol("\tHEADER:");
				LogProtocol("rcode = " + RcodeName(this.statusCode));
				string line = "\t\theader flags: response";
				if (IsFlagSet(json, "/json/AD")) {
					line=line + ", answer was verified with DNSSEC";
				}
				if (IsFlagSet(json, "/json/TC")) {
					line=line + ", response truncated";
				}
				if (IsFlagSet(json, "/json/RD")) {
					line=line + ", recursion desired";
				}
				if (IsFlagSet(json, "/json/RA")) {
					line=line + ", recursion available";
				}
				LogProtocol(line + ".");
				JsonNode questions = GetNode(json, "/json/Question");
				int questionNodeType = json.i();
				JsonNode answers = GetNode(json, "/json/Answer");
				JsonNode additional = GetNode(json, "/json/Additional");
				JsonNode authority = GetNode(json, "/json/Authority");
				line="\t\tquestions = " + questions.Lc();
				line=line + ", answers = " + answers.Lc();
				line=line + ", authority records = " + authority.Lc();
				line=line + ", additional = " + additional.Lc();
				string name = "";
				// When json.i() gives 0 after the Question lookup, Question is read as a single
				// node by field; otherwise it is walked by index.
				if (questionNodeType == 0) {
					name=StringUtil2.GF(questions.i("name").Lt(), new char[] {'.'});
					line=line + "\t\t" + name + ", type = " + questions.i("type").Lt();
					LogProtocol(line);
					line="";
				} else {
					for (int index = 0; index < questions.Lc(); index++) {
						if (index == 0) {
							LogProtocol(line + "\tQUESTIONS:");
							line="";
						}
						JsonNode question = questions.n(index);
						name=StringUtil2.GF(question.i("name").Lt(), new char[] {'.'});
						line=line + "\t\t" + name + ", type = " + question.i("type").Lt();
						LogProtocol(line);
						line="";
					}
				}
				if (this.statusCode != 0) {
					statusMessage=RcodeName(this.statusCode);
				}
				// In the JSON branch, "no records" means no answers and no additional records;
				// authority records do not count.
				if (answers.Lc() + additional.Lc() == 0) {
					this.statusCode = 100;
					statusMessage="No records were found.";
				}
				this.ParseJsonRecords(answers, "ANSWERS");
				this.ParseJsonRecords(authority, "AUTHORITY RECORDS");
				this.ParseJsonRecords(additional, "ADDITIONAL RECORDS");
				if (json.nm("/json/Comment")) {
					LogProtocol("\tComment: " + json.Du());
				}
				if (StringUtil2.TQ(statusMessage)) {
					statusMessage="OK";
				}
				// The flag stays set while the listener runs, so a SendQuery started from the
				// callback waits instead of clearing these results.
				processingResponse=true;
				NotifyResult(QueryId, name, this.statusCode, statusMessage, false);
				processingResponse=false;
			} else {
				try {
					int index;
					ByteBuilder questionName = new ByteBuilder();
					int offset = 0;
					// A reply shorter than the 12-byte header is ignored, but the finally block
					// still runs.
					if (response.Length < 12) {
						return ;
					}
					LogProtocol("Got answer:");
					LogProtocol("\tHEADER:");
					// Each 16-bit field is big-endian. The bytes 0x12 0x34 give 0x1234, which is
					// 4660.
					int id = (response[offset++] & 255) * 256 + (response[offset++] & 255);
					int flags = (response[offset++] & 255) * 256 + (response[offset++] & 255);
					// Bit 0x0400 is the authoritative flag, the low four bits are the rcode and
					// 0x0200 marks truncation. Flags 0x8183, for example, give rcode 3 ("Name
					// error"), not authoritative and not truncated.
					int authoritative = (flags & 1024) >> 10;
					this.statusCode = flags & 15;
					responseTruncated = (flags & 512) == 512;
					// In connection mode 0, a truncated reply turns TCP on and a complete one
					// turns it off. The finally block then repeats the query over TCP only in the
					// first case.
					if (connectionMode == 0) {
						if ((flags & 512) != 0) {
							useTcp=true;
						} else {
							useTcp=false;
						}
					}
					// Bits 11–14 hold the opcode; for flags 0x8183 this is 0, "QUERY".
					LogProtocol("\t\topcode = " + OpcodeName((flags & 30720) >> 11) + ", id = " + id + ", rcode = " + RcodeName(this.statusCode));
					LogProtocol("\t\theader flags: " + DescribeFlags(flags));
					int questionCount = (response[offset++] & 255) * 256 + (response[offset++] & 255);
					int answerCount = (response[offset++] & 255) * 256 + (response[offset++] & 255);
					int authorityCount = (response[offset++] & 255) * 256 + (response[offset++] & 255);
					int additionalCount = (response[offset++] & 255) * 256 + (response[offset++] & 255);
					LogProtocol("\t\tquestions = " + questionCount + ", answers = " + answerCount + ", authority records = " + authorityCount + ", additional = " + additionalCount + "\r\n");
					responseBuffer.b(response, response.Length);
					for (index = 0; index < questionCount; index++) {
						// ReadName returns the offset after the name, where the 4 bytes of type
						// and class start. Parsing stops if those bytes are not there.
						offset=ReadName(responseBuffer, offset, questionName);
						if (offset + 4 > response.Length) {
							break;
						}
						int type = (response[offset++] & 255) * 256 + (response[offset++] & 255);
						int recordClass = (response[offset++] & 255) * 256 + (response[offset++] & 255);
						if (index == 0) {
							LogProtocol("\tQUESTIONS:");
						}
						LogProtocol("\t\t" + questionName.l() + ", type = " + TypeName(type) + ", class = " + ClassName(recordClass));
					}
					if (this.statusCode != 0) {
						statusMessage=RcodeName(this.statusCode);
					}
					// In the binary branch, "no records" means no answers and no authority
					// records; additional records do not count.
					if (answerCount + authorityCount == 0) {
						this.statusCode = 100;
						statusMessage="No records were found.";
					}
					int recordIndex = 0;
					int section = 0;
					// At most 256 records are read. Each one needs 10 fixed bytes after its name
					// (type 2, class 2, TTL 4, data length 2), and its data must fit in the reply;
					// otherwise parsing stops with the records read so far.
					for (index = 0; index < answerCount + authorityCount + additionalCount; index++) {
						if (index >= 256) {
							break;
						}
						ByteBuilder recordName = new ByteBuilder();
						offset=ReadName(responseBuffer, offset, recordName);
						if (offset + 10 > response.Length) {
							break;
						}
						int type = (response[offset++] & 255) * 256 + (response[offset++] & 255);
						byte classHigh = response[offset++];
						byte classLow = response[offset++];
						int ttl = (response[offset++] & 255) * 256 * 256 * 256 + (response[offset++] & 255) * 256 * 256 + (response[offset++] & 255) * 256 + (response[offset++] & 255);
						int length = (response[offset++] & 255) * 256 + (response[offset++] & 255);
						if (length > response.Length - offset) {
							break;
						}
						// The running index picks the list. With 2 answers, 1 authority and 3
						// additional records, indexes 0–1 go to answers, 2 to authority and 3–5 to
						// additional.
						if (index < answerCount) {
							section=0;
						} else if (index < answerCount + authorityCount) {
							section=1;
						} else if (index < answerCount + authorityCount + additionalCount) {
							section=2;
						}
						records[section].Add((object)new ResourceRecord(response,offset, length, recordName.l(), ttl,type));
						offset+=length;
					}
					// Records are logged only after all have been read, grouped by section.
					for (index = 0; index < 3 && (protocolLogEnabled || dzx >= 3); index++) {
						if (records[index].Count > 0) {
							if (index == 0) {
								LogProtocol("\tANSWERS:");
							} else if (index == 1) {
								LogProtocol("\tAUTHORITY RECORDS:");
							} else if (index == 2) {
								LogProtocol("\tADDITIONAL RECORDS:");
							}
							for (recordIndex = 0; recordIndex < records[index].Count; recordIndex++) {
								this.LogRecord((ResourceRecord)records[index][recordIndex]);
							}
						}
					}
					if (StringUtil2.TQ(statusMessage)) {
						statusMessage="OK";
					}
					processingResponse=true;
					NotifyResult(id, questionName.l(), this.statusCode, statusMessage, authoritative != 0);
				} finally {
					// Disconnecting happens only after a status was set and when u is positive;
					// errors from it are ignored so the rest of the cleanup still runs.
					if (u > 0 && statusMessage.Length > 0) {
						try {
							Disconnect();
						} catch (EdiException) {
						}
					}
					processingResponse=false;
					// SendQuery is re-entered here, still under the lock the waiting caller holds
					// through syncRoot, and its errors are passed to vQ instead of escaping.
					if (connectionMode == 0 && useTcp) {
						try {
							this.SendQuery(queryName);
						} catch (EdiException ex) {
							vQ(ex);
						}
					}
					DictionaryUtil.Y(syncRoot);
				}
			}
		}
		private int ReadName(ByteBuilder message, int offset, ByteBuilder name) {
			// Gives the offset in message just after the name at offset, where the record's fixed
			// fields begin.
			name.x();
			return this.ReadNameParts(message,offset, name);
		}
		private int ReadNameParts(ByteBuilder message, int offset, ByteBuilder name) {
			int total = message.U();
			byte[] bytes = message.g();
			// end remembers where the name ended in the message at the first compression pointer
			// (two bytes past it). limit makes every later jump go strictly backwards, so pointer
			// loops cannot run forever.
			int end = -1;
			int limit = offset;
			while (offset < total) {
				// A zero byte ends the name. Without any pointer the name ended right after this
				// byte; after a pointer, the saved end is returned instead.
				if (bytes[offset] == 0) {
					return end < 0 ? offset + 1 : end;
				}
				// A length byte with either top bit set is treated as a pointer. Its 14-bit offset
				// is formed from the low six bits and the next byte, so C0 0C points to offset 12.
				if ((bytes[offset] & 0xc0) != 0) {
					if (offset + 1 >= total) {
						break;
					}
					int pointer = 256 * (bytes[offset] & 63) + (bytes[offset + 1] & 255);
					if (end < 0) {
						end = offset + 2;
					}
					// A pointer to the current position or later stops decoding, keeping the
					// labels read so far.
					if (pointer >= limit) {
						return end;
					}
					limit = pointer;
					offset = pointer;
					continue;
				}
				int labelLength = bytes[offset] & 255;
				if (offset + 1 + labelLength > total) {
					break;
				}
				// Labels are joined with 46, the code for '.'.
				if (name.U() > 0) {
					name.f(46);
				}
				name.S(bytes,offset + 1, offset + 1 + labelLength);
				offset = offset + 1 + labelLength;
			}
			// Running out of bytes returns either the saved end or the message length, so callers
			// then fail their own length checks.
			return end < 0 ? total : end;
		}
		public void NotifyResult(int requestId, string domain, int code, string description, bool authoritative) {
			// Events reach the owner only if it implemented IDnsListener when the client was
			// built; otherwise they are dropped.
			if (listener != null) {
				listener.XN(requestId, domain, code, description, authoritative);
			}
		}
		public override void OnError(int code, string description) {
			if (listener != null) {
				listener.BH(code, description);
			}
		}
		public void OnDebug(int level, string message, string category) {
			if (listener != null) {
				listener.yH(level, message, category);
			}
		}
		protected internal override string HandleSetting(SettingRequest request) {
			// Each recognised setting either returns its current value or stores a new one, chosen
			// by request.S(); a store returns an empty string. ResponseTruncated is read-only, so
			// a write to it matches no branch here and is passed to the base class.
			if (request.a("DNSProtocolLog")) {
				if (request.S()) {
					return protocolLog.S();
				}
				protocolLogEnabled=request.b();
			} else if (request.a("ConnectionMode")) {
				if (request.S()) {
					return "" + connectionMode;
				}
				connectionMode=request.J();
			} else if (request.a("DoHMethod")) {
				if (request.S()) {
					return "" + dohMethod;
				}
				dohMethod=request.J();
			} else if (request.a("ResponseTruncated") && request.S()) {
				return "" + responseTruncated;
			} else if (request.a("UseIDNs")) {
				if (request.S()) {
					return "" + this.useIdns;
				}
				this.useIdns=request.b();
			} else if (request.a("UseDNSAPIDLL")) {
				if (request.S()) {
					return "" + useDnsApi;
				}
				// Turning the DNS API on fails with error 702 when EmptyBytes.x() is false;
				// turning it off is always accepted.
				if (!EmptyBytes.x() && request.b()) {
					throw new EdiException(702, "UseDNSAPIDLL is not supported on this operating system.");
				}
				useDnsApi=request.b();
			} else {
				return base.HandleSetting(request);
			}
			return "";
		}
		private void LogProtocol(string text) {
			// Protocol lines are kept with CRLF endings only while logging is on, but they always
			// go to the debug event at level 3.
			if (protocolLogEnabled) {
				protocolLog.Py(text + "\r\n");
			}
			LogInfo(text, "Info");
		}
		public void Log(int level, string message, string category) {
			// Messages with a level above dzx are dropped, so LogError at level 1 appears at lower
			// settings than LogInfo at level 3.
			if (level > dzx) {
				return ;
			}
			OnDebug(level, message, category);
		}
		public void LogError(string message, string category) {
			this.Log(1, message, category);
		}
		public void LogInfo(string message, string category) {
			this.Log(3, message, category);
		}
		private DnsClient LogRecord(ResourceRecord record) {
			LogProtocol("\t->\t" + record.GetText());
			LogProtocol("\t\ttype\t= " + record.GetTypeName());
			LogProtocol("\t\tttl\t= " + record.GetDataLength());
			// Each field must be selected before its name and display value are read, because
			// those getters read the selected field.
			for (int index = 0; index < record.GetFieldCount(); index++) {
				record.SelectField(index);
				string field = record.GetFieldName();
				LogProtocol("\t\t" + field + "\t= " + record.GetDisplayValue());
			}
			return this;
		}
		/// <summary>
		/// Maps the 4-bit opcode from the header flags to a name; any value above 2 is "UNKNOWN".
		/// </summary>
		private static string OpcodeName(int opcode) {
			switch (opcode) {
				case 0:
				return "QUERY";
				
				case 1:
				return "IQUERY";
				
				case 2:
				return "STATUS";
				default:
				return "UNKNOWN";
			}
		}
		/// <summary>
		/// Maps the 4-bit rcode to a name. Codes 0–5 are named and every other code, including 100
		/// set for empty replies, gives "Unknown Error".
		/// </summary>
		private static string RcodeName(int rcode) {
			switch (rcode) {
				case 0:
				return "No error";
				
				case 1:
				return "Format error";
				
				case 2:
				return "Server failure";
				
				case 3:
				return "Name error";
				
				case 4:
				return "Not implemented";
				
				case 5:
				return "Refused";
				default:
				return "Unknown Error";
			}
		}
		private static string DescribeFlags(int flags) {
			// Each flag bit adds its phrase in a fixed order; for example, 0x0180 yields
			// "response, recursion desired, recursion available."
			string text = (flags & 32768) != 0 ? "query" : "response";
			if ((flags & 1024) != 0) {
				text=text + ", authoritative answer";
			}
			if ((flags & 512) != 0) {
				text=text + ", response truncated";
			}
			if ((flags & 256) != 0) {
				text=text + ", recursion desired";
			}
			if ((flags & 128) != 0) {
				text=text + ", recursion available";
			}
			return text + ".";
		}
		/// <summary>
		/// Maps the numeric record type to its mnemonic; a value not listed gives "UNKNOWN". Query
		/// type 100 has no entry because SendQuery turns it into 12 before sending.
		/// </summary>
		private static string TypeName(int type) {
			switch (type) {
				case 1:
				return "A";
				
				case 2:
				return "NS";
				
				case 3:
				return "MD";
				
				case 4:
				return "MF";
				
				case 5:
				return "CNAME";
				
				case 6:
				return "SOA";
				
				case 7:
				return "MB";
				
				case 8:
				return "MG";
				
				case 9:
				return "MR";
				
				case 10:
				return "NULL";
				
				case 11:
				return "WKS";
				
				case 12:
				return "PTR";
				
				case 13:
				return "HINFO";
				
				case 14:
				return "MINFO";
				
				case 15:
				return "MX";
				
				case 16:
				return "TXT";
				
				case 17:
				return "RP";
				
				case 18:
				return "AFSDB";
				
				case 19:
				return "X25";
				
				case 20:
				return "ISDN";
				
				case 21:
				return "RT";
				
				case 28:
				return "AAAA";
				
				case 33:
				return "SRV";
				
				case 35:
				return "NAPTR";
				
				case 37:
				return "CERT";
				
				case 38:
				return "A6";
				
				case 39:
				return "DNAME";
				
				case 252:
				return "AXFR";
				
				case 253:
				return "MAILB";
				
				case 254:
				return "MAILA";
				
				case 255:
				return "*";
				default:
				return "UNKNOWN";
			}
		}
		private static string ClassName(int recordClass) {
			// Maps the class field to a name; 255 is the wildcard and values not listed give
			// "UNKNOWN".
			switch (recordClass) {
				case 1:
				return "IN";
				
				case 2:
				return "CS";
				
				case 3:
				return "CH";
				
				case 4:
				return "HS";
				
				case 255:
				return "*";
				default:
				return "UNKNOWN";
			}
		}
	}
}
