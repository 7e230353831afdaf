/*
 * Serves the gRPC SerialisationService calls for licence administration, embedded evaluation
 * dates, user add and removal, and account presentation. Each handler first resolves a
 * serialisation session from the call context, keeps it in serialisationSimple on the instance,
 * hands the decoded request fields to that session, and converts its result back into the proto
 * reply. A session lookup failure and any thrown exception both come back as an error-shaped reply
 * of the handler's own response type, not as an RPC fault, and exceptions are also written to the
 * journal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServiceSerialisation
{
    /// <summary>
    /// Implémentation de la classe service du fichier proto {SerialisationService}
    /// </summary>
    public sealed partial class ServiceSerialisationServeur : SerialisationService.SerialisationServiceBase
    {
        #region Administration

        public override async Task<RetourBoolProto> HasExtensionActive(HasExtensionActiveRequest request, ServerCallContext context)
        {
            try
            {
                // The session is looked up from the call context on every call; the returned
                // result holds either the session or the reason it could not be obtained.
                var retournisie = GetSessionSerialisation(context);
                if (!retournisie.IsOperationReussie)
                    return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>(retournisie));

                // Assigned to the instance member rather than a local, so each handler overwrites
                // the same serialisationSimple before using it.
                serialisationSimple = retournisie.Retour;

                // Task.FromResult wraps a value that is already computed, so the await finishes at
                // once and the session call runs synchronously on the request thread.
                return await Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(serialisationSimple.HasExtensionActive(request.IdCompte)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logging first and then returning the exception as an error result means the
                // client receives a normal reply with an error flag instead of a failed call
                // status.
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>(ex));
            }
        }


        // modifie les licences des groupes
        public override async Task<RetourAvecErreurProto> ModifierLicenceGroupe(ModifierLicenceGroupeRequest request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                // TryGetRetour tests success and assigns the session in one step; on failure the
                // session result is converted as is, because it already matches the
                // RetourAvecErreurProto reply.
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return retournisie.ToProto();

                // The enum-typed proto fields go through ToEnum, and the account and group
                // identifiers are unwrapped from their id messages before the call.
                return await Task.FromResult(serialisationSimple.ModifierLicenceGroupe(request.CompteId.Id,
                    request.GroupeId.Id,
                    request.Type.ToEnum(),
                    request.IsLocatif,
                    request.IsAjout,
                    request.Inside.ToEnum(),
                    request.CleEditeurInside)
                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex).ToProto();
            }
        }

        public override async Task<ListeRetourUserLicenceDTOProto> AjouterUtilisateurs(ListeUserDTOProto request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                // The reply is a list of per-user results, so a session failure is sent as a
                // one-element list that holds the error.
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return new List<RetourAvecErreur<UserLicenceDTO>> { new RetourAvecErreur<UserLicenceDTO>(retournisie) }.ToProto();

                // Unlike the Task.FromResult handlers, the add operation is really awaited, so the
                // request thread is released while it runs.
                return (await serialisationSimple.AjouterUtilisateursAsync(request.ToObjet())).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new List<RetourAvecErreur<UserLicenceDTO>> { new RetourAvecErreur<UserLicenceDTO>(ex) }.ToProto();
            }
        }



        #region Necessaire pour Embedded

        // +  mise a jour des licences embedded

        public override async Task<RetourListeEmbeddedLicenceDTOProto> MettreAJourLicencesEmbedded(MettreAJourLicencesEmbeddedRequest request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<List<EmbeddedLicenceDTO>>(retournisie).ToProto();

                // Sortie is converted to its domain object and passed first, with the unwrapped
                // account id second.
                return await Task.FromResult(serialisationSimple.MettreAJourLicencesEmbedded(request.Sortie.ToObjet(), request.CompteId.Id).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<EmbeddedLicenceDTO>>(ex).ToProto();
            }
        }

        public override async Task<RetourDateTimeProto> SetDateFinEvaluationEmbedded(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<DateTime>(retournisie).ToRetourDateTimeProto();

                // The DateTime result of the set operation is converted with the dedicated
                // DateTime reply converter, not the generic ToProto.
                return await Task.FromResult(serialisationSimple.SetDateFinEvaluationEmbedded(request.IdCompte).ToRetourDateTimeProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<DateTime>(ex).ToRetourDateTimeProto();
            }
        }

        public override async Task<RetourDateTimeNullableProto> GetDateFinEvaluationEmbedded(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<DateTime?>(retournisie).ToRetourDateTimeNullableProto();

                // The session result holds a nullable DateTime, so a successful reply can still
                // carry no date.
                return await Task.FromResult(serialisationSimple.GetDateFinEvaluationEmbedded(request.IdCompte).ToRetourDateTimeNullableProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<DateTime?>(ex).ToRetourDateTimeNullableProto();
            }
        }



        #endregion
        #endregion

        #region Licence methods
        public override async Task<RetourAvecErreurProto> SupprimerUtilisateur(SupprimerUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return retournisie.ToProto();

                // The repeated proto field is copied into a List before being handed to the
                // asynchronous removal.
                return (await serialisationSimple.SupprimerUtilisateursAsync(request.IdUserToDelete.ToList())).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex).ToProto();
            }
        }


        #endregion
        #region Bac à sable methods
        public override async Task<RetourInfoCompteDTOProto> GetComptePresentation(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                var retournisie = GetSessionSerialisation(context);
                if (!retournisie.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<CompteDTO>(retournisie).ToRetourCompteDTOProto();

                // The CompteDTO result is converted with ToRetourCompteDTOProto, which yields the
                // declared RetourInfoCompteDTOProto reply type.
                var a = await Task.FromResult(serialisationSimple.GetComptePresentation(request.IdCompte).ToRetourCompteDTOProto());
                return a;

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The error reply is built from the same CompteDTO result type as the success
                // path, so both come from one converter.
                return new RetourAvecErreur<CompteDTO>(ex).ToRetourCompteDTOProto();
            }
        }

        #endregion
    }
}
