using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RetourListZoneProto : IMessage<RetourListZoneProto>, IMessage, IEquatable<RetourListZoneProto>, IDeepCloneable<RetourListZoneProto>, IBufferMessage
    {
        private static readonly MessageParser<RetourListZoneProto> _parser = new MessageParser<RetourListZoneProto>(() => new RetourListZoneProto());

        private UnknownFieldSet _unknownFields;

        public const int ValeurFieldNumber = 1;
        public const int ErreurFieldNumber = 2;

        private object retour_;
        private RetourOneofCase retourCase_ = RetourOneofCase.None;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RetourListZoneProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return RequeteurExcelReflection.Descriptor.MessageTypes[5]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListZoneProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListZoneProto(RetourListZoneProto other) : this()
        {
            switch (other.RetourCase)
            {
                case RetourOneofCase.Valeur:
                    Valeur = other.Valeur.Clone();
                    break;
                case RetourOneofCase.Erreur:
                    Erreur = other.Erreur.Clone();
                    break;
            }
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListZoneProto Clone()
        {
            return new RetourListZoneProto(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListZoneProto Valeur
        {
            get { return retourCase_ == RetourOneofCase.Valeur ? (ListZoneProto)retour_ : null; }
            set
            {
                retour_ = value;
                retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Valeur;
            }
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

        public enum RetourOneofCase
        {
            None = 0,
            Valeur = 1,
            Erreur = 2,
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
            return Equals(other as RetourListZoneProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RetourListZoneProto other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!object.Equals(Valeur, other.Valeur))
                return false;
            if (!object.Equals(Erreur, other.Erreur))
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
            if (retourCase_ == RetourOneofCase.Valeur)
                hash ^= Valeur.GetHashCode();
            if (retourCase_ == RetourOneofCase.Erreur)
                hash ^= Erreur.GetHashCode();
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
            if (retourCase_ == RetourOneofCase.Valeur)
            {
                output.WriteRawTag(10);
                output.WriteMessage(Valeur);
            }
            if (retourCase_ == RetourOneofCase.Erreur)
            {
                output.WriteRawTag(18);
                output.WriteMessage(Erreur);
            }
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (retourCase_ == RetourOneofCase.Valeur)
                size += 1 + CodedOutputStream.ComputeMessageSize(Valeur);
            if (retourCase_ == RetourOneofCase.Erreur)
                size += 1 + CodedOutputStream.ComputeMessageSize(Erreur);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RetourListZoneProto other)
        {
            if (other == null)
                return;
            switch (other.RetourCase)
            {
                case RetourOneofCase.Valeur:
                    if (Valeur == null)
                        Valeur = new ListZoneProto();
                    Valeur.MergeFrom(other.Valeur);
                    break;
                case RetourOneofCase.Erreur:
                    if (Erreur == null)
                        Erreur = new RetourAvecErreurProto();
                    Erreur.MergeFrom(other.Erreur);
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
                        ListZoneProto subBuilder = new ListZoneProto();
                        if (retourCase_ == RetourOneofCase.Valeur)
                            subBuilder.MergeFrom(Valeur);
                        input.ReadMessage(subBuilder);
                        Valeur = subBuilder;
                        break;
                    }
                    case 18:
                    {
                        RetourAvecErreurProto subBuilder = new RetourAvecErreurProto();
                        if (retourCase_ == RetourOneofCase.Erreur)
                            subBuilder.MergeFrom(Erreur);
                        input.ReadMessage(subBuilder);
                        Erreur = subBuilder;
                        break;
                    }
                }
            }
        }
    }
}
