/*
 * Holds a protobuf message with three optional string fields and converts it to and from the wire
 * format. Every field uses the nullable string wrapper codec, so null means absent. A present
 * empty string is still written, and it differs from null in equality, hashing and size. WriteTo
 * and MergeFrom(CodedInputStream) defer to the Google.Protobuf stream, which calls back into
 * InternalWriteTo and InternalMergeFrom, and CalculateSize must return exactly the byte count
 * InternalWriteTo writes. Merging and parsing apply one rule to each field: a present value
 * replaces the current one unless it is empty and a value is already held.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace TelbeZa.RPC;

[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class InfosCenterDTOProto : IMessage<InfosCenterDTOProto>, IMessage, IEquatable<InfosCenterDTOProto>, IDeepCloneable<InfosCenterDTOProto>, IBufferMessage
{
	/// <summary>
	/// Fields with unrecognised tags found while parsing; they are written back after the known
	/// fields and included in Equals and GetHashCode.
	/// </summary>
	private Google.Protobuf.UnknownFieldSet _unknownFields;

	public const int AdresseCenterFieldNumber = 1;

	/// <summary>
	/// All three backing strings start null, meaning absent, and their setters accept null.
	/// </summary>
	private string adresseCenter_;

	public const int AdresseApiFieldNumber = 2;

	private string adresseApi_;

	public const int AdresseAuthentificationFieldNumber = 3;

	private string adresseAuthentification_;

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InfosCenterDTOProto()
	{
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public InfosCenterDTOProto(InfosCenterDTOProto other)
		: this()
	{
		// Copying through the properties shares the immutable strings; the unknown-field set is
		// cloned so the copy can change independently.
		AdresseCenter = other.AdresseCenter;
		AdresseApi = other.AdresseApi;
		AdresseAuthentification = other.AdresseAuthentification;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	private static readonly MessageParser<InfosCenterDTOProto> _parser = new MessageParser<InfosCenterDTOProto>(() => new InfosCenterDTOProto());

	/// <summary>
	/// Tags 10, 18 and 26 are fields 1, 2 and 3 with the length-delimited wire type, computed as (n
	/// &lt;&lt; 3) | 2.
	/// </summary>
	private static readonly FieldCodec<string> _single_adresseCenter_codec = FieldCodec.ForClassWrapper<string>(10u);

	private static readonly FieldCodec<string> _single_adresseApi_codec = FieldCodec.ForClassWrapper<string>(18u);

	private static readonly FieldCodec<string> _single_adresseAuthentification_codec = FieldCodec.ForClassWrapper<string>(26u);

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static MessageParser<InfosCenterDTOProto> Parser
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
			// Index 21 picks this message from the message types of the AuthentificationReflection
			// file descriptor, so it depends on the declaration order there.
			return AuthentificationReflection.Descriptor.MessageTypes[21];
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
	public InfosCenterDTOProto Clone()
	{
		return new InfosCenterDTOProto(this);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string AdresseCenter
	{
		get
		{
			return adresseCenter_;
		}
		set
		{
			adresseCenter_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string AdresseApi
	{
		get
		{
			return adresseApi_;
		}
		set
		{
			adresseApi_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string AdresseAuthentification
	{
		get
		{
			return adresseAuthentification_;
		}
		set
		{
			adresseAuthentification_ = value;
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as InfosCenterDTOProto);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool Equals(InfosCenterDTOProto other)
	{
		if ((object)other == null)
		{
			return false;
		}
		if ((object)other == this)
		{
			return true;
		}
		// Strings are compared by value and null differs from "", so an absent field and an empty
		// one make two messages unequal.
		if (AdresseCenter != other.AdresseCenter)
		{
			return false;
		}
		if (AdresseApi != other.AdresseApi)
		{
			return false;
		}
		if (AdresseAuthentification != other.AdresseAuthentification)
		{
			return false;
		}
		return object.Equals(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		// Starts at 1 and XORs in the hash of each present field; null fields are skipped while ""
		// contributes, matching the null/empty split in Equals.
		int num = 1;
		if (adresseCenter_ != null)
		{
			num ^= AdresseCenter.GetHashCode();
		}
		if (adresseApi_ != null)
		{
			num ^= AdresseApi.GetHashCode();
		}
		if (adresseAuthentification_ != null)
		{
			num ^= AdresseAuthentification.GetHashCode();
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
		// Each present value is written as a wrapper message under its own tag, even when it is
		// "", so a reader can tell empty from absent.
		if (adresseCenter_ != null)
		{
			_single_adresseCenter_codec.WriteTagAndValue(ref output, AdresseCenter);
		}
		if (adresseApi_ != null)
		{
			_single_adresseApi_codec.WriteTagAndValue(ref output, AdresseApi);
		}
		if (adresseAuthentification_ != null)
		{
			_single_adresseAuthentification_codec.WriteTagAndValue(ref output, AdresseAuthentification);
		}
		if (_unknownFields != null)
		{
			// Unknown fields go last, after the known fields in field-number order.
			_unknownFields.WriteTo(ref output);
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		int num = 0;
		if (adresseCenter_ != null)
		{
			// The codec size covers the tag, the length prefix and the wrapper's contents; for ""
			// that is just the tag byte and a zero length, 2 bytes.
			num += _single_adresseCenter_codec.CalculateSizeWithTag(AdresseCenter);
		}
		if (adresseApi_ != null)
		{
			num += _single_adresseApi_codec.CalculateSizeWithTag(AdresseApi);
		}
		if (adresseAuthentification_ != null)
		{
			num += _single_adresseAuthentification_codec.CalculateSizeWithTag(AdresseAuthentification);
		}
		if (_unknownFields != null)
		{
			num += _unknownFields.CalculateSize();
		}
		return num;
	}

	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(InfosCenterDTOProto other)
	{
		if (other == null)
		{
			return;
		}
		// For example, ours "x" with other "" leaves "x", ours null with other "" gives "", and
		// other null never changes ours.
		if (other.adresseCenter_ != null && (adresseCenter_ == null || other.AdresseCenter != ""))
		{
			AdresseCenter = other.AdresseCenter;
		}
		if (other.adresseApi_ != null && (adresseApi_ == null || other.AdresseApi != ""))
		{
			AdresseApi = other.AdresseApi;
		}
		if (other.adresseAuthentification_ != null && (adresseAuthentification_ == null || other.AdresseAuthentification != ""))
		{
			AdresseAuthentification = other.AdresseAuthentification;
		}
		// Unknown fields from both messages are combined rather than replaced.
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
		// ReadTag returns zero once the input is exhausted, ending the loop.
		while ((num = input.ReadTag()) != 0)
		{
			// A tag with wire type 4 ends a group; stopping here lets an enclosing parser continue
			// after it.
			if ((num & 7) == 4)
			{
				break;
			}
			switch (num)
			{
			default:
				// Any tag other than the three expected values is stored as an unknown field,
				// including a known field number with another wire type.
				_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
				break;
			case 10u:
			{
				string text = _single_adresseCenter_codec.Read(ref input);
				// An empty value read from the wire is kept only while the field is still absent,
				// so a later empty occurrence does not erase an earlier non-empty one.
				if (adresseCenter_ == null || text != "")
				{
					AdresseCenter = text;
				}
				break;
			}
			case 18u:
			{
				string text = _single_adresseApi_codec.Read(ref input);
				if (adresseApi_ == null || text != "")
				{
					AdresseApi = text;
				}
				break;
			}
			case 26u:
			{
				string text = _single_adresseAuthentification_codec.Read(ref input);
				if (adresseAuthentification_ == null || text != "")
				{
					AdresseAuthentification = text;
				}
				break;
			}
			}
		}
	}
}
