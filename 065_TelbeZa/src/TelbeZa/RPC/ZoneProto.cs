/*
 * A Protocol Buffers message with four optional strings (Nom, NomFeuille, Range, Commentaire) and
 * one bool, IsFeuille. The strings are carried as wrapper messages, so null means absent and an
 * empty string is a real value. Writing goes through WriteTo into InternalWriteTo, whose byte
 * count CalculateSize must reproduce exactly; reading goes through MergeFrom(CodedInputStream)
 * into InternalMergeFrom. Tags the parser doesn't recognise are kept in _internal_metadata and
 * written back out, so they survive a parse-and-write round trip. Equality, hashing and merging
 * all treat null strings as distinct from empty ones.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {
#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ZoneProto : pb::IMessage<ZoneProto>
    , pb::IBufferMessage
{
  /// <summary>
  /// The shared parser's factory builds an empty ZoneProto, which parsing then fills through
  /// MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<ZoneProto> _parser = new pb::MessageParser<ZoneProto>(() => new ZoneProto());
  /// <summary>
  /// Holds fields whose tags this class doesn't know so they can be written back unchanged; stays
  /// null until the first such field appears.
  /// </summary>
  private pb::UnknownFieldSet _internal_metadata;

  /// <summary>Field number for the "Nom" field.</summary>
  public const int NomFieldNumber = 1;
  /// <summary>
  /// Tag 10 is field 1 shifted left three bits with wire type 2 (length-delimited): 1 &lt;&lt; 3 |
  /// 2 = 10. The wrapper codec lets null mean absent while "" is still sent.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_nom_codec = pb::FieldCodec.ForClassWrapper<string>(10);
  private string nom_;

  /// <summary>Field number for the "IsFeuille" field.</summary>
  public const int IsFeuilleFieldNumber = 2;
  /// <summary>
  /// A plain bool with no wrapper, so false and unset look the same on the wire.
  /// </summary>
  private bool isFeuille_;

  /// <summary>Field number for the "NomFeuille" field.</summary>
  public const int NomFeuilleFieldNumber = 3;
  /// <summary>
  /// Tag 26 = 3 &lt;&lt; 3 | 2, field 3 length-delimited.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_nomFeuille_codec = pb::FieldCodec.ForClassWrapper<string>(26);
  private string nomFeuille_;

  /// <summary>Field number for the "Range" field.</summary>
  public const int RangeFieldNumber = 4;
  /// <summary>
  /// Tag 34 = 4 &lt;&lt; 3 | 2, field 4 length-delimited.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_range_codec = pb::FieldCodec.ForClassWrapper<string>(34);
  private string range_;

  /// <summary>Field number for the "Commentaire" field.</summary>
  public const int CommentaireFieldNumber = 5;
  /// <summary>
  /// Tag 42 = 5 &lt;&lt; 3 | 2, field 5 length-delimited.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_commentaire_codec = pb::FieldCodec.ForClassWrapper<string>(42);
  private string commentaire_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ZoneProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ZoneProto(ZoneProto other) : this() {
    // Strings are immutable, so sharing the references is enough; only the unknown-field set is
    // cloned, giving the copy its own.
    nom_ = other.nom_;
    isFeuille_ = other.isFeuille_;
    nomFeuille_ = other.nomFeuille_;
    range_ = other.range_;
    commentaire_ = other.commentaire_;
    _internal_metadata = pb::UnknownFieldSet.Clone(other._internal_metadata);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<ZoneProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 selects the fourth message type declared in the descriptor exposed by
    // RequeteurExcelReflection, so it depends on declaration order there.
    get { return global::TelbeZa.RPC.RequeteurExcelReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ZoneProto Clone() {
    return new ZoneProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Nom {
    get { return nom_; }
    set {
      nom_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool IsFeuille {
    get { return isFeuille_; }
    set {
      isFeuille_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string NomFeuille {
    get { return nomFeuille_; }
    set {
      nomFeuille_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Range {
    get { return range_; }
    set {
      range_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Commentaire {
    get { return commentaire_; }
    set {
      commentaire_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // A null argument or one of another type becomes null through the cast and compares unequal.
    return Equals(other as ZoneProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(ZoneProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Strings compare by value, but null and "" differ, so an absent Nom is not equal to an empty
    // one.
    if (Nom != other.Nom) return false;
    if (IsFeuille != other.IsFeuille) return false;
    if (NomFeuille != other.NomFeuille) return false;
    if (Range != other.Range) return false;
    if (Commentaire != other.Commentaire) return false;
    // Unknown fields count too: messages with equal known fields but different unrecognised data
    // are unequal.
    return Equals(_internal_metadata, other._internal_metadata);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Each set field is XORed in; null strings and a false IsFeuille add nothing.
    int hash = 1;
    if (nom_ != null) hash ^= Nom.GetHashCode();
    if (IsFeuille != false) hash ^= IsFeuille.GetHashCode();
    if (nomFeuille_ != null) hash ^= NomFeuille.GetHashCode();
    if (range_ != null) hash ^= Range.GetHashCode();
    if (commentaire_ != null) hash ^= Commentaire.GetHashCode();
    if (_internal_metadata != null) {
      hash ^= _internal_metadata.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage runs InternalWriteTo through the buffer-based writer.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Null strings are skipped entirely; an empty non-null string is still written with its tag.
    if (nom_ != null) {
      _single_nom_codec.WriteTagAndValue(ref output, Nom);
    }
    // Written only when true: tag 16 is field 2 with wire type 0 (varint), 2 << 3 | 0, followed by
    // the bool.
    if (IsFeuille != false) {
      output.WriteRawTag(16);
      output.WriteBool(IsFeuille);
    }
    if (nomFeuille_ != null) {
      _single_nomFeuille_codec.WriteTagAndValue(ref output, NomFeuille);
    }
    if (range_ != null) {
      _single_range_codec.WriteTagAndValue(ref output, Range);
    }
    if (commentaire_ != null) {
      _single_commentaire_codec.WriteTagAndValue(ref output, Commentaire);
    }
    // Unknown fields are written last, after all known ones.
    if (_internal_metadata != null) {
      _internal_metadata.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must total exactly the bytes InternalWriteTo emits, under the same null and false checks.
    int size = 0;
    if (nom_ != null) {
      size += _single_nom_codec.CalculateSizeWithTag(Nom);
    }
    if (IsFeuille != false) {
      // One byte for tag 16 plus one byte for the encoded bool.
      size += 1 + 1;
    }
    if (nomFeuille_ != null) {
      size += _single_nomFeuille_codec.CalculateSizeWithTag(NomFeuille);
    }
    if (range_ != null) {
      size += _single_range_codec.CalculateSizeWithTag(Range);
    }
    if (commentaire_ != null) {
      size += _single_commentaire_codec.CalculateSizeWithTag(Commentaire);
    }
    if (_internal_metadata != null) {
      size += _internal_metadata.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(ZoneProto other) {
    // Merging null leaves this message unchanged.
    if (other == null) {
      return;
    }
    if (other.nom_ != null) {
      // Another message's non-null string replaces ours only if ours is null or theirs is
      // non-empty. Example: ours "A", theirs "" keeps "A"; ours null, theirs "" becomes "".
      if (nom_ == null || other.Nom != "") {
        Nom = other.Nom;
      }
    }
    // Only true propagates; a false in other never clears a true here.
    if (other.IsFeuille != false) {
      IsFeuille = other.IsFeuille;
    }
    if (other.nomFeuille_ != null) {
      if (nomFeuille_ == null || other.NomFeuille != "") {
        NomFeuille = other.NomFeuille;
      }
    }
    if (other.range_ != null) {
      if (range_ == null || other.Range != "") {
        Range = other.Range;
      }
    }
    if (other.commentaire_ != null) {
      if (commentaire_ == null || other.Commentaire != "") {
        Commentaire = other.Commentaire;
      }
    }
    // Unknown fields from both messages are combined rather than replaced.
    _internal_metadata = pb::UnknownFieldSet.MergeFrom(_internal_metadata, other._internal_metadata);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Merges parsed values on top of the current ones rather than resetting the message first.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    // The wire type is the low three bits of the tag; 4 is end-group.
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          // Unrecognised tags are stored rather than dropped, so WriteTo emits them again.
          _internal_metadata = pb::UnknownFieldSet.MergeFieldFrom(_internal_metadata, ref input);
          break;
        case 10: {
          string value = _single_nom_codec.Read(ref input);
          // Same rule as MergeFrom(ZoneProto): an empty string read from the wire lands only if
          // the field is still null.
          if (nom_ == null || value != "") {
            Nom = value;
          }
          break;
        }
        case 16: {
          // Unlike merging from another message, a decoded false here does overwrite a true.
          IsFeuille = input.ReadBool();
          break;
        }
        case 26: {
          string value = _single_nomFeuille_codec.Read(ref input);
          if (nomFeuille_ == null || value != "") {
            NomFeuille = value;
          }
          break;
        }
        case 34: {
          string value = _single_range_codec.Read(ref input);
          if (range_ == null || value != "") {
            Range = value;
          }
          break;
        }
        case 42: {
          string value = _single_commentaire_codec.Read(ref input);
          if (commentaire_ == null || value != "") {
            Commentaire = value;
          }
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
