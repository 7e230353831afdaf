using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    /// <summary>
    /// Spreadsheet data message: rows, offsets, zone field count and listing flag
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class InfoGetDonneesExcelProto : IMessage<InfoGetDonneesExcelProto>, IMessage, IEquatable<InfoGetDonneesExcelProto>, IDeepCloneable<InfoGetDonneesExcelProto>, IBufferMessage
    {
        private static readonly MessageParser<InfoGetDonneesExcelProto> _parser = new MessageParser<InfoGetDonneesExcelProto>(() => new InfoGetDonneesExcelProto());
        private UnknownFieldSet _unknownFields;

        public const int DonneesFieldNumber = 1;
        private static readonly FieldCodec<ObjectArray> _repeated_donnees_codec = FieldCodec.ForMessage(10u, ObjectArray.Parser);
        private readonly RepeatedField<ObjectArray> donnees_ = new RepeatedField<ObjectArray>();

        public const int DecallageLigneFieldNumber = 2;
        private int decallageLigne_;

        public const int DecallageColonneFieldNumber = 3;
        private int decallageColonne_;

        public const int NombreChampZoneFieldNumber = 4;
        private int nombreChampZone_;

        public const int IsListingFieldNumber = 5;
        private bool isListing_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InfoGetDonneesExcelProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InfoGetDonneesExcelProto(InfoGetDonneesExcelProto other) : this()
        {
            donnees_ = other.donnees_.Clone();
            decallageLigne_ = other.decallageLigne_;
            decallageColonne_ = other.decallageColonne_;
            nombreChampZone_ = other.nombreChampZone_;
            isListing_ = other.isListing_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<InfoGetDonneesExcelProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return RequeteurExcelReflection.Descriptor.MessageTypes[8]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InfoGetDonneesExcelProto Clone()
        {
            return new InfoGetDonneesExcelProto(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<ObjectArray> Donnees
        {
            get { return donnees_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DecallageLigne
        {
            get { return decallageLigne_; }
            set { decallageLigne_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DecallageColonne
        {
            get { return decallageColonne_; }
            set { decallageColonne_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int NombreChampZone
        {
            get { return nombreChampZone_; }
            set { nombreChampZone_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsListing
        {
            get { return isListing_; }
            set { isListing_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as InfoGetDonneesExcelProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(InfoGetDonneesExcelProto other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!donnees_.Equals(other.donnees_))
                return false;
            if (DecallageLigne != other.DecallageLigne)
                return false;
            if (DecallageColonne != other.DecallageColonne)
                return false;
            if (NombreChampZone != other.NombreChampZone)
                return false;
            if (IsListing != other.IsListing)
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= donnees_.GetHashCode();
            if (DecallageLigne != 0)
                hash ^= DecallageLigne.GetHashCode();
            if (DecallageColonne != 0)
                hash ^= DecallageColonne.GetHashCode();
            if (NombreChampZone != 0)
                hash ^= NombreChampZone.GetHashCode();
            if (IsListing)
                hash ^= IsListing.GetHashCode();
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
            if (DecallageLigne != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(DecallageLigne);
            }
            if (DecallageColonne != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(DecallageColonne);
            }
            if (NombreChampZone != 0)
            {
                output.WriteRawTag(32);
                output.WriteInt32(NombreChampZone);
            }
            if (IsListing)
            {
                output.WriteRawTag(40);
                output.WriteBool(IsListing);
            }
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += donnees_.CalculateSize(_repeated_donnees_codec);
            if (DecallageLigne != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(DecallageLigne);
            if (DecallageColonne != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(DecallageColonne);
            if (NombreChampZone != 0)
                size += 1 + CodedOutputStream.ComputeInt32Size(NombreChampZone);
            if (IsListing)
                size += 1 + 1;
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(InfoGetDonneesExcelProto other)
        {
            if (other == null)
                return;
            donnees_.Add(other.donnees_);
            if (other.DecallageLigne != 0)
                DecallageLigne = other.DecallageLigne;
            if (other.DecallageColonne != 0)
                DecallageColonne = other.DecallageColonne;
            if (other.NombreChampZone != 0)
                NombreChampZone = other.NombreChampZone;
            if (other.IsListing)
                IsListing = other.IsListing;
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
                    case 16:
                        DecallageLigne = input.ReadInt32();
                        break;
                    case 24:
                        DecallageColonne = input.ReadInt32();
                        break;
                    case 32:
                        NombreChampZone = input.ReadInt32();
                        break;
                    case 40:
                        IsListing = input.ReadBool();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
