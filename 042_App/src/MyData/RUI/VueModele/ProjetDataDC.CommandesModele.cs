/*
 * Holds the project view model's commands that act on the selected project item: import, model
 * properties, the mapping/documentation toggle, correspondence tables, the data explorer, impact
 * and dependency analysis, table listing, the field dictionary and file-model configuration. Each
 * command is created as a DelegateCommand on first access and kept in a field. Most can-execute
 * predicates require a model item, a valid commercial licence and, for table listing, edit rights.
 * The data explorer's view model is built once and reused, and its window is reactivated when
 * already open. Configuring a file model runs a wizard, then gathers the resulting undo actions
 * into one composite that joins the undo history only when it holds at least one action.
 */
using App.Views;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyFile.Data.Helper;
using MyIdentity.BI.MyEditeur;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface.MyEnum;
using IxbeRix.RUI.Classe;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Forms;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Vue;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Service.Persistance.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Vue;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>
    {
        /// <summary>
        /// Gathers the extension info of items near the selection: the connection comes from
        /// GetConnexion when the data warehouse tab is selected, otherwise from the selected item's
        /// parent connection. Items implementing IItemExtensionVM are kept, and items whose
        /// ItemExtensionVM is null are dropped. The result is a lazy LINQ query, so the items are
        /// read when the caller enumerates it.
        /// </summary>
        private IEnumerable<IInfoExtension> GetInfoExtensionsSelection()
        {
            ConnexionItemVM connexion;
            if (IsOngletDatawareHouseSelected)
                connexion = GetConnexion();
            else
                connexion = ItemProjetHelper2.GetConnexionParent(SelectedItemProjet);

            if (connexion != null)
                return connexion.Enumerer().OfType<IItemExtensionVM>().Select(i => i.ItemExtensionVM).Where(e => e != null);

            // With no connection found, the selected item's parent folder is searched instead.
            DossierPresenter dossier = ItemProjetHelper2.GetDossierParent(SelectedItemProjet);
            // Returns null rather than an empty sequence when neither a connection nor a folder is
            // found, so callers must test for null.
            if (dossier == null)
                return null;

            return dossier.Enumerer().OfType<IItemExtensionVM>().Select(i => i.ItemExtensionVM).Where(e => e != null);
        }

        #region "----- ICommand -----"

        /// <summary>
        /// Each getter creates its command once and returns the same instance on later reads, so
        /// bindings and can-execute requery work on one object.
        /// </summary>
        public ICommand ImporterCommand => commande22 ?? (commande22 = new DelegateCommand(CmdImporter, IsCmdImporterExecuter));
        public ICommand ProprieteModeleCommand => commande23 ?? (commande23 = new DelegateCommand(CmdProprieteModele, IsCmdProprieteModeleExecuter));
        public ICommand IsAfficherMappingCommand => commande24 ?? (commande24 = new DelegateCommand(CmdAfficherMapping));
        public ICommand IsAfficherDocumentationCommand => commande25 ?? (commande25 = new DelegateCommand(CmdAfficherDoc));
        public ICommand CorrespondanceCommand => commande26 ?? (commande26 = new DelegateCommand(CmdCorrespondance, IsCmdCorrespondanceExecuter));
        public ICommand VoirDonnneesModeleCommand => commande27 ?? (commande27 = new DelegateCommand(CmdVoirDonneesModele, IsCmdVoirDonneesModeleExecuter));
        public ICommand AnalyserImpactsModeleCommand => commande28 ?? (commande28 = new DelegateCommand(CmdAnalyserImpactsModele, IsCmdAnalyserImpactsModeleExecuter));
        public ICommand AnalyserDependancesModeleCommand => commande29 ?? (commande29 = new DelegateCommand(CmdAnalyserDependancesModele, IsCmdAnalyserDependancesModeleExecuter));
        public ICommand VoirTablesCommand => commande30 ?? (commande30 = new DelegateCommand(CmdVoirTables, IsCmdVoirTablesExecuter));
        public ICommand ExplorateurDonneesCommand => commande31 ?? (commande31 = new DelegateCommand(DemarrerExplorateurDonnees));

        private bool IsCmdImporterExecuter()
        {
            // Import is offered only for a selected item that lies outside any database connection
            // and is not a folder.
            return SelectedItemProjet != null && SelectedItemProjet.ObjetBinded.GetConnexionBaseDeDonneeParent() == null && SelectedItemProjet.ObjetBinded.ItemProjetType != EnumItemProjetType.Dossier;
        }

        private void CmdImporter()
        {
            string fileName;
            // The filter lists the export files that the import reads.
            if (Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, Editeur.GetNomProduit(MyKernel.RUI.Commun.EditeurRUI.Produit, true), string.Format("{0}|*{1}", Traduction.rs_SourceTelbeZa, MyFileFullName.ExtensionEtl), true, out fileName) == EnumDialogResult.Ok)
            {
                // Runs only when the dialog returns Ok. Cancelling leaves the configuration
                // untouched.
                DataDC.ManagerConfigurationDataVM.Importer(fileName);
            }
        }
        
        private bool IsCmdProprieteModeleExecuter()
        {
            IItemProjetVM itemProjet = SelectedItemProjet;
            // The cast relies on every item whose type is Modele being an ItemModeleDataVM.
            return (itemProjet != null && itemProjet.ItemProjetType == EnumItemProjetType.Modele && !((ItemModeleDataVM) SelectedItemProjet).ItemExtensionVM.IsLicenceCommercialeInvalide);
        }

        private void CmdAfficherMapping()
        {
            // Mapping and documentation are shown one at a time, so each command sets one flag and
            // clears the other.
            IsAfficherMapping = true;
            IsAfficherDocumentation = false;
        }

        private void CmdAfficherDoc()
        {
            IsAfficherMapping = false;
            IsAfficherDocumentation = true;
        }
        
        private bool IsCmdCorrespondanceExecuter()
        {
            // Disabled while the correspondence tables are reported as locked.
            return !IsModificationTablesCorrespondanceVerrouillee();
        }
        
        private void CmdCorrespondance()
        {
            // The correspondence tables are locked for other users while the window is open. The
            // lock is released when the window closes, whatever its result.
            VerrouillageProjet.SetTablesCorrespondanceVerrouillageForOther(true);
            // One view model instance is passed both to the window and to ShowWindow.
            TableCorrespondenceListVM tableCorrespondance = new TableCorrespondenceListVM(DataDC);
            WindowManager.ShowWindow(new TableMappingWindow(tableCorrespondance), tableCorrespondance, true);
            VerrouillageProjet.SetTablesCorrespondanceVerrouillageForOther(false);
        }

        /// <summary>
        /// With no single selected item, the command is enabled only when the multi-selection holds
        /// exactly one item. For example, two selected items give false and one gives true. With a
        /// selected item, the item must be a model with a valid licence, a loaded ETL and a
        /// non-temporary destination.
        /// </summary>
        private bool IsCmdVoirDonneesModeleExecuter()
        {
            if (SelectedItemProjet == null)
            {
                if (!GetItemProjetSelectedList().Any() || GetItemProjetSelectedList().Count > 1)
                    return false;
            }

            if (SelectedItemProjet != null)
            {
                if (SelectedItemProjet.ItemProjetType != EnumItemProjetType.Modele)
                    return false;

                var itemModeleDataVM = (ItemModeleDataVM)SelectedItemProjet;
                if(itemModeleDataVM.ItemExtensionVM.IsLicenceCommercialeInvalide)
                    return false;

                // A model that is not loaded, or whose destination is temporary, has no stored
                // data to show.
                if(itemModeleDataVM.ChargementETL == EnumChargementETL.NonCharge || itemModeleDataVM.ObjetBinded.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.Temporaire)
                    return false;
            }

            return true;
        }
        
        private void CmdVoirDonneesModele()
        {
            // A table name is built only for a model whose destination is the data warehouse. Any
            // other selection yields an empty name, and no explorer is opened.
            string nomTable = this.SelectedItemProjet is ItemModeleDataVM itemModele && itemModele.ObjetBinded.IsDestinationDW ? itemModele.ObjetBinded.ConfigurationETL.GetNomTableSQL() : string.Empty;
            if (!string.IsNullOrEmpty(nomTable))
            {
                // Opens the explorer on that SQL table with a fixed querier type string and no
                // connection name.
                DemarrerExplorateurDonnees(nomTable, "<typeRequeteur>", null);
            }
        }

        /// <summary>
        /// Impacts and dependencies share one analysis routine. This command passes true and the
        /// dependencies command passes false.
        /// </summary>
        private void CmdAnalyserImpactsModele()
        {
#pragma warning disable IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            ItemModeleDataVM itemModeleDataVM = this.SelectedItemProjet as ItemModeleDataVM;
#pragma warning restore IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            if (itemModeleDataVM != null)
            {
                AfficherContenuAnalyseArchitectureObsolete(itemModeleDataVM.ObjetBinded, true);
            }
        }
        
        /// <summary>
        /// Enabled for any model item whose commercial licence is valid, which is the same rule as
        /// for the dependencies command.
        /// </summary>
        private bool IsCmdAnalyserImpactsModeleExecuter()
        {
#pragma warning disable IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            ItemModeleDataVM itemModele = this.SelectedItemProjet as ItemModeleDataVM;
#pragma warning restore IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            return itemModele != null && !itemModele.ItemExtensionVM.IsLicenceCommercialeInvalide;
        }

        private void CmdAnalyserDependancesModele()
        {
#pragma warning disable IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            ItemModeleDataVM itemModeleDataVM = this.SelectedItemProjet as ItemModeleDataVM;
#pragma warning restore IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            if (itemModeleDataVM != null)
            {
                AfficherContenuAnalyseArchitectureObsolete(itemModeleDataVM.ObjetBinded, false);
            }
        }

        private bool IsCmdAnalyserDependancesModeleExecuter()
        {
#pragma warning disable IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            ItemModeleDataVM itemModele = this.SelectedItemProjet as ItemModeleDataVM;
#pragma warning restore IDE0019 // Utiliser la forme 'sinon si' de l'opérateur 'is'
            return itemModele != null && !itemModele.ItemExtensionVM.IsLicenceCommercialeInvalide;
        }

        /// <summary>
        /// Lists tables only for a model that is not REST, that the Studio licence allows
        /// enriching, that the user may edit and whose model type is Simple. Every other selection
        /// returns false.
        /// </summary>
        private bool IsCmdVoirTablesExecuter()
        {
            if (SelectedItemProjet != null && SelectedItemProjet.ObjetBinded.ItemProjetType == EnumItemProjetType.Modele)
            {
                Modele modele = SelectedItemProjet.ObjetBinded as Modele;
                if (modele is ModeleRest)
                    return false;

                // Stays null when the model's construction is not open, and is then passed to the
                // rights check as null.
                IEnumerable<IPartageVM> sendToVMSelectionneeItemProjet = null;

                if (modele != null && !ProduitsLogged.LicenceLogged.IsAutoriseEnrichirModele(EnumEditionProduit.Studio, (IInfoExtension)modele))
                    return false;

                // When the model's editor (its construction) is open, its defined and inherited shares are
                // included in the edit-rights check.
                if (SelectedItemProjet is ItemModeleDataVM item && item.GetConstructionModele() != null)
                {
                    sendToVMSelectionneeItemProjet = GetPartagesVM(item.GetConstructionModele());
                }

                if (!DroitChecker.EstAutoriseEdition(SelectedItemProjet.DroitUtilisateurLogued, sendToVMSelectionneeItemProjet))
                    return false;

                // Only models built on a connection's tables can list them; REST models are
                // rejected earlier.
                return modele != null && modele.GetTypeModele().IsIn(EnumTypeModele.Simple);
            }

            return false;
        }

        /// <summary>
        /// When the tables window is already open, it is only brought forward, and the connection
        /// is neither refreshed nor rechecked.
        /// </summary>
        private void CmdVoirTables()
        {
            if (WindowManager.IsWindowOpened(projetTablesConnecteur))
            {
                projetTablesConnecteur.ShowWindow();
                return;
            }

            ConnexionBaseDeDonnee connexion = this.SelectedItemProjet?.ObjetBinded.GetConnexionBaseDeDonneeParent();
            // The tables view model is updated with the connection, which may be null, before any
            // check below runs.
            projetTablesConnecteur.UpdateDataHasChanged(connexion);

            if (connexion != null)
            {
                // SAP HANA only triggers a notice that column types are unavailable, and the
                // window still opens.
                if (connexion.ConnexionType == EnumConnexion.ODBCSAPHana)
                {
                    Prompt.ShowInformation(Traduction.rs_TypeColonnesSAPHanaIndisponibles);
                }

                if (EnumConnexionHelper.IsCData(connexion.ConnexionType))
                {
                    // Databases without a consumer are skipped. If any remaining consumer needs
                    // authentication, the user is told and the window is not opened.
                    if (connexion.BaseDeDonnees.OfType<BaseDeDonneeCDataBase>()
                        .Where(b => b.GetConsumer() != null).Any(b => b.GetConsumer().IsAuthenticationNecessaire()))
                    {
                        Prompt.ShowInformation(Traduction.rs_AccesListeTableDeLaConnexionNecessiteAuthentification);
                        return;
                    }
                }
            }
            

            Window fenetreParent = Application.Current.MainWindow;
            // The application's main window is passed to the tables window as its parent.
            WindowManager.ShowWindow(new TablePersoWindow(fenetreParent, projetTablesConnecteur), projetTablesConnecteur, true, false);
        }

        /// <summary>
        /// Acts only when the selected item sits under a data warehouse connection. The bound
        /// object is cast to Dossier, and its Liste refills the selectable items.
        /// </summary>
        internal void RafraichirItemProjetSelectable(ProjetTablesViewModel projetTables)
        {
            ConnexionBaseDeDonnee connexion = this.SelectedItemProjet?.ObjetBinded.GetConnexionBaseDeDonneeParent();
            if (connexion != null && connexion.IsDatawarehouse)
            {
                // Both the displayed collection and the backing list are emptied before the
                // refill, so no item appears twice.
                ItemProjetSelectableCollection.Clear();
                _itemProjetSelectable.Clear();
                _itemProjetSelectable.AddRange(((Dossier)ObjetBinded).Liste);
                // Repopulates the displayed collection after the backing list is refilled.
                ItemProjetSelectableCollection.PeuplerCollection();
                // The tables view model is then told about the selected model, which is null when
                // the bound object is not a Modele.
                projetTables.UpdateDataHasChanged(SelectedItemProjet.ObjetBinded as Modele);
            }
        }
        
        internal void DemarrerExplorateurDonnees(string nomTable, string typeRequeteur, string nomConnexion)
        {
            // The timeout comes from the selected model. A null selection gives a null timeout,
            // and the explorer is created or activated before the table is opened in it.
            DemarrerExplorateurDonnees(((ItemModeleDataVM)this.SelectedItemProjet)?.ObjetBinded.GetTimeOut());
            visualisationRecord.DemarrerExplorateurDonnees(nomTable, typeRequeteur, nomConnexion);
        }

        private void DemarrerExplorateurDonnees()
        {
            // Opens the explorer without a timeout.
            DemarrerExplorateurDonnees(null);
        }

        private void DemarrerExplorateurDonnees(TimeSpan? timeOut)
        {
            // The explorer view model is created once. The timeout only takes effect at creation,
            // so a different timeout passed later does not reach the existing instance.
            if (visualisationRecord == null)
            {
                visualisationRecord = new VisualisationRecordVM(this, DataDC.ManagerConfigurationDataVM.GetProjetUrlServeur(), ProduitsLogged.Configuration, EditeurRUI.Produit, ProduitsLogged.PersistanceProjet, EnumTypeRequeteur.SQL, timeOut);
            }

            // An open explorer is reactivated instead of getting a second window.
            if (WindowManager.IsWindowOpened(visualisationRecord))
            {
                visualisationRecord.ActiverExplorateurDonnees();
            }
            else
            {
                // The window is kept in a field so FermerExplorateurDonnees can close it later.
                columnsGridWindow = new ColumnsGridWindow(visualisationRecord);
                WindowManager.ShowWindow(columnsGridWindow, visualisationRecord, false, false);
            }
        }

        internal void FermerExplorateurDonnees()
        {
            // Does nothing when the explorer was never opened in this instance.
            columnsGridWindow?.Close();
        }

        public ICommand FermerProprietesChampsCommand => commande32 ?? (commande32 = new DelegateCommand(CmdFermerProprietesChamps));
        private void CmdFermerProprietesChamps()
        {
            IsProprietesChampsOuvert = false;
        }

        public ICommand VoirDicoCommand => commande33 ?? (commande33 = new DelegateCommand(CmdVoirDico));
        private void CmdVoirDico()
        {
            // The field-properties panel is closed before the dictionary window opens.
            IsProprietesChampsOuvert = false;
            var dico = new DicoVM(this);
            WindowManager.ShowWindow(new SortableGridWindow(dico), dico, true, true);
        }

        /// <summary>
        /// True only for an ItemModeleDataVM of type Modele whose bound object is a ModeleFichier.
        /// </summary>
        public bool IsModeleFichierSelected => SelectedItemProjet is ItemModeleDataVM && SelectedItemProjet.ItemProjetType == EnumItemProjetType.Modele && ((ItemModeleDataVM)SelectedItemProjet).ObjetBinded is ModeleFichier;

        public ICommand ConfigurerModeleLocalCommand => commande34 ?? (commande34 = new DelegateCommand(CmdConfigurerModeleLocal, CanCmdConfigurerModeleLocal));

        private bool CanCmdConfigurerModeleLocal()
        {
            if (SelectedItemProjet == null)
                return false;

            if (!IsModeleFichierSelected)
                return false;

            // The cast is valid here because IsModeleFichierSelected has confirmed an
            // ItemModeleDataVM.
            if (((ItemModeleDataVM)SelectedItemProjet).ItemExtensionVM.IsLicenceCommercialeInvalide)
                return false;

            return true;
        }
        private void CmdConfigurerModeleLocal()
        {
            // The false argument means the configuration does not search for the latest version.
            Configurer((ItemModeleDataVM)SelectedItemProjet, false);
        }

        /// <summary>
        /// Opens the configuration wizard for a file model and records its outcome as one undoable
        /// composite. The SearchLatest value is passed both to the wizard and to the undo action it
        /// produces.
        /// </summary>
        internal void Configurer(ItemModeleDataVM itemModele, bool SearchLatest)
        {
            ModeleFichier modeleFichier = (ModeleFichier)itemModele.ObjetBinded;

            // A null bound object skips the whole configuration.
            if (modeleFichier != null)
            {
                // The wait cursor covers only the construction of the wizard's view model and is
                // reset before the window opens.
                WindowHelper.SetCursorWait();
                AssistantSourceLocaleDC assistantSourceLocaleDC = new AssistantSourceLocaleDC(modeleFichier, GetPersistanceClient(), DataDC.ManagerConfigurationDataVM.GetLangue(), ProduitsLogged.Configuration, this.ObjetBinded, SearchLatest);

                WindowHelper.SetCursorNull();

                UndoRedoComposite actionUndo = new UndoRedoComposite();
                ConfigurationFichierLocalBaseVM ? confFichierLocal;
                ConfigurationWebServiceVM ? confWebService;
                ConnexionWebService connexionWebService;
                TokenBase? oldTokenOneDrive = null;
                TokenOAuth? oldTokenOAuth = null;

                // The previous tokens are captured before the wizard runs so the undo actions can
                // restore them. For local access, the OneDrive token is kept as a Cloneur.Cloner
                // result, and only when the lookup succeeds.
                if (modeleFichier.Configuration.AccesFichier is AccesLocal accesLocal)
                {
                    RetourAvecErreur<Tuple<TokenBase, Drive>?> retourTokenOneDrive = accesLocal.GetTokenOneDrive(this.ObjetBinded.Drives, modeleFichier.Identifiant);
                    if (retourTokenOneDrive.IsOperationReussie)
                        oldTokenOneDrive = retourTokenOneDrive.Retour.Item1 is TokenBase tokenOneDrive ? Cloneur.Cloner(tokenOneDrive) : null;
                }
                else
                {
                    // For other access modes, the parent web-service connection's token is kept
                    // only when that connection uses OAuth 2.0.
                    connexionWebService = modeleFichier.GetConnexionWebServiceParent();
                    if (connexionWebService != null && connexionWebService.TypeAuthentification == EnumTypeAuthentification.OAuth20)
                    {
                        oldTokenOAuth = connexionWebService.TokenOAuth;
                    }

                }



                // The configuration's own undo action is added only when the wizard is confirmed,
                // and only when CreerFonctionUndo returns one.
                if (WindowManager.ShowWindow(new AssistantSourceLocaleWindow(assistantSourceLocaleDC), assistantSourceLocaleDC, true, true))
                {
                    UndoRedoBase? action = CreerFonctionUndo(assistantSourceLocaleDC.ConfigurationVM, this.SelectedItemProjet as ItemModeleDataVM, SearchLatest);

                    
                    if (action is not null)
                        actionUndo.AddSousAction(action);
                }

                // The OneDrive and OAuth actions are decided from the wizard's configuration type
                // and state, outside the confirmation test above.
                confFichierLocal = assistantSourceLocaleDC.ConfigurationVM as ConfigurationFichierLocalBaseVM;
                if (confFichierLocal is not null && confFichierLocal.IsOneDriveModified)
                {
                    ModificationCompteOneDriveAction rafraichirModeleOneDriveAction = new(this, modeleFichier, confFichierLocal.SelectionOneDrive.Token, oldTokenOneDrive, this.SelectedItemProjet as ItemModeleDataVM);
                    actionUndo.AddSousAction(rafraichirModeleOneDriveAction);
                }

                 confWebService = assistantSourceLocaleDC.ConfigurationVM as ConfigurationWebServiceVM;
                // Any web-service configuration adds a token action holding the new and the
                // previously captured tokens.
                if (confWebService != null) 
                {
                    TokenOAuth? tokenOAuth = confWebService.Token;
                    OAuthTokenUndoRedo configurerAPIOAuthAction = new(this, tokenOAuth, oldTokenOAuth, modeleFichier);
                    actionUndo.AddSousAction(configurerAPIOAuthAction);
                }
                // AjouterEtDo registers and applies the composite only when it has sub-actions, so
                // a wizard run with nothing to record leaves the undo history unchanged.
                if(actionUndo.HasSousAction())
                    GetUndoRedoManager().AjouterEtDo(actionUndo);

                // Warnings and rules are rechecked after every wizard run, whether or not anything
                // changed.
                RegleHelper.Verifier(itemModele.Avertissements);
                RegleHelper.Verifier(itemModele.Regles);
            }
        }

        #endregion
    }
}
