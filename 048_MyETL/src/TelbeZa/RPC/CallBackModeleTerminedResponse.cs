/*
 * Defines a protobuf message that carries an integer ETL id, three optional wrapped strings, a
 * progression state and a nested JetonProto, along with the copying, equality, sizing, writing and
 * parsing members the Google.Protobuf runtime calls. The parser factory builds empty instances,
 * and InternalMergeFrom fills them tag by tag. WriteTo and CalculateSize walk the same fields in
 * field-number order and skip any field at its default. For the three strings, null means absent,
 * while an empty string still counts as present and is written. Tags the type does not recognise
 * are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class CallBackModeleTerminedResponse : pb::IMessage<CallBackModeleTerminedResponse>
    , pb::IBufferMessage
{
	/// <summary>
	/// Holds tags this type does not recognise, which InternalMergeFrom's default branch reads; it
	/// stays null until one appears, then is written out and counted in the size.
	/// </summary>
	private pb::UnknownFieldSet _unknownFields;

	#region Fields
	/// <summary>Field number for the "IdETL" field.</summary>
	public const int IdETLFieldNumber = 1;
	private int idETL_;

	/// <summary>Field number for the "ProgramId" field.</summary>
	public const int ProgramIdFieldNumber = 2;
	/// <summary>
	/// Null means the field is absent; because the field is encoded through a string wrapper codec,
	/// an empty string is a distinct present value and is still written.
	/// </summary>
	private string programId_;

	/// <summary>Field number for the "IdModele" field.</summary>
	public const int IdModeleFieldNumber = 3;
	private string idModele_;

	/// <summary>Field number for the "Etat" field.</summary>
	public const int EtatFieldNumber = 4;
	/// <summary>
	/// Creation is treated as the default, so it is neither written, sized nor hashed, and a merge
	/// never copies it over another value.
	/// </summary>
	private global::TelbeZa.RPC.EnumEtatProgressionProto etat_;

	/// <summary>Field number for the "IdProgrammation" field.</summary>
	public const int IdProgrammationFieldNumber = 5;
	private string idProgrammation_;

	/// <summary>Field number for the "Jeton" field.</summary>
	public const int JetonFieldNumber = 6;
	/// <summary>
	/// Nested message where null means absent; merging combines its fields into the existing
	/// instance rather than replacing it.
	/// </summary>
	private global::TelbeZa.RPC.JetonProto jeton_;

	#endregion
	#region Constructors
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallBackModeleTerminedResponse() {
	}
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallBackModeleTerminedResponse(CallBackModeleTerminedResponse other) : this() {
		// Strings are shared as they are, since they are immutable, while the nested Jeton and the
		// unknown fields are cloned, so changing the copy's Jeton leaves the original untouched.
		idETL_ = other.idETL_;
		ProgramId = other.ProgramId;
		IdModele = other.IdModele;
		etat_ = other.etat_;
		IdProgrammation = other.IdProgrammation;
		jeton_ = other.jeton_ != null ? other.jeton_.Clone() : null;
		_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
	}

	#endregion

	#region Static helper methods & fields related to messages/enums.
	/// <summary>
	/// Factory used by Parser: each parse starts from an empty instance and merges the input into
	/// it.
	/// </summary>
	private static readonly pb::MessageParser<CallBackModeleTerminedResponse> _parser = new pb::MessageParser<CallBackModeleTerminedResponse>(() => new CallBackModeleTerminedResponse());
	/// <summary>
	/// Wrapper codec for field 2 with tag 18, which is (2 &lt;&lt; 3) | 2 for a length-delimited
	/// field; the next two follow the same rule, giving 26 for field 3 and 42 for field 5.
	/// </summary>
	private static readonly pb::FieldCodec<string> _single_programId_codec = pb::FieldCodec.ForClassWrapper<string>(18);
	private static readonly pb::FieldCodec<string> _single_idModele_codec = pb::FieldCodec.ForClassWrapper<string>(26);
	private static readonly pb::FieldCodec<string> _single_idProgrammation_codec = pb::FieldCodec.ForClassWrapper<string>(42);

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static pb::MessageParser<CallBackModeleTerminedResponse> Parser { get { return _parser; } }

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public static pbr::MessageDescriptor Descriptor {
		// Looks the descriptor up by position in the generated ETL reflection's message list, so
		// the index has to match this message's place in the schema.
		get { return global::TelbeZa.RPC.ETLReflection.Descriptor.MessageTypes[17]; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	pbr::MessageDescriptor pb::IMessage.Descriptor {
		get { return Descriptor; }
	}
	#endregion

	#region Clone
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public CallBackModeleTerminedResponse Clone() {
		return new CallBackModeleTerminedResponse(this);
	}
	#endregion

	#region Properties
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public int IdETL {
		get { return idETL_; }
		set { idETL_ = value; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string ProgramId {
		get { return programId_; }
		set { programId_ = value; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string IdModele {
		get { return idModele_; }
		set { idModele_ = value; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::TelbeZa.RPC.EnumEtatProgressionProto Etat {
		get { return etat_; }
		set { etat_ = value; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public string IdProgrammation {
		get { return idProgrammation_; }
		set { idProgrammation_ = value; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public global::TelbeZa.RPC.JetonProto Jeton {
		get { return jeton_; }
		set { jeton_ = value; }
	}
	#endregion

	#region Equality
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override bool Equals(object other) {
		return Equals(other as CallBackModeleTerminedResponse);
	}
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public bool Equals(CallBackModeleTerminedResponse other) {
		if (ReferenceEquals(other, null)) {
			return false;
		}
		if (ReferenceEquals(other, this)) {
			return true;
		}
		// Compares every field and then the unknown fields; Jeton goes through object.Equals, so
		// two null Jetons match and two non-null ones are compared by value.
		if (IdETL != other.IdETL) return false;
		if (ProgramId != other.ProgramId) return false;
		if (IdModele != other.IdModele) return false;
		if (Etat != other.Etat) return false;
		if (IdProgrammation != other.IdProgrammation) return false;
		if (!object.Equals(Jeton, other.Jeton)) return false;
		return object.Equals(_unknownFields, other._unknownFields);
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override int GetHashCode() {
		// A field at its default adds nothing, so messages that are equal under Equals get the
		// same hash; for example, an instance with only IdETL 5 hashes to 1 ^ 5, which is 4.
		int hash = 1;
		if (IdETL != 0) hash ^= IdETL.GetHashCode();
		if (programId_ != null) hash ^= ProgramId.GetHashCode();
		if (idModele_ != null) hash ^= IdModele.GetHashCode();
		if (Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.Creation) hash ^= Etat.GetHashCode();
		if (idProgrammation_ != null) hash ^= IdProgrammation.GetHashCode();
		if (jeton_ != null) hash ^= Jeton.GetHashCode();
		if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
		return hash;
	}
	#endregion

	#region ToString
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public override string ToString() {
		return pb::JsonFormatter.ToDiagnosticString(this);
	}
	#endregion

	#region Serialization
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void WriteTo(pb::CodedOutputStream output) {
		// Hands off to the runtime, which calls InternalWriteTo below with a write context.
		output.WriteRawMessage(this);
	}
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
		// Tag 8 is (1 << 3) | 0, a varint for field 1; zero is skipped because it is the default.
		if (IdETL != 0) {
			output.WriteRawTag(8);
			output.WriteInt32(IdETL);
		}
		if (programId_ != null) {
			_single_programId_codec.WriteTagAndValue(ref output, ProgramId);
		}
		if (idModele_ != null) {
			_single_idModele_codec.WriteTagAndValue(ref output, IdModele);
		}
		if (Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.Creation) {
			// Tag 32 is field 4 as a varint; the enum is written as its integer value.
			output.WriteRawTag(32);
			output.WriteEnum((int) Etat);
		}
		if (idProgrammation_ != null) {
			_single_idProgrammation_codec.WriteTagAndValue(ref output, IdProgrammation);
		}
		if (jeton_ != null) {
			// Tag 50 is field 6, length-delimited; WriteMessage puts the nested message's length
			// before its bytes.
			output.WriteRawTag(50);
			output.WriteMessage(Jeton);
		}
		if (_unknownFields != null) {
			_unknownFields.WriteTo(ref output);
		}
	}
	#endregion

	#region Size
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public int CalculateSize() {
		int size = 0;
		if (IdETL != 0) {
			// The 1 counts the single tag byte, since field numbers up to 15 fit in one byte
			// together with the wire type; IdETL 300 needs two varint bytes, so this adds 3, and a
			// negative value needs ten.
			size += 1 + pb::CodedOutputStream.ComputeInt32Size(IdETL);
		}
		if (programId_ != null) {
			size += _single_programId_codec.CalculateSizeWithTag(ProgramId);
		}
		if (idModele_ != null) {
			size += _single_idModele_codec.CalculateSizeWithTag(IdModele);
		}
		if (Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.Creation) {
			size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Etat);
		}
		if (idProgrammation_ != null) {
			size += _single_idProgrammation_codec.CalculateSizeWithTag(IdProgrammation);
		}
		if (jeton_ != null) {
			// ComputeMessageSize includes the length prefix as well as the nested message's own
			// size.
			size += 1 + pb::CodedOutputStream.ComputeMessageSize(Jeton);
		}
		if (_unknownFields != null) {
			size += _unknownFields.CalculateSize();
		}
		return size;
	}
	#endregion

	#region Merge
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(CallBackModeleTerminedResponse other) {
		// A null source leaves this instance unchanged.
		if (other == null) {
			return;
		}
		if (other.IdETL != 0) {
			IdETL = other.IdETL;
		}
		if (other.programId_ != null) {
			// A present incoming value replaces the current one unless it is empty and the current
			// value is already set; merging "" into "abc" keeps "abc", while merging "" into null
			// sets "".
			if (programId_ == null || other.ProgramId != "") {
				ProgramId = other.ProgramId;
			}
		}
		if (other.idModele_ != null) {
			if (idModele_ == null || other.IdModele != "") {
				IdModele = other.IdModele;
			}
		}
		// Only a non-default state overwrites, so a source still at Creation keeps this instance's
		// state.
		if (other.Etat != global::TelbeZa.RPC.EnumEtatProgressionProto.Creation) {
			Etat = other.Etat;
		}
		if (other.idProgrammation_ != null) {
			if (idProgrammation_ == null || other.IdProgrammation != "") {
				IdProgrammation = other.IdProgrammation;
			}
		}
		// A present source Jeton is merged field by field into this side's Jeton, which is first
		// created empty if it is null.
		if (other.jeton_ != null) {
			if (jeton_ == null) {
				Jeton = new global::TelbeZa.RPC.JetonProto();
			}
			Jeton.MergeFrom(other.Jeton);
		}
		// Unknown fields from both sides are combined rather than replaced.
		_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	public void MergeFrom(pb::CodedInputStream input) {
		// The runtime drives InternalMergeFrom from here; reading into an instance that already
		// holds values merges into it rather than resetting it.
		input.ReadRawMessage(this);
	}
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
	void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
		uint tag;
		// ReadTag returns 0 at the end of input, which ends the loop.
		while ((tag = input.ReadTag()) != 0) {
			// The low three bits of a tag are the wire type, and 4 marks the end of a group, so
			// control goes back to the enclosing parse.
			if ((tag & 7) == 4) {
				// Abort on any end group tag.
				return;
			}
			switch(tag) {
				default:
					// Unrecognised tags, including a known field number arriving with a different
					// wire type, are stored rather than dropped, so they survive a round trip.
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 8: {
					IdETL = input.ReadInt32();
					break;
				}
				case 18: {
					string value = _single_programId_codec.Read(ref input);
					// Same rule as MergeFrom: when field 2 appears more than once, a later
					// non-empty value wins, and an empty one is only taken if nothing is set yet.
					if (programId_ == null || value != "") {
						ProgramId = value;
					}
					break;
				}
				case 26: {
					string value = _single_idModele_codec.Read(ref input);
					if (idModele_ == null || value != "") {
						IdModele = value;
					}
					break;
				}
				case 32: {
					// Numeric values that the enum does not name are kept as cast, not rejected.
					Etat = (global::TelbeZa.RPC.EnumEtatProgressionProto) input.ReadEnum();
					break;
				}
				case 42: {
					string value = _single_idProgrammation_codec.Read(ref input);
					if (idProgrammation_ == null || value != "") {
						IdProgrammation = value;
					}
					break;
				}
				case 50: {
					// Repeated occurrences of field 6 merge into the same instance instead of
					// replacing it.
					if (jeton_ == null) {
						Jeton = new global::TelbeZa.RPC.JetonProto();
					}
					input.ReadMessage(Jeton);
					break;
				}
			}
		}
	}

	#endregion

}

#endregion

}

#endregion Designer generated code
