/*
 * Builds and parses MQTT control packets, reads and writes OpenPGP ASCII armor, and passes session
 * callbacks on to an MqttClient. MqttPacket keeps the fixed header and a byte buffer. ParsePacket
 * takes one complete frame from an input buffer and returns a PublishPacket for type 3. Outgoing
 * packets are built by appending fields, and they get their length field only when ToBytes runs.
 * MqttSessionForwarder hands each session callback to its client, and DeferredOperation stores one
 * client call and runs it later under the client's lock. ArmoredStreamCodec is a line-driven state
 * machine: StartReading or ReadArmoredLines parse armor, StartWriting, the Write methods and
 * FinishWriting produce it, and both directions share its buffers, CRC and state fields.
 */
using System;
using System.IO;

namespace OAuthClient
{

	/// <summary>
	/// Sends each overridden session callback straight to the owning MqttClient; the base is built
	/// with a null first argument and the client's gwt.
	/// </summary>
	internal sealed class MqttSessionForwarder : MqttSessionBase
	{
		private MqttClient client;

		/// <summary>
		/// True only while ReplayWithoutForwarding runs; ReceivePublish checks it so that publishes
		/// arriving during that call are not delivered to the client.
		/// </summary>
		private bool replaying;

		public MqttSessionForwarder(MqttClient owner) : base(null, owner.gwt)
		{
			client = owner;
			Configure();
		}

		/// <summary>
		/// Calls base.sU with the replaying flag raised; the finally block lowers it even if sU
		/// throws, so later publishes are forwarded again.
		/// </summary>
		public void ReplayWithoutForwarding()
		{
			replaying = true;
			try
			{
				base.sU();
			}
			finally
			{
				replaying = false;
			}
		}

		public override void SendSubscribe(int code, string text)
		{
			client.NotifyConnectResult(code, text);
		}

		public override void SendUnsubscribe(int code, string text)
		{
			// The base handles the event first, then the client is told with the same code and
			// text.
			base.SendUnsubscribe(code, text);
			client.OnConnectionLost(code, text);
		}

		public override void SendSubscribeAck(int code, string text)
		{
			client.NotifyError(code, text);
		}

		public override void SendPingRequest()
		{
			client.OnWriteComplete();
		}

		public override void SendDisconnect(string text)
		{
			client.LI(text);
		}

		/// <summary>
		/// Passes only the payload and retained flag to the client; packetId and duplicate are
		/// dropped, and nothing is delivered while replaying.
		/// </summary>
		protected internal override void ReceivePublish(int packetId, byte[] data, bool retained, bool duplicate)
		{
			if (!replaying)
			{
				client.OnDataReceived(data, retained);
			}
		}

		public override void SendConnect(string type, int code, string name, string value)
		{
			client.NotifyEvent(type, code, name, value);
		}

		public override void SendAuthentication(byte[] data, string name, string value, string detail, bool[] result)
		{
			client.K(data, name, value, detail, result);
		}

		private void Configure()
		{
			// Configure is called once, from the constructor, and passes these fixed settings to
			// the base.
			P("mqtt");
			x(2);
			((SessionBase)this).g(false);
		}
	}

	/// <summary>
	/// Holds at most one pending client call: each Schedule method overwrites the kind and its
	/// arguments, so a second schedule before Flush replaces the first.
	/// </summary>
	internal sealed class DeferredOperation
	{
		private MqttClient client;

		private object syncRoot;

		/// <summary>
		/// 0 means nothing is pending; 1 is NotifyPublishAck, 2 Publish, 3 Subscribe, 4 Unsubscribe
		/// and 5 NotifyPublish, matching the cases in Flush.
		/// </summary>
		private int pendingKind;

		private int packetId;

		private int ackType;

		private int ackCode;

		internal string topic;

		internal int qos;

		internal byte[] payload;

		internal bool retain;

		internal bool duplicate;

		internal string clientId;

		internal int count;

		/// <summary>
		/// Shared by ScheduleAck (its properties argument), ScheduleSubscribe and
		/// ScheduleUnsubscribe; whichever was scheduled last owns the value.
		/// </summary>
		internal int timeToLive;

		internal string reason;

		internal DeferredOperation(MqttClient owner)
		{
			client = owner;
			this.syncRoot = owner.gwt;
		}

		internal void ScheduleAck(int id, int type, int code, int properties)
		{
			pendingKind = 1;
			this.packetId = id;
			ackType = type;
			ackCode = code;
			timeToLive = properties;
		}

		internal void SchedulePublish(int id, string topicName, int qosLevel, byte[] data, bool retainFlag, bool duplicateFlag)
		{
			pendingKind = 2;
			this.packetId = id;
			topic = topicName;
			qos = qosLevel;
			payload = data;
			retain = retainFlag;
			duplicate = duplicateFlag;
		}

		internal void ScheduleSubscribe(string filter, int number, int lifetime)
		{
			pendingKind = 3;
			// The filter is kept in clientId and passed back as the first Subscribe argument.
			clientId = filter;
			this.count = number;
			timeToLive = lifetime;
		}

		internal void ScheduleUnsubscribe(string text, int lifetime)
		{
			pendingKind = 4;
			reason = text;
			timeToLive = lifetime;
		}

		internal void ScheduleWill(int id, string topicName, int qosLevel, byte[] data, bool retainFlag, bool duplicateFlag)
		{
			pendingKind = 5;
			this.packetId = id;
			topic = topicName;
			qos = qosLevel;
			payload = data;
			retain = retainFlag;
			duplicate = duplicateFlag;
		}

		/// <summary>
		/// The kind is read and reset to 0 before dispatch, under the owner's gwt lock, so a stored
		/// operation runs at most once and IsIdle already reports true while the call runs or if it
		/// throws.
		/// </summary>
		internal void Flush()
		{
			lock (this.syncRoot)
			{
				int kind = pendingKind;
				pendingKind = 0;
				switch (kind)
				{
				case 1:
					client.NotifyPublishAck(this.packetId, ackType, ackCode, timeToLive);
					break;
				case 2:
					client.Publish(this.packetId, topic, qos, payload, retain, duplicate);
					break;
				case 3:
					client.Subscribe(clientId, this.count, timeToLive);
					break;
				case 4:
					client.Unsubscribe(reason, timeToLive);
					break;
				case 5:
					client.NotifyPublish(this.packetId, topic, qos, payload, retain, duplicate);
					break;
				}
				ArrayHelper.S(this.syncRoot);
			}
		}

		internal bool IsIdle()
		{
			return pendingKind == 0;
		}

	}

	/// <summary>
	/// The first constructor parses a received frame. The second builds an outgoing one, whose
	/// properties and payload are appended only in ToBytes.
	/// </summary>
	internal sealed class PublishPacket : MqttPacket
	{
		private string topic;

		/// <summary>
		/// Holds 6 for a received QoS 2 packet, 5 for other received packets and -1 for outgoing
		/// ones, unless SetLifetimeSeconds overwrites it; IsDuplicate returns it.
		/// </summary>
		private int state;

		private long timestamp;

		/// <summary>
		/// Decides whether a properties block is skipped when the payload is read and written when
		/// the packet is serialized; it is set through SetRetained.
		/// </summary>
		private bool hasProperties;

		private byte[] payload = ConfigBase.Q;

		/// <summary>
		/// Parallel lists where entry i of propertyNames pairs with entry i of propertyValues; user
		/// properties are stored under the name "UserProperty" with a "name:value" value.
		/// </summary>
		private PathSegments propertyNames = new PathSegments();

		private PathSegments propertyValues = new PathSegments();

		public PublishPacket(byte[] data) : base(data)
		{
			// The topic comes right after the fixed header, and the two-byte packet identifier
			// follows only when QoS is above 0.
			topic = ReadString();
			if (base.GetQos() > 0)
			{
				SetPacketIdentifier(ReadUInt16());
			}
			state = (base.GetQos() == 2 ? 6 : 5);
		}

		public PublishPacket(bool duplicate, int qos, bool retain, string topicName, int packetId, byte[] data) : base(3)
		{
			// The DUP flag is forced off for QoS 0: qos 0 with duplicate true gives false.
			SetDuplicate(qos != 0 & duplicate);
			SetQos(qos);
			base.SetRetained(retain);
			AppendString(topicName);
			// The identifier is written into the variable header only for QoS 1 or 2, but
			// SetPacketIdentifier stores it in every case.
			if (qos > 0)
			{
				AppendUInt16(packetId);
			}
			payload = data;
			SetPacketIdentifier(packetId);
			topic = topicName;
			state = -1;
		}

		/// <summary>
		/// Hides the base method of the same name and returns the topic string; base.GetPacketType
		/// still gives the numeric type.
		/// </summary>
		public string GetPacketType()
		{
			return topic;
		}

		public int IsDuplicate()
		{
			return state;
		}

		/// <summary>
		/// Returns the base DUP flag, flags bit value 8.
		/// </summary>
		public bool IsRetained()
		{
			return base.IsDuplicate();
		}

		/// <summary>
		/// Returns the base RETAIN flag, flags bit value 1.
		/// </summary>
		public bool GetQos()
		{
			return base.IsRetained();
		}

		public long GetRemainingLength()
		{
			return timestamp;
		}

		/// <summary>
		/// Clears both output lists, then splits the value of each stored "UserProperty" entry on
		/// ":" with StringUtil.k; the first part becomes the name and the second the value, a
		/// missing part becomes "" and any later parts are ignored.
		/// </summary>
		public void ReadUserProperties(PathSegments names, PathSegments values)
		{
			names.E();
			values.E();
			for (int index = 0; index < this.propertyNames.c(); index++)
			{
				if (StringUtil.hm(this.propertyNames.Y(index), "UserProperty"))
				{
					string[] parts = StringUtil.k(propertyValues.Y(index), ":", true, false);
					names.B(parts.Length != 0 ? parts[0] : "");
					values.B(parts.Length > 1 ? parts[1] : "");
				}
			}
		}

		/// <summary>
		/// Finds the payload by walking the variable header from its start: it skips the two-byte
		/// topic length and the topic, the packet identifier when QoS &gt; 0, and the properties
		/// block when hasProperties is set. For a remaining length of 20, a 3-byte topic and QoS 1,
		/// 20 - 5 - 2 leaves 13 payload bytes.
		/// </summary>
		public byte[] GetPacketIdentifier()
		{
			this.ResetToHeader();
			int remaining = base.GetRemainingLength();
			int topicLength = ReadUInt16();
			ReadBytes(topicLength);
			remaining -= topicLength + 2;
			if (base.GetQos() > 0)
			{
				ReadUInt16();
				remaining -= 2;
			}
			if (hasProperties)
			{
				// The properties length field has a variable size, so the bytes it used are
				// measured as a change in position, not taken from propertiesLength alone.
				int start = this.GetBufferPosition();
				int propertiesLength = ReadLengthField();
				ReadBytes(propertiesLength);
				remaining -= this.GetBufferPosition() - start;
			}
			return ReadBytes(remaining);
		}

		/// <summary>
		/// Overwrites the same state field that IsDuplicate returns, and stores BufferCopier.Y() as
		/// the value GetRemainingLength returns later.
		/// </summary>
		public void SetLifetimeSeconds(int value)
		{
			state = value;
			timestamp = BufferCopier.Y();
		}

		public void SetRetained(bool value)
		{
			hasProperties = value;
		}

		/// <summary>
		/// Replaces the stored properties with the given pairs; a null for either list leaves them
		/// empty, and values needs at least as many entries as names.
		/// </summary>
		public void SetUserProperties(PathSegments names, PathSegments values)
		{
			this.propertyNames.E();
			propertyValues.E();
			if (names == null || values == null)
			{
				return;
			}
			for (int index = 0; index < names.c(); index++)
			{
				this.propertyNames.B(names.Y(index));
				propertyValues.B(values.Y(index));
			}
		}

		/// <summary>
		/// Replaces only the "UserProperty" entries and keeps all others. The removal walks
		/// backwards so that deleting index i does not shift entries not yet visited, then each
		/// pair is appended as "name:value".
		/// </summary>
		public void AddUserProperties(PathSegments names, PathSegments values)
		{
			for (int index = this.propertyNames.c() - 1; index >= 0; index--)
			{
				if (StringUtil.hm(this.propertyNames.Y(index), "UserProperty"))
				{
					this.propertyNames.a(index);
					propertyValues.a(index);
				}
			}
			for (int index = 0; index < names.c(); index++)
			{
				this.propertyNames.B("UserProperty");
				propertyValues.B(names.Y(index) + ":" + values.Y(index));
			}
		}

		/// <summary>
		/// The appends run only while the base remaining length is negative. base.ToBytes then
		/// builds the length field, so later calls skip them and the properties and payload go in
		/// once.
		/// </summary>
		public override byte[] ToBytes()
		{
			if (base.GetRemainingLength() < 0)
			{
				if (hasProperties)
				{
					ByteReader3 properties = new ByteReader3();
					MqttClient.WriteProperties(properties, this.propertyNames, propertyValues);
					AppendBytes(properties.q());
				}
				AppendBytes(payload);
			}
			return base.ToBytes();
		}

	}

	/// <summary>
	/// A remainingLength of -1 marks a packet still being built, whose length field is not written
	/// yet.
	/// </summary>
	internal class MqttPacket : PgpOperationBase
	{
		private ByteReader3 buffer;

		private int packetType;

		private int flags;

		private int lengthFieldSize;

		private int remainingLength = -1;

		private int packetIdentifier = -1;

		public MqttPacket(byte[] data)
		{
			buffer = new ByteReader3(data);
			// Byte 0 holds the type in its high nibble and the flags in its low nibble.
			packetType = (data[0] & 240) >> 4;
			flags = data[0] & 15;
			int[] lengthSize = new int[1];
			remainingLength = DecodeRemainingLength(data, lengthSize);
			lengthFieldSize = lengthSize[0];
			this.ResetToHeader();
			// Types 4, 5, 6, 7, 9 and 11 (PUBACK, PUBREC, PUBREL, PUBCOMP, SUBACK and UNSUBACK in
			// PacketTypeNames) start their variable header with a packet identifier; after it is
			// read, the position is moved back so later reads start at the variable header again.
			if (packetType == 4 || packetType == 5 || packetType == 6 || packetType == 7 || packetType == 9 || packetType == 11)
			{
				packetIdentifier = ReadUInt16();
				this.ResetToHeader();
			}
		}

		/// <summary>
		/// Starts an outgoing packet that holds only the header byte; fields are appended next, and
		/// BuildPacket adds the length field later.
		/// </summary>
		public MqttPacket(int type)
		{
			packetType = type;
			flags = 0;
			remainingLength = -1;
			lengthFieldSize = 0;
			buffer = new ByteReader3();
			buffer.xi((packetType << 4 | flags) & 255);
		}

		public int GetPacketType()
		{
			return packetType;
		}

		public bool IsDuplicate()
		{
			return (flags & 8) != 0;
		}

		public bool IsRetained()
		{
			return (flags & 1) != 0;
		}

		public int GetQos()
		{
			return (flags & 6) >> 1;
		}

		public int GetRemainingLength()
		{
			return remainingLength;
		}

		public int GetPacketIdentifier()
		{
			return packetIdentifier;
		}

		public void SetDuplicate(bool value)
		{
			if (value)
			{
				flags |= 8;
			}
			else
			{
				// -9 is ~8, so only the DUP bit is cleared; each setter rewrites byte 0 right away
				// so the buffer matches flags.
				flags &= -9;
			}
			buffer.t(0, (byte)((packetType << 4 | flags) & 255));
		}

		public void SetRetained(bool value)
		{
			if (value)
			{
				flags |= 1;
			}
			else
			{
				flags &= -2;
			}
			buffer.t(0, (byte)((packetType << 4 | flags) & 255));
		}

		public void SetQos(int qos)
		{
			// -7 is ~6, so both QoS bits are cleared before the new level is shifted in; qos 2
			// sets the bit value 4.
			flags &= -7;
			if (qos > 0)
			{
				flags |= qos << 1;
			}
			buffer.t(0, (byte)((packetType << 4 | flags) & 255));
		}

		public void SetPacketIdentifier(int id)
		{
			packetIdentifier = id;
		}

		public void AppendBytes(byte[] data)
		{
			buffer.xx(data);
		}

		public void AppendString(string text)
		{
			byte[] bytes = StringUtil.aa(text);
			buffer.xp(bytes.Length);
			buffer.xx(bytes);
		}

		public void AppendByte(int value)
		{
			buffer.xi(value);
		}

		public void AppendUInt16(int value)
		{
			buffer.xp(value);
		}

		/// <summary>
		/// Builds the length field on the first call only; a parsed packet already has a
		/// non-negative remainingLength and returns its bytes unchanged.
		/// </summary>
		public virtual byte[] ToBytes()
		{
			if (remainingLength < 0)
			{
				BuildPacket();
			}
			return buffer.q();
		}

		public void ResetToHeader()
		{
			// The offset is the type byte plus the length-field bytes, which is where the variable
			// header starts.
			buffer.o(lengthFieldSize + 1);
		}

		public byte ReadByte()
		{
			return buffer.l();
		}

		public string ReadString()
		{
			int length = buffer.E();
			return StringUtil.bu(buffer.xv(length));
		}

		public int ReadUInt16()
		{
			return buffer.E() & 65535;
		}

		public byte[] ReadBytes(int length)
		{
			return buffer.xv(length);
		}

		public int GetBufferPosition()
		{
			return buffer.s;
		}

		public int ReadLengthField()
		{
			return ReadVariableLength(buffer, (int[])null);
		}

		/// <summary>
		/// Decodes the variable-length integer: 7 value bits per byte, lowest group first, with the
		/// high bit set on every byte except the last. The bytes 0xC1 0x02 give 65 + 2*128 = 321
		/// with a size of 2; size may be null.
		/// </summary>
		public static int ReadVariableLength(ByteReader3 reader, int[] size)
		{
			byte current;
			int value = 0;
			int bytesRead = 0;
			int multiplier = 1;
			do
			{
				current = reader.l();
				bytesRead++;
				value += (current & 127) * multiplier;
				multiplier *= 128;
			}
			while ((current & 128) != 0);
			if (size != null)
			{
				size[0] = bytesRead;
			}
			return value;
		}

		public static string GetPacketTypeName(int type)
		{
			// Type 0, type 15 and anything else outside 1..14 give "UNKNOWN".
			if (type < 1 || type > 14)
			{
				return "UNKNOWN";
			}
			return PacketTypeNames[type];
		}

		/// <summary>
		/// Returns null when fewer than 2 bytes are buffered, when the length field is not
		/// complete, or when the body has not fully arrived, so the caller can try again after more
		/// data comes in.
		/// </summary>
		public static MqttPacket ParsePacket(MemoryBuffer input)
		{
			if (input.r() < 2)
			{
				return null;
			}
			// At most five bytes are needed here: the header byte plus up to four length bytes.
			byte[] header = ((input.r() > 5) ? input.hy(0, 5) : input.t());
			int[] lengthSize = new int[1];
			int length = DecodeRemainingLength(header, lengthSize);
			if (length == -1)
			{
				return null;
			}
			// A frame with a 2-byte length field and a 321-byte body has a total of 1 + 2 + 321 =
			// 324.
			int total = 1 + lengthSize[0] + length;
			if (total > input.r())
			{
				return null;
			}
			int type = header[0] >> 4;
			MqttPacket packet = null;
			if (type == 3)
			{
				packet = new PublishPacket(input.hy(0, total));
			}
			else
			{
				packet = new MqttPacket(input.hy(0, total));
			}
			input.W(0, total);
			return packet;
		}

		/// <summary>
		/// Decodes the same way as ReadVariableLength, but over an array starting at index 1. It
		/// returns -1 instead of reading past the end, which lets ParsePacket detect a header that
		/// is only partly there.
		/// </summary>
		private static int DecodeRemainingLength(byte[] data, int[] size)
		{
			byte current;
			int value = 0;
			int multiplier = 1;
			int position = 1;
			do
			{
				if (position >= data.Length)
				{
					return -1;
				}
				current = data[position];
				position++;
				value += (current & 127) * multiplier;
				multiplier *= 128;
			}
			while ((current & 128) != 0);
			if (size != null)
			{
				size[0] = position - 1;
			}
			return value;
		}

		/// <summary>
		/// Takes the remaining length from everything after the header byte, encodes it, and
		/// rewrites the buffer as the header byte, then the length bytes, then the body. 321
		/// encodes as 0xC1 (65 with the continuation bit) and then 0x02.
		/// </summary>
		protected internal void BuildPacket()
		{
			remainingLength = buffer.j() - 1;
			byte header = buffer.l(0);
			byte[] body = buffer.u(1, remainingLength);
			lengthFieldSize = 0;
			long remaining = remainingLength;
			byte[] encoded = new byte[4];
			do
			{
				byte digit = (byte)(remaining % 128);
				remaining /= 128;
				if (remaining > 0L)
				{
					digit |= 128;
				}
				encoded[lengthFieldSize++] = digit;
			}
			while (remaining > 0L && lengthFieldSize < 4);
			buffer.AL();
			buffer.xT(header);
			buffer.N(encoded, 0, lengthFieldSize);
			buffer.xx(body);
		}

		private static string[] PacketTypeNames = new string[] { "", "CONNECT", "CONNACK", "PUBLISH", "PUBACK", "PUBREC", "PUBREL", "PUBCOMP", "SUBSCRIBE", "SUBACK", "UNSUBSCRIBE", "UNSUBACK", "PINGREQ", "PINGRESP", "DISCONNECT" };

	}

	/// <summary>
	/// state runs 0 (before BEGIN), 1 (headers), 2 (signed cleartext), 3 (encoded data), 4
	/// (checksum line seen) and 5 (END seen). armorType indexes GetArmorLabel, and 99 means
	/// unarmored data that is passed through unchanged.
	/// </summary>
	internal sealed class ArmoredStreamCodec : PgpOperationBase, IArmoredReader, IArmoredWriter
	{
		private int armorType;

		private int state;

		private int lineWidth;

		private bool firstCleartextLine;

		private bool wrapLines;

		private int readPosition;

		private int dataLength;

		private int lineBufferPosition;

		private int lineBufferLength;

		/// <summary>
		/// Running CRC for streaming reads and writes, seeded with 11994318 like ComputeChecksum so
		/// both give the same checksum for the same data.
		/// </summary>
		private int crc;

		private DataStream input;

		private DataStream output;

		private IProgressListener progressListener;

		private PathSegments headerNames = new PathSegments();

		private PathSegments headerValues = new PathSegments();

		private ByteBuffer payload = new ByteBuffer();

		private ByteBuffer hashes = new ByteBuffer();

		private ByteBuffer cleartext = new ByteBuffer();

		/// <summary>
		/// dataBuffer holds data-part bytes, and lineBuffer holds cleartext on write or raw input
		/// lines on read; both are 1,572,864 bytes, which is the fill limit used throughout.
		/// </summary>
		private byte[] dataBuffer = new byte[1572864];

		/// <summary>
		/// Carries bytes over between calls: on read, decoded bytes that did not fit dataBuffer; on
		/// write, encoded text or a partial cleartext line not yet written.
		/// </summary>
		private ByteBuffer pendingOutput = new ByteBuffer();

		private byte[] lineBuffer = new byte[1572864];

		public ArmoredStreamCodec()
		{
			this.Reset();
			string version = PgpUtilities.q();
			// A Version header is added only when StringUtil.al(version) is false.
			if (!StringUtil.al(version))
			{
				headerNames.B("Version");
				headerValues.B(version);
			}
			readPosition = 0;
			dataLength = 0;
			lineBufferPosition = 0;
			lineBufferLength = 0;
			crc = 0;
			input = null;
			output = null;
			progressListener = null;
		}

		public int GetHeaderCount()
		{
			return headerNames.c();
		}

		/// <summary>
		/// Resizes both header lists together so that names and values stay aligned by index.
		/// </summary>
		public void SetHeaderCount(int count)
		{
			headerNames.F(count);
			headerValues.F(count);
		}

		public string GetHeaderName(int index)
		{
			return headerNames.Y(index);
		}

		public void SetHeaderName(int index, string name)
		{
			headerNames.u(index, name);
		}

		public string GetHeaderValue(int index)
		{
			return headerValues.Y(index);
		}

		public void SetHeaderValue(int index, string value)
		{
			headerValues.u(index, value);
		}

		public int GetArmorType()
		{
			return armorType;
		}

		public void SetArmorType(int type)
		{
			armorType = type;
		}

		public void SetWrapLines(bool wrap)
		{
			wrapLines = wrap;
		}

		public string GetCleartext()
		{
			return cleartext.P();
		}

		public void AppendCleartext(string text)
		{
			cleartext.B(text);
		}

		public string GetHashes()
		{
			return hashes.P();
		}

		public void AddHash(string hash)
		{
			hashes.B(hash);
		}

		public byte[] GetPayloadBytes()
		{
			return payload.u();
		}

		public int GetPayloadLength()
		{
			return payload.N();
		}

		public void AppendPayload(byte[] data, int length)
		{
			payload.P(data, length);
		}

		public int GetUnusedCapacity()
		{
			return 0;
		}

		/// <summary>
		/// Parses a whole armored text in memory, one "\n"-delimited line at a time. A missing END
		/// throws 101, unless allowTrailing is set and no BEGIN line was found at all.
		/// </summary>
		public void ReadArmoredLines(ByteBuffer armored, bool allowTrailing)
		{
			if (armored.N() <= 0)
			{
				throw new CryptoException(101, PgpUtilities.Ek(101));
			}
			this.Reset();
			ByteBuffer line = new ByteBuffer();
			ByteBuffer decoded = new ByteBuffer();
			int end = 0;
			int start = 0;
			string text = armored.P();
			do
			{
				start = end;
				end = text.IndexOf("\n", start, StringComparison.Ordinal);
				end = ((end < 0) ? armored.N() : end);
				line.B(StringUtil.c(text, start, end));
				PgpUtilities.EA(line);
				decoded.o();
				ProcessLine(line, decoded);
				// state is read after ProcessLine, so the BEGIN, header and blank separator lines
				// add nothing to cleartext or payload.
				int current = state;
				switch (current)
				{
				case 2:
					cleartext.r(decoded.u(), decoded.N());
					break;
				case 3:
					payload.r(decoded.u(), decoded.N());
					break;
				case 4:
				{
					ByteBuffer checksum = new ByteBuffer();
					// The checksum line is compared with ComputeChecksum over payload after
					// payload.Z(); a mismatch throws 103.
					payload.Z();
					ComputeChecksum(payload, checksum);
					if (!checksum.i(decoded.P()))
					{
						throw new CryptoException(103, PgpUtilities.Ek(103));
					}
					break;
				}
				}
				end++;
			}
			while (end <= armored.N() && state != 5);
			if (state != 5)
			{
				if (!allowTrailing || state != 0)
				{
					throw new CryptoException(101, PgpUtilities.Ek(101));
				}
			}
			if (allowTrailing)
			{
				armored.SM(end);
			}
		}

		/// <summary>
		/// A signed message (type 6) gets the cleartext header with its Hash line and dash-escaped
		/// cleartext lines, then continues as a signature block (type 5). The block ends with "=",
		/// the payload checksum and the END line for the final type.
		/// </summary>
		public void WriteArmoredBlock(ByteBuffer target)
		{
			ByteBuffer checksum = new ByteBuffer();
			int type = armorType;
			if (type == 6)
			{
				WriteHeader(type, target, true);
				int end = 0;
				int start = 0;
				do
				{
					start = end;
					end = cleartext.k("\n", start);
					end = ((end < 0) ? cleartext.N() : end);
					ByteBuffer line = new ByteBuffer();
					line.o(cleartext.Sd(start), end - start);
					DashEscape(line);
					target.S(line.P());
					end++;
				}
				while (end <= cleartext.N());
				type = 5;
			}
			WriteHeader(type, target, false);
			target.rw(payload.u(), payload.N());
			// Makes the checksum start on its own line when the payload has no trailing newline.
			if (target.SH(target.N() - 1) != '\n')
			{
				target.S(ByteDefaults.gwy);
			}
			target.S("=");
			ComputeChecksum(payload, checksum);
			target.S(checksum.P());
			target.S(ByteDefaults.gwy);
			target.S("-----END ");
			target.S(GetArmorLabel(type));
			target.S("-----");
			target.S(ByteDefaults.gwy);
		}

		/// <summary>
		/// Matches names exactly and case-sensitively; returns -1 when PgpUtilities.EN rejects the
		/// name or no header matches.
		/// </summary>
		public int FindHeaderIndex(string name)
		{
			if (PgpUtilities.EN(name))
			{
				return -1;
			}
			for (int index = 0; index < GetHeaderCount(); index++)
			{
				if (name.Equals(GetHeaderName(index)))
				{
					return index;
				}
			}
			return -1;
		}

		public void SetProgressListener(IProgressListener listener)
		{
			progressListener = listener;
		}

		/// <summary>
		/// Reads one byte to choose the mode. If PgpUtilities.EU accepts it, lines are parsed until
		/// state is 2, 3 or 4, so the next reads return body data. Otherwise the byte is kept as
		/// the first unarmored data byte and armorType becomes 99. An empty stream throws 141
		/// unless allowEmpty is set.
		/// </summary>
		public void StartReading(DataStream source, bool allowEmpty)
		{
			this.Reset();
			input = source;
			crc = 11994318;
			byte[] first = new byte[1];
			ByteBuffer line, decoded;
			try
			{
				int count = input.mT(first, 0, 1);
				if (!allowEmpty && count < 1)
				{
					throw new CryptoException(141, PgpUtilities.Ek(141));
				}
				ReportProgress(count);
				if (count >= 1 && PgpUtilities.EU((byte)(first[0] & 255)))
				{
					line = new ByteBuffer();
					line.P(first, 1);
					decoded = new ByteBuffer();
					do
					{
						if (ReadLine(line) < 0)
						{
							throw new CryptoException(101, PgpUtilities.Ek(101));
						}
						ProcessLine(line, decoded);
						line.o();
						decoded.o();
					}
					while (state != 2 && state != 3 && state != 4);
					return;
				}
				if (count >= 1)
				{
					dataBuffer[this.dataLength++] = (byte)(first[0] & 255);
				}
				armorType = 99;
			}
			catch (IOException exc)
			{
				throw new CryptoException(115, "An I/O exception has occurred: " + CryptoException.H((Exception)exc));
			}
		}

		public int ReadChunk(byte[] data, int length)
		{
			return ReadBuffered(data, length, false);
		}

		/// <summary>
		/// The first byte always comes through ReadBufferedByte, and -1 is returned only when none
		/// is available. The rest is copied in runs from dataBuffer, refilling as needed, and fewer
		/// than length bytes come back when the current part or the input ends.
		/// </summary>
		public int ReadBuffered(byte[] data, int length, bool cleartextPart)
		{
			int total = ReadBufferedByte(cleartextPart);
			if (total == -1)
			{
				return total;
			}
			data[0] = (byte)total;
			total = 1;
			length--;
			int chunk = 0;
			while (length > 0)
			{
				if (readPosition >= dataLength)
				{
					FillReadBuffer(cleartextPart);
					if (dataLength == 0)
					{
						return total;
					}
				}
				chunk = ((length < dataLength - readPosition) ? length : (dataLength - readPosition));
				PgpUtilities.j(dataBuffer, readPosition, data, total, chunk);
				length -= chunk;
				readPosition += chunk;
				total += chunk;
			}
			return total;
		}

		public int ReadSingleByte()
		{
			return ReadBufferedByte(false);
		}

		/// <summary>
		/// Refills once dataBuffer is used up; -1 means the refill produced nothing.
		/// </summary>
		public int ReadBufferedByte(bool cleartextPart)
		{
			int value = -1;
			if (readPosition >= dataLength)
			{
				FillReadBuffer(cleartextPart);
				if (dataLength == 0)
				{
					return value;
				}
			}
			value = dataBuffer[readPosition++] & 255;
			return value;
		}

		/// <summary>
		/// armorType has to be set before this call. For armored output, state starts at 2 for a
		/// signed message (cleartext first) or at 3 otherwise, and the BEGIN header is written at
		/// once.
		/// </summary>
		public void StartWriting(DataStream target)
		{
			output = target;
			pendingOutput.o();
			readPosition = 0;
			dataLength = 0;
			lineBufferPosition = 0;
			lineBufferLength = 0;
			crc = 11994318;
			if (armorType != 99)
			{
				state = ((armorType == 6) ? 2 : 3);
				ByteBuffer header = new ByteBuffer();
				WriteHeader(armorType, header, armorType == 6);
				WriteOutput(header.u(), 0, header.N());
			}
		}

		/// <summary>
		/// Flushing with cleartextPart false also closes any open cleartext section. What is left
		/// in pendingOutput is written with a newline, then the "=" checksum and the END line; a
		/// signed message ends with the signature label. Unarmored output gets no footer.
		/// </summary>
		public void FinishWriting(bool close)
		{
			if (armorType == 99)
			{
				return;
			}
			FlushWriteBuffers(false);
			if (pendingOutput.N() > 0)
			{
				pendingOutput.S(ByteDefaults.gwy);
				WriteOutput(pendingOutput.u(), 0, pendingOutput.N());
				pendingOutput.o();
			}
			ByteBuffer footer = new ByteBuffer();
			ByteBuffer checksum = new ByteBuffer();
			footer.S("=");
			EncodeCrc(crc, checksum);
			footer.S(checksum.P());
			footer.S(ByteDefaults.gwy);
			footer.S("-----END ");
			footer.S(GetArmorLabel((armorType == 6) ? 5 : armorType));
			footer.S("-----");
			footer.S(ByteDefaults.gwy);
			WriteOutput(footer.u(), 0, footer.N());
			state = 5;
		}

		public void WriteBytes(byte[] data, int length)
		{
			WriteBytesBuffered(data, length, false);
		}

		/// <summary>
		/// Unarmored output is written straight through. Otherwise bytes go into lineBuffer for
		/// cleartext or dataBuffer for data, with a flush whenever the chosen buffer is full;
		/// nothing reaches the stream before a flush.
		/// </summary>
		public void WriteBytesBuffered(byte[] data, int length, bool cleartextPart)
		{
			if (armorType == 99)
			{
				WriteOutput(data, 0, length);
				return;
			}
			int offset = 0;
			while (length > 0)
			{
				if ((cleartextPart ? lineBufferLength : dataLength) >= 1572864)
				{
					FlushWriteBuffers(cleartextPart);
				}
				int chunk = PgpUtilities.EU(length, 1572864 - (cleartextPart ? lineBufferLength : dataLength));
				PgpUtilities.j(data, offset, cleartextPart ? lineBuffer : dataBuffer, cleartextPart ? lineBufferLength : dataLength, chunk);
				if (cleartextPart)
				{
					lineBufferLength += chunk;
				}
				else
				{
					dataLength += chunk;
				}
				offset += chunk;
				length -= chunk;
			}
		}

		public void WriteByte(int value)
		{
			WriteByteBuffered(value, false);
		}

		public void WriteByteBuffered(int value, bool cleartextPart)
		{
			if (armorType == 99)
			{
				WriteOutputByte(value);
				return;
			}
			if ((cleartextPart ? lineBufferLength : dataLength) >= 1572864)
			{
				FlushWriteBuffers(cleartextPart);
			}
			if (cleartextPart)
			{
				lineBuffer[lineBufferLength++] = (byte)value;
			}
			else
			{
				dataBuffer[dataLength++] = (byte)value;
			}
		}

		/// <summary>
		/// Flushes buffered data only when dataBuffer is full; smaller amounts stay buffered until
		/// a later write or FinishWriting.
		/// </summary>
		public void FlushStream()
		{
			if (dataLength >= 1572864)
			{
				FlushWriteBuffers(false);
			}
			try
			{
				output.fL();
			}
			catch (IOException ex)
			{
				ByteBuffer message = new ByteBuffer();
				message.B("An I/O exception has occurred: ");
				message.S(CryptoException.H((Exception)ex));
				throw new CryptoException(ex, 116, message.P());
			}
		}

		/// <summary>
		/// Sets type 0, state 0, 64-character lines, wrapping on, and empty buffers and headers.
		/// crc becomes 0 here, so StartReading and StartWriting seed it again.
		/// </summary>
		private void Reset()
		{
			headerNames.E();
			headerValues.E();
			payload.o();
			hashes.o();
			cleartext.o();
			armorType = 0;
			state = 0;
			lineWidth = 64;
			firstCleartextLine = true;
			wrapLines = true;
			pendingOutput.o();
			readPosition = 0;
			dataLength = 0;
			lineBufferPosition = 0;
			lineBufferLength = 0;
			crc = 0;
		}

		/// <summary>
		/// Armored input starts with leftover decoded bytes from pendingOutput, then parses lines
		/// until dataBuffer holds 1,572,864 bytes, END is reached, or the stream enters the other
		/// part, so cleartext and data reads never mix. Unarmored input reads up to 101 bytes
		/// directly.
		/// </summary>
		private void FillReadBuffer(bool cleartextPart)
		{
			readPosition = 0;
			dataLength = 0;
			if (armorType != 99)
			{
				if (input == null)
				{
					throw new CryptoException(101, PgpUtilities.Ek(101));
				}
				if (pendingOutput.N() >= 1572864)
				{
					PgpUtilities.j(pendingOutput.u(), 0, dataBuffer, dataLength, 1572864);
					dataLength += 1572864;
					pendingOutput.SM(dataLength);
				}
				else if (pendingOutput.N() > 0)
				{
					PgpUtilities.j(pendingOutput.u(), 0, dataBuffer, dataLength, pendingOutput.N());
					dataLength += pendingOutput.N();
					pendingOutput.o();
				}
				ByteBuffer line = new ByteBuffer();
				ByteBuffer decoded = new ByteBuffer();
				ByteBuffer checksumLine = new ByteBuffer();
				while (state != 5 && dataLength < 1572864)
				{
					if (state == 3 || state == 2)
					{
						// Stops at a cleartext/data boundary: a data read (which wants 3) halts
						// while the stream is in cleartext (2), and the reverse.
						if (state != (cleartextPart ? 2 : 3))
						{
							break;
						}
					}
					line.o();
					decoded.o();
					if (ReadLine(line) < 0)
					{
						if (state == 5)
						{
							break;
						}
						throw new CryptoException(101, PgpUtilities.Ek(101));
					}
					ProcessLine(line, decoded);
					if (state == 3 || state == 2)
					{
						int space = 1572864 - dataLength;
						// Bytes beyond the free space go to pendingOutput for the next fill.
						if (decoded.N() > space)
						{
							pendingOutput.P(decoded.SK(space), decoded.N() - space);
						}
						else
						{
							space = decoded.N();
						}
						PgpUtilities.j(decoded.u(), 0, dataBuffer, dataLength, space);
						dataLength += space;
					}
					else if (state == 4)
					{
						checksumLine.SL(decoded);
					}
				}
				// Data bytes pass through data.Z(), the CRC is updated over the result, and the
				// result replaces the buffer contents and length; cleartext is not part of this
				// CRC.
				if (!cleartextPart && dataLength > 0)
				{
					ByteBuffer data = new ByteBuffer();
					data.P(dataBuffer, dataLength);
					data.Z();
					crc = UpdateCrc(data, crc);
					PgpUtilities.j(data.u(), 0, dataBuffer, 0, data.N());
					dataLength = data.N();
				}
				// Once the checksum line has been read, it is compared with the CRC of all data
				// read so far; a mismatch throws 103.
				if (checksumLine.N() > 0)
				{
					ByteBuffer checksum = new ByteBuffer();
					EncodeCrc(crc, checksum);
					if (!checksumLine.i(checksum.P()))
					{
						throw new CryptoException(103, PgpUtilities.Ek(103));
					}
				}
				return;
			}
			try
			{
				dataLength = input.mT(dataBuffer, 0, 101);
				if (dataLength < 0)
				{
					dataLength = 0;
				}
				ReportProgress(dataLength);
			}
			catch (IOException ex)
			{
				throw new CryptoException(115, "An I/O exception has occurred: " + CryptoException.H((Exception)ex));
			}
		}

		/// <summary>
		/// Collects bytes from lineBuffer up to and including a newline byte (10), refilling
		/// lineBuffer from input when it runs out. Returns the line length, or -1 when input ends
		/// with nothing collected. A final line without a newline is returned without the
		/// PgpUtilities.EA call that complete lines get.
		/// </summary>
		private int ReadLine(ByteBuffer line)
		{
			int result = -1;
			while (true)
			{
				while (lineBufferPosition < lineBufferLength)
				{
					line.F(lineBuffer[lineBufferPosition]);
					if (lineBuffer[lineBufferPosition] == 10)
					{
						break;
					}
					lineBufferPosition++;
				}
				if (lineBufferPosition < lineBufferLength)
				{
					lineBufferPosition++;
					PgpUtilities.EA(line);
					result = line.N();
					break;
				}
				lineBufferPosition = 0;
				lineBufferLength = 1572864;
				try
				{
					lineBufferLength = input.mT(lineBuffer, 0, lineBufferLength);
					ReportProgress(lineBufferLength);
				}
				catch (IOException ex)
				{
					throw new CryptoException(115, "An I/O exception has occurred: " + CryptoException.H((Exception)ex));
				}
				if (lineBufferLength <= 0)
				{
					if (line.N() > 0)
					{
						result = line.N();
					}
					break;
				}
			}
			return result;
		}

		private void ProcessLine(ByteBuffer line, ByteBuffer decoded)
		{
			// Every state except cleartext passes the line through line.M(); cleartext lines are
			// kept as signed.
			if (state != 2)
			{
				line.M();
			}
			switch (state)
			{
			default:
				return;
			// Blank lines before BEGIN are skipped; any other text there throws 101.
			case 0:
				if (line.N() <= 0)
				{
					break;
				}
				if (!line.SS("-----BEGIN "))
				{
					throw new CryptoException(101, PgpUtilities.Ek(101));
				}
				line.V(PgpUtilities.Eq("-----BEGIN "));
				armorType = 0;
				// Each label from type 0 upward is tried as a prefix of the rest of the line, and
				// the first match sets armorType; if none matches by type 7, 102 is thrown.
				while (true)
				{
					if (armorType >= 7)
					{
						throw new CryptoException(102, PgpUtilities.Ek(102));
					}
					if (line.SS(GetArmorLabel(armorType)))
					{
						break;
					}
					armorType++;
				}
				if (armorType == 3 || armorType == 4)
				{
					armorType = ((line.SC("/") <= 0) ? 4 : 3);
				}
				state = 1;
				return;
			case 1:
			{
				// The blank line after the headers starts the body: cleartext for a signed
				// message, encoded data otherwise.
				if (line.N() <= 0)
				{
					state = ((armorType == 6) ? 2 : 3);
					return;
				}
				int separator = line.SC(": ");
				if (separator < 0)
				{
					throw new CryptoException(101, PgpUtilities.Ek(101));
				}
				ByteBuffer name = new ByteBuffer();
				ByteBuffer value = new ByteBuffer();
				name.o(line.P(), separator);
				value.B(line.Sd(separator + 2));
				// A signed-message header allows only Hash lines (otherwise 104), and their values
				// are joined with ",".
				if (armorType == 6)
				{
					if (!name.i("Hash"))
					{
						throw new CryptoException(104, PgpUtilities.Ek(104));
					}
					if (hashes.N() > 0)
					{
						hashes.S(",");
					}
					hashes.S(value.P());
					break;
				}
				// A repeated header name has its value appended to the earlier value in place; a
				// new name is added at the end.
				int index = FindHeaderIndex(name.P());
				if (index >= 0)
				{
					ByteBuffer combined = new ByteBuffer();
					combined.B(GetHeaderValue(index));
					combined.S(value.P());
					value.B(combined.P());
				}
				else
				{
					index = GetHeaderCount();
					SetHeaderCount(index + 1);
				}
				SetHeaderName(index, name.P());
				SetHeaderValue(index, value.P());
				break;
			}
			case 2:
				if (armorType != 6)
				{
					throw new CryptoException(101, PgpUtilities.Ek(101));
				}
				// Inside cleartext, a BEGIN line has to open a signature (otherwise 104) and
				// switches to that block's headers. Other lines lose a leading "- " escape and are
				// joined with a newline between them, with none before the first line.
				if (line.SS("-----BEGIN "))
				{
					line.V(PgpUtilities.Eq("-----BEGIN "));
					if (!line.SS(GetArmorLabel(5)))
					{
						throw new CryptoException(104, PgpUtilities.Ek(104));
					}
					armorType = 5;
					state = 1;
				}
				else
				{
					if (line.SS("- "))
					{
						line.V(PgpUtilities.Eq("- "));
					}
					if (firstCleartextLine)
					{
						firstCleartextLine = false;
					}
					else
					{
						decoded.S(ByteDefaults.gwy);
					}
					decoded.r(line.u(), line.N());
				}
				break;
			case 3:
				// A line of "=" plus four characters is the checksum: its four characters go to
				// decoded and state becomes 4. Any other line is passed on whole as encoded data.
				if (line.SS("=") && line.N() == 5)
				{
					decoded.r(line.SK(1), 4);
					state = 4;
				}
				else
				{
					decoded.r(line.u(), line.N());
				}
				break;
			// Blank lines are ignored, and the first non-blank line has to be the END line for the
			// current type. If any cleartext was read, armorType goes back to 6 so callers see a
			// signed message, not its signature part.
			case 4:
				if (line.N() > 0)
				{
					if (!line.SS("-----END "))
					{
						throw new CryptoException(101, PgpUtilities.Ek(101));
					}
					line.V(PgpUtilities.Eq("-----END "));
					if (!line.SS(GetArmorLabel(armorType)))
					{
						throw new CryptoException(101, PgpUtilities.Ek(101));
					}
					state = 5;
					if (!firstCleartextLine)
					{
						armorType = 6;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Writes the BEGIN line, then either the Hash line (signed cleartext header) or every
		/// stored header, then the blank line that ends the header block.
		/// </summary>
		private void WriteHeader(int type, ByteBuffer target, bool signedHeader)
		{
			target.S("-----BEGIN ");
			target.S(GetArmorLabel(type));
			target.S("-----");
			target.S(ByteDefaults.gwy);
			if (signedHeader)
			{
				if (hashes.N() > 0)
				{
					target.S("Hash");
					target.S(": ");
					target.S(hashes.P());
					if (target.SH(target.N() - 1) != '\n')
					{
						target.S(ByteDefaults.gwy);
					}
				}
			}
			else
			{
				int index = 0;
				while (index < GetHeaderCount())
				{
					ByteBuffer name = new ByteBuffer();
					ByteBuffer value = new ByteBuffer();
					name.B(GetHeaderName(index));
					value.B(GetHeaderValue(index));
					// With wrapping on, a header longer than lineWidth is split: each pass writes
					// the name, ": " and as many value characters as fit, then drops them, so
					// every continuation line repeats the name.
					while (wrapLines && value.N() + name.N() + PgpUtilities.Eq(": ") > lineWidth)
					{
						target.S(name.P());
						target.S(": ");
						target.N(value.P(), lineWidth - name.N() - PgpUtilities.Eq(": "));
						if (target.SH(target.N() - 1) != '\n')
						{
							target.S(ByteDefaults.gwy);
						}
						value.V(lineWidth - name.N() - PgpUtilities.Eq(": "));
					}
					target.S(name.P());
					target.S(": ");
					target.S(value.P());
					if (target.SH(target.N() - 1) != '\n')
					{
						target.S(ByteDefaults.gwy);
					}
					index++;
				}
			}
			target.S(ByteDefaults.gwy);
		}

		private void WriteOutput(byte[] data, int offset, int length)
		{
			try
			{
				output.ms(data, offset, length);
			}
			catch (IOException ex)
			{
				ByteBuffer message = new ByteBuffer();
				message.B("An I/O exception has occurred: ");
				message.S(CryptoException.H((Exception)ex));
				throw new CryptoException(ex, 116, message.P());
			}
		}

		private void WriteOutputByte(int value)
		{
			try
			{
				output.KJ(value);
			}
			catch (IOException ex)
			{
				ByteBuffer message = new ByteBuffer();
				message.B("An I/O exception has occurred: ");
				message.S(CryptoException.H((Exception)ex));
				throw new CryptoException(ex, 116, message.P());
			}
		}

		/// <summary>
		/// Cleartext is cut at newline bytes, and each complete line is dash-escaped and written; a
		/// trailing partial line waits in pendingOutput while cleartextPart is set and is written
		/// once the cleartext ends. Leaving cleartext writes the signature header and sets state to
		/// 3. Data bytes update the CRC, pass through StringUtil.q into pendingOutput, and are
		/// written in lines of lineWidth characters.
		/// </summary>
		private void FlushWriteBuffers(bool cleartextPart)
		{
			if (lineBufferLength > 0)
			{
				ByteBuffer line = new ByteBuffer();
				line.SL(pendingOutput);
				pendingOutput.o();
				int index = 0;
				while (index < lineBufferLength)
				{
					line.F(lineBuffer[index]);
					if (lineBuffer[index] == 10)
					{
						DashEscape(line);
						WriteOutput(line.u(), 0, line.N());
						line.o();
					}
					index++;
				}
				lineBufferLength = 0;
				if (line.N() > 0)
				{
					if (cleartextPart)
					{
						pendingOutput.SL(line);
					}
					else
					{
						DashEscape(line);
						WriteOutput(line.u(), 0, line.N());
					}
				}
				else if (!cleartextPart)
				{
					WriteOutput(ByteDefaults.gwz, 0, 2);
				}
			}
			if (!cleartextPart && state == 2)
			{
				ByteBuffer header = new ByteBuffer();
				WriteHeader(5, header, false);
				WriteOutput(header.u(), 0, header.N());
				state = 3;
			}
			if (dataLength > 0)
			{
				crc = ComputeCrc(dataBuffer, dataLength, crc);
				pendingOutput.r(StringUtil.q(dataBuffer, 0, dataLength, false));
				dataLength = 0;
				int offset = 0;
				// With lineWidth 64 and 150 pending characters, two lines of 64 are written and 22
				// stay in pendingOutput for the next flush.
				for (int remaining = pendingOutput.N(); remaining >= lineWidth; remaining -= lineWidth)
				{
					WriteOutput(pendingOutput.u(), offset, lineWidth);
					WriteOutput(ByteDefaults.gwz, 0, 2);
					offset += lineWidth;
				}
				pendingOutput.SM(offset);
			}
		}

		/// <summary>
		/// Puts "- " before a line that starts with "-", so that in state 2 it cannot match
		/// "-----BEGIN ", then adds the line ending; ProcessLine removes the prefix on read.
		/// </summary>
		private void DashEscape(ByteBuffer line)
		{
			PgpUtilities.EA(line);
			if (line.SS("-"))
			{
				ByteBuffer escaped = new ByteBuffer();
				escaped.B("- ");
				escaped.S(line.P());
				line.B(escaped.P());
			}
			line.S(ByteDefaults.gwy);
		}

		private void ReportProgress(long count)
		{
			if (progressListener != null)
			{
				progressListener.pn(count);
			}
		}

		private static string GetArmorLabel(int type)
		{
			switch (type)
			{
			case 0:
				return "PGP MESSAGE";
			case 1:
				return "PGP PUBLIC KEY BLOCK";
			case 2:
				return "PGP PRIVATE KEY BLOCK";
			case 3:
			case 4:
				return "PGP MESSAGE, PART ";
			case 5:
				return "PGP SIGNATURE";
			case 6:
				return "PGP SIGNED MESSAGE";
			default:
				return "";
			}
		}

		private static int UpdateCrc(ByteBuffer data, int seed)
		{
			return ComputeCrc(data.u(), data.N(), seed);
		}

		/// <summary>
		/// Table-driven CRC: each byte is combined with bits 16 to 23 of the running value to index
		/// PgpUtilities.fqf. Bits above 23 build up in value but are dropped here by &amp; 0xFF and
		/// later by the mask in EncodeCrc.
		/// </summary>
		private static int ComputeCrc(byte[] data, int length, int seed)
		{
			int value = seed;
			if (length > 0)
			{
				int index = 0;
				while (index < length)
				{
					value = (value << 8) ^ PgpUtilities.fqf[((value >> 16) ^ data[index++]) & 0xFF];
				}
			}
			return value;
		}

		/// <summary>
		/// Keeps the low 24 bits and writes them as three bytes through PgpUtilities.F; target is
		/// cleared first so that it holds only the checksum.
		/// </summary>
		private static void EncodeCrc(int value, ByteBuffer target)
		{
			value &= 0xFFFFFF;
			ByteBuffer encoded = new ByteBuffer();
			PgpUtilities.F(encoded, value, 3);
			target.o();
			target.rw(encoded.u(), 3);
		}

		/// <summary>
		/// Computes the checksum of a whole buffer in one pass, with the same seed the streaming
		/// paths use.
		/// </summary>
		private static void ComputeChecksum(ByteBuffer data, ByteBuffer target)
		{
			EncodeCrc(UpdateCrc(data, 11994318), target);
		}
	}
}
