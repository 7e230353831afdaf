/*
 * Defines four protobuf request messages for the licence service. The first carries an account id,
 * a project name and a reset flag; the second a client id; the third a project name; the fourth an
 * account name with a login. Each class serializes through WriteTo, which hands a buffer writer to
 * InternalWriteTo, and parses through MergeFrom(CodedInputStream), which drives InternalMergeFrom
 * over the tag stream. CalculateSize must agree byte for byte with what InternalWriteTo emits,
 * because the runtime uses it to write the length prefix of nested messages. Fields no case
 * recognizes are kept in unknownFields and written back out, so they survive a parse and rewrite.
 */
namespace TelbeZa.RPC
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using Google.Protobuf;
    using Google.Protobuf.Reflection;

    /// <summary>
    /// Request whose wire form holds up to three fields: two nested messages at numbers 1 and 2 and
    /// a varint bool at number 3; any of them may be absent.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GenererEtGetClientSecretEmbeddedRequest : IMessage<GenererEtGetClientSecretEmbeddedRequest>, IMessage, IEquatable<GenererEtGetClientSecretEmbeddedRequest>, IDeepCloneable<GenererEtGetClientSecretEmbeddedRequest>, IBufferMessage
    {
        /// <summary>
        /// Field numbers are baked into the raw tags below as (number &lt;&lt; 3) | wire type: for
        /// example 3 with varint type 0 gives 24. Changing a number means changing those tags too.
        /// </summary>
        public const int CompteIdFieldNumber = 1;
        public const int NomProjetFieldNumber = 2;
        public const int IsReinitialiserFieldNumber = 3;

        /// <summary>
        /// Shared parser whose factory returns a fresh empty instance for each parse, so parsed
        /// messages never share state.
        /// </summary>
        private static readonly MessageParser<GenererEtGetClientSecretEmbeddedRequest> parser = new MessageParser<GenererEtGetClientSecretEmbeddedRequest>(() => new GenererEtGetClientSecretEmbeddedRequest());

        /// <summary>
        /// Holds fields read from the wire that match no case in InternalMergeFrom; stays null
        /// until one is seen.
        /// </summary>
        private UnknownFieldSet unknownFields;
        private CompteIdProto compteId;
        private NomProjetProto nomProjet;
        /// <summary>
        /// False is the default and is never written, so after parsing an absent flag and a false
        /// flag look the same.
        /// </summary>
        private bool isReinitialiser;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GenererEtGetClientSecretEmbeddedRequest()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GenererEtGetClientSecretEmbeddedRequest(GenererEtGetClientSecretEmbeddedRequest other) : this()
        {
            // Nested messages are cloned so the copy can be changed without touching the source; a
            // null reference stays null.
            compteId = other.compteId != null ? other.compteId.Clone() : null;
            nomProjet = other.nomProjet != null ? other.nomProjet.Clone() : null;
            isReinitialiser = other.isReinitialiser;
            // Unknown fields are cloned as well, so the copy serializes to the same bytes as the
            // source.
            unknownFields = UnknownFieldSet.Clone(other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<GenererEtGetClientSecretEmbeddedRequest> Parser
        {
            get { return parser; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            // Index into the message types of the reflection descriptor; it must match this
            // message's position there or reflection and JSON formatting would describe the wrong
            // type.
            get { return PersistanceLicenceReflection.Descriptor.MessageTypes[41]; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public CompteIdProto CompteId
        {
            get { return compteId; }
            set { compteId = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public NomProjetProto NomProjet
        {
            get { return nomProjet; }
            set { nomProjet = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool IsReinitialiser
        {
            get { return isReinitialiser; }
            set { isReinitialiser = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GenererEtGetClientSecretEmbeddedRequest Clone()
        {
            return new GenererEtGetClientSecretEmbeddedRequest(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GenererEtGetClientSecretEmbeddedRequest);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(GenererEtGetClientSecretEmbeddedRequest other)
        {
            // Comparison runs null check, identity, each field in declaration order, then unknown
            // fields, so two messages differing only in unrecognized data are not equal.
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!object.Equals(CompteId, other.CompteId))
            {
                return false;
            }
            if (!object.Equals(NomProjet, other.NomProjet))
            {
                return false;
            }
            if (IsReinitialiser != other.IsReinitialiser)
            {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // Fields at their default (null message, false bool) add nothing, so an empty message
            // hashes to 1, consistent with Equals treating them as equal.
            if (compteId != null)
            {
                hash ^= CompteId.GetHashCode();
            }
            if (nomProjet != null)
            {
                hash ^= NomProjet.GetHashCode();
            }
            if (IsReinitialiser)
            {
                hash ^= IsReinitialiser.GetHashCode();
            }
            if (unknownFields != null)
            {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString()
        {
            // Used by the DebuggerDisplay attribute on the class to render the message as
            // JSON-like text in the debugger.
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            // Delegates to the buffer-based writer, which calls back into InternalWriteTo.
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (compteId != null)
            {
                // Tag 10 is field 1 with wire type 2, length-delimited: 1 << 3 | 2 = 10.
                // WriteMessage then writes the nested size followed by its bytes.
                output.WriteRawTag(10);
                output.WriteMessage(CompteId);
            }
            if (nomProjet != null)
            {
                output.WriteRawTag(18);
                output.WriteMessage(NomProjet);
            }
            // Only true is written, as tag 24 (field 3, varint) followed by one value byte.
            if (IsReinitialiser)
            {
                output.WriteRawTag(24);
                output.WriteBool(IsReinitialiser);
            }
            if (unknownFields != null)
            {
                // Unknown fields go out after the known ones.
                unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (compteId != null)
            {
                // One byte for tag 10 plus the nested length prefix and body; a single tag byte
                // suffices because every tag here is below 128.
                size += 1 + CodedOutputStream.ComputeMessageSize(CompteId);
            }
            if (nomProjet != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(NomProjet);
            }
            if (IsReinitialiser)
            {
                // One byte for tag 24 and one for the encoded true value.
                size += 1 + 1;
            }
            if (unknownFields != null)
            {
                size += unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(GenererEtGetClientSecretEmbeddedRequest other)
        {
            if (other == null)
            {
                return;
            }
            // A present nested message is merged field by field into ours rather than replacing
            // it. When ours is null, an empty one is created first.
            if (other.compteId != null)
            {
                if (compteId == null)
                {
                    CompteId = new CompteIdProto();
                }
                CompteId.MergeFrom(other.CompteId);
            }
            if (other.nomProjet != null)
            {
                if (nomProjet == null)
                {
                    NomProjet = new NomProjetProto();
                }
                NomProjet.MergeFrom(other.NomProjet);
            }
            // Only true is copied, so merging a message whose flag is false never clears a true
            // flag already set.
            if (other.IsReinitialiser)
            {
                IsReinitialiser = other.IsReinitialiser;
            }
            unknownFields = UnknownFieldSet.MergeFrom(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            // Entry point for stream parsing; the runtime wraps the stream in a parse context and
            // calls InternalMergeFrom.
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group; returning here hands that tag back to the
                // enclosing reader when this message is parsed as a group.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        // Any tag not listed is stored as unknown instead of raising an error,
                        // including a known field number sent with another wire type (field 1 as
                        // varint is tag 8, not 10).
                        unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, ref input);
                        break;
                    case 10:
                        if (compteId == null)
                        {
                            CompteId = new CompteIdProto();
                        }
                        // A repeated tag 10 merges into the message already read rather than
                        // replacing it.
                        input.ReadMessage(CompteId);
                        break;
                    case 18:
                        if (nomProjet == null)
                        {
                            NomProjet = new NomProjetProto();
                        }
                        input.ReadMessage(NomProjet);
                        break;
                    case 24:
                        // A repeated tag 24 overwrites, so the last value on the wire wins.
                        IsReinitialiser = input.ReadBool();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Request carrying one optional client id encoded as a string wrapper, so null (absent) and
    /// the empty string are distinct on the wire.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetAccountEmbeddedRequest : IMessage<GetAccountEmbeddedRequest>, IMessage, IEquatable<GetAccountEmbeddedRequest>, IDeepCloneable<GetAccountEmbeddedRequest>, IBufferMessage
    {
        public const int ClientIdFieldNumber = 1;

        private static readonly MessageParser<GetAccountEmbeddedRequest> parser = new MessageParser<GetAccountEmbeddedRequest>(() => new GetAccountEmbeddedRequest());
        /// <summary>
        /// Codec for a wrapper-typed string at tag 10 (field 1, length-delimited); it writes the
        /// string inside a nested wrapper message rather than as a bare string.
        /// </summary>
        private static readonly FieldCodec<string> clientIdCodec = FieldCodec.ForClassWrapper<string>(10);

        private UnknownFieldSet unknownFields;
        private string clientId;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetAccountEmbeddedRequest()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetAccountEmbeddedRequest(GetAccountEmbeddedRequest other) : this()
        {
            // Strings are immutable, so copying the reference is enough for an independent copy.
            ClientId = other.ClientId;
            unknownFields = UnknownFieldSet.Clone(other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<GetAccountEmbeddedRequest> Parser
        {
            get { return parser; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return PersistanceLicenceReflection.Descriptor.MessageTypes[38]; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string ClientId
        {
            get { return clientId; }
            set { clientId = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetAccountEmbeddedRequest Clone()
        {
            return new GetAccountEmbeddedRequest(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GetAccountEmbeddedRequest);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(GetAccountEmbeddedRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Ordinal string comparison in which null and the empty string are different values.
            if (ClientId != other.ClientId)
            {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (clientId != null)
            {
                hash ^= ClientId.GetHashCode();
            }
            if (unknownFields != null)
            {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Null means absent and writes nothing; an empty string still writes the tag and an
            // empty wrapper.
            if (clientId != null)
            {
                clientIdCodec.WriteTagAndValue(ref output, ClientId);
            }
            if (unknownFields != null)
            {
                unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (clientId != null)
            {
                // Counts the tag byte, the wrapper's length prefix and its body, matching what
                // WriteTagAndValue emits.
                size += clientIdCodec.CalculateSizeWithTag(ClientId);
            }
            if (unknownFields != null)
            {
                size += unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(GetAccountEmbeddedRequest other)
        {
            if (other == null)
            {
                return;
            }
            // A null incoming client id leaves ours unchanged.
            if (other.clientId != null)
            {
                // Example: ours "a", theirs "" keeps "a"; ours null, theirs "" becomes ""; ours
                // "a", theirs "b" becomes "b". An empty incoming value only fills an absent one.
                if (clientId == null || other.ClientId != "")
                {
                    ClientId = other.ClientId;
                }
            }
            // Unknown fields from both sides are combined rather than replaced.
            unknownFields = UnknownFieldSet.MergeFrom(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, ref input);
                        break;
                    case 10:
                        // Parsing follows the same rule as MergeFrom: an empty wrapper read later
                        // does not overwrite a non-empty value read earlier.
                        string value = clientIdCodec.Read(ref input);
                        if (clientId == null || value != "")
                        {
                            ClientId = value;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Request carrying one nested project name message at field 1; a null name writes nothing and
    /// reads back as null.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetCheminDuProjetRequest : IMessage<GetCheminDuProjetRequest>, IMessage, IEquatable<GetCheminDuProjetRequest>, IDeepCloneable<GetCheminDuProjetRequest>, IBufferMessage
    {
        public const int NomProjetFieldNumber = 1;

        private static readonly MessageParser<GetCheminDuProjetRequest> parser = new MessageParser<GetCheminDuProjetRequest>(() => new GetCheminDuProjetRequest());

        private UnknownFieldSet unknownFields;
        private NomProjetProto nomProjet;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetCheminDuProjetRequest()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetCheminDuProjetRequest(GetCheminDuProjetRequest other) : this()
        {
            nomProjet = other.nomProjet != null ? other.nomProjet.Clone() : null;
            unknownFields = UnknownFieldSet.Clone(other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<GetCheminDuProjetRequest> Parser
        {
            get { return parser; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return PersistanceLicenceReflection.Descriptor.MessageTypes[43]; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public NomProjetProto NomProjet
        {
            get { return nomProjet; }
            set { nomProjet = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetCheminDuProjetRequest Clone()
        {
            return new GetCheminDuProjetRequest(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GetCheminDuProjetRequest);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(GetCheminDuProjetRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // object.Equals handles a null on either side and otherwise delegates to the nested
            // message's Equals.
            if (!object.Equals(NomProjet, other.NomProjet))
            {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (nomProjet != null)
            {
                hash ^= NomProjet.GetHashCode();
            }
            if (unknownFields != null)
            {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (nomProjet != null)
            {
                output.WriteRawTag(10);
                output.WriteMessage(NomProjet);
            }
            if (unknownFields != null)
            {
                unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (nomProjet != null)
            {
                // Example: a name whose body is 5 bytes costs 1 (tag) + 1 (length prefix) + 5 = 7
                // bytes.
                size += 1 + CodedOutputStream.ComputeMessageSize(NomProjet);
            }
            if (unknownFields != null)
            {
                size += unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(GetCheminDuProjetRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.nomProjet != null)
            {
                // Merging into a null name first creates an empty one, so the result equals a copy
                // of the incoming name.
                if (nomProjet == null)
                {
                    NomProjet = new NomProjetProto();
                }
                NomProjet.MergeFrom(other.NomProjet);
            }
            unknownFields = UnknownFieldSet.MergeFrom(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, ref input);
                        break;
                    case 10:
                        if (nomProjet == null)
                        {
                            NomProjet = new NomProjetProto();
                        }
                        // ReadMessage reads the length prefix and limits parsing of the nested
                        // message to that many bytes.
                        input.ReadMessage(NomProjet);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Request carrying a nested account name at field 1 and a wrapper-typed login string at field
    /// 2, either of which may be absent.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class GetCompteByLoginRequest : IMessage<GetCompteByLoginRequest>, IMessage, IEquatable<GetCompteByLoginRequest>, IDeepCloneable<GetCompteByLoginRequest>, IBufferMessage
    {
        public const int NomCompteFieldNumber = 1;
        public const int LoginFieldNumber = 2;

        private static readonly MessageParser<GetCompteByLoginRequest> parser = new MessageParser<GetCompteByLoginRequest>(() => new GetCompteByLoginRequest());
        /// <summary>
        /// Tag 18 is field 2, length-delimited: 2 &lt;&lt; 3 | 2 = 18; it must match case 18 in
        /// InternalMergeFrom.
        /// </summary>
        private static readonly FieldCodec<string> loginCodec = FieldCodec.ForClassWrapper<string>(18);

        private UnknownFieldSet unknownFields;
        private NomCompteProto nomCompte;
        private string login;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetCompteByLoginRequest()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetCompteByLoginRequest(GetCompteByLoginRequest other) : this()
        {
            nomCompte = other.nomCompte != null ? other.nomCompte.Clone() : null;
            Login = other.Login;
            unknownFields = UnknownFieldSet.Clone(other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<GetCompteByLoginRequest> Parser
        {
            get { return parser; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return PersistanceLicenceReflection.Descriptor.MessageTypes[26]; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public NomCompteProto NomCompte
        {
            get { return nomCompte; }
            set { nomCompte = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string Login
        {
            get { return login; }
            set { login = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GetCompteByLoginRequest Clone()
        {
            return new GetCompteByLoginRequest(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GetCompteByLoginRequest);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(GetCompteByLoginRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!object.Equals(NomCompte, other.NomCompte))
            {
                return false;
            }
            if (Login != other.Login)
            {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (nomCompte != null)
            {
                hash ^= NomCompte.GetHashCode();
            }
            // A null login adds nothing to the hash, while an empty login contributes the empty
            // string's hash.
            if (login != null)
            {
                hash ^= Login.GetHashCode();
            }
            if (unknownFields != null)
            {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Fields are written in field-number order: name, then login, then unknown fields.
            if (nomCompte != null)
            {
                output.WriteRawTag(10);
                output.WriteMessage(NomCompte);
            }
            if (login != null)
            {
                loginCodec.WriteTagAndValue(ref output, Login);
            }
            if (unknownFields != null)
            {
                unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (nomCompte != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(NomCompte);
            }
            if (login != null)
            {
                size += loginCodec.CalculateSizeWithTag(Login);
            }
            if (unknownFields != null)
            {
                size += unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(GetCompteByLoginRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.nomCompte != null)
            {
                if (nomCompte == null)
                {
                    NomCompte = new NomCompteProto();
                }
                // The incoming name is merged into ours field by field, so fields it leaves unset
                // keep their current values.
                NomCompte.MergeFrom(other.NomCompte);
            }
            if (other.login != null)
            {
                // The login follows the client id rule: an empty incoming login only fills an
                // absent one and never blanks an existing value.
                if (login == null || other.Login != "")
                {
                    Login = other.Login;
                }
            }
            unknownFields = UnknownFieldSet.MergeFrom(unknownFields, other.unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, ref input);
                        break;
                    case 10:
                        if (nomCompte == null)
                        {
                            NomCompte = new NomCompteProto();
                        }
                        input.ReadMessage(NomCompte);
                        break;
                    case 18:
                        // Each tag 18 decodes one wrapper. When several appear, the last non-empty
                        // one wins, and an empty one is kept only while no non-empty value has
                        // been read.
                        string value = loginCodec.Read(ref input);
                        if (login == null || value != "")
                        {
                            Login = value;
                        }
                        break;
                }
            }
        }
    }
}
