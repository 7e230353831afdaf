/*
 * Builds the protobuf file descriptor for three message types (InitialiserRequeteRequest,
 * NbRowsToDisplayProto, ListRetourListStringProto) once per process and exposes it through
 * Descriptor. The static constructor joins a series of string pieces, decodes the result from
 * Base64 into serialized descriptor bytes, and passes those bytes to FromGeneratedCode. It also
 * passes four dependency descriptors and the CLR type information for each message. Reading each
 * dependency's Descriptor makes that type initialise before this one finishes.
 */
#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;
using pbr = global::Google.Protobuf.Reflection;

namespace TelbeZa.RPC {
  /// <summary>
  /// Holder for reflection information.
  /// </summary>
  public static class RequeteurTextReflection {
    #region Descriptor
    /// <summary>
    /// Assigned only by the static constructor and read only through Descriptor.
    /// </summary>
    static Google.Protobuf.Reflection.FileDescriptor fdr;

    /// <summary>
    /// Returns the same instance on every call and never rebuilds it.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return fdr; }
    }

    /// <summary>
    /// If decoding or descriptor building throws here, the runtime raises
    /// TypeInitializationException, and every later access to this class fails the same way for the
    /// rest of the process.
    /// </summary>
    static RequeteurTextReflection() {

      // The pieces are joined in the order listed before decoding, so reordering or dropping one
      // corrupts the bytes or makes FromBase64String throw FormatException. The dependency array
      // covers the wrappers, Kernel, Identity and Requeteur files. The outer nulls mean no
      // file-level enums or extensions. Each inner entry pairs a message type and its parser with
      // its property names: four for the first message and one each for the other two. Its four
      // nulls mean no oneofs, nested enums, extensions or nested messages.
      fdr = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(
          global::ChunkCache.uk(-549273058) +
          global::ChunkCache.uk(-549273023) +
          global::ChunkCache.uk(-549272956) +
          global::ChunkCache.uk(-549272889) +
          global::ChunkCache.uk(-549272822) +
          global::ChunkCache.uk(-549272755) +
          global::ChunkCache.uk(-549272656) +
          global::ChunkCache.uk(-549272589) +
          global::ChunkCache.uk(-549273546) +
          global::ChunkCache.uk(-549273479) +
          global::ChunkCache.uk(-549273412) +
          global::ChunkCache.uk(-549273345) +
          global::ChunkCache.uk(-549273310) +
          global::ChunkCache.uk(-549273243) +
          global::ChunkCache.uk(-549273176) +
          global::ChunkCache.uk(-549273109) + 
          global::ChunkCache.uk(-549272018) +
          global::ChunkCache.uk(-549271919) +
          global::ChunkCache.uk(-549271852) +
          global::ChunkCache.uk(-549271785) +
          global::ChunkCache.uk(-549271718) +
          global::ChunkCache.uk(-549271651) +
          global::ChunkCache.uk(-549271616) +
          global::ChunkCache.uk(-549272573) +
          global::ChunkCache.uk(-549272506) +
          global::ChunkCache.uk(-549272439) +
          global::ChunkCache.uk(-549272372) +
          global::ChunkCache.uk(-549272305) +
          global::ChunkCache.uk(-549272206) +
          global::ChunkCache.uk(-549272139) +
          global::ChunkCache.uk(-549272072) + 
          global::ChunkCache.uk(-549266885) +
          global::ChunkCache.uk(-549266818) +
          global::ChunkCache.uk(-549266783) +
          global::ChunkCache.uk(-549266716) +
          global::ChunkCache.uk(-549266649) +
          global::ChunkCache.uk(-549266582) +
          global::ChunkCache.uk(-549266515) + 
          global::ChunkCache.uk(-549267440) +
          global::ChunkCache.uk(-549267373) +
          global::ChunkCache.uk(-549267306) +
          global::ChunkCache.uk(-549267239) +
          global::ChunkCache.uk(-549267172) +
          global::ChunkCache.uk(-549267105) +
          global::ChunkCache.uk(-549267070) + 
          global::ChunkCache.uk(-549373707) +
          global::ChunkCache.uk(-549267003) +
          global::ChunkCache.uk(-549265912) +
          global::ChunkCache.uk(-549265845)),
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, KernelReflection.Descriptor, IdentityReflection.Descriptor, global::TelbeZa.RPC.RequeteurReflection.Descriptor }, new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
    new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserRequeteRequest), global::TelbeZa.RPC.InitialiserRequeteRequest.Parser, new[]{ global::ChunkCache.uk(-549265814), global::ChunkCache.uk(-549265771), global::ChunkCache.uk(-549265792), global::ChunkCache.uk(-549265781) }, null, null, null, null),
    new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.NbRowsToDisplayProto), global::TelbeZa.RPC.NbRowsToDisplayProto.Parser, new[]{ global::ChunkCache.uk(-549265738) }, null, null, null, null),
    new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListRetourListStringProto), global::TelbeZa.RPC.ListRetourListStringProto.Parser, new[]{ global::ChunkCache.uk(-549265759) }, null, null, null, null)
  }));
    }
    #endregion
  }
}

#endregion Designer generated code
