using Grpc.Core;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using MyServer.Service;
using GalroVik.FW.Helper;
using TelbeZa.RPC;
using System.Collections.Concurrent;

namespace MyServer.RPC.ServicePersistanceLicence
{
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
#if DOUBLON
        //-----------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------
        public override Task<RetourListProjectDTOProto> GetProjects(Empty request, ServerCallContext context)
        {
            // Each handler runs the store call synchronously and returns a completed task. Any
            // exception is logged and copied into the response's Erreur field, so the gRPC call
            // still finishes with an OK status. Clients must check Erreur rather than rely on an
            // RpcException.
            try
            {
                // The list is converted to its proto form inside the try block, so a failure
                // during conversion is also reported through Erreur instead of escaping the
                // handler.
                return Task.FromResult(persistanceLicence.GetProjects().ToProto());
            }
            catch (System.Exception ex)
            {
                // The exception is written to the journal before the error response is built, so
                // the server log keeps the full exception. The client only receives the
                // RetourAvecErreur form of it.
                Journal.EcrireException(ex);
                // The reply carries no project list, only Erreur, so clients cannot tell an empty
                // result from a failure without checking that field.
                return Task.FromResult(new RetourListProjectDTOProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<RetourProjectDTOProto> EnregistrerSource(ProjectDTOProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.EnregistrerSource(request.ToDto()).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourProjectDTOProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> SupprimerSource(SupprimerSourceRequest request, ServerCallContext context)
        {
            try
            {
                // The source identifier is converted from its proto form before the store is
                // called. A malformed identifier that makes the conversion throw is returned as an
                // error like any store failure.
                return Task.FromResult(persistanceLicence.SupprimerSource(request.Nom).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(ex).ToProto());
            }
        }

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> AjouterProjets(AjouterProjetsRequest request, ServerCallContext context)
        {
            try
            {
                // The source identifier and the project identifier list are converted separately,
                // and both are passed to the store in one call.
                return Task.FromResult(persistanceLicence.AjouterProjets(request.SourceId.ToDto(), request.ListProjectId.ToDTO()).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreurProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> AjouterRetirerGroupeUtilisateur(AjouterRetirerGroupeUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                // Valeur is passed to the store unchanged, and the same method is used both to add
                // a user to a group and to remove one.
                return Task.FromResult(persistanceLicence.AjouterRetirerGroupeUtilisateur(request.UserId.ToDto(), request.GroupeId.ToDto(), request.Valeur).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // Here the exception converts directly into a RetourAvecErreurProto instead of
                // being wrapped in a RetourAvecErreur first, as most other handlers do.
                return Task.FromResult(ex.ToProto());
            }
        }

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<GetUtilisateurLicenceMigrationResponse> GetUtilisateurLicenceMigration(CompteIdProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetUtilisateurLicenceMigration(request.ToDto()).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new GetUtilisateurLicenceMigrationResponse() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> EnregistrerUtilisateurLicenceMigred(ListUtilisateurLicenceMigrationProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.EnregistrerUtilisateurLicenceMigred(request.ToDto()).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreurProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

        //-----------------------------------------------------------------------------------
        public override Task<RetourListUserLicenceDTOProto> GetUserAndGroupLicenceByAccountId(AccountIdProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetUserAndGroupLicenceByAccountId(request.ToDto()).ToRetourUserLicenceDTOProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourListUserLicenceDTOProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }

        //-----------------------------------------------------------------------------------
        public override Task<GetOpenIdResponse> GetOpenId(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetOpenId().ToRetourOpenIdProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new GetOpenIdResponse() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }

        //-----------------------------------------------------------------------------------
        public override Task<RetourStringProto> GetClePublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetClePublicationManuelleEnAttente(request.ToDto()).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // Erreur is filled from the exception's own ToProto conversion. The reply keeps
                // the RetourStringProto shape, with only the error set.
                return Task.FromResult(new RetourStringProto() { Erreur = ex.ToProto() });
            }
        }

        //-----------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------

        public override Task<RetourListGroupsLicenceProto> GetGroupsByUserId(UserIdProto request, ServerCallContext context)
        {
            try
            {
                // Groups use a dedicated converter that builds the RetourListGroupsLicenceProto,
                // rather than the generic ToProto used by the other list handlers.
                return Task.FromResult(persistanceLicence.GetGroupsByUserId(request.ToDto()).ToRetourListGroupeLicenceDTOProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourListGroupsLicenceProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }

        //-----------------------------------------------------------------------------------
        public override Task<UserLicenceDTOProtoResponse> GetUserById(UserIdProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetUserById(request.ToDto()).ToUserLicenceDTOProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // Only Erreur is set, so a client reading the user fields after a failure gets the
                // proto defaults.
                return Task.FromResult(new UserLicenceDTOProtoResponse() { Erreur = ex.ToProto() });
            }
        }

        public override Task<RetourListUserLicenceDTOProto> GetUsersActif(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetUsersActif().ToRetourUserLicenceDTOProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourListUserLicenceDTOProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> SynchroniserLicences(SynchroniserLicencesRequest request, ServerCallContext context)
        {
            try
            {
                // DateHeureActivite is a protobuf Timestamp, and ToDateTime yields a DateTime of
                // kind Utc. The store therefore receives the activity time in UTC, whatever zone
                // the caller used. KeyExceptionRef and KeyRatL are passed through unchanged.
                return Task.FromResult(persistanceLicence.SynchroniserLicences(request.KeyExceptionRef, request.KeyProjet.ToDto(), request.ListeProjectLicence.ToDto(), request.DateHeureActivite.ToDateTime(), request.KeyRatL).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreurProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

        //-----------------------------------------------------------------------------------
        public override Task<RetourIntProto> GetCountUsersActif(Empty request, ServerCallContext context)
        {
            try
            {
                // The count is wrapped in a RetourIntProto, so on failure the client sees Erreur
                // set and the value left at its default.
                return Task.FromResult(persistanceLicence.GetCountUsersActif().ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourIntProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }

        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> SetPasswordAdministrationServeur(SetPasswordAdministrationServeurRequest request, ServerCallContext context)
        {
            try
            {
                // The password arrives already in its PasswordCrypted form and is handed to the
                // store as received, with no transformation here.
                return Task.FromResult(persistanceLicence.SetPasswordAdministrationServeur(request.PasswordCrypted).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // As with the group handler, the exception converts straight into the return type
                // rather than going through RetourAvecErreur.
                return Task.FromResult(ex.ToProto());
            }
        }

        //-----------------------------------------------------------------------------------

#if DOUBLON
        public override Task<RetourAvecErreurProto> SetIsNFR(SetIsNFRRequest request, ServerCallContext context)
        {
            try
            {
                // SerialServer, the user, the project and the flag go to the store in a single
                // call, so the NFR flag is set for that user and project pair on the named server.
                return Task.FromResult(persistanceLicence.SetIsNFR(request.SerialServer, request.UserId.ToDto(), request.ProjectId.ToDto(), request.IsNFR).ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreurProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

        //-----------------------------------------------------------------------------------
        public override Task<RetourStringProto> GetSerialServer(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(persistanceLicence.GetSerialServer().ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourStringProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }

        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> InitialiserBase(Empty request, ServerCallContext context)
        {
            try
            {
                // Initialising the store goes through the same error handling as the queries, so a
                // failed initialisation is reported in Erreur rather than by a failed call.
                return Task.FromResult(persistanceLicence.InitialiserBase().ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(ex).ToProto());
            }
        }

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> VerifierEtatBase(Empty request, ServerCallContext context)
        {
            try
            {
                // A failed state check and a thrown exception both end up in Erreur, so the client
                // sees both the same way.
                return Task.FromResult(persistanceLicence.VerifierEtatBase().ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreurProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

#if DOUBLON
        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> FermerConnexion(Empty request, ServerCallContext context)
        {
            try
            {
                // Closing the connection is exposed remotely. Callers making store requests after
                // it depend on how the store reopens its connection.
                return Task.FromResult(persistanceLicence.FermerConnexion().ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreurProto() { Erreur = new MyException.FW.Classe.RetourAvecErreur(ex).ToProto() });
            }
        }
#endif

        //-----------------------------------------------------------------------------------
        public override async Task<RetourAvecErreurProto> ViderCacheProjet(NomProjetProto request, ServerCallContext context)
        {
            return await Task.FromResult(DispatcherCenterAPIHelper.ViderCacheProjetAsync(request.Nom).Result.ToProto());
        }

        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> Ping(Empty request, ServerCallContext context)
        {
            try
            {
                // The success reply carries IsOperationReussie, which the client reads.
                // Reaching this line shows the service is up, without touching the store.
                return Task.FromResult(MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(ex).ToProto());
            }
        }

        //-----------------------------------------------------------------------------------
        public override Task<RetourAvecErreurProto> PurgerAccountProjectNull(Empty request, ServerCallContext context)
        {
            try
            {
                // The purge is delegated entirely to the store, and this handler only reports its
                // outcome or failure.
                return Task.FromResult(persistanceLicence.PurgerAccountProjectNull().ToProto());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(ex).ToProto());
            }
        }
    }
}
