/*
 * Undo/redo step that merges the selected dashboard cells into one bloc. The constructor picks the
 * merged bloc and records two layouts for it: the bounding rectangle of the selection and the
 * bloc's current row, column and spans. Do applies the rectangle, takes the selected blocs out of
 * the dashboard collection, adds the merged bloc and selects it. UnDo puts back the old layout,
 * removes the merged bloc and re-adds the selected blocs. The selection is copied into a list at
 * construction, so later selection changes don't affect the step.
 */
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Export;
using VelmeRex.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UserInterface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.PageReport;
using MyPage.RUI.VueModele.VueReport;
using MyTranslation.FW;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;
using static MyPage.RUI.VueModele.ConstructionDashboardVM;

internal class MergeCellsUndo : UndoRedoBase
{
    private readonly MyObservableBlocsCollection _blocsVM;
    private readonly List<IBlocVM> _blocsSelectionnes;
    private readonly BlocVM _fusionBlocVM;
    private readonly int _ancienneLigne, _ancienneColonne, _ancienneLigneSpan, _ancienneColonneSpan;
    private readonly int _nouvelleLigne, _nouvelleColonne, _nouvelleLigneSpan, _nouvelleColonneSpan;

    internal MergeCellsUndo(MyObservableBlocsCollection blocsDuDashboard,
        SelecteurMultiple<IBlocVM> blocsSelectionne, ManagerProjetBuilderPourPage manager,
        ConstructionDashboardVM dashboardVM, UndoRedoManager undoRedoManager)
    {
        _blocsVM = blocsDuDashboard;
        _blocsSelectionnes = blocsSelectionne.SelectedItems.ToList();
        // The first selected bloc that has a report is reused as the merged bloc. Otherwise a new
        // empty bloc is built from the manager, so a merge of report-less cells still yields one
        // bloc.
        _fusionBlocVM = _blocsSelectionnes.GetPremierBlocAvecReport() ?? new BlocVM(new Bloc(manager), blocsSelectionne, dashboardVM, undoRedoManager);

        // The merged bloc spans the bounds of every selected bloc. Row and column come from the
        // bounds' origin, and the spans come from its size.
        var positionFinalBlocSelectionne = _blocsSelectionnes.GetBounds();
        _nouvelleLigne = positionFinalBlocSelectionne.GetLigne();
        _nouvelleLigneSpan = positionFinalBlocSelectionne.GetLigneSpan();
        _nouvelleColonne = positionFinalBlocSelectionne.GetColonne();
        _nouvelleColonneSpan = positionFinalBlocSelectionne.GetColonneSpan();

        //On sauvegarde l'état initial du bloc de fusion
        _ancienneLigne = _fusionBlocVM.Ligne;
        _ancienneColonne = _fusionBlocVM.Colonne;
        _ancienneLigneSpan = _fusionBlocVM.LigneSpan;
        _ancienneColonneSpan = _fusionBlocVM.ColonneSpan; 
    }

    protected override void InternalDo()
    {
        _fusionBlocVM.Ligne = _nouvelleLigne;
        _fusionBlocVM.LigneSpan = _nouvelleLigneSpan;
        _fusionBlocVM.Colonne = _nouvelleColonne;
        _fusionBlocVM.ColonneSpan = _nouvelleColonneSpan;

        //On retire les blocs et on ajoute la fusion
        _blocsSelectionnes.ForEach(e => e.DetruireReport());
        _blocsVM.RemoveRange(_blocsSelectionnes);
        // When the merged bloc is itself one of the selected blocs, RemoveRange takes it out and
        // this Add puts it back with the new bounds.
        _blocsVM.Add(_fusionBlocVM);

        //On sélectionne le nouveau bloc de fusion
        _fusionBlocVM.IsSelected = true;
    }

    protected override void InternalUnDo()
    {
        // These are the values captured in the constructor, so a reused bloc returns to its own
        // cell and a new bloc to its default position.
        _fusionBlocVM.Ligne = _ancienneLigne;
        _fusionBlocVM.LigneSpan = _ancienneLigneSpan;
        _fusionBlocVM.Colonne = _ancienneColonne;
        _fusionBlocVM.ColonneSpan = _ancienneColonneSpan;

        //On retire le bloc et on remet les blocs initiaux
        _fusionBlocVM.IsSelected = false;
        _blocsVM.Remove(_fusionBlocVM);
        // If the merged bloc was one of the selected blocs, AddRange brings it back here after the
        // Remove above.
        _blocsVM.AddRange(_blocsSelectionnes);
        _blocsSelectionnes.ForEach(e => e.GetReport());
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_FusionDeCellules;
    }
}
