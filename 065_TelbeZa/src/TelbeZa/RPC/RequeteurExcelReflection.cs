/*
 * Builds and publishes the protobuf file descriptor for RequeteurExcel.proto. The static
 * constructor joins string pieces into one Base64 text and decodes it into serialized descriptor
 * bytes. It then hands those bytes to FileDescriptor.FromGeneratedCode, together with four
 * dependency descriptors and CLR binding data for ten message types. The Descriptor property
 * returns the finished result. The descriptor is built once on first use of the class, and the
 * dependency classes are initialized before it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace TelbeZa.RPC {
  /// <summary>Holder for reflection information generated from RequeteurExcel.proto</summary>
  public static class RequeteurExcelReflection {

    #region Descriptor
    /// <summary>File descriptor for RequeteurExcel.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The CLR runs the static constructor before this getter first executes, so callers see the
      // fully built descriptor. If that constructor threw, every access here throws
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// In the shown code this is written only by the static constructor, so it is effectively set
    /// once and then only read.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once per application domain under the CLR's type-initialization guarantee, so
    /// concurrent first accesses cannot build two descriptors. Any exception raised here, such as
    /// malformed Base64 or descriptor bytes that fail to parse, leaves the whole class unusable for
    /// the rest of the process.
    /// </summary>
    static RequeteurExcelReflection() {
      // The pieces are concatenated in the listed order before decoding, because Base64 is decoded
      // over the whole joined string. Reordering, dropping or duplicating a piece either makes
      // Convert.FromBase64String throw FormatException or yields bytes that no longer parse as the
      // expected descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            global::ChunkCache.uk(-549289897), global::ChunkCache.uk(-549289830), global::ChunkCache.uk(-549289763), global::ChunkCache.uk(-549289728),
            global::ChunkCache.uk(-549289661), global::ChunkCache.uk(-549289594), global::ChunkCache.uk(-549289527), global::ChunkCache.uk(-549288436),
            global::ChunkCache.uk(-549288369), global::ChunkCache.uk(-549288270), global::ChunkCache.uk(-549288203), global::ChunkCache.uk(-549288136),
            global::ChunkCache.uk(-549288069), global::ChunkCache.uk(-549288002), global::ChunkCache.uk(-549287967), global::ChunkCache.uk(-549288924),
            global::ChunkCache.uk(-549288857), global::ChunkCache.uk(-549288790), global::ChunkCache.uk(-549288723), global::ChunkCache.uk(-549288624),
            global::ChunkCache.uk(-549288557), global::ChunkCache.uk(-549288490), global::ChunkCache.uk(-549283303), global::ChunkCache.uk(-549283236),
            global::ChunkCache.uk(-549283169), global::ChunkCache.uk(-549283134), global::ChunkCache.uk(-549283067), global::ChunkCache.uk(-549283000),
            global::ChunkCache.uk(-549282933), global::ChunkCache.uk(-549282866), global::ChunkCache.uk(-549283791), global::ChunkCache.uk(-549283724),
            global::ChunkCache.uk(-549283657), global::ChunkCache.uk(-549283590), global::ChunkCache.uk(-549283523), global::ChunkCache.uk(-549283488),
            global::ChunkCache.uk(-549283421), global::ChunkCache.uk(-549283354), global::ChunkCache.uk(-549282263), global::ChunkCache.uk(-549282196),
            global::ChunkCache.uk(-549282129), global::ChunkCache.uk(-549282030), global::ChunkCache.uk(-549281963), global::ChunkCache.uk(-549281896),
            global::ChunkCache.uk(-549281829), global::ChunkCache.uk(-549282786), global::ChunkCache.uk(-549282751), global::ChunkCache.uk(-549282684),
            global::ChunkCache.uk(-549282617), global::ChunkCache.uk(-549282550), global::ChunkCache.uk(-549282483), global::ChunkCache.uk(-549412887),
            global::ChunkCache.uk(-549282384), global::ChunkCache.uk(-549282317), global::ChunkCache.uk(-549285322), global::ChunkCache.uk(-549285255),
            global::ChunkCache.uk(-549285188), global::ChunkCache.uk(-549285121), global::ChunkCache.uk(-549285086), global::ChunkCache.uk(-549285019),
            global::ChunkCache.uk(-549284952), global::ChunkCache.uk(-549284885), global::ChunkCache.uk(-549285842), global::ChunkCache.uk(-549285743),
            global::ChunkCache.uk(-549285676), global::ChunkCache.uk(-549285609), global::ChunkCache.uk(-549285542), global::ChunkCache.uk(-549285475),
            global::ChunkCache.uk(-549285440), global::ChunkCache.uk(-549284349), global::ChunkCache.uk(-549284282), global::ChunkCache.uk(-549284215),
            global::ChunkCache.uk(-549284148), global::ChunkCache.uk(-549284081), global::ChunkCache.uk(-549283982), global::ChunkCache.uk(-549283915)));
      // The dependency array must match the imports recorded in the serialized descriptor, and
      // reading each dependency's Descriptor first initializes that class. In the outer
      // GeneratedClrTypeInfo, the two nulls mean no file-level enums or extensions. The nested
      // array binds each proto message, in file order, to its CLR type, parser and property names.
      // Property names are matched to fields by position, so InitialiserRequeteExcelRequest maps
      // four fields, ZoneProto and InfoGetDonneesExcelProto map five each, and GetDonneesRequest
      // maps two. RetourListZoneProto and RetourInfoGetDonneesExcelProto also pass a oneof name
      // array, since each declares one oneof.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::MyIdentity.RPC.KernelReflection.Descriptor, global::MyIdentity.RPC.IdentityReflection.Descriptor, global::TelbeZa.RPC.RequeteurReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserRequeteExcelRequest), global::TelbeZa.RPC.InitialiserRequeteExcelRequest.Parser, new[]{ global::ChunkCache.uk(-549283932), global::ChunkCache.uk(-549283921), global::ChunkCache.uk(-549283878), global::ChunkCache.uk(-549283899) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetFeuillesEtZonesRequest), global::TelbeZa.RPC.GetFeuillesEtZonesRequest.Parser, new[]{ global::ChunkCache.uk(-549283856) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RecupererValeursZoneRequest), global::TelbeZa.RPC.RecupererValeursZoneRequest.Parser, new[]{ global::ChunkCache.uk(-549283845) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ZoneProto), global::TelbeZa.RPC.ZoneProto.Parser, new[]{ global::ChunkCache.uk(-549283866), global::ChunkCache.uk(-549284847), global::ChunkCache.uk(-549284836), global::ChunkCache.uk(-549284857), global::ChunkCache.uk(-549284814) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListZoneProto), global::TelbeZa.RPC.ListZoneProto.Parser, new[]{ global::ChunkCache.uk(-549284803) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListZoneProto), global::TelbeZa.RPC.RetourListZoneProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IsFeuilleExisteRequest), global::TelbeZa.RPC.IsFeuilleExisteRequest.Parser, new[]{ global::ChunkCache.uk(-549284824) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDonneesRequest), global::TelbeZa.RPC.GetDonneesRequest.Parser, new[]{ global::ChunkCache.uk(-549284781), global::ChunkCache.uk(-549284770) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InfoGetDonneesExcelProto), global::TelbeZa.RPC.InfoGetDonneesExcelProto.Parser, new[]{ global::ChunkCache.uk(-549284791), global::ChunkCache.uk(-549284748), global::ChunkCache.uk(-549284737), global::ChunkCache.uk(-549284758), global::ChunkCache.uk(-549284715) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourInfoGetDonneesExcelProto), global::TelbeZa.RPC.RetourInfoGetDonneesExcelProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
