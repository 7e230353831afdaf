/*
 * Defines three protobuf message types of the CenterAPI schema, along with how each one is copied,
 * compared, hashed, sized, written and read using Google.Protobuf. ConfigurationExterneResponse
 * carries a oneof that holds either an error (field 1) or an external configuration (field 2),
 * tracked by one object slot plus a case enum. DasboardProto wraps one optional nested message.
 * DefineConditionsRequest holds an int64, a string carried as a wrapper message, and a nested
 * value list. In each type, CalculateSize must count exactly the bytes InternalWriteTo emits, and
 * InternalMergeFrom reads back the same tags while keeping unrecognised fields in an
 * UnknownFieldSet so they are written out again.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    /// <summary>
    /// The debugger shows the JSON diagnostic text from ToString instead of the type name.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ConfigurationExterneResponse : IMessage<ConfigurationExterneResponse>, IMessage, IEquatable<ConfigurationExterneResponse>, IDeepCloneable<ConfigurationExterneResponse>, IBufferMessage
    {
        /// <summary>
        /// Shared parser whose factory builds an empty instance for each message it parses; it is
        /// exposed through Parser.
        /// </summary>
        private static readonly MessageParser<ConfigurationExterneResponse> _parser = new MessageParser<ConfigurationExterneResponse>(() => new ConfigurationExterneResponse());
        /// <summary>
        /// Fields whose tags this type does not recognise, kept so they survive a read-then-write
        /// round trip; stays null until one is read or merged in.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// Field numbers of the two oneof members; they equal the Erreur and Configuration values
        /// of RetourOneofCase.
        /// </summary>
        public const int ErreurFieldNumber = 1;
        public const int ConfigurationFieldNumber = 2;

        /// <summary>
        /// Holds whichever oneof member is set, typed as object; retourCase_ says which type it is,
        /// so the two must always be updated together.
        /// </summary>
        private object retour_;
        private RetourOneofCase retourCase_ = RetourOneofCase.None;

        /// <summary>
        /// Tells which member of the retour oneof is present; None means neither was set or read.
        /// </summary>
        public enum RetourOneofCase
        {
            None = 0,
            Erreur = 1,
            Configuration = 2,
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<ConfigurationExterneResponse> Parser => _parser;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => CenterAPIReflection.Descriptor.MessageTypes[54];

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public ConfigurationExterneResponse()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public ConfigurationExterneResponse(ConfigurationExterneResponse other) : this()
        {
            // Deep-copies only the active oneof member; with None, both slots keep their defaults.
            switch (other.RetourCase)
            {
                case RetourOneofCase.Erreur:
                    Erreur = other.Erreur.Clone();
                    break;
                case RetourOneofCase.Configuration:
                    Configuration = other.Configuration.Clone();
                    break;
            }
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public ConfigurationExterneResponse Clone()
        {
            return new ConfigurationExterneResponse(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RetourAvecCodeErreurProto Erreur
        {
            // Returns null unless Erreur is the active case, so after Configuration is set this
            // reads null even though retour_ is non-null.
            get { return retourCase_ == RetourOneofCase.Erreur ? (RetourAvecCodeErreurProto)retour_ : null; }
            set
            {
                retour_ = value;
                // Assigning null clears the whole oneof, including a Configuration that was
                // active; assigning a value replaces whatever member was set.
                retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Erreur;
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public ConfigurationExterne Configuration
        {
            // Same rule as Erreur: non-null only while Configuration is the active case.
            get { return retourCase_ == RetourOneofCase.Configuration ? (ConfigurationExterne)retour_ : null; }
            set
            {
                retour_ = value;
                retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Configuration;
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RetourOneofCase RetourCase => retourCase_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void ClearRetour()
        {
            // Resets both slots together so the getters and RetourCase stay in agreement.
            retourCase_ = RetourOneofCase.None;
            retour_ = null;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ConfigurationExterneResponse);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(ConfigurationExterneResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Each accessor returns null for the inactive member, so these two checks compare
            // whichever value is set, and the case check then requires the same member to be
            // active on both sides.
            if (!object.Equals(Erreur, other.Erreur)) return false;
            if (!object.Equals(Configuration, other.Configuration)) return false;
            if (RetourCase != other.RetourCase) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // Starts at 1 and XORs in the active member's hash, the case number and any unknown
            // fields; an empty message with case None hashes to 1 ^ 0 = 1.
            int hash = 1;
            if (retourCase_ == RetourOneofCase.Erreur) hash ^= Erreur.GetHashCode();
            if (retourCase_ == RetourOneofCase.Configuration) hash ^= Configuration.GetHashCode();
            hash ^= (int)retourCase_;
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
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
            // Hands off to the buffer-based writer, which calls InternalWriteTo below.
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Only the active member is written; with case None, only unknown fields reach the
            // output.
            if (retourCase_ == RetourOneofCase.Erreur)
            {
                // Tag 10 is field 1 shifted left by three with wire type 2 (length-delimited): 1
                // << 3 | 2 = 10.
                output.WriteRawTag(10);
                // Writes the nested message's length first, then its bytes.
                output.WriteMessage(Erreur);
            }
            if (retourCase_ == RetourOneofCase.Configuration)
            {
                // Tag 18 is field 2 with wire type 2: 2 << 3 | 2 = 18.
                output.WriteRawTag(18);
                output.WriteMessage(Configuration);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (retourCase_ == RetourOneofCase.Erreur)
            {
                // One byte for the tag plus the length prefix and body counted by
                // ComputeMessageSize; this must match what InternalWriteTo emits.
                size += 1 + CodedOutputStream.ComputeMessageSize(Erreur);
            }
            if (retourCase_ == RetourOneofCase.Configuration)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(Configuration);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(ConfigurationExterneResponse other)
        {
            // A null source leaves this message unchanged.
            if (other == null)
            {
                return;
            }
            // Merging follows the source's active member: if the source holds Erreur while this
            // holds Configuration, the Erreur getter reads null, a new instance is set, and
            // Configuration is dropped.
            switch (other.RetourCase)
            {
                case RetourOneofCase.Erreur:
                    if (Erreur == null)
                    {
                        Erreur = new RetourAvecCodeErreurProto();
                    }
                    // Merges field by field into the existing value instead of replacing it.
                    Erreur.MergeFrom(other.Erreur);
                    break;
                case RetourOneofCase.Configuration:
                    if (Configuration == null)
                    {
                        Configuration = new ConfigurationExterne();
                    }
                    Configuration.MergeFrom(other.Configuration);
                    break;
            }
            // Unknown fields from the source are added to this message's set.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            // Parsing starts here and reaches InternalMergeFrom through the parse context.
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group; returning here leaves that tag to the
                // reader of the enclosing group.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    case 10:
                        {
                            // A fresh instance is seeded with the current value only when the same
                            // member is already active, so two occurrences of field 1 merge, while
                            // a Configuration read earlier is replaced.
                            var subBuilder = new RetourAvecCodeErreurProto();
                            if (retourCase_ == RetourOneofCase.Erreur)
                            {
                                subBuilder.MergeFrom(Erreur);
                            }
                            input.ReadMessage(subBuilder);
                            // Assigning through the setter switches the case to Erreur.
                            Erreur = subBuilder;
                            break;
                        }
                    case 18:
                        {
                            // Mirror of field 1: repeated occurrences of field 2 merge, and a
                            // previously read Erreur is discarded.
                            var subBuilder = new ConfigurationExterne();
                            if (retourCase_ == RetourOneofCase.Configuration)
                            {
                                subBuilder.MergeFrom(Configuration);
                            }
                            input.ReadMessage(subBuilder);
                            Configuration = subBuilder;
                            break;
                        }
                    default:
                        // Any other tag is kept in _unknownFields rather than dropped.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class DasboardProto : IMessage<DasboardProto>, IMessage, IEquatable<DasboardProto>, IDeepCloneable<DasboardProto>, IBufferMessage
    {
        /// <summary>
        /// Parser whose factory returns an empty DasboardProto for each parse.
        /// </summary>
        private static readonly MessageParser<DasboardProto> _parser = new MessageParser<DasboardProto>(() => new DasboardProto());
        private UnknownFieldSet _unknownFields;

        public const int DashboardDTOFieldNumber = 1;
        /// <summary>
        /// Null means field 1 is absent; it is then neither written nor counted in the size.
        /// </summary>
        private GroupePersistantBinaireProto dashboardDTO_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<DasboardProto> Parser => _parser;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => CenterAPIReflection.Descriptor.MessageTypes[39];

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public DasboardProto()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public DasboardProto(DasboardProto other) : this()
        {
            // Deep-copies the nested message so the copy and the source can be changed
            // independently.
            dashboardDTO_ = other.dashboardDTO_ != null ? other.dashboardDTO_.Clone() : null;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public DasboardProto Clone()
        {
            return new DasboardProto(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public GroupePersistantBinaireProto DashboardDTO
        {
            get { return dashboardDTO_; }
            set { dashboardDTO_ = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as DasboardProto);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(DasboardProto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // object.Equals handles a null on either side and otherwise uses the nested message's
            // own Equals.
            if (!object.Equals(DashboardDTO, other.DashboardDTO)) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // An absent field contributes nothing, so an empty message with no unknown fields
            // hashes to 1.
            if (dashboardDTO_ != null) hash ^= DashboardDTO.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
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
            if (dashboardDTO_ != null)
            {
                // Tag 10: field 1 with wire type 2.
                output.WriteRawTag(10);
                output.WriteMessage(DashboardDTO);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (dashboardDTO_ != null)
            {
                // One tag byte plus the length-prefixed size of the nested message.
                size += 1 + CodedOutputStream.ComputeMessageSize(DashboardDTO);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(DasboardProto other)
        {
            if (other == null)
            {
                return;
            }
            // Only a present source field is merged; the target is created if missing and then
            // merged into, not replaced.
            if (other.dashboardDTO_ != null)
            {
                if (dashboardDTO_ == null)
                {
                    DashboardDTO = new GroupePersistantBinaireProto();
                }
                DashboardDTO.MergeFrom(other.DashboardDTO);
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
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
                    case 10:
                        // Reading reuses the existing instance, so if field 1 appears more than
                        // once in the input, the occurrences merge into one value.
                        if (dashboardDTO_ == null)
                        {
                            DashboardDTO = new GroupePersistantBinaireProto();
                        }
                        input.ReadMessage(DashboardDTO);
                        break;
                    default:
                        // Unrecognised tags are preserved in _unknownFields.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class DefineConditionsRequest : IMessage<DefineConditionsRequest>, IMessage, IEquatable<DefineConditionsRequest>, IDeepCloneable<DefineConditionsRequest>, IBufferMessage
    {
        private static readonly MessageParser<DefineConditionsRequest> _parser = new MessageParser<DefineConditionsRequest>(() => new DefineConditionsRequest());
        /// <summary>
        /// Codec for field 2 as a string wrapper message with tag 18 (2 &lt;&lt; 3 | 2). A null
        /// string is left out, while an empty string is still written, so absent and empty stay
        /// distinct on the wire.
        /// </summary>
        private static readonly FieldCodec<string> _single_conditionId_codec = FieldCodec.ForClassWrapper<string>(18);
        private UnknownFieldSet _unknownFields;

        public const int CalculIdFieldNumber = 1;
        /// <summary>
        /// Zero is the default and is never written, so a receiver cannot tell 0 from absent.
        /// </summary>
        private long calculId_;

        public const int ConditionIdFieldNumber = 2;
        private string conditionId_;

        public const int ConditionValuesObjectFieldNumber = 3;
        /// <summary>
        /// Null means field 3 is absent.
        /// </summary>
        private ListObjectProto conditionValuesObject_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<DefineConditionsRequest> Parser => _parser;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => CenterAPIReflection.Descriptor.MessageTypes[1];

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public DefineConditionsRequest()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public DefineConditionsRequest(DefineConditionsRequest other) : this()
        {
            calculId_ = other.calculId_;
            // Strings are immutable, so the copy can share the reference.
            ConditionId = other.ConditionId;
            conditionValuesObject_ = other.conditionValuesObject_ != null ? other.conditionValuesObject_.Clone() : null;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public DefineConditionsRequest Clone()
        {
            return new DefineConditionsRequest(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public long CalculId
        {
            get { return calculId_; }
            set { calculId_ = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string ConditionId
        {
            get { return conditionId_; }
            set { conditionId_ = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public ListObjectProto ConditionValuesObject
        {
            get { return conditionValuesObject_; }
            set { conditionValuesObject_ = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as DefineConditionsRequest);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(DefineConditionsRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (CalculId != other.CalculId) return false;
            // String != compares contents ordinally; null equals only null here.
            if (ConditionId != other.ConditionId) return false;
            if (!object.Equals(ConditionValuesObject, other.ConditionValuesObject)) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // Zero and null values are skipped, matching the fields left out when writing.
            if (CalculId != 0L) hash ^= CalculId.GetHashCode();
            if (conditionId_ != null) hash ^= ConditionId.GetHashCode();
            if (conditionValuesObject_ != null) hash ^= ConditionValuesObject.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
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
            // Tag 8 is field 1 with wire type 0 (varint): 1 << 3 | 0 = 8.
            if (CalculId != 0L)
            {
                output.WriteRawTag(8);
                output.WriteInt64(CalculId);
            }
            if (conditionId_ != null)
            {
                // The codec writes tag 18 followed by the length-prefixed wrapper holding the
                // string.
                _single_conditionId_codec.WriteTagAndValue(ref output, ConditionId);
            }
            if (conditionValuesObject_ != null)
            {
                // Tag 26 is field 3 with wire type 2: 3 << 3 | 2 = 26.
                output.WriteRawTag(26);
                output.WriteMessage(ConditionValuesObject);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (CalculId != 0L)
            {
                // One tag byte plus the varint length of the value: CalculId = 300 needs 2 varint
                // bytes, so 3 bytes in all; any negative value needs 10 varint bytes, so 11.
                size += 1 + CodedOutputStream.ComputeInt64Size(CalculId);
            }
            if (conditionId_ != null)
            {
                // Counts the tag and the wrapper message together, matching WriteTagAndValue.
                size += _single_conditionId_codec.CalculateSizeWithTag(ConditionId);
            }
            if (conditionValuesObject_ != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(ConditionValuesObject);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(DefineConditionsRequest other)
        {
            if (other == null)
            {
                return;
            }
            // A zero CalculId in the source counts as unset and does not overwrite this one.
            if (other.CalculId != 0L)
            {
                CalculId = other.CalculId;
            }
            if (other.conditionId_ != null)
            {
                // A non-empty source string always replaces this one, but an empty source string
                // only fills a null: with this = "A" and other = "", the result stays "A"; with
                // this = null, it becomes "".
                if (conditionId_ == null || other.ConditionId != "")
                {
                    ConditionId = other.ConditionId;
                }
            }
            if (other.conditionValuesObject_ != null)
            {
                if (conditionValuesObject_ == null)
                {
                    ConditionValuesObject = new ListObjectProto();
                }
                // Merges the value list into the existing one rather than replacing it.
                ConditionValuesObject.MergeFrom(other.ConditionValuesObject);
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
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
                    case 8:
                        // If field 1 occurs more than once, the last value read wins.
                        CalculId = input.ReadInt64();
                        break;
                    case 18:
                        {
                            string value = _single_conditionId_codec.Read(ref input);
                            // Same rule as MergeFrom: an empty string read from input only
                            // replaces a null ConditionId.
                            if (conditionId_ == null || value != "")
                            {
                                ConditionId = value;
                            }
                            break;
                        }
                    case 26:
                        // Reuses the existing list so repeated field 3 occurrences merge.
                        if (conditionValuesObject_ == null)
                        {
                            ConditionValuesObject = new ListObjectProto();
                        }
                        input.ReadMessage(ConditionValuesObject);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
