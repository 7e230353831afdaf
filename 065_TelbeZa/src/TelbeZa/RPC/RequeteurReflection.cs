#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information of the Requeteur messages</summary>
  public static class RequeteurReflection {

    #region Descriptor
    /// <summary>File descriptor for the Requeteur messages</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this is a static member access, so the static constructor runs before the first
      // return and callers never see the field unset. If building failed, every read throws
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never reassigned afterwards, so every caller
    /// gets the same FileDescriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once, under its type-initialization lock, so concurrent first
    /// reads of Descriptor cannot build two descriptors.
    /// </summary>
    static RequeteurReflection() {
      // Joins the ChunkCache.uk results in the order written and decodes the text from Base64;
      // reordering or dropping a call corrupts the bytes, and malformed text makes
      // Convert.FromBase64String throw FormatException. The three dependencies must name the files
      // the descriptor imports, in the same order, or building fails. The ten type-info entries
      // must follow the descriptor's message order, and each name array must follow that message's
      // field order. RetourCurrentProto, RetourListListObjectProto, RetourListObjectProto and
      // GetTableDonneeResponse also register one oneof name. A null means no nested enums,
      // extensions or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(global::ChunkCache.uk(-549262733) + global::ChunkCache.uk(-549262666) + global::ChunkCache.uk(-549262599) + global::ChunkCache.uk(-549262532) + global::ChunkCache.uk(-549262465) + global::ChunkCache.uk(-549262430) + global::ChunkCache.uk(-549262363) + global::ChunkCache.uk(-549263320) + global::ChunkCache.uk(-549263253) + global::ChunkCache.uk(-549263186)
          + global::ChunkCache.uk(-549263087) + global::ChunkCache.uk(-549263020) + global::ChunkCache.uk(-549262953) + global::ChunkCache.uk(-549262886) + global::ChunkCache.uk(-549261795) + global::ChunkCache.uk(-549261760) + global::ChunkCache.uk(-549261693) + global::ChunkCache.uk(-549261626) + global::ChunkCache.uk(-549261559) + global::ChunkCache.uk(-549261492)
          + global::ChunkCache.uk(-549261425) + global::ChunkCache.uk(-549261326) + global::ChunkCache.uk(-549262283) + global::ChunkCache.uk(-549262216) + global::ChunkCache.uk(-549262149) + global::ChunkCache.uk(-549262082) + global::ChunkCache.uk(-549262047) + global::ChunkCache.uk(-549261980) + global::ChunkCache.uk(-549261913) + global::ChunkCache.uk(-549261846)
          + global::ChunkCache.uk(-549264851) + global::ChunkCache.uk(-549264752)),
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::TelbeZa.RPC.KernelReflection.Descriptor, global::TelbeZa.RPC.IdentityReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IReadOnlyEnregistrementProto), global::TelbeZa.RPC.IReadOnlyEnregistrementProto.Parser, new[]{ global::ChunkCache.uk(-549264761) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListErreurEnregistrementProto), global::TelbeZa.RPC.RetourListErreurEnregistrementProto.Parser, new[]{ global::ChunkCache.uk(-549264718), global::ChunkCache.uk(-549264707) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.PageProto), global::TelbeZa.RPC.PageProto.Parser, new[]{ global::ChunkCache.uk(-549264728) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourCurrentProto), global::TelbeZa.RPC.RetourCurrentProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListListObjectProto), global::TelbeZa.RPC.RetourListListObjectProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListObjectProto), global::TelbeZa.RPC.RetourListObjectProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListListObjectProto), global::TelbeZa.RPC.ListListObjectProto.Parser, new[]{ global::ChunkCache.uk(-549264685) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetTableDonneeResponse), global::TelbeZa.RPC.GetTableDonneeResponse.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549264674) }, new[]{global::ChunkCache.uk(-549393759)}, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InfoGetDonneesProto), global::TelbeZa.RPC.InfoGetDonneesProto.Parser, new[]{ global::ChunkCache.uk(-549264653), global::ChunkCache.uk(-549264642) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CreerChampsSourceRequest), global::TelbeZa.RPC.CreerChampsSourceRequest.Parser, new[]{ global::ChunkCache.uk(-549264663) }, null, null, null, null)
        }));
    }
    #endregion
}

}

#endregion Designer generated code
