/*
 * Handles the notices a collaboration server pushes to an open data project: other users locking,
 * unlocking, saving or renaming items, mapping-table and ETL lock changes, project-wide
 * modifications and forced disconnections. Several callbacks first compare the notice's project
 * name or id with the bound project and ignore a mismatch. Most of the work is handed to
 * MyAppDispatcherHelper.BeginInvoquer at ContextIdle priority. A model lock spreads recursively
 * both to the models that use the locked one and to the models it uses, each carrying the remote
 * token as a blocker; unlocking removes those blockers along the same relations. Failures are
 * written to Journal and shown with Prompt; the file also holds helpers for impact summaries,
 * audit filtering and the publication run.
 */
using App.Views;
using MyCore.FW.Classe;
using MyCore.FW.Events;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface.Interface;
using IxbeRix.Data;
using IxbeRix.Data.Executeur.Impact;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Interface;
using MyETL.Engine.ETLMapping.Modele;
using MyETL.Engine.Orchestrateur;
using MyETL.Engine.Work;
using MyFile.Data;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Comparaison.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Extension;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.Modele;
using GalroVik.FW.Utilitaire;
using GalroVik.FW.Win.Helper;
using GalroVik.RUI;
using GalroVik.RUI.Command;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Converter;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MyData.RUI.VueModele;

public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>
{
    #region Callback Architecture Hote

    /// <summary>
    /// Removes this project when another user deletes it. A notice for any other project returns at
    /// once; the deletion itself is handed to the dispatcher at ContextIdle priority.
    /// </summary>
    public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur)
    {
        try
        {
            if (conteneur.JetonModificateur.NomProjet != ObjetBinded.NomComplet)
                return;

            MyAppDispatcherHelper.BeginInvoquer(() =>
            {
                DataDC.SupprimerProjetData(conteneur.JetonModificateur.NomProjet);
            }, DispatcherPriority.ContextIdle);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// The id is looked up among model items first, then data-file connections, then folders, and
    /// only the first match is marked in use by the remote user. An id that matches none of them
    /// leaves only the rights refresh done.
    /// </summary>
    public void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur)
    {
        try
        {
            if (jetonModificateur.NomProjet != ObjetBinded.NomComplet)
                return;

            // Rights are refreshed for every notice about this project, before the lookup, so even
            // an unknown id triggers it; a null connexionEditor skips the refresh.
            connexionEditor?.MettreAJourDroits();

            ItemModeleDataVM item = GetItemModeleDataVM(idItem);

            if (item != null)
            {
                item.Collaboratif.IsUtilised = true;
                item.Collaboratif.SetModificateur(jetonModificateur);
                item.GetHierarchieVM()?.MettreAJourHierarchie_();


                // Only model items spread the lock: first to the models that use this one, then to
                // the models it uses.
                VerrouillerModelesUtlisants(item.ObjetBinded, jetonModificateur);

                VerrouillerDossiersEnAmont(item.ObjetBinded, jetonModificateur);

                return;
            }

            ConnexionItemVM conn = GetItemFichierData(idItem);

            if (conn != null)
            {
                conn.Collaboratif.IsUtilised = true;
                conn.Collaboratif.SetModificateur(jetonModificateur);
                return;
            }

            DossierPresenter dossier = GetDossierDataVM(idItem) as DossierPresenter;

            if (dossier != null)
            {
                dossier.Collaboratif.IsUtilised = true;
                dossier.Collaboratif.SetModificateur(jetonModificateur);

                return;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// Mirrors the lock: the item is no longer in use and its modifier goes back to this session's
    /// own token from GetJeton. Only model items also drop the remote token as a blocker and spread
    /// the unlock along model relations.
    /// </summary>
    public void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur)
    {
        try
        {
            if (jetonModificateur.NomProjet != ObjetBinded.NomComplet)
                return;

            connexionEditor?.MettreAJourDroits();

            ItemModeleDataVM item = GetItemModeleDataVM(idItem);

            if (item != null)
            {
                item.Collaboratif.IsUtilised = false;
                item.Collaboratif.SetModificateur(GetJeton());
                item.Collaboratif.RemoveBlocker(jetonModificateur);

                DeverrouillerModelesUtlisants(item.ObjetBinded, jetonModificateur);

                DeverrouillerDossiersEnAmont(item.ObjetBinded, jetonModificateur);


                // The icon is refreshed only for model items, after the blockers have been removed
                // along both relations.
                item.MettreAJourIconeModele();

                return;
            }

            ConnexionItemVM conn = GetItemFichierData(idItem);

            if (conn != null)
            {
                conn.Collaboratif.IsUtilised = false;
                conn.Collaboratif.SetModificateur(GetJeton());
                return;
            }

            DossierPresenter dossier = GetDossierDataVM(idItem) as DossierPresenter;

            if (dossier != null)
            {
                dossier.Collaboratif.IsUtilised = false;
                dossier.Collaboratif.SetModificateur(GetJeton());

                return;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// Publication lock: the flag is raised and the tooltip names the remote user, but only for a
    /// token of this project.
    /// </summary>
    public void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur)
    {
        if (jetonModificateur.NomProjet != ObjetBinded.NomComplet)
            return;

        IsPublicationVerrouilled = true;
        ToolTipCadenatPublication = string.Format(Traduction.rs_PublicationPeutPasEtreModifieeCarUtiliseParX, jetonModificateur.NomUtilisateur);
    }

    /// <summary>
    /// Unlike the lock, no project check is made here, so any call clears the flag and empties the
    /// tooltip.
    /// </summary>
    public void CallBack_DeverrouillerModelesPublied()
    {
        IsPublicationVerrouilled = false;
        ToolTipCadenatPublication = string.Empty;
    }

    /// <summary>
    /// Renames the first table whose name equals ancienNom; if several tables share that name only
    /// the first changes, and an unknown name does nothing.
    /// </summary>
    public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom)
    {
        MyAppDispatcherHelper.BeginInvoquer(() =>
        {
            TableCorrespondance tableData = ObjetBinded.TablesCorrespondance.Where(el => el.Nom == ancienNom).FirstOrDefault();

            if (tableData != null)
            {
                tableData.Nom = nouveauNom;
            }
        }, DispatcherPriority.ContextIdle);
    }

    /// <summary>
    /// The table leaves the project's list; an unknown name does nothing.

    /// </summary>
    public void CallBack_SupprimerTableCorrespondance(string nomTableCorresp)
    {
        MyAppDispatcherHelper.BeginInvoquer(() =>
        {
            TableCorrespondance tableData = ObjetBinded.TablesCorrespondance.Where(el => el.Nom == nomTableCorresp).FirstOrDefault();

            if (tableData != null)
            {
                ObjetBinded.TablesCorrespondance.Remove(tableData);
            }
        }, DispatcherPriority.ContextIdle);
    }

    /// <summary>
    /// Unlike the rename, save and delete callbacks, the table is built, loaded from the group and
    /// appended right away, without going through the dispatcher.
    /// </summary>
    public void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe)
    {
        var table = new TableCorrespondance(tableNom);

        table.Charger(groupe);

        ObjetBinded.TablesCorrespondance.Add(table);
    }

    /// <summary>
    /// Reloads the first table with that name from the group; the null-conditional call makes an
    /// unknown name a no-op.
    /// </summary>
    public void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe)
    {
        MyAppDispatcherHelper.BeginInvoquer(() =>
        {
            TableCorrespondance table = ObjetBinded.TablesCorrespondance.Where(el => el.Nom == tableNom).FirstOrDefault();
            table?.Charger(groupe);
        }, DispatcherPriority.ContextIdle);
    }

    /// <summary>
    /// Both table-lock callbacks share SetAcceptationVerrouillageTransverse: false for unlock, true
    /// for lock, passing the remote token along.
    /// </summary>
    public void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur)
    {
        SetAcceptationVerrouillageTransverse(false, jetonModificateur);
    }

    public void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur)
    {
        SetAcceptationVerrouillageTransverse(true, jetonModificateur);
    }

    /// <summary>
    /// Both ETL-management lock callbacks share SetIsModificationGestionETLVerrouillee in the same
    /// way: false for unlock, true for lock.
    /// </summary>
    public void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur)
    {
        SetIsModificationGestionETLVerrouillee(false, jetonModificateur);
    }

    public void CallBack_VerrouillerGestionETL(Jeton jetonModificateur)
    {
        SetIsModificationGestionETLVerrouillee(true, jetonModificateur);
    }

    /// <summary>
    /// Applies rights and state saved by another user. When the id is this project's own, rights
    /// and visibility are reapplied and the save context picks the follow-up. Any other id is
    /// treated as a folder or data file of this project.
    /// </summary>
    public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement)
    {
        try
        {
            MyAppDispatcherHelper.BeginInvoquer(() =>
            {
                if (ObjetBinded.Identifiant == idItem)
                {
                    // An empty rights group keeps the current rights; the reload and recomputation
                    // below still run.
                    if (!nouveauxDroits.IsEmpty())
                        ObjetBinded.Droit.Charger(nouveauxDroits);

                    ChargerModelesCyritiaETMiseAJourModelesObsoletes();

                    CalculerProprieteDroit();

                    DataDC.MettreAJourIsCreationEnabled();

                    // Any other save context skips the follow-up but still reaches the shared
                    // refresh and the notice naming the remote user.
                    switch (contexteEnregistrement)
                    {
                        case EnumContexteEnregistrement.EnregistrementData:
                            {
                                SetDroitCfn(nouveauxDroits, jetonModificateur);
                                break;
                            }

                        case EnumContexteEnregistrement.EnregistrementFinETL:
                            {
                                // An execution may have filled the published models: their
                                // folders are computed again before the shared execution step.
                                CalculerPublicationDossier();

                                ExecutionCfn(nouveauxDroits, jetonModificateur);
                                break;
                            }
                    }
                    DataDC.MettreAJourIsenregistrementEnCoursEnabled();
                    DataDC.NotifierSessionAutreUtilisateur(string.Format(Traduction.rs_ProjetEnregistreParX, jetonModificateur.NomUtilisateur));
                }
                else
                {
                    // For a folder or data file, only the save-in-progress state is refreshed; no
                    // notice is shown to the user.
                    DataDC.MettreAJourIsenregistrementEnCoursEnabled();
                    // An id that matches no folder or data file is ignored.
                    IDossierVM<Dossier> dossier = GetDossierDataVM(idItem);
                    if (dossier != null && !nouveauxDroits.IsEmpty())
                        dossier.ObjetBinded.Droit.Charger(nouveauxDroits);
                    // Visibility is reapplied for a found item even when the rights group was
                    // empty and nothing was loaded.
                    if (dossier != null)
                        GererVisibiliteSelonGestionDroits(dossier);
                }
            }, DispatcherPriority.ContextIdle);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// Applies a remote rename. Only an id equal to this project's own id renames this project;
    /// any other id is ignored.
    /// </summary>
    public void CallBack_RenommerItem(string idItem, string nom)
    {
        try
        {
            // The id check runs before anything is queued, so a mismatching id never reaches the
            // dispatcher.
            if (ObjetBinded.Identifiant != idItem)
                return;

            MyAppDispatcherHelper.BeginInvoquer(() =>
            {
                ObjetBinded.Nom = nom;
                OnPropertyChanged(nameof(ObjetBinded.NomComplet));
                // The name came from another user, so the project is not left flagged as modified
                // here.
                ObjetBinded.IsModified = false;
                // The notice names DataDC.NomUtilisateurLogged, since this callback receives no
                // token for the remote user.
                DataDC.NotifierSessionAutreUtilisateur(string.Format(Traduction.rs_ProjetRenommeParX, DataDC.NomUtilisateurLogged));
            }, DispatcherPriority.ContextIdle);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// Appelée lorsque le serveur demande à l'utilisateur de se déconnecter.
    /// </summary>
    public void CallBack_DemanderUtilisateurDeconnecter()
    {
        try
        {
            // Only a message is shown; nothing here saves, closes or disconnects the project.
            Prompt.ShowInformation(string.Format(Traduction.rs_EnregistrerEtFermer, Editeur.GetNomProduit(EnumProduit.Data, true)));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    #endregion

    #region Callback Persistance

    /// <summary>
    /// Reacts to a faulted server connection only when this project is the one selected in DataDC;
    /// false makes the user see the connection-lost notice before disconnection.
    /// </summary>
    public void OnFaulted()
    {
        try
        {
            if (DataDC.SelectedProjetData == this)
            {
                DecoProjectByCrash(false);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// isDeconnexionDemandee true skips the connection-lost notice; either way DeconnecterProjet
    /// runs on the dispatcher. OnFaulted passes false, ProjetModified and
    /// CallBack_DeconnecterUtilisateur pass true.
    /// </summary>
    private void DecoProjectByCrash(bool isDeconnexionDemandee)
    {
        MyAppDispatcherHelper.BeginInvoquer(() =>
        {
            if (!isDeconnexionDemandee)
                Prompt.ShowInformation(Traduction.rs_DecoAutomatiqueProjetQueDataEstUtiliseConnexionPerdue);
            DataDC.DeconnecterProjet(false, false, false);
        }, DispatcherPriority.ContextIdle);
    }

    #endregion

    #region Fonctions Privées

    /// <summary>
    /// Depth first: for each model that uses the given one, its own users are handled first, then
    /// it is marked in use, given the remote modifier and blocker, and its upstream models are
    /// locked. Example: if GetModelesUtlisant(A) yields B and GetModelesUtlisant(B) yields C,
    /// locking A handles C before B.
    /// </summary>
    private void VerrouillerModelesUtlisants(Modele projet, Jeton jetonModificateur)
    {
        foreach (Modele modele in ObjetBinded.GetModelesUtlisant(projet))
        {
            VerrouillerModelesUtlisants(modele, jetonModificateur);

            ItemModeleDataVM item = GetItemModeleDataVM(modele.Identifiant);

            if (item != null)
            {
                item.Collaboratif.IsUtilised = true;
                item.Collaboratif.SetModificateur(jetonModificateur);
                item.Collaboratif.AddBlocker(jetonModificateur);
                item.GetHierarchieVM()?.MettreAJourHierarchie_();
            }

            VerrouillerDossiersEnAmont(modele, jetonModificateur);
        }
    }

    /// <summary>
    /// Walks ModelesUtilised, adding the remote token as a blocker. The walk goes deeper only
    /// through models that have an item in this project; a model with no item ends that branch.
    /// </summary>
    private void VerrouillerDossiersEnAmont(Modele modele, Jeton jetonModificateur)
    {
        foreach (Modele modeleInRelation in modele.ModelesUtilised)
        {
            ItemModeleDataVM dossierData = GetItemModeleDataVM(modeleInRelation.Identifiant);

            if (dossierData != null)
            {
                dossierData.Collaboratif.AddBlocker(jetonModificateur);
                dossierData.Collaboratif.SetModificateur(jetonModificateur);
                dossierData.GetHierarchieVM()?.MettreAJourHierarchie_();
                VerrouillerDossiersEnAmont(modeleInRelation, jetonModificateur);
            }
        }
    }

    /// <summary>
    /// Selection is made to follow the item's visibility, then the user is told which model another
    /// user changed.
    /// </summary>
    private static void DissocierModele(ItemModeleDataVM item, Jeton jetonModificateur)
    {
        item.IsSelected = item.IsVisible;
        Prompt.ShowInformation(string.Format(Traduction.rs_LeModeleXEteRechargCarVientEtreModifieY, item.Nom, jetonModificateur.NomUtilisateur));
    }

    /// <summary>
    /// Recurses through folders and data files so every model below gets its icon and public access
    /// refreshed; a container refreshes its own access and lock state after its children. Other
    /// item types are left untouched.
    /// </summary>
    private static void MettreAJourProprieteDeveloppeur(IItemProjetVM item)
    {
        switch (item.ItemProjetType)
        {
            case EnumItemProjetType.Modele:
                {
                    ItemModeleDataVM modele = (ItemModeleDataVM)item;
                    modele.MettreAJourIconeModele();
                    modele.MettreAJourAccesPublic();
                    break;
                }
            case EnumItemProjetType.FichierData:
                {
                    ConnexionItemVM connexion = (ConnexionItemVM)item;

                    foreach (IItemProjetVM sub in connexion.Liste)
                    {
                        MettreAJourProprieteDeveloppeur(sub);
                    }

                    connexion.RefreshState();

                    connexion.MettreAJourAccesPublic();
                    connexion.MettreAJourVerrouillage();
                    break;
                }
            case EnumItemProjetType.Dossier:
                {
                    DossierPresenter dossier = (DossierPresenter)item;

                    foreach (IItemProjetVM sub in dossier.Liste)
                    {
                        MettreAJourProprieteDeveloppeur(sub);
                    }

                    dossier.MettreAJourAccesPublic();
                    dossier.MettreAJourVerrouillage();
                    break;
                }
        }
    }

    /// <summary>
    /// Same walk as the lock, but each user model drops the remote blocker and gets this session's
    /// token back as modifier.
    /// </summary>
    private void DeverrouillerModelesUtlisants(Modele projet, Jeton jetonModificateur)
    {
        foreach (Modele modele in ObjetBinded.GetModelesUtlisant(projet))
        {
            DeverrouillerModelesUtlisants(modele, jetonModificateur);
            ItemModeleDataVM item = GetItemModeleDataVM(modele.Identifiant);

            if (item != null)
            {
                item.Collaboratif.IsUtilised = false;
                item.Collaboratif.SetModificateur(GetJeton());
                item.Collaboratif.RemoveBlocker(jetonModificateur);
                item.GetHierarchieVM()?.MettreAJourHierarchie_();
            }

            DeverrouillerDossiersEnAmont(modele, jetonModificateur);
        }
    }

    /// <summary>
    /// Unlike the lock walk, recursion comes first and goes through every used model, even those
    /// with no item here; only the blocker is removed, the modifier is left as it is.
    /// </summary>
    private void DeverrouillerDossiersEnAmont(Modele modele, Jeton jetonModificateur)
    {
        foreach (Modele modeleInRelation in modele.ModelesUtilised)
        {
            DeverrouillerDossiersEnAmont(modeleInRelation, jetonModificateur);
            ItemModeleDataVM dossierData = GetItemModeleDataVM(modeleInRelation.Identifiant);

            if (dossierData != null)
            {
                dossierData.Collaboratif.RemoveBlocker(jetonModificateur);
                dossierData.GetHierarchieVM()?.MettreAJourHierarchie_();
            }
        }
    }

    /// <summary>
    /// Flattens the tree with ItemProjetHelper2.Aplatir, keeps folders and data files only, and
    /// returns the first whose bound object's Identifiant equals the id, or null. Model items are
    /// never returned.
    /// </summary>
    private IDossierVM<Dossier> GetDossierDataVM(string idDossier)
    {
        IDossierVM<Dossier> itemFound = null;

        foreach (IItemProjetVM item in ItemProjetHelper2.Aplatir(Liste).Where(it => it.ItemProjetType is EnumItemProjetType.Dossier or EnumItemProjetType.FichierData))
        {
            if (item.ItemProjetType == EnumItemProjetType.FichierData)
            {
                ConnexionItemVM itemFile = (ConnexionItemVM)item;

                if (itemFile.ObjetBinded.Identifiant == idDossier)
                {
                    itemFound = itemFile;
                    break;
                }
            }

            if (item.ItemProjetType == EnumItemProjetType.Dossier)
            {
                DossierPresenter dossierData = (DossierPresenter)item;

                if (dossierData.ObjetBinded.Identifiant == idDossier)
                {
                    itemFound = dossierData;
                    break;
                }
            }
        }

        return itemFound;
    }

    /// <summary>
    /// The diffusion, scheduling, FTP, OneDrive, OAuth, center, connection-id, error-email and
    /// dashboard callbacks below have empty bodies, so those notices change nothing in this view
    /// model.
    /// </summary>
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

    public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur)
    {
    }

    public void CallBack_SupprimerProgrammation(string identifiant)
    {
    }

    /// <summary>
    /// SMTP settings are reloaded from the group right away, with no project check and no
    /// dispatcher.
    /// </summary>
    public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe)
    {
        ObjetBinded.ServeurSMTP.Charger(groupe);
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

    public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur)
    {
    }

    public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur)
    {
    }

    /// <summary>
    /// Compared with the short Nom, not NomComplet as the other callbacks do. The user is always
    /// informed. The changes that the server announces (an extension imported or removed, the models'
    /// identifiers updated) then close the project without the connection-lost notice, since the copy
    /// open here is out of date, as the message told the user.
    /// </summary>
    public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur)
    {
        if (nomProjet != ObjetBinded.Nom)
            return;
        
        Prompt.ShowInformation(origineModification.ToMessageProjetModifiedConsequence(EnumProduit.Data, jetonModificateur));

        if ((origineModification == EnumProjetOrigineModification.ImportExtension) ||
            (origineModification == EnumProjetOrigineModification.MajIdentifiantsModels) ||
            (origineModification == EnumProjetOrigineModification.SuppressionExtension))
        {
            DecoProjectByCrash(true);
        }
    }

    #endregion

    /// <summary>
    /// Always answers true to the server's liveness query.
    /// </summary>
    public bool CallBack_IsUtilisateurVivant() => true;

    public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton)
    {
    }


    public void CallBack_IsAlive()
    {
    }

    /// <summary>
    /// A server-requested disconnect passes true, so the project closes without the connection-lost
    /// notice.
    /// </summary>
    public void CallBack_DeconnecterUtilisateur()
    {
        try
        {
            DecoProjectByCrash(true);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// Case-insensitive substring match on Nom; isRechercherGroupe does not change the result, and
    /// an empty search string matches every project.
    /// </summary>
    public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
    {
        return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Null when no model item has that id; otherwise the item's index references.
    /// </summary>
    internal UsageInfo HierarchieProjetDataWithModele(string identifiantModele)
    {
        return GetItemModeleDataVM(identifiantModele)?.GetIndexReferences();
    }

    /// <summary>
    /// Returns an empty list when the id matches no model item. Otherwise the two entries hold
    /// lambdas, so the direct and effect descendant counts are computed only when read.
    /// </summary>
    internal List<ImpactEtDependanceItemResume> GetItemsResumeNbDependants(string identifiantProjetData)
    {
        List<ImpactEtDependanceItemResume> listeItemResumeNbDependants = new List<ImpactEtDependanceItemResume>();

        UsageInfo hierarchieData = HierarchieProjetDataWithModele(identifiantProjetData);

        if (hierarchieData != null)
        {
            var impact = hierarchieData.GetImpact();

            listeItemResumeNbDependants.Add(new ImpactEtDependanceItemResume(EnumImpactEtDependanceTypeItemResume.ModelesDescendantDirecte, () => impact.GetNombreModelesSousHierarchieDirecte()));
            listeItemResumeNbDependants.Add(new ImpactEtDependanceItemResume(EnumImpactEtDependanceTypeItemResume.ModelesDescendantEffets, () => impact.GetNombreModelesSousHierarchieEffet()));
        }

        return listeItemResumeNbDependants;
    }

    /// <summary>
    /// Lazy filter. An audit carrying this project's id is yielded and ends the enumeration at
    /// once, so later audits are not examined. Otherwise audits with no model id are skipped, and
    /// those whose model is in this project's hierarchy are yielded. Example: [a (model in
    /// hierarchy), b (this project), c] yields a, then b, then stops.
    /// </summary>
    internal IEnumerable<AuditUtilisateur> GetAuditsUtilisateurInclus(IEnumerable<AuditUtilisateur> collectionAuditUtilisateurs)
    {
        foreach (AuditUtilisateur auditUtilisateur in collectionAuditUtilisateurs)
        {
            if (((IIdentifiable)ObjetBinded).Identifiant == auditUtilisateur.IdentifiantProjet)
            {
                yield return auditUtilisateur;
                yield break;
            }

            if (string.IsNullOrEmpty(auditUtilisateur.IdentifiantModele))
                continue;

            if (HierarchieProjetDataWithModele(auditUtilisateur.IdentifiantModele)?.ExisteDansHierarchie() == true)
            {
                yield return auditUtilisateur;
            }
        }
    }

    internal UsageInfo GetHierarchieVM(Modele modele)
    {
        return HierarchieProjetDataWithModele(modele.Identifiant);
    }

    /// <summary>
    /// Flips the flag and refreshes the menu label so it shows the new state.
    /// </summary>
    public void SwitchIsCreerTableAVide()
    {
        IsCreerTableAVide = !IsCreerTableAVide;
        DataDC.RafraichirLibelleMenuCreerTableAVide();
    }

    /// <summary>
    /// Publication check is deferred in a lambda so the orchestrator decides when it runs: the
    /// model is loaded then, as its publication reads it.
    /// </summary>
    private (ItemModeleDataVM, Func<IRetourAvecErreur>) CalculerPublicationModele(ItemModeleDataVM modele)
    {
        return (modele, () => ChargerModele(modele));
    }


    /// <summary>
    /// Ends a publication run: clears flags, stops timing and detaches the task handler so a later
    /// run does not handle tasks twice. Only results that are non-null and failed are
    /// returned.
    /// </summary>
    private List<IRetourAvecErreur> ModificationPublicationTermine(Task<IRetourAvecErreur[]> retours)
    {
        PublicationIsEnCours = false;
        ChronometreManager.Arreter(this, StringResolver.GetText(-1034678091));
        orchestratorModeles.LancerTache -= orchestratrorModele_LancerTache;
        chargementHandler?.Invoke(this, EventArgs.Empty);
        AreModelesLoading = false;
        RefreshDossiersPublied();

        // Reads the task's Result, drops null entries and successful ones: [ok, null, failed]
        // returns [failed].
        return retours.Result.Where(r => r != null && !r.IsOperationReussie).ToList();
    }

    private void LancerPublicationDataHierarchie()
    {
        orchestratorModeles.Lancer();
    }

    /// <summary>
    /// True only when the item is visible and its parent is visible and selected.
    /// </summary>
    private bool FilterModeleDirectForRetrouverDossier(IItemProjetVM itemBase)
    {
        return itemBase.IsVisible && IsParentVisibleAndSelected_ModeleData(itemBase);
    }

    /// <summary>
    /// Casts the selected item to ItemModeleDataVM, which throws if the selection is of another
    /// type; the match is on NomComplet.
    /// </summary>
    private bool FilterProjetData(HierarchieVM element)
    {
        return element.Modele.NomComplet == ((ItemModeleDataVM)SelectedItemProjet).NomComplet;
    }

    private bool CheckHasPublicationDossier(ItemModeleDataVM modeleData)
    {
        return DossiersPublied.Any(dp => dp.Hierarchies.Any(h => h.Modele.NomComplet == modeleData.NomComplet));
    }

    /// <summary>
    /// Enabled only for a model with a data-warehouse destination, publication rights, and no
    /// existing publication folder, the last being the negation of CheckHasPublicationDossier.
    /// </summary>
    private bool CheckIsPublicationEnabled(ItemModeleDataVM modeleData)
    {
        return modeleData.ObjetBinded.IsDestinationDW
               && DroitChecker.CheckHasDroitPublicationdDossier(modeleData.DroitUtilisateurLogued, null)
               && !DossiersPublied.Any(dp => dp.Hierarchies.Any(h => h.Modele.NomComplet == modeleData.NomComplet));

    }

    private bool IsNotParentVisibleAndSelected_IItemModeleDataVM(IItemProjetVM<ItemProjetBase> item)
    {
        return !IsParentVisibleAndSelected_ModeleData(item);
    }

    /// <summary>
    /// The project-level computation is awaited first, then each published folder is recalculated
    /// one after another, never in parallel.
    /// </summary>
    private async Task RecalculerLesDossiersPublicationsAsync()
    {
        await CalculerPublicationDossierAsync();

        foreach (DossierPubliedHierarchieVM dossierPublied in DossiersPublied)
        {
            await dossierPublied.RecalculerLesDossiersPublicationsAsync();
        }
    }

    /// <summary>
    /// Returns the current selection, which may be null when nothing is selected.
    /// </summary>
    private IItemProjetVM<ItemProjetBase> GetItemCourant()
    {
        return SelectedItemProjet;
    }
}
