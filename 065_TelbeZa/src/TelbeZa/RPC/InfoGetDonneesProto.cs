using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    /// <summary>
    /// Query data message: rows and column names
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class InfoGetDonneesProto : IMessage<InfoGetDonneesProto>, IMessage, IEquatable<InfoGetDonneesProto>, IDeepCloneable<InfoGetDonneesProto>, IBufferMessage
    {
        private static readonly MessageParser<InfoGetDonneesProto> _parser = new MessageParser<InfoGetDonneesProto>(() => new InfoGetDonneesProto());
        private UnknownFieldSet _unknownFields;

        public const int DonneesFieldNumber = 1;
        private static readonly FieldCodec<ObjectArray> _repeated_donnees_codec = FieldCodec.ForMessage(10u, ObjectArray.Parser);
        private readonly RepeatedField<ObjectArray> donnees_ = new RepeatedField<ObjectArray>();

        public const int ColonnesFieldNumber = 2;
        private static readonly FieldCodec<string> _repeated_colonnes_codec = FieldCodec.ForClassWrapper<string>(18u);
        private readonly RepeatedField<string> colonnes_ = new RepeatedField<string>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InfoGetDonneesProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InfoGetDonneesProto(InfoGetDonneesProto other) : this()
        {
            donnees_ = other.donnees_.Clone();
            colonnes_ = other.colonnes_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<InfoGetDonneesProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return RequeteurReflection.Descriptor.MessageTypes[8]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InfoGetDonneesProto Clone()
        {
            return new InfoGetDonneesProto(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<ObjectArray> Donnees
        {
            get { return donnees_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<string> Colonnes
        {
            get { return colonnes_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as InfoGetDonneesProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(InfoGetDonneesProto other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!donnees_.Equals(other.donnees_))
                return false;
            if (!colonnes_.Equals(other.colonnes_))
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= donnees_.GetHashCode();
            hash ^= colonnes_.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            donnees_.WriteTo(ref output, _repeated_donnees_codec);
            colonnes_.WriteTo(ref output, _repeated_colonnes_codec);
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += donnees_.CalculateSize(_repeated_donnees_codec);
            size += colonnes_.CalculateSize(_repeated_colonnes_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(InfoGetDonneesProto other)
        {
            if (other == null)
                return;
            donnees_.Add(other.donnees_);
            colonnes_.Add(other.colonnes_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                    return;
                switch (tag)
                {
                    case 10:
                        donnees_.AddEntriesFrom(ref input, _repeated_donnees_codec);
                        break;
                    case 18:
                        colonnes_.AddEntriesFrom(ref input, _repeated_colonnes_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
