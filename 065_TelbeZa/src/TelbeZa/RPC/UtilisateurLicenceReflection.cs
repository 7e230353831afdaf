/*
 * Builds, once per process, the protobuf file descriptor shared by the licence message types, and
 * exposes it through Descriptor. The static constructor concatenates string pieces returned by
 * ChunkCache.uk and decodes them from Base64 into the serialized descriptor. It registers that
 * descriptor with three dependency descriptors and with the CLR type, parser and property names of
 * fifteen message classes. Each message class's own Descriptor property indexes into MessageTypes
 * of this descriptor, so the order of that list and the order of messages in the decoded bytes
 * must stay aligned.
 */
using System;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using pbr = global::Google.Protobuf.Reflection;
namespace TelbeZa.RPC {
	/// <summary>Holder for reflection information of the user licence messages</summary>
	public static class UtilisateurLicenceReflection {
		#region Descriptor
		/// <summary>
		/// Written only by the static constructor; nothing else in the class assigns it.
		/// </summary>
		private static pbr::FileDescriptor descriptor;

		/// <summary>
		/// The CLR runs this once, before the first access to Descriptor, and serialises concurrent
		/// first accesses. If any step throws, such as on an invalid Base64 string, the type
		/// initialiser fails and every later access to the class throws
		/// TypeInitializationException.
		/// </summary>
		static UtilisateurLicenceReflection() {
			// FromGeneratedCode takes the decoded bytes, the built descriptors of the imported
			// files (wrappers, IdentityReflection and timestamp, whose Descriptor reads run their
			// own initialisers first), and a root GeneratedClrTypeInfo whose two nulls mean no
			// file-level enums or extensions. Each nested entry gives a message type, its parser,
			// its property names in field order and, for the two types that have a oneof, one
			// oneof name. The pieces are concatenated in the order listed, so reordering any
			// argument changes the decoded bytes.
			descriptor = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(
				string.Concat(
					ChunkCache.uk(-549290012), ChunkCache.uk(-549290969), ChunkCache.uk(-549290902), ChunkCache.uk(-549290835),
					ChunkCache.uk(-549290736), ChunkCache.uk(-549290669), ChunkCache.uk(-549290602), ChunkCache.uk(-549290535),
					ChunkCache.uk(-549293540), ChunkCache.uk(-549293473), ChunkCache.uk(-549293438), ChunkCache.uk(-549293371),
					ChunkCache.uk(-549293304), ChunkCache.uk(-549293237), ChunkCache.uk(-549293170), ChunkCache.uk(-549293071),
					ChunkCache.uk(-549294028), ChunkCache.uk(-549293961), ChunkCache.uk(-549293894), ChunkCache.uk(-549293827),
					ChunkCache.uk(-549293792), ChunkCache.uk(-549293725), ChunkCache.uk(-549293658), ChunkCache.uk(-549293591),
					ChunkCache.uk(-549292500), ChunkCache.uk(-549292433), ChunkCache.uk(-549292334), ChunkCache.uk(-549292267),
					ChunkCache.uk(-549292200), ChunkCache.uk(-549292133), ChunkCache.uk(-549292066), ChunkCache.uk(-549293055),
					ChunkCache.uk(-549292988), ChunkCache.uk(-549292921), ChunkCache.uk(-549292854), ChunkCache.uk(-549292787),
					ChunkCache.uk(-549292688), ChunkCache.uk(-549292621), ChunkCache.uk(-549292554), ChunkCache.uk(-549303751),
					ChunkCache.uk(-549303684), ChunkCache.uk(-549303617), ChunkCache.uk(-549310388), ChunkCache.uk(-549303582),
					ChunkCache.uk(-549303515), ChunkCache.uk(-549303448), ChunkCache.uk(-549303381), ChunkCache.uk(-549303314),
					ChunkCache.uk(-549304239), ChunkCache.uk(-549304172), ChunkCache.uk(-549304105), ChunkCache.uk(-549304038),
					ChunkCache.uk(-549303971), ChunkCache.uk(-549303936), ChunkCache.uk(-549303869), ChunkCache.uk(-549302778),
					ChunkCache.uk(-549302711), ChunkCache.uk(-549302644), ChunkCache.uk(-549302577), ChunkCache.uk(-549302478),
					ChunkCache.uk(-549302411), ChunkCache.uk(-549302344), ChunkCache.uk(-549302277), ChunkCache.uk(-549303234),
					ChunkCache.uk(-549303199), ChunkCache.uk(-549303132), ChunkCache.uk(-549303065), ChunkCache.uk(-549302998),
					ChunkCache.uk(-549302931), ChunkCache.uk(-549302832), ChunkCache.uk(-549305837), ChunkCache.uk(-549305770),
					ChunkCache.uk(-549305703), ChunkCache.uk(-549305636), ChunkCache.uk(-549305569))),
				new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::TelbeZa.RPC.IdentityReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
				new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IdRequest), global::TelbeZa.RPC.IdRequest.Parser, new[]{ ChunkCache.uk(-549305514) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UserLicenceDTOProtoResponse), global::TelbeZa.RPC.UserLicenceDTOProtoResponse.Parser, new[]{ ChunkCache.uk(-549393791), ChunkCache.uk(-549305535) }, new[]{ ChunkCache.uk(-549393759) }, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListUserLicenceDTOProto), global::TelbeZa.RPC.RetourListUserLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549393791), ChunkCache.uk(-549305524) }, new[]{ ChunkCache.uk(-549393759) }, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListUserLicenceDTOProto), global::TelbeZa.RPC.ListUserLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549305475) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListGroupeLicenceDTOProto), global::TelbeZa.RPC.ListGroupeLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549305496) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListEmbeddedLicenceDTOProto), global::TelbeZa.RPC.ListEmbeddedLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549305453) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CategorieUserLicenceDTOProto), global::TelbeZa.RPC.CategorieUserLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549305442), ChunkCache.uk(-549305463), ChunkCache.uk(-549305420), ChunkCache.uk(-549305409), ChunkCache.uk(-549305430), ChunkCache.uk(-549305387) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CategorieGroupeLicenceDTOProto), global::TelbeZa.RPC.CategorieGroupeLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549305408), ChunkCache.uk(-549305397), ChunkCache.uk(-549305354), ChunkCache.uk(-549305375), ChunkCache.uk(-549305364) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListCategorieGroupeLicenceDTOProto), global::TelbeZa.RPC.ListCategorieGroupeLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549306345) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UserLicenceBaseDTOProto), global::TelbeZa.RPC.UserLicenceBaseDTOProto.Parser, new[]{ ChunkCache.uk(-549306366), ChunkCache.uk(-549306355), ChunkCache.uk(-549306312), ChunkCache.uk(-549306333) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UserLicenceDTOProto), global::TelbeZa.RPC.UserLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549306322), ChunkCache.uk(-549306279), ChunkCache.uk(-549306300), ChunkCache.uk(-549306289), ChunkCache.uk(-549306246), ChunkCache.uk(-549306267), ChunkCache.uk(-549306224), ChunkCache.uk(-549306213), ChunkCache.uk(-549306234), ChunkCache.uk(-549306191), ChunkCache.uk(-549306180), ChunkCache.uk(-549306201), ChunkCache.uk(-549306158) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GroupeLicenceDTOProto), global::TelbeZa.RPC.GroupeLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549306147), ChunkCache.uk(-549306168), ChunkCache.uk(-549306125) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.EmbeddedLicenceDTOProto), global::TelbeZa.RPC.EmbeddedLicenceDTOProto.Parser, new[]{ ChunkCache.uk(-549306114), ChunkCache.uk(-549306135), ChunkCache.uk(-549306092), ChunkCache.uk(-549306081), ChunkCache.uk(-549306102), ChunkCache.uk(-549306059), ChunkCache.uk(-549306080) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.NombreLicenceEmbeddedProto), global::TelbeZa.RPC.NombreLicenceEmbeddedProto.Parser, new[]{ ChunkCache.uk(-549306069) }, null, null, null, null),
					new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SessionDTOProto), global::TelbeZa.RPC.SessionDTOProto.Parser, new[]{ ChunkCache.uk(-549306026), ChunkCache.uk(-549306047), ChunkCache.uk(-549306036) }, null, null, null, null)
				}));
		}

		/// <summary>
		/// Returns the descriptor filled by the static constructor, which runs before this getter
		/// is reached; if that initialiser failed, this throws instead of returning null.
		/// </summary>
		public static pbr::FileDescriptor Descriptor {
			get { return descriptor; }
		}
		#endregion

	}
}
