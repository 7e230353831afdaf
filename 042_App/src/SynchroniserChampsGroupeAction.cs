using System.Collections.Generic;
using System.Linq;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Action de renommage d'un champ groupe destination, repercutee sur les champs groupe des tables des modeles qui l'utilisent
/// </summary>
internal sealed partial class SynchroniserChampsGroupeAction : RenameAction<ChampGroupeTarget>
{
    private readonly ChampGroupeDestinationVM _champGroupe;

    #region Constructeurs

    internal SynchroniserChampsGroupeAction(ChampGroupeDestinationVM champDestinationChangement, string nomChamp,
        ProjetDataDC projetDataDC, string valeurCritereChamp = null)
        : base(champDestinationChangement, nomChamp, valeurCritereChamp)
    {
        this._champGroupe = champDestinationChangement;
        var modele = (Modele)champDestinationChangement.ObjetBinded.Owner;

        // The list is materialised first because the loop body loads models and changes item
        // state.
        foreach (var itemModele in ItemProjetHelper2.ObtenirTousLesItems(projetDataDC.Items).OfType<ItemModeleDataVM>().ToList().Where(itemModele => itemModele.ObjetBinded.ModelesUtilised.Contains(modele)))
        {
            var retour = projetDataDC.SourceProjet.ChargerModeleEtConnexion(itemModele.ObjetBinded, false);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                // If a model fails to load, the whole action is aborted. Items already processed
                // keep IsModified set, and the sub-actions already added remain.
                IsAborted = true;
                return;//Retour si le modele n'a pas ete charge
            }
            foreach (var table in itemModele.GetOrCreateConstructionModele(false).GetTables().Where(tableVm => tableVm.ObjetBinded is TableDW tableDW && tableDW.Modele == modele).ToList())
            {
                var champGroupeTables = ChampTableFilters.CreateChampVM(table.Champs, false).OfType<ChampGroupeTableVM>().Where(champ => champ.ObjetBinded.Owner == table.ObjetBinded).ToList();

                ChampGroupeTableVM champGroupeTable;
                // A single candidate is used directly. With several candidates, the match is made
                // on the group's position among the destination fields' groups, compared with its
                // place among the table's groups.
                if (champGroupeTables.Count == 1)
                    champGroupeTable = champGroupeTables[0];
                else
                {
                    var index = GetIndexChampGroupe(champDestinationChangement.ObjetBinded, modele.ChampDestinations);
                    champGroupeTable = champGroupeTables.FirstOrDefault(champGroupeTable => GetIndexChampGroupe(champGroupeTable.ObjetBinded, table.ObjetBinded.Champs) == index);
                }

                // If no table field matches, that table is left unrenamed and no error is raised.
                if(champGroupeTable is not null)
                    AddSousAction(new RenommerChampGroupeTable(champGroupeTable, nomChamp, null));

            }
            itemModele.IsModified = true;
            itemModele.MettreAJourIconeModele();
        }
    }

    #endregion

    /// <summary>
    /// The group's place among the groups of the fields' tree, as the model's fields' update finds it.
    /// </summary>
    private static int GetIndexChampGroupe(ChampGroupe groupe, IEnumerable<ChampBase> champs)
        => ModelFieldsUpdateAction.FindIndexDestination(groupe, champs);

    #region MEthodes surchargees

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // The rules on the group field are checked again after both redo and undo, because its
        // name changed in each case.
        RegleHelper.Verifier(this._champGroupe.Regles);
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        RegleHelper.Verifier(this._champGroupe.Regles);
    }

    #endregion
}
