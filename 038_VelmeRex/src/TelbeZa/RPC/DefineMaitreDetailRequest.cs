/*
 * Defines a protobuf request message with four fields: a 64-bit id, an optional string, a flag and
 * a repeated list of ValeursMaitreDetail entries. Each field's wire tag is (field number << 3) |
 * wire type, so field 1 uses 8, field 2 uses 18, field 3 uses 24 and field 4 uses 34.
 * CalculateSize and InternalWriteTo must agree byte for byte, since the runtime sizes the buffer
 * before writing. Parsing reads tags until the end of input and merges each field into the current
 * instance, so it accumulates rather than replaces.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class DefineMaitreDetailRequest : pb::IMessage<DefineMaitreDetailRequest>, pb::IBufferMessage
    {
        /// <summary>
        /// Each parse starts from a fresh empty instance made by this factory, then merges the
        /// input into it.
        /// </summary>
        private static readonly pb::MessageParser<DefineMaitreDetailRequest> _parser = new pb::MessageParser<DefineMaitreDetailRequest>(() => new DefineMaitreDetailRequest());
        /// <summary>
        /// Stays null until an unrecognised tag is read or merged in; every use below checks for
        /// null first.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<DefineMaitreDetailRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor
        {
            // Index 2 is this message's position in the reflection file's message list, so
            // reordering messages there changes which descriptor is returned.
            get { return CenterAPIReflection.Descriptor.MessageTypes[2]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public DefineMaitreDetailRequest()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public DefineMaitreDetailRequest(DefineMaitreDetailRequest other) : this()
        {
            calculId_ = other.calculId_;
            ReportId = other.ReportId;
            reinitialiser_ = other.reinitialiser_;
            // The list gets its own RepeatedField, so adding to or removing from the copy's list
            // leaves the source list unchanged.
            liste_ = other.liste_.Clone();
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public DefineMaitreDetailRequest Clone()
        {
            return new DefineMaitreDetailRequest(this);
        }

        public const int CalculIdFieldNumber = 1;
        private long calculId_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public long CalculId
        {
            get { return calculId_; }
            set { calculId_ = value; }
        }

        public const int ReportIdFieldNumber = 2;
        /// <summary>
        /// Because the string goes through a wrapper codec, null means the field is absent, while
        /// "" is a present but empty value, and the two are kept apart.
        /// </summary>
        private static readonly pb::FieldCodec<string> _single_reportId_codec = pb::FieldCodec.ForClassWrapper<string>(18);
        private string reportId_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ReportId
        {
            get { return reportId_; }
            set { reportId_ = value; }
        }

        public const int ReinitialiserFieldNumber = 3;
        private bool reinitialiser_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Reinitialiser
        {
            get { return reinitialiser_; }
            set { reinitialiser_ = value; }
        }

        public const int ListeFieldNumber = 4;
        private static readonly pb::FieldCodec<ValeursMaitreDetail> _repeated_liste_codec = pb::FieldCodec.ForMessage(34, ValeursMaitreDetail.Parser);
        /// <summary>
        /// Readonly and never null, so callers change the contents through Liste and cannot swap
        /// the list itself.
        /// </summary>
        private readonly pbc::RepeatedField<ValeursMaitreDetail> liste_ = new pbc::RepeatedField<ValeursMaitreDetail>();
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pbc::RepeatedField<ValeursMaitreDetail> Liste
        {
            get { return liste_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as DefineMaitreDetailRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(DefineMaitreDetailRequest other)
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
            // String inequality compares by value, and a null ReportId differs from an empty one.
            if (ReportId != other.ReportId) return false;
            if (Reinitialiser != other.Reinitialiser) return false;
            if (!liste_.Equals(other.liste_)) return false;
            // Unknown fields take part in equality, so two messages with the same known fields but
            // different unrecognised data are not equal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // Default values are left out of the hash, matching the writer, which also skips them;
            // the hash starts at 1 and XORs in each present field.
            if (CalculId != 0L) hash ^= CalculId.GetHashCode();
            if (reportId_ != null) hash ^= ReportId.GetHashCode();
            if (Reinitialiser != false) hash ^= Reinitialiser.GetHashCode();
            hash ^= liste_.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
        {
            // Zero is the default and is not written, so a CalculId of 0 is indistinguishable from
            // an absent one after a round trip.
            if (CalculId != 0L)
            {
                output.WriteRawTag(8);
                output.WriteInt64(CalculId);
            }
            if (reportId_ != null)
            {
                // Written whenever non-null, including "", because the wrapper tracks presence by
                // null rather than by emptiness.
                _single_reportId_codec.WriteTagAndValue(ref output, ReportId);
            }
            if (Reinitialiser != false)
            {
                output.WriteRawTag(24);
                output.WriteBool(Reinitialiser);
            }
            // Entries are written in list order, each as its own length-delimited record under tag
            // 34; an empty list writes nothing.
            liste_.WriteTo(ref output, _repeated_liste_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (CalculId != 0L)
            {
                // One byte for tag 8 plus the varint length of the value, e.g. 300 takes 2 bytes,
                // for 3 in total; negative values take 10 bytes.
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(CalculId);
            }
            if (reportId_ != null)
            {
                size += _single_reportId_codec.CalculateSizeWithTag(ReportId);
            }
            if (Reinitialiser != false)
            {
                // One tag byte plus one byte for the encoded true.
                size += 1 + 1;
            }
            size += liste_.CalculateSize(_repeated_liste_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(DefineMaitreDetailRequest other)
        {
            if (other == null)
            {
                return;
            }
            // Scalars are copied only when other holds a non-default value, so a merge can never
            // reset CalculId to 0 or Reinitialiser to false.
            if (other.CalculId != 0L)
            {
                CalculId = other.CalculId;
            }
            if (other.reportId_ != null)
            {
                // An empty string from other only fills a ReportId that is still null; a non-empty
                // one always overwrites.
                if (reportId_ == null || other.ReportId != "")
                {
                    ReportId = other.ReportId;
                }
            }
            if (other.Reinitialiser != false)
            {
                Reinitialiser = other.Reinitialiser;
            }
            // Lists are appended, not replaced; merging a message with 2 entries into one with 3
            // leaves 5.
            liste_.Add(other.liste_);
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group, so control returns to the caller that is
                // parsing the enclosing group.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        // Tags that match no case are kept, not dropped, so they are written back
                        // out by InternalWriteTo.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        {
                            // A repeated tag 8 overwrites the earlier value, so the last
                            // occurrence in the input wins.
                            CalculId = input.ReadInt64();
                            break;
                        }
                    case 18:
                        {
                            string value = _single_reportId_codec.Read(ref input);
                            // Applies the same rule as MergeFrom: "" only fills an absent value
                            // and does not overwrite an existing string.
                            if (reportId_ == null || value != "")
                            {
                                ReportId = value;
                            }
                            break;
                        }
                    case 24:
                        {
                            Reinitialiser = input.ReadBool();
                            break;
                        }
                    case 34:
                        {
                            // Each occurrence appends entries, so repeated records under tag 34
                            // collect into the list rather than replacing it.
                            liste_.AddEntriesFrom(ref input, _repeated_liste_codec);
                            break;
                        }
                }
            }
        }
    }
}
