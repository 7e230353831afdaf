/*
 * Describes the gRPC service "TelbeZa.ConsoleService" in the form Grpc.Core needs to make calls.
 * Two shared helpers turn protobuf messages into payloads and back. Each marshaller field binds
 * those helpers to one message type through that type's static Parser. Each Method field then
 * pairs a request marshaller and a response marshaller under the service name and an RPC name.
 * Every field is static readonly and C# runs static initializers in textual order, so
 * __ServiceName and the marshallers must stay above the descriptors that read them. Descriptor
 * exposes the reflection data for the same service.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;
using pbr = global::Google.Protobuf.Reflection;

namespace TelbeZa.RPC {
  /// <summary>Définition des sevice Grpc de la console</summary>
  public static partial class ConsoleService
  {
    /// <summary>
    /// Every descriptor below passes this string as its service name. Grpc.Core joins it with the
    /// method name into the path sent on the wire, for example
    /// "/TelbeZa.ConsoleService/DemarrerConsole". The server must register the same
    /// package-qualified name, or calls come back as unimplemented. It sits above the descriptors
    /// because a descriptor initialized before it would capture null.
    /// </summary>
    static readonly string __ServiceName = "TelbeZa.ConsoleService";

    /// <summary>
    /// This is the single serializer given to every marshaller in this class. Its parameter is
    /// typed IMessage, so one method group fits the serializer delegate of each concrete message
    /// type through parameter contravariance. That is why one helper serves all twenty-one
    /// marshallers below.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      // The path is chosen per instance. Messages implementing IBufferMessage can encode straight
      // into the context's buffer writer. Any other message takes the byte array fallback at the
      // end of the method.
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // The payload length is set before any byte is written, so the context knows the full size
        // up front. CalculateSize walks the message once. For example, a single string field
        // numbered 1 that holds five ASCII characters reports 7 bytes: 1 tag byte, 1 length byte
        // and 5 data bytes.
        context.SetPayloadLength(message.CalculateSize());
        // Encodes the message directly into the writer obtained from the context. Writing here
        // instead of building an intermediate array is what the IBufferMessage branch is for.
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        // Completing without an argument tells the context that the payload now lives in the
        // buffer writer. Without this call the serialization is never finished.
        context.Complete();
        // Returning here stops the fallback line from completing the same context a second time
        // with a byte array.
        return;
      }
      // This fallback encodes the message into a new array via ToByteArray and hands it over in
      // one call. A message with every field at its default encodes to zero bytes, which still
      // makes a valid empty payload.
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    /// <summary>
    /// This is the single deserializer shared by all marshallers. Each marshaller's lambda supplies
    /// its own type's Parser, so this one method produces every message type used here. The
    /// IMessage&lt;T&gt; constraint ties the parser's output to the marshaller's type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      // The choice comes from the static __Helper_MessageCache<T> for the type T, not from an
      // instance. No instance exists before parsing, so the decision has to rest on the type
      // alone.
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        // Parses directly from the received data as a read-only sequence. A payload that arrived
        // in several segments is read without first being joined into one array.
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      // Fallback: PayloadAsNewBuffer copies the whole payload into a fresh byte array before
      // parsing. In both paths a malformed payload makes ParseFrom throw
      // InvalidProtocolBufferException rather than return a partly filled message.
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>
    /// Empty is the request type of every descriptor below whose call carries no data, and the
    /// getters are among them. Each marshaller pairs the shared serializer with a lambda that
    /// passes the type's Parser to the shared deserializer. Like every marshaller, this field must
    /// stay above the descriptors that name it, or they would read null during static
    /// initialization.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.Empty> __Marshaller_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.Empty.Parser));
    /// <summary>
    /// RetourAvecErreurProto is the reply of most descriptors below: the start and stop calls, the
    /// project calls and nearly all the setters. Changing this message changes the reply shape of
    /// all of them at once.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourAvecErreurProto> __Marshaller_RetourAvecErreurProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourAvecErreurProto.Parser));
    /// <summary>
    /// GetVersionResponse is used only as the reply of GetVersionConsole.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetVersionResponse> __Marshaller_GetVersionResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.GetVersionResponse.Parser));
    /// <summary>
    /// CallBackResponseConsole is the reply type of SubscribeCallBack, the only streaming
    /// descriptor. Each streamed item passes through this marshaller separately, one
    /// deserialization per message received.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.CallBackResponseConsole> __Marshaller_CallBackResponseConsole = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.CallBackResponseConsole.Parser));
    /// <summary>
    /// IsOperationEnCoursConsoleResponse is the reply of both _GetStatus descriptors,
    /// InitialisationGlobaleConsole_GetStatus and SauverLaConsole_GetStatus. A change to it
    /// therefore affects both status queries.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse> __Marshaller_IsOperationEnCoursConsoleResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse.Parser));
    /// <summary>
    /// AjouterProjetRequest is the request of AjouterProjet alone. Each project call has its own
    /// request type, so their payloads cannot be swapped by mistake at compile time.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.AjouterProjetRequest> __Marshaller_AjouterProjetRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.AjouterProjetRequest.Parser));
    /// <summary>
    /// SupprimerProjetRequest is used only by SupprimerProjet.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerProjetRequest> __Marshaller_SupprimerProjetRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.SupprimerProjetRequest.Parser));
    /// <summary>
    /// ModifierProjetRequest is used only by ModifierProjet.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ModifierProjetRequest> __Marshaller_ModifierProjetRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.ModifierProjetRequest.Parser));
    /// <summary>
    /// SetValueEntierRequest carries the integer for two different settings,
    /// SetDureeAConserverCacheEnSecondes and SetMaxCacheEnMega. The payload does not say which
    /// setting it targets; only the descriptor's method name does.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetValueEntierRequest> __Marshaller_SetValueEntierRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.SetValueEntierRequest.Parser));
    /// <summary>
    /// SetValueStringRequest is shared by seven setters: SetMotDePasseApi, SetGuid and the five
    /// Set…ImpressionEntrant calls. As with the integer request, the method name alone decides
    /// which value the server changes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetValueStringRequest> __Marshaller_SetValueStringRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.SetValueStringRequest.Parser));
    /// <summary>
    /// SetValueBooleenRequest is shared by six setters, from
    /// SetNettoyageCacheAuDemarrageDeLaConsole to
    /// SetMettreServeurAutomatiquementEnLocalSiAbsentAuDemarrage. A request built for one of them
    /// serializes identically for the others.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetValueBooleenRequest> __Marshaller_SetValueBooleenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.SetValueBooleenRequest.Parser));
    /// <summary>
    /// SetPortRequest is used by SetPort and SetPortHttps2. SetPortImpressionEntrant does not use
    /// it: that call sends its port as a SetValueStringRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetPortRequest> __Marshaller_SetPortRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.SetPortRequest.Parser));
    /// <summary>
    /// ChangerLangueRequest is used only by ChangerLangue.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChangerLangueRequest> __Marshaller_ChangerLangueRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.ChangerLangueRequest.Parser));
    /// <summary>
    /// SetSSLRequest is used only by SetSSL.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetSSLRequest> __Marshaller_SetSSLRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.SetSSLRequest.Parser));
    /// <summary>
    /// RetourBoolProto is the reply of three getters: GetUtiliserHttpsEntrant,
    /// GetUtiliserHttpsSortant and IsServeurDemarre. Each of them takes Empty as its request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourBoolProto> __Marshaller_RetourBoolProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourBoolProto.Parser));
    /// <summary>
    /// RetourStringProto is the reply of the string getters and also of
    /// ReinitialiserLeGestionnaire. That makes it the only reset-style call here whose reply is not
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourStringProto> __Marshaller_RetourStringProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourStringProto.Parser));
    /// <summary>
    /// AjouterServeurRequest is used only by AjouterServeurCentral.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.AjouterServeurRequest> __Marshaller_AjouterServeurRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.AjouterServeurRequest.Parser));
    /// <summary>
    /// RetourGroupePersistantBinaireProto is the reply of GetUrlServeurCentral and
    /// GetUrlServeurSecondaire. GetUrlServeur, by contrast, replies with RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> __Marshaller_RetourGroupePersistantBinaireProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto.Parser));
    /// <summary>
    /// TesterServeurSecondaireRequest is used only by TesterServeurSecondaire.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.TesterServeurSecondaireRequest> __Marshaller_TesterServeurSecondaireRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.TesterServeurSecondaireRequest.Parser));
    /// <summary>
    /// GetListeDeLogActivableResponse is used only as the reply of GetListeDeLogActivable.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetListeDeLogActivableResponse> __Marshaller_GetListeDeLogActivableResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.GetListeDeLogActivableResponse.Parser));
    /// <summary>
    /// LogActivableProto serves as the request of SetLogVisible. A message type is used here as a
    /// request even though its name does not end in Request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TelbeZa.RPC.LogActivableProto> __Marshaller_LogActivableProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::TelbeZa.RPC.LogActivableProto.Parser));

    /// <summary>
    /// This unary descriptor takes one Empty request and returns one RetourAvecErreurProto reply.
    /// The name "DemarrerConsole" must match the server's rpc name exactly, case included, because
    /// it becomes the last segment of "/TelbeZa.ConsoleService/DemarrerConsole".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_DemarrerConsole = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DemarrerConsole",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// GetVersionConsole is unary and pairs the Empty marshaller with the GetVersionResponse
    /// marshaller declared above. Those marshallers must already be set when this initializer runs.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionResponse> __Method_GetVersionConsole = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetVersionConsole",
        __Marshaller_Empty,
        __Marshaller_GetVersionResponse);

    /// <summary>
    /// SubscribeCallBack is the only ServerStreaming descriptor; all others in this class are
    /// unary. One Empty request opens a call on which the server may send any number of
    /// CallBackResponseConsole messages until it ends the stream. The client reads them one by one
    /// rather than receiving a single reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.CallBackResponseConsole> __Method_SubscribeCallBack = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.CallBackResponseConsole>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "SubscribeCallBack",
        __Marshaller_Empty,
        __Marshaller_CallBackResponseConsole);

    /// <summary>
    /// InitialisationGlobaleConsole has a companion, InitialisationGlobaleConsole_GetStatus, which
    /// is a separate unary call with its own name. The status is therefore read through a second
    /// request, not through this call's reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_InitialisationGlobaleConsole = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "InitialisationGlobaleConsole",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// This status query takes Empty, so it cannot name a particular initialisation. The reply,
    /// IsOperationEnCoursConsoleResponse, is the only information it returns.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse> __Method_InitialisationGlobaleConsole_GetStatus = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "InitialisationGlobaleConsole_GetStatus",
        __Marshaller_Empty,
        __Marshaller_IsOperationEnCoursConsoleResponse);

    /// <summary>
    /// SauverLaConsole follows the same pattern as the initialisation: an Empty request, a
    /// RetourAvecErreurProto reply and a companion _GetStatus descriptor.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SauverLaConsole = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SauverLaConsole",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// This descriptor shares IsOperationEnCoursConsoleResponse with
    /// InitialisationGlobaleConsole_GetStatus. Only the method name tells the two status queries
    /// apart.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse> __Method_SauverLaConsole_GetStatus = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SauverLaConsole_GetStatus",
        __Marshaller_Empty,
        __Marshaller_IsOperationEnCoursConsoleResponse);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_RechercherDesGestionnaires = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RechercherDesGestionnaires",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// AjouterProjet is the first of three project calls, and each has its own request type. A
    /// mismatched request for this descriptor therefore fails to compile instead of reaching the
    /// server.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.AjouterProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_AjouterProjet = new grpc::Method<global::TelbeZa.RPC.AjouterProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterProjet",
        __Marshaller_AjouterProjetRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SupprimerProjet = new grpc::Method<global::TelbeZa.RPC.SupprimerProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerProjet",
        __Marshaller_SupprimerProjetRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.ModifierProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_ModifierProjet = new grpc::Method<global::TelbeZa.RPC.ModifierProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierProjet",
        __Marshaller_ModifierProjetRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// SetDureeAConserverCacheEnSecondes and SetMaxCacheEnMega, the next descriptor, have identical
    /// types. Passing the wrong descriptor still compiles and serializes the same bytes, so the
    /// descriptor chosen is the only thing that selects the setting.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueEntierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetDureeAConserverCacheEnSecondes = new grpc::Method<global::TelbeZa.RPC.SetValueEntierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetDureeAConserverCacheEnSecondes",
        __Marshaller_SetValueEntierRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueEntierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetMaxCacheEnMega = new grpc::Method<global::TelbeZa.RPC.SetValueEntierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetMaxCacheEnMega",
        __Marshaller_SetValueEntierRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// SetMotDePasseApi takes a SetValueStringRequest. Its reading counterpart is GetMotDePasseApi,
    /// further down, which replies with RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetMotDePasseApi = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetMotDePasseApi",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetNettoyageCacheAuDemarrageDeLaConsole = new grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetNettoyageCacheAuDemarrageDeLaConsole",
        __Marshaller_SetValueBooleenRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// SetPortImpressionEntrant sends its port inside a SetValueStringRequest, whereas SetPort and
    /// SetPortHttps2 use SetPortRequest. The same kind of value travels in different message types
    /// depending on the call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetPortImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPortImpressionEntrant",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetIpImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetIpImpressionEntrant",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetNomImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetNomImpressionEntrant",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetMotDePasseImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetMotDePasseImpressionEntrant",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetUtilisateurImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetUtilisateurImpressionEntrant",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// SetPort uses SetPortRequest, the type also used by SetPortHttps2. Its reply is
    /// RetourAvecErreurProto, like every other setter in this class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetPortRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetPort = new grpc::Method<global::TelbeZa.RPC.SetPortRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPort",
        __Marshaller_SetPortRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetDemanderConfirmationSiDeconnexion = new grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetDemanderConfirmationSiDeconnexion",
        __Marshaller_SetValueBooleenRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// ChangerLangue is the only call that uses ChangerLangueRequest, so changing that message
    /// affects this descriptor alone.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.ChangerLangueRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_ChangerLangue = new grpc::Method<global::TelbeZa.RPC.ChangerLangueRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ChangerLangue",
        __Marshaller_ChangerLangueRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// SetPortHttps2 writes with a SetPortRequest, but the matching GetPortHttps2 reads back a
    /// RetourStringProto. The two directions use different message types for the same setting.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetPortRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetPortHttps2 = new grpc::Method<global::TelbeZa.RPC.SetPortRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPortHttps2",
        __Marshaller_SetPortRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetSSLRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetSSL = new grpc::Method<global::TelbeZa.RPC.SetSSLRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetSSL",
        __Marshaller_SetSSLRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The setter name SetUtiliserHttps has no Entrant suffix, while its getter is named
    /// GetUtiliserHttpsEntrant. Both strings must be used exactly as written here for the server to
    /// route them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetUtiliserHttps = new grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetUtiliserHttps",
        __Marshaller_SetValueBooleenRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto> __Method_GetUtiliserHttpsEntrant = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtiliserHttpsEntrant",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// SetUtiliserHttpsSortant pairs with GetUtiliserHttpsSortant: the setter sends a boolean
    /// request and the getter returns a RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetUtiliserHttpsSortant = new grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetUtiliserHttpsSortant",
        __Marshaller_SetValueBooleenRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto> __Method_GetUtiliserHttpsSortant = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtiliserHttpsSortant",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetLoggerLeContenuDesScDansLesLogs = new grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetLoggerLeContenuDesScDansLesLogs",
        __Marshaller_SetValueBooleenRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The Get…ImpressionEntrant descriptors take Empty and reply with RetourStringProto, mirroring
    /// the string setters above. Even the port comes back as a string here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetIpImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIpImpressionEntrant",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetPortImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPortImpressionEntrant",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetNomImpressionEntrant = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetNomImpressionEntrant",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_AcquerirLorigineEntrant = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AcquerirLorigineEntrant",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetPortHttps2 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPortHttps2",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetPathCache = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPathCache",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetMotDePasseApi = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMotDePasseApi",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_DemarrerGestionnaire = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DemarrerGestionnaire",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// ReinitialiserLeGestionnaire replies with RetourStringProto. The other reset calls,
    /// ReinitialiserLaListeDesServeurCentraux and ReinitialiserLeCache, reply with
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_ReinitialiserLeGestionnaire = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ReinitialiserLeGestionnaire",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetBaseDeDonnee = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetBaseDeDonnee",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_MettreAuRepertoireServeurSecondaire = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAuRepertoireServeurSecondaire",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_DemarrerServeur = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DemarrerServeur",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> __Method_GetUrlServeur = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUrlServeur",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_ArreterServeur = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ArreterServeur",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// IsServeurDemarre is a unary Empty-to-RetourBoolProto query, alongside DemarrerServeur and
    /// ArreterServeur above it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto> __Method_IsServeurDemarre = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "IsServeurDemarre",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetMettreServeurAutomatiquementEnLocalSiAbsentAuDemarrage = new grpc::Method<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetMettreServeurAutomatiquementEnLocalSiAbsentAuDemarrage",
        __Marshaller_SetValueBooleenRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// AjouterServeurCentral is the only descriptor with AjouterServeurRequest as its request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.AjouterServeurRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_AjouterServeurCentral = new grpc::Method<global::TelbeZa.RPC.AjouterServeurRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterServeurCentral",
        __Marshaller_AjouterServeurRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetGuid = new grpc::Method<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetGuid",
        __Marshaller_SetValueStringRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// GetUrlServeurCentral and GetUrlServeurSecondaire reply with
    /// RetourGroupePersistantBinaireProto rather than a plain string. Code reading them cannot
    /// treat the reply like the result of GetUrlServeur.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> __Method_GetUrlServeurCentral = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUrlServeurCentral",
        __Marshaller_Empty,
        __Marshaller_RetourGroupePersistantBinaireProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> __Method_GetUrlServeurSecondaire = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUrlServeurSecondaire",
        __Marshaller_Empty,
        __Marshaller_RetourGroupePersistantBinaireProto);

    /// <summary>
    /// TesterServeurSecondaire carries its own request type. Its result comes back in the shared
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.TesterServeurSecondaireRequest, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_TesterServeurSecondaire = new grpc::Method<global::TelbeZa.RPC.TesterServeurSecondaireRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TesterServeurSecondaire",
        __Marshaller_TesterServeurSecondaireRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_ArreterServeurSecondaire = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ArreterServeurSecondaire",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_ReinitialiserLaListeDesServeurCentraux = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ReinitialiserLaListeDesServeurCentraux",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_ReinitialiserLeCache = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ReinitialiserLeCache",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// GetListeDeLogActivable returns its own response type, while SetLogVisible below sends a
    /// LogActivableProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetListeDeLogActivableResponse> __Method_GetListeDeLogActivable = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetListeDeLogActivableResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListeDeLogActivable",
        __Marshaller_Empty,
        __Marshaller_GetListeDeLogActivableResponse);

    /// <summary>
    /// SetLogVisible is the last descriptor, and like the others it must stay below the marshallers
    /// it references.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TelbeZa.RPC.LogActivableProto, global::TelbeZa.RPC.RetourAvecErreurProto> __Method_SetLogVisible = new grpc::Method<global::TelbeZa.RPC.LogActivableProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetLogVisible",
        __Marshaller_LogActivableProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>Service descriptor</summary>
    public static pbr::ServiceDescriptor Descriptor {
      // Services[0] is the first service declared in the file behind ConsoleReflection. This
      // property returns ConsoleService's descriptor only while ConsoleService is listed first in
      // that file.
      get { return global::TelbeZa.RPC.ConsoleReflection.Descriptor.Services[0]; }
    }
  }
}
#endregion
