/*
 * Defines a protobuf message with nine single-value fields and a repeated integer list, plus the
 * parsing, serialization, merging, equality and cloning code that goes with it. The seven string
 * fields use wrapper codecs, so a null string means "absent" and an empty string is a real value
 * that still goes on the wire. The two booleans follow proto3 rules and are only written when
 * true. Writing and size calculation check the same fields in the same order, so CalculateSize
 * matches what InternalWriteTo emits. Parsing and MergeFrom both apply the same rule: an incoming
 * empty string never replaces a value that is already set.
 */
using System;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Grpc.Net.Client;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace TelbeZa.RPC{
	/// <summary>
	/// Message type whose descriptor is entry 18 of SerialisationReflection; instances are mutable
	/// and not synchronized.
	/// </summary>
	[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
	public sealed class SortieExtensionProto : global::Google.Protobuf.IMessage<SortieExtensionProto>
	    , global::System.IEquatable<SortieExtensionProto>
		, global::Google.Protobuf.IDeepCloneable<SortieExtensionProto>
		, global::Google.Protobuf.IBufferMessage
	{

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public SortieExtensionProto() {
		}

		/// <summary>
		/// Copy constructor used by Clone. Strings are immutable, so sharing them with the source
		/// is harmless. The list and the unknown-field set are cloned instead, so changes to the
		/// copy do not reach the source.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public SortieExtensionProto(SortieExtensionProto other) : this() {
			cleLicence_ = other.cleLicence_;
			cleProduit_ = other.cleProduit_;
			licenceId_ = other.licenceId_;
			nom_ = other.nom_;
			isLocatif_ = other.isLocatif_;
			dateFinLocation_ = other.dateFinLocation_;
			isInside_ = other.isInside_;
			cleEditeurInside_ = other.cleEditeurInside_;
			nomEditeurInside_ = other.nomEditeurInside_;
			// Cloning the list gives the copy its own backing storage; a shared reference would
			// let Options.Add on one message change the other.
			options_ = other.options_.Clone();
			// Null stays null here, so a source with no unknown fields gives a copy with none.
			_unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
		}

		/// <summary>
		/// Shared parser; its factory creates an empty message that MergeFrom then fills from
		/// input.
		/// </summary>
		private static readonly pb::MessageParser<SortieExtensionProto> _parser = new pb::MessageParser<SortieExtensionProto>(() => new SortieExtensionProto());
		/// <summary>
		/// Wrapper codec for field 1 with length-delimited tag 10, computed as (1 &lt;&lt; 3) | 2.
		/// The value travels as a nested wrapper message, which is how null can be told apart from
		/// "".
		/// </summary>
		private static readonly pb::FieldCodec<string> _single_cleLicence_codec = pb::FieldCodec.ForClassWrapper<string>(10);
		private static readonly pb::FieldCodec<string> _single_cleProduit_codec = pb::FieldCodec.ForClassWrapper<string>(18);
		private static readonly pb::FieldCodec<string> _single_licenceId_codec = pb::FieldCodec.ForClassWrapper<string>(26);
		private static readonly pb::FieldCodec<string> _single_nom_codec = pb::FieldCodec.ForClassWrapper<string>(34);
		/// <summary>
		/// Field 6 gets tag 50 = (6 &lt;&lt; 3) | 2. Field 5 is a plain bool, so there is no codec
		/// between 43 and 44.
		/// </summary>
		private static readonly pb::FieldCodec<string> _single_dateFinLocation_codec = pb::FieldCodec.ForClassWrapper<string>(50);
		private static readonly pb::FieldCodec<string> _single_cleEditeurInside_codec = pb::FieldCodec.ForClassWrapper<string>(66);
		private static readonly pb::FieldCodec<string> _single_nomEditeurInside_codec = pb::FieldCodec.ForClassWrapper<string>(74);
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public static pb::MessageParser<SortieExtensionProto> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public static pbr::MessageDescriptor Descriptor {
			// Index 18 must match this message's position in the generated file descriptor; a
			// mismatch would return another type's descriptor.
			get { return global::TelbeZa.RPC.SerialisationReflection.Descriptor.MessageTypes[18]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		/// <summary>
		/// Deep copy via the copy constructor; see its comment for which members are shared and
		/// which are duplicated.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public SortieExtensionProto Clone() {
			return new SortieExtensionProto(this);
		}

		/// <summary>Field number for the "CleLicence" field.</summary>
		public const int CleLicenceFieldNumber = 1;
		/// <summary>
		/// A null value means the wrapper field is absent and is skipped when writing, hashing and
		/// merging.
		/// </summary>
		private string cleLicence_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string CleLicence {
			get { return cleLicence_; }
			set {
				cleLicence_ = value;
			}
		}

		/// <summary>Field number for the "CleProduit" field.</summary>
		public const int CleProduitFieldNumber = 2;
		private string cleProduit_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string CleProduit {
			get { return cleProduit_; }
			set {
				cleProduit_ = value;
			}
		}

		/// <summary>Field number for the "LicenceId" field.</summary>
		public const int LicenceIdFieldNumber = 3;
		private string licenceId_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string LicenceId {
			get { return licenceId_; }
			set {
				licenceId_ = value;
			}
		}

		/// <summary>Field number for the "Nom" field.</summary>
		public const int NomFieldNumber = 4;
		private string nom_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string Nom {
			get { return nom_; }
			set {
				nom_ = value;
			}
		}

		/// <summary>Field number for the "IsLocatif" field.</summary>
		public const int IsLocatifFieldNumber = 5;
		/// <summary>
		/// A plain proto3 bool: false is the default and is never serialized, so false and "not
		/// set" look the same on the wire.
		/// </summary>
		private bool isLocatif_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public bool IsLocatif {
			get { return isLocatif_; }
			set {
				isLocatif_ = value;
			}
		}

		/// <summary>Field number for the "DateFinLocation" field.</summary>
		public const int DateFinLocationFieldNumber = 6;
		private string dateFinLocation_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string DateFinLocation {
			get { return dateFinLocation_; }
			set {
				dateFinLocation_ = value;
			}
		}

		/// <summary>Field number for the "IsInside" field.</summary>
		public const int IsInsideFieldNumber = 7;
		private bool isInside_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public bool IsInside {
			get { return isInside_; }
			set {
				isInside_ = value;
			}
		}

		/// <summary>Field number for the "CleEditeurInside" field.</summary>
		public const int CleEditeurInsideFieldNumber = 8;
		private string cleEditeurInside_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string CleEditeurInside {
			get { return cleEditeurInside_; }
			set {
				cleEditeurInside_ = value;
			}
		}

		/// <summary>Field number for the "NomEditeurInside" field.</summary>
		public const int NomEditeurInsideFieldNumber = 9;
		private string nomEditeurInside_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public string NomEditeurInside {
			get { return nomEditeurInside_; }
			set {
				nomEditeurInside_ = value;
			}
		}

		/// <summary>Field number for the "Options" field.</summary>
		public const int OptionsFieldNumber = 10;
		/// <summary>
		/// Tag 82 = (10 &lt;&lt; 3) | 2 is the packed, length-delimited form, so the list is
		/// written as one packed block.
		/// </summary>
		private static readonly pb::FieldCodec<int> _repeated_options_codec
            = pb::FieldCodec.ForInt32(82);
		/// <summary>
		/// Readonly and created up front, so Options is never null; callers change its contents
		/// rather than replace it.
		/// </summary>
		private readonly pbc::RepeatedField<int> options_ = new pbc::RepeatedField<int>();
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public pbc::RepeatedField<int> Options {
			get { return options_; }
		}

		/// <summary>
		/// Any non-message argument becomes null through the as cast, so this returns false.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public override bool Equals(object other) {
			return Equals(other as SortieExtensionProto);
		}

		/// <summary>
		/// Field-by-field equality in field-number order, returning at the first difference.
		/// Strings compare by value and null differs from "".
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public bool Equals(SortieExtensionProto other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (CleLicence != other.CleLicence) return false;
			if (CleProduit != other.CleProduit) return false;
			if (LicenceId != other.LicenceId) return false;
			if (Nom != other.Nom) return false;
			if (IsLocatif != other.IsLocatif) return false;
			if (DateFinLocation != other.DateFinLocation) return false;
			if (IsInside != other.IsInside) return false;
			if (CleEditeurInside != other.CleEditeurInside) return false;
			if (NomEditeurInside != other.NomEditeurInside) return false;
			// RepeatedField equality compares length and elements in order, so [1,2] differs from
			// [2,1].
			if(!options_.Equals(other.options_)) return false;
			// The static object.Equals overload returns true when both sets are null.
			return Equals(_unknownFields, other._unknownFields);
		}

		/// <summary>
		/// XORs the hash of each present field into a seed of 1. Null strings and false bools are
		/// skipped, which keeps the hash consistent with Equals.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public override int GetHashCode() {
			int hash = 1;
			if (cleLicence_ != null) hash ^= CleLicence.GetHashCode();
			if (cleProduit_ != null) hash ^= CleProduit.GetHashCode();
			if (licenceId_ != null) hash ^= LicenceId.GetHashCode();
			if (nom_ != null) hash ^= Nom.GetHashCode();
			if (IsLocatif != false) hash ^= IsLocatif.GetHashCode();
			if (dateFinLocation_ != null) hash ^= DateFinLocation.GetHashCode();
			if (IsInside != false) hash ^= IsInside.GetHashCode();
			if (cleEditeurInside_ != null) hash ^= CleEditeurInside.GetHashCode();
			if (nomEditeurInside_ != null) hash ^= NomEditeurInside.GetHashCode();
			// Included unconditionally; an empty list still adds its own hash.
			hash ^= options_.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public override string ToString() {
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		/// <summary>
		/// Hands off to the buffer-based InternalWriteTo through WriteRawMessage.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output) {
			output.WriteRawMessage(this);
		}

		/// <summary>
		/// Writes present fields in ascending field-number order. Null strings are skipped, while
		/// an empty string still writes its tag and an empty wrapper.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
			if (cleLicence_ != null) {
				_single_cleLicence_codec.WriteTagAndValue(ref output, CleLicence);
			}
			if (cleProduit_ != null) {
				_single_cleProduit_codec.WriteTagAndValue(ref output, CleProduit);
			}
			if (licenceId_ != null) {
				_single_licenceId_codec.WriteTagAndValue(ref output, LicenceId);
			}
			if (nom_ != null) {
				_single_nom_codec.WriteTagAndValue(ref output, Nom);
			}
			if (IsLocatif != false) {
				// 40 = (5 << 3) | 0, the varint tag for field 5; WriteBool then writes a single
				// byte.
				output.WriteRawTag(40);
				output.WriteBool(IsLocatif);
			}
			if (dateFinLocation_ != null) {
				_single_dateFinLocation_codec.WriteTagAndValue(ref output, DateFinLocation);
			}
			if (IsInside != false) {
				// 56 = (7 << 3) | 0 for field 7; it is only reached when IsInside is true.
				output.WriteRawTag(56);
				output.WriteBool(IsInside);
			}
			if (cleEditeurInside_ != null) {
				_single_cleEditeurInside_codec.WriteTagAndValue(ref output, CleEditeurInside);
			}
			if (nomEditeurInside_ != null) {
				_single_nomEditeurInside_codec.WriteTagAndValue(ref output, NomEditeurInside);
			}
			// Written with the packed codec; an empty list writes nothing.
			options_.WriteTo(ref output, _repeated_options_codec);
			// Unknown fields captured during parsing are written back last, so data from newer
			// schemas survives a round trip.
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		/// <summary>
		/// Must add up exactly the bytes InternalWriteTo writes; every condition here mirrors the
		/// one in the writer.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public int CalculateSize() {
			int size = 0;
			if (cleLicence_ != null) {
				size += _single_cleLicence_codec.CalculateSizeWithTag(CleLicence);
			}
			if (cleProduit_ != null) {
				size += _single_cleProduit_codec.CalculateSizeWithTag(CleProduit);
			}
			if (licenceId_ != null) {
				size += _single_licenceId_codec.CalculateSizeWithTag(LicenceId);
			}
			if (nom_ != null) {
				size += _single_nom_codec.CalculateSizeWithTag(Nom);
			}
			if (IsLocatif != false) {
				// One tag byte (40) plus one varint byte for true gives 2 bytes.
				size += 1 + 1;
			}
			if (dateFinLocation_ != null) {
				size += _single_dateFinLocation_codec.CalculateSizeWithTag(DateFinLocation);
			}
			if (IsInside != false) {
				size += 1 + 1;
			}
			if (cleEditeurInside_ != null) {
				size += _single_cleEditeurInside_codec.CalculateSizeWithTag(CleEditeurInside);
			}
			if (nomEditeurInside_ != null) {
				size += _single_nomEditeurInside_codec.CalculateSizeWithTag(NomEditeurInside);
			}
			// Covers the packed tag, the length prefix and each varint; an empty list adds 0.
			size += options_.CalculateSize(_repeated_options_codec);
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		/// <summary>
		/// Merges another message into this one. A null argument does nothing. The list is appended
		/// and unknown fields are combined.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public void MergeFrom(SortieExtensionProto other) {
			if (other == null) {
				return;
			}
			if (other.cleLicence_ != null) {
				// Copies when this side has no value, or when the incoming value is non-empty. For
				// example, this "A" with other "" keeps "A", while this null with other "" becomes
				// "".
				if (cleLicence_ == null || other.CleLicence != "") {
					CleLicence = other.CleLicence;
				}
			}
			if (other.cleProduit_ != null) {
				if (cleProduit_ == null || other.CleProduit != "") {
					CleProduit = other.CleProduit;
				}
			}
			if (other.licenceId_ != null) {
				if (licenceId_ == null || other.LicenceId != "") {
					LicenceId = other.LicenceId;
				}
			}
			if (other.nom_ != null) {
				if (nom_ == null || other.Nom != "") {
					Nom = other.Nom;
				}
			}
			// Only true is copied, so merging cannot turn a set flag back to false.
			if (other.IsLocatif != false) {
				IsLocatif = other.IsLocatif;
			}
			if (other.dateFinLocation_ != null) {
				if (dateFinLocation_ == null || other.DateFinLocation != "") {
					DateFinLocation = other.DateFinLocation;
				}
			}
			if (other.IsInside != false) {
				IsInside = other.IsInside;
			}
			if (other.cleEditeurInside_ != null) {
				if (cleEditeurInside_ == null || other.CleEditeurInside != "") {
					CleEditeurInside = other.CleEditeurInside;
				}
			}
			if (other.nomEditeurInside_ != null) {
				if (nomEditeurInside_ == null || other.NomEditeurInside != "") {
					NomEditeurInside = other.NomEditeurInside;
				}
			}
			// Appends rather than replaces: [1] merged with [2,3] gives [1,2,3].
			options_.Add(other.options_);
			// Returns a combined set; either side may be null.
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		/// <summary>
		/// Goes through ReadRawMessage into InternalMergeFrom. Fields read here are merged into
		/// existing values, not reset first.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input) {
			input.ReadRawMessage(this);
		}

		/// <summary>
		/// Reads tags until a zero tag (end of input). Each known tag is dispatched to its field
		/// and any other tag is kept as an unknown field.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
			uint tag;
			while ((tag = input.ReadTag()) != 0) {
			// Wire type 4 marks the end of a group; returning here lets an enclosing group parse
			// continue from that point.
			if ((tag & 7) == 4) {
				// Abort on any end group tag.
				return;
			}
			switch(tag) {
					// Unrecognized tags, including field numbers this schema lacks, are kept so
					// they can be written back out.
					default:
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
					case 10: {
							string value = _single_cleLicence_codec.Read(ref input);
							// Same rule as MergeFrom: a repeated field-1 tag with an empty value
							// keeps an earlier non-empty one.
							if (cleLicence_ == null || value != "") {
								CleLicence = value;
							}
							break;
						}
					case 18: {
							string value = _single_cleProduit_codec.Read(ref input);
							if (cleProduit_ == null || value != "") {
								CleProduit = value;
							}
							break;
						}
					case 26: {
							string value = _single_licenceId_codec.Read(ref input);
							if (licenceId_ == null || value != "") {
								LicenceId = value;
							}
							break;
						}
					case 34: {
							string value = _single_nom_codec.Read(ref input);
							if (nom_ == null || value != "") {
								Nom = value;
							}
							break;
						}
					// The bool is assigned directly, so a later false on the wire overwrites an
					// earlier true, unlike MergeFrom(SortieExtensionProto).
					case 40: {
							IsLocatif = input.ReadBool();
							break;
						}
					case 50: {
							string value = _single_dateFinLocation_codec.Read(ref input);
							if (dateFinLocation_ == null || value != "") {
								DateFinLocation = value;
							}
							break;
						}
					case 56: {
							IsInside = input.ReadBool();
							break;
						}
					case 66: {
							string value = _single_cleEditeurInside_codec.Read(ref input);
							if (cleEditeurInside_ == null || value != "") {
								CleEditeurInside = value;
							}
							break;
						}
					case 74: {
							string value = _single_nomEditeurInside_codec.Read(ref input);
							if (nomEditeurInside_ == null || value != "") {
								NomEditeurInside = value;
							}
							break;
						}
					// Tag 80 = (10 << 3) | 0 is the unpacked form and 82 is the packed form; both
					// are accepted, and AddEntriesFrom appends either.
					case 80:
					case 82: {
						options_.AddEntriesFrom(ref input, _repeated_options_codec);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Null until an unrecognized tag is read or merged; every user checks for null before use.
		/// </summary>
		private pb::UnknownFieldSet _unknownFields;
	}
}
