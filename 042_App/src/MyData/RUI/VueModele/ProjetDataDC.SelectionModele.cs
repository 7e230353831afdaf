/*
 * Handles model selection in the project data view model. MettreAJourModele refreshes filter range
 * descriptions in a background task, but only when an AS400 base is selected. SelectionnerModele
 * reuses a model's existing construction when there is one. Otherwise it loads the parent database
 * connection and then builds the model through ConstruireModeleQualiteAsync, which loads the model
 * through the orchestrator if needed and then builds each child quality model recursively. The
 * selection is cleared when a step fails, and ConstructionModele is set only on success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Views;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using rs = MyTranslation.FW.Traduction;

namespace MyData.RUI.VueModele;

public sealed partial class ProjetDataDC :
    VueModeleBase<ProjetData>,
    IDossierVM<ProjetData>,
    IServiceAuthentificationCallBack

{

    #region Methodes

    #region MettreAJourModele

    /// <summary>
    /// Utilisée pour le fetch des modèles depuis le c#
    /// </summary>
    public async void MettreAJourModele()
    {
        // Without an AS400 base this returns before the cursor or the loading flags are touched.
        if (!IsBaseAS400Selected)
        {
            return;
        }

        try
        {
            WindowHelper.SetCursorWait();

            DataDC.ManagerConfigurationDataVM.IsChargementEnCours = true;
            DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = rs.rs_MettreAJourDescriptionsChamps;

            // The work runs on the thread pool. Whether it succeeds or throws, the finally block
            // resets the cursor and clears the loading flag.
            await Task.Run(MettreAJourDescriptionPlageFiltreAsync);
        }
        catch (Exception exp)
        {
            Prompt.ShowException(exp);
        }
        finally
        {
            WindowHelper.SetCursorNull();
            DataDC.ManagerConfigurationDataVM.IsChargementEnCours = false;
        }
    }
    #endregion

    #region RécupérerModèleChargé
    /// <summary>
    /// Matching uses NomComplet, so a different instance with the same full name in any published
    /// hierarchy counts as published.
    /// </summary>
    private bool EstDansDossierPublie(Modele e) =>
        DossiersPublied.Any((DossierPubliedHierarchieVM d) => d.Hierarchies.Select(h => h.Modele).Any((ItemModeleDataVM m) => m.NomComplet == e.NomComplet));
    #endregion

    #region ConstruireModeleQualitéAsync

    // CDT-1100 : construction du model Qualité pouvant être appelée en backgroundTask 
    private async Task<IRetourAvecErreur> ConstruireModeleQualiteAsync(ItemModeleDataVM modele)
    {
        // Affichage en mode inside
        string cleEditeurInside = string.Empty;
        string libelleEditeurInside = string.Empty;
        var isInside = false;
        // Inside values are read from the extension view model. When it is not inside, false and
        // empty strings are written back onto InfoExtension below.
        if (modele.ItemExtensionVM.IsInside)
        {
            isInside = true;
            cleEditeurInside = modele.ItemExtensionVM.CleEditeurInside;
            libelleEditeurInside = modele.ItemExtensionVM.NomEditeurInside;
        }

        // Ouvrir le modele en mode non inside
        if (!modele.IsModeleCharged())
        {
            // An unloaded model is prioritised through the orchestrator. If that fails, its result
            // is returned and no construction is created.
            var retour = await orchestratorModeles.Prioriser(modele);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
        }

        modele.ObjetBinded.InfoExtension.SetProprietesInside(isInside, cleEditeurInside, libelleEditeurInside);
        modele.GetOrCreateConstructionModele(false);
        modele.MettreAJourIconeModele();

        // If the model has a parent connection, the file item with that identifier is refreshed so
        // its state reflects the newly built model.
        var connexion = modele.ObjetBinded.GetConnexionBaseDeDonneeParent();
        if (connexion != null)
        {
            GetItemFichierData(connexion.Identifiant)?.RefreshState();
        }

        // Each quality field names a child model to build recursively. Identifiers with no
        // matching view model are skipped, and the first failing child ends the loop and returns
        // its error.
        foreach (var champQualite in modele.ObjetBinded.EnumererChampQualites)
        {
            var modeleEnfant = GetItemModeleDataVM(champQualite.QualitePlageModeleId);
            if (modeleEnfant is null)
            {
                continue;
            }

            var retour = await ConstruireModeleQualiteAsync(modeleEnfant);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
        }

        return RetourAvecErreur.OperationReussie;
    }
    #endregion

    #region ChargerModeles
    #endregion

    #region SelectionnerModele
    private async void SelectionnerModele(ItemModeleDataVM modele)
    {
        // An already built model is reused directly, with no connection reload and no rebuild.
        if (modele.HasConstructionModele())
        {
            ConstructionModele = modele.GetConstructionModele();
            return;
        }

        var connexion = modele.ObjetBinded.GetConnexionBaseDeDonneeParent();
        if (connexion != null)
        {
            // A failed connection load deselects the item and stops the method: the
            // workspace copy below does not run.
            var retourConnexion = GetPersistanceClient().ChargerConnexion(connexion, true, false);
            if (!retourConnexion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourConnexion, string.Empty);
                GetSelecteurItems().Deselectionner(true);
                return;
            }
            else
            {
                // This refreshes the state of the connection item with the same identifier found
                // among the descendants of Liste.
                ItemProjetHelper2.GetDescendants(Liste)
                    .OfType<ConnexionItemVM>()
                    .FirstOrDefault(c => c.Identifiant == connexion.Identifiant)?
                    .RefreshState();
            }
        }

        var retour = await ConstruireModeleQualiteAsync(modele);
        // On failure the error is shown and the selection is cleared, and ConstructionModele keeps
        // its previous value.
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            GetSelecteurItems().Deselectionner(true);
            return;
        }

        ConstructionModele = modele.GetOrCreateConstructionModele(false);
    }
    #endregion

    #region MettreAJourConstructionModele
    /// <summary>
    /// True only when the item is visible and has the same full name as the model of the selected
    /// hierarchy.
    /// </summary>
    private bool EstModeleSelectionneVisible(ItemModeleDataVM e) => e.IsVisible && e.NomComplet == SelectedHierarchie.Modele.NomComplet;
    #endregion

    #region ValidationModele
    /// <summary>
    /// The item is ignored; the result depends only on PeutExecuter.
    /// </summary>
    private bool PeutExecuterSurItem(IItemProjetVM<ItemProjetBase> e) => PeutExecuter();
    #endregion

    #endregion
}
