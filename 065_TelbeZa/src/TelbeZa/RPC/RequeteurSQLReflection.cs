/*
 * Builds the protobuf FileDescriptor for the RequeteurSQL message and enum types once per process
 * and exposes it through Descriptor. The static constructor decodes a serialized descriptor from
 * Base64 text and links it to five dependency descriptors. It registers two top-level enum types
 * and seventeen message types, each with its parser and property names. One dependency is
 * RequeteurReflection.Descriptor, so the first read here also initializes RequeteurReflection and
 * the wrapper, Kernel and Identity descriptors it lists. The Duration well-known descriptor is
 * added on top of those. A failure while building leaves the class unusable for the rest of the
 * process.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information of the RequeteurSQL messages</summary>
  public static class RequeteurSQLReflection {

    #region Descriptor
    /// <summary>File descriptor for the RequeteurSQL messages</summary>
    public static pbr::FileDescriptor Descriptor {
      // As a static member access, this read triggers the static constructor before its first
      // return, so callers never observe the field unset. If building the descriptor threw, this
      // read and each later one throw TypeInitializationException wrapping the original error,
      // because the runtime does not retry a failed type initializer.
      get { return descriptor; }
    }
    /// <summary>
    /// Written once by the static constructor and only read afterwards. It is the only state this
    /// class holds, so every caller shares this single descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once per process, guarded by the runtime's type-initialization lock. The
    /// arguments to FromGeneratedCode are evaluated left to right. First the Base64 text is
    /// assembled and decoded. Then each dependency's Descriptor is read, which runs the static
    /// initialization of RequeteurReflection and the wrapper and duration holders if it has not run
    /// yet. Finally the type-info tree is built. If any step throws, the assignment never happens
    /// and the class cannot be initialized again in this process.
    /// </summary>
    static RequeteurSQLReflection() {
      // Joins the ChunkCache.uk results in the order written and decodes them from Base64 into the
      // serialized descriptor; incomplete or malformed text makes Convert.FromBase64String throw
      // FormatException. The five dependencies must name the imported files in the same order, or
      // building fails. EnumConnexionProto then EnumChampDatabaseProto must match the descriptor's
      // enum order. The seventeen message entries follow its message order, and each name array
      // follows its field order. RetourListMetaTableProto, RetourListMetaChampProto and
      // RetourGetDescriptionsProto pass identical arguments for two property names and one oneof
      // name. A null means no nested enums, extensions or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(global::ChunkCache.uk(-549264620) + global::ChunkCache.uk(-549264553) + global::ChunkCache.uk(-549264486) + global::ChunkCache.uk(-549445304) + global::ChunkCache.uk(-549264419) + global::ChunkCache.uk(-549265408) + global::ChunkCache.uk(-549265341) + global::ChunkCache.uk(-549265274) + global::ChunkCache.uk(-549265207) + global::ChunkCache.uk(-549265140)
          + global::ChunkCache.uk(-549265073) + global::ChunkCache.uk(-549264974) + global::ChunkCache.uk(-549264907) + global::ChunkCache.uk(-549263816) + global::ChunkCache.uk(-549263749) + global::ChunkCache.uk(-549263682) + global::ChunkCache.uk(-549263647) + global::ChunkCache.uk(-549263580) + global::ChunkCache.uk(-549263513) + global::ChunkCache.uk(-549263446)
          + global::ChunkCache.uk(-549263379) + global::ChunkCache.uk(-549264304) + global::ChunkCache.uk(-549264237) + global::ChunkCache.uk(-549264170) + global::ChunkCache.uk(-549264103) + global::ChunkCache.uk(-549264036) + global::ChunkCache.uk(-549263969) + global::ChunkCache.uk(-549263934) + global::ChunkCache.uk(-549258747) + global::ChunkCache.uk(-549258680)
          + global::ChunkCache.uk(-549258613) + global::ChunkCache.uk(-549258546) + global::ChunkCache.uk(-549258447) + global::ChunkCache.uk(-549258380) + global::ChunkCache.uk(-549258313) + global::ChunkCache.uk(-549258246) + global::ChunkCache.uk(-549259203) + global::ChunkCache.uk(-549259168) + global::ChunkCache.uk(-549259101) + global::ChunkCache.uk(-549259034)
          + global::ChunkCache.uk(-549258967) + global::ChunkCache.uk(-549258900) + global::ChunkCache.uk(-549258833) + global::ChunkCache.uk(-549257710) + global::ChunkCache.uk(-549283169) + global::ChunkCache.uk(-549257643) + global::ChunkCache.uk(-549257576) + global::ChunkCache.uk(-549257509) + global::ChunkCache.uk(-549257442) + global::ChunkCache.uk(-549257407)
          + global::ChunkCache.uk(-549257340) + global::ChunkCache.uk(-549257273) + global::ChunkCache.uk(-549258230) + global::ChunkCache.uk(-549258163) + global::ChunkCache.uk(-549258064) + global::ChunkCache.uk(-549257997) + global::ChunkCache.uk(-549257930) + global::ChunkCache.uk(-549257863) + global::ChunkCache.uk(-549257796) + global::ChunkCache.uk(-549257729)
          + global::ChunkCache.uk(-549388317) + global::ChunkCache.uk(-549260766) + global::ChunkCache.uk(-549260699) + global::ChunkCache.uk(-549260632) + global::ChunkCache.uk(-549260565) + global::ChunkCache.uk(-549260498) + global::ChunkCache.uk(-549260399) + global::ChunkCache.uk(-549260332) + global::ChunkCache.uk(-549261289) + global::ChunkCache.uk(-549261222)
          + global::ChunkCache.uk(-549261155) + global::ChunkCache.uk(-549261120) + global::ChunkCache.uk(-549261053) + global::ChunkCache.uk(-549260986) + global::ChunkCache.uk(-549260919) + global::ChunkCache.uk(-549260852) + global::ChunkCache.uk(-549259761) + global::ChunkCache.uk(-549259662) + global::ChunkCache.uk(-549259595) + global::ChunkCache.uk(-549259528)
          + global::ChunkCache.uk(-549259461) + global::ChunkCache.uk(-549259394) + global::ChunkCache.uk(-549259359) + global::ChunkCache.uk(-549259292) + global::ChunkCache.uk(-549260249) + global::ChunkCache.uk(-549260182) + global::ChunkCache.uk(-549260115) + global::ChunkCache.uk(-549260016) + global::ChunkCache.uk(-549259949) + global::ChunkCache.uk(-549259882)
          + global::ChunkCache.uk(-549259815) + global::ChunkCache.uk(-549271012) + global::ChunkCache.uk(-549270945) + global::ChunkCache.uk(-549270910) + global::ChunkCache.uk(-549270843) + global::ChunkCache.uk(-549270776) + global::ChunkCache.uk(-549270709) + global::ChunkCache.uk(-549270642) + global::ChunkCache.uk(-549270543) + global::ChunkCache.uk(-549271500)
          + global::ChunkCache.uk(-549271433) + global::ChunkCache.uk(-549271366) + global::ChunkCache.uk(-549271299) + global::ChunkCache.uk(-549271264) + global::ChunkCache.uk(-549271197) + global::ChunkCache.uk(-549271130) + global::ChunkCache.uk(-549271063) + global::ChunkCache.uk(-549269972) + global::ChunkCache.uk(-549269905) + global::ChunkCache.uk(-549269806)
          + global::ChunkCache.uk(-549269739) + global::ChunkCache.uk(-549269672) + global::ChunkCache.uk(-549269605)),
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.DurationReflection.Descriptor, global::TelbeZa.RPC.KernelReflection.Descriptor, global::TelbeZa.RPC.IdentityReflection.Descriptor, global::TelbeZa.RPC.RequeteurReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::TelbeZa.RPC.EnumConnexionProto), typeof(global::TelbeZa.RPC.EnumChampDatabaseProto)}, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ParametresConnexionProto), global::TelbeZa.RPC.ParametresConnexionProto.Parser, new[]{ global::ChunkCache.uk(-549269570), global::ChunkCache.uk(-549269591) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserRequeteSQLRequest), global::TelbeZa.RPC.InitialiserRequeteSQLRequest.Parser, new[]{ global::ChunkCache.uk(-549269548), global::ChunkCache.uk(-549269537), global::ChunkCache.uk(-549269558), global::ChunkCache.uk(-549269515), global::ChunkCache.uk(-549269536) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetMetaTablesRequest), global::TelbeZa.RPC.GetMetaTablesRequest.Parser, new[]{ global::ChunkCache.uk(-549269525), global::ChunkCache.uk(-549270506), global::ChunkCache.uk(-549270527), global::ChunkCache.uk(-549270516) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.MetaTableProto), global::TelbeZa.RPC.MetaTableProto.Parser, new[]{ global::ChunkCache.uk(-549270473), global::ChunkCache.uk(-549270494) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListMetaTableProto), global::TelbeZa.RPC.ListMetaTableProto.Parser, new[]{ global::ChunkCache.uk(-549270483) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListMetaTableProto), global::TelbeZa.RPC.RetourListMetaTableProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetMetaChampsRequest), global::TelbeZa.RPC.GetMetaChampsRequest.Parser, new[]{ global::ChunkCache.uk(-549270440), global::ChunkCache.uk(-549270461), global::ChunkCache.uk(-549270450), global::ChunkCache.uk(-549270407), global::ChunkCache.uk(-549270428) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.MetaChampProto), global::TelbeZa.RPC.MetaChampProto.Parser, new[]{ global::ChunkCache.uk(-549270417), global::ChunkCache.uk(-549270374), global::ChunkCache.uk(-549270395), global::ChunkCache.uk(-549270352), global::ChunkCache.uk(-549270341), global::ChunkCache.uk(-549270362), global::ChunkCache.uk(-549270319), global::ChunkCache.uk(-549270308) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListMetaChampProto), global::TelbeZa.RPC.ListMetaChampProto.Parser, new[]{ global::ChunkCache.uk(-549270329) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListMetaChampProto), global::TelbeZa.RPC.RetourListMetaChampProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDescriptionsRequest), global::TelbeZa.RPC.GetDescriptionsRequest.Parser, new[]{ global::ChunkCache.uk(-549270286), global::ChunkCache.uk(-549270275), global::ChunkCache.uk(-549270296) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TupleStringStringProto), global::TelbeZa.RPC.TupleStringStringProto.Parser, new[]{ global::ChunkCache.uk(-549270253), global::ChunkCache.uk(-549270242) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DescriptionKeyValuePairProto), global::TelbeZa.RPC.DescriptionKeyValuePairProto.Parser, new[]{ global::ChunkCache.uk(-549270263), global::ChunkCache.uk(-549270220) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDescriptionsProto), global::TelbeZa.RPC.GetDescriptionsProto.Parser, new[]{ global::ChunkCache.uk(-549270209) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourGetDescriptionsProto), global::TelbeZa.RPC.RetourGetDescriptionsProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SupprimerTableDWRequest), global::TelbeZa.RPC.SupprimerTableDWRequest.Parser, new[]{ global::ChunkCache.uk(-549270230), global::ChunkCache.uk(-549270187), global::ChunkCache.uk(-549270208) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TesterConnexionRequest), global::TelbeZa.RPC.TesterConnexionRequest.Parser, new[]{ global::ChunkCache.uk(-549270197), global::ChunkCache.uk(-549270154) }, null, null, null, null)
        }));
    }
#endregion

  }
}
#endregion Designer generated code
