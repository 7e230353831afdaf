/*
 * Serves an Excel reader over gRPC, one reader object for each client session. InitialiserSession
 * creates a RequeteurExcel and registers it under the session key taken from the call context.
 * Every other data RPC finds that instance through GetSessionRequeteurExcel, calls the matching
 * reader method and converts its result into the protobuf reply. A missing session or a thrown
 * exception becomes an error inside the reply rather than a gRPC fault, and exceptions are also
 * written to Journal. The InitialiserRequeteExcel variants register the reader as active,
 * FermerConnexion unregisters it, and FermerSession removes the session entry itself.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using TelbeZa.RPC;
using MyTranslation.FW;
using System.Linq;
using System.Threading.Tasks;
using Empty = TelbeZa.RPC.Empty;

namespace MyServer.RPC.Requeteurs
{
    /// <summary>
    /// The class holds no fields. All per-client state lives in the reader instances that
    /// ControleurRequeteurExcel stores under each session key, so one service object can answer any
    /// client.
    /// </summary>
    public sealed class ServiceRequeteurExcelServeur : RequeteurExcelService.RequeteurExcelServiceBase
    {
        #region Constructeurs
        /// <summary>
        /// The constructor is empty because nothing is prepared ahead of time; every RPC fetches
        /// its reader from the session store on each call.
        /// </summary>
        public ServiceRequeteurExcelServeur()
        {
        }
        #endregion
        #region Méthodes privées
        /// <summary>
        /// Finds the reader bound to the caller's session using the key from
        /// MyGrpcHelper.GetCleSession(context). A client that never called InitialiserSession, or
        /// has already called FermerSession, gets no instance back. Every RPC below except the
        /// session pair starts here and returns early when IsOperationEchec is set.
        /// </summary>
        private static MyException.FW.Classe.RetourAvecErreur<RequeteurExcel> GetSessionRequeteurExcel(ServerCallContext context)
        {
            RequeteurExcel retour
                 = ControleurRequeteurExcel.GetSessionService(MyGrpcHelper.GetCleSession(context));

            // A null lookup becomes a failed result that carries the translated session error and
            // the code PBGetSessionService, so callers branch on IsOperationEchec instead of
            // checking for null.
            if (retour is null)
            {
                return new MyException.FW.Classe.RetourAvecErreur<RequeteurExcel>(Traduction.rs_ErreurSessionServeur, "PBGetSessionService");
            }

            // On success the found reader is wrapped in the result, and callers read it through
            // Retour.
            return new MyException.FW.Classe.RetourAvecErreur<RequeteurExcel>(retour);
        }
        #endregion
        #region services
        #region Gestion de session

        /// <summary>
        /// Méthode permettant de créer la session
        /// </summary>
        /// <param name="request">requête</param>
        /// <param name="context">contexte de session associé</param>
        /// <returns>tache</returns>
        public override async Task<RetourAvecErreurProto> InitialiserSession(Empty request, ServerCallContext context)
        {
            try
            {
                // Each call builds a fresh reader. Calling InitialiserSession again under the same
                // key passes a new instance to RegisterSessionService, and what happens to the
                // earlier one depends on that method.
                RequeteurExcel retour = new RequeteurExcel();

                // Later GetSessionRequeteurExcel lookups find the reader through this
                // registration, so it must come before every other RPC of the session.
                ControleurRequeteurExcel.RegisterSessionService(MyGrpcHelper.GetCleSession(context), retour);

                // Task.FromResult wraps a value that is already computed, so awaiting it only
                // unwraps the reply. The work itself runs synchronously, and the same holds for
                // every RPC below except TesterConnexion.
                return await Task.FromResult(MyException.FW.Classe.RetourAvecErreur.OperationReussie
                                                .ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                // The exception is logged and then returned as an error reply, so the gRPC call
                // itself still completes normally.
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de fermer la session
        /// </summary>
        /// <param name="request">requête</param>
        /// <param name="context">contexte de session associé</param>
        /// <returns>tache</returns>
        public override async Task<Empty> FermerSession(Empty request, ServerCallContext context)
        {
            try
            {
                // Only the session entry is removed here. The reader's cursor is not closed, which
                // is the job of FermerConnexion, and its active-reader registration is left as it
                // is.
                ControleurRequeteurExcel.UnregisterSessionService(MyGrpcHelper.GetCleSession(context));
                return await Task.FromResult(new Empty()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                // A failure is logged, but the client receives the same Empty reply as on success,
                // so it cannot tell whether the session was removed.
                Journal.EcrireException(exception);
                return new Empty();
            }
        }
        #endregion
        #region Méthodes

        /// <summary>
        /// Returns the reader's version string. Unlike the other RPCs, its reply has no error
        /// field.
        /// </summary>
        public override async Task<StringValue> GetVersion(Empty request, ServerCallContext context)
        {
            try
            {
                // Every data RPC begins with this lookup, so no reader is reached without a
                // registered session.
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // A missing session yields an empty StringValue, the same reply as an
                    // exception, so the client cannot tell either case from an empty version
                    // string.
                    return new StringValue();
                }
                string retour = resultSession.Retour.GetVersion();
                return await Task.FromResult(new StringValue { Value = retour }).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);

                return new StringValue();
            }
        }

        /// <summary>
        /// Méthode permettant de passer l'enregistrement suivant du flux
        /// </summary>
        /// <param name="request">requête</param>
        /// <param name="context">contexte de session associé</param>
        /// <returns>tache</returns>
        public override async Task<RetourBoolProto> MoveNext(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // The failed lookup is rewrapped as a bool-typed result so that its error
                    // travels in the RetourBoolProto shape. The same rewrap appears below with
                    // whatever type each reply needs.
                    return new MyException.FW.Classe.RetourAvecErreur<bool>(resultSession).ToProto();
                }

                // Advances the reader's cursor. Current then reads the record the cursor has
                // reached.
                return await Task.FromResult(resultSession.Retour.MoveNext().ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                // The exception is logged and converted into a bool-typed error reply. Every RPC
                // below ends with the same catch, typed for its own reply.
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<bool>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de réinitialiser le requeteur
        /// </summary>
        /// <param name="request">requête</param>
        /// <param name="context">contexte de session associé</param>
        /// <returns>tache</returns>
        public override async Task<RetourAvecErreurProto> Reset(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // The lookup result already has the untyped error shape of
                    // RetourAvecErreurProto, so it converts directly.
                    return resultSession.ToProto();
                }

                // Rewinds the reader through its own Reset, so the following MoveNext calls walk
                // the records again.
                return await Task.FromResult(resultSession.Retour.Reset().ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de retourner l'enregistrement courant
        /// </summary>
        /// <param name="request">requête</param>
        /// <param name="context">contexte de session associé</param>
        /// <returns>tache</returns>
        public override async Task<RetourCurrentProto> Current(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // RetourCurrentProto carries errors in its Erreur field, so the failure goes
                    // there and the record part keeps its defaults.
                    return new RetourCurrentProto { Erreur = resultSession.ToProto() };
                }

                // Reads the record under the cursor, which depends on the MoveNext calls made
                // earlier in the session.
                return await Task.FromResult(resultSession.Retour.Current().ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourCurrentProto { Erreur = new MyException.FW.Classe.RetourAvecErreur(exception).ToProto() };
            }
        }

        /// <summary>
        /// Méthode permettant de retourner le tableau de donnée des colonne dont la lecture a été défini.
        /// </summary>
        /// <param name="request"><see cref="Empty"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourListListObjectProto> GetTableauDonneePrecharged(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(resultSession).ToProto();
                }

                // The explicit cast gives the reader's result the exact generic type whose ToProto
                // produces RetourListListObjectProto.
                return await Task.FromResult(((MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<System.Collections.Generic.List<object>>>)resultSession.Retour.GetTableauDonneePrecharged()).ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de fermer le curseur
        /// </summary>
        /// <param name="request">requête</param>
        /// <param name="context">contexte de session associé</param>
        /// <returns>tache</returns>
        public override async Task<RetourAvecErreurProto> FermerConnexion(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);

                if (resultSession.IsOperationEchec)
                {
                    return resultSession.ToProto();
                }
                // The reader is kept in a local because it is used twice: first to close it, then
                // to unregister it.
                RequeteurExcel retourGet = resultSession.Retour;

                // The cursor is closed before anything else. If closing fails, its error is
                // returned and the reader stays registered as active.
                MyException.FW.Classe.RetourAvecErreur retour = retourGet.FermerConnexion();

                if (retour.IsOperationEchec)
                {
                    return retour.ToProto();
                }

                // The reader is removed from the active readers only after a successful close. The
                // session entry remains, so later calls can still reach this reader until
                // FermerSession.
                ControleurRequeteurExcel.UnregisterActiveRequeteur(retourGet);

                return await Task.FromResult(retour.ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant  de savoir le nombre de colonnes du requeteur.
        /// </summary>
        /// <param name="request"><see cref="Empty"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourIntProto> CountValeur(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return new MyException.FW.Classe.RetourAvecErreur<int>(resultSession).ToProto();
                }

                // CountValeur already returns a result object, and its ToProto builds the
                // RetourIntProto directly.
                return await Task.FromResult(resultSession.Retour.CountValeur().ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<int>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer la liste des noms de colonne.
        /// </summary>
        /// <param name="request"><see cref="Empty"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourListStringProto> Colonnes(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // The failure is typed as a list of strings to fit RetourListStringProto.
                    return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<string>>(resultSession).ToProto();
                }

                return await Task.FromResult(resultSession.Retour.Colonnes().ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<string>>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer toutes les feuilles du classeur et toutes les zones de données sur chacunes des feuilles.
        /// </summary>
        /// <param name="request"><see cref="GetFeuillesEtZonesRequest"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourListZoneProto> GetFeuillesEtZones(GetFeuillesEtZonesRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // The failure is typed as a list of Zone structures to fit
                    // RetourListZoneProto.
                    return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyTableur.FW.FW.Struct.Zone>>(resultSession).ToProto();
                }

                // IsUniquementZone is passed to the reader unchanged, and the reader decides how
                // it narrows the list of sheets and zones.
                return await Task.FromResult(resultSession.Retour.GetFeuillesEtZones(request.IsUniquementZone).ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyTableur.FW.FW.Struct.Zone>>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les valeurs d'une zone (<see cref="RecupererValeursZoneRequest.NomZone"/>) dans le fichier source excel.
        /// </summary>
        /// <param name="request"><see cref="RecupererValeursZoneRequest"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourListObjectProto> RecupererValeursZone(RecupererValeursZoneRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<object>>(resultSession).ToProto();
                }

                // As in GetTableauDonneePrecharged, the cast fixes the generic type so that
                // ToProto produces RetourListObjectProto; NomZone is passed to the reader
                // unchanged.
                return await Task.FromResult(((MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<object>>)resultSession.Retour.RecupererValeursZone(request.NomZone)).ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<object>>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de savoir si la feuille existe ou pas
        /// </summary>
        /// <param name="request"><see cref="IsFeuilleExisteRequest"/></param>
        /// <param name="context">context de session associé.</param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> IsFeuilleExiste(IsFeuilleExisteRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return resultSession.ToProto();
                }

                // The reply has no boolean field, so the answer can only be carried by the success
                // or failure of the returned result.
                return await Task.FromResult(resultSession.Retour.IsFeuilleExiste(request.NomFeuille).ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Passes CheminCellule and NoPremiereLigne from the request unchanged to the reader's
        /// GetDonnees.
        /// </summary>
        public override async Task<RetourInfoGetDonneesExcelProto> GetDonnees(GetDonneesRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // A session failure is rewrapped with the InfoGetDonneesExcel type so that it
                    // has the same reply shape as a success.
                    return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.InfoGetDonneesExcel>(resultSession).ToProto();
                }

                return await Task.FromResult(resultSession.Retour.GetDonnees(request.CheminCellule,
                                                                             request.NoPremiereLigne).ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.InfoGetDonneesExcel>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de créer les champs sources. <br/>
        /// (Cette méthode utilise le fichier source pour créer des champs correspondant aux noms des colonnes)
        /// </summary>
        /// <param name="request"><see cref="CreerChampsSourceRequest"/></param>
        /// <param name="context">context de session associé.</param>
        /// <returns></returns>
        public override async Task<RetourGroupePersistantBinaireProto> CreerChampsSource(CreerChampsSourceRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(resultSession).ToProto();
                }

                // The GTable message is converted back into a GroupePersistantBinaire before the
                // reader builds the source fields from it.
                return await Task.FromResult(resultSession.Retour.CreerChampsSource(request.GTable.ToGroupePersistantBinaire()).ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de savoir si la source actuelle est identique à celle du modèle.
        /// </summary>
        /// <param name="request"><see cref="Empty"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourBoolProto> IsFichierSourceIdentique(Empty request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return new MyException.FW.Classe.RetourAvecErreur<bool>(resultSession).ToProto();
                }

                // The comparison is done entirely by the reader; this method only checks the
                // session and converts the result.
                return await Task.FromResult(resultSession.Retour.IsFichierSourceIdentique().ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur<bool>(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant d'initialiser le requeteur Excel pour la configuration.
        /// </summary>
        /// <param name="request"><see cref="InitialiserRequeteExcelRequest"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns><see cref="RetourAvecErreurProto"/></returns>
        public override async Task<RetourAvecErreurProto> InitialiserRequeteExcelPourConfiguration(InitialiserRequeteExcelRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    // Without a session, nothing is registered as active.
                    return resultSession.ToProto();
                }
                RequeteurExcel retourGet = resultSession.Retour;

                // The reader is marked active before the request is converted and
                // InitialiserRequetePourConfiguration runs, so the registration has already
                // happened if either step fails or throws.
                ControleurRequeteurExcel.RegisterActiveRequeteur(retourGet);
                // Each destination field message is converted into a GroupePersistantBinaire.
                // ToList builds the sequence into a concrete list, which is empty if the request
                // has no fields.
                var listeChampDestination = request.ChampsDestination.Select(c => c.ToGroupePersistantBinaire()).ToList();
                // Takes the same inputs as InitialiserRequeteExcel but calls the configuration
                // variant of the reader's initialisation. The result is returned as it is, whether
                // it succeeded or failed.
                var retour = retourGet.InitialiserRequetePourConfiguration(request.GpGestionnaireFichier.ToGroupePersistantBinaire(),
                                                              request.GpModele.ToGroupePersistantBinaire(),
                                                              request.GpIdentifiantConnexion.ToGroupePersistantBinaire(),
                                                              listeChampDestination);

                return await Task.FromResult(retour.ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant d'instancier un requeteur Excel.
        /// </summary>
        /// <param name="request"><see cref="InitialiserRequeteExcelRequest"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> InitialiserRequeteExcel(InitialiserRequeteExcelRequest request, ServerCallContext context)
        {
            try
            {
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return resultSession.ToProto();
                }
                RequeteurExcel retourGet = resultSession.Retour;

                // As in the configuration variant, the active registration comes first and has
                // already happened if the conversions or InitialiserRequete fail or throw.
                ControleurRequeteurExcel.RegisterActiveRequeteur(retourGet);
                var listeChampDestination = request.ChampsDestination.Select(c => c.ToGroupePersistantBinaire()).ToList();
                // The file manager, model and connection identifier groups are converted and
                // passed in that order, followed by the destination fields.
                var retour = retourGet.InitialiserRequete(request.GpGestionnaireFichier.ToGroupePersistantBinaire(),
                                                           request.GpModele.ToGroupePersistantBinaire(),
                                                            request.GpIdentifiantConnexion.ToGroupePersistantBinaire(),
                                                            listeChampDestination);

                return await Task.FromResult(retour.ToProto()).ConfigureAwait(false);
            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        /// <summary>
        /// Méthode permettant de tester la connexion.
        /// </summary>
        /// <param name="request"><see cref="Empty"/></param>
        /// <param name="context"><see cref="ServerCallContext"/></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> TesterConnexion(Empty request, ServerCallContext context)
        {
            try
            {
                // The session lookup stays synchronous; only the connection test is awaited.
                var resultSession = GetSessionRequeteurExcel(context);
                if (resultSession.IsOperationEchec)
                {
                    return resultSession.ToProto();
                }

                // The only RPC here that awaits asynchronous work from the reader. Unlike the
                // others, it does not use ConfigureAwait(false).
                var retour = await resultSession.Retour.TesterConnexion();
                return retour.ToProto();
            }
            catch (System.Exception exception)
            {
                // Exceptions thrown during the awaited test are caught here as well and returned
                // as an error reply.
                Journal.EcrireException(exception);
                return new MyException.FW.Classe.RetourAvecErreur(exception).ToProto();
            }
        }

        #endregion
        #endregion
    }
}
