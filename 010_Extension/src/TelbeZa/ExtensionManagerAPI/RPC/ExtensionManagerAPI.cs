/*
 * Three protocol buffer message classes for this RPC namespace: a list of ExtensionProto entries,
 * a result record with two bool flags and three optional strings, and a request holding IdProjet,
 * IdConnection and a nested BasicAuthProto. Each class works the same way. The static Parser
 * builds an empty instance and feeds the wire bytes to InternalMergeFrom, which switches on each
 * field tag and keeps unrecognised fields in _unknownFields. InternalWriteTo emits the fields back
 * in field-number order, and CalculateSize must count exactly those bytes, so the two change
 * together. Default bools, empty plain strings and empty lists are not written, while the wrapper
 * strings and BasicAuth are written whenever non-null.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.ExtensionManagerAPI.RPC {

  #region Messages
  /// <summary>
  /// Message with a single repeated field of ExtensionProto entries; the debugger display shows the
  /// JSON text produced by ToString.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ProjectExtensionsProto : pb::IMessage<ProjectExtensionsProto>
      , pb::IBufferMessage
  {
      /// <summary>
      /// Holds fields read from the wire whose tags this class does not handle; it stays null until
      /// one is seen and is written after the known fields, so a parse-then-write round trip keeps
      /// them.
      /// </summary>
      private pb::UnknownFieldSet _unknownFields;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public ProjectExtensionsProto() {
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public ProjectExtensionsProto(ProjectExtensionsProto other) : this() {
        // Cloning gives the copy its own list, so adding or removing entries on one instance does
        // not change the other.
        extensionList_ = other.extensionList_.Clone();
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      /// <summary>
      /// The factory lambda gives each parse a fresh empty instance to merge the input into.
      /// </summary>
      private static readonly pb::MessageParser<ProjectExtensionsProto> _parser = new pb::MessageParser<ProjectExtensionsProto>(() => new ProjectExtensionsProto());
      /// <summary>
      /// Codec for field 1 as length-delimited messages: tag 10 is field number 1 shifted left by
      /// three bits (8) plus wire type 2.
      /// </summary>
      private static readonly pb::FieldCodec<global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto> _repeated_extensionList_codec
          = pb::FieldCodec.ForMessage(10, global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto.Parser);
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pb::MessageParser<ProjectExtensionsProto> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pbr::MessageDescriptor Descriptor {
        // Looks the schema up by position in the reflection data's message list, so the index must
        // match where this message sits there.
        get { return global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIReflection.Descriptor.MessageTypes[9]; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public ProjectExtensionsProto Clone() {
        return new ProjectExtensionsProto(this);
      }

      /// <summary>Field number for the "ExtensionList" field.</summary>
      public const int ExtensionListFieldNumber = 1;
      /// <summary>
      /// The list is created once and never replaced, and the property has no setter, so callers
      /// edit ExtensionList in place rather than assign a new list.
      /// </summary>
      private readonly pbc::RepeatedField<global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto> extensionList_ = new pbc::RepeatedField<global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto>();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public pbc::RepeatedField<global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto> ExtensionList {
        get { return extensionList_; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override bool Equals(object other) {
        return Equals(other as ProjectExtensionsProto);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool Equals(ProjectExtensionsProto other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // RepeatedField equality compares the count and then each element in order, so the same
        // entries in a different order are unequal.
        if(!extensionList_.Equals(other.extensionList_)) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override int GetHashCode() {
        // Starts at 1 and XORs in the list hash and, only when present, the unknown fields' hash,
        // so equal messages give equal hashes.
        int hash = 1;
        hash ^= extensionList_.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void WriteTo(pb::CodedOutputStream output) {
        // WriteRawMessage routes back into InternalWriteTo below through the IBufferMessage
        // interface.
        output.WriteRawMessage(this);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        // Writes each entry as tag 10, a length prefix and the entry's bytes; an empty list writes
        // nothing at all.
        extensionList_.WriteTo(ref output, _repeated_extensionList_codec);
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public int CalculateSize() {
        int size = 0;
        // Sums tag, length prefix and body size for every entry; this must match what
        // InternalWriteTo writes byte for byte.
        size += extensionList_.CalculateSize(_repeated_extensionList_codec);
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(ProjectExtensionsProto other) {
        // A null source is ignored rather than rejected.
        if (other == null) {
          return;
        }
        // Merging appends the other list's entries after the current ones rather than replacing
        // them: merging [A] into [B] yields [B, A].
        extensionList_.Add(other.extensionList_);
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(pb::CodedInputStream input) {
        // ReadRawMessage drives InternalMergeFrom on this instance, so existing content is merged
        // with the parsed data, not cleared by it.
        input.ReadRawMessage(this);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // ReadTag returns 0 at the end of the input, which ends the loop.
        while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; returning here leaves that end tag to the code
        // that opened the group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Any tag not matched below, including field 1 arriving with an unexpected wire type,
            // is kept in _unknownFields instead of failing the parse.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // AddEntriesFrom appends, so field 1 appearing several times across the input
            // accumulates into one list.
            extensionList_.AddEntriesFrom(ref input, _repeated_extensionList_codec);
            break;
          }
        }
        }
      }

  }

  /// <summary>
  /// Result message with two bool flags and three string fields, MessageErreur, DetailErreur and
  /// PileAppel, which use wrapper encoding so that null means the field is absent.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class RetourAvecErreurProto : pb::IMessage<RetourAvecErreurProto>
      , pb::IBufferMessage
  {
      private pb::UnknownFieldSet _unknownFields;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public RetourAvecErreurProto() {
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public RetourAvecErreurProto(RetourAvecErreurProto other) : this() {
        // Strings are immutable, so sharing the references with the source is enough for an
        // independent copy.
        isOperationReussie_ = other.isOperationReussie_;
        messageErreur_ = other.messageErreur_;
        detailErreur_ = other.detailErreur_;
        isException_ = other.isException_;
        pileAppel_ = other.pileAppel_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      private static readonly pb::MessageParser<RetourAvecErreurProto> _parser = new pb::MessageParser<RetourAvecErreurProto>(() => new RetourAvecErreurProto());
      /// <summary>
      /// The three string fields use class-wrapper codecs: each value travels as a nested wrapper
      /// message, so null is omitted while an empty string is still written. Tags 18, 26 and 42 are
      /// fields 2, 3 and 5 with wire type 2, for example 5 &lt;&lt; 3 | 2 = 42.
      /// </summary>
      private static readonly pb::FieldCodec<string> _single_messageErreur_codec = pb::FieldCodec.ForClassWrapper<string>(18);
      private static readonly pb::FieldCodec<string> _single_detailErreur_codec = pb::FieldCodec.ForClassWrapper<string>(26);
      private static readonly pb::FieldCodec<string> _single_pileAppel_codec = pb::FieldCodec.ForClassWrapper<string>(42);
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pb::MessageParser<RetourAvecErreurProto> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pbr::MessageDescriptor Descriptor {
        // Position 0 in the reflection data's message list.
        get { return global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIReflection.Descriptor.MessageTypes[0]; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public RetourAvecErreurProto Clone() {
        return new RetourAvecErreurProto(this);
      }

      /// <summary>Field number for the "IsOperationReussie" field.</summary>
      public const int IsOperationReussieFieldNumber = 1;
      /// <summary>
      /// Plain bool: false is the default and is never written, so a decoded message cannot tell an
      /// explicit false from a missing field.
      /// </summary>
      private bool isOperationReussie_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool IsOperationReussie {
        get { return isOperationReussie_; }
        set {
          isOperationReussie_ = value;
        }
      }

      /// <summary>Field number for the "MessageErreur" field.</summary>
      public const int MessageErreurFieldNumber = 2;
      /// <summary>
      /// Null when absent; unlike the request strings further down, this setter accepts null, which
      /// clears the field.
      /// </summary>
      private string messageErreur_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string MessageErreur {
        get { return messageErreur_; }
        set {
          messageErreur_ = value;
        }
      }

      /// <summary>Field number for the "DetailErreur" field.</summary>
      public const int DetailErreurFieldNumber = 3;
      private string detailErreur_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string DetailErreur {
        get { return detailErreur_; }
        set {
          detailErreur_ = value;
        }
      }

      /// <summary>Field number for the "IsException" field.</summary>
      public const int IsExceptionFieldNumber = 4;
      private bool isException_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool IsException {
        get { return isException_; }
        set {
          isException_ = value;
        }
      }

      /// <summary>Field number for the "PileAppel" field.</summary>
      public const int PileAppelFieldNumber = 5;
      private string pileAppel_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string PileAppel {
        get { return pileAppel_; }
        set {
          pileAppel_ = value;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override bool Equals(object other) {
        return Equals(other as RetourAvecErreurProto);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool Equals(RetourAvecErreurProto other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // The string comparisons use value equality and treat two nulls as equal, so absent
        // matches absent, but absent and an empty string compare unequal.
        if (IsOperationReussie != other.IsOperationReussie) return false;
        if (MessageErreur != other.MessageErreur) return false;
        if (DetailErreur != other.DetailErreur) return false;
        if (IsException != other.IsException) return false;
        if (PileAppel != other.PileAppel) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override int GetHashCode() {
        int hash = 1;
        // Only non-default parts join the hash; each string's GetHashCode is called only after its
        // backing field is checked for null.
        if (IsOperationReussie != false) hash ^= IsOperationReussie.GetHashCode();
        if (messageErreur_ != null) hash ^= MessageErreur.GetHashCode();
        if (detailErreur_ != null) hash ^= DetailErreur.GetHashCode();
        if (IsException != false) hash ^= IsException.GetHashCode();
        if (pileAppel_ != null) hash ^= PileAppel.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void WriteTo(pb::CodedOutputStream output) {
        output.WriteRawMessage(this);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        // Tag 8 is field 1 with wire type 0 (varint); a true value is the single byte 1 after the
        // tag.
        if (IsOperationReussie != false) {
          output.WriteRawTag(8);
          output.WriteBool(IsOperationReussie);
        }
        // Written whenever non-null, even when empty, so an empty string survives a round trip as
        // empty rather than absent.
        if (messageErreur_ != null) {
          _single_messageErreur_codec.WriteTagAndValue(ref output, MessageErreur);
        }
        if (detailErreur_ != null) {
          _single_detailErreur_codec.WriteTagAndValue(ref output, DetailErreur);
        }
        // Tag 32 is field 4 with the varint wire type: 4 << 3 | 0.
        if (IsException != false) {
          output.WriteRawTag(32);
          output.WriteBool(IsException);
        }
        if (pileAppel_ != null) {
          _single_pileAppel_codec.WriteTagAndValue(ref output, PileAppel);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public int CalculateSize() {
        int size = 0;
        // One tag byte plus one varint byte for true; false adds nothing, which matches
        // InternalWriteTo.
        if (IsOperationReussie != false) {
          size += 1 + 1;
        }
        if (messageErreur_ != null) {
          size += _single_messageErreur_codec.CalculateSizeWithTag(MessageErreur);
        }
        if (detailErreur_ != null) {
          size += _single_detailErreur_codec.CalculateSizeWithTag(DetailErreur);
        }
        if (IsException != false) {
          size += 1 + 1;
        }
        if (pileAppel_ != null) {
          size += _single_pileAppel_codec.CalculateSizeWithTag(PileAppel);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(RetourAvecErreurProto other) {
        if (other == null) {
          return;
        }
        // Only true is copied, so merging can set a flag but never clears one that is already
        // true.
        if (other.IsOperationReussie != false) {
          IsOperationReussie = other.IsOperationReussie;
        }
        if (other.messageErreur_ != null) {
          // An incoming value replaces ours when ours is absent or the incoming one is non-empty.
          // Merging "" into null gives "", but merging "" into "x" keeps "x".
          if (messageErreur_ == null || other.MessageErreur != "") {
            MessageErreur = other.MessageErreur;
          }
        }
        if (other.detailErreur_ != null) {
          if (detailErreur_ == null || other.DetailErreur != "") {
            DetailErreur = other.DetailErreur;
          }
        }
        if (other.IsException != false) {
          IsException = other.IsException;
        }
        if (other.pileAppel_ != null) {
          if (pileAppel_ == null || other.PileAppel != "") {
            PileAppel = other.PileAppel;
          }
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
          case 8: {
            // A later occurrence of tag 8 overwrites an earlier one, so the last value read wins.
            IsOperationReussie = input.ReadBool();
            break;
          }
          case 18: {
            string value = _single_messageErreur_codec.Read(ref input);
            // Same rule as MergeFrom: a decoded empty string fills an absent field but does not
            // overwrite text already present.
            if (messageErreur_ == null || value != "") {
              MessageErreur = value;
            }
            break;
          }
          case 26: {
            string value = _single_detailErreur_codec.Read(ref input);
            if (detailErreur_ == null || value != "") {
              DetailErreur = value;
            }
            break;
          }
          case 32: {
            IsException = input.ReadBool();
            break;
          }
          case 42: {
            string value = _single_pileAppel_codec.Read(ref input);
            if (pileAppel_ == null || value != "") {
              PileAppel = value;
            }
            break;
          }
        }
        }
      }

  }

  /// <summary>
  /// Request carrying two plain string identifiers and an optional nested BasicAuthProto message.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class SetConnectionCDataBasicAuthRequest : pb::IMessage<SetConnectionCDataBasicAuthRequest>
      , pb::IBufferMessage
  {
      private pb::UnknownFieldSet _unknownFields;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public SetConnectionCDataBasicAuthRequest() {
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public SetConnectionCDataBasicAuthRequest(SetConnectionCDataBasicAuthRequest other) : this() {
        idProjet_ = other.idProjet_;
        idConnection_ = other.idConnection_;
        // The nested message is cloned when present, so the copy can be changed without touching
        // the source; null stays null.
        basicAuth_ = other.basicAuth_ != null ? other.basicAuth_.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      private static readonly pb::MessageParser<SetConnectionCDataBasicAuthRequest> _parser = new pb::MessageParser<SetConnectionCDataBasicAuthRequest>(() => new SetConnectionCDataBasicAuthRequest());
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pb::MessageParser<SetConnectionCDataBasicAuthRequest> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pbr::MessageDescriptor Descriptor {
        // Position 21 in the reflection data's message list.
        get { return global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIReflection.Descriptor.MessageTypes[21]; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public SetConnectionCDataBasicAuthRequest Clone() {
        return new SetConnectionCDataBasicAuthRequest(this);
      }

      /// <summary>Field number for the "IdProjet" field.</summary>
      public const int IdProjetFieldNumber = 1;
      /// <summary>
      /// Starts as the empty string and the setter rejects null, so this field is never null and
      /// reads need no null check.
      /// </summary>
      private string idProjet_ = "";
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string IdProjet {
        get { return idProjet_; }
        set {
          // CheckNotNull throws ArgumentNullException on null; assign "" to clear the field.
          idProjet_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      /// <summary>Field number for the "IdConnection" field.</summary>
      public const int IdConnectionFieldNumber = 2;
      private string idConnection_ = "";
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public string IdConnection {
        get { return idConnection_; }
        set {
          idConnection_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      /// <summary>Field number for the "BasicAuth" field.</summary>
      public const int BasicAuthFieldNumber = 3;
      /// <summary>
      /// Null means absent; the setter stores the reference it is given as is, so the caller's
      /// instance becomes part of this message.
      /// </summary>
      private global::TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto basicAuth_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public global::TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto BasicAuth {
        get { return basicAuth_; }
        set {
          basicAuth_ = value;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override bool Equals(object other) {
        return Equals(other as SetConnectionCDataBasicAuthRequest);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool Equals(SetConnectionCDataBasicAuthRequest other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        if (IdProjet != other.IdProjet) return false;
        if (IdConnection != other.IdConnection) return false;
        // object.Equals handles null on either side and otherwise defers to BasicAuthProto's own
        // Equals.
        if (!object.Equals(BasicAuth, other.BasicAuth)) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override int GetHashCode() {
        int hash = 1;
        // Empty strings are left out of the hash, just as they are left out of the serialized
        // form.
        if (IdProjet.Length != 0) hash ^= IdProjet.GetHashCode();
        if (IdConnection.Length != 0) hash ^= IdConnection.GetHashCode();
        if (basicAuth_ != null) hash ^= BasicAuth.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void WriteTo(pb::CodedOutputStream output) {
        output.WriteRawMessage(this);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        // Tag 10 is field 1, length-delimited; an empty IdProjet writes nothing, so empty and
        // unset look the same on the wire.
        if (IdProjet.Length != 0) {
          output.WriteRawTag(10);
          output.WriteString(IdProjet);
        }
        if (IdConnection.Length != 0) {
          output.WriteRawTag(18);
          output.WriteString(IdConnection);
        }
        // A present BasicAuth is written as tag 26 even when all its fields are default, unlike
        // the empty strings above.
        if (basicAuth_ != null) {
          output.WriteRawTag(26);
          output.WriteMessage(BasicAuth);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public int CalculateSize() {
        int size = 0;
        if (IdProjet.Length != 0) {
          // One tag byte plus the length prefix plus the UTF-8 bytes: for "abc" that is 1 + 1 + 3
          // = 5.
          size += 1 + pb::CodedOutputStream.ComputeStringSize(IdProjet);
        }
        if (IdConnection.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(IdConnection);
        }
        if (basicAuth_ != null) {
          // Tag byte plus the nested message's size including its own length prefix.
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(BasicAuth);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(SetConnectionCDataBasicAuthRequest other) {
        if (other == null) {
          return;
        }
        // Non-empty strings overwrite ours; an empty incoming string leaves the current value
        // unchanged.
        if (other.IdProjet.Length != 0) {
          IdProjet = other.IdProjet;
        }
        if (other.IdConnection.Length != 0) {
          IdConnection = other.IdConnection;
        }
        if (other.basicAuth_ != null) {
          // Merges field by field into the existing nested message instead of replacing it,
          // creating an empty one first when absent.
          if (basicAuth_ == null) {
            BasicAuth = new global::TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto();
          }
          BasicAuth.MergeFrom(other.BasicAuth);
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
            // Unlike MergeFrom, reading overwrites with whatever was decoded, including an empty
            // string.
            IdProjet = input.ReadString();
            break;
          }
          case 18: {
            IdConnection = input.ReadString();
            break;
          }
          case 26: {
            // Reuses an existing BasicAuth, so repeated tag 26 occurrences, or parsing into a
            // populated instance, merge into one nested message.
            if (basicAuth_ == null) {
              BasicAuth = new global::TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto();
            }
            input.ReadMessage(BasicAuth);
            break;
          }
        }
        }
      }

  }

  #endregion

}

#endregion Designer generated code
