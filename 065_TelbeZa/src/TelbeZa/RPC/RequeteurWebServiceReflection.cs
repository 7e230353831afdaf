/*
 * Decodes an embedded serialized protobuf file descriptor and exposes it, so that Google.Protobuf
 * reflection can link this schema's message descriptors to the C# message classes listed below.
 * The static constructor runs once, before the first use of the type. It builds the descriptor
 * against its dependency descriptors and CLR type table, and the Descriptor getter then returns
 * that cached instance. Warnings 1591, 0612, 3021 and 8981 are suppressed for the whole file.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {
  
  /// <summary>Holder for reflection information generated from Protos/RequeteurWebService.proto</summary>
  public static class RequeteurWebServiceReflection {

    #region Descriptor
    /// <summary>File descriptor for Protos/RequeteurWebService.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor assigns the backing field before any caller can reach this getter,
      // so it does not return null. If decoding or building fails, the getter's first use raises
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor writes this field once. Nothing else in the shown code writes it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The array below reads each dependency's Descriptor property, which runs that class's static
    /// initializer first. Imported descriptors therefore exist before this file's descriptor is
    /// built from them.
    /// </summary>
    static RequeteurWebServiceReflection() {
      // The Base64 chunks are joined in order before decoding. One invalid character makes
      // FromBase64String throw FormatException, which fails initialization of the whole type.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiFQcm90b3MvUmVxdWV0ZXVyV2ViU2VydmljZS5wcm90bxIIbXlSZXBvcnQa",
            "Hlby49TXlJZGVudGl0eS5SUEMuSWRlbnRpdHkucHJvdG8aGlByb3Rvcy9JZGVu",
            "dGl0eS5wcm90bxovUHJvdG9zL1JlcXVldGV1ci9UZXh0ZVJldG91ci5wcm90",
            "bxoZUHJvdG9zL1JlcXVldGV1ci5wcm90bxofZ29vZ2xlL3Byb3RvYnVmL3dy",
            "YXBwZXJzLnByb3RvInAKHUluaXRpYWxpc2VSZXF1ZXRlV2ViU2VydmljZVJl",
            "cXVlc3QSMgoFbG9nQW4YASABKAsyIy5vcmcuTXlJZGVudGl0eS5SUEMuSWRl",
            "bnRpdHkucHJvdG9fChBpZFJlcXVldGVEb25uZWVzGAIgASgCImwKE0dldFRv",
            "a2Vuc09BdXRoMlJlc3BvbnNlEjYKFnRva2Vuc09BdXRoMlRva2VuUmVzdWx0",
            "GAEgASgLMhYubXlSZXBvcnQuUlBDLlRva2VuT0F1dGgSHAoUdXJsQXV0aG9y",
            "aXphdGlvbkNvZGUYAiABKAkigAEKD1Rva2VuT0F1dGhQcm90bxIiCghhY2Nl",
            "c3NUb2sYASABKAsyEC5teVJlcG9ydC5SUEMuU3RyEh0KFWFjY2Vzc1Rva0V4",
            "cGlyYXRpb25TZWMYAiABKAMSHwoJcmVmcmVzaFRvaxgDIAEoCzIMLm15UmVw",
            "b3J0LlN0ciI0ChRHZXRUYWJsZURvbm5lZVJlcXVlc3QSHAoUb25seUNvbHVt",
            "bl9TZXREb25uZWVzGAEgASgEIl0KFEdldFRleHRlUmV0b3VyUmVzcG9uc2US",
            "NgoUdGV4dGVSZXRvdXJuZXJSZXN1bHQYASABKAsyGC5teVJlcG9ydC5SUEMu",
            "VHVwbGVTdHJpbmdCb29sEg8KB250ZXh0ZXMYAiADKAsiMAoVVHVwbGVTdHJp",
            "bmdCb29sUHJvdG8SDgoEdGV4dBgBIAEoCRIMCgRyZXN1GAIgASgIMpEmCg9S",
            "ZXF1ZXRldXJTZXJ2aWNlEmEKFkluaXRSZXF1ZXRlV2ViU2VydmljZRIoLm15",
            "UmVwb3J0LkluaXRpYWxpc2VSZXF1ZXRlV2ViU2VydmljZVJlcXVlc3QaFC5t",
            "eVJlcG9ydC5SUEMuc3RyaW5nEnYKD0dldExpc3RPQXV0aFVybBIbLm15UmVw",
            "b3J0LlJQQy5JZFJlcXVldGVEb25uZWVzGjwKGk9Bc3ljR2V0VG9rZW5zT0F1",
            "dGgyUmVzcG9uc2USHgobb0F1dGhBdXRob3JpemF0aW9uQ29kZVJlc3VsdBJc",
            "ChNSZXF1ZXRlVGFibGVEb25uZWVzEiQubXlSZXBvcnQuR2V0VGFibGVEb25u",
            "ZWVSZXF1ZXN0GiQubXlJZGVudGl0eS5SUEMuTXlUYWJsZXVyLmRvSW50UmVx",
            "dWVzdBJWChFHZXRUZXh0ZVJldG91ckRvYxIaLm15UmVwb3J0LlJQQy5pZklu",
            "dFJlcXVldGUaJC5teVJlcG9ydC5HZXRUZXh0ZVJldG91clJlc3BvbnNlEl4K",
            "CkdldEV4Y2VsEhsubXlSZXBvcnQuUlBDLklkUmVxdWV0ZURvbm5lZXMaKS5t",
            "eUlkZW50aXR5LlJQQy5NeVRhYmxldXIuZ2V0RXhjZWxSZXNwb25zZRJqCgxH",
            "ZXRGaWxlU3RyZWFtEiguZ29vZ2xlLnByb3RvYnVmLk51bGxhYmxlU3RyaW5n",
            "VmFsdWUaJy5teUlkZW50aXR5LlJQQy5NeVRhYmxldXIuZ2V0VGFibGV1clJl",
            "c3BvbnNlMAFiBnByb3RvMw=="));
      // The dependency array must supply every file imported by the serialized descriptor. The
      // message entries are paired with descriptor messages by position, and each property-name
      // array maps fields in declaration order, so reordering either array breaks the binding. The
      // leading null arguments mean no top-level enums or extensions. In the entries for
      // GetTokensOAuth2Response and GetTexteRetourResponse, the second name array declares a
      // oneof; for example, TokensOAuth2TokenResult is both a property and a oneof name.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::TelbeZa.RPC.IdentityReflection.Descriptor, global::TelbeZa.RPC.KernelReflection.Descriptor, global::TelbeZa.RPC.RequeteurReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest), global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest.Parser, new[]{ "LogAn", "IdRequeteDonnees" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetTokensOAuth2Response), global::TelbeZa.RPC.GetTokensOAuth2Response.Parser, new[]{ "TokensOAuth2TokenResult", "UrlAuthorizationCode" }, new[]{ "TokensOAuth2TokenResult" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TokenOAuthProto), global::TelbeZa.RPC.TokenOAuthProto.Parser, new[]{ "AccessTok", "AccessTokExpirationSec", "RefreshTok" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetTableDonneeRequest), global::TelbeZa.RPC.GetTableDonneeRequest.Parser, new[]{ "OnlyColumn_SetDonnees" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetTexteRetourResponse), global::TelbeZa.RPC.GetTexteRetourResponse.Parser, new[]{ "TexteRetournerResult", "Ntextes" }, new[]{ "TexteRetournerResult" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TupleStringBoolProto), global::TelbeZa.RPC.TupleStringBoolProto.Parser, new[]{ "Text", "Resu" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
