using System;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyBuilder.RUI.UndoRedo;

/// <summary>
/// Removes a report calculated field from the model's complement; undo puts the same view model back.
/// </summary>
public sealed class GestionChampCalculeARemplir : UndoRedoBase
{
    private readonly ChampCalculedReportComplementVM _ChampCalculedReport;
    private readonly ComplementModeleVM _ComplementModele;

    public GestionChampCalculeARemplir(ChampCalculedReportComplementVM champCalculedReport, ComplementModeleVM complementModele)
    {
        _ChampCalculedReport = champCalculedReport;
        _ComplementModele = complementModele;
    }

    protected override void InternalDo() => _ComplementModele.RetirerChampCalculeReportVm(_ChampCalculedReport);

    protected override void InternalUnDo() => _ComplementModele.AjouterChampCalculeReportVm(_ChampCalculedReport);

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => String.Format(Traduction.rs_SupprimerChamp, _ChampCalculedReport.Nom);
}
