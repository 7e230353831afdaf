#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information generated from TokenGraphRecuperation.proto</summary>
  public static class TokenGraphRecuperationReflection {
    /// <summary>
    /// Assigned only by the static constructor and never reassigned afterwards.
    /// </summary>
    private static pbr::FileDescriptor gap;

    /// <summary>
    /// Shared by every message type registered below; callers use it for reflection-based
    /// serialization and type lookup.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return gap; }
    }

    /// <summary>
    /// Runs once, on first access to Descriptor; the file descriptor is built from the concatenated
    /// base64 payload and cross-linked to its dependencies in the order listed.
    /// </summary>
    static TokenGraphRecuperationReflection() {
      // The wrappers and identity descriptors must be passed as dependencies, or FromGeneratedCode
      // fails to resolve the field types that reference them. The two response entries declare a
      // second array of names, which Google.Protobuf reads as oneof names, so each response
      // carries one oneof.
      gap = pbr::FileDescriptor.FromGeneratedCode(System.Convert.FromBase64String(
          global::ChunkCache.uk(-549296647) +
      global::ChunkCache.uk(-549291460) + global::ChunkCache.uk(-549291393) +
      global::ChunkCache.uk(-549291358) + global::ChunkCache.uk(-549291291) + global::ChunkCache.uk(-549291224) +
      global::ChunkCache.uk(-549291157) + global::ChunkCache.uk(-549291090) + global::ChunkCache.uk(-549292015) +
      global::ChunkCache.uk(-549291948) + global::ChunkCache.uk(-549291881) + global::ChunkCache.uk(-549291814) +
      global::ChunkCache.uk(-549291747) + global::ChunkCache.uk(-549291712) + global::ChunkCache.uk(-549291645) +
      global::ChunkCache.uk(-549291578) + global::ChunkCache.uk(-549290487) + global::ChunkCache.uk(-549290420) +
      global::ChunkCache.uk(-549290353) + global::ChunkCache.uk(-549290254) + global::ChunkCache.uk(-549290187)),
      new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::MyIdentity.RPC.IdentityReflection.Descriptor, },
      new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TokenUnprotectedRequest), global::TelbeZa.RPC.TokenUnprotectedRequest.Parser, new[]{ global::ChunkCache.uk(-549290128) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TokenProtectedMessage), global::TelbeZa.RPC.TokenProtectedMessage.Parser, new[]{ global::ChunkCache.uk(-549290117) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetProtectedTokenResponse), global::TelbeZa.RPC.GetProtectedTokenResponse.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549290138) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetUnProtectedTokenResponse), global::TelbeZa.RPC.GetUnProtectedTokenResponse.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549290138) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null)
          }));
    }
  }
}
#endregion
