/*
 * Server-side gRPC handlers for licence persistence, covering migrated licence users, group
 * licences, system categories, purging, projects, user deletion, database state checks and user
 * lookups. Each handler converts the incoming proto message to DTOs, calls the shared
 * persistanceLicence object and converts its result back to a proto response. Any exception is
 * logged through Journal and turned into an error inside the response, so the client gets a normal
 * reply rather than an RPC failure. All handlers but one wrap a synchronous persistence call in
 * Task.FromResult; only SupprimerUtilisateursAsync awaits real asynchronous work.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyKernel.BI;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.RPC.Client.Converters;
using MyServer.RPC.Converters;
using TelbeZa.RPC;
using Empty = TelbeZa.RPC.Empty;
using MyIdentity.BI.Classe;

namespace MyServer.RPC.ServicePersistanceLicence
{
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
        #region Public
        public override async Task<RetourAvecErreurProto> EnregistrerUtilisateurLicenceMigred(ListUtilisateurLicenceMigrationProto request, ServerCallContext context)
        {
            try
            {
                // The persistence call runs to completion on the request thread before
                // Task.FromResult wraps it, so awaiting the already finished task only unwraps the
                // value and never yields.
                return await Task.FromResult(persistanceLicence.EnregistrerUtilisateurLicenceMigred(request.Liste.ToDto()).ToProto());
            }
            catch (Exception ex)
            {
                // Logging comes before conversion so the server keeps the full exception, while
                // the client receives only what ex.ToProto() carries.
                Journal.EcrireException(ex);
                return ex.ToProto();
            }
        }

        public override async Task<RetourAvecErreurProto> ModifierLicenceGroupe(ModifierLicenceGroupeRequest request, ServerCallContext context)
        {
            try
            {
                // Seven request fields map by position onto the persistence parameters; Type and
                // Inside go through ToEnum, while IsLocatif, IsAjout and CleEditeurInside pass
                // through unchanged, so reordering them would silently swap meanings.
                return await Task.FromResult(
                    persistanceLicence.ModifierLicenceGroupe(request.CompteId.ToDto(), request.GroupeId.ToDto(), request.Type.ToEnum(), request.IsLocatif, request.IsAjout, request.Inside.ToEnum(), request.CleEditeurInside)
                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ex.ToProto();
            }  
        }

        public override async Task<RetourBoolProto> MettreAJourCategoriesEtGroupesSystemes(
            MettreAJourCategoriesEtGroupesSystemesRequest request, ServerCallContext context)
        {
            try
            {
                // Only the Liste inside request.Categories is converted, so the Categories wrapper
                // message itself never reaches the persistence layer.
                return await Task.FromResult(this.persistanceLicence.MettreAJourCategoriesEtGroupesSystemes(request.CompteId.ToDto(),
                    request.Categories.Liste.ToDto()).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The response type carries a boolean result and an Erreur field, so the converted
                // exception goes into Erreur instead of being returned directly as in the
                // RetourAvecErreurProto handlers.
                return new RetourBoolProto { Erreur = ex.ToProto() };
            }
        }

        public override async Task<RetourAvecErreurProto> PurgerUserGroupInvalides(Empty request, ServerCallContext context)
        {
            try
            {
                return await Task.FromResult(this.persistanceLicence.PurgerUserGroupInvalides().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Wrapping the error in Task.FromResult and awaiting it gives the same reply as
                // returning ex.ToProto() directly, as the other handlers do.
                return await Task.FromResult(ex.ToProto());
            }
        }

        public override async Task<RetourListProjectDTOProto> GetProjects(Empty request, ServerCallContext context)
        {
            try
            {
                return await Task.FromResult(this.persistanceLicence.GetProjects().ToRetourListProjectDTOProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourListProjectDTOProto{Erreur = ex.ToProto()};
            }
        }

        public override async Task<RetourAvecErreurProto> SupprimerUtilisateursAsync(ListeIntProto request, ServerCallContext context)
        {
            try
            {
                // Here the persistence work is truly asynchronous; an exception thrown while it
                // runs still surfaces at this await and is caught below.
                return (await this.persistanceLicence.SupprimerUtilisateursAsync(request.ToListInt())).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ex.ToProto();
            }
        }

        public override async Task<RetourAvecErreurProto> VerifierEtatBase(Empty request, ServerCallContext context)
        {
            try
            {
                return await Task.FromResult(this.persistanceLicence.VerifierEtatBase().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ex.ToProto();
            }
        }

        public override async Task<UserLicenceDTOProtoResponse> GetUserByCompteLogin(GetUserByCompteLoginRequest request, ServerCallContext context)
        {
            try
            {
                return await Task.FromResult(
                    this.persistanceLicence.GetUserByCompteLogin(request.Compte, request.Login).ToUserLicenceDTOProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The error is built through a RetourAvecErreur object from the exception before
                // proto conversion, unlike the other handlers, which convert the exception
                // straight to proto.
                return new UserLicenceDTOProtoResponse { Erreur = new RetourAvecErreur(ex, true, null).ToProto() };
            }
        }

        public override async Task<GetUtilisateurLicenceMigrationResponse> GetUtilisateurLicenceMigration(CompteIdProto request, ServerCallContext context)
        {
            try
            {
                // The call stays outside the response initializer so that, if it throws, no
                // half-filled response is built.
                var result = this.persistanceLicence.GetUtilisateurLicenceMigration(request.ToDto());
                // Only the Retour part of the persistence result is copied into the response.
                return await Task.FromResult(new GetUtilisateurLicenceMigrationResponse
                {
                    UtilisateurLicenceMigration = result.Retour.ToProto()
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new GetUtilisateurLicenceMigrationResponse { Erreur = ex.ToProto() };
            }
        }

        public override async Task<RetourListAuthLicenceDTOProto> GetLicencesByIdUser(UserIdProto request, ServerCallContext context)
        {
            try
            {
                return await Task.FromResult(this.persistanceLicence.GetLicencesByIdUser(request.ToDto()).ToRetourListAuthLicenceDTOProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // A failed lookup gives a response with only Erreur set and no licence list.
                return new RetourListAuthLicenceDTOProto { Erreur = ex.ToProto() };
            }
        }
        #endregion
    }
}
