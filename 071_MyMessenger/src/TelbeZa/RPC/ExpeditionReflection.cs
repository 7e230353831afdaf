/*
 * Builds the Google.Protobuf file descriptor for the expedition RPC schema once, and exposes it
 * through a read-only static property. The static constructor joins many string pieces in a fixed
 * order, decodes the result from base64 into serialized descriptor bytes, and passes them to
 * FileDescriptor.FromGeneratedCode together with five dependency descriptors and a table mapping
 * each schema enum and message to its CLR type, parser and property names. Every later read of
 * Descriptor returns that same instance. The dependencies' static constructors run first, because
 * their Descriptor properties are read while the argument list is built.
 */
namespace TelbeZa.RPC {
	#region Reflection
	/// <summary>
	/// Static holder for one schema descriptor; it has no instances and no mutable public state,
	/// and the only entry point is the Descriptor property, whose first use runs the static
	/// constructor below.
	/// </summary>
	public static class ExpeditionReflection {
		#region Runtime common block
		/// <summary>
		/// Assigned exactly once, at the end of the static constructor, and never reassigned in
		/// this class; because the runtime finishes the static constructor before any static member
		/// is used, readers of Descriptor never see it unset unless construction threw.
		/// </summary>
		private static global::Google.Protobuf.Reflection.FileDescriptor descriptor;
		
		/// <summary>
		/// The runtime runs this at most once per application domain, with its own locking, before
		/// the first access to Descriptor. If any step throws, such as the base64 decode, a
		/// dependency's initializer or descriptor building, the exception surfaces as
		/// TypeInitializationException. Every later access to this type then fails the same way for
		/// the life of the process, so a bad change here disables the whole expedition schema, not
		/// a single call.
		/// </summary>
		static ExpeditionReflection() {
			// The arguments are concatenated in exactly the order written, and the joined text
			// must be valid base64: its length a multiple of four and only base64 characters, or
			// Convert.FromBase64String throws FormatException. The pieces do not need to be
			// base64-aligned on their own, since only the concatenation is decoded. Inserting,
			// removing or reordering a single argument shifts every byte after it and corrupts the
			// serialized descriptor. The decoded bytes must also describe the same enums, messages
			// and field counts that the type table on the call below expects.
			byte[] descriptorData = global::System.Convert.FromBase64String(
				string.Concat(
	  global::StringCache.bq(1151881816),
	  global::StringCache.bq(1151881755),
	  global::StringCache.bq(1151882206),
	  global::StringCache.bq(1151882129),
	  global::StringCache.bq(1151882068),
	  global::StringCache.bq(1151882007),
	  global::StringCache.bq(1151881418),
	  global::StringCache.bq(1151881357),
	  global::StringCache.bq(1151881280),
	  global::StringCache.bq(1151881219),
	  global::StringCache.bq(1151881670),
	  global::StringCache.bq(1151881657),
	  global::StringCache.bq(1151881596),
	  global::StringCache.bq(1151881535),
	  global::StringCache.bq(1151882994),
	  global::StringCache.bq(1151882933),
	  global::StringCache.bq(1151882856),
	  global::StringCache.bq(1151882795),
	  global::StringCache.bq(1151883246),
	  global::StringCache.bq(1151883169),
	  global::StringCache.bq(1151883108),
	  global::StringCache.bq(1151883047),
	  global::StringCache.bq(1151882394),
	  global::StringCache.bq(1151882333),
	  global::StringCache.bq(1151882256),
	  global::StringCache.bq(1151882707),
	  global::StringCache.bq(1151882646),
	  global::StringCache.bq(1151882569),
	  global::StringCache.bq(1151882508),
	  global::StringCache.bq(1151883983),
	  global::StringCache.bq(1151883906),
	  global::StringCache.bq(1151883845),
	  global::StringCache.bq(1151883832),
	  global::StringCache.bq(1151884283),
	  global::StringCache.bq(1151884222),
	  global::StringCache.bq(1151884145),
	  global::StringCache.bq(1151884084),
	  global::StringCache.bq(1151883511),
	  global::StringCache.bq(1151883434),
	  global::StringCache.bq(1151883373),
	  global::StringCache.bq(1151883296),
	  global::StringCache.bq(1151883747),
	  global::StringCache.bq(1151883686),
	  global::StringCache.bq(1151883545),
	  global::StringCache.bq(1151885020),
	  global::StringCache.bq(1151884959),
	  global::StringCache.bq(1151884882),
	  global::StringCache.bq(1151884821),
	  global::StringCache.bq(1151885256),
	  global::StringCache.bq(1151885195),
	  global::StringCache.bq(1151885134),
	  global::StringCache.bq(1151885057),
	  global::StringCache.bq(1151884484),
	  global::StringCache.bq(1151884423),
	  global::StringCache.bq(1151884410),
	  global::StringCache.bq(1151884349),
	  global::StringCache.bq(1151884784),
	  global::StringCache.bq(1151884723),
	  global::StringCache.bq(1151884662),
	  global::StringCache.bq(1151884585),
	  global::StringCache.bq(1151877868),
	  global::StringCache.bq(1151877807),
	  global::StringCache.bq(1151877730),
	  global::StringCache.bq(1151877669),
	  global::StringCache.bq(1151878040),
	  global::StringCache.bq(1151877979),
	  global::StringCache.bq(1151877918),
	  global::StringCache.bq(1151877329),
	  global::StringCache.bq(1151877268),
	  global::StringCache.bq(1151877207),
	  global::StringCache.bq(1151877130),
	  global::StringCache.bq(1151877581),
	  global::StringCache.bq(1151877504),
	  global::StringCache.bq(1151877443),
	  global::StringCache.bq(1151877382),
	  global::StringCache.bq(1151878905),
	  global::StringCache.bq(1151878844),
	  global::StringCache.bq(1151878783),
	  global::StringCache.bq(1151878706),
	  global::StringCache.bq(1151879157),
	  global::StringCache.bq(1151879080),
	  global::StringCache.bq(1151879019),
	  global::StringCache.bq(1151878958),
	  global::StringCache.bq(1151878369),
	  global::StringCache.bq(1151878308),
	  global::StringCache.bq(1151878247),
	  global::StringCache.bq(1151878618),
	  global::StringCache.bq(1151878557),
	  global::StringCache.bq(1151878480),
	  global::StringCache.bq(1151878419),
	  global::StringCache.bq(1151879894),
	  global::StringCache.bq(1151879817),
	  global::StringCache.bq(1151879756),
	  global::StringCache.bq(1151879695),
	  global::StringCache.bq(1151880130),
	  global::StringCache.bq(1151880069),
	  global::StringCache.bq(1151880056),
	  global::StringCache.bq(1151879995),
	  global::StringCache.bq(1151879422),
	  global::StringCache.bq(1151879345),
	  global::StringCache.bq(1151879284),
	  global::StringCache.bq(1151879223),
	  global::StringCache.bq(1151879658),
	  global::StringCache.bq(1151879597),
	  global::StringCache.bq(1151879520),
	  global::StringCache.bq(1151879459),
	  global::StringCache.bq(1151880934),
	  global::StringCache.bq(1151880793),
	  global::StringCache.bq(1151880732),
	  global::StringCache.bq(1151881183),
	  global::StringCache.bq(1151881106),
	  global::StringCache.bq(1151881045),
	  global::StringCache.bq(1151880968),
	  global::StringCache.bq(1151880395),
	  global::StringCache.bq(1151880334),
	  global::StringCache.bq(1151880257),
	  global::StringCache.bq(1151880196),
	  global::StringCache.bq(1151880647),
	  global::StringCache.bq(1151880634),
	  global::StringCache.bq(1151880573),
	  global::StringCache.bq(1151880496),
	  global::StringCache.bq(1151890163),
	  global::StringCache.bq(1151890102),
	  global::StringCache.bq(1151890025),
	  global::StringCache.bq(1151889964),
	  global::StringCache.bq(1151890415),
	  global::StringCache.bq(1151890338),
	  global::StringCache.bq(1151890277),
	  global::StringCache.bq(1151889624),
	  global::StringCache.bq(1151889563),
	  global::StringCache.bq(1151889502),
	  global::StringCache.bq(1151889425),
	  global::StringCache.bq(1151889876),
	  global::StringCache.bq(1151889815),
	  global::StringCache.bq(1151889738),
	  global::StringCache.bq(1151889677),
	  global::StringCache.bq(1151891136),
	  global::StringCache.bq(1151891075),
	  global::StringCache.bq(1151891014),
	  global::StringCache.bq(1151891001),
	  global::StringCache.bq(1151891452),
	  global::StringCache.bq(1151891391),
	  global::StringCache.bq(1151891314),
	  global::StringCache.bq(1151891253),
	  global::StringCache.bq(1151890664),
	  global::StringCache.bq(1151890603),
	  global::StringCache.bq(1151890542),
	  global::StringCache.bq(1151890465),
	  global::StringCache.bq(1151890916),
	  global::StringCache.bq(1151890855),
	  global::StringCache.bq(1151890714),
	  global::StringCache.bq(1151892189),
	  global::StringCache.bq(1151892112),
	  global::StringCache.bq(1151892051),
	  global::StringCache.bq(1151891990),
	  global::StringCache.bq(1151892425),
	  global::StringCache.bq(1151892364),
	  global::StringCache.bq(1151892303),
	  global::StringCache.bq(1151892226),
	  global::StringCache.bq(1151891653),
	  global::StringCache.bq(1151891640),
	  global::StringCache.bq(1151891579),
	  global::StringCache.bq(1151891518),
	  global::StringCache.bq(1151891953),
	  global::StringCache.bq(1151891892),
	  global::StringCache.bq(1151891831),
	  global::StringCache.bq(1151891754),
	  global::StringCache.bq(1151893229),
	  global::StringCache.bq(1151893152),
	  global::StringCache.bq(1151893091),
	  global::StringCache.bq(1151893030),
	  global::StringCache.bq(1151893401),
	  global::StringCache.bq(1151893340),
	  global::StringCache.bq(1151893279),
	  global::StringCache.bq(1151892690),
	  global::StringCache.bq(1151892629),
	  global::StringCache.bq(1151892552),
	  global::StringCache.bq(1151892491),
	  global::StringCache.bq(1151892942),
	  global::StringCache.bq(1151892865),
	  global::StringCache.bq(1151892804),
	  global::StringCache.bq(1151892743),
	  global::StringCache.bq(1151886074),
	  global::StringCache.bq(1151886013),
	  global::StringCache.bq(1151885936),
	  global::StringCache.bq(1151885875),
	  global::StringCache.bq(1151886326),
	  global::StringCache.bq(1151886249),
	  global::StringCache.bq(1151886188),
	  global::StringCache.bq(1151886127),
	  global::StringCache.bq(1151885538),
	  global::StringCache.bq(1151885477),
	  global::StringCache.bq(1151885336),
	  global::StringCache.bq(1151885787)));
			descriptor = global::Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
				new global::Google.Protobuf.Reflection.FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::MyIdentity.RPC.IdentityReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::MyKernel.RPC.KernelReflection.Descriptor, global::TelbeZa.RPC.OperationEnCoursReflection.Descriptor, },
				new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(new[] {typeof(global::TelbeZa.RPC.EnumConnexionFTPProto), typeof(global::TelbeZa.RPC.EnumParallelisationProto), }, null, new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
						new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserExpeditionSimpleRequest), global::TelbeZa.RPC.InitialiserExpeditionSimpleRequest.Parser, new[]{ global::StringCache.bq(1151885798), global::StringCache.bq(1151885713) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AbonnerEcouteurRequest), global::TelbeZa.RPC.AbonnerEcouteurRequest.Parser, new[]{ global::StringCache.bq(1151885708) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserExpeditionRequest), global::TelbeZa.RPC.InitialiserExpeditionRequest.Parser, new[]{ global::StringCache.bq(1151885703), global::StringCache.bq(1151885746), global::StringCache.bq(1151885741), global::StringCache.bq(1151885656), global::StringCache.bq(1151885651), global::StringCache.bq(1151885646), global::StringCache.bq(1151885689), global::StringCache.bq(1151885684), global::StringCache.bq(1151885679), global::StringCache.bq(1151885594), global::StringCache.bq(1151885589), global::StringCache.bq(1151885568), global::StringCache.bq(1151885627), global::StringCache.bq(1151885622), global::StringCache.bq(1151885601) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserExpeditionResponse), global::TelbeZa.RPC.InitialiserExpeditionResponse.Parser, new[]{ global::StringCache.bq(1151887068), global::StringCache.bq(1151887049) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterServeurFTPRequest), global::TelbeZa.RPC.AjouterServeurFTPRequest.Parser, new[]{ global::StringCache.bq(1151887081) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterDiffusionExpeditionRequest), global::TelbeZa.RPC.AjouterDiffusionExpeditionRequest.Parser, new[]{ global::StringCache.bq(1151887076), global::StringCache.bq(1151887007), global::StringCache.bq(1151886986), global::StringCache.bq(1151886981) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LancerAsyncRequest), global::TelbeZa.RPC.LancerAsyncRequest.Parser, new[]{ global::StringCache.bq(1151887024) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExpeditionIdPrecedentesResponse), global::TelbeZa.RPC.ExpeditionIdPrecedentesResponse.Parser, new[]{ global::StringCache.bq(1151887068), global::StringCache.bq(1151887019) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TesterConnexionFTPRequest), global::TelbeZa.RPC.TesterConnexionFTPRequest.Parser, new[]{ global::StringCache.bq(1151886931) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListDirectoryFTPRequest), global::TelbeZa.RPC.ListDirectoryFTPRequest.Parser, new[]{ global::StringCache.bq(1151886926), global::StringCache.bq(1151886969) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListDirectoryFTPResponse), global::TelbeZa.RPC.ListDirectoryFTPResponse.Parser, new[]{ global::StringCache.bq(1151887068), global::StringCache.bq(1151886964) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LancerAnalyseContenuFichierRequest), global::TelbeZa.RPC.LancerAnalyseContenuFichierRequest.Parser, new[]{ global::StringCache.bq(1151886875), global::StringCache.bq(1151886870), global::StringCache.bq(1151886849), global::StringCache.bq(1151886908), global::StringCache.bq(1151886903) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LancerAnalyseContenuFichierResponse), global::TelbeZa.RPC.LancerAnalyseContenuFichierResponse.Parser, new[]{ global::StringCache.bq(1151887068), global::StringCache.bq(1151886882) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ScanInfoClasseurProto), global::TelbeZa.RPC.ScanInfoClasseurProto.Parser, new[]{ global::StringCache.bq(1151887327), global::StringCache.bq(1151887306), global::StringCache.bq(1151887301), global::StringCache.bq(1151887344), global::StringCache.bq(1151887339) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModelesEtChampsUtilisedProto), global::TelbeZa.RPC.ModelesEtChampsUtilisedProto.Parser, new[]{ global::StringCache.bq(1151887334) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModeleEtChampsProto), global::TelbeZa.RPC.ModeleEtChampsProto.Parser, new[]{ global::StringCache.bq(1151887249), global::StringCache.bq(1151887244) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionRequest), global::TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionRequest.Parser, new[]{ global::StringCache.bq(1151887239), global::StringCache.bq(1151887282), global::StringCache.bq(1151887277) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionResponse), global::TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionResponse.Parser, new[]{ global::StringCache.bq(1151887068), global::StringCache.bq(1151886882) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListDirectoryFTPProto), global::TelbeZa.RPC.ListDirectoryFTPProto.Parser, new[]{ global::StringCache.bq(1151887192) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourWelcomeFTPProto), global::TelbeZa.RPC.RetourWelcomeFTPProto.Parser, new[]{ global::StringCache.bq(1151887187), global::StringCache.bq(1151887182), global::StringCache.bq(1151887225), global::StringCache.bq(1151887220) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CertificatFTPProto), global::TelbeZa.RPC.CertificatFTPProto.Parser, new[]{ global::StringCache.bq(1151887215), global::StringCache.bq(1151887130), global::StringCache.bq(1151887125), global::StringCache.bq(1151887104), global::StringCache.bq(1151887163), global::StringCache.bq(1151887158), global::StringCache.bq(1151887137) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListeIdExpeditionProto), global::TelbeZa.RPC.ListeIdExpeditionProto.Parser, new[]{ global::StringCache.bq(1151886556) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IdRequestExpeditionProto), global::TelbeZa.RPC.IdRequestExpeditionProto.Parser, new[]{ global::StringCache.bq(1151886551), global::StringCache.bq(1151886530) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackResponseExpedition), global::TelbeZa.RPC.CallBackResponseExpedition.Parser, new[]{ global::StringCache.bq(1151886589), global::StringCache.bq(1151886562), global::StringCache.bq(1151886473), global::StringCache.bq(1151886514), global::StringCache.bq(1151886424) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackEtatExpeditionResponse), global::TelbeZa.RPC.CallBackEtatExpeditionResponse.Parser, new[]{ global::StringCache.bq(1151886400), global::StringCache.bq(1151886459), global::StringCache.bq(1151886454), global::StringCache.bq(1151886433), global::StringCache.bq(1151886364), global::StringCache.bq(1151886359), global::StringCache.bq(1151886338), global::StringCache.bq(1151886397), global::StringCache.bq(1151886376), global::StringCache.bq(1151886371), global::StringCache.bq(1151886814) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackLancerExpeditionResponse), global::TelbeZa.RPC.CallBackLancerExpeditionResponse.Parser, new[]{ global::StringCache.bq(1151886793), global::StringCache.bq(1151886788), global::StringCache.bq(1151886847), global::StringCache.bq(1151886826), global::StringCache.bq(1151886821) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackExpeditionTerminedResponse), global::TelbeZa.RPC.CallBackExpeditionTerminedResponse.Parser, new[]{ global::StringCache.bq(1151886736), global::StringCache.bq(1151886731), global::StringCache.bq(1151886726) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackLancerDiffusionResponse), global::TelbeZa.RPC.CallBackLancerDiffusionResponse.Parser, new[]{ global::StringCache.bq(1151886769), global::StringCache.bq(1151886764), global::StringCache.bq(1151886759), global::StringCache.bq(1151886674), global::StringCache.bq(1151886669), global::StringCache.bq(1151886712) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackDiffusionTerminedResponse), global::TelbeZa.RPC.CallBackDiffusionTerminedResponse.Parser, new[]{ global::StringCache.bq(1151886707), global::StringCache.bq(1151886702), global::StringCache.bq(1151886617), global::StringCache.bq(1151886612), global::StringCache.bq(1151886607) }, null, null, null, null),
					new global::Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IsOperationEnCoursExpeditionResponse), global::TelbeZa.RPC.IsOperationEnCoursExpeditionResponse.Parser, new[]{ global::StringCache.bq(1151887068), global::StringCache.bq(1151886650) }, new[]{ global::StringCache.bq(1151887100) }, null, null, null)
					}));
		}
		#endregion

		#region Descriptor
		/// <summary>
		/// Entry point for reflection over the expedition schema. Reading it the first time
		/// triggers the static constructor, so any failure there appears here as
		/// TypeInitializationException rather than as the original FormatException or descriptor
		/// error.
		/// </summary>
		public static global::Google.Protobuf.Reflection.FileDescriptor Descriptor {
			// Returns the single cached instance built in the static constructor, so reference
			// comparisons between repeated reads always succeed and no further parsing or
			// allocation happens after the first access.
			get { return descriptor; }
		}
		#endregion
	}
}

#endregion Reflection
