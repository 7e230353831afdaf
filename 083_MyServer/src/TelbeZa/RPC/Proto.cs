/*
 * Declares protobuf enumerations for language and connection state used by the gRPC layer, with
 * the listed warnings silenced.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using grpc = global::Grpc.Core;
namespace TelbeZa.RPC {

  #region Enumerations

  public enum EnumLangueProto {
    /// <summary>
    /// Proto3 reads an unset enum field as zero, so Francais is the default language and
    /// NonConnected the default state.
    /// </summary>
    [pbr::OriginalName("Francais")] Francais = 0,
    [pbr::OriginalName("Anglais")] Anglais = 1,
    [pbr::OriginalName("Gray")] Gray = 2,
  }

  public enum EnumEtatConnexionProto {
    [pbr::OriginalName("NonConnected")] NonConnected = 0,
    [pbr::OriginalName("Connected")] Connected = 1,
  }

  #endregion

}

#endregion Designer generated code
