/*
 * Carries one RPC result as a protocol buffers message: an optional nested
 * GroupePersistantBinaireProto under field 1 and an optional wrapped string under field 2, plus
 * any unrecognised fields kept for round-tripping. Writing goes from WriteTo into InternalWriteTo,
 * and parsing goes from MergeFrom(CodedInputStream) into InternalMergeFrom, both through the
 * library's buffer-message path. CalculateSize must agree byte for byte with what InternalWriteTo
 * emits. A null member means absent: writing, sizing, hashing and merging all skip null members,
 * so both fields track presence rather than falling back to defaults.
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
  public sealed class GetValeurListingTableauCroiseChartProto : pb::IMessage<GetValeurListingTableauCroiseChartProto>, pb::IBufferMessage
      {
    /// <summary>
    /// Holds fields whose tags InternalMergeFrom does not handle, so they are written back out
    /// unchanged; stays null until such a field is read or merged.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetValeurListingTableauCroiseChartProto() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetValeurListingTableauCroiseChartProto(GetValeurListingTableauCroiseChartProto other) : this() {
      // Deep-copies the nested message so edits to the clone cannot reach the source, while a null
      // nested message stays null; the string is shared, which is harmless because strings are
      // immutable.
      resultGenericDTO_ = other.resultGenericDTO_ != null ? other.resultGenericDTO_.Clone() : null;
      infosSlowQuery_ = other.InfosSlowQuery;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// The factory yields an empty instance, which ReadRawMessage then fills through
    /// InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<GetValeurListingTableauCroiseChartProto> _parser = new pb::MessageParser<GetValeurListingTableauCroiseChartProto>(() => new GetValeurListingTableauCroiseChartProto());
    /// <summary>
    /// Codec for field 2 as a wrapped string: tag 18 is field 2 with the length-delimited wire type
    /// (2 &lt;&lt; 3 | 2). The value travels inside its own small wrapper message, which lets an
    /// absent (null) string be told apart from an empty one.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_infosSlowQuery_codec
        = pb::FieldCodec.ForClassWrapper<string>(18);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GetValeurListingTableauCroiseChartProto> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up this type by its position among the message types of CenterAPIReflection, so the
      // index must match that order.
      get { return global::TelbeZa.RPC.CenterAPIReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetValeurListingTableauCroiseChartProto Clone() {
      return new GetValeurListingTableauCroiseChartProto(this);
    }

    #region Fields
    /// <summary>Field number for the "ResultGenericDTO" field.</summary>
    public const int ResultGenericDTOFieldNumber = 1;
    private GroupePersistantBinaireProto resultGenericDTO_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GroupePersistantBinaireProto ResultGenericDTO {
      get { return resultGenericDTO_; }
      set {
        // Assigning null clears the field, after which it is skipped when writing and sizing.
        resultGenericDTO_ = value;
      }
    }

    /// <summary>Field number for the "infosSlowQuery" field.</summary>
    public const int InfosSlowQueryFieldNumber = 2;
    private string infosSlowQuery_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InfosSlowQuery {
      get { return infosSlowQuery_; }
      set {
        infosSlowQuery_ = value;
      }
    }
    #endregion

    #region Equals
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetValeurListingTableauCroiseChartProto);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetValeurListingTableauCroiseChartProto other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Nested messages compare by value through their own Equals, and object.Equals also treats
      // two nulls as equal.
      if (!object.Equals(ResultGenericDTO, other.ResultGenericDTO)) return false;
      // String comparison is by value, so an absent (null) value and an empty one count as
      // different.
      if (InfosSlowQuery != other.InfosSlowQuery) return false;
      // Unknown fields take part, so two messages that differ only in unrecognised data are
      // unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each present member; the members that feed Equals also
      // feed the hash, keeping equal messages at equal hashes.
      int hash = 1;
      if (resultGenericDTO_ != null) hash ^= ResultGenericDTO.GetHashCode();
      if (infosSlowQuery_ != null) hash ^= InfosSlowQuery.GetHashCode();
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
      if (resultGenericDTO_ != null) {
        // Tag 10 is field 1 with the length-delimited wire type (1 << 3 | 2); WriteMessage then
        // writes the length prefix and the nested bytes.
        output.WriteRawTag(10);
        output.WriteMessage(ResultGenericDTO);
      }
      if (infosSlowQuery_ != null) {
        _repeated_infosSlowQuery_codec.WriteTagAndValue(ref output, InfosSlowQuery);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (resultGenericDTO_ != null) {
        // One byte for tag 10 plus the length-prefixed size of the nested message, matching what
        // InternalWriteTo writes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ResultGenericDTO);
      }
      if (infosSlowQuery_ != null) {
        size += _repeated_infosSlowQuery_codec.CalculateSizeWithTag(InfosSlowQuery);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetValeurListingTableauCroiseChartProto other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // The nested message merges recursively rather than being replaced; an empty target is
      // created first when this side has none.
      if (other.resultGenericDTO_ != null) {
        if (resultGenericDTO_ == null) {
          ResultGenericDTO = new GroupePersistantBinaireProto();
        }
        ResultGenericDTO.MergeFrom(other.ResultGenericDTO);
      }
      if (other.infosSlowQuery_ != null) {
        // The incoming string wins when the local one is absent or the incoming one is non-empty:
        // local "abc" merged with "" stays "abc", while local null merged with "" becomes "".
        if (infosSlowQuery_ == null || other.InfosSlowQuery != "") {
          InfosSlowQuery = other.InfosSlowQuery;
        }
      }
      // Unknown fields from both sides are combined rather than overwritten.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks an end-group tag; returning here hands control back to the enclosing
      // parse.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognised tags are kept so that a later write reproduces them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated occurrence of field 1 merges into the existing nested message instead of
            // replacing it.
            if (resultGenericDTO_ == null) {
              ResultGenericDTO = new GroupePersistantBinaireProto();
            }
            input.ReadMessage(ResultGenericDTO);
            break;
          }
          case 18: {
            string value = _repeated_infosSlowQuery_codec.Read(ref input);
            // Applies the same rule as MergeFrom, so the last non-empty value read wins, and an
            // empty value is kept only when nothing was set before.
            if (infosSlowQuery_ == null || value != "") {
              InfosSlowQuery = value;
            }
            break;
          }
        }
      }
    }

    #endregion

  }

  #endregion

}

#endregion Designer generated code
