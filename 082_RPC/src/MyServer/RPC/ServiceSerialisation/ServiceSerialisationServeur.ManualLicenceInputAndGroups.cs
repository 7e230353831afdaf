using Grpc.Core;

using MyAdministrator.RPC.Client.Converters;

using MyIdentity.Service.Converters;

using MyKernel.RPC.Client.Converters;

using TelbeZa.RPC;

namespace MyServer.RPC.ServiceSerialisation
{
    /// <summary>
    /// Service gRPC pour la sérialisation et gestion des groupes
    /// </summary>
    public sealed partial class ServiceSerialisationServeur
        : SerialisationService.SerialisationServiceBase
    {
        #region Méthodes Groupes

        /// <summary>
        /// The session is resolved before any request field is read, so a call without a valid
        /// session never reaches the account update.
        /// </summary>
        public override async Task<RetourBoolProto> MettreAJourCategoriesEtGroupesSystemes(
            MettreAJourCategoriesEtGroupesSystemesRequest request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                // The null-forgiving use of serialisationSimple below relies on TryGetRetour
                // returning true only when it has produced a value.
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new MyException.FW.Classe.RetourAvecErreur<bool>(retour).ToProto();

                // Task.FromResult does not make the work asynchronous. The update runs
                // synchronously on the calling thread, and the await only unwraps an already
                // finished task.
                return (await Task.FromResult(
                    serialisationSimple!.MettreAJourCategoriesEtGroupesSystemes(
                        request.CompteId.Id,
                        request.Categories.ToObjet())))
                    .ToProto();
            }
            catch (Exception ex)
            {
                // Every exception is logged and then turned into an error payload. The client
                // therefore gets a normal reply with the error inside, not a failed gRPC status.
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                // The true flag is passed by every handler in this class when wrapping a caught
                // exception.
                return (new MyException.FW.Classe.RetourAvecErreur<bool>(ex, true))
                    .ToProto();
            }
        }

        #endregion

        #region Méthodes Utilisateurs

        public override async Task<RetourListUserLicenceDTOProto> GetUtilisateursDuCompte(
            IdCompteProto request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                // The session failure is converted into an empty typed list result, so the reply
                // type stays RetourListUserLicenceDTOProto.
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new MyException.FW.Classe.RetourAvecErreur<List<MyIdentity.BI.DTO.UserLicenceDTO>>(retour).ToRetourUserLicenceDTOProto();

                return (await Task.FromResult(
                        serialisationSimple!.GetUtilisateursDuCompte(request.IdCompte)))
                    .ToRetourUserLicenceDTOProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur<List<MyIdentity.BI.DTO.UserLicenceDTO>>(ex, true))
                    .ToRetourUserLicenceDTOProto();
            }
        }

        /// <summary>
        /// The Valeur flag is forwarded as is, and it decides whether the user is added to or
        /// removed from the group.
        /// </summary>
        public override async Task<RetourAvecErreurProto> AjouterRetirerGroupeUtilisateur(
            AjouterRetirerGroupeUtilisateurRequest request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                // This reply has no typed payload, so the session result is cast to the untyped
                // error interface instead of being rewrapped.
                if (!retour.TryGetRetour(out serialisationSimple))
                    return ((MyException.FW.Interface.IRetourAvecErreur)retour).ToProto();

                // The user and group identifiers are read from nested messages. If the client
                // leaves UserId or GroupeId unset, proto3 yields null here and the catch below
                // reports it as an error reply.
                return (await Task.FromResult(
                        serialisationSimple!.AjouterRetirerGroupeUtilisateur(
                            request.UserId.Id,
                            request.GroupeId.Id,
                            request.Valeur)))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur(ex, true))
                    .ToProto();
            }
        }

        #endregion

        #region Méthodes Licences

        public override async Task<RetourEmbeddedLicenceDTOProto> ActiverEmbedded(
            IdGroupeProto request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                // Same pattern as above: a session failure becomes an EmbeddedLicenceDTO-typed
                // error so the proto conversion keeps its shape.
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.DTO.EmbeddedLicenceDTO>(retour).ToProto();

                return (await Task.FromResult(
                        serialisationSimple!.ActiverEmbedded(request.IdGroupe)))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.DTO.EmbeddedLicenceDTO>(ex, true))
                    .ToProto();
            }
        }

        public override async Task<RetourSortieGetAccountInfoV2Proto> GetLicenceInfo(
            CleLicenceProto request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieGetAccountInfoV2>(retour).ToProto();

                // The licence key is passed through untouched, and any validation of it happens in
                // the serialisation layer.
                return (await Task.FromResult(
                        serialisationSimple!.GetLicenceInfo(request.CleLicence)))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieGetAccountInfoV2>(ex, true))
                    .ToProto();
            }
        }

        public override async Task<RetourStringProto> GetClePublicationManuelleEnAttente(
            NomCompteProto request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new MyException.FW.Classe.RetourAvecErreur<string>(retour).ToProto();

                // The account is looked up by its name, not by its identifier.
                return (await Task.FromResult(
                        serialisationSimple!.GetClePublicationManuelleEnAttente(request.Nom)))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur<string>(ex, true))
                    .ToProto();
            }
        }

        public override async Task<RetourStringProto> EntreeProcessLicenceManuel(
            EntreeTraitementLicenceDTOProto request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return new MyException.FW.Classe.RetourAvecErreur<string>(retour).ToProto();

                // ToObjet converts the proto request into the domain input before the call. A
                // conversion failure is caught and returned as an error string result.
                return (await Task.FromResult(
                        serialisationSimple!.EntreeProcessLicenceManuel(request.ToObjet())))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur<string>(ex, true))
                    .ToProto();
            }
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        public override async Task<RetourAvecErreurProto> ModifierLicenceGroupe(
            ModifierLicenceGroupeRequest request,
            ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return ((MyException.FW.Interface.IRetourAvecErreur)retour).ToProto();

                // The group identifier is nested twice (IdGroupe.IdGroupe), so an unset IdGroupe
                // message fails here and is reported through the catch.
                return (await Task.FromResult(serialisationSimple!.ModifierLicenceGroupe(request.IdGroupe.IdGroupe, request.Cle)))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur(ex, true))
                    .ToProto();
            }
        }
#endif

        #endregion

        /// <summary>
        /// This handler sits outside the regions but follows the same session check, synchronous
        /// call and exception-to-reply rules as the handlers above.
        /// </summary>
        public override async Task<RetourAvecErreurProto> SetConfigurationProxy(
    ConfigurationProxyProto request,
    ServerCallContext context)
        {
            try
            {
                var retour = GetSessionSerialisation(context);
                if (!retour.TryGetRetour(out serialisationSimple))
                    return ((MyException.FW.Interface.IRetourAvecErreur)retour).ToProto();

                // The proxy settings are converted from proto before being applied, and only the
                // success or error is returned to the client.
                return (await Task.FromResult(
                        serialisationSimple!.SetConfigurationProxy(request.ToObjet())))
                    .ToProto();
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return (new MyException.FW.Classe.RetourAvecErreur(ex, true))
                    .ToProto();
            }
        }
    }
}
