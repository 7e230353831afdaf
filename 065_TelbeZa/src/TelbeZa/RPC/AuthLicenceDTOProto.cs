using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace TelbeZa.RPC
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class AuthLicenceDTOProto : IMessage<AuthLicenceDTOProto>, IMessage, IEquatable<AuthLicenceDTOProto>, IDeepCloneable<AuthLicenceDTOProto>, IBufferMessage
    {
        private static readonly MessageParser<AuthLicenceDTOProto> _parser = new MessageParser<AuthLicenceDTOProto>(() => new AuthLicenceDTOProto());
        private static readonly FieldCodec<string> _idLicenceCodec = FieldCodec.ForClassWrapper<string>(18);
        private static readonly FieldCodec<string> _cleEditeurInsideCodec = FieldCodec.ForClassWrapper<string>(82);
        private static readonly FieldCodec<string> _nomEditeurInsideCodec = FieldCodec.ForClassWrapper<string>(90);
        private static readonly FieldCodec<string> _erreurLicenceCodec = FieldCodec.ForClassWrapper<string>(106);

        private UnknownFieldSet _unknownFields;

        public const int IdFieldNumber = 1;
        private int _id;
        public const int IdLicenceFieldNumber = 2;
        private string _idLicence;
        public const int DateActivationFieldNumber = 3;
        private Timestamp _dateActivation;
        public const int IsLocatifFieldNumber = 4;
        private bool _isLocatif;
        public const int DateFinLocationFieldNumber = 5;
        private Timestamp _dateFinLocation;
        public const int DateDerniereConnexionOKFieldNumber = 6;
        private Timestamp _dateDerniereConnexionOK;
        public const int DateDebutOfflineFieldNumber = 7;
        private Timestamp _dateDebutOffline;
        public const int TypeFieldNumber = 8;
        private EnumLicenceProto _type;
        public const int InsideFieldNumber = 9;
        private EnumInsideProto _inside;
        public const int CleEditeurInsideFieldNumber = 10;
        private string _cleEditeurInside;
        public const int NomEditeurInsideFieldNumber = 11;
        private string _nomEditeurInside;
        public const int EtatLicenceFieldNumber = 12;
        private EnumErreurLicenceLocativesProto _etatLicence;
        public const int ErreurLicenceFieldNumber = 13;
        private string _erreurLicence;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AuthLicenceDTOProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AuthLicenceDTOProto(AuthLicenceDTOProto other) : this()
        {
            _id = other._id;
            IdLicence = other.IdLicence;
            _dateActivation = other._dateActivation != null ? other._dateActivation.Clone() : null;
            _isLocatif = other._isLocatif;
            _dateFinLocation = other._dateFinLocation != null ? other._dateFinLocation.Clone() : null;
            _dateDerniereConnexionOK = other._dateDerniereConnexionOK != null ? other._dateDerniereConnexionOK.Clone() : null;
            _dateDebutOffline = other._dateDebutOffline != null ? other._dateDebutOffline.Clone() : null;
            _type = other._type;
            _inside = other._inside;
            CleEditeurInside = other.CleEditeurInside;
            NomEditeurInside = other.NomEditeurInside;
            _etatLicence = other._etatLicence;
            ErreurLicence = other.ErreurLicence;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<AuthLicenceDTOProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return SerialReflection.Descriptor.MessageTypes[6]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AuthLicenceDTOProto Clone()
        {
            return new AuthLicenceDTOProto(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string IdLicence
        {
            get { return _idLicence; }
            set { _idLicence = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp DateActivation
        {
            get { return _dateActivation; }
            set { _dateActivation = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsLocatif
        {
            get { return _isLocatif; }
            set { _isLocatif = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp DateFinLocation
        {
            get { return _dateFinLocation; }
            set { _dateFinLocation = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp DateDerniereConnexionOK
        {
            get { return _dateDerniereConnexionOK; }
            set { _dateDerniereConnexionOK = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp DateDebutOffline
        {
            get { return _dateDebutOffline; }
            set { _dateDebutOffline = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EnumLicenceProto Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EnumInsideProto Inside
        {
            get { return _inside; }
            set { _inside = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string CleEditeurInside
        {
            get { return _cleEditeurInside; }
            set { _cleEditeurInside = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string NomEditeurInside
        {
            get { return _nomEditeurInside; }
            set { _nomEditeurInside = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EnumErreurLicenceLocativesProto EtatLicence
        {
            get { return _etatLicence; }
            set { _etatLicence = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErreurLicence
        {
            get { return _erreurLicence; }
            set { _erreurLicence = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as AuthLicenceDTOProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(AuthLicenceDTOProto other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Id != other.Id) return false;
            if (IdLicence != other.IdLicence) return false;
            if (!object.Equals(DateActivation, other.DateActivation)) return false;
            if (IsLocatif != other.IsLocatif) return false;
            if (!object.Equals(DateFinLocation, other.DateFinLocation)) return false;
            if (!object.Equals(DateDerniereConnexionOK, other.DateDerniereConnexionOK)) return false;
            if (!object.Equals(DateDebutOffline, other.DateDebutOffline)) return false;
            if (Type != other.Type) return false;
            if (Inside != other.Inside) return false;
            if (CleEditeurInside != other.CleEditeurInside) return false;
            if (NomEditeurInside != other.NomEditeurInside) return false;
            if (EtatLicence != other.EtatLicence) return false;
            if (ErreurLicence != other.ErreurLicence) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Id != 0) hash ^= Id.GetHashCode();
            if (_idLicence != null) hash ^= IdLicence.GetHashCode();
            if (_dateActivation != null) hash ^= DateActivation.GetHashCode();
            if (IsLocatif) hash ^= IsLocatif.GetHashCode();
            if (_dateFinLocation != null) hash ^= DateFinLocation.GetHashCode();
            if (_dateDerniereConnexionOK != null) hash ^= DateDerniereConnexionOK.GetHashCode();
            if (_dateDebutOffline != null) hash ^= DateDebutOffline.GetHashCode();
            if (Type != default(EnumLicenceProto)) hash ^= Type.GetHashCode();
            if (Inside != default(EnumInsideProto)) hash ^= Inside.GetHashCode();
            if (_cleEditeurInside != null) hash ^= CleEditeurInside.GetHashCode();
            if (_nomEditeurInside != null) hash ^= NomEditeurInside.GetHashCode();
            if (EtatLicence != default(EnumErreurLicenceLocativesProto)) hash ^= EtatLicence.GetHashCode();
            if (_erreurLicence != null) hash ^= ErreurLicence.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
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
            if (Id != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(Id);
            }
            if (_idLicence != null)
            {
                _idLicenceCodec.WriteTagAndValue(ref output, IdLicence);
            }
            if (_dateActivation != null)
            {
                output.WriteRawTag(26);
                output.WriteMessage(DateActivation);
            }
            if (IsLocatif)
            {
                output.WriteRawTag(32);
                output.WriteBool(IsLocatif);
            }
            if (_dateFinLocation != null)
            {
                output.WriteRawTag(42);
                output.WriteMessage(DateFinLocation);
            }
            if (_dateDerniereConnexionOK != null)
            {
                output.WriteRawTag(50);
                output.WriteMessage(DateDerniereConnexionOK);
            }
            if (_dateDebutOffline != null)
            {
                output.WriteRawTag(58);
                output.WriteMessage(DateDebutOffline);
            }
            if (Type != default(EnumLicenceProto))
            {
                output.WriteRawTag(64);
                output.WriteEnum((int)Type);
            }
            if (Inside != default(EnumInsideProto))
            {
                output.WriteRawTag(72);
                output.WriteEnum((int)Inside);
            }
            if (_cleEditeurInside != null)
            {
                _cleEditeurInsideCodec.WriteTagAndValue(ref output, CleEditeurInside);
            }
            if (_nomEditeurInside != null)
            {
                _nomEditeurInsideCodec.WriteTagAndValue(ref output, NomEditeurInside);
            }
            if (EtatLicence != default(EnumErreurLicenceLocativesProto))
            {
                output.WriteRawTag(96);
                output.WriteEnum((int)EtatLicence);
            }
            if (_erreurLicence != null)
            {
                _erreurLicenceCodec.WriteTagAndValue(ref output, ErreurLicence);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Id != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Id);
            }
            if (_idLicence != null)
            {
                size += _idLicenceCodec.CalculateSizeWithTag(IdLicence);
            }
            if (_dateActivation != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(DateActivation);
            }
            if (IsLocatif)
            {
                size += 2;
            }
            if (_dateFinLocation != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(DateFinLocation);
            }
            if (_dateDerniereConnexionOK != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(DateDerniereConnexionOK);
            }
            if (_dateDebutOffline != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(DateDebutOffline);
            }
            if (Type != default(EnumLicenceProto))
            {
                size += 1 + CodedOutputStream.ComputeEnumSize((int)Type);
            }
            if (Inside != default(EnumInsideProto))
            {
                size += 1 + CodedOutputStream.ComputeEnumSize((int)Inside);
            }
            if (_cleEditeurInside != null)
            {
                size += _cleEditeurInsideCodec.CalculateSizeWithTag(CleEditeurInside);
            }
            if (_nomEditeurInside != null)
            {
                size += _nomEditeurInsideCodec.CalculateSizeWithTag(NomEditeurInside);
            }
            if (EtatLicence != default(EnumErreurLicenceLocativesProto))
            {
                size += 1 + CodedOutputStream.ComputeEnumSize((int)EtatLicence);
            }
            if (_erreurLicence != null)
            {
                size += _erreurLicenceCodec.CalculateSizeWithTag(ErreurLicence);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(AuthLicenceDTOProto other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Id != 0)
            {
                Id = other.Id;
            }
            if (other._idLicence != null)
            {
                if (_idLicence == null || other.IdLicence != "")
                {
                    IdLicence = other.IdLicence;
                }
            }
            if (other._dateActivation != null)
            {
                if (_dateActivation == null)
                {
                    DateActivation = new Timestamp();
                }
                DateActivation.MergeFrom(other.DateActivation);
            }
            if (other.IsLocatif)
            {
                IsLocatif = other.IsLocatif;
            }
            if (other._dateFinLocation != null)
            {
                if (_dateFinLocation == null)
                {
                    DateFinLocation = new Timestamp();
                }
                DateFinLocation.MergeFrom(other.DateFinLocation);
            }
            if (other._dateDerniereConnexionOK != null)
            {
                if (_dateDerniereConnexionOK == null)
                {
                    DateDerniereConnexionOK = new Timestamp();
                }
                DateDerniereConnexionOK.MergeFrom(other.DateDerniereConnexionOK);
            }
            if (other._dateDebutOffline != null)
            {
                if (_dateDebutOffline == null)
                {
                    DateDebutOffline = new Timestamp();
                }
                DateDebutOffline.MergeFrom(other.DateDebutOffline);
            }
            if (other.Type != default(EnumLicenceProto))
            {
                Type = other.Type;
            }
            if (other.Inside != default(EnumInsideProto))
            {
                Inside = other.Inside;
            }
            if (other._cleEditeurInside != null)
            {
                if (_cleEditeurInside == null || other.CleEditeurInside != "")
                {
                    CleEditeurInside = other.CleEditeurInside;
                }
            }
            if (other._nomEditeurInside != null)
            {
                if (_nomEditeurInside == null || other.NomEditeurInside != "")
                {
                    NomEditeurInside = other.NomEditeurInside;
                }
            }
            if (other.EtatLicence != default(EnumErreurLicenceLocativesProto))
            {
                EtatLicence = other.EtatLicence;
            }
            if (other._erreurLicence != null)
            {
                if (_erreurLicence == null || other.ErreurLicence != "")
                {
                    ErreurLicence = other.ErreurLicence;
                }
            }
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
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        Id = input.ReadInt32();
                        break;
                    case 18:
                    {
                        string value = _idLicenceCodec.Read(ref input);
                        if (_idLicence == null || value != "")
                        {
                            IdLicence = value;
                        }
                        break;
                    }
                    case 26:
                        if (_dateActivation == null)
                        {
                            DateActivation = new Timestamp();
                        }
                        input.ReadMessage(DateActivation);
                        break;
                    case 32:
                        IsLocatif = input.ReadBool();
                        break;
                    case 42:
                        if (_dateFinLocation == null)
                        {
                            DateFinLocation = new Timestamp();
                        }
                        input.ReadMessage(DateFinLocation);
                        break;
                    case 50:
                        if (_dateDerniereConnexionOK == null)
                        {
                            DateDerniereConnexionOK = new Timestamp();
                        }
                        input.ReadMessage(DateDerniereConnexionOK);
                        break;
                    case 58:
                        if (_dateDebutOffline == null)
                        {
                            DateDebutOffline = new Timestamp();
                        }
                        input.ReadMessage(DateDebutOffline);
                        break;
                    case 64:
                        Type = (EnumLicenceProto)input.ReadEnum();
                        break;
                    case 72:
                        Inside = (EnumInsideProto)input.ReadEnum();
                        break;
                    case 82:
                    {
                        string value = _cleEditeurInsideCodec.Read(ref input);
                        if (_cleEditeurInside == null || value != "")
                        {
                            CleEditeurInside = value;
                        }
                        break;
                    }
                    case 90:
                    {
                        string value = _nomEditeurInsideCodec.Read(ref input);
                        if (_nomEditeurInside == null || value != "")
                        {
                            NomEditeurInside = value;
                        }
                        break;
                    }
                    case 96:
                        EtatLicence = (EnumErreurLicenceLocativesProto)input.ReadEnum();
                        break;
                    case 106:
                    {
                        string value = _erreurLicenceCodec.Read(ref input);
                        if (_erreurLicence == null || value != "")
                        {
                            ErreurLicence = value;
                        }
                        break;
                    }
                }
            }
        }
    }
}
