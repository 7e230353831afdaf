/*
 * Renames project items and copies or pastes models through the system clipboard for the project
 * view-model. A rename must pass three checks: the name is unique among siblings, it is a valid
 * file name, and the item's lock can be re-edited. Only then is it pushed to history and the
 * project saved. Copy serializes the selected model into a string dictionary stored under
 * CLIP_FORMAT. Paste uses the stored key to decide which folders may receive it, then rebuilds the
 * model with fresh ids and names and records the whole paste as one undoable action.
 */
using App.Views;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface.Connexion.Parameter;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Extension.Data;
using MyKernel.BI.BI.Extension.Trigger.ETL;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>
    {
        #region Membres de IItemProjet
        /// <summary>
        /// Each failed check clears NomEnCoursRenommage, shows a prompt and returns before any
        /// action is created, so the item keeps its name. The comparison is case-sensitive:
        /// renaming to "Ventes" next to a sibling "Ventes" fails, but "ventes" passes.
        /// </summary>
        private void RenommerNom(IItemProjetVM<ItemProjetBase> element, string value)
        {
            // Uniqueness is checked among the siblings: the parent's list when the item has a
            // parent other than this project, else the root list. Siblings are compared by their
            // current name.
            if (System.Linq.Enumerable.Any((IEnumerable<IItemProjetVM<ItemProjetBase>>)(element.Parent != null && (object)element.Parent != this ? element.Parent.Liste : Liste), r => r != element && r.Nom == value.Trim()))
            {
                element.NomEnCoursRenommage = string.Empty;
                Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_NomDoiventEtreUniques);
                return;
            }

            // Runs only after uniqueness passes, so a duplicate name that is also an invalid file
            // name shows just the uniqueness warning.
            var retour = NomFichierValide.VerifierNom(value, false);
            if (!retour.IsOperationReussie)
            {
                element.NomEnCoursRenommage = string.Empty;
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }

            var retourVerrouillage = DemanderReeditionVerrouillageOrAnnuler(element, false);
            if (!retourVerrouillage.IsOperationReussie)
            {
                element.NomEnCoursRenommage = string.Empty;
                Prompt.ShowRetourAvecErreur(retourVerrouillage);
                return;
            }

            // AjouterEtDo records the rename and applies it, so it can be undone. The project is
            // saved only after the action has run.
            GetHistoryManager().AjouterEtDo(GetRenommerItemProjetAction(element, value));
            EnregistrerElementsProjet();
        }

        public ICommand AppliquerRenommageItemProjetCommand
        {
            get
            {
                // The command is created once and cached in its field, so every binding gets the
                // same instance.
                if (appliquerRenommageCommand == null)
                    appliquerRenommageCommand = new GalroVik.RUI.VueModele.DelegateCommand<IItemProjetVM<ItemProjetBase>>(ApplyRenommageItemProjetCommand_Execute, CanApplyRenommageItemProjetCommand_Execute);
                return appliquerRenommageCommand;
            }
        }
        private void ApplyRenommageItemProjetCommand_Execute(IItemProjetVM<ItemProjetBase> e)
        {
            // The pending name is compared to the current name before trimming. "Nom " therefore
            // differs from "Nom" and goes on to RenommerNom with "Nom", where the self-exclusion
            // in the uniqueness check lets it through.
            if (e == null || string.IsNullOrEmpty(e.NomEnCoursRenommage) || e.NomEnCoursRenommage == e.Nom)
                return;

            RenommerNom(e, e.NomEnCoursRenommage.Trim());
        }

        public ICommand ChercherModelesInvalidesCommand
        {
            get
            {
                if (chercherModelesInvalidesCommand == null)
                    chercherModelesInvalidesCommand = new GalroVik.RUI.VueModele.DelegateCommand(ChercherModelesInvalidesCommand_Execute, ChercherModelesInvalidesCommand_CanExecute);
                return chercherModelesInvalidesCommand;
            }
        }
        private bool ChercherModelesInvalidesCommand_CanExecute()
        {
            if (Liste == null)
                return false;

            // Walks the whole item tree, not just the root list. The command is enabled as soon as
            // one Modele-type item is an ItemModeleDataVM whose IsInterface is false.
            var retour = System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<ItemModeleDataVM>(ItemProjetHelper2.EnumererItems(Liste).Where(r => r.ItemProjetType == EnumItemProjetType.Modele)), r => !r.IsInterface);
            return retour;
        }
        private void ChercherModelesInvalidesCommand_Execute()
        {
            ListeSourceItemsProjet.ReplierTout();
        }

        public ICommand CopierItemProjetCommand
        {
            get
            {
                if (copierCommand == null)
                    copierCommand = new GalroVik.RUI.VueModele.DelegateCommand(CopierItemProjetCommand_Execute, CopierItemProjetCommand_CanExecute);
                return copierCommand;
            }
        }
        private void CopierItemProjetCommand_Execute()
        {
            if (SelectedItemProjet == null)
                return;

            // The cast relies on CanExecute, which allows only Modele-type selections.
            var copie = (Modele)SelectedItemProjet.ObjetBinded;
            var connexionParent = copie.GetConnexionBaseDeDonneeParent();

            // The group is keyed by the model key and filled with the NonTemporaire and Copie
            // flags. Paste rebuilds it with the same key.
            var list = new GroupePersistantDico(copie.Cle);
            copie.Enregistrer(list, EnumEnregistrerArgs.NonTemporaire | EnumEnregistrerArgs.Copie);

            // Récupérer les infos de serveur
            var configurationServeur = GetSourceProjetClient().Configuration;

            // Conserver le serveur, nom de la connexion et clé du modèle source
            var data = new Dictionary<string, string>();
            data.Add(nameof(ConfigurationServeur.Serveur), configurationServeur.Serveur);
            data.Add(nameof(SourceBase.Nom), GetSourceProjetClient().Nom);
            // A model under a datawarehouse connection is stored with the datawarehouse model key
            // instead of its own. Paste then applies the datawarehouse rule to it and accepts it
            // only under a datawarehouse database connection.
            data.Add("Cle", (connexionParent != null && connexionParent.IsDatawarehouse ? ModeleDataWareHouse.CLE_MODELE_DATAWAREHOUSE : copie.Cle));
            // The group is kept as an XML string so the clipboard dictionary holds only strings.
            data.Add("SerialisationGroupe", ConvertisseurToXML.ToStringXML(list));
            // File models also carry their data folder and, for local access, the server file
            // path. Paste needs both to copy the data files and to rewrite the path.
            if (copie.IsFichier)
            {
                var modeleFichier = copie as ModeleFichier;
                data.Add("Dossier", modeleFichier.GetNomDossierDataUnique());

                var accesLocal = modeleFichier.Configuration.AccesFichier as AccesLocal;
                if (accesLocal != null)
                {
                    data.Add("CheminFichier", accesLocal.CheminFichierServeur.GetPath(false));
                }
            }

            var clip = data;
            Clipboard.SetData(CLIP_FORMAT, clip);

            SetStatusMessage(string.Format(MyTranslation.FW.Traduction.rs_Modele0Copier, SelectedItemProjet.Nom));
        }

        private bool CopierItemProjetCommand_CanExecute()
        {
            var itemSource = SelectedItemProjet;
            if (itemSource == null || itemSource.ItemProjetType != EnumItemProjetType.Modele)
                return false;

            var itemModele = (ItemModeleDataVM)SelectedItemProjet;
            // Without a logged licence, copying is disabled.
            if (GetSourceProjetClient().LicenceLogged == null)
                return false;

            if (!GetSourceProjetClient().LicenceLogged.IsAutoriseCopierCollerModelesEtChamps(itemModele.ItemExtensionVM))
                return false;

            // Copying is also refused when the extension's commercial licence is invalid, the
            // model is locked, or inheritance marks it as not modifiable.
            return !(itemModele.ItemExtensionVM.IsLicenceCommercialeInvalide || itemModele.IsVerrouilled || !itemModele.ObjetBinded.InfoExtension.Heritage.IsItemModifiable);
        }
        public ICommand CollerItemProjetCommand
        {
            get
            {
                if (collerCommand == null)
                    collerCommand = new GalroVik.RUI.VueModele.DelegateCommand(CollerItemProjetCommand_Execute, CollerItemProjetCommand_CanExecute);
                return collerCommand;
            }
        }

        private bool CollerItemProjetCommand_CanExecute()
        {
            if (!Clipboard.ContainsData(CLIP_FORMAT))
                return false;

            // Any other clipboard content in this format falls through to false.
            if (Clipboard.GetData(CLIP_FORMAT) is Dictionary<string, string> clip)
            {
                var itemSource = GetSelectedDossier();
                if (itemSource == null)
                    return false;

                ConnexionBase connexionParent = null;
                // A null result means the folder has no connection parent, and connexionParent
                // stays null. True selects the database connection and false the web-service
                // connection.
                var isConnexionDatabase = itemSource.ObjetBinded.GetConnexionParentIsConnexionDatabase();
                if (isConnexionDatabase != null)
                {
                    if (isConnexionDatabase == true)
                        connexionParent = itemSource.ObjetBinded.GetConnexionBaseDeDonneeParent();
                    else connexionParent = itemSource.ObjetBinded.GetConnexionWebServiceParent();
                }

                // nameof(Modele.Cle) yields "Cle", the same entry written by copy. A dictionary
                // without that entry throws here.
                var cle = clip[nameof(Modele.Cle)];
                // Datawarehouse models and ETL update triggers may only go under a datawarehouse
                // database connection. Dimension and variable parameters may only go where there
                // is no connection. Table-creation models need a non-database connection, and
                // request or table interfaces need a non-datawarehouse database connection. Any
                // other key disables paste.
                if (cle.Equals(ModeleDataWareHouse.CLE_MODELE_DATAWAREHOUSE, StringComparison.OrdinalIgnoreCase) || cle.Equals(ModeleTriggerETL.TriggerETLCle.CLETRIGGERETL_ISUPDATE, StringComparison.OrdinalIgnoreCase))
                    return connexionParent != null && connexionParent.IsConnexionDatabase && connexionParent.IsDatawarehouse;
                else if (cle.Equals(ParameterDimensions.PARAMETER_DIMENSIONS_CLE, StringComparison.OrdinalIgnoreCase) || cle.Equals(ParameterVariables.PARAMETER_VARIABLES_CLE, StringComparison.OrdinalIgnoreCase))
                    return connexionParent == null;
                else if (cle.Equals(ModeleTable.TableCreationCle, StringComparison.OrdinalIgnoreCase))
                    return connexionParent != null && !connexionParent.IsConnexionDatabase;
                else if (cle.Equals(ModeleRequete.RequeteCleInterface, StringComparison.OrdinalIgnoreCase) || cle.Equals(ModeleTable.TableCleInterface, StringComparison.OrdinalIgnoreCase))
                    return connexionParent != null && !connexionParent.IsDatawarehouse && connexionParent.IsConnexionDatabase;
            }

            return false;
        }

        private void CollerItemProjetCommand_Execute()
        {
            Modele modele;

            var dossier = GetSelectedDossier();
            var connexionParent = ItemProjetHelper2.GetConnexionParent(dossier);

            if (connexionParent != null)
            {
                // The connection's lock is checked before anything is built, so a refusal leaves
                // the project untouched.
                var retourCheckVerrouillage = DemanderReeditionVerrouillageOrAnnuler(connexionParent, false);
                if (!retourCheckVerrouillage.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourCheckVerrouillage);
                    return;
                }
            }

            // The cast and the key lookups rely on CanExecute having validated the clipboard
            // content.
            var clip = (Dictionary<string, string>)Clipboard.GetData(CLIP_FORMAT);
            var persistanceSource = new GroupePersistantDico(clip["Cle"]);
            // The XML string is parsed back into the group and converted to its binary form for
            // CreerEtChargerModele.
            ConvertisseurFromXML.RemplirFromXML(persistanceSource, clip["SerialisationGroupe"]);
            modele = Dossier.CreerEtChargerModele(persistanceSource.ToGroupePersistantBinaire(), Nom, dossier.ObjetBinded, EnumProduitHelper.GetIsBuilderAndCo(EditeurRUI.Produit), EnumEnregistrerArgs.NonTemporaire | EnumEnregistrerArgs.Copie);

            modele.AffecterTableModeleSourceDW(ObjetBinded);

            // The copied name is replaced by one that NomHelper makes new within the target
            // folder, so the copy does not reuse the source model's name there.
            modele.Nom = NomHelper.NouveauNom(dossier.ObjetBinded, modele.Nom, false);

            // générer un new id pour tous les champs, pour ne pas avoir 2 fois le même id sur des champs 
            ChampHelper.EnumererArbreChamp(modele.ChampDestinations).ForEach(c => c.GenererNouvelId());
            // Joins, virtual links, requests and filters get new ids, and tables are reset for
            // copying, so nothing in the copy shares an id with the source.
            modele.Jointures.ForEach(j => j.GenererNouvelId());
            modele.LiensVirtuels.ForEach(lv => lv.GenererNouvelId());
            modele.Requetes.ForEach(r => r.GenererNouvelId());
            modele.Tables.ForEach(t => t.ReinitialisePourCopie());

            modele.FiltreWhere.Enumerer().ForEach(f => f.GenererNouvelId());
            modele.FiltreHaving.Enumerer().ForEach(f => f.GenererNouvelId());
            // A datawarehouse destination gets a fresh SQL table name generated for this model.
            if (modele.IsDestinationDW)
                modele.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(ObjetBinded.GenererNomTableSQL(modele, null)));

            // The model itself receives a new id before it is marked as loaded.
            ObjetBinded.GenererEtModifierId<ItemProjetBase>(modele, true, modele.Nom);
            modele.IsCharged = true;

            // Générer un nouveau nom index des champs destinations pour le projet
            var noms = System.Linq.Enumerable.ToList(ObjetBinded.RecuperNomsIndexProjet());
            // The size returned by GetTailleNomSQL is passed to every index-name generation.
            int tailleNom = ObjetBinded.GetDatawarehouse().GetTailleNomSQL();
            foreach (var champDest in ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().Where(c => c.IsDatawarehouse))
            {
                string nouveauNomIndex = ChampHelper.GetNomIndex(ObjetBinded, modele, noms, tailleNom);
                // Each generated name joins the list before the next field is processed. With two
                // datawarehouse fields, the second one's name is computed with the first one's
                // already taken, so both names differ.
                noms.Add(nouveauNomIndex);
                champDest.NomIndex = nouveauNomIndex;
            }

            // Si modele de file, vérifier si le serveur existe encore et qu'il appartient à ce dossier. Si c'est le cas, copier physiquement les fichiers.
            if (modele.IsFichier)
            {
                var modeleFichier = modele as ModeleFichier;
                // Files are copied only when the current server and project source name match the
                // clipboard, ignoring case. Otherwise the copy keeps its configuration and no
                // files are moved.
                if (GetSourceProjetClient().Configuration.Serveur.Equals(clip["Serveur"], StringComparison.OrdinalIgnoreCase) && GetSourceProjetClient().Nom.Equals(clip["Nom"], StringComparison.OrdinalIgnoreCase))
                {
                    var dossierSource = clip["Dossier"];
                    var dossierDestination = modeleFichier.GetNomDossierDataUnique();
                    GetPersistance().CopierFichiersDonneesPourModeleFichier(dossierSource, dossierDestination);

                    var accesLocal = modeleFichier.Configuration.AccesFichier as AccesLocal;
                    if (accesLocal != null)
                    {
                        var cheminPerteDataChargement = clip["CheminFichier"];
                        // The source folder name is replaced by the destination folder name,
                        // ignoring case. For example, with source "A" and destination "B", a path
                        // ending in "\A\f.csv" becomes "\B\f.csv".
                        accesLocal.CheminFichierServeur.StringToPath(StringHelper.Remplacer(cheminPerteDataChargement, dossierSource, dossierDestination, StringComparison.OrdinalIgnoreCase));
                    }
                }
            }

            GetSelecteurItemProjet().Deselectionner(true);

            var action = new AddItemProjetUndoRedo(this, modele, dossier, false, true);

            // The lock-flag change is attached to the add action, so undoing the paste also
            // reverts it.
            action.AddSousAction(new ChangerPropriete<ItemModeleDataVM, bool>(action.GetItemAjoute() as ItemModeleDataVM, (r, valeur) => r.ObjetBinded.IsVerrouilled = valeur, false, true, string.Empty));
            // A consolidation database connection gets a model-modified sub-action, and every
            // other connection gets a default-destination sub-action. Without a connection, no
            // sub-action is added.
            if (connexionParent != null)
            {
                if (connexionParent.ObjetBinded.IsConnexionDatabase)
                {
                    if ((connexionParent.ObjetBinded as ConnexionBaseDeDonnee).IsConsolidationDeConnexion)
                        action.AddSousAction(new ModeleModifiedAction(this, action.GetItemAjoute() as ItemModeleDataVM, false));
                    else
                        action.AddSousAction(new DefaultDestinationUndo(action.GetItemAjoute() as ItemModeleDataVM));
                }
                else
                    action.AddSousAction(new DefaultDestinationUndo(action.GetItemAjoute() as ItemModeleDataVM));
            }

            // The add and all its sub-actions form a single history entry.
            GetHistoryManager().AjouterEtDo(action);

            // The datawarehouse tab's connection list is collapsed when that tab is shown,
            // otherwise the root list.
            if (IsOngletDatawareHouseSelected)
                ItemProjetRegistry.ReplierTout(GetConnexion().Liste);
            else
                ItemProjetRegistry.ReplierTout(Liste);

            // The selection is copied to a list before clearing it, since changing IsSelected may
            // change what the enumeration returns. The new item then becomes the only selection.
            foreach (var item in GetSelectedItemsProjet().ToList())
                item.IsSelected = false;
            action.GetItemAjoute().IsSelected = true;
        }

        #endregion Membres de IItemProjet

        #region AjouterModele
        internal void AjouterModele(ItemModeleDataVM e)
        {
            // The model is handed to orchestratorModeles together with a callback that checks its
            // datawarehouse association.
            orchestratorModeles.Ajouter(e, () => VerifierAssocationDWModele(e, true, false, false, true, false));
        }

        internal void OnHierarchieSelectionChanged(ItemModeleDataVM e)
        {
            // A hierarchy selection change removes the model from orchestratorModeles.
            orchestratorModeles.Supprimer(e);
        }
        #endregion AjouterModele
    }
}
