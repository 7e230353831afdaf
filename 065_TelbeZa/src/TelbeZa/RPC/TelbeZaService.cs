/*
 * Defines three protocol buffer request messages, each made of string fields plus, in two of them,
 * a nested token or an integer level. Writing goes through the IBufferMessage pair: WriteTo hands
 * the message to the output stream, which calls back InternalWriteTo. Reading works the same way:
 * MergeFrom(CodedInputStream) hands it to the input stream, which calls back InternalMergeFrom and
 * its tag loop. String fields use a wrapper codec, so a null field is absent on the wire while an
 * empty string is still sent, and CalculateSize mirrors InternalWriteTo field for field. Tags the
 * class does not recognise are kept in _unknownFields and written back out, so they survive a read
 * and write round trip.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed partial class SupprimerDossierRequest : pb::IMessage<SupprimerDossierRequest>, pb::IBufferMessage {
        /// <summary>
        /// Collects fields whose tags InternalMergeFrom does not recognise. It stays null until the
        /// first such field arrives, and its contents are written after the known fields.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>Field number for the "Identifiant" field.</summary>
        public const int IdentifiantFieldNumber = 1;
        /// <summary>
        /// Null means the field is absent and is skipped when writing. An empty string counts as a
        /// present value and is written.
        /// </summary>
        private string identifiant_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerDossierRequest() {
          // If no implementation of this partial method is declared elsewhere, the language drops
          // the call.
          OnConstruction();
        }

        partial void OnConstruction();

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerDossierRequest(SupprimerDossierRequest other) : this() {
          // Strings are immutable, so sharing the reference is enough. The token is cloned, so
          // later changes to either copy's token don't reach the other, and the unknown fields get
          // their own copy too.
          identifiant_ = other.identifiant_;
          idParent_ = other.idParent_;
          nomDossierParent_ = other.nomDossierParent_;
          nomDossier_ = other.nomDossier_;
          jeton_ = other.jeton_ != null ? other.jeton_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }
        /// <summary>
        /// Shared parser whose factory builds an empty instance, which parsing then fills through
        /// InternalMergeFrom.
        /// </summary>
        private static readonly pb::MessageParser<SupprimerDossierRequest> _parser = new pb::MessageParser<SupprimerDossierRequest>(() => new SupprimerDossierRequest());
        /// <summary>
        /// Wrapper codec for field 1. Tag 10 is (1 &lt;&lt; 3) | 2, meaning field number 1 with the
        /// length-delimited wire type. The string goes out as a small nested message, so null can
        /// be told apart from "".
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_identifiant_codec
            = pb::FieldCodec.ForClassWrapper<string>(10);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public static pb::MessageParser<SupprimerDossierRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
          // The descriptor is looked up by position in the reflection class's message list. This
          // index must match where this message sits in that list.
          get { return PersistanceMySystemReflection.Descriptor.MessageTypes[30]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerDossierRequest Clone() {
          // Copies through the copy constructor, so the clone owns its own token and unknown-field
          // set.
          return new SupprimerDossierRequest(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string Identifiant {
          get { return identifiant_; }
          set {
            identifiant_ = value;
          }
        }

        /// <summary>Field number for the "IdParent" field.</summary>
        private string idParent_;
        public const int IdParentFieldNumber = 2;
        /// <summary>
        /// Tag 18 is (2 &lt;&lt; 3) | 2: field 2, length-delimited, written as a wrapper like the
        /// first field.
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_idParent_codec
            = pb::FieldCodec.ForClassWrapper<string>(18);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string IdParent {
          get { return idParent_; }
          set {
            idParent_ = value;
          }
        }

        /// <summary>Field number for the "NomDossierParent" field.</summary>
        private string nomDossierParent_;
        public const int NomDossierParentFieldNumber = 3;
        /// <summary>
        /// Tag 26 is (3 &lt;&lt; 3) | 2: field 3, length-delimited wrapper.
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_nomDossierParent_codec
            = pb::FieldCodec.ForClassWrapper<string>(26);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string NomDossierParent {
          get { return nomDossierParent_; }
          set {
            nomDossierParent_ = value;
          }
        }

        /// <summary>Field number for the "NomDossier" field.</summary>
        private string nomDossier_;
        public const int NomDossierFieldNumber = 4;
        /// <summary>
        /// Tag 34 is (4 &lt;&lt; 3) | 2: field 4, length-delimited wrapper.
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_nomDossier_codec
            = pb::FieldCodec.ForClassWrapper<string>(34);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string NomDossier {
          get { return nomDossier_; }
          set {
            nomDossier_ = value;
          }
        }

        /// <summary>Field number for the "Jeton" field.</summary>
        public const int JetonFieldNumber = 5;
        /// <summary>
        /// Nested token message, where null means absent. It is written under tag 42, which is (5
        /// &lt;&lt; 3) | 2.
        /// </summary>
        private JetonProto jeton_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public JetonProto Jeton {
          get { return jeton_; }
          set {
            jeton_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override bool Equals(object other) {
          // The as cast yields null for any other type or for null, and the typed overload then
          // answers false.
          return Equals(other as SupprimerDossierRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public bool Equals(SupprimerDossierRequest other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // String != compares by value, and two nulls compare equal. So an absent field equals
          // only another absent field, never "".
          if (Identifiant != other.Identifiant) return false;
          if (IdParent != other.IdParent) return false;
          if (NomDossierParent != other.NomDossierParent) return false;
          if (NomDossier != other.NomDossier) return false;
          // object.Equals handles either side being null, then defers to the token's own Equals.
          if (!object.Equals(Jeton, other.Jeton)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override int GetHashCode() {
          // Each present field XORs its hash into a seed of 1, and absent fields add nothing.
          // Equal instances have the same fields present with equal values, so they hash the same.
          int hash = 1;
          if (identifiant_ != null) hash ^= Identifiant.GetHashCode();
          if (idParent_ != null) hash ^= IdParent.GetHashCode();
          if (nomDossierParent_ != null) hash ^= NomDossierParent.GetHashCode();
          if (nomDossier_ != null) hash ^= NomDossier.GetHashCode();
          if (jeton_ != null) hash ^= Jeton.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override string ToString() {
          // Produces JSON text, which the DebuggerDisplay attribute on the class shows in the
          // debugger.
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
          // The stream calls back into InternalWriteTo below to emit the fields.
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          // Fields are written in ascending field number, each only when non-null. A message with
          // every field null and no unknown fields therefore serialises to zero bytes.
          if (identifiant_ != null) {
            _single_identifiant_codec.WriteTagAndValue(ref output, Identifiant);
          }
          if (idParent_ != null) {
            _single_idParent_codec.WriteTagAndValue(ref output, IdParent);
          }
          if (nomDossierParent_ != null) {
            _single_nomDossierParent_codec.WriteTagAndValue(ref output, NomDossierParent);
          }
          if (nomDossier_ != null) {
            _single_nomDossier_codec.WriteTagAndValue(ref output, NomDossier);
          }
          if (jeton_ != null) {
            // The tag byte 42 goes first, then WriteMessage writes the token's length prefix
            // followed by its bytes.
            output.WriteRawTag(42);
            output.WriteMessage(Jeton);
          }
          if (_unknownFields != null) {
            // Unknown fields kept from an earlier read go last, after the known ones.
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public int CalculateSize() {
          // Must count exactly what InternalWriteTo writes, under the same null checks. The length
          // prefix of any enclosing message is taken from this value.
          int size = 0;
          if (identifiant_ != null) {
            size += _single_identifiant_codec.CalculateSizeWithTag(Identifiant);
          }
          if (idParent_ != null) {
            size += _single_idParent_codec.CalculateSizeWithTag(IdParent);
          }
          if (nomDossierParent_ != null) {
            size += _single_nomDossierParent_codec.CalculateSizeWithTag(NomDossierParent);
          }
          if (nomDossier_ != null) {
            size += _single_nomDossier_codec.CalculateSizeWithTag(NomDossier);
          }
          if (jeton_ != null) {
            // One byte for tag 42, plus ComputeMessageSize, which counts the token's length prefix
            // along with its body.
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Jeton);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void MergeFrom(SupprimerDossierRequest other) {
          // A null source leaves this instance unchanged.
          if (other == null) {
            return;
          }
          if (other.identifiant_ != null) {
            // An incoming "" overwrites only a null field, and any non-empty incoming value always
            // wins. Merging Identifiant "" into "abc" keeps "abc", while merging "" into null sets
            // "".
            if (identifiant_ == null || other.Identifiant != "") {
              Identifiant = other.Identifiant;
            }
          }
          if (other.idParent_ != null) {
            if (idParent_ == null || other.IdParent != "") {
              IdParent = other.IdParent;
            }
          }
          if (other.nomDossierParent_ != null) {
            if (nomDossierParent_ == null || other.NomDossierParent != "") {
              NomDossierParent = other.NomDossierParent;
            }
          }
          if (other.nomDossier_ != null) {
            if (nomDossier_ == null || other.NomDossier != "") {
              NomDossier = other.NomDossier;
            }
          }
          // The token is merged field by field into the existing one rather than replaced. When
          // this side has none, an empty token is created first.
          if (other.jeton_ != null) {
            if (jeton_ == null) {
              Jeton = new JetonProto();
            }
            Jeton.MergeFrom(other.Jeton);
          }
          // Adds the source's unknown fields to ours. The helper returns the set to keep, so the
          // result is assigned back even when ours was null.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
          // Reading merges into the current values rather than resetting them first, so fields
          // absent from the input keep what they had.
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          // ReadTag returns 0 at the end of the input, which ends the loop.
          while ((tag = input.ReadTag()) != 0) {
          // The low three bits of a tag are the wire type. Type 4 ends a group, so control returns
          // to whatever is parsing the enclosing group.
          if ((tag & 7) == 4) {
            // Abort on any end group tag.
            return;
          }
          // Tags are matched whole, field number and wire type together. A known field number
          // arriving with another wire type falls to default and is kept as unknown.
          switch(tag) {
              default:
                // Keeps the unrecognised field's raw data so it can be written back later.
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                string value = _single_identifiant_codec.Read(ref input);
                // Same rule as MergeFrom: a later "" for this field does not blank a value already
                // read.
                if (identifiant_ == null || value != "") {
                  Identifiant = value;
                }
                break;
              }
              case 18: {
                string value = _single_idParent_codec.Read(ref input);
                if (idParent_ == null || value != "") {
                  IdParent = value;
                }
                break;
              }
              case 26: {
                string value = _single_nomDossierParent_codec.Read(ref input);
                if (nomDossierParent_ == null || value != "") {
                  NomDossierParent = value;
                }
                break;
              }
              case 34: {
                string value = _single_nomDossier_codec.Read(ref input);
                if (nomDossier_ == null || value != "") {
                  NomDossier = value;
                }
                break;
              }
              case 42: {
                // A second occurrence of tag 42 merges into the token built from the first one
                // instead of replacing it.
                if (jeton_ == null) {
                  Jeton = new JetonProto();
                }
                input.ReadMessage(Jeton);
                break;
              }
            }
          }
        }
    }

    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed partial class SupprimerETLRequest : pb::IMessage<SupprimerETLRequest>, pb::IBufferMessage {
        /// <summary>
        /// Unrecognised fields for this message, kept and written back after the three known
        /// fields.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>Field number for the "NomETL" field.</summary>
        public const int NomETLFieldNumber = 1;
        private string nomETL_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerETLRequest() {
          OnConstruction();
        }

        partial void OnConstruction();

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerETLRequest(SupprimerETLRequest other) : this() {
          // There is no nested message here, so only the unknown-field set needs its own copy; the
          // strings and the integer are copied directly.
          nomETL_ = other.nomETL_;
          identifiantETL_ = other.identifiantETL_;
          niveauHeritage_ = other.niveauHeritage_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }
        private static readonly pb::MessageParser<SupprimerETLRequest> _parser = new pb::MessageParser<SupprimerETLRequest>(() => new SupprimerETLRequest());
        /// <summary>
        /// Field numbers are scoped to each message, so field 1 here uses the same tag 10 as field
        /// 1 in the other classes.
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_nomETL_codec
            = pb::FieldCodec.ForClassWrapper<string>(10);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public static pb::MessageParser<SupprimerETLRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
          // Position of this message in the reflection class's message list; it must match that
          // list's order.
          get { return PersistanceMySystemReflection.Descriptor.MessageTypes[71]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerETLRequest Clone() {
          return new SupprimerETLRequest(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string NomETL {
          get { return nomETL_; }
          set {
            nomETL_ = value;
          }
        }

        /// <summary>Field number for the "IdentifiantETL" field.</summary>
        private string identifiantETL_;
        public const int IdentifiantETLFieldNumber = 2;
        /// <summary>
        /// Tag 18: field 2, length-delimited wrapper, so null and "" stay distinct.
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_identifiantETL_codec
            = pb::FieldCodec.ForClassWrapper<string>(18);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string IdentifiantETL {
          get { return identifiantETL_; }
          set {
            identifiantETL_ = value;
          }
        }

        /// <summary>Field number for the "NiveauHeritage" field.</summary>
        public const int NiveauHeritageFieldNumber = 3;
        /// <summary>
        /// Plain int32 with no wrapper, so 0 is both the default and the absent state. It is never
        /// written and cannot be told apart from unset.
        /// </summary>
        private int niveauHeritage_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public int NiveauHeritage {
          get { return niveauHeritage_; }
          set {
            niveauHeritage_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override bool Equals(object other) {
          return Equals(other as SupprimerETLRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public bool Equals(SupprimerETLRequest other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (NomETL != other.NomETL) return false;
          if (IdentifiantETL != other.IdentifiantETL) return false;
          // The integer is compared by value. Unlike the strings, 0 and unset are the same value
          // here.
          if (NiveauHeritage != other.NiveauHeritage) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override int GetHashCode() {
          int hash = 1;
          if (nomETL_ != null) hash ^= NomETL.GetHashCode();
          if (identifiantETL_ != null) hash ^= IdentifiantETL.GetHashCode();
          // Skipped when 0, which matches how Equals treats 0 and unset as equal.
          if (NiveauHeritage != 0) hash ^= NiveauHeritage.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (nomETL_ != null) {
            _single_nomETL_codec.WriteTagAndValue(ref output, NomETL);
          }
          if (identifiantETL_ != null) {
            _single_identifiantETL_codec.WriteTagAndValue(ref output, IdentifiantETL);
          }
          if (NiveauHeritage != 0) {
            // Tag 24 is (3 << 3) | 0: field 3 with the varint wire type, followed by the value as
            // a varint.
            output.WriteRawTag(24);
            output.WriteInt32(NiveauHeritage);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public int CalculateSize() {
          int size = 0;
          if (nomETL_ != null) {
            size += _single_nomETL_codec.CalculateSizeWithTag(NomETL);
          }
          if (identifiantETL_ != null) {
            size += _single_identifiantETL_codec.CalculateSizeWithTag(IdentifiantETL);
          }
          if (NiveauHeritage != 0) {
            // One tag byte plus the varint length. NiveauHeritage 5 costs 1 + 1 = 2 bytes and 300
            // costs 1 + 2 = 3. A negative value takes 1 + 10 because int32 is sign-extended to 64
            // bits.
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(NiveauHeritage);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void MergeFrom(SupprimerETLRequest other) {
          if (other == null) {
            return;
          }
          if (other.nomETL_ != null) {
            if (nomETL_ == null || other.NomETL != "") {
              NomETL = other.NomETL;
            }
          }
          if (other.identifiantETL_ != null) {
            if (identifiantETL_ == null || other.IdentifiantETL != "") {
              IdentifiantETL = other.IdentifiantETL;
            }
          }
          // A source holding 0 cannot overwrite a non-zero level, so merging from an instance
          // never resets it to 0.
          if (other.NiveauHeritage != 0) {
            NiveauHeritage = other.NiveauHeritage;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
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
                string value = _single_nomETL_codec.Read(ref input);
                if (nomETL_ == null || value != "") {
                  NomETL = value;
                }
                break;
              }
              case 18: {
                string value = _single_identifiantETL_codec.Read(ref input);
                if (identifiantETL_ == null || value != "") {
                  IdentifiantETL = value;
                }
                break;
              }
              case 24: {
                // Unlike merging from an instance, a value read from bytes always replaces the
                // current one, including an explicit 0 on the wire. The last occurrence wins.
                NiveauHeritage = input.ReadInt32();
                break;
              }
            }
          }
        }
    }

    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed partial class SupprimerFichierSourceRequest : pb::IMessage<SupprimerFichierSourceRequest>, pb::IBufferMessage {
        /// <summary>
        /// Unrecognised fields, kept so this single-field message round-trips data it doesn't know.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>Field number for the "NomFichier" field.</summary>
        public const int NomFichierFieldNumber = 1;
        /// <summary>
        /// The only known field of this message. Null means absent, while "" is still sent.
        /// </summary>
        private string nomFichier_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerFichierSourceRequest() {
          OnConstruction();
        }

        partial void OnConstruction();

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerFichierSourceRequest(SupprimerFichierSourceRequest other) : this() {
          nomFichier_ = other.nomFichier_;
          // The unknown-field set is cloned so the copies don't share it; the string reference can
          // be shared.
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }
        private static readonly pb::MessageParser<SupprimerFichierSourceRequest> _parser = new pb::MessageParser<SupprimerFichierSourceRequest>(() => new SupprimerFichierSourceRequest());
        /// <summary>
        /// Tag 10: field 1, length-delimited, written as a wrapper like the string fields of the
        /// other two messages.
        /// </summary>
        private static readonly pb::FieldCodec<string?> _single_nomFichier_codec
            = pb::FieldCodec.ForClassWrapper<string>(10);
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public static pb::MessageParser<SupprimerFichierSourceRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
          // Position of this message in the reflection class's message list.
          get { return PersistanceMySystemReflection.Descriptor.MessageTypes[35]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public SupprimerFichierSourceRequest Clone() {
          return new SupprimerFichierSourceRequest(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public string NomFichier {
          get { return nomFichier_; }
          set {
            nomFichier_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override bool Equals(object other) {
          return Equals(other as SupprimerFichierSourceRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public bool Equals(SupprimerFichierSourceRequest other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // Value comparison of the name; null equals only null.
          if (NomFichier != other.NomFichier) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override int GetHashCode() {
          int hash = 1;
          // With the name null and no unknown fields, every instance hashes to the seed 1.
          if (nomFichier_ != null) hash ^= NomFichier.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (nomFichier_ != null) {
            // Written only when non-null. An empty name still produces the tag and a wrapper, so
            // it reads back as "" rather than null.
            _single_nomFichier_codec.WriteTagAndValue(ref output, NomFichier);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public int CalculateSize() {
          int size = 0;
          if (nomFichier_ != null) {
            // Counted under the same null check as InternalWriteTo, so the two stay in step.
            size += _single_nomFichier_codec.CalculateSizeWithTag(NomFichier);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void MergeFrom(SupprimerFichierSourceRequest other) {
          if (other == null) {
            return;
          }
          if (other.nomFichier_ != null) {
            // An incoming "" only fills a null name; a non-empty incoming name always replaces the
            // current one.
            if (nomFichier_ == null || other.NomFichier != "") {
              NomFichier = other.NomFichier;
            }
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
          if ((tag & 7) == 4) {
            // Abort on any end group tag.
            return;
          }
          // Only tag 10 is known here. Every other tag, including field 1 sent with a different
          // wire type, goes to the unknown fields.
          switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                string value = _single_nomFichier_codec.Read(ref input);
                // A "" read after a non-empty name leaves the name as it was.
                if (nomFichier_ == null || value != "") {
                  NomFichier = value;
                }
                break;
              }
            }
          }
        }
    }
}
