/*
 * Two Protocol Buffers message types for the Google.Protobuf runtime: one wraps a single nested
 * JetonProto, the other adds two optional strings and a progress-state enum to it. Serialization
 * goes from WriteTo through the stream into InternalWriteTo, which emits each set field with its
 * tag, and CalculateSize must count exactly the bytes that method writes. Parsing goes from Parser
 * or MergeFrom(CodedInputStream) into InternalMergeFrom, which reads tags until the input ends and
 * keeps any field it does not recognise in _unknownFields so that later writes emit it again.
 * Clone, Equals and GetHashCode cover the same fields, unknown ones included, and both descriptors
 * are taken by index from ProgrammationReflection.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;


namespace TelbeZa.RPC
{
    /// <summary>
    ///CallBack_AnnulationCreationProto
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class CallBack_AnnulationCreationProto : pb::IMessage<CallBack_AnnulationCreationProto>
            , pb::IMessage
            , global::System.IEquatable<CallBack_AnnulationCreationProto>
            , pb::IDeepCloneable<CallBack_AnnulationCreationProto>
            , pb::IBufferMessage
    {
        /// <summary>
        /// Holds fields read from the wire whose tags this class does not handle; it stays null
        /// until the first one is seen, which is why every use below checks or passes it through
        /// the UnknownFieldSet helpers.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        /// <summary>Field number for the "jeton" field.</summary>
        public const int JetonFieldNumber = 1;
        /// <summary>
        /// Null means the field is absent: nothing is written for it, and reads and merges create a
        /// JetonProto on demand before filling it.
        /// </summary>
        private global::TelbeZa.RPC.JetonProto jeton_;
        /// <summary>
        /// The parameterless constructor leaves jeton_ and _unknownFields null, so a new message
        /// serializes to zero bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CallBack_AnnulationCreationProto() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CallBack_AnnulationCreationProto(CallBack_AnnulationCreationProto other) : this() {
            // The nested message is deep-cloned rather than shared, so changing the copy's Jeton
            // never alters the source; a null stays null.
            jeton_ = other.jeton_ != null ? other.jeton_.Clone() : null;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        /// <summary>
        /// The parser's factory builds a fresh empty instance for every parse, so parsed messages
        /// never share state.
        /// </summary>
        private static readonly pb::MessageParser<CallBack_AnnulationCreationProto> _parser = new pb::MessageParser<CallBack_AnnulationCreationProto>(() => new CallBack_AnnulationCreationProto());
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<CallBack_AnnulationCreationProto> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
            // The descriptor is looked up by its position in the file's message list, so that
            // index has to match where this message sits in ProgrammationReflection.
            get { return global::TelbeZa.RPC.ProgrammationReflection.Descriptor.MessageTypes[29]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CallBack_AnnulationCreationProto Clone() {
            return new CallBack_AnnulationCreationProto(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::TelbeZa.RPC.JetonProto Jeton {
            get { return jeton_; }
            set {
                jeton_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as CallBack_AnnulationCreationProto);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CallBack_AnnulationCreationProto other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // object.Equals treats two null Jeton values as equal and a null and a non-null one as
            // different, and otherwise defers to JetonProto's own Equals.
            if (!object.Equals(Jeton, other.Jeton)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // Each present field is XORed into a seed of 1, and absent fields are skipped, so an
            // empty message hashes to 1 and two equal messages give the same value.
            int hash = 1;
            if (jeton_ != null) hash ^= Jeton.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            // The stream calls back into InternalWriteTo below, so the field-writing logic lives
            // only there.
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Only a non-null Jeton is written; an absent field costs no bytes.
            if (jeton_ != null) {
                // Tag 10 is field number 1 shifted left by three bits with wire type 2
                // (length-delimited), i.e. (1 << 3) | 2; WriteMessage then writes the length
                // prefix followed by the nested bytes.
                output.WriteRawTag(10);
                output.WriteMessage(Jeton);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (jeton_ != null) {
                // The 1 counts the single-byte tag 10; ComputeMessageSize adds the varint length
                // prefix and the nested message's own size.
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Jeton);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CallBack_AnnulationCreationProto other) {
            if (other == null) {
                return;
            }
            // Merging a nested message combines it field by field into the existing Jeton instead
            // of replacing it, creating an empty one first when this message has none.
            if (other.jeton_ != null) {
                if (jeton_ == null) {
                    Jeton = new global::TelbeZa.RPC.JetonProto();
                }
                Jeton.MergeFrom(other.Jeton);
            }
            // Unknown fields from the other message are appended to this one's set, which is
            // created if it was null.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            // The stream calls back into InternalMergeFrom, so reading an encoded message merges
            // into the current contents instead of clearing them first.
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                // The low three bits of a tag are the wire type, and type 4 closes a group, so
                // returning here hands control back to whoever is reading the enclosing group.
                if ((tag & 7) == 4) {
                    // Abort on any end group tag.
                    return;
                }
                switch(tag) {
                    default:
                        // Any tag other than 10 is stored whole in _unknownFields rather than
                        // dropped.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // A repeated field-1 entry on the wire merges into the same Jeton instead of
                    // replacing it, matching the rule for singular embedded messages.
                    case 10: {
                        if (jeton_ == null) {
                            Jeton = new global::TelbeZa.RPC.JetonProto();
                        }
                        input.ReadMessage(Jeton);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Message with four optional fields: two nullable strings, an EnumEtatProgressionProto state
    /// and a nested JetonProto; it follows the same write, size, merge and parse flow as the class
    /// above.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class CallBack_CommandeTerminedProto : pb::IMessage<CallBack_CommandeTerminedProto>
            , pb::IMessage
            , global::System.IEquatable<CallBack_CommandeTerminedProto>
            , pb::IDeepCloneable<CallBack_CommandeTerminedProto>
            , pb::IBufferMessage
    {
        private pb::UnknownFieldSet _unknownFields;

        /// <summary>Field number for the "programId" field.</summary>
        public const int ProgramIdFieldNumber = 1;
        /// <summary>
        /// A class-wrapper codec for strings writes the value as a nested wrapper message under tag
        /// 10, i.e. (1 &lt;&lt; 3) | 2, so a null string is distinguishable from an empty one, and
        /// null means the field is absent.
        /// </summary>
        private static readonly pb::FieldCodec<string> _single_programId_codec = pb::FieldCodec.ForClassWrapper<string>(10);
        private string programId_;

        /// <summary>Field number for the "etat" field.</summary>
        public const int EtatFieldNumber = 2;
        /// <summary>
        /// EtatNouveau is the default state: it is never written, is skipped in hashing, and never
        /// overwrites another value during a merge.
        /// </summary>
        private global::TelbeZa.RPC.EnumEtatProgressionProto etat_ = global::TelbeZa.RPC.EnumEtatProgressionProto.EtatNouveau;

        /// <summary>Field number for the "idProgrammation" field.</summary>
        public const int IdProgrammationFieldNumber = 3;
        /// <summary>
        /// Same wrapper encoding as the program id, under tag 26, which is (3 &lt;&lt; 3) | 2 for
        /// field number 3.
        /// </summary>
        private static readonly pb::FieldCodec<string> _single_idProgrammation_codec = pb::FieldCodec.ForClassWrapper<string>(26);
        private string idProgrammation_;

        /// <summary>Field number for the "jeton" field.</summary>
        public const int JetonFieldNumber = 4;
        private global::TelbeZa.RPC.JetonProto jeton_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CallBack_CommandeTerminedProto() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CallBack_CommandeTerminedProto(CallBack_CommandeTerminedProto other) : this() {
            // Strings are immutable, so copying the references is enough here; only the nested
            // Jeton needs a deep clone.
            programId_ = other.programId_;
            etat_ = other.etat_;
            idProgrammation_ = other.idProgrammation_;
            // As in the class above, Jeton is deep-cloned so that the copy and the source never
            // share it.
            jeton_ = other.jeton_ != null ? other.jeton_.Clone() : null;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        private static readonly pb::MessageParser<CallBack_CommandeTerminedProto> _parser = new pb::MessageParser<CallBack_CommandeTerminedProto>(() => new CallBack_CommandeTerminedProto());
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<CallBack_CommandeTerminedProto> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
            // Indexed lookup again; this message must sit at this position in
            // ProgrammationReflection's message list.
            get { return global::TelbeZa.RPC.ProgrammationReflection.Descriptor.MessageTypes[27]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CallBack_CommandeTerminedProto Clone() {
            return new CallBack_CommandeTerminedProto(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ProgramId {
            get { return programId_; }
            set {
                programId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::TelbeZa.RPC.EnumEtatProgressionProto Etat {
            get { return etat_; }
            set {
                etat_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string IdProgrammation {
            get { return idProgrammation_; }
            set {
                idProgrammation_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::TelbeZa.RPC.JetonProto Jeton {
            get { return jeton_; }
            set {
                jeton_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as CallBack_CommandeTerminedProto);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CallBack_CommandeTerminedProto other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // The string != operator compares by value, so two distinct string instances with the
            // same text count as equal, and null differs from the empty string.
            if (ProgramId != other.ProgramId) return false;
            if (Etat != other.Etat) return false;
            if (IdProgrammation != other.IdProgrammation) return false;
            if (!object.Equals(Jeton, other.Jeton)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            if (programId_ != null) hash ^= ProgramId.GetHashCode();
            // Etat takes part in the hash only when it differs from the default, which is
            // consistent with Equals because a default Etat adds nothing.
            if (Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.EtatNouveau) hash ^= Etat.GetHashCode();
            if (idProgrammation_ != null) hash ^= IdProgrammation.GetHashCode();
            if (jeton_ != null) hash ^= Jeton.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // The codec writes both tag 10 and the wrapped value, so no separate WriteRawTag call
            // is needed for this field.
            if (programId_ != null) {
                _single_programId_codec.WriteTagAndValue(ref output, ProgramId);
            }
            // Enum values are sent only when they are not EtatNouveau, so a message whose state is
            // the default has no field-2 bytes at all.
            if (Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.EtatNouveau) {
                // Tag 16 is (2 << 3) | 0: field number 2 with wire type 0 (varint), followed by
                // the enum's integer value.
                output.WriteRawTag(16);
                output.WriteEnum((int) Etat);
            }
            if (idProgrammation_ != null) {
                _single_idProgrammation_codec.WriteTagAndValue(ref output, IdProgrammation);
            }
            if (jeton_ != null) {
                output.WriteRawTag(34);
                output.WriteMessage(Jeton);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (programId_ != null) {
                size += _single_programId_codec.CalculateSizeWithTag(ProgramId);
            }
            // One byte for tag 16 plus the varint size of the enum's integer; negative values take
            // ten bytes as varints.
            if (Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.EtatNouveau) {
                size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Etat);
            }
            if (idProgrammation_ != null) {
                size += _single_idProgrammation_codec.CalculateSizeWithTag(IdProgrammation);
            }
            if (jeton_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Jeton);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CallBack_CommandeTerminedProto other) {
            if (other == null) {
                return;
            }
            if (other.programId_ != null) {
                // An incoming empty string replaces only a null value, so a non-empty program id
                // already set here is not cleared by an empty one, while any non-empty incoming
                // value always wins.
                if (programId_ == null || other.ProgramId != "") {
                    ProgramId = other.ProgramId;
                }
            }
            // Because the default is indistinguishable from unset, merging a message whose Etat is
            // EtatNouveau leaves this message's state unchanged.
            if (other.Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.EtatNouveau) {
                Etat = other.Etat;
            }
            if (other.idProgrammation_ != null) {
                // Same rule as the program id: an empty incoming string fills only a null field,
                // and a non-empty one always overwrites.
                if (idProgrammation_ == null || other.IdProgrammation != "") {
                    IdProgrammation = other.IdProgrammation;
                }
            }
            // The nested Jeton is merged into the existing instance, created empty first when
            // absent.
            if (other.jeton_ != null) {
                if (jeton_ == null) {
                    Jeton = new global::TelbeZa.RPC.JetonProto();
                }
                Jeton.MergeFrom(other.Jeton);
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop; tags are processed
            // in the order they appear, so later occurrences of a field overwrite or merge into
            // earlier ones.
            while ((tag = input.ReadTag()) != 0) {
                if ((tag & 7) == 4) {
                    // Abort on any end group tag.
                    return;
                }
                switch(tag) {
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10: {
                        // The codec reads the wrapper message and returns its string; the same
                        // empty-versus-null rule as in MergeFrom applies, so an empty value read
                        // later does not erase an earlier non-empty one.
                        string value = _single_programId_codec.Read(ref input);
                        if (programId_ == null || value != "") {
                            ProgramId = value;
                        }
                        break;
                    }
                    case 16: {
                        // ReadEnum returns a raw integer and the cast accepts any value, so
                        // numbers with no named EnumEtatProgressionProto member are kept as they
                        // are rather than rejected.
                        Etat = (global::TelbeZa.RPC.EnumEtatProgressionProto) input.ReadEnum();
                        break;
                    }
                    case 26: {
                        string value = _single_idProgrammation_codec.Read(ref input);
                        if (idProgrammation_ == null || value != "") {
                            IdProgrammation = value;
                        }
                        break;
                    }
                    // Tag 34 is (4 << 3) | 2, the length-delimited Jeton field; each occurrence
                    // merges into the same instance, created on first use.
                    case 34: {
                        if (jeton_ == null) {
                            Jeton = new global::TelbeZa.RPC.JetonProto();
                        }
                        input.ReadMessage(Jeton);
                        break;
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591, 0612, 3021
