/*
 * Holds a seven-field protobuf message and implements its copy, equality, hashing, sizing, binary
 * write and binary read on top of the Google.Protobuf runtime. Parsing enters through Parser or
 * MergeFrom(CodedInputStream), which hands control to InternalMergeFrom, while WriteTo hands
 * control to InternalWriteTo. Both walk the same tag numbers, so a field's tag must stay identical
 * in the write path, the size path and the read switch. The four string fields travel as wrapper
 * messages, so null means absent and an empty string is a present value. Fields the reader does
 * not recognise are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using typ = System.Type;
namespace TelbeZa.RPC {
#region Messages
/// <summary>
/// The Timestamp and JetonProto fields are held by reference; Clone copies them, while the property
/// setters store whatever instance is passed.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class CallBackLancerModeleResponse : pb::IMessage<CallBackLancerModeleResponse>
    , pb::IBufferMessage
    , global::System.IEquatable<CallBackLancerModeleResponse>
    , pb::IDeepCloneable<CallBackLancerModeleResponse> {
  /// <summary>
  /// Holds fields read from input whose tags this type does not handle. It stays null until one is
  /// seen, and is carried through copy, equality, hashing, writing and merging.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public CallBackLancerModeleResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public CallBackLancerModeleResponse(CallBackLancerModeleResponse other) : this() {
    idETL_ = other.idETL_;
    programId_ = other.programId_;
    idModele_ = other.idModele_;
    lancement_ = other.lancement_ != null ? other.lancement_.Clone() : null;
    idProgrammation_ = other.idProgrammation_;
    nomModele_ = other.nomModele_;
    jeton_ = other.jeton_ != null ? other.jeton_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// One shared parser; its factory creates an empty instance that parsing then fills through
  /// InternalMergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<CallBackLancerModeleResponse> _parser = new pb::MessageParser<CallBackLancerModeleResponse>(() => new CallBackLancerModeleResponse());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public static pb::MessageParser<CallBackLancerModeleResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public static pbr::MessageDescriptor Descriptor {
    // Looked up by position in the reflection type's message list, so the index must match this
    // message's place in that list.
    get { return ETLReflection.Descriptor.MessageTypes[16]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public CallBackLancerModeleResponse Clone() {
    return new CallBackLancerModeleResponse(this);
  }
    /// <summary>Field number for the "IdETL" field.</summary>
    public const int IdETLFieldNumber = 1;
    /// <summary>
    /// A zero value counts as unset: it is neither written nor sized, and merging a zero does not
    /// overwrite an existing value.
    /// </summary>
    private int idETL_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public int IdETL {
      get { return idETL_; }
      set {
        idETL_ = value;
      }
    }

    /// <summary>Field number for the "ProgramId" field.</summary>
    public const int ProgramIdFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2, that is (2 &lt;&lt; 3) | 2. The wrapper codec writes the
    /// string inside a nested message so that null can be told apart from an empty string. The same
    /// scheme gives 26, 42 and 50 for fields 3, 5 and 6.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_programId_codec
        = pb::FieldCodec.ForClassWrapper<string>(18);

    /// <summary>
    /// Null means the field is absent; assigning null through the setter removes it from the
    /// output.
    /// </summary>
    private string programId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public string ProgramId {
      get { return programId_; }
      set {
        programId_ = value;
      }
    }

    /// <summary>Field number for the "IdModele" field.</summary>
    public const int IdModeleFieldNumber = 3;
    private static readonly pb::FieldCodec<string> _single_idModele_codec
        = pb::FieldCodec.ForClassWrapper<string>(26);

    private string idModele_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public string IdModele {
      get { return idModele_; }
      set {
        idModele_ = value;
      }
    }

    /// <summary>Field number for the "Lancement" field.</summary>
    public const int LancementFieldNumber = 4;
    /// <summary>
    /// Sent with tag 34, which is (4 &lt;&lt; 3) | 2; null means absent.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp lancement_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Lancement {
      get { return lancement_; }
      set {
        lancement_ = value;
      }
    }

    /// <summary>Field number for the "idProgrammation" field.</summary>
    public const int IdProgrammationFieldNumber = 5;
    private static readonly pb::FieldCodec<string> _single_idProgrammation_codec
        = pb::FieldCodec.ForClassWrapper<string>(42);

    private string idProgrammation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public string IdProgrammation {
      get { return idProgrammation_; }
      set {
        idProgrammation_ = value;
      }
    }

    /// <summary>Field number for the "nomModele" field.</summary>
    public const int NomModeleFieldNumber = 6;
    private static readonly pb::FieldCodec<string> _single_nomModele_codec
        = pb::FieldCodec.ForClassWrapper<string>(50);

    private string nomModele_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public string NomModele {
      get { return nomModele_; }
      set {
        nomModele_ = value;
      }
    }

    /// <summary>Field number for the "jeton" field.</summary>
    public const int JetonFieldNumber = 7;
    /// <summary>
    /// Sent with tag 58, which is (7 &lt;&lt; 3) | 2; null means absent.
    /// </summary>
    private JetonProto jeton_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
    public JetonProto Jeton {
      get { return jeton_; }
      set {
        jeton_ = value;
      }
    }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public override bool Equals(object other) {
    return Equals(other as CallBackLancerModeleResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public bool Equals(CallBackLancerModeleResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (IdETL != other.IdETL) return false;
    if (ProgramId != other.ProgramId) return false;
    if (IdModele != other.IdModele) return false;
    if (!object.Equals(Lancement, other.Lancement)) return false;
    if (IdProgrammation != other.IdProgrammation) return false;
    if (NomModele != other.NomModele) return false;
    if (!object.Equals(Jeton, other.Jeton)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public override int GetHashCode() {
    // Combines the hashes of set fields by XOR, starting from 1; an unset field adds nothing,
    // which keeps equal messages hashing equal. Example: with only IdETL = 5 set, the int hash is
    // 5, so the result is 1 ^ 5 = 4.
    int hash = 1;
    if (IdETL != 0) hash ^= IdETL.GetHashCode();
    if (programId_ != null) hash ^= ProgramId.GetHashCode();
    if (idModele_ != null) hash ^= IdModele.GetHashCode();
    if (lancement_ != null) hash ^= Lancement.GetHashCode();
    if (idProgrammation_ != null) hash ^= IdProgrammation.GetHashCode();
    if (nomModele_ != null) hash ^= NomModele.GetHashCode();
    if (jeton_ != null) hash ^= Jeton.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public override string ToString() {
    // Renders the message as JSON for debugging; this is the text the debugger display attribute
    // shows.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public void WriteTo(pb::CodedOutputStream output) {
    // Delegates to InternalWriteTo through the buffer-message interface.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Fields are written in field-number order and only when set. Each tag fits in one byte
    // because every field number is below 16.
    if (IdETL != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(IdETL);
    }
    if (programId_ != null) {
      _single_programId_codec.WriteTagAndValue(ref output, ProgramId);
    }
    if (idModele_ != null) {
      _single_idModele_codec.WriteTagAndValue(ref output, IdModele);
    }
    if (lancement_ != null) {
      // 34 is the key for field 4 as a length-delimited message; WriteMessage then writes the
      // length and the Timestamp body.
      output.WriteRawTag(34);
      output.WriteMessage(Lancement);
    }
    if (idProgrammation_ != null) {
      _single_idProgrammation_codec.WriteTagAndValue(ref output, IdProgrammation);
    }
    if (nomModele_ != null) {
      _single_nomModele_codec.WriteTagAndValue(ref output, NomModele);
    }
    if (jeton_ != null) {
      output.WriteRawTag(58);
      output.WriteMessage(Jeton);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public int CalculateSize() {
    int size = 0;
    if (IdETL != 0) {
      // The leading 1 is the single tag byte, and this total must agree with what InternalWriteTo
      // writes. Example: IdETL = 300 needs 2 varint bytes, giving 3.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(IdETL);
    }
    if (programId_ != null) {
      // The codec's size already includes its tag and the wrapper's length prefix.
      size += _single_programId_codec.CalculateSizeWithTag(ProgramId);
    }
    if (idModele_ != null) {
      size += _single_idModele_codec.CalculateSizeWithTag(IdModele);
    }
    if (lancement_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Lancement);
    }
    if (idProgrammation_ != null) {
      size += _single_idProgrammation_codec.CalculateSizeWithTag(IdProgrammation);
    }
    if (nomModele_ != null) {
      size += _single_nomModele_codec.CalculateSizeWithTag(NomModele);
    }
    if (jeton_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Jeton);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public void MergeFrom(CallBackLancerModeleResponse other) {
    // A null source leaves this message unchanged.
    if (other == null) {
      return;
    }
    if (other.IdETL != 0) {
      IdETL = other.IdETL;
    }
    if (other.programId_ != null) {
      // An incoming empty string replaces only an absent value; a present value is kept. Example:
      // current "a" with incoming "" leaves "a", while current null with incoming "" gives "".
      if (programId_ == null || other.ProgramId != "") {
        ProgramId = other.ProgramId;
      }
    }
    if (other.idModele_ != null) {
      if (idModele_ == null || other.IdModele != "") {
        IdModele = other.IdModele;
      }
    }
    // Sub-messages merge field by field into an existing instance instead of being replaced. A new
    // one is created first when this side has none, so the source instance is not stored here.
    if (other.lancement_ != null) {
      if (lancement_ == null) {
        Lancement = new global::Google.Protobuf.WellKnownTypes.Timestamp();
      }
      Lancement.MergeFrom(other.Lancement);
    }
    if (other.idProgrammation_ != null) {
      if (idProgrammation_ == null || other.IdProgrammation != "") {
        IdProgrammation = other.IdProgrammation;
      }
    }
    if (other.nomModele_ != null) {
      if (nomModele_ == null || other.NomModele != "") {
        NomModele = other.NomModele;
      }
    }
    if (other.jeton_ != null) {
      if (jeton_ == null) {
        Jeton = new JetonProto();
      }
      Jeton.MergeFrom(other.Jeton);
    }
    // Unknown fields from both sides are combined, not replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  public void MergeFrom(pb::CodedInputStream input) {
    // Delegates to InternalMergeFrom. Reading merges into the existing contents, so parsing into a
    // filled message keeps fields the input lacks.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", "25.3.0")]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Reads until a zero tag, which marks the end of input.
    while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag hold the wire type.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
        default:
          // Any tag not matched below, including a known field number sent with a different wire
          // type, is stored as an unknown field rather than rejected.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          // A later occurrence of the same tag overwrites the earlier value.
          IdETL = input.ReadInt32();
          break;
        }
        case 18: {
          string value = _single_programId_codec.Read(ref input);
          // Same rule as MergeFrom: an empty string read here does not replace a value already set
          // by an earlier occurrence of this tag.
          if (programId_ == null || value != "") {
            ProgramId = value;
          }
          break;
        }
        case 26: {
          string value = _single_idModele_codec.Read(ref input);
          if (idModele_ == null || value != "") {
            IdModele = value;
          }
          break;
        }
        case 34: {
          // Repeated occurrences of tag 34 merge into the same Timestamp rather than replacing it.
          if (lancement_ == null) {
            Lancement = new global::Google.Protobuf.WellKnownTypes.Timestamp();
          }
          input.ReadMessage(Lancement);
          break;
        }
        case 42: {
          string value = _single_idProgrammation_codec.Read(ref input);
          if (idProgrammation_ == null || value != "") {
            IdProgrammation = value;
          }
          break;
        }
        case 50: {
          string value = _single_nomModele_codec.Read(ref input);
          if (nomModele_ == null || value != "") {
            NomModele = value;
          }
          break;
        }
        case 58: {
          // As with Lancement, repeated tag 58 entries merge into one JetonProto.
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
#endregion
}
#endregion
