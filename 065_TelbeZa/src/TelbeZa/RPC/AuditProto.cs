/*
 * Defines two protocol buffer message classes for audit data. AuditProto holds an
 * ExecutionTypeAudit enum, a MachineNom string, an ExecutionGuid string and a list of
 * AuditUtilisateurProto entries. AuditUtilisateurProto holds Login, Prenom, Nom, Identifiant and
 * IsGroupe. The public WriteTo and MergeFrom(CodedInputStream) methods pass through the
 * Google.Protobuf stream methods to InternalWriteTo and InternalMergeFrom, and CalculateSize
 * mirrors the write path. AuditProto embeds the inner message through that message's parser.
 * String fields use wrapper encoding, so null means absent and "" is a distinct present value, and
 * unrecognized fields are kept, compared and written back.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#pragma warning disable 1591, 0612, 3021, 8981
namespace TelbeZa.RPC {

    #region Messages
    /// <summary>
    /// Protobuf modele audit
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class AuditProto : pb::IMessage<AuditProto>
        , pb::IBufferMessage
    {
      /// <summary>
      /// Holds fields read from the wire whose tags this class does not recognize. It stays null
      /// until such a field is met, and it is written after the known fields so a parse followed by
      /// a write keeps that data.
      /// </summary>
      private pb::UnknownFieldSet _unknownFields;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public AuditProto() {
      }

      /// <summary>
      /// Copy constructor behind Clone. Strings are immutable, so plain assignment is enough for
      /// them. The list goes through RepeatedField.Clone, which gives the copy its own list
      /// container, and the unknown fields get their own Clone call.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public AuditProto(AuditProto other) : this() {
        executionTypeAudit_ = other.executionTypeAudit_;
        machineNom_ = other.machineNom_;
        listeDestinataires_ = other.listeDestinataires_.Clone();
        executionGuid_ = other.executionGuid_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }
      /// <summary>
      /// One shared parser for the class; its factory lambda hands each parse a fresh empty
      /// AuditProto to merge into.
      /// </summary>
      private static readonly pb::MessageParser<AuditProto> _parser = new pb::MessageParser<AuditProto>(() => new AuditProto());

      // Description du proto
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pb::MessageParser<AuditProto> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pbr::MessageDescriptor Descriptor {
        // Looks up entry 27 of the message types in KernelReflection.Descriptor. Reflection-based
        // code, such as the JSON behind ToString, takes its field names from that entry.
        get { return global::TelbeZa.RPC.KernelReflection.Descriptor.MessageTypes[27]; }
      }

      /// <summary>
      /// Explicit interface member, so the IMessage contract and the static Descriptor property
      /// return the same object.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public AuditProto Clone() {
        return new AuditProto(this);
      }

      /// <summary>Field number for the "executionTypeAudit" field.</summary>
      public const int ExecutionTypeAuditFieldNumber = 1;
      /// <summary>
      /// Enum field 1. Its zero value counts as unset, so a zero is not written, not hashed and not
      /// merged over an existing value.
      /// </summary>
      private global::TelbeZa.RPC.EnumExecutionTypeAuditProto executionTypeAudit_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public global::TelbeZa.RPC.EnumExecutionTypeAuditProto ExecutionTypeAudit {
        get { return executionTypeAudit_; }
        set {
          executionTypeAudit_ = value;
        }
      }

      /// <summary>Field number for the "machineNom" field.</summary>
      public const int MachineNomFieldNumber = 2;
      /// <summary>
      /// Tag 18 is field 2 with wire type 2 (2 &lt;&lt; 3 | 2). The class-wrapper codec sends the
      /// string inside a nested wrapper message, which lets null mean absent while "" is still sent
      /// as a present value.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_machineNom_codec = pb::FieldCodec.ForClassWrapper<string>(18);
      private string machineNom_;
      /// <summary>
      /// Le nom de la machine physique sur laquel le service est lancé
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string MachineNom {
        get { return machineNom_; }
        set {
          machineNom_ = value;
        }
      }

      /// <summary>Field number for the "listeDestinataires" field.</summary>
      public const int ListeDestinatairesFieldNumber = 3;
      /// <summary>
      /// Tag 26 is field 3, length-delimited (3 &lt;&lt; 3 | 2). Each list element is written under
      /// its own tag and read back with the AuditUtilisateurProto parser.
      /// </summary>
      private static readonly pb::FieldCodec<global::TelbeZa.RPC.AuditUtilisateurProto> _repeated_listeDestinataires_codec
          = pb::FieldCodec.ForMessage(26, global::TelbeZa.RPC.AuditUtilisateurProto.Parser);
      /// <summary>
      /// Readonly and created inline, so the list is never null. Callers change its contents
      /// through the getter; they cannot replace it.
      /// </summary>
      private readonly pbc::RepeatedField<global::TelbeZa.RPC.AuditUtilisateurProto> listeDestinataires_ = new pbc::RepeatedField<global::TelbeZa.RPC.AuditUtilisateurProto>();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public pbc::RepeatedField<global::TelbeZa.RPC.AuditUtilisateurProto> ListeDestinataires {
        get { return listeDestinataires_; }
      }

      /// <summary>Field number for the "executionGuid" field.</summary>
      public const int ExecutionGuidFieldNumber = 4;
      /// <summary>
      /// Tag 34 is field 4 with wire type 2 (4 &lt;&lt; 3 | 2), using the same wrapper encoding as
      /// MachineNom.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_executionGuid_codec = pb::FieldCodec.ForClassWrapper<string>(34);
      private string executionGuid_;
      /// <summary>
      /// Le guid de la demande. Il peut nous permettre de suivre le pipe
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string ExecutionGuid {
        get { return executionGuid_; }
        set {
          executionGuid_ = value;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override bool Equals(object other) {
        // The as cast turns any argument that is not an AuditProto into null, and the typed
        // overload answers null with false.
        return Equals(other as AuditProto);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool Equals(AuditProto other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // Fields are compared one by one. Strings compare by value, and a null string is not equal
        // to "".
        if (ExecutionTypeAudit != other.ExecutionTypeAudit) return false;
        if (MachineNom != other.MachineNom) return false;
        // RepeatedField equality compares elements pairwise in order, so the same entries in a
        // different order are unequal.
        if(!listeDestinataires_.Equals(other.listeDestinataires_)) return false;
        if (ExecutionGuid != other.ExecutionGuid) return false;
        // Unknown fields take part too, so two messages that match in every known field still
        // differ if only one carried unrecognized data.
        return Equals(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override int GetHashCode() {
        // Starts from the seed 1 and XORs in each field that is not at its default. A zero enum
        // and null strings are skipped, which keeps equal messages at equal hashes.
        int hash = 1;
        if (ExecutionTypeAudit != default(global::TelbeZa.RPC.EnumExecutionTypeAuditProto)) hash ^= ExecutionTypeAudit.GetHashCode();
        if (MachineNom != null) hash ^= MachineNom.GetHashCode();
        // The list is always mixed in, even when empty, because it is never null.
        hash ^= listeDestinataires_.GetHashCode();
        if (ExecutionGuid != null) hash ^= ExecutionGuid.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override string ToString() {
        // Renders the message as diagnostic JSON, which the DebuggerDisplay attribute on the class
        // shows in the debugger.
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void WriteTo(pb::CodedOutputStream output) {
        // WriteRawMessage reaches InternalWriteTo below through the IBufferMessage interface.
        output.WriteRawMessage(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        // Fields go out in field-number order, each only when present. Tag 8 is field 1 as a
        // varint (1 << 3 | 0), and the enum is written as its integer value.
        if (ExecutionTypeAudit != default(global::TelbeZa.RPC.EnumExecutionTypeAuditProto)) {
          output.WriteRawTag(8);
          output.WriteEnum((int) ExecutionTypeAudit);
        }
        if (MachineNom != null) {
          _single_machineNom_codec.WriteTagAndValue(ref output, MachineNom);
        }
        // An empty list writes nothing, so on the wire an empty list and an absent field look the
        // same.
        listeDestinataires_.WriteTo(ref output, _repeated_listeDestinataires_codec);
        if (ExecutionGuid != null) {
          _single_executionGuid_codec.WriteTagAndValue(ref output, ExecutionGuid);
        }
        // Unknown fields are written last, after all known ones.
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public int CalculateSize() {
        // Must match InternalWriteTo field for field, because the library relies on this size, for
        // example to size the buffer in ToByteArray and to write the length prefix of a nested
        // message.
        int size = 0;
        if (ExecutionTypeAudit != default(global::TelbeZa.RPC.EnumExecutionTypeAuditProto)) {
          // One byte for tag 8 plus the varint length of the enum's integer. For a value of 3 that
          // is 1 + 1 = 2 bytes.
          size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ExecutionTypeAudit);
        }
        if (MachineNom != null) {
          size += _single_machineNom_codec.CalculateSizeWithTag(MachineNom);
        }
        // Adds each element's tag, length prefix and body, which is zero for an empty list.
        size += listeDestinataires_.CalculateSize(_repeated_listeDestinataires_codec);
        if (ExecutionGuid != null) {
          size += _single_executionGuid_codec.CalculateSizeWithTag(ExecutionGuid);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(AuditProto other) {
        // A null source merges nothing and leaves this message unchanged.
        if (other == null) {
          return;
        }
        // A zero enum in the source counts as unset, so it never overwrites a value already here.
        if (other.ExecutionTypeAudit != default(global::TelbeZa.RPC.EnumExecutionTypeAuditProto)) {
          ExecutionTypeAudit = other.ExecutionTypeAudit;
        }
        if (other.MachineNom != null) {
          // An incoming "" replaces the value only when nothing is set yet. If MachineNom is "A"
          // and the incoming value is "", "A" stays. If MachineNom is null, it becomes "".
          if (machineNom_ == null || other.MachineNom != "") {
            MachineNom = other.MachineNom;
          }
        }
        // Source entries are appended after the existing ones, so merging a message with 3 entries
        // into one with 2 leaves 5.
        listeDestinataires_.Add(other.listeDestinataires_);
        if (other.ExecutionGuid != null) {
          if (executionGuid_ == null || other.ExecutionGuid != "") {
            ExecutionGuid = other.ExecutionGuid;
          }
        }
        // UnknownFieldSet.MergeFrom returns the combined set, which may be a new instance, so the
        // result must be assigned back.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(pb::CodedInputStream input) {
        // Reads to the end of input and merges each field into the current values without clearing
        // them first, so a message that is not empty keeps what the input does not set.
        input.ReadRawMessage(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
        // loop.
        while ((tag = input.ReadTag()) != 0) {
        // The low three bits of a tag are the wire type. Type 4 marks the end of a group, so
        // parsing stops here and leaves that tag to the caller that opened the group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
            default:
              // Unrecognized tags are kept rather than dropped, including a known field number
              // that arrives with an unexpected wire type.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 8: {
              // The integer is cast without a range check, so a number outside the enum's declared
              // members is kept as its raw value.
              ExecutionTypeAudit = (global::TelbeZa.RPC.EnumExecutionTypeAuditProto) input.ReadEnum();
              break;
            }
            case 18: {
              string value = _single_machineNom_codec.Read(ref input);
              // The same empty-string rule as in MergeFrom applies: a later "" for field 2 does
              // not erase a non-empty value that is already set.
              if (machineNom_ == null || value != "") {
                MachineNom = value;
              }
              break;
            }
            case 26: {
              // Each tag 26 adds one parsed AuditUtilisateurProto, so the list is built in arrival
              // order.
              listeDestinataires_.AddEntriesFrom(ref input, _repeated_listeDestinataires_codec);
              break;
            }
            case 34: {
              string value = _single_executionGuid_codec.Read(ref input);
              if (executionGuid_ == null || value != "") {
                ExecutionGuid = value;
              }
              break;
            }
          }
        }
      }

    }

    /// <summary>
    /// Le message de l'utilisateur ou a indiqué sa session
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class AuditUtilisateurProto : pb::IMessage<AuditUtilisateurProto>
        , pb::IBufferMessage
    {
      /// <summary>
      /// Unrecognized fields, kept and written back just as in AuditProto.
      /// </summary>
      private pb::UnknownFieldSet _unknownFields;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public AuditUtilisateurProto() {
      }

      /// <summary>
      /// All five fields are strings or a bool, so plain assignment gives an independent copy. Only
      /// the unknown fields need a Clone call.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public AuditUtilisateurProto(AuditUtilisateurProto other) : this() {
        login_ = other.login_;
        prenom_ = other.prenom_;
        nom_ = other.nom_;
        identifiant_ = other.identifiant_;
        isGroupe_ = other.isGroupe_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }
      /// <summary>
      /// Shared parser whose factory gives each parse a new empty instance to fill. AuditProto uses
      /// it through its list codec.
      /// </summary>
      private static readonly pb::MessageParser<AuditUtilisateurProto> _parser = new pb::MessageParser<AuditUtilisateurProto>(() => new AuditUtilisateurProto());

      // Description du proto
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pb::MessageParser<AuditUtilisateurProto> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pbr::MessageDescriptor Descriptor {
        // Looks up entry 26 of the message types in KernelReflection.Descriptor.
        get { return global::TelbeZa.RPC.KernelReflection.Descriptor.MessageTypes[26]; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public AuditUtilisateurProto Clone() {
        return new AuditUtilisateurProto(this);
      }

      /// <summary>Field number for the "login" field.</summary>
      public const int LoginFieldNumber = 1;
      /// <summary>
      /// Tag 10 is field 1, length-delimited (1 &lt;&lt; 3 | 2), with wrapper encoding, so a null
      /// Login is absent and "" is present.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_login_codec = pb::FieldCodec.ForClassWrapper<string>(10);
      private string login_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string Login {
        get { return login_; }
        set {
          login_ = value;
        }
      }

      /// <summary>Field number for the "prenom" field.</summary>
      public const int PrenomFieldNumber = 2;
      /// <summary>
      /// Tag 18 is field 2 (2 &lt;&lt; 3 | 2); Nom and Identifiant follow the same pattern below as
      /// fields 3 and 4.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_prenom_codec = pb::FieldCodec.ForClassWrapper<string>(18);
      private string prenom_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string Prenom {
        get { return prenom_; }
        set {
          prenom_ = value;
        }
      }

      /// <summary>Field number for the "nom" field.</summary>
      public const int NomFieldNumber = 3;
      /// <summary>
      /// Tag 26, field 3, wrapper-encoded string.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_nom_codec = pb::FieldCodec.ForClassWrapper<string>(26);
      private string nom_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string Nom {
        get { return nom_; }
        set {
          nom_ = value;
        }
      }

      /// <summary>Field number for the "identifiant" field.</summary>
      public const int IdentifiantFieldNumber = 4;
      /// <summary>
      /// Tag 34, field 4, wrapper-encoded string.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_identifiant_codec = pb::FieldCodec.ForClassWrapper<string>(34);
      private string identifiant_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string Identifiant {
        get { return identifiant_; }
        set {
          identifiant_ = value;
        }
      }

      /// <summary>Field number for the "isGroupe" field.</summary>
      public const int IsGroupeFieldNumber = 5;
      /// <summary>
      /// Plain bool for field 5. False is the default, so it is neither written nor hashed.
      /// </summary>
      private bool isGroupe_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool IsGroupe {
        get { return isGroupe_; }
        set {
          isGroupe_ = value;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override bool Equals(object other) {
        return Equals(other as AuditUtilisateurProto);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool Equals(AuditUtilisateurProto other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // Strings compare by value, and null is not equal to "", matching the way both are kept
        // apart on the wire.
        if (Login != other.Login) return false;
        if (Prenom != other.Prenom) return false;
        if (Nom != other.Nom) return false;
        if (Identifiant != other.Identifiant) return false;
        if (IsGroupe != other.IsGroupe) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override int GetHashCode() {
        int hash = 1;
        if (Login != null) hash ^= Login.GetHashCode();
        if (Prenom != null) hash ^= Prenom.GetHashCode();
        if (Nom != null) hash ^= Nom.GetHashCode();
        if (Identifiant != null) hash ^= Identifiant.GetHashCode();
        // Only a true flag changes the hash, matching the rule that false counts as unset.
        if (IsGroupe != false) hash ^= IsGroupe.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void WriteTo(pb::CodedOutputStream output) {
        output.WriteRawMessage(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        // Each wrapper string is written only when not null, so an empty string still produces a
        // tag and a nested wrapper.
        if (Login != null) {
          _single_login_codec.WriteTagAndValue(ref output, Login);
        }
        if (Prenom != null) {
          _single_prenom_codec.WriteTagAndValue(ref output, Prenom);
        }
        if (Nom != null) {
          _single_nom_codec.WriteTagAndValue(ref output, Nom);
        }
        if (Identifiant != null) {
          _single_identifiant_codec.WriteTagAndValue(ref output, Identifiant);
        }
        if (IsGroupe != false) {
          // Tag 40 is field 5 as a varint (5 << 3 | 0), followed by the bool as a single byte.
          output.WriteRawTag(40);
          output.WriteBool(IsGroupe);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public int CalculateSize() {
        int size = 0;
        if (Login != null) {
          size += _single_login_codec.CalculateSizeWithTag(Login);
        }
        if (Prenom != null) {
          size += _single_prenom_codec.CalculateSizeWithTag(Prenom);
        }
        if (Nom != null) {
          size += _single_nom_codec.CalculateSizeWithTag(Nom);
        }
        if (Identifiant != null) {
          size += _single_identifiant_codec.CalculateSizeWithTag(Identifiant);
        }
        if (IsGroupe != false) {
          // One byte for tag 40 plus one for the value, since a bool varint always takes one byte.
          size += 1 + 1;
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(AuditUtilisateurProto other) {
        if (other == null) {
          return;
        }
        if (other.Login != null) {
          // An incoming "" overwrites only a null Login. Login "jdoe" merged with "" stays "jdoe".
          if (login_ == null || other.Login != "") {
            Login = other.Login;
          }
        }
        if (other.Prenom != null) {
          if (prenom_ == null || other.Prenom != "") {
            Prenom = other.Prenom;
          }
        }
        if (other.Nom != null) {
          if (nom_ == null || other.Nom != "") {
            Nom = other.Nom;
          }
        }
        if (other.Identifiant != null) {
          if (identifiant_ == null || other.Identifiant != "") {
            Identifiant = other.Identifiant;
          }
        }
        // Merging never turns IsGroupe from true back to false, because a false source counts as
        // unset.
        if (other.IsGroupe != false) {
          IsGroupe = other.IsGroupe;
        }
        // Returns the combined unknown fields, possibly as a new instance, hence the assignment.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 is an end-group tag; stop and return it to the enclosing parser.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
            default:
              // Keeps unrecognized or mismatched tags so that writing the message again preserves
              // them.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 10: {
              string value = _single_login_codec.Read(ref input);
              // A parsed "" is stored only if Login has no value yet, the same rule MergeFrom
              // uses.
              if (login_ == null || value != "") {
                Login = value;
              }
              break;
            }
            case 18: {
              string value = _single_prenom_codec.Read(ref input);
              if (prenom_ == null || value != "") {
                Prenom = value;
              }
              break;
            }
            case 26: {
              string value = _single_nom_codec.Read(ref input);
              if (nom_ == null || value != "") {
                Nom = value;
              }
              break;
            }
            case 34: {
              string value = _single_identifiant_codec.Read(ref input);
              if (identifiant_ == null || value != "") {
                Identifiant = value;
              }
              break;
            }
            case 40: {
              // Unlike merging from a message, a parsed false is assigned, so a later false on the
              // wire clears an earlier true.
              IsGroupe = input.ReadBool();
              break;
            }
          }
        }
      }

    }

    #endregion

}
