using Compte.RPC;
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Extension.Extension;
using GalroVik.RPC.Server.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using static TelbeZa.RPC.SerialisationService;
using MyServer.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper;
using MyIdentity.BI.Service.Interface;
using MyIdentity.RPC.Server.Interfaces;

namespace MyServer.RPC.ServiceSerialisation
{
    public sealed partial class ServiceSerialisationServeur : SerialisationServiceBase
    {

        #region Méthodes

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        public override async Task<RetourBoolProto> MettreAJourCategoriesEtGroupesSystemes(MettreAJourCategoriesEtGroupesSystemesRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                // Every method follows the same pattern: resolve the serialisation bound to the
                // caller's session, and if that fails, send back its error in the reply type of
                // the method instead of throwing.
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<bool>(retour).ToProto();

                return serialisationSimple.MettreAJourCategoriesEtGroupesSystemes().ToProto();
            }
            catch (Exception ex)
            {
                // Exceptions never reach gRPC as a failed status; they are logged and sent back
                // inside the normal reply so the client reads every error the same way.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex).ToProto();
            }
        }
#endif

        public override async Task<RetourAvecErreurProto> UnsetPublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return retour.ToProto();

                return serialisationSimple.UnsetPublicationManuelleEnAttente(request.Nom).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex).ToProto();
            }
        }

        public override async Task<RetourBoolProto> GetIsPublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<bool>(retour).ToProto();

                return serialisationSimple.GetIsPublicationManuelleEnAttente(request.Nom).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex).ToProto();
            }
        }

        public override async Task<RetourInfoCompteDTOProto> AjouterCompte(AjouterCompteRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<CompteDTO>(retour).ToRetourCompteDTOProto();

                // The edition and identity provider configuration are converted from proto to DTO
                // before the call; the creation itself is awaited.
                return (await serialisationSimple.AjouterCompteAsync(request.CleLicence, request.NomCompte, request.Edition.ToDto(), request.ConfigurationIdentityProvider.ToDto(), request.IsSynchroAuto)).ToRetourCompteDTOProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<CompteDTO>(ex).ToRetourCompteDTOProto();
            }
        }

        public override async Task<RetourListeCategorieDTOProto> GetCategoriesDuCompte(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<List<CategorieDTO>>(retour).ToProto();

                // The account id from the request is passed unchecked; any validation happens in
                // the serialisation layer.
                return serialisationSimple.GetCategoriesDuCompte(request.IdCompte).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<CategorieDTO>>(ex).ToProto();
            }
        }

        private static async Task ReleaseSession(ServerCallContext context)
        {
            try
            {
                // The session key is read before waiting, while the call context is still live;
                // the release below needs this key.
                CleSession session = MyGrpcHelper.GetCleSession(context);
                // Blocks until the call's cancellation token fires, which is when the call ends or
                // is cancelled, so the session is freed only after the client has gone away.
                await MyGrpcHelper.AwaitCancellation(context.CancellationToken);
                SessionLicenceState.FermerSession(session);
            }
            catch (Exception ex)
            {
                // Failures are only logged, because nothing is waiting on this task to receive an
                // error.
                Journal.EcrireException(ex);
            }
        }

        public override async Task<RetourSortieDesactivateExtensionsProto> DesactiverExtensions(DesactiverExtensionsRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<SortieDesactivateExtensions>(retour).ToProto();

                // The repeated licence ids are copied into a List because the serialisation layer
                // takes a List.
                return serialisationSimple.DesactiverExtensions(request.NomProjet, request.LicencesId.ToList()).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieDesactivateExtensions>(ex).ToProto();
            }
        }

        public override async Task<RetourAvecErreurProto> ModifierIsActifUtilisateur(ModifierIsActifUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return retour.ToProto();

                // Only the Id of the UserId message is passed on.
                return serialisationSimple.ModifierIsActifUtilisateur(request.UserId.Id, request.IsActif).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex).ToProto();
            }
        }

        public override async Task<RetourAvecErreurProto> SupprimerSessionLicence(SupprimerSessionLicenceRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return retour.ToProto();

                // User id, machine, session and TSE flag are passed as received, and the removal
                // is awaited before conversion.
                return (await serialisationSimple.SupprimerSessionLicence(request.UserId.Id, request.Machine, request.Session, request.IsTSE)).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex).ToProto();
            }
        }

#if HORS_BUILD // counts the month's consultations, which no part holds
        public override async Task<RetourNombreConsultationEmbeddedProto> GetNombreConsultationsDuMois(GetNombreConsultationsDuMoisRequest request, ServerCallContext context)
        {
            try
            {
                // This is the only method that does not resolve the session serialisation first;
                // it runs the async query synchronously through AsyncHelper and converts the
                // result.
                return AsyncHelper.CallAndWait(() => GetNombreConsultationsDuMoisAsync(request)).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<NombreConsultationEmbedded>(ex).ToProto();
            }
        }
#endif

        #endregion
    }
}
