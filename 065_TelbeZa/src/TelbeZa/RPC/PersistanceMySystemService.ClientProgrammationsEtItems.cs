#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC;

public static partial class PersistanceMySystemService
{
  public partial class PersistanceMySystemServiceClient : grpc::ClientBase<PersistanceMySystemService.PersistanceMySystemServiceClient>
  {

    /// <summary>
    /// Async form taking a ready CallOptions. It returns as soon as the call is started. The
    /// response, status and trailers are read later from the returned AsyncUnaryCall, which is
    /// awaitable and should be disposed once finished so the call's resources are released.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> EnregistrerProgrammationExecutionAsync(EnregistrerProgrammationExecutionRequest request, grpc::CallOptions options)
    {
      // A null host lets the channel use its own target. The options, including any deadline or
      // cancellation token, go unchanged to the invoker along with the request message.
      return CallInvoker.AsyncUnaryCall(enregistrerProgrammationExecutionMethod, null, options, request);
    }

    /// <summary>
    /// Blocking rename with loose call settings. Null headers add no metadata, a null deadline sets
    /// no time limit, and the default token never cancels. A call with only the request can
    /// therefore wait on the server with no bound.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto RenommerProgrammation(RenommerProgrammationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // CallOptions is a struct built here from the three loose arguments. Overload resolution
      // then picks the CallOptions form below, so both entry points end in the same invocation
      // line.
      return RenommerProgrammation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    /// <summary>
    /// The calling thread waits until the reply arrives. A non-OK gRPC status, such as an expired
    /// deadline or a cancellation, surfaces as an RpcException rather than as a returned
    /// RetourAvecErreurProto, so callers see failures by both routes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto RenommerProgrammation(RenommerProgrammationRequest request, grpc::CallOptions options)
    {
      // renommerProgrammationMethod ties the remote method name to the marshallers for the request
      // and response types. Passing a different descriptor field here would route the same request
      // to another remote method.
      return CallInvoker.BlockingUnaryCall(renommerProgrammationMethod, null, options, request);
    }

    /// <summary>
    /// Async rename with loose settings. If the deadline passes before the reply, the pending call
    /// completes with a DeadlineExceeded status, and awaiting it throws.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> RenommerProgrammationAsync(RenommerProgrammationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return RenommerProgrammationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    /// <summary>
    /// The sync and async rename forms share renommerProgrammationMethod, so the server handles the
    /// same method whichever form a caller picks.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> RenommerProgrammationAsync(RenommerProgrammationRequest request, grpc::CallOptions options)
    {
      // AsyncUnaryCall returns at once without blocking. Errors appear only when the response task
      // is awaited or the status is read.
      return CallInvoker.AsyncUnaryCall(renommerProgrammationMethod, null, options, request);
    }

    /// <summary>
    /// Loads a programmation. Unlike the write-style calls in this file, which return
    /// RetourAvecErreurProto, the reply here is a RetourGroupePersistantBinaireProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourGroupePersistantBinaireProto ChargerProgrammation(ChargerProgrammationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return ChargerProgrammation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    /// <summary>
    /// Blocking load. The whole reply message is received and deserialized before this method
    /// returns to the caller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourGroupePersistantBinaireProto ChargerProgrammation(ChargerProgrammationRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(chargerProgrammationMethod, null, options, request);
    }

    /// <summary>
    /// Async load. Awaiting the returned call yields the RetourGroupePersistantBinaireProto.
    /// Cancelling the token passed in aborts the pending call, and the await then fails with a
    /// Cancelled status.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourGroupePersistantBinaireProto> ChargerProgrammationAsync(ChargerProgrammationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return ChargerProgrammationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourGroupePersistantBinaireProto> ChargerProgrammationAsync(ChargerProgrammationRequest request, grpc::CallOptions options)
    {
      // chargerProgrammationMethod is shared with the blocking load above, so both forms go to one
      // remote method.
      return CallInvoker.AsyncUnaryCall(chargerProgrammationMethod, null, options, request);
    }

    /// <summary>
    /// Fetches programmation names. The Empty request carries no fields, so the descriptor alone
    /// tells the server which operation is meant.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RecupererNomsProgrammationsResponse RecupererNomsProgrammations(Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return RecupererNomsProgrammations(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    /// <summary>
    /// Blocking names query. The reply type RecupererNomsProgrammationsResponse is specific to this
    /// call and not shared with the other methods here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RecupererNomsProgrammationsResponse RecupererNomsProgrammations(Empty request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(recupererNomsProgrammationsMethod, null, options, request);
    }

    /// <summary>
    /// Async names query. It is virtual like every method in this class, so a derived test double
    /// can override it and return canned responses without a channel.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RecupererNomsProgrammationsResponse> RecupererNomsProgrammationsAsync(Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return RecupererNomsProgrammationsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RecupererNomsProgrammationsResponse> RecupererNomsProgrammationsAsync(Empty request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(recupererNomsProgrammationsMethod, null, options, request);
    }

    /// <summary>
    /// Deletes a programmation and returns the common RetourAvecErreurProto. Whether the deletion
    /// happened is read from that message, or from an RpcException if the call itself failed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto SupprimerProgrammation(SupprimerProgrammationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SupprimerProgrammation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto SupprimerProgrammation(SupprimerProgrammationRequest request, grpc::CallOptions options)
    {
      // The delete descriptor supprimerProgrammationMethod is used by both the blocking and the
      // async delete forms.
      return CallInvoker.BlockingUnaryCall(supprimerProgrammationMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> SupprimerProgrammationAsync(SupprimerProgrammationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Packs headers, deadline and token, then forwards them to the async delete overload that
      // takes CallOptions.
      return SupprimerProgrammationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> SupprimerProgrammationAsync(SupprimerProgrammationRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(supprimerProgrammationMethod, null, options, request);
    }

    /// <summary>
    /// Adds a project item using an AjouterItemProjetRequest. Like the other write calls, its
    /// outcome comes back as RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto AjouterItemProjet(AjouterItemProjetRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return AjouterItemProjet(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto AjouterItemProjet(AjouterItemProjetRequest request, grpc::CallOptions options)
    {
      // Blocking add, sent through ajouterItemProjetMethod. The reply is the deserialized
      // RetourAvecErreurProto.
      return CallInvoker.BlockingUnaryCall(ajouterItemProjetMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> AjouterItemProjetAsync(AjouterItemProjetRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Async add with loose settings, delegating to the CallOptions form so that one line holds
      // the invocation.
      return AjouterItemProjetAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> AjouterItemProjetAsync(AjouterItemProjetRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(ajouterItemProjetMethod, null, options, request);
    }

    /// <summary>
    /// Locks an item. Lock and unlock are separate remote methods with their own request types and
    /// descriptors. Nothing in this client ties a lock to its later unlock; the caller issues both.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto VerrouillerItem(VerrouillerItemRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return VerrouillerItem(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto VerrouillerItem(VerrouillerItemRequest request, grpc::CallOptions options)
    {
      // verrouillerItemMethod is distinct from deverrouillerItemMethod. Swapping the two fields
      // would turn a lock request into an unlock on the server side.
      return CallInvoker.BlockingUnaryCall(verrouillerItemMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> VerrouillerItemAsync(VerrouillerItemRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return VerrouillerItemAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> VerrouillerItemAsync(VerrouillerItemRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(verrouillerItemMethod, null, options, request);
    }

    /// <summary>
    /// Unlocks an item with a DeverrouillerItemRequest. It returns the shared RetourAvecErreurProto
    /// in both the blocking and the async forms.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto DeverrouillerItem(DeverrouillerItemRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DeverrouillerItem(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto DeverrouillerItem(DeverrouillerItemRequest request, grpc::CallOptions options)
    {
      // Blocking unlock via deverrouillerItemMethod. Its failure modes are the same as for every
      // BlockingUnaryCall in this class.
      return CallInvoker.BlockingUnaryCall(deverrouillerItemMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> DeverrouillerItemAsync(DeverrouillerItemRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DeverrouillerItemAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> DeverrouillerItemAsync(DeverrouillerItemRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(deverrouillerItemMethod, null, options, request);
    }

    /// <summary>
    /// Renames a project item. This is separate from RenommerProgrammation: it uses its own request
    /// type and descriptor, renommerItemMethod.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto RenommerItem(RenommerItemRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return RenommerItem(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto RenommerItem(RenommerItemRequest request, grpc::CallOptions options)
    {
      // Blocking item rename. The request is serialized by the marshaller held in
      // renommerItemMethod.
      return CallInvoker.BlockingUnaryCall(renommerItemMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> RenommerItemAsync(RenommerItemRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Async item rename with loose settings, which are forwarded as a new CallOptions.
      return RenommerItemAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> RenommerItemAsync(RenommerItemRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(renommerItemMethod, null, options, request);
    }

    /// <summary>
    /// Queries locked project items with an Empty request. The descriptor field used below is named
    /// itemsProjetVerrouilledMethod, not after this method, so search for that name when tracing
    /// the call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual GetItemsProjetVerrouilledCollaboratifResponse GetItemsProjetVerrouilledCollaboratif(Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetItemsProjetVerrouilledCollaboratif(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual GetItemsProjetVerrouilledCollaboratifResponse GetItemsProjetVerrouilledCollaboratif(Empty request, grpc::CallOptions options)
    {
      // Blocking call through itemsProjetVerrouilledMethod. The result arrives as a
      // GetItemsProjetVerrouilledCollaboratifResponse.
      return CallInvoker.BlockingUnaryCall(itemsProjetVerrouilledMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetItemsProjetVerrouilledCollaboratifResponse> GetItemsProjetVerrouilledCollaboratifAsync(Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetItemsProjetVerrouilledCollaboratifAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    /// <summary>
    /// Async counterpart of the locked-items query. It shares the same descriptor, so both forms
    /// reach one remote method.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetItemsProjetVerrouilledCollaboratifResponse> GetItemsProjetVerrouilledCollaboratifAsync(Empty request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(itemsProjetVerrouilledMethod, null, options, request);
    }

    /// <summary>
    /// Queries the lockers with a GetVerrouilleursCollaboratifRequest. The reply type
    /// GetVerrouilleursCollaboratifResponse is dedicated to this call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual GetVerrouilleursCollaboratifResponse GetVerrouilleursCollaboratif(GetVerrouilleursCollaboratifRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetVerrouilleursCollaboratif(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual GetVerrouilleursCollaboratifResponse GetVerrouilleursCollaboratif(GetVerrouilleursCollaboratifRequest request, grpc::CallOptions options)
    {
      // The descriptor field verrouilleursCollaboratifMethod is shared by the blocking and async
      // forms of this query.
      return CallInvoker.BlockingUnaryCall(verrouilleursCollaboratifMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetVerrouilleursCollaboratifResponse> GetVerrouilleursCollaboratifAsync(GetVerrouilleursCollaboratifRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetVerrouilleursCollaboratifAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetVerrouilleursCollaboratifResponse> GetVerrouilleursCollaboratifAsync(GetVerrouilleursCollaboratifRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(verrouilleursCollaboratifMethod, null, options, request);
    }

    /// <summary>
    /// Locks the published models. The request is a JetonProto, the same message type the unlock
    /// call takes. Only the descriptor field, jetonMethod5 here, decides which remote method runs.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto VerrouillerModelesPublied(JetonProto request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return VerrouillerModelesPublied(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto VerrouillerModelesPublied(JetonProto request, grpc::CallOptions options)
    {
      // jetonMethod5 is used by both lock forms. Exchanging it with jetonMethod6 would swap lock
      // and unlock on the wire.
      return CallInvoker.BlockingUnaryCall(jetonMethod5, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> VerrouillerModelesPubliedAsync(JetonProto request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return VerrouillerModelesPubliedAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> VerrouillerModelesPubliedAsync(JetonProto request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(jetonMethod5, null, options, request);
    }

    /// <summary>
    /// Unlocks the published models with the same JetonProto type, routed through jetonMethod6
    /// rather than jetonMethod5.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto DeverrouillerModelesPublied(JetonProto request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DeverrouillerModelesPublied(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto DeverrouillerModelesPublied(JetonProto request, grpc::CallOptions options)
    {
      // Blocking unlock through jetonMethod6. As with the lock call, the result is the shared
      // RetourAvecErreurProto.
      return CallInvoker.BlockingUnaryCall(jetonMethod6, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> DeverrouillerModelesPubliedAsync(JetonProto request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DeverrouillerModelesPubliedAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> DeverrouillerModelesPubliedAsync(JetonProto request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(jetonMethod6, null, options, request);
    }

    /// <summary>
    /// Asks whether the published models are locked. The Empty request carries no fields, and the
    /// answer comes in IsModelesPubliedVerrouilledResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual IsModelesPubliedVerrouilledResponse IsModelesPubliedVerrouilled(Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return IsModelesPubliedVerrouilled(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual IsModelesPubliedVerrouilledResponse IsModelesPubliedVerrouilled(Empty request, grpc::CallOptions options)
    {
      // Blocking check through modelesPubliedVerrouilledMethod. The async form below uses the same
      // descriptor.
      return CallInvoker.BlockingUnaryCall(modelesPubliedVerrouilledMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<IsModelesPubliedVerrouilledResponse> IsModelesPubliedVerrouilledAsync(Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return IsModelesPubliedVerrouilledAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<IsModelesPubliedVerrouilledResponse> IsModelesPubliedVerrouilledAsync(Empty request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(modelesPubliedVerrouilledMethod, null, options, request);
    }

    /// <summary>
    /// File existence check. The answer comes back in RetourAvecErreurProto rather than in a
    /// dedicated response type, so callers read it from that message's fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto IsFichierExiste(IsFichierExisteRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return IsFichierExiste(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto IsFichierExiste(IsFichierExisteRequest request, grpc::CallOptions options)
    {
      // Blocking existence check sent through isFichierExisteMethod with a null host.
      return CallInvoker.BlockingUnaryCall(isFichierExisteMethod, null, options, request);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> IsFichierExisteAsync(IsFichierExisteRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Async existence check with loose settings, forwarded as a freshly built CallOptions.
      return IsFichierExisteAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> IsFichierExisteAsync(IsFichierExisteRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(isFichierExisteMethod, null, options, request);
    }

    /// <summary>
    /// Path validity check with loose call settings, returning RetourAvecErreurProto like the
    /// existence check.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto IsCheminValide(IsCheminValideRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // The headers, deadline and token are packed into CallOptions. The work is then handed to
      // the IsCheminValide overload that takes CallOptions.
      return IsCheminValide(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
  }
}
#endregion
