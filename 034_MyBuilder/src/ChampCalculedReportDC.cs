/*
 * Editing context for a calculated report field. The constructor builds a formula editor over the
 * report, the field and the spreadsheet elements, and adopts the editor's rules. Creation wraps
 * the modification step in a field-addition undo, together with one sort action for each field
 * sorted by indicator. Modification may add a display-mask change and wraps the result in a
 * rule-checking action. Closing detaches the editor from the spreadsheet elements.
 */
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

internal sealed class ChampCalculedReportDC : ChampCalculedBaseDC
{
    #region Fields

    #region Services

    private readonly ChampReportVM _ChampReportVM;
    private readonly ReportVM _ReportVM;

    #endregion

    #region Calculated

    #endregion
    #region Properties

    #region Services

	#endregion
	#region Calculated

	#endregion

    #endregion

    #endregion

    #region Constructors

    internal ChampCalculedReportDC(ChampReportVM pChampReportVM, ReportVM pReportVm, ComplementModele pComplementModele, UndoRedoManager pUndoRedoManagerReportAll, ElementsTableur pElementsTableur, bool pIsModeViewOnly) : base(pChampReportVM, pIsModeViewOnly, pUndoRedoManagerReportAll, true)
    {
        _ChampReportVM = pChampReportVM;
        _ReportVM = pReportVm;

        _InterpreteurFormuleChampDC = new ReportFormulaFieldEditor(pChampReportVM.Report, pChampReportVM,
            pReportVm.ObjetBinded, pComplementModele, pUndoRedoManagerReportAll, pElementsTableur, pReportVm.ObjetBinded.GetProjet());
        // The editor's rules are appended, so its formula checks count among this context's rules.
        Regles.AddRange(InterpreteurFormuleChampDC.Regles);
    }

    #endregion

    #region Methods

    #region Methods Services

    #endregion
    #region Methods Calculated

	#endregion

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        AddChampUndo undoRedoParentAjouterChamp = new AddChampUndo(_ChampReportVM, -1, _ReportVM, null);

        // The modification step is attached as a sub-action of the addition, so creating the field
        // and setting up its formula are recorded together.
        undoRedoParentAjouterChamp.AddSousAction(this.CreerUndoRedoPourModification());

        // One sort sub-action is added for each report field whose sort type is Indicateur; when
        // there are none, only the modification step is attached.
        foreach (ChampReport champReport in _ReportVM.ObjetBinded.GetChampsReport(true, false, false))
        {
            if (champReport.Tri.TypeTri == EnumTri.Indicateur)
            {
                undoRedoParentAjouterChamp.AddSousAction(new AddIndicatorSortAction(champReport, _ChampReportVM.ObjetBinded));
            }
        }

        return undoRedoParentAjouterChamp;
    }


    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        UndoRedoBase undoRedoBase = base.CreerUndoRedoPourModification();

        var formule = _InterpreteurFormuleChampDC.GetFormule();

        // ReSharper disable once InvertIf
        if (formule.Retour.TypeRetour != TypeComposeChampVMHelper.ConvertTypeToBI(_ChampReportVM.Type))
        {
            // A mask change is needed only when the formula's return type no longer matches the
            // field's type. The new mask is the default for that return type combined with the
            // field's aggregation, and the current mask is kept as the value to restore.
            MasqueAffichage masqueSouhaite = FabriqueMasqueAffichage.ParDefaut(Champ.StaticTypeAvecAgregation(_ChampReportVM.ObjetBinded.Agregation, formule.Retour.TypeRetour));
            ChangerPropriete<ChampReportVM, MasqueAffichage> changerPropriete = new ChangerPropriete<ChampReportVM, MasqueAffichage>(_ChampReportVM, (pChampCalcule, pMasque) => pChampCalcule.ObjetBinded.Masque = pMasque, _ChampReportVM.ObjetBinded.Masque, masqueSouhaite, string.Empty, false);
            undoRedoBase.AddSousAction(changerPropriete);
        }

        // ToList copies the field's rules, so adding the report-level rule leaves the field's own
        // collection unchanged.
        var listeRegleBase = _ChampReportVM.Regles.ToList();
        listeRegleBase.Add(_ReportVM.GetReportKiRules());

        return new RuleVerifyingUndoAction(undoRedoBase, listeRegleBase);
    }

    #region Override

    public override void OnFermer()
    {
        base.OnFermer();
        // Runs after the base close, so the editor stops listening to the spreadsheet elements
        // once the context closes.
        _InterpreteurFormuleChampDC.DesabonnerElementsTableur();
    }

    #endregion

    #endregion
}
