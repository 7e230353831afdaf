/*
 * Builds a protobuf file descriptor once, when the class is first used, from Base64 bytes
 * assembled out of ChunkCache.Get pieces. It links that descriptor to the wrappers, timestamp and
 * MyIdentity identity descriptors and maps two enums and two message types to their CLR classes
 * and parsers.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information generated from V2/Kernel/TelbeZa.RPC/OperationEnCours.proto</summary>
  public static class OperationEnCoursReflection {
    #region Descriptor
    /// <summary>
    /// Assigned only by the static constructor, which the runtime runs before the first read of
    /// Descriptor, so callers never see it unassigned.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static OperationEnCoursReflection() {
      // The joined pieces must form valid Base64 in this exact order; otherwise FromBase64String
      // throws and every later use of the class fails with a TypeInitializationException. The
      // dependency descriptors must load first because the decoded descriptor refers to their
      // types. Each property-name array is matched by position to its message's fields, so
      // OperationsEnCoursProto gets two names and TacheEnCoursProto gets nine.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(
          global::System.Convert.FromBase64String(
              global::ChunkCache.Get(-549443468) + global::ChunkCache.Get(-549443401) + global::ChunkCache.Get(-549443334) + global::ChunkCache.Get(-549443267) + global::ChunkCache.Get(-549443232) +
              global::ChunkCache.Get(-549443165) + global::ChunkCache.Get(-549443098) + global::ChunkCache.Get(-549442007) + global::ChunkCache.Get(-549441940) + global::ChunkCache.Get(-549441873) +
              global::ChunkCache.Get(-549441774) + global::ChunkCache.Get(-549441707) + global::ChunkCache.Get(-549441640) + global::ChunkCache.Get(-549441573) + global::ChunkCache.Get(-549442530) +
              global::ChunkCache.Get(-549442495) + global::ChunkCache.Get(-549442428) + global::ChunkCache.Get(-549442361) + global::ChunkCache.Get(-549442294) + global::ChunkCache.Get(-549442227) +
              global::ChunkCache.Get(-549442128) + global::ChunkCache.Get(-549442061) + global::ChunkCache.Get(-549445066) + global::ChunkCache.Get(-549444999) + global::ChunkCache.Get(-549444932) +
              global::ChunkCache.Get(-549444865) + global::ChunkCache.Get(-549444830) + global::ChunkCache.Get(-549444763)),
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::MyIdentity.RPC.IdentityReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::TelbeZa.RPC.EnumTypeTacheProto), typeof(global::TelbeZa.RPC.EnumEtatProgressionProto), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.OperationsEnCoursProto), global::TelbeZa.RPC.OperationsEnCoursProto.Parser, new[]{ global::ChunkCache.Get(-549444736), global::ChunkCache.Get(-549444725) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TacheEnCoursProto), global::TelbeZa.RPC.TacheEnCoursProto.Parser, new[]{ global::ChunkCache.Get(-549444682), global::ChunkCache.Get(-549444703),  global::ChunkCache.Get(-549444692),  global::ChunkCache.Get(-549444649),  global::ChunkCache.Get(-549444670),  global::ChunkCache.Get(-549444659),  global::ChunkCache.Get(-549444616),  global::ChunkCache.Get(-549444637),  global::ChunkCache.Get(-549444626) }, null, null, null, null)
          }));
    }
    #endregion

    /// <summary>
    /// Returns the cached descriptor, so message classes share one instance instead of parsing the
    /// bytes again.
    /// </summary>
    public static pbr::FileDescriptor Descriptor => descriptor;
  }
}
#endregion Designer generated code
