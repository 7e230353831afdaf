#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {
/// <summary>Holder for reflection information of the persistence center messages</summary>
public static class PersistanceCenterReflection {

  #region Descriptor
  /// <summary>File descriptor for the persistence center messages</summary>
  public static pbr::FileDescriptor Descriptor {
    // Returns the field set by the static constructor. The runtime finishes the type initializer
    // before any static member runs, so this getter never sees the field unassigned. If the
    // constructor threw, every later access to this type raises TypeInitializationException
    // instead of returning null, and every generated message class that reads its descriptor
    // through here fails the same way.
    get { return descriptor; }
  }
  /// <summary>
  /// Written only by the static constructor in the shown code and never reassigned afterwards. One
  /// FileDescriptor instance is therefore shared by every message type declared in this file.
  /// Keeping the field private means callers can read it only through the getter and cannot swap it
  /// for another descriptor.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// The order of steps matters: the bytes must be fully decoded before FromGeneratedCode can parse
  /// them, and the dependency descriptors must exist before this one is cross-linked against them.
  /// The runtime guarantees that this constructor runs at most once, even when several threads
  /// touch the class at the same moment. A failure anywhere here leaves the type unusable for the
  /// lifetime of the application domain.
  /// </summary>
  static PersistanceCenterReflection() {
    // The pieces are joined strictly in the order written, and that order determines the bytes
    // produced, so reordering, dropping or duplicating a piece changes or corrupts the decoded
    // descriptor. Base64 turns every 4 characters into 3 bytes, so a joined text of 8 characters
    // with no padding would decode to 6 bytes. Convert.FromBase64String throws FormatException if
    // the joined text is not valid Base64, for example when its length is not a multiple of four
    // or it contains an illegal character.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          global::StringCache.bp(849319261) + global::StringCache.bp(849319184) + global::StringCache.bp(849319379) + global::StringCache.bp(849319318) + global::StringCache.bp(849318985) + global::StringCache.bp(849318924) + global::StringCache.bp(849319119) + global::StringCache.bp(849319042) + global::StringCache.bp(849319749) + global::StringCache.bp(849319928) + global::StringCache.bp(849319867) + global::StringCache.bp(849319550) + global::StringCache.bp(849319473) + global::StringCache.bp(849319668) + global::StringCache.bp(849319607) + global::StringCache.bp(849318250) + global::StringCache.bp(849318189) + global::StringCache.bp(849318368) + global::StringCache.bp(849318307) + global::StringCache.bp(849317990) + global::StringCache.bp(849317913) + global::StringCache.bp(849318108) + global::StringCache.bp(849318047) + global::StringCache.bp(849318738) + global::StringCache.bp(849318677) + global::StringCache.bp(849318856) + global::StringCache.bp(849318795) + global::StringCache.bp(849318478) + global::StringCache.bp(849318401) + global::StringCache.bp(849318596) + global::StringCache.bp(849318535) + global::StringCache.bp(849321274) + global::StringCache.bp(849321469) + global::StringCache.bp(849321392) + global::StringCache.bp(849321075) + global::StringCache.bp(849321014) + global::StringCache.bp(849321193) + global::StringCache.bp(849321132) + global::StringCache.bp(849321839) + global::StringCache.bp(849321762) + global::StringCache.bp(849321957) + global::StringCache.bp(849321880) + global::StringCache.bp(849321563) + global::StringCache.bp(849321502) + global::StringCache.bp(849321681) + global::StringCache.bp(849321620) + global::StringCache.bp(849320279) + global::StringCache.bp(849320202) + global::StringCache.bp(849320397) + global::StringCache.bp(849320320) + global::StringCache.bp(849320003) + global::StringCache.bp(849319942) + global::StringCache.bp(849320121) + global::StringCache.bp(849320828) + global::StringCache.bp(849320767) + global::StringCache.bp(849320946) + global::StringCache.bp(849320885) + global::StringCache.bp(849320552) + global::StringCache.bp(849320491) + global::StringCache.bp(849320686) + global::StringCache.bp(849320609) + global::StringCache.bp(849315172) + global::StringCache.bp(849315111) + global::StringCache.bp(849315290) + global::StringCache.bp(849315229) + global::StringCache.bp(849314896) + global::StringCache.bp(849314835) + global::StringCache.bp(849315030) + global::StringCache.bp(849314953) + global::StringCache.bp(849315660) + global::StringCache.bp(849315599) + global::StringCache.bp(849315778) + global::StringCache.bp(849315717) + global::StringCache.bp(849315384) + global::StringCache.bp(849315579) + global::StringCache.bp(849315518) + global::StringCache.bp(849314161) + global::StringCache.bp(849314100) + global::StringCache.bp(849314295) + global::StringCache.bp(849314218) + global::StringCache.bp(849313901) + global::StringCache.bp(849313824) + global::StringCache.bp(849314019) + global::StringCache.bp(849313958) + global::StringCache.bp(849314649) + global::StringCache.bp(849314588) + global::StringCache.bp(849314783) + global::StringCache.bp(849318535) + global::StringCache.bp(849314706) + global::StringCache.bp(849314389) + global::StringCache.bp(849314312) + global::StringCache.bp(849314507) + global::StringCache.bp(849314446) + global::StringCache.bp(849317185) + global::StringCache.bp(849317124) + global::StringCache.bp(849317319) + global::StringCache.bp(849316986) + global::StringCache.bp(849316925) + global::StringCache.bp(849317104) + global::StringCache.bp(849317043) + global::StringCache.bp(849317750) + global::StringCache.bp(849317673) + global::StringCache.bp(849317868) + global::StringCache.bp(849317807) + global::StringCache.bp(849317474) + global::StringCache.bp(849317413) + global::StringCache.bp(849317592) + global::StringCache.bp(849317531) + global::StringCache.bp(849316190) + global::StringCache.bp(849316113) + global::StringCache.bp(849316308) + global::StringCache.bp(849316247) + global::StringCache.bp(849315914) + global::StringCache.bp(849315853) + global::StringCache.bp(849316032) + global::StringCache.bp(849315971) + global::StringCache.bp(849316678) + global::StringCache.bp(849316857) + global::StringCache.bp(849316796) + global::StringCache.bp(849316479) + global::StringCache.bp(849316402) + global::StringCache.bp(849316597) + global::StringCache.bp(849316520) + global::StringCache.bp(849327467) + global::StringCache.bp(849327406) + global::StringCache.bp(849327585) + global::StringCache.bp(849327524) + global::StringCache.bp(849327207) + global::StringCache.bp(849327130) + global::StringCache.bp(849327325) + global::StringCache.bp(849327248) + global::StringCache.bp(849327955)));
    // Reading the four dependency Descriptor properties runs their static constructors first, so
    // the Timestamp, wrapper, Identity and Kernel descriptors are built before this one links to
    // them. The dependency array has to correspond to the imports recorded in the serialized
    // bytes. The outer GeneratedClrTypeInfo passes null for file-level enums and extensions and
    // lists 24 message entries, matched by position to the message types in the descriptor. Within
    // each entry, the string array gives one property name per field, so RecipientFileDTOProto
    // maps six fields, and the four response types that also pass a one-element fourth array each
    // declare one oneof and reuse identical name arguments.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, IdentityReflection.Descriptor, KernelReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DownloadDTOProto), global::TelbeZa.RPC.DownloadDTOProto.Parser, new[]{ global::StringCache.bp(849327950), global::StringCache.bp(849327929), global::StringCache.bp(849327924) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RecipientFileDTOProto), global::TelbeZa.RPC.RecipientFileDTOProto.Parser, new[]{ global::StringCache.bp(849327919), global::StringCache.bp(849327898), global::StringCache.bp(849327893), global::StringCache.bp(849327872), global::StringCache.bp(849328123), global::StringCache.bp(849328118) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.FileDTOProto), global::TelbeZa.RPC.FileDTOProto.Parser, new[]{ global::StringCache.bp(849328097), global::StringCache.bp(849328092), global::StringCache.bp(849328087), global::StringCache.bp(849328066), global::StringCache.bp(849328061), global::StringCache.bp(849328040), global::StringCache.bp(849328035), global::StringCache.bp(849328030) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExecutionDTOProto), global::TelbeZa.RPC.ExecutionDTOProto.Parser, new[]{ global::StringCache.bp(849328009), global::StringCache.bp(849328004), global::StringCache.bp(849327743), global::StringCache.bp(849327722), global::StringCache.bp(849327717), global::StringCache.bp(849327696), global::StringCache.bp(849327691) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DistributionDTOProto), global::TelbeZa.RPC.DistributionDTOProto.Parser, new[]{ global::StringCache.bp(849327686), global::StringCache.bp(849327665), global::StringCache.bp(849327660), global::StringCache.bp(849327655), global::StringCache.bp(849327634) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IdDistributionProto), global::TelbeZa.RPC.IdDistributionProto.Parser, new[]{ global::StringCache.bp(849327629) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DistributionDTOProtoResponse), global::TelbeZa.RPC.DistributionDTOProtoResponse.Parser, new[]{ global::StringCache.bp(849327864), global::StringCache.bp(849327861) }, new[]{ global::StringCache.bp(849327832) }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.HistoriqueVersionCenterDTOProto), global::TelbeZa.RPC.HistoriqueVersionCenterDTOProto.Parser, new[]{ global::StringCache.bp(849327829), global::StringCache.bp(849327808), global::StringCache.bp(849327803) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListHistoriqueVersionCenterDTOProto), global::TelbeZa.RPC.ListHistoriqueVersionCenterDTOProto.Parser, new[]{ global::StringCache.bp(849327798) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExecutionHistoriqueCenterDTOProto), global::TelbeZa.RPC.ExecutionHistoriqueCenterDTOProto.Parser, new[]{ global::StringCache.bp(849327777), global::StringCache.bp(849327772) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetHistoriqueVersionsCenterResponse), global::TelbeZa.RPC.GetHistoriqueVersionsCenterResponse.Parser, new[]{ global::StringCache.bp(849327864), global::StringCache.bp(849327767) }, new[]{ global::StringCache.bp(849327832) }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SupprimerVersionCenterRequest), global::TelbeZa.RPC.SupprimerVersionCenterRequest.Parser, new[]{ global::StringCache.bp(849326451), global::StringCache.bp(849326446), global::StringCache.bp(849326425), global::StringCache.bp(849326420) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UserCenterProto), global::TelbeZa.RPC.UserCenterProto.Parser, new[]{ global::StringCache.bp(849326415), global::StringCache.bp(849326394) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDistributionsByUserLoginResponse), global::TelbeZa.RPC.GetDistributionsByUserLoginResponse.Parser, new[]{ global::StringCache.bp(849327864), global::StringCache.bp(849326389) }, new[]{ global::StringCache.bp(849327832) }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListDistributionExecutionDTOProto), global::TelbeZa.RPC.ListDistributionExecutionDTOProto.Parser, new[]{ global::StringCache.bp(849326357) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.PasserDiffusionAsReadRequest), global::TelbeZa.RPC.PasserDiffusionAsReadRequest.Parser, new[]{ global::StringCache.bp(849326336), global::StringCache.bp(849326587) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetFichierATelechargerRequest), global::TelbeZa.RPC.GetFichierATelechargerRequest.Parser, new[]{ global::StringCache.bp(849326582), global::StringCache.bp(849326561), global::StringCache.bp(849326556) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetFichierATelechargerResponse), global::TelbeZa.RPC.GetFichierATelechargerResponse.Parser, new[]{ global::StringCache.bp(849327864), global::StringCache.bp(849326551) }, new[]{ global::StringCache.bp(849327832) }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DistributionExecutionDTOProto), global::TelbeZa.RPC.DistributionExecutionDTOProto.Parser, new[]{ global::StringCache.bp(849326526), global::StringCache.bp(849326505), global::StringCache.bp(849326500), global::StringCache.bp(849326495), global::StringCache.bp(849326474), global::StringCache.bp(849326469) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.FileExecutionDTOProto), global::TelbeZa.RPC.FileExecutionDTOProto.Parser, new[]{ global::StringCache.bp(849326192), global::StringCache.bp(849326187), global::StringCache.bp(849326182), global::StringCache.bp(849326161), global::StringCache.bp(849326156) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DistributionFileDTOProto), global::TelbeZa.RPC.DistributionFileDTOProto.Parser, new[]{ global::StringCache.bp(849326151), global::StringCache.bp(849326130), global::StringCache.bp(849326125) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetFavoritesRequest), global::TelbeZa.RPC.GetFavoritesRequest.Parser, new[]{ global::StringCache.bp(849326104) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetFavoritesResponse), global::TelbeZa.RPC.GetFavoritesResponse.Parser, new[]{ global::StringCache.bp(849326099) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.FavoritProto), global::TelbeZa.RPC.FavoritProto.Parser, new[]{ global::StringCache.bp(849326094), global::StringCache.bp(849326329) }, null, null, null, null)
        }));
  }
  #endregion

}
}

#endregion Designer generated code
