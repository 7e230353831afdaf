using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Classe;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Processus;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Service;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Reporting.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyIdentity.BI.MyEditeur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyBuilder.Engine.Interface;
using MyKernel.Engine.Service;

namespace MyBuilder.Engine.Classe
{
    /// <summary>
    /// Engine de création d'un tableau
    /// </summary>
    public sealed partial class CreationTableau : ICreationTableauSimple
    {
        #region Membres privés

        readonly IServiceCreationTableauCallBack callBack;
        /// <summary>
        /// Les sources du report
        /// </summary>
        private readonly IReadOnlyList<SourceReportBase> sources;

        /// <summary>
        /// Les modèles du report
        /// </summary>
        private readonly List<Modele> models = new List<Modele>();

        /// <summary>
        /// Les connexions du report
        /// </summary>
        private readonly List<ConnexionBase> connections = new List<ConnexionBase>();

        /// <summary>
        /// Utilisateur (avec on base la verif de la securité
        /// </summary>
        private Utilisateur user;

        /// <summary>
        /// Les gestions des utilisateurs
        /// </summary>
        private GestionUtilisateurs userManager;

        /// <summary>
        /// L'identifiant de connexion
        /// </summary>
        private IdentifiantConnexion login;

        /// <summary>
        /// L'audit
        /// </summary>
        private Audit auditTrail;

        /// <summary>
        /// Processus de creation en cours d'un tableau, référencé pour pouvoir l'interrompre le cas échéants
        /// </summary>
        private ProcessusTableau tableProcess;

        /// <summary>
        /// Taille mémoire  (en Mo max) utilisable par l'engine
        /// </summary>
        private readonly int maxAllowedMemory;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="callBack"></param>
        /// <param name="sources"></param>
        /// <param name="maxAllowedMemory"></param>
        /// <param name="audit"></param>
        public CreationTableau(IServiceCreationTableauCallBack callBack, IReadOnlyList<SourceReportBase> sources, int maxAllowedMemory, Audit audit)
        {
            this.callBack = callBack;
            this.sources = sources;
            this.maxAllowedMemory = maxAllowedMemory;
            auditTrail = audit;
        }

        #endregion

        #region Création du report

        /// <summary>
        /// Création de l'objet report à partir de ses caractéristiques
        /// </summary>
        private ProcessusTableau CreateTableProcess(GroupePersistantBinaire x, AuditParametres y)
        {
            // Créer la liste des sources
            var sources = this.sources?.Select(z => z.GetSource()).ToReadOnlyList();

            // Créer le report
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(new ManagerProjetRemote(models, sources), null);

            // The report is loaded from its persisted group together with its dependants,
            // recursively. This uses the models and sources given to ManagerProjetRemote just
            // above, so models must be added before a report is created.
            report.Charger(x, EnumEnregistrerArgs.AvecDependantRecursif);

            // Si le report est la matrice Waterfall, on vient initialiser le modèle
            if (report.TypeReport == EnumTypeReport.Waterfall)
            {
                // Waterfall matrices need their model initialised after loading and before the
                // process is built from the report.
                Moteur.MoteurWaterfall.InitialiserReportWaterfall(report);
            }

            // On crée le processus de création du tableau
            var processus = new ProcessusTableau(report, user, userManager, login, maxAllowedMemory, auditTrail, y);

            // On enregistre les events
            processus.ProgressionEvent += OnProgressionExecution;
            // Both handlers forward straight to callBack, so progress and cancellation reach the
            // caller only while a callBack was given to the constructor.
            processus.AnnulationEvent += OnCancellationRequested;

            return processus;
        }
        #endregion

        #region Interface

        public void Initialiser(Jeton jeton, Audit audit)
        {
            // This only replaces the audit used by processes created afterwards; a process already
            // running keeps its own audit. The token is not used here.
            auditTrail = audit;
        }

        public string GetVersion()
        {
            return Editeur.VersionComplete;
        }

        /// <summary>
        /// Permet à l'utilisateur de récupérer les informations sur l'Engine et de vérifier la connexion
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public string Hello(string message)
        {
            return "The Engine says hello to " + message;
        }

        public Task<string> HelloAsync(string message)
        {
            return Task.Run(() => Hello(message));
        }

        /// <summary>
        /// Mise à jour des groupes de l'utilisateur
        /// </summary>
        /// <param name="gUtilisateur"></param>
        /// <param name="gGroupes"></param>
        public Task<RetourAvecErreur> AjouterUtilisateurAsync(GroupePersistantBinaire gUtilisateur, List<GroupePersistantBinaire> gGroupes)
        {
            // Each call replaces the previous user manager, so only the last user and the groups
            // passed with it are kept. An earlier call's user and groups are dropped.
            userManager = new GestionUtilisateurs();

            // The provider wraps the models list itself, so the user and groups should be loaded
            // after the models they depend on have been added.
            var fourni = new ModelProvider(models);

            user = new Utilisateur(fourni, userManager);

            user.Charger(gUtilisateur, EnumEnregistrerArgs.AvecDependantExceptEnfantRecursif);
            // The user is registered with the manager before the groups are loaded, so groups
            // loaded with this manager can find it.
            userManager.Utilisateurs.Add(user);

            // An empty group list leaves the user with no groups.
            foreach (var gGroupe in gGroupes)
            {
                var groupe = new UtilisateurGroupe(fourni, userManager);

                groupe.Charger(gGroupe, EnumEnregistrerArgs.AvecDependantExceptEnfantRecursif);

                userManager.Groupes.Add(groupe);
            }

            // On affecte l'utilisateur à l'audit
            if (auditTrail?.HasDestinataires == false)
            {
                auditTrail.SetDestinataire(user);
            }

            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        /// <summary>
        /// Ajout d'une connexion à la bdd sous forme de group persistant
        /// <param name="gConnexion"></param>
        /// </summary>
		public Task<RetourAvecErreur> AjouterConnexionAsync(GroupePersistantBinaire gConnexion)
        {
            var connexion = new ConnexionBaseDeDonnee();

            connexion.Charger(gConnexion, EnumEnregistrerArgs.AvecDependantRecursif);
            // Connections are only added, never removed, while this instance lives. Models look
            // them up by identifier.
            connections.Add(connexion);

            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        /// <summary>
        /// Ajout d'une connexion à un web service sous forme de group persistant
        /// <param name="gConnexionWebService"></param>
        /// </summary>
        public Task<RetourAvecErreur> AjouterConnexionWebServiceAsync(GroupePersistantBinaire gConnexionWebService)
        {
            var connexion = new ConnexionWebService();

            connexion.Charger(gConnexionWebService, EnumEnregistrerArgs.AvecDependantRecursif);
            connections.Add(connexion);

            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        /// <summary>
        /// Ajout d'un modèle dans le système
        /// </summary>
        /// <param name="idConnexion"></param>
        /// <param name="gModele"></param>
        public Task<RetourAvecErreur> AjouterModeleAsync(string idConnexion, GroupePersistantBinaire gModele)
        {
            // idConnexion may match no connection. The model is then created with a null parent
            // and kept only in models, not under any connection.
            var connexionParent = connections.GetByIdentifiant(idConnexion);
            // The model group is converted to the dictionary form and back to binary before
            // loading.
            var modele = Dossier.CreerEtChargerModele(gModele.ToGroupePersistantDico().ToGroupePersistantBinaire(), string.Empty, connexionParent, true, EnumEnregistrerArgs.AvecDependantRecursif);

            // The model is added to its parent connection and also to the flat models list that
            // reports and users read from.
            connexionParent?.Liste.Add(modele);
            models.Add(modele);

            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        /// <summary>
        /// Ajout de l'identifiant de connexion en cours
        /// </summary>
        /// <param name="gIdentifiantConnexion"></param>
        public Task<RetourAvecErreur> AjouterIdentifiantConnexionAsync(GroupePersistantBinaire gIdentifiantConnexion)
        {
            // A new login replaces any earlier one for the next process created.
            login = new IdentifiantConnexion();
            login.Charger(gIdentifiantConnexion, EnumEnregistrerArgs.AvecDependantRecursif);
            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        public async Task<RetourAvecListErreurEtWarnings<RetourTableauTableur>> CreerTableauAsync(EnumTableur tableur, GroupePersistantBinaire gReport, bool isViderReport, DateTime? dateHorodate, RecuperateurValeurs recuperateur, AuditParametres parametresComplementairesAudit)
        {
            try
            {
                GalroVik.FW.Diagnostics.ConsoleHelper.WriteLine("[CreationTableau] CreerTableauAsync");

                // On crée le processus principal, pour pouvoir ensuite interrompre le processus de création si problème ou on a mis trop de temps
                tableProcess = CreateTableProcess(gReport, parametresComplementairesAudit);

                // On lance la tâche principale
                var mainTask = Task.Run(() => tableProcess.CreerRetourTableur(tableur, dateHorodate, recuperateur, false, isViderReport));

                // On met un timeout général de 50 minutes à ce que le calcul et la création du tableur soit effectué
                if (await Task.WhenAny(mainTask, Task.Delay(50 * 60 * 1000)) == mainTask)
                {
                    // Awaiting the finished task returns its result, or rethrows its exception to
                    // the caller. The finally block still writes the closing console line.
                    return await mainTask;
                }
                else
                {
                    // l'opération a dépassé le délai, on envoie une erreur lisible à l'utilisateur.
                    AnnulerCreerTableau(EnumEtatExecution.Annuler, null);

                    // Et on arrête le processus principal
                    return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(new RetourAvecErreur(false, Traduction.rs_DelaiDExecutionDepasse));
                }
            }
            finally
            {
                GalroVik.FW.Diagnostics.ConsoleHelper.WriteLine("[CreationTableau] CreerTableauAsync terminé");
            }
        }


        public async Task<RetourAvecErreur<List<Enregistrement>>> CreerSousTableauAsync(GroupePersistantBinaire gReport, bool isViderReport, RecuperateurValeurs recuperateur, bool isZoneVideDonneAll, AuditParametres parametresComplementairesAudit)
        {
            // On crée le processus principal, pour pouvoir ensuite interrompre le processus de création si problème ou on a mis trop de temps
            tableProcess = CreateTableProcess(gReport, parametresComplementairesAudit);

            // On lance la tâche principale
            var mainTask = Task.Run(() =>
            {
                var collection = tableProcess.CreerEnregistrements(
                        recuperateur,
                        isViderReport,
                        isZoneVideDonneAll);

                // The process's errors and warnings are read from the recuperateur after the
                // records are built.
                return recuperateur.RetourErreur == null ? RetourAvecErreurHelper.Create(collection) : RetourAvecErreurHelper.CreateAvecErreur(collection, recuperateur.RetourErreur, recuperateur.RetourWarning);
            });

            // On met un timeout général de 50 minutes à ce que le calcul des enregistrements soit effectué
            if (await Task.WhenAny(mainTask, Task.Delay(50 * 60 * 1000)) == mainTask)
            {
                return await mainTask;
            }
            else
            {
                // l'opération a dépassé le délai, on envoie une erreur lisible à l'utilisateur.
                AnnulerCreerTableau(EnumEtatExecution.Annuler, null);

                // Et on arrête le processus principal
                return RetourAvecErreurHelper.CreateAvecErreur((List<Enregistrement>)null, Traduction.rs_DelaiDExecutionDepasse);
            }
        }

        public async Task<RetourAvecListErreurEtWarnings<IEnumerable<object[]>>> CreerEnregistrementZoomAsync(EnumTableur tableur, GroupePersistantBinaire gReport, DateTime? dateHorodate, RecuperateurValeurs recuperateur, List<Tuple<int, int>> coordonneeSelection, List<String> ruptures, AuditParametres parametresComplementairesAudit)
        {
            // On crée le processus principal, pour pouvoir ensuite interrompre le processus de création si problème ou on a mis trop de temps
            tableProcess = CreateTableProcess(gReport, parametresComplementairesAudit);

            // Unlike the table and sub-table paths, this call has no 50-minute race. It runs until
            // GetZoomRows returns or until AnnulerCreerTableau is called from outside.
            return await Task.Run(() =>
            {
                return tableProcess.GetZoomRows(tableur, dateHorodate, recuperateur, coordonneeSelection, ruptures);
            });
        }

        /// <summary>
        /// Only selection items that are records, or cells tagged with a record, are yielded;
        /// anything else in ZoomSelection is skipped.
        /// </summary>
#if PIECE_MANQUANTE
        static IEnumerable<Enregistrement> EnumerateTableRecords(Tableau x)
        {
            foreach (var element in x.ZoomSelection)
            {
                if (element is Enregistrement)
                {
                    yield return element as Enregistrement;
                }
                else if (element is Cellule cellule && cellule.Tag is Enregistrement)
                {
                    yield return cellule.Tag as Enregistrement;
                }
            }
        }
#endif

        /// <summary>
        /// Annule la destination du ou des tableaux
        /// </summary>
        public void AnnulerCreerTableau(EnumEtatExecution etatExecution, Jeton jetonAnnulation)
        {
            // Only EnumEtatExecution.Annuler passes true to SetCancelled; every other state
            // passes false. When no process has been created yet, the call does nothing.
            tableProcess?.SetCancelled(etatExecution == EnumEtatExecution.Annuler, jetonAnnulation);
        }

        public RetourAvecErreur Fermer()
        {
            return RetourAvecErreur.OperationReussie;
        }

        void OnProgressionExecution(object sender, ProgressionExecution e)
        {
            // Progress is forwarded to the callback unchanged, on whichever thread raised the
            // event.
            callBack.CallBack_CreerTableau(e);
        }
        void OnCancellationRequested(object sender, Jeton e)
        {
            // The cancellation token is forwarded to the callback unchanged.
            callBack.CallBack_AnnulationCreation(e);
        }

        #endregion
    }
}
