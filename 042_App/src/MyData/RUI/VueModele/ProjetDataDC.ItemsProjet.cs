/*
 * Project-tree view model logic that loads, saves and reacts to selection in a project's items,
 * which are database or web-service connections, data models and hierarchy folders. Loading goes
 * through the source project and persistence client. Saving writes loaded elements, published
 * folders and optional OneDrive and OAuth settings, then clears the modified flags and releases
 * locks. The item selection handler decides, from the previously and currently opened model,
 * whether to open a model directly or through an undo entry, and refreshes the table windows, the
 * detail window and the view state. Server callbacks rebuild published folders or add items sent
 * by other users.
 */
using System;
using System.Collections.Generic;

using App.Views;

using MyCore.FW.Classe;
using MyCore.FW.Helper;

using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.MyEnum;

using IxbeRix.RUI.VueModele.Interface;

using MyException.FW.Interface;

using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Service.Persistance.Interface;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using System.ServiceModel;

using System.Windows;
using System.Windows.Threading;

using ICSharpCode.AvalonEdit;

using MyDatabase.Interface;

using MyData.RUI.VueModele.MyEnum;

using System.Linq;

using MyTranslation.FW;

namespace MyData.RUI.VueModele;

public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>, IItemProjetVM, IElementArborscentRecherchable, IElementBringIntoView, IElementRecherchable, IRecherchable, IPartageVM
{
    #region Champs
    /// <summary>
    /// Holds the text "SelectedItemProjet". It is used as the key that starts and stops the timer
    /// around a selection change, so the start call and the stop call refer to the same
    /// measurement.
    /// </summary>
    internal static readonly string PATH_PROJET = nameof(SelectedItemProjet);
    #endregion

    #region Propriétés
    #region SeuilAvertissement

    #region RubriqueHierarchie
    /// <summary>
    /// Walks every descendant of the tree and keeps only model items. It loads each model with its
    /// connection in tree order and returns the first failing result at once, so later models stay
    /// unloaded. An empty tree returns success.
    /// </summary>
    internal IRetourAvecErreur ChargerTousLesModeles()
    {
        foreach (var modele in ItemProjetHelper2.GetDescendants(this.Liste).OfType<ItemModeleDataVM>())
        {
            IRetourAvecErreur isOperationReussie = ((SourceProjetBase)this.GetSourceProjet()).ChargerModeleEtConnexion(modele.ObjetBinded, false);
            if (!isOperationReussie.IsOperationReussie)
            {
                return isOperationReussie;
            }
        }

        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }
    #endregion
    #endregion
    #endregion

    #region Méthodes
    #region Méthodes Pubiques

    /// <summary>
    /// The `as` cast stores null when the object is not an IItemProjetVM&lt;ItemProjetBase&gt;,
    /// rather than throwing.
    /// </summary>
    public void SetReceveur(object objet)
    {
        this.receiver = objet as IItemProjetVM<ItemProjetBase>;
    }
    #endregion

    #region Méthodes Internes
    /// <summary>
    /// Loads one tree item according to its type. Connections are loaded and their state refreshed.
    /// Models are loaded and their icon updated. Hierarchy folders need no loading of their own.
    /// When isCharger is true, children of connections and folders are loaded recursively with
    /// isCharger true, so a whole subtree is loaded. Other item types return success without doing
    /// anything.
    /// </summary>
    internal IRetourAvecErreur ChargerItemProjet(IItemProjetVM<ItemProjetBase> itemProjetVM, bool isCharger)
    {
        if (itemProjetVM.ItemProjetType == EnumItemProjetType.ConnexionBaseDeDonnee)
        {
            IRetourAvecErreur isOk;
            // A connection with a database-connection parent is treated as a database connection.
            // Otherwise it is cast to a web-service connection, so the bound object must be one of
            // these two types.
            if (itemProjetVM.ObjetBinded.GetConnexionBaseDeDonneeParent() != null)
            {
                isOk = this.GetPersistanceClient().ChargerConnexion((ConnexionBaseDeDonnee)itemProjetVM.ObjetBinded, true, false);
            }
            else
            {
                isOk = this.GetPersistanceClient().ChargerConnexion((ConnexionWebService)itemProjetVM.ObjetBinded, true, false);
            }
            if (!isOk.IsOperationReussie)
            {
                return isOk;
            }
            // Refreshing the state only after a successful load keeps the item's displayed state
            // matching what was loaded.
            var connexion = (ConnexionItemVM)itemProjetVM;
            connexion.RefreshState();
            if (isCharger)
            {
                foreach (var itemProjetVmChild in connexion.Liste)
                {
                    this.ChargerItemProjet(itemProjetVmChild, true);
                }
            }
        }
        else if (itemProjetVM.ItemProjetType == EnumItemProjetType.ModeleDataConso)
        {
            IRetourAvecErreur isOk = ((SourceProjetBase)this.GetSourceProjet()).ChargerModeleEtConnexion(((ItemModeleDataVM)itemProjetVM).ObjetBinded, false);
            if (!isOk.IsOperationReussie)
            {
                return isOk;
            }
            ((ItemModeleDataVM)itemProjetVM).MettreAJourIconeModele();
        }
        else if (itemProjetVM.ItemProjetType == EnumItemProjetType.Hierarchie)
        {
            var hierarchieVM = (DossierPresenter)itemProjetVM;
            if (isCharger)
            {
                foreach (var itemProjetVmChild in hierarchieVM.Liste)
                {
                    this.ChargerItemProjet(itemProjetVmChild, true);
                }
            }
        }

        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Saves all loaded project elements, with the published folders when they changed. On failure, nothing is reset: the
    /// cursor is restored, the error is shown, and the modified flags stay set so the user can
    /// retry.
    /// </summary>
    internal void EnregistrerElementsProjet()
    {
        WindowHelper.SetCursorWait();

        // The cast assumes the project was opened with a read-write client; a read-only client
        // would throw here.
        var persistanceClientLectureEcriture = (PersistanceMySystemClientLectureEcriture)this.GetPersistanceClient();

        // The publication flag tells the save whether published folders must be written too.
        var isEnregistrer = persistanceClientLectureEcriture.EnregistrerElementsCharged(this.ObjetBinded, this.VerrouillageProjet.IsPublicationModified);

        if (!isEnregistrer.IsOperationReussie)
        {
            WindowHelper.SetCursorNull();
            Prompt.ShowRetourAvecErreur(isEnregistrer, string.Empty);
            return;
        }

        // Clears the modified flags only after the save succeeded. Every descendant accepts its
        // changes before any is closed, so a closed item holds no pending changes.
        this.SetIsModified(false);
        ItemProjetHelper2.GetDescendants(this.Liste).ForEach(i => i.AccepterModifications());
        // Favourite items stay open after the save, and all others are closed.
        ItemProjetHelper2.GetDescendants(this.Liste).Where(i => !i.IsFavoris).ForEach(i => i.Fermer());

        if (this.ObjetBinded.TablesCorrespondance.Any(i => i.IsModified))
        {
            this.ObjetBinded.TablesCorrespondance.ForEach(i => i.IsModified = false);
        }

        // Releases the locks taken on the mapping tables, the ETL management and the publication,
        // so other users can edit them again.
        this.VerrouillageProjet.SetTablesCorrespondanceVerrouillageForOther(false);
        this.VerrouillageProjet.SetGestionETLVerrouillageForOther(false);

        this.VerrouillageProjet.SetPublicationModificationEtVerrouillage(false);


        // A failed OneDrive save leaves its modified flag set and shows no message, so it is tried
        // again at the next save.
        if (this.IsConfigOneDrive())
        {
            var oneDriveResult = persistanceClientLectureEcriture.EnregistrerProprietesOneDrives(this.ObjetBinded);

            if (oneDriveResult.IsOperationReussie)
            {
                this.SetIsOneDriveModifie(false);

            }
        }


        // Same rule as for OneDrive: the OAuth flag is cleared only when its save succeeds.
        if (this.IsConfigOAuth())
        {
            var oAuthConfigsResult = persistanceClientLectureEcriture.EnregistrerConfigsOAuth(this.ObjetBinded);
            if (oAuthConfigsResult.IsOperationReussie)
            {
                this.SetIsOAuthModifie(false);
            }   
        }

        WindowHelper.SetCursorNull();
        this.DataDC.ManagerConfigurationDataVM.BandeauOscillant.AjouterElement(Traduction.rs_ProjetEnregistred, 3);
    }

    /// <summary>
    /// Writes the published folders only when automatic synchronisation is on, and does nothing
    /// otherwise. The cursor is restored and the publication flag and lock are released in all
    /// cases, even when the save fails or throws.
    /// </summary>
    public void EnregistrerElementsPublication()
    {
        if (!this.IsSynchronisationAutomatique())
        {
            return;
        }

        WindowHelper.SetCursorWait();

        try
        {
            var publicationResult = ((PersistanceMySystemClientLectureEcriture)this.GetPersistanceClient()).EnregistrerModelManagement(this.ObjetBinded.DossierPublies);
            if (!publicationResult.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(publicationResult, string.Empty);
            }
        }
        finally
        {
            WindowHelper.SetCursorNull();
            this.VerrouillageProjet.SetPublicationModificationEtVerrouillage(false);
        }
    }

    /// <summary>
    /// Shows the field-selection dialog. If a window is already open for the same view model, it is
    /// only brought to the front. The new window is kept in detailWindow so that selection changes
    /// can later switch its data context.
    /// </summary>
    internal void AfficherSelectionChamps(SelectionChampDialogVM rub)
    {
        if (WindowManager.IsWindowOpened(rub))
        {
            WindowManager.MettreAuPremierPlan(rub);
            return;
        }

        this.detailWindow = new CheckListWindow { DataContext = rub };
        WindowManager.ShowWindow(this.detailWindow, rub, true, false);
    }

    /// <summary>
    /// Runs on each change in the item selection. When an element leaves the selection, its state
    /// is undone first. Then, if the move is allowed, the newly selected item is locked and a model
    /// is opened, either directly or through the undo manager. Finally the table windows, the
    /// detail window, the impacts panel and the view state are updated.
    /// </summary>
    private void OnItemProjetSelectionChanged(object expander, SelectionEventArgs args)
    {
        this.OnPropertyChanged(SelectedItemPropertyName);
        this.OnPropertyChanged(SelectedPropertyName);
        if (!args.IsAjoutSelection)
        {
            // A deselection resets the model construction cache. An unmodified item that this user
            // had locked is unlocked, and a deselected model is unloaded.
            this.constructionModeleCache?.Reinitialiser();

            if (args.Element is IItemProjetVM itemProjetVm && !((IModifiable)itemProjetVm).IsModified && ((IPartageVM)itemProjetVm).IsVerrouilleForOthers)
            {
                ((IPartageVM)itemProjetVm).DeverrouillerItem();
            }

            if (args.Element is ItemModeleDataVM itemModeleData)
            {
                itemModeleData.Decharger();
            }

            if (this.detailWindow is { IsVisible: true })
            {
                WindowManager.ChangerDataContextWindow(this.detailWindow, null, false);
            }
        }


        // When a read-only model is selected, the rest is skipped and only the command states are
        // refreshed.
        if (!this.PeutChangerSelection())
        {
            this.NotifierEtatCommandes();
            return;
        }

        try
        {
            ChronometreManager.Lancer(this, PATH_PROJET);

            WindowHelper.SetCursorWait();
           
            // Computed once and used twice: first to open the model, then to choose the view
            // state.
            var isItemProjetEqualModeleDatViewModel = this.SelectedItemProjet != null && this.SelectedItemProjet.ObjetBinded.ItemProjetType == EnumItemProjetType.ModeleDataConso;


            ((IPartageVM)this.SelectedItemProjet)?.VerrouillerItem();

            if (isItemProjetEqualModeleDatViewModel)
            {
                this.IsLoading = true;

                ItemModeleDataVM itemModeleDataTemp = this.SelectedItemProjet as ItemModeleDataVM;

                if (itemModeleDataTemp != null)
                {
                    var connexionBaseDeDonnee = itemModeleDataTemp.ObjetBinded.GetConnexionBaseDeDonneeParent();

                    var itemModeleDataVM = args.Element as ItemModeleDataVM;
                    // Example: on the first model selection, previousModele is null and
                    // currentModele differs. The else branch then selects the model directly with
                    // no undo entry and remembers it. A later selection that reaches here with
                    // another model creates an OpenModeleUndo from the previous model, so the
                    // opening can be undone.
                    if (this.previousModele == null || itemModeleDataVM == itemModeleDataTemp)
                    {
                        if (this.previousModele != null && this.currentModele != itemModeleDataTemp)
                        {
                            this.currentModele = itemModeleDataTemp;
                            this.GetUndoRedoManager().AjouterEtDo(new ModifiableUndoGroup(new OpenModeleUndo(itemModeleDataTemp, this.previousModele, this.GetSelecteurItemProjet(), this), false, Array.Empty<IModifiable>()));
                            this.previousModele = itemModeleDataTemp;
                        }
                        else
                        {
                            this.currentModele = itemModeleDataTemp;
                            this.SelectionnerModele(itemModeleDataTemp);
                            this.previousModele = itemModeleDataTemp;


                            // The secondary tables window is updated only on a direct selection,
                            // while the main tables window below is updated in every case.
                            if (WindowManager.IsWindowOpened(this.GetProjetTablesBis()))
                            {
                                this.GetProjetTablesBis().SetConnexion(connexionBaseDeDonnee);
                            }
                        }
                    }
                    else
                    {
                        this.currentModele = itemModeleDataTemp;
                        this.GetUndoRedoManager().AjouterEtDo(new ModifiableUndoGroup(new OpenModeleUndo(itemModeleDataTemp, this.previousModele, this.GetSelecteurItemProjet(), this), false, Array.Empty<IModifiable>()));
                        this.previousModele = itemModeleDataTemp;
                    }

                    if (WindowManager.IsWindowOpened(this.GetProjetTables()))
                    {
                        this.GetProjetTables().SetConnexion(connexionBaseDeDonnee);
                    }

                    if (this.detailWindow is { IsVisible: true })
                    {
                        WindowManager.ChangerDataContextWindow(this.detailWindow, itemModeleDataTemp.GetDtConstructionModele()?.ChangerChampsSourceConsoDC, false);
                    }

                    // Only users who can modify the model or own it are told which models that use
                    // it are read-only for them. One such model gets a singular message, and two
                    // or more get a comma-separated list.
                    if (itemModeleDataTemp.DroitUtilisateurLogued.IsIn(EnumDroit.Modification, EnumDroit.Proprietaire))
                    {
                        var modeleETLDependants = this.ObjetBinded.GetModelesUtlisant(itemModeleDataTemp.ObjetBinded).ToList();
                        var modelesVMLectureSeul = ItemProjetHelper2.GetDescendants(this.Liste).OfType<ItemModeleDataVM>().Where(modeleVM => modeleETLDependants.Contains(modeleVM.ObjetBinded)).Where(i=>i.DroitUtilisateurLogued == EnumDroit.Lecture).ToList();


                        if (modelesVMLectureSeul.Count == 1)
                        {
                            Prompt.ShowInformation(string.Format(Traduction.rs_LeModeleXEstLectureSeulCarVousPasDroitsEritureModeleY, itemModeleDataTemp.Nom, modelesVMLectureSeul.First().NomComplet));
                        }
                        else if (modelesVMLectureSeul.Count > 1)
                        {
                            Prompt.ShowInformation(string.Format(Traduction.rs_LeModeleXEstEnLectureSeulVousAvezDroitsLesModelesYY, itemModeleDataTemp.Nom, string.Join(", ", modelesVMLectureSeul.Select(i => i.NomComplet))));
                        }
                    }

                    RegleHelper.Verifier(itemModeleDataTemp.Avertissements);

                    var connexionItem = ItemProjetHelper2.GetConnexionParent(itemModeleDataTemp);

                    // An invalid commercial licence on the parent connection disables the table
                    // list. With no parent connection the list stays enabled.
                    if (connexionItem != null && connexionItem.ItemExtensionVM.IsLicenceCommercialeInvalide)
                    {
                        this.IsListeTableEnabled = false;
                    }
                    else
                    {
                        this.IsListeTableEnabled = true;
                    }
                }
                else
                {
                    // Reached when the item is typed as a model but its view model is not an
                    // ItemModeleDataVM.
                    throw new InterneException(MyEnum.MessagesErreurInterne.bu_Element_selectionne__0__doit_etre_de_type__1_ + this.SelectedItemProjet.GetType()?.ToString());
                }
            }
            else
            {
                // Selecting anything other than a model clears the model construction and detaches
                // both tables windows from any connection.
                this.ConstructionModele = null;
                this.GetProjetTablesBis().SetConnexion((ConnexionBaseDeDonnee)null);
                this.GetProjetTables().SetConnexion((ConnexionBaseDeDonnee)null);
                this.NotifierEtatCommandes();
            }

            if (isItemProjetEqualModeleDatViewModel)
            {
                this.DataDC.EtatVisualisation = EnumEtatVisualisationData.VueModele;

                // The impacts panel follows the selection only when an item is added to the
                // selection and the panel is visible.
                if (args.IsAjoutSelection && this.impactsPanel != null && this.impactsControl != null && this.impactsControl.IsVisible)
                {
                    var modeleVM = this.SelectedItemProjet as ItemModeleDataVM;

                    if (modeleVM != null)
                    {
                        this.impactsPanel.AfficherElement(modeleVM.ObjetBinded, this.impactsPanel.IsAfficherImpacts, this.impactsPanel.IsAfficherToutesLesDependances);
                    }
                }
            }
            else if (this.IsAfficherOngletPublication && this.hierarchieSelector.SelectedItem != null)
            {
                this.DataDC.EtatVisualisation = EnumEtatVisualisationData.VueHierarchie;
            }
            else
            {
                this.DataDC.EtatVisualisation = EnumEtatVisualisationData.VueProjet;
            }

            this.OnPropertyChanged(EtatPropertyName);

        }
        catch (System.ServiceModel.CommunicationException e)
        {
            // A communication failure is logged and the project's persistence is invalidated
            // without a message. Any other exception is shown to the user and clears the
            // selection.
            this.IsLoading = false;
            Journal.EcrireException(e);
            this.GetSourceProjet().PersistanceProjet.Invalidate();
        }
        catch (System.Exception e)
        {
            this.IsLoading = false;
            Journal.EcrireException(e);
            Prompt.ShowException(e);
            this.GetSelecteurItemProjet().Deselectionner(true);
        }
        finally
        {
            // Runs on every exit after the start, including the exception paths, so the timer
            // started above is always stopped.
            WindowHelper.SetCursorNull();

            ChronometreManager.Arreter(this, PATH_PROJET);
            
        }
    }


    /// <summary>
    /// Returns false when any selected item is a model that the logged-in user can only read. A
    /// null or empty selection, or one with no models, returns true.
    /// </summary>
    private bool PeutChangerSelection()
    {
        var listeForeatchableOuRUClient = this.GetSelectedItemsProjet();

        var listModele = listeForeatchableOuRUClient?.OfType<ItemModeleDataVM>().ToList();

        if (listModele != null && listModele.Count > 0)
        {
            var listModeleLecture = listModele.Where(i => i.DroitUtilisateurLogued == EnumDroit.Lecture).ToList();
            if (listModeleLecture.Count > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The view switches to the hierarchy only when a HierarchieVM is selected and the publication
    /// tab is shown. Otherwise the view state is left as it is.
    /// </summary>
    private void OnHierarchieSelectionChanged(object expander, SelectionEventArgs args)
    {
        if (this.hierarchieSelector.SelectedItem is HierarchieVM && this.IsAfficherOngletPublication)
        {
            this.DataDC.EtatVisualisation = EnumEtatVisualisationData.VueHierarchie;
        }
        this.OnPropertyChanged(HierarchiePropertyName);

        this.NotifierEtatCommandes();
    }

    #region Méthodes privées
    internal Jeton GetJeton()
    {
        return this.GetPersistanceClient().Jeton;
    }

    /// <summary>
    /// Raising both names makes bound controls query CanSave and CanEdit again.
    /// </summary>
    internal void NotifierEtatCommandes()
    {
        this.OnPropertyChanged(CanSavePropertyName);
        this.OnPropertyChanged(CanEditPropertyName);
    }

    public int Count => this.Liste.Count;
    IElementBringIntoView IElementBringIntoView.ParentBringIntoView => this.Parent;
    public IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants => this.Liste;
    /// <summary>
    /// Expanding the item for bring-into-view sets IsOuvert, and there is no getter.
    /// </summary>
    bool IElementBringIntoView.IsExpanded { set => this.IsOuvert = value; }

    public bool IsTrouved { get => this.isFound; set => this.isFound = value; }
    public bool IsTrouvedOuEnfantIsTrouved { get => this.isFoundOrChildFound; set => this.isFoundOrChildFound = value; }
    #endregion
    #endregion

    #region Callback
    /// <summary>
    /// Called when another user changes the published folders. It keeps the selected hierarchy,
    /// deselects it, rebuilds the folder collection from the received data and sorts it. Then it
    /// reselects the hierarchy with the same full name, opening its direct parent. If that name no
    /// longer exists, nothing is selected.
    /// </summary>
    public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur)
    {
        var selectedHierarchie = this.hierarchieSelector.SelectedItem as HierarchieVM;
        this.hierarchieSelector.Deselectionner(true);

        this.ChargerDossiersPublies(dossiers.ToGroupePersistantList());


        this.DossiersPublied = new MyObservableDossierHierarchieCollectionBase(this.ObjetBinded.DossierPublies, this, this.GetUndoRedoManager(), this.hierarchieSelector);
        this.DossiersPublied.TrierDossiers();

        if (selectedHierarchie != null)
        {
            var rubriqueSelectionneeDeHierarchie = NomHelper.GetByNomOrDefault(this.DossiersPublied.GetToutesLesHierarchies(), selectedHierarchie.NomComplet, i => i.NomComplet);
            if (rubriqueSelectionneeDeHierarchie != null)
            {
                if (rubriqueSelectionneeDeHierarchie.GetParent() != null)
                {
                    rubriqueSelectionneeDeHierarchie.GetParent().IsOuvert = true;
                }

                rubriqueSelectionneeDeHierarchie.IsSelected = true;
            }
        }

        if (this.IsAfficherOngletPublication)
        {
            // The user is told the folders were reloaded, naming the user from the modifier's
            // token, only while the publication tab is shown.
            Prompt.ShowInformation(string.Format(Traduction.rs_ModelesPubliedRechargedCarVientEtreModifieParY, jetonModificateur.NomUtilisateur));
        }
    }




    /// <summary>
    /// Rebuilds the published folders from scratch. Each dictionary entry is loaded as a folder. An
    /// entry equal to one already added is merged by appending its models. Example: two entries for
    /// the same folder carrying models A and B give one folder holding A followed by B.
    /// </summary>
    private void ChargerDossiersPublies(GroupePersistantList groupePersistantList)
    {
        this.ObjetBinded.DossierPublies.Clear();

        foreach (GroupePersistantDico groupePersistantDico in groupePersistantList.OfType<GroupePersistantDico>())
        {
            var nouvelleRubriquePubliee = new DossierPublied(this.ObjetBinded, string.Empty);

            nouvelleRubriquePubliee.Charger(groupePersistantDico, EnumEnregistrerArgs.Web, false);

            var rubriquePublieeExistantes = this.ObjetBinded.DossierPublies.FirstOrDefault(i => i.IsEqualsComplet(nouvelleRubriquePubliee));
            if (rubriquePublieeExistantes == null)
            {
                this.ObjetBinded.DossierPublies.Add(nouvelleRubriquePubliee);
            }
            else
            {
                rubriquePublieeExistantes.Modeles.AddRange(nouvelleRubriquePubliee.Modeles);
            }
        }
    }

    /// <summary>
    /// Adds an item sent by another user. The work is queued on the UI dispatcher at ContextIdle
    /// priority. A hierarchy is stored and loaded, with a banner naming the sender when that
    /// succeeds. Every other type goes through AjouterItemProjet. The catch logs and shows
    /// exceptions raised while queuing the work.
    /// </summary>
    public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur)
    {
        var pd = conteneur;
        try
        {
            MyAppDispatcherHelper.BeginInvoquer(() =>
            {
                switch (pd.ItemProjetType)
                {
                    case EnumItemProjetType.Hierarchie:
                        if (this.StockerEtChargerHierarchie(pd, out var hierarchieVM, this))
                        {
                            this.DataDC.ManagerConfigurationDataVM.BandeauOscillant.AjouterElement(string.Format(Traduction.rs_RubriqueHierarchieXLocalementRCupereParY, hierarchieVM.NomComplet, pd.JetonModificateur.NomUtilisateur));

                        }
                        break;
                    default:
                        this.AjouterItemProjet(pd);
                        break;
                }


            }
                , DispatcherPriority.ContextIdle);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }
    #endregion
    #endregion
}
