namespace TelbeZa.RPC;

using System;
using System.Threading;
using grpc = global::Grpc.Core;

public static partial class PersistanceMySystemService {
  public partial class PersistanceMySystemServiceClient : grpc::ClientBase<PersistanceMySystemServiceClient> {
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetDiffusionsVerrouilledResponse> GetDiffusionsVerrouilledAsync(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return GetDiffusionsVerrouilledAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetDiffusionsVerrouilledResponse> GetDiffusionsVerrouilledAsync(Empty request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(diffusionsVerrouilledMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual GetDashboardsVerrouilledResponse GetDashboardsVerrouilled(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return GetDashboardsVerrouilled(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual GetDashboardsVerrouilledResponse GetDashboardsVerrouilled(Empty request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(dashboardsVerrouilledMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetDashboardsVerrouilledResponse> GetDashboardsVerrouilledAsync(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return GetDashboardsVerrouilledAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetDashboardsVerrouilledResponse> GetDashboardsVerrouilledAsync(Empty request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(dashboardsVerrouilledMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual GetDashboardsModifiedResponse GetDashboardsModifiedAsync(GetDashboardsModifiedRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return GetDashboardsModifiedAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual GetDashboardsModifiedResponse GetDashboardsModifiedAsync(GetDashboardsModifiedRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(dashboardsModifiedMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetDashboardsModifiedResponse> GetDashboardsModifiedAsyncAsync(GetDashboardsModifiedRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return GetDashboardsModifiedAsyncAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<GetDashboardsModifiedResponse> GetDashboardsModifiedAsyncAsync(GetDashboardsModifiedRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(dashboardsModifiedMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto NotifierServeurSMTP(NotifierServeurSMTPRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return NotifierServeurSMTP(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto NotifierServeurSMTP(NotifierServeurSMTPRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(notifierServeurSMTPMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> NotifierServeurSMTPAsync(NotifierServeurSMTPRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return NotifierServeurSMTPAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> NotifierServeurSMTPAsync(NotifierServeurSMTPRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(notifierServeurSMTPMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto VerrouillerEmailSiErreurMessenger(JetonProto request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return VerrouillerEmailSiErreurMessenger(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto VerrouillerEmailSiErreurMessenger(JetonProto request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(jetonMethod7, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> VerrouillerEmailSiErreurMessengerAsync(JetonProto request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return VerrouillerEmailSiErreurMessengerAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> VerrouillerEmailSiErreurMessengerAsync(JetonProto request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(jetonMethod7, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto DeverrouillerEmailSiErreurMessenger(JetonProto request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return DeverrouillerEmailSiErreurMessenger(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto DeverrouillerEmailSiErreurMessenger(JetonProto request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(jetonMethod8, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> DeverrouillerEmailSiErreurMessengerAsync(JetonProto request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return DeverrouillerEmailSiErreurMessengerAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> DeverrouillerEmailSiErreurMessengerAsync(JetonProto request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(jetonMethod8, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual IsEmailSiErreurMessengerVerrouilledResponse IsEmailSiErreurMessengerVerrouilled(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return IsEmailSiErreurMessengerVerrouilled(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual IsEmailSiErreurMessengerVerrouilledResponse IsEmailSiErreurMessengerVerrouilled(Empty request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(emailSiErreurMessengerVerrouilledMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<IsEmailSiErreurMessengerVerrouilledResponse> IsEmailSiErreurMessengerVerrouilledAsync(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return IsEmailSiErreurMessengerVerrouilledAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<IsEmailSiErreurMessengerVerrouilledResponse> IsEmailSiErreurMessengerVerrouilledAsync(Empty request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(emailSiErreurMessengerVerrouilledMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto LogUndoRedo(LogUndoRedoRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return LogUndoRedo(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto LogUndoRedo(LogUndoRedoRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(logUndoRedoMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> LogUndoRedoAsync(LogUndoRedoRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return LogUndoRedoAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> LogUndoRedoAsync(LogUndoRedoRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(logUndoRedoMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourBoolProto AjouterProgrammeToProgrammation(AjouterProgrammeToProgrammationRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return AjouterProgrammeToProgrammation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourBoolProto AjouterProgrammeToProgrammation(AjouterProgrammeToProgrammationRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(ajouterProgrammeToProgrammationMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourBoolProto> AjouterProgrammeToProgrammationAsync(AjouterProgrammeToProgrammationRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return AjouterProgrammeToProgrammationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourBoolProto> AjouterProgrammeToProgrammationAsync(AjouterProgrammeToProgrammationRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(ajouterProgrammeToProgrammationMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourBoolProto SupprimerProgrammeToProgrammation(SupprimerProgrammeToProgrammationRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return SupprimerProgrammeToProgrammation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourBoolProto SupprimerProgrammeToProgrammation(SupprimerProgrammeToProgrammationRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(supprimerProgrammeToProgrammationMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourBoolProto> SupprimerProgrammeToProgrammationAsync(SupprimerProgrammeToProgrammationRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return SupprimerProgrammeToProgrammationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourBoolProto> SupprimerProgrammeToProgrammationAsync(SupprimerProgrammeToProgrammationRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(supprimerProgrammeToProgrammationMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourGroupePersistantBinaireProto ChargerDashboardIndex(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return ChargerDashboardIndex(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourGroupePersistantBinaireProto ChargerDashboardIndex(Empty request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(retourGroupeFromEmptyMethod8, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourGroupePersistantBinaireProto> ChargerDashboardIndexAsync(Empty request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return ChargerDashboardIndexAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourGroupePersistantBinaireProto> ChargerDashboardIndexAsync(Empty request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(retourGroupeFromEmptyMethod8, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourGroupePersistantBinaireProto ChargerDashboard(ChargerDashboardRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return ChargerDashboard(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourGroupePersistantBinaireProto ChargerDashboard(ChargerDashboardRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(chargerDashboardMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourGroupePersistantBinaireProto> ChargerDashboardAsync(ChargerDashboardRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return ChargerDashboardAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourGroupePersistantBinaireProto> ChargerDashboardAsync(ChargerDashboardRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(chargerDashboardMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto EnregistrerDashboardDistant(EnregistrerDashboardRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return EnregistrerDashboardDistant(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto EnregistrerDashboardDistant(EnregistrerDashboardRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(enregistrerDashboardMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> EnregistrerDashboardDistantAsync(EnregistrerDashboardRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return EnregistrerDashboardDistantAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> EnregistrerDashboardDistantAsync(EnregistrerDashboardRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(enregistrerDashboardMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto EnregistrerDashboardDossier(EnregistrerDashboardDossierRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return EnregistrerDashboardDossier(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto EnregistrerDashboardDossier(EnregistrerDashboardDossierRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(enregistrerDashboardDossierMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> EnregistrerDashboardDossierAsync(EnregistrerDashboardDossierRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return EnregistrerDashboardDossierAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> EnregistrerDashboardDossierAsync(EnregistrerDashboardDossierRequest request, grpc::CallOptions options) {
      return CallInvoker.AsyncUnaryCall(enregistrerDashboardDossierMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto SupprimerDashboard(SupprimerDashboardRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return SupprimerDashboard(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual RetourAvecErreurProto SupprimerDashboard(SupprimerDashboardRequest request, grpc::CallOptions options) {
      return CallInvoker.BlockingUnaryCall(supprimerDashboardMethod, null, options, request);
    }
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<RetourAvecErreurProto> SupprimerDashboardAsync(SupprimerDashboardRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
      return SupprimerDashboardAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
  }
}
