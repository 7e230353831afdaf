using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core;
using System;

namespace TelbeZa.RPC
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class CategorieUserDTOProto : IMessage<CategorieUserDTOProto>, IMessage, IEquatable<CategorieUserDTOProto>, IDeepCloneable<CategorieUserDTOProto>, IBufferMessage
    {
        private UnknownFieldSet _unknownFields;

        public const int IsEnabledFieldNumber = 1;
        private bool isEnabled_;

        public const int TypeFieldNumber = 2;
        private EnumLicenceProto type_;

        public const int IsRentFieldNumber = 3;
        private bool isRent_;

        public const int InsideFieldNumber = 4;
        private EnumInsideProto inside_;

        public const int CleEditeurInsideFieldNumber = 5;
        private string cleEditeurInside_;

        public const int NomEditeurInsideFieldNumber = 6;
        private string nomEditeurInside_;

        private static readonly MessageParser<CategorieUserDTOProto> _parser = new MessageParser<CategorieUserDTOProto>(() => new CategorieUserDTOProto());
        private static readonly FieldCodec<string> _single_cleEditeurInside_codec = FieldCodec.ForClassWrapper<string>(42);
        private static readonly FieldCodec<string> _single_nomEditeurInside_codec = FieldCodec.ForClassWrapper<string>(50);

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CategorieUserDTOProto()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CategorieUserDTOProto(CategorieUserDTOProto other) : this()
        {
            isEnabled_ = other.isEnabled_;
            type_ = other.type_;
            isRent_ = other.isRent_;
            inside_ = other.inside_;
            CleEditeurInside = other.CleEditeurInside;
            NomEditeurInside = other.NomEditeurInside;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<CategorieUserDTOProto> Parser
        {
            get { return _parser; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return SerialReflection.Descriptor.MessageTypes[14]; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CategorieUserDTOProto Clone()
        {
            return new CategorieUserDTOProto(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsEnabled
        {
            get { return isEnabled_; }
            set { isEnabled_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public EnumLicenceProto Type
        {
            get { return type_; }
            set { type_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsRent
        {
            get { return isRent_; }
            set { isRent_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public EnumInsideProto Inside
        {
            get { return inside_; }
            set { inside_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string CleEditeurInside
        {
            get { return cleEditeurInside_; }
            set { cleEditeurInside_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string NomEditeurInside
        {
            get { return nomEditeurInside_; }
            set { nomEditeurInside_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CategorieUserDTOProto);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CategorieUserDTOProto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (IsEnabled != other.IsEnabled) return false;
            if (Type != other.Type) return false;
            if (IsRent != other.IsRent) return false;
            if (Inside != other.Inside) return false;
            if (CleEditeurInside != other.CleEditeurInside) return false;
            if (NomEditeurInside != other.NomEditeurInside) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (IsEnabled) hash ^= IsEnabled.GetHashCode();
            if (Type != default(EnumLicenceProto)) hash ^= Type.GetHashCode();
            if (IsRent) hash ^= IsRent.GetHashCode();
            if (Inside != default(EnumInsideProto)) hash ^= Inside.GetHashCode();
            if (cleEditeurInside_ != null) hash ^= CleEditeurInside.GetHashCode();
            if (nomEditeurInside_ != null) hash ^= NomEditeurInside.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (IsEnabled)
            {
                output.WriteRawTag(8);
                output.WriteBool(IsEnabled);
            }
            if (Type != default(EnumLicenceProto))
            {
                output.WriteRawTag(16);
                output.WriteEnum((int)Type);
            }
            if (IsRent)
            {
                output.WriteRawTag(24);
                output.WriteBool(IsRent);
            }
            if (Inside != default(EnumInsideProto))
            {
                output.WriteRawTag(32);
                output.WriteEnum((int)Inside);
            }
            if (cleEditeurInside_ != null)
            {
                _single_cleEditeurInside_codec.WriteTagAndValue(ref output, CleEditeurInside);
            }
            if (nomEditeurInside_ != null)
            {
                _single_nomEditeurInside_codec.WriteTagAndValue(ref output, NomEditeurInside);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (IsEnabled)
            {
                size += 1 + 1;
            }
            if (Type != default(EnumLicenceProto))
            {
                size += 1 + CodedOutputStream.ComputeEnumSize((int)Type);
            }
            if (IsRent)
            {
                size += 1 + 1;
            }
            if (Inside != default(EnumInsideProto))
            {
                size += 1 + CodedOutputStream.ComputeEnumSize((int)Inside);
            }
            if (cleEditeurInside_ != null)
            {
                size += _single_cleEditeurInside_codec.CalculateSizeWithTag(CleEditeurInside);
            }
            if (nomEditeurInside_ != null)
            {
                size += _single_nomEditeurInside_codec.CalculateSizeWithTag(NomEditeurInside);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CategorieUserDTOProto other)
        {
            if (other == null)
            {
                return;
            }
            if (other.IsEnabled)
            {
                IsEnabled = other.IsEnabled;
            }
            if (other.Type != default(EnumLicenceProto))
            {
                Type = other.Type;
            }
            if (other.IsRent)
            {
                IsRent = other.IsRent;
            }
            if (other.Inside != default(EnumInsideProto))
            {
                Inside = other.Inside;
            }
            if (other.cleEditeurInside_ != null)
            {
                if (cleEditeurInside_ == null || other.CleEditeurInside != "")
                {
                    CleEditeurInside = other.CleEditeurInside;
                }
            }
            if (other.nomEditeurInside_ != null)
            {
                if (nomEditeurInside_ == null || other.NomEditeurInside != "")
                {
                    NomEditeurInside = other.NomEditeurInside;
                }
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
                        {
                            IsEnabled = input.ReadBool();
                            break;
                        }
                    case 16:
                        {
                            Type = (EnumLicenceProto)input.ReadEnum();
                            break;
                        }
                    case 24:
                        {
                            IsRent = input.ReadBool();
                            break;
                        }
                    case 32:
                        {
                            Inside = (EnumInsideProto)input.ReadEnum();
                            break;
                        }
                    case 42:
                        {
                            string value = _single_cleEditeurInside_codec.Read(ref input);
                            if (cleEditeurInside_ == null || value != "")
                            {
                                CleEditeurInside = value;
                            }
                            break;
                        }
                    case 50:
                        {
                            string value = _single_nomEditeurInside_codec.Read(ref input);
                            if (nomEditeurInside_ == null || value != "")
                            {
                                NomEditeurInside = value;
                            }
                            break;
                        }
                }
            }
        }
    }
}
