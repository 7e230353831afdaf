using Grpc.Core;
using MyAdministrator.RPC.Client;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using MyIdentity.BI.DTO;
using TelbeZa.RPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.RPC.ServiceSerialisation
{
    public sealed partial class ServiceSerialisationServeur : SerialisationService.SerialisationServiceBase
    {
        #region Gestion Utilisateur

        /// <summary>
        /// Each override below hands the request to the same-named overload without the
        /// ServerCallContext, which the partial class resolves by arity. It runs synchronously
        /// despite being async, so the task completes only when that work is done.
        /// </summary>
        public override async Task<RetourAvecErreurProto> SupprimerUtilisateurs(SupprimerUtilisateurRequest request, ServerCallContext context)
        {
            // Any exception is logged and turned into a RetourAvecErreur with the flag set to
            // true. The client then receives an error result inside a normal reply rather than a
            // failed gRPC status.
            try
            {
                return await SupprimerUtilisateur(request, context);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur(e, true).ToProto();
            }
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        /// <summary>
        /// The reply carries a list of ints. On failure the list payload is absent and only the
        /// error fields are filled.
        /// </summary>
        public override async Task<RetourListIntProto> SupprimerUtilisateursInactifs(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                return SupprimerUtilisateursInactifs(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<List<int>>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        public override async Task<RetourAvecErreurProto> ModifierUtilisateur(ModifierUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                return ModifierUtilisateur(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        public override async Task<RetourAvecErreurProto> ModifierCompte(InfoCompteDTOProto request, ServerCallContext context)
        {
            try
            {
                return ModifierCompte(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        public override async Task<RetourAvecErreurProto> AjouterRetirerGroupeUtilisateur(AjouterRetirerGroupeUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                return AjouterRetirerGroupeUtilisateur(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

        #endregion Gestion Utilisateur

        #region Gestion Groupe

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionCompatibilityKeys.cs
        /// <summary>
        /// On success the reply holds an int produced by the overload. On failure the int payload
        /// is left unset.
        /// </summary>
        public override async Task<RetourIntProto> AjouterGroupe(AjouterGroupeRequest request, ServerCallContext context)
        {
            try
            {
                return AjouterGroupe(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<int>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        public override async Task<RetourAvecErreurProto> RetirerGroupe(IdGroupeProto request, ServerCallContext context)
        {
            try
            {
                return RetirerGroupe(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        public override async Task<RetourAvecErreurProto> ModifierLicenceGroupe(ModifierLicenceGroupeRequest request, ServerCallContext context)
        {
            try
            {
                return ModifierLicenceGroupe(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

        #endregion Gestion Groupe

        #region Gestion Compte

#if DOUBLON // the same call stands in ServiceSerialisationServeur.LicenceProcessingOutputAndProxy.cs
        public override async Task<RetourAvecErreurProto> BloquerUtilisateur(BloquerUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                return BloquerUtilisateur(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        public override async Task<RetourAvecErreurProto> ModifierIsActifUtilisateur(ModifierIsActifUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                return ModifierIsActifUtilisateur(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        public override async Task<RetourAvecErreurProto> SupprimerCompte(InfoCompteDTOProto request, ServerCallContext context)
        {
            try
            {
                return SupprimerCompte(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

        #endregion Gestion Compte

        #region Gestion Licence

        /// <summary>
        /// Récupère toutes les sessions de licence connectées sur l'instance du serveur
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourListeLicenceJetonsDTOProto> GetLicencesConnected(Empty request, ServerCallContext context)
        {
            // This call takes no input. The reply covers only sessions known to this server
            // instance, not other instances.
            try
            {
                return await GetAllListLicenceJetonDTOForProxy(request, context);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                // Lists of LicenceJetonsDTO use a dedicated conversion method instead of the
                // generic ToProto.
                return new RetourAvecErreur<List<LicenceJetonsDTO>>(e, true).ToProtoRetourListeLicenceJetonsDTOProto();
            }
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        /// <summary>
        /// The RPC name differs from the overload it calls. DeconnecterLicence delegates to
        /// DeconnecterSessionLicence.
        /// </summary>
        public override async Task<RetourAvecErreurProto> DeconnecterLicence(JetonProto request, ServerCallContext context)
        {
            try
            {
                return DeconnecterSessionLicence(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.LicenceProcessingOutputAndProxy.cs
        public override async Task<RetourTupleBoolStringProto> ComparerVersionServeur(Empty request, ServerCallContext context)
        {
            try
            {
                return ComparerVersionServeur();
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                // The pair of a bool and a string has its own conversion to
                // RetourTupleBoolStringProto, and the same conversion is used on failure.
                return new RetourAvecErreur<Tuple<bool, string>>(e, true).ToProtoRetourTupleBoolStringProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        public override async Task<RetourAvecErreurProto> SupprimerSessionLicence(SupprimerSessionLicenceRequest request, ServerCallContext context)
        {
            try
            {
                return SupprimerSessionLicence(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

        #endregion Gestion Licence

        #region Gestion Licence Embedded

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        public override async Task<RetourEmbeddedLicenceDTOProto> ActiverEmbedded(IdGroupeProto request, ServerCallContext context)
        {
            try
            {
                return ActiverEmbedded(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<EmbeddedLicenceDTO>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.LicenceProcessingOutputAndProxy.cs
        public override async Task<RetourAvecErreurProto> ModifierAffectationGroupeEmbedded(ModifierAffectationGroupeEmbeddedRequest request, ServerCallContext context)
        {
            try
            {
                return ModifierAffectationGroupeEmbedded(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        public override async Task<RetourListeEmbeddedLicenceDTOProto> MettreAJourLicencesEmbedded(MettreAJourLicencesEmbeddedRequest request, ServerCallContext context)
        {
            try
            {
                return MettreAJourLicencesEmbedded(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<List<EmbeddedLicenceDTO>>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        /// <summary>
        /// Success returns a DateTime. On failure the reply comes from
        /// RetourAvecErreur&lt;DateTime&gt;, so no date value is meant to be read from it.
        /// </summary>
        public override async Task<RetourDateTimeProto> SetDateFinEvaluationEmbedded(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                return SetDateFinEvaluationEmbedded(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<DateTime>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        /// <summary>
        /// Here the date is nullable, so a successful reply may still hold no date. Callers must
        /// check the error flag to tell "no date" apart from "failed".
        /// </summary>
        public override async Task<RetourDateTimeNullableProto> GetDateFinEvaluationEmbedded(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                return GetDateFinEvaluationEmbedded(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<DateTime?>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        public override async Task<RetourNombreLicenceEmbeddedProto> GetNombreLicencesEmbedded(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                return GetNombreLicencesEmbedded(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<NombreLicenceEmbedded>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        public override async Task<RetourNombreConsultationEmbeddedProto> GetNombreConsultationsDuMois(GetNombreConsultationsDuMoisRequest request, ServerCallContext context)
        {
            try
            {
                return GetNombreConsultationsDuMois(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<NombreConsultationEmbedded>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        /// <summary>
        /// Exceptions here are converted to an error result but are not written to the journal.
        /// </summary>
        public override async Task<RetourBoolProto> IsMotDePasseAdminSystemValide(IsMotDePasseAdminSystemValideRequest request, ServerCallContext context)
        {
            try
            {
                return IsMotDePasseAdminSystemValide(request);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

        #endregion Gestion Licence Embedded

        #region Gestion Project

        /// <summary>
        /// As with the password check above, failures are returned to the client without being
        /// logged.
        /// </summary>
        public override async Task<RetourListProjectDTOProto> GetProjectsWithoutAccount(Empty request, ServerCallContext context)
        {
            try
            {
                return await GetProjetsSansCompte(request, context);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<List<ProjectDTO>>(e, true).ToProto();
            }
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        /// <summary>
        /// Failures here are returned without being logged.
        /// </summary>
        public override async Task<RetourStringProto> SetIdCompteAProjet(SetIdCompteAProjetRequest request, ServerCallContext context)
        {
            try
            {
                return SetIdCompteAProjet(request);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<string>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        public override async Task<RetourAvecErreurProto> ModifierProjet(ProjectDTOProto request, ServerCallContext context)
        {
            try
            {
                return ModifierProjet(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

        #endregion Gestion Project

        #region Gestion Activation Extension

        /// <summary>
        /// Méthode spéciale pour l'activation d'extension dans le projet depuis la gestion des extensions. 
        /// La méthode d'activation générique n'est pas appropriée du fait que les gestionnaire de base de données 
        /// se trouve du côté Administrator et non pas du côté centre
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourSortieActivateExtensionsProto> ActiverExtensions(ActiverExtensionsRequest request, ServerCallContext context)
        {
            try
            {
                // The serialisation session is resolved from the call context before any work is
                // done. If it cannot be obtained, its own error is returned, wrapped as a
                // SortieActivateExtensions result.
                var retour = GetSessionSerialisation(context);
                // TryGetRetour writes into the member serialisationSimple rather than a local, so
                // the value stays on the instance after the call.
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<MyIdentity.BI.Service.SortieActivateExtensions>(retour).ToProto();

                // Task.FromResult only wraps a value that has already been computed.
                // ActiverExtensions and ToProto both run synchronously on the calling thread
                // before the await.
                var result = await Task.FromResult(serialisationSimple.ActiverExtensions(
                    request.NomProjet,
                    request.Extensions.Select(item => item.ToObjet()).ToList()).ToProto());

                return result;
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<MyIdentity.BI.Service.SortieActivateExtensions>(e, true).ToProto();
            }
        }


        #endregion Gestion Activation Extension

        #region Utilisateur Additionnel

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        /// <summary>
        /// Unlike the other overrides, this call has no try/catch. An exception from the overload
        /// is not turned into a RetourAvecListErreurProto and reaches gRPC as a failed call.
        /// </summary>
        public override async Task<RetourAvecListErreurProto> SynchroniserUtilisateur(SynchroniserUtilisateurRequest request, ServerCallContext context)
        {
            return SynchroniserUtilisateur(request);
        }
#endif

        /// <summary>
        /// The error result is returned without being written to the journal.
        /// </summary>
        public override async Task<RetourStringProto> ImporterUtilisateursSerialisation(ImporterUtilisateursSerialisationRequest request, ServerCallContext context)
        {
            try
            {
                return await ImporterUtilisateurs(request, context);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<string>(e, true).ToProto();
            }
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        public override async Task<RetourAvecErreurProto> UpdateGroupName(UpdateGroupNameRequest request, ServerCallContext context)
        {
            try
            {
                return UpdateGroupName(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<bool>(e, true).ToProto();
            }
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        public override async Task<RetourListUserLicenceDTOProto> GetUtilisateursDuCompte(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                return GetUtilisateursDuCompte(request);
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                return new RetourAvecErreur<List<UtilisateurLicenceDTO>>(e, true).ToProto();
            }
        }
#endif

        #endregion Utilisateur Additionnel

        #region Gestion Vérifier Compatibilité

        /// <summary>
        /// A failure is reported as RetourAvecErreurEtWarnings with false as its first argument and
        /// no warnings added, and it is not logged.
        /// </summary>
        public override async Task<RetourAvecErreurEtWarningsProto> ValiderCompatibiliteSerialisationVersion(ValiderCompatibiliteVersionSerialisationRequest request, ServerCallContext context)
        {
            try
            {
                return await ValiderCompatibiliteVersionSerialisation(request, context);
            }
            catch (Exception e)
            {
                // The constructor takes a leading bool before the exception, unlike
                // RetourAvecErreur<T>, which takes the exception first.
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(e, true)).ToProto();
            }
        }

        #endregion Gestion Vérifier Compatibilité

    }
}
