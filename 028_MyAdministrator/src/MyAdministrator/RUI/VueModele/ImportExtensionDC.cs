/*
 * Imports an extension package from a file into the selected project through a dialog view model.
 * The constructor records the file path and warns when other users hold locks.
 * ChargerFenetreImportAsync loads the project's dashboards and distributions in parallel, then
 * opens the file through a second persistence, reads the extension, builds the importable item
 * list and summary, and checks edition limits and lock conflicts. The OK command then works out
 * which models, dashboards and distributions change, asks for confirmation, releases their locks,
 * imports from the file persistence and saves through the project persistence. The three "à
 * modifier" lists are assigned only in LancerImport, so ConfirmerImport,
 * DeverrouillerElementsAsync and EnregistrerProjet must run after that assignment.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyAdministrator.BI.Persistance;
using IxbeRix.RUI.Classe;
using MyCore.FW.Helper;
using System.Collections.Generic;
using MyTranslation.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.RUI.VueModele;
using System.Linq;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using System.Collections.ObjectModel;
using MyKernel.RUI.Commun;
using Microsoft.Win32;
using MyKernel.BI.Service.Authentification;
using GalroVik.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.RUI.Comparer;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Helper;
using MyKernel.BI.Interface;
using MyKernel.RUI.Helper;
using MyKernel.BI.BI.Interface;
using VelmeRex.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.BI.BI.Helper;
using System.Diagnostics.Contracts;
using GalroVik.RUI.Helper;
using VelmeRex.BI.Persistance.Interface;
using MyData.BI.Classe;
using MyException.FW;
using MyKernel.FW;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using GalroVik.FW;
using MyData.BI.Persistance.Classe;
using System.Windows;
using MyMessenger.BI.RUI.Helper;
using MyData.BI.Clone;
using MyData.BI.Helper;
using MyKernel.BI.Clone;
using MyKernel.FW.Helper;
using MyMessenger.BI.BI.MyEnum;
using MyKernel.RUI.MyEnum;
using MyData.BI.Interface;
using MyKernel.BI.Securite.Classe;
using System.Windows.Threading;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.BI.Classe.Interface;
using MyKernel.RUI.Interface;
using DevExpress.Xpf.Grid;
using static MyAdministrator.RUI.VueModele.ImportExtensionDC;
using MyAdministrator.BI.Helpers;
using MyKernel.BI.Communication.Clone;
using System.Threading.Channels;
using MyKernel.BI.BI.MyEnum;
using MyFile.Data;
using MyKernel.BI.BI.Helper.MyXML;
using MyKernel.BI.BI.Classe.ConfigurationXml;
using MyKernel.BI.Securite.Workspace.Classe;

namespace MyAdministrator.RUI.VueModele
{
	public sealed partial class ImportExtensionDC : VueModeleBaseDC
    {     
        /// <summary>
        /// Target project. ObjetBinded holds the model tree, dashboards, distributions, dictionary
        /// and correspondence tables that every load, check and save step here reads or changes.
        /// </summary>
        internal readonly ProjetAdministratorDC selectedProjet;
        /// <summary>
        /// Property name cached once per type so OnPropertyChanged can raise it without reflection
        /// on each call; the other NomPropriete fields work the same way.
        /// </summary>
        private static readonly string NomProprieteResumeVM = MyCore.FW.Helper.ReflexionHelper<ImportExtensionDC>.GetNomMembreAvecAjout(x => x.ResumeVM);
        private ExtensionResumeVM resumeVM;
        /// <summary>
        /// Persistence of the target project, assigned in ChargerExtension. Every later check,
        /// import, save and unlock goes through it, so it is null until loading has run.
        /// </summary>
        private PersistanceMySystemClientAdministrator persistanceAdministrator;
        /// <summary>
        /// Filled as an out value of ChargerProjetExtension and passed unchanged to the import.
        /// IsTableCorrespondanceImportee looks up target tables by name in this list.
        /// </summary>
        private List<TableCorrespondance> listeTablesCorrespondance;
        /// <summary>
        /// Read from the file persistence. When false, VerifierChargement asks a yes/no question
        /// and closes the dialog on Yes.
        /// </summary>
        private bool isFichierConfigPresent;
        private readonly bool isAssistantExtension;
        /// <summary>
        /// Lock helper built on the target source project; LancerImport clears its table, ETL and
        /// publication flags before importing.
        /// </summary>
        private readonly VerrouillageProjet verrouillageProjet;
        private readonly string cheminFichier;
        /// <summary>
        /// Persistence opened on the import file, distinct from persistanceAdministrator.
        /// ImporterExtension reads sources and the config file from it, then finalizes it.
        /// </summary>
        private PersistanceMySystemClientAdministrator persistanceFichier;
        internal ProjetExtension projetExtension;
        /// <summary>
        /// Filled only when the extension is commercial, with the items the import will remove; it
        /// is passed to the import even when left empty.
        /// </summary>
        private readonly ExtensionASupprimer extensionASupprimer;
        /// <summary>
        /// For each removed model, the items impacted by it or by its same-identifier matches in
        /// the target, made distinct by IdItem.
        /// </summary>
        private readonly Dictionary<Modele, List<ImpactEtDependanceItemImpacted>> impactsModelesSupprimes;
        /// <summary>
        /// For each removed model, the target models that share its Identifiant; only models with
        /// at least one match get an entry.
        /// </summary>
        private readonly Dictionary<Modele, List<Modele>> modelesSupprimesPresents;
        /// <summary>
        /// Null until LancerImport assigns it together with dashboardsAModifier and
        /// diffusionsAModifier from GetElementsAMettreAJour.
        /// </summary>
        private List<Modele> modelesAModifier;
        private List<Dashboard> dashboardsAModifier;
        private List<DiffusionLocal> diffusionsAModifier;
        /// <summary>
        /// Conflict rules taken from each importable item. PeutLancerImport requires all of them to
        /// be OK, so one failing rule disables the OK command.
        /// </summary>
        private readonly ObservableCollection<RegleBase> regles;
        private static readonly string NomProprieteIsWorking = MyCore.FW.Helper.ReflexionHelper<ImportExtensionDC>.GetNomMembreAvecAjout(x => x.IsWorking);
        private bool isWorking;
        private static readonly string NomProprieteLibelleWorking = MyCore.FW.Helper.ReflexionHelper<ImportExtensionDC>.GetNomMembreAvecAjout(x => x.LibelleWorking);
        private string libelleWorking;
        /// <summary>
        /// Dashboards and distributions carried by the extension, assigned in ChargerExtension and
        /// walked in VerifierChargement to find matching target items.
        /// </summary>
        private List<DashboardBase> listeDashboards;
        private List<DiffusionBase> listeDiffusions;
        private static readonly string NomProprieteListeSourcePourImport = MyCore.FW.Helper.ReflexionHelper<ImportExtensionDC>.GetNomMembreAvecAjout(x => x.ListeSourcePourImport);
        /// <summary>
        /// Importable view models built from the extension's sorted model tree; the user's edits to
        /// this list decide what ImporterExtension imports.
        /// </summary>
        private ObservableCollection<ImportableItemProjetBaseVM> listeSourcePourImport;
        /// <summary>
        /// Both commands are created lazily on first access and then reused.
        /// </summary>
        private ICommand okCommand;
        private ICommand annulerCommand;
        
        /// <summary>
        /// Only cheap setup happens here; loading waits for ChargerFenetreImportAsync.
        /// isAssistantExtension defaults to false and is only stored.
        /// </summary>
        public ImportExtensionDC(ProjetAdministratorDC selectedProjet, string fichier, bool isAssistantExtension = false)
        {
            this.selectedProjet = selectedProjet;           

            verrouillageProjet = new VerrouillageProjet(GetSourceProjet());
            // The returned text lists the items other users have locked. An empty or null value
            // means nobody else holds a lock, and no warning is shown.
            var itemLockedForOther = this.selectedProjet.GetItemsVerrouillesPourAutres();
            if (!MyCore.FW.Helper.StringHelper.IsStringNullOrEmpty(itemLockedForOther))
            {
                // Informational only: the dialog offers just OK, and construction continues
                // whatever the user clicks.
                GalroVik.FW.Classe.Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_DesUtilisateursTravaillentSurDesElementsDuProjet +
                    Environment.NewLine + MyTranslation.FW.Traduction.rs_ALafinDeLmportLesUtilisateurPerdrontLeursModificationsVeuillezLesAvertir,
                    EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok,
                    MyTranslation.FW.Traduction.rs_Avertissement, itemLockedForOther, true, false, null, null, null, false);
            }

            cheminFichier = fichier;
            // The collections and dictionaries are created here so later steps can add to them
            // without null checks.
            regles = new ObservableCollection<RegleBase>();
            extensionASupprimer = new ExtensionASupprimer();
            impactsModelesSupprimes = new Dictionary<Modele, List<ImpactEtDependanceItemImpacted>>();
            modelesSupprimesPresents = new Dictionary<Modele, List<Modele>>();
            this.isAssistantExtension = isAssistantExtension;
        }
        public ExtensionResumeVM ResumeVM { get => resumeVM; private set => resumeVM = value; }
        private SourceProjetClient GetSourceProjet()
        {
            return selectedProjet.SourceProjet;
        }
        /// <summary>
        /// Runs the whole loading sequence. IsWorking stays true from start to end, which keeps the
        /// OK command disabled through its CanExecute refresh.
        /// </summary>
        internal async Task ChargerFenetreImportAsync()
        {
            IsWorking = true;

            LibelleWorking = MyTranslation.FW.Traduction.rs_ChargementWindowImport;

            GalroVik.RUI.Helper.WindowHelper.SetCursorWait();

            // Dashboards and distributions load concurrently on pool threads, and both must finish
            // before the extension file is read.
            await System.Threading.Tasks.Task.WhenAll(System.Threading.Tasks.Task.Run(new Action(this.ChargerDashboardsProjet)), System.Threading.Tasks.Task.Run(new Action(this.ChargerDiffusionsProjet)));

            // The awaited result is the task returned by AfficherRetourChargement. Its argument
            // has already completed when that continuation starts, so it runs to the end before
            // this await resumes.
            await System.Threading.Tasks.Task.Run(() => this.ChargerEtVerifierExtension());

            GalroVik.RUI.Helper.WindowHelper.SetCursorNull();

            IsWorking = false;
            LibelleWorking = string.Empty;
        }
        /// <summary>
        /// Loads every target model, including models inside folders, with its connection.
        /// ChargerExtension calls it only when an importable connection exists.
        /// </summary>
        private void ChargerModelesProjet()
        {

            PersistanceMySystemClientAdministrator persistanceProjet = (PersistanceMySystemClientAdministrator)GetSourceProjet().PersistanceProjet.GetPersistance();
            foreach (var modele in ItemProjetHelper.EnumererArbreModele(selectedProjet.ObjetBinded.Liste))
            {
                persistanceProjet.ChargerModeleEtConnexion(modele, false, true);
            }
        }
        private void ChargerDashboardsProjet()
        {
            PersistanceMySystemClientAdministrator persistanceProjet = (PersistanceMySystemClientAdministrator)GetSourceProjet().PersistanceProjet.GetPersistance();
            // The tree walk also yields dashboard groups, but only concrete Dashboard items are
            // loaded.
            foreach (var item in ArbreHelper.EnumererArbre<DashboardBase, DashboardGroupe, List<DashboardBase>>(selectedProjet.ObjetBinded.ProjetPage.Dashboards))
            {
                if (item is Dashboard tDashboard)
                {
                    persistanceProjet.ChargerDashboard(tDashboard, false);
                }
            }
        }
        private void ChargerDiffusionsProjet()
        {
            PersistanceMySystemClientAdministrator persistanceProjet = (PersistanceMySystemClientAdministrator)GetSourceProjet().PersistanceProjet.GetPersistance();        
            // Each distribution loads against the bound project and the project persistence, so
            // the later checks see its full InfoExtension.
            foreach (var diffusion in selectedProjet.ObjetBinded.ProjetMessenger.Diffusions.EnumererDiffusion())
            {
                persistanceProjet.ChargerDiffusion(diffusion, selectedProjet.ObjetBinded, GetSourceProjet().PersistanceProjet);
            }
        }
        /// <summary>
        /// Runs on a pool thread from LancerImport and turns any exception into a failed result
        /// instead of throwing. File sources and extension metadata are processed only when the
        /// main import succeeds.
        /// </summary>
        private IRetourAvecErreur ImporterExtension()
        {
            try
            { 
                // The model list sent to the import is rebuilt from ListeSourcePourImport, so
                // items the user removed from that list are not imported.
                projetExtension.ListeModeles = listeSourcePourImport.Select(it => it.ItemBase).ToList();
                // A separate list copy is kept so the file-source scan below uses the models as
                // chosen here, whatever ImporterProjetExtension does with
                // projetExtension.ListeModeles.
                var ListeModelesTemp = projetExtension.ListeModeles.Select(it => it).ToList();
                var retour = persistanceAdministrator.ImporterProjetExtension(persistanceFichier, GetSourceProjet(), selectedProjet.ObjetBinded, projetExtension, extensionASupprimer, listeTablesCorrespondance, selectedProjet.GetManagerConfiguration().ManagerConfigurationProjet.GetLangueEffectivePourFormule());
                if (retour.IsOperationReussie)
                {
                    // The scan walks folders recursively and keeps only file-based models. Each
                    // one's source file is then copied under its Identifiant.
                    var ListeSources = ItemProjetHelper.EnumererArbreItemProjet(ListeModelesTemp).OfType<ModeleFichier>();
                    foreach (ModeleFichier modele in ListeSources)
                    {
                        persistanceFichier.ImporterFichierSource(GetSourceProjet().Configuration, modele, GetSourceProjet().Nom, modele.Identifiant);
                    }

                    var retour2 = persistanceFichier.GetFichierConfigExport();
                    if (retour2.IsOperationReussie)
                    {
                        var fichier = new FichierConfigExtension();
                        // An empty config export leaves the FichierConfigExtension at its
                        // defaults, so Description, Version and CleProduit are compared as default
                        // values.
                        if (!retour2.Retour.IsEmpty())
                        {
                            GroupePersistantDico TmpG = retour2.Retour.ToGroupePersistantDico();
                            fichier.Charger(TmpG, EnumEnregistrerArgs.Tout, false);
                        }

                        // An existing extension is matched by Nom only. Description and Version
                        // are copied only when one of them differs.
                        var extensionExistante = selectedProjet.GestionExtensions.Extensions.FirstOrDefault(it => it.Nom == projetExtension.Nom);
                        if (extensionExistante != null)
                        {
                            if (extensionExistante.Description != fichier.Description || extensionExistante.Version != fichier.Version)
                            {
                                extensionExistante.Description = fichier.Description;
                                extensionExistante.Version = fichier.Version;
                                // This code runs off the UI thread, so the extension info is
                                // applied through the dispatcher at Send priority.
                                GalroVik.RUI.Helper.MyAppDispatcherHelper.BeginInvoquer(() => projetExtension.DefinirInfoExtension(extensionExistante.InfoExtension, VisualiserInfosExtension.Oui), System.Windows.Threading.DispatcherPriority.Send);
                            }
                        }

                        // An existing but inactive extension is reactivated. A new extension gets
                        // a commercial licence only when the config file carries a product key; a
                        // new one without a key gets neither.
                        if (extensionExistante != null && !extensionExistante.IsActif)
                        {
                            selectedProjet.GestionExtensions.ActiverExtensions(new List<ExtensionVM>() { extensionExistante }, true);
                        }
                        else if (extensionExistante == null && !string.IsNullOrEmpty(fichier.CleProduit))
                        {
                            GalroVik.RUI.Helper.MyAppDispatcherHelper.BeginInvoquer(() => projetExtension.DefinirLicenceCommerciale(ResumeVM), System.Windows.Threading.DispatcherPriority.Send);
                        }
                    }
                }
                ((PersistanceMySystemClientLecture)persistanceFichier).FinaliserFichier();
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }     
        /// <summary>
        /// Returns only the failed results, so an empty list means both saves succeeded. Unlocking
        /// and the end-of-import declaration still run after a failed save.
        /// </summary>
        private List<IRetourAvecErreur> EnregistrerProjet()
        {
            List<IRetourAvecErreur> ListeRetour = new List<IRetourAvecErreur>();
            // Dictionary values found in the imported models are added when their Cle is absent
            // from the project dictionary; an existing key is kept and the new value is dropped.
            foreach (var valeurDictionnaire in ItemProjetHelper.EnumererArbreModele(selectedProjet.ObjetBinded.Liste).ScannerValeurDictionnaires())
            {
                var dejaPresent = selectedProjet.ObjetBinded.Dictionnaire.FirstOrDefault(it => it.Cle == valeurDictionnaire.Cle);
                if (dejaPresent == null)
                {
                    selectedProjet.ObjetBinded.Dictionnaire.Add(valeurDictionnaire);
                }
            }
            var retourDic = persistanceAdministrator.EnregistrerDictionnaire(selectedProjet.ObjetBinded);
            if (!retourDic.IsOperationReussie)
            {
                ListeRetour.Add(retourDic);
            }

            LibelleWorking = MyTranslation.FW.Traduction.rs_EnregistrementProjetEnCours;

            // Published models stay locked around the save and are unlocked again once the
            // per-element unlocks have run.
            persistanceAdministrator.VerrouillerModelesPublied();
            var retourSave = persistanceAdministrator.EnregistrerElementsCharged(selectedProjet.ObjetBinded, true);
            if (!retourSave.IsOperationReussie)
            {
                ListeRetour.Add(retourSave);
            }

            // The same elements that were unlocked before the import are released again after
            // saving, in parallel.
            EnumerableHelper.ForEach(modelesAModifier.AsParallel(), DeverrouillerModele);
            EnumerableHelper.ForEach(dashboardsAModifier.AsParallel(), DeverrouillerDashboard);
            EnumerableHelper.ForEach(diffusionsAModifier.AsParallel(), DeverrouillerDiffusion);

            persistanceAdministrator.DeverrouillerModelesPublied();

            persistanceAdministrator.DeclarerFinImportExtension(selectedProjet.ObjetBinded.Nom);
            return ListeRetour;
        }
        /// <summary>
        /// Runs synchronously even though it returns a Task. Each failure returns an
        /// already-completed task with that error and stops loading, leaving the fields set so far
        /// as they are.
        /// </summary>
        private Task<RetourAvecErreur> ChargerExtension()
        {
            persistanceAdministrator = (PersistanceMySystemClientAdministrator)GetSourceProjet().PersistanceProjet.GetPersistance();
            // The file is opened as project-level storage so the factory can build a client
            // persistence over it alongside the project's own.
            ConfigurationMySystemLocal config = new ConfigurationMySystemLocal(cheminFichier, EnumProduit.Administrator);
            config.StockageMySystem = MyKernel.BI.Persistance.MyEnum.EnumStockageMySystem.Projet;
            var persitanceCreateResult = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(selectedProjet, config, MyKernel.RUI.Commun.EditeurRUI.Produit, GetSourceProjet().UtilisateurLogged.GetNomAffiched(), GetSourceProjet().Nom);
            if (!persitanceCreateResult.IsOperationReussie)
            {
                return Task.FromResult(RetourAvecErreurHelper.ToRetourAvecErreur(persitanceCreateResult));
            }
            persistanceFichier = (PersistanceMySystemClientAdministrator)persitanceCreateResult.Retour;
            var resultinit = persistanceFichier.InitialiserFichier(cheminFichier, true);
            if (!resultinit.IsOperationReussie)
            {
                return Task.FromResult(RetourAvecErreurHelper.ToRetourAvecErreur(resultinit));
            }
            isFichierConfigPresent = persistanceFichier.GetIsFicherConfigPresent();
            // Reads the extension and its correspondence tables. A successful call that still
            // yields no extension is reported as a separate failure below.
            var retourRecupProjetExtension = persistanceFichier.ChargerProjetExtension(GetSourceProjet(), out ProjetExtension extensionChargee, out listeTablesCorrespondance);
            if (!retourRecupProjetExtension.IsOperationReussie)
            {
                return Task.FromResult(RetourAvecErreurHelper.ToRetourAvecErreur(retourRecupProjetExtension));
            }
            if (extensionChargee == null)
            {
                return Task.FromResult(new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ExtensionPasReussiAEtreCharger));
            }
            // Only the first scheduling entry is removed from the loaded extension; any others
            // stay, and an extension without one is unchanged.
            var programmation = extensionChargee.ListeProgrammations.FirstOrDefault();
            if (programmation != null)
            {
                extensionChargee.ListeProgrammations.Remove(programmation);
            }
            projetExtension = extensionChargee;
            ResumeVM = new ExtensionResumeVM(this);
            var ListeModelesImport = projetExtension.ListeModeles;
            listeDashboards = projetExtension.ListeDashboards;
            listeDiffusions = projetExtension.ListeDiffusions;

            var comparer = new ItemProjetComparer();
            // Sorting happens before the view models are built, so the import list shows each
            // folder's content in comparer order at every level.
            TrierArbre(ListeModelesImport, comparer);

            ListeSourcePourImport = new ObservableCollection<ImportableItemProjetBaseVM>(ListeModelesImport.Select(GetItemVM));

            // Target models are loaded only when the file brings a connection, since that is the
            // only case the connection data is needed here.
            if (ListeSourcePourImport.Any(x => x is ImportableConnexionVM))
            {
                ChargerModelesProjet();
            }
        
            // The using block disposes the authentication client once the licence checks and the
            // removal analysis are done.
            var aClient = new ServiceAuthentificationClient(GetSourceProjet().Configuration, MyKernel.RUI.Commun.EditeurRUI.Produit);
            using (aClient)
            {
                var retourExt = aClient.Initialiser(true);
                // Only ErreurAvecInformation stops loading. Any other non-success result from
                // Initialiser lets the checks continue.
                if (retourExt.Resultat == MyException.FW.Classe.EnumRetour.ErreurAvecInformation)
                {
                    return Task.FromResult(RetourAvecErreurHelper.ToRetourAvecErreur(retourExt));
                }

                var resultExt = aClient.GetExtensions(selectedProjet.ObjetBinded.Nom);
                if (!resultExt.TryGetRetour(out List<ExtensionDTO> listeExt))
                {
                    return Task.FromResult(RetourAvecErreurHelper.ToRetourAvecErreur(resultExt));
                }

                // When the server lists extensions, each importable model first gets its valid
                // extension and is then checked against the logged licence. The first refused
                // model ends loading with the assignment error if there was one, otherwise with a
                // permission error.
                if (listeExt.Any())
                {
                    var ListeVMwithExtension = ListeSourcePourImport.OfType<ModeleImportableVM>();
                    foreach (var connexion in ListeVMwithExtension)
                    {
                        var retourExtentionValide = LicenceCommercialeRUIHelper.AffecterExtensionValide(connexion.ItemExtensionVM, listeExt);
                        if (!GetSourceProjet().LicenceLogged.IsAutoriseImporterExtension(connexion.ItemExtensionVM))
                        {
                            return Task.FromResult(!retourExtentionValide.IsOperationReussie ? retourExtentionValide : new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_PermissionsImportInside));
                        }
                    }
                }

                // The summary is filled for every extension; removed items are added to it only
                // for commercial ones.
                ExtensionItemIterators.RemplirResume(ResumeVM, selectedProjet.ObjetBinded);

                if (projetExtension.IsCommercial)
                {
                    extensionASupprimer.CleProduit = projetExtension.CleProduit;
                    extensionASupprimer.RecupererElementsASupprimer(selectedProjet.ObjetBinded, projetExtension);
                    ResumeVM.AjouterSupprimed(extensionASupprimer);
                    foreach (var modele in extensionASupprimer.ListeModelesASupprimed)
                    {
                        // Target models sharing the removed model's Identifiant are searched
                        // across the whole tree, folders included.
                        var modeles = ItemProjetHelper.EnumererArbreModele(selectedProjet.ObjetBinded.Liste).Where(it => it.Identifiant == modele.Identifiant).ToList();
                        if (modeles.Any())
                        {
                            modelesSupprimesPresents[modele] = modeles;

                            // The impact query receives the identifiers of the matches plus the
                            // removed model's own.
                            var listeID = modeles.Select(it => it.Identifiant).ToList();
                            listeID.Add(modele.Identifiant);

                            var retourDico = persistanceAdministrator.GetImpactEtDependanceItemsImpacted(listeID);
                            if (!retourDico.IsOperationReussie)
                            {
                                return Task.FromResult(RetourAvecErreurHelper.ToRetourAvecErreur(retourDico));
                            }
                            var dicoImpact = retourDico.Retour;
                            if (dicoImpact?.Count > 0)
                            {
                                // Impacts from all queried identifiers are merged into one list.
                                // Duplicates by IdItem are dropped, so an item impacted twice
                                // appears once.
                                impactsModelesSupprimes[modele] = dicoImpact.SelectMany(it => it.Value).DistinctBy(it => it.IdItem).ToList();
                            }
                        }
                    }
                }
            }

            // ResumeVM is replaced earlier in this method, so the binding is told here, after the
            // summary is filled.
            OnPropertyChanged(NomProprieteResumeVM);

            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }
        /// <summary>
        /// Runs as a continuation even when loading faulted. In that case e.Result throws, and
        /// AfficherRetourChargement catches the error and shows it.
        /// </summary>
        private RetourAvecErreurEtWarning VerifierChargement(Task<RetourAvecErreur> e)
        {
            var retourRecup = e.Result;
            if (!retourRecup.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning(retourRecup);
            }

            // Editions that refuse non-serialised models stop here with a Warning that lists the
            // offending model names. AfficherRetourChargement still closes the dialog for a
            // Warning.
            if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesNonSerialised(GetSourceProjet().PersistanceProjet.InfoCompte.Edition))
            {
                var modelesNonCompatibles = ListeSourcePourImport.Select(it => it.ItemBase).OfType<Modele>().Where(it => it.MyModele.InfoForModele.EstModeleNonSerialise).ToList();
                if (modelesNonCompatibles.Count > 0)
                {
                    var manquant = modelesNonCompatibles.Select(it => it.NomComplet).Concatener(MyConstante.TABULATION + Environment.NewLine + MyConstante.TABULATION);
                    return new RetourAvecErreurEtWarning(EnumRetour.Warning, MyTranslation.FW.Traduction.rs_ModelesNonSerializedNonImportablesEditionStarter, manquant);
                }
            }

            // Same check for models that call a web service, recognised by a non-empty Url.
            if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesWebService(GetSourceProjet().PersistanceProjet.InfoCompte.Edition))
            {
                var modelesWebService = ListeSourcePourImport.Select(it => it.ItemBase).OfType<Modele>().Where(it => it.MyModele.InfoForModele.Url.IsNotEmpty()).ToList();
                if (modelesWebService.Count > 0)
                {
                    var manquant = modelesWebService.Select(it => it.NomComplet).Concatener(MyConstante.TABULATION + Environment.NewLine + MyConstante.TABULATION);
                    return new RetourAvecErreurEtWarning(EnumRetour.Warning, MyTranslation.FW.Traduction.rs_ModelesWebServiceNonImportablesEditionStarter, manquant);
                }
            }

            // Each conflict is flagged true when the target item is locked but the imported one is
            // not, and false in the opposite case.
            List<ConflitItem> ElementConflitVerrouillage = new List<ConflitItem>();

            foreach (var importableModeleVM in ListeSourcePourImport.OfType<ModeleImportableConditionCompileeVM>())
            {
                // First throws when no target model carries that name. The exception faults this
                // task and is then reported by AfficherRetourChargement.
                var modele = ItemProjetHelper.EnumererArbreModele(selectedProjet.ObjetBinded).First(x => x.Nom == importableModeleVM.ItemBase.Nom);

                var retourChargement = persistanceAdministrator.ChargerModeleEtConnexion(modele, false, true);
                if (!retourChargement.IsOperationReussie)
                {
                    return new RetourAvecErreurEtWarning(retourChargement);
                }

                // Models compare the target lock with the lock flag of their own import view
                // model.
                if (modele.InfoExtension.Heritage.IsItemVerrouilled && !importableModeleVM.IsVerrouilled)
                {
                    ElementConflitVerrouillage.Add(new(true, MyTranslation.FW.Traduction.rs_Modele, modele.NomComplet));
                }
                if (modele.InfoExtension.Heritage.IsItemModifiable && importableModeleVM.IsVerrouilled)
                {
                    ElementConflitVerrouillage.Add(new(false, MyTranslation.FW.Traduction.rs_Modele, modele.NomComplet));
                }
            }

            // Only dashboards already in the target are checked. Their lock is compared with the
            // extension-wide IsVerrouilled rather than a per-dashboard flag.
            foreach (var Dashboard in ProjetPageHelper.EnumererDashboards(listeDashboards))
            {
                var dashboardActuel = selectedProjet.ObjetBinded.ProjetPage.Dashboards.EnumererDashboards().GetByNomOrDefault(Dashboard.NomComplet);
                if (dashboardActuel != null)
                {
                    var retourChargement = persistanceAdministrator.ChargerDashboard(dashboardActuel, false);
                    if (!retourChargement.IsOperationReussie)
                    {
                        return new RetourAvecErreurEtWarning(retourChargement);
                    }

                    if (dashboardActuel.InfoExtension.Heritage.IsItemVerrouilled && !projetExtension.IsVerrouilled)
                    {
                        ElementConflitVerrouillage.Add(new(true, MyTranslation.FW.Traduction.rs_Dashboard, dashboardActuel.NomComplet));
                    }
                    if (dashboardActuel.InfoExtension.Heritage.IsItemModifiable && projetExtension.IsVerrouilled)
                    {
                        ElementConflitVerrouillage.Add(new(false, MyTranslation.FW.Traduction.rs_Dashboard, dashboardActuel.NomComplet));
                    }
                }
            }

            // Distributions compare the target lock with each imported distribution's own
            // InfoExtension flag.
            foreach (var diffusion in ProjetMessengerHelper.EnumererDiffusion(listeDiffusions))
            {
                var diffusionActuelle = selectedProjet.ObjetBinded.ProjetMessenger.Diffusions.EnumererDiffusion().GetByNomOrDefault(diffusion.NomComplet);
                if (diffusionActuelle != null && diffusionActuelle.InfoExtension.Heritage.IsItemVerrouilled && !diffusion.InfoExtension.IsVerrouilled)
                {
                    ElementConflitVerrouillage.Add(new(true, MyTranslation.FW.Traduction.rs_Diffusion, diffusionActuelle.NomComplet));
                }
                if (diffusionActuelle != null && diffusionActuelle.InfoExtension.Heritage.IsItemModifiable && diffusion.InfoExtension.IsVerrouilled)
                {
                    ElementConflitVerrouillage.Add(new(false, MyTranslation.FW.Traduction.rs_Diffusion, diffusionActuelle.NomComplet));
                }
            }

            // Any lock conflict fails loading. The detail text holds the locked-overwritten group
            // first, then the unlocked-overwritten group.
            if (ElementConflitVerrouillage.Any())
            {
                var listeMessage = string.Empty;
                listeMessage += GetListeItemVerrouillageProblematique(ElementConflitVerrouillage, true, MyTranslation.FW.Traduction.rs_ElementsVerrouilledEcrasedParNonVerrouilled);
                listeMessage += GetListeItemVerrouillageProblematique(ElementConflitVerrouillage, false, MyTranslation.FW.Traduction.rs_ElementsNonVerrouilledEcrasedParVerrouilled);
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ProjetImportElementIncompatible, listeMessage));
            }

            var connexionDejaPresente = ItemProjetHelper.EnumererArbreConnexionBaseDeDonnee(selectedProjet.ObjetBinded.Liste);
            var connexionAImporter = ListeSourcePourImport.Where(it => it is ConnexionVM).Select(it => it.ItemBase).OfType<ConnexionBase>();
            // Existing and imported connections are merged and made distinct by Identifiant, so a
            // connection already present counts once against the edition limit.
            var nombreConnexionSurModele = connexionDejaPresente.Concat(connexionAImporter).Distinct(it => it.Identifiant);
            var retourNbConnexion = MyKernel.BI.BI.Helper.StarterHelper.HasNombreDeConnexionCorrect(GetSourceProjet().PersistanceProjet.InfoCompte.Edition, nombreConnexionSurModele);
            if (!retourNbConnexion.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning(retourNbConnexion);
            }
            // Removed models with matches or impacts only produce a warning here; loading still
            // succeeds.
            if (modelesSupprimesPresents.Any() || impactsModelesSupprimes.Any())
            {
                var modeles = modelesSupprimesPresents.Keys.Concat(impactsModelesSupprimes.Keys).DistinctBy(x => x.Identifiant);
                var message1 = MyTranslation.FW.Traduction.rs_ModelsSupprimedOntDesImpacts + Environment.NewLine + modeles.Select(it => it.NomComplet).Concatener(MyConstante.TABULATION + Environment.NewLine + MyConstante.TABULATION);
                var message2 = string.Empty;
                message2 += modelesSupprimesPresents.SelectMany(it => it.Value).Select(it => it.NomComplet).Concatener(MyConstante.TABULATION + Environment.NewLine + MyConstante.TABULATION);
                if (modelesSupprimesPresents.Any())
                {
                    message2 += Environment.NewLine;
                }
                message2 += impactsModelesSupprimes.SelectMany(it => it.Value).Select(it => it.NomItem).Concatener(MyConstante.TABULATION + Environment.NewLine + MyConstante.TABULATION);

                GalroVik.FW.Classe.Prompt.ShowMessage(message1, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok, null, message2, false, false, null, null, null, false);
            }

            // Rules are added on the UI thread because Regles is bound to the view.
            GalroVik.RUI.Helper.MyAppDispatcherHelper.BeginInvoquer(this.AjouterRegles, System.Windows.Threading.DispatcherPriority.Send);

            // An old-format file without a config entry triggers a question, and Yes cancels and
            // closes. Success is still returned, so no further message appears.
            if (!isFichierConfigPresent && GalroVik.FW.Classe.Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_OldVersionFileExportExtension, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo, null, null, false, false, null, null, null, false) == EnumDialogResult.Yes)
            {
                this.Annuler();
            }
            return new RetourAvecErreurEtWarning(RetourAvecErreur.OperationReussie);
        }
        /// <summary>
        /// Groups the conflicts whose flag equals n by element type and formats them into y. For
        /// example, two model conflicts A and B give the type label, then a line with a tab and A,
        /// then a line with a tab and B. With no matching conflict it returns an empty string.
        /// </summary>
        private string GetListeItemVerrouillageProblematique(List<ConflitItem> e, bool n, string y)
        {
            var ListeString = string.Empty;

            foreach (var groupement in e.Where(it => it.IsVerrouille == n).GroupBy(it => it.TypeElement))
            {
                ListeString += groupement.Key + Environment.NewLine;
                foreach (var elem in groupement)
                {
                    ListeString += MyConstante.TABULATION + elem.GetNomElement() + Environment.NewLine;
                }
            }

            if (StringHelper.IsStringNullOrEmpty(ListeString))
            {
                return string.Empty;
            }
            else
            {
                return string.Format(y, ListeString);
            }
        }
        /// <summary>
        /// Sorts the list in place, then recurses into each folder's children, so every level of
        /// the tree ends up ordered.
        /// </summary>
        private static void TrierArbre(List<ItemProjetBase> e, ItemProjetComparer n)
        {
            e.Sort(n);
            foreach (Dossier dossier in e.OfType<Dossier>())
            {
                TrierArbre(dossier.Liste, n);
            }
        }
        /// <summary>
        /// Works in two stages. Items locked by other users block the import with an OK-only
        /// message and a false result. Otherwise a summary of the updated or overwritten items
        /// needs OK/Cancel. With nothing to report it returns true without a prompt.
        /// </summary>
        private bool ConfirmerImport()
        {
            List<Tuple<string, string>> listeModif, listeModifDashboard, listeModifDiffusion;

            bool result = true;
            // Target correspondence tables whose name also appears in the imported tables are
            // listed as overwritten.
            var ListeTableCorrespondanceASupp = selectedProjet.ObjetBinded.TablesCorrespondance.Where(IsTableCorrespondanceImportee).ToList();

            // Each lock query also returns the holder's token, and its NomUtilisateur is named in
            // the message.
            var (isTCVerrouilled, tcJeton) = persistanceAdministrator.IsTablesCorrespondancesVerrouilled();
            var (isModelesPubliesVerrouilled, modelesPubliesJeton) = persistanceAdministrator.IsModelesPubliedVerrouilled();
            (listeModif, listeModifDashboard, listeModifDiffusion) = ExtensionOperations.GetElementsVerrouilles(persistanceAdministrator, modelesAModifier, dashboardsAModifier, diffusionsAModifier);
            if (isTCVerrouilled || isModelesPubliesVerrouilled || listeModif.Count > 0 || listeModifDashboard.Count > 0 || listeModifDiffusion.Count > 0)
            {
                var ListeMessageErreur = string.Empty;
                if (isTCVerrouilled)
                {
                    ListeMessageErreur += string.Format(MyTranslation.FW.Traduction.rs_TableCorrespondanceVerrouillePar0, tcJeton.NomUtilisateur);
                }
                if (isModelesPubliesVerrouilled)
                {
                    // A newline is added only between messages, so the text never starts with an
                    // empty line.
                    if (!string.IsNullOrEmpty(ListeMessageErreur))
                    {
                        ListeMessageErreur += Environment.NewLine;
                    }
                    ListeMessageErreur += string.Format(MyTranslation.FW.Traduction.rs_ModelesPubliesVerrouillesPar0, modelesPubliesJeton.NomUtilisateur);
                }
                foreach (var (nom, nomUi) in listeModif)
                {
                    if (!string.IsNullOrEmpty(ListeMessageErreur))
                    {
                        ListeMessageErreur += Environment.NewLine;
                    }
                    ListeMessageErreur += string.Format(MyTranslation.FW.Traduction.rs_Modele0VerrouillePar1, nom, nomUi);
                }
                foreach (var (nom, nomUi) in listeModifDashboard)
                {
                    if (!string.IsNullOrEmpty(ListeMessageErreur))
                    {
                        ListeMessageErreur += Environment.NewLine;
                    }
                    ListeMessageErreur += string.Format(MyTranslation.FW.Traduction.rs_Dashboard0UtilisePar1, nom, nomUi);
                }
                foreach (var (nom, nomUi) in listeModifDiffusion)
                {
                    if (!string.IsNullOrEmpty(ListeMessageErreur))
                    {
                        ListeMessageErreur += Environment.NewLine;
                    }
                    ListeMessageErreur += string.Format(MyTranslation.FW.Traduction.rs_Diffusion0UtilisePar1, nom, nomUi);
                }

                GalroVik.FW.Classe.Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_DesElementsSontVerouilledParAutreUtilisateurImportImpossible, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok, null, ListeMessageErreur, false, false, null, null, null, false);
                return false;
            }

            if (modelesAModifier.Count > 0 || dashboardsAModifier.Count > 0 || diffusionsAModifier.Count > 0 || ListeTableCorrespondanceASupp.Count > 0)
            {
                var ListeMessageWarning = string.Empty;
                if (modelesAModifier.Count > 0)
                {
                    // The heading says "updated" when at least one model name already exists in
                    // the project and "overwritten" otherwise; the same choice applies to
                    // dashboards and distributions below.
                    ListeMessageWarning += modelesAModifier.Any(it => selectedProjet.ObjetBinded.ListeModeles.EstPresent(it.Nom)) ? MyTranslation.FW.Traduction.rs_ListeDesModelesMisAJour : MyTranslation.FW.Traduction.rs_ListeDesModelesEcrased;
                    ListeMessageWarning += MyConstante.DEUX_POINTS + Environment.NewLine;
                    // Aggregate needs at least one element, which the Count check ensures. For A
                    // and B it yields A, then POINT_VIRGULE, a newline and B.
                    ListeMessageWarning += modelesAModifier.Select(it => it.NomComplet).Aggregate((accumule, element) => accumule + MyConstante.POINT_VIRGULE + Environment.NewLine + element) + Environment.NewLine + Environment.NewLine;
                }
                if (dashboardsAModifier.Count > 0)
                {
                    ListeMessageWarning += dashboardsAModifier.Any(it => selectedProjet.ObjetBinded.ProjetPage.Dashboards.EnumererDashboards().Any(y => y.NomComplet == it.NomComplet)) ? MyTranslation.FW.Traduction.rs_ListeDesDashboardsMisAJour : MyTranslation.FW.Traduction.rs_ListeDesDashboardsEcrased;
                    ListeMessageWarning += MyConstante.DEUX_POINTS + Environment.NewLine;
                    ListeMessageWarning += dashboardsAModifier.Select(it => it.NomComplet).Aggregate((accumule, element) => accumule + MyConstante.POINT_VIRGULE + Environment.NewLine + element) + Environment.NewLine + Environment.NewLine;
                }
                if (diffusionsAModifier.Count > 0)
                {
                    ListeMessageWarning += diffusionsAModifier.Any(it => selectedProjet.ObjetBinded.ProjetMessenger.Diffusions.EnumererDiffusion().Any(y => y.NomComplet == it.NomComplet)) ? MyTranslation.FW.Traduction.rs_ListeDesDiffusionsMisAJour : MyTranslation.FW.Traduction.rs_ListeDesDiffusionsEcrased;
                    ListeMessageWarning += MyConstante.DEUX_POINTS + Environment.NewLine;
                    ListeMessageWarning += diffusionsAModifier.Select(it => it.NomComplet).Aggregate((accumule, element) => accumule + MyConstante.POINT_VIRGULE + Environment.NewLine + element) + Environment.NewLine + Environment.NewLine;
                }
                if (ListeTableCorrespondanceASupp.Count > 0)
                {
                    ListeMessageWarning += MyTranslation.FW.Traduction.rs_ListeDesTablesCorrespondancesEcrased + MyConstante.DEUX_POINTS + Environment.NewLine;
                    ListeMessageWarning += string.Join(Environment.NewLine, ListeTableCorrespondanceASupp.Select(it => it.Nom)) + Environment.NewLine;
                }
                // Only OK confirms. Cancel or closing the dialog returns false.
                result = GalroVik.FW.Classe.Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_ElementsVontEtreMisAJourOuEcrased, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OkCancel, MyTranslation.FW.Traduction.rs_ConfirmationDImport, ListeMessageWarning.Trim(), false, false, null, null, null, false) == EnumDialogResult.Ok;
            }

            return result;
        }
        /// <summary>
        /// async void so it can be called without waiting. FermerVue runs on the UI dispatcher
        /// whichever thread calls this.
        /// </summary>
        private async void Fermer(bool estActif)
        {
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => FermerVue(estActif)));
        }
        /// <summary>
        /// Starts one pool task per element to unlock and finishes once every unlock call has
        /// returned. It needs the three lists set by LancerImport.
        /// </summary>
        private async Task DeverrouillerElementsAsync()
        {
            List<Task> Ltaches = new List<Task>();
            modelesAModifier.ForEach(it => Ltaches.Add(Task.Run(() => DeverrouillerModele(it))));
            dashboardsAModifier.ForEach(it => Ltaches.Add(Task.Run(() => DeverrouillerDashboard(it))));
            diffusionsAModifier.ForEach(it => Ltaches.Add(Task.Run(() => DeverrouillerDiffusion(it))));

            await Task.WhenAll(Ltaches);
        }
        public ObservableCollection<RegleBase> Regles => regles;
        public bool IsWorking
        {
            get { return isWorking; }
            // Each change makes all commands refresh CanExecute, which is how the OK button
            // follows PeutLancerImport.
            set
            {
                isWorking = value;
                OnPropertyChanged(NomProprieteIsWorking);
                GalroVik.RUI.Helper.CommandHelper.MettreAJourCanExecute();
            }
        }
        public string LibelleWorking
        {
            get { return libelleWorking; }
            set
            {
                libelleWorking = value;
                OnPropertyChanged(NomProprieteLibelleWorking);
            }
        }
        public ObservableCollection<ImportableItemProjetBaseVM> ListeSourcePourImport
        { 
            get => listeSourcePourImport;
            private set
            {
                listeSourcePourImport = value;
                OnPropertyChanged(NomProprieteListeSourcePourImport);
            }
        }
        /// <summary>
        /// Throws if read before ChargerExtension has assigned projetExtension.
        /// </summary>
        public string Description => projetExtension.Description;
        public ICommand OkCommand => okCommand ??= new DelegateCommand(this.LancerImport, this.PeutLancerImport);
        /// <summary>
        /// OK is enabled only when every conflict rule passes and no loading or import is running.
        /// </summary>
        private bool PeutLancerImport() => Regles.All(it => it.IsOK) && !IsWorking;
        /// <summary>
        /// async void command handler. It can stop at the lock warning or the confirmation, and in
        /// both cases the dialog stays open and the busy state is reset. Once confirmed, the dialog
        /// closes whether the import succeeded or failed.
        /// </summary>
        private async void LancerImport()
        {
            IsWorking = true;
            LibelleWorking = MyTranslation.FW.Traduction.rs_ImportEnCours;

            GalroVik.RUI.Helper.WindowHelper.SetCursorWait();

            var itemLockedForOther = selectedProjet.GetItemsVerrouillesPourAutres();

            // Cancel is offered only when other users hold locks; without locks the import goes
            // ahead without this question.
            if(!MyCore.FW.Helper.StringHelper.IsStringNullOrEmpty(itemLockedForOther) 
                && GalroVik.FW.Classe.Prompt.ShowMessage(
                MyTranslation.FW.Traduction.rs_ConfirmezVousLeLancementDeLImport +
                Environment.NewLine + Environment.NewLine + MyTranslation.FW.Traduction.rs_ModificationsUtilisateursSerontPerdues,
                EnumCustomDialogIcons.Question, EnumBoutonsDialog.OkCancel, 
                MyTranslation.FW.Traduction.rs_Confirmation, itemLockedForOther, true, false, null, null, null, false) == EnumDialogResult.Cancel)
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                IsWorking = false;
                LibelleWorking = string.Empty;
                return;
            }

            (modelesAModifier, dashboardsAModifier, diffusionsAModifier) = ExtensionOperations.GetElementsAMettreAJour(projetExtension, selectedProjet.ObjetBinded);

            if (this.ConfirmerImport())
            {

                // The three lock flags on the target are cleared, then each element to modify is
                // unlocked, before any data is written.
                verrouillageProjet.SetTablesCorrespondanceVerrouillageForOther(false);
                verrouillageProjet.SetGestionETLVerrouillageForOther(false);
                verrouillageProjet.SetPublicationModificationEtVerrouillage(false);
                await System.Threading.Tasks.Task.Run(() => this.DeverrouillerElementsAsync());

                var retour = await System.Threading.Tasks.Task.Run(() => this.ImporterExtension());
                // A failed import skips saving and only shows the error.
                if (!retour.IsOperationReussie)
                {
                    GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
                }
                else
                {
                    // Saving runs on a pool thread. Each failure is shown on its own, and the
                    // success message appears only when none failed.
                    var retourSaves = await System.Threading.Tasks.Task.Run(() => this.EnregistrerProjet());
                    foreach (var retourSave in retourSaves)
                    {
                        GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retourSave, string.Empty);
                    }

                    if (retourSaves.All(it => it.IsOperationReussie))
                    {
                        GalroVik.FW.Classe.Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_ImportSuccess);
                    }
                }

                this.Fermer(true);
            }

            GalroVik.RUI.Helper.WindowHelper.SetCursorNull();

            IsWorking = false;
            LibelleWorking = string.Empty;
        }
        public ICommand AnnulerCommand => annulerCommand ??= new DelegateCommand(this.Annuler);
        /// <summary>
        /// Resets the configuration manager's loading state and cursor through OnFermer before
        /// closing without activation.
        /// </summary>
        private void Annuler()
        {
            OnFermer();
            this.Fermer(false);
        }
        public override void OnFermer()
        {
            selectedProjet.GetManagerConfiguration().IsChargementEnCours = false;
            selectedProjet.GetManagerConfiguration().LibelleChargementEnCours = string.Empty;
            GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
        }
        private Task<Task> ChargerEtVerifierExtension()
        {
            // Neither continuation filters on outcome, so VerifierChargement and
            // AfficherRetourChargement run even if ChargerExtension faulted. Its errors are then
            // caught in AfficherRetourChargement.
            return ChargerExtension().ContinueWith(this.VerifierChargement).ContinueWith(this.AfficherRetourChargement);
        }
        private async Task AfficherRetourChargement(Task<RetourAvecErreurEtWarning> e)
        {
            MyException.FW.Classe.RetourAvecErreurEtWarning retourChargement;
            try
            {
                // Awaiting the check task rethrows any exception raised while loading or checking.
                // The exception is logged and turned into an error result.
                retourChargement = await e;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                retourChargement = new RetourAvecErreurEtWarning(new RetourAvecErreur(ex, true));
            }
            // Errors and warnings are both shown and both close the dialog; only Succes keeps it
            // open.
            if (retourChargement.Resultat != MyException.FW.Classe.EnumRetour.Succes)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreurEtWarning(retourChargement);
                this.Fermer(false);
            }
        }       
        /// <summary>
        /// Each unlock helper is called once per element from DeverrouillerElementsAsync and again
        /// from EnregistrerProjet.
        /// </summary>
        private void DeverrouillerModele(Modele e)
        {
            persistanceAdministrator.DeverrouillerItemAsync(e);
        }
        private void DeverrouillerDashboard(Dashboard e)
        { 
            persistanceAdministrator.DeverrouillerDashboardAsync(e.Identifiant);
        }
        private void DeverrouillerDiffusion(DiffusionLocal e)
        {          
            persistanceAdministrator.DeverrouillerDiffusionAsync(e.Identifiant);
        }       
        private ImportableItemProjetBaseVM GetItemVM(ItemProjetBase e)
        {
            // The factory chooses the view-model type from the item's kind, and the type decides
            // the connection, licence and condition checks above.
            return ImportableItemProjetBaseVM.CreateItemVM(selectedProjet.ObjetBinded, e);
        }
        /// <summary>
        /// Each importable item contributes its conflict rule. Verifier then evaluates them all,
        /// which decides whether PeutLancerImport allows OK.
        /// </summary>
        private void AjouterRegles()
        { 
            foreach (var importVM in ListeSourcePourImport)
            {
                this.Regles.Add(importVM.RegleConflitImport);
            }

            RegleHelper.Verifier(this.Regles);
        }
        private bool IsTableCorrespondanceImportee(TableCorrespondance e)
        {
            // Target tables are matched to imported tables by name only.
            return listeTablesCorrespondance.GetByNomOrDefault(e.Nom) != null;
        }

        /// <summary>
        /// One lock mismatch between a target item and its imported counterpart. TypeElement is a
        /// translated label used as the grouping key in the message.
        /// </summary>
        private sealed class ConflitItem
        {
            private readonly bool isVerrouille;
            private readonly string typeElement;
            private readonly string nomElement;

            public ConflitItem(bool isVerrouille, string typeElement, string nomElement)
            {
                this.isVerrouille = isVerrouille;
                this.typeElement = typeElement;
                this.nomElement = nomElement;
            }

            public bool IsVerrouille => isVerrouille;
            public string TypeElement => typeElement;
            public string GetNomElement() => nomElement;
        }
    }

}
