/*
 * Defines a gRPC service of sixteen unary calls and provides both its client and its server sides.
 * Static marshallers turn each protobuf message type into bytes and back, and static method
 * descriptors pair the service name and a call name with a request marshaller and a response
 * marshaller. On the client, every call packs its options and hands the matching descriptor to the
 * CallInvoker. On the server, BindService maps the same descriptors to the overridable methods of
 * RequeteurWebServiceServiceBase. All shared state is static readonly and is set by field
 * initializers, which run in textual order, so each marshaller must be declared above the
 * descriptors that use it or those descriptors would capture null.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using gcc = global::System.CodeDom.Compiler;
using grc = global::Grpc.Core;
using grpc = global::Grpc.Core;
namespace TelbeZa.RPC {
  /// <summary>Holder for services in "RequeteurWebService.proto"</summary>
  public static class RequeteurWebServiceService
  {
    /// <summary>
    /// Each descriptor below joins this name with its call name to form the path
    /// "/RequeteurWebService.RequeteurWebServiceService/&lt;call&gt;" that gRPC sends on the wire.
    /// Client and server must agree on it character for character, and a call whose path the server
    /// has not registered ends with an Unimplemented status. It is declared first, so it is already
    /// set when the descriptor initializers read it.
    /// </summary>
    static readonly string __ServiceName = "RequeteurWebService.RequeteurWebServiceService";

    /// <summary>
    /// Every marshaller in this class uses this one serializer. It takes a direct buffer path for
    /// messages that implement IBufferMessage and a byte-array path for all others. Each path ends
    /// with exactly one Complete call, which is what tells the context that the payload is
    /// finished.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      // IBufferMessage marks messages that can encode straight into a buffer writer, which avoids
      // an intermediate array.
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // The size is given before the buffer writer is obtained, so the context can prepare room
        // for the whole payload at once instead of growing its buffer while the message is
        // written.
        context.SetPayloadLength(message.CalculateSize());
        // Encodes the message directly into the context's writer; no byte array is produced on
        // this path.
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        // The parameterless Complete ends a payload that was written through the buffer writer,
        // and it must come after the write finishes.
        context.Complete();
        // Returning here keeps the fallback below from completing the same context a second time.
        return;
      }
      // Fallback for messages without IBufferMessage: the whole message is encoded into a new
      // array, which is handed over and completes the payload in a single step.
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    /// <summary>
    /// Because this is a static generic class, the runtime keeps a separate IsBufferMessage for
    /// each T. It is computed once, the first time that T is used, so deserialization reads a
    /// cached bool instead of running reflection for every message.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static class BufferMessageCache<T>
    {
      /// <summary>
      /// True exactly when T implements IBufferMessage. For such a type the deserializer below
      /// reads from the sequence; for any other type it takes the copying path.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    /// <summary>
    /// Every marshaller in this class uses this one deserializer. The parser argument fixes the
    /// concrete message type, and the cached flag for that type decides how the payload is read.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      // Reads the per-type cache, so no reflection runs on the hot path.
      if (BufferMessageCache<T>.IsBufferMessage)
      {
        // Buffer messages parse straight from the read-only sequence, which may span several
        // segments, so the payload never has to be joined into one array.
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      // Other messages need one contiguous array, so the payload is first copied into a new buffer
      // and then parsed.
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>
    /// Every marshaller pairs the shared serializer with a lambda that passes its own type's Parser
    /// to the shared deserializer, so a new message type needs one more field of this shape above
    /// the descriptors. This one handles the field-less Empty type, which is the request of twelve
    /// of the sixteen calls: all of them except the two InitialiserRequeteWebService variants,
    /// GetTableDonnee and CreerChampsSource.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.Empty.Parser));
    /// <summary>
    /// Used only for the GetVersion response; StringValue wraps a single string.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::Google.Protobuf.WellKnownTypes.StringValue> __Marshaller_google_protobuf_StringValue = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.StringValue.Parser));
    /// <summary>
    /// Shared by the responses of MoveNext and IsFichierSourceIdentique.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourBoolProto> __Marshaller_RequeteurWebService_RetourBoolProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourBoolProto.Parser));
    /// <summary>
    /// The most reused response marshaller: Reset, InitialiserRequeteWebService,
    /// InitialiserRequeteWebServicePourConfiguration, FermerConnexion and TesterConnexion all
    /// answer with this type.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourAvecErreurProto> __Marshaller_RequeteurWebService_RetourAvecErreurProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourAvecErreurProto.Parser));
    /// <summary>
    /// Used only for the response of Current.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourCurrentProto> __Marshaller_RequeteurWebService_RetourCurrentProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourCurrentProto.Parser));
    /// <summary>
    /// Request marshaller shared by InitialiserRequeteWebService and
    /// InitialiserRequeteWebServicePourConfiguration, so both calls accept exactly the same message
    /// shape.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest> __Marshaller_RequeteurWebService_InitialiserRequeteWebServiceRequest = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest.Parser));
    /// <summary>
    /// Used only for the GetTokensOAuth2 response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.GetTokensOAuth2Response> __Marshaller_RequeteurWebService_GetTokensOAuth2Response = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.GetTokensOAuth2Response.Parser));
    /// <summary>
    /// Used only for the GetTableauDonneePrecharged response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourListListObjectProto> __Marshaller_RequeteurWebService_RetourListListObjectProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourListListObjectProto.Parser));
    /// <summary>
    /// Used only for the CountValeur response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourIntProto> __Marshaller_RequeteurWebService_RetourIntProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourIntProto.Parser));
    /// <summary>
    /// Used only for the Colonnes response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourListStringProto> __Marshaller_RequeteurWebService_RetourListStringProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourListStringProto.Parser));
    /// <summary>
    /// Request side of GetTableDonnee. It is one of only three request types other than Empty, the
    /// others being InitialiserRequeteWebServiceRequest and CreerChampsSourceRequest.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.GetTableDonneeRequest> __Marshaller_RequeteurWebService_GetTableDonneeRequest = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.GetTableDonneeRequest.Parser));
    /// <summary>
    /// Used only for the GetTableDonnee response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.GetTableDonneeResponse> __Marshaller_RequeteurWebService_GetTableDonneeResponse = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.GetTableDonneeResponse.Parser));
    /// <summary>
    /// Request side of CreerChampsSource, and used by no other call.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.CreerChampsSourceRequest> __Marshaller_RequeteurWebService_CreerChampsSourceRequest = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.CreerChampsSourceRequest.Parser));
    /// <summary>
    /// Used only for the CreerChampsSource response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> __Marshaller_RequeteurWebService_RetourGroupePersistantBinaireProto = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto.Parser));
    /// <summary>
    /// Used only for the GetTexteRetour response. It is the last marshaller, so every descriptor
    /// below refers only to fields that are already initialized.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Marshaller<global::TelbeZa.RPC.GetTexteRetourResponse> __Marshaller_RequeteurWebService_GetTexteRetourResponse = grc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.GetTexteRetourResponse.Parser));

    /// <summary>
    /// Each descriptor binds the service name, a call name and two marshallers. The call-name
    /// string, not the C# field name, is what travels on the wire: renaming the field is harmless,
    /// while changing the string breaks compatibility with the peer. GetVersion sends Empty and
    /// expects a StringValue back.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.StringValue> __Method_GetVersion = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.StringValue>(
        grc::MethodType.Unary,
        __ServiceName,
        "GetVersion",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_google_protobuf_StringValue);

    /// <summary>
    /// MoveNext sends Empty, so no client data goes with it, and expects a RetourBoolProto back.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourBoolProto> __Method_MoveNext = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "MoveNext",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourBoolProto);

    /// <summary>
    /// Reset sends Empty and receives a RetourAvecErreurProto, the same pair of types as
    /// FermerConnexion and TesterConnexion.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_Reset = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "Reset",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourAvecErreurProto);

    /// <summary>
    /// Current sends Empty and is the only call that returns a RetourCurrentProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourCurrentProto> __Method_Current = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourCurrentProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "Current",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourCurrentProto);

    /// <summary>
    /// InitialiserRequeteWebService is one of four calls whose request carries data, here an
    /// InitialiserRequeteWebServiceRequest. It answers with a RetourAvecErreurProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_InitialiserRequeteWebService = new grc::Method<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "InitialiserRequeteWebService",
        __Marshaller_RequeteurWebService_InitialiserRequeteWebServiceRequest,
        __Marshaller_RequeteurWebService_RetourAvecErreurProto);

    /// <summary>
    /// Uses exactly the same request and response marshallers as InitialiserRequeteWebService, so
    /// the server tells the two calls apart by their path alone.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_InitialiserRequeteWebServicePourConfiguration = new grc::Method<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "InitialiserRequeteWebServicePourConfiguration",
        __Marshaller_RequeteurWebService_InitialiserRequeteWebServiceRequest,
        __Marshaller_RequeteurWebService_RetourAvecErreurProto);

    /// <summary>
    /// GetTokensOAuth2 sends Empty and receives a GetTokensOAuth2Response.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.GetTokensOAuth2Response> __Method_GetTokensOAuth2 = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.GetTokensOAuth2Response>(
        grc::MethodType.Unary,
        __ServiceName,
        "GetTokensOAuth2",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_GetTokensOAuth2Response);

    /// <summary>
    /// GetTableauDonneePrecharged sends Empty and receives a RetourListListObjectProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourListListObjectProto> __Method_GetTableauDonneePrecharged = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourListListObjectProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "GetTableauDonneePrecharged",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourListListObjectProto);

    /// <summary>
    /// FermerConnexion sends Empty and receives a RetourAvecErreurProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_FermerConnexion = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "FermerConnexion",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourAvecErreurProto);

    /// <summary>
    /// CountValeur sends Empty and receives a RetourIntProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourIntProto> __Method_CountValeur = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourIntProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "CountValeur",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourIntProto);

    /// <summary>
    /// Colonnes sends Empty and receives a RetourListStringProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourListStringProto> __Method_Colonnes = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourListStringProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "Colonnes",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourListStringProto);

    /// <summary>
    /// GetTableDonnee is one of two calls, with CreerChampsSource, whose request type and response
    /// type are both used by no other call.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::TelbeZa.RPC.GetTableDonneeRequest, global::TelbeZa.RPC.GetTableDonneeResponse> __Method_GetTableDonnee = new grc::Method<global::TelbeZa.RPC.GetTableDonneeRequest, global::TelbeZa.RPC.GetTableDonneeResponse>(
        grc::MethodType.Unary,
        __ServiceName,
        "GetTableDonnee",
        __Marshaller_RequeteurWebService_GetTableDonneeRequest,
        __Marshaller_RequeteurWebService_GetTableDonneeResponse);

    /// <summary>
    /// IsFichierSourceIdentique sends Empty and receives a RetourBoolProto, the same types as
    /// MoveNext.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourBoolProto> __Method_IsFichierSourceIdentique = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "IsFichierSourceIdentique",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourBoolProto);

    /// <summary>
    /// CreerChampsSource sends a CreerChampsSourceRequest and receives a
    /// RetourGroupePersistantBinaireProto.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::TelbeZa.RPC.CreerChampsSourceRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> __Method_CreerChampsSource = new grc::Method<global::TelbeZa.RPC.CreerChampsSourceRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "CreerChampsSource",
        __Marshaller_RequeteurWebService_CreerChampsSourceRequest,
        __Marshaller_RequeteurWebService_RetourGroupePersistantBinaireProto);

    /// <summary>
    /// GetTexteRetour sends Empty and receives a GetTexteRetourResponse.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.GetTexteRetourResponse> __Method_GetTexteRetour = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.GetTexteRetourResponse>(
        grc::MethodType.Unary,
        __ServiceName,
        "GetTexteRetour",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_GetTexteRetourResponse);

    /// <summary>
    /// TesterConnexion sends Empty and receives a RetourAvecErreurProto. It is the last descriptor
    /// and is also registered last in both BindService overloads.
    /// </summary>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_TesterConnexion = new grc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grc::MethodType.Unary,
        __ServiceName,
        "TesterConnexion",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_RequeteurWebService_RetourAvecErreurProto);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 picks the first service declared in the file descriptor held by
      // RequeteurWebServiceReflection, so this property relies on that service being listed first
      // there. It exposes reflection data about the service and plays no part in how calls are
      // made.
      get { return global::TelbeZa.RPC.RequeteurWebServiceReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of RequeteurWebService</summary>
    [grpc::BindServiceMethod(typeof(RequeteurWebServiceService), "BindService")]
    public abstract class RequeteurWebServiceServiceBase
    {
      /// <summary>
      /// Each handler in this base class defaults to throwing an RpcException with
      /// StatusCode.Unimplemented and an empty detail. A server subclass overrides the calls it
      /// supports. BindService still registers every handler, so a call that is not overridden
      /// reaches the client as an Unimplemented status instead of failing when the service is
      /// bound. GetVersion receives Empty and must produce a StringValue.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.StringValue> GetVersion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        // Throwing RpcException from a handler is how gRPC makes the status the call's result; the
        // empty string means the client receives no detail message.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer MoveNext with a RetourBoolProto; the request holds no data.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourBoolProto> MoveNext(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        // An override can read the call's deadline, cancellation token and request headers from
        // the ServerCallContext argument.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer Reset with a RetourAvecErreurProto, a response type shared with four
      /// other calls.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> Reset(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer Current with a RetourCurrentProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourCurrentProto> Current(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to handle InitialiserRequeteWebService, one of the four handlers whose request
      /// carries data from the client.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> InitialiserRequeteWebService(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Separate override point for InitialiserRequeteWebServicePourConfiguration. It takes the
      /// same request type as InitialiserRequeteWebService, but overriding one does not override
      /// the other.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> InitialiserRequeteWebServicePourConfiguration(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer GetTokensOAuth2 with a GetTokensOAuth2Response.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.GetTokensOAuth2Response> GetTokensOAuth2(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer GetTableauDonneePrecharged with a RetourListListObjectProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourListListObjectProto> GetTableauDonneePrecharged(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer FermerConnexion with a RetourAvecErreurProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> FermerConnexion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer CountValeur with a RetourIntProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourIntProto> CountValeur(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer Colonnes with a RetourListStringProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourListStringProto> Colonnes(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer GetTableDonnee; its request is a GetTableDonneeRequest.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.GetTableDonneeResponse> GetTableDonnee(global::TelbeZa.RPC.GetTableDonneeRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer IsFichierSourceIdentique with a RetourBoolProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourBoolProto> IsFichierSourceIdentique(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer CreerChampsSource; its request is a CreerChampsSourceRequest.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> CreerChampsSource(global::TelbeZa.RPC.CreerChampsSourceRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer GetTexteRetour with a GetTexteRetourResponse.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.GetTexteRetourResponse> GetTexteRetour(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Override to answer TesterConnexion with a RetourAvecErreurProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> TesterConnexion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        // Same default as every other handler here: an Unimplemented status with no detail.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for RequeteurWebService</summary>
    public class RequeteurWebServiceServiceClient : grc::ClientBase<RequeteurWebServiceServiceClient>
    {
      /// <summary>Creates a new client for RequeteurWebService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public RequeteurWebServiceServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for RequeteurWebService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public RequeteurWebServiceServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      protected RequeteurWebServiceServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      protected RequeteurWebServiceServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Each call has four client overloads: blocking or async, taking either separate headers,
      /// deadline and token or a prepared CallOptions. The separate form defaults to no extra
      /// headers, no deadline and a token that is never cancelled, and only packs these into
      /// CallOptions. For example, passing DateTime.UtcNow.AddSeconds(5) as the deadline ends the
      /// call with StatusCode.DeadlineExceeded if no response has arrived after five seconds.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Protobuf.WellKnownTypes.StringValue GetVersion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetVersion(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Protobuf.WellKnownTypes.StringValue GetVersion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // BlockingUnaryCall holds the calling thread until the response arrives, and a non-OK
        // status comes out as an RpcException. The null host argument keeps the channel's own
        // target.
        return CallInvoker.BlockingUnaryCall(__Method_GetVersion, null, options, request);
      }
      /// <summary>
      /// Async form of GetVersion with the same defaults as the blocking overload.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.StringValue> GetVersionAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetVersionAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.StringValue> GetVersionAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // AsyncUnaryCall returns at once. The result can be awaited for the StringValue and also
        // exposes the response headers and the final status. Disposing it before the call finishes
        // requests cancellation of the call.
        return CallInvoker.AsyncUnaryCall(__Method_GetVersion, null, options, request);
      }

      /// <summary>
      /// The MoveNext overloads follow the same four-way pattern; callers pass an Empty message and
      /// get a RetourBoolProto back.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourBoolProto MoveNext(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return MoveNext(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourBoolProto MoveNext(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // Cancelling the token passed to the separate-argument overload ends this blocking call
        // with StatusCode.Cancelled, which comes out as an RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_MoveNext, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourBoolProto> MoveNextAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return MoveNextAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourBoolProto> MoveNextAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // The blocking and async paths use the same __Method_MoveNext descriptor, so the server
        // sees an identical call either way.
        return CallInvoker.AsyncUnaryCall(__Method_MoveNext, null, options, request);
      }

      /// <summary>
      /// The Reset overloads return a RetourAvecErreurProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto Reset(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Reset(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto Reset(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // Use the CallOptions overload to set options the separate arguments cannot carry, such as
        // call credentials or write options.
        return CallInvoker.BlockingUnaryCall(__Method_Reset, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> ResetAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ResetAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> ResetAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Reset, null, options, request);
      }

      /// <summary>
      /// The Current overloads return a RetourCurrentProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourCurrentProto Current(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Current(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourCurrentProto Current(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Current, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourCurrentProto> CurrentAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CurrentAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourCurrentProto> CurrentAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // The awaited RetourCurrentProto arrives on a continuation; the calling thread is not
        // blocked while it waits.
        return CallInvoker.AsyncUnaryCall(__Method_Current, null, options, request);
      }

      /// <summary>
      /// The InitialiserRequeteWebService overloads are among the few that send a request with
      /// content, an InitialiserRequeteWebServiceRequest; the reply is a RetourAvecErreurProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto InitialiserRequeteWebService(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InitialiserRequeteWebService(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto InitialiserRequeteWebService(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::CallOptions options)
      {
        // Sends the request through __Method_InitialiserRequeteWebService, whose marshaller
        // encodes it by way of __Helper_SerializeMessage.
        return CallInvoker.BlockingUnaryCall(__Method_InitialiserRequeteWebService, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> InitialiserRequeteWebServiceAsync(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InitialiserRequeteWebServiceAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> InitialiserRequeteWebServiceAsync(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_InitialiserRequeteWebService, null, options, request);
      }

      /// <summary>
      /// These overloads take the same request type as InitialiserRequeteWebService but use a
      /// different descriptor, so the server dispatches them to a different handler.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto InitialiserRequeteWebServicePourConfiguration(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InitialiserRequeteWebServicePourConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto InitialiserRequeteWebServicePourConfiguration(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::CallOptions options)
      {
        // Only the descriptor differs from InitialiserRequeteWebService, and with it the call path
        // sent to the server.
        return CallInvoker.BlockingUnaryCall(__Method_InitialiserRequeteWebServicePourConfiguration, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> InitialiserRequeteWebServicePourConfigurationAsync(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InitialiserRequeteWebServicePourConfigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> InitialiserRequeteWebServicePourConfigurationAsync(global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_InitialiserRequeteWebServicePourConfiguration, null, options, request);
      }

      /// <summary>
      /// The GetTokensOAuth2 overloads send Empty and return a GetTokensOAuth2Response.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.GetTokensOAuth2Response GetTokensOAuth2(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTokensOAuth2(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.GetTokensOAuth2Response GetTokensOAuth2(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetTokensOAuth2, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.GetTokensOAuth2Response> GetTokensOAuth2Async(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTokensOAuth2Async(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.GetTokensOAuth2Response> GetTokensOAuth2Async(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // An Async form of GetTokensOAuth2; the response headers on the returned call can be read
        // before the message itself.
        return CallInvoker.AsyncUnaryCall(__Method_GetTokensOAuth2, null, options, request);
      }

      /// <summary>
      /// The GetTableauDonneePrecharged overloads send Empty and return a
      /// RetourListListObjectProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourListListObjectProto GetTableauDonneePrecharged(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTableauDonneePrecharged(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourListListObjectProto GetTableauDonneePrecharged(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // The whole response is decoded before this blocking call returns, so its size directly
        // sets how long the caller waits and how much memory it needs.
        return CallInvoker.BlockingUnaryCall(__Method_GetTableauDonneePrecharged, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourListListObjectProto> GetTableauDonneePrechargedAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTableauDonneePrechargedAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourListListObjectProto> GetTableauDonneePrechargedAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetTableauDonneePrecharged, null, options, request);
      }

      /// <summary>
      /// The FermerConnexion overloads send Empty and return a RetourAvecErreurProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto FermerConnexion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return FermerConnexion(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto FermerConnexion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_FermerConnexion, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> FermerConnexionAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return FermerConnexionAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> FermerConnexionAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_FermerConnexion, null, options, request);
      }

      /// <summary>
      /// The CountValeur overloads send Empty and return a RetourIntProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourIntProto CountValeur(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CountValeur(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourIntProto CountValeur(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_CountValeur, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourIntProto> CountValeurAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CountValeurAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourIntProto> CountValeurAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_CountValeur, null, options, request);
      }

      /// <summary>
      /// The Colonnes overloads send Empty and return a RetourListStringProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourListStringProto Colonnes(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Colonnes(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourListStringProto Colonnes(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Colonnes, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourListStringProto> ColonnesAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ColonnesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourListStringProto> ColonnesAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Colonnes, null, options, request);
      }

      /// <summary>
      /// The GetTableDonnee overloads take a GetTableDonneeRequest and return a
      /// GetTableDonneeResponse.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.GetTableDonneeResponse GetTableDonnee(global::TelbeZa.RPC.GetTableDonneeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTableDonnee(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.GetTableDonneeResponse GetTableDonnee(global::TelbeZa.RPC.GetTableDonneeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetTableDonnee, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.GetTableDonneeResponse> GetTableDonneeAsync(global::TelbeZa.RPC.GetTableDonneeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTableDonneeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.GetTableDonneeResponse> GetTableDonneeAsync(global::TelbeZa.RPC.GetTableDonneeRequest request, grpc::CallOptions options)
      {
        // Async form of GetTableDonnee; its marshallers are used by no other call.
        return CallInvoker.AsyncUnaryCall(__Method_GetTableDonnee, null, options, request);
      }

      /// <summary>
      /// The IsFichierSourceIdentique overloads send Empty and return a RetourBoolProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourBoolProto IsFichierSourceIdentique(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IsFichierSourceIdentique(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourBoolProto IsFichierSourceIdentique(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_IsFichierSourceIdentique, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourBoolProto> IsFichierSourceIdentiqueAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IsFichierSourceIdentiqueAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourBoolProto> IsFichierSourceIdentiqueAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_IsFichierSourceIdentique, null, options, request);
      }

      /// <summary>
      /// The CreerChampsSource overloads take a CreerChampsSourceRequest and return a
      /// RetourGroupePersistantBinaireProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourGroupePersistantBinaireProto CreerChampsSource(global::TelbeZa.RPC.CreerChampsSourceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreerChampsSource(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourGroupePersistantBinaireProto CreerChampsSource(global::TelbeZa.RPC.CreerChampsSourceRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_CreerChampsSource, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> CreerChampsSourceAsync(global::TelbeZa.RPC.CreerChampsSourceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreerChampsSourceAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> CreerChampsSourceAsync(global::TelbeZa.RPC.CreerChampsSourceRequest request, grpc::CallOptions options)
      {
        // Async form of CreerChampsSource through its own descriptor and marshallers.
        return CallInvoker.AsyncUnaryCall(__Method_CreerChampsSource, null, options, request);
      }

      /// <summary>
      /// The GetTexteRetour overloads send Empty and return a GetTexteRetourResponse.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.GetTexteRetourResponse GetTexteRetour(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTexteRetour(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.GetTexteRetourResponse GetTexteRetour(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetTexteRetour, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.GetTexteRetourResponse> GetTexteRetourAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTexteRetourAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.GetTexteRetourResponse> GetTexteRetourAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetTexteRetour, null, options, request);
      }

      /// <summary>
      /// The TesterConnexion overloads send Empty and return a RetourAvecErreurProto.
      /// </summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto TesterConnexion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TesterConnexion(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::TelbeZa.RPC.RetourAvecErreurProto TesterConnexion(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_TesterConnexion, null, options, request);
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> TesterConnexionAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TesterConnexionAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::TelbeZa.RPC.RetourAvecErreurProto> TesterConnexionAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // Last client call; every call above follows the same delegation, so a new call needs four
        // overloads of this shape pointing at its own descriptor.
        return CallInvoker.AsyncUnaryCall(__Method_TesterConnexion, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [gcc::GeneratedCode("grpc_csharp_plugin", null)]
      protected override RequeteurWebServiceServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it needs a copy of the client with changed configuration. A
        // subclass that adds state should override it again so that the copy keeps the subclass
        // type.
        return new RequeteurWebServiceServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(RequeteurWebServiceServiceBase serviceImpl)
    {
      // Builds a whole ServerServiceDefinition, binding each of the sixteen descriptors to the
      // matching virtual method, so overriding a method in the subclass is enough to serve that
      // call. Unlike the overload below, there is no null check: the method-group conversions
      // throw when serviceImpl is null.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetVersion, serviceImpl.GetVersion)
          .AddMethod(__Method_MoveNext, serviceImpl.MoveNext)
          .AddMethod(__Method_Reset, serviceImpl.Reset)
          .AddMethod(__Method_Current, serviceImpl.Current)
          .AddMethod(__Method_InitialiserRequeteWebService, serviceImpl.InitialiserRequeteWebService)
          .AddMethod(__Method_InitialiserRequeteWebServicePourConfiguration, serviceImpl.InitialiserRequeteWebServicePourConfiguration)
          .AddMethod(__Method_GetTokensOAuth2, serviceImpl.GetTokensOAuth2)
          .AddMethod(__Method_GetTableauDonneePrecharged, serviceImpl.GetTableauDonneePrecharged)
          .AddMethod(__Method_FermerConnexion, serviceImpl.FermerConnexion)
          .AddMethod(__Method_CountValeur, serviceImpl.CountValeur)
          .AddMethod(__Method_Colonnes, serviceImpl.Colonnes)
          .AddMethod(__Method_GetTableDonnee, serviceImpl.GetTableDonnee)
          .AddMethod(__Method_IsFichierSourceIdentique, serviceImpl.IsFichierSourceIdentique)
          .AddMethod(__Method_CreerChampsSource, serviceImpl.CreerChampsSource)
          .AddMethod(__Method_GetTexteRetour, serviceImpl.GetTexteRetour)
          .AddMethod(__Method_TesterConnexion, serviceImpl.TesterConnexion).Build();
    }

    /// <summary>Registers the service methods with the given service binder.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [gcc::GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, RequeteurWebServiceServiceBase serviceImpl)
    {
      // Adds each call to a ServiceBinderBase, the path used through the BindServiceMethod
      // attribute on the base class. When serviceImpl is null, each descriptor is still added but
      // with a null handler, so a binder can list the calls without a service instance.
      serviceBinder.AddMethod(__Method_GetVersion, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.StringValue>(serviceImpl.GetVersion));
      // The delegate's type arguments must match the descriptor's request and response types, or
      // this line does not compile.
      serviceBinder.AddMethod(__Method_MoveNext, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.MoveNext));
      serviceBinder.AddMethod(__Method_Reset, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.Reset));
      serviceBinder.AddMethod(__Method_Current, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourCurrentProto>(serviceImpl.Current));
      // Both Initialiser entries use the same delegate type because their types match, yet each
      // points at its own virtual method.
      serviceBinder.AddMethod(__Method_InitialiserRequeteWebService, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.InitialiserRequeteWebService));
      serviceBinder.AddMethod(__Method_InitialiserRequeteWebServicePourConfiguration, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.InitialiserRequeteWebServiceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.InitialiserRequeteWebServicePourConfiguration));
      serviceBinder.AddMethod(__Method_GetTokensOAuth2, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.GetTokensOAuth2Response>(serviceImpl.GetTokensOAuth2));
      serviceBinder.AddMethod(__Method_GetTableauDonneePrecharged, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourListListObjectProto>(serviceImpl.GetTableauDonneePrecharged));
      serviceBinder.AddMethod(__Method_FermerConnexion, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.FermerConnexion));
      serviceBinder.AddMethod(__Method_CountValeur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourIntProto>(serviceImpl.CountValeur));
      serviceBinder.AddMethod(__Method_Colonnes, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourListStringProto>(serviceImpl.Colonnes));
      // GetTableDonnee and CreerChampsSource are registered with their own request types instead
      // of Empty.
      serviceBinder.AddMethod(__Method_GetTableDonnee, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetTableDonneeRequest, global::TelbeZa.RPC.GetTableDonneeResponse>(serviceImpl.GetTableDonnee));
      serviceBinder.AddMethod(__Method_IsFichierSourceIdentique, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.IsFichierSourceIdentique));
      serviceBinder.AddMethod(__Method_CreerChampsSource, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CreerChampsSourceRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(serviceImpl.CreerChampsSource));
      serviceBinder.AddMethod(__Method_GetTexteRetour, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.GetTexteRetourResponse>(serviceImpl.GetTexteRetour));
      // Last registration. A new call needs a descriptor above, a virtual method in the base class
      // and an entry in both BindService overloads; otherwise one of the two hosting paths will
      // not serve it.
      serviceBinder.AddMethod(__Method_TesterConnexion, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.TesterConnexion));
    }
  }
}
#endregion
