/*
 * Renames a report as an undoable step: doing it sets the new name on the report view model,
 * rewrites used field names ending with the ResourceStrings.diy(-1113804631) string plus the old
 * name, and renames the ChampGroupeComplementVM link found by the report's Identifiant. Undoing
 * runs the same steps from the new name back to the old.
 */
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class RenameReportCommand : UndoRedoBase
{
    private readonly ReportVM report;
    private readonly string oldName;
    private readonly string newName;

    public RenameReportCommand(ReportVM report, string oldName, string newName)
    {
        this.report = report;
        this.oldName = oldName;
        this.newName = newName;
    }

    protected override void InternalDo()
    {
        report.Nom = newName;
        // Raises the change notification once Nom is set, so bindings see the new name.
        report.NotifyPropertyChangedInternal();
        // Fields with a null Nom are skipped so EndsWith never runs on null; matching ignores
        // case, so old name "Sales" matches a field ending in "sales".
        foreach (var cReportVM in report.GetReportFinalVM().GetChampsUtilised().Where(c => c.Nom != null))
        {
            if (cReportVM.Nom.EndsWith(ResourceStrings.diy(-1113804631) + oldName, System.StringComparison.OrdinalIgnoreCase))
            {
                cReportVM.Nom = cReportVM.Nom.Remplacer(ResourceStrings.diy(-1113804631) + oldName, ResourceStrings.diy(-1113804631) + newName, System.StringComparison.OrdinalIgnoreCase);
            }

        }
        var liaison = report.MultiReportDC.ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations
        .GetByIdentifiant(report.Identifiant) as ChampGroupeComplementVM;
        // If the lookup finds nothing or another type, only the report and field names change.
        if (liaison != null)
            liaison.Nom = newName;

    }

    protected override void InternalUnDo()
    {
        report.Nom = oldName;
        report.NotifyPropertyChangedInternal();
        foreach (var cReportVM in report.GetReportFinalVM().GetChampsUtilised().Where(c => c.Nom != null))
        {
            if (cReportVM.Nom.EndsWith(ResourceStrings.diy(-1113804631) + newName, System.StringComparison.OrdinalIgnoreCase))
            {
                cReportVM.Nom = cReportVM.Nom.Remplacer(ResourceStrings.diy(-1113804631) + newName, ResourceStrings.diy(-1113804631) + oldName, System.StringComparison.OrdinalIgnoreCase);
            }

        }

        var liaison = report.GetReportFinalVM().SelectedComplementModeleVM.ChampsDestinations.GetByIdentifiant(report.Identifiant) as ChampGroupeComplementVM;
        if (liaison != null)
            liaison.Nom = oldName;

    }

    /// <summary>
    /// Always counted as useful, even when oldName equals newName.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The old name fills slot 0 of the label and the new name fills slot 1.
        return string.Format(Traduction.rs_RenommageDuReport0En1, oldName, newName);
    }
}
