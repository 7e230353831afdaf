/*
 * Undoable refresh of REST models' schemas from their database connections. InternalDo first asks
 * the validation callback. For each model it then reloads the table list through a cloned
 * connexion, rebuilds the construction view and compares its tables with the fetched ones. New
 * tables are added, matching tables get their fields reloaded and vanished tables are deleted,
 * with field reloads and deletions recorded as sub-actions. After do and undo, the open
 * construction model and the model list are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;


partial class ModelesPropertyAction : UndoRedoBase
{
    private readonly ProjetDataDC projetDataDC;
    private readonly List<ItemModeleDataVM> itemModeleDataVMs;
    /// <summary>
    /// Called at the start of InternalDo; false cancels the refresh before any model is touched.
    /// </summary>
    private readonly Func<bool> validerModification;

    public ModelesPropertyAction(ProjetDataDC projetDataDC, List<ItemModeleDataVM> itemModeleDataVMs, Func<bool> validerModification)
    {
        this.projetDataDC = projetDataDC;
        this.itemModeleDataVMs = itemModeleDataVMs;
        this.validerModification = validerModification;
    }

    protected override void InternalDo()
    {
        if (!this.validerModification())
        {
            return;
        }

        foreach (ItemModeleDataVM itemModeleDataVM in this.itemModeleDataVMs)
        {
            ModeleRest modeleRest = itemModeleDataVM.ObjetBinded as ModeleRest;
            // Items bound to anything other than a ModeleRest, or with no normal-execution
            // connexion, are skipped without a message.
            if (modeleRest == null)
            {
                continue;
            }

            ConnexionBaseDeDonnee connexion = modeleRest.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Normal);
            if (connexion == null)
            {
                continue;
            }

            // One unauthenticated OAuth 2 database shows a warning and ends the whole pass: later
            // models stay as they are while earlier ones keep their changes, and the error returns
            // below behave the same way.
            if (connexion.BaseDeDonnees.Any(IsEchecAuthentification))
            {
                Prompt.ShowWarning(Traduction.rs_EchecAuthentificationBddVeuillezVerifierProprietesConnexion);
                return;
            }

            // From here on, the work uses the clone returned for schema generation rather than the
            // model's own connexion.
            connexion = connexion.GetConnexionClonedPourGenererShema(modeleRest);
            if (modeleRest.IsRsdModeAuto)
            {
                modeleRest.ListRsd.Clear();
            }

            IRetourAvecErreur retour = ItemTableCaches.RetournerTablesDeLaConnexion(connexion, this.projetDataDC.GetProjet().Configuration, false);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(retour), string.Empty);
                return;
            }

            List<ItemTable> itemTables = connexion.GetTables(false);
            // The construction view is recreated before the comparison, so the three lists below
            // come from that fresh view.
            itemModeleDataVM.CreerConstructionModele(false);

            // All three lists are materialised with ToList before AjouterTables runs, so tables
            // added in this pass are neither refreshed nor deleted in it.
            List<TableVM> tablesASupprimer = itemModeleDataVM.GetConstructionModele().GetTableVMs().Where(tableVM => IsTableAbsente(itemTables, tableVM)).ToList();
            List<TableVM> tablesAActualiser = itemModeleDataVM.GetConstructionModele().GetTableVMs().Where(tableVM => IsTablePresente(itemTables, tableVM)).ToList();
            List<ItemTable> nouvellesTables = itemTables.Where(itemTable => IsNouvelleTable(itemModeleDataVM, itemTable)).ToList();

            if (nouvellesTables.Count > 0)
            {
                itemModeleDataVM.GetConstructionModele().AjouterTables(nouvellesTables, null, null, connexion, this);
            }

            if (tablesAActualiser.Count > 0)
            {
                foreach (TableVM tableVM in tablesAActualiser)
                {
                    List<ChampTableVM> anciensChamps = tableVM.Champs.OfType<ChampTableVM>().ToList();
                    // Fields are loaded from the clone's first database; First throws if the clone
                    // has no database at all.
                    RetourAvecErreur<List<ChampBase>> retourChamps = tableVM.ChargerChamps(tableVM.Alias, connexion, connexion.BaseDeDonnees.First());
                    if (!retourChamps.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourChamps, string.Empty);
                        return;
                    }

                    List<ChampBase> nouveauxChamps = retourChamps.Retour;
                    // Fields are merged into the table before the sub-action is created, and the
                    // sub-action receives the newly loaded list.
                    tableVM.MettreAJourChamps(anciensChamps, nouveauxChamps, tableVM.Nom, false);
                    ActualiserChampsTableAction actualiserChampsTableAction = new ActualiserChampsTableAction(nouveauxChamps, tableVM, itemModeleDataVM.GetConstructionModele());
                    base.AddSousAction(actualiserChampsTableAction);
                }
            }

            // The model is marked modified even when no table changed.
            itemModeleDataVM.IsModified = true;
            if (tablesASupprimer.Count > 0)
            {
                base.AddSousAction(itemModeleDataVM.GetConstructionModele().CreerActionSupprimerTables(tablesASupprimer));
            }
        }
    }

    protected override void InternalUnDo()
    {
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // The null-conditional call skips the refresh when no construction model is open in the
        // project.
        this.projetDataDC.ConstructionModele?.Actualiser(true);
        this.RafraichirModeles();
    }

    protected override void InternalPostUnDo()
    {
        // Both directions refresh the views in the same way.
        base.InternalPostUnDo();
        this.projetDataDC.ConstructionModele?.Actualiser(true);
        this.RafraichirModeles();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // Zero or several models give the generic plural label; exactly one fills its name into
        // the single-model wording, so a model named Ventes gives that wording with Ventes
        // inserted.
        if (this.itemModeleDataVMs.Count != 1)
        {
            return Traduction.rs_ModifcationDesProprietesPlusieursModeles;
        }
        return string.Format(Traduction.rs_ModifcationDesProprietesModeleX, this.itemModeleDataVMs[0].Nom);
    }

    /// <summary>
    /// Une base CData signée en OAuth 2 sans jeton ne s'est pas authentifiée.
    /// </summary>
    private static bool IsEchecAuthentification(BaseDeDonnee baseDeDonnee) =>
        baseDeDonnee is BaseDeDonneeCDataBase cdata && cdata.IsOAuth2 && (cdata.TokenOAuth == null || cdata.TokenOAuth.IsVide());
}
