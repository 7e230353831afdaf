/*
 * Holds a protobuf response that carries exactly one of two results, an error message or a user
 * licence, in one shared slot marked by a case value. Both properties read and write the same
 * retour_ and retourCase_ pair, so setting one replaces the other. Writing goes from WriteTo to
 * InternalWriteTo, with CalculateSize giving the matching byte count. Parsing goes from Parser or
 * MergeFrom to InternalMergeFrom. Fields the code does not recognise are kept in _unknownFields
 * and written back out, and Descriptor links the type to entry 1 of the reflection file's message
 * list.
 */
using System;
using Google.Protobuf;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace TelbeZa.RPC
{
	/// <summary>
	/// Equality, hashing, sizing and writing all branch on retourCase_, so the case field, not the
	/// stored object alone, decides which result is present.
	/// </summary>
	[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
	public sealed class UserLicenceDTOProtoResponse : pb::IMessage<UserLicenceDTOProtoResponse>
		, pb::IBufferMessage
	{
		/// <summary>
		/// Holds wire fields whose tags are neither 10 nor 18; it stays null until such a field is
		/// parsed or merged in, and null means there are none.
		/// </summary>
		private pb::UnknownFieldSet _unknownFields;

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public UserLicenceDTOProtoResponse()
		{
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public UserLicenceDTOProtoResponse(UserLicenceDTOProtoResponse other) : this()
		{
			// Only the active branch is copied, through Clone of the nested message, so the copy
			// shares no nested object with other; with case None both properties stay null.
			switch (other.RetourCase)
			{
				case RetourOneofCase.Erreur:
					Erreur = other.Erreur.Clone();
					break;
				case RetourOneofCase.User:
					User = other.User.Clone();
					break;
			}

			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}
		/// <summary>
		/// One parser is shared by all callers; its factory makes an empty message with case None,
		/// which parsing then fills.
		/// </summary>
		private static readonly pb::MessageParser<UserLicenceDTOProtoResponse> _parser = new pb::MessageParser<UserLicenceDTOProtoResponse>(() => new UserLicenceDTOProtoResponse());

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<UserLicenceDTOProtoResponse> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor
		{
			// Index 1 is the second message in the file and must match this type's position in the
			// GeneratedClrTypeInfo list of UtilisateurLicenceReflection, where
			// UserLicenceDTOProtoResponse is listed second.
			get { return global::TelbeZa.RPC.UtilisateurLicenceReflection.Descriptor.MessageTypes[1]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public UserLicenceDTOProtoResponse Clone()
		{
			return new UserLicenceDTOProtoResponse(this);
		}

		/// <summary>Field number for the "erreur" field.</summary>
		public const int ErreurFieldNumber = 1;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::TelbeZa.RPC.RetourAvecErreurProto Erreur
		{
			// Returns null whenever the other branch, or none, is set, so a null Erreur alone does
			// not prove that User is set.
			get { return retourCase_ == RetourOneofCase.Erreur ? (global::TelbeZa.RPC.RetourAvecErreurProto) retour_ : null; }
			set
			{
				// The shared slot is written unconditionally: setting null clears whichever branch
				// was active (User = null while Erreur is set leaves case None), and a non-null
				// value discards the other branch.
				retour_ = value;
				retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.Erreur;
			}
		}

		/// <summary>Field number for the "user" field.</summary>
		public const int UserFieldNumber = 2;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::TelbeZa.RPC.UserLicenceDTOProto User
		{
			get { return retourCase_ == RetourOneofCase.User ? (global::TelbeZa.RPC.UserLicenceDTOProto) retour_ : null; }
			set
			{
				retour_ = value;
				retourCase_ = value == null ? RetourOneofCase.None : RetourOneofCase.User;
			}
		}

		/// <summary>
		/// Shared storage for both branches; its runtime type matches retourCase_ only because each
		/// setter writes the two fields together.
		/// </summary>
		private object retour_;
		/// <summary>Enum of possible cases for the "retour" oneof.</summary>
		public enum RetourOneofCase
		{
			None = 0,
			Erreur = 1,
			User = 2,
		}
		private RetourOneofCase retourCase_ = RetourOneofCase.None;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public RetourOneofCase RetourCase
		{
			get { return retourCase_; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearRetour()
		{
			retourCase_ = RetourOneofCase.None;
			retour_ = null;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as UserLicenceDTOProtoResponse);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(UserLicenceDTOProtoResponse other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(other, this))
			{
				return true;
			}
			// Both getters return null off-case, so comparing the two properties covers which
			// branch is set as well as its content; unknown fields must match too.
			if (!object.Equals(Erreur, other.Erreur)) return false;
			if (!object.Equals(User, other.User)) return false;
			if (RetourCase != other.RetourCase) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			// Only the active branch is hashed, and the case number is mixed in; an empty message
			// hashes to 1 ^ 0 = 1.
			if (retourCase_ == RetourOneofCase.Erreur) hash ^= Erreur.GetHashCode();
			if (retourCase_ == RetourOneofCase.User) hash ^= User.GetHashCode();
			hash ^= (int) retourCase_;
			if (_unknownFields != null)
			{
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override string ToString()
		{
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output)
		{
			output.WriteRawMessage(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
		{
			if (retourCase_ == RetourOneofCase.Erreur)
			{
				// Tag 10 is (field 1 << 3) | wire type 2, meaning length-delimited, and 18 is (2
				// << 3) | 2; WriteMessage writes a length prefix and then the body.
				output.WriteRawTag(10);
				output.WriteMessage(Erreur);
			}
			if (retourCase_ == RetourOneofCase.User)
			{
				output.WriteRawTag(18);
				output.WriteMessage(User);
			}
			if (_unknownFields != null)
			{
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (retourCase_ == RetourOneofCase.Erreur)
			{
				// One byte for the tag, since 10 and 18 each fit in a single varint byte, plus
				// ComputeMessageSize, which includes the length prefix; this must stay in step
				// with InternalWriteTo.
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(Erreur);
			}
			if (retourCase_ == RetourOneofCase.User)
			{
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(User);
			}
			if (_unknownFields != null)
			{
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(UserLicenceDTOProtoResponse other)
		{
			if (other == null)
			{
				return;
			}
			switch (other.RetourCase)
			{
				case RetourOneofCase.Erreur:
					// If this message holds User, Erreur reads null, so a new message is created
					// and assigned, replacing User; if it already holds Erreur, other's fields
					// merge into it in place.
					if (Erreur == null)
					{
						Erreur = new global::TelbeZa.RPC.RetourAvecErreurProto();
					}
					Erreur.MergeFrom(other.Erreur);
					break;
				case RetourOneofCase.User:
					if (User == null)
					{
						User = new global::TelbeZa.RPC.UserLicenceDTOProto();
					}
					User.MergeFrom(other.User);
					break;
			}

			// Unknown fields from both messages are combined rather than replaced.
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input)
		{
			input.ReadRawMessage(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
		{
			uint tag;
			// ReadTag returns 0 at the end of input, which ends the loop; a wire type of 4 marks
			// an end group, and returning leaves it to the caller that opened the group.
			while ((tag = input.ReadTag()) != 0)
			if ((tag & 7) == 4)
			{
				// Abort on any end group tag.
				return;
			}
			else
			switch(tag) {
				default:
					// Unrecognised tags are stored rather than dropped, so they survive a later
					// write.
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
					global::TelbeZa.RPC.RetourAvecErreurProto subBuilder = new global::TelbeZa.RPC.RetourAvecErreurProto();
					// If the same field appears twice on the wire, the earlier value is merged
					// into the new builder first, so the later occurrence updates it instead of
					// replacing it; the setter then switches the case, discarding a User read
					// earlier.
					if (retourCase_ == RetourOneofCase.Erreur)
					{
						subBuilder.MergeFrom(Erreur);
					}
					input.ReadMessage(subBuilder);
					Erreur = subBuilder;
					break;
				}
				case 18: {
					global::TelbeZa.RPC.UserLicenceDTOProto subBuilder = new global::TelbeZa.RPC.UserLicenceDTOProto();
					if (retourCase_ == RetourOneofCase.User)
					{
						subBuilder.MergeFrom(User);
					}
					input.ReadMessage(subBuilder);
					User = subBuilder;
					break;
				}
			}
		}
	}

}
