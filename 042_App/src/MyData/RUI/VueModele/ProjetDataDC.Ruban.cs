/*
 * Supplies the ribbon commands of the project view-model: project options, the translations
 * editor, global sharing, and creating a connection, a folder or a model. Each command property
 * builds its DelegateCommand on first read and caches it in a commandeNN field, pairing an action
 * with an optional Can predicate. The predicates read the logged licence and user from
 * GetSourceProjetClient, the current SelectedItemProjet and whether the data warehouse tab is
 * active. The actions open windows through WindowManager.ShowWindow, build model objects, give
 * them ids through GenererEtModifierId on the Projet, and, for folders, apply the addition through
 * the undo/redo manager. NouveauDossier repeats the target-folder rules of
 * GetDossierSelectionneOuCourant inline.
 */
using App.Views;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface.MyEnum;
using MyException.BI.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC :
        VueModeleBase<ProjetData>, IDossierVM<ProjetData>, IItemProjetVM<ProjetData>, IAuthentificationPersistanceMySystemCallback
    {
        #region Methodes

        /// <summary>
        /// Resolves the folder that should receive a new item. On the data warehouse tab, the root
        /// from GetConnexion is used when nothing is selected or the selection is outside that tree.
        /// Otherwise a selection outside the project list falls back to this project itself.
        /// </summary>
        IDossierVM<Dossier> GetDossierSelectionneOuCourant()
        {
            // On the data warehouse tab the target must come from the tree under the root that
            // GetConnexion returns, never from the project list.
            if (IsOngletDatawareHouseSelected)
            {
                if (SelectedItemProjet == null)
                    return GetConnexion();

                // Membership test against the items ItemProjetHelper2.EnumererItems yields for the
                // connection root, keeping only IItemProjetVM<ItemProjetBase> entries so Contains
                // can compare them with SelectedItemProjet.
                if (ItemProjetHelper2.EnumererItems((IEnumerable<IItemProjetVM>)GetConnexion()).OfType<IItemProjetVM<ItemProjetBase>>().Contains(SelectedItemProjet))
                {
                    // A selected Projet item is replaced by its Parent; any other type is used as
                    // is. The cast on the next line requires the chosen item to implement
                    // IDossierVM<Dossier>.
                    var dos = (SelectedItemProjet.ItemProjetType != EnumItemProjetType.Projet) ? SelectedItemProjet : SelectedItemProjet.Parent;
                    return (IDossierVM<Dossier>)dos;
                }

                return GetConnexion();
            }

            // Outside the data warehouse tab the same test runs against this project's Liste.
            if (ItemProjetHelper2.EnumererItems((IEnumerable<IItemProjetVM>)Liste).OfType<IItemProjetVM<ItemProjetBase>>().Contains(SelectedItemProjet))
            {
                var dos = (SelectedItemProjet.ItemProjetType != EnumItemProjetType.Projet) ? SelectedItemProjet : SelectedItemProjet.Parent;
                return (IDossierVM<Dossier>)dos;
            }

            // When the selection is not found in Liste, the project itself serves as the target
            // folder.
            return this;
        }

        #endregion

        #region Commandes

        #region Rubando

        #region Projet Collapse

        /// <summary>
        /// Built once and cached in commande16, so every read returns the same command instance;
        /// its parameter is typed LogCategory.
        /// </summary>
        public ICommand OptionProjetCommand
        {
            get
            {
                return commande16 ?? (
                    commande16 = new DelegateCommand<LogCategory>(
                        VerifieImporterTableau, null, false
                    )
                );
            }
        }
        /// <summary>
        /// Ouvre la fenêtre des options du projet
        /// </summary>
        internal void VerifieImporterTableau(LogCategory projetVm)
        {
            // The command parameter is forwarded to the options editor together with the project's
            // persistence object.
            ProjetEditeurVM vm = new ProjetEditeurVM(this, GetSourceProjetClient().PersistanceProjet, projetVm);

            var win = new TabbedWindow(vm);

            WindowManager.ShowWindow(win, vm, true, true);
        }

        #endregion

        #region Onglet Acceuil

        public ICommand OuvrirTraductionFromRubanCommand
        {
            get
            {
                return commande17 ?? (
                    commande17 = new DelegateCommand(
                        OuvrirTraductionFromRuban
                    )
                );
            }
        }

        /// <summary>
        /// The translations editor receives this project and the project's undo/redo manager.
        /// </summary>
        void OuvrirTraductionFromRuban()
        {
            var vm = new TraductionsEditorVM(this, GetUndoRedoManager());
            var win = new TraductionWindow(vm);

            WindowManager.ShowWindow(win, vm, true, true);
        }

        public ICommand PartageGlobalCommand
        {
            get
            {
                return commande18 ?? (
                    commande18 = new DelegateCommand(
                        PartageGlobal, CanPartageGlobal
                    )
                );
            }
        }

        bool CanPartageGlobal()
        {
            // A null constructionModeleCache counts as unlocked.
            var a_isVerrouilled = constructionModeleCache != null && constructionModeleCache.IsVerrouilled;

            // Enabled only for a logged-in admin while the construction model is not locked;
            // GetSourceProjetClient is read once per condition.
            return GetSourceProjetClient().UtilisateurLogged != null && GetSourceProjetClient().IsUtilisateurLoggedAdmin && !a_isVerrouilled;
        }

        void PartageGlobal()
        {
            var vm = new ItemSharingViewModel(this, GetSourceProjetClient());
            var win = new ContextWindow(vm);

            WindowManager.ShowWindow(win, vm, true, true);
        }

        #region NouvelleConnexionCommand

        /// <summary>
        /// Gestion du menu Nouvelle Connexion du Projet
        /// </summary>
        public ICommand NouvelleConnexionCommand
        {
            get
            {
                return commande19 ?? (
                    commande19 = new DelegateCommand(
                        NouvelleConnexion, CanNouvelleConnexion
                    )
                );
            }
        }

        #region Methodes

        /// <summary>
        /// Active possibilité créer nouvelle connexion bdd ou web services selon la selection
        /// </summary>
        /// <returns>Boolean</returns>
        bool CanNouvelleConnexion()
        {
            // Without a logged licence nothing can be created.
            if (GetSourceProjetClient().LicenceLogged == null)
                return false;

            if (GetSourceProjetClient().LicenceLogged.IsAutoriseCreerDossierOuConnexion())
            {
                // Connections are never created from the data warehouse tab.
                if (IsOngletDatawareHouseSelected) return false;
                // With nothing selected the connection goes under the project root.
                if (SelectedItemProjet == null)
                    return true;
                // A selection inside an existing database connection cannot receive a nested
                // connection.
                if (ItemProjetHelper2.IsDansConnexionBaseDeDonnee(SelectedItemProjet))
                    return false;

                // Only DataWareHouse or Dossier items with no connection ancestor qualify; for
                // example, a Dossier under a ConnexionBaseDeDonnee returns false.
                return ExtensionsHelper.IsIn(SelectedItemProjet.ObjetBinded.ItemProjetType, new[] { EnumItemProjetType.DataWareHouse, EnumItemProjetType.Dossier }) && SelectedItemProjet.ObjetBinded.GetConnexionBaseDeDonneeParent() == null;
            }

            return false;
        }

        /// <summary>
        /// Permet la création de connexion d'après la selection
        /// </summary>
        void NouvelleConnexion()
        {
            // The edition is checked again when the command runs, and a warning is shown instead
            // of a silent return.
            if (!EnumEditionProduitHelper.IsAutoriseCreationConnexionDossierModele(GetEdition()))
            {
                Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_CreationConnexionsDossiersModelesBridedStarter);
                return;
            }

            ConnexionBaseDeDonnee connexionBaseDeDonnee;
            IItemProjetVM<ItemProjetBase> connexionBaseDeDonneeParent;

            // Counts every ConnexionBase in the whole project tree against the edition's limit; on
            // failure the error result is shown and nothing is created.
            var droitProjet = StarterHelper.HasNombreDeConnexionCorrect(GetEdition(), ItemProjetHelper.EnumererArbreOfType<ConnexionBase>(ObjetBinded.Liste), true);
            if (!droitProjet.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(droitProjet);
                return;
            }
            string nom;
            // The default name is made unique among the children of the target: the project when
            // nothing is selected, otherwise the selection, whose bound object must be a Dossier
            // for the cast.
            if (SelectedItemProjet == null)
                nom = NomHelper.NouveauNom((IEnumerable<ItemProjetBase>)ObjetBinded, MyTranslation.FW.Traduction.rs_NouvelleConnexion, false);
            else
                nom = NomHelper.NouveauNom((IEnumerable<ItemProjetBase>)(Dossier)SelectedItemProjet.ObjetBinded, MyTranslation.FW.Traduction.rs_NouvelleConnexion, false);

            // The parent view-model follows the same rule: the project root or the selected item.
            connexionBaseDeDonneeParent = SelectedItemProjet == null ? this : SelectedItemProjet;

            // Type-choice dialog; when ShowWindow returns false nothing has been created and the
            // method stops.
            var win = new ConnexionDialogVM(false, true, DataDC.GetBarresLateralesVisibles());

            if (!WindowManager.ShowWindow(win, win, true, true))
                return;

            // The selection is copied with ToList so that clearing IsSelected does not change the
            // sequence being enumerated.
            foreach (var item in GetSelectedItemsProjet().ToList())
            {
                ((ISelectable)item).IsSelected = false;
            }

            bool isConnexionBaseDeDonneeCree;

            // Web services get a ConnexionWebService and their own editor; every other type gets a
            // ConnexionBaseDeDonnee.
            if (win.SelectedTypeConnexion.Valeur.EnumTypeConnexion == DatabaseType.WebService)
            {
                var connexionWebService = new ConnexionWebService(nom, (Dossier)connexionBaseDeDonneeParent.ObjetBinded);
                connexionWebService.IsCharged = true;

                ((Projet)ObjetBinded).GenererEtModifierId<ItemProjetBase>(connexionWebService, false, connexionWebService.Nom);

                var vm = new ConnexionItemVM(connexionWebService, this, GetSourceProjetClient(), GetUndoRedoManager(), (IDossierVM<Dossier>)connexionBaseDeDonneeParent, ObjetBinded, GetSelecteurItemsProjet());
                // The creator edits the new connection with owner rights.
                vm.DroitUtilisateurLogued = EnumDroit.Proprietaire;

                // Held in a field only while the window is open, and reset to null once it closes.
                connexionWebServiceEdition = new ConnexionWebServiceEditionVM(true, vm, (IDossierVM<Dossier>)connexionBaseDeDonneeParent, vm, GetUndoRedoManager(), this, GetSourceProjetClient().Configuration);
                var win1 = new WebServiceParameterWindow(connexionWebServiceEdition);

                WindowManager.ShowWindow(win1, connexionWebServiceEdition, true, true);

                // The editor's answer decides whether the creation flow starts again at the end of
                // the method.
                isConnexionBaseDeDonneeCree = connexionWebServiceEdition.GetPrecedentDemande();

                connexionWebServiceEdition = null;
            }
            else
            {
                var cbd = new ConnexionBaseDeDonnee(nom, (Dossier)connexionBaseDeDonneeParent.ObjetBinded);
                cbd.IsCharged = true;

                connexionBaseDeDonnee = cbd;

                ((Projet)ObjetBinded).GenererEtModifierId<ItemProjetBase>(connexionBaseDeDonnee, false, connexionBaseDeDonnee.Nom);

                connexionBaseDeDonnee.ConnexionType = win.GetTypeConnexion();

                // For CDataConnectCloud the database object comes ready-made from the dialog and
                // only takes the connection's name; other types get a new database built by
                // BaseDeDonneeHelper for the chosen connection type.
                if (connexionBaseDeDonnee.ConnexionType == EnumConnexion.CDataConnectCloud)
                {
                    var baseDeDonneeCDataConnectCloud = win.BaseDeDonneeCDataConnectCloud;
                    baseDeDonneeCDataConnectCloud.Nom = nom;
                    connexionBaseDeDonnee.BaseDeDonnees.Add(baseDeDonneeCDataConnectCloud);
                }
                else
                {
                    var baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(nom, connexionBaseDeDonnee.ConnexionType);

                    connexionBaseDeDonnee.BaseDeDonnees.Add(baseDeDonnee);
                }

                var vm = new ConnexionItemVM(connexionBaseDeDonnee, this, GetSourceProjetClient(), GetUndoRedoManager(), (IDossierVM<Dossier>)connexionBaseDeDonneeParent, ObjetBinded, GetSelecteurItemsProjet());
                vm.DroitUtilisateurLogued = EnumDroit.Proprietaire;

                // Same pattern as the web service branch: the editor is kept in connexionEditor
                // for the window's lifetime, then cleared.
                connexionEditor = new ConnexionEditorVM(true, vm, (IDossierVM<Dossier>)connexionBaseDeDonneeParent, vm, GetUndoRedoManager(), this, true);
                var win1 = new ConnexionBaseDeDonneeWindow(connexionEditor);

                WindowManager.ShowWindow(win1, connexionEditor, true, true);

                isConnexionBaseDeDonneeCree = connexionEditor.IsPrecedentDemande();

                connexionEditor = null;
            }

            // When the editor asks for the previous step, the whole flow restarts by recursion,
            // but only if CanNouvelleConnexion still holds; each pass rechecks the edition and the
            // connection count.
            if (isConnexionBaseDeDonneeCree)
            {
                if (CanNouvelleConnexion())
                    NouvelleConnexion();
            }
        }

        #endregion

        #endregion

        #region NouveauDossierCommand

        /// <summary>
        /// Gestion du menu Nouveau Dossier du Projet
        /// </summary>
        public ICommand NouveauDossierCommand
        {
            get
            {
                return commande20 ?? (
                    commande20 = new DelegateCommand(
                        NouveauDossier, CanNouveauDossier
                    )
                );
            }
        }

        #region Methodes

        /// <summary>
        /// Active possibilité créer nouveau dossier d'après la selection
        /// </summary>
        /// <returns>Boolean</returns>
        bool CanNouveauDossier()
        {
            // No logged licence disables folder creation.
            if (GetSourceProjetClient().LicenceLogged == null)
                return false;

            if (GetSourceProjetClient().LicenceLogged.IsAutoriseCreerDossierOuConnexion())
            {
                if (SelectedItemProjet != null)
                {
                    // A selected Projet cannot hold the folder, so its Parent is the candidate
                    // container.
                    IItemProjetVM<ItemProjetBase> a_dossier = SelectedItemProjet.ItemProjetType != EnumItemProjetType.Projet ? SelectedItemProjet : SelectedItemProjet.Parent;

                    // Folders cannot be created inside a database connection tree.
                    if (ItemProjetHelper2.IsDansConnexionBaseDeDonnee(a_dossier))
                        return false;

                    // The modify right is checked on the resolved container, or on the project
                    // itself when nothing is selected.
                    return DroitChecker.PeutModifier(a_dossier.DroitUtilisateurLogued, null);
                }
                return DroitChecker.PeutModifier(DroitUtilisateurLogued, null);
            }

            return false;
        }

        /// <summary>
        /// Permet la création de nouveau dossier
        /// </summary>
        void NouveauDossier()
        {
            if (!EnumEditionProduitHelper.IsAutoriseCreationConnexionDossierModele(GetEdition()))
            {
                Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_CreationConnexionsDossiersModelesBridedStarter);
                return;
            }
            IDossierVM<Dossier> vmItemProjetParent;

            #region GetDossierSelectionneOuCourant

            // Inline copy of GetDossierSelectionneOuCourant; when changing the target rules, keep
            // both in step.
            if (IsOngletDatawareHouseSelected)
            {
                if (SelectedItemProjet == null)
                    vmItemProjetParent = GetConnexion();
                else if (ItemProjetHelper2.EnumererItems((IEnumerable<IItemProjetVM>)GetConnexion()).OfType<IItemProjetVM<ItemProjetBase>>().Contains(SelectedItemProjet))
                {
                    var dos = (SelectedItemProjet.ItemProjetType != EnumItemProjetType.Projet) ? SelectedItemProjet : SelectedItemProjet.Parent;
                    vmItemProjetParent = (IDossierVM<Dossier>)dos;
                }
                else
                    vmItemProjetParent = GetConnexion();
            }
            else
            {
                if (ItemProjetHelper2.EnumererItems((IEnumerable<IItemProjetVM>)Liste).OfType<IItemProjetVM<ItemProjetBase>>().Contains(SelectedItemProjet))
                {
                    var dos = (SelectedItemProjet.ItemProjetType != EnumItemProjetType.Projet) ? SelectedItemProjet : SelectedItemProjet.Parent;
                    vmItemProjetParent = (IDossierVM<Dossier>)dos;
                }
                else
                    vmItemProjetParent = this;
            }

            #endregion

            // The proposed name is unique among the target folder's bound children.
            var nom = NomHelper.NouveauNom((IEnumerable<ItemProjetBase>)vmItemProjetParent.ObjetBinded, MyTranslation.FW.Traduction.rs_Dossier, false);

            MyObservableItemProjetCollection objetBindedParentListe;
            // The sibling list is the target's Liste, or the project's own Liste when the target
            // is the project.
            if (vmItemProjetParent != null && vmItemProjetParent != this)
            {
                objetBindedParentListe = vmItemProjetParent.Liste;
            }
            else
                objetBindedParentListe = Liste;

            // Only Projet and Dossier names are collected, so a new folder may share its name with
            // a connection or a model.
            var projetParentListe = objetBindedParentListe.Where(a => a.ItemProjetType == EnumItemProjetType.Projet || a.ItemProjetType == EnumItemProjetType.Dossier).Select(a => a.Nom).ToList();
            // Validator for the input dialog: it returns an error result for a name already taken,
            // and null means the name is accepted.
            IRetourAvecErreur Unicite(string i_nom)
            {
                if (projetParentListe.Contains(i_nom))
                    return new RetourAvecErreur(MyTranslation.FW.Traduction.rs_VeuillezSaisirNomNonExistant);

                return null;
            }

            if (Prompt.ShowInputDialog(MyTranslation.FW.Traduction.rs_VeuillezSaisirNomDossier, MyTranslation.FW.Traduction.rs_NomDossier, nom, out string a_nom, null, Unicite))
            {
                // Checked again after the dialog closes; an empty or taken name abandons creation
                // without a message.
                if (projetParentListe.Contains(a_nom) || string.IsNullOrEmpty(a_nom))
                    return;

                a_nom = a_nom.Trim();

                // The new Dossier is built with the target's bound Dossier as parent, then gets
                // its id from the Projet.
                var dossierData = new Dossier((Dossier)vmItemProjetParent.ObjetBinded)
                {
                    Nom = a_nom
                };
                ((Projet)ObjetBinded).GenererEtModifierId<ItemProjetBase>(dossierData, false, dossierData.Nom);
                // The current selection is cleared before the undo entry is created.
                GetSelecteurItemsProjet().Deselectionner(true);

                // The addition is wrapped in an AddItemProjetUndoRedo; AjouterEtDo both records it
                // and applies it, and the added item is made visible before that.
                var undo = new AddItemProjetUndoRedo(this, dossierData, vmItemProjetParent, false, true);

                ((ISelectable)undo.GetItemAjoute()).IsVisible = true;

                GetUndoRedoManager().AjouterEtDo(undo);

                // The registry is refreshed with the root list of the active tab: the connection
                // list on the data warehouse tab, otherwise the project list.
                if (IsOngletDatawareHouseSelected)
                    ItemProjetRegistry.Enregistrer(GetConnexion().Liste);
                else
                    ItemProjetRegistry.Enregistrer(Liste);

                // Deselection de tous
                foreach (var item in GetSelectedItemsProjet().ToList())
                {
                    ((ISelectable)item).IsSelected = false;
                }

                ((ISelectable)undo.GetItemAjoute()).IsSelected = true;
            }
        }

        #endregion

        #endregion

        #region NouveauModeleCommand

        /// <summary>
        /// Gestion du menu Nouveau Modèle du Projet
        /// </summary>
        public ICommand NouveauModeleCommand
        {
            get
            {
                return commande21 ?? (
                    commande21 = new DelegateCommand(
                        NouveauModele, CanNouveauModele
                    )
                );
            }
        }

        #region Methodes

        /// <summary>
        /// Active possibilité créer nouveau modèle d'après la selection
        /// </summary>
        /// <returns>Boolean</returns>
        bool CanNouveauModele()
        {
            // On the data warehouse tab with no selection, the connection root stands in for the
            // selected item.
            var item = SelectedItemProjet;

            if (item == null && IsOngletDatawareHouseSelected)
            {
                item = GetConnexion();
            }

            if (item != null)
            {
                // No model can be created inside a database connection tree.
                if (ItemProjetHelper2.IsDansConnexionBaseDeDonnee(item))
                    return false;

                // The item counts as a layer when it has a connection parent; this chooses between
                // the licence rule for connection models and the one for file models.
                var isCouche = ItemProjetHelper2.GetConnexionParent((IItemProjetVM)item) != null;

                // The extension info of the selection is passed to both licence rules.
                var infoExtensions = GetInfoExtensionsSelection();

                bool autorise = isCouche
                    ? GetSourceProjetClient().LicenceLogged.IsAutoriseCreerModeleConnexion(infoExtensions, IsOngletDatawareHouseSelected)
                    : GetSourceProjetClient().LicenceLogged.IsAutoriseCreerModeleFichier(infoExtensions, IsOngletDatawareHouseSelected);

                if (!autorise)
                    return false;

                // Projet checks its parent's right, Dossier and Connexion check their own, and
                // DataWareHouse is allowed only on the data warehouse tab; any other type falls
                // through to the last line.
                switch (item.ItemProjetType)
                {
                    case EnumItemProjetType.Projet:
                        return DroitChecker.PeutModifier(item.Parent.DroitUtilisateurLogued, null);
                    case EnumItemProjetType.Dossier:
                    case EnumItemProjetType.Connexion:
                        return DroitChecker.PeutModifier(item.DroitUtilisateurLogued, null);
                    case EnumItemProjetType.DataWareHouse: return IsOngletDatawareHouseSelected;
                }
            }
            // With no item, or an unmatched type, creation is allowed only on the data warehouse
            // tab and only with modify rights on the project.
            return IsOngletDatawareHouseSelected && DroitChecker.PeutModifier(DroitUtilisateurLogued, null);
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
