using System;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Interface;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Server.Service.Serialisation;
using MyIdentity.Service.Converters;
using MyKernel.BI.Helper;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServiceSerialisation
{
    /// <summary>
    /// Service pour les opération server de serialisation.
    /// </summary>
    public sealed partial class ServiceSerialisationServeur : SerialisationService.SerialisationServiceBase
    {
        /// <summary>
        /// Déconnecte la licence associée au jeton.
        /// </summary>
        /// <returns>Retourne un résultat de l'opération </returns>
        public override async Task<RetourAvecErreurProto> DeconnecterLicence(JetonProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                // serialisationSimple is a member of this partial class, not a local, so the out
                // parameter overwrites shared state on every call.
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    RetourAvecErreurProto? p = rar.ToProto();
                    return p;
                }

                // Disconnection goes through SessionRegistry with the request token, not through
                // the session object; the session lookup above acts only as a gate.
                return await Task.FromResult(SessionRegistry.DeconnecterLicence(request.ToJeton()).ToProto());
            }
            catch (Exception exception)
            {
                // Every exception is logged and then returned as an error result, so the caller
                // receives a normal reply instead of a failed gRPC status.
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Modifie un compte a l'aide du service de sérialisation.
        /// </summary>
        /// <returns>Retourne un résultat ok sérialisation</returns>>
        public override async Task<RetourAvecErreurProto> ModifierCompte(InfoCompteDTOProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    RetourAvecErreurProto? p = rar.ToProto();
                    return p;
                }

                CompteDTO info = request.ToObjet();
                // The converted DTO is kept in a local so the same instance feeds both the
                // serialisation call and the cache update below.
                RetourAvecErreur resultat = await serialisationSimple.ModifierCompteAsync(info);
                // The cache is updated from the request data once ModifierCompteAsync has
                // completed successfully.
                if (resultat.IsOperationReussie)
                {
                    ProjectServerCache.MettreAJourCompte(info.ToInfoCompteDTO().ToCompte());
                }
                return resultat.ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Supprime un compte a l'aide du service de sérialisation.
        /// </summary>
        /// <returns>Retourne un résultat de l'opération </returns>>
        public override async Task<RetourAvecErreurProto> SupprimerCompte(InfoCompteDTOProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    RetourAvecErreurProto? p = rar.ToProto();
                    return p;
                }

                RetourAvecErreur retour = await serialisationSimple.SupprimerCompteAsync(request.ToDto());
                return retour.ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception).ToProto();
            }
        }

#if DOUBLON // another form of Initialiser: the client calls it with Empty (ServiceSerialisationServeur.cs)
        /// <summary>
        /// Initialise un service de sérialisation, et l'enregistrer.
        /// </summary>
        /// <returns>Retourne un résultat de l'opération </returns>
        public override async Task<RetourAvecErreurProto> Initialiser(JetonProto request, ServerCallContext context)
        {
            try
            {
                // The session key comes from the call context, so the new serialisation object is
                // tied to the caller's session rather than to anything in the request token.
                CleSession cleSession = context.GetCleSession();
                serialisationSimple = new Serialisation();
                // Registration happens before Initialiser() runs, so a refused registration
                // returns early and leaves the new object uninitialised.
                RetourAvecErreur rar = SessionLicenceState.Enregistrer(cleSession, serialisationSimple);
                if (rar.IsOperationReussie == false)
                {
                    RetourAvecErreurProto? p = rar.ToProto();
                    return p;
                }

                // If initialisation fails here, the registration made above stays in place; the
                // failure only travels back in the result.
                RetourAvecErreur resultat = serialisationSimple.Initialiser();
                return await Task.FromResult(resultat.ToProto());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception).ToProto();
            }
        }
#endif

        /// <summary>
        /// Retourne une clé pour la demande de désactivation d'extensions des licenses.
        /// </summary>
        public override async Task<RetourStringProto> GetCleDemandeDesactivationExtensions(GetCleDemandeDesactivationExtensionsRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    // The untyped session error is wrapped in a typed result because this call
                    // must answer with a string result message.
                    RetourStringProto? p = new RetourAvecErreur<string>(rar).ToProto();
                    return p;
                }

                // LicencesId is a protobuf repeated field, so ToList() copies it into the list
                // type the service expects; an empty request gives an empty list.
                RetourAvecErreur<string> retour = serialisationSimple.GetCleDemandeDesactivationExtensions(request.NomProjet, request.LicencesId.ToList());
                return await Task.FromResult(retour.ToProto());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                // The exception is converted into a string result so the reply type matches the
                // declared return message.
                return new RetourAvecErreur<string>(exception).ToProto();
            }
        }

        /// <summary>
        /// Ajouter une extension au bon format de sérialisation.
        /// </summary>
        public override async Task<RetourExtensionDTOProto> AjouterExtension(AjouterExtensionSerialisationRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                // This call tests IsOperationReussie instead of TryGetRetour, so the session
                // object is read from Retour separately below.
                if (rar.IsOperationReussie == false)
                {
                    RetourExtensionDTOProto? p = new RetourAvecErreur<ExtensionDTO>(rar).ToProto();
                    return p;
                }

                // The null-forgiving operator relies on a successful result always carrying a
                // session object.
                serialisationSimple = rar.Retour!;

                RetourAvecErreur<ExtensionDTO> retour = serialisationSimple.AjouterExtension(request.CleProduit, request.CleLicence, request.Commentaire, request.NomProjet, request.Version);
                return await Task.FromResult(retour.ToProto());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<ExtensionDTO>(exception).ToProto();
            }
        }

        /// <summary>
        /// Modifier le groupe.
        /// </summary>
        public override async Task<RetourAvecErreurProto> UpdateGroupName(UpdateGroupNameRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    RetourAvecErreurProto? p = rar.ToProto();
                    return p;
                }

                RetourAvecErreur retour = serialisationSimple.UpdateGroupName(request.GroupeId, request.NouveauNom);
                return await Task.FromResult(retour.ToProto());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Sortie de traitement de licence.
        /// </summary>
        public override async Task<RetourSortieTraitementLicenceProto> ProcessLicence(EntreeTraitementLicenceDTOProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    // A failed session lookup is rewrapped as a typed result so the reply keeps
                    // the licence-processing message shape.
                    RetourSortieTraitementLicenceProto? p = new RetourAvecErreur<SortieTraitementLicence>(rar).ToProto();
                    return p;
                }

                RetourAvecErreur<SortieTraitementLicence>? retour = serialisationSimple.ProcessLicence(request.ToObjet());
                // ProcessLicence runs synchronously; Task.FromResult only adapts its result to the
                // async override.
                return await Task.FromResult(retour.ToProto());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<SortieTraitementLicence>(exception).ToProto();
            }
        }

        /// <summary>
        /// Obtenir le nombre de licence embedded.
        /// </summary>
        public override async Task<RetourNombreLicenceEmbeddedProto> GetNombreLicencesEmbedded(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple>? rar = GetSessionSerialisation(context);
                if (!rar.TryGetRetour(out serialisationSimple))
                {
                    // The error from the session lookup is carried into the embedded-count result
                    // type so the caller gets the same error details.
                    RetourNombreLicenceEmbeddedProto? p = new RetourAvecErreur<NombreLicenceEmbedded>(rar).ToProto();
                    return p;
                }

                RetourAvecErreur<NombreLicenceEmbedded> retour = serialisationSimple.GetNombreLicencesEmbedded(request.IdCompte);
                return await Task.FromResult(retour.ToProto());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<NombreLicenceEmbedded>(exception).ToProto();
            }
        }
    }
}
