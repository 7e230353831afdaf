/*
 * Encodes and decodes QUIC frames and packets, and tracks the connection's flow control,
 * congestion control and RTT state. Each Frame subclass writes a leading type value and then its
 * fields in WriteTo, and reads back only the fields that follow that value in ReadFrom.
 * Packet.ParsePacket picks a packet subclass from the first byte. That subclass's ParseBody reads
 * the header, removes header protection, rebuilds the full packet number and decrypts the payload
 * into frames. WriteBody runs the same steps in reverse order. FlowController,
 * CongestionController and RttEstimator keep send and receive accounting, and both controllers
 * take their RTT figures from the estimator the connection supplies.
 */
using System;

namespace ODataProvider {
    /// <summary>
    /// ReadFrom fills only MaxData. It does not read the leading 16 that WriteTo emits before it.
    /// </summary>
    internal sealed class MaxDataFrame : Frame {
        public long MaxData;

        /// <summary>
        /// Both constructors set J to 16, the same value WriteTo writes first. The parameterless
        /// one leaves MaxData at 0 for ReadFrom to fill.
        /// </summary>
        public MaxDataFrame() {
            J = 16;
        }

        public MaxDataFrame(long maxData) {
            J = 16;
            MaxData = maxData;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            MaxData = buffer.S();
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(16);
            buffer.t(MaxData);
        }

        public override string ToString() {
            return "MAX_DATA: (MaxData: " + MaxData + ")";
        }
    }

    /// <summary>
    /// The per-stream counterpart of MaxDataFrame: StreamId, then MaxStreamData, after a leading 17
    /// on write.
    /// </summary>
    internal sealed class MaxStreamDataFrame : Frame {
        public long StreamId;
        public long MaxStreamData;

        public MaxStreamDataFrame() {
            J = 17;
        }

        public MaxStreamDataFrame(long streamId, long maxStreamData) {
            J = 17;
            StreamId = streamId;
            MaxStreamData = maxStreamData;
        }

        /// <summary>
        /// The read order must match the write order in WriteTo. Swapping the two reads would put
        /// the limit into StreamId.
        /// </summary>
        public override void ReadFrom(PacketBuffer buffer) {
            StreamId = buffer.S();
            MaxStreamData = buffer.S();
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(17);
            buffer.t(StreamId);
            buffer.t(MaxStreamData);
        }

        public override string ToString() {
            return "MAX_STREAM_DATA: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")";
        }
    }

    /// <summary>
    /// Unlike its neighbours, this class has no constructor that takes a value, so MaxStreams is
    /// set directly after construction.
    /// </summary>
    internal sealed class MaxStreamsFrame : Frame {
        public long MaxStreams;

        public MaxStreamsFrame() {
            J = 18;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            MaxStreams = buffer.S();
        }

        /// <summary>
        /// Writes J rather than a literal, so the leading value follows whatever J holds (18 after
        /// the constructor).
        /// </summary>
        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(J);
            buffer.t(MaxStreams);
        }

        public override string ToString() {
            return "MAX_STREAMS: (MaxStreams: " + MaxStreams + ")";
        }
    }

    /// <summary>
    /// Same single-field layout as MaxDataFrame under the value 20.
    /// </summary>
    internal sealed class DataBlockedFrame : Frame {
        public long MaximumData;

        public DataBlockedFrame() {
            J = 20;
        }

        public DataBlockedFrame(long maximumData) {
            J = 20;
            MaximumData = maximumData;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            MaximumData = buffer.S();
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(20);
            buffer.t(MaximumData);
        }

        public override string ToString() {
            return "DATA_BLOCKED: (Maximum Data: " + MaximumData + ")";
        }
    }

    /// <summary>
    /// Same two-field layout and order as MaxStreamDataFrame under the value 21.
    /// </summary>
    internal sealed class StreamDataBlockedFrame : Frame {
        public long StreamId;
        public long MaxStreamData;

        public StreamDataBlockedFrame() {
            J = 21;
        }

        public StreamDataBlockedFrame(long streamId, long maxStreamData) {
            J = 21;
            StreamId = streamId;
            MaxStreamData = maxStreamData;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            StreamId = buffer.S();
            MaxStreamData = buffer.S();
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(21);
            buffer.t(StreamId);
            buffer.t(MaxStreamData);
        }

        public override string ToString() {
            return "STREAM_DATA_BLOCKED: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")";
        }
    }

    internal sealed class StreamsBlockedFrame : Frame {
        public long MaxStreams;

        public StreamsBlockedFrame() {
            J = 22;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            MaxStreams = buffer.S();
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(22);
            buffer.t(MaxStreams);
        }

        public override string ToString() {
            // Bidirectional is computed from J == 22, so it reads True while J keeps the value the
            // constructor set.
            return "STREAMS_BLOCKED: (MaxStreams: " + MaxStreams + ", Bidirectional: " + (J == 22).ToString() + ")";
        }
    }

    internal sealed class NewConnectionIdFrame : Frame {
        public long SequenceNumber;
        public long RetirePriorTo;
        public byte[] ConnectionId;
        public byte[] StatelessResetToken;

        public NewConnectionIdFrame() {
            J = 24;
        }

        /// <summary>
        /// The connection ID length is one byte masked with 255, so it ranges from 0 to 255 and is
        /// never negative. The reset token that follows is a fixed 16 bytes with no length prefix.
        /// </summary>
        public override void ReadFrom(PacketBuffer buffer) {
            SequenceNumber = buffer.S();
            RetirePriorTo = buffer.S();
            int length = buffer.C() & 255;
            ConnectionId = buffer.Se(length);
            StatelessResetToken = buffer.Se(16);
        }

        /// <summary>
        /// Mirrors ReadFrom: the length comes from ConnectionId.Length, then the ID, then the token
        /// with no prefix. ReadFrom takes back exactly 16 bytes for the token, so only a 16-byte
        /// StatelessResetToken reads back intact.
        /// </summary>
        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(24);
            buffer.t(SequenceNumber);
            buffer.t(RetirePriorTo);
            ((AmqpBuffer) buffer).i(ConnectionId.Length);
            ((AmqpBuffer) buffer).C(ConnectionId);
            ((AmqpBuffer) buffer).C(StatelessResetToken);
        }

        public override string ToString() {
            return "NEW_CONN_ID: (SeqNum: " + SequenceNumber + ", RetirePriorTo: " + RetirePriorTo + ", ConnId: " + HexFormatter.ToHexString(ConnectionId) + ")";
        }
    }

    internal sealed class RetireConnectionIdFrame : Frame {
        public long SequenceNumber;

        public RetireConnectionIdFrame() {
            J = 25;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            SequenceNumber = buffer.S();
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(25);
            buffer.t(SequenceNumber);
        }

        public override string ToString() {
            return "RETIRE_CONN_ID: (PkNum: " + SequenceNumber + ")";
        }
    }

    /// <summary>
    /// ReadFrom takes exactly 8 bytes. WriteTo emits Data as-is after 26, so Data must hold 8 bytes
    /// for a fixed-size read to line up.
    /// </summary>
    internal sealed class PathChallengeFrame : Frame {
        public byte[] Data;

        public PathChallengeFrame() {
            J = 26;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            Data = buffer.Se(8);
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(26);
            ((AmqpBuffer) buffer).C(Data);
        }

        public override string ToString() {
            return "PATH_CHALLENGE: (Data: " + HexFormatter.ToHexString(Data) + ")";
        }
    }

    /// <summary>
    /// Same 8-byte layout as PathChallengeFrame under the value 27. The two classes differ only in
    /// the leading value and the ToString label.
    /// </summary>
    internal sealed class PathResponseFrame : Frame {
        public byte[] Data;

        public PathResponseFrame() {
            J = 27;
        }

        public override void ReadFrom(PacketBuffer buffer) {
            Data = buffer.Se(8);
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(27);
            ((AmqpBuffer) buffer).C(Data);
        }

        public override string ToString() {
            return "PATH_RESPONSE: (Data: " + HexFormatter.ToHexString(Data) + ")";
        }
    }

    /// <summary>
    /// Covers both close variants. A J of 28 carries a FrameType field and is labelled QUIC; any
    /// other J, such as 29, has no such field and is labelled Application.
    /// </summary>
    internal sealed class ConnectionCloseFrame : Frame {
        public long ErrorCode;
        public int FrameType;
        public byte[] ReasonPhrase;

        /// <summary>
        /// Constructor for parsing. The caller passes the type value so that ReadFrom knows whether
        /// a FrameType field follows the error code.
        /// </summary>
        public ConnectionCloseFrame(int typeCode) {
            J = typeCode;
        }

        /// <summary>
        /// Constructor for sending. The reason is stored as UTF-8 bytes, and a frameType of 0 later
        /// makes WriteTo emit the 29 form without the FrameType field.
        /// </summary>
        public ConnectionCloseFrame(int typeCode, long errorCode, string reason, int frameType) {
            J = typeCode;
            ErrorCode = errorCode;
            FrameType = frameType;
            ReasonPhrase = StringHelper.EncodeUtf8(reason);
        }

        /// <summary>
        /// The reason length is checked against g() before Se runs, so a negative or oversized
        /// length raises ProtocolException instead of being passed on. For example, a length of 50
        /// with a g() of 20 throws. The cast to int happens only after that check.
        /// </summary>
        public override void ReadFrom(PacketBuffer buffer) {
            ErrorCode = buffer.S();
            if (J == 28) {
                FrameType = (int) buffer.S();
            }
            long length = buffer.S();
            if (length < 0L || length > buffer.g()) {
                throw new ProtocolException("Invalid reason phrase length: " + length);
            }
            ReasonPhrase = buffer.Se((int) length);
        }

        /// <summary>
        /// The leading value is chosen from FrameType, not from J. A FrameType of 0 writes 29 and
        /// omits the field; any other value writes 28 followed by FrameType.
        /// </summary>
        public override void WriteTo(PacketBuffer buffer) {
            if (FrameType == 0) {
                ((AmqpBuffer) buffer).i(29);
                buffer.t(ErrorCode);
                buffer.C(ReasonPhrase);
            } else {
                ((AmqpBuffer) buffer).i(28);
                buffer.t(ErrorCode);
                buffer.t(FrameType);
                buffer.C(ReasonPhrase);
            }
        }

        /// <summary>
        /// Reports this frame as not ack-eliciting, which makes Packet.ContainsAckEliciting skip
        /// it.
        /// </summary>
        public override bool IsAckEliciting() {
            return false;
        }

        /// <summary>
        /// A non-empty reason phrase wins. Otherwise only a J of 28 gets a code lookup, and any
        /// other J reports no description. Codes 256 to 511 go to TransportErrors with 256
        /// subtracted, so 298 becomes 42. Codes 0 to 16 use the fixed texts below, and any other
        /// code falls through to the unknown text.
        /// </summary>
        public string ErrorDescription() {
            if (ReasonPhrase != null && ReasonPhrase.Length != 0) {
                return StringHelper.DecodeUtf8(ReasonPhrase);
            }
            if (J != 28) {
                return "No error description";
            }
            if (ErrorCode >= 256L && ErrorCode <= 511L) {
                return TransportErrors.GetTransportErrorText((int) (ErrorCode - 256L), true);
            }
            if (ErrorCode == 0L) {
                return "No error";
            }
            if (ErrorCode == 1L) {
                return "Implementation error";
            }
            if (ErrorCode == 2L) {
                return "Server refuses a connection";
            }
            if (ErrorCode == 3L) {
                return "Flow control error";
            }
            if (ErrorCode == 4L) {
                return "Too many streams opened";
            }
            if (ErrorCode == 5L) {
                return "Frame received in invalid stream state";
            }
            if (ErrorCode == 6L) {
                return "Change to final size";
            }
            if (ErrorCode == 7L) {
                return "Frame encoding error";
            }
            if (ErrorCode == 8L) {
                return "Error in transport parameters";
            }
            if (ErrorCode == 9L) {
                return "Too many connection IDs received";
            }
            if (ErrorCode == 10L) {
                return "Generic protocol violation";
            }
            if (ErrorCode == 11L) {
                return "Invalid Token received";
            }
            if (ErrorCode == 12L) {
                return "Application error";
            }
            if (ErrorCode == 13L) {
                return "CRYPTO data buffer overflowed";
            }
            if (ErrorCode == 14L) {
                return "Invalid packet protection update";
            }
            if (ErrorCode == 15L) {
                return "Excessive use of packet protection keys";
            }
            if (ErrorCode == 16L) {
                return "No viable network path exists";
            }
            return "Unknown QUIC error";
        }

        public override string ToString() {
            // FrameType appears only when it is positive. Without a reason phrase, the text falls
            // back to ErrorDescription.
            var str = "CONN_CLOSE(" + (J == 28 ? "QUIC" : "Application") + "): (ErrCode: " + ErrorCode;
            if (FrameType > 0) {
                str = str + ", FrameType: " + FrameType;
            }

            if (ReasonPhrase != null && ReasonPhrase.Length != 0) {
                str = str + ", Reason: " + StringHelper.DecodeUtf8(ReasonPhrase);
            } else {
                str = str + " Description: " + ErrorDescription();
            }

            str += ")";
            return str;
        }
    }

    /// <summary>
    /// Has no fields and no ReadFrom override: on write, the frame is only the value 30.
    /// </summary>
    internal sealed class HandshakeDoneFrame : Frame {
        public HandshakeDoneFrame() {
            J = 30;
        }

        public override void WriteTo(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(30);
        }

        public override string ToString() {
            return "HANDSHAKE_DONE: ";
        }
    }

    /// <summary>
    /// Base for every packet kind. It holds the first header byte, the encoded length, the packet
    /// number and the frame list. It also implements the packet-number and payload protection steps
    /// that subclasses call from ParseBody and WriteBody.
    /// </summary>
    internal class Packet {
        /// <summary>
        /// Starts at 128, the bit IsLongHeader tests. Subclass constructors replace it with their
        /// own type value.
        /// </summary>
        protected internal int HeaderFlags = 128;
        /// <summary>
        /// Stays -1 until a subclass's ParseBody or WriteBody records the byte count. EncodedLength
        /// returns it unchanged.
        /// </summary>
        protected internal int PayloadLength = -1;
        protected internal long PacketNumber;
        /// <summary>
        /// Null until AddFrame or payload decryption assigns it. FrameCount, ContainsAckEliciting
        /// and RequiresAck treat null as having no frames.
        /// </summary>
        protected internal ObjectList2 Frames;

        public int GetHeaderFlags() {
            return HeaderFlags;
        }

        public long GetPacketNumber() {
            return PacketNumber;
        }

        public void SetPacketNumber(long packetNumber) {
            PacketNumber = packetNumber;
        }

        public int FrameCount() {
            if (Frames != null) {
                return Frames.Count;
            }
            return 0;
        }

        public int EncodedLength() {
            return PayloadLength;
        }

        public ObjectList2 GetFrames() {
            return Frames;
        }

        public bool IsLongHeader() {
            return (HeaderFlags & 128) == 128;
        }

        public void AddFrame(Frame frame) {
            if (Frames == null) {
                Frames = new ObjectList2();
            }

            Frames.Add(frame);
        }

        public virtual int PacketTypeCode() {
            return -1;
        }

        public bool ContainsAckEliciting() {
            for (var i = 0; Frames != null && i < Frames.Count; i++) {
                if (((Frame) Frames[i]).IsAckEliciting()) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A separate test from ContainsAckEliciting: any frame other than a StreamFrame or
        /// ConnectionCloseFrame counts. A packet holding only stream and close frames therefore
        /// returns false.
        /// </summary>
        public virtual bool RequiresAck() {
            for (var i = 0; Frames != null && i < Frames.Count; i++) {
                var frame = (Frame) Frames[i];
                if (!(frame is StreamFrame) && !(frame is ConnectionCloseFrame)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same decision tree as ParsePacket but builds no packet object. A clear top bit
        /// gives 64 (short header). With the top bit set, a g(start + 1) of 0 gives 128; otherwise
        /// the top four bits select 192, 208, 224 or 240. A set top bit with a top nibble of 128,
        /// 144, 160 or 176 matches nothing and returns -1.
        /// </summary>
        public static int PeekHeaderType(PacketBuffer buffer) {
            var start = ((AmqpBuffer) buffer).u();
            var flags = buffer.u(start) & 255;
            if ((flags & 128) == 128) {
                if (buffer.g(start + 1) == 0) {
                    return 128;
                }

                if ((flags & 240) == 192) {
                    return 192;
                }

                if ((flags & 240) == 208) {
                    return 208;
                }

                if ((flags & 240) == 224) {
                    return 224;
                }

                if ((flags & 240) == 240) {
                    return 240;
                }
            } else {
                return 64;
            }

            return -1;
        }

        /// <summary>
        /// Builds the subclass the first byte selects and lets its ParseBody read the rest. The
        /// mapping matches PeekHeaderType. The unmatched long-header case returns null rather than
        /// -1, so callers must check for null.
        /// </summary>
        public static Packet ParsePacket(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            var flags = buffer.u(start) & 255;
            if ((flags & 128) == 128) {
                if (buffer.g(start + 1) == 0) {
                    var versionNegotiation = new VersionNegotiationPacket();
                    versionNegotiation.ParseBody(buffer, crypto);
                    return versionNegotiation;
                }

                if ((flags & 240) == 192) {
                    var initial = new InitialPacket();
                    initial.ParseBody(buffer, crypto);
                    return initial;
                }

                if ((flags & 240) == 208) {
                    var zeroRtt = new ZeroRttPacket();
                    zeroRtt.ParseBody(buffer, crypto);
                    return zeroRtt;
                }

                if ((flags & 240) == 224) {
                    var handshake = new HandshakePacket();
                    handshake.ParseBody(buffer, crypto);
                    return handshake;
                }

                if ((flags & 240) == 240) {
                    var retry = new RetryPacket();
                    retry.ParseBody(buffer, crypto);
                    return retry;
                }
            } else {
                var shortHeader = new ShortHeaderPacket();
                shortHeader.ParseBody(buffer, crypto);
                return shortHeader;
            }

            return null;
        }

        /// <summary>
        /// Empty defaults; each concrete packet class below overrides both methods with its own
        /// layout.
        /// </summary>
        public virtual void ParseBody(PacketBuffer buffer, CryptoContext crypto) { }

        public virtual void WriteBody(PacketBuffer buffer, CryptoContext crypto) { }

        /// <summary>
        /// Long-header path: reads the length field, then unmasks and decrypts in one step. Any
        /// failure on the way, decryption included, is rethrown as a ProtocolException built from
        /// ProtocolException.K of the original exception.
        /// </summary>
        protected internal void ReadEncryptedPayload(PacketBuffer buffer, int headerStart, ProtectionKeys keys) {
            var length = (int) buffer.S();
            try {
                ReadAndDecrypt(buffer, headerStart, length, keys);
            } catch (Exception ex) {
                throw new ProtocolException("Failed to parse payload: " + ProtocolException.K(ex));
            }
        }

        /// <summary>
        /// The short-header path splits the work. This step unmasks the header and sets
        /// PacketNumber, so the caller can choose keys from the packet number before calling
        /// DecryptPayload.
        /// </summary>
        protected internal void ReadPacketNumber(PacketBuffer buffer, int headerStart, ProtectionKeys keys) {
            PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
        }

        /// <summary>
        /// Same decryption as ReadAndDecrypt but without unmasking, for callers that ran
        /// ReadPacketNumber first. length covers the packet number, the ciphertext and the 16-byte
        /// tag. For example, length 100 with a 2-byte number leaves 82 bytes of ciphertext. The
        /// header passed to N runs from headerStart up to just after the packet number, so it
        /// includes the unmasked number.
        /// </summary>
        protected internal void DecryptPayload(PacketBuffer buffer, int headerStart, int length, ProtectionKeys keys) {
            var packetNumberLength = (HeaderFlags & 3) + 1;
            var header = buffer.y(headerStart, ((AmqpBuffer) buffer).u() - headerStart);
            var nonce = BuildNonce(keys.U, PacketNumber);
            var cipherText = buffer.Se(length - packetNumberLength - 16);
            var tag = buffer.Se(16);
            var plainText = keys.N(cipherText, header, nonce, tag);
            Frames = Frame.K(plainText);
        }

        /// <summary>
        /// The length written first counts the packet-number bytes, the payload and 16 tag bytes,
        /// matching what DecryptPayload subtracts. For example, a 50-byte payload with a 2-byte
        /// number writes 68. GetPacketNumberLength runs here and again in ProtectAndWrite, so both
        /// calls must see the same R for the lengths to agree.
        /// </summary>
        protected internal void WriteEncryptedPayload(PacketBuffer buffer, int headerStart, ProtectionKeys keys) {
            var payload = SerializeFrames();
            var length = payload.Length + GetPacketNumberLength(PacketNumber, keys) + 16;
            buffer.t(length);
            try {
                ProtectAndWrite(buffer, headerStart, payload, keys);
            } catch (Exception ex) {
                throw new ProtocolException(ex);
            }
        }

        /// <summary>
        /// Short headers carry no length field, so this goes straight to ProtectAndWrite.
        /// </summary>
        protected internal void WriteShortHeaderPayload(PacketBuffer buffer, int headerStart, ProtectionKeys keys) {
            var payload = SerializeFrames();
            try {
                ProtectAndWrite(buffer, headerStart, payload, keys);
            } catch (Exception ex) {
                throw new ProtocolException(ex);
            }
        }

        /// <summary>
        /// Appends each frame's ToString with a leading space. LongHeaderPacket hides this method
        /// with its own header summary, so its subclasses reach this one through a cast to Packet.
        /// </summary>
        protected internal void AppendFrames(System.Text.StringBuilder builder) {
            if (Frames != null && Frames.Count > 0) {
                for (int i = 0; i < Frames.Count; i++) {
                    builder.Append(" " + ((Frame) Frames[i]).ToString());
                }
            }
        }

        /// <summary>
        /// RemoveHeaderProtection must run first. The packet-number length in HeaderFlags and the
        /// number itself can only be read once the mask is removed.
        /// </summary>
        private void ReadAndDecrypt(PacketBuffer buffer, int headerStart, int length, ProtectionKeys keys) {
            PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
            var packetNumberLength = (HeaderFlags & 3) + 1;
            var header = buffer.y(headerStart, ((AmqpBuffer) buffer).u() - headerStart);
            var nonce = BuildNonce(keys.U, PacketNumber);
            var cipherText = buffer.Se(length - packetNumberLength - 16);
            var tag = buffer.Se(16);
            var plainText = keys.N(cipherText, header, nonce, tag);
            Frames = Frame.K(plainText);
        }

        /// <summary>
        /// The order matters. First the packet number is written, truncated to its chosen 1 to 4
        /// bytes. Its length minus 1 is then ORed into the first byte. Next, the header including
        /// the number is passed with the payload to N, and the result is appended. Header
        /// protection comes last, because its sample is read from bytes past the number that exist
        /// only after the append.
        /// </summary>
        private void ProtectAndWrite(PacketBuffer buffer, int headerStart, byte[] payload, ProtectionKeys keys) {
            var packetNumberOffset = ((AmqpBuffer) buffer).u();
            var packetNumberLength = GetPacketNumberLength(PacketNumber, keys);
            if (packetNumberLength == 1) {
                ((AmqpBuffer) buffer).i((int) (PacketNumber & 255L));
            } else if (packetNumberLength == 2) {
                buffer.Z((int) (PacketNumber & 65535L));
            } else if (packetNumberLength == 3) {
                buffer.SS((int) (PacketNumber & 16777215L));
            } else if (packetNumberLength == 4) {
                buffer.Sh(PacketNumber);
            }

            // ORs rather than replaces, so the low two bits of HeaderFlags must be clear
            // beforehand.
            var firstByte = HeaderFlags | (byte) (packetNumberLength - 1);
            buffer.u(headerStart, (byte) (firstByte & 255));
            var header = buffer.y(headerStart, ((AmqpBuffer) buffer).u() - headerStart);
            var nonce = BuildNonce(keys.U, PacketNumber);
            var encrypted = keys.N(payload, header, nonce);
            ((AmqpBuffer) buffer).C(encrypted);
            ApplyHeaderProtection(buffer, headerStart, packetNumberOffset, keys);
        }

        /// <summary>
        /// Reverses ApplyHeaderProtection. The sample is the 16 bytes starting 4 past the
        /// packet-number offset, taken before the number's length is known. Long headers unmask the
        /// low 4 bits of the first byte and short headers the low 5. The low two bits then give how
        /// many number bytes to unmask in place and how wide a value to read.
        /// </summary>
        private long RemoveHeaderProtection(PacketBuffer buffer, int headerStart, ProtectionKeys keys) {
            var packetNumberOffset = ((AmqpBuffer) buffer).u();
            var sample = buffer.y(packetNumberOffset + 4, 16);
            var mask = keys.N(sample);
            if (IsLongHeader()) {
                HeaderFlags ^= mask[0] & 15;
            } else {
                HeaderFlags ^= mask[0] & 31;
            }

            // Writes the unmasked first byte back, so the header later passed to N holds the clear
            // value.
            buffer.u(headerStart, (byte) (HeaderFlags & 255));
            var packetNumberBits = HeaderFlags & 3;
            packetNumberOffset = ((AmqpBuffer) buffer).u();
            for (int i = 0; i <= packetNumberBits; i++) {
                buffer.u(packetNumberOffset + i, (byte) ((buffer.u(packetNumberOffset + i) ^ mask[1 + i]) & 255));
            }

            // packetNumberBits 0 to 3 select C, B, i or l on the buffer. The truncated result then
            // goes to DecodePacketNumber with a length of packetNumberBits + 1.
            var truncated = 0L;
            if (packetNumberBits == 0) {
                truncated = buffer.C() & 255;
            } else if (packetNumberBits == 1) {
                truncated = buffer.B() & 65535;
            } else if (packetNumberBits == 2) {
                truncated = buffer.i();
            } else if (packetNumberBits == 3) {
                truncated = buffer.l();
            }

            return DecodePacketNumber(truncated, packetNumberBits + 1, keys);
        }

        /// <summary>
        /// Mirrors RemoveHeaderProtection for sending. The length bits are taken from the
        /// still-clear first byte, so they must be read before that byte is masked.
        /// </summary>
        private void ApplyHeaderProtection(PacketBuffer buffer, int headerStart, int packetNumberOffset, ProtectionKeys keys) {
            var firstByte = buffer.u(headerStart);
            var packetNumberBits = firstByte & 3;
            var sample = buffer.y(packetNumberOffset + 4, 16);
            var mask = keys.N(sample);
            if (IsLongHeader()) {
                firstByte ^= mask[0] & 15;
            } else {
                firstByte ^= mask[0] & 31;
            }

            buffer.u(headerStart, (byte) (firstByte & 255));
            for (var i = 0; i <= packetNumberBits; i++) {
                buffer.u(packetNumberOffset + i, (byte) ((buffer.u(packetNumberOffset + i) ^ mask[1 + i]) & 255));
            }
        }

        /// <summary>
        /// Picks the fewest whole bytes that can carry twice the distance from R, or twice
        /// PacketNumber + 1 when R is negative. Example: R 10 and number 300 give a range of 580,
        /// the loop ends with bits at 10, and (10 + 7) / 8 gives 2 bytes. With R negative, number 0
        /// gives a range of 2, bits of 2, and 1 byte.
        /// </summary>
        private int GetPacketNumberLength(long packetNumber, ProtectionKeys keys) {
            var range = ((keys.R >= 0) ? (packetNumber - keys.R) : (packetNumber + 1)) * 2;
            var bits = 1L;
            while (range > 1) {
                range >>= 1;
                bits++;
            }

            return (int) ((bits + 7) / 8);
        }

        /// <summary>
        /// Rebuilds the full number from its truncated low bytes by picking the candidate nearest R
        /// + 1 within a window of 2^(8 × length). With 1 byte: expected 250 and truncated 5 give
        /// candidate 5, which is at or below 250 − 128, so 256 is added for 261. Expected 300 and
        /// truncated 46 give 302, already within 128, which is kept.
        /// </summary>
        private long DecodePacketNumber(long truncated, int length, ProtectionKeys keys) {
            var bitCount = length * 8;
            var expected = keys.R + 1;
            var window = 1L << bitCount;
            var halfWindow = window / 2;
            var mask = window - 1;
            var candidate = (expected & ~mask) | truncated;
            // The second test stops an upward shift from going past the 2^62 constant written out
            // here.
            if (candidate <= expected - halfWindow && candidate < 4611686018427387904L - window) {
                return candidate + window;
            }

            if (candidate > expected + halfWindow) {
                return candidate - window;
            }

            return candidate;
        }

        /// <summary>
        /// Writes the packet number big-endian into the last 8 bytes of an array the size of iv,
        /// then XORs the whole array with iv. The leading iv bytes therefore pass through
        /// unchanged, and iv must be at least 8 bytes long.
        /// </summary>
        private byte[] BuildNonce(byte[] iv, long packetNumber) {
            var nonce = new byte[iv.Length];
            StringHelper.WriteBigEndian(packetNumber, nonce, nonce.Length - 8, 8);
            for (var i = 0; i < nonce.Length; i++) {
                nonce[i] ^= iv[i];
            }

            return nonce;
        }

        /// <summary>
        /// Serialises the frames in list order into a fresh PacketBuffer. Frames must not be null,
        /// so AddFrame has to run before any WriteBody that encrypts.
        /// </summary>
        private byte[] SerializeFrames() {
            var frameBuffer = new PacketBuffer();
            for (var i = 0; i < Frames.Count; i++) {
                ((Frame) Frames[i]).WriteTo(frameBuffer);
            }

            return frameBuffer.W();
        }
    }

    /// <summary>
    /// Adds the version and the two connection IDs shared by every long-header kind. ReadHeader and
    /// WriteHeader handle that common prefix, and subclasses follow it with their own fields.
    /// </summary>
    internal class LongHeaderPacket : Packet {
        protected internal long Version;
        /// <summary>
        /// Both IDs default to Buffers.Empty2, so WriteHeader can take Length without a null check.
        /// </summary>
        protected internal byte[] DestinationId = Buffers.Empty2;
        protected internal byte[] SourceId = Buffers.Empty2;

        public byte[] GetDestinationId() {
            return SourceId;
        }

        public byte[] GetHeaderFlags() {
            return DestinationId;
        }

        public void SetVersion(long version) {
            Version = version;
        }

        public void SetSourceConnectionId(byte[] connectionId) {
            SourceId = connectionId;
        }

        public void SetDestinationConnectionId(byte[] connectionId) {
            DestinationId = connectionId;
        }

        /// <summary>
        /// The layout read is: first byte, 4-byte version, then each connection ID as a one-byte
        /// length followed by its bytes. The version is masked to its low 32 bits, so it stays
        /// non-negative in the long. Zero-length IDs reuse Buffers.Empty2 instead of calling Se.
        /// </summary>
        protected internal void ReadHeader(PacketBuffer buffer) {
            HeaderFlags = buffer.C() & 255;
            Version = buffer.l() & 4294967295L;
            var length = buffer.C() & 255;
            if (length == 0) {
                DestinationId = Buffers.Empty2;
            } else {
                DestinationId = buffer.Se(length);
            }

            length = buffer.C() & 255;
            if (length == 0) {
                SourceId = Buffers.Empty2;
            } else {
                SourceId = buffer.Se(length);
            }
        }

        /// <summary>
        /// Writes the same prefix ReadHeader reads, in the same order. For protected kinds,
        /// ProtectAndWrite later rewrites the first byte with the packet-number length bits.
        /// </summary>
        protected internal void WriteHeader(PacketBuffer buffer) {
            ((AmqpBuffer) buffer).i(HeaderFlags);
            buffer.Sh(Version);
            ((AmqpBuffer) buffer).i(DestinationId.Length);
            ((AmqpBuffer) buffer).C(DestinationId);
            ((AmqpBuffer) buffer).i(SourceId.Length);
            ((AmqpBuffer) buffer).C(SourceId);
        }

        /// <summary>
        /// Hides Packet.AppendFrames instead of overriding it. A call through a LongHeaderPacket
        /// reference gets this header summary; a call through a Packet reference gets the frame
        /// list.
        /// </summary>
        protected internal void AppendFrames(System.Text.StringBuilder builder) {
            builder.Append("Ver(0x" + StringHelper.ToHex(Version, 4) + "), Src(" + HexFormatter.ToHexString(SourceId) + "), Dest(" + HexFormatter.ToHexString(DestinationId) + ")");
        }
    }

    /// <summary>
    /// Carries no packet number and no protection: after the common header, the rest is a list of
    /// 4-byte versions.
    /// </summary>
    internal sealed class VersionNegotiationPacket : LongHeaderPacket {
        private long[] supportedVersions;

        public VersionNegotiationPacket() { }

        public override void WriteBody(PacketBuffer buffer, CryptoContext crypto) {
            WriteHeader(buffer);
            for (var i = 0; i < supportedVersions.Length; i++) {
                buffer.Sh(supportedVersions[i]);
            }

            PayloadLength = ((AmqpBuffer) buffer).u();
        }

        public override void ParseBody(PacketBuffer buffer, CryptoContext crypto) {
            ReadHeader(buffer);
            // The entry count is g() / 4 with integer division, so a g() of 10 yields 2 versions
            // and the leftover bytes are not read.
            supportedVersions = new long[buffer.g() / 4];
            for (var i = 0; i < supportedVersions.Length; i++) {
                supportedVersions[i] = buffer.l() & 4294967295L;
            }

            PayloadLength = ((AmqpBuffer) buffer).u();
        }

        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("[VERSION_NEG] ");
            AppendFrames(stringBuilder);
            stringBuilder.Append(", SupportedVers(");
            for (var i = 0; i < supportedVersions.Length; i++) {
                stringBuilder.Append((i > 0) ? ", " : "");
                stringBuilder.Append(StringHelper.ToHex(supportedVersions[i], 4));
            }

            stringBuilder.Append(")");
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Long header, then a length-prefixed token, then a protected payload. The first byte starts
    /// at 192, the value ParsePacket matches for this class.
    /// </summary>
    internal sealed class InitialPacket : LongHeaderPacket {
        private byte[] token = Buffers.Empty2;

        public InitialPacket() {
            HeaderFlags = 192;
        }

        public override int PacketTypeCode() {
            return 0;
        }

        /// <summary>
        /// start is taken before the header, so the associated header and header protection cover
        /// the packet from its first byte, and PayloadLength counts the whole packet.
        /// </summary>
        public override void WriteBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            WriteHeader(buffer);
            buffer.C(token);
            WriteEncryptedPayload(buffer, start, crypto.W());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        /// <summary>
        /// The token length is validated against g() before Se runs, so a negative or oversized
        /// value raises ProtocolException; for example, 40 with a g() of 30 throws. Reading takes
        /// keys from crypto.X(), while WriteBody uses crypto.W().
        /// </summary>
        public override void ParseBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            ReadHeader(buffer);
            var tokenLength = buffer.S();
            if (tokenLength < 0L || tokenLength > buffer.g()) {
                throw new ProtocolException("Invalid token length: " + tokenLength);
            }
            token = buffer.Se((int) tokenLength);
            ReadEncryptedPayload(buffer, start, crypto.X());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        public void SetToken(byte[] token) {
            this.token = token;
        }

        /// <summary>
        /// The first AppendFrames call resolves to the LongHeaderPacket header summary. The cast on
        /// the later call is what adds the frames.
        /// </summary>
        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("[INITIAL    ] ");
            AppendFrames(stringBuilder);
            stringBuilder.Append(", Token(" + HexFormatter.ToHexString(token) + ")");
            stringBuilder.Append(", PkNum(" + PacketNumber + ")");
            ((Packet) this).AppendFrames(stringBuilder);
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds an unprotected header, a token and a trailing tag. It has no packet number and no
    /// frames.
    /// </summary>
    internal sealed class RetryPacket : LongHeaderPacket {
        private byte[] retryHeader = Buffers.Empty2;
        private byte[] retryToken = Buffers.Empty2;
        private byte[] integrityTag = Buffers.Empty2;

        public RetryPacket() {
            HeaderFlags = 240;
        }

        public byte[] GetRetryHeader() {
            return retryHeader;
        }

        public byte[] GetRetryToken() {
            return retryToken;
        }

        public byte[] GetIntegrityTag() {
            return integrityTag;
        }

        public override void WriteBody(PacketBuffer buffer, CryptoContext crypto) {
            WriteHeader(buffer);
            ((AmqpBuffer) buffer).C(retryToken);
            ((AmqpBuffer) buffer).C(integrityTag);
            PayloadLength = ((AmqpBuffer) buffer).u();
        }

        /// <summary>
        /// Everything after the header except the last 16 bytes becomes the token. retryHeader
        /// copies the bytes from the packet start through the token, and integrityTag comes from
        /// f() afterwards.
        /// </summary>
        public override void ParseBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            ReadHeader(buffer);
            retryToken = buffer.Se(buffer.g() - 16);
            retryHeader = buffer.y(start, ((AmqpBuffer) buffer).u() - start);
            integrityTag = buffer.f();
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("[RETRY      ] ");
            AppendFrames(stringBuilder);
            stringBuilder.Append(", Token(" + HexFormatter.ToHexString(retryToken) + ")");
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Same shape as the Initial packet but without a token; the first byte starts at 224.
    /// </summary>
    internal sealed class HandshakePacket : LongHeaderPacket {
        public HandshakePacket() {
            HeaderFlags = 224;
        }

        public override int PacketTypeCode() {
            return 1;
        }

        public override void WriteBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            WriteHeader(buffer);
            WriteEncryptedPayload(buffer, start, crypto.i());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        /// <summary>
        /// crypto.Lg() runs before the payload is touched, and its failure is reported as a
        /// ProtocolException about handshake keys. Only after that are keys fetched with
        /// crypto.y().
        /// </summary>
        public override void ParseBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            ReadHeader(buffer);
            try {
                crypto.Lg();
            } catch (Exception ex) {
                throw new ProtocolException("Failed to compute handshake keys: " + ProtocolException.K(ex));
            }

            ReadEncryptedPayload(buffer, start, crypto.y());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("[HANDSHAKE  ] ");
            AppendFrames(stringBuilder);
            stringBuilder.Append(", PkNum(" + PacketNumber + ")");
            ((Packet) this).AppendFrames(stringBuilder);
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Same layout as HandshakePacket under 208. Keys come from crypto.d() when writing and
    /// crypto.f() when reading. PacketTypeCode is 2, the same as ShortHeaderPacket's.
    /// </summary>
    internal sealed class ZeroRttPacket : LongHeaderPacket {
        public ZeroRttPacket() {
            HeaderFlags = 208;
        }

        public override int PacketTypeCode() {
            return 2;
        }

        public override void WriteBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            WriteHeader(buffer);
            WriteEncryptedPayload(buffer, start, crypto.d());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        public override void ParseBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            ReadHeader(buffer);
            ReadEncryptedPayload(buffer, start, crypto.f());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("[0-RTT      ] ");
            AppendFrames(stringBuilder);
            stringBuilder.Append(", PkNum(" + PacketNumber + ")");
            ((Packet) this).AppendFrames(stringBuilder);
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// No version, no source ID and no length field: the first byte, the destination ID, then the
    /// protected number and payload. The first byte starts at 64, so IsLongHeader is false.
    /// </summary>
    internal sealed class ShortHeaderPacket : Packet {
        protected internal byte[] DestinationConnectionId = Buffers.Empty2;

        public ShortHeaderPacket() {
            HeaderFlags = 64;
        }

        public override int PacketTypeCode() {
            return 2;
        }

        public void SetDestinationConnectionId(byte[] connectionId) {
            DestinationConnectionId = connectionId;
        }

        /// <summary>
        /// Bit 2 of HeaderFlags, which ToString reports as KeyPhaseBit, is ORed from crypto.A()
        /// before the byte is written. Because the bit is ORed, a bit already set stays set.
        /// </summary>
        public override void WriteBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            HeaderFlags |= crypto.A() << 2;
            ((AmqpBuffer) buffer).i(HeaderFlags);
            ((AmqpBuffer) buffer).C(DestinationConnectionId);
            try {
                crypto.LH();
            } catch (Exception) { }

            WriteShortHeaderPayload(buffer, start, crypto.g());
            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        /// <summary>
        /// The destination ID is read with a fixed length of 8, since short headers carry no ID
        /// length. Keys are chosen only after ReadPacketNumber, because the choice depends on the
        /// unmasked number and on bit 2 of the first byte.
        /// </summary>
        public override void ParseBody(PacketBuffer buffer, CryptoContext crypto) {
            var start = ((AmqpBuffer) buffer).u();
            HeaderFlags = buffer.C() & 255;
            DestinationConnectionId = buffer.Se(8);
            try {
                crypto.LH();
            } catch (Exception ex) {
                throw new ProtocolException("Failed to compute app keys: " + ProtocolException.K(ex));
            }

            var keys = crypto.H();
            // Taken before the packet number is read, so it spans the number, the ciphertext and
            // the tag, the same span a long-header length field covers.
            var length = buffer.g();
            try {
                ReadPacketNumber(buffer, start, keys);
                // When crypto.t() holds, crypto.Lt() runs once Clock2 reaches crypto.Lf(); before
                // that, a packet number below crypto.Z() switches the keys to crypto.Ld().
                // Otherwise, a bit 2 that differs from crypto.A() calls LA and then C with the
                // number and the bit, and the keys are fetched again from H.
                if (crypto.t()) {
                    if (Clock2.Now2() >= crypto.Lf()) {
                        crypto.Lt();
                    } else if (PacketNumber < crypto.Z()) {
                        keys = crypto.Ld();
                    }
                } else if ((HeaderFlags & 4) >> 2 != crypto.A()) {
                    crypto.LA();
                    crypto.C(PacketNumber, (HeaderFlags & 4) >> 2);
                    keys = crypto.H();
                }

                DecryptPayload(buffer, start, length, keys);
            } catch (Exception ex) {
                throw new ProtocolException(ex);
            }

            PayloadLength = ((AmqpBuffer) buffer).u() - start;
        }

        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("[APP        ] ");
            stringBuilder.Append("PkNum(" + PacketNumber + ") ");
            stringBuilder.Append("KeyPhaseBit(" + ((HeaderFlags & 4) >> 2) + ")");
            AppendFrames(stringBuilder);
            return stringBuilder.ToString();
        }
    }

    internal partial class FlowController {
        /// <summary>
        /// Send side: BytesSent2 grows through OnBytesSent, SendWindow2 only grows through
        /// UpdateSendWindow, and BlockedOffset2 holds the window value at which blocking was last
        /// reported.
        /// </summary>
        protected internal long BytesSent2;
        protected internal long SendWindow2;
        protected internal long BlockedOffset2;
        /// <summary>
        /// Receive side: BytesRead2 counts consumed bytes and ReceiveWindow2 is the last limit
        /// GetWindowUpdate returned. ReceiveWindowSize2 is the credit added each time and may
        /// double up to MaxReceiveWindowSize.
        /// </summary>
        protected internal long BytesRead2;
        protected internal long ReceiveWindow2;
        protected internal long ReceiveWindowSize2;
        protected internal long MaxReceiveWindowSize;
        /// <summary>
        /// The time and byte count at the last window update, which form the baseline
        /// AutoTuneWindow measures from.
        /// </summary>
        protected internal long LastWindowUpdateTime;
        protected internal long BytesReadAtLastUpdate;
        protected internal RttEstimator RttEstimator;

        public FlowController(QuicClientConnection connection) {
            this.connection = connection;
            RttEstimator = this.connection.GetRttEstimator();
        }

        public long GetBlockedOffset() {
            return BlockedOffset2;
        }

        /// <summary>
        /// Returns true at most once per window value: only when no window is left and SendWindow2
        /// differs from the recorded offset. Example: a window of 1000 with 1000 sent records 1000
        /// and returns true. A repeat call returns false until UpdateSendWindow raises the window
        /// and it is used up again.
        /// </summary>
        public bool TryUpdateBlockedOffset() {
            if (GetAvailableWindow() != 0L || SendWindow2 == BlockedOffset2) {
                return false;
            }

            BlockedOffset2 = SendWindow2;
            return true;
        }

        /// <summary>
        /// Clamps to 0 when more was sent than allowed, so the result is never negative.
        /// </summary>
        public virtual long GetAvailableWindow() {
            if (BytesSent2 > SendWindow2) {
                return 0L;
            }

            return SendWindow2 - BytesSent2;
        }

        /// <summary>
        /// Only raises the limit. An equal or smaller value, such as a reordered update, is ignored
        /// and not logged.
        /// </summary>
        public void UpdateSendWindow(long sendWindow) {
            if (sendWindow > SendWindow2) {
                SendWindow2 = sendWindow;
                LogFlowControl("On update send window");
            }
        }

        public virtual void OnBytesSent(long count) {
            BytesSent2 += count;
        }

        /// <summary>
        /// The first read, while BytesRead2 is still 0, sets the auto-tuning baseline. A count of 0
        /// on that call leaves BytesRead2 at 0, so the next call records the baseline again.
        /// </summary>
        public virtual void OnBytesRead(long count) {
            if (BytesRead2 == 0L) {
                RecordWindowUpdate(Clock2.Now2());
            }

            BytesRead2 += count;
        }

        /// <summary>
        /// Returns 0 when no update is due; otherwise it returns the new absolute limit, bytes read
        /// plus the possibly enlarged size. Example: size 1000, limit 5000 and 4800 read leave 200,
        /// which is at most a quarter of 1000. The new limit is then 5800 if tuning keeps the size.
        /// </summary>
        public virtual long GetWindowUpdate() {
            if (!ShouldSendUpdate()) {
                return 0L;
            }

            AutoTuneWindow();
            ReceiveWindow2 = BytesRead2 + ReceiveWindowSize2;
            return ReceiveWindow2;
        }

        protected internal virtual bool ShouldSendUpdate() {
            // An update is due when the remaining credit is at most 25% of the window size; the
            // comparison is done in double.
            return ReceiveWindow2 - BytesRead2 <= ReceiveWindowSize2 * 0.25;
        }

        /// <summary>
        /// The window grows only when more than half of it was consumed since the baseline and that
        /// took less than 4 × fraction × smoothed RTT. Example: size 1000 with 800 bytes since the
        /// baseline gives a fraction of 0.8. With a smoothed RTT of 100 the limit is 320, so an
        /// elapsed 200 doubles the size to 2000, capped at MaxReceiveWindowSize. The baseline is
        /// reset whether or not the size doubled, but not on the early returns.
        /// </summary>
        protected internal void AutoTuneWindow() {
            var bytesSinceUpdate = BytesRead2 - BytesReadAtLastUpdate;
            if (bytesSinceUpdate <= ReceiveWindowSize2 / 2) {
                return;
            }

            var smoothedRtt = RttEstimator.GetSmoothedRtt();
            if (smoothedRtt == 0) {
                return;
            }

            var windowFraction = (float) bytesSinceUpdate / ReceiveWindowSize2;
            var now = Clock2.Now2();
            if (now - LastWindowUpdateTime < 4f * windowFraction * smoothedRtt) {
                ReceiveWindowSize2 = System.Math.Min(2 * ReceiveWindowSize2, MaxReceiveWindowSize);
            }

            RecordWindowUpdate(now);
        }

        protected internal void RecordWindowUpdate(long time) {
            LastWindowUpdateTime = time;
            BytesReadAtLastUpdate = BytesRead2;
        }

        public void LogFlowControl(string message) {
            if (connection.IsFlowLogEnabled()) {
                connection.LogDebug("[FLOW CONTROL] " + message + ", " + ToString());
            }
        }

        public override string ToString() {
            return string.Concat("BytesSent(" + BytesSent2 + "), SendWindow(" + SendWindow2 + "), BlockedOffset(" + BlockedOffset2 + "), BytesRead(" + BytesRead2 + "), ReceiveWindow(" + ReceiveWindow2 + "), ReceiveWindowSize(" + ReceiveWindowSize2 + ")");
        }
    }

    internal sealed partial class CongestionController {
        /// <summary>
        /// Every window size derives from this value. The initial window is 10 × 1200 = 12000
        /// bytes, the minimum is 2 × 1200 = 2400, and each congestion-avoidance step adds 1200.
        /// </summary>
        private int maxDatagramSize = 1200;
        private long bytesInFlight;
        private long congestionWindow;
        private long recoveryStartTime;
        /// <summary>
        /// Starts at long.MaxValue, so the window grows in slow start until the first congestion
        /// event halves it.
        /// </summary>
        private long slowStartThreshold = long.MaxValue;
        /// <summary>
        /// Acked bytes carried over between congestion-avoidance steps.
        /// </summary>
        private long bytesAcked;
        private RttEstimator rttEstimator;
        private string state = "Slow Start";

        public CongestionController(QuicClientConnection connection) {
            this.connection = connection;
            rttEstimator = this.connection.GetRttEstimator();
            congestionWindow = GetInitialWindow();
        }

        /// <summary>
        /// Can go negative when bytes in flight exceed a window that was just reduced.
        /// </summary>
        public long GetAvailableCongestionWindow() {
            return congestionWindow - bytesInFlight;
        }

        /// <summary>
        /// Logs once when bytes go out from an empty flight.
        /// </summary>
        public void OnPacketSent(int size) {
            if (bytesInFlight == 0L) {
                LogCongestionControl("on congestion controller initialized");
            }

            bytesInFlight += size;
        }

        public void OnPacketsAcked(ObjectList2 packets) {
            for (var i = 0; i < packets.Count; i++) {
                OnPacketAcked((SentPacket) packets[i]);
            }
        }

        /// <summary>
        /// Packets whose L is false are skipped entirely. Bytes leave the flight but the window
        /// does not grow while zero-RTT is reported rejected, or for packets whose j is at or
        /// before recoveryStartTime. In slow start each acked byte adds a byte; in congestion
        /// avoidance, acked bytes accumulate and add one datagram once they reach the window.
        /// </summary>
        public void OnPacketAcked(SentPacket packet) {
            if (!packet.L) {
                return;
            }

            bytesInFlight -= packet.V;
            if (connection.IsZeroRttRejected()) {
                return;
            }

            if (InRecovery(packet.j)) {
                return;
            }

            if (congestionWindow < slowStartThreshold) {
                state = "Slow Start";
                congestionWindow += packet.V;
            } else {
                state = "Congestion Avoidance";
                bytesAcked += packet.V;
                // An if rather than a loop, so each acked packet adds at most one datagram.
                // Example: with a window of 12000, ten 1200-byte acks bring bytesAcked to 12000,
                // which resets to 0, and the window grows to 13200.
                if (bytesAcked >= congestionWindow) {
                    bytesAcked -= congestionWindow;
                    congestionWindow += maxDatagramSize;
                }
            }

            LogCongestionControl("On packet acked");
        }

        /// <summary>
        /// Only packets sent after the current recovery began trigger a new reduction, so one burst
        /// of losses halves the window once. Example: a window of 12000 sets both threshold and
        /// window to 6000. A window of 3000 gives a threshold of 1500, but the window is held at
        /// the 2400 minimum.
        /// </summary>
        public void OnCongestionEvent(long sentTime) {
            if (InRecovery(sentTime)) {
                return;
            }

            state = "Recovery";
            recoveryStartTime = Clock2.Now2();
            slowStartThreshold = congestionWindow / 2;
            congestionWindow = System.Math.Max(slowStartThreshold, (long) GetMinimumWindow());
            connection.OnStateChanged();
            LogCongestionControl("on congestion event");
        }

        /// <summary>
        /// Removes lost in-flight bytes and reacts once, using the latest j among them. It then
        /// tests for persistent congestion over packets whose j is later than GetMinRtt().
        /// GetMinRtt() returns the time of the first RTT sample, and while that is still 0 the test
        /// is skipped.
        /// </summary>
        public void OnPacketsLost(ObjectList2 packets) {
            var latestSentTime = 0L;
            for (var i = 0; i < packets.Count; i++) {
                var packet = (SentPacket) packets[i];
                if (packet.L) {
                    bytesInFlight -= packet.V;
                    latestSentTime = System.Math.Max(latestSentTime, packet.j);
                }
            }

            if (latestSentTime != 0L) {
                OnCongestionEvent(latestSentTime);
            }

            if (rttEstimator.GetMinRtt() == 0L) {
                return;
            }

            var lostAfterFirstSample = new ObjectList2();
            for (var j = 0; j < packets.Count; j++) {
                var packet = (SentPacket) packets[j];
                if (packet.j > rttEstimator.GetMinRtt()) {
                    lostAfterFirstSample.Add(packet);
                }
            }

            // Persistent congestion drops the window to the 2400 minimum and clears
            // recoveryStartTime, so acks of any later packet grow the window again.
            // slowStartThreshold keeps the value OnCongestionEvent set.
            if (IsPersistentCongestion(lostAfterFirstSample)) {
                congestionWindow = GetMinimumWindow();
                recoveryStartTime = 0L;
                state = "Slow Start";
                LogCongestionControl("on packet lost (Persistent congestion is detected)");
            }
        }

        /// <summary>
        /// Removes bytes from the flight without any congestion response.
        /// </summary>
        public void OnPacketsDiscarded(ObjectList2 packets) {
            for (var i = 0; i < packets.Count; i++) {
                var packet = (SentPacket) packets[i];
                if (packet.L) {
                    bytesInFlight -= packet.V;
                }
            }
        }

        /// <summary>
        /// Covers packets sent at or before the start of the current recovery. With
        /// recoveryStartTime at 0, only a j of 0 or less counts.
        /// </summary>
        private bool InRecovery(long sentTime) {
            return sentTime <= recoveryStartTime;
        }

        /// <summary>
        /// Walks back from the last packet while K values stay consecutive, summing the gaps in j,
        /// and returns true once the span exceeds three PTOs. Example: a duration of 900 with j
        /// values 1000, 1400, 1800 and 2000 and K 5 to 8 sums 200, 400 and 400 to 1000, which
        /// exceeds 900. A gap in K ends the run, and the list is read as ordered by K.
        /// </summary>
        private bool IsPersistentCongestion(ObjectList2 lostPackets) {
            if (rttEstimator.GetMinRtt() == 0L) {
                return false;
            }

            if (lostPackets.Count < 2) {
                return false;
            }

            var duration = GetPersistentCongestionDuration();
            var elapsed = 0L;
            var later = (SentPacket) lostPackets[lostPackets.Count - 1];
            for (var i = lostPackets.Count - 2; i >= 0; i--) {
                var earlier = (SentPacket) lostPackets[i];
                if (later.K != earlier.K + 1) {
                    break;
                }

                elapsed += later.j - earlier.j;
                if (elapsed > duration) {
                    return true;
                }

                later = earlier;
            }

            return false;
        }

        private int GetInitialWindow() {
            return 10 * maxDatagramSize;
        }

        private int GetMinimumWindow() {
            return 2 * maxDatagramSize;
        }

        /// <summary>
        /// Three PTOs, with the peer setting w passed in as the ack-delay term.
        /// </summary>
        private long GetPersistentCongestionDuration() {
            return rttEstimator.GetPto(connection.GetPeerSettings().w) * 3;
        }

        public void LogCongestionControl(string message) {
            if (connection.IsCongestionLogEnabled()) {
                connection.LogDebug("[CONGESTION CONTROL] " + message + ", " + ToString());
            }
        }

        public override string ToString() {
            return "State(" + state + "), BytesInFlight(" + bytesInFlight + "), CongestionWindow(" + congestionWindow + "), SlowStartThresh(" + slowStartThreshold + "), CongestionRecoveryStartTime(" + recoveryStartTime + ")";
        }
    }

    /// <summary>
    /// Keeps smoothed RTT and variance from samples, with fallbacks of 333 and 166 before the first
    /// sample.
    /// </summary>
    internal sealed class RttEstimator {
        private int smoothedRtt;
        private int rttVar;
        private int latestRtt;
        private long firstSampleTime;
        /// <summary>
        /// Starts at int.MaxValue, so the first sample becomes the minimum.
        /// </summary>
        private int minRtt = int.MaxValue;

        /// <summary>
        /// The first sample seeds smoothedRtt and rttVar as sample and sample / 2 and skips the
        /// ack-delay step. Later samples have ackDelay subtracted only when minRtt + ackDelay is
        /// below them, then get 7/8 and 3/4 weights in integer arithmetic. Example: smoothed 100,
        /// variance 50, minRtt 90, sample 140 and delay 20. Since 110 &lt; 140 the sample becomes
        /// 120, smoothed becomes 820 / 8 = 102, the deviation is 18, and the variance is (150 + 18)
        /// / 4 = 42.
        /// </summary>
        public void UpdateRtt(int sample, int ackDelay) {
            if (firstSampleTime == 0L) {
                firstSampleTime = Clock2.Now2();
            }

            latestRtt = sample;
            if (sample < minRtt) {
                minRtt = sample;
            }

            // A sample of 0 leaves smoothedRtt at 0, so the next sample seeds the estimate again.
            if (smoothedRtt == 0) {
                smoothedRtt = sample;
                rttVar = sample / 2;
                return;
            }

            if (minRtt + ackDelay < latestRtt) {
                sample = latestRtt - ackDelay;
            }

            smoothedRtt = (7 * smoothedRtt + sample) / 8;
            // The deviation is taken against the already-updated smoothedRtt.
            var deviation = System.Math.Abs(smoothedRtt - sample);
            rttVar = (3 * rttVar + deviation) / 4;
        }

        /// <summary>
        /// The variance term has a floor of 1. Before any sample, the result is 333 + 664 +
        /// maxAckDelay.
        /// </summary>
        public long GetPto(long maxAckDelay) {
            return GetSmoothedRtt() + System.Math.Max(4 * GetRttVar(), 1) + maxAckDelay;
        }

        public int GetSmoothedRtt() {
            if (smoothedRtt == 0) {
                return 333;
            }

            return smoothedRtt;
        }

        public int GetRttVar() {
            if (rttVar == 0) {
                return 166;
            }

            return rttVar;
        }

        public int GetLatestRtt() {
            return latestRtt;
        }

        /// <summary>
        /// Returns firstSampleTime: 0 until UpdateRtt first runs, then the Clock2 time of that
        /// call.
        /// </summary>
        public long GetMinRtt() {
            return firstSampleTime;
        }

        public override string ToString() {
            return "[RTT]: min_rtt(" + minRtt + "), smoothed_rtt(" + smoothedRtt + "), rttvar(" + rttVar + "), latest_rtt(" + latestRtt + ")";
        }
    }
}
