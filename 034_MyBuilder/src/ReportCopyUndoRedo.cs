/*
 * Undoable replacement of a report's content by another report's. The constructor clones the
 * current report as the undo snapshot and prepares the incoming one. Do and UnDo then copy either
 * the incoming content or the snapshot into the same report object and redisplay it.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class ReportCopyUndoRedo : UndoRedoBase
{
    private readonly ReportExecutableBase reportNewBase;
    private readonly ReportExecutableBase reportOldBase;
    private readonly ReportExecutableBase reportTemp;
    private readonly BuilderBaseDC builderDC;
    private readonly bool isSortieMultiReport;

    public ReportCopyUndoRedo(ReportExecutableBase reportNew, ReportExecutableBase reportOld, BuilderBaseDC builderDC, bool isSortieMultiReport)
    {
        reportNewBase = reportNew;
        // The clone is taken before any Copy, so it holds the state that undo restores.
        reportOldBase = Cloneur.Cloner<ReportExecutableBase>(reportNewBase);
        reportTemp = reportOld;
        this.builderDC = builderDC;
        this.isSortieMultiReport = isSortieMultiReport;
        // For a multi-report, a sub-report or when isSortieMultiReport is set, the incoming report
        // loses its source, published folder and model. Otherwise it takes these three values from
        // the current report, so the copy keeps them.
        if (reportNew.IsMultiReport || reportNew.IsSousReport || isSortieMultiReport)
        {
            reportTemp.AffecterSource((SourceReportBase)null);
            reportTemp.DossierPublied = null;
            reportTemp.Modele = null;
        }
        else
        {
            reportTemp.AffecterSource(reportNewBase.Source);
            reportTemp.DossierPublied = reportNewBase.DossierPublied;
            reportTemp.Modele = reportNewBase.Modele;
        }
    }

    protected override void InternalDo()
    {
        reportNewBase.Copy(reportTemp, CopyArgs.Defaut);
        builderDC.AfficherReport(reportNewBase, true, null);
    }

    protected override void InternalUnDo()
    {
        reportNewBase.Copy(reportOldBase, CopyArgs.Defaut);
        builderDC.AfficherReport(reportNewBase, false, null);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        if (isSortieMultiReport)
        {
            return Traduction.rs_RetourALaPageAccueil;
        }
        else
        {
            return Traduction.rs_NouveauReport;
        }
    }
}
