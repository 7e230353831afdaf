/*
 * Reads, builds and encodes AMQP frames and the typed values carried in them. ReadFrame returns a
 * frame only once a whole one is buffered. The byte-array constructor splits it into fixed header,
 * extended header, body and payload, and DecodeBody turns the body into a typed performative
 * chosen by its descriptor. The performative, outcome and message-section classes are thin views
 * over AmqpValue children addressed by index, with getters that fall back to defaults. LinkState
 * keeps per-link credit and block flags. AmqpMessage joins frame payloads, decodes them into
 * sections, and encodes its own sections once into a cached array that ReadInto hands out in
 * chunks.
 */
using System.Collections;

namespace ODataProvider
{
	internal sealed class AmqpFrame
	{
		private int size;

		/// <summary>
		/// Counts 4-byte units from the frame start to the body; 2 means there is no extended
		/// header.
		/// </summary>
		private int dataOffset;

		private int frameType;

		private int channel;

		/// <summary>
		/// Only the byte-array constructor fills this, so a frame built with the default
		/// constructor encodes with no extended header.
		/// </summary>
		private byte[] extendedHeader;

		private AmqpValue body;

		private byte[] payload;

		private LinkState link;

		private AmqpSession session;

		private AmqpMessage message;

		/// <summary>
		/// No code in this class reads this; it is only stored and returned through GetDecodeOffset
		/// and SetDecodeOffset.
		/// </summary>
		private int decodeOffset;

		public AmqpFrame()
		{
		}

		public AmqpFrame(byte[] data)
		{
			AmqpBuffer buffer = new AmqpBuffer(data);
			// The reads must stay in this order because each one takes the next field: size, data
			// offset, frame type, then channel. The masks keep the values unsigned, so a byte read
			// as -1 becomes 255.
			this.size = buffer.l();
			this.dataOffset = buffer.C() & 255;
			this.frameType = buffer.C() & 255;
			this.channel = buffer.B() & 65535;
			// A data offset below 2 would point inside the fixed 8-byte header, and one past
			// data.Length would read beyond the frame. Example: doff 3 on a 10-byte frame gives 12
			// > 10 and throws 601.
			if (this.dataOffset < 2 || this.dataOffset * 4 > data.Length)
			{
				throw new ProtocolException(601, "Malformed frame; invalid data offset.");
			}
			// The extended header is dataOffset*4 - 8 bytes long, so doff 2 yields an empty array
			// and doff 4 yields 8 bytes.
			this.extendedHeader = buffer.Se(this.dataOffset * 4 - 8);
			// A body is decoded only when buffer.g() is above zero; otherwise body stays null and
			// GetBodySize returns 0.
			if (buffer.g() > 0)
			{
				this.body = this.DecodeBody(buffer);
			}
			// Whatever the body decode left, counted as btk minus btm, becomes the payload.
			this.payload = buffer.Se(buffer.btk - buffer.btm);
		}

		public int GetChannel()
		{
			return this.channel;
		}

		public byte[] GetPayload()
		{
			return this.payload;
		}

		public AmqpValue GetBody()
		{
			return this.body;
		}

		/// <summary>
		/// Returns the body's descriptor number rather than a byte count, e.g. 20 for a transfer
		/// body.
		/// </summary>
		public long GetBodySize()
		{
			if (this.body == null)
			{
				return 0L;
			}
			return this.body.GetDescriptorULong();
		}

		public void SetFrameType(int type)
		{
			this.frameType = type;
		}

		public void SetBody(AmqpValue value)
		{
			this.body = value;
		}

		public void SetChannel(int value)
		{
			this.channel = value;
		}

		public void SetPayload(byte[] value)
		{
			this.payload = value;
		}

		public void SetSession(AmqpSession value)
		{
			this.session = value;
		}

		public void SetLink(LinkState value)
		{
			this.link = value;
		}

		public void SetMessage(AmqpMessage value)
		{
			this.message = value;
		}

		public int GetDecodeOffset()
		{
			return this.decodeOffset;
		}

		public void SetDecodeOffset(int value)
		{
			this.decodeOffset = value;
		}

		public byte[] Encode()
		{
			AmqpBuffer buffer = new AmqpBuffer();
			// The final g(0, btk) call writes into this leading slot only after every part has
			// been appended, so that call must stay last.
			buffer.Sp(0);
			// With no extended header this is (8+0)/4 = 2, and a 12-byte header gives 20/4 = 5.
			// Because of integer division, any header of 1016 bytes or more pushes the value past
			// 255 and throws.
			this.dataOffset = (8 + (this.extendedHeader == null ? 0 : this.extendedHeader.Length)) / 4;
			if (this.dataOffset > 255)
			{
				throw new ProtocolException(601, "Malformed frame; extended header is to large.");
			}
			buffer.i(this.dataOffset);
			buffer.i(this.frameType);
			// The channel is masked to 16 bits, so 65537 is written as 1.
			buffer.Z(this.channel & 65535);
			if (this.extendedHeader != null)
			{
				buffer.C(this.extendedHeader);
			}
			// Parts are appended in fixed order: extended header, encoded body, raw payload. A
			// null part is skipped and the others stay contiguous.
			if (this.body != null)
			{
				buffer.C(this.body.Encode());
			}
			if (this.payload != null)
			{
				buffer.C(this.payload);
			}
			buffer.g(0, (long)buffer.btk);
			return buffer.W();
		}

		/// <summary>
		/// A null return means not enough bytes yet. Callers should retry after more data arrives
		/// rather than treat it as an error.
		/// </summary>
		public static AmqpFrame ReadFrame(ByteBuffer buffer)
		{
			if (buffer.E() < 8)
			{
				return null;
			}
			int length = StringHelper.MV(buffer.g(0, 4), 0, 4);
			// A size below 8 cannot even cover the fixed fields the constructor reads, so it is
			// rejected as malformed.
			if (length < 8)
			{
				throw new ProtocolException(601, "Malformed frame; invalid frame size.");
			}
			// Example: 8 bytes buffered and a declared length of 20 returns null and leaves the
			// buffer for the next call.
			if (buffer.E() < length)
			{
				return null;
			}
			// Only the first length bytes go to the constructor, so a following frame already in
			// the buffer stays there for a later call after K(0, length).
			AmqpFrame frame = new AmqpFrame(buffer.g(0, length));
			buffer.K(0, length);
			return frame;
		}

		/// <summary>
		/// The body is decoded generically first. Its descriptor then picks a subclass, and
		/// CopyFrom moves the decoded content into it, so callers can test the frame body against
		/// the typed classes.
		/// </summary>
		private AmqpValue DecodeBody(AmqpBuffer buffer)
		{
			AmqpValue value = new AmqpValue();
			value.Decode(buffer);
			AmqpValue performative;
			// This reaches the inherited AmqpValue.GetDescriptor because value is typed as
			// AmqpValue. Subclasses such as BeginPerformative hide that name with unrelated
			// getters.
			long descriptor = value.GetDescriptor().GetULong();
			if (descriptor == 16L)
			{
				performative = new OpenPerformative();
			}
			else if (descriptor == 17L)
			{
				performative = new BeginPerformative();
			}
			else if (descriptor == 18L)
			{
				performative = new AttachPerformative();
			}
			else if (descriptor == 19L)
			{
				performative = new FlowPerformative();
			}
			else if (descriptor == 20L)
			{
				performative = new TransferPerformative();
			}
			else if (descriptor == 21L)
			{
				performative = new DispositionPerformative();
			}
			else if (descriptor == 22L)
			{
				performative = new DetachPerformative();
			}
			else if (descriptor == 23L)
			{
				performative = new EndPerformative();
			}
			else if (descriptor == 24L)
			{
				performative = new ClosePerformative();
			}
			else if (descriptor == 64L)
			{
				performative = new SaslMechanisms();
			}
			else if (descriptor == 65L)
			{
				performative = new SaslInit();
			}
			else
			{
				// Descriptors with no typed class here, other than 68, come back as the plain
				// decoded AmqpValue instead of failing.
				if (descriptor != 68L)
				{
					return value;
				}
				performative = new SaslOutcome();
			}
			performative.CopyFrom(value);
			return performative;
		}
	}

	/// <summary>
	/// Getters read list children by index and return a default when the child is absent; setters
	/// write the same indices.
	/// </summary>
	internal sealed class OpenPerformative : AmqpValue
	{
		public long GetMaxFrameSize()
		{
			// Falls back to 4294967295, the largest uint value, when child 2 is absent.
			return this.GetUIntOrDefault(this.GetChild(2), 4294967295L);
		}

		public int GetEncodedSize()
		{
			return this.GetUShortOrDefault(this.GetChild(3), 65535);
		}

		public long GetIdleTimeout()
		{
			return this.GetUIntOrDefault(this.GetChild(4), 0L);
		}

		public Hashtable GetProperties()
		{
			return AmqpValue.ToHashtable(this.GetChild(9));
		}

		public void SetContainerId(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 0);
		}

		public void SetHostname(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 1);
		}

		public void SetMaxFrameSize(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 2);
		}

		/// <summary>
		/// Writes a ushort into child 3, the slot GetEncodedSize reads back with a 65535 default.
		/// </summary>
		public void CreateUByte(int value)
		{
			this.SetChild(AmqpValue.CreateUShort(value), 3);
		}

		/// <summary>
		/// Writes child 4, which GetIdleTimeout reads back with a 0 default.
		/// </summary>
		public void CreateUInt(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 4);
		}

		/// <summary>
		/// Descriptor 16 matches the DecodeBody branch that creates this class, so encoded and
		/// decoded forms agree.
		/// </summary>
		public OpenPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(16L));
			this.SetTypeCode(192);
		}
	}

	/// <summary>
	/// Getters and setters pair by index: child 1 through GetPayload and SetNextOutgoingId, child 2
	/// through IsMap and CreateULong, child 3 through the outgoing-window pair, and child 4 through
	/// GetDescriptor and SetHandleMax.
	/// </summary>
	internal sealed class BeginPerformative : AmqpValue
	{
		public int GetRemoteChannel()
		{
			return this.GetUShortOrDefault(this.GetChild(0), 0);
		}

		public long GetPayload()
		{
			return this.GetUIntOrDefault(this.GetChild(1), 0L);
		}

		public long IsMap()
		{
			return this.GetUIntOrDefault(this.GetChild(2), 0L);
		}

		public long GetOutgoingWindow()
		{
			return this.GetUIntOrDefault(this.GetChild(3), 0L);
		}

		/// <summary>
		/// Hides the inherited GetDescriptor. On a BeginPerformative reference it returns child 4
		/// with a 4294967295 default, while an AmqpValue reference still reaches the base
		/// descriptor.
		/// </summary>
		public long GetDescriptor()
		{
			return this.GetUIntOrDefault(this.GetChild(4), 4294967295L);
		}

		public void SetNextOutgoingId(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}

		/// <summary>
		/// Writes a uint into child 2.
		/// </summary>
		public void CreateULong(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 2);
		}

		public void SetOutgoingWindow(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 3);
		}

		public void SetHandleMax(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 4);
		}

		public BeginPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(17L));
			this.SetTypeCode(192);
		}
	}

	/// <summary>
	/// Several members reuse AmqpValue names with other meanings, and each reads or writes one
	/// child; for example, GetEncodedSize reports whether child 4 is non-null.
	/// </summary>
	internal sealed class AttachPerformative : AmqpValue
	{
		public string FormatCategory()
		{
			return this.GetStringOrDefault(this.GetChild(0), null);
		}

		public long IsArray()
		{
			return this.GetUIntOrDefault(this.GetChild(1), 0L);
		}

		public bool IsList()
		{
			return this.GetBooleanOrDefault(this.GetChild(2), false);
		}

		public int IsMap()
		{
			return this.GetUByteOrDefault(this.GetChild(3));
		}

		public int ChildCount()
		{
			return this.GetUByteOrDefault(this.GetChild(4));
		}

		public long GetTypeCode()
		{
			return this.GetUIntOrDefault(this.GetChild(9), 0L);
		}

		public long GetPayload()
		{
			return this.GetULongOrDefault(this.GetChild(10), 0L);
		}

		/// <summary>
		/// Hides the base descriptor accessor and only reports whether child 3 holds a non-null
		/// value.
		/// </summary>
		public bool GetDescriptor()
		{
			return base.HasNonNullChild(3);
		}

		public bool GetEncodedSize()
		{
			return base.HasNonNullChild(4);
		}

		public bool IsNull()
		{
			return base.HasNonNullChild(5);
		}

		public bool IsBoolean()
		{
			return base.HasNonNullChild(9);
		}

		public bool GetBoolean()
		{
			return base.HasNonNullChild(10);
		}

		public void SetLinkName(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 0);
		}

		public void SetHandle(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}

		public void SetRole(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 2);
		}

		/// <summary>
		/// Hides the base SetTypeCode and writes a ubyte into child 3, which IsMap reads back.
		/// </summary>
		public void SetTypeCode(int value)
		{
			this.SetChild(AmqpValue.CreateUByte(value), 3);
		}

		public void SetRcvSettleMode(int value)
		{
			this.SetChild(AmqpValue.CreateUByte(value), 4);
		}

		public void SetSource(SourcePerformative value)
		{
			this.SetChild(value, 5);
		}

		public void SetTarget(TargetPerformative value)
		{
			this.SetChild(value, 6);
		}

		public void SetInitialDeliveryCount(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 9);
		}

		/// <summary>
		/// Writes a ulong into child 10, which GetPayload reads back.
		/// </summary>
		public void CreateUInt(long value)
		{
			this.SetChild(AmqpValue.CreateULong(value), 10);
		}

		public AttachPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(18L));
			// base is required here, because this.SetTypeCode would resolve to the child-3 setter
			// above.
			base.SetTypeCode(192);
		}
	}

	/// <summary>
	/// Getters read children 0 to 8 as uints or a boolean with defaults. The bool-returning Is/Get
	/// members report whether a given child is non-null.
	/// </summary>
	internal sealed class FlowPerformative : AmqpValue
	{
		public long FormatCategory()
		{
			return this.GetUIntOrDefault(base.GetChild(0), 0L);
		}

		public long IsArray()
		{
			return this.GetUIntOrDefault(base.GetChild(1), 0L);
		}

		public long IsList()
		{
			return this.GetUIntOrDefault(base.GetChild(2), 0L);
		}

		public long IsMap()
		{
			return this.GetUIntOrDefault(base.GetChild(3), 0L);
		}

		public long ChildCount()
		{
			return this.GetUIntOrDefault(base.GetChild(4), 0L);
		}

		public long GetTypeCode()
		{
			return this.GetUIntOrDefault(base.GetChild(5), 0L);
		}

		public long GetPayload()
		{
			return this.GetUIntOrDefault(base.GetChild(6), 0L);
		}

		public long GetDescriptor()
		{
			return this.GetUIntOrDefault(base.GetChild(7), 0L);
		}

		public bool GetEncodedSize()
		{
			return this.GetBooleanOrDefault(base.GetChild(8), false);
		}

		/// <summary>
		/// Tells an absent child 0 from one holding 0, a difference FormatCategory alone cannot
		/// show.
		/// </summary>
		public bool IsNull()
		{
			return base.HasNonNullChild(0);
		}

		public bool IsBoolean()
		{
			return base.HasNonNullChild(2);
		}

		public bool GetBoolean()
		{
			return base.HasNonNullChild(3);
		}

		public bool IsUByte()
		{
			return base.HasNonNullChild(5);
		}

		public bool GetUByte()
		{
			return base.HasNonNullChild(6);
		}

		public bool IsUShort()
		{
			return base.HasNonNullChild(7);
		}

		public void SetNextIncomingId(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 0);
		}

		public void SetIncomingWindow(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}

		public void SetNextOutgoingId(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 2);
		}

		public void SetOutgoingWindow(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 3);
		}

		public void SetHandle(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 4);
		}

		public void SetDeliveryCount(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 5);
		}

		public void SetLinkCredit(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 6);
		}

		/// <summary>
		/// Writes child 8, which GetEncodedSize reads back.
		/// </summary>
		public void SetEcho(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 8);
		}

		public FlowPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(19L));
			base.SetTypeCode(192);
		}
	}

	internal sealed class TransferPerformative : AmqpValue
	{
		public long GetHandle()
		{
			return this.GetUIntOrDefault(this.GetChild(0), 0L);
		}

		public long GetDeliveryId()
		{
			return this.GetUIntOrDefault(this.GetChild(1), 0L);
		}

		public bool IsSettled()
		{
			return this.GetBooleanOrDefault(this.GetChild(4), false);
		}

		public bool IsMore()
		{
			return this.GetBooleanOrDefault(this.GetChild(5), false);
		}

		/// <summary>
		/// Reads child 6, the slot SetTypeCode below writes.
		/// </summary>
		public int GetReceiverSettleMode()
		{
			return this.GetUByteOrDefault(this.GetChild(6));
		}

		public bool IsNull()
		{
			return this.HasNonNullChild(1);
		}

		public void SetHandle(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 0);
		}

		public void SetDeliveryId(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}

		public void SetDeliveryTag(byte[] value)
		{
			this.SetChild(AmqpValue.CreateBinary(value), 2);
		}

		public void SetMessageFormat(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 3);
		}

		public void SetSettled(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 4);
		}

		public void SetMore(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 5);
		}

		/// <summary>
		/// Hides the base SetTypeCode and writes a ubyte into child 6, so the constructor uses
		/// base.SetTypeCode for the value's own type code.
		/// </summary>
		public void SetTypeCode(int value)
		{
			this.SetChild(AmqpValue.CreateUByte(value), 6);
		}

		public void SetAborted(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 9);
		}

		public void SetBatchable(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 10);
		}

		/// <summary>
		/// Every new transfer starts with batchable true and message format 0 already set.
		/// </summary>
		public TransferPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(20L));
			base.SetTypeCode(192);
			this.SetBatchable(true);
			this.SetMessageFormat(0L);
		}
	}

	internal sealed class DispositionPerformative : AmqpValue
	{
		/// <summary>
		/// Hides the base virtual Encode: on a DispositionPerformative reference it returns child 1
		/// as a uint, not bytes. AmqpFrame.Encode calls body.Encode through AmqpValue, so it still
		/// gets encoded bytes.
		/// </summary>
		public long Encode()
		{
			return this.GetUIntOrDefault(this.GetChild(1), 0L);
		}

		/// <summary>
		/// Likewise hides the base Reset and only reads child 2.
		/// </summary>
		public long Reset()
		{
			return this.GetUIntOrDefault(this.GetChild(2), 0L);
		}

		public bool IsSettled()
		{
			return this.GetBooleanOrDefault(this.GetChild(3), false);
		}

		/// <summary>
		/// Returns a new DeliveryOutcome filled from child 4 by CopyFrom; its FormatCategory tells
		/// which outcome it holds.
		/// </summary>
		public DeliveryOutcome GetState()
		{
			DeliveryOutcome outcome = new DeliveryOutcome();
			outcome.CopyFrom(this.GetChild(4));
			return outcome;
		}

		/// <summary>
		/// Reports whether child 2 is present, the slot Reset reads.
		/// </summary>
		public bool HasStateSet()
		{
			return base.HasNonNullChild(2);
		}

		public void SetRole(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 0);
		}

		public void SetFirstDeliveryId(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}

		public void SetSettled(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 3);
		}

		public void SetState(DeliveryOutcome value)
		{
			this.SetChild(value, 4);
		}

		public void SetBatchable(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 5);
		}

		public DispositionPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(21L));
			this.SetTypeCode(192);
			this.SetBatchable(true);
		}
	}

	internal sealed class DetachPerformative : AmqpValue
	{
		public long GetHandle()
		{
			return this.GetUIntOrDefault(this.GetChild(0), 0L);
		}

		/// <summary>
		/// Returns null when child 2 is absent or null; otherwise it returns an AmqpError copy.
		/// </summary>
		public AmqpError GetError()
		{
			return AmqpError.SetDescriptor(this.GetChild(2));
		}

		public void SetHandle(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 0);
		}

		public void SetClosed(bool value)
		{
			this.SetChild(AmqpValue.CreateBoolean(value), 1);
		}

		public DetachPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(22L));
			this.SetTypeCode(192);
		}
	}

	internal sealed class EndPerformative : AmqpValue
	{
		public AmqpError GetError()
		{
			return AmqpError.SetDescriptor(this.GetChild(0));
		}

		public EndPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(23L));
			this.SetTypeCode(192);
		}
	}

	internal sealed class ClosePerformative : AmqpValue
	{
		public void SetError(AmqpError value)
		{
			this.SetChild(value, 0);
		}

		/// <summary>
		/// Returns the error in child 0 as a new AmqpError, or null when there is none. The name
		/// hides the base IsNull.
		/// </summary>
		public AmqpError IsNull()
		{
			return AmqpError.SetDescriptor(this.GetChild(0));
		}

		public ClosePerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(24L));
			this.SetTypeCode(192);
		}
	}

	internal sealed class AmqpError : AmqpValue
	{
		public AmqpError()
		{
			// base.SetDescriptor is needed because the static SetDescriptor below shares its name
			// and parameter list.
			base.SetDescriptor(AmqpValue.CreateULong(29L));
			this.SetTypeCode(192);
		}

		public AmqpError(string condition, string description)
		{
			base.SetDescriptor(AmqpValue.CreateULong(29L));
			this.SetTypeCode(192);
			this.SetCondition(condition);
			this.SetDescription(description);
		}

		public string GetCondition()
		{
			// The condition defaults to null while the description defaults to "", so callers must
			// handle a null condition.
			return this.GetSymbolOrDefault(this.GetChild(0), null);
		}

		public string GetDescription()
		{
			return this.GetStringOrDefault(this.GetChild(1), "");
		}

		public Hashtable IsList()
		{
			return this.GetHashtableOrNull(this.GetChild(2));
		}

		public bool IsArray()
		{
			return this.HasNonNullChild(1);
		}

		public bool HasInfo()
		{
			return this.HasNonNullChild(2);
		}

		public void SetCondition(string value)
		{
			this.SetChild(AmqpValue.CreateSymbol(value), 0);
		}

		public void SetDescription(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 1);
		}

		/// <summary>
		/// Converts a generic value into an AmqpError copy. A null or null-typed value yields null,
		/// so callers can pass GetChild results without checking.
		/// </summary>
		public static AmqpError SetDescriptor(AmqpValue value)
		{
			if (value == null || value.IsNull())
			{
				return null;
			}
			AmqpError error = new AmqpError();
			error.CopyFrom(value);
			return error;
		}
	}

	internal sealed class SourcePerformative : AmqpValue
	{
		public SourcePerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(40L));
			this.SetTypeCode(192);
		}

		public void SetAddress(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 0);
		}

		public void SetDurable(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}

		/// <summary>
		/// Stores the filter map built below in child 7.
		/// </summary>
		public void SetSelectorFilter(string selector)
		{
			this.SetChild(this.CreateSelectorFilter(selector), 7);
		}

		/// <summary>
		/// The map's children alternate key and value: child 0 is the symbol key "selector", and
		/// child 1 is the selector text carrying its own descriptor.
		/// </summary>
		private AmqpValue CreateSelectorFilter(string selector)
		{
			AmqpValue filter = new AmqpValue();
			filter.SetTypeCode(193);
			filter.SetChild(AmqpValue.CreateSymbol("selector"), 0);
			AmqpValue value = AmqpValue.CreateString(selector);
			value.SetDescriptor(AmqpValue.CreateULong(77567109365764L));
			filter.SetChild(value, 1);
			return filter;
		}
	}

	internal sealed class TargetPerformative : AmqpValue
	{
		public TargetPerformative()
		{
			this.SetDescriptor(AmqpValue.CreateULong(41L));
			this.SetTypeCode(192);
		}

		public void SetAddress(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 0);
		}

		public void SetDurable(long value)
		{
			this.SetChild(AmqpValue.CreateUInt(value), 1);
		}
	}

	/// <summary>
	/// Outcome codes 0 to 3 map to descriptors 36 to 39 on encode, and FormatCategory maps them
	/// back, so a value encoded with code 2 reads back as 2. Descriptor 35 reads as 4 but has no
	/// encode branch.
	/// </summary>
	internal sealed class DeliveryOutcome : AmqpValue
	{
		private bool deliveryFailed;

		private bool undeliverableHere;

		private int outcomeCode;

		private bool inReceiveHandler;

		/// <summary>
		/// The reject and modified fields are only staged here; Encode turns them into children.
		/// </summary>
		private string rejectCondition = "";

		private string rejectDescription = "";

		private string modifiedAnnotations = "";

		public int FormatCategory()
		{
			switch ((int)this.GetDescriptorULong())
			{
			case 36:
				return 0;
			case 37:
				return 1;
			case 38:
				return 2;
			case 39:
				return 3;
			case 35:
				return 4;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Sets the descriptor, type code and children from outcomeCode just before calling the
		/// base encoder, so staged fields take effect only at encode time. An outcomeCode outside 0
		/// to 3 leaves the existing descriptor and children as they are.
		/// </summary>
		public override byte[] Encode()
		{
			switch (this.outcomeCode)
			{
			case 0:
				this.SetDescriptor(AmqpValue.CreateULong(36L));
				base.SetTypeCode(69);
				break;
			case 1:
				this.SetDescriptor(AmqpValue.CreateULong(37L));
				base.SetTypeCode(192);
				// A reject (code 1) wraps the staged condition and description in a new AmqpError
				// as child 0.
				this.SetChild(new AmqpError(this.rejectCondition, this.rejectDescription), 0);
				break;
			case 2:
				this.SetDescriptor(AmqpValue.CreateULong(38L));
				base.SetTypeCode(69);
				break;
			case 3:
				this.SetDescriptor(AmqpValue.CreateULong(39L));
				base.SetTypeCode(192);
				this.SetChild(AmqpValue.CreateBoolean(this.deliveryFailed), 0);
				this.SetChild(AmqpValue.CreateBoolean(this.undeliverableHere), 1);
				// When StringHelper.ia holds for the annotation text, child 2 is left unset.
				// Otherwise the text must parse to a JSON map, or error 202 is thrown before any
				// bytes are produced.
				if (!StringHelper.ia(this.modifiedAnnotations))
				{
					AmqpValue annotations = new AmqpValue();
					annotations.FromJson(this.modifiedAnnotations);
					if (annotations.IsMap())
					{
						this.SetChild(annotations, 2);
					}
					else
					{
						throw new ProtocolException(202, "Invalid JSON supplied for modified message annotations.");
					}
				}
				break;
			}
			return base.Encode();
		}

		/// <summary>
		/// Clears every staged field, including inReceiveHandler, so a reused outcome rejects the
		/// guarded setters until SetInReceiveHandler(true) is called again.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.rejectCondition = "";
			this.rejectDescription = "";
			this.deliveryFailed = false;
			this.undeliverableHere = false;
			this.modifiedAnnotations = "";
			this.outcomeCode = 0;
			this.inReceiveHandler = false;
		}

		public void SetRejectCondition(string value)
		{
			this.EnsureInReceiveHandler("RejectErrorCondition");
			this.rejectCondition = value;
		}

		public void SetRejectDescription(string value)
		{
			this.EnsureInReceiveHandler("RejectErrorDescription");
			this.rejectDescription = value;
		}

		public void SetDeliveryFailed(bool value)
		{
			this.EnsureInReceiveHandler("ModifiedDeliveryFailed");
			this.deliveryFailed = value;
		}

		public void SetUndeliverableHere(bool value)
		{
			this.EnsureInReceiveHandler("ModifiedUndeliverableHere");
			this.undeliverableHere = value;
		}

		public void SetModifiedAnnotations(string value)
		{
			this.EnsureInReceiveHandler("ModifiedMessageAnnotations");
			this.modifiedAnnotations = value;
		}

		/// <summary>
		/// Unlike the other setters, the outcome code can be set at any time.
		/// </summary>
		public void SetOutcomeCode(int value)
		{
			this.outcomeCode = value;
		}

		/// <summary>
		/// Returns the reject condition only for category 1; any other outcome or a missing error
		/// yields "". A present error without a condition yields null.
		/// </summary>
		public string IsArray()
		{
			if (this.FormatCategory() != 1)
			{
				return "";
			}
			AmqpError error = AmqpError.SetDescriptor(this.GetChild(0));
			if (error == null)
			{
				return "";
			}
			return error.GetCondition();
		}

		public string IsList()
		{
			if (this.FormatCategory() != 1)
			{
				return "";
			}
			AmqpError error = AmqpError.SetDescriptor(this.GetChild(0));
			if (error == null)
			{
				return "";
			}
			return error.GetDescription();
		}

		public bool IsMap()
		{
			if (this.FormatCategory() != 3)
			{
				return false;
			}
			// An absent or null child 0 is reported as false.
			return this.GetBooleanOrDefault(this.GetChild(0), false);
		}

		/// <summary>
		/// Reports child 1 only for a modified outcome (category 3); other outcomes return false.
		/// </summary>
		public bool ChildCount()
		{
			if (this.FormatCategory() != 3)
			{
				return false;
			}
			return this.GetBooleanOrDefault(this.GetChild(1), false);
		}

		/// <summary>
		/// Renders child 2 as JSON only for a modified outcome, passing simplified to ToJson.
		/// Missing or null annotations give "".
		/// </summary>
		public string GetModifiedAnnotations(bool simplified)
		{
			if (this.FormatCategory() != 3)
			{
				return "";
			}
			AmqpValue annotations = this.GetChild(2);
			if (annotations == null || annotations.IsNull())
			{
				return "";
			}
			return annotations.ToJson(simplified);
		}

		public void SetInReceiveHandler(bool value)
		{
			this.inReceiveHandler = value;
		}

		/// <summary>
		/// Every reject or modified setter passes through here, so each fails with error 606 unless
		/// SetInReceiveHandler(true) came first. The message names the property being set.
		/// </summary>
		private void EnsureInReceiveHandler(string propertyName)
		{
			if (!this.inReceiveHandler)
			{
				throw new ProtocolException(606, propertyName + " cannot be set outside of the MessageIn event handler.");
			}
		}
	}

	internal sealed class SaslMechanisms : AmqpValue
	{
		/// <summary>
		/// Returns child 0 as a string array; this class is created only by DecodeBody for
		/// descriptor 64.
		/// </summary>
		public string[] FormatCategory()
		{
			return this.GetStringArrayOrNull(this.GetChild(0));
		}
	}

	internal sealed class SaslInit : AmqpValue
	{
		public SaslInit()
		{
			this.SetDescriptor(AmqpValue.CreateULong(65L));
			this.SetTypeCode(192);
		}

		public void SetMechanism(string value)
		{
			this.SetChild(AmqpValue.CreateSymbol(value), 0);
		}

		public void SetInitResponse(byte[] value)
		{
			this.SetChild(AmqpValue.CreateBinary(value), 1);
		}

		public void SetHostname(string value)
		{
			this.SetChild(AmqpValue.CreateString(value), 2);
		}
	}

	internal sealed class SaslOutcome : AmqpValue
	{
		/// <summary>
		/// Only codes 0 to 4 are accepted; for example, 5 throws error 600 instead of being
		/// returned.
		/// </summary>
		public int GetSaslCode()
		{
			int code = this.GetUByteOrDefault(this.GetChild(0));
			if (code >= 0 && code <= 4)
			{
				return code;
			}
			throw new ProtocolException(600, "Invalid SASL Code.");
		}
	}

	internal sealed class MessageHeader : AmqpValue
	{
		public MessageHeader()
		{
			this.SetDescriptor(AmqpValue.CreateULong(112L));
			this.SetTypeCode(192);
		}
	}

	internal sealed class MessageProperties : AmqpValue
	{
		public MessageProperties()
		{
			this.SetDescriptor(AmqpValue.CreateULong(115L));
			this.SetTypeCode(192);
		}

		/// <summary>
		/// An absent or type-64 child gives "", and type codes 161 and 177 return the raw string.
		/// Any other type is rendered as JSON with simplified passed to ToJson.
		/// </summary>
		public string GetMessageId(bool simplified)
		{
			AmqpValue value = this.GetChild(0);
			if (value == null || value.GetTypeCode() == 64)
			{
				return "";
			}
			if (value.GetTypeCode() == 161 || value.GetTypeCode() == 177)
			{
				return value.GetString();
			}
			return value.ToJson(simplified);
		}

		public string GetContentType()
		{
			return this.GetSymbolOrDefault(this.GetChild(6), "");
		}

		public string GetContentEncoding()
		{
			return this.GetSymbolOrDefault(this.GetChild(7), "");
		}

		public void SetMessageId(string value)
		{
			// When StringHelper.ia(value) holds, the slot is set to null instead of to a string.
			this.SetChild((StringHelper.ia(value) ? null : AmqpValue.CreateString(value)), 0);
		}

		public void SetContentType(string value)
		{
			this.SetChild((StringHelper.ia(value) ? null : AmqpValue.CreateSymbol(value)), 6);
		}

		public void SetContentEncoding(string value)
		{
			this.SetChild((StringHelper.ia(value) ? null : AmqpValue.CreateSymbol(value)), 7);
		}
	}

	internal sealed class MessageAnnotations : AmqpValue
	{
		public MessageAnnotations()
		{
			this.SetDescriptor(AmqpValue.CreateULong(116L));
			this.SetTypeCode(193);
		}

		/// <summary>
		/// Encodes once only to measure the value. It then picks type code 193 for at most 255
		/// bytes or 209 for longer, e.g. 300 bytes gives 209, and encodes again for real.
		/// </summary>
		public override byte[] Encode()
		{
			byte[] encoded = this.EncodeValue();
			this.SetTypeCode(encoded.Length <= 255 ? 193 : 209);
			return base.Encode();
		}
	}

	/// <summary>
	/// The blockFlags bits are: 1 for no link credit, 2 for a used-up session window, 4 set by
	/// reason 2 and cleared by reason 3, and 8 for a message in flight.
	/// </summary>
	internal sealed class LinkState : AmqpObject
	{
		private bool drainRequested;

		private int settleMode;

		private AmqpMessage currentMessage;

		private AmqpSession session;

		private int blockFlags;

		private int pendingCount;

		private long batchSize = 1024L;

		private long windowSize;

		/// <summary>
		/// The constructor calls Reset, which overwrites these initializers at once; Reset values
		/// such as credit 1024 and window 256 are the real starting state.
		/// </summary>
		private long linkHandle = -1L;

		private long linkCredit = -1L;

		private long deliveryCount = -1L;

		private long unsettledLimit = -1L;

		private long unsettledCount = -1L;

		private int rawIndex = -1;

		private int state = -1;

		private int pendingTransfers = -1;

		private int inflightLimit = -1;

		private string linkName = "";

		private long maxMessageSize = -1L;

		private string sourceAddress = "";

		private string targetAddress = "";

		private int errorCode = -1;

		private long deliveredBytes = -1L;

		public LinkState()
		{
			this.Reset();
		}

		public long GetLinkCredit()
		{
			return this.linkCredit;
		}

		public long GetDeliveryCount()
		{
			return this.deliveryCount;
		}

		public long GetUnsettledLimit()
		{
			return this.unsettledLimit;
		}

		public long GetUnsettledCount()
		{
			return this.unsettledCount;
		}

		public int GetState()
		{
			return this.state;
		}

		public int GetInflightLimit()
		{
			return this.inflightLimit;
		}

		public int GetPendingTransfers()
		{
			return this.pendingTransfers;
		}

		public string GetLinkName()
		{
			return this.linkName;
		}

		public long GetMaxMessageSize()
		{
			return this.maxMessageSize;
		}

		public string GetSourceAddress()
		{
			return this.sourceAddress;
		}

		public string GetTargetAddress()
		{
			return this.targetAddress;
		}

		public int GetErrorCode()
		{
			return this.errorCode;
		}

		public long GetDeliveredBytes()
		{
			return this.deliveredBytes;
		}

		public bool IsDrainRequested()
		{
			return this.drainRequested;
		}

		public bool IsUnblocked()
		{
			return this.blockFlags == 0;
		}

		public long GetBatchSize()
		{
			return this.batchSize;
		}

		public long GetWindowSize()
		{
			return this.windowSize;
		}

		public int GetSettleMode()
		{
			return this.settleMode;
		}

		public AmqpMessage GetCurrentMessage()
		{
			return this.currentMessage;
		}

		public AmqpSession GetSession()
		{
			return this.session;
		}

		public int GetPendingCount()
		{
			return this.pendingCount;
		}

		public void SetLinkHandle(long value)
		{
			this.linkHandle = value;
		}

		public void SetLinkCredit(long value)
		{
			this.linkCredit = value;
		}

		public void SetDeliveryCount(long value)
		{
			this.deliveryCount = value;
		}

		public void SetUnsettledLimit(long value)
		{
			this.unsettledLimit = value;
		}

		public void SetUnsettledCount(long value)
		{
			this.unsettledCount = value;
		}

		public void SetRawIndex(int value)
		{
			this.rawIndex = value;
		}

		public void SetState(int value)
		{
			this.state = value;
		}

		public void SetInflightLimit(int value)
		{
			this.inflightLimit = value;
		}

		public void SetPendingTransfers(int value)
		{
			this.pendingTransfers = value;
		}

		public void SetLinkName(string value)
		{
			this.linkName = value;
		}

		public void SetMaxMessageSize(long value)
		{
			this.maxMessageSize = value;
		}

		public void SetSourceAddress(string value)
		{
			this.sourceAddress = value;
		}

		public void SetTargetAddress(string value)
		{
			this.targetAddress = value;
		}

		public void SetErrorCode(int value)
		{
			this.errorCode = value;
		}

		public void SetDrainRequested(bool value)
		{
			this.drainRequested = value;
		}

		public void SetWindowSize(long value)
		{
			this.windowSize = value;
		}

		public void SetSettleMode(int value)
		{
			this.settleMode = value;
		}

		public void SetCurrentMessage(AmqpMessage value)
		{
			this.currentMessage = value;
		}

		public void SetSession(AmqpSession value)
		{
			this.session = value;
		}

		public void SetPendingCount(int value)
		{
			this.pendingCount = value;
		}

		public bool IsMessageInFlight()
		{
			return (this.blockFlags & 8) == 8;
		}

		/// <summary>
		/// Each delivery uses one credit, and bit 1 is recomputed here, so credit dropping from 1
		/// to 0 blocks the link. AdvanceCountOnly skips that step, leaving the flag stale until
		/// UpdateBlockFlag(0) runs.
		/// </summary>
		public void AdvanceDelivery()
		{
			this.deliveryCount += 1L;
			this.linkCredit -= 1L;
			this.UpdateBlockFlag(0);
		}

		public void AdvanceCountOnly()
		{
			this.deliveryCount += 1L;
			this.linkCredit -= 1L;
		}

		/// <summary>
		/// Sets or clears one cause of blocking per call. It returns true only when the link moves
		/// from blocked to unblocked, so callers can resume on that edge. Example: with flags 1 and
		/// credit now 5, reason 0 clears bit 1 and returns true, and a repeat call returns false.
		/// While state is 1, nothing changes.
		/// </summary>
		public bool UpdateBlockFlag(int reason)
		{
			if (this.state == 1)
			{
				return false;
			}
			bool wasUnblocked = this.IsUnblocked();
			if (reason == 0)
			{
				if (this.linkCredit <= 0L)
				{
					this.blockFlags |= 1;
				}
				else
				{
					this.blockFlags &= -2;
				}
			}
			else if (reason == 1)
			{
				// Queries session.H(), so reason 1 on a link whose session is null throws a
				// NullReferenceException.
				if (this.session.H() <= 0L)
				{
					this.blockFlags |= 2;
				}
				else
				{
					this.blockFlags &= -3;
				}
			}
			else if (reason == 2)
			{
				this.blockFlags |= 4;
			}
			else if (reason == 3)
			{
				this.blockFlags &= -5;
			}
			else if (reason == 4)
			{
				this.blockFlags |= 8;
			}
			else if (reason == 5)
			{
				this.blockFlags &= -9;
			}
			return this.IsUnblocked() && !wasUnblocked;
		}

		/// <summary>
		/// Copies counters, names and settings; session, currentMessage, blockFlags and
		/// pendingCount are not copied, so the target keeps its own.
		/// </summary>
		public void CopyFrom(LinkState other)
		{
			this.linkHandle = other.linkHandle;
			this.linkCredit = other.linkCredit;
			this.deliveryCount = other.deliveryCount;
			this.unsettledLimit = other.unsettledLimit;
			this.unsettledCount = other.unsettledCount;
			this.rawIndex = other.rawIndex;
			this.state = other.state;
			this.pendingTransfers = other.pendingTransfers;
			this.inflightLimit = other.inflightLimit;
			this.linkName = other.linkName;
			this.maxMessageSize = other.maxMessageSize;
			this.sourceAddress = other.sourceAddress;
			this.targetAddress = other.targetAddress;
			this.errorCode = other.errorCode;
			this.deliveredBytes = other.deliveredBytes;
			this.drainRequested = other.drainRequested;
			this.batchSize = other.linkCredit;
			this.windowSize = other.windowSize;
			this.settleMode = other.settleMode;
		}

		public void Reset()
		{
			this.linkHandle = -1L;
			this.linkCredit = 1024L;
			this.deliveryCount = 0L;
			this.unsettledLimit = -1L;
			this.unsettledCount = -1L;
			this.rawIndex = -1;
			this.state = 0;
			this.pendingTransfers = 0;
			this.inflightLimit = 2;
			this.linkName = "";
			this.maxMessageSize = 1073741824L;
			this.sourceAddress = "";
			this.targetAddress = "";
			this.errorCode = -1;
			this.deliveredBytes = 0L;
			this.drainRequested = false;
			this.session = null;
			this.currentMessage = null;
			this.blockFlags = 0;
			this.pendingCount = 0;
			this.batchSize = 1024L;
			this.windowSize = 256L;
			this.settleMode = 0;
		}

		/// <summary>
		/// Appends one sentence per set bit among 2, 1 and 8, in that order; bit 4 adds no text.
		/// Bit 2 reads session.C(), so the session must be set whenever that bit is on.
		/// </summary>
		public string BuildBlockedMessage()
		{
			string message = "Operation would block.";
			if ((this.blockFlags & 2) == 2)
			{
				message = message + " The outgoing window for session '" + this.session.C() + "' has been consumed.";
			}
			if ((this.blockFlags & 1) == 1)
			{
				message = message + " All credit for link '" + this.linkName + "' has been consumed.";
			}
			if ((this.blockFlags & 8) == 8)
			{
				message = message + " A message is already being sent (or has not yet been settled) on link '" + this.linkName + "'.";
			}
			return message;
		}
	}

	internal sealed class AmqpMessage : AmqpObject
	{
		private ObjectList2 frames = new ObjectList2();

		/// <summary>
		/// A direction of 1 marks an outgoing message and 2 an incoming one, and either makes
		/// EnsureEditable throw error 605, whatever this flag says.
		/// </summary>
		private bool editable = true;

		private string identifier;

		private byte[] encodedBytes;

		private int readOffset;

		private AmqpConnection connection;

		private AmqpSession session;

		private LinkState link;

		private int deliveryMode;

		private MessageHeader header;

		private AmqpValue deliveryAnnotations;

		private AmqpValue messageAnnotations;

		private MessageProperties properties;

		private MessageAnnotations applicationProperties;

		private AmqpValue body;

		private AmqpValue footer;

		private bool disposed;

		private long sequenceNumber;

		private int bodyKind;

		private int direction;

		public string GetContentEncoding()
		{
			if (this.properties != null)
			{
				return this.properties.GetContentEncoding();
			}
			return "";
		}

		public string GetContentType()
		{
			if (this.properties != null)
			{
				return this.properties.GetContentType();
			}
			return "";
		}

		public string GetMessageIdText()
		{
			if (this.properties != null)
			{
				// IsConnectionClosed supplies the simplified flag: it is true when there is no
				// connection or the connection asks for simplified JSON.
				return this.properties.GetMessageId(this.IsConnectionClosed());
			}
			return "";
		}

		public bool IsEditable()
		{
			return this.editable;
		}

		public void SetMessageIdValue(string value)
		{
			this.EnsureEditable();
			if (this.properties == null)
			{
				// The properties section is created on first use, so a message gains one only when
				// an id is set.
				this.properties = new MessageProperties();
			}
			this.properties.SetMessageId(value);
		}

		public void SetEditable(bool value)
		{
			this.editable = value;
		}

		public void SetDirection(int value)
		{
			this.direction = value;
		}

		public int GetBodyKind()
		{
			return this.bodyKind;
		}

		public AmqpMessage()
		{
			this.Reset();
		}

		public AmqpSession GetSession()
		{
			return this.session;
		}

		public LinkState GetLink()
		{
			return this.link;
		}

		public void SetConnection(AmqpConnection value)
		{
			this.connection = value;
		}

		public void SetSession(AmqpSession value)
		{
			this.session = value;
		}

		public void SetLink(LinkState value)
		{
			this.link = value;
		}

		public void SetDeliveryMode(int value)
		{
			this.deliveryMode = value;
		}

		public AmqpFrame GetFrame(int index)
		{
			return (AmqpFrame)this.frames[index];
		}

		public void AddFrame(AmqpFrame frame)
		{
			this.frames.Add(frame);
		}

		public int GetFrameCount()
		{
			return this.frames.Count;
		}

		public void SetDisposed(bool value)
		{
			this.disposed = value;
		}

		public bool IsDisposed()
		{
			return this.disposed;
		}

		public long GetSequenceNumber()
		{
			return this.sequenceNumber;
		}

		public void SetSequenceNumber(long value)
		{
			this.sequenceNumber = value;
		}

		public bool IsConnectionClosed()
		{
			return this.connection == null || this.connection.GetSimplifiedJsonFormat();
		}

		/// <summary>
		/// Header, properties, application properties and body become new objects, but the frames
		/// list, connection, session and link are shared references. Delivery and message
		/// annotations, footer, cached bytes, read offset and direction are not copied.
		/// </summary>
		public void CopyFrom(AmqpMessage other)
		{
			this.identifier = other.identifier;
			if (other.header != null)
			{
				this.header = new MessageHeader();
				this.header.CopyFrom(other.header);
			}
			if (other.properties != null)
			{
				this.properties = new MessageProperties();
				this.properties.CopyFrom(other.properties);
			}
			if (other.applicationProperties != null)
			{
				this.applicationProperties = new MessageAnnotations();
				this.applicationProperties.CopyFrom(other.applicationProperties);
			}
			if (other.body != null)
			{
				this.body = other.body.Clone();
			}
			this.editable = other.editable;
			this.connection = other.connection;
			this.session = other.session;
			this.link = other.link;
			this.deliveryMode = other.deliveryMode;
			this.frames = other.frames;
			this.disposed = other.disposed;
			this.sequenceNumber = other.sequenceNumber;
			this.bodyKind = other.bodyKind;
			this.editable = other.editable;
		}

		public void Reset()
		{
			this.header = null;
			this.deliveryAnnotations = null;
			this.messageAnnotations = null;
			this.properties = null;
			this.applicationProperties = null;
			this.body = null;
			this.footer = null;
			this.identifier = "";
			this.encodedBytes = null;
			this.readOffset = 0;
			this.session = null;
			this.link = null;
			this.deliveryMode = 0;
			// A fresh list is created instead of clearing the old one, so a copy that shares the
			// old list through CopyFrom keeps its frames.
			this.frames = new ObjectList2();
			this.disposed = false;
			this.sequenceNumber = 0L;
			this.bodyKind = 0;
			this.editable = true;
			this.direction = 0;
			this.connection = null;
		}

		/// <summary>
		/// Writes header, properties, application properties and body, in that order; delivery
		/// annotations, message annotations and footer are not written.
		/// </summary>
		private byte[] BuildEncodedBytes()
		{
			AmqpBuffer buffer = new AmqpBuffer();
			if (this.header != null)
			{
				buffer.C(this.header.Encode());
			}
			if (this.properties != null)
			{
				// For any body kind other than 16, content type and encoding are cleared on the
				// properties object itself, so they stay cleared after encoding.
				if (this.bodyKind != 16)
				{
					this.properties.SetContentType(null);
					this.properties.SetContentEncoding(null);
				}
				buffer.C(this.properties.Encode());
			}
			if (this.applicationProperties != null)
			{
				buffer.C(this.applicationProperties.Encode());
			}
			if (this.body != null)
			{
				buffer.C(this.body.Encode());
			}
			return buffer.W();
		}

		public int GetReadOffset()
		{
			return this.readOffset;
		}

		public byte[] GetEncodedBytes()
		{
			// The bytes are built once and cached, so section changes made after the first call do
			// not reach them until Reset clears the cache.
			if (this.encodedBytes == null)
			{
				this.encodedBytes = this.BuildEncodedBytes();
			}
			return this.encodedBytes;
		}

		public long GetEncodedLength()
		{
			return (long)this.GetEncodedBytes().Length;
		}

		public long GetRemainingBytes()
		{
			return this.GetEncodedLength() - (long)this.readOffset;
		}

		/// <summary>
		/// Hands out the encoded bytes in chunks of at most maxCount and returns -1 once they are
		/// used up. Example: 10 bytes read with maxCount 4 give 4, 4, 2, then -1.
		/// </summary>
		public int ReadInto(byte[] buffer, int maxCount)
		{
			// GetRemainingBytes goes through GetEncodedBytes, so encodedBytes exists before the
			// copy below reads it.
			if (this.GetRemainingBytes() <= 0L)
			{
				return -1;
			}
			int count = (int)((this.GetRemainingBytes() <= (long)maxCount) ? this.GetRemainingBytes() : ((long)maxCount));
			Clock2.A(this.encodedBytes, this.readOffset, buffer, 0, count);
			this.readOffset += count;
			return count;
		}

		/// <summary>
		/// Joins every frame's payload in stored order, so a message split across several frames
		/// decodes as one stream. It then reads sections while buffer.g() stays above 0.
		/// </summary>
		public void DecodeSections()
		{
			AmqpBuffer buffer = new AmqpBuffer();
			for (int i = 0; i < this.GetFrameCount(); i++)
			{
				buffer.C(this.GetFrame(i).GetPayload());
			}
			buffer.K();
			while (buffer.g() > 0)
			{
				AmqpValue section = new AmqpValue();
				section.Decode(buffer);
				long descriptor = section.GetDescriptor().GetULong();
				if (descriptor == 112L)
				{
					this.header = new MessageHeader();
					this.header.CopyFrom(section);
				}
				else if (descriptor == 113L)
				{
					this.deliveryAnnotations = section;
				}
				else if (descriptor == 114L)
				{
					this.messageAnnotations = section;
				}
				else if (descriptor == 115L)
				{
					this.properties = new MessageProperties();
					this.properties.CopyFrom(section);
				}
				else if (descriptor == 116L)
				{
					this.applicationProperties = new MessageAnnotations();
					this.applicationProperties.CopyFrom(section);
				}
				else if (descriptor == 119L || descriptor == 117L || descriptor == 118L)
				{
					this.body = section;
					this.bodyKind = this.ClassifyBody(section);
				}
				else
				{
					// Any descriptor outside 112 to 120 stops decoding with error 601, and
					// sections already read stay set.
					if (descriptor != 120L)
					{
						throw new ProtocolException(601, "Malformed data.");
					}
					this.footer = section;
				}
			}
		}

		/// <summary>
		/// Children alternate key and value, so result[i] holds a key and result[i+1] its value as
		/// text; a null value shows as "(null)". With no application properties, an empty array is
		/// returned.
		/// </summary>
		public string[] GetApplicationPropertyStrings()
		{
			if (this.applicationProperties == null)
			{
				return new string[0];
			}
			string[] result = new string[this.applicationProperties.ChildCount()];
			for (int i = 0; i < this.applicationProperties.ChildCount(); i += 2)
			{
				result[i] = this.applicationProperties.GetChild(i).GetString();
				AmqpValue value = this.applicationProperties.GetChild(i + 1);
				if (value.IsNull())
				{
					result[i + 1] = "(null)";
				}
				else if (value.IsBoolean())
				{
					result[i + 1] = (value.GetBoolean().ToString() ?? "");
				}
				else if (value.IsUByte())
				{
					result[i + 1] = "" + value.GetUByte();
				}
				else if (value.IsUShort())
				{
					result[i + 1] = "" + value.GetUShort();
				}
				else if (value.IsUInt())
				{
					result[i + 1] = "" + value.GetUInt();
				}
				else if (value.IsULong())
				{
					result[i + 1] = "" + value.GetULong();
				}
				else if (value.IsByte())
				{
					result[i + 1] = "" + value.GetByte();
				}
				else if (value.IsShort())
				{
					result[i + 1] = "" + value.GetShort();
				}
				else if (value.IsInt())
				{
					result[i + 1] = "" + value.GetInt();
				}
				else if (value.IsLong())
				{
					result[i + 1] = "" + value.GetLong();
				}
				else if (value.IsTimestamp())
				{
					result[i + 1] = "" + value.GetTimestamp();
				}
				else
				{
					// Other types are read as strings. If that throws ProtocolException, the
					// exception's l() text is stored instead, so one bad value does not stop the
					// listing.
					try
					{
						result[i + 1] = this.applicationProperties.GetChild(i + 1).GetString();
					}
					catch (ProtocolException ex)
					{
						result[i + 1] = ex.l();
					}
				}
			}
			return result;
		}

		private void EnsureEditable()
		{
			if (this.direction == 1)
			{
				throw new ProtocolException(605, "Outgoing messages cannot be edited.");
			}
			if (this.direction == 2)
			{
				throw new ProtocolException(605, "Incoming messages cannot be edited.");
			}
		}

		/// <summary>
		/// Maps each wire type code to a body kind from 0 to 19. Several codes can share a kind,
		/// and unknown codes fall to 19. Kind 16 (codes 160 and 176) is the one for which
		/// BuildEncodedBytes keeps content type and encoding.
		/// </summary>
		private int ClassifyBody(AmqpValue value)
		{
			switch (value.GetTypeCode())
			{
			case 64:
				return 0;
			case 65:
			case 66:
			case 86:
				return 1;
			case 80:
				return 2;
			case 96:
				return 3;
			case 67:
			case 82:
			case 112:
				return 4;
			case 68:
			case 83:
			case 128:
				return 5;
			case 81:
				return 6;
			case 97:
				return 7;
			case 84:
			case 113:
				return 8;
			case 85:
			case 129:
				return 9;
			case 114:
				return 10;
			case 130:
				return 11;
			case 116:
			case 132:
			case 148:
				return 12;
			case 115:
				return 13;
			case 152:
				return 15;
			case 131:
				return 14;
			case 160:
			case 176:
				return 16;
			case 163:
			case 179:
				return 18;
			case 161:
			case 177:
				return 17;
			default:
				return 19;
			}
		}
	}
}
