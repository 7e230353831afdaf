using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyData.BI.Persistance.Classe;
using MyETL.Engine.Moteur;
using MyETL.Engine.Processus;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur;
using MyKernel.Server;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyServer.RPC.ServiceETL;
using MyServer.RPC.ServiceProgrammation;
using MyServer.Service;
using MyTranslation.FW;

internal static partial class ProgrammationScheduler
{
    #region Programmation Serveur
    private static System.Timers.Timer _serveurProgrammation;
    private static System.Timers.Timer _serveurSurveillance;
    private static ManagerProjetServer _managerProjet => ProjectServerCache.Manager;
    private static int _nombreLignesLues;
    private static int _nombreLignesInserees;
    private static int _nombreLignesRejetees;
    private static bool _isRechercheProgrammationEnCours;
    private static bool _isSurveillanceEnCours;
    private static EventHandler<MessageEventArgs> _messageRecu;

    private static readonly Dictionary<SourceProjetServeur, ProjetAdministrator> DicServeursProjetProgrammation = new Dictionary<SourceProjetServeur, ProjetAdministrator>();
    private static readonly object SyncroDicTache = new object();

    /// <summary>
    /// Programmation actuellement en cours
    /// </summary>
    private static readonly List<ControleProgrammation> TacheExecutionEnCours = new List<ControleProgrammation>();
    private static readonly object LockDicProjetAdmin = new object();
    private static readonly object LockServeurs = new object();
    private static readonly object LockArret = new object();
    private static readonly object LockSessions = new object();
    private static readonly Dictionary<CleSession, ProgrammationCallBackWriter> DicSessionsCallBack = new Dictionary<CleSession, ProgrammationCallBackWriter>();
    #endregion

    #region Gestion Excecution
    /// <summary>
    /// Prepares and runs one ETL programme. It selects the models named by the programme minus the
    /// excluded ones, expands them through their dependency trees, and resets their state before
    /// preparation.
    /// </summary>
    private static async Task<RetourAvecErreur> LancerProgrammeEtlAsync(SourceProjetServeur source, Projet projet, ProgrammeEtl programme, EtlServiceProxy engine, Programmation programmation, string identifiant, DateTime dateExecution, Jeton jeton, ControleProgrammation controle)
    {
        engine.Initialiser(jeton);
        List<Modele> modeles = ItemProjetHelper.EnumererArbreModele(projet).ToList();
        Stopwatch chrono = Stopwatch.StartNew();
        HashSet<Modele> modelesSelectionnes = modeles.Where(modele => programme.IsModeleSelectionne(modele)).ToHashSet();
        HashSet<Modele> modelesExclus = modeles.Where(modele => programme.IsModeleExclu(modele)).ToHashSet();
        HashSet<ArbreModele> arbres = SelectionModeleETL.GetArborescenceItemProjets(modelesSelectionnes.ToHashSet<IModeleETL>(), modelesExclus.ToHashSet<IModeleETL>(), (IProjet<IModeleETL>)projet);
        // The trees can hold the same model more than once and can have nodes without a model.
        // Dropping the empty nodes and collecting into a set means each model runs once.
        IEnumerable<Modele> modelesAExecuter = ArbreModeleHelper.EnumererDistinctArbreModele(arbres, null)
            .Where(arbre => arbre.ModeleETL != null)
            .Select(arbre => (Modele)arbre.ModeleETL)
            .ToHashSet();
        chrono.Stop();
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, chrono, () => $"Sélection des modèles pour {programme.Nom}.");

        // The product is set to ETL before preparation so the project is handled as an ETL run by
        // the preparation below.
        projet.SetProduitPourProgrammation(EnumProduit.ETL);
        modelesAExecuter.ForEach(modele => modele.ReinitialiserEtat());
        ConnexionBaseDeDonnee datawarehouse = projet.GetDatawarehouse();

        Stopwatch chronoPreparation = Stopwatch.StartNew();
        // The max-degree argument is -1, and the save callback pairs -1 with the serialized
        // programme.
        RetourAvecErreur<Tuple<int, List<JetonEtatTraitement>>> preparation = LanceurETL.Preparer(projet, modelesAExecuter, source, engine.InnerEtl, false, -1, programme.TypeExecution, datawarehouse, identifiant, programme.Identifiant, programme.Nom, programmation.Identifiant, programmation.Nom, dateExecution, programmation.CheminLogTempErreur, jeton, () => (-1, EnregistrableHelper.Enregistrer(programme, EnumEnregistrerArgs.Complet)), false);
        chronoPreparation.Stop();
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, chronoPreparation, () => $"Préparation ETL {programme.Nom}.");

        if (!RetourAvecErreurHelper.TryGetRetour(preparation, out Tuple<int, List<JetonEtatTraitement>> resultat))
        {
            return RetourAvecErreurHelper.ToRetourAvecErreur(preparation);
        }

        // The running programme and its engine id are recorded only after preparation succeeds. A
        // stop request made before this point finds no ETL id to pause or cancel.
        controle.ProgrammeEnCours = programme;
        controle.IdProgrammeEnCours = resultat.Item1;
        Stopwatch chronoExecution = Stopwatch.StartNew();
        RetourAvecErreur retour = await LanceurETL.LancerAsync(engine, resultat.Item1);
        chronoExecution.Stop();
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, chronoExecution, () => $"Exécution ETL {programme.Nom}.");
        return retour;
    }

    /// <summary>
    /// Runs a planning sent as a serialized group instead of one stored in the project. It is
    /// loaded into a new planning with an empty name, so a stop by name can only match it through
    /// IsEquivalent.
    /// </summary>
    internal static async Task<RetourAvecErreur> LancerProgrammationGroupeAsync(string projetNom, string login, GroupePersistantBinaire groupe, CleSession session, string chemin, IServiceETLCallBack etlCallback, IServiceExpeditionCallBack expeditionCallback)
    {
        Jeton jeton = new Jeton(projetNom, login, EnumProduit.Center);
        DateTime dateExecution = DateTime.Now;
        SourceProjetServeur source = NomHelper.GetByNomOrDefault(_managerProjet.Sources, projetNom);
        if (source == null)
        {
            // An unknown project name gives a failure result instead of an exception.
            return new RetourAvecErreur(false, BinaryStreamState.auh(2084180380) + projetNom + BinaryStreamState.auh(2084180396), null, false, null);
        }

        RetourAvecErreur<ProjetAdministrator> retourAdmin = GetAdministration(source, false);
        if (!RetourAvecErreurHelper.TryGetRetour(retourAdmin, out ProjetAdministrator projet))
        {
            return RetourAvecErreurHelper.ToRetourAvecErreur(retourAdmin);
        }

        Programmation programmation = new Programmation(string.Empty, projet);
        EnregistrableHelper.Charger(programmation, groupe, EnumEnregistrerArgs.Complet, false);
        ControleProgrammation controle = new ControleProgrammation(programmation, jeton, dateExecution);
        NotifierLancementProgrammation(programmation.Identifiant, jeton, dateExecution, programmation.Nom);
        return await LancerProgrammationAsync(session, controle, source, projet, chemin, etlCallback, expeditionCallback);
    }

    /// <summary>
    /// async void means any exception from ViderCache is not observed by the caller.
    /// </summary>
    internal static async void ViderCacheAsync(bool isActif)
    {
        await Task.Run(() => ViderCache(isActif));
    }

    /// <summary>
    /// Every planning of the project with this exact name is started. It returns success right away
    /// without waiting for them and without checking that any name matched.
    /// </summary>
    internal static async Task<RetourAvecErreur> LancerProgrammationParNomAsync(string nomProgrammation, string projetNom)
    {
        SourceProjetServeur source = NomHelper.GetByNomOrDefault(_managerProjet.Sources, projetNom);
        if (source == null)
        {
            return new RetourAvecErreur(false, BinaryStreamState.auh(2084180380) + projetNom + BinaryStreamState.auh(2084180396), null, false, null);
        }

        RetourAvecErreur<ProjetAdministrator> retourAdmin = GetAdministration(source, false);
        if (!RetourAvecErreurHelper.TryGetRetour(retourAdmin, out ProjetAdministrator projet))
        {
            return RetourAvecErreurHelper.ToRetourAvecErreur(retourAdmin);
        }

        LancerProgrammations(((Projet)projet).Programmations.Where(item => item.Nom == nomProgrammation).ToList(), projet, source);
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Sets up a single delivery as its own expedition. The expedition is created and initialized
    /// first, and the FTP server or drive and then the delivery are attached before it is started.
    /// </summary>
    private static async Task<RetourAvecErreur> LancerDiffusionAsync(ProjetAdministrator projet, DiffusionLocal diffusion, ExpeditionServiceProxy expedition, Programmation programmation, string chemin, DateTime dateExecution, Jeton jeton, ControleProgrammation controle, Guid guid, CleSession session)
    {
        ((Projet)projet).SetProduitPourProgrammation(EnumProduit.Messenger);
        // The model states are reset so that a delivery reads no leftover state from an earlier
        // ETL run of the same project.
        ItemProjetHelper.EnumererArbreModele(projet).ForEach(modele => modele.ReinitialiserEtat());
        expedition.Initialiser(jeton, true);
        (int identifiantExpedition, GroupePersistantBinaire groupeExpedition, GroupePersistantBinaire groupeParametres) = ExpeditionRegistry.CreerExpedition(-1, default(GroupePersistantBinaire), default(GroupePersistantBinaire), jeton, programmation.Identifiant, programmation.Nom, expedition.InnerExpedition);
        RetourAvecErreur<int> retourExpedition = expedition.InitialiserExpedition(identifiantExpedition, EnumParallelisation.Sequentiel, groupeExpedition, groupeParametres, EnregistrableHelper.Enregistrer(((Projet)projet).ServeurSMTP, EnumEnregistrerArgs.Complet), EnregistrableHelper.Enregistrer(((Projet)projet).IdentifiantConnexion, EnumEnregistrerArgs.Complet), projet.ProjetMessenger.CheminCenter, chemin, programmation.Identifiant, programmation.Nom, dateExecution, programmation.CheminLogTempErreur, false, jeton, guid);
        if (!retourExpedition.IsOperationReussie)
        {
            return RetourAvecErreurHelper.ToRetourAvecErreur(retourExpedition);
        }

        // The expedition id is recorded before the delivery starts, so a stop request can suspend
        // and cancel it.
        controle.ProgrammeEnCours = diffusion;
        controle.IdProgrammeEnCours = retourExpedition.Retour;

        DiffusionFTP diffusionFTP = diffusion as DiffusionFTP;
        if (diffusionFTP != null)
        {
            // A delivery whose FTP server or drive no longer exists in the project is still sent,
            // just without that target attached.
            ServeurFTP serveur = projet.ProjetMessenger.ServeursFTP.FirstOrDefault(item => item.Identifiant == diffusionFTP.IdentifiantFTP);
            if (serveur != null)
            {
                expedition.AjouterServeurFTP(EnregistrableHelper.Enregistrer(serveur, EnumEnregistrerArgs.Complet));
            }
        }

        DiffusionDrive diffusionDrive = diffusion as DiffusionDrive;
        if (diffusionDrive != null)
        {
            Drive drive = ((Projet)projet).Drives.FirstOrDefault(item => item.Identifiant == diffusionDrive.IdentifiantDrive);
            if (drive != null)
            {
                expedition.AjouterOneDrive(EnregistrableHelper.Enregistrer(drive, EnumEnregistrerArgs.Complet));
            }
        }

        List<string> parents = diffusion.GetParents().ToList();
        expedition.AjouterDiffusion(diffusion.Nom, EnregistrableHelper.Enregistrer(diffusion, EnumEnregistrerArgs.Complet), parents, false);
        return await ExpeditionRegistry.LancerAsync(retourExpedition.Retour, session);
    }

    /// <summary>
    /// Dispatches on the concrete programme type. A type that no case matches counts as success. An
    /// exception is logged and turned into a failed result, so it never breaks the loop of the
    /// caller.
    /// </summary>
    private static async Task<RetourAvecErreur> ExecuterProgrammableAsync(IProgrammable programmable, SourceProjetServeur source, ProjetAdministrator projet, EtlServiceProxy engine,
        ExpeditionServiceProxy expedition,
        string nom, ControleProgrammation controle, Guid guid, CleSession session)
    {
        RetourAvecErreur resultat = RetourAvecErreur.OperationReussie;
        try
        {
            switch (programmable)
            {
                case ProgrammeEtl programme:
                    resultat = await LancerProgrammeEtlAsync(source, projet, programme, engine, controle.Programmation, nom, controle.Start, controle.Jeton, controle);
                    break;
                case DiffusionLocal diffusion:
                    resultat = await LancerDiffusionAsync(projet, diffusion, expedition, controle.Programmation, nom, controle.Start, controle.Jeton, controle, guid, session);
                    break;
                case LigneCommande commande:
                    resultat = LancerCommande(source, projet, commande, controle.Programmation, nom, controle.Start, controle.Jeton);
                    break;
                case ProgrammeMaintenance:
                    resultat = await PurgerLogAsync(source);
                    break;
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation, () => $"Programme {programmable.Nom} terminé : {resultat.IsOperationReussie}.");
            return resultat;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourAvecErreur(ex, true, null);
        }
    }

    /// <summary>
    /// Runs every programme of one planning in order and always unregisters it from the running
    /// list in the finally block, even if an exception escapes. It returns success even when a
    /// programme fails. The outcome of the run is only visible through the state set on the control
    /// object and through the error email.
    /// </summary>
    private static async Task<RetourAvecErreur> LancerProgrammationAsync(CleSession session, ControleProgrammation controle, SourceProjetServeur source, ProjetAdministrator projet, string nom, IServiceETLCallBack etlCallback, IServiceExpeditionCallBack expeditionCallback)
    {
        // The control is registered before any work starts, so a stop request made during
        // verification can already find it by name.
        lock (SyncroDicTache)
        {
            TacheExecutionEnCours.Add(controle);
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation, () => $"TimerGestionProgrammation ajout tâche {controle.Programmation.Nom}.");
        }

        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation, () => $"TimerGestionProgrammation lancement {controle.Programmation.Nom}.");
        List<RetourAvecErreur> erreurs = new List<RetourAvecErreur>();
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, () => $"TimerGestionProgrammation vérification {controle.Programmation.Nom}.");
            bool isSucces = true;
            Stopwatch chrono = Stopwatch.StartNew();
            RetourAvecErreur verification = VerifierProgrammation(source, projet, controle.Programmation);
            chrono.Stop();
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, chrono, () => $"TimerGestionProgrammation vérification terminée {controle.Programmation.Nom}.");
            if (!verification.IsOperationReussie)
            {
                Journal.EcrireErreur(string.Concat(string.Format(Traduction.rs_ErreurProgrammationNePoutPasEtreLancee, controle.Programmation.Nom), Environment.NewLine, verification.MessageErreur));
                erreurs.Add(verification);
                isSucces = false;
            }

            EcrireJournal(string.Format(Traduction.rs_ProgrammationWLancedSurProjetXLoginYProduitZ, controle.Programmation.Nom, projet.Nom, controle.Jeton.NomUtilisateur, Editeur.GetLibelle(controle.Jeton.Produit)));
            Guid guid = Guid.NewGuid();
            // If verification fails, no programme runs. The execution date is still saved, and the
            // state still ends as TermineAvecErreur.
            if (erreurs.Count == 0)
            {
                foreach (IProgrammable programmable in controle.Programmation.Programmes)
                {
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation, () => $"TimerGestionProgrammation lancer {programmable.Nom}.");
                    Stopwatch chronoProgramme = Stopwatch.StartNew();
                    // A new ETL proxy and a new delivery proxy are created for each programme.
                    // Only their sessions are removed after each step, while the session key and
                    // the guid stay shared for the whole planning.
                    EtlServiceProxy engine = new EtlServiceProxy(session, etlCallback);
                    ExpeditionServiceProxy expedition = new ExpeditionServiceProxy(session, expeditionCallback);
                    // The &= makes one failed programme mark the whole planning as failed, even if
                    // later programmes succeed.
                    isSucces &= (await ExecuterProgrammableAsync(programmable, source, projet, engine,
                        expedition,
                        nom, controle, guid, session)).IsOperationReussie;
                    chronoProgramme.Stop();
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, chronoProgramme, () => $"TimerGestionProgrammation fin de {programmable.Nom} : {isSucces}.");
                    // A pending stop request, or a failure while IsArretSiErreur is set, ends the
                    // loop. Because this happens before the session cleanup below, the sessions of
                    // the last programme are not removed on that path.
                    if (controle.Etat == EnumEtatProgression.EnAttente || !isSucces && controle.Programmation.IsArretSiErreur)
                    {
                        break;
                    }

                    engine.SupprimerSession();
                    ExpeditionRegistry.SupprimerSession(session);
                }
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation, () => $"TimerGestionProgrammation fin de programmation {controle.Programmation.Nom} : {isSucces}.");
            // The execution date is stamped and saved whether the run succeeded or not. A failed
            // save is added to the errors, so it alone can turn the final state into
            // TermineAvecErreur.
            controle.Programmation.DateDerniereExecution = DateTime.Now;
            RetourAvecErreur enregistrement = ((PersistanceMySystemClientProgramation)source.PersistanceProjet.GetPersistance()).EnregistrerProgrammationExecution(controle.Programmation);
            if (!enregistrement.IsOperationReussie)
            {
                erreurs.Add(enregistrement);
                Journal.EcrireErreur(string.Concat(string.Format(Traduction.rs_ErreurEnregistrmentDateExecutionProgrammation, controle.Programmation.Nom), Environment.NewLine, enregistrement.MessageErreur));
            }

            // Termine needs both all programmes to succeed and no verification or save error.
            controle.SetEtat(!isSucces || erreurs.Count > 0 ? EnumEtatProgression.TermineAvecErreur : EnumEtatProgression.Termine);

            // The email is sent only when a programme failed. A verification or save error alone
            // leaves isSucces true, so no email is sent for it.
            if (!isSucces && controle.Programmation.EmailErreur.IsEmailAEnvoyer)
            {
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation,
                    () => $"TimerGestionProgrammation recherche log.");
                // A null temporary log folder is combined as an empty string, so the three log
                // paths resolve against the bare file names.
                string path = PathHelper.Combiner(controle.Programmation.CheminLogTempErreur ?? string.Empty, FichierFullPathJournalPatch);
                string path1 = PathHelper.Combiner(controle.Programmation.CheminLogTempErreur ?? string.Empty, FichierFullPathJournalJsonPatch);
                string path2 = PathHelper.Combiner(controle.Programmation.CheminLogTempErreur ?? string.Empty, FichierFullPathJournalModeleErreurJsonPatch);
                try
                {
                    IList<string> list = new List<string>();
                    if (FileHelper.IsFichierExiste(path))
                    {
                        list.Add(path);
                    }

                    if (FileHelper.IsFichierExiste(path1))
                    {
                        list.Add(path1);
                    }

                    if (FileHelper.IsFichierExiste(path2))
                    {
                        list.Add(path2);
                    }

                    EmailInformation emailLieALaTache = controle.Programmation.EmailErreur.IsUtiliserEmailParDefaut ? projet.EmailErreurParDefaut : controle.Programmation.EmailErreur;
                    // Only the log files that exist are attached. When none exists, the email is
                    // still sent, without attachments, after an error is logged.
                    if (list.Count > 0)
                    {
                        ExpediteurEmailInformation.ExpeditionEmailInformation(emailLieALaTache, ((Projet)projet).ServeurSMTP, null, null, controle.Programmation.Nom, string.Empty, true, string.Empty, string.Empty, string.Empty, string.Empty, false, list.Select(item => new Tuple<string, string, bool>(item, null, false)).ToArray());
                    }
                    else
                    {
                        Journal.EcrireErreur(Traduction.rs_ImpossibleAccederFichierLogErreur);
                        ExpediteurEmailInformation.ExpeditionEmailInformation(emailLieALaTache, ((Projet)projet).ServeurSMTP, null, null, controle.Programmation.Nom, string.Empty, true, string.Empty, string.Empty, string.Empty, string.Empty, false);
                    }

                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation,
                        () => $"TimerGestionProgrammation recherche log envoi mail.");
                }
                finally
                {
                    // The temporary log files are deleted in finally, so they are removed even if
                    // sending the email throws. A later failed run therefore never attaches stale
                    // logs.
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation,
                        () => $"TimerGestionProgrammation recherche log suppression backup.");
                    if (FileHelper.IsFichierExiste(path))
                    {
                        FileHelper.SupprimerFichier(path);
                    }
                    if (FileHelper.IsFichierExiste(path1))
                    {
                        FileHelper.SupprimerFichier(path1);
                    }
                    if (FileHelper.IsFichierExiste(path2))
                    {
                        FileHelper.SupprimerFichier(path2);
                    }
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation,
                        () => $"TimerGestionProgrammation supression de backup fin.");
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        finally
        {
            // The end notification, the journal entry and the removal from the running list happen
            // on every exit path, including a thrown exception.
            TerminerProgrammation(controle.Programmation.Identifiant, controle.Jeton);
            EcrireJournal(string.Format(Traduction.rs_ProgrammationWTerminedSurProjetXLoginYProduitZ, controle.Programmation.Nom, projet.Nom, controle.Jeton.NomUtilisateur, Editeur.GetLibelle(controle.Jeton.Produit)));
            lock (SyncroDicTache)
            {
                TacheExecutionEnCours.Remove(controle);
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Programmation, () => $"TimerGestionProgrammation suppression tâche {controle.Programmation.Nom}.");
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, () => $"TimerGestionProgrammation lancement terminé {controle.Programmation.Nom}.");
        }
    }

    private static async Task<RetourAvecErreur> PurgerLogAsync(SourceProjetServeur source)
    {
        return await ((PersistanceMySystemClientLecture)source.PersistanceProjet.GetPersistance()).PurgeLog();
    }

    /// <summary>
    /// async void entry point for server-triggered runs. One callbacks object acts as both the ETL
    /// and the delivery callback and owns the session key, so progress is written back to this
    /// source project.
    /// </summary>
    private static async void LancerProgrammationServeur(ProjetAdministrator projet, Programmation programmation, SourceProjetServeur source)
    {
        Jeton jeton = new Jeton(projet.Nom, Traduction.rs_InfoServeurProgrammation, EnumProduit.Server);
        ControleProgrammation controle = new ControleProgrammation(programmation, jeton, DateTime.Now);
        ProgrammationCallbacks callbacks = new ProgrammationCallbacks(source, controle);
        NotifierLancementProgrammation(programmation.Identifiant, jeton, controle.Start, programmation.Nom);
        await LancerProgrammationAsync(callbacks.Session, controle, source, projet, string.Empty, callbacks, callbacks);
    }
    #endregion

    #region Annulation Execution
    /// <summary>
    /// Stop works in two steps, pause or suspend, then cancel after one second, so the running step
    /// can settle before it is cancelled. The control is marked EnAttenteArret first, so the loop
    /// stops before the next programme.
    /// </summary>
    internal static async Task<RetourAvecErreur> ArreterProgrammationAsync(string nom, Jeton jeton, CleSession session)
    {
        RetourAvecErreur retour = RetourAvecErreur.OperationReussie;
        ControleProgrammation controle;
        lock (LockArret)
        {
            // The lookup locks LockArret, while the list is changed under SyncroDicTache.
            controle = TacheExecutionEnCours.FirstOrDefault(item => item.Programmation.IsEquivalent(nom));
        }

        // An unknown name counts as success, so stopping a planning that already finished is not
        // an error.
        if (controle == null)
        {
            return retour;
        }

        controle.SetEtat(EnumEtatProgression.EnAttente);
        switch (controle.ProgrammeEnCours.TypeProgramme)
        {
            case EnumTypeProgramme.ETL:
                await ControleurETL.PauseEtl(controle.IdProgrammeEnCours, jeton, session);
                await Task.Delay(1000);
                retour = await ControleurETL.CancelEtl(controle.IdProgrammeEnCours, jeton);
                break;
            case EnumTypeProgramme.Diffusion:
                await ExpeditionRegistry.Pause(controle.IdProgrammeEnCours, string.Empty, jeton);
                await Task.Delay(1000);
                retour = await ExpeditionRegistry.Annuler(controle.IdProgrammeEnCours, string.Empty, jeton);
                break;
            case EnumTypeProgramme.Maintenance:
                break;
            default:
                // Any programme type not listed here throws, command lines included, unless its
                // type is reported as Maintenance.
                throw new ArgumentOutOfRangeException();
        }

        return retour;
    }
    #endregion

    /// <summary>
    /// Server-side callback sink for one planning run. Each handler ignores events whose token
    /// names another project, and logs exceptions instead of letting them reach the caller.
    /// </summary>
    private sealed class ProgrammationCallbacks : IServiceProgrammationCallBack, IServiceETLCallBack, IServiceExpeditionCallBack
    {
        private readonly SourceProjetServeur _source;
        private readonly ControleProgrammation _controle;
        public readonly CleSession Session;

        public ProgrammationCallbacks(SourceProjetServeur source, ControleProgrammation controle)
        {
            Session = new CleSession(Guid.NewGuid().ToString());
            _source = source;
            _controle = controle;
        }

        /// <summary>
        /// Verrou is static, so the completion of models is serialized across every planning
        /// running at the same time, not just within this one.
        /// </summary>
        private static readonly object Verrou = new object();

        public void CallBack_LancerProgrammation(string nomProgrammation, Jeton jeton, DateTime dateHeure, string adresseServeur)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                {
                    _controle.Programmation.DateDerniereExecution = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_ProgrammationTermined(string nomProgrammation, Jeton jeton)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                {
                    ((PersistanceMySystemClientProgramation)((PersistanceProjetBase)_source.PersistanceProjet).GetPersistance()).EnregistrerProgrammationExecution(_controle.Programmation);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_EtatETL(int identifiant, string identifiantProgramme, string nomProgramme, EnumEtatProgression etat, int nombreLignesLues, int nombreLignesInserees, int nombreLignesRejetees, Jeton jeton, string message, LogDetailErreur? detailErreur)
        {
        }

        public void CallBack_MettreAJourNombreLigne(int identifiant, string identifiantModele, string nomModele, MessageRessource message, int nombreLignesLues, int nombreLignesInserees, int nombreLignesRejetees, int nombreLignesTotal, int pourcentage, string etape, Jeton jeton)
        {
            // The row counts are kept in static fields shared by all runs. The next completed
            // model reads the last values received, whichever planning sent them.
            _nombreLignesLues = nombreLignesLues;
            _nombreLignesInserees = nombreLignesInserees;
            _nombreLignesRejetees = nombreLignesRejetees;
        }

        public void CallBack_LancerETL(int identifiant, string identifiantProgramme, Jeton jeton, string nomProgramme, DateTime dateHeure, string adresseServeur)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                {
                    ProgrammeEtl programme = IdentifiableHelper.GetByIdentifiant<IProgrammable>(_controle.Programmation.Programmes, identifiantProgramme) as ProgrammeEtl;
                    if (programme != null)
                    {
                        _controle.SetEtat(EnumEtatProgression.EnCours);
                        programme.DateDerniereExecution = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        /// <summary>
        /// async void, so the try block is the only thing that catches a failure of the cache
        /// flush.
        /// </summary>
        public async void CallBack_ETLTermined(int identifiant, string identifiantProgramme, Jeton jeton, string nomProgramme, EnumEtatProgression etat)
        {
            try
            {
                if (!((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                ProgrammeEtl programme = IdentifiableHelper.GetByIdentifiant<IProgrammable>(_controle.Programmation.Programmes, identifiantProgramme) as ProgrammeEtl;
                if (programme == null)
                {
                    return;
                }

                // The ETL result is saved before the cache of the project is flushed, so readers
                // reload the saved state.
                _controle.SetEtat(EnumEtatProgression.Termine);
                ((PersistanceMySystemClientLectureEcriture)((PersistanceProjetBase)_source.PersistanceProjet).GetPersistance()).EnregistrerETLExecution(programme);
                await DispatcherCenterAPIHelper.ViderCacheProjetAsync(jeton.NomProjet);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_LancerModele(int identifiant, string identifiantProgramme, string identifiantModele, DateTime dateHeure, string nomModele, string adresseServeur, Jeton jeton)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                {
                    Modele modele = ((PersistanceProjetBase)_source.PersistanceProjet).Projet.GetModeleByIdentifiant(identifiantModele);
                    if (modele != null)
                    {
                        modele.DetailsDernierETL.DateDernierETL = dateHeure;
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_ModeleTermined(int identifiant, string identifiantProgramme, string identifiantModele, EnumEtatProgression etat, string message, Jeton jeton)
        {
            try
            {
                lock (Verrou)
                {
                    if (!((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    Modele modele = ((PersistanceProjetBase)_source.PersistanceProjet).Projet.GetModeleByIdentifiant(identifiantModele);
                    if (modele == null)
                    {
                        return;
                    }

                    PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)((PersistanceProjetBase)_source.PersistanceProjet).GetPersistance();
                    Projet projet = ((PersistanceProjetBase)_source.PersistanceProjet).Projet;
#if PERSISTANCEMYSYSTEM
                    // Uses the row counts from the latest progress callback.
                    ModeleHelper.CallbackModeleTermined(modele, projet, persistance, etat, _nombreLignesLues, _nombreLignesInserees, _nombreLignesRejetees);

                    ItemPersistantBinaire itemModele = new ItemPersistantBinaire(modele.Identifiant, modele.Nom, modele.GetPathDossier(false), ((ItemProjetBase)modele.Parent)?.Identifiant, ((DonneePersistanteBase)modele.CreerGroupePourETL()).ToGroupePersistantBinaire());
                    PersistanceSessionRegistry.EnregistrerItem(modele.Identifiant, modele.Nom, GroupePersistantBinaire.Empty, jeton, itemModele, EnumContexteEnregistrement.EnregistrementFinETL);

                    // Models that depend on the finished one are saved again too, so their stored
                    // execution data follows the new state of the model.
                    foreach (Modele dependant in ItemProjetHelper.EnumererArbreModele(projet).Where(item => item.IsDependantDe(modele)))
                    {
                        ItemPersistantBinaire itemDependant = new ItemPersistantBinaire(dependant.Identifiant, dependant.Nom, dependant.GetPathDossier(false), ((ItemProjetBase)dependant.Parent)?.Identifiant, ((DonneePersistanteBase)dependant.CreerGroupePourETL()).ToGroupePersistantBinaire());
                        PersistanceSessionRegistry.EnregistrerItem(dependant.Identifiant, dependant.Nom, GroupePersistantBinaire.Empty, jeton, itemDependant, EnumContexteEnregistrement.EnregistrementFinETL);
                    }
#endif
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_LancerMiseAJourIndex(int identifiant, string identifiantProgramme, string identifiantModele, string nomIndex)
        {
        }

        public void CallBack_MiseAJourIndexTermined(int identifiant, string identifiantProgramme, string identifiantModele, EnumEtatProgression etat, string nomIndex, string message, string detail)
        {
        }

        public void CallBack_EtatExpedition(int identifiant, string identifiantDiffusion, EnumEtatProgression etat, int nombreTraites, int nombreTotal, int nombreErreurs, string message, string detail, int? pourcentage, string etape, Jeton jeton)
        {
        }

        public void CallBack_LancerExpedition(int identifiant, string identifiantDiffusion, Jeton jeton, DateTime dateHeure, string adresseServeur)
        {
        }

        public void CallBack_ExpeditionTermined(int identifiant, string identifiantDiffusion, Jeton jeton)
        {
            // The end is notified before the expedition is removed from the registry, so listeners
            // can still resolve it by id.
            ExpeditionRegistry.NotifierExpeditionTerminee(identifiant, identifiantDiffusion, jeton);
            ExpeditionRegistry.RetirerExpedition(identifiant);
        }

        public void CallBack_LancerDiffusion(int identifiant, string identifiantDiffusion, DateTime dateHeure, string nomDiffusion, Jeton jeton, string adresseServeur)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && IdentifiableHelper.GetByIdentifiant<IProgrammable>(_controle.Programmation.Programmes, identifiantDiffusion) is DiffusionLocal)
                {
                    _controle.SetEtat(EnumEtatProgression.EnCours);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_DiffusionTermined(int identifiant, string identifiantDiffusion, EnumEtatProgression etat, string message, Jeton jeton)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && IdentifiableHelper.GetByIdentifiant<IProgrammable>(_controle.Programmation.Programmes, identifiantDiffusion) is DiffusionLocal)
                {
                    _controle.SetEtat(EnumEtatProgression.Termine);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_LancerCommande(string identifiantCommande, string nomCommande, Jeton jeton, DateTime dateHeure, string adresseServeur)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && IdentifiableHelper.GetByIdentifiant<IProgrammable>(_controle.Programmation.Programmes, identifiantCommande) is LigneCommande)
                {
                    _controle.SetEtat(EnumEtatProgression.EnCours);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_CommandeTermined(string identifiantCommande, EnumEtatProgression etat, string message, Jeton jeton)
        {
            try
            {
                if (((PersistanceProjetBase)_source.PersistanceProjet).Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && IdentifiableHelper.GetByIdentifiant<IProgrammable>(_controle.Programmation.Programmes, identifiantCommande) is LigneCommande)
                {
                    _controle.SetEtat(EnumEtatProgression.Termine);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
            }
        }

        public void CallBack_CreerTableau(Jeton jeton, DateTime dateHeure)
        {
        }

        public void CallBack_AnnulationCreation(Jeton jeton)
        {
        }

        public void CallBack_TableauTermined(Jeton jeton)
        {
        }
    }
}
