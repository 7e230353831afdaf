using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RetourListeCategorieDTOProto : IMessage<RetourListeCategorieDTOProto>, IMessage, IEquatable<RetourListeCategorieDTOProto>, IDeepCloneable<RetourListeCategorieDTOProto>, IBufferMessage
    {
        private static readonly MessageParser<RetourListeCategorieDTOProto> _parser = new MessageParser<RetourListeCategorieDTOProto>(() => new RetourListeCategorieDTOProto());

        private UnknownFieldSet _unknownFields;

        public const int ErreurFieldNumber = 1;
        public const int CategoriesFieldNumber = 2;

        private object retour_;
        private RetourOneofCase retourCase_ = RetourOneofCase.None;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RetourListeCategorieDTOProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return SerialReflection.Descriptor.MessageTypes[23]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListeCategorieDTOProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListeCategorieDTOProto(RetourListeCategorieDTOProto other) : this()
        {
            switch (other.RetourCase)
            {
                case RetourOneofCase.Erreur:
                    Erreur = other.Erreur.Clone();
                    break;
                case RetourOneofCase.Categories:
                    Categories = other.Categories.Clone();
                    break;
            }
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RetourListeCategorieDTOProto Clone()
        {
            return new RetourListeCategorieDTOProto(this);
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
        public ListeCategorieDTOProto Categories
        {
            get { return retourCase_ == RetourOneofCase.Categories ? (ListeCategorieDTOProto)retour_ : null; }
            set
            {
                retour_ = value;
                retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Categories;
            }
        }

        public enum RetourOneofCase
        {
            None = 0,
            Erreur = 1,
            Categories = 2,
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
            return Equals(other as RetourListeCategorieDTOProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RetourListeCategorieDTOProto other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!object.Equals(Erreur, other.Erreur))
                return false;
            if (!object.Equals(Categories, other.Categories))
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
            if (retourCase_ == RetourOneofCase.Categories)
                hash ^= Categories.GetHashCode();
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
            if (retourCase_ == RetourOneofCase.Categories)
            {
                output.WriteRawTag(18);
                output.WriteMessage(Categories);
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
            if (retourCase_ == RetourOneofCase.Categories)
                size += 1 + CodedOutputStream.ComputeMessageSize(Categories);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RetourListeCategorieDTOProto other)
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
                case RetourOneofCase.Categories:
                    if (Categories == null)
                        Categories = new ListeCategorieDTOProto();
                    Categories.MergeFrom(other.Categories);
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
                        ListeCategorieDTOProto subBuilder = new ListeCategorieDTOProto();
                        if (retourCase_ == RetourOneofCase.Categories)
                            subBuilder.MergeFrom(Categories);
                        input.ReadMessage(subBuilder);
                        Categories = subBuilder;
                        break;
                    }
                }
            }
        }
    }
}
