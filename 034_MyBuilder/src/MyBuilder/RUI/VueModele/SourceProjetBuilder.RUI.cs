using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Variable;

using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Outil;
using GalroVik.RUI.Vue;

using MyIdentity.BI;
using MyIdentity.BI.MyConstantes;
using MyIdentity.BI.MyEditeur;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Constantes;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.MyEnum.Variables;
using MyKernel.BI.Classe;
using MyKernel.BI.Manager;
using MyKernel.BI.MyConstantes;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Manager.AutorisationLicence.Client;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.MyConstantes;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyTranslation.FW;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using GalroVik.RUI.MyClasse;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// SourceProjetBuilderVM : VueModele de la source de projet montrée dans l'IHM
    /// /!\ c'est IMPORTANT que cette classe possède IsCallBackCanal=false!!! Sinon, toutes les premières syncho à l'ouverture du Report prennent une plombe car on utilise la même instance (et donc le même SyncRoot) que la classe SourceProjetBuilder de .net
    /// </summary>
    [System.ServiceModel.CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class SourceProjetBuilderVM : SourceProjetClientVM, IVueModeleBase<SourceProjetBuilder>, IAuthentificationPersistanceMySystemCallback
     {
        private readonly SourceProjetBuilder _sourceProjet;
        private readonly ObservableCollection<DossierPubliedVM> _dossiers;
        private bool _reconnectionEnCours;
        private bool isdeconnectionEnCours;

        #region IVueModele

        /// <summary>
        /// contructeur
        /// </summary>
        /// <param name="sourceProjet">BO</param>
        /// <param name="managerConfiguration">VM du ManagerConfiguration</param>
        /// <param name="selecteur">sélecteur des sources de projet</param>
        internal SourceProjetBuilderVM(SourceProjetBuilder sourceProjet, ManagerConfigurationBuilderPageVM managerConfiguration, SelecteurUnique<ISelectableProjetSourceVM> selecteur)
            : base(sourceProjet, managerConfiguration, selecteur)
        {
            _sourceProjet = sourceProjet;
            _dossiers = new ObservableCollection<DossierPubliedVM>();
        }

        /// <summary>
        /// Récupération du BO
        /// </summary>
        public override SourceProjetBuilder ObjetBinded
        {
            get { return _sourceProjet; }
        }

        /// <summary>
        /// Récupération des enfants
        /// </summary>
        public ObservableCollection<DossierPubliedVM> Dossiers
        {
            get { return _dossiers; }
        }


        #endregion

        #region IAuthentificationPersistanceMySystemCallback

        /// <summary>
        /// Reentrancy guard: while a reconnection prompt is already open, further OnFaulted
        /// callbacks return at once, so only one dialog and one loading banner are active. The flag
        /// and the banner are always reset in the finally block, whatever the user chose.
        /// </summary>
        public void OnFaulted()
        {
            if (_reconnectionEnCours)
            {
                //Tentative de reconnexion en cours
                return;
            }
            try
            {
                _reconnectionEnCours = true;
                ManagerConfigurationVM.IsChargementEnCours = true;
                ManagerConfigurationVM.LibelleChargementEnCours = Traduction.rs_ReconnexionEnCours;

                // The loop repeats only through the continue below: a failed reconnection asks the
                // user again. Answering No, or reaching the code after the if, sets the flag to
                // false and leaves after sending the user home.
                bool isReconnection = true;
                do
                {
                    //Récupération du résultat de la question 'voulez-vous vous reconnecter?'
                    EnumDialogResult choix = Prompt.ShowMessage(String.Format(Traduction.rs_LeConnexionAvecLeServeurXaEtePerdu, ObjetBinded.Configuration.Serveur), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo, Traduction.rs_Reconnexion, null, false, false, null, Traduction.rs_Reconnecter, Traduction.rs_Quitter);
                    // On Yes, a failed silent authentication goes back to the prompt, and a
                    // successful one returns at once without disconnecting.
                    if (choix == EnumDialogResult.Yes)
                    {

                        //Nous venons juste de passer en service dégradé, on ne peut pas intéragir avec le projet
                        if (!GetReconnectionPersistanceMySystem().IsOperationReussie)
                            continue;

                        //on sort ! Le switch vers le mode dégradé ou le lancement de l'authentificationcommunautaire pour vérifier que l'on peut continuer à travailler sur les opérations collaboratives se fera dans la méthode parente
                        return;

                    }
                    //On arrive ici dans deux cas : 
                    //1e : Si l'utilisateur a répondu avec non, c'est qu'il ne souhaite pas travailler avec le builder, ça dégage vers l'écran d'accueil
                    //2e : si l'utilisateur a essayé de se reconnecter, mais on a reçu le callback OnFaulted, il faut tout de même rediriger vers l'écran d'accueil
                    isReconnection = false;
                    // Passing true also resets a displayed multi report or sub report before the
                    // home screen is shown.
                    DeconnecterEtRetournerAccueil(true);
                } while (isReconnection);
            }

            finally
            {
                _reconnectionEnCours = false;
                ManagerConfigurationVM.IsChargementEnCours = false;
                ManagerConfigurationVM.LibelleChargementEnCours = string.Empty;
            }
        }

        /// <summary>
        /// tente de se reconnecter avec le projet
        /// </summary>
        private IRetourAvecErreur GetReconnectionPersistanceMySystem()
        {
            // The current source is disconnected first (false means disconnect, not go home), so
            // the silent authentication below starts from a closed connection.
            DeconnexionUtilisateurMySystem(false);

            // This instance registers itself as the callback for the new session through
            // GetIAuthentificationServiceCallbackV2, so later server notifications reach this view
            // model again.
            RetourAuthentification retour = ProcessusAuthentification.ProcederAuthentificationSilencieux(ObjetBinded, ManagerConfigurationVM.ManagerConfigurationProjet, true, GetIAuthentificationServiceCallbackV2, false, null, string.Empty);

            // After reconnection, the model of the displayed report is marked as not loaded and,
            // if its window is open, its fields, filters and rules are refreshed.
            if (GetBuilderVM(out var managerConfigurationBuilderVM))
            {
                IsDependentModelWindowOpened(managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.SelectedModelePubliedVM.ObjetBinded);
            }

            // Success means any result other than Erreur, so a cancelled authentication that is
            // not an error still counts as succeeded here.
            return new RetourAvecErreur(retour.Resultat != EnumRetour.Erreur, retour.IsAnnuled, retour.Message, retour.Detail);
        }

        /// <summary>
        /// Déconnecte la source ou planifie le retour à l'écran d'accueil
        /// </summary>
        /// <param name="connecter">true : retour à l'écran d'accueil, false : déconnexion de la source</param>
        private void DeconnexionUtilisateurMySystem(bool connecter)
        {
            try
            {
                //deconnecter et sortir
                if (!connecter)
                {
                    ObjetBinded.Deconnecter(false);
                    return;
                }

                // Going home is queued at ContextIdle rather than run now, so it happens after
                // pending UI work and outside the server callback.
                MyAppDispatcherHelper.BeginInvoquer(ReinitialisationAffichageVueAccueilDemanderIndentification, DispatcherPriority.ContextIdle);
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                GalroVik.FW.Classe.Prompt.ShowException(ex);
            }
        }

        /// <summary>
        /// Récupération du VM du builder lorsqu'un report est affiché
        /// </summary>
        /// <returns>true si un report est affiché hors des vues accueil et sources</returns>
        private bool GetBuilderVM(out ManagerConfigurationBuilderVM managerConfigurationBuilderVM)
        {
            // True only when the manager is a builder manager, a report view model exists, and the
            // builder is showing neither the home view nor the sources view.
            if (ManagerConfigurationVM is ManagerConfigurationBuilderVM builderVM
                && builderVM.BuilderBaseDC?.ReportVM != null
                && !builderVM.BuilderBaseDC.ReportVM.EtatVisualisationBuilder.IsIn(EnumEtatVisualisationBuilder.VueAccueil, EnumEtatVisualisationBuilder.VueSources))
            {
                managerConfigurationBuilderVM = builderVM;
                return true;
            }
            managerConfigurationBuilderVM = null;
            return false;
        }
        #endregion IAuthentificationPersistanceMySystemCallback

        #region IPersistanceMySystemServiceContractCallBack

        /// <summary>
        /// un Modèle a été publié ou dépublié
        /// </summary>
        /// <param name="groupeDossiers">la liste des dossiers et Modèles publiés mis à jour</param>
        /// <param name="jetonModificateur">Acteur à l'origine du changement</param>
        public void CallBack_ModificationModeleManagement(GroupePersistantBinaire groupeDossiers, Jeton jetonModificateur)
        {
            if (GetBuilderVM(out var managerConfigurationBuilderVM))
            {
                // The keep-report popup is disabled while the server update is applied, and
                // enabled again at the end of the method.
                managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.IsGarderReportPopupDisabled = true;

                var modelesDepublies = UpdateEtatModeleDepuisServeurMySystem(managerConfigurationBuilderVM, groupeDossiers);
                if (modelesDepublies.Count != 0)
                {
                    var phraseModifie = String.Format(Traduction.rs_ProjetXVientEtreModified, jetonModificateur.NomProjet);
                    // Distinct removes repeats, because a sub report and its multi report can list
                    // the same model name twice.
                    var phraseDepubliers = String.Format(Traduction.rs_ModelesSupprimes, String.Join(", ", modelesDepublies.Distinct().ToList()));

                    Prompt.ShowInformation(phraseModifie + Environment.NewLine + phraseDepubliers + Environment.NewLine + Traduction.rs_VousAllezEtreDeconnectedRedirigedVersEcranAccueil);

                    //on déconnecte et on envoie l'utilisateur à l'écran d'acceuil
                    DeconnecterEtRetournerAccueil(true);
                }

                // This line is skipped if anything above throws, leaving the popup disabled.
                managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.IsGarderReportPopupDisabled = false;
            }
        }

        /// <summary>
        /// Permet de créer une liste avec les mêmes informations que le DossierPuliedDC
        /// </summary>
        /// <param name="groupeDossiers"></param>
        /// <returns></returns>
        private List<DossierPublied> GetListeDossierdepuisGroupeDossier(GroupePersistantList groupeDossiers)
        {
            List<DossierPublied> dossiersPublieds = new List<DossierPublied>();
            // Only dictionary groups are read; other entries in the list are ignored.
            foreach (GroupePersistantDico groupeDossier in groupeDossiers.OfType<GroupePersistantDico>())
            {
                DossierPublied dossier = new DossierPublied(ObjetBinded.GetProjet(), String.Empty);
                dossier.Charger(groupeDossier, EnumEnregistrerArgs.All, false);

                // Folders are merged by name ignoring case: a second "Ventes" after "VENTES" adds
                // its models to the first folder instead of creating a new one.
                if (dossiersPublieds.All(v => !v.Nom.Equals(dossier.Nom, StringComparison.OrdinalIgnoreCase)))
                    dossiersPublieds.Add(dossier);
                else
                    dossiersPublieds.First(v => v.Nom.Equals(dossier.Nom, StringComparison.OrdinalIgnoreCase)).Modeles.AddRange(dossier.Modeles);
            }

            return dossiersPublieds;
        }

        /// <summary>
        /// Permet de traiter les modèles dépubliés en fonction de leur utilisation dans les différents reports
        /// </summary>
        /// <param name="managerConfigurationBuilderVM"></param>
        /// <param name="groupeDossiers"></param>
        private List<string> UpdateEtatModeleDepuisServeurMySystem(ManagerConfigurationBuilderVM managerConfigurationBuilderVM, GroupePersistantBinaire groupeDossiers)
        {
            List<string> modelesDepublies = new List<string>();

            // The flat list of published folders is built once and shared by the check and the
            // cleanup below.
            List<DossierPublied> dossiersPublieds = GetListeDossierdepuisGroupeDossier(groupeDossiers.ToGroupePersistantList());

            // A multi report checks itself and all its sub reports; a sub report checks its parent
            // multi report; a plain report checks only its selected model.
            if (managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.ObjetBinded.IsMultiReport)
            {
                //On a sélectionné le Multireport, on doit donc parcourir toute la liste de sousReports et vérifier chaque report et sous report
                modelesDepublies.AddRange(VerifierModeles(managerConfigurationBuilderVM.BuilderBaseDC.ReportVM, managerConfigurationBuilderVM, dossiersPublieds));
            }
            else if (managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.ObjetBinded.IsSousReport)
            {
                //On a sélectionné un sousReport, on doit donc parcourir : le multirport parent et le sousReport
                modelesDepublies.AddRange(VerifierModeles(managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.MultiReportDC.ReportFinalVM, managerConfigurationBuilderVM, dossiersPublieds));
            }
            else
            {
                //S'il s'agit d'un report normal
                DossierPublied dossierActuel = dossiersPublieds.FirstOrDefault(d => string.Equals(d.Nom, managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.SelectedModelePubliedVM.ObjetBinded.Parent?.Nom, StringComparison.OrdinalIgnoreCase));

                // The model counts as withdrawn when its parent folder is gone or no longer lists
                // the model's identifier; it is reported by its full name.
                if (dossierActuel == null || !dossierActuel.Modeles.Any(m => m.Identifiant.Equals(managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.SelectedModelePubliedVM.ObjetBinded.Identifiant)))
                    modelesDepublies.Add(managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.SelectedModelePubliedVM.ObjetBinded.NomComplet);
            }


            // Cleanup always runs, even when no withdrawn model was found, so the folder tree
            // follows the server state.
            NettoyerModelesDepublies(managerConfigurationBuilderVM, dossiersPublieds);

            return modelesDepublies;
        }

        /// <summary>
        /// Permet de vérifier que les informations du report sélectionné sont toujours d'actualités après la mise à jour des dossiers, modèles
        /// </summary>
        /// <param name="reportActuel"></param>
        /// <param name="managerConfigurationBuilderVM"></param>
        /// <param name="dossiersPublieds"></param>
        /// <returns></returns>
        private List<string> VerifierModeles(ReportVM reportActuel, ManagerConfigurationBuilderVM managerConfigurationBuilderVM, List<DossierPublied> dossiersPublieds)
        {
            List<string> modelesDepublies = new List<string>();

            // The list holds the multi report itself and each sub report; only the sub reports
            // carry a model to check.
            foreach (ReportExecutableBase report in reportActuel.ObjetBinded.GetReportEtSousReports())
            {
                if (report.IsMultiReport)
                {
                    //on ne traite jamais les MultiReports seuls
                    continue;
                }
                DossierPublied dossierActuel = dossiersPublieds.FirstOrDefault(d => string.Equals(d.Nom, report.DossierPublied?.Nom, StringComparison.OrdinalIgnoreCase));

                if (dossierActuel == null || !dossierActuel.Modeles.Any(m => m.Identifiant.Equals((report.Modele as ItemProjetBase)?.Identifiant)))
                {
                    modelesDepublies.Add(report.Modele.GetModelFullName());
                }
            }

            return modelesDepublies;
        }


        /// <summary>
        /// Permet de nettoyer les dossier et modèles publié en fonction de la liste récuperée suite au callback de changement de dossier et modele
        /// </summary>
        /// <param name="managerConfigurationBuilderVM"></param>
        /// <param name="dossiersActuels"></param>
        public void NettoyerModelesDepublies(ManagerConfigurationBuilderVM managerConfigurationBuilderVM, List<DossierPublied> dossiersActuels)
        {
            // Runs synchronously on the UI thread at Send priority, so the folder collections are
            // changed before the caller goes on.
            MyAppDispatcherHelper.Invoquer(() => AppliquerNettoyageModelesDepublies(managerConfigurationBuilderVM, dossiersActuels), DispatcherPriority.Send);
        }

        /// <summary>
        /// Déconnecte l'utilisateur et retourne à l'écran d'accueil si un report est affiché
        /// </summary>
        /// <param name="isReinitialiserMultiReport">true : réinitialise aussi le multi report ou sous report affiché</param>
        private void DeconnecterEtRetournerAccueil(bool isReinitialiserMultiReport)
        {
            ManagerConfigurationBuilderVM managerConfigurationBuilderVM = ManagerConfigurationVM as ManagerConfigurationBuilderVM;
            // Nothing happens when no builder report is loaded, so callers may call this in any
            // state.
            if (managerConfigurationBuilderVM == null || managerConfigurationBuilderVM.BuilderBaseDC?.ReportVM == null)
            {
                return;
            }

            // While this flag is set, CallBack_EnregistrerItem returns at once and ignores reloads
            // during the teardown.
            isdeconnectionEnCours = true;
            ObjetBinded.DeconnecterUtilisateurMySystem();

            if (managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.EtatVisualisationBuilder != EnumEtatVisualisationBuilder.VueAccueil)
            {
                // Both UI steps use Invoquer at Send priority, so the home view is shown before
                // the multi report is reset, and both finish before the flag is cleared.
                MyAppDispatcherHelper.Invoquer(() => AfficherVueAccueil(managerConfigurationBuilderVM), DispatcherPriority.Send);

                // The multi report check is read after the home view is shown, so it sees the
                // state left by AfiicherVueAccueil's run.
                if (isReinitialiserMultiReport && managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.IsMultiReportOuSousReport)
                {
                    MyAppDispatcherHelper.Invoquer(() => ReinitialiserMultiReport(managerConfigurationBuilderVM), DispatcherPriority.Send);
                }
            }

            isdeconnectionEnCours = false;
        }

        #region variables

        public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur)
        {
        }

        public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur)
        {
        }

        public void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur)
        {
        }


        #endregion

        #region Modèle publié
        public void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur)
        {
        }


        public void CallBack_DeverrouillerModelesPublied()
        {
        }
        #endregion

        #region tables de correspondances
        /// <summary>
        /// renomme une tableCorrrespondance
        /// </summary>
        /// <param name="ancienNom">ancien nom de la TableCorrespondance</param>
        /// <param name="nouveauNom">nouveau nom de la TableCorrespondance</param>
        public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom)
        {
            // A rename for a table this client does not hold is ignored.
            TableCorrespondance tablCorrespondance = ObjetBinded.PersistanceProjet.Projet.TablesCorrespondance.GetByNomOrDefault(ancienNom);

            if (tablCorrespondance != null) tablCorrespondance.Nom = nouveauNom;
        }

        /// <summary>
        /// supprime une TableCorrespondance
        /// </summary>
        /// <param name="nomTableCorresp"></param>
        public void CallBack_SupprimerTableCorrespondance(string nomTableCorresp)
        {
            TableCorrespondance tableCorrespondance = ObjetBinded.PersistanceProjet.Projet.TablesCorrespondance.GetByNomOrDefault(nomTableCorresp);

            ObjetBinded.PersistanceProjet.Projet.TablesCorrespondance.Remove(tableCorrespondance);
        }

        /// <summary>
        /// Ajout d'une Table de correspondance
        /// </summary>
        /// <param name="tableNom">Nom de la table</param>
        /// <param name="groupe">Groupe persistant binaire associé a la table</param>
        public void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe)
        {
            TableCorrespondance tableCorrespondance = new TableCorrespondance(tableNom);
            tableCorrespondance.Charger(groupe, EnumEnregistrerArgs.All, false);

            ObjetBinded.PersistanceProjet.Projet.TablesCorrespondance.Add(tableCorrespondance);


        }

        /// <summary>
        ///     Enregistrement d'une table de correspondance
        /// </summary>
        /// <param name="tableNom">Nom de la table de correspondance</param>
        /// <param name="groupe">Groupe persistant binaire associé a la table</param>
        public void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe)
        {
            TableCorrespondance tableCorrespondance = ObjetBinded.PersistanceProjet.Projet.TablesCorrespondance.GetByNomOrDefault(tableNom);

            if (tableCorrespondance != null)
            {
                // The table is marked as not loaded before Charger, so the loader reads the new
                // content instead of keeping the current one.
                tableCorrespondance.IsCharged = false;
                tableCorrespondance.Charger(groupe, EnumEnregistrerArgs.All, false);
            }
        }

        public void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur)
        {

        }

        public void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur)
        {
        }

        #endregion table de corrrespondance

        #region Extraction Transformation et Chargement

        /// <summary>
        /// un utilisateur a déverrouillé l'ETL
        /// </summary>
        /// <param name="jetonModificateur">verrou</param>
        public void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur)
        {
        }

        /// <summary>
        /// Un utilisateur a vérouillé l'ETL
        /// </summary>
        /// <param name="jetonModificateur">verrou</param>
        public void CallBack_VerrouillerGestionETL(Jeton jetonModificateur)
        {
        }

        #endregion Extraction Transformation et Chargement

        #region item projet: Dossier, Modeles

        private bool IsDependentModelWindowOpened(Modele modele)
        {
            // The model is always marked as not loaded, even when no report window uses it, so its
            // next read comes from the server state.
            modele.IsCharged = false;
            ManagerConfigurationBuilderVM managerConfigurationBuilderVM = ManagerConfigurationVM as ManagerConfigurationBuilderVM;
            if (managerConfigurationBuilderVM?.BuilderBaseDC == null)
                return false;

            // With a multi report, every sub report is tried until one uses the model; the single
            // report is then not checked.
            if (managerConfigurationBuilderVM.BuilderBaseDC.MultiReport != null)
                return managerConfigurationBuilderVM.BuilderBaseDC.MultiReport.SousReports.Any(sousreport => IsDependentModelWindowOpened(sousreport, modele.Identifiant));

            if (managerConfigurationBuilderVM.BuilderBaseDC.ReportVM != null)
                return IsDependentModelWindowOpened(managerConfigurationBuilderVM.BuilderBaseDC.ReportVM, modele.Identifiant);

            return false;
        }

        private static bool IsDependentModelWindowOpened(ReportVM report, string modelId)
        {
            ModelePubliedVM modelePubliedVM = report.SelectedModelePubliedVM;
            if (modelePubliedVM == null)
            {
                return false;
            }

            // Identifiers are compared ignoring case.
            if (!string.Equals(modelePubliedVM.ObjetBinded.Identifiant, modelId, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The model's complement is also marked as not loaded, so both are read again before
            // the fields are rebuilt.
            report.ObjetBinded.Source.GetComplementModele(modelePubliedVM.ObjetBinded).IsCharged = false;

            // When the selection is no longer valid, no field, filter or rule is refreshed and
            // false is returned.
            if (!report.IsSelectionModeleValide(modelePubliedVM))
            {
                return false;
            }


            // Fields are first unselected, then each is told its variable changed, so the rebuilt
            // field list starts from an empty selection.
            report.GetChampsReport(true, true, false).ForEach(champ => champ.IsSelected = false);
            report.GetChampsReport(true, true, false).ForEach(champ => champ.ChangedVariable());

            // Filters are checked after the fields change, because they can point at fields that
            // no longer exist.
            report.FiltreHavingBuilder.UpdateListesFiltresEtVerifier();
            report.FiltreWhereBuilder.UpdateListesFiltresEtVerifier();
            report.SelectedDossierPublied.ModelesAutorised.ForEach(list => list.Rafraichir());

            report.Regles.Verifier();
            return true;
        }
        /// <summary>
        /// Modification du nom de l'item projet
        /// </summary>
        /// <param name="idItem">idtentifiant unique de l'item dont le nom à changé </param>
        /// <param name="nom">le nouveau nom de l'item projet</param>
        public void CallBack_RenommerItem(string idItem, string nom)
        {
            ItemProjetBase itemProjet = IdentifiableHelper.GetByIdentifiant(
                ObjetBinded.PersistanceProjet.Projet.EnumererArbreItemProjet(), idItem);

            if (itemProjet != null)
            {
                itemProjet.Nom = nom;

                // Only source models need their published view model told, since their displayed
                // name comes from the published list.
                if (itemProjet.ItemProjetType == EnumItemProjetType.ModeleSource)
                {
                    foreach (DossierPubliedVM dossier in Dossiers)
                    {
                        // The lookup passes the identifier to a by-name search, so it only finds a
                        // model whose name equals that identifier.
                        ModelePubliedVM model = dossier.ModelesAutorised.GetByNomOrDefault(idItem);
                        model?.NotifyNomChanged();
                    }
                }
            }
        }
        #endregion

        #region autre

        /// <summary>
        /// Lors de la déconnection d'idenitfy
        /// </summary>
        public void CallBack_DemanderUtilisateurDeconnecter()
        {
            Prompt.ShowInformation(String.Format(Traduction.rs_EnregistrerEtFermer, Editeur.GetNomProduit(EnumProduit.Identity, true, EnumGamme.Professionnel)));

        }

        /// <summary>
        /// Appelée pour récupérer MyIdentity le statut de connexion des modèles WPF à MySystem
        /// </summary>
        /// <returns></returns>
        public bool CallBack_IsUtilisateurVivant()
        {
            // Always answers true: while this object receives callbacks, the client counts as
            // alive.
            return true;
        }
        #endregion Autre

        #region IPersistanceServiceContractCallBack

        #region diffusions

        public void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur)
        {
        }

        public void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur)
        {
        }

        public void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
        }

        public void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
        }

        public void CallBack_RenommerDiffusion(string idDiffusion, string nom)
        {
        }

        #endregion


        #region programmations
        public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur)
        {
        }

        public void CallBack_SupprimerProgrammation(string identifiant)
        {
        }
        #endregion

        public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton)
        {
        }

        public void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton)
        {
        }

        public void CallBack_EnregistrerTokensOAuth()
        {
        }

        public void CallBack_EnregistrerProprietesCenter(string cheminCenter)
        {
        }

        /// <summary>
        /// Méthode appelée lors de l'enregistrement des propriétés d'identifiant de connexion du projet.
        /// </summary>
        /// <param name="groupe">le groupe contenant les propriétés à mettre à jour</param>
        public void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe)
        {

        }

        public void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton)
        {
        }

        public void CallBack_DeverrouillerEmailSiErreurMessenger()
        {
        }

        public void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe)
        {
        }

        #region Dashboard
        public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
        }
        public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
        }
        #endregion 
        #endregion IPersistanceServiceContractCallBack

        #region IServiceContractCallBack

        /// <summary>
        /// projet modifié ailleurs
        /// </summary>
        /// <param name="nomProjet">nom du projet modifié</param>
        /// <param name="origineModification">origine de la modification</param>
        /// <param name="jetonModificateur">jeton représentant l'acteur de la modification</param>
        public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur)
        {
            // Notifications about other projects are ignored; names are compared as exact strings.
            if (nomProjet != _sourceProjet.Nom)
                return;

            //On informe l'utilisateur des conséquences de la modification du projet
            //Selon l'origine de la modification, on déconnecte et on redirige vers l'écran d'accueil
            Prompt.ShowInformation(EnumProjetOrigineModificationExtensions.ToMessageProjetModifiedConsequence(origineModification, EnumProduit.Builder, jetonModificateur));

            // Only these three origins disconnect the user; for every other origin the message is
            // shown and the session goes on. False keeps the multi report as it is.
            switch (origineModification)
            {
                case EnumProjetOrigineModification.ModeleManagement:
                case EnumProjetOrigineModification.Systeme:
                case EnumProjetOrigineModification.ImportationEnvironnement:
                    DeconnecterEtRetournerAccueil(false);
                    break;
            }
        }


        public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton)
        {
        }

        /// <summary>
        /// appelée pour vérifier qu'on est bien connecté
        /// </summary>
        public void CallBack_IsAlive()
        {
        }

        /// <summary>
        /// Deconnecter l'utilisateur du projet
        /// </summary>
        public void CallBack_DeconnecterUtilisateur()
        {
            // True means go home through the dispatcher, not just close the source.
            DeconnexionUtilisateurMySystem(true);
        }
        #endregion

        #region ISourceProjetClient
        /// <summary>
        /// rechargement de la source en la déchargeant
        /// </summary>
        public override void RechargerSource()
        {
            base.RechargerSource();
            // The selection is saved before reloading and set again after, because loading the
            // source can change it.
            var isSelected = IsSelected;
            ((ManagerConfigurationBuilderVM)ManagerConfigurationVM).ChargerSource2(ObjetBinded, false);
            IsSelected = isSelected;
        }
        #endregion
        #endregion IVueModele
        private IAuthentificationPersistanceMySystemCallback GetIAuthentificationServiceCallbackV2(SourceProjetClient sourceProjet, Projet projet)
        {
            return this;
        }

        public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement)
        {
            if (isdeconnectionEnCours)
            {
                return;
            }
            // Only models are looked up; an item that is not a model, or is unknown, is ignored.
            var modele = _sourceProjet.PersistanceProjet.Projet.EnumererArbreModele().GetByIdentifiant(idItem);
            if (modele == null)
            {
                return;
            }

            // Caches are emptied and a banner is shown only when an open report window depends on
            // the saved model.
            if (IsDependentModelWindowOpened(modele))
            {
                MemoryCacheHelperBase.Vider();
                if (contexteEnregistrement == EnumContexteEnregistrement.ModifierApercu)
                {
                    if ((ManagerConfigurationVM as ManagerConfigurationBuilderVM) is not ManagerConfigurationBuilderVM builderVM)
                    {
                        return;
                    }

                    // The banner message stays for 20, the same value as the ETL message below.
                    builderVM.BandeauOscillant.AjouterElement(string.Format(Traduction.rs_LeModeleXEteRechargCarVientEtreModifieY, modele.Nom, jetonModificateur.NomUtilisateur),
                        20);
                }
                else if (contexteEnregistrement == EnumContexteEnregistrement.EnregistrerEtl)
                {
                    var builderVM = (ManagerConfigurationVM as ManagerConfigurationBuilderPageVM);
                    if (builderVM == null || builderVM.BuilderBaseDC == null)
                    {
                        return;
                    }

                    (ManagerConfigurationVM as ManagerConfigurationBuilderVM)?.BandeauOscillant.AjouterElement(string.Format(Traduction.rs_RechargementETLDesc,
                        modele.Nom), 20);
                }
            }
        }

        /// <summary>
        /// Ferme les fenêtres secondaires, retourne à l'écran d'accueil et informe l'utilisateur de la déconnexion
        /// </summary>
        private void ReinitialisationAffichageVueAccueilDemanderIndentification()
        {
            // Secondary windows close before the home view, so none stays bound to the
            // disconnected project.
            WindowManager.FermerFenetresSecondaires();
            DeconnecterEtRetournerAccueil(true);
            Prompt.ShowInformation(String.Format(Traduction.rs_DeconnecteDe, Editeur.GetNomProduit(EnumProduit.Builder, true, EnumGamme.Professionnel)));
        }
    }
}
