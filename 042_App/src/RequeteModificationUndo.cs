/*
 * Applies a query edit as one undoable step. The constructor snapshots the query's current name
 * and tables and derives the new ones from the edit view model. Do and undo then swap between the
 * two snapshots and refresh the construction model.
 */
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;
using System.Linq;

internal sealed class RequeteModificationUndo : UndoRedoBase
{
    private readonly ConstructionModeleVM _constructionModeleVM;

    private readonly RequeteVM _requeteVM;

    private readonly string _ancienNom;

    private readonly string _nouveauNom;

    private readonly List<Table> _anciennesTables;

    private readonly List<Table> _nouvellesTables;

    public RequeteModificationUndo(RequeteEditVM modele, ConstructionModeleVM constructionModeleVM, RequeteVM requeteVM)
    {
        _constructionModeleVM = constructionModeleVM;
        _requeteVM = requeteVM;
        _ancienNom = requeteVM.Nom;
        _nouveauNom = modele.Nom;
        // Copied into a new list, so later changes to the query's table collection do not alter
        // what undo restores.
        _anciennesTables = ((IEnumerable<Table>)((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Requete>)requeteVM).ObjetBinded.Tables).ToList();
        // Only selected, non-archived tables are kept. Example: three tables where one is
        // unselected and one is archived give a one-table list.
        _nouvellesTables = ((IEnumerable<TableVM>)modele.Tables).Where((TableVM l) => l.IsSelected && !l.IsArchived).Select((TableVM l) => (Table)l).ToList();
    }

    protected override void InternalDo()
    {
        _requeteVM.Nom = _nouveauNom;
        _requeteVM.ReplaceTables((IEnumerable<Table>)_nouvellesTables);
        // Update runs after both the name and the tables are in place.
        _constructionModeleVM.Update();
    }

    protected override void InternalUnDo()
    {
        _requeteVM.Nom = _ancienNom;
        _requeteVM.ReplaceTables((IEnumerable<Table>)_anciennesTables);
        _constructionModeleVM.Update();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label names the query by its name before the edit.
        return string.Format(MyTranslation.FW.Traduction.rs_ModifierDeLaRequeteX, _ancienNom);
    }
}
