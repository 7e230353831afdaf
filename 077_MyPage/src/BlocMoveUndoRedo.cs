/*
 * Records, as one undoable step, moving one block onto another tab or onto another spot of the
 * same tab. The constructor captures everything up front: the block's old row, column and spans,
 * the ghost cells that will fill the place it leaves, and the new rectangle taken from the bounds
 * of the blocks it replaces. InternalDo and InternalUnDo then swap the same objects between the
 * two tabs' block lists in mirror order and write back either the new or the old geometry. Both
 * can therefore run repeatedly without recomputing anything.
 */
using Dialogs;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;

internal sealed partial class BlocMoveUndoRedo : UndoRedoBase
{
    private readonly BlocVM _blocAAjouter;
    private readonly OngletVM _onglet;
    private readonly List<GhostCellVM> _positions;
    private readonly List<MyPage.RUI.VueModele.Interface.IBlocVM> _blocsAAjouter;
    private readonly OngletVM _ongletSelectionne;
    private readonly SelecteurMultiple<MyPage.RUI.VueModele.Interface.IBlocVM> _selecteurMultiple;
    private readonly int _ligne;
    private readonly int _colonne;
    private readonly int _ligneSpan;
    private readonly int _colonneSpan;
    private readonly int _nouvelleLigne;
    private readonly int _nouvelleColonne;
    private readonly int _nouvelleLigneSpan;
    private readonly int _nouvelleColonneSpan;
    private readonly string _libelle;
    private readonly List<(ReportCenter, ReportCenter)>? _maitres;
    private readonly List<(ReportCenter, ReportCenter)>? _details;

    internal BlocMoveUndoRedo(BlocVM blocAAjouter, OngletVM onglet, List<MyPage.RUI.VueModele.Interface.IBlocVM> blocsAAjouter, OngletVM ongletSelectionne, SelecteurMultiple<MyPage.RUI.VueModele.Interface.IBlocVM> selecteurMultiple, string libelle)
    {
        _blocAAjouter = blocAAjouter;
        _onglet = onglet;
        // Ghost cells are read now, from the current multiple selection, because Do and Undo add
        // and remove these same instances and need them to be identical each time.
        _positions = ((MyPage.RUI.VueModele.Interface.IBlocVM)blocAAjouter).GetCellulesFantomes(selecteurMultiple).ToList();
        _blocsAAjouter = blocsAAjouter;
        _ongletSelectionne = ongletSelectionne;
        this._selecteurMultiple = selecteurMultiple;
        _libelle = libelle;

        // Old geometry is copied before any change so Undo can restore it.
        _ligne = blocAAjouter.Ligne;
        _colonne = blocAAjouter.Colonne;
        _ligneSpan = blocAAjouter.LigneSpan;
        _colonneSpan = blocAAjouter.ColonneSpan;

        // The block takes the bounds of the blocks it replaces in the target tab, and those blocks
        // are put back on Undo.
        Bounds bornes = blocsAAjouter.GetBounds();
        _nouvelleLigne = bornes.GetLigne();
        _nouvelleColonne = bornes.GetColonne();
        _nouvelleLigneSpan = bornes.GetLigneSpan();
        _nouvelleColonneSpan = bornes.GetColonneSpan();

        // Master-detail links are captured only when the block changes tab and carries a
        // ReportCenter report; otherwise both lists stay null and the ?. calls in Do and Undo skip
        // them.
        if (_onglet != _ongletSelectionne && _blocAAjouter.HasReport)
        {
            if (_blocAAjouter.ObjetBinded.Report is ReportCenter report)
            {
                _maitres = MaitreDetailHelper.GetMaitresDuReport(_onglet.ObjetBinded, report).ToList();
                _details = MaitreDetailHelper.GetAllMaitreDetail(report).ToList();
            }
        }
    }

    protected override void InternalDo()
    {
        // Selection is cleared before the lists change, and the moved block is selected again at
        // the end.
        this._selecteurMultiple.Deselectionner(true);
        _maitres?.ForEach(RetirerMaitres);
        _details?.ForEach(RetirerDetails);
        // The block leaves its own tab's list before it is added to the target's, so a move within
        // one tab never leaves two copies.
        _onglet.Blocs.Remove(_blocAAjouter);
        _onglet.Blocs.AddRange(_positions);
        _ongletSelectionne.Blocs.RemoveRange(_blocsAAjouter);
        _ongletSelectionne.Blocs.Add(this._blocAAjouter);

        _blocAAjouter.Ligne = _nouvelleLigne;
        _blocAAjouter.Colonne = _nouvelleColonne;
        _blocAAjouter.LigneSpan = _nouvelleLigneSpan;
        _blocAAjouter.ColonneSpan = _nouvelleColonneSpan;

        _blocAAjouter.IsSelected = true;
    }

    protected override void InternalUnDo()
    {
        this._selecteurMultiple.Deselectionner(true);
        _maitres?.ForEach(AjouterMaitres);
        _details?.ForEach(AjouterDetails);
        _onglet.Blocs.RemoveRange(_positions);
        _onglet.Blocs.Add(_blocAAjouter);
        _ongletSelectionne.Blocs.Remove(_blocAAjouter);
        _ongletSelectionne.Blocs.AddRange(_blocsAAjouter);

        _blocAAjouter.Ligne = _ligne;
        _blocAAjouter.Colonne = _colonne;
        _blocAAjouter.LigneSpan = _ligneSpan;
        _blocAAjouter.ColonneSpan = _colonneSpan;

        _blocAAjouter.IsSelected = true;
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return _libelle;
    }

    /// <summary>
    /// A master and its detail stand on one page: the links of the block that leaves its page are cut, and given
    /// back when it returns (each pair is the master, then the report that it holds).
    /// </summary>
    private static void AjouterMaitres((ReportCenter maitre, ReportCenter detail) lien) => lien.maitre.AjouterReportAssocie(lien.detail);

    private static void AjouterDetails((ReportCenter maitre, ReportCenter detail) lien) => lien.maitre.AjouterReportAssocie(lien.detail);

    private static void RetirerMaitres((ReportCenter maitre, ReportCenter detail) lien) => lien.maitre.RetirerReportAssocie(lien.detail);

    private static void RetirerDetails((ReportCenter maitre, ReportCenter detail) lien) => lien.maitre.RetirerReportAssocie(lien.detail);
}
