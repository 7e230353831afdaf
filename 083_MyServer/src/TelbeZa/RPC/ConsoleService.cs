/*
 * Declares the server side of a gRPC service named ConsoleService. Almost all of its calls are
 * unary request/response exchanges; AbonnerEcouteur is a single server-streaming subscription. An
 * abstract base class gives each call a virtual handler that fails with StatusCode.Unimplemented
 * by default, so a concrete server derives from it and overrides only the calls it serves. At
 * startup the host passes that subclass to one of two BindService overloads, which pair each
 * static __Method_ descriptor with a delegate bound to the instance; the gRPC runtime then routes
 * each incoming call by descriptor to the overriding method. Descriptors and handlers must agree
 * on request and response types, and both overloads must list the same calls.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  public static partial class ConsoleService
  {
    /// <summary>
    /// Holds per-type reflection results. Because it is a nested static generic class, every type
    /// argument T gets its own copy of the static fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// True when T implements Google.Protobuf.IBufferMessage and false otherwise, for example
      /// false for T = object. The static readonly initializer runs at most once per closed type,
      /// so the reflection check is paid once per message type rather than each time the flag is
      /// read.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [grpc::BindServiceMethod(typeof(ConsoleService), "BindService")]
    public abstract partial class ConsoleServiceBase
    {
      /// <summary>
      /// Unary handler taking Empty. The default body throws an RpcException that carries
      /// StatusCode.Unimplemented with an empty detail string. The gRPC runtime reports that status
      /// to the client in place of a response, so callers see any call the subclass does not
      /// override as unimplemented.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> Initialiser(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Returns a GetVersionResponse for an Empty request. Until a subclass overrides it, it
      /// answers with the same Unimplemented status as the other handlers.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.GetVersionResponse> GetVersion(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Server-streaming handler. Instead of returning one message, it writes any number of
      /// CallBackResponseConsole messages to responseStream, and the call stays open until the
      /// returned Task completes. An override that keeps the listener subscribed must not complete
      /// the Task early; context.CancellationToken signals when the call is cancelled, for instance
      /// when the client goes away.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task AbonnerEcouteur(global::TelbeZa.RPC.Empty request, grpc::IServerStreamWriter<global::TelbeZa.RPC.CallBackResponseConsole> responseStream, grpc::ServerCallContext context)
      {
        // For the streaming call the default exception ends the call before any message is written
        // to responseStream.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Takes Empty and reports the outcome in a RetourAvecErreurProto, the response type shared
      /// by most commands of this service.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> Deconnecter(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Answers with an IsOperationEnCoursConsoleResponse. IsUtilisateurConnected reuses the same
      /// response message type, so a change to that message affects both calls.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse> IsOperationsEnCours(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Command with Empty input and a RetourAvecErreurProto result; the default throws the
      /// Unimplemented status.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> ArreterOperations(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Shares IsOperationEnCoursConsoleResponse with IsOperationsEnCours instead of having a
      /// response type of its own.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse> IsUtilisateurConnected(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Empty request and RetourAvecErreurProto response, failing with Unimplemented unless
      /// overridden.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> DemanderUtilisateurDeconnecter(global::TelbeZa.RPC.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Handler whose request carries data, an AjouterProjetRequest. Its parameter type must match
      /// the descriptor __Method_AjouterProjet and the delegate type written in the binder
      /// overload.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> AjouterProjet(global::TelbeZa.RPC.AjouterProjetRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Takes a SupprimerProjetRequest. Overriding it is what makes the descriptor registered for
      /// it do anything other than report Unimplemented.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> SupprimerProjet(global::TelbeZa.RPC.SupprimerProjetRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Takes a ModifierProjetRequest and returns a RetourAvecErreurProto, like the other two
      /// project calls.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> ModifierProjet(global::TelbeZa.RPC.ModifierProjetRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
    }

    /// <summary>
    /// Builds a ServerServiceDefinition for hosting styles that register definitions directly on a
    /// server. Each AddMethod call pairs a descriptor with a method group on serviceImpl, and
    /// overload resolution picks the unary or server-streaming AddMethod from that method group's
    /// signature. Because the method groups become delegates here, serviceImpl must not be null:
    /// creating a delegate on a null instance throws before Build is reached.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(ConsoleServiceBase serviceImpl)
    {
      // All registrations are chained on one builder, and the Build call at the end of the chain
      // produces the definition that is handed to the server.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Initialiser, serviceImpl.Initialiser)
          .AddMethod(__Method_GetVersion, serviceImpl.GetVersion)
          .AddMethod(__Method_AbonnerEcouteur, serviceImpl.AbonnerEcouteur)
          .AddMethod(__Method_Deconnecter, serviceImpl.Deconnecter)
          .AddMethod(__Method_IsOperationsEnCours, serviceImpl.IsOperationsEnCours)
          .AddMethod(__Method_ArreterOperations, serviceImpl.ArreterOperations)
          .AddMethod(__Method_IsUtilisateurConnected, serviceImpl.IsUtilisateurConnected)
          .AddMethod(__Method_DemanderUtilisateurDeconnecter, serviceImpl.DemanderUtilisateurDeconnecter)
          .AddMethod(__Method_AjouterProjet, serviceImpl.AjouterProjet)
          .AddMethod(__Method_SupprimerProjet, serviceImpl.SupprimerProjet)
          .AddMethod(__Method_ModifierProjet, serviceImpl.ModifierProjet)
          .AddMethod(__Method_SetNbThreadsPourETL, serviceImpl.SetNbThreadsPourETL)
          .AddMethod(__Method_SetMaxAllowedMemory, serviceImpl.SetMaxAllowedMemory)
          .AddMethod(__Method_SetCheminReferenceMySystem, serviceImpl.SetCheminReferenceMySystem)
          .AddMethod(__Method_SetIsJournalActiviteActif, serviceImpl.SetIsJournalActiviteActif)
          .AddMethod(__Method_SetCheminJournalActivite, serviceImpl.SetCheminJournalActivite)
          .AddMethod(__Method_SetAdresseServeurCenter, serviceImpl.SetAdresseServeurCenter)
          .AddMethod(__Method_SetAdresseServeurAPI, serviceImpl.SetAdresseServeurAPI)
          .AddMethod(__Method_SetAdresseServeurAuthentification, serviceImpl.SetAdresseServeurAuthentification)
          .AddMethod(__Method_SetServeurPourCenter, serviceImpl.SetServeurPourCenter)
          .AddMethod(__Method_SetPortPourCenter, serviceImpl.SetPortPourCenter)
          .AddMethod(__Method_SetIsSSLPourCenter, serviceImpl.SetIsSSLPourCenter)
          .AddMethod(__Method_ChangerLangue, serviceImpl.ChangerLangue)
          .AddMethod(__Method_SetPort, serviceImpl.SetPort)
          .AddMethod(__Method_SetSSL, serviceImpl.SetSSL)
          .AddMethod(__Method_SetIsNFR, serviceImpl.SetIsNFR)
          .AddMethod(__Method_GetIsDiagnosticsActif, serviceImpl.GetIsDiagnosticsActif)
          .AddMethod(__Method_SetIsDiagnosticsActif, serviceImpl.SetIsDiagnosticsActif)
          .AddMethod(__Method_GetIsInsererValeurDansETL, serviceImpl.GetIsInsererValeurDansETL)
          .AddMethod(__Method_SetIsInsererValeurDansETL, serviceImpl.SetIsInsererValeurDansETL)
          .AddMethod(__Method_GetObjetConstruitGC, serviceImpl.GetObjetConstruitGC)
          .AddMethod(__Method_GetObjetLibereGC, serviceImpl.GetObjetLibereGC)
          .AddMethod(__Method_GetObjetNonLibereGC, serviceImpl.GetObjetNonLibereGC)
          .AddMethod(__Method_ReinitialiserInstanceCompteurGC, serviceImpl.ReinitialiserInstanceCompteurGC)
          .AddMethod(__Method_GetElementConstruitDisposable, serviceImpl.GetElementConstruitDisposable)
          .AddMethod(__Method_GetElementLibereDisposable, serviceImpl.GetElementLibereDisposable)
          .AddMethod(__Method_GetElementNonSupprimableDisposable, serviceImpl.GetElementNonSupprimableDisposable)
          .AddMethod(__Method_ReinitialiserInstanceCompteurDisposable, serviceImpl.ReinitialiserInstanceCompteurDisposable)
          .AddMethod(__Method_GetDuree, serviceImpl.GetDuree)
          .AddMethod(__Method_GetNombreAppel, serviceImpl.GetNombreAppel)
          .AddMethod(__Method_ReinitialiserChronometreManager, serviceImpl.ReinitialiserChronometreManager)
          .AddMethod(__Method_GC, serviceImpl.GC)
          .AddMethod(__Method_VoirMessages, serviceImpl.VoirMessages)
          .AddMethod(__Method_ViderConsole, serviceImpl.ViderConsole)
          .AddMethod(__Method_GetIsMoteurCascade, serviceImpl.GetIsMoteurCascade)
          .AddMethod(__Method_SetIsMoteurCascade, serviceImpl.SetIsMoteurCascade)
          .AddMethod(__Method_AjouterServeur, serviceImpl.AjouterServeur)
          .AddMethod(__Method_RetirerServeur, serviceImpl.RetirerServeur)
          .AddMethod(__Method_GetServeurConnected, serviceImpl.GetServeurConnected)
          .AddMethod(__Method_GetServeurSecondaires, serviceImpl.GetServeurSecondaires)
          .AddMethod(__Method_TesterServeurSecondaire, serviceImpl.TesterServeurSecondaire)
          .AddMethod(__Method_TesterServeurCenter, serviceImpl.TesterServeurCenter)
          .AddMethod(__Method_TesterServeurAPI, serviceImpl.TesterServeurAPI)
          .AddMethod(__Method_TesterServeurAuthentification, serviceImpl.TesterServeurAuthentification)
          .AddMethod(__Method_GetListeDeLogActivable, serviceImpl.GetListeDeLogActivable)
          .AddMethod(__Method_EnregistrerLogActivable, serviceImpl.EnregistrerLogActivable)
          .Build();
    }

    /// <summary>
    /// Binder-based overload, found through the BindServiceMethod attribute on ConsoleServiceBase,
    /// which names this type and the method name "BindService". Each line gives the binder a
    /// descriptor and an explicitly typed delegate. When serviceImpl is null every delegate is
    /// null, so a binder can collect the descriptors without an instance. The ternaries avoid the
    /// exception that creating a delegate on a null instance would raise.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, ConsoleServiceBase serviceImpl)
    {
      // The generic arguments of each delegate must equal the request and response types of the
      // paired descriptor and handler. Changing a message type in ConsoleServiceBase means
      // changing it here too, or the line no longer compiles.
      serviceBinder.AddMethod(__Method_Initialiser, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.Initialiser));
      serviceBinder.AddMethod(__Method_GetVersion, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionResponse>(serviceImpl.GetVersion));
      // The only ServerStreamingServerMethod in the list, matching the stream-writer parameter of
      // AbonnerEcouteur; wrapping it in a UnaryServerMethod would not compile.
      serviceBinder.AddMethod(__Method_AbonnerEcouteur, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.CallBackResponseConsole>(serviceImpl.AbonnerEcouteur));
      serviceBinder.AddMethod(__Method_Deconnecter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.Deconnecter));
      serviceBinder.AddMethod(__Method_IsOperationsEnCours, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse>(serviceImpl.IsOperationsEnCours));
      serviceBinder.AddMethod(__Method_ArreterOperations, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ArreterOperations));
      serviceBinder.AddMethod(__Method_IsUtilisateurConnected, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsOperationEnCoursConsoleResponse>(serviceImpl.IsUtilisateurConnected));
      serviceBinder.AddMethod(__Method_DemanderUtilisateurDeconnecter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.DemanderUtilisateurDeconnecter));
      // The project calls use their own request messages, AjouterProjetRequest,
      // SupprimerProjetRequest and ModifierProjetRequest, instead of Empty.
      serviceBinder.AddMethod(__Method_AjouterProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.AjouterProjet));
      serviceBinder.AddMethod(__Method_SupprimerProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SupprimerProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SupprimerProjet));
      serviceBinder.AddMethod(__Method_ModifierProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierProjet));
      // Setters share generic request messages by kind of value: SetValueEntierRequest for
      // integers, SetValueStringRequest for strings and SetValueBooleenRequest for booleans.
      // SetPortRequest, SetSSLRequest and ChangerLangueRequest are dedicated forms.
      serviceBinder.AddMethod(__Method_SetNbThreadsPourETL, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueEntierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetNbThreadsPourETL));
      serviceBinder.AddMethod(__Method_SetMaxAllowedMemory, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueEntierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetMaxAllowedMemory));
      serviceBinder.AddMethod(__Method_SetCheminReferenceMySystem, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetCheminReferenceMySystem));
      serviceBinder.AddMethod(__Method_SetIsJournalActiviteActif, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsJournalActiviteActif));
      serviceBinder.AddMethod(__Method_SetCheminJournalActivite, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetCheminJournalActivite));
      serviceBinder.AddMethod(__Method_SetAdresseServeurCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetAdresseServeurCenter));
      serviceBinder.AddMethod(__Method_SetAdresseServeurAPI, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetAdresseServeurAPI));
      serviceBinder.AddMethod(__Method_SetAdresseServeurAuthentification, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetAdresseServeurAuthentification));
      serviceBinder.AddMethod(__Method_SetServeurPourCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetServeurPourCenter));
      // SetPortRequest serves both this setter and SetPort below, so both port setters read the
      // same message shape.
      serviceBinder.AddMethod(__Method_SetPortPourCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetPortRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetPortPourCenter));
      serviceBinder.AddMethod(__Method_SetIsSSLPourCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsSSLPourCenter));
      serviceBinder.AddMethod(__Method_ChangerLangue, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ChangerLangueRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ChangerLangue));
      serviceBinder.AddMethod(__Method_SetPort, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetPortRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetPort));
      serviceBinder.AddMethod(__Method_SetSSL, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetSSLRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetSSL));
      serviceBinder.AddMethod(__Method_SetIsNFR, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsNFR));
      // Getters of boolean state answer with RetourBoolProto rather than RetourAvecErreurProto.
      serviceBinder.AddMethod(__Method_GetIsDiagnosticsActif, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.GetIsDiagnosticsActif));
      serviceBinder.AddMethod(__Method_SetIsDiagnosticsActif, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsDiagnosticsActif));
      serviceBinder.AddMethod(__Method_GetIsInsererValeurDansETL, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.GetIsInsererValeurDansETL));
      serviceBinder.AddMethod(__Method_SetIsInsererValeurDansETL, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsInsererValeurDansETL));
      // The counter and timing queries from here to GetNombreAppel answer with RetourStringProto.
      // Each group is followed by a Reinitialiser call that takes Empty and returns
      // RetourAvecErreurProto.
      serviceBinder.AddMethod(__Method_GetObjetConstruitGC, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetObjetConstruitGC));
      serviceBinder.AddMethod(__Method_GetObjetLibereGC, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetObjetLibereGC));
      serviceBinder.AddMethod(__Method_GetObjetNonLibereGC, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetObjetNonLibereGC));
      serviceBinder.AddMethod(__Method_ReinitialiserInstanceCompteurGC, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ReinitialiserInstanceCompteurGC));
      serviceBinder.AddMethod(__Method_GetElementConstruitDisposable, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetElementConstruitDisposable));
      serviceBinder.AddMethod(__Method_GetElementLibereDisposable, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetElementLibereDisposable));
      serviceBinder.AddMethod(__Method_GetElementNonSupprimableDisposable, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetElementNonSupprimableDisposable));
      serviceBinder.AddMethod(__Method_ReinitialiserInstanceCompteurDisposable, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ReinitialiserInstanceCompteurDisposable));
      serviceBinder.AddMethod(__Method_GetDuree, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetDuree));
      serviceBinder.AddMethod(__Method_GetNombreAppel, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetNombreAppel));
      serviceBinder.AddMethod(__Method_ReinitialiserChronometreManager, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ReinitialiserChronometreManager));
      // Registered under its own descriptor __Method_GC. The handler name is a member reached
      // through serviceImpl, so it does not collide with System.GC.
      serviceBinder.AddMethod(__Method_GC, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.GC));
      // VoirMessages returns its content as a RetourStringProto, while ViderConsole below only
      // reports success or error.
      serviceBinder.AddMethod(__Method_VoirMessages, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.VoirMessages));
      serviceBinder.AddMethod(__Method_ViderConsole, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ViderConsole));
      serviceBinder.AddMethod(__Method_GetIsMoteurCascade, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.GetIsMoteurCascade));
      serviceBinder.AddMethod(__Method_SetIsMoteurCascade, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueBooleenRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsMoteurCascade));
      serviceBinder.AddMethod(__Method_AjouterServeur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterServeurRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.AjouterServeur));
      // RetirerServeur takes a SetValueStringRequest, while AjouterServeur above takes its own
      // AjouterServeurRequest, so adding and removing a server use different message shapes.
      serviceBinder.AddMethod(__Method_RetirerServeur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetValueStringRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.RetirerServeur));
      // Both server listings, connected and secondary, answer with
      // RetourGroupePersistantBinaireProto.
      serviceBinder.AddMethod(__Method_GetServeurConnected, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(serviceImpl.GetServeurConnected));
      serviceBinder.AddMethod(__Method_GetServeurSecondaires, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(serviceImpl.GetServeurSecondaires));
      // TesterServeurSecondaire takes a request message; the Center, API and Authentification
      // tests that follow take Empty.
      serviceBinder.AddMethod(__Method_TesterServeurSecondaire, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.TesterServeurSecondaireRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.TesterServeurSecondaire));
      serviceBinder.AddMethod(__Method_TesterServeurCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.TesterServeurCenter));
      serviceBinder.AddMethod(__Method_TesterServeurAPI, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.TesterServeurAPI));
      serviceBinder.AddMethod(__Method_TesterServeurAuthentification, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.TesterServeurAuthentification));
      // GetListeDeLogActivable and EnregistrerLogActivable form a read and write pair, and the
      // write takes a LogActivableProto directly as its request.
      serviceBinder.AddMethod(__Method_GetListeDeLogActivable, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetListeDeLogActivableResponse>(serviceImpl.GetListeDeLogActivable));
      // Last registration. A call added to the service must be appended to both overloads, because
      // the builder overload and this one list their methods independently.
      serviceBinder.AddMethod(__Method_EnregistrerLogActivable, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.LogActivableProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.EnregistrerLogActivable));
    }

  }
}
#endregion
