/*
 * Builds the protobuf FileDescriptor for the streaming message types once per process and exposes
 * it through a read-only property. The static constructor joins string pieces into one Base64
 * text, decodes it into the serialized descriptor bytes, and hands those bytes to
 * FileDescriptor.FromGeneratedCode with four dependency descriptors: the well-known wrappers and
 * three other RPC reflection classes. It also binds ten message classes to their parsers and
 * property names, and three of them to oneof names, so protobuf reflection can connect descriptor
 * fields to CLR properties. Descriptor returns only the field the constructor filled.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information generated from Streaming.proto</summary>
  public static class StreamingReflection {

    #region Descriptor
    /// <summary>
    /// Assigned only in the static constructor, so it is set before any read through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor fsu;
    /// <summary>
    /// The runtime runs a static constructor once, on first use of the type, and blocks other
    /// threads until it finishes. If the Base64 decode or the descriptor build throws, the
    /// exception surfaces as a TypeInitializationException, and the type stays unusable for the
    /// rest of the process.
    /// </summary>
    static StreamingReflection() {
      // Reading each dependency's Descriptor runs that class's own static initialisation first, so
      // those descriptors exist before this one is built. In the GeneratedClrTypeInfo list, the
      // two leading nulls mean no top-level enums or extensions. The message entries must follow
      // the order of the messages in the serialized file, and each name array must follow that
      // message's field order. For example, NomEtChemin lists two names, one for each of its two
      // fields, in field order. A mismatch makes protobuf reflection fail or bind fields to the
      // wrong properties.
      fsu = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(
          global::ChunkCache.uk(-549295324) + global::ChunkCache.uk(-549295257) + global::ChunkCache.uk(-549295190) + global::ChunkCache.uk(-549295123) + global::ChunkCache.uk(-549296048) + global::ChunkCache.uk(-549295981) + global::ChunkCache.uk(-549295914) + global::ChunkCache.uk(-549295847) + global::ChunkCache.uk(-549295780) + global::ChunkCache.uk(-549295713) + global::ChunkCache.uk(-549295678) + global::ChunkCache.uk(-549294587) + global::ChunkCache.uk(-549294520) + global::ChunkCache.uk(-549294453) + global::ChunkCache.uk(-549294386) + global::ChunkCache.uk(-549294287) + global::ChunkCache.uk(-549294220) + global::ChunkCache.uk(-549294153) + global::ChunkCache.uk(-549294086) + global::ChunkCache.uk(-549295043) + global::ChunkCache.uk(-549295008) + global::ChunkCache.uk(-549394946) + global::ChunkCache.uk(-549294941) + global::ChunkCache.uk(-549294874) + global::ChunkCache.uk(-549294807) + global::ChunkCache.uk(-549294740) + global::ChunkCache.uk(-549294673) + global::ChunkCache.uk(-549297646) + global::ChunkCache.uk(-549297579) + global::ChunkCache.uk(-549297512) + global::ChunkCache.uk(-549297445) + global::ChunkCache.uk(-549297378) + global::ChunkCache.uk(-549297343) + global::ChunkCache.uk(-549297276) + global::ChunkCache.uk(-549297209) + global::ChunkCache.uk(-549298166) + global::ChunkCache.uk(-549298099) + global::ChunkCache.uk(-549298000) + global::ChunkCache.uk(-549297933) + global::ChunkCache.uk(-549297866) + global::ChunkCache.uk(-549297799) + global::ChunkCache.uk(-549297732) + global::ChunkCache.uk(-549297665) + global::ChunkCache.uk(-549296606) + global::ChunkCache.uk(-549296539) + global::ChunkCache.uk(-549296472) + global::ChunkCache.uk(-549296405) + global::ChunkCache.uk(-549296338) + global::ChunkCache.uk(-549296239) + global::ChunkCache.uk(-549265845)), new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::TelbeZa.RPC.KernelReflection.Descriptor, global::TelbeZa.RPC.PersistanceMySystemReflection.Descriptor, global::TelbeZa.RPC.IdentityReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserStreamingRequest), global::TelbeZa.RPC.InitialiserStreamingRequest.Parser, new[]{ global::ChunkCache.uk(-549296172) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DupliquerRepertoireRequest), global::TelbeZa.RPC.DupliquerRepertoireRequest.Parser, new[]{ global::ChunkCache.uk(-549296161), global::ChunkCache.uk(-549296182), global::ChunkCache.uk(-549296139) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InformationFichierRequest), global::TelbeZa.RPC.InformationFichierRequest.Parser, new[]{ global::ChunkCache.uk(-549296160), global::ChunkCache.uk(-549296149), global::ChunkCache.uk(-549297130) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InformationDiffusionRequest), global::TelbeZa.RPC.InformationDiffusionRequest.Parser, new[]{ global::ChunkCache.uk(-549297151), global::ChunkCache.uk(-549297140), global::ChunkCache.uk(-549297097) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.NomEtChemin), global::TelbeZa.RPC.NomEtChemin.Parser, new[]{ global::ChunkCache.uk(-549297118), global::ChunkCache.uk(-549297107) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.EnvoyerFichierResponse), global::TelbeZa.RPC.EnvoyerFichierResponse.Parser, new[]{ global::ChunkCache.uk(-549297064), global::ChunkCache.uk(-549297078) }, new[]{ global::ChunkCache.uk(-549297055) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RecevoirFichierAvecNomRequest), global::TelbeZa.RPC.RecevoirFichierAvecNomRequest.Parser, new[]{ global::ChunkCache.uk(-549296996), global::ChunkCache.uk(-549297017), global::ChunkCache.uk(-549296974) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RecevoirFichierAvecNomResponse), global::TelbeZa.RPC.RecevoirFichierAvecNomResponse.Parser, new[]{ global::ChunkCache.uk(-549296963) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.EnvoyerFichierRequest), global::TelbeZa.RPC.EnvoyerFichierRequest.Parser, new[]{ global::ChunkCache.uk(-549296984), global::ChunkCache.uk(-549296959) }, new[]{ global::ChunkCache.uk(-549296947) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DiffuserFichierRequest), global::TelbeZa.RPC.DiffuserFichierRequest.Parser, new[]{ global::ChunkCache.uk(-549296920), global::ChunkCache.uk(-549296959) }, new[]{ global::ChunkCache.uk(-549296893) }, null, null, null)
          }));
    }

    /// <summary>
    /// Reading this property triggers the static constructor if it has not run yet. Other
    /// reflection classes can pass it as a dependency in the same way that this file passes the
    /// four it uses.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return fsu; }
    }
    #endregion

  }
}

#endregion Designer generated code
