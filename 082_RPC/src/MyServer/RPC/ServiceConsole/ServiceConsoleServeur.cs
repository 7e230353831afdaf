/*
 * Exposes the admin console's settings, diagnostic counters, project and server-group management
 * and connectivity tests over gRPC. Each handler forwards its call, with the caller's session key,
 * to ConsoleSessionRegistry and wraps the RetourAvecErreur it gets back in a proto reply. The
 * class has no fields of its own. The session key, which nearly every handler reads afresh from
 * the call context, is the only thing linking one call to the next. Commands reply with a bare
 * RetourAvecErreurProto. Queries use typed replies in which either the error field or the value
 * field is set, never both. Apart from the three server tests and the stream subscription, which
 * are async, every handler runs synchronously and returns through Task.FromResult.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Grpc.Core;
using MyKernel.BI.Service;
using MyKernel.RPC.Client.Converters;
using MyServer.RPC.Converters;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using TelbeZa.RPC;
using MyIdentity.Service.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW.MyEnum;

namespace MyServer.RPC.ServiceConsole
{
    /// <summary>
    /// gRPC endpoint for the admin console. Every call follows the same pattern: take the session
    /// key from the call context, delegate to ConsoleSessionRegistry, and map the result to a proto
    /// message. Exceptions are logged and sent back as an error payload inside a normal reply, so
    /// the client never sees a gRPC fault status from these handlers.
    /// </summary>
    public sealed class ServiceConsoleServeur : ConsoleService.ConsoleServiceBase
    {
        /// <summary>
        /// Registers the caller's session key with the registry, passing null as the second
        /// argument. AbonnerEcouteur separately hands the registry a response stream for the same
        /// key. On success the handler returns the shared RetourAvecErreur.OperationReussie value
        /// converted to proto.
        /// </summary>
        public override Task<RetourAvecErreurProto> Initialiser(Empty request, ServerCallContext context)
        {
            try
            {
                ConsoleSessionRegistry.AddCispConsole(MyGrpcHelper.GetCleSession(context), null);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Drops the registry entry for this session key. RemoveCispConsole's result, if it has
        /// one, is not inspected, so a success reply here only means that no exception was thrown.
        /// </summary>
        public override Task<RetourAvecErreurProto> Deconnecter(Empty request, ServerCallContext context)
        {
            try
            {
                ConsoleSessionRegistry.RemoveCispConsole(MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Server-streaming subscription: the response stream is stored in the registry under the
        /// session key. gRPC completes a server stream once its handler returns, so the stream
        /// stays usable only while this method is still running, which is why it waits on the
        /// cancellation token.
        /// </summary>
        public override async Task AbonnerEcouteur(Empty request, IServerStreamWriter<CallBackResponseConsole> responseStream, ServerCallContext context)
        {
            try
            {
                ConsoleSessionRegistry.SetStreamCallBackConsole(MyGrpcHelper.GetCleSession(context), responseStream);
                // Waits asynchronously until the client cancels or the call ends; this handler
                // never writes to the stream itself.
                await MyGrpcHelper.AwaitCancellation(context.CancellationToken);
                // Runs only after the wait ends and uses the overload that takes no stream. The
                // registry entry for this key is therefore updated again before the handler
                // returns and gRPC closes the stream.
                ConsoleSessionRegistry.SetStreamCallBackConsole(MyGrpcHelper.GetCleSession(context));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                await Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// A failed registry result and an exception both produce an empty InfoVersion, because
        /// this handler sets no error field. The client therefore cannot tell a failure from an
        /// empty version string.
        /// </summary>
        public override Task<GetVersionResponse> GetVersion(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetVersionWebServices(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new GetVersionResponse { InfoVersion = String.Empty });
                }
                return Task.FromResult(new GetVersionResponse { InfoVersion = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new GetVersionResponse { InfoVersion = String.Empty });
            }
        }

        /// <summary>
        /// The reply object is created first and then receives exactly one field: Erreur, built
        /// from the whole failed RetourAvecErreur, or the converted OperationsEnCours on success.
        /// </summary>
        public override Task<IsOperationEnCoursConsoleResponse> IsOperationsEnCours(Empty request, ServerCallContext context)
        {
            try
            {
                IsOperationEnCoursConsoleResponse response = new IsOperationEnCoursConsoleResponse();
                RetourAvecErreur<OperationsEnCours> retour = ConsoleSessionRegistry.IsOperationEnCours(MyGrpcHelper.GetCleSession(context));
                if(!retour.IsOperationReussie)
                    response.Erreur = retour.ToProto();
                else
                    response.ListeJetonEtatTraitement = retour.Retour.ToProto();
                return Task.FromResult(response);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The exception itself is converted here, whereas most handlers first wrap it in a
                // new RetourAvecErreur.
                return Task.FromResult(new IsOperationEnCoursConsoleResponse { Erreur = ex.ToProto() });
            }
        }

        /// <summary>
        /// The registry's own RetourAvecErreur is passed back with only a proto conversion, so a
        /// refusal from ArreterLesOperations reaches the client as a normal error reply rather than
        /// a thrown exception.
        /// </summary>
        public override Task<RetourAvecErreurProto> ArreterOperations(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.ArreterLesOperations(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Uses the same reply shape as IsOperationsEnCours but detects failure through
        /// TryGetErreurProto, which supplies the error proto in one step. retour.Retour is read and
        /// converted only when that call returns false.
        /// </summary>
        public override Task<IsOperationEnCoursConsoleResponse> IsUtilisateurConnected(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<OperationsEnCours> retour = ConsoleSessionRegistry.IsUtilisateurConnecter(MyGrpcHelper.GetCleSession(context));
                IsOperationEnCoursConsoleResponse response;
                if (retour.TryGetErreurProto(out RetourAvecErreurProto erreur))
                {
                    response = new IsOperationEnCoursConsoleResponse { Erreur = erreur };
                }
                else
                {
                    response = new IsOperationEnCoursConsoleResponse
                    {
                        ListeJetonEtatTraitement = retour.Retour.ToProto()
                    };
                }
                return Task.FromResult(response);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new IsOperationEnCoursConsoleResponse { Erreur = ex.ToProto() });
            }
        }

        /// <summary>
        /// Forwards the disconnect request to SetDemandeDeconnexionDesUtilisateur and returns at
        /// once. The reply reflects only what that call returned, not whether any user has actually
        /// left.
        /// </summary>
        public override Task<RetourAvecErreurProto> DemanderUtilisateurDeconnecter(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetDemandeDeconnexionDesUtilisateur(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Passes the path and account id straight through without checking either. Unset request
        /// fields arrive as their protobuf defaults, such as an empty string or zero, and reach the
        /// registry that way.
        /// </summary>
        public override Task<RetourAvecErreurProto> AjouterProjet(AjouterProjetRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.MyServerAjouterProjet(MyGrpcHelper.GetCleSession(context), request.Chemin, request.IdCompte).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Projects are identified by name here, while AjouterProjet takes a path; the name is
        /// forwarded unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerProjet(SupprimerProjetRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.MyServerSupprimerProjet(MyGrpcHelper.GetCleSession(context), request.NomProjet).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Forwards the project name and the new path in that order, matching
        /// MyServerModifierProjet's parameters, with no checks on either.
        /// </summary>
        public override Task<RetourAvecErreurProto> ModifierProjet(ModifierProjetRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.MyServerModifierProjet(MyGrpcHelper.GetCleSession(context), request.NomProjet, request.NouveauChemin).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The integer is forwarded as sent: this handler applies no range check, so zero, negative
        /// or very large thread counts reach SetNbThreadsPourETL unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetNbThreadsPourETL(SetValueEntierRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetNbThreadsPourETL(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Uses the same SetValueEntierRequest as the thread-count setter, so the message type does
        /// not fix the value's unit. The value is forwarded without scaling or bounds checks.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetMaxAllowedMemory(SetValueEntierRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetMaxAllowedMemory(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// String setters such as this one share SetValueStringRequest. The value is forwarded
        /// without trimming or any path check.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetCheminReferenceMySystem(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetCheminReferenceMySystem(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The RPC name and the registry method name differ (SetIsJournalActivite), so searching by
        /// the RPC name alone will not find the registry side.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsJournalActiviteActif(SetValueBooleenRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsJournalActivite(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Sets the activity-journal path independently of its on/off flag. Neither handler checks
        /// the other setting's state.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetCheminJournalActivite(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetCheminJournalActivite(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Forwards the address string unchanged. A matching TesterServeurCenter handler further
        /// down is a separate call that the client makes on its own.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetAdresseServeurCenter(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetAdresseServeurCenter(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Same pattern as the Center address setter; TesterServeurAPI is the matching test call.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetAdresseServeurAPI(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetAdresseServeurAPI(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Same pattern as the other address setters; TesterServeurAuthentification is the matching
        /// test call.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetAdresseServeurAuthentification(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetAdresseServeurAuthentification(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The RPC name and the registry name differ here: the value goes unchanged to
        /// SetIdServeurPourPersistancePourEcouteCenter.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetServeurPourCenter(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIdServeurPourPersistancePourEcouteCenter(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Reads request.Port from a SetPortRequest rather than a SetValueEntierRequest. No check
        /// against the TCP range 0 to 65535 is made before forwarding.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetPortPourCenter(SetPortRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetPortPourEcouteDuCenter(MyGrpcHelper.GetCleSession(context), request.Port).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Goes to SetIsObjectSSL, not SetIsSSL. SetIsSSL is used by SetSSL below, which also
        /// carries certificate details.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsSSLPourCenter(SetValueBooleenRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsObjectSSL(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The proto language value is mapped to EnumLangue inside the try, so an exception thrown
        /// by ToEnum also ends as an error reply instead of a gRPC fault.
        /// </summary>
        public override Task<RetourAvecErreurProto> ChangerLangue(ChangerLangueRequest request, ServerCallContext context)
        {
            try
            {
                EnumLangue enumLangue = request.Langue.ToEnum();
                return Task.FromResult(ConsoleSessionRegistry.ChangerLangue(MyGrpcHelper.GetCleSession(context), enumLangue).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// A failed RetourAvecErreur&lt;bool&gt; is turned into its untyped form with
        /// ToRetourAvecErreur before conversion, and Valeur is set only on success. Because an
        /// unset proto bool reads as false, the client has to check Erreur to tell a failed read
        /// from a false setting.
        /// </summary>
        public override Task<RetourBoolProto> GetIsDiagnosticsActif(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<bool> retour = ConsoleSessionRegistry.IsActiverDiagnostics(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourBoolProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourBoolProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourBoolProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }
        /// <summary>
        /// Write counterpart of GetIsDiagnosticsActif. The registry methods are named
        /// IsActiverDiagnostics and SetIsActiverDiagnostics.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsDiagnosticsActif(SetValueBooleenRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsActiverDiagnostics(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Same read pattern as GetIsDiagnosticsActif: an unset Valeur reads as false, so only
        /// Erreur separates a failure from an off setting.
        /// </summary>
        public override Task<RetourBoolProto> GetIsInsererValeurDansETL(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<bool> retour = ConsoleSessionRegistry.IsInsererValeurDansETL(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourBoolProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourBoolProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourBoolProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Write counterpart of GetIsInsererValeurDansETL; the flag is forwarded unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsInsererValeurDansETL(SetValueBooleenRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsInsererValeurDansETL(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The registry returns the GC counters as strings, not numbers, so the reply is a
        /// RetourStringProto and no numeric conversion happens here.
        /// </summary>
        public override Task<RetourStringProto> GetObjetConstruitGC(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbObjetConstruitGC(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Same string-counter pattern as GetObjetConstruitGC, backed by GetNbObjetLibereGC.
        /// </summary>
        public override Task<RetourStringProto> GetObjetLibereGC(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbObjetLibereGC(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Same string-counter pattern, backed by GetNbObjetNonLibereGC.
        /// </summary>
        public override Task<RetourStringProto> GetObjetNonLibereGC(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbObjetNonLibereGC(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }
        /// <summary>
        /// Forwards to ReinitialiserInstanceCompteurGCConsoleService and returns its result
        /// unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> ReinitialiserInstanceCompteurGC(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.ReinitialiserInstanceCompteurGCConsoleService(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }
        #region InstanceCompteurDisposable
        /// <summary>
        /// Same read pattern as the GC counters, but backed by the registry's Disposable methods.
        /// The RPC names say Element, while the registry methods say Objet.
        /// </summary>
        public override Task<RetourStringProto> GetElementConstruitDisposable(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbObjetConstruitDisposable(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Backed by GetNbObjetLibereDisposable; the value is returned as a string.
        /// </summary>
        public override Task<RetourStringProto> GetElementLibereDisposable(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbObjetLibereDisposable(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// The RPC name says NonSupprimable, while the registry method it calls is
        /// GetNbObjetNonLibereDisposable.
        /// </summary>
        public override Task<RetourStringProto> GetElementNonSupprimableDisposable(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbObjetNonLibereDisposable(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Forwards to ReinitialiserInstanceCompteurDisposableConsoleService and returns its result
        /// unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> ReinitialiserInstanceCompteurDisposable(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.ReinitialiserInstanceCompteurDisposableConsoleService(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }
        #endregion

        /// <summary>
        /// Backed by GetDureeObjet. The duration comes back as a string, so its format is whatever
        /// the registry produced.
        /// </summary>
        public override Task<RetourStringProto> GetDuree(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetDureeObjet(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Backed by GetNbAppel; the count is returned as a string.
        /// </summary>
        public override Task<RetourStringProto> GetNombreAppel(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetNbAppel(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Forwards to ReinitialiserChronometreManagerConsoleService and returns its result
        /// unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> ReinitialiserChronometreManager(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.ReinitialiserChronometreManagerConsoleService(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The RPC named GC forwards to GCConsoleService. It takes nothing beyond the session key
        /// and reports only success or an error.
        /// </summary>
        public override Task<RetourAvecErreurProto> GC(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.GCConsoleService(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Returns the registry's log text as a single string in Valeur. ViderConsole below is the
        /// matching call that goes to ViderLogMessage.
        /// </summary>
        public override Task<RetourStringProto> VoirMessages(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<string> retour = ConsoleSessionRegistry.GetLogMessage(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourStringProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourStringProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Forwards to ViderLogMessage and returns its result unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> ViderConsole(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.ViderLogMessage(MyGrpcHelper.GetCleSession(context)).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Same bool-read pattern as the other Get handlers; the client must check Erreur before
        /// trusting a false Valeur.
        /// </summary>
        public override Task<RetourBoolProto> GetIsMoteurCascade(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<bool> retour = ConsoleSessionRegistry.GetIsMoteurCascade(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourBoolProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourBoolProto { Valeur = retour.Retour });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourBoolProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Write counterpart of GetIsMoteurCascade; the flag is forwarded unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsMoteurCascade(SetValueBooleenRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsMoteurCascade(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// The proto server description is converted to a GroupePersistantBinaire before the
        /// registry call. Because that conversion runs inside the try, a failure while converting
        /// also becomes an error reply.
        /// </summary>
        public override Task<RetourAvecErreurProto> AjouterServeur(AjouterServeurRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.MyServerAjouterServeur(MyGrpcHelper.GetCleSession(context), request.Serveur.ToGroupePersistantBinaire()).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Removal takes a plain string rather than a full server description, unlike
        /// AjouterServeur and TesterServeurSecondaire.
        /// </summary>
        public override Task<RetourAvecErreurProto> RetirerServeur(SetValueStringRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.MyServerRetirerServeur(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Reads through GetServeurActuel and converts the GroupePersistantBinaire back to proto
        /// only on success, so retour.Retour is never read after a failed call.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> GetServeurConnected(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<GroupePersistantBinaire> retour = ConsoleSessionRegistry.GetServeurActuel(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourGroupePersistantBinaireProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourGroupePersistantBinaireProto { Valeur = retour.Retour.ToProto() });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourGroupePersistantBinaireProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Despite the plural name, the registry returns a single GroupePersistantBinaire from
        /// GetListeGroupePersistance, and that one value fills Valeur.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> GetServeurSecondaires(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<GroupePersistantBinaire> retour = ConsoleSessionRegistry.GetListeGroupePersistance(MyGrpcHelper.GetCleSession(context));
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourGroupePersistantBinaireProto { Erreur = retour.ToRetourAvecErreur().ToProto() });
                }
                return Task.FromResult(new RetourGroupePersistantBinaireProto { Valeur = retour.Retour.ToProto() });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourGroupePersistantBinaireProto { Erreur = (new RetourAvecErreur(ex)).ToProto() });
            }
        }

        /// <summary>
        /// Takes a full server description, converted the same way as in AjouterServeur, and
        /// forwards it to TesterExistanceGroupePersistant. This handler does not call
        /// MyServerAjouterServeur.
        /// </summary>
        public override Task<RetourAvecErreurProto> TesterServeurSecondaire(TesterServeurSecondaireRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.TesterExistanceGroupePersistant(MyGrpcHelper.GetCleSession(context), request.Serveur.ToGroupePersistantBinaire()).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// This handler is async because the registry's test returns a task. Awaiting that task
        /// inside the try means a fault in it is caught and logged here just like a synchronous
        /// exception.
        /// </summary>
        public override async Task<RetourAvecErreurProto> TesterServeurCenter(Empty request, ServerCallContext context)
        {
            try
            {
                return (await ConsoleSessionRegistry.TestServeurCenter(MyGrpcHelper.GetCleSession(context))).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return (new RetourAvecErreur(ex)).ToProto();
            }
        }

        /// <summary>
        /// Same async pattern as TesterServeurCenter, backed by TestServeurAPI.
        /// </summary>
        public override async Task<RetourAvecErreurProto> TesterServeurAPI(Empty request, ServerCallContext context)
        {
            try
            {
                return (await ConsoleSessionRegistry.TestServeurAPI(MyGrpcHelper.GetCleSession(context))).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return (new RetourAvecErreur(ex)).ToProto();
            }
        }
        /// <summary>
        /// Same async pattern, backed by TestServeurAuthetification. Its catch converts the
        /// exception directly instead of wrapping it in a RetourAvecErreur.
        /// </summary>
        public override async Task<RetourAvecErreurProto> TesterServeurAuthentification(Empty request, ServerCallContext context)
        {
            try
            {
                return (await ConsoleSessionRegistry.TestServeurAuthetification(MyGrpcHelper.GetCleSession(context))).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ex.ToProto();
            }
        }


        /// <summary>
        /// request.StoreName is cast straight to the X509 StoreName enum. C# does not range-check
        /// an integer-to-enum cast, so 5 becomes StoreName.My, while 42 becomes an unnamed
        /// StoreName value that is passed on as is, together with the flag and the certificate
        /// subject.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetSSL(SetSSLRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsSSL(MyGrpcHelper.GetCleSession(context), request.IsActif, request.SujetCertificat, (StoreName)request.StoreName).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Forwards the flag to SetIsNFR, with the same shape as the other boolean setters.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsNFR(SetValueBooleenRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetIsNFR(MyGrpcHelper.GetCleSession(context), request.Value).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }

        /// <summary>
        /// Reads the log list from Journal directly, without a session key, so this handler does
        /// not depend on the caller having been registered by Initialiser.
        /// </summary>
        public override Task<GetListeDeLogActivableResponse> GetListeDeLogActivable(Empty request, ServerCallContext context)
        {
            try
            {
                // Liste is a get-only protobuf repeated field, so the collection initializer
                // appends the converted entries through RepeatedField's Add overload for sequences
                // instead of assigning a list.
                return Task.FromResult(new GetListeDeLogActivableResponse { ListeLogsActivable = new ListeLogsActivableProto { Liste = { Journal.GetListeLogActivables().ToProto().ListeDeLogActivableProtoValue } } });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new GetListeDeLogActivableResponse { Erreur = ex.ToProto() });
            }
        }

        /// <summary>
        /// Like the list read above, this bypasses ConsoleSessionRegistry and the session key. The
        /// request is converted with ToRetour and passed to Journal.ModifierLogActivable, whose
        /// result is returned.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerLogActivable(LogActivableProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(Journal.ModifierLogActivable(request.ToRetour()).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(ex.ToProto());
            }
        }

        /// <summary>
        /// Unlike SetPortPourCenter, this goes to the registry's SetPort. Both read request.Port
        /// from the same SetPortRequest and forward it without a range check.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetPort(SetPortRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(ConsoleSessionRegistry.SetPort(MyGrpcHelper.GetCleSession(context), request.Port).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult((new RetourAvecErreur(ex)).ToProto());
            }
        }
    }
}
