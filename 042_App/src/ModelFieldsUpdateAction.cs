/*
 * Queues one undoable step that removes what depends on a destination field in each listed model
 * that reads the given model through warehouse tables. For each model, the constructor loads the
 * model and its connection, then finds the matching table fields. It adds sub-actions that delete
 * those fields, relink the affected joins and virtual links, delete the destination fields sourced
 * from them and strip their header from formulas. Do and undo are empty; the sub-actions do the
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class ModelFieldsUpdateAction : UndoRedoBase
{
    public ModelFieldsUpdateAction(ChampBaseDestinationBaseVM champVM, Modele modele, List<ItemModeleDataVM> modeleVMs, ProjetDataDC projetDataVM)
    {
        #region "OpeningConnexion"

        foreach (var itemModeleVM in modeleVMs)
        {
            // On a failed load the whole loop stops: IsAborted is set, and sub-actions already
            // added for earlier models stay in place.
            var retourSource = projetDataVM.SourceProjet.ChargerModeleEtConnexion(itemModeleVM.ObjetBinded, false);
            if (!retourSource.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourSource);

                IsAborted = true;
                return;
            }

            #region "Logique Changement"

            var constructionModeleVM = itemModeleVM.GetOrCreateConstructionModele(false);
            // The model is marked modified before any search, even if no matching field turns up.
            itemModeleVM.IsModified = true;

            var listTableVMAChanger = new List<ChampBaseTableBaseVM>();
            // Only the warehouse tables that read the model are searched for linked fields.
            var listModelAffected = constructionModeleVM.GetTableVMs().Where(p => p.ObjetBinded is TableDW tableDW && tableDW.ModeleSource == modele).ToList();

            #region "TrouverTablePourModeleDataSilver"

            if (champVM.ObjetBinded is Champ champ)
            {
                foreach (TableVM tableVM in listModelAffected)
                {
                    // A plain field matches a table field by SQL name, taking at most the first
                    // match in each table.
                    var champVM2 = ChampTableFilters.CreateChampVM(tableVM.Champs, true).OfType<ChampTableVM>().FirstOrDefault(p => p.ObjetBinded.NomSQL == champ.NomSQL);
                    if (champVM2 != null)
                        listTableVMAChanger.Add(champVM2);
                }
            }
            else if (champVM.ObjetBinded is ChampGroupe champGroupe)
            {
                foreach (TableVM tableVM in listModelAffected)
                {
                    var listChampGroupe = ChampTableFilters.CreateChampVM(tableVM.Champs, false).OfType<ChampGroupeTableVM>().Where(p => p.ObjetBinded.Nom == champGroupe.Nom).ToList();
                    // A grouped field that is linked once is taken directly. With several links,
                    // only the one whose place among the table's groups matches the group's place
                    // among the destination groups is kept.
                    if (listChampGroupe.Count == 1)
                        listTableVMAChanger.Add(listChampGroupe[0]);
                    else
                    {
                        var indexChampDestination = FindIndexDestination(champGroupe, modele.ChampDestinations);
                        // Example: if two table groups are named Total and the destination group
                        // sits at index 1, only the table group whose own index among the table
                        // fields is also 1 is kept. With no name match the list is empty, this
                        // lookup yields null, and nothing is added.
                        var champgroupeTableChampDestination = listChampGroupe.FirstOrDefault(p => FindIndexDestination(p.ObjetBinded, tableVM.ObjetBinded.Champs) == indexChampDestination);
                        if (champgroupeTableChampDestination != null)
                            listTableVMAChanger.Add(champgroupeTableChampDestination);
                    }
                }

            }

            #endregion

            #region "Rafraichissment"

            // Only entries that are ChampTableVM feed the join and formula steps below.
            var listChampsAChanger = listTableVMAChanger.OfType<ChampTableVM>().Select(p => p.ObjetBinded).ToList();

            // CreateChampVM is called with true, and duplicates are dropped. Entries are then
            // ordered by position in their parent list or table and reversed, so the highest
            // positions are removed first and the positions of the rest do not shift.
            foreach (var tableVMAChanger in ChampTableFilters.CreateChampVM(listTableVMAChanger, true).Distinct().OrderBy(p => (p.Parent?.Liste ?? p.Table.Champs).IndexOf(p)).Reverse())
            {
                AddSousAction(new SupprimerChampTableAction(tableVMAChanger, tableVMAChanger.Table.Champs, itemModeleVM.ObjetBinded, tableVMAChanger.Table.ObjetBinded as IModeleEtTableDW));
            }

            #region "Changer format"

            // Joins and virtual links are both checked, and one is kept when any of its fields is
            // among the fields being removed.
            var listJointure = itemModeleVM.GetConstructionModele().Jointures.Concat(itemModeleVM.GetConstructionModele().LiensVirtuels).Where(p => listChampsAChanger.Intersect(p.ObjetBinded.GetAllChamps().OfType<Champ>()).Any()).ToList();
            foreach (var jointureTableVM in listJointure)
            {
                AddSousAction(new JointureLinkAction(jointureTableVM, itemModeleVM.GetConstructionModele()));
            }

            #region "Formule"

            var listChampDestinations = new List<ChampBaseDestinationBaseVM>();
            var listUndoRedoReaffecter = new List<ChampDestinationFormuleUndo>();
            var textesFormuleCourants = new Dictionary<ChampDestinationVM, string>();
            foreach (var champ2 in listChampsAChanger)
            {
                // Only the first destination field whose source is this field is deleted.
                var firstChampDestinationVM = itemModeleVM.GetConstructionModele().ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>().Where(p => p.ObjetBinded.ChampSource == champ2).FirstOrDefault();
                if (firstChampDestinationVM != null)
                    listChampDestinations.Add(firstChampDestinationVM);

                // A formula is selected by a case-insensitive search for the field's identifier in
                // its original text.
                var listChampDestinationVM = itemModeleVM.GetConstructionModele().ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>().Where(p => p.ObjetBinded.TexteFormule.TexteOrigine.Contains(champ2.Identifiant, StringComparison.OrdinalIgnoreCase)).ToList();

                foreach (ChampDestinationVM champDestinationVM in listChampDestinationVM)
                {
                    // Formula edits are chained. When one formula mentions two removed fields and
                    // the first removal turns text T into T1, the second entry goes from T1 to T2
                    // rather than from T, so each undo entry holds the text it actually replaced.
                    var texteFormuleOrigine = textesFormuleCourants.TryGetValue(champDestinationVM, out var texteCourant) ? texteCourant : champDestinationVM.ObjetBinded.TexteFormule.TexteOrigine;
                    var entete = MyKernel.BI.Helper.InterpreteurChampHelper.InterpreterChamp(champ2);
                    var texteFormuleNouveau = MyCore.FW.Helper.StringHelper.Remplacer(texteFormuleOrigine, entete, string.Empty, StringComparison.OrdinalIgnoreCase);
                    textesFormuleCourants[champDestinationVM] = texteFormuleNouveau;
                    listUndoRedoReaffecter.Add(new ChampDestinationFormuleUndo(champDestinationVM, texteFormuleOrigine, texteFormuleNouveau, string.Empty, itemModeleVM.GetConstructionModele()));
                }
            }

            // The deletion of destination fields is queued before the formula rewrites, so it
            // comes first in the sub-action order.
            if (listChampDestinations.Any())
                AddSousAction(new SupprimerChampsDestination(listChampDestinations, itemModeleVM.GetConstructionModele(), projetDataVM, string.Empty));

            foreach (ChampDestinationFormuleUndo undoRedoReaffecter in listUndoRedoReaffecter)
            {
                AddSousAction(undoRedoReaffecter);
            }


            #endregion

            #endregion

            #endregion
            #endregion
        }
        #endregion
    }

    protected override void InternalDo()
    {
    }

    protected override void InternalUnDo()
    {
    }

    #region "IUndoRedo Interface"

    protected override bool InternalIsUtile()
    {
        // Always useful; the sub-actions added in the constructor carry the changes.
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

    #endregion
}
