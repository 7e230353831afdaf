/*
 * Holds a two-field protobuf request, an optional file string and a read flag, and converts it to
 * and from the wire format. The string uses the nullable wrapper codec, so null means absent and
 * "" is still sent. The flag follows proto3 defaults and is written only when true. WriteTo and
 * MergeFrom(CodedInputStream) defer to the Google.Protobuf stream, which calls InternalWriteTo and
 * InternalMergeFrom, and CalculateSize must match what InternalWriteTo writes.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC;

[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class InitialiserFichierRequest : IMessage<InitialiserFichierRequest>, IMessage, IEquatable<InitialiserFichierRequest>, IDeepCloneable<InitialiserFichierRequest>, IBufferMessage
{
	private Google.Protobuf.UnknownFieldSet _unknownFields;

	public const int FichierFieldNumber = 1;

	/// <summary>
	/// Null means absent; the setter has no null check.
	/// </summary>
	private string fichier_;

	public const int IsLectureFieldNumber = 2;

	/// <summary>
	/// False is the default; it is never written and never copied by
	/// MergeFrom(InitialiserFichierRequest), so on the wire false and absent look the same.
	/// </summary>
	private bool isLecture_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InitialiserFichierRequest()
	{
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InitialiserFichierRequest(InitialiserFichierRequest other)
		: this()
	{
		// The string is shared because strings are immutable; unknown fields are cloned so the
		// copy is independent.
		Fichier = other.Fichier;
		isLecture_ = other.isLecture_;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	private static readonly MessageParser<InitialiserFichierRequest> _parser = new MessageParser<InitialiserFichierRequest>(() => new InitialiserFichierRequest());

	/// <summary>
	/// Tag 10 is field 1 with the length-delimited wire type ((1 &lt;&lt; 3) | 2).
	/// </summary>
	private static readonly FieldCodec<string> _single_fichier_codec = FieldCodec.ForClassWrapper<string>(10u);

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static MessageParser<InitialiserFichierRequest> Parser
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
			// Index 3 picks this message from the message types of the
			// PersistanceMySystemReflection file descriptor, following their declaration order.
			return PersistanceMySystemReflection.Descriptor.MessageTypes[3];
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
	public InitialiserFichierRequest Clone()
	{
		return new InitialiserFichierRequest(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string Fichier
	{
		get
		{
			return fichier_;
		}
		set
		{
			fichier_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool IsLecture
	{
		get
		{
			return isLecture_;
		}
		set
		{
			isLecture_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as InitialiserFichierRequest);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool Equals(InitialiserFichierRequest other)
	{
		if ((object)other == null)
		{
			return false;
		}
		if ((object)other == this)
		{
			return true;
		}
		// Strings are compared by value, with null and "" counting as different.
		if (Fichier != other.Fichier)
		{
			return false;
		}
		if (IsLecture != other.IsLecture)
		{
			return false;
		}
		return object.Equals(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		// Seeded with 1; only a present file string and a true flag are XORed in.
		int num = 1;
		if (fichier_ != null)
		{
			num ^= Fichier.GetHashCode();
		}
		if (IsLecture)
		{
			num ^= IsLecture.GetHashCode();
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
		if (fichier_ != null)
		{
			_single_fichier_codec.WriteTagAndValue(ref output, Fichier);
		}
		if (IsLecture)
		{
			// Tag 16 is field 2 with the varint wire type ((2 << 3) | 0), followed by the one-byte
			// bool.
			output.WriteRawTag(16);
			output.WriteBool(IsLecture);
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
		if (fichier_ != null)
		{
			num += _single_fichier_codec.CalculateSizeWithTag(Fichier);
		}
		if (IsLecture)
		{
			// One tag byte plus one byte for the true value.
			num += 2;
		}
		if (_unknownFields != null)
		{
			num += _unknownFields.CalculateSize();
		}
		return num;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(InitialiserFichierRequest other)
	{
		if (other == null)
		{
			return;
		}
		// A present file string replaces ours unless it is "" and ours is already set: ours "a"
		// with other "" keeps "a", while ours null with other "" gives "".
		if (other.fichier_ != null && (fichier_ == null || other.Fichier != ""))
		{
			Fichier = other.Fichier;
		}
		// Only true is copied, so merging never resets the flag to false.
		if (other.IsLecture)
		{
			IsLecture = other.IsLecture;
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
		while ((num = input.ReadTag()) != 0)
		{
			// Wire type 4 closes a group, ending this message's fields.
			if ((num & 7) == 4)
			{
				break;
			}
			switch (num)
			{
			default:
				// Unrecognised tags, including known field numbers with an unexpected wire type,
				// are preserved as unknown fields.
				_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
				break;
			case 10u:
			{
				string text = _single_fichier_codec.Read(ref input);
				// An empty value read later does not erase a non-empty one already parsed.
				if (fichier_ == null || text != "")
				{
					Fichier = text;
				}
				break;
			}
			case 16u:
				// Each occurrence of field 2 overwrites the flag, so the last value on the wire
				// wins, false included.
				IsLecture = input.ReadBool();
				break;
			}
		}
	}
}
