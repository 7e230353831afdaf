using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe;
using System.Linq;
using MyKernel.BI.Persistance.Classe;
using MyServer.Service.Classe;
using MyKernel.BI.BI.MyEnum;
using System.Collections.Generic;
using MyException.FW.Classe;
using System;
using MyKernel.BI.BI.Helper;
using System.Threading.Tasks;
using System.Timers;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.Authentification;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;

namespace MyServer.Service
{
    /// <summary>
    /// Schedules per-project token refreshes and computed-field checks, and a daily identity
    /// provider cache refresh. All state is static, so Initialiser sets the one shared
    /// configuration for the process.
    /// </summary>
    public static partial class ControleurActionsQuotidiennes
    {
        private static System.Timers.Timer? _minuntu;

        private static System.Timers.Timer? _secondes;

        private static Func<IEnumerable<ProjetServeur>>? _getProjects;

        private static Action _rafraichirCacheIdp;

#if DRIVES_REST
        private static IDriveReadOnlyHelper _driveRestHelper;

        private static IDriveReadOnlyHelper _driveCloudConnectHelper;
#endif
        /// <summary>
        /// When isService is false, no timer is started. The helpers and the project source are
        /// still stored so the public on-demand methods work.
        /// </summary>
        public static void Initialiser(bool isService, Func<IEnumerable<ProjetServeur>> getProjects, Action rafraichirCacheIdp)
        {
#if DRIVES_REST
            _driveRestHelper = MyKernel.BI.BI.Helper.FabriqueDriveHelper.FabriquerReadOnly(EnumTypeDrive.Rest);
            _driveCloudConnectHelper = MyKernel.BI.BI.Helper.FabriqueDriveHelper.FabriquerReadOnly(EnumTypeDrive.CloudConnect);
#endif
            _getProjects = getProjects;
            _rafraichirCacheIdp = rafraichirCacheIdp;

            if (isService)
            {
                DemarrerTimerProgramationActionQuotidiennes();
            }
        }

        /// <summary>
        /// This one-second timer only aligns the schedule. It runs until a tick lands on second 0,
        /// and then the five-minute timer takes over.
        /// </summary>
        private static void DemarrerTimerProgramationActionQuotidiennes()
        {
            _secondes = new System.Timers.Timer(1000);
            _secondes.Elapsed += DemarrerTimerProgramationActionQuotidiennes;
            _secondes.Start();
        }

        /// <summary>
        /// This stops only the five-minute timer. If it is called before the first tick on second
        /// 0, the one-second timer keeps running and will still start the five-minute timer.
        /// </summary>
        public static void StopperTimer()
        {
            _minuntu?.Stop();
        }

        /// <summary>
        /// Ticks are dropped until the signal time falls on second 0, so every later five-minute
        /// tick stays near a whole minute. This matters because Demarrer checks windows measured in
        /// minutes.
        /// </summary>
        private static void DemarrerTimerProgramationActionQuotidiennes(object? sender, ElapsedEventArgs e)
        {
            if (e.SignalTime.Second != 0)
            {
                return;
            }
            // The alignment timer is stopped before it is disposed so it cannot start the
            // five-minute timer a second time.
            _secondes.Stop();
            _secondes.Dispose();

            _minuntu = new System.Timers.Timer(new TimeSpan(0, 5, 0).TotalMilliseconds);
            _minuntu.Elapsed += Callback;

            _minuntu.Start();
            // This runs the first pass at once instead of waiting for the first five-minute tick.
            Callback(sender, e);
        }

        private static void Callback(object? sender, ElapsedEventArgs e)
        {
            // Each project gets two independent tasks. Every task gets the same SignalTime, so all
            // projects are judged against one instant. The pass blocks until all tasks finish, and
            // only then is the identity provider check made.
            List<Task> taches = new List<Task>();

            foreach (ProjetServeur projetServeur in _getProjects.Invoke())
            {
                taches.Add(Task.Run(async () => await ActualiserTokensConnexions(false, e.SignalTime, projetServeur)));
                taches.Add(Task.Run(() => VerifierObsolescenceElements(false, e.SignalTime, projetServeur)));
            }

            AsyncHelper.CallAndWait(() => Task.WhenAll(taches));

            // Passing every day with start hour 1 makes the cache refresh depend only on the time
            // window that Frequence.ValiderFrequence accepts around 01:00.
            if (Demarrer(1, JourSemaineHelper.GetJours(), e.SignalTime, 1))
            {
                _rafraichirCacheIdp();
            }
        }

        public static async Task<List<RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet)
        {
            if (GetProjet(nomProjet) is ProjetServeur projetServeur)
            {
                // This is an on-demand call. toutLeTemps is true and there is no time, so every
                // recurrence check is bypassed.
                return await ActualiserTokensConnexions(true,null,projetServeur);
            }

            // An unknown project name produces a single failed result rather than an exception.
            return new List<RetourAvecErreur> { new RetourAvecErreur(false, string.Format(Traduction.rs_Projet0NonRetrouveOuNonScanne, nomProjet)) };
        }

        public static async Task VerifierObsolescenceElements(string nomProjet)
        {
            if (GetProjet(nomProjet) is ProjetServeur projetServeur)
            {
                // On-demand checks pass today's date. The time is not used when toutLeTemps is
                // true.
                await VerifierObsolescenceElements(true, DateTime.Today, projetServeur);
            }
        }

        private static async Task<List<RetourAvecErreur>> ActualiserTokensConnexions(bool toutLeTemps, DateTime? heure, ProjetServeur projetServeur)
        {
            List<RetourAvecErreur> messages = new();
            PersistanceMySystemClientProgramation persistanceProg = (PersistanceMySystemClientProgramation)projetServeur.SourceProjet.PersistanceProjet.GetPersistance();
            // A scheduled call without a time does nothing and returns an empty list.
            if (!toutLeTemps && heure is null)
                return messages;

            try
            {
                // Unless forced, drive tokens are refreshed only on Saturdays, in the window
                // starting at hour 0.
                if (toutLeTemps || Demarrer(1, new List<DayOfWeek> { DayOfWeek.Saturday }, heure.Value, 0))
                {
                    bool aOAuthModifie = false;
                    foreach (var drive in projetServeur.Drives)
                    {
                        // User tokens and model tokens are validated together. One success
                        // anywhere is enough to save the drive properties. Each failure is logged
                        // and returned, but it does not stop the remaining tokens.
                        var tokensAValider = drive.TokensUtilisateurs.Concat(drive.TokensModele);
                        foreach (var token in tokensAValider)
                        {
                            var retourDrive = await ActualiserTokenDrive(drive, token.Value);
                            if (retourDrive.IsOperationReussie)
                                aOAuthModifie = true;
                            else
                            {
                                Journal.EcrireErreur(retourDrive.MessageErreur);
                                messages.Add(retourDrive);
                            }
                        }
                    }
                    if (aOAuthModifie)
                    {
                        var retourEnregistrement = persistanceProg.EnregistrerProprietesOneDrives(projetServeur);
                        if (!retourEnregistrement.IsOperationReussie)
                        {
                            Journal.EcrireErreur(retourEnregistrement.MessageErreur);
                            // If saving fails, the connection refresh below is skipped, and that
                            // save error is logged but not added to messages.
                            return messages;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception in the drive part is recorded, and execution still continues to the
                // connection refresh.
                Journal.EcrireErreur(ex.Message);
                messages.Add(new RetourAvecErreur(ex));
            }

            try
            {
                bool aEteModifie = false;
                #region ActualiserTokenDesConnexion
                // Only web service and database connections take part. Each one is loaded before
                // use, and a connection that fails to load is logged and skipped.
                foreach (ConnexionBase connexion in projetServeur.EnumererArbreConnexionBase().Where(c => c is ConnexionWebService or ConnexionBaseDeDonnee))
                {
                    var retourCharge = persistanceProg.ChargerConnexion(connexion, false, false);
                    if (!retourCharge.IsOperationReussie)
                    {
                        Journal.EcrireErreur(retourCharge.MessageErreur);
                        continue;
                    }

                    if (connexion is ConnexionWebService connexionWs)
                    {
                        // Each connection has its own recurrence settings. Unless the refresh is
                        // forced, a connection outside its window is skipped on this tick.
                        if (!toutLeTemps && !Demarrer(connexionWs.Recurrence, connexionWs.RecurrenceHebdomadaire, heure.Value, 0))
                            continue;

                        if (connexionWs.TypeAuthentification != EnumTypeAuthentification.OAuth20)
                            continue;

                        // A missing token, a token of another type, or an empty refresh token is
                        // reported as an error for this connection only.
                        if (ControleurTokenOAuth.GetToken(connexionWs.IdTokenOAuth) is not TokenOAuth tokenOAuth || tokenOAuth.RefreshToken.IsStringNullOrEmpty())
                        {
                            string messageErreur = string.Format(Traduction.rs_ConnexionNeContientPasTokenAActualiser, connexion.Nom);
                            Journal.EcrireErreur(messageErreur);
                            messages.Add(new RetourAvecErreur(false, messageErreur));
                            continue;
                        }

                        // The stored refresh token is exchanged for a new token pair.
                        var retour = RecuperationWebService.GetToken(connexionWs, string.Empty, tokenOAuth.RefreshToken);
                        if (retour.TryGetRetour(out var nouveauTokenOauth))
                        {
                            // The shared token is updated first and then copied into the
                            // connection's own instance. If only one of them were updated, the
                            // registry and the connection would diverge.
                            tokenOAuth.Token = nouveauTokenOauth.Token; // On modifie le token de l'idp
                            tokenOAuth.RefreshToken = nouveauTokenOauth.RefreshToken;

                            connexionWs.TokenOAuth.Copy(tokenOAuth, CopyArgs.Defaut);    // Et on modifie le token de la connexion (qui avait été créé comme une copie et retourné par le moteur)

                            aEteModifie = true;
                            messages.Add(new RetourAvecErreur(true, string.Format(Traduction.rs_TokenConnexion01CorrectementActualise, connexionWs.Nom, Traduction.rs_WebService)));
                        }
                        else
                        {
                            string messageErreur = $"{string.Format(Traduction.rs_ErreurActualisationTokenDeLaConnexion0, connexionWs.Nom)}\n{retour.DetailErreur}";
                            Journal.EcrireErreur(messageErreur);
                            messages.Add(new RetourAvecErreur(false, messageErreur));
                        }
                    }
#if CDATA_REST_CONNECT
                    else if (connexion is ConnexionBaseDeDonnee connexionDb)
                    {
                        foreach (var cDataBase in connexionDb.BaseDeDonnees.OfType<BaseDeDonneeCDataBase>())
                        {
                            if (!toutLeTemps && !Demarrer(cDataBase.Recurrence, cDataBase.RecurrenceHebdomadaire, heure.Value, 0))
                                continue;

                            if (!cDataBase.TypeAuthentification.IsOAuthAvecToken())
                                continue;

                            // An empty token on the base is first filled from the token registry.
                            // It is an error only if it is still empty afterwards.
                            if (cDataBase.TokenOAuth.IsVide())
                            {
                                // C'est un token récupéré du drive par exemple
                                if (ControleurTokenOAuth.GetToken(cDataBase.IdTokenOAuth) is TokenCData tokenCData)
                                {
                                    cDataBase.SetToken(tokenCData);
                                }

                                if (cDataBase.TokenOAuth.IsVide())
                                {
                                    string message = string.Format(Traduction.rs_AucunTokenExistantPourOuvrirConnexionBaseDeDonnees0, cDataBase.Nom);
                                    Journal.EcrireErreur(message);
                                    messages.Add(new RetourAvecErreur(false, message));
                                    continue;
                                }
                            }

                            // This test opens a real connection. A successful open is what may
                            // give the registry a newer token for this id.
                            var retour = TestConnexionAccessTokenOAuth(cDataBase, projetServeur.Nom);
                            if (retour.IsOperationReussie)
                            {
                                if (ControleurTokenOAuth.GetToken(cDataBase.IdTokenOAuth) is TokenCData tokenCData)
                                {
                                    // If the registry token is still equal to the one the base
                                    // holds, nothing was renewed. This is reported as a success
                                    // but does not trigger a save.
                                    if (string.Equals(tokenCData.Token, cDataBase.TokenOAuth?.Token, StringComparison.Ordinal))
                                    {
                                        messages.Add(new RetourAvecErreur(true, string.Format(Traduction.rs_TokenConnexion01NePeutPasEncoreEtreActualise, cDataBase.Nom, connexionDb.ConnexionType.GetLibelle())));
                                        continue;
                                    }
                                    else
                                    {
                                        // The value is copied because the base holds a clone, not
                                        // the registry instance.
                                        cDataBase.TokenOAuth.Token = tokenCData.Token;  // L'instance n'étant pas la bonne ! A cause du clonage.
                                    }
                                }
                                else
                                {
                                    // A token that the registry does not know yet is added both to
                                    // the project and to the registry.
                                    projetServeur.Tokens.Add(cDataBase.TokenOAuth);
                                    ControleurTokenOAuth.AjouterToken(projetServeur.Nom, cDataBase.TokenOAuth);
                                }

                                messages.Add(new RetourAvecErreur(true, string.Format(Traduction.rs_TokenConnexion01CorrectementActualise, cDataBase.Nom, connexionDb.ConnexionType.GetLibelle())));
                                aEteModifie = true;
                            }
                            else
                            {
                                var message = new RetourAvecErreur(false, $"{string.Format(Traduction.rs_ErreurActualisationTokenDeLaConnexion0, cDataBase.Nom)}\n{retour.TraduireLesErreurs().MessageErreur}");
                                Journal.EcrireErreur(message.MessageErreur);
                                messages.Add(message);
                            }
                        }
                    }
#endif
                }

                // The OAuth configuration is written once, only if at least one connection
                // changed, after all connections are processed.
                if (aEteModifie)
                {
                    var retour = persistanceProg.EnregistrerConfigsOAuth(projetServeur);
                    if (!retour.IsOperationReussie)
                    {
                        Journal.EcrireErreur(retour.MessageErreur);
                        messages.Add(retour);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                messages.Add(new RetourAvecErreur(ex));
            }

            return messages;
        }

        private static async Task<RetourAvecErreur> ActualiserTokenDrive(Drive drive, TokenBase tokenBase)
        {
            RetourAvecErreur toReturn;
            // The clone keeps the value from before authentication. The comparison below relies on
            // AuthentifierAsync updating tokenBase in place.
            var tokenAValider = tokenBase.Cloner();
            RetourAvecErreur<TokenBase> retourValidationTokenDrive;
#if DRIVES_REST
            switch (tokenBase.TypeToken)
            {
                case EnumTypeToken.Csrf:
                    retourValidationTokenDrive = await _driveRestHelper.AuthentifierAsync(tokenBase, false, drive, false);
                    break;
                case EnumTypeToken.OAuth:
                    retourValidationTokenDrive = await _driveCloudConnectHelper.AuthentifierAsync(tokenBase, false, drive, false);
                    break;
                default:
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_ErreurTypeToken0NonGereDrive, tokenBase.TypeToken.GetLibelle()));
            }
            // The helper is disconnected before the result is examined, so it is released even
            // when authentication failed.
            if (tokenBase.TypeToken == EnumTypeToken.Csrf)
                await _driveRestHelper.DeconnecterAsync();
            else if (tokenBase.TypeToken == EnumTypeToken.OAuth)
                await _driveCloudConnectHelper.DeconnecterAsync();
            else
            {
                System.Diagnostics.Debugger.Break();
                return RetourAvecErreur.OperationReussie;
            }
#else
            // The helper that the factory registers for the drive's kind and the token's kind. It is
            // disconnected before the result is examined.
            IDriveReadOnlyHelper driveHelper = MyKernel.BI.BI.Helper.FabriqueDriveHelper.FabriquerReadOnly(drive.TypeDeDrive, tokenBase.TypeToken);
            retourValidationTokenDrive = await driveHelper.AuthentifierAsync(tokenBase, false, drive, false, null);
            await driveHelper.DeconnecterAsync();
#endif

            if (!retourValidationTokenDrive.IsOperationReussie)
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ErreurAuthentificationRafraichissementTokenDuDrive01, drive.Nom, retourValidationTokenDrive.MessageErreur));

            // A token that comes back unchanged counts as a failure. The caller then logs it and
            // does not save.
            if (!string.Equals(tokenAValider.Token, tokenBase.Token, StringComparison.Ordinal))
            {
                toReturn = new RetourAvecErreur(true, string.Format(Traduction.rs_TokenDriveMisAJourSucces, drive.Nom));
            }
            else
            {
                toReturn = new RetourAvecErreur(false, string.Format(Traduction.rs_TokenDrive0RetourneIdentique, drive.Nom));
            }

            return toReturn;
        }

#if CDATA_REST_CONNECT
        private static RetourAvecErreur TestConnexionAccessTokenOAuth(BaseDeDonneeCDataBase cDataBase, string nomProjet)
        {
            try
            {
                var lesParametres = new List<(string Nom, string Valeur)>();
                // The access-token parameter string is split on ';' into name and value pairs, and
                // the provider key is added where the provider needs one.
                string connectionString = cDataBase.ReadOnlyParametre[Constantes.AccessToken];
                lesParametres.AddOrReplaceParametre(connectionString, ';');
                // Any other base subtype opens nothing and is reported as a success.
                switch (cDataBase)
                {
                    case BaseDeDonneeCDataRest:
                        {
                            lesParametres.Add(CDataHelper.ParametresEtConstantes.Rest.Parametres.Rtk);
                            using var conn = new System.Data.CData.REST.RESTConnection(lesParametres.ToConnexionString());
                            conn.Open();
                            conn.TestConnection();
                            break;
                        }

                    case BaseDeDonneeCDataConnectCloud:
                        {
                            using var conn = new System.Data.CData.Connect.ConnectConnection(lesParametres.ToConnexionString());
                            conn.Open();
                            conn.TestConnection();
                            break;
                        }

                    case BaseDeDonneeCDataOdata:
                        {
                            lesParametres.Add(CDataHelper.ParametresEtConstantes.OData.Parametres.Rtk);
                            using var conn = new System.Data.CData.OData.ODataConnection(lesParametres.ToConnexionString());
                            conn.Open();
                            conn.TestConnection();
                            break;
                        }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                // Every provider exception is turned into a failed result naming the base and the
                // project.
                return new RetourAvecErreur(ex, false, string.Format(Traduction.rs_ErreurLorsRecuperationTokenPourConnexion0Projet12, cDataBase.Nom, nomProjet, ex.Message));
            }
        }
#endif

        private static async Task VerifierObsolescenceElements(bool toutLeTemps, DateTime heure, ProjetServeur projetServeur)
        {
#if OBSOLESCENCE_AUTRE_VERSION
            await Task.Run(
                () =>
                {
                    var persistance = (PersistanceMySystemClientProgramation)projetServeur.SourceProjet.PersistanceProjet.GetPersistance();
                    // The list is copied with ToList because loading models below can change the
                    // tree while it is being enumerated.
                    foreach (var modele in projetServeur.GetDatawarehouse().EnumererArbreModele().ToList())
                    {
                        // Only models that list their own identifier among ModelesUtilised are
                        // processed here.
                        if (modele.ModelesUtilised.Select(circularModele => circularModele.Identifiant).Contains(modele.Identifiant))
                        {
                            // A failed load ends the whole scan for this project, not just this
                            // model.
                            if (!persistance.ChargerModeleEtConnexion(modele, false, true).IsOperationReussie)
                                return;
                            // The used fields of the model's tables are what drive the propagation
                            // below.
                            var champsUtilises = modele.Tables.Where(table => table is not TableAp峻).SelectMany(t => t.TousLesChampsConnus).OfType<Champ>().Where(champ => champ.IsUsed).ToList();


                            foreach (var champ in champsUtilises)
                            {
                                actualiserCheminChampCalcule(champ, projetServeur, persistance);
                            }

                            var champsDest = modele.ChampsDestinations().EnumererArbreChamp().OfType<Champ>();
                            // In a ModeleConso, a destination field is followed only when it has
                            // exactly one source and that source is one of the used fields. Other
                            // models follow destination fields that are used and not populated.
                            if (modele is ModeleConso)
                            {
                                foreach (var item in champsDest)
                                {
                                    if (!(item is ChampConso champCSDest && champCSDest.ChampSources.Count == 1 && champsUtilises.Any(c => c == champCSDest.ChampSources.AsReadOnlyList()[0])))
                                        continue;
                                    else
                                    {
                                        actualiserCheminChampCalcule(champCSDest, projetServeur, persistance);
                                    }
                                }
                            }
                            else
                            {
                                foreach (var champ in champsDest.Where(c => c is { IsUsed: true, IsPeuple: false }))
                                {
                                    actualiserCheminChampCalcule(champ, projetServeur, persistance);
                                }
                            }
                        }
                    }
                });

            // This marks the owning model as modified, hides the field, and then repeats the same
            // walk for every model that uses the owner. The recursion stops when no model refers
            // to the owner.
            static void actualiserCheminChampCalcule(Champ champCourant, Projet projet, PersistanceMySystemClientProgramation persistance)
            {
                var owner = champCourant.Owner;
                if (owner is Modele modeleProprietaire)
                    modeleProprietaire.IsModified = true;
                champCourant.IsVisible = false; // Parfois il est déjà visible

                foreach (var modele in projet.GetDatawarehouse().EnumererArbreModele().ToList())
                {
                    // The owner is cast to IIdentifiable without a check, so every owner reached
                    // here must implement it.
                    if (!modele.ModelesUtilised.Select(modeleUtilise => modeleUtilise.Identifiant).Contains(((IIdentifiable)owner).Identifiant))
                        continue;

                    // As in the outer loop, one failed load abandons the remaining models at this
                    // level.
                    if (!persistance.ChargerModeleEtConnexion(modele, false, true).IsOperationReussie)
                        return;
                    var champsUtilises = modele.Tables.Where(table => table is not TableAp峻).SelectMany(t => t.TousLesChampsConnus).OfType<Champ>().Where(champ => champ.IsUsed).ToList();

                    foreach (var champ in champsUtilises)
                    {
                        actualiserCheminChampCalcule(champ, projet, persistance);
                    }

                    var champsDest = modele.ChampsDestinations().EnumererArbreChamp().OfType<Champ>();
                    if (modele is ModeleConso)
                    {
                        foreach (var item in champsDest)
                        {
                            if (item is ChampConso champCSDest && champCSDest.ChampSources.Count == 1 && champsUtilises.Any(c => c == champCSDest.ChampSources.AsReadOnlyList()[0]))
                            {
                                actualiserCheminChampCalcule(champCSDest, projet, persistance);
                            }
                        }
                        // The ModeleConso rule replaces the used and not-populated rule, so the
                        // generic loop below is skipped.
                        continue;
                    }

                    foreach (var champ in champsDest.Where(c => c is { IsUsed: true, IsPeuple: false }))
                    {
                        actualiserCheminChampCalcule(champ, projet, persistance);
                    }
                }
            }
#endif
        }

        /// <summary>
        /// This builds a one-off monthly frequency that starts at heureDebut:00 and hands the
        /// decision to Frequence.ValiderFrequence. For example, heureDebut 0 with Saturday checks a
        /// window starting at midnight on Saturdays.
        /// </summary>
        private static bool Demarrer(int recurrence, IEnumerable<DayOfWeek> recurrenceHebdomadaire, DateTime now, int heureDebut) =>
            Frequence.ValiderFrequence(new Frequence
            {
                IsRecurrenceActive = true,
                DateDebut = new DateTime(1,1,1, heureDebut, 0, 0),
                FrequenceType = EnumFrequenceMAJ.Mensuelle,
                Recurrence = recurrence,
                RecurrenceHebdomadaire = recurrenceHebdomadaire.ToList(),
                RecurrenceMinutes = 4,
                EspacementMinutes = 1,
            }, now);

        /// <summary>
        /// This returns null when no project has that name. The source is read again on every call.
        /// </summary>
        private static ProjetServeur? GetProjet(string projet) => _getProjects.Invoke().GetByNomOrDefault(projet);
    }
}
