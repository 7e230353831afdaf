#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.ExtensionManagerAPI.RPC {

  /// <summary>Holder for reflection information generated from Protos/ExtensionManagerAPI.proto</summary>
  public static class ExtensionManagerAPIReflection {

    #region Descriptor
    /// <summary>
    /// Assigned only inside the static constructor. The CLR runs that constructor once,
    /// thread-safely, before any static member is first used, so readers of Descriptor never see
    /// this field still null. If building the descriptor throws, the type is left unusable: that
    /// access and every later one fail with TypeInitializationException instead of returning null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Entry point used by the message classes and by protobuf reflection to look up the schema's
    /// messages, fields, oneofs and service methods.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached instance without rebuilding it, so every caller shares one
      // FileDescriptor. Identity comparisons between descriptors obtained from here therefore
      // hold.
      get { return descriptor; }
    }

    /// <summary>
    /// Runs in a fixed order: decode the text into bytes, read the wrappers dependency's
    /// Descriptor, then build this file's descriptor with the type table below. Reading
    /// WrappersReflection.Descriptor as an argument starts that class's own static initialization
    /// first, so the dependency is complete before this file is cross-linked against it. Any
    /// failure in this constructor, from bad base64 to a mismatched type table, becomes a
    /// TypeInitializationException the first time this class or a message relying on it is touched.
    /// </summary>
    static ExtensionManagerAPIReflection() {
      // The fragments are joined before decoding because the bytes are meaningful only as one
      // whole serialized descriptor. Convert.FromBase64String throws FormatException if the joined
      // text is not valid base64. Editing a fragment by hand would also shift the length prefixes
      // that the protobuf wire format stores inside the data, so a schema change has to replace
      // the whole text rather than patch a piece of it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiBQcm90b3MvRXh0ZW5zaW9uTWFuYWdlckFQSS5wcm90bxIYRXh0ZW5zaW9u",
            "TWFuYWdlckFQSVByb3RvGh5nb29nbGUvcHJvdG9idWYvd3JhcHBlcnMucHJv",
            "dG8i4gEKFVJldG91ckF2ZWNFcnJldXJQcm90bxIaChJJc09wZXJhdGlvblJl",
            "dXNzaWUYASABKAgSMwoNTWVzc2FnZUVycmV1chgCIAEoCzIcLmdvb2dsZS5w",
            "cm90b2J1Zi5TdHJpbmdWYWx1ZRIyCgxEZXRhaWxFcnJldXIYAyABKAsyHC5n",
            "b29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSEwoLSXNFeGNlcHRpb24YBCAB",
            "KAgSLwoJUGlsZUFwcGVsGAUgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmlu",
            "Z1ZhbHVlIhQKEkNoZWNrSGVhbHRoUmVxdWVzdCIoChNDaGVja0hlYWx0aFJl",
            "c3BvbnNlEhEKCUlzSGVhbHRoeRgBIAEoCCItChlDaGVja1Byb2plY3RFeGlz",
            "dHNSZXF1ZXN0EhAKCElkUHJvamV0GAEgASgJIhsKCkV4aXN0UHJvdG8SDQoF",
            "RXhpc3QYASABKAgibQoVVGVzdENvbm5lY3Rpb25SZXF1ZXN0EhAKCElkUHJv",
            "amV0GAEgASgJEhQKDElkQ29ubmVjdGlvbhgCIAEoCRIsCgZPcHRpb24YAyAB",
            "KAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUiYAoWVGVzdENvbm5l",
            "Y3Rpb25SZXNwb25zZRISCgpDYW5Db25uZWN0GAEgASgIEjIKDEVycm9yTWVz",
            "c2FnZRgCIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZSIvChtH",
            "ZXRQcm9qZWN0RXh0ZW5zaW9uc1JlcXVlc3QSEAoISWRQcm9qZXQYASABKAki",
            "rgEKHEdldFByb2plY3RFeHRlbnNpb25zUmVzcG9uc2USQAoFRXJyb3IYASAB",
            "KAsyLy5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8uUmV0b3VyQXZlY0VycmV1",
            "clByb3RvSAASQgoGUmVzdWx0GAIgASgLMjAuRXh0ZW5zaW9uTWFuYWdlckFQ",
            "SVByb3RvLlByb2plY3RFeHRlbnNpb25zUHJvdG9IAEIICgZSZXRvdXIiWQoW",
            "UHJvamVjdEV4dGVuc2lvbnNQcm90bxI/Cg1FeHRlbnNpb25MaXN0GAEgAygL",
            "MiguRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLkV4dGVuc2lvblByb3RvIokB",
            "Cg5FeHRlbnNpb25Qcm90bxITCgtJZEV4dGVuc2lvbhgBIAEoCRISCgpQcm9k",
            "dWN0S2V5GAIgASgJEg8KB1ZlcnNpb24YAyABKAkSFQoNRXh0ZW5zaW9uTmFt",
            "ZRgEIAEoCRIRCglJZFByb2plY3QYBSABKAkSEwoLRGVzY3JpcHRpb24YBiAB",
            "KAkiQQoXR2V0Q29ubmVjdGlvblVybFJlcXVlc3QSEAoISWRQcm9qZXQYASAB",
            "KAkSFAoMSWRDb25uZWN0aW9uGAIgASgJIk4KF1NldENvbm5lY3Rpb25VcmxS",
            "ZXF1ZXN0EhAKCElkUHJvamV0GAEgASgJEhQKDElkQ29ubmVjdGlvbhgCIAEo",
            "CRILCgNVcmwYAyABKAkioQEKGEdldENvbm5lY3Rpb25VcmxSZXNwb25zZRJA",
            "CgVFcnJvchgBIAEoCzIvLkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5SZXRv",
            "dXJBdmVjRXJyZXVyUHJvdG9IABI5CgZSZXN1bHQYAiABKAsyJy5FeHRlbnNp",
            "b25NYW5hZ2VyQVBJUHJvdG8uVXJsVmFsdWVQcm90b0gAQggKBlJldG91ciIc",
            "Cg1VcmxWYWx1ZVByb3RvEgsKA1VybBgBIAEoCSJKCiBHZXRDb25uZWN0aW9u",
            "Q3VzdG9tSGVhZGVyUmVxdWVzdBIQCghJZFByb2pldBgBIAEoCRIUCgxJZENv",
            "bm5lY3Rpb24YAiABKAkiYAogU2V0Q29ubmVjdGlvbkN1c3RvbUhlYWRlclJl",
            "cXVlc3QSEAoISWRQcm9qZXQYASABKAkSFAoMSWRDb25uZWN0aW9uGAIgASgJ",
            "EhQKDEN1c3RvbUhlYWRlchgDIAEoCSKuAQohR2V0Q29ubmVjdGlvbkN1c3Rv",
            "bUhlYWRlclJlc3BvbnNlEkAKBUVycm9yGAEgASgLMi8uRXh0ZW5zaW9uTWFu",
            "YWdlckFQSVByb3RvLlJldG91ckF2ZWNFcnJldXJQcm90b0gAEj0KBlJlc3Vs",
            "dBgCIAEoCzIrLkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5DdXN0b21IZWFk",
            "ZXJQcm90b0gAQggKBlJldG91ciIpChFDdXN0b21IZWFkZXJQcm90bxIUCgxD",
            "dXN0b21IZWFkZXIYASABKAkiTAoiR2V0Q29ubmVjdGlvbkNEYXRhQmFzaWNB",
            "dXRoUmVxdWVzdBIQCghJZFByb2pldBgBIAEoCRIUCgxJZENvbm5lY3Rpb24Y",
            "AiABKAkirQEKI0dldENvbm5lY3Rpb25DRGF0YUJhc2ljQXV0aFJlc3BvbnNl",
            "EkAKBUVycm9yGAEgASgLMi8uRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLlJl",
            "dG91ckF2ZWNFcnJldXJQcm90b0gAEjoKBlJlc3VsdBgCIAEoCzIoLkV4dGVu",
            "c2lvbk1hbmFnZXJBUElQcm90by5CYXNpY0F1dGhQcm90b0gAQggKBlJldG91",
            "ciKJAQoiU2V0Q29ubmVjdGlvbkNEYXRhQmFzaWNBdXRoUmVxdWVzdBIQCghJ",
            "ZFByb2pldBgBIAEoCRIUCgxJZENvbm5lY3Rpb24YAiABKAkSOwoJQmFzaWNB",
            "dXRoGAMgASgLMiguRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLkJhc2ljQXV0",
            "aFByb3RvIjEKDkJhc2ljQXV0aFByb3RvEg0KBUxvZ2luGAEgASgJEhAKCFBh",
            "c3N3b3JkGAIgASgJIj0KFEV4dGVuc2lvblByb2pldFByb3RvEhAKCElkUHJv",
            "amV0GAEgASgJEhMKC0lkRXh0ZW5zaW9uGAIgASgJIqUBChhHZXRFeHRlbnNp",
            "b25CeUlkUmVzcG9uc2USQAoFRXJyb3IYASABKAsyLy5FeHRlbnNpb25NYW5h",
            "Z2VyQVBJUHJvdG8uUmV0b3VyQXZlY0VycmV1clByb3RvSAASPQoJRXh0ZW5z",
            "aW9uGAIgASgLMiguRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLkV4dGVuc2lv",
            "blByb3RvSABCCAoGUmV0b3VyIrcBCiNHZXRDb25uZWN0aW9uc0J5SWRFeHRl",
            "bnNpb25SZXNwb25zZRJACgVFcnJvchgBIAEoCzIvLkV4dGVuc2lvbk1hbmFn",
            "ZXJBUElQcm90by5SZXRvdXJBdmVjRXJyZXVyUHJvdG9IABJECg5Db25uZWN0",
            "aW9uTGlzdBgCIAEoCzIqLkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5Db25u",
            "ZWN0aW9uc1Byb3RvSABCCAoGUmV0b3VyIksKEENvbm5lY3Rpb25zUHJvdG8S",
            "NwoETGlzdBgBIAMoCzIpLkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5Db25u",
            "ZWN0aW9uUHJvdG8iPwoPQ29ubmVjdGlvblByb3RvEhQKDElkQ29ubmVjdGlv",
            "bhgBIAEoCRIWCg5Db25uZWN0aW9uTmFtZRgCIAEoCSJAChVDaGVja0VkaXRS",
            "aWdodFJlcXVlc3QSEAoISWRQcm9qZXQYASABKAkSFQoNSWRVc2VyTGljZW5z",
            "ZRgCIAEoCSIqChZDaGVja0VkaXRSaWdodFJlc3BvbnNlEhAKCEhhc1JpZ2h0",
            "GAEgASgIMqEOChpFeHRlbnNpb25NYW5hZ2VyQVBJU2VydmljZRJvChJDaGVj",
            "a1Byb2plY3RFeGlzdHMSMy5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8uQ2hl",
            "Y2tQcm9qZWN0RXhpc3RzUmVxdWVzdBokLkV4dGVuc2lvbk1hbmFnZXJBUElQ",
            "cm90by5FeGlzdFByb3RvEmwKFENoZWNrRXh0ZW5zaW9uRXhpc3RzEi4uRXh0",
            "ZW5zaW9uTWFuYWdlckFQSVByb3RvLkV4dGVuc2lvblByb2pldFByb3RvGiQu",
            "RXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLkV4aXN0UHJvdG8ShQEKFEdldFBy",
            "b2plY3RFeHRlbnNpb25zEjUuRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLkdl",
            "dFByb2plY3RFeHRlbnNpb25zUmVxdWVzdBo2LkV4dGVuc2lvbk1hbmFnZXJB",
            "UElQcm90by5HZXRQcm9qZWN0RXh0ZW5zaW9uc1Jlc3BvbnNlEnkKEEdldENv",
            "bm5lY3Rpb25VcmwSMS5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8uR2V0Q29u",
            "bmVjdGlvblVybFJlcXVlc3QaMi5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8u",
            "R2V0Q29ubmVjdGlvblVybFJlc3BvbnNlEnYKEFNldENvbm5lY3Rpb25VcmwS",
            "MS5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8uU2V0Q29ubmVjdGlvblVybFJl",
            "cXVlc3QaLy5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8uUmV0b3VyQXZlY0Vy",
            "cmV1clByb3RvEpQBChlHZXRDb25uZWN0aW9uQ3VzdG9tSGVhZGVyEjouRXh0",
            "ZW5zaW9uTWFuYWdlckFQSVByb3RvLkdldENvbm5lY3Rpb25DdXN0b21IZWFk",
            "ZXJSZXF1ZXN0GjsuRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLkdldENvbm5l",
            "Y3Rpb25DdXN0b21IZWFkZXJSZXNwb25zZRKIAQoZU2V0Q29ubmVjdGlvbkN1",
            "c3RvbUhlYWRlchI6LkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5TZXRDb25u",
            "ZWN0aW9uQ3VzdG9tSGVhZGVyUmVxdWVzdBovLkV4dGVuc2lvbk1hbmFnZXJB",
            "UElQcm90by5SZXRvdXJBdmVjRXJyZXVyUHJvdG8SmgEKG0dldENvbm5lY3Rp",
            "b25DRGF0YUJhc2ljQXV0aBI8LkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5H",
            "ZXRDb25uZWN0aW9uQ0RhdGFCYXNpY0F1dGhSZXF1ZXN0Gj0uRXh0ZW5zaW9u",
            "TWFuYWdlckFQSVByb3RvLkdldENvbm5lY3Rpb25DRGF0YUJhc2ljQXV0aFJl",
            "c3BvbnNlEowBChtTZXRDb25uZWN0aW9uQ0RhdGFCYXNpY0F1dGgSPC5FeHRl",
            "bnNpb25NYW5hZ2VyQVBJUHJvdG8uU2V0Q29ubmVjdGlvbkNEYXRhQmFzaWNB",
            "dXRoUmVxdWVzdBovLkV4dGVuc2lvbk1hbmFnZXJBUElQcm90by5SZXRvdXJB",
            "dmVjRXJyZXVyUHJvdG8SagoLQ2hlY2tIZWFsdGgSLC5FeHRlbnNpb25NYW5h",
            "Z2VyQVBJUHJvdG8uQ2hlY2tIZWFsdGhSZXF1ZXN0Gi0uRXh0ZW5zaW9uTWFu",
            "YWdlckFQSVByb3RvLkNoZWNrSGVhbHRoUmVzcG9uc2UScwoOVGVzdENvbm5l",
            "Y3Rpb24SLy5FeHRlbnNpb25NYW5hZ2VyQVBJUHJvdG8uVGVzdENvbm5lY3Rp",
            "b25SZXF1ZXN0GjAuRXh0ZW5zaW9uTWFuYWdlckFQSVByb3RvLlRlc3RDb25u",
            "ZWN0aW9uUmVzcG9uc2USdgoQR2V0RXh0ZW5zaW9uQnlJZBIuLkV4dGVuc2lv",
            "bk1hbmFnZXJBUElQcm90by5FeHRlbnNpb25Qcm9qZXRQcm90bxoyLkV4dGVu",
            "c2lvbk1hbmFnZXJBUElQcm90by5HZXRFeHRlbnNpb25CeUlkUmVzcG9uc2US",
            "jAEKG0dldENvbm5lY3Rpb25zQnlJZEV4dGVuc2lvbhIuLkV4dGVuc2lvbk1h",
            "bmFnZXJBUElQcm90by5FeHRlbnNpb25Qcm9qZXRQcm90bxo9LkV4dGVuc2lv",
            "bk1hbmFnZXJBUElQcm90by5HZXRDb25uZWN0aW9uc0J5SWRFeHRlbnNpb25S",
            "ZXNwb25zZRJzCg5DaGVja0VkaXRSaWdodBIvLkV4dGVuc2lvbk1hbmFnZXJB",
            "UElQcm90by5DaGVja0VkaXRSaWdodFJlcXVlc3QaMC5FeHRlbnNpb25NYW5h",
            "Z2VyQVBJUHJvdG8uQ2hlY2tFZGl0UmlnaHRSZXNwb25zZUIjqgIgTXlSZXBv",
            "cnQuRXh0ZW5zaW9uTWFuYWdlckFQSS5SUENiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto), global::TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto.Parser, new[]{ "IsOperationReussie", "MessageErreur", "DetailErreur", "IsException", "PileAppel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.CheckHealthRequest), global::TelbeZa.ExtensionManagerAPI.RPC.CheckHealthRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.CheckHealthResponse), global::TelbeZa.ExtensionManagerAPI.RPC.CheckHealthResponse.Parser, new[]{ "IsHealthy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.CheckProjectExistsRequest), global::TelbeZa.ExtensionManagerAPI.RPC.CheckProjectExistsRequest.Parser, new[]{ "IdProjet" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.ExistProto), global::TelbeZa.ExtensionManagerAPI.RPC.ExistProto.Parser, new[]{ "Exist" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.TestConnectionRequest), global::TelbeZa.ExtensionManagerAPI.RPC.TestConnectionRequest.Parser, new[]{ "IdProjet", "IdConnection", "Option" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.TestConnectionResponse), global::TelbeZa.ExtensionManagerAPI.RPC.TestConnectionResponse.Parser, new[]{ "CanConnect", "ErrorMessage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsRequest), global::TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsRequest.Parser, new[]{ "IdProjet" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse), global::TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse.Parser, new[]{ "Error", "Result" }, new[]{ "Retour" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.ProjectExtensionsProto), global::TelbeZa.ExtensionManagerAPI.RPC.ProjectExtensionsProto.Parser, new[]{ "ExtensionList" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto), global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto.Parser, new[]{ "IdExtension", "ProductKey", "Version", "ExtensionName", "IdProject", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlRequest), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlRequest.Parser, new[]{ "IdProjet", "IdConnection" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.SetConnectionUrlRequest), global::TelbeZa.ExtensionManagerAPI.RPC.SetConnectionUrlRequest.Parser, new[]{ "IdProjet", "IdConnection", "Url" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse.Parser, new[]{ "Error", "Result" }, new[]{ "Retour" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.UrlValueProto), global::TelbeZa.ExtensionManagerAPI.RPC.UrlValueProto.Parser, new[]{ "Url" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderRequest), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderRequest.Parser, new[]{ "IdProjet", "IdConnection" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.SetConnectionCustomHeaderRequest), global::TelbeZa.ExtensionManagerAPI.RPC.SetConnectionCustomHeaderRequest.Parser, new[]{ "IdProjet", "IdConnection", "CustomHeader" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse.Parser, new[]{ "Error", "Result" }, new[]{ "Retour" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.CustomHeaderProto), global::TelbeZa.ExtensionManagerAPI.RPC.CustomHeaderProto.Parser, new[]{ "CustomHeader" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthRequest), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthRequest.Parser, new[]{ "IdProjet", "IdConnection" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse.Parser, new[]{ "Error", "Result" }, new[]{ "Retour" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.SetConnectionCDataBasicAuthRequest), global::TelbeZa.ExtensionManagerAPI.RPC.SetConnectionCDataBasicAuthRequest.Parser, new[]{ "IdProjet", "IdConnection", "BasicAuth" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto), global::TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto.Parser, new[]{ "Login", "Password" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProjetProto), global::TelbeZa.ExtensionManagerAPI.RPC.ExtensionProjetProto.Parser, new[]{ "IdProjet", "IdExtension" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetExtensionByIdResponse), global::TelbeZa.ExtensionManagerAPI.RPC.GetExtensionByIdResponse.Parser, new[]{ "Error", "Extension" }, new[]{ "Retour" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionsByIdExtensionResponse), global::TelbeZa.ExtensionManagerAPI.RPC.GetConnectionsByIdExtensionResponse.Parser, new[]{ "Error", "ConnectionList" }, new[]{ "Retour" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.ConnectionsProto), global::TelbeZa.ExtensionManagerAPI.RPC.ConnectionsProto.Parser, new[]{ "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.ConnectionProto), global::TelbeZa.ExtensionManagerAPI.RPC.ConnectionProto.Parser, new[]{ "IdConnection", "ConnectionName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.CheckEditRightRequest), global::TelbeZa.ExtensionManagerAPI.RPC.CheckEditRightRequest.Parser, new[]{ "IdProjet", "IdUserLicense" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.ExtensionManagerAPI.RPC.CheckEditRightResponse), global::TelbeZa.ExtensionManagerAPI.RPC.CheckEditRightResponse.Parser, new[]{ "HasRight" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
