using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Représente undo redo lié a l'action MajReport
/// </summary>
internal sealed class AlerteAppliqueAAction : UndoRedoBase
{
    /// <summary>
    /// Représente le champ du report dont on fait la maj
    /// </summary>
    private readonly ChampReportVM champReportVM;

    /// <summary>
    /// la source d'alerte au début
    /// </summary>
    private readonly EnumAlerteAppliqueA alerteAppliqueADebut;

    /// <summary>
    /// la source d'alerte a la fin
    /// </summary>
    private readonly EnumAlerteAppliqueA alerteAppliqueAFin;

    /// <summary>
    /// les alertes modifiées par l'action
    /// </summary>
    private readonly List<MyBuilder.BI.BI.Classe.Alerte> alertesModifiees = new List<MyBuilder.BI.BI.Classe.Alerte>();

    /// <summary>
    /// Constructeur
    /// </summary>
    internal AlerteAppliqueAAction(MyBuilder.RUI.VueModele.ChampReportVM champReportVM, Boolean isValidate)
    {
        this.champReportVM = champReportVM;
        // Validation moves alerts from ReportSansFormatage to MiseAJourReport; otherwise the move
        // goes the other way. Undo swaps the two values back.
        this.alerteAppliqueADebut = isValidate ? EnumAlerteAppliqueA.ReportSansFormatage : EnumAlerteAppliqueA.MiseAJourReport;
        this.alerteAppliqueAFin = isValidate ? EnumAlerteAppliqueA.MiseAJourReport : EnumAlerteAppliqueA.ReportSansFormatage;
    }

    /// <summary>
    /// Appelée pour faire l'action
    /// </summary>
    protected override void InternalDo()
    {
        // Only alerts that hold the starting value are changed, so alerts with any other target
        // are left as they are.
        this.alertesModifiees.Clear();
        foreach (MyBuilder.BI.BI.Classe.Alerte alerteReport in this.champReportVM.ObjetBinded.Alertes.Where(alert => alert.AppliqueA == this.alerteAppliqueADebut))
        {
            alerteReport.AppliqueA = this.alerteAppliqueAFin;
            this.alertesModifiees.Add(alerteReport);
        }
    }

    /// <summary>
    /// Appelée pour un défaire
    /// </summary>
    protected override void InternalUnDo()
    {
        foreach (MyBuilder.BI.BI.Classe.Alerte alerteReport in this.alertesModifiees)
        {
            alerteReport.AppliqueA = this.alerteAppliqueADebut;
        }
    }

    /// <summary>
    /// Est appelée pour savoir si l'action est utile ou non
    /// </summary>
    /// <returns></returns>
    protected override Boolean InternalIsUtile()
    {
        // Without alerts the action has nothing to change and is not recorded.
        return this.champReportVM.HasAlerte;
    }

    /// <summary>
    /// Représente le libelle de l'action
    /// </summary>
    /// <returns></returns>
    public override String GetLibelle()
    {
        return String.Empty;
    }
}
