/*
 * An undo/redo action that swaps one sub-report of a multi-report for a new report. The
 * constructor does all the preparation once. It turns the new report into a plain sub-report with
 * the old report's name and matching field identifiers, gives it new ids, builds its view model,
 * records the old report's position, and builds a group field for the final report's destination
 * list. InternalDo and InternalUnDo then only exchange these prepared objects in SousReports and
 * ChampsDestinations, show the active report and rebuild the links. Repeated do/undo cycles
 * therefore reuse the same instances.
 */
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

#region MultiReportVM

internal sealed class ReplaceSubReportUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly MultiReportDC multiReport;

    private readonly ReportVM reportVM;

    private readonly ReportExecutableBase newReport;

    private readonly BuilderBaseDC builderVM;

    /// <summary>
    /// The old report's position in SousReports, recorded once so that both directions put their
    /// report back in the same slot.
    /// </summary>
    private readonly int index;

    private readonly ReportVM newReportVM;

    private readonly ChampBaseComplementBaseVM oldIdentifiableVM;

    private readonly ChampBaseComplementBaseVM newIdentifiableVM;

    #endregion

    #region Constructors

    internal ReplaceSubReportUndoRedo(MultiReportDC multiReport, ReportVM reportVM, ReportExecutableBase newReport, BuilderBaseDC builderVM)
    {
        this.multiReport = multiReport;
        this.reportVM = reportVM;
        this.builderVM = builderVM;

        this.newReport = newReport;
        this.newReport.IsMultiReport = false;
        this.newReport.IsSousReport = true;

        this.newReport.Nom = reportVM.ObjetBinded.Nom;

        // The new report's fields are materialised once, so each name lookup in the loop below
        // searches the same list.
        var champReports = this.newReport.GetChampsReport(true, true, false).ToList();

        // When a field of the old report and a field of the new report share a name, the new field
        // takes the old field's Identifiant through ModifierIdentifiantChampEtFormules. For
        // example, an old "Total" with id X gives the new "Total" the id X. New fields with no
        // matching name keep their own ids.
        foreach (var champReport1 in reportVM.GetChampsReport(true, true))
        {
            var champReport2 = champReports.GetByNomOrDefault(champReport1.Nom);

            if (champReport2 is not null)
            {
                this.newReport.ModifierIdentifiantChampEtFormules(champReport2, champReport1.Identifiant);
            }
        }

        GenerateurIdentifiant.GenererEtModifierId(multiReport.ReportFinalVM.ObjetBinded, this.newReport, true, string.Empty);
        newReportVM = builderVM.CreerReportVM(this.newReport, builderVM, builderVM.UndoRedoManager, builderVM.ManagerReport, builderVM.SelecteurReport, isSelection: false);

        index = multiReport.SousReports.IndexOf(this.reportVM);

        // The destination entry for the old report is looked up by the old report's Identifiant.
        // Do removes it and undo adds it back.
        oldIdentifiableVM = multiReport.ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations.GetByIdentifiant(reportVM.Identifiant);

        // The group takes the new report's id and name. It is filled with the new report's fields,
        // using different GetChampsReport flags from the matching step above.
        ChampGroupe newIdentifiable = new(this.newReport.Identifiant, this.newReport.Nom, default, this.newReport);

        foreach (var item in this.newReport.GetChampsReport(true, false, true))
        {
            newIdentifiable.Liste.Add(item);
        }

        newIdentifiableVM = new ChampGroupeComplementVM(newIdentifiable, multiReport.ReportFinalVM.SelectedComplementModeleVM, multiReport.ReportFinalVM.SelectedComplementModeleVM.GetSelecteur());
    }

    #endregion

    #region Methods

    protected override void InternalDo()
    {
        // Inserting before removing keeps the position. For example, with [A,B,C] and B at index
        // 1, inserting N gives [A,N,B,C], and removing B then leaves [A,N,C].
        multiReport.SousReports.Insert(index, newReportVM);
        multiReport.SousReports.Remove(reportVM);

        multiReport.ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations.Remove(oldIdentifiableVM);
        multiReport.ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations.Add(newIdentifiableVM);

        builderVM.AfficherReport(newReport);
        multiReport.RegenererLiaisons();
    }

    protected override void InternalUnDo()
    {
        multiReport.SousReports.Insert(index, reportVM);
        multiReport.SousReports.Remove(newReportVM);

        // The old destination is appended with Add, so after undo it may sit at a different
        // position in ChampsDestinations than before.
        multiReport.ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations.Add(oldIdentifiableVM);
        multiReport.ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations.Remove(newIdentifiableVM);

        builderVM.AfficherReport(reportVM.ObjetBinded);
        multiReport.RegenererLiaisons();
    }

    /// <summary>
    /// This action is always kept as useful, whatever the state of the reports.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <summary>
    /// The label uses the name of the report being replaced.
    /// </summary>
    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_RemplacementSousReport, reportVM.Nom);
    }

    #endregion
}

#endregion
