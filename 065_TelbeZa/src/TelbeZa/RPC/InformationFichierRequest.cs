/*
 * Holds a three-field protobuf request and converts it to and from the wire format: a folder name,
 * an optional file name and a location enum. WriteTo and MergeFrom(CodedInputStream) hand off to
 * the Google.Protobuf stream, which calls back into InternalWriteTo and InternalMergeFrom.
 * CalculateSize must agree byte for byte with what InternalWriteTo emits. The folder and the enum
 * follow proto3 defaults, so an empty string or zero is simply not written. The file name is a
 * nullable wrapper: null means absent, and an empty string is still sent.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC;

[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class InformationFichierRequest : IMessage<InformationFichierRequest>, IMessage, IEquatable<InformationFichierRequest>, IDeepCloneable<InformationFichierRequest>, IBufferMessage
{
	/// <summary>
	/// Fields read from the wire that match no known tag; they are re-emitted on write and counted
	/// in equality and hashing.
	/// </summary>
	private Google.Protobuf.UnknownFieldSet _unknownFields;

	public const int NomDossierFieldNumber = 1;

	/// <summary>
	/// Starts as empty rather than null because the setter refuses null, and GetHashCode,
	/// InternalWriteTo and CalculateSize read its Length without a null check.
	/// </summary>
	private string nomDossier_ = "";

	public const int NomFichierFieldNumber = 2;

	/// <summary>
	/// Null means the wrapper field is absent; the parameterless constructor leaves it null.
	/// </summary>
	private string nomFichier_;

	public const int EmplacementFieldNumber = 3;

	private EnumEmplacementFichierProto emplacement_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InformationFichierRequest()
	{
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InformationFichierRequest(InformationFichierRequest other)
		: this()
	{
		// Strings are immutable, so sharing the references gives an independent copy; only the
		// unknown fields need an explicit clone.
		nomDossier_ = other.nomDossier_;
		NomFichier = other.NomFichier;
		emplacement_ = other.emplacement_;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	private static readonly MessageParser<InformationFichierRequest> _parser = new MessageParser<InformationFichierRequest>(() => new InformationFichierRequest());

	/// <summary>
	/// Codec for the wrapped file name; 18 is field 2 with the length-delimited wire type ((2
	/// &lt;&lt; 3) | 2).
	/// </summary>
	private static readonly FieldCodec<string> _single_nomFichier_codec = FieldCodec.ForClassWrapper<string>(18u);

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static MessageParser<InformationFichierRequest> Parser
	{
		get
		{
			return _parser;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor
	{
		get
		{
			// Index 2 selects this message among the message types of the StreamingReflection file
			// descriptor, so it depends on the declaration order there.
			return StreamingReflection.Descriptor.MessageTypes[2];
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor
	{
		get
		{
			return Descriptor;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InformationFichierRequest Clone()
	{
		return new InformationFichierRequest(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string NomDossier
	{
		get
		{
			return nomDossier_;
		}
		set
		{
			// Null throws here, which keeps the non-null rule that size, write and hash code rely
			// on.
			nomDossier_ = ProtoPreconditions.CheckNotNull(value, "value");
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string NomFichier
	{
		get
		{
			return nomFichier_;
		}
		set
		{
			// Null is accepted and makes the field absent, so it is no longer written.
			nomFichier_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public EnumEmplacementFichierProto Emplacement
	{
		get
		{
			return emplacement_;
		}
		set
		{
			emplacement_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as InformationFichierRequest);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool Equals(InformationFichierRequest other)
	{
		if ((object)other == null)
		{
			return false;
		}
		if ((object)other == this)
		{
			return true;
		}
		if (NomDossier != other.NomDossier)
		{
			return false;
		}
		if (NomFichier != other.NomFichier)
		{
			return false;
		}
		if (Emplacement != other.Emplacement)
		{
			return false;
		}
		// Fields are compared by string and enum value; two messages differing only in unknown
		// fields are still unequal.
		return object.Equals(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		// Each non-default field is XORed into a seed of 1, so an all-default message hashes to 1
		// while a present-but-empty file name still contributes.
		int num = 1;
		if (NomDossier.Length != 0)
		{
			num ^= NomDossier.GetHashCode();
		}
		if (nomFichier_ != null)
		{
			num ^= NomFichier.GetHashCode();
		}
		if (Emplacement != 0)
		{
			num ^= Emplacement.GetHashCode();
		}
		if (_unknownFields != null)
		{
			num ^= ((object)_unknownFields).GetHashCode();
		}
		return num;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override string ToString()
	{
		return JsonFormatter.ToDiagnosticString(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void WriteTo(CodedOutputStream output)
	{
		output.WriteRawMessage(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void IBufferMessage.InternalWriteTo(ref WriteContext output)
	{
		if (NomDossier.Length != 0)
		{
			// Tag 10 is field 1 with the length-delimited wire type ((1 << 3) | 2), followed by
			// the length-prefixed UTF-8 string.
			output.WriteRawTag(10);
			output.WriteString(NomDossier);
		}
		if (nomFichier_ != null)
		{
			_single_nomFichier_codec.WriteTagAndValue(ref output, NomFichier);
		}
		if (Emplacement != 0)
		{
			// Tag 24 is field 3 with the varint wire type ((3 << 3) | 0); the enum value follows
			// as a varint.
			output.WriteRawTag(24);
			output.WriteEnum((int)Emplacement);
		}
		if (_unknownFields != null)
		{
			_unknownFields.WriteTo(ref output);
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		int num = 0;
		if (NomDossier.Length != 0)
		{
			// One tag byte plus the length prefix and UTF-8 bytes; for "docs" that is 1 + 1 + 4 =
			// 6.
			num += 1 + CodedOutputStream.ComputeStringSize(NomDossier);
		}
		if (nomFichier_ != null)
		{
			num += _single_nomFichier_codec.CalculateSizeWithTag(NomFichier);
		}
		if (Emplacement != 0)
		{
			// Same one-byte tag; an enum value below 128 adds one varint byte, giving 2.
			num += 1 + CodedOutputStream.ComputeEnumSize((int)Emplacement);
		}
		if (_unknownFields != null)
		{
			num += _unknownFields.CalculateSize();
		}
		return num;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(InformationFichierRequest other)
	{
		if (other == null)
		{
			return;
		}
		// Only non-default values overwrite, so merging an empty folder or a zero location keeps
		// the current ones.
		if (other.NomDossier.Length != 0)
		{
			NomDossier = other.NomDossier;
		}
		// A present file name in other replaces ours unless it is empty and we already hold one:
		// ours "a.txt" with other "" leaves "a.txt", while ours null with other "" gives "".
		if (other.nomFichier_ != null && (nomFichier_ == null || other.NomFichier != ""))
		{
			NomFichier = other.NomFichier;
		}
		if (other.Emplacement != 0)
		{
			Emplacement = other.Emplacement;
		}
		_unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(CodedInputStream input)
	{
		input.ReadRawMessage(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void IBufferMessage.InternalMergeFrom(ref ParseContext input)
	{
		uint num;
		// ReadTag returns 0 at the end of input, which ends the loop.
		while ((num = input.ReadTag()) != 0)
		{
			// Wire type 4 marks the end of a group, so parsing stops here and the enclosing reader
			// continues.
			if ((num & 7) == 4)
			{
				break;
			}
			switch (num)
			{
			default:
				// Unrecognised tags, including known field numbers sent with another wire type,
				// are kept as unknown fields rather than dropped.
				_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
				break;
			case 10u:
				NomDossier = input.ReadString();
				break;
			case 18u:
			{
				string text = _single_nomFichier_codec.Read(ref input);
				// Same rule as MergeFrom: a later empty value does not replace a name already
				// parsed.
				if (nomFichier_ == null || text != "")
				{
					NomFichier = text;
				}
				break;
			}
			case 24u:
				// The raw integer is cast without a range check, so numbers outside the enum's
				// declared members are kept as they are.
				Emplacement = (EnumEmplacementFichierProto)input.ReadEnum();
				break;
			}
		}
	}
}
