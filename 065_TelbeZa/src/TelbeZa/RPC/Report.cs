/*
 * Defines two protobuf message classes for the RPC layer. The first is a tree node for an exported
 * item, holding a name, an identifier, a type and a list of child nodes of the same type. The
 * second is a file-upload request whose body is either a file-information message or a chunk of
 * bytes. In each class, a size calculation and a writer emit the same fields in the same order,
 * and a reader loops over wire tags, routing known tags to fields and keeping all others in an
 * unknown-field set that is written back out. Copying, equality, hashing and merging all walk the
 * same fields, so a field added to one of these methods must be added to all of them.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using System;
namespace TelbeZa.RPC
{
  /// <summary>
  /// Recursive item node: each entry in Enfants is itself an EntreeItemExportProto, so a whole tree
  /// travels as one message and is parsed by nesting.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class EntreeItemExportProto : pb::IMessage<EntreeItemExportProto>
      , global::System.IEquatable<EntreeItemExportProto>, pb::IDeepCloneable<EntreeItemExportProto>, pb::IBufferMessage
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EntreeItemExportProto()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EntreeItemExportProto(EntreeItemExportProto other) : this()
    {
      // Strings are immutable, so sharing the references is enough; the child list is cloned so
      // that adding to or removing from the copy's list leaves the source's list untouched.
      nom_ = other.nom_;
      identifiant_ = other.identifiant_;
      type_ = other.type_;
      enfants_ = other.enfants_.Clone();
      // Unknown fields are cloned as well, so a copy rewrites the same unrecognised data as its
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// The parser builds an empty instance through this factory and then merges the input into it.
    /// </summary>
    private static readonly pb::MessageParser<EntreeItemExportProto> _parser = new pb::MessageParser<EntreeItemExportProto>(() => new EntreeItemExportProto());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<EntreeItemExportProto> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor
    {
      // The descriptor is looked up by its position in the message list of the
      // AuthentificationReflection file, so that index must follow the order of messages there.
      get { return AuthentificationReflection.Descriptor.MessageTypes[27]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor
    {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EntreeItemExportProto Clone()
    {
      return new EntreeItemExportProto(this);
    }

    /// <summary>Field number for the "nom" field.</summary>
    public const int NomFieldNumber = 1;
    /// <summary>
    /// ForClassWrapper encodes Nom as a string wrapper message under tag 10 (field 1, wire type 2).
    /// Null and empty are therefore distinct states: null writes nothing, while an empty string
    /// still writes the field.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_nom_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    private string nom_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Nom
    {
      get { return nom_; }
      set
      { nom_ = value; }
    }

    /// <summary>Field number for the "identifiant" field.</summary>
    public const int IdentifiantFieldNumber = 2;
    /// <summary>
    /// Same wrapper encoding as Nom, under tag 18 (field 2, wire type 2), so null and an empty
    /// identifier also stay distinct on the wire.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_identifiant_codec = pb::FieldCodec.ForClassWrapper<string>(18);
    private string identifiant_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Identifiant
    {
      get { return identifiant_; }
      set
      { identifiant_ = value; }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 3;
    /// <summary>
    /// Inconnu is the starting value, and the writer and size count both skip it, so a node whose
    /// type is Inconnu carries no field 3 on the wire.
    /// </summary>
    private global::TelbeZa.RPC.EnumTypeItemProto type_ = global::TelbeZa.RPC.EnumTypeItemProto.Inconnu;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::TelbeZa.RPC.EnumTypeItemProto Type
    {
      get { return type_; }
      set
      { type_ = value; }
    }

    /// <summary>Field number for the "enfants" field.</summary>
    public const int EnfantsFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4 with wire type 2; each element is read with this class's own Parser, which
    /// is what lets children have children.
    /// </summary>
    private static readonly pb::FieldCodec<global::TelbeZa.RPC.EntreeItemExportProto> _repeated_enfants_codec
        = pb::FieldCodec.ForMessage(34, global::TelbeZa.RPC.EntreeItemExportProto.Parser);
    /// <summary>
    /// The list is readonly and Enfants has only a getter, so callers change the children in place
    /// rather than replacing the list.
    /// </summary>
    private readonly pbc::RepeatedField<global::TelbeZa.RPC.EntreeItemExportProto> enfants_ = new pbc::RepeatedField<global::TelbeZa.RPC.EntreeItemExportProto>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::TelbeZa.RPC.EntreeItemExportProto> Enfants
    {
      get { return enfants_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other)
    {
      return Equals(other as EntreeItemExportProto);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(EntreeItemExportProto other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }
      // String == compares by value and treats null and "" as different, matching the distinction
      // the wrapper encoding keeps on the wire.
      if (Nom != other.Nom) return false;
      if (Identifiant != other.Identifiant) return false;
      if (Type != other.Type) return false;
      // RepeatedField equality compares element by element in order, so the same children in a
      // different order make two nodes unequal.
      if(!enfants_.Equals(other.enfants_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode()
    {
      // Starts at 1 and XORs in only the fields that are set, as the writer does; Type is left out
      // while it is Inconnu.
      int hash = 1;
      if (nom_ != null) hash ^= Nom.GetHashCode();
      if (identifiant_ != null) hash ^= Identifiant.GetHashCode();
      if (Type != global::TelbeZa.RPC.EnumTypeItemProto.Inconnu) hash ^= Type.GetHashCode();
      hash ^= enfants_.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString()
    {
      // ToDiagnosticString renders the message as JSON text, which the DebuggerDisplay attribute
      // above the class also shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output)
    {
      // WriteRawMessage hands the work to InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
      // Fields go out in field-number order, each only when set. CalculateSize must count exactly
      // these fields, or the length prefix written for this node inside a parent would not match
      // its bytes.
      if (nom_ != null) {
        _single_nom_codec.WriteTagAndValue(ref output, Nom);
      }
      if (identifiant_ != null) {
        _single_identifiant_codec.WriteTagAndValue(ref output, Identifiant);
      }
      if (Type != global::TelbeZa.RPC.EnumTypeItemProto.Inconnu) {
        // 24 is field 3 with wire type 0 (varint); the enum is written as its integer value.
        output.WriteRawTag(24);
        output.WriteEnum((int) Type);
      }
      // Writes every child under tag 34, each with its own length prefix; an empty list writes
      // nothing.
      enfants_.WriteTo(ref output, _repeated_enfants_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize()
    {
      int size = 0;
      if (nom_ != null) {
        size += _single_nom_codec.CalculateSizeWithTag(Nom);
      }
      if (identifiant_ != null) {
        size += _single_identifiant_codec.CalculateSizeWithTag(Identifiant);
      }
      if (Type != global::TelbeZa.RPC.EnumTypeItemProto.Inconnu) {
        // The 1 is the single byte of tag 24, since any tag below 128 fits in one varint byte.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      size += enfants_.CalculateSize(_repeated_enfants_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(EntreeItemExportProto other)
    {
      // Merging from null leaves this node unchanged.
      if (other == null)
      {
        return;
      }
      if (other.nom_ != null) {
        // A set value in other replaces ours unless it is empty and ours is already set. With Nom
        // "a" here, other.Nom "" keeps "a" and other.Nom "b" gives "b"; with ours null, "" is
        // taken.
        if (nom_ == null || other.Nom != "") {
          Nom = other.Nom;
        }
      }
      if (other.identifiant_ != null) {
        if (identifiant_ == null || other.Identifiant != "") {
          Identifiant = other.Identifiant;
        }
      }
      // An Inconnu type in other never overwrites the type held here.
      if (other.Type != global::TelbeZa.RPC.EnumTypeItemProto.Inconnu) {
        Type = other.Type;
      }
      // Children are appended, not replaced: merging a node with two children into one with three
      // leaves five.
      enfants_.Add(other.enfants_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input)
    {
      // ReadRawMessage drives InternalMergeFrom below, so parsing into an existing node merges
      // rather than resets.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
      uint tag;
      // Reads tags until ReadTag returns 0 at the end of the input; fields the input does not
      // mention keep their current values.
      while ((tag = input.ReadTag()) != 0)
      {
        // Wire type 4 ends a group, and returning here hands control back to the reader of the
        // enclosing group.
        if ((tag & 7) == 4)
        {
          return;
        }
        switch(tag)
        {
          default:
            // Unrecognised tags are kept so that they are written back out unchanged.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            string value = _single_nom_codec.Read(ref input);
            // Same rule as MergeFrom: an empty string read from the wire does not overwrite a name
            // that is already set.
            if (nom_ == null || value != "") {
              Nom = value;
            }
            break;
          }
          case 18: {
            string value = _single_identifiant_codec.Read(ref input);
            if (identifiant_ == null || value != "") {
              Identifiant = value;
            }
            break;
          }
          case 24: {
            // Unlike the writer, the reader assigns Inconnu when it arrives. The integer is cast
            // without a check, so a value not named in the enum is stored as is.
            Type = (global::TelbeZa.RPC.EnumTypeItemProto) input.ReadEnum();
            break;
          }
          case 34: {
            // Each occurrence of tag 34 adds one child after those already present.
            enfants_.AddEntriesFrom(ref input, _repeated_enfants_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Upload request whose payload is a oneof: the file information or one chunk of bytes, held in a
  /// single slot, so setting one drops the other.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class EnvoyerFichierRequest : pb::IMessage<EnvoyerFichierRequest>
      , global::System.IEquatable<EnvoyerFichierRequest>, pb::IDeepCloneable<EnvoyerFichierRequest>, pb::IBufferMessage
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EnvoyerFichierRequest()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EnvoyerFichierRequest(EnvoyerFichierRequest other) : this()
    {
      // The copy follows the source's active case; with None, nothing is copied.
      switch (other.EnvoyerFichierEntreeCase) {
        case EnvoyerFichierEntreeOneofCase.InformationFichier:
          // The file information is deep-cloned, while the chunk reference is shared, because
          // ByteString is immutable.
          InformationFichier = other.InformationFichier.Clone();
          break;
        case EnvoyerFichierEntreeOneofCase.Chunk:
          Chunk = other.Chunk;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    private static readonly pb::MessageParser<EnvoyerFichierRequest> _parser = new pb::MessageParser<EnvoyerFichierRequest>(() => new EnvoyerFichierRequest());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<EnvoyerFichierRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor
    {
      // Descriptor lookup by position, here in the StreamingReflection file's message list.
      get { return StreamingReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor
    {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EnvoyerFichierRequest Clone()
    {
      return new EnvoyerFichierRequest(this);
    }

    /// <summary>Field number for the "information_fichier" field.</summary>
    public const int InformationFichierFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public InformationFichierRequest InformationFichier
    {
      // Returns the stored object only while the case is InformationFichier, and null otherwise,
      // even when a chunk is stored.
      get { return envoyerFichierEntreeCase_ == EnvoyerFichierEntreeOneofCase.InformationFichier ? (InformationFichierRequest) envoyerFichierEntree_ : null; }
      set
      {
        // Assigning replaces whatever the oneof held, including a chunk, and assigning null resets
        // the case to None.
        envoyerFichierEntree_ = value;
        envoyerFichierEntreeCase_ = value == null ? EnvoyerFichierEntreeOneofCase.None : EnvoyerFichierEntreeOneofCase.InformationFichier;
      }
    }

    /// <summary>Field number for the "chunk" field.</summary>
    public const int ChunkFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::ByteString Chunk
    {
      // Returns ByteString.Empty, not null, when no chunk is active, so an empty chunk and an
      // absent one look alike here; HasChunk tells them apart.
      get { return HasChunk ? (pb::ByteString) envoyerFichierEntree_ : pb::ByteString.Empty; }
      set
      {
        // CheckNotNull throws on null, so a chunk is removed through ClearChunk or
        // ClearEnvoyerFichierEntree instead.
        envoyerFichierEntree_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        envoyerFichierEntreeCase_ = EnvoyerFichierEntreeOneofCase.Chunk;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasChunk
    {
      get { return envoyerFichierEntreeCase_ == EnvoyerFichierEntreeOneofCase.Chunk; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearChunk()
    {
      // Clears only when the chunk is the active case, leaving held file information in place.
      if (HasChunk) {
        ClearEnvoyerFichierEntree();
      }
    }

    /// <summary>
    /// Single storage slot for both cases; envoyerFichierEntreeCase_ says which type it currently
    /// holds.
    /// </summary>
    private object envoyerFichierEntree_;
    /// <summary>Enum of possible cases for the "envoyerFichierEntree" oneof.</summary>
    public enum EnvoyerFichierEntreeOneofCase {
      None = 0,
      InformationFichier = 1,
      Chunk = 2,
    }
    private EnvoyerFichierEntreeOneofCase envoyerFichierEntreeCase_ = EnvoyerFichierEntreeOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public EnvoyerFichierEntreeOneofCase EnvoyerFichierEntreeCase {
      get { return envoyerFichierEntreeCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearEnvoyerFichierEntree() {
      // Resets the case and drops the stored object together, so the getters report None, null and
      // Empty.
      envoyerFichierEntreeCase_ = EnvoyerFichierEntreeOneofCase.None;
      envoyerFichierEntree_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other)
    {
      return Equals(other as EnvoyerFichierRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(EnvoyerFichierRequest other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }
      // Both getters and the case are compared. The case check separates an empty chunk from no
      // payload, since both give InformationFichier null and Chunk Empty.
      if (!object.Equals(InformationFichier, other.InformationFichier)) return false;
      if (Chunk != other.Chunk) return false;
      if (EnvoyerFichierEntreeCase != other.EnvoyerFichierEntreeCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode()
    {
      int hash = 1;
      // XORing in the case value keeps an empty chunk and an empty oneof from hashing alike.
      if (envoyerFichierEntreeCase_ == EnvoyerFichierEntreeOneofCase.InformationFichier) hash ^= InformationFichier.GetHashCode();
      if (HasChunk) hash ^= Chunk.GetHashCode();
      hash ^= (int) envoyerFichierEntreeCase_;
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString()
    {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output)
    {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
      // At most one of these two branches runs, because the case holds a single value.
      if (envoyerFichierEntreeCase_ == EnvoyerFichierEntreeOneofCase.InformationFichier) {
        output.WriteRawTag(10);
        output.WriteMessage(InformationFichier);
      }
      if (HasChunk) {
        output.WriteRawTag(18);
        output.WriteBytes(Chunk);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize()
    {
      int size = 0;
      if (envoyerFichierEntreeCase_ == EnvoyerFichierEntreeOneofCase.InformationFichier) {
        // The 1 counts the one-byte tag (10 or 18); ComputeMessageSize and ComputeBytesSize
        // include the length prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(InformationFichier);
      }
      if (HasChunk) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Chunk);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(EnvoyerFichierRequest other)
    {
      if (other == null)
      {
        return;
      }
      // File information from other is merged field by field into ours, starting from an empty one
      // when the getter returns null. That also happens when a chunk is held, so the chunk is
      // replaced. A chunk from other simply replaces whatever is held here.
      switch (other.EnvoyerFichierEntreeCase) {
        case EnvoyerFichierEntreeOneofCase.InformationFichier:
          if (InformationFichier == null) {
            InformationFichier = new InformationFichierRequest();
          }
          InformationFichier.MergeFrom(other.InformationFichier);
          break;
        case EnvoyerFichierEntreeOneofCase.Chunk:
          Chunk = other.Chunk;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input)
    {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
      uint tag;
      while ((tag = input.ReadTag()) != 0)
      {
        if ((tag & 7) == 4)
        {
          return;
        }
        switch(tag)
        {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A field-1 message arriving while file information is already held is merged into a
            // copy of the current one, so repeated tag 10 occurrences combine; the result is then
            // stored, switching the case.
            InformationFichierRequest subBuilder = new InformationFichierRequest();
            if (envoyerFichierEntreeCase_ == EnvoyerFichierEntreeOneofCase.InformationFichier) {
              subBuilder.MergeFrom(InformationFichier);
            }
            input.ReadMessage(subBuilder);
            InformationFichier = subBuilder;
            break;
          }
          case 18: {
            // A chunk replaces whatever the oneof held, so when tags 10 and 18 both appear, the
            // last one read decides the case.
            Chunk = input.ReadBytes();
            break;
          }
        }
      }
    }
  }
}
