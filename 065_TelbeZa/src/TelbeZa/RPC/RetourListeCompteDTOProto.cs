using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RetourListeCompteDTOProto : IMessage<RetourListeCompteDTOProto>, IMessage, IEquatable<RetourListeCompteDTOProto>, IDeepCloneable<RetourListeCompteDTOProto>, IBufferMessage
    {
        private static readonly MessageParser<RetourListeCompteDTOProto> _parser = new MessageParser<RetourListeCompteDTOProto>(() => new RetourListeCompteDTOProto());

        private UnknownFieldSet _unknownFields;

        public const int ErreurFieldNumber = 1;
        public const int ComptesFieldNumber = 2;

        private object retour_;
        private RetourOneofCase retourCase_ = RetourOneofCase.None;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RetourListeCompteDTOProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return SerialReflection.Descriptor.MessageTypes[26]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListeCompteDTOProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListeCompteDTOProto(RetourListeCompteDTOProto other) : this()
        {
            switch (other.RetourCase)
            {
                case RetourOneofCase.Erreur:
                    Erreur = other.Erreur.Clone();
                    break;
                case RetourOneofCase.Comptes:
                    Comptes = other.Comptes.Clone();
                    break;
            }
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListeCompteDTOProto Clone()
        {
            return new RetourListeCompteDTOProto(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourAvecErreurProto Erreur
        {
            get { return retourCase_ == RetourOneofCase.Erreur ? (RetourAvecErreurProto)retour_ : null; }
            set
            {
                retour_ = value;
                retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Erreur;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListeCompteDTOProto Comptes
        {
            get { return retourCase_ == RetourOneofCase.Comptes ? (ListeCompteDTOProto)retour_ : null; }
            set
            {
                retour_ = value;
                retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Comptes;
            }
        }

        public enum RetourOneofCase
        {
            None = 0,
            Erreur = 1,
            Comptes = 2,
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourOneofCase RetourCase
        {
            get { return retourCase_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearRetour()
        {
            retourCase_ = RetourOneofCase.None;
            retour_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as RetourListeCompteDTOProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RetourListeCompteDTOProto other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!object.Equals(Erreur, other.Erreur))
                return false;
            if (!object.Equals(Comptes, other.Comptes))
                return false;
            if (RetourCase != other.RetourCase)
                return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (retourCase_ == RetourOneofCase.Erreur)
                hash ^= Erreur.GetHashCode();
            if (retourCase_ == RetourOneofCase.Comptes)
                hash ^= Comptes.GetHashCode();
            hash ^= (int)retourCase_;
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
            if (retourCase_ == RetourOneofCase.Erreur)
            {
                output.WriteRawTag(10);
                output.WriteMessage(Erreur);
            }
            if (retourCase_ == RetourOneofCase.Comptes)
            {
                output.WriteRawTag(18);
                output.WriteMessage(Comptes);
            }
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (retourCase_ == RetourOneofCase.Erreur)
                size += 1 + CodedOutputStream.ComputeMessageSize(Erreur);
            if (retourCase_ == RetourOneofCase.Comptes)
                size += 1 + CodedOutputStream.ComputeMessageSize(Comptes);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RetourListeCompteDTOProto other)
        {
            if (other == null)
                return;
            switch (other.RetourCase)
            {
                case RetourOneofCase.Erreur:
                    if (Erreur == null)
                        Erreur = new RetourAvecErreurProto();
                    Erreur.MergeFrom(other.Erreur);
                    break;
                case RetourOneofCase.Comptes:
                    if (Comptes == null)
                        Comptes = new ListeCompteDTOProto();
                    Comptes.MergeFrom(other.Comptes);
                    break;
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
                    return;
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        RetourAvecErreurProto subBuilder = new RetourAvecErreurProto();
                        if (retourCase_ == RetourOneofCase.Erreur)
                            subBuilder.MergeFrom(Erreur);
                        input.ReadMessage(subBuilder);
                        Erreur = subBuilder;
                        break;
                    }
                    case 18:
                    {
                        ListeCompteDTOProto subBuilder = new ListeCompteDTOProto();
                        if (retourCase_ == RetourOneofCase.Comptes)
                            subBuilder.MergeFrom(Comptes);
                        input.ReadMessage(subBuilder);
                        Comptes = subBuilder;
                        break;
                    }
                }
            }
        }
    }
}
